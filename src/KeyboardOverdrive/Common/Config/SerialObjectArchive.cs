using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Runtime.Serialization.Formatters.Binary;
using System.Security.Cryptography;
using System.Text;

namespace KeyboardOverdrive.Common.Config
{
    /// <summary>
    /// An archive file (*.mzip) of named, serialized objects, compressed and encrypted
    /// with the key it is opened with; opened with another key it holds no entry.
    /// Every change is written to disk at once and announced with the entry name.
    /// </summary>
    public class SerialObjectArchive
    {
        #region Fields

        private static readonly byte[] signature = Encoding.ASCII.GetBytes("MZIP1");

        private readonly string archivePath;
        private readonly byte[] cipherKey;
        private readonly SortedDictionary<string, byte[]> entries = new SortedDictionary<string, byte[]>(StringComparer.Ordinal);

        /// <summary>
        /// The entry being deleted: FileDeleted handlers may still read it.
        /// </summary>
        private KeyValuePair<string, byte[]> deletedEntry;

        #endregion

        #region Events

        public event TextHandler FileAddOrUpdate;
        public event TextHandler FileDeleted;

        /// <summary>
        /// Raised with the old name; the caller's save of the renamed object then raises FileAddOrUpdate.
        /// </summary>
        public event TextHandler FileRename;

        #endregion

        public SerialObjectArchive(string archivePath, string key)
        {
            this.archivePath = archivePath;
            using (SHA256 sha = SHA256.Create())
            {
                cipherKey = sha.ComputeHash(Encoding.UTF8.GetBytes(key));
            }
            Load();
        }

        #region Reading

        /// <summary>
        /// Lists the names of the entries that start with the given path.
        /// </summary>
        public string[] GetDirectory(string path)
        {
            lock (entries)
            {
                List<string> names = new List<string>();
                foreach (string name in entries.Keys)
                {
                    if (name.StartsWith(path))
                    {
                        names.Add(name);
                    }
                }
                return names.ToArray();
            }
        }

        /// <summary>
        /// Returns a new copy of the stored object, or null when there is none.
        /// </summary>
        public object GetDeserializedObject(string name)
        {
            byte[] data;
            lock (entries)
            {
                if (!entries.TryGetValue(name, out data) && name.Equals(deletedEntry.Key))
                {
                    data = deletedEntry.Value;
                }
            }

            if (data == null || data.Length == 0)
            {
                return null;
            }
            return new BinaryFormatter().Deserialize(new MemoryStream(data));
        }

        #endregion

        #region Changes

        public void SaveSerializedObject(string name, object obj)
        {
            MemoryStream stream = new MemoryStream();
            new BinaryFormatter().Serialize(stream, obj);
            Store(name, stream.ToArray());
        }

        /// <summary>
        /// Adds an entry that holds no object.
        /// </summary>
        public void CreateEmptyObject(string name)
        {
            Store(name, new byte[0]);
        }

        public void DeleteObject(string name)
        {
            lock (entries)
            {
                if (!entries.ContainsKey(name))
                {
                    return;
                }
                deletedEntry = new KeyValuePair<string, byte[]>(name, entries[name]);
                entries.Remove(name);
                Write();
            }

            try
            {
                Raise(FileDeleted, name);
            }
            finally
            {
                deletedEntry = new KeyValuePair<string, byte[]>();
            }
        }

        public void RenameFile(string oldName, string newName)
        {
            lock (entries)
            {
                if (!entries.ContainsKey(oldName))
                {
                    return;
                }
                entries[newName] = entries[oldName];
                entries.Remove(oldName);
                Write();
            }
            Raise(FileRename, oldName);
        }

        private void Store(string name, byte[] data)
        {
            lock (entries)
            {
                entries[name] = data;
                Write();
            }
            Raise(FileAddOrUpdate, name);
        }

        private void Raise(TextHandler handler, string name)
        {
            if (handler != null)
            {
                handler(this, new TextArgs(name));
            }
        }

        #endregion

        #region File format

        /// <summary>
        /// Reads the archive; a missing file, or one written with another key, holds no entry.
        /// A file that can't be read, or that ends before its entries do, is an error.
        /// </summary>
        private void Load()
        {
            if (!File.Exists(archivePath))
            {
                return;
            }

            byte[] file = File.ReadAllBytes(archivePath);
            try
            {
                using (Aes aes = CreateCipher())
                {
                    byte[] iv = new byte[16];
                    Array.Copy(file, iv, iv.Length);
                    aes.IV = iv;
                    Stream plain = new CryptoStream(new MemoryStream(file, iv.Length, file.Length - iv.Length), aes.CreateDecryptor(), CryptoStreamMode.Read);
                    BinaryReader reader = new BinaryReader(new DeflateStream(plain, CompressionMode.Decompress));
                    if (Encoding.ASCII.GetString(reader.ReadBytes(signature.Length)) != Encoding.ASCII.GetString(signature))
                    {
                        return;
                    }

                    int count = reader.ReadInt32();
                    for (int i = 0; i < count; i++)
                    {
                        string name = reader.ReadString();
                        entries[name] = reader.ReadBytes(reader.ReadInt32());
                    }
                }
            }
            catch (CryptographicException)
            {
                entries.Clear();
            }
            catch (InvalidDataException)
            {
                entries.Clear();
            }
            catch (IOException e) when (!(e is EndOfStreamException))
            {
                entries.Clear();
            }
        }

        private void Write()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(archivePath));
            using (Aes aes = CreateCipher())
            using (FileStream file = File.Create(archivePath))
            {
                aes.GenerateIV();
                file.Write(aes.IV, 0, aes.IV.Length);
                using (BinaryWriter writer = new BinaryWriter(new DeflateStream(new CryptoStream(file, aes.CreateEncryptor(), CryptoStreamMode.Write), CompressionMode.Compress)))
                {
                    writer.Write(signature);
                    writer.Write(entries.Count);
                    foreach (KeyValuePair<string, byte[]> entry in entries)
                    {
                        writer.Write(entry.Key);
                        writer.Write(entry.Value.Length);
                        writer.Write(entry.Value);
                    }
                }
            }
        }

        private Aes CreateCipher()
        {
            Aes aes = Aes.Create();
            aes.Key = cipherKey;
            return aes;
        }

        #endregion
    }
}
