/*
 * Turns one table's custom fields into column metadata rows written to cmo. oo first reads the
 * table's "_internal.rsd" schema file. The row that describes the table sets tableName, recordName
 * and the custom field type and record type, and every other row that has a datatype becomes a
 * column through AddSchemaColumn. The custom field type then picks the next step: a SuiteQL query
 * on customfield filtered by record or by field type, a customization listing for ENTITY and
 * EVENT, or nothing more. Query rows are paged through erF, and ME turns each row into a column
 * with AddColumn. Shared fields decide whether names come from script ids or labels: useScriptIds,
 * useCustomization and columnNames.
 */
namespace dno200d
{
	using System;

	internal class erA : eAA, LF, qj
	{
		/// <summary>
		/// Returns an empty string every time.
		/// </summary>
		public string oJ()
		{
			string ret = "";
			
			return ret;
		}

		public void oo(wvy args)
		{
			base.e(args);

			string customFieldType = null;
			string recordType = null;

			// Read before the schema file is parsed because it decides the branch taken after it.
			// It defaults to true when the option is unset.
			bool bODBC2Prefix = c.QJ(evh.cpw, true);

			// Script ids name the columns unless option pL is false and LabelBypass is true. In
			// that case labels are used and recorded in columnNames.
			if (c.QJ(evh.pL, true) == false && c.QJ("LabelBypass", false) == true)
			{
				this.useScriptIds = false;
			}

			// Any exception while reading or walking the schema file is swallowed. Fields already
			// set before the failure keep their values, and processing continues with the branch
			// choice below.
			try
			{
				tw fsRsbParser = new tw(c, null);

				// A null result means there is no internal schema file for the table, and the
				// column loop is skipped.
				object o = fsRsbParser.r(args.HN("tablename") + "_internal.rsd");

				if (o != null)
				{
					xix<whK> iterator = fsRsbParser.Y(fsRsbParser.r(args.HN("tablename") + "_internal.rsd"));
					wyF<whK> enumerator = iterator.O();

					try
					{
						while (enumerator.MoveNext())
						{
							whK column = enumerator.Current;

							// A non-empty other:isinternal marks the row that describes the table
							// rather than a column.
							if (Av.ky(column.HL("other:isinternal")) == false)
							{
								customFieldType = column.HL("other:customfieldtype");
								recordType = column.HL("other:recordtype");

								this.tableName = column.HL("info:name");

								// Three table names map to different record names; any other table
								// uses its own name. ME builds the key "appliesto" + recordName
								// from this value, for example appliestoevent for calendarevent.
								if (this.tableName.Equals("calendarevent"))
								{
									this.recordName = "event";
								}
								else if (this.tableName.Equals("supportcase"))
								{
									this.recordName = "case";
								}
								else if (this.tableName.Equals("searchcampaign"))
								{
									this.recordName = "campaign";
								}
								else
									this.recordName = this.tableName;

							}
							else if (Av.ky(column.HL("info:datatype")) == false)
							{
								// Reached only for rows without other:isinternal that do carry
								// info:datatype. Rows lacking both are skipped.
								AddSchemaColumn(this.tableName, column.HL("info:name"), column.HL("info:description"), column.HL("other:internaltype"), column.HL("info:datatype"), column.HL("info:precision"), column.HL("info:scale"), column.HL("info:columnsize"), Av.VB(column.HL("info:iskey"), false));
							}
						}
					}
					finally
					{
						// The enumerator is disposed even when MoveNext or a column call throws.
						if (enumerator != null)
						{
							((IDisposable)enumerator).Dispose();
						}
					}
				}
			}
			catch (Exception)
			{}
			
			string cfindex = null;
		
			// Reached when the schema file gave no custom field type. The record is looked up by
			// the table name, and the query filters customfield by that record's internal id.
			if (Av.ky(customFieldType))
			{					
				xLP record = Uj.V(c, args.HN("tablename"), true);

				this.tableName = record.q();
				// The escaped query becomes the q member of a JSON request body.
				cfindex = "{\"q\":" + Av.el("SELECT fieldvaluetype, name, scriptid FROM customfield WHERE isstored='T' AND recordtype=" + record.dH(erN.InternalIdKey)) + "}";

				// The fixed default columns are emitted before any custom field rows come back.
				AddDefaultColumns(this.tableName);
			} 
			else if (bODBC2Prefix == true)
			{
				// ENTITY and EVENT fields are listed through ListCustomizations instead of
				// SuiteQL. The method returns there, so the paging loop below never runs for them.
				if (customFieldType.Equals("ENTITY") || customFieldType.Equals("EVENT"))
				{
					ListCustomizations(customFieldType);
					return;
				}

				// The recordtype clause is added only when recordType is non-empty. For example,
				// field type CRM with an empty recordType filters on fieldtype='CRM' alone.
				cfindex = "{\"q\":" + Av.el("SELECT fieldvaluetype, name, scriptid FROM customfield WHERE isstored='T' AND fieldtype='" + customFieldType + "'" + (Av.ky(recordType) ? "" : " AND recordtype=" + recordType)) + "}";
			}
			else
			{
				// With a custom field type set but the ODBC2 prefix option off, only the columns
				// taken from the schema file are produced.
				return;
			}

			// The query body is set on cmp once; only the url changes from page to page.
			erv.T(this.cmp, this.c, cfindex);

			// offset stays at the page size of 1000 while repeats is the start position: 0, then
			// 1000, then 2000. For 2500 rows, three requests are made, provided the service
			// reports hasMore false on the third.
			int offset = 1000;
			int repeats = 0;

			bool repeated = true;

			while (repeated == true)
			{
				this.cmp.XP("url", erv.m(c.io(evh.g), offset, repeats));

				// A fresh erF is used per page so its status, error and counts do not carry over
				// from the previous page.
				erF processor = new erF();

				this.h(processor, args, this.cmp, this);

				// Paging stops when the response reports no more rows or a zero count. It also
				// stops after a 400 or 403 response, whose body is not parsed, so count stays 0.
				if ((processor.p() == true) && (processor.k() > 0))
				{
					repeats += 1000;
				}
				else
				{
					repeated = false;
				}

			}
		}
		
		/// <summary>
		/// Adds six fixed columns; only id is marked as a key.
		/// </summary>
		public void AddDefaultColumns(string tablename)
		{
			AddColumn(tablename, "id", "The id of the record.", "Integer Number", true, null);
			AddColumn(tablename, "name", "Name of the record.", "string", false, null);
			AddColumn(tablename, "created", "The created date.", "Date", false, null);
			AddColumn(tablename, "lastmodified", "The last modified date.", "Date", false, null);
			AddColumn(tablename, "isinactive", "Indicates if the record is inactive.", "Check Box", false, null);
			AddColumn(tablename, "owner", "The owner id of the record.", "Integer Number", false, null);
		}
		
		public void AddColumn(string tablename, string columnname, string description, string customfieldtype, bool iskey, string alias)
		{
			// Field types in this list produce no column at all; both the display name and the
			// underscore form are matched.
			if (Av.Vm("Document", customfieldtype) || Av.Vm("_document", customfieldtype) || Av.Vm("Help", customfieldtype) || Av.Vm("_help", customfieldtype) || Av.Vm("Image", customfieldtype) || Av.Vm("_image", customfieldtype) || Av.Vm("Inline HTML", customfieldtype) || Av.Vm("_inlineHTML", customfieldtype) || Av.Vm("Long Text", customfieldtype) || Av.Vm("_longText", customfieldtype) || Av.Vm("Password", customfieldtype) || Av.Vm("_password", customfieldtype) || Av.Vm("Rich Text", customfieldtype) || Av.Vm("_richText", customfieldtype) || Av.Vm("Time Of Day", customfieldtype) || Av.Vm("_timeOfDay", customfieldtype))
			{ }
            else
            {
				// In label mode a column without an alias keeps its own name and reserves its
				// lowercased form. A column with an alias gets a name built by erv.j from the
				// description and columnNames.
				if (this.useScriptIds == false && Av.ky(alias))
				{
					columnNames.q(columnname.ToLower(), "");
				}
				else if (this.useScriptIds == false)
				{
					columnname = erv.j(columnNames, description);
				}

				// Unrecognised field types map to "string".
				string datatype = ToDataType(customfieldtype);

				cmo.MK("BaseCatalogName", c.iX());
        cmo.MK("BaseSchemaName", c.ig());
        cmo.MK("IsKey", iskey ? "true" : "false");
        cmo.MK("TableName", tablename);
        cmo.MK("ColumnName", columnname);
				
				// In label mode the script id passed as alias is stored under other:internalid so
				// the field can still be addressed.
				if ((this.useScriptIds == false) && Av.ky(alias) == false)
				{
					cmo.MK(erA.InternalIdKey, alias);
				}

				cmo.MK("Description", description);
        cmo.MK("SystemDataType", datatype);

				// Currency gets precision 17 and scale 5; Decimal Number gets precision 20 and
				// scale 9. Other types carry no numeric precision.
				if (Av.Vm("Currency", customfieldtype))
				{
					cmo.MK("NumericPrecision", "17");
					cmo.MK("NumericScale", "5");
				}
				else if (Av.Vm("Decimal Number", customfieldtype))
				{
					cmo.MK("NumericPrecision", "20");
					cmo.MK("NumericScale", "9");
				}

				// Commits the row filled by the MK calls above.
				cmo.bt();
			}
		}
		
		/// <summary>
		/// Writes a column with the metadata values from the schema file, adding only the
		/// attributes that are non-empty.
		/// </summary>
		public void AddSchemaColumn(string tablename, string columnname, string description, string customfieldtype, string datatype, string precision, string scale, string columnsize, bool iskey)
		{
			if (this.useScriptIds == false)
			{
				// Reserving the name here lets later label-based names be checked against columns
				// already taken.
				columnNames.q(columnname.ToLower(), "");
			}

			cmo.MK("BaseCatalogName", c.iX());
	    cmo.MK("BaseSchemaName", c.ig());
	    cmo.MK("IsKey", iskey ? "true" : "false");
	    cmo.MK("TableName", tablename);
	    cmo.MK("ColumnName", columnname);
	    cmo.MK("Description", description);
	    cmo.MK("SystemDataType", datatype);
			
			if (Av.ky(scale) == false)
			{
	      cmo.MK("NumericScale", scale);
			}

			if (Av.ky(precision) == false)
			{
	      cmo.MK("NumericPrecision", precision);
			}

			if (Av.ky(columnsize) == false)
			{
	      cmo.MK("ColumnSize", columnsize);
			}
			else if (Av.Vm("Decimal Number", customfieldtype))
			{
				cmo.MK("NumericPrecision", "20");
				cmo.MK("NumericScale", "9");
			}

			cmo.bt();
		}
		
		/// <summary>
		/// Handles two row shapes. Query rows carry name and fieldvaluetype. Customization rows
		/// carry label and fieldtype and are kept only when their appliesto flag for recordName is
		/// true. The column name is the lowercased script id, and the original script id is passed
		/// as alias.
		/// </summary>
		public void ME(whK row)
		{
			if (this.useCustomization == false)
			{
				AddColumn(this.tableName, row.HL("scriptid").ToLower(), row.HL("name"), row.HL("fieldvaluetype"), false, row.HL("scriptid"));
			} 
			else if (Av.VB(row.HL("appliesto" + this.recordName), false))
			{
				AddColumn(this.tableName, row.HL("scriptid").ToLower(), row.HL("label"), row.HL("fieldtype"), false, row.HL("scriptid"));
			}
		}
	
		/// <summary>
		/// Maps a field type, given either as a display name or in underscore form, to a schema
		/// type name. For example, "List/Record" becomes "int" and "Percent" becomes "double".
		/// </summary>
		public string ToDataType(string fieldType)
		{			
			string ret = "string";

			// See https://www.w3.org/TR/xmlschema-2/#built-in-primitive-datatypes
			if (Av.Vm(fieldType, "Check Box") || Av.Vm(fieldType, "_checkBox"))
			{
				ret = "boolean";
			}
			else if (Av.Vm(fieldType, "Currency") || Av.Vm(fieldType, "_currency") || Av.Vm(fieldType, "Decimal Number") || Av.Vm(fieldType, "_decimalNumber"))
			{
				ret = "decimal";
			}
			else if (Av.Vm(fieldType, "Date") || Av.Vm(fieldType, "_date") || Av.Vm(fieldType, "Date/Time") || Av.Vm(fieldType, "_datetime"))
			{
				ret = "date";
			}
			else if (Av.Vm(fieldType, "Integer Number") || Av.Vm(fieldType, "_integerNumber") || Av.Vm(fieldType, "List/Record") || Av.Vm(fieldType, "_listRecord"))
			{
				ret = "int";
			}
			else if (Av.Vm(fieldType, "Percent") || Av.Vm(fieldType, "_percent"))
			{
				ret = "double";
			}

			return ret;
		}
		
		public void ListCustomizations(string customizationType)
		{
			// Any type other than ENTITY, which in practice means EVENT, lists crmCustomField
			// customizations.
			if (customizationType.Equals("ENTITY"))
			{
				customizationType = "entityCustomField";
			}
			else
				customizationType = "crmCustomField";
			
			// Switches ME to the customization row shape before any rows are requested.
			this.useCustomization = true;
		
			this.cmp.XP("customizationtype", customizationType);
			this.cmp.XP("includeinactives", "false");
			// The web services host is built from the connection's account setting.
			this.cmp.XP("webservicesurl", "https://" + c.io(evh.g) + ".suitetalk.api.netsuite.com");

			this.h(new eBK(), this.cmo, this.cmp, this);
		}
		
		private string tableName = null;
		private string recordName = null;
		
		private xix<whK> records = null;
		
		private bool useCustomization = false;
		private bool useScriptIds = true;
		
		private wwF<string, string> columnNames = new wwF<string, string>();
		
		public static string InternalIdKey = "other:internalid";
	}
}
