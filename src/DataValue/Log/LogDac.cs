/*
 * Writes error records to the log database selected by the TimeLog key, and reads them back, using
 * a fresh SqlDbAgent per call. DonationDac calls the insert from its catch blocks. Both methods
 * rethrow any exception, so a failure here reaches whoever called them, including those catch
 * blocks.
 */
using System;
using System.Data;
using System.Web;

using Velveria.Framework.Manager;
using Velveria.Framework.Database;


namespace Velveria.Framework.DataValue.Log
{
    public class LogDac : DBAgentBase
    {
        private string LogDB = string.Empty;

        /// <summary>
        /// 설정파일에서 Log DB 읽어오기
        /// </summary>
        public LogDac()
        {
            LogDB = SettingMgr.GetDBConn(EnumMgr.DB.TimeLog);
        }

        /// <summary>
        /// The last three arguments default to empty strings so callers can skip them. Passing null
        /// instead gives a parameter with no value, which SqlClient does not send, so the procedure
        /// fails unless it declares a default.
        /// </summary>
        public void Usp_Web_Log_insert(int ResultCode, string Log_Contents, string Log_Message, string Log_Category, string Log_Type, string Log_URL, string Log_Post = "", string Log_Querystring = "", string Log_IP = "")
        {
            try
            {
                using (SqlDbAgent DBAgent = new SqlDbAgent())
                {
                    DBAgent.ConnectionString = this.LogDB;
                    DBAgent.CommandType = CommandType.StoredProcedure;
                    DBAgent.CommandText = "Usp_Web_Error_Log_insert";
                    DBAgent.ConnectionOpen();
                    DBAgent.Parameters.AddWithValue("@ResultCode", ResultCode);
                    DBAgent.Parameters.AddWithValue("@Log_Contents", Log_Contents);
                    DBAgent.Parameters.AddWithValue("@Log_Message", Log_Message);
                    DBAgent.Parameters.AddWithValue("@Log_Category", Log_Category);
                    DBAgent.Parameters.AddWithValue("@Log_Type", Log_Type);
                    DBAgent.Parameters.AddWithValue("@Log_URL", Log_URL);
                    DBAgent.Parameters.AddWithValue("@Log_Post", Log_Post);
                    DBAgent.Parameters.AddWithValue("@Log_Querystring", Log_Querystring);
                    DBAgent.Parameters.AddWithValue("@Log_IP", Log_IP);
                    // The returned DataSet is discarded; the call runs only for the procedure's
                    // insert.
                    ExecuteDataset(DBAgent);
                }

            }
            catch (System.Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Filters on Log_URL, which DonationDac fills with the failing method's name rather than a
        /// URL.
        /// </summary>
        public DataTable Usp_Web_Get_Log_list(string Log_URL)
        {
            try
            {
                using (SqlDbAgent DBAgent = new SqlDbAgent())
                {
                    DBAgent.ConnectionString = this.LogDB;
                    DBAgent.CommandType = CommandType.StoredProcedure;
                    DBAgent.CommandText = "Usp_Web_Get_Log_list";
                    DBAgent.ConnectionOpen();
                    DBAgent.Parameters.AddWithValue("@Log_URL", Log_URL);

                    DataTable rtnTable = ExecuteDataTable(DBAgent);

                    return rtnTable;
                }

            }
            catch (System.Exception e)
            {
                throw e;
            }
        }
    }
}
