/*
 * Sends rows to DynamoDB and reads its responses over the JSON API. OAR picks the executor for a
 * statement. OAF buffers rows, checks each row's key against the table, packs the accepted rows
 * into one BatchWriteItem request and records a result for each row index. OAj sends a CreateTable
 * request built from statement parameters. OAB consumes JSON parser events from a response, walks
 * the typed attribute wrappers with a stack, and emits flat rows of path-named values (held in an
 * OAV) to a handler or the output context. OAH maps type names to the integer codes that stack
 * uses, and OAX and OAC adjust query planning.
 */
using System;
using System.Data;
using System.Data.SqlTypes;
using System.IO.Compression;

namespace dds240O
{
	/// <summary>
	/// Batch writer. Rows are added with GH, pc sends them all in one request, and yX then returns
	/// one result record per row, keyed by the row's index as a string.
	/// </summary>
	internal sealed class OAF : OAI, dO, WL
	{
		private OOg context;
		private sB schema;
		private nX connection;
		private string tableName;
		private gtU queryType;
		private LCd<Oky> rows = new LCd<Oky>();
		/// <summary>
		/// Maps each item's JSON text sent in the batch to its row index. Entries still present
		/// once the response is parsed are recorded as successes.
		/// </summary>
		private Oky pendingItems = new Oky();
		private Oky results = new Oky();
		private string statement = (string) null;

		/// <summary>
		/// The query object in the context supplies the table name and the query type. The type
		/// decides whether an existing key is an error (Insert) or a requirement (any other type).
		/// </summary>
		public OAF(OOg queryContext, sB tableSchema)
		{
			LzX lzX = (LzX) queryContext.qe("query");
			this.context = queryContext;
			this.connection = (nX) queryContext.qe("connection");
			this.tableName = lzX.C().s();
			this.queryType = lzX.s();
			this.schema = tableSchema;
		}

		public string V()
		{
			string str = this.statement;
			return str;
		}

		/// <summary>
		/// Any exception from building or sending gives every buffered row an InternalFailure
		/// result carrying the exception text. pendingItems is cleared so that stale entries are
		/// not carried into a later call.
		/// </summary>
		public void pc(LOH options)
		{
			try
			{
				this.WriteBatch();
			}
			catch (Exception ex)
			{
				for (int index = 0; index < this.rows.jD(); ++index)
					this.SetResult("InternalFailure", jd.wi(ex), index);
				this.pendingItems.Clear();
			}
		}

		/// <summary>
		/// For each row, the key columns (those where Z() holds) are looked up first. An Insert
		/// whose key already exists, or any other query type whose key is missing, gets an error
		/// result, and that row is left out of the batch.
		/// </summary>
		private void WriteBatch()
		{
			string str1 = "/json/RequestItems/" + this.tableName;
			WA batch = new WA();
			batch.T(false);
			WA item = new WA();
			item.T(false);
			item.k(true);
			for (int index1 = 0; index1 < this.rows.jD(); ++index1)
			{
				item.v();
				OAU lookup = new OAU();
				Oky keys = new Oky();
				foreach (ggg column in this.schema.K)
				{
					if (column.Z())
						keys.T((object) column.d(), this.rows.rc(index1).l(column.d()));
				}
				lookup.a(this.context, keys);
				if (this.queryType == gtU.Insert)
				{
					if (lookup.m())
					{
						this.SetResult("DuplicateItemException", "Duplicate primary key exists in table", index1);
						continue;
					}
				}
				else if (lookup.m())
				{
					// The stored item's JSON is placed at the item root before the row's columns
					// are written over it.
					item.F("$json", lookup.l());
				}
				else
				{
					this.SetResult("ItemDoesNotExist", "[ItemDoesNotExist] The conditional request failed.", index1);
					continue;
				}
				foreach (ggg column in this.schema.K)
				{
					string columnName = column.d();
					string columnValue = (string) this.rows.rc(index1).l(columnName);
					this.AddAttribute(item, column, columnName, columnValue);
				}
				WA wa2 = batch;
				string[] strArray = new string[4]
				{
					str1,
					"[",
					null,
					null
				};
				// Builds a path such as "/json/RequestItems/Orders[2]/PutRequest/Item" for row 2
				// of table Orders. The row index is used as the array position, so rows that were
				// skipped leave their positions unused.
				int num = index1;
				strArray[2] = num.ToString();
				strArray[3] = "]/PutRequest/Item";
				string name = string.Concat(strArray);
				string sString = item.ToString();
				wa2.F(name, sString);
				// pendingItems is keyed by the item text. pV looks rows up by the "itemAggregate"
				// text of an unprocessed item.
				this.pendingItems.T((object) sString, (object) index1);
			}
			// The request is sent only when the batch builder produced some text.
			if (batch.ToString().Length > 0)
			{
				batch.k("$json.ReturnItemCollectionMetrics", "SIZE", Wk.T);
				this.SendBatch(batch.ToString());
			}
			// pV has already removed every item the response listed as unprocessed, so each entry
			// still present is given a success result (null code and message).
			Oke oke = this.pendingItems.C();
			while (oke.GO())
				this.SetResult((string) null, (string) null, (int) this.pendingItems.l(oke.GX()));
		}

		/// <summary>
		/// Posts the body as a BatchWriteItem call and parses the response with this object as
		/// callback. Each item under UnprocessedItems is delivered as one value named
		/// "itemAggregate", and pV consumes it.
		/// </summary>
		private void SendBatch(string inputJson)
		{
			Oy request = OAm.n(this.connection);
			request.Cg(OAm.i(this.connection));
			OAm.F(request, this.connection, "post", inputJson, "BatchWriteItem");
			Wq wq = new Wq(this.context);
			wq.a(this);
			wq.U("/json/UnprocessedItems/" + this.tableName);
			Oky oky = new Oky();
			oky.T((object) ("/json/UnprocessedItems/" + this.tableName + "/PutRequest/Item"), (object) "itemAggregate");
			wq.tH(oky);
			wq.a(this);
			OsF osF = new OsF(request, (WW) wq);
			osF.n(inputJson);
			osF.T("POST");
		}

		/// <summary>
		/// Marks the row whose sent item matches the unprocessed item text as failed, then drops it
		/// from pendingItems so that the success pass skips it.
		/// </summary>
		public void pV(OOg unprocessed)
		{
			string key = unprocessed.eM().WH("itemAggregate");
			int num = (int) this.pendingItems.l(key);
			this.SetResult("InternalServerError", "Internal Server Error. Probably quota exceed issue.", num);
			this.pendingItems.Remove(key);
		}

		public Oky yX()
		{
			Oky oky = this.results;
			return oky;
		}

		public void ez(string value)
		{
			this.statement = value;
		}

		public void GH(Oky record)
		{
			this.rows.Add(record);
		}

		public int yO()
		{
			int num = this.rows.jD();
			return num;
		}

		/// <summary>
		/// The attribute type comes from the column's "other:dynamodatatype" property. A null value
		/// is written as type NULL with value "true". An untyped value that jd.rq accepts without
		/// throwing becomes B, and anything still untyped becomes S.
		/// </summary>
		private void AddAttribute(WA item, ggg column, string columnName, string value)
		{
			string dataType = (string) null;
			if (column != null)
				dataType = column.uj("other:dynamodatatype");
			if (value == null)
			{
				dataType = "NULL";
				value = "true";
			}
			else if (jd.tP(dataType))
			{
				try
				{
					jd.rq(value);
					dataType = "B";
				}
				catch (Exception)
				{
				}
			}
			if (jd.tP(dataType))
				dataType = "S";
			// The attribute's JSON path is built by OAm.v from the column name, a connection
			// setting and the chosen type.
			string attributePath = "$json." + OAm.v(columnName, OAm.T(this.connection), dataType);
			item.k(attributePath, value, WC<WH>.aiv);
		}

		/// <summary>
		/// Success is decided by jd.tP on errorMessage alone. The success call passes null for both
		/// the code and the message. A later call for the same index writes to the same key in
		/// results.
		/// </summary>
		private void SetResult(string errorCode, string errorMessage, int index)
		{
			bool flag = jd.tP(errorMessage);
			Oky oky = new Oky();
			oky.T((object) "AffectedRows", (object) (flag ? "1" : "0"));
			oky.T((object) "Success", (object) jd.tw(flag));
			oky.T((object) "ErrorStatusCode", (object) (errorCode ?? ""));
			oky.T((object) "ErrorMessage", (object) (errorMessage ?? ""));
			this.results.T((object) index.ToString(), (object) oky);
		}
	}

	/// <summary>
	/// Filter support. An EQUAL condition whose right side maps through Fz.m to one of four
	/// table-statistics columns is accepted directly, and every other condition is left to the base
	/// class.
	/// </summary>
	internal class OAC : OsL
	{
		public OAC(LAn table, yk columns)
			: base(table, columns)
		{
		}

		public override bool z(Lsy op, Pn left, Pn right, bool negated, LAy condition)
		{
			if (op == Lsy.EQUAL)
			{
				Fz.u column = Fz.m(right.Me());
				if (column == Fz.u.AverageItemSize || column == Fz.u.ConsumedThroughput || (column == Fz.u.ItemCount || column == Fz.u.SizeBytes))
					return true;
			}
			bool flag = base.z(op, left, right, negated, condition);
			return flag;
		}
	}

	internal class OAj : OsX
	{
		/// <summary>
		/// Builds a CreateTable body from named parameters. Index [0] of AttributeDefinitions and
		/// KeySchema is always the partition key (HASH). Index [1] is the sort key (RANGE), written
		/// only when both its name and its type are given.
		/// </summary>
		public void Lr(nX connection, LzX query, Osm statement)
		{
			OOg oOg = statement.m();
			OWV oWv = oOg.eD();
			string tableName = oWv.WH("TableName");
			string partitionKeyName = oWv.WH("PartitionKeyName");
			string partitionKeyType = oWv.WH("PartitionKeyType");
			string sortKeyName = oWv.WH("SortKeyName");
			string sortKeyType = oWv.WH("SortKeyType");
			string billingMode = oWv.WH("BillingMode");
			string readCapacityUnits = oWv.WH("ReadCapacityUnits");
			string writeCapacityUnits = oWv.WH("WriteCapacityUnits");
			WA wa = new WA();
			wa.k("/json/AttributeDefinitions[0]/AttributeName", partitionKeyName, WC<WH>.aiv);
			wa.k("/json/AttributeDefinitions[0]/AttributeType", partitionKeyType, WC<WH>.aiv);
			if (!jd.tP(sortKeyName) && !jd.tP(sortKeyType))
			{
				wa.k("/json/AttributeDefinitions[1]/AttributeName", sortKeyName, WC<WH>.aiv);
				wa.k("/json/AttributeDefinitions[1]/AttributeType", sortKeyType, WC<WH>.aiv);
			}
			wa.k("/json/BillingMode", billingMode, WC<WH>.aiv);
			wa.k("/json/KeySchema[0]/AttributeName", partitionKeyName, WC<WH>.aiv);
			wa.k("/json/KeySchema[0]/KeyType", "HASH", WC<WH>.aiv);
			if (!jd.tP(sortKeyName) && !jd.tP(sortKeyType))
			{
				wa.k("/json/KeySchema[1]/AttributeName", sortKeyName, WC<WH>.aiv);
				wa.k("/json/KeySchema[1]/KeyType", "RANGE", WC<WH>.aiv);
			}
			// ProvisionedThroughput is added only when jd.We matches the billing mode against
			// "PROVISIONED". Capacity values use WC<WH>.u, where the text fields use WC<WH>.aiv.
			if (jd.We("PROVISIONED", billingMode))
			{
				wa.k("/json/ProvisionedThroughput/ReadCapacityUnits", readCapacityUnits, WC<WH>.u);
				wa.k("/json/ProvisionedThroughput/WriteCapacityUnits", writeCapacityUnits, WC<WH>.u);
			}
			wa.k("/json/TableName", tableName, WC<WH>.aiv);
			Oy request = OAm.n(statement.l());
			request.Cg(OAm.i(statement.l()));
			OAm.F(request, connection, "post", wa.ToString(), "CreateTable");
			// No response handler is passed, so the response body is not read. If the call does
			// not throw, one output row with Success "true" is emitted.
			OsF osF = new OsF(request, (WW) null);
			osF.n(wa.ToString());
			osF.a();
			oOg.eM().WX("*");
			oOg.Kz("Success", "true");
			oOg.ej();
		}
	}

	/// <summary>
	/// Type codes: L=0, SS=1, S=2, NS=3, BS=4, B=5, M=6, BOOL=7, N=8, NULL=9. OAB's stack uses
	/// these codes, with -1 for entries that carry no type.
	/// </summary>
	internal class OAH
	{
		/// <summary>
		/// Exact, case-sensitive match. Any other text, including "n" or "ss", gives -1.
		/// </summary>
		public static int n(string typeName)
		{
			int num = -1;
			if (typeName.Equals("SS"))
				num = 1;
			else if (typeName.Equals("S"))
				num = 2;
			else if (typeName.Equals("NS"))
				num = 3;
			else if (typeName.Equals("N"))
				num = 8;
			else if (typeName.Equals("BS"))
				num = 4;
			else if (typeName.Equals("B"))
				num = 5;
			else if (typeName.Equals("BOOL"))
				num = 7;
			else if (typeName.Equals("L"))
				num = 0;
			else if (typeName.Equals("M"))
				num = 6;
			else if (typeName.Equals("NULL"))
				num = 9;
			int n = num;
			return n;
		}

		/// <summary>
		/// Inverse of n. Codes outside 0..9, including -1, give "UNKNOWN".
		/// </summary>
		public static string B(int typeCode)
		{
			string str1 = "UNKNOWN";
			if (typeCode == 1)
				str1 = "SS";
			else if (typeCode == 2)
				str1 = "S";
			else if (typeCode == 3)
				str1 = "NS";
			else if (typeCode == 8)
				str1 = "N";
			else if (typeCode == 4)
				str1 = "BS";
			else if (typeCode == 5)
				str1 = "B";
			else if (typeCode == 7)
				str1 = "BOOL";
			else if (typeCode == 0)
				str1 = "L";
			else if (typeCode == 6)
				str1 = "M";
			else if (typeCode == 9)
				str1 = "NULL";
			string str2 = str1;
			return str2;
		}

		/// <summary>
		/// Example: o("N") gives n=8 and then "decimal". o("X") gives -1 and then "string".
		/// </summary>
		public static string o(string typeName)
		{
			string str = dds240O.OAH.g(dds240O.OAH.n(typeName));
			return str;
		}

		/// <summary>
		/// Only BOOL (7) and N (8) have their own result. Sets, maps, lists and unknown codes all
		/// report "string".
		/// </summary>
		public static string g(int typeCode)
		{
			string str = "string";
			if (typeCode == 7)
				str = "boolean";
			else if (typeCode == 8)
				str = "decimal";
			string str2 = str;
			return str2;
		}
	}

	/// <summary>
	/// Query planner hooks. KM must run first, because Kr and LoadColumns read the query it saves.
	/// </summary>
	internal class OAX : Osk
	{
		private LzU query;

		protected internal override Lgd KM(LzU e)
		{
			this.query = e;
			Lgd lgd = base.KM(e);
			return lgd;
		}

		/// <summary>
		/// A failure to describe the table is swallowed, so the filter then gets whatever this.n
		/// already held.
		/// </summary>
		protected internal override Ost jc(yk columns, LAn table)
		{
			try
			{
				this.LoadColumns();
			}
			catch (Exception)
			{
			}
			Ost ost = new dds240O.OAC(table, this.n);
			return ost;
		}

		/// <summary>
		/// Accepts an LAz expression named "count" for pushdown only when Sj().a() is 1, Su() is
		/// null and the first argument is a gtR. Every other expression goes to the base check.
		/// </summary>
		protected internal override bool Kr(LAP expression)
		{
			if (expression is LAz)
			{
				bool flag = this.query.Sj().a() == 1;
				flag = flag && this.query.Su() == null;
				flag = flag && jd.We(expression.P(), "count");
				flag = flag && ((LAz) expression).F().d(0) is gtR;
				if (flag)
					return true;
			}
			bool result = base.Kr(expression);
			return result;
		}

		/// <summary>
		/// When OAm.v on the connection gives 3, the condition is broken into leaves and each leaf
		/// is registered through n. The method then returns false in place of asking the base
		/// class.
		/// </summary>
		protected internal override bool Ku(LAy condition)
		{
			bool flag;
			if (dds240O.OAm.v(this.bps) == 3)
			{
				this.SplitConditions(condition);
				flag = false;
			}
			else
				flag = base.Ku(condition);
			return flag;
		}

		/// <summary>
		/// Recurses through both sides of LyU nodes. For example, LyU(a, LyU(b, c)) registers a, b
		/// and c in that order.
		/// </summary>
		private void SplitConditions(LAy condition)
		{
			if (condition is LyU)
			{
				this.SplitConditions((condition as LyU).n());
				this.SplitConditions((condition as LyU).i());
			}
			else
				this.n(condition);
		}

		/// <summary>
		/// Builds a separate context that carries only the connection, and lets OAd describe the
		/// table named by Osy.x() to obtain the column list.
		/// </summary>
		private void LoadColumns()
		{
			Osy osy = new Osy((nX) this.bps);
			string name = osy.x();
			bool hasSchema = !jd.tP(osy.m());
			OOg context = new OUI().v();
			context.eM().WL(true);
			context.rO("connection", (object) this.bps);
			OAd describer = new OAd(context, name, hasSchema);
			describer.F(this.query);
			ggg[] columns = describer.v();
			this.n = new yk(columns);
		}
	}

	/// <summary>
	/// One output row held as parallel lists, where index i of names, values and types belongs to
	/// the same field.
	/// </summary>
	internal class OAV
	{
		private Oky aliases;
		private LCd<string> names = new LCd<string>();
		private LCd<string> values = new LCd<string>();
		private LCd<int> types = new LCd<int>();

		public LCd<string> R()
		{
			LCd<string> a = this.names;
			return a;
		}

		public LCd<string> E()
		{
			LCd<string> a = this.values;
			return a;
		}

		public void T(Oky aliasMap)
		{
			this.aliases = aliasMap;
		}

		/// <summary>
		/// When an alias map is set and contains the name, the mapped name is stored in place of
		/// the original.
		/// </summary>
		public void P(string name)
		{
			if (this.aliases != null && this.aliases.ContainsKey((object) name))
				this.names.Add((string) this.aliases.l(name));
			else
				this.names.Add(name);
		}

		public void w(string value)
		{
			this.values.Add(value);
		}

		public void n(int type)
		{
			this.types.Add(type);
		}

		public void g()
		{
			this.names.Clear();
			this.values.Clear();
		}

		/// <summary>
		/// Names are added before the copied alias map is set, so names that are already aliased
		/// are not mapped a second time.
		/// </summary>
		public dds240O.OAV P()
		{
			dds240O.OAV copy = new dds240O.OAV();
			for (int index = 0; index < this.names.jD(); ++index)
			{
				copy.P(this.names.rc(index));
				copy.w(this.values.rc(index));
			}
			if (this.aliases != null)
				copy.T((Oky) this.aliases.Clone());
			dds240O.OAV oav = copy;
			return oav;
		}
	}

	/// <summary>
	/// Streaming JSON handler. E must be called before any input. Each chunk passed to U first
	/// rethrows an error recorded by an earlier callback, then feeds the parser, which calls back
	/// into pM, pX and pO.
	/// </summary>
	internal class OAB : gz, WW
	{
		private readonly OFj path;
		private readonly OAV row;
		/// <summary>
		/// One entry per open typed node. Kind 7 is the Items array, 4 an attribute name, and 6 a
		/// typed value whose data type is an OAH code.
		/// </summary>
		private readonly OFg<OAB.StackEntry> stack;
		private readonly OFj rawJson;
		/// <summary>
		/// Index of the current element in the innermost list or set. It is reset at each "[" and
		/// restored from the stack entry's saved index at "]".
		/// </summary>
		protected internal int dri;
		protected internal char drj;
		private readonly OOg context;
		private gC parser;
		private readonly string charset;
		private OAO rowHandler;
		private OAg listener;
		private int rowLimit;
		private bool expandNested;
		private System.Exception error;
		private string currentValue;
		private string rootPath;
		private bool hasRootPath;
		private bool insideRoot;
		/// <summary>
		/// While capturing, tokens of a subtree are appended to rawJson, and the whole subtree is
		/// later stored as one value named captureName.
		/// </summary>
		private bool capturing;
		private int captureDepth;
		private string captureName;
		private bool hasAggregate;
		private string aggregateName;
		private Oky headerMap;
		private Oky headers;
		private OFj headerPath;
		/// <summary>
		/// Set once dri passes rowLimit. While set, h stops adding values to the row.
		/// </summary>
		internal bool dru;

		public OAB(OOg target)
		{
			this.rowHandler = (OAO) null;
			this.listener = (OAg) null;
			this.dri = 0;
			this.drj = '.';
			this.charset = "utf-8";
			this.rowLimit = -1;
			this.expandNested = true;
			this.error = (System.Exception) null;
			this.currentValue = (string) null;
			this.path = new OFj();
			this.row = new OAV();
			this.stack = new OFg<OAB.StackEntry>();
			this.hasRootPath = false;
			this.rootPath = (string) null;
			this.insideRoot = false;
			this.capturing = false;
			this.captureDepth = 0;
			this.captureName = (string) null;
			this.rawJson = new OFj();
			this.hasAggregate = false;
			this.aggregateName = (string) null;
			this.headerMap = new Oky();
			this.headers = new Oky();
			this.headerPath = new OFj();
			this.dru = false;
			this.context = target;
		}

		public void g(OAO handler)
		{
			this.rowHandler = handler;
		}

		/// <summary>
		/// Creates a fresh parser with this object as callback, applies the settings and empties
		/// the stack.
		/// </summary>
		public void E()
		{
			this.parser = new gC((gz) this);
			this.ConfigureParser();
			this.stack.l();
		}

		public void C(char separator)
		{
			this.drj = separator;
		}

		public void B(Oky aliasMap)
		{
			this.row.T(aliasMap);
		}

		public void m(bool value)
		{
			this.expandNested = value;
		}

		public void J(int limit)
		{
			this.rowLimit = limit;
		}

		public void x(Oky map)
		{
			this.headerMap = map;
		}

		public Oky v()
		{
			Oky oky = this.headers;
			return oky;
		}

		public void R(OAg value)
		{
			this.listener = value;
		}

		/// <summary>
		/// A non-empty name makes each object in Items be captured whole, as one value under this
		/// name.
		/// </summary>
		public void U(string name)
		{
			this.aggregateName = name;
			if (jd.tP(name))
				return;
			this.hasAggregate = true;
		}

		/// <summary>
		/// Once a root path is set, values are collected only while inside the element whose path
		/// equals it.
		/// </summary>
		public void h(string root)
		{
			if (root == null)
				return;
			this.hasRootPath = true;
			this.rootPath = root;
		}

		public void U(char[] buffer, int offset, int count)
		{
			this.J();
			try
			{
				this.parser.v(buffer, offset, count);
			}
			catch (Exception ex)
			{
				this.RaiseParseError(ex);
			}
		}

		public void B()
		{
			this.stack.l();
			this.row.g();
			this.J();
		}

		private void ConfigureParser()
		{
			this.parser.Y(false);
			this.parser.i("CacheContent=False");
			this.parser.i("TrackNameStackIndexes=True");
			this.parser.i("FireEndElementBeforeStackUpdate=True");
			this.parser.i("Charset=" + this.charset);
			this.parser.i("InputFormat=0");
			this.parser.i("FireEventsOnBrackets=True");
		}

		/// <summary>
		/// Resets the parser, then applies the settings again.
		/// </summary>
		public void Q()
		{
			this.parser.Q();
			this.ConfigureParser();
		}

		public void pf(char[] buffer)
		{
			this.U(buffer, 0, buffer.Length);
		}

		public void pt(char[] buffer, int offset, int count)
		{
			this.U(buffer, offset, count);
		}

		public void z()
		{
			this.Q();
		}

		public void pH()
		{
			this.B();
		}

		/// <summary>
		/// Outside Items (empty stack), names are joined into headerPath with "." so that top-level
		/// values can be matched against headerMap. "Items" itself pushes the kind-7 root entry.
		/// </summary>
		public void pM(string name)
		{
			if (this.stack.a() == 0)
			{
				if (name.Equals("Items"))
					this.stack.m(new OAB.StackEntry(-1, 7, 0));
				if (!name.Equals("{") && !name.Equals("["))
					this.headerPath.WW(this.headerPath.F() == 0 ? "" : ".").WW(name);
			}
			else
				this.HandleStart(name);
		}

		/// <summary>
		/// A failure here is stored in error rather than thrown, and J() rethrows it on the next
		/// input chunk.
		/// </summary>
		public void pX(string text)
		{
			if (this.error != null)
				return;
			try
			{
				if (this.parser.o() == 5)
					this.currentValue = (string) null;
				else if (this.parser.o() == 2)
					this.currentValue = jd.Id(text, true);
				else
					this.currentValue = text;
			}
			catch (Exception ex)
			{
				this.error = ex;
			}
		}

		/// <summary>
		/// At depth zero, a value whose dotted path is a key of headerMap is saved under the mapped
		/// name. The last name is then trimmed off, for example "A.B" back to "A", or to empty for
		/// a single segment.
		/// </summary>
		public void pO(string name)
		{
			if (this.stack.a() > 0)
			{
				this.HandleEnd(name);
			}
			else
			{
				if (name.Equals("}") || name.Equals("]"))
					return;
				if (this.headerMap.ContainsKey((object) this.headerPath.ToString()))
					this.headers.T(this.headerMap.l(this.headerPath.ToString()), (object) this.currentValue);
				if (this.headerPath.F() == name.Length)
					this.headerPath.C(0);
				else
					this.headerPath.C(this.headerPath.F() - name.Length - 1);
			}
		}

		/// <summary>
		/// This and the following four callbacks ignore their events.
		/// </summary>
		public void G()
		{
		}

		public void pj(int code, string message)
		{
		}

		public void pL(string text)
		{
		}

		public void pD(string text)
		{
		}

		public void y()
		{
		}

		/// <summary>
		/// Handles a token inside Items. "{" may start a capture and, inside a list, appends
		/// "[dri]" to the path. "[" resets dri. A name pushes an attribute entry (under Items or a
		/// map) or a typed entry (under an attribute or a typed value).
		/// </summary>
		private void HandleStart(string name)
		{
			int bracket = dds240O.OAB.BracketKind.Parse(name);
			int num1 = this.stack.n().Kind();
			int num2 = this.stack.n().DataType();
			if (bracket == 0)
			{
				if (this.hasAggregate && num1 == 7 || !this.expandNested && num2 == 6 && this.stack.l(this.stack.a() - 2).DataType() != 0)
				{
					if (!this.capturing && !(this.hasRootPath && !this.insideRoot))
						this.BeginCapture();
				}
				if (num2 == 0)
				{
					if (this.hasRootPath && !this.insideRoot)
					{
						bool flag;
						if (this.path.F() == this.rootPath.Length)
							flag = this.path.ToString().Equals(this.rootPath);
						else
							flag = false;
						if (flag)
						{
							this.row.g();
							this.insideRoot = true;
						}
					}
					this.C();
				}
			}
			else if (bracket == 2)
			{
				this.dri = 0;
				// dri was just set to 0, so both limit tests reduce to rowLimit == 0. A list or
				// set is captured as raw JSON only when the limit is zero.
				if ((num2 == 0 || num2 == 1 || (num2 == 3 || num2 == 4)) && (!this.expandNested && this.dri == this.rowLimit || this.expandNested && this.rowLimit == 0) && !this.capturing && !(this.hasRootPath && !this.insideRoot))
					this.BeginCapture();
			}
			else if (num1 == 7 || num2 == 6)
			{
				this.stack.m(new OAB.StackEntry(-1, 4, 0));
				this.Y(jd.rs(name));
			}
			else if (num1 == 4 || num1 == 6)
				this.stack.m(new OAB.StackEntry(dds240O.OAH.n(name), 6, this.dri));
			if (this.capturing && !this.IsPassThrough(num1, num2, name, bracket))
			{
				if (this.rawJson.F() > 0)
				{
					char ch = this.rawJson.P(this.rawJson.F() - 1);
					// A comma is written after a closing "}" or "]", or inside an object (kind 6
					// or 7) unless the previous character opens a container or is ":". For
					// example, after "a":"x" the next name gets a comma.
					if (!(ch != '}' && ch != ']' && (num1 != 6 && num1 != 7 || ch == '{' || (ch == '[' || ch == ':'))))
						this.rawJson.WW(",");
				}
				if (bracket == -1)
					this.rawJson.WW("\"").WW(name).WW("\":");
				else
					this.rawJson.WW(name);
			}
		}

		/// <summary>
		/// Mirrors HandleStart. "}" closes list elements, Items objects (which flush a row unless
		/// an aggregate or root path is set) and captures. "]" restores the outer dri. A name ends
		/// a typed value or an attribute.
		/// </summary>
		private void HandleEnd(string name)
		{
			int bracket = dds240O.OAB.BracketKind.Parse(name);
			int num1 = this.stack.n().Kind();
			int num2 = this.stack.n().DataType();
			if (bracket == 1)
			{
				if (num2 == 0 && (this.hasRootPath && this.insideRoot))
				{
					if (this.path.F() == this.rootPath.Length + this.IndexLength(this.dri))
					{
						this.Y("_index");
						this.h(this.path.ToString(), string.Concat((object) this.dri));
						this.l("_index");
						this.FlushRow();
					}
				}
				if (this.stack.n().Kind() == 7)
				{
					if (!this.hasAggregate && !this.hasRootPath)
						this.FlushRow();
					this.row.g();
				}
				if (num2 == 0)
				{
					this.Y();
					this.dri++;
					this.dru = this.IsOverLimit();
				}
				if (this.capturing && !this.IsPassThrough(num1, num2, name, bracket))
					this.rawJson.WW(name);
				// The capture ends when the stack has returned to the depth recorded in
				// BeginCapture. In aggregate mode, the finished JSON text becomes a one-field row
				// and is flushed at once.
				if ((this.hasAggregate && num1 == 7 || num2 == 6) && this.captureDepth == this.stack.a())
				{
					this.h(this.captureName, this.rawJson.ToString());
					this.capturing = false;
					this.rawJson.C(0);
					this.captureDepth = 0;
					this.captureName = (string) null;
					if (this.hasAggregate)
						this.FlushRow();
				}
			}
			else if (bracket == 3)
			{
				if (this.hasRootPath && this.insideRoot)
				{
					if (this.path.ToString().StartsWith(this.rootPath) && this.path.F() == this.rootPath.Length)
						this.insideRoot = false;
				}
				this.dri = this.stack.n().SavedIndex();
				this.dru = this.IsOverLimit();
				if (this.capturing)
				{
					if (!this.IsPassThrough(num1, num2, name, bracket))
						this.rawJson.WW(name);
					if (this.captureDepth == this.stack.a())
					{
						this.h(this.captureName, this.rawJson.ToString());
						this.capturing = false;
						this.rawJson.C(0);
						this.captureDepth = 0;
						this.captureName = (string) null;
					}
				}
				if (num1 == 7)
					this.stack.F();
			}
			else if (num1 == 6)
			{
				if (num2 == 1 || num2 == 3 || num2 == 4)
				{
					// Set elements reach this point with an empty name. Each one is stored under a
					// path such as "tags[0]", "tags[1]". A non-empty name is the set's own closing
					// key, which pops its entry.
					if (!name.Equals(""))
					{
						this.stack.F();
					}
					else
					{
						this.C();
						if (!this.capturing)
							this.h(this.path.ToString(), this.currentValue);
						this.Y();
						this.dri++;
						this.dru = this.IsOverLimit();
						if (this.capturing)
						{
							if (this.dri > 1)
								this.rawJson.WW(",");
							this.AppendValue(num2);
						}
					}
				}
				else
				{
					if (num2 != 0 && num2 != 6)
					{
						// A NULL attribute arrives as {"NULL": true}, and is turned into a null
						// value.
						if (num2 == 9 && dds240O.OFI.v(this.currentValue, "true"))
							this.currentValue = (string) null;
						if (!this.capturing)
							this.h(this.path.ToString(), this.currentValue);
						if (this.capturing)
							this.AppendValue(dds240O.OAH.n(name));
					}
					this.stack.F();
				}
			}
			else if (num1 == 4)
			{
				this.l(jd.rs(name));
				this.stack.F();
			}
		}

		/// <summary>
		/// The current stack depth is recorded so that the matching closing bracket can end the
		/// capture.
		/// </summary>
		private void BeginCapture()
		{
			this.captureDepth = this.stack.a();
			this.capturing = true;
			if (this.hasAggregate)
				this.captureName = this.aggregateName;
			else
				this.captureName = this.path.ToString();
		}

		private void AppendValue(int typeCode)
		{
			if (this.currentValue == null)
			{
				this.rawJson.WW("null");
			}
			else
			{
				if (this.currentValue.Length == 0)
				{
					this.rawJson.WW("\"\"");
				}
				else
				{
					// Number types (N and NS) pass false as the second argument to jd.IU, and
					// every other type passes true.
					bool flag = typeCode != 8 && typeCode != 3;
					this.rawJson.WW(jd.IU(this.currentValue, flag));
				}
			}
		}

		public virtual void Y(string name)
		{
			this.path.WW(this.path.F() == 0 ? name : this.drj + name);
			if (this.listener == null)
				return;
			this.listener.eG(name);
		}

		public virtual void C()
		{
			if (this.hasRootPath && !this.insideRoot)
				return;
			this.path.WW('[').WW(this.dri).WW(']');
			if (this.listener == null)
				return;
			this.listener.ey(this.dri);
		}

		/// <summary>
		/// Removes the "[n]" segment. For dri 10 that is 2 brackets plus 2 digits, so 4 characters.
		/// </summary>
		public virtual void Y()
		{
			if (this.hasRootPath && !this.insideRoot)
				return;
			this.path.C(this.path.F() - 2 - this.dri.ToString().Length);
			if (this.listener == null)
				return;
			this.listener.eV(this.dri);
		}

		/// <summary>
		/// Removes the separator and the name, or clears the path when the name is all that is
		/// left.
		/// </summary>
		public virtual void l(string name)
		{
			if (this.path.F() == name.Length)
				this.path.C(0);
			else
				this.path.C(this.path.F() - 1 - name.Length);
			if (this.listener == null)
				return;
			this.listener.ef(name);
		}

		/// <summary>
		/// Inside the root, the name is rewritten through OFI using the root path length and
		/// IndexLength(dri), which is the length of the "[n]" element segment.
		/// </summary>
		public virtual void h(string name, string value)
		{
			if (this.insideRoot && name.Length == this.rootPath.Length + this.IndexLength(this.dri))
				name = dds240O.OFI.g(name, 0, this.rootPath.Length);
			else if (this.insideRoot)
				name = this.rootPath + dds240O.OFI.B(name, this.rootPath.Length + this.IndexLength(this.dri));
			if ((!this.hasRootPath || this.insideRoot) && !this.dru)
			{
				this.row.P(name);
				this.row.w(value);
				this.row.n(this.stack.n().DataType());
				if (this.listener == null)
					return;
				this.listener.Lu(name, value, this.stack.n().DataType());
			}
		}

		private bool IsPassThrough(int kind, int dataType, string name, int bracket)
		{
			// Tokens that are not copied into rawJson: anything directly under an attribute-name
			// entry (the type wrapper), an "M" key inside a list, and tokens of a map whose parent
			// is a list.
			return kind == 4 || (dataType == 0 && dds240O.OAH.n(name) == 6) || (dataType == 6 && this.stack.l(this.stack.a() - 2).DataType() == 0);
		}

		/// <summary>
		/// Sends the row to the row handler when one is set, otherwise writes it as an output row
		/// in the context. A kR failure is kept for J(). The row is cleared in both cases.
		/// </summary>
		private void FlushRow()
		{
			try
			{
				if (this.rowHandler != null)
					this.rowHandler.eI(this.row);
				else
				{
					this.context.eM().WL(true);
					for (int index = 0; index < this.row.R().jD(); ++index)
						this.context.Kz(this.row.R().rc(index), this.row.E().rc(index));
					this.context.ej();
				}
			}
			catch (kR kRVar)
			{
				this.error = (System.Exception) kRVar;
			}
			this.row.g();
		}

		/// <summary>
		/// Length of "[n]". For example, index 12 gives 4.
		/// </summary>
		private int IndexLength(int index)
		{
			int num = index.ToString().Length + 2;
			return num;
		}

		/// <summary>
		/// Parser messages containing "Invalid JSON" are rethrown as a 500 stating that JSON was
		/// expected. Every other failure becomes a kR with code "500".
		/// </summary>
		private void RaiseParseError(Exception ex)
		{
			if (jd.wi(ex).Contains("Invalid JSON"))
			{
				string str = "500";
				string format = "{0} Expected json, but could not parse the response.";
				object[] objArray = new object[1]{ (object) jd.wi(ex) };
				throw Wy.pX(str, format, objArray);
			}
			throw new kR("500", jd.wi(ex));
		}

		/// <summary>
		/// With rowLimit 3, dri 3 and above are over the limit. The default of -1, or 0, disables
		/// the limit.
		/// </summary>
		private bool IsOverLimit()
		{
			bool flag = this.rowLimit > 0 && this.dri > this.rowLimit - 1;
			return flag;
		}

		public void J()
		{
			if (this.error == null)
				return;
			if (this.error is kR)
				throw (kR) this.error;
			throw new kR("JSON parsing error.", jd.wi(this.error));
		}

		private static class BracketKind
		{
			/// <summary>
			/// "{"=0, "}"=1, "["=2, "]"=3. Any other token, such as a name, gives -1.
			/// </summary>
			public static int Parse(string token)
			{
				int num = -1;
				if (token.Equals("{"))
					num = 0;
				else if (token.Equals("}"))
					num = 1;
				else if (token.Equals("["))
					num = 2;
				else if (token.Equals("]"))
					num = 3;
				int n = num;
				return n;
			}
		}

		private sealed class StackEntry
		{
			private readonly int dataType;
			private readonly int kind;
			/// <summary>
			/// The dri value at push time. It is restored when the matching "]" is reached.
			/// </summary>
			private readonly int savedIndex;

			public StackEntry(int dataType, int kind, int savedIndex)
			{
				this.dataType = dataType;
				this.kind = kind;
				this.savedIndex = savedIndex;
			}

			public int DataType()
			{
				int num = this.dataType;
				return num;
			}

			public int Kind()
			{
				int num = this.kind;
				return num;
			}

			public int SavedIndex()
			{
				int num = this.savedIndex;
				return num;
			}
		}
	}

	internal class OAR : OsV
	{
		/// <summary>
		/// Select, Insert, Update and Delete queries get fixed executors. Anything else is chosen
		/// by the lower-cased "operationname" parameter, so "ListTables" matches "listtables". An
		/// unknown name throws CF.
		/// </summary>
		public OsX Lj(nX connection, LzX query, Osm statement)
		{
			if (query != null)
			{
				gtU queryType = statement.B().s();
				if (queryType == gtU.Select)
					return new OAz();
				if (queryType == gtU.Insert || queryType == gtU.Delete || queryType == gtU.Update)
					return new Osz();
			}
			OsX osX;
			string similar = jd.WL(statement.m().qc("operationname"), "").ToLower();
			if (similar.Equals("testconnection"))
				osX = (OsX) new Oyg();
			else if (similar.Equals("listtables"))
				osX = (OsX) new OAe();
			else if (similar.Equals("listtablecolumns"))
				osX = (OsX) new OAq();
			else if (similar.Equals("dynamodbcreatetable"))
				osX = (OsX) new OAj();
			else
				throw new CF("Could not execute operation.");
			return osX;
		}
	}
}
