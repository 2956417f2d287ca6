/*
 * Manages one connection's properties, its open and close sequence, and the metadata lookups made
 * through it. Settings go through i() into the property map P, and the option snapshot e reads
 * them lazily until a property change marks it stale. Open runs a fixed sequence: extensions,
 * settings files, location, token store, dialect, permissions, logging, provider, transport
 * connect and default catalog/schema. Metadata calls go to a provider chain built once by
 * GetMetadataProvider, with logging, optional caches, an interceptor and user-defined views
 * wrapped around the base provider, and then filter the results with ke filters. Close resets that
 * state in KO, and ConnectionStringWriter renders P with flags that skip or mask keys.
 */
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System;
namespace rxo220u
{
	internal class tB : XV, Xl, XQ
	{
		/// <summary>
		/// Process-wide set of bulk feature names, built once by Dg under syncRoot and shared by
		/// every instance; it is never rebuilt afterwards.
		/// </summary>
		private static clp<string, bool> bulkFeatures;
		protected internal eW M;
		public int o = -1;
		/// <summary>
		/// Property values keyed by the name after pO.Wh and whitespace removal, as i() writes
		/// them. KO replaces the map with an empty one on close, so no property survives a close.
		/// </summary>
		protected internal clp<string, object> P = new clp<string, object>();
		/// <summary>
		/// Holds the parsed connection string given to the constructor. It also supplies the
		/// provider type (S), the dialect type (m), the cultures set in Open and the j() test that
		/// turns off user-defined views and metadata caching.
		/// </summary>
		protected internal uV s = new uV();
		/// <summary>
		/// Lazily loaded snapshot of option values; Y(this) loads it once, and i() calls T() for
		/// every key not starting with "_", which forces a reload on the next read.
		/// </summary>
		protected internal tB.Az e;
		private string instanceId = uM.m();
		/// <summary>
		/// Process-unique id from BO(); written as the first field of every log line and returned
		/// for the "_userconnection" lookup.
		/// </summary>
		private string connectionId = null;
		/// <summary>
		/// Set only as the last step of Open and cleared in KO. Before then, Is/IW apply default
		/// fallbacks and OO builds a fresh dialect on every call.
		/// </summary>
		private bool opened = false;
		/// <summary>
		/// Base data provider, created lazily by Iy, EnsureProvider or TransportConnect and dropped
		/// on close; it stays null if creation threw in Iy or EnsureProvider.
		/// </summary>
		private dd provider;
		/// <summary>
		/// Wrapped provider chain built once by GetMetadataProvider and reused for all metadata
		/// queries until KO clears it.
		/// </summary>
		private dd metadataProvider;
		/// <summary>
		/// Dialect built during Open; OO returns it only while opened is true.
		/// </summary>
		private hl dialect;
		private JQ eventSink = null;
		private Ou logger;
		private fW logFactory = null;
		private Jn notifier = null;
		private JJt profile = null;
		/// <summary>
		/// Empty-value and null-value modes; LoadValueModes replaces them only when the
		/// emptyvaluemode or nullvaluemode property is present.
		/// </summary>
		internal fS D = fS.r;
		internal fS bda = fS.H;
		protected internal MB bbx;
		private JcQ commandRegistry;
		private bool inUse = false;
		private eS metadataEditor;
		private Xh cacheManager;
		private JV jobContext;
		private JXI quoting;
		/// <summary>
		/// Permission bitmask: every bit set until LoadPermissions computes it during Open, and
		/// reset to all bits in KO.
		/// </summary>
		private uint permissions;
		/// <summary>
		/// Used by i() to strip every whitespace run from keys, so a name written with spaces, such
		/// as "Cache Schema", is stored without them.
		/// </summary>
		private System.Text.RegularExpressions.Regex whitespace = new System.Text.RegularExpressions.Regex("\\s+");
		private OO expressionContext;
		private JYd functionRegistry;
		private OY extensionColumns = null;
		private Gc valueParser = null;
		private Gc valueFormatter = null;
		private JJu serviceRegistry = null;
		private tB.ExtensionSet extensions = null;
		private JQM metadataNames = null;
		private string tagValue = null;
		private string cachedCatalog = null;
		private string label = null;
		private string cachedSchema = null;
		private string userViewsFile = null;
		private JGQ productInfo = null;
		/// <summary>
		/// Parsed HideProperties list cached by jt and cleared in KO; an empty array means the
		/// property was blank.
		/// </summary>
		private string[] hiddenProperties = null;
		/// <summary>
		/// Static and shared by all instances: when set through w, Open asks it for the token store
		/// instead of building one with CreateTokenStore.
		/// </summary>
		private static kX tokenStoreFactory = null;
		/// <summary>
		/// Token store created during Open; V() returns null before the first open.
		/// </summary>
		private kQ tokenStore = null;
		public tB() : this(null)
		{
		}
		/// <summary>
		/// Sets up the parts needed before any property is read: the id, the eW helper, the
		/// function registry and the parsed connection string. A null connectionString is passed
		/// through to s.O unchanged.
		/// </summary>
		public tB(string connectionString)
			: base()
		{
			connectionId = BO();
			this.M = new eW(this);
			functionRegistry = new JYd((XV)this);
			expressionContext = null;
			s.O(connectionString);
			e = new tB.Az();
			// All bits set means every permission check through js passes until LoadPermissions
			// narrows the mask during Open.
			permissions = unchecked((uint)-1);
		}
		/// <summary>
		/// After ResolveDefaultCatalogAndSchema has run, the cached value is returned. Before that,
		/// ResolveCatalog(opened) recomputes it on every call and, while not open, applies the
		/// default fallbacks.
		/// </summary>
		public string Is()
		{
			string catalog;
			if (cachedCatalog != null)
			{
				catalog = cachedCatalog;
			}
			else
			{
				catalog = ResolveCatalog(opened);
			}
			return catalog;
		}
		/// <summary>
		/// Mirrors Is for the schema: cachedSchema after open, else ResolveSchema(opened), which
		/// falls back to IV.BO(this) only while not open.
		/// </summary>
		public string IW()
		{
			string schema;
			if (cachedSchema != null)
			{
				schema = cachedSchema;
			}
			else
			{
				schema = ResolveSchema(opened);
			}
			return schema;
		}
		public bool O()
		{
			return opened;
		}
		/// <summary>
		/// Public open: runs Open, then logs the product version, edition, masked connection string
		/// and log environment variables. On failure it logs at level 0, tears down through Hk and
		/// rethrows Af as is, wrapping any other exception in Af.
		/// </summary>
		public virtual void Hu()
		{
			ckS message = new ckS();
			string edition = s.G();
			try
			{
				Open();
			}
			catch (System.Exception ex)
			{
				message.Mg("Failed to open Excel connection. Version: [" + "22.0.8322.0" + "].");
				if (!pO.YF(edition))
				{
					message.Mg(" Edition: [" + edition + "].");
				}
				// Ip masks the connection string according to the Hide/Mask properties before it
				// reaches the log.
				g(message.ToString(), 0, "INFO", "Connec");
				g("Connection String: " + Ip(), 0, "INFO", "Connec");
				jO("EVDEFEN_LOG_FILE");
				jO("EVDEFEN_LOG_VERBOSITY");
				// Open sets opened only as its last step, so after a failure opened is still
				// false; Hk then skips TransportDisconnect and KO and only logs the close and
				// releases the logger.
				Hk();
				if (ex is Af)
				{
					throw;
				}
				throw new Af("ConnectionException", ckk.i(ex), ex);
			}
			message.Mg(GY.Y("Opened {0} connection. Version: {1}.", new object[2]
				{
					"Excel",
					"22.0.8322.0"
				}));
			if (!pO.YF(edition))
			{
				message.Mg(" ").Mg(GY.Y("Edition: [{0}].", new object[1] { edition }));
			}
			g(message.ToString(), 1, "INFO", "Connec");
			g(GY.Y("Connection String: {0}", new object[1] { Ip() }), 1, "INFO", "Connec");
			jO("EVDEFEN_LOG_FILE");
			jO("EVDEFEN_LOG_VERBOSITY");
			// Extra environment lines from pO.R(3) are logged one per entry at level 1.
			string[] lines = pO.R(3);
			for (int i = 0; i < lines.Length; i++)
			{
				string line = lines[i];
				g(line, 1, "INFO", "Connec");
			}
			// With ConnectOnOpen set, K() runs an extra connect call on the Ia() chain after
			// Open's own transport connect.
			if (Ws("ConnectOnOpen", false))
			{
				K();
			}
		}
		/// <summary>
		/// Closes only an opened connection: TransportDisconnect logs and swallows its own errors,
		/// then KO resets the state. Anything KO throws is logged and wrapped in Af before the
		/// logger is released.
		/// </summary>
		public virtual void Hk()
		{
			try
			{
				if (opened)
				{
					TransportDisconnect();
					KO();
				}
			}
			catch (System.Exception ex)
			{
				g("Failed to close Excel connection. " + pO.Fh(ex), 1, "INFO", "Connec");
				throw new Af("ConnectionException", ckk.i(ex), ex);
			}
			g(GY.Y("Closed {0} connection", new object[1] { "Excel" }), 1, "INFO", "Connec");
			// An Ok logger is told to finish through G() before the reference is dropped, so IH
			// returns null until ConfigureLogging runs again.
			if (logger != null)
			{
				if (logger is Ok)
				{
					(logger as Ok).G();
				}
				logger = null;
			}
		}
		/// <summary>
		/// Calls sF on the Ia() chain, which includes the user-defined views wrapper when a views
		/// file is configured. Errors are logged at level 1; Af is rethrown and anything else is
		/// wrapped.
		/// </summary>
		public void K()
		{
			dd current = Ia();
			try
			{
				current.sF();
			}
			catch (System.Exception ex)
			{
				WL(ex, 1);
				if (ex is Af)
				{
					throw;
				}
				throw new Af("ConnectionException", ckk.i(ex), ex);
			}
		}
		/// <summary>
		/// Walks the provider chain inward through su() and calls n() on the first ut found, then
		/// stops. Errors, including a null provider from Iy, surface as Af.
		/// </summary>
		public void Ig()
		{
			dd current = Iy();
			try
			{
				while (current.su() != null)
				{
					if (current is ut)
					{
						((ut)current).n();
						break;
					}
					current = current.su();
				}
			}
			catch (System.Exception ex)
			{
				throw new Af("ConnectionException", ckk.i(ex), ex);
			}
		}
		private bool IsExternalToken(string value)
		{
			return !pO.YF(value) && value.StartsWith("externalToken://");
		}
		private string GetTokenStoreContext()
		{
			string source = null;
			string token = null;
			string[] properties = jK((JOt)38);
			if (properties != null)
			{
				// Setting 38 is a flat array of pairs: the even index is a store key (used by
				// CreateTokenStore) and the odd index is the property name read here.
				for (int i = 0; i < properties.Length; i = i + 2)
				{
					string property = properties[i + 1];
					// K() reads only the property map (and _userconnection), unlike DJ below,
					// which can also resolve _defaultlocation.
					string value = K(property);
					if (IsExternalToken(value))
					{
						if (pO.YF(token))
						{
							source = property;
							token = value;
						}
						else if (!token.Equals(value))
						{
							throw GJ.b("ConnectionException", "externalToken:// properties '{0}' and '{1}' have different values", new object[2] { source, property });
						}
					}
				}
			}
			// The two fixed property names are checked after the setting-38 list, so their name
			// appears as the second one in a mismatch message.
			string credentials = DJ("credentialslocation");
			if (IsExternalToken(credentials))
			{
				if (pO.YF(token))
				{
					source = "credentialslocation";
					token = credentials;
				}
				else if (!token.Equals(credentials))
				{
					throw GJ.b("ConnectionException", "externalToken:// properties '{0}' and '{1}' have different values", new object[2] { source, "credentialslocation" });
				}
			}
			string oauthSettings = DJ("OAuthSettingsLocation");
			if (IsExternalToken(oauthSettings))
			{
				if (pO.YF(token))
				{
					source = "OAuthSettingsLocation";
					token = oauthSettings;
				}
				else if (!token.Equals(oauthSettings))
				{
					throw GJ.b("ConnectionException", "externalToken:// properties '{0}' and '{1}' have different values", new object[2] { source, "OAuthSettingsLocation" });
				}
			}

			// A null token is passed to pO.Qf with an empty string as the other argument.
			return pO.Qf(token, "");
		}
		/// <summary>
		/// Maps store keys to configured locations: each setting-38 pair whose property is
		/// non-blank, plus "credentials" and "oauth" for the two fixed properties. Blank properties
		/// are left out, and the map goes to a new JQu bound to this connection.
		/// </summary>
		private kQ CreateTokenStore()
		{
			clp<string, string> locations = new clp<string, string>();
			string[] properties = jK((JOt)38);
			if (properties != null)
			{
				for (int i = 0; i < properties.Length; i = i + 2)
				{
					string property = properties[i + 1];
					string value = DJ(property);
					if (!pO.YF(value))
					{
						// The even-index entry of the pair becomes the map key, and the value is
						// the property's current text.
						locations.HJ(properties[i], value);
					}
				}
			}
			string credentials = DJ("credentialslocation");
			if (!pO.YF(credentials))
			{
				locations.HJ("credentials", credentials);
			}
			string oauthSettings = DJ("OAuthSettingsLocation");
			if (!pO.YF(oauthSettings))
			{
				locations.HJ("oauth", oauthSettings);
			}
			return new JQu(this, locations);
		}
		public kQ V()
		{
			return tokenStore;
		}
		/// <summary>
		/// Static setter: the factory applies to every connection opened afterwards, including ones
		/// already constructed.
		/// </summary>
		public static void w(kX factory)
		{
			tokenStoreFactory = factory;
		}
		/// <summary>
		/// Lists property descriptors for a kind, "ado" when blank, from the row reader
		/// rxo220u.f.G; a null reader yields an empty array. Rows are read by column index, and
		/// rows whose column 8 fails pO.QE are skipped.
		/// </summary>
		public static RG[] O(string kind)
		{
			if (pO.YF(kind))
			{
				kind = "ado";
			}
			Ol reader = rxo220u.f.G(kind);
			if (reader == null)
			{
				return new RG[0];
			}
			JQl<RG> result = new JQl<RG>();
			while (reader.h())
			{
				string required = reader.w(6);
				string length = reader.w(11);
				string maxLength = reader.w(10);
				string supported = reader.w(8);
				// The supported column decides inclusion; the other parsed values below only fill
				// fields of the descriptor.
				if (!pO.QE(supported, false))
				{
					continue;
				}
				bool isRequired = false;
				if (!pO.YF(required))
				{
					try
					{
						isRequired = pO.QH(required, false);
					}
					catch (System.Exception)
					{
					}
				}
				// Size starts at 255; a blank length column, or one that throws while parsing,
				// leaves it at 255.
				int size = 255;
				if (!pO.YF(length))
				{
					try
					{
						size = pO.Qw(length, 255);
					}
					catch (System.Exception)
					{
					}
				}
				// Max size starts at 65535 and is replaced only when column 10 is non-blank and
				// parses without throwing.
				int maxSize = 65535;
				if (!pO.YF(maxLength))
				{
					try
					{
						maxSize = pO.Qw(maxLength, 255);
					}
					catch (System.Exception)
					{
					}
				}
				result.Add(new RG(reader.w(0), reader.w(7), reader.w(1), reader.w(2), reader.w(3), reader.w(5), reader.w(4), reader.w(15), reader.w(16), reader.w(17), isRequired, size, maxSize));
			}
			// Sorted with RG.C before conversion, so the output order does not depend on the order
			// of the rows.
			result.b(new System.Comparison<RG>(RG.C));
			return result.A(typeof(RG));
		}
		/// <summary>
		/// Catalog list. With setting 142 or s.j(), the metadata chain answers. Otherwise, when
		/// ReturnCatalog (e.h) is on, it returns the single catalog from Is() plus any catalogs the
		/// user-defined views add; when it is off, it returns an empty array.
		/// </summary>
		public JOd[] II()
		{
			if (WH((JOt)142, false) || s.j())
			{
				return GetMetadataProvider().sJ();
			}
			e.Y(this);
			// e.Y(this) just ran, so e.h reflects the current ReturnCatalog property.
			if (e.h)
			{
				JOd[] catalogs = new JOd[1];
				catalogs[0] = new JOd(Is(), null);
				JOd[] viewCatalogs = null;
				if (!s.j() && !pO.YF(OX()))
				{
					uA views = new uA(this, null);
					// A UserDefinedViewsStore object, when present, is added to the views source
					// before the file from OX(), so the store's entries come first.
					if (Y("UserDefinedViewsStore") != null)
					{
						object store = Y("UserDefinedViewsStore");
						views.d(new uQ(this, store));
					}
					views.d(ud.R(this, OX()));
					if (views.O())
					{
						viewCatalogs = views.b();
					}
				}
				if (viewCatalogs != null)
				{
					Re merged = new Re(catalogs);
					for (int i = 0; i < viewCatalogs.Length; i++)
					{
						JOd catalog = viewCatalogs[i];
						// A view catalog is merged only when no entry with the same name, as found
						// by Re.j, already exists, so the connection's own catalog keeps its
						// place.
						if (merged.j(catalog.m()) == -1)
						{
							merged.S(catalog);
						}
					}
					return merged.p();
				}
				return catalogs;
			}
			// ReturnCatalog is off, so no catalog is reported at all.
			return new JOd[0];
		}
		/// <summary>
		/// Schema list. Unless setting 137, a blank catalog defaults to Is(). With setting 143 or
		/// s.j(), the chain answers, filtered by the comma-separated BrowsAbleSchemas list.
		/// Otherwise it builds one schema entry and merges in the view schemas.
		/// </summary>
		public JGl[] DF(string catalog)
		{
			// Setting 137 keeps a blank catalog blank, so the provider sees exactly what the
			// caller passed.
			if (!jE((JOt)137))
			{
				if (pO.YF(catalog) && !pO.YF(Is()))
				{
					catalog = Is();
				}
			}
			if (WH((JOt)143, false) || s.j())
			{
				JGl[] schemas = GetMetadataProvider().sX(catalog);
				// A schema is kept when any BrowsAbleSchemas entry matches its name under pO.QN.
				// For example, "Sales,HR" keeps only those two names from the provider's list.
				if (!pO.YF(e.L))
				{
					string[] browsable = pO.bE(e.L, ",");
					JlG filtered = new JlG();
					for (int i = 0; i < schemas.Length; i++)
					{
						JGl schema = schemas[i];
						for (int k = 0; k < browsable.Length; k++)
						{
							if (pO.QN(browsable[k], schema.K()))
							{
								filtered.S(schema);
							}
						}
					}
					return filtered.R();
				}
				return schemas;
			}
			e.Y(this);
			// With setting 4 the schema comes from IW(), which considers the profile-derived
			// schema; otherwise it is the default from IV.BO(this).
			string schemaName = WH((JOt)4, false) ? IW() : rxo220u.IV.BO(this);
			if (e.bdy)
			{
				schemaName = pO.WD(schemaName);
			}
			JGl[] result = new JGl[1];
			// ReturnCatalog/ReturnSchema off turns the respective part into null rather than
			// removing the entry.
			result[0] = new JGl(e.h ? catalog : null, e.W ? schemaName : null, null);
			JGl[] viewSchemas = null;
			if (!s.j() && !pO.YF(OX()))
			{
				uA views = new uA(this, null);
				if (Y("UserDefinedViewsStore") != null)
				{
					object store = Y("UserDefinedViewsStore");
					views.d(new uQ(this, store));
				}
				views.d(ud.R(this, OX()));
				if (views.O())
				{
					viewSchemas = views.G();
				}
			}
			if (viewSchemas != null)
			{
				JlG merged = new JlG(result);
				foreach (JGl schema in viewSchemas)
				{
					if (merged.l(schema.V(), schema.K()) == -1)
					{
						merged.S(schema);
					}
				}
				return merged.R();
			}
			return result;
		}
		/// <summary>
		/// Tables of the table types from OQ().oB() with fixed options: o true means t adds no 1001
		/// filter, T false skips result.q(), and M false keeps the query to the exact values
		/// passed.
		/// </summary>
		public virtual JGM[] sg(string catalog, string schema, string table)
		{
			Ru options = new Ru();
			options.M = false;
			options.o = true;
			options.T = false;
			options.V = false;
			JQM names = OQ();
			return t(catalog, schema, table, names.oB(), options);
		}
		/// <summary>
		/// Same preset as sg, but over the view types from OQ().ot().
		/// </summary>
		public virtual JGM[] sX(string catalog, string schema, string view)
		{
			Ru options = new Ru();
			options.M = false;
			options.o = true;
			options.T = false;
			options.V = false;
			JQM names = OQ();
			return t(catalog, schema, view, names.ot(), options);
		}
		/// <summary>
		/// Columns with s false (no per-table expansion when no exact table is given), X true (no
		/// 1001 filter) and t true (no 1002 filter), so every column row the provider returns is
		/// kept.
		/// </summary>
		public virtual JOl[] sZ(string catalog, string schema, string table)
		{
			Rk options = new Rk();
			options.s = false;
			options.X = true;
			options.t = true;
			options.H = false;
			return w(catalog, schema, table, options);
		}
		/// <summary>
		/// Indexes with W false, so a missing exact table does not trigger a table-by-table walk,
		/// and y false, so result.q() is skipped.
		/// </summary>
		public virtual JOO[] i(string catalog, string schema, string table)
		{
			fc options = new fc();
			options.W = false;
			options.r = false;
			options.y = false;
			options.U = false;
			return h(catalog, schema, table, options);
		}
		public virtual JGA[] A(string catalog, string schema, string table)
		{
			RZ options = new RZ();
			return x(catalog, schema, table, options);
		}
		/// <summary>
		/// Procedures with p false (no catalog/schema pair iteration), C true (no 1001 filter) and
		/// k false (no result.q()).
		/// </summary>
		public virtual JGV[] WL(string catalog, string schema, string procedure)
		{
			fY options = new fY();
			options.p = false;
			options.C = true;
			options.k = false;
			options.n = false;
			return f(catalog, schema, procedure, options);
		}
		/// <summary>
		/// Procedure parameters with u false (no per-procedure walk) and J true, so the
		/// direction-"6" filter is never considered.
		/// </summary>
		public virtual JGX[] V(string catalog, string schema, string procedure)
		{
			fJ options = new fJ();
			options.u = false;
			options.G = true;
			options.J = true;
			options.F = false;
			return b(catalog, schema, procedure, options);
		}
		/// <summary>
		/// Like V, but with J false, so the direction-"6" filter is added when IsPatternFilter
		/// accepts it.
		/// </summary>
		public virtual JGX[] Ws(string catalog, string schema, string procedure)
		{
			fJ options = new fJ();
			options.u = false;
			options.G = true;
			options.J = false;
			options.F = false;
			return b(catalog, schema, procedure, options);
		}
		public JQn x(string catalog, string schema, string table)
		{
			JQn tables = R(catalog, schema, table, false);
			return tables;
		}
		/// <summary>
		/// Tables wrapped in JQn. M comes from setting 52 (default true), which lets t query per
		/// catalog/schema pair, and T from WhY.H setting 117. Any failure is wrapped in Af.
		/// </summary>
		public JQn R(string catalog, string schema, string table, bool includeSystem)
		{
			Ru options = new Ru();
			options.M = WH((JOt)52, true);
			options.o = includeSystem;
			options.T = WhY.H.R((JOt)117, true);
			try
			{
				JQM names = OQ();
				return new JQn(t(catalog, schema, table, names.oB(), options));
			}
			catch (System.Exception ex)
			{
				throw new Af("ConnectionException", ckk.i(ex), ex);
			}
		}
		public JQn G(string catalog, string schema, string view)
		{
			JQn views = m(catalog, schema, view, false);
			return views;
		}
		/// <summary>
		/// View counterpart of R, using the view types and the same option sources.
		/// </summary>
		public JQn m(string catalog, string schema, string view, bool includeSystem)
		{
			Ru options = new Ru();
			options.M = WH((JOt)52, true);
			options.o = includeSystem;
			options.T = WhY.H.R((JOt)117, true);
			try
			{
				JQM names = OQ();
				return new JQn(t(catalog, schema, view, names.ot(), options));
			}
			catch (System.Exception ex)
			{
				throw new Af("ConnectionException", ckk.i(ex), ex);
			}
		}
		public JQY w(string catalog, string schema, string procedure)
		{
			JQY procedures = E(catalog, schema, procedure, false);
			return procedures;
		}
		/// <summary>
		/// Parameters with u true: when no exact procedure name is given and setting 52 allows it,
		/// b lists the procedures and queries each one. G false excludes system procedures from
		/// that listing.
		/// </summary>
		public JQc T(string catalog, string schema, string procedure)
		{
			fJ options = new fJ();
			options.u = true;
			options.G = false;
			options.J = true;
			try
			{
				return new JQc(b(catalog, schema, procedure, options));
			}
			catch (System.Exception ex)
			{
				throw new Af("ConnectionException", ckk.i(ex), ex);
			}
		}
		public JQc S(string catalog, string schema, string procedure)
		{
			fJ options = new fJ();
			options.u = true;
			options.G = false;
			options.J = false;
			try
			{
				return new JQc(b(catalog, schema, procedure, options));
			}
			catch (System.Exception ex)
			{
				throw new Af("ConnectionException", ckk.i(ex), ex);
			}
		}
		public OY j(string catalog, string schema, string table)
		{
			OY columns = U(catalog, schema, table, true);
			return columns;
		}
		/// <summary>
		/// The table name is normalised through JWO.l first. s true lets w expand to each table and
		/// view when the name is not exact, and X false adds the 1001 filter.
		/// </summary>
		public OY U(string catalog, string schema, string table, bool includePseudo)
		{
			if (table != null)
			{
				table = JWO.l(table);
			}
			Rk options = new Rk();
			options.s = true;
			options.X = false;
			options.t = includePseudo;
			try
			{
				return new OY(this.w(catalog, schema, table, options));
			}
			catch (System.Exception ex)
			{
				throw new Af("ConnectionException", ckk.i(ex), ex);
			}
		}
		/// <summary>
		/// Returns the columns that are keys (qY) or carry a reference (qA). A reference must
		/// contain a '.', so "Orders.Id" is accepted and "Id" throws.
		/// </summary>
		public JcW O(string catalog, string schema, string table)
		{
			OY columns = j(catalog, schema, table);
			JQl<JOl> selected = new JQl<JOl>();
			for (int k = 0; k < columns.S(); k++)
			{
				JOl column = columns.j(k);
				bool isKey = column.qY();
				string reference = column.qA();
				bool hasReference = !pO.YF(reference);
				if (hasReference && reference.IndexOf('.') == -1)
				{
					throw GJ.b("ConnectionException", "Reference [{0}] does not contain table name and column name.", new object[1] { reference });
				}
				if (isKey || hasReference)
				{
					selected.Add(column);
				}
			}

			return new JcW(selected.A(typeof(JOl)));
		}
		/// <summary>
		/// No shown code stores an editor, so each call returns a new eS bound to this connection.
		/// </summary>
		public eS IX()
		{
			return metadataEditor == null ? new eS(this) : metadataEditor;
		}
		/// <summary>
		/// Builds the options for a cache database and gets a cache from the lazily created Xh
		/// manager. It throws CacheException when the driver or the cache connection string is
		/// blank. reuse picks Wa instead of l.
		/// </summary>
		public dQ DP(bool reuse)
		{
			if (cacheManager == null)
			{
				cacheManager = new Xh(this);
			}
			string driver = IN().E();
			if (pO.YF(driver))
			{
				throw GJ.b("CacheException", "No driver for the cache database was configured. Set this with the CacheDriver property.", new object[0]);
			}
			string cacheConnection = IN().T();
			if (pO.YF(cacheConnection))
			{
				throw GJ.b("CacheException", "The connection string to the cache was not configured. Set this with the CacheConnection property.", new object[0]);
			}
			cut options = new cut();
			cJO settings = Bs();
			// SetOption lowercases each name and removes the key for a null value, so an unset
			// property leaves no entry rather than an empty one.
			SetOption(options, "storegmtdatetime", settings.cad + "");
			SetOption(options, "datetimestringformat", DJ("DateTimeStringFormat"));
			SetOption(options, "booleanasbit", DJ("BooleanAsBit"));
			SetOption(options, "ignoretypeerrors", DJ("ignoretypeerrors"));
			SetOption(options, "verbosity", DJ("Verbosity"));
			SetOption(options, "providername", driver);
			SetOption(options, "connectionstring", cacheConnection);
			SetOption(options, "commandtimeout", settings.bzr + "");
			SetOption(options, "tablenamemaxsize", settings.bzs + "");
			SetOption(options, "replaceinvaliddateswithnull", settings.m + "");
			SetOption(options, "bytespercharacter", settings.bzq + "");
			SetOption(options, "userconnectionid", OK());
			SetOption(options, "storevalueascaesensitive", WH((JOt)23, false) + "");
			if (settings.z)
			{
				SetOption(options, "storeslowercaseidentifiers", settings.bzy + "");
			}
			if (settings.car)
			{
				SetOption(options, "storesuppercaseidentifiers", settings.k + "");
			}
			SetOption(options, "schema", Ks());
			dQ cache;
			// The manager is created once per open and released through n() in KO.
			if (reuse)
			{
				cache = cacheManager.Wa(driver, options);
			}
			else
			{
				cache = cacheManager.l(driver, options);
			}
			return cache;
		}
		/// <summary>
		/// Returns the columns of every table a statement reads, keyed by lowercased table or alias
		/// name; a null statement gives an empty map.
		/// </summary>
		public clp<string, OY> DZ(JXk statement)
		{
			if (statement != null)
			{
				clp<string, OY> tables = new clp<string, OY>();
				CollectTableColumns(statement, tables);
				return tables;
			}
			return new clp<string, OY>();
		}
		public JcQ IM()
		{
			if (commandRegistry == null)
			{
				commandRegistry = new JcQ(this);
			}
			return commandRegistry;
		}
		public JQl<string> ID()
		{
			return IL(null);
		}
		/// <summary>
		/// Lists property keys, keeping only those for which pO.U(key, prefix, true) holds; a null
		/// prefix returns every key, and a null key is always kept.
		/// </summary>
		public JQl<string> IL(string prefix)
		{
			JQl<string> names = new JQl<string>();
			cuV keys = P.U();
			while (keys.Ft())
			{
				string key = (string)keys.FB();
				if (prefix != null && key != null && !pO.U(key, prefix, true))
				{
					continue;
				}
				names.Add(key);
			}

			return names;
		}
		/// <summary>
		/// Changes a property only before open, or afterwards when the name starts with "_".
		/// "_modify_" is stripped, so "_modify_Timeout" sets Timeout on an open connection, and
		/// through i() it also marks the snapshot stale.
		/// </summary>
		public void sX(string name, string value)
		{
			if (!O() || name == null || name.StartsWith("_"))
			{
				if (name.StartsWith("_modify_"))
				{
					name = name.Substring("_modify_".Length);
				}
				i(name, value);
			}
		}
		public string DJ(string name)
		{
			object value = Y(name);
			if (value is string)
			{
				return (string)value;
			}
			return null;
		}
		public string K(string name)
		{
			object value = E(name);
			if (value is string)
			{
				return (string)value;
			}
			return null;
		}
		/// <summary>
		/// Lookup of the raw property map plus the "_userconnection" pseudo-name. Names are
		/// normalised with pO.Wh only, so callers must pass names without whitespace to match keys
		/// stored by i().
		/// </summary>
		public object E(string name)
		{
			string key = pO.Wh(name);
			if (P.ContainsKey(key))
			{
				return P.m(key);
			}
			if (pO.Qu("_userconnection", name))
			{
				return connectionId;
			}
			return null;
		}
		public object Y(string name)
		{
			string key = pO.Wh(name);
			if (P.ContainsKey(key))
			{
				return P.m(key);
			}
			if (pO.Qu("_userconnection", name))
			{
				return connectionId;
			}
			if (pO.Qu("_defaultlocation", name))
			{
				string location = DJ("Location");
				if (location == null || !(location.Length > 0))
				{
					try
					{
						// If deriving the path throws, location keeps the blank value that was
						// read.
						location = new cuB(Im()).l();
					}
					catch (System.Exception)
					{
					}
				}
				else if (location.StartsWith("file://"))
				{
					location = pO.O(location);
				}

				return location;
			}
			return null;
		}
		/// <summary>
		/// Parses a property as bool; an Af thrown while parsing yields defaultValue instead of
		/// propagating.
		/// </summary>
		public bool Ws(string name, bool defaultValue)
		{
			try
			{
				return pO.QH(DJ(name), defaultValue);
			}
			catch (Af)
			{
				return defaultValue;
			}
		}
		/// <summary>
		/// Int counterpart of Ws; an Af thrown while parsing yields defaultValue.
		/// </summary>
		public int WW(string name, int defaultValue)
		{
			try
			{
				return pO.Qw(DJ(name), defaultValue);
			}
			catch (Af)
			{
				return defaultValue;
			}
		}
		public void V(bool value)
		{
			inUse = value;
		}
		public bool p()
		{
			return inUse;
		}
		public void G(JQ sink)
		{
			eventSink = sink;
			if (logger is Ok)
			{
				(logger as Ok).G(sink);
			}
			else
			{
				ConfigureLogging();
			}
		}
		/// <summary>
		/// Writes one log line through IH(); the format fields are 0=connection id, 1=message,
		/// 2=category, 3=module. All exceptions are swallowed, so a logging failure never reaches
		/// the caller.
		/// </summary>
		public void g(string message, int level, string category, string module)
		{
			try
			{
				Ou log = IH();
				if (log != null)
				{
					log.y(level, "", "[{0}|Q-Id]\t[{2}|{3}] {1}", new string[4] { connectionId, message, category, module }, category, module);
				}
			}
			catch (System.Exception)
			{
			}
		}
		/// <summary>
		/// Same swallowing rule as g, but with a fixed category/module tag and the ss entry point.
		/// </summary>
		public void sZ(string message, int level)
		{
			try
			{
				Ou log = IH();
				if (log != null)
				{
					log.ss(level, "", "[{0}|Q-Id]\t[MDUL|SbMDUL] {1}", new string[2] { connectionId, message });
				}
			}
			catch (System.Exception)
			{
			}
		}
		/// <summary>
		/// Hands the exception object itself to the logger at the given level; failures are
		/// swallowed.
		/// </summary>
		public void WL(System.Exception error, int level)
		{
			try
			{
				Ou log = IH();
				if (log != null)
				{
					log.Wr(level, "", error);
				}
			}
			catch (System.Exception)
			{
			}
		}
		/// <summary>
		/// This method and the six after it forward one call to the Iy() provider and wrap any
		/// exception in Af. If provider creation failed, Iy returns null and the resulting
		/// exception is wrapped as well.
		/// </summary>
		public bool l()
		{
			dd current = Iy();
			try
			{
				return current.sM();
			}
			catch (System.Exception ex)
			{
				throw new Af("ConnectionException", ckk.i(ex), ex);
			}
		}
		public void n(bool value)
		{
			dd current = Iy();
			try
			{
				current.Ws(value);
			}
			catch (System.Exception ex)
			{
				throw new Af("ConnectionException", ckk.i(ex), ex);
			}
		}
		public void m()
		{
			dd current = Iy();
			try
			{
				current.sP();
			}
			catch (System.Exception ex)
			{
				throw new Af("ConnectionException", ckk.i(ex), ex);
			}
		}
		public void E()
		{
			dd current = Iy();
			try
			{
				current.sQ();
			}
			catch (System.Exception ex)
			{
				throw new Af("ConnectionException", ckk.i(ex), ex);
			}
		}
		public void G()
		{
			dd current = Iy();
			try
			{
				current.sg();
			}
			catch (System.Exception ex)
			{
				throw new Af("ConnectionException", ckk.i(ex), ex);
			}
		}
		public int T()
		{
			dd current = Iy();
			try
			{
				return current.sk();
			}
			catch (System.Exception ex)
			{
				throw new Af("ConnectionException", ckk.i(ex), ex);
			}
		}
		public void C(int value)
		{
			dd current = Iy();
			try
			{
				current.WW(value);
			}
			catch (System.Exception ex)
			{
				throw new Af("ConnectionException", ckk.i(ex), ex);
			}
		}
		public uV Os()
		{
			return s;
		}
		/// <summary>
		/// Only an opened connection reuses its dialect; before open, or after close, every call
		/// builds a new one through CreateDialect.
		/// </summary>
		public hl OO()
		{
			if (opened)
			{
				return dialect;
			}
			return CreateDialect();
		}
		/// <summary>
		/// Creates the provider on first use; a failure is logged at level 1 and null is returned,
		/// so the next call tries again.
		/// </summary>
		public virtual dd Iy()
		{
			if (provider == null)
			{
				try
				{
					provider = OI();
				}
				catch (System.Exception ex)
				{
					g(pO.Fh(ex), 1, "INFO", "Connec");
				}
			}
			return provider;
		}
		/// <summary>
		/// Uses mode JOX.E unless the supportenhancedsql property, defaulting to setting 133, is
		/// false, in which case JOX.g is used.
		/// </summary>
		public virtual dd OI()
		{
			JOX mode = JOX.E;
			if (!Ws("supportenhancedsql", WH((JOt)133, true)))
			{
				mode = JOX.g;
			}
			return x(mode);
		}
		/// <summary>
		/// Returns the provider, wrapped in a new uA each call when user-defined views apply (not
		/// s.j() and a views file is resolved).
		/// </summary>
		public dd Ia()
		{
			dd current = Iy();
			if (!s.j() && !pO.YF(OX()))
			{
				uA views = new uA(this, current);
				if (Y("UserDefinedViewsStore") != null)
				{
					object store = Y("UserDefinedViewsStore");
					views.d(new uQ(this, store));
				}
				views.d(ud.R(this, OX()));
				current = views;
			}
			return current;
		}
		/// <summary>
		/// A provider type from the connection string wins over WhY.R(this, mode), and the mode is
		/// not used on that path.
		/// </summary>
		public dd x(JOX mode)
		{
			System.Type providerType = Os().S();
			if (providerType != null)
			{
				System.Reflection.ConstructorInfo[] constructors = providerType.GetConstructors();
				foreach (System.Reflection.ConstructorInfo constructor in constructors)
				{
					System.Reflection.ParameterInfo[] parameters = constructor.GetParameters();
					// The parameter must be Xl or a base of it so that this connection can be
					// passed; the first such single-parameter constructor is used.
					if (parameters.Length == 1 && typeof(Xl).IsAssignableFrom(parameters[0].ParameterType))
					{
						return (dd)constructor.Invoke(new object[1] { this });
					}
				}

				// Without a matching constructor, the type needs a public parameterless
				// constructor.
				return (dd)System.Activator.CreateInstance(providerType);
			}
			return WhY.R(this, mode);
		}
		public string OK()
		{
			return connectionId;
		}
		/// <summary>
		/// Returns a new JYd built over this connection and the shared registry on each call.
		/// </summary>
		public JYd OB()
		{
			return new JYd((XV)this, functionRegistry);
		}
		/// <summary>
		/// A null statement gets the connection-wide registry itself; otherwise functionRegistry.Y
		/// returns the result for that statement.
		/// </summary>
		public eI Dt(JXk statement)
		{
			if (statement == null)
			{
				return functionRegistry;
			}
			return functionRegistry.Y(statement);
		}
		public virtual MB HM()
		{
			if (bbx == null)
			{
				bbx = new Mp(this);
			}
			return bbx;
		}
		/// <summary>
		/// Prefers the MetadataNames extension and falls back to JQt. The result is cached on first
		/// call and, unlike most lazy fields, KO does not clear it.
		/// </summary>
		public JQM OQ()
		{
			if (metadataNames == null)
			{
				metadataNames = (JQM)DX(typeof(JQM));
				if (metadataNames == null)
				{
					metadataNames = new JQt();
				}
			}
			return metadataNames;
		}
		public Ou IH()
		{
			if (logger == null && logFactory != null)
			{
				logger = new OZ(logFactory, Oy());
			}
			return logger;
		}
		/// <summary>
		/// Built once per open from s.n() and cleared in KO; Iu below does the same for the parser
		/// with s.w().
		/// </summary>
		public Gc Iv()
		{
			if (valueFormatter == null)
			{
				valueFormatter = Gc.R((XV)this);
				valueFormatter.pw(s.n());
			}
			return valueFormatter;
		}
		public Gc Iu()
		{
			if (valueParser == null)
			{
				valueParser = Gc.p(this);
				valueParser.pw(s.w());
			}
			return valueParser;
		}
		public JJt OH()
		{
			return profile;
		}
		public void DB(tI function)
		{
			functionRegistry.w(function);
		}
		/// <summary>
		/// Converter type from setting 91, else JYe or JYI chosen by WhY.H setting 69. A new
		/// instance is created and bound through ys(this) on every call.
		/// </summary>
		public JYt Ik()
		{
			System.Type converterType = (System.Type)Dc((JOt)91);
			JYt converter = converterType == null ? null : (JYt)System.Activator.CreateInstance(converterType);
			if (converter == null)
			{
				if (WhY.H.R((JOt)69, false))
				{
					converter = new JYe();
				}
				else
				{
					converter = new JYI();
				}
			}
			converter.ys(this);
			return converter;
		}
		private JJI CreateInterceptor()
		{
			System.Type interceptorType = (System.Type)Dc((JOt)88);
			JJI interceptor = interceptorType == null ? null : (JJI)System.Activator.CreateInstance(interceptorType);
			if (interceptor != null)
			{
				interceptor.aD(this);
			}
			return interceptor;
		}
		public JV Oc()
		{
			return jobContext;
		}
		public void jD(JV context)
		{
			jobContext = context;
		}
		public void jj(string value)
		{
			tagValue = value;
		}
		public string Of()
		{
			return label;
		}
		public void jM(string value)
		{
			label = value;
		}
		public Jn OD()
		{
			return notifier;
		}
		public JJu ON()
		{
			if (serviceRegistry == null)
			{
				serviceRegistry = new JQX(IH());
			}
			return serviceRegistry;
		}
		/// <summary>
		/// Built once from settings 118 to 120; the name defaults to JtV.bvn.u and the other two to
		/// null.
		/// </summary>
		public JGQ Ir()
		{
			if (productInfo == null)
			{
				string name = WD((JOt)118, JtV.bvn.u);
				string version = WD((JOt)119, null);
				string build = WD((JOt)120, null);
				productInfo = new JGQ(name, version, build);
			}
			return productInfo;
		}
		public Of IJ()
		{
			if (expressionContext == null)
			{
				expressionContext = new OO(this, null, null);
			}
			return expressionContext;
		}
		public JXV IF()
		{
			string[] values = (string[])Dc((JOt)70);
			return JXV.d(values);
		}
		public Mc Ic()
		{
			return MS.m;
		}
		internal tB.Az Oj()
		{
			e.Y(this);
			return e;
		}
		public eW IN()
		{
			return this.M;
		}
		/// <summary>
		/// Built once. When settings 59 and 58 are both set they form the quoting pattern, e.g. "["
		/// and "]" give "[{0}]"; if either is missing, the pattern from JXI.btc.E() stays.
		/// </summary>
		internal JXI OV()
		{
			if (this.quoting == null)
			{
				this.quoting = JXI.btc.E();
				string open = WD((JOt)59, null);
				string close = WD((JOt)58, null);
				if (open != null && close != null)
				{
					this.quoting.S(open + "{0}" + close);
				}
			}
			return this.quoting;
		}
		/// <summary>
		/// Timeout property parsed with WhA.E; 15 when it is missing or parsing throws.
		/// </summary>
		internal int Op()
		{
			int timeout = 15;
			try
			{
				timeout = WhA.E(K("Timeout"));
			}
			catch (System.Exception)
			{
			}
			return timeout;
		}
		/// <summary>
		/// Location normalised: a file-scheme value is converted by pO.O, the result passes through
		/// pO.jE, and blank or null becomes "".
		/// </summary>
		public string Ou()
		{
			string location = DJ("Location");
			if (pO.YF(location))
			{
				return "";
			}
			string scheme = pO.jR(location);
			if (pO.QN("file", scheme))
			{
				location = pO.O(location);
			}
			location = pO.jE(location);
			return location == null ? "" : location;
		}
		/// <summary>
		/// The UserDefinedViews property wins; otherwise "UserDefinedViews.json" is combined with
		/// Location. A null result is not cached, so the lookup repeats until a value appears.
		/// </summary>
		public string OX()
		{
			if (userViewsFile == null)
			{
				userViewsFile = DJ("UserDefinedViews");
				if (pO.YF(userViewsFile))
				{
					string location = Ou();
					if (pO.YF(location))
					{
						// With neither property nor location set, user-defined views are treated
						// as absent by every caller that tests pO.YF(OX()).
						userViewsFile = null;
					}
					else
					{
						userViewsFile = pO.T(location, "UserDefinedViews.json");
					}
				}
			}
			return userViewsFile;
		}
		/// <summary>
		/// QueryPassthrough value from the snapshot; unset means false. Oy and Om below apply the
		/// same rule, with defaults of 1 and false.
		/// </summary>
		public bool Ol()
		{
			e.Y(this);
			if (e.R.HasValue)
			{
				return e.R.Value;
			}
			return false;
		}
		public int Oy()
		{
			e.Y(this);
			if (e.t.HasValue)
			{
				return e.t.Value;
			}
			return 1;
		}
		public bool Om()
		{
			e.Y(this);
			if (e.bdv.HasValue)
			{
				return e.bdv.Value;
			}
			return false;
		}
		public Od It()
		{
			return new Od(this);
		}
		/// <summary>
		/// Maps a requested interface type to its extension slot; null when extensions are not
		/// loaded or the type is not one of the five handled.
		/// </summary>
		public object DX(System.Type type)
		{
			if (extensions == null)
			{
				return null;
			}
			if (type == typeof(JYV))
			{
				return extensions.ValueConverter;
			}
			if (type == typeof(JpQ))
			{
				return extensions.Settings;
			}
			if (type == typeof(eI))
			{
				return extensions.Functions;
			}
			if (type == typeof(JJJ))
			{
				return extensions.QueryRewriter;
			}
			if (type == typeof(JQM))
			{
				return extensions.MetadataNames;
			}
			return null;
		}
		/// <summary>
		/// Clears cached metadata. The new cache (the default when cachemetadata is on) and the
		/// no-cachemetadata case both go through OE().NL(). The legacy path walks the chain and
		/// calls x() on JJp and E() on uI layers.
		/// </summary>
		public void IB()
		{
			if (Ws("cachemetadata", false))
			{
				if (Ws("UseNewMetadataCache", true))
				{
					kc cache = OE();
					if (cache != null)
					{
						cache.NL();
					}
				}
				else
				{
					dd current = GetMetadataProvider();
					while (current != null)
					{
						if (current is JJp)
						{
							((JJp)current).x();
						}
						else if (current is uI)
						{
							((uI)current).E();
						}
						current = current.su();
					}
				}
			}
			else
			{
				kc cache = OE();
				if (cache != null)
				{
					cache.NL();
				}
			}
		}
		/// <summary>
		/// Invalidates one table. A blank catalog or schema defaults to Is()/IW(); the legacy path
		/// clears two entry kinds in JJp or the column and index tables in uI.
		/// </summary>
		public void WW(string catalog, string schema, string table)
		{
			string catalogName = pO.YF(catalog) ? Is() : catalog;
			string schemaName = pO.YF(schema) ? IW() : schema;
			if (Ws("cachemetadata", false))
			{
				if (Ws("UseNewMetadataCache", true))
				{
					kc cache = OE();
					if (cache != null)
					{
						cache.yQ(new JMk(catalogName, schemaName, table));
					}
				}
				else
				{
					dd current = GetMetadataProvider();
					while (current != null)
					{
						if (current is JJp)
						{
							((JJp)current).m((JSJ)5, catalogName, schemaName, table);
							((JJp)current).m((JSJ)6, catalogName, schemaName, table);
						}
						else if (current is uI)
						{
							((uI)current).O("sys_tablecolumns", catalogName, schemaName, table);
							((uI)current).O("sys_indexes", catalogName, schemaName, table);
						}
						// An exception while stepping inward ends the walk instead of escaping.
						try
						{
							current = current.su();
						}
						catch (System.Exception)
						{
							current = null;
						}
					}
				}
			}
			else
			{
				kc cache = OE();
				if (cache != null)
				{
					cache.yQ(new JMk(catalogName, schemaName, table));
				}
			}
		}
		/// <summary>
		/// Returns the cache of the first JSt layer found walking inward, or null when the chain
		/// has none.
		/// </summary>
		public kc OE()
		{
			dd current = GetMetadataProvider();
			while (current != null)
			{
				if (current is JSt)
				{
					return ((JSt)current).S();
				}
				current = current.su();
			}

			return null;
		}
		public JYV OG()
		{
			if (extensions == null)
			{
				return null;
			}
			return extensions.ValueConverter;
		}
		public JJJ OT()
		{
			if (extensions == null)
			{
				return null;
			}
			return extensions.QueryRewriter;
		}
		public uS Oa()
		{
			if (extensions == null)
			{
				return null;
			}
			return extensions.BulkSupport;
		}
		/// <summary>
		/// Directory used for schema-specific files: Location itself with setting 143, a null
		/// schema or the default schema from IV.BO; otherwise Location combined with the schema
		/// name by pO.K.
		/// </summary>
		internal string Or()
		{
			if (jE((JOt)143))
			{
				return Ou();
			}
			string schema = IW();
			if (schema == null || cuZ.U(schema, rxo220u.IV.BO(this)))
			{
				return Ou();
			}
			return pO.K(Ou(), schema, false);
		}
		/// <summary>
		/// Schema from the profile, used only when setting 4 is on. An explicit schema property
		/// wins; otherwise a profile ending in ".apip" is passed through pO.Y and the suffix
		/// removed, and if that throws the profile value is used as is.
		/// </summary>
		internal string OZ()
		{
			if (!jE((JOt)4))
			{
				return "";
			}
			string schema = DJ("schema");
			if (schema == null || schema.Length == 0)
			{
				string profileName = DJ("profile");
				if (pO.z(profileName, ".apip", true))
				{
					try
					{
						schema = pO.fM(pO.Y(profileName), ".apip", "");
					}
					catch (System.Exception)
					{
						schema = profileName;
					}
				}
				else
				{
					schema = profileName;
				}
			}

			return schema;
		}
		internal string IO()
		{
			e.Y(this);
			if (e.f != null)
			{
				return e.f;
			}
			return "";
		}
		public string IK()
		{
			e.Y(this);
			if (e.V != null)
			{
				return e.V;
			}
			return "";
		}
		internal bool If()
		{
			bool upperCase = Ws("UpperCaseIdentifiers", false);
			return upperCase;
		}
		/// <summary>
		/// Applies the nested settings strings in a fixed order: other, then applicationsettings,
		/// then profilesettings, each through jw.
		/// </summary>
		internal void Ij()
		{
			if (P.ContainsKey("other"))
			{
				jw((string)P.m("other"));
			}
			if (P.ContainsKey("applicationsettings"))
			{
				jw((string)P.m("applicationsettings"));
			}
			if (P.ContainsKey("profilesettings"))
			{
				jw((string)P.m("profilesettings"));
			}
		}
		/// <summary>
		/// Parses a settings string with IV.n and writes each pair through i(), so catalog/schema
		/// aliasing and snapshot invalidation apply to them too.
		/// </summary>
		internal void jw(string settings)
		{
			cut values = rxo220u.IV.n(settings);
			cuV keys = values.K();
			while (keys.Ft())
			{
				string key = (string)keys.FB();
				i(key, (string)values.U(key));
			}

		}
		internal string IV()
		{
			return instanceId;
		}
		public void jO(string variable)
		{
			string value = rxo220u.IV.T(variable, null, null);
			if (!pO.YF(value))
			{
				g(GY.Y("Environment Variable: {0}={1}", new object[2] { variable, value }), 1, "INFO", "Connec");
			}
		}
		/// <summary>
		/// Flags 8193 are 8192 plus 1: keys sorted, non-string values skipped, nothing masked. Bs
		/// feeds this text to cJO.V.
		/// </summary>
		public string Io()
		{
			tB.ConnectionStringWriter writer = new tB.ConnectionStringWriter(this);
			writer.SetFlags(8193);
			return writer.Build();
		}
		public string Ip()
		{
			return jI(null);
		}
		/// <summary>
		/// Log-safe connection string. HideConnectionStringInLog replaces it entirely. Flags 8449
		/// (8192+256+1) sort keys, skip non-strings and skip "_" keys. Masking, on by default, adds
		/// 16 and 32 (values shown as *****), 1024 (rtk/oemkey dropped) and 4096 (hidden names
		/// dropped), giving 13617.
		/// </summary>
		public string jI(string connectionString)
		{
			if (Ws("HideConnectionStringInLog", false))
			{
				return "***connection string masked***";
			}
			bool mask = Ws("MaskSensitiveConnectionProperties", true);
			int flags = 8449;
			if (mask)
			{
				flags |= 32;
				flags |= 16;
				flags |= 1024;
				flags |= 4096;
			}
			tB.ConnectionStringWriter writer;
			if (connectionString == null)
			{
				writer = new tB.ConnectionStringWriter(this);
			}
			else
			{
				writer = new tB.ConnectionStringWriter(this, connectionString);
			}
			writer.SetFlags(flags);
			return writer.Build();
		}
		/// <summary>
		/// Flags 2817 (2048+512+256+1) sort keys and skip "_" keys, the jC names and the jn names.
		/// When initiateoauth is OFF, the names from f.h() are forced in, and a forced key is
		/// appended even if a later flag would skip it.
		/// </summary>
		public string Il()
		{
			tB.ConnectionStringWriter writer = new tB.ConnectionStringWriter(this);
			writer.SetFlags(2817);
			if (pO.QN("OFF", DJ("initiateoauth")))
			{
				string[] names = rxo220u.f.h();
				for (int i = 0; i < names.Length; i++)
				{
					string name = names[i];
					writer.Include(name);
				}
			}
			return writer.Build();
		}
		public string Im()
		{
			return this.M.n();
		}
		/// <summary>
		/// Tables and views in one list: j over the table types and then S over the view types,
		/// with the same options; T is false, so result.q() is never applied.
		/// </summary>
		public JQn i(string catalog, string schema, string table, bool includeSystem)
		{
			Ru options = new Ru();
			options.M = WH((JOt)52, true);
			options.o = includeSystem;
			options.T = false;
			try
			{
				JQn result = new JQn();
				result.O(j(catalog, schema, table, options));
				result.O(S(catalog, schema, table, options));
				return result;
			}
			catch (System.Exception ex)
			{
				throw new Af("ConnectionException", ckk.i(ex), ex);
			}
		}
		/// <summary>
		/// Settings lookup. When an extension settings object exists it answers alone, even with
		/// null, and WhY.H is not consulted; call sites that use WhY.H directly bypass the
		/// extension.
		/// </summary>
		public object Dc(JOt setting)
		{
			if (extensions != null)
			{
				JpQ settings = extensions.Settings;
				if (settings != null)
				{
					return settings.ND(setting);
				}
			}
			return WhY.H.E(setting);
		}
		public string jB(JOt setting)
		{
			return WD(setting, "");
		}
		/// <summary>
		/// String view of a setting: a string is returned as is, a string[] is joined with ","; any
		/// other type yields defaultValue.
		/// </summary>
		public string WD(JOt setting, string defaultValue)
		{
			object value = Dc(setting);
			if (value is string)
			{
				return (string)value;
			}
			if (value is string[])
			{
				return pO.fb(",", (string[])value, true);
			}
			return defaultValue;
		}
		public string[] jK(JOt setting)
		{
			return WI(setting, new string[0]);
		}
		public string[] WI(JOt setting, string[] defaultValue)
		{
			object value = Dc(setting);
			if (value is string[])
			{
				return (string[])value;
			}
			return defaultValue;
		}
		public bool jE(JOt setting)
		{
			return WH(setting, false);
		}
		/// <summary>
		/// Only a boxed bool counts; any other type, including the string "true", yields
		/// defaultValue. Wy follows the same rule for int.
		/// </summary>
		public bool WH(JOt setting, bool defaultValue)
		{
			object value = Dc(setting);
			if (value is bool)
			{
				return (bool)value;
			}
			return defaultValue;
		}
		public int Wy(JOt setting, int defaultValue)
		{
			object value = Dc(setting);
			if (value is int)
			{
				return (int)value;
			}
			return defaultValue;
		}
		public object DQ(JOt setting)
		{
			object value = Dc(setting);
			return value;
		}
		public object G(JOt setting, object defaultValue)
		{
			object value = Dc(setting);
			if (value == null)
			{
				return defaultValue;
			}
			return value;
		}
		/// <summary>
		/// Bulk feature test against the static set, which is built once with double-checked
		/// locking from the comma list in f.j(). Lookups use the map's own key comparison.
		/// </summary>
		public bool Dg(string feature)
		{
			if (bulkFeatures == null)
			{
				lock (syncRoot)
				{
					if (bulkFeatures == null)
					{
						clp<string, bool> features = new clp<string, bool>();
						string[] names = pO.a(rxo220u.f.j(), true, ",", true);
						if (names != null)
						{
							for (int i = 0; i < names.Length; i++)
							{
								string name = names[i];
								features.HJ(name, true);
							}
						}
						bulkFeatures = features;
					}
				}
			}
			return bulkFeatures.ContainsKey(feature);
		}
		public tB IQ()
		{
			return this;
		}
		/// <summary>
		/// Picks the executor for a write statement: read-only connections throw, setting 13
		/// "General" selects JYl, and otherwise Jct is used when the statement's kind has a BULK_*
		/// entry in jV's list, else JlZ.
		/// </summary>
		public dV jY(JXk statement)
		{
			if (Ws("readonly", false))
			{
				throw GJ.b("ExecuteException", "The read-only data source supports only SELECT queries.", new object[0]);
			}
			dV executor;
			if (pO.QN("General", jB((JOt)13)))
			{
				executor = new JYl(this);
			}
			else
			{
				string[] operations = jV(statement);
				bool bulk = false;
				// Each statement type is matched only to its own operation, e.g. an insert (JnV)
				// needs "BULK_INSERT" and ignores BULK_UPDATE.
				if (operations != null && operations.Length > 0)
				{
					if (statement is JnV)
					{
						if (pO.Qs(operations, "BULK_INSERT"))
						{
							bulk = true;
						}
					}
					else if (statement is JtW)
					{
						if (pO.Qs(operations, "BULK_UPDATE"))
						{
							bulk = true;
						}
					}
					else if (statement is Jnc)
					{
						if (pO.Qs(operations, "BULK_DELETE"))
						{
							bulk = true;
						}
					}
					else if (statement is JtA)
					{
						if (pO.Qs(operations, "BULK_UPSERT"))
						{
							bulk = true;
						}
					}
				}
				if (bulk)
				{
					executor = new Jct(this);
				}
				else
				{
					executor = new JlZ(this);
				}
			}
			// JcM executors get two registrations from Jce.R, keyed 1 and 2, before being
			// returned.
			if (executor is JcM)
			{
				(executor as JcM).Dg(1, Jce.R(this, 1));
				(executor as JcM).Dg(2, Jce.R(this, 2));
			}
			return executor;
		}
		/// <summary>
		/// Bulk operations allowed for the statement. A bulk-support extension is asked per target
		/// table and returns null when the statement or its table is null. Without the extension,
		/// the global feature set is mapped to BULK_* names.
		/// </summary>
		public string[] jV(JXk statement)
		{
			string[] operations = null;
			uS bulkSupport = Oa();
			if (bulkSupport != null)
			{
				if (statement != null && statement.og() != null)
				{
					JMk table = statement.og();
					string catalog = table.f();
					if (pO.YF(catalog))
					{
						// A blank catalog is read from the property named by setting 24; the
						// schema uses setting 114 the same way below.
						string catalogProperty = WD((JOt)24, null);
						if (!pO.YF(catalogProperty))
						{
							catalog = DJ(catalogProperty);
						}
					}
					string schema = table.A();
					if (pO.YF(schema))
					{
						string schemaProperty = WD((JOt)114, null);
						if (!pO.YF(schemaProperty))
						{
							schema = DJ(schemaProperty);
						}
					}
					operations = bulkSupport.Wv(catalog, schema, table.G());
				}
			}
			else
			{
				JQl<string> supported = new JQl<string>();
				if (Dg("bulkinsert"))
				{
					supported.Add("BULK_INSERT");
				}
				if (Dg("bulkupdate"))
				{
					supported.Add("BULK_UPDATE");
				}
				if (Dg("bulkdelete"))
				{
					supported.Add("BULK_DELETE");
				}
				if (Dg("bulkupsert"))
				{
					supported.Add("BULK_UPSERT");
				}
				operations = supported.f();
			}
			return operations;
		}
		public uint IP()
		{
			return permissions;
		}
		/// <summary>
		/// True when any bit of permission is granted; a zero mask is always false.
		/// </summary>
		public bool js(uint permission)
		{
			return (permissions & permission) != 0;
		}
		/// <summary>
		/// Every comma-separated name must map, through IV.mT with On.l as default, to a granted
		/// bit, or CheckConstraint is thrown naming the operation. A null list allows everything.
		/// </summary>
		public void A(string requiredPermissions, string operation)
		{
			if (requiredPermissions != null)
			{
				string[] names = pO.bE(requiredPermissions, ",");
				for (int i = 0; i < names.Length; i++)
				{
					string name = names[i];
					uint permission = rxo220u.IV.mT(name, On.l);
					if (!js(permission))
					{
						throw GJ.b("CheckConstraint", "The provider does not allow the \"{0}\" operation.", new object[1] { operation });
					}
				}

			}
		}
		/// <summary>
		/// Reserved words; with QueryPassthrough on, setting 170 from WhY.H replaces them, with the
		/// fixed list as default.
		/// </summary>
		internal string IE()
		{
			string keywords = "ALTER, AND, ANY, ASC, AUTO_INCREMENT, AUTOINCREMENT, BETWEEN, BY, CACHE, CALL, CASE, CHECKCACHE, CREATE, COLLATE, COMMIT, CONSTRAINT, CROSS, CURRENT, CURRENT_DATE, CURRENT_TIMESTAMP, CURRENT_TIME, DEFAULT, DELETE, DESC, DISTINCT, DROP, EACH, ELSE, END, EXCEPT, EXISTS, FIRST, FOLLOWING, FROM, FALSE, GETDELETED, GROUP, HAVING, IF, INNER, INSERT, INTERSECT, IS, IN, INNER, INTERSECT, INTERVAL, INTO, JOIN, KILL, LAST, LIMIT, LIKE, LOADMEMORYQUERY, MERGE, METAQUERY, MINUS, NOT, NATURAL, NULL, NULLS, ON, OFFSET, OR, ORDER, OUTER, OUTPUT, OVER, PARTITION, PRECEDING, PRIMARY, RANGE, REPLICATE, RESET, ROWS, SELECT, SOME, THEN, TRUE, UNBOUNDED, UNION, UNIQUE, UPSERT, VALUES, WHEN, WHERE, WITH";
			if (Ol())
			{
				keywords = WhY.H.q((JOt)170, keywords);
			}
			return keywords;
		}
		/// <summary>
		/// Columns from sys_extensionColumns.rsd, loaded only with ShowAPICallColumn. A missing
		/// script or empty item list leaves the field null, so the load is retried on later calls.
		/// </summary>
		internal OY IG()
		{
			if (Ws("ShowAPICallColumn", false) && extensionColumns == null)
			{
				Ot loader = new Ot(this, null);
				rxo220u.OI script = loader.E("sys_extensionColumns.rsd");
				if (script != null)
				{
					JQl<cOA> items = loader.C(script);
					if (items.oc() > 0)
					{
						extensionColumns = JWO.d(items, this);
					}
				}
			}
			return extensionColumns;
		}
		internal OY J(string catalog, string schema, string table, bool includeSystem, bool includePseudo)
		{
			Rk options = new Rk();
			options.s = false;
			options.X = includeSystem;
			options.t = includePseudo;
			try
			{
				return new OY(this.w(catalog, schema, table, options));
			}
			catch (System.Exception ex)
			{
				throw new Af("ConnectionException", ckk.i(ex), ex);
			}
		}
		/// <summary>
		/// Procedure list with p false; k comes straight from WhY.H setting 116, bypassing
		/// extension settings.
		/// </summary>
		internal JQY E(string catalog, string schema, string procedure, bool includeSystem)
		{
			fY options = new fY();
			options.p = false;
			options.C = includeSystem;
			options.k = WhY.H.R((JOt)116, true);
			try
			{
				return new JQY(this.f(catalog, schema, procedure, options));
			}
			catch (System.Exception ex)
			{
				throw new Af("ConnectionException", ckk.i(ex), ex);
			}
		}
		protected internal string IT()
		{
			string catalog = DJ("cachecatalog");
			return pO.YF(catalog) ? null : catalog;
		}
		protected internal string Ks()
		{
			string schema = DJ("cacheschema");
			return pO.YF(schema) ? null : schema;
		}
		/// <summary>
		/// Releases resources in order: a tracker notice unless It().w() holds, then the command
		/// registry, the eW helper, services, the tp metadata provider, the cache manager, the
		/// profile and JlQ. After that the per-open fields are reset, and the fresh P discards
		/// every property.
		/// </summary>
		internal void KO()
		{
			if (!It().w())
			{
				JQf tracker = rxo220u.f.L();
				if (tracker != null)
				{
					tracker.G(this, 3);
				}
			}
			JcQ registry = IM();
			registry.m();
			this.M.i();
			if (serviceRegistry != null)
			{
				serviceRegistry.eF();
			}
			if (metadataProvider is tp)
			{
				(metadataProvider as tp).HJ();
			}
			if (cacheManager != null)
			{
				cacheManager.n();
			}
			if (profile != null)
			{
				profile.ek();
			}
			JlQ.G((Xl)this);
			// From here on, DJ/Ws return defaults until properties are set again.
			P = new clp<string, object>();
			opened = false;
			provider = null;
			metadataProvider = null;
			valueFormatter = null;
			valueParser = null;
			cacheManager = null;
			permissions = unchecked((uint)-1);
			bbx = null;
			cachedCatalog = null;
			cachedSchema = null;
			userViewsFile = null;
			hiddenProperties = null;
		}
		public virtual Il Ie()
		{
			return new IQ();
		}
		/// <summary>
		/// Prepares Location during Open. An http location is left untouched. A location equal to
		/// the normalised DefaultLocation gets pO.E when pO.h reports false, and if that throws,
		/// Location becomes "". The value is written back, and for the default location the
		/// directory from pO.Wq gets pO.E too.
		/// </summary>
		internal void KI()
		{
			string location = Ou();
			string scheme = pO.jR(location);
			if (pO.QN("http", scheme))
			{
				return;
			}
			bool isDefault = false;
			string defaultLocation = rxo220u.f.P("DefaultLocation");
			defaultLocation = pO.jE(defaultLocation);
			if (!pO.YF(location) && location.Equals(defaultLocation))
			{
				isDefault = true;
			}
			if (isDefault && !pO.h(location))
			{
				try
				{
					pO.E(defaultLocation);
				}
				catch (System.Exception)
				{
					location = "";
				}
			}
			i("Location", location);
			string schemaLocation = Or();
			// With setting 4 the directory comes from Or(), the schema-specific location, when it
			// differs from Location under pO.Qy.
			bool useSchemaLocation = jE((JOt)4) && !pO.Qy(schemaLocation, location);
			if (!pO.YF(location))
			{
				string directory = pO.Wq(useSchemaLocation ? schemaLocation : location);
				if (!pO.h(directory) && isDefault)
				{
					pO.E(directory);
				}
			}
		}
		/// <summary>
		/// QueryPassthrough and an existing user-defined views file exclude each other; the check
		/// runs in Open after KI so Location, and thus OX(), is final.
		/// </summary>
		internal void KK()
		{
			string viewsFile = OX();
			if (viewsFile != null && pO.h(viewsFile) && Ol())
			{
				throw GJ.b("UserDefinedViews", "QueryPassthrough cannot be set when the User Defined Views file exists: {0}", new object[1] { viewsFile });
			}
		}
		/// <summary>
		/// Open sequence; the order is what makes later steps see earlier results.
		/// </summary>
		private void Open()
		{
			// Runs first because Dc consults extensions.Settings, so every later setting read goes
			// through the loaded extension.
			LoadExtensions();
			// Nested settings are merged before any property-dependent step reads them.
			Ij();
			if (Ws("EnableFIPSMode", false))
			{
				rxo220u.f.A();
			}
			s.V(GetClientCulture());
			s.j(GetCulture());
			// Location must be settled before KK and the later OX/Ou callers read it.
			KI();
			KK();
			// Runtime settings are applied through i() and can override connection-string values;
			// the defaults afterwards only fill keys still absent.
			LoadRuntimeSettings();
			LoadDefaultProperties();
			if (tokenStoreFactory != null)
			{
				string context = K("TokenStoreContext");
				if (pO.YF(context))
				{
					context = GetTokenStoreContext();
				}
				tokenStore = tokenStoreFactory.h(context);
			}
			else
			{
				tokenStore = CreateTokenStore();
			}
			this.M.U();
			functionRegistry.R();
			// The dialect is built before opened is set, and OO returns this instance only after
			// Open completes.
			dialect = CreateDialect();
			// Permissions read the log file through IO(), which loads the option snapshot from the
			// properties set so far.
			LoadPermissions();
			LoadValueModes();
			ConfigureLogging();
			RegisterFileUtil();
			// A provider failure here is only logged; TransportConnect below tries again and lets
			// the error propagate.
			EnsureProvider();
			// On by default; when turned off, Open makes no transport connect call.
			if (Ws("TransportConnectOnOpen", true))
			{
				TransportConnect();
			}
			// Needs the provider chain, since II/DF may query metadata to pick the defaults.
			ResolveDefaultCatalogAndSchema();
			ConfigureCustomFunctions();
			LoadProfile();
			// Set last, so any earlier exception leaves the connection reported as closed.
			opened = true;
		}
		/// <summary>
		/// Stores a property. The key is pO.Wh(name) with whitespace removed. A null value stores
		/// nothing, but the snapshot is still invalidated for non-"_" keys.
		/// </summary>
		public void i(string name, object value)
		{
			string key = pO.Wh(name);
			key = whitespace.Replace(key, string.Empty);
			if (value != null)
			{
				string catalogProperty = WhY.H.V((JOt)24);
				string schemaProperty = WhY.H.V((JOt)114);
				// A key equal to the property named by setting 24 or 114 is also stored as
				// "catalog" or "schema", and the final branch stores it under its own key too.
				if (!pO.YF(catalogProperty) && pO.QN(key, catalogProperty))
				{
					P.HJ("catalog", value);
				}
				else if (!pO.YF(schemaProperty) && pO.QN(key, schemaProperty))
				{
					P.HJ("schema", value);
				}
				// uid/user and pwd/password are matched on the raw name and stored both under the
				// canonical key and under the given name; an empty string is ignored for them.
				if (name.Equals("uid") || name.Equals("user"))
				{
					if (!"".Equals(value))
					{
						P.HJ("user", value);
						P.HJ(name, value);
					}
				}
				else if (name.Equals("pwd") || name.Equals("password"))
				{
					if (!"".Equals(value))
					{
						P.HJ("password", value);
						P.HJ(name, value);
					}
				}
				else
				{
					P.HJ(key, value);
				}
			}
			// Keys starting with "_" are internal and leave the cached snapshot valid.
			if (!key.StartsWith("_"))
			{
				e.T();
			}
		}
		/// <summary>
		/// Membership test of name against f.X() with pO.QN; jG, jn and jr below do the same
		/// against f.P(), f.u() and f.h().
		/// </summary>
		public virtual bool jP(string name)
		{
			string[] names = rxo220u.f.X();
			for (int i = 0; i < names.Length; i++)
			{
				if (pO.QN(name, names[i]))
				{
					return true;
				}
			}

			return false;
		}
		public virtual bool jG(string name)
		{
			string[] names = rxo220u.f.P();
			for (int i = 0; i < names.Length; i++)
			{
				if (pO.QN(name, names[i]))
				{
					return true;
				}
			}

			return false;
		}
		public virtual bool jn(string name)
		{
			string[] names = rxo220u.f.u();
			for (int i = 0; i < names.Length; i++)
			{
				if (pO.QN(name, names[i]))
				{
					return true;
				}
			}

			return false;
		}
		/// <summary>
		/// HideProperties itself always counts as hidden. Its comma list is parsed once into
		/// hiddenProperties and searched with pO.QX.
		/// </summary>
		public virtual bool jt(string name)
		{
			if (pO.QN("HideProperties", name))
			{
				return true;
			}
			if (hiddenProperties == null)
			{
				string hidden = DJ("HideProperties");
				if (!pO.YF(hidden))
				{
					hiddenProperties = pO.bE(hidden, ",");
				}
				else
				{
					hiddenProperties = new string[0];
				}
			}
			return pO.QX(hiddenProperties, name) > -1;
		}
		public virtual bool jr(string name)
		{
			string[] names = rxo220u.f.h();
			for (int i = 0; i < names.Length; i++)
			{
				if (pO.QN(name, names[i]))
				{
					return true;
				}
			}

			return false;
		}
		/// <summary>
		/// Log-related and "Other" property names, plus the names listed by setting 16, are what
		/// flag 512 of ConnectionStringWriter skips.
		/// </summary>
		public virtual bool jC(string name)
		{
			if (pO.QN("Logfile", name) || pO.QN("LogPrefix", name) || pO.QN("Verbosity", name) || pO.QN("schemacacheduration", name) || pO.QN("HideProperties", name) || pO.QN("CustomizedLog", name) || pO.QN("Other", name))
			{
				return true;
			}
			string[] names = jK((JOt)16);
			for (int i = 0; names != null && i < names.Length; i++)
			{
				if (pO.QN(name, names[i]))
				{
					return true;
				}
			}

			return false;
		}
		public virtual bool jx(string name)
		{
			if (pO.QN("rtk", name) || pO.QN("oemkey", name))
			{
				return true;
			}
			return false;
		}
		/// <summary>
		/// Names starting with '_' are internal; null and "" are not.
		/// </summary>
		public bool jQ(string name)
		{
			if (name != null && name.Length >= 1 && name[0] == '_')
			{
				return true;
			}
			return false;
		}
		/// <summary>
		/// 0 when tableType is one of the table types from OQ().oB(), 1 otherwise, so a view type
		/// and an unknown type both count as 1.
		/// </summary>
		public int jF(string tableType)
		{
			JQM names = this.OQ();
			string[] tableTypes = names.oB();
			for (int i = 0; i < tableTypes.Length; i++)
			{
				if (pO.QN(tableTypes[i], tableType))
				{
					return 0;
				}
			}

			return 1;
		}
		/// <summary>
		/// Without an explicit catalog (and unless setting 142), the first catalog from II() is
		/// stored; the schema is picked the same way from DF(Is()) unless setting 143. Both are
		/// then cached with the fallbacks disabled.
		/// </summary>
		private void ResolveDefaultCatalogAndSchema()
		{
			if (DJ("catalog") == null && !WH((JOt)142, false))
			{
				JOd[] catalogs = II();
				if (catalogs != null && catalogs.Length > 0)
				{
					i("catalog", catalogs[0].m());
				}
			}
			if (DJ("schema") == null && !WH((JOt)143, false))
			{
				JGl[] schemas = DF(Is());
				if (schemas != null && schemas.Length > 0)
				{
					i("schema", schemas[0].K());
				}
			}
			// resolved=true skips the default fallbacks, so a missing value stays null or ""
			// rather than taking a default.
			cachedCatalog = ResolveCatalog(true);
			cachedSchema = ResolveSchema(true);
		}
		private void ConfigureLogging()
		{
			try
			{
				logger = null;
				string logFile = IO();
				string logModules = IK();
				int verbosity = Oy();
				if (pO.YF(logFile) && eventSink != null)
				{
					logFile = "SINKEVENT://" + IV();
				}
				object customLog = Y("CustomizedLog");
				if (customLog != null && !(customLog is string))
				{
					logFile = "CUSTOM://";
				}
				if (logFile != null && logFile.Length > 0)
				{
					// With a sink, the target and verbosity are written back as properties;
					// verbosity parses to 3 when missing.
					if (eventSink != null)
					{
						i("logfile", logFile);
						int level = pO.Qw(DJ("Verbosity"), 3);
						i("verbosity", pO.Wz(level));
					}
					An writer = An.k(logFile, verbosity, GetMaxLogFileSize(), GetMaxLogFileCount());
					writer.R("Excel");
					if (eventSink != null)
					{
						writer.p(eventSink);
					}
					if (customLog != null && !(customLog is string))
					{
						writer.w(new BJ(customLog));
					}
					writer.Y(logModules);
					string prefix = DJ("LogPrefix");
					if (!pO.YF(prefix))
					{
						writer.b(prefix);
					}
					string target = writer.E();
					logger = new Ok(target, verbosity);
				}
				if (logFile == null || logFile.Equals(DJ("Logfile")))
				{
					return;
				}
				i("Logfile", logFile);
			}
			catch (System.Exception)
			{
			}
		}
		/// <summary>
		/// Registers the "fileutil" service; EncryptTempFiles defaults to false, and the key
		/// property may be null.
		/// </summary>
		private void RegisterFileUtil()
		{
			bool encrypt = Ws("EncryptTempFiles", false);
			string key = DJ("OAuthEncryptKey");
			ON().Dt("fileutil", new kh(key, encrypt));
		}
		private string GetWorkingDirectory()
		{
			string location = Ou();
			if (!pO.YF(location))
			{
				return location;
			}
			return System.IO.Directory.GetCurrentDirectory();
		}
		/// <summary>
		/// Blank ClientCulture becomes "Invariant" before Gc.ph; GetCulture below falls back to
		/// setting 27 instead.
		/// </summary>
		private System.Globalization.CultureInfo GetClientCulture()
		{
			string culture = DJ("ClientCulture");
			if (pO.YF(culture))
			{
				culture = "Invariant";
			}
			return Gc.ph(culture);
		}
		private System.Globalization.CultureInfo GetCulture()
		{
			string culture = DJ("culture");
			if (pO.YF(culture))
			{
				culture = jB((JOt)27);
			}
			return Gc.pj(culture);
		}
		private string GetMaxLogFileSize()
		{
			string size = DJ("maxlogfilesize");
			return size;
		}
		/// <summary>
		/// -1 when maxlogfilecount is missing or throws Af while parsing.
		/// </summary>
		private int GetMaxLogFileCount()
		{
			int count = WW("maxlogfilecount", -1);
			return count;
		}
		/// <summary>
		/// Loads key=value lines from the runtimesettings file, which must exist or
		/// ConnectionException is thrown. The text is trimmed, each line becomes one pair and every
		/// pair goes through i().
		/// </summary>
		private void LoadRuntimeSettings()
		{
			string path = (string)P.m("runtimesettings");
			if (path != null && path.Length > 0)
			{
				cuB file = new cuB(path);
				if (!file.b())
				{
					throw GJ.b("ConnectionException", "Loading runtime settings failed. The file specified does not exist. File: {0}.", new object[1] { path });
				}
				string content = kM.E(rxo220u.IV.Bs(this), path, 2);
				int start;
				int end;
				// Leading and trailing whitespace is found by hand: for "  a=1\r\nb=2\n", start is
				// 2 and end stops on the '2'.
				for (start = 0; start < content.Length; start++)
				{
					char ch = content[start];
					if (!char.IsWhiteSpace(ch))
					{
						break;
					}
				}
				for (end = content.Length - 1; end > start; end--)
				{
					char ch = content[end];
					if (!char.IsWhiteSpace(ch))
					{
						break;
					}
				}
				// Line breaks become ';' separators, so the example reads "a=1;b=2" for IV.n.
				content = cuZ.m(content, start, end + 1).Replace("\r\n", "\n").Replace("\n", ";");
				cut values = rxo220u.IV.n(content);
				cuV keys = values.K();
				while (keys.Ft())
				{
					string key = (string)keys.FB();
					i(key, (string)values.U(key));
				}

			}
		}
		/// <summary>
		/// Only with setting 56: each sys_connect.rsd property gets its info:default value, or ""
		/// when null, but only when the key is not set already, so explicit values win.
		/// </summary>
		private void LoadDefaultProperties()
		{
			if (!WH((JOt)56, false))
			{
				return;
			}
			JQl<cOA> items = Ku();
			cue<cOA> enumerator = items.U();
			try
			{
				while (enumerator.MoveNext())
				{
					cOA item = enumerator.Current;
					string name = item.MH("info:name");
					if (name != null)
					{
						// Names are lowercased and stripped of whitespace to match the key form
						// i() stores.
						name = pO.fw(name.ToLower(), "\\s+", "");
						// Written with P.HJ directly, so the catalog/schema and uid/pwd aliasing
						// in i() does not apply to defaults.
						if (!P.ContainsKey(name))
						{
							string defaultValue = item.MH("info:default");
							P.HJ(name, defaultValue == null ? "" : defaultValue);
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

			// Defaults were added without i(), so the snapshot is invalidated once here.
			e.T();
		}
		/// <summary>
		/// Connection property items from sys_connect.rsd, without SUMMARY entries; an Af while
		/// loading yields an empty list.
		/// </summary>
		internal JQl<cOA> Ku()
		{
			JQl<cOA> items;
			try
			{
				Jlt loader = new Jlt(this, null);
				items = loader.j("sys_connect.rsd", true);
			}
			catch (Af)
			{
				items = null;
			}
			JQl<cOA> result = new JQl<cOA>();
			if (items != null)
			{
				cue<cOA> enumerator = items.U();
				try
				{
					while (enumerator.MoveNext())
					{
						cOA item = enumerator.Current;
						string type = item.MH("info:type");
						if (!pO.QN("SUMMARY", type))
						{
							result.Add(item);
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
			return result;
		}
		/// <summary>
		/// Creates the provider if needed and calls sc(), logging the elapsed milliseconds at level
		/// 4. On failure it logs at level 0 and rethrows Af, wrapping anything else in Af with an
		/// empty code.
		/// </summary>
		private void TransportConnect()
		{
			ckS message = new ckS();
			message.Mg("Executed connect: ");
			long started = cuW.i();
			try
			{
				if (provider == null)
				{
					provider = OI();
				}
				provider.sc();
			}
			catch (System.Exception ex)
			{
				message.Mg(" Error: " + pO.Fh(ex));
				g(message.ToString(), 0, "INFO", "Connec");
				WL(ex, 0);
				if (ex is Af)
				{
					throw;
				}
				throw new Af("", ckk.i(ex), ex);
			}
			long finished = cuW.i();
			message.Mg("Success: (" + (finished - started) + " ms)");
			g(message.ToString(), 4, "INFO", "Connec");
		}
		/// <summary>
		/// Calls sB() on the provider; errors are logged at level 0 and swallowed, so closing
		/// continues into KO.
		/// </summary>
		private void TransportDisconnect()
		{
			ckS message = new ckS();
			message.Mg("Executed sys_disconnect: ");
			long started = cuW.i();
			dd current;
			try
			{
				current = Iy();
				current.sB();
			}
			catch (System.Exception ex)
			{
				message.Mg(" Error: " + pO.Fh(ex));
				g(message.ToString(), 0, "INFO", "Connec");
				WL(ex, 0);
				return;
			}
			long finished = cuW.i();
			message.Mg("Success: (" + (finished - started) + " ms)");
			g(message.ToString(), 4, "INFO", "Connec");
		}
		private void ConfigureCustomFunctions()
		{
			functionRegistry.G(Ws("allowcustomfunctions", false));
		}
		/// <summary>
		/// Same lazy creation as Iy, used in Open only for its side effect.
		/// </summary>
		private void EnsureProvider()
		{
			if (provider == null)
			{
				try
				{
					provider = OI();
				}
				catch (System.Exception ex)
				{
					g(pO.Fh(ex), 1, "INFO", "Connec");
				}
			}
		}
		/// <summary>
		/// Dialect precedence: a type from the connection string, then setting 46 as an hl instance
		/// or a recognised name, then JMV.G(). A failing type instantiation is logged and falls
		/// through.
		/// </summary>
		private hl CreateDialect()
		{
			hl result = null;
			try
			{
				System.Type dialectType = Os().m();
				if (dialectType != null)
				{
					result = (hl)System.Activator.CreateInstance(dialectType);
				}
			}
			catch (System.Exception ex)
			{
				g(pO.Fh(ex), 1, "INFO", "Connec");
			}
			if (result == null)
			{
				object configured = DQ((JOt)46);
				if (configured is hl)
				{
					result = (hl)configured;
				}
				else if (configured is string)
				{
					if (pO.QN("MySQL", (string)configured))
					{
						result = new JXQ();
					}
				}
			}
			if (result == null)
			{
				result = JMV.G();
			}
			return result;
		}
		/// <summary>
		/// Loads each extension slot in its own try block, so one failure is logged and leaves only
		/// that slot null.
		/// </summary>
		private void LoadExtensions()
		{
			// A fresh set with Settings still null, so the setting-85 lookup just below comes from
			// WhY.H.
			extensions = new tB.ExtensionSet();
			try
			{
				System.Type type = (System.Type)DQ((JOt)85);
				JpQ settings = type == null ? null : (JpQ)System.Activator.CreateInstance(type);
				if (settings != null)
				{
					Attach(settings);
					settings.oW();
				}
				extensions.Settings = settings;
			}
			catch (System.Exception ex)
			{
				g(pO.Fh(ex), 1, "INFO", "Connec");
			}
			// Settings is assigned now, so settings 43, 55, 51, 37 and 36 are resolved through the
			// extension settings object when it is non-null.
			try
			{
				System.Type type = (System.Type)DQ((JOt)43);
				JYV converter = type == null ? null : (JYV)System.Activator.CreateInstance(type);
				if (converter != null)
				{
					Attach(converter);
				}
				extensions.ValueConverter = converter;
			}
			catch (System.Exception ex)
			{
				g(pO.Fh(ex), 1, "INFO", "Connec");
			}
			try
			{
				System.Type type = (System.Type)DQ((JOt)55);
				eI functions = type == null ? null : (eI)System.Activator.CreateInstance(type);
				// Attach ignores null and objects that are not JYX, so no null check is needed
				// here.
				Attach(functions);
				extensions.Functions = functions;
			}
			catch (System.Exception ex)
			{
				g(pO.Fh(ex), 1, "INFO", "Connec");
			}
			try
			{
				object configured = DQ((JOt)51);
				// For settings 51 and 37 a configured value that is not a Type leaves the slot
				// null.
				if (configured is System.Type)
				{
					System.Type type = (System.Type)configured;
					JJJ rewriter = type == null ? null : (JJJ)System.Activator.CreateInstance(type);
					Attach(rewriter);
					extensions.QueryRewriter = rewriter;
				}
			}
			catch (System.Exception ex)
			{
				g(pO.Fh(ex), 1, "INFO", "Connec");
			}
			try
			{
				object configured = DQ((JOt)37);
				if (configured is System.Type)
				{
					System.Type type = (System.Type)configured;
					uS bulkSupport = type == null ? null : (uS)System.Activator.CreateInstance(type);
					Attach(bulkSupport);
					extensions.BulkSupport = bulkSupport;
				}
			}
			catch (System.Exception ex)
			{
				g(pO.Fh(ex), 1, "INFO", "Connec");
			}
			try
			{
				System.Type type = (System.Type)DQ((JOt)36);
				JQM names = type == null ? null : (JQM)System.Activator.CreateInstance(type);
				if (names != null)
				{
					Attach(names);
				}
				extensions.MetadataNames = names;
			}
			catch (System.Exception ex)
			{
				g(pO.Fh(ex), 1, "INFO", "Connec");
			}
		}
		/// <summary>
		/// Parsed only when present; otherwise the field defaults fS.r and fS.H stay.
		/// </summary>
		private void LoadValueModes()
		{
			if (P.ContainsKey("emptyvaluemode"))
			{
				D = fS.G((string)P.m("emptyvaluemode"));
			}
			if (P.ContainsKey("nullvaluemode"))
			{
				bda = fS.f((string)P.m("nullvaluemode"));
			}
		}
		/// <summary>
		/// Loads a profile once: from a profile property ending in ".APIP", else from a Location
		/// with that ending.
		/// </summary>
		private void LoadProfile()
		{
			if (profile == null)
			{
				string profileName = DJ("profile");
				if (pO.z(profileName, ".APIP", true))
				{
					profile = new JcJ(profileName);
				}
				else
				{
					string location = this.Ou();
					if (pO.z(location, ".APIP", true))
					{
						profile = new JcJ(location);
					}
				}
			}
		}
		/// <summary>
		/// Starts from On.l and applies the comma list in order: "-Name" clears that bit and "Name"
		/// sets it, so "A,-A" ends revoked. Names IV.mT maps to 0 have no effect.
		/// </summary>
		private void LoadPermissions()
		{
			string configured = DJ("ProviderPermissions");
			uint granted = On.l;
			if (!pO.YF(configured))
			{
				OV parser = new OV(configured);
				parser.E(',');
				parser.q(true);
				for (OA item = parser.l(); item != null; item = parser.l())
				{
					string name = pO.Wh(item.i);
					bool allow = true;
					// Only a leading '-' revokes; the name is normalised by pO.Wh before the test.
					if (name.IndexOf('-') == 0)
					{
						allow = false;
						name = cuZ.l(name, 1);
					}
					uint permission = rxo220u.IV.mT(name, 0u);
					if (allow)
					{
						granted |= permission;
					}
					else
					{
						granted &= ~permission;
					}
				}
			}
			permissions = granted;
			string logFile = IO();
			// Without the On.P bit, a log file for which An.V returns 1 makes Open fail.
			if ((permissions & On.P) != 0u || pO.YF(logFile))
			{
				return;
			}
			int kind = An.V(logFile);
			if (kind == 1)
			{
				throw GJ.b("EvdeFenConnection", "The provider does not allow the \"{0}\" operation.", new object[1] { "Write to logfile" });
			}
		}
		/// <summary>
		/// Catalog value from the property named by setting 24, or "catalog". Before resolution, a
		/// null falls back to setting 45 and then "EvdeFen" unless setting 142. A blank result
		/// becomes "". It is upper-cased under UpperCaseIdentifiers.
		/// </summary>
		private string ResolveCatalog(bool resolved)
		{
			string catalogProperty = jB((JOt)24);
			string catalog;
			if (pO.YF(catalogProperty))
			{
				catalog = DJ("catalog");
			}
			else
			{
				catalog = DJ(catalogProperty);
			}
			// resolved is true only when ResolveDefaultCatalogAndSchema calls this; Is passes
			// opened, so the fallbacks apply only before open completes.
			if (!resolved && catalog == null)
			{
				string defaultCatalog = jB((JOt)45);
				if (!pO.YF(defaultCatalog))
				{
					catalog = defaultCatalog;
				}
				else if (!WH((JOt)142, false))
				{
					catalog = "EvdeFen";
				}
			}
			if (pO.YF(catalog))
			{
				catalog = "";
			}
			if (If() && catalog != null)
			{
				catalog = catalog.ToUpper();
			}
			return catalog;
		}
		/// <summary>
		/// Schema: the profile-derived value from OZ first, then the property named by WhY.H
		/// setting 114, else "schema". Before open a null falls back to IV.BO(this). A blank value
		/// stays blank, unlike the catalog.
		/// </summary>
		private string ResolveSchema(bool resolved)
		{
			string schema = OZ();
			if (schema == null || schema.Length <= 0)
			{
				string schemaProperty = WhY.H.V((JOt)114);
				if (pO.YF(schemaProperty))
				{
					schema = DJ("schema");
				}
				else
				{
					schema = DJ(schemaProperty);
				}
			}
			if (!resolved && schema == null)
			{
				schema = rxo220u.IV.BO(this);
			}
			if (If() && schema != null)
			{
				schema = schema.ToUpper();
			}
			return schema;
		}
		/// <summary>
		/// Concatenates the columns of every collected table; a second column with the same name
		/// under merged.j throws ckk naming it.
		/// </summary>
		private OY MergeColumns(clp<string, OY> tables)
		{
			OY merged = new OY();
			cuV keys = tables.U();
			while (keys.Ft())
			{
				string key = keys.FB().ToString();
				OY columns = tables.m(key);
				for (int i = 0; i < columns.S(); i++)
				{
					JOl column = columns.j(i);
					if (!merged.j(column.T(), column.rP()))
					{
						merged.S(column);
					}
					else
					{
						throw new ckk(GJ.i("The column name [{0}] already exists.", new object[1] { column.T() }));
					}
				}

			}

			return merged;
		}
		/// <summary>
		/// Resolves the output columns of a SELECT from the collected table map. Star items take a
		/// table's columns, expression items are typed through an evaluated Mn, and column
		/// references are looked up in their table.
		/// </summary>
		private OY GetSelectColumns(JXk statement, clp<string, OY> tables)
		{
			OY result = new OY();
			Jhp<JhX> items = statement.oX();
			Jhl<JhX> enumerator = items.m();
			try
			{
				while (enumerator.MoveNext())
				{
					JhX item = enumerator.Current;
					// An unqualified star uses the statement's main table when it is in the map;
					// otherwise all tables are merged and duplicate names throw.
					if (item is Jtn)
					{
						JMk source = item.ry();
						if (source == null)
						{
							string key = statement.og() == null ? null : statement.og().E().ToLower();
							if (key == null || !tables.ContainsKey(key))
							{
								result = MergeColumns(tables);
							}
							else
							{
								result = tables.m(key);
							}
						}
						else if (tables.ContainsKey(source.E().ToLower()))
						{
							result = tables.m(source.E().ToLower());
						}
					}
					else if (item is Jhu)
					{
						// The column type comes from evaluating the expression in a new OO
						// context; the name is the item's own.
						Mn expression = this.Ic().IQ(item);
						OO context = new OO(this, null, null);
						JXO info = expression.HL(context);
						JOl column = new JOl(0, (string)null, (string)null, (string)null, item.T(), info.F, 0, info.p, info.w, info.T, false, false, false, false, false, false, false, (string)null, (string)null, (System.Collections.Generic.IList<string>)null);
						result.S(column);
					}
					else
					{
						// An unqualified column is taken only from the main table and is skipped
						// when absent there.
						JMk source = item.ry();
						if (source == null)
						{
							string key = statement.og() == null ? null : statement.og().E().ToLower();
							if (key != null && tables.ContainsKey(key))
							{
								OY columns = tables.m(key);
								if (columns.j(item.G(), item.T()))
								{
									result.S(columns.q(item.G(), item.T()));
								}
							}
						}
						else
						{
							// A qualified column's alias is resolved through statement.Y and its
							// name through statement.n before the lookup.
							string key = statement.Y(source.E()).ToLower();
							if (tables.ContainsKey(key))
							{
								OY columns = tables.m(key);
								if (columns.j(statement.n(source.G(), item.G()).G(), item.T()))
								{
									result.S(columns.q(statement.n(source.G(), item.G()).G(), item.T()));
								}
							}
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
			return result;
		}
		/// <summary>
		/// Fills the map recursively: both sides of a compound statement, subqueries from n(), then
		/// joins, sources, the main table and a JMY target. Keys are the lowercased names from E().
		/// </summary>
		private void CollectTableColumns(JXk statement, clp<string, OY> tables)
		{
			if (statement is JMO)
			{
				JMO compound = (JMO)statement;
				CollectTableColumns((JXk)compound.w(), tables);
				CollectTableColumns((JXk)compound.T(), tables);
			}
			// Each subquery is collected first so its own sources are known, then registered with
			// the columns it selects.
			if (statement.n() != null)
			{
				Jhl<JMk> enumerator = statement.n().m();
				try
				{
					while (enumerator.MoveNext())
					{
						JMk table = enumerator.Current;
						if (table.V() != null)
						{
							CollectTableColumns((JXk)table.V(), tables);
							tables.HJ(table.E().ToLower(), GetSelectColumns((JXk)table.V(), tables));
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
			bool derived = false;
			Jhp<JnM> joins = null;
			Jhp<JMk> sources = null;
			if (statement is JMt)
			{
				joins = ((JMt)statement).rJ();
				if (statement is JMR)
				{
					sources = ((JMR)statement).R();
				}
			}
			// More than one source or any join marks columns as derived, e.g. "FROM a JOIN b" has
			// one join.
			if ((sources != null && sources.w() > 1) || (joins != null && joins.w() > 0))
			{
				derived = true;
			}
			if (joins != null)
			{
				Jhl<JnM> enumerator = joins.m();
				try
				{
					while (enumerator.MoveNext())
					{
						JnM join = enumerator.Current;
						if (join.w() != null)
						{
							CollectTableReference(join.w(), tables, derived);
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
			if (sources != null)
			{
				Jhl<JMk> enumerator = sources.m();
				try
				{
					while (enumerator.MoveNext())
					{
						JMk source = enumerator.Current;
						CollectTableReference(source, tables, derived);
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
			if (statement.og() != null)
			{
				CollectTableReference(statement.og(), tables, derived);
			}
			// The JMY target is collected with derived false, so its columns keep their key flags
			// and references.
			if (statement is JMY && (statement as JMY).C() != null)
			{
				CollectTableReference((statement as JMY).C(), tables, false);
			}
		}
		/// <summary>
		/// Registers one table reference: a subquery by its selected columns, nested references
		/// recursively, and a plain table by its metadata columns, each key fetched once.
		/// </summary>
		private void CollectTableReference(JMk table, clp<string, OY> tables, bool derived)
		{
			if (table.V() != null)
			{
				CollectTableColumns((JXk)table.V(), tables);
				tables.HJ(table.E().ToLower(), GetSelectColumns((JXk)table.V(), tables));
			}
			if (table.b() != null)
			{
				JMk inner = table.b();
				if (inner != null)
				{
					CollectTableReference(inner, tables, derived);
				}
			}
			else
			{
				if (table.Y() != null)
				{
					JMk inner = table.Y().w();
					if (inner != null)
					{
						CollectTableReference(inner, tables, derived);
					}
				}
				// Only a plain table with a non-blank name is looked up; an existing key is not
				// fetched again.
				if (table.C() == null && !pO.YF(table.G()))
				{
					string key = table.E().ToLower();
					if (!tables.ContainsKey(key))
					{
						string pseudoColumns = DJ("PseudoColumns");
						Rk options = new Rk();
						options.s = true;
						options.X = false;
						options.t = true;
						if (Ws("ShowAPICallColumn", false))
						{
							options.L = true;
						}
						// Pseudo-columns are included, and the PseudoColumns property is passed to
						// OY.C to shape the list for this table.
						OY columns = new OY(this.w(table.f(), table.A(), table.G(), options)).C(table.G(), false, pseudoColumns);
						// Derived copies drop key flags and references so joined results do not
						// report them.
						if (derived)
						{
							columns = CloneAsDerived(columns);
						}
						tables.HJ(key, columns);
					}
				}
			}
		}
		/// <summary>
		/// Binds this connection to extensions that implement JYX; other objects, and null, are
		/// left as they are.
		/// </summary>
		private void Attach(object extension)
		{
			if (extension is JYX)
			{
				JYX aware = (JYX)extension;
				aware.aD(this);
			}
		}
		internal JGM[] j(string catalog, string schema, string table, Ru options)
		{
			JQM names = this.OQ();
			return t(catalog, schema, table, names.oB(), options);
		}
		/// <summary>
		/// Core table/view query. Without setting 137 the arguments go straight to the provider.
		/// With it, types the provider filters itself (setting 92) get exact names and
		/// re-filtering; the others get a broader query followed by pattern filters.
		/// </summary>
		internal JGM[] t(string catalog, string schema, string table, string[] tableTypes, Ru options)
		{
			dd metadata = GetMetadataProvider();
			JQn result = new JQn();
			JQl<ke> filters = new JQl<ke>();
			ke catalogFilter = ke.h(catalog, "CatalogName", options.V);
			ke schemaFilter = ke.h(schema, "SchemaName", options.V);
			ke tableFilter = ke.h(table, "TableName", options.V);
			// Per BrowsAbleSchemas entry when options.q is set; each schema is queried separately
			// and the results appended.
			if (!WH((JOt)137, false))
			{
				if (options.q && !pO.YF(e.L))
				{
					string[] schemas = pO.bE(e.L, ",");
					for (int i = 0; i < schemas.Length; i++)
					{
						result.O(metadata.y(catalog, schemas[i], table, tableTypes));
					}

				}
				else
				{
					result.O(metadata.y(catalog, schema, table, tableTypes));
				}
			}
			else
			{
				// Setting 92 lists the kinds the provider filters itself, e.g. containing "Tables"
				// but not "Views".
				string[] filterable = (string[])Dc((JOt)92);
				bool tablesFilterable = IndexOf(filterable, "Tables") > -1;
				bool viewsFilterable = IndexOf(filterable, "Views") > -1;
				JQl<string> filteredTypes = new JQl<string>();
				JQl<string> unfilteredTypes = new JQl<string>();
				// With no type list, all table types and all view types are sorted by whether the
				// provider filters them.
				if (tableTypes == null)
				{
					JQM names = OQ();
					if (tablesFilterable)
					{
						pO.bZ(filteredTypes, names.oB());
					}
					else
					{
						pO.bZ(unfilteredTypes, names.oB());
					}
					if (viewsFilterable)
					{
						pO.bZ(filteredTypes, names.ot());
					}
					else
					{
						pO.bZ(unfilteredTypes, names.ot());
					}
				}
				else
				{
					// jF returns 0 for table types and 1 otherwise, so any type not in oB()
					// follows the views rule.
					for (int i = 0; i < tableTypes.Length; i++)
					{
						string tableType = tableTypes[i];
						int kind = jF(tableType);
						if (kind == 0)
						{
							if (tablesFilterable)
							{
								filteredTypes.Add(tableType);
							}
							else
							{
								unfilteredTypes.Add(tableType);
							}
						}
						else if (kind == 1)
						{
							if (viewsFilterable)
							{
								filteredTypes.Add(tableType);
							}
							else
							{
								unfilteredTypes.Add(tableType);
							}
						}
					}

				}
				// Only a filter of kind 1 passes a value down; other kinds send null and rely on
				// the filters afterwards.
				string exactCatalog = catalogFilter.R == 1 ? catalogFilter.x : null;
				string exactSchema = schemaFilter.R == 1 ? schemaFilter.x : null;
				string exactTable = tableFilter.R == 1 ? tableFilter.x : null;
				// Every non-zero filter is reapplied, even an exact one the provider already
				// received.
				if (filteredTypes.oc() > 0)
				{
					result.O(metadata.y(exactCatalog, exactSchema, exactTable, filteredTypes.f()));
					if (catalogFilter.R != 0)
					{
						filters.Add(catalogFilter);
					}
					if (schemaFilter.R != 0)
					{
						filters.Add(schemaFilter);
					}
					if (tableFilter.R != 0)
					{
						filters.Add(tableFilter);
					}
					if (filters.oc() > 0)
					{
						result.E(filters);
					}
				}
				if (unfilteredTypes.oc() > 0)
				{
					filters.Clear();
					JSR cacheSettings = JSt.i((XV)this);
					// The exact table name is dropped unless a metadata cache layer (C or O) is
					// active and either s.j() is false or ForceMetadataCache is set.
					if (!((!s.j() || Ws("ForceMetadataCache", false)) && (cacheSettings.C || cacheSettings.O)))
					{
						exactTable = null;
					}
					bool tableLookup = WhY.H.R((JOt)146, false);
					bool hasInterceptor = WhY.H.E((JOt)88) != null;
					// Setting 146 or a configured interceptor restores the exact table name
					// regardless of the cache rule.
					if (tableLookup || hasInterceptor)
					{
						exactTable = tableFilter.R == 1 ? tableFilter.x : null;
					}
					string[] types = unfilteredTypes.f();
					// Queries each catalog/schema pair when browsing specific schemas (q) or when
					// M allows pair iteration, passing the exact table or null.
					if (options.q && !pO.YF(e.L))
					{
						JGl[] pairs = GetCatalogSchemaPairs(catalog, schema);
						for (int i = 0; i < pairs.Length; i++)
						{
							JGl pair = pairs[i];
							result.O(metadata.y(pair.V(), pair.K(), exactTable, types));
						}

					}
					else if (options.M)
					{
						JGl[] pairs = GetCatalogSchemaPairs(catalog, schema);
						for (int i = 0; i < pairs.Length; i++)
						{
							JGl pair = pairs[i];
							result.O(metadata.y(pair.V(), pair.K(), exactTable, types));
						}

					}
					else
					{
						result.O(metadata.y(exactCatalog, exactSchema, exactTable, types));
					}
					if (IsPatternFilter(catalogFilter))
					{
						filters.Add(catalogFilter);
					}
					if (IsPatternFilter(schemaFilter))
					{
						filters.Add(schemaFilter);
					}
					// The table filter is skipped only when an exact lookup already narrowed the
					// result under setting 146.
					if (!(tableLookup && exactTable != null))
					{
						filters.Add(tableFilter);
					}
					if (filters.oc() > 0)
					{
						result.E(filters);
					}
				}
			}
			// A 1001 filter on TableName is applied when system entries are not requested.
			if (!options.o)
			{
				filters.Clear();
				filters.Add(new ke(1001, null, null, "TableName"));
				result.E(filters);
			}
			if (options.T)
			{
				result.q();
			}
			return result.R();
		}
		internal JGM[] S(string catalog, string schema, string view, Ru options)
		{
			JQM names = OQ();
			return t(catalog, schema, view, names.ot(), options);
		}
		/// <summary>
		/// Column query. JWO.A decides whether the JSO provider answers instead of the chain.
		/// Setting 137 and setting 92 ("Columns") choose between a direct call, provider filtering
		/// plus re-filtering, and a per-table walk. Filters, extension columns and an emptiness
		/// check follow.
		/// </summary>
		internal JOl[] w(string catalog, string schema, string table, Rk options)
		{
			dd metadata;
			// JSO answers these names without touching the provider chain.
			if (JWO.A(catalog, schema, table))
			{
				metadata = new JSO(this);
			}
			else
			{
				metadata = GetMetadataProvider();
			}
			OY columns = new OY();
			ke catalogFilter = ke.h(catalog, "CatalogName", options.H);
			ke schemaFilter = ke.h(schema, "SchemaName", options.H);
			ke tableFilter = ke.h(table, "TableName", options.H);
			JQl<ke> filters = new JQl<ke>();
			if (!WH((JOt)137, false))
			{
				columns.O(metadata.X(catalog, schema, table));
			}
			else if (metadata is JSO)
			{
				columns.O(metadata.X(catalogFilter.x, schemaFilter.x, tableFilter.x));
			}
			else if (IndexOf((string[])Dc((JOt)92), "Columns") > -1)
			{
				columns.O(metadata.X(catalogFilter.x, schemaFilter.x, tableFilter.x));
				if (catalogFilter.R != 0)
				{
					filters.Add(catalogFilter);
				}
				if (schemaFilter.R != 0)
				{
					filters.Add(schemaFilter);
				}
				if (tableFilter.R != 0)
				{
					filters.Add(tableFilter);
				}
			}
			else
			{
				string exactCatalog = catalogFilter.R == 1 ? catalogFilter.x : null;
				string exactSchema = schemaFilter.R == 1 ? schemaFilter.x : null;
				string exactTable = tableFilter.R == 1 ? tableFilter.x : null;
				// Without an exact table, and with s and setting 52 set, every matching table and
				// view is listed (V true) and queried one by one. A failure is wrapped in
				// OR("Columns").
				if (exactTable == null && options.s && WH((JOt)52, true))
				{
					Ru tableOptions = new Ru();
					tableOptions.M = WH((JOt)52, true);
					tableOptions.o = options.X;
					tableOptions.T = false;
					tableOptions.V = true;
					JGM[] tables = j(catalog, schema, table, tableOptions);
					JGM[] views = S(catalog, schema, table, tableOptions);
					int tableCount = tables == null ? 0 : tables.Length;
					int viewCount = views == null ? 0 : views.Length;
					int index = 0;
					int total = tableCount + viewCount;
					while (index < total)
					{
						JGM entry = index < tableCount ? tables[index] : views[index - tableCount];
						try
						{
							columns.O(metadata.X(entry.E(), entry.m(), entry.C()));
						}
						catch (System.Exception ex)
						{
							throw new OR("Columns", pO.Fh(ex), ex);
						}
						index++;
					}

				}
				else
				{
					columns.O(metadata.X(exactCatalog, exactSchema, exactTable));
					if (IsPatternFilter(catalogFilter))
					{
						filters.Add(catalogFilter);
					}
					if (IsPatternFilter(schemaFilter))
					{
						filters.Add(schemaFilter);
					}
					if (IsPatternFilter(tableFilter))
					{
						filters.Add(tableFilter);
					}
				}
			}
			// 1001 drops system entries when X is false and 1002 drops pseudo-columns when t is
			// false, both by TableName.
			if (!options.X)
			{
				filters.Add(new ke(1001, null, null, "TableName"));
			}
			if (!options.t)
			{
				filters.Add(new ke(1002, null, null, "TableName"));
			}
			columns.E(filters);
			// Extension columns are appended after the last column with consecutive ordinals and
			// that column's catalog/schema/table; if the last ordinal is 7, they get 8, 9 and so
			// on.
			if (!(metadata is JSO) && options.L && columns.S() > 0)
			{
				OY extra = IG();
				if (extra != null)
				{
					JOl last = columns.j(columns.S() - 1);
					int ordinal = last.R() + 1;
					for (int k = 0; k < extra.S(); k++)
					{
						JOl column = extra.j(k);
						// An extension column bound to a table is skipped unless the requested
						// table is non-blank and matches it; unbound ones are always added.
						if (!pO.YF(column.Y()) && (pO.YF(table) || !pO.QN(table, column.Y())))
						{
							continue;
						}
						columns.S(JOl.E(column, ordinal++, last.q(), last.m(), last.Y(), last.rt(), column.T(), column.rP(), column.C(), column.A(), column.U(), column.E(), column.l(), column.S(), column.z(), column.qR(), column.qq(), column.qm(), column.qY(), column.qT(), column.qC(), column.qA()));
					}
				}
			}
			// A named table with no columns left is an error; a null table may return an empty
			// array.
			if (table != null && columns.S() <= 0)
			{
				throw GJ.b("ConnectionException", "Unable to retrieve columns for table [{0}].", new object[1] { table == null ? "<NULL>" : table });
			}
			return columns.T();
		}
		/// <summary>
		/// Primary keys: from the provider's Z when it returns any, otherwise synthesised from
		/// key-flagged columns. Names known to JWO.A have none.
		/// </summary>
		internal JGA[] x(string catalog, string schema, string table, RZ options)
		{
			if (JWO.A(catalog, schema, table))
			{
				return new JGA[0];
			}
			dd metadata = GetMetadataProvider();
			JBS keys = new JBS();
			OY columns = new OY();
			ke catalogFilter = ke.h(catalog, "CatalogName", options.K);
			ke schemaFilter = ke.h(schema, "SchemaName", options.K);
			ke tableFilter = ke.h(table, "TableName", options.K);
			JQl<ke> filters = new JQl<ke>();
			if (!WH((JOt)137, false))
			{
				keys.O(metadata.Z(catalog, schema, table));
			}
			else
			{
				string exactCatalog = catalogFilter.R == 1 ? catalogFilter.x : null;
				string exactSchema = schemaFilter.R == 1 ? schemaFilter.x : null;
				string exactTable = tableFilter.R == 1 ? tableFilter.x : null;
				// The walk over tables and views collects provider keys where Z returns them and
				// columns where it returns null.
				if (options.s && WH((JOt)52, true))
				{
					Ru tableOptions = new Ru();
					tableOptions.M = WH((JOt)52, true);
					tableOptions.o = options.O;
					tableOptions.T = false;
					tableOptions.V = true;
					JGM[] tables = j(catalog, schema, table, tableOptions);
					JGM[] views = S(catalog, schema, table, tableOptions);
					int tableCount = tables == null ? 0 : tables.Length;
					int viewCount = views == null ? 0 : views.Length;
					int index = 0;
					int total = tableCount + viewCount;
					while (index < total)
					{
						JGM entry = index < tableCount ? tables[index] : views[index - tableCount];
						try
						{
							JGA[] found = metadata.Z(entry.E(), entry.m(), entry.C());
							if (found != null)
							{
								keys.O(found);
							}
							else
							{
								Rk columnOptions = new Rk();
								columnOptions.s = options.s;
								columnOptions.H = options.K;
								columnOptions.X = options.O;
								columnOptions.t = options.I;
								columns.O(this.w(entry.E(), entry.m(), entry.C(), columnOptions));
							}
						}
						catch (System.Exception ex)
						{
							throw new OR("PrimaryKeys", pO.Fh(ex), ex);
						}
						index++;
					}

				}
				else
				{
					JGA[] found = metadata.Z(exactCatalog, exactSchema, exactTable);
					if (found != null)
					{
						keys.O(found);
					}
					else
					{
						Rk columnOptions = new Rk();
						columnOptions.s = options.s;
						columnOptions.H = options.K;
						columnOptions.X = options.O;
						columnOptions.t = options.I;
						columns.O(this.w(exactCatalog, exactSchema, exactTable, columnOptions));
					}
					if (IsPatternFilter(catalogFilter))
					{
						filters.Add(catalogFilter);
					}
					if (IsPatternFilter(schemaFilter))
					{
						filters.Add(schemaFilter);
					}
					if (IsPatternFilter(tableFilter))
					{
						filters.Add(tableFilter);
					}
				}
			}
			// If any provider keys were collected, only those are returned and the column-derived
			// keys are not built.
			if (keys != null && keys.S() > 0)
			{
				keys.E(filters);
				return keys.n();
			}
			string defaultCatalog = Is();
			string defaultSchema = IW();
			ckS keyName = new ckS(30);
			// The sequence starts at 1 and keeps counting across all key columns gathered.
			short keySequence = 1;
			for (int i = 0; i < columns.S(); i++)
			{
				JOl column = columns.m(i);
				if (!column.qY())
				{
					continue;
				}
				string columnCatalog = column.q();
				if (columnCatalog == null)
				{
					columnCatalog = defaultCatalog;
				}
				string columnSchema = column.m();
				if (columnSchema == null)
				{
					columnSchema = defaultSchema;
				}
				string primaryKeyName = column.eu("PrimaryKeyName");
				keyName.U(0);
				// Without a PrimaryKeyName property the name is built from the parts, e.g. catalog
				// "C", schema "S", table "T" gives "C_S_T_PRIMARYKEY"; a null catalog or schema
				// part is left out.
				if (pO.YF(primaryKeyName))
				{
					if (columnCatalog != null)
					{
						keyName.Mg(columnCatalog).Mg("_");
					}
					if (columnSchema != null)
					{
						keyName.Mg(columnSchema).Mg("_");
					}
					keyName.Mg(column.Y()).Mg("_PRIMARYKEY");
				}
				else
				{
					keyName.Mg(primaryKeyName);
				}
				keys.S(new JGA(keySequence, keyName.ToString(), columnCatalog, columnSchema, column.Y(), column.T(), null));
				keySequence++;
			}

			keys.E(filters);
			return keys.n();
		}
		/// <summary>
		/// Foreign keys from the provider's a(); when it returns null, kind 2 searches every
		/// table's references for ones pointing at this table's key columns, and other kinds read
		/// this table's own references.
		/// </summary>
		internal JOI[] A(string catalog, string schema, string table, int kind)
		{
			dd metadata = GetMetadataProvider();
			JOI[] found = metadata.a(catalog, schema, table, kind);
			if (found != null)
			{
				return found;
			}
			if (2 == kind)
			{
				JOl[] keyColumns = this.GetKeyColumns(catalog, schema, table);
				JGM[] tables = sg(catalog, schema, null);
				ku allReferences = new ku();
				for (int i = 0; i < tables.Length; i++)
				{
					JGM entry = tables[i];
					allReferences.O(GetForeignKeys(entry.E(), entry.m(), entry.C()));
				}

				JOI[] references = allReferences.f();
				ku matching = new ku();
				for (int i = 0; i < keyColumns.Length; i++)
				{
					JOl column = keyColumns[i];
					for (int k = 0; k < references.Length; k++)
					{
						JOI reference = references[k];
						// A reference matches when its S() equals the key column's name and its
						// h() equals the column's table, both under pO.QN.
						if (pO.QN(column.T(), reference.S()) && pO.QN(column.Y(), reference.h()))
						{
							matching.S(reference);
						}
					}

				}
				return matching.f();
			}
			return GetForeignKeys(catalog, schema, table);
		}
		/// <summary>
		/// Procedure query with the same three strategies as t: direct (setting 137 off), provider
		/// filtering (setting 92 "Procedures") or an exact/pair query followed by filters.
		/// </summary>
		internal JGV[] f(string catalog, string schema, string procedure, fY options)
		{
			dd metadata = GetMetadataProvider();
			ke catalogFilter = ke.h(catalog, "CatalogName", options.n);
			ke schemaFilter = ke.h(schema, "SchemaName", options.n);
			ke procedureFilter = ke.h(procedure, "ProcedureName", options.n);
			JQY result = new JQY();
			JQl<ke> filters = new JQl<ke>();
			if (!WH((JOt)137, false))
			{
				result.O(metadata.ss(catalog, schema, procedure));
			}
			else if (IndexOf((string[])Dc((JOt)92), "Procedures") > -1)
			{
				result.O(metadata.ss(null, null, null));
				if (catalogFilter.R != 0)
				{
					filters.Add(catalogFilter);
				}
				if (schemaFilter.R != 0)
				{
					filters.Add(schemaFilter);
				}
				if (procedureFilter.R != 0)
				{
					filters.Add(procedureFilter);
				}
			}
			else
			{
				string exactCatalog = catalogFilter.R == 1 ? catalogFilter.x : null;
				string exactSchema = schemaFilter.R == 1 ? schemaFilter.x : null;
				// No procedure name is passed on this path, so the procedure filter below always
				// does the narrowing.
				string exactProcedure = null;
				if (options.p)
				{
					JGl[] pairs = this.GetCatalogSchemaPairs(catalog, schema);
					for (int i = 0; i < pairs.Length; i++)
					{
						JGl pair = pairs[i];
						result.O(metadata.ss(pair.V(), pair.K(), exactProcedure));
					}

				}
				else
				{
					result.O(metadata.ss(exactCatalog, exactSchema, exactProcedure));
				}
				if (IsPatternFilter(catalogFilter))
				{
					filters.Add(catalogFilter);
				}
				if (IsPatternFilter(schemaFilter))
				{
					filters.Add(schemaFilter);
				}
				filters.Add(procedureFilter);
			}
			// 1001 drops system procedures unless C includes them; k then applies result.q().
			if (!options.C)
			{
				filters.Add(new ke(1001, null, null, "ProcedureName"));
			}
			result.E(filters);
			if (options.k)
			{
				result.q();
			}
			return result.w();
		}
		/// <summary>
		/// Procedure parameter query. Without an exact procedure name, and with u and setting 52
		/// set, procedures are listed first and each one is queried. Direction filters are added at
		/// the end.
		/// </summary>
		internal JGX[] b(string catalog, string schema, string procedure, fJ options)
		{
			dd metadata = GetMetadataProvider();
			ke catalogFilter = ke.h(catalog, "CatalogName", options.F);
			ke schemaFilter = ke.h(schema, "SchemaName", options.F);
			ke procedureFilter = ke.h(procedure, "ProcedureName", options.F);
			JQc result = new JQc();
			JQl<ke> filters = new JQl<ke>();
			if (!WH((JOt)137, false))
			{
				result.O(metadata.sW(catalog, schema, procedure));
			}
			else if (IndexOf((string[])Dc((JOt)92), "SPParameters") > -1)
			{
				result.O(metadata.sW(null, null, null));
				if (catalogFilter.R != 0)
				{
					filters.Add(catalogFilter);
				}
				if (schemaFilter.R != 0)
				{
					filters.Add(schemaFilter);
				}
				if (procedureFilter.R != 0)
				{
					filters.Add(procedureFilter);
				}
			}
			else
			{
				string exactCatalog = catalogFilter.R == 1 ? catalogFilter.x : null;
				string exactSchema = schemaFilter.R == 1 ? schemaFilter.x : null;
				string exactProcedure = procedureFilter.R == 1 ? procedureFilter.x : null;
				if (exactProcedure == null && options.u && WH((JOt)52, true))
				{
					fY procedureOptions = new fY();
					procedureOptions.p = WH((JOt)52, true);
					procedureOptions.C = options.G;
					procedureOptions.k = false;
					JGV[] procedures = this.f(exactCatalog, exactSchema, exactProcedure, procedureOptions);
					if (procedures != null)
					{
						for (int i = 0; i < procedures.Length; i++)
						{
							JGV entry = procedures[i];
							result.O(metadata.sW(entry.V(), entry.w(), entry.b()));
						}

					}
				}
				else
				{
					result.O(metadata.sW(exactCatalog, exactSchema, exactProcedure));
				}
				if (IsPatternFilter(catalogFilter))
				{
					filters.Add(catalogFilter);
				}
				if (IsPatternFilter(schemaFilter))
				{
					filters.Add(schemaFilter);
				}
				if (IsPatternFilter(procedureFilter))
				{
					filters.Add(procedureFilter);
				}
			}
			// The "6" direction filter is considered only when J is false and added when
			// IsPatternFilter accepts it.
			if (!options.J)
			{
				ke resultFilter = new ke(6, "6", null, "Direction");
				if (IsPatternFilter(resultFilter))
				{
					filters.Add(resultFilter);
				}
			}
			// The "5" and "3" direction filters are always added, whatever the options.
			ke returnFilter = new ke(6, "5", null, "Direction");
			filters.Add(returnFilter);
			ke outputFilter = new ke(6, "3", null, "Direction");
			filters.Add(outputFilter);
			result.E(filters);
			return result.m();
		}
		/// <summary>
		/// Index query; when the provider returns null for a table, IV.l builds the indexes for it
		/// instead.
		/// </summary>
		internal JOO[] h(string catalog, string schema, string table, fc options)
		{
			ke catalogFilter = ke.h(catalog, "CatalogName", options.U);
			ke schemaFilter = ke.h(schema, "SchemaName", options.U);
			ke tableFilter = ke.h(table, "TableName", options.U);
			string exactCatalog = catalogFilter.R == 1 ? catalogFilter.x : null;
			string exactSchema = schemaFilter.R == 1 ? schemaFilter.x : null;
			string exactTable = tableFilter.R == 1 ? tableFilter.x : null;
			JJB result = new JJB();
			JQl<ke> filters = new JQl<ke>();
			dd metadata = GetMetadataProvider();
			if (!WH((JOt)137, false))
			{
				JOO[] indexes = metadata.sL(catalog, schema, table);
				if (indexes == null)
				{
					indexes = rxo220u.IV.l(this, catalog, schema, table);
				}
				result.O(indexes);
			}
			else
			{
				if (exactTable == null && options.W)
				{
					Ru tableOptions = new Ru();
					tableOptions.M = WH((JOt)52, true);
					tableOptions.o = options.r;
					tableOptions.T = false;
					tableOptions.V = true;
					JGM[] tables = j(catalog, schema, table, tableOptions);
					JGM[] views = S(catalog, schema, table, tableOptions);
					int tableCount = tables == null ? 0 : tables.Length;
					int viewCount = views == null ? 0 : views.Length;
					int index = 0;
					int total = tableCount + viewCount;
					while (index < total)
					{
						JGM entry = index < tableCount ? tables[index] : views[index - tableCount];
						JOO[] indexes = metadata.sL(entry.E(), entry.m(), entry.C());
						if (indexes == null)
						{
							indexes = rxo220u.IV.l(this, entry.E(), entry.m(), entry.C());
						}
						result.O(indexes);
						index++;
					}

				}
				else
				{
					JOO[] indexes = metadata.sL(exactCatalog, exactSchema, exactTable);
					if (indexes == null)
					{
						indexes = rxo220u.IV.l(this, exactCatalog, exactSchema, exactTable);
					}
					result.O(indexes);
				}
				if (IsPatternFilter(catalogFilter))
				{
					filters.Add(catalogFilter);
				}
				if (IsPatternFilter(schemaFilter))
				{
					filters.Add(schemaFilter);
				}
				if (IsPatternFilter(tableFilter))
				{
					filters.Add(tableFilter);
				}
			}
			result.E(filters);
			if (options.y)
			{
				result.q();
			}
			return result.K();
		}
		/// <summary>
		/// Lists catalog/schema pairs to query. Missing exact values come from properties under
		/// settings 142/143 or from Is()/IW(), and the four combinations of those settings decide
		/// how catalogs and schemas are listed. Pattern filters are applied when no exact schema is
		/// known, and user-defined view schemas are merged in.
		/// </summary>
		private JGl[] GetCatalogSchemaPairs(string catalog, string schema)
		{
			ke catalogFilter = ke.h(catalog, "CatalogName", true);
			ke schemaFilter = ke.h(schema, "SchemaName", true);
			string exactCatalog = catalogFilter.R == 1 ? catalogFilter.x : null;
			string exactSchema = schemaFilter.R == 1 ? schemaFilter.x : null;
			JOd[] catalogs = null;
			JlG pairs = new JlG();
			bool catalogFromSettings = WH((JOt)142, false);
			bool schemaFromSettings = WH((JOt)143, false);
			// With setting 142 the property named by setting 24 wins over "catalog"; if both are
			// blank the catalog stays null and is listed below.
			if (exactCatalog == null)
			{
				if (catalogFromSettings)
				{
					if (!pO.YF(DJ(jB((JOt)24))))
					{
						exactCatalog = DJ(jB((JOt)24));
					}
					else if (!pO.YF(DJ("catalog")))
					{
						exactCatalog = DJ("catalog");
					}
				}
				else
				{
					exactCatalog = Is();
				}
			}
			if (exactSchema == null)
			{
				if (schemaFromSettings)
				{
					if (!pO.YF(DJ(jB((JOt)114))))
					{
						exactSchema = DJ(jB((JOt)114));
					}
					else if (!pO.YF(DJ("schema")))
					{
						exactSchema = DJ("schema");
					}
				}
				else
				{
					exactSchema = IW();
				}
			}
			try
			{
				// With both from settings: one catalog, or all from II(), and for each either its
				// schemas from DF or the exact schema.
				if (catalogFromSettings && schemaFromSettings)
				{
					if (exactCatalog != null)
					{
						catalogs = new JOd[1];
						catalogs[0] = new JOd(exactCatalog, null);
					}
					else
					{
						catalogs = II();
					}
					if (catalogs != null && catalogs.Length > 0)
					{
						if (exactSchema == null)
						{
							for (int i = 0; i < catalogs.Length; i++)
							{
								JOd entry = catalogs[i];
								JGl[] schemas = DF(entry.m());
								if (schemas != null)
								{
									for (int k = 0; k < schemas.Length; k++)
									{
										pairs.S(schemas[k]);
									}

								}
							}

						}
						else
						{
							for (int i = 0; i < catalogs.Length; i++)
							{
								JOd entry = catalogs[i];
								pairs.S(new JGl(entry.m(), exactSchema, null));
							}

						}
					}
				}
				else if (catalogFromSettings && !schemaFromSettings)
				{
					// A missing catalog is expanded to every catalog from II(), each paired with
					// the same schema.
					if (exactCatalog == null)
					{
						catalogs = II();
						for (int i = 0; catalogs != null && i < catalogs.Length; i++)
						{
							pairs.S(new JGl(catalogs[i].m(), exactSchema, null));
						}

					}
					else
					{
						pairs.S(new JGl(exactCatalog, exactSchema, null));
					}
				}
				else if (!catalogFromSettings && schemaFromSettings)
				{
					// A missing schema is expanded to all schemas from DF(null), which keeps the
					// catalog blank when setting 137 is on.
					if (exactSchema == null)
					{
						JGl[] schemas = DF(null);
						if (schemas != null)
						{
							for (int i = 0; i < schemas.Length; i++)
							{
								pairs.S(schemas[i]);
							}

						}
					}
					else
					{
						pairs.S(new JGl(exactCatalog, exactSchema, null));
					}
				}
				else
				{
					pairs.S(new JGl(exactCatalog, exactSchema, null));
				}
				// Filters run only when the schema was not exact, since an exact schema already
				// fixes the pairs.
				if (exactSchema == null)
				{
					JQl<ke> filters = new JQl<ke>();
					if (catalogFilter.R != 0)
					{
						filters.Add(catalogFilter);
					}
					if (schemaFilter.R != 0)
					{
						filters.Add(schemaFilter);
					}
					if (filters.oc() > 0)
					{
						pairs.E(filters);
					}
				}
				// s.j() or no views file means no user-defined view schemas to merge.
				if (s.j() || pO.YF(OX()))
				{
					return pairs.R();
				}
				uA views = new uA(this, null);
				if (Y("UserDefinedViewsStore") != null)
				{
					object store = Y("UserDefinedViewsStore");
					views.d(new uQ(this, store));
				}
				views.d(ud.R(this, OX()));
				if (views.O())
				{
					JGl[] viewSchemas = views.G();
					for (int i = 0; i < viewSchemas.Length; i++)
					{
						JGl entry = viewSchemas[i];
						if (pairs.l(entry.V(), entry.K()) == -1)
						{
							pairs.S(entry);
						}
					}

				}
			}
			catch (System.Exception ex)
			{
				throw new Af("ConnectionException", ckk.i(ex), ex);
			}
			return pairs.R();
		}
		/// <summary>
		/// Builds the metadata chain once, from the inside out: provider, logging wrapper, cache
		/// layers, interceptor, user-defined views. For example, cachemetadata on, the legacy
		/// cache, UsesCache true, an interceptor and a views file give
		/// uA(Jpe(JJp(uI(logging(provider))))).
		/// </summary>
		private dd GetMetadataProvider()
		{
			if (metadataProvider == null)
			{
				dd current = Iy();
				// The logging wrapper is always present, even when no other layer is added.
				current = new tB.LoggingMetadataProvider(current, this);
				// Cache layers, the interceptor and views apply only when s.j() is false or
				// ForceMetadataCache is set.
				if (!s.j() || Ws("ForceMetadataCache", false))
				{
					JSR cacheSettings = JSt.i((XV)this);
					if (Ws("cachemetadata", false))
					{
						if (Ws("UseNewMetadataCache", true))
						{
							// The new cache connects immediately; a failure is logged under META
							// and rethrown as a plain Exception carrying the same message.
							if (UsesCache(cacheSettings))
							{
								current = new JSt(this, current);
								try
								{
									current.sc();
								}
								catch (System.Exception ex)
								{
									string message = pO.Fh(ex);
									g(message, 1, "META", "Schema");
									throw new System.Exception(message, ex);
								}
							}
						}
						else
						{
							// This branch only runs with cachemetadata on, so the uI layer is
							// always added here.
							if (Ws("cachemetadata", false))
							{
								current = new uI(this, current);
							}
							if (UsesCache(cacheSettings))
							{
								current = new JJp(this, current);
							}
						}
					}
					else
					{
						if (UsesCache(cacheSettings))
						{
							current = new JSt(this, current);
							try
							{
								current.sc();
							}
							catch (System.Exception ex)
							{
								string message = "Unable to connect to the caching database.";
								g(message, 1, "META", "Schema");
								throw new System.Exception(message, ex);
							}
						}
					}
					// The interceptor type comes from setting 88 through Dc, so extension settings
					// can supply it.
					JJI interceptor = this.CreateInterceptor();
					if (interceptor != null)
					{
						current = new Jpe(this, current, interceptor);
					}
					// Views are the outermost layer, so their entries are merged over cached or
					// intercepted results.
					if (!pO.YF(this.OX()))
					{
						uA views = new uA(this, current);
						if (Y("UserDefinedViewsStore") != null)
						{
							object store = Y("UserDefinedViewsStore");
							views.d(new uQ(this, store));
						}
						views.d(ud.R(this, OX()));
						current = views;
					}
				}
				// Cached until KO clears it; property changes after this point do not rebuild the
				// chain.
				metadataProvider = current;
			}
			return metadataProvider;
		}
		/// <summary>
		/// Columns of the table, pseudo-columns included, that are flagged as keys by qY().
		/// </summary>
		private JOl[] GetKeyColumns(string catalog, string schema, string table)
		{
			OY columns = U(catalog, schema, table, true);
			OY keyColumns = new OY();
			foreach (JOl column in columns.T())
			{
				if (column.qY())
				{
					keyColumns.S(column);
				}
			}

			return keyColumns.T();
		}
		/// <summary>
		/// Converts each column with a reference into foreign-key entries through IV.mC, sharing
		/// one seen map across columns; with no references it returns JWO.U.
		/// </summary>
		private JOI[] GetForeignKeys(string catalog, string schema, string table)
		{
			OY columns = U(catalog, schema, table, true);
			ku references = null;
			cut seen = new cut();
			for (int i = 0; i < columns.S(); i++)
			{
				JOl column = columns.j(i);
				if (pO.YF(column.qA()))
				{
					continue;
				}
				if (references == null)
				{
					references = new ku();
				}
				references.O(rxo220u.IV.mC(column, seen));
			}

			if (references == null)
			{
				return JWO.U;
			}
			return references.f();
		}
		/// <summary>
		/// True when any of the eight cache flags is set.
		/// </summary>
		private bool UsesCache(JSR settings)
		{
			return settings.y || settings.S || settings.f || settings.L || settings.E || settings.T || settings.C || settings.O;
		}
		/// <summary>
		/// Cache settings parsed from the unmasked string Io(); a parse failure returns a default
		/// cJO.
		/// </summary>
		public cJO Bs()
		{
			cJO settings;
			try
			{
				settings = cJO.V(Io(), (clp<string, string>)null, (cJO)null);
			}
			catch (System.Exception)
			{
				settings = new cJO();
			}
			return settings;
		}
		/// <summary>
		/// Copies columns for derived sources: the ordinal becomes the list position, the key flag
		/// read by qY() is cleared and the reference read by qA() becomes null.
		/// </summary>
		private static OY CloneAsDerived(OY columns)
		{
			JQl<JOl> result = new JQl<JOl>();
			if (columns != null)
			{
				for (int i = 0; i < columns.S(); i++)
				{
					JOl column = columns.m(i);
					JOl copy = JOl.E(column, i, column.q(), column.m(), column.Y(), column.rt(), column.T(), column.rP(), column.C(), 0, column.U(), column.E(), column.l(), false, false, false, true, false, false, false, column.qC(), (string)null);
					result.Add(copy);
				}
			}
			OY derived = new OY(result.f());
			return derived;
		}
		/// <summary>
		/// Lowercases the name; null removes any existing entry, and otherwise options.E sets the
		/// value.
		/// </summary>
		private static void SetOption(cut options, string name, string value)
		{
			string key = name.ToLower();
			if (value == null)
			{
				if (options.ContainsKey(key))
				{
					options.Remove(key);
				}
			}
			else
			{
				options.E(key, value);
			}
		}
		/// <summary>
		/// Interlocked increment makes ids unique across threads in the process; the first is "1".
		/// </summary>
		internal static string BO()
		{
			string id = System.Threading.Interlocked.Increment(ref connectionCounter) + "";
			return id;
		}
		private static int IndexOf(string[] values, string value)
		{
			if (values != null)
			{
				for (int i = 0; i < values.Length; i++)
				{
					if (pO.QN(values[i], value))
					{
						return i;
					}
				}

			}
			return -1;
		}
		/// <summary>
		/// Filter kinds 2, 3, 4 and 6 count as patterns to reapply after fetching; kind 1 is sent
		/// as an exact name and 0 means no filter.
		/// </summary>
		private static bool IsPatternFilter(ke filter)
		{
			return filter.R == 4 || filter.R == 2 || filter.R == 3 || filter.R == 6;
		}
		public static object I = new object();
		/// <summary>
		/// Shared by BO across all instances, and read only through Interlocked.Increment.
		/// </summary>
		private static long connectionCounter = 0;
		private static object syncRoot = new object();
		/// <summary>
		/// Wraps the provider so each metadata call is logged at level 2 before it runs and at
		/// level 1 with the row count and elapsed ms. Results are adjusted to ReturnCatalog,
		/// ReturnSchema and UpperCaseIdentifiers, and errors are logged and rethrown.
		/// </summary>
		internal sealed class LoggingMetadataProvider : td, tl
		{
			private tB owner;
			public LoggingMetadataProvider(dd inner, tB connection)
				: base(connection, inner)
			{
				owner = connection;
			}
			/// <summary>
			/// Catalog listing; with ReturnCatalog off a non-null result becomes an empty array
			/// rather than having its names nulled.
			/// </summary>
			public override JOd[] sJ()
			{
				owner.g(GY.Y("Executing catalog query", new object[0]), 2, "META", "Schema");
				long started = cuW.i();
				try
				{
					JOd[] catalogs = su().sJ();
					if (catalogs != null)
					{
						owner.e.Y(owner);
						tB.Az settings = owner.e;
						if (!settings.h)
						{
							catalogs = new JOd[0];
						}
					}
					long finished = cuW.i();
					owner.g(GY.Y("Executed  catalog query", new object[0]) + " " + GY.Y("Success: {0} results ({1} ms)", new object[2] { catalogs == null ? 0 : catalogs.Length, finished - started }), 1, "META", "Schema");
					return catalogs;
				}
				catch (System.Exception ex)
				{
					owner.g(GY.Y("Executed  catalog query", new object[0]) + " " + GY.Y("Error: {0}", new object[1] { pO.Fh(ex) }), 1, "META", "Schema");
					throw;
				}
			}
			public override JGl[] sX(string catalog)
			{
				owner.g(GY.Y("Executing schema query: [{0}]", new object[1] { catalog == null ? "<NULL>" : catalog }), 2, "META", "Schema");
				long started = cuW.i();
				try
				{
					JGl[] schemas = su().sX(catalog);
					if (schemas != null)
					{
						tB.Az settings = owner.Oj();
						// Schemas are rebuilt only when an option changes them; an unchanged entry
						// keeps its original object.
						if (settings.bdy || !settings.h || !settings.W)
						{
							JGl[] adjusted = new JGl[schemas.Length];
							for (int i = 0; i < schemas.Length; i++)
							{
								JGl schema = schemas[i];
								string catalogName = schema.V();
								string schemaName = schema.K();
								bool changed = false;
								if (!settings.h && catalogName != null)
								{
									catalogName = null;
									changed = true;
								}
								if (!settings.W && schemaName != null)
								{
									schemaName = null;
									changed = true;
								}
								if (settings.bdy)
								{
									catalogName = pO.WD(catalogName);
									schemaName = pO.WD(schemaName);
									changed = true;
								}
								if (changed)
								{
									adjusted[i] = JGl.O(schema, catalogName, schemaName);
								}
								else
								{
									adjusted[i] = schema;
								}
							}
							schemas = adjusted;
						}
					}
					long finished = cuW.i();
					owner.g(GY.Y("Executed  schema query: [{0}]", new object[1] { catalog == null ? "<NULL>" : catalog }) + " " + GY.Y("Success: {0} results ({1} ms)", new object[2] { schemas == null ? 0 : schemas.Length, finished - started }), 1, "META", "Schema");
					return schemas;
				}
				catch (System.Exception ex)
				{
					owner.g(GY.Y("Executed  schema query: [{0}]", new object[1] { catalog == null ? "<NULL>" : catalog }) + " " + GY.Y("Error: {0}", new object[1] { pO.Fh(ex) }), 1, "META", "Schema");
					throw;
				}
			}
			/// <summary>
			/// Tables are gathered through QueryTables, which applies the Tables/Views properties
			/// before logging.
			/// </summary>
			public override JGM[] y(string catalog, string schema, string table, string[] tableTypes)
			{
				owner.g(GY.Y("Executing table schema query: [{0}]", new object[1] { table == null ? "<NULL>" : table }), 2, "META", "Schema");
				long started = cuW.i();
				try
				{
					JGM[] tables = this.QueryTables(catalog, schema, table, tableTypes);
					long finished = cuW.i();
					owner.g(GY.Y("Executed  table schema query: Table: [{0}]", new object[1] { table == null ? "<NULL>" : table }) + " " + GY.Y("Success: {0} results ({1} ms)", new object[2] { tables == null ? 0 : tables.Length, finished - started }), 1, "META", "Schema");
					return tables;
				}
				catch (System.Exception ex)
				{
					owner.g(GY.Y("Executed  table schema query: Table: [{0}]", new object[1] { table == null ? "<NULL>" : table }) + " " + GY.Y("Error: {0}", new object[1] { pO.Fh(ex) }), 1, "META", "Schema");
					throw;
				}
			}
			/// <summary>
			/// Column results are adjusted in place; the array from the inner provider is modified
			/// and returned.
			/// </summary>
			public override JOl[] X(string catalog, string schema, string table)
			{
				owner.g(GY.Y("Executing column schema query: [{0}]", new object[1] { table == null ? "<NULL>" : table }), 2, "META", "Schema");
				long started = cuW.i();
				try
				{
					JOl[] columns = su().X(catalog, schema, table);
					tB.Az settings = owner.Oj();
					// When the provider filters columns itself (setting 92), ordinals are
					// renumbered per table.
					bool renumber = tB.IndexOf((string[])owner.Dc((JOt)92), "Columns") > -1;
					if (columns != null && (settings.bdy || !settings.h || !settings.W || renumber))
					{
						int ordinal = 0;
						for (int i = 0; i < columns.Length; i++)
						{
							JOl column = columns[i];
							string catalogName = column.q();
							string schemaName = column.m();
							string tableName = column.Y();
							string columnName = column.T();
							int position = column.R();
							bool changed = false;
							if (!settings.h && catalogName != null)
							{
								catalogName = null;
								changed = true;
							}
							if (!settings.W && schemaName != null)
							{
								schemaName = null;
								changed = true;
							}
							if (settings.bdy)
							{
								catalogName = pO.WD(catalogName);
								schemaName = pO.WD(schemaName);
								tableName = pO.WD(tableName);
								columnName = pO.WD(columnName);
								changed = true;
							}
							// The ordinal restarts at 0 whenever table, schema or catalog differs
							// from the previous row, so T1.a, T1.b, T2.c get 0, 1, 0.
							if (renumber)
							{
								if (i > 0)
								{
									JOl previous = columns[i - 1];
									if (!pO.QN(tableName, previous.Y()) || !pO.QN(schemaName, previous.m()) || !pO.QN(catalogName, previous.q()))
									{
										ordinal = 0;
									}
								}
								if (position != ordinal)
								{
									position = ordinal;
									changed = true;
								}
								ordinal++;
							}
							if (changed)
							{
								columns[i] = JOl.E(column, position, catalogName, schemaName, tableName, tableName, columnName, columnName, column.C(), column.A(), column.U(), column.E(), column.l(), column.S(), column.z(), column.qR(), column.qq(), column.qm(), column.qY(), column.qT(), column.qC(), column.qA());
							}
						}
					}
					long finished = cuW.i();
					owner.g(GY.Y("Executed  column schema query: [{0}]", new object[1] { table == null ? "<NULL>" : table }) + " " + GY.Y("Success: {0} results ({1} ms)", new object[2] { columns == null ? 0 : columns.Length, finished - started }), 1, "META", "Schema");
					return columns;
				}
				catch (System.Exception ex)
				{
					owner.g(GY.Y("Executed  column schema query: [{0}]", new object[1] { table == null ? "<NULL>" : table }) + " " + GY.Y("Error: {0}", new object[1] { pO.Fh(ex) }), 1, "META", "Schema");
					throw;
				}
			}
			/// <summary>
			/// Procedure entries are replaced in the returned array only when an option changed
			/// them; no renumbering applies.
			/// </summary>
			public override JGV[] ss(string catalog, string schema, string procedure)
			{
				owner.g(GY.Y("Executing procedure schema query: [{0}]", new object[1] { procedure == null ? "<NULL>" : procedure }), 2, "META", "Schema");
				long started = cuW.i();
				try
				{
					JGV[] procedures = su().ss(catalog, schema, procedure);
					if (procedures != null)
					{
						tB.Az settings = owner.Oj();
						if (settings.bdy || !settings.h || !settings.W)
						{
							int index = 0;
							int count = procedures.Length;
							while (index < count)
							{
								JGV entry = procedures[index];
								string catalogName = entry.V();
								string schemaName = entry.w();
								string procedureName = entry.b();
								bool changed = false;
								if (!settings.h && catalogName != null)
								{
									catalogName = null;
									changed = true;
								}
								if (!settings.W && schemaName != null)
								{
									schemaName = null;
									changed = true;
								}
								if (settings.bdy)
								{
									catalogName = pO.WD(catalogName);
									schemaName = pO.WD(schemaName);
									procedureName = pO.WD(procedureName);
									changed = true;
								}
								if (changed)
								{
									procedures[index] = JGV.Y(entry, catalogName, schemaName, procedureName, entry.f(), entry.A(), entry.O());
								}
								index++;
							}
						}
					}
					long finished = cuW.i();
					owner.g(GY.Y("Executed  procedure schema query: [{0}]", new object[1] { procedure == null ? "<NULL>" : procedure }) + " " + GY.Y("Success: {0} results ({1} ms)", new object[2] { procedures == null ? 0 : procedures.Length, finished - started }), 1, "META", "Schema");
					return procedures;
				}
				catch (System.Exception ex)
				{
					owner.g(GY.Y("Executed  procedure schema query: [{0}]", new object[1] { procedure == null ? "<NULL>" : procedure }) + " " + GY.Y("Error: {0}", new object[1] { pO.Fh(ex) }), 1, "META", "Schema");
					throw;
				}
			}
			/// <summary>
			/// Parameter entries are adjusted like procedures, with the parameter name also passed
			/// through pO.WD.
			/// </summary>
			public override JGX[] sW(string catalog, string schema, string procedure)
			{
				owner.g(GY.Y("Executing procedure parameters schema query: [{0}]", new object[1] { procedure == null ? "<NULL>" : procedure }), 2, "META", "Schema");
				long started = cuW.i();
				try
				{
					JGX[] parameters = su().sW(catalog, schema, procedure);
					if (parameters != null)
					{
						tB.Az settings = owner.Oj();
						if (settings.bdy || !settings.h || !settings.W)
						{
							int index = 0;
							while (index < parameters.Length)
							{
								JGX entry = parameters[index];
								string catalogName = entry.l();
								string schemaName = entry.p();
								string procedureName = entry.V();
								string parameterName = entry.q();
								bool changed = false;
								if (!settings.h && catalogName != null)
								{
									catalogName = null;
									changed = true;
								}
								if (!settings.W && schemaName != null)
								{
									schemaName = null;
									changed = true;
								}
								if (settings.bdy)
								{
									catalogName = pO.WD(catalogName);
									schemaName = pO.WD(schemaName);
									procedureName = pO.WD(procedureName);
									parameterName = pO.WD(parameterName);
									changed = true;
								}
								if (changed)
								{
									parameters[index] = JGX.I(entry, entry.S(), entry.x(), catalogName, schemaName, procedureName, parameterName, entry.A(), entry.G(), entry.i(), entry.w(), entry.eS(), entry.ex(), entry.el(), entry.ep(), entry.eV());
								}
								index++;
							}

						}
					}
					long finished = cuW.i();
					owner.g(GY.Y("Executed  procedure parameters schema query: [{0}]", new object[1] { procedure == null ? "<NULL>" : procedure }) + " " + GY.Y("Success: {0} results ({1} ms)", new object[2] { parameters == null ? 0 : parameters.Length, finished - started }), 1, "META", "Schema");
					return parameters;
				}
				catch (System.Exception ex)
				{
					owner.g(GY.Y("Executed  procedure parameters schema query: [{0}]", new object[1] { procedure == null ? "<NULL>" : procedure }) + " " + GY.Y("Error: {0}", new object[1] { pO.Fh(ex) }), 1, "META", "Schema");
					throw;
				}
			}
			/// <summary>
			/// Index rows get the same adjustments, with index and column names included.
			/// </summary>
			public override JOO[] sL(string catalog, string schema, string table)
			{
				owner.g(GY.Y("Executing indexes schema query: [{0}]", new object[1] { table == null ? "<NULL>" : table }), 2, "META", "Schema");
				long started = cuW.i();
				try
				{
					JOO[] indexes = su().sL(catalog, schema, table);
					if (indexes != null)
					{
						tB.Az settings = owner.Oj();
						if (settings.bdy || !settings.h || !settings.W)
						{
							int index = 0;
							while (index < indexes.Length)
							{
								JOO entry = indexes[index];
								string catalogName = entry.n();
								string schemaName = entry.w();
								string tableName = entry.j();
								string indexName = entry.S();
								string columnName = entry.U();
								bool changed = false;
								if (!settings.h && catalogName != null)
								{
									catalogName = null;
									changed = true;
								}
								if (!settings.W && schemaName != null)
								{
									schemaName = null;
									changed = true;
								}
								if (settings.bdy)
								{
									catalogName = pO.WD(catalogName);
									schemaName = pO.WD(schemaName);
									tableName = pO.WD(tableName);
									indexName = pO.WD(indexName);
									columnName = pO.WD(columnName);
									changed = true;
								}
								if (changed)
								{
									indexes[index] = JOO.u(entry, catalogName, schemaName, tableName, columnName, indexName, entry.R(), entry.Y(), entry.A(), entry.m(), entry.f());
								}
								index++;
							}

						}
					}
					long finished = cuW.i();
					owner.g(GY.Y("Executed  indexes schema query: [{0}]", new object[1] { table == null ? "<NULL>" : table }) + " " + GY.Y("Success: {0} results ({1} ms)", new object[2] { indexes == null ? 0 : indexes.Length, finished - started }), 1, "META", "Schema");
					return indexes;
				}
				catch (JAl ex)
				{
					// A JAl is logged as a warning at level 2 with the fixed module tag, unlike
					// other errors, and still rethrown.
					owner.sZ(GY.Y("Executed  indexes schema query: [{0}]", new object[1] { table == null ? "<NULL>" : table }) + " " + GY.Y("Warning: {0}", new object[1] { pO.Fh(ex) }), 2);
					throw;
				}
				catch (System.Exception ex)
				{
					owner.g(GY.Y("Executed  indexes schema query: [{0}]", new object[1] { table == null ? "<NULL>" : table }) + " " + GY.Y("Error: {0}", new object[1] { pO.Fh(ex) }), 1, "META", "Schema");
					throw;
				}
			}
			/// <summary>
			/// HW, HD and HI forward to the wrapped beb when it implements tl; otherwise they
			/// return null or do nothing.
			/// </summary>
			public lO HW(string name)
			{
				if (this.beb is tl)
				{
					return ((tl)this.beb).HW(name);
				}
				return null;
			}
			public lO HD(string name)
			{
				if (this.beb is tl)
				{
					return ((tl)this.beb).HD(name);
				}
				return null;
			}
			public void HI(string name)
			{
				if (this.beb is tl)
				{
					((tl)this.beb).HI(name);
				}
			}
			/// <summary>
			/// Foreign keys pass through without logging or name adjustment.
			/// </summary>
			public override JOI[] a(string catalog, string schema, string table, int kind)
			{
				return su().a(catalog, schema, table, kind);
			}
			/// <summary>
			/// Applies the Tables and Views properties. Configured names are checked against the
			/// provider's actual list, "*" keeps every actual entry, and names not found are added
			/// as given. Names and types are then adjusted, and views are appended as tables under
			/// ReturnViewsAsTables.
			/// </summary>
			private JGM[] QueryTables(string catalog, string schema, string table, string[] tableTypes)
			{
				owner.e.Y(owner);
				tB.Az settings = owner.e;
				string configuredTables = null;
				string configuredViews = null;
				// With no type list both configured lists apply; otherwise only those whose type,
				// "TABLE" or "VIEW", is requested.
				if (tableTypes == null)
				{
					configuredTables = settings.bdx;
					configuredViews = settings.o;
				}
				else
				{
					if (pO.Qs(tableTypes, "TABLE"))
					{
						configuredTables = settings.bdx;
					}
					if (pO.Qs(tableTypes, "VIEW"))
					{
						configuredViews = settings.o;
					}
				}
				JQn result = new JQn();
				dd inner = su();
				if (!pO.YF(configuredTables) || !pO.YF(configuredViews))
				{
					if (!pO.YF(configuredTables))
					{
						JQn actual = new JQn(inner.y(catalog, schema, table, owner.OQ().oB()));
						JQn configured = new JQn();
						// Tables="*,Extra" yields every actual table plus Extra, added as given
						// when the provider does not return it.
						bool includeAll = AddConfiguredTables(configuredTables, configured, true, catalog, schema);
						if (includeAll)
						{
							result.C((Rt<JGM>)actual);
						}
						cue<JGM> enumerator = configured.Y().U();
						try
						{
							while (enumerator.MoveNext())
							{
								JGM entry = enumerator.Current;
								// A configured name found in the actual list contributes the
								// actual entry, unless "*" already added all of them.
								int found = actual.x(entry.E(), entry.m(), entry.C());
								if (found > -1)
								{
									if (!includeAll)
									{
										result.S(actual.m(found));
									}
								}
								else
								{
									result.S(entry);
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
					if (!pO.YF(configuredViews))
					{
						JQn actual = new JQn(inner.y(catalog, schema, table, owner.OQ().ot()));
						JQn configured = new JQn();
						bool includeAll = AddConfiguredTables(configuredViews, configured, false, catalog, schema);
						if (includeAll)
						{
							result.C((Rt<JGM>)actual);
						}
						cue<JGM> enumerator = configured.Y().U();
						try
						{
							while (enumerator.MoveNext())
							{
								JGM entry = enumerator.Current;
								int found = actual.x(entry.E(), entry.m(), entry.C());
								if (found > -1)
								{
									if (!includeAll)
									{
										result.S(actual.m(found));
									}
								}
								else
								{
									result.S(entry);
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
				}
				else
				{
					result.O(inner.y(catalog, schema, table, tableTypes));
				}
				// Entries are rebuilt when a catalog/schema is suppressed, names pass through
				// pO.WD, or views are reported as tables.
				if (settings.bdy || !settings.h || !settings.W || settings.y)
				{
					int index = 0;
					int count = result.S();
					while (index < count)
					{
						JGM entry = result.m(index);
						string catalogName = entry.E();
						string schemaName = entry.m();
						string tableName = entry.C();
						string tableType = entry.j();
						bool changed = false;
						if (!settings.h && catalogName != null)
						{
							catalogName = null;
							changed = true;
						}
						if (!settings.W && schemaName != null)
						{
							schemaName = null;
							changed = true;
						}
						if (settings.bdy)
						{
							catalogName = pO.WD(catalogName);
							schemaName = pO.WD(schemaName);
							tableName = pO.WD(tableName);
							changed = true;
						}
						// With ReturnViewsAsTables, entries whose type is a view type get the type
						// "TABLE".
						if (settings.y && pO.Qs(owner.OQ().ot(), tableType))
						{
							tableType = "TABLE";
							changed = true;
						}
						if (changed)
						{
							JGM adjusted = JGM.Y(entry, catalogName, schemaName, tableName, tableType, entry.n(), entry.V(), entry.f());
							result.x(index, adjusted);
						}
						index++;
					}

				}
				// A request for exactly "TABLE" also runs a view query, so views show up among the
				// tables.
				if (settings.y && tableTypes.Length == 1 && pO.QN("TABLE", tableTypes[0]))
				{
					result.O(this.QueryTables(catalog, schema, table, owner.OQ().ot()));
				}
				return result.R();
			}
			/// <summary>
			/// Parses the configured names into entries in target and reports whether "*" was
			/// present. Names are split with pO.m and parsed as table references; missing parts
			/// take the expected catalog/schema, and names for another catalog or schema are
			/// skipped.
			/// </summary>
			private bool AddConfiguredTables(string configuredNames, JQn target, bool isTable, string catalog, string schema)
			{
				if (!pO.YF(configuredNames))
				{
					bool shiftNames = owner.WH((JOt)144, false);
					bool catalogFromSettings = owner.WH((JOt)142, false);
					bool schemaFromSettings = owner.WH((JOt)143, false);
					string defaultCatalog = owner.Is();
					string defaultSchema = owner.IW();
					string expectedCatalog = catalogFromSettings && !pO.YF(catalog) ? catalog : defaultCatalog;
					string expectedSchema = schemaFromSettings && !pO.YF(schema) ? schema : defaultSchema;
					bool includeAll = false;
					string[] names = pO.m(configuredNames, true, ',', true, true);
					for (int i = 0; i < names.Length; i++)
					{
						string name = names[i];
						// "*" sets the flag but adds no entry itself.
						if (name.Equals("*"))
						{
							includeAll = true;
							continue;
						}
						Jtc reader = new Jtc(name);
						JMk reference = Jel.A(reader);
						string catalogName = reference.f();
						string schemaName = reference.A();
						// Setting 144 shifts the parsed parts: with catalogs from settings, the
						// schema part is read as the catalog; with schemas from settings, the
						// catalog part is dropped.
						if (shiftNames && catalogFromSettings)
						{
							catalogName = schemaName;
							schemaName = null;
						}
						else if (shiftNames && schemaFromSettings)
						{
							catalogName = null;
						}
						// A required catalog or schema missing from both the name and the
						// connection throws.
						if (catalogFromSettings && pO.YF(catalogName) && pO.YF(owner.Is()))
						{
							throw GJ.b("Core", "The catalog needs to be specified in the TABLE or VIEW property.", new object[0]);
						}
						if (schemaFromSettings && pO.YF(schemaName) && pO.YF(owner.IW()))
						{
							throw GJ.b("Core", "The schema needs to be specified in the TABLE or VIEW property.", new object[0]);
						}
						// A name such as "S2.Orders" is skipped when the expected schema is "S1";
						// a part left unqualified never excludes a name.
						if (catalogName != null && !pO.YF(expectedCatalog) && !pO.QN(catalogName, expectedCatalog) || schemaName != null && !pO.YF(expectedSchema) && !pO.QN(schemaName, expectedSchema))
						{
							continue;
						}
						// Missing parts take the expected values, so "Orders" with expected schema
						// "S1" becomes an entry in S1 typed TABLE or VIEW by isTable.
						catalogName = catalogName == null ? expectedCatalog : catalogName;
						schemaName = schemaName == null ? expectedSchema : schemaName;
						string tableName = owner.e.bdy ? pO.WD(reference.G()) : reference.G();
						target.S(new JGM(catalogName, schemaName, tableName, isTable ? "TABLE" : "VIEW", null, null, false, null));
					}

					return includeAll;
				}
				return false;
			}
		}
		/// <summary>
		/// Snapshot of option values read from the connection's properties. Y loads it once, T
		/// marks it stale, and the nullable fields stay null when a property is blank or fails to
		/// parse.
		/// </summary>
		protected internal sealed class Az
		{
			public int? i;
			public int? bdt;
			public int? A;
			public int? H;
			public int? w;
			public int? bdu;
			public int? c;
			public int? n;
			public string f;
			public string V;
			public int? t;
			public int? u;
			public int? X;
			public bool? bdv;
			public bool? R;
			public bool? bdw;
			public bool h;
			public bool W;
			public bool y;
			public string L;
			public string bdx;
			public string o;
			public bool bdy;
			public bool bdz;
			private bool loaded = false;
			public Az()
				: base()
			{
			}
			/// <summary>
			/// Double-checked load: the unlocked test avoids the lock once loaded, and the second
			/// test inside the lock stops two threads loading twice.
			/// </summary>
			public void Y(tB connection)
			{
				if (this.loaded)
				{
					return;
				}
				lock (this)
				{
					if (this.loaded)
					{
						return;
					}
					this.i = ReadInt(connection, "defaultcolumnsize");
					this.bdt = ReadInt(connection, "defaultdecimalprecision");
					this.A = ReadInt(connection, "defaultdecimalscale");
					this.H = ReadInt(connection, "defaulttimestampscale");
					this.w = ReadInt(connection, "booleancolumnsize");
					this.bdu = ReadInt(connection, "datetimecolumnsize");
					this.n = ReadInt(connection, "datecolumnsize");
					this.c = ReadInt(connection, "timecolumnsize");
					this.f = ReadLogFile(connection);
					this.V = ReadLogModules(connection);
					this.t = ReadVerbosity(connection);
					this.u = ReadInt(connection, "maxprecision");
					this.X = ReadInt(connection, "MaxKeyColumnSize");
					this.bdv = ReadBool(connection, "offline");
					// The QueryPassthrough property name comes from WhY.H setting 93, with
					// "QueryPassthrough" as its default.
					this.R = ReadBool(connection, WhY.H.q((JOt)93, "QueryPassthrough"));
					this.bdw = ReadBool(connection, "DisableTelemetry");
					// A DisableTelemetry property, when set, wins; otherwise the process
					// environment variable of that name is read.
					if (!this.bdw.HasValue)
					{
						this.bdw = ReadEnvironmentBool("DisableTelemetry");
					}
					this.h = connection.Ws("ReturnCatalog", true);
					this.W = connection.Ws("ReturnSchema", true);
					this.y = connection.Ws("ReturnViewsAsTables", false);
					this.L = connection.DJ("BrowsAbleSchemas");
					this.bdx = connection.DJ("Tables");
					this.o = connection.DJ("Views");
					this.bdy = connection.Ws("UpperCaseIdentifiers", false);
					this.bdz = connection.Ws("convertdatetimetogmt", false);
					this.loaded = true;
				}
			}
			/// <summary>
			/// Only clears the flag; the next Y reloads every field from the current properties.
			/// </summary>
			public void T()
			{
				this.loaded = false;
			}
			private string ReadLogModules(tB connection)
			{
				return connection.DJ("Logmodules");
			}
			/// <summary>
			/// The environment variable wins over the Logfile property. A value that is not
			/// absolute per pO.WT and contains no "://" is combined with the working directory, and
			/// it is left as is if that throws.
			/// </summary>
			private string ReadLogFile(tB connection)
			{
				string logFile = rxo220u.IV.T("EVDEFEN_LOG_FILE", null, null);
				if (pO.YF(logFile))
				{
					logFile = connection.DJ("Logfile");
				}
				if (logFile != null && logFile.Length > 0 && !pO.WT(logFile) && logFile.IndexOf("://") < 0)
				{
					try
					{
						logFile = pO.T(connection.GetWorkingDirectory(), logFile);
					}
					catch (System.Exception)
					{
					}
				}
				return logFile;
			}
			/// <summary>
			/// The environment variable wins when it parses; a parse failure falls back to the
			/// Verbosity property.
			/// </summary>
			private int? ReadVerbosity(tB connection)
			{
				string value = rxo220u.IV.T("EVDEFEN_LOG_VERBOSITY", null, null);
				if (!pO.YF(value))
				{
					try
					{
						return pO.Qw(value, 0);
					}
					catch (System.Exception)
					{
					}
				}
				return ReadInt(connection, "Verbosity");
			}
			/// <summary>
			/// A blank value, or one whose parse throws, gives null, so the caller's own default
			/// applies.
			/// </summary>
			private int? ReadInt(tB connection, string name)
			{
				string value = connection.DJ(name);
				if (!pO.YF(value))
				{
					try
					{
						return pO.Qw(value, 0);
					}
					catch (System.Exception)
					{
					}
				}
				return null;
			}
			private bool? ReadBool(tB connection, string name)
			{
				string value = connection.DJ(name);
				if (!pO.YF(value))
				{
					try
					{
						return pO.QH(value, false);
					}
					catch (System.Exception)
					{
					}
				}
				return null;
			}
			/// <summary>
			/// Reads the process environment directly, not the connection properties; blank or
			/// unparsable gives null.
			/// </summary>
			private bool? ReadEnvironmentBool(string variable)
			{
				string value = System.Environment.GetEnvironmentVariable(variable);
				if (!pO.YF(value))
				{
					try
					{
						return pO.QH(value, false);
					}
					catch (System.Exception)
					{
					}
				}
				return null;
			}
		}
		/// <summary>
		/// Holds the extensions created by LoadExtensions; any slot may be null, and DX and the
		/// accessors return it unchanged.
		/// </summary>
		internal sealed class ExtensionSet
		{
			public JpQ Settings;
			public JYV ValueConverter;
			public eI Functions;
			public JJJ QueryRewriter;
			public uS BulkSupport;
			public JQM MetadataNames;
			public ExtensionSet()
				: base()
			{
			}
		}
		/// <summary>
		/// Renders a property map as a connection string, with flags that choose sorting, which
		/// keys to skip, which values to mask and whether non-string values are dropped. Flags are
		/// 0 until SetFlags is called.
		/// </summary>
		internal sealed class ConnectionStringWriter
		{
			private tB owner;
			private clp<string, object> properties;
			private JQl<string> forced;
			private int flags;
			public ConnectionStringWriter(tB connection)
				: base()
			{
				owner = connection;
				// Reads the connection's live P map, so it renders the properties as they are when
				// Build runs.
				properties = connection.P;
			}
			public ConnectionStringWriter(tB connection, string connectionString)
				: base()
			{
				owner = connection;
				properties = Parse(connectionString);
			}
			/// <summary>
			/// Used for nested values so the inner string is rendered with the parent's flags.
			/// </summary>
			private ConnectionStringWriter(tB connection, clp<string, object> values, int options)
				: base()
			{
				owner = connection;
				properties = values;
				flags = options;
			}
			public void SetFlags(int options)
			{
				flags = options;
			}
			/// <summary>
			/// Forced names are appended whenever a key matches them, before the skip flags are
			/// checked.
			/// </summary>
			public void Include(string name)
			{
				if (forced == null)
				{
					forced = new JQl<string>();
				}
				forced.Add(name);
			}
			/// <summary>
			/// Collects all keys, sorts them with bit 1, then appends each key unless a skip flag
			/// applies: 256 "_" keys, 512 jC, 1024 jx, 2048 jn, 4096 jt.
			/// </summary>
			public string Build()
			{
				OQ output = new OQ();
				cup keys = new cup();
				for (cuV enumerator = properties.U(); enumerator.Ft(); )
				{
					string key = (string)enumerator.FB();
					keys.Add(key);
				}

				if ((flags & 1) > 0)
				{
					keys.Sort();
				}
				for (int i = 0; i < keys.O(); i++)
				{
					string key = (string)keys.R(i);
					// A forced match is appended here and may be appended again below if no skip
					// flag removes the key.
					if (forced != null)
					{
						cue<string> enumerator = forced.U();
						try
						{
							while (enumerator.MoveNext())
							{
								string name = enumerator.Current;
								if (pO.QN(name, key))
								{
									Append(output, key);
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
					if ((flags & 256) > 0 && owner.jQ(key))
					{
						continue;
					}
					if ((flags & 512) > 0 && owner.jC(key))
					{
						continue;
					}
					if ((flags & 1024) > 0 && owner.jx(key))
					{
						continue;
					}
					if ((flags & 2048) > 0 && owner.jn(key))
					{
						continue;
					}
					if ((flags & 4096) > 0 && owner.jt(key))
					{
						continue;
					}
					Append(output, key);
				}

				return output.O();
			}
			/// <summary>
			/// Writes one key=value pair; "connectionobject" is never written.
			/// </summary>
			private void Append(OQ output, string key)
			{
				if (key.Equals("connectionobject"))
				{
					return;
				}
				object value = this.properties.m(key);
				string text;
				// Non-string values are skipped under flag 8192; otherwise their hash code is
				// written in their place.
				if (!(value is string))
				{
					if ((flags & 8192) > 0)
					{
						return;
					}
					text = value.GetHashCode() + "";
				}
				else
				{
					text = (string)value;
				}
				// Flag 16 masks the names in jP and flag 32 the names in jG with "*****".
				if ((flags & 16) > 0 && owner.jP(key))
				{
					text = "*****";
				}
				if ((flags & 32) > 0 && owner.jG(key))
				{
					text = "*****";
				}
				// cacheconnection and other hold nested connection strings, which are parsed and
				// rendered with the same flags so their listed values are masked too.
				if (pO.QN("cacheconnection", key) || pO.QN("other", key))
				{
					text = new tB.ConnectionStringWriter(owner, Parse(text), flags).Build();
				}
				output.K(key, text);
			}
			/// <summary>
			/// Parses with OV; any exception stops parsing and keeps the pairs read so far.
			/// </summary>
			private clp<string, object> Parse(string connectionString)
			{
				clp<string, object> values = new clp<string, object>();
				try
				{
					OV parser = new OV(connectionString);
					for (OA item = parser.l(); item != null; item = parser.l())
					{
						values.HJ(item.b, item.A);
					}
				}
				catch (System.Exception)
				{
				}
				return values;
			}
		}
	}
}
