using System;
using System.Data.Common;
using System.Text.RegularExpressions;
using System.IO;
using System.Net.Sockets;
namespace NetSuiteConnector { 				//namespace

/// <summary>
/// Holds table metadata with nested child tables.
/// </summary>
sealed class SchemaNode2//create table statement metainformation
{
	public string Title="";//table alias
	public string Description="";//table name
	public string Kind="";//table prefix
	public string Owner="";//table full name
	public string Tag="";//table full prefix
	public string Key="";//table type (schema, catalog)
	public string Path="";//table rowpath
	public ItemList2<SchemaNode2> Children=new ItemList2<SchemaNode2>();//subtable metainformation

	public SchemaNode2()//constructor
	{}
}

/// <summary>
/// Ties a file path to the search row it came from.
/// </summary>
sealed class FieldReference : KeyBase//input file fragment for combine schema
{
	private string filePath="";//filepath
	public SearchRow Column=null;//schema row

	public FieldReference(string path, SearchRow column)//constructor
	{
		filePath=path;
		Column=column;
	}
	public string GetName()//get file name
	{
		string r=filePath;
		return r;
	}//GetName
	public void SetName(string name)//set file name
	{
		filePath=name;
	}//SetName

}//FieldReference

sealed class PrefixMatcher//Netsuite table for which frig tables need to be defined
{
	public string MatchedText="";//name of the child column
	public string Remainder="";//suffix of a parent column
	public bool Found=false;//whether a matching prefix was found

	public void Match(string columnName, QueryNode node)//find a child node or any column name that begins from a given position in column name
	{
		// An empty column name leaves MatchedText and Remainder empty and Found false.
		if(!StringUtil.Ot(columnName))
		{
			string[] fields=TextSlicer.cL(columnName,",");//check array of fields
			MatchedText=columnName;
			Remainder="";
			string prefix="";//first fields
			// The prefix grows one comma field at a time, and the shortest prefix that matches a
			// transactional path wins.
			for(int i=0;i<fields.Length;i++)//for all fields
			{
				if(prefix.Length>0)//not empty
				{
					prefix+=",";//delimiter
				}
				prefix+=fields[i];//add field
				if(NetSuiteRequest.HasTransactionalPath(prefix,node))//if match, we're done
				{
					Found=true;//set flag
					MatchedText=prefix;
					// A Remainder is set only when the match stops short of the full name.
					if(MatchedText.Length<columnName.Length)
					{			
						Remainder=TextSlicer.cD(columnName,MatchedText.Length);//suffix
					}
					break;
				}
			}
		}//if
	}//Match

}//PrefixMatcher

sealed class ColumnState//netsuite static information
{
	public LookupTable<string,ColumnDefinition2> Cache=new LookupTable<string,ColumnDefinition2>();//netsuite data types
	public PrefixMatcher[] Matchers=null;//NetSuite tables for which frig tables need to be defined
	public string[] Names=null;//paths to nodes-lists
	public int[] Indexes=null;//nodes-lists lengths
	public ColumnDefinition2[] Columns=null;//nodes-lists columns
	public ColumnDefinition2[] Summaries=null;//nodes-lists columns
	public string[] Aliases=null;//xml paths for nodes-lists columns
	public int[] Offsets=null;//data types widths for nodes-list columns
	public ColumnDefinition2[] Fields=null;//parent column for the table based on the prefix
}

/// <summary>
/// Runs a saved-search Restlet once and writes a schema with one attribute per returned column, or
/// two for each select shown as text and value.
/// </summary>
class RestletSchemaWriter: NetSuiteRequest, IRecordHandler, IResultSink //cerate schema
{
	const string AttributeFormat="    <attr name=\"{0}\" desc=\"{1}\" xs:type=\"{2}\" {3} other:localpath=\"{4}\" {5}/>";//schema attribute line

	int columnCount=0;//output count
	bool useLabels=true;//use labels
	bool flattenSelects=true;//flatten select lookup names
	bool reportDoublesAsDecimal=true;//report doubles as decimals
	PathTracker output=new PathTracker();//output
	ItemList<string> labels=new ItemList<string>();//labels
	LookupTable<string,string> uniqueColumns=new LookupTable<string,string>();//unique columns
	LookupTable<string,string> summaryColumns=new LookupTable<string,string>();//unique summary columns

	/// <summary>
	/// Generate Restlet Schema API call
	/// </summary>
	/// <param name="config">API call output</param>
	 public void WriteSchema(ConfigSource config)
	 {
		Initialize(config);//base class method 
		// Schema generation must be allowed by the provider before anything is read or written.
		if(!Connection.up(OperationTarget.V))
		{//check schema generation flag
			throw MessageFormatter.s("CreateSchemaStatement","The provider does not allow the \"{0}\" operation.","CreateRestletSchema");
		}
		// The connection setting overrides the default for how floating types are reported.
		reportDoublesAsDecimal=Connection.Wz(ProviderConstants2.ReportDoublesAsDecimalSetting,reportDoublesAsDecimal);//memorize current value of the flag
		string tableName=config.nn("tablename");
		if(StringUtil.Ot(tableName))
		{
			throw ErrorMessages2.CreateException("500","Please specify a table name to save the reslet schema with.");	
		}
		// The table name is escaped before it is used in the description, the file name and the
		// schema title.
		tableName=EscapeBrackets(StringUtil.Ol(tableName));
		string description=EscapeBrackets(config.nn("description"));
		if(StringUtil.Ot(description))
		{
			description="The Restlet table "+tableName+".";
		}
		string filePath=Connection.DD("Location");//if file path must be written directly to the file system
		StreamValue fileStream=(StreamValue) config.nB("stream:FileStream");//streamed file output
		// Disk permission is checked whenever the output goes to the folder.
		if(!StringUtil.Ot(filePath))
		{//output goes to the disk
			Connection.J("diskio","CreateRestletSchema");//check that disk file output is permitted
		}
		NetSuiteRequest.BuildRestletUrl(config, Record, 0);//build the restlet request
		if(!StringUtil.Ot(filePath))
		{
			// The folder is given a trailing separator so the "SuiteTalk" subfolder can be
			// appended directly.
			if(!filePath.EndsWith(PathHelper.G()))
			{
				filePath+=PathHelper.G();
			}
		}//if direstory is not empty, complete it with a path separator
		//others
		string deploymentNum=config.nn("deploymentnum");
		string scriptId=config.nn("scriptid");
		string searchId=config.nn("searchid");
		useLabels=StringUtil.yV(config.nn("uselabels"),useLabels);
		flattenSelects=StringUtil.yV(config.nn("flattenSelects"),flattenSelects);
		NetSuiteRequest.AddOAuthParameters(Connection,Record); //add authentication parameters
		try
		{
			// The handler's WriteColumn runs for each returned column and fills the output and the
			// count.
			ExecuteAsync(new PagedDataSearchRequest(), config, Record, this);//run the restlet and collect its columns
		}
		catch(ConnectorException2 e)
		{
			// An invalid page range from the Restlet means the search returned no rows, so it gets
			// the same message as an empty column list.
			if(StringUtil.kl(e).Contains("INVALID_PAGE_RANGE"))
			{
				throw ErrorMessages2.CreateException("500","There were 0 results returned from the Restlet. A schema can only be created if there is at least 1 result.");
			}
			throw;
		}
		// A schema needs at least one column, and a row reporting columnCount "0" resets the count
		// to zero.
		if(columnCount==0)
		{
			throw ErrorMessages2.CreateException("500","There were 0 results returned from the Restlet. A schema can only be created if there is at least 1 result.");
		}
		string fileName=tableName+".rsd";
		if(!StringUtil.Ot(filePath))
		{
			string schemaFolder=filePath+"SuiteTalk"+PathHelper.G();
			filePath=schemaFolder+fileName;
			// The file name comes from the user's table name, so the final path must stay inside
			// the schema folder.
			if(!IsInsideFolder(schemaFolder, filePath))
			{
				throw ErrorMessages2.CreateException("500","The table name \""+tableName+"\" cannot be used as a schema file name.");
			}
		}
		PathTracker script=new PathTracker();
		script.FX("<api:script xmlns:api=\"http://apiscript.com/ns?v1\">\r\n\r\n");
		script.FX("  <api:info title=\"").FX(StringUtil.Oi(tableName)).FX("\" other:version=\"").FX("20").FX("\" description=\"").FX(StringUtil.Oi(description)).FX("\">\r\n\r\n");
		script.FX(output);
		script.FX("  </api:info>\r\n\r\n");//crate schema info node
		// Ids are passed through the same conversion twice before they go into the schema.
		script.FX("  <api:set attr=\"searchid\" value=\"").FX(StringUtil.Oi(StringUtil.Oi(searchId))).FX("\"/>\r\n");
		script.FX("  <api:set attr=\"scriptid\" value=\"").FX(StringUtil.Oi(StringUtil.Oi(scriptId))).FX("\"/>\r\n");
		script.FX("  <api:set attr=\"deploymentnum\" value=\"").FX(StringUtil.Oi(StringUtil.Oi(deploymentNum))).FX("\"/>\r\n\r\n");
		script.FX("<api:script method='GET'>\r\n");
		script.FX("  <api:call op='netsuiteadoExecuteRestlet'>\r\n");
		script.FX("    <api:push/>\r\n");
		script.FX("  </api:call>\r\n");
		script.FX("\r\n</api:script>\r\n\r\n\r\n");
		script.FX("</api:script>");//crate schema info node
		try 
		{
			bool textOutput=false;//file data is empty
			// A folder location takes priority over a stream; with neither, the schema is returned
			// as text.
			if(!StringUtil.Ot(filePath))
			{//file output
				Cryptography.V(Context, script.ToString(), filePath, 2, false);//explicitly set the file coding
			}
			else
			{//text output
				if(fileStream==null)
				{
					textOutput=true;
				}
				else
				{
					fileStream.ng(StringUtil.Sp(script.ToString()));
				}
			}
			Context.qY("result","success");
			Context.qY("schemafile",filePath);
			// FileData holds the schema only for text output and is empty otherwise.
			Context.qY("FileData", (textOutput? StringUtil.Sk(script.ToString()) : ""));
			Context.qY("columns",""+columnCount);
			Context.qk("Schema: "+tableName+".rsd","The schema "+filePath+" was created.");//message for user
			
		}
		catch (ConnectorException2 e)
		{
			throw ErrorMessages2.CreateException("CreateSavedSearchSchema","An error occurred when writing to the file: {0}",StringUtil.kl(e));
		}
		catch(IOException e)
		{
			throw ErrorMessages2.CreateException("CreateSavedSearchSchema","An error occurred when writing to the file: {0}",e.Message);
		}
	}//WriteSchema
	

	/// <summary>
	/// exection code
	/// </summary>
	public string EmptyPrefix()
	{	//statement execution code
		string La="";
		return La;
	}//EmptyPrefix

	/// <summary>
	/// Create restlet schema
	/// </summary>
	/// <param name="plainColumnInfo">Column output format</param>
	public void WriteColumn(SearchRow plainColumnInfo)
	{	//get nodes list schema
		// A "0" column count marks an empty result; nothing is written for it and the count is
		// cleared.
		if(StringUtil.yW(plainColumnInfo.Fa("columnCount"), "0"))
		{//if empty result
			columnCount = 0;//rows count
		}
		else
		{
			string columnType=plainColumnInfo.Fa("type");
			int[] workspace=DateTimeConstants.G((Connection)Connection,16,null,null,null,false);//dummy workspace
			// A summary column is named from its function plus its bracketed base name, made
			// unique per function.
			if(!StringUtil.Ot(plainColumnInfo.Fa("summary")))
			{ //derived column (e.g. COUNT/AVERAGE of the child column)
				string summary=plainColumnInfo.Fa("summary");//function
				string aliasName=UniqueAlias("(" + ResolveColumnName(plainColumnInfo, false, uniqueColumns, summaryColumns) + ")", summary, uniqueColumns, summaryColumns);//function field name
				if( (summary.Equals("GROUP")))
				{
					// A grouped subsidiarynohierarchy select is written as one attribute, unlike
					// other grouped selects.
					if(columnType.Equals("select") && StringUtil.yW(plainColumnInfo.Fa("name"), "subsidiarynohierarchy"))
					{
						WriteAttribute(output, summary, aliasName, labels, useLabels, plainColumnInfo, workspace, columnType);//add single column (simple output format)
						columnCount++;//columns count
					}
					else if(columnType.Equals("select"))
					{
					    WriteGroupAttributes(output, summary, aliasName, labels, useLabels, plainColumnInfo, workspace, columnType, flattenSelects);//add multiple columns (enhanced output format)
					    // Grouped selects write a text and a value attribute, so they add two to
					    // the count.
					    columnCount+=2;//columns count

					}
					else
					{
						WriteGroupAttributes(output, summary, aliasName, labels, useLabels, plainColumnInfo, workspace, columnType, flattenSelects);//add single group column
						columnCount++;//columns count
					}
				}
				else
				{
					// COUNT gives int, SUM and AVERAGE give double; every other function, such as
					// MIN or MAX, stays string.
					string type="string";
					if(summary.Equals("COUNT") )
					{
						type="int";
					}
					else if(summary.Equals("SUM") || summary.Equals("AVERAGE"))
					{
						type="double";
					}
					int[] typeWorkspace=DateTimeConstants.G((Connection)Connection,DateTimeConstants.x(type),null,null,null,false);
					WriteAttribute(output,summary,aliasName,labels,useLabels,plainColumnInfo,typeWorkspace,type);//add single column (simple output format)
						columnCount++;//columns count
				}
			}
			else 
			if(!StringUtil.Ot(columnType) && columnType.Equals("select") && flattenSelects)
			{//select column as text and value pair
					string path=BracketIfDotted(ResolveColumnName(plainColumnInfo, false, uniqueColumns, summaryColumns));//column path
					WriteAttributePair(output,labels,useLabels,plainColumnInfo,workspace,path);//select column text and value
					columnCount+=2;//columns count
			}
			else
			{//regular column
				// The schema type depends on the decimal setting: with it on, "currency" maps to
				// decimal, otherwise to double.
				string schemaType= ToSchemaType(plainColumnInfo.Fa("type"),reportDoublesAsDecimal);//real datatype;
				int[] typeWorkspace=DateTimeConstants.G((Connection)Connection,DateTimeConstants.x(schemaType),null,null,null,false);
				WriteExpression(output,labels,useLabels,plainColumnInfo,typeWorkspace, schemaType, flattenSelects, uniqueColumns, summaryColumns);//add single column (simple output format)
				columnCount++;//columns count	
			}//regular column
		// Every non-empty column row ends with a line break in the schema output.
		output.FX("\r\n");
		}//not empty result
	}//WriteColumn

	/// <summary>
	/// Write a group column, as a text and value pair for selects
	/// </summary>
	public static void WriteGroupAttributes(PathTracker target, string summary, string aliasName, ItemList<string> labels, bool useLabels, SearchRow column, int[] workspace, string columnType, bool flattenSelects)
	{
		string path=BracketIfDotted(summary+aliasName);//local path
		// With labels on, the attribute name comes from the label, falling back to the name when
		// the label is "*".
		string baseName=useLabels ? GetDisplayName(column) : column.Fa("name");//column name
		if(columnType.Equals("select"))
		{//text and value columns
			target.FX(StringUtil.SJ(AttributeFormat, new string[] {
				StringUtil.Xa(StringUtil.O(labels, baseName+"_text", true), false, true),
				summary+aliasName,
				"string",
				TypeMapper.e(16, workspace[0], workspace[1], workspace[2]),
				path+(!flattenSelects ? "[0]" : "")+"/text",
				"other:isgroup=\"true\" ",
				"" }));
			target.FX("\r\n");
			target.FX(StringUtil.SJ(AttributeFormat, new string[] {
				StringUtil.Xa(StringUtil.O(labels, baseName+"_value", true), false, true),
				summary+aliasName,
				"string",
				TypeMapper.e(16, workspace[0], workspace[1], workspace[2]),
				path+(!flattenSelects ? "[0]" : "")+"/value",
				"other:isgroup=\"true\" ",
				"" }));
		}
		else
		{//single column
			target.FX(StringUtil.SJ(AttributeFormat, new string[] {
				StringUtil.Xa(StringUtil.O(labels, baseName, true), false, true),
				summary+aliasName,
				"string",
				TypeMapper.e(16, workspace[0], workspace[1], workspace[2]),
				path,
				"other:isgroup=\"true\" ",
				"" }));
		}
	}//WriteGroupAttributes

	/// <summary>
	/// Write a summary column
	/// </summary>
	public static void WriteAttribute(PathTracker target, string summary, string aliasName, ItemList<string> labels, bool useLabels, SearchRow column, int[] workspace, string columnType)
	{
		target.FX(StringUtil.SJ(AttributeFormat, new string[] {
			StringUtil.Xa(StringUtil.O(labels, summary+"_"+(useLabels ? GetDisplayName(column) : column.Fa("name")), true), false, true),
			summary+aliasName,
			columnType,
			TypeMapper.e(DateTimeConstants.x(columnType), workspace[0], workspace[1], workspace[2]),
			summary+aliasName,
			"" }));
	}//WriteAttribute

	/// <summary>
	/// Write a select column as a text and value pair
	/// </summary>
	public static void WriteAttributePair(PathTracker target, ItemList<string> labels, bool useLabels, SearchRow column, int[] workspace, string path)
	{
		string baseName=useLabels ? GetDisplayName(column) : column.Fa("name");//column name
		target.FX(StringUtil.SJ(AttributeFormat, new string[] {
			StringUtil.Xa(StringUtil.O(labels, baseName+"_text", true), false, true),
			column.Fa("name"),
			"string",
			TypeMapper.e(16, workspace[0], workspace[1], workspace[2]),
			path+".0.text",
			"" }));
		target.FX("\r\n");
		target.FX(StringUtil.SJ(AttributeFormat, new string[] {
			StringUtil.Xa(StringUtil.O(labels, baseName+"_value", true), false, true),
			column.Fa("name"),
			"string",
			TypeMapper.e(16, workspace[0], workspace[1], workspace[2]),
			path+".0.value",
			"" }));
	}//WriteAttributePair

	/// <summary>
	/// Write a regular column
	/// </summary>
	public static void WriteExpression(PathTracker target, ItemList<string> labels, bool useLabels, SearchRow column, int[] workspace, string schemaType, bool flattenSelects, LookupTable<string,string> uniqueColumns, LookupTable<string,string> summaryColumns)
	{
		target.FX(StringUtil.SJ(AttributeFormat, new string[] {
			StringUtil.Xa(StringUtil.O(labels, useLabels ? GetDisplayName(column) : column.Fa("name"), true), false, true),
			column.Fa("name"),
			schemaType,
			TypeMapper.e(DateTimeConstants.x(schemaType), workspace[0], workspace[1], workspace[2]),
			BracketIfDotted(ResolveColumnName(column, true, uniqueColumns, summaryColumns)),
			FormatFlags(column, flattenSelects) }));
	}//WriteExpression

	/// <summary>
	/// Map a search column type to a schema type
	/// </summary>
	public static string ToSchemaType(string type, bool useDecimal)
	{
		// Any unlisted type, select included, maps to string.
		string result="string";//default
		if(type.Equals("date"))
		{
			result="date";
		}
		else if(type.Equals("datetime") || type.Equals("datetimetz"))
		{
			result="datetime";
		}
		else if(type.Equals("timeofday"))
		{
			result="time";
		}
		else if(type.Equals("currency") || type.Equals("float") || type.Equals("percent"))
		{
			result=useDecimal ? "decimal" : "double";
		}
		else if(type.Equals("integer"))
		{
			result="int";
		}
		else if(type.Equals("checkbox"))
		{
			result="boolean";
		}
		return result;
	}//ToSchemaType

	/// <summary>
	/// Column name, with the join prefix, optionally made unique
	/// </summary>
	public static string ResolveColumnName(SearchRow column, bool unique, LookupTable<string,string> uniqueColumns, LookupTable<string,string> summaryColumns)
	{
		string summary=column.Fa("summary");
		if(!StringUtil.Ot(column.Fa("join")))
		{//joined column
			string joined=column.Fa("join")+"."+column.Fa("name");
			return unique ? UniqueAlias(joined, summary, uniqueColumns, summaryColumns) : joined;
		}
		return unique ? BracketIfDotted(UniqueAlias(column.Fa("name"), summary, uniqueColumns, summaryColumns)) : BracketIfDotted(column.Fa("name"));
	}//ResolveColumnName

	/// <summary>
	/// Extra attribute flags for a column
	/// </summary>
	public static string FormatFlags(SearchRow column, bool flattenSelects)
	{
		string flags="";
		string type=column.Fa("type");
		// Percent is checked first, so a column gets at most one flag.
		if(!StringUtil.Ot(type))
		{
			if(type.Equals("percent"))
			{
				flags="other:ispercent=\"true\" ";
			}
			else if(type.Equals("select") && !flattenSelects)
			{
				// Only unflattened selects are flagged as aggregate, matching the "[0]" paths used
				// for them.
				flags="other:isaggregate=\"true\" ";
			}
		}
		return flags;
	}//FormatFlags

	/// <summary>
	/// Put a path containing dots or slashes into brackets
	/// </summary>
	public static string BracketIfDotted(string name)
	{
		// The index must be above zero, so a leading dot or slash alone does not bracket the name;
		// "customer.name" becomes "[customer.name]".
		if(name.IndexOf('.')>0 || name.IndexOf('/')>0)
		{
			return "["+name+"]";
		}
		return name;
	}//BracketIfDotted

	/// <summary>
	/// Make a column name unique by appending a counter
	/// </summary>
	public static string UniqueAlias(string name, string summary, LookupTable<string,string> uniqueColumns, LookupTable<string,string> summaryColumns)
	{
		// Keys are lower-cased, so "Amount" and "amount" count as the same column and the second
		// becomes "amount_1".
		string key=name.ToLower();
		if(!StringUtil.Ot(summary))
		{//summary columns
			if(summaryColumns.ContainsKey(summary+key))
			{
				// The first free counter wins: with "amount" and "amount_1" already taken, the
				// next "amount" becomes "amount_2".
				for(int i=1;;i++)
				{
					if(!summaryColumns.ContainsKey(summary+key+"_"+i))
					{
						name=name+"_"+i;
						key=key+"_"+i;
						break;
					}
				}
			}
			// Summary keys carry the function as a prefix, so "SUMamount" and "COUNTamount" never
			// clash with each other or with plain columns.
			summaryColumns.J(summary+key, summary+key);
		}
		else
		{//plain columns
			if(uniqueColumns.ContainsKey(key))
			{
				for(int i=1;;i++)
				{
					if(!uniqueColumns.ContainsKey(key+"_"+i))
					{
						name=name+"_"+i;
						key=key+"_"+i;
						break;
					}
				}
			}
			// The suffixed key is registered too, so later duplicates skip past it.
			uniqueColumns.J(key, key);
		}
		return name;
	}//UniqueAlias

	private static string GetDisplayName(SearchRow column)
	{//label, or the name when the label is a wildcard
		// "*" counts as no label.
		if(StringUtil.yW(column.Fa("label"), "*"))
		{
			return column.Fa("name");
		}
		return column.Fa("label");
	}//GetDisplayName

	private static bool IsInsideFolder(string folder, string path)
	{//whether the path resolves to a location inside the folder
		// Full paths resolve any ".." segments, so a table name that climbs out of the folder
		// fails the prefix test.
		string root=Path.GetFullPath(folder);
		// The trailing separator stops a sibling such as "SuiteTalkOld" from passing as a path
		// inside "SuiteTalk".
		if(!root.EndsWith(Path.DirectorySeparatorChar.ToString()))
		{
			root+=Path.DirectorySeparatorChar;
		}
		string full=Path.GetFullPath(path);
		// The length test rejects a path that resolves to the folder itself, as with an empty file
		// part.
		return full.StartsWith(root, StringComparison.OrdinalIgnoreCase) && full.Length>root.Length;
	}//IsInsideFolder

	private static string EscapeBrackets(string value)
	{//escape backslashes and brackets
		if(value==null)
		{
			return value;
		}
		// Backslashes are doubled before brackets get escaped; the other order would double the
		// escapes just added. "a[1]" becomes "a\[1\]".
		return value.Replace("\\", "\\\\").Replace("[", "\\[").Replace("]", "\\]");
	}//EscapeBrackets

} //class RestletSchemaWriter
} //namespace
