using System;
using System.Web;
using System.Collections;

using System.Security.Cryptography;

namespace welleFen
{
    /// <summary>
    /// Item holding its attributes in a hashtable based or a vector based
    /// store, together with attribute nodes and a list of child items.
    /// </summary>
    class CyC
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CyC"/> class.
        /// </summary>
        public CyC()
            : this("anonymous", false)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CyC"/> class.
        /// </summary>
        /// <param name="iname">the name of the item.</param>
        public CyC(string iname)
            : this(iname, false)
        {
        }

        private bool hashBased = true; // true for hashtable based item
        private CpV hashAttrs = null;
        private Cpd vectorAttrs = null;

        private bool busy = false;
        private Cid children = null;

        /// <summary>
        /// Item Name.
        /// </summary>
        public string bjt = null; // public for quick access

        private Cmw attrNodes = null;

        /// <summary>
        /// Initializes a new instance of the <see cref="CyC"/> class.
        /// </summary>
        /// <param name="iname">Item name.</param>
        /// <param name="isvector">
        /// Indicates whether the item attributes are indexed.
        /// </param>
        public CyC(String iname, bool isvector)
        {
            bjt = iname;
            if (hashBased)
                hashAttrs = new CpV(isvector);
            else
                vectorAttrs = new Cpd(isvector);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CyC"/> class.
        /// </summary>
        /// <param name="iname">Item name.</param>
        /// <param name="v">Attribute store used by the item.</param>
        public CyC(String iname, CpV v)
        {
            this.bjt = iname;
            this.hashBased = true;
            this.hashAttrs = v;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CyC"/> class.
        /// </summary>
        /// <param name="iname">Item name.</param>
        /// <param name="v">Attribute store used by the item.</param>
        public CyC(String iname, Cpd v)
        {
            this.bjt = iname;
            this.hashBased = false;
            this.vectorAttrs = v;
        }

        /// <summary>
        /// Gets a copy of the object.
        /// </summary>
        /// <param name="it">The item to copy.</param>
        /// <param name="childs">if set to <c>true</c> [childs].</param>
        /// <returns>A copy of the object.</returns>
        public static CyC e(CyC it, bool childs)
        {
            CyC newit = null;
            if (it.hashBased)
            {
                newit = new CyC(it.bjt, CpV.r(it.hashAttrs));
            }
            else
            {
                newit = new CyC(it.bjt, Cpd.W(it.vectorAttrs));
            }

            if (childs)
            {
                if (it.children != null)
                {
                    newit.children = new Cid();
                    for (int x = 0; x < it.children.b(); x++)
                    {
                        CyC child = (CyC)it.children.D(x);
                        newit.children.Add(child);
                    }
                }
            }

            if (it.attrNodes != null)
            {
                Cis hi = CUN.AF(it.attrNodes);
                while (hi.Vk())
                {
                    string a = (string)hi.pz();
                    newit.Yk(a, (string)it.attrNodes.j(a));
                }
            }

            newit.o(it.C());

            return newit;
        }

        /// <summary>
        /// Gets the copy of object.
        /// </summary>
        /// <param name="it">The item.</param>
        /// <param name="childs">if set to <c>true</c> [childs].</param>
        /// <returns>The copy of the object.</returns>
        public static CyC x(CyC it, bool childs)
        {
            CyC newit = null;
            if (it.hashBased)
            {
                CpV arrayi = new CpV(it.H());
                try
                {
                    arrayi.W(it.P());
                }
                catch (CRt) { }

                newit = new CyC(it.bjt, arrayi);
            }
            else
            {
                Cpd ni = new Cpd(it.H());
                ni.D(it.vectorAttrs.e());
                ni.M(it.vectorAttrs.b());
                newit = new CyC(it.bjt, ni);
            }

            if (childs)
            {
                newit.children = it.children;
            }
            newit.o(it.C());

            return newit;
        }

        /// <summary>
        /// Creates a new item holding the attributes that match the given name.
        /// </summary>
        /// <param name="name">the attribute name pattern.</param>
        /// <param name="checkchildren">if set to <c>true</c> [checkchildren].</param>
        /// <returns>the new item.</returns>
        public virtual CyC wi(string name, bool checkchildren)
        {
            bool indexed = hashBased ? hashAttrs.T() : vectorAttrs.g();
            CyC newit = new CyC(bjt, indexed);
            Cid names = wA(name, checkchildren);
            for (int x = 0; x < names.b(); x++)
            {
                string n = (string)names.D(x);
                if (hashBased)
                {
                    newit.wz(n, new Cid((ICollection)wG(n, checkchildren)));
                }
                else
                {
                    newit.wO(n, wE(n, checkchildren));
                }
            }
            return newit;
        }

        /// <summary>
        /// Gets whether the item attributes are indexed.
        /// </summary>
        public bool H()
        {
            bool b = hashBased ? hashAttrs.T() : vectorAttrs.g();
            return b;
        }

        /// <summary>
        /// Sets whether the item attributes are indexed.
        /// </summary>
        public void I(bool b)
        {
            if (hashBased)
            {
                hashAttrs.e(b);
            }
            else
            {
                vectorAttrs.o(b);
            }
        }

        /// <summary>
        /// Adds a child item unless it is already present.
        /// </summary>
        /// <param name="item">the child item.</param>
        public virtual void VR(CyC item)
        {
            if (children == null)
            {
                children = new Cid();
            }

            for (int x = 0; x < children.b(); x++)
            {
                CyC child = (CyC)children.n(x);
                if ((object)child == (object)item)
                {
                    return;
                }
            }

            children.Add(item);
        }

        /// <summary>
        /// Gets the child items available for this item.
        /// </summary>
        public virtual Cid e()
        {
            if (children == null)
            {
                children = new Cid();
            }
            return children;
        }

        /// <summary>
        /// Sets the child items of this item.
        /// </summary>
        public virtual void s(Cid v)
        {
            this.children = v;
        }

        /// <summary>
        /// Removes all child items.
        /// </summary>
        public virtual void pm()
        {
            if (children != null)
            {
                children.Clear();
            }
        }

        /// <summary>
        /// Appends a value to an attribute.
        /// </summary>
        /// <param name="name">Name of the attribute.</param>
        /// <param name="value">Value to be appended.</param>
        public virtual void wm(string name, string value)
        {
            if (hashBased)
            {
                hashAttrs.W(name, value);
            }
            else
            {
                vectorAttrs.x(name, value);
            }
        }

        /// <summary>
        /// Clears the attributes that match the given name, or all of them.
        /// </summary>
        /// <param name="name">Name of the attribute.</param>
        public virtual void VX(string name)
        {
            Cid names = null;
            if (!(name == null || name.Equals("*") || name.Equals("*:*")))
            {
                names = wA(name, false);
            }

            if (hashBased)
            {
                hashAttrs.P(names);
            }
            else
            {
                vectorAttrs.j(names);
            }
        }

        /// <summary>
        /// Gets the attribute hash of the item.
        /// </summary>
        public Cmw P()
        {
            if (hashBased)
            {
                return hashAttrs.K();
            }
            else
            {
                throw new CRt("mirorelVectorItem", "The attribute hash is not available for the Vector items.");
            }
        }

        /// <summary>
        /// Gets the external attributes of the item.
        /// </summary>
        public Cid C()
        {
            if (hashBased)
            {
                return hashAttrs.C();
            }
            else
            {
                return vectorAttrs.H();
            }
        }

        /// <summary>
        /// Adds an external attribute to the item.
        /// </summary>
        public void W(string name)
        {
            Cid v = this.C();
            v.Add(name);
        }

        /// <summary>
        /// Sets the external attributes of the item.
        /// </summary>
        public void o(Cid v)
        {
            if (hashBased)
            {
                hashAttrs.T(v);
            }
            else
            {
                vectorAttrs.T(v);
            }
        }

        /// <summary>
        /// Copies the attributes (including external attributes) and
        /// child items from the corresponding item.
        /// </summary>
        /// <param name="fromi">item to be copied.</param>
        /// <param name="childs">if set to <c>true</c> [childs].</param>
        /// <returns></returns>
        public virtual void wN(CyC fromi, bool childs)
        {
            if (hashBased)
                hashAttrs.g(fromi.hashAttrs);
            else
                vectorAttrs.a(fromi.vectorAttrs);

            if (childs)
            {
                if (fromi.children != null)
                {
                    if (this.children == null)
                        this.children = new Cid();

                    for (int x = 0; x < fromi.children.b(); x++)
                    {
                        CyC child = (CyC)fromi.children.D(x);
                        this.children.Add(child);
                    }
                }
            }
        }

        /// <summary>
        /// Gets the index of the given attribute.
        /// </summary>
        /// <param name="n">the attribute name.</param>
        /// <returns>the index of the given attribute.</returns>
        public int a(String n)
        {
            int i = 0;

            if (hashBased)
            {
                throw new CRt("mirorelHashItem", "Using a key index is not applicable for a hashtable based item.");
            }

            i = vectorAttrs.n(n);

            return i;
        }

        /// <summary>
        /// Gets the value of an attribute.
        /// </summary>
        /// <param name="name">the attribute name.</param>
        /// <returns>the value of the attribute.</returns>
        public string M(String name)
        {
            string r = this.wE(name, true);
            return r;
        }

        /// <summary>
        /// Gets the value of the attribute.
        /// </summary>
        /// <param name="name">Attribute name.</param>
        /// <param name="requirechildren">if set to <c>true</c> [requirechildren].</param>
        /// <returns>The value of the attribute.</returns>
        public virtual string wE(string name, bool requirechildren)
        {
            CUB q = null;

            if (hashBased)
            {
                q = CUN.o(name, hashAttrs.T());
            }
            else
            {
                q = new CUB();
                q.t = name;
            }
            if (q == null)
            {
                return null;
            }

            return wE(q, requirechildren);
        }

        /// <summary>
        /// Gets the string value of an attribute.
        /// </summary>
        /// <param name="q">The parsed attribute name.</param>
        /// <param name="requirechildren">if set to <c>true</c> [requirechildren].</param>
        /// <returns>The value of the specified attribute, NULL if it outside of the
        /// attribute range.</returns>
        public virtual string wE(CUB q, bool requirechildren)
        {
            string rs = null;
            Cid vs = null;

            if (q.v)
            {
                Cmw hs = new Cmw();
                collect(q, hs, requirechildren);
                rs = "" + hs.P();
                return rs;
            }
            else if (q.w == null)
            {
                vs = wG(q.t, requirechildren);
            }
            else
            {
                vs = wG(q.w + ":" + q.t, requirechildren);
            }

            if (vs != null)
            {
                if (q.g)
                    if (q.Q == -1)
                    {
                        rs = "" + vs.b();
                    }
                    else
                    {
                        if (vs.b() >= q.Q)
                        {
                            rs = (string)vs.D(q.Q - 1);
                        }
                    }
                else
                {
                    if (vs.b() > 1)
                    {
                        throw new CRt("mirorel:item", "More than one value is available for the attribute '" +
                            q.t + "'. Please be explicit by using a name of the form attrname#1.");
                    }
                    else if (vs.b() == 1)
                    {
                        rs = (string)vs.D(0);
                    }
                }
            }

            return rs;
        }

        /// <summary>
        /// Gets the indexed value of the given attribute name. This method
        /// searches all child objects and returns the value at the given
        /// one based index.
        /// </summary>
        /// <param name="name">Attribute name.</param>
        /// <param name="index">Index of the value to be retrieved.</param>
        /// <returns>The indexed value of the attribute.</returns>
        public string u(String name, int index)
        {
            string r = this.fh(name, true, index);
            return r;
        }


        /// <summary>
        /// Gets The indexed value  of the given attribute name.
        /// </summary>
        /// <param name="name">Attribute name.</param>
        /// <param name="requirechildren">if set to <c>true</c> [requirechildren].</param>
        /// <param name="index">Index of the value to be retrieved.</param>
        /// <returns>The indexed value  of the given attribute name.</returns>
        public virtual string fh(string name, bool requirechildren, int index)
        {
            string rs = null;
            Cid vs = null;

            if (index == 0)
            {
                throw new CRt("mirorel:item", "Attribute value index cannot be 0. Attribute value index start from 1.");
            }

            bool bv = hashBased ? hashAttrs.T() : vectorAttrs.g();

            CUB q = CUN.o(name, bv);


            if (hashBased)
            {
                if (q == null || q.g || q.v)
                {
                    throw new CRt("mirorel:item", "Invalid attribute name: '" + name + "'.");
                }
                else if (q.w == null)
                {
                    vs = wG(q.t, requirechildren);
                }
                else
                {
                    vs = wG(q.w + ":" + q.t, requirechildren);
                }
            }
            else
            {
                vs = wG(q.K, requirechildren);
            }

            if (vs != null && vs.b() >= index)
            {
                rs = (string)vs.D(index - 1);
            }

            return rs;
        }

        // Get Accessors

        /// <summary>
        /// Gets the value of the indexed attribute.
        /// </summary>
        /// <param name="i">Index of the attribute.</param>
        /// <returns>The value of the indexed attribute.</returns>
        public virtual string C(int i)
        {
            string rs = null;

            if (hashBased)
            {
                throw new CRt("mirorelHashItem", "Using an index is not applicable for a hashtable based item.");
            }

            if (i < 0 || i >= vectorAttrs.b().b())
                return null;

            object v = vectorAttrs.H(i);

            if (v is Cid)
            {
                throw new CRt("mirorel:item", "More than one value is available for the attribute at index '" +
                    i + "'. Please be explicit by using the getAttr(index, arrayIndex) method.");

            }
            else if (v is string)
            {
                rs = (string)v;
            }
            else if (v == null)
            {
                rs = null;
            }
            else
            {
                throw new CRt("rsbgetAttrCount", "Object type returned by getValue is not supported:" +
                    vectorAttrs.H(i).GetType().Name);
            }

            return rs;
        }

        /// <summary>
        /// Gets the value of the indexed attribute.
        /// </summary>
        /// <param name="i">Index of the attribute.</param>
        /// <param name="acount">If the value is an array, arry index of the
        /// attribute value.</param>
        /// <returns>The value of the indexed attribute.</returns>
        public virtual string wE(int i, int acount)
        {
            string rs = null;

            if (hashBased)
            {
                throw new CRt("mirorelHashItem", "Using an index is not applicable for a hashtable based item.");
            }

            rs = vectorAttrs.K(i, acount);

            return rs;
        }

        /// <summary>
        /// Gets the size of the attribute value.
        /// </summary>
        /// <param name="name">Name of the attribute.</param>
        /// <returns>The size of the attribute value.</returns>
        public int r(String name)
        {
            int cnt = wQ(name, true);
            return cnt;
        }

        /// <summary>
        /// Gets the count of the given attribute.
        /// </summary>
        /// <param name="name">the attribute name.</param>
        /// <param name="checkchildren">if set to <c>true</c> [checkchildren].</param>
        /// <returns>the count of the given attribute.</returns>
        public virtual int wQ(String name, bool checkchildren)
        {
            int rs = 0;
            Cid vs = null;

            bool bv = hashBased ? hashAttrs.T() : vectorAttrs.g();

            CUB q = CUN.o(name, bv);
            if (q == null || q.v)
            {
                throw new CRt("mirorel:item", "Invalid attribute name: '" + name + "'.");
            }
            else if (q.w == null)
            {
                vs = wG(q.t, checkchildren);
            }
            else
            {
                vs = wG(q.w + ":" + q.t, checkchildren);
            }

            if (vs != null)
            {

                if (q.g && (vs.b() >= q.Q))
                {
                    rs = 1;
                }
                else
                {
                    rs = vs.b();
                }
            }
            return rs;
        }

        /// <summary>
        /// Gets the count of the indexed attribute.
        /// </summary>
        /// <param name="i">Index of the attribute.</param>
        /// <returns>The count of the indexed attribute.</returns>
        public virtual int x(int i)
        {
            int rs = 0;

            if (hashBased)
            {
                throw new CRt("mirorelHashItem", "Using an index is not applicable for a hashtable based item.");
            }

            if (i < 0 || i >= vectorAttrs.b().b())
                return 0;

            object v = vectorAttrs.H(i);

            if (v is Cid)
            {
                rs = ((Cid)v).b();
            }
            else if (v is string)
            {
                rs = 1;
            }
            else if (v == null)
            {
                rs = 0;
            }
            else
            {
                throw new CRt("rsbgetAttrCount", "Object type returned by getValue is not supported:" +
                    vectorAttrs.H(i).GetType().Name);
            }
            return rs;
        }

        /// <summary>
        /// Gets the all values of an attribute in Vector.
        /// </summary>
        /// <param name="name">the attribute name.</param>
        /// <param name="checkchildren">if set to <c>true</c> [checkchildren].</param>
        /// <returns>the all values of an attribute in Vector.</returns>
        public virtual Cid wG(string name, bool checkchildren)
        {
            Cid rs = null;

            if (busy)
            {
                return null;
            }

            busy = true;

            if (hashBased)
            {
                rs = hashAttrs.y(name);
            }
            else
            {
#pragma warning disable 1591
                rs = this.vectorAttrs.x(name);
#pragma warning restore 1591
            }

            if (rs == null && checkchildren && children != null)
            {
                for (int x = 0; x < children.b(); x++)
                {
                    CyC child = (CyC)children.D(x);
                    rs = child.wG(name, checkchildren);
                    if (rs != null)
                        break;
                }
            }

            busy = false;

            return rs;
        }

        /// <summary>
        /// Gets the value all values of an attribute; an alternative of
        /// <see cref="wG"/>.
        /// </summary>
        /// <param name="name">the attribute name.</param>
        /// <param name="checkchildren">if set to <c>true</c> [checkchildren].</param>
        /// <returns>the value all values of an attribute.</returns>
        public virtual string wd(String name, bool checkchildren)
        {
            Cid ag = wG(name, checkchildren);
            if (ag == null || ag.b() < 1)
            {
                return null;
            }
            return (string)ag.D(0);
        }

        /// <summary>
        /// Gets the child items available for this item.
        /// </summary>
        /// <returns>the child items available for this item.</returns>
        public virtual Cid pN()
        {
            if (children == null)
            {
                children = new Cid();
            }
            return children;
        }

        /// <summary>
        /// Gets the value of an attribute in <see cref="Cid"/>.
        /// </summary>
        /// <param name="name">Name of the attribute.</param>
        /// <returns>the value of an attribute in <see cref="Cid"/>.</returns>
        public Cid P(string name)
        {
            Cid rs = wA(name, true);
            return rs;
        }

        // wildcard, 
        private void collect(CUB q, Cmw r, bool requirechildren)
        {
            if (busy)
            {
                return;
            }

            busy = true;

            if (hashBased)
            {
                hashAttrs.g(q, r, requirechildren);
            }
            else
            {
                vectorAttrs.g(q, r, requirechildren);
            }

            if (requirechildren && children != null)
            {
                for (int x = 0; x < children.b(); x++)
                {
                    CyC child = (CyC)children.D(x);
                    child.collect(q, r, requirechildren);
                }
            }

            busy = false;
        }

        /// <summary>
        /// Gets the value of an attribute.
        /// </summary>
        /// <param name="name">Name of the attribute.</param>
        /// <param name="checkchildren">if set to <c>true</c> [checkchildren].</param>
        /// <returns>the value of an attribute.</returns>
        public virtual Cid wA(string name, bool checkchildren)
        {
            Cid rs = null;
            CUB q = null;
            if (name == null)
            {
                name = "*:*";
            }

            Cmw br = new Cmw();

            bool bv = hashBased ? hashAttrs.T() : vectorAttrs.g();
            q = CUN.o(name, bv);

            if (q == null)
            {
                rs = new Cid(); // empty list
                return rs;
            }

            collect(q, br, checkchildren);

            // now convert br to an Cid:
            rs = new Cid();
            Cis hi = CUN.AF(br);
            while (hi.Vk())
            {
                rs.Add(hi.pz());
            }
            return rs;
        }

        #region Setters

        /// <summary>
        /// Sets the value of an attribute.
        /// </summary>
        /// <param name="name">Name of the attribute.</param>
        /// <param name="value">Value to be set.</param>
        public virtual bool wl(string name, string value)
        {
            try
            {
                return assign(name, value, true);
            }
            catch (CRt) { }
            return false;
        }

        /// <summary>
        /// Sets the value of an attribute.
        /// </summary>
        /// <param name="name">Name of the attribute.</param>
        /// <param name="value">Value to be set.</param>
        public virtual void wO(String name, String value)
        {
            assign(name, value, false);
        }

        /// <summary>
        /// Sets the value of the attribute.
        /// </summary>
        /// <param name="name">Name of the attribute.</param>
        /// <param name="value">Value of the attribute in <see cref="Cid"/>.
        /// </param>
        public void r(string name, Cid value)
        {
            if (hashBased)
            {
                CUB q = CUN.o(name, hashAttrs.T());
                if (q == null || q.g || q.v)
                {
                    throw new CRt("mirorel:item", "Invalid attribute name: '" + name + "'.");
                }
                wz(q.K, value);
            }
            else
            {
                wz(name, value);
            }
        }

        private bool assign(string name, String s, bool iterate)
        {
            if (hashBased)
            {
                return hashAttrs.j(name, s, iterate);
            }
            else
            {
                return vectorAttrs.j(name, s, iterate);
            }
        }

        /// <summary>
        /// Sets the child items available for this item.
        /// </summary>
        /// <param name="v">Child items to be set for this item.</param>
        public virtual void VS(Cid v)
        {
            this.children = v;
        }

        /// <summary>
        /// Sets the value of an attribute.
        /// </summary>
        /// <param name="name">Name of the attribute.</param>
        /// <param name="value">Value to be set.</param>
        public virtual void wz(string name, string value)
        {
            if (hashBased)
            {
                hashAttrs.YU(name, value);
            }
            else
            {
                vectorAttrs.M(name, value);
            }
        }

        /// <summary>
        /// An alternative of <see cref="wz(string, string)"/>.
        /// </summary>
        /// <param name="name">Name of the attribute.</param>
        /// <param name="value">Value to be set.</param>
        public virtual void a(string name, string value)
        {
            if (hashBased)
            {
                hashAttrs.YU(name, value);
            }
        }

        /// <summary>
        /// Sets the value of the attribute.
        /// </summary>
        /// <param name="name">Name of the attribute.</param>
        /// <param name="value">Value to be set.</param>
        public virtual void wz(string name, Cid value)
        {
            if (hashBased)
            {
                hashAttrs.YU(name, value);
            }
            else
            {
                vectorAttrs.H(name, value);
            }
        }

        /// <summary>
        /// Sets the attributes in <see cref="Cmw"/>.
        /// </summary>
        /// <param name="hs">Attributes to be set.</param>
        public void v(Cmw hs)
        {
            if (hashBased)
            {
                hashAttrs.W(hs);
            }
            else
            {
                throw new CRt("mirorelVectorItem", "Hashes are not supported in vector based items.");
            }
        }

        /// <summary>
        /// Returns a <see cref="System.String" /> that represents
        /// this <see cref="CyC"/>.
        /// </summary>
        /// <returns>A <see cref="System.String" /> that represents
        /// this <see cref="CyC"/>.</returns>
        public override string ToString()
        {
            if (hashBased)
            {
                return hashAttrs.ToString();
            }
            else
            {
                return vectorAttrs.ToString();
            }
        }
        #endregion

        #region ChangeModels

        /// <summary>
        /// Switches the item between hashtable based and vector based storage;
        /// switching clears the attributes.
        /// </summary>
        public void u(bool b)
        {
            if (hashBased == b)
            {
                hashBased = !b;
                if (hashBased)
                {
                    hashAttrs = new CpV(false);
                    vectorAttrs = null;
                }
                else
                {
                    hashAttrs = null;
                    vectorAttrs = new Cpd(false);
                }
            }
        }

        #endregion

        #region OtherModelApis

        /// <summary>
        /// Gets the key index of the hashitem.
        /// </summary>
        /// <returns></returns>
        public Cmw v()
        {
            if (hashBased)
            {
                throw new CRt("mirorelHashItem", "Getting key index is not applicable for a hashtable based item.");
            }

            return vectorAttrs.e();
        }

        /// <summary>
        /// Sets the key index of the hashitem.
        /// </summary>
        public void Z(Cmw b)
        {
            if (hashBased)
            {
                throw new CRt("mirorelHashItem", "Setting key index is not applicable for a hashtable based item.");
            }

            vectorAttrs.D(b);
        }

        /// <summary>
        /// Returns true if the item is a Vector based item
        /// and false if the item is a Hashtable based item.
        /// </summary>
        public bool y()
        {
            bool b = !hashBased;
            return b;
        }

        /// <summary>
        /// Gets the values of the hashitem.
        /// </summary>
        public Cid M()
        {
            if (hashBased)
            {
                throw new CRt("mirorelHashItem", "Getting values is not applicable for a hashtable based item.");
            }

            return vectorAttrs.b();
        }

        /// <summary>
        /// Sets the values of the hashitem.
        /// </summary>
        public void tN(Cid b)
        {
            if (hashBased)
            {
                throw new CRt("mirorelHashItem", "Setting values is not applicable for a hashtable based item.");
            }

            vectorAttrs.M(b);
        }

        public bool F()
        {
            bool b = hashBased;
            return b;
        }

        #endregion

        #region Attribute Node APIs

        /// <summary>
        /// Gets the value of the specified attribute node.
        /// </summary>
        /// <param name="name">The 'name' expression of the attribute
        /// node.</param>
        /// <returns>the value of the attribute node.</returns>
        public virtual string VB(string name)
        {
            string q = null;
            if ((q = CUN.AA(name)) == null)
            {
                return null;
            }

            if (attrNodes == null)
            {
                return null;
            }

            return (string)attrNodes.j(q);
        }

        /// <summary>
        /// Gets the attribute node added to the item; if the attributes does not
        /// exist returns an empty attribute hash.
        /// </summary>
        /// <returns>The attribute node added to the item.</returns>
        public virtual Cmw pE()
        {
            if (attrNodes == null)
            {
                attrNodes = new Cmw();
            }
            return attrNodes;
        }

        /// <summary>
        /// Puts a value to the attribute node.
        /// </summary>
        /// <param name="name">The 'name' expression of the attribute
        /// node.</param>
        /// <param name="value">The attribute node value.</param>
        public virtual void Yk(string name, string value)
        {
            string q = null;
            if (!(CUN.g(name) || CUN.g(value) || (q = CUN.AA(name)) == null))
            {

                if (attrNodes == null)
                {
                    attrNodes = new Cmw();
                }

                attrNodes.b(q, value);
            }
        }

        public virtual void Yf(string name, string value)
        {
            string q = null;
            string v = null;
            if (!(attrNodes == null || CUN.g(name) || CUN.g(value) || (q = CUN.AA(name)) == null))
            {
                v = (string)attrNodes.j(q);

                if (v != null && v.Equals(value))
                {
                    attrNodes.F(q);
                }
            }
        }

        #endregion
    }

#pragma warning restore 1591

}
