/*
 * Keeps in-memory lookup state. An insertion-ordered map locks on itself for single operations,
 * and the metadata caches nest and swap it. A column set gives each result column a position
 * reachable by exact or lower-case name and holds the table caches and filters built over those
 * positions. Alongside these sit a per-connection store of file text and a resolver that pairs a
 * source with the column at the same list position.
 */
using System;
using System.Collections.Specialized;
using System.Collections;

namespace cao220y{
	#region File Hashtable.cs

	/// <summary>
	/// Wraps an OrderedDictionary, locking the wrapper for single operations. Enumeration takes no
	/// lock, so callers lock this wrapper object themselves, the same lock the single operations
	/// take.
	/// </summary>
	sealed internal class SyncedOrderedMap{
		private OrderedDictionary hashMap;
		
		public SyncedOrderedMap(){
			hashMap = new OrderedDictionary();
		}
		/// <summary>
		/// Wraps the given dictionary as is; Clone uses this to hand over its fresh copy.
		/// </summary>
		public SyncedOrderedMap(OrderedDictionary orderedHashMap){
			hashMap = orderedHashMap;
		}

		public bool ContainsKey(object key){
			lock(this){
				return hashMap.Contains(key);
			}
		}

		/// <summary>
		/// Returns null for a missing key, as the OrderedDictionary indexer does.
		/// </summary>
		public object Get(string key){
			lock(this){
				return hashMap[(object)key];
			}
		}
		public void Add(object objKey, object objObject){
			lock(this){
				// OrderedDictionary.Add throws ArgumentException for an existing key, so callers
				// that replace an entry Remove it first.
				hashMap.Add(objKey, objObject);
			}
		}

		public void Remove(object objKey){
			lock(this){
				// Removing an absent key does nothing.
				hashMap.Remove(objKey);
			}
		}

		/// <summary>
		/// The enumerator fails if the map changes during the loop, so callers hold lock on this
		/// map while enumerating.
		/// </summary>
		public IDictionaryEnumerator GetEnumerator(){
			IDictionaryEnumerator enumProperties = hashMap.GetEnumerator();
			return enumProperties;
		}

		/// <summary>
		/// Copies entries in their current order into a dictionary pre-sized to the count, holding
		/// the lock so no single operation changes the source mid-copy. The stored objects are
		/// shared, not copied.
		/// </summary>
		public SyncedOrderedMap Clone(){
			lock(this){
				OrderedDictionary newHashMap = new OrderedDictionary(hashMap.Count);
				IDictionaryEnumerator me = hashMap.GetEnumerator();
				while (me.MoveNext()){
					newHashMap.Add(me.Key, me.Value);
				}
				return new SyncedOrderedMap(newHashMap);
			}
		}

	}
	#endregion // File Hashtable.cs

	#region File Hashtable2.cs
	/// <summary>
	/// Registers each column under its exact name and its lower-case name, both mapped to one
	/// position, and holds the table caches whose rows feed the columns.
	/// </summary>
	internal class ResultColumnSet
	{
		private DBp tableCache;
		private tQC indicesToTableColumns;
		private Dji<string> mainTableNames;
		private Dji<sQO> tableCaches;
		private szW columnNamesRowColumns;
		private sxa<string, int> columnNameToIndex;

		public ResultColumnSet(DBp tableData, Dji<DQi> columns)
		{
			this.tableCache = tableData;
			this.columnNameToIndex = new sxa<string,int>();
			this.tableCaches = new Dji<sQO>();
			if (columns != null) {
				foreach (DQi columnData in columns) {
					this.AddColumn(columnData);
				}
			}
		}

		public int GetColumnCount() {
			// Zero until the first column is added, since the positions object is created lazily.
			return (this.columnNamesRowColumns == null) ? 0 : this.columnNamesRowColumns.C();
		}

		/// <summary>
		/// A repeat returns false without changes. After adding Id, adding ID is rejected because
		/// id is already a key, while Name is accepted.
		/// </summary>
		public bool AddColumn(DQi columnData) {
			string name = columnData.P();
			if (this.columnNameToIndex.ContainsKey(name)) {
				return false;
			}
			string lowerCaseName = name.ToLower();
			if (this.columnNameToIndex.ContainsKey(lowerCaseName)) {
				return false;
			}

			// The position comes from indicesToTableColumns.W() before the column is appended, or
			// 0 for the first column.
			int position = (this.indicesToTableColumns == null) ? 0 : this.indicesToTableColumns.W();

			this.columnNameToIndex.W(name, position);
			this.columnNameToIndex.W(lowerCaseName, position);
			if (this.columnNamesRowColumns == null) {
				this.columnNamesRowColumns = new szW();
			}
			if (this.indicesToTableColumns == null) {
				this.indicesToTableColumns = new tQC();
			}
			this.columnNamesRowColumns.S(lowerCaseName, position);
			this.indicesToTableColumns.L(columnData);
			this.indicesToTableColumns.F();

			return true;
		}

		/// <summary>
		/// Registers the same way as the DQi overload, using source.k() as the name and storing a
		/// DQi built from that name twice.
		/// </summary>
		public bool AddColumn(Dav source)
		{
			string name = source.k();
			if (this.columnNameToIndex.ContainsKey(name)) {
				return false;
			}
			string lowerCaseName = name.ToLower();
			if (this.columnNameToIndex.ContainsKey(lowerCaseName)) {
				return false;
			}

			int position = (this.indicesToTableColumns == null) ? 0 : this.indicesToTableColumns.W();

			this.columnNameToIndex.W(name, position);
			this.columnNameToIndex.W(lowerCaseName, position);
			if (this.columnNamesRowColumns == null) {
				this.columnNamesRowColumns = new szW();
			}
			if (this.indicesToTableColumns == null) {
				this.indicesToTableColumns = new tQC();
			}
			this.columnNamesRowColumns.S(lowerCaseName, position);
			this.indicesToTableColumns.L(new DQi(name, name));
			this.indicesToTableColumns.F();

			return true;
		}

		public bool AddColumn(string name)
		{
			if (this.columnNameToIndex.ContainsKey(name)) {
				return false;
			}
			string lowerCaseName = name.ToLower();
			if (this.columnNameToIndex.ContainsKey(lowerCaseName)) {
				return false;
			}

			int position = (this.indicesToTableColumns == null) ? 0 : this.indicesToTableColumns.W();

			this.columnNameToIndex.W(name, position);
			this.columnNameToIndex.W(lowerCaseName, position);
			if (this.columnNamesRowColumns == null) {
				this.columnNamesRowColumns = new szW();
			}
			if (this.indicesToTableColumns == null) {
				this.indicesToTableColumns = new tQC();
			}
			this.columnNamesRowColumns.S(lowerCaseName, position);
			this.indicesToTableColumns.L(new DQi(name, name));
			this.indicesToTableColumns.F();

			return true;
		}

		/// <summary>
		/// Tries the exact name, then its lower-case form, and returns -1 if neither is a key. With
		/// Id at 0, both Id and ID give 0, and Nm gives -1.
		/// </summary>
		public int GetColumnIndex(string columnName)
		{
			int ret;
			if (this.columnNameToIndex.ContainsKey(columnName)) {
				ret = this.columnNameToIndex.v(columnName);
			} 
			else {
				string lowerCaseName = columnName.ToLower();
				if (this.columnNameToIndex.ContainsKey(lowerCaseName)) {
					ret = this.columnNameToIndex.v(lowerCaseName);
				} 
				else {
					ret = -1;
				}
			}
			return ret;
		}

		public szW GetColumnPositions()
		{
			return this.columnNamesRowColumns;
		}

		public void SetTableNames(Dji<string> mainTableNames)
		{
			this.mainTableNames = mainTableNames;
		}

		public Dji<string> GetTableNames()
		{
			return this.mainTableNames;
		}

		public DBp GetTable()
		{
			return this.tableCache;
		}

		/// <summary>
		/// With no columns added, it builds column data from the names ad() gives for the first
		/// table cache. Without table caches the result is empty.
		/// </summary>
		public DQi[] GetColumns()
		{
			if (this.indicesToTableColumns != null) {
				return this.indicesToTableColumns.v();
			}
			Dji<DQi> cols = new Dji<DQi>();
			if (this.tableCaches.KO() > 0) {
				string[] colNames = this.tableCaches.Hl(0).ad();
				for (int i = 0; i < colNames.Length; i++) {
					string columnName = colNames[i];
					DQi newColData = new DQi(columnName, columnName);
					cols.Add(newColData);
				}
			}
			return cols.J(typeof(DQi));
		}

		/// <summary>
		/// Returns a new list, so changing it leaves this set's caches as they are.
		/// </summary>
		public Dji<sQO> GetTableCaches() {
			Dji<sQO> res = new Dji<sQO>();
			foreach (sQO cache in this.tableCaches) {
				res.Add(cache);
			}
			return res;
		}

		public void AddTableCache(sQO newTableCache)
		{
			this.tableCaches.Add(newTableCache);
		}

		public void AddFilter(szk conditionNode)
		{
			// The filter uses the positions object held at call time, which is null before any
			// column is added.
			sQO newTableCache = new sQa(new sGl("", new sQj(false, this.columnNamesRowColumns, conditionNode, null)), true);
			this.AddTableCache(newTableCache);
		}

		public void ClearTableCaches()
		{
			this.tableCaches.Clear();
		}

		/// <summary>
		/// Clears caches, table names and positions before re-adding, so the first column again
		/// gets position 0.
		/// </summary>
		public void ResetColumns(Dji<DQi> columns) {
			this.tableCaches.Clear();
			this.columnNameToIndex = new sxa<string, int>();
			this.indicesToTableColumns = null;
			this.columnNamesRowColumns = null;
			this.mainTableNames = null;
			foreach (DQi columnData in columns) {
				this.AddColumn(columnData);
			}
		}
	}
	#endregion // File Hashtable2.cs

	#region File DataIndexHashtable.cs 

	// Keeps file contents in memory, one store per connection.
	sealed internal class MemoryFileStore : Dli
	{
		/// <summary>
		/// The unlocked check returns an existing store cheaply. The check under the lock keeps two
		/// threads from both creating a store for one connection.
		/// </summary>
		public static MemoryFileStore GetInstance(string theConnection) {
			if (instances.ContainsKey(theConnection)) {
				return instances.v(theConnection);
			}
			MemoryFileStore retFile;
			lock (mutexLockObject) {
				if (instances.ContainsKey(theConnection)) {
					return instances.v(theConnection);
				}
				retFile = new MemoryFileStore();
				instances.W(theConnection, retFile);
			}
			return retFile;
		}

		public bool rV(string theFile) {
			return true;
		}

		/// <summary>
		/// Returns null when nothing was stored under the name.
		/// </summary>
		public string rf(string theFile) {
			if (this.fileContents.ContainsKey(theFile)) {
				return this.fileContents.v(theFile);
			}
			return null;
		}

		public void IQ(string theFile, int readLocation) {
		}

		public void Ie(string theFile, string fileContent) {
			this.fileContents.W(theFile, fileContent);
		}

		public void rw(string theFile) {
		}

		private sxa<string, string> fileContents = new sxa<string, string>();

		public MemoryFileStore() {
		}

		private static object mutexLockObject = new object();
		/// <summary>
		/// Static, so every caller shares it; new entries are added under mutexLockObject.
		/// </summary>
		private static sxa<string, MemoryFileStore> instances = new sxa<string, MemoryFileStore>();
	}


	// Finds the column that belongs to a source by the source's position in the list.
	sealed internal class ColumnResolver : tip
	{
		private DQi[] columns;
		private DaO<Dav> sources;

		public ColumnResolver(DaO<Dav> sources, DQi[] columns) {
			this.sources = sources;
			this.columns = columns;
		}

		/// <summary>
		/// The table argument is unused. The source's index in sources picks the column at that
		/// same index, so both lists must be in matching order, and a source not in the list gives
		/// null.
		/// </summary>
		public override DQi jQ(DBp table, Dav source) {
			DQi ret;
			int index = this.sources.IndexOf(source);
			if (index > -1) {
				ret = this.columns[index];
			}
			else {
				ret = null;
			}
			return ret;
		}
	}
	#endregion // File DataIndexHashtable.cs
}
