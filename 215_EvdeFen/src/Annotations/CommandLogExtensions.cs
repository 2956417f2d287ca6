/*
 * Writes EF Core "Executing DbCommand" log entries whose parameter section is built by hand. Both
 * public methods get one shared event definition from GetCommandExecutingDefinition and check its
 * warning behavior. They then format parameters through FormatParameter and hand the text to the
 * definition's Log call. LogCommandRows takes values from the rows of a DataTable, while
 * LogCommandParameters uses the values already set on the command.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Text;
using System.Threading;
using EvdeFen.EntityFrameworkCore.JSON;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Diagnostics;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace Annotations
{
  internal static class CommandLogExtensions
  {
    public static EventDefinition<string, CommandType, int, string, string> GetCommandExecutingDefinition(IDiagnosticsLogger logger)
    {
        EventDefinitionBase backingField = ((LoggingDefinitionsBase)logger.Definitions).H;
        if (backingField == null)
        {
            // EnsureInitialized stores the new definition into H only while it is still null, so
            // callers racing here share one instance; it logs at Information under
            // RelationalEventId.CommandExecuting using CommandExecutingMessage.
            backingField = LazyInitializer.EnsureInitialized(ref ((LoggingDefinitionsBase)logger.Definitions).H, () => new EventDefinition<string, CommandType, int, string, string>(logger.Options, RelationalEventId.CommandExecuting, LogLevel.Information, "RelationalEventId.CommandExecuting", (LogLevel level) => LoggerMessage.Define<string, CommandType, int, string, string>(level, RelationalEventId.CommandExecuting, CommandExecutingMessage)));
        }
        return (EventDefinition<string, CommandType, int, string, string>)backingField;
    }

    public static void LogCommandRows(this IDiagnosticsLogger<DbLoggerCategory.Database.Command> logger, DataTable p, DbCommand com)
    {
      EventDefinition<string, CommandType, int, string, string> c = GetCommandExecutingDefinition(logger);
      WarningBehavior warningBehavior = c.WarningBehavior;

      StringBuilder concatParams = new StringBuilder();

      // With WarningBehavior.Ignore nothing is formatted or logged, so the string building is
      // skipped.
      if (warningBehavior != WarningBehavior.Ignore)
      {
        for ( int i = 0; i < p.Rows.Count; i++)
        {
          DataRow r = p.Rows[i];
          String paramStr = FormatRowParameters(com, r);

          // Rows are separated by Environment.NewLine, while parameters inside a row are separated
          // by "\r\n"; an empty table logs an empty parameter list.
          if ( concatParams.Length > 0 )
          {
              concatParams.Append(Environment.NewLine).Append(paramStr);
          } else {
              concatParams.Append(paramStr);
          }
        }
        // Arguments fill the template placeholders in order: parameters, commandType,
        // commandTimeout, newLine, commandText.
        c.Log(logger, concatParams.ToString(), com.CommandType, com.CommandTimeout, Environment.NewLine, com.CommandText.TrimEnd());
      }
    }

    private static String FormatRowParameters(DbCommand com, DataRow r)
    {
       StringBuilder buf = new StringBuilder();
       DbParameterCollection pc = com.Parameters;

       for ( int i = 0; i < pc.Count; i++)
       {
         DbParameter p = pc[i];
         // Values are looked up by parameter name as row columns, so each parameter name must
         // match a column of the row's table or the DataRow indexer throws.
         String self = FormatParameter(p, r[p.ParameterName]);
         buf.Append(self);
         if ( ( i + 1 ) < pc.Count ) {
            buf.Append("\r\n");
         }
       }
       return buf.ToString();
    }

    private static String FormatParameter(DbParameter p, object val)
    {
      StringBuilder buf = new StringBuilder();
      buf.Append(p.ParameterName).Append(" | ").Append(p.Direction).Append(" | ").Append(p.DbType.ToString()).Append(" | ").Append( p.Size ).Append(" | ");
      // Null and DBNull print as nothing after the last separator, giving "@id | Input | Int32 | 0
      // | " instead of "@id | Input | Int32 | 0 | 5".
      if ( val == null || val == DBNull.Value )
      {
        buf.Append("");
      } else {
        buf.Append(val.ToString());
      }
      return buf.ToString();
    }

    public static void LogCommandParameters(this IDiagnosticsLogger<DbLoggerCategory.Database.Command> logger, DbCommand com)
    {
      EventDefinition<string, CommandType, int, string, string> c = GetCommandExecutingDefinition(logger);
      WarningBehavior warningBehavior = c.WarningBehavior;

      if (warningBehavior != WarningBehavior.Ignore)
      {
        StringBuilder concat = new StringBuilder();
        for ( int i = 0; i < com.Parameters.Count; i++)
        {
         concat.Append(FormatParameter(com.Parameters[i],com.Parameters[i].Value));
         if ( (i+1) < com.Parameters.Count)
         {
            concat.Append("\r\n");
         }
        }
        c.Log(logger, concat.ToString(), com.CommandType, com.CommandTimeout, Environment.NewLine, com.CommandText.TrimEnd());
      }
     }

    private static readonly string CommandExecutingMessage = "Executing DbCommand [Parameters=[{parameters}], CommandType='{commandType}', CommandTimeout='{commandTimeout}']{newLine}{commandText}";
  }
}
