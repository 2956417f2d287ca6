/*
 * Generates a schema file for one SAP table. Execute sends the table name to DDIF_FIELDINFO_GET
 * through a CallFunctionOperation with this object as sink. ReceiveRow accepts only DFIES_TAB
 * records and fills one FieldDescriptor per result row in localColumnInfo. Execute then builds an
 * rsb:info block with one attr per field plus the rows@next paging input, and a GET script that
 * calls sapadoRFCGetTable. It writes that text to a file named after the table and reports result,
 * schema path and column count. Location must be set, and it is checked before the remote call.
 */
using System;
using System.Text;

namespace SapConnector
{
	internal class SchemaCreator : SapValueConverter, IRfcFunction, IRecordSink
	{
		private ITableConnection _context;

		public String GetDescription() 
		{
			StringBuilder settings = new StringBuilder();
			settings.Append("<rsb:info                     	desc='Creates the schema for the tables at the location specified by the Location connection string property.'>");
			settings.Append("<input name='Table'           	desc='The name of the table to create the schemas for.' />");
			settings.Append("<input name='TableDescription' desc='An optional description of the table.'/>");
			settings.Append("<output name='Result' 			  desc='Returns Success or Failure.'/>");
			settings.Append("<output name='SchemaFile' 		desc='The generated schema file.'/>");
			settings.Append("<output name='Columns' 		  desc='The number of columns found.'/>");
			settings.Append("</rsb:info>");
			return settings.ToString();
		}

		public void Execute(ITableConnection connectorContext) 
		{
			_context = connectorContext;
			ColumnInfo2 localConnectionProperties = connectorContext.GetParameters();
			CommonHelpers.CopyItems(connectorContext.GetTableList(), localConnectionProperties, false);
			ConnectionSettingsReader.CopyConnectionProperties(connectorContext, localConnectionProperties);
			// The table name comes from the 'table' input and is sent as the tabname parameter.
			String tableName = connectorContext.GetFieldType("table");
			localConnectionProperties.mC("param:tabname", tableName);
			localConnectionProperties.mC("Function", "DDIF_FIELDINFO_GET");

			// A fresh index per run, so fields from an earlier table are not carried over;
			// ReceiveRow fills it through GetColumn.
			localColumnInfo = new ColumnIndex();
			String location = ConnectionSettingsReader.GetLocation(connectorContext);

			// Checked before the remote call, so a missing Location fails before any function is
			// invoked.
			if((CommonHelpers.IsNullOrEmpty(location))) 
			{
				throw MessageCatalog.CreateException("Create Schema", "The Location connection property must be specified. The Location is the folder where schema files are created.", new object[0]);
			}


			((IExecutionHost)(object)connectorContext).EK(new CallFunctionOperation(), localConnectionProperties, this);

			// Without a TableDescription the description becomes 'The SAP table ' plus the name,
			// e.g. 'The SAP table ZORDERS'.
			String tableDesc = _context.GetFieldType("TableDescription");
			if((tableDesc == null || tableDesc.Equals(""))) 
			{
				tableDesc = "The SAP table "+tableName;
			}
			
			// The value of FileHandle.d is appended unless location already ends with it, so the
			// file name joins as a separate path segment.
			if((!location.EndsWith(FileHandle.d())))
			{
				location = location + FileHandle.d();
			}
			
			// The slug is used both as the schema title and as the base of the .rsd file name.
			String tableNameDotNet = CommonHelpers.ToSimpleSlug(tableName);
			if((tableNameDotNet.StartsWith("_")))
			{
				tableNameDotNet =StringSlicer.x(tableNameDotNet,1);
			}
			String filename = tableNameDotNet + ".rsd";
			location = location + filename;

			// create the schema

			bool useAbapMetadata = false;
			// A read-table function other than RFC_READ_TABLE switches column sizes and zero-fill
			// widths from LENG to OUTPUTLEN.
			if(!CommonHelpers.IsNullOrEmpty(ConnectionSettingsReader.GetReadTableFunction(connectorContext)) && !ConnectionSettingsReader.GetReadTableFunction(connectorContext).Equals("RFC_READ_TABLE"))
			{
				useAbapMetadata = true;
			} 

			TextBuilder rsd = new TextBuilder();
			rsd.VJ(Constants.CR);
			rsd.VJ("  <rsb:info title=\""+tableNameDotNet+"\" description=\""+CommonHelpers.EscapeXml(tableDesc)+".\">\n\n");
			
			String inputs = "";
			bool rowsNextAdded = false;
			for(int x=0;x<localColumnInfo.w();x++) 
			{
				String key = "";
				SapValueConverter.FieldDescriptor info = (SapValueConverter.FieldDescriptor)localColumnInfo.s(x);
				String javaDataType = info.GetDataType();

				// Column size starts at INTLEN. With the alternate metadata it becomes OUTPUTLEN,
				// except for types s and b; otherwise C and N types use LENG. E.g. a C field with
				// INTLEN 20 and LENG 10 gets columnsize 10 by default.
				int inputLength = info.Size;

				if(useAbapMetadata && !info.TypeCode.Equals("s") && !info.TypeCode.Equals("b")) 
				{
					inputLength = info.MaxLength;
				} 
				else if (info.TypeCode.Equals("C") || info.TypeCode.Equals("N")) 
				{
					inputLength = info.Position;
				}


				// Strings get only columnsize; int, double and decimal also get a scale from
				// GetPrecision; other types get neither. The text starts with a closing quote
				// because it is spliced into the xs:type attribute.
				if (javaDataType.Equals("string")) 
				{
					inputs = "' columnsize='"+inputLength;
				} 
				else if ("int".Equals(info.GetDataType()) || "double".Equals(info.GetDataType()) || "decimal".Equals(info.GetDataType())) 
				{
					inputs = "' columnsize='"+inputLength+"' scale='"+info.GetPrecision();
				} 
				else 
				{
					inputs = "";
				}

				// The rows@next input is emitted once, just before the first non-key field, so key
				// columns are written ahead of it. If every field is a key, it is added after the
				// loop instead.
				if (info.IsKey) 
				{
					key = "' key='true";
				} 
				else if(!rowsNextAdded)
				{
					rsd.VJ("    <input name='rows@next' xs:type='string' description='This is a system column used to page through the results in SAP.'/>\n\n\n");
					rsd.VJ("    <!--You may add to or remove from the columns below.-->\n");
					rowsNextAdded=true;
				}
				
				String initialValue = "";

				// Key fields get an empty initial value; others get a zero-filled or blank value
				// of the field's width. E.g. a DEC field with precision 2 yields 0, then .0, then
				// 0.00, and a C field with LENG 5 yields five spaces.
				if(!info.IsKey) {
					if(info.DataElement.Equals("QUAN") || info.DataElement.Equals("DEC")) 
					{
						initialValue = "0";
						for(int j=0;j<info.GetPrecision();j++)
						{
							if(j==0)
							{
								initialValue+=".";
							}
							initialValue+="0";
						}
					} 
					else if(info.GetDataType().Equals("int"))
					{
						initialValue+="0";
					}
					else if(info.DataElement.Equals("TIMS"))
					{
						initialValue="000000";
					}
					else if(info.DataElement.Equals("DATS"))
					{
						initialValue="00000000";
					}
					else if(info.TypeCode.Equals("N") || info.TypeCode.Equals("P") || info.TypeCode.Equals("N") || info.TypeCode.Equals("X") || info.TypeCode.Equals("D") || info.TypeCode.Equals("T") )
					{
						int l = info.Position;
						if(useAbapMetadata) {
							l = info.MaxLength;
						}
						for(int j=0;j<l;j++)
						{
							initialValue+="0";
						}
					}
					else if(info.TypeCode.Equals("C"))
					{
						int l = info.Position;
						if(useAbapMetadata) {
							l = info.MaxLength;
						}
						for(int j=0;j<l;j++)
						{
							initialValue+=" ";
						}
					}
					else if(info.TypeCode.Equals("F"))
					{
						initialValue="0.000000000E+00";
					} 
				}

				// The raw metadata is carried as other: attributes, with LENG written as leng and
				// OUTPUTLEN as outputlen.
				String otherFields = "' other:datatype='"+info.DataElement+"' other:abaptype='"+info.TypeCode+"' other:leng='"+info.Position+"' other:outputlen='"+info.MaxLength+"' other:initialvalue='"+initialValue;

				// Label is set only when FIELDNAME needed sanitising, so properties= carries the
				// original name. An empty FIELDTEXT falls back to the field name as the
				// description.
				if (info.Label == null)
				{
					rsd.VJ("    <attr name='" + info.FieldName + "' xs:type='" + info.GetDataType() + inputs+ key + "' description='" + ((info.Description.Equals("")) ? info.FieldName : CommonHelpers.EscapeXml(info.Description)) + "' readonly='true" + otherFields +"'/>\n");
				} else
				{
					rsd.VJ("    <attr name='" + info.FieldName + "' xs:type='" + info.GetDataType() + inputs+ key + "' description='" + ((info.Description.Equals("")) ? info.FieldName : CommonHelpers.EscapeXml(info.Description)) + "' properties='"+info.Label+"' readonly='true" + otherFields + "'/>\n");
				}
			}

			if(!rowsNextAdded)
			{
				rsd.VJ("    <input name='rows@next' xs:type='string' description='This is a system column used to page through the results in SAP.'/>\n");
			}
			rsd.VJ("  </rsb:info>\n\n\n\n");
			// The script fixes the table attribute to the upper-cased table name before calling
			// sapadoRFCGetTable.
			rsd.VJ("<rsb:script method='GET'>\n  <rsb:set attr='table' value='" + tableName.ToUpper() +"'/>\n");
			rsd.VJ("  <rsb:call op='sapadoRFCGetTable'>\n");
			rsd.VJ("    <rsb:push/>\n");
			rsd.VJ("  </rsb:call>\n");
			rsd.VJ("\n</rsb:script>\n\n\n");
			rsd.VJ("</rsb:script>");
			CommonHelpers.WriteFileText(this._context, rsd.ToString(), filename, false);

			// finish the result set
			_context.SetFieldValue("result", "success");
			_context.SetFieldValue("schemafile", location);
			// Columns reports how many descriptors were collected, one per DFIES_TAB row seen.
			_context.SetFieldValue("columns", (localColumnInfo.w()+""));

			_context.SetParameter("Schema: "+tableName+".rsd", "The schema "+ location+" was created.");
		}

		/// <summary>
		/// Each record carries Name/Value pairs and a Row number. When Row differs from rowNumber,
		/// rowNumber is updated and the same pair is retried through i--, so every pair lands in
		/// GetColumn(rowNumber). E.g. a first record with Row 0 matches the initial rowNumber
		/// directly, while one with Row 3 first switches rowNumber to 3.
		/// </summary>
		public void ReceiveRow(ColumnInfo2 record) 
		{

			if(CommonHelpers.IsNullOrEmpty(record.Vi("Table")) || !"DFIES_TAB".Equals(record.Vi("Table")))
			{
				return;
			}

			for(int i =0;i<record.Vb("Name");i++) 
			{
				if((CommonHelpers.ParseInteger(record.Vi("Row")) == rowNumber)) 
				{
					if(("FIELDNAME".Equals(record.mL("Name", i))))
					{
						String cName = record.mL("Value", i);
						SapValueConverter.FieldDescriptor fz = GetColumn(rowNumber);
						// A name that SanitizeIdentifier changes keeps its original text in Label;
						// an unchanged name leaves Label null.
						String validatedColumnName = SanitizeIdentifier(cName);

						String jsonPath = null;
						if (!cName.Equals(validatedColumnName))
						{
							jsonPath = cName;
						}
						fz.FieldName = validatedColumnName;
						fz.Label = jsonPath;
					}
					else if("INTLEN".Equals(record.mL("Name", i))) 
					{
						SapValueConverter.FieldDescriptor fz = GetColumn(rowNumber);
						fz.Size = CommonHelpers.ParseInteger(record.mL("Value", i));
					}
					else if("LENG".Equals(record.mL("Name", i))) 
					{
						SapValueConverter.FieldDescriptor fz = GetColumn(rowNumber);
						fz.Position = CommonHelpers.ParseInteger(record.mL("Value", i));
					}
					else if("OUTPUTLEN".Equals(record.mL("Name", i))) 
					{
						SapValueConverter.FieldDescriptor fz = GetColumn(rowNumber);
						fz.MaxLength = CommonHelpers.ParseInteger(record.mL("Value", i));
					}
					else if("INTTYPE".Equals(record.mL("Name", i))) 
					{
						SapValueConverter.FieldDescriptor fz = GetColumn(rowNumber);
						fz.TypeCode = record.mL("Value", i);
					}
					else if("DATATYPE".Equals(record.mL("Name", i))) 
					{
						SapValueConverter.FieldDescriptor fz = GetColumn(rowNumber);
						fz.DataElement = record.mL("Value", i);
					}
					else if("FIELDTEXT".Equals(record.mL("Name", i))) 
					{
						SapValueConverter.FieldDescriptor fz = GetColumn(rowNumber);
						fz.Description = record.mL("Value", i);
					}
					else if("DECIMALS".Equals(record.mL("Name", i))) 
					{
						SapValueConverter.FieldDescriptor fz = GetColumn(rowNumber);
						fz.RawLength = record.mL("Value", i);
					}
					else if("KEYFLAG".Equals(record.mL("Name", i))) 
					{
						SapValueConverter.FieldDescriptor fz = GetColumn(rowNumber);
						// Only an exact X marks a key field; any other value, including empty,
						// clears the flag.
						if(record.mL("Value", i).Equals("X"))
						{
							fz.IsKey = true;
						} else 
						{
							fz.IsKey = false;
						}
					}
				}
				else 
				{
					rowNumber = CommonHelpers.ParseInteger(record.Vi("Row"));
					i--;
				}
			}

			return;
		}

		/// <summary>
		/// Returns the descriptor at index, or appends a new one when index is past the end. Only
		/// one is appended per call, so with two entries, index 5 still appends just one, at
		/// position 2.
		/// </summary>
		private SapValueConverter.FieldDescriptor GetColumn(int index) 
		{
			if(localColumnInfo.w()>index) 
			{
				return (SapValueConverter.FieldDescriptor)localColumnInfo.s(index);
			} 
			else 
			{
				SapValueConverter.FieldDescriptor fz = new SapValueConverter.FieldDescriptor();
				localColumnInfo.Add(fz);
				return fz;
			}
		}

		private ColumnIndex localColumnInfo = new ColumnIndex();
		/// <summary>
		/// Row number of the DFIES_TAB row currently being filled; it starts at 0 and is updated by
		/// ReceiveRow.
		/// </summary>
		private int rowNumber = 0;
	}
}
