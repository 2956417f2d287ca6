/*
 * Deletes records from one NetSuite table, or removes entries from lists held by records. LO
 * resolves the table's metadata, takes target rows from the key row or a temporary select table,
 * and picks a processor: record refs for plain deletes, or rebuilt records for list tables, where
 * ClearRemovedValues blanks the entries to remove. A single row is sent directly, optionally
 * through async processors; several rows go to x as a batch. Rows from each call reach LZ and
 * collect in cjp.
 */
using System;

namespace dno150L
{
	class cdT : cdL, Lc, hd
	{
		private cQc command;

		public String tO()
		{
			String result = "";
			return result;
		}

		public void LO(cQc input)
		{
			this.command = input;
			W(input);

			Lc processor = new cui();
			cAu languageService = (cAu)input.qj("language.service");
			cPv query = languageService.qu("_query");
			string tableName = input.qy("table");
			g.SetAttr("tablename", tableName);
			g.SetAttr("connectionobject", cdX.F(input));
			cjp.Clear();

			((cQA)input).ue(new Lv(), g, this);
			// Exactly one table must match; zero or several matches throw.
			if (cjp.g() == 0)
				throw cuN.F("Delete", "A table could not be found that matches {0}.", new object[] { input.qy("tablename") });

			if (cjp.g() > 1)
				throw cuN.F("Delete", "Only one table was requested, yet information for multiple tables was returned when searching for {0}", new object[] { input.qy("tablename") });

			cPv table = (cPv)cjp.T(0);
			tableName = table.GetAttr("tablename");

			if (cwv.T(table.GetAttr("ishidden"), true))
				throw cuN.F("Delete", "The table {0} is currently marked as hidden. To display child tables, set the IncludeChildTables connection property to True.", new object[0]);

			bool isCustomTable = cwv.T(table.GetAttr("iscustomtable"), false);
			String typeId = "";

			// The table row's internal id becomes the typeId of every CustomRecordRef built below.
			if (isCustomTable)
				typeId = ((cPv)cjp.T(0)).GetAttr("internalid");

			g.SetAttr("query:table", tableName);
			cjp.Clear();

			uQ.hl queryType = uQ.b(query);
			cPv[] rows = new cPv[1];
			cPv keyRow = cjq.qP();
			cwv.N(cjq.DZ(), keyRow, false);

			// queryType 0 targets the single key row; otherwise rows come from TempSelectTable.
			if (queryType == 0)
			{
				rows[0] = keyRow;
			}
			else {
				rows = V(query.GetAttr("TempSelectTable"));
			}

			g.SetAttr("limit", query.GetAttr("limit"));

			string namespaceUri = table.GetAttr("namespaceuri");
			String listName = "";

			// Tables with a listname, and custom tables searched by GetList, are handled by cNi,
			// which resends records without the removed entries instead of deleting refs.
			if (!cwv.cb(table.GetAttr("listname")))
			{
				listName = table.GetAttr("listname");
				processor = new cNi();
			}
			else if (isCustomTable && table.GetAttr("searchname").Equals("GetList")) {
				listName = "customValueList";
				processor = new cNi();
			}

			ckQ records = new ckQ();

			if (processor is cui)
			{
				if (isCustomTable)
				{
					for (int i = 0; i < rows.Length; i++)
					{
						string internalId = rows[i].GetAttr("internalid");
						records.Add(string.Format("    <platformMsgs:baseRef internalId=\"{0}\" typeId=\"{1}\" xsi:type=\"platformCore:CustomRecordRef\"/>", internalId, typeId));
					}
				}
				else {
					tableName = table.GetAttr("tablename");
					// Lower-cases the first letter for the RecordRef type, e.g. SalesOrder becomes
					// salesOrder.
					tableName = ckz.c(tableName, 0, 1).ToLower() + ckz.a(tableName, 1);
					for (int i = 0; i < rows.Length; i++)
					{
						string internalId = rows[i].GetAttr("internalid");
						records.Add(string.Format("    <platformMsgs:baseRef internalId=\"{0}\" type=\"{1}\" xsi:type=\"platformCore:RecordRef\"/>", internalId, tableName));
					}
				}
			}
			else {
				if (processor is cNi)
				{
					g.SetAttr("query:table", tableName);
					cjp.Clear();

					((cQA)input).ue(new Li(), g, this);
					ckQ columns = new ckQ();

					for (int i = 0; i < cjp.g(); i++)
						{columns.Add(cjp.T(i));}

					String baseTableName = tableName;

					if (!cwv.cb(listName))
					{
						g.SetAttr("listnames", listName);
						// With a list name, the schema is looked up by the part before the first
						// underscore, e.g. customer_addressbook uses customer.
						if (tableName.IndexOf('_') > -1)
							baseTableName = ckz.c(tableName, 0, tableName.IndexOf('_'));
					}

					cuY schema = null;
					if (isCustomTable)
					{
						schema = p("customList");
					}
					else {
						schema = p(baseTableName);
					}

					ckQ results = new ckQ();
					ckQ removedFields = new ckQ(), internalIds = new ckQ(), values;
					ckG valuesToRemove = new ckG();

					// Custom tables put every valueid under the single key customList; other
					// tables group listid values by record internalid, queuing each distinct
					// internalid once in internalIds.
					for (int i = 0; i < rows.Length; i++)
					{
						if (isCustomTable)
						{
							if (i == 0)
							{
								values = new ckQ();
								valuesToRemove.N("customList", values);
							}
							else {
								values = (ckQ)valuesToRemove.o("customList");
							}

							values.Add(rows[i].GetAttr("valueid"));
						}
						else if (!valuesToRemove.ContainsKey(rows[i].GetAttr("internalid"))) {
							internalIds.Add(rows[i].GetAttr("internalid"));
							values = new ckQ();
							values.Add(rows[i].GetAttr("listid"));

							valuesToRemove.N(rows[i].GetAttr("internalid"), values);
						}
						else {
							values = (ckQ)valuesToRemove.o(rows[i].GetAttr("internalid"));
							values.Add(rows[i].GetAttr("listid"));
						}
					}

					ckG recordMap = this.s(columns, schema, table.GetAttr("tablename"), internalIds, removedFields, (hd)this, listName, isCustomTable);

					// recordMap must hold an entry under every key of valuesToRemove.
					ClearRemovedValues(recordMap, valuesToRemove, removedFields, isCustomTable);
					ckk keys = recordMap.s();

					while (keys.qn())
					{
						string key = (String)keys.qr();
						results.Add(recordMap.o(key));
					}

					records = this.h(columns, schema, results, namespaceUri, isCustomTable ? table.GetAttr("internalid") : "");
				}
			}

			bool useAsync = false;
			if (!cwv.cb(X.GetAttr("useasyncservices")))
			{
				useAsync = cwv.T(X.GetAttr("useasyncservices"), false);
			}

			// With async services, cui becomes cuQ and cNi becomes cNQ, and results go to H
			// instead of WriteResults.
			if (queryType == 0)
			{
				if (useAsync)
				{
					if (processor is cui)
						processor = new cuQ();
					else if (processor is cNi)
						processor = new cNQ();
				}

				g.SetAttr("record#", (String)records.T(0));
				cjp.Clear();

				this.h(processor, input, g, (hd)this);

				if (useAsync)
					H(tableName, true);
				else
					WriteResults();
			}
			else {
				x(tableName, processor, records, (hd)this, true);
			}
		}

		/// <summary>
		/// For custom lists, the first position t whose valueid matches is nulled in valueid and,
		/// where a value exists at t, in value, isInactive and abbreviation. Otherwise each listid
		/// is parsed as a position and every attribute in removedFields is nulled at position - n -
		/// 1; e.g. listids 3 then 5 clear indexes 2 then 3.
		/// </summary>
		private void ClearRemovedValues(ckG records, ckG valuesToRemove, ckQ removedFields, Boolean isCustomList)
		{
			String key;
			ckk keys;
            
			keys = valuesToRemove.s();
			while (keys.qn())
			{
				key = (String)keys.qr();
				ckQ values = (ckQ)valuesToRemove.o(key);
				cPv record = (cPv)records.o(key);

				for (int n = 0; n < values.g(); n++)
				{
					String value = (String)values.T(n);
					if (isCustomList)
					{
						for (int t = 0; t < record.GetAttrCount("valueid"); t++)
						{
							if (value.Equals(record.GetAttr("valueid", t)))
							{
								record.SetAttr("valueid", null, t);
								if (record.GetAttrCount("value") > t)
									record.SetAttr("value", null, t);
								if (record.GetAttrCount("isInactive") > t)
									record.SetAttr("isInactive", null, t);
								if (record.GetAttrCount("abbreviation") > t)
									record.SetAttr("abbreviation", null, t);
								break;
							}
						}
					}
					else {
						String[] attributes = record.ListAttrs(); int position = cwv.cA(value);
						for (int t = 0; t < attributes.Length; t++)
						{
							if (removedFields.Contains(attributes[t].ToLower()))
								record.SetAttr(attributes[t], null, position - n - 1);
						}
					}
				}
			}
		}

		/// <summary>
		/// Copies each collected row into the row from cjq.qS and adds netsuite:internalid when
		/// baseref_internalid is present.
		/// </summary>
		private void WriteResults()
		{
			for (int i = 0; i < cjp.g(); i++)
			{
				cPv result = (cPv)cjp.T(i);
				cQw source = ((cPP)result).W();
				cQw target = ((cPP)cjq.qS()).W();
				target.E(source.J());

				if (!cwv.cb(result.GetAttr("baseref_internalid")))
					command.tt("netsuite:internalid", result.GetAttr("baseref_internalid"));

				command.qt();
			}
        }

        /// <summary>
        /// Collects each delivered row into cjp for LO and WriteResults.
        /// </summary>
        public void LZ(cPv row)
		{
			cjp.Add(row);
		}

		public cdT()
		{
		}
	}
}
