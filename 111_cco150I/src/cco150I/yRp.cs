/*
 * Lists each module's field definitions. QP fetches the metadata document once and reads the
 * module names from /json/full_module_list/. It then re-reads the same document with a filter that
 * maps each module's /json/modules/<name>/fields path to an attribute. Each attribute's JSON is
 * parsed again into one row per field, and GetFieldsJson turns those rows into a compact JSON
 * object. A row with TableName and Fields is written to config for every module that yields at
 * least one kept field.
 */
namespace cco150I
{
	internal class yRp : cco150I.yRc, cco150I.pe
	{
		public yRp() : base()
		{
		}
		/// <summary>
		/// Unlike the other operations, this info block lists the connection inputs v plus the
		/// module input cih and no namespace element.
		/// </summary>
		public string oY()
		{
			ydk doc = new ydk();
			doc.Vh("<rsb:info desc='Gets the metadata for the Sugar CRM organization.'>");
			doc.Vh(v);
			doc.Vh(cih);
			doc.Vh("</rsb:info>");
			return doc.ToString();
		}

		/// <summary>
		/// Reads the module list and the field definitions of each module and writes one row per module.
		/// </summary>
		public void QP(cco150I.yfj config)
		{
			this.settings = config;
			// The {0} in l is filled with the configured url, giving the metadata endpoint limited
			// to the module list and module definitions.
			string url = l + "/metadata?type_filter=full_module_list,modules";
			url = ynS.eo(url, config.IJ("url"));

			// First lets get all of the module definitions:
			string records = this.W(config, url, null, "POST");
			ykS<string> modules = new cco150I.ykS<string>();
			yRj reader = new yRj(config);
			yke<string> paths = new cco150I.yke<string>();
			paths.Add("/json/full_module_list/");
			reader.y(null, paths, true);
			reader.T(records);

			cco150I.yke<cco150I.yjS> moduleList = reader.p();
			if (moduleList.B() < 1)
			{
				throw new cco150I.yfS("SugarCRMException", "Failed to get moudle list from SugarCRM");
			}

			cco150I.yjS column = moduleList.a(0);

			// Next - we need a mapping of all the modules.
			// first we loop through the module.
			string[] names = column.ListAttrs("*");
			string name;
			for (int index = 0; index < names.Length; index++)
			{
				name = names[index];
				// Only attribute names that neither end in repeatelementorder nor start with an
				// underscore are taken as module entries.
				if (!name.EndsWith("repeatelementorder") && !name.StartsWith("_"))
				{
					modules.Add(column.GetAttr(name));
				}
			}

			// now get the meta data for each module.
			reader = new yRj(config);
			yku jsonFilter = new yku();
			paths = new cco150I.yke<string>();
			System.Collections.IEnumerator it = modules.GetEnumerator();
			string module;
			try
			{
				while (it.MoveNext())
				{
					module = (string) it.Current;
					// For a module named Accounts this maps /json/modules/Accounts/fields to an
					// attribute called Accounts, so the next pass yields one row whose attributes
					// are modules.
					jsonFilter.O("/json/modules/" + module + "/fields", module);
				}
			}
			finally
			{
				System.IDisposable disposable = it as System.IDisposable;
				if (disposable != null)
				{
					disposable.Dispose();
				}
			}
			reader.K(jsonFilter);
			reader.r(false);
			reader.y(null, paths, false);
			reader.T(records);
			// Only the first row is read; its attribute values hold each module's raw fields JSON.
			cco150I.yjS columns = reader.p().a(0);
			names = columns.ListAttrs("*");
			for (int i = 0; i < names.Length; i++)
			{
				name = names[i];
				// next go through the module tables:
				string response = columns.GetAttr(name);
				reader = new yRj(config);
				paths = new cco150I.yke<string>();
				paths.Add("/json/*");
				reader.y(null, paths, true);
				reader.T(response);
				response = this.GetFieldsJson(reader.p());
				if (response != null)
				{
					// this is used to index the column names:
					config.of("TableName", column.GetAttr(name));
					config.of("Fields", response);
					config.Io();
				}
			}
		}

		private pn parser = null;
		private cco150I.yfj settings = null;
		private ydk buffer = new ydk();
		private int count = 0;
		private ykp<string, string> columnMap = new ykp<string, string>();
		protected internal ydk cip = new ydk();
		protected internal bool N = true;

		/// <summary>
		/// Builds {"field0": {...},"field1": {...}}, giving each kept field its name, datatype,
		/// description, isNullable, isReadOnly, columnsize and id_name; numbering counts only the
		/// fields that survive the skips.
		/// </summary>
		private string GetFieldsJson(cco150I.yke<cco150I.yjS> tablesXMLResponse)
		{
			ydk @out = new ydk();
			int columnCount = 0;
			@out.Vh("{");
			// get the rows that were found.
			yka<cco150I.yjS> it = tablesXMLResponse.a();
			try
			{
				while (it.MoveNext())
				{
					cco150I.yjS column = it.Current;
					string columnName = column.GetAttr("name");
					if ((columnName == null) || columnName.StartsWith("_"))
					{
						continue; // skip attribute nodes, and nodes that are downstreams of another value.
					}
					if (column.GetAttr("relationship") != null)
					{
						continue;
					}

					if (columnName.StartsWith("\"") && columnName.EndsWith("\""))
					{
						columnName = ydf.y(columnName, 1, columnName.Length - 1);
					}

					string columnType = column.GetAttr("type");
					string columnDescription = column.GetAttr("comment");
					string columnRequired = column.GetAttr("isnull");
					string columnReadOnly = column.GetAttr("readonly");
					string columnColumnSize = column.GetAttr("len");
					string columnIidName = column.GetAttr("id_name");
					// Each value passes through ynS.eS before going inside quotes, and missing
					// values become empty strings rather than null.
					columnName = ynS.eS(columnName, false);
					if (!ynS.GG(columnType))
					{
						columnType = ynS.eS(columnType, false);
					}
					else
					{
						columnType = "";
					}
					if (!ynS.GG(columnDescription))
					{
						columnDescription = ynS.eS(columnDescription, false);
					}
					else
					{
						columnDescription = "";
					}
					if (!ynS.GG(columnRequired))
					{
						columnRequired = ynS.eS(columnRequired, false);
					}
					else
					{
						columnRequired = "";
					}
					if (!ynS.GG(columnReadOnly))
					{
						columnReadOnly = ynS.eS(columnReadOnly, false);
					}
					else
					{
						columnReadOnly = "";
					}
					if (!ynS.GG(columnColumnSize))
					{
						columnColumnSize = ynS.eS(columnColumnSize, false);
					}
					else
					{
						columnColumnSize = "";
					}
					if (!ynS.GG(columnIidName))
					{
						columnIidName = ynS.eS(columnIidName, false);
					}
					else
					{
						columnIidName = "";
					}

					// @out already holds the opening brace, so a length above one means a field
					// was written and needs a comma first.
					if (@out.E() > 1)
					{
						@out.Vh(",");
					}
					@out.Vh("\"field" + columnCount + "\": {");
					@out.Vh("\"name\": \"" + columnName + "\",");
					@out.Vh("\"datatype\": \"" + columnType + "\",");
					@out.Vh("\"description\": \"" + columnDescription + "\",");
					@out.Vh("\"isNullable\": \"" + columnRequired + "\",");
					@out.Vh("\"isReadOnly\": \"" + columnReadOnly + "\",");
					@out.Vh("\"columnsize\": \"" + columnColumnSize + "\",");
					@out.Vh("\"id_name\": \"" + columnIidName + "\"");
					@out.Vh("}");
					columnCount++;
				} // end while
			}
			finally
			{
				if (it != null)
				{
					((System.IDisposable)it).Dispose();
				}
			}
			@out.Vh("}");
			// Returns null when every field was skipped, so QP writes no row for that module.
			return columnCount > 0 ? @out.ToString() : null;
		}
	}

}
