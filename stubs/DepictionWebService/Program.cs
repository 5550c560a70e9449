/*
 * Starts the stand-ins for the product's web service (SOAP, WebServiceStandIn) and the data portal
 * (plain HTTP, PortalStandIn) on this machine, until Enter is pressed.
 *   DepictionWebService.exe [web service address] [portal address] [storage folder]
 * The defaults are the program's default settings (Depiction.DomainModel Settings).
 */
using System;
using System.IO;
using System.Net;
using System.ServiceModel;
using System.Text;
using System.Threading;
using Depiction.DomainModel.UnifiedDepictionWebService;

namespace DepictionWebService
{
    /// <summary>
    /// Hosts a single WebServiceStandIn over SOAP, plus a background loop that answers each portal
    /// request through PortalStandIn.Answer and gives 400 for a null answer or an exception.
    /// Dispose closes the listener first, which stops the loop, and then the host. Main keeps both
    /// running until Enter is pressed.
    /// </summary>
    public class StandInServer : IDisposable
    {
        private readonly ServiceHost host;
        private readonly HttpListener listener = new HttpListener();
        private readonly PortalStandIn portal;

        public StandInServer(string webServiceAddress, string portalAddress, string storageFolder)
        {
            host = new ServiceHost(new WebServiceStandIn(storageFolder), new Uri(webServiceAddress));
            var binding = new BasicHttpBinding { MaxReceivedMessageSize = int.MaxValue };
            binding.ReaderQuotas.MaxArrayLength = int.MaxValue;
            host.AddServiceEndpoint(typeof(IUnifiedDepictionWebService), binding, "");
            host.Open();
            portal = new PortalStandIn(portalAddress);
            listener.Prefixes.Add(portalAddress.EndsWith("/") ? portalAddress : portalAddress + "/");
            listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        private void Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try { context = listener.GetContext(); }
                catch (HttpListenerException) { return; }
                catch (ObjectDisposedException) { return; }
                try
                {
                    string contentType;
                    var answer = portal.Answer(context.Request.Url, out contentType);
                    var bytes = answer ?? Encoding.UTF8.GetBytes("unknown request");
                    context.Response.StatusCode = answer == null ? 400 : 200;
                    context.Response.ContentType = contentType;
                    context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                }
                catch (Exception ex)
                {
                    context.Response.StatusCode = 400;
                    Console.Error.WriteLine(ex.Message);
                }
                context.Response.Close();
            }
        }

        public void Dispose()
        {
            listener.Close();
            host.Close();
        }

        public static void Main(string[] args)
        {
            var webService = args.Length > 0 ? args[0] : "http://localhost:8731/DepictionWebService";
            var portalAddress = args.Length > 1 ? args[1] : "http://localhost:8732/portal/";
            var storage = args.Length > 2 ? args[2] : Path.Combine(Path.GetTempPath(), "DepictionWebService");
            using (new StandInServer(webService, portalAddress, storage))
            {
                Console.WriteLine("Web service at {0}, portal at {1}, storage in {2}. Press Enter to stop.", webService, portalAddress, storage);
                Console.ReadLine();
            }
        }
    }
}
