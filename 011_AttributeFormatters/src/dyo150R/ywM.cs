/*
 * Turns a stream of parser callbacks for an XML or JSON source into records on the context object
 * cjl. u prepares the name maps and include paths, Q passes the input to the yJA object that u
 * creates, and s may queue the current record and then emits every queued record, so S runs them
 * in that order. During parsing, F, RF, VU and h track the element path in parallel buffers with
 * length stacks and decide when a repeat element starts and ends. They route each attribute and
 * text value into the current record, the parent record, base lists copied onto every record, or
 * delimiter-joined group buffers. Handler exceptions are kept in cii and rethrown by Q and s.
 */
using System;
using dyo150R;

namespace dyo150R
{
    //XML/JSON to context record builder
    internal class ywM : ywv, xh
    {
        public static string cih = "xml"; //XML data source
        public static string A = "json"; //JSON data source
        protected internal Exception cii = null; //holder for errors from workers
        protected internal yfU k; //mapped names
        protected internal ydA x; //current record
        protected internal ydA D; //parent record
        protected internal string ciq; //repeat element path
        protected internal string cir; //repeat element removal path
        protected internal string e; //child repeat path
        protected internal yfU r = new yfU(); //location map
        protected internal yfd<string, yfA<string>> cij = new yfd<string, yfA<string>>();   //name value map
        protected internal yfd<string, string> cik = new yfd<string, string>(); //raw XPath include list
        protected internal yfd<string, string> cil = new yfd<string, string>(); //repeat XPath include list
        protected internal yfP<ydA> g = new yfP<ydA>(); //repeat record stack
        protected internal yfP<ydA> i = new yfP<ydA>(); //parent record stack
        protected internal yfP<yfU> cim = new yfP<yfU>();   //repeat element counters per level
        /// <summary>
        /// Raised and lowered only while cja or an include block is active; cim is indexed as N - 1
        /// for the current depth.
        /// </summary>
        protected internal int N = 0; //element nesting level
        protected internal yfB O = new yfB(1024); //element buffer
        protected internal yfB cin = new yfB(1024); //include buffer
        protected internal yfB K = new yfB(1024); //element include buffer
        protected internal yfA<int> cio = new yfA<int>(); //stack of element lengths
        protected internal yfA<int> cip = new yfA<int>(); //stack of include lengths
        protected internal yfA<int> b = new yfA<int>(); //stack of element include lengths
        protected internal string cis = ""; //element namespace
        protected internal int cit = 0; //attribute count of the current element
        protected internal int ciu = 0; //counter if the element name is repeated
        protected internal bool civ = false; //repeat mode
        protected internal bool L = false; //parent capturing
        public bool ciw = true; //append the repeat index to an element name
        protected internal string v = "utf-8";
        protected internal yfB cix = new yfB(); //accumulated character data
        protected internal bool ciy = false; //namespace prefixes in use
        protected internal string ciz = null; //namespace prefix for names
        protected internal bool cja = true; //count repeated elements
        internal yfU cjb = new yfU(); //group include map
        internal yfd<string, yfB> cjc = new yfd<string, yfB>();   //base grouped values
        internal yfd<string, yfB> cjd = new yfd<string, yfB>(); //repeat grouped values
        internal yfd<string, yfB> p = new yfd<string, yfB>();   //parent grouped values
        /// <summary>
        /// Joins values collected for one group field, so two values "a" and "b" become "a,b" with
        /// this default.
        /// </summary>
        private string groupDelimiter = ",";   //multiple data carrier
        private char tagSeparator = '_';     //XML tag char
        private string sourceFormat = cih; //XML or JSON
        private ywr xmlEncoder = null;
        private ywK jsonEncoder = null;
        protected internal yLx cjl = null;  //context record
        internal yJA cjm = null; //attribute mapping object
        protected internal xJ cjn = null; //server
        private yfU includePathMap = new yfU(); //include element path map
        private bool inIncludePath = false; //inside an include element path
        private yfB includePathBuffer = new yfB(1024); //include element path buffer
        protected internal yfA<int> I = new yfA<int>(); //stack of include path lengths

        /// <summary>
        /// A null context throws ygA. x and D both start as records from context.gL(), and when the
        /// inherited c() holds, they and the base are switched on through X.
        /// </summary>
        public ywM(yLx context)
        {
            if (context == null)
            {
                throw new ygA("RSBXmlBase", "The context must be specified for RSBXmlBase to create items.");
            }

            cjl = context;
            x = context.gL();
            D = context.gL();
            if (c())
            {
                X(true);
            }
        }

        public void X(bool enabled)
        {
            x.Th(enabled);
            D.Th(enabled);
            base.v(enabled);
        }

        /// <summary>
        /// The order matters: u creates cjm, which Q needs, and s emits records only after Q has
        /// filled them.
        /// </summary>
        public void S(string mapping, yfU names, yfP<string> paths, bool appendIndex)
        {
            u(names, paths, appendIndex);
            Q(mapping);
            s();
        }

        public void u(yfU names, yfP<string> paths, bool appendIndex)
        {
            cjm = new yJA(this, this);
            cjm.r(false);
            cjm.t(false);
            cjm.G(false);
            ciw = appendIndex;
            k = H(names);
            // Only the first path is checked for "/". An empty list or a leading "/" puts the
            // whole document in repeat mode from the root, and any other paths are then ignored.
            if (paths.u() == 0 || paths.Tp(0).Equals("/")) //build raw XPath include list
            {
                cik.B("/", "/");
                ciq = "/";
                civ = true;
            }
            else
            {
                yfd<string, string> includes = new yfd<string, string>();
                yfI<string> iterator = paths.i();
                try
                {
                    while (iterator.MoveNext())
                    {
                        string path = iterator.get_Current();
                        if (path.EndsWith("/*"))
                        {
                            cil.B(path, path);
                        }
                        else
                        {
                            string validPath = P(path);
                            includes.B(validPath, validPath);
                        }
                    }
                }
                finally
                {
                    if (iterator != null)
                    {
                        ((IDisposable)iterator).Dispose();
                    }
                }
                cik = includes;
            }
        }

        /// <summary>
        /// Needs u to have run, since cjm is null until then. An error stored in cii by an earlier
        /// run is raised first.
        /// </summary>
        public void Q(string mapping)
        {
            CheckPriorError();
            cjm.d(mapping);
        }

        /// <summary>
        /// The current record x is queued in g unless i(x) holds; ApplyRecords then emits every
        /// queued record.
        /// </summary>
        public void s() //apply properties
        {
            CheckPriorError();
            if (!i(x))
            {
                g.Add(x);
            }
            ApplyRecords();
        }

        public void f(bool enabled)
        {
            ciy = enabled;
        }

        public void o(bool enabled)
        {
            cja = enabled;
        }

        public void n(string prefix)
        {
            ciz = prefix;
        }

        public void s(string path) //set repeat element removal path
        {
            cir = P(path);
        }

        public void B(yfU map)
        {
            r = H(map);
        }

        public void m(yfU map) //set include element path map
        {
            includePathMap = map;
        }

        public void G(yfU map) //set group include map
        {
            cjb = map;
        }

        /// <summary>
        /// Only "xml" or "json", in any letter case, is accepted. Any other value leaves the
        /// previous format in place, and a null format throws from ToLower.
        /// </summary>
        public void c(string format) //set XML or JSON
        {
            format = format.ToLower();
            if (format.Equals(ywM.A) || format.Equals(ywM.cih))
            {
                sourceFormat = format.ToLower();
            }
        }

        public void Y(string delimiter) //set grouping delimiter
        {
            groupDelimiter = delimiter;
        }

        //convert backslash to forward slash, ensure a leading slash, drop namespace prefixes
        public string P(string path)
        {
            string[] parts;
            int index, colon;
            string part, result;

            // An empty path yields an empty result rather than a lone slash.
            if (path.Length <= 0)
            {
                result = "";
            }
            else
            {
                // For example, "a\\ns:b[0]/" becomes "/a/ns:b[0]/", then "/a/ns:b[0]", then
                // "/a/ns:b". Only "[0]" is removed, so "[1]" and higher stay.
                path = path.Replace("\\", "/");
                if (!path.StartsWith("/"))
                {
                    path = "/" + path;
                }
                if (path.EndsWith("/"))
                {
                    path = yfr.i(path, 0, path.Length - 1);
                }
                path = path.Replace("[0]", "");
                parts = yIA.kc(path, "/");
                path = "";
                for (index = 0; index < parts.Length; index++)
                {
                    if (!yIA.nG(parts[index]))
                    {
                        // Everything up to the first colon is cut, so "ns:b" yields "b". Without a
                        // colon, IndexOf gives -1, the cut starts at 0, and the whole part is
                        // kept.
                        colon = parts[index].IndexOf(':');
                        part = parts[index];
                        path = path + "/" + yfr.i(part, colon + 1, part.Length);
                    }
                }

                result = path;
            }

            return result;
        }

        /// <summary>
        /// Copies the map with every key normalized by P, so its keys take the same slash-led,
        /// prefix-free form as the paths built during parsing. A null source yields an empty map.
        /// </summary>
        public yfU H(yfU source)
        {
            yfU result = new yfU();
            if (source == null)
            {
                return result;
            }
            yfQ keys = source.H();
            while (keys.gb())
            {
                string key = (string)keys.gM();
                string value = (string)source.n(key);
                result.G(P(key), value);
            }

            return result;
        }

        //check for prior errors
        private void CheckPriorError()
        {
            // Handlers store exceptions in cii instead of throwing, and this method raises them: a
            // ygA passes through unchanged and anything else is wrapped. Nothing here resets cii,
            // so once it is set, every later Q or s call throws.
            if (cii != null)
            {
                if (cii is ygA)
                {
                    throw (ygA)cii;
                }
                else
                {
                    throw new ygA("XML parsing error.", yIA.me(cii));
                }
            }
        }

        /// <summary>
        /// Emits one output per queued record in g. Each time, a fresh record from cjl.gg() is
        /// filled from the queued record, then with every value in the base lists cij and every
        /// joined group value in cjc. Then cjl.ge() is called, or cjn.Rh when cjn is set. Base
        /// values therefore repeat on every emitted record.
        /// </summary>
        private void ApplyRecords()
        {
            int index;
            ydA record;
            yfQ keys;
            string name;

            if (c() && g.u() > 0)
            {
                yIA.n((yfU)g.Tp(0).gh());
                cij = ywv.d(cij);
                cjc = ywv.K(cjc);
            }

            for (index = 0; index < g.u(); index++)
            {
                record = cjl.gg();
                if (c())
                {
                    record.Th(true);
                }
                record.TJ("*");
                record.Ty((ydA)g.Tp(index));
                keys = cij.o();
                while (keys.gb())
                {
                    name = (string)keys.gM();
                    // A name with several collected values gets one IT call per value, in
                    // collection order.
                    foreach (string value in cij.n(name))
                    {
                        record.IT(name, value);
                    }
                }
                keys = cjc.o();
                while (keys.gb())
                {
                    name = (string)keys.gM();
                    record.IT(name, cjc.n(name).ToString());
                }

                if (cjn == null)
                {
                    cjl.ge();
                }
                else
                {
                    cjn.Rh(cjl);
                }
            }
        }

        /// <summary>
        /// Expects F to have already appended the element to O. On repeats it adds "[n]" to O, and
        /// to the include buffer while one is open, where n counts earlier same-named siblings at
        /// this depth: the first "item" gets no index, the second "[1]" and the third "[2]".
        /// </summary>
        private void CountRepeatElement(string name) //counts repeated elements per nesting level
        {
            N++;
            if (ciy)
            {
                name = cis + ":" + name;
            }
            // cim holds one map per depth. Entering depth N adds a map when needed and clears the
            // maps of deeper levels, so counts for the children of an earlier sibling start over
            // under the next one.
            if (cim.u() < N)
            {
                cim.Add(new yfU());
            }
            else if (N < cim.u())
            {
                for (int level = N; level < cim.u(); level++)
                {
                    cim.Tp(level).Clear();
                }
            }
            // The element at ciq or cir gets ciu 0 and no index. For ciq this keeps O equal to ciq
            // on every repeat, which is how h recognises the end of each occurrence.
            if (O.ToString().Equals(ciq) || O.ToString().Equals(cir))
            {
                ciu = 0;
            }
            else
            {
                int count = 0;
                if (cim.Tp(N - 1).ContainsKey(name))
                {
                    count = (int)cim.Tp(N - 1).n(name);
                    count++;
                    cim.Tp(N - 1).G(name, count);
                }
                else
                {
                    cim.Tp(N - 1).G(name, count);
                }
                ciu = count;
                if (ciu >= 1)
                {
                    if (cja)
                    {
                        O.Tk("[").Tk(ciu).Tk("]");
                    }
                    if (inIncludePath)
                    {
                        includePathBuffer.Tk("[").Tk(ciu).Tk("]");
                    }
                }
            }
        }

        /// <summary>
        /// Always called with "/". That input is replaced by the path below the repeat root, or,
        /// while a parent is being captured, by cin after ciq. Then '/' and '[' become '_', and '.'
        /// and ']' are dropped. With ciq "/root/item" and O "/root/item/tags/tag[2]", the result is
        /// "tags_tag_2"; with ciq "/", O "/a/b[1]" gives "a_b_1". If O is no longer than ciq, the
        /// "/" stays and the result is "_".
        /// </summary>
        private string BuildFieldName(string name)
        {
            int rootLength;
            char[] chars;
            int count, index;
            char current;

            if (L)
            {
                if (cir.Length <= cin.B())
                {
                    name = yfr.i(cin, ciq.Length + 1);
                }
            }
            else if (civ)
            {
                rootLength = ciq.Length;
                if (rootLength == 1 && ciq.Equals("/"))
                {
                    name = yfr.i(O, rootLength);
                }
                else if (rootLength < O.B())
                {
                    name = yfr.i(O, rootLength + 1);
                }
            }
            chars = new char[name.Length];
            count = 0;
            for (index = 0; index < name.Length; index++)
            {
                current = name[index];
                if (current == '/' || current == '[')
                {
                    chars[count] = tagSeparator;
                    count++;
                }
                else if (current != '.' && current != ']')
                {
                    chars[count] = current;
                    count++;
                }
            }
            return new string(chars, 0, count);
        }

        /// <summary>
        /// Adds the ciz prefix only when ciz is set and the name has no colon yet: with ciz "ns",
        /// "id" becomes "ns:id", while "x:id" stays as it is.
        /// </summary>
        private string PrefixNamespace(string name)
        {
            string result = name;
            if (ciz != null && !yIA.nG(ciz) && name.IndexOf(':') == -1)
            {
                result = ciz + ":" + name;
            }
            return result;
        }

        /// <summary>
        /// Once cii holds an error, each handler returns at once, so the rest of the input is
        /// ignored. Text chunks pass through yIA.nj before they are appended to cix, which F and h
        /// clear.
        /// </summary>
        public void RF(string text) //FireCharacters
        {
            if (cii != null)
            {
                return;
            }
            try
            {
                cix.Tk(yIA.nj(text));
            }
            catch (Exception error)
            {
                cii = error;
            }
        }

        /// <summary>
        /// Handles an element start. It pushes the previous lengths of O, cin and K and appends the
        /// local name to each, counts repeats, and enters repeat mode when a wildcard parent or
        /// include path matches. It then starts parent capture or an include block, and routes each
        /// attribute.
        /// </summary>
        public void F(string namespaceUri, string name, string qualifiedName, bool isEmpty) //FireStartElement
        {
            if (cii != null)
            {
                return;
            }
            int colon;
            string wildcardPath, elementPath, includePath;
            // The prefix from qualifiedName is kept in cis only when ciy is on. The local name
            // loses its prefix either way, so the path buffers hold unprefixed names.
            colon = qualifiedName.IndexOf(':');
            if (ciy && colon > 0)
            {
                cis = yfr.i(qualifiedName, 0, colon);
            }
            colon = name.IndexOf(':');
            if (colon > 0)
            {
                name = yfr.u(name, colon + 1);
            }
            try
            {
                cit = cjm.i().c();
                wildcardPath = O.ToString() + "/*";
                cio.Add(O.B());
                O.Tk("/").Tk(name);
                cip.Add(cin.B());
                cin.Tk("/").Tk(name);
                b.Add(K.B());
                K.Tk("/").Tk(name);
                // Read before CountRepeatElement may add "[n]", so attribute lookups use this
                // element's path without its own index.
                elementPath = O.ToString();
                includePath = cin.ToString();
                if (inIncludePath)
                {
                    I.Add(includePathBuffer.B());
                    includePathBuffer.Tk("/").Tk(ciy && !yIA.nG(cis) ? cis + ":" : "").Tk(name);
                }
                if (cja || inIncludePath)
                {
                    CountRepeatElement(name);
                }
                if (!civ)
                {
                    if (cil.ContainsKey(wildcardPath))
                    {
                        e = wildcardPath;
                        K.A(0);
                        b.Clear();
                        b.r(cio);
                        b.Add(O.B());
                        K.Tk(wildcardPath);
                        ciq = includePath;
                        civ = true;
                    }
                    else if (cik.ContainsKey(elementPath) || cik.ContainsKey(includePath))
                    {
                        civ = true;
                        ciq = includePath;
                    }
                }
                // Parent capture starts when the unindexed path equals cir and lasts until h sees
                // that element end.
                if (includePath.Equals(cir))
                {
                    L = true;
                }
                //include element path processing
                if (!inIncludePath && civ && includePathMap.P() > 0)
                {
                    // An include block starts only in repeat mode and not inside another block.
                    // The buffer restarts with this element, and a new ywr or ywK for the source
                    // format is created; WriteIncludeValue writes to it until the block closes.
                    if (includePathMap.ContainsKey(includePath) || includePathMap.ContainsKey(K.ToString()))
                    {
                        inIncludePath = true;
                        includePathBuffer.A(0);
                        I.Clear();
                        I.Add(includePathBuffer.B());
                        includePathBuffer.Tk("/").Tk(ciy && !yIA.nG(cis) ? cis + ":" : "").Tk(name);
                        // Counted here only when it was not counted above; otherwise the index
                        // found above is added to the include buffer.
                        if (!cja)
                        {
                            CountRepeatElement(name);
                        }
                        else if (ciu >= 1)
                        {
                            includePathBuffer.Tk("[").Tk(ciu).Tk("]");
                        }
                        if (sourceFormat.Equals(cih))
                        {
                            xmlEncoder = new ywr();
                            xmlEncoder.c(false);
                        }
                        else if (sourceFormat.Equals(A))
                        {
                            jsonEncoder = new ywK();
                            jsonEncoder.v(true);
                            jsonEncoder.P(true);
                        }
                    }
                }
                // Attribute routing, where the first match wins. A mapped name in k goes to the
                // base list cij outside repeat mode, or to the record inside it. While a parent is
                // captured, k is also tried with the unindexed path. A group path in cjb is
                // appended to the parent, repeat or base group buffer. Otherwise, with ciw in
                // repeat mode, a name is built from the path.
                for (int index = 0; index < cit; index++)
                {
                    string fieldName = null;
                    string attributePath = elementPath + "@" + cjm.W(index);
                    if (k.ContainsKey(attributePath))
                    {
                        fieldName = (string)k.n(attributePath);
                        if (!civ)
                        {
                            if (!cij.ContainsKey(fieldName))
                            {
                                cij.B(fieldName, new yfA<string>());
                            }
                            ((yfA<string>)cij.n(fieldName)).Add(cjm.B(index));
                            // Clearing fieldName keeps a base value off the current record;
                            // ApplyRecords adds it to every emitted record instead.
                            fieldName = null;
                        }
                    }
                    else if (L && k.ContainsKey(includePath + "@" + cjm.W(index)))
                    {
                        fieldName = (string)k.n(includePath + "@" + cjm.W(index));
                    }
                    else if (cjb.ContainsKey(attributePath))
                    {
                        fieldName = (string)cjb.n(attributePath);
                        if (L)
                        {
                            if (p.ContainsKey(fieldName))
                            {
                                p.n(fieldName).Tk(groupDelimiter).Tk(yIA.nj(cjm.B(index)));
                            }
                            else
                            {
                                p.B(fieldName, new yfB(yIA.nj(cjm.B(index))));
                            }
                        }
                        else if (civ)
                        {
                            if (cjd.ContainsKey(fieldName))
                            {
                                cjd.n(fieldName).Tk(groupDelimiter).Tk(yIA.nj(cjm.B(index)));
                            }
                            else
                            {
                                cjd.B(fieldName, new yfB(yIA.nj(cjm.B(index))));
                            }
                        }
                        else
                        {
                            if (cjc.ContainsKey(fieldName))
                            {
                                cjc.n(fieldName).Tk(groupDelimiter).Tk(yIA.nj(cjm.B(index)));
                            }
                            else
                            {
                                cjc.B(fieldName, new yfB(yIA.nj(cjm.B(index))));
                            }
                        }
                        fieldName = null;
                    }
                    else if (ciw && civ)
                    {
                        fieldName = BuildFieldName("/") + "@" + cjm.W(index);
                        if (ciy && !yIA.nG(cis))
                        {
                            fieldName = cis + ":" + fieldName;
                        }
                    }
                    // Inside an include block, attributes are written into the encoder under the
                    // include path only for XML sources; for JSON, nothing is written for them
                    // there.
                    if (fieldName != null)
                    {
                        if (inIncludePath)
                        {
                            if (sourceFormat.Equals(cih))
                            {
                                WriteIncludeValue(includePathBuffer.ToString() + "@" + cjm.W(index), yIA.nj(cjm.B(index)));
                            }
                        }
                        else
                        {
                            SetValue(PrefixNamespace(fieldName), yIA.nj(cjm.B(index)));
                        }
                    }
                }
            }
            catch (Exception error)
            {
                // Any exception is kept in cii. cix is then cleared, so only text after the most
                // recent start or end tag reaches h.
                cii = error;
            }
            cix.A(0); //clear the accumulated string
        }

        /// <summary>
        /// Handles an element end. It routes the accumulated text the way F routes attributes,
        /// closes an include block, repeat element or parent capture when its element ends, and
        /// then pops the path buffers back to their pushed lengths.
        /// </summary>
        public void h(string namespaceUri, string name, string qualifiedName, bool isEmpty) //FireEndElement
        {
            if (cii != null)
            {
                return;
            }
            string elementPath, includePath, fieldName, suffix;
            yfQ keys;
            string key;
            ydA record;
            int last;
            // Uses the same condition that guards CountRepeatElement in F, keeping N in step with
            // cim.
            if (cja || inIncludePath)
            {
                N--;
            }
            int colon = name.IndexOf(':');
            if (colon > 0)
            {
                name = yfr.u(name, colon + 1);
            }
            // elementPath is read after CountRepeatElement ran, so unlike in F it may end with
            // this element's "[n]". includePath never carries indices.
            elementPath = O.ToString();
            includePath = cin.ToString();
            try
            {
                fieldName = null;
                if (k.ContainsKey(elementPath))
                {
                    fieldName = (string)k.n(elementPath);
                    if (!civ)
                    {
                        if (!cij.ContainsKey(fieldName))
                        {
                            cij.B(fieldName, new yfA<string>());
                        }
                        ((yfA<string>)cij.n(fieldName)).Add(cix.ToString());
                        fieldName = null;
                    }
                }
                else if (r.ContainsKey(includePath))
                {
                    fieldName = (string)r.n(includePath);
                    if (!civ)
                    {
                        if (!cij.ContainsKey(fieldName))
                        {
                            cij.B(fieldName, new yfA<string>());
                        }
                        ((yfA<string>)cij.n(fieldName)).Add(cix.ToString());
                        fieldName = null;
                    }
                }
                else if (cjb.ContainsKey(includePath)) //group values
                {
                    fieldName = (string)cjb.n(includePath);
                    if (L)
                    {
                        if (p.ContainsKey(fieldName))
                        {
                            p.n(fieldName).Tk(groupDelimiter).Tk(cix.ToString());
                        }
                        else
                        {
                            p.B(fieldName, new yfB(cix.ToString()));
                        }
                    }
                    else if (civ)
                    {
                        if (cjd.ContainsKey(fieldName))
                        {
                            cjd.n(fieldName).Tk(groupDelimiter).Tk(cix.ToString());
                        }
                        else
                        {
                            cjd.B(fieldName, new yfB(cix.ToString()));
                        }
                    }
                    else
                    {
                        if (cjc.ContainsKey(fieldName))
                        {
                            cjc.n(fieldName).Tk(groupDelimiter).Tk(cix.ToString());
                        }
                        else
                        {
                            cjc.B(fieldName, new yfB(cix.ToString()));
                        }
                    }
                    fieldName = null;
                }
                else if (L && k.ContainsKey(includePath))
                {
                    fieldName = (string)k.n(includePath);
                }
                else if (ciw && civ)
                {
                    // When the element has text and a repeat index and repeats are indexed, the
                    // trailing "_n" suffix is removed so every repeat uses the same field name; for
                    // example "Item_2" with index 2 becomes "Item".
                    fieldName = BuildFieldName("/");
                    // ciu is the index from the latest start tag, which is this element's own when
                    // no child started inside it. The suffix is cut only when cja added indexes
                    // and the element has text.
                    if (cix.B() > 0 && cja)
                    {
                        suffix = "_" + yIA.nv(ciu);
                        if (ciu > 0)
                        {
                            fieldName = yfr.i(fieldName, 0, fieldName.Length - suffix.Length);
                        }
                    }
                    if (ciy && !yIA.nG(cis))
                    {
                        fieldName = cis + ":" + fieldName;
                    }
                }

                if (inIncludePath) //include element path processing
                {
                    WriteIncludeValue(includePathBuffer.ToString(), cix.ToString());
                }
                else if (fieldName != null)
                {
                    SetValue(PrefixNamespace(fieldName), cix.ToString());
                    // After each value set here, the unprefixed field name is also stored under a
                    // fixed attribute, in the record that SetValue picks.
                    SetValue("xml:repeatElementOrder", fieldName);
                }

                // End of a repeat occurrence. Joined repeat group values are flushed into the
                // current record and repeat mode ends. Either yIA.WW is called with x and each
                // stacked parent record, which is then queued, or x itself is queued. x is then
                // replaced by a new record from K.
                if (elementPath.Equals(ciq)) //end of repeat element
                {
                    if (c())
                    {
                        cjd = ywv.K(cjd);
                    }
                    keys = cjd.o();
                    while (keys.gb())
                    {
                        key = (string)keys.gM();
                        SetValue(key, cjd.n(key).ToString());
                    }
                    cjd.Clear();
                    civ = false;
                    if (i.u() > 0)
                    {
                        yfI<ydA> parents = i.i();
                        try
                        {
                            while (parents.MoveNext())
                            {
                                record = parents.get_Current();
                                yIA.WW(x, record, false);
                                g.Add(record);
                            }
                        }
                        finally
                        {
                            if (parents != null)
                            {
                                ((IDisposable)parents).Dispose();
                            }
                        }
                        i = new yfP<ydA>();
                    }
                    else if (yIA.nG(e) || !(ciq + "/*").Equals(e))
                    {
                        g.Add(x);
                    }
                    x = K(cjl, x);
                    if (!yIA.nG(e))
                    {
                        ciq = yfr.i(e, 0, e.Length - 2);
                    }
                }
                else if (includePath.Equals(cir)) //end of parent element
                {
                    if (c())
                    {
                        p = ywv.K(p);
                    }
                    keys = p.o();
                    while (keys.gb())
                    {
                        key = (string)keys.gM();
                        SetValue(key, p.n(key).ToString());
                    }
                    p.Clear();
                    L = false;
                    i.Add(D);
                    D = K(cjl, D);
                }
            }
            catch (Exception error)
            {
                cii = error;
            }

            // This balance check runs outside the try, even after an error. If the last segment of
            // cin is not the ending name, cii gets an unbalanced-tag error.
            last = cip.c() - 1;
            if (yfr.i(cin, cip.K(last) + 1).Equals(name)) //shift off last tag
            {
                cin.A(cip.K(last));
                cip.l(last);
            }
            else
            {
                cii = new ygA("RSBXmlBaseFireEndElement", "Unbalanced element tag: " + name);
            }

            // O, K and the include buffer are cut back to their pushed lengths without a name
            // check, which also drops any "[n]" that CountRepeatElement added.
            last = cio.c() - 1;
            O.A(cio.K(last));
            cio.l(last);
            last = b.c() - 1;
            K.A(b.K(last));
            b.l(last);
            if (inIncludePath)
            {
                last = I.c() - 1;
                if (last >= 0)
                {
                    includePathBuffer.A(I.K(last));
                    I.l(last);
                }
            }
            cis = "";
            cix.A(0); //clear the accumulated string
        }

        /// <summary>
        /// Unlike RF, data chunks are appended as given, without yIA.nj.
        /// </summary>
        public void VU(string name, string data) //FireData
        {
            if (cii != null)
            {
                return;
            }
            cix.Tk(data); //accumulate chunks if any
        }

        public void RS(string text)
        {
        }

        public void Vw(int kind, string text)
        {
        }

        public void VN(string name, string[] values)
        {
        }

        public void RM(string text)
        {
        }

        public void Rb(string text)
        {
        }

        public void Rk(string text)
        {
        }

        public void VJ(string name, string text)
        {
        }

        public void RD(string text)
        {
        }

        /// <summary>
        /// Returns the base value lists themselves rather than a copy, so a caller's changes affect
        /// this instance's state.
        /// </summary>
        public yfd<string, yfA<string>> Y()
        {
            yfd<string, yfA<string>> values = cij;
            return values;
        }

        /// <summary>
        /// Writes into the parent record D while L is set, and into x otherwise. When c() holds,
        /// each '@'-separated part goes through yIA.nQ on its own, so "tags_tag@id" becomes
        /// nQ("tags_tag") + "@" + nQ("id"). A name starting with '@' is passed whole, because the
        /// check needs an '@' after position 0.
        /// </summary>
        private void SetValue(string name, string value)
        {
            ydA record = x;
            if (L)
            {
                record = D;
            }
            if (c())
            {
                if (name.IndexOf('@') > 0)
                {
                    string[] parts = yIA.kc(name, "@");
                    yfB builder = new yfB();
                    for (int index = 0; index < parts.Length; index++)
                    {
                        builder.Tk(yIA.nQ(parts[index]));
                        if (index < parts.Length - 1)
                        {
                            builder.Tk("@");
                        }
                    }
                    name = builder.ToString();
                }
                else
                {
                    name = yIA.nQ(name);
                }
            }
            record.IT(name, value);
        }

        /// <summary>
        /// Writes one piece of an include block into the encoder. When the ending element is the
        /// include root itself, it stores the encoder's text under the mapped field and closes the
        /// block.
        /// </summary>
        private void WriteIncludeValue(string path, string value)
        {
            //remove the grouping notation of the first element
            int bracket = path.IndexOf('[', 1);
            int slash = path.IndexOf('/', 1);
            int at = path.IndexOf('@', 1);
            // The searches start at 1 to skip the leading slash. "/item[2]/name" gives
            // "/item/name", "/item[2]@id" gives "/item@id" and "/item[2]" gives "/item". An index
            // on a later step stays: "/item[2]/tag[1]" gives "/item/tag[1]".
            if (bracket > 0 && (slash < 0 || bracket < slash))
            {
                if (at > 0 && slash < 0)
                {
                    path = yfr.i(path, 0, bracket) + yfr.u(path, at);
                }
                else
                {
                    path = yfr.i(path, 0, bracket) + (slash > 0 ? yfr.u(path, slash) : "");
                }
            }

            if (sourceFormat.Equals(cih))
            {
                xmlEncoder.Q(path, value);
            }
            else if (sourceFormat.Equals(A))
            {
                jsonEncoder.s(path, value);
            }

            string includePath = cin.ToString();
            string elementIncludePath = K.ToString();
            // h writes before popping cin, so cin still names the ending element. The block
            // therefore closes only on a non-attribute write for the include root itself, and only
            // in repeat mode.
            if (civ && (includePathMap.ContainsKey(includePath) || includePathMap.ContainsKey(elementIncludePath)) && at < 0)
            {
                if (sourceFormat.Equals(cih))
                {
                    if (includePathMap.ContainsKey(includePath))
                    {
                        SetValue((string)includePathMap.n(includePath), xmlEncoder.ToString());
                    }
                    else
                    {
                        SetValue((string)includePathMap.n(elementIncludePath), xmlEncoder.ToString());
                    }
                }
                else if (sourceFormat.Equals(A))
                {
                    if (includePathMap.ContainsKey(includePath))
                    {
                        SetValue((string)includePathMap.n(includePath), jsonEncoder.ToString());
                    }
                    else
                    {
                        SetValue((string)includePathMap.n(elementIncludePath), jsonEncoder.ToString());
                    }
                }

                inIncludePath = false;
            }
        }
    }
}
