/*
 * Produces column-metadata rows for OData entity sets, entity types and navigation views. W reads
 * settings into flags, parses the model through a Cxi handler, chooses one of three
 * column-building paths, and can then add navigation views. Columns are built as CjW objects by t,
 * M, O and the synthetic-column helpers, gathered per type through d and InsertColumn, and written
 * by o as rows whose slot meanings q registers in fgd. The calls share state: buffer is a reused
 * scratch builder, C holds the lowercase names used in the current table and is cleared after each
 * one, fgj marks the derived-type pass, and lastEntityName suppresses repeated entity-name slots.
 */
using System;

namespace cao220y
{
	internal class CuG : CuD, tGa
	{
		public string bz()
		{
			var name = "";
			return name;
		}

		public void bG(sns query)
		{
			k(query);
			W(query);
		}

		/// <summary>
		/// Order matters here because later steps read fields set by earlier ones: flags from
		/// settings, then the fgd slot map, then the fgc and p name maps used by ResolveTableName
		/// and o, and only then the model-based column passes.
		/// </summary>
		public void W(sns query)
		{
			supportNativeDataType = base.d.jw("SupportNativeDataType", false);
			useSimpleNames = base.d.jw("UseSimpleNames", false);
			// ffz combines the query's and base.q's tablename through tEv.AD; later tests of ffz
			// with tEv.Un decide whether table-specific work, such as the navigation-table lookup
			// and LoadTableHrefs, runs.
			ffz = tEv.AD(query.UV("tablename"), base.q.UK("tablename"));
			bool storedProceduresAsViews;
			DWQ tableInfo;
			string format;
			DWQ[] tables;
			Cxi handler;
			bool isNavigation;
			string href, parentName;
			Cjy model;

			// D is overwritten with ffz only when tEv.Un holds for it; the later comparison of ffz
			// with D decides whether an entityset value is put on base.q.
			if (tEv.Un(D))
			{
				D = ffz;
			}

			// The column list is cleared and the slot map rebuilt before fgd is handed to fej, so
			// each call starts from a fresh layout.
			a.Clear();
			q();
			fej.ml().UU(true);
			fej.ml().Um(fgd);
			U = base.d.jw("IncludeNavigationparentColumns", U);
			n = base.d.jw("IncludeDerivedColumns", n);

			// IncludeLinkedColumns is consulted only while fgi is still true, so this setting can
			// turn linked columns off but never back on.
			if (fgi)
			{
				fgi = base.d.jw("IncludeLinkedColumns", fgi);
			}

			storedProceduresAsViews = base.d.jw("StoredProceduresAsViews", false);

			tableInfo = null;
			fgg = base.d.jw("NavigationPropertiesAsViews", fgg);
			fgh = base.d.jw("SupportsExpand", fgh);

			// A second key, NavigationProperitesAsViews, is read only when
			// NavigationPropertiesAsViews leaves fgg false, so either key can enable navigation
			// views.
			if (!fgg)
			{
				fgg = base.d.jw("NavigationProperitesAsViews", false);
			}

			// The table lookup needs both a requested table and navigation views; otherwise
			// tableInfo stays null, which later forces isNavigation to false.
			if (!tEv.Un(ffz) && fgg)
			{
				// With a schema name from CuD.W the table is resolved through tvk.k; otherwise
				// CuD.y is used with an empty argument.
				if (!tEv.Un(CuD.W(base.d, base.q)))
				{
					tableInfo = tvk.k(base.d, base.d.ew(), CuD.W(base.d, base.q), tEv.AD(query.UV("tablename"), base.q.UK("tablename")), true, false);
				}
				else
				{
					tableInfo = CuD.y(base.d, query, base.q, "", tEv.AD(query.UV("tablename"), base.q.UK("tablename")), true);
				}

				// fgk is set to true when B reports JSON for this table, but a non-JSON answer
				// leaves fgk at its previous value.
				if (fgh)
				{
					format = B(tableInfo, base.d);

					if (tEv.Ay(format, "JSON"))
					{
						fgk = true;
					}
				}
			}
			else
			{
				// In this branch fgk starts from IncludeNavigationKeys and stays true only if the
				// first table in the schema reports JSON; an empty table list or any exception
				// turns it off.
				fgk = base.d.jw("IncludeNavigationKeys", fgk);

				if (fgh && fgk)
				{
					try
					{
						tables = base.d.Vj(base.d.ew(), CuD.W(base.d, base.q), null);

						if (tables.Length > 0)
						{
							fgk = tEv.Ay(B(tables[0], base.d), "JSON");
						}
						else
						{
							fgk = false;
						}
					}
					catch (Exception)
					{
						fgk = false;
					}
				}
			}

			handler = new Cxi();
			isNavigation = false;

			// A table whose other:TableKind is navigation_set or navigation_single makes this a
			// navigation request, which later blocks the single-type and single-set column paths.
			if (tableInfo != null && (tEv.Ay(tableInfo.cl("other:TableKind"), "navigation_set") || tEv.Ay(tableInfo.cl("other:TableKind"), "navigation_single")))
			{
				isNavigation = true;
				href = tableInfo.cl("other:TableHref");
				parentName = Clm.R(href, 0, href.LastIndexOf('/'));
				parentName = Clm.F(parentName, parentName.LastIndexOf('/') + 1);
				query.sI(handler, base.q);
			}
			else
			{
				// For ordinary tables an entityset value is put on base.q only when D differs from
				// ffz, and this happens before the query is handed to the handler.
				if (ffz != null && !ffz.Equals(D))
				{
					base.q.eG("entityset", D);
				}

				query.sI(handler, base.q);
			}

			// Both settings feed GetColumnSize for every column built afterward, so they must be
			// read before any column path runs.
			columnSize = base.d.sn("ColumnSize");
			defaultColumnSize = base.d.sn("DefaultColumnSize");

			// fgc, the href-to-table map used by ResolveTableName, is filled only when a specific
			// table was requested.
			if (!tEv.Un(ffz))
			{
				LoadTableHrefs();
			}

			try
			{
				// Fills p, which maps each other:TableRealName to the table's own name when the
				// two differ; o uses it to rename column.q. Exceptions are swallowed, so p may be
				// partly filled.
				tables = base.d.Vj(fej.UV("catalogname"), tEv.AD(fej.UV("schemaname"), CuD.W(base.d, base.q)), null);

				foreach (var table in tables)
				{
					if (!tEv.Un(table.cl("other:TableRealName")) && !tEv.Ay(table.cl("other:TableRealName"), table.Y()))
					{
						p.W(table.cl("other:TableRealName"), table.Y());
					}
				}
			}
			catch (Exception)
			{
			}

			// Stored-procedure columns are emitted before any model columns, so their rows come
			// first.
			if (storedProceduresAsViews)
			{
				AddStoredProcedureColumns();
			}

			// B, AddEntityTypeColumns and AddEntitySetColumns each return early when this model is
			// null.
			model = handler.g();

			// Path choice: with neither fgb nor fga set, every entity set goes through B; with
			// both set, one entity type is used; with only fga set, one entity set is used. The
			// last two are skipped for navigation tables, and fgb set alone selects no path.
			if (tEv.Un(fgb) && tEv.Un(fga))
			{
				B(model, query);
			}
			else if (!isNavigation && !tEv.Un(fgb) && !tEv.Un(fga))
			{
				AddEntityTypeColumns(model, query, fgb, fga, null);
			}
			else if (!isNavigation && !tEv.Un(fga))
			{
				AddEntitySetColumns(model, query, fga);
			}

			// Navigation views come after the main columns and run whichever path was chosen
			// above.
			if (fgg)
			{
				v(model, query);
			}

			// The OData version is recorded from model.fib only when no value is stored yet.
			if (tEv.Un(base.d.sn("_DetectedODataVersion")))
			{
				base.d.Vz("_DetectedODataVersion", string.Concat(model.fib));
			}
		}

		/// <summary>
		/// Emits one column per parameter of each procedure that returns a collection and has no
		/// complex-type input. Failures are passed to base.d.ed() when it exists instead of being
		/// rethrown, unlike LoadTableHrefs.
		/// </summary>
		private void AddStoredProcedureColumns()
		{
			DWv[] procedures;
			try
			{
				procedures = base.d.VX(base.d.ew(), CuD.W(base.d, base.q), null);

				foreach (var procedure in procedures)
				{
					if (tEv.Au(procedure.cl("other:returnscollection"), false) && !tEv.Au(procedure.cl("other:containsComplexTypeInput"), false))
					{
						foreach (var parameter in tvk.Y(base.d, procedure.W()))
						{
							CjW column = new CjW();
							column.fih = parameter.k();
							column.q = procedure.W();
							column.I = parameter.SW();
							column.v = parameter.L();

							if (!tEv.Un(parameter.cl("other:odataparamtype")))
							{
								column.n = parameter.cl("other:odataparamtype");
							}

							// Only parameters whose L() is 16 get a size in R; 16 is also the type
							// code given to the Id, Etag, linked and pseudo-columns.
							if (parameter.L() == 16)
							{
								column.R = string.Concat(parameter.u());
							}

							column.x = parameter.i();
							column.m = parameter.Sf();
							column.fip = new sxa<string, string>();
							string[] attributeNames;
							attributeNames = parameter.yt();

							foreach (var attributeName in attributeNames)
							{
								column.fip.W(attributeName, parameter.cl(attributeName));
							}

							// Parameters with B() equal to 1 get K and fin set; o writes fin as
							// other:reflectvalue and leaves supportsfilter unset because K is
							// true.
							if (parameter.B() == 1)
							{
								column.K = true;
								column.fin = true;
							}

							o(column);
						}
					}
				}
			}
			catch (Exception ex)
			{
				if (base.d.ed() != null)
				{
					base.d.ed().Vt(3, "", tEv.tM(ex));
				}
			}
		}

		/// <summary>
		/// Fills fgc, keyed by the last path segment of each table's other:TableHref and mapping to
		/// the table name. For example, a/b/Orders/ first loses its trailing slash, and Orders
		/// becomes the key. Unlike the real-name scan in W, a failure here is rethrown wrapped in
		/// tEt and aborts W.
		/// </summary>
		private void LoadTableHrefs()
		{
			try
			{
				DWQ[] tables = base.d.Vj(base.d.ew(), CuD.W(base.d, base.q), null);

				foreach (var table in tables)
				{
					var href = table.cl("other:TableHref");

					if (!tEv.Un(href))
					{
						// Without this trim, the last '/' would be the final character and the
						// segment after it would be empty.
						if (href.LastIndexOf('/') == href.Length - 1)
						{
							href = Clm.R(href, 0, href.Length - 1);
						}

						if (href.LastIndexOf('/') > -1 && href.LastIndexOf('/') != href.Length - 1)
						{
							href = Clm.F(href, href.LastIndexOf('/') + 1);
						}

						fgc.W(href, table.Y());
					}
				}
			}
			catch (Exception ex)
			{
				throw new tEt(ex);
			}
		}

		/// <summary>
		/// For each entity set that has a type (C), emits the optional Id, Etag and ParentReference
		/// columns, then the inherited and own columns through Q, then derived types through u.
		/// Clearing C afterward restarts name de-duplication for the next set.
		/// </summary>
		protected internal virtual void B(Cjy model, sns query)
		{
			if (model == null)
			{
				return;
			}

			foreach (CRf schema in model.d)
			{
				foreach (CjO entitySet in schema.i)
				{
					if (entitySet.C != null)
					{
						if (fem)
						{
							AddIdColumn(entitySet.C.W, entitySet.W, entitySet.C.c);
						}

						if (base.n)
						{
							AddEtagColumn(entitySet.C.W, entitySet.W, entitySet.C.c);
						}

						if (fen)
						{
							W(entitySet.C.W, entitySet.W, entitySet.C.c);
						}

						Q(model, query, entitySet.W, entitySet.C, schema, entitySet, entitySet.C.W);
						// fgj is true only while u runs, so t marks derived-type columns read-only
						// and without filter, order-by or select support, and i adds no
						// pseudo-columns for them.
						fgj = true;
						u(model, query, entitySet.W, entitySet.C, schema, entitySet, entitySet.C.W);
						fgj = false;
						C.Clear();
					}
				}
			}
		}

		/// <summary>
		/// Looks for typeName under its bare or schema-qualified name in each schema's B map,
		/// builds columns for the first match as B does for a set but without a ParentReference
		/// column, and stops there. Passing entitySet as null makes M fall back to FindEntitySet
		/// for link targets.
		/// </summary>
		private void AddEntityTypeColumns(Cjy model, sns query, string typeName, string setName, CjO entitySet)
		{
			if (model == null)
			{
				return;
			}

			foreach (CRf schema in model.d)
			{
				string qualifiedName;
				CjR entityType;
				buffer.Y(0);
				buffer.mp(schema.fjf).mp(".").mp(typeName);
				entityType = null;
				qualifiedName = buffer.ToString();

				if (schema.B.ContainsKey(typeName))
				{
					entityType = schema.B.v(typeName);
				}
				else if (schema.B.ContainsKey(qualifiedName))
				{
					entityType = schema.B.v(qualifiedName);
				}

				if (entityType != null)
				{
					if (fem)
					{
						AddIdColumn(typeName, setName, entityType.c);
					}

					if (base.n)
					{
						AddEtagColumn(typeName, setName, entityType.c);
					}

					Q(model, query, setName, entityType, schema, entitySet, entityType.W);
					fgj = true;
					u(model, query, setName, entityType, schema, entitySet, entityType.W);
					fgj = false;
					C.Clear();
					break;
				}
			}
		}

		/// <summary>
		/// Builds columns for the first entity set whose name matches setName through tEv.Ay.
		/// match.V, not the type's own name, serves as the type name for the Id and Etag columns
		/// and for entity names.
		/// </summary>
		private void AddEntitySetColumns(Cjy model, sns query, string setName)
		{
			if (model == null)
			{
				return;
			}

			foreach (CRf schema in model.d)
			{
				CjO match = null;

				foreach (CjO entitySet in schema.i)
				{
					if (tEv.Ay(entitySet.W, setName))
					{
						match = entitySet;
						break;
					}
				}

				if (match != null)
				{
					if (fem)
					{
						AddIdColumn(match.V, setName, match.C.c);
					}

					if (base.n)
					{
						AddEtagColumn(match.V, setName, match.C.c);
					}

					Q(model, query, setName, match.C, schema, match, match.V);
					fgj = true;
					u(model, query, setName, match.C, schema, match, match.V);
					fgj = false;
					C.Clear();
					break;
				}
			}
		}

		/// <summary>
		/// Recursing into the base type (f) first makes inherited properties come before the type's
		/// own; the identity check stops a type that names itself as its base.
		/// </summary>
		protected internal virtual void Q(Cjy model, sns query, string setName, CjR entityType, CRf schema, CjO entitySet, string typeName)
		{
			if (entityType.f != null && entityType != entityType.f)
			{
				Q(model, query, setName, entityType.f, schema, entitySet, typeName);
			}

			i(model, setName, entityType, schema, entitySet, typeName);
		}

		/// <summary>
		/// The n used here is this class's field, set from IncludeDerivedColumns, and not base.n,
		/// which gates Etag columns. Derived types are handled depth first, and all of them keep
		/// the root's typeName.
		/// </summary>
		protected internal virtual void u(Cjy model, sns query, string setName, CjR entityType, CRf schema, CjO entitySet, string typeName)
		{
			if (!n)
			{
				return;
			}

			if (entityType.O != null)
			{
				foreach (CjR derivedType in entityType.O)
				{
					i(model, setName, derivedType, schema, entitySet, typeName);
					u(model, query, setName, derivedType, schema, entitySet, typeName);
				}
			}
		}

		/// <summary>
		/// Builds a fresh list for one type: properties through d, then navigation key columns
		/// through H when fgk is set, then linked columns through M when fgi is set. The list is
		/// emitted in order through o, so InsertColumn's key-first ordering applies within one type
		/// only.
		/// </summary>
		protected internal virtual void i(Cjy model, string setName, CjR entityType, CRf schema, CjO entitySet, string typeName)
		{
			Dji<CjW> columns = new Dji<CjW>();

			foreach (CRR property in entityType.m)
			{
				// Each top-level property gets its own empty visited map, so the complex-type
				// recursion guard in d applies per property.
				d(columns, model, setName, entityType, property, "", "", true, ResolveTableName(this.nu(setName)), new sxa<string, bool>(), typeName);
			}

			if (fgk)
			{
				H(columns, model, setName, entityType, schema, typeName);
			}

			if (fgi)
			{
				foreach (Cjn navigation in entityType.A)
				{
					M(columns, model, navigation, setName, entityType, entitySet);
				}
			}

			using (Cll<CjW> enumerator = columns.v())
			{
				while (enumerator.MoveNext())
				{
					o(enumerator.Current);
				}
			}

			if (!fgj)
			{
				// Pseudo-columns get the type name without its namespace and use the set name as
				// the table.
				i(StripNamespace(typeName), schema.fjf, setName);
			}
		}

		/// <summary>
		/// For each navigation of each typed entity set, builds a view named after the resolved set
		/// name, an underscore and the navigation name. The view holds the target type's inherited
		/// and own columns, plus the parent's key columns through k when the set's Y is false. C is
		/// cleared after each view.
		/// </summary>
		protected internal virtual void v(Cjy model, sns query)
		{
			foreach (CRf schema in model.d)
			{
				foreach (CjO entitySet in schema.i)
				{
					if (entitySet.C == null)
					{
						continue;
					}
					foreach (Cjn navigation in entitySet.C.A)
					{
						buffer.Y(0);
						buffer.mp(ResolveTableName(entitySet.W)).mp("_").mp(navigation.Y);
						string viewName;
						Dji<CjW> columns;
						viewName = BuildString(buffer);
						viewName = this.nu(useSimpleNames ? tEv.UF(viewName) : viewName);
						columns = new Dji<CjW>();
						CjR targetType;
						// The target type is searched in navigation.i's namespace when that is
						// set, otherwise in the namespace of the set's type; a target that cannot
						// be resolved produces no view.
						targetType = FindEntityType(model, navigation, !tEv.Un(navigation.i) ? navigation.i : entitySet.C.c);

						if (targetType == null)
						{
							continue;
						}

						// b ignores its property argument and adds only inherited columns, so the
						// loop below supplies the target's own properties.
						b(columns, model, entitySet.W, targetType, null, "", "", true, viewName, new sxa<string, bool>(), targetType.W);

						foreach (CRR property in targetType.m)
						{
							d(columns, model, entitySet.W, targetType, property, "", "", true, viewName, new sxa<string, bool>(), targetType.W);
						}

						if (!entitySet.Y)
						{
							k(model, entitySet.W, targetType, viewName, columns, entitySet.C);
						}

						using (Cll<CjW> enumerator = columns.v())
						{
							while (enumerator.MoveNext())
							{
								o(enumerator.Current);
							}
						}

						C.Clear();
					}
				}
			}
		}

		/// <summary>
		/// Adds the parent type's columns to a navigation view, base types first. Key properties
		/// become key columns named set_column, with a [set].[column] reference and fii set to the
		/// parent set. Non-key properties are added only when both fgh and U are on, and they get
		/// no reference.
		/// </summary>
		protected internal virtual void k(Cjy model, string setName, CjR targetType, string viewName, Dji<CjW> columns, CjR parentType)
		{
			if (parentType.f != null && parentType != parentType.f)
			{
				k(model, setName, targetType, viewName, columns, parentType.f);
			}

			foreach (CRR property in parentType.m)
			{
				CjW column = t(model, setName, targetType, property, "", "", viewName, targetType.W);

				if (column.fij)
				{
					column.s = true;
					column.fii = setName;
					buffer.Y(0);
					buffer.mp(setName).mp("_").mp(column.j);
					column.fih = h(BuildString(buffer));
					buffer.Y(0);
					buffer.mp("[").mp(setName).mp("].[").mp(column.j).mp("]");
					column.k = BuildString(buffer);
					CopyAttributes(column, property.g);
					InsertColumn(column, columns);
				}
				else
				{
					if (fgh && U)
					{
						column.s = false;
						column.fii = setName;
						buffer.Y(0);
						buffer.mp(setName).mp("_").mp(column.j);
						column.fih = h(BuildString(buffer));
						CopyAttributes(column, property.g);
						InsertColumn(column, columns);
					}
				}
			}
		}

		/// <summary>
		/// fip is created only when attributes has at least one key, so an empty attribute map
		/// leaves fip null.
		/// </summary>
		private void CopyAttributes(CjW column, sxa<string, string> attributes)
		{
			var keys = attributes.Y();

			while (keys.aU())
			{
				if (column.fip == null)
				{
					column.fip = new sxa<string, string>();
				}

				var key = (string)keys.at();
				column.fip.W(key, attributes.v(key));
			}
		}

		/// <summary>
		/// Only navigations whose v is false get key columns; v is what M and t write as
		/// other:naviscollection. The target type is looked up by its namespace-qualified name
		/// first, then by its bare name.
		/// </summary>
		protected internal void H(Dji<CjW> columns, Cjy model, string setName, CjR entityType, CRf schema, string typeName)
		{
			Clx keyBuilder = new Clx();

			foreach (Cjn navigation in entityType.A)
			{
				CjR targetType = null;

				if (!navigation.v)
				{
					if (targetType == null)
					{
						if (!tEv.Un(navigation.i))
						{
							targetType = CuD.k(model.d, navigation.i + "." + navigation.N);
						}

						if (targetType == null)
						{
							targetType = CuD.k(model.d, navigation.N);
						}
					}

					if (targetType != null)
					{
						CjO targetSet = FindEntitySet(model, navigation, entityType.c);
						O(columns, targetType, navigation, targetSet, keyBuilder, setName);
					}
				}
			}
		}

		/// <summary>
		/// Base types are handled first; each key property (O) then becomes a read-only, nullable
		/// navigation column named navigation_property. The name is built directly rather than
		/// through h, so it is not recorded in C. K, o and fio are true, so o leaves the filter,
		/// order-by and select slots unset. When targetSet is null, k, t and D stay unset.
		/// </summary>
		protected internal void O(Dji<CjW> columns, CjR targetType, Cjn navigation, CjO targetSet, Clx keyBuilder, string setName)
		{
			int index;
			if (targetType.f != null && targetType != targetType.f)
			{
				O(columns, targetType.f, navigation, targetSet, keyBuilder, setName);
			}

			for (index = 0; targetType != null && index < targetType.m.u(); index++)
			{
				CRR property = targetType.m.S(index);

				if (property.O)
				{
					CjW column = new CjW();
					column.j = property.b;
					column.fih = navigation.Y + "_" + property.b;
					column.q = ResolveTableName(this.nu(setName));
					column.s = false;
					column.fij = false;
					column.x = true;
					column.Y = setName;
					column.J = false;
					column.p = true;
					column.n = property.A;
					column.v = CxD.S(property.A, base.a);

					if (targetSet != null)
					{
						keyBuilder.Y(0);
						keyBuilder.mp("[").mp(targetSet.W).mp("].[").mp(property.b).mp("]");
						column.k = BuildString(keyBuilder);
					}

					column.I = null;
					column.R = GetColumnSize(column.n, columnSize, defaultColumnSize, property.c);
					column.m = false;
					column.y = property.fjl;
					column.H = property.C;
					column.c = StripNamespace(targetType.W);
					column.h = targetType.c;
					column.C = property.H;
					column.u = navigation.Y;
					column.l = true;

					if (targetSet != null)
					{
						column.t = targetSet.W;
					}

					column.D = column.t;
					column.f = "false";
					column.fio = true;
					column.o = true;
					column.K = true;
					columns.Add(column);
				}
			}
		}

		/// <summary>
		/// Recursing before the loop means the root-most base type's properties come first; the
		/// property and prefix arguments are not used.
		/// </summary>
		protected internal void b(Dji<CjW> columns, Cjy model, string setName, CjR entityType, CRR property, string namePrefix, string typePrefix, bool expand, string tableName, sxa<string, bool> visited, string typeName)
		{
			if (entityType.f != null && entityType != entityType.f)
			{
				b(columns, model, setName, entityType.f, null, "", "", expand, tableName, visited, typeName);

				foreach (CRR baseProperty in entityType.f.m)
				{
					d(columns, model, setName, entityType.f, baseProperty, "", "", expand, tableName, visited, typeName);
				}
			}
		}

		/// <summary>
		/// Flattens one property. A complex property (L set, not a placeholder, not Cja) is
		/// expanded recursively, with the name prefix growing by the property name and a dot and
		/// the type prefix by property.A and '|'. Anything else becomes one column through t.
		/// Example: Address with child Street gives j Address.Street, a type path of Address's A
		/// followed by '|' and Street's type, and an fih built from Address_ and Street. When
		/// expand is false, a complex property yields no column at all.
		/// </summary>
		public virtual void d(Dji<CjW> columns, Cjy model, string setName, CjR entityType, CRR property, string namePrefix, string typePrefix, bool expand, string tableName, sxa<string, bool> visited, string typeName)
		{
			string complexKey;
			string childPrefix, childTypePrefix;
			CRR placeholder;
			CjW column;

			if (property.L != null && !property.fjk && !(property.L is Cja))
			{
				buffer.Y(0);
				buffer.mp(property.L.O).mp(".").mp(property.L.x);
				complexKey = BuildString(buffer);

				// visited marks a complex type while its expansion runs, so a type that contains
				// itself is not re-entered; resetting it to false afterward lets sibling
				// properties of the same type expand.
				if (expand && !(visited.ContainsKey(complexKey) && visited.v(complexKey)))
				{
					visited.W(complexKey, true);

					if (property.L.f.u() > 0)
					{
						foreach (CRR child in property.L.f)
						{
							buffer.Y(0);
							buffer.mp(namePrefix).mp(property.b).mp(".");
							childPrefix = BuildString(buffer);
							buffer.Y(0);
							buffer.mp(typePrefix).mp(property.A).mp("|");
							childTypePrefix = BuildString(buffer);
							d(columns, model, setName, entityType, child, childPrefix, childTypePrefix, expand, tableName, visited, typeName);
						}
					}
					else if (property.L.G)
					{
						buffer.Y(0);
						buffer.mp(namePrefix).mp(property.b);
						childPrefix = BuildString(buffer);
						buffer.Y(0);
						buffer.mp(typePrefix).mp(property.A).mp("|");
						childTypePrefix = BuildString(buffer);
						placeholder = new CRR();
						placeholder.fjk = true;
						d(columns, model, setName, entityType, placeholder, childPrefix, childTypePrefix, expand, tableName, visited, typeName);
					}

					visited.W(complexKey, false);
				}
			}
			else
			{
				column = t(model, setName, entityType, property, namePrefix, typePrefix, tableName, typeName);
				CopyAttributes(column, property.g);
				InsertColumn(column, columns);
			}
		}

		/// <summary>
		/// Keeps key columns (s) ahead of other columns. A new key column goes to the first non-key
		/// position, or ahead of the first existing key without fii when the new one has fii.
		/// Non-key columns, and any column added to an empty list, are appended.
		/// </summary>
		private void InsertColumn(CjW column, Dji<CjW> columns)
		{
			int count, index;
			CjW existing;

			if (column.s && columns.KO() > 0)
			{
				count = columns.KO();

				for (index = 0; index < columns.KO(); index++)
				{
					existing = columns.Hl(index);

					if (existing.s)
					{
						if (!tEv.Un(column.fii) && tEv.Un(existing.fii))
						{
							columns.S(index, column);
							break;
						}
					}
					else
					{
						columns.S(index, column);
						break;
					}
				}

				// The count taken before the loop is compared after it; if the count is unchanged,
				// the loop did not add the column, so it is appended.
				if (count == columns.KO())
				{
					columns.Add(column);
				}
			}
			else
			{
				columns.Add(column);
			}
		}

		private string BuildString(Clx source)
		{
			string result = few.o(source);
			return result;
		}

		/// <summary>
		/// Builds one column from a property. j is the dotted path, fih is a name made unique by h,
		/// and n is the type path. Key properties always get fij, but s only when fem is off,
		/// because otherwise the synthetic Id column is the key.
		/// </summary>
		protected internal virtual CjW t(Cjy model, string setName, CjR entityType, CRR property, string namePrefix, string typePrefix, string tableName, string typeName)
		{
			CjW column = new CjW();
			buffer.Y(0);
			buffer.mp(namePrefix).mp(property.b);
			column.j = BuildString(buffer);
			buffer.Y(0);
			buffer.mp(this.nu(namePrefix.IndexOf('.') > -1 ? namePrefix.Replace(".", "_") : namePrefix)).mp(property.b);
			column.fih = h(BuildString(buffer));
			column.q = tableName;
			column.s = !fem && property.O;
			column.fij = property.O;
			column.x = property.Q;
			column.Y = setName;
			column.J = property.fjk;
			string referenceKey;

			if (property.L != null && (property.L is Cja))
			{
				buffer.Y(0);
				// For a Cja type whose name lacks Edm., such as NS.Color, n becomes the type
				// prefix plus NS.Color.Edm.String; fik is set below and written as
				// other:isenumeration.
				buffer.mp(typePrefix).mp(property.A).mp(property.A.IndexOf("Edm.") == -1 ? ".Edm.String" : "");
				column.n = BuildString(buffer);
			}
			else
			{
				buffer.Y(0);
				buffer.mp(typePrefix).mp(property.A);
				column.n = BuildString(buffer);
			}

			column.v = CxD.S(property.A, base.a);
			column.l = false;
			column.I = null;
			column.R = GetColumnSize(column.n, columnSize, defaultColumnSize, property.c);
			column.m = property.D;
			column.y = property.fjl;
			column.H = property.C;
			column.c = !tEv.Un(typeName) ? StripNamespace(typeName) : StripNamespace(entityType.W);
			column.h = entityType.c;
			column.C = property.H;

			if (property.L != null && (property.L is Cja))
			{
				column.fik = true;
			}

			// Reference lookups run only for top-level properties (empty prefix). The first loop
			// uses the key j.fih and resolves the target set through the constraint's target type.
			// The second uses j alone and resolves through FindEntitySet. When several references
			// match, u, t and f gain a comma and the new value each time, while k keeps only the
			// last match.
			if (tEv.Un(namePrefix))
			{
				buffer.Y(0);
				buffer.mp(column.j).mp(".").mp(column.fih);
				referenceKey = BuildString(buffer);
				Cjn navigation = null;
				var references = entityType.S.v(referenceKey);

				for (int index = 0; references != null && index < references.u(); index++)
				{
					var reference = references.S(index);
					navigation = reference.fjd;

					if (!tEv.Un(reference.m) && !reference.y.Equals(column.Y))
					{
						var constraint = reference.s;
						string targetSetName = null, targetTypeName;
						targetTypeName = null;

						foreach (Cjx entry in constraint.b)
						{
							if (entry.W.Equals(reference.y))
							{
								targetTypeName = entry.K;
								break;
							}
						}

						int schemaIndex;

						// Stops at the first schema whose g map holds the target type; when no
						// constraint entry matches, targetTypeName stays null and the search is
						// skipped.
						for (schemaIndex = 0; schemaIndex < model.d.u() && targetSetName == null && targetTypeName != null; schemaIndex++)
						{
							CRf schema = model.d.S(schemaIndex);

							if (schema.g.ContainsKey(targetTypeName))
							{
								targetSetName = model.d.S(schemaIndex).g.v(targetTypeName).W;
								break;
							}
						}

						if (targetSetName != null)
						{
							buffer.Y(0);
							buffer.mp("[").mp(targetSetName).mp("].[").mp(reference.W).mp("]");
							column.k = BuildString(buffer);

							if (column.u.Length > 0)
							{
								buffer.Y(0);
								buffer.mp(column.u).mp(",").mp(navigation.Y);
								column.u = BuildString(buffer);
								buffer.Y(0);
								buffer.mp(column.t).mp(",").mp(targetSetName);
								column.t = BuildString(buffer);
								buffer.Y(0);
								buffer.mp(column.f).mp(",").mp(targetSetName);
								column.f = BuildString(buffer);
							}
							else
							{
								column.u = navigation.Y;
								column.t = targetSetName;
								column.f = targetSetName;
							}
						}
					}
				}

				references = entityType.S.v(column.j);

				for (int index = 0; references != null && index < references.u(); index++)
				{
					var reference = references.S(index);

					if (!tEv.Un(reference.v))
					{
						navigation = reference.fjd;
						CjO targetSet = FindEntitySet(model, navigation, entityType.c);

						if (targetSet != null)
						{
							buffer.Y(0);
							buffer.mp("[").mp(targetSet.W).mp("].[").mp(reference.a).mp("]");
							column.k = BuildString(buffer);

							if (column.u.Length > 0)
							{
								buffer.Y(0);
								buffer.mp(column.u).mp(",").mp(navigation.Y);
								column.u = BuildString(buffer);
								buffer.Y(0);
								buffer.mp(column.t).mp(",").mp(targetSet.W);
								column.t = BuildString(buffer);
								buffer.Y(0);
								buffer.mp(column.f).mp(",").mp((object)navigation.v);
								column.f = BuildString(buffer);
							}
							else
							{
								column.u = navigation.Y;
								column.t = targetSet.W;
								column.f = navigation.v ? "true" : "false";
							}
						}
					}
				}
			}

			// In the derived-type pass every column is forced read-only, filter, order-by and
			// select support are turned off, and fip is guaranteed to exist.
			if (fgj)
			{
				column.p = true;

				if (column.fip == null)
				{
					column.fip = new sxa<string, string>();
				}

				column.fio = false;
				column.o = false;
				column.K = false;
			}

			CjW result = column;
			return result;
		}

		/// <summary>
		/// Builds a linked column named X plus the navigation name, with type code 16 and a fixed
		/// size of 5000. The target set comes from navigation.L, else from the entity set's O map,
		/// else from FindEntitySet.
		/// </summary>
		public void M(Dji<CjW> columns, Cjy model, Cjn navigation, string setName, CjR entityType, CjO entitySet)
		{
			CjW column = new CjW();
			column.j = navigation.Y;
			column.q = ResolveTableName(this.nu(setName));
			buffer.Y(0);
			buffer.mp(X).mp(navigation.Y);
			column.fih = h(this.nu(buffer.ToString()));
			column.s = false;
			column.x = navigation.e;
			column.Y = setName;
			column.l = true;
			column.f = navigation.v ? "true" : "false";
			column.n = navigation.N;
			column.v = 16;
			column.I = null;
			column.R = "5000";
			column.t = navigation.L;
			bool resolved = false;
			CjO targetSet;

			if (tEv.Un(column.t) && entitySet != null && entitySet.O.ContainsKey(navigation.Y))
			{
				column.t = entitySet.O.v(navigation.Y);

				if (!tEv.Un(column.t))
				{
					resolved = true;
				}
			}

			column.c = StripNamespace(entityType.W);
			column.h = entityType.c;
			column.J = navigation.v;

			// A t taken from navigation.L is replaced here whenever FindEntitySet finds a set,
			// because resolved is still false in that case. If nothing is found, t keeps
			// navigation.L and D stays unset, so o writes NOTEXPOSED to childtable.
			if (tEv.Un(column.t) || !resolved)
			{
				targetSet = FindEntitySet(model, navigation, column.h);

				if (targetSet != null)
				{
					column.t = targetSet.W;
					resolved = true;
				}
			}

			if (!tEv.Un(column.t) && resolved)
			{
				column.D = column.t;
			}

			column.fio = false;
			column.o = false;
			column.K = false;

			if (fgj)
			{
				column.p = true;
			}

			columns.Add(column);
		}

		/// <summary>
		/// A qualified navigation.N is split at its last dot, and the left part replaces
		/// schemaNamespace; Sales.Order gives Sales and Order, while a name starting with a dot is
		/// not split. A schema matching by fjf or u is tried with the bare name, then the
		/// fjf-qualified name, then the u-qualified name; other schemas are tried only with
		/// namespace.typeName. Returns the first hit or null.
		/// </summary>
		private CjO FindEntitySet(Cjy model, Cjn navigation, string schemaNamespace)
		{
			CjO result = null;

			if (result == null && !tEv.Un(navigation.N))
			{
				string typeName = navigation.N;

				if (navigation.N.IndexOf('.') > 0)
				{
					schemaNamespace = Clm.R(typeName, 0, typeName.LastIndexOf('.'));
					typeName = Clm.F(typeName, typeName.LastIndexOf('.') + 1);
				}

				foreach (CRf schema in model.d)
				{
					string key = null;

					if (schema.fjf.Equals(schemaNamespace) || schema.u.Equals(schemaNamespace))
					{
						buffer.Y(0);
						buffer.mp(schema.fjf).mp(".").mp(typeName);

						if (schema.g.ContainsKey(typeName))
						{
							result = schema.g.v(typeName);
						}
						else if (schema.g.ContainsKey(key = BuildString(buffer)))
						{
							result = schema.g.v(key);
						}
						else
						{
							buffer.Y(0);
							buffer.mp(schema.u).mp(".").mp(typeName);

							if (schema.g.ContainsKey(key = BuildString(buffer)))
							{
								result = schema.g.v(key);
							}
						}
					}
					else
					{
						buffer.Y(0);
						buffer.mp(schemaNamespace).mp(".").mp(typeName);
						string qualifiedName = BuildString(buffer);

						if (schema.g.ContainsKey(qualifiedName))
						{
							result = schema.g.v(qualifiedName);
						}
					}

					if (result != null)
					{
						break;
					}
				}
			}

			CjO found = result;
			return found;
		}

		/// <summary>
		/// Splits N the same way as FindEntitySet but searches the B maps, and only in schemas
		/// matching by fjf or u. It tries the raw N, then schemaNamespace.N, then fjf.typeName,
		/// then u.typeName. secondBuffer holds one candidate key while buffer holds another.
		/// </summary>
		private CjR FindEntityType(Cjy model, Cjn navigation, string schemaNamespace)
		{
			CjR result = null;

			if (!tEv.Un(navigation.N))
			{
				string typeName = navigation.N;

				if (navigation.N.IndexOf('.') > 0)
				{
					schemaNamespace = Clm.R(typeName, 0, typeName.LastIndexOf('.'));
					typeName = Clm.F(typeName, typeName.LastIndexOf('.') + 1);
				}

				foreach (CRf schema in model.d)
				{
					if (schema.fjf.Equals(schemaNamespace) || schema.u.Equals(schemaNamespace))
					{
						buffer.Y(0);
						buffer.mp(schemaNamespace).mp(".").mp(navigation.N);
						string key = null;
						secondBuffer.Y(0);
						secondBuffer.mp(schema.fjf).mp(".").mp(typeName);

						if (schema.B.ContainsKey(navigation.N))
						{
							result = schema.B.v(navigation.N);
							break;
						}
						else if (schema.B.ContainsKey(key = BuildString(buffer)))
						{
							result = schema.B.v(key);
							break;
						}
						else if (schema.B.ContainsKey(key = BuildString(secondBuffer)))
						{
							result = schema.B.v(key);
							break;
						}
						else
						{
							buffer.Y(0);
							buffer.mp(schema.u).mp(".").mp(typeName);

							if (schema.B.ContainsKey(key = BuildString(buffer)))
							{
								result = schema.B.v(key);
								break;
							}
						}
					}
				}
			}

			CjR found = result;
			return found;
		}

		/// <summary>
		/// Uses the first dot, whereas FindEntitySet and FindEntityType split on the last one; a
		/// name with no dot, or with a dot only at position 0, is returned unchanged.
		/// </summary>
		private string StripNamespace(string name)
		{
			string result;

			if (name.IndexOf('.') > 0)
			{
				result = Clm.F(name, name.IndexOf('.') + 1);
			}
			else
			{
				result = name;
			}

			return result;
		}

		protected internal virtual void k(Dji<sQO> columns, string tableName)
		{
		}

		/// <summary>
		/// Emits a synthetic read-only, non-nullable string key column Id and reserves id in C, so
		/// a later property named Id receives a numeric suffix from h.
		/// </summary>
		private void AddIdColumn(string typeName, string setName, string schemaNamespace)
		{
			CjW column = new CjW();
			column.j = "EvdeFen.Id";
			column.x = false;
			column.fih = "Id";
			column.s = true;
			column.v = 16;
			column.n = "Edm.String";
			column.p = true;
			column.I = Describe("The Id of the Entity.");
			column.c = StripNamespace(typeName);
			column.q = ResolveTableName(column.Y = setName);
			column.h = schemaNamespace;
			C.Add("id");
			o(column);
		}

		/// <summary>
		/// Reserves etag in C; when base.n is on, o marks the column whose fih matches etag as
		/// filterable.
		/// </summary>
		private void AddEtagColumn(string typeName, string setName, string schemaNamespace)
		{
			CjW column = new CjW();
			column.j = "EvdeFen.Etag";
			column.fih = "Etag";
			column.v = 16;
			column.n = "Edm.String";
			column.p = true;
			column.I = Describe("The Etag of the Entity.");
			column.o = false;
			column.c = StripNamespace(typeName);
			column.q = ResolveTableName(column.Y = setName);
			column.h = schemaNamespace;
			C.Add("etag");
			o(column);
		}

		/// <summary>
		/// Called only from B, when fen is set; it reserves parentreference in C in the same way.
		/// </summary>
		protected internal void W(string typeName, string setName, string schemaNamespace)
		{
			CjW column = new CjW();
			column.j = "EvdeFen.ParentReference";
			column.fih = "ParentReference";
			column.v = 16;
			column.n = "Edm.String";
			column.p = true;
			column.I = Describe("Reference column (Input Only) for bulk inserts.");
			column.o = false;
			column.c = StripNamespace(typeName);
			column.q = ResolveTableName(column.Y = setName);
			column.h = schemaNamespace;
			C.Add("parentreference");
			o(column);
		}

		/// <summary>
		/// Priority: the configured ColumnSize, then maxLength when tEv.nh accepts it, then 60 for
		/// Edm.Time or Edm.TimeOfDay, then 36 for Edm.Guid, and otherwise DefaultColumnSize or
		/// empty. EndsWith also matches prefixed type paths. Example: no settings and no maxLength
		/// for an Edm.Guid column gives 36.
		/// </summary>
		private string GetColumnSize(string dataType, string configuredSize, string defaultSize, string maxLength)
		{
			string size = tEv.Un(defaultSize) ? "" : defaultSize;

			if (!tEv.Un(configuredSize))
			{
				size = configuredSize;
			}
			else
			{
				if (!tEv.Un(maxLength) && tEv.nh(maxLength))
				{
					size = maxLength;
				}
				else
				{
					if (dataType.EndsWith("Edm.Time") || dataType.EndsWith("Edm.TimeOfDay"))
					{
						size = "60";
					}
					else
					{
						if (dataType.EndsWith("Edm.Guid"))
						{
							size = "36";
						}
					}
				}
			}

			// Sizes of string types are raised to MinimumColumnSize; for example, a maxLength of
			// 50 with a minimum of 255 gives 255. A failure here is reported and the size is kept.
			if (dataType.EndsWith("Edm.String") && !tEv.Un(size))
			{
				try
				{
					int minimum = base.d.jV("MinimumColumnSize", 0);
					int current = tEv.AA(size, 0);

					if (current < minimum)
					{
						size = string.Concat(minimum);
					}
				}
				catch (Exception)
				{
					if (base.d.ed() != null)
					{
						base.d.ed().Vt(3, "", "Could not configure minimum value for column size.");
					}
				}
			}

			string result = size;
			return result;
		}

		/// <summary>
		/// Pseudo-columns are added only when the pseudocolumns setting contains '*'. Each is
		/// skipped when its lowercase name is already in C and is recorded once added, so repeated
		/// calls for one table do not duplicate it. They bypass h.
		/// </summary>
		protected internal virtual void i(string entityName, string schemaNamespace, string tableName)
		{
			string pseudoColumns = base.d.sn("pseudocolumns");

			if (!tEv.Un(pseudoColumns))
			{
				if (pseudoColumns.Contains("*"))
				{
					if (!C.Contains("filter"))
					{
						CjW filter = CreatePseudoColumn("Filter", entityName, schemaNamespace);
						filter.I = Describe("An optional custom filter that can be used instead of the one generated from the Query. Only used when selecting data.");
						filter.fim = true;
						filter.q = ResolveTableName(filter.Y = tableName);
						o(filter);
						C.Add(filter.fih.ToLower());
					}

					if (!C.Contains("directurl"))
					{
						CjW directUrl = CreatePseudoColumn("DirectURL", entityName, schemaNamespace);
						directUrl.I = Describe("A direct URL to get data from. Overrides all other inputs and gets data from this URL during a SELECT.");
						directUrl.fim = true;
						directUrl.q = ResolveTableName(directUrl.Y = tableName);
						o(directUrl);
						C.Add(directUrl.fih.ToLower());
					}

					if (!C.Contains("httpmethod"))
					{
						CjW httpMethod = CreatePseudoColumn("HTTPMethod", entityName, schemaNamespace);
						httpMethod.I = Describe("The http method to use when executing this request. It is an override for unique circumstances and should not normally need to be set.");
						httpMethod.fim = true;
						httpMethod.q = ResolveTableName(httpMethod.Y = tableName);
						o(httpMethod);
						C.Add(httpMethod.fih.ToLower());
					}

					if (!C.Contains("urltype"))
					{
						CjW urlType = CreatePseudoColumn("URLType", entityName, schemaNamespace);
						urlType.I = Describe("The type of url being submitted when specifying the directurl. In general this should never be specified.");
						urlType.fim = true;
						urlType.q = ResolveTableName(urlType.Y = tableName);
						o(urlType);
						C.Add(urlType.fih.ToLower());
					}
				}
			}
		}

		/// <summary>
		/// Comparison against C is case-insensitive because C stores lowercase keys. On a clash,
		/// the smallest free suffix from 2 upward is appended to both the name and the key.
		/// Example: with name and name2 in C, Name becomes Name3 and name3 is recorded.
		/// </summary>
		protected internal virtual string h(string name)
		{
			string key;

			if (useSimpleNames)
			{
				name = tEv.UF(name);
			}

			key = name.ToLower();

			if (C.Contains(key))
			{
				int suffix = 2;

				while (true)
				{
					if (!C.Contains(string.Concat(key, suffix)))
					{
						name = string.Concat(name, suffix);
						key = string.Concat(key, suffix);
						break;
					}

					suffix++;
				}
			}

			C.Add(key);
			string result = name;
			return result;
		}

		/// <summary>
		/// The result has an empty size and is read-only; its type is plain String rather than
		/// Edm.String, so GetColumnSize is not involved.
		/// </summary>
		private CjW CreatePseudoColumn(string name, string entityName, string schemaNamespace)
		{
			CjW column = new CjW();
			column.j = "EvdeFen." + name;
			column.fih = name;
			column.n = "String";
			column.v = 16;
			column.p = true;
			column.c = entityName;
			column.h = schemaNamespace;
			column.R = "";
			CjW result = column;
			return result;
		}

		/// <summary>
		/// Names absent from fgc pass through unchanged; fgc stays empty unless LoadTableHrefs ran.
		/// </summary>
		private string ResolveTableName(string name)
		{
			string result = fgc.ContainsKey(name) ? fgc.v(name) : name;
			return result;
		}

		/// <summary>
		/// Writes one column into the next row of fej, using the slot numbers registered by q; the
		/// row is committed by fej.af(). Many flags are written only when they differ from what an
		/// omitted slot implies; IsNullable, for instance, is written only as false.
		/// </summary>
		protected internal virtual void o(CjW column)
		{
			szk row = (szk)fej.ml().@as();

			// Slots run from 0 to 34, so a capacity of 35 covers the whole row.
			if (row.Capacity < 35)
			{
				row.Capacity = 35;
			}

			if (p.ContainsKey(column.q))
			{
				column.q = p.v(column.q);
			}

			string schemaName = CuD.W(base.d, base.q);
			SetValue(0, base.d.ew(), row);
			SetValue(1, schemaName, row);
			SetValue(2, this.nu(column.q), row);
			SetValue(3, this.nu(column.fih), row);
			SetValue(4, column.s ? "true" : "false", row);

			if (!column.x)
			{
				SetValue(5, "false", row);
			}

			string dataType = null;

			// J columns are always typed string, so their ColumnSize slot is written too.
			if (!column.J)
			{
				dataType = CuD.E(column.v);
				SetValue(6, CuD.E(column.v), row);
			}
			else
			{
				dataType = "string";
				SetValue(6, "string", row);
			}

			SetValue(7, column.p ? "true" : "false", row);

			if (tEv.Ay(dataType, "string"))
			{
				SetValue(8, tEv.Uk(column.R), row);
			}

			// Scale uses y when known, or 0 for Edm.Decimal with a known precision. Precision uses
			// H when known, or typeHelper.Qw for Edm.Decimal with a known scale. Equals needs an
			// exact Edm.Decimal, so prefixed type paths do not get these defaults.
			if (column.y > -1)
			{
				SetValue(9, tEv.nI(column.y), row);
			}
			else
			{
				if (column.n.Equals("Edm.Decimal") && column.H > -1)
				{
					SetValue(9, "0", row);
				}
			}

			if (column.H > -1)
			{
				SetValue(10, tEv.nI(column.H), row);
			}
			else
			{
				if (column.n.Equals("Edm.Decimal") && column.H == -1 && column.y > -1)
				{
					SetValue(10, string.Concat(typeHelper.Qw(column.v)), row);
				}
			}

			if (column.I == null)
			{
				column.I = Describe("This field is dynamic and maps to the OData column with the same name.");
			}

			SetValue(11, column.I, row);
			SetValue(12, column.k, row);
			SetValue(13, column.m ? "true" : "false", row);

			// The entity name and schema namespace are written only when the set name (Y) differs
			// from that of the previously written row.
			if (!lastEntityName.Equals(column.Y))
			{
				SetValue(14, column.c, row);
				SetValue(15, column.h, row);
				lastEntityName = column.Y;
			}

			SetValue(16, column.j, row);
			SetValue(17, column.n, row);

			if (supportNativeDataType && !tEv.Un(column.n))
			{
				SetValue(34, column.n, row);
			}

			if (column.fij)
			{
				SetValue(18, "true", row);
			}

			if (column.l)
			{
				SetValue(19, "true", row);
			}

			if (!tEv.Un(column.t))
			{
				SetValue(20, column.t, row);
			}

			// D fills both navgationreftable and childtable; a target set without D writes
			// NOTEXPOSED to childtable only.
			if (!tEv.Un(column.D))
			{
				SetValue(21, column.D, row);
				SetValue(22, column.D, row);
			}
			else
			{
				if (!tEv.Un(column.t))
				{
					SetValue(22, "NOTEXPOSED", row);
				}
			}

			if (!tEv.Ay(column.f, "false"))
			{
				SetValue(23, column.f, row);
			}

			if (column.fik)
			{
				SetValue(24, "true", row);
			}

			if (column.J)
			{
				SetValue(25, "true", row);
			}

			if (column.fim)
			{
				SetValue(26, "true", row);
			}

			if (column.fin)
			{
				SetValue(27, "true", row);
			}

			if (!tEv.Un(column.fii))
			{
				SetValue(28, column.fii, row);
			}

			if (!tEv.Un(column.u))
			{
				SetValue(29, column.u, row);
			}

			// supportsfilter is true for the etag column when base.n is on; otherwise it is
			// written as false only when K is off. Order-by (o) and select (fio) follow the same
			// write-only-false pattern.
			if (base.n && tEv.Ay(column.fih, "etag"))
			{
				SetValue(30, "true", row);
			}
			else
			{
				if (!column.K)
				{
					SetValue(30, "false", row);
				}
			}

			if (!column.o)
			{
				SetValue(31, "false", row);
			}

			if (!column.fio)
			{
				SetValue(32, "false", row);
			}

			if (column.fil)
			{
				SetValue(33, "true", row);
			}

			fej.af();
		}

		/// <summary>
		/// Maps each lowercase metadata name to its row slot; the indexes used in o must match
		/// these numbers.
		/// </summary>
		protected internal void q()
		{
			fgd.S("BaseSchemaName".ToLower(), 1);
			fgd.S("BaseCatalogName".ToLower(), 0);
			fgd.S("TableName".ToLower(), 2);
			fgd.S("ColumnName".ToLower(), 3);
			fgd.S("IsKey".ToLower(), 4);
			fgd.S("IsNullable".ToLower(), 5);
			fgd.S("DataTypeName".ToLower(), 6);
			fgd.S("IsReadOnly".ToLower(), 7);
			fgd.S("ColumnSize".ToLower(), 8);
			fgd.S("NumericScale".ToLower(), 9);
			fgd.S("NumericPrecision".ToLower(), 10);
			fgd.S("Description".ToLower(), 11);
			fgd.S("References".ToLower(), 12);
			fgd.S("required".ToLower(), 13);
			fgd.S("other:entityname".ToLower(), 14);
			fgd.S("other:schemanamespace".ToLower(), 15);
			fgd.S("other:internalcolumnname".ToLower(), 16);
			fgd.S("other:internaldatatype".ToLower(), 17);
			fgd.S("other:internalkey".ToLower(), 18);
			fgd.S("other:isnavigation".ToLower(), 19);
			fgd.S("other:navigationentityset".ToLower(), 20);
			fgd.S("other:navgationreftable".ToLower(), 21);
			fgd.S("other:childtable".ToLower(), 22);
			fgd.S("other:naviscollection".ToLower(), 23);
			fgd.S("other:isenumeration".ToLower(), 24);
			fgd.S("other:iscollection".ToLower(), 25);
			fgd.S("ispseudocolumn".ToLower(), 26);
			fgd.S("other:reflectvalue".ToLower(), 27);
			fgd.S("other:parententityset".ToLower(), 28);
			fgd.S("other:navproperty".ToLower(), 29);
			fgd.S("other:supportsfilter".ToLower(), 30);
			fgd.S("other:supportsorderby".ToLower(), 31);
			fgd.S("other:supportsselect".ToLower(), 32);
			fgd.S("other:requiredinselect".ToLower(), 33);
			fgd.S("systemdatatype".ToLower(), 34);
		}

		/// <summary>
		/// Values rejected by tEv.Un are skipped. For an index at or past row.k(), nulls are added
		/// until that length is reached and then the value is added; with row.k() at 3 and index 6,
		/// three nulls come first. Lower indexes go through row.A.
		/// </summary>
		private static void SetValue(int index, string value, szk row)
		{
			if (tEv.Un(value))
			{
				return;
			}

			if (index >= row.k())
			{
				while (row.k() < index)
				{
					row.Add(null);
				}

				row.Add(value);
			}
			else
			{
				row.A(value, index);
			}
		}

		/// <summary>
		/// While hideDescriptions is true, every description, including o's fallback text, becomes
		/// null, so the Description slot stays empty.
		/// </summary>
		private string Describe(string description)
		{
			string result = hideDescriptions ? null : description;
			return result;
		}

		/// <summary>
		/// Prefix for the linked column names built in M.
		/// </summary>
		protected internal string X = "Linked";
		protected internal string ffz = "";
		protected internal string D = "";
		protected internal string fga = "";
		protected internal string fgb = "";
		protected internal Dji<sQO> a = new Dji<sQO>();
		/// <summary>
		/// Lowercase column names already used in the current table or view; h, the synthetic
		/// columns and the pseudo-columns add to it.
		/// </summary>
		protected internal Dji<string> C = new Dji<string>();
		/// <summary>
		/// Maps an href's last path segment to its table name.
		/// </summary>
		protected internal sxa<string, string> fgc = new sxa<string, string>();
		/// <summary>
		/// Maps a real table name to the name o writes instead.
		/// </summary>
		protected internal sxa<string, string> p = new sxa<string, string>();
		protected internal szW fgd = new szW();
		/// <summary>
		/// Shared scratch builder, reset before each use. Each user converts it to a string before
		/// calling a helper that may refill it; v, for example, reads viewName before
		/// FindEntityType reuses the buffer.
		/// </summary>
		private Clx buffer = new Clx();
		private Clx secondBuffer = new Clx();
		protected internal bool fgg = true;
		protected internal bool fgh = true;
		protected internal bool fgi = true;
		protected internal bool fgj = false;
		/// <summary>
		/// Hides base.n: this field gates derived-type columns, while base.n gates Etag columns.
		/// </summary>
		protected internal bool n = false;
		protected internal bool U = true;
		protected internal bool fgk = true;
		private string columnSize = "";
		private string defaultColumnSize = "";
		private bool hideDescriptions = true;
		/// <summary>
		/// Set name of the last written row, used by o to skip repeated entity-name slots.
		/// </summary>
		private string lastEntityName = "";
		private tia typeHelper = new tia(null);
		/// <summary>
		/// Read in W and applied through tEv.UF by h and by the view naming in v.
		/// </summary>
		private bool useSimpleNames = false;
		private bool supportNativeDataType = false;
	}
}
