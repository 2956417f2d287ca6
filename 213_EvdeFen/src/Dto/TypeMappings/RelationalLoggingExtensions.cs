/*
 * Formats DbCommand parameters as text and logs them with the command through Entity Framework
 * Core's CommandExecuting event at Information level. Both public logging methods fetch one shared
 * event definition and skip all formatting when its warning behavior is Ignore. Each parameter is
 * rendered as a pipe-separated line. LogCommandWithRows takes parameter values from the rows of a
 * DataTable, one block per row. LogCommandParameters uses the values currently set on the
 * parameters.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Diagnostics;
using Microsoft.Extensions.Logging;
using System;
using System.Data;
using System.Data.Common;
using System.Text;
using System.Threading;

namespace Dto.TypeMappings
{
    internal static class RelationalLoggingExtensions
    {
        #region Command

        /// <summary>
        /// The placeholders are filled by position from the five arguments passed to the
        /// definition's Log call: the parameter text, the command type, the timeout, a newline and
        /// the trimmed command text.
        /// </summary>
        private static readonly string CommandExecuting = "Executing DbCommand [Parameters=[{parameters}], CommandType='{commandType}', CommandTimeout='{commandTimeout}']{newLine}{commandText}";

        /// <summary>
        /// Logs the <see cref="DbCommand"/> object that is about execute on the database.
        /// </summary>
        /// <param name="logger">The logger instance.</param>
        /// <param name="logSqlText">SQL text to log.</param>
        /// <param name="command">DB command.</param>
        public static void LogCommandWithRows(this IDiagnosticsLogger<DbLoggerCategory.Database.Command> logger, DataTable logSqlText, DbCommand command)
        {
            var definition = GetCommandEventDefinition(logger);
            var WarningBehavior = definition.WarningBehavior;
            var sb = new StringBuilder();
            // Row formatting is skipped entirely when the event is set to Ignore, so a large table
            // adds no formatting work in that case.
            if (WarningBehavior != WarningBehavior.Ignore)
            {
                for (int i = 0; i < logSqlText.Rows.Count; i++)
                {
                    var logSql = logSqlText.Rows[i];

                    // paramters values
                    var commandParameters = ResolveCommandParamtersToStr(command, logSql);

                    // Row blocks are separated by Environment.NewLine, while lines inside a block
                    // use "\r\n", so two rows of two parameters give four lines. An empty table
                    // logs an empty parameter list.
                    if (sb.Length > 0)
                    {
                        sb.Append(Environment.NewLine)
                          .Append(commandParameters);
                    }
                    else
                    {
                        sb.Append(commandParameters);
                    }
                }

                // log command.
                definition.Log(
                    logger,
                    sb.ToString(),
                    command.CommandType,
                    command.CommandTimeout,
                    System.Environment.NewLine,
                    command.CommandText.TrimEnd());
            }

        }

        /// <summary>
        /// Logs the <see cref="DbCommand"/> object that is about execute on the database.
        /// </summary>
        /// <param name="logger">The logger instance.</param>
        /// <param name="command">DB command.</param>
        public static void LogCommandParameters(this IDiagnosticsLogger<DbLoggerCategory.Database.Command> logger, DbCommand command)
        {
            var definition = GetCommandEventDefinition(logger);
            var WarningBehavior = definition.WarningBehavior;

            if (WarningBehavior != WarningBehavior.Ignore)
            {
                // paramters values
                var sb = new StringBuilder();

                // Uses each parameter's current Value and joins the lines with "\r\n", with no
                // separator after the last line.
                for (int i = 0; i < command.Parameters.Count; i++)
                {
                    sb.Append(LogParameter(command.Parameters[i], command.Parameters[i].Value));
                    if (i + 1 < command.Parameters.Count)
                    {
                        sb.Append("\r\n");
                    }
                }

                // log command.
                definition.Log(
                    logger,
                    sb.ToString(),
                    command.CommandType,
                    command.CommandTimeout,
                    System.Environment.NewLine,
                    command.CommandText.TrimEnd());
            }

        }

        /// <summary>
        /// Returns the definition cached on the logger's Definitions object and creates it on first
        /// use. LazyInitializer keeps a single stored instance even if threads race, though the
        /// factory may run more than once. The cast assumes Definitions derives from
        /// LoggingDefinitionsBase and throws otherwise.
        /// </summary>
        public static EventDefinition<string, CommandType, int, string, string> GetCommandEventDefinition(IDiagnosticsLogger logger)
        {
            var definition = ((LoggingDefinitionsBase)logger.Definitions).S;
            if (definition != null)
            {
                return (EventDefinition<string, CommandType, int, string, string>)definition;
            }

            return (EventDefinition<string, CommandType, int, string, string>)LazyInitializer.EnsureInitialized(ref ((LoggingDefinitionsBase)logger.Definitions).S,
                () => new EventDefinition<string, CommandType, int, string, string>(
                logger.Options,
                RelationalEventId.CommandExecuting,
                LogLevel.Information,
                "RelationalEventId.CommandExecuting",
                level => LoggerMessage.Define<string, CommandType, int, string, string>(
                    level,
                    RelationalEventId.CommandExecuting,
                    CommandExecuting)));
        }

        private static string ResolveCommandParamtersToStr(DbCommand command, DataRow logsqlRow)
        {
            var sb = new StringBuilder();
            var parameters = command.Parameters;
            for (int i = 0; i < parameters.Count; i++)
            {
                var parameter = parameters[i];

                // Looks up the row's value by parameter name, so every parameter name must be a
                // column of the row's table, or the DataRow indexer throws.
                string value = LogParameter(parameter, logsqlRow[parameter.ParameterName]);

                sb.Append(value);
                if (i + 1 < parameters.Count)
                {
                    sb.Append("\r\n");
                }
            }

            return sb.ToString();
        }

        private static string LogParameter(DbParameter parameter, object? value)
        {
            var sb = new StringBuilder();
            sb.Append(parameter.ParameterName)
                       .Append(" | ")
                       .Append(parameter.Direction)
                       .Append(" | ")
                       .Append(parameter.DbType.ToString())
                       .Append(" | ")
                       .Append(parameter.Size)
                       .Append(" | ");
            // Null and DBNull both render as an empty value, so an Input Int32 parameter "@id" of
            // size 0 with no value reads "@id | Input | Int32 | 0 | ".
            if (value == null
                || value == DBNull.Value)
            {
                sb.Append("");

            }
            else
            {
                sb.Append(value.ToString());

            }

            return sb.ToString();
        }
        #endregion

    }
}
