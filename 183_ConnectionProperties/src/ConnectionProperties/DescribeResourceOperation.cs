/*
 * Lists the remote resources as table rows. Execute stops early unless TypeMapper.RF or RI accepts
 * the handle. It then loads resource summaries from cached "_internal.rsd" scripts and, when
 * schema creation or custom objects are on, runs a describe request. The rows it returns arrive in
 * ReadResponse, which merges them into the same resources map. WriteAllTables then writes either
 * every resource or only the named table. ResourceSettings fields are reused for unrelated values:
 * Label holds the apiName, Description the parentHref, Title the href, Key the key column, Type
 * the description, and IsEnabled marks a read-only resource.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Data.Odbc;
using EvdeFen.ODBCm;
using System.Transactions;

namespace ConnectionProperties
{
	class DescribeResourceOperation : BatchRequestProcessor, CallDefinition, IRowSource
	{
		private bool creatingSchema = false;
		private bool useParentHref = false;
		private string applicationType = "";
		/// <summary>
		/// Set from the chosen resource's Key in RequestDescribe. When aE holds for it,
		/// ReadResponse looks up the key column with FindKeyColumn.
		/// </summary>
		internal string resourceName = null;
		private string tableName = null;
		/// <summary>
		/// Resources keyed by lowercased name. ReadResponse skips any name already present here.
		/// </summary>
		private ContextVariables<string, BatchRequestProcessor.ResourceSettings> resources = new ContextVariables<string, BatchRequestProcessor.ResourceSettings>();
		/// <summary>
		/// The resource being described during schema creation, or one matched by name in
		/// ReadResponse; null otherwise.
		/// </summary>
		private BatchRequestProcessor.ResourceSettings currentResource = null;
		private bool includeCustomObjects = false;

		public void Execute(ContextHandle handle)
		{
			if(!TypeMapper.RF(handle) && !TypeMapper.RI(handle))
				return;

			this.Initialize(handle);
			this.LoadResourceSummaries();

			// The describe request is made only when one of these two settings is on; otherwise
			// only the cached summaries are written.
			if(this.creatingSchema || this.includeCustomObjects)
				this.RequestDescribe();

			this.WriteAllTables();
		}

		protected internal override void Initialize(ContextHandle handle)
		{
			base.Initialize(handle);

			this.tableName = PropertyNameValidator.aE(handle.Cd("tablename")) ? "" : handle.Cd("tableName");

			this.creatingSchema = PropertyNameValidator.Kp(
				(String)OperationHelper.GetValue(handle, "CreatingSchema"),
				false);

			// When aE holds for the connection setting, a fixed default application type is used.
			this.applicationType = PropertyNameValidator.aE(connection.ll(BatchRequestProcessor.ApplicationTypeKey)) ?
				"crmRestApi" :
				connection.ll(BatchRequestProcessor.ApplicationTypeKey);

			this.includeCustomObjects = PropertyNameValidator.Kp(
				connection.ll(BatchRequestProcessor.IncludeCustomObjectsKey), false);
		}

		public void LoadResourceSummaries()
		{
			MetadataCache cache = new MetadataCache(
				connection,
				null);

			string[] fileNames = cache
				.K()
				.R();

			try
			{
				foreach(string fileName in fileNames)
				{
					// A file is read only when cache.g returns something for it and the sh test
					// against "_internal.rsd" passes.
					if(!(cache.g(fileName) == null
						|| !PropertyNameValidator.sh(fileName,
							"_internal.rsd", true)))
					{
						var items = cache.y(
							cache.g(
								fileName));

						var enumerator = items.v();

						try
						{
							while(enumerator.MoveNext())
							{
								var item = enumerator.Current;

								// Only items whose "info:type" matches "summary" become resources;
								// every other item in the script is passed over.
								if(PropertyNameValidator.KR(
									item.Sm("info:type"),
									"summary"))
								{
									BatchRequestProcessor.ResourceSettings resource = new BatchRequestProcessor.ResourceSettings();

									resource.Name = item.Sm(
										"info:name");

									resource.Label = PropertyNameValidator.KM(
										item.Sm("other:apiName"),
										"");
	
									resource.Description = PropertyNameValidator.KM(
										item.Sm("other:parentHref"),
										"");

									resource.Title = PropertyNameValidator.KM(
										item.Sm("other:href"),
										"");

									resource.Key = PropertyNameValidator.KM(
										item.Sm("other:keycolumnname"),
										"");

									resource.Type = PropertyNameValidator.KM(
										item.Sm("info:Description"),
										"");

									resource.Visibility = PropertyNameValidator.KM(
										item.Sm("other:requiresselectforupdateanddelete"),
										"false");

									resource.Expression = PropertyNameValidator.KM(
										item.Sm("other:selectpathforuniqueid"),
										"");

									resource.Format = PropertyNameValidator.KM(
										item.Sm(BatchRequestProcessor.DecodeColumnsOption),
										"");

									var script = cache.K().f(fileName);

									// Marked read-only (IsEnabled) when the script contains
									// method="GET" and none of the POST, MERGE or DELETE method
									// attributes. WriteTable later outputs such a resource as a
									// VIEW.
									resource.IsEnabled = PropertyNameValidator.sh(script,
										"method=\"GET\"",
										true)
										&& !PropertyNameValidator.sh(script,
											"method=\"POST\"",
											true)
											&& !PropertyNameValidator.sh(script,
												"method=\"MERGE\"",
												true)
												&& !PropertyNameValidator.sh(script,
													"method=\"DELETE\"",
													true);

									this.resources
										.w(
											resource.Name.ToLower(),
											resource);
								}
							}
						}
						finally
						{
							if(enumerator != null)
								((IDisposable)enumerator).Dispose();
						}
					}
				}
			}
			catch(Exception)
			{}
		}

		private void RequestDescribe()
		{
			// During schema creation for a known table, that resource becomes currentResource and
			// the map is emptied. The emptying is needed because ReadResponse returns early for
			// names already in the map, so the described entry would otherwise be dropped.
			if(this.creatingSchema
				&& this.resources
					.ContainsKey(
						this.tableName.ToLower()))
			{
				this.currentResource = this.resources.g(this.tableName.ToLower());

				this.resources.Clear();

				this.resourceName = this.currentResource.Key;

				this.useParentHref = !PropertyNameValidator.aE(this.currentResource.Description);
			}

			this.request.IB("repeatElementXpath", this.BuildRepeatElementPath());
			this.request.IB("requesttype", "GET");
			this.request.IB("url", this.BuildDescribeUrl());
			this.request.IB("setPushRepeatNameElementMap", "true");

			// Response rows are delivered to ReadResponse through the IRowSource this object
			// implements.
			context.If(
				new RequestExecutor(this),
				this.request);
		}

		public void ReadResponse(ContextHandle handle)
		{
			IItem item = handle.on();

			BatchRequestProcessor.ResourceSettings resource = new BatchRequestProcessor.ResourceSettings();

			// With a currentResource every response row takes its name; otherwise the row's
			// "apitablename" is used.
			resource.Name = this.currentResource != null
				? this.currentResource.Name
				: item.Sm("apitablename");
				
			if(this.resources.ContainsKey(
				resource.Name.ToLower()))
					return;

			if(!this.creatingSchema
				&& this.currentResource == null
				&& this.resources
					.ContainsKey(resource.Name))
				this.currentResource = this.resources.g(resource.Name);

			resource.Title = this.BuildHref(item.Sm(
				"apitablename"));

			// The parent href is carried over only when RequestDescribe found one on the current
			// resource.
			resource.Description = this.useParentHref
				? this.currentResource.Description
				: null;

			resource.Key = PropertyNameValidator.aE(this.resourceName)
				? this.FindKeyColumn(item)
				: this.resourceName;

			if(this.currentResource != null)
				resource.Label = this.currentResource.Label;

			// Read-only status comes from the script summary when one is known, and otherwise from
			// the row's actions.
			resource.IsEnabled = this.currentResource != null
				? this.currentResource.IsEnabled
				: this.IsReadOnlyResource(item);

			this.resources.w(
				PropertyNameValidator.af(resource.Name),
				resource);
		}

		private void WriteTable(BatchRequestProcessor.ResourceSettings resource)
		{
			context.on().Sl(false);
			context.on().Sn(null);

			context.Im(
				"BaseCatalogName",
				connection.Wz());

			context.Im(
				"BaseSchemaName",
				connection.lm());

			context.Im(
				"TableName",
				resource.Name);

			context.Im(
				"OTHER:"
					+ BatchRequestProcessor.ApiNameKey,
				resource.Label);

			context.Im(
				"OTHER:"
					+ BatchRequestProcessor.HrefKey,
				resource.Title);

			context.Im(
				"OTHER:"
					+ BatchRequestProcessor.ParentHrefKey,
				resource.Description);

			context.Im(
				"OTHER:"
					+ BatchRequestProcessor.KeyColumnNameKey,
				resource.Key);

			context.Im(
				"Description",
				resource.Type);

			// A read-only resource is reported as TableType "VIEW", and any other as "TABLE".
			context.Im(
				"TableType",
				resource.IsEnabled
					? "VIEW"
					: "TABLE");

			context.Im(
				"other:requiresselectforupdateanddelete",
				resource.Visibility);

			context.Im(
				"other:selectpathforuniqueid",
				resource.Expression);

			context.Im(
				BatchRequestProcessor.DecodeColumnsOption,
				resource.Format);

			context.op();
		}

		private bool IsReadOnlyResource(
			IItem item)
		{
			// Defaults to read-only. One action name among create, update or delete, checked with
			// sE, makes it writable; for example, actions "get" and "create" give false.
			string[] actionKeys = item
				.Sf("item_actions_*name");

			bool readOnly = true;

			string[] writeActions = new string[] {
				"create",
				"update",
				"delete" };

			foreach(string actionKey in actionKeys)
				if(PropertyNameValidator.sE(writeActions,
					item.Sm(actionKey), true))
				{
					readOnly = false;
					break;
				}

			return readOnly;
		}

		private string BuildDescribeUrl()
		{
			// There are three shapes. Outside schema creation the url ends in
			// "/<type>/resources/latest/describe?include=all". In schema creation with a
			// currentResource, its parent href or href is followed by "/describe". In schema
			// creation without one, "/<type>/resources/latest/<tableName>/describe" is used.
			string url = this.request.Sm("HOSTURL");

			if(this.creatingSchema)
				if(this.currentResource != null)
					url += (this.useParentHref
							? this.currentResource.Description
							: this.currentResource.Title)
						+ "/describe";
				else
					url += "/"
						+ this.applicationType
						+ "/resources/latest/"
						+ this.tableName
						+ "/describe";
			else
				url += "/"
					+ this.applicationType
					+ "/resources/latest/describe?"
					+ "include=all";

			return url;
		}

		private string BuildRepeatElementPath()
		{
			var path = "/json/Resources/";

			// With a parent href, the path is built from the resource's own href, starting just
			// past "latest/" (IndexOf + 7, the length of that text). Otherwise every resource
			// under /json/Resources/ is matched.
			if(this.useParentHref)
			{
				var href = this.currentResource.Title;

				href = StringHelper
					.y(href, href.IndexOf(
						"latest/") + 7);

				href = PropertyNameValidator.sL(href,
					"\\/\\{[a-zA-z0-9)]+\\}", "");

				href = PropertyNameValidator.sV(href, "child", "children");

				path += href + "/";

				return path;
			}

			return path + "*";
		}

		private string BuildHref(
			string apiTableName)
		{
			// For example, apiTableName "accounts" with no currentResource gives
			// "/<applicationType>/resources/latest/accounts".
			return (this.creatingSchema
					&& this.currentResource != null
					&& !PropertyNameValidator.aE(this.currentResource.Title))
						? this.currentResource.Title
						: "/"
							+ this.applicationType
							+ "/resources/latest/"
							+ apiTableName;
		}
		
		public string GetInfoText()
		{
			string info = "";
			return info;
		}

		private string FindKeyColumn(IItem item)
		{
			string finderKey = "collection_finders_name";

			// The unnumbered finder is checked first, then finders 1, 2 and so on until aE holds
			// for a name. For example, if finder 1 is "PrimaryKey",
			// collection_finders_1_attributes_name is returned; if no finder matches, null is
			// returned.
			if(PropertyNameValidator.KR(item.Sm(finderKey), "PrimaryKey"))
				return item.Sm(
					"collection_finders_attributes_name");

			for(int index = 1;
				index > 0;
				index++)
			{
				finderKey = "collection_finders_" + index + "_name";

				if(PropertyNameValidator.aE(item.Sm(finderKey)))
					break;

				if(PropertyNameValidator.KR(item.Sm(finderKey),
					"PrimaryKey"))
					return item.Sm(
						"collection_finders_" + index + "_attributes_name");
			}

			return null;
		}

		protected internal void WriteAllTables()
		{
			// With no table name, or a name missing from the map, every resource is written;
			// otherwise only the one matched by its af key is written.
			if(PropertyNameValidator.aE(this.tableName)
				|| !this.resources
					.ContainsKey(
						PropertyNameValidator.af(
							this.tableName)))
			{
				ChildIterator keys =
					this.resources.E();

				while(keys.Xm())
					this.WriteTable(
						this.resources.g(
							(String)keys
								.oz()));
			}
			else
				this.WriteTable(
					this.resources.g(
						PropertyNameValidator.af(this.tableName)));
		}
	}
}
