/*
 * Tests GlobalMgr start-up as run by WebContext.Begin. Start-up picks the environment from the
 * request URL's host prefix, writes per-environment domains and connection strings into
 * application state, and reads constants from appSettings. GlobalMgr.Error then chooses a redirect
 * by Service_Type. Application state persists across Begin calls, so a test that changes it resets
 * it and calls Begin again.
 */
using System;
using System.Linq;
using System.Web;
using Velveria.Framework.Manager;
using Xunit;

namespace Velveria.Framework.Tests
{
    public class GlobalMgrTests
    {
        /// <summary>
        /// Only the host's prefix counts: "dev-" in the path or "local-" in the query still gives
        /// live, and the prefix passed to the domains keeps the scheme.
        /// </summary>
        [Theory]
        [InlineData("http://local-web.sample-portal.example/", "http://local-", "local")]
        [InlineData("http://dev-web.sample-portal.example/beta-page.aspx", "http://dev-", "dev")]
        [InlineData("http://alpha-web.sample-portal.example/", "http://alpha-", "alpha")]
        [InlineData("http://beta-web.sample-portal.example/", "http://beta-", "beta")]
        [InlineData("https://web.sample-portal.co.kr/", "https://", "live")]
        [InlineData("http://web.sample-portal.example/dev-page.aspx?env=local-", "http://", "live")]
        public void StartSetsTheEnvironmentAndDomains(string url, string prefix, string environment)
        {
            HttpApplicationState application = WebContext.Begin(url).Application;

            bool[] flags = { GlobalMgr.isLocal, GlobalMgr.isDev, GlobalMgr.isAlpha, GlobalMgr.isBeta, GlobalMgr.isLive };
            string[] names = { "local", "dev", "alpha", "beta", "live" };
            // Exactly one environment flag must be set, and it must be the expected one.
            Assert.Equal(new[] { environment }, names.Where((name, i) => flags[i]));
            // Each domain is the prefix plus a fixed name, so the request host's own domain never
            // carries over.
            Assert.Equal(prefix + "platform.sample-portal.example", application["Domain_Platform"]);
            Assert.Equal(prefix + "image.sample-portal.example", application["Domain_Image"]);
            Assert.Equal(prefix + "upload.sample-portal.example", application["Domain_Upload"]);
            Assert.Equal(prefix + "web.sample-portal.example", application["Domain_Web"]);
            Assert.Equal(prefix + "m.sample-portal.example", application["Domain_Web_mobile"]);
            Assert.Equal(prefix + "pg.sample-portal.example", application["Domain_PG"]);
            Assert.Equal(prefix + "admin.sample-portal.example", application["Domain_Admin"]);
        }

        [Fact]
        public void StartCopiesConnectionStringsAndKeepsOnesAlreadySet()
        {
            HttpApplicationState application = WebContext.Begin().Application;
            Assert.Contains("Initial Catalog=Account", SettingMgr.GetDBConn(EnumMgr.DB.Account));
            Assert.Contains("Initial Catalog=TimeLog", SettingMgr.GetDBConn(EnumMgr.DB.TimeLog));
            Assert.Equal(application["TimeValue"], SettingMgr.GetDBConn(EnumMgr.DB.TimeValue));
            Assert.Equal(application["TimeAdmin"], SettingMgr.GetDBConn(EnumMgr.DB.TimeAdmin));
            // An enum value with no case of its own falls back to the Account connection.
            Assert.Equal(application["Account"], SettingMgr.GetDBConn((EnumMgr.DB)9));

            // A value already in application state is kept across Begin and comes back trimmed.
            application["Account"] = " kept ";
            WebContext.Begin();
            Assert.Equal("kept", SettingMgr.GetDBConn(EnumMgr.DB.Account));
            application["Account"] = null;
            WebContext.Begin();

            application.Remove("TimeAdmin");
            // Once its key is removed, GetDBConn throws NullReferenceException instead of
            // returning null, and Begin then refills it.
            Assert.Throws<NullReferenceException>(() => SettingMgr.GetDBConn(EnumMgr.DB.TimeAdmin));
            WebContext.Begin();
        }

        [Fact]
        public void ConstantsComeFromAppSettings()
        {
            WebContext.Begin();
            Assert.Equal("VELVERIA", ConstantMgr.SERVICE_CODE);
            Assert.Equal("gif|jpg|png|bmp", ConstantMgr.IMAGE_FILE_EXT);
            Assert.Null(ConstantMgr.ERROR_PATH);
        }

        [Fact]
        public void ErrorRedirectsByServiceType()
        {
            HttpContext context = WebContext.Begin();
            context.Application["Service_Type"] = "Live";
            context.AddError(new HttpException(404, "missing"));
            GlobalMgr.Error("web");
            // Under Live, a 404 redirects to the not-found page.
            Assert.Equal("/Error/FileNotFound", context.Response.RedirectLocation);

            context = WebContext.Begin();
            context.AddError(new InvalidOperationException("boom"));
            GlobalMgr.Error("web");
            // A non-HTTP exception leaves no redirect.
            Assert.Null(context.Response.RedirectLocation);

            context = WebContext.Begin();
            context.Application["Service_Type"] = "dev";
            context.AddError(new HttpException(404, "missing"));
            GlobalMgr.Error("web");
            // With a non-Live service type, even a 404 goes to the server error page.
            Assert.Equal("/Error/ServerError", context.Response.RedirectLocation);
            context.Application["Service_Type"] = null;
        }
    }
}
