/*
 * Wraps the Account database's stored procedures for beacon check-in, check-in refresh, check-out,
 * user setting updates and app version lookup. Every method follows the same sequence on a new
 * SqlDbAgent. It sets the connection string captured in the constructor, marks the command as a
 * stored procedure and opens the connection. It then adds the inputs, declares the output
 * parameters, executes through the DBAgentBase helpers and copies the outputs into out arguments.
 * On any exception the method logs through LogDac with the caller's method and class names. It
 * then returns EnumMgr.ErrorCode.frameworkExeption, or null for the table lookup, and sets its out
 * arguments to fixed fallback values.
 */
using System;
using System.Web;
using System.Data;
using System.Data.SqlClient;
using System.Diagnostics;
using System.Reflection;

using Velveria.Framework.Database;
using Velveria.Framework.Manager;
using Velveria.Framework.DataValue.Log;

namespace Velveria.Framework.DataValue.App
{
    /// <summary>
    /// AppDac
    /// </summary>
    public class AppDac : DBAgentBase
    {
        /// <summary>
        /// Connection string used by every method of an instance; it is filled once in the
        /// constructor and not reassigned afterwards.
        /// </summary>
        string DBCon = string.Empty;

        public AppDac()
        {
            // The string is captured at construction, so every later call on this instance reuses
            // this value rather than asking SettingMgr again.
            DBCon = SettingMgr.GetDBConn(EnumMgr.DB.Account);
        }
        /// <summary>
        /// 체크인 정보
        /// </summary>
        public int Usp_Web_Set_Check_Insert(int u_idx, string beacon_uuid, string Major, string Minor, string check_ip, string la, string lo, string gps_enable,
            out int shop_idx, out string nowDate, out string check_certkey, out string shop_name)
        {

            // Starts a check-in from the user, the seen beacon's UUID, Major and Minor, the client
            // IP, latitude and longitude text and the GPS flag. It returns shop_idx, the server
            // time, a check_certkey and the shop name. Update and Check_Out both take a
            // check_certkey argument, which callers can feed from this output. The return value is
            // the procedure's @ReturnCode, or the frameworkExeption code after an exception.
            try
            {
                // The using block disposes the agent even when an exception jumps to the catch
                // block; that disposal is the only cleanup on that path, because ConnectionClose
                // below is then skipped.
                using (SqlDbAgent objAgent = new SqlDbAgent())
                {
                    objAgent.ConnectionString = DBCon;
                    objAgent.CommandType = CommandType.StoredProcedure;
                    objAgent.CommandText = "Usp_Web_Set_Check_Insert";
                    objAgent.ConnectionOpen();

                    // AddWithValue infers the SQL types from the .NET values: u_idx goes as int
                    // and the rest as strings. A null string from the caller is passed on as
                    // given, not converted to DBNull here.
                    objAgent.Parameters.AddWithValue("@u_idx", u_idx);
                    objAgent.Parameters.AddWithValue("@beacon_uuid", beacon_uuid);
                    objAgent.Parameters.AddWithValue("@Major", Major);
                    objAgent.Parameters.AddWithValue("@Minor", Minor);
                    objAgent.Parameters.AddWithValue("@check_ip", check_ip);
                    objAgent.Parameters.AddWithValue("@la", la);
                    objAgent.Parameters.AddWithValue("@lo", lo);
                    objAgent.Parameters.AddWithValue("@gps_enable", gps_enable);

                    // Output parameters must be declared before execution so the procedure can
                    // assign them. Their values are only read after ExecuteNonQuery returns.
                    objAgent.Parameters.Add("@shop_idx", SqlDbType.Int, 4).Direction = ParameterDirection.Output;
                    objAgent.Parameters.Add("@nowDate", SqlDbType.DateTime, 4).Direction = ParameterDirection.Output;
                    // The size argument has no effect on the fixed-size Int and DateTime outputs;
                    // for these NVarChar outputs it caps the returned text at 50 characters.
                    objAgent.Parameters.Add("@check_certkey", SqlDbType.NVarChar, 50).Direction = ParameterDirection.Output;
                    objAgent.Parameters.Add("@shop_name", SqlDbType.NVarChar, 50).Direction = ParameterDirection.Output;

                    // The status code comes back as an ordinary output parameter named
                    // @ReturnCode, not as a ReturnValue-direction parameter.
                    objAgent.Parameters.Add("@ReturnCode", SqlDbType.Int, 4).Direction = ParameterDirection.Output;

                    // ExecuteNonQuery is inherited from DBAgentBase; the outputs below are read
                    // afterwards from objAgent's own parameter collection.
                    ExecuteNonQuery(objAgent);

                    object objShop_idx = objAgent.Parameters["@shop_idx"].Value;
                    // Convert.ToInt32 throws on DBNull, so if the procedure leaves @ReturnCode
                    // NULL, control goes to the catch block and the method returns the
                    // frameworkExeption code.
                    int resultCode = Convert.ToInt32(objAgent.Parameters["@ReturnCode"].Value);

                    // The provider gives DBNull for a NULL output, which means no shop: 0.
                    shop_idx = objShop_idx == null || objShop_idx == DBNull.Value ? 0 : Convert.ToInt32(objShop_idx);
                    // DateTime.ToString uses the current thread culture, so the text of nowDate
                    // depends on the server's culture. A NULL output becomes an empty string,
                    // because DBNull.ToString returns String.Empty.
                    nowDate = objAgent.Parameters["@nowDate"].Value.ToString();
                    check_certkey = objAgent.Parameters["@check_certkey"].Value.ToString();
                    shop_name = objAgent.Parameters["@shop_name"].Value.ToString();

                    // Reached only when nothing above has thrown.
                    objAgent.ConnectionClose();

                    return resultCode;
                }
            }
            catch (Exception ex)
            {
                LogDac objdac = new LogDac();
                // The log entry holds the error code, the calling method and its class joined as
                // "Method|Class" from stack frame 1, the exception message, two fixed category
                // strings and this method's own name.
                objdac.Usp_Web_Log_insert((int)EnumMgr.ErrorCode.frameworkExeption, new StackFrame(1, true).GetMethod().Name + "|" + new StackTrace().GetFrame(1).GetMethod().ReflectedType.Name, ex.Message, "Framework", "Exception", System.Reflection.MethodBase.GetCurrentMethod().Name);
                // On failure shop_idx is -1, which sets it apart from the 0 that a NULL shop gives
                // on success. nowDate and check_certkey are null, while shop_name is an empty
                // string.
                shop_idx = -1;
                nowDate = null;
                check_certkey = null;
                shop_name = string.Empty;
                return (int)EnumMgr.ErrorCode.frameworkExeption;
            }

        }

        /// <summary>
        /// 체크인 정보
        /// </summary>
        public int Usp_Web_Set_Check_Update(int u_idx, string beacon_uuid, string Major, string Minor, string check_ip, string check_certkey, string la, string lo, string gps_enable,
            out string exchange_yn, out int shop_idx, out string shop_name, out int setMin, out int TotalCheckMin, out int UserMin, out string nowDate,
            out int Exchangeable_Min, out int shop_coin_rate, out string open_exchange_popup, out string error)
        {

            // Refreshes a check-in using the insert's inputs plus check_certkey. It returns the
            // shop, several minute counters, the exchange flag, the coin rate and the popup value.
            // The return code is read from @resultCode, in lower case unlike the insert's
            // @ReturnCode. error is "" on success and holds the exception message on failure.
            try
            {
                using (SqlDbAgent objAgent = new SqlDbAgent())
                {
                    objAgent.ConnectionString = DBCon;
                    objAgent.CommandType = CommandType.StoredProcedure;
                    objAgent.CommandText = "Usp_Web_Set_Check_Update";
                    objAgent.ConnectionOpen();

                    objAgent.Parameters.AddWithValue("@u_idx", u_idx);
                    objAgent.Parameters.AddWithValue("@beacon_uuid", beacon_uuid);
                    objAgent.Parameters.AddWithValue("@Major", Major);
                    objAgent.Parameters.AddWithValue("@Minor", Minor);
                    objAgent.Parameters.AddWithValue("@check_ip", check_ip);
                    objAgent.Parameters.AddWithValue("@check_certkey", check_certkey);
                    objAgent.Parameters.AddWithValue("@la", la);
                    objAgent.Parameters.AddWithValue("@lo", lo);
                    objAgent.Parameters.AddWithValue("@gps_enable", gps_enable);

                    // Outputs are later looked up by these exact name strings, so a renamed
                    // parameter here must be renamed in the reads below as well.
                    objAgent.Parameters.Add("@shop_idx", SqlDbType.Int, 4).Direction = ParameterDirection.Output;
                    objAgent.Parameters.Add("@shop_name", SqlDbType.NVarChar, 50).Direction = ParameterDirection.Output;
                    objAgent.Parameters.Add("@setMin", SqlDbType.Int, 4).Direction = ParameterDirection.Output;
                    objAgent.Parameters.Add("@TotalCheckMin", SqlDbType.Int, 4).Direction = ParameterDirection.Output;
                    objAgent.Parameters.Add("@UserMin", SqlDbType.Int, 4).Direction = ParameterDirection.Output;
                    objAgent.Parameters.Add("@nowDate", SqlDbType.DateTime, 4).Direction = ParameterDirection.Output;
                    objAgent.Parameters.Add("@Exchangeable_Min", SqlDbType.Int, 4).Direction = ParameterDirection.Output;
                    objAgent.Parameters.Add("@shop_coin_rate", SqlDbType.Int, 4).Direction = ParameterDirection.Output;
                    objAgent.Parameters.Add("@open_exchange_popup", SqlDbType.NVarChar, 50).Direction = ParameterDirection.Output;

                    objAgent.Parameters.Add("@resultCode", SqlDbType.Int, 4).Direction = ParameterDirection.Output;
                    // Char of size 1, so exchange_yn comes back as a one-character string, or an
                    // empty one when NULL.
                    objAgent.Parameters.Add("@exchange_yn", SqlDbType.Char, 1).Direction = ParameterDirection.Output;

                    ExecuteNonQuery(objAgent);

                    // The integer outputs are first kept as objects so that a NULL can be detected
                    // before any conversion.
                    object objShop_idx = objAgent.Parameters["@shop_idx"].Value;
                    object objSetMin = objAgent.Parameters["@setMin"].Value;
                    object objTotalCheckMin = objAgent.Parameters["@TotalCheckMin"].Value;
                    object objUserMin = objAgent.Parameters["@UserMin"].Value;
                    object objExchangeable_Min = objAgent.Parameters["@Exchangeable_Min"].Value;
                    object objShop_coin_rate = objAgent.Parameters["@shop_coin_rate"].Value;

                    // If @resultCode is NULL, Convert.ToInt32 throws and the method returns
                    // through the catch block.
                    int resultCode = Convert.ToInt32(objAgent.Parameters["@resultCode"].Value);


                    //출력값은 널 유효성 체크함
                    shop_idx = string.IsNullOrEmpty(objShop_idx.ToString()) == false ? Convert.ToInt32(objAgent.Parameters["@shop_idx"].Value) : 0;
                    shop_name = objAgent.Parameters["@shop_name"].Value.ToString();
                    // NULL is detected through the text: DBNull.ToString() is "", which gives 0.
                    // For example, a @setMin of 30 gives "30", which is non-empty, so the
                    // parameter value is converted to 30.
                    setMin = string.IsNullOrEmpty(objSetMin.ToString()) == false ? Convert.ToInt32(objAgent.Parameters["@setMin"].Value) : 0;
                    TotalCheckMin = string.IsNullOrEmpty(objTotalCheckMin.ToString()) == false ? Convert.ToInt32(objAgent.Parameters["@TotalCheckMin"].Value) : 0;
                    UserMin = string.IsNullOrEmpty(objUserMin.ToString()) == false ? Convert.ToInt32(objAgent.Parameters["@UserMin"].Value) : 0;
                    // Culture-dependent text of the DateTime output, or an empty string when it is
                    // NULL.
                    nowDate = objAgent.Parameters["@nowDate"].Value.ToString();
                    Exchangeable_Min = string.IsNullOrEmpty(objExchangeable_Min.ToString()) == false ? Convert.ToInt32(objAgent.Parameters["@Exchangeable_Min"].Value) : 0;
                    shop_coin_rate = string.IsNullOrEmpty(objShop_coin_rate.ToString()) == false ? Convert.ToInt32(objAgent.Parameters["@shop_coin_rate"].Value) : 0;
                    open_exchange_popup = objAgent.Parameters["@open_exchange_popup"].Value.ToString();

                    exchange_yn = objAgent.Parameters["@exchange_yn"].Value.ToString();

                    objAgent.ConnectionClose();

                    // error is only filled on failure; an empty string means the call completed,
                    // whatever the resultCode says.
                    error = "";
                    return resultCode;
                }
            }
            catch (Exception ex)
            {
                LogDac objdac = new LogDac();
                objdac.Usp_Web_Log_insert((int)EnumMgr.ErrorCode.frameworkExeption, new StackFrame(1, true).GetMethod().Name + "|" + new StackTrace().GetFrame(1).GetMethod().ReflectedType.Name, ex.Message, "Framework", "Exception", System.Reflection.MethodBase.GetCurrentMethod().Name);
                // Integer outputs fall back to -1, distinct from the 0 used for NULL on success.
                // String outputs fall back to "", so this method never hands back null strings.
                shop_idx = -1;
                shop_name = "";
                setMin = -1;
                TotalCheckMin = -1;
                UserMin = -1;
                nowDate = "";
                Exchangeable_Min = -1;
                shop_coin_rate = -1;
                open_exchange_popup = "";
                // Among the methods here, only this one returns the exception text to its caller;
                // the others only log it.
                error = ex.Message;
                exchange_yn = "";
                return (int)EnumMgr.ErrorCode.frameworkExeption;
            }

        }

        /// <summary>
        /// 체크인 정보 - 나가기
        /// </summary>
        public int Usp_Web_Set_Check_Out(int u_idx, string beacon_uuid, string Major, string Minor, string check_ip, string check_certkey, string la, string lo, string gps_enable,
            out string exchange_yn, out int shop_idx, out string shop_name, out int setMin, out int TotalCheckMin, out int UserMin, out string nowDate,
            out int Exchangeable_Min, out string open_exchange_popup)
        {

            // Ends a check-in with the same inputs as the update and mostly the same outputs,
            // without shop_coin_rate and without an error text. The result code is read from
            // @ReturnCode, the name the insert uses.
            try
            {
                using (SqlDbAgent objAgent = new SqlDbAgent())
                {
                    objAgent.ConnectionString = DBCon;
                    objAgent.CommandType = CommandType.StoredProcedure;
                    objAgent.CommandText = "Usp_Web_Set_Check_Out";
                    objAgent.ConnectionOpen();

                    objAgent.Parameters.AddWithValue("@u_idx", u_idx);
                    objAgent.Parameters.AddWithValue("@beacon_uuid", beacon_uuid);
                    objAgent.Parameters.AddWithValue("@Major", Major);
                    objAgent.Parameters.AddWithValue("@Minor", Minor);
                    objAgent.Parameters.AddWithValue("@check_ip", check_ip);
                    objAgent.Parameters.AddWithValue("@check_certkey", check_certkey);
                    objAgent.Parameters.AddWithValue("@la", la);
                    objAgent.Parameters.AddWithValue("@lo", lo);
                    objAgent.Parameters.AddWithValue("@gps_enable", gps_enable);




                    // As in the update, the outputs are read back by these name strings after
                    // execution, so the names here and in the reads must stay identical.
                    objAgent.Parameters.Add("@shop_idx", SqlDbType.Int, 4).Direction = ParameterDirection.Output;
                    objAgent.Parameters.Add("@shop_name", SqlDbType.NVarChar, 50).Direction = ParameterDirection.Output;
                    objAgent.Parameters.Add("@setMin", SqlDbType.Int, 4).Direction = ParameterDirection.Output;
                    objAgent.Parameters.Add("@TotalCheckMin", SqlDbType.Int, 4).Direction = ParameterDirection.Output;
                    objAgent.Parameters.Add("@UserMin", SqlDbType.Int, 4).Direction = ParameterDirection.Output;
                    objAgent.Parameters.Add("@nowDate", SqlDbType.DateTime, 4).Direction = ParameterDirection.Output;
                    objAgent.Parameters.Add("@Exchangeable_Min", SqlDbType.Int, 4).Direction = ParameterDirection.Output;
                    objAgent.Parameters.Add("@open_exchange_popup", SqlDbType.NVarChar, 50).Direction = ParameterDirection.Output;

                    objAgent.Parameters.Add("@ReturnCode", SqlDbType.Int, 4).Direction = ParameterDirection.Output;
                    objAgent.Parameters.Add("@exchange_yn", SqlDbType.Char, 1).Direction = ParameterDirection.Output;

                    ExecuteNonQuery(objAgent);

                    // Kept as objects so the NULL test below can run before Convert.ToInt32, which
                    // throws on DBNull.
                    object objShop_idx = objAgent.Parameters["@shop_idx"].Value;
                    object objSetMin = objAgent.Parameters["@setMin"].Value;
                    object objTotalCheckMin = objAgent.Parameters["@TotalCheckMin"].Value;
                    object objUserMin = objAgent.Parameters["@UserMin"].Value;
                    object objExchangeable_Min = objAgent.Parameters["@Exchangeable_Min"].Value;

                    int resultCode = Convert.ToInt32(objAgent.Parameters["@ReturnCode"].Value);

                    //출력값은 널 유효성 체크함
                    shop_idx = string.IsNullOrEmpty(objShop_idx.ToString()) == false ? Convert.ToInt32(objAgent.Parameters["@shop_idx"].Value) : 0;
                    shop_name = objAgent.Parameters["@shop_name"].Value.ToString();
                    // Same NULL rule as the update: an empty ToString result gives 0, so a NULL
                    // setMin and a stored 0 look the same to the caller.
                    setMin = string.IsNullOrEmpty(objSetMin.ToString()) == false ? Convert.ToInt32(objAgent.Parameters["@setMin"].Value) : 0;
                    TotalCheckMin = string.IsNullOrEmpty(objTotalCheckMin.ToString()) == false ? Convert.ToInt32(objAgent.Parameters["@TotalCheckMin"].Value) : 0;
                    UserMin = string.IsNullOrEmpty(objUserMin.ToString()) == false ? Convert.ToInt32(objAgent.Parameters["@UserMin"].Value) : 0;
                    nowDate = objAgent.Parameters["@nowDate"].Value.ToString();
                    Exchangeable_Min = string.IsNullOrEmpty(objExchangeable_Min.ToString()) == false ? Convert.ToInt32(objAgent.Parameters["@Exchangeable_Min"].Value) : 0;
                    open_exchange_popup = objAgent.Parameters["@open_exchange_popup"].Value.ToString();

                    // One character from the Char(1) output, or an empty string when NULL.
                    exchange_yn = objAgent.Parameters["@exchange_yn"].Value.ToString();

                    objAgent.ConnectionClose();

                    return resultCode;
                }

            }
            catch (Exception ex)
            {
                LogDac objdac = new LogDac();
                objdac.Usp_Web_Log_insert((int)EnumMgr.ErrorCode.frameworkExeption, new StackFrame(1, true).GetMethod().Name + "|" + new StackTrace().GetFrame(1).GetMethod().ReflectedType.Name, ex.Message, "Framework", "Exception", System.Reflection.MethodBase.GetCurrentMethod().Name);
                // Unlike the update, the string outputs fall back to null here, so callers must
                // handle null strings on failure.
                shop_idx = -1;
                shop_name = null;
                setMin = -1;
                TotalCheckMin = -1;
                UserMin = -1;
                nowDate = null;
                Exchangeable_Min = -1;
                open_exchange_popup = null;
                exchange_yn = null;
                return (int)EnumMgr.ErrorCode.frameworkExeption;
            }
        }

        /// <summary>
        /// 사용자 설정 정보 업데이트
        /// </summary>
        public int Usp_Web_Set_User_Config_Update(int u_idx, string isNotice, string isPush, string isAutoExchangeCoin, string isAutoCheckin)
        {
            // Writes four setting flags, passed as strings, for u_idx and returns the procedure's
            // @ResultCode, or the frameworkExeption code if anything throws.
            try
            {
                using (SqlDbAgent objAgent = new SqlDbAgent())
                {

                    objAgent.ConnectionString = DBCon;
                    objAgent.CommandType = CommandType.StoredProcedure;
                    objAgent.CommandText = "Usp_Web_Set_User_Config_Update";
                    objAgent.ConnectionOpen();

                    objAgent.Parameters.AddWithValue("@u_idx", u_idx);
                    objAgent.Parameters.AddWithValue("@isNotice", isNotice);
                    objAgent.Parameters.AddWithValue("@isPush", isPush);
                    objAgent.Parameters.AddWithValue("@isAutoExchangeCoin", isAutoExchangeCoin);
                    objAgent.Parameters.AddWithValue("@isAutoCheckin", isAutoCheckin);

                    // This method spells the code parameter @ResultCode; each method here must use
                    // the spelling its own procedure declares.
                    objAgent.Parameters.Add("@ResultCode", SqlDbType.Int, 4).Direction = ParameterDirection.Output;

                    ExecuteNonQuery(objAgent);

                    // A NULL @ResultCode makes Convert.ToInt32 throw, and the caller gets the
                    // frameworkExeption code instead.
                    int resultCode = Convert.ToInt32(objAgent.Parameters["@ResultCode"].Value);

                    // No ConnectionClose call comes before this return; the agent is released only
                    // by the using block's disposal.
                    return resultCode;
                }
            }
            catch (Exception ex)
            {
                LogDac objdac = new LogDac();
                objdac.Usp_Web_Log_insert((int)EnumMgr.ErrorCode.frameworkExeption, new StackFrame(1, true).GetMethod().Name + "|" + new StackTrace().GetFrame(1).GetMethod().ReflectedType.Name, ex.Message, "Framework", "Exception", System.Reflection.MethodBase.GetCurrentMethod().Name);
                return (int)EnumMgr.ErrorCode.frameworkExeption;
            }
        }

        /// <summary>
        /// 버전 확인
        /// </summary>
        public DataTable Usp_Web_Get_AppVersionCheck(string os_type)
        {
            // Looks up version rows for one os_type and returns the table as ExecuteDataTable
            // produces it. The method returns null after any exception, so callers must check for
            // null before reading rows.
            try
            {
                using (SqlDbAgent objAgent = new SqlDbAgent())
                {
                    objAgent.ConnectionString = DBCon;
                    objAgent.CommandType = CommandType.StoredProcedure;
                    objAgent.CommandText = "Usp_Web_Get_AppVersionCheck";
                    objAgent.ConnectionOpen();

                    objAgent.Parameters.AddWithValue("@os_type", os_type);

                    // No output parameters are declared; everything the caller receives is in this
                    // table.
                    DataTable dt = ExecuteDataTable(objAgent);

                    objAgent.ConnectionClose();

                    return dt;

                }
            }
            catch (Exception ex)
            {
                LogDac objdac = new LogDac();
                objdac.Usp_Web_Log_insert((int)EnumMgr.ErrorCode.frameworkExeption, new StackFrame(1, true).GetMethod().Name + "|" + new StackTrace().GetFrame(1).GetMethod().ReflectedType.Name, ex.Message, "Framework", "Exception", System.Reflection.MethodBase.GetCurrentMethod().Name);
                return null;
            }
        }        
    }
}
