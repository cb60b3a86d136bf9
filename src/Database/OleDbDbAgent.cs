/*
 * Adapts DbAgent to OLE DB by giving the base class the OLE DB provider factory. It re-exposes
 * parameters and readers under their OLE DB types. Because they use new, not override, these typed
 * members apply only when the object is typed as OleDbDbAgent.
 */
using System.Data;
using System.Data.OleDb;
using System.Data.Common;

namespace Velveria.Framework.Database
{
    /// <summary>
    /// OLE DB용 데이터베이스 에이전트
    /// </summary>
    public class OleDbDbAgent : DbAgent
    {
        /// <summary>
        /// 생성자
        /// </summary>
        public OleDbDbAgent()
            : base(OleDbFactory.Instance)
        {
        }

        /// <summary>
        /// 생성자
        /// </summary>
        /// <param name="connectionName">연결 정보 이름</param>
        public OleDbDbAgent(string connectionName)
            : base(OleDbFactory.Instance, connectionName)
        {
        }

        /// <summary>
        /// 매개변수들
        /// </summary>
        public new OleDbParameterCollection Parameters
        {
            // The downcast throws InvalidCastException if the base collection is not an
            // OleDbParameterCollection.
            get { return (OleDbParameterCollection)base.Parameters; }
        }

        /// <summary>
        /// Forwards behavior unchanged to the base, so a flag such as CloseConnection acts as it
        /// does there.
        /// </summary>
        public new OleDbDataReader ExecuteReader(CommandBehavior behavior)
        {
            return (OleDbDataReader)base.ExecuteReader(behavior);
        }
        public new OleDbDataReader ExecuteReader()
        {
            return (OleDbDataReader)base.ExecuteReader();
        }
    }
}
