/*
 * Wraps either a table name and type or an SQL command, together with a connection and the
 * transaction taken from it. It creates a statement builder the first time one is needed and uses
 * it to run queries and fill result sets. For result sets, the object type chooses the classes:
 * type 4 gets table-specific ones, type 18 gets a result set built with the builder's j, and every
 * other type gets the defaults. Each query path creates a result set, copies settings from the
 * connection, then executes it through RunResultSet. UG closes everything and hands the updatable
 * path's selector back to the builder. Several getters return fixed values, and some setters do
 * nothing.
 */
using System.Windows.Forms;
using System;
using System.Resources;

namespace dmp230t
{
	internal class NjU : to{
		private dLs _sqlCommand;
		/// <summary>
		/// Decides which builder and result set classes are used; it stays 0 when the command
		/// constructor is used.
		/// </summary>
		private int _objectType;
		private Njd _connection;
		private NjN _transaction;
		private Ntc _resultSet;
		private Nji _stmBuilder;
		/// <summary>
		/// Only one of these two builders is ever created, and _stmBuilder points to whichever one
		/// it is.
		/// </summary>
		private Nji _defaultStmBuilder;
		private NjV _tableStmBuilder;
		/// <summary>
		/// Set only by O() and cleared by UG().
		/// </summary>
		private Njb _selector;
		private bool _useBulkInsert;
		private Nsp _tableName = new Nsp();
		private Lxz _lockMode = Lxz.Default;
		/// <summary>
		/// Stays -1 until mi() stores a value.
		/// </summary>
		private int _queryTimeout = -1;

/// <summary>
///  构造方法
/// </summary>
///  <param name="tableName">数据表名</param>
///  <param name="tableType">数据表类型</param>
///  <param name="connection">连接对象</param>
		public NjU(string tableName,int tableType,Njd connection)
		{
			_tableName.q(tableName);
			_objectType=tableType;
			_connection=connection;
            // The transaction is captured once, here, and later passed to the builder; a null
            // connection gives a null transaction.
            _transaction = connection == null ? null : connection.fI();
		}
/// <summary>
/// 构造方法
/// </summary>
/// <param name="connection"></param>
/// <param name="sqlCommand"></param>
		public NjU(Njd connection,dLs sqlCommand )
		{
			_sqlCommand=sqlCommand;
			_connection=connection;
            _transaction = connection == null ? null : connection.fI();
		}

        /// <summary>
        /// 设置表名
        /// </summary>
        /// <param name="tableName">表名</param>
        /// <param name="tableType"></param>
		public void x(string tableName,int tableType)
		{
			// An existing _stmBuilder is not rebuilt, so after the first query a new name or type
			// only affects the result set classes chosen in D(bool).
			_tableName.q(tableName);
			_objectType=tableType;
		}
        /// <summary>
        /// 返加表结构
        /// </summary>
        public Ec UJ()
		{
			Ec e_metaData = _connection.fT();
            return e_metaData;
		}
        /// <summary>
        /// 返加执行执行结果集名称
        /// </summary>
        public string UX()
	    {
            string retStr = "0";
            return retStr;
		}
        /// <summary>
        /// 获得表更新器
        /// </summary>
        public dUH D()
		{
			dUH t_rowUpdator=_selector;
			return t_rowUpdator;
		}
        /// <summary>
        /// 获得sql命令
        /// </summary>
        public dLs Uo()
		{
			dLs e_sqlCommand = _sqlCommand;
			return e_sqlCommand;
		}
        public void ml(dLs sqlCommand)
		{
		}
        /// <summary>
        /// 获得加载选项
        /// </summary>
        public dUz Ui()
		{
            dUz retOption = null;
            return retOption;
		}
        public void mb(dUz loadOption)
		{
		}
        /// <summary>
        /// 关闭
        /// </summary>
        public void UG()
		{
			if(_selector!=null){
				// The selector's D() goes back to the builder before the result set and connection
				// are closed.
				_stmBuilder.B(_selector.D());
			}
			if(_resultSet!=null)
				_resultSet.C();
			if(_connection!=null){
				// When fM() is true the connection is closed and dropped. Otherwise Ko() is
				// called, and if fx() is true, K(false) undoes the K(true) that RunResultSet sets
				// for SelectForUpdate.
				if(_connection.fM()){
					_connection.T();
					_connection=null;
				}else{
					_connection.Ko();
					if(_connection.fx()){
						_connection.K(false);
					}
				}
			}
			// Only the selector is cleared; _resultSet and _stmBuilder are kept.
			_selector = null;
		}
        /// <summary>
        /// 设置批量插入
        /// </summary>
        public void mc(bool useBulkInsert)
		{
			_useBulkInsert=useBulkInsert;
		}
        /// <summary>
        /// 获得批量插入标示
        /// </summary>
        public bool Ul()
		{
			bool t_useBulkInsert = _useBulkInsert;
			return t_useBulkInsert;
		}
        /// <summary>
        /// 获得数据连接对象
        /// </summary>
        public Njd x()
		{
			Njd t_curConnection = _connection;
			return t_curConnection;
		}
        /// <summary>
        /// 获得结果集
        /// </summary>
        /// <returns></returns>
        public Ntc M()
		{
            // Equivalent to D(false): a non-buffered, read-only query.
            Ntc e_ResultSet = D(false);
			return e_ResultSet;
		}
        public Ntc D(bool isBufferMod)
        {
            Ntc e_ResultSet;
            // Object type 4 and 18 pick specialised result set classes; type 18 needs the
            // builder's j, so the builder is created first if it does not exist yet.
            if ((_objectType == 4))
            {
                _resultSet = new Njc(null, _connection);
            }
            else
                if ((_objectType == 18))
                {
                    // Ntz needs the builder's j, so the builder must exist before the result set
                    // is constructed.
                    InitStmBuilder();
                    _resultSet = new Ntz(null, _connection, _stmBuilder.j);
                }
                else
                {
                    _resultSet = new Ntc(null, _connection);
                }
            // x() here is the parameterless getter for _connection, so all three settings come
            // from the connection.
            _resultSet.q(x().I());
            _resultSet.C(x().v());
            _resultSet.T(x().fK());

            this.RunResultSet(false, isBufferMod);
            e_ResultSet = _resultSet;
            return e_ResultSet;
		}
        /// <summary>
        /// 执行sql语句
        /// </summary>
        /// <param name="sql">执行的sql语句</param>
        public void x(Ntx sql)
		{
			InitStmBuilder();
			_stmBuilder.g(sql);
		}
        /// <summary>
        /// 获得表更新器
        /// </summary>
        public dUH O()
		{
			// Unlike D(bool), this result set is given this object as its owner and is run as
			// updatable.
			_resultSet = new Ntc(this,_connection);
			_resultSet.q(x().I());
            _resultSet.C(x().v());
            _resultSet.T(x().fK());

            this.RunResultSet(true, false);
			// The selector built here is the value returned, and UG later hands it back to the
			// builder.
			_selector=new Njb(dUR.O(_resultSet.md()),null,_resultSet.M());
			dUH e_ResultSet = _selector;
			return e_ResultSet;
		}
        /// <summary>
        /// 返回记录总数
        /// </summary>
        public int E()
		{
			// Runs a full query through M() just to count rows: mp() is returned when K() is true,
			// otherwise 0.
			Ntc t_resultSet=M();
			int retCount;
			if(t_resultSet.K()){
				retCount = t_resultSet.mp();
			}else{
				retCount=0;	
			}
			return retCount;
		}
        /// <summary>
        /// 执行sql语句
        /// </summary>
        /// <param name="sql">执行的语句</param>
        /// <param name="rowsetPos">结果集位置</param>
        /// <param name="paras">参数</param>
		public void D(string sql, int rowsetPos, string paras)
		{
			// Passes 1 as the first argument to QS, together with the caller's rowset position and
			// parameters.
			ExecuteStatement(1, rowsetPos, sql, paras);
		}
        /// <summary>
        /// 执行sql语句
        /// </summary>
        /// <param name="sql">执行的语句</param>
        public void M(string sql)
		{
			// Passes 2 with rowset position -1 and no parameters.
			ExecuteStatement(2, -1, sql, null);
		}
        /// <summary>
        /// 执行事物
        /// </summary>
        public void B()
		{
			// Does nothing when no query has created a builder yet.
			if(_stmBuilder!=null)
				_stmBuilder.w();
		}
        /// <summary>
        /// 设置锁定方式
        /// </summary>
        public void O(Lxz aLevel){
			_lockMode=aLevel;
		}
/// <summary>
/// 获取主键
/// </summary>
/// <returns></returns>
public String[] Ub()
{
	String[] pkFields=null;
    return pkFields;
}
/// <summary>
/// 获取自增字段名.
/// </summary>
/// <param name="tableName">表名称</param>
/// <returns>自增字段名</returns>
public String mZ(String tableName)
{
    string autoField = null;
    return autoField;
}
/// <summary>
/// 设置自增字段值
/// </summary>
/// <param name="tableName">表名称</param>
/// <param name="fieldValue">字段值</param>
public void eW(String tableName,String fieldValue)
{
}
	/// <summary>
	/// 内部方法
	/// </summary>
		private void ExecuteStatement(int aSelectForUpdate, int rowsetPos, string sSql, string sParas)
		{
			InitStmBuilder();
			_stmBuilder.QS(aSelectForUpdate, rowsetPos, sSql,sParas);
		}
        /// <summary>
        /// 执行sql语句
        /// </summary>
        /// <param name="sql">执行的语句</param>
		public void E(string sql)
		{
			InitStmBuilder();
			_stmBuilder.u(sql);
		}
/// <summary>
/// 初始化sql执行器
/// </summary>
		private void InitStmBuilder()
		{
			// The builder is created once; its class depends on _objectType at the moment of that
			// first call.
			if(_stmBuilder==null){
				if(_objectType==4){
					_tableStmBuilder=new NjV();
					_tableStmBuilder.w(_connection.K(),_tableName.q(),_transaction);
					_stmBuilder=_tableStmBuilder;
				}else{
					_defaultStmBuilder=new Nji();
					_defaultStmBuilder.w(_connection.K(),_tableName.q(),_transaction);
					_stmBuilder=_defaultStmBuilder;
				}
			}
		}
		private void RunResultSet(bool aUpdatable, bool isBufferMod){
			InitStmBuilder();
			try{
				// mV() is skipped when the connection reports fM(); any failure is rethrown as AN
				// tagged "Statement".
				if(!_connection.fM()){
					_resultSet.mV();
				}
			}catch(System.Exception e){
				throw new AN("Statement",NQz.D(e));
			}
			// SelectForUpdate sets K(true) on the connection before execution; UG may reset it.
			if((_lockMode == Lxz.SelectForUpdate)){
				_connection.K(true);
			}
			// Updatable result sets go through the builder's q; all others go through C with the
			// buffer flag.
			if(aUpdatable){
				_stmBuilder.q(_resultSet);
			}else{
				_stmBuilder.C(_resultSet,isBufferMod);
			}
		}
/// <summary>
/// 获取表名
/// </summary>
		public String s(){
			String tabName=_tableName.q();
			return tabName;
		}
        /// <summary>
        /// 获取超时时间.
        /// </summary>
        public int UY()
		{
			int t_timeout = _queryTimeout;
			return t_timeout;
		}
        public void mi(int time)
		{
			this._queryTimeout=time;
            // The timeout is stored and also passed straight to the connection's T(int).
            _connection.T(time);
		}

        public bool Ua()
        {
            bool t_enabled = true;
            return t_enabled;
        }

        public void mG(bool JUST_FOR_SCHEMA)
		{
		}
	}
}
