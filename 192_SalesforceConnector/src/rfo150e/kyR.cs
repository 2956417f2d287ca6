/*
 * Generates a schema file that describes a report's columns. Iu sets up shared state, copies
 * connection settings into the request and runs the custom-report operation with itself as
 * handler. Each returned record passes through jN, which turns every "sf:"-prefixed attribute into
 * one column definition, once per name. After that call, Iu checks the output folder and report
 * name, fills schemaTemplate with the name, description, collected columns and report id, and
 * writes it to <folder>/<ReportName>.rsd. Collection therefore finishes before the file is
 * written, because the report call comes first in Iu.
 */
using rcb.util;
using rcb.json;
using System;
using System.IO;
using rcb.db;
using rcb.util.ext;

namespace rfo150e
{
    internal class kyR : kyT, aT, yf
	{
		/// <summary>
		/// Column entries collected by jN across all records; they become placeholder {2} of
		/// schemaTemplate.
		/// </summary>
		private kMk columnDefinitions = new kMk();

		/// <summary>
		/// Names already emitted, so a column that appears in many records is defined only once.
		/// </summary>
		private klh<string> knownColumns = new klh<string>();

		/// <summary>
		/// Placeholders: {0} title, {1} description, {2} column definitions, {3} report id. Iu
		/// passes each value through kIh.an except the definitions, which jN has already built.
		/// </summary>
		private string schemaTemplate = "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2/\">\r\n  <rsb:info title=\"{0}\"    desc=\"{1}\">\r\n\r\n    <!-- Column definitions -->\r\n{2}  </rsb:info>\r\n\r\n  <rsb:set attr=\"reportid\" value=\"{3}\" />\r\n  <rsb:set attr=\"operationname\" value=\"salesforceGetCustomReport\" />\r\n\r\n  <rsb:script method=\"GET\">\r\n    <rsb:call op=\"salesforceadoExecuteOperation\" output=\"out\">\r\n      <rsb:map from=\"out\" to=\"mappedout\" map=\"* = sf:*\"/>\r\n      <rsb:push item=\"mappedout\" />\r\n    </rsb:call>\r\n  </rsb:script>\r\n\r\n</rsb:script>";

		/// <summary>
		/// One entry per column; every column is typed as a read-only, optional string.
		/// </summary>
		private string columnTemplate = "    <attr  name=\"{0}\"  xs:type=\"string\"  readonly=\"true\"  required=\"false\" />\r\n";

        public kyR()
        {
        }

        public string Lu() {

            kMk info = new kMk();
            info.sm("<rsb:info                     desc='Creates a custom schema file based on the specified report.'>");
            info.sm("<input name='ReportName'       desc='The name for the new table.' required='true' />");
            info.sm("<input name='Description'     desc='An optional description for the table.' />");
            info.sm("<input name='OutputFolder'    desc='The path to output the new schema file to. The value for the Location connection string property will be used by default.' />");
			info.sm("<input name='ReportId'        desc='The Id for the report in Salesforce.' />");
			info.sm("<output name='Success'        desc='Whether or not the schema was created successfully.' />");
            info.sm("<output name='SchemaFile'     desc='The generated schema file.' />");
            info.sm("</rsb:info>");
            string stream = info.ToString();
            
            return stream;
        }

		public void Iu(kfZ context)
		{
			this.d(context);
			kIh.bw(context.ON(), this.l, false);
			this.l.SetAttr("connectionobject", kyp.V(context));
			((knx)context).fW(new kgn(), this.l, this);
			kWS languageService = (kWS)context.OE("language.service");
			kVh connection = languageService.OC("_connection");
			// An empty OutputFolder input falls back to the connection's location property; if
			// both are empty, the check below throws.
			string outputFolder = kIh.ap(this.E.Oa("outputfolder")) ? connection.GetAttr("location") : this.E.Oa("outputfolder");
			string reportName = this.E.Oa("reportname");
			string description = (this.E.Oa("description") == null) ? "" : this.E.Oa("description");
			string reportId = this.E.Oa("reportid");
			if (kIh.ap(outputFolder))
			{
				throw kga.M("CreateReportSchemaException", "An output folder was not specified. If the OutputFolder input is not set, the Location connection property will be used.", new object[0]);
			}
			if (kIh.ap(reportName))
			{
				throw kga.M("CreateReportSchemaException", "The table name is null or empty.", new object[0]);
			}
			// The name becomes the file name, so any character that Path.GetInvalidFileNameChars
			// lists is rejected; for example, "Sales/Q1" fails on most platforms.
			if (reportName.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0)
			{
				throw kga.M("CreateReportSchemaException", "The table name is not a valid file name.", new object[0]);
			}
			string schemaFile = kIh.r(outputFolder, reportName + ".rsd");
			// A knh raised while writing is rethrown as CreateReportSchemaException carrying the
			// original message.
			try
			{
				kIh.b(this.E, string.Format(this.schemaTemplate, new object[]
				{
					kIh.an(reportName),
					kIh.an(description),
					this.columnDefinitions.ToString(),
					kIh.an(reportId ?? "")
				}), schemaFile, false);
			}
			catch (knh e)
			{
				throw kga.M("CreateReportSchemaException", "An error occurred when writing to the file: {0}", new object[]
				{
					e.Message
				});
			}
		}

		public void jN(kVh record)
		{
			// For example, the attribute sf:Amount yields the column Amount once the
			// three-character prefix is dropped.
			foreach (string attr in record.ListAttrs("sf:*"))
			{
				string columnName = klu.Lx(attr, "sf:".Length);
				if (!this.knownColumns.Contains(columnName))
				{
					this.columnDefinitions.sm(string.Format(this.columnTemplate, new object[]
					{
						kIh.an(columnName)
					}));
					this.knownColumns.Add(columnName);
				}
			}
		}
	}
}
