/*
 * Date helpers in three groups: formatting a DateTime into fixed text patterns, testing whether
 * now lies strictly between two moments and measuring the gap between two parsed strings, and
 * month calendar arithmetic. TotalWeek builds on LastDayOfMonth and DayOfTheWeek to size a month
 * grid. String inputs go through DateTime.Parse under the current culture, and object arguments
 * are cast straight to string, so a non-string argument throws InvalidCastException. GetDateTime
 * is an instance method and is what LogLib uses to stamp each log line.
 */
using System;
using Velveria.Framework.DataValue.Log;

namespace Velveria.Framework.Util
{
    public class DateLib
    {
        public static string MakeDateFormat(DateTime objDate, int intMode)
        {
            string strResult = "";

            if (string.IsNullOrEmpty(objDate.ToString()) == false)
            {
                DateTime objInput = Convert.ToDateTime(objDate);

                // The hour is on the 24-hour clock and modes 2, 5 and 6 leave it out. Any mode
                // outside 1 to 6 gives the same pattern as mode 1, year.month.day hour:minute,
                // with month, day, hour and minute zero-padded to two digits.
                switch (intMode)
                {
                    case 1:
                        strResult = string.Format("{0,4}.{1,2:00}.{2,2:00} {3,2:00}:{4,2:00}", objInput.Year, objInput.Month, objInput.Day, objInput.Hour, objInput.Minute);
                        break;

                    case 2:
                        strResult = string.Format("{0,4}.{1,2:00}.{2,2:00}", objInput.Year, objInput.Month, objInput.Day);
                        break;

                    case 3:
                        strResult = string.Format("{0,4}-{1,2:00}-{2,2:00} {3,2:00}:{4,2:00}", objInput.Year, objInput.Month, objInput.Day, objInput.Hour, objInput.Minute);
                        break;

                    case 4:
                        strResult = string.Format("{0,4}/{1,2:00}/{2,2:00} {3,2:00}:{4,2:00}", objInput.Year, objInput.Month, objInput.Day, objInput.Hour, objInput.Minute);
                        break;

                    case 5:
                        strResult = string.Format("{0,4}년 {1,2:00}월 {2,2:00}일", objInput.Year, objInput.Month, objInput.Day);
                        break;

                    case 6:
                        // Format "0" drops the leading zero and width 2 pads with a space instead,
                        // so month 3 appears as " 3" rather than "03".
                        strResult = string.Format("{0,2:0}월 {1,2:0}일", objInput.Month, objInput.Day);
                        break;

                    default:
                        strResult = string.Format("{0,4}.{1,2:00}.{2,2:00} {3,2:00}:{4,2:00}", objInput.Year, objInput.Month, objInput.Day, objInput.Hour, objInput.Minute);
                        break;
                }
            }

            return strResult;
        }

        public static bool isPeriodSeconds(object objStartDateTime, object objEndDateTime)
        {
            string strStartDate = (string)objStartDateTime;
            string strEndDate = (string)objEndDateTime;

            // A string the current culture cannot read throws FormatException, and a null object
            // reaches Parse as null and throws there.
            DateTime datInputStartDate = DateTime.Parse(strStartDate);
            DateTime datInputEndDate = DateTime.Parse(strEndDate);

            TimeSpan datSpanStart = DateTime.Now - datInputStartDate;
            TimeSpan datSpanEnd = DateTime.Now - datInputEndDate;

            // Both bounds are exclusive: a now exactly equal to start or end returns false, and so
            // does any range whose start is later than its end.
            if (datSpanStart.TotalMilliseconds > 0 && datSpanEnd.TotalMilliseconds < 0) { return true; } else { return false; }
        }

        /** 
        * <pre>  
        * <b>InputParameter</b>  
        * @param  objStartDateTime(String)  
        * @param  objEndDateTime(String)
        * @return boolean
        * <i>기  능 : 현재의 날짜가 Input일 사이에 있는지 확인한다.</i> 
        * <b>Sample(Return True or False) : isPeriodDate(startDate, endDate)</b>
        * </pre>
        */
        public static bool isPeriodDate(object objStartDateTime, object objEndDateTime)
        {
            // Same strict in-between test as the string isPeriodSeconds, with the full date and
            // time of each string taken into account.
            string strStartDate = (string)objStartDateTime;
            string strEndDate = (string)objEndDateTime;

            DateTime datInputStartDate = DateTime.Parse(strStartDate);
            DateTime datInputEndDate = DateTime.Parse(strEndDate);

            TimeSpan datSpanStart = DateTime.Now - datInputStartDate;
            TimeSpan datSpanEnd = DateTime.Now - datInputEndDate;

            if (datSpanStart.TotalMilliseconds > 0 && datSpanEnd.TotalMilliseconds < 0) { return true; } else { return false; }
        }

        public static bool isPeriodSeconds(int SYear, int SMonth, int SDay, int SHour, int SMinute, int SSecond,
                        int EYear, int EMonth, int EDay, int EHour, int EMinute, int ESecond)
        {

            // Components out of range, such as month 13 or day 31 in a 30-day month, throw
            // ArgumentOutOfRangeException.
            DateTime datInputStartDate = new DateTime(SYear, SMonth, SDay, SHour, SMinute, SSecond);
            DateTime datInputEndDate = new DateTime(EYear, EMonth, EDay, EHour, EMinute, ESecond);

            TimeSpan datSpanStart = DateTime.Now - datInputStartDate;
            TimeSpan datSpanEnd = DateTime.Now - datInputEndDate;

            if (datSpanStart.TotalMilliseconds > 0 && datSpanEnd.TotalMilliseconds < 0) { return true; } else { return false; }

        }

        public static int SecondGap(object objInput1DateTime, object objInput2DateTime)
        {
            string strInput1Date = (string)objInput1DateTime;
            string strInput2Date = (string)objInput2DateTime;

            DateTime datInput1Date = DateTime.Parse(strInput1Date);
            DateTime datInput2Date = DateTime.Parse(strInput2Date);

            // Positive when the second argument is later than the first, negative when it is
            // earlier.
            TimeSpan datSpan = datInput2Date - datInput1Date;

            // Convert.ToInt32 rounds fractional seconds to the nearest whole number, ties to even,
            // and throws OverflowException for gaps beyond about 68 years.
            return Convert.ToInt32(datSpan.TotalSeconds);
        }

        public static int DayGap(object objInput1DateTime, object objInput2DateTime)
        {
            string strInput1Date = (string)objInput1DateTime;
            string strInput2Date = (string)objInput2DateTime;

            DateTime datInput1Date = DateTime.Parse(strInput1Date);
            DateTime datInput2Date = DateTime.Parse(strInput2Date);

            TimeSpan datSpan = datInput2Date - datInput1Date;

            // Days keeps only whole days, truncating toward zero: a gap of 1 day 23 hours gives 1,
            // and minus 1 day 23 hours gives -1.
            return Convert.ToInt32(datSpan.Days);
        }



        /// <summary>
        /// 특정월에 일자수
        /// </summary>
        /// <param name="strYear"></param>
        /// <param name="strMonth"></param>
        /// <returns></returns>
        public static int LastDayOfMonth(string strYear, string strMonth)
        {
            // Parses "year-month" as the first day of that month; the month may be written with or
            // without a leading zero.
            DateTime targetDT = Convert.ToDateTime(strYear + "-" + strMonth);
            int nYear = Convert.ToInt32(targetDT.Year);
            int nMonth = Convert.ToInt32(targetDT.Month);

            // Steps to the first day of the next month, rolling December over to January of the
            // next year, so one day back is the last day. Example: month 2 of a leap year gives
            // the first of month 3, and one day earlier is day 29.
            if (nMonth == 12)
            {
                targetDT = new DateTime((nYear + 1), 1, 1);
            }
            else
            {
                targetDT = new DateTime(nYear, (nMonth + 1), 1);
            }

            return Convert.ToInt16(targetDT.AddDays(-1).Day);
        }

        public static int DayOfTheWeek(string strYear, string strMonth, string strDay)
        {
            DateTime strInputDate = new DateTime(Convert.ToInt16(strYear), Convert.ToInt16(strMonth), Convert.ToInt16(strDay));
            // DayOfWeek numbers run from 0 for Sunday to 6 for Saturday.
            return Convert.ToInt16(strInputDate.DayOfWeek);
        }

        public static int TotalWeek(string strYear, string strMonth, string strDay)
        {
            int iTotalWeek = 5;

            // 해당월의 마지막 날짜를 가져옴
            int lastDayOfMonth = LastDayOfMonth(strYear, strMonth);
            // 해당 일자의 요일을 숫자로 가져옴
            int dayOfTheWeek = DayOfTheWeek(strYear, strMonth, strDay);

            // Adds the given day's weekday number to the month length and compares it with 35,
            // five rows of seven cells. Example: a 31-day month with the given day on Friday (5)
            // gives 36, so 6 weeks; on Thursday (4) it gives 35 and stays at 5.
            if (lastDayOfMonth + dayOfTheWeek > 35) iTotalWeek = 6;

            return iTotalWeek;
        }

        public static int WeekOfYear(DateTime targetDate, System.Globalization.CultureInfo culture)
        {

            // A null culture falls back to the thread's current culture, whose week rule and first
            // day of the week then decide the numbering.
            if (culture == null)
            {
                culture = System.Globalization.CultureInfo.CurrentCulture;
            }

            System.Globalization.CalendarWeekRule weekRule = culture.DateTimeFormat.CalendarWeekRule;
            DayOfWeek firstDayOfWeek = culture.DateTimeFormat.FirstDayOfWeek;

            return culture.Calendar.GetWeekOfYear(targetDate, weekRule, firstDayOfWeek);
        }

        public string GetDateTime()
        {
            DateTime dtNow = DateTime.Now;
            // Produces year-month-day hour:minute:second on a 24-hour clock, then a colon and
            // three-digit milliseconds, all from one read of the clock.
            return dtNow.ToString("yyyy-MM-dd HH:mm:ss") + ":" + dtNow.Millisecond.ToString("000"); 
        }
    }
}
