/*
 * Builds an api:script schema document that describes one table and returns it as a file, as a
 * stream, or as an encoded output value. Execute reads the request and calls WriteScript.
 * WriteScript fetches table and column metadata through DataTypeConverter while a connection
 * prefix is switched on. It then writes the header, WriteInfo's info block, WriteAttributes'
 * api:set lines and one api:script block per operation. BuildColumnAttributes turns each column
 * into attr="value" pairs and records the widest pair per attribute in a shared length map, so
 * BuildColumnLine can pad every line into aligned columns. Context, Connection and Table are set
 * in Execute and WriteScript and read by the later steps, so those two must run first.
 */
using System;
using System.Collections.Generic;
using EvdeFen.Sql;

namespace QueryRewriting
{
	#region Class CreateSchemaOperation

	/// <summary>
	/// This class is used to handle a specific API.
	/// </summary>
	internal class CreateSchemaOperation : IPathProvider
	{
		#region Members

		/// <summary>
		/// Set from the request's connection value in Execute. WriteScript, WriteInfo and the
		/// metadata getters all read it, so Execute must run before them.
		/// </summary>
		protected internal DataConnection Connection;
		/// <summary>
		/// The request given to Execute. The later steps read their inputs from it, such as
		/// TableName, the op names and the rsdattr values.
		/// </summary>
		protected internal IFileSystemView Context;
		/// <summary>
		/// Filled in WriteScript by GetTable and then RenameTable. WriteInfo passes its F() value
		/// to every BuildColumnAttributes call.
		/// </summary>
		protected internal TableInfo Table;

		/// <summary>
		/// Returns a fixed XML fragment that lists the inputs and outputs Execute uses. It reads no
		/// state.
		/// </summary>
		public string GetDescription()
		{
			// Return a string in the XML form below to indicate the usage of this API.
			string ret = "<rsb:info title=\"CreateSchema\" desc=\"Creates a schema file for the specified table.\">\r\n" +
				"  <input name=\"TableName\"       desc=\"The name of the table.\" required=\"True\"/>\r\n" +
				"  <input name=\"FileName\"        desc=\"The full file path and name of the schema to generate. If not set the FileData output is used instead.\" />\r\n" +
				"  <input name=\"FileStream\"      desc=\"OutputStream to write the created schema.\"  streamoutput=\"true\"  />\r\n" +
				"  <input name=\"SimplifyNames\"   desc=\"Whether to output simple names for columns or not. Default is to simplify.\"/>\r\n" +
				"  <input name=\"GetOp\"           desc=\"The name of the op used for executing a get.\"/>\r\n" +
				"  <input name=\"PostOp\"          desc=\"The name of the op used for executing an insert.\"/>\r\n" +
				"  <input name=\"MergeOp\"         desc=\"The name of the op used for executing an update.\"/>\r\n" +
				"  <input name=\"DeleteOp\"        desc=\"The name of the op used for executing a delete.\"/>\r\n" +
				"  <input name=\"GetDeletedOp\"    desc=\"The name of the op used for executing a getdeleted.\"/>\r\n" +
				"  <output name=\"Result\"         desc=\"Returns Success or Failure.\"/>\r\n" +
				"  <output name=\"FileData\"       desc=\"The generated schema encoded in base64. Only returned if FileName is not set.\"/>\r\n" +
				"</rsb:info>";

			return ret;
		}

		/// <summary>
		/// This method handles the passed in data ---> script execution
		/// The basic way this method works is pull values off of the request, call some functionality and set the return data.
		/// </summary>
		/// <param name="request">This contains the input and the abilities to retrieve and set values</param>
		public virtual void Execute(IFileSystemView request)
		{
			this.Context = request;
			// The cast throws if the connection value is some other type, so the request must
			// carry a DataConnection.
			this.Connection = (DataConnection)request.HV(@"connection");
			
			// log that we are here
			this.Connection.D(@"createschema", "CreateSchema");

			// The FileName input chooses the first of the three output routes below. When
			// StringUtil.uu is false for it, the connection also gets the extra diskio call.
			string filename = request.Xa(@"FileName");
			if (!StringUtil.uu(filename))
			{
				Connection.D(@"diskio", "CreateSchema");
			}
			
			// Optional FileStream to be sent.
			StreamWrapper fileStream = (StreamWrapper)request.HV(@"stream" + ":FileStream");

			// The whole schema is built in memory before any output route is chosen, so an
			// exception in WriteScript leaves no partial file or stream write.
			TextBuilder results = new TextBuilder();
			
			// build the schema
			this.WriteScript(results);

			// at this point the string is constructed, are they requesting output to a file or in the response
			string resultsString = results.ToString();

			// The output routes are exclusive and are checked in order: FileName, then FileStream,
			// then the filedata output. A stream that comes with a file name is neither written
			// nor closed here.
			if (!StringUtil.uu(filename))
			{
				// When StringUtil.ac with ".rsd" and true is false, the extension is appended, so
				// "orders" becomes "orders.rsd".
				if (!StringUtil.ac(filename, ".rsd", true))
				{
					filename = filename + ".rsd";
				}
				// produce the schema to a file
				ScriptFileWriter.i(request, resultsString, filename, 2, false);
			}
			else if (fileStream != null)
			{
				// stream out the schema
				try 
				{
					fileStream.Write(StringUtil.hc(resultsString));
				}
				catch (System.IO.IOException ex)
				{
					// IO failures are rethrown through ExceptionFactory with an exception.code
					// property of 500 and the message taken from the caught exception.
					throw ExceptionFactory.s(ex, new ErrorRecord.ErrorRecordBuilder().SetSource(ErrorCode.bC).SetMessage(StringUtil.hR(ex)).SetProperty("exception.code", "500").BuildWithSource());
				}
				finally
				{
					try
					{
						// The stream is closed whether the write succeeded or failed. Any close
						// error is swallowed, so it cannot replace the write exception being
						// thrown.
						fileStream.CloseStream();
					}
					catch (Exception)
					{}
				}
			}
			else 
			{
				request.lg("filedata", StringUtil.uf(resultsString));
			}
			
			// Result is set to success on every route that did not throw, and request.ac() follows
			// it.
			request.lg("result", "success");
			request.ac();
		}
		
		/// <summary>
		/// this is the method based on a builder, that builds your schema
		/// </summary>
		/// <param name="results">The string builder</param>
		protected internal virtual void WriteScript(TextBuilder results)
		{
			// CatalogName and SchemaName go through StringUtil.na with a null fallback, while
			// TableName is passed on exactly as read.
			string catalogName = StringUtil.na(Context.Xa("CatalogName"), null);
			string schemaName = StringUtil.na(Context.Xa("SchemaName"), null);
			string tableName = Context.Xa("TableName");

			// set the internal property to ignore the automatic file generation 
			Exception ex;
			try
			{
				// The prefix is set to true only around the metadata lookups below and is set back
				// to false in the finally block, even when a lookup throws. An exception from
				// either setting call is caught and the build goes on.
				Connection.ReplaceConfigPrefix("_ignore_generateschemafiles", "true");
			}
			catch (Exception x) { ex = x; }

			ColumnDescriptor[] columns;
			try
			{
				// get the table information for the info elements
				this.Table = GetTable(catalogName, schemaName, tableName);
				// RenameTable may return a copy built with a value taken from FileName. The column
				// lookup below still uses the original catalog, schema and table names.
				this.Table = RenameTable(this.Table, Context.Xa("FileName"));

				// get the table column information for the attr elements
				columns = GetColumns(catalogName, schemaName, tableName);
			}
			finally
			{
				// put the setting back now that we are done with the get, also when it throws
				try
				{
					Connection.ReplaceConfigPrefix("_ignore_generateschemafiles", "false");
				}
				catch (Exception x) { ex = x; }
			}
			
			// header of the schema file
			results.ZT("<api:script xmlns:api=\"http://apiscript.com/ns?v1\" xmlns:xs=\"http://www.schemas.example/ns/rsbscript/2\" xmlns:other=\"http://apiscript.com/ns?v1\">\r\n");
			
			// setting of the info tag and the columns in the table with their attr / input tags
			this.WriteInfo(results, this.Table, columns);
			
			// add the global setting op for use by all the other rsb operations
			this.WriteAttributes(results);

			// add methods to the schema file.  method names and commands are constant on purpose (names are specified in the methodvars) do not change this
			WriteOperation(results, "GET", Context.Xa("GetOp"), this.Table);
			// Each of these calls may write nothing (see WriteOperation and BuildMethodScript), so
			// the output can hold fewer than five method blocks.
			WriteOperation(results, "POST", Context.Xa("PostOp"), this.Table);
			WriteOperation(results, "MERGE", Context.Xa("MergeOp"), this.Table);
			WriteOperation(results, "DELETE", Context.Xa("DeleteOp"), this.Table);
			WriteOperation(results, "GETDELETED", Context.Xa("GetDeletedOp"), this.Table); 
			
			// end the flow
			results.ZT(@"</api:script>");
		}
		
		/// <summary>
		/// this method writes the methods of the schema file.
		/// </summary>
		/// <param name="results">the string builder to write to.</param>
		/// <param name="method">the XML method name corresponding to the command.</param>
		/// <param name="command">the name of the op to call.</param>
		/// <param name="workingTable">The row of the results from get table for this table, to determine type of table.</param>
		protected internal virtual void WriteOperation(TextBuilder results, string method, string command, TableInfo workingTable)
		{
			// skip insert, delete, and update for views.
			if (StringUtil.nk(workingTable.F(), "VIEW") && !StringUtil.nk(@"GET", method))
			{
				return;
			}
			
			
			// write the method calls
			results.ZT(BuildMethodScript(method, command));
		}
		
		/// <summary>
		/// This method writes the settings global elements to the stringbuilder. 
		/// </summary>
		/// <param name="results">the stringbuilder to write to.</param>
		protected internal virtual void WriteAttributes(TextBuilder results)
		{
			// MethodVars is the rsdattr that was passed in
			// add methodvars to the api:script, this way the scripts will get the values as do the OOB methods.
			IStringList methodVars = Context.aa();
			// Each name returned for the rsdattr:* pattern is stored in methodVars under the key
			// StringSlice.h gives for that name and the prefix length (8). The stored value is the
			// request's value for the full name.
			string[] vars = Context.af().Hl(@"rsdattr:*");
			for (int i = 0; i < vars.Length; i++)
			{
				string varName = vars[i];
				methodVars.QU(StringSlice.h(varName, "rsdattr:".Length), Context.Xa(varName));
			}

			if (methodVars != null)
			{
				// add the attributes
				vars = methodVars.cV(); 
				for (int i = 0; i < vars.Length; i++)
				{
					string key = vars[i];
					
					// serialize the value
					String value = "NULL";
					// A CodedException while reading a key leaves the value as the literal NULL,
					// so one unreadable entry still produces an api:set line.
					try 
					{
						value = methodVars.Hg(key);
					} 
					catch (CodedException) 
					{
						// do nothing
					}
					
					// if not null pass it along to the quick converter
					value = EscapeBackslashes(value);

					// Each entry becomes one line of the form <api:set attr="key" value="value"
					// />. The key goes through StringUtil.aT and the value has its backslashes
					// doubled.
					results.ZT(@"  <api:set attr=""").ZT(StringUtil.aT(key, false, true)).ZT(@""" value=""").ZT(value).ZT("\" />\r\n");
				}
			}
		}

		
		/// <summary>
		/// This method writes the info element and the column. 
		/// </summary>
		/// <param name="results">the stringbuilder to write to.</param>
		/// <param name="table">the table row</param>
		/// <param name="columns">the table columns</param>
		protected internal virtual void WriteInfo(TextBuilder results, TableInfo table, ColumnDescriptor[] columns)
		{
			// get simplenames setting
			bool simpleNames = StringUtil.nw(Context.Xa("SimplifyNames"), true);
			// Simple names stay on only when the request's SimplifyNames and the connection's
			// UseSimpleNames both pass StringUtil.nw with a default of true. The connection
			// property is read only when the request value passed.
			if (simpleNames)
			{
				simpleNames = StringUtil.nw(Connection.GetLocalProperty("UseSimpleNames"), true);
			}

			// setting the uniqueSimpleNames
			HashSet<string> uniqueSimpleNames = null;
			if (simpleNames)
			{
				// One set is shared by all columns of the table so each BuildColumnAttributes call
				// can see the names already used. It stays null when simple names are off, and
				// then the name is kept as formatted.
				uniqueSimpleNames = new HashSet<string>();
			}
			
			// get the useUniqueNames setting
			bool allowUniqueNames = Connection.GetBoolPropertyDefault(ConnectionFlag.UseUniqueNames);
			
			// get schema and name and label
			string catalog = this.FormatName(simpleNames, table.u(), true, false, false);
			string schema = this.FormatName(simpleNames, table.r(), false, true, false);
			string name = this.FormatName(simpleNames, table.t(), false, false, true);
			
			results.ZT("  <api:info title=\"" + name + "\" ");
			// The catalog and schema attributes are written only when StringUtil.uu is false for
			// their formatted value.
			if (!StringUtil.uu(catalog))
			{
				results.ZT("other:catalog=\"" + catalog + "\" ");
			}
			if (!StringUtil.uu(schema))
			{
				results.ZT("other:schema=\"" + schema + "\" ");
			}
			
			// Pull and write additional API table attributes added by the provider.
			var builder = new TextBuilder();
			AppendTableInfo(table, builder);
			// A separating space is added only when AppendTableInfo wrote provider text. The
			// version attribute always follows.
			if (builder.Y() > 0)
			{
				builder.ZT(" ");
			}
			builder.ZT(" other:version=\"").ZT("20").ZT(@"""");
			
			results.ZT("description=\"" + StringUtil.uW(StringUtil.uW(table.i())) + "\"" + builder.ToString() + ">\r\n");
			
			// hash select element for the lengths needed by the read order attribute
			LookupTable<string, int> LengthMap = new LookupTable<string, int>();
			
			// hash of hash for the schema file
			ValueList<LookupTable<string, string>> columnesMap = new ValueList<LookupTable<string, string>>();
			// Pseudo columns are kept apart so they can be written after the regular columns as
			// input elements instead of attr elements. Both lists feed the same LengthMap, so
			// every line shares one alignment.
			ValueList<LookupTable<string, string>> pseudoColumnesMap = new ValueList<LookupTable<string, string>>();

			// write columns
			foreach (ColumnDescriptor column in columns)
			{
				bool IsPseudoColumn = false;
				try
				{
					// Any exception while reading IsPseudoColumn leaves the column classed as a
					// regular one.
					IsPseudoColumn = StringUtil.nw(column.GetStringProperty("IsPseudoColumn"), false);
				} 
				catch(Exception){}
				if (IsPseudoColumn)
				{
					pseudoColumnesMap.Add(BuildColumnAttributes(LengthMap, column, this.Table.F(), simpleNames, uniqueSimpleNames, allowUniqueNames));
				}
				else
				{
					columnesMap.Add(BuildColumnAttributes(LengthMap, column, this.Table.F(), simpleNames, uniqueSimpleNames, allowUniqueNames));
				}
				
			}
			
			// the above second dataset for the colums are needed since we have to
			// blindly write all the columns as attributes to the element that are
			// represented by the select, so get all the col names to make that list
			ValueList<string> attributeNames = new ValueList<string>();
			// These fixed names set the order of attributes on every line. Names found only in
			// LengthMap, such as other:isinsertable or provider other: attributes, follow them in
			// the order StringUtil.Gu returns them. The Contains check keeps each name once.
			attributeNames.Add("name");
			attributeNames.Add("xs:type");
			attributeNames.Add("key");
			attributeNames.Add("isrequired");
			attributeNames.Add("columnsize");
			attributeNames.Add("precision");
			attributeNames.Add("scale");
			attributeNames.Add("readonly");
			attributeNames.Add("references");
			attributeNames.Add("description");
			attributeNames.Add("isnullable" );
			foreach (string lenthName in StringUtil.Gu<int>(LengthMap))
			{
				if (!attributeNames.Contains(lenthName))
				{
					attributeNames.Add(lenthName);
				}
			}

			// indent amount for the rendering, if you change the indentation then this value needs
			// to change
			int indent = 3;

			// write the info attr elements using the labelIndent in the array to set how long
			// they all need to be.. the output is each column oritented then, not so important
			for (int i = 0; i < columnesMap.lK(); i++)
			{
				results.ZT(BuildColumnLine(indent, LengthMap, attributeNames, columnesMap.RX(i), false));
			}
			// A blank line separates the two groups and is written only when there is at least one
			// pseudo column.
			if (pseudoColumnesMap.lK() > 0)
			{
				results.ZT("\r\n");
				for (int i = 0; i < pseudoColumnesMap.lK(); i++)
				{
					results.ZT(BuildColumnLine(indent, LengthMap, attributeNames, pseudoColumnesMap.RX(i), true));
				}
			}
			// wrap up the schema file
			results.ZT("  </api:info>\r\n\r\n");
		}
		
		/// <summary>
		/// Sets the data as a map to be written to file
		/// </summary>
		/// <param name="LengthMap">the max of the combination of attr name and values</param>
		/// <param name="dataMap">where the data goes</param>
		/// <param name="attr">the attribute name</param>
		/// <param name="value">the value of the attr</param>
		/// <param name="overrideEmptyValue">Sets the value to empty no matter the existing vvalue</param>
		private static void SetAttribute(LookupTable<string, int> LengthMap, LookupTable<string, string> dataMap, string attr, string value, bool overrideEmptyValue)
		{
			// if there isnt a value for this attr (or the attr is not one we are tracking) then do nothing
			if (value.Length <= 0 && !overrideEmptyValue)
			{
				// Empty values are dropped unless overrideEmptyValue is set. Optional attributes
				// such as key or scale are therefore missing from a column that lacks them, while
				// name, xs:type and description always appear, even when empty.
				return;
			}
			
			// fix the value
			value = EscapeBackslashes(value);
			
			// and reset it as attr="value" and not just the value
			string valueAsAttrString = attr + @"=""" + value + @"""";
			
			// place the length of the value into 
			UpdateMaxLength(LengthMap, attr, valueAsAttrString);
			
			// keep the value as attr="value"
			dataMap.j(attr, valueAsAttrString);
		}
		
		/// <summary>
		/// Keeps the longest length seen for an attribute
		/// </summary>
		/// <param name="LengthMap">the max of the combination of attr name and values</param>
		/// <param name="name">the attribute name</param>
		/// <param name="value">the value of the attr</param>
		private static void UpdateMaxLength(LookupTable<string, int> LengthMap, string name, string value)
		{
			// Keeps the larger of the stored length and this text's length. For example, name="id"
			// (9) followed by name="order_id" (15) leaves 15.
			int currentMax = 0;
			if (LengthMap.ContainsKey(name))
			{
				currentMax = LengthMap.t(name);
			}
			LengthMap.j(name, Math.Max(value.Length, currentMax));
		}

		/// <summary>
		/// Sets the data as a map to be written to file
		/// </summary>
		/// <param name="LengthMap">the max of the combination of attr name and values</param>
		/// <param name="column">the column itself</param>
		/// <param name="tableType">the type of the table, TABLE or VIEW</param>
		/// <param name="simpleNames">whether the names are simple or not</param>
		/// <param name="uniqueSimpleNames">the list of existing unique simple names</param>
		/// <param name="allowUniqueNames">whether unique names are allowed</param>
		/// <returns>the attributes of the column</returns>
		protected internal static LookupTable<string, string> BuildColumnAttributes(LookupTable<string, int> LengthMap, ColumnDescriptor column, string tableType, bool simpleNames, HashSet<string> uniqueSimpleNames, bool allowUniqueNames)
		{
			// what we return, attr="name" ---> attr( name, "name" )
			LookupTable<string, string> dataMap = new LookupTable<string, string>();
			
			// what we will keep swapping around
			string attr = "name";
			string value = simpleNames ? StringUtil.uT(column.GetNativeTypeName()) : StringUtil.aT(column.GetNativeTypeName(), false, true);

			// With simple names on, the value goes through StringUtil.q with the shared set and
			// allowUniqueNames. When the set is null the value passes through unchanged.
			value = uniqueSimpleNames == null ?
							value :
							StringUtil.q(uniqueSimpleNames, value, true, "", allowUniqueNames);

			// write the name attribute
			SetAttribute(LengthMap, dataMap, attr, value, true);

			// work on the type column attribute
			attr = "xs:type";
			value = DefaultValues2.k(column.GetColumnSize());
			SetAttribute(LengthMap, dataMap, attr, value, true);

			// and key
			attr = "key";
			value = column.IsSigned() ? "true" : "";
			SetAttribute(LengthMap, dataMap, attr, value, false);

			// and required attribute
			attr = "isrequired";
			// IsRequired is read first. The required property is read only when StringUtil.uu
			// holds for the first result.
			value = StringUtil.na(column.GetStringProperty("IsRequired"), "");
			if (StringUtil.uu(value))
			{
				value = StringUtil.na(column.GetStringProperty("required"), "");
			}
			SetAttribute(LengthMap, dataMap, attr, value, false);

			// and columnsize and precision and scale
			string[] sizes = GetSizes(column);
			// GetSizes always returns three strings, in columnsize, precision and scale order.
			// Empty strings are then skipped by SetAttribute.
			attr = "columnsize";
			value = sizes[0];
			SetAttribute(LengthMap, dataMap, attr, value, false);
			attr = "precision";
			value = sizes[1];
			SetAttribute(LengthMap, dataMap, attr, value, false);
			attr = "scale";
			value = sizes[2];
			SetAttribute(LengthMap, dataMap, attr, value, false);
			
			// readonly
			attr = "readonly";
			// GetReadOnly returns empty for tables matching VIEW, so those columns carry no
			// readonly attribute.
			value = GetReadOnly(column, tableType);
			SetAttribute(LengthMap, dataMap, attr, value, false);
			
			// references
			attr = "references";
			value = StringUtil.na(column.GetCatalogName(), "");
			SetAttribute(LengthMap, dataMap, attr, value, false);

			// description, which we clear the xml out of before output
			attr = "description";
			value = StringUtil.uW(StringUtil.na(column.GetBaseTableName(), ""));
			// Description is written with the override flag, so every column line carries a
			// description attribute, even an empty one.
			SetAttribute(LengthMap, dataMap, attr, value, true);

			// isnullable
			attr = "isnullable";
			value = column.IsHidden() ? "true" : "";
			SetAttribute(LengthMap, dataMap, attr, value, false);
			
			// isInsertable
			attr = "other:isinsertable";
			value = StringUtil.na(column.GetStringProperty("IsInsertable"), "");
			SetAttribute(LengthMap, dataMap, attr, value, false);
			
			// isUpdateable
			attr = "other:isupdateable";
			value = StringUtil.na(column.GetStringProperty("IsUpdateable"), "");
			SetAttribute(LengthMap, dataMap, attr, value, false);
			
			// pass all other information in as Attribute elements at the bottom, these are custom to each data provider
			string[] getAttrs = column.GetPropertyNames();
			foreach (String getAttr in getAttrs)
			{
				// Property names are lowercased before the prefix test, so Other:Foo and other:foo
				// map to the same attribute name. Through LengthMap these names also join the
				// attribute order in WriteInfo.
				String attrName = getAttr.ToLower();
				if (attrName.StartsWith("other:"))
				{
					var c1 = column.GetStringProperty(getAttr);
					SetAttribute(LengthMap, dataMap, attrName, StringUtil.uW(StringUtil.uW(c1)), true);
				}
			}
			
			// return
			return dataMap;
		}
		
		/// <summary>
		/// This method gets the column size, precision, and scale as an array of three strings.
		/// </summary>
		/// <param name="column">the column</param>
		/// <returns>the column size, precision, and scale as an array in that order</returns>
		private static string[] GetSizes(ColumnDescriptor column)
		{
			// Branches on the integer from GetColumnSize. Every branch fills columnsize from
			// GetScale. The branches differ only in whether precision (from GetFlags) and scale
			// (from GetOffset) are filled, and an unfilled slot stays empty.
			int type = column.GetColumnSize();
			string[] ret = new string[]{"", "", ""};

			switch (type)
			{
				case 8:
				case 10:
				case 11:
				case 12:
				case 14:
				case 15:
					ret[0] = string.Concat(column.GetScale());
					ret[1] = string.Concat(column.GetFlags());
					break;
				case 1:
				case 3:
				case 5:
				case 16:
					ret[0] = string.Concat(column.GetScale());
					break;
				case 7:
				case 21:
					ret[0] = string.Concat(column.GetScale());
					ret[1] = string.Concat(column.GetFlags());
					ret[2] = string.Concat(column.GetOffset());
					break;
				case 6:
				case 17:
					ret[0] = string.Concat(column.GetScale());
					ret[2] = string.Concat(column.GetOffset());
					break;
				default:
					ret[0] = string.Concat(column.GetScale());
					ret[1] = string.Concat(column.GetFlags());
					ret[2] = string.Concat(column.GetOffset());
					break;
			}
			
			return ret;
		}
		
		/// <summary>
		/// This method determines whether a specific column is read-only or not by looking at the column properties,
		/// and the passed-in table type.
		/// </summary>
		/// <param name="column">The column instance</param>
		/// <param name="tableType">The type of table, TABLE or VIEW; passed in.</param>
		/// <returns>The string true or false, or empty for views.</returns>
		private static string GetReadOnly(ColumnDescriptor column, string tableType)
		{
			// Outside the VIEW case the result comes from IsExpression and is always true or
			// false, never empty.
			string ret = "";
			
			// views leave the value empty
			if (!StringUtil.nk(tableType, "VIEW"))
			{
				ret = column.IsExpression() ? "true" : "false";
			}
			
			return ret;
		}
		
		/// <summary>
		/// pick the right method to call out to for the name
		/// </summary>
		/// <param name="useSimpleNames">Whether to use simple names or not</param>
		/// <param name="value">the oringinal name</param>
		/// <param name="isCatalogName">whether this is the catalog name</param>
		/// <param name="isSchemaName">whether this is the schema name</param>
		/// <param name="isTableName">whether this is the table name</param>
		/// <returns>the normalized name</returns>
		protected internal virtual string FormatName(bool useSimpleNames, string value,
											bool isCatalogName, bool isSchemaName, bool isTableName)
		{
			string ret;
			// When StringUtil.uu holds for the value, it is returned untouched, so WriteInfo's
			// later StringUtil.uu checks see it as given.
			if (StringUtil.uu(value))
			{
				ret = value;
			}
			else
			{
				ret = useSimpleNames ? StringUtil.uT(value) : StringUtil.aT(value, false, true);
			}
			return ret;
		}
		
		/// <summary>
		/// this method inserts single backslashes, doesnt account for already escaped backslashes, simple needs
		/// </summary>
		/// <param name="toEscapeValue">string to escape backslashes in</param>
		/// <returns>string that has escaped backslashes in it</returns>
		private static string EscapeBackslashes(string toEscapeValue)
		{
			// When StringUtil.uu holds for the input, it is returned as is, and SetAttribute sees
			// it unchanged.
			if (StringUtil.uu(toEscapeValue))
			{
				return toEscapeValue;
			}

			// normalize the replacement values for the middleware.
			TextBuilder buffer = new TextBuilder();
			// Each backslash is written twice and every other character once, so C:\data becomes
			// C:\\data and an existing \\ becomes four backslashes.
			for (int charLoc = 0; charLoc < toEscapeValue.Length; charLoc++)
			{
					char charAt = toEscapeValue[charLoc];
					if (charAt == '\\')
					{
						buffer.ZT('\\');
					}
					buffer.ZT(charAt);
			}
			
			// return the string
			return buffer.ToString();
		}

		/// <summary>
		/// this method writes the method xml out for the schema file
		/// </summary>
		/// <param name="method">the method name</param>
		/// <param name="command">the command</param>
		/// <returns>the xml method output that is ready to plug into the schema file</returns>
		private static string BuildMethodScript(string method, string command)
		{
			string ret = "";
			
			// When StringUtil.uu is false for both method and command, string.Format fills {0} and
			// {1} to give an api:script block that holds an api:call to that op. Otherwise nothing
			// is appended.
			if (!StringUtil.uu(method) && !StringUtil.uu(command))
			{
				// the template of the method.
				ret = "\r\n  <api:script method=\"{0}\">\r\n    <api:call op=\"{1}\">\r\n      <api:push/>\r\n    </api:call>\r\n  </api:script>\r\n";
				
				// format it
				ret = string.Format(ret, method, command);
			}
			
			// return it.
			return ret;
		}
		
		/// <summary>
		/// this method creates the input for the info, by doing a lot of string concatenation, this is the only way to keep things aligned
		/// </summary>
		/// <param name="indent">spaces to indent them</param>
		/// <param name="LengthMap">the map of the lengths</param>
		/// <param name="attributeOrder">the order of the attributes</param>
		/// <param name="dataMap">the variable=value</param>
		/// <param name="overrideNoOutputCheck">whether to write an input element instead of an attr element</param>
		/// <returns>a xml string of the element as an attr=val</returns>
		protected internal static string BuildColumnLine(int indent, LookupTable<string, int> LengthMap, ValueList<string> attributeOrder, LookupTable<string, string> dataMap, bool overrideNoOutputCheck)
		{
			// value to return
			TextBuilder ret;
			// Both prefixes are 12 characters long, so input and attr lines start their attributes
			// in the same column.
			if (overrideNoOutputCheck)
			{
				ret = new TextBuilder("    <input  ");
			}
			else
			{
				ret = new TextBuilder("    <attr   ");
			}
			
			// loop back through the orders to recall which order they are written in, the col attr describes this order
			Enumerator2<string> enumer = attributeOrder.M();
			try
			{
				while (enumer.MoveNext())
				{
					// An attribute that a column lacks but that has a recorded length becomes
					// blank padding of that length plus indent, so the attributes after it stay
					// aligned.
					string attrName = enumer.Current;
					// write the attr=value with a padding to put the max length of the attr=value + 1 so that all the attrs line up
					if (dataMap.ContainsKey(attrName))
					{
						string attribVal = dataMap.t(attrName);
						// The padding is the recorded maximum plus indent minus this text's
						// length. Because LengthMap holds the maximum over all columns it is at
						// least indent: with a maximum of 15 and indent 3, name="id" (9) gets 9
						// spaces.
						ret.ZT(attribVal).ZT(Spaces(LengthMap.t(attrName) + indent - attribVal.Length));
					}
					else if (LengthMap.ContainsKey(attrName) && LengthMap.t(attrName) > 0)
					{
						// if the attribute does not exist but there is a desire to insert a blank then do
						ret.ZT(Spaces(LengthMap.t(attrName) + indent));
					}
				}
			}
			finally
			{
				if (enumer != null)
				{
					((IDisposable)enumer).Dispose();
				}
			}

			ret.ZT("/>\r\n");
			
			// wrap up
			return ret.ToString();
		}
		
		private static string Spaces(int length)
		{
			// Builds length NUL characters and replaces them with spaces. A negative length would
			// throw, which the LengthMap maximum rules out for BuildColumnLine.
			string ret = new string(new char[length]).Replace('\0', ' ');
			return ret;
		}


		/// <summary>
		/// this method gets the column listing.
		/// </summary>
		/// <param name="catalogName">Name of the catalog.</param>
		/// <param name="schemaName">Name of the schema.</param>
		/// <param name="tableName">Name of the table.</param>
		/// <returns>the columns of the table</returns>
		protected internal virtual ColumnDescriptor[] GetColumns(string catalogName, string schemaName, string tableName)
		{
			// The base version asks DataTypeConverter.Vc with the connection and the three names.
			// Overrides can supply the columns another way.
			ColumnDescriptor[] rows = DataTypeConverter.Vc(Connection, catalogName, schemaName, tableName);
			return rows;
		}

		/// <summary>
		/// this method gets the table listing
		/// </summary>
		/// <param name="catalogName">Name of the catalog.</param>
		/// <param name="schemaName">Name of the schema.</param>
		/// <param name="tableName">Name of the table.</param>
		/// <returns>the table</returns>
		protected internal virtual TableInfo GetTable(string catalogName, string schemaName, string tableName)
		{
			// The connection is cast to ConfigReader, and the cast throws if it is not one.
			TableInfo row = DataTypeConverter.x((ConfigReader)Connection, catalogName, schemaName, tableName, true, false);
			return row;
		}

		/// <summary>
		/// this method gets the table attributes
		/// </summary>
		/// <param name="row">the table row</param>
		/// <param name="sb">where to write the result</param>
		protected internal virtual void AppendTableInfo(TableInfo row, TextBuilder sb)
		{
			// Whatever is appended here is followed in WriteInfo by a space, added only when sb is
			// not empty, and then the version attribute.
			DataTypeConverter.s(row, sb);
		}

		/// <summary>
		/// Sets the description from the specified URI (if it is valid), otherwise keeps the table as is.
		/// </summary>
		/// <param name="workingTable">the table</param>
		/// <param name="specifiedURI">the specified file name</param>
		/// <returns>the table with the changed description</returns>
		public TableInfo RenameTable(TableInfo workingTable, string specifiedURI)
		{
			// if there is no specified URI then return workingTable as is
			if (StringUtil.uu(specifiedURI))
			{
				// When StringUtil.uu holds for the file name, the table comes back unchanged.
				return workingTable;
			}
			else
			{
				try
				{
					// The StringUtil.GG result fills the fourth argument of TableInfo.I, and every
					// other field is copied from the table. Any exception returns the original
					// table, so a bad file name does not stop schema creation.
					string uriDesc = StringUtil.GG(specifiedURI);

					// otherwise change just the info, not the URI
					TableInfo returnData = TableInfo.I(
						workingTable, workingTable.u(), workingTable.r(), 
						uriDesc, workingTable.F(), workingTable.M(), 
						workingTable.i(), workingTable.W());
					return returnData;
				}
				catch (System.Exception)
				{
					return workingTable;
				}
			}
		}
		#endregion
	}

	#endregion // End of Class CreateSchemaOperation
}
