/*
 * Reads and updates donation data in the Account database through stored procedures. Each call
 * uses a fresh SqlDbAgent built from the connection string captured at construction. The list,
 * detail and history readers return a DataTable, and the paged ones also report a page count
 * through an output parameter. The use call returns the procedure's result code instead. Each
 * method catches its own exceptions, writes them to the log database through LogDac, and returns
 * null, zero pages or the frameworkExeption code instead of throwing, so callers must check for
 * those values.
 */
using System;
using System.Data;
using System.Web;

using Velveria.Framework.Manager;
using Velveria.Framework.Database;

namespace Velveria.Framework.DataValue.Donation
{
    public class DonationDac : DBAgentBase
    {
        private string DBCon = string.Empty;

        public DonationDac()
        {
            // Reads HttpContext application state, so the object can only be created during a
            // request once the Account key is stored there (GlobalMgr.Start copies it from
            // appSettings); otherwise SettingMgr throws from this constructor.
            DBCon = SettingMgr.GetDBConn(EnumMgr.DB.Account);
        }

        public DataTable Usp_Web_Get_Donation_list(int page, out int totalpage)
        {
            try
            {
                using (SqlDbAgent DBAgent = new SqlDbAgent())
                {
                    DBAgent.ConnectionString = this.DBCon;
                    DBAgent.CommandType = CommandType.StoredProcedure;
                    DBAgent.CommandText = "Usp_Web_Get_Donation_list";
                    DBAgent.ConnectionOpen();
                    DBAgent.Parameters.AddWithValue("@page", page);
                    // Declared as output so the procedure can report the page count; SqlClient
                    // fills its value only after the result rows have been read.
                    DBAgent.Parameters.Add("@totalpage", SqlDbType.Int, 4).Direction = ParameterDirection.Output;

                    DataTable rtnTable = ExecuteDataTable(DBAgent);
                    // Read after ExecuteDataTable because output values are set only once Fill has
                    // consumed and closed the result reader. Convert.ToInt32 turns a DBNull here
                    // into an InvalidCastException, which lands in the catch below.
                    totalpage = Convert.ToInt32(DBAgent.Parameters["@totalpage"].Value);

                    DBAgent.ConnectionClose();

                    return rtnTable;

                }
            }
            catch (Exception e)
            {
                // If the log write itself fails, LogDac rethrows, so that exception leaves this
                // method instead of the null return.
                Log.LogDac LDac = new Log.LogDac();

                // Logs code -80000, the calling method and its class joined by '|', the exception
                // message, and this method's own name in the Log_URL slot; the post, query string
                // and IP fields stay empty.
                LDac.Usp_Web_Log_insert((int)EnumMgr.ErrorCode.frameworkExeption,
                    new System.Diagnostics.StackFrame(1, true).GetMethod().Name + "|" + new System.Diagnostics.StackTrace().GetFrame(1).GetMethod().ReflectedType.Name,
                    e.Message,
                    "Framework",
                    "Exception",
                    System.Reflection.MethodBase.GetCurrentMethod().Name,
                    "", "", "");

                // The out parameter must be assigned on every path, so a failure reports zero
                // pages alongside the null table.
                totalpage = 0;
                return null;
            }
        }


        /// <summary>
        /// An id with no match gives an empty table rather than null, since null is returned only
        /// when an exception was caught.
        /// </summary>
        public DataTable Usp_Web_Get_Donation_detail(int d_idx)
        {
            try
            {
                using (SqlDbAgent DBAgent = new SqlDbAgent())
                {
                    DBAgent.ConnectionString = this.DBCon;
                    DBAgent.CommandType = CommandType.StoredProcedure;
                    DBAgent.CommandText = "Usp_Web_Get_Donation_detail";
                    DBAgent.ConnectionOpen();
                    DBAgent.Parameters.AddWithValue("@d_idx", d_idx);
                    DataTable rtnTable = ExecuteDataTable(DBAgent);

                    DBAgent.ConnectionClose();

                    return rtnTable;
                }
            }
            catch (Exception e)
            {
                Log.LogDac LDac = new Log.LogDac();

                LDac.Usp_Web_Log_insert((int)EnumMgr.ErrorCode.frameworkExeption,
                    new System.Diagnostics.StackFrame(1, true).GetMethod().Name + "|" + new System.Diagnostics.StackTrace().GetFrame(1).GetMethod().ReflectedType.Name,
                    e.Message,
                    "Framework",
                    "Exception",
                    System.Reflection.MethodBase.GetCurrentMethod().Name,
                    "", "", "");

                return null;
            }
        }

        public int Usp_Web_Set_Donation_Use(int u_idx, int d_idx, int coin)
        {
            try
            {
                using (SqlDbAgent DBAgent = new SqlDbAgent())
                {
                    DBAgent.ConnectionString = this.DBCon;
                    DBAgent.CommandType = CommandType.StoredProcedure;
                    DBAgent.CommandText = "Usp_Web_Set_Donation_Use";
                    DBAgent.ConnectionOpen();

                    DBAgent.Parameters.AddWithValue("@u_idx", u_idx);
                    DBAgent.Parameters.AddWithValue("@d_idx", d_idx);
                    DBAgent.Parameters.AddWithValue("@coin", coin);
                    DBAgent.Parameters.Add("@resultCode", SqlDbType.Int, 4).Direction = ParameterDirection.Output;

                    // Run as a fill so the result set is drained before @resultCode is read; the
                    // rows themselves are not passed back.
                    DataTable rtnTable = ExecuteDataTable(DBAgent);

                    int resCode = Convert.ToInt32(DBAgent.Parameters["@resultCode"].Value);

                    DBAgent.ConnectionClose();

                    return resCode;
                }
            }
            catch (Exception e)
            {
                Log.LogDac LDac = new Log.LogDac();

                LDac.Usp_Web_Log_insert((int)EnumMgr.ErrorCode.frameworkExeption,
                    new System.Diagnostics.StackFrame(1, true).GetMethod().Name + "|" + new System.Diagnostics.StackTrace().GetFrame(1).GetMethod().ReflectedType.Name,
                    e.Message,
                    "Framework",
                    "Exception",
                    System.Reflection.MethodBase.GetCurrentMethod().Name,
                    "", "", "");

                return (int)EnumMgr.ErrorCode.frameworkExeption;
            }
        }


        public DataTable Usp_Web_Get_Donation_History(int d_idx, int page, out int totalPage)
        {
            try
            {
                using (SqlDbAgent DBAgent = new SqlDbAgent())
                {
                    DBAgent.ConnectionString = this.DBCon;
                    DBAgent.CommandType = CommandType.StoredProcedure;
                    DBAgent.CommandText = "Usp_Web_Get_Donation_History";
                    DBAgent.ConnectionOpen();

                    DBAgent.Parameters.AddWithValue("@d_idx", d_idx);
                    DBAgent.Parameters.AddWithValue("@page", page);
                    DBAgent.Parameters.Add("@totalPage", SqlDbType.Int, 4).Direction = ParameterDirection.Output;

                    DataTable rtnTable = ExecuteDataTable(DBAgent);

                    DBAgent.ConnectionClose();

                    // The connection is closed before this read, but the value already sits in the
                    // parameter object once Fill returns, so the order does not change the result.
                    totalPage = Convert.ToInt32(DBAgent.Parameters["@totalPage"].Value);
                    return rtnTable;
                }
            }
            catch (Exception e)
            {
                Log.LogDac LDac = new Log.LogDac();

                LDac.Usp_Web_Log_insert((int)EnumMgr.ErrorCode.frameworkExeption,
                    new System.Diagnostics.StackFrame(1, true).GetMethod().Name + "|" + new System.Diagnostics.StackTrace().GetFrame(1).GetMethod().ReflectedType.Name,
                    e.Message,
                    "Framework",
                    "Exception",
                    System.Reflection.MethodBase.GetCurrentMethod().Name,
                    "", "", "");

                // Zero pages with a null table marks the failure path, as in the list method.
                totalPage = 0;
                return null;
            }
        }
    }
}
