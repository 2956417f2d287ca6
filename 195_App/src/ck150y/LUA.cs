/*
 * Holds named attribute values for one item in either a vector store (Lqq) or a hash store (LqE),
 * selected by m_bVector, together with a list of child items and a separate table of extra
 * attributes. Nearly every method branches on m_bVector and forwards to whichever store is active,
 * and members that only one store supports throw LUV in the other mode. Name lookups parse the
 * name into LsR tokens with LsL.e and read values through wp, which can fall back to the children.
 * A reentrancy flag stops recursion when the child graph loops back to an item. J, L and wt build
 * new items from an existing one, each sharing or rebuilding different parts.
 */
using System;
using System.Collections;

namespace ck150y {
  // ********************************** RSBVECTORITEM ***************************************

    internal class LUA {
        /// <summary>
        /// Both shorter constructors chain to the (name, useIndex) form; the parameterless one uses
        /// the name "anonymous", and both turn the index off.
        /// </summary>
        public LUA() : this("anonymous", false) {}
        public LUA(string name) : this(name, false) {}

        /// <summary>
        /// True selects the vector store and false the hash store; qm sets the other store's field
        /// to null when it switches modes.
        /// </summary>
        private bool m_bVector = true;
        private Lqq m_oVectorData = null;
        private LqE m_oHashData = null;
        /// <summary>
        /// Set for the duration of wp and CollectAttrNames. If a child chain leads back to this
        /// item, the nested call sees the flag already set and contributes nothing, so the
        /// recursion ends.
        /// </summary>
        private bool m_oReentrancyFilter = false;
        /// <summary>
        /// Created lazily by EZ, L, Et and wr; it may hold the same list object as another item
        /// after L or I.
        /// </summary>
        private LVE m_oChildren = null;
        /// <summary>
        /// The item's name, passed to the constructors and carried into every item that J, L and wt
        /// produce.
        /// </summary>
        public string blt = null;
        /// <summary>
        /// A table separate from both stores, created on first use by wf or EB. Its keys are names
        /// after mapping by LsL.jI.
        /// </summary>
        private LVG m_oRSBAttrHash = null;

        // Construct
        public LUA(string name, bool useIndex) {
            blt = name;
            // The field initializer has already set m_bVector to true when this body runs, so this
            // constructor creates the vector store; qm or the LqE constructor produces a
            // hash-based item.
            if (m_bVector) {
                m_oVectorData = new Lqq(useIndex);
            }
            else {
                m_oHashData = new LqE(useIndex);                
            }
        }

        // Construct
        public LUA(string name, Lqq vector) {
            blt = name;
            m_bVector = true;
            // The given vector object is adopted by reference; nothing is copied here.
            m_oVectorData = vector;
        }

        // Construct
        public LUA(string name, LqE hashtable) {
            blt = name;
            m_bVector = false;
            m_oHashData = hashtable;
        }

        // Deep clone of an rsbitem
        public static LUA J(LUA item, bool includeChildren) {
            LUA oResult = null;
            if (item.U()) {
                oResult = new LUA(item.blt, Lqq.s(item.m_oVectorData));
            }
            else {
                oResult = new LUA(item.blt, LqE.k(item.m_oHashData));
            }

            if (includeChildren && item.m_oChildren != null) {
                oResult.m_oChildren = new LVE();
                for (int i = 0; i < item.m_oChildren.Q(); i++) {
                    LUA child = (LUA) item.m_oChildren.g(i);
                    oResult.m_oChildren.Add(child);
                }
            }
            if (item.m_oRSBAttrHash != null) {
                // Each key goes back through wf, so it passes through the same LsL.O and LsL.jI
                // checks that were applied when it was first stored.
                LVX iter = LsL.jA(item.m_oRSBAttrHash);
                while(iter.Em()) {
                    string key = (string) iter.EC();
                    oResult.wf(key, (string) item.m_oRSBAttrHash.R(key));
                }
            }

            oResult.s(item.V());
            return oResult;
        }

        // Creates a new rsbitem object based on an existing one. 
        public static LUA L(LUA item, bool includeChildren) {
            LUA oResult = null;
            if (item.U()) {
                // In vector mode, I() cannot throw its mode error, but if A rejects the hash with
                // LUV, the error is swallowed and the result keeps an empty vector.
                Lqq vector = new Lqq(item.J());
                try {
                    vector.A(item.I());
                }
                catch (LUV) {}
                oResult = new LUA(item.blt, vector);
            }
            else {
                LqE hashtable = new LqE(item.J());
                // The hash copy is assembled from the source's key index (x) and its value list
                // (H), the same data that O() and A() expose.
                hashtable.s(item.m_oHashData.x());
                hashtable.GG(item.m_oHashData.H());
                oResult = new LUA(item.blt, hashtable);
            }
            if (includeChildren) {
                // The child list is shared, not copied: adding to or clearing it through either
                // item affects both.
                oResult.m_oChildren = item.m_oChildren;
            }
            oResult.s(item.V());
            return oResult;
        }

        // Clones an rsbitem object.
        public virtual LUA wt(string reqPath, bool includeChildren) {
            bool useIndex = false;
            if (m_bVector) {
                useIndex = m_oVectorData.y();
            } else {
                useIndex = m_oHashData.L();
            }
            LUA clone = new LUA(blt, useIndex);

            LVE coll = wv(reqPath, includeChildren);
            for (int i = 0; i < coll.Q(); i++) {
                string item = (string) coll.g(i);
                if (m_bVector) {
                    clone.wG(item, new LVE( (ICollection) wp(item, includeChildren) ));
                }
                else {
                    clone.wm(item, wd(item, includeChildren));
                }             
            }
            return clone;
        }

        // Returns whether the name/path indecies are used in this item.
        public bool J() {
            bool useIndex = false;
            if (m_bVector) {
                useIndex = m_oVectorData.y();
            } else {
                useIndex = m_oHashData.L();
            }
            return useIndex;
        }

        // Sets whether the name/path indecies are used in this item.
        public void b(bool useIndex) {
            if (m_bVector) {
                m_oVectorData.P(useIndex);
            }
            else {
                m_oHashData.x(useIndex);
            }
        }

        // Adds a child to the item unless it is already present.
        public virtual void EZ(LUA newChild) {
            if (m_oChildren == null) {
                m_oChildren = new LVE();
            }
            for (int i = 0; i < m_oChildren.Q(); i++) {
                LUA oItem = (LUA) m_oChildren.I(i);
                if ( oItem == newChild ) {
                    return;
                }
            }
            m_oChildren.Add(newChild);
        }

        // Returns the list of child items.
        public virtual LVE L() {
            if (m_oChildren == null) {
                m_oChildren = new LVE();
            }
            return m_oChildren;
        }

        // Sets child list .
        public virtual void I(LVE list) {
            m_oChildren = list;
        }

        // Empties the list of child items.
        public virtual void EK() {
            if (m_oChildren != null) {
                m_oChildren.Clear();
            }
        }

        // Adds an attribute name=value pair.
        public virtual void wB(string name, string val) {
            if (m_bVector) {
                m_oVectorData.y(name, val);
            }
            else {                
                m_oHashData.M(name, val);
            }
        }

        // Deletes an attribute.
        public virtual void Xq(string name) {
            // For null, "*" or "*:*" the list stays null and that null is passed to the store. Any
            // other name is expanded by wv to its matching qualified names on this item only,
            // without children.
            LVE list = null;
            if (name != null) {
                if (!(name.Equals("*") || name.Equals("*:*"))) {
                    list = wv(name, false);
                }
            }

            if (m_bVector) {
                m_oVectorData.J(list);
            }
            else {
                m_oHashData.Ga(list);
            }
        }

        // Returns the attribute name=value pairs hash.
        public LVG I() {
            if (m_bVector) {
                return m_oVectorData.Q();
            }
            else {
                throw new LUV("rsbVectorItem", "The attribute hash is not available for the Vector items.");
            }
        }

        // Returns the attribute names as a collection.
        public LVE V() {
            LVE names;
            if (m_bVector) {
                names = m_oVectorData.e();
            } else {
                names = m_oHashData.g();
            }
            return names; 
        }

        // Adds a new key to the key index.
        public void O(string name) {
            LVE names = this.V();
            names.Add(name);
        }

        // Sets the key index.
        public void s(LVE names) {
            if (m_bVector) {
                m_oVectorData.M(names);
            } else {
                m_oHashData.Gq(names);
            }
        }

        // Copies the attributes (and optionally the children) of the provided item into this item.
        public virtual void wr(LUA src, bool includeChildren) {
            if (m_bVector) {
                m_oVectorData.N(src.m_oVectorData);
            }
            else {
                m_oHashData.y(src.m_oHashData);
            }

            if (includeChildren && src.m_oChildren != null) {
                if (m_oChildren == null) {
                    m_oChildren = new LVE();
                }
                for (int i = 0; i < src.m_oChildren.Q(); i++) {
                    LUA child = (LUA) src.m_oChildren.g(i);
                    m_oChildren.Add(child);
                }
            }
        }

        // Returns the key index of an attribute (or -1 if not found)
        public int g(string key) {
            int nReturnVal = 0;
            if (m_bVector) {
                throw new LUV("rsbHashItem", "Using a key index is not applicable for a hashtable based item.");
            }

            nReturnVal = m_oHashData.R(key);
            return nReturnVal;
        }

        // Returns value of attribute with name, or NULL
        public string c(string name) {
            string strReturnVal = this.wd(name, true);
            return strReturnVal;
        }

        // Returns value of attribute with name, or NULL
        public virtual string wd(string name, bool includeChildren) {
            LsR tokens = null;
            if (m_bVector) {
                tokens = LsL.e(name, m_oVectorData.y());
            } else {
                tokens = new LsR();
                tokens.B = name;
            }

            if (tokens == null) {
                return null;
            }

            return wd(tokens, includeChildren);
        }

        // Returns value of attribute with name, or NULL
        public virtual string wd(LsR tokens, bool includeChildren) {
            string attrValue = null;
            LVE vals = null;

            // handle the non-specific DOM path query for attribute
            if ( tokens.bhy ) {
                LVG tmpHash = new LVG();
                // Gathers names across this item and, when asked, every child, all into the same
                // table.
                CollectAttrNames(tokens, tmpHash, includeChildren);
                attrValue = string.Concat((object)tmpHash.g());
            }
            else {
                if (tokens.I == null) {
                    // The lookup key is "prefix:name" when tokens.I is set and the bare name
                    // otherwise.
                    vals = wp(tokens.B, includeChildren);
                } else {
                    vals = wp(tokens.I + ":" + tokens.B, includeChildren);
                }
                if (vals != null)
                {
                    if ( tokens.i ) {
                        if (tokens.t == -1) {
                            attrValue = string.Concat((object)vals.Q());
                        }
                        else {
                            // Example: t = 2 with three values returns vals.g(1), the second
                            // value; t = 4 with three values returns null.
                            if (vals.Q() >= tokens.t) {
                                attrValue = (string)vals.g(tokens.t - 1);
                            }
                        }
                    }
                    else if (vals.Q() > 1) {
                        throw new LUV("rsb:item", "More than one value is available for the attribute '" + tokens.B + "'. Please be explicit by using a name of the form attrname#1.");
                    }
                    else if (vals.Q() == 1) {
                        attrValue = (string) vals.g(0);
                    }
                }
            }
            return attrValue;
        }

        // Returns value of qualified attribute at index.
        public string x(string name, int valIndex) {
            string strReturnVal = this.iC(name, true, valIndex);
            return strReturnVal;
        }

        // Returns value of qualified attribute at index.
        public virtual string iC(string name, bool includeChildren, int valIndex) {
            // valIndex is 1-based, so 0 is rejected outright, and valIndex 3 against two values
            // returns null.
            if (valIndex == 0) {
                throw new LUV("rsb:item", "Attribute value index cannot be 0. Attribute value index start from 1.");
            } 
        
            string attrValue = null;
            LVE vals = null;
            bool useIndex = ( (m_bVector) ? m_oVectorData.y() : m_oHashData.L() );
            LsR tokens = LsL.e(name, useIndex ) ;

            if ( m_bVector )
            {
                // Vector items reject names that cannot be parsed and names that carry a position
                // (i) or a non-specific query (bhy), since the position here comes from valIndex.
                if ( ( tokens == null ) || ( tokens.i || tokens.bhy ) )
                {
                    throw new LUV("rsb:item","Invalid attribute name: '" + name + "'.");
                }
                if (tokens.I == null) {
                    vals = wp(tokens.B, includeChildren);
                } else {
                    vals = wp(tokens.I + ":" + tokens.B, includeChildren);
                }
            }
            else
            {
                // Hash items look values up with tokens.j instead of rebuilding a prefix:name key.
                vals = wp(tokens.j, includeChildren);
            }
            
            if ( ( vals != null ) && ( vals.Q() >= valIndex ) )
            {
                attrValue = (string) vals.g(valIndex - 1);
            }
            
            return attrValue;
        }

        // Returns value of attribute with index.
        public virtual string y(int index) {
            if (m_bVector) {
                throw new LUV("rsbHashItem", "Using an index is not applicable for a hashtable based item.");
            }

            string attrValue = null;

            if ( ( index >= 0 ) && ( index < m_oHashData.H().Q() ) )
            {
                // A value stored as a list counts as multi-valued and is refused here; use qj and
                // wd(index, valIndex) instead.
                if (m_oHashData.P(index) is LVE)
                {
                    throw new LUV("rsb:item", "More than one value is available for the attribute at index '" +
                            index + "'. Please be explicit by using the getAttr(index, arrayIndex) method.");
                }
                else if (m_oHashData.P(index) is string)
                {
                    attrValue = (string)m_oHashData.P(index);
                }
                else if (m_oHashData.P(index) == null)
                {
                    attrValue = null;
                }
                else
                {
                    // Values that are neither a list, a string nor null throw LUV, naming the
                    // stored type.
                    throw new LUV("rsbgetAttrCount", "Object type returned by getValue is not supported:" +
                            m_oHashData.P(index).GetType().Name);
                }
            }

            return attrValue;
        }

        // Returns single value of multi-value attribute with index.
        public virtual string wd(int index, int valIndex) {
            if (m_bVector) {
                throw new LUV("rsbHashItem", "Using an index is not applicable for a hashtable based item.");
            }
            string strReturnVal = m_oHashData.D(index, valIndex);
            return strReturnVal;
        }

        // Returns the count of an multi-value attribute with name.
        public int T(string name) {
            int nReturnVal = this.wn(name, true);
            return nReturnVal;
        }

        // Returns the count of an multi-value attribute with name.
        public virtual int wn(string name, bool includeChildren) {
            int count = 0;
            LVE vals = null;

            bool useIndex = ( (m_bVector) ? m_oVectorData.y() : m_oHashData.L() );
            LsR tokens = LsL.e(name, useIndex ) ;
            if ( ( tokens == null ) || ( tokens.bhy ) )
            {
                throw new LUV("rsb:item","Invalid attribute name: '"+name+"'.");
            }
            
            if (tokens.I == null) {
                vals = wp(tokens.B, includeChildren);
            } else {
                vals = wp(tokens.I + ":" + tokens.B, includeChildren);
            }
            if (vals != null)
            {
                if ( !tokens.i || ( vals.Q() < tokens.t ) )
                {
                    count = vals.Q();
                }
                else
                {
                    count = 1;
                }
            }

            return count;
        }

        // Returns the count of an multi-value attribute with index.
        public virtual int qj(int index) { 
            if (m_bVector) {
                throw new LUV("rsbHashItem", "Using an index is not applicable for a hashtable based item.");
            }
            int nCnt = 0;
            if ((index >= 0) && (index < m_oHashData.H().Q())) {
                if (m_oHashData.P(index) is LVE) {
                    nCnt = ((LVE)m_oHashData.P(index)).Q();
                }
                else if (m_oHashData.P(index) is string) {
                    nCnt = 1;
                }
                else if (m_oHashData.P(index) == null) {
                    nCnt = 0;
                } else {
                    throw new LUV("rsbgetAttrCount", "Object type returned by getValue is not supported:" + m_oHashData.P(index).GetType().Name);
                }
            }
             return nCnt;
         }

        // Returns value(s) of qualified attribute. Return null if not found.
        public virtual LVE wp(string name, bool includeChildren) {
            LVE vals = null;

            if (!m_oReentrancyFilter) {
                m_oReentrancyFilter = true;
                if (m_bVector) {
                    vals = m_oVectorData.D(name);
                }
                else {
                    vals = m_oHashData.GE(name);
                }

                if (vals == null && includeChildren && m_oChildren != null) {
                    for (int i = 0; i < m_oChildren.Q(); i++) {
                        LUA child = (LUA) m_oChildren.g(i);
                        vals = child.wp(name, includeChildren);
                        if (vals != null) {
                            break;
                        }
                    }
                }
                m_oReentrancyFilter = false;
            }
    
            return vals;
        }
 
        // Returns value of qualified single-value attribute. Return null if not found.
        public virtual string wS(string name, bool includeChildren) {
            LVE vals = null;
            string val = null;

            vals = wp(name, includeChildren);
            if (vals == null || vals.Q() < 1) {
                val = null;
            } else {
                val = (string) vals.g(0);
            }
            return val;
        }

        // Returns the list of child items, creating it if needed.
        public virtual LVE Et() {
            LVE children;
            if (m_oChildren == null) {
                m_oChildren = new LVE();
            }
            children = m_oChildren;
            return children;
        }

        // Returns the qualified attribute name(s) for (possibly) unqualified name.
        public LVE qq(string name) {
            LVE names = this.wv(name, true);
            return names;
        }

        // Returns the names for a given token spec.
        private void CollectAttrNames(LsR tokens, LVG values, bool includeChildren) {
            if (!m_oReentrancyFilter) {
                m_oReentrancyFilter = true;
                if (m_bVector) {
                    m_oVectorData.L(tokens, values, includeChildren);
                }
                else {
                    m_oHashData.im(tokens, values, includeChildren);
                }
            
                if (includeChildren && m_oChildren != null) {
                    for (int i = 0; i < m_oChildren.Q(); i++) {
                        LUA child = (LUA) m_oChildren.g(i);
                        child.CollectAttrNames(tokens, values, includeChildren);
                    }
                }
                m_oReentrancyFilter = false;
            }
        }

        // Returns the qualified attribute name(s) for (possibly) unqualified name.
        public virtual LVE wv(string name, bool includeChildren) {
            // A null name is treated as the "*:*" pattern, the same pattern Xq handles as its
            // whole-set case.
            if (name == null) {
                name = "*:*";
            }

            LVG attrValues = new LVG();
            bool useIndex = ( (m_bVector) ? m_oVectorData.y() : m_oHashData.L() );
            LsR tokens = LsL.e(name, useIndex) ;
            LVE names;
            // An unparsable name yields an empty list instead of null, so callers such as wt and
            // Xq can iterate it directly.
            if (tokens == null) {
                names = new LVE();
            } else {
                CollectAttrNames(tokens, attrValues, includeChildren);

                LVE parsedNames = new LVE();
                LVX iter = LsL.jA(attrValues);
                while(iter.Em()) {
                    parsedNames.Add( iter.EC() );
                }
                names = parsedNames;
            }

            return names;
        }

        // Attepts to replace value of an existing attribute. Returns TRUE if attrib found or null or "*" or "*:*", FALSE if not found.
        public virtual bool wC(string name, string val) {
            bool bFound;
            try
            {
                bFound = SetAttrInternal(name, val, true);
            }
            catch (LUV)
            {
                bFound = false;
            }
            return bFound;
        }

        // Sets attribute name=value. Null value to removes attribute.
        public virtual void wm(string name, string val) {
            SetAttrInternal(name, val, false);
        }

        // Sets attribute values name(multivalue)=value(multivalue).
        public void g(string name, LVE v) {
            // Vector items validate the name as iC does, then store under the parsed tokens.j.
            // Hash items store under the raw name.
            if (m_bVector) {
                LsR attrTokens = LsL.e(name, m_oVectorData.y());
                if ((attrTokens == null) || (attrTokens.i || attrTokens.bhy)) {
                    throw new LUV("rsb:item","Invalid attribute name: '" + name + "'.");
                }
                wG(attrTokens.j, v);
            } else {
                wG(name, v);
            }
        }

        // Attepts to replace value of an existing attribute, or create new attribute. Null removes attribute.
        private bool SetAttrInternal(string name, string val, bool replace) {
            bool bAdded;
            if (m_bVector) {
                bAdded = m_oVectorData.x(name, val, replace);
            }
            else {
                bAdded = m_oHashData.iG(name, val, replace);
            }
            return bAdded;
        }

        // Sets child list.
        public virtual void Xi(LVE list) {
            m_oChildren = list;
        }

        // Set attribute name=value.
        public virtual void wG(string name, string val) {
            if (m_bVector) {
                m_oVectorData.wu(name, val);
            }
            else {
                m_oHashData.e(name, val);
            }
        }

        // Set attribute name(multivalue)=value.
        public virtual void s(string name, string val) {
            if (m_bVector) {
                m_oVectorData.wu(name, val);
            }
        }

        // Set attribute name(multivalue)=value(multivalue).
        public virtual void wG(string name, LVE v) {
            if (m_bVector) {
                m_oVectorData.wu(name, v);
            }
            else {
                // The hash store keeps the whole list as a single object, which y() later refuses
                // and qj() counts entry by entry.
                m_oHashData.H(name, (object)v);
            }
        }

        // Sets all attributes name(multivalue)=value(multivalue).
        public void qb(LVG h) {
            // Only vector items accept a whole table of attributes; hash items throw LUV.
            if (m_bVector) {
                m_oVectorData.A(h);
            }
            else {
                throw new LUV("rsbVectorItem", "Hashes are not supported in vector based items.");
            }
        }

        // Returns the string representation of the item.
        public override string ToString() {
            string result;
            if (m_bVector) {
                result = m_oVectorData.ToString();
            }
            else {
                result = m_oHashData.ToString();
            }
            return result;
        }

        // Sets whether the item contains a hashtable (TRUE) or a vector (FALSE) of attribute names=values.
        public void qm(bool useHashTable) {
            // The test is true only when the requested mode differs from the current one. For
            // example, a vector item (m_bVector true) with qm(true) switches to a hash store.
            // Switching discards all stored attributes and starts a store with the index off;
            // children and extra attributes are kept.
            if (m_bVector == useHashTable) {
                m_bVector = !useHashTable;
                if (m_bVector) {
                    m_oVectorData = new Lqq(false);
                    m_oHashData = null;
                }
                else {
                    m_oVectorData = null;
                    m_oHashData = new LqE(false);
                }   
            }
        }

        // Returns attribute array indecies.
        public LVG O() {
            // Hash-based only; vector items throw LUV.
            if (m_bVector) {
                throw new LUV("rsbHashItem", "Getting key index is not applicable for a hashtable based item.");
            }
            return m_oHashData.x();
        }    

        // Sets attribute array index. Attribute names cannot be repeated.
        public void qv(LVG i) {
            // Hash-based only; the given table replaces the hash store's key index via its s.
            if (m_bVector) {
                throw new LUV("rsbHashItem", "Setting key index is not applicable for a hashtable based item.");
            }
            m_oHashData.s(i);
        }
 
        // Returns whether the item is hashtable based.
        public bool s() {
            // True means hash-based, the reverse of U().
            return m_bVector==false;
        }
 
        // Returns array of values
        public LVE A() {
            // Hash-based only; returns the same value list that y() and qj() index into.
            if (m_bVector) {
                throw new LUV("rsbHashItem", "Getting values is not applicable for a hashtable based item.");
            }
            return m_oHashData.H();
        }

        // Sets array of values 
        public void qn(LVE values) {
            // Hash-based only; replaces the hash store's value list.
            if (m_bVector) {
                throw new LUV("rsbHashItem", "Setting values is not applicable for a hashtable based item.");
            }
            m_oHashData.GG(values);
        }    

        // Returns vector flag.
        public bool U() {
            return m_bVector;
        }
           
        // Returns the value of an RSB qualified attribute - these attribute have no corresponding XML attribute
        public virtual string Xj(string attrName) {
            // The name is mapped with LsL.jI first, matching how wf stores keys. A name that maps
            // to null, or an item with no extra attributes yet, returns null.
            string key = null;
            if ((key = LsL.jI(attrName)) == null) {
                return null;
            }
            if (m_oRSBAttrHash == null) {
                return null;
            }
            return (string)m_oRSBAttrHash.R(key);
        }

        // Returns the RSB attribute hashtable
        public virtual LVG EB() {
            if (m_oRSBAttrHash == null) {
                m_oRSBAttrHash = new LVG();
            }
            return m_oRSBAttrHash;
        }

        // Sets a qualified attribute - these attribute have no corresponding XML attribute
        public virtual void wf(string name, string value) {
            // Short-circuit order matters: name is replaced by its LsL.jI key only after both
            // LsL.O checks pass. A pair that fails any check is dropped silently rather than
            // throwing.
            if (!(LsL.O(name) || LsL.O(value) || (name = LsL.jI(name)) == null)) {
                if (m_oRSBAttrHash == null) {
                    m_oRSBAttrHash = new LVG();
                }
                m_oRSBAttrHash.A(name, value);
            }
        }

        // Removes a qualified attribute iff its value matches
        public virtual void wa(string name, string value) {
            string currentValue;
            // Applies the same filtering as wf, plus an early return when the table does not exist
            // yet.
            if ((m_oRSBAttrHash == null) || (LsL.O(name) || (LsL.O(value)) || ((name = LsL.jI(name)) == null))) {
                return;
            }
            currentValue = (string)m_oRSBAttrHash.R(name);
            // Removal happens only on an exact, case-sensitive match with the stored value; a
            // different or missing value leaves the table unchanged.
            if (currentValue == null || (!currentValue.Equals(value))) {
                return;
            }
            m_oRSBAttrHash.N(name);
        }
    }
}
