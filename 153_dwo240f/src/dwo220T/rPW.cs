/*
 * Extends rr with settings taken from string setters (output mode, filters, separator, root name,
 * table name, default id name) and adds default id columns and path renaming while tokens are
 * parsed. c rewrites backslashes and slashes in longer names. When no resources were given, c also
 * opens new resources itself. In parent-tables mode c pushes a flattened parent path onto dww,
 * which j pops again at the resource's closing "}". AddDefaultId registers one default id per row:
 * in relational mode under defaultIdName (plus a table-prefixed name), and in flattened mode under
 * a flattened key made unique through C. a, L, I, x and e expose the collected ids, renames and
 * flags once parsing is done.
 */
using System;
using System.Security.Cryptography;
using MelmeTro;
using System.Web;

namespace dwo220T
{
    class rPW: rr
    {
        //table name used for the default id column
        private String tableName = null;
        /// <summary>
        /// Set by oY; OBJECTS and OBJECTSWITHVALUES exclude each other, and whichever is listed
        /// last wins.
        /// </summary>
        private Boolean objectsFilter = false;
        private Boolean objectsWithValuesFilter = false;
        private Boolean arraysFilter = false;

        /// <summary>
        /// Used as the flattened name of the top-level parent in parent-tables mode; oc puts "json"
        /// back when given a value that Wv.gm flags.
        /// </summary>
        private String rootName = "json";

        //set when there are no json resources in the system
        private Boolean noResources = false;

        //separator of the flattened paths
        private string separator = ":";

        //1 - parent tables mode
        private int parentTablesMode = 0;

        //PoP<String, defaultID>
        private PoP<string, string> defaultIds = new PoP<string, string>();

        //PoP<NewPath, parentResource>
        private PoP<string, string> renamedPaths = new PoP<string, string>();

        /// <summary>
        /// Filled lazily by a() from the keys of defaultIds. lq replaces it, so the next a() call
        /// rebuilds it.
        /// </summary>
        private gCx<string> defaultIdList = new gCx<string>();
                
        //for Flattened Documents mode
        //strong the current resource that's being processed
        protected internal Pkl dww = new Pkl(1024);

        //save the path of objects or arrays, to glist previous objects
        private SC pathStack = new SC(64);

        //flatten documents mode
        //PoP<path,ResourceName>
		private PoP<string, string> parentPaths = new PoP<string, string>();        

        //PoP<ResourceName, path>        
        private PoP<string, string> renamedParentPaths = new PoP<string, string>();

        //default id names built from the table name
        private gCx<string> tableIdNames = new gCx<string>();

        //set when '\' or '/' in names were replaced
        private Boolean hasEscapedNames = false;

        /// <summary>
        /// Switched by om. When false, every default id path below returns before adding anything.
        /// </summary>
        private Boolean addDefaultId = true;

        //1 - Flattened Documents mode
        //2 - Relational mode
        int outputMode = 0;
        
        /// <summary>
        /// Kept unless oi receives a value that Wv.gm does not flag; in relational mode it is also
        /// appended to tableName, e.g. "orders" + "_id".
        /// </summary>
        private string defaultIdName = "_id";

        public rPW(MelmeTro.RSBContext context): base(context)
        {
        }

        /// <summary>
        /// The list is filled only while empty, so keys added to defaultIds after the first call do
        /// not appear until lq resets the list.
        /// </summary>
        public gCx<string> a()
        {
            if (defaultIdList == null)
            {
                defaultIdList = new gCx<string>();
            }
            if (defaultIdList.Pj() == 0)
            {
                Puz i = this.defaultIds.G();
                while (i.fu())
                {
                    defaultIdList.Add((String)i.iZ());
                }

            }
            return defaultIdList;
        }
        public PoP<string, string> L()
        {
            return renamedPaths;
        }

        public gCx<string> I()
        {
            return tableIdNames;
        }
        public PoP<string, string> x()
        {
            return renamedParentPaths;
        }
        public bool e()
        {
            return hasEscapedNames;
        }
        
        /// <summary>
        /// Each run starts with no default ids. Parent-tables mode survives lq only when outputMode
        /// is 1, so of and oT must both be called before lq for that mode to take effect.
        /// </summary>
        public override void lq(gCx<string> jsonResources)
        {
            base.lq(jsonResources);
            if (jsonResources.Pj() == 0)
            {
                W.Clear();//Del InMemory output if no jsonResources in system
                noResources = true;
            }
            this.defaultIds.Clear();
            this.defaultIdList = new gCx<string>();
            if (outputMode != 1)
            {
                parentTablesMode = 0;
            }            
        }

        public void om(bool aValue)
        {
            addDefaultId = aValue;
        }

        /// <summary>
        /// A value that Wv.gm flags is ignored and the current name is kept.
        /// </summary>
        public void oi(string aValue)
        {
            if (!Wv.gm(aValue))
            {
                defaultIdName = aValue;
            }
        }

        /// <summary>
        /// Comparison is case-insensitive: "parentTables" turns mode 1 on, and any other value
        /// turns it off.
        /// </summary>
        public void of(string aValue)
        {
            aValue = aValue.ToUpper();
            if (aValue.Equals("PARENTTABLES"))
            {
                parentTablesMode = 1;
            }
            else
            {
                parentTablesMode = 0;
            }
        }

        public void oo(string aValue)
        {   
            separator = aValue;
        }


        public void oK(string aValue)
        { 
            tableName = aValue;
        }
        
        /// <summary>
        /// Only fills tableName when it is still unset and aValue is not flagged by Wv.gm. PkH.x
        /// gets the position just after the last '/' in the rj.lm result, or 0 when there is no
        /// '/'.
        /// </summary>
        public void oj(string aValue)
        {
            if (Wv.gm(aValue) || !Wv.gm(tableName))
                return;

            string path = rj.lm(aValue);
            tableName = PkH.x(path, path.LastIndexOf('/') + 1);
        }

        /// <summary>
        /// Case-insensitive; unrecognised values fall back to mode 0.
        /// </summary>
        public void oT(string aValue)
        {
            aValue = aValue.ToUpper();
            if (aValue.Equals("RELATIONAL"))
            {
                outputMode = 2;
            }
            else if (aValue.Equals("FLATTENEDDOCUMENTS"))
            {
                outputMode = 1;
            }
            else
            {
                outputMode = 0;
            }            
        }

        /// <summary>
        /// The flags are reset before parsing, so a null value leaves every filter off. Items are
        /// matched after upper-casing, and items that match none of the names are ignored.
        /// </summary>
        public void oY(string aValue)
        {
            // Reset the values
            objectsFilter = false;
            objectsWithValuesFilter = false;
            arraysFilter = false;

            if (aValue == null)
            {
                return;
            }

            string[] values = Wv.cN(aValue.ToUpper(), ",");

            foreach (string value in values)
            {                
                if (value.Equals("OBJECTS"))
                {
                    objectsFilter = true;
                    objectsWithValuesFilter = false;
                }
                else if (value.Equals("OBJECTSWITHVALUES"))
                {
                    objectsWithValuesFilter = true;
                    objectsFilter = false;
                }
                else if (value.Equals("ARRAYS"))
                {
                    arraysFilter = true;
                }
            }
        }
		
		public void oc(string aValue)
		{
            if (Wv.gm(aValue))
            {
                rootName = "json";
            }
			else
			{
                rootName = aValue;
			}
        }
        
        /// <summary>
        /// ald keeps the value for the later lB call, except when all.f() is 5, where it is set to
        /// null instead.
        /// </summary>
        public override void K(string sValue)
        {
            try
            {
                if (aks != null)
                    return;

                // Errors are kept in aks in the same way as in c, so a failure here also stops
                // every later token.
                if (all.f() == 5)
                {
                    ald = null;
                }
                else
                {
                    ald = sValue;
                }

                if (!base.D.p())
                {
                    base.C.hA(sValue);
                }
            }
            catch (Exception e)
            {
                aks = e;
            }
        }

        public override void c(string sValue)
        {
            try
            {
                if (aks != null)
                    return;

                // Only tokens longer than one character go through Wv.Is, so single-character
                // tokens such as "{" and "[" reach the equality checks below unchanged.
                // hasEscapedNames records that a backslash or slash was found and is read back
                // through e().
                if (sValue.Length > 1)
                {
                    if (sValue.IndexOf('\\') >= 0)
                    {
                        sValue = Wv.Is(sValue, "\\", "~bs~");
                        hasEscapedNames = true;
                    }
                    if (sValue.IndexOf('/') >= 0)
                    {
                        sValue = Wv.Is(sValue, "/", "~fs~");
                        hasEscapedNames = true;
                    }
                }


                // These resource-opening branches only run when no resources were given; otherwise
                // the token goes straight to base.c.
                if (noResources && akx == rj.r && sValue.Equals("json"))
                {
                    base.q.C("/json");
                }
                else if (noResources && sValue.Equals("{"))
                {
                    int index = all.T() - 2;

                    // if "{" comes after "[", then select path without GUID, otherwise, using path with GUID
                    if (all.Y(index).Equals("["))
                    {

                        // An array element starts a resource in modes 1 and 2 every time, and in
                        // mode 0 only while base.q.G() is false. Whenever base.q.G() is false, Y()
                        // runs before the new path is passed to base.q.C.
                        if (outputMode != 0 || !base.q.G())//if this is not a new resource
                        {
                            if (!base.q.G())
                            {
                                Y();//if this is not the first resource, clear the previous resource
                            }
                            String sCurrentPath = base.I.ToString();
                            base.q.C(sCurrentPath);
                            if (!base.D.p())
                            {
                                V.e(sCurrentPath);
                                base.D.D();
                            }
                        }
                    }
                    else
                    {
                        //using ARRAYS and OBJECTS filter both have values
                        if (objectsFilter || objectsWithValuesFilter)
                        {
                            // Outside arrays, a "{" opens a resource only when an OBJECTS-type
                            // filter is set, following the same mode and Y() rules as for array
                            // elements.
                            if (outputMode != 0 || !base.q.G())
                            {
                                if (!base.q.G())
                                {
                                    Y();
                                }
                                base.q.C(base.I.ToString());
                            }
                        }
                    }
                }
                // base.c runs after any new resource is opened, so it already works on that
                // resource.
                base.c(sValue);

                // The parent-path and default id steps below need base.q.G() to be true.
                if (!base.q.G())
                {
                    return;
                }

                if (parentTablesMode == 1)// parent resource table mode
                {
                    // The new parent name is rootName for the first level (all.T() == 2), or
                    // otherwise the rv.s form of base.I. It is made unique by C against
                    // parentPaths and pushed onto dww by oZ. parentPaths then maps dww's new text
                    // to base.q.U(). j later pops this entry at the matching "}" through y().
                    if (aln && base.D.p() && base.I.H() == base.q.U().Length)
                    {
                        string newPath = null;                        
                        if (all.T() == 2) //the first parent
                        {
                            newPath = rootName;
                        }
                        else
                        {
                            newPath = rv.s(base.I.ToString(), separator, ale);
                        }

                        // The separator is appended before the check, so with rootName "json" and
                        // separator ":" the key tested is "json:".
                        newPath = C(parentPaths, renamedParentPaths, newPath + separator, separator);
                        oZ(newPath);
                        parentPaths.Rf(dww.ToString(), base.q.U());
                    }
                }

                // Default ids are also added when the resource opens, in addition to the value
                // tokens handled in j.
                if (addDefaultId && aln && base.I.H() == base.q.U().Length)
                {
                    this.AddDefaultIdForCurrentPath();
                }

            }
            catch (Exception e)
            {
                aks = e;
            }
        }

        public override void j(string sValue)
        {
            if (aks != null)
                return;

            // This runs before base.j, so the "}" is matched against base.I as it stands before
            // base.j handles it. Only the "}" whose path equals base.q.U() pops dww.
            if (parentTablesMode == 1 && base.q.G() && base.D.p() && sValue.Equals("}"))
            {
                if (base.I.ToString().Equals(base.q.U()))
                {
                    this.y();
                }
            }

            // If base.q.G() is still false before base.j, the default id is deferred.
            // bHasDefaultID lets it be added after base.j, provided base.q.G() has become true by
            // then.
            bool bHasDefaultID = false;
            if (addDefaultId && Wv.gm(sValue))
            {
                try
                {
                    if (base.q.G())
                    {
                        if (base.I.H() == base.q.U().Length)
                        {
                            this.AddDefaultIdForCurrentPath();
                        }
                    }
                    else
                    {
                        bHasDefaultID = true;
                    }
                }
                catch (Exception e)
                {
                    aks = e;
                }
            }

            base.j(sValue);
            // This second attempt only happens for the deferred case, so a value already handled
            // above does not get a second default id here.
            if (addDefaultId && bHasDefaultID && base.q.G() && Wv.gm(sValue))
            {
                if (base.I.H() == base.q.U().Length)
                {
                    try
                    {
                        this.AddDefaultIdForCurrentPath();
                    }
                    catch (Exception e)
                    {
                        aks = e;
                    }
                }
            }
        }

        protected internal override void lB(string aValue)
        {
            // In parent-tables mode the value goes to base.q.r with dww's text as its second
            // argument, and only when base.q.G() and base.D.p() both hold. base.lB is skipped
            // entirely in that mode.
            if (parentTablesMode == 1)
            {
                if (base.q.G() && base.D.p())
                {
                    base.q.r(base.I.ToString(), dww.ToString(), null, ald);                    
                }
            }
            else
            {
                base.lB(aValue);
            }
        }

        protected internal override void lu(string aName, string aValue)
        {
            // Same split as lB: in parent-tables mode, names and values are written against dww
            // instead of going to base.lu.
            if (parentTablesMode == 1)
            {
                base.q.r(aName, dww.ToString(), null, aValue);
            }
            else
            {
                base.lu(aName, aValue);
            }

        }
		 
        private void AddDefaultIdForCurrentPath()
        { 
            if (!addDefaultId)
                return;
            AddDefaultId(base.I.ToString());
        }

        private void AddDefaultId(string sCurrentPath)
        {
            if (!addDefaultId)
            {
                return;
            }
            // Relational mode adds up to two entries per row. For example, tableName "orders" with
            // defaultIdName "_id" gives "orders_id" at sCurrentPath + "/orders_id" and "_id" at
            // sCurrentPath + "/_id". defaultIds keeps only the first path seen for "_id".
            if (outputMode == 2)
            { //tables mode
                if (!Wv.gm(tableName))
                { //set default table name manully
                    String tableIdName = tableName + defaultIdName; //define default id                    
                    if (!tableIdNames.Contains(tableIdName))
                    {
                        tableIdNames.Add(tableIdName);
                    }
                    base.q.r(sCurrentPath + "/" + tableIdName, tableIdName, null);
                }
                base.q.r(sCurrentPath + "/" + defaultIdName, defaultIdName, null);
                if (!defaultIds.ContainsKey(defaultIdName))
                {
                    defaultIds.Rf(defaultIdName, sCurrentPath);
                }
            }
            else if (outputMode == 1)
            {//set default path in defaultresource for flatten documents mode
                // The key is dww's text plus defaultIdName in parent-tables mode; otherwise it is
                // the rv.s form of the path, then the separator, then defaultIdName.
                string sPath;
                if (parentTablesMode == 1)//for parent tables mode
                {
                    sPath = dww.ToString() + defaultIdName;
                }
                else
                {
                    //for directly tables mode
                    sPath = rv.s(sCurrentPath, separator, ale) + separator + defaultIdName;
                }
                // A new key is stored at once. A repeat whose path ends in rj.Q while ale is set
                // is rebuilt, using dww or rv.F, and stored again. Any other repeat is made unique
                // through C with "_" as the splitter.
                if (!defaultIds.ContainsKey(sPath))
                {
                    defaultIds.Rf(sPath, sCurrentPath);
                }
                else if (ale && (sCurrentPath.EndsWith(rj.Q)))// fo r duplicate empty or null ids
                {
                    //for parent tables mode
                    if (parentTablesMode == 1)
                    {
                        sPath = dww.ToString() + defaultIdName;
                    }
                    else
                    {
                        //for directly tables mode
                        sPath = rv.F(sCurrentPath, separator, ale, true) + separator + defaultIdName;
                    }
                    defaultIds.Rf(sPath, sCurrentPath);
                }
                else
                {	
                    sPath = C(defaultIds, renamedPaths, sPath, "_");					                    
                    defaultIds.Rf(sPath, sCurrentPath);
                }
                base.q.r(sCurrentPath + "/" + defaultIdName, sPath, null);
            }
        }

        protected internal string C(PoP<string,string> paths, PoP<string,string> renames, string sPath, string sSplitter)
        {
            String oldPath = sPath;
            // The loop runs while the key already exists and belongs to a resource other than
            // base.q.U(). Keys held by the current resource are reused as they are.
            while (paths.ContainsKey(oldPath) && !paths.H(oldPath).Equals(base.q.U()))
            {//check if we have a duplicated path
                int index = 0;
                // Counts the splitters after position 0. For example, "a:b:" with ":" gives index
                // 2, while a string starting with the splitter gives 0 because the loop stops at
                // once.
                int position = oldPath.IndexOf(sSplitter);
                while (position > 0)
                {
                    ++index;
                    position = oldPath.IndexOf(sSplitter, position + 1);
                }
                String preKey = paths.H(oldPath);
                // The earlier owner's key is moved to a longer key built from preKey, and renames
                // records old → new. The current candidate is lengthened from base.I in the same
                // way and tested again.
                string newPath = rv.s(rv.C(preKey, index), sSplitter, ale) + sSplitter + oldPath;
                paths.e(oldPath);
                paths.Rf(newPath, preKey);
                renames.Rf(oldPath, newPath);
                oldPath = rv.s(rv.C(base.I.ToString(), index), sSplitter, ale) + sSplitter + oldPath;
            }
            string sNewPath = oldPath;
            return sNewPath;
        }

        //objects and arrays ending path
        protected internal void oZ(string sChildPath)
        {
            // The current end of dww is saved before sChildPath is passed to dww.hA, so that y()
            // can hand it back through dww.s.
            pathStack.C(dww.H());// return current objects or array ending path
            dww.hA(sChildPath);//set path ending
        }

        protected internal void y()
        {
            // With nothing saved, a "}" that has no matching oZ leaves dww unchanged.
            if (pathStack.s() == 0)
            {
                return;
            }
            dww.s(pathStack.r());// return the previous objects or array ending path, especially for nested array or objects
        }
    }
}
