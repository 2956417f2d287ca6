/*
 * Reads catalog, schema and table names from the request context and asks the connection for the
 * entries of that table. For each entry whose AllowBatch() is true, it sets a fixed set of index
 * fields on the context, with IsKey and IsUnique set to "true" and IndexType set to 3, then calls
 * Oh(). Any exception is rethrown as a DetailedException tagged "Core", with the original as its
 * inner exception.
 */
using System;

namespace DataProvider
{
	internal class IndexMetadataProvider : IIdentified
	{
		private RequestContext context;
		private ConnectionContext connection;
		internal static char[] nameSeparators;

		public string GetIdentifier()
		{
			// Always returns null.
			string result = null;
			return result;
		}

		public void Accept(RequestContext Ask)
		{
			this.context = Ask;
			// The connection must be stored in the context under "connection"; if it is another
			// type, the cast throws and the catch block wraps that error.
			this.connection = (ConnectionContext)Ask.Lk("connection");
			string catalog = this.context.La("catalogName");
			string schema = this.context.La("schemaName");
			string table = this.context.La("tableName");
			try
			{
				ColumnOptions result = new ColumnOptions();
				ConnectionSettings5[] array = this.connection.GetColumnsForTable(catalog, schema, table, result);
				for (int i = 0; i < array.Length; i++)
				{
					ConnectionSettings5 index = array[i];
					bool flag = index.AllowBatch();
					if (flag)
					{
						this.context.hS("IndexName", ConnectionHelper.BuildIndexName(index));
						this.context.hS("ColumnName", index.GetPassword());
						this.context.hS("BaseCatalogName", index.GetHost());
						this.context.hS("BaseSchemaName", index.GetDatabase());
						this.context.hS("TableName", index.GetUsername());
						this.context.hS("IsKey", "true");
						this.context.hS("IsUnique", "true");
						this.context.hS("IndexType", 3.ToString());
						// Oh() runs once per accepted entry, after all of that entry's fields are
						// set.
						this.context.Oh();
					}
				}
			}
			catch (Exception ex)
			{
				throw new DetailedException("Core", StringUtil.xB(ex), ex);
			}
		}

		public IndexMetadataProvider()
		{
		}
	}
}
