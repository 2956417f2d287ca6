/*
 * Provides a generic SQL provider over RealDbConnectionBase. Before delegating metadata lookups,
 * it normalizes identifier case according to connection settings. Catalog and schema listings are
 * deliberately empty. Copying rows turns off one option flag for one action. Temp-table creation
 * and merging validate their inputs, fetch the source columns, delegate the SQL to SqlStatements,
 * and wrap every failure in one provider-named exception. The provider name and identifier-case
 * behaviour both come from connection settings.
 */
using System;
using System.Data.Common;
using System.Linq;
using QueryEngine;

namespace QueryEngine
{
	internal class StandardDataProvider : RealDbConnectionBase
	{
		public StandardDataProvider(AdapterOptions options) : base(options)
		{
		}

		/// <summary>
		/// Quote options are applied to the driver only after the base open has run, using the
		/// current identifierCase.
		/// </summary>
		protected internal override void OpenConnection(bool flag)
		{
			base.OpenConnection(flag);
			this.driver.SetQuoteOptions(this.identifierCase);
		}

		/// <summary>
		/// Still ensures the connection is open and logs the call, but always returns an empty
		/// array. GetSchemas below does the same.
		/// </summary>
		public override TypeNameKey[] GetCatalogs()
		{
			this.EnsureOpened();
			this.LogFormatted(RealDbConnectionBase.InfoLogLevel, "Invoking getCatalogs()", null);
			TypeNameKey[] array = new TypeNameKey[0];
			return array;
		}

		public override NamedDescriptor[] GetSchemas(string text)
		{
			this.EnsureOpened();
			text = this.ChangeIdentifierCase(text);
			this.LogFormatted(RealDbConnectionBase.InfoLogLevel, "Invoking getSchemas({0})", new string[]
			{
				text
			});
			NamedDescriptor[] array = new NamedDescriptor[0];
			return array;
		}

		/// <summary>
		/// Case adjustment happens before delegation, so the base lookup sees names in the stored
		/// case.
		/// </summary>
		public override ColumnMetadata[] GetColumns(string text, string text2, string text3)
		{
			text = this.ChangeIdentifierCase(text);
			text2 = this.ChangeIdentifierCase(text2);
			text3 = this.ChangeIdentifierCase(text3);
			return base.GetColumns(text, text2, text3);
		}

		public override ColumnSpec[] GetIndexes(string text, string text2, string text3)
		{
			text = this.ChangeIdentifierCase(text);
			text2 = this.ChangeIdentifierCase(text2);
			text3 = this.ChangeIdentifierCase(text3);
			return base.GetIndexes(text, text2, text3);
		}

		public override ScanSettings[] GetProcedureParameters(string text, string text2, string text3)
		{
			text = this.ChangeIdentifierCase(text);
			text2 = this.ChangeIdentifierCase(text2);
			text3 = this.ChangeIdentifierCase(text3);
			return base.GetProcedureParameters(text, text2, text3);
		}

		/// <summary>
		/// Options are cloned before being changed. When action 1 is present and flag 32 is set,
		/// the AND with -33 (that is, ~32) clears only that bit; for example, Flags 37 becomes 5. A
		/// warning is logged each time this happens.
		/// </summary>
		public override AlterResult TransferRows(DbConnection2 connection, QueryField target, AlterOptions options)
		{
			AlterOptions effectiveOptions = options.Clone();
			if (effectiveOptions.HasAction(1))
			{
				if (effectiveOptions.HasOption(32))
				{
					effectiveOptions.Flags &= -33;
					this.WriteLog(RealDbConnectionBase.WarningLogLevel, "[" + this.GetUserConnectionId() + "|Q-Id]\t[SQL |Cache ] ", "The column data type alteration is disabled.", null);
				}
			}
			return base.TransferRows(connection, target, effectiveOptions);
		}

		public override QueryField CreateTempTableFrom(QueryField source, QueryField tempTable, bool flag, AlterOptions options)
		{
			// The target's third part has parentheses replaced with underscores, and every part is
			// case-adjusted, so the same target is used for the drop, the create and the returned
			// value.
			QueryField target = new QueryField(this.ChangeIdentifierCase(tempTable.GetSchemaName()), this.ChangeIdentifierCase(tempTable.GetTableName()), this.ChangeIdentifierCase(this.ReplaceParentheses(tempTable.GetColumnName())));
			// When flag is set, the temp table is dropped first. A failed drop is only logged, and
			// creation is still attempted.
			if (flag)
			{
				string text = this.GetTableQualifiedName(target);
				string text2 = StringUtil.Format("DROP TABLE IF EXISTS {0}", new object[]
				{
					text
				});
				SqlText statement = new SqlText(text2, null, CommandKind.DropTable);
				try
				{
					this.ExecuteAndRelease(new SessionContext(statement, 1), null, 0);
				}
				catch (Exception ex)
				{
					this.LogFormatted(RealDbConnectionBase.WarningLogLevel, "Unable to drop the temp table[{0}], error: {1}", new string[]
					{
						text,
						StringUtil.GetErrorMessage(ex)
					});
				}
			}
			try
			{
				// Missing names and an empty column list throw inside the try, so they surface
				// through the same wrapped exception as creation errors.
				if (source == null || StringUtil.IsNullOrEmpty(source.GetColumnName()) || target == null || StringUtil.IsNullOrEmpty(target.GetColumnName()))
				{
					throw new Exception("Lack of the original table name or temp table name.");
				}
				ColumnMetadata[] array = this.GetColumns(source.GetSchemaName(), source.GetTableName(), source.GetColumnName());
				if (array == null || array.Length < 1)
				{
					throw new Exception("Lack of the column information.");
				}
				SqlStatements.CreateTableWithColumns(this, target, array, null, null, options);
			}
			catch (Exception ex2)
			{
				throw ErrorMessages.CreateException(this.GetProviderName(), "Failed to create the temp table '{0}'. Error message: [{1}].", new object[]
				{
					(target == null) ? "" : target.GetQualifiedName(),
					StringUtil.GetErrorMessage(ex2)
				});
			}
			return target;
		}

		/// <summary>
		/// Validates both names before doing any work, then fetches the source columns and
		/// delegates the merge. Each failure path throws the same message template, filled with
		/// whatever names and error text are available at that point.
		/// </summary>
		public override void ExecuteMerge(QueryField source, QueryField tempTable, AlterOptions options)
		{
			if (source == null || StringUtil.IsNullOrEmpty(source.GetColumnName()) || tempTable == null || StringUtil.IsNullOrEmpty(tempTable.GetColumnName()))
			{
				throw ErrorMessages.CreateException(this.GetProviderName(), "Failed to merge temp table '{0}' to table '{1}'. Error message: [{2}].", new object[]
				{
					"UNKNOWN",
					"UNKNOWN",
					"Both the source table name and the temp table name are required."
				});
			}
			ColumnMetadata[] array = null;
			Exception ex = null;
			QueryField target = new QueryField(this.ChangeIdentifierCase(tempTable.GetSchemaName()), this.ChangeIdentifierCase(tempTable.GetTableName()), this.ChangeIdentifierCase(tempTable.GetColumnName()));
			try
			{
				array = this.GetColumns(source.GetSchemaName(), source.GetTableName(), source.GetColumnName());
			}
			catch (Exception ex2)
			{
				ex = ex2;
			}
			finally
			{
				// Runs whether or not GetColumns threw. A thrown error leaves array null, so this
				// reports the caught message; an empty but successful lookup reports the generic
				// text instead.
				if (array == null || array.Length == 0)
				{
					string text = "Failed to retrieve the source table schema";
					throw ErrorMessages.CreateException(this.GetProviderName(), "Failed to merge temp table '{0}' to table '{1}'. Error message: [{2}].", new object[]
					{
						source.GetQualifiedName(),
						this.GetTableQualifiedName(target),
						(ex != null) ? StringUtil.GetErrorMessage(ex) : text
					});
				}
			}
			try
			{
				// Merge failures are rewrapped with the source and target qualified names.
				SqlStatements.ExecuteMerge(this, source, array, target, options);
			}
			catch (Exception ex3)
			{
				throw ErrorMessages.CreateException(this.GetProviderName(), "Failed to merge temp table '{0}' to table '{1}'. Error message: [{2}].", new object[]
				{
					source.GetQualifiedName(),
					this.GetTableQualifiedName(target),
					StringUtil.GetErrorMessage(ex3)
				});
			}
		}

		/// <summary>
		/// A null or empty "providername" setting falls back to "SQLStandardDriver".
		/// </summary>
		protected internal override string GetProviderName()
		{
			string text = this.GetConnectionSetting("providername");
			if (StringUtil.IsNullOrEmpty(text))
			{
				return "SQLStandardDriver";
			}
			return text;
		}
		
		/// <summary>
		/// The adapter is resolved from the text argument alone; text2 and properties are ignored.
		/// </summary>
		protected internal override DataProviderBase CreateDriver(string text, string text2, SynchronizedTable<string, string> properties)
		{
			return DataProviderBase.GetAdapterForProvider(text);
		}
		
		protected internal override DdlTypeRewriter CreateMetaDataFormat()
		{
			DdlTypeRewriter rewriter = null;
			return rewriter;
		}
		
		protected internal override string BuildConnectionString(SynchronizedTable<string, string> properties)
		{
			return null;
		}
		
		protected internal override object ConvertValue(object obj, int n0, int n1)
		{
			if (obj is DateTimeValue)
			{
				return RealDbConnectionBase.GetTimeSpanOrDate((DateTimeValue)obj, this.storeGmtDateTime);
			}
			return base.ConvertValue(obj, n0, n1);
		}
		
		/// <summary>
		/// The two case settings are parsed with false as the fallback, so a missing setting leaves
		/// both lower-case and upper-case storage turned off.
		/// </summary>
		protected internal override ReplacementTemplate CreateIdentifierCase()
		{
			ReplacementTemplate template = base.CreateIdentifierCase().Clone();
			string text = this.GetConnectionSetting("storeslowercaseidentifiers");
			string text2 = this.GetConnectionSetting("storesuppercaseidentifiers");
			template.SetStoresLowerCase(StringUtil.ToBoolean(text, false));
			template.SetStoresUpperCase(StringUtil.ToBoolean(text2, false));
			return template;
		}
		
		/// <summary>
		/// Replaces each '(' and ')' with '_', for example "a(b)" becomes "a_b_". Null or empty
		/// input is returned as is.
		/// </summary>
		private string ReplaceParentheses(string text)
		{
			if (!StringUtil.IsNullOrEmpty(text))
			{
				TextBuilder builder = new TextBuilder();
				for (int i = 0; i < text.Length; i++)
				{
					char c = text[i];
					if (c == '(' || c == ')')
					{
						builder.Append('_');
					}
					else
					{
						builder.Append(c);
					}
				}
				return builder.ToString();
			}
			return text;
		}
	}
}
