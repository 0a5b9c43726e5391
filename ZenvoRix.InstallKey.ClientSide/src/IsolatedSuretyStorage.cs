/*
 * Keeps the surety string in isolated storage, using the store in StorageFile or, when that is
 * null, the machine-level store for the application domain. Each persist or restore gets the
 * store, opens a stream on the path from GetFilePath(), hands it to WriteSurety or ReadSurety, and
 * then releases the store. A store obtained here is disposed after the operation, while one
 * supplied through StorageFile stays open for the caller.
 */
using System;
using System.IO.IsolatedStorage;
using System.IO;
using System.Security.Cryptography;

namespace ZenvoRix.InstallKey.ClientSide
{
    public class IsolatedSuretyStorage : SuretyStorageStream
    {
        private string _filePath;
        /// <summary>
        /// When set, the caller owns this store, and RelaseStorageFile leaves it undisposed.
        /// </summary>
        private IsolatedStorageFile _storageFile;

        public IsolatedSuretyStorage() {
            _storageFile = null;
            _filePath = null;
        }

        public IsolatedStorageFile StorageFile {
            get { return _storageFile; }
            set { _storageFile = value; }
        }

        public string FilePath {
            get { return _filePath; }
            set { _filePath = value; }
        }

        private String GetFilePath() {
            return FilePath ?? GetSuretyFilename();
        }

        protected override void OnPersistSurety(string surety) {
            Stream stream = null;
            IsolatedStorageFile storFile = GetStorageFile();
            try {
                stream = new IsolatedStorageFileStream(GetFilePath(), FileMode.Create, FileAccess.Write, storFile);
                WriteSurety(stream, surety);
                stream.Close();
                stream = null;
            }
            finally {
                if (stream != null)
                    stream.Close();
                // Released in finally so that a store created for this call is disposed even when
                // writing throws.
                RelaseStorageFile(storFile);
            }
        }

        protected override String OnRestoreSurety() {
            String surety;
            IsolatedStorageFile storFile = GetStorageFile();
            try {
                String filePath = GetFilePath();
                surety = null;
                // Restore yields null when the file is not found, without opening a stream.
                if (Exists(storFile, filePath)) {
                    Stream stream = null;
                    try {
                        stream = new IsolatedStorageFileStream(filePath, FileMode.Open, FileAccess.Read, storFile);
                        surety = ReadSurety(stream);
                        stream.Close();
                        stream = null;
                    }
                    finally {
                        if (stream != null)
                            stream.Close();
                    }
                }
            }
            finally {
                RelaseStorageFile(storFile);
            }
            return surety;
        }

        private bool Exists(IsolatedStorageFile storFile, String filePath) {
            // The path is passed as a search pattern, and only exactly one matching name counts as
            // present, so zero matches return false.
            String[] files = storFile.GetFileNames(filePath);
            if (files.Length == 1)
                return true;
            return false;
        }

        private IsolatedStorageFile GetStorageFile() {
            if (StorageFile != null)
                return StorageFile;
            return IsolatedStorageFile.GetMachineStoreForDomain();
        }

        private void RelaseStorageFile(IsolatedStorageFile storFile) {
            if (StorageFile == null) {
                storFile.Dispose();
            }
        }
    }
}
