/*
 * Lists tables: one row per _internal.rsd script, then optionally the active custom lists and
 * custom record types from paged queries whose rows return through gc. AddTable writes each row
 * with TableType VIEW, and usedNames gathers names for BNS.j when script ids are not used. A
 * failure while reading scripts is swallowed, so the query stage still runs.
 */
using System;
using System.Web;

namespace dno220A
{
	internal class Biv : BMq, Wl, Gi
	{
		public static string s = "other:scriptid";

		public static string dnh = "other:internalid";

		private bool useScriptIds = true;

		private UEM<string, string> usedNames = new UEM<string, string>();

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
			// A filter asking for tabletype TABLE returns nothing, because every row here is a
			// VIEW.
			if (E(input.ca()))
			{
				return;
			}
			if (!dhv.xk(Biy.jQ, true) && dhv.xk("LabelBypass", false))
			{
				useScriptIds = false;
			}
			string[] syncTables = ap.TH(ap.ul(BNf.S.N(yHW.SyncTables, "")), ",");
			HC scripts = new HC(dhv, null);
			try
			{
				yXR<UHE> files = scripts.d();
				bool isSyncTable = false;
				// When hidesynctables is on, only scripts with a column named in the SyncTables
				// list are emitted; otherwise every script is.
				bool hideSyncTables = dhv.xk("hidesynctables", false);
				UGH<UHE> ar = files.M();
				try
				{
					while (ar.MoveNext())
					{
						UHE file = ar.Current;
						string fileName = file.JD("rsb:filename").ToLower();
						if (fileName.EndsWith("_internal.rsd"))
						{
							if (hideSyncTables)
							{
								yXR<UHE> columns = scripts.U(scripts.y(fileName));
								UGH<UHE> columnRows = columns.M();
								try
								{
									while (columnRows.MoveNext())
									{
										UHE column = columnRows.Current;
										if (!ap.uW(column.JD("info:name")) && ap.ID(syncTables, column.JD("info:name").ToLower()))
										{
											isSyncTable = true;
											break;
										}
									}
								}
								finally
								{
									if (columnRows != null)
									{
										((global::System.IDisposable)columnRows).Dispose();
									}
								}
							}
							// The table name is the first info:name that ap.uW does not reject,
							// falling back to the file name.
							yXR<UHE> tableInfo = scripts.U(scripts.y(fileName));
							string tableName = null;
							UGH<UHE> infoRows = tableInfo.M();
							try
							{
								while (infoRows.MoveNext())
								{
									UHE info = infoRows.Current;
									if (!ap.uW(info.JD("info:name")))
									{
										tableName = info.JD("info:name");
										break;
									}
								}
							}
							finally
							{
								if (infoRows != null)
								{
									((global::System.IDisposable)infoRows).Dispose();
								}
							}
							// Drops the 13-character _internal.rsd suffix, so account_internal.rsd
							// becomes account.
							fileName = UvU.C(fileName, 0, fileName.Length - 13);
							tableName = ((tableName != null) ? tableName : fileName);
							if (isSyncTable || !hideSyncTables)
							{
								// Script tables are named through BNS.j and carry no script id or
								// internal id.
								AddTable(dhv, q, false, tableName, "The " + tableName + " table.", null, null, usedNames);
								isSyncTable = false;
							}
						}
						// Every file's lower-cased name, trimmed for internal scripts, is recorded
						// in usedNames.
						usedNames.L(fileName, "");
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
			catch (System.Exception)
			{
			}
			string body = "";
			// Custom lists are queried only when Biy.n is set, custom record types unless Biy.U is
			// turned off.
			if (dhv.xk(Biy.n, false))
			{
				body = "{\"q\":" + ap.Vy("SELECT internalid, name, description, scriptid FROM customlist WHERE isinactive = 'F' ORDER BY name ASC") + "}";
				RunQuery(input, body);
			}
			if (dhv.xk(Biy.U, true))
			{
				body = "{\"q\":" + ap.Vy("SELECT internalid, name, description, scriptid FROM customrecordtype WHERE isinactive = 'F' ORDER BY name ASC") + "}";
				RunQuery(input, body);
			}
		}

		/// <summary>
		/// Pages in steps of 1000 until a response lacks hasMore or has a count of zero.
		/// </summary>
		private void RunQuery(UJv input, string body)
		{
			BNS.d(this.l, dhv, body);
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

		public static bool E(UHE filter)
		{
			return (filter.Jq("tabletype") == 1 && ap.IO("TABLE", filter.JD("tabletype"))) ? true : false;
		}

		public void gc(UHE row)
		{
			AddTable(dhv, q, useScriptIds, row.JD("name"), row.JD("description"), row.JD("scriptid"), row.JD("internalid"), usedNames);
		}

		private static void AddTable(lM connection, UJv output, bool useScriptId, string name, string description, string scriptId, string internalId, UEM<string, string> names)
		{
			output.ne("BaseCatalogName", connection.Bl());
			output.ne("BaseSchemaName", connection.Bx());
			// With script ids on, the table is named by its script id; otherwise by the name BNS.j
			// derives from usedNames.
			if (useScriptId)
			{
				output.ne("TableName", scriptId);
			}
			else
			{
				output.ne("TableName", BNS.j(names, name));
			}
			if (!ap.uW(scriptId))
			{
				output.ne(s, scriptId);
			}
			output.ne("TableType", "VIEW");
			output.ne("Description", description);
			output.ne(dnh, internalId);
			output.Fx();
		}
	}
}
