/*
 * Gives data-access classes helpers that run a prepared SqlDbAgent and hand back a DataSet,
 * DataTable, scalar, affected-row count or reader. The caller sets the connection, command and
 * parameters and opens the connection first; each helper only executes and passes any exception
 * up.
 */
using System;
using System.Data;
using System.Data.SqlClient;

namespace Velveria.Framework.Database
{
    public abstract class DBAgentBase
    {
        protected DataSet ExecuteDataset(SqlDbAgent DBAgent)
        {
            DataSet ds = new DataSet();
            try
            {
                DBAgent.Fill(ds);
            }
            catch (System.Exception e)
            {
                throw e;
            }
            return ds;
        }

        protected DataTable ExecuteDataTable(SqlDbAgent DBAgent)
        {
            DataTable dt = new DataTable();
            // "Table" is the name a DataAdapter gives the first result set by default, so lookups
            // by that name find it either way.
            dt.TableName = "Table";
            try
            {
                // Fill into a DataTable loads only the first result set; any further result sets
                // from the procedure are dropped.
                DBAgent.Fill(dt);
            }
            catch (System.Exception e)
            {
                throw e;
            }
            return dt;
        }

        protected object ExecuteScalar(SqlDbAgent DBAgent)
        {
            object obj = null;
            try
            {
                obj = DBAgent.ExecuteScalar();
            }
            catch (System.Exception e)
            {
                throw e;
            }
            return obj;
        }

        protected int ExecuteNonQuery(SqlDbAgent DBAgent)
        {
            int rtn;
            try
            {
                rtn = DBAgent.ExecuteNonQuery();
            }
            catch (System.Exception e)
            {
                throw e;
            }
            return rtn;
        }

        protected SqlDataReader ExecuteReader(SqlDbAgent DBAgent)
        {
            SqlDataReader dr = null;
            try
            {
                // The reader comes back open and the caller must close it.
                dr = DBAgent.ExecuteReader();
            }
            catch (System.Exception e)
            {
                throw e;
            }
            return dr;
        }
    }
}
