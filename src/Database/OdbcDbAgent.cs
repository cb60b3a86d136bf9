/*
 * Adapts DbAgent to ODBC by giving the base class the ODBC provider factory. It re-exposes
 * parameters and readers under their ODBC types so callers avoid casts. The members use new, not
 * override, so they apply only when the object is typed as OdbcDbAgent.
 */
using System.Data;
using System.Data.Odbc;
using System.Data.Common;

namespace Velveria.Framework.Database
{
    /// <summary>
    /// ODBC용 데이터베이스 에이전트
    /// </summary>
    public class OdbcDbAgent : DbAgent
    {
        /// <summary>
        /// 생성자
        /// </summary>
        public OdbcDbAgent()
            : base(OdbcFactory.Instance)
        {
        }

        /// <summary>
        /// 생성자
        /// </summary>
        /// <param name="connectionName">연결 정보 이름</param>
        public OdbcDbAgent(string connectionName)
            : base(OdbcFactory.Instance, connectionName)
        {
        }

        /// <summary>
        /// 매개변수들
        /// </summary>
        public new OdbcParameterCollection Parameters
        {
            // The downcast throws InvalidCastException if the base collection is not an
            // OdbcParameterCollection.
            get { return (OdbcParameterCollection)base.Parameters; }
        }

        /// <summary>
        /// Forwards behavior unchanged to the base, so a flag such as CloseConnection acts as it
        /// does there.
        /// </summary>
        public new OdbcDataReader ExecuteReader(CommandBehavior behavior)
        {
            return (OdbcDataReader)base.ExecuteReader(behavior);
        }
        public new OdbcDataReader ExecuteReader()
        {
            return (OdbcDataReader)base.ExecuteReader();
        }
    }
}
