/*
 * Executes Entity Framework Core modification commands through an ADO.NET provider that a subclass
 * supplies, rebuilding the generated INSERT, UPDATE and DELETE text for the dialect named by
 * dialectName or looked up from the connection. TryAddCommand gathers commands into the shared
 * commands list, taking only those that fit under batchSizeLimit and match the first command on
 * table, schema, and written and read columns. Execute runs a lone command directly, or fills a
 * DataTable with one row per command and sends it through a data adapter whose insert command is
 * built from the first command. When result rows are expected, ReloadAffectedRow queries each row
 * again to propagate database values, and a count mismatch raises DbUpdateConcurrencyException.
 */
using System.Data;
using System.Data.Common;
using System.Text;
using EvdeFen.Sql;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Diagnostics;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Storage;
using Microsoft.EntityFrameworkCore.Update;

namespace Dto.TypeMappings;

// https://learn.microsoft.com/en-us/dotnet/api/microsoft.entityframeworkcore.update.modificationcommandbatch
public abstract class AffectedCountBatch
    : AffectedCountModificationCommandBatch
{
    /// <summary>
    /// Gets the maximum number of commands in a batch.
    /// </summary>
    private readonly int batchSizeLimit;
    
    /// <summary>
    /// Holds the parameter total that CountParameters gives for the most recently accepted command;
    /// each successful TryAddCommand replaces it rather than adding to it.
    /// </summary>
    private int parameterCount;
    
    #pragma warning disable IDE0052, IDE0032
    /// <summary>
    /// Static, so it is shared by every batch instance; when null or empty, Execute asks
    /// ConfigHelper for the dialect of the current connection on each call.
    /// </summary>
    private static string dialectName;
    
    private IRelationalCommandBuilderFactory commandBuilderFactory;
    /// <summary>
    /// Returned by GetCommandLogger and used only to log the parameters of the command that Execute
    /// builds.
    /// </summary>
    private readonly IDiagnosticsLogger<DbLoggerCategory.Database.Command> commandLogger;
    /// <summary>
    /// Accepted commands in the order they were added; Execute reads ResultSetMappings with the
    /// same index it uses here, and passes that index to the SQL generator as the command position.
    /// </summary>
    private List<IReadOnlyModificationCommand> commands;

    internal static char[] nameSeparators;
    
    /// <summary>
    /// Gets the underlying DbProviderFactory for the ADO.NET provider.
    /// </summary>
    protected abstract DbProviderFactory GetProviderFactory();
    
    /// <summary>
    /// Gets the diagnostics logger to use when logging SQL commands.
    /// </summary>
    /// <value>
    /// The diagnostics logger to use when logging SQL commands.
    /// </value>
    private IDiagnosticsLogger<DbLoggerCategory.Database.Command> GetCommandLogger()
    {
        return this.commandLogger;
    }
    
    /// <summary>
    /// A single command runs with its values bound directly. Several commands share one
    /// parameterized command and are sent as DataTable rows. In both paths the row check depends
    /// only on the first command's result-set mapping.
    /// </summary>
    public override void Execute(IRelationalConnection c)
    {
        // An empty batch returns before any SQL is generated or any connection is used.
        if (commands.Count == 0)
        {
            return;
        }
        // The resolved name becomes the asPrefix given to RewriteForDialect; with dialectName
        // empty, the connection decides the dialect.
        string text = String.IsNullOrEmpty(dialectName) ? ConfigHelper.GetDialect(c.DbConnection) : dialectName;
        var flag = false;
        if (commands.Count == 1)
        {
            var obj = CreateDbCommand(c, this.UpdateSqlGenerator, commands[0], 0, text);
            // Passing true makes AddParameters assign values now, because this command runs
            // exactly once.
            AddParameters(commands[0], obj, true);
            RelationalLoggingExtensions.LogCommandParameters(GetCommandLogger(), obj);
            var num = obj.ExecuteNonQuery();
            // HasFlag with the combined value is true only when both HasResultRow and
            // LastInResultSet are set.
            flag = this.ResultSetMappings[0].HasFlag(ResultSetMapping.HasResultRow | ResultSetMapping.LastInResultSet);
            if (flag)
            {
                // num is the provider's affected-row count; ValidateRowsAffected throws when
                // reloading the row gives a different count.
                ValidateRowsAffected(c, commands[0], num);
                return;
            }
        }
        else
        {
            // Columns are named after each parameter's SourceColumn, so the adapter can match
            // every row cell to its parameter.
            var dataTable = new DataTable();
            var dataAdapter = GetProviderFactory().CreateDataAdapter();
            // The ordinal map is built once from the first command and reused for every later
            // command, whose ColumnModifications are read at the same positions.
            int[]? array = null;
            for (var i = 0; i < commands.Count; i++)
            {
                DataRow dataRow;
                if (i == 0)
                {
                    var obj2 = CreateDbCommand(c, UpdateSqlGenerator, commands[i], i, text);
                    // Passing false leaves parameter values unset; the adapter fills them from
                    // each row through SourceColumn.
                    array = AddParameters(commands[i], obj2, false);
                    RelationalLoggingExtensions.LogCommandParameters(GetCommandLogger(), obj2);
                    foreach (var obj3 in obj2.Parameters)
                    {
                        var dbParameter = (DbParameter)obj3;
                        // Columns are added in parameter order, so a column index equals the
                        // parameter ordinal stored in array.
                        dataTable.Columns.Add(new DataColumn(dbParameter.SourceColumn));
                    }
                    // Rows added through Rows.Add are in the Added state, so DbDataAdapter.Update
                    // runs InsertCommand for every row, whatever the SQL of the first command
                    // actually does.
                    dataAdapter.InsertCommand = obj2;
                    flag = ResultSetMappings[i].HasFlag(ResultSetMapping.HasResultRow | ResultSetMapping.LastInResultSet);
                }
                dataRow = dataTable.NewRow();
                // Example: modifications [Id read-only, Name written, Version concurrency token
                // with current and original values] give array [-1, 0, 1]. Name fills column 0,
                // Version's current value column 1, and its original value column 2.
                for (var j = 0; j < array.Length; j++)
                {
                    var num2 = array[j];
                    // A value of -1 marks a column that neither writes nor serves as a condition,
                    // so it has no parameter.
                    if (num2 != -1)
                    {
                        var columnModification = commands[i].ColumnModifications[j];
                        if (columnModification.UseCurrentValueParameter)
                        {
                            // Nulls are stored as DBNull.Value, which the adapter sends as a
                            // database null.
                            dataRow[num2] = columnModification.Value ?? DBNull.Value;
                            if (columnModification.Property.IsConcurrencyToken
                                && columnModification.UseOriginalValueParameter)
                            {
                                // The original value goes in the next column, the one
                                // AddParameters created directly after the current-value parameter
                                // for the token.
                                dataRow[num2 + 1] = columnModification.OriginalValue ?? DBNull.Value;
                            }
                        }
                        else
                        {
                            // Columns without a current-value parameter, such as condition-only
                            // keys, take their original value.
                            dataRow[num2] = columnModification.OriginalValue ?? DBNull.Value;
                        }
                    }
                }
                dataTable.Rows.Add(dataRow);
            }
            // num3 is the adapter's count of rows it reports as processed across the whole
            // DataTable.
            var num3 = dataAdapter.Update(dataTable);
            if (flag)
            {
                // ReloadAffectedRow gives 0 or 1 per command, so num4 ranges from 0 to
                // commands.Count.
                var num4 = 0;
                for (var k = 0; k < commands.Count; k++)
                {
                    num4 += this.ReloadAffectedRow(c, commands[k]);
                }
                // Example: three commands, the adapter reports 3, and one reload finds nothing, so
                // 3 versus 2 throws with the entries of all commands.
                if (num3 != num4)
                {
                    throw new DbUpdateConcurrencyException(RelationalStrings.UpdateConcurrencyException((object)num3, (object)num4), AggregateEntries(commands));
                }
            }
        }
    }

    /// <returns>
    /// A Task.
    /// </returns>
    public override async Task ExecuteAsync(
        IRelationalConnection c, CancellationToken a = default(CancellationToken))
    {
        // Runs the synchronous Execute on a thread-pool task through ExecuteOnThreadPoolAsync,
        // which receives its default token.
        await ExecuteOnThreadPoolAsync(c);
    }

    /// <summary>
    /// Returning false leaves the command out of this batch; the batch size, the compatibility with
    /// the first command and the base class all get a veto.
    /// </summary>
    public override bool TryAddCommand(
        IReadOnlyModificationCommand c)
    {
        if (commands.Count >= batchSizeLimit)
        {
            return false;
        }
        // The first accepted command is the reference that every later command must match.
        if (commands.Count > 0 && !AreCompatible(commands[0], c))
        {
            return false;
        }
        this.parameterCount = CountParameters(c);
        // The command is added before the base call and removed when the base rejects it, so
        // commands ends up with only what the base class also took.
        commands.Add(c);
        if (!base.TryAddCommand(c))
        {
            commands.RemoveAt(commands.Count - 1);
            return false;
        }
        return true;
    }

    /// <summary>
    /// Gets the maximum number of commands per batch of SQL operations.
    /// </summary>
    protected override int MaxBatchSize => batchSizeLimit;

    /// <returns>
    /// A Task.
    /// </returns>
    protected Task ExecuteOnThreadPoolAsync(
        IRelationalConnection conn, CancellationToken c = default)
    {
        // The completion source carries the outcome of the scheduled work over to the task
        // returned to the caller.
        var a = new TaskCompletionSource<bool>();
        var e = default(CancellationTokenRegistration);
        // A token that is already cancelled completes the returned task as cancelled at once. The
        // work below is still scheduled, and the later TrySet calls then have no effect.
        if (c.CanBeCanceled && c.IsCancellationRequested)
        {
            a.SetCanceled();
        }
        try
        {
            // StartNew gets CancellationToken.None, so the scheduled Execute itself cannot be
            // cancelled by the caller's token.
            Task.Factory.StartNew(delegate
            {
                Execute(conn);
            }, CancellationToken.None).ContinueWith(delegate (Task t)
            {
                e.Dispose();
                if (t.IsFaulted)
                {
                    // Unwrapping the first inner exception lets callers see, for example,
                    // DbUpdateConcurrencyException instead of an AggregateException.
                    Exception innerException = t.Exception.InnerException;
                    a.TrySetException(innerException);
                }
                else
                {
                    if (t.IsCanceled)
                    {
                        a.TrySetCanceled();
                    }
                    else
                    {
                        a.TrySetResult(true);
                    }
                }
            }, TaskScheduler.Default);
            return a.Task;
        }
        catch (Exception exception)
        {
            // A failure while scheduling surfaces through the returned task instead of being
            // thrown to the caller.
            a.TrySetException(exception);
            return a.Task;
        }
    }
    
    /// <summary>
    /// Reads at most one row: an empty reader gives 0. Otherwise the reader is wrapped so the
    /// command can copy the row's values, such as generated keys, into its entries, and the method
    /// gives 1.
    /// </summary>
    private int ReadResultRow(IRelationalConnection c,
        DbCommand d, DbDataReader f, IReadOnlyModificationCommand g)
    {
        if (!f.Read())
        {
            return 0;
        }
        var relationalDataReader = new RelationalDataReader();
        // A default command id and a null logger are passed, so this wrapped read is not logged.
        relationalDataReader.Initialize(
            c, d, f, default, null);
        g.PropagateResults(relationalDataReader);
        return 1;
    }

    /// <summary>
    /// Returns 1 when the row can be found again and its values propagated, or when nothing has to
    /// be read back; otherwise it returns 0.
    /// </summary>
    private int ReloadAffectedRow(IRelationalConnection b,
        IReadOnlyModificationCommand c)
    {
        var dbConnection = b.DbConnection;

        var modifications = c.ColumnModifications.Where(
            (IColumnModification o) => o.IsRead).ToList();

        var num = 0;
        
        if (modifications.Count == 0)
        {
            // With no columns to read back, the command counts as one affected row and no query
            // runs.
            num = 1;
        }
        else
        {
            // Key columns identify the row; without any, written columns that the database never
            // generates are used instead.
            var list = c.ColumnModifications.Where(
                (IColumnModification o) => o.IsKey).ToList();

            if (list.Count == 0)
            {
                list = c.ColumnModifications.Where(
                    (IColumnModification o) =>
                    o.IsWrite && o.Property.ValueGenerated == ValueGenerated.Never).ToList();
            }

            var sqlCollection = new SqlCollection<SqlColumn>();

            foreach (var iColumnModification in list)
            {
                SqlColumn sqlColumn
                  = new SqlGeneralColumn(
                        ((ColumnModification)iColumnModification).ColumnName
                    );
                sqlCollection.Add(sqlColumn);
            }

            // Builds a SELECT that lists the identifying columns from the command's table, for
            // reading their current values.
            var sqlBuilder = EvdeFen.Sql.SqlBuilder.CreateBuilder();
            sqlBuilder.SetStatement(
                new SqlSelectStatement(null));
            sqlBuilder.SetSelectOptionsPart(
                false, true);
            sqlBuilder.SetColumns(sqlCollection);
            sqlBuilder.SetTable(
                SqlTable.CreateBuilder(c.TableName).Build());

            #pragma warning disable CA1416
                var dbCommand = dbConnection.CreateCommand();
            dbCommand.CommandText = sqlBuilder.Build();
            dbCommand.CommandType = System.Data.CommandType.Text;
            var dbDataReader = dbCommand.ExecuteReader();

            var dictionary
                = new Dictionary<string, object>();

            var list2 = c.ColumnModifications.Where(
                (IColumnModification o) => o.IsKey).ToList();

            // Only the first returned row is used; its non-null key values are kept by column name
            // for the next query.
            if (dbDataReader.Read())
            {
                foreach (var iColumnModification2 in list2)
                {
                    var columnModification = (ColumnModification)iColumnModification2;
                    var value = dbDataReader.GetValue(
                        columnModification.ColumnName
                    );

                    if (value != null && value != DBNull.Value)
                    {
                        dictionary.Add(columnModification.ColumnName, value);
                    }
                }
            }
            dbDataReader.Dispose();
            dbCommand.Dispose();
            // The cast requires the update SQL generator to be a ScopedIdentityUpdateSqlGenerator;
            // any other generator throws InvalidCastException here.
            var sb = new StringBuilder();
            ((ScopedIdentityUpdateSqlGenerator)UpdateSqlGenerator).AppendSelectStatement(sb, c);

            dbCommand = b.DbConnection.CreateCommand();
            dbCommand.CommandText = sb.ToString();
            // Read columns take the values captured above and stay unset when none was captured;
            // the other columns take the command's original or current value.
            foreach (var iColumnModification3 in list)
            {
                var ColumnModification = (ColumnModification)iColumnModification3;
                var dbParameter = dbCommand.CreateParameter();
                if (ColumnModification.IsRead)
                {
                    dbParameter.ParameterName = ColumnModification.ColumnName;
                    if (dictionary.ContainsKey(ColumnModification.ColumnName))
                    {
                        dbParameter.Value = dictionary[ColumnModification.ColumnName];
                    }
                }
                else
                {
                    dbParameter.ParameterName = ColumnModification.UseOriginalValueParameter ?
                        ColumnModification.OriginalParameterName : ColumnModification.ParameterName;
                    if (ColumnModification.UseOriginalValueParameter)
                    {
                        dbParameter.Value = ColumnModification.OriginalValue;
                    }
                    else
                    {
                        dbParameter.Value = ColumnModification.Value;
                    }
                }
                dbCommand.Parameters.Add(dbParameter);
            }

            using (var dbDataReader2 = dbCommand.ExecuteReader())
            {
                // The second query decides the result: 1 when it returned a row whose values were
                // propagated.
                num = this.ReadResultRow(b, dbCommand, dbDataReader2, c);
            }
            dbCommand.Dispose();

            // Fallback: when nothing was found and the command has key columns, the row is looked
            // up with AppendSelectWithOrder, using parameters from every written column.
            if (num == 0 && list2.Count != 0)
            {
                var sb2 = new StringBuilder();
                ((ScopedIdentityUpdateSqlGenerator)UpdateSqlGenerator).AppendSelectWithOrder(sb2, c);
                dbCommand = b.DbConnection.CreateCommand();
                dbCommand.Parameters.Clear();
                var list3 = c.ColumnModifications.Where(
                    (IColumnModification o) => o.IsWrite).ToList();

                for (var j = 0; j < list3.Count; j++)
                {
                    var dbParameter2 = dbCommand.CreateParameter();
                    dbParameter2.ParameterName = list3[j].ParameterName;
                    if (list3[j].UseCurrentValueParameter)
                    {
                        dbParameter2.Value = list3[j].Value;
                    }
                    // When both flags are set, the original value wins because it is assigned
                    // last.
                    if (list3[j].UseOriginalValueParameter)
                    {
                        dbParameter2.Value = list3[j].OriginalValue;
                    }
                    dbCommand.Parameters.Add(dbParameter2);
                }
                dbCommand.CommandText = sb2.ToString();
                using (var dbDataReader3 = dbCommand.ExecuteReader())
                {
                    num = this.ReadResultRow(b, dbCommand, dbDataReader3, c);
                }
                dbCommand.Dispose();
            }
            #pragma warning restore CA1416
        }
        return num;
    }
    
    /// <summary>
    /// Compares the reloaded count, 0 or 1, with the provider-reported count f. For example, f = 1
    /// with the row found passes, and f = 0 throws.
    /// </summary>
    private void ValidateRowsAffected(IRelationalConnection c,
        IReadOnlyModificationCommand d, int f)
    {
        var num = this.ReloadAffectedRow(c, d);
        if (num != f)
        {
            throw new DbUpdateConcurrencyException(
                RelationalStrings.UpdateConcurrencyException(commands.Count, num),
                AggregateEntries(commands));
        }
    }

    /// <summary>
    /// g is the command's position in the batch and goes to the generator. The generated text is
    /// then parsed and rebuilt for asPrefix before it becomes CommandText.
    /// </summary>
    private static DbCommand CreateDbCommand(
        IRelationalConnection c, IUpdateSqlGenerator d,
        IReadOnlyModificationCommand f, int g, string asPrefix)
    {
        var dbCommand = c.DbConnection.CreateCommand();
        dbCommand.CommandType = System.Data.CommandType.Text;

        var stringBuilder = new StringBuilder();
        
        // Only Added, Modified and Deleted commands produce SQL; any other state throws
        // NotSupportedException. The generator's out flag is not used.
        switch (f.EntityState)
        {
            case EntityState.Added:
                d.AppendInsertOperation(stringBuilder, f, g, out var flag);
                dbCommand.CommandText = RewriteForDialect(stringBuilder, asPrefix);
                break;
            
            case EntityState.Modified:
                d.AppendUpdateOperation(stringBuilder, f, g, out flag);
                dbCommand.CommandText = RewriteForDialect(stringBuilder, asPrefix);
                break;

            case EntityState.Deleted:
                d.AppendDeleteOperation(stringBuilder, f, g, out flag);
                dbCommand.CommandText = RewriteForDialect(stringBuilder, asPrefix);
                break;
                
            default:
                throw new NotSupportedException(
                    "Does not support this EntityState in EFCore: "
                        + f.EntityState.ToString() + ".");
        }
        return dbCommand;
    }
    
    /// <summary>
    /// When f is true, values are bound at once; when false, only names and SourceColumn are set,
    /// so values can come from DataTable rows later.
    /// </summary>
    private int[] AddParameters(IReadOnlyModificationCommand c,
        DbCommand d, bool f)
    {
        // Each entry is either the parameter ordinal for that column modification or -1. When a
        // concurrency token adds two parameters, the entry is the first and the original follows.
        var array = new int[c.ColumnModifications.Count];
        var num = 0;
        for (var i = 0; i < c.ColumnModifications.Count; i++)
        {
            var columnModification = c.ColumnModifications[i];
            // Only written or condition columns get parameters; all other columns map to -1.
            if (columnModification.IsWrite || columnModification.IsCondition)
            {
                if (columnModification.Property.IsConcurrencyToken)
                {
                    if (columnModification.UseCurrentValueParameter)
                    {
                        var dbParameter = d.CreateParameter();
                        dbParameter.ParameterName = columnModification.ParameterName;
                        if (f)
                        {
                            dbParameter.Value = (
                                (columnModification.Value == null)
                                    ? DBNull.Value : ((object)columnModification
                                    .Value));
                        }
                        dbParameter.SourceColumn = columnModification.ColumnName;
                        d.Parameters.Add(dbParameter);
                    }
                    if (columnModification.UseOriginalValueParameter)
                    {
                        var dbParameter = d.CreateParameter();
                        dbParameter.ParameterName = columnModification.OriginalParameterName;
                        if (f)
                        {
                            dbParameter.Value = (
                                (columnModification.OriginalValue == null)
                                    ? DBNull.Value : ((object)columnModification
                                    .OriginalValue));
                        }
                        // The original-value parameter takes OriginalParameterName as its
                        // SourceColumn, which gives it its own DataTable column, separate from the
                        // current value's column.
                        dbParameter.SourceColumn = columnModification.OriginalParameterName;
                        d.Parameters.Add(dbParameter);
                    }
                }
                else
                {
                    // A column that is not a concurrency token gets exactly one parameter: the
                    // current value when UseCurrentValueParameter is set, otherwise the original
                    // value.
                    var dbParameter2 = d.CreateParameter();
                    if (columnModification.UseCurrentValueParameter)
                    {
                        dbParameter2.ParameterName = columnModification.ParameterName;
                        if (f)
                        {
                            dbParameter2.Value = (
                                (columnModification.Value == null)
                                    ? DBNull.Value
                                    : ((object)columnModification.Value));
                        }
                    }
                    else
                    {
                        dbParameter2.ParameterName = columnModification.OriginalParameterName;
                        if (f)
                        {
                            dbParameter2.Value = (
                                (columnModification.OriginalValue == null)
                                    ? DBNull.Value
                                    : ((object)columnModification.OriginalValue));
                        }
                    }
                    dbParameter2.SourceColumn = columnModification.ColumnName;
                    d.Parameters.Add(dbParameter2);
                }
                // The entry records the ordinal of the first parameter added for this column; num
                // then moves to the total, e.g. 1 becomes 3 after a token adds two parameters.
                array[i] = num;
                num = d.Parameters.Count;
            }
            else
            {
                array[i] = -1;
            }
        }
        return array;
    }
    
    /// <summary>
    /// Counts one parameter per current-value flag and one per original-value flag; a concurrency
    /// token with both counts 2.
    /// </summary>
    private static int CountParameters(
        IReadOnlyModificationCommand commandIn)
    {
        var result = 0;
        foreach (var i in commandIn.ColumnModifications)
        {
            var columnModification = (ColumnModification)i;
            if (columnModification.UseCurrentValueParameter)
            {
                result++;
            }
            if (columnModification.UseOriginalValueParameter)
            {
                result++;
            }
        }
        return result;
    }
    
    /// <summary>
    /// Flattens the entries of every command so a concurrency exception reports all of them.
    /// </summary>
    private static IReadOnlyList<IUpdateEntry> AggregateEntries(IReadOnlyList<
        IReadOnlyModificationCommand> commands)
    {
        var list = new List<IUpdateEntry>();
        for (var i = 0; i < commands.Count; i++)
        {
            list.AddRange(commands[i].Entries);
        }
        return list;
    }

    /// <summary>
    /// Parses the generated SQL into a statement and renders it again with a builder created for
    /// asPrefix; the result is whatever that builder produces.
    /// </summary>
    private static string RewriteForDialect(StringBuilder commandIn, string asPrefix)
    {
        var sqlBuilder = EvdeFen.Sql.SqlBuilder.CreateBuilder(asPrefix);

        var parser
            = SqlParser.Parse(commandIn.ToString());

        sqlBuilder.SetStatement(parser.GetStatement());

        return sqlBuilder.Build();
    }
    
    /// <summary>
    /// Commands are compatible only when table and schema are equal by ordinal comparison, and
    /// their written and read column names match.
    /// </summary>
    private static bool AreCompatible(
        IReadOnlyModificationCommand a, IReadOnlyModificationCommand b)
    {
        var result = true;
        var tableName = a.TableName;
        if (!string.Equals(tableName, b.TableName, StringComparison.Ordinal))
        {
            result = false;
        }
        else
        {
            var schema = a.Schema;
            if (!string.Equals(schema, b.Schema, StringComparison.Ordinal))
            {
                result = false;
            }
            else
            {
                // SequenceEqual is order-sensitive: written columns [A, B] against [B, A] make the
                // commands incompatible.
                var list3 = a.ColumnModifications.Where((
                        IColumnModification c) => c.IsWrite)
                            .Select((IColumnModification c) => c.ColumnName).ToList();
                
                var list4 = b.ColumnModifications.Where((
                        IColumnModification c) => c.IsWrite)
                            .Select((IColumnModification c) => c.ColumnName).ToList();

                if (!list3.SequenceEqual(list4))
                {
                    result = false;
                }
                else
                {
                    var list5 = a.ColumnModifications.Where((
                            IColumnModification c) => c.IsRead)
                                .Select((IColumnModification c) => c.ColumnName)
                                    .ToList();

                    var list6 = b.ColumnModifications.Where((
                            IColumnModification c) => c.IsRead)
                                .Select((IColumnModification c) => c.ColumnName)
                                    .ToList();

                    if (!list5.SequenceEqual(list6))
                    {
                        result = false;
                    }
                }
            }
        }
        return result;
    }
}
