/*
 * Base for surety storage. The public ISuretyStorage methods record the keyset name and forward to
 * protected hooks that subclasses implement. Helper methods write a whole string to a stream and
 * read it back. Initialize has to come before persisting or restoring whenever a subclass uses the
 * keyset-derived file name, because that name reads the stored keyset.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Text;

namespace ZenvoRix.InstallKey.ClientSide
{
	/// <summary>
	/// base class that implements stream api - good for saving and
	/// storing in files, non volatile memory, database??? etc.  
	/// Used without encryptor at this time.
	/// </summary>
	public abstract class SuretyStorageStream : ISuretyStorage
	{
		#region Private Variables
        private string _keysetName;
        #endregion


        public SuretyStorageStream()
		{
			_keysetName = null;
		}


        #region ISuretyStorage Members
        public void Initialize(string keysetName)
        {
            // The name is stored before the hook runs, so an override can already read KeysetName.
            _keysetName = keysetName;
            OnInitialize(keysetName);
        }


        protected virtual void OnInitialize(string keysetName)
        {
        }


        public void PersistSurety(string surety)
        {
            OnPersistSurety(surety);
        }


        public string RestoreSurety()
        {
            return OnRestoreSurety();
        }
        #endregion


		#region abstract methods
        protected abstract void OnPersistSurety(string surety);

        protected abstract string OnRestoreSurety();
		#endregion


		#region support methods
        /// <summary>
        /// Get the keyset name for derived classes
        /// </summary>
        protected string KeysetName
        {
            get { return _keysetName; }
        }


        protected void WriteSurety(Stream stream, string surety)
        {
            // Disposing the writer also closes the caller's stream, so the stream cannot be reused
            // afterwards; the default encoding is UTF-8 without a byte-order mark.
            using (StreamWriter writer = new StreamWriter(stream))
            {
                writer.Write(surety);
                writer.Flush();
                writer.Close();
            }
        }


        protected string ReadSurety(Stream stream)
        {
            string surety;
            // StreamReader honours a byte-order mark and otherwise reads UTF-8, so text written by
            // WriteSurety comes back unchanged.
            using (TextReader reader = new StreamReader(stream))
            {
                surety = reader.ReadToEnd();
                reader.Close();
            }
            return surety;
        }


        protected string GetSuretyFilename()
        {
            // Characters the platform forbids in file names are dropped, not replaced; for example
            // keyset "Pro/Edition" gives "IKeyProEdition.xml".
            List<char> invalidChars = new List<char>(Path.GetInvalidFileNameChars());
            StringBuilder fileName = new StringBuilder();
            fileName.Append("IKey");
            string keysetName = KeysetName;
            // Needs Initialize to have set a keyset name; with a null name, reading Length throws.
            for (int i = 0; i < keysetName.Length; i++)
            {
                char c = keysetName[i];
                if (!invalidChars.Contains(c))
                    fileName.Append(c);
            }
            fileName.Append(".xml");
            return fileName.ToString();
        }
		#endregion
	}
}
