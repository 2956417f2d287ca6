/*
 * Turns an entity model into column metadata rows. D(Utb) reads settings into fields and decides
 * whether navigation keys and navigation views apply. It then has the request fill a UJA builder
 * and walks the resulting schemas, entity sets and types. Each property path becomes a Uwl that b
 * fills, j names uniquely, InsertColumn orders and cE writes into a positional row whose slot
 * numbers D() registers. The used-name list L, the scratch builders and the dtj flag are shared by
 * these methods, with L cleared after each table or view. D(Utb) must run first, since it fills
 * the flags and the dte and S maps that the other methods read.
 */
using System;

namespace cjo240E
{
	
	internal class Ubw : UbQ, wE
	{
		
		public string gF()
		{
			string name = "";
			return name;
		}
		
		/// <summary>
		/// Runs y and then D on the same request; D does all of the column building in this class.
		/// </summary>
		public void JE(Utb request)
		{
			this.y(request);
			this.D(request);
		}
		
		public void D(Utb request)
		{
			// Every setting below is read before any model work, because b, j, GetColumnSize and
			// cE consult these fields for each column they handle.
			hasFeedUrl = !Ic.RX(drh.vb("FeedURL"));
			supportNativeDataType = drh.Km("SupportNativeDataType", false);
			dua = drh.Km("UseSimpleNames", false);
			decodeXmlNames = drh.Km("DecodeXMLNames", false);
			minimumColumnSize = drh.KA("MinimumColumnSize", 0);
			// V comes from Ic.vQ over the request's tablename and the drc value. dsy takes V only
			// when it has nothing of its own, so the entityset value stored later differs from V
			// only if dsy already held a value.
			V = Ic.vQ(request.uX("tablename"), drc.ng("tablename"));
			if (Ic.RX(dsy))
			{
				dsy = V;
			}
			
			// dtf is refilled with the slot positions that cE writes; these numbers must stay in
			// step with the indexes used there.
			dta.Clear();
			this.D();
			base.S.cv().nd(true);
			base.S.cv().nT(dtf);
			T = drh.Km("IncludeNavigationparentColumns", T);
			dtn = drh.Km("IncludeDerivedColumns", dtn);
			dti = drh.Km("IncludeLinkedColumns", dti);
			bool proceduresAsViews = drh.Km("StoredProceduresAsViews", false);
			
			dEt table = null;
			dtg = drh.Km("NavigationPropertiesAsViews", dtg);
			dth = drh.Km("SupportsExpand", dth);
			// A second key, spelled NavigationProperitesAsViews, is consulted only when the first
			// key left dtg false.
			if (!dtg)
			{
				dtg = drh.Km("NavigationProperitesAsViews", false);
			}
			
			// With a FeedURL, the first table's other:feedpotentialxpath is stored in drc. Any
			// failure, including an empty table array, is ignored and the build carries on.
			if (hasFeedUrl)
			{
				try
				{
					string feedUrl = UwA.D(drh.vb("FeedURL"));
					dEt[] tables = drh.AO(UbQ.rn(drh, drc), UbQ.rc(drh, drc), feedUrl);
					drc.LZ("FeedPotentialXpath", tables[0].hY("other:feedpotentialxpath"));
				}
				catch (Exception)
				{
				}
				
			}
			else
			{
				// For a named table with navigation views on, the table is looked up through Ak.U
				// when UbQ.rc yields a value, and through UbQ.x otherwise. A JSON format from r
				// switches dtq on; any other format leaves dtq as it was.
				if (!Ic.RX(V) && dtg)
				{
					if (!Ic.RX(UbQ.rc(drh, drc)))
					{
						table = Ak.U((Hd) drh, UbQ.rn(drh, drc), UbQ.rc(drh, drc), Ic.vQ(request.uX("tablename"), drc.ng("tablename")), true, false);
					}
					else
					{
						table = UbQ.x(drh, request, drc, "", "", Ic.vQ(request.uX("tablename"), drc.ng("tablename")), true);
					}
					
					if (dth)
					{
						string format = this.r(table, (Hd) drh);
						if (Ic.vs(format, "JSON"))
						{
							dtq = true;
						}
						
					}
					
				}
				else
				{
					// Without that lookup, IncludeNavigationKeys decides dtq. It survives only if
					// SupportsExpand is on and the first table from drh.AL reports JSON; an empty
					// list or any exception turns it off.
					dtq = drh.Km("IncludeNavigationKeys", dtq);
					if (dth && dtq)
					{
						try
						{
							dEt[] tables = drh.AL(UbQ.rn(drh, drc), UbQ.rc(drh, drc), null);
							if (tables.Length > 0)
							{
								dtq = Ic.vs(this.r(tables[0], (Hd) drh), "JSON");
							}
							else
							{
								dtq = false;
							}
							
						}
						catch (Exception)
						{
							dtq = false;
						}
						
					}
					
				}
				
			}
			
			// request.Lb fills modelBuilder in both branches below. H then produces the model, and
			// w is called on the builder as the last step of D.
			UJA modelBuilder = new UJA();
			if (!Ic.RX(drh.vb("HTTPTestFile")))
			{
				drc.LZ("sortFeedURLColumns", "true");
			}
			
			bool isNavigationTable = false;
			// For a table whose other:TableKind is navigation_set or navigation_single, the
			// single-type and single-set passes below are skipped and no entityset value is
			// stored.
			if (table != null && (Ic.vs(table.hY("other:TableKind"), "navigation_set") || Ic.vs(table.hY("other:TableKind"), "navigation_single")))
			{
				isNavigationTable = true;
				string tableHref = table.hY("other:TableHref");
				string parentHref = UFZ.M(tableHref, 0, tableHref.LastIndexOf('/'));
				parentHref = UFZ.M(parentHref, parentHref.LastIndexOf('/') + 1);
				request.Lb(modelBuilder, drc);
			}
			else
			{
				// entityset is passed on only when V is set and dsy names a different set.
				if (!(V == null || V.Equals(dsy)))
				{
					drc.LZ("entityset", dsy);
				}
				
				request.Lb(modelBuilder, drc);
			}
			
			// In GetColumnSize, ColumnSize overrides every other source, while DefaultColumnSize
			// applies only when nothing else does.
			columnSize = drh.vb("ColumnSize");
			defaultColumnSize = drh.vb("DefaultColumnSize");
			// dte, the href-tail map behind ResolveTableName, is filled only when a table was
			// named.
			if (!Ic.RX(V))
			{
				this.LoadTableHrefs();
			}
			
			// Tables whose other:TableRealName differs from their name are recorded in S, keyed by
			// the real name; cE and the reference lookup in j use S to swap names. Lookup failures
			// leave S as it is.
			try
			{
				dEt[] tables = drh.AL(Ic.vQ(base.S.uX("CatalogName"), UbQ.rn(drh, drc)), Ic.vQ(base.S.uX("SchemaName"), UbQ.rc(drh, drc)), null);
				foreach (dEt current in tables)
				{
					if (!(Ic.RX(current.hY("other:TableRealName")) || Ic.vs(current.hY("other:TableRealName"), current.D())))
					{
						S.U(current.hY("other:TableRealName"), current.D());
					}
					
				}
				
			}
			catch (Exception)
			{
			}
			// Procedure parameters are emitted before the model columns, each with the procedure's
			// name as its table.
			if (proceduresAsViews)
			{
				this.AddStoredProcedureParameters();
			}
			
			// If neither dsz nor E is set, every entity set is built. If both are set, only that
			// entity type is built, and if only E is set, only the entity set named E. A
			// navigation table gets neither of the last two.
			Uwk model = modelBuilder.H();
			if (Ic.RX(dsz) && Ic.RX(this.E))
			{
				this.k(model, request);
			}
			else
			{
				if (!isNavigationTable && !Ic.RX(dsz) && !Ic.RX(this.E))
				{
					this.AddColumnsForEntitySet(model, request, dsz, this.E, null);
				}
				else
				{
					if (!isNavigationTable && !Ic.RX(this.E))
					{
						this.AddColumnsForTable(model, request, this.E);
					}
					
				}
				
			}
			
			// Navigation views are added after the table columns and share L, which each pass
			// clears when it finishes.
			if (dtg)
			{
				this.t(model, request);
			}
			
			// The detected version is stored only when no value is present yet, so an earlier
			// detection is kept.
			if (Ic.RX(drh.vb("_DetectedODataVersion")))
			{
				drh.KF("_DetectedODataVersion", string.Concat(model.dyb));
			}
			
			modelBuilder.w();
		}
		
		/// <summary>
		/// Emits one column per parameter of each procedure flagged other:returnscollection and not
		/// flagged other:containsComplexTypeInput. Any exception ends the whole loop, so procedures
		/// after a failing one are not listed. It is logged at level 3 when drh.vK() returns a
		/// logger.
		/// </summary>
		private void AddStoredProcedureParameters()
		{
			try
			{
				dEk[] procedures = drh.Ad(UbQ.rn(drh, drc), UbQ.rc(drh, drc), null);
				foreach (dEk procedure in procedures)
				{
					bool returnsCollection = Ic.vt(procedure.hY("other:returnscollection"), false) && !Ic.vt(procedure.hY("other:containsComplexTypeInput"), false);
					if (returnsCollection)
					{
						dEQ[] parameters = Ak.FA(drh, procedure.l());
						foreach (dEQ parameter in parameters)
						{
							Uwl column = new Uwl();
							column.P = parameter.e();
							column.t = procedure.l();
							column.A = parameter.vw();
							column.M = parameter.a();
							if (!Ic.RX(parameter.hY("other:odataparamtype")))
							{
								column.S = parameter.hY("other:odataparamtype");
							}
							
							// Only parameters whose a() is 16 take a size from s(); for every
							// other parameter O is left unset.
							if (parameter.a() == 16)
							{
								column.O = string.Concat(parameter.s());
							}
							
							column.dys = parameter.vj();
							column.B = parameter.vH();
							// All parameter keys are copied so that e can pass other:opentype,
							// other:truenullable and AlternateKeyGroups through to the row.
							column.dyw = new dmb<string, string>();
							string[] keys = parameter.Tb();
							foreach (string key in keys)
							{
								column.dyw.U(key, parameter.hY(key));
							}
							
							// An i() of 1 fills the other:reflectvalue slot (dyu) and keeps
							// supportsfilter from being written as false (V).
							if (parameter.i() == 1)
							{
								column.V = true;
								column.dyu = true;
							}
							
							this.cE(column);
						}
						
					}
					
				}
				
			}
			catch (Exception ex)
			{
				if (drh.vK() != null)
				{
					drh.vK().O(3, vJ.os, Ic.ph(ex), new object[0]);
				}
				
			}
			
		}
		
		/// <summary>
		/// Maps the last path segment of each table's other:TableHref to that table's name, for
		/// ResolveTableName. One trailing '/' is dropped first so the segment step does not fall on
		/// an empty tail; for an href of length 12 ending in '/', UFZ.M gets 0 and 11. Unlike the
		/// other lookups here, a failure is rethrown wrapped in Fo.
		/// </summary>
		private void LoadTableHrefs()
		{
			try
			{
				dEt[] tables = drh.AL(UbQ.rn(drh, drc), UbQ.rc(drh, drc), null);
				foreach (dEt table in tables)
				{
					string href = table.hY("other:TableHref");
					if (!Ic.RX(href))
					{
						if (href.LastIndexOf('/') == href.Length - 1)
						{
							href = UFZ.M(href, 0, href.Length - 1);
						}
						
						if (href.LastIndexOf('/') > -1 && href.LastIndexOf('/') != href.Length - 1)
						{
							href = UFZ.M(href, href.LastIndexOf('/') + 1);
						}
						
						dte.U(href, table.D());
					}
					
				}
				
			}
			catch (Exception ex)
			{
				throw new Fo(ex);
			}
			
		}
		
		/// <summary>
		/// Builds the columns for every entity set that has an entity type. Each set follows a
		/// fixed order: optional Id, Etag and ParentReference columns, then base-to-own type
		/// columns, then derived-type columns with dtj raised, then the media link. Finally L is
		/// cleared, so names are unique per table rather than across tables.
		/// </summary>
		protected internal virtual void k(Uwk model, Utb request)
		{
			if (model == null)
			{
				return;
			}
			
			foreach (UwN schema in model.j)
			{
				foreach (UAb entitySet in schema.A)
				{
					if (entitySet.K != null)
					{
						if (base.v)
						{
							this.AddIdColumn(entitySet.K.dxs, entitySet.v, entitySet.K.U);
						}
						
						if (base.P)
						{
							this.N(entitySet.K.dxs, entitySet.v, entitySet.K.U);
						}
						
						if (drf)
						{
							this.q(entitySet.K.dxs, entitySet.v, entitySet.K.U);
						}
						
						this.v(model, request, entitySet.v, entitySet.K, schema, entitySet, entitySet.K.dxs);
						// dtj must be lowered before the next set, or that set's base columns
						// would be built as derived ones.
						this.dtj = true;
						this.I(model, request, entitySet.v, entitySet.K, schema, entitySet, entitySet.K.dxs);
						this.dtj = false;
						if (entitySet.K.dxu)
						{
							this.AddMediaReadLinkColumn(entitySet.K.dxs, entitySet.v, entitySet.K.U);
						}
						
						L.Clear();
					}
					
				}
				
			}
			
		}
		
		/// <summary>
		/// Looks up typeName in schema.dzu, first as given and then prefixed with the schema's r
		/// and a dot, and builds columns from the first schema that has it. Unlike k, this adds no
		/// ParentReference column. D passes null for entitySet.
		/// </summary>
		private void AddColumnsForEntitySet(Uwk model, Utb request, string typeName, string tableName, UAb entitySet)
		{
			if (model == null)
			{
				return;
			}
			
			foreach (UwN schema in model.j)
			{
				UAN entityType = null;
				this.nameBuilder.N(0);
				this.nameBuilder.nZ(schema.r).nZ('.').nZ(typeName);
				string qualifiedName = this.nameBuilder.ToString();
				if (schema.dzu.ContainsKey(typeName))
				{
					entityType = schema.dzu.U(typeName);
				}
				else
				{
					if (schema.dzu.ContainsKey(qualifiedName))
					{
						entityType = schema.dzu.U(qualifiedName);
					}
					
				}
				
				if (entityType != null)
				{
					if (base.v)
					{
						this.AddIdColumn(typeName, tableName, entityType.U);
					}
					
					if (base.P)
					{
						this.N(typeName, tableName, entityType.U);
					}
					
					this.v(model, request, tableName, entityType, schema, entitySet, entityType.dxs);
					this.dtj = true;
					this.I(model, request, tableName, entityType, schema, entitySet, entityType.dxs);
					this.dtj = false;
					if (entityType.dxu)
					{
						this.AddMediaReadLinkColumn(typeName, tableName, entityType.U);
					}
					
					L.Clear();
					break;
				}
				
			}
			
		}
		
		/// <summary>
		/// Builds columns for the first entity set whose v matches tableName under Ic.vs. The set's
		/// F is used as the type name in the naming and entity-name slots.
		/// </summary>
		private void AddColumnsForTable(Uwk model, Utb request, string tableName)
		{
			if (model == null)
			{
				return;
			}
			
			foreach (UwN schema in model.j)
			{
				UAb match = null;
				foreach (UAb entitySet in schema.A)
				{
					if (Ic.vs(entitySet.v, tableName))
					{
						match = entitySet;
						break;
					}
					
				}
				
				if (match != null)
				{
					if (base.v)
					{
						this.AddIdColumn(match.F, tableName, match.K.U);
					}
					
					if (base.P)
					{
						this.N(match.F, tableName, match.K.U);
					}
					
					this.v(model, request, tableName, match.K, schema, match, match.F);
					this.dtj = true;
					this.I(model, request, tableName, match.K, schema, match, match.F);
					this.dtj = false;
					if (match.K != null && match.K.dxu)
					{
						this.AddMediaReadLinkColumn(match.F, tableName, match.K.U);
					}
					
					L.Clear();
					break;
				}
				
			}
			
		}
		
		/// <summary>
		/// Recurses to the root of the base chain before calling N, so base properties come first:
		/// for C derived from B derived from A, N runs for A, then B, then C. A type whose K is
		/// itself counts as the root. Each N call may try to add pseudo columns; L keeps them to a
		/// single set.
		/// </summary>
		protected internal virtual void v(Uwk model, Utb request, string tableName, UAN entityType, UwN schema, UAb entitySet, string typeName)
		{
			bool isRoot = entityType.K == null || ((object) entityType == (object) entityType.K);
			if (!isRoot)
			{
				this.v(model, request, tableName, entityType.K, schema, entitySet, typeName);
			}
			
			this.N(model, tableName, entityType, schema, entitySet, typeName);
		}
		
		/// <summary>
		/// Returns at once unless dtn is set. Otherwise it walks derived types (W) depth first and
		/// calls N for each type's own properties only, since v has already added the base ones.
		/// </summary>
		protected internal virtual void I(Uwk model, Utb request, string tableName, UAN entityType, UwN schema, UAb entitySet, string typeName)
		{
			if (!this.dtn)
			{
				return;
			}
			
			if (entityType.W != null)
			{
				foreach (UAN derivedType in entityType.W)
				{
					this.N(model, tableName, derivedType, schema, entitySet, typeName);
					this.I(model, request, tableName, derivedType, schema, entitySet, typeName);
				}
				
			}
			
		}
		
		/// <summary>
		/// Collects one type's columns in a local list so InsertColumn can place its keys ahead of
		/// the other columns. Each property starts with a fresh visited map, so a complex type may
		/// repeat across properties. Navigation keys follow when dtq is set and linked columns when
		/// dti is set; pseudo columns come last unless dtj is set.
		/// </summary>
		protected internal virtual void N(Uwk model, string tableName, UAN entityType, UwN schema, UAb entitySet, string typeName)
		{
			QEt<Uwl> columns = new QEt<Uwl>();
			foreach (Uwp property in entityType.dxy)
			{
				this.Y(columns, model, tableName, entityType, property, "", "", true, this.ResolveTableName(this.z(tableName)), new dmb<string, bool>(), typeName);
			}
			
			if (this.dtq)
			{
				this.k(columns, model, tableName, entityType, schema, typeName);
			}
			
			if (this.dti)
			{
				foreach (UwQ navigation in entityType.L)
				{
					this.W(columns, model, navigation, tableName, entityType, entitySet);
				}
				
			}
			
			UFm<Uwl> enumerator = columns.k();
			try
			{
				while (enumerator.MoveNext())
				{
					Uwl column = enumerator.get_Current();
					this.cE(column);
				}
				
			}
			finally
			{
				if (enumerator != null)
				{
					((IDisposable) enumerator).Dispose();
				}
				
			}
			
			if (this.dtj)
			{
				return;
			}
			
			this.f(this.StripNamespace(typeName), schema.r, tableName);
		}
		
		/// <summary>
		/// Adds a view per navigation property of each entity set, named from the resolved table
		/// name, '_' and the navigation's W. The name goes through z, and through Ic.RB as well
		/// when dua is set. navigationSchema is set first so that cE files these rows under
		/// UbQ.rc's schema. L is cleared after each view.
		/// </summary>
		protected internal virtual void t(Uwk model, Utb request)
		{
			navigationSchema = UbQ.rc(drh, drc);
			foreach (UwN schema in model.j)
			{
				foreach (UAb entitySet in schema.A)
				{
					if (entitySet.K == null)
					{
						continue;
					}
					foreach (UwQ navigation in entitySet.K.L)
					{
						this.nameBuilder.N(0);
						this.nameBuilder.nZ(this.ResolveTableName(entitySet.v)).nZ("_").nZ(navigation.W);
						string viewName = this.BuildString(this.nameBuilder);
						viewName = this.z(dua ? Ic.RB(viewName) : viewName);
						QEt<Uwl> columns = new QEt<Uwl>();
						// The navigation's o is the namespace for the type search; when o is
						// empty, the parent entity type's U is used.
						UAN targetType = this.FindEntityType(model, navigation, !Ic.RX(navigation.o) ? navigation.o : entitySet.K.U);
						if (targetType == null)
						{
							continue;
						}
						
						// View columns are the target's inherited properties (p), then its own
						// properties, then, when the set's A is false, the parent's columns from
						// G.
						this.p(columns, model, entitySet.v, targetType, null, "", "", true, viewName, new dmb<string, bool>(), targetType.dxs);
						foreach (Uwp property in targetType.dxy)
						{
							this.Y(columns, model, entitySet.v, targetType, property, "", "", true, viewName, new dmb<string, bool>(), targetType.dxs);
						}
						
						if (!entitySet.A)
						{
							this.G(model, entitySet.v, targetType, viewName, columns, entitySet.K);
						}
						
						UFm<Uwl> enumerator = columns.k();
						try
						{
							while (enumerator.MoveNext())
							{
								Uwl column = enumerator.get_Current();
								this.cE(column);
							}
							
						}
						finally
						{
							if (enumerator != null)
							{
								((IDisposable) enumerator).Dispose();
							}
							
						}
						
						L.Clear();
					}
					
				}
				
			}
			
		}
		
		/// <summary>
		/// Walks the parent type's chain from the root down. Key properties (Q) become key columns
		/// named parentTable_u with the reference [parentTable].[u] and other:parententityset set.
		/// Other properties are added only when dth and T are both on, as non-key
		/// NAVIGATIONPARENTCOLUMN entries. b has already passed the plain name through j, so both
		/// names sit in L.
		/// </summary>
		protected internal virtual void G(Uwk model, string parentTable, UAN targetType, string viewName, QEt<Uwl> columns, UAN parentType)
		{
			if (parentType.K != null && (object) parentType != (object) parentType.K)
			{
				this.G(model, parentTable, targetType, viewName, columns, parentType.K);
			}
			
			foreach (Uwp property in parentType.dxy)
			{
				Uwl column = this.b(model, parentTable, targetType, property, "", "", viewName, targetType.dxs);
				if (column.Q)
				{
					column.s = true;
					column.f = parentTable;
					this.nameBuilder.N(0);
					this.nameBuilder.nZ(parentTable).nZ('_').nZ(column.u);
					column.P = this.j(this.BuildString(this.nameBuilder));
					this.nameBuilder.N(0);
					this.nameBuilder.nZ('[').nZ(parentTable).nZ(']').nZ('.').nZ('[').nZ(column.u).nZ(']');
					column.C = this.BuildString(this.nameBuilder);
					this.CopyExtendedProperties(column, property.w);
					this.InsertColumn(column, columns);
				}
				else
				{
					if (this.dth && this.T)
					{
						column.s = false;
						column.W = "NAVIGATIONPARENTCOLUMN";
						column.f = parentTable;
						this.nameBuilder.N(0);
						this.nameBuilder.nZ(parentTable).nZ('_').nZ(column.u);
						column.P = this.j(this.BuildString(this.nameBuilder));
						this.CopyExtendedProperties(column, property.w);
						this.InsertColumn(column, columns);
					}
					
				}
				
			}
			
		}
		
		/// <summary>
		/// Copies every entry into column.dyw and creates dyw only on the first entry. With an
		/// empty source, dyw stays as it was, possibly null, and cE then skips e.
		/// </summary>
		private void CopyExtendedProperties(Uwl column, dmb<string, string> properties)
		{
			UFc keys = properties.q();
			while (keys.XA())
			{
				if (column.dyw == null)
				{
					column.dyw = new dmb<string, string>();
				}
				
				string key = (string) keys.Xm();
				column.dyw.U(key, properties.U(key));
			}
			
		}
		
		/// <summary>
		/// For each navigation whose T is false, the target type is looked up as o.f and then as f
		/// alone. When found, h adds its NAVIGATIONKEY columns under the set from FindEntitySet,
		/// which may be null. One builder is shared by all h calls.
		/// </summary>
		protected internal void k(QEt<Uwl> columns, Uwk model, string tableName, UAN entityType, UwN schema, string typeName)
		{
			UIU builder = new UIU();
			foreach (UwQ navigation in entityType.L)
			{
				UAN targetType = null;
				if (!navigation.T)
				{
					if (!Ic.RX(navigation.o))
					{
						targetType = UbQ.f(model.j, navigation.o + '.' + navigation.f);
					}
					
					if (targetType == null)
					{
						targetType = UbQ.f(model.j, navigation.f);
					}
					
					if (targetType != null)
					{
						UAb targetSet = this.FindEntitySet(model, navigation, entityType.U);
						this.h(columns, targetType, navigation, targetSet, builder, tableName);
					}
					
				}
				
			}
			
		}
		
		/// <summary>
		/// Adds a column for each property flagged J on the target type and its bases, base first,
		/// named navigation.W, '_' and the property name (Customer and ID give Customer_ID). The
		/// columns are read-only, not keys, and nullable. C and m are set only when targetSet is
		/// known, and X copies m, so without a set slots 20 to 22 stay unwritten.
		/// </summary>
		protected internal void h(QEt<Uwl> columns, UAN targetType, UwQ navigation, UAb targetSet, UIU builder, string tableName)
		{
			if (targetType.K != null && (object) targetType != (object) targetType.K)
			{
				this.h(columns, targetType.K, navigation, targetSet, builder, tableName);
			}
			
			for (int index = 0; targetType != null && index < targetType.dxy.j(); index++)
			{
				Uwp property = targetType.dxy.G(index);
				if (property.J)
				{
					Uwl column = new Uwl();
					column.u = property.A;
					column.P = navigation.W + '_' + property.A;
					column.t = this.ResolveTableName(this.z(tableName));
					column.s = false;
					column.Q = false;
					column.dys = true;
					column.k = tableName;
					column.x = false;
					column.I = true;
					column.S = property.U;
					column.M = UJU.w(property.U, this.drq);
					if (targetSet != null)
					{
						builder.N(0);
						builder.nZ("[").nZ(targetSet.v).nZ("].[").nZ(property.A).nZ("]");
						column.C = this.BuildString(builder);
					}
					
					column.A = null;
					column.O = this.GetColumnSize(column.S, this.columnSize, this.defaultColumnSize, property.c);
					column.B = false;
					column.a = property.eam;
					column.j = property.F;
					column.N = this.StripNamespace(targetType.dxs);
					column.G = targetType.U;
					column.dyq = property.ean;
					column.J = navigation.W;
					column.Y = true;
					if (targetSet != null)
					{
						column.m = targetSet.v;
					}
					
					column.X = column.m;
					column.h = "false";
					column.e = true;
					column.dyv = true;
					column.V = true;
					column.W = "NAVIGATIONKEY";
					columns.Add(column);
				}
				
			}
			
		}
		
		/// <summary>
		/// Adds the properties of every ancestor of entityType, root first, but not entityType's
		/// own, which t adds next. For C derived from B derived from A, A's properties come before
		/// B's.
		/// </summary>
		protected internal void p(QEt<Uwl> columns, Uwk model, string tableName, UAN entityType, Uwp property, string namePrefix, string typePrefix, bool expandComplex, string viewName, dmb<string, bool> visitedTypes, string typeName)
		{
			bool isRoot = entityType.K == null || ((object) entityType == (object) entityType.K);
			if (!isRoot)
			{
				this.p(columns, model, tableName, entityType.K, null, "", "", expandComplex, viewName, visitedTypes, typeName);
				foreach (Uwp baseProperty in entityType.K.dxy)
				{
					this.Y(columns, model, tableName, entityType.K, baseProperty, "", "", expandComplex, viewName, visitedTypes, typeName);
				}
				
			}
			
		}
		
		/// <summary>
		/// Turns one property into columns, flattening complex types. A property is emitted
		/// directly when it has no complex type, is flagged I, or its type is a UAJ. Otherwise each
		/// child is visited with 'prop.' added to namePrefix and 'type|' added to typePrefix.
		/// visitedTypes marks a complex type only while its own children expand, so a
		/// self-containing type stops while sibling properties of that type still expand.
		/// </summary>
		public virtual void Y(QEt<Uwl> columns, Uwk model, string tableName, UAN entityType, Uwp property, string namePrefix, string typePrefix, bool expandComplex, string viewName, dmb<string, bool> visitedTypes, string typeName)
		{
			bool isSimple = property.n == null || property.I || property.n is UAJ;
			if (!isSimple)
			{
				this.nameBuilder.N(0);
				this.nameBuilder.nZ(property.n.U).nZ('.').nZ(property.n.A);
				string complexTypeName = this.BuildString(this.nameBuilder);
				if (expandComplex && !(visitedTypes.ContainsKey(complexTypeName) && visitedTypes.U(complexTypeName)))
				{
					visitedTypes.U(complexTypeName, true);
					if (property.n.dxr.j() > 0)
					{
						foreach (Uwp child in property.n.dxr)
						{
							this.nameBuilder.N(0);
							this.nameBuilder.nZ(namePrefix).nZ(property.A).nZ('.');
							// Both prefixes are read out of nameBuilder before the recursive call,
							// which writes to the same builder.
							string childPrefix = this.BuildString(this.nameBuilder);
							this.nameBuilder.N(0);
							this.nameBuilder.nZ(typePrefix).nZ(property.U).nZ('|');
							string childTypePrefix = this.BuildString(this.nameBuilder);
							// Children of a nullable (S) complex property are made nullable too. A
							// child that was not nullable is first tagged
							// other:truenullable=false, which reaches slot 36. This changes the
							// shared child objects, so later walks over the same complex type see
							// them as nullable.
							if (property.S)
							{
								if (!child.S)
								{
									child.w.U("other:truenullable", "false");
								}
								
								child.S = true;
							}
							
							this.Y(columns, model, tableName, entityType, child, childPrefix, childTypePrefix, expandComplex, viewName, visitedTypes, typeName);
						}
						
					}
					else
					{
						if (property.n.F)
						{
							this.nameBuilder.N(0);
							this.nameBuilder.nZ(namePrefix).nZ(property.A);
							string childPrefix = this.BuildString(this.nameBuilder);
							this.nameBuilder.N(0);
							this.nameBuilder.nZ(typePrefix).nZ(property.U).nZ('|');
							string childTypePrefix = this.BuildString(this.nameBuilder);
							Uwp placeholder = new Uwp();
							placeholder.I = true;
							this.Y(columns, model, tableName, entityType, placeholder, childPrefix, childTypePrefix, expandComplex, viewName, visitedTypes, typeName);
						}
						
					}
					
					visitedTypes.U(complexTypeName, false);
				}
				
			}
			else
			{
				Uwl column = this.b(model, tableName, entityType, property, namePrefix, typePrefix, viewName, typeName);
				this.CopyExtendedProperties(column, property.w);
				this.C(column);
				this.InsertColumn(column, columns);
			}
			
		}
		
		/// <summary>
		/// Empty hook that runs for every simple property column after its extended properties are
		/// copied and before InsertColumn places it.
		/// </summary>
		protected internal virtual void C(Uwl column)
		{
		}
		
		/// <summary>
		/// Places key columns (s) ahead of non-key ones. Among keys, a key with a parent set (f)
		/// goes ahead of keys without one; columns.w receives the first matching index. If Lu() is
		/// unchanged after the loop, the column is appended, as all non-key columns are. For [K1,
		/// A] a new key goes to index 1; for [P1 with f, K1] a key with f also goes to index 1.
		/// </summary>
		private void InsertColumn(Uwl column, QEt<Uwl> columns)
		{
			if (column.s && columns.Lu() > 0)
			{
				int originalCount = columns.Lu();
				for (int index = 0; index < columns.Lu(); index++)
				{
					Uwl existing = columns.Lg(index);
					if (!existing.s)
					{
						columns.w(index, column);
						break;
					}
					
					if (!Ic.RX(column.f) && Ic.RX(existing.f))
					{
						columns.w(index, column);
						break;
					}
					
				}
				
				if (originalCount == columns.Lu())
				{
					columns.Add(column);
				}
				
			}
			else
			{
				columns.Add(column);
			}
			
		}
		
		private string BuildString(UIU builder)
		{
			string result = this.u.G(builder);
			return result;
		}
		
		/// <summary>
		/// Builds the column for one simple property. u keeps the dotted path, and P is that path
		/// with dots turned into '_', passed through z and j: prefix Address. and property City
		/// give u Address.City and a P built from Address_ and City. The column is a key (s) only
		/// when no Id column is added (base.v false); Q keeps the J flag.
		/// </summary>
		protected internal virtual Uwl b(Uwk model, string tableName, UAN entityType, Uwp property, string namePrefix, string typePrefix, string viewName, string typeName)
		{
			Uwl column = new Uwl();
			this.nameBuilder.N(0);
			this.nameBuilder.nZ(namePrefix).nZ(property.A);
			column.u = this.BuildString(this.nameBuilder);
			this.nameBuilder.N(0);
			this.nameBuilder.nZ(this.z(namePrefix.IndexOf('.') > -1 ? namePrefix.Replace(".", "_") : namePrefix)).nZ(property.A);
			column.P = this.j(this.BuildString(this.nameBuilder));
			column.t = viewName;
			column.s = !base.v && property.J;
			column.Q = property.J;
			column.dys = property.S;
			column.k = tableName;
			column.x = property.I;
			column.M = UJU.w(property.U, drq);
			column.A = null;
			// Stream properties get a fixed description and stay selectable (e), but V and dyv
			// reach slots 30 and 31 as false.
			if (Ic.vs(property.U, "Edm.Stream"))
			{
				column.A = "This field can not be updated directly.";
				column.e = true;
				column.dyv = false;
				column.V = false;
			}
			
			// For a UAJ type whose U lacks 'Edm.', '.Edm.String' is appended, so Ns.Color becomes
			// Ns.Color.Edm.String. GetColumnSize and cE's Edm.String checks then treat it as a
			// string, and dyr fills other:isenumeration.
			if (property.n != null && (property.n is UAJ))
			{
				this.nameBuilder.N(0);
				this.nameBuilder.nZ(typePrefix).nZ(property.U).nZ(property.U.IndexOf("Edm.") == -1 ? ".Edm.String" : "");
				column.S = this.BuildString(this.nameBuilder);
			}
			else
			{
				this.nameBuilder.N(0);
				this.nameBuilder.nZ(typePrefix).nZ(property.U);
				column.S = this.BuildString(this.nameBuilder);
			}
			
			if (property.I)
			{
				column.M = UJU.w("Edm.String", false);
			}
			
			column.Y = false;
			column.O = this.GetColumnSize(column.S, this.columnSize, this.defaultColumnSize, property.c);
			column.B = property.N;
			column.a = property.eam;
			column.j = property.F;
			column.N = !Ic.RX(typeName) ? this.StripNamespace(typeName) : this.StripNamespace(entityType.dxs);
			column.G = entityType.U;
			column.dyq = property.ean;
			if (property.n != null && (property.n is UAJ))
			{
				column.dyr = true;
			}
			
			// References apply only to flattened properties. Entries under 'u.P' with n set are
			// matched to the association end whose q equals p; if the set holding that end's type
			// is another table, that set gives C. Entries under u with k set resolve through
			// FindEntitySet. Every hit appends to J, m and h, comma-separated.
			if (!Ic.RX(namePrefix))
			{
				this.nameBuilder.N(0);
				this.nameBuilder.nZ(column.u).nZ(".").nZ(column.P);
				string qualifiedName = this.BuildString(this.nameBuilder);
				UwQ navigation = null;
				UFF<Uwm> references = entityType.I.U(qualifiedName);
				for (int index = 0; references != null && index < references.j(); index++)
				{
					Uwm reference = references.G(index);
					navigation = reference.dzt;
					if (!Ic.RX(reference.n))
					{
						UAS association = reference.dzs;
						string targetSetName = null;
						string targetTypeName = null;
						foreach (UAH end in association.g)
						{
							if (end.q.Equals(reference.p))
							{
								targetTypeName = end.g;
								break;
							}
							
						}
						
						for (int schemaIndex = 0; schemaIndex < model.j.j() && targetTypeName != null; schemaIndex++)
						{
							UwN schema = model.j.G(schemaIndex);
							if (schema.dzv.ContainsKey(targetTypeName))
							{
								targetSetName = model.j.G(schemaIndex).dzv.U(targetTypeName).v;
								break;
							}
							
						}
						
						if (targetSetName != null && !targetSetName.Equals(column.k))
						{
							this.nameBuilder.N(0);
							this.nameBuilder.nZ("[").nZ(targetSetName).nZ("].[").nZ(reference.r).nZ("]");
							column.C = this.BuildString(this.nameBuilder);
							if (column.J.Length > 0)
							{
								this.nameBuilder.N(0);
								this.nameBuilder.nZ(column.J).nZ(',').nZ(navigation.W);
								column.J = this.BuildString(this.nameBuilder);
								this.nameBuilder.N(0);
								this.nameBuilder.nZ(column.m).nZ(',').nZ(targetSetName);
								column.m = this.BuildString(this.nameBuilder);
								this.nameBuilder.N(0);
								this.nameBuilder.nZ(column.h).nZ(',').nZ(targetSetName);
								column.h = this.BuildString(this.nameBuilder);
							}
							else
							{
								column.J = navigation.W;
								column.m = targetSetName;
								column.h = targetSetName;
							}
							
						}
						
					}
					
				}
				
				references = entityType.I.U(column.u);
				for (int index = 0; references != null && index < references.j(); index++)
				{
					Uwm reference = references.G(index);
					if (!Ic.RX(reference.k))
					{
						navigation = reference.dzt;
						UAb targetSet = this.FindEntitySet(model, navigation, entityType.U);
						if (targetSet != null)
						{
							// C is set here only when exactly one reference exists, so an
							// ambiguous path keeps any earlier C.
							if (references.j() == 1)
							{
								this.nameBuilder.N(0);
								this.nameBuilder.nZ("[").nZ(targetSet.v).nZ("].[").nZ(reference.M).nZ("]");
								column.C = this.BuildString(this.nameBuilder);
							}
							
							if (column.J.Length > 0)
							{
								this.nameBuilder.N(0);
								this.nameBuilder.nZ(column.J).nZ(',').nZ(navigation.W);
								column.J = this.BuildString(this.nameBuilder);
								this.nameBuilder.N(0);
								this.nameBuilder.nZ(column.m).nZ(',').nZ(targetSet.v);
								column.m = this.BuildString(this.nameBuilder);
								this.nameBuilder.N(0);
								this.nameBuilder.nZ(column.h).nZ(',').nZ((object) navigation.T);
								column.h = this.BuildString(this.nameBuilder);
							}
							else
							{
								column.J = navigation.W;
								column.m = targetSet.v;
								column.h = navigation.T ? "true" : "false";
							}
							
						}
						
					}
					
				}
				
			}
			
			// Derived-type columns are read-only and have supportsfilter, supportsorderby and
			// supportsselect written as false. dyw is created even when empty.
			if (this.dtj)
			{
				column.I = true;
				if (column.dyw == null)
				{
					column.dyw = new dmb<string, string>();
				}
				
				column.e = false;
				column.dyv = false;
				column.V = false;
			}
			
			// An OpenType value on the entity type is carried through dyw to the other:opentype
			// slot.
			if (!Ic.RX(entityType.E.U("OpenType")))
			{
				if (column.dyw == null)
				{
					column.dyw = new dmb<string, string>();
				}
				
				column.dyw.U("other:opentype", entityType.E.U("OpenType"));
			}
			
			return column;
		}
		
		/// <summary>
		/// Adds a linked column for one navigation: dsx plus the navigation's W, passed through z
		/// and j, with size 5000 and tagged LINKEDCOLUMN. It is not a key and cannot be filtered,
		/// sorted or selected. The target set comes from navigation.P, then the set's f map, then
		/// FindEntitySet.
		/// </summary>
		public void W(QEt<Uwl> columns, Uwk model, UwQ navigation, string tableName, UAN entityType, UAb entitySet)
		{
			Uwl column = new Uwl();
			column.u = navigation.W;
			column.t = this.ResolveTableName(this.z(tableName));
			this.nameBuilder.N(0);
			this.nameBuilder.nZ(this.dsx).nZ(navigation.W);
			column.P = this.j(this.z(this.nameBuilder.ToString()));
			column.s = false;
			column.dys = navigation.dyc;
			column.k = tableName;
			column.Y = true;
			column.h = navigation.T ? "true" : "false";
			column.S = navigation.f;
			column.M = 16;
			column.A = null;
			column.O = "5000";
			column.m = navigation.P;
			column.W = "LINKEDCOLUMN";
			bool resolved = false;
			if (Ic.RX(column.m) && entitySet != null && entitySet.f.ContainsKey(navigation.W))
			{
				column.m = entitySet.f.U(navigation.W);
				if (!Ic.RX(column.m))
				{
					resolved = true;
				}
				
			}
			
			column.N = this.StripNamespace(entityType.dxs);
			column.G = entityType.U;
			column.x = navigation.T;
			// When navigation.P supplied m, resolved is still false, so FindEntitySet runs and
			// replaces m if it finds a set. If it finds none, m stays and X stays empty, so cE
			// writes NOTEXPOSED to other:childtable.
			if (Ic.RX(column.m) || !resolved)
			{
				UAb targetSet = this.FindEntitySet(model, navigation, column.G);
				if (targetSet != null)
				{
					column.m = targetSet.v;
					resolved = true;
				}
				
			}
			
			if (!Ic.RX(column.m) && resolved)
			{
				column.X = column.m;
			}
			
			column.e = false;
			column.dyv = false;
			column.V = false;
			this.j(model, navigation, entitySet, column);
			if (this.dtj)
			{
				column.I = true;
			}
			
			columns.Add(column);
		}
		
		/// <summary>
		/// Sets a linked column's References value to [table].[column]. The schema whose r equals
		/// navigation.o must hold both the set o.f and the association N. The column name is the
		/// association's dxq.n, or, when that is empty, a key chosen from both ends.
		/// </summary>
		protected internal void j(Uwk model, UwQ navigation, UAb entitySet, Uwl column)
		{
			UwN schema = null;
			foreach (UwN candidate in model.j)
			{
				if (Ic.vs(candidate.r, navigation.o))
				{
					schema = candidate;
					break;
				}
				
			}
			
			string qualifiedName = navigation.o + "." + navigation.f;
			if (schema != null && schema.dzv.ContainsKey(qualifiedName) && schema.dzx.ContainsKey(navigation.N))
			{
				UAb targetSet = schema.dzv.U(qualifiedName);
				UAS association = schema.dzx.U(navigation.N);
				Uwm reference = association.dxq;
				string columnName = reference.n;
				if (Ic.RX(columnName))
				{
					UFF<string> targetKeys = targetSet.K.k;
					string key = null;
					// One target key is used as is. With several target keys, exactly one source
					// key must also be a target key: target keys OrderID and LineNo with source
					// key OrderID give OrderID. If both OrderID and LineNo are source keys, key is
					// null and no reference is written.
					if (targetKeys.j() == 1)
					{
						key = targetKeys.G(0);
					}
					else
					{
						if (entitySet != null && targetKeys.j() > 1)
						{
							UFF<string> sourceKeys = entitySet.K.k;
							for (int index = 0; index < sourceKeys.j(); index++)
							{
								string sourceKey = sourceKeys.G(index);
								if (targetKeys.Contains(sourceKey))
								{
									if (key == null)
									{
										key = sourceKey;
									}
									else
									{
										key = null;
										break;
									}
									
								}
								
							}
							
						}
						
					}
					
					// UFZ.M gets LastIndexOf + 1, which is 0 when the key has no dot.
					if (!Ic.RX(key))
					{
						columnName = UFZ.M(key, key.LastIndexOf(".") + 1);
					}
					
				}
				
				if (!Ic.RX(columnName))
				{
					dEt table = null;
					try
					{
						string targetTableName = targetSet.v;
						// The table name is mapped through S by set name v, then by type name F. A
						// failing lookup (lb) leaves the column without a reference.
						if (this.S.ContainsKey(targetSet.v))
						{
							targetTableName = this.S.U(targetSet.v);
						}
						else
						{
							if (this.S.ContainsKey(targetSet.F))
							{
								targetTableName = this.S.U(targetSet.F);
							}
							
						}
						
						table = Ak.U((Hd) this.drh, UbQ.rn(this.drh, this.drc), UbQ.rc(this.drh, this.drc), targetTableName, true, false);
					}
					catch (lb)
					{
					}
					
					if (table != null)
					{
						column.C = "[" + table.D() + "].[" + columnName + "]";
					}
					
				}
				
			}
			
		}
		
		/// <summary>
		/// Resolves the entity set for a navigation's f. A dotted f replaces namespaceName with its
		/// part before the last dot. Schemas whose r or c equals the namespace are tried with the
		/// bare name, then r.name, then c.name; other schemas only with namespace.name. The first
		/// schema that yields a set wins, and an empty f gives null.
		/// </summary>
		private UAb FindEntitySet(Uwk model, UwQ navigation, string namespaceName)
		{
			UAb result = null;
			if (!Ic.RX(navigation.f))
			{
				string name = navigation.f;
				if (navigation.f.IndexOf('.') > 0)
				{
					namespaceName = UFZ.M(name, 0, name.LastIndexOf('.'));
					name = UFZ.M(name, name.LastIndexOf('.') + 1);
				}
				
				foreach (UwN schema in model.j)
				{
					if (schema.r.Equals(namespaceName) || schema.c.Equals(namespaceName))
					{
						this.nameBuilder.N(0);
						this.nameBuilder.nZ(schema.r).nZ('.').nZ(name);
						if (schema.dzv.ContainsKey(name))
						{
							result = schema.dzv.U(name);
						}
						else
						{
							string qualifiedName = this.BuildString(this.nameBuilder);
							if (schema.dzv.ContainsKey(qualifiedName))
							{
								result = schema.dzv.U(qualifiedName);
							}
							else
							{
								this.nameBuilder.N(0);
								this.nameBuilder.nZ(schema.c).nZ('.').nZ(name);
								qualifiedName = this.BuildString(this.nameBuilder);
								if (schema.dzv.ContainsKey(qualifiedName))
								{
									result = schema.dzv.U(qualifiedName);
								}
								
							}
							
						}
						
					}
					else
					{
						this.nameBuilder.N(0);
						this.nameBuilder.nZ(namespaceName).nZ('.').nZ(name);
						string qualifiedName = this.BuildString(this.nameBuilder);
						if (schema.dzv.ContainsKey(qualifiedName))
						{
							result = schema.dzv.U(qualifiedName);
						}
						
					}
					
					if (result != null)
					{
						break;
					}
					
				}
				
			}
			
			return result;
		}
		
		/// <summary>
		/// Searches the types (dzu) in the same way, but only in schemas whose r or c equals the
		/// namespace. It tries f, namespace.f, r.name and c.name in that order and stops at the
		/// first hit.
		/// </summary>
		private UAN FindEntityType(Uwk model, UwQ navigation, string namespaceName)
		{
			UAN result = null;
			if (!Ic.RX(navigation.f))
			{
				string name = navigation.f;
				if (navigation.f.IndexOf('.') > 0)
				{
					namespaceName = UFZ.M(name, 0, name.LastIndexOf('.'));
					name = UFZ.M(name, name.LastIndexOf('.') + 1);
				}
				
				foreach (UwN schema in model.j)
				{
					if (schema.r.Equals(namespaceName) || schema.c.Equals(namespaceName))
					{
						this.nameBuilder.N(0);
						this.nameBuilder.nZ(namespaceName).nZ('.').nZ(navigation.f);
						string key;
						// keyBuilder holds r.name while nameBuilder holds namespace.f, so both
						// candidates exist at once.
						this.keyBuilder.N(0);
						this.keyBuilder.nZ(schema.r).nZ('.').nZ(name);
						if (schema.dzu.ContainsKey(navigation.f))
						{
							result = schema.dzu.U(navigation.f);
							break;
						}
						
						if (schema.dzu.ContainsKey(key = this.BuildString(this.nameBuilder)))
						{
							result = schema.dzu.U(key);
							break;
						}
						
						if (schema.dzu.ContainsKey(key = this.BuildString(this.keyBuilder)))
						{
							result = schema.dzu.U(key);
							break;
						}
						
						this.nameBuilder.N(0);
						this.nameBuilder.nZ(schema.c).nZ('.').nZ(name);
						if (schema.dzu.ContainsKey(key = this.BuildString(this.nameBuilder)))
						{
							result = schema.dzu.U(key);
							break;
						}
						
					}
					
				}
				
			}
			
			return result;
		}
		
		/// <summary>
		/// UFZ.M gets the index just past the first '.', for example 2 for 'A.B.C'. A name with no
		/// dot, or one starting with a dot, is returned as is; FindEntitySet splits at the last dot
		/// instead.
		/// </summary>
		private string StripNamespace(string name)
		{
			string result;
			if (name.IndexOf('.') > 0)
			{
				result = UFZ.M(name, name.IndexOf('.') + 1);
			}
			else
			{
				result = name;
			}
			
			return result;
		}
		
		protected internal virtual void M(QEt<UlE> items, string name)
		{
		}
		
		/// <summary>
		/// Adds a fixed key column Id that is read-only and not nullable. Because 'id' goes into L,
		/// a model property also named Id is renamed by j, for example to Id2.
		/// </summary>
		private void AddIdColumn(string typeName, string tableName, string namespaceName)
		{
			Uwl column = new Uwl();
			column.u = "EvdeFen.Id";
			column.dys = false;
			column.P = "Id";
			column.s = true;
			column.M = 16;
			column.S = "Edm.String";
			column.I = true;
			column.A = this.Describe("The Id of the Entity.");
			column.N = this.StripNamespace(typeName);
			column.t = this.ResolveTableName(column.k = tableName);
			column.G = namespaceName;
			L.Add("id");
			this.cE(column);
		}
		
		/// <summary>
		/// Adds the fixed Etag column, read-only and with supportsfilter and supportsorderby
		/// written false; 'etag' in L makes j rename a property of that name.
		/// </summary>
		protected internal void N(string typeName, string tableName, string namespaceName)
		{
			Uwl column = new Uwl();
			column.u = "EvdeFen.Etag";
			column.P = "Etag";
			column.M = 16;
			column.S = "Edm.String";
			column.I = true;
			column.V = false;
			column.A = this.Describe("The Etag of the Entity.");
			column.dyv = false;
			column.N = this.StripNamespace(typeName);
			column.t = this.ResolveTableName(column.k = tableName);
			column.G = namespaceName;
			L.Add("etag");
			this.cE(column);
		}
		
		/// <summary>
		/// Adds the ParentReference column, tagged REFERENCECOLUMN; only k adds it, and only when
		/// drf is set.
		/// </summary>
		protected internal void q(string typeName, string tableName, string namespaceName)
		{
			Uwl column = new Uwl();
			column.u = "EvdeFen.ParentReference";
			column.P = "ParentReference";
			column.M = 16;
			column.S = "Edm.String";
			column.I = true;
			column.A = this.Describe("Reference column (Input Only) for bulk inserts.");
			column.dyv = false;
			column.N = this.StripNamespace(typeName);
			column.t = this.ResolveTableName(column.k = tableName);
			column.G = namespaceName;
			column.W = "REFERENCECOLUMN";
			L.Add("parentreference");
			this.cE(column);
		}
		
		/// <summary>
		/// Called for types flagged dxu; the Edm.Stream column is read-only and cannot be filtered,
		/// sorted or selected.
		/// </summary>
		private void AddMediaReadLinkColumn(string typeName, string tableName, string namespaceName)
		{
			Uwl column = new Uwl();
			column.u = "odata.mediareadlink";
			column.P = "MediaReadLink";
			column.M = 16;
			column.S = "Edm.Stream";
			column.I = true;
			column.V = false;
			column.dyv = false;
			column.e = false;
			column.A = this.Describe("This column provides the resource link for this MediaEntity. The link can be consumed through the RequestRawValue stored procedure!");
			column.N = this.StripNamespace(typeName);
			column.t = this.ResolveTableName(column.k = tableName);
			column.G = namespaceName;
			L.Add("mediareadlink");
			this.cE(column);
		}
		
		/// <summary>
		/// Picks the size in this order: ColumnSize, a declared size that passes both Ic checks, 60
		/// for Edm.Time or Edm.TimeOfDay, 36 for Edm.Guid, else DefaultColumnSize or empty. Types
		/// ending in Edm.String are then raised to minimumColumnSize, so 255 with a minimum of 4000
		/// becomes '4000' while larger values stay. A failure there is logged and the size kept.
		/// </summary>
		private string GetColumnSize(string dataType, string configuredSize, string defaultSize, string declaredSize)
		{
			string size = Ic.RX(defaultSize) ? "" : defaultSize;
			if (!Ic.RX(configuredSize))
			{
				size = configuredSize;
			}
			else
			{
				if (!Ic.RX(declaredSize) && Ic.hS(declaredSize))
				{
					size = declaredSize;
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
			
			if (dataType.EndsWith("Edm.String") && !Ic.RX(size))
			{
				try
				{
					int value = Ic.vd(size, 0);
					if (value < minimumColumnSize)
					{
						size = string.Concat(minimumColumnSize);
					}
					
				}
				catch (Exception)
				{
					if (drh.vK() != null)
					{
						drh.vK().O(3, vJ.os, "Could not configure minimum value for column size.", new object[0]);
					}
					
				}
				
			}
			
			return size;
		}
		
		/// <summary>
		/// Adds Filter, DirectURL, HTTPMethod and URLType as read-only pseudo columns when the
		/// pseudocolumns setting contains '*'. Each is checked against L first, so repeated calls
		/// for one table add each only once.
		/// </summary>
		protected internal virtual void f(string typeName, string namespaceName, string tableName)
		{
			string pseudoColumns = drh.vb("pseudocolumns");
			if (!Ic.RX(pseudoColumns) && pseudoColumns.Contains("*"))
			{
				if (!L.Contains("filter"))
				{
					Uwl column = this.CreatePseudoColumn("Filter", typeName, namespaceName);
					column.A = this.Describe("An optional custom filter that can be used instead of the one generated from the Query. Only used when selecting data.");
					column.L = true;
					column.t = this.ResolveTableName(column.k = tableName);
					this.cE(column);
					L.Add(column.P.ToLower());
				}
				
				if (!L.Contains("directurl"))
				{
					Uwl column = this.CreatePseudoColumn("DirectURL", typeName, namespaceName);
					column.A = this.Describe("A direct URL to get data from. Overrides all other inputs and gets data from this URL during a SELECT.");
					column.L = true;
					column.t = this.ResolveTableName(column.k = tableName);
					this.cE(column);
					L.Add(column.P.ToLower());
				}
				
				if (!L.Contains("httpmethod"))
				{
					Uwl column = this.CreatePseudoColumn("HTTPMethod", typeName, namespaceName);
					column.A = this.Describe("The http method to use when executing this request. It is an override for unique circumstances and should not normally need to be set.");
					column.L = true;
					column.t = this.ResolveTableName(column.k = tableName);
					this.cE(column);
					L.Add(column.P.ToLower());
				}
				
				if (!L.Contains("urltype"))
				{
					Uwl column = this.CreatePseudoColumn("URLType", typeName, namespaceName);
					column.A = this.Describe("The type of url being submitted when specifying the directurl. In general this should never be specified.");
					column.L = true;
					column.t = this.ResolveTableName(column.k = tableName);
					this.cE(column);
					L.Add(column.P.ToLower());
				}
				
			}
			
		}
		
		/// <summary>
		/// Makes a name unique within the current table. It may first be decoded (DecodeXMLNames)
		/// and simplified (UseSimpleNames). Compared in lowercase against L, the lowest free suffix
		/// from 2 is appended: with name and name2 taken, Name becomes Name3. The lowercase result
		/// goes into L, so every returned name reserves itself.
		/// </summary>
		protected internal virtual string j(string name)
		{
			if (this.decodeXmlNames)
			{
				name = Ic.pQ(name);
			}
			
			if (dua)
			{
				name = Ic.RB(name);
			}
			
			string lowered = name.ToLower();
			if (L.Contains(lowered))
			{
				for (int suffix = 2; ; suffix++)
				{
					if (!L.Contains(lowered + suffix))
					{
						name = name + suffix;
						lowered = lowered + suffix;
						break;
					}
					
				}
				
			}
			
			L.Add(lowered);
			return name;
		}
		
		/// <summary>
		/// Pseudo columns use the type 'String', without the Edm. prefix, and an empty size.
		/// </summary>
		private Uwl CreatePseudoColumn(string name, string typeName, string namespaceName)
		{
			Uwl column = new Uwl();
			column.u = "EvdeFen." + name;
			column.P = name;
			column.S = "String";
			column.M = 16;
			column.I = true;
			column.N = typeName;
			column.G = namespaceName;
			column.O = "";
			return column;
		}
		
		/// <summary>
		/// Maps an href tail to a table name through dte; names that are not in dte pass through
		/// unchanged.
		/// </summary>
		private string ResolveTableName(string name)
		{
			string result = this.dte.ContainsKey(name) ? this.dte.U(name) : name;
			return result;
		}
		
		/// <summary>
		/// Writes one column into the row from base.S.cv().cY(), at the slots that D() registers,
		/// then calls base.S.cp(). Capacity 39 covers slots 0 to 38. Many flag slots are written in
		/// only one state, such as IsNullable only as false, and s skips values that Ic.RX rejects.
		/// </summary>
		protected internal virtual void cE(Uwl column)
		{
			UFv row = (UFv) base.S.cv().cY();
			if (row.Capacity < 39)
			{
				row.Capacity = 39;
			}
			
			// A table name found in S is swapped for its mapped name before it becomes TableName.
			if (S.ContainsKey(column.t))
			{
				column.t = S.U(column.t);
			}
			
			// Once t has set navigationSchema, that value is the schema; otherwise UbQ.rc is, with
			// column.R as Ic.vQ's second argument.
			string schemaName = !Ic.RX(this.navigationSchema) ? this.navigationSchema : UbQ.rc(drh, drc);
			this.s(0, UbQ.rn(drh, drc), row);
			this.s(1, Ic.vQ(schemaName, column.R), row);
			this.s(2, this.z(column.t), row);
			this.s(3, this.z(column.P), row);
			this.s(4, column.s ? "true" : "false", row);
			if (!column.dys)
			{
				this.s(5, "false", row);
			}
			
			string dataType;
			if (!column.x)
			{
				dataType = UbQ.a(column.M);
				this.s(6, UbQ.a(column.M), row);
			}
			else
			{
				dataType = "string";
				this.s(6, "string", row);
			}
			
			this.s(7, column.I ? "true" : "false", row);
			// ColumnSize is written only for string and binary types.
			if (Ic.vs(dataType, "string") || Ic.vs(dataType, "binary"))
			{
				this.s(8, Ic.Rf(column.O), row);
			}
			
			// NumericScale is empty when a is 0 on a type that is neither Edm.Decimal nor ends in
			// Edm.String. Otherwise it is a when a is not negative, or '0' for Edm.Decimal with a
			// known precision j.
			if (!(column.a != 0 || column.S.Equals("Edm.Decimal") || column.S.EndsWith("Edm.String")))
			{
				this.s(9, "", row);
			}
			else
			{
				if (column.a > -1)
				{
					this.s(9, Ic.RR(column.a), row);
				}
				else
				{
					if (column.S.Equals("Edm.Decimal") && column.j > -1)
					{
						this.s(9, "0", row);
					}
					
				}
				
			}
			
			// NumericPrecision is j when not negative. Otherwise, for Edm.Decimal with a known
			// scale, it is the value typeInfo.Jv gives for M.
			if (column.j > -1)
			{
				this.s(10, Ic.RR(column.j), row);
			}
			else
			{
				if (column.S.Equals("Edm.Decimal") && column.j == -1 && column.a > -1)
				{
					this.s(10, string.Concat(this.typeInfo.Jv(column.M)), row);
				}
				
			}
			
			if (column.A == null)
			{
				column.A = this.Describe("This field is dynamic and maps to the OData column with the same name.");
			}
			
			this.s(11, column.A, row);
			this.s(12, column.C, row);
			this.s(13, column.B ? "true" : "false", row);
			// Entity name and namespace go only into the first row after the table (k) changes,
			// since lastTableName starts empty and then tracks the previous column's table.
			if (!this.lastTableName.Equals(column.k))
			{
				this.s(14, column.N, row);
				this.s(15, column.G, row);
				this.lastTableName = column.k;
			}
			
			this.s(16, column.u, row);
			this.s(17, column.S, row);
			if (this.supportNativeDataType && !Ic.RX(column.S))
			{
				this.s(34, column.S, row);
			}
			
			if (column.Q)
			{
				this.s(18, "true", row);
			}
			
			if (column.Y)
			{
				this.s(19, "true", row);
			}
			
			if (!Ic.RX(column.m))
			{
				this.s(20, column.m, row);
			}
			
			// Slot 22 gets X, or NOTEXPOSED when a target set m exists without X.
			if (!Ic.RX(column.X))
			{
				this.s(21, column.X, row);
				this.s(22, column.X, row);
			}
			else
			{
				if (!Ic.RX(column.m))
				{
					this.s(22, "NOTEXPOSED", row);
				}
				
			}
			
			// other:naviscollection is written unless h matches 'false' under Ic.vs, so a comma
			// list built by b is kept whole.
			if (!Ic.vs(column.h, "false"))
			{
				this.s(23, column.h, row);
			}
			
			if (column.dyr)
			{
				this.s(24, "true", row);
			}
			
			if (column.x)
			{
				this.s(25, "true", row);
			}
			
			if (column.L)
			{
				this.s(26, "true", row);
			}
			
			if (column.dyu)
			{
				this.s(27, "true", row);
			}
			
			if (!Ic.RX(column.f))
			{
				this.s(28, column.f, row);
			}
			
			if (!Ic.RX(column.J))
			{
				this.s(29, column.J, row);
			}
			
			// V, dyv and e are written only when false, into supportsfilter, supportsorderby and
			// supportsselect.
			if (!column.V)
			{
				this.s(30, "false", row);
			}
			
			if (!column.dyv)
			{
				this.s(31, "false", row);
			}
			
			if (!column.e)
			{
				this.s(32, "false", row);
			}
			
			if (column.dyt)
			{
				this.s(33, "true", row);
			}
			
			if (column.dyw != null)
			{
				this.e(column, row);
			}
			
			this.s(37, column.W, row);
			base.S.cp();
		}
		
		/// <summary>
		/// Copies other:opentype, other:truenullable and AlternateKeyGroups from dyw to slots 35,
		/// 36 and 38; cE calls this only when dyw exists.
		/// </summary>
		protected internal virtual void e(Uwl column, UFv row)
		{
			if (column.dyw.U("other:opentype") != null)
			{
				this.s(35, column.dyw.U("other:opentype"), row);
			}
			
			if (column.dyw.U("other:truenullable") != null)
			{
				this.s(36, column.dyw.U("other:truenullable"), row);
			}
			
			if (column.dyw.ContainsKey("AlternateKeyGroups"))
			{
				this.s(38, column.dyw.U("AlternateKeyGroups"), row);
			}
			
		}
		
		/// <summary>
		/// Registers each lowercased metadata name with the slot cE writes for it. A new slot needs
		/// the same number here and in cE's s calls, and must stay below the capacity of 39.
		/// </summary>
		protected internal virtual void D()
		{
			dtf.D("BaseSchemaName".ToLower(), 1);
			dtf.D("BaseCatalogName".ToLower(), 0);
			dtf.D("TableName".ToLower(), 2);
			dtf.D("ColumnName".ToLower(), 3);
			dtf.D("IsKey".ToLower(), 4);
			dtf.D("IsNullable".ToLower(), 5);
			dtf.D("DataTypeName".ToLower(), 6);
			dtf.D("IsReadOnly".ToLower(), 7);
			dtf.D("ColumnSize".ToLower(), 8);
			dtf.D("NumericScale".ToLower(), 9);
			dtf.D("NumericPrecision".ToLower(), 10);
			dtf.D("Description".ToLower(), 11);
			dtf.D("References".ToLower(), 12);
			dtf.D("required".ToLower(), 13);
			dtf.D("other:entityname".ToLower(), 14);
			dtf.D("other:schemanamespace".ToLower(), 15);
			dtf.D("other:internalcolumnname".ToLower(), 16);
			dtf.D("other:internaldatatype".ToLower(), 17);
			dtf.D("other:internalkey".ToLower(), 18);
			dtf.D("other:isnavigation".ToLower(), 19);
			dtf.D("other:navigationentityset".ToLower(), 20);
			dtf.D("other:navgationreftable".ToLower(), 21);
			dtf.D("other:childtable".ToLower(), 22);
			dtf.D("other:naviscollection".ToLower(), 23);
			dtf.D("other:isenumeration".ToLower(), 24);
			dtf.D("other:iscollection".ToLower(), 25);
			dtf.D("ispseudocolumn".ToLower(), 26);
			dtf.D("other:reflectvalue".ToLower(), 27);
			dtf.D("other:parententityset".ToLower(), 28);
			dtf.D("other:navproperty".ToLower(), 29);
			dtf.D("other:supportsfilter".ToLower(), 30);
			dtf.D("other:supportsorderby".ToLower(), 31);
			dtf.D("other:supportsselect".ToLower(), 32);
			dtf.D("other:requiredinselect".ToLower(), 33);
			dtf.D("systemdatatype".ToLower(), 34);
			dtf.D("other:opentype".ToLower(), 35);
			dtf.D("other:truenullable".ToLower(), 36);
			dtf.D("other:odatacolumntype".ToLower(), 37);
			dtf.D("AlternateKeyGroups".ToLower(), 38);
		}
		
		/// <summary>
		/// Past the end of the row, nulls are added until row.y() reaches index and the value is
		/// added after them. With y() at 3 and index 6, three nulls come first. Lower slots go
		/// through row.M. Values that Ic.RX rejects are never written.
		/// </summary>
		protected internal void s(int index, string value, UFv row)
		{
			if (!Ic.RX(value))
			{
				if (index >= row.y())
				{
					while (row.y() < index)
					{
						row.Add(null);
					}
					
					row.Add(value);
				}
				else
				{
					row.M(value, index);
				}
				
			}
			
		}
		
		/// <summary>
		/// Returns null while suppressDescriptions is set, as it is at the start; cE's fallback
		/// description also passes through here.
		/// </summary>
		private string Describe(string description)
		{
			string result = this.suppressDescriptions ? null : description;
			return result;
		}
		
		/// <summary>
		/// Prefix of the linked column names built in W.
		/// </summary>
		protected internal string dsx = "Linked";
		
		protected internal string V = "";
		
		/// <summary>
		/// Takes V when it is empty, and is sent as entityset when it differs from V.
		/// </summary>
		protected internal string dsy = "";
		
		/// <summary>
		/// With dsz also set, AddColumnsForEntitySet runs; with E alone, AddColumnsForTable runs.
		/// If both are empty, k builds every set.
		/// </summary>
		protected internal string E = "";
		
		protected internal string dsz = "";
		
		protected internal QEt<UlE> dta = new QEt<UlE>();
		
		/// <summary>
		/// Lowercase names already taken in the current table or view. j and the fixed columns add
		/// to it, and each pass clears it at the end of a table.
		/// </summary>
		protected internal QEt<string> L = new QEt<string>();
		
		protected internal dmb<string, string> dte = new dmb<string, string>();
		
		/// <summary>
		/// This map, not base.S, holds the real-name mapping; base.S supplies the rows.
		/// </summary>
		protected internal dmb<string, string> S = new dmb<string, string>();
		
		protected internal UFS dtf = new UFS();
		
		/// <summary>
		/// Shared by nearly every method, and N(0) is called on it before each use. A built value
		/// must be read out before any call that may write to it again, as Y does before it
		/// recurses.
		/// </summary>
		private UIU nameBuilder = new UIU();
		
		private UIU keyBuilder = new UIU();
		
		/// <summary>
		/// When set, t adds navigation views and D runs the named-table lookup.
		/// </summary>
		protected internal bool dtg = true;
		
		/// <summary>
		/// Gates the JSON check for dtq and, together with T, the non-key parent columns in G.
		/// </summary>
		protected internal bool dth = true;
		
		protected internal bool dti = true;
		
		/// <summary>
		/// Raised only around I. While set, b marks columns read-only and not queryable, W marks
		/// them read-only, and N skips pseudo columns.
		/// </summary>
		protected internal bool dtj = false;
		
		protected internal bool dtn = false;
		
		protected internal bool T = true;
		
		/// <summary>
		/// Lets N add navigation key columns through k; D may turn it off after the JSON check.
		/// </summary>
		protected internal bool dtq = true;
		
		private string columnSize = "";
		
		private string defaultColumnSize = "";
		
		private bool suppressDescriptions = true;
		
		private string lastTableName = "";
		
		/// <summary>
		/// Source of the decimal precision cE writes when only a scale is known.
		/// </summary>
		private bG typeInfo = new bG(null);
		
		/// <summary>
		/// Applied by j to column names and by t to view names.
		/// </summary>
		protected internal bool dua = false;
		
		private bool decodeXmlNames = false;
		
		/// <summary>
		/// When set, cE also writes the internal type to systemdatatype.
		/// </summary>
		private bool supportNativeDataType = false;
		
		/// <summary>
		/// Lower bound for Edm.String sizes in GetColumnSize; at 0, non-negative sizes are left
		/// unchanged.
		/// </summary>
		private int minimumColumnSize = 0;
		
		/// <summary>
		/// Null until t sets it; from then on cE uses it as the schema for every row.
		/// </summary>
		protected internal string navigationSchema = null;
		
		/// <summary>
		/// When set, D takes the feed path and skips the navigation-key checks.
		/// </summary>
		private bool hasFeedUrl = false;
		
		public Ubw()
		{
		}
	}
	
}
