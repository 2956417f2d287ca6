/*
 * Produces column metadata rows for a JSON table. Exec stores catalog and schema names from d,
 * sets up dta, and hands it with this object to a nested VBP or VNs call, whose rows return
 * through FireItem. FireItem stamps each row with the stored names before pushing it. U only maps
 * jsonpath to repeatelements and resolves the URI; R first resolves JSONROWS paths or flattening
 * settings from table definitions.
 */
using System;
using System.Drawing.Imaging;
using System.Xml.Xsl;
using System.Xml.XPath;
using HANDLE = System.IntPtr;

using dwo240f;

namespace dwo240f {
    internal class VLN : VLq, MelmeTro.RSBOperation, MelmeTro.RSBCallback {
		internal string s;
		internal string Q;
 internal static char[] sf;
		public string Info() {
			string s = "";
			return s;
		}
		
		public void Exec(MelmeTro.RSBContext context) {
			Q(context);
			this.s = d.WD();
			this.Q = d.WJ();

			// BackwardsCompatibilityMode true selects U; false or absent selects R.
			bool currentMode = !LA.LS(dta.GetAttr("BackwardsCompatibilityMode"), false);
			if (!currentMode) {
				U(context);
			} else {
				R(context);
                }
			}

public void U(MelmeTro.RSBContext context) {
			dta.SetAttr("getallrepeatelementtags", "TRUE");

			if (!LA.Gh(dta.GetAttr("jsonpath"))) {
				int index = 0;
				string[] paths = LA.oj(dta.GetAttr("jsonpath"), true, ";");
				foreach (var path in paths) {
					dta.SetAttr("repeatelement", path, index);
					index++;
					}
				}

			// The URI is resolved from the tablename input with "JSON,TXT" only when VVI.y accepts
			// the current one; if LA.Gh holds for the result, the old URI stays.
			if (VVI.y(dta.GetAttr("URI"))) {
				string uri = VVI.j(this.A, dta, "JSON,TXT", this.A.GetInput("tablename"));
                if (!LA.Gh(uri)) {
                    dta.SetAttr("URI", uri);
                    }
                }

			A.Call(new VBP(), dta, this);
			}
		
		public void R(MelmeTro.RSBContext context) {
			string tableName = LA.LU(dta.GetAttr("tablename"), "");
			// JSONROWS needs a JSONPath. Definition values replace dta values when the lookup
			// succeeds, and a failed lookup is ignored. jsonformat is forced back to JSONROWS
			// afterwards because the definition may have replaced it.
			if (LA.LU(dta.GetAttr("JSONFormat"), "JSON").ToUpper().Equals("JSONROWS")) {
				if (LA.Gh(dta.GetAttr("JSONPath")))
					throw new MelmeTro.RSBException("JSONSysTableColumns", "A JSONPath value must be specified when using the " + dta.GetAttr("JSONFormat").ToUpper() + " JSONFormat.");
				
				try {
					DJf definition = IO.S(context, tableName, false);
					dta.SetAttr("jsonformat", definition.ML("jsonformat"));
					dta.SetAttr("columnspath", definition.ML("columnspath"));
					dta.SetAttr("columnnamepath", definition.ML("columnnamepath"));
					dta.SetAttr("rowspath", definition.ML("rowspath"));
					dta.SetAttr("rowvaluepath", definition.ML("rowvaluepath"));
					} catch (Exception) {
					}
			
				// Uses the same prefix parsing as VLM, but splits with LA.NS; an unprefixed piece
				// becomes rowspath.
				if (LA.Gh(dta.GetAttr("columnspath"))) {
					string[] paths = LA.NS(dta.GetAttr("jsonpath"), ";");
					foreach (var path in paths) {
						if (path.StartsWith("column:")) {
							dta.SetAttr("columnspath", JqD.H(path, 7));
						} else if (path.StartsWith("columnname:")) {
							dta.SetAttr("columnnamepath", JqD.H(path, 11));
						} else if (path.StartsWith("row:")) {
							dta.SetAttr("rowspath", JqD.H(path, 4));
						} else if (path.StartsWith("rowvalue:")) {
							dta.SetAttr("rowvaluepath", JqD.H(path, 9));
						} else {
							dta.SetAttr("rowspath", path);
							}
						}
					}

				dta.SetAttr("jsonformat", "JSONROWS");

				A.Call(new VNs(), dta, this);
			} else {
				string discoveryUri = dta.GetAttr("metadatadiscoveryuri");

				bool relational = LA.LU(d.Wu("DataModel"), "DOCUMENT").ToUpper().Equals("RELATIONAL");
				string jsonPath = null;
				if (relational) {
					string parentTableName = null;
					string excludePaths = null;
					string parentTablePath = null;

					string parentName = "";
					string childName = "";
					string childPath = "";
					string middlePath = "";

					// The name is cut at its first and last dot; the lookup uses childName when
					// there is one, else the whole name.
					int lastDot = tableName.LastIndexOf('.');
					if (lastDot > 0) {
						childName = JqD.H(tableName, lastDot + 1);
						int firstDot = tableName.IndexOf('.');
						parentName = JqD.Q(tableName, 0, firstDot);
						childPath = JqD.H(tableName, firstDot + 1);
						if (firstDot < lastDot)
							middlePath = JqD.Q(tableName, firstDot + 1, lastDot);
						}

					bool found = false;

					try {
						DJf definition = IO.S(context, LA.Gh(childName) ? tableName : childName, false);
						discoveryUri = definition.ML("metadatadiscoveryuri");
						LA.LS(definition.ML("pusherrorsinresultset"), false);
						jsonPath = definition.ML("jsonpath");
						excludePaths = definition.ML("excludepaths");
						parentTableName = definition.ML("parenttablename");
						parentTablePath = definition.ML("parenttablepath");

						// A found definition supplies the repeatelement directly, each ';' piece
						// of excludepaths as excludecolumnpaths 0, 1 and so on, and its parent
						// settings.
						dta.SetAttr("repeatelement", jsonPath);
						if (!LA.Gh(excludePaths)) {
							string[] excluded = LA.NS(excludePaths, ";");
							for (int i = 0; i < excluded.Length; ++i)
								dta.SetAttr("excludecolumnpaths", excluded[i], i);
							}

						dta.SetAttr("parenttablename", parentTableName);
						dta.SetAttr("parenttablepath", parentTablePath);

						found = true;
					} catch (Exception) {
					}

					// Without a jsonpath but with a parent, the parent definition or the jsonpath
					// attribute gives the path. The discovery URI falls back to uri 0 after p
					// runs, and parenttablepath gets middlePath appended when present.
					if (LA.Gh(jsonPath) && !LA.Gh(parentName)) {

						try {
							DJf definition = IO.S(context, parentName, false);
							discoveryUri = definition.ML("metadatadiscoveryuri");
							LA.LS(definition.ML("pusherrorsinresultset"), false);
							jsonPath = definition.ML("jsonpath");
						} catch (Exception) {}


						if (LA.Gh(jsonPath))
							jsonPath = dta.GetAttr("jsonpath");


						if (LA.Gh(jsonPath))
							throw new MelmeTro.RSBException("JSONGet", "Vertically flattening tables defined in RSD files is not permitted.  A JSONPath must be specified to vertically flatten this table.");

						if (LA.Gh(discoveryUri)) {
							p(A, dta);
							discoveryUri = dta.GetAttr("uri", 0);
							}

						string excludeAttr = VLq.o(dta, discoveryUri);

						string parentPath = VLq.c(dta, jsonPath, excludeAttr, parentName, childPath, LA.LU(d.Wu("DataModel"), "DOCUMENT"));

						dta.SetAttr("parenttablepath", (LA.Gh(middlePath) ? parentPath : (parentPath + "." + middlePath)));
					} else if (!found) {
						return;
						}
				} else {
					string verticalName = "";
					string childPath = "";
					int dot = tableName.IndexOf('.');
					if (dot > 0) {
						verticalName = JqD.Q(tableName, 0, dot);
						childPath = JqD.H(tableName, dot + 1);
						}

					try {
						DJf definition = IO.S(context, LA.Gh(verticalName) ? tableName : verticalName, false);
						discoveryUri = definition.ML("metadatadiscoveryuri");
						LA.LS(definition.ML("pusherrorsinresultset"), false);
						jsonPath = definition.ML("jsonpath");
					} catch (Exception) {}

					if (LA.Gh(jsonPath))
						jsonPath = dta.GetAttr("jsonpath");


					// Document model: the discovery URI falls back to uri 0 after p runs, then
					// VLq.c sets the paths.
					if (LA.Gh(discoveryUri)) {
						p(A, dta);
						discoveryUri = dta.GetAttr("uri", 0);
						}

					string excludeAttr = VLq.o(dta, discoveryUri);

					VLq.c(dta, jsonPath, excludeAttr, verticalName, childPath, LA.LU(d.Wu("DataModel"), "DOCUMENT"));
				}

				// If nothing set a repeatelement, the table cannot be identified and R fails
				// before calling VNs.
				if (dta.GetAttrCount("repeatelement") == 0)
					throw new MelmeTro.RSBException("JSON", "Unable to identify table.  Ensure that the table name and JSONPath are set correctly.");


				// Relational reads whose definition had no discovery URI get the same fallback
				// here, and the result is written as uri.
				if (LA.Gh(discoveryUri)) {
					p(A, dta);
					discoveryUri = dta.GetAttr("uri", 0);
					}

				dta.SetAttr("uri", discoveryUri);

				dta.SetAttr("getallrepeatelementtags", "TRUE");
				A.Call(new VNs(), dta, this);
				}
		}
		
		/// <summary>
		/// Each metadata row gets the catalog and schema names saved in Exec.
		/// </summary>
		public void FireItem(MelmeTro.RSBItem item) {
			A.SetOutput("BaseCatalogName", s);
			A.SetOutput("BaseSchemaName", Q);
			
			A.PushItem();
		}
	}
}
