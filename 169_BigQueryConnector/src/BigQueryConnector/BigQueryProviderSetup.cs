/*
 * Configures the BigQuery provider and holds helpers it relies on. BigQueryProviderSetup's static
 * constructor fills the shared Options bag through ApplyDefaults and maps upper-case operation
 * names to the types that carry them out. BuildMetadataChain stacks metadata layers, each wrapping
 * the one built before it. BigQueryDialectSelector reuses ApplyDefaults to build separate
 * "standard" and "unnest" feature sets and picks one per connection. The rest is a sliding-window
 * compression toolkit: Crc32Calculator's lookup table also feeds MatchFinder's hashing,
 * MatchFinder extends InputWindow to find earlier repeats of the bytes at the current position,
 * and OutputWindow replays literals and back-references into a circular buffer.
 */
using System;
using System.Data;
using System.IO;
using System.Security.Permissions;
using System.Web.Configuration;
using BigQueryConnector;

namespace BigQueryConnector {
#pragma warning disable 1591

/// <summary>
/// Holds process-wide state: typeMap and Options are static and are filled once by the static
/// constructor, so every connection shares them.
/// </summary>
internal class BigQueryProviderSetup {
    public static NameMap<string, Type> typeMap = new NameMap<string, Type>();
    public static NameMap<string, Type> secondaryTypeMap = null;
    public static rrD Options = new rrD();

    /// <summary>
    /// Builds the layers innermost first: BgH gets a null next layer, and each later constructor
    /// receives the layer built just before it. BigQuerySchemaReader therefore ends up outermost,
    /// unless unnest mode adds BBe on top of it. Reordering these lines changes which layer wraps
    /// which.
    /// </summary>
    public static Database BuildMetadataChain(BigQueryConnection connectionProps, rrg logger) {
        Database source = new BgH(connectionProps, null);
        source = new BgC(connectionProps, source);
        source = new rts(connectionProps, source);
        source = new BVl(connectionProps, source);
        source = new BigQuerySchemaReader(connectionProps, source);
        if (IsUnnestMode(connectionProps)) {
            return new BBe(connectionProps, source);
        }
        return source;
    }

    /// <summary>
    /// Unnest mode hinges on the UnnestArrays connection setting and the value "data". GetDialect
    /// calls this method, and GetPlanCost repeats the same test inline.
    /// </summary>
    public static bool IsUnnestMode(BigQueryConnection cprops) {
        return StringUtils.BY(cprops.Sn("UnnestArrays"), "data");
    }

    /// <summary>
    /// Writes the provider's default feature values into the given bag. It runs once for the shared
    /// Options and once more for each dialect set in BigQueryDialectSelector, which then overwrites
    /// selected keys. A default changed here therefore reaches every dialect unless that dialect
    /// overrides the same key.
    /// </summary>
    public static void ApplyDefaults(rrD props) {
        // Registers a type, not an instance, for statement queries; StreamingTableAttributes
        // supplies the columns such statements require.
        props.O(ConnectionFeature.UseStatementQueries, typeof(StreamingTableAttributes));
        props.O(ConnectionFeature.SupportsCatalogs, true);
        props.O(ConnectionFeature.FunctionNameAndDelimiter, "*");
        props.O(ConnectionFeature.SupportsAnalyticFunctions, true);
        props.O(ConnectionFeature.SupportsAggregationDistinct, true);
        props.O(ConnectionFeature.SupportedAggregations, new string[] { "AVG", "CORR", "COUNT", "COUNT_DISTINCT", "COVAR_POP", "COVAR_SAMP", "CURRENT_DATE", "FIRST", "GROUP_CONCAT", "LAST", "MAX", "MIN", "NEST", "NTH", "QUANTILES", "STDDEV", "STDDEV_POP", "STDDEV_SAMP", "SUM", "TOP", "VARIANCE", "VAR_POP", "VAR_SAMP" });
        props.O(ConnectionFeature.SelectHavingUsesAliases, false);
        props.O(ConnectionFeature.SupportedTimestampIntervals, new string[] { "TICKS", "TIMETICKS" });
        props.O(ConnectionFeature.SupportsInClauseMultipleValues, true);
        props.O(ConnectionFeature.SupportsSelectIntoTable, true);
        props.O(ConnectionFeature.SupportsGroupByOn, true);
        // Both dialect sets in BigQueryDialectSelector replace this list, dropping
        // ImplicitCommaJoin and adding ExpandAsterisk.
        props.O(ConnectionFeature.SupportedAlterations, new string[] { "OperationExpression", "ImplicitCommaJoin", "FixUniqueAlias", "AnonymousAlias", "ReplaceByAliasInGroupBy", "ReplaceByAliasInOrderBy", "EmptyGroupBy", "FunctionSubstitute", "FormulaAlias", "ResolveTableAlias", "WrapSubExpr" });
        props.O(ConnectionFeature.SupportsAggregateCaseSensitive, true);
        props.O(ConnectionFeature.SupportsCrossDivide, true);
        props.O(ConnectionFeature.SupportsWindowAggregateTypeJoins, true);
        props.O(ConnectionFeature.SupportsHierarchies, true);
        props.O(ConnectionFeature.SupportsNestedFields, true);
        props.O(ConnectionFeature.SupportsArrayFields, true);
        props.O(ConnectionFeature.KeyProperties, "DatasetId");
        props.O(ConnectionFeature.QueryValidator, QueryValidatorBase.R);
        // Each ApplyDefaults call creates a new StorageApiPlanBuilder, so Options and each dialect
        // set hold separate instances.
        props.O(ConnectionFeature.FormulaExpander, new StorageApiPlanBuilder());
        props.O(ConnectionFeature.OperatorExpression, "FullFunction");
        props.O(ConnectionFeature.ProjectProp, "ProjectId");
        props.O(ConnectionFeature.CommandBuilderType, typeof(NativeQueryValidator));
        props.O(ConnectionFeature.SupportedStatistics, "CONCAT, LEFT, LTRIM, REPLACE, RIGHT, RTRIM, SUBSTRING, ASCII, CHAR, SOUNDEX, SPACE");
        props.O(ConnectionFeature.ValidationRegEx, @"[A-Za-z0-9_]{1,128}");
        props.O(ConnectionFeature.UniqueIdentifierProperties, new string[] { "DatasetId", "ProjectId" });
        props.O(ConnectionFeature.DdlStatements, new string[] { "CreateSchema.RSB" });
        props.O(ConnectionFeature.CollectionsMap, new BigQueryDialect());
        props.O(ConnectionFeature.SearchPatternEscape, "`");
        props.O(ConnectionFeature.StringConstantEscape, "`");
        props.O(ConnectionFeature.SupportsQuotedIdentifiers, true);
        props.O(ConnectionFeature.SL_DefaultBatchSize, 10000);
        props.O(ConnectionFeature.SL_DefaultDynamicParamTable, "BatchSize=100000");
        props.O(ConnectionFeature.CommandTimeout, 2097152);
        props.O(ConnectionFeature.OAuthExchangeRegistry, true);
        props.O(ConnectionFeature.BrowsableSchemaProviderType, typeof(BrB));
        // BigQueryDialectSelector builds the per-dialect feature sets and chooses among them in
        // GetDialect.
        props.O(ConnectionFeature.DialectProviderType, typeof(BigQueryDialectSelector));
        props.O(ConnectionFeature.TableCreateColumnAttributes, new string[] { "PolicyTags=other:policytags" });
        props.O(ConnectionFeature.TableCreateColumnOptions, new string[] { "OriginalName=other:originalname" });
        props.O(ConnectionFeature.SupportsAtomicDml, true);
        props.O(ConnectionFeature.LocalServeAllTypes, false);
        props.O(ConnectionFeature.SupportsNamedParameters, true);
        props.O(ConnectionFeature.TimestampFormats, new string[] { "yyyy-MM-dd'T'HH:mm:ss.ffffffzzz" });
        props.O(ConnectionFeature.SystemLoginPrompts, new string[] { "AWSWorkloadIdentity" });
    }

    /// <summary>
    /// Runs once before the class is first used: it fills Options, then registers operation names
    /// in typeMap. Clearing rBn.e before adding CountBigRewriter leaves that rewriter as the list's
    /// only entry at this point, replacing whatever was there before.
    /// </summary>
    static BigQueryProviderSetup() {
        ApplyDefaults(Options);
        typeMap.X("COREOPS.CREATESCHEMA", typeof(kY));
        typeMap.X("MELMETRO.GOOGLEBIGQUERYADOOPS.OAUTH", typeof(BigQueryOAuth));
        typeMap.X("MELMETRO.GOOGLEBIGQUERYADOOPS.GOOGLEBIGQUERYADOCORE", typeof(BigQueryCommand));
        typeMap.X("MELMETRO.GOOGLEBIGQUERYADOOPS.SYSTABLES", typeof(TableMetadataWriter));
        typeMap.X("MELMETRO.GOOGLEBIGQUERYADOOPS.SYSTABLECOLUMNS", typeof(BigQuerySchemaWriter));
        typeMap.X("MELMETRO.GOOGLEBIGQUERYADOOPS.SYSPROCEDURES", typeof(ProcedureLoader));
        typeMap.X("MELMETRO.GOOGLEBIGQUERYADOOPS.SYSPROCEDUREPARAMETERS", typeof(ProcedureParameterLoader));
        typeMap.X("MELMETRO.GOOGLEBIGQUERYADOOPS.SYSDATA", typeof(BigQueryInsertCommand));
        typeMap.X("MELMETRO.GOOGLEBIGQUERYADOOPS.SYSCALL", typeof(StoredProcedureCallBuilder));
        typeMap.X("MELMETRO.GOOGLEBIGQUERYADOOPS.CREATETABLE", typeof(mJH));
        typeMap.X("MELMETRO.GOOGLEBIGQUERYADOOPS.ALTERTABLE", typeof(RunQueryOperation));
        typeMap.X("MELMETRO.GOOGLEBIGQUERYADOOPS.DROPTABLE", typeof(mJs));
        typeMap.X("MELMETRO.GOOGLEBIGQUERYADOOPS.SYSSCHEMAS", typeof(CatalogLoader));
        typeMap.X("MELMETRO.GOOGLEBIGQUERYADOOPS.SYSCATALOGS", typeof(CatalogWriter));
        typeMap.X("MELMETRO.GOOGLEBIGQUERYADOOPS.PARTITIONSLIST", typeof(BigQuerySchemaLoader));
        typeMap.X("MELMETRO.GOOGLEBIGQUERYADOOPS.PARTITIONSVALUES", typeof(SchemaImporter));
        typeMap.X("MELMETRO.GOOGLEBIGQUERYADOOPS.TESTCONNECTION", typeof(BigQueryConnectionTester));
        typeMap.X("MELMETRO.COREOPS.EXECOPERATION", typeof(BVP));
        rBn.e.Clear();
        rBn.e.Add(new CountBigRewriter());
    }
}

/// <summary>
/// Supplies the columns a statement query must expose, which depend on the connection's command
/// type. SetSettings must run before GetRequiredColumns, which reads the stored connection.
/// </summary>
internal sealed class StreamingTableAttributes : BrD, BrV {
    private BigQueryConnection settings;
    /// <summary>
    /// These arrays are static, so every instance returns the same array objects.
    /// </summary>
    private static ColumnRecord[] streamingColumns = { new ColumnRecord("Index", 16, 30) };
    private static ColumnRecord[] jobColumns = { new ColumnRecord("JobId", 16, 255), new ColumnRecord("Location", 16, 30) };

    /// <summary>
    /// Only the Index column is required when ParameterNormalizer.O returns "streaming"; any other
    /// value requires JobId and Location. The comparison is exact and case-sensitive, so
    /// "Streaming" gets the job columns. A BigQueryException while resolving the type falls back to
    /// the streaming set rather than failing.
    /// </summary>
    public ColumnRecord[] GetRequiredColumns() {
        try {
            string cmdType = ParameterNormalizer.O(settings);
            if (cmdType.Equals("streaming"))
                return streamingColumns;
            return jobColumns;
        } catch (BigQueryException) {
            return streamingColumns;
        }
    }

    public void SetSettings(BigQueryConnection cProps) {
        settings = cProps;
    }

    public BigQueryConnection GetSettings() {
        return settings;
    }
}

/// <summary>
/// This is the formula expander that ApplyDefaults registers; it may call E() before deferring to
/// BPQ for the cost.
/// </summary>
internal sealed class StorageApiPlanBuilder : BPQ {
    public StorageApiPlanBuilder() : base(BPQ.W) {
    }

    /// <summary>
    /// Calls E() when the Storage API applies or the connection is in unnest mode, then returns the
    /// base cost unchanged. The Storage API applies only if the UseStorageAPI setting holds true
    /// and the statement can append rows: an Insert, an Upsert, or any statement for which
    /// DbTypeMapper.O returns true. Example: with UseStorageAPI true, a plain SELECT that
    /// DbTypeMapper.O rejects skips E() unless UnnestArrays matches "data".
    /// </summary>
    public override int GetPlanCost(BigQueryConnection cProps, DbCommandRef iStmt) {
        NodeKind statementKind = iStmt.KB().r().X();
        bool canHaveAppendRows = DbTypeMapper.O(cProps, iStmt.KB()) || statementKind == NodeKind.Insert || statementKind == NodeKind.Upsert;
        bool useStorageApi = StringUtils.Bj(cProps.Sn("UseStorageAPI"), false) && canHaveAppendRows;
        bool unnestArrays = StringUtils.BY(cProps.Sn("UnnestArrays"), "data");
        if (useStorageApi || unnestArrays)
            E();
        return base.GetPlanCost(cProps, iStmt);
    }
}

// Custom dialect to switch between standard and unnest arrays

internal sealed class BigQueryDialectSelector : BIm {
    /// <summary>
    /// Each set starts from a fresh bag, so edits to one never leak into the other or into the
    /// shared Options. Both sets drop ImplicitCommaJoin, add ExpandAsterisk and turn off
    /// case-sensitive aggregates. The unnest set also disables GROUP BY ON and sets
    /// OperatorExpression to "Disable".
    /// </summary>
    public override void ConfigureDialects() {
        rrD props = new rrD();
        // ApplyDefaults runs first, so these overrides replace the defaults it writes for the
        // same keys.
        BigQueryProviderSetup.ApplyDefaults(props);
        props.O(ConnectionFeature.SupportedAlterations, new string[] { "OperationExpression", "FixUniqueAlias", "AnonymousAlias", "ReplaceByAliasInGroupBy", "ReplaceByAliasInOrderBy", "EmptyGroupBy", "FunctionSubstitute", "ExpandAsterisk", "FormulaAlias", "ResolveTableAlias", "WrapSubExpr" });
        props.O(ConnectionFeature.SupportsAggregateCaseSensitive, false);

        rrD unnestProps = new rrD();
        BigQueryProviderSetup.ApplyDefaults(unnestProps);
        unnestProps.O(ConnectionFeature.SupportsGroupByOn, false);
        unnestProps.O(ConnectionFeature.OperatorExpression, "Disable");
        unnestProps.O(ConnectionFeature.SupportedAlterations, new string[] { "OperationExpression", "FixUniqueAlias", "AnonymousAlias", "ReplaceByAliasInGroupBy", "ReplaceByAliasInOrderBy", "EmptyGroupBy", "FunctionSubstitute", "ExpandAsterisk", "FormulaAlias", "ResolveTableAlias", "WrapSubExpr" });
        unnestProps.O(ConnectionFeature.SupportsAggregateCaseSensitive, false);

        this.J("standard", props);
        this.J("unnest", unnestProps);
    }

    /// <summary>
    /// Unnest mode takes precedence: when UnnestArrays matches "data" the result is "unnest" even
    /// if UseLegacySQL is true. Otherwise a true UseLegacySQL gives "legacy", and anything else
    /// gives "standard".
    /// </summary>
    protected internal override string GetDialect() {
        if (BigQueryProviderSetup.IsUnnestMode(BY()))
            return "unnest";

        bool useLegacySql = StringUtils.Bj(BY().Sn("UseLegacySQL"), false);
        return useLegacySql ? "legacy" : "standard";
    }
}

/// <summary>
/// Turns a count_big aggregate into COUNT. IsCountBig is the test, RewriteCountBig performs the
/// change, and the static constructor installs one instance in rBn.e.
/// </summary>
internal sealed class CountBigRewriter : IFunctionRewriter {

    /// <summary>
    /// Expects a Bar, which IsCountBig checks; any other ColumnExpr makes the cast throw
    /// InvalidCastException. The new Bar copies the other four values from the original, so only
    /// the function name changes.
    /// </summary>
    public ConditionOperand RewriteCountBig(ColumnExpr p) {
        Bar agg = (Bar) p;
        Bar newBar = new Bar("COUNT", agg.f(), agg.h(), agg.y(), agg.N());
        return newBar;
    }

    /// <summary>
    /// Returns true only for a Bar whose p() matches "count_big".
    /// </summary>
    public bool IsCountBig(ColumnExpr function) {
        if (function is Bar && StringUtils.BY(function.p(), "count_big"))
            return true;
        return false;
    }
}

/// <summary>
/// Stop only sets the volatile flag; volatile makes the write visible to other threads without a
/// lock.
/// </summary>
internal class StopSignal {
    public void Stop() {
        stopped = true;
    }

    private volatile bool stopped = false;
}

internal class ValueParser {
    /// <summary>
    /// Null gives 0 rather than an error, and surrounding whitespace is trimmed, so " 42 " gives
    /// 42. Any parse failure, including a value outside the Int32 range such as "3000000000", is
    /// rethrown as a BigQueryException carrying the rsb:StrFormat code and the raw text.
    /// </summary>
    public static int ParseInt(string s) {
        if (s == null) {
            return 0;
        }
        try {
            return Int32.Parse(s.Trim());
        } catch (Exception) {
            throw new BigQueryException("rsb:StrFormat", "Error parsing integer value [" + s + "]");
        }
    }

    /// <summary>
    /// Null gives false. After trimming, "1", "yes" and "true" give true, and "0", "no" and "false"
    /// give false. The words are compared in lower case, so "YES" works. Any other text, such as
    /// "on", throws a BigQueryException.
    /// </summary>
    public static bool ParseBool(string s) {
        if (s == null) {
            return false;
        }
        s = s.Trim();
        if (s.Equals("1") || s.ToLower().Equals("yes") || s.ToLower().Equals("true")) {
            return true;
        } else {
            if (s.Equals("0") || s.ToLower().Equals("no") || s.ToLower().Equals("false")) {
                return false;
            } else {
                throw new BigQueryException("rsb:StrFormat", "Error parsing boolean value [" + s + "]");
            }
        }
    }
}

/// <summary>
/// Incremental checksum: a new instance or Reset starts at all ones, Update folds bytes in through
/// CrcTable, and Finish returns the value with every bit inverted. Finish does not reset the value,
/// so call Reset before reusing an instance.
/// </summary>
internal sealed class Crc32Calculator {
    public void Reset() {
        this.value = UInt32.MaxValue;
    }

    /// <summary>
    /// For each byte, the low byte of the running value is xored with the input byte to index the
    /// table, and that entry is xored with the value shifted right by 8. It reads data[offset]
    /// through data[offset + size - 1].
    /// </summary>
    public void Update(byte[] data, uint offset, uint size) {
        for (uint I = 0; I < size; I++) {
            this.value = CrcTable[(byte)(this.value) ^ data[offset + I]] ^ (this.value >> 8);
        }
    }

    /// <summary>
    /// Works like the uint overload; offset is widened when it is added to the uint counter.
    /// </summary>
    public void Update(byte[] data, int offset, int size) {
        for (uint I = 0; I < size; I++) {
            this.value = CrcTable[(byte)(this.value) ^ data[offset + I]] ^ (this.value >> 8);
        }
    }


    public UInt32 Finish() {
        return this.value ^ 0xFFFFFFFF;
    }

    private UInt32 value = 0xFFFFFFFF;
    public static readonly UInt32[] CrcTable;

    /// <summary>
    /// Fills the 256-entry table once per process. Each entry is its index put through eight
    /// right-shift steps, with the constant xored in whenever the bit shifted out was 1.
    /// </summary>
    static Crc32Calculator() {
        CrcTable = new UInt32[256];
        for (UInt32 I = 0; I < 256; I++) {
            UInt32 r = I;
            for (int J = 0; J < 8; J++) {
                if ((r & 1) != 0)
                    r = ((r >> 1) ^ 0xEDB88320);
                else
                    r >>= 1;
            }
            CrcTable[I] = r;
        }
    }
}

/// <summary>
/// Sliding input buffer over a Stream. position and streamPos are logical positions, and the buffer
/// index is bufferOffset plus a position. Because uint arithmetic wraps, bufferOffset can hold a
/// "negative" value and the sum still lands inside the buffer. When the block moves, keepBefore
/// bytes of history and keepAfter bytes of lookahead are preserved.
/// </summary>
internal class InputWindow {
    private Stream stream;
    /// <summary>
    /// Highest position that still has keepAfter bytes of lookahead already read; MoveNext refills
    /// once position passes it.
    /// </summary>
    private uint readLimit;
    private bool endOfStream;
    /// <summary>
    /// Buffer index past which the data is shifted down. It equals bufferSize minus keepAfter,
    /// which leaves room for the lookahead.
    /// </summary>
    private uint lastSafePosition;
    public uint bufferOffset;
    public uint bufferSize;
    public uint position;
    private uint keepBefore;
    private uint keepAfter;
    public uint streamPos;

    /// <summary>
    /// Moves the kept bytes to the front of the buffer, from keepBefore bytes (plus one) behind
    /// position up to streamPos. Example: bufferOffset 0, position 100 and keepBefore 40 give
    /// offset 60, decremented to 59. Bytes from index 59 move to index 0, and bufferOffset becomes
    /// 0 - 59, which wraps, so bufferOffset + position is now 41 and still points at the same byte.
    /// </summary>
    public void MoveBlock() {
        uint offset = this.bufferOffset + this.position - this.keepBefore;
        if (offset != 0) {
            offset--;
        }
        uint count = this.bufferOffset + this.streamPos - offset;
        for (uint i = 0; i < count; i++) {
            this.buffer[i] = this.buffer[offset + i];
        }
        this.bufferOffset -= offset;
    }

    /// <summary>
    /// Reads until the free space is full or the stream ends; a short Read simply loops. While
    /// reading, readLimit trails streamPos by keepAfter once enough lookahead exists. At end of
    /// stream, readLimit becomes streamPos, clipped so it never passes lastSafePosition, and every
    /// later call returns immediately.
    /// </summary>
    public virtual void ReadBlock() {
        if (this.endOfStream) {
            return;
        }
        while (true) {
            int size = (int)this.bufferSize - (int)this.bufferOffset - (int)this.streamPos;
            if (size == 0) {
                return;
            }
            int read = this.stream.Read(this.buffer, (int)(this.bufferOffset + this.streamPos), size);
            if (read == 0) {
                this.readLimit = this.streamPos;
                uint end = this.bufferOffset + this.readLimit;
                if (end > this.lastSafePosition) {
                    this.readLimit = this.lastSafePosition - this.bufferOffset;
                }
                this.endOfStream = true;
                return;
            }
            this.streamPos += (uint)read;
            if (this.streamPos >= this.position + this.keepAfter) {
                this.readLimit = this.streamPos - this.keepAfter;
            }
        }
    }

    private void FreeBuffer() {
        this.buffer = null;
    }

    /// <summary>
    /// The buffer holds before + after + reserve bytes and is reallocated only when that total
    /// changes, so repeated calls with the same sizes keep the array.
    /// </summary>
    public void Create(uint before, uint after, uint reserve) {
        this.keepBefore = before;
        this.keepAfter = after;
        uint size = before + after + reserve;
        if (this.buffer == null || this.bufferSize != size) {
            this.FreeBuffer();
            this.bufferSize = size;
            this.buffer = new byte[this.bufferSize];
        }
        this.lastSafePosition = this.bufferSize - after;
    }

    public void SetStream(Stream input) {
        this.stream = input;
    }

    public void ReleaseStream() {
        this.stream = null;
    }

    /// <summary>
    /// Restarts at position 0 and reads the first block; SetStream must come first, because
    /// ReadBlock reads from stream.
    /// </summary>
    public void Init() {
        this.bufferOffset = 0;
        this.position = 0;
        this.streamPos = 0;
        this.endOfStream = false;
        this.ReadBlock();
    }

    /// <summary>
    /// Advances one byte. Only when position passes readLimit does it shift the block, if the
    /// buffer end is near, and read more.
    /// </summary>
    public void MoveNext() {
        this.position++;
        if (this.position > this.readLimit) {
            uint pointer = this.bufferOffset + this.position;
            if (pointer > this.lastSafePosition) {
                this.MoveBlock();
            }
            this.ReadBlock();
        }
    }

    /// <summary>
    /// index is relative to the current position, so negative values look back into history.
    /// </summary>
    public byte GetByte(int index) {
        return this.buffer[this.bufferOffset + this.position + index];
    }

    /// <summary>
    /// Counts equal bytes, up to limit, between position + index and the byte distance + 1 further
    /// back. distance is stored as one less than the real gap, hence the increment: distance 0
    /// compares each byte with the one just before it. At end of stream, limit is cut to the bytes
    /// actually read.
    /// </summary>
    public uint GetMatchLen(int index, uint distance, uint limit) {
        if (this.endOfStream) {
            if (this.position + index + limit > this.streamPos) {
                limit = this.streamPos - (uint)(this.position + index);
            }
        }
        distance++;
        uint start = this.bufferOffset + this.position + (uint)index;
        uint length;
        for (length = 0; length < limit && this.buffer[start + length] == this.buffer[start + length - distance]; length++) {
        }
        return length;
    }

    /// <summary>
    /// Number of bytes read but not yet consumed.
    /// </summary>
    public uint GetAvailableBytes() {
        return this.streamPos - this.position;
    }

    /// <summary>
    /// Rebases positions by adding count to bufferOffset and subtracting it from position,
    /// streamPos and readLimit, so every buffer index stays the same. A negative count, as in
    /// MatchFinder.Reset, raises the positions through uint wraparound.
    /// </summary>
    public void Skip(int count) {
        this.bufferOffset += (uint)count;
        this.readLimit -= (uint)count;
        this.position -= (uint)count;
        this.streamPos -= (uint)count;
    }

    public byte[] buffer = null;
}

/// <summary>
/// Finds earlier occurrences of the bytes at the current position. hashTable keeps the most recent
/// position for each hash. links stores two child slots per window position, forming a binary tree
/// of earlier positions ordered by the bytes that follow them. Position 0 is never stored, so 0, or
/// any value at or below matchMinPos, means no candidate.
/// </summary>
internal sealed class MatchFinder : InputWindow, IIndexStore, IStreamReader {
    /// <summary>
    /// Slot of the current position in links; it advances with position and wraps at cyclicSize.
    /// </summary>
    private uint cyclicPos;
    private uint maxMatchLength;
    private uint[] links;
    private uint[] hashTable;
    private uint hashMask;

    /// <summary>
    /// More than two hash bytes selects the hashed layout, with a minimum match of 4: 1024 two-byte
    /// slots and 65536 three-byte slots (66560 in all, fixHashSize) placed ahead of the main hash.
    /// Otherwise the main hash is the first two bytes taken directly, with two bytes known equal
    /// and a minimum match of 3. Call this before Initialize, which sizes the table from these
    /// values.
    /// </summary>
    public void SetOptions(int numHashBytes) {
        this.useHashArray = numHashBytes > 2;
        if (this.useHashArray) {
            this.directBytes = 0;
            this.minMatchLen = 4;
            this.fixHashSize = 66560;
        } else {
            this.directBytes = 2;
            this.minMatchLen = 3;
            this.fixHashSize = 0;
        }
    }

    public void SetInputStream(Stream input) {
        this.SetStream(input);
    }

    public void ReleaseInput() {
        this.ReleaseStream();
    }

    /// <summary>
    /// Must follow Initialize and SetInputStream. It clears every hash head, then Skip(-1) puts the
    /// first byte at position 1, keeping 0 free as the empty marker.
    /// </summary>
    public void Reset() {
        this.Init();
        Array.Clear(this.hashTable, 0, (int)this.hashSizeSum);
        this.cyclicPos = 0;
        this.Skip(-1);
    }

    /// <summary>
    /// Moves the window slot and the position together. When position reaches Int32.MaxValue,
    /// Normalize rebases all stored positions.
    /// </summary>
    public void Advance() {
        if (++this.cyclicPos >= this.cyclicSize) {
            this.cyclicPos = 0;
        }
        this.MoveNext();
        if (this.position == Int32.MaxValue) {
            this.Normalize();
        }
    }

    public byte PeekByte(int index) {
        return this.GetByte(index);
    }

    public uint FindMatchLength(int index, uint distance, uint limit) {
        return this.GetMatchLen(index, distance, limit);
    }

    public uint GetAvailable() {
        return this.GetAvailableBytes();
    }

    /// <summary>
    /// Sizes every buffer; it must run after SetOptions and before Reset. A historySize above
    /// Int32.MaxValue - 256 throws. cutValue limits tree steps per search: matchMaxLen 273 gives 16
    /// + 136 = 152. The input buffer keeps history plus keepAddBefore behind the position and
    /// matchMaxLen plus keepAddAfter ahead, plus half their sum and 256 as spare. links has two
    /// slots per window position and is reallocated only when the window size changes.
    /// </summary>
    public void Initialize(uint historySize, uint keepAddBefore, uint matchMaxLen, uint keepAddAfter) {
        if (historySize > Int32.MaxValue - 256) {
            throw new Exception();
        }
        this.cutValue = 16 + (matchMaxLen >> 1);
        uint reserve = (historySize + keepAddBefore + matchMaxLen + keepAddAfter) / 2 + 256;

        this.Create(historySize + keepAddBefore, matchMaxLen + keepAddAfter, reserve);

        this.maxMatchLength = matchMaxLen;
        uint newCyclicSize = historySize + 1;
        if (this.cyclicSize != newCyclicSize) {
            this.links = new uint[(this.cyclicSize = newCyclicSize) * 2];
        }
        // Example with hashing: historySize 1 << 22 gives 0x3FFFFF after the or-spreading and
        // 0x1FFFFF after the shift. Or-ing in 0xFFFF leaves that value unchanged, and it is below
        // 1 << 24, so hashMask is 0x1FFFFF and the table holds 0x200000 + 66560 entries. Without
        // hashing, the 2-byte index needs 65536 entries.
        uint hashSize = 1 << 16;
        if (this.useHashArray) {
            hashSize = historySize - 1;
            hashSize |= (hashSize >> 1);
            hashSize |= (hashSize >> 2);
            hashSize |= (hashSize >> 4);
            hashSize |= (hashSize >> 8);
            hashSize >>= 1;
            hashSize |= 0xFFFF;
            if (hashSize > (1 << 24)) {
                hashSize >>= 1;
            }
            this.hashMask = hashSize;
            hashSize++;
            hashSize += this.fixHashSize;
        }
        if (hashSize != this.hashSizeSum) {
            this.hashTable = new uint[this.hashSizeSum = hashSize];
        }
    }

    /// <summary>
    /// Writes (length, distance - 1) pairs into distances, with lengths strictly increasing, and
    /// returns the number of uints written, which is twice the number of pairs. It also inserts the
    /// current position into the tree and advances one byte. With fewer than minMatchLen bytes
    /// left, it only advances and returns 0.
    /// </summary>
    public uint FindMatches(uint[] distances) {
        uint lenLimit;
        if (this.position + this.maxMatchLength <= this.streamPos) {
            lenLimit = this.maxMatchLength;
        } else {
            lenLimit = this.streamPos - this.position;
            if (lenLimit < this.minMatchLen) {
                this.Advance();
                return 0;
            }
        }

        uint offset = 0;
        // Oldest position still inside the window; candidates at or below it are ignored. Example:
        // position 5000 with cyclicSize 4097 gives 903.
        uint matchMinPos = this.position > this.cyclicSize ? this.position - this.cyclicSize : 0;
        uint cur = this.bufferOffset + this.position;
        uint maxLen = 1;
        uint hash2Value = 0;
        uint hash3Value = 0;
        uint hashValue;
        // Three hashes come from one running value: the low 10 bits over two bytes, 16 bits over
        // three bytes, and a four-byte hash masked by hashMask. Two-byte mode instead combines two
        // bytes into one exact 16-bit index.
        if (this.useHashArray) {
            uint temp = Crc32Calculator.CrcTable[this.buffer[cur]] ^ this.buffer[cur + 1];
            hash2Value = temp & (1024 - 1);
            temp ^= (uint)(this.buffer[cur + 2]) << 8;
            hash3Value = temp & 0xFFFF;
            hashValue = (temp ^ (Crc32Calculator.CrcTable[this.buffer[cur + 3]] << 5)) & this.hashMask;
        } else {
            hashValue = this.buffer[cur] ^ ((uint)(this.buffer[cur + 1]) << 8);
        }

        uint curMatch = this.hashTable[this.fixHashSize + hashValue];
        // A short candidate counts when it lies inside the window and its first byte matches. A
        // three-byte hit at the same position as the two-byte hit replaces that pair. If the best
        // short candidate is also the main hash head, its pair is dropped and maxLen reset,
        // because the tree walk reports that position with its full length.
        if (this.useHashArray) {
            uint curMatch2 = this.hashTable[hash2Value];
            uint curMatch3 = this.hashTable[1024 + hash3Value];
            this.hashTable[hash2Value] = this.position;
            this.hashTable[1024 + hash3Value] = this.position;
            if (curMatch2 > matchMinPos) {
                if (this.buffer[this.bufferOffset + curMatch2] == this.buffer[cur]) {
                    distances[offset++] = maxLen = 2;
                    distances[offset++] = this.position - curMatch2 - 1;
                }
            }
            if (curMatch3 > matchMinPos) {
                if (this.buffer[this.bufferOffset + curMatch3] == this.buffer[cur]) {
                    if (curMatch3 == curMatch2) {
                        offset -= 2;
                    }
                    distances[offset++] = maxLen = 3;
                    distances[offset++] = this.position - curMatch3 - 1;
                    curMatch2 = curMatch3;
                }
            }
            if (offset != 0 && curMatch2 == curMatch) {
                offset -= 2;
                maxLen = 1;
            }
        }

        // The current position becomes head of the main hash. ptr1 and ptr0 are its node's two
        // child slots, filled as the walk finds earlier positions on either side. len0 and len1
        // record the bytes already known equal on each side, so each comparison starts at their
        // minimum.
        this.hashTable[this.fixHashSize + hashValue] = this.position;
        uint ptr0 = (this.cyclicPos << 1) + 1;
        uint ptr1 = (this.cyclicPos << 1);
        uint len0;
        uint len1;
        len0 = len1 = this.directBytes;
        // In two-byte mode the exact hash already guarantees two equal bytes, so the walk starts
        // at the third byte and never reports length 2. Such a match is reported here instead,
        // when the third byte differs.
        if (this.directBytes != 0) {
            if (curMatch > matchMinPos) {
                if (this.buffer[this.bufferOffset + curMatch + this.directBytes] != this.buffer[cur + this.directBytes]) {
                    distances[offset++] = maxLen = this.directBytes;
                    distances[offset++] = this.position - curMatch - 1;
                }
            }
        }

        uint count = this.cutValue;
        while (true) {
            // Stops when candidates leave the window or cutValue steps are used up, closing both
            // open child slots with 0.
            if (curMatch <= matchMinPos || count-- == 0) {
                this.links[ptr0] = this.links[ptr1] = 0;
                break;
            }
            uint delta = this.position - curMatch;
            // Maps the candidate's distance back to its links slot, wrapping around the cyclic
            // buffer. Example: cyclicPos 3, delta 5 and cyclicSize 10 give slot 8, which is index
            // 16.
            uint cyclic = (delta <= this.cyclicPos ? (this.cyclicPos - delta) : (this.cyclicPos - delta + this.cyclicSize)) << 1;
            uint pby1 = this.bufferOffset + curMatch;
            uint len = Math.Min(len0, len1);
            if (this.buffer[pby1 + len] == this.buffer[cur + len]) {
                while (++len != lenLimit) {
                    if (this.buffer[pby1 + len] != this.buffer[cur + len]) {
                        break;
                    }
                }
                if (maxLen < len) {
                    distances[offset++] = maxLen = len;
                    distances[offset++] = delta - 1;
                    // A match of the full lenLimit means the candidate equals the current bytes as
                    // far as they are compared. The current node therefore takes over both of its
                    // children, and the candidate leaves the tree.
                    if (len == lenLimit) {
                        this.links[ptr1] = this.links[cyclic];
                        this.links[ptr0] = this.links[cyclic + 1];
                        break;
                    }
                }
            }
            // The first differing byte decides the side. A smaller candidate is attached through
            // ptr1 and the search continues in its cyclic + 1 slot; a larger one is attached
            // through ptr0 and the search continues in its cyclic slot. The common length is kept
            // for that side.
            if (this.buffer[pby1 + len] < this.buffer[cur + len]) {
                this.links[ptr1] = curMatch;
                ptr1 = cyclic + 1;
                curMatch = this.links[ptr1];
                len1 = len;
            } else {
                this.links[ptr0] = curMatch;
                ptr0 = cyclic;
                curMatch = this.links[ptr0];
                len0 = len;
            }
        }
        this.Advance();
        return offset;
    }

    /// <summary>
    /// Performs the same hash and tree insertion as FindMatches for num positions, without
    /// reporting matches, so later searches still see these bytes. num must be at least 1, because
    /// it is tested only after each pass. The two- and three-byte heads are updated here but never
    /// read.
    /// </summary>
    public void SkipMatches(uint num) {
        do {
            uint lenLimit;
            if (this.position + this.maxMatchLength <= this.streamPos) {
                lenLimit = this.maxMatchLength;
            } else {
                lenLimit = this.streamPos - this.position;
                if (lenLimit < this.minMatchLen) {
                    this.Advance();
                    continue;
                }
            }

            uint matchMinPos = this.position > this.cyclicSize ? this.position - this.cyclicSize : 0;
            uint cur = this.bufferOffset + this.position;
            uint hashValue;
            if (this.useHashArray) {
                uint temp = Crc32Calculator.CrcTable[this.buffer[cur]] ^ this.buffer[cur + 1];
                uint hash2Value = temp & (1024 - 1);
                this.hashTable[hash2Value] = this.position;
                temp ^= (uint)(this.buffer[cur + 2]) << 8;
                uint hash3Value = temp & 0xFFFF;
                this.hashTable[1024 + hash3Value] = this.position;
                hashValue = (temp ^ (Crc32Calculator.CrcTable[this.buffer[cur + 3]] << 5)) & this.hashMask;
            } else {
                hashValue = this.buffer[cur] ^ ((uint)(this.buffer[cur + 1]) << 8);
            }

            uint curMatch = this.hashTable[this.fixHashSize + hashValue];
            this.hashTable[this.fixHashSize + hashValue] = this.position;
            uint ptr0 = (this.cyclicPos << 1) + 1;
            uint ptr1 = (this.cyclicPos << 1);
            uint len0;
            uint len1;
            len0 = len1 = this.directBytes;
            uint count = this.cutValue;

            while (true) {
                if (curMatch <= matchMinPos || count-- == 0) {
                    this.links[ptr0] = this.links[ptr1] = 0;
                    break;
                }
                uint delta = this.position - curMatch;
                uint cyclic = (delta <= this.cyclicPos ? (this.cyclicPos - delta) : (this.cyclicPos - delta + this.cyclicSize)) << 1;
                uint pby1 = this.bufferOffset + curMatch;
                uint len = Math.Min(len0, len1);
                if (this.buffer[pby1 + len] == this.buffer[cur + len]) {
                    while (++len != lenLimit) {
                        if (this.buffer[pby1 + len] != this.buffer[cur + len]) {
                            break;
                        }
                    }
                    if (len == lenLimit) {
                        this.links[ptr1] = this.links[cyclic];
                        this.links[ptr0] = this.links[cyclic + 1];
                        break;
                    }
                }
                if (this.buffer[pby1 + len] < this.buffer[cur + len]) {
                    this.links[ptr1] = curMatch;
                    ptr1 = cyclic + 1;
                    curMatch = this.links[ptr1];
                    len1 = len;
                } else {
                    this.links[ptr0] = curMatch;
                    ptr0 = cyclic;
                    curMatch = this.links[ptr0];
                    len0 = len;
                }
            }
            this.Advance();
        } while (--num != 0);
    }

    /// <summary>
    /// Subtracts subValue from each entry; entries at or below it fall out of the window and become
    /// 0, the empty marker.
    /// </summary>
    private void NormalizeLinks(uint[] items, uint count, uint subValue) {
        for (uint i = 0; i < count; i++) {
            uint value = items[i];
            if (value <= subValue) {
                value = 0;
            } else {
                value -= subValue;
            }
            items[i] = value;
        }
    }

    /// <summary>
    /// Rebases so that position becomes cyclicSize. Example: position 2147483647 with cyclicSize
    /// 1025 gives subValue 2147482622. Every stored position shifts by that same amount before Skip
    /// moves the buffer offsets.
    /// </summary>
    private void Normalize() {
        uint subValue = this.position - this.cyclicSize;
        this.NormalizeLinks(this.links, this.cyclicSize * 2, subValue);
        this.NormalizeLinks(this.hashTable, this.hashSizeSum, subValue);
        this.Skip((int)subValue);
    }

    private uint cyclicSize = 0;
    private uint cutValue = 0xFF;
    private uint hashSizeSum = 0;
    private bool useHashArray = true;
    private uint directBytes = 0;
    private uint minMatchLen = 4;
    private uint fixHashSize = 66560;
}

/// <summary>
/// Circular output buffer: bytes are written at pos, and Flush sends them to the stream starting
/// from flushedPos. pos wraps to 0 once the window fills, so earlier output stays available for
/// back-references.
/// </summary>
internal sealed class OutputWindow {
    private uint pos = 0;
    private uint flushedPos = 0;
    private System.IO.Stream stream;

    /// <summary>
    /// Reallocates only when the size changes, but always resets pos and flushedPos, so old
    /// contents are no longer considered pending.
    /// </summary>
    public void Create(uint de) {
        {
            if (this.windowSize != de) {
                this.buffer = new byte[(uint)(de)];
            }
        }
        {
            this.windowSize = de;
        }
        {
            this.pos = 0;
        }
        {
            this.flushedPos = 0;
        }

    }
    /// <summary>
    /// Flushes pending bytes to the previous stream first. A true o keeps the window contents and
    /// positions, so back-references can reach data written before the switch; false starts empty.
    /// </summary>
    public void SetStream(System.IO.Stream z, bool o) {
        {
            this.ReleaseStream();
        }
        {
            this.stream = z;
        }
        {
            if (!(o)) {
                this.flushedPos = 0;
                this.pos = 0;
                this.totalBytes = 0;
            }
        }

    }

    public void ReleaseStream() {
        {
            this.Flush();
        }
        {
            this.stream = null;
        }

    }

    /// <summary>
    /// Writes the bytes between flushedPos and pos, then wraps pos to 0 if the window is full.
    /// Nothing is written when no bytes are pending.
    /// </summary>
    public void Flush() {
        uint F = this.pos - this.flushedPos;
        {
            if (F == 0) {
                return;
            }
        }
        {
            this.stream.Write(this.buffer, (int)(this.flushedPos), (int)(F));
        }
        {
            if (this.pos >= this.windowSize) {
                {
                    this.pos = 0;
                }
            }
        }
        {
            this.flushedPos = this.pos;
        }

    }

    /// <summary>
    /// Copies EV bytes starting Re + 1 bytes back from pos. A start before index 0 wraps through
    /// uint underflow and is fixed by adding windowSize. Because bytes are copied one at a time,
    /// the source may overlap the bytes being written: Re 0 with EV 4 repeats the last byte four
    /// times. The buffer flushes whenever pos reaches the end.
    /// </summary>
    public void CopyMatch(uint Re, uint EV) {
        uint QrW = this.pos - Re - 1;
        {
            if (QrW >= this.windowSize) {
                {
                    QrW += this.windowSize;
                }
            }
        }
        while (EV != 0) {
            {
                if (QrW >= this.windowSize) {
                    {
                        QrW = 0;
                    }
                }
            }
            {
                this.buffer[this.pos++] = this.buffer[QrW++];
            }
            {
                if (this.pos >= this.windowSize) {
                    {
                        this.Flush();
                    }
                }
            }
            EV--;
        }

    }

    /// <summary>
    /// Appends one byte and flushes when the window is full.
    /// </summary>
    public void PutByte(byte T) {
        {
            this.buffer[this.pos++] = T;
        }
        {
            if (this.pos >= this.windowSize) {
                {
                    this.Flush();
                }
            }
        }

    }

    /// <summary>
    /// Returns the byte PW + 1 back from pos, wrapping around the window; PW 0 gives the last byte
    /// written.
    /// </summary>
    public byte GetPrevByte(uint PW) {
        uint hV;
        {
            hV = this.pos - PW - 1;
        }
        {
            if (hV >= this.windowSize) {
                {
                    hV += this.windowSize;
                }
            }
        }
        byte IM;
        {
              IM = this.buffer[hV];
        }
        return IM;
    }

    private byte[] buffer = null;
    private uint windowSize = 0;
    public uint totalBytes = 0;
}

/// <summary>
/// CoderState is a small state machine over the values 0 to 11, and IsLiteral treats values below 7
/// as literal states.
/// </summary>
internal abstract class StateCoderBase {

    protected StateCoderBase() {
    }

        public struct CoderState {
            public uint state;
            public void Clear() {
                this.state = 0;
            }

            /// <summary>
            /// Example: 2 becomes 0, 7 becomes 4, 10 becomes 4 and 11 becomes 5, so every state
            /// drops below 7.
            /// </summary>
            public void UpdateLiteral() {
                if (this.state < 4) {
                    this.state = 0;
                } else if (this.state < 10) {
                    this.state -= 3;
                } else {
                    this.state -= 6;
                }
            }

            /// <summary>
            /// Match, rep and short-rep updates each set a fixed value that depends only on whether
            /// the state was below 7: 7 or 10, 8 or 11, and 9 or 11.
            /// </summary>
            public void UpdateMatch() {
                this.state = (uint)this.state < 7 ? (uint)7 : 10;
            }

            public void UpdateRep() {
                this.state = (uint)this.state < 7 ? 8u : 11u;
            }

            public void UpdateShortRep() {
                this.state = (uint)this.state < 7 ? 9u : 11u;
            }

            public bool IsLiteral() {
                return this.state < 7;
            }

        }

        /// <summary>
        /// Maps kH - 2 into the range 0 to 3: 2 gives 0, and 5 or more gives 3. Values below 2 wrap
        /// to a large uint and also give 3.
        /// </summary>
        public static uint ClampPosState(uint kH) {
            kH -= 2;
            uint l;
            if (kH < 4) {
                l = kH;
            } else
                l = 3;
            return l;
        }
    }

#pragma warning restore 1591
}
