/*
 * Deletes OData records, either one at a time or in bulk. Execute calls c and then DeleteRecords,
 * which reads the _query and _connection objects from the language service. A non-bulk delete
 * computes an id, dispatches HMB and reports that id. A bulk delete reads every row of a temporary
 * table, writes one DELETE part per row into a multipart batch body and posts it with
 * BatchPostCommand. It then writes LastResultInfo rows that pair each returned result with the key
 * row at the same position.
 */
using System;
using System.Text;

namespace cos160P {
	internal class DeleteOperation2: OdataCommandBase, ICommandHandler, IInfoProvider {
		public void Execute(RequestContext context) {
			c(context);
			DeleteRecords(context);
		}
		public void DeleteRecords(RequestContext context) {
			ServiceHost service=(ServiceHost)context.UJ("language.service");
			HOT query=service.OB("_query");
			HOT connection=service.OB("_connection");
			// useetags defaults to true when unset, so If-Match headers are written unless the
			// connection turns them off.
			bool useEtags=StringUtil.c(connection.GetAttr("useetags"),true);
			TempTableManager.SelectKind kind=TempTableManager.GetSelectKind(query);
			// Every kind other than BulkDelete takes the single-record path.
			if(kind!=TempTableManager.SelectKind.BulkDelete) {
				string id=h(false,cjq);
				cjq.SetAttr("id",id);
				cjq.SetAttr("entityset",query.GetAttr("table"));
				d(cjq);
				I.Clear();
				context.JC(new HMB(),cjq,this);
				// The reported id is the one computed before dispatch, not a value read back after
				// HMB runs.
				context.TB("id",id);
				context.OL();
			} else {
				// Two fresh GUIDs give the batch and changeset boundaries. Every part below must
				// reuse these exact strings, and both closing lines end with "--" as multipart
				// requires.
				Guid guid=Guid.NewGuid();
				string batchId=guid.ToString();
				TextBuilder body=new TextBuilder();
				body.UC("--batch_"+batchId+"\u000d\u000a");
				guid=Guid.NewGuid();
				string changesetId=guid.ToString();
				body.UC("Content-Type: multipart/mixed; boundary=changeset_"+changesetId+"\u000d\u000a\u000d\u000a");
				string tempTable=query.GetAttr("TempSelectTable");
				string tableName=query.GetAttr("Table");
				// Without the temp table name there are no rows to read, so this fails before any
				// request is built.
				if(tempTable.Equals("")) {
					throw ErrorFactory.V("Delete","Unable to determine the name of the temporary table used to perform the bulk operation.");
				}
				// The value set here is replaced by the first column's detected_odata_version
				// (default 4.0) once EntityQueryCommand returns columns. That replacement does not
				// happen if the first column is skipped by the prefix check.
				double odataVersion=3;
				if(!(StringUtil.eI(connection.GetAttr("odataversion"))||!StringUtil.eq(connection.GetAttr("odataversion")))) {
					odataVersion=StringUtil.i(connection.GetAttr("odataversion"),3.0);
				}
				cjq.SetAttr("tablename",tableName);
				cjq.SetAttr("connectionobject",ConnectionHelper.M(context));
				I.Clear();
				context.JC(new TableLookupCommand(),cjq,this);
				// The first lookup entry supplies both the resolved table name and the href used
				// to build record URLs and the Host header.
				if(I.Or()==0) {
					throw ErrorFactory.V("Delete","Unable to find a table that matches {0}.",context.Og("tablename"));
				}
				tableName=((ColumnCopier)I.u(0)).P("tablename");
				string tableHref=((ColumnCopier)I.u(0)).P("tablehref");
				string host=TextUtil.G(tableHref,tableHref.IndexOf("://")+3);
				if(host.IndexOf("/")>-1) {
					host=TextUtil.u(host,0,host.IndexOf("/"));
				}
				string schemaNamespace="";
				string entityName="";
				AttributeMap columns=new AttributeMap();
				AttributeMap keyColumns=new AttributeMap();
				cjq.SetAttr("query:table",tableName);
				cjq.SetAttr("connectionobject",ConnectionHelper.M(context));
				I.Clear();
				context.JC(new EntityQueryCommand(),cjq,this);
				schemaNamespace=((ColumnCopier)I.u(0)).P("schemanamespace");
				entityName=((ColumnCopier)I.u(0)).P("entityname");
				// Builds two maps. columns keys each ColumnInfo3 by its lower-cased column name.
				// keyColumns maps internal name to column name, but only for columns whose iskey
				// parses as true (default false).
				for (int index=0;index<I.Or();index++) {
					ColumnCopier column=(ColumnCopier)I.u(index);
					ColumnInfo3 info=new ColumnInfo3();
					info.ColumnName=column.P("columnname");
					info.InternalName=column.P("other:int_ColumnName");
					// Columns whose internal name starts with "MelmeTro." are left out of the key
					// and column maps.
					if(info.InternalName.StartsWith("MelmeTro.")) {
						continue;
					}
					info.SystemDataType=column.P("SystemDataType");
					info.DataSourceDataType=column.P("other:DataSourceDataType");
					info.SchemaNamespace=column.P("SchemaNamespace");
					bool isKey=StringUtil.c(column.P("iskey"),false);
					info.IsKey=isKey;
					if(isKey) {
						keyColumns.N(info.InternalName,info.ColumnName);
					}
					columns.N(info.ColumnName.ToLower(),info);
					if(index==0) {
						odataVersion=StringUtil.i(column.P("detected_odata_version"),4.0);
					}
				}
				TempTableManager tempTables=new TempTableManager(p);
				HOT[] rows=tempTables.SelectAll(tempTable);
				ObjectList keyRows=new ObjectList();
				I.Clear();
				// With no rows, the body holds only the opening and closing boundaries, and
				// keyRows stays empty.
				if(rows.Length>0) {
					string[] attrNames=rows[0].ListAttrs("*");
					for (int index=0;index<rows.Length;index++) {
						HOT row=rows[index];
						string recordUrl=P(columns,row,tableHref,odataVersion);
						string etag=row.GetAttr("etag");
						body.UC("--changeset_"+changesetId+"\u000d\u000a");
						body.UC("Content-Type: application/http\u000d\u000aContent-Transfer-Encoding: binary\u000d\u000a\u000d\u000a");
						// Content-ID numbers the parts from 1 in row order.
						body.UC("DELETE "+recordUrl+" HTTP/1.1\u000d\u000aHost: "+host+"\u000d\u000aAccept-Encoding: gzip, deflate\u000d\u000aContent-Type: application/http\u000d\u000aContent-ID: "+(index+1).ToString()+"\u000d\u000a");
						if(useEtags) {
							// A row with an etag sends it in If-Match. An empty etag sends
							// "If-Match: *", which matches any current version of the record.
							body.UC((!StringUtil.eI(etag)?"If-Match: "+etag+"\u000d\u000a":"If-Match: *\u000d\u000a"));
						}
						// Each row adds exactly one keyRows entry on either branch, which keeps
						// keyRows aligned with the request order. With m set the entry holds the
						// record URL under Id; otherwise it holds one value per key column, read
						// from the row by column name.
						if(m) {
							AttributeMap keyRow=new AttributeMap();
							keyRow.N("Id",recordUrl);
							keyRows.Add(keyRow);
						} else {
							AttributeMap keyRow=new AttributeMap();
							NodeEnumerator keys=keyColumns.e();
							while (keys.OC()) {
								string key=(string)keys.Or();
								string columnName=(string)keyColumns.q(key);
								keyRow.N(columnName,row.GetAttr(columnName));
							}
							keyRows.Add(keyRow);
						}
						body.UC("\u000d\u000a\u000d\u000a");
					}
				}
				body.UC("--changeset_"+changesetId+"--\u000d\u000a\u000d\u000a");
				body.UC("--batch_"+batchId+"--\u000d\u000a");
				cjq.SetAttr("batchid",batchId);
				cjq.SetAttr("postdata",body.ToString());
				cjq.SetAttr("continueonerror",connection.GetAttr("continueonerror"));
				d(cjq);
				I.Clear();
				context.JC(new BatchPostCommand(),cjq,this);
				// The table is dropped first, so rows left by an earlier bulk operation are
				// discarded.
				tempTables.DropTable("LastResultInfo");
				ColumnDefinition[] resultColumns=null;
				// With m set, the result has a single Id column of up to 2000 characters.
				// Otherwise it has one 255-character column per key column, in keyColumns
				// enumeration order.
				if(m) {
					resultColumns=new ColumnDefinition[1];
					resultColumns[0]=new ColumnDefinition("Id","VARCHAR",2000);
				} else {
					resultColumns=new ColumnDefinition[keyColumns.l()];
					NodeEnumerator keys=keyColumns.e();
					int position=0;
					while (keys.OC()) {
						string key=(string)keys.Or();
						resultColumns[position++]=new ColumnDefinition((string)keyColumns.q(key),"VARCHAR",255);
					}
				}
				ColumnDefinition[] resultInfo=tempTables.WithResultInfo(resultColumns);
				string[] sourceNames=new string[resultInfo.Length];
				int successIndex=-1;
				int messageIndex=-1;
				// sourceNames records, for each result column, which keyRow entry supplies its
				// value. Status columns get an empty name; Success and ErrorMessage are filled
				// from the response below, while ErrorStatusCode and ErrorDescription stay null.
				for (int position=0;position<resultInfo.Length;position++) {
					if(resultInfo[position].q().Equals("Success")) {
						sourceNames[position]="";
						successIndex=position;
						continue;
					} else if(resultInfo[position].q().Equals("ErrorStatusCode")) {
						sourceNames[position]="";
						continue;
					} else if(resultInfo[position].q().Equals("ErrorMessage")) {
						sourceNames[position]="";
						messageIndex=position;
						continue;
					} else if(resultInfo[position].q().Equals("ErrorDescription")) {
						sourceNames[position]="";
						continue;
					} else if(m&&resultInfo[position].q().Equals("Id")) {
						sourceNames[position]="Id";
						continue;
					}
					if(keyColumns.ContainsValue(resultInfo[position].q())) {
						NodeEnumerator keys=keyColumns.e();
						while (keys.OC()) {
							string key=(string)keys.Or();
							string columnName=(string)keyColumns.q(key);
							if(columnName.Equals(resultInfo[position].q())) {
								sourceNames[position]=columnName;
								break;
							}
						}
					}
				}
				// Only the shorter of the two lists is walked. For example, 5 rows with 3 results
				// write 3 result rows, and the last two rows get none.
				int count=(I.Or()>keyRows.Or()?keyRows.Or():I.Or());
				int resultIndex=0;
				while (resultIndex<count) {
					AttributeMap keyRow=(AttributeMap)keyRows.u(resultIndex);
					ColumnCopier result=(ColumnCopier)I.A(resultIndex);
					string[] values=new string[resultInfo.Length];
					for (int position=0;position<sourceNames.Length;position++) {
						if(!StringUtil.eI(sourceNames[position])) {
							values[position]=(string)keyRow.q(sourceNames[position]);
						}
					}
					string errorMessage=result.P("error_message");
					if(successIndex>-1) {
						// Success is "True" exactly when the result's error_message is empty.
						values[successIndex]=((StringUtil.eI(errorMessage)?"True":"False"));
					}
					if(messageIndex>-1) {
						values[messageIndex]=errorMessage;
					}
					tempTables.Insert("LastResultInfo",resultInfo,values);
					resultIndex++;
				}
				// The source temp table is dropped only after every result row is written, so an
				// exception earlier leaves it in place.
				tempTables.DropTable(tempTable);
			}
			return;
		}
		/// <summary>
		/// Returns a fixed rsb:info fragment listing the wildcard inputs and the id output.
		/// </summary>
		public string GetDeleteInfo() {
			TextBuilder info=new TextBuilder();
			info.UC("<rsb:info                     desc='Searches for an entity given an object type and entity name.'>");
			info.UC("<input name='*'               desc='Inputs may vary for various operations.' />");
			info.UC("<output name='id'             desc='Id of the returned entity.' />");
			info.UC("<output name='*'              desc='Entities may be returned with many values.' />");
			info.UC("</rsb:info>");
			string text=info.ToString();
			return text;
		}
		/// <summary>
		/// A non-ColumnProxy item throws InvalidCastException before anything is added to I.
		/// </summary>
		public new void CollectResult(HOT item) {
			ColumnCopier result=(((ColumnProxy)item).u());
			I.Add(result);
		}
	} //DeleteOperation2
}
