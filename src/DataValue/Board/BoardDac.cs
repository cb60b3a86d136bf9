/*
 * Runs two paged stored-procedure queries, one named for board posts and one for FAQ entries,
 * against the connection string the constructor reads from the Account setting. Each method builds
 * a fresh SqlDbAgent, binds its inputs plus an Int output @totalpage, fills a DataTable through
 * the inherited ExecuteDataTable, then reads the page count back. On any exception both methods
 * log through LogDac and return null with totalpage set to 0, so callers must test the table for
 * null before using the count.
 */
using System;
using System.Data;
using System.Diagnostics;
using System.Data.SqlClient;
using Velveria.Framework.Database;
using Velveria.Framework.Manager;

namespace Velveria.Framework.DataValue.Board
{
    /// <summary>
    /// 게시판 데이터엑세스 클래스
    /// </summary>
    public class BoardDac : DBAgentBase
    {
        #region 멤버
        /// <summary>
        /// Connection string shared by every method of the instance; it stays empty until the
        /// constructor fills it.
        /// </summary>
        private string DBCon = string.Empty;
        #endregion

        #region Constructor
        public BoardDac()
        {
            this.DBCon = SettingMgr.GetDBConn(EnumMgr.DB.Account);
        }
        #endregion

        /// <summary>
        /// 게시판 목록 불러오기
        /// </summary>
        /// <returns></returns>
        public DataTable usp_Web_Get_Board_List(int board_master_idx, int page, string searchText, out int totalpage)
        {
            try
            {
                using (SqlDbAgent DB = new SqlDbAgent())
                {
                    DB.ConnectionString = this.DBCon;
                    DB.CommandType = CommandType.StoredProcedure;
                    DB.CommandText = "usp_Web_Get_Board_List";
                    DB.ConnectionOpen();

                    // Parameter
                    DB.Parameters.AddWithValue("@board_master_idx", board_master_idx);
                    DB.Parameters.AddWithValue("@page", page);
                    DB.Parameters.AddWithValue("@searchText", searchText);
                    // Registered as output only, so the procedure can report how many pages the
                    // search yields; no value is sent in.
                    DB.Parameters.Add("@totalpage", SqlDbType.Int, 4).Direction = ParameterDirection.Output;


                    // Procedure
                    DataTable dtResult = ExecuteDataTable(DB);

                    // Read only after ExecuteDataTable has run, because the output value is filled
                    // in by that execution.
                    totalpage = Convert.ToInt32(DB.Parameters["@totalpage"].Value);

                    // Result
                    DB.ConnectionClose();
                    return dtResult;
                }
            }
            catch (Exception ex)
            {

                Log.LogDac objdac = new Log.LogDac();
                // The log entry carries the calling method's name and declaring type (stack frame
                // 1, one level above this method), the exception message, and this method's own
                // name from GetCurrentMethod.
                objdac.Usp_Web_Log_insert((int)EnumMgr.ErrorCode.frameworkExeption, new StackFrame(1, true).GetMethod().Name+ "|" + new StackTrace().GetFrame(1).GetMethod().ReflectedType.Name, ex.Message, "Framework", "Exception", System.Reflection.MethodBase.GetCurrentMethod().Name, "", "", "");
                // An out parameter must be assigned on every path, so the failure path reports
                // zero pages alongside the null table.
                totalpage = 0;
                return null;
            }
        }


        /// <summary>
        /// 자주하는 질문 가져오기
        /// </summary>
        /// <param name="faq_category"></param>
        /// <param name="page"></param>
        /// <param name="searchText"></param>
        /// <param name="totalpage"></param>
        /// <returns></returns>
        public DataTable usp_Web_Get_FAQ_List(string faq_category, int page, string searchText, out int totalpage)
        {
            try
            {
                using (SqlDbAgent DB = new SqlDbAgent())
                {
                    DB.ConnectionString = this.DBCon;
                    DB.CommandType = CommandType.StoredProcedure;
                    DB.CommandText = "usp_Web_Get_FAQ_List";
                    DB.ConnectionOpen();

                    // Parameter
                    DB.Parameters.AddWithValue("@faq_category", faq_category);
                    DB.Parameters.AddWithValue("@page", page);
                    DB.Parameters.AddWithValue("@searchText", searchText);
                    // Same paging contract as the board list: @totalpage is bound as output here
                    // and read only after the call completes.
                    DB.Parameters.Add("@totalpage", SqlDbType.Int, 4).Direction = ParameterDirection.Output;


                    // Procedure
                    DataTable dtResult = ExecuteDataTable(DB);

                    totalpage = Convert.ToInt32(DB.Parameters["@totalpage"].Value);

                    // Result
                    DB.ConnectionClose();
                    return dtResult;
                }
            }
            catch (Exception ex)
            {
                Log.LogDac objdac = new Log.LogDac();
                objdac.Usp_Web_Log_insert((int)EnumMgr.ErrorCode.frameworkExeption, new StackFrame(1, true).GetMethod().Name + "|" + new StackTrace().GetFrame(1).GetMethod().ReflectedType.Name, ex.Message, "Framework", "Exception", System.Reflection.MethodBase.GetCurrentMethod().Name, "", "", "");
                totalpage = 0;
                return null;
            }
        }

    }
}
