using System;

namespace elremex
{
    /// <summary>
    /// An item holds one attribute store: hashItem when hashMode is set, vectorItem otherwise. Many
    /// members meant for one mode throw CodedException in the other.
    /// </summary>
    internal class Amm
    {
        public Amm() : this("anonymous", false)
        {
        }

        public Amm (string name) : this(name, false)
        {
        }

        /// <summary>
        /// Indicate if this item is based on hashtables or vectors and lists.
        /// default to true (hashtables)
        /// </summary>
        private bool hashMode = true;

        /// <summary>
        /// Hashtables based item
        /// </summary>
        private ArP hashItem = null;

        /// <summary>
        /// Vectors and Lists based item
        /// </summary>
        private Art vectorItem = null;

        /// <summary>
        /// Guard flag that prevents re-entering a recursive search.
        /// </summary>
        private bool searching = false;

        /// <summary>
        /// Child Items
        /// </summary>
        private Abt children = null;

        /// <summary>
        /// Item name
        /// </summary>
        public string bsa = null;

        /// <summary>
        /// Node properties of this item
        /// </summary>
        private AyG nodeProps = null;

        /// <summary>
        /// Items are hashtable based by default
        /// </summary>
        /// <param name="name">the item name</param>
        /// <param name="flag">flag passed to the underlying attribute store</param>
        public Amm (string name, bool flag)
        {
            bsa = name;
            if (hashMode)
            {
                hashItem = new ArP(flag);
            }
            else
            {
                vectorItem = new Art(flag);
            }
        }

        /// <summary>
        /// Copy constructor, used in operations for which the item must
        /// maintain its name but has different attributes.
        /// </summary>
        /// <param name="name">the item name</param>
        /// <param name="store">hashtable based item</param>
        public Amm (string name, ArP store)
        {
            // The item keeps the given store object itself, so later changes made through either
            // one are seen by both.
            bsa = name;
            hashMode = true;
            hashItem = store;
        }

        /// <summary>
        /// Copy constructor, used in operations in which the item must
        /// maintain its name but has different attributes.
        /// </summary>
        /// <param name="name">the item name</param>
        /// <param name="store">vector based item</param>
        public Amm (string name, Art store)
        {
            bsa = name;
            hashMode = false;
            vectorItem = store;
        }

        /// <summary>
        /// This function creates and returns a new copy of a given item
        /// </summary>
        /// <param name="source">an item to copy</param>
        /// <param name="copyChildren">if true then copy the child items</param>
        /// <returns>the newly copied item</returns>
        public static Amm j (Amm source, bool copyChildren)
        {
            Amm copy = null;
            int index;
            Amm child;
            AyA keys;
            string key;
            Amm result;

            if (source.d())
            {
                // The store is duplicated through ArP.j or Art.n, and the copy keeps the source's
                // name and mode.
                copy = new Amm(source.bsa, ArP.j(source.hashItem));
            }
            else
            {
                copy = new Amm(source.bsa, Art.n(source.vectorItem));
            }

            if (copyChildren && source.children != null)
            {
                // The copy gets its own list, but that list holds the same child objects. Changes
                // made inside a child therefore show through both items.
                copy.children = new Abt();
                for (index = 0; index < source.children.k(); index++)
                {
                    child = (Amm)source.children.c(index);
                    copy.children.Add(child);
                }
            }
            // Node properties go through WF, so they are stored under the same CS name rule that
            // YB and WX use.
            if (source.nodeProps != null)
            {
                keys = Auc.Cu(source.nodeProps);
                while (keys.qD())
                {
                    key = (string)keys.qH();
                    copy.WF(key, (string)source.nodeProps.i(key));
                }
            }
            // The source's attribute names are added to the copy after its store is built.
            copy.R(source.j());
            
            result = copy;
            
            return result;
        }

        /// <summary>
        /// This function creates and returns a new copy of a given item
        /// </summary>
        /// <param name="source">an item to copy</param>
        /// <param name="shareChildren">whether the copy takes over the child items</param>
        /// <returns>the newly copied item</returns>
        public static Amm v (Amm source, bool shareChildren)
        {
            Amm copy = null;
            ArP hashStore;
            Art vectorStore;
            Amm result;

            if (source.d())
            {
                // The fresh store takes the source's flag, and the attributes are then put into it
                // from the source's table.
                hashStore = new ArP(source.i());
                try
                {
                    hashStore.b(source.G());
                }
                catch (CodedException)
                {
                }
                copy = new Amm(source.bsa, hashStore);
            }
            else
            {
                // The new vector store is given the source's key index table and value list.
                vectorStore = new Art(source.i());
                vectorStore.Q(source.vectorItem.qp());
                vectorStore.Xn(source.vectorItem.qO());
                copy = new Amm(source.bsa, vectorStore);
            }
            // Here the copy uses the very same child list object, so adding or clearing children
            // through either item affects both. Unlike j, node properties are not carried over.
            if (shareChildren)
            {
                copy.children = source.children;
            }
            copy.R(source.j());
            
            result = copy;
            
            return result;
        }

        /// <summary>
        /// This function creates and returns an item that contains only
        /// the attributes matching the given search string.
        /// </summary>
        /// <param name="search">the search string</param>
        /// <param name="searchChildren">whether to search the child items</param>
        /// <returns>the newly created item</returns>
        public virtual Amm tp (string search, bool searchChildren)
        {
            bool flag = false;
            Amm filtered;
            Abt names;
            int index;
            string attrName;
            Amm result;

            if (hashMode)
            {
                flag = hashItem.o();
            }
            else
            {
                flag = vectorItem.qU();
            }
            filtered = new Amm(bsa, flag);
            names = this.tV(search, searchChildren);
            for (index = 0; index < names.k(); index++)
            {
                attrName = (string)names.c(index);
                if (hashMode)
                {
                    // Hash items receive all values of each matching name, which may have been
                    // found in a child.
                    filtered.WC(attrName, new Abt(tH(attrName, searchChildren)));
                }
                else
                {
                    // Vector items read one value with tI, which throws CodedException when the attribute
                    // holds more than one value.
                    filtered.tZ(attrName, tI(attrName, searchChildren));
                }
            }
            
            result = filtered;
            
            return result;
        }

        /// <summary>
        /// Returns the flag of the underlying attribute store.
        /// </summary>
        public bool i ()
        {
            bool result;
            
            if (hashMode)
            {
                result = hashItem.o();
            }
            else
            {
                result = vectorItem.qU();
            }
            
            return result;
        }

        /// <summary>
        /// Passes the given flag to the underlying attribute store.
        /// </summary>
        /// <param name="flag">the flag value</param>
        public void P (bool flag)
        {
            if (hashMode)
            {
                hashItem.G(flag);
            }
            else
            {
                vectorItem.y(flag);
            }
        }

        /// <summary>
        /// Adds a child item unless it is already one of the child items
        /// </summary>
        /// <param name="item">the child item to add</param>
        public virtual void Yg (Amm item)
        {
            int index;
            Amm child;
            if (children == null)
            {
                children = new Abt();
            }
            for (index = 0; index < children.k(); index++)
            {
                child = (Amm)children.T(index);
                // Duplicates are detected by reference, so an equal but separate item is still
                // added.
                if (child == item)
                {
                    return;
                }
            }
            children.Add(item);
        }

        /// <summary>
        /// Returns the child items, creating an empty list when there are none.
        /// </summary>
        /// <returns>the child items</returns>
        public virtual Abt E ()
        {
            // The list is created on demand and the live list is returned. Callers never get null,
            // and their changes alter this item's children.
            Abt result;
            if (children == null)
            {
                children = new Abt();
            }
            result = children;
            return result;
        }

        /// <summary>
        /// Sets the Child Items to the Parent item
        /// </summary>
        /// <param name="items">the vector containing the child items</param>
        public virtual void f (Abt items)
        {
            // The list is taken as is, including null; E and qB create a new one when it is null.
            children = items;
        }

        /// <summary>
        /// Removing All Child Items to the parent item
        /// </summary>
        public virtual void ql ()
        {
            if (children != null)
            {
                // The list is cleared in place, so anyone holding it sees it empty too, such as a
                // copy made by v with shared children.
                children.Clear();
            }
        }

        /// <summary>
        /// Passes an attribute name and value to the underlying attribute store
        /// </summary>
        /// <param name="name">the name of the attribute</param>
        /// <param name="value">the value</param>
        public virtual void tO (string name, string value)
        {
            if (hashMode)
            {
                hashItem.u(name, value);
            }
            else
            {
                vectorItem.P(name, value);
            }
        }

        /// <summary>
        /// Passes the names of the attributes matching the search string to the attribute store;
        /// null is passed for "*" and "*:*".
        /// </summary>
        /// <param name="search">the search string</param>
        public virtual void YA (string search)
        {
            Abt names = null;
            // A null search and the patterns "*" and "*:*" all pass null to the store instead of a
            // name list.
            if (search != null && !search.Equals("*") && !search.Equals("*:*"))
            {
                names = this.tV(search, false);
            }
            if (hashMode)
            {
                hashItem.L(names);
            }
            else
            {
                vectorItem.XQ(names);
            }
        }

        /// <summary>
        /// The hash of attributes is available only for hashtable based items.
        /// If item is vector based then CodedException will be thrown.
        /// </summary>
        /// <returns>the hash of attributes</returns>
        public AyG G ()
        {
            AyG result;
            if (hashMode)
            {
                result = hashItem.v();
            }
            else
            {
                throw new CodedException("rsbVectorItem", "The attribute hash is not available for the Vector items.");
            }
            return result;
        }

        /// <summary>
        /// Returns the names of the attributes of this item.
        /// </summary>
        /// <returns>the vector of names of all attributes in this item</returns>
        public Abt j ()
        {
            Abt result;
            if (hashMode)
            {
                result = hashItem.i();
            }
            else
            {
                result = vectorItem.qN();
            }
            return result;
        }

        /// <summary>
        /// Adds an attribute name to the list of names
        /// </summary>
        /// <param name="name">the name of the attribute</param>
        public void v (string name)
        {
            Abt names = this.j();
            names.Add(name);
        }

        /// <summary>
        /// Adds a vector of attributes to the previous ones.
        /// </summary>
        /// <param name="names">a vector of attributes names to add</param>
        public void R (Abt names)
        {
            if (hashMode)
            {
                hashItem.y(names);
            }
            else
            {
                vectorItem.Xs(names);
            }
        }

        /// <summary>
        /// Will copy all attributes from one item into this item. 
        /// </summary>
        /// <param name="source">item from which to copy</param>
        /// <param name="copyChildren">to copy child items or not</param>
        public virtual void tN (Amm source, bool copyChildren)
        {
            int index;
            Amm child;
            if (hashMode)
            {
                // Only the source's store for this item's mode is read, so the source is expected
                // to be in the same mode.
                hashItem.u(source.hashItem);
            }
            else
            {
                vectorItem.s(source.vectorItem);
            }
            // Unlike Yg, children are appended with no duplicate check, and the child objects are
            // shared with the source.
            if (copyChildren && source.children != null)
            {
                if (children == null)
                {
                    children = new Abt();
                }
                for (index = 0; index < source.children.k(); index++)
                {
                    child = (Amm)source.children.c(index);
                    children.Add(child);
                }
            }
        }

        /// <summary>
        /// Returns the key index of the named attribute.
        /// CodedException will be thrown if used on hash based items.
        /// </summary>
        /// <param name="name">name of the attribute</param>
        /// <returns>the key index of the attribute</returns>
        public int h (string name)
        {
            int result;
            if (hashMode)
            {
                throw new CodedException("rsbHashItem", "Using a key index is not applicable for a hashtable based item.");
            }
            result = vectorItem.T(name);
            return result;
        }

        /// <summary>
        /// retrieve the value of an attribute whose name is given,
        /// searching the child items too. If the attribute holds
        /// multiple values CodedException will be thrown.
        /// </summary>
        /// <param name="name">name of the attribute to retrieve from the item</param>
        /// <returns>the value of the attribute</returns>
        public string i (string name)
        {
            string result = tI(name, true);
            return result;
        }

        /// <summary>
        /// retrieve the value of an attribute whose name is given
        /// as a String. If the attribute holds multiple values
        /// CodedException will be thrown.
        /// </summary>
        /// <param name="name">name of the attribute to retrieve from the item</param>
        /// <param name="searchChildren">defines whether or not to search the child items</param>
        /// <returns>the value of the attribute</returns>
        public virtual string tI (string name, bool searchChildren)
        {
            Aux criteria = null;
            string result;
            if (hashMode)
            {
                // Hash items parse the name with the store's flag. A name that fails to parse
                // gives null rather than an exception.
                criteria = Auc.P(name, hashItem.o());
            }
            else
            {
                // Vector items use the whole name as B without parsing it.
                criteria = new Aux();
                criteria.B = name;
            }
            if (criteria == null)
            {
                result = null;
            }
            else
            {
                result = tI(criteria, searchChildren);
            }
            return result;
        }

        /// <summary>
        /// Retrieves the value of an attribute using the specified search criteria.
        /// </summary>
        /// <param name="criteria">the search criteria</param>
        /// <param name="searchChildren">defines whether or not to search the child items</param>
        /// <returns>the value of the attribute matching the criteria</returns>
        public virtual string tI (Aux criteria, bool searchChildren)
        {
            string value = null;
            Abt values = null;
            AyG found;
            string result;
            // When m is set no value is read; the result is the text of found.s() over the
            // attribute names collected from this item and, if asked, from its children.
            if (criteria.m)
            {
                found = new AyG();
                collectAttrNames(criteria, found, searchChildren);
                value = string.Concat(found.s());
            }
            else
            {
                if (criteria.T == null)
                {
                    values = tH(criteria.B, searchChildren);
                }
                else
                {
                    // With T set, the lookup key joins T and B with a colon: T "a" and B "b" look
                    // up "a:b".
                    values = tH(criteria.T + ":" + criteria.B, searchChildren);
                }
                if (values != null)
                {
                    if (criteria.g)
                    {
                        // An e of -1 asks for the number of values as text: three values give "3".
                        if (criteria.e == -1)
                        {
                            value = string.Concat(values.k());
                        }
                        else
                        {
                            // e counts from 1, so e 2 over the values "x","y" returns "y". When e
                            // exceeds the count, the result stays null.
                            if (values.k() >= criteria.e)
                            {
                                value = (string)values.c(criteria.e - 1);
                            }
                        }
                    }
                    else
                    {
                        // Without g a single value is required: two or more values throw CodedException, one
                        // value is returned, and none leaves the result null.
                        if (values.k() > 1)
                        {
                            throw new CodedException("rsb:item", "More than one value is available for the attribute '" + criteria.B + "'. Please be explicit by using a name of the form attrname#1.");
                        }
                        if (values.k() == 1)
                        {
                            value = (string)values.c(0);
                        }
                    }
                }
            }
            result = value;
            return result;
        }

        /// <summary>
        /// Returns the value of the named attribute at the given index,
        /// indexing starting from 1, searching the child items too.
        /// </summary>
        /// <param name="name">attribute name</param>
        /// <param name="index">the index to use when retrieving the value</param>
        /// <returns>the value of the attribute at the index</returns>
        public string a (string name, int index)
        {
            string result = Fl(name, true, index);
            return result;
        }

        /// <summary>
        /// Returns the value of the named attribute at the given index,
        /// indexing starting from 1. If the value is not found, null is returned.
        /// </summary>
        /// <param name="name">the name of an attribute to retrieve from the item</param>
        /// <param name="searchChildren">defines whether or not to search the child items</param>
        /// <param name="index">the index to use when retrieving the value</param>
        /// <returns>the value of the attribute at the index</returns>
        public virtual string Fl (string name, bool searchChildren, int index)
        {
            string value;
            Abt values;
            bool flag;
            Aux criteria;
            string result;

            // Value indexes start at 1, so index 2 reads the second value, element 1 of the list.
            // Zero is rejected here.
            if (index == 0)
            {
                throw new CodedException("rsb:item", "Attribute value index cannot be 0. Attribute value index start from 1.");
            }
            
            value = null;
            values = null;
            flag = hashMode ? hashItem.o() : vectorItem.qU();
            criteria = Auc.P(name, flag);

            if (hashMode)
            {
                // Hash items reject a name that parses to null or that sets g or m.
                if (criteria == null || criteria.g || criteria.m)
                {
                    throw new CodedException("rsb:item", "Invalid attribute name: '" + name + "'.");
                }
                if (criteria.T == null)
                {
                    values = tH(criteria.B, searchChildren);
                }
                else
                {
                    values = tH(criteria.T + ":" + criteria.B, searchChildren);
                }
            }
            else
            {
                // Vector items look the values up by criteria.I rather than by the T and B key.
                values = tH(criteria.I, searchChildren);
            }
            // An index past the last value gives null rather than throwing: with two values, index
            // 3 returns null.
            if (values != null && values.k() >= index)
            {
                value = (string)values.c(index - 1);
            }
            
            result = value;
            
            return result;
        }

        /// <summary>
        /// retrieve the value of an attribute whose index is a given position.
        /// And if that attribute has multiple values an CodedException is thrown.
        /// </summary>
        /// <param name="position">the index of the attribute to retrieve from the item</param>
        /// <returns>the value of the attribute at the position, or null if it does not exist</returns>
        public virtual string E (int position)
        {
            string result;
            if (hashMode)
            {
                throw new CodedException("rsbHashItem", "Using an index is not applicable for a hashtable based item.");
            }
            // Positions here are 0-based over the value list, unlike the 1-based value indexes. A
            // position out of range gives null.
            if (position < 0 || position >= vectorItem.qO().k())
            {
                result = null;
            }
            else
            {
                // A list at the position means several values, so a single-value read refuses it.
                // Only a string or null is returned; any other type throws.
                if (vectorItem.o(position) is Abt)
                {
                    throw new CodedException("rsb:item", "More than one value is available for the attribute at index '" + position + "'. Please be explicit by using the getAttr(index, arrayIndex) method.");
                }
                if (vectorItem.o(position) is string)
                {
                    result = (string)vectorItem.o(position);
                }
                else
                {
                    if (vectorItem.o(position) == null)
                    {
                        result = null;
                    }
                    else
                    {
                        throw new CodedException("rsbgetAttrCount", "Object type returned by getValue is not supported:" + vectorItem.o(position).GetType().Name);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// retrieve the value of an attribute whose index is a given position.
        /// </summary>
        /// <param name="position">the index of the attribute to retrieve from the item</param>
        /// <param name="valueIndex">the array index of the attribute (starts from 1)</param>
        /// <returns>the value of the attribute at the position and value index</returns>
        public virtual string tI (int position, int valueIndex)
        {
            string result;
            if (hashMode)
            {
                throw new CodedException("rsbHashItem", "Using an index is not applicable for a hashtable based item.");
            }
            result = vectorItem.R(position, valueIndex);
            return result;
        }

        /// <summary>
        /// return the number of values (including multi values) in an attribute,
        /// searching the child items too.
        /// </summary>
        /// <param name="name">the name of the attribute</param>
        /// <returns>the number of values in the item attribute, or 0 if attribute not found</returns>
        public int y (string name)
        {
            int result = tJ(name, true);
            return result;
        }

        /// <summary>
        /// return the number of values (including multi values) in an attribute.
        /// </summary>
        /// <param name="name">the name of the attribute</param>
        /// <param name="searchChildren">whether to search in child items</param>
        /// <returns>the number of values in the item attribute, or 0 if attribute not found</returns>
        public virtual int tJ (string name, bool searchChildren)
        {
            int count = 0;
            Abt values = null;
            bool flag = hashMode ? hashItem.o() : vectorItem.qU();
            Aux criteria = Auc.P(name, flag);
            int result;
            // Unlike tI, a name that does not parse, or one with m set, throws CodedException here instead of
            // returning null.
            if (criteria == null || criteria.m)
            {
                throw new CodedException("rsb:item", "Invalid attribute name: '" + name + "'.");
            }
            if (criteria.T == null)
            {
                values = tH(criteria.B, searchChildren);
            }
            else
            {
                values = tH(criteria.T + ":" + criteria.B, searchChildren);
            }

            if (values != null)
            {
                // With g set and at least e values the count is 1, otherwise it is the full count.
                // With three values, e 2 gives 1 and e 5 gives 3.
                if (criteria.g && values.k() >= criteria.e)
                {
                    count = 1;
                }
                else
                {
                    count = values.k();
                }
            }
            
            result = count;
            
            return result;
        }

        /// <summary>
        /// get the number of values of an attribute given its index.
        /// CodedException will be thrown if used on hash based items.
        /// </summary>
        /// <param name="position">index of the attribute</param>
        /// <returns>the number of values of the attribute at the position</returns>
        public virtual int T (int position)
        {
            int result;
            if (hashMode)
            {
                throw new CodedException("rsbHashItem", "Using an index is not applicable for a hashtable based item.");
            }
            if (position < 0 || position >= vectorItem.qO().k())
            {
                result = 0;
            }
            else
            {
                // A list counts its elements, a string counts as one value and null as none; any
                // other type throws CodedException.
                if (vectorItem.o(position) is Abt)
                {
                    result = ((Abt)vectorItem.o(position)).k();
                }
                else
                {
                    if (vectorItem.o(position) is string)
                    {
                        result = 1;
                    }
                    else
                    {
                        if (vectorItem.o(position) == null)
                        {
                            result = 0;
                        }
                        else
                        {
                            throw new CodedException("rsbgetAttrCount", "Object type returned by getValue is not supported:" + vectorItem.o(position).GetType().Name);
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Retrieves the values of the named attribute from this item, or from the
        /// first child item holding it when the item itself has none.
        /// </summary>
        /// <param name="name">the name of the attribute to retrieve</param>
        /// <param name="searchChildren">whether to search the child items</param>
        /// <returns>the vector of values set to this attribute or null if no value could be found</returns>
        public virtual Abt tH (string name, bool searchChildren)
        {
            Abt values = null;
            int index;
            Amm child;
            Abt result;
            // The guard makes a re-entered call return null instead of recursing, so a child tree
            // that leads back to this item ends the search there rather than looping without end.
            // The flag is cleared again once this item and its children are done.
            if (!searching)
            {
                searching = true;
                if (hashMode)
                {
                    values = hashItem.Q(name);
                }
                else
                {
                    values = vectorItem.z(name);
                }
                // The item's own values always win. The children are asked only when the store
                // returned null, in list order, and the first child that yields values ends the
                // search.
                if (values == null && searchChildren && children != null)
                {
                    for (index = 0; index < children.k(); index++)
                    {
                        child = (Amm)children.c(index);
                        values = child.tH(name, searchChildren);
                        if (values != null)
                        {
                            // Setting the index to the count ends the loop after the first hit,
                            // the same as a break.
                            index = children.k();
                        }
                    }
                }
                searching = false;
            }

            result = values;
            
            return result;
        }

        /// <summary>
        /// Retrieving this attribute value from this item using the attribute name.
        /// </summary>
        /// <param name="name">the name of the attribute to retrieve</param>
        /// <param name="searchChildren">whether to search the child items</param>
        /// <returns>the first value set to this attribute or null if no value could be found</returns>
        public virtual string tD (string name, bool searchChildren)
        {
            Abt values = tH(name, searchChildren);
            string result;
            // An empty list gives null, the same as a missing attribute.
            if (values == null || values.k() < 1)
            {
                result = null;
            }
            else
            {
                result = (string)values.c(0);
            }
            return result;
        }

        /// <summary>
        /// retrieve all the child items of this item.
        /// </summary>
        /// <returns>a vector of items that are children to this item</returns>
        public virtual Abt qB ()
        {
            // As in E, the list is created on demand and returned live, so changes to it alter
            // this item's children.
            Abt result;
            if (children == null)
            {
                children = new Abt();
            }
            result = children;
            return result;
        }

        /// <summary>
        /// Returns the names of the attributes matching the search string, searching the child items too.
        /// </summary>
        /// <param name="search">the search string</param>
        /// <returns>the names of the matching attributes</returns>
        public Abt M (string search)
        {
            Abt result = this.tV(search, true);
            return result;
        }

        /// <summary>
        /// Collects the names of the attributes matching the criteria into the given table,
        /// searching the child items when requested.
        /// </summary>
        /// <param name="criteria">the search criteria</param>
        /// <param name="found">the table receiving the names</param>
        /// <param name="searchChildren">whether to search the child items</param>
        private void collectAttrNames (Aux criteria, AyG found, bool searchChildren)
        {
            int index;
            Amm child;
            // Same guard as in tH: an item reached again while its own search is running adds
            // nothing, so a cycle in the child tree cannot recurse forever.
            if (!searching)
            {
                // the guard flag prevents re-entering this block recursively
                searching = true;
                if (hashMode)
                {
                    hashItem.x(criteria, found, searchChildren);
                }
                else
                {
                    vectorItem.j(criteria, found, searchChildren);
                }
                // Children are searched after the store has filled the table, and all of them
                // share that one table, so names from every level end up together.
                if (searchChildren && children != null)
                {
                    for (index = 0; index < children.k(); index++)
                    {
                        child = (Amm)children.c(index);
                        child.collectAttrNames(criteria, found, searchChildren);
                    }
                }
                searching = false;
            }
        }

        /// <summary>
        /// Returns the names of the attributes matching the search string.
        /// A null search string is treated as "*:*".
        /// </summary>
        /// <param name="search">the search string</param>
        /// <param name="searchChildren">whether to search the child items</param>
        /// <returns>the names of the matching attributes</returns>
        public virtual Abt tV (string search, bool searchChildren)
        {
            AyG found;
            bool flag;
            Aux criteria;
            Abt names;
            AyA keys;
            Abt result;

            if (search == null)
            {
                // A null search means every name, the same as "*:*".
                search = "*:*";
            }

            found = new AyG();
            flag = hashMode ? hashItem.o() : vectorItem.qU();
            criteria = Auc.P(search, flag);
            // A search that does not parse gives an empty list, never null.
            if (criteria == null)
            {
                result = new Abt();
            }
            else
            {
                collectAttrNames(criteria, found, searchChildren);
                names = new Abt();
                // Names are read back from the table's keys, so their order is that of the key
                // enumeration.
                keys = Auc.Cu(found);
                while (keys.qD())
                {
                    names.Add(keys.qH());
                }
                
                result = names;
            }
            return result;
        }

        /// <summary>
        /// Sets the value of an attribute that is already present in this item.
        /// </summary>
        /// <param name="name">the name of the attribute</param>
        /// <param name="value">the value to set</param>
        /// <returns>true if the attribute is present and had its value set, false otherwise or on error</returns>
        public virtual bool tK (string name, string value)
        {
            bool result;
            try
            {
                // existingOnly is true here. Any CodedException becomes false instead of propagating.
                result = this.setAttrValue(name, value, true);
            }
            catch (CodedException)
            {
                result = false;
            }
            return result;
        }

        /// <summary>
        /// Sets the value of an attribute.
        /// Example: _item.setAttr(&quot;isShowGreen&quot;, &quot;true&quot;);
        /// </summary>
        /// <param name="name">The name of the attribute to set the value.</param>
        /// <param name="value">The value that the attribute is set to.</param>
        public virtual void tZ (string name, string value)
        {
            // The store's result is ignored.
            this.setAttrValue(name, value, false);
        }

        /// <summary>
        /// Sets the values of an attribute to a vector of values.
        /// </summary>
        /// <param name="name">The name of the attribute to set the value.</param>
        /// <param name="values">Vector object list to set.</param>
        public void L (string name, Abt values)
        {
            Aux criteria;
            if (hashMode)
            {
                // Hash items parse the name and store the values under criteria.I; a name that
                // parses to null or sets g or m throws CodedException. Vector items use the raw name.
                criteria = Auc.P(name, hashItem.o());
                if (criteria == null || criteria.g || criteria.m)
                {
                    throw new CodedException("rsb:item", "Invalid attribute name: '" + name + "'.");
                }
                WC(criteria.I, values);
            }
            else
            {
                WC(name, values);
            }
        }

        /// <summary>
        /// Sets the value of an attribute in the underlying attribute store.
        /// </summary>
        /// <param name="name">The name of the attribute to set the value.</param>
        /// <param name="value">The value that the attribute is set to.</param>
        /// <param name="existingOnly">flag passed to the attribute store</param>
        private bool setAttrValue (string name, string value, bool existingOnly)
        {
            bool result;
            if (hashMode)
            {
                result = hashItem.b(name, value, existingOnly);
            }
            else
            {
                result = vectorItem.o(name, value, existingOnly);
            }
            return result;
        }

        /// <summary>
        /// Set all child items of this item using the passed parameter.
        /// </summary>
        /// <param name="items">a vector of items to add as childs to this item</param>
        public virtual void Yl (Abt items)
        {
            children = items;
        }

        /// <summary>
        /// Sets the attribute to the given value.
        /// </summary>
        /// <param name="name">The name of the attribute to set the value.</param>
        /// <param name="value">The value that the attribute is set to.</param>
        public virtual void WC (string name, string value)
        {
            if (hashMode)
            {
                hashItem.Wt(name, value);
            }
            else
            {
                vectorItem.u(name, value);
            }
        }

        /// <summary>
        /// Sets the attribute to the given value; only applies to hashtable based items.
        /// </summary>
        /// <param name="name">The name of the attribute to set the value.</param>
        /// <param name="value">The value that the attribute is set to.</param>
        public virtual void M (string name, string value)
        {
            // Vector items are left unchanged, without an error.
            if (hashMode)
            {
                hashItem.Wt(name, value);
            }
        }

        /// <summary>
        /// Set the value of a property in item to a vector.
        /// </summary>
        /// <param name="name">The name of the attribute to set the value.</param>
        /// <param name="values">A vector of values that the attribute is set to.</param>
        public virtual void WC (string name, Abt values)
        {
            if (hashMode)
            {
                hashItem.Wt(name, values);
            }
            else
            {
                vectorItem.d(name, values);
            }
        }

        /// <summary>
        /// Puts all attributes of the passed hash into this item
        /// </summary>
        /// <param name="attributes">the hash of attributes to put into this item</param>
        public void d (AyG attributes)
        {
            if (hashMode)
            {
                hashItem.b(attributes);
            }
            else
            {
                throw new CodedException("rsbVectorItem", "Hashes are not supported in vector based items.");
            }
        }

        /// <summary>
        /// do not use this function it is just for debug.
        /// </summary>
        /// <returns>a string representation of this object</returns>
        public override string ToString ()
        {
            string result;
            if (hashMode)
            {
                result = hashItem.ToString();
            }
            else
            {
                result = vectorItem.ToString();
            }
            return result;
        }

        /// <summary>
        /// Change the mode (hashtable or vector) to be used to access items. When the mode changes,
        /// the current item content is dropped and a new empty store is created.
        /// </summary>
        /// <param name="useVectors">use vector and list based item.</param>
        public void Q (bool useVectors)
        {
            if (hashMode == useVectors)
            {
                hashMode = !useVectors;
                if (hashMode)
                {
                    hashItem = new ArP(false);
                    vectorItem = null;
                }
                else
                {
                    hashItem = null;
                    vectorItem = new Art(false);
                }
            }
        }

        /// <summary>
        /// Returns the key index table; not available for hashtable based items.
        /// </summary>
        /// <returns>the key index table</returns>
        public AyG T ()
        {
            AyG result;
            if (hashMode)
            {
                throw new CodedException("rsbHashItem", "Getting key index is not applicable for a hashtable based item.");
            }
            else
            {
                result = vectorItem.qp();
            }
            return result;
        }

        /// <summary>
        /// Sets the key index table; not available for hashtable based items.
        /// </summary>
        /// <param name="keyIndex">the key index table</param>
        public void s (AyG keyIndex)
        {
            if (hashMode)
            {
                throw new CodedException("rsbHashItem", "Setting key index is not applicable for a hashtable based item.");
            }
            else
            {
                vectorItem.Q(keyIndex);
            }
        }

        /// <summary>
        /// Returns the vectorMode.
        /// True if the item handles vectors, false otherwise
        /// </summary>
        public bool v ()
        {
            bool result = !hashMode;
            return result;
        }

        /// <summary>
        /// Returns the values.
        /// </summary>
        public Abt b ()
        {
            Abt result;
            if (hashMode)
            {
                throw new CodedException("rsbHashItem", "Getting values is not applicable for a hashtable based item.");
            }
            else
            {
                result = vectorItem.qO();
            }
            return result;
        }

        /// <summary>
        /// Sets the values.
        /// </summary>
        public void a (Abt values)
        {
            if (hashMode)
            {
                throw new CodedException("rsbHashItem", "Setting values is not applicable for a hashtable based item.");
            }
            else
            {
                vectorItem.Xn(values);
            }
        }

        /// <summary>
        /// Returns the hashtableMode.
        /// True if the item handles name/pair attributes, false otherwise
        /// </summary>
        public bool d ()
        {
            bool result = hashMode;
            return result;
        }

        /// <summary>
        /// Gets the item node property value for a given node property name
        /// </summary>
        /// <param name="name">The property name to find</param>
        /// <returns>The property value as string if found, null otherwise</returns>
        public virtual string YB (string name)
        {
            string key = null;
            string result;
            // Lookups use the CS form of the name; a name that CS maps to null finds nothing.
            if ((key = Auc.CS(name)) == null)
            {
                result = null;
            }
            else
            {
                if (nodeProps == null)
                {
                    result = null;
                }
                else
                {
                    result = (string)nodeProps.i(key);
                }
            }
            return result;
        }

        /// <summary>
        /// Returns the node properties, creating an empty table when there are none.
        /// </summary>
        /// <returns>the node properties; never null</returns>
        public virtual AyG qe ()
        {
            // The table is created on demand and returned live, so callers never get null and
            // their changes alter this item.
            AyG result;
            if (nodeProps == null)
            {
                nodeProps = new AyG();
            }
            result = nodeProps;
            return result;
        }

        /// <summary>
        /// Sets the item node property value for a given node property name and value
        /// </summary>
        /// <param name="name">The property name to set</param>
        /// <param name="value">The property value to set</param>
        public virtual void WF (string name, string value)
        {
            // Nothing is stored when Auc.L holds for the name or the value, or when CS yields
            // null. The CS form is the key, matching YB and WX.
            if (!Auc.L(name) && !Auc.L(value) && (name = Auc.CS(name)) != null)
            {
                if (nodeProps == null)
                {
                    nodeProps = new AyG();
                }
                nodeProps.n(name, value);
            }
        }

        /// <summary>
        /// remove a specified node property from this item
        /// </summary>
        /// <param name="name">The property name to remove</param>
        /// <param name="value">value must match the property value of this item</param>
        public virtual void WX (string name, string value)
        {
            string current;
            if (nodeProps != null && !Auc.L(name) && !Auc.L(value) && (name = Auc.CS(name)) != null)
            {
                current = (string)nodeProps.i(name);
                // The property is removed only when its stored value equals the given one;
                // string.Equals here is an ordinal, case-sensitive comparison.
                if (current != null && current.Equals(value))
                {
                    nodeProps.d(name);
                }
            }
        }
    }
}
