// Stand-in for the update web service (ASMX, SOAP 1.1), NOT the vendor's server. It serves a folder
// tree channel/product/version-file on 127.0.0.1 with the methods and names of FrescoService's client
// (BRASATECWebService/FixedBrasatecWebService.cs): Ping, GetProductRevList3, GetProductRev2, Register3.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Xml.Linq;

namespace UpdateServer
{
    /// <summary>
    /// A version is a file's name without its extension, in Root/channel/product.
    /// </summary>
    public sealed class Server : IDisposable
    {
        private static readonly XNamespace Soap = "http://schemas.xmlsoap.org/soap/envelope/";
        private static readonly XNamespace Service = "http://tempuri.org/";
        private readonly HttpListener _listener = new HttpListener();

        public Server(string root, int port)
        {
            Root = root;
            Url = $"http://127.0.0.1:{port}/BRASATECReg/WebService.asmx";
            _listener.Prefixes.Add($"http://127.0.0.1:{port}/");
        }

        public string Root { get; }

        /// <summary>
        /// The address to give FrescoService's UpdateServiceUrl setting.
        /// </summary>
        public string Url { get; }

        public static void Main(string[] args)
        {
            var server = new Server(args.Length > 0 ? args[0] : "updates", args.Length > 1 ? int.Parse(args[1]) : 8080).Start();
            Console.WriteLine($"Update server stand-in (not the vendor's) at {server.Url}, serving {Path.GetFullPath(server.Root)}");
            Thread.Sleep(Timeout.Infinite);
        }

        public Server Start()
        {
            _listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
            return this;
        }

        public void Dispose() => _listener.Close();

        private void Serve()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = _listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }

                ThreadPool.QueueUserWorkItem(_ => Answer(context));
            }
        }

        private void Answer(HttpListenerContext context)
        {
            var status = 200;
            XElement result;
            try
            {
                var call = XDocument.Load(context.Request.InputStream).Descendants(Soap + "Body").Elements().First();
                string Arg(string name) => (string)call.Element(Service + name) ?? string.Empty;
                var folder = Path.Combine(Root, Arg("channelName"), Arg("productName"));
                var files = Directory.Exists(folder) ? Directory.GetFiles(folder) : new string[0];
                var name = call.Name.LocalName;
                switch (name)
                {
                    case "Ping":
                    case "Register3":
                        result = Result(name, "true");
                        break;
                    case "GetProductRevList3":
                        result = Result(name, files.Select(f => new XElement(Service + "string", Path.GetFileNameWithoutExtension(f))).ToArray());
                        break;
                    case "GetProductRev2":
                        var file = files.FirstOrDefault(f => Path.GetFileNameWithoutExtension(f) == Arg("productVersion"));
                        result = file == null ? new XElement(Service + "GetProductRev2Response") : Result(name, Convert.ToBase64String(File.ReadAllBytes(file)));
                        break;
                    default:
                        throw new NotSupportedException($"No method {name}");
                }
            }
            catch (Exception e)
            {
                status = 500;
                result = new XElement(Soap + "Fault", new XElement("faultcode", "soap:Server"), new XElement("faultstring", e.Message));
            }

            var body = Encoding.UTF8.GetBytes(new XDocument(new XElement(Soap + "Envelope", new XAttribute(XNamespace.Xmlns + "soap", Soap), new XElement(Soap + "Body", result))).ToString());
            context.Response.StatusCode = status;
            context.Response.ContentType = "text/xml; charset=utf-8";
            context.Response.OutputStream.Write(body, 0, body.Length);
            context.Response.Close();
        }

        private static XElement Result(string method, params object[] content) =>
            new XElement(Service + method + "Response", new XElement(Service + method + "Result", content));
    }
}
