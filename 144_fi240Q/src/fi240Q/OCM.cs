/*
 * Builds the handler for a metadata table by matching the requested name against a fixed list of
 * system table names, one branch per handler type. Two names, sys_connection_properties and
 * sys_connection_props, yield the same handler. Any other name throws tW with a message naming the
 * table. The chosen handler receives the options before fJ is called on it, and OCR caches the
 * returned handler.
 */
namespace fi240Q
{
	internal class OCM
	{
		/// <summary>
		/// catalog and schema are not consulted here; only tableName picks the branch, each
		/// comparison made through jF.on.
		/// </summary>
		public virtual OCe B(string catalog, string schema, string tableName, MetadataOptions options)
		{
			OCe table;
			if (jF.on("sys_catalogs", tableName))
			{
				table = new OCs();
			}
			else if (jF.on("sys_schemas", tableName))
			{
				table = new OCN();
			}
			else if (jF.on("sys_tables", tableName))
			{
				table = new OCY();
			}
			else if (jF.on("sys_procedures", tableName))
			{
				table = new OCL();
			}
			else if (jF.on("sys_functions", tableName))
			{
				table = new OCx();
			}
			else if (jF.on("sys_tablecolumns", tableName))
			{
				table = new OCZ();
			}
			else if (jF.on("sys_keycolumns", tableName))
			{
				table = new OIB();
			}
			else if (jF.on("sys_primarykeys", tableName))
			{
				table = new OIO();
			}
			else if (jF.on("sys_foreignkeys", tableName))
			{
				table = new OIF();
			}
			else if (jF.on("sys_procedureparameters", tableName))
			{
				table = new OIh();
			}
			else if (jF.on("sys_functionparameters", tableName))
			{
				table = new OIC();
			}
			else if (jF.on("sys_indexes", tableName))
			{
				table = new OII();
			}
			else if (jF.on("sys_connection_properties", tableName) || jF.on("sys_connection_props", tableName))
			{
				table = new OIK();
			}
			else if (jF.on("sys_tableTypes", tableName))
			{
				table = new OIt();
			}
			else if (jF.on("sys_sqlinfo", tableName))
			{
				table = new OId();
			}
			else if (jF.on("sys_querystats", tableName))
			{
				table = new OIG();
			}
			else if (jF.on("sys_syncstatus", tableName))
			{
				table = new OIj();
			}
			else if (jF.on("sys_identity", tableName))
			{
				table = new OIV();
			}
			else if (jF.on("sys_options", tableName))
			{
				table = new OIP();
			}
			else if (jF.on("sys_information", tableName))
			{
				table = new OIW();
			}
			else if (jF.on("sys_schema_files", tableName))
			{
				table = new OIU();
			}
			else if (jF.on("sys_connection_hierarchy", tableName))
			{
				table = new OIQ();
			}
			else if (jF.on("sys_lastresultinfo", tableName))
			{
				table = new OIR();
			}
			else
			{
				// Reached for any unlisted name, so no handler is created or cached for it.
				throw new tW("", xG.I("The table [{0}] does not exist.", new object[] { tableName }));
			}
			// The order is kept for every handler returned: options first, then fJ.
			table.n(options);
			table.fJ();
			return table;
		}
		public OCM()
		{
		}
	}
}
