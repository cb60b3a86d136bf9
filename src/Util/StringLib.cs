/*
 * Static string helpers for an ASP.NET web app: masking, HTML and regex escaping, cleaning and
 * converting request parameters, cutting text to a display width, making random keys, and writing
 * script or auto-submitting form pages to the response. The CheckParameter overloads report bad
 * input through JavascriptAlertBack or JavascriptAlertSelfClose, which write a script and call
 * Response.End, so the request stops at that point instead of the method returning. The string
 * CheckParameter always finishes by passing its result through ConvertXSSWords. The string
 * isParameterNullCheck overloads clean their output with ParameterInjection, and the
 * slash-permitting variant uses ParameterInjection2. The response-writing helpers and
 * doAbuseFilter read HttpContext.Current, so they only work inside a live request.
 */
namespace Velveria.Framework.Util
{
    using System;
    using System.Collections;
    using System.Text.RegularExpressions;
    using System.Web;
    using System.Text;
    using System.Globalization;
    using System.Security.Cryptography;

    /// <summary>
    /// Has no instance state; the one shared field is the static regexChars string, which
    /// RegexEscape and isRegex both read as their set of regex metacharacters.
    /// </summary>
    public class StringLib
    {
        /// <summary>
        /// 체크된 문자열을 길이에 따라 *문자열로 변환한다. (111111 -> 111*** )
        /// </summary>
        /// <param name="str">체크된 문자열</param>
        /// <param name="intViewWordCnt">출력되는 문자열의 시작부분에 그대로 출력할 글자 수</param>
        /// <returns></returns>
        public static string ToAsteriskFill(string str, int intViewWordCnt)
        {
            // Makes an asterisk string as long as str, then keeps the first intViewWordCnt
            // characters of str and uses asterisks for the rest, so the total length does not
            // change. A null str throws here.
            char[] arrchar1 = str.ToCharArray();
            int len = 0;
            string strN = "";
            string strT = "";

            // For an empty str the whole block is skipped and the initial empty strT is returned.
            if (str.Length != 0)
            {
                // When this loop ends, len equals str.Length and strN holds that many asterisks.
                foreach (char tmpChar in arrchar1)
                {
                    len++;
                    strN += "*";
                }

                if (str.Length > intViewWordCnt)
                {
                    // Takes the asterisks after the visible prefix. For example, "111111" with 3
                    // gives strN "***" and strT "111***". A negative intViewWordCnt makes
                    // Substring throw.
                    strN = strN.Substring(intViewWordCnt, len - intViewWordCnt);
                    strT = str.Substring(0, intViewWordCnt) + strN;
                }
                else if (str.Length == intViewWordCnt)
                {
                    // When str is exactly as long as the count, nothing is masked and str is
                    // returned unchanged.
                    strT = str;
                }
                else
                {
                    // Replacing the whole string with "*" gives a single asterisk, whatever the
                    // length. For example, "12" with a count of 3 gives "*".
                    strT = str.Replace(str, "*");
                }
            }
            return strT;
        }

        public static string HtmlDisplay(string str)
        {
            // The ampersand must be replaced first. Otherwise the "&" in the "&lt;", "&gt;" and
            // "&#39;" produced by the later steps would be escaped again. Double quotes are left
            // as they are, and a null str throws at Length.
            if (str.Length > 0)
            {
                str = str.Replace("&", "&amp;");
                str = str.Replace("<", "&lt;");
                str = str.Replace(">", "&gt;");
                str = str.Replace("'", "&#39;");
            }
            return str;
        }

        public static string RegexEscape(string str)
        {
            // A null input goes through as null and is not turned into an empty string.
            if (str == null)
            {
                return null;
            }

            StringBuilder res = new StringBuilder();

            // Each character that appears in regexChars gets a backslash in front of it. Tab, CR,
            // LF and form feed become two-character escape text, and every other character is
            // copied as is. For example, "a.b" plus a tab gives a\.b\t. RegexUnescape reverses
            // this.
            foreach (char c in str)
            {
                // Note: Sequence has been optimized for ASCII/Codepage 1252/ISO 8859-1
                if (regexChars.IndexOf(c) != -1)
                {
                    // The backslash goes in front of the character itself, so "(" becomes "\(" and
                    // a backslash becomes a double backslash.
                    res.Append(@"\"); res.Append(c);
                }
                else if (c == '\t') res.Append(@"\t");
                else if (c == '\r') res.Append(@"\r");
                else if (c == '\n') res.Append(@"\n");
                else if (c == '\f') res.Append(@"\f");
                else res.Append(c);
            }

            return res.ToString();
        }

        // regexChars define
        private static string regexChars =
            @"\" +      // character escape, must be first
            @"+?" +     // greedy flags
            @".*" +     // string repetition
            @"()|" +    // groups and lists
            @"{[^" +    // quantifier ranges and character lists
            @"$#";      // not technically required but make things simpler

        /// <summary>
        /// 입력값이 정규표현식으로서 잘 못 쓰여졌는지 확인한다 (정확하지 않음)
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public static bool isRegex(string str)
        {
            // A null input counts as not a regex and returns false.
            if (str == null)
            {
                return false;
            }

            // Scans left to right and stops at the first character that decides the result. A
            // string with no unescaped metacharacters, including an empty string, falls through to
            // false.
            for (int i = 0; i < str.Length; i++)
            {
                char c = str[i];

                // Escaped character. Skip over next character.
                if (c == '\\')
                {
                    // A backslash uses up the character after it, so "\." counts as escaped and
                    // does not make the result true.
                    i++;
                    if (i >= str.Length)
                    {
                        // Last character was a slash: definately will not compile
                        return true;
                    }
                    // Skips the escaped character: the for loop's own i++ moves past the position
                    // that the i++ above pointed to.
                    continue;
                }

                // Ordinary regex character. Definately needs escaping
                if (regexChars.IndexOf(c) != -1)
                {
                    // Any unescaped character from regexChars decides the result at once. For
                    // example, "a.b" returns true, while "a\.b" returns false.
                    return true;
                }

                // Ordinary character: Leave alone
            }

            // Must be a normal string
            return false;
        }

        /// <summary>
        /// string 에스케이프 값을 Unescape 처리함
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public static string RegexUnescape(string str)
        {
            // A null input goes through as null.
            if (str == null)
            {
                return null;
            }

            StringBuilder res = new StringBuilder();

            // The inverse of RegexEscape. A backslash followed by t, r, n or f becomes that
            // control character, and a backslash followed by any other character becomes just that
            // character. For example, a\.b\t gives "a.b" followed by a tab.
            for (int i = 0; i < str.Length; i++)
            {
                char c = str[i];

                // Escaped character
                if (c == '\\')
                {
                    // Moves onto the escaped character. If there is none, the loop breaks, so a
                    // lone trailing backslash is dropped from the output.
                    i++;
                    if (i >= str.Length)
                    {
                        // Last character was a slash
                        break;
                    }
                    // Characters other than t, r, n and f after a backslash are kept literally, so
                    // "\\" gives one backslash and "\q" gives "q".
                    c = str[i];

                    if (c == 't') res.Append('\t');
                    else if (c == 'r') res.Append('\r');
                    else if (c == 'n') res.Append('\n');
                    else if (c == 'f') res.Append('\f');
                    else res.Append(c);
                }

                    // Non escaped character
                else
                {
                    // Characters outside an escape pair are copied unchanged.
                    res.Append(c);
                }
            }

            // Return result
            return res.ToString();
        }

        /// <summary>
        /// 문자열에서 싱글쿼트, 더블쿼트, &lt;, &gt;, 하이픈 2개(--), %, / 를 제거
        /// SQL Injection을 막지는 못하므로, 사용자에게 받는 값을 쿼리에 넣을 때는 문자열로 잇지 말고
        /// 반드시 SqlParameter로 넘길 것 (DataValue의 Dac처럼 저장 프로시저의 파라미터로)
        /// ex) StringLib.ParameterInjection(Request.QueryString["id"])
        /// </summary>
        /// <param name="strObj"></param>
        /// <returns></returns>
        public static string ParameterInjection(string strObj)
        {
            // Removes the listed tokens one at a time, in array order, with a plain Replace. A
            // null strObj throws at the first Replace.
            string result = strObj;
            //하이픈 2개(--) 추가
            string[] arrStr = { "'", @"""", "<", ">", "--", "%", "/" };
            for (int i = 0; i < arrStr.Length; i++)
            {
                // Order matters, because removing one token can bring others together. For
                // example, "a-'-b" first loses the quote and becomes "a--b", and then the later
                // "--" pass removes the hyphens, leaving "ab".
                result = result.Replace(arrStr[i], "");
            }

            return result;
        }

        /// <summary>
        /// SQL Injection에 사용되는 캐릭터가 포함되어 있는지 체크함
        /// </summary>
        /// <param name="strObj">체크 문자열</param>
        /// <returns></returns>
        public static bool isParameterInjection(string strObj)
        {
            // Returns true as soon as any listed token is found anywhere in the string. This list
            // also has the backtick, which ParameterInjection does not remove. A null strObj
            // throws at IndexOf.
            int i = 0;
            string strData = strObj;
            string[] arrStr = { "'", @"""", "<", ">", "--", "%", "/", "`" };
            for (int j = 0; j < arrStr.Length; j++)
            {
                // The loop breaks at the first hit, so i is only ever 0 or 1, and the check below
                // just turns it into a bool.
                if (strData.IndexOf(arrStr[j]) > -1)
                {
                    i++;
                    break;
                }
            }

            if (i > 0)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// SQL Injection에 사용되는 캐릭터가 포함되어 있는지 체크함 (태그는 "&lt;/", "/&gt;" 만 체크)
        /// </summary>
        /// <param name="strObj"></param>
        /// <returns></returns>
        public static bool isParameterInjection2(string strObj)
        {
            // Same scan as isParameterInjection, but with the tag pairs "</" and "/>" instead of
            // bare angle brackets. "a<b" returns false, while "a/b" returns true because "/" is
            // still in the list.
            int i = 0;
            string strData = strObj;
            string[] arrStr = { "'", @"""", "</", "/>", "--", "%", "/", "`" };
            for (int j = 0; j < arrStr.Length; j++)
            {
                if (strData.IndexOf(arrStr[j]) > -1)
                {
                    i++;
                    break;
                }
            }

            if (i > 0)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// 위 ParameterInjection 과 동일하나 '/'는 제거하지 않음(유의)
        /// </summary>
        /// <param name="strObj"></param>
        /// <returns></returns>
        public static string ParameterInjection2(string strObj)
        {
            // Removes the same tokens as ParameterInjection except "/", so path-like text such as
            // "dir/file.txt" keeps its slashes. isParameterNullCheckPermitSlash relies on this.
            string result = strObj;
            //하이픈 2개(--) 추가
            string[] arrStr = { "'", @"""", "<", ">", "--", "%" };
            for (int i = 0; i < arrStr.Length; i++)
            {
                result = result.Replace(arrStr[i], "");
            }

            return result;
        }

        /// <summary>
        /// 주어진 문자열이 숫자인지 확인
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public static bool isNumeric(string str)
        {
            // Returns true only for a non-empty string in which every character is an ASCII digit
            // 0 to 9. Null, "", "-1", "1.5" and " 1" all return false.
            bool result = true;
            char chrVar;

            if ((str != null) && (str.Length > 0))
            {
                for (int i = 0; i < str.Length; i++)
                {
                    // Convert.ToChar of a one-character substring returns that character, so this
                    // just reads str[i].
                    chrVar = Convert.ToChar(str.Substring(i, 1));
                    if (chrVar < '0' || chrVar > '9')
                    {
                        result = false;
                        break;
                    }
                }
            }
            else
            {
                result = false;
            }

            return result;
        }

        /// <summary>
        /// 정수형 파라미터를 체크함
        /// </summary>
        /// <param name="intObj">출력될 변수</param>
        /// <param name="obj">파라미터 변수</param>
        /// <returns></returns>
        public static bool isParameterNullCheck(ref int intObj, object obj)
        {
            // The return value is inverted: true means the value is missing or could not be
            // converted, and false means intObj was set. On failure intObj keeps whatever the
            // caller passed in. For example, "42" sets 42 and returns false, while "x" returns
            // true.
            bool result = true;
            if (obj == null)
            {
                result = true;
            }
            else
            {
                try
                {
                    // Any exception from Convert.ToInt32, such as a format error or a value
                    // outside the int range, is caught and reported as true.
                    intObj = Convert.ToInt32(obj);
                    result = false;
                }
                catch
                {
                    result = true;
                }
            }
            return result;
        }

        /// <summary>
        /// 실수형 파라미터를 체크함
        /// </summary>
        /// <param name="intObj">출력될 변수</param>
        /// <param name="obj">파라미터 변수</param>
        /// <returns></returns>
        public static bool isParameterNullCheck(ref double intObj, object obj)
        {
            bool result = true;
            if (obj == null)
            {
                result = true;
            }
            else
            {
                try
                {
                    intObj = Convert.ToDouble(obj);
                    result = false;
                }
                catch
                {
                    result = true;
                }
            }
            return result;
        }

        /// <summary>
        /// Boolean 형 파라미터를 체크함
        /// </summary>
        /// <returns></returns>
        public static bool isParameterNullCheck(ref bool blnObj, object obj)
        {
            // Same inverted contract as the other overloads. A string only converts if it reads
            // "True" or "False" in any case, so the string "1" returns true and leaves blnObj
            // unchanged.
            bool result = true;
            if (obj == null)
            {
                result = true;
            }
            else
            {
                try
                {
                    blnObj = Convert.ToBoolean(obj);
                    result = false;
                }
                catch
                {
                    result = true;
                }
            }
            return result;
        }

        /// <summary>
        /// 문자형 파라미터를 체크함
        /// </summary>
        /// <param name="strObj">출력될 변수</param>
        /// <param name="obj">파라미터 변수</param>
        /// <returns></returns>
        public static bool isParameterNullCheck(ref string strObj, object obj)
        {
            // The inverted contract again: false means strObj now holds the trimmed text with
            // ParameterInjection applied. A null obj leaves strObj untouched, while an empty value
            // or a thrown exception sets it to null.
            bool result = true;
            if (obj == null)
            {
                result = true;
            }
            else
            {
                try
                {
                    // The empty check runs before trimming, so an all-space value such as "   "
                    // gets through. It gives strObj "" and returns false, which is unlike the
                    // length-limited overload.
                    if  (!String.IsNullOrEmpty(obj.ToString()))
                    {
                        // Trimming happens before cleaning, and cleaning can shorten the text
                        // further. For example, " a'b " becomes "ab".
                        strObj = ParameterInjection(obj.ToString().Trim());
                        result = false;
                    }
                    else
                    {
                        strObj = null;
                        result = true;
                    }
                }
                catch
                {
                    strObj = null;
                    result = true;
                }
            } 
            return result;
        }

        /// <summary>
        /// 문자형 파라미터를 체크함
        /// </summary>
        /// <param name="strObj">출력될 변수</param>
        /// <param name="obj">파라미터 변수</param>
        /// <param name="intLength">최대 문자열 길이</param>
        /// <returns></returns>
        public static bool isParameterNullCheck(ref string strObj, object obj, int intLength)
        {
            // Same contract as the other string overload, but the result is cut to at most
            // intLength characters after cleaning. A negative intLength makes Substring throw, and
            // that ends up as strObj null and a true result.
            bool result = true;
            if (obj == null)
            {
                result = true;
            }
            else
            {
                try
                {
                    // Emptiness is tested after Trim, so an all-space value returns true and sets
                    // strObj to null.
                    if ((obj.ToString().Trim() != null) && (obj.ToString().Trim() != String.Empty))
                    {
                        strObj = ParameterInjection(obj.ToString().Trim());

                        // The cut is measured on the cleaned text. For example, "ab'cdef" with 4
                        // becomes "abcdef" and then "abcd".
                        if (strObj.Length > intLength)
                        {
                            strObj = strObj.Substring(0, intLength);
                        }
                        result = false;
                    }
                    else
                    {
                        strObj = null;
                        result = true;
                    }
                }
                catch
                {
                    strObj = null;
                    result = true;
                }
            }
            return result;
        }

        /// <summary>
        /// 파라미터 체크
        /// </summary>
        /// <param name="blnTag"></param>
        /// <param name="blnQuot"></param>
        /// <param name="blnNull"></param>
        /// <param name="blnPopUp"></param>
        /// <param name="intSize"></param>
        /// <param name="strParameter"></param>
        /// <param name="strDefault"></param>
        /// <returns></returns>
        public static string CheckParameter(bool blnTag, bool blnQuot, bool blnNull, bool blnPopUp, object intSize, string strParameter, string strDefault)
        {
            // Here blnNull means an empty value is allowed and should be replaced by the default.
            // It is cleared as soon as a value is present, so the default branch below only runs
            // for null or empty input.
            if (blnNull)
            {
                if (!String.IsNullOrEmpty(strParameter)) blnNull = false;
            }
            
            // Brackets are stripped only when blnTag is false, and single quotes are doubled only
            // when blnQuot is false. For example, "O'Brien<b>" with both false becomes
            // "O''Brienb".
            if (!String.IsNullOrEmpty(strParameter))
            {
                if (!blnTag)
                {
                    strParameter = strParameter.Replace("<", "");
                    strParameter = strParameter.Replace(">", "");
                }

                if (!blnQuot)
                {
                    strParameter = strParameter.Replace("'", "''");
                }
            }
            //디폴트 값이 있을 경우
            if (blnNull)
            {
                // A null default gives an empty result. Otherwise the default is used as is,
                // without bracket stripping or quote doubling, and is cut to intSize when
                // intSize's text is all digits. For example, intSize 3 with default "abcdef" gives
                // "abc".
                if (strDefault == null)
                {
                    strParameter = string.Empty;
                }
                else
                {
                    // intSize is an object whose text is checked with isNumeric, so a negative or
                    // non-numeric size means no cut is made.
                    if ((intSize != null)&&(isNumeric(intSize.ToString())))
                    {
                        if (strDefault.Length > Convert.ToInt32(intSize)) strParameter = strDefault.Substring(0, Convert.ToInt32(intSize));
                        else strParameter = strDefault;
                    }
                    else
                    {
                        strParameter = strDefault;
                    }
                }
            }
            
            // This runs only when a value was supplied or empty input is not allowed. An empty
            // value at this point means a required parameter is missing.
            if (!blnNull)
            {
                if (!String.IsNullOrEmpty(strParameter))
                {
                    if ((intSize != null) && (isNumeric(intSize.ToString())))
                    {
                        if (strParameter.Length > Convert.ToInt32(intSize)) strParameter = strParameter.Substring(0, Convert.ToInt32(intSize));
                    }
                }
                else
                {
                    // blnPopUp picks how the rejection is shown: a popup alerts and closes itself,
                    // and a normal page alerts and goes back. Both end the response.
                    if (blnPopUp)
                    {
                        JavascriptAlertSelfClose("정상적인 요청이 아닙니다.");
                    }
                    else
                    {
                        JavascriptAlertBack("정상적인 요청이 아닙니다.");
                    }
                }
            }
            // Every path that returns goes through this, including default values. The cut to
            // intSize happens first, so the result can be longer than intSize. For example,
            // "onload" with intSize 6 comes back as "__onload".
            strParameter = ConvertXSSWords(strParameter);
            return strParameter;
        }

        /// <summary>
        /// 정수형 파라미터 체크
        /// </summary>
        /// <returns></returns>
        public static int CheckParameter(bool blnNull, bool blnPopUp, string strParameter, int intDefault)
        {
            // 숫자로만 되어 있고 int 범위 안의 값만 받음
            int intValue;
            // NumberStyles.None with the invariant culture accepts only plain digits that fit in
            // an int. Signs, spaces and separators are rejected, and so is "2147483648".
            if (!blnNull)
            {
                // When the value is required, a failed parse ends the request through an alert.
                // intValue is used only to test the parse, and the return value comes from
                // strParameter.
                if (!int.TryParse(strParameter, NumberStyles.None, CultureInfo.InvariantCulture, out intValue))
                {
                    if (blnPopUp)
                    {
                        JavascriptAlertSelfClose("정상적인 요청이 아닙니다.");
                    }
                    else
                    {
                        JavascriptAlertBack("정상적인 요청이 아닙니다.");
                    }
                }
            }
            if (blnNull)
            {
                // When the value is optional, a failed parse swaps in the default's text.
                // isNumeric fails only for negative defaults, so a default of -1 ends the request
                // with an alert instead of being used.
                if (!int.TryParse(strParameter, NumberStyles.None, CultureInfo.InvariantCulture, out intValue))
                {
                    if (!isNumeric(intDefault.ToString()))
                    {
                        if (blnPopUp)
                        {
                            JavascriptAlertSelfClose("정상적인 요청이 아닙니다.");
                        }
                        else
                        {
                            JavascriptAlertBack("정상적인 요청이 아닙니다.");
                        }
                    }
                    else
                        strParameter = intDefault.ToString();
                }
            }
            // At this point strParameter is either the original text, which passed the strict
            // parse, or the default's digits, so this conversion agrees with the earlier TryParse.
            return Convert.ToInt32(strParameter);
        }

        /// <summary>
        /// 실수 파라미터 체크
        /// </summary>
        /// <param name="blnNull"></param>
        /// <param name="blnPopUp"></param>
        /// <param name="strParameter"></param>
        /// <param name="intDefault"></param>
        /// <returns></returns>
        public static double CheckParameter(bool blnNull, bool blnPopUp, string strParameter, double intDefault)
        {
            // Converting to double and back to a string normalises the text with the current
            // culture, so "1.50" becomes "1.5". A null string converts to 0 and is not rejected.
            if (!blnNull)
            {
                try
                {
                    // On failure strParameter keeps its original text, and the request ends
                    // through the alert call before the final conversion.
                    strParameter = Convert.ToString(Convert.ToDouble(strParameter));
                }
                catch
                {
                    if (blnPopUp)
                    {
                        JavascriptAlertSelfClose("정상적인 요청이 아닙니다.");
                    }
                    else
                    {
                        JavascriptAlertBack("정상적인 요청이 아닙니다.");
                    }
                }
            }
            if (blnNull)
            {
                try
                {
                    strParameter = Convert.ToString(Convert.ToDouble(strParameter));
                }
                catch
                {
                    strParameter = intDefault.ToString();
                }
            }
            return Convert.ToDouble(strParameter);
        }

        /// <summary>
        /// 문자형 파라미터를 체크함 단순 '/'를 허용함.(특수치는 구체적으로 치면서 예외로 양상함.)
        /// 특히, 파일멍 체크에서 사용됨!!
        /// </summary>
        /// <param name="strObj"></param>
        /// <param name="obj"></param>
        /// <returns></returns>
        public static bool isParameterNullCheckPermitSlash(ref string strObj, object obj)
        {
            // Same contract as the string isParameterNullCheck, but it checks emptiness after
            // trimming and cleans with ParameterInjection2, so slashes are kept. For example, "
            // a/b'c.txt " gives "a/bc.txt" and returns false.
            bool result = true;
            if (obj == null)
            {
                result = true;
            }
            else
            {
                try
                {
                    if ((obj.ToString().Trim() != null) && (obj.ToString().Trim() != String.Empty))
                    {
                        strObj = ParameterInjection2(obj.ToString().Trim());
                        result = false;
                    }
                    else
                    {
                        strObj = null;
                        result = true;
                    }
                }
                catch
                {
                    strObj = null;
                    result = true;
                }
            }
            return result;
        }

        /// <summary>
        /// 줄바꿈 숫자 변환
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public static string MakeBr(string str)
        {
            // Only "\n" is replaced, so a "\r\n" pair becomes "\r<br>". A null str gives an empty
            // StringBuilder, so the result is "".
            StringBuilder result = new StringBuilder(str);
            return result.Replace("\n", "<br>").ToString();
        }

        /// <summary>
        /// 문자열 길이에 따른 변환
        /// </summary>
        /// <param name="GetString">입력된 문자열</param>
        /// <param name="Limit">출력 문자열 길이</param>
        /// <param name="strMore">Limit 만큼 출력된 다음에 붙는 문자(보통 ...)</param>
        /// <returns></returns>
        public static string DelWord(string GetString, int Limit, string strMore)
        {
            // Measures the whole string's width as its euc-kr byte count, and returns it
            // unchanged, with no suffix, when that fits in Limit. Otherwise it copies characters
            // while adding up a width of 1 or 2 per character.
            int sum = 0;
            int TotalByte;
            byte[] Result;

            string RealWord;

            System.Text.ASCIIEncoding Ascii = new System.Text.ASCIIEncoding();
            StringBuilder sb = new StringBuilder("");

            //문자열 길이에 포함하는 코드 수정
            TotalByte = System.Text.Encoding.GetEncoding("euc-kr").GetByteCount(GetString);
            // The loop below adds a character before testing the limit, so the result can be one
            // unit wider than Limit. For example, "가나다abc" with Limit 5 (9 bytes) keeps 가 (2), 나
            // (4) and 다 (6), stops, and gives "가나다" plus strMore.
            if (TotalByte > Limit)
            {
                //문자 저장 부분
                for (int i = 0; i < GetString.Length; i++)
                {
                    // The ASCII encoder replaces any character it cannot encode with a fallback
                    // byte. Comparing the first byte with that value is how the loop tells a
                    // non-ASCII character, counted as 2, from an ASCII one, counted as 1.
                    Result = Ascii.GetBytes(GetString.Substring(i, 1));

                    if (Result[0] == 63)        //한글일때
                    {
                        sb.Append(GetString, i, 1);
                        sum = sum + 2;
                    }
                    else        //영어나 숫자일때
                    {
                        sb.Append(GetString, i, 1);
                        sum++;
                    }

                    // Stops once the running width reaches Limit or more.
                    if (sum >= Limit) break;
                }

                // The suffix is added only when the text was cut, and only if strMore is not
                // empty.
                if (!String.IsNullOrEmpty(strMore))
                {
                    sb.Append(strMore);
                }
                RealWord = sb.ToString();
            }
            else
            {
                RealWord = GetString;
            }
            return RealWord;
        }

        /// <summary>
        /// 문자길이에 따른 변환(...출력)
        /// </summary>
        /// <param name="GetString">입력된 문자열</param>
        /// <param name="Limit">출력 문자열 길이</param>
        /// <returns></returns>
        public static string DelWord(string GetString, int Limit)
        {
            // Same width counting as the three-argument overload, but "..." is always added after
            // a cut. For example, "abcdef" with Limit 3 gives "abc...".
            int sum = 0;
            int TotalByte;
            byte[] Result;

            string RealWord;

            System.Text.ASCIIEncoding Ascii = new System.Text.ASCIIEncoding();
            StringBuilder sb = new StringBuilder("");

            //문자열 길이에 포함하는 코드 수정
            TotalByte = System.Text.Encoding.GetEncoding("euc-kr").GetByteCount(GetString);
            if (TotalByte > Limit)
            {
                //문자 저장 부분
                for (int i = 0; i < GetString.Length; i++)
                {
                    Result = Ascii.GetBytes(GetString.Substring(i, 1));

                    if (Result[0] == 63)        //한글일때
                    {
                        sb.Append(GetString, i, 1);
                        sum = sum + 2;
                    }
                    else       //영어나 숫자일때
                    {
                        sb.Append(GetString, i, 1);
                        sum++;
                    }

                    if (sum >= Limit) break;
                }
                sb.Append("...");
                RealWord = sb.ToString();
            }
            else
            {
                RealWord = GetString;
            }

            return RealWord;
        }
                
        /// <summary>
        /// 스크립트로 Back
        /// </summary>
        /// <param name="msg"></param>
        public static void JavascriptAlertBack(string msg)
        {
            // The message is encoded as JavaScript string content so that quotes in it cannot end
            // the alert literal. The script then calls history.go(-1) to send the browser back.
            HttpContext.Current.Response.Write("<script language='JavaScript'>alert('" + HttpUtility.JavaScriptStringEncode(msg) + "'); history.go(-1);</script>");

            // Ends the response, so code after this call in the same request normally does not
            // run. CheckParameter relies on this when it rejects input.
            HttpContext.Current.Response.End();
        }

        /// <summary>
        /// 스크립트로 Alert 후 페이지 이동
        /// </summary>
        /// <param name="msg"></param>
        public static void JavascriptAlertGoURL(string msg, string strURL)
        {
            // Both the message and the URL are encoded into the single-quoted script literals. The
            // browser navigates after the alert is dismissed.
            HttpContext.Current.Response.Write("<script language='JavaScript'>alert('" + HttpUtility.JavaScriptStringEncode(msg) + "'); document.location.href = '" + HttpUtility.JavaScriptStringEncode(strURL) + "';</script>");

            HttpContext.Current.Response.End();
        }
        
        /// <summary>
        /// 해당 container에 URL 내용을 로드
        /// </summary>
        /// <param name="msg"></param>
        /// <param name="containerID"></param>
        /// <param name="strURL"></param>
        public static void JavascriptAlertGoLoad(string msg, string containerID, string strURL)
        {

            // The emitted script calls $(...).load, so the page that receives it must have jQuery
            // loaded. containerID becomes the text after "#" in the selector.
            HttpContext.Current.Response.Write("<script language='JavaScript'>alert('" + HttpUtility.JavaScriptStringEncode(msg) + "'); $('#" + HttpUtility.JavaScriptStringEncode(containerID) + "').load('" + HttpUtility.JavaScriptStringEncode(strURL) + "');</script>");

            HttpContext.Current.Response.End();
        }

        /// <summary>
        /// 상위창으로 페이지 이동
        /// </summary>
        /// <param name="strDomain"></param>
        /// <param name="msg"></param>
        /// <param name="strURL"></param>
        public static void JavascriptAlertParentGoURL(string strDomain, string msg, string strURL)
        {
            // The encoded URL is worked out once and used in both branches of the emitted script.
            string strJsURL = HttpUtility.JavaScriptStringEncode(strURL);
            // Sets document.domain to strDomain before anything else. The script then navigates
            // the parent window, or the current one when parent is undefined.
            HttpContext.Current.Response.Write("<script language='JavaScript'>document.domain='" + HttpUtility.JavaScriptStringEncode(strDomain) + "';alert('" + HttpUtility.JavaScriptStringEncode(msg) + "'); if(parent == undefined ){ document.location.href = '" + strJsURL + "';}else{parent.document.location.href = '" + strJsURL + "';}</script>");

            HttpContext.Current.Response.End();
        }

        /// <summary>
        /// 스크립트로 Alert 호출
        /// </summary>
        /// <param name="msg"></param>
        public static void JavascriptAlertEnd(string msg)
        {
            // Shows the alert and ends the response, without navigating.
            HttpContext.Current.Response.Write("<script language='JavaScript'>alert('" + HttpUtility.JavaScriptStringEncode(msg) + "');</script>");

            HttpContext.Current.Response.End();
        }

        /// <summary>
        /// 스크립트로 Alert 후 팝업 Close
        /// </summary>
        /// <param name="msg"></param>
        public static void JavascriptAlertSelfClose(string msg)
        {
            // Intended for popups: the script closes its own window after the alert.
            HttpContext.Current.Response.Write("<script language='JavaScript'>alert('" + HttpUtility.JavaScriptStringEncode(msg) + "'); self.close();</script>");

            HttpContext.Current.Response.End();
        }

        /// <summary>
        /// <, > 변환
        /// </summary>
        /// <param name="strContent"></param>
        /// <returns></returns>
        public static string ConvertTag(string strContent)
        {
            // Escapes only angle brackets and leaves ampersands and quotes alone. Null or empty
            // input is returned as it is.
            if ((strContent != null) && (strContent != String.Empty))
            {
                strContent = strContent.Replace("<", "&lt;");
                strContent = strContent.Replace(">", "&gt;");                
            }

            return strContent;
        }

        /// <summary>
        /// 주어진 문자에서 HTML Tag 부분을 변환한다.
        /// </summary>
        /// <param name="orgText"></param>
        /// <param name="replaceStr"></param>
        /// <returns></returns>
        public static string ReplaceHtmlTag(string orgText, string replaceStr)
        {
            // Replaces each "<" to ">" span with replaceStr. For example, "a<b>c</b>" with ""
            // gives "ac". A "<" with no closing ">" is left in place, and a null orgText throws.
            string pattern = "<[^>]+>";
            Regex reg = new Regex(pattern);
            return reg.Replace(orgText, replaceStr);
        }

        /// <summary>
        /// null 체크
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public static bool IsNullStr(string str)
        {
            // Whitespace does not count as empty, so " " returns false.
            if ((str == null) || (str == String.Empty))
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// 문자열을 배열로 쪼개기
        /// </summary>
        /// <param name="strBase">배어로 쪼갤 문자열</param>
        /// <param name="strQualifier">배열로 쪼갤때 Qualifier</param>
        /// <returns></returns>
        public static string[] SplitWord(string strBase, string strQualifier)
        {
            // Splits on a literal, non-empty qualifier. Empty pieces at the start or between
            // qualifiers are kept, but an empty piece after a trailing qualifier is not. For
            // example, "a,,b," with "," gives ["a", "", "b"].
            ArrayList alist = new ArrayList();
            int pos = 0;
            int pos2 = 0;

            // pos is the next qualifier position and pos2 is the start of the current piece.
            pos = strBase.IndexOf(strQualifier, pos2);
            while (pos >= 0)
            {
                // The IndexOf call here returns pos again, so each piece runs from pos2 up to the
                // qualifier.
                alist.Add(strBase.Substring(pos2, strBase.IndexOf(strQualifier, pos2) - pos2));
                pos2 = pos + strQualifier.Length;
                pos = strBase.IndexOf(strQualifier, pos2);
            }

            // Adds the text after the last qualifier only when it is not empty.
            if (strBase.Substring(pos2).Length > 0)
            {
                alist.Add(strBase.Substring(pos2));
            }

            string[] strRes = new string[alist.Count];
            alist.CopyTo(strRes);
            return strRes;
        }

        /// <summary>
        /// 주어진 문자열이 정규식을 만족하는지 확인 
        /// </summary>
        /// <param name="strInputVal"></param>
        /// <param name="strRegexPattern"></param>
        /// <returns></returns>
        public static bool blnStringTypeCheck(string strInputVal, string strRegexPattern)
        {
            // Regex.IsMatch succeeds if the pattern matches anywhere in the input, so a pattern
            // without ^ and $ anchors does not test the whole string. For example, "abc1" with
            // "\d" returns true.
            if (Regex.IsMatch(strInputVal, strRegexPattern)) return true;
            else return false;
        }

        /// <summary>
        /// 유일한 키값을 생성
        /// </summary>
        /// <returns></returns>
        public static string UniqueKeyMake()
        {
            // Builds a key from local time as year, month, day, hour, minute and second, each
            // padded by ConvertCipher. With a four-digit year that is 14 characters.
            DateTime gnTime = DateTime.Now;
            string cdKeyValue = gnTime.Year.ToString() + ConvertCipher(gnTime.Month, 2) + ConvertCipher(gnTime.Day, 2);
            cdKeyValue += ConvertCipher(gnTime.Hour, 2) + ConvertCipher(gnTime.Minute, 2) + ConvertCipher(gnTime.Second, 2);
            // Adds random digits until index 23, so a 14-character time prefix gets 10 digits and
            // the key is 24 characters long. Keys made in the same second differ only in these
            // digits.
            for (int i = cdKeyValue.Length; i <= 23; i++)
            {
                cdKeyValue += SecureRandomNext(10).ToString();
            }
            return cdKeyValue;
        }

        /// <summary>
        /// 0 이상 maxValue 미만의 난수를 암호학적으로 안전하게 생성
        /// </summary>
        /// <param name="maxValue"></param>
        /// <returns></returns>
        private static int SecureRandomNext(int maxValue)
        {
            // Creates a RandomNumberGenerator for each call and fills four bytes from it.
            byte[] buffer = new byte[4];
            using (RandomNumberGenerator rng = RandomNumberGenerator.Create())
            {
                rng.GetBytes(buffer);
            }
            // Reads the bytes as a uint and takes the remainder by maxValue, giving a value from 0
            // up to maxValue - 1. A maxValue of 0 throws a divide-by-zero error.
            return (int)(BitConverter.ToUInt32(buffer, 0) % (uint)maxValue);
        }

        /// <summary>
        /// 인수의 길이만큼 랜덤하게 생성
        /// </summary>
        /// <param name="intLength"></param>
        /// <returns></returns>
        public static string RandomKeyMake(int intLength)
        {
            // Draws from 26 uppercase letters and 10 digits. The first character is drawn before
            // the loop, so the result always has at least one character, even when intLength is 0
            // or negative.
            String strBaseKeyValue = "ABCDEFGHIJKLMNOPQRSTUVWXYZ1234567890";
            int i = SecureRandomNext(strBaseKeyValue.Length);
            String strRKeyValue = strBaseKeyValue.Substring(i, 1);
            // Adds intLength - 1 more characters, each drawn independently.
            for (int j = 1; j < intLength; j++)
            {
                i = SecureRandomNext(strBaseKeyValue.Length);
                strRKeyValue += strBaseKeyValue.Substring(i, 1);
            }
            return strRKeyValue;
        }

        /// <summary>
        /// 0-9 A-Z
        /// </summary>
        /// <param name="intLength"></param>
        /// <returns></returns>
        public static string RandomKeyMakeNotZero(int intLength) {
            // Same as RandomKeyMake, but the 32-symbol alphabet leaves out I, O, 0 and 1. It also
            // always returns at least one character.
            String strBaseKeyValue = "ABCDEFGHJKLMNPQRSTUVWXYZ23456789";
            int i = SecureRandomNext(strBaseKeyValue.Length);
            String strRKeyValue = strBaseKeyValue.Substring(i, 1);
            for (int j = 1; j < intLength; j++) {
                i = SecureRandomNext(strBaseKeyValue.Length);
                strRKeyValue += strBaseKeyValue.Substring(i, 1);
            }
            return strRKeyValue;
        }

        public static string RandomKeyNumMake(int intLength)
        {
            // Digits only, so the key can start with 0. As with the other key makers, at least one
            // character is returned.
            String strBaseKeyValue = "1234567890";
            int i = SecureRandomNext(strBaseKeyValue.Length);
            String strRKeyValue = strBaseKeyValue.Substring(i, 1);
            for (int j = 1; j < intLength; j++)
            {
                i = SecureRandomNext(strBaseKeyValue.Length);
                strRKeyValue += strBaseKeyValue.Substring(i, 1);
            }
            return strRKeyValue;
        }

        /// <summary>
        /// 글자 사이에 랜덤문자를 삽입
        /// </summary>
        /// <param name="strMsg"></param>
        /// <returns></returns>
        public static string RandomKeyPlus(string strMsg)
        {
            // Uses System.Random rather than SecureRandomNext. The output is a random character,
            // then each input character followed by another random character, so n characters
            // become 2n + 1. For example, "ab" becomes something like "XaYbZ".
            System.Random ramDomKey = new Random();
            String strBaseKeyValue = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz1234567890";
            int i = ramDomKey.Next(strBaseKeyValue.Length);
            String strRKeyValue = strBaseKeyValue.Substring(i, 1);
            for (int j = 0; j < strMsg.Length; j++)
            {
                i = ramDomKey.Next(strBaseKeyValue.Length);
                // Adds the real character first and then a filler, which is the layout
                // RandomKeyMinus expects when it takes every second character.
                strRKeyValue = strRKeyValue + strMsg.Substring(j, 1);
                strRKeyValue = strRKeyValue + strBaseKeyValue.Substring(i, 1);
            }
            return strRKeyValue;
        }

        /// <summary>
        /// 글자사이에 있는 랜덤문자들을 제거
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public static string RandomKeyMinus(string str)
        {
            // Reverses RandomKeyPlus: drops the leading filler and then keeps every second
            // character. For example, "XaYbZ" becomes "aYbZ" and then "ab". An empty string gives
            // "", and null throws.
            string strRetunValue = "";
            if (str.Length > 0)
            {
                str = str.Substring(1);
                for (int i = 0; i < str.Length; i++)
                {
                    strRetunValue += str.Substring(i, 1);
                    // Together with the loop's i++, this steps by two, which skips each filler
                    // character.
                    i += 1;
                }
            }
            return strRetunValue;
        }

        /// <summary>
        /// 자바스크립트 만들기
        /// </summary>
        /// <param name="strFunction"></param>
        /// <returns></returns>
        public static string MakeJavascript(string strFunction)
        {
            // Puts strFunction inside a script element with HTML comment markers and does not
            // encode it. The callers in this class encode any values before building strFunction.
            return @"
            <script type=""text/javascript"" language=""javascript"">
            <!--
            " + strFunction + @"
            //-->
            </script>
            ";
        }
        
        /// <summary>
        /// HTML Tag 를 표현할 여부에 따라 문자열 길이에 따라 변환
        /// </summary>
        /// <param name="source">출력 원본 문자열</param>
        /// <param name="startIdx">출력될 문자열의 시작부분</param>
        /// <param name="endIdx">출력될 문자열의 끝 부분</param>
        /// <param name="allowHtml">출력시 HTML 표현 여부</param>
        /// <param name="footer">출력시 endIdx 후에 붙는 문자(보통, ...)</param>
        /// <returns></returns>
        public static string Substring(string source, int startIdx, int endIdx, bool allowHtml, string footer)
        {
            // When HTML is not allowed, each tag is replaced with a space, and then each
            // non-overlapping pair of whitespace characters becomes one space. For example,
            // "a<b>b" becomes "a b b".
            if (!allowHtml)
            {
                source = Regex.Replace(source, @"\<[^>]*\>", " ", RegexOptions.IgnoreCase | RegexOptions.Multiline);
                // This is a single pass, so a run of three spaces becomes two, not one.
                source = Regex.Replace(source, @"\s\s", " ", RegexOptions.IgnoreCase | RegexOptions.Multiline);
            }

            // The text is cut only when it is longer than endIdx, and then the footer is added.
            // For example, "Hello world" with 0, 5 and "..." gives "Hello...". Shorter text is
            // returned whole and startIdx is not applied.
            if (source.Length > endIdx)
            {
                source = source.Substring(startIdx, endIdx - startIdx);
                if (!String.IsNullOrEmpty(footer))
                {
                    source += footer;
                }
            }
            return source;
        }

        /// <summary>
        /// HTML Tag를 표현할 여부에 따라 문자열 길이에 따라 변환
        /// </summary>
        /// <param name="source"></param>
        /// <param name="endIdx"></param>
        /// <param name="allowHtml"></param>
        /// <param name="footer"></param>
        /// <returns></returns>
        public static string Substring(string source, int endIdx, bool allowHtml, string footer)
        {
            // Starts at index 0 and keeps the caller's HTML choice and footer.
            return Substring(source, 0, endIdx, allowHtml, footer);
        }

        /// <summary>
        /// 문자열 길이에 따라 변환(HTML Tag 표현 안함)
        /// </summary>
        /// <param name="source"></param>
        /// <param name="endIdx"></param>
        /// <param name="footer"></param>
        /// <returns></returns>
        public static string Substring(string source, int endIdx, string footer)
        {
            // Starts at index 0 and always removes tags.
            return Substring(source, 0, endIdx, false, footer);
        }

        /// <summary>
        /// 문자열 길이에 따라 변환(HTML Tag 표현 안함, 문자열 출력시 붙는 문자 없음)
        /// </summary>
        /// <param name="source"></param>
        /// <param name="endIdx"></param>
        /// <returns></returns>
        public static string Substring(string source, int endIdx)
        {
            // Starts at index 0, removes tags, and adds no footer.
            return Substring(source, 0, endIdx, false, string.Empty);
        }

        /// <summary>
        /// 문자열이 1자리일 경우 앞에 0를 붙여서 2자리로 변환
        /// </summary>
        /// <param name="intNum"></param>
        /// <returns></returns>
        public static string ConvertCipher(object intNum)
        {
            // Adds a leading "0" only when the value's text is one character long: 7 gives "07",
            // and 12 gives "12". A null value gives "".
            string strNum = String.Empty;
            if (intNum != null)
            {
                if (intNum.ToString().Length == 1)
                    strNum = "0" + intNum.ToString();
                else
                    strNum = intNum.ToString();
            }
            return strNum;
        }

        /// <summary>
        /// 숫자 입력에 대해서 입력 숫자필드 길이에 맞도록 숫자 채우기
        /// </summary>
        /// <param name="intNum">입력숫자</param>
        /// <param name="intSize">맞출필드길이</param>
        /// <returns></returns>
        public static string ConvertCipher(object intNum, int intSize)
        {
            // PadLeft only ever adds zeros, so longer text is returned unchanged. For example, 5
            // with size 2 gives "05", and 123 with size 2 gives "123". A null intNum throws.
            // UniqueKeyMake builds its time fields with this.
            if (intNum.ToString().Length == intSize) 
            {
                return intNum.ToString();
            } 
            else
            {
                return intNum.ToString().PadLeft(intSize, '0');
            }
        }


        /// <summary>
        /// 숫자 채우기
        /// </summary>
        /// <param name="intNumber"></param>
        /// <param name="intLength"></param>
        /// <returns></returns>
        public static string ZeroToFill(int intNumber, int intLength)
        {
            // Adds zeros in front until the text reaches intLength. For example, 42 with 5 gives
            // "00042".
            string strNumber = System.Convert.ToString(intNumber);
            // The count works on the text, including any minus sign, so -5 with 3 gives "0-5".
            int ctNumber = intLength - System.Convert.ToInt32(strNumber.Length);
            if (ctNumber <= 0) strNumber = System.Convert.ToString(intNumber);
            else
            {
                for (int i = 1; i <= ctNumber; i++) strNumber = "0" + strNumber;
            }
            return strNumber;
        }

        /// <summary>
        /// 문자열이 한글, 숫자, 영문 정규표현으로 구성되어 있는가를 확인
        /// </summary>
        /// <param name="strText"></param>
        /// <returns></returns>
        public static bool isRegularWordAlphabetHangulNumber(string strText)
        {
            // Trims first, rejects any whitespace left inside, and then requires every character
            // to be an ASCII letter, a digit, or a precomposed Hangul syllable from 가 to 힣. An
            // empty or all-space string matches neither regex and returns true. A null input
            // throws.
            bool blnReturn = false;

            //공백 불허
            if (!Regex.Match(strText.Trim(), @"\s").Success)
            {
                //한글, 영문, 숫자만 허용
                if (!Regex.Match(strText.Trim(), @"[^a-zA-Z0-9가-힣]").Success)
                {
                    blnReturn = true;
                }
            }
            return blnReturn;
        }

        /// <summary>
        /// 문자열이 숫자, 문자로 구성되어 있는지를 확인
        /// </summary>
        /// <param name="strText"></param>
        /// <returns></returns>
        public static bool isRegularWordAlphabetNumber(string strText)
        {
            // Same steps as the Hangul variant but with ASCII letters and digits only, so "abc123"
            // is true and "abc_1" is false. Empty input also returns true.
            bool blnReturn = false;

            //공백 불허
            if (!Regex.Match(strText.Trim(), @"\s").Success)
            {
                //영문, 숫자만 허용
                if (!Regex.Match(strText.Trim(), @"[^a-zA-Z0-9]").Success)
                {
                    blnReturn = true;
                }
            }
            return blnReturn;
        }
        
        //숫자만 입력되엇는지
        public static bool isRegularWordNumber(string strText)
        {
            // In .NET, \D matches anything that is not a Unicode decimal digit. Digits from other
            // scripts therefore pass, unlike with isNumeric, and empty input returns true.
            bool blnReturn = false;

            //공백 불허
            if (!Regex.Match(strText.Trim(), @"\s").Success)
            {
                //숫자만 허용
                if (!Regex.Match(strText.Trim(), @"\D").Success)
                {
                    blnReturn = true;
                }
            }
            return blnReturn;
        }


        /// <summary>
        /// 문자열에서 특정 문자보다 길때 ... 처리
        /// </summary>
        /// <param name="str"></param>
        /// <param name="max"></param>
        /// <returns></returns>
        public static string SplitString(string str, int max, string strMark)
        {
            // Cuts the trimmed string to a width of max, where characters with a code of 128 or
            // more count as 2 and others count as 1. strMark is added only when a cut happens. An
            // empty string gives "", and a null str throws.
            string result = "";
            string temp = str.ToString();

            // The empty test runs before trimming, so an all-space string goes on to the loop,
            // trims down to nothing, and also gives "".
            if (temp == "")
                return result;

            else
            {
                string temp1 = str.Trim().ToString();

                int strlen = 0;
                char[] onetext = temp1.ToCharArray();

                //한글은 2바이트 다른 언어는 1바이트
                if (temp1.Length != 0)
                {
                    for (int i = 0; i < onetext.Length; i++)
                    {

                        // The character's UTF-16 code unit is used to decide its width.
                        int uni = Convert.ToInt32(onetext[i]);

                        if (uni < 0 || uni >= 128)
                        {
                            strlen += 2;
                        }
                        else
                        {
                            strlen += 1;
                        }

                        // Keeps a character only if the running width still fits. For example,
                        // "abc가" with max 4 gives widths 1, 2, 3 and 5, so the result is "abc"
                        // plus strMark.
                        if (strlen <= max)
                        {
                            result = result + temp1.Substring(i, 1);
                        }
                        else
                        {
                            result = result + strMark;
                            break;
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// 주어진 char가 한글인가를 확인
        /// </summary>
        /// <param name="c"></param>
        /// <returns></returns>
        protected static bool isHangul(char c)
        {
            // Checks whether c is in the Hangul Syllables block, U+AC00 to U+D7AF, with both ends
            // included.
            bool isHangul = false;

            if (0xac00 <= c && c <= 0xd7af)
            {
                isHangul = true;
            }
            return isHangul;
        }

        #region 리다이렉션 관련

        /// <summary>
        /// 리다이렉션 팝업 호출
        /// </summary>
        /// <param name="strFormName"></param>
        /// <param name="strReturnUrl"></param>
        /// <param name="strtarget"></param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        /// <param name="ht"></param>
        public static void PopupReturnBack(string strFormName, string strReturnUrl, string strtarget, string width, string height, Hashtable ht)
        {
            // Writes a standalone HTML page with a hidden form that posts each ht entry to
            // strReturnUrl. Values are HTML-attribute encoded, and names used in script are
            // JavaScript encoded. A null ht throws here, unlike the three-argument ReturnBack.
            HttpContext.Current.Response.Write("<html>");
            HttpContext.Current.Response.Write("<body>");
            HttpContext.Current.Response.Write("<form name='" + HttpUtility.HtmlAttributeEncode(strFormName) + "' method='post' action='" + HttpUtility.HtmlAttributeEncode(strReturnUrl) + "'>");
            // Each entry becomes a hidden input. Convert.ToString turns a null value into an empty
            // string.
            foreach (string strKey in ht.Keys)
            {
                HttpContext.Current.Response.Write("<input type='hidden' name='" + HttpUtility.HtmlAttributeEncode(strKey) + "' value='" + HttpUtility.HtmlAttributeEncode(Convert.ToString(ht[strKey])) + "'>");
            }
            HttpContext.Current.Response.Write("</form>");
            string strJsForm = "document.forms['" + HttpUtility.JavaScriptStringEncode(strFormName) + "']";
            string strJsTarget = HttpUtility.JavaScriptStringEncode(strtarget);
            // Opens an empty window named strtarget with the given size first, then sets the
            // form's target to that name and submits, so the post goes into the sized popup.
            HttpContext.Current.Response.Write(MakeJavascript("window.open('', '" + strJsTarget + "', '" + HttpUtility.JavaScriptStringEncode("width=" + width + ", height=" + height) + "');" + strJsForm + ".target='" + strJsTarget + "';" + strJsForm + ".submit();"));
            HttpContext.Current.Response.Write("</body>");
            HttpContext.Current.Response.Write("</html>");
            // Ends the response so that nothing else is added to the generated page.
            HttpContext.Current.Response.End();
        }

        /// <summary>
        /// 리다이렉션 호출
        /// </summary>
        /// <param name="strFormName"></param>
        /// <param name="strReturnUrl"></param>
        /// <param name="ht"></param>
        public static void ReturnBack(string strFormName, string strReturnUrl, Hashtable ht)
        {
            // Same page as PopupReturnBack, but the form submits in the current window. A null ht
            // is allowed and posts no fields.
            HttpContext.Current.Response.Write("<html>");
            HttpContext.Current.Response.Write("<body>");
            HttpContext.Current.Response.Write("<form name='" + HttpUtility.HtmlAttributeEncode(strFormName) + "' method='post' action='" + HttpUtility.HtmlAttributeEncode(strReturnUrl) + "'>");
            // This null check is what lets callers redirect without any fields.
            if (ht != null)
            {
                foreach (string strKey in ht.Keys)
                {
                    HttpContext.Current.Response.Write("<input type='hidden' name='" + HttpUtility.HtmlAttributeEncode(strKey) + "' value='" + HttpUtility.HtmlAttributeEncode(Convert.ToString(ht[strKey])) + "'>");
                }
            }
            HttpContext.Current.Response.Write("</form>");
            HttpContext.Current.Response.Write(MakeJavascript("document.forms['" + HttpUtility.JavaScriptStringEncode(strFormName) + "'].submit();"));
            HttpContext.Current.Response.Write("</body>");
            HttpContext.Current.Response.Write("</html>");
            HttpContext.Current.Response.End();
        }

        /// <summary>
        /// 알럿과 함께 리다이렉션
        /// </summary>
        /// <param name="strFormName"></param>
        /// <param name="strAlert"></param>
        /// <param name="strReturnUrl"></param>
        /// <param name="ht"></param>
        public static void ReturnAlertBack(string strFormName, string strAlert, string strReturnUrl, Hashtable ht)
        {
            // Like ReturnBack, but an alert script is written before the submit script. The submit
            // only runs after the user dismisses the alert. A null ht throws.
            HttpContext.Current.Response.Write("<html>");
            HttpContext.Current.Response.Write("<body>");
            HttpContext.Current.Response.Write("<form name='" + HttpUtility.HtmlAttributeEncode(strFormName) + "' method='post' action='" + HttpUtility.HtmlAttributeEncode(strReturnUrl) + "'>");
            foreach (string strKey in ht.Keys)
            {
                HttpContext.Current.Response.Write("<input type='hidden' name='" + HttpUtility.HtmlAttributeEncode(strKey) + "' value='" + HttpUtility.HtmlAttributeEncode(Convert.ToString(ht[strKey])) + "'>");
            }
            HttpContext.Current.Response.Write("</form>");
            // The alert and the submit are separate script blocks, and they run in the order they
            // are written.
            HttpContext.Current.Response.Write(MakeJavascript("alert('" + HttpUtility.JavaScriptStringEncode(strAlert) + "')"));
            HttpContext.Current.Response.Write(MakeJavascript("document.forms['" + HttpUtility.JavaScriptStringEncode(strFormName) + "'].submit();"));
            HttpContext.Current.Response.Write("</body>");
            HttpContext.Current.Response.Write("</html>");
            HttpContext.Current.Response.End();
        }

        /// <summary>
        /// /리다이렉션 호출(특정 페이지로 리턴해주기)
        /// </summary>
        /// <param name="page"></param>
        /// <param name="strFormName"></param>
        /// <param name="strReturnUrl"></param>
        /// <param name="ht"></param>
        public static void ReturnBack(System.Web.UI.Page page, string strFormName, string strReturnUrl, Hashtable ht)
        {
            // Writes through page.Response instead of HttpContext.Current and targets "_top", so
            // the post replaces the whole window even from inside a frame. A null ht throws.
            page.Response.Write("<html>");
            page.Response.Write("<body>");
            page.Response.Write("<form name='" + HttpUtility.HtmlAttributeEncode(strFormName) + "' method='post' action='" + HttpUtility.HtmlAttributeEncode(strReturnUrl) + "'>");
            foreach (string strKey in ht.Keys)
            {
                page.Response.Write("<input type='hidden' name='" + HttpUtility.HtmlAttributeEncode(strKey) + "' value='" + HttpUtility.HtmlAttributeEncode(Convert.ToString(ht[strKey])) + "'>");
            }
            page.Response.Write("</form>");
            string strJsForm = "document.forms['" + HttpUtility.JavaScriptStringEncode(strFormName) + "']";
            // The target must be set before the submit script below runs, or the post would load
            // inside the current frame.
            page.Response.Write(MakeJavascript(strJsForm + ".target='_top';"));
            page.Response.Write(MakeJavascript(strJsForm + ".submit();"));
            page.Response.Write("</body>");
            page.Response.Write("</html>");
            page.Response.End();
        }

        /// <summary>
        /// Same as the page overload above, but with a caller-given target window or frame name.
        /// </summary>
        public static void ReturnBack(System.Web.UI.Page page, string strFormName, string strTarget, string strReturnUrl, Hashtable ht)
        {
            page.Response.Write("<html>");
            page.Response.Write("<body>");
            page.Response.Write("<form name='" + HttpUtility.HtmlAttributeEncode(strFormName) + "' method='post' action='" + HttpUtility.HtmlAttributeEncode(strReturnUrl) + "'>");
            foreach (string strKey in ht.Keys)
            {
                page.Response.Write("<input type='hidden' name='" + HttpUtility.HtmlAttributeEncode(strKey) + "' value='" + HttpUtility.HtmlAttributeEncode(Convert.ToString(ht[strKey])) + "'>");
            }
            page.Response.Write("</form>");
            string strJsForm = "document.forms['" + HttpUtility.JavaScriptStringEncode(strFormName) + "']";
            page.Response.Write(MakeJavascript(strJsForm + ".target='" + HttpUtility.JavaScriptStringEncode(strTarget) + "';"));
            page.Response.Write(MakeJavascript(strJsForm + ".submit();"));
            page.Response.Write("</body>");
            page.Response.Write("</html>");
            page.Response.End();
        }
        #endregion

        /// <summary>
        /// 유니코드 -> 아스키로 변환
        /// </summary>
        /// <param name="sANSI"></param>
        /// <returns></returns>
        public static string UnicodeToANSI(string sANSI)
        {
            // Encodes the text with Encoding.Default and decodes the bytes as ASCII. Every byte
            // above 127 becomes the ASCII decoder's fallback character, so only the ASCII part of
            // the text survives as it was.
            Encoding eAscii = Encoding.ASCII;
            byte[] bANSI = Encoding.Default.GetBytes(sANSI);
            return eAscii.GetString(bANSI);
        }

        /// <summary>
        /// 바이트 베이스64로 변환
        /// </summary>
        /// <param name="strSrc"></param>
        /// <returns></returns>
        public static string Base64Encode(string strSrc)
        {
            // Encodes through euc-kr bytes, so Base64Decode must use the same encoding to get the
            // text back. Characters that euc-kr cannot represent are replaced before encoding.
            return System.Convert.ToBase64String(Encoding.GetEncoding("euc-kr").GetBytes(strSrc));
        }

        /// <summary>
        /// 베이스64를 문자열로 변환
        /// </summary>
        /// <param name="strSrc"></param>
        /// <returns></returns>
        public static string Base64Decode(string strSrc)
        {
            // Decodes the Base64 text as euc-kr. Text that is not valid Base64 throws a
            // FormatException.
            return Encoding.GetEncoding("euc-kr").GetString(System.Convert.FromBase64String(strSrc));
        }

        /// <summary>
        /// 바이트를 스트링으로 변환(16진수)
        /// </summary>
        /// <param name="buff"></param>
        /// <returns></returns>
        public static string ByteToString(byte[] buff)
        {
            // Writes each byte as two uppercase hex digits. For example, {0x0A, 0xFF} gives
            // "0AFF", and an empty array gives "". A null array throws.
            string sbinary = "";

            for (int i = 0; i < buff.Length; i++)
            {
                sbinary += buff[i].ToString("X2");
            }
            return sbinary;
        }

        /// <summary>
        /// 바이트를 스트링으로 변환(문자)
        /// </summary>
        /// <param name="buff"></param>
        /// <returns></returns>
        public static string ByteToString2(byte[] buff)
        {
            // Turns each byte into the character with the same code, 0 to 255. This is the inverse
            // of StringToByte for text in that range.
            string sbinary = "";

            for (int i = 0; i < buff.Length; i++)
            {
                sbinary += ((char)buff[i]).ToString();
            }
            return sbinary;
        }
        
        /// <summary>
        /// 스트링을 바이트로 변환
        /// </summary>
        /// <param name="StringToConvert"></param>
        /// <returns></returns>
        public static byte[] StringToByte(string StringToConvert)
        {
            // Convert.ToByte throws an OverflowException for any character above 255, so only text
            // limited to that range can be converted.
            char[] CharValues = StringToConvert.ToCharArray();
            byte[] ByteValues = new byte[CharValues.Length];
            for (int i = 0; i < CharValues.Length; i++)
            {
                ByteValues[i] = Convert.ToByte(CharValues[i]);
            }
            return ByteValues;
        }

        /// <summary>
        /// HTML 디코딩
        /// </summary> 
        public static string HtmlDecoding(string outputString)
        {
            // Decodes only these five entities. Null or empty input gives "".
            StringBuilder sb = new StringBuilder();
            if (!String.IsNullOrEmpty(outputString))
            {
                sb.Append(outputString);

                sb = sb.Replace("&#39;", "'");
                sb = sb.Replace("&lt;", "<");
                sb = sb.Replace("&gt;", ">");
                sb = sb.Replace("&quot;", "\"");
                // "&amp;" must be decoded last, so that "&amp;lt;" becomes "&lt;" and not "<".
                // This makes it the inverse of HtmlEncoding.
                sb = sb.Replace("&amp;", "&");
            }
            return sb.ToString();
        }

        /// <summary>
        /// HTML 인코딩
        /// </summary>
        public static string HtmlEncoding(string inputString)
        {
            // The capacity argument reads inputString.Length before the empty check, so a null
            // input throws, and only the empty string reaches the "" result.
            StringBuilder buffer = new StringBuilder(inputString.Length);

            if (!String.IsNullOrEmpty(inputString))
            {
                for (int i = 0; i < inputString.Length; i++)
                {
                    // Escapes the same five characters that HtmlDecoding decodes. For example,
                    // "a<'b'>" gives "a&lt;&#39;b&#39;&gt;".
                    switch (inputString[i])
                    {
                        case '\'':
                            buffer.Append("&#39;");
                            break;
                        case '\"':
                            buffer.Append("&quot;");
                            break;
                        case '<':
                            buffer.Append("&lt;");
                            break;
                        case '>':
                            buffer.Append("&gt;");
                            break;
                        case '&':
                            buffer.Append("&amp;");
                            break;
                        default:
                            buffer.Append(inputString[i]);
                            break;
                    }
                }
            }
            return buffer.ToString();
        }

        #region 악성코드
        /// <summary>
        /// 악성코드 체크 (자음이 성을 만나면 개인정보를 요구하는 경우도 있기 때문에 정교하게 룰 세팅이 필요할 것으로 보임)
        /// </summary>
        /// <param name="AbuseType"></param>
        /// <param name="strInputText"></param>
        /// <returns></returns>
        public static string doAbuseFilter(int AbuseType, string strInputText)
        {
            // Reads word lists from the application state keys Abuse_1 and Abuse_2, where each
            // list is colon-separated text. Each listed word found in the input is replaced with
            // asterisks of the same length.
            string doInputText = "";
            string[] strSeparator = { ":" };

            // If either list is missing, the input is returned unchanged, even when AbuseType asks
            // for only the list that exists.
            if (System.Web.HttpContext.Current.Application["Abuse_1"] == null ||
                System.Web.HttpContext.Current.Application["Abuse_2"] == null )
            {
                return strInputText;
            }
            
            string[] strAbuseWord = null;

            // Type 1 uses only Abuse_1 and type 2 uses only Abuse_2. Any other number uses both,
            // with Abuse_2's words checked first.
            switch (AbuseType)
            {
                case 1:
                    strAbuseWord = System.Web.HttpContext.Current.Application["Abuse_1"].ToString().Split(strSeparator, StringSplitOptions.RemoveEmptyEntries);
                    break;
                case 2:
                    strAbuseWord = System.Web.HttpContext.Current.Application["Abuse_2"].ToString().Split(strSeparator, StringSplitOptions.RemoveEmptyEntries);
                    break;
                // Joining the two texts with ":" gives one list that the shared Split can handle.
                // RemoveEmptyEntries drops the gaps left by doubled or trailing separators.
                default:
                    string strAbuse = "";

                    // AbuseType이 없으면 1과 2를 모두 더함
                        if (System.Web.HttpContext.Current.Application["Abuse_2"] != null &&
                            System.Web.HttpContext.Current.Application["Abuse_1"] != null )
                        {
                            strAbuse = System.Web.HttpContext.Current.Application["Abuse_2"].ToString() + ":" + System.Web.HttpContext.Current.Application["Abuse_1"].ToString();
                        }
                    strAbuseWord = strAbuse.Split(strSeparator, StringSplitOptions.RemoveEmptyEntries);
                    break;
            }
            
            // Words are applied one after another on text that has already been masked. A word
            // whose letters were masked by an earlier word is no longer found.
            foreach (string strAbuseword in strAbuseWord)
            {
                doInputText = "";
                if (strInputText.ToLower().IndexOf(strAbuseword.ToLower(), 0, StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    char[] strABuseWords = strAbuseword.ToCharArray();
                    foreach (char strABuseWord in strABuseWords)
                    {
                        doInputText += "*";
                    }
                    // Regex.Escape makes the word match literally, and IgnoreCase masks every
                    // occurrence in any case. For example, word "bad" turns "A BAD bad" into "A
                    // *** ***".
                    strInputText = Regex.Replace(strInputText, Regex.Escape(strAbuseword), doInputText, RegexOptions.IgnoreCase);
                }
            }

            return strInputText;

        }

        /// <summary>
        /// XSS (Cross site Script) 주요 단어 변환 (소스가 조금 낭비인 듯 하므로, 리스트 재고려 필요)
        /// </summary>
        /// <param name="strContent"></param>
        /// <returns></returns>
        public static string ConvertXSSWords(string strContent)
        {
            // Every word in this list is made of letters only, so when it is used below as a regex
            // pattern it matches itself literally.
            string strRefineWord = string.Empty;
            strRefineWord = new StringBuilder("javascript;vbscript;expression;applet;meta;xml;blink;link;script;")
                                              .Append("iframe;frame;frameset;ilayer;bgsound;")
                                              .Append("onabort;onactivate;onafter;onafterprint;onafterupdate;onbefore;onbeforeactivate;")
                                              .Append("onbeforecopy;onbeforecut;onbeforedeactivate;onbeforeeditfocus;onbeforepaste;")
                                              .Append("onbeforeprint;onbeforeunload;onbeforeupdate;onblur;onbounce;oncellchange;onchange;")
                                              .Append("oncontextmenu;oncontrolselect;oncopy;oncut;ondataavailable;ondatasetchanged;")
                                              .Append("ondatasetcomplete;ondblclick;ondeactivate;ondrag;ondragend;ondragenter;")
                                              .Append("ondragleave;ondragover;ondragstart;ondrop;onerror;onerrorupdate;onfilterchange;")
                                              .Append("onfinish;onfocus;onfocusin;onfocusout;onhelp;onkeydown;onkeypress;onkeyup;")
                                              .Append("onlayoutcomplete;onload;onlosecapture;onmousedown;onmouseenter;onmouseleave;")
                                              .Append("onmousemove;onmouseout;onmouseover;onmouseup;onmousewheel;onmove;onmoveend;")
                                              .Append("onmovestart;onpaste;onpropertychange;onreadystatechange;onreset;onresize;")
                                              .Append("onresizeend;onresizestart;onrowenter;onrowexit;onrowsdelete;onrowsinserted;")
                                              .Append("onscroll;onselect;onselectionchange;onselectstart;onstart;onstop;onsubmit;onunload;")
                                              .Append("void;eval;innerHTML;charset;document;create;append;binding;")
                                              .Append("alert;cookie;msgbox;refresh")
                                              .ToString();

            if (strContent.Length > 0)
            {
                // Empty strings from the split are skipped below. Input of length 0 skips all of
                // this, while a null input throws at Length.
                string[] aryWord = strRefineWord.Split(';');
                foreach (string strWord in aryWord)
                {
                    if (!String.IsNullOrEmpty(strWord))
                    {
                        // Each match is prefixed with "__", ignoring case, in list order on text
                        // that was already changed. A later word inside an earlier one is prefixed
                        // again, so "javascript" becomes "__java__script" and "blink" becomes
                        // "__b__link".
                        strContent = Regex.Replace(strContent, strWord, "__" + strWord, RegexOptions.IgnoreCase);
                    }
                }

                strContent = strContent.Replace("/*", "").Replace("*/", "");
            }
            return strContent;
        }

        #endregion
    }
}
