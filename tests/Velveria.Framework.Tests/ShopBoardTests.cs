/*
 * Drives ShopDac and BoardDac against a database holding five seeded shops, seeded board posts and
 * four FAQs, checking which rows come back and in what order for each filter, sort and page. Each
 * test first calls WebContext.Begin, then usually signs up new users through Accounts so
 * bookmarks, reviews and reports from one test never meet those of another. Review tests call
 * Accounts.Visit before writing, because insertion is refused for a user who lacks that step, as
 * the refusal test shows. Results are compared through Accounts.Column, which the expected strings
 * show to be the column's values joined by commas in row order.
 */
using System.Data;
using Velveria.Framework.DataValue.Board;
using Velveria.Framework.DataValue.Shop;
using Velveria.Framework.Manager;
using Xunit;

namespace Velveria.Framework.Tests
{
    public class ShopTests
    {
        /// <summary>
        /// Always asks for page 1 and asserts totalpage is 1 whenever rows come back and 0
        /// otherwise, so every filter used here fits on one page.
        /// </summary>
        private static string Shops(int u_idx, string lat, string lon, string searchLat, string searchLon, string category, string text, string sort, string type)
        {
            int totalpage;
            DataTable shops = new ShopDac().Usp_Web_Get_Shopinfo_list(lat, lon, searchLat, searchLon, u_idx, 1, category, text, sort, type, out totalpage);
            Assert.Equal(shops.Rows.Count > 0 ? 1 : 0, totalpage);
            return Accounts.Column(shops, "shop_idx");
        }

        [Fact]
        public void ListsShopsByFilterAndSort()
        {
            WebContext.Begin();
            int u_idx = Accounts.SignUp();
            // With no arguments shops come highest index first; "name" sorts by name, "cafe" and
            // "general" filter by category and type, and the text search matches a single shop.
            Assert.Equal("5,4,3,2,1", Shops(u_idx, "", "", "", "", "", "", "", ""));
            Assert.Equal("2,3,1,4,5", Shops(u_idx, "", "", "", "", "", "", "name", ""));
            Assert.Equal("5,2,1", Shops(u_idx, "", "", "", "", "cafe", "", "", ""));
            Assert.Equal("5,4", Shops(u_idx, "", "", "", "", "", "", "", "general"));
            Assert.Equal("2", Shops(u_idx, "", "", "", "", "", "종로", "", ""));
            // With only the user's coordinates, "distance" orders by distance from that point;
            // adding search coordinates changes the order, so the search point becomes the origin.
            Assert.Equal("3,1,5,2,4", Shops(u_idx, "37.5006", "127.0364", "", "", "", "", "distance", ""));
            Assert.Equal("4,3,1,5,2", Shops(u_idx, "37.5006", "127.0364", "35.1631", "129.1635", "", "", "distance", ""));

            int totalpage;
            DataTable near = new ShopDac().Usp_Web_Get_Shopinfo_list("37.5006", "127.0364", "35.1631", "129.1635", u_idx, 1, "", "", "distance", "", out totalpage);
            // The second row, shop 3, reads exactly 0.0, a double measured from the search
            // coordinates.
            Assert.Equal(0.0, near.Rows[1]["distance"]);
            // Page 2 is empty because all five shops fit on page 1.
            Assert.Empty(new ShopDac().Usp_Web_Get_Shopinfo_list("", "", "", "", u_idx, 2, "", "", "", "", out totalpage).Rows);
        }

        [Fact]
        public void ShowsAShopWithItsCouponsAndReviews()
        {
            WebContext.Begin();
            ShopDac shops = new ShopDac();
            int u_idx = Accounts.SignUp();
            // The count is read before the new review so the later check can expect exactly one
            // more; it comes back as a long, not an int.
            long reviews = (long)shops.Usp_Web_Get_Shopinfo_View(u_idx, "", "", 1).Rows[0]["review_cnt"];
            Accounts.Visit(u_idx, "1", 4);
            shops.Usp_Web_Set_ShopReview_Insert(1, u_idx, "조용해요", 4, "");
            shops.Usp_Web_Set_ShopBookmark_Insert(u_idx, 1);

            // The detail call returns three tables: the shop itself, its coupons and its reviews.
            DataSet detail = shops.Usp_Web_Get_Shopinfo_Detail(u_idx, "37.5636", "126.9826", 1);
            Assert.Equal(3, detail.Tables.Count);
            DataRow shop = detail.Tables[0].Rows[0];
            // Passing the shop's own coordinates gives distance 0, the bookmark just made shows as
            // "Y", and user_min carries the 4 given to Accounts.Visit.
            Assert.Equal("카페 벨베리아 명동|Y|4|0", string.Join("|", shop["shop_name"], shop["bookmark_yn"], shop["user_min"], shop["distance"]));
            Assert.Equal("1", Accounts.Column(detail.Tables[1], "coupon_master_idx"));
            Assert.Equal("조용해요", detail.Tables[2].Rows[0]["review_contents"]);
            // An empty latitude and a null longitude still yield a distance, one greater than
            // 10000.
            Assert.True((double)shops.Usp_Web_Get_Shopinfo_Detail(u_idx, "", null, 1).Tables[0].Rows[0]["distance"] > 10000);

            DataRow view = shops.Usp_Web_Get_Shopinfo_View(u_idx, "37.5636", "126.9826", 1).Rows[0];
            Assert.Equal("1|Y", view["shop_idx"] + "|" + view["bookmark_yn"]);
            Assert.Equal(reviews + 1, view["review_cnt"]);
            Assert.Equal("2,1", Accounts.Column(shops.Usp_Web_Get_ShopInfo_SameCategory_List("37.5704", "126.9830", u_idx, "cafe"), "shop_idx"));
        }

        [Fact]
        public void BookmarksShops()
        {
            WebContext.Begin();
            ShopDac shops = new ShopDac();
            int u_idx = Accounts.SignUp(), totalpage;
            Assert.Equal(1, shops.Usp_Web_Set_ShopBookmark_Insert(u_idx, 1));
            Assert.Equal(1, shops.Usp_Web_Set_ShopBookmark_Insert(u_idx, 3));
            // Bookmarking the same shop again still returns 1 and leaves a single entry, as the
            // list below shows.
            Assert.Equal(1, shops.Usp_Web_Set_ShopBookmark_Insert(u_idx, 3));
            Assert.Equal("1,3", Accounts.Column(shops.Usp_Web_Get_ShopBookmark_List("", "", u_idx, 1, "distance", "", out totalpage), "shop_idx"));
            // Without coordinates the "distance" sort keeps index order; with them shop 3 comes
            // first.
            Assert.Equal("3,1", Accounts.Column(shops.Usp_Web_Get_ShopBookmark_List("37.5006", "127.0364", u_idx, 1, "distance", "", out totalpage), "shop_idx"));
            Assert.Equal("3", Accounts.Column(shops.Usp_Web_Get_ShopBookmark_List("", "", u_idx, 1, "", "브런치", out totalpage), "shop_idx"));
            Assert.Equal(1, totalpage);

            // Deletion takes a comma-separated list of shop indexes, spaces allowed, and returns 1
            // once for the whole list.
            Assert.Equal(1, shops.Usp_Web_Set_ShopBookmark_Delete(u_idx, "1, 3"));
            Assert.Empty(shops.Usp_Web_Get_ShopBookmark_List("", "", u_idx, 1, "", "", out totalpage).Rows);
            Assert.Equal(0, totalpage);
        }

        [Fact]
        public void ReviewsAreWrittenReportedAndDeleted()
        {
            WebContext.Begin();
            ShopDac shops = new ShopDac();
            int writer = Accounts.SignUp(), other = Accounts.SignUp(), reporter = Accounts.SignUp();
            Accounts.Visit(writer, "3", 1);
            Accounts.Visit(other, "3", 1);
            int totalPage, avg, tcnt, reportCnt;

            Assert.Equal(1, shops.Usp_Web_Get_ShopReview_Check(writer, 3));
            Assert.Equal(1, shops.Usp_Web_Set_ShopReview_Insert(3, writer, "맛있어요", 4, "/review/1.png"));
            Assert.Equal(1, shops.Usp_Web_Set_ShopReview_Insert(3, other, "최고", 5, ""));
            DataTable reviews = shops.Usp_Web_Get_ShopReview_List(3, 1, out totalPage, out avg, out tcnt);
            // The average is an int: ratings 4 and 5 give 4.5, reported as 5.
            Assert.Equal("1|5|2", totalPage + "|" + avg + "|" + tcnt);
            // Reviews come newest first, so Rows[1] is the writer's review.
            Assert.Equal("최고,맛있어요", Accounts.Column(reviews, "review_contents"));
            int review_idx = (int)reviews.Rows[1]["review_idx"];

            Assert.Equal(1, shops.Usp_Web_Set_ShopReviewReport_Insert(review_idx, reporter, "spam", "광고", out reportCnt));
            Assert.Equal(1, shops.Usp_Web_Set_ShopReviewReport_Insert(review_idx, other, "etc", "", out reportCnt));
            // Each report from a different user raises the count, here to 2.
            Assert.Equal(2, reportCnt);

            Assert.Equal(1, shops.Usp_Web_Set_ShopReview_Delete(3, writer, review_idx));
            shops.Usp_Web_Get_ShopReview_List(3, 1, out totalPage, out avg, out tcnt);
            // After the delete only the rating 5 review is left, so average 5 and total 1, and the
            // writer is allowed to write again.
            Assert.Equal("5|1", avg + "|" + tcnt);
            Assert.Equal(1, shops.Usp_Web_Get_ShopReview_Check(writer, 3));
            Assert.Equal(1, shops.Usp_Web_Set_ShopReview_Delete(3, other, (int)reviews.Rows[0]["review_idx"]));
        }

        [Fact]
        public void RefusesReviewsAndBookmarksOutsideTheRules()
        {
            WebContext.Begin();
            ShopDac shops = new ShopDac();
            int writer = Accounts.SignUp(), stranger = Accounts.SignUp(), reportCnt, totalPage, avg, tcnt;
            Accounts.Visit(writer, "2", 1);

            // The stranger is refused at the check and at insertion alike.
            Assert.Equal((int)EnumMgr.ErrorCode.UnableWriteReview, shops.Usp_Web_Get_ShopReview_Check(stranger, 2));
            Assert.Equal((int)EnumMgr.ErrorCode.UnableWriteReview, shops.Usp_Web_Set_ShopReview_Insert(2, stranger, "x", 3, ""));
            // A rating of 6 is refused as a parameter error, while 3 goes through.
            Assert.Equal((int)EnumMgr.ErrorCode.param, shops.Usp_Web_Set_ShopReview_Insert(2, writer, "x", 6, ""));
            Assert.Equal(1, shops.Usp_Web_Set_ShopReview_Insert(2, writer, "좋아요", 3, ""));
            // A second review from the same writer on the same shop is refused.
            Assert.Equal((int)EnumMgr.ErrorCode.UnableWriteReview, shops.Usp_Web_Set_ShopReview_Insert(2, writer, "또", 3, ""));

            int review_idx = (int)shops.Usp_Web_Get_ShopReview_List(2, 1, out totalPage, out avg, out tcnt).Rows[0]["review_idx"];
            shops.Usp_Web_Set_ShopReviewReport_Insert(review_idx, stranger, "spam", "", out reportCnt);
            // The same user reporting the same review twice is refused, and the count stays at 1.
            Assert.Equal((int)EnumMgr.ErrorCode.ReportCnt, shops.Usp_Web_Set_ShopReviewReport_Insert(review_idx, stranger, "spam", "", out reportCnt));
            Assert.Equal(1, reportCnt);
            // Only the author may delete a review.
            Assert.Equal((int)EnumMgr.ErrorCode.ReviewDeleteError, shops.Usp_Web_Set_ShopReview_Delete(2, stranger, review_idx));
            Assert.Equal((int)EnumMgr.ErrorCode.param, shops.Usp_Web_Set_ShopReviewReport_Insert(0, stranger, "spam", "", out reportCnt));

            // An unknown shop (99), user 0, and deleting a bookmark the user never made are each
            // refused with their own code.
            Assert.Equal((int)EnumMgr.ErrorCode.param, shops.Usp_Web_Set_ShopBookmark_Insert(writer, 99));
            Assert.Equal((int)EnumMgr.ErrorCode.nonUser, shops.Usp_Web_Set_ShopBookmark_Insert(0, 1));
            Assert.Equal((int)EnumMgr.ErrorCode.param, shops.Usp_Web_Set_ShopBookmark_Delete(writer, "1"));
        }
    }

    public class BoardTests
    {
        [Fact]
        public void ListsBoardPostsBySearchAndPage()
        {
            WebContext.Begin();
            BoardDac boards = new BoardDac();
            int totalpage;
            DataTable first = boards.usp_Web_Get_Board_List(1, 1, "", out totalpage);
            // Board type 1 holds eleven posts: page 1 returns 10 with totalpage 2 and page 2 a
            // single row.
            Assert.Equal("10|2|연말 이벤트", first.Rows.Count + "|" + totalpage + "|" + first.Rows[0]["title"]);
            Assert.Equal("서비스 오픈 안내", Accounts.Column(boards.usp_Web_Get_Board_List(1, 2, "", out totalpage), "title"));
            // The search term narrows type 1 to 6 posts on one page, and a null term on type 2 is
            // accepted and returns one post.
            Assert.Equal(6, boards.usp_Web_Get_Board_List(1, 1, "점검", out totalpage).Rows.Count);
            Assert.Equal(1, totalpage);
            Assert.Equal("이벤트 당첨자 발표", Accounts.Column(boards.usp_Web_Get_Board_List(2, 1, null, out totalpage), "title"));
        }

        [Fact]
        public void ListsFaqsByCategoryAndSearch()
        {
            WebContext.Begin();
            BoardDac boards = new BoardDac();
            int totalpage;
            // With no category all four FAQs come back in index order; category and search term
            // must both match, so "coin" with "비밀번호" finds nothing and totalpage drops to 0.
            Assert.Equal("1,2,3,4", Accounts.Column(boards.usp_Web_Get_FAQ_List("", 1, "", out totalpage), "faq_idx"));
            Assert.Equal("1,2", Accounts.Column(boards.usp_Web_Get_FAQ_List("coin", 1, "", out totalpage), "faq_idx"));
            Assert.Equal("3", Accounts.Column(boards.usp_Web_Get_FAQ_List("account", 1, "비밀번호", out totalpage), "faq_idx"));
            Assert.Empty(boards.usp_Web_Get_FAQ_List("coin", 1, "비밀번호", out totalpage).Rows);
            Assert.Equal(0, totalpage);
        }
    }
}
