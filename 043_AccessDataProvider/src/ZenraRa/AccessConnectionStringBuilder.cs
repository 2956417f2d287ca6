/*
 * Keeps the settings of an Access data provider both as typed fields and as strings in the
 * DbConnectionStringBuilder base store, and turns them to and from connection-string text. The
 * indexer reads and writes through TryGetValue and TrySetValue. These strip whitespace from the
 * key and lowercase it, so "Max Rows", "maxrows" and "MAX ROWS" all reach the same property. The
 * sixteen typed settings are named in Keys. Keys from a fixed lowercase list, or keys starting
 * with "_persist_", go to a separate UndocumentedProperties dictionary instead of the base store.
 * Property setters update their field and then copy the value into the base store through
 * SetValue, while Clear and Remove put the fields back to the defaults that the DefaultValue
 * attributes also declare.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data.Common;
using System.Drawing;
using System.Drawing.Design;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using AccessDataProvider;
namespace ZenraRa{
/// <summary>
/// Each typed setting is kept twice: in its field, which TryGetValue reads, and as a string in the
/// base store under its spaced display name, which every property setter keeps in step.
/// </summary>
[TypeConverter(typeof(AccessConnectionStringBuilderPropertySorter))]
[DefaultProperty("DataSource")]
public class AccessConnectionStringBuilder : DbConnectionStringBuilder
{
	/// <summary>
	/// Backing fields for the typed settings. Clear and Remove reset them to defaults, and no
	/// setter validates or clamps the values they receive.
	/// </summary>
	string _BrowsableSchemas;
	string _DataSource;
	bool _IncludeMSysTables;
	string _Location;
	string _Logfile;
	string _LogModules;
	int _MaximumColumnSize;
	int _MaxLogFileCount;
	string _MaxLogFileSize;
	int _MaxRows;
	string _Other;
	bool _Readonly;
	string _RTK;
	string _Tables;
	string _Verbosity;
	string _Views;
	private Dictionary<string, string> _undocumentedProperties;
	private List<string> _providerUndocumentedPropertyList;
	/// <summary>
	/// An empty string takes the else branch of the ConnectionString setter, so a new builder
	/// starts with every field at its default.
	/// </summary>
	public AccessConnectionStringBuilder() : this("")
	{
	}

	/// <summary>
	/// Built once by the Keys getter and then reused. It holds the spaced display names, not the
	/// compact forms that TryGetValue compares against.
	/// </summary>
	ReadOnlyCollection<string> _validKeyWords = null;
	/// <summary>
	/// Case-insensitive ordinal comparison used for keyword matching. Field initializers run before
	/// any constructor body, so it is already set even though it is declared after the first
	/// constructor.
	/// </summary>
	StringComparer _comparer = StringComparer.OrdinalIgnoreCase;
	
	public AccessConnectionStringBuilder(string connString)
	{
		// Clear runs first, so any setting the connection string leaves out keeps its default and
		// the hidden-settings dictionary starts empty.
		Clear();
		ConnectionString = connString;
	}
		
	/// <summary>
	/// Declared with new rather than override, so code that holds this object as a
	/// DbConnectionStringBuilder reads and writes the base property and bypasses this logic.
	/// </summary>
	new public string ConnectionString
	{
		get
		{
			// Walks the spaced names from Keys and lowercases each one, so "Max Rows" becomes "max
			// rows". A name is emitted only when ShouldSerialize accepts that lowercased form.
			ConnectionStringWriter sB = new ConnectionStringWriter();
			foreach (string key in this.Keys)
			{
				string lcKeyword = key.ToLowerInvariant();
				if(ShouldSerialize(lcKeyword))
				{ 
					object value = null;
					if (TryGetValue(lcKeyword, out value))
					{
						// The value is fetched again through the indexer, which strips the space,
						// and is written with invariant culture: MaxRows -1 becomes "-1" and
						// Readonly true becomes "True". A null value is passed on as null.
						sB.Add(lcKeyword, (this[lcKeyword] == null ? null : Convert.ToString(this[lcKeyword], System.Globalization.CultureInfo.InvariantCulture)));
					}
				}
			}
			
			// Hidden settings follow the typed ones, in the order of the provider list, and only
			// when a value was stored. Keys starting with "_persist_" are accepted by TrySetValue
			// but are not in this list, so they are not written here.
			foreach (string key in this.ProviderUndocumentedPropertyList)
			{
				string lcKeyword = key.ToLowerInvariant();
				
				if (this.UndocumentedProperties.ContainsKey(lcKeyword))
				{
					sB.Add(lcKeyword, this.UndocumentedProperties[lcKeyword]);
				}
			}
			return sB.Build();
		} 
		set
		{
			if (!(string.IsNullOrEmpty(value)))
			{
				// A non-empty string is read pair by pair and rebuilt with ConnectionStringWriter
				// before the base setter parses it. A null or empty string goes straight to the
				// base setter.
				ConnectionStringReader sX = new ConnectionStringReader(value);
				ConnectionStringWriter sB = new ConnectionStringWriter();
			
				ConnectionStringPair pair;
				while ((pair = sX.Next()) != null)
				{
					sB.Add(pair.Key, pair.Value);
				}
			
				base.ConnectionString = sB.Build();
			}
			else
			{
				base.ConnectionString = value;
			}
		}
	}	
	
	[Description("This property restricts the schemas reported to a subset of the available schemas. For example, BrowsableSchemas=SchemaA,SchemaB,SchemaC.")]
	[DefaultValue("")]
	[DisplayName("Browsable Schemas")]
	[RefreshProperties(RefreshProperties.All)]
	[Category("Schema")]
	public string BrowsableSchemas
	{
		get { 
			return _BrowsableSchemas; 
		}
		set { 
			// Every property setter has this shape: store the typed field, then copy it into the
			// base store under the spaced display name through SetValue. The getter reads only the
			// field.
			_BrowsableSchemas = value;
			SetValue("Browsable Schemas", value);
		}
	}	
	[RefreshProperties(RefreshProperties.All)]
	[DisplayName("Data Source")]
	[Editor(typeof(FileSelector), typeof(UITypeEditor))]
	[MyBrowsable]
	[DefaultValue("")]
	[Description("The full path and name of the MS Access database file.")]
	[Category("Database")]
	public string DataSource
	{
		get { 
			return _DataSource; 
		}
		set { 
			_DataSource = value;
			// No path or file check is made. Any string is stored as given, and null is kept in
			// the field and passed on to the base as null.
			SetValue("Data Source", value);
		}
	}	
	[DisplayName("Include MSys Tables")]
	[DefaultValue(false)]
	[RefreshProperties(RefreshProperties.All)]
	[Category("")]
	[Description("Set this property to the true value to allow querying from the system tables.")]
	public bool IncludeMSysTables
	{
		get { 
			return _IncludeMSysTables; 
		}
		set { 
			_IncludeMSysTables = value;
			// SetValue turns the bool into "True" or "False" for the base store.
			SetValue("Include MSys Tables", value);
		}
	}	
	[RefreshProperties(RefreshProperties.All)]
	[DefaultValue("%APPDATA%\\EvdeFen\\Access Data Provider\\Schema")]
	[Editor(typeof(FolderSelector), typeof(UITypeEditor))]
	[Category("Schema")]
	[DisplayName("Location")]
	[Description("A path to the directory that contains the schema files defining tables, views, and stored procedures.")]
	public string Location
	{
		get { 
			return _Location; 
		}
		set { 
			_Location = value;
			// The %APPDATA% token is stored as literal text, and nothing in this class expands it.
			SetValue("Location", value);
		}
	}	
	[DisplayName("Logfile")]
	[RefreshProperties(RefreshProperties.All)]
	[Editor(typeof(FileSelector), typeof(UITypeEditor))]
	[DefaultValue("")]
	[Description("A filepath which designates the name and location of the log file.")]
	[Category("Logging")]
	public string Logfile
	{
		get { 
			return _Logfile; 
		}
		set { 
			_Logfile = value;
			SetValue("Logfile", value);
		}
	}	
	[DisplayName("Log Modules")]
	[RefreshProperties(RefreshProperties.All)]
	[Category("Logging")]
	[Description("Core modules to be included in the log file.")]
	[DefaultValue("")]
	public string LogModules
	{
		get { 
			return _LogModules; 
		}
		set { 
			_LogModules = value;
			SetValue("Log Modules", value);
		}
	}	
	[DisplayName("Maximum Column Size")]
	[DefaultValue(16000)]
	[RefreshProperties(RefreshProperties.All)]
	[Category("")]
	[Description("The maximum column size.")]
	public int MaximumColumnSize
	{
		get { 
			return _MaximumColumnSize; 
		}
		set { 
			_MaximumColumnSize = value;
			// There is no range check, so zero or negative sizes are stored as given. SetValue
			// formats the number with the current culture.
			SetValue("Maximum Column Size", value);
		}
	}	
	[DisplayName("Max Log File Count")]
	[RefreshProperties(RefreshProperties.All)]
	[Category("Logging")]
	[Description("A string specifying the maximum file count of log files.")]
	[DefaultValue(-1)]
	public int MaxLogFileCount
	{
		get { 
			return _MaxLogFileCount; 
		}
		set { 
			_MaxLogFileCount = value;
			// The -1 default comes from Clear and the DefaultValue attribute; this setter accepts
			// any int.
			SetValue("Max Log File Count", value);
		}
	}	
	[DisplayName("Max Log File Size")]
	[RefreshProperties(RefreshProperties.All)]
	[Category("Logging")]
	[Description("A string specifying the maximum size in bytes for a log file (for example, 10 MB).")]
	[DefaultValue("100MB")]
	public string MaxLogFileSize
	{
		get { 
			return _MaxLogFileSize; 
		}
		set { 
			_MaxLogFileSize = value;
			// Size text such as "100MB" is stored unparsed, and its format is not checked here.
			SetValue("Max Log File Size", value);
		}
	}	
	[DefaultValue(-1)]
	[Description("Limits the number of rows returned rows when no aggregation or group by is used in the query. This helps avoid performance issues at design time.")]
	[Category("")]
	[RefreshProperties(RefreshProperties.All)]
	[DisplayName("Max Rows")]
	public int MaxRows
	{
		get { 
			return _MaxRows; 
		}
		set { 
			_MaxRows = value;
			SetValue("Max Rows", value);
		}
	}	
	[Description("These hidden properties are used only in specific use cases.")]
	[DefaultValue("")]
	[Category("")]
	[RefreshProperties(RefreshProperties.All)]
	[DisplayName("Other")]
	public string Other
	{
		get { 
			return _Other; 
		}
		set { 
			_Other = value;
			SetValue("Other", value);
		}
	}	
	[DefaultValue(false)]
	[RefreshProperties(RefreshProperties.All)]
	[Description("You can use this property to enforce read-only access to Microsoft Access from the provider.")]
	[Category("")]
	[DisplayName("Readonly")]
	public bool Readonly
	{
		get { 
			return _Readonly; 
		}
		set { 
			_Readonly = value;
			SetValue("Readonly", value);
		}
	}	
	[RefreshProperties(RefreshProperties.All)]
	[Description("The runtime key used for licensing.")]
	[Category("")]
	[DefaultValue("")]
	[DisplayName("RTK")]
	public string RTK
	{
		get { 
			string d = _RTK; 
			return d; 
		}
		set { 
			_RTK = value;
			SetValue("RTK", value);
		}
	}	
	[DefaultValue("")]
	[Description("This property restricts the tables reported to a subset of the available tables. For example, Tables=TableA,TableB,TableC.")]
	[RefreshProperties(RefreshProperties.All)]
	[DisplayName("Tables")]
	[Category("Schema")]
	public string Tables
	{
		get { 
			return _Tables; 
		}
		set { 
			_Tables = value;
			SetValue("Tables", value);
		}
	}	
	[Description("The verbosity level that determines the amount of detail included in the log file.")]
	[DefaultValue("1")]
	[Category("Logging")]
	[RefreshProperties(RefreshProperties.All)]
	[DisplayName("Verbosity")]
	public string Verbosity
	{
		get { 
			return _Verbosity; 
		}
		set { 
			_Verbosity = value;
			SetValue("Verbosity", value);
		}
	}	
	[Description("Restricts the views reported to a subset of the available tables. For example, Views=ViewA,ViewB,ViewC.")]
	[DefaultValue("")]
	[DisplayName("Views")]
	[Category("Schema")]
	[RefreshProperties(RefreshProperties.All)]
	public string Views
	{
		get { 
			return _Views; 
		}
		set { 
			_Views = value;
			SetValue("Views", value);
		}
	}	

	#region IDictionary
	public override object this[string key]
	{
		get
		{
				object value = null;
				// Lookup goes through TryGetValue, so spaced and compact names both work, and a
				// listed hidden key with no value returns null instead of throwing. Typed settings
				// come back boxed as their own type, for example an int for "Max Rows", not as the
				// string in the base store.
				bool kExists = TryGetValue(key, out value);
				if (kExists) 
					return value;
				else
					throw InvalidKeyword(key);
				
		}
		set
		{
			// TrySetValue converts the value to the property's type first. A bad value such as
			// "abc" for "Max Rows" throws from Convert.ToInt32 before any field changes, and an
			// unknown key throws ArgumentException.
			if (!TrySetValue(key, value))
				throw InvalidKeyword(key);
		}
	}

	/// <summary>
	/// The typed fields, the hidden-settings dictionary and the base store are all reset here.
	/// </summary>
	public override void Clear()
	{
		// base.Clear empties only the string store. The defaults below live only in the fields
		// until a setter writes them back.
		base.Clear();
		this._BrowsableSchemas = "";

		this._DataSource = "";

		this._IncludeMSysTables = false;

		// Each default here must match its DefaultValue attribute and the matching branch of
		// Remove; all three places hold the same value.
		this._Location = "%APPDATA%\\EvdeFen\\Access Data Provider\\Schema";

		this._Logfile = "";

		this._LogModules = "";

		this._MaximumColumnSize = 16000;

		this._MaxLogFileCount = -1;

		this._MaxLogFileSize = "100MB";

		this._MaxRows = -1;

		this._Other = "";

		this._Readonly = false;

		this._RTK = "";

		this._Tables = "";

		this._Verbosity = "1";

		this._Views = "";
		// Dropping the dictionary discards every hidden and "_persist_" value, and the
		// UndocumentedProperties getter makes a new empty one on next use. The provider list is
		// not reset.
		this._undocumentedProperties = null;
	}
	
	public override ICollection Keys
	{
		get {
			// The list is built on first use and cached. It holds only the sixteen typed settings,
			// never hidden or "_persist_" keys.
			if (_validKeyWords == null)
			{
				List<string> kwlist = new List<string>();

				kwlist.Add("Browsable Schemas");

				kwlist.Add("Data Source");

				kwlist.Add("Include MSys Tables");

				kwlist.Add("Location");

				kwlist.Add("Logfile");

				kwlist.Add("Log Modules");

				kwlist.Add("Maximum Column Size");

				kwlist.Add("Max Log File Count");

				kwlist.Add("Max Log File Size");

				kwlist.Add("Max Rows");

				kwlist.Add("Other");

				kwlist.Add("Readonly");

				kwlist.Add("RTK");

				kwlist.Add("Tables");

				kwlist.Add("Verbosity");

				kwlist.Add("Views");

			_validKeyWords = new ReadOnlyCollection<string>(kwlist.ToArray());
			}
			// The read-only wrapper stops callers from changing the cached names through the
			// returned collection.
			ICollection lBA = _validKeyWords; 
			return lBA; 
		}
	}
	
	/// <summary>
	/// A hidden key is dropped from UndocumentedProperties first and gives true. For any other key:
	/// Only the spaced display names match here, for example "Data Source" but not "DataSource".
	/// The field is reset to its default only when the base actually held the key. Otherwise the
	/// method returns false and the field keeps its value.
	/// </summary>
	public override bool Remove(string key)
	{
		// Whitespace is stripped and the key lowercased to match how hidden keys are stored, so
		// "Batch Size" removes "batchsize".
		if (UndocumentedProperties.Remove(regex.Replace(key, string.Empty).ToLowerInvariant()))
		{
			return true;
		}
		// The comparer ignores case, so "data source" also matches below. base.Remove is tried
		// only after the name matches.
		if (_comparer.Compare(key, "Browsable Schemas") == 0 && base.Remove(key)) 
		{
			_BrowsableSchemas = "";
			return true;
		}
		else if (_comparer.Compare(key, "Data Source") == 0 && base.Remove(key)) 
		{
			_DataSource = "";
			return true;
		}
		else if (_comparer.Compare(key, "Include MSys Tables") == 0 && base.Remove(key)) 
		{
			_IncludeMSysTables = false;
			return true;
		}
		else if (_comparer.Compare(key, "Location") == 0 && base.Remove(key)) 
		{
			_Location = "%APPDATA%\\EvdeFen\\Access Data Provider\\Schema";
			return true;
		}
		else if (_comparer.Compare(key, "Logfile") == 0 && base.Remove(key)) 
		{
			_Logfile = "";
			return true;
		}
		else if (_comparer.Compare(key, "Log Modules") == 0 && base.Remove(key)) 
		{
			_LogModules = "";
			return true;
		}
		else if (_comparer.Compare(key, "Maximum Column Size") == 0 && base.Remove(key)) 
		{
			_MaximumColumnSize = 16000;
			return true;
		}
		else if (_comparer.Compare(key, "Max Log File Count") == 0 && base.Remove(key)) 
		{
			_MaxLogFileCount = -1;
			return true;
		}
		else if (_comparer.Compare(key, "Max Log File Size") == 0 && base.Remove(key)) 
		{
			_MaxLogFileSize = "100MB";
			return true;
		}
		else if (_comparer.Compare(key, "Max Rows") == 0 && base.Remove(key)) 
		{
			_MaxRows = -1;
			return true;
		}
		else if (_comparer.Compare(key, "Other") == 0 && base.Remove(key)) 
		{
			_Other = "";
			return true;
		}
		else if (_comparer.Compare(key, "Readonly") == 0 && base.Remove(key)) 
		{
			_Readonly = false;
			return true;
		}
		else if (_comparer.Compare(key, "RTK") == 0 && base.Remove(key)) 
		{
			_RTK = "";
			return true;
		}
		else if (_comparer.Compare(key, "Tables") == 0 && base.Remove(key)) 
		{
			_Tables = "";
			return true;
		}
		else if (_comparer.Compare(key, "Verbosity") == 0 && base.Remove(key)) 
		{
			_Verbosity = "1";
			return true;
		}
		else if (_comparer.Compare(key, "Views") == 0 && base.Remove(key)) 
		{
			_Views = "";
			return true;
		}
		else
			return false;
	}

	public override bool ContainsKey(string keyword)
	{

		// Each typed setting is accepted in compact or spaced form, ignoring case. Unlike
		// TryGetValue, no whitespace is stripped, so "Max  Rows" with two spaces falls through to
		// the base check.
		if ((_comparer.Compare(keyword, "BrowsableSchemas") == 0 || _comparer.Compare(keyword, "Browsable Schemas") == 0))
		{
			return true;
		}
		else if ((_comparer.Compare(keyword, "DataSource") == 0 || _comparer.Compare(keyword, "Data Source") == 0))
		{
			return true;
		}
		else if ((_comparer.Compare(keyword, "IncludeMSysTables") == 0 || _comparer.Compare(keyword, "Include MSys Tables") == 0))
		{
			return true;
		}
		else if ((_comparer.Compare(keyword, "Location") == 0 || _comparer.Compare(keyword, "Location") == 0))
		{
			return true;
		}
		else if ((_comparer.Compare(keyword, "Logfile") == 0 || _comparer.Compare(keyword, "Logfile") == 0))
		{
			return true;
		}
		else if ((_comparer.Compare(keyword, "LogModules") == 0 || _comparer.Compare(keyword, "Log Modules") == 0))
		{
			return true;
		}
		else if ((_comparer.Compare(keyword, "MaximumColumnSize") == 0 || _comparer.Compare(keyword, "Maximum Column Size") == 0))
		{
			return true;
		}
		else if ((_comparer.Compare(keyword, "MaxLogFileCount") == 0 || _comparer.Compare(keyword, "Max Log File Count") == 0))
		{
			return true;
		}
		else if ((_comparer.Compare(keyword, "MaxLogFileSize") == 0 || _comparer.Compare(keyword, "Max Log File Size") == 0))
		{
			return true;
		}
		else if ((_comparer.Compare(keyword, "MaxRows") == 0 || _comparer.Compare(keyword, "Max Rows") == 0))
		{
			return true;
		}
		else if ((_comparer.Compare(keyword, "Other") == 0 || _comparer.Compare(keyword, "Other") == 0))
		{
			return true;
		}
		else if ((_comparer.Compare(keyword, "Readonly") == 0 || _comparer.Compare(keyword, "Readonly") == 0))
		{
			return true;
		}
		else if ((_comparer.Compare(keyword, "RTK") == 0 || _comparer.Compare(keyword, "RTK") == 0))
		{
			return true;
		}
		else if ((_comparer.Compare(keyword, "Tables") == 0 || _comparer.Compare(keyword, "Tables") == 0))
		{
			return true;
		}
		else if ((_comparer.Compare(keyword, "Verbosity") == 0 || _comparer.Compare(keyword, "Verbosity") == 0))
		{
			return true;
		}
		else if ((_comparer.Compare(keyword, "Views") == 0 || _comparer.Compare(keyword, "Views") == 0))
		{
			return true;
		}
		else
			return base.ContainsKey(keyword);
	}
	/// <summary>
	/// Builds the exception and returns it rather than throwing, so the caller writes the throw
	/// itself.
	/// </summary>
	private Exception InvalidKeyword(string keyword)
	{
		return new ArgumentException(MessageFormatter.Format("Keyword not supported: '{0}'", keyword));
	}
	// Utility methods
	private void SetValue(string key, object value)
	{
		// Writes through base[] rather than this[], because this[] would call TrySetValue and the
		// property setter, which would call SetValue again without end. Non-null values are
		// formatted with the current culture, unlike the invariant culture the ConnectionString
		// getter uses.
		base[key] = (value == null ? null : Convert.ToString(value));
	}
	
	/// <summary>
	/// Shared by all instances. It matches runs of whitespace, so with lowercasing "Max Log File
	/// Size" becomes "maxlogfilesize".
	/// </summary>
	static Regex regex = new Regex(@"\s+");
	public override bool TryGetValue(string key, out object value)
	{
		// Normalizing first lets callers use any spacing or case. A null key throws from
		// Regex.Replace rather than returning false.
		key = regex.Replace(key, string.Empty).ToLowerInvariant();
		value = null;

		// The typed settings are tested first and return the field value, not the string copied
		// into the base store.
		if (_comparer.Compare(key, "browsableschemas") == 0)
		{
			value = this.BrowsableSchemas;
			return true;
		}

		if (_comparer.Compare(key, "datasource") == 0)
		{
			value = this.DataSource;
			return true;
		}

		if (_comparer.Compare(key, "includemsystables") == 0)
		{
			value = this.IncludeMSysTables;
			return true;
		}

		if (_comparer.Compare(key, "location") == 0)
		{
			value = this.Location;
			return true;
		}

		if (_comparer.Compare(key, "logfile") == 0)
		{
			value = this.Logfile;
			return true;
		}

		if (_comparer.Compare(key, "logmodules") == 0)
		{
			value = this.LogModules;
			return true;
		}

		if (_comparer.Compare(key, "maximumcolumnsize") == 0)
		{
			value = this.MaximumColumnSize;
			return true;
		}

		if (_comparer.Compare(key, "maxlogfilecount") == 0)
		{
			value = this.MaxLogFileCount;
			return true;
		}

		if (_comparer.Compare(key, "maxlogfilesize") == 0)
		{
			value = this.MaxLogFileSize;
			return true;
		}

		if (_comparer.Compare(key, "maxrows") == 0)
		{
			value = this.MaxRows;
			return true;
		}

		if (_comparer.Compare(key, "other") == 0)
		{
			value = this.Other;
			return true;
		}

		if (_comparer.Compare(key, "readonly") == 0)
		{
			value = this.Readonly;
			return true;
		}

		if (_comparer.Compare(key, "rtk") == 0)
		{
			value = this.RTK;
			return true;
		}

		if (_comparer.Compare(key, "tables") == 0)
		{
			value = this.Tables;
			return true;
		}

		if (_comparer.Compare(key, "verbosity") == 0)
		{
			value = this.Verbosity;
			return true;
		}

		if (_comparer.Compare(key, "views") == 0)
		{
			value = this.Views;
			return true;
		}

		// A listed hidden key counts as known even with no stored value, so the lookup returns
		// true with null. This is what lets the indexer return null instead of throwing.
		if (ProviderUndocumentedPropertyList.Contains(key))
		{
			if (UndocumentedProperties.ContainsKey(key))
			{
				value = UndocumentedProperties[key];
			}
			else
			{
				value = null;
			}
			return true;
		}

		// Keys with this prefix are accepted on read.
		if (key.StartsWith("_persist_"))
		{
			value = UndocumentedProperties.ContainsKey(key) ? UndocumentedProperties[key] : null;
			return true;
		}
		// Returning false here makes the indexer throw ArgumentException for the key.
		return false;
	}

	/// <summary>
	/// Hidden settings keyed by their compact lowercase name, such as "batchsize". The dictionary
	/// is created on first access, so callers never see null, and Clear resets it by dropping the
	/// instance.
	/// </summary>
	internal Dictionary<string, string> UndocumentedProperties
	{
		get
		{
			if (_undocumentedProperties == null)
			{
				_undocumentedProperties = new Dictionary<string, string>();
			}
			return _undocumentedProperties;
		}
	}

	/// <summary>
	/// The accepted hidden names, built once per instance and not reset by Clear.
	/// </summary>
	private List<string> ProviderUndocumentedPropertyList
	{
		get
		{
			if (_providerUndocumentedPropertyList == null)
			{
				_providerUndocumentedPropertyList = GetDefaultUndocumentedPropertyList();
			}
			return _providerUndocumentedPropertyList;
		}
	}

	/// <summary>
	/// Returns a new list on each call, so instances never share a list. Entries are already
	/// compact and lowercase because List.Contains compares them exactly against normalized keys,
	/// and their order is the order in which the ConnectionString getter writes hidden values.
	/// </summary>
	private static List<string> GetDefaultUndocumentedPropertyList()
	{
				return new List<string>(new string[]{"allowloadlocalinfile","allowlocalinfile","allownormalizebitasbool","allowreadonlycolumnsinupdate","appendzerosuffixtodecimal","autocache","batchsize","booleanasbit","booleancolumnsize","cachecommandtimeout","cacheconnection","cachedbhaspoolingenabled","cachedriver","cachelocation","cachemetadata","cacheoptions","cacheprovider","cacheschema","cachestatusconnection","cachestatusprovider","cachetolerance","cachetransactionsize","charset","checkpromptmode","class","clientculture","connectionlifetime","connectonopen","connecttimeout","contentbidiformatstr","convertdatetimetogmt","culture","customizeddefaultschemaname","customizedlog","database","datestringformat","datetimestringformat","dbtable","defaultcolumnsize","defaultdecimalprecision","defaultdecimalscale","defaultdomain","defaultlongvarcharcolumnsize","defaulttimestampscale","directquerylimit","disabletelemetry","driver","driverconfigonly","emptydatevalue","enabledscripttypes","enableforeignkeydetection","enableloosecriteriaevaluation","enablemultipesyncs","enablepowerbicriteriamodifier","encalgo","enciv","enckey","enckeylen","excludeembeddedschemas","executestoredprocforschema","fetchsize","hideconnectionstringinlog","hidecustomerdatainexceptions","hideproperties","identifierquotestring","ignoretypeerrors","ignoretypes","includedualtable","includesynonyms","invariantdecimalstring","jar","jdbcdriverclassname","jdbcurl","limitkeysize","logprefix","mapbiginttovarchar","maptoint","maptolongvarchar","maptowvarchar","maxkeycolumnsize","maxprecision","maxthreads","metadatabidiformatstr","minimumdatetime","oauthencryptkey","odadriverclass","odajndiname","odapassword","odapropertyconfigid","odaurl","odauser","oemkey","offline","password","pli","poolidletimeout","poolmaxsize","poolminsize","poolwaittime","preferreddateformats","preloaddatalocation","prompt","providerpermissions","pwd","query","querycache","remarksreporting","replaceinvaliddateswithnull","replaceinvalidtypeswithnull","replicateignoredeletederrors","replicateinterval","replicatestartdate","reportmetadataexceptions","returncatalog","returnschema","returnviewsastables","schemacacheduration","selectmethod","setbigstringtryclob","sqldbmsname","sslcert","supportaccesslinkedmode","supportenhancedsql","supportnativedatatype","supportscatalogsintabledefinitions","supportsschemasintabledefinitions","testpooledconnection","throwskeynotfound","timestringformat","transactionasbatch","uid","uppercaseidentifiers","url","usecacheinaccesslinkedmode","usecolumnlabelascolumnname","useconnectionpooling","useinternalsecurityapi","user","username","validatestoredprocedureparameters"});
	}

	/// <summary>
	/// Returns true once the key is handled and false for an unknown key, leaving the throw to the
	/// indexer.
	/// </summary>
	private bool TrySetValue(string key, object value)
	{
		key = regex.Replace(key, string.Empty).ToLowerInvariant();
		if (_comparer.Compare(key, "browsableschemas") == 0)
		{
			// Convert.ToString turns a null object into an empty string, so assigning null through
			// the indexer stores "" rather than null.
			this.BrowsableSchemas = Convert.ToString(value);
			return true;
		}

		if (_comparer.Compare(key, "datasource") == 0)
		{
			this.DataSource = Convert.ToString(value);
			return true;
		}

		if (_comparer.Compare(key, "includemsystables") == 0)
		{
			// Convert.ToBoolean accepts bools and strings such as "true" or "False" in any case.
			// Text such as "yes" throws FormatException, and null gives false.
			this.IncludeMSysTables = Convert.ToBoolean(value);
			return true;
		}

		if (_comparer.Compare(key, "location") == 0)
		{
			this.Location = Convert.ToString(value);
			return true;
		}

		if (_comparer.Compare(key, "logfile") == 0)
		{
			this.Logfile = Convert.ToString(value);
			return true;
		}

		if (_comparer.Compare(key, "logmodules") == 0)
		{
			this.LogModules = Convert.ToString(value);
			return true;
		}

		if (_comparer.Compare(key, "maximumcolumnsize") == 0)
		{
			// Convert.ToInt32 gives 0 for null and throws for text such as "16k" or for numbers
			// outside the int range.
			this.MaximumColumnSize = Convert.ToInt32(value);
			return true;
		}

		if (_comparer.Compare(key, "maxlogfilecount") == 0)
		{
			this.MaxLogFileCount = Convert.ToInt32(value);
			return true;
		}

		if (_comparer.Compare(key, "maxlogfilesize") == 0)
		{
			this.MaxLogFileSize = Convert.ToString(value);
			return true;
		}

		if (_comparer.Compare(key, "maxrows") == 0)
		{
			this.MaxRows = Convert.ToInt32(value);
			return true;
		}

		if (_comparer.Compare(key, "other") == 0)
		{
			this.Other = Convert.ToString(value);
			return true;
		}

		if (_comparer.Compare(key, "readonly") == 0)
		{
			this.Readonly = Convert.ToBoolean(value);
			return true;
		}

		if (_comparer.Compare(key, "rtk") == 0)
		{
			this.RTK = Convert.ToString(value);
			return true;
		}

		if (_comparer.Compare(key, "tables") == 0)
		{
			this.Tables = Convert.ToString(value);
			return true;
		}

		if (_comparer.Compare(key, "verbosity") == 0)
		{
			this.Verbosity = Convert.ToString(value);
			return true;
		}

		if (_comparer.Compare(key, "views") == 0)
		{
			this.Views = Convert.ToString(value);
			return true;
		}

		// Listed hidden keys, and any key starting with "_persist_", are added or overwritten in
		// UndocumentedProperties. They never reach the base store or a typed field.
		if (ProviderUndocumentedPropertyList.Contains(key) || key.StartsWith("_persist_"))
		{
			if (UndocumentedProperties.ContainsKey(key))
			{
				UndocumentedProperties[key] = Convert.ToString(value);
			}
			else
			{
				UndocumentedProperties.Add(key, Convert.ToString(value));
			}
			return true;
		}
		return false;
	}
	#endregion

}
}
