/*
 * Runs stored procedures on one SqlConnection held per instance, through RunProcedure overloads
 * that differ in what they return. The shown overloads return affected rows, the procedure's
 * RETURN value, the first table or row, a whole DataSet, or output parameter values. Every
 * overload opens the connection, builds a command with BuildQueryCommand or
 * BuildReturnValueCommand, executes it, and closes the connection in a finally block. Because the
 * connection is shared, one instance must not run two procedures at once.
 */
using System;
using System.Data;
using System.Data.SqlClient;

namespace Velveria.Framework.Database
{
    public class DbManager
    {
        /// <summary>
        /// Created only by the string constructor; the parameterless constructor leaves it null, so
        /// any RunProcedure call then fails at Open.
        /// </summary>
        private SqlConnection sqlConnection;
        private string strConnect;

        public DbManager()
        {
        }
        public DbManager(string strDBCon)
        {
            this.strConnect = strDBCon;
            sqlConnection = new SqlConnection(strConnect);
        }

        /// <summary>
        /// Adds a parameter named ReturnValue with direction ReturnValue to receive the integer
        /// from the procedure's RETURN statement; the overloads read it back by that name after
        /// execution.
        /// </summary>
        private SqlCommand BuildReturnValueCommand(string storedProcName, IDataParameter[] parameters)
        {
            SqlCommand cmd = BuildQueryCommand(storedProcName, parameters);
            cmd.Parameters.Add(new SqlParameter("ReturnValue",
                SqlDbType.Int, 4, ParameterDirection.ReturnValue, false, 0, 0, string.Empty, DataRowVersion.Default, null));
            return cmd;
        }

        private SqlCommand BuildQueryCommand(string storedProcName, IDataParameter[] parameters)
        {
            SqlCommand cmd = new SqlCommand(storedProcName, sqlConnection);
            cmd.CommandType = CommandType.StoredProcedure;

            if (parameters != null)
            {
                // The foreach casts each entry to SqlParameter, so an array holding another
                // IDataParameter type throws InvalidCastException here.
                foreach (SqlParameter parameter in parameters)
                {
                    // SqlClient does not send a parameter whose Value is null, so the procedure
                    // would see it as not supplied; DBNull.Value sends an explicit SQL NULL
                    // instead.
                    if (parameter.Value == null) parameter.Value = DBNull.Value;
                    // A SqlParameter can belong to only one command's collection, so passing the
                    // same parameter objects to a second call throws ArgumentException.
                    cmd.Parameters.Add(parameter);
                }
            }
            return cmd;
        }

        /// <summary>
        /// The connection is opened and closed inside each call, so it must be closed on entry; it
        /// is closed again even when execution throws.
        /// </summary>
        public int RunProcedure(string storedProcName, IDataParameter[] parameters)
        {
            sqlConnection.Open();
            try
            {
                SqlCommand cmd = BuildQueryCommand(storedProcName, parameters);

                int rowsAffected = cmd.ExecuteNonQuery();

                return rowsAffected;
            }
            finally
            {
                sqlConnection.Close();
            }
        }


        public int RunProcedure(string storedProcName, IDataParameter[] parameters, out int intReturnVal)
        {
            sqlConnection.Open();
            try
            {
                SqlCommand cmd = BuildReturnValueCommand(storedProcName, parameters);
                int rowsAffected = cmd.ExecuteNonQuery();
                // Read after ExecuteNonQuery; the unboxing cast holds because a RETURN value is
                // always an int.
                intReturnVal = (int)cmd.Parameters["ReturnValue"].Value;

                return rowsAffected;
            }
            finally
            {
                sqlConnection.Close();
            }
        }

        public void RunProcedure(string storedProcName, IDataParameter[] parameters, out DataTable dt)
        {
            DataSet rtnDs = new DataSet();
            sqlConnection.Open();
            try
            {
                SqlDataAdapter sqlDa = new SqlDataAdapter();
                sqlDa.SelectCommand = BuildQueryCommand(storedProcName, parameters);

                // Fill leaves the connection open because it was already open when called, and the
                // finally block closes it. Result sets are named Tbl, Tbl1, Tbl2 and so on.
                sqlDa.Fill(rtnDs, "Tbl");
            }
            finally
            {
                sqlConnection.Close();
            }
            // dt stays null only when the procedure returns no result set; an empty result set
            // still yields a table with zero rows.
            dt = null;
            if (rtnDs != null)
            {
                if (rtnDs.Tables.Count > 0)
                {
                    dt = rtnDs.Tables[0];
                }
            }
        }

        public void RunProcedure(string storedProcName, IDataParameter[] parameters, out DataTable dt, out int intReturnVal)
        {
            DataSet rtnDs = new DataSet();
            sqlConnection.Open();
            try
            {
                SqlDataAdapter sqlDa = new SqlDataAdapter();
                sqlDa.SelectCommand = BuildReturnValueCommand(storedProcName, parameters);

                sqlDa.Fill(rtnDs, "Tbl");
                // Read only after Fill, because SqlClient sets the RETURN value once the result
                // reader has been closed.
                intReturnVal = (int)sqlDa.SelectCommand.Parameters["ReturnValue"].Value;
            }
            finally
            {
                sqlConnection.Close();
            }

            dt = null;
            if (rtnDs != null)
            {
                if (rtnDs.Tables.Count > 0)
                {
                    dt = rtnDs.Tables[0];
                }
            }
        }

        public void RunProcedure(string storedProcName, IDataParameter[] parameters, out DataRow dtRow)
        {
            DataSet rtnDs = new DataSet();
            sqlConnection.Open();
            try
            {
                SqlDataAdapter sqlDa = new SqlDataAdapter();
                sqlDa.SelectCommand = BuildQueryCommand(storedProcName, parameters);

                sqlDa.Fill(rtnDs, "Tbl");
            }
            finally
            {
                sqlConnection.Close();
            }
            // Gives the first row of the first result set, or null when there are no rows; the row
            // still belongs to its DataTable through its Table property.
            dtRow = null;
            if (rtnDs != null)
            {
                if (rtnDs.Tables.Count > 0)
                {
                    if (rtnDs.Tables[0].Rows.Count > 0)
                    {
                        dtRow = rtnDs.Tables[0].Rows[0];
                    }
                }
            }
        }

        public void RunProcedure(string storedProcName, IDataParameter[] parameters, out DataRow dtRow, out int intReturnVal)
        {
            DataSet rtnDs = new DataSet();
            sqlConnection.Open();
            try
            {
                SqlDataAdapter sqlDa = new SqlDataAdapter();
                sqlDa.SelectCommand = BuildReturnValueCommand(storedProcName, parameters);

                sqlDa.Fill(rtnDs, "Tbl");
                intReturnVal = (int)sqlDa.SelectCommand.Parameters["ReturnValue"].Value;
            }
            finally
            {
                sqlConnection.Close();
            }

            dtRow = null;
            if (rtnDs != null)
            {
                if (rtnDs.Tables.Count > 0)
                {
                    if (rtnDs.Tables[0].Rows.Count > 0)
                    {
                        dtRow = rtnDs.Tables[0].Rows[0];
                    }
                }
            }
        }

        public int RunProcedure(string storedProcName, IDataParameter[] parametersInput, IDataParameter[] parametersOutput, out object[] objArrOutput)
        {
            // Sized before Open, so a null parametersOutput throws NullReferenceException before
            // any connection is made.
            objArrOutput = new object[parametersOutput.Length];
            sqlConnection.Open();
            try
            {
                SqlCommand cmd = BuildQueryCommand(storedProcName, parametersInput);

                // Output parameters are added as given, skipping the null-to-DBNull step, so the
                // caller must already have set their Direction to Output or InputOutput.
                foreach (SqlParameter parameter in parametersOutput)
                {
                    cmd.Parameters.Add(parameter);
                }

                int rowsAffected = cmd.ExecuteNonQuery();
                int i=0;

                // Values follow the order of parametersOutput and are looked up by name. For
                // outputs [@count, @name], objArrOutput[0] holds @count and objArrOutput[1] holds
                // @name.
                foreach (SqlParameter parameter in parametersOutput)
                {
                    objArrOutput[i] = cmd.Parameters[parameter.ParameterName].Value;
                    i++;
                }
                return rowsAffected;
            }
            finally
            {
                sqlConnection.Close();
            }
        }

        public int RunProcedure(string storedProcName, IDataParameter[] parametersInput, IDataParameter[] parametersOutput, out object[] objArrOutput, out int intReturnVal)
        {
            objArrOutput = new object[parametersOutput.Length];
            sqlConnection.Open();
            try
            {
                SqlCommand cmd = BuildReturnValueCommand(storedProcName, parametersInput);

                foreach (SqlParameter parameter in parametersOutput)
                {
                    cmd.Parameters.Add(parameter);
                }

                int rowsAffected = cmd.ExecuteNonQuery();
                intReturnVal = (int)cmd.Parameters["ReturnValue"].Value;
                int i = 0;

                foreach (SqlParameter parameter in parametersOutput)
                {
                    objArrOutput[i] = cmd.Parameters[parameter.ParameterName].Value;
                    i++;
                }
                return rowsAffected;
            }
            finally
            {
                sqlConnection.Close();
            }
        }

        /// <summary>
        ///  다수의 테이블이 필요할때 사용
        /// </summary>
        /// <param name="storedProcName"></param>
        /// <param name="parameters"></param>
        /// <param name="ds"></param>
        public void RunProcedure(string storedProcName, IDataParameter[] parameters, out DataSet ds)
        {
            DataSet rtnDs = new DataSet();
            sqlConnection.Open();
            try
            {
                SqlDataAdapter sqlDa = new SqlDataAdapter();
                sqlDa.SelectCommand = BuildReturnValueCommand(storedProcName, parameters);

                // Keeps every result set, named Tbl, Tbl1 and so on. ds is assigned inside the
                // try, so after an exception it is never set and the exception propagates once the
                // connection closes.
                sqlDa.Fill(rtnDs, "Tbl");

                ds = rtnDs;
            }
            finally
            {
                sqlConnection.Close();
            }
        }

        public void RunProcedure(string storedProcName, IDataParameter[] parameters, out DataSet ds, out int intReturnVal)
        {
            DataSet rtnDs = new DataSet();
            sqlConnection.Open();
            try
            {
                SqlDataAdapter sqlDa = new SqlDataAdapter();
                sqlDa.SelectCommand = BuildReturnValueCommand(storedProcName, parameters);

                sqlDa.Fill(rtnDs, "Tbl");
                ds = rtnDs;

                // As in the DataTable overload, the RETURN value is read only after Fill has
                // closed the reader.
                intReturnVal = (int)sqlDa.SelectCommand.Parameters["ReturnValue"].Value;
            }
            finally
            {
                sqlConnection.Close();
            }
        }
    }


}
