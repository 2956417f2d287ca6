/*
 * Turns a table request into a REST call on one configured resource and reshapes each returned
 * row. ExecuteRequest checks the Resource setting, derives the singular entry name, loads column
 * metadata and lets PerformXPathDiscovery sort the columns into key, date, required, list and path
 * collections. Depending on Action, it adds paging parameters and JSON response paths for a
 * select, or turns input values into paired request XPath and value entries for an insert, update
 * or delete, then plans the chosen operation. ProcessResponseRow normalizes date and time values
 * and writes the rows@next token, or only captures the entry's URL while IsFetchingModifyUrl is
 * set.
 */
using System;

namespace App.Session {

  /// <summary>
  /// The fields hold the state of one request. ExecuteRequest and PerformXPathDiscovery fill them,
  /// and ProcessResponseRow, AddPayloadAndAttributes and the other helpers read them later.
  /// </summary>
  internal class SdataConnector : IPrimaryConnector, IConnectorProcedure {

    protected internal CommandContext Context;
    protected internal string ActionVerb;
    protected internal string ResourceName;
    protected internal string EntryName;
    /// <summary>
    /// Set by ExecuteRequest to a select operation for Get and to a write operation for Post, Put
    /// and Delete.
    /// </summary>
    protected internal IPrimaryConnector Operation;
    /// <summary>
    /// Defaults to "/json/$resources/". Column xPaths that do not start with "/" are treated as
    /// relative to this element.
    /// </summary>
    protected internal string RepeatElementPath;
    /// <summary>
    /// When set, list columns whose absolute xPath starts with this value are kept out of
    /// ListColumns.
    /// </summary>
    protected internal string SubRepeatElement;
    protected internal ConnectionInfo[] Columns;
    /// <summary>
    /// Comes from the "_where" command properties. It is used as an extra payload source on Put and
    /// is checked for required UUID fields in VerifyRequiredFieldsForRepeatingThing.
    /// </summary>
    protected internal ConnectionInfo WhereClause;

    /// <summary>
    /// Holds the name of the first column marked isKey. Later key columns are ignored because it is
    /// only assigned while still empty.
    /// </summary>
    protected internal string KeyColumn = "";
    protected internal string KeyValue = "";
    /// <summary>
    /// Filled by LoadAggregateColumns the first time AddPayloadAndAttributes finds it empty. Its
    /// entries are AggregateColumn objects.
    /// </summary>
    protected internal CertList AggregateColumns = new CertList();
    /// <summary>
    /// Stores lower-cased column names, so lookups must lower-case first, as PopulateOutputColumns
    /// does.
    /// </summary>
    protected internal ItemList<string> ListColumns = new ItemList<string>();
    protected internal ItemList<string> RequiredColumns = new ItemList<string>();
    protected internal ItemList<string> DateTimeColumns = new ItemList<string>();
    protected internal ItemList<string> DateColumns = new ItemList<string>();
    protected internal ItemList<string> TimeColumns = new ItemList<string>();
    /// <summary>
    /// XPathByColumn and ColumnPrefixes are keyed by lower-cased column name. RequiredIfPresent is
    /// keyed by the column name as given and maps to the action verb under which the column is
    /// required.
    /// </summary>
    protected internal StringMap<string,string> XPathByColumn = new StringMap<string,string>();
    protected internal StringMap<string,string> RequiredIfPresent = new StringMap<string,string>();
    protected internal StringMap<string,string> ColumnPrefixes = new StringMap<string,string>();

    /// <summary>
    /// Counts the rows delivered so far across pages. It is seeded from the first part of rows@next
    /// and incremented once per row in ProcessResponseRow.
    /// </summary>
    protected internal int RowOffset = 0;
    /// <summary>
    /// A value of -1 means no row limit. The checks treat any value of zero or below as unset when
    /// capping PageSize.
    /// </summary>
    protected internal int MaxOutputItems = -1;
    /// <summary>
    /// True only during the nested Plan call in GetModifyUrl, so that ProcessResponseRow stores
    /// ModifyUrl instead of pushing a row.
    /// </summary>
    protected internal bool IsFetchingModifyUrl = false;
    protected internal string UpdateUrl = "";

    public SdataConnector() {
    }

    /// <summary>
    /// Describes one aggregate input column backed by a child table. ElementNames maps lower-cased
    /// child column names to camel-case element names, ValueXPaths maps them to their configured
    /// xPaths, and AggregateValue is the raw document that BuildAggregateFields parses.
    /// </summary>
    protected internal sealed class AggregateColumn {

      public string TableName = "";
      public string AggregateColumnName = "";
      public string XPath = "";
      public StringMap<string,string> ElementNames = new StringMap<string,string>();
      public StringMap<string,string> ValueXPaths = new StringMap<string,string>();
      public string AggregateValue = "";

      public AggregateColumn() {
      }
    }

    /// <summary>
    /// Returns a fixed descriptor with wildcard input and output entries, because the accepted
    /// inputs depend on the action.
    /// </summary>
    public string GetProcedureDescription() {
      TextBuilder infoWriter = new TextBuilder();
      infoWriter.Append("<rsb:info                     desc='Performs the desired procedure, setting up the connection first.'>");
      infoWriter.Append("<input name='*'               desc='Inputs may vary for various operations.' />");
      infoWriter.Append("<output name='*'              desc='Entities may be returned with many values.' />");
      infoWriter.Append("</rsb:info>");

      string info = infoWriter.ToString();
      return info;
    }

    public void ExecuteRequest(CommandContext context) {

      // Stored first because every helper reads table metadata, properties and columns through
      // Context.
      this.Context = context;

      ConnectionInfo tableMeta = Context.GetTableMetadata();
      // Connection settings are merged in, so values such as URL and rows@next can be read from
      // one metadata object.
      tableMeta.JoinWith(Context.GetConnection());
      string moreRows = "";

      // Page the request.
      bool skipIt = StringUtil.IsNullOrEmpty(tableMeta.Get("rows@next"));
      // rows@next has the form "offset|startIndex". For example, "50|51" restores RowOffset to 50
      // and sends startIndex=51 in the URL.
      if(!skipIt) {
        string[] pagingParts = StringUtil.Split(tableMeta.Get("rows@next"), "|");
        this.RowOffset = StringUtil.ToInt(pagingParts[0], 0);
        moreRows = pagingParts[1];
      }

      ConnectionHelper.BindArgumentsFromConnection(Context, tableMeta);

      this.ActionVerb = tableMeta.Get("Action");

      // We base our dynamic URL on configured $resource.
      ResourceName = StringUtil.DefaultIfNull(tableMeta.Get("Resource"), "");
      // An empty or missing Resource stops the request, because the URL and entry name are both
      // built from it.
      skipIt = !StringUtil.IsNullOrEmpty(ResourceName);
      if(!skipIt) {
          throw new ConnectorException("AdoGaltaLor", "Resource must be set.");
      }
      // The entry name is the singular of the resource. "Companies" drops "ies" and gains "y" to
      // become "Company", while "Contacts" only drops its last character to become "Contact".
      skipIt = !ResourceName.EndsWith("ies");
      if(!skipIt) {
          EntryName = global::StringUtil.Substring(ResourceName, 0, ResourceName.Length-3) + "y";
      } else {
          EntryName = global::StringUtil.Substring(ResourceName, 0, ResourceName.Length-1);
      }
      RepeatElementPath = StringUtil.DefaultIfNull(tableMeta.Get("RepeatElement"), "/json/$resources/");
      // The defaulted value is written back, so the planned operation sees the same repeat element
      // used here.
      tableMeta.Put("RepeatElement", RepeatElementPath);
      SubRepeatElement = StringUtil.DefaultIfNull(tableMeta.Get("SubRepeatElement"), "");

      // Create columns.
      ConnectionInfo columnQuery = Context.GetTableMetadata();
      ILanguageService sa = (ILanguageService)Context.GetSyntaxAnalyzer("language.service");
      ConnectionInfo commandProps = sa.EnsureCommandProperties("_query");
      ConnectionInfo updateCommandProps = sa.EnsureCommandProperties("_update");
      WhereClause = sa.EnsureCommandProperties("_where");

      columnQuery.Put("query:table", StringUtil.DefaultIfNull(commandProps.Get("Table"),""));
      columnQuery.Put("connectionobject", StringUtil.DefaultIfNull(tableMeta.Get("connectionobject"),""));
      Columns = Context.GetColumns(new SdataQuery(), columnQuery);

      // Must run after Columns is loaded and before KeyValue is read, because it sets KeyColumn
      // and the type and path collections used by every later step.
      PerformXPathDiscovery();

      // The key value is read from the input under the key column's name.
      KeyValue = StringUtil.DefaultIfNull(tableMeta.Get(KeyColumn), "");

      StringMap<string,string> urlParts = new StringMap<string,string>();
      TextBuilder ub = new TextBuilder(StringUtil.DefaultIfNull(tableMeta.Get("URL"),""));
      // A slash is appended only when the configured URL does not already end with one, so that
      // the resource name joins it cleanly.
      skipIt = ub.LastIndexOf("/") == ub.Length()-1;
      if(!skipIt) {
          ub.Append("/");
      }

      ub.Append(ResourceName);
      // With a key value the URL addresses one entry, for example Contacts('abc'). Without one it
      // addresses the whole collection.
      skipIt = StringUtil.IsNullOrEmpty(KeyValue);
      if(!skipIt) {
          ub.Append("('").Append(KeyValue).Append("')");
      }
      // Action is compared case-sensitively, so only the exact spellings Get, Post, Put and Delete
      // are accepted.
      skipIt = !ActionVerb.Equals("Get");
      if(!skipIt) {
          // Pagination and sort via URL parameters.
          QueryArgumentsHelper.CopyCommandAttributes(commandProps, tableMeta, new string[] { "IncludeAttributes", "Where", "Limit", "OrderBy" });
          skipIt = StringUtil.IsNullOrEmpty(tableMeta.Get("MaxOutputItems"));
          if(!skipIt) {
              MaxOutputItems = StringUtil.ToInt(tableMeta.Get("MaxOutputItems"),-1);
              // PageSize is reduced to the rows still allowed. With MaxOutputItems 100, RowOffset
              // 80 and PageSize 50, the remainder is 20, so PageSize becomes "20". When PageSize
              // is unset it parses as -1, so any positive remainder leaves it unchanged.
              skipIt = MaxOutputItems <= 0 || MaxOutputItems-RowOffset >= StringUtil.ToInt(tableMeta.Get("PageSize"),-1);
              if(!skipIt) {
                tableMeta.Put("PageSize", StringUtil.ToString(MaxOutputItems-RowOffset));
              }
          }

          // Every parameter is recorded even when empty, because Protocoler drops empty values
          // when it builds the query string.
          urlParts.Put("select",StringUtil.DefaultIfNull(tableMeta.Get("IncludeAttributes"),""));
          urlParts.Put("where",StringUtil.DefaultIfNull(tableMeta.Get("Where"),""));
          urlParts.Put("include",StringUtil.DefaultIfNull(tableMeta.Get("Include"),""));
          urlParts.Put("startIndex",StringUtil.DefaultIfNull(moreRows,""));
          urlParts.Put("count",StringUtil.DefaultIfNull(tableMeta.Get("PageSize"),""));
          urlParts.Put("orderBy",StringUtil.DefaultIfNull(tableMeta.Get("OrderBy"),""));
          ub.Append("?").Append(Protocoler(urlParts));
          tableMeta.Put("URL", ub.ToString());

          // The response paths must be registered before the select operation is planned, so that
          // rows come back with named values.
          PopulateOutputColumns(tableMeta);
          Operation = new SageUkSelectOperation();

      } else {
          skipIt = !ActionVerb.Equals("Post");
          if(!skipIt) {
              // An insert takes its payload from the update properties. The response path reads
              // the new entry's uuid attribute into the key column.
              AddPayloadAndAttributes(updateCommandProps, tableMeta);
              tableMeta.Put("URL", ub.ToString());
              tableMeta.Put("Operation","INSERT");
              tableMeta.Put("XMLResponsePath#", "/entry/payload/" + this.EntryName + "@uuid");
              tableMeta.Put("XMLResponseAttrName#", KeyColumn);
              Operation = new WriteOperation();

          } else {
              skipIt = !ActionVerb.Equals("Put");
              if(!skipIt) {
                  // An update needs a key, and then a nested select through GetModifyUrl to learn
                  // the entry's own URL. That call throws if no URL comes back.
                  skipIt = !StringUtil.IsNullOrEmpty(KeyValue);
                  if(!skipIt) {
                      throw new ConnectorException("AdoGaltaLor", KeyColumn + " must be set.");
                  }
                  GetModifyUrl(tableMeta, ub.ToString());

                  AddPayloadAndAttributes(updateCommandProps, tableMeta);
                  // The where clause values are written into the payload as well as the update
                  // values.
                  AddPayloadAndAttributes(WhereClause, tableMeta);
                  tableMeta.Put("URL", UpdateUrl);
                  tableMeta.Put("Operation","UPDATE");
                  tableMeta.Put("XMLResponsePath#", "/entry/payload/" + this.EntryName + "@uuid");
                  tableMeta.Put("XMLResponseAttrName#", KeyColumn);
                  Operation = new WriteOperation();

              } else {
                  skipIt = !ActionVerb.Equals("Delete");
                  if(!skipIt) {
                      // A delete carries no payload and only needs the key to address the entry.
                      skipIt = !StringUtil.IsNullOrEmpty(KeyValue);
                      if(!skipIt) {
                          throw new ConnectorException("AdoGaltaLor", KeyColumn + " must be set.");
                      }
                      tableMeta.Put("URL", ub.ToString());
                      tableMeta.Put("Operation","DELETE");
                      tableMeta.Put("XMLResponsePath#",  "/entry/payload/" + this.EntryName + "@uuid");
                      tableMeta.Put("XMLResponseAttrName#", KeyColumn);
                      Operation = new WriteOperation();

                  } else {
                      // No action found!
                      throw new ProcessingException("Only get, post, put, and delete are valid actions.");
                  }
              }
          }
      }

      // Runs the chosen operation with the prepared metadata, passing this connector along with
      // it.
      Context.Plan(Operation, tableMeta, this);
    }

    public void ProcessResponseRow(ConnectionInfo metadata)
    {
      bool skipIt;
      // In modify-URL mode the row is not pushed. Only its ModifyUrl is kept, with any query
      // string removed, so ".../Contacts('x')?select=" becomes ".../Contacts('x')". A '?' in the
      // first position is not treated as a query string.
      if(IsFetchingModifyUrl) {
        UpdateUrl = StringUtil.DefaultIfNull(metadata.Get("ModifyUrl"), "");
        int querystringStart = UpdateUrl.IndexOf('?');
        skipIt = querystringStart <= 0;
        if (!skipIt) {
         UpdateUrl = global::StringUtil.Substring(UpdateUrl, 0, querystringStart);
        }
      } else {
        foreach (string columnName in DateTimeColumns) {
          skipIt = StringUtil.IsNullOrEmpty(metadata.Get(columnName));
          if(!skipIt) {
            string datestring = metadata.Get(columnName);
            DateValue adate;
            // Values with a '/' after the first character go through Parse. All others go through
            // FromDateString. Either way the value is rewritten in ISO form.
            skipIt = datestring.IndexOf('/') <= 0;
            if (!skipIt) {
              adate = new DateValue();
              adate.Parse(datestring);
            } else {
              adate = DateValue.FromDateString(datestring);
            }
            metadata.Put(columnName, adate.Format("yyyy-MM-dd'T'HH:mm:ss"));
          }
        }
        foreach (string columnName in DateColumns) {
          skipIt = StringUtil.IsNullOrEmpty(metadata.Get(columnName));
          if (!skipIt) {
            string datestring = metadata.Get(columnName);
            DateValue adate;
            skipIt = datestring.IndexOf('/') <= 0;
            if (!skipIt) {
              adate = new DateValue();
              adate.Parse(datestring);
            } else {
              adate = DateValue.FromDateString(datestring);
            }
            metadata.Put(columnName, adate.Format("yyyy-MM-dd"));
          }
        }
        foreach (string columnName in TimeColumns) {
          skipIt = StringUtil.IsNullOrEmpty(metadata.Get(columnName));
          if(!skipIt) {
            string datestring = metadata.Get(columnName);
            DateValue adate;
            skipIt = datestring.IndexOf('/') <= 0;
            if (!skipIt) {
              adate = new DateValue();
              adate.Parse(datestring);
            } else {
              adate = DateValue.FromDateString(datestring);
            }
            // Time columns are parsed the same way but formatted with an empty pattern.
            metadata.Put(columnName, adate.Format(""));
          }
        }

        // We have to manually update the offset for any clients who may not listen
        // for TotalResults.
        RowOffset++;
        // RowOffset is counted before the limit check. With MaxOutputItems 100, the 101st row is
        // neither given a paging token nor pushed.
        skipIt = RowOffset > MaxOutputItems && MaxOutputItems >= 0;
        if(!skipIt) {
            // The next start index is StartIndex plus ItemsPerPage, for example 1 + 50 = 51.
            // Without a limit the token is written only while 51 is below TotalResults. With a
            // limit it is skipped once the limit is at or below 51.
            int newStartIndex = StringUtil.ToInt(metadata.Get("StartIndex"),0)+StringUtil.ToInt(metadata.Get("ItemsPerPage"),0);
            skipIt = MaxOutputItems <= newStartIndex && (MaxOutputItems >= 0 || newStartIndex >= StringUtil.ToInt(metadata.Get("TotalResults"),-1));
            if(!skipIt) {
                // The token is rewritten on every row, so the latest row carries the current
                // offset and start index.
                metadata.Put("rows@next", RowOffset+"|"+StringUtil.ToString(newStartIndex));
            }
            Context.PushRow();
        }
      }
    }

    /// <summary>
    /// Registers a response path and attribute name for each column that has an xPath. A relative
    /// path such as "name" is placed under the repeat element, becoming "/json/$resources/name".
    /// List columns use the array form of the entries.
    /// </summary>
    private void PopulateOutputColumns(ConnectionInfo tableMeta) {
        bool skipIt;
        // Populate output columns.
        foreach(ConnectionInfo col in Columns) {
            string colName = StringUtil.DefaultIfNull(col.Get("columnName"), "");
            string xPath = StringUtil.DefaultIfNull(col.Get("other:xPath"),"");
            skipIt = StringUtil.IsNullOrEmpty(xPath);
            if (!skipIt) {
                skipIt = xPath.StartsWith("/");
                if (!skipIt) {
                    xPath = this.RepeatElementPath + (this.RepeatElementPath.EndsWith("/") ? "" : "/") + xPath;
                }
                skipIt = ListColumns.Contains(colName.ToLower());
                if (!skipIt) {
                    // Each path entry is followed by its name entry, so the repeated keys stay
                    // paired in order.
                    tableMeta.Put("JSONResponsePath#", xPath);
                    tableMeta.Put("JSONResponseAttrName#", colName);
                } else {
                    tableMeta.Put("JSONArrayResponsePath#", xPath);
                    tableMeta.Put("JSONArrayResponseAttrName#", colName);
                }
            }
        }

        // Add some fields to get the paging working.
        tableMeta.Put("JSONResponsePath#", "/json/$totalResults");
        tableMeta.Put("JSONResponseAttrName#", "TotalResults");
        tableMeta.Put("JSONResponsePath#", "/json/$startIndex");
        tableMeta.Put("JSONResponseAttrName#", "StartIndex");
        tableMeta.Put("JSONResponsePath#", "/json/$itemsPerPage");
        tableMeta.Put("JSONResponseAttrName#", "ItemsPerPage");
    }

    /// <summary>
    /// Plans a separate select on a copy of the metadata that maps each resource's $url to
    /// ModifyUrl. The request uses an empty select list. The flag is set only around the call, so
    /// ProcessResponseRow fills UpdateUrl instead of pushing rows.
    /// </summary>
    private void GetModifyUrl(ConnectionInfo metaData, string updateUrl) {
        ConnectionInfo modifyUrlXPathData = Context.GetTableMetadata();
        modifyUrlXPathData.JoinWith(metaData);
        modifyUrlXPathData.Put("JSONResponsePath#","/json/$resources/$url");
        modifyUrlXPathData.Put("JSONResponseAttrName#","ModifyUrl");
        modifyUrlXPathData.Put("URL", updateUrl + "?select=");
        this.IsFetchingModifyUrl = true;
        Context.Plan(new SageUkSelectOperation(), modifyUrlXPathData, this);
        this.IsFetchingModifyUrl = false;

        // An empty UpdateUrl after the select means no entry URL came back, and the update cannot
        // proceed.
        bool skipIt = UpdateUrl.Length != 0;
        if (!skipIt) {
            throw new ConnectorException("AdoGaltaLor", "Unable to retrieve Update URL.");
        }
    }

    /// <summary>
    /// Classifies each column once per request. A column joins at most one of the datetime, date
    /// and time lists, since it has a single DataType. Xpaths and prefixes are stored under the
    /// lower-cased name.
    /// </summary>
    private void PerformXPathDiscovery() {
        bool skipIt;
        foreach(ConnectionInfo col in Columns) {
            bool isList = StringUtil.ToBoolean(col.Get("IsList"), false);
            bool isRequired = StringUtil.ToBoolean(col.Get("Required"), false);
            bool isDatetimeColumn = col.Get("DataType").Equals("datetime");
            bool isForDate = col.Get("DataType").Equals("date");
            bool isForTime = col.Get("DataType").Equals("time");
            bool isKeyColumn = StringUtil.ToBoolean(col.Get("isKey"), false);
            string requiredIfPresent = StringUtil.DefaultIfNull(col.Get("other:requiredIfPresent"),"");
            string columnName = col.Get("ColumnName");
            string columnShortName = columnName.ToLower();
            string xPath = StringUtil.DefaultIfNull(col.Get("other:xPath"), "");
            string colPrefix = StringUtil.DefaultIfNull(col.Get("other:colPrefix"), "");

            skipIt = !isKeyColumn;
            if (!skipIt) {
                skipIt = !StringUtil.IsNullOrEmpty(KeyColumn);
                if(!skipIt) {
                    KeyColumn = columnName;
                }
            }
            skipIt = !isDatetimeColumn;
            if(!skipIt) {
                DateTimeColumns.Add(columnName);
            } else {
                skipIt = !isForDate;
                if(!skipIt) {
                    DateColumns.Add(columnName);
                } else {
                    skipIt = !isForTime;
                    if(!skipIt) {
                        TimeColumns.Add(columnName);
                    }
                }
            }
            skipIt = !isRequired;
            if(!skipIt) {
                RequiredColumns.Add(columnName);
            }
            skipIt = StringUtil.IsNullOrEmpty(requiredIfPresent);
            if(!skipIt) {
              this.RequiredIfPresent.Put(columnName, requiredIfPresent);
            }
            skipIt = StringUtil.IsNullOrEmpty(xPath);
            if (!skipIt) {
                this.XPathByColumn.Put(columnShortName, xPath);
            }
            skipIt = StringUtil.IsNullOrEmpty(colPrefix);
            if (!skipIt) {
                this.ColumnPrefixes.Put(columnShortName, colPrefix);
            }
            // List columns need an xPath. The continue only skips adding the column to
            // ListColumns, because that is the last step for the column.
            skipIt = !isList;
            if (!skipIt) {
                skipIt = StringUtil.IsNullOrEmpty(xPath);
                if(!skipIt) {
                    string xPathLower = xPath;
                    skipIt = xPathLower.StartsWith("/");
                    if(!skipIt) {
                        xPathLower = RepeatElementPath + "/" + xPathLower;
                    }
                    // Without a SubRepeatElement every list column with an xPath is kept.
                    skipIt = StringUtil.IsNullOrEmpty(xPathLower) || StringUtil.IsNullOrEmpty(this.SubRepeatElement);
                    if(!skipIt) {
                        skipIt = !xPathLower.StartsWith(this.SubRepeatElement);
                        if (!skipIt) {
                            continue;
                        }
                    }
                    ListColumns.Add(columnShortName);
                }
            }
        }
    }

    /// <summary>
    /// Turns the input values in metaData into paired RequestFieldXPath and RequestFieldValue
    /// entries on cmd. Aggregate columns are handled first, then each remaining input key, except
    /// the key column, is mapped to a payload path under rootPath.
    /// </summary>
    private void AddPayloadAndAttributes(ConnectionInfo metaData, ConnectionInfo cmd) {
    bool skipIt;
    StringMap<string,string> fieldsPassedIn = new StringMap<string,string>();
    // fieldsPassedIn holds only writable columns, mapped from lower-cased name to camel-case
    // element name. The later read-only check relies on this.
    for (int f = 0; f < this.Columns.Length; f++) {
      bool isReadOnly = StringUtil.ToBoolean(this.Columns[f].Get("IsReadOnly"), false);
      skipIt = isReadOnly;
      if (!skipIt) {
        fieldsPassedIn.Put(this.Columns[f].Get("columnName").ToLower(), ToCamelCase(this.Columns[f].Get("columnName")));
      }
    }

    // Verify Required Fields.
    skipIt = !this.ActionVerb.Equals("Post");
    if(!skipIt) {
      foreach(string requiredField in this.RequiredColumns) {
        skipIt = !StringUtil.IsNullOrEmpty(metaData.Get(requiredField));
        if(!skipIt) {
          throw new ConnectorException("AdoGaltaLor", "Missing required column: " + requiredField);
        }
      }
    }
    string prefix = "crm:";
    // The root path for a Contact entry is "/entry/sdata:payload/crm:Contact".
    string rootPath = "/entry/sdata:payload/" + prefix + this.EntryName;
    ItemList<string> columnsSetByAggregate = new ItemList<string>();
    skipIt = !(this.AggregateColumns.Count() == 0);
    if(!skipIt) {
      LoadAggregateColumns(metaData);
    }

    // Prime aggregate fields.
    for(int colNum = 0; colNum < this.AggregateColumns.Count(); colNum++) {
      AggregateColumn ai = (AggregateColumn)this.AggregateColumns.Get(colNum);

      // Only aggregates that appear in the input are expanded. Their names are recorded so the
      // generic loop below does not write them a second time.
      skipIt = metaData.Get(ai.AggregateColumnName) == null;
      if (!skipIt) {
          skipIt = !this.ActionVerb.Equals("Put");
          if (!skipIt) {
              throw new ConnectorException("AdoGaltaLor", "Aggregate data (" + ai.AggregateColumnName + ") is not supported on Update operations.");
          }
        BuildAggregateFields(cmd, ai, rootPath, prefix);
        columnsSetByAggregate.Add(ai.AggregateColumnName.ToLower());
      }
    }

    // Parse out columns and push them to the command.
    string[] metaKeys = metaData.GetKeys();
    for (int i = 0; i < metaKeys.Length; i++) {
      string keyName = metaKeys[i];
      // A key given more than once is rejected. Repeated line items must use distinct "#n"
      // suffixes instead.
      skipIt = metaData.Count(keyName) <= 1;
      if (!skipIt) {
        throw new ConnectorException("AdoGaltaLor", "If you wish to update multiple line items, you must use the hash notation; for example, LineItem_Description#1 or LineItem_Description#2.");
      }
      skipIt = !global::StringUtil.EqualsIgnoreCase(keyName, KeyColumn) && !columnsSetByAggregate.Contains(keyName.ToLower());
      if (skipIt) {
        string keyNameLower = keyName.ToLower();
        string index = "";
        // A "#n" suffix is split off, so "LineItem_Description#2" gives the base name
        // "lineitem_description" and the index "2". The xPath lookup below still uses the whole
        // lower-cased key.
        skipIt = !(keyName.IndexOf('#') > 0);
        if(!skipIt) {
          int indexStart = keyName.IndexOf('#');
          keyNameLower = global::StringUtil.Substring(keyName, 0, indexStart).ToLower();
          index = global::StringUtil.Substring(keyName, indexStart+1);
        }

        string keyNameForXPath = keyName.ToLower();
        TextBuilder updateXPath = new TextBuilder();
        updateXPath.Append(rootPath);

        skipIt = !this.XPathByColumn.ContainsKey(keyNameForXPath);
        if (!skipIt) {
          string xPathFromResponse = this.XPathByColumn.Get(keyNameForXPath);
          VerifyRequiredFieldsForRepeatingThing(metaData, StringUtil.DefaultIfNull(this.ColumnPrefixes.Get(keyNameForXPath), ""));
          skipIt = !xPathFromResponse.StartsWith("postalAddresses");
          if (!skipIt) {
            bool allSet = false;
            // When the path refers to the second resource and no input key maps to a
            // postalAddresses path for the first, the index is lowered to [0], so a single address
            // is written as the first one.
            skipIt = !xPathFromResponse.Contains("$resources[1]");
            if (!skipIt) {
              allSet = true;
              string[] metaKeysAdr = metaData.GetKeys();
              for (int j = 0; j < metaKeysAdr.Length; j++) {
                string keyNameAdr = metaKeysAdr[j];
                string xPathFromResponseAdr = this.XPathByColumn.Get(keyNameAdr.ToLower());
                skipIt = StringUtil.IsNullOrEmpty(xPathFromResponseAdr) || !xPathFromResponseAdr.StartsWith("postalAddresses") || !xPathFromResponseAdr.Contains("$resources[0]");
                if (!skipIt) {
                  allSet = false;
                }
              }
            }
            skipIt = !allSet;
            if (!skipIt) {
              xPathFromResponse = StringUtil.Replace(xPathFromResponse, "$resources[1]", "$resources[0]");
            }
            xPathFromResponse = prefix + Getter2(xPathFromResponse, "postalAddress", "sc:", index);
          } else {
            // Phones follow the same rule as addresses, using the phoneNumber element.
            skipIt = !xPathFromResponse.StartsWith("phones");
            if (!skipIt) {
              bool allSet = false;
              skipIt = !xPathFromResponse.Contains("$resources[1]");
              if (!skipIt) {
                allSet = true;
                string[] metaKeysAdr = metaData.GetKeys();
                for (int j = 0; j < metaKeysAdr.Length; j++) {
                  string keyNameAdr = metaKeysAdr[j];
                  string xPathFromResponseAdr = this.XPathByColumn.Get(keyNameAdr.ToLower());
                  skipIt = StringUtil.IsNullOrEmpty(xPathFromResponseAdr) || !xPathFromResponseAdr.StartsWith("phones") || !xPathFromResponseAdr.Contains("$resources[0]");
                  if (!skipIt) {
                    allSet = false;
                  }
                }
              }
              skipIt = !allSet;
              if (!skipIt) {
                xPathFromResponse = StringUtil.Replace(xPathFromResponse, "$resources[1]", "$resources[0]");
              }
              xPathFromResponse = prefix + Getter2(xPathFromResponse, "phoneNumber", "sc:", index);
            } else {
              skipIt = !xPathFromResponse.StartsWith("emails");
              if (!skipIt) {
                xPathFromResponse = prefix + Getter2(xPathFromResponse, "email", "sc:", index);
              } else {
                // Relative paths that are not addresses, phones or emails keep their own element
                // names, under the payload prefix.
                skipIt = xPathFromResponse.StartsWith("/");
                if (!skipIt) {
                  xPathFromResponse = prefix + Getter2(xPathFromResponse, "", prefix, index);
                }
              }
            }
          }

          skipIt = !xPathFromResponse.StartsWith("/");
          if (!skipIt) {
            updateXPath = new TextBuilder(xPathFromResponse);
          } else {
            skipIt = updateXPath.Length() != 5 || updateXPath.Count("$uuid") != 0;
            if (!skipIt) {
              updateXPath.Append(Getter2(xPathFromResponse, "", "", ""));
            } else {
              updateXPath.Append("/").Append(xPathFromResponse);
            }
          }

        } else {
          // A key with no configured xPath must be a writable column. Otherwise it is reported as
          // read-only.
          skipIt = fieldsPassedIn.ContainsKey(keyNameLower);
          if (!skipIt) {
            throw new ConnectorException("AdoSageUK", keyName + " is ReadOnly and cannot be modified.");
          }
          skipIt = StringUtil.IsNullOrEmpty(index);
          if (!skipIt) {
            updateXPath.Append("[").Append(index).Append("]");
          }
          // For example, FirstName becomes ".../crm:Contact/crm:firstName", and with index 2 it
          // becomes ".../crm:Contact[2]/crm:firstName".
          updateXPath.Append("/").Append(prefix).Append(fieldsPassedIn.Get(keyNameLower));
        }

        string datastring = StringUtil.DefaultIfNull(metaData.Get(keyName), "");
        // The check uses the key as given, so it must match the column name's case. Date and
        // datetime values are both sent in full ISO datetime form, and unparseable input is
        // reported with the offending value.
        skipIt = !this.DateTimeColumns.Contains(keyName) && !this.DateColumns.Contains(keyName);
        if(!skipIt) {
          try {
            DateValue adate = DateValue.ValueOf(datastring);
            datastring = adate.Format("yyyy-MM-dd'T'HH:mm:ss");
          } catch(ConnectorException) {
            throw new ConnectorException("AdoSageUK", "Invalid Datetime format specified (" + datastring + ")");
          }
        }

        cmd.Put("RequestFieldXPath#", updateXPath.ToString());
        cmd.Put("RequestFieldValue#", datastring);
      }
    }
  }

  /// <summary>
  /// Pairs the i-th name in the AggregateColumns property with the i-th name in ChildTables. When
  /// either is empty or the counts differ, nothing is loaded. Each child table's writable columns
  /// supply the allowed element names and value paths.
  /// </summary>
  public void LoadAggregateColumns(ConnectionInfo metadata) {
    bool skipIt = StringUtil.IsNullOrEmpty(Context.GetProperty("AggregateColumns")) || StringUtil.IsNullOrEmpty(Context.GetProperty("ChildTables"));
      if (!skipIt) {
          string[] aggregateCols = StringUtil.Split(Context.GetProperty("AggregateColumns"), ",");
          string[] childTables = StringUtil.Split(Context.GetProperty("ChildTables"), ",");
          skipIt = aggregateCols.Length < 1 || !(aggregateCols.Length == childTables.Length);
          if (!skipIt) {
              for (int i = 0; i < childTables.Length; i++) {
                  AggregateColumn childColumn = new AggregateColumn();
                  childColumn.TableName = childTables[i];
                  childColumn.AggregateColumnName = aggregateCols[i];
                  childColumn.AggregateValue = Context.GetProperty(childColumn.AggregateColumnName);
                  for (int col = 0; col < this.Columns.Length; col++) {
                      // The aggregate's own xPath comes from the first column whose name matches
                      // it, ignoring case.
                      skipIt = !this.Columns[col].Get("ColumnName").ToLower().Equals(childColumn.AggregateColumnName.ToLower());
                      if (!skipIt) {
                          childColumn.XPath = StringUtil.DefaultIfNull(this.Columns[col].Get("other:xPath"), "");
                          break;
                      }
                  }

                  ConnectionInfo subTableMetaData = Context.GetTableMetadata();
                  subTableMetaData.Put("query:table", childColumn.TableName);
                  subTableMetaData.Put("connectionobject", ConnectionHelper.GetConnectionObject(Context));

                  ConnectionInfo[] subColumns = Context.GetColumns(new SdataQuery(), subTableMetaData);
                  for (int col = 0; col < subColumns.Length; col++) {
                      ConnectionInfo subcolumn = subColumns[col];
                      string columnName = subcolumn.Get("ColumnName");

                      skipIt = StringUtil.ToBoolean(subcolumn.Get("IsReadOnly"), false);
                      if (!skipIt) {
                          childColumn.ElementNames.Put(columnName.ToLower(), ToCamelCase(columnName));
                          childColumn.ValueXPaths.Put(columnName.ToLower(), StringUtil.DefaultIfNull(subcolumn.Get("other:xPath"), ""));
                      }
                  }

                  this.AggregateColumns.Add(childColumn);
              }
          }
      }
  }

  /// <summary>
  /// Expands one aggregate document into request fields, one per cell. Rows and cells are walked by
  /// 1-based position under "/TableName", and each cell is written at the zero-based index i-1.
  /// </summary>
  protected internal void BuildAggregateFields(ConnectionInfo cmd, AggregateColumn childInfo, string xPath, string prefix) {

    XPathBuilder xPathExtended = new XPathBuilder(this, this);
    xPathExtended.ValidatePathOnGet(true);

    try {
      // The prefix is put after every slash and at the start. "lines/item" becomes
      // "lines/crm:item" and then "/crm:lines/crm:item", before the root path is prepended.
      string xPathOverride = StringUtil.Replace(childInfo.XPath, "/", "/" + prefix);
      bool skipIt = xPathOverride.IndexOf('/') == 0;
      if (!skipIt) {
        xPathOverride = "/" + prefix + xPathOverride;
      }
      xPathOverride = xPath + xPathOverride;

      xPathExtended.Load(childInfo.AggregateValue);
      string includeAttributes = "/" + childInfo.TableName;
      xPathExtended.FilterAtChild(includeAttributes);
      int rows = xPathExtended.Count()+1;
      for(int i = 1; i < rows; i++) {
        xPathExtended.FilterAtChild(includeAttributes + "/Row[" + i + "]");
        int columns = xPathExtended.Count()+1;
        for(int j = 1; j < columns; j++) {
          xPathExtended.FilterAtChild(includeAttributes + "/Row[" + i + "]/[" + j + "]");
          string colName = xPathExtended.GetElement().ToLower();
          // Cells whose element is not a writable child column stop the request.
          skipIt = childInfo.ElementNames.ContainsKey(colName);
          if (!skipIt) {
            throw new ConnectorException("AdoSageUK", xPathExtended.GetElement() + " is not a valid element for " + childInfo.AggregateColumnName + ".");
          }
          TextBuilder updateXPath = new TextBuilder();
          updateXPath.Append(xPathOverride).Append("[").Append(i-1).Append("]");

          skipIt = StringUtil.IsNullOrEmpty(childInfo.ValueXPaths.Get(colName));
          if (!skipIt) {
            string columnData = childInfo.ValueXPaths.Get(colName);
            // A "$uuid" value path skips the "/prefix" step, because Getter2 returns it as the
            // uuid attribute rather than an element.
            skipIt = columnData.Equals("$uuid");
            if (!skipIt) {
              updateXPath.Append("/").Append(prefix);
            }
            updateXPath.Append(Getter2(columnData, "", prefix, ""));
          } else {
            updateXPath.Append("/").Append(prefix).Append(childInfo.ElementNames.Get(colName));
          }
          cmd.Put("RequestFieldXPath#", updateXPath.ToString());
          cmd.Put("RequestFieldValue#", StringUtil.EmptyIfNull(xPathExtended.ReadData()));
        }
      }
    } catch (ConnectorException x) {
        // Connector errors pass through unchanged. Any other failure while reading the input is
        // reported as unparseable input for the aggregate.
        throw x;
    } catch (Exception) {
        throw new ProcessingException("The input for " + childInfo.AggregateColumnName + " could not be parsed.");
    }
  }

  /// <summary>
  /// Rewrites a response xPath into a payload path. It inserts the optional array index, an
  /// optional element newN and the prefix before each element. A "$resources" found at position 0
  /// counts as absent.
  /// </summary>
  private string Getter2(string xPath, string newN, string prefix, string arrayIndex) {
    TextBuilder data = new TextBuilder();
    int resourceStart = xPath.IndexOf("$resources");
    bool skipIt = resourceStart <= 0;
    if (!skipIt) {
      data.Append(global::StringUtil.Substring(xPath, 0, resourceStart - 1));
      skipIt = arrayIndex.Length <= 0;
      if (!skipIt) {
        data.Append("[").Append(arrayIndex).Append("]");
      }
      skipIt = StringUtil.IsNullOrEmpty(newN);
      if (!skipIt) {
        data.Append("/");
        skipIt = prefix.Length <= 0;
        if (!skipIt) {
          data.Append(prefix);
        }
        data.Append(newN);
      }
      resourceStart += "$resources".Length;
      int slash = xPath.IndexOf("/", resourceStart);
      data.Append(global::StringUtil.Substring(xPath, resourceStart, slash));
      skipIt = !xPath.EndsWith("$uuid");
      if (!skipIt) {
        data.Append("@sdata:uuid");
      } else {
        data.Append("/");
        skipIt = prefix.Length <= 0;
        if (!skipIt) {
          data.Append(prefix);
        }
        data.Append(global::StringUtil.Substring(xPath, slash + 1));
      }
    } else {
      // Without "$resources", "address/city" with index "1" and prefix "crm:" becomes
      // "address[1]/crm:city", and "address/$uuid" becomes "address@sdata:uuid".
      skipIt = !xPath.Contains("/");
      if (!skipIt) {
        resourceStart = xPath.LastIndexOf("/") + 1;
        data.Append(global::StringUtil.Substring(xPath, 0, resourceStart - 1));
        skipIt = arrayIndex.Length <= 0;
        if (!skipIt) {
          data.Append("[").Append(arrayIndex).Append("]");
        }
        skipIt = !xPath.EndsWith("$uuid");
        if (!skipIt) {
          data.Append("@sdata:uuid");
        } else {
          data.Append("/");
          skipIt = prefix.Length <= 0;
          if (!skipIt) {
            data.Append(prefix);
          }
          data.Append(global::StringUtil.Substring(xPath, resourceStart));
        }
      } else {
        // A path with no slash is returned unchanged, except that "$uuid" becomes the uuid
        // attribute. newN and the index are ignored here.
        skipIt = !xPath.Equals("$uuid");
        if (!skipIt) {
          data.Append("@sdata:uuid");
        } else {
          data.Append(xPath);
        }
      }
    }
    string test = data.ToString();
    return test;
  }

  /// <summary>
  /// Does nothing when the column has no prefix. Otherwise it checks the RequiredIfPresent entries
  /// registered for the current action and the same prefix. On Put, fields ending in "UUID" must be
  /// in the where clause. On other actions, the fields must be in the input.
  /// </summary>
  private void VerifyRequiredFieldsForRepeatingThing(ConnectionInfo metaData, string columnPrefix) {
    bool skipIt = columnPrefix.Length == 0;
    if (skipIt) {
      return;
    }
    KeyEnumerator requiredFields = this.RequiredIfPresent.Keys();
    while (requiredFields.HasMoreElements()) {
      string currentElement = (string)requiredFields.NextElement();
      string requiredAction = this.RequiredIfPresent.Get(currentElement);
      skipIt = !requiredAction.Equals(this.ActionVerb);
      if (!skipIt) {
        skipIt = !this.ActionVerb.Equals("Put");
        if (!skipIt) {
          skipIt = !currentElement.StartsWith(columnPrefix) || !currentElement.EndsWith("UUID") || !StringUtil.IsNullOrEmpty(this.WhereClause.Get(currentElement));
          if (!skipIt) {
            throw new ConnectorException("AdoSageUK", currentElement + " is a required field when performing an Update.");
          }
        } else {
          skipIt = !currentElement.StartsWith(columnPrefix) || !StringUtil.IsNullOrEmpty(metaData.Get(currentElement));
          if (!skipIt) {
            throw new ConnectorException("AdoSageUK", currentElement + " is a required field.");
          }
        }
      }
    }
  }

  /// <summary>
  /// Joins the non-empty parameters as "key=value" pairs separated by "&amp;". Values are
  /// URL-encoded, spaces become "%20", and encoded commas are restored, so "name,email" stays
  /// "name,email".
  /// </summary>
  private string Protocoler(StringMap<string,string> paramData) {
    TextBuilder queryString = new TextBuilder();
    KeyEnumerator keys = paramData.Keys();
    while (keys.HasMoreElements()) {
      string key = (string)keys.NextElement();
      string value;
      bool skipIt = StringUtil.IsNullOrEmpty(paramData.Get(key));
      if (!skipIt) {
        skipIt = queryString.Length() <= 0;
        if (!skipIt) {
          queryString.Append("&");
        }
        value = StringUtil.UrlEncode(paramData.Get(key), true);
        value = StringUtil.Replace(value, "+", "%20");
        value = StringUtil.Replace(value, "%2C", ",");
        queryString.Append(key).Append("=").Append(value);
      }
    }
    string queryStringString = queryString.ToString();
    return queryStringString;
  }

  /// <summary>
  /// Lower-cases only the first character, so "FirstName" becomes "firstName" and "ID" becomes
  /// "iD". Null gives an empty string, and names of one character or fewer are fully lower-cased.
  /// </summary>
  protected internal string ToCamelCase(string columnName) {
    string newColumnName;
    bool skipIt = columnName != null;
    if (!skipIt) {
      newColumnName = "";
    } else {
      skipIt = columnName.Length > 1;
      if (!skipIt) {
        newColumnName = columnName.ToLower();
      } else {
        newColumnName = Char.ToLower(columnName[0]) + global::StringUtil.Substring(columnName, 1);
      }
    }
    return newColumnName;
  }

}

}
