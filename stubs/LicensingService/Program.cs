// Stand-in for the licensing web service, the licence server, which can't be had here. It
// serves the Validator (ASMX, SOAP 1.1) and the API (WCF basic HTTP) on 127.0.0.1 and refuses
// everything: a surety comes back InvalidOrUnprovenSurety and every API request Fault. It never
// answers Success, whatever it is started with.
using System;
using System.IO;
using System.Net;
using System.Runtime.Serialization;
using System.Threading;
using System.Xml;
using ZenvoRix.InstallKey.Common;

namespace LicensingService
{
    public static class Program
    {
        public const string BasePath = "/ZenvoRix.InstallKey.BusinessService/";
        public const string ValidatorPath = BasePath + "Validator.asmx";
        public const string ApiPath = BasePath + "Api.svc";
        private const string SoapNamespace = "http://schemas.xmlsoap.org/soap/envelope/";
        private const string ServiceNamespace = "http://tempuri.org/";

        /// <summary>
        /// Arguments: the port, and the password of the keyset whose sureties it reads.
        /// </summary>
        public static void Main(string[] args)
        {
            if (args.Length != 2)
            {
                Console.Error.WriteLine("usage: LicensingService.exe PORT KEYSET_PASSWORD");
                Environment.Exit(2);
            }
            Start(int.Parse(args[0]), args[1]);
            Console.WriteLine("Licensing service stand-in: http://127.0.0.1:{0}{1} and {2}", args[0], ValidatorPath, ApiPath);
            Thread.Sleep(Timeout.Infinite);
        }

        public static HttpListener Start(int port, string password)
        {
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + BasePath);
            listener.Start();
            Thread thread = new Thread(() =>
            {
                while (listener.IsListening)
                {
                    HttpListenerContext context;
                    try
                    {
                        context = listener.GetContext();
                    }
                    catch (Exception)
                    {
                        return;
                    }
                    Answer(context, password);
                }
            });
            thread.IsBackground = true;
            thread.Start();
            return listener;
        }

        private static void Answer(HttpListenerContext context, string password)
        {
            string path = context.Request.Url.AbsolutePath;
            XmlElement call = null;
            string answer;
            try
            {
                XmlDocument request = new XmlDocument();
                request.XmlResolver = null;
                request.Load(context.Request.InputStream);
                XmlNamespaceManager names = new XmlNamespaceManager(request.NameTable);
                names.AddNamespace("soap", SoapNamespace);
                call = (XmlElement)request.SelectSingleNode("/soap:Envelope/soap:Body/*", names);
                if (path == ValidatorPath && call.LocalName == "ValidateSurety")
                    answer = Reply(call, RefuseSurety(call.InnerText, password));
                else if (path == ValidatorPath && call.LocalName == "GetUtcTime")
                    answer = Reply(call, new Crypter(password, KeysetFactor.KeysetVector).Encrypt(DateTime.UtcNow.ToString("o")));
                else if (path == ApiPath && call.LocalName == "ApiProcess")
                    answer = RefuseApiRequest(call);
                else
                    throw new InvalidOperationException("No such operation: " + path + " " + (call == null ? "" : call.LocalName));
                context.Response.StatusCode = 200;
            }
            catch (Exception e)
            {
                answer = Envelope(w =>
                {
                    w.WriteStartElement("soap", "Fault", SoapNamespace);
                    w.WriteElementString("faultcode", "soap:Server");
                    w.WriteElementString("faultstring", e.Message);
                    w.WriteEndElement();
                });
                context.Response.StatusCode = 500;
            }
            Console.WriteLine("{0} {1}: {2}", path, call == null ? "?" : call.LocalName, context.Response.StatusCode);
            context.Response.ContentType = "text/xml; charset=utf-8";
            using (StreamWriter writer = new StreamWriter(context.Response.OutputStream))
                writer.Write(answer);
        }

        /// <summary>
        /// Reads the surety with the keyset password and gives it back, encrypted again, with its
        /// status InvalidOrUnprovenSurety.
        /// </summary>
        private static string RefuseSurety(string suretyXml, string password)
        {
            Surety surety = Surety.DeserializeSurety(suretyXml, password);
            surety.ValidationStatus = EnumValidationStatus.InvalidOrUnprovenSurety;
            return Surety.SerializeSurety(surety, password);
        }

        private static string Reply(XmlElement call, string result)
        {
            return Envelope(w =>
            {
                w.WriteStartElement(call.LocalName + "Response", ServiceNamespace);
                w.WriteElementString(call.LocalName + "Result", ServiceNamespace, result);
                w.WriteEndElement();
            });
        }

        private static string RefuseApiRequest(XmlElement call)
        {
            DataContractSerializer requestSerializer = new DataContractSerializer(typeof(ApiProcessorRequest), "request", ServiceNamespace);
            ApiProcessorRequest request;
            using (XmlReader reader = new XmlNodeReader(call.FirstChild))
                request = (ApiProcessorRequest)requestSerializer.ReadObject(reader);

            ApiProcessorResponse response = new ApiProcessorResponse();
            response.ResponseName = request.RequestName;
            response.ResponseResult = EnumApiResult.Fault.ToString();
            response.ResponseContent = "The licensing service stand-in refuses " + request.RequestName + ".";
            DataContractSerializer responseSerializer = new DataContractSerializer(typeof(ApiProcessorResponse), "ApiProcessResult", ServiceNamespace);
            return Envelope(w =>
            {
                w.WriteStartElement("ApiProcessResponse", ServiceNamespace);
                responseSerializer.WriteObject(w, response);
                w.WriteEndElement();
            });
        }

        private static string Envelope(Action<XmlWriter> writeBody)
        {
            StringWriter text = new StringWriter();
            using (XmlWriter w = XmlWriter.Create(text, new XmlWriterSettings { OmitXmlDeclaration = true }))
            {
                w.WriteStartElement("soap", "Envelope", SoapNamespace);
                w.WriteStartElement("soap", "Body", SoapNamespace);
                writeBody(w);
                w.WriteEndElement();
                w.WriteEndElement();
            }
            return text.ToString();
        }
    }
}
