/*
 * Wraps a database session and its dialect: VRl opens the connection with a VeV plus a Vec login
 * and keeps it for later calls. Metadata calls build a fresh Veu per request. Commands run either
 * as a prepared VeN with bound parameters or as a plain Vee, and batch work is handed to a VRs
 * created on first use. VVR produces DDL text using the type table in VVV, whose rows come back as
 * VVF objects. VRt, VVI and VVu walk result rows, with VVu fetching further chunks from a server
 * cursor, and VVk is a lock-guarded byte buffer shared by a writer and a waiting reader.
 */
using System;
using System.Security;
namespace sno200J 
{
	/// <summary>
	/// Carries the result of VRl.W for one parameter: w is the type code to bind with and g is the
	/// converted value.
	/// </summary>
	internal sealed class VRB
	{
		public int w;
		
		public object g;
	}
	
	
    /// <summary>
    /// ke must run before the metadata, execute and batch-add calls, because each of those calls
    /// EnsureOpen on the connection field, which stays null until ke assigns it.
    /// </summary>
    internal class VRl : OF, OO, XZ
    {
	    /// <summary>
	    /// Each call re-derives the connection properties from these settings through VRH.m;
	    /// nothing derived from them is cached.
	    /// </summary>
	    private QN settings;

	    private VeV connection;
		
		/// <summary>
		/// When false, any command that has an S() object has its SQL regenerated with
		/// double-quoted identifiers in x.
		/// </summary>
		private bool nativeSql = false;
		
		/// <summary>
		/// Handed to every Veu, VeN, Vee and VRs this class creates.
		/// </summary>
		private Wl serverOptions;
		
		/// <summary>
		/// Created on the first kN or kr call and reused afterwards; until then kx returns an empty
		/// array, kz and kH return 0 and CF returns null.
		/// </summary>
		private OO batch = null;
		
		public VRl(QN q)
		{
		    this.settings = q;
		    // Only an Xt supplies the native-SQL flag and server options; any other settings
		    // object gets false and Wl.T.
		    if(this.settings is Xt)
		    {
		    	Xt extended = (Xt) this.settings;
		    	nativeSql = extended.HR();
		    	serverOptions = extended.OV();
		    }
		    else
		    {
		    	nativeSql = false;
		    	serverOptions = Wl.T;
		    }
		}
		
		public bool kB()
		{
			bool data = false;
			return data;
		}
		
		public void ka(bool auto)
		{
		}
		
		public void kM()
		{
		}
		
		public void kT()
		{
		}
		
		public void kI()
		{
		}
		
		public int kU()
		{
			int level = 0;
			return level;
		}
		
		public void kY(int level)
		{
		}
		
		/// <summary>
		/// Throws a plain Exception when the connection is null or when lN reports false, for
		/// example after kq has closed it.
		/// </summary>
		private void EnsureOpen(VeR con)
		{
			if(con == null || !con.lN())
			{
			    throw new Exception("The connection is not open.");
			}
		}
		
		public uJk[] kg()
		{
			this.EnsureOpen(this.connection);
			Veu metadata = new Veu(this.connection, serverOptions);
			uJk[] catalogs = metadata.W();
			return catalogs;
		}
		
		public upQ[] kV(string catalog)
		{
			this.EnsureOpen(this.connection);
			Veu metadata = new Veu(this.connection, serverOptions);
			metadata.u(VRH.m(this.settings));
			upQ[] schemas =  metadata.E(catalog);
			return schemas;
		}
		
		public upp[] B(string catalog, string schema, string table, string[] tableTypes)
		{
			this.EnsureOpen(this.connection);
			// A null or empty list is treated as asking for both tables and views.
			if(tableTypes == null || tableTypes.Length == 0)
			{
				string[] defaults = new string[]{"TABLE", "VIEW"};
			    tableTypes = defaults;
			}
			
			uFO results = new uFO();
			// Each entry is tested against TABLE and VIEW with Nm.Du, and an entry that matches
			// neither adds nothing; for example {"VIEW", "OTHER"} yields only views.
			foreach(string tableType in tableTypes)
			{
				if(Nm.Du(tableType, "TABLE"))
				{
					results.h(this.GetTables(catalog, schema, table));
				}
				
				if(Nm.Du(tableType, "VIEW"))
				{
					results.h(this.GetViews(catalog, schema, table));
				}
			}
			upp[] tables = results.W();
			return tables;
		}
		
		private upp[] GetTables(string catalog, string schema, string table)
		{
			Veu metadata = new Veu(this.connection, serverOptions);
			metadata.u(VRH.m(this.settings));
			upp[] tables =  metadata.m(catalog, schema);
			return tables;
		}
		
		private upp[] GetViews(string catalog, string schema, string table)
		{
			Veu metadata = new Veu(this.connection, serverOptions);
			metadata.u(VRH.m(this.settings));
			upp[] tables = metadata.W(catalog, schema);
			return tables;
		}
		
		public uJX[] I(string catalog, string schema, string table)
		{
			this.EnsureOpen(this.connection);
			Veu metadata = new Veu(this.connection, serverOptions);
			metadata.u(VRH.m(this.settings));
			uJX[] columns =  metadata.E(catalog, schema, table);
			return columns;
		}
		
		public uJt[] d(string catalog, string schema, string table)
		{
			this.EnsureOpen(this.connection);
			Veu metadata = new Veu(this.connection, serverOptions);
			uJt[] privileges =  metadata.u(catalog, schema, table);
			return privileges;
		}
		
		public upX[] l(string catalog, string schema, string table)
		{
			upX[] pks = new upX[0];
			return pks;
		}
		
		public upc[] V(string catalog, string schema, string table)
		{
			upc[] fks = new upc[0];
			return fks;
		}
		
		/// <summary>
		/// Only wraps the command in a WO with the settings, so it works without an open
		/// connection.
		/// </summary>
		public WN kx(upG com)
		{
			WN command = new WO(settings, com);
			return command;
		}
		
		public upe kH(WN c)
		{
			upe r = null;
			return r;
		}
		
		/// <summary>
		/// The SQL text starts as com.f().j() and may be regenerated from com.f().S() below.
		/// Parameters are bound only when pl.D() is above zero; otherwise the text runs unprepared
		/// through Vee, and both paths return the QJ from lz.
		/// </summary>
		public QJ x(WN c, upO pl, int option)
		{
			this.EnsureOpen(this.connection);
			upG com = c.wz();
			string sql = com.f().j();
			
			// Example: with nativeSql false and an S() object present, the text is rebuilt with
			// format G, which wraps names as "{0}". With nativeSql true, parameters present and
			// S() set, it is rebuilt with D, which leaves names bare. With nativeSql true and no
			// parameters, the original text is kept.
			if(!nativeSql && com.f().S() != null)
			{
				uNl formatter = uNl.v(VVR.b);
				formatter.dp(VVR.G);
				sql = formatter.dl(com.f().S());
			}
			else if(pl != null && pl.get_Count() > 0 && com.f().S() != null)
			{
				uNl formatter = uNl.v(VVR.b);
				formatter.dp(VVR.D);
				sql = formatter.dl(com.f().S());
			}
			
			VeF command = null;
			
			if (pl != null && pl.D() > 0)
			{
				VeN statement = new VeN(this.connection, sql, serverOptions);
				// u is called on the statement before the loop, which reads the field description
				// i(i) at each index to convert and bind parameter i.
				statement.u();
				for(int i = 0; i < pl.D(); i++)
				{
					VRB r = VRl.W(pl.Q(i), statement.i(i));
					statement.Q(i, r.g, r.w);
				}
				command = statement;
			}
			else
			{
				command = new Vee(sql, this.connection, serverOptions);			
			}
			
			QJ result = command.lz();
			return result;
		}
		
		/// <summary>
		/// Opens a separate connection only to prove that login succeeds, and closes it in finally
		/// even when y or VF throws; the connection field is not touched.
		/// </summary>
		public void kp()
		{
			VRH props = VRH.m(this.settings);
			VeV con = new VeV(props.M, props.d, props);
			try
			{
				con.y();
				Vec login = new Vec(con, props);
				login.VF();
			}
			finally
			{
				con.S();
			}
		}
		
		public void ke()
		{
			VRH props = VRH.m(this.settings);
			connection = new VeV(props.M, props.d, props);
			// The value from settings.Oq() is applied through u before y opens the connection.
			connection.u(settings.Oq());
			connection.y();
			Vec login = new Vec(connection, props);
			login.VF();
			// From here on, every call uses the connection object returned by the login rather
			// than the one created above. If y or VF throws, the field keeps the VeV created here.
			connection = login.Vk();
		}
		
		/// <summary>
		/// Closes without clearing the field, so later EnsureOpen checks depend on lN reporting the
		/// closed state.
		/// </summary>
		public void kq()
		{
			if (this.connection != null)
			{
				this.connection.S();
			}
		}
		
		public void kJ()
		{
		}
		
		public OF kw()
		{
			OF c = null;
			return c;
		}
		
		public void ks(WN c)
		{
		}
		
		public void kN(uQV ab)
		{
			this.EnsureOpen(this.connection);
			if(batch == null)
			{
				batch = new VRs(connection, serverOptions);
			}
			
			batch.kN(ab);
		}
		
		public void kr(uQV ab, upO pl)
		{
			this.EnsureOpen(this.connection);
			if(batch == null)
			{
				batch = new VRs(connection, serverOptions);
			}
			
			batch.kr(ab, pl);
		}
		
		/// <summary>
		/// Does nothing when no batch exists, and unlike kN and kr it does not check that the
		/// connection is open.
		/// </summary>
		public void kV()
		{
			if(batch != null)
			{
				batch.kV();
			}
		}

		/// <summary>
		/// Checks the connection even though, without a batch, it only returns an empty array.
		/// </summary>
		public int[] kx()
		{
			this.EnsureOpen(this.connection);
			int[] counts;
			if(batch != null)
			{
				counts = batch.kx();
			}
			else
			{
				counts = new int[0];
			}
			return counts;
		}
		
		public int kz(int q)
		{
			int qa;
			if(batch != null)
			{
				qa = batch.kz(q);
			}
			else
			{
				qa = 0;
			}
			return qa;
		}
		
		public Exception CF(int q)
		{
			Exception x;
			if(batch != null)
			{
				x = batch.CF(q);
			}
			else
			{
				x = null;
			}
			return x;
		}
		
		public int kH()
		{
			int x;
			if(batch != null)
			{
				x = batch.kH();
			}
			else
			{
				x = 0;
			}
			return x;
		}
		
		public QJ rg(string sql)
		{
			QJ d = null;
			return d;
		}
		
		public QJ rp(string sql)
		{
			QJ e = null;
			return e;
		}
		
		/// <summary>
		/// A kind of 1 selects metadata.m; any other value, including 0 or negatives, selects
		/// metadata.h.
		/// </summary>
		public uJH[] g(string catalog, string schema, string table, int kind)
		{
			this.EnsureOpen(this.connection);
			Veu metadata = new Veu(this.connection, serverOptions);
			uJH[] result;
			if(kind == 1)
			{
				result =  metadata.m(catalog, schema, table);
			}
			else
			{
				result =  metadata.h(catalog, schema, table);
			}
			
			
			return result;
		}
		
		/// <summary>
		/// The type code starts from the parameter's own type through Veu.o, and the target field's
		/// type decides how the value is reshaped. YW fields turn bool into short 1 or 0. j, YT and
		/// YY fields take the field's own type code and pass strings through eN.R. All other fields
		/// replace RQe values with VFl.j(parameter).
		/// </summary>
		internal static VRB W(upN parameter, VFG field)
		{
			int sqlType = Veu.o(parameter.m());
			object value = parameter.E();

			if(Veu.YW(field.o))
			{
				if (value is bool)
				{
					// Example: true bound to a YW field becomes (short)1, while sqlType stays the
					// one derived from the parameter.
					value = (Boolean)value ? (short)1 : (short)0;
				}
			}
			else if(Veu.j(field.o) ||Veu.YT(field.o) ||Veu.YY(field.o))
			{
				sqlType = field.o;

				if (value is string)
				{
					value = eN.R((string) value);
				}
			}
			else
			{
				if (value is RQe)
				{
					value = VFl.j(parameter);
				}
			}

			VRB vT = new VRB();
			vT.w = sqlType;
			vT.g = value;
			
			return vT;
		}
    }
    
    /// <summary>
    /// Dialect formatter with a single shared instance b. G quotes identifiers in double quotes and
    /// D leaves them bare; rM reports G, so generated DDL uses quoted names.
    /// </summary>
    internal class VVR : kV
    {
    	public static VVR b = new VVR();
    	
    	public static uNk G = new uNk("\"{0}\"", "?", true, false, true, false, false, false);
    	
    	public static uNk D = new uNk("{0}", "?", true, false, true, false, false, false);
    	
    	public override uNk rM()
    	{
    		uNk u = G;
    		return u;
    	}
    	
    	/// <summary>
    	/// Handles only table and column renames on a uNs; every other statement or alteration
    	/// falls through to base.Od. Example output: RENAME TABLE &lt;old&gt; TO &lt;new&gt;, or
    	/// RENAME COLUMN &lt;table&gt;.&lt;old&gt; TO &lt;new&gt;, with each name quoted through G.
    	/// </summary>
    	public override string Od(uNm e)
    	{
    		if(e is uNs)
    		{
    			uNs statement = (uNs) e;
    			uec alteration = statement.o();
    			if(uNW.RenameTable == alteration.o())
    			{
    				RJH builder = new RJH();
    				builder.TV("RENAME TABLE ").TV(VVR.QuoteTable(statement.px())).TV(" TO ")
    				.TV(VVR.QuoteTable(((uNG) alteration).D()));
    				return builder.ToString();
    			}
    			if(uNW.RenameColumn == alteration.o())
    			{
    				RJH builder = new RJH();
    				uNc rename = (uNc) alteration;
    				uQp table = statement.px();
    				uOe from = rename.R();
    				uOe to = rename.f();
    				builder.TV("RENAME COLUMN ").TV(VVR.QuoteTable(table)).TV(".")
    				.TV(VVR.QuoteColumn(from.eg())).TV(" TO ").TV(VVR.QuoteColumn(to.eg()));
    				return builder.ToString();
    			}
    		}
    		string k = base.Od(e);
    		return k;
    	}
    	
    	/// <summary>
    	/// Only the first column of the alteration is written. An empty column list, or a kind
    	/// other than add, alter or drop, leaves the builder empty, so the length check at the end
    	/// sends those cases to base.Os.
    	/// </summary>
    	public override string Os(ueX e)
    	{
    		if(e is uec)
    		{
    			uec alteration = (uec) e;
    			uOI<uON> columns = alteration.R();
    			if(columns.D() > 0)
    			{
    				RJH builder = new RJH();
    				uNW kind = alteration.o();
    				if(uNW.AddColumn == kind) 
    				{
    					builder.TV(" ADD (");
    					builder.TV(this.Oz(columns.Q(0)));
    					builder.TV(")");
    				}
    				else if(uNW.AlterColumn == kind) {	
    					builder.TV(" ALTER (");
    					builder.TV(this.Oz(columns.Q(0)));
    					builder.TV(")");
    				}
    				else if(uNW.DropColumn == kind) {	
    					builder.TV(" DROP (");
    					// A drop needs only the quoted column name, not the full definition that
    					// Oz builds.
    					builder.TV(QuoteColumn(columns.Q(0).C));
    					builder.TV(")");
    				}
    				
    				if(builder.b() > 0) 
    				{ 
    					return builder.ToString();
    				}
    			}
    		}
    		string k = base.Os(e);
    		return k;
    	}
    	
    	/// <summary>
    	/// Builds name, type, optional DEFAULT and optional NOT NULL, separated by spaces. The type
    	/// is looked up first by e.l as a type name, then as a generic name, and finally falls back
    	/// to the row with type code 9, which is VARCHAR in the table.
    	/// </summary>
    	public override string Oz(uON e)
    	{
    		string name = uks.v(e.C, G);
    		name = G.K(name);
    		string typeName = "";
    		int length = Nm.j(e.h, 0);
    		VVF type = VVV.i(e.l, (System.Int32?)null, null, (System.Int32?)null);
    		if(type == null) {
    			type = VVV.i(null, (System.Int32?)null, e.l, (System.Int32?)null);
    			if(type == null) {
    				type = VVV.i(null, new System.Int32?(9), null, (System.Int32?)null);
    			}
    		}
    		// Generic code 3 (the BOOLEAN row) becomes type code 1, TINYINT. Generic 16 (the
    		// VARCHAR group) above length 5000 becomes code 25, CLOB, and generic 1 (the BINARY
    		// group) above 5000 becomes code 27, BLOB. Example: NVARCHAR with e.h of 6000 becomes
    		// CLOB, whose length flag is 0, so it is written as plain CLOB.
    		if(3 == type.dew)
    		{
    			type = VVV.i(null, new System.Int32?(1), null, (System.Int32?)null);
    		}
    		else if(16 == type.dew) 
    		{
    			if(length > 5000) 
    			{
    				type = VVV.i(null, new System.Int32?(25), null, (System.Int32?)null);
    			}
    		}
    		else if(1 == type.dew) 
    		{
    			if(length > 5000) 
    			{
    				type = VVV.i(null, new System.Int32?(27), null, (System.Int32?)null);
    			}
    		}
    		// The length is written only when the type takes one and the parsed length is above 0,
    		// and the scale only when the type also takes a scale and e.d is not empty. Example:
    		// DECIMAL with e.h 10 and e.d 2 gives DECIMAL(10, 2). The raw string e.h is written,
    		// not the parsed number.
    		if(type.dex && length > 0) 
    		{
    			if(type.dey && !Nm.CR(e.d)) 
    			{
    				typeName = VVR.FormatType(type.T, e.h, e.d);
    			}
    			else 
    			{
    				typeName = VVR.FormatType(type.T, e.h, null);
    			}
    		}
    		else 
    		{
    			typeName = VVR.FormatType(type.T, null, null);
    		}
    		string defaultClause = "";
    		if(!Nm.CR(e.G)) 
    		{
    			defaultClause = ("DEFAULT " + e.G);
    		}
    		string nullClause = "";
    		// A column with u set, which rF also reads as the primary-key flag, or with Q set,
    		// gets no NOT NULL clause here.
    		if(!(e.u || e.Q))
    		{
    			nullClause = "NOT NULL";
    		}
    		RJH builder = new RJH();
    		builder.TV(name);
    		if(!Nm.CR(typeName)) 
    		{
    			builder.TV(" ").TV(typeName);
    		}
    		if(!Nm.CR(defaultClause)) 
    		{
    			builder.TV(" ").TV(defaultClause);
    		}
    		if(!Nm.CR(nullClause)) 
    		{
    			builder.TV(" ").TV(nullClause);
    		}
    		string result = builder.ToString();
    		return result;
    	}
    	
    	/// <summary>
    	/// Gathers every u column into PRIMARY KEY(...) and every v column into UNIQUE(...), joined
    	/// by a comma when both exist, and returns null when neither exists. Example: a(u), b(v),
    	/// c(u) gives PRIMARY KEY(a, c), UNIQUE(b) with each name quoted through G.
    	/// </summary>
    	public override string rF(uOI<uON> e)
    	{
    		RJH primaryKeys = new RJH();
    		RJH uniqueKeys = new RJH();
    		using (uOR < uON > columns = e.R()) 
    		{
    			while(columns.MoveNext()) 
    			{
    				uON column = columns.get_Current();
    				if(column.u || column.v)
    				{
    					string name = uks.v(column.C, G);
    					name = G.K(name);
    					if(column.u) 
    					{
    						if(primaryKeys.b() > 0) 
    						{
    							primaryKeys.TV(", ");
    						}
    						primaryKeys.TV(name);
    					}
    					if(column.v) 
    					{
    						if(uniqueKeys.b() > 0) 
    						{
    							uniqueKeys.TV(", ");
    						}
    						uniqueKeys.TV(name);
    					}
    				}
    			}
    		}
    		RJH builder = new RJH();
    		if(primaryKeys.b() > 0) 
    		{
    			builder.TV("PRIMARY KEY(").TV(primaryKeys.ToString()).TV(")");
    		}
    		if(uniqueKeys.b() > 0) 
    		{
    			if(primaryKeys.b() > 0) 
    			{
    				builder.TV(", ");
    			}
    			builder.TV("UNIQUE(").TV(uniqueKeys.ToString()).TV(")");
    		}
    		string result = (builder.b() > 0) ? builder.ToString() : null;
    		return result;
    	}
    	
    	/// <summary>
    	/// Uses a fresh uNl set to the quoting format G, so table names match how Oz and rF quote
    	/// columns.
    	/// </summary>
    	private static string QuoteTable(uQp e)
    	{
    		uNl formatter = uNl.u();
    		formatter.dp(VVR.G);
    		string quoted = formatter.dy(e);
    		return quoted;
    	}
    	
    	/// <summary>
    	/// Applies the same two steps, uks.v and then G.K, that Oz and rF use on column names.
    	/// </summary>
    	private static string QuoteColumn(string e)
    	{
    		e = uks.v(e, G);
    		string quoted = VVR.G.K(e);
    		return quoted;
    	}
    	
    	/// <summary>
    	/// The scale is appended only when a length is present, giving name, name(length) or
    	/// name(length, scale).
    	/// </summary>
    	private static string FormatType(string name, string length, string scale)
    	{
    		RJH builder = new RJH();
    		builder.TV(name);
    		if(!Nm.CR(length))
    		{
    			builder.TV("(").TV(length);
    			if(!Nm.CR(scale))
    			{
    				builder.TV(", ").TV(scale);
    			}
    			builder.TV(")");
    		}
    		string result = builder.ToString();
    		return result;
    	}
    }
    
	/// <summary>
	/// The type table is one flat array of six values per row; the constants are offsets inside a
	/// row, and RowSize is the stride.
	/// </summary>
	internal sealed class VVV
	{
		private static readonly int TypeName = 0;
		
		private static readonly int TypeCode = 1;
		
		private static readonly int GenericName = 2;
		
		private static readonly int GenericCode = 3;
		
		private static readonly int HasLength = 4;
		
		private static readonly int HasScale = 5;

		private static readonly int RowSize = 6;
		
		/// <summary>
		/// Type codes repeat: 2 is SMALLINT and SMALLDECIMAL, 6 is REAL and FLOAT, and 26 is NCLOB
		/// and BINTEXT. A lookup by code alone therefore returns the earlier row.
		/// </summary>
		private static readonly object[] Types = new object[]{"VARCHAR", 9, "VARCHAR", 16, 1, 0,
		"NVARCHAR", 11, "VARCHAR", 16, 1, 0, "ALPHANUM", 55, "VARCHAR", 16, 1, 0,
			"BOOLEAN", 28, "BIT", 3, 0, 0,
			"TINYINT", 1, "SMALLINT", 2, 0, 0,
			"SMALLINT", 2, "SMALLINT", 10, 0, 0, 			
			"INTEGER", 3, "INTEGER", 11, 0, 0,
			"BIGINT", 4, "BIGINT", 12, 0, 0,
			"REAL", 6, "FLOAT", 15, 0, 0,
			"FLOAT", 6, "FLOAT", 15, 1, 0,
			"DOUBLE", 7, "DOUBLE", 8, 0, 0,
			"SMALLDECIMAL", 2, "DECIMAL", 7, 0, 0,
			"DECIMAL", 5, "DECIMAL", 7, 1, 1,
			"VARBINARY", 13, "BINARY", 1, 1, 0,
			"BLOB", 27, "BINARY", 1, 0, 0,
			"CLOB", 25, "BINARY", 1, 0, 0,
			"NCLOB", 26, "BINARY", 1, 0, 0,
			"TEXT", 51, "BINARY", 1, 0, 0,
			"SHORTTEXT", 52, "BINARY", 1, 1, 0,
			"BINTEXT", 26, "BINARY", 1, 0, 0,
			"TIME", 15, "TIME", 17, 0, 0,
			"DATE", 14, "DATE", 5, 0, 0,
			"SECONDDATE", 62, "DATE", 6, 0, 0,
			"TIMESTAMP", 16, "TIMESTAMP", 6, 0, 0};
		
		/// <summary>
		/// Each null or valueless argument acts as a wildcard, and the first row matching every
		/// given argument is returned, or null when none matches. Example: i(null, 6, null, null)
		/// returns REAL, never FLOAT, and all wildcards return the VARCHAR row.
		/// </summary>
		public static VVF i(string name, int? code, string genericName, int? genericCode)
		{
			for (int row = 0; row < Types.Length; row += RowSize)
			{
				if(name != null && false == Nm.Du((string) Types[row + TypeName], name))
				{
					continue;
				}

				if(code.HasValue && code.Value != (int) Types[row + TypeCode])
				{
					continue;
				}

				if(genericName != null && false == Nm.Du((string) Types[row + GenericName], genericName))
				{
					continue;
				}

				if(genericCode.HasValue && genericCode.Value != (int) Types[row + GenericCode])
				{
					continue;
				}

				VVF c = new VVF((string)Types[row + TypeName], (int)Types[row + TypeCode], 
				(string)Types[row + GenericName], (int)Types[row + GenericCode], (int)Types[row + HasLength] == 1, (int)Types[row + HasScale] == 1);
				
				return c;
			}

			return null;
		}
	}
	
	/// <summary>
	/// One table row: T is the name, dev the type code, Y the generic name, dew the generic code,
	/// dex whether it takes a length and dey whether it takes a scale.
	/// </summary>
	internal sealed class VVF
	{
		public string T;
		
		public string Y;
		
		public int dev;
		
		public int dew;
		
		public bool dex;
		
		public bool dey;

		public VVF(string name, int code, string genericName, int genericCode, bool hasLength, bool hasScale)
		{
			this.T = name;
			this.dev = code;
			this.Y = genericName;
			this.dew = genericCode;
			this.dex = hasLength;
			this.dey = hasScale;
		}
	}
	
	/// <summary>
	/// Message catalog keyed by message text. F swaps the text only when source equals NR.k and the
	/// lookup is non-empty, and otherwise returns the text unchanged. A and R format through NR
	/// with the shared instance T.
	/// </summary>
	internal class VVe : I
	{
		private RuO<string, string> messages = null;
		
		public static VVe T = new VVe();
		
		protected internal VVe()
		{
			messages = new RuO<string, string>();
			messages.h("Unable to connect with {0}:{1}.", 
			"Unable to connect with {0}:{1}.");
			messages.h("Unable to create the session.", 
			"Unable to create the session.");
			messages.h("The token type {0} is not supported.", 
			"The token type {0} is not supported.");
			messages.h("The token '{0}' unexpected.", 
			"The token '{0}' unexpected.");
			messages.h("Failed to parse token {0}, {1}.", 
			"Failed to parse token {0}, {1}.");
			messages.h("Failed to login '{0}', {1}", 
			"Failed to login '{0}', {1}");
			messages.h("The data type '{0}' is not supportted.",
			"The data type '{0}' is not supportted.");
			messages.h("The SQL Error Number is {0}, State is {1}, Severity is {2}, Error is '{3}', Server name is {4}, Line number is {5}.", 
			"The SQL Error Number is {0}, State is {1}, Severity is {2}, Error is '{3}', Server name is {4}, Line number is {5}.");
			messages.h("Failed to write the column '{0}', type is {1}, data is '{2}'. Message: {3}",
			"Failed to write the column '{0}', type is {1}, data is '{2}'. Message: {3}");
			messages.h("Failed to parse the reply packet, {0}", 
			"Failed to parse the reply packet, {0}");
			messages.h("The wrong server challenger has been received.", 
			"The wrong server challenger has been received.");
		}
		
		public string F(string source, string text)
		{
			string input = text;
			
			// A null source throws a NullReferenceException here, because Equals is called on it.
			if (source.Equals(NR.k))
			{
				string outs = messages.i(text);
				if(Nm.CR(outs) == false)
				{
					input = outs;
				}
			}
			
			return input;
		}
		
		public static string A(string key, params object[] args)
		{
			string outs = NR.Y(T, key, args);
			return outs;
		}
		
		public static eF R(string state, string key, params object[] args)
		{
			eF outs = NR.T(T, state, key, args);
			return outs;
		}
		
	}
	
	internal abstract class VVN
	{
		protected VVN()
		{
		}
	}
	
	/// <summary>
	/// Two integer slots with crossed accessors: L writes slot 0, which f() reads, and f(int)
	/// writes slot 1, which v() reads.
	/// </summary>
	internal class VVO : VVN
	{
		private readonly int[] values = new int[2];

		public VVO()
		{
		}

		public void f(int i)
		{
			values[1] = i;
		}
		
		public void L(int i)
		{
			values[0] = i;
		}
		
		public int f()
		{
			int f = values[0];
			return f;
		}
		
		public int v()
		{
			int v = values[1];
			return v;
		}
	}

	/// <summary>
	/// Keeps the given array without copying it, so changes the caller makes later show through; h
	/// with an index outside the array throws.
	/// </summary>
	internal class VVD : VVN
	{
		private readonly VVO[] items;
		
		public VVD(VVO[] t)
		{
			items = t;
		}
		public int i()
		{
			int c = items.Length;
			return c;
		}

		public VVO h(int index)
		{
			VVO item = items[index];
			return item;
		}
	}
	
	/// <summary>
	/// In-memory row cursor whose index starts at -1, so da must be called before dY reads the
	/// current row; ds empties the rows and rewinds.
	/// </summary>
	internal class VRt : VRY
	{
		private readonly uFR<object[]> rows = new uFR<object[]>();
		
		private int index = -1;
		
		public void II(object[] r)
		{
			this.rows.Add(r);
		}
		
		public bool da()
		{
			// Example: with two rows, successive calls move the index from -1 to 0 to 1, and a
			// third call returns false and leaves it at 1.
			bool m = (this.index + 1) < this.rows.pM();
            
            if (m)
			{
				this.index++;
			}
			return m;
		}
		
		public object[] dY()
		{
			object[] r = this.rows.Ba(this.index);
			return r;
		}
		
		public void ds()
		{
			this.rows.Clear();
			this.index = -1;
		}
	}
	
	internal sealed class VRa : VRt
	{
		private VeV connection;
		
		private VFY reader;
		
		private VFc[] columns;

		/// <summary>
		/// The reader is given this object through v before Initialize runs y on it. The first
		/// entry of dfu then supplies the column descriptions from part 5, and any part 39 passes
		/// its bytes to the connection, as FetchNext in VVu also does.
		/// </summary>
		public VRa(VFY reader, VeV con)
		{
			this.reader = reader;
			this.reader.v(this);
			this.connection = con;
			this.Initialize();
		}

		private void Initialize()
		{
			reader.y();
			VVB part = reader.dfu.Ba(0).S(5);
			if(part != null)
			{
				VFX meta = (VFX) part;
				columns = meta.lz();
			}
			
			part = reader.dfu.Ba(0).S(39);
			if(part != null)
			{
				this.connection.b((byte[]) part.u(1));
			}
		}
		
		public bool m()
		{
			bool l = this.reader.W().j();
			return l;
		}
	}
	
	/// <summary>
	/// Walks rows that are already held, with no server round trip. After lF clears the row source,
	/// dz and Il throw a NullReferenceException.
	/// </summary>
	internal class VVI : VRZ
	{
		private VVl row;
		
		public VVI()
		{
		}
		public void Id(VVl c)
		{
			this.row = c;
		}
		
		public VVl dN()
		{
			VVl c = this.row;
			return c;
		}
		
		public bool dz()
		{
			bool m = this.row.Q();
			return m;
		}
		
		public object Il(int n)
		{
			object value = this.row.u(n);
			return value;
		}
		
		public void lF()
		{
			this.row = null;
		}
	}
	
	/// <summary>
	/// Reads a server-side cursor in chunks: rows holds the current chunk, cursorId names the
	/// cursor in each request, and lastPart is the final part of the latest fetch reply. The reply
	/// buffer is allocated once and reused by both fetch and close requests.
	/// </summary>
	internal class VVu : VRZ
	{
		private readonly VeV connection;
		
		private readonly byte[] cursorId;
		
		private readonly VFc[] columns;
		
		private VVl rows;
		
		private Vep replyBuffer;
		
		private VVB lastPart = null;
		
		private bool closed = false;

		public VVu(VeV m, byte[] w, VFc[] c)
		{
			this.connection = m;
			this.cursorId = w;
			this.columns = c;
		}

		public void Id(VVl r)
		{
			this.rows = r;
		}
		
		public VVl dN()
		{
			VVl r = this.rows;
			return r;
		}
		
		public bool dz()
		{
			bool b = this.rows.Q();
			
			// When the chunk is exhausted and no lastPart reports j(), one more chunk is fetched
			// and checked. When it is exhausted and lastPart does report j(), the cursor is closed
			// and false is returned.
			if(!b && !(lastPart != null && lastPart.j()))
			{
				FetchNext();
				b = this.rows.Q();
			}
			else if(!b)
			{
				this.lF();
			}
			
			return b;
		}
		
		public object Il(int i)
		{
			object value = this.rows.u(i);
			return value;
		}
		
		public void lF()
		{
			// The closed flag makes repeat calls do nothing, so the close request goes out at most
			// once.
			if(closed)
			{
				return;
			}
			
			this.rows = null;
			// The close request is sent only while the connection is open and the last part does
			// not report the cursor as already closed. Before any fetch has set lastPart, the
			// close request is always sent.
			if(this.connection.lN() && (lastPart == null || !lastPart.P()))
			{
				CloseResultSet();
			}
			closed = true;
		}
		
		/// <summary>
		/// Sends a request of kind 69 carrying the cursor id, gives the request back to the
		/// connection through K once the reply arrives, and reads the reply through y and then L.
		/// </summary>
		private void CloseResultSet()
		{
			VVH request = this.connection.m();
			VFZ writer = VFZ.m(this.connection, request);
			VeI segment = writer.G(69);
			segment.K(this.cursorId);
			segment.m();
			writer.K();
			VVW channel = this.connection.o();
			
			if(replyBuffer == null)
			{
				replyBuffer = new Vep(this.connection.D().y, 130000, 130000);
			}
			
			VVX reply = channel.D(request.lH(), 0, request.lx(), replyBuffer);
			
			this.connection.K(request);
			
			VFY reader = new VFY((VVc) reply);
			reader.y();
			reader.L();
		}
		
		/// <summary>
		/// Requests the next chunk with kind 71, the cursor id and the fetch size from D().dei.
		/// Every part of the reply is read so that any part 39 reaches connection.b, and the rows
		/// are then loaded from the reply.
		/// </summary>
		private void FetchNext()
		{
			VVH request = this.connection.m();
			VFZ writer = VFZ.m(this.connection, request);
			VeI segment = writer.G(71);
			segment.K(this.cursorId);
			segment.P(this.connection.D().dei);
			segment.m();
			writer.K();
			VVW channel = this.connection.o();
			
			if(replyBuffer == null)
			{
				replyBuffer = new Vep(this.connection.D().y, 130000, 130000);
			}
			
			VVX reply = channel.D(request.lH(), 0, request.lx(), replyBuffer);
			
			this.connection.K(request);
			
			VFY reader = new VFY((VVc) reply);
			
			// The column descriptions must be given to the reader before its parts are read.
			reader.S(columns);

			VVB part = null;
			while(reader.o())
			{
				part = reader.W();
				if(part.i() == 39)
				{
					VFO info = (VFO) part;
					this.connection.b((byte[]) info.u(1));
				}
			}
			this.rows.Q((VVJ) reply);
			// A reply with no parts leaves the previous lastPart in place.
			if(part != null)
			{
				lastPart = part;
			}
		}
	}
	
	/// <summary>
	/// Byte buffer shared between a writer calling OT and a reader calling b, with both sides
	/// locking the same sync object.
	/// </summary>
	internal sealed class VVk : VVQ
	{
		private object sync = new object();
		
		private VeH buffer = new VeH();

		public bool OT(byte[] data, int offset, int count)
		{
			bool lockTaken = false;
			bool written;
            
            object lock__0 = sync;
            try
			{
				// Enter with ref lockTaken lets the finally block release the monitor only when it
				// was actually acquired.
				System.Threading.Monitor.Enter(lock__0, ref lockTaken);
	            buffer.Od(data, offset, count);
	            Nm.Bt(sync);
	            written = true;
			}
			finally
			{
				if(lockTaken)
				{
	                System.Threading.Monitor.Exit(lock__0);
				}
			}

			return written;
		}
		
		/// <summary>
		/// When at least size bytes are buffered, lH returns at once. Otherwise the reader waits
		/// once through Nm.ft for up to timeout, then returns lH whatever has arrived by then.
		/// </summary>
		public byte[] b(int size, int timeout)
		{
			object lock__0 = sync;
			bool lockTaken = false;
			byte[] data;

			try
			{
				System.Threading.Monitor.Enter(lock__0, ref lockTaken);
	            if (buffer.lx() >= size)
	            {
	                data = buffer.lH();
	            }
	            else
	            {
		            Nm.ft(sync, timeout);
		            data = buffer.lH();
	            }
			}
			finally
			{
				if(lockTaken)
				{
	                System.Threading.Monitor.Exit(lock__0);
				}
			}

			return data;
		}	
	}
}
