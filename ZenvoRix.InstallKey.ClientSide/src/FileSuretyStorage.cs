/*
 * Stores one surety string in an ordinary file and reads it back through the persist and restore
 * hooks of SuretyStorageStream. Both hooks resolve the same path, FilePath or else
 * GetSuretyFilename(), so a restore finds what the last persist wrote.
 */
using System;
using System.IO;

namespace ZenvoRix.InstallKey.ClientSide
{
    /// <summary>
    /// Keeps the surety in a plain file: the path set via FilePath, or GetSuretyFilename() when
    /// that is null.
    /// </summary>
    public class FileSuretyStorage : SuretyStorageStream
    {
        /// <summary>
        /// Null makes each call fall back to GetSuretyFilename() at that moment, not once at
        /// construction.
        /// </summary>
        private string _filePath;

        public FileSuretyStorage() {
            _filePath = null;
        }

        public FileSuretyStorage(string filePath) {
            _filePath = filePath;
        }

        public string FilePath {
            get { return _filePath; }
            set { _filePath = value; }
        }

        protected override void OnPersistSurety(string surety) {
            FileStream file = null;
            String filePath = FilePath ?? GetSuretyFilename();

            try {
                // FileMode.Create truncates an existing file, so each persist replaces the
                // previous surety.
                file = new FileStream(filePath, FileMode.Create, FileAccess.Write);
                WriteSurety(file, surety);
                file.Close();
                // Nulling the handle after a successful Close leaves the finally block to close it
                // only when WriteSurety threw.
                file = null;
            }
            finally {
                if (file != null)
                    file.Close();
            }
        }

        protected override String OnRestoreSurety() {
            String filePath = FilePath ?? GetSuretyFilename();
            String surety;
            FileStream file = null;

            // A missing file yields null instead of an exception.
            if (!File.Exists(filePath))
                return null;
            try {
                file = new FileStream(filePath, FileMode.Open, FileAccess.Read);
                surety = ReadSurety(file);
                file.Close();
                file = null;
            }
            finally {
                if (file != null)
                    file.Close();
            }

            return surety;
        }
    }
}
