/*
 * Reads, writes and expires cookies on the current HTTP request and response. SetCookie and Delete
 * both use path "/", so a cookie written by SetCookie can later be removed by Delete when the same
 * domain is passed.
 */
using System;
using System.Web;



namespace Velveria.Framework.Util
{
    public class CookieLib
    {
        public static void SetCookie(string strCookieDomain, string strCookieName, string strCookieValue, DateTime dateCookieExpires)
        {
            HttpCookie objCookie = new HttpCookie(strCookieName);

            objCookie.Expires = dateCookieExpires;
            objCookie.Value = strCookieValue;
            objCookie.Path = "/";
            objCookie.Domain = strCookieDomain;

            HttpContext.Current.Response.Cookies.Add(objCookie);
        }

        public static string GetCookie(string what)
        {
            if (HttpContext.Current.Request.Cookies[what] != null)
            {
                // Returns null when the request carries no cookie of that name, so callers must
                // check before using the value.
                return HttpContext.Current.Request.Cookies[what].Value;
            }
            else
            {
                return null;
            }
        }

        public static void Delete(string domain, string name)
        {
            HttpCookie cookie = HttpContext.Current.Request.Cookies[name];
            // Nothing is sent when the browser did not send the cookie. Otherwise a fresh cookie
            // with the same name, the given domain, path "/" and an expiry in the past makes the
            // browser drop its copy, which only works when the domain matches the one the cookie
            // was set with.
            if (cookie != null)
            {
                cookie = new HttpCookie(cookie.Name);
                cookie.Domain = domain;
                cookie.Path = "/";
                cookie.Expires = DateTime.Now.AddDays(-1);
                HttpContext.Current.Response.Cookies.Add(cookie);
            }
        }
    }
}
