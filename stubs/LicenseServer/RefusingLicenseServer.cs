// Stands in for the licence server the designer calls (the licence list, add, bind and project-signing pages, and the
// data-package signing and subscription API), on one 127.0.0.1 port. It holds no accounts, so it refuses every
// request: it asks for a login (HTTP Basic), and turns the one given away as unknown.
using System;
using System.Net;
using System.Text;

namespace LicenseServer
{
    public class RefusingLicenseServer : IDisposable
    {
        private readonly HttpListener m_listener = new HttpListener { AuthenticationSchemes = AuthenticationSchemes.Basic, Realm = "SimplePacking" };

        public RefusingLicenseServer(int port)
        {
            Url = "http://127.0.0.1:" + port;
            m_listener.Prefixes.Add(Url + "/");
        }

        public string Url { get; }

        public void Start()
        {
            m_listener.Start();
            m_listener.BeginGetContext(Refuse, null);
        }

        public void Dispose() => m_listener.Close();

        /// <summary>
        /// Requests without a login never get here: the listener answers them with the Basic
        /// challenge itself. The login given is unknown.
        /// </summary>
        private void Refuse(IAsyncResult request)
        {
            HttpListenerContext context;
            try
            {
                context = m_listener.EndGetContext(request);
                m_listener.BeginGetContext(Refuse, null);
            }
            catch (Exception e) when (e is HttpListenerException || e is ObjectDisposedException || e is InvalidOperationException)
            {
                return;
            }
            var login = ((HttpListenerBasicIdentity)context.User.Identity).Name;
            var bytes = Encoding.UTF8.GetBytes(string.Format("Учётная запись \"{0}\" не найдена", login));
            context.Response.StatusCode = 401;
            context.Response.ContentType = "text/plain; charset=utf-8";
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
            Console.WriteLine("{0} {1} ({2}) -> 401", context.Request.HttpMethod, context.Request.Url.PathAndQuery, login);
        }
    }
}
