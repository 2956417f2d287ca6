using System;
using System.Dynamic;

using galdavo;


namespace galdavo {
/**
 * This class encapsulates the schema information that the driver
 * obtains from the service
 */
class dOn {
    /// <summary>
    /// Cache entries are keyed by the table name in lower case, so lookups ignore case.
    /// </summary>
    private IOF<string, dOa> tables;
    private string nameSeparator;
    private string flavorSeparator;
    private string pathSeparator;
    private bool flatten;
    private bool hierarchical;
    private string[] defaultPath;
    private FI logger;

    public dOn(bool flattenMode, FI log ) {
        tables = new IOF<string, dOa>();
        flatten = flattenMode;
        flavorSeparator = ".";
        nameSeparator = "_";// by default we use underscore to separate dataverse, bucket and scope
        pathSeparator = ".";// by default we use dot (.) to separate bucket and scope
        hierarchical = false;
        logger = log;
    }

    /**
     * Sets the separator placed between the table path and the flavor value.
     * @param separator
     */
    public void V(string separator) {
        this.flavorSeparator = separator;
    }

    /**
     * Sets the separator between the parts of a table name.
     * @param separator
     */
    public void d(string separator) {
        this.nameSeparator = separator;
    }

    /**
     * Sets the separator to separate bucket name and scope
     * @param separator
     */
    public void o(string separator) {
        this.pathSeparator = separator;
    }

    /**
     * Set relation flatten mode to hierarchical
     * @param passHier
     */
    public void g(bool passHier) {
        hierarchical = passHier;
    }

    public void H(string[] path) {
        defaultPath = path;
    }

    public string Q() {
        return nameSeparator;
    }

    public string[] V() {
        return defaultPath;
    }

    /**
     * This method checks to see if a given table already exists
     * in the cached meta data
     */
    private bool IsLoaded(string name) {
        return tables.ContainsKey(name.ToLower());
    }

    /**
     * This method loads one table from a Couchbase bucket/scope/collection
     */
    private void LoadTable(cz connection, string name) {
        if(IsLoaded(name)) {
            return;
        }
        string catalog = connection.vh();
        string schema = connection.vq();
        IJK info = WP.d(connection, catalog, schema, name, true, true);
        T(info);
    }

    public void f(ISW call, string name) {
        L((cz) call.Wa("connection"), name);
    }

    /**
     * load one or more tables into our cached meta data. This is called
     * to fulfill the dynamic schema feature by lazy loading
     */
    public void L(cz connection, string name) {
        // Tries every prefix of the name split on the name separator. For example, "a_b_c" tries
        // "a", then "a_b", then "a_b_c". Prefixes that are not tables are skipped.
        string[] parts = xF.xp(name, this.nameSeparator);
        ddI builder = new ddI();
        for(int index = 0 ; index < parts.Length; index++ ) {
            if(index > 0) {
                builder.sF(this.nameSeparator);
            }
            builder.sF(parts[index]);
            try {
                string tableName = builder.ToString();
                LoadTable(connection, tableName);
            } catch(Exception ex) {
                if(logger != null) {
                    logger.EE(2, "[Couchbase]", ex);
                }
                string message = xF.Pi(ex);
                // we ignore exceptions caused by nonexistent tables, but throw for everything else
                if(message.Contains("A table could not be found")) {
                    continue;
                }
                throw new Fm("Couchbase", xF.Pi(ex), ex);
            }
        }
    }

    /**
     * Load a table from the metadata we get back from the service
     * and derive the table struct definition from that
     * @param tblInfo
     */
    public void T(IJK tblInfo) {
        string name = tblInfo.N();
        string bucket, collection, scope, rawFlavorExpression, rawFlavorValue, flavorExpression, flavorValue, childPath, pathSpec;
        bool isArray;
        string childName;
        if(IsLoaded(name)) {
            return;
        }
        bucket = tblInfo.tE(dOu.dct);
        collection = xF.Nc(tblInfo.tE(dOu.ddk), "");
        scope = xF.Nc(tblInfo.tE(dOu.ddj), "");
        rawFlavorExpression = xF.Nc(tblInfo.tE(dOu.dcv), "");
        rawFlavorValue = xF.Nc(tblInfo.tE(dOu.b), "");
        flavorExpression = dEF.M(rawFlavorExpression);
        flavorValue = dEF.M(rawFlavorValue);
        childPath = xF.Nc(tblInfo.tE(dOu.x), "");
        pathSpec = xF.Nc(tblInfo.tE(dOu.l), "");
        isArray = xF.NV(tblInfo.tE(dOu.ddf), false);
        // When the bucket attribute is blank, a second attribute supplies it.
        if(xF.xu(bucket)) {
            bucket = tblInfo.tE(dOu.m);
        }
        if(xF.xu(flavorExpression)) {
            flavorExpression = xF.Nc(tblInfo.tE(dOu.W), "");
        }
        childName = xF.Nc(tblInfo.tE(dOu.J), "");
        // In flatten mode a child table is remapped: the child name becomes the bucket and the
        // original bucket becomes the collection.
        if(flatten && !xF.xu(childName)) {
            bucket = xF.Nc(tblInfo.tE(dOu.J), "");
            collection = tblInfo.tE(dOu.dct);
        }
        // The default path fills a missing bucket only in flatten mode. Its second element is used
        // as the scope only when the path has exactly two parts.
        if(xF.xu(bucket) && flatten && defaultPath != null) {
            bucket = defaultPath[0];
            if(defaultPath.Length == 2) {
                scope = defaultPath[1];
            }
        }
        // As a last resort the table name itself becomes the collection in flatten mode, or the
        // bucket otherwise.
        if(flatten && xF.xu(collection)) {
            collection = name;
        } else if(!flatten && xF.xu(bucket)) {
            bucket = name;
        }
        H(name, bucket, scope, collection, flavorExpression, flavorValue, childPath, pathSpec, isArray );
    }

    /**
     * Register one entry in the cache
     *
     * @param fullname fully qualified table/collection name
     * @param bucket the name of the Couchbase bucket that the table maps to
     * @param scope the name of the scope that the table maps to
     * @param collection the name of the collection that the table maps to
     * @param flavorExpression the expression that selects the flavor
     * @param flavorValue the flavor value
     * @param childPath the child path of the table
     * @param pathSpec the path specification of the table
     * @param isArray whether the table maps to an array
     */
    public void H(string fullname, string bucket, string scope, string collection, string flavorExpression, string flavorValue, string childPath, string pathSpec, bool isArray) {
        dOa entry;
        // The first registration of a name wins. Later calls with the same name, in any case, are
        // ignored.
        if(IsLoaded(fullname)) {
            return;
        }
        entry = new dOa();
        entry.fullName = fullname;
        entry.bucket = bucket;
        entry.scope = scope;
        entry.collection = collection;
        entry.flavorExpression = flavorExpression;
        entry.flavorValue = flavorValue;
        entry.childPath = childPath;
        entry.pathSpec = pathSpec;
        entry.isArray = isArray;
        // Path parts are computed only when a child path is set. Otherwise they stay null, and Q
        // and VU treat that as having no child structure.
        if(!xF.xu(childPath)) {
            entry.pathParts = dcE.X(childPath, pathSpec, nameSeparator);
        }
        tables.d(fullname.ToLower(), entry);
    }

    /**
     * This method returns the cached properties of the table
     * @param path
     */
    private dOa GetEntry(string path) {
        string key = path.ToLower();
        if(!(tables.ContainsKey(key))) {
            // Throws for tables that have not been loaded, so callers must load them first with L
            // or T.
            throw new Fm("Couchbase", "Table [" + path + "] was not found in loaded schemas");
        }
        dOa entry = tables.N(key);
        return entry;
    }

    /**
     * Get the components of a table name
     *
     * @param name
     * @return
     */
    public string[] Q(string name) {
        dOa entry = GetEntry(name);
        string[] parts = entry.pathParts;
        string[] result;
        if(parts == null) {
            return null;
        }
        int index = dcE.u(parts);
        if(index == -1) {
            return null;
        }
        // Keeps the path parts up to and including the index that dcE.u returns. A result of -1
        // means there is no such position.
        result = dcE.Y(parts, 0, index + 1, false);
        return result;
    }

    public string L(string name) {
        string[] parts = Q(name);
        if (parts == null) {
            return "";
        }
        return dcE.Y(parts, nameSeparator)[0];
    }

    public string Y(string name) {
        string suffix = L(name);
        string path = e(name);

        if (xF.xu(suffix)) {
            return path;
        }

        return path + nameSeparator + suffix;
    }

    /**
     * Retrive the schema path of the table
     * @param table
     * @return
     */
    public string e(string table) {
        dOa entry = GetEntry(table);
        string path;
        // In flatten plus hierarchical mode, only the collection is used as the path.
        if(this.flatten && this.hierarchical) {
            path = entry.collection;
        } else {
            // For example, bucket "b", scope "s" and collection "c" with a "." separator give
            // "b.s.c". Blank parts are left out.
            path = entry.bucket; // The bucket name
            if(!xF.xu(entry.scope)) {
                path = path + this.pathSeparator + entry.scope;
            }
            if(!xF.xu(entry.collection)) {
                path = path + this.pathSeparator + entry.collection;
            }
        }
        // A flavored table gets its value appended, for example "b" plus "." plus "airline" gives
        // "b.airline".
        if(entry.flavorExpression.Equals("")) {
            return path;
        }
        return path + flavorSeparator + entry.flavorValue;
    }

    /**
     * Retrive the bucket name of the table
     * @param table
     * @return
     */
    public string Vr(string table) {
        string result = GetEntry(table).bucket;
        return result;
    }

    /**
     * Retrive the scope name of the table
     * @param table
     * @return
     */
    public string VV(string table) {
        string result = GetEntry(table).scope;
        return result;
    }

    /**
     * Retrive the collection name of the table
     * @param table
     * @return
     */
    public string Vd(string table) {
        string result = GetEntry(table).collection;
        return result;
    }

    /**
     * Retrive the collection name of the table, or the bucket name
     * when no collection is set
     * @param table
     * @return
     */
    public string Vo(string table) {
        dOa entry = GetEntry(table);
        string result;

        if (xF.xu(entry.collection)) {
            result = entry.bucket;
        } else {
            result = entry.collection;
        }

        return result;
    }

    /**
     * Retrive the flavor expression of the table
     * @param table
     * @return
     */
    public string Vg(string table) {
        string result = GetEntry(table).flavorExpression;
        return result;
    }

    /**
     * get the child path of the table
     * @param table
     * @return
     */
    public string VH(string table) {
        string result = GetEntry(table).childPath;
        return result;
    }

    /**
     * Get structure depth
     * @param table
     * @return
     */
    public int VU(string table) {
        string[] parts = GetEntry(table).pathParts;
        if(parts == null) {
            return 0;
        }
        int depth = 0;
        // Only even positions are examined. Each "a" there adds one nesting level, and the result
        // counts the top level as 1.
        for(int index = 0; index < parts.Length; index += 2) {
            string part = parts[index];
            if(part.Equals("a")) {
                depth++;
            }
        }

        return depth + 1;
    }

    public string[] VC(string table) {
        string[] result = GetEntry(table).pathParts;
        return result;
    }

    public bool Vk(string table) {
        bool result = GetEntry(table).isArray;
        return result;
    }
}

sealed class dOa {
    internal string fullName;
    internal string bucket;
    internal string scope;
    internal string collection;
    internal string flavorExpression;
    internal string flavorValue;
    internal string childPath;
    internal string pathSpec;
    internal string[] pathParts;
    internal bool isArray;
}
}

/* DDL handling */
namespace galdavo {
class dOy: dOu , SP {
    public string mq() {
        string result = "";
        return result;
    }





    /// <summary>
    /// Handles CreateSchema: checks the target file and passes the table name to the schema writer.
    /// </summary>
    public void rs(ISW call) {
        // handle DDL actions
        X(call);
        P("CreateSchema", VE.O);

        B("CreateSchema","TableName");
        string tableName = call.yU("TableName");

        string fileName = call.yU("FileName");
        bool overwrite = xF.NV(call.yU("Overwrite"), false);
        if(!(xF.xu(fileName))) {
            P("CreateSchema", VE.M);
            // With Overwrite, any existing file is deleted first. Without it, an existing file is
            // an error.
            if(overwrite) {
                // Delete the .rsd regardless
                xF.xs(fileName);
            } else {
                if(xF.d(fileName)) {
                    throw new Fm("Couchbase", "FileName passed to CreateSchema already exists, and Overwrite is not enabled");
                }
            }
        }
        dJu input = call.sW();
        input.lr("TableName", tableName);
        input.lr("FileName", fileName);
        // This option is always passed as "false".
        input.lr("SimplifyNames", "false");// does not apply to this driver
        call.xt(new zd(), input);
    }
}
}
