/*
 * Wraps the account database's stored procedures for phone verification, sign-up, temporary users,
 * login, profile changes, leaving, a hold by phone, zip code lookup and temporary passwords. Every
 * public method follows one path: it builds a new SqlDbAgent from the connection string fetched in
 * the constructor and names a procedure identical to the method's own name. It then opens the
 * connection, binds inputs, declares outputs, runs the command through a base-class helper, and
 * reads the outputs back as a result code, out values or a DataTable. The connection string is the
 * only state shared between calls, so methods can be called in any order on one instance. When an
 * exception escapes, the failure is logged through LogDac and the method returns the
 * frameworkExeption code or null, with its out values set to fixed defaults.
 */
using System;
using System.Data;
using System.Diagnostics;
using System.Reflection;
using System.Web;
using Velveria.Framework.DataValue.Log;
using Velveria.Framework.DataValue.User;
using Velveria.Framework.Database;
using Velveria.Framework.Manager;

namespace Velveria.Framework.DataValue.User
{
    /// <summary>
    /// Inherits ExecuteDataset, ExecuteDataTable and ExecuteNonQuery from DBAgentBase, and each
    /// method here uses one of them to run its command. No connection is held between calls; each
    /// method opens and disposes its own agent.
    /// </summary>
    public class UserDac : DBAgentBase
    {
        /// <summary>
        /// Connection string for the Account database, empty until the constructor assigns it;
        /// every method copies it into the agent it creates.
        /// </summary>
        string DBCon = string.Empty;

        public UserDac()
        {
            // Resolved once per instance, so a setting change is seen only by UserDac objects
            // created after it.
            DBCon = Velveria.Framework.Manager.SettingMgr.GetDBConn(EnumMgr.DB.Account);
        }


        #region 인증 관련

        /// <summary>
        /// 인증 정보 입력
        /// </summary>
        /// <param name="auth_Type"></param>
        /// <param name="auth_phone"></param>
        /// <param name="auth_num"></param>
        /// <param name="auth_idx"></param>
        /// <param name="auth_count"></param>
        /// <param name="block_endDate"></param>
        /// <returns></returns>
        public int Usp_Web_Set_Auth_Insert(int auth_Type, string auth_phone, string auth_num, out int auth_idx, out int auth_count, out string block_endDate)
        {
            // Sends the verification type, phone and number, and returns the procedure's
            // resultCode as is. The procedure's index, attempt count and block end time come back
            // through the out parameters.
            try
            {
                // CommandText must equal the procedure name exactly; the using block disposes the
                // agent whether the body returns or throws.
                using (Database.SqlDbAgent iDac = new Database.SqlDbAgent(){ ConnectionString = DBCon, CommandType = CommandType.StoredProcedure, CommandText = "Usp_Web_Set_Auth_Insert"})
                {
					// Opened before the parameters are bound and the command runs; every method in
					// this class keeps that order.
					iDac.ConnectionOpen();
                    iDac.Parameters.AddWithValue("@auth_Type", auth_Type);
                    iDac.Parameters.AddWithValue("@auth_phone", auth_phone);
                    iDac.Parameters.AddWithValue("@auth_num", auth_num);
					// Output parameters must be declared before execution, and their names must
					// match the procedure's, or the reads below find nothing to convert.
					iDac.Parameters.Add("@auth_idx", SqlDbType.Int, 4).Direction = ParameterDirection.Output;
                    iDac.Parameters.Add("@resultCode", SqlDbType.Int, 4).Direction = ParameterDirection.Output;
                    iDac.Parameters.Add("@auth_count", SqlDbType.Int, 4).Direction = ParameterDirection.Output;
                    // Declared as DateTime but handed to the caller as text after conversion
                    // below.
                    iDac.Parameters.Add("@block_endDate", SqlDbType.DateTime, 4).Direction = ParameterDirection.Output;

					// Only the output parameters are used afterwards, and they are read only after
					// this call returns, once the procedure has set them.
					ExecuteDataset(iDac);

					// Convert.ToInt32 turns a null value into 0 but throws on DBNull, which sends
					// the call into the catch path and its error code.
					auth_idx = Convert.ToInt32(iDac.Parameters["@auth_idx"].Value);
                    int resultCode = Convert.ToInt32(iDac.Parameters["@resultCode"].Value);
                    auth_count = Convert.ToInt32(iDac.Parameters["@auth_count"].Value);
                    // A DateTime value becomes text in the current culture's default format, while
                    // DBNull becomes an empty string, so callers can't tell an empty value from a
                    // missing one.
                    block_endDate = iDac.Parameters["@block_endDate"].Value.ToString();

					// Skipped if anything above throws; in that case only the using block's
					// Dispose runs.
					iDac.ConnectionClose();

                    // The procedure's code is passed through unchanged; its meaning is defined by
                    // the procedure, not here.
                    return resultCode;
                }
            }
            catch (Exception e)
            {
                // Frame 1 is this method's direct caller, so the logged source reads
                // "CallerMethod|CallerType", followed by the exception message, the fixed tags
                // "Framework" and "Exception", this method's own name and three blank fields. Only
                // e.Message is logged, not the stack trace.
                new LogDac().Usp_Web_Log_insert((int)EnumMgr.ErrorCode.frameworkExeption, new StackFrame(1, true).GetMethod().Name + "|" + new StackTrace().GetFrame(1).GetMethod().ReflectedType.Name, e.Message, "Framework", "Exception", MethodBase.GetCurrentMethod().Name, "", "", "");

                // The language requires every out parameter to be assigned on every return path,
                // so the catch sets 0, 0 and an empty string.
                auth_idx = 0;
                auth_count = 0;
                block_endDate = string.Empty;

                // Callers can tell a local exception from a procedure result only by comparing
                // with this enum value.
                return (int)EnumMgr.ErrorCode.frameworkExeption;
            }
        }


        /// <summary>
        /// 인증 받은 코드 완료 처리
        /// </summary>
        /// <param name="auth_idx"></param>
        /// <param name="auth_phone"></param>
        /// <param name="auth_num"></param>
        /// <param name="auth_count"></param>
        /// <param name="block_endDate"></param>
        /// <returns></returns>
        public int Usp_Web_Set_Auth_CheckProcess(int auth_idx, string auth_type, string auth_phone, string auth_num, out int auth_count, out string block_endDate)
        {
            // Sends the index together with type, phone and number. Unlike the insert method,
            // auth_type arrives as a string, so AddWithValue binds it as text rather than an
            // integer.
            try
            {
                using (Database.SqlDbAgent iDac = new Database.SqlDbAgent() { ConnectionString = DBCon, CommandType = CommandType.StoredProcedure, CommandText = "Usp_Web_Set_Auth_CheckProcess" })
                {
					iDac.ConnectionOpen();
                    iDac.Parameters.AddWithValue("@auth_idx", auth_idx);
                    iDac.Parameters.AddWithValue("@auth_type", auth_type);
                    iDac.Parameters.AddWithValue("@auth_phone", auth_phone);
                    iDac.Parameters.AddWithValue("@auth_num", auth_num);
                    // Three outputs here, not the insert's four: no new index is returned, only
                    // the code, the count and the block end time.
                    iDac.Parameters.Add("@resultCode", SqlDbType.Int, 4).Direction = ParameterDirection.Output;
                    iDac.Parameters.Add("@auth_count", SqlDbType.Int, 4).Direction = ParameterDirection.Output;
                    iDac.Parameters.Add("@block_endDate", SqlDbType.DateTime, 4).Direction = ParameterDirection.Output;

					// The outputs below are meaningful only after this returns.
					ExecuteDataset(iDac);

                    int resultCode = Convert.ToInt32(iDac.Parameters["@resultCode"].Value);
                    auth_count = Convert.ToInt32(iDac.Parameters["@auth_count"].Value);
                    // Same conversion as in the insert method: a DateTime in culture format, or an
                    // empty string for DBNull.
                    block_endDate = iDac.Parameters["@block_endDate"].Value.ToString();

					iDac.ConnectionClose();

                    return resultCode;
                }
            }
            catch (Exception e)
            {
                new LogDac().Usp_Web_Log_insert((int)EnumMgr.ErrorCode.frameworkExeption, new StackFrame(1, true).GetMethod().Name + "|" + new StackTrace().GetFrame(1).GetMethod().ReflectedType.Name, e.Message, "Framework", "Exception", MethodBase.GetCurrentMethod().Name, "", "", "");

                // Out defaults for the failure path, the same values the insert method uses.
                auth_count = 0;
                block_endDate = string.Empty;

                return (int)EnumMgr.ErrorCode.frameworkExeption;
            }
        }

        /// <summary>
        /// 인증 검사 중 인덱스로 확인
        /// </summary>
        /// <param name="auth_idx"></param>
        /// <param name="auth_phone"></param>
        /// <param name="auth_num"></param>
        /// <returns></returns>
        public int Usp_Web_Get_Auth_Check(int auth_idx, string auth_phone, string auth_num)
        {
            // Checks an index, phone and number combination and reports the outcome only as a
            // result code, with no out values.
            try
            {
                using (Database.SqlDbAgent iDac = new Database.SqlDbAgent() { ConnectionString = DBCon, CommandType = CommandType.StoredProcedure, CommandText = "Usp_Web_Get_Auth_Check" })
                {
					iDac.ConnectionOpen();
                    iDac.Parameters.AddWithValue("@auth_idx", auth_idx);
                    iDac.Parameters.AddWithValue("@auth_phone", auth_phone);
                    iDac.Parameters.AddWithValue("@auth_num", auth_num);
                    iDac.Parameters.Add("@resultCode", SqlDbType.Int, 4).Direction = ParameterDirection.Output;

					// Runs through the DataTable helper, but the outcome is taken solely from
					// @resultCode below.
					ExecuteDataTable(iDac);

                    // A DBNull code throws here and the method returns the frameworkExeption code
                    // instead.
                    int resultCode = Convert.ToInt32(iDac.Parameters["@resultCode"].Value);
					iDac.ConnectionClose();

                    return resultCode;
                }
            }
            catch (Exception e)
            {
                new LogDac().Usp_Web_Log_insert((int)EnumMgr.ErrorCode.frameworkExeption, new StackFrame(1, true).GetMethod().Name + "|" + new StackTrace().GetFrame(1).GetMethod().ReflectedType.Name, e.Message, "Framework", "Exception", MethodBase.GetCurrentMethod().Name, "", "", "");

                // No out parameters to reset, so the failure path only logs and returns the error
                // code.
                return (int)EnumMgr.ErrorCode.frameworkExeption;
            }
        }

        #endregion

        #region 사용자 관련

        /// <summary>
        /// 사용자 정보 반환
        /// </summary>
        /// <param name="phone"></param>
        /// <returns></returns>
        public DataTable Usp_Web_Get_Userinfo_By_phone(string phone)
        {
            // Returns the procedure's table for the given phone. Because an exception yields null
            // rather than a table, callers need a null check before touching Rows.
            try
            {
                using (Database.SqlDbAgent iDac = new Database.SqlDbAgent() { ConnectionString = DBCon, CommandType = CommandType.StoredProcedure, CommandText = "Usp_Web_Get_Userinfo_By_phone" })
                {
					iDac.ConnectionOpen();
                    iDac.Parameters.AddWithValue("@phone", phone);
					// The table is returned as the helper built it, with no filtering or row
					// check.
					DataTable dt = ExecuteDataTable(iDac);
                    iDac.ConnectionClose();

                    return dt;
                }
            }
            catch (Exception e)
            {
                new LogDac().Usp_Web_Log_insert((int)EnumMgr.ErrorCode.frameworkExeption, new StackFrame(1, true).GetMethod().Name + "|" + new StackTrace().GetFrame(1).GetMethod().ReflectedType.Name, e.Message, "Framework", "Exception", MethodBase.GetCurrentMethod().Name, "", "", "");

                // Null marks failure; a lookup that matches nothing is returned as whatever table
                // the helper produced.
                return null;
            }
        }

        /// <summary>
        /// 사용자 정보 반환
        /// </summary>
        /// <param name="u_idx"></param>
        /// <returns></returns>
        public DataTable Usp_Web_Get_Userinfo_By_idx(int u_idx)
        {
            // Same shape as the phone lookup, keyed by the integer user index.
            try
            {
                using (Database.SqlDbAgent iDac = new Database.SqlDbAgent() { ConnectionString = DBCon, CommandType = CommandType.StoredProcedure, CommandText = "Usp_Web_Get_Userinfo_By_idx" })
                {
					iDac.ConnectionOpen();
                    iDac.Parameters.AddWithValue("@u_idx", u_idx);
					DataTable dt = ExecuteDataTable(iDac);
                    iDac.ConnectionClose();

                    return dt;
                }
            }
            catch (Exception e)
            {
                new LogDac().Usp_Web_Log_insert((int)EnumMgr.ErrorCode.frameworkExeption, new StackFrame(1, true).GetMethod().Name + "|" + new StackTrace().GetFrame(1).GetMethod().ReflectedType.Name, e.Message, "Framework", "Exception", MethodBase.GetCurrentMethod().Name, "", "", "");

                // Null on any exception, as in the phone lookup.
                return null;
            }
        }

        #region 가입 관련

        /// <summary>
        /// 사용자 정보 입력
        /// </summary>
        /// <param name="pwd"></param>
        /// <param name="phone"></param>
        /// <param name="birth_year"></param>
        /// <param name="birth_month"></param>
        /// <param name="birth_day"></param>
        /// <param name="email"></param>
        /// <param name="sex"></param>
        /// <param name="addr"></param>
        /// <param name="device_id"></param>
        /// <param name="app_id"></param>
        /// <param name="os_type"></param>
        /// <param name="u_idx"></param>
        /// <returns></returns>
        public int  Usp_Web_Set_Userinfo_Insert(string pwd, string phone, string birth_year, string birth_month, string birth_day, string email, string sex, string addr, string device_id, string app_id, string os_type, out int u_idx)
        {

            // Passes eleven text inputs to the procedure as given, with no validation or trimming.
            // The birth date parts stay separate strings, and the password is sent exactly as
            // received.
            try
            {
                using (Database.SqlDbAgent iDac = new Database.SqlDbAgent() { ConnectionString = DBCon, CommandType = CommandType.StoredProcedure, CommandText = "Usp_Web_Set_Userinfo_Insert" })
                {
					iDac.ConnectionOpen();
                    iDac.Parameters.AddWithValue("@pwd", pwd);
                    iDac.Parameters.AddWithValue("@phone", phone);
                    iDac.Parameters.AddWithValue("@birth_year", birth_year);
                    iDac.Parameters.AddWithValue("@birth_month", birth_month);
                    iDac.Parameters.AddWithValue("@birth_day", birth_day);
                    iDac.Parameters.AddWithValue("@email", email);
                    iDac.Parameters.AddWithValue("@sex", sex);
                    iDac.Parameters.AddWithValue("@addr", addr);
                    iDac.Parameters.AddWithValue("@device_id", device_id);
                    iDac.Parameters.AddWithValue("@app_id", app_id);
                    iDac.Parameters.AddWithValue("@os_type", os_type);
                    // Two outputs: the procedure's code and the new user's index.
                    iDac.Parameters.Add("@resultCode", SqlDbType.Int, 4).Direction = ParameterDirection.Output;
                    iDac.Parameters.Add("@u_idx", SqlDbType.Int, 4).Direction = ParameterDirection.Output;
					// Runs as a non-query: no result set is expected, only the output parameters.
					ExecuteNonQuery(iDac);

                    int resultCode = Convert.ToInt32(iDac.Parameters["@resultCode"].Value);
                    // Read after the code; if either value is DBNull, the conversion throws and
                    // both outputs fall back to the failure defaults.
                    u_idx = Convert.ToInt32(iDac.Parameters["@u_idx"].Value);
					iDac.ConnectionClose();

                    return resultCode;
                }
            }
            catch (Exception e)
            {
                new LogDac().Usp_Web_Log_insert((int)EnumMgr.ErrorCode.frameworkExeption, new StackFrame(1, true).GetMethod().Name + "|" + new StackTrace().GetFrame(1).GetMethod().ReflectedType.Name, e.Message, "Framework", "Exception", MethodBase.GetCurrentMethod().Name, "", "", "");

                // u_idx becomes 0 on failure, so on this path 0 means no user was created.
                u_idx = 0;
                return (int)EnumMgr.ErrorCode.frameworkExeption;
            }
        }


        /// <summary>
        /// 임시 사용자 입력(app)
        /// </summary>
        /// <param name="device_id"></param>
        /// <param name="app_id"></param>
        /// <param name="os_type"></param>
        /// <param name="resultCode"></param>
        /// <param name="u_idx"></param>
        /// <returns></returns>
        public DataTable Usp_Web_Set_Userinfo_Tempuser_Insert(string device_id, string app_id, string os_type, out int resultCode, out int u_idx)
        {
            // Returns a table and also hands back the code and index through out parameters. On
            // failure all three carry the failure state: null, frameworkExeption and 0.
            try
            {
                using (Database.SqlDbAgent iDac = new Database.SqlDbAgent() { ConnectionString = DBCon, CommandType = CommandType.StoredProcedure, CommandText = "Usp_Web_Set_Userinfo_Tempuser_Insert" })
                {
					iDac.ConnectionOpen();
                    iDac.Parameters.AddWithValue("@device_id", device_id);
                    iDac.Parameters.AddWithValue("@app_id", app_id);
                    iDac.Parameters.AddWithValue("@os_type", os_type);
                    iDac.Parameters.Add("@resultCode", SqlDbType.Int, 4).Direction = ParameterDirection.Output;
                    iDac.Parameters.Add("@u_idx", SqlDbType.Int, 4).Direction = ParameterDirection.Output;
					// The outputs are read only after the table has been filled.
					DataTable dt = ExecuteDataTable(iDac);

                    resultCode = Convert.ToInt32(iDac.Parameters["@resultCode"].Value);
                    u_idx = Convert.ToInt32(iDac.Parameters["@u_idx"].Value);
					iDac.ConnectionClose();

                    return dt;
                }
            }
            catch (Exception e)
            {
                new LogDac().Usp_Web_Log_insert((int)EnumMgr.ErrorCode.frameworkExeption, new StackFrame(1, true).GetMethod().Name + "|" + new StackTrace().GetFrame(1).GetMethod().ReflectedType.Name, e.Message, "Framework", "Exception", MethodBase.GetCurrentMethod().Name, "", "", "");

                // The error code goes into the out parameter as well, since the return slot is
                // taken by the table.
                resultCode = (int)EnumMgr.ErrorCode.frameworkExeption;
                u_idx = 0;
                return null;
            }
        }


        /// <summary>
        /// 임시 사용자 정식회원 전환
        /// </summary>
        /// <param name="u_idx"></param>
        /// <param name="pwd"></param>
        /// <param name="phone"></param>
        /// <param name="birth_year"></param>
        /// <param name="birth_month"></param>
        /// <param name="birth_day"></param>
        /// <param name="email"></param>
        /// <param name="sex"></param>
        /// <param name="addr"></param>
        /// <param name="device_id"></param>
        /// <param name="app_id"></param>
        /// <param name="os_type"></param>
        /// <returns></returns>
        public int Usp_Web_Set_Userinfo_Tempuser_Join(int u_idx, string pwd, string phone, string birth_year, string birth_month, string birth_day, string email, string sex, string addr, string device_id, string app_id, string os_type)
        {
            // Starts at 0, but both the success and failure paths overwrite it before returning.
            int resultcode = 0;

            // Sends the temporary user's index with the same profile fields the full sign-up
            // takes, and returns only the procedure's code.
            try
            {
                using (Database.SqlDbAgent iDac = new Database.SqlDbAgent() { ConnectionString = DBCon, CommandType = CommandType.StoredProcedure, CommandText = "Usp_Web_Set_Userinfo_Tempuser_Join" })
                {
					iDac.ConnectionOpen();
                    iDac.Parameters.AddWithValue("@u_idx", u_idx);
                    iDac.Parameters.AddWithValue("@pwd", pwd);
                    iDac.Parameters.AddWithValue("@phone", phone);
                    iDac.Parameters.AddWithValue("@birth_year", birth_year);
                    iDac.Parameters.AddWithValue("@birth_month", birth_month);
                    iDac.Parameters.AddWithValue("@birth_day", birth_day);
                    iDac.Parameters.AddWithValue("@email", email);
                    iDac.Parameters.AddWithValue("@sex", sex);
                    iDac.Parameters.AddWithValue("@addr", addr);
                    iDac.Parameters.AddWithValue("@device_id", device_id);
                    iDac.Parameters.AddWithValue("@app_id", app_id);
                    iDac.Parameters.AddWithValue("@os_type", os_type);
                    // A single output; nothing besides the code comes back from this procedure.
                    iDac.Parameters.Add("@resultCode", SqlDbType.Int, 4).Direction = ParameterDirection.Output;
					// The table produced here is not returned; only @resultCode is read.
					ExecuteDataset(iDac);

                    resultcode = Convert.ToInt32(iDac.Parameters["@resultCode"].Value);
					iDac.ConnectionClose();

                    return resultcode;
                }
            }
            catch (Exception e)
            {
                new LogDac().Usp_Web_Log_insert((int)EnumMgr.ErrorCode.frameworkExeption, new StackFrame(1, true).GetMethod().Name + "|" + new StackTrace().GetFrame(1).GetMethod().ReflectedType.Name, e.Message, "Framework", "Exception", MethodBase.GetCurrentMethod().Name, "", "", "");

                // No out parameters exist, so the failure path just sets and returns the error
                // code.
                resultcode = (int)EnumMgr.ErrorCode.frameworkExeption;
                return resultcode;
            }
        }
        #endregion


        #region 로그인 관련
        /// <param name="u_idx"></param>
        /// <param name="pwd"></param>
        /// <param name="new_phone"></param>
        /// <param name="device_id"></param>
        /// <param name="app_id"></param>
        /// <param name="os_type"></param>
        /// <param name="phone"></param>
        /// <returns></returns>
        public int Usp_Web_Set_Userinfo_Tempuser_Transfer(int u_idx, string pwd, string phone, string new_phone, string device_id, string app_id, string os_type, out int prev_u_idx)
        {
            // Takes both the current phone and a new phone and returns the procedure's code. The
            // out prev_u_idx carries a second user index reported by the procedure.
            try
            {
                using (SqlDbAgent iDac = new SqlDbAgent() { ConnectionString = DBCon, CommandType = CommandType.StoredProcedure, CommandText = "Usp_Web_Set_Userinfo_Tempuser_Transfer" })
                {
					iDac.ConnectionOpen();
                    iDac.Parameters.AddWithValue("@u_idx", u_idx);
                    iDac.Parameters.AddWithValue("@pwd", pwd);
                    iDac.Parameters.AddWithValue("@phone", phone);
                    iDac.Parameters.AddWithValue("@new_phone", new_phone);
                    iDac.Parameters.AddWithValue("@device_id", device_id);
                    iDac.Parameters.AddWithValue("@app_id", app_id);
                    iDac.Parameters.AddWithValue("@os_type", os_type);
                    // This procedure's code parameter is spelled @ResultCode, and the read below
                    // uses the same spelling.
                    iDac.Parameters.Add("@ResultCode", SqlDbType.Int, 4).Direction = ParameterDirection.Output;
                    iDac.Parameters.Add("@prev_u_idx", SqlDbType.Int, 4).Direction = ParameterDirection.Output;
					ExecuteDataset(iDac);

                    // Both outputs are converted after execution; DBNull in either leads to the
                    // catch path.
                    int resultCode = Convert.ToInt32(iDac.Parameters["@ResultCode"].Value);
                    prev_u_idx = Convert.ToInt32(iDac.Parameters["@prev_u_idx"].Value);
					iDac.ConnectionClose();

                    return resultCode;
                }
            }
            catch (Exception e)
            {
                new LogDac().Usp_Web_Log_insert((int)EnumMgr.ErrorCode.frameworkExeption, new StackFrame(1, true).GetMethod().Name + "|" + new StackTrace().GetFrame(1).GetMethod().ReflectedType.Name, e.Message, "Framework", "Exception", MethodBase.GetCurrentMethod().Name, "", "", "");
                
                // Failure leaves prev_u_idx at 0.
                prev_u_idx = 0;
                return (int)EnumMgr.ErrorCode.frameworkExeption;
            }

        }

        /// <param name="pwd"></param>
        /// <param name="phone"></param>
        /// <param name="new_phone"></param>
        /// <param name="device_id"></param>
        /// <param name="app_id"></param>
        /// <param name="os_type"></param>
        /// <param name="u_idx"></param>
        /// <returns></returns>
        public int Usp_Web_Set_Userinfo_Login(string pwd, string phone, string new_phone, string device_id, string app_id, string os_type, out int u_idx)
        {
            // Sends the password, the phone, a new phone and the device identifiers, and returns
            // the code with the user index as an out value.
            try
            {
                using (Database.SqlDbAgent iDac = new Database.SqlDbAgent() { ConnectionString = DBCon, CommandType = CommandType.StoredProcedure, CommandText = "Usp_Web_Set_Userinfo_Login" })
                {
					iDac.ConnectionOpen();
                    iDac.Parameters.AddWithValue("@pwd", pwd);
                    iDac.Parameters.AddWithValue("@phone", phone);
                    iDac.Parameters.AddWithValue("@new_phone", new_phone);
                    iDac.Parameters.AddWithValue("@device_id", device_id);
                    iDac.Parameters.AddWithValue("@app_id", app_id);
                    iDac.Parameters.AddWithValue("@os_type", os_type);
                    iDac.Parameters.Add("@resultCode", SqlDbType.Int, 4).Direction = ParameterDirection.Output;
                    iDac.Parameters.Add("@u_idx", SqlDbType.Int, 4).Direction = ParameterDirection.Output;
					// Outputs are read after the dataset call; the dataset itself is not returned.
					ExecuteDataset(iDac);

                    int resultCode = Convert.ToInt32(iDac.Parameters["@resultCode"].Value);
                    u_idx = Convert.ToInt32(iDac.Parameters["@u_idx"].Value);
					iDac.ConnectionClose();

                    return resultCode;
                }
            }
            catch (Exception e)
            {
                new LogDac().Usp_Web_Log_insert((int)EnumMgr.ErrorCode.frameworkExeption, new StackFrame(1, true).GetMethod().Name + "|" + new StackTrace().GetFrame(1).GetMethod().ReflectedType.Name, e.Message, "Framework", "Exception", MethodBase.GetCurrentMethod().Name, "", "", "");

                // This path sets u_idx to -2, where the other failure paths in this class use 0,
                // so callers must not treat 0 as the failure marker here.
                u_idx = -2;
                return (int)EnumMgr.ErrorCode.frameworkExeption;
            }

        }
        #endregion


        #region Userinfo Update 관련
        /// <summary>
        /// 비밀번호 변경
        /// </summary>
        /// <param name="u_idx"></param>
        /// <param name="pwd"></param>
        /// <param name="newPwd"></param>
        /// <returns></returns>
        public int Usp_Web_Set_Userinfo_Password_update(int u_idx, string pwd, string newPwd)
        {
            // Sends the current and new passwords exactly as received and returns only the
            // procedure's code.
            try
            {
                using (Database.SqlDbAgent iDac = new Database.SqlDbAgent() { ConnectionString = DBCon, CommandType = CommandType.StoredProcedure, CommandText = "Usp_Web_Set_Userinfo_Password_update" })
                {
					iDac.ConnectionOpen();
                    iDac.Parameters.AddWithValue("@u_idx", u_idx);
                    iDac.Parameters.AddWithValue("@pwd", pwd);
                    iDac.Parameters.AddWithValue("@newPwd", newPwd);
                    iDac.Parameters.Add("@resultCode", SqlDbType.Int, 4).Direction = ParameterDirection.Output;
					// Runs the procedure; its code is read back below.
					ExecuteDataset(iDac);

                    int resultCode = Convert.ToInt32(iDac.Parameters["@ResultCode"].Value);
					iDac.ConnectionClose();

                    return resultCode;
                }
            }
            catch (Exception e)
            {
                new LogDac().Usp_Web_Log_insert((int)EnumMgr.ErrorCode.frameworkExeption, new StackFrame(1, true).GetMethod().Name + "|" + new StackTrace().GetFrame(1).GetMethod().ReflectedType.Name, e.Message, "Framework", "Exception", MethodBase.GetCurrentMethod().Name, "", "", "");

                // Returns the error code with no out values to reset.
                return (int)EnumMgr.ErrorCode.frameworkExeption;
            }
        }

        /// <summary>
        /// 사용자 정보 업데이트(앱)
        /// </summary>
        /// <param name="u_idx"></param>
        /// <param name="app_id"></param>
        /// <returns></returns>
        public int Usp_Web_Set_Appid_update(int u_idx, string app_id)
        {
            // Updates the stored app_id for one user index and returns only the procedure's code.
            try
            {
                using (Database.SqlDbAgent iDac = new Database.SqlDbAgent() { ConnectionString = DBCon, CommandType = CommandType.StoredProcedure, CommandText = "Usp_Web_Set_Appid_update" })
                {
					iDac.ConnectionOpen();
                    iDac.Parameters.AddWithValue("@u_idx", u_idx);
                    iDac.Parameters.AddWithValue("@app_id", app_id);
                    // The output is declared and read as @ResultCode, with the same spelling on
                    // both lines.
                    iDac.Parameters.Add("@ResultCode", SqlDbType.Int, 4).Direction = ParameterDirection.Output;
					ExecuteDataset(iDac);

                    int resultCode = Convert.ToInt32(iDac.Parameters["@ResultCode"].Value);
					iDac.ConnectionClose();

                    return resultCode;
                }
            }
            catch (Exception e)
            {
                new LogDac().Usp_Web_Log_insert((int)EnumMgr.ErrorCode.frameworkExeption, new StackFrame(1, true).GetMethod().Name + "|" + new StackTrace().GetFrame(1).GetMethod().ReflectedType.Name, e.Message, "Framework", "Exception", MethodBase.GetCurrentMethod().Name, "", "", "");

                // Failure returns the frameworkExeption code; nothing else changes for the caller.
                return (int)EnumMgr.ErrorCode.frameworkExeption;
            }
        }

        /// <summary>
        /// 사용자 정보 업데이트
        /// </summary>
        /// <param name="u_idx"></param>
        /// <param name="sex"></param>
        /// <param name="birth_Year"></param>
        /// <param name="birth_Month"></param>
        /// <param name="Birth_Day"></param>
        /// <param name="addr"></param>
        /// <returns></returns>
        public int Usp_Web_Set_Userinfo_update(int u_idx, string sex, string birth_Year, string birth_Month, string Birth_Day, string addr)
        {
            // All profile fields travel as strings, and the parameter names mix casing
            // (@birth_Year, @Birth_Day), which must match the procedure's own names.
            try
            {
                using (Database.SqlDbAgent iDac = new Database.SqlDbAgent() { ConnectionString = DBCon, CommandType = CommandType.StoredProcedure, CommandText = "Usp_Web_Set_Userinfo_update" })
                {
					iDac.ConnectionOpen();
                    iDac.Parameters.AddWithValue("@u_idx", u_idx);
                    iDac.Parameters.AddWithValue("@sex", sex);
                    iDac.Parameters.AddWithValue("@birth_Year", birth_Year);
                    iDac.Parameters.AddWithValue("@birth_Month", birth_Month);
                    iDac.Parameters.AddWithValue("@Birth_Day", Birth_Day);
                    iDac.Parameters.AddWithValue("@addr", addr);

                    // The code is the only output; the updated fields themselves are not echoed
                    // back.
                    iDac.Parameters.Add("@ResultCode", SqlDbType.Int, 4).Direction = ParameterDirection.Output;
					ExecuteDataset(iDac);

                    // A DBNull code throws here and the catch path returns the framework error.
                    int resultCode = Convert.ToInt32(iDac.Parameters["@ResultCode"].Value);
					iDac.ConnectionClose();

                    return resultCode;
                }
            }
            catch (Exception e)
            {
                new LogDac().Usp_Web_Log_insert((int)EnumMgr.ErrorCode.frameworkExeption, new StackFrame(1, true).GetMethod().Name + "|" + new StackTrace().GetFrame(1).GetMethod().ReflectedType.Name, e.Message, "Framework", "Exception", MethodBase.GetCurrentMethod().Name, "", "", "");

                return (int)EnumMgr.ErrorCode.frameworkExeption;
            }
        }

        #endregion


        #region 유저 탈퇴 관련

        /// <summary>
        /// 탈퇴
        /// </summary>
        /// <param name="u_idx"></param>
        /// <param name="pwd"></param>
        /// <returns></returns>
        public int Usp_Web_Set_User_Leave(int u_idx, string pwd, out string DeleteDate)
        {
            // Sends the user index and password, and returns the procedure's code plus a DateTime
            // rendered as text in DeleteDate.
            try
            {
                using (Database.SqlDbAgent iDac = new Database.SqlDbAgent() { ConnectionString = DBCon, CommandType = CommandType.StoredProcedure, CommandText = "Usp_Web_Set_User_Leave" })
                {
					iDac.ConnectionOpen();
                    iDac.Parameters.AddWithValue("@u_idx", u_idx);
                    iDac.Parameters.AddWithValue("@pwd", pwd);
                    iDac.Parameters.Add("@ResultCode", SqlDbType.Int, 4).Direction = ParameterDirection.Output;
                    // DateTime output, turned into text after execution.
                    iDac.Parameters.Add("@DeleteDate", SqlDbType.DateTime, 4).Direction = ParameterDirection.Output;
					ExecuteDataset(iDac);

                    int resultCode = Convert.ToInt32(iDac.Parameters["@ResultCode"].Value);
                    // Culture-formatted text for a date, or an empty string if the procedure left
                    // it DBNull.
                    DeleteDate = iDac.Parameters["@DeleteDate"].Value.ToString();
					iDac.ConnectionClose();

                    return resultCode;
                }
            }
            catch (Exception e)
            {
                new LogDac().Usp_Web_Log_insert((int)EnumMgr.ErrorCode.frameworkExeption, new StackFrame(1, true).GetMethod().Name + "|" + new StackTrace().GetFrame(1).GetMethod().ReflectedType.Name, e.Message, "Framework", "Exception", MethodBase.GetCurrentMethod().Name, "", "", "");

                // An empty DeleteDate on failure looks the same as a DBNull date on success, so
                // callers should check the returned code first.
                DeleteDate = "";
                return (int)EnumMgr.ErrorCode.frameworkExeption;
            }
        }

        #endregion

        #region Apple 아이디 로그인 복구 관련

        /// <summary>
        /// Takes only a phone and returns the procedure's code; it runs as a non-query, so no table
        /// is read.
        /// </summary>
        public int Usp_Web_Set_Userinfo_Hold(string phone)
        {
            try
            {
                using (Database.SqlDbAgent iDac = new Database.SqlDbAgent() { ConnectionString = DBCon, CommandType = CommandType.StoredProcedure, CommandText = "Usp_Web_Set_Userinfo_Hold" })
                {
					iDac.ConnectionOpen();
                    iDac.Parameters.AddWithValue("@phone", phone);
                    iDac.Parameters.Add("@resultCode", SqlDbType.Int, 4).Direction = ParameterDirection.Output;
					// The result comes back solely through @resultCode.
					ExecuteNonQuery(iDac);

                    int resultCode = Convert.ToInt32(iDac.Parameters["@resultCode"].Value);
					iDac.ConnectionClose();

                    return resultCode;
                }
            }
            catch(Exception e)
            {
                new LogDac().Usp_Web_Log_insert((int)EnumMgr.ErrorCode.frameworkExeption, new StackFrame(1, true).GetMethod().Name + "|" + new StackTrace().GetFrame(1).GetMethod().ReflectedType.Name, e.Message, "Framework", "Exception", MethodBase.GetCurrentMethod().Name, "", "", "");

                // Same failure handling as the other code-returning methods: log, then return the
                // framework error.
                return (int)EnumMgr.ErrorCode.frameworkExeption;
            }
        }

        #endregion

        #region 우편번호 검색
        /// <summary>
        /// 우편번호 검색 - 리스트
        /// </summary>
        /// <returns></returns>
        public DataTable usp_Web_Get_ZipCode_List()
        {
            // Takes no parameters and returns the procedure's full list table, or null if an
            // exception is thrown.
            try
            {
                using (Database.SqlDbAgent iDac = new Database.SqlDbAgent() { ConnectionString = DBCon, CommandType = CommandType.StoredProcedure, CommandText = "usp_Web_Get_ZipCode_List" })
                {
					iDac.ConnectionOpen();
					// The helper's table is passed straight back to the caller.
					DataTable dt = ExecuteDataTable(iDac);
					iDac.ConnectionClose();

                    return dt;
                }
            }
            catch(Exception e)
            {
                new LogDac().Usp_Web_Log_insert((int)EnumMgr.ErrorCode.frameworkExeption, new StackFrame(1, true).GetMethod().Name + "|" + new StackTrace().GetFrame(1).GetMethod().ReflectedType.Name, e.Message, "Framework", "Exception", MethodBase.GetCurrentMethod().Name, "", "", "");

                return null;
            }
        }

        /// <summary>
        /// 우편번호 검색 - 시 리스트
        /// </summary>
        /// <returns></returns>
        public DataTable usp_Web_Get_ZipCode_Si_List()
        {
            // Also parameterless; returns the procedure's table, or null on failure.
            try
            {
                using (Database.SqlDbAgent iDac = new Database.SqlDbAgent() { ConnectionString = DBCon, CommandType = CommandType.StoredProcedure, CommandText = "usp_Web_Get_ZipCode_Si_List" })
                {
					iDac.ConnectionOpen();
					DataTable dt = ExecuteDataTable(iDac);
					iDac.ConnectionClose();

                    return dt;
                }
            }
            catch (Exception e)
            {
                new LogDac().Usp_Web_Log_insert((int)EnumMgr.ErrorCode.frameworkExeption, new StackFrame(1, true).GetMethod().Name + "|" + new StackTrace().GetFrame(1).GetMethod().ReflectedType.Name, e.Message, "Framework", "Exception", MethodBase.GetCurrentMethod().Name, "", "", "");

                return null;
            }
        }

        /// <summary>
        /// 우편번호 검색 - 구 리스트
        /// </summary>
        /// <returns></returns>
        public DataTable usp_Web_Get_ZipCode_GU_List(string si)
        {
            // The si string is the only filter passed on; its format is left entirely to the
            // procedure.
            try
            {
                using (Database.SqlDbAgent iDac = new Database.SqlDbAgent() { ConnectionString = DBCon, CommandType = CommandType.StoredProcedure, CommandText = "usp_Web_Get_ZipCode_GU_List" })
                {
					iDac.ConnectionOpen();
					// Bound after the connection opens, in the same order as every other method.
					iDac.Parameters.AddWithValue("@si", si);
					DataTable dt = ExecuteDataTable(iDac);
					iDac.ConnectionClose();

                    return dt;
                }
            }
            catch (Exception e)
            {
                new LogDac().Usp_Web_Log_insert((int)EnumMgr.ErrorCode.frameworkExeption, new StackFrame(1, true).GetMethod().Name + "|" + new StackTrace().GetFrame(1).GetMethod().ReflectedType.Name, e.Message, "Framework", "Exception", MethodBase.GetCurrentMethod().Name, "", "", "");

                // Null on failure, so callers must check before binding the table to a list.
                return null;
            }
        }
        #endregion

        #region 임시 비밀번호 발급관련

        /// <summary>
        /// 임시비밀번호 발급
        /// </summary>
        /// <param name="auth_idx"></param>
        /// <param name="auth_phone"></param>
        /// <param name="auth_num"></param>
        /// <param name="newPwd"></param>
        /// <returns></returns>
        public int Usp_Web_Set_Userinfo_TempPassword_update(int auth_idx, string auth_phone, string auth_num, out string newPwd)
        {
            // Takes the same index, phone and number triple as the check methods and returns the
            // procedure's code, with a password text from the procedure through newPwd.
            try
            {
                using (Database.SqlDbAgent iDac = new Database.SqlDbAgent() { ConnectionString = DBCon, CommandType = CommandType.StoredProcedure, CommandText = "Usp_Web_Set_Userinfo_TempPassword_update" })
                {
					iDac.ConnectionOpen();
                    iDac.Parameters.AddWithValue("@auth_idx", auth_idx);
                    iDac.Parameters.AddWithValue("@auth_phone", auth_phone);
                    iDac.Parameters.AddWithValue("@auth_num", auth_num);
                    iDac.Parameters.Add("@ResultCode", SqlDbType.Int, 4).Direction = ParameterDirection.Output;
                    // The NVarChar output is declared with size 15, which caps how much text the
                    // procedure can return in it.
                    iDac.Parameters.Add("@newPwd", SqlDbType.NVarChar, 15).Direction = ParameterDirection.Output;
					ExecuteNonQuery(iDac);

                    int resultCode = Convert.ToInt32(iDac.Parameters["@ResultCode"].Value);
                    // DBNull becomes an empty string here, so an empty newPwd can also mean the
                    // procedure set no value.
                    newPwd = iDac.Parameters["@newPwd"].Value.ToString();
					iDac.ConnectionClose();

                    return resultCode;
                }
            }
            catch (Exception e)
            {
                new LogDac().Usp_Web_Log_insert((int)EnumMgr.ErrorCode.frameworkExeption, new StackFrame(1, true).GetMethod().Name + "|" + new StackTrace().GetFrame(1).GetMethod().ReflectedType.Name, e.Message, "Framework", "Exception", MethodBase.GetCurrentMethod().Name, "", "", "");

                // Failure gives an empty password alongside the frameworkExeption code.
                newPwd = string.Empty;
                return (int)EnumMgr.ErrorCode.frameworkExeption;
            }
        }
        #endregion

        #endregion
    }
}
