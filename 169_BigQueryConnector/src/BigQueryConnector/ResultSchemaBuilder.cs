/*
 * RegisterTable is the entry point and recurses through RegisterSelect, RegisterSources and
 * RegisterSubquery. Each node gets scopes keyed by the node object, filled from schemaReader's
 * table schemas and from the select lists of subqueries and set operations. A subquery's table
 * scope chains to the enclosing table scope, while its column scope starts with no parent.
 * Settings such as SetUseOriginalNames must be made before registration, because the registration
 * code reads them as it runs.
 */
using System;
using System.CodeDom.Compiler;
using System.Configuration.Provider;
using System.Data.Common;
using System.Diagnostics.CodeAnalysis;
using System.IO.Compression;
using System.Resources;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization.Json;
using System.Runtime.Versioning;
using System.Security.Authentication;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.Principal;
using System.Web;
using System.Windows.Forms;
using System.Xml.Serialization;
using BigQueryConnector;
using ZU;
using mj;
using rq;
using z;

namespace BigQueryConnector
{
	/// <summary>
	/// Tracks table and column scopes per query node to build the result schema, and hands out
	/// _evdefen_N aliases for names that are not valid identifiers.
	/// </summary>
	internal class ResultSchemaBuilder
	{
		private SchemaReader schemaReader;

		private string defaultProjectId;

		private string defaultDatasetId;

		private bool keepColumnNames;

		private ConditionBatch<string> evdefenNames;

		/// <summary>
		/// Both maps are keyed by the query node object; registration writes them, and
		/// FindTableScope, FindColumnScope and RegisterSubquery read them back.
		/// </summary>
		private NameMap<CommandSource, ColumnScope> columnScopes;

		private NameMap<CommandSource, TableScope> tableScopes;

		private bool useOriginalNames = false;

		public ResultSchemaBuilder(SchemaReader reader, string projectId, string datasetId, bool keepNames)
		{
			this.schemaReader = reader;
			this.defaultProjectId = projectId;
			this.defaultDatasetId = datasetId;
			this.keepColumnNames = keepNames;
			this.columnScopes = new NameMap<CommandSource, ColumnScope>();
			this.tableScopes = new NameMap<CommandSource, TableScope>();
			this.evdefenNames = new ConditionBatch<string>();
		}

		/// <summary>
		/// Returns null for a null source or a node that was never registered; FindColumnScope
		/// behaves the same way.
		/// </summary>
		public TableScope FindTableScope(CommandSource source)
		{
			bool flag = source != null && this.tableScopes.ContainsKey(source);
			TableScope result;
			if (flag)
			{
				result = this.tableScopes.X(source);
			}
			else
			{
				result = null;
			}
			return result;
		}

		public ColumnScope FindColumnScope(CommandSource source)
		{
			bool flag = source != null && this.columnScopes.ContainsKey(source);
			ColumnScope result;
			if (flag)
			{
				result = this.columnScopes.X(source);
			}
			else
			{
				result = null;
			}
			return result;
		}

		public ConditionBatch<string> GetEvdefenNames()
		{
			ConditionBatch<string> result = this.evdefenNames;
			return result;
		}

		public void SetUseOriginalNames(bool value)
		{
			this.useOriginalNames = value;
		}

		/// <summary>
		/// A set operation registers each side with its own new, parentless TableScope but with the
		/// caller's ColumnScope. It then records tables, or a new empty scope when tables is null,
		/// for the set node itself, and stores no ColumnScope for it. Other sources that are not
		/// QueryList get child scopes of the given ones.
		/// </summary>
		public void RegisterTable(CommandSource source, TableScope tables, ColumnScope columns)
		{
			bool flag = source is SetOpNode;
			if (flag)
			{
				SetOpNode setOp = (SetOpNode)source;
				TableScope leftTables = new TableScope(null);
				TableScope rightTables = new TableScope(null);
				this.RegisterTable(setOp.O(), leftTables, columns);
				this.RegisterTable(setOp.X(), rightTables, columns);
				flag = (tables == null);
				if (flag)
				{
					tables = new TableScope(null);
				}
				this.tableScopes.X(source, tables);
			}
			else
			{
				flag = (source is QueryList);
				if (flag)
				{
					this.RegisterSelect((QueryList)source, tables, columns);
				}
				else
				{
					TableScope tableScope = new TableScope(tables);
					ColumnScope columnScope = new ColumnScope(columns);
					this.tableScopes.X(source, tableScope);
					this.columnScopes.X(source, columnScope);
					this.RegisterSources(source, tableScope, columnScope);
				}
			}
		}

		/// <summary>
		/// Sources are registered before the select items are resolved, so a column reference can
		/// bind to a column that RegisterSources has already indexed.
		/// </summary>
		private void RegisterSelect(QueryList query, TableScope parentTables, ColumnScope parentColumns)
		{
			TableScope tables = new TableScope(parentTables);
			ColumnScope columns = new ColumnScope(parentColumns);
			this.tableScopes.X(query, tables);
			this.columnScopes.X(query, columns);
			this.RegisterSources(query, tables, columns);
			Cursor2<ColumnExpr> cursor = query.iH().O();
			bool flag2;
			try
			{
				while (cursor.MoveNext())
				{
					ColumnExpr current = cursor.Current;
					ColumnBinding binding = null;
					bool flag = false;
					// Items that are not ColumnRef get a binding carrying only their alias f().
					// Column references reuse the binding FindColumn finds by source name, or a
					// re-aliased copy when y() holds. An unresolved column reference leaves
					// binding null, and that null is still added to the column list.
					flag2 = !(current is ColumnRef);
					if (flag2)
					{
						binding = new ColumnBinding(null, null, current.f(), null);
						flag = true;
					}
					else
					{
						binding = columns.FindColumn(query, current, false);
						flag2 = (current.y() && binding != null);
						if (flag2)
						{
							binding = binding.WithAlias(current.f());
							flag = true;
						}
					}
					flag2 = flag;
					if (flag2)
					{
						columns.IndexColumn(binding);
					}
					columns.AddColumn(binding);
					// The generated name is stored on the binding itself. A column reference
					// without its own alias shares its source column's binding, so a name already
					// given is not given again. Aliased items and Bar items are tested with
					// IsValidIdentifier on f(), and other items with IsNotDotted on p().
					bool flag3 = current.y() || current is Bar;
					string name = flag3 ? current.f() : current.p();
					flag2 = (!this.keepColumnNames && binding != null && binding.evdefenName == null && !(flag3 ? QueryTranslator.IsValidIdentifier(name) : QueryTranslator.IsNotDotted(name)));
					if (flag2)
					{
						// N is the count of generated names before this one, so the first is
						// _evdefen_0 and the list index maps back to the original name.
						binding.evdefenName = "_evdefen_" + this.evdefenNames.oo();
						this.evdefenNames.Add(name);
					}
				}
			}
			finally
			{
				flag2 = (cursor != null);
				if (flag2)
				{
					((IDisposable)cursor).Dispose();
				}
			}
		}

		/// <summary>
		/// Table references are processed as a stack, last pending entry first. References pushed
		/// along the way, from Gv() through L().b() and from h() through U(), are handled before
		/// earlier ones. A reference with h() set contributes only its U() reference and is not
		/// registered itself.
		/// </summary>
		private void RegisterSources(CommandSource source, TableScope tables, ColumnScope columns)
		{
			ConditionBatch<DatasetReference> pending = new ConditionBatch<DatasetReference>();
			bool flag = source is QueryList;
			if (flag)
			{
				QueryList query = (QueryList)source;
				Cursor2<DatasetReference> cursor = query.Q().O();
				try
				{
					while (cursor.MoveNext())
					{
						DatasetReference current = cursor.Current;
						pending.Add(current);
					}
				}
				finally
				{
					flag = (cursor != null);
					if (flag)
					{
						((IDisposable)cursor).Dispose();
					}
				}
			}
			else
			{
				flag = (source.iu() != null);
				if (flag)
				{
					pending.Add(source.iu());
				}
			}
			while (pending.oo() > 0)
			{
				DatasetReference table = pending.dC(pending.oo() - 1);
				pending.I(pending.oo() - 1);
				flag = table.Gv();
				if (flag)
				{
					pending.Add(table.L().b());
				}
				flag = table.h();
				if (flag)
				{
					pending.Add(table.U());
				}
				else
				{
					ColumnRef2 columnRef = new ColumnRef2(table);
					flag = this.useOriginalNames;
					if (flag)
					{
						// Original names are looked up only when useOriginalNames is set, and only
						// the first returned identity's other:originalName is used. A
						// BigQueryException from the lookup is ignored and leaves the alias unset.
						string[] array = QueryResponseHandler.SplitTableName(table.G(), table.D(), table.v(), false);
						try
						{
							flag = (!table.h() && !table.J());
							if (flag)
							{
								TableIdentity[] array2 = this.schemaReader.Rx(array[0], array[1], table.v());
								flag = (array2.Length > 0);
								if (flag)
								{
									columnRef.SetAlias(array2[0].iK("other:originalName"));
								}
							}
						}
						catch (BigQueryException)
						{
						}
					}
					// Numbers are shared with select-item names: if a table alias is the first
					// invalid name it gets _evdefen_0, and the next invalid column name gets
					// _evdefen_1.
					flag = !QueryTranslator.IsValidIdentifier(table.y());
					if (flag)
					{
						columnRef.evdefenAlias = "_evdefen_" + this.evdefenNames.oo();
						this.evdefenNames.Add(table.y());
					}
					tables.IndexColumn(columnRef);
					flag = table.J();
					if (flag)
					{
						TableScope subqueryTables = new TableScope(null);
						// subqueryTables shares the outer schema map, so schemas registered so
						// far are kept.
						this.RegisterSubquery(table, tables, columns);
						flag = (tables == null);
						if (flag)
						{
							tables = new TableScope(null);
						}
						subqueryTables.schemas = tables.schemas;
						this.tableScopes.X(source, tables);
					}
					else
					{
						// The table's own project and dataset are combined with the defaults
						// through StringUtils.BP before the columns are read. Each column is
						// indexed by name with this reference as its source and added to a
						// TableSchema stored under StringUtils.ho of the table name.
						string text = StringUtils.BP(table.G(), this.defaultProjectId);
						string text2 = StringUtils.BP(table.D(), this.defaultDatasetId);
						ColumnRecord[] array3 = this.schemaReader.Re(text, text2, table.v());
						TableSchema schema = new TableSchema();
						for (int i = 0; i < array3.Length; i++)
						{
							ColumnRecord record = array3[i];
							columns.IndexColumn(new ColumnBinding(table, record.Q(), null, record));
							schema.b(record);
						}
						// When schema.I() holds, a single placeholder column named
						// ColumnInfoDataTypeNotSpecified is added before the schema is stored.
						flag = schema.I();
						if (flag)
						{
							schema.b(new ColumnRecord("ColumnInfoDataTypeNotSpecified", "ColumnInfoDataTypeNotSpecified"));
						}
						tables.schemas.X(StringUtils.ho(table.v()), schema);
					}
				}
			}
		}

		/// <summary>
		/// The subquery is registered with the current table scope as parent but no parent column
		/// scope, so its own column lookups do not see outer columns. Its output columns come from
		/// the leftmost branch of any chain of set operations. They are cloned onto the subquery
		/// reference and indexed in the outer column scope, so the outer query can resolve them by
		/// name.
		/// </summary>
		private void RegisterSubquery(DatasetReference table, TableScope tables, ColumnScope columns)
		{
			this.RegisterTable(table.m(), tables, null);
			QueryNode node = table.m();
			while (node is SetOpNode)
			{
				node = ((SetOpNode)node).O();
			}
			// Requires that the leftmost node received a ColumnScope during the RegisterTable call
			// above, as happens for QueryList nodes and for other sources that are not set
			// operations.
			ColumnScope scope = this.columnScopes.X((CommandSource)node);
			SetCursor<ColumnBinding> cursor = scope.GetColumns().N();
			try
			{
				while (cursor.MoveNext())
				{
					ColumnBinding current = cursor.Current;
					columns.IndexColumn(current.CloneFor(table));
				}
			}
			finally
			{
				bool flag = cursor != null;
				if (flag)
				{
					((IDisposable)cursor).Dispose();
				}
			}
		}
	}
}
