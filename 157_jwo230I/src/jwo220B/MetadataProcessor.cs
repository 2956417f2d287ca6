/*
 * Builds the column list for a REST-backed table. It first looks the table up; tables whose u() is
 * "Reports" are handed to ReportMetadataProcessor. For other tables it collects columns in
 * resultColumns through several paged queries, and the shared queryPhase field tells the ql
 * callback which response shape each row has, so every build step sets it before starting its
 * pager. Prompt columns come from the data source record and field columns from the fields
 * listing, with later pages fetched in parallel through AsyncConnectionHandler. A batched field
 * lookup then prunes the columns, and the survivors are sorted and emitted, followed by any
 * effective-date and entry-date prompt columns.
 */
using System;
using System.Web;


using Microsoft.VisualBasic;

namespace jwo220B
{
	#region Class MetadataProcessor

	internal class MetadataProcessor : MYq, Vf, MN
	{
		/// <summary>
		/// Used as the fields listing limit, as the number of field IDs per lookup query, and as
		/// the page size handed to AsyncConnectionHandler.
		/// </summary>
		private const int PageSize = 50;

		private bool splitFieldMap;
		private int maxthreads;
		private int timeout;
		private MoY pager;
		private string filterName;
		private bool getEffectiveAsOfMoment;
		private bool getEntryDate;
		/// <summary>
		/// Selects how ql reads the current response: 0 for the data source record, 1 for the
		/// fields listing, and 2 for the fields listing when splitFieldMap is on.
		/// </summary>
		private int queryPhase;
		private int totalFields;
		private int queryFlags;
		private string tableName = "";
		/// <summary>
		/// Stays -1 unless splitFieldMap is on; in that case it is read from the table's
		/// splitRangeMin setting and applied to the fields URL.
		/// </summary>
		private int splitRangeMin = -1;
		/// <summary>
		/// Filled by ql, funciaddpropbag and the parallel page fetcher, which is given this same
		/// list object. filterFieldMap replaces it with a filtered copy.
		/// </summary>
		private qCC<JID> resultColumns = new qCC<JID>();

		public MetadataProcessor()
		{
		}

		/// <summary>
		/// The steps must run in this order. The data source query supplies the prompt columns and
		/// filterName, and the fields query supplies the field columns; filtering needs all of them
		/// in resultColumns before anything is sorted and emitted.
		/// </summary>
		public void Ux(JGI connection)
		{
			this.WK(connection);
			string schemaName = connection.aM("SchemaName");
			tableName = connection.aM("tablename");
			qaZ tableID = new qaZ("", schemaName, tableName);
			tableID = MoD.p(base.n, tableID);

			qxN[] foundTable = null;

			try
			{
				// Check if the table exists
				foundTable = base.n.qE(tableID.k(), tableID.F(), tableID.R());

				// The not-found exception thrown here is caught just below and rewrapped by MfS.y,
				// so callers only ever see the wrapped form.
				if (foundTable.Length == 0)
				{
					throw MfS.s("", "No table found with table name matching: {0}.", new object[] { tableName });
				}
			}
			catch (System.Exception ex)
			{
				throw MfS.y("", tx.LY(ex), ex, new object[0]);
			}

			// Report tables are handled entirely by ReportMetadataProcessor. The table name
			// reaches it through Q, and nothing after this point runs for them.
			if (foundTable[0].u().Equals("Reports"))
			{
				Q.YD("tablename", tableName);
				connection.tr(new ReportMetadataProcessor(), Q);
				return;
			}

			splitFieldMap = Mra.j(connection);
			maxthreads = tx.Ys(base.n.MN("MaxThreads"), 10);
			timeout = tx.Ys(base.n.MN("Timeout"), 60);
			queryFlags = MoD.T(base.n);

			// In split mode the workdayID and lastFunctionallyUpdated columns are emitted at once,
			// ahead of the sorted set, and phase 2 of ql skips these two aliases in the fields
			// listing.
			if (splitFieldMap)
			{
				splitRangeMin = tx.Ys(foundTable[0].SE("splitRangeMin"), -1);

				buildIntrinsicFieldMap(connection);
			}

			//	build field map by querying rest api for data sources and filters, then loop through the required parameter type data to build additional columns.
			buildFieldMapFromDataSource(connection, foundTable);

			//	build field map = report
			//	get "fields" using FIELDS query.
			buildFieldMapFromFields(connection, foundTable);

			//	filter fieldmap, removing items whose corresponding column are not required
			filterFieldMap(connection);

			// SysTableColumnsColumnComparer puts the key columns first, then required prompts,
			// optional prompts and the rest, each group ordered by lower-cased name.
			JID[] sortedColumns = resultColumns.e();
			tx.jA(sortedColumns, new SysTableColumnsColumnComparer());

			foreach (var item in sortedColumns)
			{
				// Each collected column is copied into a fresh row taken from connection.Nx and
				// emitted with NZ.
				JID column = connection.Nx();
				column.aI(false);
				tx.wz(item, column, false);
				connection.NZ();
			}

			// These prompt columns are emitted after the sorted set and never pass through
			// filterFieldMap.
			if (getEffectiveAsOfMoment)
			{
				addAdditionalColumn(connection, "effectiveAsOfDate");
				addAdditionalColumn(connection, "effectiveAsOfMoment");
			}

			if (getEntryDate)
			{
				addAdditionalColumn(connection, "entryDate");
				addAdditionalColumn(connection, "entryMoment");
			}
		}

		/// <summary>
		/// Reads the data source record with queryPhase 0. The field map flattens the filter alias
		/// and the parameter type and alias arrays under the names that ql and funciaddpropbag
		/// read.
		/// </summary>
		private void buildFieldMapFromDataSource(JGI connection, qxN[] foundTable)
		{
			qCC<string> paths = new qCC<string>();
			paths.Add("/");
			JhN fieldMap = new JhN();
			fieldMap.F("/dataSourceFilters[0]/alias", "filterAlias");
			fieldMap.F("/requiredParameters/type", "requiredParameterTypes");
			fieldMap.F("/requiredParameters/alias", "requiredParameterAliases");
			fieldMap.F("/optionalParameters/type", "optionalParameterTypes");
			fieldMap.F("/optionalParameters/alias", "optionalParameterAliases");
			// The data source ID comes from the table's ID setting, and the URL reaches the pager
			// through Q.
			string url = F() + "/dataSources/" + foundTable[0].SE("ID");

			pager = new MoY();
			queryPhase = 0;
			Q.YD("URL", url);
			try
			{
				pager.k(connection, Q, this, paths, fieldMap, 2);
			}
			catch (System.Exception ex)
			{
				throw MfS.y("", tx.LY(ex), ex, new object[0]);
			}
		}

		private void buildFieldMapFromFields(JGI connection, qxN[] foundTable)
		{
			qCC<string> paths = new qCC<string>();
			paths.Add("/data");
			JhN fieldMap = new JhN();
			fieldMap.F("/total", "@total");

			string url = F() + "/dataSources/" + foundTable[0].SE("ID") + "/fields?limit=" + PageSize;
			if (splitFieldMap)
			{
				url = MoD.Q(url, splitRangeMin);
			}

			// This must be set before the pager starts, because ql consults it for every row.
			queryPhase = splitFieldMap ? 2 : 1;
			Q.YD("URL", url);
			pager = new MoY();
			try
			{
				pager.k(connection, Q, this, paths, fieldMap, 2);
			}
			catch (System.Exception ex)
			{
				throw MfS.y("", tx.LY(ex), ex, new object[0]);
			}

			//	fetch the remaining pages in parallel.
			if (!splitFieldMap && totalFields > PageSize)
			{
				var handler = new AsyncConnectionHandler<int>(maxthreads, timeout, PageSize);
				var query = new SysTableColumnsQueryParameter(base.n.Kq(), tableName, url, resultColumns);
				qCC<int> offsets = new qCC<int>();
				int pageCount = (totalFields + PageSize - 1) / PageSize;
				for (int page = 1; page < pageCount; page++)
				{
					offsets.Add(page * PageSize);
				}
				handler.Process(connection, Q, query, offsets);
			}
		}

		/// <summary>
		/// Looks up every collected field ID in batches built by buildFieldQueryUrls and records,
		/// per alias, whether the field has prompts or a calculation. It then rebuilds
		/// resultColumns with only the columns the rule below allows.
		/// </summary>
		private void filterFieldMap(JGI connection)
		{
			var handler = new AsyncConnectionHandler<string>(maxthreads, timeout, PageSize);
			var query = new AsyncReportFieldQueryParameter();
			qCC<string> urls = buildFieldQueryUrls(queryFlags);
			handler.Process(connection, Q, query, urls);

			qCC<JID> allColumns = resultColumns;
			resultColumns = new qCC<JID>();
			JhG<JID> enumerator = allColumns.p();
			try
			{
				while (enumerator.MoveNext())
				{
					JID column = enumerator.Current;
					string attrName = column.aN("attrname");
					// A column whose attrname passes tx.hB is kept without consulting the lookup.
					bool keep = tx.hB(attrName);
					if (!keep)
					{
						bool isKnown = query.addedFields.ContainsKey(attrName);
						// With bit 4 of queryFlags set, a column is kept only if its alias came
						// back from the lookup and the value e returns for it is true. Without
						// that bit, aliases missing from the lookup are kept as well.
						if ((queryFlags & 4) != 0)
							keep = isKnown && query.addedFields.e(attrName);
						else
							keep = !isKnown || query.addedFields.e(attrName);
					}
					if (keep)
					{
						resultColumns.Add(column);
					}
				}
			}
			finally
			{
				if (enumerator != null)
				{
					((IDisposable)enumerator).Dispose();
				}
			}
		}

		/// <summary>
		/// Builds one data query URL per batch of up to PageSize field IDs; bit 1 of flags adds
		/// calculatedFieldFunction to the selected fields. With 120 usable IDs, batches are flushed
		/// when the 51st and 101st columns arrive, giving URLs for 50, 50 and 20 IDs. Columns whose
		/// ID fails the guard are skipped and not counted.
		/// </summary>
		private qCC<string> buildFieldQueryUrls(int flags)
		{
			int count = 0;
			JEM ids = new JEM();
			qCC<string> urls = new qCC<string>();
			string sql = (flags & 1) != 0 ? "SELECT WQLAlias, built_InPrompts, calculatedFieldFunction FROM allFields WHERE field in ({0})" : "SELECT WQLAlias, built_InPrompts FROM allFields WHERE field in ({0})";
			string query;
			JhG<JID> enumerator = resultColumns.p();
			try
			{
				while (enumerator.MoveNext())
				{
					JID column = enumerator.Current;
					// The check runs before the current column is added, so a full batch is
					// flushed only when another column arrives. The last batch is flushed after
					// the loop.
					if (count == PageSize)
					{
						query = tx.jp(sql, ids.ToString());
						// The SQL text goes through tx.hh before it is placed in the query string.
						urls.Add(F() + "/data?limit=" + PageSize + "&query=" + tx.hh(query));
						ids.s(0);
						count = 0;
					}

					string id = column.aN("ID");
					if (!tx.hB(id))
					{
						if (ids.j() > 0)
						{
							ids.NY(",");
						}
						ids.NY(id);
						count++;
					}
				}
			}
			finally
			{
				if (enumerator != null)
				{
					((IDisposable)enumerator).Dispose();
				}
			}

			if (ids.j() > 0)
			{
				query = tx.jp(sql, ids.ToString());
				urls.Add(F() + "/data?limit=" + PageSize + "&query=" + tx.hh(query));
			}

			return urls;
		}

		/// <summary>
		/// Emits the two intrinsic columns directly on the connection, with workdayID marked as
		/// key; it is only called in split mode.
		/// </summary>
		private void buildIntrinsicFieldMap(JGI connection)
		{
			{
				var withBlock = connection.Nx();
				withBlock.YD("TableName", tableName);
				withBlock.YD("ColumnName", "workdayID");
				withBlock.YD("DataTypeName", "string");
				withBlock.YD("IsKey", "true");
				withBlock.YD("BaseCatalogName", base.n.Kq());
				withBlock.YD("BaseSchemaName", "REST");
				withBlock.YD("type", "Text");
				withBlock.YD("attrname", "workdayID");
				withBlock.YD("WQLFilterAlias", filterName);
			}
			connection.NZ();

			{
				var withBlock = connection.Nx();
				withBlock.YD("TableName", tableName);
				withBlock.YD("ColumnName", "lastFunctionallyUpdated");
				withBlock.YD("DataTypeName", "datetime");
				withBlock.YD("BaseCatalogName", base.n.Kq());
				withBlock.YD("BaseSchemaName", "REST");
				withBlock.YD("type", "Date");
				withBlock.YD("attrname", "lastFunctionallyUpdated");
				withBlock.YD("WQLFilterAlias", filterName);
			}
			connection.NZ();
		}


		/// <summary>
		/// Emits one optional prompt column. Names containing Date are typed date and all others
		/// timestamp, so effectiveAsOfDate is date and effectiveAsOfMoment is timestamp.
		/// </summary>
		private void addAdditionalColumn(JGI connection, string sColumnName)
		{
			var withBlock = connection.Nx();
			string dataType;
			if (sColumnName.Contains("Date"))
				dataType = "date";
			else
				dataType = "timestamp";

			withBlock.YD("TableName", tableName);
			withBlock.YD("ColumnName", sColumnName);
			withBlock.YD("DataTypeName", dataType);
			withBlock.YD("BaseCatalogName", base.n.Kq());
			withBlock.YD("BaseSchemaName", "REST");
			withBlock.YD("WQLFilterAlias", filterName);
			withBlock.YD("RESTPromptName", sColumnName);
			withBlock.YD("RESTPromptType", dataType);
			withBlock.YD("RESTPromptOptional", "true");
			connection.NZ();
		}

		/// <summary>
		/// Adds prompt columns to resultColumns from a flattened data source record, in one of two
		/// layouts. With supportsDatePromptIndex the keys carry an index: under the prefix
		/// dataSourceFilters.0.requiredParameters., a key ending 3.alias gives N = 3, so max
		/// becomes at least 4. Otherwise max is the aW count of prefix plus Types, and names and
		/// types are read by position from the Aliases and Types arrays.
		/// </summary>
		private void funciaddpropbag(JGI connection, JID jsonStorageArea, string sPrompts, bool hasRequiredFilter, bool supportsDatePromptIndex)
		{
			int max = 0;
			string type;
			string promptname;

			if (supportsDatePromptIndex)
			{
				string[] values = jsonStorageArea.WK();

				foreach (string value in values)
				{
					if (!value.StartsWith(sPrompts))
						continue;

					string index = JhZ.c(value, sPrompts.Length);
					var period = index.IndexOf('.');

					int N = tx.Ys(JhZ.m(index, 0, period), 0);

					max = System.Math.Max(max, N + 1);
				}
			}
			else
			{
				max = jsonStorageArea.aW(sPrompts + "Types");
			}

			for (int i = 0; i < max; i++)
			{
				if (supportsDatePromptIndex)
				{
					promptname = jsonStorageArea.aN(sPrompts + i + ".alias");
					type = jsonStorageArea.aN(sPrompts + i + ".type");
				}
				else
				{
					promptname = jsonStorageArea.YU(sPrompts + "Aliases", i);
					type = jsonStorageArea.YU(sPrompts + "Types", i);
				}

				var withBlock = connection.NE();
				withBlock.YD("TableName", tableName);
				withBlock.YD("ColumnName", promptname + "_Prompt");
				// timestamp is narrowed to date for the data type only; RESTPromptType below keeps
				// the original type text, apart from the two instance renamings.
				var wdType = gettype(type);

				if (tx.YN(wdType, "timestamp"))
					wdType = "date";

				withBlock.YD("DataTypeName", wdType);
				withBlock.YD("BaseCatalogName", base.n.Kq());
				withBlock.YD("BaseSchemaName", "REST");
				withBlock.YD("DataTypeName", wdType);
				withBlock.YD("WQLFilterAlias", filterName);
				withBlock.YD("RESTPromptName", promptname);
				// The required list yields non-optional prompts, and the optional list yields
				// optional ones.
				withBlock.YD("RESTPromptOptional", hasRequiredFilter ? "false" : "true");

				if (tx.YN(type, "multi-instance"))
					type = "multipleid";
				else if (tx.YN(type, "single instance"))
					type = "singleid";

				withBlock.YD("RESTPromptType", type);

				resultColumns.Add(withBlock);
			}
		}

		/// <summary>
		/// Expands one field record into one or more columns. Single instance and Self referencing
		/// instance give alias.id and alias.descriptor, currency gives alias.value (decimal) and
		/// alias.currency, and any other type gives one column named by the alias. For example,
		/// alias manager of type Single instance yields manager.id and manager.descriptor, both
		/// String, with the description suffixed by id and by descriptor.
		/// SysTableColumnsQueryParameter also calls this method.
		/// </summary>
		public static JID[] processProperty(JGI connection, JID jsonProperty, string dsName, string tableName)
		{
			string[] promptTypes;
			var origalias = jsonProperty.aN("alias");
			var origtype = jsonProperty.aN("type");
			var atype = gettype(origtype);
			var descriptor = jsonProperty.aN("descriptor");

			//	build a virtualalias; if this is a single choice item we need to show the option to get the description and id, not just one or the other!
			JID[] jsonResults;

			if (tx.YN(origtype, "Self referencing instance") || tx.YN(origtype, "Single instance"))
			{
				promptTypes = new string[] { "id", "descriptor" };
			}
			else if (tx.YN(jsonProperty.aN("type"), "currency"))
			{
				promptTypes = new string[] { "value", "currency" };
			}
			else
			{
				promptTypes = new string[] { "" };
			}

			jsonResults = new JID[promptTypes.Length];

			for (int valueIndex = 0; valueIndex < promptTypes.Length; valueIndex++)
			{
				var result = connection.NE();

				result.YD("TableName", tableName);
				result.YD("ColumnName", tx.hB(promptTypes[valueIndex]) ? origalias : origalias + "." + promptTypes[valueIndex]);
				// Only a column whose alias is workdayID is marked as key.
				result.YD("IsKey", tx.YN(origalias, "workdayID") ? "true" : "false");
				result.YD("Description", tx.hB(promptTypes[valueIndex]) ? descriptor : descriptor + " " + promptTypes[valueIndex]);
				if (tx.YN(origtype, "currency") && tx.YN(promptTypes[valueIndex], "value"))
				{
					result.YD("DataTypeName", "decimal");
				}
				else
				{
					result.YD("DataTypeName", atype);
				}
				result.YD("BaseCatalogName", dsName);
				result.YD("BaseSchemaName", "REST");
				result.YD("type", origtype);
				result.YD("attrname", origalias);
				result.YD("ID", jsonProperty.aN("ID"));

				jsonResults[valueIndex] = result;
			}

			return jsonResults;
		}

		public void ql(JGI connection)
		{
			JID myResult = connection.Nx();

			switch (queryPhase)
			{
				case 0:
					// In phase 0 an error on the response disables the effective and entry date
					// columns and sets cwt on the pager, and no prompts are read.
					if (tx.hB(myResult.aN("@errors.error")) && tx.hB(myResult.aN("@error")))
					{
						bool filterIsRequired = tx.YG(myResult.aN("filterIsRequired"), false);
						// When the data source has a required filter, its alias becomes filterName
						// and the prompts come from the indexed dataSourceFilters.0 keys.
						// Otherwise they come from the flattened top-level parameter arrays.
						if (filterIsRequired)
						{
							filterName = myResult.aN("filterAlias");
							funciaddpropbag(connection, myResult, "dataSourceFilters.0.requiredParameters.", true, true);
							funciaddpropbag(connection, myResult, "dataSourceFilters.0.optionalParameters.", false, true);
						}
						else
						{
							funciaddpropbag(connection, myResult, "requiredParameter", true, false);
							funciaddpropbag(connection, myResult, "optionalParameter", false, false);
						}
						getEffectiveAsOfMoment = tx.YG(myResult.aN("supportsEffectiveDate"), false);
						getEntryDate = tx.YG(myResult.aN("supportsEntryDate"), false);
					}
					else
					{
						getEffectiveAsOfMoment = false;
						getEntryDate = false;
						pager.cwt = true;
					}
					break;
				case 1:
				case 2:
					{
						// An error on any fields row aborts the whole build.
						if (!tx.hB(myResult.aN("@errors.error")))
						{
							throw MfS.s("sys_tablecolumns", myResult.aN("@errors.error"), new object[0]);
						}
						if (!tx.hB(myResult.aN("@total")))
						{
							totalFields = tx.Bj(myResult.aN("@total"));
						}

						string alias = myResult.aN("alias");
						//	the intrinsic columns were already added.
						if (queryPhase == 2 && (tx.YN(alias, "workdayID") || tx.YN(alias, "lastFunctionallyUpdated")))
						{
							break;
						}
						// When bit 2 of queryFlags is set, fields of type Multi-instance get no
						// column.
						if ((queryFlags & 2) != 0 && tx.YN(myResult.aN("type"), "Multi-instance"))
						{
							break;
						}

						foreach (var item in processProperty(connection, myResult, base.n.Kq(), tableName))
						{
							resultColumns.Add(item);
						}
						break;
					}
			}
		}

		/// <summary>
		/// Maps a field type text to a column data type. Types containing instance, and text and
		/// currency, become String; boolean is passed through as given; date becomes timestamp;
		/// numeric becomes double; anything else becomes String. The instance test uses Contains,
		/// so Single instance and Multi-instance both take the first branch.
		/// </summary>
		public static string gettype(string workdayType)
		{
			string returnValue = null;

			if (workdayType.Contains("instance") || tx.YN(workdayType, "text") || tx.YN(workdayType, "currency"))
				returnValue = "String";
			else if (tx.YN(workdayType, "boolean"))
				returnValue = workdayType;
			else if (tx.YN(workdayType, "date"))
				returnValue = "timestamp";
			else if (tx.YN(workdayType, "numeric"))
				returnValue = "double";
			else
				returnValue = "String";

			return returnValue;
		}

		public string Dh()
		{
			string returnValue = "";

			return returnValue;
		}
	}
	#endregion
}
