/*
 * Wraps a parent schema context (y) and adds one extra catalog and schema that expose the
 * registered view providers. Metadata queries merge the view entries with the parent's results.
 * Statement execution rewrites selects that mention views into nested queries, and forwards
 * CREATE, ALTER and DROP LOCAL VIEW statements to every provider instead of the parent. The
 * catalog name is read from configuration on each call, while the schema name is read once,
 * cached, and pushed into each provider as it is registered through Y.
 */
namespace ljo230d
{
	internal class CCS : oI
	{
		private DJ context;

		private Car<CCY> views;

		private string schemaName = null;

		private bool normalizeNames = false;

		public CCS(DJ context, PG provider) : base(context, provider)
		{
			this.context = context;
			this.views = new Car<CCY>();
			// Option 149 turns on passing schema and table names through vE.nh before they are
			// matched in X.
			this.normalizeNames = context.Cf((uNv)149, false);
		}

		public void Y(CCY view)
		{
			// The schema is stamped before registration, since providers answer Cf only for that
			// schema.
			view.vS(GetSchemaName());
			this.views.Add(view);
		}

		public override uNC[] pp()
		{
			KD catalogs = null;
			bool hasParent = this.y != null;
			if (hasParent)
			{
				catalogs = new KD(this.y.pp());
			}
			bool isEmpty = catalogs == null;
			if (isEmpty)
			{
				catalogs = new KD();
			}
			uNC[] ownCatalogs = this.c();
			foreach (uNC catalog in ownCatalogs)
			{
				// Parent catalogs come first. The view catalog is appended only when no entry with
				// its name exists, so it is never listed twice.
				bool isMissing = catalogs.K(catalog.s()) == -1;
				if (isMissing)
				{
					catalogs.r(catalog);
				}
			}
			return catalogs.P();
		}

		public override uCu[] pn(string catalog)
		{
			Crz schemas = null;
			bool hasParent = this.y != null;
			uCu[] result;
			if (hasParent)
			{
				schemas = new Crz(this.y.pn(catalog));
			}
			// Without a parent, only the view schema is returned, and only if a provider is
			// enabled. With a parent, the view schema is added to the parent's list when the
			// catalog filter is null or matches.
			bool hasSchemas = schemas != null;
			if (hasSchemas)
			{
				string catalogName = this.GetCatalogName();
				bool catalogMatches = catalog == null || vE.pb(catalog, catalogName);
				if (catalogMatches)
				{
					uCu[] ownSchemas = this.s();
					foreach (uCu schema in ownSchemas)
					{
						bool isMissing = schemas.H(schema.c(), schema.i()) == -1;
						if (isMissing)
						{
							schemas.r(schema);
						}
					}
				}
				result = schemas.K();
			}
			else
			{
				result = this.s();
			}
			return result;
		}

		public override uNu[] X(string catalog, string schema, string table, string column)
		{
			string catalogName = this.GetCatalogName();
			string viewSchema = this.GetSchemaName();
			// Normalization applies only when the catalog is null or matches the view catalog and
			// the normalized schema names the view schema; otherwise the original arguments go on
			// to the parent.
			bool normalize = this.normalizeNames;
			if (normalize)
			{
				string normalizedSchema = vE.nh(schema);
				bool otherCatalog = catalog != null && !vE.pb(catalog, catalogName);
				if (!otherCatalog)
				{
					bool otherSchema = !vE.pb(normalizedSchema, viewSchema);
					if (!otherSchema)
					{
						schema = normalizedSchema;
						table = vE.nh(table);
					}
				}
			}
			Car<uNu> columns = new Car<uNu>();
			bool isViewSchema = (catalog == null || vE.pb(catalog, catalogName)) && (schema == null || vE.pb(schema, viewSchema));
			uNu[] result;
			if (isViewSchema)
			{
				string viewName = table;
				// An empty table name gathers the columns of every view and then appends the
				// parent's columns. A named view returns its own columns alone, using the spelling
				// stored in the provider.
				bool allViews = vE.qq(viewName);
				if (allViews)
				{
					foreach (CCY view in this.views)
					{
						string[] names = view.vA(CCY.C);
						foreach (string name in names)
						{
							columns.e(view.Cf(catalogName, viewSchema, name));
						}
					}
				}
				else
				{
					uNu[] viewColumns = null;
					foreach (CCY view in this.views)
					{
						string[] names = view.vA(CCY.C);
						int index = vE.pj(names, viewName);
						bool found = index >= 0;
						if (found)
						{
							viewName = names[index];
							viewColumns = view.Cf(catalogName, viewSchema, viewName);
							break;
						}
					}
					bool hasColumns = viewColumns != null;
					if (hasColumns)
					{
						result = viewColumns;
						return result;
					}
				}
			}
			// Reached when the view schema was not requested or no view matched the name. Then
			// only the parent answers, or an empty array if there is no parent.
			bool noColumns = columns.WM() == 0;
			if (noColumns)
			{
				result = this.y != null ? this.y.X(catalog, schema, table, column) : new uNu[0];
			}
			else
			{
				uNu[] parentColumns = this.y != null ? this.y.X(catalog, schema, table, column) : new uNu[0];
				columns.e(parentColumns);
				result = columns.o();
			}
			return result;
		}

		public override uCl[] W(string catalog, string schema, string table, string[] types)
		{
			Cat tables = new Cat();
			string catalogName = this.GetCatalogName();
			string viewSchema = this.GetSchemaName();
			// VIEW rows are listed only when the type filter is null or includes VIEW, and catalog
			// and schema are null or match.
			bool includesViews = types == null || vE.pN(types, "VIEW");
			if (includesViews)
			{
				bool catalogMatches = catalog == null || vE.pb(catalog, catalogName);
				if (catalogMatches)
				{
					bool schemaMatches = schema == null || vE.pb(schema, viewSchema);
					if (schemaMatches)
					{
						bool hasViews = this.views != null;
						if (hasViews)
						{
							for (int i = 0; i < this.views.WM(); i++)
							{
								CCY view = this.views.lO(i);
								string[] names = view.vA(CCY.C);
								// catalogName and viewSchema are reassigned inside the loop, so
								// they keep the vE.ol form for every later view and for the parent
								// check below.
								bool lowerCase = this.context.tv().N();
								if (lowerCase)
								{
									catalogName = vE.ol(catalogName);
									viewSchema = vE.ol(viewSchema);
								}
								foreach (string name in names)
								{
									bool tableMatches = table == null || vE.pb(table, name);
									if (tableMatches)
									{
										string viewName = name;
										if (lowerCase)
										{
											viewName = vE.ol(viewName);
										}
										tables.r(new uCl(catalogName, viewSchema, viewName, "VIEW", null, null, false, null));
									}
								}
							}
						}
					}
				}
			}
			// The parent is asked unless both catalog and schema match the view ones through
			// vE.pb, so a request that names exactly the view schema returns views alone.
			bool otherSchema = !vE.pb(catalog, catalogName) || !vE.pb(schema, viewSchema);
			if (otherSchema)
			{
				bool hasParent = this.y != null;
				if (hasParent)
				{
					tables.i(this.y.W(catalog, schema, table, types));
				}
			}
			return tables.L();
		}

		public override GI fX(DK command, uCN parameters, int behavior)
		{
			uCY statement = command.tD();
			CxH query = statement.U();
			bool isSelect = query.g() != null;
			GI result;
			if (isSelect)
			{
				// A select is rewritten only when CCv reports an expanded column. It then runs
				// through a fresh CJW on the context's tl() instead of the parent.
				bool usesViews = new CCv(false, false).s(this.views, statement.U());
				if (usesViews)
				{
					CJW executor = new CJW();
					executor.P(this.context.tl());
					executor.Rl(statement.U());
					executor.K(1);
					executor.vC();
					result = executor.Rq(parameters);
					return result;
				}
			}
			else
			{
				bool isCreate = query.c() != null;
				if (isCreate)
				{
					Ctv create = query.c();
					bool isLocal = create.K();
					if (isLocal)
					{
						// Column lists are rejected for local views. The name and query go to
						// every provider and their return values are ignored, so a read-only
						// provider simply answers false.
						bool hasColumns = create.WD() != null && create.WD().B() > 0;
						if (hasColumns)
						{
							throw CNC.P("CustomizedSchemaDataContext", "The user defined view does not support create view with columns.", new object[0]);
						}
						foreach (CCY view in this.views)
						{
							Col name = create.Wn();
							view.EC(name.U(), create.P());
						}
						// The result comes from a CGK on this context rather than from the parent;
						// ALTER and DROP below return the same way.
						result = new CGK(this.context, null).e(0).N();
						return result;
					}
				}
				else
				{
					bool isAlter = query.Ki() != null;
					if (isAlter)
					{
						CQF alter = query.Ki();
						bool isLocal = alter.x();
						if (isLocal)
						{
							bool hasColumns = alter.WD() != null && alter.WD().B() > 0;
							if (hasColumns)
							{
								throw CNC.P("CustomizedSchemaDataContext", "The user defined view does not support alter view with columns.", new object[0]);
							}
							foreach (CCY view in this.views)
							{
								Col name = alter.Wn();
								view.EE(name.U(), alter.o());
							}
							result = new CGK(this.context, null).e(0).N();
							return result;
						}
					}
					else
					{
						bool isDrop = query.T() != null;
						if (isDrop)
						{
							Ctr drop = query.T();
							// DROP is recognised by the Xk() text LOCAL VIEW, while CREATE and
							// ALTER use flags on their statement objects.
							bool isLocalView = vE.pb(drop.Xk(), "LOCAL VIEW");
							if (isLocalView)
							{
								bool hasColumns = drop.WD() != null && drop.WD().B() > 0;
								if (hasColumns)
								{
									throw CNC.P("CustomizedSchemaDataContext", "The user defined view does not support drop view with columns.", new object[0]);
								}
								foreach (CCY view in this.views)
								{
									Col name = drop.Wn();
									view.vO(name.U());
								}
								result = new CGK(this.context, null).e(0).N();
								return result;
							}
						}
					}
				}
			}
			// Everything else, including selects without views and view statements that are not
			// local, goes to the parent implementation.
			result = base.fX(command, parameters, behavior);
			return result;
		}

		public uNC[] c()
		{
			// The view catalog and schema exist only while at least one provider reports itself
			// enabled through qn.
			bool enabled = this.i();
			uNC[] result;
			if (enabled)
			{
				result = new uNC[]
				{
					new uNC(this.GetCatalogName(), null)
				};
			}
			else
			{
				result = new uNC[0];
			}
			return result;
		}

		public uCu[] s()
		{
			bool enabled = this.i();
			uCu[] result;
			if (enabled)
			{
				result = new uCu[]
				{
					new uCu(this.GetCatalogName(), this.GetSchemaName(), null)
				};
			}
			else
			{
				result = new uCu[0];
			}
			return result;
		}

		public bool i()
		{
			foreach (CCY view in this.views)
			{
				bool enabled = view.qn();
				if (enabled)
				{
					return true;
				}
			}
			return false;
		}

		private string GetSchemaName()
		{
			bool missing = vE.qq(this.schemaName);
			if (missing)
			{
				// The first non-empty configured value, or the default UserViews, is kept for all
				// later calls.
				this.schemaName = this.context.ER("UserViewsSchemaName");
				bool stillMissing = vE.qq(this.schemaName);
				if (stillMissing)
				{
					this.schemaName = "UserViews";
				}
			}
			return this.schemaName;
		}

		private string GetCatalogName()
		{
			// Unlike the schema name this is not cached, so a changed setting applies to the next
			// query.
			string configured = this.context.ER("CustomizedDefaultCatalogName");
			string result;
			bool hasValue = !vE.qq(configured);
			if (hasValue)
			{
				result = configured;
			}
			else
			{
				result = "EvdeFen";
			}
			return result;
		}
	}
}
