using System;

namespace GmailConnector
{
    /// <summary>
    /// Walks a cached XML document through a single shared cursor. Almost every method moves that
    /// cursor with SetXPath, so a caller must not assume the current path survives a call into
    /// another method.
    /// </summary>
    internal class XPathRowReader
    {
        protected internal IRequestContext Source;
        protected internal Object Document;
        private String[] attributeNames = null;
        private bool outputAll = false;

        private String customNamespaceUri = "http://www.w3.org/XML/melmetro/namespace/";

        protected internal XPathRowReader()
        {
        }

        public XPathRowReader(IRequestContext context, String xml)
        {
            this.Source = context;          
            // The document is created and loaded here, and it is the only place it is loaded. The
            // protected parameterless constructor leaves Document null, and every Get* accessor
            // then fails on the cast.
            this.Document = new CacheContext();
            ((CacheContext)Document).q(true);             
            ((CacheContext)Document).qL("CacheContent=true");
            ((CacheContext)Document).qB(xml);

            // Puts the cursor at the root so accessor calls made before any explicit SetXPath have
            // a defined position.
            SetXPath("//");
            if (this.Source != null)
            {
                // The attr# list decides the output mode. A non-empty list turns off
                // UseDefaultOutput and the child-element walk in ReadRecords, even when
                // DefaultOutputAll is set.
                attributeNames = Source.lA().ListAttrs("attr#");
            }
            
        }

        /// <summary>
        /// Removes any namespace prefix from the passed column name.
        /// </summary>
        /// <param name="col"> The column name. </param>
        /// <returns> The column name without its prefix. </returns>
        public String StripPrefix(String col)
        {
            int i = col.IndexOf(':');
            String colname;
            
            // Only the first colon counts, so "a:b:c" becomes "b:c".
            if (i > -1)
            {
                colname = StringHelper.c(col, i + 1);
            }
            else
            {
                colname = col;
            }            
            return colname;
        }

        /// <summary>
        /// Handles adding sub paths and indices
        /// -adds proper index when adding a tablename (i.e. offering[1])
        /// -also checks for a custom namespace and adds the necessary attribute
        /// </summary>
        private JsonArray AppendPathElement(JsonArray srcpath, String pathelem)
        {
            JsonArray temppath;
            
            // An empty segment comes from a leading, trailing or doubled slash in the split path,
            // and it leaves the current path list unchanged.
            if (pathelem.Equals(""))
            {
                return srcpath;
            }
            
            // This is set when any child at any current path has a qualified name equal to the
            // segment. In that case the prefix is kept when matching below, so "ns:item" is
            // matched literally rather than as "item".
            bool customnamespace = false; // indicates if one path points to a custom namespace
            
            // now iterate all paths for custom namespace
            for (int z = 0; z < srcpath.X();z++)
            {
                String path = (String) srcpath.P(z);
                
                SetXPath(path);
                
                int i = GetNodeCount();
                
                // for each item in the current tree
                for (int j = 0; j < i; j++)
                {                    
                    String item0 = GetPrefixAt(j);
                    string item1 = GetUriAt(j);
                    string item2 = GetNamespaceAt(j);
                    
                    // is this a custom namespace?
                    if (!OperationHelper.Bh(item0) && OperationHelper.Bh(item1))
                    {
                        // A child with a prefix but no URI gets a synthetic namespace built from
                        // the fixed base plus its prefix. The second loop depends on that
                        // registration to spot custom prefixes and strip them.
                        ApplyConfig("CustomNamespace=" + item0 + ":" + customNamespaceUri + item0);
                    }
                    
                    // if this path item matches the path element...
                    if (item2.Equals(pathelem))
                    {
                        customnamespace = true; // ...set the customnamespace flag to true
                    }
                }
            }
            
            temppath = new JsonArray();
            
            
            // does the path element already carry an index?
            if (IsIndexedSegment(pathelem))
            {
                // only add to current matching paths
                for (int z = 0; z < srcpath.X();z++)
                {
                    String path = (String) srcpath.P(z);
                    
                    temppath.Add(path + (path.EndsWith("/") ? "" : "/") + pathelem);
                }
            }
            else // generate and add all sub-paths
            {

                for (int z = 0; z < srcpath.X();z++)
                {
                    String path = (String) srcpath.P(z);


                    // On the root only the first path is handled, and the method returns at once.
                    // The segment is appended without an index, so "/a" becomes "/a/" and not
                    // "/a[1]".
                    if (path.Equals("/"))
                    {
                        path = path + pathelem + "/";
                        temppath.Add(path);
                        return temppath;
                    }
                    
                    SetXPath(path);
                    
                    int i = GetNodeCount(); // size of tree
                    int count = 0;
                    
                    // for each item in the current tree
                    for (int j = 0; j < i; j++)
                    {
                        String item2 = GetNamespaceAt(j);
                        String item0 = GetPrefixAt(j);
                        String item1 = GetUriAt(j);
                                                
                        // are we using a custom namespace?
                        if (!(customnamespace || OperationHelper.Bh(item0) || !item1.Equals(customNamespaceUri + item0)))
                        {
                            // remove custom namespace
                            item2 = StringHelper.c(item2, item2.IndexOf(':') + 1);
                        }
                        
                        // does the result name match the path element?
                        if (item2.Equals(pathelem))
                        {
                            // increment count to catch element with the same name
                            count++;
                            
                            // add the new path to the match list
                            String newpath = path + (path.EndsWith("/") ? "" : "/") + pathelem + "[" + count + "]";
                            
                            temppath.Add(newpath);
                        }
                    }
                }
            }
            
            return temppath;
        }
        
        /// <summary>
        /// Adds all matching sub paths/indices
        /// Example: /tablename/ -> /tablename[1]/..., /tablename[2]/..., ...
        /// </summary>
        private JsonArray ExpandPath(String p)
        {              
            String[] cpaths = StringHelper.g(p, "/");
            JsonArray spaths = new JsonArray(); // stores any indexed paths to return
            
            spaths.Add("/");
            
            for (int x = 0; x < cpaths.Length;x++)
            {
                spaths = AppendPathElement(spaths, cpaths[x]);
            }
            return spaths;
        }
        

        /// <summary>
        /// Lists the indexed child paths below each path matching xpath, optionally only those named attr.
        /// 
        /// Example: 	xpath = "browsenode[1]" &amp; attr="BrowseNodeId" -> "browsenode[1]/BrowseNodeId[1]"
        /// 
        ///     - items without a key per tag level (i.e. Product Image has 4 Image entities, each with a 
        ///       size but no key; generates Image[c] for each Image 1-4 using a count)
        /// </summary>
        public JsonArray GetIndexedPaths(String xpath, String attr)
        {
            JsonObject tablecount = new JsonObject();
            JsonArray results = new JsonArray();
            String p = xpath;
            
            // If the path is at the root, lookup the current path index to support pathing
            // back up to the root (i.e. handles ../ prefix for root)
            if (xpath.Equals("/"))
            {
                SetXPath(xpath);
                // For the root the result is the cursor's current key, not an indexed child list.
                results.Add((String) GetCurrentKey());
            }
            else
            {
                if (p == null)
                {
                    p = "";
                }
                
                JsonArray cpath = ExpandPath(p);
                
                // For each path...
                for (int n = 0; n < cpath.X();n++)
                {
                    // Indices are counted per parent path, so each expanded parent numbers its
                    // children from 1 again.
                    tablecount.Clear();

                    p = (String) cpath.P(n);
                    
                    SetXPath(p);
                    
                    // Only add the passed value to current paths
                    if (IsIndexedSegment(attr))
                    {
                        results.Add(p + "/" + attr);
                    }
                    else
                    {

                        bool endslash = p.EndsWith("/");
                        
                        int i = GetNodeCount(); // 'river of xml is current here (set above)
                        for (int j = 0; j < i; j++)
                        {
                            String item0 = GetPrefixAt(j);
                            String item1 = GetUriAt(j);
                            
                            // is this a custom namespace?
                            if (!OperationHelper.Bh(item0) && OperationHelper.Bh(item1))
                            {
                                ApplyConfig("CustomNamespace=" + item0 + ":" + customNamespaceUri + item0);
                            }
                            
                            // get result path item name
                            String k = GetNamespaceAt(j);
                            
                            // Filtering based on provided attr
                            if ((!OperationHelper.Bh(attr) && !StringHelper.V(attr, k)))
                            {
                                continue;
                            }
                            
                            // The counts are kept as strings in the JsonObject, so every increment
                            // parses and formats them again.
                            if (!(tablecount.ContainsKey(k)))
                            {
                                tablecount.g(k, "1");
                            }
                            else
                            {
                                int num = int.Parse((String) tablecount.g(k));
                                num++;
                                tablecount.g(k, string.Concat(num));
                            }
                            
                            int use_num = int.Parse((String) tablecount.g(k));
                            
                            String newpath = p; // dup the path just for the add
                            
                            if (!endslash)
                            {
                                newpath = newpath + "/";
                            }
                            
                            results.Add(newpath + k + "[" + use_num + "]");
                        }
                    }
                }
            }
            return results;
        }
        

        /// <param name="path"> </param>
        /// <returns> Whether the last path element carries a numeric index </returns>
        public bool IsIndexedSegment(String path)
        {
            bool containsindex = false;
            
            String xpath = path;
            
            // get just the last part of the path
            if (path.StartsWith("/") && path.Length > 1)
            {
                xpath = StringHelper.c(path, path.LastIndexOf('/') + 1);                
            }
            
            // check and see if there is an index"[1]" at the end of the path
            int openparen = xpath.IndexOf('[');
            // The Length > 2 check rejects "[]". A negative number such as "x[-1]" still parses
            // and counts as indexed.
            if (openparen > -1 && xpath.EndsWith("]") && xpath.Length > 2)
            {
                String inbrackets = StringHelper.U(xpath, (openparen + 1), (xpath.Length - 1));
                
                bool isNum = true;
                
                try
                {
                    // Only FormatException is caught, so a value that overflows int escapes to the
                    // caller.
                    int.Parse(inbrackets);
                }
                catch (FormatException)
                {
                    isNum = false;
                }
                
                
                if (isNum)
                {
                    containsindex = true;
                }
            }

            return containsindex;
        }
        
        /// <summary>
        /// Reads one row of values for each path matching the passed xpath
        /// 
        /// i.e. "/browsenodes/browsenode": /browsenodes[1]/browsenode[1], /browsenodes[1]/browsenode[2], ...
        /// </summary>
        /// <returns> list of rows </returns>
        public JsonArray ReadRecords(String xpath)
        {
            JsonArray results = new JsonArray();
            
            try
            {
                JsonArray cpath = ExpandPath(xpath);
                
                for (int cp = 0; cp < cpath.X();cp++)
                {
                    String p = (String) cpath.P(cp);
                    
                    JsonObject resrow = new JsonObject();
                    
                    // get any optional attributes from the connector object
                    if (this.attributeNames != null)
                    {
                        for (int att = 0; att < this.attributeNames.Length;att++)
                        {                        
                            // The cursor is reset for each attribute, because AddAttributes moves
                            // it.
                            SetXPath(p);
                            AddAttributes(p, this.attributeNames[att], false,att,resrow);
                        }
                    }
                    
                    // if no custom attributes are listed BUT output all is on, add all attributes
                    if (UseDefaultOutput())
                    {
                        SetXPath((String) cpath.P(cp));
                        AddAttributes(p, "@", false, 0, resrow);
                    }
                    
                    // add any XML attributes that need to be raw and cannot be cleaned
                    // (i.e. XML attributes that already contain non-name characters
                    // such as WorkflowRule's xmlns:p3)
                    String[] rawAttrs = this.Source.lA().ListAttrs("rawxml#");
                    
                    for (int att = 0; att < rawAttrs.Length;att++){
                        AddAttributes((String) cpath.P(cp), this.Source.tE(rawAttrs[att]), true,att,resrow);
                    }
                    
                    // handle all needed sub-elements
                    if (this.attributeNames == null || this.attributeNames.Length == 0)
                    {
                        SetXPath((String) cpath.P(cp));
                        JsonArray tmppaths = this.GetIndexedPaths((String) cpath.P(cp), "");
                        
                        if (tmppaths.X() > 0)
                        {
                            // iterate all sub (offering[1]/sale_from/@ or offering[1]/sale_from[0]/@) through the passed xpath and add attributes to the result row
                            // NOTE: due to the limitation of methods called only iterating from the CURRENT xpath, a stored copy will be used
                            for (int att = 0; att < tmppaths.X();att++)
                            {
                                SetXPath((String) tmppaths.P(att));
                                
                                // does the node have child elements?
                                if (GetNodeCount() > 0)
                                {
                                    // The prefix is taken from GetCurrentName after SetXPath and
                                    // before GetIndexedPaths moves the cursor. That order matters.
                                    AddChildValues(this.GetIndexedPaths((String) tmppaths.P(att), ""), this.GetCurrentName(), this.attributeNames, resrow);
                                }                            
                                else
                                {
                                    if (UseDefaultOutput())
                                    {
                                        AddAttributes((String) tmppaths.P(att), "@" + this.GetCurrentName() + "_", false, 0, resrow);
                                    }
                                    
                                    String custcolname = MapAttributeName(this.Source, GetCurrentName());
                                    
                                    String temp = GetCurrentContent();
                                    
                                    if (temp != null)
                                    {
                                        // A repeated column turns into a JsonArray that keeps
                                        // values in document order. For example "a" then "b" gives
                                        // ["a","b"].
                                        if (resrow.g(custcolname) != null)
                                        {
                                            if (resrow.g(custcolname) is String)
                                            {
                                                JsonArray al = new JsonArray();
                                                al.Add(resrow.g(custcolname));
                                                al.Add(temp);
                                                resrow.g(custcolname, al);
                                            }
                                            else if (resrow.g(custcolname) is JsonArray)
                                            {
                                                ((JsonArray) resrow.g(custcolname)).Add(temp);
                                            }
                                        }
                                        else
                                        {
                                            resrow.g(custcolname, temp);
                                        }
                                    }
                                }
                            }
                        }                    
                        // plain old text children
                        else if (!OperationHelper.Bh(GetCurrentContent()))
                        {
                            resrow.g(this.GetCurrentName(), GetCurrentContent());
                        }
                    }
                    
                    if (resrow.U() > 0)
                    {
                        resrow.g("rss:title", (String) cpath.P(cp));
                        results.Add(resrow);
                    }
                }
            }
            catch (Exception)
            {
            }
            return results;
        }
        
        /// <summary>
        /// Reads the names and values of the attributes at the passed path
        /// </summary>
        public JsonObject ReadElementMap(String path)
        {
            JsonObject result = new JsonObject();
            
            SetXPath(path);
            
            // The keys are attribute names without their namespace label, so two attributes that
            // differ only by prefix overwrite each other.
            int ac = GetRowCount();
            
            for (int a = 0; a < ac; a++)
            {
                result.g(this.GetKeyAt(a), GetDataAt(a));
            }
            
            return result;
        }
        
        /// <summary>
        /// Takes the passed row and optional columns and iterates the passed xpaths
        /// Assumes that the item2's path in the 'river of xml' is already current
        /// </summary>
        private void AddChildValues(JsonArray item2, String col, String[] current, JsonObject row)
        {
            String colprefix = "";
            if (!OperationHelper.Bh(col))
            {
                colprefix = col + "_";
            }
            
            // for all values found in source table
            for (int x = 0; x < item2.X();x++)
            {
                SetXPath((String) item2.P(x));
                
                // do any attribute data in the item
                if (UseDefaultOutput())
                {
                    AddAttributes((String) item2.P(x), "@" + colprefix + this.GetCurrentName() + "_", false, 0, row);
                }
                
                // does the node have child elements?
                if (GetNodeCount() > 0)
                {
                    AddChildValues(this.GetIndexedPaths((String) item2.P(x), ""), colprefix + this.GetCurrentName(), current, row);
                }
                else
                {
                    String custcolname = MapAttributeName(this.Source, colprefix + this.GetCurrentName());
                    
                    String temp = GetCurrentContent();
                    
                    if (temp != null)
                    {
                        if (row.ContainsKey(custcolname))
                        {
                            if (row.g(custcolname) is String)
                            {
                                JsonArray al = new JsonArray();
                                al.Add(row.g(custcolname));
                                al.Add(temp);
                                row.g(custcolname, al);
                            }
                            else
                            {
                                // Unlike ReadRecords, this assumes any value that is not a string
                                // is a JsonArray. Any other stored type throws an invalid cast.
                                JsonArray al = (JsonArray) row.g(custcolname);
                                al.Add(temp);
                            }
                        }
                        else
                        {
                            row.g(custcolname, temp);
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// Uses the river of xml to iterate the node and add any attributes found
        /// </summary>
        /// <param name="pathstr"> </param>
        /// <param name="colstr"> </param>
        /// <param name="israw"> </param>
        /// <param name="n"> </param>
        /// <param name="row"> </param>
        /// <returns> Whether a matching attribute was found </returns>
        private bool AddAttributes(String pathstr, String colstr, bool israw, int n, JsonObject row)
        {
            JsonArray old_paths = null;
            String colpath = colstr; // the column as passed, used for the sub path
            String value = null;
            bool match = false;
            String tname = "";
            String cname = "";
            // make sure a column without @ starts with /
            if (colstr.IndexOf('@') == -1)
            {
                // Forces the sub-path branch for plain element names, so "price" is read as the
                // child element "/price".
                colstr = (colstr.StartsWith("/") ? "" : "/") + colstr;
            }
            SetXPath(pathstr);
            
            if (colstr.IndexOf('/') == -1)
            {
                // The column is an attribute of the current element (i.e. @available, @ns:available)
                
                int pind = colstr.IndexOf('@');
                colstr = StringHelper.c(colstr, pind + 1);
                String[] qualarr = OperationHelper.Ku(colstr, ':');
                if (qualarr.Length > 1)
                {
                    tname = qualarr[0];
                    cname = qualarr[1];
                }
                else
                {
                    tname = ""; // default namespace
                    cname = qualarr[0];
                }

                // In output-all mode every attribute matches, and each is stored under the colstr
                // name plus its own key. For example "@item_" with attribute "id" gives "item_id".
                if (UseDefaultOutput())
                {
                    tname = cname;
                }
                
                // browse through the document
                int sacvi = GetRowCount();
                
                for (int j = 0; j < sacvi; j++)
                {
                    String cn = GetKeyAt(j);
                    
                    // match on the namespace and the column name in the return element
                    if (GetLabelAt(j).Equals(tname) && GetKeyAt(j).Equals(cname) || UseDefaultOutput())
                    {
                        value = GetDataAt(j);
                        
                        cname = cn;
                        
                        match = true;
                        
                        if (!israw && this.Source != null)
                        {
                            cname = MapAttributeName(this.Source, cname);
                            // A non-empty attrname property at index n overrides the mapped name.
                            // In the attribute loop it renames every matched attribute to the same
                            // column.
                            if (!OperationHelper.Bh(this.Source.pB("attrname", n)))
                            {
                                cname = this.Source.pB("attrname", n);
                            }
                        }
                        // Output-all mode prefixes the name after mapping, so a map:/attrname
                        // override still gets the prefix.
                        if (UseDefaultOutput())
                        {
                            cname = tname + cname;
                        }
                        
                        // raw attributes are written as name="value"
                        if (israw)
                        {
                            cname = OperationHelper.Bn(cname);
                            value = cname + "=\"" + value + "\"";
                        }
                        // check for group attributes with the same name
                        if (row.g(cname) != null)
                        {
                            // if a string object, convert it to a JsonArray and add
                            if (row.g(cname) is String)
                            {
                                JsonArray al = new JsonArray();
                                al.Add(row.g(cname));
                                al.Add(value);
                                row.g(cname, al);
                            }
                            else if (row.g(cname) is JsonArray)
                            {
                                ((JsonArray) row.g(cname)).Add(value);
                            }
                        }
                        else // just add a new attribute
                        {
                            row.g(cname, value);
                        }
                        
                        // kick out on a match
                        if (!UseDefaultOutput())
                        {
                            break;
                        }
                    }
                }
            }
            else
            {

                // process the entire path, otherwise
                // /tablename/element1[1]/element2[1]/@
                
                String dir = StringHelper.c(colstr, colstr.LastIndexOf('/') + 1);
                bool isexplicit = true;
                int ind = dir.IndexOf('@');
                if (ind > -1)
                {
                    
                    cname = StringHelper.c(dir, ind + 1);
                    // For "/a/@id", colpath becomes "/a" so the expansion below targets the
                    // element and not the attribute.
                    colpath = StringHelper.U(colpath, 0, colpath.LastIndexOf('/'));
                    
                    String[] cspace = OperationHelper.Ku(cname, ':');
                    if (cspace.Length > 1)
                    {
                        tname = cspace[0];
                        cname = cspace[1];
                    }
                    else
                    {
                        tname = "";
                        cname = cspace[0];
                    }

                }
                else
                {
                    isexplicit = false;
                }
                
                if (pathstr.EndsWith("/"))
                {
                    // This drops the trailing slash. For example "/x[1]/" becomes "/x[1]".
                    pathstr = StringHelper.U(pathstr, 0, pathstr.Length - 1);
                }
                
                // strip off any leading / of the column
                if (colpath.StartsWith("/"))
                {
                    colpath = StringHelper.c(colpath, 1);
                }
                
                String newpath = pathstr + "/" + colpath; // incoming to possible sub node
                old_paths = ExpandPath(newpath);
                
                bool useoverride = false;
                String oldcolname = "";
                
                if (!israw && this.Source != null)
                {
                    // check #1 - is there a mapped name for the column (customns0:location_code = customns0:location_code)
                    String overridename = MapAttributeName(this.Source, cname);
                    
                    if (!overridename.Equals(cname))
                    {
                        oldcolname = overridename;
                        useoverride = true;
                    }
                    
                    // check #2 - is the attrname property set for this attribute
                    String propoverridename = this.Source.pB("attrname", n);
                    if (!OperationHelper.Bh(propoverridename))
                    {
                        oldcolname = propoverridename;
                        useoverride = true;
                    }
                }
                for (int j = 0; j < old_paths.X();j++) // For each subpath
                {
                    // browse through the document one last time
                    SetXPath((String) old_paths.P(j));
                    
                    // When no attribute matches on a sub path, nothing is written for it.
                    value = null;
                    if (isexplicit)
                    {
                        int sacvi = GetRowCount();
                        for (int i = 0; i < sacvi; i++)
                        {
                            
                            // match on the namespace and the column name in the return element
                            if (GetLabelAt(i).Equals(tname) && GetKeyAt(i).Equals(cname))
                            {
                                value = GetDataAt(i);
                                match = true;
                                
                                if (israw)
                                {
                                    // raw attributes are written as name="value"
                                    cname = OperationHelper.Bn(cname);
                                    value = cname + "=\"" + value + "\"";
                                }
                                
                                break; //  kick out on a match
                            }
                        }
                    }
                    else
                    {
                        value = GetCurrentContent();
                        if (israw)
                        {
                            value = this.GetCurrentRaw();
                        }
                    }
                    if (isexplicit && value == null)
                    {
                        continue;
                    }
                    // By default the column is named after the whole column string without its
                    // leading marker, passed through Bn. For example "/a/@id" is keyed from
                    // "a/@id", not from "id".
                    String replacecname = OperationHelper.Bn(this.TrimLeadingMarker(colstr));
                    
                    if (useoverride)
                    {
                        replacecname = oldcolname;
                    }
                    // check for group attributes with the same name
                    if (row.g(replacecname) != null)
                    {
                        // if a String object, convert it to a JsonArray and add
                        if (row.g(replacecname) is String)
                        {
                            JsonArray al = new JsonArray();
                            al.Add(row.g(replacecname));
                            al.Add(value);
                            row.g(replacecname, al);
                        }
                        else if (row.g(replacecname) is JsonArray)
                        {
                            ((JsonArray)row.g(replacecname)).Add(value);
                        }
                    }
                    else // just add a new attribute
                    {
                        row.g(replacecname, value);
                    }
                }
            }

            bool b = match;
            return b;
        }

        /// <param name="cpath"> The cpath to count </param>
        /// <returns> The number of paths that match the passed path (i.e. /str[1], /str[2], etc) </returns>
        public int CountNodes(String cpath)
        {
            int count = ExpandPath(cpath).X();
            
            return count;
        }
        
        /// <summary>
        /// Applies a key=value setting. DefaultOutputAll is kept here, any other setting is passed to the document.
        /// </summary>
        public void ApplyConfig(String custom)
        {
            String[] keyvalue = OperationHelper.Ku(custom, '=');
            
            // OperationHelper.Ku splits on every '=', so a value that itself contains '=' is
            // rejected.
            if (keyvalue.Length != 2)
            {
                throw new System.ArgumentException("The config must be a key-value pair.");
            }
            
            if (keyvalue[0].ToLower().Equals("defaultoutputall"))
            {
                try
                {
                    // Parsing only GoogleApiException makes outputAll fall back to false. Other
                    // exceptions from the parse propagate.
                    outputAll = IntParser.S(keyvalue[1]);
                }
                catch (GoogleApiException)
                {
                    outputAll = false;
                }
            }
            else
            {
                ((CacheContext)Document).qL(custom);
            }
        }

        public bool UseDefaultOutput()
        {
            // Output-all applies only when no attribute columns exist. ReadValueWithDefault and
            // ExtractResponseValue set attributeNames, so they switch it off for later calls on
            // the same reader.
            bool outputall = false;
            
            outputall = (this.outputAll && (this.attributeNames == null || this.attributeNames.Length == 0));
            
            return outputall;
        }
        
        /// <returns> The value of attr at xpath, or an empty string </returns>
        public String ReadValue(String xpath, String attr)
        {
            String c = ReadValueWithDefault(xpath, attr, "");
            
            return c;
        }
        
        /// <param name="xpath"> </param>
        /// <param name="attr"> </param>
        /// <param name="def"> </param>
        /// <returns> The attribute value or an empty string </returns>
        public String ReadValueWithDefault(String xpath, String attr, String def)
        {            
            String altcol = "";
            
            if (attr != null)
            {
                this.attributeNames = new String[1];
                
                if (!attr.StartsWith("@"))
                {
                    attr = ("@" + attr);
                }
                
                this.attributeNames[0] = attr;
            }
            
            String coltype = null;
            String colname = null;
            
            // In the format /Products[@Id=1]
            JsonArray paths = new JsonArray();
            // Description	:	Boolean Namespace Indexer format - Select child elements of elements where the attribute ID equals the value i.e.
            //                  /Products[@Id=1]
            if (xpath.IndexOf("[@") > -1)
            {
                String path = StringHelper.U(xpath, 0, xpath.IndexOf("[@"));
                colname = StringHelper.c(xpath, xpath.IndexOf("[@") + 2);
                // For "/P[@Id='1']" the value is read between the quotes as "1". The slice assumes
                // one quote character on each side; without quotes it cuts off the first and last
                // characters.
                String val = StringHelper.U(colname, colname.IndexOf('=') + 2, colname.IndexOf(']') - 1);
                colname = StringHelper.U(colname, 0, colname.IndexOf('='));
                
                // The filter attribute goes first. When attr was null and no attr# columns were
                // loaded, tmpcol is null and the next line throws.
                String[] tmpcol = this.attributeNames;
                this.attributeNames = new String[tmpcol.Length + 1];
                this.attributeNames[0] = "@" + colname;
                
                for (int i = 1; i < this.attributeNames.Length; i++)
                {
                    this.attributeNames[i] = tmpcol[i - 1];
                }
                
                JsonArray vpaths = this.ReadRecords(path);
                
                for (int x = 0; x < vpaths.X();x++)
                {
                    JsonObject vrow = (JsonObject) vpaths.W(x);
                    // Only a single string value can match here. A repeated attribute stored as a
                    // JsonArray never equals val.
                    if (vrow.ContainsKey(colname) && vrow.g(colname).Equals(val))
                    {
                        paths.Add(vrow);
                    }
                }
            }
            else
            {
                // Description : Namespace Indexer format.
                //      Split the attribute into prefix and name.
                if (!OperationHelper.Bh(attr))
                {
                    String[] tmpattr = OperationHelper.Ku(attr, ':');
                    if (tmpattr.Length > 1)
                    {
                        coltype = tmpattr[0];
                        if (coltype.StartsWith("@"))
                        {
                            coltype = StringHelper.c(coltype, 1);
                        }
                        colname = tmpattr[1];
                    }
                    else
                    {
                        coltype = "";
                        colname = tmpattr[0];
                    }
                }
                
                // A path that does not exist returns "" and ignores def. In fact def is never
                // used.
                if (HasXPath(xpath))
                {                    
                    this.SetXPath(xpath);

                    if (OperationHelper.Bh(attr))
                    {
                        altcol = this.GetCurrentContent();
                    }
                    else
                    {
                        int ac = GetRowCount();
                        for (int a = 0; a < ac; a++)
                        {
                            // The label must match exactly, so "@name" with no prefix matches only
                            // attributes whose label is empty.
                            if (GetLabelAt(a).Equals(coltype) && (GetKeyAt(a).Equals(colname) || GetKeyAt(a).Equals(this.TrimLeadingMarker(colname))))
                            {
                                altcol = GetDataAt(a);
                                return altcol;
                            }
                        }
                    }
                }
                else
                {
                    return "";
                }
            }

            for (int i = 0; i < paths.X();i++)
            {
                JsonObject currvals = (JsonObject) paths.W(i);
                
                JsonKeyEnumerator keys = currvals.F();
                
                // The break leaves only the inner loop, so a match in a later row overwrites an
                // earlier one and the last matching row wins.
                while (keys.tE())
                {
                    String key = (String) keys.tx();
                    
                    if (!OperationHelper.Bh(attr))
                    {
                        if (key.Equals(attr) || key.Equals(this.TrimLeadingMarker(attr)))
                        {
                            altcol = (String) currvals.g(key);
                            break;
                        }
                    }
                }
            }
            return altcol ?? "";
        }

        /// <param name="attr"> </param>
        /// <returns> The name without a leading @ or / (i.e. @a -> "a") </returns>
        private String TrimLeadingMarker(String attr)
        {
            String xmlstyle = attr.StartsWith("@") || attr.StartsWith("/") ? StringHelper.c(attr, 1) : attr;
            return xmlstyle;
        }

        /// <param name="sg"> </param>
        /// <param name="colorigin"> </param>
        /// <returns> The column name without namespace prefixes, or the mapped name set for it with map:colname </returns>
        public String MapAttributeName(IRequestContext sg, String colorigin)
        {
            String attrorigin;

            if (Source == null)
            {
                attrorigin = colorigin;
            }
            else
            {
                attrorigin = "";
                
                // drop the namespace prefix of each part of the column name...
                String[] cshort = OperationHelper.Ku(colorigin, '_');
                for (int i = 0; i < cshort.Length; i++)
                {
                    String[] parts = OperationHelper.Ku(cshort[i], ':');
                    if (i > 0)
                    {
                        attrorigin += "_";
                    }
                    attrorigin += parts[parts.Length - 1];
                }
                
                // iterate any overrides and attempt to find a map:colname match
                String[] config = new String[1];
                config[0] = "map:*";
                
                JsonObject overrides = LoadAttributesByName(sg, config);
                
                JsonKeyEnumerator overridekeys = overrides.F();
                
                while (overridekeys.tE())
                {
                    String okey = (String) overridekeys.tx();

                    // CARE situation where key or colname is null
                    if (colorigin != null && okey != null && colorigin.ToLower().Equals(StringHelper.c(okey, 4).ToLower()))
                    {
                        // The map value is used as is, and its prefixes are not stripped.
                        attrorigin = (String) overrides.g(okey);
                        break;
                    }
                }
            }
            return attrorigin;
        }
    
        /// <param name="sg"> </param>
        /// <param name="attrnames"> </param>
        /// <returns> The attributes matching the passed names, with their values </returns>
        public static JsonObject LoadAttributesByName(IRequestContext sg, String[] attrnames)
        {
            JsonObject h = new JsonObject();
            for (int i = 0; i < attrnames.Length;i++)
            {
                String[] col = sg.lA().ListAttrs(attrnames[i]);
                                
                for (int j = 0; j < col.Length; j++)
                {
                    String cname = col[j];
                    String v = sg.tE(cname);
                    h.g(cname, v);
                }
            }
            return h;          
        }
        
        /// <summary>
        /// Iterates the response and sets the matching values under sg#
        /// </summary>
        public void ExtractResponseValue(String sg, String path, String col)
        {
            if (Document == null)
            {
                throw new OperationException("Internal error. xmlDoc must be initialized before calling GetValueFromResponse.");
            }
            
            // Nothing is extracted while an attrName attribute exists on the context.
            if (Source != null && Source.lI().GetAttr("attrName") != null)
            {
                return;
            }
            
            if (!OperationHelper.Bh(col))
            {
                this.attributeNames = new String[1];
                if (!col.StartsWith("@"))
                {
                    col = "@" + col;
                }
                this.attributeNames[0] = col;
            }
            
            // Boolean Namespace Indexer format
            // Description	:	Select child elements of elements where the attribute ID equals the value i.e.
            //                  /Products[@Id=1]
            if (path.IndexOf("[@") > -1)
            {
                try
                {
                    String parent = StringHelper.U(path, 0, path.IndexOf("[@"));
                    String elem = StringHelper.c(path, path.IndexOf("[@") + 2);
                    String val = StringHelper.U(elem, elem.IndexOf('=') + 2, elem.IndexOf(']') - 1);
                    elem = StringHelper.U(elem, 0, elem.IndexOf('='));
                    
                    String[] tmpcol = this.attributeNames;
                    this.attributeNames = new String[tmpcol.Length + 1];
                    this.attributeNames[0] = "@" + elem;
                    
                    for (int i = 1; i < this.attributeNames.Length; i++)
                    {
                        this.attributeNames[i] = tmpcol[i - 1];
                    }
                    
                    JsonArray vpaths = this.ReadRecords(parent);
                    
                    for (int x = 0; x < vpaths.X();x++)
                    {
                        JsonObject vrow = (JsonObject) vpaths.W(x);
                        
                        if (vrow.ContainsKey(elem))
                        {
                            bool add = false;
                            if (vrow.g(elem) is String)
                            {
                                add = vrow.g(elem).Equals(val);
                            }
                            else if (vrow.g(elem) is JsonArray)
                            {
                                // For a repeated attribute, only the first value is compared.
                                add = ((JsonArray)vrow.g(elem)).W(0).Equals(val);
                            }
                            
                            if (add)
                            {
                                if (OperationHelper.Bh(col))
                                {
                                    // x indexes the returned rows, and ReadRecords drops empty
                                    // rows. So x + 1 matches the element index only when no
                                    // earlier row was dropped.
                                    SetXPath(parent + "[" + (x + 1) + "]");
                                    Source.ps(sg + "#", this.GetCurrentContent());
                                }
                                else if (vrow.ContainsKey(this.TrimLeadingMarker(col)))
                                {
                                    String val0 = (String) vrow.g(this.TrimLeadingMarker(col));
                                    Source.ps(sg + "#", val0);
                                }
                            }
                        }
                    }
                }
                catch (Exception)
                {
                }
            }
            else
            {
                // Description	:	namespace indexer format - no namespace
                try
                {
                    int lastslash = path.LastIndexOf('/');
                    // A path with no slash gives lastslash -1, so U's arguments become (0, -1).
                    // Whatever that raises is swallowed by the catch below.
                    String parent = StringHelper.U(path, 0, lastslash);
                    String elem = StringHelper.c(path, lastslash + 1);
                    SetXPath(parent);
                    JsonArray vpaths = this.GetIndexedPaths(parent, elem);
                    for (int x = 0; x < vpaths.X();x++)
                    {
                        SetXPath((String) vpaths.P(x));

                        if (OperationHelper.Bh(col))
                        {
                            Source.ps(sg + "#", GetCurrentContent());
                        }
                        else
                        {
                            int vind = GetRowCount();
                            for (int a = 0; a < vind; a++)
                            {
                                // This does not stop at the first match. Each matching attribute
                                // on a node is written.
                                if (GetKeyAt(a).Equals(col) || GetKeyAt(a).Equals(this.TrimLeadingMarker(col)))
                                {                                   
                                    Source.ps(sg + "#", GetDataAt(a));                        
                                }
                            }
                        }
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        public virtual int GetRowCount()
        {
            int rc = ((CacheContext)Document).W();
            return rc;
        }

        public virtual String GetKeyAt(int index)
        {
            String rc = ((CacheContext)Document).i(index);
            return rc;
        }

        public virtual String GetNameAt(int index)
        {
            String rc = ((CacheContext)Document).U(index);
            return rc;
        }

        public virtual String GetLabelAt(int index)
        {
            String rc = ((CacheContext)Document).y(index);
            return rc;
        }

        public virtual String GetDataAt(int index)
        {
            String rc = ((CacheContext)Document).j(index);
            return rc;
        }

        public virtual int GetNodeCount()
        {
            int rc = ((CacheContext)Document).T();
            return rc;
        }

        public virtual String GetNamespaceAt(int index)
        {
            String rc = ((CacheContext)Document).a(index);
            return rc;
        }

        public virtual String GetUriAt(int index)
        {
            String rc = ((CacheContext)Document).N(index);
            return rc;
        }

        public virtual String GetPrefixAt(int index)
        {
            String rc = ((CacheContext)Document).qO(index);
            return rc;
        }

        public virtual String GetQueryAt(int index)
        {
            String rc = ((CacheContext)Document).qq(index);
            return rc;
        }

        public virtual String GetCurrentName()
        {
            String rc = ((CacheContext)Document).K();
            return rc;
        }

        public virtual String GetCurrentPath()
        {
            String rc = ((CacheContext)Document).P();
            return rc;
        }

        public virtual String GetCurrentValue()
        {
            String rc = ((CacheContext)Document).U();
            return rc;
        }

        public virtual String GetCurrentKey()
        {
            String rc = ((CacheContext)Document).a();
            return rc;
        }

        public virtual void SetXPath(String path)
        {
            ((CacheContext)Document).qD(path);
        }

        public virtual Boolean HasXPath(String path)
        {
            Boolean rc = OperationHelper.j(((CacheContext)Document).qL("HasXPath=" + path), false);
            return rc;
        }

        public virtual String GetCurrentXml()
        {
            String rc = ((CacheContext)Document).r();
            return rc;
        }

        public virtual String GetCurrentRaw()
        {
            String rc = ((CacheContext)Document).V();
            return rc;
        }

        public virtual String GetCurrentContent()
        {
            String rc = ((CacheContext)Document).q();
            return rc;
        }

        public virtual String GetOptionAt(int index)
        {
            String rc = ((CacheContext)Document).L(index);
            return rc;
        }

        public virtual int GetTotalCount()
        {
            int rc = ((CacheContext)Document).m();
            return rc;
        }

        public virtual String GetFormatAt(int level)
        {
            String rc = ((CacheContext)Document).F(level);
            return rc;
        }
        public static String RootPath = "/";
    }

    internal class LineEndings
    {
        public static String NewLine = Environment.NewLine;
    }
}
