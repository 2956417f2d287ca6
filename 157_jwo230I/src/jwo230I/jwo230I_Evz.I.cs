/*
 * Keeps per-data-source database metadata (catalogs, schemas, tables, procedures, columns,
 * indexes, keys and parameters) in a process-wide dictionary of ETf caches, keyed by the
 * upper-cased string from byz.fv(). Every read or write goes through Q(), which finds or creates
 * the cache for this instance's key. Each getter first asks the cache whether the entry is still
 * valid and throws ETc("Expired", ...) if not. Each setter stores the data and then records the
 * entry with U(...) so later validity checks pass. Column sets can be split by table before
 * storing, using a running table key kept between calls.
 */
using System;
namespace jwo230I{
//////////////////////////////////////////////////////////////////////////////////
internal sealed class Evz : EIj, EIN, EIl{
/// <summary>
/// byz must be assigned first because ReadCacheDuration and GetCacheKey both read it; the cast
/// throws InvalidCastException if tardis is not an ND.
/// </summary>
public Evz(of tardis) : base(tardis){
byz = (ND)tardis;

// The duration is read before any cache exists, since Q() passes it to every new ETf; with no
// usable property the fallback is 3600.
this.cacheDuration = this.ReadCacheDuration(3600);

// Builds the key once here so later calls to GetCacheKey only return w.
this.w = GetCacheKey();

this.logger = tardis.Aj();
}
/// <summary>
/// Acts only on a cache that already exists for this key and never creates one, unlike Q(); Fh
/// below follows the same pattern with R().
/// </summary>
public override void Fr(){
ETf cache;
lock(metadataCachesLock){
if(metadataCaches.ContainsKey(this.w)){
cache = metadataCaches.t(this.w);

cache.V();
}
}
}
public override void Fh(){
ETf cache;
lock(metadataCachesLock){
if(metadataCaches.ContainsKey(this.w)){
cache = metadataCaches.t(this.w);

cache.R();
}
}
}
public override long FZ(){
long F = (long)ETR.F;

return F;
}
//////////////////////////////////////////////////////////////////////////////////
public override void d(string catalog, string schema, string table, string objectType, string subobjectType){
// The objectType and subobjectType strings are compared with case-sensitive Equals, so a null
// objectType throws NullReferenceException, as does a null subobjectType on the TABLE path.
Log(2, "Clear cached object container: {0}, type: {1}, object: {2}.{3}.", table, subobjectType, catalog, schema);

ETf metadataCache = Q();

// ROOT is handled in the else branch at the end by swapping this key's cache for the one returned
// by cache.H, leaving other data sources untouched.
if(!objectType.Equals("ROOT")){
// CATALOG and SCHEMA both clear the catalog-level entry, which the catalog, schema, table and
// procedure getters all check before reading.
if(!objectType.Equals("CATALOG") && !objectType.Equals("SCHEMA")){
if(DDE.vT(objectType, "TABLE")){
if(subobjectType.Equals("COLUMNS")){
metadataCache.R(ETI.COLUMN, catalog, schema, table);
}else if(subobjectType.Equals("INDEXES")){
metadataCache.R(ETI.INDEX, catalog, schema, table);
}else if(subobjectType.Equals("PRIMARYKEYS")){
metadataCache.R(ETI.PK, catalog, schema, table);
}else if(subobjectType.Equals("IMPORTED_FOREIGNKEYS")){
metadataCache.R(ETI.IMPORTED_PK, catalog, schema, table);
}else if(subobjectType.Equals("EXPORTED_FOREIGNKEYS")){
metadataCache.R(ETI.EXPORTED_PK, catalog, schema, table);
}else if(subobjectType.Equals("*")){
metadataCache.R(ETI.COLUMN, catalog, schema, table);
metadataCache.R(ETI.INDEX, catalog, schema, table);
metadataCache.R(ETI.PK, catalog, schema, table);
metadataCache.R(ETI.IMPORTED_PK, catalog, schema, table);
metadataCache.R(ETI.EXPORTED_PK, catalog, schema, table);
}
}else if(DDE.vT(objectType, "PROCEDURE")){
metadataCache.R(ETI.PARAMETER, catalog, schema, table);
}
}else{
metadataCache.R(ETI.CATALOG, (string)null, (string)null, (string)null);

metadataCache.J();
}
}else{
// The lock keeps the check and the replace together, so no other thread can add or swap the entry
// between them.
lock(metadataCachesLock){
if(metadataCaches.ContainsKey(this.w)){
ETf cache = metadataCaches.t(this.w);

metadataCaches.xK(this.w, cache.H(this.byz, this.cacheDuration));
}
}
}
}
/// <summary>
/// Replaces the whole dictionary, dropping caches for all data sources, not just this one.
/// </summary>
public override void FN(){
lock(metadataCachesLock){
metadataCaches = new fgH<string, ETf>();
}

Log(2, "MemoryMetadataStorage ", "Reset cached objects.");
}
//////////////////////////////////////////////////////////////////////////////////
public override EzE[] Fw(){
// Getters share one pattern: check validity, throw ETc when expired, then return what the cache
// holds, which may be null and is then only logged.
ETf metadataCache = Q();

if(!metadataCache.M(ETI.CATALOG, (string)null, (string)null, (string)null)){
throw new ETc("Expired", "Catalogs");
}

EzE[] catalogs = metadataCache.H();
if(catalogs != null){
Log(3, "Retrieved cached catalogs, count: {0}.", Hw.FV(catalogs.Length));
}else{
Log(3, "Retrieved cached catalogs failed.");
}

return catalogs;
}
/// <summary>
/// catalogs must not be null, because Length is read for the log after storing.
/// </summary>
public override void PN(EzE[] catalogs){
ETf metadataCache = Q();

metadataCache.U(catalogs);

metadataCache.U(ETI.CATALOG, (string)null, (string)null, (string[])null, ETE.TO_LOWER);

Log(3, "Cached catalogs, count: {0}.", Hw.FV(catalogs.Length));
}
//////////////////////////////////////////////////////////////////////////////////
public override fIf[] Pw(string catalog){
ETf metadataCache = Q();

// Schema lookups are gated on the catalog-level entry, not a schema entry, so clearing CATALOG
// also makes this getter throw.
if(!metadataCache.M(ETI.CATALOG, (string)null, (string)null, (string)null)){
throw new ETc("Expired", "Schemas");
}

fIf[] schemas = metadataCache.y(catalog);
if(schemas != null){
Log(3, "Retrieved cached schemas for '{0}', cached count: {1}.", catalog, Hw.FV(schemas.Length));
}else{
Log(3, "Retrieved cached schemas for '{0}' failed.", catalog);
}

return schemas;
}
public override void AG(string catalog, fIf[] schemas){
ETf metadataCache = Q();

bool convertCatalog;
// An empty schema array skips both storing and the catalog-level mark, but the schema entry for
// this catalog is still recorded below.
if(schemas.Length > 0){
convertCatalog = byz.qu(EzH.ConvertCatalogName, false);
metadataCache.V(catalog, schemas);

// For example, catalog "Sales" with ConvertCatalogName true marks the catalog entry UNCHANGED; a
// null catalog, or the flag false, gives TO_LOWER.
metadataCache.U(ETI.CATALOG, (string)null, (string)null, (string[])null, catalog == null || !convertCatalog ? ETE.TO_LOWER : ETE.UNCHANGED);
}

metadataCache.U(ETI.SCHEMA, catalog, (string)null, (string[])null, ETE.TO_LOWER);

Log(3, "Cached schemas for '{0}', count: {1}.", catalog, Hw.FV(schemas.Length));
}
//////////////////////////////////////////////////////////////////////////////////
public override fIq[] uL(string catalog, string schema, string namePattern, string[] types){
ETf metadataCache = Q();

if(!metadataCache.M(ETI.CATALOG, (string)null, (string)null, (string)null)){
throw new ETc("Expired", "Tables");
}

fIq[] tables = metadataCache.S(catalog, schema, namePattern, types);
if(tables != null){
Log(3, "Retrieved cached tables for '{0}.{1}.{2}', results count: {3}.", catalog, schema, namePattern, Hw.FV(tables.Length));
}else{
Log(3, "Retrieved cached tables for '{0}.{1}.{2}' failed.", catalog, schema, namePattern);
}

return tables;
}
public override void o(string catalog, string schema, string namePattern, string[] types, fIq[] tables){
ETf metadataCache = Q();

bool convertCatalog;
bool convertSchema;
if(tables.Length > 0){
metadataCache.J(catalog, schema, tables);

// A "Tables" entry in the Features array (index above -1) marks catalog and schema entries for all
// catalogs with TO_LOWER and skips the per-flag logic.
if(Hw.Hl((string[])byz.Av(EzH.Features), "Tables") > -1){
metadataCache.U(ETI.CATALOG, (string)null, (string)null, (string[])null, ETE.TO_LOWER);
metadataCache.U(ETI.SCHEMA, (string)null, (string)null, (string[])null, ETE.TO_LOWER);
} else{
convertCatalog = byz.qu(EzH.ConvertCatalogName, false);
convertSchema = byz.qu(EzH.ConvertSchemaName, false);

metadataCache.U(ETI.CATALOG, (string)null, (string)null, (string[])null, convertCatalog ? ETE.UNCHANGED : ETE.TO_LOWER);
metadataCache.U(ETI.SCHEMA, catalog, (string)null, (string[])null, convertSchema ? ETE.UNCHANGED : ETE.TO_LOWER);

// Q(ETI.TABLE, ...) runs only when the call had no narrowing input; e.g. convertCatalog false,
// catalog "db", schema null, namePattern null, types null gives a false inner condition, so it
// runs.
if(!(convertCatalog && catalog != null || convertSchema && schema != null || namePattern != null || types != null)){
metadataCache.Q(ETI.TABLE, ETE.TO_LOWER);
}
}
}

// The table entry is always recorded, even for an empty result, so an empty list is also treated
// as cached; a null tables array throws at Length.
metadataCache.U(ETI.TABLE, catalog, schema, types, namePattern == null ? ETE.TO_LOWER : ETE.UNCHANGED);

Log(3, "Cached tables for '{0}.{1}.{2}', count: {3}.", catalog, schema, namePattern, Hw.FV(tables.Length));
}
public override void PY(fIq table){
ETf metadataCache = Q();

string catalog = table.t();

string schema = table.k();

// A single table is stored through the same path as a list of one, and its entry is keyed by the
// value from table.I() as the only type.
metadataCache.J(catalog, schema, new fIq[]{table});
metadataCache.U(ETI.TABLE, catalog, schema, new string[]{table.I()}, ETE.UNCHANGED);

Log(3, "Cached specified table '{0}.{1}.{2}'.", table.t(), table.k(), table.n());
}
//////////////////////////////////////////////////////////////////////////////////
public override fIY[] qq(string catalog, string schema, string proceduerNamePattern){
ETf metadataCache = Q();

if(!metadataCache.M(ETI.CATALOG, (string)null, (string)null, (string)null)){
throw new ETc("Expired", "Procedures");
}

fIY[] procedures = metadataCache.I(catalog, schema, proceduerNamePattern);
if(procedures != null){
Log(3, "Retrieved cached procedures for '{0}.{1}.{2}, result count: {3}.'", catalog, schema, proceduerNamePattern, Hw.FV(procedures.Length));
}else{
Log(3, "Retrieved cached procedures for '{0}.{1}.{2}' failed.", catalog, schema, proceduerNamePattern);
}

return procedures;
}
public override void us(string catalog, string schema, string procedureNamePattern, fIY[] procedures){
ETf metadataCache = Q();

metadataCache.f(catalog, schema, procedures);

// Procedures are stored and recorded even when the array is empty; the mode is TO_LOWER only when
// no name pattern was given.
metadataCache.U(ETI.PROCEDURE, catalog, schema, (string[])null, procedureNamePattern == null ? ETE.TO_LOWER : ETE.UNCHANGED);

Log(3, "Cached procedures for '{0}.{1}.{2}', count: {3}.", catalog, schema, procedureNamePattern, Hw.FV(procedures.Length));
}
//////////////////////////////////////////////////////////////////////////////////
public override Ezf[] qA(string catalog, string schema, string tableNamePattern){
ETf metadataCache = Q();

if(!metadataCache.M(ETI.COLUMN, catalog, schema, tableNamePattern)){
throw new ETc("Expired", "Columns");
}

Ezf[] columns = metadataCache.l(catalog, schema, tableNamePattern);
if(columns != null){
Log(3, "Retrieved cached columns for '{0}.{1}.{2}', result count: {3}.", catalog, schema, tableNamePattern, Hw.FV(columns.Length));
}else{
Log(3, "Retrieved cached columns for '{0}.{1}.{2}' failed.", catalog, schema, tableNamePattern);
}

return columns;
}
public override void uE(string catalog, string schema, string table, Ezf[] columns){
ETf metadataCache = Q();

bool groupByTable;

// Grouping is forced on when Features lists "Columns"; otherwise the EzH.Columns flag decides,
// defaulting to false.
if(Hw.Hl((string[])byz.Av(EzH.Features), "Columns") > -1){
groupByTable = true;
} else{
groupByTable = byz.qu(EzH.Columns, false);
}

if(groupByTable){
CacheColumns(columns, metadataCache, catalog, schema, table);
} else{
metadataCache.p(catalog, schema, table, columns);
}

Log(3, "Cached columns for '{0}.{1}.{2}', count: {3}.", catalog, schema, table, Hw.FV(columns.Length));
}
public override void Ax(ENq tableID, Ezf[] columns){
ETf metadataCache = Q();

bool groupByTable;
string catalog;
string schema;
string table;

// Same decision as in uE, but catalog, schema and table come from the tableID instead of the
// arguments.
if(Hw.Hl((string[])byz.Av(EzH.Features), "Columns") > -1){
groupByTable = true;
} else{
groupByTable = byz.qu(EzH.Columns, false);
}

catalog = tableID.S();
schema = tableID.C();
table = tableID.W();

if(groupByTable){
CacheColumns(columns, metadataCache, catalog, schema, table);
} else{
metadataCache.p(catalog, schema, table, columns);
}

Log(3, "Cached specified columns for '{0}.{1}.{2}', count: {3}.", catalog, schema, table, Hw.FV(columns.Length));
}
//////////////////////////////////////////////////////////////////////////////////
public override fIv[] qG(string catalog, string schema, string procedureNamePattern){
ETf metadataCache = Q();

// Parameters are checked against their own PARAMETER entry, keyed by the procedure name pattern.
if(!metadataCache.M(ETI.PARAMETER, catalog, schema, procedureNamePattern)){
throw new ETc("Expired", "Procedures");
}

fIv[] parameters = metadataCache.k(catalog, schema, procedureNamePattern);
if(parameters != null){
Log(3, "Retrieved cached SpParameter for '{0}.{1}.{2}', count: {3}.", catalog, schema, procedureNamePattern, Hw.FV(parameters.Length));
}else{
Log(3, "Retrieved cached SpParameter for '{0}.{1}.{2}' failed.", catalog, schema, procedureNamePattern);
}

return parameters;
}
public override void uo(string catalog, string schema, string procedureNamePattern, fIv[] parameters){
ETf metadataCache = Q();

metadataCache.O(catalog, schema, procedureNamePattern, parameters);

Log(3, "Cached SpParameter for '{0}.{1}.{2}', count: {3}.", catalog, schema, procedureNamePattern, Hw.FV(parameters.Length));
}
//////////////////////////////////////////////////////////////////////////////////
public override Ezx[] qx(string catalog, string schema, string table){
ETf metadataCache = Q();

if(!metadataCache.M(ETI.INDEX, catalog, schema, table)){
throw new ETc("Expired", "Indexes");
}

Ezx[] indexes = metadataCache.C(catalog, schema, table);
if(indexes != null){
Log(3, "Retrieved cached indexes for '{0}.{1}.{2}', count: {3}.", catalog, schema, table, Hw.FV(indexes.Length));
}else{
Log(3, "Retrieved cached indexes for '{0}.{1}.{2}' failed.", catalog, schema, table);
}

return indexes;
}
public override EzK[] qP(string catalog, string schema, string table){
ETf metadataCache = Q();

if(!metadataCache.M(ETI.PK, catalog, schema, table)){
throw new ETc("Expired", "PrimaryKeys");
}

EzK[] primaryKeys = metadataCache.U(catalog, schema, table);
if(primaryKeys != null){
Log(3, "Retrieved cached primary keys for '{0}.{1}.{2}', count: {3}.", catalog, schema, table, Hw.FV(primaryKeys.Length));
}else{
Log(3, "Retrieved cached primary keys for '{0}.{1}.{2}' failed.", catalog, schema, table);
}

return primaryKeys;
}
public override void ud(string catalog, string schema, string table, EzK[] keys){
ETf metadataCache = Q();

metadataCache.e(catalog, schema, table, keys);

Log(3, "Cached primary keys for '{0}.{1}.{2}', count: {3}.", catalog, schema, table, Hw.FV(keys.Length));
}
public override EzP[] uc(string catalog, string schema, string table, int importedOrExported){
ETf metadataCache = Q();

// Only 1 selects imported keys; any other value, such as 0 or 2, reads the exported entry.
ETI type = importedOrExported == 1 ? ETI.IMPORTED_PK : ETI.EXPORTED_PK;

if(!metadataCache.M(type, catalog, schema, table)){
throw new ETc("Expired", "ForeignKeys");
}

EzP[] foreignKeys = metadataCache.C(catalog, schema, table, type);
if(foreignKeys != null){
Log(3, "Retrieved cached foreign keys for '{0}.{1}.{2}', count: {3}.", catalog, schema, table, Hw.FV(foreignKeys.Length));
}else{
Log(3, "Retrieved cached foreign keys for '{0}.{1}.{2}' failed.", catalog, schema, table);
}

return foreignKeys;
}
//////////////////////////////////////////////////////////////////////////////////
public override void uB(string catalog, string schema, string table, Ezx[] indexes){
ETf metadataCache = Q();

metadataCache.W(catalog, schema, table, indexes);

Log(3, "Cached indexes for '{0}.{1}.{2}', count: {3}.", catalog, schema, table, Hw.FV(indexes.Length));
}
public override void B(string catalog, string schema, string table, int importedOrExported, EzP[] keys){
ETf metadataCache = Q();

// The raw importedOrExported value is passed on unchanged, so the cache decides how it maps it to
// imported or exported.
metadataCache.M(catalog, schema, table, importedOrExported, keys);

Log(3, "Cached foreign keys for '{0}.{1}.{2}', count: {3}.", catalog, schema, table, Hw.FV(keys.Length));
}
//////////////////////////////////////////////////////////////////////////////////
public override object uK(string metaDataType, string schema, string name, string column){
ETf metadataCache = Q();

// Putting the literal first means a null metaDataType matches nothing and returns null instead of
// throwing.
if(("ROOT").Equals(metaDataType)){
return metadataCache.X(ETI.ROOT, schema, name, column);
}else if(("CATALOG").Equals(metaDataType)){
return metadataCache.X(ETI.CATALOG, schema, name, column);
}else if(("SCHEMA").Equals(metaDataType)){
return metadataCache.X(ETI.SCHEMA, schema, name, column);
}else if(("TABLE").Equals(metaDataType)){
return metadataCache.X(ETI.TABLE, schema, name, column);
}else if(("VIEW").Equals(metaDataType)){
return metadataCache.X(ETI.VIEW, schema, name, column);
}else if(("PROCEDURE").Equals(metaDataType)){
return metadataCache.X(ETI.PROCEDURE, schema, name, column);
}else if(("COLUMNS").Equals(metaDataType)){
return metadataCache.X(ETI.COLUMN, schema, name, column);
}else if(("INDEXES").Equals(metaDataType)){
return metadataCache.X(ETI.INDEX, schema, name, column);
}else if(("PARAMETERS").Equals(metaDataType)){
return metadataCache.X(ETI.PARAMETER, schema, name, column);
}else if(("PRIMARYKEYS").Equals(metaDataType)){
return metadataCache.X(ETI.PK, schema, name, column);
}else if(("IMPORTED_FOREIGNKEYS").Equals(metaDataType)){
return metadataCache.X(ETI.IMPORTED_PK, schema, name, column);
}else if(("EXPORTED_FOREIGNKEYS").Equals(metaDataType)){
return metadataCache.X(ETI.EXPORTED_PK, schema, name, column);
}

return null;
}
public override object uj(string metaDataType, string schema, string name, string column){
ETf metadataCache = Q();

// This map has no ROOT case, so "ROOT" returns null here, unlike in uK.
if(("CATALOG").Equals(metaDataType)){
return metadataCache.f(ETI.CATALOG, schema, name, column);
}else if(("SCHEMA").Equals(metaDataType)){
return metadataCache.f(ETI.SCHEMA, schema, name, column);
}else if(("TABLE").Equals(metaDataType)){
return metadataCache.f(ETI.TABLE, schema, name, column);
}else if(("VIEW").Equals(metaDataType)){
return metadataCache.f(ETI.VIEW, schema, name, column);
}else if(("PROCEDURE").Equals(metaDataType)){
return metadataCache.f(ETI.PROCEDURE, schema, name, column);
}else if(("COLUMNS").Equals(metaDataType)){
return metadataCache.f(ETI.COLUMN, schema, name, column);
}else if(("INDEXES").Equals(metaDataType)){
return metadataCache.f(ETI.INDEX, schema, name, column);
}else if(("PARAMETERS").Equals(metaDataType)){
return metadataCache.f(ETI.PARAMETER, schema, name, column);
}else if(("PRIMARYKEYS").Equals(metaDataType)){
return metadataCache.f(ETI.PK, schema, name, column);
}else if(("IMPORTED_FOREIGNKEYS").Equals(metaDataType)){
return metadataCache.f(ETI.IMPORTED_PK, schema, name, column);
}else if(("EXPORTED_FOREIGNKEYS").Equals(metaDataType)){
return metadataCache.f(ETI.EXPORTED_PK, schema, name, column);
}

return null;
}
//////////////////////////////////////////////////////////////////////////////////
private int ReadCacheDuration(int defaultDuration){
// Reads the "schemacacheduration" property; the value is parsed only when the Hw.Fe check on it
// fails.
string rawValue = byz.AP("schemacacheduration");

if(!Hw.Fe(rawValue)){
try{
return Hw.Hg(rawValue, defaultDuration);
}catch(wv){
byz.ux(3, qI.Ko, "The QueryCache property requires a numeric value.");
}
}

return defaultDuration;
}
private string GetCacheKey(){
// Lazily fills w on first use; later calls return the stored key without reading byz again.
if(Hw.Fe(this.w)){
this.w = this.BuildCacheKey();
}
return this.w;
}
private string BuildCacheKey(){
string boundDSN = byz.fv();

// ToUpper uses the current culture, so sources whose strings differ only in case, such as "Sales"
// and "SALES", share one cache.
string user = boundDSN.ToUpper();

return user;
}
internal ETf Q(){
string user = GetCacheKey();

// Fast path without the lock for the common case where the cache already exists.
ETf metadataCache = metadataCaches.t(user);

if(metadataCache != null){
return metadataCache;
}

// Re-checks under the lock so two threads missing at once do not each add a separate cache for the
// same key.
lock(metadataCachesLock){
if(metadataCaches.ContainsKey(user)){
return metadataCaches.t(user);
}else{
metadataCache = new ETf(byz, this.cacheDuration);

metadataCaches.xK(user, metadataCache);

return metadataCache;
}
}
}
/// <summary>
/// Stores each table group under the catalog, schema and table of its first column, then returns
/// the groups matching the given names, where an argument passing the Hw.Fe check matches any
/// value.
/// </summary>
private Ezf[] CacheColumns(Ezf[] columns, ETf metadataCache, string catalog, string schema, string table){
Egx<Ezf> matched = new Egx<Ezf>();

fgc<string, Egx<Ezf>> grouped = GroupColumns(columns);

foreach(string key in grouped.Keys){
Egx<Ezf> list = grouped.sY(key);

if(metadataCache != null){
// The metadataCache null check lets the method only filter groups without storing them.
metadataCache.p(list.vw(0).k(), list.vw(0).V(), list.vw(0).R(), list.l(typeof(Ezf)));
}

if(Hw.Fe(catalog) || Hw.HY(list.vw(0).k(), catalog)){
if(Hw.Fe(schema) || Hw.HY(list.vw(0).V(), schema)){
if(Hw.Fe(table) || (Hw.HY(list.vw(0).R(), table))){
matched.O(list);
}
}
}
}

return matched.l(typeof(Ezf));
}
/// <summary>
/// The dictionary ignores case under the current culture, so keys differing only in case fall into
/// the same group.
/// </summary>
private fgc<string, Egx<Ezf>> GroupColumns(Ezf[] srcColumns){
fgc<string, Egx<Ezf>> grouped = new fgc<string, Egx<Ezf>>(System.StringComparer.CurrentCultureIgnoreCase);

foreach(Ezf column in srcColumns){
// currentTableKey survives between calls, so the first column of a new call is compared with the
// last key of the previous one.
if(this.currentTableKey == null){
this.currentTableKey = ETf.t(column.k(), column.V(), column.R());
}else if(this.IsOtherTable(column.k(), column.V(), column.R())){
this.currentTableKey = ETf.t(column.k(), column.V(), column.R());
}

if(grouped.ContainsKey(this.currentTableKey)){
grouped.sY(this.currentTableKey).Add(column);
}else{
Egx<Ezf> list = new Egx<Ezf>();

list.Add(column);

grouped.xw(this.currentTableKey, list);
}
}

return grouped;
}
/// <summary>
/// Walks currentTableKey backwards against the upper-cased table, then schema, then catalog,
/// skipping '\0' characters in the key, and returns true on the first mismatch or when the key runs
/// out.
/// </summary>
private bool IsOtherTable(string catalog, string schema, string table){
int i = table.Length - 1;

int keyIndex = this.currentTableKey.Length - 1;

// For a key ending in "ORDERS" and table "orders", each key letter is compared with the
// upper-cased name letter from the end; "order" instead leaves the key's extra 'O' unchecked,
// which the later checks must catch.
while(i >= 0){
if(keyIndex < 0){
return true;
}
char letter = this.currentTableKey[keyIndex];

if(letter != '\0'){
if(letter != char.ToUpper(table[i])){
return true;
}

i--;

keyIndex--;
}else{
keyIndex--;
}
}

if(Hw.Fe(schema) && Hw.Fe(catalog)){
// With an empty schema and catalog, a non-zero character still left in the key means the key carried
// a schema, so the column belongs to another table.
if(keyIndex > 0 && this.currentTableKey[keyIndex] != 0){
return true;
}
}else{
// A schema that passes the Hw.Fe check is skipped by setting i to -1, so only the catalog is
// compared after the table.
i = Hw.Fe(schema) ? -1 : schema.Length - 1;

while(i >= 0){
if(keyIndex < 0){
return true;
}
char letter = this.currentTableKey[keyIndex];

if(letter != '\0'){
if(letter != char.ToUpper(schema[i])){
return true;
}

i--;

keyIndex--;
}else{
keyIndex--;
}
}

// With no catalog, leftover non-zero key text past index 0 means the key named a catalog, so the
// table differs.
if(Hw.Fe(catalog)){
if(keyIndex > 0 && this.currentTableKey[keyIndex] != 0){
return true;
}
}else{
i = catalog.Length - 1;

while(i >= 0){
if(keyIndex < 0){
return true;
}
char letter = this.currentTableKey[keyIndex];

if(letter != '\0'){
if(letter != char.ToUpper(catalog[i])){
return true;
}

i--;

keyIndex--;
}else{
keyIndex--;
}
}

// The check stops at index 0, so a single leftover character at the start of the key is not
// treated as a difference.
if(keyIndex > 0 && this.currentTableKey[keyIndex] != 0){
return true;
}
}
}

return false;
}
/// <summary>
/// Logging is skipped silently when the data source gave no logger; type is the level passed
/// through, 2 for clears and resets, 3 for reads and writes.
/// </summary>
private void Log(int type, string format, params object[] args){
if(this.logger != null){
this.logger.L(type, qI.KF.M(byz.Cf()), format, args);
}
}
//////////////////////////////////////////////////////////////////////////////////
private wD logger;

/// <summary>
/// Set once in the constructor and passed to every ETf this instance creates or rebuilds.
/// </summary>
private int cacheDuration;

/// <summary>
/// The cache key; empty until GetCacheKey first fills it.
/// </summary>
protected internal string w;

/// <summary>
/// The constructor argument cast to ND; the source of properties, flags, the cache key and the
/// logger.
/// </summary>
protected internal ND byz;

/// <summary>
/// Static, so caches are shared by every instance in the process and keyed by data source. Every
/// add, replace or swap of the whole dictionary happens under a lock on metadataCachesLock.
/// </summary>
private static fgH<string, ETf> metadataCaches = new fgH<string, ETf>();
private static readonly object metadataCachesLock = new object();

/// <summary>
/// Last table key seen by GroupColumns; null until the first column is grouped.
/// </summary>
private string currentTableKey;
}//class
//////////////////////////////////////////////////////////////////////////////////
}//namespace
