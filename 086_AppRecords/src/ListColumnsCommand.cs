/*
 * Lists the columns of one table. ExecuteListColumns stores the context, copies the connection
 * object from the language service's _connection record onto the loaded connection, adds the
 * lower-cased table name when one is given, and passes the connection and this command to
 * context.jm with a MetadataHandler. BuildColumnMetadata acts only on a record whose tablename
 * matches the stored name. It fetches the field descriptions through MetadataClient and, for each
 * field, sets output values that map the source data type to a column type, size and numeric
 * precision, followed by one Kv call. BuildColumnMetadata relies on the context and tableName
 * fields set by ExecuteListColumns.
 */
using System;
using System.Data.SqlTypes;
using System.Data.Common;
using System.Runtime.CompilerServices;

namespace App.Records {
internal class ListColumnsCommand : CommandBase, ICommand, IConfigurable { 
	private ExecutionContext context = null;
	private string tableName = "";		


	public string GetDocumentation()
	{
		string documentation = "";
		return documentation;
	}

	public void ExecuteListColumns(ExecutionContext executionContext) {
		context = executionContext;

		ILanguageService languageService = (ILanguageService)executionContext.KT("language.service");

		IRecord connectionRecord = languageService.KF("_connection");

		this.LoadConnection(context);

		// Lower-cased so that the case-insensitive match in BuildColumnMetadata, which lowers the
		// record's table name, compares like with like.
		tableName = context.Ks("tableName").ToLower();

		connection.RK("connectionobject", connectionRecord.hu("connectionobject"));

		bool noTable = StringSplitter.Yx(tableName);
		if(!noTable){
	  	connection.RK("tablename", tableName);
	  }
			
		context.jm(new MetadataHandler(), connection, this);
	}

	/// <summary>
	/// Upper-cases each ASCII lowercase letter that starts the string or follows an underscore, and
	/// keeps the underscores. For example, first_name becomes First_Name: 'f' follows the initial
	/// '_', then 'n' follows the real underscore. Subtracting 'a' - 'A' (32) gives the capital
	/// letter.
	/// </summary>
	private string ToTitleCase(string name) {
		char[] chars = name.ToCharArray();
		char previous = '_';
		for (var i = 0; i < chars.Length; i++) {
			char current = chars[i];
	  	if(current >= 'a' && current <= 'z' && previous == '_'){
	    	current -= (char)('a' - 'A');
			}
	  	previous = chars[i] = current;
	  }
	  string result = new string(chars);
	  return result;
	}

	public void BuildColumnMetadata(IRecord record) {

	  string requestedTable = record.hu("tablename");

	  // A record with no tablename, or one for another table, is skipped and produces no output at
	  // all.
	  bool check = requestedTable == null || !requestedTable.ToLower().Equals(tableName);
		if(!check){

			bool enabled = true;
			
		  MetadataClient client = new MetadataClient(context);
		  ItemList < string > paths = new ItemList < string > ();
	  
      RequestParameters parameters = new RequestParameters();    
      paths.Add("/json/*");
      
    	client.t(parameters, paths, enabled);


			client.L(record.hu("fields"));

			ItemList < IRecord > fields = client.P();	

			// An empty field list is treated as a failure rather than as a table with no columns.
			check = fields.x() < 1;
			if(check){
	      throw new FileOperationException("SugarCRMError", "Failed to get metadata for ["+requestedTable +"]");
	    }

	    ItemEnumerator<IRecord> fieldEnumerator = fields.r();
	    try {
	      while (fieldEnumerator.MoveNext()) {
	        IRecord field = fieldEnumerator.Current;
				
				  string fname = StringSplitter.Yw(field.hu("name"));
					string btype = StringSplitter.Yw(field.hu("datatype")).ToLower();
					string caption = StringSplitter.Yw(field.hu("description"));
					bool ro = StringSplitter.cc(field.hu("isReadonly"), false);
					bool bnull = StringSplitter.cc(field.hu("isNullable"), true);

					int fsize = StringSplitter.z(field.hu("columnsize"), 255);
					int NumericPrecision = 0;
					int NumericScale = 0;

					string rtable = "";

					// Any datatype not matched below stays string with the column size read above.
					// fullname doubles the size to 510; html, longtext, json, function and file
					// get 2000 * 5 / 2 = 5000; text gets 2048. relate stays string but keeps the
					// field's id_name as the related id.
					string fType = "string";
					check = btype.Equals("bool");
					if (check) {
						fType = "boolean";
					} else {
						check = btype.Equals("currency");
						if (check) {
						  NumericPrecision = 18;
						  NumericScale = 2;
							fType = "double";
						} else {
							check = btype.Equals("date") || btype.Equals("datetime");
							if (check) {
								fType = "datetime";
							} else {
								check = btype.Equals("decimal");
								if (check) {
							  	NumericPrecision = 20;
							  	NumericScale = 4;
									fType = "decimal";

								} else {
									check = btype.Equals("float");
									if (check) {
		      					NumericPrecision = 18;
		      					NumericScale = 18;
										fType = "double";
									} else {
										check = btype.Equals("fullname");
										if (check) {
											fsize = 255 * 2;
										} else {
											check = btype.Equals("int") || btype.Equals("short");
											if (check) {
												fType = "int";
											} else {
												check = btype.Equals("html") || btype.Equals("longtext") || btype.Equals("json") || btype.Equals("function") || btype.Equals("file");
												if (check) {
											  	fsize = 2000 * 5 / 2;
												} else {
													check = btype.Equals("long");
													if (check) {
														fType = "long";
													} else {
														check = btype.Equals("text");
														if (check) {
											  			fsize = 2048;
														} else {
															check = btype.Equals("relate");
															if (check) {
																rtable = field.hu("id_name");
															}
														}
													}
												}

											}
										}
									}
								}
							}
						}

					}



				// Every value for a field is set before the single Kv call for that field, so each
				// field in the list leads to one Kv call.
				context.ve("columnname", this.ToTitleCase(fname));
				context.ve("datatype", fType);
				context.ve("systemdatatype", fType);

				// Only a field named id, in any case, is marked as a key.
				context.ve("IsKey", fname.ToLower().Equals("id")?"true":"false");
				context.ve("IsNullable", (bnull+""));		  

				context.ve("ColumnSize", (fsize+""));
				
				context.ve("NumericScale", (NumericScale+""));
				context.ve("NumericPrecision", (NumericPrecision+""));

				context.ve("IsReadOnly", (ro+""));		  
				
	  		context.ve("Description", caption);
				// rtable is non-empty only for relate fields. SugarQueryBuilder reads a column
				// value of this name from its schema to refuse WHERE conditions on such columns.
				context.ve("other:relatedId", rtable??"");

				context.Kv();
	      }
	    } finally {
	      check = fieldEnumerator == null;
	      if (!check) {
	        ((System.IDisposable) (fieldEnumerator)).Dispose();
	      }
	    }
		}

	}
}

}  // END NAMESPACE
