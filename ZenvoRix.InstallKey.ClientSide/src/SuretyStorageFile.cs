/*
 * Keeps the surety text in one local file. Persisting overwrites the file and restoring reads it
 * back whole, while the base class does the stream reading and writing. When no explicit path is
 * set, the name comes from the keyset name given to Initialize, and that bare name resolves
 * against the process's current directory.
 */
using System.IO;
using ZenvoRix.InstallKey.ClientSide.Properties;

namespace ZenvoRix.InstallKey.ClientSide
{
	/// <summary>
	/// Store surety using a local file that's protected by the encryption we use for
	/// the surety xml itself
	/// </summary>
	public class SuretyStorageFile : SuretyStorageStream
	{
		#region Private Variables
        private string _filePath;
        #endregion


        #region Constructors
        public SuretyStorageFile()
		{
            _filePath = null;
		}


        public SuretyStorageFile(string filePath)
        {
            _filePath = filePath;
        }
        #endregion


        /// <summary>
        /// Get or set the path of the surety file
        /// </summary>
        public string FilePath
        {
            get { return _filePath; }
            set { _filePath = value; }
        }


		#region SuretyStorageStream Members
        protected override void OnPersistSurety(string surety)
        {
            string filePath = FilePath;
            // A null path falls back to the keyset-derived name, so Initialize must already have
            // run.
            if (filePath == null)
                filePath = GetSuretyFilename();
            // FileMode.Create truncates an existing file, so each persist replaces the previous
            // surety instead of appending.
            using (FileStream stream = new FileStream(filePath, FileMode.Create, FileAccess.Write))
            {
                WriteSurety(stream, surety);
                stream.Close();
            }
        }


		protected override string OnRestoreSurety()
        {
            string filePath = FilePath;
            if (filePath == null)
                filePath = GetSuretyFilename();
            // A missing file gives null instead of a FileNotFoundException.
            if (!File.Exists(filePath))
                return null;

            string surety;
            using (FileStream stream = new FileStream(filePath, FileMode.Open, FileAccess.Read))
            {
                surety = ReadSurety(stream);
                stream.Close();
            }
            return surety;
        }
        #endregion		
	}
}
