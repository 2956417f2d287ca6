/*
 * Emits one metadata row per table. When the Tables setting is set, its names are emitted
 * directly. Otherwise dxj runs repeatedly, with rows arriving through aF, and
 * lastevaluatedtablename from results.p() is fed back as tablestartname until it comes back blank;
 * after that, every page's tablenames are emitted. Names can be simplified and are made unique
 * ignoring case, while the raw name goes to other:internaltablename.
 */
using System;

namespace dds200F {
	//DynamoExecuteTables
	class DynamoExecuteTables : dnj, pt, iq {
		private jHW results = new jHW();
		private string catalogName = null;
		private string schemaName = null;

		public void ab(joK context) {
			if (Sq.Sv(context)) {
				this.c(context);

				catalogName = ctd.lu();
				schemaName = ctd.lt();

				String c = ctd.lb("Tables");
				if (!nb.bF(c)) {
					String[] tables = nb.pC(c, true);
					bool useSimpleNames = nb.Mq(ctd.lb("UseSimpleNames"), false);
					jHW names = new jHW();
					foreach (string table in tables)
						this.OutputTable(context, useSimpleNames, names, table);
				} else {
					String exclusivestarttablename = "";
					results.Clear();
					// results is cleared once before the loop, so pages accumulate; the exception
					// fires only if the first run adds no row.
					do {
						O(new dxj(), ctc, this);
						if (results.f() > 0)
							exclusivestarttablename = ((jrn)this.results.p()).Sa("lastevaluatedtablename");
						else
							throw dAZ.U("ReturnTablesException", "No tables found. Please check your connection settings.");
						ctc.uX("tablestartname", exclusivestarttablename);
					} while (!nb.bF(exclusivestarttablename));

					OutputTables(context);
				}
			}
		}

		// Output the tables from all listed pages
		public void OutputTables(joK context) {
			bool useSimpleNames = nb.Mq(ctd.lb("UseSimpleNames"), false);
			jHW names = new jHW();
			for (int h = 0; h < this.results.f(); h++) {
				jrn page = (jrn)this.results.L(h);
				for (int j = 0; j < page.Sw("tablenames"); j++) {
					this.OutputTable(context, useSimpleNames, names, page.uG("tablenames", j));
				}
			}

		}

		// Output the tables
		public void OutputTable(joK context, bool useSimpleNames, jHW names, string table) {
			String name = table;
			if (useSimpleNames)
				name = nb.bZ(name);
			// Avoid name conflict
			name = this.MakeUnique(names, name);

			context.wd("tablename", name);
			context.wd("other:internaltablename", table);
			context.wd("pathseparator", "___evdefen___");
			context.wd( "CatalogName",catalogName);
			context.wd("SchemaName",schemaName);
			context.wd("TableType", "TABLE");
			context.VQ();
		}

		/// <summary>
		/// Unlike the column version, this records the chosen name itself: "orders" followed by
		/// "Orders" yields "Orders2".
		/// </summary>
		private String MakeUnique(jHW names, String name) {
			if (names.Contains(name.ToLower())) {
				int e = 2;
				while (true) {
					if (names.Contains(name.ToLower() + e)) {
						e++;
						continue;
					} else {
						name = name + e;
						break;
					}
				}
			}
			names.Add(name.ToLower());
			String s2 = name;
			return s2;
		}

		public string aP() {
			string a = "";
			return a;
		}

		public void aF(jrn a) {
			this.results.Add(a);
		}
	}
}
