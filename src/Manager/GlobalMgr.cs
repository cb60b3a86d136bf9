/*
 * Sets up application-wide settings at startup and routes unhandled errors to error pages. Start
 * reads the current request's host and port to pick a scheme and an environment prefix. It then
 * writes the service URLs into HttpApplicationState and copies the four connection-string keys
 * from appSettings that SettingMgr later reads. Error reads the Service_Type application value to
 * decide whether to redirect. Both methods read HttpContext.Current, so they must run inside a
 * request.
 */
using System;
using System.Configuration;
using System.Web;

namespace Velveria.Framework.Manager
{
    /// <summary>
    /// category : 글로벌 파일에 저장된 전역 변수 및 상수를 사용
    /// 각종 설정값을 config파일에서 읽어온다.
    /// filename : GlobalMgr.cs
    /// </summary>
    public class GlobalMgr
    {
        public static void Start()
        {
            HttpApplicationState application = HttpContext.Current.Application;

            string protocol = "http://";
            string env = string.Empty;

            bool isSSL = false;

            requestHost = HttpContext.Current.Request.Url.Host;

            if (HttpContext.Current.Request.Url.Port == 443) isSSL = true;

            if (isSSL) protocol = "https://";

            // Checks run in order and the first match wins, so a host containing both "dev-" and
            // "beta-" counts as dev. Only the host name is matched, not the path or query.
            isLocal = isDev = isAlpha = isBeta = isLive = false;
            // Matching ignores case, so a host such as Dev-Web.example is classed as dev.
            if (requestHost.ToLower().IndexOf("local-".ToLower(), 0, StringComparison.OrdinalIgnoreCase) >= 0)
            {
                isLocal = true;
                env = "local-";
            }
            else if(requestHost.ToLower().IndexOf("dev-".ToLower(), 0, StringComparison.OrdinalIgnoreCase) >= 0)
            {
                isDev = true;
                env = "dev-";
            }
            else if (requestHost.ToLower().IndexOf("alpha-".ToLower(), 0, StringComparison.OrdinalIgnoreCase) >= 0)
            {
                isAlpha = true;
                env = "alpha-";
            }
            else if (requestHost.ToLower().IndexOf("beta-".ToLower(), 0, StringComparison.OrdinalIgnoreCase) >= 0)
            {
                isBeta = true;
                env = "beta-";
            }
            else
            {
                // Any host without one of the prefixes is treated as live and gets no prefix.
                isLive = true;
                env = string.Empty;
            }

            // Authority includes a non-default port, but each branch below replaces it with the
            // same fixed host, so no port reaches the URLs.
            string domain = HttpContext.Current.Request.Url.Authority;

            if (string.IsNullOrEmpty(domain))
            {
                domain = "sample-portal.example";
            }
            else
            {
                if (domain.IndexOf("co.kr") > 0)
                {
                    domain = "sample-portal.example";
                }
                else {
                    domain = "sample-portal.example";
                }
            }

            application["Domain_Platform"] = protocol + env + "platform." + domain;
            application["Domain_Image"] = protocol + env + "image.sample-portal.example";
            application["Domain_Upload"] = protocol + env + "upload." + domain;
            application["Domain_Web"] = protocol + env + "web." + domain;
            application["Domain_Web_mobile"] = protocol + env + "m." + domain;
            application["Domain_PG"] = protocol + env + "pg." + domain;
            application["Domain_Admin"] = protocol + env + "admin." + domain;

            // Connection strings are copied only when absent, so values from the first Start stay
            // until application state is cleared. A missing appSettings key leaves the entry null,
            // and SettingMgr.GetDBConn then throws NullReferenceException for that database.
            if (application["Account"] == null)
            {
                if (ConfigurationManager.AppSettings["Account"] != null)
                {
                    application["Account"] = ConfigurationManager.AppSettings["Account"];
                }
            }

            if (application["TimeValue"] == null)
            {
                if (ConfigurationManager.AppSettings["TimeValue"] != null)
                {
                    application["TimeValue"] = ConfigurationManager.AppSettings["TimeValue"];
                }
            }

            if (application["TimeLog"] == null)
            {
                if (ConfigurationManager.AppSettings["TimeLog"] != null)
                {
                    application["TimeLog"] = ConfigurationManager.AppSettings["TimeLog"];
                }
            }

            if (application["TimeAdmin"] == null)
            {
                if (ConfigurationManager.AppSettings["TimeAdmin"] != null)
                {
                    application["TimeAdmin"] = ConfigurationManager.AppSettings["TimeAdmin"];
                }
            }
        }

        public static void Error(string projectName)
        {
            HttpApplicationState application = System.Web.HttpContext.Current.Application;

            // The comparison ignores case. When Service_Type is absent or anything other than
            // live, every error goes to the server-error page.
            if (application["Service_Type"] != null && application["Service_Type"].ToString().ToLower() == "live")
            {
                System.Exception exception = HttpContext.Current.Server.GetLastError();
                int httpcode = 0;

                // GetType is compared exactly, so a subclass of HttpException leaves httpcode at 0
                // and is never treated as a 404.
                if (exception.GetType() == typeof(System.Web.HttpException))
                {
                    httpcode = ((System.Web.HttpException)exception).GetHttpCode();
                }

                // In live mode only a 404 redirects; any other error returns from this method with
                // no redirect.
                if (httpcode == 404)
                {
                    System.Web.HttpContext.Current.Response.Redirect("/Error/FileNotFound");
                    System.Web.HttpContext.Current.Response.End();
                }
                else
                {
                }

            }
            else
            {
                System.Web.HttpContext.Current.Response.Redirect("/Error/ServerError");
                System.Web.HttpContext.Current.Response.End();
            }
        }

        /// <summary>
        /// Static and shared by all requests, so the flags reflect whichever request last ran
        /// Start; Start clears them first, so only one is true.
        /// </summary>
        private static string requestHost = string.Empty;
        public static bool isLocal = false;
        public static bool isDev = false;
        public static bool isAlpha = false;
        public static bool isBeta = false;
        public static bool isLive = false;
        /// <summary>
        /// Separate from application["Service_Type"], which is the value Error reads.
        /// </summary>
        public static string ServiceType = string.Empty;
    }
}
