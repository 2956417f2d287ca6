/*
 * Wraps one named attribute store, which is either a CaH or a CaM, and sends nearly every call to
 * whichever one the isHash field selects. Reads with inheritance go first to the item's own store,
 * then walk the parents list depth-first. The busy field stops the walk from entering an item that
 * is already in the walk. Name strings are parsed by Ceq.J into CeS objects, whose flags choose
 * between a single value, an indexed or counted value, and a wildcard collection. A separate
 * metadata table holds key/value pairs whose keys are normalized by Ceq.HU.
 */
using System;
using System.Collections;

namespace rpo150X
{
    //======================================================================================
    //    Col   An attribute list item. This may be a vector based item as well as a hash   
    //          based item.
    //======================================================================================
    internal class Col
    {
        /// <summary>
        /// Selects which store is live. Each constructor and mc assign only the store that matches
        /// this flag and leave the other one null.
        /// </summary>
        private bool isHash = true;
        private CaH hashItem = null;
        private CaM vectorItem = null;
        /// <summary>
        /// Re-entry guard shared by UL and CollectAttributes. While it is set, both return with no
        /// result, so a cycle in the parent graph ends instead of recursing forever.
        /// </summary>
        private bool busy = false;
        /// <summary>
        /// Stays null until something needs it. l, Dj, Gp and UE create it on demand, and c, GA and
        /// O(…, true) can make it the same list object that another caller or item holds.
        /// </summary>
        private CHM parents = null;
        
        /// <summary>
        /// The item's name, carried over unchanged by d, O and Ui.
        /// </summary>
        public String bri = null;
        /// <summary>
        /// Created on first write through nw or DK. Keys are stored in the form Ceq.HU returns.
        /// </summary>
        private CHW metadata = null;

        /// <summary>
        /// Uses the name "anonymous" and false for the store flag.
        /// </summary>
        public
        Col()
            : this("anonymous", false)
        {

        }

        public
        Col(String name)
            : this(name, false)
        {

        }        

        /// <summary>
        /// isHash still holds its initial true value at this point, so this constructor builds a
        /// CaH with flag. mc changes the kind afterwards.
        /// </summary>
        public
        Col(String name, bool flag)
        {
            bri = name;

            if (isHash)
            {
                hashItem = new CaH(flag);
            }
            else
            {
                vectorItem = new CaM(flag);
            }
        }

        /// <summary>
        /// Uses the given store object as-is and marks the item as hash based.
        /// </summary>
        public
        Col(String name, CaH items)
        {
            bri = name;
            isHash = true;
            hashItem = items;
        }

        /// <summary>
        /// Uses the given store object as-is and marks the item as vector based.
        /// </summary>
        public
        Col(String name, CaM items)
        {
            bri = name;
            isHash = false;
            vectorItem = items;
        }

        /// <summary>
        /// Builds the copy's store with CaH.g or CaM.X, depending on the source's kind.
        /// </summary>
        public static
        Col d(Col source, bool copyParents)
        {
            Col copy = null;

            if (source.S())
            {
                copy = new Col(source.bri, CaH.g(source.hashItem));
            }
            else
            {
                copy = new Col(source.bri, CaM.X(source.vectorItem));
            }
            // Makes a new list that holds the same parent references, so changing the copy's list
            // later does not change the source's list.
            if (copyParents && source.parents != null)
            {
                copy.parents = new CHM();
                int i;
                for (i = 0; i < source.parents.N(); i++)
                {
                    Col parent = (Col)source.parents.M(i);
                    copy.parents.Add(parent);
                }
            }
            // Re-adds each metadata entry through nw, so the same key normalization and filtering
            // apply to the copy.
            if (source.metadata != null)
            {
                CHi keys = Ceq.Hi(source.metadata);
                while (keys.Do())
                {
                    String key = (String)keys.DL();
                    copy.nw(key, (String)source.metadata.a((Object)key));
                }
            }
            // Hands the list from the source's y() to the copy's store through r.
            copy.r(source.y());
            Col result = copy;
            return result;
        }

        /// <summary>
        /// Builds a new store with the source's flag, then fills it from the source's parts: the
        /// hash table for hash items, or the key index and values for vector items.
        /// </summary>
        public static
        Col O(Col source, bool shareParents)
        {
            Col copy = null;

            if (source.S())
            {
                CaH hash = new CaH(source.a());
                // A CoT thrown while transferring the hash table is swallowed, and the copy keeps
                // its empty store.
                try
                {
                    hash.V(source.Q());
                }
                catch (CoT)
                {
                }
                copy = new Col(source.bri, hash);
            }
            else
            {
                CaM vector = new CaM(source.a());
                vector.V(source.vectorItem.I());
                vector.u(source.vectorItem.y());
                copy = new Col(source.bri, vector);
            }
            // This assigns the reference itself, so afterwards Gp, DA or other changes to the list
            // affect both items.
            if (shareParents)
            {
                copy.parents = source.parents;
            }
            copy.r(source.y());
            Col result = copy;
            return result;
        }

        /// <summary>
        /// Flattens this item into a new one. Every name that UC finds for filter gets its value as
        /// seen with inheritance, so inherited values become the result's own.
        /// </summary>
        public
        virtual Col Ui(String filter, bool inherit)
        {
            bool flag = false;
            if (isHash)
            {
                flag = hashItem.M();
            }
            else
            {
                flag = vectorItem.J();
            }
            // Col(String,bool) always builds a CaH (see that constructor), so the result is hash
            // based even when this item is a vector. The UZ calls below therefore go to its hash
            // store.
            Col result = new Col(bri, flag);
            CHM names = null;

            names = UC(filter, inherit);
            int i; 
            for (i = 0; i < names.N(); i++)
            {
                String name = (String)names.M(i);
                if (isHash)
                {
                    // Wraps the value list from UL in a new CHM before storing it in the result.
                    result.nb(name, new CHM((System.Collections.ICollection)UL(name, inherit)));
                }
                else
                {
                    // Vector names receive a single value from UY, which throws CoT when a name
                    // has more than one value.
                    result.UZ(name, UY(name, inherit));
                }
            }
            Col copy = result;
            return copy;
        }

        public
        bool a()
        {
            bool flag;
            if (isHash)
            {
                flag = hashItem.M();
            }
            else
            {
                flag = vectorItem.J();
            }
            return flag;
        }

        public
        void e(bool flag)
        {
            if (isHash)
            {
                hashItem.I(flag);
            }
            else
            {
                vectorItem.k(flag);
            }
        }

        /// <summary>
        /// Adds parent only when no existing entry is the same object (reference equality), so
        /// calling it twice with one parent leaves one entry.
        /// </summary>
        public
        virtual void Gp(Col parent)
        {
            if (parents == null)
            {
                parents = new CHM();
            }
            int i;
            for (i = 0; i < parents.N(); i++)
            {
                Col existing = (Col)parents.d(i);
                if (existing == parent)
                {
                    return;
                }
            }
            parents.Add(parent);
        }

        /// <summary>
        /// Returns the live list rather than a copy, so a caller that adds to it changes this
        /// item's inheritance.
        /// </summary>
        public
        virtual CHM l()
        {
            CHM list;

            if (parents == null)
            {
                parents = new CHM();
            }
            list = parents;
            return list;
        }

        public
        virtual void c(CHM list)
        {
            parents = list;
        }

        /// <summary>
        /// Empties the list in place. Any other item or caller that shares this list object sees it
        /// empty too.
        /// </summary>
        public
        virtual void DA()
        {
            if (parents != null)
            {
                parents.Clear();
            }
        }

        public
        virtual void Us(String name, String value)
        {
            if (isHash)
            {
                hashItem.P(name, value);
            }
            else
            {
                vectorItem.g(name, value);
            }
        }

        /// <summary>
        /// A null filter, "*" or "*:*" leaves names null before it is passed to the store. Any
        /// other filter becomes this item's own matching names only, because inherit is false.
        /// </summary>
        public
        virtual void Gq(String filter)
        {
            CHM names = null;

            if (filter != null && !filter.Equals("*") && !filter.Equals("*:*"))
            {
                names = UC(filter, false);
            }
            if (isHash)
            {
                hashItem.P(names);
            }
            else
            {
                vectorItem.I(names);
            }
        }

        /// <summary>
        /// Only available for hash items. A vector item throws CoT.
        /// </summary>
        public
        CHW Q()
        {
            CHW hash;

            if (isHash)
            {
                hash = hashItem.Q();
            }
            else
            {
                throw new CoT("rsbVectorItem", "The attribute hash is not available for the Vector items.");
            }
            return hash;
        }

        public
        CHM y()
        {
            CHM list;
            if (isHash)
            {
                list = hashItem.f();
            }
            else
            {
                list = vectorItem.h();
            }
            return list;
        }

        /// <summary>
        /// Adds to whatever list object y() returns. r is not called afterwards.
        /// </summary>
        public
        void a(String value)
        {
            CHM list = y();
            list.Add(value);
        }

        public
        void r(CHM list)
        {
            if (isHash)
            {
                hashItem.f(list);
            }
            else
            {
                vectorItem.J(list);
            }
        }

        /// <summary>
        /// Reads only the store field of other that matches this item's kind, so other is expected
        /// to be the same kind.
        /// </summary>
        public
        virtual void UE(Col other, bool includeParents)
        {
            if (isHash)
            {
                hashItem.r(other.hashItem);
            }
            else
            {
                vectorItem.Q(other.vectorItem);
            }
            // Appends the parents of other without the duplicate check that Gp does, so a parent
            // both items share ends up listed twice.
            if (includeParents && other.parents != null)
            {
                if (parents == null)
                {
                    parents = new CHM();
                }
                int i;
                for (i = 0; i < other.parents.N(); i++)
                {
                    Col parent = (Col)other.parents.M(i);
                    parents.Add(parent);
                }
            }
        }

        /// <summary>
        /// Vector items only. Forwards to CaM.M(key).
        /// </summary>
        public
        int u(String key)
        {
            int index;

            if (isHash)
            {
                throw new CoT("rsbHashItem", "Using a key index is not applicable for a hashtable based item.");
            }
            index = vectorItem.M(key);
            return index;
        }

        public
        String f(String name)
        {
            String value = UY(name, true);
            return value;
        }

        /// <summary>
        /// For a hash item, name is parsed with the store flag, and a name that will not parse
        /// returns null. For a vector item, a CeS is built with only A set to the raw name.
        /// </summary>
        public
        virtual String UY(String name, bool inherit)
        {
            CeS attr = null;

            if (isHash)
            {
                attr = Ceq.J(name, hashItem.M());
            }
            else
            {
                attr = new CeS();
                attr.A = name;
            }
            if (attr == null)
            {
                return null;
            }
            String value = UY(attr, inherit);
            return value;
        }

        /// <summary>
        /// Resolves one value from a parsed name. A wildcard name joins the collected matches into
        /// one string. Any other name looks up "prefix:name", or just the name when there is no
        /// prefix.
        /// </summary>
        public
        virtual String UY(CeS attr, bool inherit)
        {
            String value = null;
            CHM values = null;

            if (attr.m)
            {
                CHW matches = new CHW();
                CollectAttributes(attr, matches, inherit);
                value = String.Concat(matches.d());
            }
            else
            {
                if (attr.h == null)
                {
                    values = UL(attr.A, inherit);
                }
                else
                {
                    values = UL(attr.h + ":" + attr.A, inherit);
                }
                if (values != null)
                {
                    // In the indexed form, a k of -1 returns the count as text, for example 3
                    // values give "3". Otherwise k is 1-based: k=2 with 3 values returns the
                    // element at position 1, and k=5 with 3 values returns null.
                    if (attr.u)
                    {
                        if (attr.k == -1) 
                        {
                            value = String.Concat(values.N());
                        }
                        else if (values.N() >= attr.k)
                        {
                            value = (String) values.M(attr.k - 1);
                        }
                    }
                    else
                    {
                        // Without an index, more than one value is an error, exactly one value is
                        // returned, and zero values or no list give null.
                        if (values.N() > 1)
                        {
                            throw new CoT("rsb:item", "More than one value is available for the attribute '" + attr.A + "'. Please be explicit by using a name of the form attrname#1.");
                        }
                        else if (values.N() == 1)
                        {
                            value = (String) values.M(0);
                        }
                    }
                }
            }
            String result = value;
            return result;
        }

        public
        String r(String name, int index)
        {
            String value = wA(name, true, index);
            return value;
        }

        /// <summary>
        /// The index is 1-based, so index 2 reads the element at position 1, and an index larger
        /// than the count returns null. Index 0 is rejected before any lookup.
        /// </summary>
        public
        virtual String wA(String name, bool inherit, int index)
        {
            if (index == 0)
            {
                throw new CoT("rsb:item", "Attribute value index cannot be 0. Attribute value index start from 1.");
            }
            String value = null;
            CHM values = null;
            bool flag = isHash ? hashItem.M() : vectorItem.J();
            CeS attr = Ceq.J(name, flag);
            if (isHash)
            {
                // Hash names must be plain: an indexed or wildcard name, or one Ceq.J cannot
                // parse, throws CoT.
                if (attr == null || attr.u || attr.m)
                {
                    throw new CoT("rsb:item", "Invalid attribute name: '" + name + "'.");
                }
                if (attr.h == null)
                {
                    values = UL(attr.A, inherit);
                }
                else
                {
                    values = UL(attr.h + ":" + attr.A, inherit);
                }
            }
            else
            {
                // Vector items look the value up by the parsed T field instead of combining the
                // prefix and A.
                values = UL(attr.T, inherit);
            }
            if (values != null && values.N() >= index)
            {
                value = (String)values.M(index - 1);
            }
            String result = value;
            return result;
        }

        /// <summary>
        /// Vector items only, and the index here is 0-based, unlike wA. An out-of-range index or an
        /// empty slot gives null, a slot holding several values throws, and any type other than CHM
        /// or String throws.
        /// </summary>
        public
        virtual String h(int index)
        {
            String value;

            if (isHash)
            {
                throw new CoT("rsbHashItem", "Using an index is not applicable for a hashtable based item.");
            }
            if (index < 0 || index >= vectorItem.y().N())
            {
                return null;
            }
            if (vectorItem.B(index) is CHM)
            {
                throw new CoT("rsb:item", "More than one value is available for the attribute at index '" + index + "'. Please be explicit by using the getAttr(index, arrayIndex) method.");
            }
            else if (vectorItem.B(index) is String)
            {
                value = (String) vectorItem.B(index);
            }
            else if (vectorItem.B(index) == null)
            {
                return null;
            }
            else
            {
                throw new CoT("rsbgetAttrCount", "Object type returned by getValue is not supported:" + vectorItem.B(index).GetType().Name);
            }
            return value;
        }

        /// <summary>
        /// Vector items only. Both indexes are passed unchanged to CaM.I.
        /// </summary>
        public
        virtual String UY(int index, int valueIndex)
        {
            String value;

            if (isHash)
            {
               throw new CoT("rsbHashItem", "Using an index is not applicable for a hashtable based item.");
            }
            value = vectorItem.I(index, valueIndex);
            return value;
        }

        public
        int k(String name)
        {
            int count = UF(name, true);
            return count;
        }

        /// <summary>
        /// Counts the values for a name, with or without inheritance. Wildcard names and names that
        /// will not parse throw CoT.
        /// </summary>
        public
        virtual int UF(String name, bool inherit)
        {
            int count = 0;
            CHM values = null;
            bool flag = isHash ? hashItem.M() : vectorItem.J();
            CeS attr = Ceq.J(name, flag);
            if (attr == null || attr.m) 
            {
                throw new CoT("rsb:item", "Invalid attribute name: '" + name + "'.");
            }
            if (attr.h == null)
            {
                values = UL(attr.A, inherit);
            }
            else
            {
                values = UL(attr.h + ":" + attr.A, inherit);
            }
            if (values != null)
            {
                // An indexed name counts 1 when the list reaches the index and otherwise counts
                // the full list. For example, name#2 with 3 values gives 1 and name#5 with 3
                // values gives 3. A k of -1 always gives 1 once a list exists.
                if (attr.u && values.N() >= attr.k)
                {
                    count = 1;
                }
                else
                {
                    count = values.N();
                }
            }
            int result = count;
            return result;
        }

        /// <summary>
        /// Vector items only, with a 0-based index. A slot holding a CHM counts its elements, a
        /// String counts 1, an empty slot or out-of-range index counts 0, and any other type
        /// throws.
        /// </summary>
        public
        virtual int J(int index)
        {
            int count;
            
            if (isHash)
            {
                throw new CoT("rsbHashItem", "Using an index is not applicable for a hashtable based item.");
            }
            if (index < 0 || index >= vectorItem.y().N())
            {
                return 0;
            }
            if (vectorItem.B(index) is CHM)
            {
                count = ((CHM)vectorItem.B(index)).N();
            }
            else if (vectorItem.B(index) is String)
            {
                count = 1;
            }
            else if (vectorItem.B(index) == null)
            {
                return 0;
            }
            else 
            {
                throw new CoT("rsbgetAttrCount", "Object type returned by getValue is not supported:" + vectorItem.B(index).GetType().Name);
            }
            return count;
        }

        /// <summary>
        /// Central lookup used by most readers. The item's own store wins whenever it returns any
        /// non-null list, even an empty one. Otherwise parents are tried in list order, each
        /// recursing into its own parents, and the first non-null list is returned.
        /// </summary>
        public
        virtual CHM UL(String name, bool inherit)
        {
            CHM values = null;

            // When busy is already set, this returns null straight away. If A has parent B and B
            // has parent A, A's lookup asks B, B's lookup asks A, A answers null, and B falls back
            // to its own result.
            if (!busy)
            {
                busy = true;
                if (isHash)
                {
                    values = hashItem.O(name);
                }
                else
                {
                    values = vectorItem.e(name);
                }
                if (values == null && inherit && parents != null)
                {
                    int i;
                    for (i = 0; i < parents.N(); i++)
                    {
                        Col parent = (Col)parents.M(i);
                        values = parent.UL(name, inherit);
                        if (values != null)
                        {
                            break;
                        }
                    }
                }
                busy = false;
            }
            CHM result = values;
            return result;
        }

        /// <summary>
        /// Returns the first value of the list UL finds, or null when there is no list or it is
        /// empty.
        /// </summary>
        public
        virtual String Uo(String name, bool inherit)
        {
            CHM values = UL(name, inherit);

            if (values == null || values.N() < 1)
            {
                return null;
            }
            String value = (String)values.M(0);
            return value;
        }

        /// <summary>
        /// Same behaviour as l: creates the list if needed and returns the live object.
        /// </summary>
        public
        virtual CHM Dj()
        {
            CHM list;

            if (parents == null)
            {
                parents = new CHM();
            }
            list = parents;
            return list;
        }

        public
        CHM V(String filter)
        {
            CHM names = UC(filter, true);
            return names;
        }

        /// <summary>
        /// Unlike UL, this does not stop at the first hit. It adds this item's matches and then
        /// every parent's matches into the shared matches table, using the same busy guard against
        /// cycles.
        /// </summary>
        private
        void CollectAttributes(CeS attr, CHW matches, bool inherit)
        {
            if (!busy)
            {
                busy = true;
                if (isHash)
                {
                    hashItem.h(attr, matches, inherit);
                }
                else
                {
                    vectorItem.Q(attr, matches, inherit);
                }
                if (inherit && parents != null)
                {
                    int i;
                    for (i = 0; i < parents.N(); i++)
                    {
                        Col parent = (Col)parents.M(i);
                        parent.CollectAttributes(attr, matches, inherit);
                    }
                }
                busy = false;
            }
        }

        /// <summary>
        /// Returns the names matching a filter. A null filter means "*:*". A filter Ceq.J cannot
        /// parse yields an empty list. Otherwise the result is the keys of the matches table built
        /// by CollectAttributes.
        /// </summary>
        public
        virtual CHM UC(String filter, bool inherit)
        {
            if (filter == null)
            {
                filter = "*:*";
            }
            CHW matches = new CHW();
            bool flag = isHash ? hashItem.M() : vectorItem.J();
            CeS attr = Ceq.J(filter, flag);
            if (attr == null)
            {
                return new CHM();
            }
            CollectAttributes(attr, matches, inherit);
            CHM names = new CHM();
            CHi keys = Ceq.Hi(matches);
            while (keys.Do())
            {
                names.Add(keys.DL());
            }
            CHM result = names;
            return result;
        }

        /// <summary>
        /// Sets a value with the store flag true and turns a CoT from the store into a false
        /// result. Other exceptions still propagate.
        /// </summary>
        public
        virtual bool Ux(String name, String value)
        {
            bool result;
            try
            {
                result = this.SetAttribute(name, value, true);
            }
            catch (CoT)
            {
                return false;
            }
            return result;
        }

        /// <summary>
        /// Sets a value with the store flag false and lets any CoT from the store propagate.
        /// </summary>
        public
        virtual void UZ(String name, String value)
        {
            this.SetAttribute(name, value, false);
        }

        /// <summary>
        /// For hash items, name is validated like in wA and the list is stored under the parsed T
        /// field. For vector items, the raw name is used.
        /// </summary>
        public
        void I(String name, CHM values)
        {
            if (isHash)
            {
                CeS attr = Ceq.J(name, hashItem.M());
                if (attr == null || attr.u || attr.m)
                {
                    throw new CoT("rsb:item", "Invalid attribute name: '" + name + "'.");
                }
                this.nb(attr.T, values);
            }
            else
            {
                this.nb(name, values);
            }
        }

        private
        bool SetAttribute(String name, String value, bool flag)
        {
            bool result;

            if (isHash)
            {
                result = hashItem.a(name, value, flag);
            }
            else
            {
                result = vectorItem.M(name, value, flag);
            }
            return result;
        }

        public
        virtual void GA(CHM list)
        {
            parents = list;
        }

        public
        virtual void nb(String name, String value)
        {
            if (isHash)
            {
                hashItem.nU(name, value);
            }
            else
            {
                vectorItem.l(name, value);
            }
        }
        
        /// <summary>
        /// Only hash items store the value. On a vector item the call does nothing.
        /// </summary>
        public
        virtual void k(String name, String value)
        {
            if (isHash)
            {
                hashItem.nU(name, value);
            }
        }
        
        public
        virtual void nb(String name, CHM values)
        {
            if (isHash)
            {
                hashItem.nU(name, values);
            }
            else
            {
                vectorItem.N(name, values);
            }
        }

        /// <summary>
        /// Hash items only. Passes the table to CaH.V, and a vector item throws CoT.
        /// </summary>
        public
        void me(CHW hash)
        {
            if (isHash)
            {
                hashItem.V(hash);
            }
            else
            {
                throw new CoT("rsbVectorItem", "Hashes are not supported in vector based items.");
            }
        }

        public override
        String ToString()
        {
            String text;
            
            if (isHash)
            {
                text = hashItem.ToString();
            }
            else
            {
                text = vectorItem.ToString();
            }
            return text;
        }

        /// <summary>
        /// Switches kind only when the requested kind differs from the current one, and then starts
        /// with a fresh empty store built with flag false. The old store's contents and flag are
        /// dropped. For example, mc(true) on a hash item makes it a vector, while mc(false) on a
        /// hash item changes nothing.
        /// </summary>
        public
        void mc(bool vector)
        {
            if (isHash == vector)
            {
                isHash = !vector;
                if (isHash)
                {
                    hashItem = new CaH(false);
                    vectorItem = null;
                }
                else
                {
                    hashItem = null;
                    vectorItem = new CaM(false);
                }
            }
        }

        /// <summary>
        /// Vector items only. Returns the key index from CaM.I().
        /// </summary>
        public
        CHW J()
        {
            CHW keyIndex;
            if (isHash)
            {
                throw new CoT("rsbHashItem", "Getting key index is not applicable for a hashtable based item.");
            }
            keyIndex = vectorItem.I();
            return keyIndex;
        }

        public
        void ma(CHW keyIndex)
        {
            if (isHash)
            {
                throw new CoT("rsbHashItem", "Setting key index is not applicable for a hashtable based item.");
            }
            vectorItem.V(keyIndex);
        }
        
        /// <summary>
        /// True for vector items. S() is its exact opposite.
        /// </summary>
        public
        bool V()
        {
            bool vector = !isHash;
            return vector;
        }

        /// <summary>
        /// Vector items only. Returns the values list from CaM.y().
        /// </summary>
        public
        CHM f()
        {
            CHM values;
            if (isHash)
            {
                throw new CoT("rsbHashItem", "Getting values is not applicable for a hashtable based item.");
            }
            values = vectorItem.y();
            return values;
        }

        public
        void mr(CHM values)
        {
            if (isHash)
            {
                throw new CoT("rsbHashItem", "Setting values is not applicable for a hashtable based item.");
            }
            vectorItem.u(values);
        }
        
        public
        bool S()
        {
            bool hash = isHash;
            return hash;
        }

        /// <summary>
        /// Normalizes the key first. An unnormalizable key or missing metadata gives null rather
        /// than throwing.
        /// </summary>
        public
        virtual String Gj(String key)
        {
            String normalized = null;
            if ((normalized = Ceq.HU(key)) == null)
            {
                return null;
            }
            if (metadata == null)
            {
                return null;
            }
            String value = (String) metadata.a((Object)normalized);
            return value;
        }

        /// <summary>
        /// Creates the table if needed and returns it live, so entries the caller adds bypass the
        /// filtering and key normalization that nw applies.
        /// </summary>
        public
        virtual CHW DK()
        {
            CHW hash;
            if (metadata == null)
            {
                metadata = new CHW();
            }
            hash = metadata;
            return hash;
        }

        /// <summary>
        /// Stores nothing when Ceq.a returns true for the key or the value, or when Ceq.HU gives
        /// null for the key. The table is created only once an entry passes these checks.
        /// </summary>
        public
        virtual void nw(String key, String value)
        {
            if (!Ceq.a(key) && !Ceq.a(value) && (key = Ceq.HU(key)) != null)
            {
                if (metadata == null)
                {
                    metadata = new CHW();
                }
                metadata.a((Object)key, (Object)value);                
            }
        }
        
        /// <summary>
        /// Removes the entry only when its stored value equals value, so a stale value leaves a
        /// newer entry in place. Missing metadata is never created here.
        /// </summary>
        public
        virtual void nv(String key, String value)
        {
            if (metadata != null && !Ceq.a(key) && !Ceq.a(value) && (key = Ceq.HU(key)) != null)
            {
                String current = (String) metadata.a((Object)key);
                if (current != null && current.Equals(value))
                {
                    metadata.l(key);
                }
            }
        }
    }

}
