/*
 * Writes an API transfer object of type T as DataContract XML and encrypts that text with a
 * Crypter built from the API key and T's name. Deserialize undoes both steps in reverse order. One
 * instance keeps its Crypter and serializer, so it can be reused for both directions.
 */
using System;
using System.IO;
using System.Runtime.Serialization;
using System.Text;
using System.Xml;

namespace ZenvoRix.InstallKey.Common
{
    /// <summary>
    /// Serializes API content to text encrypted with the API key, and back. Content made with
    /// another key, or altered, throws TransferObjectException.
    /// </summary>
    public class TransferObjectSerializer<T> where T : class, IApiTransferObject
    {
        private readonly Crypter _crypter;
        private readonly DataContractSerializer _serializer = new DataContractSerializer(typeof(T));

        public TransferObjectSerializer(string apiKey)
        {
            _crypter = new Crypter(apiKey, typeof(T).Name);
        }

        public string Serialize(T content)
        {
            StringBuilder xml = new StringBuilder();
            // The using block closes the writer before the builder is read, which flushes any XML
            // still buffered.
            using (XmlWriter writer = XmlWriter.Create(xml))
                _serializer.WriteObject(writer, content);
            return _crypter.Encrypt(xml.ToString());
        }

        public T Deserialize(string content)
        {
            try
            {
                using (XmlReader reader = XmlReader.Create(new StringReader(_crypter.Decrypt(content))))
                    return (T)_serializer.ReadObject(reader);
            }
            catch (Exception e)
            {
                throw new TransferObjectException("The content did not verify with the API key", e);
            }
        }
    }
}
