using System;
using System.Data;
using Velveria.Framework.DataValue.App;
using Velveria.Framework.DataValue.AppSetting;
using Velveria.Framework.DataValue.Coin;
using Velveria.Framework.Manager;
using Xunit;

namespace Velveria.Framework.Tests
{
    public class CheckInAndCoinTests
    {
        /// <summary>
        /// Comes from Accounts, so these calls and the Accounts helpers pass the same beacon UUID.
        /// </summary>
        private const string Uuid = Accounts.Uuid;

        [Fact]
        public void MinutesEarnedByCheckInBecomeCoinsThatAreSpent()
        {
            WebContext.Begin();
            AppDac app = new AppDac();
            CoinDac coins = new CoinDac();
            int u_idx = Accounts.SignUp();
            int shop_idx, setMin, totalCheckMin, userMin, exchangeableMin, rate;
            string nowDate, key, shop_name, exchange_yn, popup, error;

            // Return code 1 means success throughout these tests. The check-in at beacon "1","1"
            // answers with shop 1 and a 32-character key, and the later update and check-out must
            // pass that key back to name this visit.
            Assert.Equal(1, app.Usp_Web_Set_Check_Insert(u_idx, Uuid, "1", "1", "127.0.0.1", "37.56", "126.98", "Y", out shop_idx, out nowDate, out key, out shop_name));
            Assert.Equal("1|카페 벨베리아 명동|32", shop_idx + "|" + shop_name + "|" + key.Length);
            // nowDate comes back as text and only has to lie within a minute of this machine's
            // clock, so the database clock and the test host must agree that closely.
            Assert.True(Math.Abs((DateTime.Parse(nowDate) - DateTime.Now).TotalMinutes) < 1);
            Assert.Equal(1, Accounts.User(u_idx)["cafe_idx"]);

            // After PassMinutes(key, 25) the update expects 25 in every minute field, a rate of
            // 10, popup Y and an empty error, which is the trailing "|" of the joined string.
            Accounts.PassMinutes(key, 25);
            Assert.Equal(1, app.Usp_Web_Set_Check_Update(u_idx, Uuid, "1", "1", "127.0.0.1", key, "37.56", "126.98", "Y", out exchange_yn, out shop_idx,
                out shop_name, out setMin, out totalCheckMin, out userMin, out nowDate, out exchangeableMin, out rate, out popup, out error));
            Assert.Equal("25|25|25|25|10|Y|Y|", string.Join("|", setMin, totalCheckMin, userMin, exchangeableMin, rate, popup, exchange_yn, error));

            Accounts.PassMinutes(key, 5);
            Assert.Equal(1, app.Usp_Web_Set_Check_Out(u_idx, Uuid, "1", "1", "127.0.0.1", key, "37.56", "126.98", "Y", out exchange_yn, out shop_idx,
                out shop_name, out setMin, out totalCheckMin, out userMin, out nowDate, out exchangeableMin, out popup));
            // Check-out 5 minutes later reports 5 for this stretch and 25 + 5 = 30 in the totals,
            // with popup now N. cafe_idx then goes back to 0.
            Assert.Equal("5|30|30|30|N|Y", string.Join("|", setMin, totalCheckMin, userMin, exchangeableMin, popup, exchange_yn));
            Assert.Equal(0, Accounts.User(u_idx)["cafe_idx"]);

            int exchangeCoin, totalCoin, shopIdx;
            // 30 minutes at the rate of 10 seen above make 30 / 10 = 3 coins, and since the
            // account held no coins before, the total is 3 as well.
            Assert.Equal(1, coins.Usp_Web_Set_Coin_Exchange(u_idx, 1, 30, out exchangeCoin, out totalCoin));
            Assert.Equal("3|3", exchangeCoin + "|" + totalCoin);
            // Paying 2 coins by shop password leaves 3 - 2 = 1, and paying 1 coin by beacon
            // "1","2" at shop 2 leaves 0. The user row then shows no minutes and no coins.
            Assert.Equal(1, coins.Usp_Web_Set_Coin_Use_password(u_idx, 1, "1111", 2, out totalCoin, out shop_name, out shopIdx));
            Assert.Equal("1|카페 벨베리아 명동|1", totalCoin + "|" + shop_name + "|" + shopIdx);
            Assert.Equal(1, coins.Usp_Web_Set_Coin_Use_Beacon(u_idx, Uuid, "1", "2", 1, out totalCoin, out shop_name, out shopIdx));
            Assert.Equal("0|북카페 종로|2", totalCoin + "|" + shop_name + "|" + shopIdx);
            DataRow user = Accounts.User(u_idx);
            Assert.Equal("0|0", user["min"] + "|" + user["coin"]);
        }

        [Fact]
        public void SettingsAreStored()
        {
            WebContext.Begin();
            int u_idx = Accounts.SignUp();
            Assert.Equal(1, new AppDac().Usp_Web_Set_User_Config_Update(u_idx, "N", "N", "Y", "N"));
            DataRow user = Accounts.User(u_idx);
            Assert.Equal("N|N|Y|N", string.Join("|", user["isNotice"], user["isPush"], user["isAutoExchangeCoin"], user["isAutoCheckin"]));
            Assert.Equal(1, new AppSettingDac().Usp_Web_Set_CoinAutoExchange_Update(u_idx, "N"));
            Assert.Equal("N", Accounts.User(u_idx)["isAutoExchangeCoin"]);
            // u_idx 0 belongs to no account, so the update gives nonUser instead of 1.
            Assert.Equal((int)EnumMgr.ErrorCode.nonUser, new AppSettingDac().Usp_Web_Set_CoinAutoExchange_Update(0, "N"));
        }

        [Fact]
        public void ChecksTheAppVersionOfAnOsType()
        {
            WebContext.Begin();
            DataTable version = new AppDac().Usp_Web_Get_AppVersionCheck("ios");
            Assert.Equal("2.1.0|current|2.1|ios", string.Join("|", version.Rows[0]["version"], version.Rows[0]["version_status"], version.Rows[0]["version_display"], version.Rows[0]["os_type"]));
            Assert.Equal(new DateTime(2014, 10, 15), version.Rows[0]["version_update_date"]);
            Assert.Empty(new AppDac().Usp_Web_Get_AppVersionCheck("windows").Rows);
        }

        [Fact]
        public void CoinListsAndHistoriesFollowTheVisits()
        {
            WebContext.Begin();
            CoinDac coins = new CoinDac();
            int u_idx = Accounts.SignUp(), totalpage, exchangeCoin, totalCoin;
            // 25 minutes at shop 1 are worth 25 / 10 = 2 whole coins, so shop 1 is exchangeable.
            // Shop 2's 3 minutes make no coin, so it is listed only among the shops that can't be
            // exchanged yet.
            Accounts.Visit(u_idx, "1", 25);
            Accounts.Visit(u_idx, "2", 3);

            DataTable exchangeable = coins.usp_Web_Get_ExchangeableCoin_List(u_idx, 1, out totalpage);
            Assert.Equal("1|25|2|1", exchangeable.Rows[0]["shop_idx"] + "|" + exchangeable.Rows[0]["min"] + "|" + exchangeable.Rows[0]["coin"] + "|" + totalpage);
            DataTable waiting = coins.usp_Web_Get_NonExchangeableCoin_List(u_idx, 1, out totalpage);
            Assert.Equal("2|3|2", waiting.Rows[0]["shop_idx"] + "|" + waiting.Rows[0]["min"] + "|" + waiting.Rows[0]["need_min"]);

            // Exchanging 20 of shop 1's 25 minutes leaves 5, less than one coin. Nothing is
            // exchangeable any more, totalpage drops to 0, and both shops now sit in the
            // non-exchangeable list.
            coins.Usp_Web_Set_Coin_Exchange(u_idx, 1, 20, out exchangeCoin, out totalCoin);
            Assert.Empty(coins.usp_Web_Get_ExchangeableCoin_List(u_idx, 1, out totalpage).Rows);
            Assert.Equal(0, totalpage);
            Assert.Equal(2, coins.usp_Web_Get_NonExchangeableCoin_List(u_idx, 1, out totalpage).Rows.Count);

            DataTable exchanges = coins.usp_Web_Get_ExchangeableCoin_History(u_idx, 1, 1, out totalpage);
            Assert.Equal("exchange|20|2|2", string.Join("|", exchanges.Rows[0]["history_type"], exchanges.Rows[0]["min"], exchanges.Rows[0]["coin"], exchanges.Rows[0]["total_coin"]));
            DataTable minutes = coins.usp_Web_Get_NonExchangeableCoin_History(u_idx, 2, 1, out totalpage);
            Assert.Equal(3, minutes.Rows[0]["setMin"]);
            Assert.Equal(1, totalpage);
        }

        [Fact]
        public void RefusesUnknownBeaconsClosedShopsAndShortBalances()
        {
            WebContext.Begin();
            AppDac app = new AppDac();
            CoinDac coins = new CoinDac();
            int u_idx = Accounts.SignUp();
            int shop_idx, setMin, totalCheckMin, userMin, exchangeableMin, rate, exchangeCoin, totalCoin, shopIdx;
            string nowDate, key, shop_name, exchange_yn, popup, error;

            // Beacon "7","7" is unknown and leaves shop_idx at 0, beacon "9","9" is refused for
            // its shop's status, and u_idx 0 has no account.
            Assert.Equal((int)EnumMgr.ErrorCode.NoBeacon, app.Usp_Web_Set_Check_Insert(u_idx, Uuid, "7", "7", "", "", "", "N", out shop_idx, out nowDate, out key, out shop_name));
            Assert.Equal(0, shop_idx);
            Assert.Equal((int)EnumMgr.ErrorCode.ShopStatusError, app.Usp_Web_Set_Check_Insert(u_idx, Uuid, "9", "9", "", "", "", "N", out shop_idx, out nowDate, out key, out shop_name));
            Assert.Equal((int)EnumMgr.ErrorCode.nonUser, app.Usp_Web_Set_Check_Insert(0, Uuid, "1", "1", "", "", "", "N", out shop_idx, out nowDate, out key, out shop_name));
            key = Accounts.CheckIn(u_idx, "1", "1");
            Assert.Equal((int)EnumMgr.ErrorCode.NoBeacon, app.Usp_Web_Set_Check_Update(u_idx, Uuid, "7", "7", "", key, "", "", "N", out exchange_yn, out shop_idx,
                out shop_name, out setMin, out totalCheckMin, out userMin, out nowDate, out exchangeableMin, out rate, out popup, out error));
            // A key that no check-in returned gives param, so check-out has to get the key of this
            // very visit.
            Assert.Equal((int)EnumMgr.ErrorCode.param, app.Usp_Web_Set_Check_Out(u_idx, Uuid, "1", "1", "", "other-key", "", "", "N", out exchange_yn, out shop_idx,
                out shop_name, out setMin, out totalCheckMin, out userMin, out nowDate, out exchangeableMin, out popup));

            // After 10 minutes and a check-out, 15 is not a whole number of 10-minute coins. 20
            // exceeds the 10 minutes held and sets both out values to 0. Exactly 10 makes 1 coin.
            Accounts.PassMinutes(key, 10);
            Accounts.CheckOut(u_idx, "1", "1", key);
            Assert.Equal((int)EnumMgr.ErrorCode.CoinUnitError, coins.Usp_Web_Set_Coin_Exchange(u_idx, 1, 15, out exchangeCoin, out totalCoin));
            Assert.Equal((int)EnumMgr.ErrorCode.NotEnoughMin, coins.Usp_Web_Set_Coin_Exchange(u_idx, 1, 20, out exchangeCoin, out totalCoin));
            Assert.Equal("0|0", exchangeCoin + "|" + totalCoin);
            Assert.Equal(1, coins.Usp_Web_Set_Coin_Exchange(u_idx, 1, 10, out exchangeCoin, out totalCoin));

            // With 1 coin: a wrong password gives shopIdx 0, shop 5 is refused for its status, 2
            // coins exceed the balance, 0 coins is no unit, and an unknown beacon is refused. The
            // last check shows that none of these spent the coin.
            Assert.Equal((int)EnumMgr.ErrorCode.WrongShopPwd, coins.Usp_Web_Set_Coin_Use_password(u_idx, 1, "2222", 1, out totalCoin, out shop_name, out shopIdx));
            Assert.Equal("1|0", totalCoin + "|" + shopIdx);
            Assert.Equal((int)EnumMgr.ErrorCode.ShopStatusError, coins.Usp_Web_Set_Coin_Use_password(u_idx, 5, "5555", 1, out totalCoin, out shop_name, out shopIdx));
            Assert.Equal((int)EnumMgr.ErrorCode.NotEnoughCoin, coins.Usp_Web_Set_Coin_Use_password(u_idx, 1, "1111", 2, out totalCoin, out shop_name, out shopIdx));
            Assert.Equal((int)EnumMgr.ErrorCode.CoinUnitError, coins.Usp_Web_Set_Coin_Use_password(u_idx, 1, "1111", 0, out totalCoin, out shop_name, out shopIdx));
            Assert.Equal((int)EnumMgr.ErrorCode.NoBeacon, coins.Usp_Web_Set_Coin_Use_Beacon(u_idx, Uuid, "7", "7", 1, out totalCoin, out shop_name, out shopIdx));
            Assert.Equal(1, Accounts.User(u_idx)["coin"]);
        }
    }
}
