/*
 * Creates test members, visits and coin exchanges by calling UserDac, AppDac and CoinDac, and
 * asserts that each call returns 1. A visit is made in three steps: check in, move the stored
 * visit times back with a direct ODBC update, then check out. This lets a visit of any length be
 * tested without waiting. WithCoins chains SignUp, Visit and an exchange, so a test starts with a
 * member who already holds coins.
 */
using System;
using System.Data;
using System.Linq;
using Velveria.Framework.Database;
using Velveria.Framework.DataValue.App;
using Velveria.Framework.DataValue.Coin;
using Velveria.Framework.DataValue.User;
using Xunit;

namespace Velveria.Framework.Tests
{
    /// <summary>
    /// Users, visits and coins for the Account tests, made through the data classes as the app
    /// makes them.
    /// </summary>
    public static class Accounts
    {
        public const string Uuid = "E2C56DB5-DFFB-48D2-B060-D0F5A71096E0";
        /// <summary>
        /// Random is not thread-safe, so NewPhone locks this shared instance before using it.
        /// </summary>
        private static readonly Random Numbers = new Random();

        public static string NewPhone()
        {
            // Next's upper bound is exclusive, so this gives eight digits from 10000000 to
            // 99999998, and a phone such as 01012345678.
            lock (Numbers) return "010" + Numbers.Next(10000000, 99999999);
        }

        public static int SignUp(string phone = null, string pwd = "pw1234")
        {
            int u_idx;
            phone = phone ?? NewPhone();
            // The device and app ids are built from the phone, so each member made here gets its
            // own.
            Assert.Equal(1, new UserDac().Usp_Web_Set_Userinfo_Insert(pwd, phone, "1990", "01", "02", "a@mail.example", "M", "서울특별시 중구", "device-" + phone, "app-" + phone, "ios", out u_idx));
            return u_idx;
        }

        /// <summary>
        /// One column of a table's rows, comma-separated.
        /// </summary>
        public static string Column(DataTable table, string name)
        {
            // Rows holding 3 and 5 give "3,5", and an empty table gives "".
            return string.Join(",", table.Rows.Cast<DataRow>().Select(row => row[name]));
        }

        public static DataRow User(int u_idx)
        {
            // Rows[0] throws if the procedure returns no row for u_idx.
            return new UserDac().Usp_Web_Get_Userinfo_By_idx(u_idx).Rows[0];
        }

        public static int Login(string phone, string pwd, string new_phone = "")
        {
            int u_idx;
            // The procedure's result is returned rather than asserted, so tests can check failed
            // logins; the u_idx it outputs is dropped.
            return new UserDac().Usp_Web_Set_Userinfo_Login(pwd, phone, new_phone, "device-x", "app-x", "android", out u_idx);
        }

        public static string CheckIn(int u_idx, string major, string minor)
        {
            int shop_idx;
            string nowDate, check_certkey, shop_name;
            // The returned certkey identifies this visit for PassMinutes and CheckOut.
            Assert.Equal(1, new AppDac().Usp_Web_Set_Check_Insert(u_idx, Uuid, major, minor, "127.0.0.1", "37.56", "126.98", "Y", out shop_idx, out nowDate, out check_certkey, out shop_name));
            return check_certkey;
        }

        /// <summary>
        /// The test's own setup: moves a visit back in time, as if the minutes had passed.
        /// </summary>
        public static void PassMinutes(string check_certkey, int minutes)
        {
            // ODBC binds the ? markers by position, so the three parameters below must be added in
            // this order, and their names are labels only.
            using (OdbcDbAgent db = new OdbcDbAgent("AccountOdbc") { CommandText = "UPDATE Shop_Check SET start_date = start_date - INTERVAL ? MINUTE, last_date = last_date - INTERVAL ? MINUTE WHERE check_certkey = ?" })
            {
                db.ConnectionOpen();
                db.Parameters.AddWithValue("@start", minutes);
                db.Parameters.AddWithValue("@last", minutes);
                db.Parameters.AddWithValue("@key", check_certkey);
                // Exactly one visit row must match the key.
                Assert.Equal(1, db.ExecuteNonQuery());
            }
        }

        public static int CheckOut(int u_idx, string major, string minor, string check_certkey)
        {
            string exchange_yn, shop_name, nowDate, popup;
            int shop_idx, setMin, totalCheckMin, userMin, exchangeableMin;
            Assert.Equal(1, new AppDac().Usp_Web_Set_Check_Out(u_idx, Uuid, major, minor, "127.0.0.1", check_certkey, "37.56", "126.98", "Y",
                out exchange_yn, out shop_idx, out shop_name, out setMin, out totalCheckMin, out userMin, out nowDate, out exchangeableMin, out popup));
            // setMin is the length of the visit in minutes, as counted by the check-out procedure.
            return setMin;
        }

        /// <summary>
        /// A visit of the given minutes to the shop of beacon 1/minor.
        /// </summary>
        public static void Visit(int u_idx, string minor, int minutes)
        {
            string key = CheckIn(u_idx, "1", minor);
            PassMinutes(key, minutes);
            // For example, with minutes 10 the visit's start and last times move back 10 minutes,
            // and check-out must then report 10.
            Assert.Equal(minutes, CheckOut(u_idx, "1", minor, key));
        }

        /// <summary>
        /// A new member with coins from a visit to shop 2 (five minutes a coin).
        /// </summary>
        public static int WithCoins(int coins)
        {
            int u_idx = SignUp(), exchanged, total;
            // For example, 3 coins need a 15-minute visit to minor "2", and those 15 minutes are
            // then exchanged.
            Visit(u_idx, "2", coins * 5);
            Assert.Equal(1, new CoinDac().Usp_Web_Set_Coin_Exchange(u_idx, 2, coins * 5, out exchanged, out total));
            return u_idx;
        }
    }
}
