/*
 * Wraps the shop stored procedures for listing, detail and view lookups, bookmarks, reviews,
 * review checks and review reports, one method per procedure on a shared pattern. Each call opens
 * its own SqlDbAgent on the Account connection string stored at construction, binds inputs and Int
 * output parameters, runs the procedure through the inherited ExecuteDataTable or ExecuteDataset,
 * and reads the outputs afterwards. Query methods return a DataTable or DataSet, or null on
 * failure with their out values reset; command methods return the procedure's @resultCode, or the
 * frameworkExeption code on failure. Exceptions from the procedure calls are logged through LogDac
 * rather than rethrown.
 */
using System;
using System.Data;

using System.Diagnostics;
using Velveria.Framework.Manager;
using Velveria.Framework.Database;

namespace Velveria.Framework.DataValue.Shop
{
    /// <summary>
    /// Inherits ExecuteDataTable and ExecuteDataset from DBAgentBase, which every method uses to
    /// run its procedure on the agent it built.
    /// </summary>
    public class ShopDac : DBAgentBase
    {

        #region 멤버
        /// <summary>
        /// Connection string read once in the constructor; each method copies it onto a new agent,
        /// so all calls on one instance go to the same database.
        /// </summary>
        private string DBCon = string.Empty;
        #endregion

        #region Constructor
        public ShopDac()
        {
            // Reads the same Account entry as the board data class, so shop and board queries use
            // one connection setting.
            this.DBCon = SettingMgr.GetDBConn(EnumMgr.DB.Account);
        }
        #endregion

        /// <summary>
        /// 가맹점 목록 불러오기
        /// </summary>
        /// <param name="latitude"></param>
        /// <param name="longitude"></param>
        /// <param name="u_idx"></param>
        /// <param name="page"></param>
        /// <param name="shop_category"></param>
        /// <param name="searchText"></param>
        /// <param name="totalpage"></param>
        /// <returns></returns>
        public DataTable Usp_Web_Get_Shopinfo_list(string latitude, string longitude, string search_latitude, string search_longitude, int u_idx, int page, string shop_category, string searchText, string sort, string shop_type, out int totalpage)
        {
            // Passes both coordinate pairs as strings without the empty-value substitution done by
            // the detail and view lookups, so they are bound exactly as given; the page count
            // comes back through @totalpage.
            try
            {

                using (SqlDbAgent DB = new SqlDbAgent())
                {
                    DB.ConnectionString = this.DBCon;
                    DB.CommandType = CommandType.StoredProcedure;
                    DB.CommandText = "Usp_Web_Get_Shopinfo_list";
                    // The connection is opened before the parameters are bound; the parameters
                    // take effect only when ExecuteDataTable runs the command.
                    DB.ConnectionOpen();

                    // Parameter
                    DB.Parameters.AddWithValue("@latitude", latitude);
                    DB.Parameters.AddWithValue("@longitude", longitude);
                    DB.Parameters.AddWithValue("@search_latitude", search_latitude);
                    DB.Parameters.AddWithValue("@search_longitude", search_longitude);

                    // Stored-procedure parameters are matched by name, so the order in which they
                    // are added here does not matter to the procedure.
                    DB.Parameters.AddWithValue("@u_idx", u_idx);
                    DB.Parameters.AddWithValue("@page", page);
                    DB.Parameters.AddWithValue("@shop_category", shop_category);
                    DB.Parameters.AddWithValue("@searchText", searchText);

                    DB.Parameters.AddWithValue("@sort", sort);
                    DB.Parameters.AddWithValue("@shop_type", shop_type);
                    // Output only: the procedure writes the page count here, and it is read back
                    // once ExecuteDataTable returns.
                    DB.Parameters.Add("@totalpage", SqlDbType.Int, 4).Direction = ParameterDirection.Output;

                    // Procedure
                    DataTable dtResult = ExecuteDataTable(DB);

                    totalpage = Convert.ToInt32(DB.Parameters["@totalpage"].Value);

                    // Result
                    DB.ConnectionClose();
                    // ConnectionClose runs only on the success path; when an exception is thrown
                    // the using block still disposes the agent.
                    return dtResult;
                }
            }
            catch (Exception ex)
            {
                Velveria.Framework.DataValue.Log.LogDac objdac = new Log.LogDac();
                // The log entry is built from the caller's method name and declaring type (stack
                // frame 1), the exception message and this method's name; if this logging call
                // itself throws, that exception is not caught here and reaches the caller.
                objdac.Usp_Web_Log_insert((int)EnumMgr.ErrorCode.frameworkExeption, new StackFrame(1, true).GetMethod().Name + "|" + new StackTrace().GetFrame(1).GetMethod().ReflectedType.Name, ex.Message, "Framework", "Exception", System.Reflection.MethodBase.GetCurrentMethod().Name, "", "", "");
                // Zeroing totalpage keeps the out contract on failure; callers receive null plus 0
                // and should test the table first.
                totalpage = 0;
                return null;
            }
        }

        /// <summary>
        /// 가맹점 상세보기
        /// </summary>
        /// <param name="u_idx"></param>
        /// <param name="latitude"></param>
        /// <param name="longitude"></param>
        /// <param name="shop_idx"></param>
        /// <returns></returns>
        public DataSet Usp_Web_Get_Shopinfo_Detail(int u_idx, string latitude, string longitude, int shop_idx)
        {
            // Takes the same arguments as Usp_Web_Get_Shopinfo_View but runs a different procedure
            // and returns all of its result sets in a DataSet; missing coordinates are replaced
            // before binding.
            try
            {
                // Example: a latitude of null or "" becomes "0", while "37.5" passes through
                // unchanged; longitude is handled the same way below.
                if (string.IsNullOrEmpty(latitude))
                    latitude = "0";

                if (string.IsNullOrEmpty(longitude))
                    longitude = "0";


                // A new agent per call, so parameters bound for one call never carry over into
                // another.
                using (SqlDbAgent DB = new SqlDbAgent())
                {
                    DB.ConnectionString = this.DBCon;
                    DB.CommandType = CommandType.StoredProcedure;
                    DB.CommandText = "Usp_Web_Get_Shopinfo_Detail";
                    DB.ConnectionOpen();

                    // Parameter
                    DB.Parameters.AddWithValue("@u_idx", u_idx);
                    // This procedure names its coordinate parameters @User_latitude and
                    // @User_longitude, while the view procedure uses @latitude and @longitude;
                    // each name must match its procedure exactly.
                    DB.Parameters.AddWithValue("@User_latitude", latitude);
                    DB.Parameters.AddWithValue("@User_longitude", longitude);
                    DB.Parameters.AddWithValue("@shop_idx", shop_idx);


                    // Procedure
                    DataSet ds = ExecuteDataset(DB);

                    // Result
                    DB.ConnectionClose();
                    return ds;
                }
            }
            catch (Exception ex)
            {
                Velveria.Framework.DataValue.Log.LogDac objdac = new Log.LogDac();
                objdac.Usp_Web_Log_insert((int)EnumMgr.ErrorCode.frameworkExeption, new StackFrame(1, true).GetMethod().Name + "|" + new StackTrace().GetFrame(1).GetMethod().ReflectedType.Name, ex.Message, "Framework", "Exception", System.Reflection.MethodBase.GetCurrentMethod().Name, "", "", "");
                // There are no out parameters here, so failure is signalled only by the null
                // DataSet.
                return null;
            }
        }


        /// <summary>
        /// 가맹점 상세보기
        /// </summary>
        /// <param name="u_idx"></param>
        /// <param name="latitude"></param>
        /// <param name="longitude"></param>
        /// <param name="shop_idx"></param>
        /// <returns></returns>
        public DataTable Usp_Web_Get_Shopinfo_View(int u_idx, string latitude, string longitude, int shop_idx)
        {
            // Same coordinate defaulting as the detail method, but the result is a single
            // DataTable from ExecuteDataTable.
            try
            {
                if (string.IsNullOrEmpty(latitude))
                    latitude = "0";

                if (string.IsNullOrEmpty(longitude))
                    longitude = "0";


                using (SqlDbAgent DB = new SqlDbAgent())
                {
                    DB.ConnectionString = this.DBCon;
                    DB.CommandType = CommandType.StoredProcedure;
                    DB.CommandText = "Usp_Web_Get_Shopinfo_View";
                    DB.ConnectionOpen();

                    // Parameter
                    DB.Parameters.AddWithValue("@u_idx", u_idx);
                    DB.Parameters.AddWithValue("@latitude", latitude);
                    DB.Parameters.AddWithValue("@longitude", longitude);
                    DB.Parameters.AddWithValue("@shop_idx", shop_idx);


                    // Procedure
                    DataTable dt = ExecuteDataTable(DB);

                    // Result
                    DB.ConnectionClose();
                    return dt;
                }
            }
            catch (Exception ex)
            {
                Velveria.Framework.DataValue.Log.LogDac objdac = new Log.LogDac();
                objdac.Usp_Web_Log_insert((int)EnumMgr.ErrorCode.frameworkExeption, new StackFrame(1, true).GetMethod().Name + "|" + new StackTrace().GetFrame(1).GetMethod().ReflectedType.Name, ex.Message, "Framework", "Exception", System.Reflection.MethodBase.GetCurrentMethod().Name, "", "", "");
                return null;
            }
        }

        /// <summary>
        /// 가맹점 즐겨찾기 목록
        /// </summary>
        /// <param name="latitude"></param>
        /// <param name="longitude"></param>
        /// <param name="u_idx"></param>
        /// <param name="page"></param>
        /// <param name="totalpage"></param>
        /// <returns></returns>
        public DataTable Usp_Web_Get_ShopBookmark_List(string latitude, string longitude, int u_idx, int page, string sort, string searchText, out int totalpage)
        {
            // Paged bookmark list; unlike the shop list it takes no category or type filter, and
            // its coordinates are bound without defaulting.
            try
            {

                using (SqlDbAgent DB = new SqlDbAgent())
                {
                    DB.ConnectionString = this.DBCon;
                    DB.CommandType = CommandType.StoredProcedure;
                    DB.CommandText = "Usp_Web_Get_ShopBookmark_List";
                    DB.ConnectionOpen();

                    // Parameter
                    DB.Parameters.AddWithValue("@latitude", latitude);
                    DB.Parameters.AddWithValue("@longitude", longitude);
                    DB.Parameters.AddWithValue("@u_idx", u_idx);
                    DB.Parameters.AddWithValue("@page", page);
                    DB.Parameters.AddWithValue("@searchText", searchText);
                    // Bound as searchText then sort, the reverse of the signature order; binding
                    // is by name, so this order has no effect.
                    DB.Parameters.AddWithValue("@sort", sort);
                    DB.Parameters.Add("@totalpage", SqlDbType.Int, 4).Direction = ParameterDirection.Output;

                    // Procedure
                    DataTable dtResult = ExecuteDataTable(DB);

                    // Read after the call; if the procedure leaves @totalpage unset the value is
                    // DBNull, which Convert.ToInt32 cannot convert, so control moves to the catch
                    // block and the method returns null with totalpage 0.
                    totalpage = Convert.ToInt32(DB.Parameters["@totalpage"].Value);

                    // Result
                    DB.ConnectionClose();
                    return dtResult;
                }
            }
            catch (Exception ex)
            {
                Velveria.Framework.DataValue.Log.LogDac objdac = new Log.LogDac();
                objdac.Usp_Web_Log_insert((int)EnumMgr.ErrorCode.frameworkExeption, new StackFrame(1, true).GetMethod().Name + "|" + new StackTrace().GetFrame(1).GetMethod().ReflectedType.Name, ex.Message, "Framework", "Exception", System.Reflection.MethodBase.GetCurrentMethod().Name, "", "", "");
                totalpage = 0;
                return null;
            }
        }

        /// <summary>
        /// 가맹점 즐겨찾기 추가
        /// </summary>
        /// <param name="u_idx"></param>
        /// <param name="shop_idx"></param>
        /// <returns></returns>
        public int Usp_Web_Set_ShopBookmark_Insert(int u_idx, int shop_idx)
        {
            // Command method: rows the procedure returns are not passed on, and the outcome is the
            // integer it writes to @resultCode.
            try
            {
                using (SqlDbAgent DB = new SqlDbAgent())
                {
                    DB.ConnectionString = this.DBCon;
                    DB.CommandType = CommandType.StoredProcedure;
                    DB.CommandText = "Usp_Web_Set_ShopBookmark_Insert";
                    DB.ConnectionOpen();

                    // Parameter
                    DB.Parameters.AddWithValue("@u_idx", u_idx);
                    DB.Parameters.AddWithValue("@shop_idx", shop_idx);
                    // The caller interprets this code; the only value this method produces by
                    // itself is frameworkExeption on failure.
                    DB.Parameters.Add("@resultCode", SqlDbType.Int, 4).Direction = ParameterDirection.Output;

                    // Procedure
                    DataSet ds = this.ExecuteDataset(DB);

                    // Read after ExecuteDataset returns; the DataSet itself is not handed back.
                    int Result = Convert.ToInt32(DB.Parameters["@resultCode"].Value);

                    DB.ConnectionClose();
                    return Result;


                }
            }
            catch (Exception ex)
            {
                Velveria.Framework.DataValue.Log.LogDac objdac = new Log.LogDac();
                objdac.Usp_Web_Log_insert((int)EnumMgr.ErrorCode.frameworkExeption, new StackFrame(1, true).GetMethod().Name + "|" + new StackTrace().GetFrame(1).GetMethod().ReflectedType.Name, ex.Message, "Framework", "Exception", System.Reflection.MethodBase.GetCurrentMethod().Name, "", "", "");
                // Returns the enum's integer value so a failure travels through the same int
                // channel as the procedure's own result codes; callers tell them apart by value.
                return (int)EnumMgr.ErrorCode.frameworkExeption;
            }
        }

        /// <summary>
        /// 가맹점 즐겨찾기 삭제
        /// </summary>
        /// <param name="u_idx"></param>
        /// <param name="shop_idx"></param>
        /// <returns></returns>
        public int Usp_Web_Set_ShopBookmark_Delete(int u_idx, string shop_idx)
        {
            // Mirrors the insert, except that shop_idx arrives as a string and is bound as one, so
            // AddWithValue infers a text SQL type for it rather than int.
            try
            {
                using (SqlDbAgent DB = new SqlDbAgent())
                {
                    DB.ConnectionString = this.DBCon;
                    DB.CommandType = CommandType.StoredProcedure;
                    DB.CommandText = "Usp_Web_Set_ShopBookmark_Delete";
                    DB.ConnectionOpen();

                    // Parameter
                    DB.Parameters.AddWithValue("@u_idx", u_idx);
                    DB.Parameters.AddWithValue("@shop_idx", shop_idx);
                    DB.Parameters.Add("@resultCode", SqlDbType.Int, 4).Direction = ParameterDirection.Output;

                    // Procedure
                    DataSet ds = this.ExecuteDataset(DB);

                    int Result = Convert.ToInt32(DB.Parameters["@resultCode"].Value);

                    DB.ConnectionClose();
                    return Result;

                }
            }
            catch (Exception ex)
            {
                Velveria.Framework.DataValue.Log.LogDac objdac = new Log.LogDac();
                objdac.Usp_Web_Log_insert((int)EnumMgr.ErrorCode.frameworkExeption, new StackFrame(1, true).GetMethod().Name + "|" + new StackTrace().GetFrame(1).GetMethod().ReflectedType.Name, ex.Message, "Framework", "Exception", System.Reflection.MethodBase.GetCurrentMethod().Name, "", "", "");
                return (int)EnumMgr.ErrorCode.frameworkExeption;
            }
        }


        /// <summary>
        /// 가맹점 리뷰하기
        /// </summary>
        /// <param name="shop_idx"></param>
        /// <param name="page"></param>
        /// <param name="TotalPage"></param>
        /// <param name="Avg"></param>
        /// <param name="tcnt"></param>
        /// <returns></returns>
        public DataTable Usp_Web_Get_ShopReview_List(int shop_idx, int page, out int TotalPage, out int Avg, out int tcnt)
        {
            // Returns one page of reviews and, through the three Int outputs @TotalPage, @Avg and
            // @tcnt, the extra figures for that shop.
            try
            {

                using (SqlDbAgent DB = new SqlDbAgent())
                {
                    DB.ConnectionString = this.DBCon;
                    DB.CommandType = CommandType.StoredProcedure;
                    DB.CommandText = "Usp_Web_Get_ShopReview_List";
                    DB.ConnectionOpen();

                    // Parameter
                    DB.Parameters.AddWithValue("@shop_idx", shop_idx);
                    DB.Parameters.AddWithValue("@page", page);
                    DB.Parameters.Add("@TotalPage", SqlDbType.Int, 4).Direction = ParameterDirection.Output;
                    // Declared as SqlDbType.Int, so @Avg can only arrive as a whole number.
                    DB.Parameters.Add("@Avg", SqlDbType.Int, 4).Direction = ParameterDirection.Output;
                    DB.Parameters.Add("@tcnt", SqlDbType.Int, 4).Direction = ParameterDirection.Output;


                    // Procedure
                    DataTable dtResult = ExecuteDataTable(DB);


                    // All three outputs are read only after the call has completed; if any
                    // conversion fails, the catch block sets all three to 0.
                    TotalPage = Convert.ToInt32(DB.Parameters["@TotalPage"].Value);
                    Avg = Convert.ToInt32(DB.Parameters["@Avg"].Value);
                    tcnt = Convert.ToInt32(DB.Parameters["@tcnt"].Value);
                    // Result
                    DB.ConnectionClose();
                    return dtResult;
                }
            }
            catch (Exception ex)
            {
                Velveria.Framework.DataValue.Log.LogDac objdac = new Log.LogDac();
                objdac.Usp_Web_Log_insert((int)EnumMgr.ErrorCode.frameworkExeption, new StackFrame(1, true).GetMethod().Name + "|" + new StackTrace().GetFrame(1).GetMethod().ReflectedType.Name, ex.Message, "Framework", "Exception", System.Reflection.MethodBase.GetCurrentMethod().Name, "", "", "");
                TotalPage = 0;
                Avg = 0;
                tcnt = 0;
                return null;
            }
        }


        /// <summary>
        /// 위치기반 동일 카테고리 가맹점 조회
        /// </summary>
        /// <param name="User_latitude"></param>
        /// <param name="User_longitude"></param>
        /// <param name="u_idx"></param>
        /// <param name="shop_category"></param>
        /// <returns></returns>
        public DataTable Usp_Web_Get_ShopInfo_SameCategory_List(string User_latitude, string User_longitude, int u_idx, string shop_category)
        {
            // Non-paged lookup with no page input and no output parameters, so the whole result
            // comes back in one DataTable and failure shows only as null.
            try
            {

                using (SqlDbAgent DB = new SqlDbAgent())
                {
                    DB.ConnectionString = this.DBCon;
                    DB.CommandType = CommandType.StoredProcedure;
                    DB.CommandText = "Usp_Web_Get_ShopInfo_SameCategory_List";
                    DB.ConnectionOpen();

                    // Parameter
                    DB.Parameters.AddWithValue("@User_latitude", User_latitude);
                    DB.Parameters.AddWithValue("@User_longitude", User_longitude);
                    DB.Parameters.AddWithValue("@u_idx", u_idx);
                    DB.Parameters.AddWithValue("@shop_category", shop_category);

                    // Procedure
                    DataTable dtResult = ExecuteDataTable(DB);

                    // Result
                    DB.ConnectionClose();
                    return dtResult;
                }
            }
            catch (Exception ex)
            {
                Velveria.Framework.DataValue.Log.LogDac objdac = new Log.LogDac();
                objdac.Usp_Web_Log_insert((int)EnumMgr.ErrorCode.frameworkExeption, new StackFrame(1, true).GetMethod().Name + "|" + new StackTrace().GetFrame(1).GetMethod().ReflectedType.Name, ex.Message, "Framework", "Exception", System.Reflection.MethodBase.GetCurrentMethod().Name, "", "", "");
                return null;
            }
        }


        /// <summary>
        /// 리뷰하기 작성 가능여부 체크
        /// </summary>
        /// <param name="u_idx"></param>
        /// <param name="shop_idx"></param>
        /// <returns></returns>
        public int Usp_Web_Get_ShopReview_Check(int u_idx, int shop_idx)
        {
            // Runs the check procedure for this user and shop pair; its answer is the integer
            // placed in @resultCode.
            try
            {
                using (SqlDbAgent DB = new SqlDbAgent())
                {
                    DB.ConnectionString = this.DBCon;
                    DB.CommandType = CommandType.StoredProcedure;
                    DB.CommandText = "Usp_Web_Get_ShopReview_Check";
                    DB.ConnectionOpen();

                    // Parameter
                    DB.Parameters.AddWithValue("@u_idx", u_idx);
                    DB.Parameters.AddWithValue("@shop_idx", shop_idx);
                    DB.Parameters.Add("@resultCode", SqlDbType.Int, 4).Direction = ParameterDirection.Output;

                    // Procedure
                    DataSet ds = this.ExecuteDataset(DB);

                    // Same output rule as the other command methods: if reading or converting the
                    // code throws, the frameworkExeption code is returned instead.
                    int Result = Convert.ToInt32(DB.Parameters["@resultCode"].Value);

                    DB.ConnectionClose();
                    return Result;

                }
            }
            catch (Exception ex)
            {
                Velveria.Framework.DataValue.Log.LogDac objdac = new Log.LogDac();
                objdac.Usp_Web_Log_insert((int)EnumMgr.ErrorCode.frameworkExeption, new StackFrame(1, true).GetMethod().Name + "|" + new StackTrace().GetFrame(1).GetMethod().ReflectedType.Name, ex.Message, "Framework", "Exception", System.Reflection.MethodBase.GetCurrentMethod().Name, "", "", "");
                return (int)EnumMgr.ErrorCode.frameworkExeption;
            }
        }


        /// <summary>
        /// 리뷰하기 작성
        /// </summary>
        /// <param name="shop_idx"></param>
        /// <param name="u_idx"></param>
        /// <param name="review_contents"></param>
        /// <param name="grade"></param>
        /// <returns></returns>
        public int Usp_Web_Set_ShopReview_Insert(int shop_idx, int u_idx, string review_contents, int grade, string review_image)
        {
            // Binds the review text, grade and image value together and returns straight after
            // reading @resultCode; the agent is released when the using block disposes it.
            try
            {
                using (SqlDbAgent DB = new SqlDbAgent())
                {
                    DB.ConnectionString = this.DBCon;
                    DB.CommandType = CommandType.StoredProcedure;
                    DB.CommandText = "Usp_Web_Set_ShopReview_Insert";
                    DB.ConnectionOpen();

                    // Parameter
                    DB.Parameters.AddWithValue("@shop_idx", shop_idx);
                    DB.Parameters.AddWithValue("@u_idx", u_idx);
                    DB.Parameters.AddWithValue("@review_contents", review_contents);
                    DB.Parameters.AddWithValue("@grade", grade);
                    // review_image is bound as text, with AddWithValue inferring its SQL type from
                    // the C# string.
                    DB.Parameters.AddWithValue("@review_image", review_image);
                    DB.Parameters.Add("@resultCode", SqlDbType.Int, 4).Direction = ParameterDirection.Output;

                    // Procedure
                    DataSet ds = this.ExecuteDataset(DB);

                    int Result = Convert.ToInt32(DB.Parameters["@resultCode"].Value);

                    return Result;

                }
            }
            catch (Exception ex)
            {
                Velveria.Framework.DataValue.Log.LogDac objdac = new Log.LogDac();
                objdac.Usp_Web_Log_insert((int)EnumMgr.ErrorCode.frameworkExeption, new StackFrame(1, true).GetMethod().Name + "|" + new StackTrace().GetFrame(1).GetMethod().ReflectedType.Name, ex.Message, "Framework", "Exception", System.Reflection.MethodBase.GetCurrentMethod().Name, "", "", "");
                return (int)EnumMgr.ErrorCode.frameworkExeption;
            }
        }



        /// <summary>
        /// 가맹점 리뷰 신고
        /// </summary>
        /// <param name="review_idx"></param>
        /// <param name="u_idx"></param>
        /// <param name="reason_category"></param>
        /// <param name="reason_contents"></param>
        /// <param name="ReportCnt"></param>
        /// <returns></returns>
        public int Usp_Web_Set_ShopReviewReport_Insert(int review_idx, int u_idx, string reason_category, string reason_contents, out int ReportCnt)
        {
            // Adds a report against a review and yields two outputs: @resultCode as the return
            // value and @ReportCnt through the out parameter.
            try
            {
                using (SqlDbAgent DB = new SqlDbAgent())
                {
                    DB.ConnectionString = this.DBCon;
                    DB.CommandType = CommandType.StoredProcedure;
                    DB.CommandText = "Usp_Web_Set_ShopReviewReport_Insert";
                    DB.ConnectionOpen();


                    DB.Parameters.AddWithValue("@review_idx", review_idx);
                    DB.Parameters.AddWithValue("@u_idx", u_idx);
                    DB.Parameters.AddWithValue("@reason_category", reason_category);
                    DB.Parameters.AddWithValue("@reason_contents", reason_contents);
                    DB.Parameters.Add("@resultCode", SqlDbType.Int, 4).Direction = ParameterDirection.Output;
                    // Both outputs are registered before execution so the procedure can fill them
                    // in a single call.
                    DB.Parameters.Add("@ReportCnt", SqlDbType.Int, 4).Direction = ParameterDirection.Output;

                    // Procedure
                    DataSet ds = this.ExecuteDataset(DB);

                    int Result = Convert.ToInt32(DB.Parameters["@resultCode"].Value);
                    // Read after the call in the same way as @resultCode; both values are assigned
                    // before returning, so the out contract holds on the success path.
                    ReportCnt = Convert.ToInt32(DB.Parameters["@ReportCnt"].Value);

                    return Result;

                }
            }
            catch (Exception ex)
            {
                Velveria.Framework.DataValue.Log.LogDac objdac = new Log.LogDac();
                objdac.Usp_Web_Log_insert((int)EnumMgr.ErrorCode.frameworkExeption, new StackFrame(1, true).GetMethod().Name + "|" + new StackTrace().GetFrame(1).GetMethod().ReflectedType.Name, ex.Message, "Framework", "Exception", System.Reflection.MethodBase.GetCurrentMethod().Name, "", "", "");
                // ReportCnt is set to -1 on failure rather than the 0 used for the other out
                // counters, so a failed call is distinguishable from a real count of zero.
                ReportCnt = -1;
                return (int)EnumMgr.ErrorCode.frameworkExeption;
            }
        }


        /// <summary>
        /// 가매점 리뷰 삭제
        /// </summary>
        /// <param name="shop_idx"></param>
        /// <param name="u_idx"></param>
        /// <param name="review_idx"></param>
        /// <returns></returns>
        public int Usp_Web_Set_ShopReview_Delete(int shop_idx, int u_idx, int review_idx)
        {
            // Sends shop_idx, u_idx and review_idx together to the delete procedure, which reports
            // the outcome through @resultCode.
            try
            {
                using (SqlDbAgent DB = new SqlDbAgent())
                {
                    DB.ConnectionString = this.DBCon;
                    DB.CommandType = CommandType.StoredProcedure;
                    DB.CommandText = "Usp_Web_Set_ShopReview_Delete";
                    DB.ConnectionOpen();

                    // Parameter
                    DB.Parameters.AddWithValue("@shop_idx", shop_idx);
                    DB.Parameters.AddWithValue("@u_idx", u_idx);
                    DB.Parameters.AddWithValue("@review_idx", review_idx);
                    DB.Parameters.Add("@resultCode", SqlDbType.Int, 4).Direction = ParameterDirection.Output;

                    // Procedure
                    DataSet ds = this.ExecuteDataset(DB);

                    int Result = Convert.ToInt32(DB.Parameters["@resultCode"].Value);

                    DB.ConnectionClose();
                    return Result;


                }
            }
            catch (Exception ex)
            {
                Velveria.Framework.DataValue.Log.LogDac objdac = new Log.LogDac();
                objdac.Usp_Web_Log_insert((int)EnumMgr.ErrorCode.frameworkExeption, new StackFrame(1, true).GetMethod().Name + "|" + new StackTrace().GetFrame(1).GetMethod().ReflectedType.Name, ex.Message, "Framework", "Exception", System.Reflection.MethodBase.GetCurrentMethod().Name, "", "", "");
                return (int)EnumMgr.ErrorCode.frameworkExeption;
            }
        }


    }
}
