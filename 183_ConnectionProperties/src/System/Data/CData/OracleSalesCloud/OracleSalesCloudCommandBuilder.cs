/*
 * Generates ADO.NET insert, update and delete commands for the provider as a DbCommandBuilder
 * subclass. Quote characters come from provider configuration, and identifiers are escaped with
 * backslashes. Parameters are named with "@", and typed wrappers sit over the base Get*Command
 * methods. Schema for the generated commands comes from running the source command in schema-only
 * mode. RowUpdating events from the attached adapter are forwarded to the base handler, and the
 * static DeriveParameters fills a command's parameters.
 */
using System;
using System.Data;
using System.Data.Common;
using ConnectionProperties;

namespace System.Data.CData.OracleSalesCloud {
public class OracleSalesCloudCommandBuilder : DbCommandBuilder {


    public OracleSalesCloudCommandBuilder()
    {
        // Prefix and suffix are read from the provider's string table, with brackets as the
        // fallback; QuoteIdentifier wraps identifiers in them.
        QuotePrefix = ProviderConfiguration.StringTable.GetValue(ProviderOption.QuotePrefix, "[");
        QuoteSuffix = ProviderConfiguration.StringTable.GetValue(ProviderOption.QuoteSuffix, "]");
    }

    /// <summary>
    /// Chains to the parameterless constructor so the quote characters are set before the adapter
    /// is attached.
    /// </summary>
    public OracleSalesCloudCommandBuilder(OracleSalesCloudDataAdapter dataAdapter) : this()
    {
        DataAdapter = dataAdapter;
    }


    public static void DeriveParameters(OracleSalesCloudCommand command)
    {
        if (command == null) {
            throw ErrorMessages.WrapException(new ArgumentNullException("command"));
        }

        try
        {
            command.FillDeriveParameters();
        }
        catch (OutOfMemoryException)
        {
            // A failed parameter read leaves the connection unusable, so an open connection is
            // closed; the exception is then rethrown.
            if (command != null && command.Connection != null && command.Connection.State == ConnectionState.Open)
            {
              command.Connection.Close();
            }
            // A bare throw rethrows the original exception with its stack trace after the
            // connection is closed.
            throw;
        }
        catch (StackOverflowException)
        {
            if (command != null && command.Connection != null && command.Connection.State == ConnectionState.Open)
            {
              command.Connection.Close();
            }
            throw;
        }
    }

    protected override void ApplyParameterInfo(DbParameter parameter, DataRow dataRow, StatementType statementType, bool whereClause)
    {
    }

    public override String QuoteIdentifier(String unquoted)
    {
        // Backslashes are escaped first, so the backslashes added before brackets are not doubled
        // again; for example a]b becomes a\]b, and with the default quote characters the result is
        // [a\]b].
        unquoted = unquoted.Replace("\\", "\\\\")
              .Replace("[", "\\[")
              .Replace("]", "\\]");
        String quoted = QuotePrefix + unquoted + QuoteSuffix;
        return quoted;
    }
          public override string UnquoteIdentifier(string quoted)
          {
              if (string.IsNullOrEmpty(quoted))
              {
                  return quoted;
              }
              // Only text starting with '[' is unquoted, and all other text is returned unchanged.
              // Unquoting reverses QuoteIdentifier: [a\]b] loses its outer characters to become
              // a\]b, then unescapes to a]b.
              if (quoted[0] == '[')
              {
                  // Remove the opening and closing brackets
                  quoted = quoted.Substring(1, quoted.Length - 2);

                  // Unescape the identifiers
                  quoted = quoted.Replace(@"\[", "[")
              .Replace(@"\]", "]")
              .Replace(@"\\", @"\");
              }
              return quoted;
          }
    /// <summary>
    /// Hides the base property with one typed to the provider's adapter; both accessors go through
    /// the base property, so the base builder still tracks the adapter.
    /// </summary>
    public new OracleSalesCloudDataAdapter DataAdapter {
        get {
            return ((OracleSalesCloudDataAdapter)base.DataAdapter);
        }
        set {
            base.DataAdapter = (DbDataAdapter)value;
        }
    }
      /// <summary>
      /// Each of these wrappers casts the command generated by the base builder to the provider's
      /// command type.
      /// </summary>
      public new OracleSalesCloudCommand GetDeleteCommand()
      {
          return (OracleSalesCloudCommand)base.GetDeleteCommand();
      }
      public new OracleSalesCloudCommand GetDeleteCommand(bool useColumnsForParameterNames)
      {
          return (OracleSalesCloudCommand)base.GetDeleteCommand(useColumnsForParameterNames);
      }
      public new OracleSalesCloudCommand GetInsertCommand()
      {
          return (OracleSalesCloudCommand)base.GetInsertCommand();
      }
      public new OracleSalesCloudCommand GetInsertCommand(bool useColumnsForParameterNames)
      {
          return (OracleSalesCloudCommand)base.GetInsertCommand(useColumnsForParameterNames);
      }
    protected override string GetParameterName(int ordinal)
    {
        return "@p" + ordinal;
    }

    protected override string GetParameterName(string name)
    {
        return "@" + name;
    }

    protected override string GetParameterPlaceholder(int ordinal)
    {
        return GetParameterName(ordinal);
    }
           protected override DataTable GetSchemaTable(System.Data.Common.DbCommand srcCommand)
           {
               // SchemaOnly with KeyInfo returns column and key metadata without reading rows; the
               // finally block closes the reader even if GetSchemaTable throws.
               IDataReader reader = srcCommand.ExecuteReader(CommandBehavior.SchemaOnly | CommandBehavior.KeyInfo);
               try
              {
                return reader.GetSchemaTable();
              }
              finally
              {
                reader.Close();
              }
          }
      public new OracleSalesCloudCommand GetUpdateCommand()
      {
          return (OracleSalesCloudCommand)base.GetUpdateCommand();
      }
      public new OracleSalesCloudCommand GetUpdateCommand(bool useColumnsForParameterNames)
      {
          return (OracleSalesCloudCommand)base.GetUpdateCommand(useColumnsForParameterNames);
      }

    protected override void SetRowUpdatingHandler(DbDataAdapter adapter)
    {
        // When the given adapter is the current DataAdapter the handler is removed; for any other
        // adapter it is added.
        if (ReferenceEquals(adapter, DataAdapter))
        {
            ((OracleSalesCloudDataAdapter)adapter).RowUpdating -= OnRowUpdatingHandler;
        }
        else
        {
            ((OracleSalesCloudDataAdapter)adapter).RowUpdating += OnRowUpdatingHandler;
        }
    }

    void OnRowUpdatingHandler(object sender, RowUpdatingEventArgs e)
    {
        // The base RowUpdatingHandler uses the event arguments to supply the generated command for
        // the row being updated.
        RowUpdatingHandler(e);
    }

    
    /// <summary>
    /// Only the getter is overridden, and it returns OverwriteChanges in every case.
    /// </summary>
    public override  ConflictOption ConflictOption {
        get {
            return ConflictOption.OverwriteChanges;
        }
    }
}
}
