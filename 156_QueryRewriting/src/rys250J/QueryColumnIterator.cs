using System;

namespace rys250J
{
    /// <summary>
    /// Gets the Table Columns for an ABAP Query.
    /// </summary>
    class QueryColumnIterator : rys250J.SAPCatalogIterator, ResultSetIterator
    {
      /// <summary>
      /// Restarts the iterator with the new request.
      /// </summary>
      /// <param name="request">The request.</param>
      public void Restart(Request request)
      {
          // Builds column rows for one query. First it collects the query's variants, then its
          // fields, and it finishes with a "Variant" pseudo column.
          init(request);
          queryfunctionresult = new SimpleData();

          baseCatalogName = props.GetCatalogName();
          baseSchemaName = props.GetSchemaName();
          simpleNames = props.GetBool("UseSimpleNames", simpleNames);

          TableColSchema sticker = TableLookup.getTableSchema(request, request.getParameter("tablename"), true);
          string tablename = sticker.getString("other:internaltablename");
          string usergroup = sticker.getString("other:usergroup");
          string workspace = sticker.getString("other:workspace");

          // A '*' in the internal query name is rejected before any remote call, because a
          // wildcard cannot name a single query.
          if (tablename.IndexOf("*") > -1)
          {
            throw DriverError.Create(ErrorCode.InvalidQuery, "The query cannot contain a \'*\' when creating a schema for the query."
                , new Object[] { });
          }
          blockReq.setBlockProperty("Query", tablename);
          blockReq.setBlockProperty("UserGroup", usergroup);
          blockReq.setBlockProperty("Workspace", workspace);

          // We set the queryinfofunctionmode property so that we know whether we are retrieving
          // the variants or the columns of a query.
          queryinfofunctionmode = "sapListQueries";
          // First get the variants of the query.
          ((IBlockExecutor)request).executeBlockRequest(new QueryListWorker(), blockReq, this);

          queryinfofunctionmode = "sapGetQueryInfo";
          // Get the columns for the query.
          ((IBlockExecutor)request).executeBlockRequest(new QueryInfoWorker(), blockReq, this);

          // Fields are fired in the order the worker returned them, and the Variant pseudo column
          // always comes last.
          int i = 0;
          while (i < queryfunctionresult.Count())
          {
            addColumnData(request, (QueryColumnIterator.QueryColumnInfo) queryfunctionresult.get(i), simpleNames);

            i++;
          }

          QueryColumnIterator.QueryColumnInfo le_fieldinfo = new QueryColumnIterator.QueryColumnInfo();
          le_fieldinfo.fieldName = "Variant";
          le_fieldinfo.fieldDescr = "The variant for the query.";
          // queryPre set to true makes the Variant column come out with IsPseudoColumn=true.
          le_fieldinfo.queryPre = true;

          addColumnData(request, le_fieldinfo, simpleNames);
      }

      /// <summary>
      /// Adds the fielddescription.
      /// </summary>
      /// <param name="lsticker">The lsticker.</param>
      /// <param name="fielddata">The fielddata.</param>
      /// <param name="simplename">The simplename.</param>
      private static void addColumnData(Request lsticker, QueryColumnIterator.QueryColumnInfo fielddata, bool simplename)
      {
          // A zero or negative length skips every size and precision property, so no ColumnSize is
          // written for that column.
          String ldatatype = fielddata.getDataType();


          lsticker.setProperty("ColumnName", (simplename == true) ? Util.shortFieldName(fielddata.fieldName) : fielddata.fieldName);
          lsticker.setProperty("DataTypeName", ldatatype);
          if (fielddata.fieldLength > 0)
          {
              // mapDataType never returns "decimal", so this branch is reached only if the stored
              // type comes from elsewhere. The scale is fixed at 2 and not taken from
              // fielddata.decimals.
              if ("decimal".Equals(ldatatype)) 
              {
                  lsticker.setProperty("NumericPrecision", "" + (fielddata.fieldLength))
                      ;
                  lsticker.setProperty("NumericScale", "2");
              }
              else if (("integer".Equals(ldatatype)) || ("double".Equals(ldatatype)))
              {
                  lsticker.setProperty("NumericPrecision", "" + (fielddata.fieldLength))
                      ;
              }
              else if ("time".Equals(ldatatype))
              {
                  lsticker.setProperty("NumericScale", "0");
              }

              lsticker.setProperty("ColumnSize", "" + (fielddata.fieldLength))
                  ;
          }
          // An empty description falls back to the field name. A null fieldDescr would throw here.
          lsticker.setProperty("Description", fielddata.fieldDescr.Equals("")
                  ? fielddata.fieldName : fielddata.fieldDescr);            

          // Only the exact value "output" (case-sensitive) counts as not reflected. Any other
          // class, including null-free input classes, gets reflectvalue=true. A null type would
          // throw.
          if (fielddata.type.Equals("output")) {
            lsticker.setProperty("other:reflectvalue", "false");
          } else {
            lsticker.setProperty("other:reflectvalue", "true");
          }
          lsticker.setProperty("other:inputindex", fielddata.inputindex != null ? fielddata.inputindex : "");
          lsticker.setProperty("IsPseudoColumn", Util.b2s(fielddata.queryPre));
          lsticker.setProperty("IsReadOnly", "true");

          lsticker.fireRowEvent();
      }

      /// <summary>
      /// Event method used to handle a Resultset that contains information about 
      /// one Query field or variant.  The field information is stored in the class variable 
      /// queryfunctionresult.
      /// </summary>
      /// <param name="resultset">The resultset.</param>
      public void  resultSetData(ResultSetIf resultset)
      {
          QueryColumnIterator.QueryColumnInfo fielddata;

          // In this case, the functionmode = "sapListQueries" which means the name of all the Query Variants is returned
          if (queryinfofunctionmode.Equals("sapListQueries"))
          {
              // Variant names are joined with commas into querynamelist, for example "V1,V2". The
              // list only grows; it is not reset on Restart.
              if (querynamelist.Length > 0)
              {
                  querynamelist = querynamelist + "," + resultset.getString("Variant");
              }
              else
              {
                  querynamelist = resultset.getString("Variant");
              }
          }
          else
          {
              // Actually get the list of columns for the query input.
              fielddata = new QueryColumnIterator.QueryColumnInfo();

              fielddata.fieldDescr = resultset.getString("FieldDescription");
              fielddata.type = resultset.getString("FieldClass");
              // This check is case-insensitive, unlike the Equals test in addColumnData. A class
              // spelled "Output" is therefore not a pseudo column, yet it still gets
              // reflectvalue=true.
              if (Util.EqualsSimple(fielddata.type, "output")) 
              {
                  fielddata.queryPre = false;
              }
              else
              {
                fielddata.queryPre = true;
              }
              fielddata.inputindex = resultset.getString("FieldInputIndex");

              // The API name is preferred over the raw field name whenever it is non-empty. Either
              // one is unquoted first.
              if (!Util.IsEmpty(resultset.getString("FieldApiName")))
              {
                  fielddata.fieldName = Util.UnquoteIdentifier(resultset.getString("FieldApiName"))
                      ;
              }
              else
              {
                  fielddata.fieldName = Util.UnquoteIdentifier(resultset.getString("FieldName"))
                      ;
              }
              // The raw type is lower-cased and mapped. Both packeddecimal and float become
              // "double", and anything unrecognised becomes "string". A null type throws in
              // ToLower.
              fielddata.setDataType(resultset.getString("FieldType"));

              if (!Util.IsEmpty(resultset.getString("FieldDecimals")))
              {
                  fielddata.decimals = Util.StringToInt(resultset.getString("FieldDecimals"));
              }
              // An empty length leaves fieldLength at 0, which later suppresses all size
              // properties.
              if (!Util.IsEmpty(resultset.getString("FieldLength")))
              {
                  fielddata.fieldLength = Util.StringToInt(resultset.getString("FieldLength"));
              }

              queryfunctionresult.Add(fielddata);
          }
      }


        /// <summary>
        /// This is an instance field that Restart replaces with an empty list at the start of
        /// each run.
        /// </summary>
        private SimpleData queryfunctionresult = new SimpleData();
        private string querynamelist = "";
        private string queryinfofunctionmode = "";

        private bool simpleNames = false;

        private string baseCatalogName = null;
        private string baseSchemaName = null;

        public QueryColumnIterator()
        {
        }

        /// <summary>Information about one field of an ABAP Query.</summary>
        internal sealed class QueryColumnInfo
        {
            private string dataType = "";
            public string fieldDescr = "";
            public string fieldName = "";
            public string type = "";
            public string inputindex = "";
            public int fieldLength = 0;
            public int decimals = 0;
            public bool queryPre = false;

            public QueryColumnInfo()
            {
            }

            public string getDataType()
            {
                string ltype = dataType;
                return ltype;
            }

            public void setDataType(string ltype)
            {
                dataType = mapDataType(ltype);
            }

            /// <summary>
            /// Maps the query field type to the data type of the column.
            /// </summary>
            private string mapDataType(string ltype)
            {
                string lresult = "";
                ltype = ltype.ToLower();

                if (ltype.Equals("date"))
                {
                    lresult = "date";
                }
                else if (ltype.Equals("time"))
                {
                    lresult = "time";
                }
                else if (ltype.Equals("integer"))
                {
                    lresult = "integer";
                }
                else if (ltype.Equals("packeddecimal") || ltype.Equals("float"))
                {
                    lresult = "double";
                }
                else
                {
                    lresult = "string";
                }
                return lresult;
            }
        }
    }
}
