/*
 * Lists views for an OData connection: callable stored procedures when enabled, and by default one
 * view per navigation property read from the service metadata through Cxi. Rows follow the
 * positions set by InitColumnMap and are written through fej. The field v switches to simple
 * names, and b decides whether navigation views are built.
 */
namespace cao220y {
	using System;
	using System.Windows.Forms;

	internal class Cxt : CuD, tGa {
		protected internal bool v = false;
		protected internal bool J = false;
		protected internal bool b = true;
		private szW columnMap = new szW();

		public string bz() {
			string ret = "";
			return ret;
		}

		public void bG(sns q) {
			k(q);
			D(q);
		}

		public void D(sns context) {
			bool flag = tvk.Wx(context);
			if (!flag) {
				return;
			}

			InitColumnMap();
			context.ml().UU(true);
			context.ml().Um(columnMap);

			bool executeAsSp = d.jw("StoredProceduresAsViews", false);
			if (executeAsSp) {
				AddStoredProcedureViews();
			}

			if (tEv.Un(fek)) {
				fek = q.UK("url");
			}

			// NavigationPropertiesAsViews defaults to true; when it yields false, the key
			// NavigationProperitesAsViews is read as a second chance with a default of false.
			b = d.jw("NavigationPropertiesAsViews", b);
			if (!b) {
				b = d.jw("NavigationProperitesAsViews", false);
			}

			if (b) {
				var reader = new Cxi();
				v = d.jw("UseSimpleNames", false);

				context.sI(reader, q);

				Cjy FileEntry = reader.g();
				AddNavigationViews(FileEntry);
				flag = !tEv.Un(d.sn("_DetectedODataVersion"));
				if (!flag) {
					d.Vz("_DetectedODataVersion", String.Concat(FileEntry.fib));
				}
			}
		}

		private void AddStoredProcedureViews() {
			try {
				DWv[] procedures = d.VX(d.ew(), d.eV(), null);
				foreach (DWv procedure in procedures) {
					// Only procedures that return a collection and take no complex-type input
					// become views; they are marked with executeAsSP set to true.
					bool include = tEv.Au(procedure.cl("other:returnscollection"), false) &&
						!tEv.Au(procedure.cl("other:containsComplexTypeInput"), false);
					if (include) {
						szk row = (szk)fej.ml().@as();
						if (row.Capacity < 9) {
							row.Capacity = 9;
						}

						string name = procedure.W();
						row.Add(d.eV());
						row.Add(d.ew());
						row.Add(this.nu(v ? tEv.UF(name) : name));
						row.Add("false");
						row.Add(name);
						row.Add("");
						row.Add("navigation_set");
						row.Add("VIEW");
						row.Add("true");
						fej.af();
					}
				}
			} catch (Exception ex) {
				// Failures are logged through d.ed() when it is present and then swallowed, so
				// rows already written remain and the navigation views still follow.
				if (d.ed() != null) {
					d.ed().Vt(3, "", tEv.tM(ex));
				}
			}
		}

		private void InitColumnMap() {
			columnMap.S("BaseSchemaName".ToLower(), 0);
			columnMap.S("BaseCatalogName".ToLower(), 1);
			columnMap.S("TableName".ToLower(), 2);
			columnMap.S("TableType".ToLower(), 7);
			// Inserting ParentIsSingle at position 3 shifts real name, href and kind one slot
			// later than in Cxl's map.
			columnMap.S("other:ParentIsSingle".ToLower(), 3);
			columnMap.S("other:TableRealName".ToLower(), 4);
			columnMap.S("other:TableHref".ToLower(), 5);
			columnMap.S("other:TableKind".ToLower(), 6);
			columnMap.S("other:executeAsSP".ToLower(), 8);
		}

		private void AddNavigationViews(Cjy metadata) {
			var builder = new Clx();
			foreach (CRf schema in metadata.d) {
				foreach (CjO Entity in schema.i) {
					foreach (Cjn navigation in Entity.C.A) {
						var row = (szk)fej.ml().@as();
						if (row.Capacity < 8) {
							row.Capacity = 8;
						}

						// The view name joins the entity and navigation names, so Orders with
						// Items gives Orders_Items and an href of fek plus Orders/Items; Y(0)
						// resets the builder before each use.
						builder.Y(0);
						builder.mp(Entity.W).mp("_").mp(navigation.Y);
						var Name = builder.ToString();
						row.Add(CuD.W(d, q));
						row.Add(d.ew());

						row.Add(this.nu(v ? tEv.UF(Name) : Name));
						// ParentIsSingle comes from Entity.Y, and the kind is chosen by
						// navigation.v.
						row.Add(Entity.Y ? "true" : "false");
						row.Add(Name);

						builder.Y(0);
						builder.mp(fek).mp(Entity.W).mp("/").mp(navigation.Y);
						row.Add(builder.ToString());

						row.Add(navigation.v ? "navigation_set" : "navigation_single");
						row.Add("VIEW");
						row.Add("false");

						fej.af();
					}
				}
			}
		}
	}
}
