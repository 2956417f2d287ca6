/*
 * Builds connection settings from a context, parses dotted server versions, flags query parts a
 * visitor rejects, and turns each kind of statement into a request. Every handler gets its
 * settings, root path and collection name from StatementHandlerBase. Its CreatePlan builds a
 * materializer, copies the materializer's tc and tz into a kFZ request, and pairs that request
 * with a projection in a kFT. Query and scan handlers return the kFT wrapped with column keys.
 * Write and command handlers read the kFT themselves and return a kWQ over their own Results.
 * Cache-backed handlers first pass LastResultInfo to Cache.H.
 */
using System;
using System.Windows.Forms;
using System.Xml.XPath;
using System.Xml.Xsl;
namespace App.Records
{
	/// <summary>
	/// Holds one connection's options. The field initializers are the values kept when FromConfig
	/// cannot set a numeric or boolean option. The only constructor is private, so instances come
	/// from FromConfig.
	/// </summary>
	internal sealed class ConnectionSettings2
	{
		public string Server;
		public int Port = 27017;
		public bool UseSsl = false;
		internal int SslClientCertType;
		internal string SslClientCert;
		internal string SslClientCertPassword;
		internal string SslClientCertSubject;
		internal string SslServerCert;
		public string FirewallServer;
		public int FirewallPort;
		public string FirewallUser;
		public string FirewallPassword;
		public string FirewallType;
		public string User;
		public string Password;
		public int Timeout = 30;
		public bool SlaveOk = false;
		public bool StrictMode = true;
		public bool GenerateId = false;
		public bool FlattenObjects = false;
		public string FlattenArrays = "-1";
		public string PeriodsSeparator = ".";
		public bool ContinueOnError = true;
		public bool SingleRemove = false;
		public bool MultiUpdate = false;
		public bool Upsert = false;
		public int RowScanDepth = 100;
		public string AuthMechanism;
		public int PageSize = 4096;
		public int Verbosity = 0;
		public bool SerializeDateTimeAsUnixTs = false;
		public string LogFile;
		public string MaxLogFileSize;
		public string AuthDatabase;
		public string Database;
		public string ReadPreference;
		public TypeDetector TypeDetection;
		/// <summary>
		/// FromConfig never assigns this field, so every instance built there keeps Version3, the
		/// shared 3.0.0 instance.
		/// </summary>
		public ServerVersion ServerVersion = ServerVersion.Version3;

		private ConnectionSettings2()
		{
		}

		/// <summary>
		/// Reads each option by key through config.PJ. String options are copied as returned, with
		/// no fallback. Numeric and boolean options go through DataHelper with a default, and each
		/// sits in its own try, so an exception from one leaves that field at its initializer and
		/// does not stop the others.
		/// </summary>
		internal static ConnectionSettings2 FromConfig(IConnectionContext config)
		{
			ConnectionSettings2 settings = new ConnectionSettings2();
			settings.Server = config.PJ("server");
			try
			{
				settings.Port = DataHelper.i(config.PJ("port"), 27017);
			}
			catch (System.Exception)
			{
			}
			try
			{
				settings.Timeout = DataHelper.i(config.PJ("Timeout"), 30);
			}
			catch (System.Exception)
			{
			}
			try
			{
				// The fallback for UseSSL comes from ConfigurationHelper rather than from a
				// literal.
				settings.UseSsl = DataHelper.N(config.PJ("UseSSL"), ConfigurationHelper.h.y(ColumnType.UseSsl));
			}
			catch (System.Exception)
			{
			}
			try
			{
				settings.SslClientCertType = DataHelper.Ag(config.PJ("SSLClientCertType"));
			}
			catch (System.Exception)
			{
			}
			settings.SslClientCert = config.PJ("SSLClientCert");
			settings.SslClientCertPassword = config.PJ("SSLClientCertPassword");
			settings.SslClientCertSubject = config.PJ("SSLClientCertSubject");
			settings.SslServerCert = config.PJ("SSLServerCert");
			settings.FirewallServer = config.PJ("FirewallServer");
			try
			{
				// FirewallPort has no initializer, so if this call throws, the field stays 0.
				settings.FirewallPort = DataHelper.i(config.PJ("FirewallPort"), -1);
			}
			catch (System.Exception)
			{
			}
			settings.FirewallUser = config.PJ("FirewallUser");
			settings.FirewallPassword = config.PJ("FirewallPassword");
			settings.FirewallType = config.PJ("FirewallType");
			settings.User = config.PJ("user");
			settings.Password = config.PJ("password");
			try
			{
				settings.PageSize = DataHelper.i(config.PJ("PageSize"), 4096);
			}
			catch (System.Exception)
			{
			}
			settings.LogFile = config.PJ("Logfile");
			try
			{
				settings.Verbosity = DataHelper.i(config.PJ("Verbosity"), 0);
			}
			catch (System.Exception)
			{
			}
			settings.MaxLogFileSize = config.PJ("maxlogfilesize");
			settings.AuthDatabase = config.PJ("authdatabase");
			settings.AuthMechanism = config.PJ("authmechanism");
			settings.Database = config.PJ("database");
			try
			{
				settings.SlaveOk = DataHelper.N(config.PJ("slaveok"), false);
			}
			catch (System.Exception)
			{
			}
			settings.ReadPreference = config.PJ("readpreference");
			try
			{
				settings.StrictMode = DataHelper.N(config.PJ("strictmode"), true);
			}
			catch (System.Exception)
			{
			}
			try
			{
				settings.GenerateId = DataHelper.N(config.PJ("generateid"), false);
			}
			catch (System.Exception)
			{
			}
			try
			{
				settings.FlattenObjects = DataHelper.N(config.PJ("FlattenObjects"), false);
			}
			catch (System.Exception)
			{
			}
			// FlattenArrays and PeriodsSeparator are not inside a try, so an exception from
			// DataHelper.Z here leaves FromConfig with nothing returned.
			settings.FlattenArrays = DataHelper.Z(config.PJ("FlattenArrays"), "0");
			settings.PeriodsSeparator = DataHelper.Z(config.PJ("PeriodsSeparator"), ".");
			try
			{
				settings.ContinueOnError = DataHelper.N(config.PJ("continueonerror"), true);
			}
			catch (System.Exception)
			{
			}
			try
			{
				settings.SingleRemove = DataHelper.N(config.PJ("singleremove"), false);
			}
			catch (System.Exception)
			{
			}
			try
			{
				settings.MultiUpdate = DataHelper.N(config.PJ("multiupdate"), true);
			}
			catch (System.Exception)
			{
			}
			try
			{
				settings.Upsert = DataHelper.N(config.PJ("upsert"), false);
			}
			catch (System.Exception)
			{
			}
			try
			{
				settings.RowScanDepth = DataHelper.i(config.PJ("RowScanDepth"), 100);
			}
			catch (System.Exception)
			{
			}
			string scheme = config.PJ("TypeDetectionScheme");
			// TypeDetector.B receives RowScanDepth, so this step must run after the RowScanDepth
			// step. Moved earlier, it would get the initializer 100 instead of the configured
			// value.
			settings.TypeDetection = TypeDetector.B(scheme, settings.RowScanDepth);
			try
			{
				settings.SerializeDateTimeAsUnixTs = DataHelper.N(config.PJ("serializedatetimeasunixts"), false);
			}
			catch (System.Exception)
			{
			}
			return settings;
		}
	}
	/// <summary>
	/// Holds a three-part version as integers taken from a dotted string. Version2 and Version3 are
	/// shared static instances.
	/// </summary>
	internal sealed class ServerVersion
	{
		/// <summary>
		/// Parsing stops at the first failure, and the parts filled before it are kept.
		/// </summary>
		protected internal ServerVersion(string version)
		{
			int[] parts = new int[3];
			// Major starts at 3 while Minor and Build start at 0, so when tokens[0] fails to
			// parse, the result is 3.0.0.
			parts[0] = 3;
			try
			{
				// Any exception here is swallowed, including an index past the end of tokens. With
				// tokens {"4","2"}, the third index throws and the result is 4.2.0.
				string[] tokens = DataHelper.dl(version, ".");
				parts[0] = int.Parse(tokens[0]);
				parts[1] = int.Parse(tokens[1]);
				parts[2] = int.Parse(tokens[2]);
			}
			catch (System.Exception)
			{
			}
			this.Major = parts[0];
			this.Minor = parts[1];
			this.Build = parts[2];
		}
		public static ServerVersion Version2 = new ServerVersion("2.0.0");
		public static ServerVersion Version3 = new ServerVersion("3.0.0");
		public readonly int Major;
		public readonly int Minor;
		public readonly int Build;
	}
	/// <summary>
	/// Overrides xH's visit methods to flag query parts that are not handled. Each rejecting
	/// override calls U with EN.Partial, passes the node to H and returns false, without reaching
	/// the base method.
	/// </summary>
	internal sealed class UnsupportedSyntaxVisitor : xH
	{
		/// <summary>
		/// An SH query is reported with EN.Full at once. Otherwise the value of DataHelper.N over
		/// Wa().PJ(WJ.M) decides. False hands the query to the base visitor. True, or an exception
		/// while reading it, yields EN.None without any visiting.
		/// </summary>
		protected internal override xQ VisitQuery(QueryDefinitionSource query)
		{
			if (query is SH)
			{
				return new xH.dj(EN.Full);
			}
			try
			{
				bool enabled = DataHelper.N(Wa().PJ(App.Records.WJ.M), false);
				if (!enabled)
				{
					return base.VisitQuery(query);
				}
			}
			catch (System.Exception)
			{
			}
			return new xH.dj(EN.None);
		}
		protected internal override bool VisitColumn(iZ column)
		{
			// Only an mo column whose j() passes SN.Z is examined, and its first argument, taken
			// with N(0), decides the outcome.
			if (column is mo && SN.Z(column.j()))
			{
				mo function = (mo)column;
				iT argument = function.V().N(0);
				// A JR or a nested mo as that first argument makes the column partial. Any other
				// argument falls through to the base.
				if (argument is JR || argument is mo)
				{
					U(EN.Partial);
					this.H(column);
					return false;
				}
			}
			return base.VisitColumn(column);
		}
		protected internal override bool VisitFieldValue(iT expression)
		{
			// For an mV comparison the left side is checked before the right, so a comparison with
			// an mo on the left never reaches the right-side check.
			if (expression is mV)
			{
				mV comparison = (mV)expression;
				iT left = comparison.A();
				iT right = comparison.K();
				if (left is mo)
				{
					string name = DataHelper.dV(((mo)left).j());
					bool known = false;
					// Both lists are scanned in full with no break. known ends true if any entry
					// in kFo.m or kFo.b matches the name under DataHelper.dd, and a second match
					// changes nothing.
					foreach (string candidate in kFo.m)
					{
						if (DataHelper.dd(candidate, name))
						{
							known = true;
						}
					}
					foreach (string candidate in kFo.b)
					{
						if (DataHelper.dd(candidate, name))
						{
							known = true;
						}
					}
					// A recognised name accepts the comparison at once, and the base visitor is
					// not called for it.
					if (known)
					{
						return true;
					}
					U(EN.Partial);
					this.H(comparison);
					return false;
				}
				// When the left side is not an mo, an mu on the right makes the comparison
				// partial.
				if (right is mu)
				{
					U(EN.Partial);
					this.H(comparison);
					return false;
				}
			}
			return base.VisitFieldValue(expression);
		}
		protected internal override bool VisitPath(SP path)
		{
			// For a path where U() is true, acceptance depends only on whether kWm.l returns a
			// mapping for the path with apk. Null marks the path partial.
			if (path.U())
			{
				kWm mapping = kWm.l(path, apk);
				if (mapping != null)
				{
					return true;
				}
				U(EN.Partial);
				this.H(path);
				return false;
			}
			return base.VisitPath(path);
		}
		protected internal override bool VisitExpression(iT expression)
		{
			// Only mu expressions reach the base. Every other type is marked partial.
			if (!(expression is mu))
			{
				U(EN.Partial);
				this.H(expression);
				return false;
			}
			return base.VisitExpression(expression);
		}
		protected internal override bool VisitCall(SC call)
		{
			iT target = call.D();
			// A call whose target from D() is an mo is marked partial. Other targets go to the
			// base.
			if (target is mo)
			{
				U(EN.Partial);
				this.H(call);
				return false;
			}
			return base.VisitCall(call);
		}
	}
	/// <summary>
	/// Common state for statement handlers. The constructor fixes the context, session, source,
	/// options, settings, root path and collection name. Each subclass's CreatePlan fills the
	/// mutable fields below and returns the reader.
	/// </summary>
	internal abstract class StatementHandlerBase
	{
		protected internal readonly IConnectionContext Config;
		protected internal readonly Session Session;
		protected internal readonly PlanNode Source;
		protected internal readonly CommandParameters Options;
		protected internal readonly ConnectionSettings2 Settings;
		protected internal readonly string CollectionName;
		protected internal readonly SP RootPath;

		/// <summary>
		/// The constructor leaves Selector, Request, Materializer and Projection null. A subclass
		/// sets only the ones its CreatePlan uses, and several handlers keep their request in a
		/// local instead of Request.
		/// </summary>
		protected internal kVx Selector;
		protected internal kFZ Request;
		protected internal kVW Materializer;
		protected internal kWk Projection;
		protected internal StatementHandlerBase(IConnectionContext config, Session session, PlanNode source, CommandParameters options)
		{
			Config = config;
			Session = session;
			this.Source = source;
			Options = options;
			// Settings come from Session.Q(), and the collection name below depends on them.
			Settings = Session.Q();
			// Handlers built with a null source get a null RootPath.
			RootPath = Source != null ? Source.MJ() : null;
			if (RootPath != null)
			{
				// With a root path, kFo.K derives the collection name from it and the settings.
				// Without one, as for the scan handlers that pass null, the configured Database is
				// used.
				CollectionName = kFo.K(RootPath, Settings);
			}
			else
			{
				CollectionName = Settings.Database;
			}
		}
		protected internal abstract DataReader CreatePlan();
	}
	/// <summary>
	/// Builds the read plan for a QueryDefinitionSource and returns a kFN over the chosen column
	/// keys and a kFT that runs the request.
	/// </summary>
	internal sealed class SelectStatementHandler : StatementHandlerBase
	{
		/// <summary>
		/// Passes false for option, which is forwarded to the kFT as its fourth argument.
		/// </summary>
		protected internal SelectStatementHandler(IConnectionContext config, Session session, PlanNode source, CommandParameters options) : this(config, session, source, options, false)
		{
		}

		protected internal SelectStatementHandler(IConnectionContext config, Session session, PlanNode source, CommandParameters options, bool option) : base(config, session, source, options)
		{
			this.option = option;
		}

		private readonly bool option;
		protected internal override DataReader CreatePlan()
		{
			// The cast throws InvalidCastException for any other PlanNode type. RootPath is
			// dereferenced below, so the source must carry a root path.
			QueryDefinitionSource query = (QueryDefinitionSource)Source;
			Materializer = new kVo(Config, Settings);
			Request = new kFZ(CollectionName, RootPath.j(), Settings.SlaveOk);
			// A value of -1 from x() or U() means not set, and the request fields t and x then
			// keep their own values.
			if (query.x() != -1)
			{
				Request.t = query.x();
			}
			if (query.U() != -1)
			{
				Request.x = query.U();
			}
			Selector = new kVQ(Config, Session, Config.Pf());
			// The array is sized from the query's column count but is used directly only in the
			// single-column branch. The other branches replace it with the selector's keys.
			KeyInfo[] keys = new KeyInfo[query.Mu().w()];
			// The aggregate branch is taken when kFo.A matches the query against kFo.b, or when
			// kFo.N returns false for it. With exactly one column, that column's j() and A() form
			// the only key and kWV projects it. With zero or several columns, the keys come from
			// the selector and kWC uses the aggregate's g.
			if (kFo.A(query, kFo.b) || !kFo.N(query))
			{
				kWH aggregate = kWH.A(query, Settings);
				if (keys.Length == 1)
				{
					keys[0] = new KeyInfo(query.Mu().N(0).j(), query.Mu().N(0).A());
					Projection = new kWV(Settings);
				}
				else
				{
					keys = Selector.Wv(CollectionName, Source);
					Projection = new kWC(Settings, aggregate.g);
				}
			}
			else
			{
				// Only the first character of PeriodsSeparator is passed, so "::" acts as ':' and
				// an empty separator throws IndexOutOfRangeException.
				Projection = new kWA(Settings, kFi.j(query.Mu(), Settings.PeriodsSeparator[0]));
				keys = Selector.Wv(CollectionName, Source);
			}
			// The source reaches the materializer after the projection is chosen and before tc and
			// tz are copied into the request.
			Materializer.tt(Source);
			Request.E = Materializer.tc();
			Request.Y = Materializer.tz();
			return new kFN(keys, new kFT(Session, Request, Projection, option), Config);
		}
	}
	/// <summary>
	/// Reads a kWF table without a query. The base gets a null source, so the collection name is
	/// the configured Database.
	/// </summary>
	internal sealed class ScanStatementHandler : StatementHandlerBase
	{
		private readonly kWF Table;
		protected internal ScanStatementHandler(IConnectionContext config, Session session, kWF table) : base(config, session, null, null)
		{
			Table = table;
		}
		protected internal override DataReader CreatePlan()
		{
			Materializer = new kVu(Config, Settings, Session, Table);
			kVx selector = new kWl(Session, Config.Pf(), Table);
			KeyInfo[] keys = selector.Wv(CollectionName, Table);
			// Only the first entry of Table.A(), taken through Mh(0), forms the path.
			// GroupedScanHandler instead joins every entry.
			SP path = new SP(Table.A().Mh(0));
			kFZ request = new kFZ(CollectionName, path.j(), Settings.SlaveOk);
			// A synthetic source with one column per key lets the projection be built the same way
			// as for a query. The separator here is fixed at '.' and ignores PeriodsSeparator.
			PlanNode plan = PlanHelpers.BuildSource(keys, path);
			Projection = new kWA(Settings, kFi.j(plan.Mu(), '.'));
			request.E = Materializer.tc();
			request.Y = Materializer.tz();
			return new kFS(keys, new kFT(Session, request, Projection), Config);
		}
	}
	internal sealed class PlanHelpers
	{
		/// <summary>
		/// Builds an Sl node with a null xl argument whose column list holds one mu per key, named
		/// from key.o(), in key order, and sets path on it. An empty key array gives a node with no
		/// columns.
		/// </summary>
		public static PlanNode BuildSource(KeyInfo[] keys, SP path)
		{
			Sl node = new Sl((xl)null);
			ResultSet<iZ> columns = new ResultSet<iZ>();
			foreach (KeyInfo key in keys)
			{
				columns.Add(new mu(key.o()));
			}
			node.bt(columns);
			node.bh(path);
			return node;
		}
		/// <summary>
		/// Joins the parts in order with the separator between them. The separator is appended only
		/// when builder.p() is positive, so none is placed ahead of the first part.
		/// </summary>
		public static SP JoinPath(StringList<string> parts, string separator)
		{
			StringBuilderWrapper builder = new StringBuilderWrapper();
			StringEnumerator<string> enumerator = parts.o();
			try
			{
				while (enumerator.MoveNext())
				{
					string part = enumerator.Current;
					if (builder.p() > 0)
					{
						builder.uq(separator);
					}
					builder.uq(part);
				}
			}
			finally
			{
				// The enumerator is disposed in finally, as a foreach would do, even when
				// appending throws.
				if (enumerator != null)
				{
					((System.IDisposable)enumerator).Dispose();
				}
			}
			return new SP(builder.ToString());
		}
	}
	/// <summary>
	/// Works like ScanStatementHandler, but the path joins every part of Table.A() with
	/// PeriodsSeparator and goes through a kWm mapping. The request's second argument comes from
	/// mapping.buw, and kWB is built from mapping.t and the shape's i and Q.
	/// </summary>
	internal sealed class GroupedScanHandler : StatementHandlerBase
	{
		private readonly kWF Table;
		protected internal GroupedScanHandler(IConnectionContext config, Session session, kWF table) : base(config, session, null, null)
		{
			Table = table;
		}
		protected internal override DataReader CreatePlan()
		{
			Materializer = new kVu(Config, Settings, Session, Table);
			kVx selector = new kWl(Session, Config.Pf(), Table);
			KeyInfo[] keys = selector.Wv(CollectionName, Table);
			SP path = PlanHelpers.JoinPath(Table.A(), Settings.PeriodsSeparator);
			kWm mapping = kWm.m(path);
			kFZ request = new kFZ(CollectionName, mapping.buw, Settings.SlaveOk);
			// The shape is taken from the same kind of synthetic source the scan handler uses.
			kWS shape = kWS.g(PlanHelpers.BuildSource(keys, path));
			Projection = new kWB(Settings, mapping.t, shape.i, shape.Q);
			request.E = Materializer.tc();
			request.Y = Materializer.tz();
			return new kFS(keys, new kFT(Session, request, Projection), Config);
		}
	}
	/// <summary>
	/// Runs a single write, adding an _id when required, and reads the first write error from the
	/// reply. It returns a kWQ over Results, whose single row holds the _id unless an error cleared
	/// it.
	/// </summary>
	internal sealed class WriteStatementHandler : StatementHandlerBase
	{
		/// <summary>
		/// Results has a single _id key, and its row is added in CreatePlan.
		/// </summary>
		private readonly kWo Results = new kWo(new KeyInfo[]
		{
			new KeyInfo(0, new KeyInfo("_id", 16, 2000))
		});
		/// <summary>
		/// IdKey is attached to a generated _id column through IdMetadata. Its numeric arguments
		/// match those used for Results.
		/// </summary>
		private static KeyInfo IdKey = new KeyInfo(0, "_id", null, null, null, null, "_id", "_id", 16, 2000, 0, 0, "bson:ObjectId", false, false, false, false, false, false, false, null, null, null);
		private static md IdMetadata = new md(IdKey);
		protected internal WriteStatementHandler(IConnectionContext config, Session session, PlanNode source, CommandParameters options) : base(config, session, source, options)
		{
		}
		protected internal override DataReader CreatePlan()
		{
			bool hasId = false;
			iZ idColumn = null;
			// The scan stops at the first column whose name matches _id under DataHelper.dd, so
			// later matches are not seen.
			iE<iZ> enumerator = Source.Mu().o();
			try
			{
				while (enumerator.MoveNext())
				{
					iZ column = enumerator.Current;
					if (DataHelper.dd("_id", column.j()))
					{
						hasId = true;
						idColumn = column;
						break;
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
			// A new literal string column is appended only when the source has no _id and
			// GenerateId is set. It is added before tt receives the source, and the source itself
			// is changed, so the caller's plan keeps the column.
			if (!hasId && Settings.GenerateId)
			{
				string id = kFo.U();
				idColumn = new mu("_id", new JR(new JV(JY.String, id)));
				idColumn.g(IdMetadata);
				Source.Mu().Add(idColumn);
			}
			Materializer = new kVm(Config, Settings, new ColumnInfo[0]);
			Materializer.tt(Source);
			// Every write and command handler in this file builds its request with kYC.Y and sets
			// t to -1.
			kFZ request = new kFZ(CollectionName, kYC.Y, Settings.SlaveOk);
			request.t = -1;
			request.E = Materializer.tc();
			request.Y = Materializer.tz();
			// The row gets an _id value only when one was found or generated. Otherwise it is
			// added without one.
			ColumnInfo row = PZ.K();
			if (idColumn != null)
			{
				row.WJ("_id", idColumn.Mf().MY().H(""));
			}
			Results.y.Add(row);
			// The projection lists five fields, so th(2), th(3) and th(4) below are
			// writeErrors.0.index, code and errmsg. The values ok and n, at positions 0 and 1, are
			// not read.
			kWk projection = new kWA(Settings, kFi.N("ok, n, writeErrors.0.index, writeErrors.0.code, writeErrors.0.errmsg", "ok, n, writeErrors.0.index, writeErrors.0.code, writeErrors.0.errmsg"));
			kFT reader = new kFT(Session, request, projection);
			reader.qE();
			// Each value is cast to string, so it must be a string or null.
			string errorIndex = (string)reader.th(2);
			string errorCode = (string)reader.th(3);
			string errorMessage = (string)reader.th(4);
			reader.qn();
			// When DataHelper.dQ returns false for the index, the formatted message goes to
			// Session.Wz and Results.y is cleared before the kWQ is built.
			if (!DataHelper.dQ(errorIndex))
			{
				string format = "Error Message: index:{0}, code:{1}, errmsg: \"{2}\".";
				object[] values = new object[] { errorIndex, errorCode, errorMessage };
				Session.Wz(kYk.g(format, values), 0);
				Results.y.Clear();
			}
			return new kWQ(Results);
		}
	}
	/// <summary>
	/// Sends one row built from the source's columns and returns a kWQ over Results, whose key
	/// array is empty. The ok and n in the reply are not inspected.
	/// </summary>
	internal sealed class ValuesInsertHandler : StatementHandlerBase
	{
		private readonly kWo Results = new kWo(new KeyInfo[0]);
		protected internal ValuesInsertHandler(IConnectionContext config, Session session, PlanNode source, CommandParameters options) : base(config, session, source, options)
		{
		}
		protected internal override DataReader CreatePlan()
		{
			ColumnInfo row = PZ.K();
			iE<iZ> enumerator = Source.Mu().o();
			try
			{
				while (enumerator.MoveNext())
				{
					iZ column = enumerator.Current;
					// Each column name goes through DataHelper.du and each value through
					// N().H(""), in column order, so two columns with the same name reach row.WJ
					// twice.
					string name = DataHelper.du(column.j());
					JV value = column.N();
					row.WJ(name, value.H(""));
				}
			}
			finally
			{
				if (enumerator != null)
				{
					((System.IDisposable)enumerator).Dispose();
				}
			}
			// Unlike the cache-backed handlers, the row passed to kVE is the one just built, not
			// one read from the cache.
			Materializer = new kVE(Config, Settings, new ColumnInfo[] { row });
			Materializer.tt(Source);
			kFZ request = new kFZ(CollectionName, kYC.Y, Settings.SlaveOk);
			request.t = -1;
			request.E = Materializer.tc();
			request.Y = Materializer.tz();
			kWk projection = new kWA(Settings, kFi.N("ok, n", "ok, n"));
			kFT reader = new kFT(Session, request, projection);
			reader.qE();
			reader.qn();
			return new kWQ(Results);
		}
	}
	/// <summary>
	/// Writes the rows held in the cache under the statement's table name, optionally giving each
	/// row a fresh _id. It then collects write errors and passes the rows and errors, with the
	/// cache, to kFW.g.
	/// </summary>
	internal sealed class InsertResultHandler : StatementHandlerBase
	{
		private readonly Fg Cache;
		private readonly kWo Results = new kWo(new KeyInfo[0]);
		protected internal InsertResultHandler(IConnectionContext config, Session session, PlanNode source) : base(config, session, source, new CommandParameters())
		{
			// Config must be a CacheHost or this throws InvalidCastException. The same holds for
			// every cache-backed handler here.
			Cache = ((CacheHost)Config).y();
		}
		protected internal override DataReader CreatePlan()
		{
			// Cache.H receives the LastResultInfo key before the rows are read, as in every
			// cache-backed handler in this file.
			Cache.H("LastResultInfo");
			mS statement = (mS)Source;
			string tableName = statement.i().V();
			ColumnInfo[] rows = Cache.e(tableName);
			// When GenerateId is set and the source has no _id column, every cached row receives
			// its own kFo.U() value. An _id column without a value is appended before tt receives
			// the source. Here the values live in the rows, whereas WriteStatementHandler puts the
			// value in the column.
			if (Settings.GenerateId)
			{
				bool hasId = false;
				iE<iZ> enumerator = Source.Mu().o();
				try
				{
					while (enumerator.MoveNext())
					{
						iZ column = enumerator.Current;
						if (DataHelper.dd("_id", column.j()))
						{
							hasId = true;
							break;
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
				if (!hasId)
				{
					foreach (ColumnInfo row in rows)
					{
						row.WJ("_id", kFo.U());
					}
					iZ idColumn = new mu("_id");
					Source.Mu().Add(idColumn);
				}
			}
			Materializer = new kVm(Config, Settings, rows);
			Materializer.tt(Source);
			kFZ request = new kFZ(CollectionName, kYC.Y, Settings.SlaveOk);
			request.t = -1;
			request.E = Materializer.tc();
			request.Y = Materializer.tz();
			// The error columns are described by parsing this query with CacheCommand.p, and the
			// mapping for $cmd.writeErrors supplies the t passed to kWB.
			string errorQuery = "SELECT index, code, errmsg FROM [$cmd.writeErrors]";
			kWS shape = kWS.g(CacheCommand.p(errorQuery).V());
			kWm mapping = kWm.m(new SP("$cmd.writeErrors"));
			kWk projection = new kWB(Settings, mapping.t, shape.i, shape.Q);
			kFT reader = new kFT(Session, request, projection);
			StringList<ColumnInfo> errors = new StringList<ColumnInfo>();
			// kFW.A receives the session, the reader and the errors list before qn is called on
			// the reader. The same list is then passed with the rows to kFW.g.
			kFW.A(Session, reader, errors);
			reader.qn();
			kFW.g(Cache, rows, errors);
			return new kWQ(Results);
		}
	}
	/// <summary>
	/// Follows the same flow as InsertResultHandler, but without _id generation and with kVE
	/// instead of kVm as the materializer.
	/// </summary>
	internal sealed class WriteErrorsResultHandler : StatementHandlerBase
	{
		private readonly Fg Cache;
		private readonly kWo Results = new kWo(new KeyInfo[0]);
		protected internal WriteErrorsResultHandler(IConnectionContext config, Session session, PlanNode source) : base(config, session, source, new CommandParameters())
		{
			Cache = ((CacheHost)Config).y();
		}
		protected internal override DataReader CreatePlan()
		{
			Cache.H("LastResultInfo");
			mS statement = (mS)Source;
			string tableName = statement.i().V();
			ColumnInfo[] rows = Cache.e(tableName);
			Materializer = new kVE(Config, Settings, rows);
			Materializer.tt(Source);
			kFZ request = new kFZ(CollectionName, kYC.Y, Settings.SlaveOk);
			request.t = -1;
			request.E = Materializer.tc();
			request.Y = Materializer.tz();
			string errorQuery = "SELECT index, code, errmsg FROM [$cmd.writeErrors]";
			kWS shape = kWS.g(CacheCommand.p(errorQuery).V());
			kWm mapping = kWm.m(new SP("$cmd.writeErrors"));
			kWk projection = new kWB(Settings, mapping.t, shape.i, shape.Q);
			kFT reader = new kFT(Session, request, projection);
			StringList<ColumnInfo> errors = new StringList<ColumnInfo>();
			kFW.A(Session, reader, errors);
			reader.qn();
			kFW.g(Cache, rows, errors);
			return new kWQ(Results);
		}
	}
	/// <summary>
	/// Sends a command built by a kVS materializer with no rows and returns a kWQ over Results,
	/// whose key array is empty. The reply is read past with qE, and ok and n are not checked.
	/// </summary>
	internal sealed class CommandOkHandler : StatementHandlerBase
	{
		private readonly kWo Results = new kWo(new KeyInfo[0]);
		protected internal CommandOkHandler(IConnectionContext config, Session session, PlanNode source, CommandParameters options) : base(config, session, source, options)
		{
		}
		protected internal override DataReader CreatePlan()
		{
			Materializer = new kVS(Config, Settings, new ColumnInfo[0]);
			Materializer.tt(Source);
			kFZ request = new kFZ(CollectionName, kYC.Y, Settings.SlaveOk);
			request.t = -1;
			request.E = Materializer.tc();
			request.Y = Materializer.tz();
			kWk projection = new kWA(Settings, kFi.N("ok, n", "ok, n"));
			kFT reader = new kFT(Session, request, projection);
			reader.qE();
			reader.qn();
			return new kWQ(Results);
		}
	}
	/// <summary>
	/// Works like CommandOkHandler, but the rows come from the cache under the ml statement's
	/// N().V() name. Afterwards kFW.g receives them with an empty error list.
	/// </summary>
	internal sealed class ExecuteCommandHandler : StatementHandlerBase
	{
		private readonly Fg Cache;
		private readonly kWo Results = new kWo(new KeyInfo[0]);
		protected internal ExecuteCommandHandler(IConnectionContext config, Session session, PlanNode source) : base(config, session, source, new CommandParameters())
		{
			Cache = ((CacheHost)Config).y();
		}
		protected internal override DataReader CreatePlan()
		{
			Cache.H("LastResultInfo");
			ml statement = (ml)Source;
			ColumnInfo[] rows = Cache.e(statement.N().V());
			Materializer = new kVS(Config, Settings, rows);
			Materializer.tt(Source);
			kFZ request = new kFZ(CollectionName, kYC.Y, Settings.SlaveOk);
			request.t = -1;
			request.E = Materializer.tc();
			request.Y = Materializer.tz();
			kWk projection = new kWA(Settings, kFi.N("ok, n", "ok, n"));
			kFT reader = new kFT(Session, request, projection);
			reader.qE();
			reader.qn();
			kFW.g(Cache, rows, new StringList<ColumnInfo>());
			return new kWQ(Results);
		}
	}
	/// <summary>
	/// Adds one PZ.K() entry to Results.y for each unit of the reply's n, and none when ok is not
	/// 1.
	/// </summary>
	internal sealed class RowInsertHandler : StatementHandlerBase
	{
		private readonly kWo Results = new kWo(new KeyInfo[0]);
		protected internal RowInsertHandler(IConnectionContext config, Session session, PlanNode source, CommandParameters options) : base(config, session, source, options)
		{
		}
		protected internal override DataReader CreatePlan()
		{
			Materializer = new kVJ(Config, Settings, new ColumnInfo[0]);
			Materializer.tt(Source);
			kFZ request = new kFZ(CollectionName, kYC.Y, Settings.SlaveOk);
			request.t = -1;
			request.E = Materializer.tc();
			request.Y = Materializer.tz();
			kWk projection = new kWA(Settings, kFi.N("ok, n", "ok, n"));
			kFT reader = new kFT(Session, request, projection);
			reader.qE();
			// Both reply values are cast to string and passed through ProviderOptions.ans.s before
			// the int cast. For ok 1 and n 3, the loop adds three entries. For ok 0, or n at or
			// below zero, it adds none.
			int ok = (int)ProviderOptions.ans.s((string)reader.th(0), 11, 255);
			int count = (int)ProviderOptions.ans.s((string)reader.th(1), 11, 255);
			if (ok == 1)
			{
				for (int index = 0; index < count; index++)
				{
					Results.y.Add(PZ.K());
				}
			}
			reader.qn();
			return new kWQ(Results);
		}
	}
	/// <summary>
	/// Works like ExecuteCommandHandler, but the source is an SJ whose r().V() names the cached
	/// rows, and kVJ is the materializer.
	/// </summary>
	internal sealed class ListResultHandler : StatementHandlerBase
	{
		private readonly Fg Cache;
		private readonly kWo Results = new kWo(new KeyInfo[0]);
		protected internal ListResultHandler(IConnectionContext config, Session session, PlanNode source) : base(config, session, source, new CommandParameters())
		{
			Cache = ((CacheHost)Config).y();
		}
		protected internal override DataReader CreatePlan()
		{
			Cache.H("LastResultInfo");
			SJ statement = (SJ)Source;
			ColumnInfo[] rows = Cache.e(statement.r().V());
			Materializer = new kVJ(Config, Settings, rows);
			Materializer.tt(Source);
			kFZ request = new kFZ(CollectionName, kYC.Y, Settings.SlaveOk);
			request.t = -1;
			request.E = Materializer.tc();
			request.Y = Materializer.tz();
			kWk projection = new kWA(Settings, kFi.N("ok, n", "ok, n"));
			kFT reader = new kFT(Session, request, projection);
			reader.qE();
			reader.qn();
			kFW.g(Cache, rows, new StringList<ColumnInfo>());
			return new kWQ(Results);
		}
	}
	/// <summary>
	/// Sends a command built by kVN from the source alone, with no rows passed in, and returns a
	/// kWQ over Results, whose key array is empty. The reply is read past and not checked.
	/// </summary>
	internal sealed class CommandOnlyHandler : StatementHandlerBase
	{
		private readonly kWo Results = new kWo(new KeyInfo[0]);
		protected internal CommandOnlyHandler(IConnectionContext config, Session session, PlanNode source) : base(config, session, source, new CommandParameters())
		{
		}
		protected internal override DataReader CreatePlan()
		{
			Materializer = new kVN(Config, Settings);
			Materializer.tt(Source);
			kFZ request = new kFZ(CollectionName, kYC.Y, Settings.SlaveOk);
			request.t = -1;
			request.E = Materializer.tc();
			request.Y = Materializer.tz();
			kWk projection = new kWA(Settings, kFi.N("ok, n", "ok, n"));
			kFT reader = new kFT(Session, request, projection);
			reader.qE();
			reader.qn();
			return new kWQ(Results);
		}
	}
}
