using System;
using System.Configuration;
using System.Data;
using System.Data.Common;

namespace Velveria.Framework.Database
{
    /// <summary>
    /// 데이터베이스 에이전트 : 공급자 팩터리로 만든 연결 하나와 명령 하나로 작업한다.
    /// </summary>
    public abstract class DbAgent : IDisposable
    {
        #region 멤버
        private readonly DbProviderFactory factory;
        private readonly DbConnection connection;
        private readonly DbCommand command;
        #endregion

        #region Constructor
        /// <summary>
        /// 생성자
        /// </summary>
        /// <param name="factory">공급자 팩터리</param>
        protected DbAgent(DbProviderFactory factory)
        {
            this.factory = factory;
            this.connection = factory.CreateConnection();
            this.command = factory.CreateCommand();
            this.command.Connection = this.connection;
        }

        /// <summary>
        /// 생성자
        /// </summary>
        /// <param name="factory">공급자 팩터리</param>
        /// <param name="connectionName">연결 정보 이름 (config의 connectionStrings)</param>
        protected DbAgent(DbProviderFactory factory, string connectionName)
            : this(factory)
        {
            this.connection.ConnectionString = ConfigurationManager.ConnectionStrings[connectionName].ConnectionString;
        }
        #endregion

        #region 속성
        /// <summary>
        /// 연결 문자열
        /// </summary>
        public string ConnectionString
        {
            get { return this.connection.ConnectionString; }
            set { this.connection.ConnectionString = value; }
        }

        /// <summary>
        /// 명령 형식
        /// </summary>
        public CommandType CommandType
        {
            get { return this.command.CommandType; }
            set { this.command.CommandType = value; }
        }

        /// <summary>
        /// 명령 문장 (저장 프로시저 이름 또는 SQL)
        /// </summary>
        public string CommandText
        {
            get { return this.command.CommandText; }
            set { this.command.CommandText = value; }
        }

        /// <summary>
        /// 매개변수들
        /// </summary>
        public DbParameterCollection Parameters
        {
            get { return this.command.Parameters; }
        }
        #endregion

        #region 연결
        public void ConnectionOpen()
        {
            this.connection.Open();
        }

        public void ConnectionClose()
        {
            this.connection.Close();
        }
        #endregion

        #region 실행
        public int ExecuteNonQuery()
        {
            return this.command.ExecuteNonQuery();
        }

        public object ExecuteScalar()
        {
            return this.command.ExecuteScalar();
        }

        public DbDataReader ExecuteReader()
        {
            return this.command.ExecuteReader();
        }

        public DbDataReader ExecuteReader(CommandBehavior behavior)
        {
            return this.command.ExecuteReader(behavior);
        }

        /// <summary>
        /// 명령의 결과 집합들로 DataSet을 채운다.
        /// </summary>
        public int Fill(DataSet ds)
        {
            using (DbDataAdapter adapter = this.factory.CreateDataAdapter())
            {
                adapter.SelectCommand = this.command;
                return adapter.Fill(ds);
            }
        }

        /// <summary>
        /// 명령의 첫 결과 집합으로 DataTable을 채운다.
        /// </summary>
        public int Fill(DataTable dt)
        {
            using (DbDataAdapter adapter = this.factory.CreateDataAdapter())
            {
                adapter.SelectCommand = this.command;
                return adapter.Fill(dt);
            }
        }
        #endregion

        /// <summary>
        /// 명령과 연결을 닫고 해제한다.
        /// </summary>
        public void Dispose()
        {
            this.command.Dispose();
            this.connection.Dispose();
        }
    }
}
