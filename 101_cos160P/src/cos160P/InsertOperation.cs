/*
 * Inserts OData records, singly or in bulk. A single insert walks the entity's columns from
 * EntityQueryCommand and adds each supplied input to cjq, either as property name/value/type
 * attributes or as navigation link text. It then dispatches HMd and, when m is set, fills in a
 * missing entry:id on the first result. A bulk insert turns every row of a temporary table into a
 * POST part of one multipart batch and posts it with BatchPostCommand. It then writes one
 * LastResultInfo row per returned result, reading status and key values from that result.
 */
using System;
using System.Web;
using System.Web.Security;


namespace cos160P 
{
	internal class InsertOperation: OdataCommandBase, ICommandHandler, IInfoProvider
	{
		public void Execute(RequestContext context)
		{
			c(context);
			InsertRecords(context);
		}
		public void InsertRecords(RequestContext context)
		{
			ServiceHost service=(ServiceHost)context.UJ("language.service");
			HOT connection=service.OB("_connection");
			HOT query=service.OB("_query");
			bool useEtags=StringUtil.c(connection.GetAttr("useetags"),true);
			TempTableManager.SelectKind kind=TempTableManager.GetSelectKind(query);
			// Every kind other than BulkInsert takes the single-record path.
			if(kind!=TempTableManager.SelectKind.BulkInsert)
			{
				cjq.SetAttr("query:table",query.GetAttr("table"));
				cjq.SetAttr("connectionobject",connection.GetAttr("connectionobject"));
				base.I.Clear();
				context.JC(new EntityQueryCommand(),cjq,this);
				for (int index=0;index<base.I.Or();index++)
				{
					ColumnCopier column=(ColumnCopier)base.I.u(index);
					// entityname and schemanamespace are taken from the first column only, and
					// only when both are non-empty.
					if(index==0&&!(StringUtil.eI(column.P("entityname"))||StringUtil.eI(column.P("schemanamespace"))))
					{
						cjq.SetAttr("entityname",column.P("entityname"));
						cjq.SetAttr("schemanamespace",column.P("schemanamespace"));
					}
					string dataType=column.P("other:datasourcedatatype");
					// When the data-source type is empty, a type derived from systemdatatype is
					// used instead. A collection column then wraps it; for example, Edm.String
					// becomes #Collection(Edm.String).
					if(StringUtil.eI(dataType))
					{
						dataType=OdataCommandBase.e(column.P("systemdatatype"));
					}
					string propertyName=column.P("other:int_columnname");
					bool isCollection=false;
					// iscollection is parsed only when set, so an empty value leaves the column as
					// a non-collection.
					if(!(StringUtil.eI(column.P("other:iscollection"))))
					{
						isCollection=StringUtil.c(column.P("other:iscollection"),false);
					}
					if(isCollection)
					{
						dataType="#Collection("+dataType+")";
					}
					string columnName=column.P("columnname");
					// A set internal name is kept only when it starts with "MelmeTro."; any other
					// set name skips the column.
					if(!(StringUtil.eI(propertyName)||!(propertyName.StartsWith("MelmeTro."))))
					{
						continue;
					}
					// A column without an internal name uses its column name as the property. Id
					// is skipped when m is set, and etag is skipped when useEtags is on; both
					// names are compared case-insensitively.
					if(StringUtil.eI(propertyName))
					{
						propertyName=columnName;
						if(propertyName.ToLower().Equals("id")&&m)
						{
							continue;
						}
						if(propertyName.ToLower().Equals("etag")&&useEtags)
						{
							continue;
						}
					}
					// A column whose input, looked up through p.Og by column name, is empty is
					// left out of the request entirely.
					if(StringUtil.eI(p.Og(column.P("columnname"))))
					{
						continue;
					}
					bool isNavigation=StringUtil.c(column.P("other:isnavigation"),false);
					if(isNavigation)
					{
						TempTableManager tempTables=new TempTableManager(p);
						string linkValue=p.Og(columnName);
						HOT[] links=new HOT[1];
						// A value is read as a set of links through QueryTable if it contains
						// "#temp" anywhere after its first character, or if it starts with <, [ or
						// {. DropIfTemp is then called on it. Any other value is treated as one
						// link.
						if((linkValue.ToLower().IndexOf("#temp")>0)||linkValue.IndexOf('<')==0||linkValue.IndexOf('[')==0||linkValue.IndexOf('{')==0)
						{
							links=tempTables.QueryTable(linkValue,columnName,propertyName,true,true);
							tempTables.DropIfTemp(linkValue);
						}
						else
						{
							// A single plain link needs m set; without it the insert stops with
							// UseIdUrlException.
							if(m)
							{
								HOT link=p.OU();
								links[0]=link;
								if(!(linkValue.ToLower().IndexOf("http://")==0||linkValue.ToLower().IndexOf("https://")==0))
								{
									a(Results,columnName,column.P("other:navigationentityset"),connection);
									HOT navigationColumn=Results.N(columnName);
									linkValue=h(navigationColumn.GetAttr("other:datasourcedatatype"),linkValue,h(connection),column.P("other:navigationentityset"));
								}
								link.SetAttr("id",linkValue);
							}
							else
							{
								throw new UseIdUrlException("UseIdUrl must be set to true in order to link to an existing record on insert or update.");
							}
						}
						bool isCollectionLink=StringUtil.c(column.P("naviscollection"),false);
						string contentType=this.i(connection,h(connection));
						string linkText=R(column.P("other:navigationentityset"),context,links,propertyName,isCollectionLink,contentType,"  ");
						// An empty link text adds nothing to cjq.
						if(!(StringUtil.eI(linkText)))
						{
							cjq.SetAttr("link#",linkText);
						}
					}
					else
					{
						// The three attributes are set together for each plain column, so name,
						// value and type stay in step.
						cjq.SetAttr("propertyname#",propertyName);
						cjq.SetAttr("propertyvalue#",p.Og(column.P("columnname")));
						cjq.SetAttr("propertytype#",dataType);
					}
				}
				cjq.SetAttr("entityset",query.GetAttr("table"));
				cjq.SetAttr("id",h(false,cjq));
				d(cjq);
				base.I.Clear();
				context.JC(new HMd(),cjq,this);
				// The entry:id is filled only when m is set and the first result lacks one. It is
				// computed with h(true, ...) over a proxy of that result and stored back on the
				// result.
				if(m&&(base.I.Or()>0))
				{
					ColumnCopier created=(ColumnCopier)base.I.u(0);
					if(StringUtil.eI(created.P("entry:id")))
					{
						ColumnProxy proxy=new ColumnProxy(created);
						string entryId=h(true,proxy);
						created.Ta("entry:id",entryId);
					}
				}
				o();
			}
			else
			{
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
				if(tempTable.Equals(""))
				{
					throw ErrorFactory.V("Insert","Unable to determine the name of the temporary table used to perform the bulk operation.");
				}
				// The version and content type are read once and reused for every row.
				double odataVersion=h(connection);
				string contentType=this.i(connection,odataVersion);
				cjq.SetAttr("tablename",tableName);
				cjq.SetAttr("connectionobject",ConnectionHelper.M(context));
				base.I.Clear();
				context.JC(new TableLookupCommand(),cjq,this);
				if(base.I.Or()==0)
				{
					throw ErrorFactory.V("Insert","Unable to find a table that matches {0}.",context.Og("tablename"));
				}
				tableName=((ColumnCopier)base.I.u(0)).P("tablename");
				string tableHref=((ColumnCopier)base.I.u(0)).P("tablehref");
				string host=TextUtil.G(tableHref,tableHref.IndexOf("://")+3);
				if(host.IndexOf("/")>-1)
				{
					host=TextUtil.u(host,0,host.IndexOf("/"));
				}
				AttributeMap properties=new AttributeMap();
				AttributeMap keyColumns=new AttributeMap();
				LinkState linkState=new LinkState();
				// The three objects start empty and, after the P call, are passed unchanged to Y
				// for every row.
				P(tableName,context,properties,keyColumns,linkState);
				TempTableManager tempTables=new TempTableManager(p);
				HOT[] rows=tempTables.SelectAll(tempTable);
				base.I.Clear();
				if(rows.Length>0)
				{
					string[] attrNames=rows[0].ListAttrs();
					for (int index=0;index<rows.Length;index++)
					{
						body.UC("--changeset_"+changesetId+"\u000d\u000a");
						body.UC("Content-Type: application/http\u000d\u000aContent-Transfer-Encoding: binary\u000d\u000a\u000d\u000a");
						string entry=this.Y(rows[index],contentType,odataVersion,linkState,properties,keyColumns,attrNames,"");
						// For an XML content type, an XML declaration is prepended to each
						// non-empty entry. Other entries are sent as returned by Y.
						if(!(StringUtil.eI(entry)||!(contentType.Contains("xml"))))
						{
							entry="<?xml version=\"1.0\" encoding=\"utf-8\" standalone=\"yes\"?>\u000d\u000a"+entry;
						}
						// Each part POSTs to the table href with a trailing slash. Content-ID
						// numbers the parts from 1 in row order.
						body.UC("POST "+tableHref+"/ HTTP/1.1\u000d\u000aHost: "+host+"\u000d\u000aAccept-Encoding: gzip, deflate\u000d\u000aContent-Type: "+contentType+"\u000d\u000aContent-ID: "+(index+1).ToString()+"\u000d\u000a");
						// Only the exact string application/atom+xml gets the Atom accept list;
						// every other content type asks for JSON.
						if(contentType.Equals("application/atom+xml"))
						{
							body.UC("accept: application/atom+xml,application/atomsvc+xml,application/xml\u000d\u000a\u000d\u000a");
						}
						else
						{
							body.UC("accept: application/json\u000d\u000a\u000d\u000a");
						}
						body.UC(entry+"\u000d\u000a\u000d\u000a");
					}
				}
				body.UC("--changeset_"+changesetId+"--\u000d\u000a\u000d\u000a");
				body.UC("--batch_"+batchId+"--\u000d\u000a");
				cjq.SetAttr("batchid",batchId);
				cjq.SetAttr("postdata",body.ToString());
				cjq.SetAttr("continueonerror",connection.GetAttr("continueonerror"));
				d(cjq);
				base.I.Clear();
				context.JC(new BatchPostCommand(),cjq,this);
				tempTables.DropTable("LastResultInfo");
				ColumnDefinition[] resultColumns=null;
				if(m)
				{
					resultColumns=new ColumnDefinition[1];
					resultColumns[0]=new ColumnDefinition("Id","VARCHAR",2000);
				}
				else
				{
					resultColumns=new ColumnDefinition[keyColumns.l()];
					NodeEnumerator keys=keyColumns.e();
					int position=0;
					while (keys.OC())
					{
						string key=(string)keys.Or();
						resultColumns[position++]=new ColumnDefinition((string)keyColumns.q(key),"VARCHAR",255);
					}
				}
				ColumnDefinition[] resultInfo=tempTables.WithResultInfo(resultColumns);
				// Here sourceNames hold attribute names read from each result. ErrorMessage reads
				// error_message, Id reads entry:id when m is set, and a key column reads
				// "properties:" plus its internal name. For example, key column CustomerID with
				// internal name Id reads properties:Id.
				string[] sourceNames=new string[resultInfo.Length];
				int successIndex=-1;
				int messageIndex=-1;
				for (int position=0;position<resultInfo.Length;position++)
				{
					if(resultInfo[position].q().Equals("Success"))
					{
						sourceNames[position]="";
						successIndex=position;
						continue;
					}
					else if(resultInfo[position].q().Equals("ErrorStatusCode"))
					{
						sourceNames[position]="";
						continue;
					}
					else if(resultInfo[position].q().Equals("ErrorMessage"))
					{
						sourceNames[position]="error_message";
						messageIndex=position;
						continue;
					}
					else if(resultInfo[position].q().Equals("ErrorDescription"))
					{
						sourceNames[position]="";
						continue;
					}
					else if(m&&resultInfo[position].q().Equals("Id"))
					{
						sourceNames[position]="entry:id";
						continue;
					}
					if(keyColumns.ContainsValue(resultInfo[position].q()))
					{
						NodeEnumerator keys=keyColumns.e();
						while (keys.OC())
						{
							string propertyKey=(string)keys.Or();
							string columnName=(string)keyColumns.q(propertyKey);
							if(columnName.Equals(resultInfo[position].q()))
							{
								sourceNames[position]="properties:"+propertyKey;
								break;
							}
						}
					}
				}
				// One LastResultInfo row is written per returned result, however many rows were
				// sent.
				for (int resultIndex=0;resultIndex<base.I.Or();resultIndex++)
				{
					ColumnCopier result=(ColumnCopier)base.I.A(resultIndex);
					string[] values=new string[resultInfo.Length];
					for (int position=0;position<sourceNames.Length;position++)
					{
						if(!StringUtil.eI(sourceNames[position]))
						{
							values[position]=result.P(sourceNames[position]);
						}
					}
					string errorMessage=result.P("error_message");
					if(successIndex>-1)
					{
						// Success is "True" exactly when the result's error_message is empty.
						values[successIndex]=((StringUtil.eI(errorMessage)?"True":"False"));
					}
					if(messageIndex>-1)
					{
						values[messageIndex]=errorMessage;
					}
					tempTables.Insert("LastResultInfo",resultInfo,values);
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
		public string GetInsertInfo()
		{
			TextBuilder info=new TextBuilder();
			info.UC("<rsb:info                     desc='Searches for an entity in QuickBooks given an object type and entity name.'>");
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
		public new void CollectResult(HOT item)
		{
			ColumnCopier result=(((ColumnProxy)item).u());
			base.I.Add(result);
		}
		/// <summary>
		/// Created once per instance and never cleared in this class, so its entries persist across
		/// calls on the same object.
		/// </summary>
		internal EntityMap<string,HOT> Results=new EntityMap<string,HOT>();
	} //InsertOperation
}
