/*
 * Drives table-service requests: creating, listing and deleting tables, and querying, inserting,
 * replacing, merging and deleting entities, each built as an Atom/XML request and sent through the
 * StorageRequest base. Every request method follows the same order: clear headers, set the method
 * and the accepted status, check credentials and the table name, build the resource path in
 * UnreservedChars, add the date, version and data-service headers, apply the timeout, let
 * BuildCanonicalResource fill PendingBody, then send and validate. List and query responses are
 * walked by ParseEntries, which fills the tables list or the entities list plus a parallel list of
 * property sets. SelectEntity then copies one entity's keys and properties into the
 * selected-entity fields that updates work from. Continuation values read from response headers
 * are kept between calls and sent back on the next list call, and events are forwarded to an
 * optional Listener.
 */
using System;
namespace Azure.Storage
{
	/// <summary>Client for the table service.</summary>
	internal sealed class TableServiceClient: StorageRequest
	{
		/// <summary>
		/// Index of the entity last chosen by SelectEntity.
		/// </summary>
		private int indexOfEntity;
		/// <summary>
		/// When true, SaveEntity escapes property names, and the data of String-typed (code 7)
		/// properties, while writing XML; set through the XMLEscapeProperties option and reset to
		/// false by Initialize.
		/// </summary>
		private bool xmlEscapeProperties;
		/// <summary>Table name.</summary>
		private TextBuffer tableName = new TextBuffer();
		
		/// <summary>NextPartitionKey value.</summary>
		private TextBuffer nextPartitionKey = new TextBuffer();
		
		/// <summary>NextRowKey value.</summary>
		private TextBuffer nextRowKey = new TextBuffer();
		
		/// <summary>NextTableName value.</summary>
		private TextBuffer nextTableName = new TextBuffer();
		
		/// <summary>ETag</summary>
		private TextBuffer etag = new TextBuffer();
		
		/// <summary>Id of the selected entity.</summary>
		private TextBuffer entityId = new TextBuffer();
		
		/// <summary>ETag of the selected entity.</summary>
		private TextBuffer entityEtag = new TextBuffer();
		
		/// <summary>PartitionKey of the selected entity.</summary>
		private TextBuffer partitionKey = new TextBuffer();
		
		/// <summary>RowKey of the selected entity.</summary>
		private TextBuffer rowKey = new TextBuffer();
		
		/// <summary>Timestamp of the selected entity.</summary>
		private TextBuffer entityTimestamp = new TextBuffer();
		
		/// <summary>QueryString to be added to Url</summary>
		private TextBuffer queryString = new TextBuffer();
		
		/// <summary>Tables.</summary>
		private ObjectList tables = new ObjectList();
		
		/// <summary>Entities.</summary>
		private ObjectList entities = new ObjectList();
		
		/// <summary>Properties of the selected entity.</summary>
		private ObjectList properties = new ObjectList();
		/// <summary>
		/// One ItemCollection per parsed entity, kept in the same order as entities and labelled
		/// PartitionKey_RowKey, for example "p1_r1"; SelectEntity reads it by index.
		/// </summary>
		private ObjectList propertySets = new ObjectList();

		/// <summary>
		/// Receives forwarded events; it stays null unless the constructor's parentConn is a
		/// TableEventSink, and then the notify methods below do nothing beyond any base call.
		/// </summary>
		internal TableEventSink Listener = null;

		public TableServiceClient(Object parentConn, Object enumeratorIn) : base(parentConn, enumeratorIn)
		{
			// The connection object doubles as the event sink when it implements TableEventSink.
			if(parentConn is TableEventSink)
			{
				Listener = (TableEventSink)parentConn;
			}
			hasAgent = true;
			// Default host for the table service.
			Host.Set("table.core.windows.net");
			SetAuthScheme(1);

			// A StorageException from Initialize is swallowed so construction does not fail on it.
			try
			{
				this.Initialize();
			}
			catch(StorageException)
			{
			}
		}

		/// <summary>Get next partition key.</summary>
		/// <returns> String. Next Partition Key</returns>
		public string GetNextPartitionKey ()
		{
			return nextPartitionKey.Value();
		}

		/// <summary>Get next row key.</summary>
		/// <returns> String. Next Row Key</returns>
		public new string ValidateCredentials ()
		{
			// Returns the stored NextRowKey continuation value; the new modifier hides the base
			// ValidateCredentials, so the request methods call the base one explicitly.
			return nextRowKey.Value();
		}

		/// <summary>Fetch the number of entities.</summary>
		/// <returns> int. Entity number</returns>
		public int GetEntityCount ()
		{
			return entities.Count();
		}

		/// <summary>Get PartitionKey of the selected entity.</summary>
		/// <returns> String. PartitionKey</returns>
		public string GetPartitionKey ()
		{
			return partitionKey.Value();
		}
		
		/// <summary>Get RowKey of the selected entity.</summary>
		/// <returns> String. RowKey</returns>
		public string GetRowKey ()
		{
			return rowKey.Value();
		}

		/// <summary>Set next PartitionKey.</summary>
		/// <param name="token">NextPartitionKey</param>
		public void SetNextPartitionKey(string token)
		{
			// Setting continuation keys by hand lets a caller resume a listing at a known page;
			// the next query sends them as headers.
			nextPartitionKey.Set(token);
		}
		
		/// <summary>Set NextRowKey.</summary>
		/// <param name="token">NextRowKey</param>
		public void SetNextRowKey(string token)
		{
			nextRowKey.Set(token);
		}
		
		/// <summary>Set TableName of the instance .</summary>
		/// <param name="token">table name</param>
		public void SetTableName(string token)
		{
			// The name is not checked here; VerifyTableName checks it each time a request is
			// built.
			tableName.Set(token);
		}

		/// <summary>Set the ETag used for If-Match.</summary>
		/// <param name="token">ETag</param>
		public void SetEtag(string token)
		{
			// The ETag stays in force for every later delete, replace and merge until it is set
			// again.
			etag.Set(token);
		}
		
		/// <summary>The subscript of the entity.</summary>
		/// <param name="index">The subscript</param>
		public void SelectEntity (int index)
		{
			// Properties are cleared first, so anything queued with AddProperty before selecting
			// is dropped, even when the index turns out to be invalid.
			properties.Clear();
			
			// An empty list with index 0 is accepted without error and leaves the selected fields
			// as they were; this lets QueryEntities call SelectEntity(0) after an empty result.
			if (entities.Count() == 0 && index == 0)
			{
			}
			else
			{
				// Otherwise the index must lie in 0..Count-1; with 3 entities, index 3 or -1
				// throws code 601.
				if (index < 0 || index >= entities.Count())
				{
					throw new StorageException (601, "The index is out of range.");
				}

				indexOfEntity = index;
				RequestDetails item = (RequestDetails)entities.Get(index);
				
				//assign the values of the downloaded item to the query result columns
				entityId.Set(item.GetValue());
				// ParseEntries packs the entity into generic slots: value holds the id,
				// description the ETag, name the timestamp text, type the PartitionKey and key the
				// RowKey.
				entityEtag.Set(item.GetDescription());
				entityTimestamp.Set(item.GetName());
				partitionKey.Set (item.GetType());
				rowKey.Set (item.GetKey());

				TextBuffer keys = new TextBuffer();
				keys.Set(partitionKey.Value());
				keys.Append("_");
				keys.Append(rowKey.Value()); 

				int si;
				// Property sets are stored in the same order as the entities, so the set at the
				// same index belongs to the selected entity.
				si = (index < propertySets.Count()) ? index : -1;
				if(si >= 0)
				{
					// A new UploadPart is built from each stored one and added to properties, so
					// properties holds its own entries rather than the objects kept in
					// propertySets.
					ItemCollection propName = (ItemCollection)propertySets.Get(si);
					for (int i = 0; i < propName.GetItems().Count(); i++) {
                        UploadPart current = (UploadPart)propName.GetItems().Get(i);
                        UploadPart s = new UploadPart(current);
                        properties.Add(s);
                    }
				}
			}
		}

		/// <summary>Initializes the class variables.</summary>
		public override void Initialize ()
		{
			// Resets the table name, continuation values, pending query string, parsed lists and
			// escape flag before the base reset; etag and the selected-entity fields are not
			// touched here.
			tableName.Set ("");
			nextPartitionKey.Set ("");
			nextRowKey.Set ("");
			nextTableName.Set ("");
			queryString.Set("");
			tables.Clear();
			entities.Clear();
			properties.Clear();
			propertySets.Clear();
			xmlEscapeProperties = false; 
			base.Initialize ();
		}
		
		/// <summary>Create a table.</summary>
		/// <returns> int. Code of HTTP</returns>
		public int FinishXml () 
		{
			int lAnswer = 0;
			
			// Table creation is accepted only on 201; the table name travels in the body, while
			// the path is just /Tables.
			ValidErrorCodes.Set("201");
			ClearHeaders();
			SetRequestMode(4);
			SetHttpMethod("POST");
			
			// Credentials and the table name are checked before any path or body is built, so a
			// bad name throws code 604 before a request is sent.
			base.ValidateCredentials();
			
			//verify the table name
			VerifyTableName();
			
			UnreservedChars.Set("/");
			UnreservedChars.Append("Tables");
			
			SetDateHeader();
			base.SetVersionHeader();
			SetDataServiceVersionHeaders();
			
			//Assign xml to be sent
			TextBuffer builder = new TextBuffer ();
			builder.Append ("<?xml version=\"1.0\"?>");
			builder.Append ("<entry xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\" xmlns=\"http://www.w3.org/2005/Atom\">");
			builder.Append ("<title /> ");
			builder.Append ("<updated>");
			TextBuffer nowBuilder = new TextBuffer();
			// The updated element carries the current time as written by SetIsoDate.
			SetIsoDate(nowBuilder);
			builder.Append (nowBuilder.Value());
			builder.Append ("</updated>");
			builder.Append ("<author><name /></author>");
			builder.Append ("<id/>");
			builder.Append ("<content type=\"application/xml\">");
			builder.Append ("<properties xmlns=\"http://schemas.microsoft.com/ado/2007/08/dataservices/metadata\">");
			builder.Append ("<d:TableName xmlns:d=\"http://schemas.microsoft.com/ado/2007/08/dataservices\">");
			// The name goes in unescaped; VerifyTableName has already limited it to ASCII letters
			// and digits, so no markup characters can reach the XML.
			builder.Append (tableName.Value());
			builder.Append ("</d:TableName>");
			builder.Append ("</properties>");
			builder.Append ("</content>");
			builder.Append ("</entry>");
			SetRequestBody(builder.ToArray());
			
			//Assign the Content-Length
			TextBuffer Length = new TextBuffer ();
			// Content-Length is taken from the finished body, so it has to be computed after the
			// last Append.
			Length.AppendInt (builder.Length());
			SetHeader ("Content-Length", Length.Value());
			SetHeader ("Content-Type", "application/atom+xml");
			
			base.ApplyTimeout ();
			
			// BuildCanonicalResource fills PendingBody from the path and headers set above, and
			// its value is what the send call receives, so it must run after they are all in
			// place.
			BuildCanonicalResource (PendingBody);
			
			//Issue request
			try
			{
				this.WriteBlock (PendingBody.Value());
			}
			catch (StorageException atomEx)
			{
				TextBuffer CE = new TextBuffer ();
				// The service's error text, if ParseErrorResponse finds any, replaces the original
				// exception as a code 601 error; with no text the original exception is rethrown.
				ParseErrorResponse (CE);
				
				//If error of ATOM query then rethrow exception
				if (CE.Matches (""))
				{
					throw atomEx;
				}
				else
				{
					throw new StorageException (601, CE.Value());
				}
			}
			
			((StorageRequest)this).ValidateResponse();
			
			//Create response xml object
			ServiceRequest xmlResult = new ServiceRequest(null, this);
			xmlResult.EnableDom(true);
			
			//Assign the raw xml to xmlResult
			TextBuffer responseString = new TextBuffer();
			responseString.SetFrom (this.GetResponseData());
			xmlResult.Parse (responseString.Value());
			
			
			return lAnswer;
		}

		/// <summary>Delete the entity.</summary>
		/// <param name="entityTarget">PartitionKey of the entity</param>
		/// <param name="rowKeyValue">RowKey of the entity</param>
		/// <returns> int. Code of HTTP</returns>
		public int DeleteEntity (string entityTarget, string rowKeyValue) 
		{
			int lAnswer = 0;
			
			// Entity deletion is accepted only on 204.
			ValidErrorCodes.Set("204");
			ClearHeaders();
			SetRequestMode(4);
			SetHttpMethod("DELETE");
			
			base.ValidateCredentials();
			
			//verify the table name
			VerifyTableName();
			
			// With table Orders and keys p1 and r1 the path becomes
			// /Orders(PartitionKey='p1',RowKey='r1'); the keys are inserted exactly as given.
			UnreservedChars.Set("/");
			UnreservedChars.Append(tableName.Value());
			UnreservedChars.Append("(PartitionKey='");
			UnreservedChars.Append(entityTarget);
			UnreservedChars.Append("',");
			UnreservedChars.Append("RowKey='");
			UnreservedChars.Append(rowKeyValue);
			UnreservedChars.Append("')");
			
			SetDateHeader();
			base.SetVersionHeader();
			SetDataServiceVersionHeaders();
			
			SetHeader ("Content-Type", "application/atom+xml");
			
			// An ETag set through SetEtag makes the delete conditional on that version; with none,
			// "*" matches any version.
			if(etag.Length() > 0)
			{
				SetHeader("If-Match", etag.Value());
			}
			else
			{
				SetHeader("If-Match", "*");
			}

			base.ApplyTimeout ();
			
			BuildCanonicalResource (PendingBody);
			
			//Issue request
			try
			{
				this.SendRequest (PendingBody.Value());
			}
			catch (StorageException atomEx)
			{
				TextBuffer CE = new TextBuffer ();
				ParseErrorResponse (CE);
				
				//If error of ATOM query then rethrow exception
				if (CE.Matches (""))
				{
					throw atomEx;
				}
				else
				{
					throw new StorageException (601, CE.Value());
				}
			}
			
			((StorageRequest)this).ValidateResponse();
			
			return lAnswer;
		}

		/// <summary>Delete the current table.</summary>
		/// <returns> int. Code of HTTP</returns>
		public int DeleteTable ()
		{
			int lAnswer = 0;
			
			// Table deletion is accepted only on 204.
			ValidErrorCodes.Set("204");
			ClearHeaders();
			SetRequestMode(4);
			SetHttpMethod("DELETE");
			
			base.ValidateCredentials();
			
			//verify the table name
			VerifyTableName();
			
			// For table Orders the path becomes /Tables('Orders').
			UnreservedChars.Set("/Tables('");
			UnreservedChars.Append(tableName.Value());
			UnreservedChars.Append("')");
			
			SetDateHeader();
			base.SetVersionHeader();
			SetDataServiceVersionHeaders();
			
			SetHeader ("Content-Type", "application/atom+xml");

			base.ApplyTimeout ();
			
			BuildCanonicalResource (PendingBody);
			
			//Issue request
			try
			{
				this.SendRequest (PendingBody.Value());
			}
			catch (StorageException atomEx)
			{
				TextBuffer CE = new TextBuffer ();
				ParseErrorResponse (CE);
				
				//If error of ATOM query then rethrow exception
				if (CE.Length() == 0)
				{
					throw atomEx;
				}
				else
				{
					throw new StorageException (601, CE.Value());
				}
			}
			
			((StorageRequest)this).ValidateResponse();
			
			return lAnswer;
		}

		/// <summary>Get an entity from entities.</summary>
		/// <param name="entityResult">PartitionKey of the entity</param>
		/// <param name="rowKeyResult">RowKey of the entity</param>
		/// <returns> int. Code of HTTP</returns>
		public int GetEntity(string entityResult, string rowKeyResult) 
		{
			int lAnswer = 0;
			// Runs a single-entry query; afterwards the found entity, if any, is selected.
			QueryEntities(entityResult, rowKeyResult);
			
			return lAnswer;
		}

		/// <summary>List all entities of the table.</summary>
		/// <returns> int. Code of HTTP</returns>
		public int ListAllEntities() 
		{
			int lAnswer = 0;
			// Empty keys make QueryEntities list the whole table, or the page after the stored
			// continuation keys.
			QueryEntities("", "");
			// The continuation keys are cleared only after the query has sent them, then refilled
			// from this response's headers; if the response has none they stay empty, which marks
			// the last page.
			nextPartitionKey.Clear();
			nextRowKey.Clear();
			this.ReadContinuationHeaders();
			
			return lAnswer;
		}

		/// <summary>Looks up entities from the given partition key and row key.</summary>
		/// <param name="entityResult">PartitionKey.</param>
		/// <param name="rowKeyResult">RowKey.</param>
		/// <returns> code of HTTP</returns>
		private int QueryEntities(string entityResult, string rowKeyResult)
		{
			int lAnswer = 0;
			TextBuffer entityTemp = new TextBuffer();
			TextBuffer rowKeyTemp = new TextBuffer();
			
			// Only 200 is accepted for a query.
			ValidErrorCodes.Set("200");
			entityTemp.Set(entityResult);
			rowKeyTemp.Set(rowKeyResult);
			
			//Empty the entities
			entities.Clear();
			// propertySets and properties are cleared together with entities so that index
			// alignment between entities and propertySets starts fresh.
			propertySets.Clear();
			properties.Clear();

			ClearHeaders();
			SetRequestMode(4);
			SetHttpMethod("GET");
			
			base.ValidateCredentials();
			
			//verify the table name
			VerifyTableName();
			
			UnreservedChars.Set("/");
			UnreservedChars.Append(tableName.Value());

			// The key segment is added when either key is non-empty, so passing only a
			// PartitionKey still yields RowKey='' in the path.
			if (!((entityTemp.Length() <= 0) && (rowKeyTemp.Length() <= 0)))
			{
				UnreservedChars.Append("(PartitionKey='");
				UnreservedChars.Append(entityResult);
				UnreservedChars.Append("',");
				UnreservedChars.Append("RowKey='");
				UnreservedChars.Append(rowKeyResult);
				UnreservedChars.Append("')");
			}
			
			//Assign continuation properly.
			if (nextPartitionKey.Length() > 0)
			{
				// Continuation values from the previous page go out as custom headers so the
				// service resumes after them.
				AddCustomHeader ("NextPartitionKey", nextPartitionKey.Value());
			}
			
			if (nextRowKey.Length() > 0)
			{
				AddCustomHeader ("NextRowKey", nextRowKey.Value());
			}
			
			SetDateHeader();
			base.SetVersionHeader();
			SetDataServiceVersionHeaders();
					
			base.ApplyTimeout ();		
			
			BuildCanonicalResource (PendingBody);
			
			// A pending QueryString option is appended to PendingBody with '&' if it already has a
			// '?', otherwise with '?'; for example $top=5 on a bare path gives ...?$top=5.
			if (queryString.Length() > 0)
			{
				if(PendingBody.Contains("?"))
				{
					PendingBody.AppendChar('&');
				}
				else
				{
					PendingBody.AppendChar('?');
				}
                
				PendingBody.Append (queryString.Value());
			}

			// Issue request
			try
			{
				this.WriteChunk (PendingBody.Value());
				// The query string is used once: it is cleared only after the send call returns,
				// so after a failed send it is still pending.
				if (queryString.Length() > 0)
				{
					queryString.Set ("");
				}
			}
			catch (StorageException)
			{
			    TextBuffer CE = new TextBuffer ();
                ParseErrorResponse (CE);
                //If error of ATOM query then rethrow exception
                if (CE.Matches (""))
                {
                    throw;
                }
                else
                {
                    throw new StorageException (601, CE.Value());
                }
            }
			
			((StorageRequest)this).ValidateResponse();
			
			//Create response xml object
			ServiceRequest xmlResult = new ServiceRequest(null, this);
			xmlResult.EnableDom(true);
			
			//Assign the raw xml to xmlResult
			TextBuffer responseString = new TextBuffer();
			responseString.SetFrom (this.GetResponseData());
			xmlResult.Parse (responseString.Value());

			// singleEntry is true when either key was given, which makes ParseEntries read /entry
			// instead of /feed/entry[k]; kind 1 records entities.
			ParseEntries (xmlResult, (entityTemp.Length() > 0) || (rowKeyTemp.Length() > 0), 1);

			// Loads the first entity's keys and properties; on an empty result it changes nothing
			// else and does not throw.
			SelectEntity (0);
			
			return lAnswer;
		}
		
		/// <summary>List tables.</summary>
		/// <returns> int. Code of HTTP</returns>
		public new int ValidateResponse() 
		{
			int lAnswer = 0;
			
			// Lists tables with GET /Tables, accepting only 200, and turns each feed entry into a
			// record in tables.
			ValidErrorCodes.Set("200");
			
			tables.Clear();
			ClearHeaders();
			SetRequestMode(4);
			SetHttpMethod("GET");
			
			base.ValidateCredentials();
			
			UnreservedChars.Set("/");
			UnreservedChars.Append("Tables");
			
			// A stored NextTableName continues a paged table listing.
			if (nextTableName.Length() > 0)
			{
				AddCustomHeader("NextTableName", nextTableName.Value());
			}
			
			SetDateHeader();
			base.SetVersionHeader();
			SetDataServiceVersionHeaders();
			
			base.ApplyTimeout ();
			
			BuildCanonicalResource (PendingBody);
			
			if (queryString.Length() > 0)
			{
				if(PendingBody.Contains("?"))
				{
					PendingBody.AppendChar('&');
				}
				else
				{
					PendingBody.AppendChar('?');
				}
				
				PendingBody.Append (queryString.Value());
			}

			//Issue request
			try
			{
				this.WriteChunk (PendingBody.Value());
				if (queryString.Length() > 0)
				{
					queryString.Set ("");
				}
			}
            catch (StorageException)
            {
                TextBuffer CE = new TextBuffer();
                ParseErrorResponse(CE);
                //If error of ATOM query then rethrow exception
                if (CE.Matches(""))
                {
                    throw;
                }
                else
                {
                    throw new StorageException(601, CE.Value());
                }
            }
			
			((StorageRequest)this).ValidateResponse();
			
			//Create response xml object
			ServiceRequest xmlResult = new ServiceRequest(null, this);
			xmlResult.EnableDom(true);
			
			//Assign the raw xml to xmlResult
			TextBuffer responseString = new TextBuffer();
			responseString.SetFrom (this.GetResponseData());
			xmlResult.Parse (responseString.Value());
			
			// kind 0 records tables only; entities and propertySets are left untouched.
			ParseEntries (xmlResult, false, 0);
			
			//Reset the info of pages with NextTableName
			nextTableName.Clear();
			
			// NextTableName is refilled from this response's headers; if it stays empty there is
			// no further page.
			this.ReadContinuationHeaders();
			
			return lAnswer;
		}
		
		/// <summary>Update the selected entity.</summary>
		/// <returns> int. Code of HTTP</returns>
		public int UpdateSelectedEntity() 
		{
			int lAnswer;
			
			// Needs a prior GetEntity or ListAllEntities that found at least one entity; the
			// update then uses the selected keys with PUT (type 1).
			if (entities.Count() == 0)
			{
				throw new StorageException (601, "There is no entity to operate. Please call GetEntity or ListEntities firstly.");
			}
			
			lAnswer = this.SaveEntity (partitionKey.Value(), rowKey.Value(), 1);
			
			return lAnswer;
		}
		
		/// <summary>Insert entity.</summary>
		/// <param name="entityName">PartitionKey of the entity</param>
		/// <param name="rowKeyValue">RowKey of the target entity</param>
		/// <returns> int. Code of HTTP</returns>
		public int InsertEntity(string entityName,string rowKeyValue) 
		{
			// Type 0 posts a new entity to the table path, carrying the properties queued since
			// the last selection or query.
			int lAnswer = this.SaveEntity (entityName, rowKeyValue, 0);
			
			return lAnswer;
		}

		/// <summary>Add a property to the entity.</summary>
		/// <param name="name">name of the property</param>
		/// <param name="type">type of the property</param>
		/// <param name="value">value of the property</param>
		/// <returns> int. Code of HTTP</returns>
		public int AddProperty(string name, int type, string value) 
		{
			// The property is only queued in properties; nothing is sent until InsertEntity or
			// UpdateSelectedEntity, which write every queued property.
			UploadPart property = new UploadPart();
			property.SetSource(this);

			property.SetName(name);
			// SetLength stores the type code, 0 to 7 in the order Binary, Boolean, DateTime,
			// Double, Guid, Int32, Int64, String, which SaveEntity reads back with GetLength.
			property.SetLength(type);
			TextBuffer val = new TextBuffer();
			val.Set(value);
			// The value's characters are stored as the property data, with the buffer's length.
			property.AppendData(val.Value(), val.Length());
			properties.Add(property);

			int lAnswer = 0;
			return lAnswer;
		}
		
		/// <summary>Insert or update an entity.</summary>
		/// <param name="entityToBeUpdated">PartitionKey of the entity</param>
		/// <param name="rowKeyToBeUpdated">RowKey of the entity</param>
		/// <param name="type">HTTP method</param>
		/// <returns> int. Code of HTTP</returns>
		private int SaveEntity (string entityToBeUpdated, string rowKeyToBeUpdated, int type) 
		{
			int lAnswer = 0;
			
			ClearHeaders();
			SetRequestMode(4);

			// type selects the operation: 0 inserts with POST and accepts 201, 1 replaces with PUT
			// and 2 merges with MERGE, both accepting 204; any other value sets neither method nor
			// accepted status here.
			if (type == 0)
			{
				ValidErrorCodes.Set("201");
				SetHttpMethod("POST");
			}
			else
			{
				if (type == 1)
				{
					ValidErrorCodes.Set("204");
					SetHttpMethod("PUT");
				}
				else
				{
					if (type == 2)
					{
						ValidErrorCodes.Set("204");
						SetHttpMethod("MERGE");
					}
				}
			}
			
			TextBuffer entityTemp = new TextBuffer();
			TextBuffer rowKeyTemp = new TextBuffer();

			base.ValidateCredentials();
			
			//verify the table name
			VerifyTableName();
			
			entityTemp.Set(entityToBeUpdated);
			rowKeyTemp.Set(rowKeyToBeUpdated);
			// Only both keys being empty is rejected; a single empty key is let through.
			if ((entityTemp.Length() == 0) && (rowKeyTemp.Length() == 0))
			{
				throw new StorageException (601, "The PartitionKey and RowKey you provided are invalid.");
			}

			UnreservedChars.Set("/");
			UnreservedChars.Append(tableName.Value());
			// Insert posts to the table itself, while replace and merge address one entity, for
			// example /Orders(PartitionKey='p1',RowKey='r1').
			if ((type == 1) || (type == 2))
			{
				UnreservedChars.Append("(PartitionKey='");
				UnreservedChars.Append(entityToBeUpdated);
				UnreservedChars.Append("',");
				UnreservedChars.Append("RowKey='");
				UnreservedChars.Append(rowKeyToBeUpdated);
				UnreservedChars.Append("')");
			}
			
			//Assign xml to be sent
			TextBuffer builder = new TextBuffer ();
			builder.Append ("<?xml version=\"1.0\"?>");
			builder.Append ("<entry xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\" xmlns=\"http://www.w3.org/2005/Atom\">");
			builder.Append ("<title />");
			builder.Append ("<updated>");
			TextBuffer nowBuilder = new TextBuffer();
			SetIsoDate(nowBuilder);
			builder.Append (nowBuilder.Value());
			builder.Append ("</updated>");
			builder.Append ("<author><name/></author>");
			
			// New entities get an empty id; for replace and merge the id element holds
			// PendingBody's current value.
			if (type == 0)
			{
				builder.Append ("<id />");
			}
			else
			{
				builder.Append ("<id>");
				builder.Append (PendingBody.Value());
				builder.Append ("</id>");
			}
			
			builder.Append ("<content type=\"application/xml\">");
			builder.Append ("<properties xmlns=\"http://schemas.microsoft.com/ado/2007/08/dataservices/metadata\">");
			// RowKey and PartitionKey are written as body properties as well as appearing in the
			// path.
			builder.Append ("<d:RowKey xmlns:d=\"http://schemas.microsoft.com/ado/2007/08/dataservices\">");
			builder.Append (rowKeyToBeUpdated);
			builder.Append ("</d:RowKey>");
			builder.Append ("<d:PartitionKey xmlns:d=\"http://schemas.microsoft.com/ado/2007/08/dataservices\">");
			builder.Append (entityToBeUpdated);
			builder.Append ("</d:PartitionKey>");			
			
			TextBuffer EDM = new TextBuffer();
			
			// Each queued property becomes a d: element with an m:type attribute; for example name
			// Age, type 5 and value 42 give an Edm.Int32 element whose text is 42.
			for (int counter = 0; counter < properties.Count(); counter++)
			{
                UploadPart currentEntity = (UploadPart)properties.Get (counter);
				builder.Append ("<d:");
				
				if(xmlEscapeProperties)
				{
					builder.AppendEscaped(currentEntity.GetName());
				}
				else
				{
					builder.Append (currentEntity.GetName());
				}

				// The type code set by AddProperty, or by ParseEntries for selected properties,
				// picks the Edm type name.
				switch (currentEntity.GetLength())
				{
					case 0:
							EDM.Set ("Edm.Binary");
						break;
					case 1:
							EDM.Set ("Edm.Boolean");
						break;
					case 2:
							EDM.Set ("Edm.DateTime");
						break;
					case 3:
							EDM.Set ("Edm.Double");
						break;
					case 4:
							EDM.Set ("Edm.Guid");
						break;
					case 5:
							EDM.Set ("Edm.Int32");
						break;
					case 6:
							EDM.Set ("Edm.Int64");
						break;
					case 7:
							EDM.Set ("Edm.String");
						break;
				}
				
				if (EDM.Length() > 0)
				{
					builder.Append (" m:type=\"");
					builder.Append (EDM.Value());
					builder.Append ("\" xmlns:m=\"http://schemas.microsoft.com/ado/2007/08/dataservices/metadata\"");
				}
				
				builder.Append (" xmlns:d=\"http://schemas.microsoft.com/ado/2007/08/dataservices\">");
				
				// Only String values (code 7) have their data escaped; other types are written as
				// raw bytes even when escaping is on.
				if ((currentEntity.GetLength() == 7) && xmlEscapeProperties)
				{
					builder.AppendEscapedBytes(currentEntity.GetData());
				}
				else
				{
					builder.AppendBytes (currentEntity.GetData());
				}
				
				builder.Append ("</d:");
				
				if(xmlEscapeProperties)
				{
					builder.AppendEscaped(currentEntity.GetName());
				}
				else
				{
					builder.Append (currentEntity.GetName());
				}
				
				builder.Append (">");
			}

			builder.Append ("</properties>");
			builder.Append ("</content>");
			builder.Append ("</entry>");
			SetRequestBody(builder.ToArray());
			
			SetDateHeader();
			base.SetVersionHeader();
			SetDataServiceVersionHeaders();
			
			//Assign the Content-Length
			TextBuffer Length = new TextBuffer ();
			Length.AppendInt (builder.Length());
			SetHeader ("Content-Length", Length.Value());
			SetHeader ("Content-Type", "application/atom+xml");
			
			// Insert sends no If-Match; replace and merge send the stored ETag, or "*" when none
			// is set.
			if (type != 0)
			{
				if (etag.Length() > 0)
				{
					SetHeader("If-Match", etag.Value());
				}
				else
				{
					SetHeader("If-Match", "*");
				}
			}
			
			base.ApplyTimeout ();
			
			BuildCanonicalResource (PendingBody);
			
			//Issue request
			try
			{
				this.WriteBlock (PendingBody.Value());
			}
			catch (StorageException atomEx)
			{
				TextBuffer CE = new TextBuffer ();
				ParseErrorResponse (CE);
				
				//If error of ATOM query then rethrow exception
				if (CE.Matches (""))
				{
					throw atomEx;
				}
				else
				{
					throw new StorageException (601, CE.Value());
				}
			}
			
			((StorageRequest)this).ValidateResponse();
			
			return lAnswer;
		}
		
		/// <summary>Fetch properties of the selected entity.</summary>
		/// <returns> ObjectList. properties.</returns>
		public ObjectList GetProperties ()
		{
			// The live list is returned, not a copy, so callers that change it change what
			// SaveEntity will send.
			ObjectList result = properties;
			return result;
		}
		
		/// <summary>Get or set the QueryString and XMLEscapeProperties options.</summary>
		/// <returns> string. value of the option.</returns>
		protected internal override string GetSourceContent(ConfigurationReader np)
		{
			string result;
			// For QueryString, a query returns the pending value; a set stores it for the next
			// table listing or entity query, which appends it and then clears it.
			if (np.IsNamed("QueryString"))
			{
				if (np.IsQuery())
				{
					result = queryString.Value();
				}
				else
				{
					queryString.Set(np.GetString());
					result = "";
				}
			}
            else if (np.IsNamed("XMLEscapeProperties"))
            {
                // A query returns the flag in C#'s bool text form, "True" or "False".
                if (np.IsQuery())
                {
					result = "" + xmlEscapeProperties;
                }
                else
                {
					xmlEscapeProperties = np.GetBool();
                    result = "";
                }
            }
            else
            {
                // Every other option name is left to the base class.
                result = base.GetSourceContent(np);
            }
			return result;
		}		
        
		/// <summary>Fetch the text of an element.</summary>
		/// <param name="result">text of the element</param>
		/// <param name="xtr">XML tree.</param>
		/// <param name="title">element of XML.</param>
		/// <param name="attribute">sub path of the element.</param>
		/// <returns> code of HTTP</returns>
		private int ReadElementText(TextBuffer result, ServiceRequest xtr, String title, String attribute)
		{
			TextBuffer tempURL = new TextBuffer();
			int lAnswer = 0;
			
			//cleanup the result
			result.Clear();
			
			// The path is title followed by attribute, so /feed/entry[2] plus /id gives
			// /feed/entry[2]/id.
			tempURL.Set (title);
			tempURL.Append (attribute);
			try
			{
				// A missing element is not an error: the exception is swallowed and result stays
				// empty.
				xtr.SelectPath(tempURL.Value());
				result.Set (xtr.GetText());
			}
			catch (StorageException)
			{
			}

			return lAnswer;
		}

		/// <summary>Process XML.</summary>
		/// <param name="parsePointer">XML tree.</param>
		/// <param name="singleEntry">Flag for a single entry result</param>
		/// <param name="kind">0 for tables, 1 for entities</param>
		/// <returns> code of HTTP</returns>
		private int ParseEntries(ServiceRequest parsePointer, bool singleEntry, int kind)
		{
			int lAnswer = 0;
			
			bool processed = true;

			TextBuffer loopCounter = new TextBuffer();
			// k is the 1-based XPath position of the entry and advances after each processed
			// entry.
			int k = 1;

			do
			{
				// A feed is walked entry by entry until SelectPath fails on /feed/entry[k]; a
				// single-entry response is read once at /entry.
				if(!singleEntry)
				{
					loopCounter.Set("/feed/entry[");
					loopCounter.AppendInt(k);
					loopCounter.Append("]");
				}
				else
				{
					loopCounter.Set("/entry");
				}
				
				try
				{
					parsePointer.SelectPath(loopCounter.Value());
				}
				catch (StorageException)
				{
					// The first missing position ends the loop; for a feed of three entries that
					// happens at k = 4.
					processed = false;
					lAnswer = 0;
				}
				
				if (processed)
				{
					string storedKeyName = "";
					string storedKeyValue = "";
					TextBuffer keys = new TextBuffer();

					TextBuffer titleOfId = new TextBuffer();
					ReadElementText(titleOfId, parsePointer, loopCounter.Value(), "/id");
					TextBuffer titleOfUpdated = new TextBuffer();
					ReadElementText(titleOfUpdated, parsePointer, loopCounter.Value(), "/updated");
					TextBuffer titleOfETag = new TextBuffer();
					// The etag attribute is read from the entry element itself, hence the empty
					// element name.
					ReadAttribute(titleOfETag, parsePointer, loopCounter.Value(), "", "etag");

					// loopCounter now points at the properties element, e.g.
					// /feed/entry[2]/content/m:properties, and serves as the base path for the
					// attribute lookups below.
					loopCounter.Append("/content/m:properties");
					
					try
					{
						parsePointer.SelectPath(loopCounter.Value());
					}
					catch (StorageException)
					{
						// An entry without content/m:properties stops the whole parse with code
						// 601; entries recorded before it stay in the lists.
						throw new StorageException(601, "Interrupted response xml.");
					}
					
					ItemCollection propertyOfEntity = new ItemCollection();
					TextBuffer titletemp1 = new TextBuffer();
					TextBuffer titleOfEntityType = new TextBuffer();
					int count = parsePointer.GetChildCount();
					string titleOfTable = "";
					
					int counter;
				    for (counter = 0; counter < count; counter++)
					{
                        // Each child is sorted: PartitionKey, RowKey and TableName become fields
                        // of the entry, and every other child becomes a typed property.
                        XmlNode struct1 = (XmlNode) parsePointer.GetChildren().Get(counter);

						if (struct1.GetName().Equals("d:PartitionKey"))
						{
							storedKeyName = struct1.GetValue();
						}
						else
						{
							if (struct1.GetName().Equals("d:RowKey"))
							{
								storedKeyValue = struct1.GetValue();
							}
							else
							{
								if (struct1.GetName().Equals("d:TableName"))
								{
									titleOfTable = struct1.GetValue();
								}
								else
								{
									UploadPart storedEntity = new UploadPart ();
									storedEntity.SetSource(this);
									
									titletemp1.Set (struct1.GetName()); 
									titletemp1.Slice(2);
									storedEntity.SetName(titletemp1.Value());
									// ReadAttribute ends by reselecting loopCounter, which keeps
									// the selection on the properties element for the next
									// GetChildren call.
									ReadAttribute(titleOfEntityType, parsePointer, loopCounter.Value(), struct1.GetName(), "type");
									TextBuffer tempVar = new TextBuffer();
									tempVar.Set (titleOfEntityType.Value());
									if (tempVar.Matches("Edm.Binary"))
									{
										storedEntity.SetLength(0);
									}
									else
									{
										if (tempVar.Matches("Edm.Boolean"))
										{
											storedEntity.SetLength(1);
										}
										else
										{
											if (tempVar.Matches("Edm.DateTime"))
											{
												storedEntity.SetLength(2);
											}
											else
											{
												if (tempVar.Matches("Edm.Double"))
												{
													storedEntity.SetLength(3);
												}
												else
												{
													if (tempVar.Matches("Edm.Guid"))
													{
														storedEntity.SetLength(4);
													}
													else
													{
														if (tempVar.Matches("Edm.Int32"))
														{
															storedEntity.SetLength(5);
														}
														else
														{
															if (tempVar.Matches("Edm.Int64"))
															{
																storedEntity.SetLength(6);
															}
															else
															{
																// A missing or unrecognised type falls back to code
																// 7, String.
																storedEntity.SetLength(7);
															}
														}
													}
												}
											}
										}
									}
									
									tempVar.Set (struct1.GetValue());
									// The text value is turned into bytes with the client's code
									// page, the form SaveEntity later writes back.
									storedEntity.SetData (ValueConverter.ToBytes (tempVar.Value (), ((ClientBase)this).GetCodePage()));

									propertyOfEntity.GetItems().Add(storedEntity);
								}
							}
						}
					}

					// For tables a Credentials object serves as the record: account name holds the
					// table name, account key the entry id, and endpoint the text SignRequest
					// writes into lastmod from the updated value.
					if (kind == 0) 
					{
						Credentials formTableEntity = new Credentials ();
						TextBuffer lastmod = new TextBuffer();

						formTableEntity.SetAccountName (titleOfTable);
						formTableEntity.SetAccountKey (titleOfId.Value());
						SignRequest (lastmod, titleOfUpdated.Value(), false);
						formTableEntity.SetEndpoint (lastmod.Value());

						tables.Add (formTableEntity);
						
						NotifyTable (formTableEntity.GetAccountName(), formTableEntity.GetAccountKey(), formTableEntity.GetEndpoint());
					}
					else
					{
                        // For entities the record and its property set are added together, which
                        // keeps propertySets index-aligned with entities; the set's label is
                        // PartitionKey_RowKey.
                        if (kind == 1) {
                            RequestDetails tempEntity = new RequestDetails();
                            TextBuffer lastmod = new TextBuffer();

                            tempEntity.SetValue(titleOfId.Value());
                            SignRequest(lastmod, titleOfUpdated.Value(), false);
                            tempEntity.SetName(lastmod.Value());
                            tempEntity.SetDescription(titleOfETag.Value());
                            tempEntity.SetType(storedKeyName);
                            tempEntity.SetKey(storedKeyValue);

                            entities.Add(tempEntity);

                            NotifyEntity(tempEntity.GetType(), tempEntity.GetKey(), tempEntity.GetValue(), tempEntity.GetName());
                            keys.Set(storedKeyName);
                            keys.Append("_");
                            keys.Append(storedKeyValue);
                            propertyOfEntity.SetLabel(keys.Value());
                            propertySets.Add(propertyOfEntity);
                        }
                    }

					k++;
				}
			}
			while (processed && !singleEntry);
			
			return lAnswer;
		}

		/// <summary>Lookup the value of an attribute.</summary>
		/// <param name="result">Output of value.</param>
		/// <param name="xtr">XML tree.</param>
		/// <param name="title">Tag</param>
		/// <param name="element">Child element</param>
		/// <param name="attribute">Attribute</param>
		/// <returns> code of HTTP</returns>
		private int ReadAttribute(TextBuffer result, ServiceRequest xtr, String title, String element, String attribute)
		{
			//cleanup the result
			result.Clear ();
			
			int lAnswer = 0;
			
			TextBuffer tempURL = new TextBuffer();
			tempURL.Set (element);
			// With an element name the path is title/element, e.g. .../m:properties/d:Age; with
			// none it is title itself.
			if (tempURL.Length() > 0)
			{
				tempURL.Set (title);
				tempURL.Append ("/");
				tempURL.Append (element);
			}
			else
			{
				tempURL.Set (title);
			}
			
			try
			{
				xtr.SelectPath(tempURL.Value());
			}
			catch (StorageException)
			{
				// When the element is missing, 601 is returned with result empty, and the final
				// reselect of title is skipped.
				return 601;
			}

			int pointer;
			// The first attribute whose name matches exactly wins; no match leaves result empty.
			for (pointer = 0; pointer < xtr.Attributes.Count(); pointer++)
			{
				if (xtr.GetAttributeName(pointer).Equals(attribute))
				{
					result.Set (xtr.GetAttributeValue(pointer));
					break;
				}
			}
			// Reselecting title returns the caller's position in the tree to where it was before.
			xtr.SelectPath(title);
			
			return lAnswer;
		}

		/// <summary>Verify the table name.</summary>
		private void VerifyTableName()
		{
			// Checks run in order: set, 3 to 63 characters, no leading digit, ASCII letters and
			// digits only; "ab" fails on length, "1abc" on the digit and "my_tbl" on the
			// underscore, while "Orders1" passes; every failure uses code 604.
			if (tableName.Length() == 0)
			{
				throw new StorageException(604, "Table name is not set.");
			}

			if (tableName.Length() < 3 || tableName.Length() > 63)
			{
				throw new StorageException(604, "Table names must be from 3 through 63 characters long.");
			}

			if (tableName.CharAt(0) >= '0' && tableName.CharAt(0) <= '9')
			{
				throw new StorageException(604, "A table name may not begin with a numeric character.");
			}

			for (int i = 0; i < tableName.Length(); i++)
			{
				if (!IsAlphanumeric(tableName.CharAt(i)))
				{
					throw new StorageException(604, "Table names may contain only alphanumeric characters.");
				}
			}
		}

		private bool IsAlphanumeric(char c)
		{
			// ASCII ranges only, so accented and other non-ASCII letters are rejected.
			return (c >= 'A' && c <= 'Z') || (c >= 'a' && c <= 'z') || (c >= '0' && c <= '9');
		}

		/// <summary>Read the continuation values from the response headers.</summary>
		private void ReadContinuationHeaders()
		{
			LineReader lines = new LineReader();
			// The raw response headers are split on CRLF, and each line is cut at its first colon
			// into a name and a trimmed value.
			lines.Load(GetResponseHeaders(), "\r\n");
			TextBuffer headerValue = new TextBuffer();
			TextBuffer headerName = new TextBuffer();
			int separator = -1;

			while (lines.HasLines())
			{
				headerValue.Set(lines.ReadLine());
				headerName.Set(headerValue.Value());
				headerName.TrimLeft();
				separator = headerName.IndexOf(':');
				headerName.Slice(0, separator);
				headerValue.DropFirst(separator + 1);
				headerValue.Trim();

				// Names are compared without regard to case; a header absent from the response
				// leaves its field unchanged, which is why callers clear the fields before
				// reading.
				if (headerName.EqualsIgnoreCase("x-ms-continuation-NextTableName"))
				{
					nextTableName.Set(headerValue.Value());
				}
				else if (headerName.EqualsIgnoreCase("x-ms-continuation-NextPartitionKey"))
				{
					nextPartitionKey.Set(headerValue.Value());
				}
				else if (headerName.EqualsIgnoreCase("x-ms-continuation-NextRowKey"))
				{
					nextRowKey.Set(headerValue.Value());
				}
			}
		}

		/// <summary>Find the property set of an entity.</summary>
		/// <param name="key">PartitionKey and RowKey joined by "_"</param>
		/// <returns> int. Index of the set or -1</returns>
		private int FindPropertySet(string key)
		{
			// Returns the index of the first set whose label CompareText reports equal to key, or
			// -1 when none matches.
			int index = -1;

			for (int i = 0; i < propertySets.Count(); i++)
			{
				ItemCollection set = (ItemCollection)propertySets.Get(i);
				if (this.CompareText(key, set.GetLabel()) == 0)
				{
					index = i;
					break;
				}
			}

			return index;
		}

		private void NotifyTable(string name, string url, string lastModified)
		{
			// Table and entity notifications are dropped when no Listener is attached.
			if (Listener != null)
			{
				Listener.FireTable(name, url, lastModified);
			}
		}

		private void NotifyEntity(string partitionKeyValue, string rowKeyValue, string url, string lastModified)
		{
			if (Listener != null)
			{
				Listener.FireEntity(partitionKeyValue, rowKeyValue, url, lastModified);
			}
		}

		/// <summary>
		/// This and the overrides up to NotifyPair only forward to the listener; unlike the ones
		/// after them, they do not call the base method.
		/// </summary>
		public override void NotifyCode(int code, string text)
		{
			if (Listener != null)
			{
				Listener.FireCode(code, text);
			}
		}

		public override void NotifyIndexed(int index, string text)
		{
			if (Listener != null)
			{
				Listener.FireIndexed(index, text);
			}
		}

		public override void OnStatusReceived(int status)
		{
			if (Listener != null)
			{
				Listener.FireStatus(status);
			}
		}

		public override void NotifyNumber(int number, string text)
		{
			if (Listener != null)
			{
				Listener.FireNumber(number, text);
			}
		}

		public override void NotifyPair(string name, string value)
		{
			if (Listener != null)
			{
				Listener.FirePair(name, value);
			}
		}

		public override void OnCodeReceived(int code)
		{
			// The base handler runs first, and only then is the listener told.
			base.OnCodeReceived(code);
			if (Listener != null)
			{
				Listener.FireCodeReceived(code);
			}
		}

		public override void OnBinaryValueReceived(int index, long offset, int length, byte[] data)
		{
			base.OnBinaryValueReceived(index, offset, length, data);
			if (Listener != null)
			{
				Listener.FireBinaryValue(index, offset, length, data);
			}
		}

		public override void NotifyTriple(string first, int number, string second)
		{
			base.NotifyTriple(first, number, second);
			if (Listener != null)
			{
				Listener.FireTriple(first, number, second);
			}
		}

		public override void OnStringReceived(string text)
		{
			base.OnStringReceived(text);
			if (Listener != null)
			{
				Listener.FireString(text);
			}
		}

		public override void OnBufferReceived(byte[] data, string first, string second, string third, bool[] flags)
		{
			base.OnBufferReceived(data, first, second, third, flags);
			if (Listener != null)
			{
				Listener.FireBuffer(data, first, second, third, flags);
			}
		}
	}
}
