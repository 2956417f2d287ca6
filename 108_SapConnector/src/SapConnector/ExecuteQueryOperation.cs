/*
 * Runs an SAP query through RfcQueryExecutor and writes its rows with numeric, date and time
 * values converted. Execute copies the arguments, then LoadColumnMetadata fills columnMappings
 * from the table's column metadata. The column, operator and value lists stored on the _query row
 * become numbered selection entries for mapped columns. A row limit is set, LoadColumnDefinitions
 * records each column's name and type, and after the executor runs, FillRows converts and writes
 * the rows ApplyHeader collected. All three runner steps share the rows list, so each one clears
 * it first.
 */
using System;
using System.Text;
		
namespace SapConnector
{
internal class ExecuteQueryOperation :  SapValueFormatter, IOperation , IHeaderApplier
{
    ActionContext context = null;
    /// <summary>
    /// Name and upper-cased data type for each column, in metadata order; FillRows writes the
    /// columns in this order.
    /// </summary>
    private ColumnInfo2[] columnDefinitions = new ColumnInfo2[0];
    private ItemList<IAttributeRow> rows = new ItemList<IAttributeRow>();
    /// <summary>
    /// Maps a column name to its other metadata value, which becomes the ParamIndex of a selection
    /// entry.
    /// </summary>
    private NameValueStore columnMappings = new NameValueStore();
    
    public string BuildDescription()
    {
        StringBuilder description = new StringBuilder();
        description.Append("<rsb:info" + "                     " + "\t" + "desc='Executes a query.'>");
        description.Append("<input name='UserGroup'        " + "desc='The user group the group is associated with.' required='true' />");
        description.Append("<input name='QueryName'        " + "desc='The user group the group is associated with.' required='true' />");
        description.Append("<output name='*' \t\t\t        " + "desc='Output may vary depending on the query being executed.'/>");
        description.Append("</rsb:info>");
        return description.ToString();
    }

    public void Execute(ActionContext actionContext)
    {
      context = actionContext;
	  
	  IAttributeRow input = actionContext.HH();
      this.CopyParameters(actionContext, input);
      ConnectionAttributes.CopyConnectionAttributes(actionContext, input);

      this.LoadColumnMetadata();

      LanguageService languageService = (LanguageService) actionContext.Sl("language.service");
      IAttributeRow query = languageService.HE("_query");
      // The three lists are read in parallel by index, so the operator and value lists need an
      // entry for every column.
      string[] columns = HttpUtil.Yp(query.GetAttr("SAPQueryColumns"), "\r\n");
      string[] operators = HttpUtil.Yp(query.GetAttr("SAPQueryOperators"), "\r\n");
      string[] values = HttpUtil.Yp(query.GetAttr("SAPQueryValues"), "\r\n");
      query.GetAttr("SAPClearQueryInfo");

      for (int i = 0; i < columns.Length; ++i)
      {
        string columnName = columns[i];

        if (columnMappings.ContainsKey(columnName))
        {
          string paramIndex = (string) columnMappings.w(columnName);
          string rangeOption = ToSapRangeOption(operators[i]);
          string value = values[i];
          // A mapped column becomes one numbered selection entry using the same value as both
          // limits. For example, column X with > and value 5 gives ParamRangeOption# GT and both
          // limits 5.
          input.SetAttr("ParamIndex#", paramIndex);
          input.SetAttr("ParamUpperLimit#", value);
          input.SetAttr("ParamLowerLimit#", value);
          input.SetAttr("ParamRangeOption#", rangeOption);
          input.SetAttr("ParamName#", columnName);
        }
        else
          if (columnName.ToLower().Equals("variant"))
        {
            input.SetAttr("Variant", values[i]);
        }
      }


      // Limit resolution starts at a default of 1000. A MaxRows whose IntParser.Y value exceeds 0
      // replaces the default, and any other non-blank MaxRows gives -1; a query Limit overrides
      // both. Only a positive result is sent, so Limit 0 sends no limit.
      int limit = 1000;
      if (!HttpUtil.AK(ConnectionAttributes.GetMaxRows(actionContext)))
      {
          if (IntParser.Y(ConnectionAttributes.GetMaxRows(actionContext)) > 0)
          {
              limit = IntParser.Y(ConnectionAttributes.GetMaxRows(actionContext));
          }
          else
          {
              limit = -1;
          }
      }
      
      if (query.GetAttr("Limit") != null && !query.GetAttr("Limit").Equals(""))
      {
          limit = IntParser.Y(query.GetAttr("Limit"));
      }
      if (limit > 0)
      {
          input.SetAttr("limit", "" + limit);
      }

      LoadColumnDefinitions();

      rows.Clear();
      ((IOperationRunner)actionContext).jb(new RfcQueryExecutor(), input, this);
      FillRows();
    }

    protected internal void CopyParameters(ActionContext actionContext, IAttributeRow target){
        string[] names = actionContext.Ha().ListAttrs();
        for (int i = 0; i < names.Length; ++i)
        {
            target.SetAttr(names[i], actionContext.Sr(names[i]));
        }
    }
    
    public void LoadColumnDefinitions(){
	  LanguageService languageService = (LanguageService) context.Sl("language.service");
	  IAttributeRow connection = languageService.HE("_connection");
	  IAttributeRow query = languageService.HE("_query");
	  IAttributeRow schemaQuery = context.HH();
	  schemaQuery.SetAttr(ConnectionKeys.bga, connection.GetAttr(ConnectionKeys.bga));
	  schemaQuery.SetAttr("query:table", query.GetAttr("Table"));
	  rows.Clear();
      // Column definitions come from the array av returns, not from ApplyHeader; DataType is
      // upper-cased so FillRows can compare it with DOUBLE, DATE and the like.
      IAttributeRow[] schemaRows = ((IOperationRunner)context).av(new ColumnMetadataOperation(), schemaQuery);
	  columnDefinitions = new ColumnInfo2[schemaRows.Length];
	  for (int i = 0; i < schemaRows.Length; ++i)
	  {
		  ColumnInfo2 column = new ColumnInfo2();
          column.Name = schemaRows[i].GetAttr("columnname");
          column.DataType = schemaRows[i].GetAttr("datatype").ToUpper();
		  columnDefinitions[i] = column;
	  }
    }
	
    public void LoadColumnMetadata(){
	  rows.Clear();
	  LanguageService languageService = (LanguageService) context.Sl("language.service");
	  IAttributeRow query = languageService.HE("_query");
	  IAttributeRow columnQuery = context.HH();
	  columnQuery.SetAttr("query:table", query.GetAttr("Table"));
      columnQuery.SetAttr(ConnectionKeys.bga, ConnectionAttributes.GetDefaultConnectionAttribute(context));
      ((IOperationRunner)context).jb(new ColumnMetadataOperation(), columnQuery, this);
      columnQuery.SetAttr("listpseudocolumns", "TRUE");
      ((IOperationRunner)context).jb(new ColumnMetadataOperation(), columnQuery, this);
	  for (int i = 0; i < rows.B(); ++i)
	  {
		  IAttributeRow row = rows.J(i);
		  string columnName = row.GetAttr("columnname");
		  string other = row.GetAttr("other");
		  // Only columns whose other value passes the HttpUtil.AK check get a mapping.
		  if (!HttpUtil.AK(other))
		  {
			  columnMappings.J(columnName, other);
		  }
	  }
    }

    /// <summary>
    /// Maps a comparison operator to an SAP range option; an unrecognized operator, including a
    /// lowercase like, falls back to EQ.
    /// </summary>
    public string ToSapRangeOption(string op){
	  string rangeOption = "EQ";
	  
	  if (op.Equals("="))
	  {
		  rangeOption = "EQ";
	  }
	  else
		  if (op.Equals("!="))
	  {
		  rangeOption = "NE";
	  }
	  else
		  if (op.Equals("<"))
	  {
		  rangeOption = "LT";
	  }
	  else
		  if (op.Equals(">"))
	  {
		  rangeOption = "GT";
	  }
	  else
		  if (op.Equals(">="))
	  {
		  rangeOption = "GE";
	  }
	  else
		  if (op.Equals("<="))
	  {
		  rangeOption = "LE";
	  }
	  else
		  if (op.Equals("LIKE"))
	  {
		  rangeOption = "CP";
	  }
	  else
		  if (op.Equals("NOTLIKE"))
	  {
		  rangeOption = "NP";
	  }
	  else
		  if (op.Equals("BETWEEN"))
	  {
		  rangeOption = "BT";
	  }
	  else
		  if (op.Equals("NOTBETWEEN"))
	  {
		  rangeOption = "NB";
	  }
	  return rangeOption;
    }

    public void FillRows(){
	  for (int i = 0; i < rows.B(); ++i)
	  {
		  IAttributeRow row = rows.J(i);

		  for (int j = 0; j < columnDefinitions.Length; ++j)
		  {
			  string value = row.GetAttr(columnDefinitions[j].Name);
			  // Numeric columns go through NormalizeTrailingSign. DATE values of at least 8
			  // characters and TIME values of at least 6 go through the SAP parsers. Shorter or
			  // null values, and values of other types, are written unchanged.
			  if (columnDefinitions[j].DataType.Equals("DOUBLE") || columnDefinitions[j].DataType.Equals("INT") || columnDefinitions[j].DataType.Equals("INTEGER") || columnDefinitions[j].DataType.Equals("DECIMAL"))
			  {
				  value = this.NormalizeTrailingSign(value);
				  context.au(columnDefinitions[j].Name, value);
			  }
			  else
				  if (columnDefinitions[j].DataType.Equals("DATE") && value != null && value.Length >= 8)
			  {
				  value = this.ParseSapDate(value, 0, 0);
				  context.au(columnDefinitions[j].Name, value);
			  }
			  else
				  if (columnDefinitions[j].DataType.Equals("TIME") && value != null && value.Length >= 6)
			  {
				  value = this.ParseSapTime(value);
				  context.au(columnDefinitions[j].Name, value);
			  }
			  else
			  {
				  context.au(columnDefinitions[j].Name, value);
			  }
		  }
          context.HS();
      }
    }

    public void ApplyHeader(IAttributeRow header){
        rows.Add(header);
    }
}
}
