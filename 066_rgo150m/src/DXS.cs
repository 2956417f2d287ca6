using System;

namespace rgo150m
{
   internal class DXS
   {
      protected internal Tpp cso = null;
      protected internal System.Object R;
      private string[] queryFields = null;
      private bool defaultOutputAll = false;
      private string customNamespaceUri = "http://www.w3.org/XML/melmetro/namespace/";

     protected internal DXS() : base()
     {
     }

      public DXS(Tpp xDataConn, string xml)
      {
         cso = xDataConn;
         R = new aS();
         ((aS) R).k(true);
         ((aS) R).kW("CacheContent=true");
         ((aS) R).kO(xml);
         rv("//");

         if (cso != null)
            this.queryFields = cso.qw().YA("attr#");
      }

      public String k(string xpath)
      {
         // Everything up to and including the first colon is dropped, so "ns:Item/x" becomes
         // "Item/x"; a path with no colon is returned unchanged.
         int colonIndex = xpath.IndexOf(':');
         string finalXpath;
         if (colonIndex > -1)
            finalXpath = Tup.L(xpath, colonIndex + 1);
         else
            finalXpath = xpath;
         return finalXpath;
      }

      private TYv AppendNode(TYv start, string node)
      {
         TYv results;
         // An empty token, such as the one between the slashes of "//", leaves the path list
         // unchanged.
         if (node.Equals(""))
         {
            results = start;
         }
         else
         { 
            // Determine if there are more than one namespace (and register them)
            bool allNamespacesFound = false;
            string n;
            // This first pass registers a custom namespace for every prefix that has no namespace
            // URI, and notes whether the token matches a child name exactly; the second pass needs
            // both results.
            for (int e = 0; e < start.u(); e++)
            {
               string parent = (string) start.H(e);
               rv(parent);
               int childCount = b();
               for (int childPos = 0; childPos < childCount; childPos++)
               {
                  string pre = rS(childPos);
                  string ns = rL(childPos);
                  n = rJ(childPos);
                  if (!TIw.Ou(pre) && TIw.Ou(ns))
                     c("CustomNamespace=" + pre + ":" + customNamespaceUri + pre);
                  if (n.Equals(node))
                     allNamespacesFound = true;
               }
            }

            TYv outcome = new TYv();
            // A token that already carries a numeric position is appended as it stands to every
            // start path, with no lookup of children.
            if (x(node))
            {
               for (int e = 0; e < start.u(); e++)
               {
                  string s = (string) start.H(e);
                  outcome.Add(s + (s.EndsWith("/") ? "" : "/") + node);
               }
            }
            else
            {
               for (int e = 0; e < start.u(); e++)
               {
                  string s = (string) start.H(e);
                  // The root "/" is expanded once as "/node/" and the method returns at once, so
                  // any further start paths in the list are not expanded for this token.
                  if (s.Equals("/"))
                  {
                     s = s + node + "/";
                     outcome.Add(s);
                     return outcome;
                  }

                  rv(s);
                  int childCount = b();
                  int node_count = 0;
                  for (int childPos = 0; childPos < childCount; childPos++)
                  {
                     n = rJ(childPos);
                     string pre = rS(childPos);
                     string ns = rL(childPos);
                     // When the name was not found as written, a child carrying the generated
                     // custom namespace for its prefix is matched on its local name, so "p:Item"
                     // is compared as "Item".
                     if (!allNamespacesFound && !TIw.Ou(pre) && ns.Equals(customNamespaceUri + pre))
                        n = Tup.L(n, n.IndexOf(':') + 1);
                     if (n.Equals(node))
                     {
                        ++node_count;
                        // Positions count only the children that match, starting at 1, so with
                        // three children a, b, a the path for node "a" yields "/x/a[1]" and
                        // "/x/a[2]".
                        string @out = s + (s.EndsWith("/") ? "" : "/") + node + "[" + node_count + "]";
                        outcome.Add(@out);
                     }
                  }
               }
            }
            results = outcome;
         }

         return results;
      }

      private TYv ExpandXPath(string xpath)
      {
         // Each "/"-separated token expands every path produced so far, so "a/b" gives one path
         // for each matching b under each matching a.
         string[] tokens = Tup.Q(xpath, "/");
         TYv start = new TYv();
         // Expansion always starts from the document root "/".
         start.Add("/");
         for (int e = 0; e < tokens.Length; e++)
         {
            start = AppendNode(start, tokens[e]);
         }

         return start;
      }

      /// <summary>
      /// Lists the indexed child paths under every node that the xpath expands to; a non-empty attr
      /// limits the result to children of that name, and an indexed attr is appended unchanged.
      /// </summary>
      public TYv T(string xpath, string attr)
      {
         // Track the node names, to generate node count
         TYF nodeStats = new TYF();
         TYv results = new TYv();
         string xpathMod = xpath;
         // For the bare root the result holds only the name of the requested node, not a path.
         if (xpath.Equals("/"))
         {
            rv(xpath);
            results.Add(D());
         }
         else
         {
            if (xpathMod == null)
               xpathMod = "";

            TYv nodePaths = ExpandXPath(xpathMod);
            for (int o = 0; o < nodePaths.u(); o++)
            {
               // Positions restart for each expanded parent, so every parent numbers its own
               // children from 1.
               nodeStats.Clear();
               xpathMod = (string) nodePaths.H(o);
               rv(xpathMod);
               if (x(attr))
               {
                  results.Add(xpathMod + "/" + attr);
                  continue;
               }

               bool endsWithSlash = xpathMod.EndsWith("/");
               int childCount = b();
               for (int childPos = 0; childPos < childCount; childPos++)
               {
                  string prefix = rS(childPos);
                  string ns = rL(childPos);
                  if (!TIw.Ou(prefix) && TIw.Ou(ns))
                     c("CustomNamespace=" + prefix + ":" + customNamespaceUri + prefix);

                  string childText = rJ(childPos);
                  // Don't count nodes that aren't required!!
                  if (!(TIw.Ou(attr) || Tup.G(attr, childText)))
                     continue;

                  int nodeCount;
                  if (nodeStats.ContainsKey(childText))
                  {
                     // Counts are kept as strings in the map and parsed back each time.
                     nodeCount = int.Parse((string) nodeStats.j(childText));
                     ++nodeCount;
                     nodeStats.k(childText, ((nodeCount).ToString()));
                  }
                  else
                     nodeStats.k(childText, ((1).ToString()));

                  nodeCount = int.Parse((string) nodeStats.j(childText));
                  string xpathCorrect = xpathMod;
                  if (!endsWithSlash)
                     xpathCorrect = xpathCorrect + "/";

                  results.Add(xpathCorrect + childText + "[" + nodeCount + "]");
               }
            }
         }

         return results;
      }

      public bool x(string xpath)
      {
         bool isIndexed = false;
         string xPathMod = xpath;
         if (xpath.StartsWith("/") && xpath.Length > 1)
            xPathMod = Tup.L(xpath, xpath.LastIndexOf('/') + 1);

         int pos = xPathMod.IndexOf('[');
         // The length check needs at least one character between the brackets for an index.
         if (pos > -1 && xPathMod.EndsWith("]") && xPathMod.Length > 2)
         {
            string nodepos = Tup.x(xPathMod, pos + 1, xPathMod.Length - 1);
            bool isInt = true;
            try
            {
               int.Parse(nodepos);
            }
            catch (FormatException)
            {
               isInt = false;
            }

            if (isInt)
               isIndexed = true;
         }

         return isIndexed;
      }

      // Move up, starting at the attribute node
      // Traverse down, building the key and grabbing the value.
      // For each of queryNodes, create two arrays: Node and Index.
      //
      // When retrieving values, compare their node name with query name
      // If match, store Index node attribute, and continue
      public TYv v(string queryNode)
      {
         // Any exception drops every row, including those already built, and an empty list is
         // returned.
         TYv rows = new TYv();
         try
         {
            // Move all qualified sub-nodes into an array, and get a count
            TYv firstLevel = ExpandXPath(queryNode);
            for (int o = 0; o < firstLevel.u(); o++)
            {
               string xpath = (string) firstLevel.H(o);
               TYF fieldValues = new TYF();
               // This queryfields loop adds the
               // attributes selected with "|" in an xpath
               if (queryFields != null)
               {
                  for (int z = 0; z < queryFields.Length; z++)
                  {
                     // The current node is reset before each field, because AddAttributeValues
                     // moves it.
                     rv(xpath);
                     AddAttributeValues(xpath, queryFields[z], false, z, fieldValues);
                  }
               }
               // This sets the value of the parent node for later checking
               // This stores a value in "@" that is the value of the node itself,
               // if the node has no attribute
               if (c())
               {
                  rv((string) firstLevel.H(o));
                  AddAttributeValues(xpath, "@", false, 0, fieldValues);
               }

               // if the attribute name (after @) is a string set, put it in
               // the resultset in each row
               string[] options = cso.qw().YA("rawxml#");
               for (int rawnodecount = 0; rawnodecount < options.Length; rawnodecount++)
               {
                  AddAttributeValues((string) firstLevel.H(o), 
                     cso.qC(options[rawnodecount]), true, 
                     rawnodecount, fieldValues);
               }
               // The following code accommodates the population of individual attribute columns, based on the "|" delimiter
               // parse the xpath options: split by "|":
               // with each element, search on attribute name, and store value from that key/value pair if the attribute name is a match
               if (this.queryFields == null || this.queryFields.Length == 0)
               { //no-filter
                  // for() all child nodes, place them in the row
                  // sub-level 1 - move through response
                  rv((string) firstLevel.H(o));
                  TYv secondLevel = T((string) firstLevel.H(o), "");
                  // When the node has no child paths, its own text becomes the single value of the
                  // row.
                  if (secondLevel.u() > 0)
                  {
                     for (int n = 0; n < secondLevel.u(); n++)
                     {
                        // run the level 3 filter scripts here
                        rv((string) secondLevel.H(n));
                        if (b() > 0)
                        {
                           // retrieve the tag names in order, for each node; keep count
                           AddChildValues(
                              T((string) secondLevel.H(n), ""), 
                              Q(), 
                              queryFields, fieldValues);
                        }
                        else
                        {
                           // store attributes, if any
                           if (c())
                           {
                              // Add each attribute as a unique column
                              AddAttributeValues((string) secondLevel.H(n), 
                                 "@" + Q() + "_", false, 0, fieldValues);
                           }

                           // There are no sub-nodes for this. 
                           // Store the value in the node itself.
                           string name = I(cso, Q());
                           string value = a();
                           if (value != null)
                           {
                              // A repeated column name turns the value into a list that keeps the
                              // values in document order.
                              if (fieldValues.j(name) != null)
                              {
                                 if (fieldValues.j(name) is string)
                                 {
                                    TYv tempList = new TYv();
                                    tempList.Add(fieldValues.j(name));
                                    tempList.Add(value);
                                    fieldValues.k(name, tempList);
                                 }
                                 else if (fieldValues.j(name) is TYv)
                                 {
                                    ((TYv) fieldValues.j(name)).Add(value);
                                 }
                              }
                              else
                                 fieldValues.k(name, value);
                           }
                        }

                     } // end of sub-level 1 - move through response
                  }
                  else
                  {
                     // A node without sub-nodes: store its text under the current item's name.
                     if (!TIw.Ou(a()))
                        fieldValues.k(Q(), a());
                  }

               }
               // Tell web apps what the node's name is (in case it doesn't receive the xml so it knows if it's an array of nodes or a single node)
               if (fieldValues.v() > 0)
               {
                  fieldValues.k("rss:title", (string) firstLevel.H(o));
                  rows.Add(fieldValues);
               }
            }
         }
         catch (Exception)
         {
         }
         return rows;
      }

      /// <summary>
      /// Maps attribute name to attribute value for the node at the given path; a repeated name
      /// keeps the last value.
      /// </summary>
      public TYF Q(string xpathQuery)
      {
         TYF values = new TYF();
         rv(xpathQuery);
         int i_count = o();
         for (int z = 0; z < i_count; z++)
         {
            values.k(rY(z), rg(z));
         }

         return values;
      }

      // Retrieve the child elements for the node given.
      // If a child element has children, retrieve those children.
      // Repeat until there are no more children to retrieve
      private void AddChildValues(
         TYv nodeNames, 
         string rootNode, 
         string[] fieldFilter, 
         TYF fieldValues)
      {
         // Nested names are joined with "_", so grandchild c under b under a gives the column
         // "a_b_c".
         string rootPrefix = "";
         if (!TIw.Ou(rootNode))
            rootPrefix = rootNode + "_";

         for (int x = 0; x < nodeNames.u(); x++)
         {
            rv((string) nodeNames.H(x));
            if (c())
            {
               AddAttributeValues(
                  (string) nodeNames.H(x), 
                  "@" + rootPrefix + Q() + "_", 
                  false, 
                  0, fieldValues);
            }

            // For each child node, retrieve its nodes
            if (b() > 0)
            {
               AddChildValues(
                  T((string) nodeNames.H(x), ""), 
                  rootPrefix + Q(), 
                  fieldFilter, 
                  fieldValues);
            }
            else
            {
               string name = I(cso, rootPrefix + Q());
               string value = a();
               // A null text is skipped, so leaf nodes without text add no column.
               if (value != null)
               {
                  if (fieldValues.ContainsKey(name))
                  {
                     if (fieldValues.j(name) is string)
                     {
                        TYv tempList = new TYv();
                        tempList.Add(fieldValues.j(name));
                        tempList.Add(value);
                        fieldValues.k(name, tempList);
                     }
                     else
                     {
                        TYv existing = (TYv) fieldValues.j(name);
                        existing.Add(value);
                     }
                  }
                  else
                     fieldValues.k(name, value);
               }
            } // end else
         } // end for - each node
      }

      // returns true if one or more results are added to the row given
      private bool AddAttributeValues(
         string rowNode, 
         string xpath, 
         bool excludeHasXPath, 
         int cnt, 
         TYF row)
      {
         TYv valueList = null;
         string tempXpath = xpath;
         string fieldValue = null;
         bool found = false;
         string xpathName = "";
         string xpathAttr = "";

         // A path without "@" names a child element, so it is made rooted here to take the subnode
         // branch below.
         if (xpath.IndexOf('@') == -1)
         {
            bool startWithSlash = xpath.StartsWith("/");
            xpath = ((startWithSlash) ? "" : "/") + xpath;
         }
         rv(rowNode);
         // With no "/" the path is only "@name" or "@prefix:name" on the row node itself.
         if (xpath.IndexOf('/') == -1)
         { // if "@/" not in the xpath, it only contains "@" and no subnodes
            int atSign = xpath.IndexOf('@');
            xpath = Tup.L(xpath, atSign + 1);
            // "prefix:name" is split into namespace name and attribute name; with no colon the
            // namespace name is empty.
            string[] tokens = TIw.Hs(xpath, ':');
            if (tokens.Length > 1)
            {
               xpathName = tokens[0];
               xpathAttr = tokens[1];
            }
            else
            {
               xpathName = "";
               xpathAttr = tokens[0];
            }

            // In output-all mode every attribute matches, and the loop does not stop after the
            // first match.
            if (c())
            {
               // there is no attribute name - the attribute is the same
               // as the tag name. (<k />) 
               xpathName = xpathAttr;
            }

            for (int h = 0; h < o(); h++)
            {
               string currentTag = rY(h);
               if (
                  (rk(h).Equals(xpathName) && 
                     rY(h).Equals(xpathAttr)) || 
                  (c()))
               {
                  fieldValue = rg(h);
                  xpathAttr = currentTag;
                  found = true;

                  if (!excludeHasXPath && cso != null)
                  {
                     xpathAttr = I(cso, xpathAttr);
                     // A configured attribute name at the same index replaces the mapped column
                     // name.
                     if (!TIw.Ou(cso.UZ("attrname", cnt)))
                        xpathAttr = cso.UZ("attrname", cnt);
                  }

                  if (c())
                    xpathAttr = xpathName + xpathAttr;
                  // Raw-xml mode stores the pair as name="value" text, not the bare value.
                  if (excludeHasXPath)
                  {
                     xpathAttr = TIw.OF(xpathAttr);
                     fieldValue = xpathAttr + "=\"" + fieldValue + "\"";
                  }

                  if (row.j(xpathAttr) != null)
                  {
                     if (row.j(xpathAttr) is string)
                     {
                        valueList = new TYv();
                        valueList.Add(row.j(xpathAttr));
                        valueList.Add(fieldValue);
                        row.k(xpathAttr, valueList);
                     }
                     else if (row.j(xpathAttr) is TYv)
                     {
                        ((TYv) row.j(xpathAttr)).Add(fieldValue);
                     }
                  }
                  else
                     row.k(xpathAttr, fieldValue);

                  // Outside output-all mode only the first matching attribute is taken.
                  if (!c())
                     break;
               } // end if
            } // end for
         } // end if
         else
         {  // else, the @ is at the end of the xPath, and there are subnodes for this node
            // Get the attribute name and its rowNodeattribute
            // pop off the last node (and the @), for the rest of the columns that should 
            // be inserted in the same row, based on rowNode
            string lastTok = Tup.L(xpath, xpath.LastIndexOf('/') + 1);
            bool isAttribute = true;

            int atSign = lastTok.IndexOf('@');
            if (atSign > -1)
            {
               xpathAttr = Tup.L(lastTok, atSign + 1);
               // tempXpath loses its last step, so the "@attr" part is dropped and only the
               // element path is left.
               tempXpath = Tup.x(tempXpath, 0, tempXpath.LastIndexOf('/'));

               string[] tokens = TIw.Hs(xpathAttr, ':');
               if (tokens.Length > 1)
               {
                  xpathName = tokens[0];
                  xpathAttr = tokens[1];
               }
               else
               {
                  xpathName = "";
                  xpathAttr = tokens[0];
               }
            }
            else
               isAttribute = false;

            // The trailing "/" is removed from a path that ends in "/".
            if (rowNode.EndsWith("/"))
               rowNode = Tup.x(rowNode, 0, rowNode.Length - 1);
            if (tempXpath.StartsWith("/"))
               tempXpath = Tup.L(tempXpath, 1);
            string newpath = rowNode + "/" + tempXpath;

            // find all nodes (all tags, any value) for the rowNode given
            TYv nodeList = ExpandXPath(newpath);

            // get the custom namespace, if the tag is different ("name" is /d2p1:Name for vss
            bool hasCustomTag = false;
            string tagName = "";
            // A namespace mapping and then an index-based configured name can each replace the
            // column key; the configured name wins.
            if (!excludeHasXPath && cso != null)
            {
               string nsTagName = I(cso, xpathAttr);
               if (!nsTagName.Equals(xpathAttr))
               {
                  tagName = nsTagName;
                  hasCustomTag = true;
               }

               string tagnameFromConfigFile = cso.UZ("attrname", cnt);
               if (!TIw.Ou(tagnameFromConfigFile))
               {
                  tagName = tagnameFromConfigFile;
                  hasCustomTag = true;
               }
            }

            // look for the xpathAttr in the tags collected from this rowNode
            for (int n = 0; n < nodeList.u(); n++)
            {
               // Now, go grab the attribute from the row nodes we found
               rv((string) nodeList.H(n));
               fieldValue = null;
               if (isAttribute)
               { // getatt
                  for (int r = 0; r < o(); r++)
                  {
                     if (
                        rk(r).Equals(xpathName) && 
                        rY(r).Equals(xpathAttr))
                     {
                        fieldValue = rg(r);
                        found = true;
                        if (excludeHasXPath)
                        {
                           xpathAttr = TIw.OF(xpathAttr);
                           fieldValue = xpathAttr + "=\"" + fieldValue + "\"";
                        }

                         break;
                     } // end if
                  } // end for
               } // end if
               else
               {
                  // A child element without "@" gives its text, or its xpath in raw-xml mode.
                  fieldValue = a(); // gettext
                  if (excludeHasXPath)
                     fieldValue = W();
               }
               if (isAttribute && fieldValue == null)
                  continue;

               // The column key defaults to the requested path without its leading "@" or "/".
               string new_key = TIw.OF(StripPrefix(xpath));
               if (hasCustomTag)
                  new_key = tagName;
               if (row.j(new_key) != null)
               {
                  if (row.j(new_key) is string)
                  {
                     valueList = new TYv();
                     valueList.Add(row.j(new_key));
                     valueList.Add(fieldValue);
                     row.k(new_key, valueList);
                  }
                  else if (row.j(new_key) is TYv)
                  {
                     ((TYv) row.j(new_key)).Add(fieldValue);
                  }
               }
               else
                  row.k(new_key, fieldValue);
            } // end for
         } // end else

         return found;
      }

      // Count the rows returned
      public int W(string xpathQuery)
      {
         // The count is the number of paths the expansion gives, not a count of values.
         int length = ExpandXPath(xpathQuery).u();
         return length;
      }

      // Set the config parameters from the rsbCmd config param
      public void c(string str)
      {
         // The text must split on "=" into exactly two parts, or an ArgumentException is thrown.
         string[] keyValuePair = TIw.Hs(str, '=');
         if (keyValuePair.Length != 2)
         {
            throw new System.ArgumentException(
               "The config must be a key-value pair.");
         }
         else if (keyValuePair[0].ToLower().Equals("defaultoutputall"))
         {
            try
            {
               // A yes/no value that cannot be parsed turns the flag off and does not fail.
               defaultOutputAll = DLT.L(keyValuePair[1]);
            }
            catch (TpY)
            {
               defaultOutputAll = false;
            }
         }
         else
         {
            ((aS) R).kW(str);
         }
      }

      // "default output all", when no query fields are set
      public bool c()
      {
         // Output-all applies only when no query fields are set.
         bool outputAll = defaultOutputAll && (queryFields == null || queryFields.Length == 0);
         return outputAll;
      }

      // Get a single value from the XML
      public string j(string xpath, string attr)
      {
         string value = F(xpath, attr, "");
         return value;
      }

      // Get a single value from the XML (with default)
      public string F(string xpath, string attr, string xdefault)
      {
         string result = "";

         // Populate the query string with the attribute.
         // Assumes the query validates the intended field.
         if (attr != null)
         {
            // The query fields are replaced and kept after this call, so later calls to v see this
            // attribute.
            queryFields = new string[1];
            if (!attr.StartsWith("@"))
               attr = "@" + attr;
            queryFields[0] = attr;
         }

         // Get the rows returned from the Query
         string nodeName = null;
         string nodeVal = null;
         TYv vect = new TYv();
         // A predicate form such as "a/b[@id='7']" selects rows whose attribute id equals 7.
         if (xpath.IndexOf("[@") > -1)
         {  // request is "get child node value" instead of "get attribute value"
            string childPos = Tup.x(xpath, 0, xpath.IndexOf("[@"));

            nodeVal = Tup.L(xpath, xpath.IndexOf("[@") + 2);
            // The match value starts two characters after "=" and ends one before "]", so the
            // quote on each side is dropped.
            string matchValue = Tup.x(nodeVal, nodeVal.IndexOf('=') + 2, nodeVal.IndexOf(']') - 1);
            nodeVal = Tup.x(nodeVal, 0, nodeVal.IndexOf('='));

            string[] temparray = queryFields;
            queryFields = new string[temparray.Length + 1];
            // The predicate attribute is put first, so every row carries it for the comparison
            // below.
            queryFields[0] = "@" + nodeVal;
            for (int e = 1; e < queryFields.Length; e++)
            {
               queryFields[e] = temparray[e - 1];
            }

            TYv rowCollection = v(childPos);
            for (int qf = 0; qf < rowCollection.u(); qf++)
            {
               TYF row = (TYF) rowCollection.o(qf);
               // A row whose predicate column became a list gives no string match here, so it is
               // skipped.
               if (row.ContainsKey(nodeVal) && row.j(nodeVal).Equals(matchValue))
               {
                  vect.Add(row);
               }
            }
            // find node value equalling match value
         }
         else
         {
            if (!TIw.Ou(attr))
            {
               string[] nameAtt = TIw.Hs(attr, ':');
               if (nameAtt.Length > 1)
               {
                  nodeName = nameAtt[0];
                  if (nodeName.StartsWith("@"))
                  {
                     nodeName = Tup.L(nodeName, 1);
                  }
                  nodeVal = nameAtt[1];
               }
               else
               {
                  nodeName = "";
                  nodeVal = nameAtt[0];
               }
            }

            // Pulls the value directly from the XML - no intermediary is stored
            if (!rE(xpath))
               return "";

            rv(xpath);
            if (TIw.Ou(attr))
            {
               result = a();
            }
            else
            {
               int length = o();
               for (int z = 0; z < length; z++)
               {
                  // A match needs both the namespace name and the attribute name; the name may
                  // also match with its "@" or "/" removed.
                  if (rk(z).Equals(nodeName) && (rY(z).Equals(nodeVal) || rY(z).Equals(StripPrefix(nodeVal))))
                  {
                     result = rg(z);
                     return result;
                  }
               }

            }
         }

         int rowCollectionLength = vect.u();
         for (int x = 0; x < rowCollectionLength; x++)
         {
            TYF row = (TYF) vect.o(x);
            TYw rowEnum = row.G();
            while (rowEnum.Yl())
            {
               string key = (string) rowEnum.YE();
               if (!TIw.Ou(attr) &&
                   (key.Equals(attr) || key.Equals(StripPrefix(attr))))
               {
                  result = (string) row.j(key);
                  break;
               }
            } // end while
         } // end for each row

         // A null result is returned as an empty string; the default argument is never used.
         return (result == null) ? "" : result;
      }
      
      private string StripPrefix(string attrName)
      {
         // Only one leading "@" or "/" is removed.
         string temp = (attrName.StartsWith("@") || attrName.StartsWith("/")) ? Tup.L(attrName, 1) : attrName;
         return temp;
      }

      public string I(Tpp xNSInfo, string val)
      {
         string val_out;
         if (cso == null)
         {
            val_out = val;
         }
         else
         {
            // try the general mapping key without namespace:
            string nomap = "";
            // Without a map entry, each "_" part keeps only the text after its last colon, so
            // "a:b_c:d" becomes "b_d".
            string[] val_a = TIw.Hs(val, '_');
            for (int x = 0; x < val_a.Length; x++)
            {
               string[] val_b = TIw.Hs(val_a[x], ':');
               if (x > 0)
                  nomap += "_";
               nomap += val_b[val_b.Length - 1];
            }

            string[] mapChildren = {"map:*"};
            TYF kids = F(xNSInfo, mapChildren);
            TYw enumer = kids.G();
            while (enumer.Yl())
            {
               string key = (string) enumer.YE();
               if (val != null &&
                   key != null &&
                   val.ToLower().Equals((Tup.L(key, 4)).ToLower()))
               {
                  nomap = (string) kids.j(key);
                  break;
               }
            } // end for each kid
            val_out = nomap;
         } // end else !=null

         return val_out;
      }

      // Get a pair of values from the xml data.
      public static TYF F(Tpp xDataConn, string[] xdcKeysPrefix)
      {
         TYF returnme = new TYF();
         for (int x = 0; x < xdcKeysPrefix.Length; x++)
         {
            // Get all the node names in the xml
            string[] xdcKeys = xDataConn.qw().YA(xdcKeysPrefix[x]);
            for (int y = 0; y < xdcKeys.Length; y++)
            {
               string key = xdcKeys[y];
               string value = xDataConn.qC(key);
               returnme.k(key, value);
            }
         }

         return returnme;
      }

      // Get a value from the XML (if on an item level)
      public void y(string prefix, string xpath, string fieldName)
      {
         // Ensure the xml doc exists.
         if (R == null)
         {
            throw new TIY(
               "Internal error. xmlDoc must be initialized " + 
               "before calling GetValueFromResponse.");
         }

         // When the command has an attrName setting, nothing is written.
         if (cso != null && cso.qU().Yf("attrName") != null)
             return; // Where results came from a rsbCommand

         // Populate the query string with the attribute.
         // Assumes the query validates the intended field.
         if (!TIw.Ou(fieldName))
         {
            queryFields = new string[1];
            if (!fieldName.StartsWith("@"))
               fieldName = "@" + fieldName;
            queryFields[0] = fieldName;
         }

         // Get the value from the response
         // if true, the child node value should be returned
         // else, the attr value should be returned.
         if (xpath.IndexOf("[@") > -1)
         {
            try
            {
               string childPos = Tup.x(xpath, 0, xpath.IndexOf("[@"));

               string nodeVal = Tup.L(xpath, xpath.IndexOf("[@") + 2);
               string matchValue = Tup.x(nodeVal, nodeVal.IndexOf('=') + 2, nodeVal.IndexOf(']') - 1);
               nodeVal = Tup.x(nodeVal, 0, nodeVal.IndexOf('='));

               string[] temparray = queryFields;
               queryFields = new string[temparray.Length + 1];
               queryFields[0] = "@" + nodeVal;
               for (int e = 1; e < queryFields.Length; e++)
               {
                  queryFields[e] = temparray[e - 1];
               }

               TYv rowCollection = v(childPos);
               for (int qf = 0; qf < rowCollection.u(); qf++)
               {
                  TYF row = (TYF) rowCollection.o(qf);
                  if (row.ContainsKey(nodeVal))
                  {
                     bool shouldUse = false;
                     if (row.j(nodeVal) is string)
                     {
                        shouldUse = row.j(nodeVal).Equals(matchValue);
                     }
                     else if (row.j(nodeVal) is TYv)
                     {
                        // When the predicate column is a list, only its first value is compared.
                        shouldUse = ((TYv) row.j(nodeVal)).o(0).Equals(matchValue);
                     }

                     if (shouldUse)
                     {
                        if (TIw.Ou(fieldName))
                        { // The fieldname is not provided, so the map key is the node name ("Title")
                           // XPath positions are 1-based, so row qf matches node index qf + 1.
                           rv(childPos + "[" + (qf + 1) + "]");
                           cso.JO(prefix + "#", a());
                        }
                        else if (row.ContainsKey(StripPrefix(fieldName)))
                        {
                           string newVal = (string) row.j(StripPrefix(fieldName));
                           cso.JO(prefix + "#", newVal);
                        }
                     }
                  }
               }
            }
            catch (System.Exception)
            {
            }
         }
         else
         {
            try
            {
               // The last step is used as the child filter, so "/a/b" lists the b children of /a.
               int index = xpath.LastIndexOf('/');
               string basepath = Tup.x(xpath, 0, index);
               string pathToNodeAttr = Tup.L(xpath, index + 1);
               rv(basepath);
               TYv rows = T(basepath, pathToNodeAttr);
               for (int z = 0; z < rows.u(); z++)
               {
                  rv((string) rows.H(z));
                  if (TIw.Ou(fieldName))
                  { // This means the xpath points to the node to get the value of. (/resource/element[1]/text())
                     cso.JO(prefix + "#", a());
                  }
                  else
                  {
                     int count = o();
                     for (int cnt = 0; cnt < count; ++cnt)
                     {
                        // Every matching attribute is written, so a node can give more than one
                        // output value.
                        if (rY(cnt).Equals(fieldName) || rY(cnt).Equals(StripPrefix(fieldName)))
                        {
                           cso.JO(prefix + "#", rg(cnt));
                        }
                     }
                  }
               }
            }
            catch (System.Exception)
            {
            }

         }
      }

      // Number of rsb:values in the current response
      public virtual int o()
      {
         int count = ((aS) R).s();
         return count;
      }

      // Retrieve value for rsb:value by index
      public virtual string rY(int i)
      {
         string value = ((aS) R).D(i);
         return value;
      }

      // Returns nodetext for row.  rsb:value is obtained from the rowindx
      public virtual string rr(int i)
      {
         string value = ((aS) R).H(i);
         return value;
      }

      // retrieve responsenode name for rsb:value
      public virtual string rk(int i)
      {
         string value = ((aS) R).y(i);
         return value;
      }

      // retrieve text for rsb:value
      public virtual string rg(int i)
      {
         string value = ((aS) R).s(i);
         return value;
      }

      // Count of rows returned from the XPath query
      public virtual int b()
      {
         int count = ((aS) R).a();
         return count;
      }

      // RetrieveField from the rsb:row
      public virtual string rJ(int i)
      {
         string value = ((aS) R).T(i);
         return value;
      }

      // Retrieve qualified field from the rsb:row
      public virtual string rL(int i)
      {
         string value = ((aS) R).c(i);
         return value;
      }

      // Retrieve fieldname from the qualified field
      public virtual string rS(int i)
      {
         string value = ((aS) R).kB(i);
         return value;
      }

      // retrieve xpath for rsb:row
      public virtual string rx(int i)
      {
         string value = ((aS) R).kk(i);
         return value;
      }

      // getcurrentitem
      public virtual string Q()
      {
         string value = ((aS) R).c();
         return value;
      }

      // get name of query, second last node
      public virtual string m()
      {
         string value = ((aS) R).Q();
         return value;
      }

      // retrieve name of the query, last node
      public virtual string s()
      {
         string value = ((aS) R).p();
         return value;
      }

      // return name of the requested node
      public virtual string D()
      {
         string value = ((aS) R).y();
         return value;
      }

      // Set rsb:row to the node given
      public virtual void rv(string nodepath)
      {
         ((aS) R).kn(nodepath);
      }

      // Return true if row has HasXpath=nodepath as an atttribute.
      public virtual bool rE(string nodepath)
      {
         // Asks the document whether the path exists; when the answer cannot be read it counts as
         // false.
         bool exists = TIw.HH(((aS) R).kW("HasXPath=" + nodepath), false);
         return exists;
      }

      // Retrieve custom namespace, if any
      public virtual string e()
      {
         string value = ((aS) R).N();
         return value;
      }

      // Retrieve the rsb:xpath of the response if there are no value nodes
      public virtual string W()
      {
         string value = ((aS) R).F();
         return value;
      }

      // Retrieve the rsb:text of the response if there are no value nodes
      public virtual string a()
      {
         string value = ((aS) R).v();
         return value;
      }

      // Search for the text between the last two nodes
      public virtual string rf(int count)
      {
         string value = ((aS) R).W(count);
         return value;
      }

      // Get count of rsb:response rows
      public virtual int x()
      {
         int count = ((aS) R).T();
         return count;
      }

      // Retrieve xpath for indexed row
      public virtual string rP(int i)
      {
         string value = ((aS) R).x(i);
         return value;
      }

      public static string i = "/";
   }

   internal class 
   DXw
   {
      public static string q = System.Environment.NewLine;
   }

   internal class 
   DXI
   {
      public DXI()
      {
      }

      private static readonly System.Text.Encoding encoding = System.Text.Encoding.ASCII;
   }

   internal class 
   DXN
   {
      internal static byte[] gj;

      public DXN() : base()
      {
      }
   }

   internal class
   DXg
   {
      public DXg() : base()
      {
      }
   }

   internal class
   DXq
   {
      public DXq() : base()
      {
      }
   }

   internal class 
   DXF
   {
      public DXF() : base()
      {
      }
   }

   internal class
   DXa
   {
      internal DXa()
      {
      }

      private string separator = "=";
      private string emptyValue = "";
   }

   internal class 
   DXH
   {
      protected virtual void s()
      {
         h.qV();
      }

      protected virtual void y(string b, string d)
      {
         h.JO(b, d);
      }

      protected TYF F = new TYF();
      protected TYF a = new TYF();
      protected string P = "*";
      protected string o = null;
      protected string Y = null;
      protected Tpp h = null;
      protected byte[] W = null;
      private System.Exception lastError = null;
      private TYF extraValues = new TYF();
      private string firstText = "";
      private string secondText = "";
      private bool firstFlag = true;
      private bool secondFlag = true;
      protected bool c = false;
      protected int l = 0;
      private DXB connector = null;
      private DXS parser = null;
      private System.Text.ASCIIEncoding encoding = new System.Text.ASCIIEncoding();

      public DXH() : base()
      {
      }
   }

   internal class
   DXR : DXM
   {
      private TYv headerNames = new TYv();
      private TYv headerValues = new TYv();
      private TYv bodyNames = new TYv();
      private TYv bodyValues = new TYv();
      private TYF envelopeAttributes = new TYF();
      private DXY envelopeWriter = new DXY();

      public DXR(Tpp d) : base(d)
      {
      }

      public void N()
      {
         // Always resets the soap namespace attribute, so a value set for "xmlns:soap" through L
         // is overwritten when the envelope is built.
         envelopeAttributes.k("xmlns:soap", "http://schemas.xmlsoap.org/soap/envelope/");
      }

      public string b()
      {
         N();
         TYw enumer = envelopeAttributes.G();
         while (enumer.Yl())
         {
            string key = (string) enumer.YE();
            envelopeWriter.v("soap:Envelope@" + key, (System.String) envelopeAttributes.j(key));
         }

         // Header and body names and values are paired by position, so their lists must stay the
         // same length.
         for (int x = 0; x < headerNames.u(); x++)
         {
            envelopeWriter.v("soap:Envelope/soap:Header/" + (System.String) headerNames.o(x), (System.String) headerValues.o(x));
         }

         for (int x = 0; x < bodyNames.u(); x++)
         {
            envelopeWriter.v("soap:Envelope/soap:Body/" + (System.String) bodyNames.o(x), (System.String) bodyValues.o(x));
         }

         string envelope = envelopeWriter.ToString();
         return envelope;
      }

      public void L(string attrName, string attrValue)
      {
         this.envelopeAttributes.k(attrName, attrValue);
      }

      // Add a SOAP envelop header
      public void y(string tagName, string tagVal)
      {
         headerNames.Add(tagName);
         headerValues.Add(tagVal);
      }

      // Add a SOAP body
      public void b(string tagName, string tagVal)
      {
         bodyNames.Add(tagName);
         bodyValues.Add(tagVal);
      }

      public void F(string rstSOAPTag, TYF rstCmd, string rstNodePath, bool rsbEsc)
      {
         if (TIw.Ou(rstNodePath))
         {
            // A missing node path defaults to the envelope root.
            rstNodePath = "/Envelope";
         }

         c(rstSOAPTag, rstCmd, rstNodePath, rsbEsc);
      }
   }

   internal class 
   DLT
   {
      public static int G(String value)
      {
         int result;
         // Null parses as 0, but an empty or blank string throws.
         if (value == null)
         {
            result = 0;
         }
         else
         {
            try
            {
               result = int.Parse(value.Trim());
            }
            catch (System.Exception)
            {
               throw new TpY("rsb:StrFormat", "Error parsing integer value [" + value + "]");
            }
         }

         return result;
      }

      public static long N(String value)
      {
         long result;
         if (value == null)
         {
            result = (long) 0;
         }
         else
         {
            try
            {
               result = long.Parse(value.Trim());
            }
            catch (System.Exception)
            {
               throw new TpY("rsb:StrFormat", "Error parsing long value [" + value + "]");
            }
         }

         return result;
      }

      public static bool L(String value)
      {
         bool result;
         // Null or empty reads as false; other text must be 1, 0, yes, no, true or false in any
         // case, after trimming, or an error is thrown.
         if (value == null || value.Length <= 0)
         {
            result = false;
         }
         else
         {
            value = value.Trim();
            if (value.Equals("1") || value.ToLower().Equals("yes") || value.ToLower().Equals("true"))
            {
               result = true;
            }
            else if (value.Equals("0") || value.ToLower().Equals("no") || value.ToLower().Equals("false"))
            {
               result = false;
            }
            else
            {
               throw new TpY("rsb:StrFormat", "Error parsing boolean value [" + value + "]");
            }
         }

         return result;
      }
   }
}
