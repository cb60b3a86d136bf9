/*
 * Pins down StringLib's text helpers: masking, regex escaping, stripping of characters used for
 * injection, parameter parsing with defaults, byte-length truncation, key generation, encoding,
 * HTML conversion, abuse and XSS word filters, and script or form output written to the response.
 * Helpers that need the web context run after WebContext.Begin, which supplies application state
 * and collects what is written; WebContext.Written returns that text so the tests can search it.
 * The other helpers are called directly, with inputs chosen to hit one rule each.
 */
using System.Collections;
using System.Text.RegularExpressions;
using System.Web;
using Velveria.Framework.Util;
using Xunit;

namespace Velveria.Framework.Tests
{
    public class StringLibTests
    {
        [Fact]
        public void MasksAllButTheFirstCharacters()
        {
            // The first three characters stay and each later one becomes an asterisk; a string no
            // longer than the count comes back unchanged.
            Assert.Equal("010********", StringLib.ToAsteriskFill("01012345678", 3));
            Assert.Equal("ab", StringLib.ToAsteriskFill("ab", 2));
            Assert.Equal("*", StringLib.ToAsteriskFill("a", 3));
        }

        [Fact]
        public void EscapesAndUnescapesRegexCharacters()
        {
            // Each metacharacter gets a backslash and the tab becomes the two characters \t;
            // RegexUnescape undoes both.
            Assert.Equal(@"a\.b\*c\t", StringLib.RegexEscape("a.b*c\t"));
            Assert.Equal("a.b*c\t", StringLib.RegexUnescape(@"a\.b\*c\t"));
            // isRegex is true for an unescaped metacharacter or a lone trailing backslash, and
            // false once every metacharacter is escaped.
            Assert.True(StringLib.isRegex("a.b"));
            Assert.True(StringLib.isRegex(@"ab\"));
            Assert.False(StringLib.isRegex(@"a\.b"));
            Assert.Null(StringLib.RegexEscape(null));
        }

        [Fact]
        public void ChecksAndStripsInjectionCharacters()
        {
            // ParameterInjection drops quotes, angle brackets, "--", '%' and '/';
            // ParameterInjection2 drops the quote and "--" but keeps the slash.
            Assert.Equal("abcdefgh", StringLib.ParameterInjection("a'b\"c<d>e--f%g/h"));
            Assert.Equal("ab/c", StringLib.ParameterInjection2("a'b/c--"));
            Assert.True(StringLib.isParameterInjection("a/b"));
            Assert.True(StringLib.isParameterInjection("it's"));
            Assert.True(StringLib.isParameterInjection2("it's"));
            // isParameterInjection2 lets an opening tag through but flags the closing tag.
            Assert.False(StringLib.isParameterInjection2("<b>"));
            Assert.True(StringLib.isParameterInjection2("</b>"));
        }

        [Fact]
        public void ParameterNullChecksConvertOrReportMissing()
        {
            int i = 0; double d = 0; bool b = false; string s = null;
            // These return false on success and write the parsed value through the ref; they
            // return true for text that does not parse or is null.
            Assert.False(StringLib.isParameterNullCheck(ref i, "12"));
            Assert.Equal(12, i);
            Assert.True(StringLib.isParameterNullCheck(ref i, "x"));
            Assert.True(StringLib.isParameterNullCheck(ref i, null));
            Assert.False(StringLib.isParameterNullCheck(ref d, "1.5"));
            Assert.Equal(1.5, d);
            Assert.False(StringLib.isParameterNullCheck(ref b, "true"));
            Assert.True(b);
            // The string form trims and strips the quote and slash; empty input returns true and
            // sets the target to null, and a length argument cuts the result, "abcdef" to "abc".
            Assert.False(StringLib.isParameterNullCheck(ref s, " it's/ "));
            Assert.Equal("its", s);
            Assert.True(StringLib.isParameterNullCheck(ref s, ""));
            Assert.Null(s);
            Assert.False(StringLib.isParameterNullCheck(ref s, "abcdef", 3));
            Assert.Equal("abc", s);
            // The PermitSlash variant keeps the slash and still drops the quote.
            Assert.False(StringLib.isParameterNullCheckPermitSlash(ref s, "a/b'"));
            Assert.Equal("a/b", s);
        }

        [Fact]
        public void CheckParameterCleansOrFallsBackToTheDefault()
        {
            WebContext.Begin();
            // Angle brackets are removed and the apostrophe doubled before the cut to 5, so
            // "<b>it's" becomes "bit''s" and then "bit''".
            Assert.Equal("bit''", StringLib.CheckParameter(false, false, false, false, 5, "<b>it's", null));
            // An empty value falls back to the default, which is cut to the length as well.
            Assert.Equal("abc", StringLib.CheckParameter(false, false, true, false, 3, "", "abcdef"));
            // With the first two flags set, "alert" comes back with the "__" prefix that
            // ConvertXSSWords also adds.
            Assert.Equal("__alert", StringLib.CheckParameter(true, true, false, false, null, "alert", null));
            // The typed overloads return the default when the text does not parse, and the parsed
            // number when it does.
            Assert.Equal(7, StringLib.CheckParameter(true, false, "x", 7));
            Assert.Equal(12, StringLib.CheckParameter(false, false, "12", 0));
            Assert.Equal(1.5, StringLib.CheckParameter(true, false, "x", 1.5));
            // None of these calls wrote to the response, since each had a value or a default.
            Assert.Equal("", WebContext.Written());
        }

        [Fact]
        public void CheckParameterAnswersAMissingRequiredValueWithAnAlert()
        {
            WebContext.Begin();
            // A missing value with no default writes an alert and a step back in history; with the
            // second and fourth flags set the script closes the window instead.
            StringLib.CheckParameter(false, false, false, false, null, "", null);
            Assert.Contains("alert('정상적인 요청이 아닙니다.'); history.go(-1);", WebContext.Written());
            WebContext.Begin();
            StringLib.CheckParameter(false, true, false, true, null, "", null);
            Assert.Contains("self.close();", WebContext.Written());
        }

        [Fact]
        public void TruncatesByByteLength()
        {
            // Length is counted in bytes, each Korean character as two; DelWord adds characters
            // while the count is below the limit, so "다" takes it from 4 to 6 and stays, while
            // "ab가" stops at exactly 4. The suffix appears only when something was cut.
            Assert.Equal("가나다...", StringLib.DelWord("가나다라마", 5));
            Assert.Equal("ab가~", StringLib.DelWord("ab가나다", 4, "~"));
            Assert.Equal("abc", StringLib.DelWord("abc", 5));
            // SplitString never passes the limit: "다" would take the count from 4 to 6, so it is
            // left out.
            Assert.Equal("가나..", StringLib.SplitString("가나다abc", 5, ".."));
            // Without the keep-tags flag each tag becomes a space that counts toward the 6, giving
            // " Hello"; with the flag the tag characters are kept and counted.
            Assert.Equal(" Hello...", StringLib.Substring("<b>Hello</b> world", 6, "..."));
            Assert.Equal("<b>H", StringLib.Substring("<b>Hello</b>", 4, true, ""));
            // Here the two ints are a start and an end index, so characters 2 to 4 are kept.
            Assert.Equal("234...", StringLib.Substring("0123456789", 2, 5, true, "..."));
        }

        [Fact]
        public void MakesKeys()
        {
            Assert.Matches("^[0-9]{24}$", StringLib.UniqueKeyMake());
            // The ten digits after the time are random, not only 1, 4 or 7.
            Assert.Matches("[0235689]", StringLib.UniqueKeyMake().Substring(14));
            Assert.Matches("^[A-Z0-9]{8}$", StringLib.RandomKeyMake(8));
            // The allowed set leaves out I, O, 0 and 1.
            Assert.Matches("^[A-HJ-NP-Z2-9]{40}$", StringLib.RandomKeyMakeNotZero(40));
            Assert.Matches("^[0-9]{6}$", StringLib.RandomKeyNumMake(6));
            // RandomKeyPlus adds six characters to the five-letter input, and RandomKeyMinus
            // removes them again.
            string mixed = StringLib.RandomKeyPlus("hello");
            Assert.Equal(11, mixed.Length);
            Assert.Equal("hello", StringLib.RandomKeyMinus(mixed));
        }

        [Fact]
        public void ConvertsBase64AndBytes()
        {
            Assert.Equal("sKGzqg==", StringLib.Base64Encode("가나"));
            Assert.Equal("가나", StringLib.Base64Decode("sKGzqg=="));
            // ByteToString writes two uppercase hex digits per byte, keeping the leading zero of
            // 0x0A; ByteToString2 and StringToByte map each byte to the character with that code
            // and back.
            Assert.Equal("0AFF", StringLib.ByteToString(new byte[] { 0x0A, 0xFF }));
            Assert.Equal("AB", StringLib.ByteToString2(new byte[] { 65, 66 }));
            Assert.Equal(new byte[] { 65, 66 }, StringLib.StringToByte("AB"));
        }

        [Fact]
        public void EncodesAndDecodesHtml()
        {
            string encoded = StringLib.HtmlEncoding("<a href='x'>&\"");
            // The apostrophe is encoded as &#39; along with the usual entities.
            Assert.Equal("&lt;a href=&#39;x&#39;&gt;&amp;&quot;", encoded);
            Assert.Equal("<a href='x'>&\"", StringLib.HtmlDecoding(encoded));
            Assert.Equal("&lt;b&gt;it&#39;s", StringLib.HtmlDisplay("<b>it's"));
            Assert.Equal("&lt;b&gt;", StringLib.ConvertTag("<b>"));
            // ReplaceHtmlTag swaps every tag, opening or closing, for the given text.
            Assert.Equal("[]x[]", StringLib.ReplaceHtmlTag("<b>x</b>", "[]"));
            Assert.Equal("a<br>b", StringLib.MakeBr("a\nb"));
        }

        [Fact]
        public void FiltersAbuseWordsFromApplicationState()
        {
            HttpApplicationState application = WebContext.Begin().Application;
            // With no word list for category 1 the text is returned untouched.
            application["Abuse_1"] = null;
            Assert.Equal("A Bad day", StringLib.doAbuseFilter(1, "A Bad day"));
            // Lists are colon-separated and matched without regard to case; each hit becomes as
            // many asterisks as it has letters, and category 0 applies every list.
            application["Abuse_1"] = "bad:worse";
            application["Abuse_2"] = "ugly";
            Assert.Equal("A *** day", StringLib.doAbuseFilter(1, "A Bad day"));
            Assert.Equal("bad ****", StringLib.doAbuseFilter(2, "bad ugly"));
            Assert.Equal("*** ****", StringLib.doAbuseFilter(0, "bad ugly"));
        }

        [Fact]
        public void RewritesXssWords()
        {
            // Risky words get a "__" prefix and comment markers are removed while the text between
            // them stays; "javascript" is rewritten in both its parts.
            Assert.Equal("<__script>__alert(1)</__script>x", StringLib.ConvertXSSWords("<script>alert(1)</script>/*x*/"));
            Assert.Equal("__java__script:", StringLib.ConvertXSSWords("javascript:"));
        }

        [Fact]
        public void WritesJavascriptAlertsToTheResponse()
        {
            WebContext.Begin();
            StringLib.JavascriptAlertBack("it's");
            StringLib.JavascriptAlertGoURL("go", "/a?b='c'");
            StringLib.JavascriptAlertGoLoad("load", "box", "/part");
            StringLib.JavascriptAlertParentGoURL("sample-portal.example", "up", "/top");
            StringLib.JavascriptAlertEnd("end");
            StringLib.JavascriptAlertSelfClose("bye");
            string written = WebContext.Written();
            Assert.Contains("alert('it\\u0027s'); history.go(-1);", written);
            Assert.Contains("document.location.href = '/a?b=\\u0027c\\u0027';", written);
            Assert.Contains("$('#box').load('/part');", written);
            // The parent variant sets document.domain first and falls back to the page's own
            // location when there is no parent.
            Assert.Contains("document.domain='sample-portal.example';alert('up'); if(parent == undefined ){ document.location.href = '/top';}else{parent.document.location.href = '/top';}", written);
            Assert.Contains("<script language='JavaScript'>alert('end');</script>", written);
            Assert.Contains("alert('bye'); self.close();", written);
        }

        [Fact]
        public void WritesFormReturnsToTheResponse()
        {
            WebContext.Begin();
            Hashtable values = new Hashtable { { "id", "a'b" } };
            StringLib.ReturnBack("f1", "/back", values);
            StringLib.ReturnAlertBack("f2", "saved", "/list", values);
            StringLib.PopupReturnBack("f3", "/pop", "win", "300", "200", values);
            // Runs of whitespace are collapsed so the checks do not depend on how the markup is
            // laid out.
            string written = Regex.Replace(WebContext.Written(), @"\s+", " ");
            // Each Hashtable entry becomes a hidden input whose value is HTML-encoded, and a
            // script then submits the form.
            Assert.Contains("<form name='f1' method='post' action='/back'><input type='hidden' name='id' value='a&#39;b'></form>", written);
            Assert.Contains("document.forms['f1'].submit();", written);
            Assert.Contains("alert('saved')", written);
            // The popup variant opens an empty named window of the given size and points the form
            // at it before submitting.
            Assert.Contains("window.open('', 'win', 'width=300, height=200');document.forms['f3'].target='win';document.forms['f3'].submit();", written);
        }
    }
}
