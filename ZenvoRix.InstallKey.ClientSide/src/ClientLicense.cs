using System;
using System.IO;
using System.Xml;
using System.Text;
using System.Web.Services;
using System.Web.Services.Protocols;
using System.Security.Cryptography;
using System.Security.Permissions;
using System.Collections.Generic;
using System.Management;
using ZenvoRix.InstallKey.ClientSide.InstallKeyValidator;
using ZenvoRix.InstallKey.Common;


namespace ZenvoRix.InstallKey.ClientSide
{
    /// <summary>
    /// Licence client for one keyset. The constructor rejects a password or keyset name that
    /// doesn't match the validation code. The surety is loaded lazily and cached in _surety.
    /// </summary>
    public class ClientLicense : IClientLicense
    {
		#region Private Members
        private string _validatorUrl;
        private Surety _surety;
        private string _password;
        private int _timeout;
        private Dictionary<string, object> _tempPropertyBag;
        private string _factorCode;
        private string _keysetName;
        private string _validationCode;
        private ISuretyStorage _persister;
        private bool _encryptLocalSurety;
		private ITimeProvider _timeProvider;
        private TrialEvaluator _trialEvaluator;
        private IList<IIdentifierFinder> _identifierFinders;
        private IClientIdentifierMatch _clientIdentifierMatch;
        #endregion


		#region Constructors
        /// <summary>
        /// A missing element gives null. A null validation code then fails inside the first check
        /// and surfaces as the keysetName ArgumentException.
        /// </summary>
        public ClientLicense(string password, string keysetFactorXml)
        {
            string factorCode = ReadFromFactorXml(keysetFactorXml, "FactorCode");
            string keysetName = ReadFromFactorXml(keysetFactorXml, "Name");
            string validationCode = ReadFromFactorXml(keysetFactorXml, "ValidationCode");
            CommonConstructor(password, keysetName, validationCode, factorCode);        
        }


        public ClientLicense(string password, string keysetName, string validationCode, string factorCode)
        {
             CommonConstructor(password, keysetName, validationCode, factorCode);        
        }


        /// <summary>
        /// Order matters: the keyset name and password checks run before ReadFactor, so a wrong
        /// password is reported as a password error rather than a factor code error.
        /// </summary>
        private void CommonConstructor(string password, string keysetName, string validationCode, string factorCode)
        {
             _timeProvider = null;
            _trialEvaluator = new TrialEvaluator(this);

            _identifierFinders = null;
            InitIdentifierFindersCollection();

            // This is the default matcher; callers can replace it through ClientIdentifierMatch.
            _clientIdentifierMatch = new MinCountClientIdentifierMatch(3);
            _encryptLocalSurety = false;

            
			//set validator url and timeout from the validator webservice proxy
            using (Validator proxy = new Validator()) 
            {
                // The proxy is built only to read its default URL and timeout, then disposed. Each
                // server call later builds its own proxy.
                _validatorUrl = proxy.Url; 
                _timeout = proxy.Timeout;        							
            }


            _surety = null;
            _keysetName = keysetName;
            _validationCode = validationCode;
            _factorCode = factorCode;
            _password = password;


            // check that the password and the keyset name match the validation code
            Hasher hasher = new Hasher(EnumHashSize.HashSize256);            
            bool check;
            try
            {
                // The validation code is split at Length / 2. The second half holds the keyset
                // name's salted hash and the first half the password's. For an 11-character code,
                // the password half is characters 0 to 4 and the name half is characters 5 to 10.
                check = hasher.IsHashWithSaltMatch(_keysetName, _validationCode.Substring(_validationCode.Length / 2));
            }
            catch (SystemException e)
            {
                throw new ArgumentException("KeysetName is not valid", "keysetName", e);
            }
            if (!check)
                throw new ArgumentException("KeysetName is not valid", "keysetName");            

            try
            {
                check = hasher.IsHashWithSaltMatch(_password, _validationCode.Substring(0, _validationCode.Length / 2));
            }
            catch (SystemException e)
            {
                throw new ArgumentException("Password is not valid for the keyset", "password", e);
            }
            if (!check)
                throw new ArgumentException("Password is not valid for the keyset", "password");
            
            // decrypt the factor code with the password and make sure it matches the keyset name
            try
            {
                // The decrypted value is discarded. This call exists only so that a factor code
                // the password can't decrypt throws here, wrapped as a factorCode
                // ArgumentException.
                ReadFactor();
            }
            catch (SystemException e)
            {
                throw new ArgumentException("FactorCode is not valid", "factorCode", e);
            }              


            _tempPropertyBag = new Dictionary<string, object>();
            _persister = null;

            log.Error("TRACE _CONSTRUTTORE FINE");
        }


		#endregion


		#region Properties
		/// <summary>
		/// Get or set the source of time information
		/// </summary>
        /// <remarks>
        /// ClientLicense uses ServerTimeProvider by default. and it querys 
        /// the server the time. 
        /// If you set it to LocalTimeProvider it uses the local
        /// system time/
        /// </remarks>
		public ITimeProvider TimeProvider
		{
			get
			{
                // Created lazily, so setting null makes the next get fall back to a new
                // ServerTimeProvider.
                if (_timeProvider == null)
                    _timeProvider = new ServerTimeProvider(this, _password);
				return _timeProvider;
			}
			set
			{
                // Assigning the same instance skips the trial evaluator refresh.
                if (_timeProvider == value)
                    return;
				_timeProvider = value;
				// the local trial evaluator needs to know when we change the time
                // provider it's using.
                _trialEvaluator.RefreshUtcTimeOnNextEval();
			}
		}

        public IClientIdentifierMatch ClientIdentifierMatch
        {
            get { return _clientIdentifierMatch; }
            set { _clientIdentifierMatch = value; }
        }
        #endregion


		/// <summary>
		/// Returns the inner XML, markup included, of the last element with this name, or null if
		/// none. XmlResolver is null so no external resources are fetched while parsing.
		/// </summary>
		private string ReadFromFactorXml(string keysetFactorXml, string elementName)
        {
            string value = null;
            using (MemoryStream xmlStream = new MemoryStream(Encoding.UTF8.GetBytes(keysetFactorXml)))
            {
                using (XmlTextReader reader = new XmlTextReader(xmlStream))
                {
                    reader.XmlResolver = null;
                    while (reader.Read())
                    {
                        if (reader.IsStartElement(elementName))
                        {                            
                            value = reader.ReadInnerXml();
                        }                            
                    }
                    reader.Close();
                }
                xmlStream.Close();
            }
            return value;
        }


        /// <summary>
        /// The factor is decrypted again on every call and the plaintext is never kept in a field.
        /// </summary>
        private string ReadFactor()
        {
            Crypter crypter = new Crypter(_password, KeysetFactor.KeysetVector);
            return crypter.Decrypt(_factorCode);
        }


        #region Properties
        /// <summary>
		/// Get or set the URI of the InstallKey validation web service (InstallKeyValidator web
		/// service)
		/// </summary>
		public string ValidatorUrl
		{
			get
			{
				return _validatorUrl;
			}
			set
			{
				_validatorUrl = value;
			}
		}


		/// <summary>
		/// Get or set the time in milliseconds before a web service request
		/// times out.
		/// </summary>
		public int Timeout
		{
			get
			{
				return _timeout;
			}
			set
			{
				_timeout = value;
			}
		}
        

		/// <summary>
		/// Get the name of the keyset for this license
		/// </summary>
		public string KeysetName
		{
			get
			{
				return _keysetName;
			}
		}
        #endregion


        /// <summary>
        /// Only InstallKeyFormatException maps to false. Any other exception from decryption or
        /// conversion propagates.
        /// </summary>
        public bool DoesInstallKeyMatchKeyset(string installKey)
        {
            KeysetFactor factor = new KeysetFactor(ReadFactor());
            try
            {
                factor.ConvertFromInstallKey(installKey);
            }
            catch (InstallKeyFormatException)
            {
                return false;
            }
            return true;
        }


        /// <summary>
        /// Use this method to request a surety generated on the server.  
        /// </summary>
        /// <param name="installKey">The install key used to generate the surety</param>
        /// <returns>The status of the request</returns>
        /// <remarks>
        /// This method will make a web service call to the InstallKey validation server.
        /// This server will check that the install key is valid and then generate a surety
        /// using the install identifiers sent up within a property bag.  Some of the important
        /// data that the server uses to generate the surety is: install key, keyset name, 
        /// server time, install identifiers, and hardcoded "extension" data on the server.
        /// The end result is the surety will be saved locally and used to determine whether
        /// the application is licensed - basically a call to the IsLicensed property
        /// will validate that the surety is for this install key, this keyset, this hardware, and 
        /// that "now" falls within the time constraints (hence the server time).
        /// </remarks>
		public EnumValidationStatus ValidateAgainstServer(string installKey) 
        {
			// generate an unvalidated surety from our install key and various identifiers
            string unvalidatedSuretyXml = PrivateGetUnvalidatedSurety(installKey);
       
			// send the surety to the server for validation
			//  (the connection to the server is established in the
			//  constructor of the proxy)
			string validatedSuretyXml;
            // An empty or null ValidatorUrl leaves the proxy's configured URL in place. Timeout is
            // always applied.
            using(Validator proxy = new Validator()) 
            {
			    if (!string.IsNullOrEmpty(ValidatorUrl))
				    proxy.Url = ValidatorUrl;
			    proxy.Timeout = Timeout;
			    validatedSuretyXml = proxy.ValidateSurety(unvalidatedSuretyXml);
            }

			// deserialize the surety and validate it
            _surety = Surety.DeserializeSurety(validatedSuretyXml, _password);

			// persist the surety locally
			PersistLocalSurety(Surety.SerializeSurety(_surety, _password));

			// return the status to the requester
			return _surety.ValidationStatus;
		}

		/// <summary>
		/// Offline flow: the returned XML is carried to the server by other means, and the reply is
		/// passed to ApplyValidatedSurety.
		/// </summary>
		public string GetUnvalidatedSurety(string installKey)
		{
            string suretyXml = PrivateGetUnvalidatedSurety(installKey);						
			return suretyXml;
		}

		/// <summary>
		/// Each failed check returns before _surety or local storage is touched, so a rejected
		/// reply leaves the current licence in place. A malformed install key or undecryptable XML
		/// throws instead of returning a status.
		/// </summary>
		public EnumValidationStatus ApplyValidatedSurety(string installKey, string suretyXml)
		{
            Surety newSurety = Surety.DeserializeSurety(suretyXml, _password);

			// we must match the keyset
			if (_keysetName != newSurety.Keyset)
				return EnumValidationStatus.InvalidOrUnprovenSurety;

			// the surety's install guid must match the given install key
            KeysetFactor keysetFactor = new KeysetFactor(ReadFactor());	
			// Decides whether the reply was issued for this install key.
			if (keysetFactor.ConvertFromInstallKey(installKey) != newSurety.InstallGuid)
				return EnumValidationStatus.InvalidOrUnprovenSurety;

			// the surety's install identifiers must match
			if (!VerifyIdentifierMatch(newSurety))
				return EnumValidationStatus.InvalidOrUnprovenSurety;

			// the surety must be valid
			if (newSurety.ValidationStatus != EnumValidationStatus.Success)
				return newSurety.ValidationStatus;

			_surety = newSurety;

			// persist the surety locally
			PersistLocalSurety(Surety.SerializeSurety(_surety, _password));

			// return the status to the requester
			return _surety.ValidationStatus;
		}

		private string PrivateGetUnvalidatedSurety(string installKey)
		{   
            // A malformed install key throws here, before any hardware is queried.
            KeysetFactor keysetFactor = new KeysetFactor(ReadFactor());	

			// initialize our new surety
			Surety newSurety = new Surety();
			newSurety.InstallGuid = keysetFactor.ConvertFromInstallKey(installKey);
			newSurety.Keyset = _keysetName;

			// gather identifiers
			IdentifierFinder finder = new MasterFinder(IdentifierFinders);
			finder.Find();
			// Identifiers are gathered fresh from the hardware on every request.
			newSurety.InstallIdentifiers.AddRange(finder.InstallIdentifiers);

			// add our property bags
			foreach (KeyValuePair<string, object> item in PropertyBag)
				newSurety.PropertyBag.Add(item.Key, item.Value);

			// package new surety - encrypted so that they can't
			//  look at the surety in flight and spoof it
            string suretyXml = Surety.SerializeSurety(newSurety, _password);			
			return suretyXml;
		}


        public IList<IIdentifierFinder> IdentifierFinders
        {
            get { return _identifierFinders; }
        }
        /// <summary>
        /// Callers may edit IdentifierFinders. The same list feeds both the request and
        /// VerifyIdentifierMatch, so changing it after licensing can make the stored identifiers
        /// stop matching.
        /// </summary>
        private void InitIdentifierFindersCollection()
        {
            if (_identifierFinders == null)
                _identifierFinders = new List<IIdentifierFinder>();

            _identifierFinders.Clear();

            _identifierFinders.Add(new MacAddressFinder());
            _identifierFinders.Add(new HardDiskFinder());
            _identifierFinders.Add(new ProcessorFinder());
            _identifierFinders.Add(new BiosFinder());
        }


		#region license status
		/// <summary>
		/// Use this property to determine whether the surety is valid.
		/// </summary>
		/// <remarks>
		/// Checks the local surety - which is gathered from the internal
		/// secure source.  This source is generally from internal file as of 4/17/2004.
		/// Use this method to make sure that the client is licensed to 
		/// run the software.
		/// </remarks>
		public bool IsLicensed
		{
			// The first call loads, decrypts and checks the stored surety against this machine.
			// Any failure there returns false rather than throwing. Once cached, the surety is not
			// reloaded and identifiers are not checked again; only the status is checked on each
			// call.
			get 
			{
                log.Error("CONTROLLO_ERRORI_TRACE");
                log.Error("_surety is null (inizio controllo) = ");
                log.Error(_surety == null);



                if (_surety == null)
				{
					// get the cached valid surety
                    string suretyXml;
                    try
                    {
                        suretyXml = ReadLocalSurety();
                    }
                    catch (Exception e)
                    {
                        log.Error("ERRORE_01", e);
						return false;
                    }
                    if (suretyXml == null) {
                        log.Error("ERRORE_02");
						return false;
                    }

					// deserialize the surety
                    Surety surety;
                    try
                    {
                        surety = Surety.DeserializeSurety(suretyXml, _password);
                    }
                    catch (Exception e)
                    {
                        log.Error("ERRORE_03", e);
						return false;
                    }

					// make sure that our installer matches the local installer
					if (!VerifyIdentifierMatch(surety))
                    {
                        log.Error("ERRORE_04");
						return false;
                    }

					// everything's cool, hook up the local variable
					_surety = surety;
				}

                
                // Also covers a surety cached by ValidateAgainstServer with a non-Success status.
                if (_surety.ValidationStatus != EnumValidationStatus.Success)
                {
                    log.Error("ERRORE_05");
                    return false;
                }

                return true;
			}
		}


		/// <summary>
		/// IClientLicense's answer: the same as IsLicensed.
		/// </summary>
		public bool GetIsLicensed()
		{
			return IsLicensed;
		}


		/// <summary>
		/// Use this property to determine whether we are running a trial edition
		/// </summary>
		/// <remarks>
		/// This method will only check the local surety that was serialized
		/// when you called the ValidateAgainstServer method.         
		/// </remarks>
		public bool IsTrial
		{
			get 
			{
				// Every licence detail below requires a licence and throws NotLicensedException
				// otherwise.
				if (!IsLicensed)
				{
					throw new NotLicensedException("A valid license was expected");
				}

				return _surety.IsTrial;
			}
		}


		/// <summary>
		/// Use this property to determine whether the trial has expired
		/// </summary>
		/// <remarks>
		/// This method will check against the local surety to see whether it 
		/// has expired.  If there is no local surety, a NotLicensedException
		/// will be thrown.
		/// </remarks>
        public DateTime TrialExpires 
        {
            get
            {
                if (!IsLicensed)
                {
                    throw new NotLicensedException("A valid license was expected");
                }

                return _surety.TrialExpires;
            }
        }
        

		/// <summary>
		/// Checks to see whether the trial has expired
		/// </summary>
		/// <returns></returns>
		public bool IsTrialExpired()
		{
			// A non-trial licence never expires here. For trials, the decision is delegated to the
			// trial evaluator, which TimeProvider's setter tells to refresh.
			if (!IsLicensed)
			{
				throw new NotLicensedException("A valid license was expected");
			}
			
			//version_normal
            if (!IsTrial)
                return false;

            //version_expiring
            return _trialEvaluator.IsExpired();
		}


        /// <summary>
        /// Get the verified install key from the local surety
        /// </summary>
        public string InstallKey
		{
			get 
				{
					if (!IsLicensed)
					{
						throw new NotLicensedException("A valid license was expected");
					}
				
                    // The install key is not stored. It is rebuilt from the surety's install GUID
                    // through the keyset factor.
                    KeysetFactor keysetFactor = new KeysetFactor(ReadFactor());								
					return keysetFactor.ConvertToInstallKey(_surety.InstallGuid);
				}
		}


        /// <summary>
        /// Get the install count on this key.
        /// </summary>
        public int InstallCount
        {
            get
            {
                if (!IsLicensed)
                {
                    throw new NotLicensedException("A valid license was expected");
                }
                return _surety.InstallCount;
            }
        }


        public int MaxInstalls
        {
            get
            {
                if (!IsLicensed)
                {
                    throw new NotLicensedException("A valid license was expected");
                }
                return _surety.MaxInstalls;
            }
        }

		/// <summary>
		/// Get the customer name associated with the install key
		/// </summary>
		public string CustomerName
		{
			get
			{
				if (!IsLicensed)
				{
					throw new NotLicensedException("A valid license was expected");
				}

				return _surety.CustomerName;
			}
		}        
		#endregion


        /// <summary>
        /// Get the property bag of any extra properties contained in the surety
        /// </summary>
        public Dictionary<string, object> PropertyBag
        {
            // Before licensing, callers fill a temporary bag that is copied into the request.
            // Afterwards, the surety's bag is returned, so temporary values are no longer visible.
            // Reading this may trigger a load from storage.
            get 
            { 
                if (!IsLicensed)
                    return _tempPropertyBag;
                else
                    return _surety.PropertyBag;
            }
        }          
		

		#region identifier comparison        
        /// <summary>
        /// Rescans the hardware on each call. ClientIdentifierMatch must not be null, or this
        /// throws; in IsLicensed that exception is not caught.
        /// </summary>
        private bool VerifyIdentifierMatch(Surety surety)
		{
            IdentifierFinder foundIdentifiers = new MasterFinder(IdentifierFinders);
			foundIdentifiers.Find();


            log.Debug("TRACE surety identifier list :");
            foreach (InstallIdentifier identifier in surety.InstallIdentifiers) 
            {
                log.Debug("TRACE : " + identifier.IdentifierType.ToString() + " " + identifier.HashedValue.ToString());
            }

            log.Debug("TRACE master identifier list :");
            foreach (InstallIdentifier identifier in foundIdentifiers.InstallIdentifiers)
            {
                log.Debug("TRACE : " + identifier.IdentifierType.ToString() + " " + identifier.HashedValue.ToString());
            }


            // The stored identifiers are passed first and the freshly found ones second.
            bool isMatch = ClientIdentifierMatch.IsMatch(surety.InstallIdentifiers, foundIdentifiers.InstallIdentifiers);
			return isMatch;
		}
		#endregion


		#region secure storage
		/// <summary>
		/// Get or set the surety storage mechanism
		/// </summary>
        /// <remarks>
        /// You can use your own storage mechanism by implementing
        /// ISuretyStorage.  Otherwise the SuretyStorageFile object, 
        /// which is the default, is used.
        /// </remarks>
		public ISuretyStorage SuretyStorage
		{
			get
			{
				return _persister;
			}
			set
			{
				_persister = value;
			}
		}


        /// <summary>
        /// Get or set whether the locally stored surety will be encrypted at rest.
        /// </summary>
        /// <remarks>
        /// Once you call ValidateAgainstServer or ApplyValidatedSurety, it will serialize a good 
        /// surety to the surety storage.  By default, we do not encrypt this information 
        /// because it can slow down the serialization and deserialization process significantly.  However
        /// if you set this variable.  I suggest that you use it from the outset.  If you
        /// do change the state of this variable, be sure to run the license again
        /// so that it will serialize a surety based on the new configuration.
        /// </remarks>
        public bool EncryptLocalSurety
        {
            get { return _encryptLocalSurety; }
            set { _encryptLocalSurety = value; }
        }


        /// <summary>
        /// Read the surety from the local store
        /// </summary>
        /// <returns></returns>
        private string ReadLocalSurety()
        {
            // Without a custom persister, a new file storage is made per call. Initialize runs
            // every time so the keyset name is set before the filename is derived.
            ISuretyStorage suretyStorage;
            if (_persister != null)
                suretyStorage = _persister;
            else
                suretyStorage = new SuretyStorageFile();

            suretyStorage.Initialize(KeysetName);
            // Storage returns null when nothing is stored. DecryptSurety passes that through, and
            // IsLicensed turns it into false.
            return DecryptSurety(suretyStorage.RestoreSurety());
        }


        /// <summary>
        /// store the suretyXml locally - encrypting it if need be.
        /// </summary>
        /// <param name="suretyXml"></param>
        private void PersistLocalSurety(string suretyXml)
        {
            ISuretyStorage suretyStorage;
            if (_persister != null)
                suretyStorage = _persister;
            else
                suretyStorage = new SuretyStorageFile();

            suretyStorage.Initialize(KeysetName);
            suretyStorage.PersistSurety(EncryptSurety(suretyXml));
        }


        /// <summary>
        /// Encrypt the surety if they deem it - careful because there is a 
        /// non-trivial performance hit, that's why it is configurable
        /// </summary>
        /// <param name="surety"></param>
        /// <returns></returns>
        private string EncryptSurety(string surety)
        {
            // they don't want encrypted surety
            if (!EncryptLocalSurety)
                return surety;

            // Uses the same password and vector as the factor code, so only a holder of the keyset
            // password can read it back.
            Crypter crypter = new Crypter(_password, KeysetFactor.KeysetVector);

            byte[] encryptedStream;
            using (MemoryStream stream = new MemoryStream())
            {
                using (StreamWriter writer = new StreamWriter(stream, System.Text.Encoding.UTF8))
                {
                    using (XmlWriter xmlWriter = XmlWriter.Create(writer))
                    {
                        xmlWriter.WriteStartDocument();
                        xmlWriter.WriteStartElement("EncryptedSurety");
                        xmlWriter.WriteString(crypter.Encrypt(surety));
                        xmlWriter.WriteEndElement();
                        xmlWriter.WriteEndDocument();
                        xmlWriter.Flush();
                        xmlWriter.Close();
                    }
                    writer.Flush();
                    writer.Close();
                }
                encryptedStream = stream.ToArray();
            }
            // The result is an XML document with an EncryptedSurety root whose text is the
            // ciphertext.
            return System.Text.Encoding.UTF8.GetString(encryptedStream);

        }


        /// <summary>
        /// Decrypt the surety xml if we encrypted it when we stored it
        /// </summary>
        /// <param name="surety"></param>
        /// <returns></returns>
        private string DecryptSurety(string surety)
        {
            if (surety == null)
                return null;
            
            string serializedSurety = surety;            
            using (MemoryStream stream = new MemoryStream(Encoding.UTF8.GetBytes(surety)))
            {
                using (XmlReader xmlReader = XmlReader.Create(stream))
                {
                    XmlNodeType nType = xmlReader.MoveToContent();
                    // Only a root element named EncryptedSurety is decrypted; any other document
                    // is returned unchanged. Input that isn't XML throws here.
                    if (nType == XmlNodeType.Element && xmlReader.Name == "EncryptedSurety")
                    {
                        Crypter crypter = new Crypter(_password, KeysetFactor.KeysetVector);
                        serializedSurety = crypter.Decrypt(xmlReader.ReadElementContentAsString());
                    }
                    xmlReader.Close();
                }
                stream.Close();
            }
            return serializedSurety;
        }
        #endregion	


		#region Private Variables
        /// <summary>
        /// Shared by all instances.
        /// </summary>
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(typeof(ClientLicense));
		#endregion
    }
}
