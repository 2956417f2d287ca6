using System;

using System.Web;

namespace ck150m
{
	internal class sQK : sMZ, IM, Qv
	{
		private stK input;
		private sQs columns;
		private static sBM<sje> fields;
		private int pushedDataOffset;
		private int pushedLimit;
		
		public void YG(stK stkVar)
		{
			input = stkVar;
			columns = new sQs();
			d(this);

			cdf = new sQF(input);

			sBL columnKeyIndex = new sBL();           // Maps unqualified keys to qualified ones.
			sBL aggregateColumnIndex = new sBL();       // Contains all aggregate columns, mapped to their qualified labels.

			K(input, a);

			if (sOB.A())
			{
				sOB.IC(input, null);
				a.hr("UsePlatformHTTPClient=true");
			}

			string server = input.Fk("server");
			string n1qlQuery = input.Fk("n1qlQuery");                      // The main SQL-like query
			string from = input.Fk("TableName");
			bool flattenObjects = sOB.uC(input.Fk("FlattenObjects"), true);    // If true, flatten nested objects contained in results
			int flattenArrays = sOB.W(input.Fk("FlattenArrays"), -1);     // If > 0, flatten arrays contained in results in to <= this count of arrays

			if (sOB.Kq(from))
			{
				from = GetTableName(n1qlQuery);
			}

			if (n1qlQuery.IndexOf("`" + from + "`") < 0)
			{
				n1qlQuery = n1qlQuery.Replace(from, "`" + from + "`");
			}

			string select = input.Fk("SelectColumns");
			string selectAliases = input.Fk("SelectAliases");
			bool pushSchema = sOB.uC(input.Fk("PushSchema"), false);
			bool pushData = sOB.uC(input.Fk("PushData"), false);
			bool detectDatatypes = sOB.uC(input.Fk("DetectDataTypes"), false);
			int rowScanDepth = sOB.W(input.Fk("RowScanDepth"), 100);
			pushedLimit = sOB.W(input.Fk("Limit"), -1);

			// Issue the SQL:
			try
			{
				a.hO(E(server, fennevel));
				a.U("application/xml");

				cdf.R(true); // Expand nonexistent tags
				cdf.Q('.');

				sBM<sje> results = new sBM<sje>();

				// if schema is being pushed but not the data only limited scanning is being done
				if (pushSchema && !pushData)
				{
					fields = null;

					// Obtain the results for processing the schema
					cdf.W(null, "/results", true);

					// Add the query to the end of the URL
					a.hB(n1qlQuery);

					// Wait until all data has been gathered
					a.hl(a.kH());
					T(input, a);

					results = cdf.R();
					for (int i = 0; i < rowScanDepth && i < results.R(); i++)
					{
						AnalyzeRow(results.g(i), pushData);
					}

					fields = sMZ.y(input, columns, !pushSchema);
				}

				if (pushData)
				{
					pushedDataOffset = sOB.Kf(input.Fk("PushedRows"));

					if (pushSchema && pushedDataOffset == 0)
					{
						bool usedId = false;

						columnKeyIndex = new sBL();             // Maps unqualified keys to qualified ones.

						string[] selectedColumns = sOB.T(select, true, ',');
						string[] selectedAliases = sOB.T(selectAliases, true, ',');
						select = "";
						if ((selectedColumns.Length == selectedAliases.Length && !selectedColumns[0].Equals("*")) || selectedAliases[0].Equals("*"))
						{
							// Generate N1QL SELECT expression to retrieve flattened column data
							for (int i = 0; i < selectedColumns.Length; i++)
							{

								bool isLeaf = (i < selectedAliases.Length && !(selectedAliases[i].Equals("*") ||
									selectedAliases[i].ToLower().Equals(selectedColumns[i].ToLower())));

								if (!select.Equals(""))
								{
									select += ",";
								}

								string columnName = sOB.ro(sOB.rA(selectedColumns[i]));
								string columnAlias = sOB.ro(sOB.rA(selectedAliases[i]));

								int fieldIndex = sMZ.d(fields, columnName);

								if (!usedId && columnName.ToLower().Equals("id"))
								{
									usedId = true;
									selectedColumns[i] = "META(`" + from + "`).id AS id";
								}
								else
								{
									selectedColumns[i] = !isLeaf ? 
										(fieldIndex > -1 ? fields.g(fieldIndex).GetAttr("ColumnName") : sMZ.s(columnName)) : 
										columnName + " AS " + sMZ.P(columnAlias);
								}

								if (columnName.IndexOf("[") == 0 && columnName.IndexOf("]") == (columnName.Length - 1))
								{
									columnName = seP.A(columnName, 1);
									columnName = seP.s(columnName, 0, columnName.Length - 1);
								}

								// Generate a fully qualified key for retrieving columns
								String key = "/results/" + (isLeaf ? (columnAlias.IndexOf("_") < 0 ? columnAlias : seP.A(columnAlias, columnAlias.LastIndexOf(".") + 1)) : (columnName.IndexOf("_") < 0 ? columnName : seP.A(columnName, columnName.LastIndexOf("_") + 1)));

								// Store a link between the generated key and preferred access path
								columnKeyIndex.vv(key, isLeaf ? columnAlias : columnName);

								// Add the current expression to those being selected
								select += selectedColumns[i];
							}

						}
						else
						{
							// We'll just push everything, handling any unhandled flattening locally
							select = seP.s(n1qlQuery, n1qlQuery.IndexOf("SELECT ") + "SELECT ".Length, n1qlQuery.IndexOf(" FROM "));
						}

						// Pushed data detection of columns must be non-recursive
						if (!detectDatatypes && !select.Equals("*"))
						{
							anonymousColumnCount = 0;
							string[] columnSet = sOB.T(select.Replace("`", ""), true, ',');
							for (int i = 0; i < columnSet.Length; i++)
							{
								columns.Add(new sQR(Normalize(columnSet[i]), ""));
							}
						}
						else
						{
							if (!sOB.uC(input.Fk(""), false))
							{
								if (n1qlQuery.IndexOf("LIMIT") > -1 && (pushedLimit == -1 || rowScanDepth < pushedLimit))
								{
									n1qlQuery = seP.s(n1qlQuery, 0, n1qlQuery.IndexOf("LIMIT")) + "LIMIT " + rowScanDepth;
								}
								a.hB(n1qlQuery);
							}
							else
							{
								string n1qlPostfix = seP.A(n1qlQuery, n1qlQuery.IndexOf(string.Concat(" `", from, "` ")) + from.Length + 4);
								if (n1qlPostfix.IndexOf("LIMIT") > -1)
								{
									n1qlPostfix = seP.s(n1qlPostfix, 0, n1qlPostfix.IndexOf("LIMIT"));
								}
								if (n1qlPostfix.IndexOf("OFFSET") > -1)
								{
									n1qlPostfix = seP.s(n1qlPostfix, 0, n1qlPostfix.IndexOf("OFFSET"));
								}
								if (n1qlPostfix.IndexOf("USE KEYS") > -1)
								{
									n1qlPostfix = "";
								}
								string pushedSelect = seP.s(n1qlQuery, 7, n1qlQuery.IndexOf(" FROM"));

								a.hB(sMZ.O(from, pushedSelect, n1qlPostfix, rowScanDepth));
							}

							cdf.W(columnKeyIndex, "/results", true);

							// Wait until all data has been gathered
							a.hl(a.kH());
							T(input, a);

							results = cdf.R();
							for (int i = 0; i < rowScanDepth && i < results.R(); i++)
							{
								AnalyzeRow(results.g(i), pushData, !pushSchema);
							}
						}

						fields = sMZ.y(input, columns, pushSchema);
					}

					columnKeyIndex.Clear();

					cdf = new sQF(input);
					cdf.R(true); // Expand nonexistent tags
					cdf.Q('.');

					foreach (sje result in fields)
					{

						// Create alias links between the generated keys and column definitions for "meta" searching
						String key = result.GetAttr("ColumnName");

						// Check if the key is one of the selected aliases
						if (sMZ.O(sOB.T(selectAliases, true, ','), key, false) > -1)
						{
							String leafKey = result.GetAttr("other:LeafName");
							String defaultKey = result.GetAttr("other:DefaultAlias");

							String fk = "/results/" + (seP.L(leafKey, defaultKey) ? leafKey : defaultKey);

							// Store a link between the aliased key and preferred access path
							columnKeyIndex.vv(fk, key);

							if (sOB.uC(result.GetAttr("other:IsAggregate"), false))
							{
								aggregateColumnIndex.vv(fk, key);
							}
						}
					}


					// Analysis Table Alias Linking
					// ============================
					columnKeyIndex.vv("/metrics/resultCount/", "rows@next");

					// Pass information to the Query object
					cdf.W(aggregateColumnIndex);
					cdf.W(columnKeyIndex, "/results", false);


					// Issue the SQL:

					// Add the query to the end of the URL
					a.hB(n1qlQuery);

					// Wait until all data has been gathered
					a.hl(a.kH());
					T(input, a);

					cdf.C(this);
					cdf.y();

					// Finally push the generated columns through to the main storage class
					sBL oldKeyIndex = new sBL(input.Fv().GetKeyIndex());
					foreach (sje result in fields)
					{
						if (!(oldKeyIndex.ContainsKey(result.GetAttr("ColumnName")) || !oldKeyIndex.ContainsKey(result.GetAttr("ColumnName").ToLower())))
						{
							input.Fv().GetKeyIndex().Add(result.GetAttr("ColumnName"), oldKeyIndex.m(result.GetAttr("ColumnName").ToLower()));
						}
					}
				}

			}
			catch (System.Exception e)
			{
				A(input, a, e);

				throw new sOt(e);
			}

		}

		private string Normalize(string name)
		{
			var columnName = name.Trim();
			if (columnName.IndexOf(" AS ") > -1)
			{
				columnName = seP.A(columnName, columnName.IndexOf(" AS ") + " AS ".Length);
			}
			if (columnName.IndexOf(" ") > -1)
			{
				columnName = seP.A(columnName, columnName.LastIndexOf(" ") + 1);
			}
			if (columnName.IndexOf(".") > -1)
			{
				columnName = seP.A(columnName, columnName.LastIndexOf(".") + 1);
			}

			var isLeaf = IsLeafSelect(columnName);

			if (!isLeaf)
			{
				anonymousColumnCount += 1;
				columnName = "$" + anonymousColumnCount;
			}

			var isComplex = name.IndexOf("[]") > -1 || (name.IndexOf("[") > -1 && name.IndexOf(":") > -1 && name.IndexOf("]") > -1) || name.IndexOf("AGG(") > -1;
			if (isComplex)
			{
				columnName += "[]";
			}

			return columnName;
		}

		private bool IsLeafSelect(string name)
		{
			var charArray = name.ToCharArray();
			foreach (var c in charArray)
			{
				switch (c)
				{
					case '[':
					case ']':
					case '(':
					case ')':
					case ':':
						return false;
				}
			}

			return true;
		}

		private string GetTableName(string n1qlQuery)
		{
			string fs = seP.A(n1qlQuery, n1qlQuery.IndexOf("FROM ") + "FROM ".Length);
			fs = seP.s(fs, 0, fs.IndexOf(" ")).Replace("`", "");
			return fs;
		}

		private void AnalyzeRow(sje e, bool pushData)
		{
			AnalyzeRow(e, pushData, true);
		}

		private void AnalyzeRow(sje e, bool pushData, bool prefix)
		{
			string columnName = input.Fk("TableName");
			string prefixString = prefix ? columnName + "." : "";
			// First analyze the rows, creating columns as needed:
			object[] cols = sMZ.V(e, prefixString + "*");

			// Store any aliases to values that contain period '.' characters
			sBM<string> leafAliases = new sBM<string>();

			foreach (object col in cols)
			{
				string colStr = col.ToString();

				if (pushData && colStr.IndexOf(":") > -1)
				{
					continue;
				}

				String alias = seP.A(colStr, prefixString.Length);
				String value = "";

				bool detectTypes = sOB.uC(input.Fk("detectdatatypes"), true);
				if (!sMZ.Q(e, colStr))
				{
					// Treat any arrays that cannot be directly represented as strings
					alias += "[]";
				}
				else
				{
					e.UseVectorItem(true);
					value = (!detectTypes || sOB.Kq(e.GetAttr(colStr)) ? "" : e.GetAttr(colStr));
				}

				int index = columns.O(alias);
				if (index > -1)
				{
					if (detectTypes) // if schema should be detected
					{
						columns.E(index).x(columns.E(index).i() + "|" + value);
					}
				}
				else
				{
					columns.Q(new sQR(alias, value));
				}

				string strippedAlias = sOB.U(alias, ".[\\d]+.", ".0.");
				if (!strippedAlias.Equals(alias) && leafAliases.IndexOf(strippedAlias) < 0)
				{
					leafAliases.Add(strippedAlias);
				}
			}

			// Second, analyze the nested structures, recursively creating metadata
			foreach (string strippedAlias in leafAliases)
			{
				String normalizedAlias = strippedAlias.Replace(".0.", ".");
				int index = columns.O(normalizedAlias);
				if (index > -1)
				{
					columns.E(index).h(strippedAlias);
				}

			}
		}

		public void Yr(stK z)
		{
			z.Fv().SetAttr("rows@next", "" + (sOB.Kf(z.Fv().GetAttr("rows@next")) + pushedDataOffset) + "|" + pushedLimit);
			z.Fe();
		}

		public string vt()
		{
			string str = V();
			return str;
		}

		protected internal virtual string V()
		{
			string msgInfo = "<rsb:info desc='Gets fields from the specified bucket on the Couchbase server.'>" + sMZ.G + "<input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' /><input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/><input name=Server                desc='The address of the Couchbase server.'/><input name=TableName             desc='The table (bucket) to get the columns (fields) for.' /><input name=n1qlQuery             desc='The N1QL query to use to list the columns.' /><input name=DetectDataTypes       desc='Whether or not to determine data types of columns.' /><input name=RowScanDepth          desc='The number of documents to scan to determine column names.' /><input name=SelectColumns         desc='The columns being selected.' /><input name=PushSchema            desc='Whether or not to push the table schema from results.' /><input name=PushData              desc='Whether or not to push the table data from results.' /><output name=rows@next            desc='The next page token of current result page.' /><output name=*                    desc='Entities may be returned with many values.'/></rsb:info>";
			return msgInfo;
		}

		private int anonymousColumnCount = 0;        // Counter used to name anonymous columns

	}
}
