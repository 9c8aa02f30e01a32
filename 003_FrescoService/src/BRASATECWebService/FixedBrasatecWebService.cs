/*
 * Gives the program typed calls to the update web service over SOAP. Each plain method passes its
 * arguments, in parameter order, to SoapHttpClientProtocol.Invoke and casts the first element of
 * the returned array. Each Async method passes the same arguments to InvokeAsync with a callback.
 * That callback goes through Completed, which unpacks the library's InvokeCompletedEventArgs and
 * raises the matching event with a typed args object. Register3 has only the blocking form.
 */
namespace FrescoService.BRASATECWebService
{
    using System;
    using System.ComponentModel;
    using System.Net;
    using System.Web.Services;
    using System.Web.Services.Description;
    using System.Web.Services.Protocols;

    /// <summary>
    /// SOAP 1.1 client of the update web service (ASMX), with the calls UpdateService makes and
    /// their Async/Completed pairs. The service's WSDL is not in the code: the XML namespace and
    /// the parameter names were chosen here, so a server must use the same ones.
    /// </summary>
    [WebServiceBinding(Name = "WebServiceSoap", Namespace = Namespace)]
    [DesignerCategory("code")]
    public class FixedBrasatecWebService : SoapHttpClientProtocol
    {
        /// <summary>
        /// Serves as the binding namespace and as the request and response namespace, and joined
        /// with the method name it forms each SOAPAction, e.g. Namespace + "Ping".
        /// </summary>
        public const string Namespace = "http://tempuri.org/";

        /// <summary>
        /// timeout in milliseconds; a null proxy keeps the default one.
        /// </summary>
        public FixedBrasatecWebService(string url, int timeout, IWebProxy proxy = null)
        {
            Url = url;
            // Timeout on the base class is in milliseconds, so the value is passed through
            // unchanged.
            Timeout = timeout;
            if (proxy != null)
            {
                Proxy = proxy;
            }
        }

        /// <summary>
        /// Raised from the InvokeAsync callback through the null-conditional Invoke, so a completed
        /// call with no subscriber is simply dropped.
        /// </summary>
        public event PingCompletedEventHandler PingCompleted;
        public event GetProductRev2CompletedEventHandler GetProductRev2Completed;
        public event GetProductRevList3CompletedEventHandler GetProductRevList3Completed;

        /// <summary>
        /// Wrapped literal style puts the arguments as child elements of an element named after the
        /// method, so the server must use the same parameter names and order.
        /// </summary>
        [SoapDocumentMethod(Namespace + "Ping", RequestNamespace = Namespace, ResponseNamespace = Namespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public bool Ping() => (bool)Invoke("Ping", new object[0])[0];

        /// <summary>
        /// Ping sends an empty argument array; the userState given here comes back as UserState on
        /// the event args.
        /// </summary>
        public void PingAsync(object userState) =>
            InvokeAsync("Ping", new object[0], a => Completed(a, (r, e, c, s) => PingCompleted?.Invoke(this, new PingCompletedEventArgs(r, e, c, s))), userState);

        /// <summary>
        /// The eleven arguments go in exactly this order, and the first result is cast to bool, so
        /// a reply of another type throws InvalidCastException.
        /// </summary>
        [SoapDocumentMethod(Namespace + "Register3", RequestNamespace = Namespace, ResponseNamespace = Namespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public bool Register3(string channelName, string productName, string auth, string site, string address, string city, string state, string zip, string contact, string phone, string email) =>
            (bool)Invoke("Register3", new object[] { channelName, productName, auth, site, address, city, state, zip, contact, phone, email })[0];

        /// <summary>
        /// The return attribute makes the byte array travel as base64 text in the reply element.
        /// </summary>
        [SoapDocumentMethod(Namespace + "GetProductRev2", RequestNamespace = Namespace, ResponseNamespace = Namespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElement(DataType = "base64Binary")]
        public byte[] GetProductRev2(string channelName, string auth, string productName, string productVersion, string options, string toolVersion) =>
            (byte[])Invoke("GetProductRev2", new object[] { channelName, auth, productName, productVersion, options, toolVersion })[0];

        /// <summary>
        /// The argument order matches GetProductRev2, so the server receives the same message as
        /// from the blocking call.
        /// </summary>
        public void GetProductRev2Async(string channelName, string auth, string productName, string productVersion, string options, string toolVersion, object userState) =>
            InvokeAsync("GetProductRev2", new object[] { channelName, auth, productName, productVersion, options, toolVersion },
                a => Completed(a, (r, e, c, s) => GetProductRev2Completed?.Invoke(this, new GetProductRev2CompletedEventArgs(r, e, c, s))), userState);

        /// <summary>
        /// Sends filter as an array of string arrays and released as a boolean element. The first
        /// result is cast to string[].
        /// </summary>
        [SoapDocumentMethod(Namespace + "GetProductRevList3", RequestNamespace = Namespace, ResponseNamespace = Namespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public string[] GetProductRevList3(string channelName, string auth, string productName, string options, string toolVersion, bool released, string[][] filter) =>
            (string[])Invoke("GetProductRevList3", new object[] { channelName, auth, productName, options, toolVersion, released, filter })[0];

        public void GetProductRevList3Async(string channelName, string auth, string productName, string options, string toolVersion, bool released, string[][] filter, object userState) =>
            InvokeAsync("GetProductRevList3", new object[] { channelName, auth, productName, options, toolVersion, released, filter },
                a => Completed(a, (r, e, c, s) => GetProductRevList3Completed?.Invoke(this, new GetProductRevList3CompletedEventArgs(r, e, c, s))), userState);

        /// <summary>
        /// Adapts InvokeAsync's untyped callback: the argument is the library's
        /// InvokeCompletedEventArgs, and raise builds the per-call args from its Results, Error,
        /// Cancelled and UserState.
        /// </summary>
        private static void Completed(object arg, Action<object[], Exception, bool, object> raise)
        {
            var e = (InvokeCompletedEventArgs)arg;
            raise(e.Results, e.Error, e.Cancelled, e.UserState);
        }
    }

    /// <summary>
    /// The three delegates have the usual sender-and-args shape, so each event can be handled
    /// without casting.
    /// </summary>
    public delegate void PingCompletedEventHandler(object sender, PingCompletedEventArgs e);

    public delegate void GetProductRev2CompletedEventHandler(object sender, GetProductRev2CompletedEventArgs e);

    public delegate void GetProductRevList3CompletedEventHandler(object sender, GetProductRevList3CompletedEventArgs e);

    /// <summary>
    /// Holds the raw results array and reads it only through Result.
    /// </summary>
    public class PingCompletedEventArgs : AsyncCompletedEventArgs
    {
        private readonly object[] results;

        internal PingCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState)
        {
            this.results = results;
        }

        public bool Result
        {
            get
            {
                // RaiseExceptionIfNecessary throws when the call failed or was cancelled, so
                // results[0] is read only after a successful call.
                RaiseExceptionIfNecessary();
                return (bool)results[0];
            }
        }
    }

    /// <summary>
    /// Like PingCompletedEventArgs, but Result is the downloaded byte array.
    /// </summary>
    public class GetProductRev2CompletedEventArgs : AsyncCompletedEventArgs
    {
        private readonly object[] results;

        internal GetProductRev2CompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState)
        {
            this.results = results;
        }

        public byte[] Result
        {
            get
            {
                RaiseExceptionIfNecessary();
                return (byte[])results[0];
            }
        }
    }

    /// <summary>
    /// Like PingCompletedEventArgs, but Result is the string array the list call returned.
    /// </summary>
    public class GetProductRevList3CompletedEventArgs : AsyncCompletedEventArgs
    {
        private readonly object[] results;

        internal GetProductRevList3CompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState)
        {
            this.results = results;
        }

        public string[] Result
        {
            get
            {
                RaiseExceptionIfNecessary();
                return (string[])results[0];
            }
        }
    }
}
