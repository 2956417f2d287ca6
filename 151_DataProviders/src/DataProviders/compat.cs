/*
 * Keeps a backup of a table that can be put back, and builds converters between column types.
 * TableBackupStep tracks a single flag. CreateBackup does work only in BackupStep and moves to
 * RestoreStep on success, while RestoreBackup and DropBackupTable act only in RestoreStep and move
 * back. The rename variant hands the table and the derived backup name to TempTableWriter.nt,
 * reversed on restore. The merge variant takes a backup table from database.f and passes the pair
 * to TempTableWriter.nE in each direction. ValueCastFactory picks a BW caster from old and new
 * column type codes, and each caster maps null input to DBNull.Value or null.
 */
using System;
using System.Data.Common;

namespace DataProviders
{
  internal abstract class TableBackupStep
  {
    /// <summary>
    /// Shared by subclasses: state holds the current flag, and backupTable holds the backup name
    /// once known; logger may be null, and every ReportError call here is guarded.
    /// </summary>
    protected internal ProviderBase database;
    protected internal IErrorHandler logger;
    protected internal int state;
    protected internal Mid backupTable;

    /// <summary>
    /// The flag values are distinct bits, so HasState can test them with &amp;; state holds exactly
    /// one of them at a time.
    /// </summary>
    public static readonly int BackupStep = 1;
    public static readonly int RestoreStep = 2;

    /// <summary>
    /// Private, so each subclass stores its own copy of the same value for its TempTableWriter
    /// calls.
    /// </summary>
    private bool cached;

    public abstract  void CreateBackup(Mid tableId);
    public abstract  void RestoreBackup(Mid tableId);
    
    /// <summary>
    /// A new step starts in BackupStep, so CreateBackup is the first call that does anything.
    /// </summary>
    public TableBackupStep(ProviderBase connection, bool cache, IErrorHandler errorHandler)
    {
      database = connection;
      logger = errorHandler;
      cached = cache;
      state = BackupStep;
    }

    /// <summary>
    /// Acts only in RestoreStep. Errors are logged and swallowed rather than thrown, and state
    /// returns to BackupStep only when every call succeeds.
    /// </summary>
    public void DropBackupTable(Mid tableId)
    {
      if (!HasState(RestoreStep))
      {
        return;
      }
      // The rename variant never sets backupTable, so the name is derived here; a name already
      // stored by the merge variant is kept.
      if (backupTable == null)
      {
        backupTable = GetBackupTableName(tableId);
      }
      try
      {
        bool isProcessed = true;
        try
        {
          // This bracket can nest inside a caller's own bracket, as it does when
          // MergeTableBackupStep.RestoreBackup calls this method.
          TempTableWriter.h(database, true, cached, logger);
          TempTableWriter.O(database, backupTable);
          TempTableWriter.G(database, true, cached, logger);
        }
        catch (Exception ex)
        {
          TempTableWriter.G(database, true, cached, logger, ex);
          throw;
        }
        finally
        {
          TempTableWriter.h(database, isProcessed);
        }
        state = BackupStep;
      }
      catch (Exception ex)
      {
        if (logger != null)
        {
          logger.ReportError(2, LogLevel.oo.nb(database.nx()), "Unable to drop the backup table of '{0}'. Error: {1}", tableId.Render(), KeywordValidator.hJ(ex));
        }
      }
    }

    public bool HasState(int stepState)
    {
      // With state 2, HasState(2) is true (2 & 2 = 2) and HasState(1) is false (1 & 2 = 0).
      bool result = (stepState & state) > 0;
      return result;
    }

    /// <summary>
    /// The name is derived only from the source, so create, restore and drop arrive at the same
    /// table without storing it; the raw-text and alias parts are copied from the source.
    /// </summary>
    protected internal static Mid GetBackupTableName(Mid tableId)
    {
      // The backup sits next to the source under the same qualifier; for table orders it is
      // orders_evdefen_backup_table_.
      string backupTableId = tableId.GetTableName() + "_evdefen_backup_table_";
      Mid newTableId = Mid.ForQualified(tableId.GetRawText(), tableId.GetAliasName(), backupTableId).Build();
      return newTableId;
    }
  }

  /// <summary>
  /// Backs up by handing the table and the derived name to TempTableWriter.nt; restore calls O on
  /// the original, then calls nt with the pair reversed.
  /// </summary>
  internal sealed class RenameTableBackupStep : TableBackupStep
  {
    private bool cached;

    public RenameTableBackupStep(ProviderBase connection, bool cache, IErrorHandler errorHandler) : base(connection, cache, errorHandler)
    {
      cached = cache;
    }

    public override void CreateBackup(Mid tableId)
    {
      if (!HasState(BackupStep))
      {
        return;
      }
      Mid mid = GetBackupTableName(tableId);
      bool isProcessed = true;
      try
      {
        TempTableWriter.h(database, true, cached, logger);
        try
        {
          // A failure of O on the backup name is only logged and not rethrown, so the nt call
          // below still runs.
          TempTableWriter.O(database, mid);
        }
        catch (Exception ex)
        {
          if (logger != null)
          {
            logger.ReportError(5, LogLevel.oo.nb(database.nx()), "Unable to drop the table '{0}' for backup. Error: {1}", tableId.Render(), KeywordValidator.hJ(ex));
          }
        }
        try
        {
          TempTableWriter.nt(database, tableId, mid);
          // State changes only after nt returns, so a failed nt leaves BackupStep and later
          // restore or drop calls do nothing.
          state = RestoreStep;
        }
        catch (Exception ex)
        {
          if (logger != null)
          {
            logger.ReportError(2, LogLevel.oo.nb(database.nx()).AddGroup("[Insert Temporary Table Mode]"), "Unable to rename the table '{0}' for backup. Error: {1}", tableId.Render(), KeywordValidator.hJ(ex));
          }
          throw;
        }
        TempTableWriter.G(database, true, cached, logger);
      }
      catch (Exception ex)
      {
        TempTableWriter.G(database, true, cached, logger, ex);
        throw;
      }
      finally
      {
        TempTableWriter.h(database, isProcessed);
      }
    }

    public override void RestoreBackup(Mid tableId)
    {
      if (!HasState(RestoreStep))
      {
        return;
      }
      bool isProcessed = true;
      try
      {
        TempTableWriter.h(database, true, cached, logger);
        try
        {
          // Unlike in CreateBackup, a failure of O here is rethrown, so nt is not attempted and
          // state stays RestoreStep.
          TempTableWriter.O(database, tableId);
        }
        catch (Exception ex)
        {
          if (logger != null)
          {
            logger.ReportError(5, LogLevel.oo.nb(database.nx()), "Unable to drop the table '{0}' for restoration. Error: {1}", tableId.Render(), KeywordValidator.hJ(ex));
          }
          throw;
        }
        Mid mid = GetBackupTableName(tableId);
        try
        {
          TempTableWriter.nt(database, mid, tableId);
          // Back in BackupStep, a later DropBackupTable returns at once for this step.
          state = BackupStep;
        }
        catch (Exception ex)
        {
          if (logger != null)
          {
            logger.ReportError(2, LogLevel.oo.nb(database.nx()), "Unable to rename the backup table back to the table '{0}' for restoration. Error: {1}", tableId.Render(), KeywordValidator.hJ(ex));
          }
          throw;
        }
        TempTableWriter.G(database, true, cached, logger);
      }
      catch (Exception ex)
      {
        TempTableWriter.G(database, true, cached, logger, ex);
        throw;
      }
      finally
      {
        TempTableWriter.h(database, isProcessed);
      }
    }
  }

  /// <summary>
  /// Leaves the original table in place: it takes a backup table from database.f and passes the
  /// pair to TempTableWriter.nE in each direction.
  /// </summary>
  internal sealed class MergeTableBackupStep : TableBackupStep
  {
    private bool cached;

    public MergeTableBackupStep(ProviderBase connection, bool cache, IErrorHandler errorHandler) : base(connection, cache, errorHandler)
    {
      cached = cache;
    }

    public override void CreateBackup(Mid tableId)
    {
      if (!HasState(BackupStep))
      {
        return;
      }
      // backupTable starts as the derived name and is then replaced by whatever database.f
      // returns, so later steps use f's result.
      backupTable = GetBackupTableName(tableId);
      bool isProcessed = true;
      try
      {
        TempTableWriter.h(database, true, cached, logger);
        try
        {
          backupTable = database.f(tableId, backupTable, true, null);
        }
        catch (Exception ex)
        {
          if (logger != null)
          {
            logger.ReportError(2, LogLevel.oo.nb(database.nx()), "Unable to create the backup table of the '{0}' for backup. Error: {1}", tableId.Render(), KeywordValidator.hJ(ex));
          }
          throw;
        }
        try
        {
          TempTableWriter.nE(database, tableId, backupTable);
          state = RestoreStep;
        }
        catch (Exception ex)
        {
          if (logger != null)
          {
            logger.ReportError(2, LogLevel.oo.nb(database.nx()), "Unable to merge the original table '{0}' to the backup table for backup. Error: {1}", tableId.Render(), KeywordValidator.hJ(ex));
          }
          throw;
        }
        TempTableWriter.G(database, true, cached, logger);
      }
      catch (Exception ex)
      {
        TempTableWriter.G(database, true, cached, logger, ex);
        throw;
      }
      finally
      {
        TempTableWriter.h(database, isProcessed);
      }
    }

    public override void RestoreBackup(Mid tableId)
    {
      if (!HasState(RestoreStep))
      {
        return;
      }
      bool isProcessed = true;
      try
      {
        TempTableWriter.h(database, true, cached, logger);
        try
        {
          // C on the original runs first; if it fails, nE is not called and state stays
          // RestoreStep.
          TempTableWriter.C(database, tableId);
        }
        catch (Exception ex)
        {
          if (logger != null)
          {
            logger.ReportError(2, LogLevel.oo.nb(database.nx()), "Unable to clear rows of the original table '{0}'. Error: {1}", tableId.Render(), KeywordValidator.hJ(ex));
          }
          throw;
        }
        try
        {
          TempTableWriter.nE(database, backupTable, tableId);
          // DropBackupTable runs before state is reset, because it acts only in RestoreStep and
          // sets BackupStep itself on success. Its own failures are logged, not thrown, so the
          // restore still completes.
          DropBackupTable(tableId);
          state = BackupStep;
        }
        catch (Exception ex)
        {
          if (logger != null)
          {
            logger.ReportError(2, LogLevel.x.nb(database.nx()), "Unable to merge the backup table back to the original table '{0}' for restoration. Error: {1}", tableId.Render(), KeywordValidator.hJ(ex));
          }
          throw;
        }
        TempTableWriter.G(database, true, cached, logger);
      }
      catch (Exception ex)
      {
        TempTableWriter.G(database, true, cached, logger, ex);
        throw;
      }
      finally
      {
        TempTableWriter.h(database, isProcessed);
      }
    }
  }

  internal sealed class ValueCastFactory
  {
    /// <summary>
    /// Chooses a caster from the VE() codes of the old and new columns. With new code 16 or 23, old
    /// code 6 gives TimestampValueCast, 17 TimeValueCast, 5 DateValueCast, 9 UuidVarcharCast, and
    /// any code in the group 3, 7, 8, 10, 11, 12, 14, 15, 21 gives NumberValueCast. Any other pair
    /// returns null.
    /// </summary>
    public static BW Create(ColumnInfo oldColumnMetadata, ColumnInfo newColumnMetadata, ColumnOptions options, Ec converter)
    {
      int oldType = oldColumnMetadata.VE();
      int newType = newColumnMetadata.VE();
      switch (oldType)
      {
        case 6:
          if (newType == 16 || newType == 23)
          {
            return new TimestampValueCast();
          }
          break;
        case 17:
          if (newType == 16 || newType == 23)
          {
            return new TimeValueCast();
          }
          break;
        case 5:
          if (newType == 16 || newType == 23)
          {
            return new DateValueCast();
          }
          break;
        case 3:
        case 7:
        case 8:
        case 10:
        case 11:
        case 12:
        case 14:
        case 15:
        case 21:
          if (newType == 16 || newType == 23)
          {
            return new NumberValueCast(converter);
          }
          // Between differing codes of the group, NumericValueCast is returned only if the new
          // code is also listed: 12 to 7 gives one, but 7 to 3 returns null because 3 is absent
          // from the inner list.
          if (oldType != newType)
          {
            if (newType == 11 || newType == 12 || newType == 14 || newType == 10 || newType == 15 || newType == 8 || newType == 7 || newType == 21)
            {
              return new NumericValueCast(newType);
            }
          }
          break;
        case 9:
          if (newType == 16 || newType == 23)
          {
            return new UuidVarcharCast(converter);
          }
          break;
      }
      return null;
    }
  }

  internal sealed class TimestampValueCast : BW
  {
    public object Convert(object value, ColumnOptions options)
    {
      if (value == null)
      {
        return DBNull.Value;
      }
      // The default pattern quotes the T and ends with the zzz offset; bdt replaces it unless
      // KeywordValidator.uh returns true for bdt.
      string format = "yyyy-MM-dd'T'HH:mm:ss.fffzzz";
      if (!KeywordValidator.uh(options.bdt))
      {
        format = options.bdt;
      }
      if (value is DateTime)
      {
        // A DateTime is rebuilt from its Ticks as a ConfigStore, so both accepted input types
        // format through the same r call with options.x.
        ConfigStore id = new ConfigStore(((DateTime)value).Ticks);
        return id.r(format, options.x);
      }
      if (value is ConfigStore)
      {
        return ((ConfigStore)value).r(format, options.x);
      }
      // Any other runtime type throws, naming that type in the message.
      throw new NotSupportedException2("TimeStampValueCast", "The column type() is not the same as the object type(" + value.GetType().Name + ")");
    }
  }

  internal sealed class TimeValueCast : BW
  {
    public object Convert(object value, ColumnOptions options)
    {
      if (value == null)
      {
        return DBNull.Value;
      }
      // Defaults to hours, minutes, seconds and milliseconds, with bdt overriding under the same
      // uh test as the other date and time casters.
      string format = "HH:mm:ss.fff";
      if (!KeywordValidator.uh(options.bdt))
      {
        format = options.bdt;
      }
      if (value is TimeSpan)
      {
        // A TimeSpan's Ticks become a ConfigStore, so it formats through the same r call as a
        // ConfigStore input.
        ConfigStore id = new ConfigStore(((TimeSpan)value).Ticks);
        return id.r(format, options.x);
      }
      if (value is ConfigStore)
      {
        return ((ConfigStore)value).r(format, options.x);
      }
      // Ap values ignore the format and use their own ToString().
      if (value is Ap)
      {
        return value.ToString();
      }
      throw new NotSupportedException2("TimeValueCast", "The column type() is not the same as the object type(" + value.GetType().Name + ")");
    }
  }

  internal sealed class DateValueCast : BW
  {
    public object Convert(object value, ColumnOptions options)
    {
      if (value == null)
      {
        return DBNull.Value;
      }
      string format = "yyyy-MM-dd";
      if (!KeywordValidator.uh(options.bdt))
      {
        format = options.bdt;
      }
      if (value is DateTime)
      {
        ConfigStore id = new ConfigStore(((DateTime)value).Ticks);
        return id.r(format, options.x);
      }
      if (value is ConfigStore)
      {
        return ((ConfigStore)value).r(format, options.x);
      }
      throw new NotSupportedException2("DateValueCast", "The column type() is not the same as the object type(" + value.GetType().Name + ")");
    }
  }

  internal sealed class NumberValueCast : BW
  {
    private Ec converter;

    public NumberValueCast(Ec valueConverter)
    {
      converter = valueConverter;
    }

    public object Convert(object value, ColumnOptions options)
    {
      if (value == null)
      {
        return DBNull.Value;
      }
      try
      {
        // The conversion is left to converter.pL, and any exception is rethrown as
        // NotSupportedException2 carrying only its message.
        return converter.pL(value);
      }
      catch (Exception ex)
      {
        throw new NotSupportedException2("NumberValueCast", ex.Message);
      }
    }
  }

  internal sealed class UuidVarcharCast : BW
  {
    private Ec converter;
    
    public UuidVarcharCast(Ec valueConverter)
    {
      converter = valueConverter;
    }
    
    public object Convert(object value, ColumnOptions options)
    {
      if (value == null)
      {
        return DBNull.Value;
      }
      try
      {
        // pL's string is upper-cased before returning, so "ab-12" becomes "AB-12".
        string str = converter.pL(value);
        return str.ToUpper();
      }
      catch (Exception ex)
      {
        throw new NotSupportedException2("UUID2VarcharCast", ex.Message);
      }
    }
  }

  internal sealed class NumericValueCast : BW
  {
    private MAx converter;
    private int targetType;

    public NumericValueCast(int type)
    {
      converter = new MAx();
      targetType = type;
    }

    public object Convert(object value, ColumnOptions options)
    {
      if (value == null)
      {
        // Unlike the other casters, null input returns null rather than DBNull.Value.
        return null;
      }
      // Each code calls a different MAx method with a zero default of its own literal type: int
      // for 11, 14 and 10, long for 12, float for 15, double for 8 and decimal for 7 and 21.
      switch (targetType)
      {
        case 11:
          return converter.LH(value, 0);
        case 12:
          return converter.Lx(value, 0L);
        case 14:
          return converter.Lz(value, 0);
        case 10:
          return converter.Lq(value, 0);
        case 15:
          return converter.dn(value, 0f);
        case 8:
          return converter.dJ(value, 0d);
        case 7:
        case 21:
          return converter.@do(value, 0m);
        // Create passes only the codes listed above, so this throws only for a caster constructed
        // directly with another code.
        default:
          throw new NotSupportedException2("NumericValueCast", "The column type() is not the same as the object type(" + value.GetType().Name + ")");
      }
    }
  }
}
