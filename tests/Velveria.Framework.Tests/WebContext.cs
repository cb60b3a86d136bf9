using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Reflection;
using System.Web;
using System.Web.Hosting;
using Velveria.Framework.Manager;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Velveria.Framework.Tests
{
    /// <summary>
    /// Makes the HttpContext of a web application's request, then runs GlobalMgr.Start as
    /// Global.asax does. Under Mono, System.Web swaps in its own configuration system, which finds
    /// no appSettings outside a hosted application; the one from before is put back.
    /// </summary>
    public static class WebContext
    {
        private static readonly FieldInfo ConfigSystemField =
            typeof(ConfigurationManager).GetField("configSystem", BindingFlags.NonPublic | BindingFlags.Static);
        private static readonly object AppConfigSystem;

        static WebContext()
        {
            string warmUp = ConfigurationManager.AppSettings["ServiceCode"];
            AppConfigSystem = ConfigSystemField.GetValue(null);
            // The application paths that ASP.NET's host gives its domain.
            AppDomain.CurrentDomain.SetData(".appPath", AppDomain.CurrentDomain.BaseDirectory);
            AppDomain.CurrentDomain.SetData(".appVPath", "/");
        }

        public static StringWriter Output { get; private set; }

        /// <summary>
        /// What the request has written to its response so far.
        /// </summary>
        public static string Written()
        {
            HttpContext.Current.Response.Flush();
            return Output.ToString();
        }

        public static HttpContext Begin(string url = "http://local-web.sample-portal.example/Default.aspx", params string[] headers)
        {
            Output = new StringWriter();
            HttpContext context = new HttpContext(new Request(new Uri(url), headers, Output));
            HttpContext.Current = context;
            ConfigSystemField.SetValue(null, AppConfigSystem);
            GlobalMgr.Start();
            return context;
        }

        /// <summary>
        /// One request for the given address; headers come in name, value pairs.
        /// </summary>
        private class Request : SimpleWorkerRequest
        {
            private readonly Uri url;
            private readonly Dictionary<string, string> headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

            public Request(Uri url, string[] headers, TextWriter output)
                : base("/", AppDomain.CurrentDomain.BaseDirectory, url.AbsolutePath.TrimStart('/'), url.Query.TrimStart('?'), output)
            {
                this.url = url;
                for (int i = 0; i + 1 < headers.Length; i += 2) this.headers[headers[i]] = headers[i + 1];
            }

            public override string GetServerName() { return url.Host; }
            public override int GetLocalPort() { return url.Port; }
            public override bool IsSecure() { return url.Scheme == "https"; }
            public override string GetServerVariable(string name) { return name == "HTTPS" ? (IsSecure() ? "on" : "off") : base.GetServerVariable(name); }
            public override string MapPath(string path) { return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, path.TrimStart('/')); }

            public override string GetKnownRequestHeader(int index)
            {
                string value;
                return headers.TryGetValue(GetKnownRequestHeaderName(index), out value) ? value : null;
            }
        }
    }
}
