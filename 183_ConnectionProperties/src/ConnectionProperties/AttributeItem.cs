namespace ConnectionProperties {
    using System;
    using System.Collections;
    /// <summary>
    /// Named attribute container backed by exactly one of two stores: vectorImpl when
    /// useVectorBased is true, hashtableImpl otherwise. Every public member branches on that flag,
    /// so the unused store field stays null and must never be touched.
    /// </summary>
    internal class AttributeItem {
		#region -- Constructors --

		/// <summary>
		/// Defaults to the name "anonymous", not thread safe, and list based. This differs from the
		/// three-argument constructor's documentation, which gives false as the useVector default.
		/// </summary>
		public AttributeItem() : this("anonymous", false, true) {
		}

		/// <summary>
		/// Same defaults as the parameterless constructor, but with a caller-chosen name.
		/// </summary>
		public AttributeItem(string rootName) : this(rootName, false, true) {
		}

		/// <summary>
		/// Creates an instance of AttributeItem
		/// </summary>
		/// <param name="rootName">Specifies the name of the root element. It is an optional
		/// parameter with default value of anonymous.
		/// </param>
		/// <param name="threadsafe">Specifies if the item API instances created from this Item
		/// need to be thread safe. If true, then the API exposed by objects created by this Item
		/// would run in thread safe mode.  
		/// </param>
		/// <param name="useVector">Specifies if the "useVector" property of API instances created by
		/// this Item. This parameter is optional, and a default value of false indicates
		/// the Item would be using the NameValueCollection to store the attributes. If true,
		/// then the Vector based container would be used.
		/// </param>
		public AttributeItem(string rootName, bool threadsafe, bool useVector) {
			// Only the store matching useVector is created; the other field keeps its null
			// initializer.
			this.Name = rootName;
			useVectorBased = useVector;
			if(useVectorBased) {
				vectorImpl = new VectorStore(threadsafe);
			} else {
				hashtableImpl = new HashStore(threadsafe);
			}
		}

        /// <summary>
        /// Creates an instance of AttributeItem using a vector based implementation.
        /// </summary>
        /// <param name="rootName">Specifies the name of the root element.</param>
        /// <param name="impl">The implementation of the vector based item.</param>
        public AttributeItem(string rootName, VectorStore impl) {
            // The given store is adopted as is and not copied, so this item and the caller share
            // it.
            this.Name = rootName;
            useVectorBased = true;
            vectorImpl = impl;
        }

        /// <summary>
        /// Creates an instance of AttributeItem using a hashtable based implementation.
        /// </summary>
        /// <param name="rootName">Specifies the name of the root element.</param>
        /// <param name="impl">The implementation of the hashtable based item.</param>
        public AttributeItem(string rootName, HashStore impl) {
            // The given store is adopted as is and not copied, so this item and the caller share
            // it.
            this.Name = rootName;
            useVectorBased = false;
            hashtableImpl = impl;
        }
        #endregion -- Constructors --

        #region -- Public API --
        #region -- Static Methods --
        /// <summary>
        /// Builds a new item from store copies made by VectorStore.b or HashStore.D. Child items
        /// are copied into a fresh list only when useAttribs is true, and settings are copied one
        /// by one through SetSetting, so its filtering rules apply again. Throws if item is null.
        /// </summary>
        public static AttributeItem Duplicate(AttributeItem item, bool useAttribs) {
            AttributeItem retItem = null;

            if(item.useVectorBased == true) {
                retItem = new AttributeItem(item.Name, VectorStore.b(item.vectorImpl));
            } else {
                retItem = new AttributeItem(item.Name, HashStore.D(item.hashtableImpl));
            }

            // A new list is created here, so adding children to the copy later does not change the
            // source's child list. The child items themselves are shared.
            if(useAttribs == true && item.itemattribs != null) {
                retItem.itemattribs = new IRecordList();
                retItem.itemattribs.s(item.itemattribs);
            }

            // SetSetting skips blank names and values and any name that AttributeNames.xf rejects,
            // so the copy can hold fewer settings than the source.
            if(item.special != null) {
                ChildIterator keys = AttributeNames.xa(item.special);
                while(keys.Xm()) {
                    string key = (string)keys.oz();
                    retItem.SetSetting(key, (string)item.special.a(key));
                }
            }

            // The attribute name order is applied last, after the stores and settings are in
            // place.
            retItem.ReplaceValues(item.GetValueList());

            return retItem;
        }

        /// <summary>
        /// Like Duplicate, but a list-based source is rebuilt from its attribute hash. The child
        /// list is shared by reference when useAttribs is true, not copied, and settings are not
        /// carried over.
        /// </summary>
        public static AttributeItem Snapshot(AttributeItem item, bool useAttribs) {
            string rootName = item.Name;
            bool isVector = item.useVectorBased;
            AttributeItem retItem = null;

            if(isVector == true) {
                // The new store takes its thread-safety flag from the source. HasItems returns
                // that flag despite its name.
                VectorStore vecImpl = new VectorStore(item.HasItems());
                try {
                    // A QueueException is swallowed, so the copy may come out empty instead of
                    // failing. GetHash never throws on this list-based branch.
                    vecImpl.j(item.GetHash());
                } catch(QueueException) {
                }
                // The name order is reapplied only on the list-based path. The hash-based path
                // relies on HashStore.P to carry it.
                retItem = new AttributeItem(rootName, vecImpl);
                retItem.ReplaceValues(item.GetValueList());
            } else {
                HashStore hashImpl = HashStore.P(item.hashtableImpl);
                retItem = new AttributeItem(rootName, hashImpl);
            }
            
            // This assigns the same list object, so later AddChild or ClearChildren calls on
            // either item affect both.
            if(useAttribs == true) {
                retItem.itemattribs = item.itemattribs;
            }
            
            return retItem;
        }
        #endregion

        /// <summary>
        /// Replaces the contents of this item with the contents of the given item.
        /// </summary>
        /// <param name="item">Item from which to take the contents.</param>
        /// <param name="useAttribs">True if the child items need to be taken over too.</param>
        public void AssignFrom(AttributeItem item, bool useAttribs) {
            // Rebuilds this item in place from item, and can switch it between list-based and
            // hash-based storage. Settings are left as they were. Child items are replaced by the
            // source's shared list only when useAttribs is true.
            Name = item.Name;

            if(item.useVectorBased == true) {
                // Same rebuild as in Snapshot: a failed hash transfer is swallowed and leaves an
                // empty store.
                VectorStore vecImpl = new VectorStore(item.HasItems());
                try {
                    vecImpl.j(item.GetHash());
                } catch(QueueException) {
                }
                // The flag and the store field are set together, so the item is never left list
                // based with a null vectorImpl. The previous hashtableImpl is left in place but
                // ignored while the flag is true.
                useVectorBased = true;
                vectorImpl = vecImpl;
            } else {
                HashStore hashImpl = HashStore.P(item.hashtableImpl);
                useVectorBased = false;
                hashtableImpl = hashImpl;
            }

            if(useAttribs == true) {
                itemattribs = item.itemattribs;
            }

            // Runs on both paths. The hash-based branch depends on HashStore.R to apply the name
            // list.
            ReplaceValues(item.GetValueList());
        }

        /// <summary>
        /// Creates a copy of this item holding the attributes matching the given
        /// pattern and returns the new item.
        /// </summary>
        /// <param name="item">The attribute name pattern.</param>
        /// <param name="aAtrs">True if the child items are consulted as well.</param>
        /// <returns>The copy of the item</returns>
        public virtual AttributeItem CreateView(string item, bool aAtrs) {
            // Despite its name, this holds the thread-safety flag of the current store. It is
            // passed as the threadsafe argument below, so the view keeps both the storage kind and
            // the thread-safety setting of this item.
            bool usevector = false;

            if(useVectorBased == true) {
                usevector = vectorImpl.O();
            } else {
                usevector = hashtableImpl.P();
            }

            AttributeItem dupitem = new AttributeItem(Name, usevector,
                                                       useVectorBased);
            // When aAtrs is true, names found only in child items are also copied, with their
            // resolved values, into the view's own storage. The view gets no child list.
            ItemList keyar = QueryValues(item, aAtrs);

            for(int i = 0; i < keyar.y(); i++) {
                string aname = (string)keyar.F(i);

                if(useVectorBased == true) {
                    // The list-based path copies every value of the attribute. The hash-based path
                    // below copies only the first value through GetAttribute.
                    dupitem.SetAttrValues(aname, new ItemList((System.Collections.ICollection)FindValues(aname, aAtrs)));
                } else {
                    dupitem.SetAttr(aname, GetAttribute(aname, aAtrs));
                }
            }

            return dupitem;
        }

        /// <summary>
        /// Tells if the API is being exposed to the external world or not.
        /// Since this is being used internally, the API does not worry about
        /// synchronization.
        /// </summary>
        /// <returns>True if not exposed externally, false otherwise.</returns>
        public bool HasItems() {
            // Returns the store's thread-safety flag, not a count of children.
            bool threadSafe = false;
            if (useVectorBased == true) {
                threadSafe = vectorImpl.O();
            } else {
                threadSafe = hashtableImpl.P();
            }

            return threadSafe;
        }

        /// <summary>
        /// Tells the API if the API is being exposed to the external world or not.
        /// Since this is being used internally, the API does not worry about
        /// synchronization.
        /// </summary>
        /// <param name="tsafe">Shows if the API can be exposed externally,
        /// or just used internally. True signifies it can be exposed
        /// externally, false signifies it cannot be exposed externally and used
        /// only internally, which is the default.</param>
        public void SetFlag(bool tsafe) {
            // Changes only the active store's flag. Items already created from this one keep the
            // flag they were given.
            if (useVectorBased == true) {
                vectorImpl.M(tsafe);
            } else {
                hashtableImpl.g(tsafe);
            }
        }

        /// <summary>
        /// Sets the object represented by this item as a "child" in 
        /// the "parent" object. This API would makes sense only if this
        /// item is being used as a recursive item -- i.e. contain item objects
        /// as members, which does not makes sense when using attribute
        /// based APIs to get/set values.
        /// </summary>
        /// <param name="parent">The parent item which would have
        /// this item as a member.</param>
        public virtual void AddChild(AttributeItem parent) {
            // An item is added at most once; a repeat call returns without change. Children are
            // searched in insertion order by FindValues, ReadValue and CollectAttributes, so the
            // first one added wins a lookup.
            if (itemattribs == null) {
                itemattribs = new IRecordList();
            } else {

                if(itemattribs.Contains(parent)) {
                    return;
                }
            }
            itemattribs.Add(parent);
        }

        /// <summary>
        /// Gets the item attributes
        /// </summary>
        /// <returns>vector of item attributes representing all the child items of this item</returns>
        public virtual IRecordList GetChildren() {
            // Creates the list on first access, so callers never receive null and may add to the
            // returned list directly.
            if (itemattribs == null) {
                itemattribs = new IRecordList();
            }
            return itemattribs;
        }

        /// <summary>
        /// Sets the item attributes explicitly.
        /// </summary>
        /// <param name="itemattribs">new item attributes for this item.</param>
        public virtual void SetChildren(IRecordList itemattribs) {
            // Stores the reference without copying it. Null is accepted and makes child lookups be
            // skipped.
            this.itemattribs = itemattribs;
        }

        /// <summary>
        /// Clears all the item attributes of this item. Child items if any, are removed
        /// from this item vector.
        /// </summary>
        public virtual void ClearChildren() {
            // Empties the shared list in place, which also affects any item that received the same
            // list through Snapshot, AssignFrom or SetChildren.
            if (itemattribs != null) {
                itemattribs.Clear();
            }
        }

        /// <summary>
        /// Appends an attribute value on the item. If the attribute name already exists, it
        /// is converted to an array of String's and the new value is appended.
        /// If the attribute name doesn't already exist, this is the same as
        /// setattr.
        /// </summary>
        /// <param name="aname">Specifies the attribute name</param>
        /// <param name="aval">Specifies the attribute value.</param>
        public virtual void AppendAttribute(string aname, string aval) {
            if (useVectorBased == true) {
                vectorImpl.M(aname, aval);
            } else {
                hashtableImpl.Q(aname, aval);
            }
        }

        /// <summary>
        /// Clears an attribute from the item
        /// </summary>
        /// <param name="aname">Specifies the attribute name</param>
        public virtual void ClearAttribute(string aname) {
            // A null name or "*" or "*:*" leaves anames null, which the stores receive as the
            // request to clear everything. Any other pattern is first expanded to matching names,
            // looked up in this item only.
            ItemList anames = null;
            if (aname != null &&
                aname.Equals("*") == false &&
                aname.Equals("*:*") == false) {
                anames = QueryValues(aname, false);
            }

            if (useVectorBased == true) {
                vectorImpl.R(anames);
            } else {
                hashtableImpl.Z(anames);
            }
        }
        
        /// <summary>
        /// Returns the hash object of this item.
        /// </summary>
        /// <returns>The hash of this item for which this method was called.</returns>
        public PropertyMap GetHash() {
            // Only list-based items have a hash; calling this on a hash-based item always throws.
            PropertyMap retHash = null;

            if(useVectorBased == true) {
                retHash = vectorImpl.g();
            } else {
                throw new QueueException("rsbVectorItem", "The attribute hash is not available for the Vector items."); 
            }

            return retHash;
        }
        
        /// <summary>
        /// Returns the attribute name vector of this item.
        /// </summary>
        /// <returns>The vector of the attribute names of this item.</returns>
        public ItemList GetValueList() {
            // Returns the store's own name list, not a copy. AddValue depends on that to change
            // the store in place.
            ItemList ret = null;

            if(useVectorBased == true) {
                ret = vectorImpl.E();
            } else {
                ret = hashtableImpl.w();
            }

            return ret;
        }

        /// <summary>
        /// Adds an attribute name to the list of attribute names.
        /// </summary>
        /// <param name="aname">Name to be added.</param>
        public void AddValue(string aname) {
            // Writes straight into the live name list of the store.
            ItemList anames = GetValueList();
            anames.Add(aname);
        }

        /// <summary>
        /// Sets the list of attribute names for this item.
        /// </summary>
        /// <param name="aan">Vector of attribute names to set.</param>
        public void ReplaceValues(ItemList aan) {
            if (useVectorBased == true) {
                vectorImpl.N(aan);
            } else {
                hashtableImpl.R(aan);
            }
        }

        /// <summary>
        /// Copies the contents of the item passed in. The item passed is
        /// not touched. Only the item for which this method was called, is
        /// changed.
        /// </summary>
        /// <param name="anotherItem">Item from which to copy the contents.</param>
        /// <param name="hier">
        /// if false: The child items specified within this item are not copied. Only
        /// the attributes are copied. Otherwise, everything including the child items
        /// are copied.
        /// </param>
        public virtual void CopyFrom(AttributeItem anotherItem, bool hier) {
            // Attributes are copied between stores of the same kind only. If anotherItem uses the
            // other kind, its matching store field is null.
            if (useVectorBased == true) {
                vectorImpl.L(anotherItem.vectorImpl);
            } else {
                hashtableImpl.U(anotherItem.hashtableImpl);
            }

            // Child items are appended to this item's existing children, not used to replace them,
            // and the child items themselves are shared.
            if (hier == true && anotherItem.itemattribs != null) {
                if (itemattribs == null) {
                    itemattribs = new IRecordList();
                }
                itemattribs.s(anotherItem.itemattribs);
            }
        }

        /// <summary>
        /// Gets the key index for an attribute.
        /// </summary>
        /// <param name="aname">Name of the attribute.</param>
        /// <returns>An index for the attribute.</returns>
        public int GetKeyPosition(string aname) {
            // Works only for hash-based items; list-based items always throw here.
            int retAVal = 0;

            if (useVectorBased == true) {
                throw new QueueException("rsbHashItem", "Using a key index is not applicable for a hashtable based item."); 
            }

            retAVal = hashtableImpl.F(aname);

            return retAVal;
        }

        /// <summary>
        /// Searches for the given attribute name in this item and gets the first
        /// occurrence of its value. If the attribute does not exist, 
        /// null is returned. Usage of this method is not recommended, but
        /// provided for compatibility with older versions.
        /// </summary>
        /// <param name="aname">Specifies the attribute name whose value is required.
        /// This attribute name can be of the form, 'attrname#xxx', where 'xxx' is index
        /// into the attribute values, if more than one value is present for this
        /// attribute. If index is not specified, then value at index 0 is returns.
        /// </param>
        /// <returns>
        /// The attribute value is returned, if one is available. Otherwise
        /// null is returned.
        /// </returns>
        public string GetAttr(string aname) {
            // Always falls back to child items when the name is not held locally.
            string retStr = GetAttribute(aname, true);

            return retStr;
        }

        /// <summary>
        /// Searches for the given attribute name and returns the first occurrence
        /// of its value. If the attribute does not exist or there is no value for this
        /// attribute, null is returned.
        /// </summary>
        /// <param name="aname">Specifies the attribute name whose value
        /// is required.
        /// </param>
        /// <returns>
        ///A string that is the first occurrence of the attribute value, else null if
        /// either the attribute by that name does not exist or there is no value
        /// for the attribute.
        /// </returns>
        public virtual string GetAttribute(string aname, bool res) {
            // In list mode the name goes through AttributeNames.y first, so forms such as 'name#2'
            // or wildcard patterns are recognized. In hash mode the name is looked up literally
            // and the first value is returned.
            string retStr = null;

            if (useVectorBased == true) {
                AttributeRef attrElems = AttributeNames.y(aname,
                                               vectorImpl.O());
                // A name that AttributeNames.y cannot parse yields null instead of an exception.
                if (attrElems == null) {
                    retStr = null;
                } else {
                    retStr = GetAttributeRef(attrElems, res);
                }
            } else {
                retStr = (string)ReadValue(aname, res, -1);
            }

            return retStr;
        }
        
        /// <summary>
        /// Gets the value associated with the attribute element provided.
        /// The attribute element contains the attribute name and an index
        /// allowing to get the necessary attribute value.
        /// </summary>
        /// <param name="att">The attribute element.</param>
        /// <param name="useParentRes">Tells if the search needs to continue
        /// up the ancestors in case the attribute is not found in this item.</param>
        /// <returns>The attribute value.</returns>
        public virtual string GetAttributeRef(AttributeRef att, bool useParentRes) {
            string retStr = null;
            ItemList attrValsAr = null;

            // A wildcard reference returns the number of matching names as text, for example "3"
            // when three names match. It does not return a value.
            if (att.y == true) {
                PropertyMap tempHash = new PropertyMap();
                CollectAttributes(att, tempHash, useParentRes);
                retStr = "" + tempHash.R();
            } else {
                attrValsAr = FindValues(att.t, useParentRes);
                if (attrValsAr != null) {
                    // With an explicit index, -1 means count the values ("name#" style), and 1..n
                    // picks that value. For example, index 2 of values [a, b] returns "b", and
                    // index 3 returns null because it is out of range.
                    if (att.R == true) {
                        if (att.U == -1) {
                            retStr = "" +attrValsAr.y();
                        } else if (attrValsAr.y() >= att.U) {
                            retStr = (string) attrValsAr.F(att.U - 1);
                        }
                    } else if(attrValsAr.y() > 1) {
                        throw new QueueException("rsb:item", ("More than " +
                                "one value is available for the attribute '" + att.o + 
                                "'. Please be explicit by using a name of the form attrname#1."));
                    } else if (attrValsAr.y() == 1) {
                        retStr = (string) attrValsAr.F(0);
                    }
                }
            }
            return retStr;
        }
        
        /// <summary>
        /// Query a particular attribute name occurrence and get the value if
        /// available.
        /// </summary>
        /// <param name="aname">Specifies the name of the attribute whose value is
        /// needed.</param>
        /// <param name="index">Specifies the index corresponding to the particular
        /// occurrence of the attribute name whose value is needed. For getting the first 
        /// occurrence,
        /// the index has to be 1, for getting the second occurrence, the index has to
        /// be 2, etc.
        /// </param>
        /// <returns>The value present at the corresponding index for the attribute of
        /// of the attribute, null if no value can be found.</returns>
        public string GetNthValue(string aname, int index) {
            string retObj = GetIndexedValue(aname, true, index);

            return retObj;
        }

        /// <summary>
        /// The index is 1-based on input. Zero throws, and negative values are passed on after
        /// decrementing.
        /// </summary>
        public virtual string GetIndexedValue(string aname, bool useParentRes, int index) {
            string retStr = null;

            if (index == 0) {
                throw new QueueException("rsb:item", "Attribute value index " +
                              "cannot be 0. Attribute value index start from 1.");
            }
            // Converted to the 0-based index the stores use: 1 becomes 0.
            index--;

            if (useVectorBased == true) {
                AttributeRef attrFound = AttributeNames.y(aname,
                        vectorImpl.O());
                // Only a plain name is accepted here, since the index is already given as an
                // argument. Indexed and wildcard forms are rejected.
                if ((attrFound == null) || 
                        (attrFound.R == true || attrFound.y == true)) {
                    throw new QueueException("rsb:item", "Invalid attribute name: '" +
                                  aname + "'.");
                }
                retStr = (string)ReadValue(attrFound.t, useParentRes, index);
            } else {
                retStr = (string)ReadValue(aname, useParentRes, index);
            }

            return retStr;
        }
        
        /// <summary>
        /// Gets an attribute value occurrence by its name identifier.
        /// </summary>
        /// <param name="anameIndex">Specifies the index into the attribute
        /// names in this item. Index should be a value between { 0, num-1 } where
        /// num is the number of attribute names within this item.
        /// </param>
        /// <returns>A string that is the attribute value in the key index anameIndex.</returns>
        public virtual string GetValueAtIndex(int anameIndex) {
            // Works only for hash-based items. The messages say "hashtable" but are raised for
            // list-based ones.
            string retStr = null;

            if (useVectorBased == true) {
                throw new QueueException("rsbHashItem", "Using an index is not applicable "
                                          + "for a hashtable based item.");
            }

            // An index outside the values list returns null instead of throwing.
            if (anameIndex < 0 || anameIndex >= hashtableImpl.a().y()) {
                retStr = null;
            } else if(hashtableImpl.j(anameIndex) is ItemList) {
                throw new QueueException("rsb:item", ("More than " +
                                "one value is available for the attribute at index '" + anameIndex + 
                                "'. Please be explicit by using the getAttr(index, arrayIndex) method."));
            } else if (hashtableImpl.j(anameIndex) is string) {
                retStr = (string)hashtableImpl.j(anameIndex);
            }else if (hashtableImpl.j(anameIndex) == null) {
                retStr = null;
            } else {
                throw new QueueException("rsbgetAttrCount", (("Object type returned by getValue is not supported:") + hashtableImpl.j(anameIndex).GetType().Name));
            }

            return retStr;
        }

        /// <summary>
        /// Gets an attribute value at the given index of the given name, by its name identifier. In place of using a "name#num" to 
        /// get at one index of the name-value pair, the user can directly use this interface to get that value.
        /// </summary>
        /// <param name="anameIndex">
        /// Specifies the index into the attribute names in this item. Index should be a value between { 0, num-1 } where
        /// num is the number of attribute names within this item.
        /// </param>
        /// <param name="avalueIndex">
        /// Specifies the index into this name-value pair.
        /// </param>
        /// <returns>A string that is the attribute value in the key index anameIndex.</returns>
        public virtual string GetArrayValue(int anameIndex, int avalueIndex) {
            // Only the storage-kind check happens here; bounds handling is left to HashStore.H.
            string retStr = null;

            if (useVectorBased == true) {
                throw new QueueException("rsbHashItem", "Using an index is not applicable "
                                          + "for a hashtable based item.");
            }

            retStr = hashtableImpl.H(anameIndex, avalueIndex);

            return retStr;
        }
        
        /// <summary>
        /// Query for the number of occurrences of a particular attribute value.
        /// </summary>
        /// <param name="aname">The attribute name for which the number of occurrences
        /// are being queried.</param>
        /// <returns>Number of occurrences of the attribute specified.</returns>
        public int GetAttrCount(string aname) {
            int noOfVals = CountAttr(aname, true);

            return noOfVals;
        }

        /// <summary>
        /// In list mode, a name with a valid explicit index counts as 1 occurrence. If the index is
        /// past the end, the whole value count is returned instead. Wildcard names throw.
        /// </summary>
        public virtual int CountAttr(string aname, bool useParentRes) {
            int retInt = 0;
            ItemList attrFoundAr=null;

            bool isVector = (useVectorBased == true) ? vectorImpl.O() : hashtableImpl.P();
            if(useVectorBased == true) {
                AttributeRef attrFound = AttributeNames.y(aname,
                        isVector);
                if((attrFound == null) || 
                        (attrFound.y == true)) {
                    throw new QueueException("rsb:item", "Invalid attribute name: '" +
                                  aname + "'.");
                }
                attrFoundAr = FindValues(attrFound.t, useParentRes);
                if (attrFoundAr != null) {
                    if (attrFound.R == true &&
                               attrFoundAr.y() >= attrFound.U) {
                        retInt = 1;
                    } else {
                        retInt = attrFoundAr.y();
                    }
                }
            } else {
                attrFoundAr = FindValues(aname, useParentRes);
                if (attrFoundAr != null) {
                    retInt = attrFoundAr.y();
                }
            }

            return retInt;
        }
        
        /// <summary>
        /// The number of occurrences of an attribute name in this item can be queried by
        /// using this method.
        /// </summary>
        /// <param name="anameIndex">The index of the attribute name into the key vector
        /// against which the number of occurrences are queried.</param>
        /// <returns>The number of occurrences of the attribute name in this item.</returns>
        public virtual int CountValuesAt(int anameIndex) {
            // Returns 0 for an index out of range or a null slot. A single string value counts as
            // 1, and a list counts as its length.
            int retInt = 0;

            if (useVectorBased == true) {
                throw new QueueException("rsbHashItem", "Using an index is not applicable "
                                             + "for a hashtable based item.");
            }

            if (anameIndex < 0 || anameIndex >= hashtableImpl.a().y()) {
                retInt = 0;
            } else if(hashtableImpl.j(anameIndex) is ItemList) {
                retInt = ((ItemList)hashtableImpl.j(anameIndex)).y();
            } else if (hashtableImpl.j(anameIndex) is string) {
                retInt = 1;
            } else if (hashtableImpl.j(anameIndex) == null) {
                retInt = 0;
            } else {
                throw new QueueException("rsbgetAttrCount", (("Object type returned by getValue is not supported:") + hashtableImpl.j(anameIndex).GetType().Name));
            }

            return retInt;
        }

        /// <summary>
        /// Query a particular attribute name occurrence and get the value if
        /// available.This method also checks its context objects to 
        /// get the value.
        /// </summary>
        /// <param name="aname">Specifies the name of the attribute whose value is
        /// needed.
        /// </param>
        /// <param name="useParentRes">
        /// Specifies whether to use parent resolution -- i.e should this method consult
        /// context for getting a particular attribute value. The context contains the
        /// current 'state' which allows this method to get a value correctly.
        /// </param>
        /// <returns>The value that is associated with the attribute,
        /// null if no attribute by that name exists or there is no value
        /// for the attribute</returns>
        public virtual string TryGetAttr(string aname,
                bool useParentRes) {
            // Passes index 0, the first value, and maps QueueException to null, so a missing
            // attribute and a store error look the same to the caller.
            try {
                return (string)ReadValue(aname, useParentRes, 0);
            } catch (QueueException) {
                return null;
            }
        }
        
        /// <summary>
        /// Gets all occurrences of the specified attribute if any. This is used internally,
        /// so the threadSafe flag for the returned vector is not set correctly since its just
        /// being used internally.
        /// </summary>
        /// <param name="attrName">Specifies the attribute name whose occurrences
        /// are required.
        /// </param>
        /// <param name="useParentRes">Whether to use resolvedstore to get the attribute.</param>
        /// <returns>
        ///A vector containing all the occurrences of the attribute value, else null, if either
        ///the attribute by that name does not exist or there are no occurrences
        ///for that attribute.
        /// </returns>
        public virtual ItemList FindValues(string attrName,
                                              bool useParentRes) {
            // The recur guard makes a re-entrant visit to this item return null. That stops
            // infinite loops when child lists form a cycle, such as an item listed among its own
            // children. The try/finally makes sure the flag is cleared even after an exception.
            ItemList retVal = null;

            if (this.recur == false) {
                this.recur = true;
                try {
                    if (useVectorBased == true) {
                        retVal = vectorImpl.a(attrName);
                    } else {
                        retVal = hashtableImpl.M(attrName);
                    }

                    // Child items are searched only when nothing is found locally, and the first
                    // child with a result wins.
                    if (retVal == null && useParentRes == true && itemattribs != null) {
                        for (int ctr = 0; ctr < itemattribs.L(); ctr++) {
                            AttributeItem tmpItem = (AttributeItem)itemattribs.L(ctr);
                            retVal = tmpItem.FindValues(attrName, useParentRes);
                            if (retVal != null) {
                                break;
                            }
                        }
                    }
                } finally {
                    this.recur = false;
                }
            }

            return retVal;
        }
        
        /// <summary>
        /// Gets a particular occurrence of the specified attribute along with its
        /// value if any.
        /// </summary>
        /// <param name="attrName">Specifies the attribute name whose value is required.</param>
        /// <param name="useParentRes">Whether to use resolvedstore to get the attribute.</param>
        /// <param name="index">index of the attribute value to be returned.</param>
        /// <returns>
        ///The value of the specified attribute if one can be found, and is valid.
        ///Otherwise null.
        /// </returns>
        public virtual object ReadValue(string attrName,
                bool useParentRes, int index) {
            // Uses the same recur guard and first-match order as FindValues. Index here is already
            // 0-based.
            object retObj = null;

            if (this.recur == false) {
                this.recur = true;
                try {
                    if (useVectorBased == true) {
                        retObj = vectorImpl.c(attrName, index);
                    } else {
                        retObj = hashtableImpl.y(attrName, index);
                    }

                    if (retObj == null && useParentRes == true && itemattribs != null) {
                        for (int ctr = 0; ctr < itemattribs.L(); ctr++) {
                            AttributeItem tmpItem = (AttributeItem)itemattribs.L(ctr);
                            retObj = tmpItem.ReadValue(attrName, useParentRes, index);
                            if (retObj != null) {
                                break;
                            }
                        }
                    }
                } finally {
                    this.recur = false;
                }
            }

            return retObj;
        }

        /// <summary>
        /// Gets the item attributes if any
        /// </summary>
        /// <returns>vector of item attributes representing all the child items of this item</returns>
        public virtual IRecordList EnsureChildren() {
            // Behaves exactly like GetChildren.
            if (itemattribs == null) {
                itemattribs = new IRecordList();
            }
            return itemattribs;
        }

        /// <summary>
        /// Gets all attribute names of this item.
        /// </summary>
        /// <returns>vector of unique attribute names for this item.</returns>
        public ItemList Query(string attrPattern) {
            // Always includes child items in the search.
            ItemList retVal = QueryValues(attrPattern, true);

            return retVal;
        }

        /// <summary>
        /// Gets all occurrences of the specified attribute if any. This is used internally,
        /// so the threadSafe flag for the returned vector is not set correctly since its just
        /// being used internally.
        /// </summary>
        /// <param name="attrElem">Specifies the attribute elem to get all
        /// occurrences
        /// </param>
        /// <param name="useParentRes">Whether to use resolvedstore to get the attribute.</param>
        private void CollectAttributes(AttributeRef attrElem, PropertyMap store,
                bool useParentRes) {
            // Unlike the lookups, this visits every child and merges all matches into store. The
            // recur guard still stops cycles.
            if (this.recur == false) {
                this.recur = true;
                try {
                    if (useVectorBased == true) {
                        vectorImpl.a(attrElem, store, useParentRes);
                    } else {
                        hashtableImpl.j(attrElem, store, useParentRes);
                    }

                    if (useParentRes == true && itemattribs != null) {
                        for (int ctr = 0; ctr < itemattribs.L(); ctr++) {
                            AttributeItem tmpItem = (AttributeItem)itemattribs.L(ctr);
                            tmpItem.CollectAttributes(attrElem, store, useParentRes);
                        }
                    }
                } finally {
                    this.recur = false;
                }
            }
        }

        /// <summary>
        /// Gets all attribute names of this item matching a pattern.
        /// </summary>
        /// <param name="attrPattern">The pattern to search for.
        /// </param>
        /// <param name="res">If resolution should be used.</param>
        /// <returns>vector of unique attribute names for this item.</returns>
        public virtual ItemList QueryValues(string attrPattern, bool res) {
            // A null pattern means every name, "*:*".
            if (attrPattern == null) {
                attrPattern = "*:*";
            }

            PropertyMap allAttrs = new PropertyMap();

            bool isVector = (useVectorBased == true) ? vectorImpl.O() : hashtableImpl.P();
            AttributeRef attrElem = AttributeNames.y(attrPattern, isVector);

            // An invalid pattern returns an empty list instead of throwing.
            if (attrElem == null) {
                return new ItemList();
            }

            CollectAttributes(attrElem, allAttrs, res);

            ItemList retVal = new ItemList();
            // The result comes from the keys of the merged map, so each name appears once even
            // when this item and several children define it. Ordering follows PropertyMap
            // enumeration.
            ChildIterator names = AttributeNames.xa(allAttrs);
            while (names.Xm()) {
                retVal.Add(names.oz());
            }

            return retVal;
        }

        /// <summary>
        /// Sets the value of the specified attribute.
        /// </summary>
        /// <param name="aname">The attribute name to set.</param>
        /// <param name="aval">The attribute value to set.</param>
        /// <returns>
        ///returns true is the object was successfully set.
        ///returns false if the attribute value did not exist.
        /// </returns>
        public virtual bool TrySetAttr(string aname, string aval) {
            // With justCheck true, the stores are asked only whether the attribute exists. Any
            // QueueException is reported as false.
            try {
                return SetValueInternal(aname, aval, -1, true);
            } catch (QueueException) {
                return false;
            }
        }

        /// <summary>
        /// Sets the value of the specified attribute.
        /// </summary>
        /// <param name="aname">The attribute name to set.</param>
        /// <param name="aval">The attribute value to set.</param>
        public virtual void SetAttr (string aname, string aval) {
            SetValueInternal(aname, aval, -1, false);
        }
        
        /// <summary>
        /// Sets the value of the specified attribute.
        /// </summary>
        /// <param name="aname">The attribute name to set.</param>
        /// <param name="aval">The attribute value to set.</param>
        /// <param name="avalIdx">Constraint is that the attribute must exist for 
        /// the index to make sense. In cases when an attribute does not exist, if a
        /// non -1 value is specified for this parameter, the method returns
        /// without doing anything.
        /// </param>
        public virtual void SetAttrAt(string aname, string aval, int avalIdx) {
            // The index is honoured only by the hash-based store; the list-based path ignores
            // avalIdx.
            SetValueInternal(aname, aval, avalIdx, false);
        }

        /// <summary>
        /// Sets the given values for the named attribute.
        /// </summary>
        /// <param name="aname">Attribute name to set.</param>
        /// <param name="aval">Attribute values to set.</param>
        public void SetValuesFor(string aname, ItemList aval) {
            // Rejects indexed or wildcard names. In list mode the parsed field j is used as the
            // name, not the raw string.
            if (useVectorBased == true) {
                AttributeRef attrElem = AttributeNames.y(aname,
                                              vectorImpl.O());
                if ((attrElem == null) ||
                        (attrElem.R == true || attrElem.y == true)) {
                    throw new QueueException("rsb:item", "Invalid attribute name: '" +
                                  aname + "'.");
                }
                SetAttrValues(attrElem.j, aval);
            } else {
                SetAttrValues(aname, aval);
            }
        }
        
        /// <summary>
        /// Sets a single value onto an attribute.
        /// </summary>
        /// <param name="aname">The attribute name to set.</param>
        /// <param name="aval">The attribute value to set for the attribute aname.</param>
        /// <param name="avalIdx">The attribute value index to be set. A value of -1
        /// implies that the value is to be appended.
        /// </param>
        /// <param name="justCheck">Whether to just check existence and not set value.</param>
        /// <returns>true is the object was successfully set, else,
        ///returns false if the attribute value did not exist.</returns>
        private bool SetValueInternal(string aname, string aval, int avalIdx, bool justCheck) {
            bool retVal = false;

            if (useVectorBased == true) {
                // avalIdx is not passed on to the list-based store.
                retVal = vectorImpl.R(aname, aval, justCheck);
            } else {
                retVal = hashtableImpl.P(aname, aval, avalIdx, justCheck);
            }

            return retVal;
        }

        /// <summary>
        /// Sets the value of the attribute at the given key index.
        /// </summary>
        /// <param name="anameIdx">The key index of the attribute to set.</param>
        /// <param name="aval">The attribute value to set for the given attribute.</param>
        public virtual void SetValueAt(int anameIdx, string aval) {
            // An attribute holding more than one value cannot be overwritten by key index; use
            // SetArrayValue instead.
            if (useVectorBased == true) {
                throw new QueueException("rsbHashItem", "Using an index is not applicable "
                                             + "for a hashtable based item.");
            }

            if(hashtableImpl.j(anameIdx) is ItemList) {
                throw new QueueException("rsb:item", ("More than " +
                                "one value is available for the attribute at index '" + anameIdx + 
                                "'. Please be explicit by using the getAttr(index, arrayIndex, aval) method."));
            }

            hashtableImpl.R(aval, anameIdx);
        }
        
        /// <summary>
        /// Sets the value of the specified attribute.
        /// </summary>
        /// <param name="anameIdx">The key index of the attribute to set.</param>
        /// <param name="aval">The attribute value to set.</param>
        /// <param name="avalIdx">The attribute value index into the attribute values
        /// for the given attribute name. A value of -1 implies the new value is to be
        /// added</param>
        public virtual void SetArrayValue(int anameIdx, string aval, int avalIdx) {
            if (useVectorBased == true) {
                throw new QueueException("rsbHashItem", "Using an index is not applicable "
                                             + "for a hashtable based item.");
            }

            hashtableImpl.c(aval, anameIdx, avalIdx);
        }
        
        /// <summary>
        /// Sets the vector of attributes to the item.
        /// </summary>
        /// <param name="attrs">The vector of attributes to be set for the item.</param>
        public virtual void ReplaceChildren(IRecordList attrs) {
            // Does the same as SetChildren: the list is stored by reference.
            itemattribs = attrs;
        }

        /// <summary>
        /// Sets one value of the specified attribute to the specified value.
        /// </summary>
        /// <param name="aname">Specifies the name of the attribute to be set.</param>
        /// <param name="aval">The attribute value to set.</param>
        public virtual void SetAttribute(string aname, string aval) {
            if (useVectorBased == true) {
                vectorImpl.IX(aname, aval);
            } else {
                // An index of -1 is passed for the hash-based store.
                hashtableImpl.R(aname, aval, -1);
            }
        }

        /// <summary>
        /// Sets one value of the specified attribute to the specified value.
        /// Only applies to vector based items.
        /// </summary>
        /// <param name="aname">Specifies the name of the attribute to be set.</param>
        /// <param name="aval">The attribute value to set.</param>
        public virtual void SetVectorAttr(string aname, string aval) {
            // Has no effect on hash-based items.
            if (useVectorBased == true) {
                vectorImpl.IX(aname, aval);
            } 
        }
        
        /// <summary>
        /// Sets the vector of values of the specified attribute to the specified values.
        /// This does NOT append the vector of values to any existing values so the earlier
        /// values are lost, if any.
        /// </summary>
        /// <param name="aname">Specifies the name of the attribute to be set.</param>
        /// <param name="aval">The vector of attribute values to set.</param>
        public virtual void SetAttrValues(string aname, ItemList aval) {
            if (useVectorBased == true) {
                vectorImpl.IX(aname, aval);
            } else {
                hashtableImpl.g(aname, aval);
            }
        }

        /// <summary>
        /// Sets the attributes of this item -- probably all the namevalue pairs
        /// of the item are given as PropertyMap object to this method.
        /// </summary>
        /// <param name="attribs">The PropertyMap containing name/value mapping.</param>
        public void SetHash(PropertyMap attribs) {
            // Only list-based items accept a hash; hash-based items always throw, whatever the
            // message says.
            if (useVectorBased == true) {
                vectorImpl.j(attribs);
            } else {
                throw new QueueException("rsbVectorItem", "Hashes are not supported in vector based items."); 
            }
        }

        /// <summary> 
        /// Converts the object to a string.
        /// </summary>
        /// <returns>A system.String</returns>
        public override string ToString() {
            string retVal;

            if(useVectorBased == true) {
                retVal = vectorImpl.ToString();
            } else {
                retVal = hashtableImpl.ToString();
            }

            return retVal;
        }

        /// <summary>
        /// Switches the internal implementation between the Vector based one and
        /// the hashtable based one. This has no effect if called when the requested
        /// impl is already in place.
        /// </summary>
        /// <param name="useVector">true sets the internal implementation to a
        /// hashtable based impl, whereas false sets the internal impl to a
        /// Vector implementation of the attributes.
        /// </param>
        public void SetVectorMode(bool useVector) {
            // Note the inverted flag: true selects hash-based storage and false selects list-based
            // storage. A real switch discards every attribute and gives the new store a threadsafe
            // value of false. Child items and settings are kept.
            if(useVectorBased != (!useVector)) {
                useVectorBased = (!useVector);
                if(useVectorBased == true) {
                    vectorImpl = new VectorStore(false);
                    hashtableImpl = null;
                } else {
                    vectorImpl = null;
                    hashtableImpl = new HashStore(false);
                }
            }
        }

        /// <summary>
        /// Gets the key index implementation of the given instance of the item.
        /// In a vector based item, this method would throw an exception since no
        /// key index implementation is available for such items.
        /// </summary>
        /// <returns>The PropertyMap instance which serves as a key index.</returns>
        public PropertyMap GetKeys() {
            // Hash-based only. The stored map is returned, not a copy.
            PropertyMap ret;

            if(useVectorBased == true) {
                throw new QueueException("rsbHashItem", "Getting key index is not applicable"
                                          + " for a hashtable based item.");
            }
            ret = hashtableImpl.v();

            return ret;
        }

        /// <summary>
        /// Sets the key index implementation of the given instance of the item.
        /// In a vector based item, this method would throw an exception since no
        /// key index implementation is available for such items.
        /// </summary>
        /// <param name="newIdx">new key index implementation.</param>
        public void SetKeys(PropertyMap newIdx) {
            // Replaces the key index of the hash-based store. Keeping it consistent with the
            // values list is up to the caller.
            if(useVectorBased == true) {
                throw new QueueException("rsbHashItem", "Setting key index is not applicable"
                                          + " for a hashtable based item.");
            }
            hashtableImpl.c(newIdx);
        }

        /// <summary>
        /// Tells if the item is hashtable based.
        /// </summary>
        /// <returns>true if the item is hashtable based, false otherwise.</returns>
        public bool IsHashBased() {
            bool retTS = !useVectorBased;

            return retTS;
        }

        /// <summary>
        /// Gets the values associated with the attribute name index into the key vector.
        /// This method would throw an exception if invoked with a vector based item
        /// since such items do not maintain a values vector.
        /// </summary>
        /// <returns>The vector of values.</returns>
        public ItemList GetValues() {
            // Hash-based only; the stored values list is returned.
            ItemList retVal;

            if(useVectorBased == true) {
                throw new QueueException("rsbHashItem", "Getting values is not applicable"
                                          + " for a hashtable based item.");
            }

            retVal = hashtableImpl.a();
            return retVal;
        }

        /// <summary>
        /// Sets the values vector of the item. This method would throw an exception if
        /// invoked with a Vector based item since such items do not maintain
        /// a separate values holder. 
        /// </summary>
        /// <param name="newVals">The new values holder for this item.</param>
        public void SetValues(ItemList newVals) {
            if(useVectorBased == true) {
                throw new QueueException("rsbHashItem", "Setting values is not applicable"
                                          + " for a hashtable based item.");
            }
            hashtableImpl.a(newVals);
        }

        /// <summary>
        /// Tells if the item is vectorbased - just for information - no setter
        /// is available.
        /// </summary>
        /// <returns>true if the item is vector based, false otherwise.</returns>
        public bool IsVectorBased() {
            bool retVal = useVectorBased;
            return retVal;

        }

        /// <summary>
        /// Settings are kept apart from attributes and are never searched in child items. A name
        /// that AttributeNames.xf rejects returns null.
        /// </summary>
        public virtual string GetSetting(string aname) {
            string localAttrName = null;

            if((localAttrName = AttributeNames.xf(aname)) == null) {
                return null;
            }

            if(special == null) {
                return null;
            }

            return (string)special.a(localAttrName);
        }

        /// <summary>
        /// Creates the map on first access and returns it live, so callers can change it.
        /// </summary>
        public virtual PropertyMap GetSettings() {
            if(special == null) {
                special = new PropertyMap();
            }

            return special;
        }

        public virtual void SetSetting(string sname, string sval) {
            string localAttrName;

            // Blank names or values are ignored without error, so a setting cannot be set to an
            // empty value this way.
            if(AttributeNames.g(sname) || AttributeNames.g(sval) || (localAttrName = AttributeNames.xf(sname)) == null) {
                return;
            }

            if(special == null) {
                special = new PropertyMap();
            }

            special.j(localAttrName, sval);
        }

        /// <summary>
        /// Removes the setting only when its current value equals sval exactly; any other value
        /// leaves it in place.
        /// </summary>
        public virtual void RemoveSetting(string sname, string sval) {
            string localAttrName;

            if(special == null || AttributeNames.g(sname) || AttributeNames.g(sval) || (localAttrName = AttributeNames.xf(sname)) == null) {
                return;
            }

            string tempVal = (string)special.a(localAttrName);

            if(tempVal == null || !tempVal.Equals(sval)) {
                return;
            }

            special.Remove(localAttrName);
        }
        #endregion -- Public API --
        #region -- Instance Variables --            
        /// <summary>indicates which type of implementation to use for the internal impl.</summary>
        bool useVectorBased = true;

        /// <summary>The impl based on the Vector for the attributes.</summary>
        VectorStore vectorImpl = null;

        /// <summary>The impl based on the Hashtable for the attributes.</summary>
        HashStore hashtableImpl = null;

        /// <summary>Specifies a recursive context - used internally.</summary>
        bool recur = false;
        
        /// <summary>The name of the root element of the item.</summary>
        public string Name = null;

        /// <summary>The contained items -- defines the recursive item.</summary>
        private IRecordList itemattribs = null;
        
        /// <summary>
        /// Named settings kept beside the attributes. Created lazily, and copied by Duplicate only.
        /// </summary>
        private PropertyMap special = null;
        #endregion -- Instance Variables --
    }
}
