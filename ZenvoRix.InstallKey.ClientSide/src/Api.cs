/*
 * Wraps a remote WCF API processor service for reading keysets and for creating, reading, updating
 * and deleting sure keys and their properties. Each public method fills a content object and
 * passes it to SendApiRequest, which stamps the login name and an encrypted password onto it,
 * serializes it with the API key, and wraps it in an ApiProcessorRequest with the request name and
 * this assembly's version. SendProcessRequest sends that request through a new client, checks the
 * response name and result, and throws InstallKeyException on a mismatch or a failure result. The
 * deserialized reply content goes back to the public method. Connection settings and credentials
 * are fixed at construction, and the only state that changes afterwards is the cached server
 * version.
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Collections.Generic;
using ZenvoRix.InstallKey.ClientSide.ServiceReferenceApi;
using ZenvoRix.InstallKey.Common;

namespace ZenvoRix.InstallKey.ClientSide
{
    public sealed class Api
    {
        /// <summary>
        /// Binding and endpoint are reused for every call, and each request builds its own client
        /// from them.
        /// </summary>
        private Binding _binding;
        private EndpointAddress _endpointAddress;
        /// <summary>
        /// Sent as the Keyset value on every request and also passed to Crypter together with the
        /// API key.
        /// </summary>
        private string _loginName;
      /// <summary>
      /// Never sent as given; SendApiRequest encrypts it into Countersign on each request.
      /// </summary>
      private string _password;
      /// <summary>
      /// Key for both the password encryption and the TransferObjectSerializer that writes request
      /// content and reads the reply.
      /// </summary>
      private string _apiKey;

        /// <summary>
        /// Cache for ServerVersion; null means the server has not been asked yet.
        /// </summary>
        private Version _serverVersion;

        /// <summary>
        /// Takes the caller's binding and endpoint as they are, with no change to timeouts or
        /// security.
        /// </summary>
        public Api(Binding binding, EndpointAddress endpointAddress, string apiKey, string loginName, string password)
        {
            _loginName = loginName;
            _password = password;
          _apiKey = apiKey;

            _binding = binding;
            _endpointAddress = endpointAddress;

            _serverVersion = null;
        }

        /// <summary>
        /// The string is parsed into a Uri here, so a malformed URL fails in the Uri constructor
        /// rather than on the first request.
        /// </summary>
        public Api(string serviceUrl, string apiKey, string loginName, string password)
            : this(new Uri(serviceUrl), apiKey, loginName, password) { }

        public Api(Uri serviceUri, string apiKey, string loginName, string password)
        {
            _loginName = loginName;
            _password = password;
            _apiKey = apiKey;

            var binding = new BasicHttpBinding();
            // Only an https scheme, in any letter case, turns on transport security with no client
            // credential; any other scheme keeps the binding's default security mode.
            if (serviceUri.Scheme.ToLowerInvariant() == "https")
            {
                binding.Security.Mode = BasicHttpSecurityMode.Transport;
                binding.Security.Transport.ClientCredentialType = HttpClientCredentialType.None;
            }
            _binding = binding;
            // Ten-minute send timeout, applied to every request from this instance.
            _binding.SendTimeout = new TimeSpan(0, 10, 0);
            _endpointAddress = new EndpointAddress(serviceUri);

            _serverVersion = null;
        }

        private ApiProcessorResponse SendProcessRequest(ApiProcessorRequest request)
        {
            ApiProcessorResponse response;

            // A new client per request; the using block disposes it right after the single call,
            // so no connection is held between requests.
            using (var client = new ApiProcessorClient(_binding, _endpointAddress))
            {
                response = client.ApiProcess(request);
            }

            // The response must echo the request name: a request named ReadKeysets must come back
            // with ResponseName ReadKeysets, and any other name is an error before the result is
            // even read.
            if (response.ResponseName != request.RequestName)
                throw new InstallKeyException("Response name does not match request name");

            // ResponseResult arrives as a string and is parsed into EnumApiResult; a non-numeric
            // string naming no member makes Enum.Parse throw ArgumentException, while a numeric
            // string outside the defined members reaches the default case.
            switch ((EnumApiResult)Enum.Parse(typeof(EnumApiResult), response.ResponseResult))
            {
                case EnumApiResult.Success:
                    break;
                // With Exception, ResponseContent is not used and the message says the server
                // withholds the details.
                case EnumApiResult.Exception:
                    throw new InstallKeyException(
                    "The API request failed.  The error details were intentionally not provided by the server, because the server is configured to not send error message content.");
                // Fault carries the server's error text in ResponseContent, which is appended to
                // the message.
                case EnumApiResult.Fault:
                    throw new InstallKeyException("The API request failed.  " + response.ResponseContent);
                default:
                    throw new InstallKeyException("Unrecognized enum value " + response.ResponseResult);
            }

            return response;
        }

        /// <summary>
        /// After one successful call, later reads return the cached value without contacting the
        /// server.
        /// </summary>
        public Version ServerVersion
        {
            get
            {
                if (_serverVersion == null)
                {
                    // Sends an empty VersionContent and keeps only the Version field of the reply.
                    var content = SendApiRequest("ServerVersion", new VersionContent());
                    _serverVersion = content.Version;

                }
                return _serverVersion;
            }
        }

        /// <summary>
        /// Shared path for every public call. It fills credentials into the content, serializes and
        /// sends it, then returns the server's reply as a new object of the same type T, which is
        /// why callers reassign their content variable to read results.
        /// </summary>
        private T SendApiRequest<T>(string requestName, T content) where T : class, IApiTransferObject
        {
            // Keyset carries the login name here, not a keyset identifier.
            content.Keyset = _loginName;

          // A new Crypter is built for each request from the API key and the login name.
          var crypter = new Crypter(_apiKey, _loginName);
          content.Countersign = crypter.Encrypt(_password);

          var serializer = new TransferObjectSerializer<T>(_apiKey);

            var request = new ApiProcessorRequest();
            request.RequestName = requestName;
            request.RequestContent = serializer.Serialize(content);
            request.RequestVersion = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;

            ApiProcessorResponse response = SendProcessRequest(request);

            // Only reached on Success, because SendProcessRequest throws for every other result.
            return serializer.Deserialize(response.ResponseContent);

        }

        /// <summary>
        /// Asks for at most one keyset (Skip 0, Limit 1) with an equality filter on its primary key
        /// and properties included, and returns null when nothing matches. This path does not call
        /// ValidateKeysetFilter.
        /// </summary>
        public ApiKeyset ReadKeyset(int pkKeyset)
        {
            var content = new ReadKeysetsContent();
            content.Filters.Add(new KeysetFilter(EnumServerKeysetField.PKKeyset, EnumServerFilterType.EqualTo, pkKeyset));
            content.Skip = 0;
            content.Limit = 1;
            content.ReturnProperties = true;
            content = SendApiRequest("ReadKeysets", content);
            if (content.Keysets.Count == 0)
                return null;
            return content.Keysets[0];
        }

        /// <summary>
        /// Same single-row lookup as the primary-key overload, but matching on Name.
        /// </summary>
        public ApiKeyset ReadKeyset(string keysetName)
        {
            ReadKeysetsContent content = new ReadKeysetsContent();
            content.Filters.Add(new KeysetFilter(EnumServerKeysetField.Name, EnumServerFilterType.EqualTo, keysetName));
            content.Skip = 0;
            content.Limit = 1;
            content.ReturnProperties = true;
            content = SendApiRequest("ReadKeysets", content);
            if (content.Keysets.Count == 0)
                return null;
            return content.Keysets[0];
        }

        /// <summary>
        /// Wraps one optional filter and one optional sort into lists. A null filter or sort
        /// becomes an empty list, so ReadKeysets(null, null, 0, 10) sends no filters or sorts with
        /// Skip 0 and Limit 10.
        /// </summary>
        public IList<ApiKeyset> ReadKeysets(KeysetFilter filter, KeysetSort sort, int skip, int limit)
        {
            List<KeysetFilter> filters = new List<KeysetFilter>();
            if (filter != null)
                filters.Add(filter);
            var sorts = new List<KeysetSort>();
            if (sort != null)
                sorts.Add(sort);

            return ReadKeysets(filters, sorts, skip, limit);
        }

        /// <summary>
        /// Copies filters and sorts into the request content. ReturnProperties is not set here,
        /// unlike in ReadKeyset.
        /// </summary>
        public IList<ApiKeyset> ReadKeysets(IEnumerable<KeysetFilter> filters, IEnumerable<KeysetSort> sorts, int skip, int limit)
        {
            ReadKeysetsContent content = new ReadKeysetsContent();
            if (filters != null)
            {
                foreach (KeysetFilter f in filters)
                {
                    // Filters whose FilterType is NOT_SET are dropped silently: they are neither
                    // sent nor validated.
                    if (f.FilterType != EnumServerFilterType.NOT_SET)
                    {
                        content.Filters.Add(f);
                        // A filter that fails the check throws before any request is sent, even
                        // though it was already added to the content.
                        ValidateKeysetFilter(f);
                    }
                }
            }
            if (sorts != null)
            {
                foreach (KeysetSort s in sorts)
                {
                    content.Sorts.Add(s);
                }
            }
            // Skip and limit are sent as given, with no range check on the client.
            content.Skip = skip;
            content.Limit = limit;

            content = SendApiRequest("ReadKeysets", content);
            return content.Keysets;
        }

        /// <summary>
        /// Accepts only Name, which needs a String value and allows any filter type, and PKKeyset,
        /// which needs an Int32 value and only EqualTo or NotEqualTo. Any other field throws
        /// NotImplementedException.
        /// </summary>
        private void ValidateKeysetFilter(KeysetFilter f)
        {
            switch (f.FilterOn)
            {
                case EnumServerKeysetField.Name:
                    if (f.FilterValue.GetType() != typeof(String))
                        throw new InstallKeyException("The filter value must be a String type for " + f.FilterOn.ToString());
                    break;
                case EnumServerKeysetField.PKKeyset:
                    // The runtime type must be exactly Int32, so a long or short holding the same
                    // number is rejected.
                    if (f.FilterValue.GetType() != typeof(Int32))
                        throw new InstallKeyException("The filter value must be a Int32 type for " + f.FilterOn.ToString());
                    switch (f.FilterType)
                    {
                        case EnumServerFilterType.EqualTo:
                        case EnumServerFilterType.NotEqualTo:
                            break;
                        default:
                            throw new InstallKeyException("The filter type " + f.FilterType.ToString() + " is not valid for " + f.FilterOn.ToString());
                    }
                    break;
                default:
                    throw new NotImplementedException();
            }
        }        

        /// <summary>
        /// A null filter sends an empty filter list.
        /// </summary>
        public int ReadKeysetsCount(KeysetFilter filter)
        {
            var filters = new List<KeysetFilter>();
            if (filter != null)
                filters.Add(filter);

            return ReadKeysetsCount(filters);
        }

        /// <summary>
        /// Drops NOT_SET filters as ReadKeysets does, but does not validate the remaining ones;
        /// returns the server's Count.
        /// </summary>
        public int ReadKeysetsCount(IEnumerable<KeysetFilter> filters)
        {
            ReadKeysetsCountContent content = new ReadKeysetsCountContent();
            if (filters != null)
            {
                foreach (KeysetFilter f in filters)
                {
                    if (f.FilterType != EnumServerFilterType.NOT_SET)
                    {
                        content.Filters.Add(f);
                    }
                }
            }

            content = SendApiRequest("ReadKeysetsCount", content);
            return content.Count;

        }

        /// <summary>
        /// Checks arguments on the client first: a null customerName throws, and a violationLimit
        /// of 0 throws ArgumentException before any request. Returns the new key's primary key from
        /// the reply.
        /// </summary>
        public int CreateSureKey(int pkKeyset, string customerName, int violationLimit, DateTime? trialExpiresDate, IEnumerable<ApiSureKeyProperty> properties)
        {
            if (customerName == null)
                throw new ArgumentNullException("customerName");
            if (violationLimit < 1)
                throw new ArgumentException("violationLimit value must be greater than zero", "violationLimit");

            var content = new CreateSureKeyContent();
            content.PKKeyset = pkKeyset;
            content.CustomerName = customerName;
            content.ViolationLimit = violationLimit;
            // A null trialExpiresDate is passed on unchanged.
            content.TrialExpires = trialExpiresDate;
            if (properties != null)
            {
                foreach (ApiSureKeyProperty p in properties)
                {
                    content.Properties.Add(p);
                }
            }

            content = SendApiRequest("CreateSureKey", content);

            return content.PKSureKey;
        }

        /// <summary>
        /// Each of these four setters changes one field through UpdateSureKey, tagged with an
        /// EnumSureKeyUpdateType.
        /// </summary>
        public void UpdateSureKeyIsRevoked(int pkSureKey, bool isRevoked)
        {
            UpdateSureKey(pkSureKey, EnumSureKeyUpdateType.IsRevoked, isRevoked);
        }

        public void UpdateSureKeyViolationLimit(int pkSureKey, int violationLimit)
        {
            UpdateSureKey(pkSureKey, EnumSureKeyUpdateType.ViolationLimit, violationLimit);
        }

        public void UpdateSureKeyTrialExpiresDate(int pkSureKey, DateTime? trialExpiresDate)
        {
            UpdateSureKey(pkSureKey, EnumSureKeyUpdateType.TrialExpires, trialExpiresDate);
        }

        /// <summary>
        /// Only the customer-name setter rejects null; the trial-date setter passes null on.
        /// </summary>
        public void UpdateSureKeyCustomerName(int pkSureKey, string customerName)
        {
            if (customerName == null)
                throw new ArgumentNullException("customerName");
            UpdateSureKey(pkSureKey, EnumSureKeyUpdateType.CustomerName, customerName);
        }

        /// <summary>
        /// Value is boxed as object, so its type follows updateType as the public wrappers pass it:
        /// bool for IsRevoked, int for ViolationLimit, DateTime? for TrialExpires and string for
        /// CustomerName. The reply is discarded, and errors surface as exceptions from
        /// SendProcessRequest.
        /// </summary>
        private void UpdateSureKey(int pkSureKey, EnumSureKeyUpdateType updateType, object value)
        {
            var content = new UpdateSureKeyContent();
            content.PKSureKey = pkSureKey;
            content.UpdateType = updateType;
            content.Value = value;

            SendApiRequest("UpdateSureKey", content);
        }

        /// <summary>
        /// Reuses UpdateSureKeyContent with only PKSureKey assigned; the request name DeleteSureKey
        /// selects the operation.
        /// </summary>
        public void DeleteSureKey(int pkSureKey)
        {
            var content = new UpdateSureKeyContent();
            content.PKSureKey = pkSureKey;

            SendApiRequest("DeleteSureKey", content);
        }

        /// <summary>
        /// The three property calls share UpdateSureKeyPropertyContent and differ in which keys
        /// they fill. Update needs the property's key, create needs the definition key and returns
        /// the new property key, and delete needs the property's key and no value.
        /// </summary>
        public void UpdateSureKeyProperty(int pkSureKey, int pkSureKeyProperty, string value)
        {
            var content = new UpdateSureKeyPropertyContent();
            content.PKSureKey = pkSureKey;
            content.PKSureKeyProperty = pkSureKeyProperty;
            content.Value = value;

            SendApiRequest("UpdateSureKeyProperty", content);
        }

        public int CreateSureKeyProperty(int pkSureKey, int pkPropertyDefinition, string value)
        {
            var content = new UpdateSureKeyPropertyContent();
            content.PKSureKey = pkSureKey;
            content.PKPropertyDefinition = pkPropertyDefinition;
            content.Value = value;

            content = SendApiRequest("CreateSureKeyProperty", content);

            return content.PKSureKeyProperty;
        }

        public void DeleteSureKeyProperty(int pkSureKey, int pkSureKeyProperty)
        {
            var content = new UpdateSureKeyPropertyContent();
            content.PKSureKey = pkSureKey;
            content.PKSureKeyProperty = pkSureKeyProperty;

            SendApiRequest("DeleteSureKeyProperty", content);
        }

        /// <summary>
        /// Same single-row lookup as ReadKeyset, matching on the sure key's primary key with
        /// properties included; returns null when nothing is found.
        /// </summary>
        public ApiSureKey ReadSureKey(int pkSureKey)
        {
            var content = new ReadSureKeysContent();
            content.Filters.Add(new SureKeyFilter(EnumServerSureKeyField.PKSureKey, EnumServerFilterType.EqualTo, pkSureKey));
            content.Skip = 0;
            content.Limit = 1;
            content.ReturnProperties = true;
            content = SendApiRequest("ReadSureKeys", content);
            if (content.SureKeys.Count == 0)
                return null;
            return content.SureKeys[0];
        }

        /// <summary>
        /// A null filter sends an empty filter list.
        /// </summary>
        public int ReadSureKeysCount(SureKeyFilter filter)
        {
            var filters = new List<SureKeyFilter>();
            if (filter != null)
                filters.Add(filter);

            return ReadSureKeysCount(filters);
        }

        /// <summary>
        /// NOT_SET filters are dropped, and the others are sent without client-side validation.
        /// </summary>
        public int ReadSureKeysCount(IEnumerable<SureKeyFilter> filters)
        {
            var content = new ReadSureKeysCountContent();
            if (filters != null)
            {
                foreach (SureKeyFilter f in filters)
                {
                    if (f.FilterType != EnumServerFilterType.NOT_SET)
                    {
                        content.Filters.Add(f);
                    }
                }
            }

            content = SendApiRequest("ReadSureKeysCount", content);
            return content.Count;
        }

        public IList<ApiSureKey> ReadSureKeys(SureKeyFilter filter, SureKeySort sort, int skip, int limit)
        {
            var filters = new List<SureKeyFilter>();
            if (filter != null)
                filters.Add(filter);
            var sorts = new List<SureKeySort>();
            if (sort != null)
                sorts.Add(sort);

            return ReadSureKeys(filters, sorts, skip, limit);
        }

        /// <summary>
        /// Unlike the keyset variant, each filter is validated before it is added to the content.
        /// </summary>
        public IList<ApiSureKey> ReadSureKeys(IEnumerable<SureKeyFilter> filters, IEnumerable<SureKeySort> sorts, int skip, int limit)
        {
            ReadSureKeysContent content = new ReadSureKeysContent();
            if (filters != null)
            {
                foreach (SureKeyFilter f in filters)
                {
                    if (f.FilterType != EnumServerFilterType.NOT_SET)
                    {
                        ValidateSureKeyFilter(f);
                        content.Filters.Add(f);
                    }
                }
            }
            if (sorts != null)
            {
                foreach (SureKeySort s in sorts)
                {
                    content.Sorts.Add(s);
                }
            }
            content.Skip = skip;
            content.Limit = limit;

            content = SendApiRequest("ReadSureKeys", content);
            return content.SureKeys;
        }

        /// <summary>
        /// CustomerName and SerialNumber need a String value and allow any filter type. PKSureKey
        /// and PKKeyset need an Int32 value and only EqualTo or NotEqualTo. Any other field throws
        /// NotImplementedException.
        /// </summary>
        private void ValidateSureKeyFilter(SureKeyFilter f)
        {
            switch (f.FilterOn)
            {
                case EnumServerSureKeyField.CustomerName:
                case EnumServerSureKeyField.SerialNumber:
                    if (f.FilterValue.GetType() != typeof(String))
                        throw new InstallKeyException("The filter value must be a String type for " + f.FilterOn.ToString());
                    break;
                case EnumServerSureKeyField.PKSureKey:
                case EnumServerSureKeyField.PKKeyset:
                    if (f.FilterValue.GetType() != typeof(Int32))
                        throw new InstallKeyException("The filter value must be a Int32 type for " + f.FilterOn.ToString());
                    switch (f.FilterType)
                    {
                        case EnumServerFilterType.EqualTo:
                        case EnumServerFilterType.NotEqualTo:
                            break;
                        default:
                            throw new InstallKeyException("The filter type " + f.FilterType.ToString() + " is not valid for " + f.FilterOn.ToString());
                    }
                    break;
                default:
                    throw new NotImplementedException();
            }
        }        
    }
}
