/*
 * Wraps the coin stored procedures of the account database. These cover paged lists and histories
 * of exchangeable and non-exchangeable coins, a coin exchange, and coin use authorised either by
 * shop password or by beacon identifiers. Every method builds a fresh SqlDbAgent on the connection
 * string fixed in the constructor, binds inputs and output parameters, runs the procedure through
 * the inherited execute helpers, and reads the outputs afterwards. Failures are written through
 * LogDac with the caller's method and type name. The password variant rethrows after logging; the
 * others hand back sentinel values.
 */
using System;
using System.Data;
using System.Diagnostics;
using System.Reflection;
using Velveria.Framework.Database;
using Velveria.Framework.DataValue.Log;
using Velveria.Framework.Manager;

namespace Velveria.Framework.DataValue.Coin
{
    /// <summary>
    /// Holds no per-call state beyond the connection string, so one instance can serve several
    /// calls one after another.
    /// </summary>
    public class CoinDac : DBAgentBase
    {
        private string DBCon = string.Empty;

        public CoinDac()
        {
            // Resolved once per instance from the account database setting and copied into each
            // agent below, so a later settings change is seen only by instances created
            // afterwards.
            DBCon = SettingMgr.GetDBConn(EnumMgr.DB.Account);
        }
        /// <summary>
        /// 보유 Coin List
        /// </summary>
        /// <param name="u_idx">회원인덱스</param>
        /// <param name="page">페이지</param>
        /// <param name="totalpage">전체 페이지 수</param>
        public DataTable usp_Web_Get_ExchangeableCoin_List(int u_idx, int page, out int totalpage)
        {
            // On any failure the caller gets a null table and totalpage 0, so both must be checked
            // before the rows are bound or the page count is used.
            try
            {
                using (SqlDbAgent db = new SqlDbAgent())
                {
                    db.ConnectionString = DBCon;
                    db.CommandType = CommandType.StoredProcedure;
                    db.CommandText = "usp_Web_Get_ExchangeableCoin_List";
                    db.ConnectionOpen();
                    db.Parameters.AddWithValue("@u_idx", u_idx);
                    db.Parameters.AddWithValue("@page", page);
                    // Registered as an output so the procedure can report the page count alongside
                    // the result rows; it is read only after the call has returned.
                    db.Parameters.Add("@totalpage", SqlDbType.Int).Direction = ParameterDirection.Output;

                    DataTable dt = ExecuteDataTable(db);
                    // If the procedure leaves the count unset, the value is DBNull and
                    // Convert.ToInt32 throws, which lands in the catch and yields null with
                    // totalpage 0.
                    totalpage = Convert.ToInt32(db.Parameters["@totalpage"].Value);
                    return dt;
                }
            }
            catch (Exception ex)
            {
                // StackFrame(1) and GetFrame(1) both point at the method that called this one, so
                // the log records the caller's method and type, while GetCurrentMethod adds this
                // method's own name.
                new LogDac().Usp_Web_Log_insert((int)EnumMgr.ErrorCode.frameworkExeption,
                                      new StackFrame(1, true).GetMethod().Name + "|" + new StackTrace().GetFrame(1).GetMethod().ReflectedType.Name,
                                      ex.Message, "Framework", "Exception", MethodBase.GetCurrentMethod().Name, "", "", "");

                // The out parameter must be assigned on every exit path; zero pages together with
                // a null table mark the failure.
                totalpage = 0;
                return null;
            }
        }

        /// <summary>
        /// Same flow as the exchangeable list but against the non-exchangeable procedure, with the
        /// same null table and zero-page result on failure.
        /// </summary>
        public DataTable usp_Web_Get_NonExchangeableCoin_List(int u_idx, int page, out int totalpage)
        {
            try
            {
                using (SqlDbAgent db = new SqlDbAgent())
                {
                    db.ConnectionString = DBCon;
                    db.CommandType = CommandType.StoredProcedure;
                    db.CommandText = "usp_Web_Get_NonExchangeableCoin_List";
                    db.ConnectionOpen();
                    db.Parameters.AddWithValue("@u_idx", u_idx);
                    db.Parameters.AddWithValue("@page", page);
                    db.Parameters.Add("@totalpage", SqlDbType.Int).Direction = ParameterDirection.Output;

                    DataTable dt = ExecuteDataTable(db);
                    totalpage = Convert.ToInt32(db.Parameters["@totalpage"].Value);
                    db.ConnectionClose();
                    return dt;
                }
            }
            catch (Exception ex)
            {
                new LogDac().Usp_Web_Log_insert((int)EnumMgr.ErrorCode.frameworkExeption,
                                      new StackFrame(1, true).GetMethod().Name + "|" + new StackTrace().GetFrame(1).GetMethod().ReflectedType.Name,
                                      ex.Message, "Framework", "Exception", MethodBase.GetCurrentMethod().Name, "", "", "");

                totalpage = 0;
                return null;
            }
        }

        /// <summary>
        /// 회원 코인 사용내역 조회
        /// </summary>
        /// <param name="u_idx">회원인덱스</param>
        /// <param name="shop_idx">가맹점 인덱스</param>
        /// <param name="page">페이지</param>
        /// <param name="totalpage">전체 페이지 수</param>
        public DataTable usp_Web_Get_ExchangeableCoin_History(int u_idx, int shop_idx, int page, out int totalpage)
        {
            // Adds shop_idx to the list inputs so the usage history can be narrowed to one shop;
            // paging and failure values match the list methods.
            try
            {
                using (SqlDbAgent db = new SqlDbAgent())
                {
                    db.ConnectionString = DBCon;
                    db.CommandType = CommandType.StoredProcedure;
                    db.CommandText = "usp_Web_Get_ExchangeableCoin_History";
                    db.ConnectionOpen();
                    db.Parameters.AddWithValue("@u_idx", u_idx);
                    db.Parameters.AddWithValue("@shop_idx", shop_idx);
                    db.Parameters.AddWithValue("@page", page);
                    db.Parameters.Add("@totalpage", SqlDbType.Int).Direction = ParameterDirection.Output;

                    DataTable dt = ExecuteDataTable(db);
                    totalpage = Convert.ToInt32(db.Parameters["@totalpage"].Value);
                    db.ConnectionClose();
                    return dt;
                }
            }
            catch (Exception ex)
            {
                new LogDac().Usp_Web_Log_insert((int)EnumMgr.ErrorCode.frameworkExeption,
                                      new StackFrame(1, true).GetMethod().Name + "|" + new StackTrace().GetFrame(1).GetMethod().ReflectedType.Name,
                                      ex.Message, "Framework", "Exception", MethodBase.GetCurrentMethod().Name, "", "", "");

                totalpage = 0;
                return null;
            }
        }

        public DataTable usp_Web_Get_NonExchangeableCoin_History(int u_idx, int shop_idx, int page, out int totalpage)
        {
            // Non-exchangeable counterpart of the history query above, with identical parameters,
            // the same paging output and the same null-on-failure contract.
            try
            {
                using (SqlDbAgent db = new SqlDbAgent())
                {
                    db.ConnectionString = DBCon;
                    db.CommandType = CommandType.StoredProcedure;
                    db.CommandText = "usp_Web_Get_NonExchangeableCoin_History";
                    db.ConnectionOpen();
                    db.Parameters.AddWithValue("@u_idx", u_idx);
                    db.Parameters.AddWithValue("@shop_idx", shop_idx);
                    db.Parameters.AddWithValue("@page", page);
                    db.Parameters.Add("@totalpage", SqlDbType.Int).Direction = ParameterDirection.Output;

                    DataTable dt = ExecuteDataTable(db);
                    totalpage = Convert.ToInt32(db.Parameters["@totalpage"].Value);
                    db.ConnectionClose();
                    return dt;
                }
            }
            catch (Exception ex)
            {
                new LogDac().Usp_Web_Log_insert((int)EnumMgr.ErrorCode.frameworkExeption,
                                      new StackFrame(1, true).GetMethod().Name + "|" + new StackTrace().GetFrame(1).GetMethod().ReflectedType.Name,
                                      ex.Message, "Framework", "Exception", MethodBase.GetCurrentMethod().Name, "", "", "");

                totalpage = 0;
                return null;
            }
        }

        /// <summary>
        /// 회원 환전 Default Ver.
        /// </summary>
        /// <param name="u_idx">회원인덱스</param>
        /// <param name="shop_idx">가맹점 인덱스</param>
        /// <param name="setMin">환전 분 단위</param>
        /// <param name="totalCoin">회원 총 코인</param>
        public int Usp_Web_Set_Coin_Exchange(int u_idx, int shop_idx, int setMin, out int exchangeCoin, out int totalCoin)
        {
            // The stored procedure decides the outcome and reports it in resultCode. This method
            // only relays that code, the coins exchanged and the member's new total; no check on
            // setMin or the balance happens here.
            try
            {
                using (SqlDbAgent db = new SqlDbAgent())
                {
                    db.ConnectionString = DBCon;
                    db.CommandType = CommandType.StoredProcedure;
                    db.CommandText = "Usp_Web_Set_Coin_Exchange";
                    db.ConnectionOpen();
                    db.Parameters.AddWithValue("@u_idx", u_idx);
                    db.Parameters.AddWithValue("@shop_idx", shop_idx);
                    db.Parameters.AddWithValue("@setMin", setMin);
                    // A non-query is used because the procedure's answer travels only through
                    // these three output parameters, not through rows.
                    db.Parameters.Add("@resultCode", SqlDbType.Int).Direction = ParameterDirection.Output;
                    db.Parameters.Add("@exchangeCoin", SqlDbType.Int).Direction = ParameterDirection.Output;
                    db.Parameters.Add("@totalCoin", SqlDbType.Int).Direction = ParameterDirection.Output;

                    ExecuteNonQuery(db);

                    var resultCode = Convert.ToInt32(db.Parameters["@resultCode"].Value);
                    exchangeCoin = Convert.ToInt32(db.Parameters["@exchangeCoin"].Value);
                    // Going through ToString turns a DBNull total into an empty string, which
                    // Convert.ToInt32 rejects with a FormatException, so a missing total also ends
                    // in the catch.
                    totalCoin = Convert.ToInt32(db.Parameters["@totalCoin"].Value.ToString());
                    db.ConnectionClose();
                    return resultCode;
                }
            }
            catch (Exception ex)
            {
                new LogDac().Usp_Web_Log_insert((int)EnumMgr.ErrorCode.frameworkExeption,
                                      new StackFrame(1, true).GetMethod().Name + "|" + new StackTrace().GetFrame(1).GetMethod().ReflectedType.Name,
                                      ex.Message, "Framework", "Exception", MethodBase.GetCurrentMethod().Name, "", "", "");

                // Both counts set to -1, together with the frameworkExeption code, mark a failure
                // inside this method rather than a result coming from the procedure.
                exchangeCoin = -1;
                totalCoin = -1;
                return (int)EnumMgr.ErrorCode.frameworkExeption;
            }
        }

        /// <summary>
        /// 이용 코인(shop password)
        /// </summary>
        public int Usp_Web_Set_Coin_Use_password(int u_idx, int shop_idx, string shop_password, int setCoin, out int totalCoin, out string shopName, out int shopIdx)
        {

            // Spends setCoin at the shop given by shop_idx and shop_password. The procedure
            // returns the result code, the remaining total, and the name and index of the shop it
            // matched.
            try
            {
                using (SqlDbAgent db = new SqlDbAgent())
                {
                    db.ConnectionString = DBCon;
                    db.CommandType = CommandType.StoredProcedure;
                    db.CommandText = "Usp_Web_Set_Coin_Use_password";
                    db.ConnectionOpen();
                    db.Parameters.AddWithValue("@u_idx", u_idx);
                    db.Parameters.AddWithValue("@shop_idx", shop_idx);
                    db.Parameters.AddWithValue("@shop_password", shop_password);
                    db.Parameters.AddWithValue("@setCoin", setCoin);
                    db.Parameters.Add("@resultCode", SqlDbType.Int).Direction = ParameterDirection.Output;
                    db.Parameters.Add("@totalCoin", SqlDbType.Int).Direction = ParameterDirection.Output;
                    // A variable-length output needs an explicit size; 100 characters is the most
                    // the shop name can bring back.
                    db.Parameters.Add("@shop_name", SqlDbType.NVarChar, 100).Direction = ParameterDirection.Output;
                    db.Parameters.Add("@shopIndex", SqlDbType.Int).Direction = ParameterDirection.Output;

                    ExecuteNonQuery(db);

                    var resultCode = Convert.ToInt32(db.Parameters["@resultCode"].Value);
                    totalCoin = Convert.ToInt32(db.Parameters["@totalCoin"].Value);
                    // ToString on a DBNull name gives an empty string rather than failing, so a
                    // missing name arrives as empty text instead of throwing.
                    shopName = db.Parameters["@shop_name"].Value.ToString();
                    shopIdx = Convert.ToInt32(db.Parameters["@shopIndex"].Value);
                    db.ConnectionClose();
                    return resultCode;
                }
            }
            catch (Exception ex)
            {
                new LogDac().Usp_Web_Log_insert((int)EnumMgr.ErrorCode.frameworkExeption,
                                      new StackFrame(1, true).GetMethod().Name + "|" + new StackTrace().GetFrame(1).GetMethod().ReflectedType.Name,
                                      ex.Message, "Framework", "Exception", MethodBase.GetCurrentMethod().Name, "", "", "");

                // Unlike the other methods this one logs and then rethrows, so callers must catch.
                // shopName is left unassigned because the throw ends the method.
                totalCoin = -1;
                shopIdx = -1;
                throw ex;
            }
        }

        /// <summary>
        /// 이용 코인(iBeacon)
        /// </summary>
        public int Usp_Web_Set_Coin_Use_Beacon(int u_idx, string beacon_uuid, string beacon_major, string beacon_minor, int setCoin, out int totalCoin, out string shopName, out int shopIdx)
        {

            // Identifies the shop by the beacon's uuid, major and minor strings instead of an
            // index and password. It returns the same four outputs as the password variant.
            try
            {
                using (SqlDbAgent db = new SqlDbAgent())
                {
                    db.ConnectionString = DBCon;
                    db.CommandType = CommandType.StoredProcedure;
                    db.CommandText = "Usp_Web_Set_Coin_Use_Beacon";
                    db.ConnectionOpen();
                    db.Parameters.AddWithValue("@u_idx", u_idx);
                    db.Parameters.AddWithValue("@beacon_uuid", beacon_uuid);
                    db.Parameters.AddWithValue("@beacon_major", beacon_major);
                    db.Parameters.AddWithValue("@beacon_minor", beacon_minor);
                    db.Parameters.AddWithValue("@setCoin", setCoin);
                    db.Parameters.Add("@resultCode", SqlDbType.Int).Direction = ParameterDirection.Output;
                    db.Parameters.Add("@totalCoin", SqlDbType.Int).Direction = ParameterDirection.Output;
                    db.Parameters.Add("@shop_name", SqlDbType.NVarChar, 100).Direction = ParameterDirection.Output;
                    db.Parameters.Add("@shopIndex", SqlDbType.Int).Direction = ParameterDirection.Output;

                    ExecuteNonQuery(db);

                    var resultCode = Convert.ToInt32(db.Parameters["@resultCode"].Value);
                    totalCoin = Convert.ToInt32(db.Parameters["@totalCoin"].Value.ToString());
                    shopName = db.Parameters["@shop_name"].Value.ToString();
                    shopIdx = Convert.ToInt32(db.Parameters["@shopIndex"].Value);
                    db.ConnectionClose();
                    return resultCode;
                }
            }
            catch (Exception ex)
            {
                new LogDac().Usp_Web_Log_insert((int)EnumMgr.ErrorCode.frameworkExeption,
                                      new StackFrame(1, true).GetMethod().Name + "|" + new StackTrace().GetFrame(1).GetMethod().ReflectedType.Name,
                                      ex.Message, "Framework", "Exception", MethodBase.GetCurrentMethod().Name, "", "", "");

                totalCoin = -1;
                // An empty name and a -1 index accompany the frameworkExeption code, so every out
                // value is set to a known placeholder on failure.
                shopName = "";
                shopIdx = -1;
                return (int)EnumMgr.ErrorCode.frameworkExeption;
            }
        }

    }
}
