/*
 * Exercises the data-access layer against live databases. LogDac writes log rows and reads them
 * back by URL, and the Dac classes and MailLib log their own failures under the failing method's
 * name. DacMgr's RunProcedure overloads return row counts, tables, rows, sets and output values,
 * and the agent classes run commands on named SQL Client and ODBC connections. Each test first
 * calls WebContext.Begin, which provides the HTTP context and the application state that
 * connection strings are read from. A GUID-suffixed URL keeps each test's log rows apart from rows
 * left by earlier runs.
 */
using System;
using System.Data;
using System.Data.Odbc;
using System.Data.SqlClient;
using System.Web;
using Velveria.Framework.Database;
using Velveria.Framework.DataValue.App;
using Velveria.Framework.DataValue.AppSetting;
using Velveria.Framework.DataValue.Coin;
using Velveria.Framework.DataValue.Log;
using Velveria.Framework.Manager;
using Velveria.Framework.Util;
using Xunit;

namespace Velveria.Framework.Tests
{
    /// <summary>
    /// Checks that LogDac stores every field it is given, and that failing calls elsewhere leave a
    /// log row under their own method name.
    /// </summary>
    public class LogDacTests
    {
        /// <summary>
        /// The newest log row written for a method, which the data classes log as its URL.
        /// </summary>
        public static DataRow LastLog(string method)
        {
            DataTable rows = new LogDac().Usp_Web_Get_Log_list(method);
            // An empty result fails here as an assertion, not later as an index error on the next
            // line.
            Assert.NotEmpty(rows.Rows);
            // Row 0 is the newest row, since the list comes back newest first.
            return rows.Rows[0];
        }

        [Fact]
        public void WrittenLogRowsComeBackByUrl()
        {
            WebContext.Begin();
            // The "N" format gives 32 hex digits with no hyphens, so only this test's two inserts
            // match the URL.
            string url = "/log-" + Guid.NewGuid().ToString("N");
            new LogDac().Usp_Web_Log_insert(-1, "first|Page", "한글 message", "Web", "Error", url, "a=1", "q=2", "127.0.0.1");
            // The short overload omits post, query string and IP, and the IP is stored as an empty
            // string, as the assertions on row 0 show.
            new LogDac().Usp_Web_Log_insert(-2, "second|Page", "again", "Web", "Error", url);

            DataTable rows = new LogDac().Usp_Web_Get_Log_list(url);
            Assert.Equal(2, rows.Rows.Count);
            // Row 0 is the second insert because rows are returned newest first.
            Assert.Equal(-2, rows.Rows[0]["ResultCode"]);
            Assert.Equal("", rows.Rows[0]["Log_IP"]);
            Assert.Equal("한글 message", rows.Rows[1]["Log_Message"]);
            Assert.Equal("q=2", rows.Rows[1]["Log_Querystring"]);
            // regdate is set when the row is stored, so the test only checks that it is recent.
            Assert.True((DateTime)rows.Rows[1]["regdate"] > DateTime.Now.AddMinutes(-5));
        }

        [Fact]
        public void AFailingProcedureIsLoggedUnderItsMethod()
        {
            HttpApplicationState application = WebContext.Begin().Application;
            // The Account classes pointed at the TimeLog database, where their procedures don't exist.
            application["Account"] = SettingMgr.GetDBConn(EnumMgr.DB.TimeLog);
            try
            {
                // On a failed procedure AppDac returns null and does not throw.
                Assert.Null(new AppDac().Usp_Web_Get_AppVersionCheck("ios"));
                DataRow row = LastLog("Usp_Web_Get_AppVersionCheck");
                Assert.Equal(-80000, row["ResultCode"]);
                // Log_Contents holds the calling method and its class joined by '|', which here is
                // this test method.
                Assert.Equal("AFailingProcedureIsLoggedUnderItsMethod|LogDacTests", row["Log_Contents"]);
                Assert.Contains("Usp_Web_Get_AppVersionCheck does not exist", (string)row["Log_Message"]);
                Assert.Equal("Framework", row["Log_Category"]);

                // AppSettingDac reports the same failure by returning -80000 as its result.
                Assert.Equal(-80000, new AppSettingDac().Usp_Web_Set_CoinAutoExchange_Update(1, "Y"));
                Assert.Contains("does not exist", (string)LastLog("Usp_Web_Set_CoinAutoExchange_Update")["Log_Message"]);

                int totalCoin, shopIdx;
                string shopName;
                // CoinDac logs the failure and then lets the SqlException reach the caller.
                Assert.Throws<SqlException>(() => new CoinDac().Usp_Web_Set_Coin_Use_password(1, 1, "pw", 1, out totalCoin, out shopName, out shopIdx));
                Assert.Contains("does not exist", (string)LastLog("Usp_Web_Set_Coin_Use_password")["Log_Message"]);
            }
            finally
            {
                // A non-null Account value survives Begin, as GlobalMgrTests shows, so it is
                // cleared first and Begin then restores the configured connection for later tests.
                application["Account"] = null;
                WebContext.Begin();
            }
        }

        [Fact]
        public void MailThatReachesNoServerIsLogged()
        {
            WebContext.Begin();
            // sendMsSmtp returns -80000 and logs that code when the mail cannot be sent.
            Assert.Equal(-80000, new MailLib().sendMsSmtp("user@mail.example", "title", "body"));
            Assert.Equal(-80000, LastLog("sendMsSmtp")["ResultCode"]);
            // sendGoogleSmtp returns -1 instead, and its log row has the type "Exception".
            Assert.Equal(-1, new MailLib().sendGoogleSmtp("user@mail.example", "sender@mail.example", "pw", "title", "body"));
            Assert.Equal("Exception", LastLog("sendGoogleSmtp")["Log_Type"]);
        }
    }

    /// <summary>
    /// Drives DacMgr's RunProcedure overloads directly against the TimeLog and Account databases.
    /// </summary>
    public class DbManagerTests
    {
        private static SqlParameter[] LogRow(string url)
        {
            return new[]
            {
                new SqlParameter("@ResultCode", 7), new SqlParameter("@Log_Contents", "c"), new SqlParameter("@Log_Message", "m"),
                new SqlParameter("@Log_Category", "k"), new SqlParameter("@Log_Type", "t"), new SqlParameter("@Log_URL", url),
                new SqlParameter("@Log_Post", null), new SqlParameter("@Log_Querystring", ""), new SqlParameter("@Log_IP", "")
            };
        }

        private static SqlParameter[] ByUrl(string url)
        {
            return new[] { new SqlParameter("@Log_URL", url) };
        }

        [Fact]
        public void RunsProceduresInEachForm()
        {
            WebContext.Begin();
            DacMgr db = new DacMgr(EnumMgr.DB.TimeLog);
            string url = "/dbm-" + Guid.NewGuid().ToString("N");
            int returnValue;

            // The plain form returns the affected row count, and the returnValue form also gives
            // the procedure's return value, 0 here.
            Assert.Equal(1, db.RunProcedure("Usp_Web_Error_Log_insert", LogRow(url)));
            Assert.Equal(1, db.RunProcedure("Usp_Web_Error_Log_insert", LogRow(url), out returnValue));
            Assert.Equal(0, returnValue);

            DataTable table;
            // Both LogRow inserts above share the URL, so two rows are expected.
            db.RunProcedure("Usp_Web_Get_Log_list", ByUrl(url), out table);
            Assert.Equal(2, table.Rows.Count);
            Assert.Equal(DBNull.Value, table.Rows[0]["Log_Post"]);
            db.RunProcedure("Usp_Web_Get_Log_list", ByUrl(url), out table, out returnValue);
            // Tables filled by RunProcedure are named "Tbl".
            Assert.Equal("Tbl", table.TableName);

            DataRow row;
            // The DataRow form yields the first row of the result.
            db.RunProcedure("Usp_Web_Get_Log_list", ByUrl(url), out row);
            Assert.Equal(7, row["ResultCode"]);
            // When nothing matches, the row comes back null rather than throwing.
            db.RunProcedure("Usp_Web_Get_Log_list", ByUrl("/none"), out row, out returnValue);
            Assert.Null(row);

            DataSet set;
            // The DataSet form stores its result under the table name "Tbl".
            db.RunProcedure("Usp_Web_Get_Log_list", ByUrl(url), out set);
            Assert.Equal(2, set.Tables["Tbl"].Rows.Count);
            db.RunProcedure("Usp_Web_Get_Log_list", ByUrl(url), out set, out returnValue);
            Assert.Equal(0, returnValue);
        }

        private static SqlParameter Output(string name, SqlDbType type)
        {
            // Int and DateTime are fixed-size types, so these output parameters need no size.
            return new SqlParameter(name, type) { Direction = ParameterDirection.Output };
        }

        [Fact]
        public void ReturnsOutputValuesInOrder()
        {
            WebContext.Begin();
            DacMgr db = new DacMgr(EnumMgr.DB.Account);
            // The first pass expects an auth count of 1, so the phone must not have been used
            // before.
            string phone = Accounts.NewPhone();
            object[] outputs;
            int returnValue;
            // Two passes cover both output overloads and show the auth count rising from 1 to 2
            // for the same phone.
            for (int count = 1; count <= 2; count++)
            {
                SqlParameter[] inputs = { new SqlParameter("@auth_Type", 1), new SqlParameter("@auth_phone", phone), new SqlParameter("@auth_num", "123456") };
                SqlParameter[] declared = { Output("@auth_count", SqlDbType.Int), Output("@resultCode", SqlDbType.Int), Output("@block_endDate", SqlDbType.DateTime), Output("@auth_idx", SqlDbType.Int) };
                if (count == 1) db.RunProcedure("Usp_Web_Set_Auth_Insert", inputs, declared, out outputs);
                else db.RunProcedure("Usp_Web_Set_Auth_Insert", inputs, declared, out outputs, out returnValue);
                // Output values come back in the order the parameters were declared: auth_count,
                // resultCode, block_endDate and auth_idx.
                Assert.Equal(new object[] { count, 1, DBNull.Value }, new[] { outputs[0], outputs[1], outputs[2] });
                Assert.True((int)outputs[3] > 0);
            }
        }

        [Fact]
        public void AFailedCallClosesTheConnection()
        {
            WebContext.Begin();
            DacMgr db = new DacMgr(EnumMgr.DB.TimeLog);
            DataTable table;
            DataSet set;
            object[] outputs;
            // A null parameter array is accepted, and the exception comes from the missing
            // procedure.
            Assert.Throws<SqlException>(() => db.RunProcedure("No_Such_Procedure", null));
            Assert.Throws<SqlException>(() => db.RunProcedure("No_Such_Procedure", null, out table));
            Assert.Throws<SqlException>(() => db.RunProcedure("No_Such_Procedure", null, new SqlParameter[0], out outputs));
            Assert.Throws<SqlException>(() => db.RunProcedure("No_Such_Procedure", null, out set));
            // The same DacMgr must still run a call after four failures.
            db.RunProcedure("Usp_Web_Get_Log_list", ByUrl("/none"), out table);
            Assert.Empty(table.Rows);
            // A DbManager made with the parameterless constructor throws NullReferenceException
            // when a procedure is run on it.
            Assert.Throws<NullReferenceException>(() => new DbManager().RunProcedure("Usp_Web_Get_Log_list", null));
        }
    }

    public class DbAgentTests
    {
        [Fact]
        public void SqlAgentRunsACommandOnANamedConnection()
        {
            WebContext.Begin();
            string url = "/agent-" + Guid.NewGuid().ToString("N");
            // The agent opens a connection by name and is configured through its settable
            // CommandType and CommandText.
            using (SqlDbAgent agent = new SqlDbAgent("TimeLog") { CommandType = CommandType.StoredProcedure, CommandText = "Usp_Web_Error_Log_insert" })
            {
                // The connection is opened explicitly and closed with ConnectionClose before the
                // using block disposes the agent.
                agent.ConnectionOpen();
                foreach (string name in new[] { "@Log_Contents", "@Log_Message", "@Log_Category", "@Log_Type", "@Log_Post", "@Log_Querystring", "@Log_IP" })
                    agent.Parameters.AddWithValue(name, "");
                agent.Parameters.AddWithValue("@ResultCode", 3);
                agent.Parameters.AddWithValue("@Log_URL", url);
                // The insert affects one row.
                Assert.Equal(1, agent.ExecuteNonQuery());

                agent.CommandText = "Usp_Web_Get_Log_list";
                // The list procedure takes only @Log_URL, so the insert's parameters are cleared
                // before reuse.
                agent.Parameters.Clear();
                agent.Parameters.AddWithValue("@Log_URL", url);
                // ExecuteScalar returns the first column of the first row, which is an int here.
                Assert.IsType<int>(agent.ExecuteScalar());
                using (SqlDataReader reader = agent.ExecuteReader(CommandBehavior.SingleRow))
                {
                    Assert.True(reader.Read());
                    Assert.Equal(3, reader["ResultCode"]);
                }
                agent.ConnectionClose();
            }
        }

        [Fact]
        public void OdbcAgentRunsACommandOnANamedConnection()
        {
            WebContext.Begin();
            string url = "/odbc-" + Guid.NewGuid().ToString("N");
            // The row is written over SQL Client through LogDac and then read back over the ODBC
            // connection.
            new LogDac().Usp_Web_Log_insert(4, "c", "m", "k", "t", url);
            // ODBC binds parameters by position to the '?' markers in the CALL escape, so the
            // parameter name is not used for matching.
            using (OdbcDbAgent agent = new OdbcDbAgent("TimeLogOdbc") { CommandType = CommandType.StoredProcedure, CommandText = "{CALL Usp_Web_Get_Log_list(?)}" })
            {
                agent.ConnectionOpen();
                agent.Parameters.AddWithValue("@Log_URL", url);
                DataTable table = new DataTable();
                agent.Fill(table);
                // Convert.ToInt32 accepts whichever numeric type the ODBC driver returns for
                // ResultCode.
                Assert.Equal(4, Convert.ToInt32(table.Rows[0]["ResultCode"]));
                // After Fill, the same agent runs the command again as a reader.
                using (OdbcDataReader reader = agent.ExecuteReader())
                {
                    Assert.True(reader.Read());
                    Assert.Equal(url, reader["Log_URL"]);
                }
            }
        }

        [Fact]
        public void EntityContextConnectsThroughTheStandIn()
        {
            WebContext.Begin();
            using (timeAccountContext context = new timeAccountContext())
            {
                context.Database.Connection.Open();
                Assert.Equal(ConnectionState.Open, context.Database.Connection.State);
                // The opened connection's database is Account.
                Assert.Equal("Account", context.Database.Connection.Database);
            }
        }
    }
}
