/*
 * Builds one table-metadata row per REST resource: wC sends a listing request, then for each
 * collected resource name either writes rows from dotted names or sends a per-resource request
 * whose rows are handled in RD. RD has two modes, switched by listingResources: during the first
 * request it records self links, and afterwards it writes main table rows or virtual child tables
 * built from discriminator columns. Child tables found in a row are queued in childTables, written
 * after that row through WriteTable, then cleared. Fields such as isChild, currentResource,
 * canonicalHref, childNames and relations carry state between RD, AddChildTables and the two
 * writers, so their order of setting matters.
 */
using System;
using ks226h;
using ks61;
using ttt33;
using ks82;
using ks92;
using ks95;
using ks161;
using ks189;
using ks187;
using ks188;
using ks199;
using ks210;
using ks217;
using ks225;
using ks234;
using ks238;
using ks240;
using ixberia;

namespace ixberia {
	internal class IHL : IKK, Rs {
		//
		// This is the main entry point of the table list loader
		// @param aURL - connection whose properties and catalog are used
		// @param aRes - container of response information
		// @param aInfo - container of additional information, which is given in the model
		//
		public virtual void wC(jU aURL, GZU aRes, IKF aInfo) {
			// Returns early unless at least one of the two checks on the output holds; in that
			// case no field is set and nothing is written.
			this.output = aInfo.G();
			if (!As.GV(this.output) && !As.GY(this.output)) {
				return;
			}

			this.connection = aURL;
			this.schemaName = this.output.AT("SchemaName");
			// UD, DY and G are empty here; an override runs after the connection and schema name
			// are stored but before the naming options are read.
			UD(this.schemaName);
			
			DY();

			G();

			this.useSimpleNames = aURL.gZ("usesimplenames", false);
			this.includeCustomObjects = aURL.gZ("includeCustomObjects", false);

			// This first request runs while listingResources still has its initial true value, so
			// RD only fills resourceLinks. With the defaults J = true and q = "list", the query is
			// "?metadataMode=list&include=all"; with J false it is "?include=all".
			RN listResTR = IHN.t(this.output, this, "/json/Resources/*/", false);
			IHN.j(aURL, listResTR, IHN.K + (this.J ? "?metadataMode=" + this.q + "&" : "?") + "include=all", true);
			listResTR.Z();

			// From here on RD writes tables instead of collecting links.
			this.listingResources = false;

			this.includeCustomObjects = aURL.gZ("includeCustomObjects", false);
			bool childrenCheck = aURL.gZ("includeCustomChildObjects", false);

			string[] results9 = OG.hN(this.resourceLinks);
			results9 = OG.kg(results9);
			foreach (string cc in results9) {
				// Without the children option, a name goes to the dotted-name branch unless it
				// passes the _c test while custom objects are on; for example, a custom name with
				// includeCustomObjects true takes the per-resource request below instead.
				if (!childrenCheck && (!OG.u(cc, "_c", false) || !this.includeCustomObjects)) {
					string[] sParts = OG.hJ((string) this.s.c(cc), ",");
					// Part 0 is written as a top-level table; every later part is written with
					// isChild set, which adds the parent and child-path fields in
					// WriteResourceTable.
					for (int c0 = 0; c0 < sParts.Length; c0++) {
						if (c0 != 0) {
							this.isChild = true;
						}

						this.WriteResourceTable(sParts[c0]);
						this.isChild = false;
					}
				}
				else {
					// currentResource must be set before the request, because RD, AddChildTables
					// and WriteTable build every path and child key from it.
					this.currentResource = cc;
					IYF extraParams = new IYF();
					// The description annotation is registered under tabledescription, the name RD
					// reads to get the table description.
					extraParams.i("/json/Resources/" + this.currentResource + "/annotations/description", "tabledescription");
					listResTR = IHN.c(this.output, this, "/json/Resources/" + this.currentResource + "/item/links/;/json/Resources/" + this.currentResource + "/children/", false, extraParams);
					IHN.j(aURL, listResTR, this.currentResource + "/" + IHN.K, true);
					listResTR.Z();
				}
			}
		}

		public virtual void UD(string s) {}
		public virtual void DY() {}
		public virtual void G() {}

		//
		// Handles one row of the JSON resource responses
		// @param aRes - ResponseData object of this loader
		//
		public void RD(IIG aRes) {
			IRT resData = aRes.Uh();
			
			if (this.listingResources) {
				string[] cNames = resData.PB("links.href");
				for (int c0 = 0; c0 < cNames.Length; c0++) {
					// Only links named self are used; the next-to-last part of the href is taken
					// as the table name.
					if (OG.YI(resData.fD("links.name", c0), "self")) {
						string[] sParts = OG.hJ(resData.fD(cNames[c0], c0), "/");
						string tableName = sParts[sParts.Length - 2];

						// A name is kept only if it passes the _c test with custom objects enabled
						// or is already a key of s; wC later iterates these names.
						if ((OG.u(tableName, "_c", false) && this.includeCustomObjects) || this.s.ContainsKey(tableName)) {
							this.resourceLinks.i(tableName, resData.fD(cNames[c0], c0));
						}
					}
				}
			}
			else {
				// A row that has any discrColumnType column describes discriminated children and
				// produces no main row; otherwise only a row whose rel is canonical writes the
				// main table.
				string[] discrColumnsResult = OG.kg(FindColumns(resData, "discrColumnType"));
				if (discrColumnsResult.Length > 0) {
					AddChildTables(resData);
				}
				else {
					if (OG.YI(resData.Pg("rel"), "canonical")) {
						this.canonicalHref = resData.Pg("href");
						// When the description is blank, the resource name itself is used as the
						// description.
						string tableType = OG.BU(resData.Pg("tabledescription")) ? this.currentResource : resData.Pg("tabledescription");

						// This is a main table row -----------------------------------------------------------
						WriteTable(this.currentResource, this.canonicalHref, "/json/Resources/" + this.currentResource, tableType);
					}
				}
			}

			this.output.Uh().Pw("*");
			this.output.Uh().PV(new IYF());

			// Child tables queued by AddChildTables for this row are written now, each with
			// isChild set; the value has the form href;attributesPath;childLink.
			IYK keysEnumerator = this.childTables.d();
			while (keysEnumerator.Ds()) {
				this.isChild = true;
				string cKey = (string) keysEnumerator.UZ();
				string[] x = OG.hJ(this.childTables.u(cKey), ";");
				WriteTable(cKey, x[0], "/json/Resources/" + this.currentResource + "/children/" + x[1], x[2]);
			}
			this.isChild = false;

			// Clearing must come after the loop, since WriteTable reads childTables while writing;
			// without it the next row would write these children again.
			this.childTables.Clear();
		}

		//
		// Generate table info from the discriminator type column values
		// @param aResTable - row that represents the table schema
		//
		private void AddChildTables(IRT aResTable) {
			// For each discriminator column, the next-to-last part is the table name, and the last
			// part is swapped first for the description column and then for attributes.
			string[] discValueTerns = OG.kg(FindColumns(aResTable, "discrColumnType"));
			string[] resultCNames = OG.kg(aResTable.PB("*.item.links.*.rel"));
			foreach (string cName in discValueTerns) {
				string[] sParts = OG.hJ(cName, ".");
				string tableName = sParts[sParts.Length-2];
				sParts[sParts.Length-1] = "annotations/description";
				string relation = OG.QS(this.JoinPath(sParts), "/", ".");
				string childTableName = BuildChildName(cName, sParts, discValueTerns);
				string childLink = OG.BU(aResTable.Pg(relation)) ? this.currentResource + childTableName : aResTable.Pg(relation);
				// Parts such as a, b, Foo, attributes are joined by JoinPath into
				// a/b/Foo/attributes, the child path stored in the queue entry.
				sParts[sParts.Length-1] = "attributes";
				foreach (string cRCName in resultCNames) {
					// A child is queued only from a rel column equal to canonical that passes the
					// match test against the table name.
					if (OG.YI(aResTable.Pg(cRCName), "canonical") && OG.i(cRCName, tableName, false)) {
						// Here we go to generate a virtual child table
						if (!(OG.BU(childTableName))) {
							this.childTables.v(this.currentResource + childTableName, aResTable.Pg(this.ToHrefColumn(cRCName)) + ";" + this.JoinPath(sParts) + ";" + childLink);

							// Names and relations exist only when CollectRelations ran, that is
							// for six-part names; they are stored under the child's key and
							// childNames is emptied so the next child starts fresh.
							if (this.childNames.ek() > 0) {
								string fm = OG.kT(this.childNames);
								this.childNamesByTable.i(OG.Bf(this.currentResource + childTableName), fm);
								this.childNames.Clear();

								this.eaw.i(OG.Bf(this.currentResource + childTableName), this.relations.ToString());
								this.relations.d(0);
							}
						}
					}
				}
			}
		}

		//
		// Generate table info for a resource.
		// @param aName table name
		// @param aTRef reference of the table
		// @param aURL link to the resource
		// @param aDescr resource description
		//
		private void WriteTable(string aName, string aTRef, string aURL, string aDescr) {
			string tableName = (OG.Be(IVR.G(aName, 0, 1)) + IVR.K(aName, 1));
			string entityURL = "";
			// When the name is a key of IHN.ebl, four settings are copied from its entry; a
			// non-blank entity URL in it also fixes the items link and sets two flags to true.
			if (IHN.ebl.ContainsKey(OG.Bf(tableName))) {
				string tableKey = OG.Bf(tableName);
				this.output.VY(IHN.ebg, OG.Yn(IHN.ebl.u(tableKey).E, ""));
				this.output.VY(IHN.f, OG.Yn(IHN.ebl.u(tableKey).m, ""));
				this.output.VY(IHN.ebh, OG.Yn(IHN.ebl.u(tableKey).c, ""));
				this.output.VY(IHN.ebi, OG.Yn(IHN.ebl.u(tableKey).f, ""));

				entityURL = OG.Yn(IHN.ebl.u(tableKey).Y, "");
				if (!OG.BU(entityURL)) {
					this.output.VY(IHN.ebe, entityURL);
					this.output.VY(IHN.ebf, "/json/items/;/json");
					this.output.VY(IHN.I, "true");
					this.output.VY(IHN.Q, "true");
				}
			}

			// TABLE only when the name is in IHN.ebl and has no entity URL; a name missing from
			// IHN.ebl, or one that has an entity URL, gives VIEW.
			this.output.VY("TableType", ((IHN.ebl.ContainsKey(OG.Bf(tableName))) && OG.BU(entityURL) ? "TABLE" : "VIEW"));
			// Simple naming is applied after the IHN.ebl lookup, so the lookup uses the full name.
			if (this.useSimpleNames) {
				tableName = OG.BY(tableName);
			}
			this.output.VY("TableName", tableName);
			this.output.VY("BaseCatalogName", this.connection.BZ());
			this.output.VY("BaseSchemaName", this.schemaName);

			if (OG.BU(entityURL)) {
				// Without an entity URL, the base reference trims canonicalHref when
				// childTables.G() is positive, otherwise aTRef.
				this.output.VY(IHN.ebe, this.childTables.G() > 0 ? this.TrimLastSegment(this.canonicalHref) : this.TrimLastSegment(aTRef));
				this.output.VY(IHN.ebf, "/json/items/;" + this.BuildItemsLink(aURL));
			}

			this.output.VY(IHN.m, aURL);
			
			this.output.VY("Description", aDescr);
			this.output.VY(IHN.tS, aName);

			// Child rows also get the parent resource, their queued childTables entry, the parent
			// path and the dotted child path.
			if (this.isChild) {
				this.output.VY(IHN.R, this.currentResource);
				this.output.VY(IHN.g, this.childTables.u(aName));
				this.output.VY(IHN.a, "/json/Resources/" + this.currentResource);
				this.output.VY(IHN.v, this.ChildPath(aURL));

				if (this.childNamesByTable.ContainsKey(OG.Bf(tableName))) {
					this.output.VY(IHN.U, (string) this.childNamesByTable.c(OG.Bf(tableName)));
				}

				if (this.eaw.ContainsKey(OG.Bf(tableName))) {
					this.output.VY(IHN.n, (string) this.eaw.c(OG.Bf(tableName)));
				}
			}

			this.output.Uk();
		}

		//
		// Generate a table info from a dotted resource name
		// @param aName table name of the resource path
		//
		private void WriteResourceTable(string aName) {
			// The first dotted part is the parent resource; it supplies the base reference and,
			// for children, the parent fields.
			string[] sParts = OG.hJ(aName, ".");
			string entityURL = "";
			string tableReference = this.BuildResourceLink(aName);
			string tableName = (OG.Be(IVR.G(aName, 0, 1)) + OG.QS(IVR.K(aName, 1), ".", ""));
			tableName = OG.c(this.n, tableName, true);
			// Every name written in this pass is added to n after being checked against it.
			this.n.Add(tableName);

			if (IHN.ebl.ContainsKey(OG.Bf(tableName))) {
				string tableKey = OG.Bf(tableName);
				this.output.VY(IHN.ebg, OG.Yn(IHN.ebl.u(tableKey).E, ""));
				this.output.VY(IHN.f, OG.Yn(IHN.ebl.u(tableKey).m, ""));
				this.output.VY(IHN.ebh, OG.Yn(IHN.ebl.u(tableKey).c, ""));
				this.output.VY(IHN.ebi, OG.Yn(IHN.ebl.u(tableKey).f, ""));

				entityURL = OG.Yn(IHN.ebl.u(tableKey).Y, "");
				if (!OG.BU(entityURL)) {
					this.output.VY(IHN.ebe, entityURL);
					this.output.VY(IHN.ebf, "/json/items/;/json");
					this.output.VY(IHN.I, "true");
					this.output.VY(IHN.Q, "true");
				}
			}

			this.output.VY("TableType", ((IHN.ebl.ContainsKey(OG.Bf(tableName))) && OG.BU(entityURL) ? "TABLE" : "VIEW"));

			if (this.useSimpleNames) {
				tableName = OG.BY(tableName);
			}

			this.output.VY("TableName", tableName);
			this.output.VY("BaseCatalogName", this.connection.BZ());
			this.output.VY("BaseSchemaName", this.schemaName);

			if (OG.BU(entityURL)) {
				this.output.VY(IHN.ebe, sParts[0]);
				this.output.VY(IHN.ebf, "/json/items/;" + this.BuildItemsLink(tableReference));
			}

			this.output.VY(IHN.m, tableReference);
			this.output.VY(IHN.tS, aName);
			this.output.VY("Description", OG.Be(IVR.G(aName, 0, 1)) + OG.QS(IVR.K(aName, 1), ".", ""));

			if (this.isChild) {
				this.output.VY(IHN.R, sParts[0]);
				this.output.VY(IHN.a, "/json/Resources/" + sParts[0]);
				this.output.VY(IHN.v, this.ChildPath(tableReference));

				if (this.eaw.ContainsKey(OG.Bf(tableName))) {
					this.output.VY(IHN.n, (string) this.eaw.c(OG.Bf(tableName)));
					this.CollectChildNames(OG.Bf(tableName));
					this.output.VY(IHN.U, OG.kT(this.childNames));
					this.childNames.Clear();
				}
			}

			this.output.Uk();
		}

		//
		// Gather the last names of all relations stored for a table
		// @param aTName table name for checking
		//
		private void CollectChildNames(string aTName) {
			// Adds names without a duplicate check, unlike CollectRelations; the caller clears
			// childNames after use.
			if (this.eaw.ContainsKey(aTName)) {
				string[] rootTables = OG.hJ((string) this.eaw.c(aTName), ",");
				foreach (string cTName in rootTables) {
					string[] sParts = OG.hJ(cTName, ".");
					this.childNames.Add(sParts[sParts.Length - 1]);
				}
			}
		}

		//
		// Provide to make a link for a dotted resource name
		// @param aName name of reference
		//
		private string BuildResourceLink(string aName) {
			// Parts A and B give "/json/Resources/A/children/B/", always with a trailing slash.
			string[] sParts = OG.hJ(aName, ".");
			IVq xTRURL = new IVq();
			xTRURL.PD("/json/Resources/");
			for (int c0 = 0; c0 < sParts.Length; c0++) {
				if (c0 != 0) {
					xTRURL.PD("/children/");
				}
				xTRURL.PD(sParts[c0]);
			}
			xTRURL.PD("/");
			return xTRURL.ToString();
		}

		//
		// Makes a link for a child-table request
		// @param aRef resource link of the table
		//
		private string BuildItemsLink(string aRef) {
			IVq aJNRT = new IVq();

			string[] refParts = OG.hJ(aRef, "/");
			// For each children part at index i, appends "/json/items/", then the part after every
			// children part up to i followed by "/items/", then ";". A path
			// A/children/B/children/C gives "/json/items/B/items/;/json/items/B/items/C/items/;"
			// before the final trim.
			for (int c0 = 0; c0 < refParts.Length; c0++) {
				if (OG.YI(refParts[c0], "children")) {
					aJNRT.PD("/json/items/");

					for (int c1 = 0; c1 <= c0; c1++) {
						if (OG.YI(refParts[c1], "children")) {
							aJNRT.PD(refParts[c1 + 1]);
							aJNRT.PD("/items/");
						}
					}

					aJNRT.PD(";");
				}
			}

			if (aJNRT.H() > 0) {
				aJNRT.d(aJNRT.H() - 1);
			}

			return aJNRT.ToString();
		}

		//
		// Provide to make a reference for entity type JSON request
		// @param tR - JSON request
		//
		private string TrimLastSegment(string tR) {
			// Drops the last part and joins the rest with "/", with no trailing separator; parts
			// a, b, c give "a/b", and a single part gives an empty string.
			string[] sParts = OG.hJ(tR, "/");
			IVq xTREntityIReference = new IVq();
			for (int c0 = 0; c0 < sParts.Length - 1; c0++) {
				xTREntityIReference.PD(sParts[c0]);
				if (c0 != sParts.Length - 2) {
					xTREntityIReference.PD("/");
				}
			}
			return xTREntityIReference.ToString();
		}

		private string ToHrefColumn(string columnName) {
			// Swaps the last part for href, so parts x, item, links, 0, rel become
			// x.item.links.0.href, the matching link column.
			string[] parts = OG.hJ(columnName, ".");
			parts[parts.Length - 1] = "href";
			IVq builder = new IVq();
			for (int c0 = 0; c0 < parts.Length; c0++) {
				builder.PD(parts[c0]);
				if (c0 != parts.Length - 1) {
					builder.PD(".");
				}
			}
			return builder.ToString();
		}

		//
		// Searching for discriminator type value in the results
		// @param results - ResponseTable instance
		// @param dcName - column name for checking
		//
		private string[] FindColumns(IRT results, string dcName) {
			// Only column names are inspected, not values; RD treats a non-empty result as a
			// discriminated resource.
			string[] aResPartsNames = results.UX();

			GqI<string> ResultPartNames = new GqI<string>();
			for (int aResPartsName = 0; aResPartsName < aResPartsNames.Length; aResPartsName++) {
				if (OG.i(aResPartsNames[aResPartsName], dcName, false)) {
					ResultPartNames.Add(aResPartsNames[aResPartsName]);
				}
			}

			string[] filteredResultPartName = OG.ks(ResultPartNames);
			return filteredResultPartName;
		}

		private string JoinPath(string[] aParts) {
			IVq aJNRT = new IVq();
			// No leading or trailing separator is added; an empty array gives an empty string.
			for (int c0 = 0; c0 < aParts.Length; c0++) {
				if (c0 != 0) {
					aJNRT.PD("/");
				}
				aJNRT.PD(aParts[c0]);
			}
			return aJNRT.ToString();
		}

		// This method is used in cases where we need to build a custom state table.
		private string BuildChildName(string aName, string[] nameParts, string[] dcnValue) {
			IVq aJNRT = new IVq();

			// Joins parts 0, 2 and 4 with no separator; the odd parts and the replaced last part
			// are skipped.
			for (int c0 = 0; c0 < nameParts.Length; c0++) {
				if (c0 % 2 == 0) {
					aJNRT.PD(nameParts[c0]);
				}
			}

			// Exactly six parts also collect relations; more than six give an empty name, and
			// fewer give the joined name without relations.
			if (nameParts.Length == 6) {
				this.CollectRelations(aName, dcnValue);
			}

			return (nameParts.Length > 6 ? "" : aJNRT.ToString());
		}

		// This method is used in cases where we need to build a custom state table.
		private void CollectRelations(string aName, string[] aDCNValues) {
			aName = OG.QS(aName, "discrColumnType", "");

			foreach (string anDCNValue in aDCNValues) {
				if (OG.i(anDCNValue, aName, true)) {
					string[] sParts = OG.hJ(anDCNValue, ".");
					// Only eight-part columns count; for each one, parts 0, 2, 4 and 6 are each
					// appended followed by a dot, entries are separated by commas, and part 6 is
					// added to childNames once.
					if (sParts.Length == 8) {
						if (this.relations.H() > 0) {
							this.relations.PD(",");
						}

						for (int c0 = 0; c0 < sParts.Length; c0++) {
							if (c0 % 2 == 0) {
								this.relations.PD(sParts[c0]).PD(".");
							}
						}

						if (!this.childNames.Contains(sParts[6])) {
							this.childNames.Add(sParts[6]);
						}

						this.relations.d(this.relations.H() - 1);
					}
				}
			}
		}

		private string ChildPath(string aName) {
			string[] sParts = OG.hJ(aName, "/");
			IVq aJNRT = new IVq();

			// Appends the part after each children part, followed by a dot;
			// A/children/B/children/C gives B.C. before the trailing call.
			for (int c0 = 0; c0 < sParts.Length; c0++) {
				if (OG.YI(sParts[c0], "children")) {
					aJNRT.PD(sParts[c0 + 1]);
					aJNRT.PD(".");
				}
			}
			aJNRT.d(aJNRT.H()-1);

			return aJNRT.ToString();
		}

		protected internal IYF s;
		/// <summary>
		/// Relation text per child key, filled in AddChildTables and read by both writers.
		/// </summary>
		protected internal IYF eaw = new IYF();
		protected internal GqI<string> n = new GqI<string>();
		private IYF resourceLinks = new IYF();
		/// <summary>
		/// Starts true so that the first request in wC only collects links.
		/// </summary>
		private bool listingResources = true;
		private bool useSimpleNames = false;
		private bool isChild = false;
		private bool includeCustomObjects = false;
		/// <summary>
		/// Children queued per row in RD; the key is currentResource plus the child name.
		/// </summary>
		private WNL<string, string> childTables = new WNL<string, string>();
		private GqI<string> childNames = new GqI<string>();
		private IYF childNamesByTable = new IYF();
		/// <summary>
		/// Accumulates across CollectRelations calls until AddChildTables stores it for a child.
		/// </summary>
		private IVq relations = new IVq();
		protected internal string q = "list";
		protected internal bool J = true;

		private IIG output;
		private jU connection;
		private string schemaName;
		private string currentResource;
		private string canonicalHref;
	}
}
