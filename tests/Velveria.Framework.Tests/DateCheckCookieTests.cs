/*
 * Tests the static helpers in DateLib, CheckLib and CookieLib. The DateLib tests cover date
 * formatting modes, period checks against the current time, gaps in seconds and days, and calendar
 * arithmetic. The CheckLib tests cover the IP allow list, SSL and referrer checks on the current
 * request, and ages, gender and birthdays read from resident numbers. Tests that need request or
 * response state call WebContext.Begin with a URL, optionally followed by a header name and value,
 * and then inspect the response it records.
 */
using System;
using System.Globalization;
using System.Web;
using Velveria.Framework.Util;
using Xunit;

namespace Velveria.Framework.Tests
{
    public class DateLibTests
    {
        [Fact]
        public void FormatsDatesByMode()
        {
            // 2024-03-05 is a Tuesday, and the 9:07 time shows the zero padding.
            DateTime date = new DateTime(2024, 3, 5, 9, 7, 0);
            Assert.Equal("2024.03.05 09:07", DateLib.MakeDateFormat(date, 1));
            Assert.Equal("2024.03.05", DateLib.MakeDateFormat(date, 2));
            Assert.Equal("2024-03-05 09:07", DateLib.MakeDateFormat(date, 3));
            Assert.Equal("2024/03/05 09:07", DateLib.MakeDateFormat(date, 4));
            Assert.Equal("2024년 03월 05일", DateLib.MakeDateFormat(date, 5));
            // Mode 6 pads the month and day to width two with spaces, not zeros.
            Assert.Equal(" 3월  5일", DateLib.MakeDateFormat(date, 6));
            // Mode 9 has no format of its own and falls back to the mode 1 output.
            Assert.Equal("2024.03.05 09:07", DateLib.MakeDateFormat(date, 9));
            // GetDateTime separates milliseconds with a colon, not a dot.
            Assert.Matches(@"^\d{4}-\d{2}-\d{2} \d{2}:\d{2}:\d{2}:\d{3}$", new DateLib().GetDateTime());
        }

        [Fact]
        public void TellsWhetherNowIsInsideAPeriod()
        {
            DateTime now = DateTime.Now;
            // Period bounds are passed as text in yyyy-MM-dd HH:mm:ss form.
            string yesterday = now.AddDays(-1).ToString("yyyy-MM-dd HH:mm:ss");
            string tomorrow = now.AddDays(1).ToString("yyyy-MM-dd HH:mm:ss");
            Assert.True(DateLib.isPeriodSeconds(yesterday, tomorrow));
            // A period whose start is still in the future does not contain now.
            Assert.False(DateLib.isPeriodSeconds(tomorrow, tomorrow));
            Assert.True(DateLib.isPeriodDate(yesterday, tomorrow));
            Assert.False(DateLib.isPeriodDate(yesterday, yesterday));
            // The numeric overload takes year, month, day, hour, minute and second for the start,
            // then the same six for the end.
            Assert.True(DateLib.isPeriodSeconds(now.Year - 1, 1, 1, 0, 0, 0, now.Year + 1, 1, 1, 0, 0, 0));
            Assert.False(DateLib.isPeriodSeconds(now.Year + 1, 1, 1, 0, 0, 0, now.Year + 2, 1, 1, 0, 0, 0));
        }

        [Fact]
        public void MeasuresGapsAndCalendars()
        {
            // SecondGap is signed: end minus start, so swapping the arguments gives -90.
            Assert.Equal(90, DateLib.SecondGap("2024-01-01 00:00:00", "2024-01-01 00:01:30"));
            Assert.Equal(-90, DateLib.SecondGap("2024-01-01 00:01:30", "2024-01-01 00:00:00"));
            // DayGap counts whole days only, so the extra 23 hours do not make it 3.
            Assert.Equal(2, DateLib.DayGap("2024-01-01", "2024-01-03 23:00"));
            // 2024 is a leap year, so February ends on the 29th.
            Assert.Equal(29, DateLib.LastDayOfMonth("2024", "2"));
            Assert.Equal(31, DateLib.LastDayOfMonth("2023", "12"));
            // A Tuesday gives 2, which matches DayOfWeek numbering with Sunday as 0.
            Assert.Equal(2, DateLib.DayOfTheWeek("2024", "3", "5"));
            // TotalWeek counts Sunday-first calendar rows. March 2024 starts on a Friday and runs
            // 31 days, giving 6 rows, while February starts on a Thursday with 29 days, giving 5.
            Assert.Equal(6, DateLib.TotalWeek("2024", "3", "1"));
            Assert.Equal(5, DateLib.TotalWeek("2024", "2", "1"));
            // With en-US rules, 1 to 6 January 2024 form week 1, so Monday the 8th falls in week
            // 2.
            Assert.Equal(2, DateLib.WeekOfYear(new DateTime(2024, 1, 8), new CultureInfo("en-US")));
        }

        [Fact]
        public void PeriodChecksRejectWhatIsNotAString()
        {
            // A DateTime passed where text is expected fails the cast, and unparseable text fails
            // in parsing.
            Assert.Throws<InvalidCastException>(() => DateLib.isPeriodSeconds(DateTime.Now, "2024-01-01"));
            Assert.Throws<FormatException>(() => DateLib.DayGap("not a date", "2024-01-01"));
        }
    }

    public class CheckLibTests
    {
        [Fact]
        public void PermitsOnlyListedAddresses()
        {
            Assert.True(CheckLib.isAccessPermitIP("127.0.0.1"));
            Assert.False(CheckLib.isAccessPermitIP("10.0.0.1"));
            // Addresses are matched exactly, with no trimming.
            Assert.False(CheckLib.isAccessPermitIP(" 127.0.0.1"));
        }

        [Fact]
        public void TellsSslFromTheRequest()
        {
            WebContext.Begin("https://web.sample-portal.example/Default.aspx");
            Assert.True(CheckLib.isSSL());
            WebContext.Begin("http://web.sample-portal.example/Default.aspx");
            Assert.False(CheckLib.isSSL());
        }

        [Fact]
        public void ReferrerFromAnotherHostIsTurnedAway()
        {
            // The referrer's host is compared without regard to case or port, so a matching host
            // writes nothing.
            WebContext.Begin("http://web.sample-portal.example/a.aspx", "Referer", "http://WEB.sample-portal.example:8080/b.aspx");
            CheckLib.isReferrer(false, "/home");
            Assert.Equal("", WebContext.Written());

            WebContext.Begin("http://web.sample-portal.example/a.aspx", "Referer", "http://evil.example/b.aspx");
            CheckLib.isReferrer(false, "/home");
            // A referrer from another host writes an alert script that sends the browser to the
            // given URL.
            Assert.Contains("alert('정상적인 접근이 아닙니다.'); document.location.href = '/home';", WebContext.Written());

            WebContext.Begin("http://web.sample-portal.example/a.aspx");
            // With no Referer header and the first argument true, the script closes the window
            // instead.
            CheckLib.isReferrer(true, "/home");
            Assert.Contains("self.close();", WebContext.Written());
        }

        [Fact]
        public void ReadsAgesFromBirthdaysAndResidentNumbers()
        {
            DateTime today = DateTime.Today;
            // ReadAge takes yyyyMMdd: the 30th birthday gives 30, and one day short of it gives
            // 29.
            Assert.Equal(30, CheckLib.ReadAge(today.AddYears(-30).ToString("yyyyMMdd")));
            Assert.Equal(29, CheckLib.ReadAge(today.AddYears(-30).AddDays(1).ToString("yyyyMMdd")));
            // Input too short to be a full date gives 0.
            Assert.Equal(0, CheckLib.ReadAge("1990"));
            // For these numbers, a seventh digit of 1 gives a 1990 birth year and 3 gives 2005,
            // and surrounding spaces are trimmed.
            Assert.Equal(today.Year - 1990, CheckLib.UserAge("9001011234567"));
            Assert.Equal(today.Year - 2005, CheckLib.UserAge(" 0501013234567 "));
            // Eleven digits, or a non-digit character, give 0.
            Assert.Equal(0, CheckLib.UserAge("90010112345"));
            Assert.Equal(0, CheckLib.UserAge("900101123456x"));
        }

        [Fact]
        public void ReadsGenderAndBirthdayFromResidentNumbers()
        {
            // A seventh digit of 1 reads as 0 and 2 reads as 1.
            Assert.Equal(0, CheckLib.Gender("9001011234567"));
            Assert.Equal(1, CheckLib.Gender("9001012234567"));
            Assert.Equal("19900101", CheckLib.BirthDay("9001011234567"));
            Assert.Equal("20050101", CheckLib.BirthDay("0501014234567"));
        }

        [Fact]
        public void ShortResidentNumbersThrow()
        {
            // BirthDay throws a plain Exception with this message, while Gender fails with
            // ArgumentOutOfRangeException.
            Assert.Equal("BirthDay Return Error", Assert.Throws<Exception>(() => CheckLib.BirthDay("123")).Message);
            Assert.Throws<ArgumentOutOfRangeException>(() => CheckLib.Gender("12"));
        }
    }

    public class CookieLibTests
    {
        [Fact]
        public void SetsReadsAndDeletesCookies()
        {
            // The request carries a single cookie, login=abc, in its Cookie header.
            HttpContext context = WebContext.Begin("http://web.sample-portal.example/a.aspx", "Cookie", "login=abc");
            Assert.Equal("abc", CookieLib.GetCookie("login"));
            Assert.Null(CookieLib.GetCookie("other"));

            DateTime expires = DateTime.Now.AddDays(1);
            // SetCookie writes to Response.Cookies with the given domain and expiry and the path
            // "/".
            CookieLib.SetCookie("sample-portal.example", "theme", "dark", expires);
            HttpCookie set = context.Response.Cookies["theme"];
            Assert.Equal("dark", set.Value);
            Assert.Equal("sample-portal.example", set.Domain);
            Assert.Equal("/", set.Path);
            Assert.Equal(expires, set.Expires);

            // Deleting a cookie issues an empty value with an expiry in the past.
            CookieLib.Delete("sample-portal.example", "login");
            HttpCookie deleted = context.Response.Cookies["login"];
            Assert.True(deleted.Expires < DateTime.Now);
            Assert.Equal("", deleted.Value);

            // The request has no "other" cookie, so nothing is added and the response holds only
            // theme and login.
            CookieLib.Delete("sample-portal.example", "other");
            Assert.Equal(2, context.Response.Cookies.Count);
        }
    }
}
