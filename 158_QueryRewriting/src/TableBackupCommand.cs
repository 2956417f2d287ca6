/*
 * Backs up a table into a temporary copy and restores it from that copy, and picks per-column
 * value converters. TableBackupCommand gates each operation on the inherited state flags. Backup
 * runs only while the pending flag is set and then sets the done flag; restore runs only while the
 * done flag is set and sets pending again. Both operations bracket their steps with SyncHelper.F,
 * then t on success, k on failure and D in finally. Each step's error is logged through a small
 * failure object and rethrown. ConverterFactory2 maps the source and target column codes to an
 * IValueConverter, or to null when none applies.
 */
using System;

namespace QueryRewriting
{
    internal sealed class TableBackupCommand : TableBackupStrategy
    {
        /// <summary>
        /// Kept here as well as passed to the base constructor, because every SyncHelper.F, t and k
        /// call in this class needs it.
        /// </summary>
        private bool useTransaction;

        public TableBackupCommand(RealDbDataAccess dataAccess, bool useTransaction, ILogger logger) : base(dataAccess, useTransaction, logger)
        {
            this.useTransaction = useTransaction;
        }

        /// <summary>
        /// Creates the backup table for the given table, then calls SyncHelper.i with the original
        /// table first and the backup second. The done flag is set only when both steps succeed. If
        /// the pending flag is not set, it returns without touching the database. A failed step is
        /// logged with its own message, then passes through the outer catch so k sees it, and is
        /// rethrown to the caller.
        /// </summary>
        public override void BackupTable2(TableRef table, ConversionOptions options)
        {
            bool locked;
            Exception error;
            LogEntry createEntry;
            CreateBackupFailure createFailure;
            LogEntry mergeEntry;
            MergeFailure mergeFailure;
            var context = new BackupContext();
            context.table = table;
            // Guard: a table whose backup is not pending, for example one already backed up, is
            // skipped silently rather than copied a second time.
            var test = HasFlag(TableBackupStrategy.BackupPendingFlag);
            if (!test)
            {
                return;
            }

            BackupTable = TableBackupStrategy.GetBackupTable(context.table);
            // Set to true before the try, so the finally block always passes true to SyncHelper.D,
            // even when F itself throws.
            locked = true;
            try
            {
                try
                {
                    // Runs before either step; an exception here skips both steps and goes
                    // straight to the outer catch, then the finally.
                    SyncHelper.F(Context, true, useTransaction, Logger);
                    try
                    {
                        BackupTable = Context.CreateTempTable(context.table, BackupTable, true, options);
                    }
                    catch (Exception createError)
                    {
                        error = createError;
                        createEntry = null;
                        // The failure object holds the table context and the exception so the log
                        // message can be built from both.
                        createFailure = new CreateBackupFailure();
                        createFailure.Context = context;
                        createFailure.Error = error;
                        // With no logger, nothing is logged, but the exception is still rethrown
                        // below.
                        test = Logger == null;
                        if (!test)
                        {
                            ILogger logger = Logger;
                            int level = RealDbDataAccess.LogErrorLevel;
                            ErrorCategory category = LogCategory.SqlTransaction.WithSource(Context.GetConnectionId());
                            // createEntry was just set to null, so this branch always runs.
                            // Message is passed as a method group, not called here, so the text is
                            // built only if LogEntry calls it.
                            if (createEntry == null)
                            {
                                createEntry = new LogEntry(createFailure.Message);
                            }

                            logger.VK(level, category, createEntry);
                        }

                        // A bare rethrow keeps the original exception and stack trace; the outer
                        // catch then also handles it.
                        throw;
                    }

                    try
                    {
                        // Original table first, backup table second; RestoreTable calls i with the
                        // same two tables in reverse order.
                        SyncHelper.i(Context, context.table, BackupTable);
                        // Set only after the copy returns, so a failed copy leaves the state
                        // unchanged and RestoreTable, which needs the done flag, will not run.
                        State = TableBackupStrategy.BackupDoneFlag;
                    }
                    catch (Exception mergeError)
                    {
                        error = mergeError;
                        mergeEntry = null;
                        mergeFailure = new MergeFailure();
                        mergeFailure.Context = context;
                        mergeFailure.Error = error;
                        test = Logger == null;
                        if (!test)
                        {
                            ILogger logger = Logger;
                            int level = RealDbDataAccess.LogErrorLevel;
                            ErrorCategory category = LogCategory.SqlTransaction.WithSource(Context.GetConnectionId());
                            if (mergeEntry == null)
                            {
                                mergeEntry = new LogEntry(mergeFailure.Message);
                            }

                            logger.VK(level, category, mergeEntry);
                        }

                        throw;
                    }

                    // Reached only when creation and copy both succeeded; any failure skips it and
                    // goes to k instead.
                    SyncHelper.t(Context, true, useTransaction, Logger);
                }
                catch (Exception failure)
                {
                    error = failure;
                    SyncHelper.k(Context, true, useTransaction, Logger, error);
                    throw;
                }
            }
            finally
            {
                // Runs on success and on failure, after t or k has already been called.
                SyncHelper.D(Context, locked);
            }
        }

        /// <summary>
        /// Reverses BackupTable2. It first calls SyncHelper.E on the original table, then copies
        /// the backup table back into it. It then drops the backup and sets the pending flag again.
        /// It does nothing unless the done flag is set, and it uses the BackupTable value stored by
        /// the last successful backup.
        /// </summary>
        public override void RestoreTable(TableRef table)
        {
            bool locked;
            Exception error;
            LogEntry clearEntry;
            ClearFailure clearFailure;
            LogEntry restoreEntry;
            RestoreFailure restoreFailure;
            var context = new ClearContext();
            context.table = table;
            // Guard: without a completed backup there is no backup table to copy from, so the call
            // returns early.
            var test = HasFlag(TableBackupStrategy.BackupDoneFlag);
            if (!test)
            {
                return;
            }

            locked = true;
            try
            {
                try
                {
                    SyncHelper.F(Context, true, useTransaction, Logger);
                    try
                    {
                        // Runs before the copy back; if it throws, the copy and the drop are both
                        // skipped.
                        SyncHelper.E(Context, context.table);
                    }
                    catch (Exception clearError)
                    {
                        error = clearError;
                        clearEntry = null;
                        clearFailure = new ClearFailure();
                        clearFailure.Context = context;
                        clearFailure.Error = error;
                        test = Logger == null;
                        if (!test)
                        {
                            ILogger logger = Logger;
                            int level = RealDbDataAccess.LogErrorLevel;
                            ErrorCategory category = LogCategory.SqlTransaction.WithSource(Context.GetConnectionId());
                            if (clearEntry == null)
                            {
                                clearEntry = new LogEntry(clearFailure.Message);
                            }

                            logger.VK(level, category, clearEntry);
                        }

                        throw;
                    }

                    try
                    {
                        // Backup table is the source here and the original table the destination,
                        // the reverse of the backup path.
                        SyncHelper.i(Context, BackupTable, context.table);
                        // Dropped only after the copy succeeded. If either call throws, the state
                        // keeps the done flag.
                        this.DropBackupTable(context.table);
                        State = TableBackupStrategy.BackupPendingFlag;
                    }
                    catch (Exception restoreError)
                    {
                        error = restoreError;
                        restoreEntry = null;
                        restoreFailure = new RestoreFailure();
                        restoreFailure.Context = context;
                        restoreFailure.Error = error;
                        test = Logger == null;
                        if (!test)
                        {
                            ILogger logger = Logger;
                            int level = RealDbDataAccess.LogErrorLevel;
                            // This step logs under the SqlBulk category, while the other three
                            // steps log under SqlTransaction.
                            ErrorCategory category = LogCategory.SqlBulk.WithSource(Context.GetConnectionId());
                            if (restoreEntry == null)
                            {
                                restoreEntry = new LogEntry(restoreFailure.Message);
                            }

                            logger.VK(level, category, restoreEntry);
                        }

                        throw;
                    }

                    SyncHelper.t(Context, true, useTransaction, Logger);
                }
                catch (Exception failure)
                {
                    error = failure;
                    SyncHelper.k(Context, true, useTransaction, Logger, error);
                    throw;
                }
            }
            finally
            {
                SyncHelper.D(Context, locked);
            }
        }

        /// <summary>
        /// Holds the table for the backup path so its two failure objects can name it in their
        /// messages.
        /// </summary>
        private sealed class BackupContext
        {
            public TableRef table;
        }

        /// <summary>
        /// Builds the log text for a failed backup-table creation. It formats the table's u() value
        /// and StringUtil.hR of the error into the template through StringUtil.VD, with true as the
        /// flag.
        /// </summary>
        private sealed class CreateBackupFailure
        {
            public BackupContext Context;
            public Exception Error;

            public string Message()
            {
                string format = "Unable to create the backup table of the '{0}' for backup. Error: {1}";
                bool flag = true;
                string message = StringUtil.VD(format, flag, Context.table.u(), StringUtil.hR(Error));
                return message;
            }
        }

        /// <summary>
        /// Builds the log text for a failed copy from the original table into the backup, with the
        /// same table and error arguments as CreateBackupFailure.
        /// </summary>
        private sealed class MergeFailure
        {
            public BackupContext Context;
            public Exception Error;

            public string Message()
            {
                string format = "Unable to merge the original table '{0}' to the backup table for backup. Error: {1}";
                bool flag = true;
                string message = StringUtil.VD(format, flag, Context.table.u(), StringUtil.hR(Error));
                return message;
            }
        }

        /// <summary>
        /// Holds the table for the restore path; it mirrors BackupContext so ClearFailure and
        /// RestoreFailure can name it.
        /// </summary>
        private sealed class ClearContext
        {
            public TableRef table;
        }

        /// <summary>
        /// Builds the log text for a failed SyncHelper.E call on the original table during restore.
        /// </summary>
        private sealed class ClearFailure
        {
            public ClearContext Context;
            public Exception Error;

            public string Message()
            {
                string format = "Unable to clear rows of the original table '{0}'. Error: {1}";
                bool flag = true;
                string message = StringUtil.VD(format, flag, Context.table.u(), StringUtil.hR(Error));
                return message;
            }
        }

        /// <summary>
        /// Builds the log text for a failed copy back or drop during restore; both calls share the
        /// try that creates this object.
        /// </summary>
        private sealed class RestoreFailure
        {
            public ClearContext Context;
            public Exception Error;

            public string Message()
            {
                string format = "Unable to merge the backup table back to the original table '{0}' for restoration. Error: {1}";
                bool flag = true;
                string message = StringUtil.VD(format, flag, Context.table.u(), StringUtil.hR(Error));
                return message;
            }
        }
    }

    internal sealed class ConverterFactory2
    {
        /// <summary>
        /// Chooses a converter from the codes returned by GetColumnSize for the source and target
        /// columns. Date, time, timestamp and code 9 sources get a converter only when the target
        /// code is 16 or 23. Numeric-group sources also accept another numeric-group target.
        /// Example: source 11 and target 16 gives NumberConverter; 11 and 11 gives null; 11 and 8
        /// gives NumericConverter(8); 11 and 5 gives null. Any other source code also gives null.
        /// </summary>
        public static IValueConverter CreateConverter(ColumnDescriptor source, ColumnDescriptor target, ConversionOptions options, ValueParser2 parser)
        {
            int sourceType = source.GetColumnSize();
            int targetType = target.GetColumnSize();
            IValueConverter converter;
            int switchValue = sourceType;
            bool mismatch;
            switch (switchValue)
            {
                case 6:
                    // Only target codes 16 or 23 produce a converter for this source; any other
                    // target gives null.
                    mismatch = targetType != 16 && !(targetType == 23);
                    if (!mismatch)
                    {
                        converter = new TimeStampConverter();
                    }
                    else
                    {
                        converter = null;
                    }

                    break;
                case 17:
                    mismatch = targetType != 16 && !(targetType == 23);
                    if (!mismatch)
                    {
                        converter = new TimeConverter();
                    }
                    else
                    {
                        converter = null;
                    }

                    break;
                case 5:
                    mismatch = targetType != 16 && !(targetType == 23);
                    if (!mismatch)
                    {
                        converter = new DateConverter();
                    }
                    else
                    {
                        converter = null;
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
                    // These source codes form one group; target 16 or 23 takes priority over the
                    // numeric checks below.
                    mismatch = targetType != 16 && !(targetType == 23);
                    if (!mismatch)
                    {
                        converter = new NumberConverter(parser);
                    }
                    else
                    {
                        // Equal source and target codes need no conversion, so null is returned.
                        mismatch = !(sourceType == targetType);
                        if (!mismatch)
                        {
                            converter = null;
                        }
                        else
                        {
                            // The target must be one of the same nine group codes; only then is a
                            // NumericConverter built for that target code.
                            mismatch = targetType != 11 && targetType != 12 && targetType != 14 && targetType != 10 && targetType != 15 && targetType != 8 && targetType != 7 && !(targetType == 21);
                            if (!mismatch)
                            {
                                converter = new NumericConverter(targetType);
                            }
                            else
                            {
                                converter = null;
                            }
                        }
                    }

                    break;
                case 9:
                    mismatch = targetType != 16 && !(targetType == 23);
                    if (!mismatch)
                    {
                        converter = new UuidToVarcharConverter(parser);
                    }
                    else
                    {
                        converter = null;
                    }

                    break;
                default:
                    converter = null;
                    break;
            }

            return converter;
        }
    }

    internal sealed class TimeStampConverter : IValueConverter
    {
        /// <summary>
        /// Turns a DateTime or DateTimeValue into text with DateTimeValue.D. A DateTime is first
        /// wrapped by its ticks. Null gives DBNull.Value, and any other type throws a
        /// CodedException naming its runtime type.
        /// </summary>
        public object ConvertValue(object value, ConversionOptions options)
        {
            string format;
            DateTimeValue dateValue;
            object result;
            bool test = !(value == null);
            if (!test)
            {
                result = DBNull.Value;
            }
            else
            {
                format = "yyyy-MM-dd'T'HH:mm:ss.fffzzz";
                // options.R replaces the default format whenever StringUtil.uu returns false for
                // it.
                test = StringUtil.uu(options.R);
                if (!test)
                {
                    format = options.R;
                }

                test = !(value is DateTime);
                if (!test)
                {
                    dateValue = new DateTimeValue(((DateTime)value).Ticks);
                    result = dateValue.D(format, options.bex);
                }
                else
                {
                    test = !(value is DateTimeValue);
                    if (!test)
                    {
                        result = ((DateTimeValue)value).D(format, options.bex);
                    }
                    else
                    {
                        throw new CodedException("TimeStampValueCast", "The column type() is not the same as the object type(" + value.GetType().Name + ")");
                    }
                }
            }

            return result;
        }
    }

    internal sealed class TimeConverter : IValueConverter
    {
        public object ConvertValue(object value, ConversionOptions options)
        {
            string format;
            DateTimeValue dateValue;
            object result;
            bool test = !(value == null);
            if (!test)
            {
                result = DBNull.Value;
            }
            else
            {
                // Default format for time values; options.R replaces it below under the same uu
                // check as the other converters.
                format = "HH:mm:ss.fff";
                test = StringUtil.uu(options.R);
                if (!test)
                {
                    format = options.R;
                }

                // A TimeSpan is turned into a DateTimeValue from its tick count, so the format is
                // applied to its clock fields.
                test = !(value is TimeSpan);
                if (!test)
                {
                    dateValue = new DateTimeValue(((TimeSpan)value).Ticks);
                    result = dateValue.D(format, options.bex);
                }
                else
                {
                    test = !(value is DateTimeValue);
                    if (!test)
                    {
                        result = ((DateTimeValue)value).D(format, options.bex);
                    }
                    else
                    {
                        // A TimeValue is turned to text with its own ToString, so neither the
                        // format nor options.bex applies to it.
                        test = !(value is TimeValue);
                        if (!test)
                        {
                            result = value.ToString();
                        }
                        else
                        {
                            throw new CodedException("TimeValueCast", "The column type() is not the same as the object type(" + value.GetType().Name + ")");
                        }
                    }
                }
            }

            return result;
        }
    }

    internal sealed class DateConverter : IValueConverter
    {
        /// <summary>
        /// Same flow as TimeStampConverter but with a date-only default format: DateTime or
        /// DateTimeValue is formatted, null gives DBNull.Value, and any other type throws.
        /// </summary>
        public object ConvertValue(object value, ConversionOptions options)
        {
            string format;
            DateTimeValue dateValue;
            object result;
            bool test = !(value == null);
            if (!test)
            {
                result = DBNull.Value;
            }
            else
            {
                format = "yyyy-MM-dd";
                test = StringUtil.uu(options.R);
                if (!test)
                {
                    format = options.R;
                }

                test = !(value is DateTime);
                if (!test)
                {
                    dateValue = new DateTimeValue(((DateTime)value).Ticks);
                    result = dateValue.D(format, options.bex);
                }
                else
                {
                    test = !(value is DateTimeValue);
                    if (!test)
                    {
                        result = ((DateTimeValue)value).D(format, options.bex);
                    }
                    else
                    {
                        throw new CodedException("DateValueCast", "The column type() is not the same as the object type(" + value.GetType().Name + ")");
                    }
                }
            }

            return result;
        }
    }

    internal sealed class NumberConverter : IValueConverter
    {
        private ValueParser2 parser;

        public NumberConverter(ValueParser2 parser)
        {
            this.parser = parser;
        }

        /// <summary>
        /// Passes every non-null value to the parser's FormatDateValue and returns its result. Null
        /// gives DBNull.Value.
        /// </summary>
        public object ConvertValue(object value, ConversionOptions options)
        {
            object result;
            bool test = !(value == null);
            if (!test)
            {
                result = DBNull.Value;
            }
            else
            {
                try
                {
                    result = this.parser.FormatDateValue(value);
                }
                catch (Exception error)
                {
                    // Rewraps any parser exception with the code NumberValueCast and the original
                    // message text.
                    throw new CodedException("NumberValueCast", error.Message);
                }
            }

            return result;
        }
    }

    internal sealed class UuidToVarcharConverter : IValueConverter
    {
        private ValueParser2 parser;

        public UuidToVarcharConverter(ValueParser2 parser)
        {
            this.parser = parser;
        }

        /// <summary>
        /// Formats the value through the same parser call as NumberConverter, then upper-cases the
        /// string; for example "a1b2" becomes "A1B2". Null gives DBNull.Value.
        /// </summary>
        public object ConvertValue(object value, ConversionOptions options)
        {
            string text;
            object result;
            bool test = !(value == null);
            if (!test)
            {
                result = DBNull.Value;
            }
            else
            {
                try
                {
                    text = this.parser.FormatDateValue(value);
                    // A null result from the parser throws here and is rewrapped below like any
                    // parser error.
                    result = text.ToUpper();
                }
                catch (Exception error)
                {
                    throw new CodedException("UUID2VarcharCast", error.Message);
                }
            }

            return result;
        }
    }

    internal sealed class NumericConverter : IValueConverter
    {
        private EncodingHelper helper;
        private int targetType;

        public NumericConverter(int targetType)
        {
            this.helper = new EncodingHelper();
            this.targetType = targetType;
        }

        /// <summary>
        /// Converts a value to the numeric target code fixed at construction, using the helper
        /// method for that code. Unlike the other converters, a null input returns null, not
        /// DBNull.Value.
        /// </summary>
        public object ConvertValue(object value, ConversionOptions options)
        {
            object result;
            bool test = !(value == null);
            if (!test)
            {
                result = null;
            }
            else
            {
                // Each helper call gets a zero of the type that call passes, such as 0L for code
                // 12 or 0f for code 15. Codes 7 and 21 share the decimal case.
                switch (targetType)
                {
                    case 11:
                        result = this.helper.py(value, 0);
                        break;
                    case 12:
                        result = this.helper.pg(value, 0L);
                        break;
                    case 14:
                        result = this.helper.pQ(value, 0);
                        break;
                    case 10:
                        result = this.helper.pl(value, 0);
                        break;
                    case 15:
                        result = this.helper.pw(value, 0f);
                        break;
                    case 8:
                        result = this.helper.pR(value, 0d);
                        break;
                    case 7:
                    case 21:
                        result = this.helper.pI(value, new decimal(0));
                        break;
                    // ConverterFactory2 builds this class only for the codes listed above, so this
                    // branch throws only for other codes passed to the constructor.
                    default:
                        throw new CodedException("NumericValueCast", "The column type() is not the same as the object type(" + value.GetType().Name + ")");
                }
            }

            return result;
        }
    }
}
