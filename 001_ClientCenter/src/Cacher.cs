/*
 * Keeps licences in a process-wide cache that is loaded from and saved to an encrypted XML file.
 * The first static call creates the single instance, whose constructor decrypts and deserializes
 * the file if it exists; otherwise storage starts empty and a message is appended to Log. Add, Get
 * and Clear work on the in-memory list, and Save rewrites the file after dropping expired entries.
 * IsActive gates Get and Save but not Add or Clear.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Serialization;

namespace ClientCenter
{
    public sealed class Cacher
    {
        private static string _log = string.Empty;

        private static Cacher _instance;

        private static byte[][] _keys;

        private CacheStorage _storage;

        private static string _storageFile = "lcache.cxm";
        public static bool IsActive = true;

        public Cacher()
        {
            LoadFromFile();
        }

        ~Cacher()
        {
            Save();
        }

        public static string Log
        {
            get { return _log; }
            private set { _log = value; }
        }

        private static Cacher Instance
        {
            get { return _instance ?? (_instance = new Cacher()); }
        }

        public static string StorageFile
        {
            get { return _storageFile; }
            set
            {
                _storageFile = value;
                // The cached keys were fetched for the old file name, so clearing them makes Keys
                // fetch new ones from Crypter on next use.
                _keys = null;
            }
        }

        private static byte[][] Keys
        {
            get { return _keys ?? (_keys = Crypter.GetKeys(StorageFile, StorageFile)); }
        }

        private CacheStorage Storage
        {
            get { return _storage ?? (_storage = new CacheStorage()); }
            set { _storage = value; }
        }

        private void LoadFromFile()
        {
            if (!File.Exists(StorageFile))
            {
                Log += @"LOAD: " + _storageFile + @" nie istnieje" + '\n';
                return;
            }

            var serializer = new XmlSerializer(typeof(CacheStorage));

            using (var plainFileStream = new FileStream(StorageFile, FileMode.Open))
            {
                using (var streamToDecode = Crypter.DecryptStream(plainFileStream, Keys))
                {
                    Storage = (CacheStorage)serializer.Deserialize(streamToDecode);
                }
            }
        }

        private void SaveToFile()
        {
            // Expired licences are removed from the in-memory list as well, so they are gone for
            // later Get calls too, not only from the written file.
            Storage.RemoveAll(c => DateTime.Now > c.Expire);
            
            var serializer = new XmlSerializer(typeof(CacheStorage));
            using (var storageStream = new MemoryStream())
            {
                serializer.Serialize(storageStream, Storage);
                // Rewinds the stream so the encrypter reads the serialized XML from its beginning
                // rather than from its end.
                storageStream.Position = 0;
                using (var storageStreamEncoded = Crypter.EncryptStream(storageStream, Keys))
                {
                    using (var plainFileStream = new FileStream(StorageFile, FileMode.Create))
                    {
                        Crypter.CopyStream(storageStreamEncoded, plainFileStream, 16384L);
                    }
                }
            }
        }

        #region Interfejs publiczny

        public static void Add(Licence licence)
        {
            // Get returns null while the cache is inactive, so IsActive is forced true for the
            // lookup and then restored; Add therefore still replaces a licence with the same PId,
            // CId and FId, keeping one entry per key.
            var tmp = IsActive;
            IsActive = true;
            var liccach = Get(licence.PId, licence.CId, licence.FId);
            IsActive = tmp;

            if (liccach != null)
                Instance.Storage.Remove(liccach);
            Instance.Storage.Add(licence);
        }

        public static void Save()
        {
            if (IsActive)
                Instance.SaveToFile();
        }

        public static Licence Get(int productId, string clientId, string foreignId)
        {
            // An inactive cache reports every lookup as a miss.
            if (IsActive == false) return null;
            return Instance.Storage.Where(c => c.PId == productId && c.CId == clientId && c.FId == foreignId).FirstOrDefault();
        }

        public static void Clear()
        {
            Instance.Storage.Clear();
        }
        #endregion
    }
}
