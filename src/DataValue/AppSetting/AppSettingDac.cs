/*
 * Updates one account setting through a stored procedure and turns the outcome into an integer
 * result code. The constructor resolves the connection string. The method opens a SqlDbAgent,
 * binds the inputs and an output @resultCode, runs it through the base class's ExecuteNonQuery,
 * and reads the code back. Any exception is logged through LogDac and mapped to the framework
 * exception code.
 */
using System;
using System.Reflection;
using System.Data.SqlClient;
using System.Data;
using Velveria.Framework.Database;
using Velveria.Framework.Manager;
using Velveria.Framework.DataValue.Log;

namespace Velveria.Framework.DataValue.AppSetting
{
    /// <summary>
    /// 라이브러리와 DB간의 CUD작업을 연결하는 클래스
    /// MsSql용
    /// </summary>
    public class AppSettingDac : DBAgentBase
    {
        /// <summary>
        /// Resolved once in the constructor and reused by every call made on this instance.
        /// </summary>
        string DBCon = string.Empty;

        public AppSettingDac()
        {
            DBCon = SettingMgr.GetDBConn(EnumMgr.DB.Account);
        }

        /// <summary>
        /// Usp_Web_Set_CoinAutoExchange_Update
        /// </summary>
        public int Usp_Web_Set_CoinAutoExchange_Update(int u_idx, string coin_auto_exchange)
        {
            try
            {
                using (SqlDbAgent db = new SqlDbAgent())
                {
                    db.ConnectionString = DBCon;
                    db.CommandType = CommandType.StoredProcedure;
                    db.CommandText = "Usp_Web_Set_CoinAutoExchange_Update";
                    db.ConnectionOpen();
                    db.Parameters.AddWithValue("@u_idx", u_idx);
                    db.Parameters.AddWithValue("@coin_auto_exchange", coin_auto_exchange);
                    db.Parameters.Add("@resultCode", SqlDbType.Int, 4).Direction = ParameterDirection.Output;

                    ExecuteNonQuery(db);
                    // The output parameter is read only after execution; a DBNull there makes
                    // Convert.ToInt32 throw, which falls into the catch below.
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
    }
}
