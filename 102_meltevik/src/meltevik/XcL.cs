/*
 * Deletes OData entities, one at a time or as a bulk batch. sq runs v and then D, which reads the
 * query and connection from the language service. A query that is not a bulk Delete is sent as a
 * single Xpr request for the computed id. A bulk Delete loads table and column metadata through Qr
 * and QW. It then writes one multipart batch with a single changeset holding a DELETE for each
 * temp-table row, and posts it through XpS. It remembers each row's identifying values in the same
 * order as the parts. The responses that sp gathers into cnl are then paired by position with
 * those values to fill LastResultInfo.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
namespace meltevik
{
	/// <summary>
	///  Deletes entities, singly or as a batch.
	/// </summary>
	internal class XcL : XBz, Qn , pL 
	{ public void sq( XHB request )
		{
			v( request );
			this.D( request );
		}
		
		
		public void D( XHB request )
		{
			XfS service = (XfS) request.ac("language.service");
			XUz query = service.qJ("_query");
			XUz connection = service.qJ("_connection");
			
			
			 bool useETags = XDz.C(connection.GetAttr("useetags"), true);
			
			cr.HP queryType = cr.O( query );
			
			// Any query type other than Delete takes this single-entity path; only Delete builds a
			// batch.
			if ( queryType != cr.HP.Delete ) 
			{
				string id = this.S( false , cnn );
				cnn.SetAttr("id" , id );
				cnn.SetAttr("entityset" , query.GetAttr("table"));
				x( cnn );
					
				cnl.Clear();
				request.co( new Xpr() , cnn , this );
					
				request.rJ( "id" , id );				
				
				request.qp();
			}
			else 
			{
				// the apply edits operation takes all of the operations and concatenates it into a small file which is then requested through an adhoc http client call.
				 bool useIdUrl = XDz.C(connection.GetAttr("useidurl"), true);
				
				 Guid guid = System.Guid.NewGuid();
				 string batchId = guid.ToString();
				 
				 XOa body = new XOa();
				body.ah("--batch_" + batchId + "\r\n" );
				 
				guid = System.Guid.NewGuid();
				 string changesetId = guid.ToString();
				 body.ah("Content-Type: multipart/mixed; boundary=changeset_" + changesetId + "\r\n\r\n");
				
				 string tempTable = query.GetAttr("TempSelectTable");
				 string tableName = query.GetAttr("Table");
				
				// The bulk path reads its rows from the temp select table, so a blank name stops
				// here before any metadata or HTTP request is made.
				if ( tempTable.Equals("" ) ) 
				{
					throw Xpv.D("Delete" , "Unable to determine the name of the temporary table used to perform the bulk operation." , new object[0]);
				}				
				
				 double odataVersion = 3;
				if ( ! XDz.WB( connection.GetAttr("odataversion")) && XDz.WI( connection.GetAttr("odataversion")))
				{
					odataVersion = XDz.m( connection.GetAttr("odataversion") , 3 );
				}
				
				// fetch the metadata for the table
				cnn.SetAttr("tablename" , tableName );
				cnn.SetAttr("connectionobject" ,   XBM.H(request ) );
				cnl.Clear();
				request.co( new Qr() , cnn , this );
				
				// Qr returned no table metadata, so there is no href to build entity URLs from.
				if ( cnl.w() == 0 )
				{
					throw Xpv.D("Delete" , "Unable to find a table that matches {0}." , new object[] { request.qL("tablename") });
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
				string schemaNamespace = "";
				string entityName = "";
				
				XOj columns = new XOj();
				XOj keys = new XOj();
				
				
				cnn.SetAttr("query:table" ,  tableName );
				cnn.SetAttr("connectionobject" , XBM.H( request ) );
				cnl.Clear();
				request.co( new QW() , cnn , this );
				
				// Entity name and schema namespace come from the first QW row, which is read
				// before the loop below.
				schemaNamespace = ((XjU) cnl.R(0)).n("schemanamespace");
				entityName = ((XjU) cnl.R(0)).n("entityname");
				
				// check to see which columns are keys
				for (int index = 0; index < cnl.w(); index++)
				{
					XjU column  = ((XjU) cnl.R(index));
					
					XcX info  = new XcX();
					info.cnq = column.n("columnname");
					info.R = column.n("other:int_ColumnName");
					// Columns whose internal name has this prefix are skipped before they reach
					// columns or keys. Because of that, a prefixed column at index 0 also leaves
					// the version unchanged.
					if ( info.R.StartsWith("MelmeTro.") ) continue;
					info.k = column.n("SystemDataType");
					info.p = column.n("other:DataSourceDataType");
					info.C = column.n("SchemaNamespace");
					
					bool isKey = XDz.C(column.n("iskey"), false);
					info.r = isKey;
					if ( isKey )
					{
						// keys maps the internal property name to the column name. columns is
						// keyed by the lower-cased column name.
						keys.O( info.R , info.cnq );
					}
					
					columns.O( info.cnq.ToLower() , info );
					if ( index == 0 )
					{
						odataVersion = XDz.m(  column.n("other:detected_odata_version") , 4 );
					}
				}
				
				
				// process the deletes	
				cr resultSet = new cr(this.Y);
				XUz[] rows = resultSet.t( tempTable );
				XIM requests = new XIM();
				cnl.Clear();
				
				if ( rows.Length > 0 )
				{
					string[] attributeNames = rows[0].ListAttrs("*");
					
					for (int index = 0; index < rows.Length; index++)
					{
						XUz row = rows[index];
						
						// l builds the entity URL from the column metadata, the row, the table
						// href and the version. The same URL is used in the DELETE line and, in
						// id-url mode, as the row's Id value.
						string entityUrl = l( columns , row , tableHref , odataVersion );
						
						// pull the attached _etag fields.
						 string etag = row.GetAttr("etag");
						
						
						body.ah("--changeset_" + changesetId + "\r\n");
							body.ah("Content-Type: application/http\r\nContent-Transfer-Encoding: binary\r\n\r\n");
							// Content-ID is index+1, so the parts are numbered from 1 in row
							// order.
							body.ah("DELETE " + entityUrl + " HTTP/1.1\r\nHost: " + host + "\r\nAccept-Encoding: gzip, deflate\r\nContent-Type: application/http" + "\r\nContent-ID: " + (index+1) + "\r\n");
							
							if ( useETags  )
								{
									// A row without an etag gets If-Match: *, which in HTTP
									// matches any current version of the entity.
									body.ah( ! XDz.WB( etag ) ? "If-Match: " + etag + "\r\n" : "If-Match: *\r\n" );
								}
							
							// requests gets exactly one entry per row, in the same order as the
							// batch parts, which is what later lets response i be paired with
							// requests entry i.
							if ( useIdUrl )
							{
								XOj keyValues = new XOj();
								keyValues.O("Id" , entityUrl);
								requests.Add( keyValues );
							}
							else 
							{
								XOj keyValues = new XOj();
								XOL keyEnumerator = keys.C();
								while ( keyEnumerator.qh())
								{
									System.String key = (System.String) keyEnumerator.qb();
									System.String keyColumn = (System.String) keys.S( key );
									
									// Each entry is keyed by column name and holds the row's value
									// for that key column.
									keyValues.O( keyColumn , row.GetAttr( keyColumn ));									
								}
								requests.Add(keyValues);
							}
							
						body.ah("\r\n\r\n");
					}
					
				}
				
				// The closing changeset delimiter must come before the closing batch delimiter;
				// both end with a trailing "--".
				body.ah("--changeset_" + changesetId + "--\r\n\r\n" );
					body.ah("--batch_" + batchId + "--\r\n");
				
				
				// we have our data, now let's do the delete. 
				cnn.SetAttr("batchid" , batchId );
				cnn.SetAttr( "postdata" ,  body.ToString() );
				cnn.SetAttr("continueonerror" , connection.GetAttr("continueonerror") );
				x( cnn);
				
				cnl.Clear();
				request.co( new XpS() , cnn , this  );
				
				// now we use the temp select object to case the result dataset acccorrdingly 
				resultSet.H("LastResultInfo");
				
				pY[] resultColumns = null;
				
				// In id-url mode the result is one Id column of up to 2000 characters. Otherwise
				// there is one 255-character VARCHAR per key column, named after the column.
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
				
				// map the result columns to their values.
				System.String[] valueNames = new System.String[outputColumns.Length];
				int successIndex = -1;
				int messageIndex = -1;
				
				// valueNames holds, for each output column, the key to read from the request's
				// saved values. An empty entry means nothing is copied. Success and ErrorMessage
				// are filled from the response below, while ErrorStatusCode and ErrorDescription
				// stay null.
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
						valueNames[index]   = System.String.Empty;
						messageIndex = index;
					}
					else if ( outputColumns[index].B().Equals("ErrorDescription")		)
					{
						valueNames[index]   = System.String.Empty;
					}
					else if ( useIdUrl && outputColumns[index].B().Equals("Id") ) 
					{
						valueNames[index] = "Id";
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
									valueNames[index] = keyColumn;
									break;
								}
							}
						}
					}
				}
				
				// use the mutable ordered hash to maintiain the rows we at least tried to delete.
				int rowCount = cnl.w() > requests.w() ? requests.w() : cnl.w();
				for (int index = 0; index < rowCount; index++)
				{
					XOj keyValues = (XOj) requests.R( index );
					XjU response = (XjU) cnl.K(index);

					System.String[] values = new System.String[outputColumns.Length];
					for (int position = 0; position < valueNames.Length; position++)
					{
						if ( ! XDz.WB(valueNames[position]) )
						{
							values[position] = (System.String) keyValues.S(valueNames[position]) ;
						}
					}
					
					// add in the success / failure / error docs
						System.String errorMessage = response.n("error_message");
						
					if ( successIndex > -1 )
					{
						// A blank error_message counts as success, so Success is True; otherwise
						// it is False and ErrorMessage carries the text.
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
		
		
		/// <summary>
		/// Returns the descriptor text; nothing here depends on the request.
		/// </summary>
		public string ET()
		{
			XOa info = new XOa();
			info.ah("<rsb:info                     desc='Searches for an entity given an object type and entity name.'>" );
			info.ah("<input name='*'               desc='Inputs may vary for various operations.' />" );
			info.ah("<output name='id'             desc='Id of the returned entity.' />" );
			info.ah("<output name='*'              desc='Entities may be returned with many values.' />" );
			info.ah("</rsb:info>" );
			string result = info.ToString();
			return result;
		}
		
		/// <summary>
		/// Appends each delivered item's w() result to cnl. D clears cnl before every co call, so
		/// each pass reads only that call's items.
		/// </summary>
		public void sp( XUz item )
		{
			// capture metadata properties.
			 XjU result = ((XkG) item).w();
			cnl.Add(result);
		}
		
		
	} 
	

}
