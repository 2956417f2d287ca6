/*
 * Produces the column metadata of one table in two stages. It first reads the table's
 * _internal.rsd script: the row carrying other:isinternal supplies the record name, record type
 * and custom field type, and each other row with a data type is emitted through i, filtered by the
 * key index that LoadKeyIndex builds. It then emits fixed base columns or requests custom field
 * definitions, and each returned row reaches gc, which emits it through E. The fields carry state
 * between these stages, so what gc does depends on which stage set them.
 */
using System;
using System.Web;

namespace dno220A
{
	internal class BiG : BMq, Wl, Gi
	{
		/// <summary>
		/// Table name written on every emitted column, taken from the script's internal row or from
		/// the table descriptor.
		/// </summary>
		private string recordName = null;

		private string appliesToSuffix = null;

		private bool useSoapCustomization = false;

		private bool useScriptIds = true;

		private bool collectingKeys = false;

		/// <summary>
		/// Taken from the first row gc sees during LoadKeyIndex; while it stays null, Yq emits
		/// every script column unfiltered.
		/// </summary>
		private UGq keyIndex = null;

		private UEM<string, string> usedNames = new UEM<string, string>();

		public static string g = "other:internalid";

		public string gS()
		{
			string result = "";
			return result;
		}

		protected override void vx(UJv input)
		{
		}

		public void Yq(UJv input)
		{
			A(input);
			string customFieldType = null;
			string recordType = null;
			bool hasOAuth = !ap.uW(dhv.mc("oauthaccesstokensecret"));
			bool includeCustomFields = dhv.xk(Biy.Q, true);
			// When this clears useScriptIds, E names custom columns through BNS.j and stores their
			// script ids under g.
			if (!dhv.xk(Biy.jQ, true) && dhv.xk("LabelBypass", false))
			{
				useScriptIds = false;
			}
			try
			{
				HC scripts = new HC(dhv, null);
				object script = scripts.y(input.Jt("tablename") + "_internal.rsd");
				if (script != null)
				{
					LoadKeyIndex(input);
					yXR<UHE> rows = scripts.U(scripts.y(input.Jt("tablename") + "_internal.rsd"));
					UGH<UHE> ar = rows.M();
					try
					{
						while (ar.MoveNext())
						{
							UHE row = ar.Current;
							// The internal row only sets the record context and emits nothing; the
							// suffix chosen here is read by gc as the appliesto field, so
							// supportcase gives appliestocase.
							if (!ap.uW(row.JD("other:isinternal")))
							{
								customFieldType = row.JD("other:customfieldtype");
								recordType = row.JD("other:recordtype");
								recordName = row.JD("info:name");
								if (recordName.Equals("calendarevent"))
								{
									appliesToSuffix = "event";
								}
								else if (recordName.Equals("supportcase"))
								{
									appliesToSuffix = "case";
								}
								else if (recordName.Equals("searchcampaign"))
								{
									appliesToSuffix = "campaign";
								}
								else
								{
									appliesToSuffix = recordName;
								}
								continue;
							}
							if (ap.uW(row.JD("info:datatype")))
							{
								continue;
							}
							string columnName = row.JD("info:name");
							// Names are compared in lower case, so a column survives only if
							// keyIndex holds its lower-cased name.
							if (keyIndex == null || keyIndex.ContainsKey(columnName.ToLower()))
							{
								i(recordName, row.JD("info:name"), row.JD("info:description"), row.JD("other:internaltype"), row.JD("info:datatype"), row.JD("info:scale"), row.JD("info:precision"), row.JD("info:columnsize"), ap.Ic(row.JD("info:iskey"), false));
							}
						}
					}
					finally
					{
						if (ar != null)
						{
							((global::System.IDisposable)ar).Dispose();
						}
					}
				}
			}
			catch (System.Exception)
			{
			}
			string body = "";
			bool isCustomList = false;
			// Without a custom field type, custom lists get the fixed columns from s and no
			// request, while other tables get the base columns from b plus a customfield query on
			// the record's internal id.
			if (ap.uW(customFieldType))
			{
				ypq table = CR.s(dhv, input.Jt("tablename"), true);
				string scriptId = table.pm(Biv.s);
				recordName = table.K();
				body = "{\"q\":" + ap.Vy("SELECT fieldvaluetype, name, scriptid FROM customfield WHERE isstored='T' AND recordtype=" + table.pm(Biv.dnh)) + "}";
				if (ap.fA(scriptId, "customlist", true))
				{
					s(recordName);
					isCustomList = true;
				}
				else
				{
					b(recordName);
				}
			}
			else
			{
				if (!includeCustomFields)
				{
					return;
				}
				// ENTITY and EVENT fields come only from the customization request in r; without
				// an OAuth secret they yield no custom columns.
				if ((customFieldType.Equals("ENTITY") || customFieldType.Equals("EVENT")) && hasOAuth)
				{
					r(customFieldType);
					return;
				}
				if (!customFieldType.Equals("ENTITY") && !customFieldType.Equals("EVENT"))
				{
					// Single quotes in the field type are doubled inside the literal, and the
					// record type clause is added only when one was read.
					body = "{\"q\":" + ap.Vy("SELECT fieldvaluetype, name, scriptid FROM customfield WHERE isstored='T' AND fieldtype='" + customFieldType.Replace("'", "''") + "'" + (ap.uW(recordType) ? "" : (" AND recordtype=" + recordType))) + "}";
				}
				else
				{
					return;
				}
			}
			if (!isCustomList)
			{
				BNS.d(this.l, dhv, body);
				// The offset step is the literal 1000, matching pageSize; paging stops on the
				// first response without hasMore or with a count of zero.
				int pageSize = 1000;
				int offset = 0;
				bool more = true;
				while (more)
				{
					this.l.tg("url", BNS.X(dhv.mc(Biy.dlk), pageSize, offset));
					Bip reader = new Bip();
					X(reader, input, this.l, this);
					if (reader.W() && reader.j() > 0)
					{
						offset += 1000;
					}
					else
					{
						more = false;
					}
				}
			}
		}

		/// <summary>
		/// Pages through SELECT * on the table with collectingKeys set, so gc keeps the first row's
		/// key set; later requests pass it as keyindex, which Bip hands to its parser. A failure
		/// ends the loop silently, and collectingKeys is cleared either way.
		/// </summary>
		private void LoadKeyIndex(UJv input)
		{
			// Row budget defaults to 1000 and is capped at 100000.
			int remaining = dhv.xl(Biy.jj, 1000);
			if (remaining > 100000)
			{
				remaining = 100000;
			}
			string body = null;
			Bip reader = new Bip();
			body = "{\"q\":" + ap.Vy("SELECT * FROM " + input.Jt("tablename")) + " }";
			BNS.d(this.l, dhv, body);
			int pageSize = 1000;
			int offset = 0;
			try
			{
				this.l.tg("url", BNS.X(dhv.mc(Biy.dlk), 1000, 0));
				collectingKeys = true;
				while (remaining > 0)
				{
					this.l.tg("url", BNS.X(dhv.mc(Biy.dlk), pageSize, offset));
					if (keyIndex != null)
					{
						input.nH("keyindex", keyIndex);
					}
					X(reader, input, this.l, this);
					if (reader.W() && reader.j() > 0)
					{
						offset += 1000;
						// Each page spends 1000 of the budget: with 2500 it fetches offsets 0,
						// 1000 and 2000, then stops at -500, unless a response ends paging first.
						remaining -= 1000;
					}
					else
					{
						remaining = 0;
					}
				}
			}
			catch (System.Exception)
			{
			}
			collectingKeys = false;
		}

		/// <summary>
		/// Fixed base columns of an ordinary table; only id is a key.
		/// </summary>
		public void b(string table)
		{
			E(table, "id", "The id of the record.", "Integer Number", true, null);
			E(table, "name", "Name of the record.", "string", false, null);
			E(table, "created", "The created date.", "Date/Time", false, null);
			E(table, "lastmodified", "The last modified date.", "Date/Time", false, null);
			E(table, "isinactive", "Indicates if the record is inactive.", "Check Box", false, null);
			E(table, "owner", "The owner id of the record.", "Integer Number", false, null);
		}

		/// <summary>
		/// Fixed columns of a custom list; externalid and id are both keys.
		/// </summary>
		public void s(string table)
		{
			E(table, "externalid", "The external id of the record.", "Integer Number", true, null);
			E(table, "id", "The id of the record.", "Integer Number", true, null);
			E(table, "isinactive", "Indicates if the record is inactive.", "Check Box", false, null);
			E(table, "name", "Name of the record.", "string", false, null);
			E(table, "recordid", "The owner id of the record.", "Integer Number", false, null);
			E(table, "scriptid", "The script id of the record.", "string", false, null);
		}

		/// <summary>
		/// Emits one column unless its field type is excluded; the Currency and Decimal Number
		/// precision and scale are written first so DefaultDecimalPrecision and DefaultDecimalScale
		/// can replace them for any decimal type, as when Currency gets 17 and 5 and then the
		/// configured values.
		/// </summary>
		public void E(string table, string column, string description, string fieldType, bool isKey, string scriptId)
		{
			if (!ap.IO("Document", fieldType) && !ap.IO("_document", fieldType) && !ap.IO("Help", fieldType) && !ap.IO("_help", fieldType) && !ap.IO("Image", fieldType) && !ap.IO("_image", fieldType) && !ap.IO("Inline HTML", fieldType) && !ap.IO("_inlineHTML", fieldType) && !ap.IO("Long Text", fieldType) && !ap.IO("_longText", fieldType) && !ap.IO("Password", fieldType) && !ap.IO("_password", fieldType) && !ap.IO("Rich Text", fieldType) && !ap.IO("_richText", fieldType) && !ap.IO("Time Of Day", fieldType) && !ap.IO("_timeOfDay", fieldType))
			{
				// With script ids off, a field without a script id reserves its lower-case name in
				// usedNames, while one with a script id takes the name BNS.j returns for its
				// description.
				if (!useScriptIds && ap.uW(scriptId))
				{
					usedNames.L(column.ToLower(), "");
				}
				else if (!useScriptIds)
				{
					column = BNS.j(usedNames, description);
				}
				string dataType = P(fieldType);
				q.ne("BaseCatalogName", dhv.Bl());
				q.ne("BaseSchemaName", dhv.Bx());
				q.ne("IsKey", isKey ? "true" : "false");
				q.ne("TableName", table);
				q.ne("ColumnName", column);
				if (!useScriptIds && !ap.uW(scriptId))
				{
					q.ne(g, scriptId);
				}
				q.ne("Description", description);
				q.ne("SystemDataType", dataType);
				if (ap.IO("Currency", fieldType))
				{
					q.ne("NumericPrecision", "17");
					q.ne("NumericScale", "5");
				}
				else if (ap.IO("Decimal Number", fieldType))
				{
					q.ne("NumericPrecision", "20");
					q.ne("NumericScale", "9");
				}
				if (ap.IO(dataType, "decimal"))
				{
					if (!ap.uW(dhv.mc("DefaultDecimalPrecision")))
					{
						q.ne("NumericPrecision", dhv.mc("DefaultDecimalPrecision"));
					}
					if (!ap.uW(dhv.mc("DefaultDecimalScale")))
					{
						q.ne("NumericScale", dhv.mc("DefaultDecimalScale"));
					}
				}
				q.Fx();
			}
		}

		public void i(string table, string column, string description, string internalType, string dataType, string scale, string precision, string columnSize, bool isKey)
		{
			if (!useScriptIds)
			{
				usedNames.L(column.ToLower(), "");
			}
			q.ne("BaseCatalogName", dhv.Bl());
			q.ne("BaseSchemaName", dhv.Bx());
			q.ne("IsKey", isKey ? "true" : "false");
			q.ne("TableName", table);
			q.ne("ColumnName", column);
			q.ne("Description", description);
			q.ne("SystemDataType", dataType);
			if (!ap.uW(scale))
			{
				q.ne("NumericScale", scale);
			}
			if (!ap.uW(precision))
			{
				q.ne("NumericPrecision", precision);
			}
			if (!ap.uW(columnSize))
			{
				q.ne("ColumnSize", columnSize);
			}
			else if (ap.IO("Decimal Number", internalType))
			{
				q.ne("NumericPrecision", "20");
				q.ne("NumericScale", "9");
			}
			if (ap.IO("datetime", internalType))
			{
				q.ne("SystemDataType", internalType);
			}
			if (ap.IO(dataType, "decimal"))
			{
				if (!ap.uW(dhv.mc("DefaultDecimalPrecision")))
				{
					q.ne("NumericPrecision", dhv.mc("DefaultDecimalPrecision"));
				}
				if (!ap.uW(dhv.mc("DefaultDecimalScale")))
				{
					q.ne("NumericScale", dhv.mc("DefaultDecimalScale"));
				}
			}
			q.Fx();
		}

		/// <summary>
		/// While collecting keys this only keeps the first row's key set; in customization mode it
		/// emits stored fields that apply to the record; otherwise it emits a field by name and
		/// fieldvaluetype.
		/// </summary>
		public void gc(UHE row)
		{
			if (collectingKeys)
			{
				if (keyIndex == null)
				{
					keyIndex = (UGq)row.Fe();
				}
				return;
			}
			if (useSoapCustomization)
			{
				// The field name is appliesto plus appliesToSuffix; both it and storevalue are
				// read with ap.Ic defaulting to false.
				if (ap.Ic(row.JD("appliesto" + appliesToSuffix), false) && ap.Ic(row.JD("storevalue"), false))
				{
					E(recordName, row.JD("scriptid").ToLower(), row.JD("label"), row.JD("fieldtype"), false, row.JD("scriptid"));
				}
				return;
			}
			E(recordName, row.JD("scriptid").ToLower(), row.JD("name"), row.JD("fieldvaluetype"), false, row.JD("scriptid"));
		}

		/// <summary>
		/// Maps a field type in label or underscore form to a data type name; anything unmatched
		/// becomes string.
		/// </summary>
		public string P(string fieldType)
		{
			string result = "string";
			if (ap.IO(fieldType, "Check Box") || ap.IO(fieldType, "_checkBox"))
			{
				result = "boolean";
			}
			else if (ap.IO(fieldType, "Currency") || ap.IO(fieldType, "_currency") || ap.IO(fieldType, "Decimal Number") || ap.IO(fieldType, "_decimalNumber"))
			{
				result = "decimal";
			}
			else if (ap.IO(fieldType, "Date") || ap.IO(fieldType, "_date"))
			{
				result = "date";
			}
			else if (ap.IO(fieldType, "Integer Number") || ap.IO(fieldType, "_integerNumber") || ap.IO(fieldType, "List/Record") || ap.IO(fieldType, "_listRecord"))
			{
				result = "int";
			}
			else if (ap.IO(fieldType, "Percent") || ap.IO(fieldType, "_percent"))
			{
				result = "double";
			}
			else if (ap.IO(fieldType, "Date/Time") || ap.IO(fieldType, "_datetime"))
			{
				result = "datetime";
			}
			return result;
		}

		/// <summary>
		/// Sets useSoapCustomization before sending the customization request, so the rows that
		/// reach gc take the appliesto branch.
		/// </summary>
		public void r(string fieldType)
		{
			if (fieldType.Equals("ENTITY"))
			{
				fieldType = "entityCustomField";
			}
			else
			{
				fieldType = "crmCustomField";
			}
			string host = dhv.mc(Biy.dlk);
			if (!ap.uW(host))
			{
				// The host is lower-cased with underscores turned into hyphens, so 123_SB1 becomes
				// 123-sb1 in the web services address.
				host = host.ToLower().Replace('_', '-');
			}
			useSoapCustomization = true;
			this.l.tg("customizationtype", fieldType);
			this.l.tg("includeinactives", "false");
			this.l.tg("webservicesurl", "https://" + host + ".suitetalk.api.netsuite.com");
			X(new BoE(), q, this.l, this);
		}
	}
}
