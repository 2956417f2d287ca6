/*
 * Builds a column-metadata result for OData entity sets. Each emitted column becomes one 34-slot
 * row whose slot order is registered by G and filled by Es. x drives the work: it reads connection
 * options, loads the model through dTs and fills the entity-set and real-name maps. It then emits
 * columns for all entity sets, or for one type or set, plus stored-procedure views and
 * navigation-property views. Columns are gathered per table in a geN list, ordered by
 * AddOrInsertColumn and written by Es. The shared name set t is cleared after each table, so Eg
 * makes names unique only within one table.
 */
using obdevan.dhM;
using System;
using System.Collections;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Cryptography;

namespace obdevan
{
	/// <summary>
	/// The bool fields gate which kinds of columns appear. deu switches x, f and the per-type O
	/// into derived-type mode while K runs.
	/// </summary>
	internal class dNW:dLa, ce
	{
		public string qV()
		{
			string result = "";
			return result;
		}

		/// <summary>
		/// a(context) is called first, then x builds and writes every column row for the requested
		/// table.
		/// </summary>
		public void iU(Uqm context)
		{
			this.a(context);
			this.x(context);
		}

		/// <summary>
		/// Options, maps and sizes are all loaded before the model is walked, because Es,
		/// ResolveColumnSize and ResolveEntitySetName read them while columns are written.
		/// </summary>
		public void x(Uqm context)
		{
			// UseSimpleNames defaults to false. When it is on, Eg and the navigation view names
			// pass names through Lc.hl.
			this.useSimpleNames = base.c.YW("UseSimpleNames", false);
			this.W = Lc.MU(context.PY("tablename"), this.day.PP("tablename"));
			// When no entity set name was given, Y falls back to the table name W, so the rename
			// further down happens only when the two differ.
			bool noEntitySet = Lc.hh(this.Y);
			if (noEntitySet)
			{
				this.Y = this.W;
			}
			this.dek.Clear();
			// G must run before PU, which hands the slot map b to the result object.
			this.G();
			this.F.FB().PH(true);
			this.F.FB().PU(this.b);
			this.dex = base.c.YW("IncludeNavigationparentColumns", this.dex);
			this.dew = base.c.YW("IncludeDerivedColumns", this.dew);
			// IncludeLinkedColumns is read only while det is already true, so a det of false is
			// kept whatever the option says.
			bool includeLinked = this.det;
			if (includeLinked)
			{
				this.det = base.c.YW("IncludeLinkedColumns", this.det);
			}
			bool proceduresAsViews = base.c.YW("StoredProceduresAsViews", false);
			gaY table = null;
			this.deo = base.c.YW("NavigationPropertiesAsViews", this.deo);
			this.der = base.c.YW("SupportsExpand", this.der);
			bool navigationViewsOff = !this.deo;
			if (navigationViewsOff)
			{
				// When NavigationPropertiesAsViews is false, the second key
				// "NavigationProperitesAsViews" is read as well, with false as its default.
				this.deo = base.c.YW("NavigationProperitesAsViews", false);
			}
			// With a table name and navigation views on, the table's metadata is fetched now, so
			// its TableKind can be tested below and its format checked.
			bool lookUpTable = !Lc.hh(this.W) && this.deo;
			if (lookUpTable)
			{
				// With a schema name from dLa.cQ, the table is looked up in that schema through
				// vs.Q. Otherwise dLa.X is called with an empty fourth argument.
				bool hasSchema = !Lc.hh(dLa.cQ(base.c, this.day));
				if (hasSchema)
				{
					table = vs.Q((pN)base.c, base.c.sW(), dLa.cQ(base.c, this.day), Lc.MU(context.PY("tablename"), this.day.PP("tablename")), true, false);
				}
				else
				{
					table = dLa.X(base.c, context, this.day, "", Lc.MU(context.PY("tablename"), this.day.PP("tablename")), true);
				}
				bool supportsExpand = this.der;
				if (supportsExpand)
				{
					// Only when SupportsExpand is on: a JSON format reported by Q turns navigation
					// keys on. Any other format leaves dey unchanged.
					string format = this.Q(table, (pN)base.c);
					bool isJson = Lc.Mx(format, "JSON");
					if (isJson)
					{
						this.dey = true;
					}
				}
			}
			else
			{
				// Without the view lookup, navigation keys come from IncludeNavigationKeys. With
				// SupportsExpand also on, the first listed table decides: a JSON format keeps
				// them. A non-JSON format, an empty table list or any exception turns them off.
				this.dey = base.c.YW("IncludeNavigationKeys", this.dey);
				bool checkFormat = this.der && this.dey;
				if (checkFormat)
				{
					try
					{
						gaY[] tables = base.c.WV(base.c.sW(), dLa.cQ(base.c, this.day), null);
						bool hasTables = tables.Length != 0;
						if (hasTables)
						{
							this.dey = Lc.Mx(this.Q(tables[0], (pN)base.c), "JSON");
						}
						else
						{
							this.dey = false;
						}
					}
					catch (Exception)
					{
						this.dey = false;
					}
				}
			}
			dTs schemaReader = new dTs();
			bool isNavigation = false;
			// A table whose TableKind is navigation_set or navigation_single puts x in navigation
			// mode. isNavigation then blocks the entity-type and entity-set filters below.
			bool navigationTable = table != null && (Lc.Mx(table.RV("other:TableKind"), "navigation_set") || Lc.Mx(table.RV("other:TableKind"), "navigation_single"));
			if (navigationTable)
			{
				isNavigation = true;
				string href = table.RV("other:TableHref");
				string parentName = UJJ.a(href, 0, href.LastIndexOf('/'));
				parentName = UJJ.h(parentName, parentName.LastIndexOf('/') + 1);
				context.TN(schemaReader, this.day);
			}
			else
			{
				// For a regular table whose entity set name Y differs from W, day receives
				// "entityset" = Y before context.TN is called with day.
				bool renamed = this.W != null && !this.W.Equals(this.Y);
				if (renamed)
				{
					this.day.oq("entityset", this.Y);
				}
				context.TN(schemaReader, this.day);
			}
			// Both sizes are read before any column is built, because ResolveColumnSize takes them
			// as its configured and default sizes.
			this.columnSize = base.c.gP("ColumnSize");
			this.defaultColumnSize = base.c.gP("DefaultColumnSize");
			bool hasTableName = !Lc.hh(this.W);
			if (hasTableName)
			{
				// del must be filled before columns are built, because ResolveEntitySetName reads
				// it for every table name.
				this.LoadEntitySetNames();
			}
			try
			{
				// The schema falls back through Lc.MU to dLa.cQ. A table whose TableRealName is
				// set and differs from its name gets an entry in N from real name to table name,
				// which Es uses to rewrite a column's table. An exception is swallowed and leaves
				// N partly filled.
				gaY[] tables = base.c.WV(this.F.PY("catalogname"), Lc.MU(this.F.PY("schemaname"), dLa.cQ(base.c, this.day)), null);
				for (int i = 0; i < tables.Length; i++)
				{
					gaY current = tables[i];
					bool hasRealName = !Lc.hh(current.RV("other:TableRealName")) && !Lc.Mx(current.RV("other:TableRealName"), current.K());
					if (hasRealName)
					{
						this.N.ik(current.RV("other:TableRealName"), current.K());
					}
				}
			}
			catch (Exception)
			{
			}
			// With StoredProceduresAsViews on, procedure views are written before any entity
			// columns.
			if (proceduresAsViews)
			{
				this.LoadStoredProcedureViews();
			}
			// The model is taken only after context.TN has run with the reader.
			deY model = schemaReader.t();
			// With both the type filter dej and the set filter g unset, every entity set is
			// emitted. On a non-navigation table, both filters set emits only that type, and only
			// g set emits only that set. A dej without g, or any filter on a navigation table,
			// adds no regular columns here.
			bool noFilter = Lc.hh(this.dej) && Lc.hh(this.g);
			if (noFilter)
			{
				this.O(model, context);
			}
			else
			{
				bool byEntityType = !isNavigation && !Lc.hh(this.dej) && !Lc.hh(this.g);
				if (byEntityType)
				{
					this.AddColumnsForEntityType(model, context, this.dej, this.g, null);
				}
				else
				{
					bool byEntitySet = !isNavigation && !Lc.hh(this.g);
					if (byEntitySet)
					{
						this.AddColumnsForEntitySet(model, context, this.g);
					}
				}
			}
			// Navigation views come after the regular columns. Each view is written as a separate
			// table name.
			bool navigationViews = this.deo;
			if (navigationViews)
			{
				this.h(model, context);
			}
			// The detected OData version is stored only when none is recorded yet. The Concat with
			// "" turns model.l into text.
			bool versionUnknown = Lc.hh(base.c.gP("_DetectedODataVersion"));
			if (versionUnknown)
			{
				base.c.WA("_DetectedODataVersion", string.Concat(new object[]
				{
					"",
					model.l
				}));
			}
		}

		/// <summary>
		/// Each stored procedure that returns a collection and takes no complex-type input becomes
		/// a view: every parameter becomes a column, and the procedure name is the table name.
		/// Errors are logged at level 3 when si() gives a logger, and x continues either way.
		/// </summary>
		private void LoadStoredProcedureViews()
		{
			try
			{
				gae[] procedures = base.c.Yc(base.c.sW(), dLa.cQ(base.c, this.day), (string)null);
				for (int i = 0; i < procedures.Length; i++)
				{
					gae procedure = procedures[i];
					// Both attributes go through Lc.MN with false as the fallback, so a missing
					// returnscollection attribute excludes the procedure.
					bool returnsTable = Lc.MN(procedure.RV("other:returnscollection"), false) && !Lc.MN(procedure.RV("other:containsComplexTypeInput"), false);
					if (returnsTable)
					{
						gas[] parameters = vs.b(base.c, procedure.a());
						for (int j = 0; j < parameters.Length; j++)
						{
							gas parameter = parameters[j];
							deq column = new deq();
							column.q = parameter.J();
							column.dhu = procedure.a();
							column.C = parameter.r();
							column.b = parameter.l();
							bool hasParamType = !Lc.hh(parameter.RV("other:odataparamtype"));
							if (hasParamType)
							{
								column.a = parameter.RV("other:odataparamtype");
							}
							// Parameters with type code 16, the code AddIdColumn pairs with
							// Edm.String, take their size from parameter.a(). Es writes a size
							// only for the "string" data type.
							bool isString = parameter.l() == 16;
							if (isString)
							{
								column.d = parameter.a() + "";
							}
							column.P = parameter.w();
							column.m = parameter.x();
							// Every attribute name from NL is copied with its value into a new did
							// map for this column.
							column.did = new UTF<string, string>();
							string[] attributeNames = parameter.NL();
							for (int k = 0; k < attributeNames.Length; k++)
							{
								string name = attributeNames[k];
								column.did.ik(name, parameter.RV(name));
							}
							// A parameter whose h() is 1 gets dic, which puts "true" in slot 27.
							// It also gets y, which stops Es from writing "false" into the
							// supportsfilter slot 30.
							bool isInput = parameter.h() == 1;
							if (isInput)
							{
								column.y = true;
								column.dic = true;
							}
							this.Es(column);
						}
					}
				}
			}
			catch (Exception e)
			{
				bool hasLogger = base.c.si() != null;
				if (hasLogger)
				{
					base.c.si().YD(3, "", Lc.XD(e));
				}
			}
		}

		/// <summary>
		/// Maps the last path segment of each table's TableHref to the table name in del. A
		/// trailing slash is dropped first: "svc/Items/" becomes "svc/Items" and the key "Items".
		/// Tables without an href are skipped. Any exception is rethrown wrapped in LU, which stops
		/// x.
		/// </summary>
		private void LoadEntitySetNames()
		{
			try
			{
				gaY[] tables = base.c.WV(base.c.sW(), dLa.cQ(base.c, this.day), null);
				for (int i = 0; i < tables.Length; i++)
				{
					gaY table = tables[i];
					string href = table.RV("other:TableHref");
					bool noHref = Lc.hh(href);
					if (!noHref)
					{
						bool endsWithSlash = href.LastIndexOf('/') == href.Length - 1;
						if (endsWithSlash)
						{
							href = UJJ.a(href, 0, href.Length - 1);
						}
						// The second test keeps an empty segment from being taken. An href with no
						// slash is used whole as the key.
						bool hasPath = href.LastIndexOf('/') > -1 && href.LastIndexOf('/') != href.Length - 1;
						if (hasPath)
						{
							href = UJJ.h(href, href.LastIndexOf('/') + 1);
						}
						this.del.ik(href, table.K());
					}
				}
			}
			catch (Exception ex)
			{
				throw new LU(ex);
			}
		}

		/// <summary>
		/// Emits every entity set in every schema whose entity type D is set. Per set, the optional
		/// Id, Etag and ParentReference columns come first. Then s writes the type with its base
		/// chain, and K, run with deu true, writes derived types in read-only form. Clearing t
		/// afterwards lets the next set reuse column names.
		/// </summary>
		protected internal virtual void O(deY model, Uqm context)
		{
			bool noModel = model == null;
			if (!noModel)
			{
				IEnumerator schemas = model.A.GetEnumerator();
				try
				{
					while (schemas.MoveNext())
					{
						dsg schema = (dsg)schemas.Current;
						IEnumerator entitySets = schema.G.GetEnumerator();
						try
						{
							while (entitySets.MoveNext())
							{
								deN entitySet = (deN)entitySets.Current;
								bool hasType = entitySet.D != null;
								if (hasType)
								{
									// dbi, base.M and dbj gate the Id, Etag and ParentReference
									// columns. They are written before any property column, so
									// their names are already reserved in t when properties are
									// named.
									bool addId = this.dbi;
									if (addId)
									{
										this.AddIdColumn(entitySet.D.N, entitySet.b, entitySet.D.L);
									}
									bool addEtag = base.M;
									if (addEtag)
									{
										this.AddEtagColumn(entitySet.D.N, entitySet.b, entitySet.D.L);
									}
									bool addParentReference = this.dbj;
									if (addParentReference)
									{
										this.u(entitySet.D.N, entitySet.b, entitySet.D.L);
									}
									this.s(model, context, entitySet.b, entitySet.D, schema, entitySet, entitySet.D.N);
									this.deu = true;
									this.K(model, context, entitySet.b, entitySet.D, schema, entitySet, entitySet.D.N);
									this.deu = false;
									this.t.Clear();
								}
							}
						}
						finally
						{
							bool disposable = entitySets is IDisposable;
							if (disposable)
							{
								(entitySets as IDisposable).Dispose();
							}
						}
					}
				}
				finally
				{
					bool disposable = schemas is IDisposable;
					if (disposable)
					{
						(schemas as IDisposable).Dispose();
					}
				}
			}
		}

		/// <summary>
		/// Scans schemas in order for an entity type keyed either typeName or "&lt;w&gt;.typeName"
		/// in schema.t, and uses only the first schema that has it. entitySet is passed on as null,
		/// and no ParentReference column is added. If no schema has the type, nothing is written.
		/// </summary>
		private void AddColumnsForEntityType(deY model, Uqm context, string typeName, string entitySetName, deN entitySet)
		{
			bool noModel = model == null;
			if (!noModel)
			{
				IEnumerator schemas = model.A.GetEnumerator();
				try
				{
					while (schemas.MoveNext())
					{
						dsg schema = (dsg)schemas.Current;
						deL entityType = null;
						// nameBuilder is shared by almost every method here, so each use starts
						// with w(0). Schema w "Sales" and type "Order" give "Sales.Order".
						this.nameBuilder.w(0);
						this.nameBuilder.FT(schema.w).FT(".").FT(typeName);
						string qualifiedName = this.nameBuilder.ToString();
						bool hasShortName = schema.t.ContainsKey(typeName);
						if (hasShortName)
						{
							entityType = schema.t.Nk(typeName);
						}
						else
						{
							bool hasQualifiedName = schema.t.ContainsKey(qualifiedName);
							if (hasQualifiedName)
							{
								entityType = schema.t.Nk(qualifiedName);
							}
						}
						bool found = entityType != null;
						if (found)
						{
							bool addId = this.dbi;
							if (addId)
							{
								this.AddIdColumn(typeName, entitySetName, entityType.L);
							}
							bool addEtag = base.M;
							if (addEtag)
							{
								this.AddEtagColumn(typeName, entitySetName, entityType.L);
							}
							this.s(model, context, entitySetName, entityType, schema, entitySet, entityType.N);
							this.deu = true;
							this.K(model, context, entitySetName, entityType, schema, entitySet, entityType.N);
							this.deu = false;
							this.t.Clear();
							break;
						}
					}
				}
				finally
				{
					bool disposable = schemas is IDisposable;
					if (disposable)
					{
						(schemas as IDisposable).Dispose();
					}
				}
			}
		}

		/// <summary>
		/// Takes the first entity set, schema by schema, whose name matches entitySetName per
		/// Lc.Mx. It emits it like the all-sets path, but with match.Q as the type name and no
		/// ParentReference column. The matched set must have its type D, since match.D is read
		/// directly.
		/// </summary>
		private void AddColumnsForEntitySet(deY model, Uqm context, string entitySetName)
		{
			bool noModel = model == null;
			if (!noModel)
			{
				IEnumerator schemas = model.A.GetEnumerator();
				try
				{
					while (schemas.MoveNext())
					{
						dsg schema = (dsg)schemas.Current;
						deN match = null;
						IEnumerator entitySets = schema.G.GetEnumerator();
						try
						{
							while (entitySets.MoveNext())
							{
								deN entitySet = (deN)entitySets.Current;
								bool sameName = Lc.Mx(entitySet.b, entitySetName);
								if (sameName)
								{
									match = entitySet;
									break;
								}
							}
						}
						finally
						{
							bool disposable = entitySets is IDisposable;
							if (disposable)
							{
								(entitySets as IDisposable).Dispose();
							}
						}
						bool found = match != null;
						if (found)
						{
							bool addId = this.dbi;
							if (addId)
							{
								this.AddIdColumn(match.Q, entitySetName, match.D.L);
							}
							bool addEtag = base.M;
							if (addEtag)
							{
								this.AddEtagColumn(match.Q, entitySetName, match.D.L);
							}
							this.s(model, context, entitySetName, match.D, schema, match, match.Q);
							this.deu = true;
							this.K(model, context, entitySetName, match.D, schema, match, match.Q);
							this.deu = false;
							this.t.Clear();
							break;
						}
					}
				}
				finally
				{
					bool disposable = schemas is IDisposable;
					if (disposable)
					{
						(schemas as IDisposable).Dispose();
					}
				}
			}
		}

		/// <summary>
		/// Recurses to the base type first, so columns run from the root-most base type down to the
		/// given type. With base Person and type Employee, Person's properties come first. The
		/// inequality test stops only a type that names itself as its base.
		/// </summary>
		protected internal virtual void s(deY model, Uqm context, string entitySetName, deL entityType, dsg schema, deN entitySet, string entityTypeName)
		{
			bool hasBaseType = entityType.G != null && entityType != entityType.G;
			if (hasBaseType)
			{
				this.s(model, context, entitySetName, entityType.G, schema, entitySet, entityTypeName);
			}
			this.O(model, entitySetName, entityType, schema, entitySet, entityTypeName);
		}

		/// <summary>
		/// With IncludeDerivedColumns (dew) on, derived types are walked depth first: each one's
		/// own properties, then its own derived types. Callers keep deu true around this, so these
		/// columns are read-only and get no pseudocolumns. With dew off, nothing is written.
		/// </summary>
		protected internal virtual void K(deY model, Uqm context, string entitySetName, deL entityType, dsg schema, deN entitySet, string entityTypeName)
		{
			bool skipDerived = !this.dew;
			if (!skipDerived)
			{
				bool hasDerived = entityType.e != null;
				if (hasDerived)
				{
					IEnumerator derivedTypes = entityType.e.GetEnumerator();
					try
					{
						while (derivedTypes.MoveNext())
						{
							deL derived = (deL)derivedTypes.Current;
							this.O(model, entitySetName, derived, schema, entitySet, entityTypeName);
							this.K(model, context, entitySetName, derived, schema, entitySet, entityTypeName);
						}
					}
					finally
					{
						bool disposable = derivedTypes is IDisposable;
						if (disposable)
						{
							(derivedTypes as IDisposable).Dispose();
						}
					}
				}
			}
		}

		/// <summary>
		/// Gathers one type's columns in a local list. Declared properties go through h, where
		/// complex ones expand. When dey is on, M adds foreign-key columns of single-valued
		/// navigations; when det is on, f adds one linked column per navigation. The list is
		/// written only after it is complete, because AddOrInsertColumn reorders keys ahead of
		/// other columns while it is built.
		/// </summary>
		protected internal virtual void O(deY model, string entitySetName, deL entityType, dsg schema, deN entitySet, string entityTypeName)
		{
			geN<deq> columns = new geN<deq>();
			IEnumerator properties = entityType.t.GetEnumerator();
			try
			{
				while (properties.MoveNext())
				{
					dsF property = (dsF)properties.Current;
					// Each property starts with a fresh visited map, so complex-type loop
					// detection applies within one top-level property. The table name is the
					// entity set name after base.x and ResolveEntitySetName.
					this.h(columns, model, entitySetName, entityType, property, "", "", true, this.ResolveEntitySetName(base.x(entitySetName)), new UTF<string, bool>(), entityTypeName);
				}
			}
			finally
			{
				bool disposable = properties is IDisposable;
				if (disposable)
				{
					(properties as IDisposable).Dispose();
				}
			}
			bool includeNavigationKeys = this.dey;
			if (includeNavigationKeys)
			{
				this.M(columns, model, entitySetName, entityType, schema, entityTypeName);
			}
			bool includeLinked = this.det;
			if (includeLinked)
			{
				properties = entityType.o.GetEnumerator();
				try
				{
					while (properties.MoveNext())
					{
						deb navigation = (deb)properties.Current;
						this.f(columns, model, navigation, entitySetName, entityType, entitySet);
					}
				}
				finally
				{
					bool disposable = properties is IDisposable;
					if (disposable)
					{
						(properties as IDisposable).Dispose();
					}
				}
			}
			UJW<deq> columnEnumerator = columns.p();
			try
			{
				while (columnEnumerator.MoveNext())
				{
					deq column = columnEnumerator.Current;
					this.Es(column);
				}
			}
			finally
			{
				bool hasEnumerator = columnEnumerator != null;
				if (hasEnumerator)
				{
					((IDisposable)columnEnumerator).Dispose();
				}
			}
			// Pseudocolumns are added once per regular table, named after the type with its
			// namespace stripped. Derived-type passes skip them.
			bool isDerived = this.deu;
			if (!isDerived)
			{
				this.a(this.StripNamespace(entityTypeName), schema.w, entitySetName);
			}
		}

		/// <summary>
		/// Builds one view per navigation property of every entity set. The view's table name is
		/// "&lt;set&gt;_&lt;navigation&gt;": set "Orders" with navigation "Customer" gives
		/// "Orders_Customer". The name goes through Lc.hl when UseSimpleNames is on, then through
		/// base.x. Each view holds the target type's inherited properties, then its own, then the
		/// parent set's columns, and t is cleared after each view.
		/// </summary>
		protected internal virtual void h(deY model, Uqm context)
		{
			IEnumerator schemas = model.A.GetEnumerator();
			try
			{
				while (schemas.MoveNext())
				{
					dsg schema = (dsg)schemas.Current;
					IEnumerator entitySets = schema.G.GetEnumerator();
					try
					{
						while (entitySets.MoveNext())
						{
							deN entitySet = (deN)entitySets.Current;
							if (entitySet.D == null)
							{
								continue;
							}
							IEnumerator navigations = entitySet.D.o.GetEnumerator();
							try
							{
								while (navigations.MoveNext())
								{
									deb navigation = (deb)navigations.Current;
									this.nameBuilder.w(0);
									this.nameBuilder.FT(this.ResolveEntitySetName(entitySet.b)).FT("_").FT(navigation.c);
									string viewName = this.BuildString(this.nameBuilder);
									viewName = base.x(this.useSimpleNames ? Lc.hl(viewName) : viewName);
									geN<deq> columns = new geN<deq>();
									// The target type is searched in namespace navigation.M when
									// that is set, otherwise in the parent type's L. A navigation
									// whose target type is not found yields no view.
									deL targetType = this.FindEntityType(model, navigation, !Lc.hh(navigation.M) ? navigation.M : entitySet.D.L);
									bool notFound = targetType == null;
									if (!notFound)
									{
										this.O(columns, model, entitySet.b, targetType, null, "", "", true, viewName, new UTF<string, bool>(), targetType.N);
										IEnumerator properties = targetType.t.GetEnumerator();
										try
										{
											while (properties.MoveNext())
											{
												dsF property = (dsF)properties.Current;
												this.h(columns, model, entitySet.b, targetType, property, "", "", true, viewName, new UTF<string, bool>(), targetType.N);
											}
										}
										finally
										{
											bool disposable = properties is IDisposable;
											if (disposable)
											{
												(properties as IDisposable).Dispose();
											}
										}
										// When the entity set's v is set, the view gets no
										// parent-set columns.
										bool skipParentKeys = entitySet.v;
										if (!skipParentKeys)
										{
											this.h(model, entitySet.b, targetType, viewName, columns, entitySet.D);
										}
										UJW<deq> columnEnumerator = columns.p();
										try
										{
											while (columnEnumerator.MoveNext())
											{
												deq column = columnEnumerator.Current;
												this.Es(column);
											}
										}
										finally
										{
											bool hasEnumerator = columnEnumerator != null;
											if (hasEnumerator)
											{
												((IDisposable)columnEnumerator).Dispose();
											}
										}
										this.t.Clear();
									}
								}
							}
							finally
							{
								bool disposable = navigations is IDisposable;
								if (disposable)
								{
									(navigations as IDisposable).Dispose();
								}
							}
						}
					}
					finally
					{
						bool disposable = entitySets is IDisposable;
						if (disposable)
						{
							(entitySets as IDisposable).Dispose();
						}
					}
				}
			}
			finally
			{
				bool disposable = schemas is IDisposable;
				if (disposable)
				{
					(schemas as IDisposable).Dispose();
				}
			}
		}

		/// <summary>
		/// Adds parent-set columns to a navigation view, walking the parent type's base chain root
		/// first. Key properties become key columns named "&lt;parentSet&gt;_&lt;property&gt;":
		/// parent "Orders" with key "ID" gives "Orders_ID", referencing "[Orders].[ID]". Non-key
		/// parent properties are added as non-key columns without a reference, only when
		/// SupportsExpand and IncludeNavigationparentColumns are both on.
		/// </summary>
		protected internal virtual void h(deY model, string parentSetName, deL targetType, string viewName, geN<deq> columns, deL parentType)
		{
			bool hasBaseType = parentType.G != null && parentType != parentType.G;
			if (hasBaseType)
			{
				this.h(model, parentSetName, targetType, viewName, columns, parentType.G);
			}
			IEnumerator properties = parentType.t.GetEnumerator();
			try
			{
				while (properties.MoveNext())
				{
					dsF property = (dsF)properties.Current;
					// column.c carries the property's key flag as set by x. It is read here
					// regardless of the dbi setting.
					deq column = this.x(model, parentSetName, targetType, property, "", "", viewName, targetType.N);
					bool isKey = column.c;
					if (isKey)
					{
						column.dhy = true;
						// Setting p records the parent set. AddOrInsertColumn uses it to put these
						// keys ahead of the view's own keys.
						column.p = parentSetName;
						this.nameBuilder.w(0);
						this.nameBuilder.FT(parentSetName).FT("_").FT(column.K);
						column.q = this.Eg(this.BuildString(this.nameBuilder));
						this.nameBuilder.w(0);
						this.nameBuilder.FT("[").FT(parentSetName).FT("].[").FT(column.K).FT("]");
						column.o = this.BuildString(this.nameBuilder);
						this.CopyAttributes(column, property.G);
						this.AddOrInsertColumn(column, columns);
					}
					else
					{
						bool includeParentColumns = this.der && this.dex;
						if (includeParentColumns)
						{
							column.dhy = false;
							column.p = parentSetName;
							this.nameBuilder.w(0);
							this.nameBuilder.FT(parentSetName).FT("_").FT(column.K);
							column.q = this.Eg(this.BuildString(this.nameBuilder));
							this.CopyAttributes(column, property.G);
							this.AddOrInsertColumn(column, columns);
						}
					}
				}
			}
			finally
			{
				bool disposable = properties is IDisposable;
				if (disposable)
				{
					(properties as IDisposable).Dispose();
				}
			}
		}

		/// <summary>
		/// Copies every key of attributes, with its value, into column.did. did is created only
		/// when at least one key exists and it is still null.
		/// </summary>
		private void CopyAttributes(deq column, UTF<string, string> attributes)
		{
			UJe keys = attributes.J();
			while (keys.Ek())
			{
				string key = (string)keys.EL();
				bool noAttributes = column.did == null;
				if (noAttributes)
				{
					column.did = new UTF<string, string>();
				}
				column.did.ik(key, attributes.Nk(key));
			}
		}

		/// <summary>
		/// For each single-valued navigation (R false), the target type is resolved first as "M.B"
		/// when M is set, then as plain B, through dLa.G. If a type is found, J adds its key
		/// columns. The target set is looked up in the source type's namespace L and may be null.
		/// One builder serves every J call.
		/// </summary>
		protected internal void M(geN<deq> columns, deY model, string entitySetName, deL entityType, dsg schema, string entityTypeName)
		{
			Uhg builder = new Uhg();
			IEnumerator navigations = entityType.o.GetEnumerator();
			try
			{
				while (navigations.MoveNext())
				{
					deb navigation = (deb)navigations.Current;
					deL targetType = null;
					bool isSingle = !navigation.R;
					if (isSingle)
					{
						bool notResolved = targetType == null;
						if (notResolved)
						{
							bool hasNamespace = !Lc.hh(navigation.M);
							if (hasNamespace)
							{
								targetType = dLa.G(model.A, navigation.M + "." + navigation.B);
							}
							bool stillMissing = targetType == null;
							if (stillMissing)
							{
								targetType = dLa.G(model.A, navigation.B);
							}
						}
						bool found = targetType != null;
						if (found)
						{
							deN targetSet = this.FindEntitySet(model, navigation, entityType.L);
							this.J(columns, targetType, navigation, targetSet, builder, entitySetName);
						}
					}
				}
			}
			finally
			{
				bool disposable = navigations is IDisposable;
				if (disposable)
				{
					(navigations as IDisposable).Dispose();
				}
			}
		}

		/// <summary>
		/// Adds one foreign-key column per key property of the target type, with base-type keys
		/// first. Navigation "Customer" with key "ID" gives column "Customer_ID", referencing
		/// "[Customers].[ID]" when the target set is "Customers". Without a target set, neither the
		/// reference nor the navigation set is filled. Each column is nullable and read-only, is
		/// not a key, and stays filterable, selectable and sortable.
		/// </summary>
		protected internal void J(geN<deq> columns, deL targetType, deb navigation, deN targetSet, Uhg builder, string entitySetName)
		{
			bool hasBaseType = targetType.G != null && targetType != targetType.G;
			if (hasBaseType)
			{
				this.J(columns, targetType.G, navigation, targetSet, builder, entitySetName);
			}
			for (int i = 0; i < targetType.t.O(); i++)
			{
				dsF property = targetType.t.b(i);
				bool isKey = property.u;
				if (isKey)
				{
					deq column = new deq();
					column.K = property.Q;
					column.q = navigation.c + "_" + property.Q;
					column.dhu = this.ResolveEntitySetName(base.x(entitySetName));
					column.dhy = false;
					column.c = false;
					column.P = true;
					column.r = entitySetName;
					column.E = false;
					column.dhx = true;
					column.a = property.s;
					column.b = dNa.K(property.s);
					bool hasTargetSet = targetSet != null;
					if (hasTargetSet)
					{
						builder.w(0);
						builder.FT("[").FT(targetSet.b).FT("].[").FT(property.Q).FT("]");
						column.o = this.BuildString(builder);
					}
					// A null description lets Es write its default description text, unless
					// descriptions are omitted.
					column.C = null;
					column.d = this.ResolveColumnSize(column.a, this.columnSize, this.defaultColumnSize, property.C);
					column.m = false;
					column.J = property.v;
					column.u = property.R;
					column.s = this.StripNamespace(targetType.N);
					column.F = targetType.L;
					column.O = property.Y;
					column.l = navigation.c;
					column.dhz = true;
					bool setTargetSet = targetSet != null;
					if (setTargetSet)
					{
						column.H = targetSet.b;
					}
					// The reference table equals the navigation set, so slots 21 and 22 show the
					// target set, or nothing when none was found.
					column.dht = column.H;
					column.G = "false";
					column.L = true;
					column.n = true;
					column.y = true;
					columns.Add(column);
				}
			}
		}

		/// <summary>
		/// Emits only the ancestors of entityType, root first. It recurses into the base type, then
		/// emits that base type's own properties through h. The type's own properties are left to
		/// the caller, which is why the navigation-view builder calls h for them next.
		/// </summary>
		protected internal void O(geN<deq> columns, deY model, string entitySetName, deL entityType, dsF property, string prefix, string typePrefix, bool expandComplex, string tableName, UTF<string, bool> visited, string entityTypeName)
		{
			bool hasBaseType = entityType.G != null && entityType != entityType.G;
			if (hasBaseType)
			{
				this.O(columns, model, entitySetName, entityType.G, null, "", "", expandComplex, tableName, visited, entityTypeName);
				IEnumerator properties = entityType.G.t.GetEnumerator();
				try
				{
					while (properties.MoveNext())
					{
						dsF baseProperty = (dsF)properties.Current;
						this.h(columns, model, entitySetName, entityType.G, baseProperty, "", "", expandComplex, tableName, visited, entityTypeName);
					}
				}
				finally
				{
					bool disposable = properties is IDisposable;
					if (disposable)
					{
						(properties as IDisposable).Dispose();
					}
				}
			}
		}

		/// <summary>
		/// Simple, collection and enumeration properties become one column; complex properties
		/// expand into members named "Parent.Member" with a "|"-joined type prefix. visited stops a
		/// complex type from expanding twice on one path, which ends recursion on self-referencing types.
		/// </summary>
		public virtual void h(geN<deq> columns, deY model, string entitySetName, deL entityType, dsF property, string prefix, string typePrefix, bool expandComplex, string tableName, UTF<string, bool> visited, string entityTypeName)
		{
			// r null, f set, or an r that is deT all take the single-column path through x. Every
			// other property has a complex type r to expand.
			bool isSimple = property.r == null || property.f || property.r is deT;
			if (isSimple)
			{
				deq column = this.x(model, entitySetName, entityType, property, prefix, typePrefix, tableName, entityTypeName);
				this.CopyAttributes(column, property.G);
				this.AddOrInsertColumn(column, columns);
			}
			else
			{
				this.nameBuilder.w(0);
				// The complex type key is "<o>.<w>" of r. It is the key used in visited.
				this.nameBuilder.FT(property.r.o).FT(".").FT(property.r.w);
				string complexTypeName = this.BuildString(this.nameBuilder);
				// A type already marked true in visited is on the current path. Its property is
				// not expanded and adds no column.
				bool expand = expandComplex && !(visited.ContainsKey(complexTypeName) && visited.Nk(complexTypeName));
				if (expand)
				{
					// The mark is set to true while the members are processed and reset to false
					// afterwards, so the same complex type expands again under a sibling property.
					// Top-level "Address" with member "City" passes prefix "Address." and type
					// prefix "<Address's s>|". x then gives internal name "Address.City" and
					// column name "Address_City".
					visited.ik(complexTypeName, true);
					bool hasMembers = property.r.K.O() > 0;
					if (hasMembers)
					{
						IEnumerator members = property.r.K.GetEnumerator();
						try
						{
							while (members.MoveNext())
							{
								dsF member = (dsF)members.Current;
								this.nameBuilder.w(0);
								this.nameBuilder.FT(prefix).FT(property.Q).FT(".");
								string memberPrefix = this.BuildString(this.nameBuilder);
								this.nameBuilder.w(0);
								this.nameBuilder.FT(typePrefix).FT(property.s).FT("|");
								string memberTypePrefix = this.BuildString(this.nameBuilder);
								this.h(columns, model, entitySetName, entityType, member, memberPrefix, memberTypePrefix, expandComplex, tableName, visited, entityTypeName);
							}
						}
						finally
						{
							bool disposable = members is IDisposable;
							if (disposable)
							{
								(members as IDisposable).Dispose();
							}
						}
					}
					else
					{
						// An open complex type with no declared members gets one placeholder
						// member flagged f. Its prefix is the property name without the trailing
						// dot, unlike declared members. Through column.E, Es then writes data type
						// "string" and the iscollection slot for it.
						bool isOpen = property.r.H;
						if (isOpen)
						{
							this.nameBuilder.w(0);
							this.nameBuilder.FT(prefix).FT(property.Q);
							string memberPrefix = this.BuildString(this.nameBuilder);
							this.nameBuilder.w(0);
							this.nameBuilder.FT(typePrefix).FT(property.s).FT("|");
							string memberTypePrefix = this.BuildString(this.nameBuilder);
							dsF placeholder = new dsF();
							placeholder.f = true;
							this.h(columns, model, entitySetName, entityType, placeholder, memberPrefix, memberTypePrefix, expandComplex, tableName, visited, entityTypeName);
						}
					}
					visited.ik(complexTypeName, false);
				}
			}
		}

		/// <summary>
		/// Keeps key columns ahead of non-key ones. A key column goes before the first non-key
		/// column, or before the first key without a parent set when its own p is set. With
		/// [K1(key), A], a new key K2 gives [K1, K2, A]. A parent key P gives [P, K1, A]. A non-key
		/// column, or any column in an empty list, is appended.
		/// </summary>
		private void AddOrInsertColumn(deq column, geN<deq> columns)
		{
			bool isKey = column.dhy && columns.DE() > 0;
			if (isKey)
			{
				int count = columns.DE();
				for (int i = 0; i < columns.DE(); i++)
				{
					deq existing = columns.oH(i);
					bool existingIsKey = existing.dhy;
					if (existingIsKey)
					{
						bool insertHere = !Lc.hh(column.p) && Lc.hh(existing.p);
						if (insertHere)
						{
							columns.Q(i, column);
							break;
						}
					}
					else
					{
						columns.Q(i, column);
						break;
					}
				}
				// Insertion is detected by a change in count. When no slot qualified, for example
				// when all existing keys have parent sets, the column is appended.
				bool notInserted = count == columns.DE();
				if (notInserted)
				{
					columns.Add(column);
				}
			}
			else
			{
				columns.Add(column);
			}
		}

		private string BuildString(Uhg builder)
		{
			string result = this.dcf.t(builder);
			return result;
		}

		/// <summary>
		/// Builds one property column. The internal name K keeps the dotted prefix, and the result
		/// name q is deduplicated through Eg. Type text, size, nullability, scale and precision
		/// come from the property. Top-level properties also collect references and navigation
		/// links from referential constraints in entityType.dgw. Derived-type mode makes the column
		/// read-only and unusable in select, order by and filter.
		/// </summary>
		protected internal virtual deq x(deY model, string entitySetName, deL entityType, dsF property, string prefix, string typePrefix, string tableName, string entityTypeName)
		{
			deq column = new deq();
			this.nameBuilder.w(0);
			this.nameBuilder.FT(prefix).FT(property.Q);
			column.K = this.BuildString(this.nameBuilder);
			this.nameBuilder.w(0);
			// Dots in the prefix become underscores before base.x. Prefix "Address." with property
			// "City" gives "Address_City". If "address_city" is already in t, Eg returns
			// "Address_City2".
			this.nameBuilder.FT(base.x(prefix.IndexOf('.') > -1 ? prefix.Replace(".", "_") : prefix)).FT(property.Q);
			column.q = this.Eg(this.BuildString(this.nameBuilder));
			column.dhu = tableName;
			// A property key becomes a result key only when no synthetic Id column is added (dbi
			// false). The internal key flag c keeps the model's key either way.
			column.dhy = (!this.dbi && property.u);
			column.c = property.u;
			column.P = property.D;
			column.r = entitySetName;
			column.E = property.f;
			// An enumeration type without "Edm." gets ".Edm.String" appended: "NS.Color" becomes
			// "NS.Color.Edm.String". The "Edm.String" suffix test in ResolveColumnSize then treats
			// it as a string, including the minimum size.
			bool isEnumeration = property.r != null && property.r is deT;
			if (isEnumeration)
			{
				this.nameBuilder.w(0);
				this.nameBuilder.FT(typePrefix).FT(property.s).FT((property.s.IndexOf("Edm.") == -1) ? ".Edm.String" : "");
				column.a = this.BuildString(this.nameBuilder);
			}
			else
			{
				this.nameBuilder.w(0);
				this.nameBuilder.FT(typePrefix).FT(property.s);
				column.a = this.BuildString(this.nameBuilder);
			}
			column.b = dNa.K(property.s);
			column.dhz = false;
			column.C = null;
			column.d = this.ResolveColumnSize(column.a, this.columnSize, this.defaultColumnSize, property.C);
			column.m = property.t;
			column.J = property.v;
			column.u = property.R;
			// The entity name is entityTypeName when one is given, otherwise the type's own name,
			// in both cases with the namespace stripped.
			column.s = (Lc.hh(entityTypeName) ? this.StripNamespace(entityType.N) : this.StripNamespace(entityTypeName));
			column.F = entityType.L;
			column.O = property.Y;
			bool markEnumeration = property.r != null && property.r is deT;
			if (markEnumeration)
			{
				column.D = true;
			}
			// Only top-level properties are matched against constraints. Members of complex types
			// get no references or navigation links.
			bool isTopLevel = Lc.hh(prefix);
			if (isTopLevel)
			{
				this.nameBuilder.w(0);
				// The first lookup key is "<K>.<q>": K "CustomerID" and q "CustomerID" give
				// "CustomerID.CustomerID".
				this.nameBuilder.FT(column.K).FT(".").FT(column.q);
				string constraintKey = this.BuildString(this.nameBuilder);
				deb navigation = null;
				UJL<dsR> constraints = entityType.dgw.Nk(constraintKey);
				int i = 0;
				while (constraints != null && i < constraints.O())
				{
					dsR constraint = constraints.b(i);
					navigation = constraint.djc;
					// A constraint counts when its K is set and its G differs from this column's
					// entity set. The association end whose E equals G supplies a type name. The
					// first schema whose a map holds that type supplies the target set name.
					bool isForeign = !Lc.hh(constraint.K) && !constraint.G.Equals(column.r);
					if (isForeign)
					{
						deX association = constraint.t;
						string targetSet = null;
						string targetType = null;
						IEnumerator ends = association.b.GetEnumerator();
						try
						{
							while (ends.MoveNext())
							{
								deO end = (deO)ends.Current;
								bool matches = end.E.Equals(constraint.G);
								if (matches)
								{
									targetType = end.G;
									break;
								}
							}
						}
						finally
						{
							bool disposable = ends is IDisposable;
							if (disposable)
							{
								(ends as IDisposable).Dispose();
							}
						}
						for (int index = 0; index < model.A.O() && targetSet == null && targetType != null; index++)
						{
							bool found = model.A.b(index).a.ContainsKey(targetType);
							if (found)
							{
								targetSet = model.A.b(index).a.Nk(targetType).b;
								break;
							}
						}
						bool hasTargetSet = targetSet != null;
						if (hasTargetSet)
						{
							this.nameBuilder.w(0);
							this.nameBuilder.FT("[").FT(targetSet).FT("].[").FT(constraint.y).FT("]");
							column.o = this.BuildString(this.nameBuilder);
							// Several matching constraints accumulate comma-joined lists, while o
							// keeps only the last reference. Two constraints give l "Nav1,Nav2", H
							// "SetA,SetB" and G "false,true".
							bool hasLinks = column.l.Length > 0;
							if (hasLinks)
							{
								this.nameBuilder.w(0);
								this.nameBuilder.FT(column.l).FT(",").FT(navigation.c);
								column.l = this.BuildString(this.nameBuilder);
								this.nameBuilder.w(0);
								this.nameBuilder.FT(column.H).FT(",").FT(targetSet);
								column.H = this.BuildString(this.nameBuilder);
								this.nameBuilder.w(0);
								this.nameBuilder.FT(column.G).FT(",").FT(navigation.R ? "true" : "false");
								column.G = this.BuildString(this.nameBuilder);
							}
							else
							{
								column.l = navigation.c;
								column.H = targetSet;
								column.G = (navigation.R ? "true" : "false");
							}
						}
					}
					i++;
				}
				// The second pass is keyed by K alone and takes constraints whose F is set.
				// FindEntitySet in the type's namespace L gives the target set, and constraint.e
				// is the referenced column.
				constraints = entityType.dgw.Nk(column.K);
				i = 0;
				while (constraints != null && i < constraints.O())
				{
					dsR constraint = constraints.b(i);
					bool noPrincipal = Lc.hh(constraint.F);
					if (!noPrincipal)
					{
						navigation = constraint.djc;
						deN targetEntitySet = this.FindEntitySet(model, navigation, entityType.L);
						bool found = targetEntitySet != null;
						if (found)
						{
							this.nameBuilder.w(0);
							this.nameBuilder.FT("[").FT(targetEntitySet.b).FT("].[").FT(constraint.e).FT("]");
							column.o = this.BuildString(this.nameBuilder);
							bool hasLinks = column.l.Length > 0;
							if (hasLinks)
							{
								this.nameBuilder.w(0);
								this.nameBuilder.FT(column.l).FT(",").FT(navigation.c);
								column.l = this.BuildString(this.nameBuilder);
								this.nameBuilder.w(0);
								this.nameBuilder.FT(column.H).FT(",").FT(targetEntitySet.b);
								column.H = this.BuildString(this.nameBuilder);
								this.nameBuilder.w(0);
								this.nameBuilder.FT(column.G).FT(",").FT(navigation.R);
								column.G = this.BuildString(this.nameBuilder);
							}
							else
							{
								column.l = navigation.c;
								column.H = targetEntitySet.b;
								column.G = (navigation.R ? "true" : "false");
							}
						}
					}
					i++;
				}
			}
			// In derived-type mode the column is read-only and gets an empty did map if it had
			// none. Es then writes "false" into the filter, order-by and select slots 30 to 32.
			bool isDerived = this.deu;
			if (isDerived)
			{
				column.dhx = true;
				bool noAttributes = column.did == null;
				if (noAttributes)
				{
					column.did = new UTF<string, string>();
				}
				column.L = false;
				column.n = false;
				column.y = false;
			}
			return column;
		}

		/// <summary>
		/// Adds one linked column for a navigation property, named by prefix c ("Linked" unless
		/// changed) plus the navigation name. "Orders" gives "LinkedOrders" after base.x and Eg. It
		/// takes the target type name B, data type code 16 and size "5000", and it cannot be
		/// selected, sorted or filtered.
		/// </summary>
		public void f(geN<deq> columns, deY model, deb navigation, string entitySetName, deL entityType, deN entitySet)
		{
			deq column = new deq();
			column.K = navigation.c;
			column.dhu = this.ResolveEntitySetName(base.x(entitySetName));
			this.nameBuilder.w(0);
			this.nameBuilder.FT(this.c).FT(navigation.c);
			column.q = this.Eg(base.x(this.nameBuilder.ToString()));
			column.dhy = false;
			column.P = navigation.Q;
			column.r = entitySetName;
			column.dhz = true;
			column.G = (navigation.R ? "true" : "false");
			column.a = navigation.B;
			column.b = 16;
			column.C = null;
			column.d = "5000";
			// The target set comes first from navigation.q. When q is unset, the entity set's
			// binding H for this navigation is used. FindEntitySet runs whenever the binding did
			// not resolve, which includes every case where q was set, and a found set overrides.
			column.H = navigation.q;
			bool resolved = false;
			bool useBinding = (Lc.hh(column.H) && entitySet != null && entitySet.H.ContainsKey(navigation.c));
			if (useBinding)
			{
				column.H = entitySet.H.Nk(navigation.c);
				bool hasTarget = !Lc.hh(column.H);
				if (hasTarget)
				{
					resolved = true;
				}
			}
			column.s = this.StripNamespace(entityType.N);
			column.F = entityType.L;
			column.E = navigation.R;
			bool lookUpTarget = Lc.hh(column.H) || !resolved;
			if (lookUpTarget)
			{
				deN targetSet = this.FindEntitySet(model, navigation, column.F);
				bool found = targetSet != null;
				if (found)
				{
					column.H = targetSet.b;
					resolved = true;
				}
			}
			// If nothing resolved, H may still hold q while dht stays unset. Es then writes
			// "NOTEXPOSED" into slot 22.
			bool exposeTarget = !Lc.hh(column.H) && resolved;
			if (exposeTarget)
			{
				column.dht = column.H;
			}
			column.L = false;
			column.n = false;
			column.y = false;
			bool isDerived = this.deu;
			if (isDerived)
			{
				column.dhx = true;
			}
			columns.Add(column);
		}

		/// <summary>
		/// schema.a maps type names to entity sets. A qualified B splits at its last dot:
		/// "Sales.Order" gives schema "Sales" and type "Order". Schemas whose w or o equals the
		/// schema name try "Order", "&lt;w&gt;.Order" and "&lt;o&gt;.Order". Other schemas try
		/// "Sales.Order". The first hit wins, and the result is null when B has no value or nothing
		/// matches.
		/// </summary>
		private deN FindEntitySet(deY model, deb navigation, string schemaName)
		{
			deN result = null;
			bool hasTarget = result == null && !Lc.hh(navigation.B);
			if (hasTarget)
			{
				string typeName = navigation.B;
				bool isQualified = navigation.B.IndexOf('.') > 0;
				if (isQualified)
				{
					schemaName = UJJ.a(typeName, 0, typeName.LastIndexOf('.'));
					typeName = UJJ.h(typeName, typeName.LastIndexOf('.') + 1);
				}
				IEnumerator schemas = model.A.GetEnumerator();
				try
				{
					while (schemas.MoveNext())
					{
						dsg schema = (dsg)schemas.Current;
						string key = null;
						bool sameSchema = schema.w.Equals(schemaName) || schema.o.Equals(schemaName);
						if (sameSchema)
						{
							this.nameBuilder.w(0);
							this.nameBuilder.FT(schema.w).FT(".").FT(typeName);
							bool hasShortName = schema.a.ContainsKey(typeName);
							if (hasShortName)
							{
								result = schema.a.Nk(typeName);
							}
							else
							{
								bool hasQualifiedName = schema.a.ContainsKey(key = this.BuildString(this.nameBuilder));
								if (hasQualifiedName)
								{
									result = schema.a.Nk(key);
								}
								else
								{
									this.nameBuilder.w(0);
									this.nameBuilder.FT(schema.o).FT(".").FT(typeName);
									bool hasAliasName = schema.a.ContainsKey(key = this.BuildString(this.nameBuilder));
									if (hasAliasName)
									{
										result = schema.a.Nk(key);
									}
								}
							}
						}
						else
						{
							this.nameBuilder.w(0);
							this.nameBuilder.FT(schemaName).FT(".").FT(typeName);
							string qualifiedName = this.BuildString(this.nameBuilder);
							bool hasQualifiedName = schema.a.ContainsKey(qualifiedName);
							if (hasQualifiedName)
							{
								result = schema.a.Nk(qualifiedName);
							}
						}
						bool found = result != null;
						if (found)
						{
							break;
						}
					}
				}
				finally
				{
					bool disposable = schemas is IDisposable;
					if (disposable)
					{
						(schemas as IDisposable).Dispose();
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Searches schema.t only in schemas whose w or o equals the schema name. It tries B as
		/// given, then "&lt;schemaName&gt;.&lt;B&gt;", "&lt;w&gt;.&lt;type&gt;" and
		/// "&lt;o&gt;.&lt;type&gt;". With B "Order", schemaName "Sales" and w "Sales", the keys
		/// tried are "Order", "Sales.Order", "Sales.Order", then "&lt;o&gt;.Order". The first hit
		/// stops the search.
		/// </summary>
		private deL FindEntityType(deY model, deb navigation, string schemaName)
		{
			deL result = null;
			bool hasTarget = !Lc.hh(navigation.B);
			if (hasTarget)
			{
				string typeName = navigation.B;
				bool isQualified = navigation.B.IndexOf('.') > 0;
				if (isQualified)
				{
					schemaName = UJJ.a(typeName, 0, typeName.LastIndexOf('.'));
					typeName = UJJ.h(typeName, typeName.LastIndexOf('.') + 1);
				}
				IEnumerator schemas = model.A.GetEnumerator();
				try
				{
					while (schemas.MoveNext())
					{
						dsg schema = (dsg)schemas.Current;
						bool sameSchema = schema.w.Equals(schemaName) || schema.o.Equals(schemaName);
						if (sameSchema)
						{
							this.nameBuilder.w(0);
							this.nameBuilder.FT(schemaName).FT(".").FT(navigation.B);
							string key = null;
							this.altNameBuilder.w(0);
							this.altNameBuilder.FT(schema.w).FT(".").FT(typeName);
							bool hasFullName = schema.t.ContainsKey(navigation.B);
							if (hasFullName)
							{
								result = schema.t.Nk(navigation.B);
								break;
							}
							bool hasSchemaName = schema.t.ContainsKey(key = this.BuildString(this.nameBuilder));
							if (hasSchemaName)
							{
								result = schema.t.Nk(key);
								break;
							}
							bool hasNamespaceName = schema.t.ContainsKey(key = this.BuildString(this.altNameBuilder));
							if (hasNamespaceName)
							{
								result = schema.t.Nk(key);
								break;
							}
							this.nameBuilder.w(0);
							this.nameBuilder.FT(schema.o).FT(".").FT(typeName);
							bool hasAliasName = schema.t.ContainsKey(key = this.BuildString(this.nameBuilder));
							if (hasAliasName)
							{
								result = schema.t.Nk(key);
								break;
							}
						}
					}
				}
				finally
				{
					bool disposable = schemas is IDisposable;
					if (disposable)
					{
						(schemas as IDisposable).Dispose();
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Keeps the text after the first dot when that dot is past index 0. "NS.Order" gives
		/// "Order", "A.B.Order" gives "B.Order", and ".Order" is returned unchanged.
		/// </summary>
		private string StripNamespace(string name)
		{
			bool isQualified = name.IndexOf('.') > 0;
			string result;
			if (isQualified)
			{
				result = UJJ.h(name, name.IndexOf('.') + 1);
			}
			else
			{
				result = name;
			}
			return result;
		}

		protected internal virtual void I(geN<UKX> columns, string entitySetName)
		{
		}

		/// <summary>
		/// Writes a synthetic Id column that is a key, not nullable and read-only. "id" is reserved
		/// in t afterwards, so a property named Id later becomes "Id2" through Eg. r is set to the
		/// entity set name inside the ResolveEntitySetName call.
		/// </summary>
		private void AddIdColumn(string entityTypeName, string entitySetName, string schemaNamespace)
		{
			deq column = new deq();
			column.K = "EvdeFen.Id";
			column.P = false;
			column.q = "Id";
			column.dhy = true;
			column.b = 16;
			column.a = "Edm.String";
			column.dhx = true;
			column.C = this.Describe("The Id of the Entity.");
			column.s = this.StripNamespace(entityTypeName);
			column.dhu = this.ResolveEntitySetName(column.r = entitySetName);
			column.F = schemaNamespace;
			this.t.Add("id");
			this.Es(column);
		}

		/// <summary>
		/// Writes a synthetic Etag column that cannot be sorted. Es marks it filterable, because
		/// base.M is set whenever it is added. "etag" is reserved in t.
		/// </summary>
		private void AddEtagColumn(string entityTypeName, string entitySetName, string schemaNamespace)
		{
			deq column = new deq();
			column.K = "EvdeFen.Etag";
			column.q = "Etag";
			column.b = 16;
			column.a = "Edm.String";
			column.dhx = true;
			column.C = this.Describe("The Etag of the Entity.");
			column.n = false;
			column.s = this.StripNamespace(entityTypeName);
			column.dhu = this.ResolveEntitySetName(column.r = entitySetName);
			column.F = schemaNamespace;
			this.t.Add("etag");
			this.Es(column);
		}

		/// <summary>
		/// Writes a synthetic ParentReference column with the same shape as Etag, and reserves
		/// "parentreference" in t.
		/// </summary>
		protected internal void u(string entityTypeName, string entitySetName, string schemaNamespace)
		{
			deq column = new deq();
			column.K = "EvdeFen.ParentReference";
			column.q = "ParentReference";
			column.b = 16;
			column.a = "Edm.String";
			column.dhx = true;
			column.C = this.Describe("Reference column (Input Only) for bulk inserts.");
			column.n = false;
			column.s = this.StripNamespace(entityTypeName);
			column.dhu = this.ResolveEntitySetName(column.r = entitySetName);
			column.F = schemaNamespace;
			this.t.Add("parentreference");
			this.Es(column);
		}

		/// <summary>
		/// Size precedence: the configured ColumnSize first, then a declared size that passes
		/// Lc.vU. Next come "60" for Edm.Time or Edm.TimeOfDay and "36" for Edm.Guid, the length of
		/// a hyphenated GUID. Last is DefaultColumnSize, or "" when that has no value.
		/// </summary>
		private string ResolveColumnSize(string dataType, string configuredSize, string defaultSize, string declaredSize)
		{
			string size = Lc.hh(defaultSize) ? "" : defaultSize;
			bool hasConfigured = !Lc.hh(configuredSize);
			if (hasConfigured)
			{
				size = configuredSize;
			}
			else
			{
				bool hasDeclared = !Lc.hh(declaredSize) && Lc.vU(declaredSize);
				if (hasDeclared)
				{
					size = declaredSize;
				}
				else
				{
					bool isTime = dataType.EndsWith("Edm.Time") || dataType.EndsWith("Edm.TimeOfDay");
					if (isTime)
					{
						size = "60";
					}
					else
					{
						bool isGuid = dataType.EndsWith("Edm.Guid");
						if (isGuid)
						{
							size = "36";
						}
					}
				}
			}
			// Edm.String sizes are raised to MinimumColumnSize, which defaults to 0. A declared
			// "100" with a minimum of 255 becomes "255". An empty size skips this step, and a
			// failure is logged at level 3 while the size is kept.
			bool applyMinimum = dataType.EndsWith("Edm.String") && !Lc.hh(size);
			if (applyMinimum)
			{
				try
				{
					int minimum = base.c.YY("MinimumColumnSize", 0);
					int current = Lc.MY(size, 0);
					bool tooSmall = current < minimum;
					if (tooSmall)
					{
						size = "" + minimum;
					}
				}
				catch (Exception)
				{
					bool hasLogger = base.c.si() != null;
					if (hasLogger)
					{
						base.c.si().YD(3, "", "Could not configure minimum value for column size.");
					}
				}
			}
			return size;
		}

		/// <summary>
		/// Pseudocolumns are added only when the pseudocolumns option contains "*". Any other value
		/// adds none here. Filter, DirectURL, HTTPMethod and URLType are each skipped if their
		/// lowercased name is already in t, and reserved after being written.
		/// </summary>
		protected internal virtual void a(string typeName, string schemaNamespace, string entitySetName)
		{
			string pseudoColumns = base.c.gP("pseudocolumns");
			bool hasPseudoColumns = !Lc.hh(pseudoColumns);
			if (hasPseudoColumns)
			{
				bool includeAll = pseudoColumns.Contains("*");
				if (includeAll)
				{
					bool addFilter = !this.t.Contains("filter");
					if (addFilter)
					{
						deq column = this.CreatePseudoColumn("Filter", typeName, schemaNamespace);
						column.C = this.Describe("An optional custom filter that can be used instead of the one generated from the Query. Only used when selecting data.");
						column.dib = true;
						column.dhu = this.ResolveEntitySetName(column.r = entitySetName);
						this.Es(column);
						this.t.Add(column.q.ToLower());
					}
					bool addDirectUrl = !this.t.Contains("directurl");
					if (addDirectUrl)
					{
						deq column = this.CreatePseudoColumn("DirectURL", typeName, schemaNamespace);
						column.C = this.Describe("A direct URL to get data from. Overrides all other inputs and gets data from this URL during a SELECT.");
						column.dib = true;
						column.dhu = this.ResolveEntitySetName(column.r = entitySetName);
						this.Es(column);
						this.t.Add(column.q.ToLower());
					}
					bool addHttpMethod = !this.t.Contains("httpmethod");
					if (addHttpMethod)
					{
						deq column = this.CreatePseudoColumn("HTTPMethod", typeName, schemaNamespace);
						column.C = this.Describe("The http method to use when executing this request. It is an override for unique circumstances and should not normally need to be set.");
						column.dib = true;
						column.dhu = this.ResolveEntitySetName(column.r = entitySetName);
						this.Es(column);
						this.t.Add(column.q.ToLower());
					}
					bool addUrlType = !this.t.Contains("urltype");
					if (addUrlType)
					{
						deq column = this.CreatePseudoColumn("URLType", typeName, schemaNamespace);
						column.C = this.Describe("The type of url being submitted when specifying the directurl. In general this should never be specified.");
						column.dib = true;
						column.dhu = this.ResolveEntitySetName(column.r = entitySetName);
						this.Es(column);
						this.t.Add(column.q.ToLower());
					}
				}
			}
		}

		/// <summary>
		/// Names go through Lc.hl first when UseSimpleNames is on. A name already used, compared in
		/// lower case, gets the first free suffix from 2 up. If "name" and "name2" are taken,
		/// "Name" becomes "Name3". The final lowercased name is then reserved.
		/// </summary>
		protected internal virtual string Eg(string name)
		{
			bool simplify = this.useSimpleNames;
			if (simplify)
			{
				name = Lc.hl(name);
			}
			string key = name.ToLower();
			bool taken = this.t.Contains(key);
			if (taken)
			{
				int suffix = 2;
				while (this.t.Contains(key + suffix))
				{
					suffix++;
				}
				name += suffix;
				key = name.ToLower();
			}
			this.t.Add(key);
			return name;
		}

		/// <summary>
		/// Pseudocolumns are read-only strings with an empty size. Their type text is "String"
		/// rather than "Edm.String", so size rules keyed on the Edm suffix do not apply.
		/// </summary>
		private deq CreatePseudoColumn(string name, string typeName, string schemaNamespace)
		{
			return new deq
			{
				K = "EvdeFen." + name,
				q = name,
				a = "String",
				b = 16,
				dhx = true,
				s = typeName,
				F = schemaNamespace,
				d = ""
			};
		}

		/// <summary>
		/// Names not found in del come back unchanged.
		/// </summary>
		private string ResolveEntitySetName(string name)
		{
			return this.del.ContainsKey(name) ? this.del.Nk(name) : name;
		}

		/// <summary>
		/// Writes one column as a result row, using the slot order that G registered. Empty values
		/// are skipped, so optional slots stay null. Several flag slots are written only when they
		/// differ from their defaults.
		/// </summary>
		protected internal virtual void Es(deq column)
		{
			UJF row = (UJF)this.F.FB().ET();
			// Capacity is raised to 34 so every slot from 0 to 33 fits without regrowth.
			bool tooSmall = row.Capacity < 34;
			if (tooSmall)
			{
				row.Capacity = 34;
			}
			// A table that has an entry in N is replaced by the table name mapped there.
			bool hasRealName = this.N.ContainsKey(column.dhu);
			if (hasRealName)
			{
				column.dhu = this.N.Nk(column.dhu);
			}
			string schemaName = dLa.cQ(base.c, this.day);
			SetRowValue(0, base.c.sW(), row);
			SetRowValue(1, schemaName, row);
			SetRowValue(2, base.x(column.dhu), row);
			SetRowValue(3, base.x(column.q), row);
			SetRowValue(4, column.dhy ? "true" : "false", row);
			bool notNullable = !column.P;
			if (notNullable)
			{
				SetRowValue(5, "false", row);
			}
			string dataTypeName = null;
			// Collection columns always report the data type name "string", whatever their element
			// type code.
			bool isScalar = !column.E;
			if (isScalar)
			{
				dataTypeName = dLa.G(column.b);
				SetRowValue(6, dLa.G(column.b), row);
			}
			else
			{
				dataTypeName = "string";
				SetRowValue(6, "string", row);
			}
			SetRowValue(7, column.dhx ? "true" : "false", row);
			bool isString = Lc.Mx(dataTypeName, "string");
			if (isString)
			{
				SetRowValue(8, Lc.hv(column.d), row);
			}
			// Decimal defaults: Edm.Decimal with precision 10 and no scale gets scale "0". With
			// scale 2 and no precision, the precision comes from sizeHelper.sV of the type code.
			bool hasScale = column.J > -1;
			if (hasScale)
			{
				SetRowValue(9, Lc.vm(column.J), row);
			}
			else
			{
				bool decimalWithPrecision = column.a.Equals("Edm.Decimal") && column.u > -1;
				if (decimalWithPrecision)
				{
					SetRowValue(9, "0", row);
				}
			}
			bool hasPrecision = column.u > -1;
			if (hasPrecision)
			{
				SetRowValue(10, Lc.vm(column.u), row);
			}
			else
			{
				bool decimalWithScale = column.a.Equals("Edm.Decimal") && column.u == -1 && column.J > -1;
				if (decimalWithScale)
				{
					SetRowValue(10, "" + this.sizeHelper.sV(column.b), row);
				}
			}
			// With omitDescriptions at its initial true, Describe returns null here, and the
			// description slot stays empty.
			bool noDescription = column.C == null;
			if (noDescription)
			{
				column.C = this.Describe("This field is dynamic and maps to the OData column with the same name.");
			}
			SetRowValue(11, column.C, row);
			SetRowValue(12, column.o, row);
			SetRowValue(13, column.m ? "true" : "false", row);
			// Entity name and namespace are written only on the first row after the entity set
			// changes, by comparing against lastEntityName.
			bool newEntity = !this.lastEntityName.Equals(column.r);
			if (newEntity)
			{
				SetRowValue(14, column.s, row);
				SetRowValue(15, column.F, row);
				this.lastEntityName = column.r;
			}
			SetRowValue(16, column.K, row);
			SetRowValue(17, column.a, row);
			bool internalKey = column.c;
			if (internalKey)
			{
				SetRowValue(18, "true", row);
			}
			bool isNavigation = column.dhz;
			if (isNavigation)
			{
				SetRowValue(19, "true", row);
			}
			bool hasNavigationSet = !Lc.hh(column.H);
			if (hasNavigationSet)
			{
				SetRowValue(20, column.H, row);
			}
			bool hasReferenceTable = !Lc.hh(column.dht);
			if (hasReferenceTable)
			{
				SetRowValue(21, column.dht, row);
				SetRowValue(22, column.dht, row);
			}
			else
			{
				// A navigation set without a reference table marks the child table as
				// "NOTEXPOSED".
				bool navigationNotExposed = !Lc.hh(column.H);
				if (navigationNotExposed)
				{
					SetRowValue(22, "NOTEXPOSED", row);
				}
			}
			// G is written unless it equals "false" per Lc.Mx. A comma-joined "false,true" is
			// written as is.
			bool isCollectionNavigation = !Lc.Mx(column.G, "false");
			if (isCollectionNavigation)
			{
				SetRowValue(23, column.G, row);
			}
			bool isEnumeration = column.D;
			if (isEnumeration)
			{
				SetRowValue(24, "true", row);
			}
			bool isCollection = column.E;
			if (isCollection)
			{
				SetRowValue(25, "true", row);
			}
			bool isPseudoColumn = column.dib;
			if (isPseudoColumn)
			{
				SetRowValue(26, "true", row);
			}
			bool reflectValue = column.dic;
			if (reflectValue)
			{
				SetRowValue(27, "true", row);
			}
			bool hasParentSet = !Lc.hh(column.p);
			if (hasParentSet)
			{
				SetRowValue(28, column.p, row);
			}
			bool hasNavigationProperty = !Lc.hh(column.l);
			if (hasNavigationProperty)
			{
				SetRowValue(29, column.l, row);
			}
			// Etag is filterable whenever base.M is set. Other columns write "false" only when y
			// is off, so slot 30 is otherwise left empty.
			bool etagFilter = base.M && Lc.Mx(column.q, "etag");
			if (etagFilter)
			{
				SetRowValue(30, "true", row);
			}
			else
			{
				bool supportsFilter = column.y;
				if (!supportsFilter)
				{
					SetRowValue(30, "false", row);
				}
			}
			bool supportsOrderBy = column.n;
			if (!supportsOrderBy)
			{
				SetRowValue(31, "false", row);
			}
			bool supportsSelect = column.L;
			if (!supportsSelect)
			{
				SetRowValue(32, "false", row);
			}
			bool requiredInSelect = column.dia;
			if (requiredInSelect)
			{
				SetRowValue(33, "true", row);
			}
			// F.FZ() is called only after all slots of the row are set.
			this.F.FZ();
		}

		/// <summary>
		/// Registers each lowercased result column name with its row slot. The indexes here must
		/// match the SetRowValue indexes in Es, or values land under the wrong names.
		/// </summary>
		protected internal void G()
		{
			this.b.p("BaseSchemaName".ToLower(), 1);
			this.b.p("BaseCatalogName".ToLower(), 0);
			this.b.p("TableName".ToLower(), 2);
			this.b.p("ColumnName".ToLower(), 3);
			this.b.p("IsKey".ToLower(), 4);
			this.b.p("IsNullable".ToLower(), 5);
			this.b.p("DataTypeName".ToLower(), 6);
			this.b.p("IsReadOnly".ToLower(), 7);
			this.b.p("ColumnSize".ToLower(), 8);
			this.b.p("NumericScale".ToLower(), 9);
			this.b.p("NumericPrecision".ToLower(), 10);
			this.b.p("Description".ToLower(), 11);
			this.b.p("References".ToLower(), 12);
			this.b.p("required".ToLower(), 13);
			this.b.p("other:entityname".ToLower(), 14);
			this.b.p("other:schemanamespace".ToLower(), 15);
			this.b.p("other:internalcolumnname".ToLower(), 16);
			this.b.p("other:internaldatatype".ToLower(), 17);
			this.b.p("other:internalkey".ToLower(), 18);
			this.b.p("other:isnavigation".ToLower(), 19);
			this.b.p("other:navigationentityset".ToLower(), 20);
			this.b.p("other:navgationreftable".ToLower(), 21);
			this.b.p("other:childtable".ToLower(), 22);
			this.b.p("other:naviscollection".ToLower(), 23);
			this.b.p("other:isenumeration".ToLower(), 24);
			this.b.p("other:iscollection".ToLower(), 25);
			this.b.p("ispseudocolumn".ToLower(), 26);
			this.b.p("other:reflectvalue".ToLower(), 27);
			this.b.p("other:parententityset".ToLower(), 28);
			this.b.p("other:navproperty".ToLower(), 29);
			this.b.p("other:supportsfilter".ToLower(), 30);
			this.b.p("other:supportsorderby".ToLower(), 31);
			this.b.p("other:supportsselect".ToLower(), 32);
			this.b.p("other:requiredinselect".ToLower(), 33);
		}

		/// <summary>
		/// Null or empty values are skipped. Past the end, the row is padded with nulls up to the
		/// index: a row of 3 and index 5 adds nulls at 3 and 4, then the value at 5. Inside the
		/// row, l overwrites the slot.
		/// </summary>
		private static void SetRowValue(int index, string value, UJF row)
		{
			bool noValue = Lc.hh(value);
			if (!noValue)
			{
				bool beyondEnd = index >= row.O();
				if (beyondEnd)
				{
					while (row.O() < index)
					{
						row.Add(null);
					}
					row.Add(value);
				}
				else
				{
					row.l(value, index);
				}
			}
		}

		/// <summary>
		/// Returns null instead of the text while omitDescriptions is set.
		/// </summary>
		private string Describe(string description)
		{
			return this.omitDescriptions ? null : description;
		}

		/// <summary>
		/// Prefix for linked column names: navigation "Orders" gives "LinkedOrders".
		/// </summary>
		protected internal string c = "Linked";

		/// <summary>
		/// Table name requested from context or day.
		/// </summary>
		protected internal string W = "";

		/// <summary>
		/// Entity set name, which falls back to W when it has no value.
		/// </summary>
		protected internal string Y = "";

		/// <summary>
		/// Entity set filter. When set, only that set, or with dej only that type, is emitted.
		/// </summary>
		protected internal string g = "";

		/// <summary>
		/// Entity type filter, used only together with g.
		/// </summary>
		protected internal string dej = "";

		protected internal geN<UKX> dek = new geN<UKX>();

		/// <summary>
		/// Lowercased column names already used in the current table. Eg and the pseudocolumn
		/// checks read it, and it is cleared after each entity set or view.
		/// </summary>
		protected internal geN<string> t = new geN<string>();

		/// <summary>
		/// Last href segment to table name, filled by LoadEntitySetNames.
		/// </summary>
		protected internal UTF<string, string> del = new UTF<string, string>();

		/// <summary>
		/// Real table name to table name, applied to every row in Es.
		/// </summary>
		protected internal UTF<string, string> N = new UTF<string, string>();

		/// <summary>
		/// Result column name to row slot, filled by G.
		/// </summary>
		protected internal UJY b = new UJY();

		private Uhg nameBuilder = new Uhg();

		/// <summary>
		/// Second builder, so FindEntityType can hold two candidate names at once.
		/// </summary>
		private Uhg altNameBuilder = new Uhg();

		/// <summary>
		/// Navigation properties as views.
		/// </summary>
		protected internal bool deo = true;

		/// <summary>
		/// SupportsExpand. It also gates the JSON format check and the non-key parent columns.
		/// </summary>
		protected internal bool der = true;

		/// <summary>
		/// Linked column per navigation property.
		/// </summary>
		protected internal bool det = true;

		/// <summary>
		/// Derived-type mode, true only while K runs. x, f and the per-type O read it.
		/// </summary>
		protected internal bool deu = false;

		/// <summary>
		/// IncludeDerivedColumns.
		/// </summary>
		protected internal bool dew = false;

		/// <summary>
		/// IncludeNavigationparentColumns.
		/// </summary>
		protected internal bool dex = true;

		/// <summary>
		/// Foreign-key columns from single-valued navigations.
		/// </summary>
		protected internal bool dey = true;

		/// <summary>
		/// The ColumnSize option, which overrides any declared size.
		/// </summary>
		private string columnSize = "";

		/// <summary>
		/// The DefaultColumnSize option, used when no other size applies.
		/// </summary>
		private string defaultColumnSize = "";

		private bool omitDescriptions = true;

		/// <summary>
		/// Entity set of the previous row, so Es writes the entity name and namespace only when the
		/// set changes.
		/// </summary>
		private string lastEntityName = "";

		/// <summary>
		/// Gives the default precision for decimals that have a scale but no precision.
		/// </summary>
		private bL sizeHelper = new bL(null);

		private bool useSimpleNames = false;
	}
}
