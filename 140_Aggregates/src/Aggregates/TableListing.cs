using System;
using System.Collections.Generic;

namespace Aggregates
{
	/// <summary>
	/// Get a list of tables that are available to be queried.
	/// </summary>
	class TableListing: IRequestHandler
	{
		private string schemaName;
		private string catalogName;

		#region columns

		public bool hasViews = false;
		public bool hasTables = false;
		private KeyedCollection<string, string> listPaths = new KeyedCollection<string, string>();
		private KeyedCollection<string, string> byKeyPaths = new KeyedCollection<string, string>();
		private KeyedCollection<string, string> createTables = new KeyedCollection<string, string>();
		private KeyedCollection<string, string> deleteTables = new KeyedCollection<string, string>();
		private KeyedCollection<string, string> updateTables = new KeyedCollection<string, string>();

		#endregion
		/// <summary>
		/// Carries table information used by Get_Table calls.
		/// </summary>
		internal sealed class TableEntry
		{
			/// <summary>
			/// Table name.
			/// </summary>
			public string Name = "";

			/// <summary>
			/// Parent of the table
			/// </summary>
			public string ParentName = "";

			/// <summary>
			/// Parent namespace
			/// </summary>
			public string ParentNamespace = "";

			/// <summary>
			/// Namespace
			/// </summary>
			public string Namespace = "";

			/// <summary>
			/// XPath.
			/// </summary>
			public string ListXPath = "";

			/// <summary>
			/// Get by key xpath
			/// </summary>
			public string GetByKeyXPath = "";

			/// <summary>
			/// Is the list Summary?
			/// </summary>
			public bool ListIsSummary = false;

			/// <summary>
			/// The id used for the combined sub-objects.
			/// </summary>
			public string ItemPath = "";

			/// <summary>
			/// Constructor.
			/// </summary>
			public TableEntry(string name, string tableNamespace, string parentName, string parentNamespace, string listXPath, string getByKeyXPath, bool listIsSummary, string itemPath)
			{
				this.Name = name;
				this.ParentName = parentName;
				this.ParentNamespace = parentNamespace;
				this.Namespace = tableNamespace;
				this.ListXPath = listXPath;
				this.GetByKeyXPath = getByKeyXPath;
				this.ListIsSummary = listIsSummary;
				this.ItemPath = itemPath;
			}
		}

		/// <summary>
		/// Gets the data.
		/// </summary>
		public void Run(RequestContext2 context)
		{
			// get the url.
			string url = context.sq("url");

			// read the requested table types.
			this.ReadTableTypeFlags(context.CR());

			// need a url.
			if(StringUtil.xD(url))
			{
				throw new RequestException("You must provide a url to list tables.");
			}

			ConnectionContext connection = (ConnectionContext) context.sE("CONNECTION");

			// initialize
			this.schemaName = connection.Al();
			this.catalogName = connection.mZ();

			MetadataProvider provider = new MetadataProvider(connection);
			provider.Initialize(context, context.CR());

			// get out the wsdl and get the types and elements out.
			KeyedCollection<string, CriteriaNode> elements = MetadataProvider.GetResourceMap();
			ResultCollection<ResourceItem> messages = MetadataProvider.IsCashReceipt();

			// go through the methods.
			foreach(ResourceItem message in messages)
			{
				// get the query.
				string messageName = message.L;
				if(messageName.StartsWith("DynamicsGP_Get") && messageName.EndsWith("List_OutputMessage"))
				{
					this.AddOutputMessage(message, elements, this.listPaths);
				}
				else
				{
					if(messageName.StartsWith("DynamicsGP_Get") && messageName.EndsWith("ByKey_OutputMessage"))
					{
						this.AddOutputMessage(message, elements, this.byKeyPaths);
					}
					else
					{
						if(messageName.StartsWith("DynamicsGP_Create") && messageName.EndsWith("_InputMessage"))
						{
							this.createTables.V(StringSlicer.D(messageName, 17, (messageName.Length - 13)), "");
						}
						else
						{
							if(messageName.StartsWith("DynamicsGP_Delete") && messageName.EndsWith("_InputMessage"))
							{
								this.deleteTables.V(StringSlicer.D(messageName, 17, (messageName.Length - 13)), "");
							}
							else
							{
								if(messageName.StartsWith("DynamicsGP_Update") && messageName.EndsWith("_InputMessage"))
								{
									this.updateTables.V(StringSlicer.D(messageName, 17, (messageName.Length - 13)), "");
								}
							}
						}
					}
				}
			}

			// now go through the types and see if we have a declaration.
			TableTypeIterator keys = elements.k();
			while(keys.Kl())
			{
				// get the thing.
				string key = (string) keys.CZ();
				CriteriaNode element = elements.H(key);

				// is it in the list?
				if(this.listPaths.ContainsKey("Get" + element.j + "List"))
				{
					// determine if we have by key
					bool hasByKey = this.byKeyPaths.ContainsKey("Get" + element.j + "ByKey") && elements.ContainsKey("http://schemas.datacontract.org/2004/07/Microsoft.Dynamics.GP:" + element.j + "Summary");

					// define this table type.
					string tableType = this.GetTableType(element.j);

					// Emit table types.
					this.EmitTable(context, 
						new TableListing.TableEntry(element.j, 
						element.w, 
						"", 
						"", 
						this.listPaths.H("Get" + element.j + "List"), 
						(hasByKey ? this.byKeyPaths.H("Get" + element.j + "ByKey") : ""), 
						hasByKey, 
						""),
						elements,
						this.schemaName,
						this.catalogName,
						tableType);

					// is this one made up of multiple parts?
					if(element is CriteriaGroup)
					{
						// this is a complex type
						CriteriaGroup complex = (CriteriaGroup) element;

						// go through the children.
						foreach(CriteriaNode child in complex.U)
						{
							// are there multiple items in this list?
							if(IsUnbounded(child))
							{
								// get the child.
								CriteriaGroup childItem = (CriteriaGroup) ((CriteriaGroup) child.r).U.y(0).r;

								this.EmitTable(context,
									new TableListing.TableEntry(element.j + child.j,
									child.w,
									element.j,
									element.w,
									this.listPaths.H("Get" + element.j + "List"),
									(hasByKey ? this.byKeyPaths.H("Get" + element.j + "ByKey") : ""),
									hasByKey,
									child.j + "/" + childItem.j),
									elements,
									this.schemaName,
									this.catalogName,
									"VIEW");
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Read which table types should be listed.
		/// </summary>
		public void ReadTableTypeFlags(ParameterSet parameters)
		{
			// if we should look at the tabletype.
			int count = parameters.sb("tabletype");
			if(count == 0)
			{
				this.hasTables = true;
				this.hasViews = true;
			}
			else
			{
				for(int index = count; index >= 1; --index)
				{
					// get string.
					string tableType = parameters.sJ("tabletype#" + index);

					if(StringUtil.CD("TABLE", tableType))
					{
						this.hasTables = true;
					}
					else
					{
						if(StringUtil.CD("VIEW", tableType))
						{
							this.hasViews = true;
						}
					}
				}
			}
		}

		/// <summary>
		/// Determine the table type.
		/// Was the table defined?
		/// </summary>
		private string GetTableType(string tableName)
		{
			// if the table isn't defined then set the type as a view.
			string tableType;
			if(!this.createTables.ContainsKey(tableName) && !this.deleteTables.ContainsKey(tableName) && !this.updateTables.ContainsKey(tableName))
			{
				tableType = "VIEW";
			}
			else
			{
				tableType = "TABLE";
			}

			return tableType;
		}

		/// <summary>
		/// OutputMessage
		/// </summary>
		private void AddOutputMessage(ResourceItem message, KeyedCollection<string, CriteriaNode> elements, KeyedCollection<string, string> paths)
		{
			//<wsdl:message name="DynamicsGP_GetGLJournalEntryList_OutputMessage">
			//  <wsdl:part name="parameters" element="dgp:GetGLJournalEntryList_Response"/>
			//</wsdl:message>

			// get the type
			string messageName = message.L;

			// now go out and get the element, the element is an out parameter.
			CriteriaGroup response = (CriteriaGroup) elements.H("http://schemas.microsoft.com/dynamics/gp/2010/01:" + message.o.y(0).I.H("element").Substring(4));

			// so get the list element.
			CriteriaNode list = response.U.y(0);

			// so what is this thing?
			CriteriaNode item = (CriteriaGroup) list.r;

			if((item is CriteriaGroup) && item.j.StartsWith("ArrayOf"))
			{
				item = ((CriteriaGroup) item).U.y(0);
			}
			else
			{
				item = null;
			}

			// now put it together.
			paths.V(StringSlicer.D(messageName, 11, (messageName.Length - 14)), "/" + response.j + "/" + list.j + (item == null ? "" : "/" + item.j));
		}

		/// <summary>
		/// Outputs table
		/// </summary>
		private void EmitTable(RequestContext2 context, TableListing.TableEntry entry, KeyedCollection<string, CriteriaNode> elements, string schema, string catalog, string tableType)
		{
			// only list tables.
			if(this.hasTables && StringUtil.CD(tableType, "TABLE"))
			{
				context.fg("TableType", "TABLE");
				this.WriteTable(context, entry, elements, schema, catalog);
			}
			else
			{
				// only return views.
				if(this.hasViews && StringUtil.CD(tableType, "VIEW"))
				{
					context.fg("TableType", "VIEW");
					this.WriteTable(context, entry, elements, schema, catalog);
				}
			}
		}

		/// <summary>
		/// Outputs table
		/// </summary>
		private void WriteTable(RequestContext2 context, TableListing.TableEntry entry, KeyedCollection<string, CriteriaNode> elements, string schema, string catalog)
		{
			// don't support a couple of really advanced things that should never be selected.
			if(!(entry.Name.EndsWith("Workflows") || (entry.Name.Equals("LoggedExceptionData") || (entry.Name.Equals("Batch") || entry.Name.Equals("BusinessObjectSummary"))))
			  && (StringUtil.xD(entry.ParentName) || elements.ContainsKey("http://schemas.microsoft.com/dynamics/gp/2010/01:Get" + entry.ParentName + "ByKey")))
			{
				// if it is in the create list then allow it.
				if(this.createTables.ContainsKey(entry.Name))
				{
					context.fg("OTHER:SUPPORTSINSERT", "true");

					CriteriaGroup operation = (CriteriaGroup) elements.H("http://schemas.microsoft.com/dynamics/gp/2010/01:Create" + entry.Name);

					context.fg("OTHER:CREATEOBJECTPATH", operation.U.y(0).j);
				}

				// if it is in the delete list then allow it.
				if(this.deleteTables.ContainsKey(entry.Name))
				{
					context.fg("OTHER:SUPPORTSDELETE", "true");
					CriteriaGroup operation = (CriteriaGroup) elements.H("http://schemas.microsoft.com/dynamics/gp/2010/01:Delete" + entry.Name);
					context.fg("OTHER:DELETEOBJECTPATH", operation.U.y(0).j);
				}

				// if it is in the update list then allow it.
				if(this.updateTables.ContainsKey(entry.Name))
				{
					context.fg("OTHER:SUPPORTSUPDATE", "true");

					CriteriaGroup operation = (CriteriaGroup) elements.H("http://schemas.microsoft.com/dynamics/gp/2010/01:Update" + entry.Name);
					context.fg("OTHER:UPDATEOBJECTPATH", operation.U.y(0).j);
				}

				// add stuff.
				context.fg("tablename", entry.Name);
				context.fg("description", "Return a list of: " + entry.Name);
				context.fg("other:parent", entry.ParentName);
				context.fg("other:parentnamespace", entry.ParentNamespace);
				context.fg("other:namespace", entry.Namespace);
				context.fg("other:listissummary", "" + entry.ListIsSummary);
				context.fg("other:listxpath", entry.ListXPath);
				context.fg("other:getbykeyxpath", entry.GetByKeyXPath);
				context.fg("other:itempath", entry.ItemPath);

				context.fg("BaseSchemaName", schema);
				context.fg("BaseCatalogName", catalog);

				// save
				context.Cp();
			}
		}

		/// <summary>
		/// Something is unbounded.
		/// </summary>
		private static bool IsUnbounded(CriteriaNode node)
		{
			bool unbounded = (node.egn.Equals("unbounded") ? true : false);

			// if it is unbounded then return true.
			if(!unbounded && !(node.r == null || !IsUnbounded(node.r)))
			{
				unbounded = true;
			}

			// check out the children.
			if(!unbounded && (node is CriteriaGroup))
			{
				CriteriaGroup group = (CriteriaGroup) node;
				foreach(CriteriaNode child in group.U)
				{
					// if this is not unbounded and the child is bigger go.
					if(node.egn.Equals("unbounded") || ((!(child.r == null) && IsUnboundedChain(child))))
					{
						unbounded = true;
						break;
					}
				}
			}

			// return.
			return unbounded;
		}

		/// <summary>
		/// See if something or its type is unbounded.
		/// </summary>
		private static bool IsUnboundedChain(CriteriaNode node)
		{
			bool unbounded = (node.egn.Equals("unbounded") ? true : false);

			// if it is unbounded then return true.
			if(!unbounded && !(node.r == null || !IsUnboundedChain(node.r)))
			{
				unbounded = true;
			}
			
			// return.
			return unbounded;
		}

		public string GetTitle()
		{
			string title = null;
			return title;
		}
	}
}
