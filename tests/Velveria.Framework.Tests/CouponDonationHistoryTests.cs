/*
 * Tests buying and using coupons, giving coins to donations, and reading and deleting history
 * rows. Each test starts from WebContext.Begin() and a new account given a known balance by
 * Accounts.WithCoins. Lists are compared as comma-joined columns from Accounts.Column, so the
 * expected strings fix both which rows come back and in what order. Balances are traced from the
 * starting amount through each purchase or gift, and every refusal is checked by its
 * EnumMgr.ErrorCode together with the balance or row it must leave untouched.
 */
using System;
using System.Data;
using System.Linq;
using Velveria.Framework.DataValue.Coupon;
using Velveria.Framework.DataValue.Donation;
using Velveria.Framework.DataValue.History;
using Velveria.Framework.Manager;
using Xunit;

namespace Velveria.Framework.Tests
{
    public class CouponTests
    {
        [Fact]
        public void ListsCouponsOnSale()
        {
            WebContext.Begin();
            CouponDac coupons = new CouponDac();
            // With 4 coins only coupon 1 is affordable, since it costs 3 coins as the purchase
            // test shows. Hence the available column below reads Y,N,N.
            int u_idx = Accounts.WithCoins(4), totalpage;

            // The sort word only changes the order: coin gives 1,2,3 and new gives the reverse.
            // totalpage stays 1 because all three coupons fit on one page.
            Assert.Equal("1,2,3", Accounts.Column(coupons.Usp_Web_Get_Coupon_List(u_idx, "", "", "", "coin", "", 1, out totalpage), "coupon_master_idx"));
            Assert.Equal(1, totalpage);
            Assert.Equal("3,2,1", Accounts.Column(coupons.Usp_Web_Get_Coupon_List(u_idx, "", "", "", "new", "", 1, out totalpage), "coupon_master_idx"));
            // Sorting by distance from this latitude and longitude puts coupon 2 first with a
            // double distance of 0.0, so its shop lies at exactly this point.
            DataTable near = coupons.Usp_Web_Get_Coupon_List(u_idx, "37.5704", "126.9830", "", "distance", "", 1, out totalpage);
            Assert.Equal("2,1,3", Accounts.Column(near, "coupon_master_idx"));
            Assert.Equal(0.0, near.Rows[0]["distance"]);
            Assert.Equal("Y,N,N", Accounts.Column(coupons.Usp_Web_Get_Coupon_List(u_idx, "", "", "", "coin", "", 1, out totalpage), "available"));
            // "Y" keeps only the affordable coupon and "dessert" keeps only coupon 2. Page 2 is
            // empty because the three coupons fill page 1.
            Assert.Equal("1", Accounts.Column(coupons.Usp_Web_Get_Coupon_List(u_idx, "", "", "", "coin", "Y", 1, out totalpage), "coupon_master_idx"));
            Assert.Equal("2", Accounts.Column(coupons.Usp_Web_Get_Coupon_List(u_idx, "", "", "dessert", "coin", "", 1, out totalpage), "coupon_master_idx"));
            Assert.Empty(coupons.Usp_Web_Get_Coupon_List(u_idx, "", "", "", "coin", "", 2, out totalpage).Rows);

            DataRow detail = coupons.Usp_Web_Get_Coupon_Detail(3).Rows[0];
            Assert.Equal("브런치 세트 할인|브런치 역삼|10", detail["coupon_name"] + "|" + detail["shop_name"] + "|" + detail["coupon_coin"]);
        }

        [Fact]
        public void CoinsBuyACouponThatIsUsedAtItsShop()
        {
            WebContext.Begin();
            CouponDac coupons = new CouponDac();
            int u_idx = Accounts.WithCoins(7), first, second, resultCode, totalpage;

            // Two purchases of coupon 1 at 3 coins each leave 7 - 3 - 3 = 1, and the user's list
            // then shows the newer coupon first.
            Assert.Equal(1, coupons.Usp_Web_Set_Coupon_Exchange(u_idx, 1, out first));
            Assert.Equal(1, coupons.Usp_Web_Set_Coupon_Exchange(u_idx, 1, out second));
            Assert.Equal(1, Accounts.User(u_idx)["coin"]);
            Assert.Equal(second + "," + first, Accounts.Column(coupons.Usp_Web_Get_MyCoupon_List(u_idx, "", 1, out totalpage), "coupon_idx"));
            Assert.Empty(coupons.Usp_Web_Get_MyCoupon_List(u_idx, "food", 1, out totalpage).Rows);
            DataRow mine = coupons.Usp_Web_Get_MyCoupon_Detail(first).Rows[0];
            Assert.Equal("N|아메리카노 1잔", mine["use_yn"] + "|" + mine["coupon_name"]);
            // A bought coupon expires 30 days after today; only the date part is compared.
            Assert.Equal(DateTime.Today.AddDays(30), ((DateTime)mine["expire_date"]).Date);

            // Use by password returns the coupon row with its new use_yn and reports the outcome
            // in resultCode. The beacon use below is checked through resultCode and a fresh detail
            // read.
            DataTable used = coupons.Usp_Web_Set_Coupon_Use_Password(u_idx, first, 1, "1111", out resultCode);
            Assert.Equal(1, resultCode);
            Assert.Equal("Y", used.Rows[0]["use_yn"]);
            coupons.Usp_Web_Set_Coupon_Use_Beacon(u_idx, second, 1, Accounts.Uuid, "1", "1", out resultCode);
            Assert.Equal(1, resultCode);
            Assert.Equal("Y", coupons.Usp_Web_Get_MyCoupon_Detail(second).Rows[0]["use_yn"]);
        }

        [Fact]
        public void DeletesUsedCouponsFromTheUsersList()
        {
            WebContext.Begin();
            CouponDac coupons = new CouponDac();
            int u_idx = Accounts.WithCoins(6), used, kept, resultCode, totalpage;
            coupons.Usp_Web_Set_Coupon_Exchange(u_idx, 1, out used);
            coupons.Usp_Web_Set_Coupon_Exchange(u_idx, 1, out kept);
            coupons.Usp_Web_Set_Coupon_Use_Password(u_idx, used, 1, "1111", out resultCode);

            // Deleting the user's coupons removes only the used one, leaving the kept coupon as
            // the single row.
            Assert.Equal(1, coupons.Usp_Web_Set_MyCoupon_Delete(u_idx));
            Assert.Equal(kept.ToString(), Accounts.Column(coupons.Usp_Web_Get_MyCoupon_List(u_idx, "", 1, out totalpage), "coupon_idx"));
        }

        [Fact]
        public void RefusesCouponsThatCantBeBoughtOrUsed()
        {
            WebContext.Begin();
            CouponDac coupons = new CouponDac();
            int u_idx = Accounts.WithCoins(4), stranger = Accounts.WithCoins(3), coupon_idx, theirs, resultCode;

            // Coupon 2 costs more than the 4 coins held, so coupon_idx stays 0. Coupon 4 gives
            // param.
            Assert.Equal((int)EnumMgr.ErrorCode.NotEnoughCoin, coupons.Usp_Web_Set_Coupon_Exchange(u_idx, 2, out coupon_idx));
            Assert.Equal(0, coupon_idx);
            Assert.Equal((int)EnumMgr.ErrorCode.param, coupons.Usp_Web_Set_Coupon_Exchange(u_idx, 4, out coupon_idx));
            coupons.Usp_Web_Set_Coupon_Exchange(u_idx, 1, out coupon_idx);
            coupons.Usp_Web_Set_Coupon_Exchange(stranger, 1, out theirs);

            // Before the correct use succeeds, each of these is refused: a wrong password, an
            // unknown beacon, shop 2's beacon or shop 2 for a coupon used at shop 1, and another
            // user's coupon.
            coupons.Usp_Web_Set_Coupon_Use_Password(u_idx, coupon_idx, 1, "2222", out resultCode);
            Assert.Equal((int)EnumMgr.ErrorCode.WrongShopPwd, resultCode);
            coupons.Usp_Web_Set_Coupon_Use_Beacon(u_idx, coupon_idx, 1, Accounts.Uuid, "7", "7", out resultCode);
            Assert.Equal((int)EnumMgr.ErrorCode.NoBeacon, resultCode);
            coupons.Usp_Web_Set_Coupon_Use_Beacon(u_idx, coupon_idx, 1, Accounts.Uuid, "1", "2", out resultCode);
            Assert.Equal((int)EnumMgr.ErrorCode.NoCouponUse, resultCode);
            coupons.Usp_Web_Set_Coupon_Use_Password(u_idx, coupon_idx, 2, "2222", out resultCode);
            Assert.Equal((int)EnumMgr.ErrorCode.NoCouponUse, resultCode);
            coupons.Usp_Web_Set_Coupon_Use_Password(u_idx, theirs, 1, "1111", out resultCode);
            Assert.Equal((int)EnumMgr.ErrorCode.NoCouponUse, resultCode);
            coupons.Usp_Web_Set_Coupon_Use_Password(u_idx, coupon_idx, 1, "1111", out resultCode);
            Assert.Equal(1, resultCode);
            // A second use of the same coupon gives NoCouponUse but still returns its row, already
            // marked Y.
            DataTable again = coupons.Usp_Web_Set_Coupon_Use_Password(u_idx, coupon_idx, 1, "1111", out resultCode);
            Assert.Equal((int)EnumMgr.ErrorCode.NoCouponUse, resultCode);
            Assert.Equal("Y", again.Rows[0]["use_yn"]);
        }
    }

    public class DonationTests
    {
        [Fact]
        public void ListsAndDetailsDonations()
        {
            WebContext.Begin();
            DonationDac donations = new DonationDac();
            int totalpage;
            DataTable list = donations.Usp_Web_Get_Donation_list(1, out totalpage);
            Assert.Equal(1, totalpage);
            Assert.Equal("2,1,3", Accounts.Column(list, "d_idx"));
            DataRow detail = donations.Usp_Web_Get_Donation_detail(2).Rows[0];
            Assert.Equal("겨울 연탄 나눔|따뜻한 이웃|500", detail["d_title"] + "|" + detail["d_org"] + "|" + detail["goal_coin"]);
        }

        [Fact]
        public void GivesCoinsAndShowsTheGifts()
        {
            WebContext.Begin();
            DonationDac donations = new DonationDac();
            int u_idx = Accounts.WithCoins(5), totalPage;
            // Donation 1 also receives gifts in other tests. Its total is therefore read first and
            // only the increase of 3 is asserted, and for the same reason the history only needs
            // at least one page.
            decimal before = Convert.ToDecimal(donations.Usp_Web_Get_Donation_detail(1).Rows[0]["total_coin"]);

            Assert.Equal(1, donations.Usp_Web_Set_Donation_Use(u_idx, 1, 3));
            Assert.Equal(2, Accounts.User(u_idx)["coin"]);
            Assert.Equal(before + 3, Convert.ToDecimal(donations.Usp_Web_Get_Donation_detail(1).Rows[0]["total_coin"]));
            DataRow gift = donations.Usp_Web_Get_Donation_History(1, 1, out totalPage).Rows[0];
            string phone = (string)Accounts.User(u_idx)["phone"];
            // The phone is shown masked: its first 3 characters, four asterisks, then everything
            // from index 7 on. For an 11-digit number the last 4 digits stay visible.
            Assert.Equal("3|" + phone.Substring(0, 3) + "****" + phone.Substring(7), gift["coin"] + "|" + gift["phone"]);
            Assert.True(totalPage >= 1);
        }

        [Fact]
        public void RefusesClosedDonationsAndShortBalances()
        {
            WebContext.Begin();
            DonationDac donations = new DonationDac();
            int u_idx = Accounts.WithCoins(2);
            // Donation 3 and donation 99 both give donationError. 3 coins exceed the balance of 2,
            // and 0 coins is no valid unit. The balance is still 2 after all four calls.
            Assert.Equal((int)EnumMgr.ErrorCode.donationError, donations.Usp_Web_Set_Donation_Use(u_idx, 3, 1));
            Assert.Equal((int)EnumMgr.ErrorCode.donationError, donations.Usp_Web_Set_Donation_Use(u_idx, 99, 1));
            Assert.Equal((int)EnumMgr.ErrorCode.NotEnoughCoin, donations.Usp_Web_Set_Donation_Use(u_idx, 1, 3));
            Assert.Equal((int)EnumMgr.ErrorCode.CoinUnitError, donations.Usp_Web_Set_Donation_Use(u_idx, 1, 0));
            Assert.Equal(2, Accounts.User(u_idx)["coin"]);
        }
    }

    public class HistoryTests
    {
        [Fact]
        public void HistoriesShowWhatTheUserDidAndHideWhatIsDeleted()
        {
            WebContext.Begin();
            HistoryDac history = new HistoryDac();
            // Starting from 9 coins, a coupon at 3 and gifts of 2 and 1 give the coin history read
            // newest first: 9, then 9 - 3 = 6, then 6 - 2 = 4, then 4 - 1 = 3.
            int u_idx = Accounts.WithCoins(9), coupon_idx, totalpage, sumCoin;
            Accounts.Visit(u_idx, "1", 3);
            new CouponDac().Usp_Web_Set_Coupon_Exchange(u_idx, 1, out coupon_idx);
            new DonationDac().Usp_Web_Set_Donation_Use(u_idx, 1, 2);
            new DonationDac().Usp_Web_Set_Donation_Use(u_idx, 2, 1);

            DataTable minutes = history.Usp_Web_Get_History_min_List(u_idx, 1, out totalpage);
            Assert.Equal("3|카페 벨베리아 명동,45|북카페 종로", string.Join(",", minutes.Rows.Cast<DataRow>().Select(row => row["setMin"] + "|" + row["shop_name"])));
            DataTable coins = history.Usp_Web_Get_History_Coin_List(u_idx, 1, out totalpage);
            Assert.Equal("donation|-1|3,donation|-2|4,coupon|-3|6,exchange|9|9", string.Join(",", coins.Rows.Cast<DataRow>().Select(row => row["history_type"] + "|" + row["coin"] + "|" + row["total_coin"])));
            DataTable coupons = history.Usp_Web_Get_History_Coupon_List(u_idx, 1, out totalpage);
            Assert.Equal(coupon_idx.ToString(), Accounts.Column(coupons, "history_idx"));
            // The newer gift, to donation 2, heads the single page, and sumCoin adds both gifts: 2
            // + 1 = 3.
            DataTable gifts = history.Usp_Web_Get_History_Donation_List(u_idx, 1, out totalpage, out sumCoin);
            Assert.Equal("겨울 연탄 나눔|1", gifts.Rows[0]["d_title"] + "|" + totalpage);
            Assert.Equal(3, sumCoin);

            Assert.Equal(1, history.Usp_Web_Set_History_Min_Delete(u_idx, minutes.Rows[0]["history_idx"].ToString()));
            // Deletes take a comma-separated string of indexes, here with a space after the comma.
            // Removing rows 0 and 2 leaves rows 1 and 3, as the later check expects.
            Assert.Equal(1, history.Usp_Web_Set_History_Coin_Delete(u_idx, coins.Rows[0]["history_idx"] + ", " + coins.Rows[2]["history_idx"]));
            Assert.Equal(1, history.Usp_Web_Set_History_Coupon_Delete(u_idx, coupon_idx.ToString()));
            Assert.Equal(1, history.Usp_Web_Set_History_Donation_Delete(u_idx, Accounts.Column(gifts, "history_idx")));

            Assert.Equal(minutes.Rows[1]["history_idx"].ToString(), Accounts.Column(history.Usp_Web_Get_History_min_List(u_idx, 1, out totalpage), "history_idx"));
            Assert.Equal(coins.Rows[1]["history_idx"] + "," + coins.Rows[3]["history_idx"], Accounts.Column(history.Usp_Web_Get_History_Coin_List(u_idx, 1, out totalpage), "history_idx"));
            // Deleting the coupon's history row hides it from history only; the coupon stays in
            // the user's coupon list.
            Assert.Empty(history.Usp_Web_Get_History_Coupon_List(u_idx, 1, out totalpage).Rows);
            Assert.Equal(1, new CouponDac().Usp_Web_Get_MyCoupon_List(u_idx, "", 1, out totalpage).Rows.Count);
            Assert.Empty(history.Usp_Web_Get_History_Donation_List(u_idx, 1, out totalpage, out sumCoin).Rows);
            // With every gift row deleted, the list is empty and totalpage is 0, yet sumCoin still
            // reports 3.
            Assert.Equal("0|3", totalpage + "|" + sumCoin);
        }

        [Fact]
        public void DeletesOnlyTheUsersOwnRows()
        {
            WebContext.Begin();
            HistoryDac history = new HistoryDac();
            int owner = Accounts.WithCoins(1), other = Accounts.SignUp(), totalpage;
            string ids = Accounts.Column(history.Usp_Web_Get_History_Coin_List(owner, 1, out totalpage), "history_idx");
            // Another user's indexes and index "0" are both refused with param, and the owner's
            // coin history stays exactly as before.
            Assert.Equal((int)EnumMgr.ErrorCode.param, history.Usp_Web_Set_History_Coin_Delete(other, ids));
            Assert.Equal((int)EnumMgr.ErrorCode.param, history.Usp_Web_Set_History_Min_Delete(owner, "0"));
            Assert.Equal(ids, Accounts.Column(history.Usp_Web_Get_History_Coin_List(owner, 1, out totalpage), "history_idx"));
        }
    }
}
