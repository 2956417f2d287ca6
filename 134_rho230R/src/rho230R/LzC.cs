/*
 * Caches database metadata fetched from an ir provider, keyed by LVx.K over catalog, schema and
 * table, and c() drops every cache at once. LzL, a subclass of FM, rewrites table references
 * before passing them to the base pn. In LiM.T mode it keeps or drops catalog and schema according
 * to flag bits, fills missing ones from defaults, and shortens names longer than maxNameLength.
 */
using System;

namespace rho230R
{
	/// <summary>
	/// database external information holder.
	/// </summary>
	internal sealed class LzC : EA
	{
		readonly ir provider;
		public LzC(ir source)
		{
			provider = source;
		}

		#region IDatabaseMetaData Members
		string separator;
		public Lzy[] tk(string catalog, string schema, string table)
		{
			// The first request for a key stores the provider's tE result in infoCache. Later
			// calls return that cached value's c() without asking the provider again.
			string key = LVx.K(catalog, schema, table);

			if(!this.infoCache.ContainsKey(key))
			{
				this.infoCache.e(key, new Er(provider.tE( catalog, schema, table)));
			}

			Lzy[] result = this.infoCache.o(key).c();
			return result;
		}
		string orSeparator;
		/// <summary>
		/// tq fills this cache; tR keeps its keys separately in refKeyCache.
		/// </summary>
		tAG<string, LML> keyCache = new tAG<string, LML>();
		tAG<string, LML> refKeyCache = new tAG<string, LML>();

		public tCH[] tq(string catalog, string schema, string table)
		{
			string key = LVx.K(catalog, schema, table);

			// Provider errors are swallowed and leave an empty array. A null or empty result is
			// returned without being cached, so the provider is asked again next time. A non-empty
			// result is stored as LML and served from keyCache afterwards.
			if(!keyCache.ContainsKey(key))
			{
				tCH[] keys = new tCH[0];
				
				try
				{
					// An ef provider is asked through A(...).o(); any other provider through tb.
					if(provider is ef)
					{
						keys = ((ef)provider).A(catalog, schema, table).o();
					}
					else
					{
						keys = provider.tb(catalog, schema, table);
					}
				}
				catch(System.Exception)
				{
					;
				}

				if(keys == null)
				{
					return new tCH[0];
				}

				if(keys.Length == 0)
				{
					return keys;
				}
				keyCache.e(key, new LML(keys));
			}

			return keyCache.o(key).o();
		}

		public tCH[] tR(string catalog, string schema, string table)
		{
			// Works like tq but reads through M or tG into refKeyCache.
			string key = LVx.K(catalog, schema, table);

			if(!refKeyCache.ContainsKey(key))
			{
				tCH[] keys = new tCH[0];
				
				try
				{
					if(provider is ef)
					{
						keys = ((ef)provider).M(catalog, schema, table).o();
					}
					else
					{
						keys = provider.tG(catalog, schema, table);
					}
				}
				catch(System.Exception)
				{
					;
				}

				if(keys == null)
				{
					return new tCH[0];
				}

				if(keys.Length == 0)
				{
					return keys;
				}
				refKeyCache.e(key, new LML(keys));
			}

			return refKeyCache.o(key).o();
		}

		public tCi[] td(string catalog, string schema, string table)
		{
			tCi[] result = new tCi[0];
			return result;
		}

		/// <summary>
		/// Returns the separator string for a fully-qualified name
		/// </summary>
		public string Oq()
		{
			// A null from bh() is not remembered, so the provider is asked again on the next call.
			if(this.separator == null)
			{
				this.separator = provider.bh();
			}

			return this.separator;
		}

		/// <summary>
		/// Returns the separator string for OR
		/// </summary>
		public string OR()
		{
			if(this.orSeparator == null)
			{
				this.orSeparator = provider.bm();
			}

			return this.orSeparator;
		}

		/// <summary>
		/// clear external holder.
		/// </summary>
		public void c()
		{
			keyCache.Clear();
			refKeyCache.Clear();
			this.infoCache.Clear();
			separator = null;
			orSeparator = null;
		}
		tAG<string, Er> infoCache = new tAG<string, Er>();
		#endregion
	}

	internal sealed class LzL : FM
	{
		public LzL()
		{
			// flags 7 keeps both the catalog (bit 4) and the schema (bit 2), and maxNameLength -1
			// turns truncation off.
			maxNameLength = -1;
			flags = 7;
			defaultCatalog = null;
			defaultSchema = null;
		}

		public void u(int v)
		{
			flags = v;
		}

		public void f(string v)
		{
			defaultCatalog = v;
		}

		public void M(string v)
		{
			defaultSchema = v;
		}

		protected override LGB pn(LGB table)
		{
			// The rewrite applies only in LiM.T mode; in other modes the table goes to the base
			// unchanged.
			if(ayt == LiM.T)
			{
				string catalog, originalCatalog, schema, originalSchema, originalName, name;

				catalog = null;
				originalCatalog = table.N();
				// With bit 4 clear, the catalog is dropped to null; with it set, a missing catalog
				// falls back to defaultCatalog. The schema follows the same rule with bit 2. For
				// example, with flags 2, a null schema and defaultSchema s, the catalog becomes
				// null and the schema s.
				if((flags & 4) > 0)
				{
					catalog = originalCatalog;
					if(catalog==null)
						catalog = defaultCatalog;
				}

				schema = null;
				originalSchema = table.K();
				if((flags & 0x2) > 0)
				{
					schema = originalSchema;
					if(schema==null)
						schema = defaultSchema;
				}

				originalName = table.r();
				name = originalName;
				if(maxNameLength > 0)
				{
					if(name != null && name.Length > maxNameLength)
					{
						name = WWx.x(name, 0, maxNameLength);
					}
				}

				bool changed = false;
				// The table is rebuilt only when catalog, schema or name changed. The fourth
				// argument keeps u() when KE() holds, otherwise the unshortened name.
				if(!KO.RE(originalCatalog, catalog) || !KO.RE(originalSchema, schema) || !KO.RE(originalName, name) )
				{
					changed = true;
				}

				if(changed)
				{
					table = new LGB( catalog, schema,name,
						table.KE() ? table.u() : originalName, table.V(), table.A(), table.w(), table.D(),
						table.H(), table.Z()
						);
				}
			}

			return base.pn(table);
		}

		protected override LBt pn(LBt expression)
		{
			if(expression is LGi)
			{
				// For an LGi, the subquery is taken from the LGO inside ab(). When pz accepts it,
				// a new LGi with the same K() is built around a new LGO.
				LGK subquery = (LGK)((LGO)expression.ab()).V().Wl();
				if(this.pz(new LGD(subquery)))
				{
					expression = new LGi(expression.K(), new LGO(subquery));
				}
			}

			return base.pn(expression);
		}

		int maxNameLength;
		int flags;
		string defaultCatalog;
		string defaultSchema;
	}
}
