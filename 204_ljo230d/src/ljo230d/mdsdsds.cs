/*
 * Caches database metadata as a tree: CFu holds catalogs, each CFI holds schemas, and each CFm
 * holds procedures plus one CFS list per table type. Every level keeps its entries in a CFF keyed
 * by the name passed through CFC.c, except table types, which are keyed by upper-cased name.
 * Stores go down the tree and create missing catalog and schema entries on the way. Invalidations
 * walk the same path and either clear a level (completeness None) or drop one key (Partial).
 * Queries return null when the cache cannot answer, and an empty list when a level marked Complete
 * shows that nothing matches. One CFY is shared by all nodes for settings and a table flag; the
 * file also has a column-and-row container, a per-name string registry and a key-to-column
 * mapping.
 */
namespace ljo230d {
    /// <summary>
    /// Root of the cache; its methods forward catalog-level work to CFI entries and keep the
    /// catalog list's own completeness in cbs.
    /// </summary>
    internal sealed class CFu {
        /// <summary>
        /// -1 means nothing has been stored since construction or the last Y(); r treats that as
        /// not expired.
        /// </summary>
        private long loadedAt;
        private CFY state;
        private CFF catalogs;
        /// <summary>
        /// Completeness of the catalog list itself: only Complete lets a full listing or a missing
        /// name be answered from the cache.
        /// </summary>
        public CFN cbs;
        public CFu(CFY state) {
            cbs = CFN.None;
            this.state=state;
            loadedAt=-1;
            catalogs=new CFF();
        }
        /// <summary>
        /// Invalidates cached metadata. At Catalog level a null catalog drops every catalog and
        /// resets the shared CFY flags; a cached name is removed from a copy that then replaces the
        /// field, so enumerations already running over the old dictionary are unaffected, and cbs
        /// falls to Partial. An uncached name changes nothing. Lower levels are forwarded to every
        /// catalog or to the named one.
        /// </summary>
        public void U(CYz level,string catalog,string schema,string name) {
            if(level==CYz.Catalog) {
                if(catalog==null) {
                    state.P();
                    catalogs=new CFF();
                    cbs=CFN.None;
                } else {
                    string key=CFC.c(catalog);
                    if(catalogs.P(key)) {
                        CFF copy=catalogs.K();
                        copy.e(key);
                        catalogs=copy;
                        cbs=CFN.Partial;
                    }
                }
            } else {
                if(catalog==null) {
                    foreach(CFI item in this.o().x()) {
                        item.g(level,schema,name);
                    }
                } else {
                    CFI item=U(catalog);
                    if(item!=null) {
                        item.g(level,schema,name);
                    }
                }
            }
        }
        /// <summary>
        /// Forgets the load time, so r returns false until the next K stamps a new one.
        /// </summary>
        public void Y() {
            loadedAt=-1;
        }
        /// <summary>
        /// Returns null when the catalog is absent, which callers treat as not cached.
        /// </summary>
        public CFI U(string catalog) {
            CFI result=null;

            string key=CFC.c(catalog);
            if(catalogs.P(key)) {
                result=(CFI)catalogs.K(key);
            }
            return result;
        }
        /// <summary>
        /// Snapshot of the catalog entries. Locking on the CFF instance takes the same monitor that
        /// its own methods lock with this, so adds and removes cannot change the dictionary
        /// mid-enumeration; the raw enumerator from P() takes no lock by itself.
        /// </summary>
        public Car<CFI> o() {
            Car<CFI> list=new Car<CFI>();
            lock(catalogs) {
                System.Collections.IDictionaryEnumerator entries=catalogs.P();
                while(entries.MoveNext()) {
                    list.Add((CFI)entries.Value);
                }
            }
            return list;
        }
        /// <summary>
        /// The first store after construction or Y() records the time that r measures from.
        /// </summary>
        public void K(CYz level,string catalog,string schema,string name,object value) {
            if(loadedAt<0) {
                loadedAt=IIY.K();
            }
            if(level==CYz.Catalog) {
                string key=CFC.c(catalog);
                // Remove-then-add is needed because OrderedDictionary.Add throws on an existing
                // key; the replaced entry moves to the end of the insertion order.
                if(catalogs.P(key)) {
                    catalogs.e(key);
                    catalogs.P(key,(CFI)value);
                } else {
                    catalogs.P(key,(CFI)value);
                }
            } else {
                string key=CFC.c(catalog);
                if(catalogs.P(key)) {
                    CFI item=(CFI)catalogs.K(key);
                    item.H(level,schema,name,value);
                } else {
                    // A schema or table that arrives before its catalog creates a catalog entry
                    // whose schema list starts with completeness None.
                    CFI item=new CFI(new uNC(catalog,null),state);
                    item.H(level,schema,name,value);
                    catalogs.P(key,item);
                }
            }
        }
        /// <summary>
        /// Answers from the cache or returns null, meaning the caller must ask the source. At
        /// Catalog level, a full listing or a missing name is answered only when cbs is Complete,
        /// and a missing name then gives an empty list. Example: with cbs Partial and "x" not
        /// cached, the result is null; with cbs Complete, it is an empty list.
        /// </summary>
        public Car<object> x(CYz level,string catalog,string schema,string name,string[] types) {
            Car<object> result;
            Car<CFI> found=new Car<CFI>();
            if(catalog==null) {
                found.e(this.o());
            } else {
                CFI item=U(catalog);
                if(item!=null) {
                    found.Add(item);
                }
            }
            if(CYz.Catalog==level) {
                if(catalog==null&&cbs!=CFN.Complete) {
                    result=null;
                } else if(found.WM()==0&&cbs!=CFN.Complete) {
                    result=null;
                } else {
                    Car<object> list=new Car<object>();
                    foreach(CFI item in found.x()) {
                        list.Add(item.Y());
                    }
                    result=list;
                }
            } else {
                // A table query while the shared flag cbx is Complete skips these gaps, so an
                // unknown catalog then yields an empty list. Otherwise a full listing needs cbs
                // Complete, and a named catalog must be cached.
                if(state.cbx!=CFN.Complete||level!=CYz.Table) {
                    if(catalog==null&&cbs!=CFN.Complete) {
                        return null;
                    } else if(found.WM()==0) {
                        return null;
                    }
                }
                Car<object> list=new Car<object>();
                foreach(CFI item in found.x()) {
                    Car<object> part=item.T(level,schema,name,types);
                    // If any one catalog cannot answer, the whole result is null, because a merged
                    // partial list would look complete.
                    if(part==null) {
                        return null;
                    }
                    list.e(part);
                }
                result=list;
            }
            return result;
        }
        /// <summary>
        /// Example: loadedAt 1000, now 6500, seconds 5 gives elapsed 5500 &gt; 5000, so true. At
        /// exactly 6000 the result is false because the test is strict. Never-loaded data or
        /// negative seconds always gives false.
        /// </summary>
        public bool r(int seconds) {
            if(loadedAt<0||seconds<0) {
                return false;
            }
            long elapsed=IIY.K()-loadedAt;
            return elapsed>seconds*1000;
        }
    }

    /// <summary>
    /// One catalog's schemas; K is the completeness of the schema list, and the methods mirror CFu
    /// one level lower.
    /// </summary>
    internal sealed class CFI {
        public CFN K;
        private CFY state;
        private uNC catalog;
        private CFF schemas;
        public CFI(uNC catalog,CFY state) {
            this.catalog=catalog;
            this.state=state;
            K=CFN.None;
            schemas=new CFF();
        }
        public uNC Y() {
            return catalog;
        }
        /// <summary>
        /// A null schema at Schema level clears all schemas and sets K to None. A cached name is
        /// dropped through a copied dictionary and K becomes Partial; an uncached name changes
        /// nothing. Other levels go to every schema or to the named one.
        /// </summary>
        public void g(CYz level,string schema,string name) {
            if(level==CYz.Schema) {
                if(schema==null) {
                    schemas=new CFF();
                    K=CFN.None;
                } else {
                    string key=CFC.c(schema);
                    if(schemas.P(key)) {
                        CFF copy=schemas.K();
                        copy.e(key);
                        schemas=copy;
                        K=CFN.Partial;
                    }
                }
            } else {
                if(schema==null) {
                    foreach(CFm item in GetSchemas().x()) {
                        item.H(level,name);
                    }
                } else {
                    CFm item=c(schema);
                    if(item!=null) {
                        item.H(level,name);
                    }
                }
            }
        }
        public CFm c(string schema) {
            CFm result=null;

            string key=CFC.c(schema);
            if(schemas.P(key)) {
                result=(CFm)schemas.K(key);
            }
            return result;
        }
        private Car<CFm> GetSchemas() {
            Car<CFm> list=new Car<CFm>();
            lock(schemas) {
                System.Collections.IDictionaryEnumerator entries=schemas.P();
                while(entries.MoveNext()) {
                    list.Add((CFm)entries.Value);
                }
            }
            return list;
        }
        /// <summary>
        /// Marks table completeness for the given types, or procedure completeness in the overload
        /// below, in one schema or in all of them; an unknown schema is ignored.
        /// </summary>
        public void s(string schema,string[] types,CFN value) {
            SetState(CYz.Table,value,schema,types);
        }
        public void s(string schema,CFN value) {
            SetState(CYz.Procedure,value,schema,null);
        }
        public void H(CYz level,string schema,string name,object value) {
            if(level==CYz.Schema) {
                // At Schema level the key comes from name, not schema. The value must be a uCu and
                // becomes a fresh CFm, which discards any tables and procedures cached under the
                // old entry.
                string key=CFC.c(name);
                if(schemas.P(key)) {
                    schemas.e(key);
                    schemas.P(key,new CFm((uCu)value,state));
                } else {
                    schemas.P(key,new CFm((uCu)value,state));
                }
            } else {
                CFm item=null;
                string key=CFC.c(schema);
                if(schemas.P(key)) {
                    item=(CFm)schemas.K(key);
                    item.Ch(level,name,value);
                } else {
                    // A missing schema is created with the catalog name from catalog.s(), or null
                    // when this entry has no catalog object.
                    item=new CFm(new uCu(catalog==null?null:catalog.s(),schema,null),state);
                    item.Ch(level,name,value);
                    schemas.P(key,item);
                }
            }
        }
        /// <summary>
        /// Follows the same answering rules as CFu.x one level down. One difference: on a
        /// non-Schema query a missing named schema is a miss only while K is not Complete; when K
        /// is Complete it simply adds nothing.
        /// </summary>
        public Car<object> T(CYz level,string schema,string name,string[] types) {
            Car<object> result;
            Car<CFm> found=new Car<CFm>();
            if(schema==null) {
                found.e(GetSchemas());
            } else {
                CFm item=c(schema);
                if(item!=null) {
                    found.Add(item);
                }
            }
            if(CYz.Schema==level) {
                if(schema==null&&this.K!=CFN.Complete) {
                    result=null;
                } else if(found.WM()==0&&this.K!=CFN.Complete) {
                    result=null;
                } else {
                    Car<object> list=new Car<object>();
                    foreach(CFm item in found.x()) {
                        list.Add(item.d());
                    }
                    result=list;
                }
            } else {
                if(state.cbx!=CFN.Complete||level!=CYz.Table) {
                    if(schema==null&&this.K!=CFN.Complete) {
                        return null;
                    } else if(found.WM()==0&&this.K!=CFN.Complete) {
                        return null;
                    }
                }
                Car<object> list=new Car<object>();
                foreach(CFm item in found.x()) {
                    Car<object> part=item.CS(level,name,types);
                    if(part==null) {
                        return null;
                    }
                    list.e(part);
                }
                result=list;
            }
            return result;
        }
        private void SetState(CYz level,CFN value,string schema,string[] types) {
            if(schema==null) {
                foreach(CFm item in GetSchemas().x()) {
                    item.CM(level,value,types);
                }
            } else {
                CFm item=c(schema);
                if(item!=null) {
                    item.CM(level,value,types);
                }
            }
        }
    }

    /// <summary>
    /// One schema's procedures, plus one CFS per configured table type.
    /// </summary>
    internal sealed class CFm {
        /// <summary>
        /// Completeness of the procedure list, read by Collect through GetProcedures.
        /// </summary>
        private CFN procedureState;
        private uCu schema;
        private CFY state;
        private CFF procedures;
        private CFF tableTypes;
        /// <summary>
        /// Table types come from the two name lists in the shared settings and are keyed
        /// upper-case. A name that appears twice across them, ignoring case, makes Add throw. Only
        /// these types can later hold tables (see Ch).
        /// </summary>
        internal CFm(uCu schema,CFY state) {
            this.schema=schema;
            this.state=state;
            procedureState=CFN.None;
            procedures=new CFF();
            tableTypes=new CFF();
            Cax settings=this.state.cbw;
            string[] names=settings.Wh();
            for(int n=0;n<names.Length;n++) {
                tableTypes.P(names[n].ToUpper(),new CFS(names[n],this.state));
            }
            names=settings.WS();
            for(int n=0;n<names.Length;n++) {
                tableTypes.P(names[n].ToUpper(),new CFS(names[n],this.state));
            }
        }
        /// <summary>
        /// A null name lists everything, otherwise at most one entry is found. A listing or a miss
        /// is answered only when completeness is Complete; a found name is returned either way.
        /// </summary>
        private static Car<object> Collect(CFN completeness,string name,CFF items) {
            Car<object> result;
            Car<object> found=new Car<object>();
            if(name==null) {
                lock(items) {
                    System.Collections.IDictionaryEnumerator entries=items.P();
                    while(entries.MoveNext()) {
                        found.Add(entries.Value);
                    }
                }
            } else {
                string key=CFC.c(name);
                if(items.P(key)) {
                    found.Add(items.K(key));
                }
            }
            if(name==null&&completeness!=CFN.Complete) {
                result=null;
            } else if(found.WM()==0&&completeness!=CFN.Complete) {
                result=null;
            } else {
                result=found;
            }
            return result;
        }
        public uCu d() {
            return schema;
        }
        /// <summary>
        /// Table and View invalidate only the TABLE and VIEW lists; a schema without those types
        /// ignores the call. A named procedure is dropped from a copy and Partial is set even if it
        /// was not cached; a null name clears all procedures and sets None.
        /// </summary>
        public void H(CYz level,string name) {
            if(level==CYz.Table) {
                if(tableTypes.P("TABLE")) {
                    CFS tables=(CFS)tableTypes.K("TABLE");
                    tables.K(name);
                }
            } else if(level==CYz.View) {
                if(tableTypes.P("VIEW")) {
                    CFS views=(CFS)tableTypes.K("VIEW");
                    views.K(name);
                }
            } else if(level==CYz.Procedure) {
                if(name!=null) {
                    string key=CFC.c(name);
                    CFF copy=procedures.K();
                    copy.e(key);
                    procedures=copy;
                    procedureState=CFN.Partial;
                } else {
                    procedures=new CFF();
                    procedureState=CFN.None;
                }
            }
        }
        /// <summary>
        /// Complete is never overwritten here, so a later None or Partial cannot downgrade a list;
        /// only invalidation resets it.
        /// </summary>
        public void CM(CYz level,CFN value,string[] types) {
            if(level==CYz.Table) {
                foreach(CFS item in GetTableTypes(types).x()) {
                    if(item.cbv!=CFN.Complete) {
                        item.cbv=value;
                    }
                }
            } else {
                if(level==CYz.Procedure) {
                    if(procedureState!=CFN.Complete) {
                        procedureState=value;
                    }
                }
            }
        }
        public void Ch(CYz level,string name,object value) {
            if(level==CYz.Table) {
                CFS tables=null;
                // value must be a uCl; its c() type, defaulting to TABLE, picks which list
                // receives the table.
                string type=((uCl)value).c();
                if(type==null) {
                    type="TABLE";
                } else {
                    type=type.ToUpper();
                }
                if(tableTypes.P(type)) {
                    tables=(CFS)tableTypes.K(type);
                } else {
                    // A type not configured in settings is rejected rather than given a new list.
                    throw new System.ArgumentException("The table type '"+type+"' is not supported!");
                }
                tables.B(name,value);
            } else if(level==CYz.Procedure) {
                string key=CFC.c(name);
                // The field is read into a local because H may swap it for a copy; the lock and
                // both calls then act on the same instance.
                CFF locked=procedures;
                lock(locked) {
                    if(locked.P(key)) {
                        locked.e(key);
                        locked.P(key,value);
                    } else {
                        locked.P(key,value);
                    }
                }
            }
        }
        public Car<object> CS(CYz level,string name,string[] types) {
            Car<object> result;
            if(level==CYz.Procedure) {
                result=GetProcedures(name);
            } else if(level==CYz.Table) {
                result=this.GetTables(name,types);
            } else {
                // Levels other than Procedure and Table return null, so callers count them as
                // misses.
                result=null;
            }
            return result;
        }
        /// <summary>
        /// Null types, or a null first element, selects every type; unknown names are skipped.
        /// Example: {"view","synonym"} with only TABLE and VIEW configured yields just the VIEW
        /// list.
        /// </summary>
        private Car<CFS> GetTableTypes(string[] types) {
            Car<CFS> result=new Car<CFS>();
            if(types==null||types[0]==null) {
                lock(tableTypes) {
                    System.Collections.IDictionaryEnumerator entries=tableTypes.P();
                    while(entries.MoveNext()) {
                        result.Add((CFS)entries.Value);
                    }
                }
            } else {
                for(int n=0;n<types.Length;n++) {
                    string key=types[n].ToUpper();
                    if(!tableTypes.P(key)) {
                        continue;
                    }
                    result.Add((CFS)tableTypes.K(key));
                }
            }
            return result;
        }
        private Car<object> GetProcedures(string name) {
            Car<object> result=Collect(procedureState,name,procedures);
            return result;
        }
        private Car<object> GetTables(string name,string[] types) {
            Car<object> result=new Car<object>();
            Car<string> keys=new Car<string>();
            // As in GetTableTypes, a null list or one whose first element is null selects every
            // type.
            if(types==null||(types.Length>0&&types[0]==null)) {
                lock(tableTypes) {
                    System.Collections.IDictionaryEnumerator entries=tableTypes.P();
                    while(entries.MoveNext()) {
                        keys.Add((string)entries.Key);
                    }
                }
            } else {
                for(int n=0;n<types.Length;n++) {
                    keys.Add(types[n].ToUpper());
                }
            }
            // Types that are not configured are skipped, but any configured type whose list cannot
            // answer makes the whole result null.
            for(int n=0;n<keys.WM();n++) {
                string key=keys.lO(n);
                if(!tableTypes.P(key)) {
                    continue;
                }
                CFS tables=(CFS)tableTypes.K(key);
                Car<object> part=tables.P(name);
                if(part==null) {
                    return null;
                }
                result.e(part);
            }
            return result;
        }
    }

    /// <summary>
    /// Tables of one type within one schema; cbv is this list's completeness.
    /// </summary>
    internal sealed class CFS {
        public CFN cbv;
        private string typeName;
        private CFY state;
        private CFF items;
        public CFS(string typeName,CFY state) {
            this.typeName=typeName;
            items=new CFF();
            this.state=state;
            cbv=CFN.None;
        }
        /// <summary>
        /// Replace-or-add under the instance's lock. The local keeps the lock and the calls on one
        /// dictionary even if K swaps the field.
        /// </summary>
        public void B(string name,object value) {
            string key=CFC.c(name);
            CFF locked=items;
            lock(locked) {
                if(locked.P(key)) {
                    locked.e(key);
                    locked.P(key,value);
                } else {
                    locked.P(key,value);
                }
            }
        }
        /// <summary>
        /// Example: with cbv Partial, a cached name "t" returns [t], while an uncached name or a
        /// null name returns null. With cbv Complete, an uncached name gives an empty list.
        /// </summary>
        public Car<object> P(string name) {
            Car<object> result;
            Car<object> found=new Car<object>();
            if(name==null) {
                lock(items) {
                    System.Collections.IDictionaryEnumerator entries=items.P();
                    while(entries.MoveNext()) {
                        found.Add(entries.Value);
                    }
                }
            } else {
                string key=CFC.c(name);
                if(items.P(key)) {
                    found.Add(items.K(key));
                }
            }
            if(name==null&&cbv!=CFN.Complete) {
                result=null;
            } else if(found.WM()==0&&cbv!=CFN.Complete) {
                result=null;
            } else {
                result=found;
            }
            return result;
        }
        /// <summary>
        /// A null name clears everything and sets None. A name is dropped from a copy, and Partial
        /// is set whether or not that name was cached.
        /// </summary>
        public void K(string name) {
            if(name==null) {
                items=new CFF();
                cbv=CFN.None;
            } else {
                string key=CFC.c(name);
                CFF copy=items.K();
                copy.e(key);
                items=copy;
                cbv=CFN.Partial;
            }
        }
    }

    /// <summary>
    /// Shared by every node of one cache: cbw supplies the table-type names, and cbx lets table
    /// queries skip the catalog and schema gaps. CFu.U calls P when it drops all catalogs.
    /// </summary>
    internal sealed class CFY {
        public string[] q;
        public bool y;
        public bool f;
        public Cax cbw;
        public void P() {
            cbx=CFN.None;
            K=CFN.None;
            e=CFN.None;
            b=CFN.None;
        }
        public CFN cbx=CFN.None;
        public CFN K=CFN.None;
        public CFN e=CFN.None;
        public CFN b=CFN.None;
    }

    /// <summary>
    /// Ordered dictionary whose single operations lock on the instance itself; callers enumerate
    /// through P() inside lock on the same instance to get the same exclusion.
    /// </summary>
    internal sealed class CFF {
        private System.Collections.Specialized.OrderedDictionary entries;

        public CFF() {
            entries=new System.Collections.Specialized.OrderedDictionary();
        }

        public CFF(System.Collections.Specialized.OrderedDictionary entries) {
            this.entries=entries;
        }

        public bool P(object key) {
            bool found;
            lock(this) {
                found=entries.Contains(key);
            }
            return found;
        }
        /// <summary>
        /// OrderedDictionary's indexer returns null for a missing key instead of throwing.
        /// </summary>
        public object K(string key) {
            object value;
            lock(this) {
                value=entries[key];
            }
            return value;
        }
        /// <summary>
        /// Add throws on a duplicate key, which is why callers remove before adding.
        /// </summary>
        public void P(object key,object value) {
            lock(this) {
                entries.Add(key,value);
            }
        }
        public void e(object key) {
            lock(this) {
                entries.Remove(key);
            }
        }
        /// <summary>
        /// Takes no lock. A collection changed during enumeration makes the enumerator throw, so
        /// callers hold the lock on this CFF while they enumerate.
        /// </summary>
        public System.Collections.IDictionaryEnumerator P() {
            System.Collections.IDictionaryEnumerator enumerator=entries.GetEnumerator();
            return enumerator;
        }
        /// <summary>
        /// Shallow copy in the same order, used for copy-on-write invalidation: callers remove a
        /// key from the copy and swap it in, which leaves the original intact for readers.
        /// </summary>
        public CFF K() {
            lock(this) {
                System.Collections.Specialized.OrderedDictionary copy=
new System.Collections.Specialized.OrderedDictionary(entries.Count);
                System.Collections.IDictionaryEnumerator enumerator=entries.GetEnumerator();
                while(enumerator.MoveNext()) {
                    copy.Add(enumerator.Key,enumerator.Value);
                }
                CFF result=new CFF(copy);
                return result;
            }
        }
    }


    /// <summary>
    /// Holds a result's columns and rows. Each column name is recorded in positions twice, as given
    /// and lower-cased, and in ordinals lower-cased; rows keep insertion order.
    /// </summary>
    internal class CFl {
        private Col owner;
        private WW columns;
        private Car<string> nameList;
        private Car<ICF> rows;
        private IIQ ordinals;
        private uav<string,int> positions;
        public CFl(Col owner,Car<uNu> columnList) {
            this.owner=owner;
            positions=new uav<string,int>();
            rows=new Car<ICF>();

            if(columnList!=null) {
                foreach(uNu column in columnList.x()) {
                    U(column);
                }
            }
        }
        /// <summary>
        /// Column count from ordinals, 0 before the first column.
        /// </summary>
        public int U() {
            return ordinals==null?0:ordinals.N();
        }
        /// <summary>
        /// Returns false when the name, as given or lower-cased, is already known. Example: after
        /// "Name", both "name" (exact hit) and "NAME" (its lower form is present) are rejected. The
        /// position is read from columns before the append, and is 0 for the first column.
        /// </summary>
        public bool U(uNu column) {
            string name=column.c();

            if(positions.ContainsKey(name)) {
                return false;
            }
            string lower=name.ToLower();
            if(positions.ContainsKey(lower)) {
                return false;
            }

            int index=columns==null?0:((Kr<uNu>)columns).P();

            positions.K(name,index);
            positions.K(lower,index);

            if(ordinals==null) {
                ordinals=new IIQ();
            }
            if(columns==null) {
                columns=new WW();
            }

            ordinals.N(lower,index);
            columns.r(column);
            columns.e();

            return true;
        }
        /// <summary>
        /// Same as U(uNu), but the name comes from key.L() and a column is built from it.
        /// </summary>
        public bool B(CQx key) {
            string name=key.L();

            if(positions.ContainsKey(name)) {
                return false;
            }
            string lower=name.ToLower();
            if(positions.ContainsKey(lower)) {
                return false;
            }

            int index=columns==null?0:((Kr<uNu>)columns).P();

            positions.K(name,index);
            positions.K(lower,index);

            if(ordinals==null) {
                ordinals=new IIQ();
            }
            if(columns==null) {
                columns=new WW();
            }

            ordinals.N(lower,index);
            columns.r(new uNu(name,name));
            columns.e();

            return true;
        }
        /// <summary>
        /// Same again for a bare name.
        /// </summary>
        public bool H(string name) {
            if(positions.ContainsKey(name)) {
                return false;
            }
            string lower=name.ToLower();
            if(positions.ContainsKey(lower)) {
                return false;
            }

            int index=columns==null?0:((Kr<uNu>)columns).P();

            positions.K(name,index);
            positions.K(lower,index);

            if(ordinals==null) {
                ordinals=new IIQ();
            }
            if(columns==null) {
                columns=new WW();
            }

            ordinals.N(lower,index);
            columns.r(new uNu(name,name));
            columns.e();

            return true;
        }
        /// <summary>
        /// Tries an exact match, then lower-case; -1 when unknown. Example: with "Name" added,
        /// N("NAME") misses exactly and then finds "name".
        /// </summary>
        public int N(string name) {
            string lower;
            int index;
            if(positions.ContainsKey(name)) {
                index=positions.o(name);
            } else {
                lower=name.ToLower();
                if(positions.ContainsKey(lower)) {
                    index=positions.o(lower);
                } else {
                    index=-1;
                }
            }
            return index;
        }
        public IIQ B() {
            return ordinals;
        }
        public void i(Car<string> names) {
            nameList=names;
        }
        public Car<string> H() {
            return nameList;
        }
        public Col N() {
            return owner;
        }
        /// <summary>
        /// Returns the declared columns if there are any; otherwise columns built from the first
        /// row's field names; otherwise an empty array.
        /// </summary>
        public uNu[] i() {
            Car<uNu> list=new Car<uNu>();
            if(columns!=null) {
                return columns.P();
            }
            if(rows.WM()>0) {
                string[] fieldNames=rows.lO(0).nS();
                foreach(string fieldName in fieldNames) {
                    uNu column=new uNu(fieldName,fieldName);
                    list.Add(column);
                }
            }
            return list.g(typeof (uNu));
        }
        /// <summary>
        /// Returns a copy, so callers can iterate while rows are added or cleared.
        /// </summary>
        public Car<ICF> a() {
            Car<ICF> list=new Car<ICF>();
            foreach(ICF row in rows.x()) {
                list.Add(row);
            }
            return list;
        }
        public void a(ICF row) {
            rows.Add(row);
        }
        /// <summary>
        /// The new row carries the current ordinals, which are null if no column has been added
        /// yet.
        /// </summary>
        public void F(IIv source) {
            ICF row=new ICl(new uzx("",new ICS(false,ordinals,source,(IIv)null)),true);
            this.a(row);
        }
        public void F() {
            rows.Clear();
        }

        /// <summary>
        /// Replaces the whole layout: rows, positions, columns, ordinals and the name list are all
        /// dropped before the new columns are added. Unlike the constructor, this method does not
        /// accept a null columnList.
        /// </summary>
        public void e(Car<uNu> columnList) {
            rows.Clear();

            positions=new uav<string,int>();
            columns=null;
            ordinals=null;
            nameList=null;
            foreach(uNu column in columnList.x()) {
                U(column);
            }
        }
    }

    /// <summary>
    /// Keeps one instance per name, created on first request, each with its own string values.
    /// </summary>
    internal sealed class CFv: Cum {
        /// <summary>
        /// Double-checked lookup: the unlocked check serves existing names, and the second check
        /// under syncRoot stops two threads from creating different instances for the same name.
        /// </summary>
        public static CFv x(string name) {
            CFv result;
            if(instances.ContainsKey(name)) {
                result=instances.o(name);
            } else {
                lock(syncRoot) {
                    if(instances.ContainsKey(name)) {
                        result=instances.o(name);
                    } else {
                        result=new CFv();
                        instances.K(name,result);
                    }
                }
            }
            return result;
        }
        /// <summary>
        /// Accepts every name.
        /// </summary>
        public bool vZ(string name) {
            bool result=true;
            return result;
        }
        /// <summary>
        /// Null for any key never set through Ev.
        /// </summary>
        public string vu(string key) {
            string value;
            if(values.ContainsKey(key)) {
                value=values.o(key);
            } else {
                value=null;
            }
            return value;
        }
        /// <summary>
        /// Eq and vI do nothing; only strings set through Ev are kept.
        /// </summary>
        public void Eq(string key,int value) {}
        public void Ev(string key,string value) {
            values.K(key,value);
        }
        public void vI(string key) {}
        private static object syncRoot=new object();
        private static uav<string,CFv> instances=new uav<string,CFv>();
        private uav<string,string> values=new uav<string,string>();
    }

    /// <summary>
    /// Maps a key to a column by position: keys and columns are parallel, so the key's index in
    /// keys selects the column.
    /// </summary>
    internal sealed class CFP: tF {
        private uNu[] columns;
        private CQa<CQx> keys;
        public CFP(CQa<CQx> keys,uNu[] columns) {
            this.keys=keys;
            this.columns=columns;
        }
        /// <summary>
        /// Example: keys [a, b] and columns [c0, c1]: key b has index 1, giving c1, and a key not
        /// in the list gives null. owner is not used.
        /// </summary>
        public override uNu Cv(Col owner,CQx key) {
            int index=keys.IndexOf(key);
            uNu result;
            if(index>-1) {
                result=columns[index];
            } else {
                result=null;
            }
            return result;
        }
    }
}
