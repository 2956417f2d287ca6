using System;
using System.Text;

namespace rys250J
{
    /// <summary>
    /// This is an Iterator to be used when getting Column information for the SAP Tables from BAPIs.
    /// </summary>
    class RFCColumnsIterator : rys250J.SAPCatalogIterator, ResultSetIterator
    {
      /// <summary>
      /// Builds the column rows for one dictionary table in four steps: fetch field info through
      /// DDIF_FIELDINFO_GET, read check-table references from DD05Q, fire one row per field with a
      /// derived initial value, then optionally add a replication pseudo column.
      /// </summary>
      public void Restart(Request request)
      {
          string labeltype;
          string lname;

          init(request);

          labeltype = props.GetProperty("UseLabels");
          // Labels apply to columns only for "Columns" or "TablesAndColumns". Once set to true,
          // usetablelabels is never reset on a later Restart.
          if (Util.EqualsSimple(labeltype, "Columns") || Util.EqualsSimple(labeltype, "TablesAndColumns"))
          {
              usetablelabels = true;
          }

          simpleNames = props.GetBool("UseSimpleNames", simpleNames);
          useInternalNames = props.GetBool("UseInternalNames", useInternalNames);

          lname = request.getParameter("tablename");
          // With labels on, the exposed table name may be a label, so the internal name from the
          // table schema is used for the remote calls. An empty alias keeps the name as given.
          if (usetablelabels)
          {
            string lalias = TableLookup.getTableSchema(request, lname, true).getString("other:internaltablename");
            if (!Util.IsEmpty(lalias))
            {
              lname = lalias;
            }
          }

          blockReq.setBlockProperty("param:tabname", lname);
          blockReq.setBlockProperty("Function", "DDIF_FIELDINFO_GET");

          // fieldData is replaced before the function call, because resultSetData fills it by row
          // index through getFieldInfo.
          fieldData = new SimpleData();
          columnNameCache = new MapLike<string, string>();

          ((IBlockExecutor)request).executeBlockRequest(new SAPFunctionWorker(), blockReq, this);

          // This is true whenever the configured read function is anything other than
          // RFC_READ_TABLE, including when none is set. In that case the output length is used for
          // sizes and padded defaults.
          bool supportreadtable = (!Util.EqualsSimple("RFC_READ_TABLE", blockReq.getProperty("ReadTableFunction")));

          // Determine if null values are possible in this dataset.
          bool lisnullable = Util.EqualsSimple(selectMode, "Null");

          // In the DD05Q objects, the FORKEY and FIELDNAME will be
          // the same if the current fieldname is the primary key.  In this case, we will also want
          // to store the check table and check field for future use

          MapLike<string, string> referencesMap = new MapLike<string, string>();

          blockReq.setBlockProperty("Cols", "FORKEY,FIELDNAME,CHECKTABLE,CHECKFIELD");
          blockReq.setBlockProperty("table", "DD05Q");
          blockReq.setBlockProperty("Query", "( FORTABLE <> \'*\' AND TABNAME = \'" + escapeLiteral(lname) + "\' )");
          blockReq.setBlockProperty("GET_SORTED", "false");

          ResultSetIf[] result = request.getResultSet(new SAPConnectionWorker(), blockReq);

          int lcolumns = result.Length;
          int i = 0;
          while (i < lcolumns)
          {
            ResultSetIf resultsticker = result[i];

            string o_forkey = resultsticker.getString("FORKEY").Trim()
              ;
            string columnname = resultsticker.getString("FIELDNAME").Trim()
              ;

            // Only rows where FORKEY equals FIELDNAME are kept, meaning the field is its own
            // foreign key. Their check table and check field become the column's References value,
            // for example "[T000].[MANDT]".
            if (!o_forkey.Equals(columnname))
            {
              i++;
              continue;
            }
            // This implies that we have the primary key, so we want to record
            // the references to the check column as well
            string checktable = resultsticker.getString("CHECKTABLE").Trim()
              ;
            string checkfield = resultsticker.getString("CHECKFIELD").Trim()
              ;

            // If the same field appears more than once, the last row wins.
            referencesMap.put(columnname, new StringBuilder().Append("[").Append(checktable).Append("].[").Append(checkfield).Append("]").ToString());


            i++;
          }

          int j = 0;
          while (j < fieldData.Count())
          {
            SAPCatalogIterator.RFCColumnInfo fielddata = (SAPCatalogIterator.RFCColumnInfo)fieldData.get(j);
            string ldefaultValue = "";

            // Packed and decimal dictionary types get "0" followed by one zero per decimal place.
            // For example, 3 decimals give "0.000", and 0 decimals give "0".
            if (fielddata.typeName.Equals("QUAN") || fielddata.typeName.Equals("DEC") || fielddata.typeName.Equals("D34D") || fielddata.typeName.Equals("D34R") || fielddata.typeName.Equals("D34S") || fielddata.typeName.Equals("D16D") || fielddata.typeName.Equals("D16R") || fielddata.typeName.Equals("D16S")) 
            {
                ldefaultValue = "0";
                int k = 0;
                while (k < fielddata.getDecimals())
                {
                    if (k == 0)
                    {
                        ldefaultValue = ldefaultValue + ".";
                    }
                    ldefaultValue = ldefaultValue + "0";
                    k++;
                }
            } 
            else if (fielddata.getDataType().Equals("int")) 
            {
                ldefaultValue = ldefaultValue + "0";
            } 
            else if (fielddata.typeName.Equals("TIMS")) 
            {
                ldefaultValue = "000000";
            } 
            else 
            {
                if (fielddata.typeName.Equals("DATS")) 
                {
                    ldefaultValue = "00000000";
                } 
                else 
                {
                    // For ABAP type N, the default is a run of zeros when the connection uses
                    // fixed-width numeric text, otherwise a single "0". The length is the output
                    // length when supportreadtable is true, for example length 4 gives "0000".
                    if (fielddata.languageType.Equals("N")) 
                    {
                        if (connectionInfo.usesFixedNumericText()) {
                          int le_length = fielddata.length;
                          if (supportreadtable) {
                            le_length = fielddata.outputLength;
                          }

                          int k = 0;
                          while (k < le_length)
                          {
                            ldefaultValue = ldefaultValue + "0";
                            k++;
                          }
                        } else {
                          ldefaultValue = ldefaultValue + "0";
                        }
                    } 
                    else if (fielddata.languageType.Equals("P") || fielddata.languageType.Equals("X") || fielddata.languageType.Equals("D") || fielddata.languageType.Equals("T"))
                    {
                        int le_length = fielddata.length;
                        if (supportreadtable) {
                            le_length = fielddata.outputLength;
                        }

                        int k = 0;
                        while (k < le_length)
                        {
                            ldefaultValue = ldefaultValue + "0";
                            k++;
                        }
                    } 
                    else if (fielddata.languageType.Equals("C")) 
                    {
                        int le_length = fielddata.length;
                        if (supportreadtable) {
                            le_length = fielddata.outputLength;
                        }

                        int k = 0;
                        while (k < le_length)
                        {
                            ldefaultValue = ldefaultValue + " ";
                            k++;
                        }
                    } 
                    else if (fielddata.languageType.Equals("F")) 
                    {
                        ldefaultValue = "0.000000000E+00";
                    }
                }
            }

            string ltype = fielddata.getDataType();
            string lcolumnName = "";
            // useInternalNames picks the raw dictionary field name over the label or converted
            // name. simpleNames then shortens whichever name was picked.
            if (useInternalNames)
            {
              if (simpleNames)
              {
                lcolumnName = Util.shortFieldName(fielddata.internalName);
              } else
              {
                lcolumnName = fielddata.internalName;
              }
            } else
            {
              if (simpleNames)
              {
                lcolumnName = Util.shortFieldName(fielddata.name);
              } else
              {
                lcolumnName = fielddata.name;
              }
            }

            request.setProperty("ColumnName", lcolumnName);
            request.setProperty("DataTypeName", ltype);
            request.setProperty("IsKey", "" + (fielddata.iskey));
            // Every column gets the same nullability, taken from selectMode.
            request.setProperty("IsNullable", Util.b2s(lisnullable));

            // ColumnSize for strings: the output length when supportreadtable is true. Otherwise
            // it is the length for C and N types, the length for type g when it is SSTR, and -1
            // (unbounded) for other g types and for y, u, v and h. Any remaining type uses the
            // internal length.
            if (ltype.Equals("string"))
            {
              int colsize = fielddata.internalLength;
              if (supportreadtable) {
                colsize = fielddata.outputLength;
              } else {
                if ((fielddata.languageType.Equals("C")) || (fielddata.languageType.Equals("N")))
                {
                  colsize = fielddata.length;
                } else {
                  if (fielddata.languageType.Equals("g"))
                  {
                    // Check if the data type is SSTRING in which case there is a max length.
                    if (Util.EqualsSimple(fielddata.typeName, "SSTR"))
                    {
                      colsize = fielddata.length;
                    } else {
                      colsize = -1;
                    }
                  } else {
                    if ((fielddata.languageType.Equals("y")) || (fielddata.languageType.Equals("u")) || (fielddata.languageType.Equals("v")) || (fielddata.languageType.Equals("h")))
                    {
                      colsize = -1;
                    }
                  }
                }
              }
              request.setProperty("ColumnSize", "" + (colsize));
            }
            else if (("decimal".Equals(ltype)) || ("int".Equals(ltype)) || ("double".Equals(ltype)))
            {
                request.setProperty("NumericScale", "" + (fielddata.getDecimals()))
                    ;
                // Precision is the dictionary LENG value and scale comes from DECIMALS. For
                // example, a LENG of 13 with 2 decimals gives precision 13 and scale 2.
                request.setProperty("NumericPrecision", "" + (fielddata.length))
                    ;
            }
            else if ("time".Equals(ltype))
            {
              request.setProperty("NumericScale", "0");
            }
            request.setProperty("Description", Util.IsEmpty(fielddata.description)
              ? fielddata.name : fielddata.description);
            request.setProperty("other:internalname", fielddata.internalName);
            // References are matched on the internal field name because the DD05Q rows use raw
            // names. A label or simple name would not match.
            if (referencesMap != null && referencesMap.ContainsKey(fielddata.internalName))
            {
              request.setProperty("References", referencesMap.get(fielddata.internalName));
            }
            request.setProperty("other:datatype", fielddata.typeName);
            request.setProperty("other:abaptype", fielddata.languageType);
            request.setProperty("other:leng", "" + (fielddata.length));
            request.setProperty("other:outputlen", "" + (fielddata.outputLength));
            request.setProperty("other:initialvalue", ldefaultValue);
            request.setProperty("IsReadOnly", "true");

            request.fireRowEvent();

            j++;
          }

          // If we are using replication fields, then we add a pseudo column for the ReplicateDateTimeColumn.
          if (props.GetBool("UseAdvancedReplication", true))
          {
            blockReq.setBlockProperty("Cols", "TABNAME");
            // This reuses blockReq, so the Cols, Query and Table properties from the DD05Q request
            // are overwritten here. Properties not set here, such as GET_SORTED, carry over.
            blockReq.setBlockProperty("Query", "( TABNAME = \'" + escapeLiteral(lname) + "\' )");
            blockReq.setBlockProperty("RowCount", "1");
            blockReq.setBlockProperty("Table", "TCDOB");

            ResultSetIf[] rowdata = request.getResultSet(new SAPConnectionWorker(), blockReq);
            if (rowdata.Length > 0)
            {
              request.setProperty("ColumnName", "ReplicateDateTimeColumn");
              request.setProperty("IsPseudoColumn", "true");
              request.setProperty("DataTypeName", "datetime");
              request.fireRowEvent();
            }
          }
      }
      
      /// <summary>Event method that collects the field information returned
      /// in the DFIES_TAB table.
      /// </summary>
      /// <param name="resultset">The resultset.</param>
      public void  resultSetData(ResultSetIf resultset)
      {
          int i;
          String parmtype;
          String value;

          // Only DFIES_TAB rows are read. Each call holds name/value pairs, and the "Row" value is
          // compared with rownum to know which field they belong to.
          if ((!Util.IsEmpty(resultset.getString("Table")) && "DFIES_TAB".Equals(resultset.getString("Table"))))
          {
              for (i = 0; i < resultset.getInt("Name"); i++)
              {
                // Check to see if the row number is new.
                if (Util.StringToInt(resultset.getString("Row")) == rownum)
                {
                  parmtype = resultset.value("Name", i);

                  if ("FIELDNAME".Equals(parmtype))
                  {
                      SAPCatalogIterator.RFCColumnInfo fieldrow = getFieldInfo(rownum);
                      value = resultset.value("Value", i);

                      string value2 = SAPCatalogIterator.convertAbapNameToNormalSQL(value);

                      // The raw name is always stored as internalName. name is set from it only
                      // when no label has been stored yet, so a label from SCRTEXT_M wins when it
                      // arrives first.
                      fieldrow.internalName = value;

                      // If no label was set, use the converted internal name.
                      if (Util.IsEmpty(fieldrow.name))
                      {
                        fieldrow.name = value2;
                      }
                      continue;
                  }
                  // Get the alias title fields from the resultset
                  if (usetablelabels && "SCRTEXT_M".Equals(parmtype))
                  {
                      SAPCatalogIterator.RFCColumnInfo fieldrow = getFieldInfo(rownum);

                      // In case the name is empty.
                      if (!Util.IsEmpty(resultset.value("Value", i)))
                      {
                          // Labels are made unique without regard to case, so two fields with the
                          // same title become "Title" and "Title2".
                          fieldrow.name = findUniqueName(resultset.value("Value", i));
                      }
                  }
                  else if ("INTLEN".Equals(parmtype))
                  {
                      SAPCatalogIterator.RFCColumnInfo fieldrow = getFieldInfo(rownum);

                      fieldrow.internalLength = Util.StringToInt(resultset.value("Value", i));
                  }
                  else if ("LENG".Equals(parmtype))
                  {
                      SAPCatalogIterator.RFCColumnInfo fieldrow = getFieldInfo(rownum);
                      fieldrow.length = Util.StringToInt(resultset.value("Value", i));

                  }
                  else if ("OUTPUTLEN".Equals(parmtype))
                  {
                    SAPCatalogIterator.RFCColumnInfo fieldrow = getFieldInfo(rownum);
                    fieldrow.outputLength = Util.StringToInt(resultset.value("Value", i));

                  }
                  else if ("INTTYPE".Equals(parmtype))
                  {
                      SAPCatalogIterator.RFCColumnInfo fieldrow = getFieldInfo(rownum);
                      fieldrow.languageType = resultset.value("Value", i);

                  }
                  else if ("DATATYPE".Equals(parmtype))
                  {
                      SAPCatalogIterator.RFCColumnInfo fieldrow = getFieldInfo(rownum);
                      fieldrow.typeName = resultset.value("Value", i);

                  }
                  else if ("FIELDTEXT".Equals(parmtype))
                  {
                      SAPCatalogIterator.RFCColumnInfo fieldrow = getFieldInfo(rownum);
                      fieldrow.description = resultset.value("Value", i);

                  }
                  else if ("DECIMALS".Equals(parmtype))
                  {
                      SAPCatalogIterator.RFCColumnInfo fieldrow = getFieldInfo(rownum);
                      fieldrow.decimals = resultset.value("Value", i);
                  }
                  else if ("KEYFLAG".Equals(parmtype))
                  {
                      SAPCatalogIterator.RFCColumnInfo fieldrow = getFieldInfo(rownum);

                      if (Util.EqualsSimple(resultset.value("Value", i), "X"))
                      {
                          fieldrow.iskey = true;
                      }
                      else
                      {
                          fieldrow.iskey = false;
                      }
                  }
                } else {
                  rownum = Util.StringToInt(resultset.getString("Row"));
                  i--;
                }
              }
          }
      }

      /// <summary>
      /// Returns the row at the given index, or appends a new one when the index is at or past the
      /// end. This assumes row numbers arrive in order from 0; skipping an index would give the
      /// wrong row.
      /// </summary>
      private SAPCatalogIterator.RFCColumnInfo getFieldInfo(int rownum)
      {
          SAPCatalogIterator.RFCColumnInfo fieldrow;

          if (fieldData.Count() > rownum)
          {
              fieldrow = (SAPCatalogIterator.RFCColumnInfo) fieldData.get(rownum)
                  ;
          }
          else
          {
              fieldrow = new SAPCatalogIterator.RFCColumnInfo(connectionInfo);
              fieldData.Add(fieldrow);
          }
          return fieldrow;
      }

      /// <summary>
      /// Gets the unique name of the column.  For example, if there is a column named CarrID and 
      /// and another column called CarrCode, the Title for both of these columns in SAP Flights
      /// is Airline Key.  In that case, this function would return the title and the title followed by 2
      /// as the unique names for the two columns.  We need unique columnnames in this implementation.
      /// Otherwise, the ODBC metadata would contain duplicate column names.
      /// </summary>
      /// <param name="name">The name of the column.</param>
      /// <returns>The unique column name.</returns>
      private String findUniqueName(String name)
      {
          String lname = name;

          int i = 2;
          // The check is case-insensitive, but the suffix number keeps counting, for example
          // "Key", "Key2", "Key3". The cache is cleared on each Restart, so names are reserved
          // only within one call.
          while (columnNameCache.ContainsKey(lname.ToLower()))
          {
              lname = name + i;
              i++;
          }

          columnNameCache.put(lname.ToLower(), lname);

          return lname;
      }

      private static string escapeLiteral(string value)
      {
          return value == null ? null : value.Replace("'", "''");
      }

      // The field information that we have cached.
      private SimpleData fieldData = new SimpleData();

      private int rownum = 0;
      
      private bool simpleNames = false;
      private bool useInternalNames = false;

      private bool usetablelabels = false;

      /// <summary>
      /// This map is used to keep track of duplicate column names, and to avoid having the same exact
      /// column name twice in the resultset.  We might have the case where we have a labelled column, 
      /// and its actual column has a different name.  If we end up having multiple columns that have
      /// the same label, then we would have two columns with the same name.  In that case, we want
      /// to avoid having the same case-insensitive column names in the RFC Columns resultset more than
      /// once.  Otherwise, we would get errors for duplicate column names for ODBC.
      /// </summary>
      private MapLike<string, string> columnNameCache = new MapLike<string, string>();

      public RFCColumnsIterator()
      {
      }
    }
}
