/*
 * Lists the columns of one table as output rows. Execute first tries the cached
 * "<table>_internal.rsd" description. When that is missing, or when schema creation or custom
 * fields are on, it also sends a remote describe request, and the columns that come back are
 * sorted by name. AddColumn takes remote attributes and skips every name in knownColumns, which
 * holds the cached names and the path parameters. WriteColumns fails when nothing was found, and
 * otherwise writes one row per FieldDescriptor, whose fields stand for other output columns.
 */
using System;
using System.IO;
using System.Data;
using System.Data.Common;
using System.Data.Odbc;
using EvdeFen.ODBCm;
using System.Transactions;

namespace ConnectionProperties
{
	class DescribeTableOperation : BatchRequestProcessor, CallDefinition, ILinkVisitor
	{
		private TableInfo tableInfo = null;
		private ItemList2<BatchRequestProcessor.FieldDescriptor> columns = new ItemList2<BatchRequestProcessor.FieldDescriptor>();
		/// <summary>
		/// Names already present in columns, so a column that is both cached and returned remotely,
		/// or that is a path parameter, appears once.
		/// </summary>
		private ItemList2<string> knownColumns = new ItemList2<string>();
		private bool columnsFound = false;
		private bool creatingSchema = false;
		private bool sortColumns = false;
		private bool includeCustomFields = false;

		public void Execute(ContextHandle handle)
		{
			this.Initialize(handle);

			if(!this.LoadInternalDescription())
			{
				this.sortColumns = true;

				this.RequestDescribe();
			}

			this.WriteColumns();
		}

		protected internal override void Initialize(ContextHandle handle)
		{
			base.Initialize(handle);

			this.creatingSchema = PropertyNameValidator.Kp(
				(String)OperationHelper.GetValue(handle, "CreatingSchema"), false);

			// Custom fields are treated as on unless the connection setting says otherwise.
			this.includeCustomFields = PropertyNameValidator.Kp(
				connection.ll(BatchRequestProcessor.IncludeCustomFieldsKey),
				true);

			tableInfo = TypeMapper.M(handle,
				this.request.Sm("TableName".ToLower()),
				true);
		}
		
		private string BuildRepeatElementPath(string href)
		{
			// The start offset is just past "/latest/" (IndexOf + 8, the length of that text).
			string path = "/json/Resources/" + StringHelper.E(
				href,
				href.IndexOf("/latest/") + 8,
				href.Length);

			// Each "{name}" segment is removed from the path and becomes a string column marked
			// with "other:reference" = "root".
			while(path.IndexOf("{") != -1)
			{
				string parameterName = StringHelper.E(path,
					path.IndexOf('{') + 1,
					path.IndexOf('}'));

				path = path.Replace("/{" + parameterName + "}", "");

				BatchRequestProcessor.FieldDescriptor parameter = new BatchRequestProcessor.FieldDescriptor(
					parameterName,
					"string",
					"",
					false,
					true,
					true);
				parameter.Metadata.w("other:reference", "root");

				if(!this.knownColumns
					.Contains(parameter.Name))
				{
					this.columns.Add(parameter);

					this.knownColumns.Add(parameter.Name);
				}
			}

			// For example, a remaining path of "/json/Resources/accounts/child/contacts" becomes
			// "/json/Resources/accounts/children/contacts/attributes".
			var repeatPath = path.Replace("child", "children") + "/attributes";

			return repeatPath;
		}

		public void AddColumn(IItem item)
		{
			if(this.knownColumns.Contains(
				item.Sm("name")))
					return;

			this.columnsFound = true;

			BatchRequestProcessor.FieldDescriptor column = new BatchRequestProcessor.FieldDescriptor();

			column.Name = item.Sm(
				"name");

			// IsHidden is written out as IsKey: a column is the key when its name matches the
			// table's key column name.
			column.IsHidden = PropertyNameValidator.KR(
				column.Name,
				this.tableInfo.hA(
					BatchRequestProcessor.KeyColumnNameKey));

			column.Value = this.MapDataType(
				item);

			column.Path = item.Sm(
				"annotations_description");

			// IsRequired feeds the queryable option. Key columns always count as queryable, and
			// for the rest the value comes from the "queryable" attribute.
			column.IsRequired = column.IsHidden || PropertyNameValidator.Kp(item.Sm("queryable"), false);

			column.IsReadOnly = column.IsHidden;

			// IsVisible is written out as IsReadOnly, so it is true when the attribute is not
			// "updatable".
			column.IsVisible = !PropertyNameValidator.Kp(
				item.Sm("updatable"), false);

			this.columns.Add(column);
		}

		private void WriteColumns()
		{
			// The error names the table through tableInfo.s().
			if(!this.columnsFound)
				throw MessageFormatter.M(
					"ListTables",
					"A table could not be found that matches {0}.",
					new Object[] {
						this.tableInfo.s()});

			// Only remote results are sorted; a complete cached description keeps its file order.
			if(this.sortColumns)
				this.columns.R(
					(left, right) => left.Name.CompareTo(right.Name));

			ColumnEnumerator<BatchRequestProcessor.FieldDescriptor> enumerator = this.columns.v();
			try
			{
				while(enumerator.MoveNext())
				{
					var column = enumerator.Current;

					context.Im(
						"BaseCatalogName",
						connection.Wz());

					context.Im(
						"BaseSchemaName",
						connection.lm());

					context.Im(
						"ColumnName",
						column.Name);

					context.Im(
						"DataTypeName",
						column.Value);

					context.Im(
						"Description",
						PropertyNameValidator.aE(column.Path) ? column.Name : column.Path);

					context.Im(
						"TableName",
						this.request.Sm(
							"tablename"));

					// Field mapping: IsHidden is IsKey, IsRequired is queryable, IsReadOnly is the
					// path parameter flag, Label is References, Order is ColumnSize, IsSelected is
					// IsPseudoColumn and IsVisible is IsReadOnly.
					context.Im(
						"IsKey",
						column.IsHidden
							.ToString());

					context.Im(
						BatchRequestProcessor.QueryableOption,
						column.IsRequired
							.ToString());

					context.Im(
						BatchRequestProcessor.PathParameterOption,
						column.IsReadOnly
							.ToString());

					context.Im(
						BatchRequestProcessor.FieldOption,
						column.Name);

					context.Im(
						"References",
						column.Label);

					context.Im(
						"ColumnSize",
						column.Order
							.ToString());

					context.Im(
						"IsPseudoColumn",
						column.IsSelected
							.ToString());

					context.Im(
						"IsReadOnly",
						column.IsVisible
							.ToString());

					// Each "other:*" entry copied in ReadColumnInfo, and the "root" reference of
					// path parameters, is written as an extra column.
					ChildIterator keys = column.Metadata.E();

					while(keys.Xm())
					{
						String key = (String)keys.oz();

						context.Im(
							key,
							column.Metadata
								.g(key));
					}

					context.op();
				}
			}
			finally
			{
				if(enumerator != null)
					((IDisposable)enumerator).Dispose();
			}
		}

		private string MapDataType(IItem item)
		{
			string type = item.Sm("type");
			string precision = item.Sm("precision");

			string scale = item.Sm(
				"scale");

			string currencyCode = item.Sm("currencyCode");

			if(PropertyNameValidator.KR(type, "integer"))
			{
				// An integer whose KQ precision is above 10 maps to "long"; otherwise "integer" is
				// returned unchanged.
				if(PropertyNameValidator.KQ(precision, 11) > 10)
					return "long";
			}
			else if(PropertyNameValidator.KR(type, "number"))
			{
				// A number with a KQ scale above 0, or with a currency code, maps to "decimal";
				// any other number maps to "double".
				if(PropertyNameValidator.KQ(
					scale, 0) > 0
						|| !PropertyNameValidator.aE(currencyCode))
					type = "decimal";
				else
					return "double";
			}
			else if(PropertyNameValidator.KR(type, "attachment"))
				type = "string";

			return type;
		}
		
		public void RequestDescribe()
		{
			string href = this.tableInfo.hA(BatchRequestProcessor.HrefKey);

			// The repeat path is taken from the resource's own href, and path-parameter columns
			// are added, before href may be swapped for the parent href in the url.
			this.request.IB("repeatElementXpath", this.BuildRepeatElementPath(href));

			if(!PropertyNameValidator.aE(this.tableInfo.hA(BatchRequestProcessor.ParentHrefKey)))
				href = this.tableInfo.hA(BatchRequestProcessor.ParentHrefKey);

			string url = this.request.Sm("HOSTURL")
				+ href
				+ "/describe";

			this.request.IB("url", url);
			this.request.IB("requesttype", "GET");

			context.WB(new RequestExecutor(), this.request, this);
		}

		public bool LoadInternalDescription()
		{
			MetadataCache cache = new MetadataCache(
				connection,
				null);

			String fileName = this.tableInfo.s()
				+ "_internal.rsd";

			try
			{
				if(cache.g(fileName) != null)
				{
					ItemList2<IItem> items =
						cache.y(cache.g(fileName));

					ColumnEnumerator<IItem> enumerator =
						items.v();

					try
					{
						while(enumerator.MoveNext())
						{
							IItem item = 
								enumerator.Current;

							String type =
								item.Sm("info:type");

							// Items are accepted only when the type tests as "data" or "input" and
							// schema creation is off. During schema creation nothing is read here,
							// and the remote describe supplies every column.
							if(type != null
								&& (StringHelper.L(type,
									"data")
								|| StringHelper.L(type,
									"input"))
								&& !this.creatingSchema)
							{
								this.columnsFound = true;

								if(this.creatingSchema
									|| this.includeCustomFields)
									this.knownColumns
										.Add(
											item.Sm("info:name"));

								BatchRequestProcessor.FieldDescriptor column =
									new BatchRequestProcessor.FieldDescriptor(
										item.Sm("info:name"));

								this.ReadColumnInfo(item, column);

								this.columns.Add(column);
							}
						}
					}
					finally
					{
						if(enumerator != null)
							((IDisposable)enumerator)
								.Dispose();
					}

					// True means the cached description is complete. False, which is also the
					// result for a missing file or a swallowed exception, makes Execute request
					// the remote describe.
					return
						!this.creatingSchema
							&& !this.includeCustomFields;
				}
			}
			catch(Exception)
			{}

			return false;
		}
		
		public virtual BatchRequestProcessor.FieldDescriptor ReadColumnInfo(
			IItem item,
			BatchRequestProcessor.FieldDescriptor column)
		{
			column.IsHidden = PropertyNameValidator.Kp(
				item.Sm("info:iskey"), false);

			column.Value = PropertyNameValidator.KM(
				item.Sm("info:datatype"), "string");

			column.Path = PropertyNameValidator.KM(
				item.Sm("info:description"), "");

			column.IsRequired = PropertyNameValidator.Kp(
				item.Sm("info:filterable"), true);

			column.IsReadOnly = PropertyNameValidator.Kp(
				item.Sm("other:pathparameter"), false);

			column.Order = PropertyNameValidator.KQ(
				item.Sm("info:columnsize"), -1);

			column.Label = PropertyNameValidator.KM(
				item.Sm("info:references"), "");

			column.IsVisible = PropertyNameValidator.Kp(
				item.Sm("info:readonly"), false);

			// Only items whose type is "data" are reported as real columns; the rest, such as
			// inputs, become pseudo columns.
			column.IsSelected = !PropertyNameValidator.KR(
				item.Sm("info:type"), "data");

			foreach(string key in item.Sf("other:*"))
			{
				column.Metadata.w(key, item.Sm(key));
			}

			// Columns of type long always report a ColumnSize of -1.
			if(PropertyNameValidator.KR(column.Value, "long"))
				column.Order = -1;

			return column;
		}
		
		public string GetInfoText()
		{
			string info = null;
			return info;
		}
	}
}
