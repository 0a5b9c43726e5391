using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Text;
using System.Xml;

namespace ZenvoRix.InstallKey.Common
{
    /// <summary>
    /// What the licence server vouches for: an installation of a keyset's install key on the
    /// hardware its identifiers describe, with the licence's terms.
    /// </summary>
    [DataContract]
    public class Surety
    {
        private const string RootName = "Surety";
        private static readonly XmlWriterSettings NoDeclaration = new XmlWriterSettings { OmitXmlDeclaration = true };

        public Surety()
        {
            InstallIdentifiers = new List<InstallIdentifier>();
            PropertyBag = new Dictionary<string, object>();
        }

        [DataMember]
        public Guid InstallGuid { get; set; }

        [DataMember]
        public string Keyset { get; set; }

        [DataMember]
        public List<InstallIdentifier> InstallIdentifiers { get; private set; }

        [DataMember]
        public Dictionary<string, object> PropertyBag { get; private set; }

        [DataMember]
        public EnumValidationStatus ValidationStatus { get; set; }

        [DataMember]
        public bool IsTrial { get; set; }

        [DataMember]
        public DateTime TrialExpires { get; set; }

        [DataMember]
        public int InstallCount { get; set; }

        [DataMember]
        public int MaxInstalls { get; set; }

        [DataMember]
        public string CustomerName { get; set; }

        /// <summary>
        /// Gives an XML document whose Surety root holds the surety encrypted with the password.
        /// It has no XML declaration, so it reads back from text in any encoding.
        /// </summary>
        public static string SerializeSurety(Surety surety, string password)
        {
            StringBuilder content = new StringBuilder();
            using (XmlWriter writer = XmlWriter.Create(content, NoDeclaration))
                new DataContractSerializer(typeof(Surety)).WriteObject(writer, surety);

            StringBuilder document = new StringBuilder();
            using (XmlWriter writer = XmlWriter.Create(document, NoDeclaration))
            {
                writer.WriteStartElement(RootName);
                writer.WriteString(new Crypter(password, KeysetFactor.KeysetVector).Encrypt(content.ToString()));
                writer.WriteEndElement();
            }
            return document.ToString();
        }

        /// <summary>
        /// Any failure, from XML that is no surety to a wrong password, throws
        /// TransferObjectException.
        /// </summary>
        public static Surety DeserializeSurety(string suretyXml, string password)
        {
            try
            {
                string content;
                using (XmlReader reader = XmlReader.Create(new StringReader(suretyXml)))
                {
                    reader.MoveToContent();
                    if (reader.Name != RootName)
                        throw new TransferObjectException("The XML is not a surety");
                    content = new Crypter(password, KeysetFactor.KeysetVector).Decrypt(reader.ReadElementContentAsString());
                }
                using (XmlReader reader = XmlReader.Create(new StringReader(content)))
                    return (Surety)new DataContractSerializer(typeof(Surety)).ReadObject(reader);
            }
            catch (TransferObjectException)
            {
                throw;
            }
            catch (Exception e)
            {
                throw new TransferObjectException("The surety could not be read", e);
            }
        }
    }
}
