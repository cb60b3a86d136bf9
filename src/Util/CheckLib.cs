/*
 * Static helpers of two kinds: checks on the current ASP.NET request (client IP against a fixed
 * list, HTTPS, same-host referrer) and values derived from a 13-digit resident number string (age,
 * gender, birth date). The request checks read HttpContext.Current, so they only work while a
 * request is being handled. In the resident number, the first six characters are read as YYMMDD
 * and the seventh digit decides the century and, for Gender, the result. ReadAge does the same age
 * arithmetic on a string that already has a four-digit year.
 */
using System;
using System.Web;

using System.Security.Cryptography;

namespace Velveria.Framework.Util
{
    public class CheckLib
    {
        public static bool isAccessPermitIP(string strIP)
        {
            bool blnRtn = false;
            // Exact, case-sensitive string match, so a null address or one written differently,
            // for example with spaces or leading zeros, matches nothing and the method returns
            // false.
            string[] arrIP = new string[] { "127.0.0.1", "203.0.113.10", "203.0.113.11", "203.0.113.12", "203.0.113.13", "203.0.113.14", "203.0.113.15", "203.0.113.16" };
            foreach (string strFindIP in arrIP)
            {
                if (strFindIP == strIP)
                    return true;
            }
            return blnRtn;
        }

        public static bool isSSL()
        {
            bool blnChkSSL = false;
            // Anything other than the literal "off" counts as HTTPS, including a missing server
            // variable, which reads as null.
            if (HttpContext.Current.Request.ServerVariables["HTTPS"] != "off")
                blnChkSSL = true;
            return blnChkSSL;
        }

        public static void isReferrer(bool blnPopup, string strRedirectURL)
        {
            Uri thisURL = HttpContext.Current.Request.Url;
            Uri lastURL = HttpContext.Current.Request.UrlReferrer;

            // Only the host names are compared, ignoring case, so scheme, port and path may
            // differ. A request with no Referer header is rejected as well.
            if (lastURL == null || !string.Equals(thisURL.Host, lastURL.Host, StringComparison.OrdinalIgnoreCase))
            {
                // A true blnPopup picks StringLib.JavascriptAlertSelfClose; otherwise
                // JavascriptAlertGoURL is given strRedirectURL.
                if (blnPopup == true)
                {
                    StringLib.JavascriptAlertSelfClose("정상적인 접근이 아닙니다.");
                }
                else
                {
                    StringLib.JavascriptAlertGoURL("정상적인 접근이 아닙니다.", strRedirectURL);
                }

                // Ends the response right after the alert script, so the caller's remaining page
                // output is not sent.
                HttpContext.Current.Response.End();
            }
        }

        public static int ReadAge(string birthDay)
        {
            int iRAge = 0;
            int iSet;

            string strCurDate = DateTime.Now.ToString("yyyyMMdd");

            // Any length other than 8 leaves the age at 0, and an 8-character string must be
            // digits in YYYYMMDD order or int.Parse throws.
            if (birthDay.Length == 8)
            {
                // Comparing MMDD as numbers tells whether this year's birthday is still ahead, and
                // if so one year comes off. Example: birth MMDD 0615 against today's 0301 gives
                // 615 > 301, so iSet is 1 and someone born in year Y is current year − Y − 1. On
                // the birthday itself the values are equal and the full year counts.
                if (int.Parse(birthDay.Substring(4, 4)) > int.Parse(strCurDate.Substring(4, 4)))
                {
                    iSet = 1;
                }
                else
                {
                    iSet = 0;
                }

                iRAge = int.Parse(DateTime.Now.Year.ToString()) - int.Parse(birthDay.Substring(0, 4)) - iSet;
            }

            return Convert.ToInt32(iRAge);
        }

        public static int UserAge(string strSSN)
        {
            bool blnValidSSN = false;
            int iRAge = 0;
            int iSet;

            strSSN = strSSN.Trim();

            // After trimming, the input must be exactly 13 characters that StringLib.isNumeric
            // accepts, or the age is 0. A null string throws at Trim.
            if (strSSN.Length == 13)
            {
                if (StringLib.isNumeric(strSSN))
                {
                    blnValidSSN = true;
                }
            }

            if (blnValidSSN)
            {
                string strBirthDay = strSSN.Substring(0, 6);


                // Seventh digit 1, 2, 5 or 6 puts the birth year in the 1900s; every other digit,
                // 0 and 9 included, puts it in the 2000s. Example: a YY of 85 with digit 1 becomes
                // 1985, and a YY of 05 with digit 3 becomes 2005.
                if (Convert.ToInt32(strSSN.Substring(6, 1)) == 1 || Convert.ToInt32(strSSN.Substring(6, 1)) == 2 || Convert.ToInt32(strSSN.Substring(6, 1)) == 5 || Convert.ToInt32(strSSN.Substring(6, 1)) == 6) strBirthDay = "19" + strBirthDay;
                else strBirthDay = "20" + strBirthDay;

                string strCurDate = DateTime.Now.ToString("yyyyMMdd");

                // Same MMDD comparison as ReadAge, taken from positions 4 to 7 of the
                // eight-character string built above.
                if (int.Parse(strBirthDay.Substring(4, 4)) > int.Parse(strCurDate.Substring(4, 4)))
                {
                    iSet = 1;
                }
                else
                {
                    iSet = 0;
                }

                iRAge = int.Parse(DateTime.Now.Year.ToString()) - int.Parse(strBirthDay.Substring(0, 4)) - iSet;
            }
            else
            {
                iRAge = 0;
            }

            return iRAge;
        }

        /// <summary>
        /// 성별을 리턴함. (0 : 남자, 1 : 여자)
        /// </summary>
        /// <param name="strSSN">주민번호</param>
        /// <returns></returns>
        public static int Gender(string strSSN)
        {
            int iReturnValue = 0;
            System.Data.SqlTypes.SqlInt32 sqlResult;
            bool blnResult;

            // A string shorter than seven characters or a non-digit seventh character throws from
            // Substring or Convert.ToInt32, and the catch passes that exception on to the caller.
            try
            {
                // 주민번호 7번째 자리의 숫자를 2로 나누었을 때 나머지가 1 이면 남자를 의미
                sqlResult = System.Data.SqlTypes.SqlInt32.Mod(Convert.ToInt32(strSSN.Substring(6, 1)), 2);
                // The SqlInt32 comparison yields a SqlBoolean, and IsTrue turns it into a plain
                // bool. Odd digits (1, 3, 5, 7, 9) give 0 and even digits give 1.
                blnResult = (sqlResult == 1).IsTrue;

                if (blnResult)    // 남자, 신주번호 첫번째 수가 홀수
                {
                    iReturnValue = 0;
                }
                else    // 여자, 신주번호 첫번째 수가 짝수
                {
                    iReturnValue = 1;
                }
            }
            catch (Exception e)
            {
                throw e;
            }

            return iReturnValue;
        }

        /// <summary>
        /// 주민번호에서 생년월일을 리턴함
        /// </summary>
        /// <param name="strSSN">주민번호</param>
        /// <returns></returns>
        public static string BirthDay(string strSSN)
        {
            string strBirthday = string.Empty;

            try
            {
                // Digits 3, 4, 7 and 8 mean the 2000s; any other character in that position,
                // including 0 and 9, means the 1900s.
                if (strSSN.Trim().Substring(6, 1) == "3" ||
                    strSSN.Trim().Substring(6, 1) == "4" ||
                    strSSN.Trim().Substring(6, 1) == "7" ||
                    strSSN.Trim().Substring(6, 1) == "8")
                {
                    strBirthday = "20" + strSSN.Trim().Substring(0, 6);
                }
                else
                {
                    strBirthday = "19" + strSSN.Trim().Substring(0, 6);
                }

            }
            catch (Exception)
            {
                // Any failure, such as a null or too-short string, is replaced by this generic
                // message, so the caller never sees the original exception type or details.
                throw new Exception("BirthDay Return Error");
            }

            // Returns eight characters, YYYYMMDD, with no check that the digits form a real
            // calendar day.
            return strBirthday;
        }
    }
}
