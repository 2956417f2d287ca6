/*
 * Builds and issues requests against a table storage service (table.core.windows.net) to create,
 * list and delete tables and to query, insert, update and delete entities. Each entity and table
 * operation runs ValidateTableName, sets the path and, for writes, an Atom XML entry body, then
 * prepares and issues the request. Query responses go through ParseFeed, which fills the table or
 * entity lists and, for entities, one property set per entity keyed by "partitionKey_rowKey".
 * SelectEntity then loads one entity's keys and properties into the current fields that
 * UpdateEntity and AddProperty work on. Continuation values read from response headers are sent
 * back on the next list call for paging, and parse results and base-class events are forwarded to
 * a TableEventListener owner.
 */
using Caching;

using System;
using System.Web;
using System.Windows.Forms;

namespace Caching
{
	internal sealed class TableStorageContext : TableServiceBase
	{
		// property types of an entity property
		private const int PropertyTypeBinary = 0;
		/// <summary>
		/// These codes are shared by SendEntity, which turns a code into an Edm type name, and
		/// ParseFeed, which turns a type name back into a code; any name ParseFeed doesn't
		/// recognise becomes PropertyTypeString.
		/// </summary>
		private const int PropertyTypeBoolean = 1;
		private const int PropertyTypeDateTime = 2;
		private const int PropertyTypeDouble = 3;
		private const int PropertyTypeGuid = 4;
		private const int PropertyTypeInt32 = 5;
		private const int PropertyTypeInt64 = 6;
		private const int PropertyTypeString = 7;

		// points to the index of the current entity in the entity list
		private int currentIndex;
		/// <summary>
		/// Set through the XMLEscapeProperties option in ResolveOption and cleared by ResetState;
		/// when true, SendEntity writes property names, and the values of String properties,
		/// through a different body call than when false.
		/// </summary>
		private bool escapeProperties;

		// current name of table
		private TextBuilder tableName = new TextBuilder();
		/// <summary>
		/// Continuation values: ParseContinuationHeaders fills them from response headers, and
		/// QueryEntities and ListTables send back the non-empty ones as NextPartitionKey,
		/// NextRowKey and NextTableName; callers may also set the key pair directly.
		/// </summary>
		private TextBuilder nextPartitionKey = new TextBuilder();
		private TextBuilder nextRowKey = new TextBuilder();
		private TextBuilder nextTableName = new TextBuilder();

		// eTag (used by Entities)
		private TextBuilder etag = new TextBuilder();

		// Attributes of current entity
		private TextBuilder currentEntityId = new TextBuilder();
		/// <summary>
		/// Filled by SelectEntity from the selected TableEntity; UpdateEntity uses the current keys
		/// as the target of its PUT.
		/// </summary>
		private TextBuilder currentEntityTimestamp = new TextBuilder();
		private TextBuilder currentPartitionKey = new TextBuilder();
		private TextBuilder currentRowKey = new TextBuilder();
		private TextBuilder currentEntityEtag = new TextBuilder();

		// url params
		private TextBuilder queryString = new TextBuilder();

		// vectors for interpreting feed xml
		private EntityList tables = new EntityList();
		/// <summary>
		/// ParseFeed fills entities for entity queries (kind 1) and tables for table listings (kind
		/// 0); QueryEntities clears entities and ListTables clears tables before each new request.
		/// </summary>
		private EntityList entities = new EntityList();

		// properties of the current entity
		private EntityList properties = new EntityList();

		/// <summary>
		/// One PropertySet per parsed entity, keyed by "partitionKey_rowKey"; SelectEntity builds
		/// new EntityProperty objects from a set into properties, and AddProperty adds only to
		/// properties, never to a set.
		/// </summary>
		private EntityList propertySets = new EntityList();

		/// <summary>
		/// Stays null unless the owner passed to the constructor is a TableEventListener; every
		/// Fire and On method checks it before forwarding.
		/// </summary>
		internal TableEventListener listener = null;

		/// <summary>
		/// A StorageException thrown by ResetState here is swallowed, so that failure never stops
		/// construction.
		/// </summary>
		public TableStorageContext(object owner, object context) : base(owner, context)
		{
			bool notListener = !(owner is TableEventListener);
			if (!notListener)
			{
				listener = (TableEventListener)owner;
			}
			this.aci = true;

			// set the endpoint
			base.H.V("table.core.windows.net");

			this.a(1);

			// initialize the parameters
			try
			{
				this.ResetState();
			}
			catch(StorageException)
			{
			}
		}

		// Gets the next Partition key for continuing a query.
		public String GetNextPartitionKey()
		{
			// Each key getter returns a string built through a fresh TextBuilder, so callers never
			// receive the field object itself.
			TextBuilder result = new TextBuilder();
			result.V(this.nextPartitionKey.F());
			return result.F();
		}

		// Gets the next Row key for continuing a query.
		public String GetNextRowKey()
		{
			TextBuilder result = new TextBuilder();
			result.V(this.nextRowKey.F());
			return result.F();
		}
  
		// Gets the number of entities that returned as a query result.
		public int GetEntityCount()
		{
			// Counts the entities from the last QueryEntities; ListTables doesn't change it.
			return this.entities.J();
		}
  
		// Gets the Partition key of the current entity.
		public String GetCurrentPartitionKey()
		{
			TextBuilder result = new TextBuilder();
			result.V(this.currentPartitionKey.F());
			return result.F();
		}
  
		// Gets the Row key of the current entity.
		public String GetCurrentRowKey()
		{
			TextBuilder result = new TextBuilder();
			result.V(this.currentRowKey.F());
			return result.F();
		}

		/// <summary>
		/// Lets a caller resume a paged ListEntities: once both keys are set, QueryEntities sends
		/// them as NextPartitionKey and NextRowKey.
		/// </summary>
		public void SetNextPartitionKey(String value)
		{
			this.nextPartitionKey.V(value);
		}

		public void SetNextRowKey(String value)
		{
			this.nextRowKey.V(value);
		}

		/// <summary>
		/// The value isn't checked here; ValidateTableName checks it when a table or entity
		/// operation runs.
		/// </summary>
		public void SetTableName(String value)
		{
			this.tableName.V(value);
		}

		/// <summary>
		/// When non-empty, DeleteEntity and UpdateEntity send it as If-Match; otherwise they send
		/// "*". ResetState doesn't clear it.
		/// </summary>
		public void SetEtag(String value)
		{
			this.etag.V(value);
		}

		/// <summary>
		/// Clears properties first, so an empty or failed selection leaves none behind. Index 0 on
		/// an empty list returns quietly, which QueryEntities depends on when a query returns
		/// nothing; the current key fields then keep their earlier values. Any other out-of-range
		/// index throws 601.
		/// </summary>
		public void SelectEntity(int index)
		{
			this.properties.Clear();

			if (this.entities.J() == 0 && index == 0)
			{
				return;
			}

			if (index < 0 || index >= this.entities.J())
			{
				throw new StorageException(601, "The index is out of range.");
			}

			this.currentIndex = index;
			TableEntity entity = (TableEntity)this.entities.h(index);

			this.currentEntityId.V(entity.p());
			this.currentEntityTimestamp.V(entity.l());
			this.currentEntityEtag.V(entity.a());
			this.currentPartitionKey.V(entity.M());
			this.currentRowKey.V(entity.G());

			// Rebuilds the key that ParseFeed stored on the entity's PropertySet; for example,
			// keys "p1" and "r1" give "p1_r1".
			TextBuilder key = new TextBuilder();
			
			key.V(this.currentPartitionKey.F());
			key.J("_");
			key.J(this.currentRowKey.F());
			
			int setIndex = this.FindPropertySet(key.F());

			// If no set matches, properties stays empty.
			if (setIndex >= 0)
			{
				PropertySet propertySet = (PropertySet)this.propertySets.h(setIndex);
					
				for (int i = 0; i < propertySet.a().J(); ++i)
				{
					EntityProperty source = (EntityProperty)propertySet.a().h(i);
					EntityProperty copy = new EntityProperty(source);
					this.properties.Add(copy);
				}
			}
		}

		/// <summary>
		/// Clears the table name, continuation values, query string, every parsed list and the
		/// escape flag, then runs the base reset. The etag, currentIndex and current entity fields
		/// are left unchanged.
		/// </summary>
		public override void ResetState()
		{
			this.tableName.V("");
			this.nextPartitionKey.V("");
			this.nextRowKey.V("");
			this.nextTableName.V("");
			this.queryString.V("");
			this.tables.Clear();
			this.entities.Clear();
			this.properties.Clear();
			this.propertySets.Clear();
			this.escapeProperties = false;

			base.ResetState();
		}

		/// <summary>
		/// POSTs an Atom entry to /Tables whose only property is TableName. The response is loaded
		/// into an XmlResponseDocument but never parsed into tables, and the method always returns
		/// 0.
		/// </summary>
		public int CreateTable()
		{
			int result = 0;
			this.I.V("201");
			this.D();
			this.lc(4);
			this.QU("POST");
			this.WW();

			this.ValidateTableName();
			this.r.V("/");
			this.r.J("Tables");
			
			base.V();
			this.T();
			this.z();

			// The table name goes into the body as is; ValidateTableName has already limited it to
			// letters and digits, so it can't break the XML.
			TextBuilder body = new TextBuilder();

			body.J("<?xml version=\"1.0\"?>");
			body.J("<entry xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\" xmlns=\"http://www.w3.org/2005/Atom\">");
			body.J("<title /> ");
			body.J("<updated>");
			
			TextBuilder updated = new TextBuilder();
			this.p(updated);
			body.J(updated.F());
			body.J("</updated>");
			
			body.J("<author><name /></author>");
			body.J("<id/>");
			body.J("<content type=\"application/xml\">");
			body.J("<properties xmlns=\"http://schemas.microsoft.com/ado/2007/08/dataservices/metadata\">");
			body.J("<d:TableName xmlns:d=\"http://schemas.microsoft.com/ado/2007/08/dataservices\">");
			body.J(this.tableName.F());
			body.J("</d:TableName>");
			body.J("</properties>");
			body.J("</content>");
			body.J("</entry>");
			
			this.lw(body.J());
			
			TextBuilder length = new TextBuilder();
			length.G(body.l());
			t("Content-Length", length.F());
			t("Content-Type", "application/atom+xml");
			WL();
			this.w(this.agc);

			// This pattern recurs in every operation: a StorageException from the call is rethrown
			// unchanged when the error text read afterwards is empty, and otherwise replaced by a
			// 601 exception carrying that text.
			try
			{
				this.xI(this.agc.F());
			}
			catch(StorageException ex)
			{
				TextBuilder error = new TextBuilder();
				this.tH(error);
				if (error.c(""))
				{
					throw ex;
				}
				else
				{
					throw new StorageException(601, error.F());
				}
			}
			this.WQ();
				
			XmlResponseDocument document = new XmlResponseDocument(null, this);
			document.ee(true);

			TextBuilder response = new TextBuilder();
			response.D(this.uy());
			document.eU(response.F());
			int ret = result;
			return ret;
		}

		/// <summary>
		/// Targets one entity as /table(PartitionKey='pk',RowKey='rk'); for example, table Orders
		/// with keys "a" and "1" gives /Orders(PartitionKey='a',RowKey='1'). The keys go into the
		/// path exactly as given.
		/// </summary>
		public int DeleteEntity(String partitionKey, String rowKey)
		{
			int result = 0;

			this.I.V("204");
			this.D();
			this.lc(4);
			this.QU("DELETE");
			this.WW();

			this.ValidateTableName();
			this.r.V("/");
			this.r.J(this.tableName.F());
			this.r.J("(PartitionKey='");
			this.r.J(partitionKey);
			this.r.J("',");
			this.r.J("RowKey='");
			this.r.J(rowKey);
			this.r.J("')");

			base.V();
			this.T();
			this.z();

			this.t("Content-Type", "application/atom+xml");
			// A stored etag makes the delete conditional on that version; "*" matches any version.
			if (this.etag.l() > 0)
			{
				this.t("If-Match", this.etag.F());
			}
			else
			{
				this.t("If-Match", "*");
			}

			this.WL();
			this.w(this.agc);

			try
			{
				this.E(this.agc.F());
			}
			catch(StorageException ex)
			{
				TextBuilder error = new TextBuilder();
				this.tH(error);
				if (error.c(""))
				{
					throw ex;
				}
				else
				{
					throw new StorageException(601, error.F());
				}
			}

			this.WQ();
			int ret = result;
			return ret;
		}

		/// <summary>
		/// Targets the table as /Tables('name'). The error handling is the same as in the other
		/// operations, except that it tests the length of the error text.
		/// </summary>
		public int DeleteTable()
		{
			int result = 0;

			this.I.V("204");
			this.D();
			this.lc(4);
			this.QU("DELETE");
			this.WW();

			this.ValidateTableName();
			this.r.V("/Tables('");
			this.r.J(this.tableName.F());
			this.r.J("')");

			base.V();
			this.T();
			this.z();
				
			this.t("Content-Type", "application/atom+xml");
			this.WL();
			this.w(this.agc);

			try
			{
				this.E(this.agc.F());
			}
			catch(StorageException ex)
			{
				TextBuilder error = new TextBuilder();
				this.tH(error);
				if (error.l() == 0)
				{
					throw ex;
				}
				else
				{
					throw new StorageException(601, error.F());
				}
			}

			this.WQ();
			int ret = result;
			return ret;
		}

		/// <summary>
		/// Unlike ListEntities, this doesn't clear the continuation keys first, so any keys still
		/// set are sent with the single-entity request. It always returns 0.
		/// </summary>
		public int GetEntity(String partitionKey, String rowKey)
		{
			int result = 0;
			this.QueryEntities(partitionKey, rowKey);
			int ret = result;
			return ret;
		}
		
		/// <summary>
		/// Empty keys make QueryEntities request the whole table. The continuation keys are cleared
		/// after the query and refilled from the response headers, so they are left empty when the
		/// response carries no continuation headers.
		/// </summary>
		public int ListEntities()
		{
			int result = 0;
			this.QueryEntities("", "");	
			this.nextPartitionKey.V();
			this.nextRowKey.V();
			this.ParseContinuationHeaders();
			int ret = result;
			return ret;
		}

		// this method can be only called from GetEntity and ListEntities
		private int QueryEntities(String partitionKey, String rowKey)
		{
			// Called only by GetEntity and ListEntities. It clears entities, property sets and
			// properties before sending, so a failed query leaves no results from an earlier one.
			int result = 0;

			TextBuilder partitionKeyText = new TextBuilder();
				
			this.I.V("200");
			partitionKeyText.V(partitionKey);
			TextBuilder rowKeyText = new TextBuilder();
			rowKeyText.V(rowKey);
				
			this.entities.Clear();
			this.propertySets.Clear();
			this.properties.Clear();				

			this.D();
			this.lc(4);
			this.QU("GET");
			this.WW();

			this.ValidateTableName();
			this.r.V("/");
			this.r.J(this.tableName.F());

			partitionKeyText.V(partitionKey);
			rowKeyText.V(rowKey);
			// If either key is non-empty, the path addresses a single entity, and ParseFeed is
			// told to read a lone /entry instead of a /feed.
			if (partitionKeyText.l() > 0 || rowKeyText.l() > 0)
			{
				this.r.J("(PartitionKey='");
				this.r.J(partitionKey);
				this.r.J("',");
				this.r.J("RowKey='");
				this.r.J(rowKey);
				this.r.J("')");
			}

			// Continuation keys are added as request parameters only when set, so the first page
			// is requested without them.
			if (this.nextPartitionKey.l() > 0)
			{
				this.V("NextPartitionKey", this.nextPartitionKey.F());
			}
			if (this.nextRowKey.l() > 0)
			{
				this.V("NextRowKey", this.nextRowKey.F());
			}

			base.V();
			this.T();
			this.z();
			this.WL();
			
			this.w(agc);
			
			// A query string set through the QueryString option is added to the prepared URL,
			// joined with '&' or '?' depending on the check for '?'. For example, "$filter=x" on a
			// URL without '?' gives "...?$filter=x".
			if (this.queryString.l() > 0)
			{

				if (this.agc.B("?"))
				{
					this.agc.R('&');
				}
				else
				{
					this.agc.R('?');
				}

				this.agc.J(this.queryString.F());
			}

			try
			{
				this.xA(this.agc.F());
				// The query string is cleared only after a successful call, so it applies to one
				// request; after a failure it stays set for the next one.
				if (this.queryString.l() > 0)
				{
					this.queryString.V("");
				}
			}
			catch(StorageException ex)
			{
				TextBuilder error = new TextBuilder();
				
				this.tH(error);

				if (error.c(""))
				{
					throw ex;
				}
				else
				{
					throw new StorageException(601, error.F());
				}
			}

			this.WQ();
			
			XmlResponseDocument document = new XmlResponseDocument(null, this);
			document.ee(true);

			TextBuilder response = new TextBuilder();
			response.D(this.uy());
			document.eU(response.F());

			// Kind 1 stores entities and property sets. Selecting index 0 afterwards makes the
			// current fields and properties match the first result, or clears properties when
			// there is no result.
			this.ParseFeed(document, partitionKeyText.l() > 0 || rowKeyText.l() > 0, 1);

			this.SelectEntity(0);

			int ret = result;
			return ret;
		}

		/// <summary>
		/// No table name is validated here. NextTableName is sent when set, ParseFeed with kind 0
		/// fills tables, and the continuation name is cleared and then refilled from the response
		/// headers.
		/// </summary>
		public int ListTables()
		{
			int result = 0;

			this.I.V("200");
			this.tables.Clear();
			this.D();
			this.lc(4);
			this.QU("GET");
			this.WW();

			this.r.V("/");
			this.r.J("Tables");

			if (this.nextTableName.l() > 0)
			{
				this.V("NextTableName", this.nextTableName.F());
			}

			base.V();
			this.T();
			this.z();
			this.WL();

			this.w(this.agc);

			if (this.queryString.l() > 0)
			{
				if (this.agc.B("?"))
				{
					this.agc.R('&');
				}
				else
				{
					this.agc.R('?');
				}

				this.agc.J(this.queryString.F());
			}

			try
			{
				this.xA(this.agc.F());
				if (queryString.l() > 0)
				{
					queryString.V("");
				}
			}
			catch(StorageException ex)
			{
				TextBuilder error = new TextBuilder();
				this.tH(error);
				if (error.c(""))
				{
					throw ex;
				}
				else
				{
					throw new StorageException(601, error.F());
				}
			}

			this.WQ();
			
			XmlResponseDocument document = new XmlResponseDocument(null, this);
			document.ee(true);

			TextBuilder response = new TextBuilder();
			response.D(this.uy());
			document.eU(response.F());

			this.ParseFeed(document, false, 0);
			this.nextTableName.V();
			this.ParseContinuationHeaders();

			int ret = result;
			return ret;
		}

		/// <summary>
		/// PUTs the current properties to the key path of the selected entity, so it needs an
		/// earlier GetEntity or ListEntities that returned at least one entity.
		/// </summary>
		public int UpdateEntity()
		{
			if (this.entities.J() == 0)
			{
				throw new StorageException(601, "There is no entity to operate. Please call GetEntity or ListEntities firstly.");
			}
			int result = this.SendEntity(this.currentPartitionKey.F(), this.currentRowKey.F(), 1);
			return result;
		}

		/// <summary>
		/// POSTs a new entity with the given keys and whatever is in properties, which may still
		/// hold properties loaded by SelectEntity.
		/// </summary>
		public int InsertEntity(String partitionKey, String rowKey)
		{
			int result = this.SendEntity(partitionKey, rowKey, 0);
			return result;
		}

		/// <summary>
		/// Adds to the list that the next InsertEntity or UpdateEntity sends. The type code is
		/// stored as given, names aren't checked for duplicates, and the method always returns 0.
		/// </summary>
		public int AddProperty(String name, int type, String value)
		{
			EntityProperty property = new EntityProperty();
			property.l(this);
			property.w(name);
			property.c(type);

			TextBuilder valueText = new TextBuilder();
			valueText.V(value);
			property.D(valueText.F(), valueText.l());

			this.properties.Add(property);
			int result = 0;
			return result;
		}

		/// <summary>
		/// Mode 0 inserts with POST to /table and mode 1 sends a PUT to the keyed path. The method
		/// throws 601 only when both keys are empty, so a single empty key is accepted.
		/// </summary>
		private int SendEntity(String partitionKey, String rowKey, int mode)
		{
			int result = 0;

			this.D();
			this.lc(4);

			if (mode == 0)
			{
				this.I.V("201");
				this.QU("POST");
			}
			else if (mode == 1)
			{
				this.I.V("204");
				this.QU("PUT");
			}
			else if (mode == 2)
			{
				this.I.V("204");
				this.QU("MERGE");
			}
			
			TextBuilder partitionKeyText = new TextBuilder();
			TextBuilder rowKeyText = new TextBuilder();

			this.WW();
			this.ValidateTableName();

			partitionKeyText.V(partitionKey);
			rowKeyText.V(rowKey);

			if (partitionKeyText.l() == 0 && rowKeyText.l() == 0)
			{
				throw new StorageException(601, "The PartitionKey and RowKey you provided are invalid.");
			}

			this.r.V("/");
			this.r.J(this.tableName.F());
			if (mode == 1 || mode == 2)
			{
				this.r.J("(PartitionKey='");
				this.r.J(partitionKey);
				this.r.J("',");
				this.r.J("RowKey='");
				this.r.J(rowKey);
				this.r.J("')");
			}

			TextBuilder body = new TextBuilder();
			body.J("<?xml version=\"1.0\"?>");
			body.J("<entry xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\" xmlns=\"http://www.w3.org/2005/Atom\">");
			body.J("<title />");
			body.J("<updated>");

			TextBuilder updated = new TextBuilder();
			this.p(updated);
			body.J(updated.F());
			body.J("</updated>");

			body.J("<author><name/></author>");
			// Inserts send an empty id element; other modes put the value held in agc at this
			// point into id.
			if (mode == 0)
			{
				body.J("<id />");
			}
			else
			{
				body.J("<id>");
				body.J(this.agc.F());
				body.J("</id>");
			}

			body.J("<content type=\"application/xml\">");
			body.J("<properties xmlns=\"http://schemas.microsoft.com/ado/2007/08/dataservices/metadata\">");

			body.J("<d:RowKey xmlns:d=\"http://schemas.microsoft.com/ado/2007/08/dataservices\">");
			body.J(rowKey);
			body.J("</d:RowKey>");

			body.J("<d:PartitionKey xmlns:d=\"http://schemas.microsoft.com/ado/2007/08/dataservices\">");
			body.J(partitionKey);
			body.J("</d:PartitionKey>");
			
			TextBuilder typeName = new TextBuilder();

			// Each property is written as <d:Name m:type="Edm.X" ...>value</d:Name>; for example,
			// name Age with code 5 gives an element typed Edm.Int32.
			for (int i = 0; i < this.properties.J(); ++i)
			{
				EntityProperty property = (EntityProperty)this.properties.h(i);
					
				body.J("<d:");
				if (this.escapeProperties)
				{
					body.JG(property.k());
				}
				else
				{
					body.J(property.k());
				}

				switch(property.q())
				{
					case PropertyTypeBinary:
						typeName.V("Edm.Binary");
						break;
					case PropertyTypeBoolean:
						typeName.V("Edm.Boolean");
						break;
					case PropertyTypeDateTime:
						typeName.V("Edm.DateTime");
						break;
					case PropertyTypeDouble:
						typeName.V("Edm.Double");
						break;
					case PropertyTypeGuid:
						typeName.V("Edm.Guid");
						break;
					case PropertyTypeInt32:
						typeName.V("Edm.Int32");
						break;
					case PropertyTypeInt64:
						typeName.V("Edm.Int64");
						break;
					case PropertyTypeString:
						typeName.V("Edm.String");
						break;
				}

				if (typeName.l() > 0)
				{
					body.J(" m:type=\"");
					body.J(typeName.F());
					body.J("\" xmlns:m=\"http://schemas.microsoft.com/ado/2007/08/dataservices/metadata\"");
				}
				body.J(" xmlns:d=\"http://schemas.microsoft.com/ado/2007/08/dataservices\">");
				// With the escape flag on, only String values take the alternate write call;
				// values of every other type use the same call either way.
				if (property.q() == PropertyTypeString && this.escapeProperties)
				{
					body.JV(property.l());
				}
				else
				{
					body.E(property.l());
				}
				body.J("</d:");

				if (this.escapeProperties)
				{
					body.JG(property.k());
				}
				else
				{
					body.J(property.k());
				}

				body.J(">");
			}

			body.J("</properties>");
			body.J("</content>");
			body.J("</entry>");

			this.lw(body.J());
			
			base.V();
			this.T();
			this.z();

			TextBuilder length = new TextBuilder();
			length.G(body.l());
			this.t("Content-Length", length.F());
			this.t("Content-Type", "application/atom+xml");

			// Inserts send no If-Match. Other modes send the stored etag, or "*" when none is set.
			if (mode != 0)
			{
				if (this.etag.l() > 0)
				{
					this.t("If-Match", this.etag.F());
				}
				else
				{
					this.t("If-Match", "*");
				}
			}

			this.WL();
			this.w(this.agc);

			try
			{
				this.xI(this.agc.F());
			}
			catch(StorageException ex)
			{
				TextBuilder error = new TextBuilder();
				this.tH(error);
				if (error.c(""))
				{
					throw ex;
				}
				else
				{
					throw new StorageException(601, error.F());
				}
			}

			this.WQ();
			int ret = result;
			return ret;
		}

		/// <summary>
		/// Returns the field itself, so a caller's changes affect the next send and are discarded
		/// by the next SelectEntity or query.
		/// </summary>
		public EntityList GetProperties()
		{
			EntityList result = this.properties;
			return result;
		}

		/// <summary>
		/// Handles QueryString and XMLEscapeProperties here and passes every other option to the
		/// base class. When option.E() is true the current value is returned (the flag as "True" or
		/// "False"); otherwise the option's value is stored and "" is returned.
		/// </summary>
		protected internal override string ResolveOption(RequestOption option)
		{
			String value = "";
			if (option.J("QueryString"))
			{
				if (option.E())
				{
					value = this.queryString.F();
				}
				else
				{
					this.queryString.V(option.i());
					value = "";
				}
			}
			else if (option.J("XMLEscapeProperties"))
			{
				if (option.E())
				{
					value = "" + this.escapeProperties;
				}
				else
				{
					this.escapeProperties = option.G();
					value = "";
				}
			}
			else
			{
				value = base.ResolveOption(option);
			}
			return value;
		}

		/// <summary>
		/// The target is reset first, so a missing node, whose lookup throws StorageException,
		/// leaves it empty instead of failing the parse; the result is always 0.
		/// </summary>
		private int ReadNodeText(TextBuilder target, XmlResponseDocument document, String basePath, String relativePath)
		{
			TextBuilder path = new TextBuilder();
			int result = 0;

			target.V();

			path.V(basePath);
			path.J(relativePath);

			try
			{
				document.eI(path.F());
				target.V(document.dB());
			}
			catch(StorageException)
			{
			}
			int ret = result;
			return ret;
		}

		// this function handles the atom data of the feeds
		private int ParseFeed(XmlResponseDocument document, bool singleEntry, int kind)
		{
			int result = 0;
			bool found = true;

			TextBuilder path = new TextBuilder();
			int position = 1;

			do
			{
				if (!singleEntry)
				{
					path.V("/feed/entry[");
					path.G(position);
					path.J("]");
				}
				else
				{
					path.V("/entry");
				}

				try
				{
					document.eI(path.F());
				}
				catch(StorageException)
				{
					found = false;
					result = 0;
				}

				if (found)
				{
					String partitionKey = "";
					String rowKey = "";

					TextBuilder setKey = new TextBuilder();

					TextBuilder id = new TextBuilder();
					ReadNodeText(id, document, path.F(), "/id");

					TextBuilder updated = new TextBuilder();
					ReadNodeText(updated, document, path.F(), "/updated");

					TextBuilder entityEtag = new TextBuilder();
					this.ReadAttribute(entityEtag, document, path.F(), "", "etag");

					// An entry that exists but has no content/m:properties node is treated as a
					// broken response and fails with 601.
					path.J("/content/m:properties");
					try
					{
						document.eI(path.F());
					}
					catch(StorageException)
					{
						throw new StorageException(601, "Interrupted response xml.");
					}

					PropertySet propertySet = new PropertySet();

					TextBuilder propertyName = new TextBuilder();
					TextBuilder propertyType = new TextBuilder();

					int count = document.dQ();

					String entryTableName = "";
					// PartitionKey, RowKey and TableName children are read as entry metadata;
					// every other child becomes an EntityProperty named from its node name.
					for (int i = 0; i < count; ++i)
					{
						XmlNodeElement node = (XmlNodeElement)document.k().h(i);

						if (node.k().Equals("d:PartitionKey"))
						{
							partitionKey = node.p();
						}
						else if (node.k().Equals("d:RowKey"))
						{
							rowKey = node.p();
						}
						else if (node.k().Equals("d:TableName"))
						{
							entryTableName = node.p();
						}
						else 
						{
							EntityProperty property = new EntityProperty();
							property.l(this);

							propertyName.V(node.k());
							propertyName.q(2);
							property.w(propertyName.F());
							this.ReadAttribute(propertyType, document, path.F(), node.k(), "type");
							TextBuilder text = new TextBuilder();
							text.V(propertyType.F());
							// The type comes from the node's type attribute; a missing attribute,
							// or any name not listed, including Edm.String, maps to
							// PropertyTypeString.
							if (text.c("Edm.Binary"))
							{
								property.c(PropertyTypeBinary);
							}
							else if (text.c("Edm.Boolean"))
							{
								property.c(PropertyTypeBoolean);
							}
							else if (text.c("Edm.DateTime"))
							{
								property.c(PropertyTypeDateTime);
							}
							else if (text.c("Edm.Double"))
							{
								property.c(PropertyTypeDouble);
							}
							else if (text.c("Edm.Guid"))
							{
								property.c(PropertyTypeGuid);
							}
							else if (text.c("Edm.Int32"))
							{
								property.c(PropertyTypeInt32);
							}
							else if (text.c("Edm.Int64"))
							{
								property.c(PropertyTypeInt64);
							}
							else
							{
								property.c(PropertyTypeString);
							}

							text.V(node.p());
							// The raw node text is converted by EdmValueConverter before it is
							// stored on the property.
							property.G(EdmValueConverter.ll(text.F(), this.G()));

							propertySet.a().Add(property);
						}
					}

					// Kind 0 records a table entry and calls FireTable; kind 1 records an entity,
					// calls FireEntity and stores its property set under "partitionKey_rowKey" for
					// SelectEntity. A property set is also built for table entries but never kept.
					if (kind == 0)
					{
						TableEntry entry = new TableEntry();
						TextBuilder timestamp = new TextBuilder();

						entry.F(entryTableName);
						entry.M(id.F());
						this.F(timestamp, updated.F(), false);
						entry.D(timestamp.F());
						this.tables.Add(entry);

						this.FireTable(entry.w(), entry.a(), entry.k());
					}
					else if (kind == 1)
					{
						TableEntity entity = new TableEntity();
						TextBuilder timestamp = new TextBuilder();

						entity.c(id.F());
						this.F(timestamp, updated.F(), false);
						entity.s(timestamp.F());
						entity.B(entityEtag.F());
						entity.F(partitionKey);
						entity.i(rowKey);
						this.entities.Add(entity);
						
						this.FireEntity(entity.M(), entity.G(), entity.p(), entity.a());

						setKey.V(partitionKey);
						setKey.J("_");
						setKey.J(rowKey);
						propertySet.l(setKey.F());

						this.propertySets.Add(propertySet);
					}
					// Advances only after an entry is found; a single entry ends the loop after
					// one pass.
					position++;
				}
			}
			while (found && !singleEntry);

			int ret = result;
			return ret;
		}

		/// <summary>
		/// With an empty childName the attribute is read from basePath itself, as ParseFeed does
		/// for the entry etag; otherwise it is read from basePath/childName. It returns 601,
		/// leaving target empty, when that node isn't found, and 0 otherwise.
		/// </summary>
		private int ReadAttribute(TextBuilder target, XmlResponseDocument document, String basePath, String childName, String attributeName)
		{
			target.V();
			int result = 0;

			TextBuilder path = new TextBuilder();
			path.V(childName);
			if (path.l() > 0)
			{
				path.V(basePath);
				path.J("/");
				path.J(childName);
			}
			else
			{
				path.V(basePath);
			}

			try
			{
				document.eI(path.F());
			}
			catch(StorageException)
			{
				return 601;
			}

			for (int i = 0; i < document.apv.J(); ++i)
			{
				if (document.Pm(i).Equals(attributeName))
				{
					target.V(document.PZ(i));
					break;
				}
			}

			// The lookup ends back at basePath; ParseFeed calls this method in the middle of
			// walking that node's children.
			document.eI(basePath);
			int ret = result;
			return ret;
		}

		/// <summary>
		/// Checks in order: the name is set, is 3 to 63 characters long, doesn't start with a
		/// digit, and has only ASCII letters and digits. For example, "1abc" fails the digit rule,
		/// "my_table" fails the last rule and "Orders" passes; each failure throws 604.
		/// </summary>
		private void ValidateTableName()
		{
			if (this.tableName.l() == 0)
			{
				throw new StorageException(604, "Table name is not set.");
			}
			if (this.tableName.l() < 3 || this.tableName.l() > 63)
			{
				throw new StorageException(604, "Table names must be from 3 through 63 characters long.");
			}
			if (this.tableName.JI(0) >= '0' && this.tableName.JI(0) <= '9')
			{
				throw new StorageException(604, "A table name may not begin with a numeric character.");
			}
			for (int i = 0; i < this.tableName.l(); ++i)
			{
				if (!this.IsAlphanumeric(this.tableName.JI(i)))
				{
					throw new StorageException(604, "Table names may contain only alphanumeric characters.");
				}
			}
		}

		/// <summary>
		/// Accepts only A–Z, a–z and 0–9, so accented letters and other non-ASCII letters are
		/// rejected.
		/// </summary>
		private bool IsAlphanumeric(char value)
		{
			bool isValid;
			if (!((value >= 'A' && value <= 'Z') || (value >= 'a' && value <= 'z')))
			{
				isValid = (value >= '0' && value <= '9');
			}
			else
			{
				isValid = true;
			}
			bool result = isValid;
			return result;
		}

		/// <summary>
		/// Walks the response header text line by line, splits each line at its ':' and stores the
		/// value of any of the three x-ms-continuation headers. Callers clear the fields first, so
		/// a header that is absent leaves its field empty.
		/// </summary>
		private void ParseContinuationHeaders()
		{
			TextLineReader reader = new TextLineReader();
			reader.F(this.ua(), "\r\n");

			TextBuilder headerValue = new TextBuilder();
			TextBuilder headerName = new TextBuilder();

			int separator = -1;

			while (reader.u())
			{
				headerValue.V(reader.X());
				headerName.V(headerValue.F());
				headerName.T();

				separator = headerName.u(':');

				headerName.xb(0, separator);
				headerValue.JE(separator + 1);
				headerValue.n();

				if (headerName.y("x-ms-continuation-NextTableName"))
				{
					this.nextTableName.V(headerValue.F());
				}
				else if (headerName.y("x-ms-continuation-NextPartitionKey"))
				{
					this.nextPartitionKey.V(headerValue.F());
				}
				else if (headerName.y("x-ms-continuation-NextRowKey"))
				{
					this.nextRowKey.V(headerValue.F());
				}
			}
		}

		/// <summary>
		/// A linear search that returns the index of the first set whose key matches, or -1. If one
		/// response holds duplicate keys, only the first set is ever found.
		/// </summary>
		private int FindPropertySet(String key)
		{
			int found = -1;

			for (int i = 0; i < this.propertySets.J(); ++i)
			{
				PropertySet propertySet = (PropertySet)this.propertySets.h(i);
				if (this.w(key, propertySet.T()) == 0)
				{
					found = i;
					break;
				}
			}
			
			int result = found;
			return result;
		}

		private void FireTable(String name, String id, String updated)
		{
			if (this.listener != null)
			{
				this.listener.e(name, id, updated);
			}
		}
		private void FireEntity(String partitionKey, String rowKey, String id, String entityEtag)
		{
			if (this.listener != null)
			{
				this.listener.Q(partitionKey, rowKey, id, entityEtag);
			}
		}
		
		/// <summary>
		/// These status, header, code, response and metadata handlers only forward to the listener
		/// and don't call the base implementation.
		/// </summary>
		public override void OnStatusChanged(int code, String description)
		{
			if (this.listener != null)
			{
				this.listener.b(code, description);
			}
		}
		public override void OnHeaderChanged(int code, String description)
		{
			if (this.listener != null)
			{
				this.listener.L(code, description);
			}
		}
		public override void OnCodeChanged(int code)
		{
			if (this.listener != null)
			{
				this.listener.xY(code);
			}
		}
		public override void OnResponseHeader(int code, String description)
		{
			if (this.listener != null)
			{
				this.listener.r(code, description);
			}
		}
		public override void OnMetadata(String name, String value)
		{
			if (this.listener != null)
			{
				this.listener.O(name, value);
			}
		}
		/// <summary>
		/// This handler and the ones after it run the base handler first and then forward to the
		/// listener.
		/// </summary>
		public override void OnTimeout(int code)
		{
			base.OnTimeout(code);
			if (this.listener != null)
			{
				this.listener.xv(code);
			}
		}
		public override void OnDataBlock(int direction, long position, int length, byte[] data)
		{
			base.OnDataBlock(direction, position, length, data);
			if (this.listener != null)
			{
				this.listener.g(direction, position, length, data);
			}
		}

		public override void OnNamedValue(String name, int code, String value)
		{
			base.OnNamedValue(name, code, value);
			if (this.listener != null)
			{
				this.listener.P(name, code, value);
			}
		}
		public override void OnText(String text)
		{
			base.OnText(text);
			if (this.listener != null)
			{
				this.listener.xt(text);
			}
		}
		public override void OnBinary(byte[] data, String name, String value, String source, bool[] flags)
		{
			base.OnBinary(data, name, value, source, flags);
			if (this.listener != null)
			{
				this.listener.A(data, name, value, source, flags);
			}
		}
	}
}
