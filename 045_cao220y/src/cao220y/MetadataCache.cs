/*
 * Sits at the top of the metadata cache. It maps keys built by Dpx.W from catalog names to
 * CatalogCache objects and passes Add, Remove and Get down to them, with a null catalog name
 * meaning every catalog. The first Add after construction or ResetLoadTime records szR.W() in
 * loadTime, which IsExpired compares against. The CacheSettings held here goes to each new
 * CatalogCache, and removing all catalogs replaces it with a fresh one.
 */
using System.Collections;

namespace cao220y{
	#region File DataIndexTable.cs 

	// Top level of the metadata cache.
	//	Contains one CatalogCache per catalog name, kept in insertion order.
	//	Remembers when the first entry was added so that the cache can expire.
	sealed internal class MetadataCache
	{
		/// <summary>
		/// -1 means no Add since construction or ResetLoadTime, and IsExpired then reports false.
		/// </summary>
		private long loadTime;
		private CacheSettings settings;
		private tBx myTextConnection;
		private SyncedOrderedMap catalogHashTable;
		public Dpu catalogsStatus;

		public MetadataCache(tBx textConnection, CacheSettings theSettings){
			catalogsStatus = Dpu.Unknown;
			settings = theSettings;
			myTextConnection = textConnection;
			loadTime = -1L;
			catalogHashTable = new SyncedOrderedMap();
		}

		public void Remove(DpE insertType, string catalogName, string schemaName, string objectName){
			if (insertType == DpE.Catalog)
			{
				if (catalogName == null){
					// Catalogs created from now on get the fresh settings. loadTime is not reset
					// here.
					settings = new CacheSettings();
					catalogHashTable = new SyncedOrderedMap();
					catalogsStatus = Dpu.Unknown;
					return;
				}
				string keyString = Dpx.W(catalogName);

				if (catalogHashTable.ContainsKey(keyString)){
					// Removes from a copy and swaps it in. An unknown catalog name leaves the map
					// and status unchanged.
					SyncedOrderedMap newHashTable = catalogHashTable.Clone();
					newHashTable.Remove(keyString);
					catalogHashTable = newHashTable;
					catalogsStatus = Dpu.UpToDate;
				}
			}
			else
			{
				if (catalogName == null){
					foreach (CatalogCache catalog in GetCatalogs()){
						catalog.Remove(insertType, schemaName, objectName);
					}
				}
				else{
					CatalogCache catalog = GetCatalog(catalogName);
					// GetCatalog returns null for an unknown name, in which case there is nothing
					// to remove.
					if (catalog != null){
						catalog.Remove(insertType, schemaName, objectName);
					}
				}
			}
		}

		public void ResetLoadTime(){
			loadTime = -1L;
		}

		public CatalogCache GetCatalog(string catalogName){
			CatalogCache catalog = null;
			string keyString = Dpx.W(catalogName);

			if (catalogHashTable.ContainsKey(keyString)){
				catalog = (CatalogCache)catalogHashTable.Get(keyString);
			}
			return catalog;
		}

		public Dji<CatalogCache> GetCatalogs(){
			Dji<CatalogCache> catalogCollection = new Dji<CatalogCache>();
			lock(catalogHashTable){
				IDictionaryEnumerator me = catalogHashTable.GetEnumerator();
				while (me.MoveNext()){
					catalogCollection.Add((CatalogCache)me.Value);
				}
			}
			return catalogCollection;
		}

		/// <summary>
		/// The catalog key is needed for every type, because non-catalog entries are filed under
		/// their catalog, which is created on first use.
		/// </summary>
		public void Add(DpE insertType, string catalogName, string schemaName, string objectName, object inputObj){
			string keyString = Dpx.W(catalogName);
			if (loadTime < 0L){
				loadTime = szR.W();
			}

			if (insertType == DpE.Catalog)
			{
				if (!catalogHashTable.ContainsKey(keyString)){
					catalogHashTable.Add(keyString, new CatalogCache(new DQk(catalogName, null), myTextConnection, settings));
				}
				else{
					catalogHashTable.Remove(keyString);
					catalogHashTable.Add(keyString, new CatalogCache(new DQk(catalogName, null), myTextConnection, settings));
				}
			}
			else
			{
				CatalogCache catalog;
				if (catalogHashTable.ContainsKey(keyString))
				{
					catalog = (CatalogCache)catalogHashTable.Get(keyString);
				}
				else
				{
					catalog = new CatalogCache(new DQk(catalogName, null), myTextConnection, settings);
					catalogHashTable.Add(keyString, catalog);
				}

				catalog.Add(insertType, schemaName, objectName, inputObj);
			}
		}

		public Dji<object> Get(DpE insertType, string catalogName, string schemaName, string objectName, string[] tableTypes){
			Dji<CatalogCache> catalogs = new Dji<CatalogCache>();

			if (catalogName == null)
			{
				catalogs.g(GetCatalogs());
			}
			else
			{
				CatalogCache found = GetCatalog(catalogName);
				if (found != null){
					catalogs.Add(found);
				}
			}

			if (insertType == DpE.Catalog){
				if (catalogName == null && catalogsStatus != Dpu.Uninitialized){
					return null;
				}
				else if (catalogs.KO() == 0 && catalogsStatus != Dpu.Uninitialized){
					return null;
				}

				Dji<object> dList = new Dji<object>();
				foreach (CatalogCache catalog in catalogs)
				{
					dList.Add(catalog.GetCatalogData());
				}
				return dList;
			}
			else{
				// Skipped for table lookups when settings.TableStatus is Dpu.Uninitialized, so an
				// unknown catalog then yields an empty list.
				if ( !(settings.TableStatus == Dpu.Uninitialized && insertType == DpE.Table) ){
					if (catalogName == null && catalogsStatus != Dpu.Uninitialized){
						return null;
					}
					// Unlike the null-name check, an empty catalog set gives null whatever
					// catalogsStatus is.
					if (catalogs.KO() == 0){
						return null;
					}
				}

				Dji<object> dList = new Dji<object>();
				foreach (CatalogCache catalog in catalogs)
				{
					Dji<object> retrievedObj = catalog.Get(insertType, schemaName, objectName, tableTypes);
					if (retrievedObj == null){
						return null;
					}
					dList.g(retrievedObj);
				}
				return dList;
			}
		}

		/// <summary>
		/// szR.W() differences are compared with seconds * 1000. With seconds = 30 and loadTime =
		/// 5000, the result becomes true once szR.W() passes 35000.
		/// </summary>
		public bool IsExpired(int seconds){
			if (loadTime < 0L){
				return false;
			}
			long elapsed = szR.W() - loadTime;
			return elapsed > seconds * 1000;
		}
	}
	#endregion // File DataIndexTable.cs
}
