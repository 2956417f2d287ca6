/*
 * Calls the SAP function named by the function argument and writes its result rows. Execute first
 * runs ColumnMetadataOperation for the query's table, collecting rows through ApplyHeader, to find
 * columns mapped to a field and a table. Each INPUT_ argument becomes either a scalar param: value
 * or, when it matches such a column, numbered table-row entries; the value from context.at at
 * index 0 is kept in inputValues. After RfcFunctionCaller runs, ProcessResults writes every
 * returned row with the inputs and an id, and throws TestFailureException when a RETURN table
 * reports type E.
 */
using System;
using System.Text;
		
namespace SapConnector
{
internal class ExecuteFunctionOperation : SapValueFormatter, IOperation , IHeaderApplier
{
    ActionContext context = null;
    /// <summary>
    /// Holds metadata rows during the first runner call and function result rows during the second,
    /// and is cleared before each call.
    /// </summary>
    private CookieList results = new CookieList();
    private NameValueStore inputValues = new NameValueStore();
    
    public string BuildDescription()
    {
        StringBuilder description = new StringBuilder();
        description.Append("<rsb:info" + "                     " + "\t" + "desc='Executes the entered ABAP code.'>");
        description.Append("<input name='function'         " + "desc='The name of the function to execute.' required='true' />");
        description.Append("<input name='schematype'       " + "desc='The type of execution to perform. Enter either View or Stored Procedure.' default='view' values='View,Stored Procedure' required='true' />");
        description.Append("<input name='*'                " + "desc='All inputs are passed directly to the op.'/>");
        description.Append("<output name='*'               " + "desc='All outputs are returned from the op.' />");
        description.Append("</rsb:info>");
        return description.ToString();
    }
    
    public void Execute(ActionContext actionContext){
	  context = actionContext;
	  IAttributeRow input = actionContext.HH();
	  HttpUtil.J(actionContext.Ha(), input, false);
	  LanguageService languageService = (LanguageService) actionContext.Sl("language.service");
	  IAttributeRow query = languageService.HE("_query");
	  IAttributeRow columnQuery = actionContext.HH();
	  columnQuery.SetAttr("query:table", query.GetAttr("Table"));
	  columnQuery.SetAttr("sysresults", "TRUE");
      columnQuery.SetAttr(ConnectionKeys.bga, ConnectionAttributes.GetDefaultConnectionAttribute(context));
	  results.Clear();
	  ((IOperationRunner)context).jb(new ColumnMetadataOperation(), columnQuery, this);
	  NameValueStore tableColumns = new NameValueStore();
	  for (int i = 0; i < results.m(); ++i)
	  {
		  IAttributeRow column = (IAttributeRow) results.x(i);
		  string columnName = column.GetAttr("ColumnName");
		  string fieldName = column.GetAttr("other:fieldname");
		  string tableName = column.GetAttr("other:tablename");
          bool isReadOnly = HttpUtil.i(column.GetAttr("IsReadOnly"), false);
		  // A column is kept only when it is not read-only and its other:fieldname and
		  // other:tablename pass the HttpUtil.AK test. Title then holds the field name and Domain
		  // the table name.
		  if (!(HttpUtil.AK(fieldName) || HttpUtil.AK(tableName) || isReadOnly))
		  {
              SapValueFormatter.FieldDescriptor field = new SapValueFormatter.FieldDescriptor();
			  field.Title = fieldName;
			  field.Domain = tableName;
			  tableColumns.J(columnName, field);
		  }
	  }
	  string[] inputNames = context.Ha().ListAttrs("INPUT_*");
	  for (int i = 0; i < inputNames.Length; ++i)
	  {
		  inputValues.J(inputNames[i], context.at(inputNames[i], 0));
		  // Arguments are matched by upper-cased name. An unmatched argument becomes param: plus
		  // the text after the six-character prefix, e.g. INPUT_QTY gives param:QTY.
		  if (!tableColumns.ContainsKey(inputNames[i].ToUpper()))
		  {
			  input.SetAttr("param:" + inputNames[i].Substring(6), context.Sr(inputNames[i]));
		  }
		  else
		  {
              SapValueFormatter.FieldDescriptor field = (SapValueFormatter.FieldDescriptor) tableColumns.w(inputNames[i].ToUpper());
			  // Each value of a matched argument adds one InputTable# set, with InputTableRow#
			  // holding the value's index as text.
			  for (int row = 0; row < context.Sj(inputNames[i]); ++row)
			  {
				  input.SetAttr("InputTableName#", field.Domain);
				  input.SetAttr("InputTableColumn#", field.Title);
				  input.SetAttr("InputTableValue#", context.at(inputNames[i], row));
				  input.SetAttr("InputTableRow#", "" + (row));
			  }
		  }
	  }
	  input.SetAttr("Function", context.Sr("function"));
      ConnectionAttributes.CopyConnectionAttributes(context, input);
	  results.Clear();
	  ((IOperationRunner)context).jb(new RfcFunctionCaller(), input, this);
	  ProcessResults();
    }

    public void ProcessResults(){
	  LanguageService languageService = (LanguageService) context.Sl("language.service");
	  IAttributeRow connection = languageService.HE("_connection");
	  // RETURN tables are logged only when verbosity exceeds 2 and a log file is set.
	  int verbosity = 0;
	  if (!HttpUtil.AK(connection.GetAttr("verbosity")))
	  {
		  verbosity = HttpUtil.Av(connection.GetAttr("verbosity"));
	  }
	  string logFile = connection.GetAttr("logfile");
	  int id = 1;
	  for (int i = 0; i < results.m(); ++i)
	  {
		  IAttributeRow row = (IAttributeRow) results.e(i);

          KeyEnumerator keys = inputValues.e();
		  while (keys.HX())
		  {
			  string key = (string) keys.Hk();
			  context.au(key, (string) inputValues.w(key));
		  }

		  context.au("id", "" + (id++));

		  // Cells are written twice, once prefixed with the table name (e.g. RETURN_TYPE) and once
		  // bare; the prefixed pass skips names with no matching Value.
		  for (int j = 0; j < row.GetAttrCount("Name"); ++j)
		  {
			  if (row.GetAttrCount("Value") > j)
			  {
				  context.au(row.GetAttr("Table") + "_" + row.GetAttr("Name", j), row.GetAttr("Value", j));
			  }
		  }
		  for (int j = 0; j < row.GetAttrCount("Name"); ++j)
		  {
			  context.au(row.GetAttr("Name", j), row.GetAttr("Value", j));
		  }
          context.HS();
		  if ("RETURN".Equals(row.GetAttr("Table")))
		  {
			  bool hasError = false;
			  string errorMessage = "";

			  string returnText = "Return Table for function " + context.Sr("function") + ": <RETURN>";

			  for (int j = 0; j < row.GetAttrCount("Name"); ++j)
			  {

				  if (row.GetAttrCount("Value") > j)
				  {
					  returnText = returnText + ("<" + row.GetAttr("Name", j) + ">" + row.GetAttr("Value", j) + "</" + row.GetAttr("Name", j) + ">");
					  // TYPE E flags an error. The first MESSAGE cell that passes the HttpUtil.AK
					  // test starts the formatted message with the function name, and later ones
					  // append only the ' | ' separator.
					  if (row.GetAttr("Name", j).Equals("TYPE") && row.GetAttr("Value", j).Equals("E"))
					  {
						  hasError = true;
					  }
					  else
						  if (row.GetAttr("Name", j).StartsWith("MESSAGE") && !HttpUtil.AK(row.GetAttr("Value", j)))
					  {
						  if (errorMessage.Length > 0)
						  {
							  errorMessage = errorMessage + " | ";
						  }
						  else
						  {
							  errorMessage = MessageCatalog.FormatMessage("Error returned from SAP when retrieving data from {0}. {1} = {2}", new object[] { context.Sr("function"), row.GetAttr("Name", j), row.GetAttr("Value", j) });
						  }
					  }
				  }
			  }

			  returnText = returnText + ("</RETURN>");

			  if (verbosity > 2 && !HttpUtil.AK(logFile))
			  {
                  String timestamp = LogManager.HM().lV(HttpUtil.o);
				  HttpUtil.G(context, "\r\n" + timestamp + "\t" + verbosity + "\t" + returnText + "\r\n", logFile, true);
			  }

			  // The exception comes after the RETURN text is logged and after this row's values
			  // are set.
			  if (hasError)
			  {
				  throw new TestFailureException(errorMessage);
			  }
		  }
	  }
    }

    public void ApplyHeader(IAttributeRow header){
		results.Add(header);
    }
}
}
