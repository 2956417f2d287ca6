/*
 * Defines immutable descriptor types for connections, columns, parameters and providers that can
 * each carry a list of named options, plus small holders, a hashtable with typed access whose
 * writes go through a synchronized wrapper, and a first-value-wins option bag. Options are kept as
 * a flat string list in which even positions hold keys and the following odd positions hold their
 * values. OptionListHelpers builds, merges, searches and flattens these lists, and every
 * IValueResolver implementation here answers ResolveName and GetNames through it.
 * ConnectionSettings5 funnels all its constructors into one protected constructor, with seven
 * booleans packed into one flag byte by PackFlags, and ExtendedSettings adds the display name and
 * unit name that the base class does not keep. Copy helpers build new instances from a source,
 * either sharing, merging or flattening its option list.
 */
using System;

namespace DataProvider
{

/// <summary>
/// Named entry whose equality and hash depend only on the name; the option list it carries is read
/// only by ResolveName and GetNames.
/// </summary>
public  sealed  class ProviderEntry
: IValueResolver
{
    
    
    private readonly string name;
    
    
    /// <summary>
    /// Flat key/value list as read by OptionListHelpers; null for entries built by FromNames, in
    /// which case ResolveName yields null and GetNames an empty array.
    /// </summary>
    private readonly System.Collections.Generic.IList<string> options;
    
    public ProviderEntry(string name, System.Collections.Generic.IList<string> options)
    {
        this.name = name;
        this.options = options;
    }
    
    /// <summary>
    /// Builds one entry per name with no options, keeping the array order. A null input yields null
    /// rather than an empty array, an empty input yields an empty array, and null elements become
    /// entries with a null name.
    /// </summary>
    public static ProviderEntry[] FromNames(string[] names)
    {
        
        ProviderEntry[] entries ;
        
        
        int index;
        
        
        ProviderEntry[] result;
        
        if((names != null))
        {
            
            entries = new ProviderEntry[names.Length];
            
            for(index = 0; index < names.Length; index++)
            {
                
                entries[index] = new ProviderEntry(names[index], null);
                
            }
            
            result = entries;
            
        }
        else
        {
            
            
            result = null;
            
        }
        
        
        
        return result;
        
    }
    
    
    
    public string GetName()
    {
        string result = this.name;
        
        
        return result;
        
    }
    
    public string ResolveName(string key)
    {
        string result = OptionListHelpers.FindOption(this.options, key);
        
        
        return result;
        
    }
    
    
    public string[] GetNames()
    {
        string[] result = OptionListHelpers.GetKeys(this.options);
        
        
        return result;
        
    }
    
    
    
    
    /// <summary>
    /// Any object that is not a ProviderEntry, null included, compares unequal; otherwise only the
    /// two names are compared through NamesEqual, so entries holding different options are still
    /// equal.
    /// </summary>
    public override bool Equals(
                                object obj)
    {
        
        ProviderEntry other ;
        
        
        bool equal;
        if(((obj is ProviderEntry)))
        {
            
                other = (((ProviderEntry)(obj)));
            
                equal = this.NamesEqual(this.GetName(), other.GetName());
            
        }
        else
        {
            
            
            equal = false;
            
        }
        return equal;
        
    }
    
    
    /// <summary>
    /// A null left name is equal only to a null right name, so StringSlicer.I is only ever called
    /// with a non-null left argument.
    /// </summary>
    private bool NamesEqual(string left,
                   string right)
    {
        bool equal;
        if((left != null))
        {
            
            equal = StringSlicer.I(left, right);
            
        }
        else
        {
                
            
            
            equal = right == null;
            
        }
        return equal;
        
    }
    
    
    
    /// <summary>
    /// Equals compares by name, and this hash comes from the name, ignoring case, so equal
    /// entries hash alike.
    /// </summary>
    public override int GetHashCode(
                                    )
    {
        
        // A null name hashes to 0, in line with NamesEqual treating two null names as equal.
        int result = (this.GetName() == null) ? 0 : StringComparer.OrdinalIgnoreCase.GetHashCode(this.GetName());
        
        
        
        return result;
        
    }
    
    
    
    
    
    
}

/// <summary>
/// Immutable connection settings. Every public constructor chains, directly or through other
/// overloads, into the protected constructor, the only place fields are assigned; display name and
/// unit name are accepted along the way but not stored, so the base getters for them return null.
/// </summary>
public class ConnectionSettings5
: IValueResolver
{
    
    
    
    
    /// <summary>
    /// Set to -1 by each constructor that takes no id.
    /// </summary>
    protected readonly int Id;
    
    
    
    
    
    
    
    
    protected readonly string Host;
    
    
    
    protected readonly string Database;
    
    
    
    protected readonly string Username;
    
    
    
    
    
    
    
    
    
    
    
    protected readonly string Password;
    
    
    protected readonly  int Port;
    
    
    
    
    
    
    
    protected readonly  int Timeout;
    
    
    protected readonly   int RetryCount;
    
    
    protected readonly  int RetryDelay;
    
    
    protected readonly  int PoolSize;
    
    /// <summary>
    /// Seven booleans packed by PackFlags: bit 1 useCache, 2 trackChanges, 4 forceEncryption, 8
    /// allowBatch, 16 logQueries, 32 allowNulls, 64 pooled; PackFlags never sets bit 128.
    /// </summary>
    protected readonly   byte Flags;
    
    protected readonly  string Charset;
    
    protected readonly string Collation;
    
    
    
    
    /// <summary>
    /// Flat key/value list; may be null, and may be the same list object as another instance's
    /// because the copy constructor and CopyWithFlags pass the reference on.
    /// </summary>
    protected readonly System.Collections.Generic.IList<string> Options;
    
    
    /// <summary>
    /// Uses fixed port and retry-count values, empty host, database and user, and id -1. The
    /// booleans sent down pack to flag value 6 (trackChanges 2 plus forceEncryption 4), and the
    /// null hashtable leaves Options null.
    /// </summary>
    public ConnectionSettings5(string password, string unitName)
    : this(-1, "", "", "", "", password, unitName, 16, 2000, 0, 0, false, false, false,
                                           true, true, false, false, ((string)(null)), ((string)(null)), ((System.Collections.Hashtable)(null)))
    {
        
        
    }
    
    
    /// <summary>
    /// Same defaults as the password/unit-name overload, except that port and retry count come from
    /// the caller and the unit name is null.
    /// </summary>
    public ConnectionSettings5(string password, int port, int retryCount)
    : this(-1, "", "", "", "", password, ((string)(null)), port, retryCount, 0, 0, false,
                                                                                              false, false, true, true, false, false, ((string)(null)), ((string)(null)), ((System.Collections.Hashtable)(null)))
    {
        
        
    }
    
    
    /// <summary>
    /// Keeps the caller's id and username but leaves host and database empty; flags again pack to 6
    /// and Options stays null.
    /// </summary>
    public ConnectionSettings5(int id, string username, string displayName, string password,
               string unitName, int port, int retryCount)
    : this(id, "", "", username, displayName, password, unitName, port, retryCount, 0, 0, false, false, false, true,
                                                              true, false, false, ((string)(null)), ((string)(null)), ((System.Collections.Hashtable)(null)))
    {
        
        
    }
    /// <summary>
    /// Identical to the id overload except that the id is -1.
    /// </summary>
    public ConnectionSettings5(string username, string displayName, string password, string unitName, int port, int retryCount)
    : this(-1, "", "", username, displayName, password, unitName, port, retryCount, 0, 0, false, false, false, true,
                                                                       true, false, false, ((string)(null)), ((string)(null)), ((System.Collections.Hashtable)(null)))
    {
        
        
    }
    
    
    /// <summary>
    /// Clones every stored field of other under a new id, including the already packed Flags byte.
    /// The Options list object itself is handed on, so both instances refer to the same list;
    /// display name and unit name go down as null.
    /// </summary>
    public ConnectionSettings5(int id,
               ConnectionSettings5 other)
    : this(id, other.Host, other.Database, other.Username, ((string)(null)), other.Password,
                               ((string)(null)), other.Port, other.Timeout, other.RetryCount, other.RetryDelay, other.PoolSize, other.Flags, other.Charset, other.Collation, other.Options)
    {
        
        
    }
    
    /// <summary>
    /// Forwards to the 21-argument overload, which supplies timeout 0 before the flags are packed.
    /// </summary>
    public ConnectionSettings5(int id, string host, string database, string username,
               string password, int port,
               int retryCount, int retryDelay, int poolSize, bool allowNulls,
               bool pooled, bool useCache, bool trackChanges, bool forceEncryption,
               bool allowBatch, bool logQueries, string charset, string collation, System.Collections.Hashtable options)
    : this(id, host, database, username, username, password, password, port, retryCount, retryDelay, poolSize, allowNulls, pooled, useCache, trackChanges, forceEncryption, allowBatch,
                                                                      logQueries, charset, collation, options)
    {
        
        
    }
    
    /// <summary>
    /// Inserts timeout 0 and continues to the overload that packs flags; when port is 1 the
    /// protected constructor then turns that 0 into 1.
    /// </summary>
    public ConnectionSettings5(int id, string host, string database, string username,
               string displayName, string password, string unitName, int port, int retryCount, int retryDelay,
               int poolSize, bool allowNulls, bool pooled, bool useCache, bool trackChanges, bool forceEncryption,
               bool allowBatch, bool logQueries, string charset, string collation, System.Collections.Hashtable options)
    : this(id, host, database, username, displayName, password, unitName, port, 0, retryCount, retryDelay, poolSize, allowNulls, pooled, useCache,
           trackChanges, forceEncryption, allowBatch, logQueries, charset, collation, options)
    {
        
        
    }
    
    
    
    /// <summary>
    /// Packs the seven booleans into the flag byte and converts the hashtable through MergeOptions
    /// with no existing list: a null or empty hashtable gives a null Options, otherwise a new list
    /// with one key/value pair per entry, in the hashtable's enumeration order.
    /// </summary>
    public ConnectionSettings5(int id, string host, string database, string username, string displayName,
               string password, string unitName, int port, int timeout, int retryCount, int retryDelay, int poolSize,
               bool allowNulls, bool pooled, bool useCache, bool trackChanges, bool forceEncryption, bool allowBatch, bool logQueries,
               string charset, string collation, System.Collections.Hashtable options)
    : this(id, host, database, username, displayName, password, unitName, port, timeout, retryCount, retryDelay, poolSize,
                                                 OptionListHelpers.PackFlags(allowNulls, pooled, useCache, trackChanges, forceEncryption,
                                                       allowBatch, logQueries), charset, collation, OptionListHelpers.MergeOptions(null, options))
    {
        
        
    }
    
    
    
    
    /// <summary>
    /// Takes an already flattened option list and stores that same reference, with null display
    /// name and unit name; ExtendedSettings chains here.
    /// </summary>
    public ConnectionSettings5(int id, string host, string database, string username, string password,
               int port, int timeout, int retryCount, int retryDelay, int poolSize,
               bool allowNulls, bool pooled, bool useCache, bool trackChanges, bool forceEncryption, bool allowBatch,
               bool logQueries, string charset, string collation, System.Collections.Generic.IList<string> options)
    : this(id, host, database, username, ((string)(null)), password, ((string)(null)), port, timeout, retryCount, retryDelay, poolSize,
                                                                               OptionListHelpers.PackFlags(allowNulls, pooled, useCache, trackChanges, forceEncryption, allowBatch, logQueries),
                                                                               charset, collation, options)
    { }
    
    
    
    /// <summary>
    /// The displayName and unitName parameters are not stored in any field; everything else is kept
    /// exactly as given apart from the timeout rule below.
    /// </summary>
    protected ConnectionSettings5(int id, string host, string database, string username, string displayName,
                  string password, string unitName, int port, int timeout, int retryCount,
                  int retryDelay, int poolSize, byte flags, string charset, string collation,
                  System.Collections.Generic.IList<string> options)
    {
        
        this.Id = id;
        
        this.Host = host;
        
        this.Database = database;
        
        this.Username = username;
        
        
        
        this.Password = password;
        
        this.Port = port;
        
        
        
        
        
        // Port 1 with no timeout is the one case where an input is changed. Example: port 1 and
        // timeout 0 give Timeout 1; port 1 and timeout 30 keep 30; port 2 and timeout 0 keep 0.
        if((this.Port == 1 && timeout == 0))
        {
                
            this.Timeout = 1;
            
        }
        else
        {
            
            this.Timeout = timeout;
            
        }
        
        this.RetryCount = retryCount;
        
        this.RetryDelay = retryDelay;
        
        this.PoolSize = poolSize;
        
        
        
        
        this.Flags = flags;
        
        this.Charset = charset;
        
        
        
        
        this.Collation = collation;
        
        this.Options = options;
        
    }
    
    
    /// <summary>
    /// Builds a new instance from explicit values and takes only the option list from source,
    /// sharing it by reference. The display name and unit name passed here are not kept, as with
    /// every base construction.
    /// </summary>
    public static DataProvider.ConnectionSettings5 CopyWithFlags(DataProvider.ConnectionSettings5 source, int id, string host, string database,
                               string username, string displayName, string password, string unitName,
                               int port, int timeout, int retryCount, int retryDelay, int poolSize,
                               bool allowNulls, bool pooled, bool useCache, bool trackChanges,
                               bool forceEncryption, bool allowBatch, bool logQueries, string charset, string collation)
    {
        
        
        DataProvider.ConnectionSettings5 copy =
 new DataProvider.ConnectionSettings5(id, host, database,
                username, displayName, password, unitName, port, timeout, retryCount, retryDelay, poolSize,
                            OptionListHelpers.PackFlags(allowNulls, pooled, useCache, trackChanges, forceEncryption, allowBatch,
                                  logQueries), charset, collation, source.Options);
        return copy;
        
    }
    
    
    
    /// <summary>
    /// Keeps every stored field of source, including the packed Flags byte, and gets a new option
    /// list from MergeOptions, so source's list is left unchanged. Example: source options
    /// ["Mode","a"] with additions {"MODE":"b","Size":"2"} give ["Mode","b","Size","2"]; the
    /// matching key keeps its original spelling and only its value changes.
    /// </summary>
    public static DataProvider.ConnectionSettings5 CopyWithOptions(DataProvider.ConnectionSettings5 source,
                               System.Collections.Hashtable options)
    {
        
        
        DataProvider.ConnectionSettings5 copy =
 new DataProvider.ConnectionSettings5(source.Id, source.Host, source.Database, source.Username,
                                 ((string)(null)), source.Password, ((string)(null)), source.Port,
                source.Timeout, source.RetryCount, source.RetryDelay, source.PoolSize, source.Flags, source.Charset,
                                           source.Collation, OptionListHelpers.MergeOptions(source.Options, options));
        return copy;
        
    }
    
    
    
    public int GetId()
    {
        int result = this.Id;
        
        
        return result;
        
    }
    
    
    
    public string GetHost()
    {
        string result = this.Host;
        
        
        return result;
        
    }
    
    
    
    public string GetDatabase()
    {
        string result = this.Database;
        
        
        return result;
        
    }
    
    
    
    public string GetUsername()
    {
        string result = this.Username;
        
        
        return result;
        
    }
    
    
    /// <summary>
    /// The base class keeps no display name, so this returns null unless overridden, as
    /// ExtendedSettings does; GetUnitName behaves the same way.
    /// </summary>
    public virtual string GetDisplayName()
    {
        string result = null;
        
        
        return result;
        
    }
    
    
    
    public string GetPassword()
    {
        string result = this.Password;
        
        
        return result;
        
    }
    
    
    
    public virtual string GetUnitName()
    {
        string result = null;
        
        
        return result;
        
    }
    
    
    
    public int GetPort()
    {
        int result = this.Port;
        
        
        return result;
        
    }
    
    
    
    public int GetTimeout()
    {
        int result = this.Timeout;
        
        
        return result;
        
    }
    
    
    
    public int GetRetryCount()
    {
        int result = this.RetryCount;
        
        
        return result;
        
    }
    
    
    
    public int GetRetryDelay()
    {
        int result = this.RetryDelay;
        
        
        return result;
        
    }
    
    
    
    public int GetPoolSize()
    {
        int result = this.PoolSize;
        
        
        return result;
        
    }
    
    
    
    /// <summary>
    /// Returns null without any lookup when there is no option list. Otherwise the lookup goes
    /// through FindOption with the fallback, so a key stored as "OTHER:SystemDataType" is also
    /// found when the plain key is absent.
    /// </summary>
    public virtual string GetDataTypeName()
    {
        string result;
        
        if((this.Options != null))
        {
            
            
            result = this.ResolveName("SystemDataType");
            
        }
        else
        {
            
            
            result = null;
            
        }
        return result;
        
    }
    
    
    
    /// <summary>
    /// Reads bit 32, which PackFlags sets from allowNulls; the following accessors read bits 64, 1,
    /// 2, 4, 8 and 16 in the same way, matching the bits PackFlags assigns.
    /// </summary>
    public bool AllowNulls()
    {
        bool result = !((this.Flags & 32) == 0);
        return result;
    }
    
    
    public bool IsPooled()
    {
        bool result = !((this.Flags & 64) == 0);
        return result;
    }
    
    
    
    public bool UseCache()
    {
        bool result = !((this.Flags & 1) == 0);
        return result;
    }
    
    
    
    public bool TrackChanges()
    {
        bool result = !((this.Flags & 2) == 0);
        return result;
    }
    
    
    
    
    public bool ForceEncryption()
    {
        bool result = !((this.Flags & 4) == 0);
        return result;
    }
    
    
    
    public bool AllowBatch()
    {
        bool result = !((this.Flags & 8) == 0);
        return result;
    }
    
    
    
    public bool LogQueries()
    {
        bool result = !((this.Flags & 16) == 0);
        return result;
    }
    
    
    
    public string GetCharset()
    {
        string result = this.Charset;
        
        
        return result;
        
    }
    
    
    
    public string GetCollation()
    {
        string result = this.Collation;
        
        
        return result;
        
    }
    
    
    
    /// <summary>
    /// Case-insensitive lookup in Options with the "OTHER:" fallback; null when Options is null or
    /// neither form of the key is present.
    /// </summary>
    public string ResolveName(string key)
    {
        string result = OptionListHelpers.FindOption(this.Options, key);
        
        
        return result;
        
    }
    
    
    
    /// <summary>
    /// Keys only, in list order; the shared zero-length array when Options is null.
    /// </summary>
    public string[] GetNames()
    {
        
        string[] result = OptionListHelpers.GetKeys(this.Options);
        return result;
        
    }
    
    
    /// <summary>
    /// Returns the stored list itself rather than a copy, so callers such as GetOptionsOf see the
    /// same list object this instance holds.
    /// </summary>
    internal System.Collections.Generic.IList<string>
        GetOptionList()
    {
        System.Collections.Generic.IList<string>
            result = this.Options;
        return result;
    }
}
internal  class ProtocolMarker
{
    
    
    
    public ProtocolMarker()
    {
        
    }
}

internal class ProtocolTag
{
    
    public ProtocolTag()
    {
        
    }
}
/// <summary>
/// Pairs an integer code with a type; the two shared static instances carry codes 0 and 1 with no
/// type.
/// </summary>
internal class TypeTag
{
    public readonly int Code ;
    public readonly      System.Type       ValueType ;
    public TypeTag(int code, System.Type valueType)
    {
        Code = code;
        ValueType = valueType;
    }
    public static
         TypeTag
               Zero = new TypeTag(0, null);
    public static
         TypeTag
               One = new TypeTag(1, null);
    
}


/// <summary>
/// Property store over an IDatabase: every read goes through GetOption, which asks the database for
/// the named connection option, and the typed readers pass a caller-supplied default along.
/// </summary>
internal     class SettingsAccessor
: IPropertyStore
{
    
    
    
    /// <summary>
    /// Set once by the constructor; a null database makes every option call throw, which
    /// GetIntOption and SetOption absorb while GetOption, GetBoolOption and the database getter do
    /// not.
    /// </summary>
    private     IDatabase database = null;
    
    public SettingsAccessor(IDatabase database)
    {
        this.database = database;
        
    }
    
    
    
    public string GetOption(string name)
    {
        string result = this.database.GetConnectionOption(name);
        
        
        return result;
        
    }
    
    /// <summary>
    /// Hands the raw option text and the default to StringUtil.tF; unlike GetIntOption, an
    /// exception from the lookup is not caught here.
    /// </summary>
    public bool GetBoolOption(string name, bool defaultValue)
    {
        bool result = StringUtil.tF(this.GetOption(name), defaultValue);
        
        
        return result;
        
    }
    
    
    
    /// <summary>
    /// Any exception, whether from the database lookup or from StringUtil.tk, is caught and
    /// replaced by defaultValue, so a failed read returns the same result as a call that yields the
    /// default.
    /// </summary>
    public int GetIntOption(string name, int defaultValue)
    {
    
        try
        {
    
        
            int
           result= StringUtil.tk(this.GetOption(name), defaultValue);return result;
    
        }
        catch(System.Exception)
        {
    
        
           int fallback= defaultValue;return fallback;
    
        }
        
        
    }
    
    
    
    /// <summary>
    /// Every exception from the database is swallowed, so a failed write returns normally and the
    /// caller receives no sign of it.
    /// </summary>
    public void SetOption(string name, string value)
    {
        try
        {
            
            this.database.SetConnectionOption(name, value);
            
        }
        catch(System.Exception)
        { }
        
        
        }
    
    
    
    public IDatabase GetConnection()
    {
        IDatabase result = this.database;
        
        
        return result;
        
    }
    
}


/// <summary>
/// Typed Get/Set over a Hashtable that is itself the storage. Set writes through a Synchronized
/// wrapper around this same table, while Get and Set's read of the previous value use the table
/// directly; Clone makes a shallow copy.
/// </summary>
internal      class SynchronizedTable<TKey, TValue>
: System.Collections.Hashtable
{
    private readonly
        System.Collections.Hashtable
        synchronizedView;
    public SynchronizedTable()
    {
        // The wrapper wraps this instance, so writes made through it land in this table and are
        // visible to Get.
        this.synchronizedView =
            System.Collections.Hashtable.Synchronized(((System.Collections.Hashtable)(this)));
    }
    /// <summary>
    /// A missing key gives null from the indexer, which casts to null for a reference TValue; for a
    /// non-nullable value-type TValue the cast of null throws.
    /// </summary>
    public TValue Get(TKey key)
    {
        TValue result =
           ((TValue)(this[key]));
        return result;
    }
    /// <summary>
    /// Returns the value the key held before the write, or default(TValue) when it was absent or
    /// stored as null. Example: Set("a",1) on an empty table returns the default, and a following
    /// Set("a",2) returns 1. A null value is stored under the key rather than removing it.
    /// </summary>
    public virtual TValue Set(TKey key, TValue value)
    {
        
        object previous =
            this[key];
        this.synchronizedView[key] =
            ((object)(value));
        TValue result;
        if(previous != null)
        {
            
                
            
                result =
               ((TValue)(previous));
            
        }
        else
        {
            
            
            result = default(TValue);
            
        }
        
        
        
        return result;
        
    }
    
    /// <summary>
    /// Enumerates this table and Adds each pair to a fresh instance; values are the same object
    /// references, not copies. The result is a SynchronizedTable&lt;TKey, TValue&gt; even when
    /// called on a subclass such as ParameterTable.
    /// </summary>
    public override object Clone()
    {
        
        
        SynchronizedTable
    <TKey,
                                              TValue> copy =
        new SynchronizedTable
    <TKey, TValue> ();
        
        System.Collections.IDictionaryEnumerator
            entries = this.GetEnumerator();
        
        for(;entries.MoveNext();)
        {
                
            copy.Add(entries.Key, entries.Value);
                
        }
        
        
        return
        ((object)(copy)) ;
        
    }
}
/// <summary>
/// String-keyed table of object values; all behaviour is inherited.
/// </summary>
internal   class ParameterTable
: SynchronizedTable
<string,
                         object>
{
    
    public ParameterTable()
    {
    }
}
/// <summary>
/// Immutable bag of counts, labels and optional values; every field is set from a constructor
/// argument with no checks or defaults applied.
/// </summary>
internal
     class
           PoolSettings
{
    
    
    public readonly
                int
                                                  Capacity;
    
    
    public readonly int Count;
    public readonly int Limit;
    public readonly int Threshold;
    
    
    public readonly	int Offset;
    
    
    public readonly string Label;
    public readonly string Prefix;
    public readonly			string Suffix;
    
    
    public readonly string Tag;
    public readonly string Source;
    
    public readonly				System.Nullable<int>MinimumValue;
    public readonly				System.Nullable<int>
                                                MaximumValue;
    public readonly					System.Nullable<
                                                    int>
                                                DefaultValue;
    
    public readonly					System.Nullable<
                                                    int>
                                                StepValue;
    
    
    
    public readonly					System.Nullable<
                                                    int>
                                                StartValue;
    
    public readonly					System.Nullable<
                                                    bool>
                                                IsEnabled;
    
    
    
    public readonly						System.Nullable<
                                                        bool>
                                                    IsReadOnly;
    
    public readonly						System.Nullable<
                                                        bool>
                                                    IsHidden;
    
    public      readonly				System.Nullable<
                                                    bool>
                                                IsRequired;
    
        /// <summary>
        /// Passes capacity a second time into the count position and a null StartValue, so Count
        /// always equals Capacity for objects built this way.
        /// </summary>
        public PoolSettings(
                string label,
                int capacity,	   int limit,
                string suffix, string tag, string source, int threshold,
                		  System.Nullable<bool>isEnabled,
                                           int offset,
                          System.Nullable<bool>isReadOnly,
                          System.Nullable<bool>isHidden,
                          System.Nullable<bool>isRequired, string prefix,
                      System.Nullable<int>minimumValue,
                  System.Nullable<int>maximumValue,
                      System.Nullable<int>defaultValue,
                      System.Nullable<int>stepValue)
    : this(label, capacity, limit, suffix, tag, source, threshold, isEnabled, offset, isReadOnly, isHidden, isRequired, prefix, minimumValue, maximumValue, capacity, defaultValue, stepValue, default(System.Nullable<int>))
    {}public PoolSettings(    string label,
                        int capacity,
                        int limit,     string suffix,
                    string tag, string source,int threshold,
                    System.Nullable<bool>
                    isEnabled,
                    int offset, System.Nullable<bool>isReadOnly,System.Nullable<bool>isHidden,
                    System.Nullable<bool>isRequired,
                    string prefix,          System.Nullable<int>minimumValue,
             System.Nullable<int>maximumValue, int count,
             
             System.Nullable<int>defaultValue,System.Nullable<int>stepValue,
             
             System.Nullable<int>startValue)
    {
        this.Label = label;
        
        
        
        this.Capacity = capacity;
        
        
        this.Limit = limit;
        
        this.Suffix = suffix;
        
        
        
        this.Tag = tag;
        
        this.Source = source;
        
        this.Threshold = threshold;
        
        
        this.IsEnabled = isEnabled;
        
        
        
        
        this.Offset = offset;
        
        
        
        this.IsReadOnly = isReadOnly;
        
        this.IsHidden = isHidden;
        
        this.IsRequired = isRequired;
        
        this.Prefix = prefix;
        
        
        this.MinimumValue = minimumValue;
        
        this.MaximumValue = maximumValue;
        
        this.Count = count;
        
        this.DefaultValue = defaultValue;
        
        this.StepValue = stepValue;
        
        
        this.StartValue = startValue;
        
        
    }
}
/// <summary>
/// Per-option store in which the first value set for an option wins; typed getters return a default
/// when the option is missing or holds a value of another type.
/// </summary>
internal  class OptionBag
{
    
    /// <summary>
    /// Does nothing when the option is already present, and returns this for chaining. Example:
    /// SetValue(o, "a").SetValue(o, "b") leaves "a" stored.
    /// </summary>
    public OptionBag SetValue(ConnectionOption option, object value)
    {
        
        this.AddIfMissing(option, value);
        
        OptionBag result = this;
        return result;
        
    }
    
    
    /// <summary>
    /// Missing options read as an empty string, not null.
    /// </summary>
    public string GetString(ConnectionOption option)
    {
        string result = this.GetStringOr(option, "");
        return result;
    }
    
    /// <summary>
    /// A string is returned as is, a string array is handed to StringUtil.tl with "," and true, and
    /// anything else, including a missing option, gives defaultValue. A stored int therefore yields
    /// the default rather than its text.
    /// </summary>
    public string GetStringOr(ConnectionOption option, string defaultValue)
    {
        
        object value = this.Lookup(option);
        string result;
        if(((value is string)))
        {
            
            
            result = (((string)(value)));
            
        }
        else
        {
        if(((value is string[])))
        {
            
            
            result = StringUtil.tl(",", (((string[])(value))), true);
            
        }
        else
        {
            
            
            result = defaultValue;
            
        }
        
        }
        return result;
        
    }
    
    
    
    /// <summary>
    /// Missing or non-array options yield a new empty array on each call, never null.
    /// </summary>
    public string[] GetStringArray(ConnectionOption option)
    {
        
        
        string[] result = this.GetStringArrayOr(option,
                            new string[0]);
        return result;
        
    }
    /// <summary>
    /// Only a stored string[] is returned, as the stored instance itself; a single string is not
    /// wrapped into an array but gives defaultValue.
    /// </summary>
    public string[] GetStringArrayOr(ConnectionOption option, string[] defaultValue)
    {
        
        object value =
            this.Lookup(option);
        string[] result;
        if(((value is string[])))
        {
            
                
            
                result =
               (((string[])(value)));
            
        }
        else
        {
            
            
            result = defaultValue;
            
        }
        
        
        return result;
        
    }
    
    
    
    
    /// <summary>
    /// Missing options read as false.
    /// </summary>
    public bool GetBool(ConnectionOption option)
    {
        
        bool result = this.GetBoolOr(option, false);
        return result;
        
    }
    
    
    
    /// <summary>
    /// Only a boxed bool counts; a string such as "true" gives defaultValue.
    /// </summary>
    public bool GetBoolOr(ConnectionOption option, bool defaultValue)
    {
        
        object value =
            this.Lookup(option);
        bool result;
        if((((value is bool))))
        {
            
                
                result =
               (((bool)(value)));
            
        }
        else
        {
            
            
            result = defaultValue ;
            
        }
        
        
        return result;
        
    }
    
    
    
    /// <summary>
    /// Missing options read as -1, so a stored -1 cannot be told apart from an absent option.
    /// </summary>
    public int GetInt(ConnectionOption option)
    {
        int result = this.GetIntOr(option, -1);
        return result ;
        
    }
    
    
    
    /// <summary>
    /// Only a boxed int counts; a long, a short or a numeric string gives defaultValue.
    /// </summary>
    public int GetIntOr(ConnectionOption option,
                 int defaultValue)
    {
        object value =
            this.Lookup(option);
        int result;
        if(((value is int)))
        {
            
                
                result =
               (((int)(value)));
            
        }
        else
        {
            
                
               result = defaultValue ;
            
        }
        return result;
        
    }
    
    
    
    public object GetObject(ConnectionOption option)
    {
        
        object result = this.Lookup(option);
        return result;
        
    }
    
    
    /// <summary>
    /// A stored null and a missing option both give defaultValue.
    /// </summary>
    public object GetObjectOr(ConnectionOption option,
                    object defaultValue)
    {
        
        object value =
            this.Lookup(option);
        object result;
        if(((value == null)))
        {
            
                result = defaultValue;
            
        }
        else
        {
            
            
            result = value;
            
        }
        return result;
        
    }
    
    private void AddIfMissing(ConnectionOption option,
                  object value)
    {
        
        if((! this.values.ContainsKey
      (option)))
        {
                
            this.values.I(option, value);
            
        }
        
    }
    
    /// <summary>
    /// Checks ContainsKey first, so a missing option returns null without values.j being called.
    /// </summary>
    private     object Lookup(ConnectionOption option)
    {
        
        
        object result;
        if((
             this.values.ContainsKey(option)))
        {
            
                result =
               this.values.j
         (option);
            
        }
        else
        {
            
            
            result = null;
            
        }
        return result;
        
    }
    
    
    /// <summary>
    /// Keyed by ConnectionOption; written only through AddIfMissing.
    /// </summary>
    private
        ConnectionProperties<ConnectionOption,
                                  object> values =
        new
    ConnectionProperties<ConnectionOption,
                                  object> ();
}

internal abstract    class ChannelBase
{
    
    
    
    protected
               ChannelBase()
    {
        
    }
    
    
}
/// <summary>
/// Message with a source, index, code, detail and string properties that WriteTo renders through a
/// SqlBuilder. The protected constructor assigns no fields itself, so instances come only from
/// derived types.
/// </summary>
internal         class DiagnosticMessage
{
    
    
    
    
    
    protected         DiagnosticMessage()
    { }
    
    
    private   ConnectionOwner source;
    public    ConnectionOwner GetSource()
    {
        ConnectionOwner result = this.source;
        return result;
    }
    private int index;
    
    public            int GetIndex()
    {
        int          result = this.index;
        return result;
    }
    private string code;
    
    
    public     string GetCode()
    {
               string
            result = this.code;
        return result;
    }
    
    private string detail;
    
    
    public            string GetDetail()
    {
        
        
        string result =this.detail;
        
        
        return result;
        
    }
    
    private ConnectionProperties<string, string> properties =
        new ConnectionProperties<string, string>();
    
    
    public            System.Collections.Generic.ICollection<string> GetKeys()
    {
        
        
        System.Collections.Generic.ICollection<string> result = this.properties.E();
        return result;
        
    }
    
    /// <summary>
    /// Passes pieces to builder.NM in a fixed order: the source's text, then " [", the index and
    /// "]" only when the index is not 0, then a space and the code, then a line break and the
    /// detail when detail is not null, and finally, when includeProperties is true, a line break,
    /// two spaces and "key: value" per property. Example: source text "Conn", index 2, code "E1",
    /// no detail gives the pieces "Conn", " [", 2, "]", " ", "E1".
    /// </summary>
    public void     WriteTo (SqlBuilder builder, bool includeProperties)
    {
        
        
        
        builder.NM(this.GetSource().ToString());
        
        
        
        // An index of 0 writes no bracketed part at all.
        if((this.index != 0))
        {
            
            
            
            
            
                builder.NM(" [").NM((this.GetIndex())).NM("]");
            
        }
        
        builder.NM(" ").NM(this.GetCode());
        
        
        if((this.detail != null))
        {
                
            
                builder.NM("\r\n").NM(this.GetDetail());
            
        }
        
        
        if(includeProperties)
        {
            
                
                
                
                
                
                System.Collections.Generic.IEnumerator<string> keys = this.GetKeys().GetEnumerator();
            try
            {
                while(keys.MoveNext())
        {
            
            string key = keys.Current;
            string value = this.properties.j(key);
            
            
                    
                    // A value containing a carriage return or line feed is replaced by "(encoded)
                    // " followed by StringUtil.IO's result; if IO throws ParseException, the
                    // original value, line breaks included, is written instead.
                    if(((value.Contains("\r")) ||
                        (value.Contains("\n"))))
                    {
                        
                        
                            
                        
                        
                        
                        try
                        {
                            
                            value = "(encoded) " + StringUtil.IO(value);
                            
                        }
                        catch(ParseException)
                        { }
                        
                        
                    }
            
            
            
            
            
                builder.NM("\r\n").NM("  ");
                builder.NM(key).NM(": ").NM(value);
            
            
            
        }
        }
        finally
        {
            // The enumerator is disposed even when NM or IO throws something other than
            // ParseException.
            if(keys!= null){keys.Dispose();}
        }
        }
        
        
        
        
    }
    
}
/// <summary>
/// Immutable column description; every getter returns a stored constructor argument, and options
/// are read through OptionListHelpers with the "OTHER:" fallback.
/// </summary>
internal    sealed   class ColumnDescriptor3
: IValueResolver
{
    
    private readonly string columnName;
    private readonly   string
        tableName;
    private readonly string schemaName;
    private readonly   string dataType;
    private readonly string defaultValue;
    
    private readonly   string comment;
    private readonly string format;
    private readonly  string precision;
    private readonly string scale;
    private readonly   string remarks;
    private readonly short typeCode;
    private readonly int  ordinal;
    private readonly System.Collections.Generic.IList<string>
        options;
    public ColumnDescriptor3(short typeCode, string columnName, string tableName, string schemaName, string dataType,
               string defaultValue, string comment, string format, string precision,
               string scale, string remarks, int ordinal,
               System.Collections.Generic.IList<string>
               options)
    {
            
                this.typeCode = typeCode;
                
                this.columnName = columnName;
                
                
                this.tableName = tableName;
                
                this.schemaName = schemaName;
                
            
                this.dataType = dataType;
                
                
                
                this.defaultValue = defaultValue;
                
                this.comment = comment;
                
                
                
                
                this.format = format;
                
                this.precision = precision;
                
                
                
                this.scale = scale;
                
                this.remarks = remarks;
                
                this.ordinal = ordinal;
                
                this.options = options;
        
    }
    
    
    public short GetTypeCode()
    {
        short result = typeCode;
        return result;
    }
    
    
    
    public string GetColumnName()
    {
        
        
        string         result = columnName;
        
        return result;
        
    }
    
    
    
    public string GetTableName()
    {
        string result = this.tableName;
        
        
        return result;
        
    }
    
    
    
    public string GetSchemaName()
    {
        string result = schemaName;
        
        
        return result;
        
    }
    
    
    
    public string GetDataType()
    {
        string result = dataType;
        
        
        return result;
        
    }
    
    
    
    public string GetDefaultValue()
    {
        string result = defaultValue;
        
        
        return result;
        
    }
    
    
    
    public string GetComment()
    {
        
        
        string result = this.comment;
        
        
        return result;
        
    }
    
    
    
    public string GetFormat()
    {
        string result = this.format;
        
        
        
        return result;
        
    }
    
    
    
    public string GetPrecision()
    {
        
        string result = precision;
        
        return result;
        
    }
    
    
    public string GetScale()
    {
        
        
        string result = scale;
        
        
        
        return result;
        
    }
    
    
    public string GetRemarks()
    {
        string result = this.remarks;
        
        
        return result;
        
    }
    
    
    
    public string ResolveName(string key)
    {
        string         result = OptionListHelpers.FindOption(this.options, key);
        
        
        return result;
        
    }
    
    public string[] GetNames()
    {
        string[] result = OptionListHelpers.GetKeys(this.options);
        return result;
    }
    
    
    
}
internal        class AuxMarker
{
    
    
    public AuxMarker()
    { }
    
    
}

internal    class AuxTag
{
        
    
    public AuxTag()
    {
        
    }
}


/// <summary>
/// Immutable parameter description that exposes its values both as public readonly fields and
/// through matching getters.
/// </summary>
internal   sealed  class ParameterDescriptor
: IValueResolver
{
    
    
    
    public readonly string Alias;
    public readonly string Description;
    public readonly string Category;
    public readonly string Path;
    
    public readonly string Label;
    public readonly string Value;
    public readonly bool Optional;
    public readonly bool Secret;
    
    
    public readonly int MinLength;
    
    
    public readonly int MaxLength;
    
    
    
    
    
    
    public readonly System.Collections.Generic.IList<string> Options;
    
    /// <summary>
    /// Argument order differs from field order: minLength comes before value and maxLength after
    /// it, so positional callers must follow this order.
    /// </summary>
    public ParameterDescriptor(string alias, string description, string category, string path, string label, bool optional,
               bool secret, int minLength, string value, int maxLength,
               System.Collections.Generic.IList<string> options)
    { 
        
        Alias = alias;
        
        Description = description;
        
        
        this.Category = category;
        
        
        this.Path = path;
        
        Label = label;
        
        Optional = optional;
        Secret = secret;
        
        MinLength = minLength;
        
        
        
        Value = value;
        
        this.MaxLength = maxLength;
        
        Options = options;
        
        
    }
    
    /// <summary>
    /// Builds a new descriptor from the given values and reuses only source's Options, by
    /// reference.
    /// </summary>
    public static ParameterDescriptor
        CopyWith(ParameterDescriptor source,
          string alias, string description, string category,
         string path, string label, bool optional, bool secret, int minLength,
         string value, int maxLength)
    {
        ParameterDescriptor copy = new ParameterDescriptor(alias, description, category, path, label, optional, secret,
                         minLength, value, maxLength, source.Options);
        return copy;
    }
    
    
    
    
    
    
    public string GetAlias()
    {
        string result = Alias;
        return result;
    }
    
    
    
    public string GetDescription()
    {
        string result = Description;
        
        
        return result;
        
    }
    
    
    
    
    
    public string GetCategory()
    {
        string result = Category;
        
        
        return result;
        
    }
    
    
    
    public string GetPath()
    {
        string result = this.Path;
        
        
        return result;
        
    }
    
    
    public string GetLabel()
    {
        string result = Label;
        
        
        return result;
        
    }
    
    
    
    public int GetMinLength()
    {
        int    result = MinLength;
        return result;
    }
    
    
    public string GetValue()
    {
        string result = Value;
        
        
        return result;
        
    }
    
    public bool IsOptional()
    {
        
        
        bool result = Optional;return result;
        
    }
    
    
    public bool IsSecret()
    {
        bool result = Secret;return result;
    }
    
    
    
    public int GetMaxLength()
    {
        int           result = this.MaxLength;
        
        
        
        return result;
        
    }
    
    
    
    public string ResolveName(string key)
    {
        string         result = OptionListHelpers.FindOption(this.Options, key);
        
        
        return result;
        
    }
    
    
    
    public string[] GetNames()
    {
        string[] result = OptionListHelpers.GetKeys(this.Options);
        
        return result;
        
    }
    
    
}
/// <summary>
/// Helpers for flat option lists, where indices 0, 2, 4 and so on hold keys and the next index
/// holds each key's value; key matching uses ordinal comparison that ignores case.
/// </summary>
internal        class OptionListHelpers
{
    
    /// <summary>
    /// Copies existing into a new list, then applies each hashtable entry: when existing had at
    /// least one element, a key already present, ignoring case and without the "OTHER:" fallback,
    /// has its value replaced; otherwise the key and value are appended. Neither input is modified.
    /// A null existing list with null or empty additions gives null.
    /// </summary>
    public        static   System.Collections.Generic.IList<string> MergeOptions
        (System.Collections.Generic.IList<string>                                   existing,
          System.Collections.Hashtable additions)
    {
        
        // False for an empty existing list, in which case no duplicate check is made. Example:
        // existing empty and additions {"a":"1","A":"2"} append both pairs; with a non-empty
        // existing list the second of those keys reached would overwrite the first's value.
        bool hasExisting = existing != null && (existing.Count > 0);
        
        
                      RecordList2<string> merged = null;
        
        
        int count, index;
        
        string key, value;
        
        System.Collections.ArrayList keys;
        
        
        
        
        int position;
        
        
                        System.Collections.Generic.IList<string> result ;
        
        if((existing != null))
        {
            
                
               count = existing.Count;
                
                merged = new RecordList2<string>(count);
                
                for(index = 0; index < count; index += 1)
                {
                        
                    merged.Add(existing[index]);
                        
                }
                
            
        }
        
        if((additions != null && additions.Count > 0))
        {
            
                
                if((existing == null))
                {
                        
                    // Sized for one key and one value per entry.
                    merged = new RecordList2<string>(additions.Count * 2);
                        
                }
                
                keys = new System.Collections.ArrayList(additions.Keys);
                
                
                for(index = 0; index < keys.Count; index++)
                {
                        
                    key = ((string)(keys[index]));
                        
                    // Keys and values are cast to string, so a hashtable holding keys or values of
                    // another type fails the cast.
                    value = ((string)(additions[key]));
                        
                    if(hasExisting)
                    {
                            
                        position = OptionListHelpers.IndexOfKey(merged, key, false);
                            
                        if(position > -1)
                        {
                        // position is the index of the key, so its value sits at position + 1.
                        merged[position + 1] = value;
                            
                            
                        continue;
                        }
                        
                    }
                        
                    merged.Add(key);
                    merged.Add(value);
                        
                }
                
                
            
        }
        
        result = merged;
        
        return result;
        
    }
    
    
    
    
    
    /// <summary>
    /// Returns the value after the matched key, or null when options is null, key is null, or no
    /// key matches even after the "OTHER:" retry. A key stored with a null value also gives null,
    /// the same as a miss.
    /// </summary>
    public        static
                      string FindOption
        (System.Collections.Generic.IList<string> options,
         string key)
    {
        
        int position; string result;
        
        if((options == null))
        {
                result = null;
            
        }
        else
        {
            
               position =
            OptionListHelpers.IndexOfKey(options, key, true);
            
            if((position > -1))
            {
        result = options[position + 1];
                
               
            }
            else
            {
                result = null;
            }
        }
        return result;
        
        
    }
    
    
    
    
    /// <summary>
    /// Null settings give null; otherwise the settings' own list reference, not a copy.
    /// </summary>
    public        static                System.Collections.Generic.IList<string> GetOptionsOf(ConnectionSettings5 settings)
    {
        
        if((settings == null))
        {
               System.Collections.Generic.IList<string>
                result = null;
            
            return result;
        }
        else
        {
            
            
            return          settings.GetOptionList();
            
        }
        
    }
    
    
    /// <summary>
    /// Collects every even-index element in order into an array half the list's length. Example:
    /// ["A","1","B","2"] gives ["A","B"]. A null list yields the shared zero-length EmptyArray.
    /// </summary>
    public        static                string[] GetKeys
        (System.Collections.Generic.IList<string>   options)
    {
            string[] keys = null;
        
        
        
        int index;
        
        string[]  result;
        
        if((options != null))
        {
            
                keys = new string[options.Count / 2];
                
                for(index = 0; index < options.Count; index += 2)
                {
                        
                    keys[index / 2] = options[index];
                    
                }
                
            
        }
        
        result = keys == null ? EmptyArray : keys;
        
        
        
        return result;
        
        
    }
    
    
    
    
    
    /// <summary>
    /// Rebuilds a flat list from any resolver by pairing each name from GetNames with ResolveName
    /// of that name, so the result is a new list, not the resolver's own. Because ResolveName
    /// returns the first case-insensitive match, a list holding "A" and "a" flattens to both names
    /// carrying the first one's value.
    /// </summary>
    public        static
                      System.Collections.Generic.IList<string> Flatten
        (
    IValueResolver resolver)
    {
        
        string[] names = resolver.GetNames();
        
        
        System.Collections.Generic.
         List<string> pairs = new System.Collections.Generic.
        List<string>
                                             (names.Length * 2);
        System.Collections.Generic.IList<string> result;
        
        
        foreach(string name in names)
        {
            pairs.Add(name);
            pairs.Add(resolver.ResolveName(name));
                
        }
        result = pairs;
        
        
        return result;
        
    }
    
    
    /// <summary>
    /// Each true argument sets its own bit, so any combination is encoded. Example: pooled and
    /// useCache true with the rest false gives 64 | 1 = 65. The bits match the accessors on
    /// ConnectionSettings5.
    /// </summary>
    public        static
                                      byte PackFlags
        (
    bool allowNulls,
    bool pooled, bool useCache, bool trackChanges, bool forceEncryption, bool allowBatch, bool logQueries)
    {
            byte flags = 0;
        
        if((useCache == true))
        {
            
            
            flags |= 1;
            
        }
        
        
        if((trackChanges == true))
        {
                
            flags |= 2;
                
        }
        if((forceEncryption == true))
        {
                
            flags |= 4;
            
        }
        
        
        if((allowBatch == true))
        {
            
                
            flags |= 8;
            
        }
        
        
        
        if((logQueries == true))
        {
            
                
                flags |= 16;
            
        }
        
        if((allowNulls == true))
        {
                flags |= 32;
        }
        
        if((pooled == true))
        {
                flags |= 64;
        }
        
        
        byte result = flags;
        return result;
        
    }
    
    
    
    
    
    /// <summary>
    /// Returns a non-null array of the same length as the input, or an empty array for null.
    /// Elements that are already ExtendedSettings are placed as the same instance; others go
    /// through ExtendedSettings.FromSettings, which copies their fields and flattens their options
    /// into a new list.
    /// </summary>
    public        static
                  ExtendedSettings[] ToDescriptors
        (
    ConnectionSettings5[] settings)
    {
                ExtendedSettings[] converted;
        
        
        int index;
        ExtendedSettings[] result;
        
        if((settings == null))
        {
            
            result = new ExtendedSettings[0];
            
        }
        else
        {
            
            
                
                converted = new ExtendedSettings[settings.Length];
                
                for(index = 0; index < settings.Length; index++)
                {
                        
                    if(((settings[index] is ExtendedSettings)))
                    {
                            
                        converted[index] = ((ExtendedSettings)((object)(settings[index])));
                            
                    }
                    else
                    {
                        
                        
                        converted[index] =
                            ExtendedSettings.FromSettings
                        (
                        settings[index].GetId(), settings[index].GetUsername(), settings[index].GetUsername(), settings[index].GetPassword(),
                          settings[index].GetPassword(), settings[index]);
                            
                    }
                        
                }
                
                result = converted;
            
        }
        
        return result;
    }
    
    
    
    /// <summary>
    /// Scans only even indices and returns the matching key's index, or -1. When nothing matches
    /// and useFallback is set, it retries once with "OTHER:" prefixed, passing false so the retry
    /// does not recurse again; keys already carrying the prefix are not retried. Example: list
    /// ["OTHER:Color","red"] and key "color" miss on the first pass, then match at index 0 as
    /// "OTHER:color", so FindOption returns "red".
    /// </summary>
    private                 static
                      int IndexOfKey
        (System.Collections.Generic.IList<string> options,
         string key,
         bool useFallback)
    {
        
        
            int index;
        
            
            int count;
            string entry;
        
        // A null list or null key returns -1 without scanning.
        if((options != null && key != null))
        {
                count = options.Count;
                
                
                for(index = 0; index < count; index += 2)
                {
                    entry = options[index];
            
                   
            
                    if((key.Equals(entry, System.StringComparison.OrdinalIgnoreCase)))
                    {
                            return index;
                        
                    }
                    
            
                        
                }
                
                
                if(useFallback && (!HasPrefix(key, "OTHER:")))
                {
                        return
                        OptionListHelpers.IndexOfKey(options, "OTHER:" + key, false);
                    
                }
        }
        
            
        return -1;
        
        
    }

    
    
    
    /// <summary>
    /// True only when both strings are non-null, text is strictly longer than prefix, text contains
    /// a colon and text starts with prefix ignoring case. Example: "other:X" with "OTHER:" is true;
    /// "OTHER:" alone is false because its length equals the prefix length.
    /// </summary>
    private        static  bool HasPrefix(string text, string prefix)
    {
        
        
        
        bool result;
        if((text == null || prefix == null))
        {
                
                
                
                
                
                result = false;
            
        }
        else
        {
            
            
                
                
                
                
                
                
            if((text.Length <= prefix.Length))
            {
                   
                result = false;
                
            }
            else
            {
                if((text.IndexOf(":") == -1))
                {
                        
                    result = false;
                        
                }
                else
                {
                        
                        
                        
                        result = text.StartsWith(prefix, System.StringComparison.OrdinalIgnoreCase);
                        
                }
            }
        }
        return result;
    }
    
    
    
    
    /// <summary>
    /// Shared zero-length result returned by GetKeys for a null list.
    /// </summary>
    private    static
             string[] EmptyArray = new string[0];
    
    
    
    
    
}

/// <summary>
/// Settings that also keep a display name and unit name, which the base class discards, and return
/// them from the overridden getters.
/// </summary>
internal             class ExtendedSettings
: ConnectionSettings5
{
    private string displayName;
    private string unitName;
    
    
    
    
    /// <summary>
    /// Chains to the base overload that takes a flat option list, storing options by reference; the
    /// two extra strings are assigned after the base constructor has run.
    /// </summary>
    public        ExtendedSettings(int id, string host, string database, string username, string displayName,
               string password, string unitName, int port, int timeout, int retryCount, int retryDelay, int poolSize,
               bool allowNulls, bool pooled, bool useCache, bool trackChanges, bool forceEncryption, bool allowBatch, bool logQueries,
               string charset, string collation, System.Collections.Generic.IList<string> options)
    : base(id, host, database, username, password, port, timeout, retryCount, retryDelay, poolSize, allowNulls, pooled, useCache, trackChanges, forceEncryption, allowBatch, logQueries,
                                                                      charset, collation, options)
    {
        
        this.displayName = displayName;
        this.unitName = unitName;
        
    }
    
    
    /// <summary>
    /// Copies host, database, port, timeout, retry, pool, charset and collation from source and
    /// re-packs its seven flags through the accessors, so the new Flags byte matches source's for
    /// bits 1 to 64. Options come from Flatten, giving a new list that no longer shares source's
    /// list; id and credentials come from the arguments, not from source.
    /// </summary>
    public static DataProvider.ExtendedSettings FromSettings(int id, string username, string displayName, string password, string unitName,
                               DataProvider.ConnectionSettings5 source)
    {
                   
                   
                       
                   
        DataProvider.ExtendedSettings result =
 new DataProvider.ExtendedSettings(id,
                source.GetHost(), source.GetDatabase(), username, displayName, password, unitName,
                source.GetPort()                        , source.GetTimeout()                              , source.GetRetryCount(), source.GetRetryDelay(), source.GetPoolSize(),
                                  
                   source.AllowNulls() , source.IsPooled(), source.UseCache(), source.TrackChanges(), source.ForceEncryption(), source.AllowBatch(), source.LogQueries(), source.GetCharset(), source.GetCollation(),
                                        OptionListHelpers.Flatten(source));
        return result;
        
    }
    
    
    
    
    public override string GetDisplayName()
    {
        string result = displayName;
        return result;
    }
    
    
    public override string GetUnitName()
    {
        string result = this.unitName;
        
        
        return result;
        
    }
    
    
}


internal    class ValueHolder
{
    
    
    private readonly string value;
    
    public ValueHolder(string value)
    {
        this.value = value;
    }
    
    public string GetValue()
    {
        string result = value;
        return result;
    }
    
    
}


/// <summary>
/// Holds the two arrays it was given and returns the same array instances, so element changes are
/// visible to every holder of them.
/// </summary>
internal     class DescriptorSet
{
    
    
    
    private readonly    ExtendedSettings[] settings;
    private readonly  ParseOptions[] extras;
    
    public DescriptorSet(ExtendedSettings[] settings, ParseOptions[] extras)
    {
        
        this.settings = settings;
        this.extras = extras;
    }
    
    
    public        virtual   ExtendedSettings[] GetSettings()
    {
        
        
        ExtendedSettings[] result = settings;
        
        
        
        return result;
        
    }
    
    
    
    public            virtual ParseOptions[] GetExtras()
    {
        ParseOptions[] result = this.extras;
        return result;
    }
    
    
}


/// <summary>
/// Immutable description with a type code, text fields and an option list searched the same way as
/// in the other IValueResolver types.
/// </summary>
internal  sealed   class ConnectionDescriptor
: IValueResolver
{
    private readonly short typeCode;
    private readonly string name;
    private readonly string title;
    private readonly string description;
    private readonly  string hint;
    private readonly string reference;
    private readonly System.Collections.Generic.IList<string> options;
    public ConnectionDescriptor(short typeCode, string name, string title, string description, string hint,
               string reference,
               System.Collections.Generic.IList<string> options)
    {
        this.typeCode = typeCode;
        
        
        this.name = name;
        
        this.title = title;
        
        
        this.description = description;
        
        
        this.hint = hint;
        
        this.reference = reference;
        
        this.options = options;
        
        
        
    }
    
    
    
    public short GetTypeCode()
    {
        short result = this.typeCode;
        
        
        return result;
        
    }
    
    
    public string GetName()
    {
        string result = name;
        
        
        return result;
        
    }
    
    
    public string GetTitle()
    {
        string  result = title;
        
        
        return result;
        
    }
    
    
    public string GetDescription()
    {
        string result = description;
        
        return result;
        
    }
    
    
    public string GetHint()
    {
        string result = hint;
        
        
        return result;
        
    }
    
    public string GetReference()
    {
        string result = this.reference;
        
        
        
        return result;
        
    }
    
    
    
    
    public string ResolveName(string key)
    {
        string result = OptionListHelpers.FindOption(options, key);
        
        
        return result;
        
    }
    
    public string[] GetNames()
    {
        string[] result = OptionListHelpers.GetKeys(options);
        return result;
    }
    
    
    
}
}
