/*
 * Turns parsed SQL into work against a MongoDB server. gHT folds SEARCH criteria into one TEXT
 * criterion, and gHC decides which query parts the server can take, marking the rest Partial. gHf
 * and gHA build a QueryRequest and a result set for single-table and joined selects. gHu assembles
 * wire requests and command documents through the byte writers gHq, gHN and gHP, and reads the
 * fixed reply header. gHI gathers connection properties into the settings the executors get from
 * their client, and gHs holds a three-part server version.
 */
using System;
using EvdeFen.Sql;
namespace mivavik170B
{
	/// <summary>
	/// Keeps one search value per instance. The first qualifying SEARCH criterion becomes
	/// TEXT(term), and every later one adds its term to that same value, so a where clause ends
	/// with a single text search.
	/// </summary>
	internal sealed class gHT : Yo
	{
		private SqlValueExpression searchValue = null;

		/// <summary>
		/// Returns the rewritten criterion, or null for a SEARCH that was merged into an earlier
		/// one. Anything that is not a SEARCH formula with at least two parameters goes to the base
		/// handling unchanged.
		/// </summary>
		protected internal override SqlConditionNode tK(SqlCriteria criteria) {
			SqlExpression left = criteria.GetLeft();
			if (!(left is SqlFormulaColumn))
			{
				return base.tK(criteria);
			}
			SqlFormulaColumn formula = (SqlFormulaColumn)left;
			if (!VD.Z("SEARCH", formula.GetColumnName()))
			{
				return base.tK(criteria);
			}
			// A SEARCH with zero or one parameter has no separate term, so the base class handles
			// it.
			if (formula.GetParameters().Size() <= 1)
			{
				return base.tK(criteria);
			}
			int count = formula.GetParameters().Size();
			// Only the last parameter is the term; any earlier parameters are not used here.
			SqlExpression term = formula.GetParameters().Get(count - 1);
			// Example: SEARCH(a, 'red') and then SEARCH(b, 'car') give TEXT('red car'). The second
			// call updates the shared expression in place, and returning null drops the second
			// criterion.
			if (searchValue != null)
			{
				SqlValue termValue = term.Evaluate();
				SqlValue currentValue = searchValue.Evaluate();
				string current = currentValue.GetValueAsString("");
				string added = termValue.GetValueAsString("");
				SqlValue combined = new SqlValue(SqlValueType.STRING, current + " " + added);
				searchValue.UpdateValue(combined);
				return null;
			}
			// The expression object itself is stored, not just its value, so later calls can
			// change the argument already placed in the first result.
			searchValue = new SqlValueExpression(term.Evaluate());
			SqlCollection<SqlExpression> parameters = new SqlCollection<SqlExpression>();
			parameters.Add(searchValue);
			SqlFormulaColumn textColumn = new SqlFormulaColumn("TEXT", parameters);
			// The operator, custom operator and right side are copied from the original; only the
			// left side changes.
			SqlCriteria result = new SqlCriteria(textColumn, criteria.GetOperator(), criteria.GetCustomOp(), criteria.GetRight());
			return result;
		}
	}
	/// <summary>
	/// Static builders for request messages and command documents, plus a reply-header reader.
	/// Every build failure is rethrown through gHo.h, tagged with a method name.
	/// </summary>
	internal class gHu
	{
		public static string B = "system.profile";
		public static string R = "system.users";
		public static string j = "system.js";
		/// <summary>
		/// Commands are sent as queries against this collection name; i() uses it.
		/// </summary>
		public static string C = "$cmd";
		public static string W = "admin";
		private static string DbNameField = "dbname";
		private static string FullCollectionNameField = "fullCollectionName";
		public static string N = "getnonce";

		private gHu()
		{
		}

		/// <summary>
		/// Writes the body first so its length is known, then writes a 16-byte header in front of
		/// it. Example: a 100-byte body gives a length field of 116.
		/// </summary>
		public static byte[] g(int requestId, string database, string collection, byte[] query, byte[] fieldSelector, int skip, int limit, bool slaveOk) {
			mivavik170B.gHP body = new mivavik170B.gHP();
			int flags = 0;
			if (slaveOk)
			{
				// Flag bit 4 is set only when slaveOk is true; every other flag bit stays 0.
				flags |= 4;
			}
			// The namespace joins database and collection with a dot, so "db" and "users" give
			// "db.users".
			a(body, flags, database + "." + collection, skip, limit, query, fieldSelector);
			mivavik170B.gHP message = new mivavik170B.gHP();
			try
			{
				byte[] bodyBytes = body.op();
				int length = 16 + bodyBytes.Length;
				// responseTo is 0 because this is a new request, not a reply.
				a(message, 2004, requestId, 0, length);
				message.YS(bodyBytes);
				byte[] result = message.op();
				return result;
			}
			catch (Exception ex)
			{
				string method = "createQueryMessage";
				string format = "Create Client Request Message Failure: {0}.";
				object[] args = new object[1];
				args[0] = VD.lk(ex);
				throw mivavik170B.gHo.h(method, format, args);
			}
		}

		/// <summary>
		/// Builds a command document that names the collection to count.
		/// </summary>
		public static byte[] h(string collection)
		{
			mivavik170B.gwu writer = new mivavik170B.gwu(null);
			writer.n();
			writer.n("count", 2);
			writer.h(collection);
			writer.T();
			writer.C();
			byte[] result = writer.D();
			return result;
		}

		/// <summary>
		/// Writes length, requestId, responseTo and opCode in that order, each as a little-endian
		/// 4-byte integer through Yf. The length passed in must include these 16 header bytes.
		/// </summary>
		private static void a(mivavik170B.gHP message, int opCode, int requestId, int responseTo, int length) {
			try
			{
				message.Yf(length);
				message.Yf(requestId);
				message.Yf(responseTo);
				message.Yf(opCode);
			}
			catch (Exception ex)
			{
				string method = "writeHeader";
				string format = "Create Client Request Message Failure: {0}.";
				object[] args = new object[1];
				args[0] = VD.lk(ex);
				throw mivavik170B.gHo.h(method, format, args);
			}
		}

		/// <summary>
		/// Body layout: flags, the namespace as a zero-terminated UTF-8 string, skip, limit, then
		/// the query and field-selector documents as raw bytes.
		/// </summary>
		private static void a(mivavik170B.gHP message, int flags, string fullCollectionName, int skip, int limit, byte[] query, byte[] fieldSelector) {
			try
			{
				message.Yf(flags);
				message.O(fullCollectionName);
				message.Yf(skip);
				message.Yf(limit);
				message.YS(query);
				message.YS(fieldSelector);
			}
			catch (Exception ex)
			{
				string method = "writeQueryBody";
				string format = "Create Client Request Message Failure: {0}.";
				object[] args = new object[1];
				args[0] = VD.lk(ex);
				throw mivavik170B.gHo.h(method, format, args);
			}
		}

		/// <summary>
		/// Builds a buildinfo command document. q, m, s and P differ only in the command name, the
		/// code passed with it and the value written.
		/// </summary>
		public static byte[] q()
		{
			mivavik170B.gwu writer = new mivavik170B.gwu(null);
			writer.n();
			writer.n("buildinfo", 1);
			writer.h("0");
			writer.T();
			writer.C();
			byte[] result = writer.D();
			return result;
		}

		public static byte[] m()
		{
			mivavik170B.gwu writer = new mivavik170B.gwu(null);
			writer.n();
			writer.n("listCollections", 1);
			writer.h("1");
			writer.T();
			writer.C();
			byte[] result = writer.D();
			return result;
		}

		public static byte[] s()
		{
			mivavik170B.gwu writer = new mivavik170B.gwu(null);
			writer.n();
			writer.n("listDatabases", 0x10);
			writer.h("1");
			writer.T();
			writer.C();
			byte[] result = writer.D();
			return result;
		}

		/// <summary>
		/// Builds a get-more message for an open cursor. The body holds a zero, the namespace,
		/// numberToReturn and the 8-byte cursor id; it is followed by a header with opCode 0x7D5
		/// and length body plus 16.
		/// </summary>
		public static byte[] y(int requestId, string database, string collection, int numberToReturn, long cursorId) {
			try
			{
				mivavik170B.gHP body = new mivavik170B.gHP();
				body.Yf(0);
				body.O(database + "." + collection);
				body.Yf(numberToReturn);
				body.YN(cursorId);
				byte[] bodyBytes = body.op();
				int length = 16 + bodyBytes.Length;
				mivavik170B.gHP message = new mivavik170B.gHP();
				a(message, 0x7D5, requestId, 0, length);
				message.YS(bodyBytes);
				byte[] result = message.op();
				return result;
			}
			catch (Exception ex)
			{
				string method = "createGetMoreMessage";
				string format = "Create Client Request Message Failure: {0}.";
				object[] args = new object[1];
				args[0] = VD.lk(ex);
				throw mivavik170B.gHo.h(method, format, args);
			}
		}

		/// <summary>
		/// Expresses getMore as a command document naming the cursor and collection. It is sent as
		/// a query on the database's $cmd collection with skip 0, limit -1 and an empty field
		/// selector.
		/// </summary>
		public static byte[] i(int requestId, string database, string collection, long cursorId, bool slaveOk) {
			mivavik170B.gwu writer = new mivavik170B.gwu(null);
			writer.n();
			writer.n("getMore", 0x12);
			// string.Concat renders the cursor id as decimal text.
			writer.h(string.Concat(cursorId));
			writer.T();
			writer.n("collection", 2);
			writer.h(collection);
			writer.T();
			writer.C();
			byte[] result = g(requestId, database, C, writer.D(), new byte[0], 0, -1, slaveOk);
			return result;
		}

		public static byte[] P() {
			mivavik170B.gwu writer = new mivavik170B.gwu(null);
			writer.n();
			writer.n("isMaster", 1);
			writer.h("1");
			writer.T();
			writer.C();
			byte[] result = writer.D();
			return result;
		}

		/// <summary>
		/// Reads from offset: four 4-byte header fields, response flags, an 8-byte cursor id,
		/// startingFrom and numberReturned, 36 bytes in all. No documents after them are read here.
		/// </summary>
		public static mivavik170B.gDg E(byte[] data, int offset) {
			try
			{
				int length = mivavik170B.gLk.n(data, offset);
				offset += 4;
				int requestId = mivavik170B.gLk.n(data, offset);
				offset += 4;
				int responseTo = mivavik170B.gLk.n(data, offset);
				offset += 4;
				int opCode = mivavik170B.gLk.n(data, offset);
				offset += 4;
				mivavik170B.ggz header = new mivavik170B.ggz(length, requestId, responseTo, opCode);
				int responseFlags = mivavik170B.gLk.n(data, offset);
				offset += 4;
				// The cursor id is the only 8-byte field, hence the larger step.
				long cursorId = mivavik170B.gLk.E(data, offset);
				offset += 8;
				int startingFrom = mivavik170B.gLk.n(data, offset);
				offset += 4;
				int numberReturned = mivavik170B.gLk.n(data, offset);
				mivavik170B.gDg result = new mivavik170B.gDg(header, responseFlags, cursorId, startingFrom, numberReturned);
				return result;
			}
			catch (Exception ex)
			{
				// Any failure, such as a buffer that is too short, is rethrown as HY tagged
				// "readHeader".
				throw new mivavik170B.HY("readHeader", VD.lk(ex));
			}
		}
	}
	/// <summary>
	/// Base writer that turns numbers, strings and arrays into bytes and passes every write to WW.
	/// Subclasses supply the storage behind WW, oI, op and og.
	/// </summary>
	internal abstract class gHq : mivavik170B.gHY
	{
		public abstract void WW(byte[] buffer, int offset, int count);

		public abstract int oI();

		public abstract byte[] op();

		public abstract void og();

		protected gHq()
		{
		}

		/// <summary>
		/// Only the low 8 bits are written; higher bits of value are dropped.
		/// </summary>
		public void YW(int value)
		{
			byte[] bytes = new byte[1];
			bytes[0] = (byte)(0xFF & value);
			YS(bytes);
		}

		/// <summary>
		/// Yr, Yo, YY and YU write big-endian, most significant byte first; Yc, Yt, Yf and YN write
		/// the same widths little-endian. Example: YY(0x01020304) writes 01 02 03 04, and Yf of the
		/// same value writes 04 03 02 01.
		/// </summary>
		public void Yr(int value)
		{
			byte[] bytes = new byte[2];
			bytes[0x1] = (byte)(0xFF & value);
			bytes[0x0] = (byte)(0xFF & (value >> 8));
			YS(bytes);
		}

		/// <summary>
		/// The three-byte forms keep only the low 24 bits of value.
		/// </summary>
		public void Yo(int value)
		{
			byte[] bytes = new byte[3];
			bytes[0x2] = (byte)(0xFF & value);
			bytes[0x1] = (byte)(0xFF & (value >> 8));
			bytes[0x0] = (byte)(0xFF & (value >> 16));
			YS(bytes);
		}

		public void YY(int value)
		{
			byte[] bytes = new byte[4];
			bytes[0x3] = (byte)(0xFF & value);
			bytes[0x2] = (byte)(0xFF & (value >> 8));
			bytes[0x1] = (byte)(0xFF & (value >> 16));
			bytes[0x0] = (byte)(0xFF & (value >> 24));
			YS(bytes);
		}

		public void YU(long value)
		{
			byte[] bytes = new byte[8];
			bytes[0x7] = (byte)(0xFF & value);
			bytes[0x6] = (byte)(0xFF & (value >> 8));
			bytes[0x5] = (byte)(0xFF & (value >> 16));
			bytes[0x4] = (byte)(0xFF & (value >> 24));
			bytes[0x3] = (byte)(0xFF & (value >> 32));
			bytes[0x2] = (byte)(0xFF & (value >> 40));
			bytes[0x1] = (byte)(0xFF & (value >> 48));
			bytes[0x0] = (byte)(0xFF & (value >> 56));
			YS(bytes);
		}

		public void Yc(int value)
		{
			byte[] bytes = new byte[2];
			bytes[0x0] = (byte)(0xFF & value);
			bytes[0x1] = (byte)(0xFF & (value >> 8));
			YS(bytes);
		}

		public void Yt(int value)
		{
			byte[] bytes = new byte[3];
			bytes[0x0] = (byte)(0xFF & value);
			bytes[0x1] = (byte)(0xFF & (value >> 8));
			bytes[0x2] = (byte)(0xFF & (value >> 16));
			YS(bytes);
		}

		/// <summary>
		/// This little-endian 4-byte form is the one gHu uses for all header and body integers.
		/// </summary>
		public void Yf(int value)
		{
			byte[] bytes = new byte[4];
			bytes[0x0] = (byte)(0xFF & value);
			bytes[0x1] = (byte)(0xFF & (value >> 8));
			bytes[0x2] = (byte)(0xFF & (value >> 16));
			bytes[0x3] = (byte)(0xFF & (value >> 24));
			YS(bytes);
		}

		public void YN(long value)
		{
			byte[] bytes = new byte[8];
			bytes[0x0] = (byte)(0xFF & value);
			bytes[0x1] = (byte)(0xFF & (value >> 8));
			bytes[0x2] = (byte)(0xFF & (value >> 16));
			bytes[0x3] = (byte)(0xFF & (value >> 24));
			bytes[0x4] = (byte)(0xFF & (value >> 32));
			bytes[0x5] = (byte)(0xFF & (value >> 40));
			bytes[0x6] = (byte)(0xFF & (value >> 48));
			bytes[0x7] = (byte)(0xFF & (value >> 56));
			YS(bytes);
		}

		/// <summary>
		/// All the typed writers end here; the whole array is passed on in one call.
		/// </summary>
		public void YS(byte[] bytes) {
			WW(bytes, 0, bytes.Length);
		}

		public void fe(string text, System.Text.Encoding encoding) {
			byte[] bytes = R(text, encoding);
			YS(bytes);
		}

		/// <summary>
		/// Yd and YM reverse the BitConverter bytes, while YQ and YH write them in BitConverter's
		/// order, so each pair produces opposite byte orders.
		/// </summary>
		public void Yd(float value) {
			byte[] bytes = m(value);
			bytes = T(bytes);
			YS(bytes);
		}

		public void YQ(float value)
		{
			byte[] bytes = m(value);
			YS(bytes);
		}

		public void YM(double value) {
			byte[] bytes = s(value);
			bytes = T(bytes);
			YS(bytes);
		}

		public void YH(double value)
		{
			byte[] bytes = s(value);
			YS(bytes);
		}

		public static byte[] m(float value) {
			byte[] bytes = BitConverter.GetBytes((float)value);
			byte[] result = bytes;
			return result;
		}

		public static byte[] s(double value) {
			byte[] bytes = BitConverter.GetBytes((double)value);
			byte[] result = bytes;
			return result;
		}

		/// <summary>
		/// Null text returns null rather than an empty array. Encoding failures become IOException.
		/// </summary>
		public static byte[] R(string text, System.Text.Encoding encoding) {
			byte[] result;
			if (text == null)
			{
				result = null;
			}
			else
			{
				try
				{
					result = encoding.GetBytes(text);
				}
				catch (Exception ex)
				{
					throw new System.IO.IOException(mivavik170B.gLo.n(ex));
				}
			}
			return result;
		}

		/// <summary>
		/// Always throws an IOException, carrying the given error's message or a generic message
		/// when error is null. WW implementations use it to turn write failures into IOException.
		/// </summary>
		protected void C(Exception error) {
			if (error != null)
			{
				string message = "";
				message = error.Message;
				throw new System.IO.IOException(message);
			}
			throw new System.IO.IOException("Cannot write bytes to the stream.");
		}

		/// <summary>
		/// Returns a new reversed copy and leaves the input unchanged. Example: {1,2,3,4} gives
		/// {4,3,2,1}; an empty array gives an empty array.
		/// </summary>
		public static byte[] T(byte[] bytes) {
			byte[] reversed = new byte[bytes.Length];
			int target = bytes.Length - 1;
			byte[] source = bytes;
			int index = 0;
			while (index < source.Length)
			{
				byte current = source[index];
				reversed[target--] = current;
				index++;
			}
			byte[] result = reversed;
			return result;
		}
	}
	/// <summary>
	/// Writer that collects bytes in a wuN buffer. op returns buffer.i(), oI casts buffer.E() to
	/// int, and og delegates to buffer.q().
	/// </summary>
	internal class gHN : mivavik170B.gHq
	{
		private mivavik170B.wuN buffer;

		public gHN()
		{
			buffer = new mivavik170B.wuN();
		}

		public override void WW(byte[] data, int offset, int count) {
			try
			{
				// Buffer errors pass to C, which always throws an IOException.
				buffer.lH(data, offset, count);
			}
			catch (Exception ex)
			{
				C(ex);
			}
		}

		public override int oI()
		{
			int size = (int)buffer.E();
			return size;
		}

		public override byte[] op()
		{
			byte[] bytes = buffer.i();
			return bytes;
		}

		public override void og()
		{
			buffer.q();
		}
	}
	/// <summary>
	/// Adds O for zero-terminated UTF-8 strings, the form gHu uses for namespaces.
	/// </summary>
	internal sealed class gHP : mivavik170B.gHN
	{
		public void O(string text) {
			byte[] bytes = A(text);
			YS(bytes);
			// The trailing 0 byte ends the string, so "db.c" is written as 5 bytes.
			YW(0);
		}

		internal static byte[] A(string text) {
			byte[] bytes = mivavik170B.wuo.i(text, "utf-8");
			return bytes;
		}
	}
	/// <summary>
	/// Holds three numbers and renders them in the order first, second, id. The constructor takes
	/// id first, but the string puts it last.
	/// </summary>
	internal class gHM
	{
		private static readonly string Format = "{0}:{1}:{2}";
		private long id = 0L;
		private int first = 0;
		private int second = 0;

		protected internal gHM(long id, int first, int second) {
			this.id = id;
			this.first = first;
			this.second = second;
		}

		public override string ToString()
		{
			string format = Format;
			string result;
			string[] parts = new string[3];
			parts[0] = "" + first;
			parts[1] = "" + second;
			parts[2] = "" + id;
			// The pattern {0}:{1}:{2} is filled through VD.vT, so (id 7, first 1, second 2)
			// renders as "1:2:7".
			result = VD.vT(format, parts);
			return result;
		}
	}
	/// <summary>
	/// Connection settings, built only through E. The field initializers are the values kept when a
	/// numeric or boolean property fails to convert.
	/// </summary>
	internal sealed class gHI
	{
		public string q;
		internal int h;
		internal string r;
		internal string x;
		internal string p;
		internal string g;
		public string I;
		public int bpu;
		public string U;
		public string s;
		public string L;
		public string H;
		public string m;
		public string t;
		public string bpv;
		public string K;
		public string F;
		public int e = 27017;
		public bool G = false;
		public int b = 30;
		public mivavik170B.gLR o = null;
		public string c;
		public string a;
		public bool v = false;
		public bool l = true;
		public bool u = false;
		public bool J = false;
		public string j = "-1";
		public string bpw = ".";
		public bool O = true;
		public bool A = false;
		public bool bpx = false;
		public bool bpy = false;
		public int f = 100;
		public mivavik170B.gHs bpz = mivavik170B.gHs.n;
		public int X = 4096;
		public int bqa = 0;
		public bool D = false;

		private gHI()
		{
		}

		/// <summary>
		/// Each conversion has its own try, so one bad value does not stop the rest. A failed
		/// conversion leaves that field at its initializer; for example, the port stays 27017.
		/// </summary>
		internal static mivavik170B.gHI E(IDataConnection connection) {
			mivavik170B.gHI settings = new mivavik170B.gHI();
			settings.q = connection.GetConnectionProperty("server");
			try
			{
				settings.e = VD.m(connection.GetConnectionProperty("port"), 27017);
			}
			catch (Exception)
			{
			}
			try
			{
				settings.b = VD.m(connection.GetConnectionProperty("Timeout"), 30);
			}
			catch (Exception)
			{
			}
			try
			{
				// If UseSSL is not given, the default comes from the global DbOptions.UseSSL
				// setting read through gwV.r.
				settings.G = VD.R(connection.GetConnectionProperty("UseSSL"), mivavik170B.gwV.r.GetConfigAsBoolean(DbOptions.UseSSL));
			}
			catch (Exception)
			{
			}
			try
			{
				settings.h = VD.uA(connection.GetConnectionProperty("SSLClientCertType"));
			}
			catch (Exception)
			{
			}
			settings.r = connection.GetConnectionProperty("SSLClientCert");
			settings.x = connection.GetConnectionProperty("SSLClientCertPassword");
			settings.p = connection.GetConnectionProperty("SSLClientCertSubject");
			settings.g = connection.GetConnectionProperty("SSLServerCert");
			settings.I = connection.GetConnectionProperty("FirewallServer");
			try
			{
				settings.bpu = VD.m(connection.GetConnectionProperty("FirewallPort"), -1);
			}
			catch (Exception)
			{
			}
			settings.U = connection.GetConnectionProperty("FirewallUser");
			settings.s = connection.GetConnectionProperty("FirewallPassword");
			settings.L = connection.GetConnectionProperty("FirewallType");
			settings.H = connection.GetConnectionProperty("user");
			settings.m = connection.GetConnectionProperty("password");
			try
			{
				settings.X = VD.m(connection.GetConnectionProperty("PageSize"), 4096);
			}
			catch (Exception)
			{
			}
			settings.c = connection.GetConnectionProperty("Logfile");
			try
			{
				settings.bqa = VD.m(connection.GetConnectionProperty("Verbosity"), 0);
			}
			catch (Exception)
			{
			}
			settings.a = connection.GetConnectionProperty("maxlogfilesize");
			settings.bpv = connection.GetConnectionProperty("authdatabase");
			settings.t = connection.GetConnectionProperty("authmechanism");
			settings.K = connection.GetConnectionProperty("database");
			try
			{
				settings.v = VD.R(connection.GetConnectionProperty("slaveok"), false);
			}
			catch (Exception)
			{
			}
			settings.F = connection.GetConnectionProperty("readpreference");
			try
			{
				settings.l = VD.R(connection.GetConnectionProperty("strictmode"), true);
			}
			catch (Exception)
			{
			}
			try
			{
				settings.u = VD.R(connection.GetConnectionProperty("generateid"), false);
			}
			catch (Exception)
			{
			}
			try
			{
				settings.J = VD.R(connection.GetConnectionProperty("FlattenObjects"), false);
			}
			catch (Exception)
			{
			}
			// These two reads have no try around them, so an exception from VD.i reaches the
			// caller.
			settings.j = VD.i(connection.GetConnectionProperty("FlattenArrays"), "0");
			settings.bpw = VD.i(connection.GetConnectionProperty("PeriodsSeparator"), ".");
			try
			{
				settings.O = VD.R(connection.GetConnectionProperty("continueonerror"), true);
			}
			catch (Exception)
			{
			}
			try
			{
				settings.A = VD.R(connection.GetConnectionProperty("singleremove"), false);
			}
			catch (Exception)
			{
			}
			try
			{
				settings.bpx = VD.R(connection.GetConnectionProperty("multiupdate"), true);
			}
			catch (Exception)
			{
			}
			try
			{
				settings.bpy = VD.R(connection.GetConnectionProperty("upsert"), false);
			}
			catch (Exception)
			{
			}
			try
			{
				settings.f = VD.m(connection.GetConnectionProperty("RowScanDepth"), 100);
			}
			catch (Exception)
			{
			}
			// RowScanDepth must already be read, because the type detection object is built from
			// the scheme and settings.f.
			string scheme = connection.GetConnectionProperty("TypeDetectionScheme");
			settings.o = mivavik170B.gLR.J(scheme, settings.f);
			try
			{
				settings.D = VD.R(connection.GetConnectionProperty("serializedatetimeasunixts"), false);
			}
			catch (Exception)
			{
			}
			return settings;
		}
	}
	/// <summary>
	/// A server version held as three integers L, U and A, in the order the dotted string gives
	/// them.
	/// </summary>
	internal sealed class gHs
	{
		public readonly int L;
		public readonly int U;
		public readonly int A;

		/// <summary>
		/// Parsing stops at the first failure and keeps the parts already set; the defaults are 3
		/// for the first part and 0 for the others. An unparseable string gives 3, 0, 0, and a
		/// string that yields only two tokens keeps those two and leaves A at 0.
		/// </summary>
		protected internal gHs(string version) {
			int[] parts;
			string[] tokens;
			parts = new int[3];
			parts[0] = 3;
			try
			{
				tokens = VD.vD(version, ".");
				parts[0] = int.Parse(tokens[0x0]);
				parts[1] = int.Parse(tokens[0x1]);
				parts[2] = int.Parse(tokens[0x2]);
			}
			catch (Exception)
			{
			}
			L = parts[0];
			U = parts[1];
			A = parts[2];
		}

		/// <summary>
		/// Ready-made 2.0.0 and 3.0.0 versions; gHI uses n as the default for bpz.
		/// </summary>
		public static mivavik170B.gHs r = new mivavik170B.gHs("2.0.0");
		public static mivavik170B.gHs n = new mivavik170B.gHs("3.0.0");
	}
	/// <summary>
	/// Decides which query parts the server can handle. Each unsupported part is recorded with q,
	/// the result is downgraded to Partial with R, and false is returned for that part.
	/// </summary>
	internal sealed class gHC : TB
	{
		/// <summary>
		/// Union selects get None. When the connection property named by xC.e is true, the
		/// statement is reported Complete without further checks. Otherwise, or if reading that
		/// property throws, the base evaluation runs.
		/// </summary>
		protected internal override IQueryEvaluationResult tj(SqlQueryStatement statement) {
			if (statement is SqlSelectUnionStatement)
			{
				return new mivavik170B.TB.Wo(ResultInfo.None);
			}
			try
			{
				if (!VD.R(GetConnection().GetConnectionProperty(xC.e), false))
				{
					return base.tj(statement);
				}
			}
			catch (Exception)
			{
				return base.tj(statement);
			}
			return new mivavik170B.TB.Wo(ResultInfo.Complete);
		}

		/// <summary>
		/// An aggregate whose first argument is a literal or another formula is marked Partial;
		/// aggregates over plain columns go to the base check.
		/// </summary>
		protected internal override bool tl(SqlColumn column) {
			if ((column is SqlFormulaColumn) && SqlUtilities.IsKnownAggragation(column.GetColumnName()))
			{
				SqlFormulaColumn formula = (SqlFormulaColumn)column;
				// Get(0) assumes the aggregate has at least one parameter.
				SqlExpression argument = formula.GetParameters().Get(0);
				if ((argument is SqlValueExpression) || (argument is SqlFormulaColumn))
				{
					R(ResultInfo.Partial);
					q(column);
					return false;
				}
			}
			return base.tl(column);
		}

		/// <summary>
		/// A formula criterion is supported only if its name, after VD.vJ, matches an entry in
		/// gVA.bqe or gVA.O. A criterion with a plain column on the right, such as a = b, is marked
		/// Partial.
		/// </summary>
		protected internal override bool tc(SqlExpression expression) {
			if (expression is SqlCriteria)
			{
				SqlCriteria criteria = (SqlCriteria)expression;
				SqlExpression left = criteria.GetLeft();
				SqlExpression right = criteria.GetRight();
				if (left is SqlFormulaColumn)
				{
					string name = VD.vJ(((SqlFormulaColumn)left).GetColumnName());
					bool supported = false;
					foreach (string candidate in mivavik170B.gVA.bqe)
					{
						if (VD.Z(candidate, name))
						{
							supported = true;
						}
					}
					foreach (string candidate in mivavik170B.gVA.O)
					{
						if (VD.Z(candidate, name))
						{
							supported = true;
						}
					}
					if (supported)
					{
						return true;
					}
					R(ResultInfo.Partial);
					q(criteria);
					return false;
				}
				if (right is SqlGeneralColumn)
				{
					R(ResultInfo.Partial);
					q(criteria);
					return false;
				}
			}
			return base.tc(expression);
		}

		/// <summary>
		/// A join is accepted only when gLg.R builds a description from the table and the database
		/// name G; if it returns null, the join is marked Partial.
		/// </summary>
		protected internal override bool tW(SqlTable table) {
			if (table.HasJoin())
			{
				mivavik170B.gLg join = mivavik170B.gLg.R(table, G);
				if (join != null)
				{
					return true;
				}
				R(ResultInfo.Partial);
				q(table);
				return false;
			}
			return base.tW(table);
		}

		/// <summary>
		/// Only plain columns pass on to the base check; any other expression is marked Partial.
		/// </summary>
		protected internal override bool tf(SqlExpression expression) {
			if (!(expression is SqlGeneralColumn))
			{
				R(ResultInfo.Partial);
				q(expression);
				return false;
			}
			return base.tf(expression);
		}

		/// <summary>
		/// Ordering by a formula is marked Partial; other order specs go to the base check.
		/// </summary>
		protected internal override bool tt(SqlOrderSpec order) {
			SqlExpression orderExpression = order.GetExpr();
			if (orderExpression is SqlFormulaColumn)
			{
				R(ResultInfo.Partial);
				q(order);
				return false;
			}
			return base.tt(order);
		}
	}
	/// <summary>
	/// Base for statement executors. The constructor captures its inputs, takes the settings c from
	/// the client's m() and resolves the database name G. oB then fills g, K, h and V and returns
	/// the result set.
	/// </summary>
	internal abstract class gHJ
	{
		protected internal readonly IDataConnection o;
		protected internal readonly mivavik170B.gHw R;
		protected internal readonly SqlStatement B;
		protected internal readonly QueryParameterCollection bqb;
		protected internal readonly mivavik170B.gHI c;
		protected internal readonly string G;
		protected internal readonly SqlTable bqc;
		protected internal mivavik170B.gwC g;
		protected internal mivavik170B.QueryRequest K;
		protected internal mivavik170B.gwI h;
		protected internal mivavik170B.gDo V;

		protected internal abstract IResultSet oB();

		protected internal gHJ(IDataConnection connection, mivavik170B.gHw client, SqlStatement statement, QueryParameterCollection parameters) {
			o = connection;
			R = client;
			B = statement;
			bqb = parameters;
			c = R.m();
			// Without a table, the database named in the settings (c.K) is used.
			bqc = B != null ? B.GetTable() : null;
			if (bqc != null)
			{
				G = mivavik170B.gVA.i(bqc, c);
			}
			else
			{
				G = c.K;
			}
		}
	}
	/// <summary>
	/// Executor for single-table selects; its flag is passed to the gDB reader.
	/// </summary>
	internal sealed class gHf : mivavik170B.gHJ
	{
		private readonly bool flag;

		protected internal gHf(IDataConnection connection, mivavik170B.gHw client, SqlStatement statement, QueryParameterCollection parameters) : this(connection, client, statement, parameters, false) {
		}

		protected internal gHf(IDataConnection connection, mivavik170B.gHw client, SqlStatement statement, QueryParameterCollection parameters, bool flag) : base(connection, client, statement, parameters) {
			this.flag = flag;
		}

		/// <summary>
		/// Builds a QueryRequest for the table and copies limit and offset unless they are -1. It
		/// then picks the gDo implementation V according to the checks below.
		/// </summary>
		protected internal override IResultSet oB() {
			SqlQueryStatement query = (SqlQueryStatement)B;
			h = new mivavik170B.gwA(o, c);
			K = new mivavik170B.QueryRequest(G, bqc.GetName(), c.v);
			if (query.GetLimit() != -1)
			{
				K.h = query.GetLimit();
			}
			if (query.GetOffset() != -1)
			{
				K.u = query.GetOffset();
			}
			g = new mivavik170B.gwf(o, R, o.GetCatalogName());
			ColumnInfo[] columns = new ColumnInfo[query.GetColumns().Size()];
			// This path is taken when gVA.y matches the query against gVA.O, or when gVA.v rejects
			// it for the separator's first character. A single result column uses its own name and
			// alias with gDq; otherwise g supplies the columns and gDu gets the aggregation's M.
			if (mivavik170B.gVA.y(query, mivavik170B.gVA.O) || !mivavik170B.gVA.v(query, c.bpw[0]))
			{
				mivavik170B.gDJ aggregation = mivavik170B.gDJ.C(query, c);
				if (columns.Length == 1)
				{
					columns[0] = new ColumnInfo(query.GetColumns().Get(0).GetColumnName(), query.GetColumns().Get(0).GetAlias());
					V = new mivavik170B.gDq(c);
				}
				else
				{
					columns = g.fp(G, B);
					V = new mivavik170B.gDu(c, aggregation.M);
				}
			}
			else
			{
				// Other selects use gDT, built from the column list and the first character of the
				// period separator; with the default "." that character is '.'.
				V = new mivavik170B.gDT(c, mivavik170B.gDw.P(query.GetColumns(), c.bpw[0]));
				columns = g.fp(G, B);
			}
			// h must process the statement before oN and od are read into the request.
			h.oI(B);
			K.S = h.oN();
			K.Q = h.od();
			IResultSet result = new mivavik170B.gDL(columns, new mivavik170B.gDB(R, K, V, flag), o);
			return result;
		}
	}
	/// <summary>
	/// Executor for joined selects. The description from gLg.P feeds the builder gwz, the request's
	/// collection join.L and the gDY object.
	/// </summary>
	internal sealed class gHA : mivavik170B.gHJ
	{
		protected internal gHA(IDataConnection connection, mivavik170B.gHw client, SqlStatement statement, QueryParameterCollection parameters) : base(connection, client, statement, parameters) {
		}

		protected internal override IResultSet oB() {
			SqlQueryStatement query = (SqlQueryStatement)B;
			mivavik170B.gLg join = mivavik170B.gLg.P(bqc);
			h = new mivavik170B.gwz(o, c, join);
			g = new mivavik170B.gLw(R, o.GetCatalogName());
			K = new mivavik170B.QueryRequest(G, join.L, c.v);
			if (query.GetLimit() != -1)
			{
				K.h = query.GetLimit();
			}
			if (query.GetOffset() != -1)
			{
				K.u = query.GetOffset();
			}
			// gLH.v reads join details from the statement; its g and R parts, with join.S,
			// configure V.
			mivavik170B.gLH joinInfo = mivavik170B.gLH.v(B);
			V = new mivavik170B.gDY(c, join.S, joinInfo.g, joinInfo.R);
			h.oI(B);
			K.S = h.oN();
			K.Q = h.od();
			ColumnInfo[] columns = g.fp(G, B);
			// The result set pairs the column metadata with a gDB reader over client, request and
			// V.
			IResultSet result = new mivavik170B.gDH(columns, new mivavik170B.gDB(R, K, V), o);
			return result;
		}
	}
}
