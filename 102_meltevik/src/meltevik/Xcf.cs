using System;
using System.Text;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
namespace meltevik
{
	/// <summary>
	///  Inserts entities, singly or as a batch.
	/// </summary>
	internal class Xcf : XBz, Qn , pL 
	{ public void sq( XHB request )
		{
			v( request );
			this.Q( request );
		}
		
		/// <summary>
		/// Inserts a single entity built from the request's inputs, or, for a bulk insert, posts
		/// one multipart batch of POST parts built from the temporary select table.
		/// </summary>
		public void Q( XHB request )
		{
			XfS service = ( XfS ) request.ac("language.service");
			XUz connection = service.qJ("_connection");
			XUz query = service.qJ("_query");
			
			
			 bool useIdUrl = XDz.C(connection.GetAttr("useidurl") , true);
			 bool useETags = XDz.C(connection.GetAttr("useetags") , true);
			
			cr.HP queryType = cr.O( query );
			
			if ( queryType != cr.HP.Insert ) 
			{
				// Based on the mode we're in, perform updates as DataService, or odata syntax.
				
				cnn.SetAttr("query:table" , query.GetAttr("table") );
				cnn.SetAttr("connectionobject" , connection.GetAttr("connectionobject") );
				cnl.Clear();
				request.co( new QW() , cnn , this );
			
				for ( int index = 0 ; index < cnl.w() ; index++)
				{
					XjU column = (XjU) cnl.R( index );
					
					// The entity name and namespace are taken only from the first column, and only
					// when both are present.
					if ( index == 0 && ! XDz.WB(column.n("entityname")) && ! XDz.WB(column.n("schemanamespace")) )
					{
						// capture entityname. 
						cnn.SetAttr("entityname" , column.n("entityname"));
						cnn.SetAttr("schemanamespace" , column.n("schemanamespace"));
					}
					
					// The actual type URI conversion
					 string dataType = column.n( "other:datasourcedatatype");
					
					if ( XDz.WB( dataType ) ) 
					{
						dataType = XBz.e( column.n("systemdatatype") );
					}
					
					 string propertyName = column.n("other:int_columnname");
					 bool isCollection = false;
					
					if ( ! XDz.WB(column.n("other:iscollection")))
					{
						isCollection = XDz.C(column.n("other:iscollection") , false);
					}
					
					if ( isCollection ) 
					{
						// Collection properties have their type wrapped, so for example
						// "Edm.String" becomes "#Collection(Edm.String)".
						dataType = "#Collection(" + dataType + ")";
					}
					
					 string columnName = column.n("columnname");
					
					// check to see if this column name is one of the result values that we can ignore. 
					if ( ! XDz.WB(propertyName) && propertyName.StartsWith("MelmeTro.") )
					{
						// This is the name of a DataService result property, we want to exclude this field from consideration for the insert.
					}
					else 
					{
						// fall back to the column name.
						if ( XDz.WB( propertyName ) ) 
						{
							propertyName = columnName;
							
							// Only when the name comes from the column name are id and etag
							// dropped, because with those options they are part of the URL and
							// headers and are not properties.
							if ( ( propertyName.ToLower().Equals("id") && useIdUrl) || ( propertyName.ToLower().Equals("etag") && useETags) )
							{
								 // the id and etag are not sent. 
								continue;
							}
						}
						
						// if no value was supplied for this column, skip this property.
						if ( XDz.WB( this.Y.qL( column.n("columnname") ) ) ) 
						{
							continue;
						}
						
						bool isNavigation = XDz.C(column.n("other:isnavigation") , false);
						
						if ( isNavigation ) 
						{
							 // call the service and determine the id from the server side to properly marshal the propertyvalue.
							 cr linkedRows = new cr( this.Y );
							 
							 string linkValue = this.Y.qL(columnName);
							 
							 XUz[]  targets = new XUz[1];
							 
							 // A value that names a temp table or starts with '<', '[' or '{' is
							 // resolved into several target rows; any other value is a single
							 // link.
							 if ( linkValue.ToLower().IndexOf("#temp") > 0 || linkValue.IndexOf('<') == 0 || linkValue.IndexOf( '[' ) == 0 || linkValue.IndexOf('{') == 0 )
							 {
								 targets = linkedRows.i( linkValue , columnName , propertyName , true , true );
								 
								 linkedRows.U( linkValue );
							 }
							 else
							 {
								if ( useIdUrl) 
								{
									 XUz target = this.Y.qa();
									targets[0] = target;
										
									if ( linkValue.ToLower().IndexOf("http://") == 0 || linkValue.ToLower().IndexOf("https://") == 0 )
									{
										// ignore the url!
									}
									else 
									{
										o( this.D , columnName, column.n("other:navigationentityset") , connection);
										XUz navigationColumn = this.D.O( columnName );
										
										linkValue = B( navigationColumn.GetAttr("other:datasourcedatatype") , linkValue , this.U( connection ), column.n("other:navigationentityset"));
									}
									
									target.SetAttr("id" ,  linkValue );
								}
								else 
								{
									 // A link to an existing record can only be expressed as an id
									 // URL, so this mode is required here.
									 throw new XDB("UseIdUrl must be set to true in order to link to an existing record on insert or update.");
								}
							 }
							 
							 bool isNavigationCollection = XDz.C(column.n("naviscollection") , false);
							 
							 string contentType = O( connection , this.U( connection ) );
							 
							 string link = this.I( column.n("other:navigationentityset") , request , targets , propertyName , isNavigationCollection , contentType, "  ");
							 
							if ( ! XDz.WB( link ) )
							{
								cnn.SetAttr("link#" ,  link );
							}
						}
						else 
						{
							cnn.SetAttr("propertyname#" , propertyName );
							cnn.SetAttr("propertyvalue#" , this.Y.qL( column.n("columnname" )));
							cnn.SetAttr("propertytype#" , dataType );
						}
					}
				}
			
				// create the entity.
				cnn.SetAttr("entityset" , query.GetAttr("table") );
				cnn.SetAttr("id" , this.S( false , cnn ) );
				x( cnn );
			
				cnl.Clear();
				request.co( new XpW() , cnn , this );
				
				// When the service returns no entry id, it is computed from the created entity so
				// the id output is always filled.
				if ( useIdUrl && cnl.w() > 0 )
				{
					 XjU created = (XjU) cnl.R(0);
					
					// if the id is missing, compute it.
					if ( XDz.WB(created.n("entry:id")) )
					{
						 XkG createdConfig = new XkG( created );
						 
						 string entryId = this.S(true , createdConfig );
						
						created.rf("entry:id" , entryId );
					}
				}
				
				w();
			}
			else
			{
				// the apply edits operation takes all of the operations and concatenates it into a small file which is then requested through an adhoc http client call.
				 Guid guid = System.Guid.NewGuid();
				 string batchId = guid.ToString();
				 
				 XOa body = new XOa();
				body.ah("--batch_" + batchId + "\r\n" );
				 
				guid = System.Guid.NewGuid();
				 string changesetId = guid.ToString();
				 body.ah("Content-Type: multipart/mixed; boundary=changeset_" + changesetId + "\r\n\r\n");
				
				 string tempTable = query.GetAttr("TempSelectTable"); 
				 string tableName = query.GetAttr("Table");
				
				if ( tempTable.Equals("" ) ) 
				{
					throw Xpv.D("Insert" , "Unable to determine the name of the temporary table used to perform the bulk operation." , new object[0]);
				}				
				
				double odataVersion = this.U( connection );
				 string contentType = O( connection , odataVersion );
				
				// fetch the metadata for the table
				cnn.SetAttr("tablename" , tableName );
				cnn.SetAttr("connectionobject" ,   XBM.H(request ) );
				cnl.Clear();
				request.co( new Qr() , cnn , this );
				
				if ( cnl.w() == 0 )
				{
					throw Xpv.D("Insert" , "Unable to find a table that matches {0}." , new object[] { request.qL("tablename") });
				}
				
				tableName = ((XjU) cnl.R(0)).n("tablename");
				
				// Assuming url.
				string tableHref = ((XjU) cnl.R(0)).n("tablehref");
				
				// Determine host. 
				string host = XOv.l( tableHref , tableHref.IndexOf("://") + 3);
				
				// Strip the path.
				if ( host.IndexOf("/") > -1 ) 
				{
					host = XOv.v(host,0, host.IndexOf("/"));
				}
				

				
				// fetch the overriding entityname and schema namespace for this table
				XOj columns = new XOj();
				XOj keys = new XOj();
				
				 XcG options = new XcG();
				this.U( tableName , request , columns , keys , options );
				
				// process the inserts	
				cr resultSet = new cr(this.Y);
				XUz[] rows = resultSet.t( tempTable );
				cnl.Clear();
				
				if ( rows.Length > 0 )
				{
					string[] attributeNames = rows[0].ListAttrs();
					
					for (int index = 0; index < rows.Length; index++)
					{
						body.ah("--changeset_" + changesetId + "\r\n");
						body.ah("Content-Type: application/http\r\nContent-Transfer-Encoding: binary\r\n\r\n");
						body.ah("POST " + tableHref + "/ HTTP/1.1\r\nHost: " + host + "\r\nAccept-Encoding: gzip, deflate\r\nContent-Type: " + contentType + "\r\nContent-ID: " + (index + 1) + "\r\n");
						
						// The accept header has to match the body format: Atom for XML content and
						// JSON for everything else.
						if ( contentType.Equals("application/atom+xml") )
						{
							body.ah("accept: application/atom+xml,application/atomsvc+xml,application/xml\r\n\r\n");
						}
						else
						{
							body.ah("accept: application/json\r\n\r\n");
						}
						
						string entity = f( rows[index] , contentType , odataVersion , options , columns , keys , attributeNames , "" );
						
						// Only non-empty XML entities get the XML declaration, so JSON bodies and
						// empty bodies are sent as they are.
						if ( ! XDz.WB( entity ) && contentType.Contains("xml") )
						{
							entity = "<?xml version=\"1.0\" encoding=\"utf-8\" standalone=\"yes\"?>\r\n" + entity;
						}
						
						body.ah( entity + "\r\n\r\n" );
					}
					
				}
				
				// The final batch separator ID should be the last in the batch body. 
				body.ah("--changeset_" + changesetId + "--\r\n\r\n" );
					body.ah("--batch_" + batchId + "--\r\n");
				
				
				
				// we have our data, now let's do the batch inserts. 
				cnn.SetAttr("batchid" , batchId );
				cnn.SetAttr( "postdata" ,  body.ToString() );
				cnn.SetAttr("continueonerror" , connection.GetAttr("continueonerror") );
				x( cnn);
				
				cnl.Clear();
				request.co( new XpS() , cnn , this  );
				
				// now we use the temp select object to case the result dataset acccorrdingly 
				resultSet.H("LastResultInfo");
				
				pY[] resultColumns = null;
				
				if ( useIdUrl )
				{
					resultColumns = new pY[1];
					resultColumns[0] = new pY("Id" , "VARCHAR" , 2000);
				}
				else 
				{
					resultColumns = new pY[keys.v()];
					XOL keyEnumerator = keys.C();
					
					int position = 0;
					while ( keyEnumerator.qh())
					{
						System.String key = (System.String) keyEnumerator.qb();
						resultColumns[position++] = new pY( (System.String) keys.S(key) , "VARCHAR" , 255);
					}
				}
				
				// fetch the  results of the operations.
				pY[] outputColumns = resultSet.B( resultColumns );
				
				// map the result columns to the response attributes.
				System.String[] valueNames = new System.String[outputColumns.Length];
				int successIndex = -1;
				int messageIndex = -1;
				
				for (int index = 0; index < outputColumns.Length; index++)
				{
					if ( outputColumns[index].B().Equals("Success") )
					{
						valueNames[index] = System.String.Empty;
						successIndex = index;
					}
					else if ( outputColumns[index].B().Equals("ErrorStatusCode") ) 
					{
						valueNames[index] = System.String.Empty;
					}	
					else if ( outputColumns[index].B().Equals("ErrorMessage") ) 
					{
						// Unlike delete, insert results are read from each response row, so every
						// column here names a response attribute.
						valueNames[index]   = "error_message";
						messageIndex = index;
					}
					else if ( outputColumns[index].B().Equals("ErrorDescription")		)
					{
						valueNames[index]   = System.String.Empty;
					}
					else if ( useIdUrl && outputColumns[index].B().Equals("Id") ) 
					{
						valueNames[index] = "entry:id";
					}
					else 
					{
						if ( keys.ContainsValue( outputColumns[index].B() ) )
						{
							XOL keyEnumerator = keys.C();
							
							while ( keyEnumerator.qh())
							{
								System.String key = (System.String) keyEnumerator.qb();
								System.String keyColumn =  (System.String) keys.S(key);
								
								if ( keyColumn.Equals( outputColumns[index].B() ) )
								{
									// Key values come back under "properties:" followed by the
									// internal property name, not the column name.
									valueNames[index] = "properties:" + key;
									break;
								}
							}
						}
					}
				}
				
				// copy the values of each response row.
				for (int index = 0; index < cnl.w(); index++)
				{
					XjU response     = (XjU) cnl.K(index);
					System.String[] values = new System.String[outputColumns.Length];
					for (int position = 0; position < valueNames.Length; position++)
					{
						if ( ! XDz.WB(valueNames[position]) )
						{
							values[position] = response.n(valueNames[position]) ;
						}
					}
					
					// add in the success / failure / error docs
						System.String errorMessage = response.n("error_message");
						
					if ( successIndex > -1 )
					{
						values[successIndex] = XDz.WB( errorMessage ) ? "True" : "False";
					}
					
					if ( messageIndex > -1 )
					{
						values[messageIndex] = errorMessage;
					}
					
					resultSet.v("LastResultInfo" , outputColumns , values );
				}
				
				resultSet.H( tempTable );
			}
		}
		
		public string ET()
		{
			XOa info = new XOa();
			info.ah("<rsb:info                     desc='Searches for an entity in QuickBooks given an object type and entity name.'>" );
			info.ah("<input name='*'               desc='Inputs may vary for various operations.' />" );
			info.ah("<output name='id'             desc='Id of the returned entity.' />" );
			info.ah("<output name='*'              desc='Entities may be returned with many values.' />" );
			info.ah("</rsb:info>" );
			string result = info.ToString();
			return result;
		}
		
		public void sp( XUz item )
		{
			// capture metadata properties.
			 XjU result = ((XkG) item).w();
			cnl.Add(result);
		}

		#region Fields
		/// <summary>
		/// Caches navigation-column metadata by column name, filled in before a link value is
		/// converted.
		/// </summary>
		internal XOU< string , XUz > D = new XOU< string , XUz >();
		#endregion
	} 
	

}
