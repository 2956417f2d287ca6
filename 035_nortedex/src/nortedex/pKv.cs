/*
 * Builds and runs SQL for a local database through the connection returned by the subclass's sJ
 * and its command object cei. Callers set a record map, an operator map and a type map through e,
 * then call c, Q, l or g to generate UPDATE, DELETE, INSERT or SELECT text with numbered
 * parameters p1, p2 and so on queued on cei through R. mV and mp apply credentials, prepare the
 * command, execute it and then call i, which releases the connection unless a transaction holds
 * it. Transactions live in a static table shared by every instance, keyed by id, size-limited and
 * purged once their deadline passes. Query results are streamed into the pwE object as logged
 * rows, and byte[] columns can be written to files.
 */
using System;

using System.Data;

using System.Web;
namespace nortedex {
	/*
	This abstract class implements common methods for all database connections to local databases.
	*/
	internal abstract class pKv {
		/// <summary>
		/// Parameter prefix returned by R; when it is null or empty, ParamPlaceholder emits a bare
		/// "?" instead of a named placeholder.
		/// </summary>
		protected string r = null;
		private pKm connection = null;
		/// <summary>
		/// Command object taken from connection.sG(). Parameters added through R accumulate here
		/// until the statement runs. It is replaced after each release in i and when PrepareCommand
		/// switches to a transaction's connection.
		/// </summary>
		protected internal pKy cei = null;
		/// <summary>
		/// Read by P(pwE, query). Mode 0 always runs through mV, and mode 2 runs through mV only
		/// for queries that do not start with select. Every other case runs through mp and reports
		/// affected rows.
		/// </summary>
		private int executionMode = 0;
		/// <summary>
		/// Stays -1 until u is called; PrepareCommand passes it to cei.Q on every prepared command.
		/// </summary>
		private int isolationLevel = -1;
		/// <summary>
		/// ReadResults skips this many rows at the start of each result set before writing any.
		/// </summary>
		private long rowOffset = 0;
		/// <summary>
		/// Upper bound on rows written per result set in ReadResults, and -1 means no limit. With
		/// the default 0, no rows are written until j sets a count.
		/// </summary>
		private long rowCount = 0;
		/// <summary>
		/// When true, operations write log entries into pwE. When false, ReadResults returns right
		/// after the rows are streamed and skips the stored-procedure output.
		/// </summary>
		private bool forceLog = true;
		private string host;
		private string user;
		private string password;
		private string database;
		private int dbType;
		/// <summary>
		/// Cleared by a while a transaction is open, so that i keeps the connection between
		/// statements; M restores it after commit or rollback.
		/// </summary>
		private bool releaseConnection;
		public abstract string sI();
		public abstract string sH();
		protected internal abstract pKm sJ();
		/// <summary>
		/// The connection is still null at this point, so LL obtains it from the subclass's sJ; the
		/// first command object then comes from that connection.
		/// </summary>
		public pKv(int DBType)
			: base() {
			dbType = DBType;
			connection = null;
			releaseConnection = true;
			r = null;
			sqlDialect = new pKb();
			sqlDialect.k(true);
			connection = LL();
			cei = connection.sG();
		}

		/// <summary>
		/// Decides whether i releases the connection after each statement.
		/// </summary>
		public void d(bool release) {
			releaseConnection = release;
		}

		public pKb t() {
			return sqlDialect;
		}

		public string R() {
			return r;
		}

		/// <summary>
		/// Sets the directory where WriteRow saves byte[] column values; null or empty keeps those
		/// values inline as "(Binary Data)".
		/// </summary>
		public void y(string prefix) {
			binaryOutputPath = prefix;
		}

		/// <summary>
		/// Field-to-value map used as the WHERE conditions in c, Q and g, and as the column values
		/// in l.
		/// </summary>
		prj record = null;
		/// <summary>
		/// Optional field-to-operator map used only by g's WHERE clause; fields that are not listed
		/// compare with =.
		/// </summary>
		prj whereOperators = null;
		/// <summary>
		/// Field-to-type map consulted by BuildWhereClause and l; fields that are missing use sm().
		/// </summary>
		prj fieldTypes = null;

		/// <summary>
		/// Maps logical field names to column names before the dialect formats them.
		/// </summary>
		prj fieldNameMap = null;

		pKb sqlDialect = null;
		string binaryOutputPath = null;
		/// <summary>
		/// Never reset, so parameter names keep growing across statements on one instance: p1 and
		/// p2 for one statement, then p3 for the next.
		/// </summary>
		int paramCounter = 1;
		/// <summary>
		/// Id of the transaction this instance opened; PrepareCommand uses it to borrow the stored
		/// connection.
		/// </summary>
		private string transactionId = null;
		/// <summary>
		/// Passed to each TransactionEntry, which adds it to the creation time to fix the deadline.
		/// </summary>
		private int transactionTimeout = 60;
		/// <summary>
		/// The argument order differs from the field order: where fills whereOperators and
		/// recFormats fills fieldTypes.
		/// </summary>
		public void e(prj newRec, prj where, prj recFormats) {
			record = newRec;
			fieldTypes = recFormats;
			whereOperators = where;
		}

		public void v(prj newRec, prj where) {
			this.e(newRec, null, where);
		}

		public void C(prj tranEncFields) {
			fieldNameMap = tranEncFields;
		}

		public string Q() {
			return host;
		}

		public string C() {
			return user;
		}

		public string j() {
			return password;
		}

		public string g() {
			return database;
		}

		/// <summary>
		/// The stored values are pushed onto the connection by ApplyConnectionSettings before every
		/// statement and every transaction start.
		/// </summary>
		public void e(string host, string user, string password, string database) {
			this.host = host;
			this.user = user;
			this.password = password;
			this.database = database;
		}

		public int k() {
			return executionMode;
		}

		public void F(int l) {
			executionMode = l;
		}

		public int P() {
			return isolationLevel;
		}

		public void u(int isoLevel) {
			isolationLevel = isoLevel;
		}

		public void M(long roffset) {
			rowOffset = roffset;
		}

		public void j(long rcount) {
			rowCount = rcount;
		}

		public void x(bool forceLog) {
			this.forceLog = forceLog;
		}

		public void O() {
			cei.j();
		}

		/// <summary>
		/// Adds a parameter with R type 1, the default field type from sm() and the default size
		/// from x().
		/// </summary>
		public void y(string fieldName, object value) {
			R(1, fieldName, value, sm(), x());

		}

		public void i(string fieldName, object value, int fieldType) {
			R(1, fieldName, value, fieldType, x());

		}

		public void M(string fieldName, object value, int fieldType, int maxSize) {
			R(1, fieldName, value, fieldType, maxSize);

		}

		/// <summary>
		/// Wraps the values in a pKS and queues it on the current cei. If a transaction later takes
		/// over, PrepareCommand copies every queued parameter to that transaction's command.
		/// </summary>
		public void R(int type, string fieldName, object value, int fieldType, int maxSize) {
			pKS temp = new pKS(type, fieldName, value, fieldType, maxSize);
			cei.P(temp);

		}

		/// <summary>
		/// Chooses between result-returning and row-count execution by executionMode. For example,
		/// mode 1 always takes the else branch: it runs mp, logs the count and returns a pKK that
		/// holds only affectedrows.
		/// </summary>
		public pKT P(pwE connObj, string query) {
			pKT res;
			bool bp = k() == 0 || (k() == 2 && !query.ToLower().StartsWith("select"));
			if (bp) {
				res = mV(connObj, query);
			}
			else {
				int num1 = mp(connObj, query);
				bp = connObj != null && forceLog;
				if (bp) {
					connObj.JG().sH(sI());
					connObj.Hm("affectedrows", num1 + "");
					connObj.HX("Excecuted the query successfully. ", "Affected records: " + num1);
				}
				pKT rs = new pKK();
				rs.l("affectedrows", num1);
				res = rs;
			}
			return res;
		}

		public virtual pKT w(string query) {
			pKT res = mV(null, query);
			return res;
		}

		/// <summary>
		/// Rejects a non-parameterized query first when pwE requires it. DbException and pwq
		/// propagate unchanged, while other errors are wrapped with the query text prepended. The
		/// finally block always calls i, so the connection is released here unless a transaction is
		/// open.
		/// </summary>
		public virtual pKT mV(pwE connObj, string query) {
			pKT res;
			bool bp = IsParameterizedQueryEnforced(connObj);
			if (bp) {
				VerifyParameterizedQuery(query);
			}
			try {
				ApplyConnectionSettings();
				PrepareCommand(connection, query, 1);
				res = ReadResults(cei, connObj);
				return res;
			}
			catch (System.Data.Common.DbException ex) {
				throw ex;
			}
			catch (pwq sqlex) {
				throw sqlex;
			}

			catch (System.Exception ex) {
				throw new pvE("query: " + query + ": " + GetErrorMessage(ex));
			}

			finally {
				i();
			}

		}

		/// <summary>
		/// Passes no pwE, so there is no parameter check and no logging.
		/// </summary>
		public virtual int h(string query) {
			int res = mp(null, query);
			return res;
		}

		/// <summary>
		/// Follows the same flow as mV but returns cei.h() as the affected-row count instead of
		/// reading results.
		/// </summary>
		public virtual int mp(pwE connObj, string query) {
			bool bp = IsParameterizedQueryEnforced(connObj);
			if (bp) {
				VerifyParameterizedQuery(query);
			}
			try {
				ApplyConnectionSettings();
				PrepareCommand(connection, query, 1);
				int res = cei.h();
				return res;
			}
			catch (System.Data.Common.DbException ex) {
				throw ex;
			}
			catch (pwq sqlex) {
				throw sqlex;
			}

			catch (System.Exception ex) {
				throw new pvE("query: " + query + ": " + GetErrorMessage(ex));
			}

			finally {
				i();
			}

		}

		/// <summary>
		/// Static, so every instance and subclass shares one id-to-TransactionEntry table.
		/// </summary>
		private static prj transactions = new prj();
		public virtual void t(string name) {
			this.a(null, name);
		}

		/// <summary>
		/// A new GUID becomes the id when pvq.je accepts name; otherwise the name itself is the id
		/// and must not already be stored. Every failure, including those raised in this method, is
		/// rewrapped with a beginTransaction prefix.
		/// </summary>
		public virtual void a(pwE connObj, string name) {
			try {
				PurgeExpiredTransactions();
				string id = "";
				bool bp = pvq.je(name);
				if (bp) {
					id = NewTransactionId();
				}
				else {
					var tx = (TransactionEntry)transactions.O(name);
					bp = tx != null;
					if (bp) {
						throw new pvE("The transaction " + name + " is exsited.");
					}
					id = name;
				}
				// Must happen before the transaction starts, so that i does not release the
				// connection the transaction is bound to.
				d(false);
				bp = transactions.b() <= MaxTransactions;
				if (!bp) {
					throw new pvE("db: the size of transactions has matched the max size (" + MaxTransactions + "), please end some transactions and try again.");
				}
				// When JN reports 0, credentials are applied and JE is called before
				// BeginTransaction is called on sA().
				bp = connection.JN() == 0;
				if (bp) {
					ApplyConnectionSettings();
					connection.JE();
				}
				var trans = connection.sA().BeginTransaction();
				// The entry is stored only if JN is not 0 afterwards; otherwise an error reports
				// the connection as closed.
				bp = connection.JN() == 0;
				if (!bp) {
					transactions.O(id, new TransactionEntry(connection, transactionTimeout, trans));
					transactionId = id;
					bp = connObj != null && forceLog;
					if (bp) {
						connObj.JG().sH(sI());
						connObj.Hm("transactionid", id);
						connObj.HX("Save the transaction successfully.", "The transaction id is " + id);
					}
				}
				else {
					throw new pvE("db: the connection has been closed before save the transaction status.");
				}

			}
			catch (System.Exception ex) {
				throw new pvE("beginTransaction: " + pvq.ce(ex));
			}

		}

		public virtual void v(bool commit) {
			this.M(null, commit);
		}

		/// <summary>
		/// Moves the stored connection back into connection and then commits or rolls back. The
		/// finally block's i keeps the connection, because releaseConnection is still false there.
		/// An exception leaves before b(transactionId), so the entry is removed only after a
		/// successful commit or rollback.
		/// </summary>
		public virtual void M(pwE connObj, bool commit) {
			var tx = (TransactionEntry)transactions.O(transactionId);
			bool bp = tx != null;
			if (bp) {
				connection = tx.GetConnection();
				try {
					bp = commit;
					if (bp) {
						tx.GetTransaction().Commit();
					}
					else {
						tx.GetTransaction().Rollback();
					}

				}
				catch (System.Exception ex) {
					throw new pvE(pvq.ce(ex));
				}

				finally {
					i();
				}

				transactions.b(transactionId);
				bp = connObj != null && forceLog;
				if (bp) {
					connObj.JG().sH(sI());
					connObj.Hm("transactionid", transactionId);
					connObj.HX("End the transaction successfully.", "The transaction id is " + transactionId);
				}
				transactionId = null;
				d(true);
			}

			else {
				throw new pvE("The connection in transaction " + transactionId + " was not found.");
			}

			// Drops expired entries left by any instance once this transaction has ended.
			PurgeExpiredTransactions();
		}

		/// <summary>
		/// The WHERE clause is built first, so its parameters take the lower numbers, but the SET
		/// parameters are bound first. For example, record {id} and rec {a} give UPDATE t set a = ?
		/// WHERE id = ?. The WHERE parameter is p1 and the SET parameter p2, yet p2 is queued
		/// before p1, so positional markers line up with the text.
		/// </summary>
		public int c(pwE connObj, string name, prj rec, prj cons) {
			bool bp = name == null;
			if (bp) {
				throw new pvE("tableName can't be null.");
			}
			bp = name.Equals("");
			if (bp) {
				throw new pvE("tableName can't be empty.");
			}
			bp = rec == null;
			if (bp) {
				throw new pvE("new:* can't be null.");
			}
			// sqlDialect.C formats the table name and sqlDialect.y formats each column name.
			name = sqlDialect.C(name);
			var prepList = new prr();
			var where = BuildWhereClause(record, fieldNameMap, null, prepList);
			var prepSB = new pqm();
			var enu = rec.d();
			while (enu.Jo())
			{
				var field = (string)enu.JB();
				var pfield = field;
				bp = fieldNameMap != null && fieldNameMap.ContainsKey(pfield);
				if (bp) {

					pfield = (string)fieldNameMap.O(pfield);

				}
				var p = NextParamName();
				pfield = sqlDialect.y(pfield);
				bp = prepSB.k() > 0;
				if (bp) {
					prepSB.sY(", ");
				}
				prepSB.sY(pfield).sY(" = ").sY(this.ParamPlaceholder(p));
				var fieldType = sm();
				bp = cons != null && cons.ContainsKey(field);
				if (bp) {

					fieldType = (int)cons[field];
				}
				// The text value is converted by d according to fieldType before binding, so file
				// paths and date strings become bytes or parsed values.
				i(p, ParseFieldValue(connObj, rec, field, fieldType), fieldType);
			}
			;
			// Binds the WHERE values after the SET values to match their order in the statement
			// text.
			for (var i = 0; i < prepList.b(); ++i)
			{
				var temp = (pKS)prepList.h(i);
				M(temp.w(), temp.k(), temp.h(), temp.g());
			}
			var sb = new pqm();
			sb.sY("UPDATE ").sY(name).sY(" set ");
			sb.sY(prepSB);
			bp = where.Length > 0;
			if (bp) {
				sb.sY(" WHERE ").sY(where).sY(" ");
			}
			var res = this.mp(connObj, sb.ToString());
			bp = connObj != null && forceLog;
			if (bp) {
				connObj.JG().sH(sI());
				connObj.Hm("table", name);
				connObj.Hm("affectedrows", res + "");
				connObj.HX("Updated Table: " + name.ToLower(), "Affected records: " + res);
			}
			return res;
		}

		/// <summary>
		/// Deletes using the conditions in record; when record is null the statement has no WHERE
		/// clause.
		/// </summary>
		public int Q(pwE connObj, string name) {
			bool bp = name == null;
			if (bp) {
				throw new pvE("tableName can't be null.");
			}
			bp = name.Equals("");
			if (bp) {
				throw new pvE("tableName can't be empty.");
			}
			name = sqlDialect.C(name);
			var sb = new pqm();
			var prepList = new prr();
			var where = BuildWhereClause(record, fieldNameMap, null, prepList);
			sb.sY("DELETE FROM ").sY(name);
			bp = (where != null) && (!where.Equals(""));
			if (bp) {
				sb.sY(" WHERE ").sY(where).sY(" ");
			}
			for (var i = 0; i < prepList.b(); ++i)
			{
				var temp = (pKS)prepList.h(i);
				M(temp.w(), temp.k(), temp.h(), temp.g());
			}
			var res = this.mp(connObj, sb.ToString());
			bp = connObj != null && forceLog;
			if (bp) {
				connObj.JG().sH(sI());
				connObj.Hm("table", name);
				connObj.Hm("rowsdeleted", res + "");
				connObj.HX("Table: " + name.ToLower(), "Affected records: " + res);
			}
			return res;
		}

		/// <summary>
		/// An empty type map leaves every inserted field at the sm() type.
		/// </summary>
		public int b(pwE connObj, string name) {
			int res = this.l(connObj, name, new prj());
			return res;
		}

		/// <summary>
		/// Inserts the fields of record as columns and values. rec overwrites fieldTypes for good,
		/// so later calls on this instance see these types.
		/// </summary>
		public int l(pwE connObj, string name, prj rec) {
			bool bp = name == null;
			if (bp) {
				throw new pvE("tableName can't be null.");
			}
			bp = name.Equals("");
			if (bp) {
				throw new pvE("tableName can't be empty.");
			}
			bp = record == null;
			if (bp) {
				throw new pvE("rec:* can't be null.");
			}
			fieldTypes = rec;
			name = sqlDialect.C(name);
			var priSB = new pqm();
			var prepSB = new pqm();
			var enu = record.d();
			while (enu.Jo())
			{
				var field = (string)enu.JB();
				var pfield = field;
				bp = fieldNameMap != null && fieldNameMap.ContainsKey(pfield);
				if (bp) {

					pfield = (string)fieldNameMap.O(pfield);

				}
				var p = NextParamName();
				pfield = sqlDialect.y(pfield);
				bp = priSB.k() > 0;
				if (bp) {
					priSB.sY(", ");
					prepSB.sY(", ");
				}
				priSB.sY(pfield);
				prepSB.sY(this.ParamPlaceholder(p)).sY(" ");
				var fieldType = sm();
				bp = fieldTypes != null && fieldTypes.ContainsKey(field);
				if (bp) {

					fieldType = (int)fieldTypes[field];
				}
				i(p, ParseFieldValue(connObj, record, field, fieldType), fieldType);
			}
			;
			var sb = new pqm();
			sb.sY("INSERT INTO ").sY(name).sY(" (");
			sb.sY(priSB).sY(") VALUES (").sY(prepSB).sY(")");
			var res = this.mp(connObj, sb.ToString());
			bp = connObj != null && forceLog;
			if (bp) {
				connObj.JG().sH(sI());
				connObj.Hm("table", name);
				connObj.Hm("rowsinserted", res + "");
				bp = res > 0;
				if (bp) {
					connObj.HX("Inserted in table: " + name.ToLower(), " New record was added.");
				}
				else {
					connObj.HX("Could not insert in table: " + name.ToLower(), "No new records were added.");
				}

			}
			return res;
		}

		/// <summary>
		/// Builds a SELECT from fields and orders. An entry of * appends * and ends the column
		/// list, and an empty fields array also selects *. The results go through mV into connObj,
		/// and nothing is returned to the caller.
		/// </summary>
		public void g(pwE connObj, string name, string[] fields, string[] orders) {
			bool bp = name == null;
			if (bp) {
				throw new pvE("tableName can't be null.");
			}
			bp = name.Equals("");
			if (bp) {
				throw new pvE("tableName can't be empty.");
			}
			name = sqlDialect.C(name);
			var colSB = new pqm();
			for (var i = 0; i < fields.Length; ++i)
			{
				var field = fields[i].Trim();
				bp = field.Equals("*");
				if (bp) {
					colSB.sY("*");
					break;
				}
				bp = colSB.k() > 0;
				if (bp) {
					colSB.sY(", ");
				}
				colSB.sY(sqlDialect.y(field));
			}
			var cols = colSB.k() > 0 ? colSB.ToString() : "*";
			var orderSB = new pqm();
			// For orders {"-a", "b"} the clause is ORDER BY a DESC, b with each name formatted by
			// the dialect; a leading + is stripped and sorts ascending.
			for (var i = 0; i < orders.Length; ++i)
			{
				bp = orderSB.k() > 0;
				if (bp) {
					orderSB.sY(", ");
				}
				var order = orders[i].Trim();
				string o;
				bp = order.StartsWith("-");
				if (bp) {
					o = sqlDialect.y(pqg.d(order, 1)) + " DESC";
				}
				else {
					bp = order.StartsWith("+");
					if (bp) {
						o = sqlDialect.y(pqg.d(order, 1));
					}
					else {
						o = sqlDialect.y(order);
					}

				}
				orderSB.sY(o);
			}
			var orderS = orderSB.ToString();
			var prepList = new prr();
			var where = BuildWhereClause(record, fieldNameMap, whereOperators, prepList);
			var query = "SELECT " + cols + " FROM " + name;
			bp = where.Length > 0;
			if (bp) {
				query += " WHERE " + where;
			}
			bp = orderSB.k() > 0;
			if (bp) {
				query += " ORDER BY " + orderS;
			}
			for (var i = 0; i < prepList.b(); ++i)
			{
				var temp = (pKS)prepList.h(i);
				M(temp.w(), temp.k(), temp.h(), temp.g());
			}
			mV(connObj, query);
		}

		/// <summary>
		/// Prepares cei with empty query text and hands the connection to W, which has an empty
		/// body in this class; the error handling and the final release match mV.
		/// </summary>
		public virtual void Aq(pwE connObj, string procedure, object[] parameters) {
			try {
				ApplyConnectionSettings();
				PrepareCommand(connection, "", 1);
				W(connObj, procedure, connection, parameters);
			}
			catch (System.Data.Common.DbException ex) {
				throw ex;
			}
			catch (pwq sqlex) {
				throw sqlex;
			}

			catch (System.Exception ex) {
				throw new pvE("List: " + procedure + ": " + GetErrorMessage(ex));
			}

			finally {
				i();
			}

		}

		protected internal virtual void W(pwE connObj, string procedure, pKm connection, object[] parameters) {}

		/// <summary>
		/// The field type used when no map supplies one.
		/// </summary>
		public virtual int sm() {
			int type = 1;
			return type;
		}

		public virtual int sX() {
			int type = 1;
			return type;
		}

		/// <summary>
		/// The default maximum size, -1, used by the parameter overloads and by BuildWhereClause.
		/// </summary>
		public virtual int x() {
			var max = -1;
			return max;
		}

		/// <summary>
		/// Converts parameter text by type. Types 4, 7, 10, 11 and 12 treat value as a file path
		/// and return the file's bytes. Types 5 and 8 try five fixed patterns and then pvq.cp, so
		/// the first pattern that parses wins. Type 9 accepts only HH:mm:ss, and empty text stays
		/// "" for types 5, 8 and 9. Any other type returns the string unchanged.
		/// </summary>
		public object d(pwE connObj, string value, int type) {

			if (type == 4 || type == 7 || type == 10 || type == 11 || type == 12) {
				object res = ReadFile(connObj, value);
				return res;
			}

			else if (type == 5 || type == 8) {
				string sval = value;
				if (sval.Equals("")) {
					return "";
				}
				try {
					var v = pvq.Lx(sval, "MM/dd/yyyy HH:mm:ss");
					return v;
				}
				catch (System.Exception ex) {
				}

				try {
					var v = pvq.Lx(sval, "MM/dd/yyyy");
					return v;
				}
				catch (System.Exception ex) {
				}

				try {
					var v = pvq.Lx(sval, "yyyy-MM-dd HH:mm:ss");
					return v;
				}
				catch (System.Exception ex) {
				}

				try {
					var v = pvq.Lx(sval, "yyyy-MM-dd");
					return v;
				}
				catch (System.Exception ex) {
				}

				try {
					var v = pvq.Lx(sval, "HH:mm:ss");
					return v;
				}
				catch (System.Exception ex) {
				}

				try {
					var v = pvq.cp(sval);
					return v;
				}
				catch (System.Exception ex) {
					throw new pvE("The value is not a valid datetime format.");
				}
			}

			else if (type == 9) {
				string sval = value;
				if (sval.Equals("")) {
					return "";
				}
				try {
					var v = pvq.Lx(sval, "HH:mm:ss");
					return v;
				}
				catch (System.Exception ex) {
					throw new pvE("The value is not a valid datetime format.");
				}
			}

			else {
				return value;
			}

		}

		/// <summary>
		/// The record value is cast to string, so a non-string value throws InvalidCastException.
		/// </summary>
		private object ParseFieldValue(pwE connObj, prj rec, string name, int fieldType) {
			var val = this.d(connObj, (string)rec.O(name), fieldType);
			return val;
		}

		private string NextParamName() {
			var pName = "p" + paramCounter++;
			return pName;
		}

		/// <summary>
		/// With a prefix such as ":", the name p3 becomes ":p3"; without a prefix every parameter
		/// is a positional "?".
		/// </summary>
		private string ParamPlaceholder(string pName) {
			var par = R();
			string res;
			bool bp = par != null && (!par.Equals(""));
			if (bp) {
				res = par + pName;
			}
			else {
				res = "?";
			}

			return res;
		}
		private const int MaxTransactions = 100;

		/// <summary>
		/// Holds the connection and the open transaction for one stored id, together with a
		/// deadline fixed when the entry is created.
		/// </summary>
		internal sealed class TransactionEntry {
			private pKm connection;
			private pvg expiry;
			private System.Data.IDbTransaction transaction;
			internal TransactionEntry(pKm select, int timeout, System.Data.IDbTransaction tx) {
				connection = select;
				expiry = pvg.v();
				expiry.j(timeout);
				transaction = tx;
			}

			/// <summary>
			/// The entry counts as expired once pvg.v().GG(expiry) is positive; later use never
			/// extends the deadline.
			/// </summary>
			internal bool IsExpired() {
				var timeout = pvg.v().GG(expiry);
				bool bp = timeout > 0;
				if (bp) {
					return true;
				}
				else {
					return false;
				}

			}

			internal pKm GetConnection() {
				return connection;
			}

			internal System.Data.IDbTransaction GetTransaction() {
				return transaction;
			}
		}

		/// <summary>
		/// Joins rec's fields as "column operator placeholder", separated by AND, with = as the
		/// default operator. Each value goes into prepList instead of being bound, so callers can
		/// bind after their own parameters. Operators come from formats and types from the
		/// fieldTypes field. Values are queued as stored, without the conversion by d.
		/// </summary>
		private string BuildWhereClause(prj rec, prj tranFields, prj formats, prr prepList) {
			bool bp = rec == null;
			string res;
			if (bp) {
				res = "";
			}
			else {
				var sb = new pqm();
				var enu = rec.d();
				while (enu.Jo())
				{
					var field = (string)enu.JB();
					var op = "=";
					bp = formats != null;
					if (bp) {
						bp = formats.ContainsKey(field);
						if (bp) {

							op = (string)formats.O(field);
						}
					}
					var pfield = field;
					bp = tranFields != null && tranFields.ContainsKey(pfield);
					if (bp) {

						pfield = (string)tranFields.O(pfield);
					}
					pfield = sqlDialect.y(pfield);
					bp = sb.k() > 0;
					if (bp) {
						sb.sY("AND ");
					}
					var p = NextParamName();
					sb.sY(pfield).sY(" ").sY(op).sY(" ").sY(this.ParamPlaceholder(p)).sY(" ");
					var fieldType = sm();
					bp = fieldTypes != null && fieldTypes.ContainsKey(field);
					if (bp) {

						fieldType = (int)fieldTypes.O(field);
					}
					prepList.Add(new pKS(1, p, rec.O(field), fieldType, -1));
				}
				;
				res = sb.ToString();
			}

			return res;
		}

		/// <summary>
		/// Releases only when releaseConnection is set, the connection exists and JN is not 0. It
		/// then calls Jz and w on the old cei, and takes a fresh cei so queued parameters do not
		/// carry into the next statement.
		/// </summary>
		protected internal virtual void i() {
			bool bp = !releaseConnection || connection == null || connection.JN() == 0;
			if (!bp) {
				try {
					connection.Jz();
					cei.w();
					cei = connection.sG();
				}
				catch (System.Exception ex) {
					throw new pvE("db: " + GetErrorMessage(ex));
				}

			}

		}

		private void ApplyConnectionSettings() {
			connection.sc(Q());
			connection.sL(C());
			connection.sN(j());
			connection.sD(this.g());
		}

		/// <summary>
		/// Returns the existing connection, or a new one from sJ; the result is not stored here.
		/// </summary>
		public pKm LL() {
			pKm conn;
			bool bp = connection == null;
			if (bp) {
				conn = sJ();
			}
			else {
				conn = connection;
			}

			return conn;
		}

		/// <summary>
		/// Falls back from the exception's own message to the inner exception's message, and then
		/// to the type name plus the stack trace.
		/// </summary>
		private static string GetErrorMessage(System.Exception ex) {
			string msg;
			bool bp = ex.Message != null && ex.Message.Length > 0;
			if (bp) {
				msg = ex.Message;
			}
			else {
				bp = ex.InnerException != null && ex.InnerException.Message != null && ex.InnerException.Message.Length > 0;
				if (bp) {
					msg = ex.InnerException.Message;
				}
				else {
					bp = ex != null && ex.GetType() != null;
					if (bp) {
						msg = ex.GetType().Name + ": " + ex.StackTrace;
					}
					else {
						msg = ex.ToString();
					}

				}

			}

			return msg;
		}

		/// <summary>
		/// Inside a transaction the stored connection replaces the argument. Every parameter queued
		/// on cei is copied to a command from that connection, and the transaction is attached. A
		/// missing entry, or a connection whose JN is not 1, throws. JE is then called if JN is 0,
		/// and the text, query type and isolationLevel are set.
		/// </summary>
		private void PrepareCommand(pKm connection, string qry, int qryType) {
			bool bp = !pvq.je(transactionId);
			if (bp) {
				var tx = (TransactionEntry)transactions.O(transactionId);
				bp = tx != null;
				if (bp) {
					connection = tx.GetConnection();
					bp = connection.JN() == 1;
					if (bp) {
						var list = connection.sG();
						for (var i = 0; i < cei.d(); i++)
						{
							list.P(cei.M(i));
						}
						;
						cei = list;
						cei.F(tx.GetTransaction());
					}

					else {
						throw new pvE("The connection in transaction " + transactionId + " is closed.");
					}

				}
				else {
					throw new pvE("The connection in transaction " + transactionId + " was not found.");
				}

			}

			bp = connection != null;
			if (bp) {
				bp = connection.JN() == 0;
				if (bp) {
					connection.JE();
				}
				cei.v(qry);
				cei.y(qryType);
				cei.Q(P());
			}

		}

		/// <summary>
		/// Without a pwE, the pKT is returned unread. Column names are lowercased with spaces
		/// removed and then passed through pvq.jp; a blank name at index 2 becomes "column2", and
		/// "Order Id" becomes "orderid" before jp.
		/// </summary>
		private pKT ReadResults(pKy printer, pwE connObj) {
			var skiprows = rowOffset;
			var rows = rowCount;
			var rs = printer.k();
			bool bp = connObj == null;
			if (bp) {
				return rs;
			}
			bp = rs != null;
			if (bp) {
				try {
					var num = rs.sV() < 0 ? 0 : rs.sV();
					var names = new string[num];
					for (var i = 0; i < num; i++)
					{
						names[i] = rs.VG(i).Replace(" ", "").ToLower();
						bp = "".Equals(names[i]);
						if (bp) {
							names[i] = "column" + i;
						}
						names[i] = pvq.jp(names[i]);
					}
					;
					// fu is true only for the first row written across all result sets, so
					// WriteRow adds the @type entries once.
					var fu = true;
					do {
						var k = 0;
						while (k++ < skiprows && rs.ss())
						;
						var rcnt = 0;
						while ((rows == -1 || rcnt++ < rows) && !rs.sU() && rs.ss()) {
							bp = printer.y() == 4;
							if (bp) {
								connObj.Hm("sp:isreturnitem", "false");
								var paramname = rs.sT();
								bp = paramname != null;
								if (bp) {
									connObj.Hm("sp:parametername", paramname);
								}
							}
							WriteRow(connObj, rs, names, null, null, fu);
							fu = false;
						}
						;
						bp = rs.sp();
					}
					while (bp != (false));
					bp = !forceLog;
					if (bp) {
						return rs;
					}
				}
				finally {
					// Runs even when the early return for a false forceLog is taken.
					rs.sY();
				}

				// For printer modes 4 and 5, printer.y(cee, rs) is called, and each named value of
				// rs is then logged, followed by a sp:isreturnitem marker set to true.
				bp = printer.y() == 4 || printer.y() == 5;
				if (bp) {
					printer.y(printer.cee, rs);
				}
				bp = rs.O();
				if (bp) {
					bp = printer.y() == 4 || printer.y() == 5;
					if (bp) {
						for (var i = 0; i < rs.M(); ++i)
						{
							connObj.Hm(rs.S(i), FormatValue(rs.F(i)));
						}
						;
						connObj.Hm("sp:isreturnitem", "true");
						connObj.HX("Stored Procedure call.", "Succesfully executed Stored Procedure " + printer.Q());
					}
				}
			}

			return rs;
		}

		private static string NewTransactionId() {
			var res = (System.Guid.NewGuid()).ToString();
			return res;
		}

		/// <summary>
		/// Only byte[] values are saved; any other value returns null, so WriteRow logs it inline.
		/// A trailing slash or backslash is trimmed, and a new GUID file name is appended with a
		/// backslash.
		/// </summary>
		private string SaveBinaryToFile(pwE connObj, pKT rs, string name, object val) {
			byte[] buf = null;
			bool bp = val is byte[];
			if (bp) {
				buf = (byte[])val;
			}
			else {
				string res1 = null;
				return res1;
			}

			try {
				var fileSys = GetFileService(connObj);
				string path = binaryOutputPath;
				bp = path.EndsWith("\\") || path.EndsWith("/");
				if (bp) {
					path = pqg.y(path, 0, path.Length - 1);
				}
				path = path + "\\" + NewTransactionId();
				var fout = (pgK)fileSys.E(path, "w", true);
				fout.JB(buf);
				fout.XD();
				string res = path;
				return res;
			}
			catch (System.Exception ex) {
				throw new pvE("The output path '" + binaryOutputPath + "' can't be found.");
			}

		}

		/// <summary>
		/// When details is null, the first column's formatted value becomes the log detail. A value
		/// that VA fails to read is treated as null. A saved binary is logged under sH(), a colon
		/// and the column name, with the file path as its value.
		/// </summary>
		private void WriteRow(pwE connObj, pKT rs, string[] fieldNames, string details, string variable, bool isNew) {
			connObj.JG().sH(sI());
			for (var i = 0; i < fieldNames.Length; i++)
			{
				var fieldName = rs.VG(i);
				object val = null;
				try {
					val = rs.VA(i);
				}
				catch (System.Exception) {
				}
				bool bp = details != null || i != 0;
				if (!bp) {

					details = FormatValue(val);
				}
				string path = null;
				bp = binaryOutputPath != null && !binaryOutputPath.Equals("");
				if (bp) {

					path = SaveBinaryToFile(connObj, rs, fieldName, val);
				}
				bp = path == null;
				if (bp) {
					var dumped = FormatValue(val);
					connObj.Hm(fieldNames[i], dumped);
				}
				else {
					connObj.Hm(sH() + ":" + fieldNames[i], path);
				}
				bp = isNew;
				if (bp) {
					connObj.Hm(fieldNames[i] + "@type", rs.VH(i));
				}
			}
			;
			connObj.HX(details, variable);
		}

		/// <summary>
		/// null and DBNull give null, DateTime uses the "s" format and byte[] becomes a fixed
		/// marker.
		/// </summary>
		private string FormatValue(object val) {
			string strVal;
			bool bp = val == null || val is DBNull;
			if (bp) {
				strVal = null;
			}
			else {
				bp = val is DateTime;
				if (bp) {
					strVal = pvq.LM((DateTime)val, "s");
				}
				else {
					bp = val is byte[];
					if (bp) {
						strVal = "(Binary Data)";
					}
					else {
						strVal = val.ToString();
					}

				}

			}

			return strVal;
		}

		/// <summary>
		/// Allocates XL bytes and loops over Am, because a single read may return fewer bytes than
		/// asked. Any failure is reported with the path, and the original exception is dropped.
		/// </summary>
		private static byte[] ReadFile(pwE connObj, string path) {
			var fileSys = GetFileService(connObj);
			try {
				var fin = (pgK)fileSys.D(path, "r", false);
				var len = fin.XL();
				var buf = new byte[len];
				var index = 0;
				int bytesRead;
				while ((bytesRead = fin.Am(buf, index, len - index)) > 0)
				{
					index += bytesRead;
				}
				;
				fin.XD();
				byte[] res = buf;
				return res;
			}
			catch (System.Exception ex) {
				throw new pvE("The file '" + path + "' can't be read.");
			}

		}

		/// <summary>
		/// The file service is looked up by name on the pwE object, and a missing service throws.
		/// </summary>
		private static ppj GetFileService(pwE connObj) {
			var fileSys = (ppj)connObj.Jc("file.service");
			bool bp = fileSys == null;
			if (bp) {
				throw new pvE("The Service 'file.service' can not be found.");
			}

			return fileSys;
		}

		/// <summary>
		/// Removes every entry in the shared table whose deadline has passed, whichever instance
		/// created it.
		/// </summary>
		private void PurgeExpiredTransactions() {
			var en2 = transactions.d();
			while (en2.Jo())
			{
				var name = en2.JB();
				var tx = (TransactionEntry)transactions.O(name);
				bool bp = tx.IsExpired();
				if (bp) {
					transactions.b(name);
				}

			}

		}

		/// <summary>
		/// True only when pwE supplies an EnforceParameterizedQuery value that pqg.h matches
		/// against "true"; without a pwE the check is skipped.
		/// </summary>
		private bool IsParameterizedQueryEnforced(pwE connObj) {
			bool res;
			bool bp = connObj != null;
			if (bp) {
				string val = connObj.Jq("EnforceParameterizedQuery");
				res = val != null && pqg.h(val, "true");
			}
			else {
				res = false;
			}

			return res;
		}

		/// <summary>
		/// The prefix "INSERT OR REPLACE INTO " is 23 characters long and is rewritten to plain
		/// INSERT INTO before parsing. Text that cannot be parsed throws error1. bx and Sa have
		/// their WHERE checked, SS has its joins checked and by has both; any other parsed command
		/// type is refused with error1.
		/// </summary>
		private static void VerifyParameterizedQuery(string query) {

			SE command = null;
			var error1 = "This query cannot be parsed for verification. Please set the EnforceParameterizedQuery option to false to execute this query.";
			bool bp = query != null;
			if (bp) {
				bp = query.StartsWith("INSERT OR REPLACE INTO ");
				if (bp) {
					query = "INSERT INTO " + pqg.d(query, 23);
				}
			}
			try {
				command = bg.Xf(query).bca;
			}
			catch (System.Exception ex) {
				throw new pvE(error1);
			}

			var error2 = "A non-parameterized query was detected. Please use a parameterized query or set the EnforceParameterizedQuery option to false.";
			if (command is bx) {
				bp = IsWhereParameterized(((bx)command).bbj);
				if (!bp) {
					throw new pvE(error2);
				}

			}
			else if (command is SS) {
				bp = AreJoinsParameterized(((SS)command).T);
				if (!bp) {
					throw new pvE(error2);
				}

			}
			else if (command is by) {
				bp = AreJoinsParameterized(((by)command).T);
				if (!bp) {
					throw new pvE(error2);
				}

				bp = IsWhereParameterized(((by)command).bbj);
				if (!bp) {
					throw new pvE(error2);
				}

			}
			else if (command is Sa) {
				bp = IsWhereParameterized(((Sa)command).bbj);
				if (!bp) {
					throw new pvE(error2);
				}

			}
			else {
				throw new pvE(error1);
			}

		}

		/// <summary>
		/// An Sj node passes when bbt.P() is true, when the operator is IS, when the operator is IS
		/// NOT and bbt equals NULL, or when bbt is a NUMBER token. An Sc node recurses into both B
		/// and E. Any other node passes.
		/// </summary>
		private static bool IsWhereParameterized(Sv where) {
			bool res;
			bool bp = where is Sj;
			if (bp) {
				var ew = (Sj)where;
				bp = ew != null && ew.bbt != null;
				if (bp) {
					bp = ew.bbt.P();
					if (!bp) {
						bp = ew.q.Equals("IS") || (ew.q.Equals("IS NOT") && ew.bbt.Equals("NULL"));
						if (bp) {
							res = true;
							return res;
						}

						bp = ew.bbt.p == bc.NUMBER;
						if (!bp) {
							res = false;
							return res;
						}

					}

				}

			}
			else if (where is Sc) {
				var oc = (Sc)where;
				bp = IsWhereParameterized(oc.B) && IsWhereParameterized(oc.E);
				if (!bp) {
					res = false;
					return res;
				}

			}

			res = true;
			return res;
		}

		/// <summary>
		/// A null list passes. Each join passes when it is null, when its bbr is null, or when
		/// bbr.P() is true, and the first failing join returns false.
		/// </summary>
		private static bool AreJoinsParameterized(prK<Sr> joins) {
			bool res;
			bool bp = joins != null;
			if (bp) {
				var i = 0;
				while (i < joins.v())
				{
					var w = joins.h(i);
					bp = w == null || w.bbr == null || w.bbr.P();
					if (!bp) {
						res = false;
						return res;
					}

					++i;
				}
				;
			}

			res = true;
			return res;
		}
	}
}
