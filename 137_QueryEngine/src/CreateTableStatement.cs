/*
 * Executes a CREATE TABLE query in one of two ways: it runs the query through the command factory,
 * or it fills the inputs of the "CreateUserTable.rsb" script and runs that script. ValidateQuery
 * must run before ExecuteCore because it sets the generateSchemaFiles flag that chooses between
 * them. Under CacheEnabled it also rejects CREATE, and CREATE SCHEMA when generating, if the
 * provider feature check fails. Either path can be followed by a schema-cache reset, whose failure
 * is logged and not rethrown.
 */
using System;

namespace QueryEngine
{
	internal sealed class CreateTableStatement : QueryCommandBase
	{
		/// <summary>
		/// Created by GetScriptFactory on first use and reused for later calls on the same
		/// statement.
		/// </summary>
		private ICommandFactory scriptFactory;

		protected internal override DataReader ExecuteCore()
		{
			DbRequest request;
			DataReader result;

			request = new DbRequest(CurrentQuery, Position, null, null);

			if (generateSchemaFiles)
			{
				result = CreateSchemaFile();
			}
			else
			{
				IExecutionSource source = GetCommandFactory();
				base.Statement = CreateStatement(source, request);
				result = GetCommandFactory().lu(base.Statement, Parameters, base.ExecutionMode);
			}

			// The reset runs only when Connection.iX with ConnectionOption.br is true. Its errors
			// are logged at level 3, so a CREATE that already ran still returns its result.
			if (Connection.iX(ConnectionOption.br, false))
			{
				try
				{
					this.ResetSchemaCache();
				}
				catch (Exception ex)
				{
					Connection.li("Resetting cache in CREATE TABLE statement is failed. Error: " + StringUtil.jE(ex), 3, "META", "Cache ");
				}
			}

			return result;
		}

		protected internal override void ValidateQuery()
		{
			base.ValidateQuery();
			if (CacheEnabled && !Connection.BF(ProviderFeature.A))
			{
				string _publicAPIName = "CreateTableStatement";
				string _message = "The provider does not allow the \"{0}\" operation.";
				object[] _messageArgs = new object[] { "CREATE" };

				throw ErrorFactory2.g(_publicAPIName, _message, _messageArgs);
			}

			string generateSetting = Connection.Dq("GenerateSchemaFiles");
			bool ignoreGenerate = Connection.iK("_ignore_generateschemafiles", false);
			// The flag is true only when StringUtil.AC accepts "OnCreate" against the
			// GenerateSchemaFiles setting and _ignore_generateschemafiles is not true. With the
			// ignore setting true, the query always goes straight to the command factory.
			generateSchemaFiles = StringUtil.AC("OnCreate", generateSetting) && !ignoreGenerate;

			if (generateSchemaFiles)
			{
				if (CacheEnabled && !Connection.BF(ProviderFeature.j))
				{
					string _publicAPIName = "CreateTableStatement";
					string _message = "The provider does not allow the \"{0}\" operation.";
					object[] _messageArgs = new object[] { "CREATE SCHEMA" };

					throw ErrorFactory2.g(_publicAPIName, _message, _messageArgs);
				}
			}
		}

		/// <summary>
		/// Defaults to false, so ExecuteCore runs the query directly unless ValidateQuery set the
		/// flag.
		/// </summary>
		private bool generateSchemaFiles = false;

		private DataReader CreateSchemaFile()
		{
			TableIdentifier createQuery;
			NodeList<ColumnDefinition> columns;
			ICommandFactory factory;
			Binding script;
			ItemBatch output;
			IDocumentEditor editor;
			RowPayload input;
			TableInfo table;
			ColumnDefinition column;
			ItemList<IDocumentNode> results;
			DataReader result;

			createQuery = CurrentQuery.k();
			columns = createQuery.M();

			factory = GetScriptFactory();
			script = factory.F("CreateUserTable.rsb");
			// When the script is not found, nothing is written, yet the QueryBuilder result built
			// with 0 is still returned below.
			if (script != null)
			{
				output = new ItemBatch();
				editor = factory.F(null, output);
				input = ((RowWrapper)editor.Na()).n();

				table = createQuery.fu();

				// CreateNotExist is passed as the text of createQuery.C(), made by concatenating
				// it with an empty string.
				input.Do("CreateNotExist", createQuery.C() + "");

				// Catalog and schema fall back to connection-level values when the table leaves
				// them empty as judged by StringUtil.wF.
				if (StringUtil.wF(table.I()))
				{
					input.Do("CatalogName", Connection.Dw());
				}
				else
				{
					input.Do("CatalogName", table.I());
				}

				if (StringUtil.wF(table.V()))
				{
					input.Do("SchemaName", Connection.DK());
				}
				else
				{
					input.Do("SchemaName", table.V());
				}

				input.Do("TableName", table.A());

				// Each column's attributes go into indexed inputs such as "ColumnNames#" at index
				// i, so all the arrays line up by column position. A null scale is sent as an
				// empty string.
				for (int i = 0; i < columns.fv(); i++)
				{
					column = columns.A(i);

					input.sf("ColumnNames#", column.Y, i);
					input.sf("ColumnDataTypes#", column.L, i);
					input.sf("ColumnSizes#", column.b, i);
					input.sf("ColumnScales#", column.I == null ? "" : column.I, i);
					input.sf("ColumnIsKeys#", column.e + "", i);
					input.sf("ColumnIsNulls#", column.g + "", i);
					input.sf("ColumnDefaults#", column.r, i);
					input.sf("ColumnAutoIncrements#", column.G, i);
				}

				input.Do("location", Connection.bR());

				factory.I(editor, script);
				results = output.TakeAll();
				int affectedTables = 0;

				// With no output items the count stays 0, and Connection.yJ is not called.
				if (results.CountItems() > 0)
				{
					affectedTables = StringUtil.Aq(results.GetAt(0).Gq("AffectedTables"), 0);
				}

				// yJ receives the table's own catalog and schema values, not the connection
				// fallbacks written to the script inputs.
				if (affectedTables > 0)
				{
					Connection.yJ(table.I(), table.V(), table.A());
				}
			}

			result = (new QueryBuilder(Connection, null)).x(0).R();
			return result;
		}

		private ICommandFactory GetScriptFactory()
		{
			if (scriptFactory == null)
			{
				scriptFactory = new ICommandFactory(Session, GetCommandFactory());
			}

			return scriptFactory;
		}
	}
}
