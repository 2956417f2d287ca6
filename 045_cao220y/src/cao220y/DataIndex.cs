/*
 * Holds cached database metadata in three nested levels. CatalogCache maps schema keys to
 * SchemaCache objects. Each SchemaCache maps upper-cased table-type names to TableTypeCache
 * objects and keeps its column entries in a separate map, and each TableTypeCache maps entry keys
 * to stored objects. Add, Remove, Get and SetStatus calls enter at CatalogCache and are passed
 * down by schema name, where a null name means every schema. One CacheSettings object is handed
 * from each level to the next, and single removals build a changed copy of a map and swap it in
 * rather than editing the map in place.
 */
using System;
using System.IO;
using System.Collections;

namespace cao220y{
	#region File DataIndex.cs
	// Metadata of one catalog.
	// 	Contains one SchemaCache per schema name, kept in insertion order.
	sealed internal class CatalogCache{
		/// <summary>
		/// Remove sets this to Unknown after all schemas are dropped and to UpToDate after one is
		/// dropped. Get treats any value other than Dpu.Uninitialized as a reason to return null
		/// for a null schema name or when no schema matches.
		/// </summary>
		public Dpu secondIndicesStatus;
		private CacheSettings settings;
		private DQk catalogData;
		private tBx myTextConnection;
		/// <summary>
		/// Replaced as a whole on removal, so code still holding the earlier map object keeps its
		/// contents.
		/// </summary>
		private SyncedOrderedMap SchemaHashTable;

		public CatalogCache(DQk schemaData, tBx textConnection, CacheSettings theSettings){
			catalogData = schemaData;
			settings = theSettings;
			myTextConnection = textConnection;
			secondIndicesStatus = Dpu.Unknown;
			SchemaHashTable = new SyncedOrderedMap();
		}

		public DQk GetCatalogData(){
			return catalogData;
		}

		/// <summary>
		/// With DpE.Schema, a null name drops every schema and a name that is not cached changes
		/// nothing. Other types go to the named SchemaCache, or to all of them when schemaName is
		/// null.
		/// </summary>
		public void Remove(DpE insertType, string schemaName, string objectName){
			if (insertType == DpE.Schema)
			{
				if (schemaName == null){
					SchemaHashTable = new SyncedOrderedMap();
					secondIndicesStatus = Dpu.Unknown;
					return;
				}
				string keyString = Dpx.W(schemaName);

				if (SchemaHashTable.ContainsKey(keyString)){
					// The entry is removed from a copy and the copy replaces the map, so an
					// enumeration over the old map is not changed under it.
					SyncedOrderedMap newHashTable = SchemaHashTable.Clone();
					newHashTable.Remove(keyString);
					SchemaHashTable = newHashTable;
					secondIndicesStatus = Dpu.UpToDate;
					return;
				}
			}
			else
			{
				if (schemaName == null){
					foreach (SchemaCache idx in GetSchemas()){
						idx.Remove(insertType, objectName);
					}
					return;
				}
				else{
					SchemaCache idx = GetSchema(schemaName);
					// GetSchema returns null for an unknown name, which leaves nothing to
					// remove.
					if (idx != null)
						idx.Remove(insertType, objectName);
				}
			}
		}

		/// <summary>
		/// Returns null when the key from Dpx.W(schemaName) is absent.
		/// </summary>
		public SchemaCache GetSchema(string schemaName){
			SchemaCache indicesTable = null;
			string keyString = Dpx.W(schemaName);

			if (SchemaHashTable.ContainsKey(keyString)){
				indicesTable = (SchemaCache)SchemaHashTable.Get(keyString);
			}
			return indicesTable;
		}

		/// <summary>
		/// Copies the schemas into a new list while holding the map's lock, so callers can loop
		/// over the result without holding it.
		/// </summary>
		private Dji<SchemaCache> GetSchemas(){

			Dji<SchemaCache> indexCollection = new Dji<SchemaCache>();
			lock(SchemaHashTable){
				System.Collections.IDictionaryEnumerator me = SchemaHashTable.GetEnumerator();
				while (me.MoveNext()){
					indexCollection.Add((SchemaCache)me.Value);
				}
			}

			return indexCollection;
		}

		public void SetTableStatus(string schemaName, string[] tableTypes, Dpu setSecondIndexStatus){
			SetStatus(DpE.Table, setSecondIndexStatus, schemaName, tableTypes);
		}

		public void SetColumnStatus(string schemaName, Dpu setSecondIndexStatus){
			SetStatus(DpE.Column, setSecondIndexStatus, schemaName, null);
		}

		/// <summary>
		/// For DpE.Schema the key comes from objectName, and inputObj must be a DWi or the cast
		/// throws. Other types are filed under schemaName, which creates an empty SchemaCache on
		/// first use.
		/// </summary>
		public void Add(DpE insertType, string schemaName, string objectName, object inputObj){

			if (insertType == DpE.Schema)
			{
				string keyString = Dpx.W(objectName);
				if (!SchemaHashTable.ContainsKey(keyString)){
					SchemaHashTable.Add(keyString, new SchemaCache((DWi)inputObj, myTextConnection, settings));
				}
				else{
					// Re-adding a schema discards its cached tables and columns and moves it to
					// the end of the order: with A, B, C, adding B again gives A, C, B.
					SchemaHashTable.Remove(keyString);
					SchemaHashTable.Add(keyString, new SchemaCache((DWi)inputObj, myTextConnection, settings));
				}
			}
			else
			{
				SchemaCache idx = null;
				string keyString = Dpx.W(schemaName);
				if (SchemaHashTable.ContainsKey(keyString))
				{
					idx = (SchemaCache)SchemaHashTable.Get(keyString);
				}
				else
				{
					// The new schema's DWi takes catalogData.W() when a catalog object exists,
					// otherwise null.
					idx = new SchemaCache(new DWi((catalogData == null ? null : catalogData.W()), schemaName, null), myTextConnection, settings);
					SchemaHashTable.Add(keyString, idx);
				}

				idx.Add(insertType, objectName, inputObj);
			}
		}

		public Dji<object> Get(DpE insertType, string schemaName, string objectName, string[] tableTypes){

			Dji<SchemaCache> IndicesTables = new Dji<SchemaCache>();

			if (schemaName == null)
			{
				IndicesTables.g(GetSchemas());
			}
			else
			{
				SchemaCache found = GetSchema(schemaName);
				if (found != null){
					IndicesTables.Add(found);
				}
			}

			if (insertType == DpE.Schema){
				// For DpE.Schema with status Unknown, a null name gives null, while a cached
				// schema S gives a one-item list because both checks fail.
				if (schemaName == null && secondIndicesStatus != Dpu.Uninitialized){
					return null;
				}
				else if (IndicesTables.KO() == 0 && secondIndicesStatus != Dpu.Uninitialized){
					return null;
				}

				Dji<object> dList = new Dji<object>();

				foreach (SchemaCache idx in IndicesTables)
				{
					dList.Add(idx.GetSchemaData());
				}
				return dList;
			}
			else{
				// When settings.TableStatus is Dpu.Uninitialized and a table lookup is made, both
				// checks are skipped, so a null or unknown schema name yields a list (empty if
				// nothing matches) instead of null.
				if ( !(settings.TableStatus == Dpu.Uninitialized && insertType == DpE.Table) ){
					if (schemaName == null && secondIndicesStatus != Dpu.Uninitialized){
						return null;
					}
					if (IndicesTables.KO() == 0 && secondIndicesStatus != Dpu.Uninitialized){
						return null;
					}
				}

				Dji<object> dList = new Dji<object>();
				foreach (SchemaCache idx in IndicesTables)
				{
					Dji<object> retrievedObj = idx.Get(insertType, objectName, tableTypes);
					// One schema answering null makes the whole result null and discards what
					// earlier schemas returned.
					if (retrievedObj == null){
						return null;
					}
					dList.g(retrievedObj);
				}

				return dList;

			}

		}

		/// <summary>
		/// A null schema name applies the status to every cached schema; an unknown name changes
		/// nothing.
		/// </summary>
		private void SetStatus(DpE insertType, Dpu setSecondIndexStatus, string schemaName, string[] tableTypes)
		{
			if (schemaName == null)
			{
				foreach (SchemaCache idx in GetSchemas()){
					idx.SetStatus(insertType, setSecondIndexStatus, tableTypes);
				}
			}
			else
			{
				SchemaCache idx = GetSchema(schemaName);
				if (idx != null)
					idx.SetStatus(insertType, setSecondIndexStatus, tableTypes);
			}
		}


	}


	// Metadata of one schema: the tables by table type and the column entries by table name.
	sealed internal class SchemaCache
	{
		/// <summary>
		/// Status of the column entries; SetStatus leaves it untouched once it is
		/// Dpu.Uninitialized.
		/// </summary>
		private Dpu firstIndicesStatus;
		private DWi schemaData;
		private CacheSettings settings;

		private SyncedOrderedMap segmentsIndices;
		/// <summary>
		/// Keyed by upper-cased type name and filled only in the constructor; Add rejects any type
		/// not found here.
		/// </summary>
		private SyncedOrderedMap indexingTables;

		private tBx myTextConnection;

		internal SchemaCache(DWi inputObj, tBx textConnection, CacheSettings theSettings){
			schemaData = inputObj;
			settings = theSettings;
			firstIndicesStatus = Dpu.Unknown;
			segmentsIndices = new SyncedOrderedMap();
			indexingTables = new SyncedOrderedMap();

			myTextConnection = textConnection;

			// Registers one TableTypeCache per name from Kt() and then KU(). A name that repeats
			// after upper-casing makes Add throw, because OrderedDictionary rejects duplicate
			// keys.
			DjQ databaseMetaData = textConnection.fY();
			string[] tableNames = databaseMetaData.Kt();
			for (int i = 0; i < tableNames.Length; i++)
			{
				indexingTables.Add(tableNames[i].ToUpper(), new TableTypeCache(tableNames[i], settings));
			}

			tableNames = databaseMetaData.KU();
			for (int i = 0; i < tableNames.Length; i++)
			{
				indexingTables.Add(tableNames[i].ToUpper(), new TableTypeCache(tableNames[i], settings));
			}

		}

		// Returns all entries (indexName is null) or the entry of indexName,
		// or null when the entries have not been loaded completely.
		private static Dji<object> GetEntries(Dpu indexingStatus, string indexName, SyncedOrderedMap mytable){
			Dji<object> entries = new Dji<object>();

			if (indexName == null){
				lock(mytable){
					System.Collections.IDictionaryEnumerator me = mytable.GetEnumerator();
					while (me.MoveNext()){
						entries.Add(me.Value);
					}
				}
			}
			else{
				string keyIndex = Dpx.W(indexName);
				if (mytable.ContainsKey(keyIndex)){
					entries.Add(mytable.Get(keyIndex));
				}
			}

			// With status UpToDate and a present indexName, the single entry is still returned;
			// only a null indexName or an empty match returns null.
			if (indexName == null && indexingStatus != Dpu.Uninitialized){
				return null;
			}
			else if (entries.KO() == 0 && indexingStatus != Dpu.Uninitialized){
				return null;
			}
			return entries;
		}

		public DWi GetSchemaData(){
			return schemaData;
		}

		/// <summary>
		/// Table and view removals reach the caches under the literal keys TABLE and VIEW only. A
		/// null dbName clears that whole type.
		/// </summary>
		public void Remove(DpE insertType, string dbName){

			TableTypeCache vT;

			if (insertType == DpE.Table)
			{
				if (indexingTables.ContainsKey("TABLE")){
					vT = (TableTypeCache)indexingTables.Get("TABLE");
					vT.Remove(dbName);
				}
			}
			else if (insertType == DpE.View)
			{
				if (indexingTables.ContainsKey("VIEW")){
					vT = (TableTypeCache)indexingTables.Get("VIEW");
					vT.Remove(dbName);
				}
			}
			else if (insertType == DpE.Column){
				if (dbName != null){
					string keyIndex = Dpx.W(dbName);
					// Removes from a copy that then replaces the map, and marks the column status
					// UpToDate even when the key was absent.
					SyncedOrderedMap newHashTable = segmentsIndices.Clone();
					newHashTable.Remove(keyIndex);
					segmentsIndices = newHashTable;
					firstIndicesStatus = Dpu.UpToDate;
				}
				else{
					segmentsIndices = new SyncedOrderedMap();
					firstIndicesStatus = Dpu.Unknown;
				}
			}
		}

		/// <summary>
		/// Only statuses that are not Dpu.Uninitialized are overwritten, so this method cannot
		/// change an Uninitialized cache. indexNames selects table types as in GetTableTypes.
		/// </summary>
		public void SetStatus(DpE insertType, Dpu preset2ndStatus, string[] indexNames){

			if (insertType == DpE.Table)
			{
				Dji<TableTypeCache> indexTables = GetTableTypes(indexNames);

				foreach (TableTypeCache indexT in indexTables){
					if (indexT.status != Dpu.Uninitialized){
						indexT.status = preset2ndStatus;
					}
				}
			}
			else if (insertType == DpE.Column)
			{
				if (firstIndicesStatus != Dpu.Uninitialized){
					firstIndicesStatus = preset2ndStatus;
				}
			}
		}

		public void Add(DpE insertType, string dbName, object inputObj){

			if (insertType == DpE.Table)
			{
				TableTypeCache vT = null;
				// A table without a type is filed under TABLE. A type not registered in the
				// constructor is rejected.
				string keyIndex = ((DWQ)inputObj).L();
				if (keyIndex == null){
					keyIndex = "TABLE";
				}
				else{
					keyIndex = keyIndex.ToUpper();
				}
				if (indexingTables.ContainsKey(keyIndex)){
					vT = (TableTypeCache)indexingTables.Get(keyIndex);
				}
				else{
					throw new ArgumentException("The table type '" + keyIndex + "' is not supported!");
				}

				vT.Add(dbName, inputObj);
			}
			else if (insertType == DpE.Column)
			{
				string keyIndex = Dpx.W(dbName);

				if (segmentsIndices.ContainsKey(keyIndex))
				{
					// Remove then Add replaces the entry and moves it to the end of the insertion
					// order.
					segmentsIndices.Remove(keyIndex);
					segmentsIndices.Add(keyIndex, inputObj);
				}
				else
				{
					segmentsIndices.Add(keyIndex, inputObj);
				}
			}

			return;

		}

		/// <summary>
		/// Only DpE.Column and DpE.Table are answered and other types give null. For tables,
		/// columnNames is the list of table types to search.
		/// </summary>
		public Dji<object> Get(DpE insertType, string dbName, string[] columnNames){

			if (insertType == DpE.Column) {
				return GetSegments(dbName);
			}
			else if (insertType == DpE.Table) {
				return GetTables(dbName, columnNames);
			}

			return null;

		}

		private Dji<TableTypeCache> GetTableTypes(string[] indexNames){
			Dji<TableTypeCache> indices = new Dji<TableTypeCache>();

			// A null array, or one whose first element is null, selects every type. Otherwise
			// names are upper-cased and unregistered ones are skipped: {"view", "X"} yields only
			// the VIEW cache when VIEW is registered.
			if (indexNames == null || indexNames[0] == null ){
				lock (indexingTables){
					System.Collections.IDictionaryEnumerator me = indexingTables.GetEnumerator();
					while (me.MoveNext()){
						indices.Add((TableTypeCache)me.Value);
					}
				}
			}
			else{
				for (int j = 0; j < indexNames.Length; j++){
					string mainTableName = indexNames[j].ToUpper();
					if ( !indexingTables.ContainsKey(mainTableName) ){
						continue;
					}
		
					indices.Add((TableTypeCache)indexingTables.Get(mainTableName));
				}
			}
			return indices;
		}


		private Dji<object> GetSegments(string mainTableName){
			return GetEntries(firstIndicesStatus, mainTableName, segmentsIndices);
		}

		private Dji<object> GetTables(string mainTableName, string[] indexNames) {
			SyncedOrderedMap lockingTable = indexingTables;

			Dji<object> recordIndicesValues = new Dji<object>();

			Dji<string> mainTableNames = new Dji<string>();

			// Keys taken from the map are already upper-case, and requested names are upper-cased
			// to match them.
			if (indexNames == null)
			{
				lock(lockingTable){
					System.Collections.IDictionaryEnumerator me1 = lockingTable.GetEnumerator();
					while (me1.MoveNext()){
						mainTableNames.Add((string)me1.Key);
					}
				}
			}
			else{
				for (int j = 0; j < indexNames.Length; j++){
					mainTableNames.Add(indexNames[j].ToUpper());
				}

			}
			for(int j = 0; j < mainTableNames.KO(); j++){
				string mytableName = mainTableNames.Hl(j);

				if ( !lockingTable.ContainsKey(mytableName) ){
					continue;
				}

				TableTypeCache vT = (TableTypeCache)lockingTable.Get(mytableName);
				Dji<object> indicesValue = vT.Get(mainTableName);
				// A null from any type cache makes the whole result null.
				if (indicesValue == null){
					return null;
				}
				recordIndicesValues.g(indicesValue);
			}

			return recordIndicesValues;

		}

	}

	// Entries of one table type (for example TABLE or VIEW) of a schema, by name.
	sealed internal class TableTypeCache {

		/// <summary>
		/// Unless this is Dpu.Uninitialized, Get returns null for a request for all entries and for
		/// one that finds nothing. SchemaCache.SetStatus can also set it.
		/// </summary>
		public Dpu status;
		private string y;
		private CacheSettings settings;

		private SyncedOrderedMap indexSegs;

		public TableTypeCache(string theName, CacheSettings theSettings){
			y = theName;
			indexSegs = new SyncedOrderedMap();
			settings = theSettings;
			status = Dpu.Unknown;
		}

		public void Add(string dbName, object inputObject){
			string keyIndex = Dpx.W(dbName);

			// Reading the reference once keeps the lock and the edits on the same object even if
			// Remove swaps indexSegs meanwhile.
			SyncedOrderedMap segs = indexSegs;
			lock(segs){
				if (segs.ContainsKey(keyIndex))
				{
					segs.Remove(keyIndex);
					segs.Add(keyIndex, inputObject);
				}
				else
				{
					segs.Add(keyIndex, inputObject);
				}
			}

		}

		public Dji<object> Get(string mainTableName){

			Dji<object> retrivedObject = new Dji<object>();

			if (mainTableName == null){
				lock(indexSegs){
					System.Collections.IDictionaryEnumerator me = indexSegs.GetEnumerator();
					while (me.MoveNext()){
						retrivedObject.Add(me.Value);
					}
				}
			}
			else{
				string keyIndex = Dpx.W(mainTableName);
				if (indexSegs.ContainsKey(keyIndex)){
					retrivedObject.Add(indexSegs.Get(keyIndex));
				}
			}

			if (mainTableName == null && status != Dpu.Uninitialized ){
				return null;
			}
			else if (retrivedObject.KO() == 0 && status != Dpu.Uninitialized)
			{
				return null;
			}
			else{
				return retrivedObject;
			}
		}

		/// <summary>
		/// A null name clears every entry and sets Unknown. A name is removed from a copy that
		/// replaces the map, and the status becomes UpToDate whether or not the name was present.
		/// </summary>
		public void Remove(string schemaName){
			if (schemaName == null){
				indexSegs = new SyncedOrderedMap();
				status = Dpu.Unknown;
				return;
			}
			string keyName = Dpx.W(schemaName);

			SyncedOrderedMap newHashTable = indexSegs.Clone();
			newHashTable.Remove(keyName);
			indexSegs = newHashTable;
			status = Dpu.UpToDate;
			return;

		}

	}

	// settings
	sealed internal class CacheSettings
	{
		/// <summary>
		/// CatalogCache.Get and MetadataCache.Get read this: when it is Dpu.Uninitialized, table
		/// lookups skip their null-returning checks at those levels.
		/// </summary>
		public Dpu TableStatus;
		public Dpu ColumnStatus;
		public Dpu KeyStatus;
		public Dpu IndexStatus;

		public CacheSettings(){
			TableStatus = Dpu.Unknown;
			ColumnStatus = Dpu.Unknown;
			KeyStatus = Dpu.Unknown;
			IndexStatus = Dpu.Unknown;
		}

	}
	#endregion // File DataIndex.cs
}
