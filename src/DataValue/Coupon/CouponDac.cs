/*
 * Wraps the Account database's coupon procedures. These are two paged list lookups, two detail
 * lookups, an exchange, two use procedures checked by password or by beacon, and a delete keyed
 * only by user. Each method creates a SqlDbAgent with the connection string captured in the
 * constructor and adds inputs and any output parameters. It then runs the named stored procedure
 * through the DBAgentBase helpers and reads the outputs once execution returns. On an exception it
 * logs through LogDac with the caller's names and returns null for tables or the frameworkExeption
 * code for integers, also setting out arguments to fallbacks.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Diagnostics;
using System.Reflection;
using System.Web;

using Velveria.Framework.Database;
using Velveria.Framework.Manager;
using Velveria.Framework.DataValue.Log;

namespace Velveria.Framework.DataValue.Coupon
{
    /// <summary>
    /// CouponDac의 요약 설명입니다.
    /// </summary>
    public class CouponDac : DBAgentBase
    {
        /// <summary>
        /// Connection string for every call made through this instance; it is set once in the
        /// constructor to the Account database, the same one AppDac uses.
        /// </summary>
        string DBCon = string.Empty;

        public CouponDac()
        {
            DBCon = SettingMgr.GetDBConn(EnumMgr.DB.Account);
        }

        /// <summary>
        /// 제휴쿠폰 리스트
        /// 작성일 : 2014-09-30
        /// </summary>
        public DataTable Usp_Web_Get_Coupon_List(int u_idx, string latitude, string longitude, string coupon_category, string sort, string available, int page, out int totalpage)
        {
            // Returns one page of coupon rows for a user position, category, sort and availability
            // filter, with the page count in totalpage. After a failure totalpage is 0, which a
            // real empty result could also give, so the null table is what marks the failure.
            try
            {
                using (SqlDbAgent objAgent = new SqlDbAgent())
                {
                    objAgent.ConnectionString = DBCon;
                    objAgent.CommandType = CommandType.StoredProcedure;
                    objAgent.CommandText = "Usp_Web_Get_Coupon_List";
                    objAgent.ConnectionOpen();

                    //입력
                    objAgent.Parameters.AddWithValue("@u_idx", u_idx);
                    // Latitude and longitude are passed through as text, with no parsing or
                    // validation in this method.
                    objAgent.Parameters.AddWithValue("@latitude", latitude);
                    objAgent.Parameters.AddWithValue("@longitude", longitude);
                    objAgent.Parameters.AddWithValue("@coupon_category", coupon_category);
                    objAgent.Parameters.AddWithValue("@sort", sort);
                    objAgent.Parameters.AddWithValue("@available", available);
                    // page is passed unchanged; this method makes no range check, so 0 or negative
                    // values reach the procedure as given.
                    objAgent.Parameters.AddWithValue("@page", page);
                    objAgent.Parameters.Add("@totalpage", SqlDbType.Int, 4).Direction = ParameterDirection.Output;

                    //실행
                    DataTable dt = ExecuteDataTable(objAgent);
                    // Read once ExecuteDataTable has returned. A NULL @totalpage makes
                    // Convert.ToInt32 throw, and the method then returns null with totalpage 0
                    // even though the rows were already read.
                    totalpage = Convert.ToInt32(objAgent.Parameters["@totalpage"].Value);

                    objAgent.ConnectionClose();

                    return dt;
                }

            }
            catch (Exception ex)
            {
                LogDac objdac = new LogDac();
                // The log entry holds the error code, the caller's "Method|Class" from stack frame
                // 1, the message, two fixed category strings and this method's name.
                objdac.Usp_Web_Log_insert((int)EnumMgr.ErrorCode.frameworkExeption, new StackFrame(1,true).GetMethod().Name + "|" + new StackTrace().GetFrame(1).GetMethod().ReflectedType.Name, ex.Message, "Framework", "Exception", System.Reflection.MethodBase.GetCurrentMethod().Name);
                totalpage = 0;
                return null;
            }
        }

        /// <summary>
        /// 제휴쿠폰 상세
        /// 작성일 : 2014-09-30
        /// </summary>
        public DataTable Usp_Web_Get_Coupon_Detail(int coupon_master_idx)
        {
            // Detail rows for one coupon_master_idx are returned as produced; null signals an
            // exception.
            try
            {
                using (SqlDbAgent objAgent = new SqlDbAgent())
                {
                    objAgent.ConnectionString = DBCon;
                    objAgent.CommandType = CommandType.StoredProcedure;
                    objAgent.CommandText = "Usp_Web_Get_Coupon_Detail";
                    objAgent.ConnectionOpen();

                    //입력
                    objAgent.Parameters.AddWithValue("@coupon_master_idx", coupon_master_idx);

                    //실행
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

        /// <summary>
        /// 보유쿠폰 상세
        /// 작성일 : 2014-09-30
        /// </summary>
        public DataTable Usp_Web_Get_MyCoupon_Detail(int coupon_idx)
        {
            // Detail rows for one coupon_idx, the identifier that Usp_Web_Set_Coupon_Exchange
            // returns; null signals an exception.
            try
            {
                using (SqlDbAgent objAgent = new SqlDbAgent())
                {
                    objAgent.ConnectionString = DBCon;
                    objAgent.CommandType = CommandType.StoredProcedure;
                    objAgent.CommandText = "Usp_Web_Get_MyCoupon_Detail";
                    objAgent.ConnectionOpen();

                    //입력
                    objAgent.Parameters.AddWithValue("@coupon_idx", coupon_idx);
                    
                    //실행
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

        /// <summary>
        /// 제휴쿠폰 교환
        /// 작성일 : 2014-10-01
        /// </summary>
        public int Usp_Web_Set_Coupon_Exchange(int u_idx, int coupon_master_idx, out int coupon_idx)
        {
            // Exchanges coupon_master_idx for the user and returns the procedure's @resultCode
            // along with the new coupon_idx in the out argument.
            try
            {
                using (SqlDbAgent objAgent = new SqlDbAgent())
                {
                    objAgent.ConnectionString = DBCon;
                    objAgent.CommandType = CommandType.StoredProcedure;
                    objAgent.CommandText = "Usp_Web_Set_Coupon_Exchange";
                    objAgent.ConnectionOpen();

                    //입력
                    objAgent.Parameters.AddWithValue("@u_idx", u_idx);
                    objAgent.Parameters.AddWithValue("@coupon_master_idx", coupon_master_idx);

                    //출력
                    objAgent.Parameters.Add("@resultCode", SqlDbType.Int, 4).Direction = ParameterDirection.Output;
                    // Both outputs must be declared before ExecuteNonQuery and are read only after
                    // it.
                    objAgent.Parameters.Add("@coupon_idx", SqlDbType.Int, 4).Direction = ParameterDirection.Output;

                    //실행
                    ExecuteNonQuery(objAgent);

                    int resultCode = Convert.ToInt32(objAgent.Parameters["@resultCode"].Value);
                    // If @coupon_idx is NULL, Convert.ToInt32 throws after the procedure has
                    // already run. The method then logs the error and returns the
                    // frameworkExeption code with coupon_idx 0.
                    coupon_idx = Convert.ToInt32(objAgent.Parameters["@coupon_idx"].Value);

                    objAgent.ConnectionClose();

                    return resultCode;
                }

            }
            catch (Exception ex)
            {
                LogDac objdac = new LogDac();
                objdac.Usp_Web_Log_insert((int)EnumMgr.ErrorCode.frameworkExeption, new StackFrame(1, true).GetMethod().Name + "|" + new StackTrace().GetFrame(1).GetMethod().ReflectedType.Name, ex.Message, "Framework", "Exception", System.Reflection.MethodBase.GetCurrentMethod().Name);
                // Because 0 is the fallback, coupon_idx 0 does not by itself show whether the
                // exchange happened; the return code does.
                coupon_idx = 0;
                return (int)EnumMgr.ErrorCode.frameworkExeption;
            }
        }

        /// <summary>
        /// 보유쿠폰 사용 - 비밀번호
        /// 작성일 : 2014-10-01
        /// </summary>
        public DataTable Usp_Web_Set_Coupon_Use_Password(int u_idx, int coupon_idx, int shop_idx, string pwd, out int resultCode)
        {
            // Uses a held coupon at shop_idx with a password. The table is the return value, so
            // the procedure's code comes back through the resultCode out argument.
            try
            {
                using (SqlDbAgent objAgent = new SqlDbAgent())
                {
                    objAgent.ConnectionString = DBCon;
                    objAgent.CommandType = CommandType.StoredProcedure;
                    objAgent.CommandText = "Usp_Web_Set_Coupon_Use_Password";
                    objAgent.ConnectionOpen();

                    //입력
                    objAgent.Parameters.AddWithValue("@u_idx", u_idx);
                    objAgent.Parameters.AddWithValue("@coupon_idx", coupon_idx);
                    objAgent.Parameters.AddWithValue("@shop_idx", shop_idx);
                    // pwd is sent exactly as the caller passes it; this method does no hashing or
                    // trimming.
                    objAgent.Parameters.AddWithValue("@pwd", pwd);

                    //출력
                    objAgent.Parameters.Add("@resultCode", SqlDbType.Int, 4).Direction = ParameterDirection.Output;

                    //실행
                    DataTable dt = ExecuteDataTable(objAgent);

                    // Read after the table is produced. A NULL value throws, and the caller then
                    // gets a null table with the frameworkExeption code.
                    resultCode = Convert.ToInt32(objAgent.Parameters["@resultCode"].Value);

                    objAgent.ConnectionClose();

                    return dt;
                }

            }
            catch (Exception ex)
            {
                LogDac objdac = new LogDac();
                objdac.Usp_Web_Log_insert((int)EnumMgr.ErrorCode.frameworkExeption, new StackFrame(1, true).GetMethod().Name + "|" + new StackTrace().GetFrame(1).GetMethod().ReflectedType.Name, ex.Message, "Framework", "Exception", System.Reflection.MethodBase.GetCurrentMethod().Name);
                // resultCode is set before null is returned, so callers can still branch on the
                // code when the table is missing.
                resultCode = (int)EnumMgr.ErrorCode.frameworkExeption;
                return null;
            }
        }


        /// <summary>
        /// 제휴쿠폰 비콘 사용 - 비콘쿠폰
        /// 작성일 : 2014-09-30
        /// </summary>
        public DataTable Usp_Web_Set_Coupon_Use_Beacon(int u_idx, int coupon_idx, int shop_idx, string beacon_uuid, string beacon_major, string beacon_minor, out int resultCode)
        {
            // Same flow as the password use, but the beacon's UUID, major and minor are sent as
            // strings in place of a password.
            try
            {
                using (SqlDbAgent objAgent = new SqlDbAgent())
                {
                    objAgent.ConnectionString = DBCon;
                    objAgent.CommandType = CommandType.StoredProcedure;
                    objAgent.CommandText = "Usp_Web_Set_Coupon_Use_Beacon";
                    objAgent.ConnectionOpen();

                    //입력
                    objAgent.Parameters.AddWithValue("@u_idx", u_idx);
                    objAgent.Parameters.AddWithValue("@coupon_idx", coupon_idx);
                    objAgent.Parameters.AddWithValue("@shop_idx", shop_idx);
                    objAgent.Parameters.AddWithValue("@beacon_uuid", beacon_uuid);
                    objAgent.Parameters.AddWithValue("@beacon_major", beacon_major);
                    objAgent.Parameters.AddWithValue("@beacon_minor", beacon_minor);

                    //출력
                    objAgent.Parameters.Add("@resultCode", SqlDbType.Int, 4).Direction = ParameterDirection.Output;

                    //실행
                    DataTable dt = ExecuteDataTable(objAgent);

                    // Read after execution; a NULL value throws and ends in the catch block.
                    resultCode = Convert.ToInt32(objAgent.Parameters["@resultCode"].Value);

                    objAgent.ConnectionClose();

                    return dt;
                }

            }
            catch (Exception ex)
            {
                LogDac objdac = new LogDac();
                objdac.Usp_Web_Log_insert((int)EnumMgr.ErrorCode.frameworkExeption, new StackFrame(1, true).GetMethod().Name + "|" + new StackTrace().GetFrame(1).GetMethod().ReflectedType.Name, ex.Message, "Framework", "Exception", System.Reflection.MethodBase.GetCurrentMethod().Name);
                // On failure the caller gets a null table paired with the frameworkExeption code.
                resultCode = (int)EnumMgr.ErrorCode.frameworkExeption;
                return null;
            }
        }



        /// <summary>
        /// 보유쿠폰 리스트
        /// 작성일 : 2014-09-30
        /// </summary>
        public DataTable Usp_Web_Get_MyCoupon_List(int u_idx, string category, int page, out int totalpage)
        {
            // Returns one page of the user's held coupons for a category, with the page count in
            // totalpage.
            try
            {
                using (SqlDbAgent objAgent = new SqlDbAgent())
                {
                    objAgent.ConnectionString = DBCon;
                    objAgent.CommandType = CommandType.StoredProcedure;
                    objAgent.CommandText = "Usp_Web_Get_MyCoupon_List";
                    objAgent.ConnectionOpen();

                    //입력
                    objAgent.Parameters.AddWithValue("@u_idx", u_idx);
                    objAgent.Parameters.AddWithValue("@category", category);
                    objAgent.Parameters.AddWithValue("@page", page);
                    objAgent.Parameters.Add("@totalpage", SqlDbType.Int, 4).Direction = ParameterDirection.Output;

                    //실행
                    DataTable dt = ExecuteDataTable(objAgent);
                    // Same rule as the coupon list: a NULL @totalpage throws, and the method
                    // returns null with totalpage 0.
                    totalpage = Convert.ToInt32(objAgent.Parameters["@totalpage"].Value);

                    objAgent.ConnectionClose();

                    return dt;
                }

            }
            catch (Exception ex)
            {
                LogDac objdac = new LogDac();
                objdac.Usp_Web_Log_insert((int)EnumMgr.ErrorCode.frameworkExeption, new StackFrame(1, true).GetMethod().Name + "|" + new StackTrace().GetFrame(1).GetMethod().ReflectedType.Name, ex.Message, "Framework", "Exception", System.Reflection.MethodBase.GetCurrentMethod().Name);
                totalpage = 0;
                return null;
            }
        }


        /// <summary>
        /// 보유쿠폰 삭제
        /// 작성일 : 2014-09-30
        /// </summary>
        public int Usp_Web_Set_MyCoupon_Delete(int u_idx)
        {
            // Runs the delete procedure with u_idx as its only input; no coupon_idx is passed, so
            // the procedure alone decides which rows are affected.
            try
            {
                using (SqlDbAgent objAgent = new SqlDbAgent())
                {
                    objAgent.ConnectionString = DBCon;
                    objAgent.CommandType = CommandType.StoredProcedure;
                    objAgent.CommandText = "Usp_Web_Set_MyCoupon_Delete";
                    objAgent.ConnectionOpen();

                    //입력
                    objAgent.Parameters.AddWithValue("@u_idx", u_idx);

                    //출력
                    objAgent.Parameters.Add("@resultCode", SqlDbType.Int, 4).Direction = ParameterDirection.Output;

                    //실행
                    ExecuteNonQuery(objAgent);

                    // A NULL @resultCode throws in Convert.ToInt32, and the method returns the
                    // frameworkExeption code instead.
                    int resultCode = Convert.ToInt32(objAgent.Parameters["@resultCode"].Value);

                    objAgent.ConnectionClose();

                    return resultCode;
                }

            }
            catch (Exception ex)
            {
                LogDac objdac = new LogDac();
                objdac.Usp_Web_Log_insert((int)EnumMgr.ErrorCode.frameworkExeption, new StackFrame(1, true).GetMethod().Name + "|" + new StackTrace().GetFrame(1).GetMethod().ReflectedType.Name, ex.Message, "Framework", "Exception", System.Reflection.MethodBase.GetCurrentMethod().Name);
                // Only the code reaches the caller; the exception message goes to the log alone.
                return (int)EnumMgr.ErrorCode.frameworkExeption;
            }
        }

    }
}
