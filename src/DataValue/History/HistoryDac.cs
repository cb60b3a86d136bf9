/*
 * Reads paged history lists and deletes history entries in the account database, with each call
 * running one stored procedure. Every method follows the same order: open a fresh SqlDbAgent on
 * the connection string set in the constructor, bind @u_idx and the other inputs, declare the
 * integer output parameters, execute through the DBAgentBase helpers, then read the outputs. List
 * methods return a DataTable and a total page count, plus a coin sum for donations. Delete methods
 * return the procedure's @resultCode. Failures are logged through LogDac, and the method then
 * returns either null with zeroed outputs or the framework exception code.
 */
using System;
using System.Reflection;
using System.Data.SqlClient;
using System.Data;
using Velveria.Framework.Database;
using Velveria.Framework.Manager;
using Velveria.Framework.DataValue.Log;

namespace Velveria.Framework.DataValue.History
{
    public class HistoryDac : DBAgentBase
    {
        /// <summary>
        /// Connection string shared by every method; it is captured once per instance, so a later
        /// change in what SettingMgr returns is not seen by this object.
        /// </summary>
        string DBCon = string.Empty;
        public HistoryDac()
        {
            // Every history procedure below runs against the Account database connection.
            DBCon = SettingMgr.GetDBConn(EnumMgr.DB.Account);
        }

        #region Usp_Web_Get_History_List

        /// <summary>
        /// Usp_Web_Get_History_min_List
        /// </summary>
        public DataTable Usp_Web_Get_History_min_List(int u_idx, int page, out int totalpage)
        {
            // Failures from connecting, executing or converting outputs are caught below, so
            // callers get a null table rather than an exception from this block.
            try
            {
                using (SqlDbAgent db = new SqlDbAgent())
                {
                    db.ConnectionString = DBCon;
                    db.CommandType = CommandType.StoredProcedure;
                    db.CommandText = "Usp_Web_Get_History_min_List";
                    db.ConnectionOpen();
                    db.Parameters.AddWithValue("@u_idx", u_idx);
                    db.Parameters.AddWithValue("@page", page);
                    // Declared as a 4-byte int output; the procedure fills it, and its value is
                    // read back only after the table has been produced.
                    db.Parameters.Add("@totalpage", SqlDbType.Int, 4).Direction = ParameterDirection.Output;

                    // ExecuteDataTable comes from DBAgentBase and runs the command on this agent;
                    // page is sent as-is with no range check here, so out-of-range pages are left
                    // to the procedure.
                    DataTable dt = ExecuteDataTable(db);
                    // If the procedure leaves @totalpage unset, its value is DBNull and
                    // Convert.ToInt32 throws, which lands in the catch and discards the table
                    // already read.
                    totalpage = Convert.ToInt32(db.Parameters["@totalpage"].Value);
                    db.ConnectionClose();
                   
                    return dt;
                }
            }
            catch (Exception ex)
            {
                // StackFrame(1) and GetFrame(1) point at the caller of this method, so the log
                // records who asked for the list, joined as method|type, alongside the exception
                // message and this method's own name.
                new LogDac().Usp_Web_Log_insert((int)EnumMgr.ErrorCode.frameworkExeption, new System.Diagnostics.StackFrame(1, true).GetMethod().Name + "|" + new System.Diagnostics.StackTrace().GetFrame(1).GetMethod().ReflectedType.Name, ex.Message, "Framework", "Exception", MethodBase.GetCurrentMethod().Name, "", "", "");
                // C# requires every out parameter to be assigned before returning, so the failure
                // path reports zero pages together with the null table.
                totalpage = 0;
                return null;
            }
        }

        /// <summary>
        /// Usp_Web_Get_History_Donation_List
        /// </summary>
        public DataTable Usp_Web_Get_History_Donation_List(int u_idx, int page, out int totalpage, out int SumCoin)
        {
            try
            {
                using (SqlDbAgent db = new SqlDbAgent())
                {
                    db.ConnectionString = DBCon;
                    db.CommandType = CommandType.StoredProcedure;
                    db.CommandText = "Usp_Web_Get_History_Donation_List";
                    db.ConnectionOpen();
                    db.Parameters.AddWithValue("@u_idx", u_idx);
                    db.Parameters.AddWithValue("@page", page);
                    db.Parameters.Add("@totalpage", SqlDbType.Int, 4).Direction = ParameterDirection.Output;
                    // A second output carries the coin total for the donation history and is read
                    // back the same way as @totalpage.
                    db.Parameters.Add("@SumCoin", SqlDbType.Int, 4).Direction = ParameterDirection.Output;

                    DataTable dt = ExecuteDataTable(db);
                    totalpage = Convert.ToInt32(db.Parameters["@totalpage"].Value);
                    // Both outputs are converted after execution; a DBNull in either throws and
                    // sends the call into the catch, where both are reset to 0.
                    SumCoin = Convert.ToInt32(db.Parameters["@SumCoin"].Value);
                    db.ConnectionClose();

                    return dt;
                }
            }
            catch (Exception ex)
            {
                new LogDac().Usp_Web_Log_insert((int)EnumMgr.ErrorCode.frameworkExeption, new System.Diagnostics.StackFrame(1, true).GetMethod().Name + "|" + new System.Diagnostics.StackTrace().GetFrame(1).GetMethod().ReflectedType.Name, ex.Message, "Framework", "Exception", MethodBase.GetCurrentMethod().Name, "", "", "");
                // Reset along with SumCoin below; the null return is what marks these zeros as
                // coming from a failure.
                totalpage = 0;
                SumCoin = 0;
                return null;
            }
        }

        /// <summary>
        /// Usp_Web_Get_History_Coupon_List
        /// </summary>
        public DataTable Usp_Web_Get_History_Coupon_List(int u_idx, int page, out int totalpage)
        {
            try
            {
                using (SqlDbAgent db = new SqlDbAgent())
                {
                    db.ConnectionString = DBCon;
                    db.CommandType = CommandType.StoredProcedure;
                    db.CommandText = "Usp_Web_Get_History_Coupon_List";
                    db.ConnectionOpen();
                    db.Parameters.AddWithValue("@u_idx", u_idx);
                    db.Parameters.AddWithValue("@page", page);
                    // Coupon history uses the same single-output shape as the min and coin lists,
                    // so those three methods differ only in the procedure name.
                    db.Parameters.Add("@totalpage", SqlDbType.Int, 4).Direction = ParameterDirection.Output;

                    DataTable dt = ExecuteDataTable(db);
                    // Read after ExecuteDataTable returns, because before execution the output
                    // parameter holds no value yet.
                    totalpage = Convert.ToInt32(db.Parameters["@totalpage"].Value);
                    db.ConnectionClose();

                    return dt;
                }
            }
            catch (Exception ex)
            {
                new LogDac().Usp_Web_Log_insert((int)EnumMgr.ErrorCode.frameworkExeption, new System.Diagnostics.StackFrame(1, true).GetMethod().Name + "|" + new System.Diagnostics.StackTrace().GetFrame(1).GetMethod().ReflectedType.Name, ex.Message, "Framework", "Exception", MethodBase.GetCurrentMethod().Name, "", "", "");
                totalpage = 0;
                return null;
            }
        }

        /// <summary>
        /// Usp_Web_Get_History_Coin_List
        /// </summary>
        public DataTable Usp_Web_Get_History_Coin_List(int u_idx, int page, out int totalpage)
        {
            try
            {
                using (SqlDbAgent db = new SqlDbAgent())
                {
                    db.ConnectionString = DBCon;
                    db.CommandType = CommandType.StoredProcedure;
                    db.CommandText = "Usp_Web_Get_History_Coin_List";
                    db.ConnectionOpen();
                    db.Parameters.AddWithValue("@u_idx", u_idx);
                    db.Parameters.AddWithValue("@page", page);
                    db.Parameters.Add("@totalpage", SqlDbType.Int, 4).Direction = ParameterDirection.Output;
                    DataTable dt = ExecuteDataTable(db);
                    totalpage = Convert.ToInt32(db.Parameters["@totalpage"].Value);
                    db.ConnectionClose();

                    return dt;
                }
            }
            catch (Exception ex)
            {
                new LogDac().Usp_Web_Log_insert((int)EnumMgr.ErrorCode.frameworkExeption, new System.Diagnostics.StackFrame(1, true).GetMethod().Name + "|" + new System.Diagnostics.StackTrace().GetFrame(1).GetMethod().ReflectedType.Name, ex.Message, "Framework", "Exception", MethodBase.GetCurrentMethod().Name, "", "", "");
                // Same failure contract as the other list methods: zero pages and a null table
                // once the error has been logged.
                totalpage = 0;
                return null;
            }
        }

        #endregion

        #region Usp_Web_Set_History_Delete

        /// <summary>
        /// Usp_Web_Set_History_Coin_Delete
        /// </summary>
        public int Usp_Web_Set_History_Coin_Delete(int u_idx, string history_idx)
        {
            // The delete methods take history_idx as a string and pass it to the procedure
            // unchanged, leaving its parsing and validation to the database.
            try
            {
                using (SqlDbAgent db = new SqlDbAgent())
                {
                    db.ConnectionString = DBCon;
                    db.CommandType = CommandType.StoredProcedure;
                    db.CommandText = "Usp_Web_Set_History_Coin_Delete";
                    db.ConnectionOpen();
                    db.Parameters.AddWithValue("@u_idx", u_idx);
                    db.Parameters.AddWithValue("@history_idx", history_idx);
                    // @resultCode is how the procedure reports the outcome of the delete; this
                    // method returns it as-is without interpreting it.
                    db.Parameters.Add("@resultCode", SqlDbType.Int, 4).Direction = ParameterDirection.Output;
                    // The coin and min deletes execute through ExecuteDataTable and the donation
                    // and coupon deletes through ExecuteNonQuery; in each, the value the caller
                    // receives is the @resultCode output.
                    DataTable dt = ExecuteDataTable(db);
                    // A DBNull result code throws here, and the catch turns it into the framework
                    // exception code.
                    int resultCode = Convert.ToInt32(db.Parameters["@resultCode"].Value);
                    db.ConnectionClose();
                    return resultCode;
                }
            }
            catch (Exception ex)
            {
                // The error is logged with the caller's method and type names taken from the
                // stack, then reported through the return value instead of being rethrown.
                new LogDac().Usp_Web_Log_insert((int)EnumMgr.ErrorCode.frameworkExeption, new System.Diagnostics.StackFrame(1, true).GetMethod().Name + "|" + new System.Diagnostics.StackTrace().GetFrame(1).GetMethod().ReflectedType.Name, ex.Message, "Framework", "Exception", MethodBase.GetCurrentMethod().Name, "", "", "");
                // The same integer is used as the log's error code, so callers compare the return
                // against EnumMgr.ErrorCode.frameworkExeption to detect a failure inside this
                // method.
                return (int)EnumMgr.ErrorCode.frameworkExeption;
            }
        }

        /// <summary>
        /// Usp_Web_Set_History_Min_Delete
        /// </summary>
        public int Usp_Web_Set_History_Min_Delete(int u_idx, string history_idx)
        {
            try
            {
                using (SqlDbAgent db = new SqlDbAgent())
                {
                    db.ConnectionString = DBCon;
                    db.CommandType = CommandType.StoredProcedure;
                    db.CommandText = "Usp_Web_Set_History_Min_Delete";
                    db.ConnectionOpen();
                    db.Parameters.AddWithValue("@u_idx", u_idx);
                    db.Parameters.AddWithValue("@history_idx", history_idx);
                    db.Parameters.Add("@resultCode", SqlDbType.Int, 4).Direction = ParameterDirection.Output;
                    DataTable dt = ExecuteDataTable(db);
                    int resultCode = Convert.ToInt32(db.Parameters["@resultCode"].Value);
                    db.ConnectionClose();
                    return resultCode;
                }
            }
            catch (Exception ex)
            {
                new LogDac().Usp_Web_Log_insert((int)EnumMgr.ErrorCode.frameworkExeption, new System.Diagnostics.StackFrame(1, true).GetMethod().Name + "|" + new System.Diagnostics.StackTrace().GetFrame(1).GetMethod().ReflectedType.Name, ex.Message, "Framework", "Exception", MethodBase.GetCurrentMethod().Name, "", "", "");
                return (int)EnumMgr.ErrorCode.frameworkExeption;
            }
        }

        /// <summary>
        /// Usp_Web_Set_History_Donation_Delete
        /// </summary>
        public int Usp_Web_Set_History_Donation_Delete(int u_idx, string history_idx)
        {
            try
            {
                using (SqlDbAgent db = new SqlDbAgent())
                {
                    db.ConnectionString = DBCon;
                    db.CommandType = CommandType.StoredProcedure;
                    db.CommandText = "Usp_Web_Set_History_Donation_Delete";
                    db.ConnectionOpen();
                    db.Parameters.AddWithValue("@u_idx", u_idx);
                    db.Parameters.AddWithValue("@history_idx", history_idx);
                    db.Parameters.Add("@resultCode", SqlDbType.Int, 4).Direction = ParameterDirection.Output;
                    // ExecuteNonQuery is sufficient here because the result of interest comes back
                    // through the output parameter, not a row set.
                    ExecuteNonQuery(db);
                    int resultCode = Convert.ToInt32(db.Parameters["@resultCode"].Value);
                    db.ConnectionClose();
                    return resultCode;
                }
            }
            catch (Exception ex)
            {
                new LogDac().Usp_Web_Log_insert((int)EnumMgr.ErrorCode.frameworkExeption, new System.Diagnostics.StackFrame(1, true).GetMethod().Name + "|" + new System.Diagnostics.StackTrace().GetFrame(1).GetMethod().ReflectedType.Name, ex.Message, "Framework", "Exception", MethodBase.GetCurrentMethod().Name, "", "", "");
                // Returns the framework exception code after logging, as the other delete methods
                // do.
                return (int)EnumMgr.ErrorCode.frameworkExeption;
            }
        }

        /// <summary>
        /// Usp_Web_Set_History_Coupon_Delete
        /// </summary>
        public int Usp_Web_Set_History_Coupon_Delete(int u_idx, string history_idx)
        {
            try
            {
                using (SqlDbAgent db = new SqlDbAgent())
                {
                    db.ConnectionString = DBCon;
                    db.CommandType = CommandType.StoredProcedure;
                    db.CommandText = "Usp_Web_Set_History_Coupon_Delete";
                    db.ConnectionOpen();
                    db.Parameters.AddWithValue("@u_idx", u_idx);
                    db.Parameters.AddWithValue("@history_idx", history_idx);
                    db.Parameters.Add("@resultCode", SqlDbType.Int, 4).Direction = ParameterDirection.Output;
                    // Same output-parameter pattern as the donation delete: execute, then read
                    // @resultCode from the parameter collection.
                    ExecuteNonQuery(db);
                    int resultCode = Convert.ToInt32(db.Parameters["@resultCode"].Value);
                    db.ConnectionClose();
                    return resultCode;
                }
            }
            catch (Exception ex)
            {
                new LogDac().Usp_Web_Log_insert((int)EnumMgr.ErrorCode.frameworkExeption, new System.Diagnostics.StackFrame(1, true).GetMethod().Name + "|" + new System.Diagnostics.StackTrace().GetFrame(1).GetMethod().ReflectedType.Name, ex.Message, "Framework", "Exception", MethodBase.GetCurrentMethod().Name, "", "", "");
                // This delete shares the same error contract: log through a new LogDac, then
                // return the framework exception code instead of throwing.
                return (int)EnumMgr.ErrorCode.frameworkExeption;
            }
        }

        #endregion
    }
}
