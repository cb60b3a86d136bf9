/*
 * Adapts DbAgent to SQL Server by giving the base class SqlClientFactory. It re-exposes parameters
 * and readers as SqlClient types, which is what lets DonationDac call AddWithValue. Because the
 * members use new, they apply only when the object is typed as SqlDbAgent.
 */
using System.Data;
using System.Data.SqlClient;
using System.Data.Common;

namespace Velveria.Framework.Database
{
    /// <summary>
    /// SQL용 데이터베이스 에이전트
    /// </summary>
    public class SqlDbAgent : DbAgent
    {
        /// <summary>
        /// 생성자
        /// </summary>
        public SqlDbAgent()
            : base(SqlClientFactory.Instance)
        {
        }

        /// <summary>
        /// 생성자
        /// </summary>
        /// <param name="connectionName">연결 정보 이름</param>
        public SqlDbAgent(string connectionName)
            : base(SqlClientFactory.Instance, connectionName)
        {
        }

        /// <summary>
        /// 매개변수들
        /// </summary>
        public new SqlParameterCollection Parameters
        {
            // The downcast throws InvalidCastException if the base collection is not a
            // SqlParameterCollection.
            get { return (SqlParameterCollection)base.Parameters; }
        }

        /// <summary>
        /// Forwards behavior unchanged, so a flag such as CloseConnection acts as it does in the
        /// base.
        /// </summary>
        public new SqlDataReader ExecuteReader(CommandBehavior behavior)
        {
            return (SqlDataReader)base.ExecuteReader(behavior);
        }
        public new SqlDataReader ExecuteReader()
        {
            return (SqlDataReader)base.ExecuteReader();
        }
    }
}
