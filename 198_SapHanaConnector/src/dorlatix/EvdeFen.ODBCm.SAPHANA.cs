/*
 * Supports SAP HANA access in three parts: function descriptors that recognize HANA function calls
 * in parsed expressions, a data provider that connects, logs in, answers metadata requests and
 * runs queries and batch updates, and the receiving side of the wire protocol. Incoming reply
 * bytes go to HanaReplyDispatcher. It reads each 32-byte HanaReplyHeader and forwards the header
 * plus payload to the HanaReplyStream registered for that packet number, where a reader waits for
 * the bytes it needs. A stream must be created through CreateStream before its reply arrives.
 * HanaDataProvider.PK must run before any call that checks the connection with EnsureOpen.
 * HanaMessages supplies the message texts used in the errors raised along the way.
 */
namespace dorlatix
{
	using System;
	using System.IO;
	using System.Xml.Serialization;
	using System.Windows.Forms;
	using System.Drawing;
	using System.Xml.Schema;
	/// <summary>
	/// Holds a name, alias, source, kind and value list for one mapped function. The constructor
	/// defaults kind to Fec.FUN and leaves values null, and only name, kind, alias and source have
	/// setters.
	/// </summary>
	internal class HanaFunctionMapping
	{
		private string name;
		private string alias;
		private Fvv source;
		private Fec kind;
		private FlS<string> values;
		
		public HanaFunctionMapping()
		{
			kind = Fec.FUN;
			values = null;
		}
		
		public string GetName()
		{
			string rhs;
			rhs = name;
			return rhs;
		}
		public void SetName(string value)
		{
			name = value;
		}
		public void SetKind(Fec value)
		{
			kind = value;
		}
		public void SetAlias(string value)
		{
			alias = value;
		}
		public Fvv GetSource()
		{
			Fvv rhs;
			rhs = this.source;
			return rhs;
		}
		public void SetSource(Fvv value)
		{
			this.source = value;
		}
	}
	
	internal class HanaFunctionGroup
	{
		public HanaFunctionGroup()
		{
		}
	}
	
	/// <summary>
	/// Recognizes a call to one fixed function name. dJ accepts an expression only when it is an
	/// FqO whose D() matches FunctionName under Yq.os, and di hands its argument back unchanged.
	/// The four subclasses below each assign FunctionName in their constructor.
	/// </summary>
	internal abstract class HanaNamedFunction : FHS
	{
		protected internal string FunctionName;
		
		public Fqx di(Fqm argsNames)
		{
			Fqx type;
			type = argsNames;
			
			return type;
		}
		public bool dJ(Fqm exp)
		{
			bool rhs;
			if ((exp is FqO))
			{
				rhs = Yq.os(exp.D(), FunctionName);
			}
			else
			{
				rhs = false;
			}
			
			return rhs;
		}
		protected HanaNamedFunction()
		{
		}
	}
	internal sealed class StdevFunction : HanaNamedFunction
	{
		private string name;
		
		public StdevFunction()
		{
			this.name = "STDEV";
			FunctionName = this.name;
		}
	}
	internal sealed class StdevpFunction : HanaNamedFunction
	{
		private string name;
		
		public StdevpFunction()
		{
			this.name = "STDEVP";
			FunctionName = name;
		}
	}
	internal sealed class VarpFunction : HanaNamedFunction
	{
		private string name;
		
		public VarpFunction()
		{
			this.name = "VARP";
			FunctionName = this.name;
		}
	}
	internal sealed class LenFunction : HanaNamedFunction
	{
		private string name;
		
		public LenFunction()
		{
			this.name = "LEN";
			FunctionName = name;
		}
	}
	/// <summary>
	/// Same contract as HanaNamedFunction, but the name match is delegated to FcZ.M with
	/// FunctionName and the expression.
	/// </summary>
	internal abstract class HanaDateFunction : FcZ, FHS
	{
		protected internal string FunctionName;
		
		public Fqx di(Fqm argsNames)
		{
			Fqx type;
			type = argsNames;
			
			return type;
		}
		public bool dJ(Fqm exp)
		{
			bool rhs;
			rhs = FcZ.M(FunctionName, exp);
			
			return rhs;
		}
		protected HanaDateFunction()
		{
		}
	}
	internal sealed class DateAddFunction : HanaDateFunction
	{
		public DateAddFunction() : 
				base()
		{
		}
		private static readonly string AddSeconds = "ADD_SECONDS";
		private static readonly string AddDays = "ADD_DAYS";
		private static readonly string AddMonths = "ADD_MONTHS";
		private static readonly string AddYears = "ADD_YEARS";
	}
	internal sealed class DateDiffFunction : HanaDateFunction
	{
		public DateDiffFunction() : 
				base()
		{
		}
		private static readonly string DaysBetween = "DAYS_BETWEEN";
		private static readonly string MonthsBetween = "MONTHS_BETWEEN";
		private static readonly string Nano100Between = "NANO100_BETWEEN";
		private static readonly string SecondsBetween = "SECONDS_BETWEEN";
		private static readonly string YearsBetween = "YEARS_BETWEEN";
	}
	internal sealed class WeekdayFunction : HanaDateFunction
	{
		public WeekdayFunction() : 
				base()
		{
			// Weekday is a static readonly field, so it is already initialized when this
			// constructor runs even though it is declared below.
			FunctionName = Weekday;
		}
		private static readonly string Weekday = "WEEKDAY";
	}
	internal sealed class HanaFunctionSet : FHF
	{
		public HanaFunctionSet() : 
				base()
		{
		}
	}
	
	/// <summary>
	/// Produces a copy of an aggregate query node whose column spec and having spec are new Fvv
	/// objects, then rewrites the copy's expressions against those new objects.
	/// </summary>
	internal class HanaAggregateCloner
	{
		public static Frc Clone(Frc agg)
		{
			Frc aggre;
			aggre = (Frc)agg.OG();
			Fvv origionalFct;
			origionalFct = agg.Om();
			Fvv colspecResult;
			// The new column spec copies the plain values of the original and clones V, R and g
			// when they are present. The fourth constructor argument is always null.
			colspecResult = new Fvv(origionalFct.Y(), origionalFct.M(), origionalFct.N(), null, origionalFct.V() != null ? (Frn)origionalFct.V().OG() : null, origionalFct.R() != null ? (Fvv)origionalFct.R().OG() : null, origionalFct.g() != null ? (FvY)origionalFct.g().OG() : null, origionalFct.u(), origionalFct.W());
			aggre.dP(colspecResult);
			Fvv origionalHaving;
			origionalHaving = agg.S();
			Fvv havingResult;
			havingResult = new Fvv(origionalHaving.Y(), origionalHaving.M(), origionalHaving.N(), null, origionalHaving.V() != null ? (Frn)origionalHaving.V().OG() : null, origionalHaving.R() != null ? (Fvv)origionalHaving.R().OG() : null, origionalHaving.g() != null ? (FvY)origionalHaving.g().OG() : null, origionalHaving.u(), origionalHaving.W());
			aggre.c(havingResult);
			// The two arrays are parallel: index 0 pairs the original column spec with its copy,
			// and index 1 pairs the original having spec with its copy. Fcr.l receives both
			// through mlx for every expression rewritten below.
			Fvv[] stats = new Fvv[]{origionalFct, origionalHaving};
			Fvv[] stat_results = new Fvv[]{colspecResult, havingResult};
			FkT<Frq> operations;
			operations = aggre.e();
			// Only projecting and applying operations carry expression lists that get rewritten.
			// Other operation kinds are left as OG copied them.
			if (operations != null && operations.f() > 0)
			{
				FqS<Frq> enumerator;
				enumerator = operations.q();
				try
				{
					while (enumerator.MoveNext())
					{
						Frq c;
						c = enumerator.Current;
						FkT<Fqm> arrToChange;
						arrToChange = null;
						
						if (c.S() == FrB.Projecting)
						{
							arrToChange = ((FrH)c).p();
						}
						else if (c.S() == FrB.Applying)
						{
							arrToChange = ((Frv)c).D();
						}
						
						if (arrToChange != null)
						{
							for (int i = 0; i < arrToChange.f(); i++)
							{
								Fqx newObj;
								// Each expression is rebuilt and written back into the same slot,
								// so the list keeps its length and order.
								newObj = Fcr.l(arrToChange.f(i), null, new mlx(stats, stat_results));
								arrToChange.o(i, (Fqm)newObj);
							}
						}
					}
				}
				finally
				{
					if (enumerator != null)
					{
						((System.IDisposable)enumerator).Dispose();
					}
				}
			}
			FqG tmpHavingClause;
			tmpHavingClause = aggre.o();
			Fqx havingClause;
			// The having clause is rebuilt last, with the same pair of arrays, and stored back on
			// the copy.
			havingClause = Fcr.l(tmpHavingClause, null, new mlx(stats, stat_results));
			aggre.N((FqG)havingClause);
			return aggre;
		}
	}
	
	/// <summary>
	/// Backs the generic data-access interfaces with a HANA connection. PK opens the connection and
	/// logs in, and most metadata and query calls first check it through EnsureOpen. Batch updates
	/// go through an mlj that is created on first use and bound to that connection.
	/// </summary>
	internal class HanaDataProvider : GS, Gm, BF
	{
		private kF parent;
		private mkv connection;
		private bool passThrough;
		private wi serverKind;
		private rT nameFormatter;
		private Gm batchUpdater;
		
		/// <summary>
		/// Pass-through mode, server kind and name formatter come from a vT parent. Any other
		/// parent gets pass-through off, wi.bho and an rZ formatter built with a null argument.
		/// </summary>
		public HanaDataProvider(kF parent)
		{
			this.parent = parent;
			if (this.parent is vT)
			{
				passThrough = ((vT)this.parent).DK();
				serverKind = ((vT)this.parent).QF();
				nameFormatter = ((vT)this.parent).Ct();
			}
			else
			{
				passThrough = false;
				serverKind = wi.bho;
				nameFormatter = new rZ(null);
			}
			
		}
		
		/// <summary>
		/// Pt and PB return fixed values, false and 0, and PZ, Pm, Pv, Pr and nw do nothing.
		/// </summary>
		public bool Pt()
		{
			bool rhs;
			rhs = false;
			return rhs;
		}
		public void PZ(bool bSupport)
		{
		}
		public void Pm()
		{
		}
		public void Pv()
		{
		}
		public void Pr()
		{
		}
		public int PB()
		{
			int rhs;
			rhs = 0;
			return rhs;
		}
		public void nw(int scale)
		{
		}
		/// <summary>
		/// Throws unless the connection exists and reports xP() as true, so metadata or query calls
		/// made before PK fail here.
		/// </summary>
		private void EnsureOpen(mkr target)
		{
			if (target == null || !target.xP())
			{
				throw new Exception("The connection is not open.");
			}
		}
		public FwF[] PL()
		{
			EnsureOpen(connection);
			mkq mdtp;
			mdtp = new mkq(connection, serverKind, nameFormatter);
			FwF[] rhs;
			rhs = mdtp.c();
			return rhs;
		}
		public Fux[] Pv(string linkedServerName)
		{
			EnsureOpen(connection);
			mkq mdtp;
			mdtp = new mkq(connection, serverKind, nameFormatter);
			mdtp.q(mln.X(parent));
			Fux[] rhs;
			rhs = mdtp.X(linkedServerName);
			return rhs;
		}
		public FuG[] s(string tableCatalog, string tableSchema, string tableName, string[] tableType)
		{
			EnsureOpen(connection);
			Flj results;
			results = new Flj();
			// A null or empty type list means both tables and views. Each entry is compared with
			// Yq.os, so an entry that is neither adds nothing, and a repeated entry runs its
			// lookup again.
			if (tableType == null || tableType.Length == 0)
			{
				tableType = new string[]{"TABLE", "VIEW"};
			}
			foreach(string item in tableType)
			{
				if (Yq.os(item, "TABLE"))
				{
					results.b(GetTables(tableCatalog, tableSchema, tableName));
				}
				if (Yq.os(item, "VIEW"))
				{
					results.b(GetViews(tableCatalog, tableSchema, tableName));
				}
			}
			return results.D();
		}
		private FuG[] GetTables(string tableCatalog, string tableSchema, string tableName)
		{
			mkq mdtp;
			mdtp = new mkq(connection, serverKind, nameFormatter);
			mln mdtb;
			mdtb = mln.X(parent);
			mdtp.q(mdtb);
			FuG[] rhs;
			// A null catalog falls back to mdtb.p from the settings built by mln.X. GetViews, y
			// and Z use the same fallback.
			rhs = mdtp.N(tableCatalog == null?mdtb.p:tableCatalog, tableSchema);
			
			return rhs;
		}
		private FuG[] GetViews(string tableCatalog, string tableSchema, string tableName)
		{
			mkq mdtp;
			mdtp = new mkq(connection, serverKind, nameFormatter);
			mln mdtb;
			mdtb = mln.X(parent);
			mdtp.q(mdtb);
			FuG[] rhs;
			rhs = mdtp.c(tableCatalog == null?mdtb.p:tableCatalog, tableSchema);
			
			return rhs;
		}
		public Fwx[] y(string tableCatalog, string tableSchema, string tableName)
		{
			EnsureOpen(connection);
			mkq mdtp;
			mdtp = new mkq(connection, serverKind, nameFormatter);
			mln mdtb;
			mdtb = mln.X(parent);
			mdtp.q(mdtb);
			Fwx[] rhs;
			rhs = mdtp.e(tableCatalog == null?mdtb.p:tableCatalog, tableSchema, tableName);
			
			return rhs;
		}
		public Fwr[] Pw(string tableCatalog, string tableSchema, string tableName)
		{
			EnsureOpen(connection);
			mkq mdtp;
			mdtp = new mkq(connection, serverKind, nameFormatter);
			Fwr[] rhs;
			rhs = mdtp.k(tableCatalog, tableSchema, tableName);
			return rhs;
		}
		public Fud[] PP(string tableCatalog, string tableSchema, string tableName)
		{
			// PP and Pn return empty arrays without querying the server.
			Fud[] rhs;
			rhs = new Fud[0];
			return rhs;
		}
		public Fuj[] Pn(string tableCatalog, string tableSchema, string tableName)
		{
			Fuj[] rhs;
			rhs = new Fuj[0];
			return rhs;
		}
		/// <summary>
		/// Wraps the command in a kH tied to the parent; no server call happens here.
		/// </summary>
		public kc Pr(Fun command)
		{
			kc rhs;
			rhs = new kH(parent, command);
			return rhs;
		}
		public FwO Py(kc command)
		{
			FwO rhs;
			rhs = null;
			return rhs;
		}
		/// <summary>
		/// Turns a command into a result. It first resolves NativeQuery, then chooses the SQL text,
		/// then runs it either as a prepared statement with bound parameters or as a plain command.
		/// </summary>
		public Pq PU(kc cmd, FuS parameters, int parameterCount)
		{
			EnsureOpen(connection);
			Fun select;
			select = cmd.Cs();
			ApplyNativeQuery(select);
			string sqlQuery;
			// By default the statement's own text is sent unchanged.
			sqlQuery = select.Er().T();
			Fkv subQuery;
			subQuery = select.Er().N();
			// Outside pass-through mode, a parsed sub-query is regenerated as SQL with mlv.K. In
			// every other case the SQL is regenerated with mlv.a only if at least one parameter
			// exists.
			if (!passThrough && subQuery != null)
			{
				mln builder;
				builder = mln.X(parent);
				// When dfd is set, an aggregate is replaced by its HanaAggregateCloner copy before
				// any rewriting, so later steps work on that copy held in subQuery.
				if (builder.dfd && subQuery is Frc)
				{
					subQuery = HanaAggregateCloner.Clone((Frc)subQuery);
				}
				// The rewriter runs on an Fvx wrapper after l(3), and the possibly replaced tree
				// is read back through wrapper.N().
				if (builder.B)
				{
					Fac rewriter;
					rewriter = new Fac();
					rewriter.l(3);
					Fvx wrapper;
					wrapper = new Fvx(subQuery);
					rewriter.UQ(wrapper);
					subQuery = wrapper.N();
				}
				FkH writer;
				writer = FkH.f(mlv.F);
				writer.xv(mlv.K);
				sqlQuery = writer.xm(subQuery);
			}
			else if (parameters != null)
			{
				if (parameters.Count > 0)
				{
					FkH writer;
					writer = FkH.f(mlv.F);
					writer.xv(mlv.a);
					sqlQuery = writer.xm(select.Er().N());
				}
			}
			
			mkB command;
			// Parameters force a prepared statement. xQ is called before binding, and each
			// parameter i is converted against the metadata that prepared.M(i) reports for the
			// same position.
			if (parameters != null && parameters.f() > 0)
			{
				mkH prepared;
				prepared = new mkH(connection, sqlQuery, serverKind);
				prepared.xQ();
				for (int i = 0; i < parameters.f(); i++)
				{
					HanaParameterValue value;
					value = ConvertParameter(parameters.f(i), prepared.M(i));
					prepared.V(i, value.Value, value.DataType);
				}
				command = prepared;
			}
			else
			{
				command = new mkc(sqlQuery, connection, serverKind);
			}
			Pq rhs;
			rhs = command.xn();
			return rhs;
		}
		/// <summary>
		/// Acts only outside pass-through mode, and only when the statement's source is a function
		/// named NativeQuery. The statement must be the single-item form the error text names: an
		/// Fvl with one column item, e() true, every optional clause null or empty, and exactly one
		/// function argument. That argument's text becomes a new NativeQuery statement replacing
		/// the command's own; any other shape throws.
		/// </summary>
		private void ApplyNativeQuery(Fun command)
		{
			if (!passThrough && command.Er() != null && command.Er().o() != null && command.Er().o().Om() != null && command.Er().o().Om().MN() && Yq.os(command.Er().o().Om().N(), "NativeQuery"))
			{
				FvY colspec;
				colspec = command.Er().o();
				if (colspec is Fvl && colspec.Or() == null && !colspec.Oy() && colspec.Ov().f() == 1 && colspec.e() && (colspec.Et() == null || colspec.Et().f() == 0) && ((Fvl)colspec).g() == null && (colspec.EF() == null || colspec.EF().f() == 0) && (colspec.W() == null || colspec.W().f() == 0) && colspec.l() == null && colspec.S() == null && colspec.Om().u().M().f() == 1)
				{
					string nativeQuery;
					nativeQuery = colspec.Om().u().M().f(0).EU().W("");
					command.R(new Fvx(nativeQuery, (Fkv)null, FBY.NativeQuery));
				}
				else
				{
					throw new Exception("The query cannot be executed. When NativeQuery is used, only SELECT * FROM NativeQuery() is allowed.");
				}
				
			}
		}
		/// <summary>
		/// Tests connectivity. If the main connection is already open, only the version query runs
		/// on it. Otherwise a separate mkv is opened, logged in with mkT, queried for its version
		/// and always released in finally through X(). Any failure surfaces as one exception
		/// prefixed "Test connection failed".
		/// </summary>
		public void Pa()
		{
			mkv connectionPool;
			connectionPool = null;
			try
			{
				if (connection != null && connection.xP())
				{
					QueryServerVersion();
					return ;
				}
				mln builder;
				builder = mln.X(parent);
				connectionPool = new mkv(builder.x, builder.S, builder);
				connectionPool.o(parent);
				connectionPool.N();
				mkT testing;
				testing = new mkT(connectionPool, builder);
				testing.xU();
				QueryServerVersion(connectionPool);
			}
			catch (Exception ex)
			{
				throw new Exception("Test connection failed, error: " + Yq.wd(ex));
			}
			finally
			{
				if (connectionPool != null)
				{
					connectionPool.X();
				}
			}
		}
		private string QueryServerVersion()
		{
			return QueryServerVersion(connection);
		}
		/// <summary>
		/// Runs a fixed query on SYS.M_DATABASE and returns the first column of the first row, or
		/// null when there is no row. The reader is released with UG() even when the query throws.
		/// </summary>
		private string QueryServerVersion(mkv target)
		{
			Pq analysis;
			analysis = null;
			try
			{
				mkB analysisCommand;
				analysisCommand = new mkc("SELECT VERSION FROM SYS.M_DATABASE;", target, serverKind);
				analysis = analysisCommand.xn();
				
				if (analysis.Ux())
				{
					return (string)analysis.Us(0);
				}
			}
			finally
			{
				if (analysis != null)
				{
					analysis.UG();
				}
			}
			return null;
		}
		/// <summary>
		/// Opens the main connection and logs in with the scheme named by builder.v. "Password"
		/// uses mkT, "OKTA" uses mqF and needs a vT parent, and any other value throws jk.
		/// </summary>
		public void PK()
		{
			mln builder;
			builder = mln.X(parent);
			connection = new mkv(builder.x, builder.S, builder);
			connection.N(parent.QC());
			connection.o(parent);
			connection.N();
			mkO login;
			login = null;
			if (Yq.os("Password", builder.v))
			{
				login = new mkT(connection, builder);
			}
			else if (Yq.os("OKTA", builder.v))
			{
				if (parent is vT)
				{
					login = new mqF(builder, (vT)parent);
				}
				else
				{
					throw new jk("HanaDataContext", "Invalid connection.");
				}
			}
			else
			{
				throw new jk("HanaDataContext", "This authScheme is not supported.");
			}
			
			
			// The login may hand back a different connection object. In that case the one opened
			// above is closed with X(), so only the returned connection stays in use.
			login.xU();
			mkv opened = connection;
			connection = login.xQ();
			if (opened != null && !object.ReferenceEquals(opened, connection))
			{
				opened.X();
			}
		}
		public void Px()
		{
			if (connection != null)
			{
				connection.X();
			}
		}
		public void PG()
		{
		}
		public GS Ph()
		{
			GS rhs;
			rhs = null;
			return rhs;
		}
		public void nP(kc cmdObj)
		{
		}
		public void nU(Fvx tvx)
		{
			EnsureOpen(connection);
			// The batch updater is created on first use and reused afterwards, bound to whichever
			// connection was current at that moment.
			if ((batchUpdater == null))
			{
				batchUpdater = new mlj(connection, serverKind);
			}
			batchUpdater.nU(tvx);
		}
		public void Ps(Fvx tvx, FuS tvxs)
		{
			EnsureOpen(connection);
			if ((batchUpdater == null))
			{
				batchUpdater = new mlj(connection, serverKind);
			}
			batchUpdater.Ps(tvx, tvxs);
		}
		public void nP()
		{
			if (batchUpdater != null)
			{
				batchUpdater.nP();
			}
		}
		/// <summary>
		/// Before any batch call has been made, the batch result queries answer with an empty
		/// array, 0 or null.
		/// </summary>
		public int[] nn()
		{
			EnsureOpen(connection);
			int[] rhs;
			if (batchUpdater != null)
			{
				rhs = batchUpdater.nn();
			}
			else
			{
				rhs = new int[0];
			}
			
			return rhs;
		}
		public int nQ(int i)
		{
			int rhs;
			
			if (batchUpdater != null)
			{
				rhs = batchUpdater.nQ(i);
			}
			else
			{
				rhs = 0;
			}
			
			return rhs;
		}
		public Exception nC(int i)
		{
			Exception rhs;
			
			if (batchUpdater != null)
			{
				rhs = batchUpdater.nC(i);
			}
			else
			{
				rhs = null;
			}
			
			return rhs;
		}
		public int nU()
		{
			int rhs;
			
			if (batchUpdater != null)
			{
				rhs = batchUpdater.nU();
			}
			else
			{
				rhs = 0;
			}
			
			return rhs;
		}
		public Pq Cw(string idName)
		{
			Pq rhs;
			rhs = null;
			return rhs;
		}
		public Pq CP(string tableName)
		{
			Pq rhs;
			rhs = null;
			return rhs;
		}
		/// <summary>
		/// The catalog is fixed. A "Catalog cannot be changed" note is recorded through the
		/// parent's QC() object when it exists, and no exception is thrown.
		/// </summary>
		public void Cn(string catalogName)
		{
			wr properties;
			properties = this.parent.QC();
			if ((properties != null))
			{
				properties.nO(3, "DataContext", "Catalog cannot be changed");
			}
		}
		public FwT[] Z(string procedureCatalog, string procedureSchema, string procedureName)
		{
			EnsureOpen(connection);
			mkq mdtp;
			mdtp = new mkq(connection, serverKind, nameFormatter);
			mln mdtb;
			mdtb = mln.X(parent);
			mdtp.q(mdtb);
			FwT[] rhs;
			rhs = mdtp.S(procedureCatalog == null?mdtb.p:procedureCatalog, procedureSchema, procedureName);
			
			return rhs;
		}
		/// <summary>
		/// procColumnType 1 selects mdtp.Y; every other value, including 0 and negatives, selects
		/// mdtp.l.
		/// </summary>
		public Fwl[] i(string procedureCatalog, string procedureSchema, string procedureName, int procColumnType)
		{
			EnsureOpen(connection);
			mkq mdtp;
			mdtp = new mkq(connection, serverKind, nameFormatter);
			
			if (procColumnType == 1)
			{
				Fwl[] rhs;
				rhs = mdtp.Y(procedureCatalog, procedureSchema, procedureName);
				
				return rhs;
			}
			else
			{
				Fwl[] rhs;
				rhs = mdtp.l(procedureCatalog, procedureSchema, procedureName);
				
				return rhs;
			}
		}
		/// <summary>
		/// Starts from the type mkq.l derives for the parameter and adjusts it by the server's
		/// metadata type m, with the checks tried in this order and only the first that applies
		/// used. For types passing mkq.W, a bool becomes a short, so true becomes 1. For types
		/// passing mkq.e, p or g, the server type wins and strings go through jr.Pa. Otherwise only
		/// xcH values are converted, by mkn.H.
		/// </summary>
		internal static HanaParameterValue ConvertParameter(FwZ parameter, meZ metadata)
		{
			int dataType;
			dataType = mkq.l(parameter.Y());
			object value;
			value = parameter.V();
			if (mkq.W(metadata.m))
			{
				if (value is bool)
				{
					value = (short)((bool)value ? 1 : 0);
				}
			}
			else if (mkq.e(metadata.m) || mkq.p(metadata.m) || mkq.g(metadata.m))
			{
				dataType = metadata.m;
				if (value is string)
				{
					value = jr.Pa((string)value);
				}
			}
			else if (value is xcH)
			{
				value = mkn.H(parameter);
			}
			HanaParameterValue rhs;
			rhs = new HanaParameterValue();
			rhs.DataType = dataType;
			rhs.Value = value;
			return rhs;
		}
	}
	
	/// <summary>
	/// Carries the type code and value that ConvertParameter produced on to prepared.V.
	/// </summary>
	internal sealed class HanaParameterValue
	{
		public int DataType;
		public object Value;
	}
	
	
	
	/// <summary>
	/// Looks up one row of a flat table by any combination of HANA name, HANA code, target name and
	/// target code. Null criteria are ignored, the first row matching every given criterion wins,
	/// and null is returned when none does.
	/// </summary>
	internal sealed class HanaTypeMap
	{
		public static mlc Find(string hanaTypeName, int? hanaTypeCode, string targetTypeName, int? targetTypeCode)
		{
			// Entries is read as rows of RowLength items, so i steps by 6 and the column constants
			// are offsets within a row.
			for (int i = 0; i < Entries.Length; i += RowLength)
			{
				if (!(hanaTypeName == null))
				{
					if (!Yq.os((string)Entries[i + HanaNameColumn], hanaTypeName))
					{
						continue;
					}
				}
				
				if (hanaTypeCode != null)
				{
					if (hanaTypeCode.Value != (int)Entries[i + HanaCodeColumn])
					{
						continue;
					}
				}
				
				if (targetTypeName != null)
				{
					if (!Yq.os((string)Entries[i + TargetNameColumn], targetTypeName))
					{
						continue;
					}
				}
				
				if (targetTypeCode != null)
				{
					if (targetTypeCode.Value != (int)Entries[i + TargetCodeColumn])
					{
						continue;
					}
				}
				
				mlc rhs;
				// The last two columns hold 1 or 0 and become the precision and scale flags. For
				// example, Find("DECIMAL", null, null, null) stops at the row starting at i = 72
				// and returns ("DECIMAL", 5, "DECIMAL", 7, true, true).
				rhs = new mlc((string)Entries[i + HanaNameColumn], (int)Entries[i + HanaCodeColumn], (string)Entries[i + TargetNameColumn], (int)Entries[i + TargetCodeColumn], (int)Entries[i + HasPrecisionColumn] == 1, (int)Entries[i + HasScaleColumn] == 1);
				return rhs;
			}
			
			return null;
		}
		public HanaTypeMap()
		{
		}
		private static readonly int HanaNameColumn = 0;
		private static readonly int HanaCodeColumn = 1;
		private static readonly int TargetNameColumn = 2;
		private static readonly int TargetCodeColumn = 3;
		private static readonly int HasPrecisionColumn = 4;
		private static readonly int HasScaleColumn = 5;
		private static readonly int RowLength = 6;
		/// <summary>
		/// Several rows share a target, and REAL and FLOAT share HANA code 6, so a search by that
		/// code alone returns the earlier row, REAL.
		/// </summary>
		private static readonly object[] Entries = new object[]{"VARCHAR", 9, "VARCHAR", 16, 1, 0, "NVARCHAR", 11, "VARCHAR", 16, 1, 0, "ALPHANUM", 55, "VARCHAR", 16, 1, 0, "BOOLEAN", 28, "BIT", 3, 0, 0, "TINYINT", 1, "SMALLINT", 2, 0, 0, "SMALLINT", 2, "SMALLINT", 10, 0, 0, "INTEGER", 3, "INTEGER", 11, 0, 0, "BIGINT", 4, "BIGINT", 12, 0, 0, "REAL", 6, "FLOAT", 15, 0, 0, "FLOAT", 6, "FLOAT", 15, 1, 0, "DOUBLE", 7, "DOUBLE", 8, 0, 0, "SMALLDECIMAL", 2, "DECIMAL", 7, 0, 0, "DECIMAL", 5, "DECIMAL", 7, 1, 1, "VARBINARY", 13, "BINARY", 1, 1, 0, "BLOB", 27, "BINARY", 1, 0, 0, "CLOB", 25, "BINARY", 1, 0, 0, "NCLOB", 26, "BINARY", 1, 0, 0, "TEXT", 51, "BINARY", 1, 0, 0, "SHORTTEXT", 52, "BINARY", 1, 1, 0, "BINTEXT", 53, "BINARY", 1, 0, 0, "TIME", 15, "TIME", 17, 0, 0, "DATE", 14, "DATE", 5, 0, 0, "SECONDDATE", 62, "DATE", 6, 0, 0, "TIMESTAMP", 16, "TIMESTAMP", 6, 0, 0};
	}
	/// <summary>
	/// Message catalog keyed by the English text itself, with each key mapped to identical text.
	/// Format and CreateException both go through the shared Instance.
	/// </summary>
	internal class HanaMessages : F
	{
		private xPS<string, string> messages = null;
		
		protected internal HanaMessages() : 
				base()
		{
			this.messages = new xPS<string, string>();
			messages.CK("Unable to connect with {0}:{1}.", "Unable to connect with {0}:{1}.");
			messages.CK("Unable to create the session.", "Unable to create the session.");
			messages.CK("The token type {0} is not supported.", "The token type {0} is not supported.");
			messages.CK("The token '{0}' unexpected.", "The token '{0}' unexpected.");
			messages.CK("Failed to parse token {0}, {1}.", "Failed to parse token {0}, {1}.");
			messages.CK("Failed to login '{0}', {1}", "Failed to login '{0}', {1}");
			messages.CK("The data type '{0}' is not supported.", "The data type '{0}' is not supported.");
			messages.CK("The SQL Error Number is {0}, State is {1}, Severity is {2}, Error is '{3}', Server name is {4}, Line number is {5}.", "The SQL Error Number is {0}, State is {1}, Severity is {2}, Error is '{3}', Server name is {4}, Line number is {5}.");
			messages.CK("Failed to write the column '{0}', type is {1}, data is '{2}'. Message: {3}", "Failed to write the column '{0}', type is {1}, data is '{2}'. Message: {3}");
			messages.CK("Failed to parse the reply packet, {0}", "Failed to parse the reply packet, {0}");
			messages.CK("The wrong server challenger has been received.", "The wrong server challenger has been received.");
		}
		public string w(string language, string message)
		{
			string rhs;
			rhs = message;
			string mappedMessage;
			
			// Only the language ni.x is looked up. For any other language, or when Yq.Qj rejects
			// the mapped text, the key is returned as given.
			if (language.Equals(ni.x))
			{
				mappedMessage = messages.W(message);
				if (!Yq.Qj(mappedMessage))
				{
					rhs = mappedMessage;
				}
			}
			return rhs;
		}
		public static string Format(string msgKey, params object[] args)
		{
			string rhs;
			rhs = ni.V(Instance, msgKey, args);
			return rhs;
		}
		public static jk CreateException(string type, string key, params object[] args)
		{
			jk rhs;
			rhs = ni.l(Instance, type, key, args);
			return rhs;
		}
		public static HanaMessages Instance = new HanaMessages();
	}
	
	
	/// <summary>
	/// Accumulates incoming bytes in one mYl under a lock. QF appends and signals, and Receive
	/// blocks until at least need bytes are held.
	/// </summary>
	internal sealed class HanaReplyBuffer : mlu
	{
		public bool QF(byte[] buffer, int offset, int size)
		{
			lock (sync)
			{
				data.QE(buffer, offset, size);
				Yq.wG(this.sync);
				bool rhs;
				rhs = true;
				return rhs;
			}
		}
		public byte[] Receive(int need, int timeout)
		{
			byte[] rhs;
			lock (sync)
			{
				// Fast path: enough bytes are already held, so they are returned without waiting.
				if (data.Kh() >= need)
				{
					rhs = data.KB();
					return rhs;
				}
				long now;
				now = xuO.R();
				long endTime;
				endTime = -1;
				// A timeout of 0 or less leaves endTime at -1, which the loop treats as no
				// deadline, so Receive can wait indefinitely.
				if (timeout > 0)
				{
					endTime = now + timeout;
				}
				while (data.Kh() < need && (endTime == -1 || now < endTime))
				{
					Yq.FR(this.sync, 100);
					now = xuO.R();
				}
				// Data still short after the loop is reported as "Timeout" only when the deadline
				// has passed; otherwise it is reported as "Not enough bytes."
				if (data.Kh() < need)
				{
					if (endTime > 0 && now > endTime)
					{
						throw new System.IO.IOException(HanaMessages.Format("Failed to parse the reply packet, {0}", new object[]{"Timeout"}));
					}
					else
					{
						throw new System.IO.IOException(HanaMessages.Format("Failed to parse the reply packet, {0}", new object[]{"Not enough bytes."}));
					}
				}
				rhs = data.KB();
				return rhs;
			}
		}
		private readonly object sync = new object();
		private mYl data = new mYl();
	}
	
	/// <summary>
	/// Holds one reply packet, header included, as its bytes arrive from the dispatcher, and lets a
	/// reader block until the bytes it needs are present. position is the index of the last byte
	/// consumed, so it starts at -1 and reads copy from position + 1.
	/// </summary>
	internal sealed class HanaReplyStream : mYY, mlT
	{
		private HanaReplyHeader header;
		private mYq pool;
		private mYB data;
		private int id;
		private readonly object sync = new object();
		private System.Exception failure = null;
		private int position = -1;
		private int received = 0;
		
		public HanaReplyStream(int id, mYq pool)
		{
			
			this.id = id;
			this.pool = pool;
		}
		
		public void c(byte[] buffer, int offset, int size)
		{
			// The first chunk must start with the 32-byte header, whose payload length sizes the
			// pooled buffer at payload plus 32.
			if (header == null)
			{
				header = HanaReplyHeader.Parse(buffer, offset, size);
				data = pool.S(header.PayloadLength + 32);
			}
			// received is updated, and waiting readers are signalled, under the same lock the read
			// loops wait on.
			lock (sync)
			{
				received += size;
				this.data.QF(buffer, offset, size);
				Yq.wG(this.sync);
			}
		}
		/// <summary>
		/// True when index position + size has arrived. For example, position -1, size 32 and
		/// received 32 give 31 &lt; 32, so the whole header is readable; with received 31 it is
		/// not.
		/// </summary>
		private bool HasBytes(int size)
		{
			int bytesSeekedEndPos;
			bytesSeekedEndPos = position + size;
			lock (sync)
			{
				return bytesSeekedEndPos < this.received;
			}
		}
		/// <summary>
		/// Same test as HasBytes, but for an explicit offset; LK passes position here.
		/// </summary>
		private bool HasRange(int offset, int size)
		{
			int rightPos;
			rightPos = offset + size;
			lock (sync)
			{
				return rightPos < this.received;
			}
		}
		public override void KO()
		{
			throw new System.IO.IOException(HanaMessages.Format("It doesn't support {0}", new object[]{"save"}));
		}
		public override void KE()
		{
			throw new System.IO.IOException(HanaMessages.Format("It doesn't support {0}", new object[]{"restore"}));
		}
		/// <summary>
		/// A value of -1 rewinds to before the first byte; lower values throw.
		/// </summary>
		public override void La(int newPosition)
		{
			if (newPosition < -1)
			{
				throw new System.IO.IOException("Invalid seek position:" + newPosition);
			}
			this.position = newPosition;
		}
		public override int KF()
		{
			throw new System.IO.IOException(HanaMessages.Format("It doesn't support {0}", new object[]{"remains"}));
		}
		/// <summary>
		/// True until the last byte of header plus payload is consumed, and always true before the
		/// header arrives.
		/// </summary>
		public override bool av()
		{
			return header == null || position + 1 < header.PayloadLength + 32;
		}
		/// <summary>
		/// Skips size bytes: it waits through N for them to arrive, then only moves position.
		/// </summary>
		public override void LK(int size)
		{
			N(position, size);
			position += size;
		}
		public override int QO(byte[] buffer, int offset, int size)
		{
			long now;
			now = xuO.R();
			long endTime;
			endTime = -1;
			// ReadTimeout is static, so it applies to every stream; 0 or less removes the
			// deadline.
			if (ReadTimeout > 0)
			{
				endTime = now + ReadTimeout;
			}
			int rhs;
			// Waits on sync in steps of 100, which c signals after each append, re-reading the
			// clock each pass. It stops when the bytes arrive, failure is set, or the deadline
			// passes.
			while (failure == null && !HasBytes(size) && (endTime < 0 || now < endTime))
			{
				lock (sync)
				{
					Yq.FR(this.sync, 100);
					now = xuO.R();
				}
			}
			if (failure != null)
			{
				throw new System.IO.IOException(Yq.wd(failure), failure);
			}
			if (!HasBytes(size))
			{
				if (endTime > 0 && now > endTime)
				{
					throw new System.IO.IOException(HanaMessages.Format("Failed to parse the reply packet, {0}", new object[]{"Timeout"}));
				}
				else
				{
					throw new System.IO.IOException(HanaMessages.Format("Failed to parse the reply packet, {0}", new object[]{"Not enough bytes."}));
				}
			}
			// Copies from position + 1, the first unconsumed byte, then advances position by the
			// count copied, so the return value is always size.
			xuO.X(data.e(), position + 1, buffer, offset, size);
			position += size;
			rhs = size;
			return rhs;
		}
		public void Ky()
		{
			if (data != null)
			{
				data.f();
			}
		}
		/// <summary>
		/// Blocks until index offset + size has arrived, with the same failure, deadline and error
		/// rules as QO.
		/// </summary>
		public void N(int offset, int size)
		{
			long now;
			now = xuO.R();
			long endTime;
			endTime = -1;
			if (ReadTimeout > 0)
			{
				endTime = now + ReadTimeout;
			}
			while (failure == null && !this.HasRange(offset, size) && (endTime < 0 || now <= endTime))
			{
				lock (sync)
				{
					Yq.FR(this.sync, 100);
					now = xuO.R();
				}
			}
			if (failure != null)
			{
				throw new System.IO.IOException(Yq.wd(failure), failure);
			}
			if (!this.HasRange(offset, size))
			{
				if (endTime > 0 && now > endTime)
				{
					throw new System.IO.IOException(HanaMessages.Format("Failed to parse the reply packet, {0}", new object[]{"Timeout"}));
				}
				else
				{
					throw new System.IO.IOException(HanaMessages.Format("Failed to parse the reply packet, {0}", new object[]{"Not enough bytes."}));
				}
			}
		}
		/// <summary>
		/// Reports position, the index of the last consumed byte.
		/// </summary>
		public int X()
		{
			int rhs;
			rhs = position;
			return rhs;
		}
		public byte[] e()
		{
			byte[] rhs;
			rhs = data.e();
			return rhs;
		}
		public static int ReadTimeout = 60000;
	}
	/// <summary>
	/// Splits a byte stream that can carry several replies, or parts of replies, into per-packet
	/// streams. Each reply starts with a 32-byte header whose packet number selects a stream
	/// registered earlier through CreateStream.
	/// </summary>
	internal sealed class HanaReplyDispatcher : mlu
	{
		private HanaReplyHeader currentHeader;
		private mYq pool;
		private System.Exception failure = null;
		private int expectedLength = -1;
		private int consumed = 0;
		private xPS<int, HanaReplyStream> streams = new xPS<int, HanaReplyStream>();
		private xOu pending = new xOu();
		
		public HanaReplyDispatcher(int cap)
		{
			pool = new mYq(cap, 130000, 130000);
		}
		public HanaReplyStream CreateStream(int id)
		{
			HanaReplyStream rhs;
			rhs = new HanaReplyStream(id, pool);
			streams.CK(id, rhs);
			return rhs;
		}
		public bool QF(byte[] buffer, int offset, int remain)
		{
			try
			{
				if (this.currentHeader == null)
				{
					// Fewer than 32 bytes in total cannot hold a header, so they are kept in
					// pending and the call returns until more bytes arrive.
					if (((pending.p() + remain < 32)))
					{
						pending.V(buffer, offset, remain);
						return true;
					}
					// Saved bytes are joined with the new chunk, and the header is parsed from the
					// joined buffer starting at 0.
					if (pending.p() > 0)
					{
						pending.V(buffer, offset, remain);
						buffer = pending.f();
						offset = 0;
						remain = buffer.Length;
						pending.b();
					}
					this.currentHeader = HanaReplyHeader.Parse(buffer, offset, remain);
					// A reply whose packet number has no registered stream fails the whole call
					// with jk.
					if (!streams.ContainsKey(this.currentHeader.PacketNumber))
					{
						string where;
						where = "";
						string fmtMessageKey;
						fmtMessageKey = "The response message number {0} is invalid.";
						throw HanaMessages.CreateException(where, fmtMessageKey, currentHeader.PacketNumber);
					}
					// expectedLength counts header plus payload; for example, a payload length of
					// 100 means 132 bytes for this reply.
					expectedLength = this.currentHeader.PayloadLength + 32;
				}
			}
			catch (System.Exception ex)
			{
				this.failure = ex;
				throw ex;
			}
			HanaReplyStream dataClient;
			dataClient = this.streams.W(this.currentHeader.PacketNumber);
			int len;
			// len is what this reply still needs. With expectedLength 132, consumed 0 and a
			// 200-byte chunk, 132 bytes go to the stream, the state resets, and the remaining 68
			// bytes are handled by a recursive call that reads the next header. A 50-byte chunk
			// instead goes whole to the stream, and consumed becomes 50.
			len = this.expectedLength - consumed;
			if ((len <= remain))
			{
				dataClient.c(buffer, offset, len);
				Reset();
				if ((len < remain))
				{
					return this.QF(buffer, offset + len, remain - len);
				}
				else
				{
					return true;
				}
			}
			dataClient.c(buffer, offset, remain);
			consumed += remain;
			return true;
		}
		/// <summary>
		/// Clears the header and counters so that the next byte is taken as the start of a new
		/// reply.
		/// </summary>
		private void Reset()
		{
			currentHeader = null;
			consumed = 0;
			expectedLength = 0;
			pending.b();
		}
	}
	
	/// <summary>
	/// The fixed 32-byte header that precedes each reply payload.
	/// </summary>
	internal sealed class HanaReplyHeader
	{
		public long SessionId;
		public int PacketNumber;
		public int PayloadLength;
		public int PayloadSize;
		public int SegmentCount;
		public int Options;
		/// <summary>
		/// Reads each field from a fixed offset in the first 32 bytes: session id at 0, packet
		/// number at 8, payload length at 12, payload size at 16, segment count at 20 and options
		/// at 22.
		/// </summary>
		public static HanaReplyHeader Parse(byte[] buffer, int offset, int size)
		{
			if ((size < 32))
			{
				throw HanaMessages.CreateException("", "Invalid HANA Response Message Head Buffer Size.", new object[]{});
			}
			HanaReplyHeader rhs;
			rhs = new HanaReplyHeader();
			rhs.SessionId = mkj.D(buffer, offset);
			rhs.PacketNumber = mkj.H(buffer, offset + 8);
			rhs.PayloadLength = mkj.b(buffer, offset + 12);
			// Callers add 32 to PayloadLength, so values above int.MaxValue - 32 are rejected to
			// keep that sum from overflowing, and negative values are rejected as well.
			if (rhs.PayloadLength < 0 || rhs.PayloadLength > int.MaxValue - 32)
			{
				throw HanaMessages.CreateException("", "Failed to parse the reply packet, {0}", new object[]{"Invalid payload length."});
			}
			rhs.PayloadSize = mkj.b(buffer, offset + 16);
			rhs.SegmentCount = mkj.c(buffer, offset + 20);
			rhs.Options = mkj.Y(buffer, offset + 22);
			return rhs;
		}
		private HanaReplyHeader()
		{
		}
	}
}
