/*
 * Adds or upserts a row in the query's table. hF first lets T (on bulk connections) or w try the
 * operation. When neither returns true, it reads the table's column metadata through vG into P,
 * builds new:<column> inputs from the request, clears P and runs the chosen operation with this as
 * the callback, so kS collects the result rows in P. SOAP results go to K, and all others go to
 * OutputResult, which emits only the first row.
 */
using System;
using rfo150A;

namespace rfo150A
{
	class aJe : acZ, va, cU
	{
		public void hF(aRy request)
		{
			this.x(request);
			string operation = "salesforceAddRow";
			aHf languageService = (aHf)this.coo.ue("language.service");
			aso connection = languageService.up("_connection");
			aso query = languageService.up("_query");
			this.S.iC("objectname", query.vS("table"));
			bool isUpsert = false;
			// An explicit externalidcolumn input turns the insert into an upsert on that column;
			// otherwise a query whose IsUpsert is "true" upserts on id.
			if (!aBo.iU(request.uN("externalidcolumn")))
			{
				this.S.iC("externalidcolumn", request.uN("externalidcolumn"));
				operation = "salesforceUpsertRow";
				isUpsert = true;
			}
			else if (query.vS("IsUpsert").Equals("true"))
			{
				this.S.iC("externalidcolumn", "id");
				operation = "salesforceUpsertRow";
				isUpsert = true;
			}
			bool handledByBulkApi = false;
			bool handledBySoap = false;
			if (aBo.P(connection.vS("usebulkapi"), false))
			{
				handledByBulkApi = this.T(operation, this);
			}
			else
			{
				handledBySoap = this.w(operation, this);
			}
			if (!(handledByBulkApi || handledBySoap))
			{
				aso columnsInput = request.ug();
				aBo.lf(connection, columnsInput, false);
				columnsInput.iC("query:table", query.vS("table"));
				columnsInput.iC("connectionobject", connection.vS("connectionobject"));
				this.P.Clear();
				((aRI)request).tW(new vG(), columnsInput, this);
				for (int i = 0; i < this.P.l(); i++)
				{
					aRv column = (aRv)this.P.K(i);
					// Pseudo and read-only columns are skipped, except that an upsert keeps the
					// external id column (compared case-insensitively) so its value still reaches
					// the operation.
					bool writable = !aBo.P(column.G("IsPseudoColumn"), false) && !aBo.P(column.G("IsReadOnly"), false);
					if (!writable && !(operation.Equals("salesforceUpsertRow") && base.S.vS("externalidcolumn").ToLower().Equals(column.G("columnname").ToLower())))
					{
						continue;
					}
					string columnName = column.G("columnName");
					string dataType = column.G("int_dstype").ToLower();
					if (this.coo.uN(columnName) != null)
					{
						string value = this.coo.uN(columnName);
						// Non-empty date and datetime values are parsed with aBt.P and rewritten
						// with acZ.W or acZ.con respectively. Other types and empty values pass
						// through unchanged.
						if (!aBo.iU(value) && (dataType.Equals("xsd:date") || dataType.Equals("xsd:datetime")))
						{
							aBt date = aBt.P(value, false, true);
							if (!dataType.EndsWith("xsd:datetime"))
							{
								if (dataType.EndsWith("xsd:date"))
								{
									value = date.R(acZ.W);
								}
							}
							else
							{
								value = date.R(acZ.con);
							}
						}
						base.S.iC(string.Concat("new:", columnName), value);
						// Example: an upsert with Phone set to an empty string sends new:Phone as
						// empty and null:Phone as true, while an insert sends only new:Phone.
						if (isUpsert && value != null && value.Equals(""))
						{
							base.S.iC(string.Concat("null:", columnName), "true");
						}
					}
				}
				base.S.iC("connectionobject", aJa.U(request));
				// Clearing P drops the column metadata rows, so only the operation's own result
				// rows reach K or OutputResult.
				this.P.Clear();
				((aRI)request).tW(acZ.d(operation), base.S, this);
			}
			if (handledBySoap)
			{
				K(this.P);
				return;
			}
			this.OutputResult(this.P);
		}

		public string iF()
		{
			axx info = new axx();
			info.vo("<rsb:info                     desc='Adds a new entity or set of entities to a given table.'>");
			info.vo("<input name='*'               desc='Inputs may vary for various operations.' />");
			info.vo("<output name='id'             desc='Id of the inserted entity.' />");
			info.vo("<output name='*'              desc='Entities may be returned with additional values.' />");
			info.vo("</rsb:info>");
			return info.ToString();
		}

		public void kS(aso row)
		{
			aRv record = ((asB)row).R();
			this.P.Add(record);
		}

		private void OutputResult(aIk results)
		{
			if (results.l() > 0)
			{
				aRv record = (aRv)results.H(0);
				this.coo.gN("id", record.G("id"));
				this.coo.gN("successs", record.G("sf:success"));
				this.coo.ui();
			}
		}
	}
}
