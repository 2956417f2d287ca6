using System;
using System.Data.Odbc;
using System.Security.Cryptography.X509Certificates;

namespace dpp150u {
	internal class MAf : MAr, hT, DP, hP
	{
		MPr responses = new MPr();

		MPb itemColumns = new MPb();

		MPb itemTypes = new MPb();

		MPb lineItemColumns = new MPb();

		MPb lineItemTypes = new MPb();

		Mwv linesXml = new Mwv();

		private hw reader;

		/// <summary>
		/// Once AddLines sets this, the XML callbacks write into linesXml instead of passing values
		/// to base.n. Nothing resets it afterwards.
		/// </summary>
		private bool readingLines = false;

		private string error = "";

		private string elementPath = "";

		private bool inRecord = false;

		/// <summary>
		/// When set, a record is passed on only if its sequence number text matches. When empty,
		/// every record is passed on.
		/// </summary>
		private string subId = "";

		private string sequenceNumber = "";

		private string recordElement;

		public void FM(MvS command) {
			P(command);

			bool summaryOnly = Mbi.Q(cbv.GetAttr("summaryOnly"), false);
			bool isSummaries = Mbi.Q(cbv.GetAttr("issummaries"), false);

			// Without a subkey, a select_summary value turns summaries off. With a subkey, a
			// select_summary_subid value does.
			if (Mbi.IR(command.EF("subkey"))) {
				if (isSummaries && !Mbi.IR(cbw.GetAttr("select_summary")))
					isSummaries = false;
			} else {
				if (!Mbi.IR(cbw.GetAttr("select_summary_subid")))
					isSummaries = false;
			}

			bool isSalesLines = Mbi.Q(cbv.GetAttr("issaleslines"), false);
			bool isJoin = Mbi.Q(cbw.GetAttr("isJoin"), false);
			bool hasGroupBy = !Mbi.IR(cbw.GetAttr("GroupBy"));
			bool hasOrderBy = !Mbi.IR(cbw.GetAttr("OrderBy"));

			if (isJoin || hasGroupBy || hasOrderBy)
				throw new MbS("GROUP BY, ORDER BY, and JOIN are not supported for Dynamics GP.");

			// Both clears make the query below start with an empty responses list.
			responses.Clear();
			Mii[] columns = GetColumns(I);
			MapColumns(columns, itemColumns, itemTypes);

			responses.Clear();
			if (isSummaries || summaryOnly) {
				string criteriaOrder = cbv.GetAttr("criteriaorder");
				cbv.SetAttr("criteria", cbw.GetAttr("criteria_" + criteriaOrder));

				((MvE)command).TD(new MDL(), cbv, this);

				EmitRows();
			} else if (isSalesLines) {

				recordElement = Mwn.t(I, 0, I.Length - 1);
				string documentId = cbw.GetAttr("select_id");

				if (Mbi.IR(documentId))
					throw new MbS("The document Id must be supplied when querying line tables.");

				if (!Mbi.IR(command.EF("subkey"))) {
					subId = cbw.GetAttr("select_subid");
				}

				cbv.SetAttr("id", documentId);

				((MvE)command).TD(new MDk(), cbv, this);

				ReadLines();
			} else {
				cbv.SetAttr("id", cbw.GetAttr("select_id"));

				if (!Mbi.IR(command.EF("subkey"))) {
					subId = cbw.GetAttr("select_subid");
					if (Mbi.IR(subId))
						throw new MbS("The column " + command.EF("subkey") + " must be specified.");

					cbv.SetAttr("subid", subId);
				}

				((MvE)command).TD(new MDk(), cbv, this);

				EmitRows();
			}
		}

		private void ReadLines() {
			Mvf response = (Mvf)responses.f(0);
			string document = response.N("gp:response");

			if (Mbi.IR(document))
				throw new MbS("The response of the table " + I + " is empty or null.");

			reader = new hw(this);
			reader.c(false);
			reader.oW(document);

			// error holds only the last exception caught in a callback, and it is thrown once the
			// document has been parsed.
			if (!Mbi.IR(error))
				throw new MbS(error);
		}

		private void EmitRows() {
			for (int index = 0; index < responses.k(); index++) {
				Mvf response = (Mvf)responses.f(index);

				MPr items = response.a("gp:*");
				for (int itemIndex = 0; itemIndex < items.k(); itemIndex++) {
					string key = items.f(itemIndex).ToString();
					if (itemColumns.ContainsKey(key)) {
						string value = response.N(key);

						string column = itemColumns.Q(key).ToString();
						string type = itemTypes.Q(key).ToString();

						// A Lines-typed item is replaced by the XML built from its nested
						// document. The two special-amount types take their value from a companion
						// item instead: e.g. a CreditLimitType of CreditLimitSpecialAmount stores
						// gp:creditlimit_item.
						if (type.Equals("Lines")) {
							AddLines(column, value);
						} else if (Mwn.e(column, "CreditLimitType") && value.Equals("CreditLimitSpecialAmount")) {
							value = response.N("gp:creditlimit_item");
							base.n.lC(column, value);
						} else if (Mwn.e(column, "MaximumWriteoffType") && value.Equals("MaximumWriteoffSpecialAmount")) {
							value = response.N("gp:maximumwriteoff_item");
							base.n.lC(column, value);
						} else {
							base.n.lC(column, value);
						}
					}
				}

				// rA is called once per response, after all of its items have been passed to lC.
				base.n.rA();
			}
		}

		private void AddLines(string column, string document) {
			string linesTable = I + "Lines";
			// For table Orders, this gives record element OrdersLine and lines table OrdersLines.
			recordElement = I + "Line";
			readingLines = true;

			Mii[] columns = GetColumns(linesTable);
			MapColumns(columns, lineItemColumns, lineItemTypes);

			linesXml = new Mwv();
			// linesXml is replaced here, so the output is <OrdersLines>, then one <Row> per record
			// with one element per mapped column, then the closing tag.
			linesXml.Dn("<").Dn(linesTable).Dn(">");

			reader = new hw(this);
			reader.c(false);
			reader.oW(document);

			linesXml.Dn("</").Dn(linesTable).Dn(">");
			base.n.lC(column, linesXml.ToString());
		}

		private Mii[] GetColumns(string table) {
			Mii columnQuery = base.n.ry();
			columnQuery.SetAttr("connectionobject", MAv.V(base.n));
			columnQuery.SetAttr("query:table", table);

			Mii[] columns = ((MvE)base.n).ly(new hh(), columnQuery);
			return columns;
		}

		public void FA(Mii item) {
			Mvf row = ((Mij)item).m();
			responses.Add(row);
		}

		public string Wi() {
			string result = "";
			return result;
		}

		private void MapColumns(Mii[] columns, MPb names, MPb types) {
			for (int index = 0; index < columns.Length; index++) {
				Mvf column = ((Mij)columns[index]).m();

				string columnName = column.N("columnname");
				string gpItem = column.N("other:gpitem");
				string gpType = column.N("other:gptype");

				// Example: a column CustomerId with no gpitem maps key gp:customerid to
				// CustomerId, with type "".
				if (Mbi.IR(gpItem))
					gpItem = columnName;

				if (Mbi.IR(gpType))
					gpType = "";

				gpItem = gpItem.ToLower();
				names.m("gp:" + gpItem, columnName);
				types.m("gp:" + gpItem, gpType);
			}
		}

		public void FE(byte[] data) {
			try {
				if (inRecord) {
					string text = Mbi.IL(Mbi.Pe(data, "utf-8"));
					// Text is keyed by the whole path below the record element, e.g. Address then
					// City gives gp:address_city.
					string key = "gp:" + elementPath.ToLower();

					if (readingLines) {
						if (lineItemColumns.ContainsKey(key)) {
							string column = lineItemColumns.Q(key).ToString();
							linesXml.Dn("<").Dn(column).Dn(">");
							linesXml.Dn(text);
							linesXml.Dn("</").Dn(column).Dn(">");
						}
					} else {
						if (itemColumns.ContainsKey(key)) {
							// Kept so that U can compare it with subId when the record ends.
							if (key.EndsWith("sequencenumber"))
								sequenceNumber = text;

							string column = itemColumns.Q(key).ToString();
							base.n.lC(column, text);
						}
					}
				}
			} catch (Exception exception) {
				error = Mbi.sR(exception);
			}
		}

		public void B(string uri, string name, string qualifiedName, bool flag) {
			try {
				// Calls with flag set are ignored here and in U.
				if (flag)
					return;

				if (name.Equals(recordElement)) {
					inRecord = true;
					if (readingLines) linesXml.Dn("<Row>");
				} else if (inRecord) {
					if (elementPath.Equals(""))
						elementPath = name;
					else
						elementPath = elementPath + "_" + name;

					int count = reader.Q();

					for (int index = 0; index < count; index++) {
						string attributeName = reader.a(index);
						string attributeValue = reader.u(index);

						// Only the part after the first colon of an attribute value is kept, e.g.
						// "a:Value" becomes "Value". The key adds the attribute name, e.g.
						// gp:address_city_type.
						int colon = attributeValue.IndexOf(":");
						if (colon != -1)
							attributeValue = Mwn.H(attributeValue, colon + 1);

						string key = "gp:" + (elementPath + "_" + attributeName).ToLower();

						if (readingLines) {
							if (lineItemColumns.ContainsKey(key)) {
								string column = lineItemColumns.Q(key).ToString();
								linesXml.Dn("<").Dn(column).Dn(">");
								linesXml.Dn(attributeValue);
								linesXml.Dn("</").Dn(column).Dn(">");
							}
						} else {
							if (itemColumns.ContainsKey(key)) {
								string column = itemColumns.Q(key).ToString();
								base.n.lC(column, attributeValue);
							}
						}
					}
				}
			} catch (Exception exception) {
				error = Mbi.sR(exception);
			}
		}

		public void U(string uri, string name, string qualifiedName, bool flag) {
			if (flag)
				return;

			try {
				if (inRecord) {
					// Ending the record element closes the row. Ending any other element pops it
					// from elementPath, e.g. Address_City closing City leaves Address.
					if (name.Equals(recordElement)) {
						inRecord = false;

						if (readingLines) {
							linesXml.Dn("</Row>");
						} else {
							if (Mbi.IR(subId)) {
								base.n.rA();
							} else {
								// A record whose sequence number differs from subId is dropped by
								// clearing every attribute of base.n.rs(), instead of calling rA.
								if (subId.Equals(sequenceNumber)) {
									base.n.rA();
								} else {
									base.n.rs().ClearAttrs("*");
								}
							}
						}
					} else {
						// Removes the last path segment only.
						if (elementPath.Equals(name))
							elementPath = "";
						else if (elementPath.EndsWith("_" + name, StringComparison.Ordinal))
							elementPath = elementPath.Substring(0, elementPath.Length - name.Length - 1);
					}
				}
			} catch (Exception exception) {
				error = Mbi.sR(exception);
			}
		}

		/// <summary>
		/// The remaining parser callbacks do nothing; element boundaries, attributes and text are
		/// handled in B, U and FE.
		/// </summary>
		public void FD(string value) {
		}

		public void Tz(string name, string value) {
		}

		public void Fi(string value) {
		}

		public void Tp(int index, string value) {
		}

		public void Tq(string name, string[] values) {
		}

		public void Fv(string value) {
		}

		public void FC(string value) {
		}

		public void Fs(string value) {
		}

		public void To(string name, string value) {
		}
	}
}
