/*
 * Implements the BaseProvider surface with fixed empty results and keeps no state between calls.
 * Array-returning lookups hand back a new zero-length array on each call, and single-object
 * lookups return null. Count and availability report zero and false, and the lifecycle methods
 * return at once, so their call order does not matter.
 */
namespace QueryEngine
{
    internal sealed class StubRepository : BaseProvider
    {
        /// <summary>
        /// Returns null, so a caller must check before dereferencing the element.
        /// </summary>
        public BaseProvider GetDefaultElement()
        {
            BaseProvider namespaceManager = null;
            return namespaceManager;
        }

        public int GetCount()
        {
            int count = 0;
            return count;
        }

        /// <summary>
        /// Reports false, which together with GetCount returning zero describes an empty,
        /// unavailable source.
        /// </summary>
        public bool IsAvailable()
        {
            bool flag = false;
            return flag;
        }

        /// <summary>
        /// A new zero-length array per call means a caller's loop runs zero times instead of
        /// meeting null.
        /// </summary>
        public TypeNameKey[] GetItems()
        {
            TypeNameKey[] bArray = new TypeNameKey[0];
            return bArray;
        }

        public NamedDescriptor[] FindByName(string name)
        {
            NamedDescriptor[] wArray = new NamedDescriptor[0];
            return wArray;
        }

        /// <summary>
        /// None of the filter arguments, including the types array, are read, so any values, null
        /// included, give the same empty array.
        /// </summary>
        public CacheKey[] Search(string catalog, string schema, string table, string[] types)
        {
            CacheKey[] kakArray = new CacheKey[0];
            return kakArray;
        }

        public ColumnMetadata[] QueryEntities(string catalog, string schema, string table)
        {
            ColumnMetadata[] fwArray = new ColumnMetadata[0];
            return fwArray;
        }

        public IndexDefinition[] ListEntries(string catalog, string schema, string table)
        {
            IndexDefinition[] sArray = new IndexDefinition[0];
            return sArray;
        }

        /// <summary>
        /// The count argument is ignored too, so even a count of 10 gives zero blocks.
        /// </summary>
        public FieldDefinition[] ReadBlocks(string catalog, string schema, string table, int count)
        {
            FieldDefinition[] dArray = new FieldDefinition[0];
            return dArray;
        }

        public ColumnSpec[] LoadRecords(string catalog, string schema, string table)
        {
            ColumnSpec[] rArray = new ColumnSpec[0];
            return rArray;
        }

        public ModuleDescriptor[] GetChildren(string catalog, string schema, string table)
        {
            ModuleDescriptor[] zArray = new ModuleDescriptor[0];
            return zArray;
        }

        public ScanSettings[] FetchChunks(string catalog, string schema, string table)
        {
            ScanSettings[] oArray = new ScanSettings[0];
            return oArray;
        }

        /// <summary>
        /// Resolve, Lookup and CreateSession all return null, so chaining them needs a null check
        /// at each step.
        /// </summary>
        public ConnectionHandle Resolve(SessionContext context)
        {
            ConnectionHandle ym = null;
            return ym;
        }

        public FunctionSignature Lookup(ConnectionHandle handle)
        {
            FunctionSignature yx = null;
            return yx;
        }

        public DbConnection2 CreateSession(ConnectionHandle handle, DataValueCollection values, int timeout)
        {
            DbConnection2 yf = null;
            return yf;
        }

        public void Open()
        {
        }

        public void Close()
        {
        }

        public void Flush()
        {
        }

        public void Reset()
        {
        }

        public void SetEnabled(bool enabled)
        {
        }

        public void Start()
        {
        }

        public void Stop()
        {
        }

        public void Commit()
        {
        }

        public void SetTimeout(int timeout)
        {
        }

        /// <summary>
        /// The handle is not read, and there is no stored record for it to remove.
        /// </summary>
        public void Remove(ConnectionHandle handle)
        {
        }
    }
}
