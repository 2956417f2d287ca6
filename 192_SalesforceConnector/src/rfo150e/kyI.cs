/*
 * Inserts or upserts rows into the table named by the current query. Iu first sets up shared state
 * through d and chooses between the add and upsert operations. It then tries the bulk-job path o
 * when the connection enables it, or the batched temp-table path V otherwise. If neither path
 * takes the call, it fetches column metadata, copies writable input values into the request as
 * "new:" attributes and runs the operation once. Every returned record passes through jN into the
 * shared list L, and the results are then written to the temp result table or published as
 * outputs.
 */
using rcb.util;
using rcb.json;
using System;
using rcb.db;
using rcb.util.ext;

namespace rfo150e
{
	internal class kyI : kyT, aT, yf
	{
		public void Iu(kfZ context)
		{
			// d must run first, because it sets E and l, which every later step reads and writes.
			this.d(context);
			string operationName = "salesforceAddRow";
			kWS languageService = (kWS)this.E.OE("language.service");
			kVh connection = languageService.OC("_connection");
			kVh query = languageService.OC("_query");
			this.l.SetAttr("objectname", query.GetAttr("table"));
			bool isUpsert = false;
			// An explicit externalidcolumn input makes this an upsert keyed on that column;
			// without it, a query flagged IsUpsert upserts keyed on id.
			if (!kIh.ap(context.Oa("externalidcolumn")))
			{
				this.l.SetAttr("externalidcolumn", context.Oa("externalidcolumn"));
				operationName = "salesforceUpsertRow";
				isUpsert = true;
			}
			else
			{
				if (query.GetAttr("IsUpsert").Equals("true"))
				{
					this.l.SetAttr("externalidcolumn", "id");
					operationName = "salesforceUpsertRow";
					isUpsert = true;
				}
			}
			bool bulkHandled = false;
			bool batchHandled = false;
			// Only one multi-row path is tried. Each returns false when the query has no batch
			// type or no temp select table, so a single-row statement falls through to the code
			// below.
			bool useBulkApi = kIh.Z(connection.GetAttr("usebulkapi"), false);
			if (useBulkApi)
			{
				bulkHandled = this.o(operationName, this);
			}
			else
			{
				batchHandled = this.V(operationName, this);
			}
			if (!bulkHandled && !batchHandled)
			{
				kVh input = context.OY();
				kIh.bw(connection, input, false);
				input.SetAttr("query:table", query.GetAttr("table"));
				input.SetAttr("connectionobject", connection.GetAttr("connectionobject"));
				// L is cleared so the column metadata that the describe call pushes back through
				// jN is all the loop reads.
				this.L.Clear();
				((knx)context).fW(new ap(), input, this);
				for (int i = 0; i < this.L.M(); i++)
				{
					kno column = (kno)this.L.g(i);
					// A column is sent if it is neither pseudo nor read-only, or if it is the
					// upsert's external id column (compared case-insensitively), which is sent
					// even when read-only.
					if ((!kIh.Z(column.B("IsPseudoColumn"), false) && !kIh.Z(column.B("IsReadOnly"), false))
						|| (operationName.Equals("salesforceUpsertRow") && this.l.GetAttr("externalidcolumn").ToLower().Equals(column.B("columnname").ToLower())))
					{
						string columnName = column.B("columnName");
						string dataType = column.B("int_dstype").ToLower();
						if (this.E.Oa(columnName) != null)
						{
							string value = this.E.Oa(columnName);
							// Non-empty date and datetime values are parsed and rewritten: a date
							// uses kyT.M (yyyy-MM-dd) and a datetime uses kyT.q, which includes
							// the offset.
							if (!kIh.ap(value) && (dataType.Equals("xsd:date") || dataType.Equals("xsd:datetime")))
							{
								kTu date = kTu.M(value, false, true);
								if (dataType.EndsWith("xsd:datetime"))
								{
									value = date.d(kyT.q);
								}
								else if (dataType.EndsWith("xsd:date"))
								{
									value = date.d(kyT.M);
								}
							}
							this.l.SetAttr("new:" + columnName, value);
							// For upserts, an empty string also sets a "null:" marker, so the
							// operation receives the field flagged as null as well as the empty
							// value.
							if (isUpsert && value != null && value.Equals(""))
							{
								this.l.SetAttr("null:" + columnName, "true");
							}
						}
					}
				}
				this.l.SetAttr("connectionobject", kyp.V(context));
				// L is cleared again so only the operation's results, not the column metadata,
				// reach PublishResult.
				this.L.Clear();
				((knx)context).fW(kyT.c(operationName), this.l, this);
			}
			// Batched results go to the temp result table through w instead of to outputs.
			if (batchHandled)
			{
				this.w(this.L);
				return;
			}
			this.PublishResult(this.L);
		}

		public string Lu()
		{
			kMk info = new kMk();
			info.sm("<rsb:info                     desc='Adds a new entity or set of entities to a given table.'>");
			info.sm("<input name='*'               desc='Inputs may vary for various operations.' />");
			info.sm("<output name='id'             desc='Id of the inserted entity.' />");
			info.sm("<output name='*'              desc='Entities may be returned with additional values.' />");
			info.sm("</rsb:info>");
			return info.ToString();
		}

		/// <summary>
		/// Callback for each record pushed by a called operation. It only appends the record to L,
		/// so callers clear L before each call.
		/// </summary>
		public void jN(kVh record)
		{
			kno result = ((kVJ)record).o();
			this.L.Add(result);
		}

		/// <summary>
		/// Only the first result is published, as id and a success flag; an empty list publishes
		/// nothing.
		/// </summary>
		private void PublishResult(klC results)
		{
			if (results.M() > 0)
			{
				kno result = (kno)results.y(0);
				this.E.Ya("id", result.B("id"));
				this.E.Ya("successs", result.B("sf:success"));
				this.E.OL();
			}
		}

		public kyI()
		{
		}
	}
}
