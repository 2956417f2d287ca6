using System;
using System.Collections;

namespace DataProvider
{
  // CacheTable class represents the node item.

  internal class CacheTable
  {
//--------------------------------------------------------- constructors

    public CacheTable () : this ("anonymous")
    {
    }
    
    public CacheTable (string name) : this (name, false)
    {
    }
    
    private bool _isVector = true;
    // This member is instantiated when this item holds vector based structure
    private VectorItem _vectorData = null;
    
    // This member is instantiated when this item holds hash base structure
    private HashItem _hashData = null;
    // Guards against resolving through the same item twice.
    private bool _resolving = false;
    // When an item is contained by another item, this member holds
    // the items that contains.
    private ValueList _containedItems = null;
    // Item name
    public string Name = null;

    // Holds the states of the named states in this items
    private ColumnConverter _states = null;

    /**
    * Creates a new vector based container item.
    *
    * @param name The name of the container item.
    * @param flag The flag passed to the underlying structure.
    */
    public CacheTable (string name, bool flag)
    {
      Name = name;
      // _isVector still holds its initializer value true here, so only a VectorItem is created.
      // The other constructors set the mode explicitly.
      if (_isVector)
      {
        _vectorData = new VectorItem (flag);
      }
      else
      {
        _hashData = new HashItem (flag);
      }
    }

    /**
    * Constructor that accepts a vector based data structure to create a new item.
    *
    * @param name The name of this item.
    * @param data The vectored data structure.
    */
    public CacheTable (string name, VectorItem data)
    {
      Name = name;
      _isVector = true;
      _vectorData = data;
    }
    
    /**
    * Constructor that accept a hash-based data structure to create a new item.
    *
    * @param name The name of the item.
    * @param data The hash-based data structure.
    */
    public CacheTable (string name, HashItem data)
    {
      Name = name;
      _isVector = false;
      _hashData = data;
    }
    
    /**
    * Clones the given item to another item. The item can be either a vector or hash based
    * container item. 
    *
    * @param item The item to be cloned.
    * @param deep Determine whether the containing items should be copied as well.
    */
    public static CacheTable Clone (CacheTable item, bool deep)
    {    
      CacheTable result = null;
      if (item.IsVectorBased())
      {
        result = new CacheTable (item.Name, VectorItem.r ((VectorItem)item._vectorData));
      }
      else
      {
        result = new CacheTable (item.Name, HashItem.r ((HashItem)item._hashData));
      }
      // The copied list is new, but it holds the same CacheTable instances. The containing items
      // themselves are not cloned.
      if (deep && item._containedItems != null)
      {
        result._containedItems = new ValueList ();
        for (int i = 0; i < item._containedItems.W (); i++)
        {
          CacheTable child = (CacheTable) item._containedItems.T (i);
          result._containedItems.Add (child);
        }
      }
      // Metadata goes through SetMetadata, so entries it would reject are not carried over.
      if (item._states != null) {
        ItemEnumerator ie = AttributeNameParser.by (item._states);
        while (ie.PR ()) {
          string state = (string)ie.Pa ();  
          result.SetMetadata (state, (string)item._states.C(state));
        }
      }
      result.SetValues(item.GetValues ());
      return result;
    }

    /// <summary>
    /// This starts from the default "anonymous" item. CopyFrom then overwrites the name and the
    /// structure.
    /// </summary>
    public static CacheTable CopyOf(CacheTable item, bool deep)
    {
      CacheTable copy = new CacheTable();
      copy.CopyFrom(item, deep);
      return copy;
    }

    public void CopyFrom(CacheTable item, bool deep)
    {
      Name = item.Name;
      if (item.IsVectorBased ())
      {
        VectorItem vectorData = new VectorItem (item.IsEmpty ());
        // If reading the source's attribute hash raises DataAccessException, the copy keeps
        // whatever the new VectorItem starts with. Values are still copied below.
        try { 
          vectorData.v (item.GetVectorItems ());
        } catch (DataAccessException) {
        }
        _isVector = true;
        _vectorData = vectorData;
      }
      else
      {
        HashItem hashData = new HashItem (item.IsEmpty(), ((HashItem)item._hashData).q(), ((HashItem)item._hashData).A(), ((HashItem)item._hashData).M());
        Name = item.Name;
        _isVector = false;
        _hashData = hashData;
      }
      if (deep) {
        // A deep copy shares the source's list instance, so adding or clearing containing items on
        // either item affects both. Metadata is not copied here, unlike Clone.
        _containedItems = item._containedItems;
      }
      SetValues(item.GetValues());
    }

    /**
    * Creates a copy of this item holding the attributes that match the query,
    * using a structure similar to the original one.    
    *
    * @param query The query that identifies the requested attributes.
    * @return A copy of this item with the required attributes.
    */
    public virtual CacheTable SelectAttributes(string query, bool resolveReslection)
    {
      // The new item takes the flag of this item's structure.
      bool isVector = false;
      if (_isVector)
      {
        isVector = _vectorData.Y();
      }
      else
      {
        isVector = _hashData.D ();
      }
      CacheTable result = new CacheTable(this.Name, isVector);
      // resolveReslection also decides whether containing items contribute matches and values.
      ValueList items = this.MatchAttributes (query, resolveReslection);
      // Build the result based on the query passed.
      for (int i = 0; i < items.W (); i++)
      {
        string attrName = (string)items.T (i);
        if (_isVector)
        {
          result.AddAttributeValues(attrName, new ValueList((System.Collections.ICollection)LookupValues (attrName, resolveReslection)));
        }
        else
        {
          result.SetValue(attrName, ResolveValue(attrName, resolveReslection));
        }
      }
      return result;
    }

    /**
    * Returns the flag of the underlying structure.
    * 
    * @return The flag of the vector or hash structure.  
    */
    public bool IsEmpty ()
    {
      bool result;
      if (_isVector)
      {
        result = _vectorData.Y ();
      }
      else
      {
        result = _hashData.D ();
      }
      return result;
    }

    /**
    * Sets the flag of the underlying structure.
    *
    * @param flag The new flag value.
    */
    public void SetFlag(bool flag)
    {
      if (_isVector)
      {
        ((VectorItem) _vectorData).C (flag);
      }
      else
      {
        ((HashItem) _hashData).D (flag);
      }
    }

    /**
    * Sets a reference to this item from the parent item.
    * The aim of this link is to navigate upward from the child item
    * to the parent one. The parent is added only once.
    *
    * @param parent The parent item.     
    */
    public virtual void AddChildIfAbsent (CacheTable parent)
    {
      if (_containedItems == null)
      {
        _containedItems = new ValueList ();
      }
      for (int i = 0; i < _containedItems.W (); i++)
      {
        // The comparison is by reference, so a distinct but equal item is still added.
        CacheTable item = (CacheTable) _containedItems.r (i);
        if (item == parent)
          return;
      }
      _containedItems.Add (parent);
    }
    
    /**
    * Gets the parents of this item.
    * Several parents can exist since an item can have more than one parent (containership).
    *
    * @return Vector containing the parents of this item.
    */
    public virtual ValueList GetChildren ()
    {
      ValueList parents;
      // The list is created on first access and returned live, so callers that add to it change
      // this item's containing items.
      if (_containedItems == null)
      {
        _containedItems = new ValueList ();
      }
      parents = _containedItems;
      return parents;
    }

    /**
    * Sets the parents of this items.
    * 
    * @param parents Parents of this items.
    */
    public virtual void SetChildren (ValueList parents)
    {
      // The given list is kept by reference, not copied. Later changes by the caller show up here.
      _containedItems = parents;
    }

    /**
     * This function resets all contained item information.
     */
    public virtual void ClearChildren ()
    {
      if (_containedItems != null)
      {
        _containedItems.Clear ();
      }
    }

    /**
    * Sets the value of a specified attribute.
    *
    * @param attr The name of the attribute.
    * @param value The value of the attribute.     
    */
    public virtual void SetAttribute(string attr, string value)
    {
      if (_isVector)
      {
        ((VectorItem) _vectorData).D (attr, value);
      }
      else
      {
        _hashData.l(attr, value);
      }
    }
    
    /**
    * Removes an attribute from the given item.
    * 
    * @param attr The name of the attribute.
    */
    public virtual void RemoveAttribute (string _attr)
    {
      ValueList attrs = null;
      // For null, "*" and "*:*", attrs stays null and is passed to the structure as is, instead of
      // a matched list.
      if (_attr != null && !_attr.Equals ("*") && !_attr.Equals ("*:*"))
      {
        attrs = this.MatchAttributes(_attr, false);
      }
      if (_isVector)
      {
        ((VectorItem) _vectorData).l (attrs);
      }
      else
      {
        _hashData.K (attrs);
      }
    }

    public ColumnConverter GetVectorItems ()
    {
      ColumnConverter result;
      if (_isVector)
      {
        result = ((VectorItem) _vectorData).X ();
      }
      else
      {
        // Only vector-based items expose the attribute hash.
        throw new DataAccessException ("rsbVectorItem", "The attribute hash is not available for the Vector items.");
      }
      return result;
    }

    public ValueList GetValues()
    {
      ValueList result;
      if (_isVector)
      {
        result = ((VectorItem)_vectorData).s();
      }
      else
      {
        result = ((HashItem)_hashData).M();
      }
      return result;
    }

    /**
    * Adds an entry to the value list of the item.
    *
    * @param attr The entry to add.
    */
    public void AddValue(string attr)
    {
      ValueList attrs = this.GetValues();
      attrs.Add(attr);
    }

    public void SetValues(ValueList values)
    {
      if (_isVector)
      {
        ((VectorItem) _vectorData).f (values);
      }
      else
      {
        _hashData.T(values);
      }
    }

    /**
    * Deeply copies the second item to first one.     
    * 
    * @param item The deep copy source item.
    * @param deep Determines whether copying should be performed based on the values
    * of the attributes, or this method should also copy children items (the hierarchy).     
    */
    public virtual void MergeFrom(CacheTable item, bool deep)
    {
      // item is expected to use the same structure as this one, because its _vectorData or
      // _hashData is read according to this item's mode.
      if (_isVector)
      {
        ((VectorItem) _vectorData).B ((VectorItem) item._vectorData);
      }
      else
      {
        _hashData.C (item._hashData);
      }
      if (deep && item._containedItems != null)
      {
        if (_containedItems == null)
        {
          _containedItems = new ValueList ();
        }
        for (int i = 0; i < item._containedItems.W (); i++)
        {
          CacheTable child = (CacheTable) item._containedItems.T (i);
          // There is no duplicate check here, unlike AddChildIfAbsent, so merging the same source
          // twice lists its containing items twice.
          _containedItems.Add (child);
        }
      }
    }

    /**
    * Retrieves the index of a given attribute name.
    * 
    * @param attr The attribute name.
    * @return The index of the given attribute.
    */
    public int IndexOf(string attr)
    {
      int result;
      if (_isVector)
      {
        // Key indexes are available only for hash-based items, so vector items throw.
        throw new DataAccessException ("rsbHashItem", "Using a key index is not applicable for a hashtable based item.");
      }
      result = _hashData.I (attr);
      return result;
    }

    /**
    * Retrieves the value of a specified attribute.
    *
    * @param attr The attribute name.
    * @return The value of the attribute.     
    */
    public string GetAttribute(string attr)
    {
      string value = ResolveValue(attr, true);
      return value;
    }

    /**
    * Retrieves the value of an attribute by its name.
    *
    * @param attr The attribute name.
    * @return The value of the requested attribute.     
    */
    public virtual string ResolveValue(string attr, bool resolve)
    {
      ParsedName attrInfo = null;
      string result;
      if (_isVector)
      {
        attrInfo = AttributeNameParser.H(attr, _vectorData.Y());
      }
      else
      {
        // Hash-based names are not parsed. Only s is assigned, so the name is used as the literal
        // lookup key.
        attrInfo = new ParsedName ();
        attrInfo.s = attr;
      }
      // A vector name that the parser rejects resolves to null rather than throwing.
      if (attrInfo == null)
      {
        result = null;
      }
      else
      {
        result = ResolveParsed(attrInfo, resolve);
      }
      return result;
    }

    private void CollectMatches(ParsedName attrInfo, ColumnConverter matches, bool resolve)
    {
      // Shared with LookupValues as a re-entry guard. A call on an item already being walked
      // returns without adding matches, which stops endless recursion when containment links form
      // a cycle.
      if (_resolving) return;
      _resolving = true;
      if (_isVector)
      {
        _vectorData.r (attrInfo, matches, resolve);
      }
      else
      {
        _hashData.l (attrInfo, matches, resolve);
      }
      // Unlike LookupValues, matches from this item and from every containing item are gathered
      // into the same table rather than stopping at the first hit.
      if (resolve && this._containedItems != null)
      {
        for (int i = 0; i < this._containedItems.W (); i++) {
          CacheTable item = (CacheTable) this._containedItems.T (i);
          item.CollectMatches (attrInfo, matches, resolve);
        }
      }
      _resolving = false;
    }

    /**
    * Retrieves the value of an attribute by its parsed name.
    *
    * @param attrInfo The requested attribute.
    * @return The value of the attribute.     
    */
    public virtual string ResolveParsed(ParsedName attrInfo, bool resolve)
    {
      string result = null;
      ValueList attrVals = null;
      // When P is set, the result is derived from the table filled by CollectMatches, not from one
      // attribute's value list.
      if (attrInfo.P)
      {
        ColumnConverter ht = new ColumnConverter ();
        CollectMatches(attrInfo, ht, resolve);
        result = (ht.Y () + "");
      }
      else
      {
        // When the prefix U is present, it is joined back to s with a colon to form the lookup
        // key.
        if (attrInfo.U == null)
        {
          attrVals = LookupValues(attrInfo.s, resolve);
        }
        else
        {
          attrVals = LookupValues(attrInfo.U+":"+attrInfo.s, resolve);
        }
        if (attrVals != null)
        {
          if (attrInfo.C)
          {
            // A k of -1 asks for the number of values as text. For example, three values give "3".
            if (attrInfo.k == -1)
            {
              result = (attrVals.W()+"");
            }
            else
            {
              // k counts from 1. With three values, k = 2 returns element 1, and k = 4 leaves the
              // result null.
              if (attrVals.W() >= attrInfo.k)
              {
                result = (string) attrVals.T (attrInfo.k - 1);
              }
            }
          }
          else
          {
            // Without an explicit index, several values are an error rather than a silent pick. No
            // values gives null.
            if (attrVals.W() > 1)
            {
              throw new DataAccessException ("rsb:item", "More than one value is available for the attribute '" + attrInfo.s + "'. Please be explicit by using a name of the form attrname#1.");
            }
            if (attrVals.W() == 1)
            {
              result = (string) attrVals.T (0);
            }
          }
        }
      }
      return result;
    }

    // Convenience method.

    /**
    * Retrieves the value of the attribute at the given value index.
    *
    * @param attr The name of the attribute.
    * @param valIndex The value index, starting from 1.
    * @return The attribute value.     
    */
    public string GetAttributeAt(string attr, int _valIndex)
    {
      string value = this.ResolveIndexedValue(attr, true, _valIndex);
      return value;
    }

    /**
    * Retrieves the value of the attribute at the given value index.
    *
    * @param attr The name of the attribute.
    * @param resolve If true, the containing items are searched as well.
    * @param valIndex The value index, starting from 1.
    * @return The attribute value.     
    */
    public virtual string ResolveIndexedValue(string attr, bool resolve, int valIndex)
    {
      string value;
      ValueList attrValues = null;
      bool flag;

      // Value indexes count from 1, so 0 is rejected. A valIndex of 2 reads element 1 of the value
      // list.
      if (valIndex == 0)
      {throw new DataAccessException ("rsb:item", "Attribute value index cannot be 0. Attribute value index start from 1.");}

      value = null;
      flag = this.IsVectorBased () ? _vectorData.Y () : _hashData.D ();
      if (_isVector)
      {
        ParsedName attr_info = AttributeNameParser.H (attr, flag);
        // Names for which the parser sets C or P are rejected, since valIndex alone selects the
        // value.
        if ((attr_info == null) || attr_info.C || attr_info.P)
        {throw new DataAccessException ("rsb:item", "Invalid attribute name: '" + attr + "'.");}
        if (attr_info.U == null)
        {attrValues = LookupValues (attr_info.s, resolve);}
        else
        {attrValues = LookupValues (attr_info.U + ":" + attr_info.s, resolve);}
      }
      else
      {attrValues = LookupValues (attr, resolve);}
      // An index past the last value yields null rather than an error.
      if ((attrValues != null) && (attrValues.W () >= valIndex))
      {value = (string) attrValues.T (valIndex - 1);}
      return value;
    }

    // Convenience method.
    // Warning - Accessing item by index is now meaningless for vector based values
    // and should not be supported.

    /**
    * Returns the value of an attribute referenced by a given index.
    * 
    * @param attrIndex The index of the attribute.
    * @return The attribute value.
    */
    public virtual string GetValueAtIndex(int attrIndex)
    {
      string value;

      if (_isVector)
      {throw new DataAccessException ("rsbHashItem", "Using an index is not applicable for a hashtable based item.");}
      // Attribute indexes count from 0, unlike value indexes. Anything outside 0 to
      // _hashData.A().W() - 1 gives null.
      if ((attrIndex < 0) || (attrIndex >= _hashData.A ().W ()))
      {value = null;}
      else
      {
        // A multi-valued attribute must be read through GetIndexedValue. Only string or null
        // entries are returned directly; any other type throws.
        if (_hashData.o (attrIndex) is ValueList)
        {throw new DataAccessException ("rsb:item", "More than one value is available for the attribute at index '" + attrIndex + "'. Please be explicit by using the getAttr(index, arrayIndex) method.");}
        else if (_hashData.o (attrIndex) is string)
        {value = (string) _hashData.o (attrIndex);}
        else if (_hashData.o (attrIndex) == null)
        {value = null;}
        else
        {throw new DataAccessException ("rsbgetAttrCount", "Object type returned by getValue is not supported:" + _hashData.o (attrIndex).GetType ().Name);}
      }
      return value;
    }

    /**
    * Returns the value of an item attribute based on its index.
    *
    * @param attrIndex The attribute index.
    * @param valIndex The value index of the value .
    * @return The value of the attribute.
    */
    public virtual string GetIndexedValue(int attrIndex, int _valIndex)
    {
      string value;
      if (_isVector)
      {throw new DataAccessException ("rsbHashItem", "Using an index is not applicable for a hashtable based item.");}
      value = _hashData.M (attrIndex, _valIndex);
      return value;
    }
    
    /**
    * Returns the number of values of the given attribute.
    *
    * @param attr The attribute name.     
    * @return The number of values of the attribute.
    */
    public int CountValues(string attr)
    {
      int count = this.CountResolvedValues (attr, true);
      return count;
    }

    /**
    * Returns the number of values of the given attribute.
    *
    * @param attr The attribute name.
    * @param resolve If true, the containing items are searched as well.
    * @return The number of values of the attribute.
    */
    public virtual int CountResolvedValues(string attr, bool resolve)
    {
      int count = 0;
      ValueList attrValues = null;
      bool flag = (this.IsVectorBased()) ? _vectorData.Y () : _hashData.D ();
      if (_isVector)
      {
        ParsedName attr_info = AttributeNameParser.H(attr, flag);
        if ((attr_info == null) || attr_info.P)
        {throw new DataAccessException ("rsb:item", "Invalid attribute name: '" + attr + "'.");}
        if (attr_info.U == null)
        {attrValues = LookupValues (attr_info.s, resolve);}
        else
        {attrValues = LookupValues (attr_info.U + ":" + attr_info.s, resolve);}
        if (attrValues != null)
        {
          // With an explicit index that exists, the count is 1. Otherwise, including an index past
          // the end, all values are counted. For example, with three values an index of 2 gives 1
          // and an index of 5 gives 3.
          if (attr_info.C && (attrValues.W () >= attr_info.k))
          {count = 1;}
          else
          {count = attrValues.W ();}
        }
      }
      else
      {
        attrValues = LookupValues (attr, resolve);
        if (attrValues != null)
        {count = attrValues.W ();}
      }
      return count;
    }
    
    /**
    * Returns the number of values of the given attribute.
    *
    * @param attrIndex The index of the attribute.     
    * @return The number of values of the attribute.
    */
    public virtual int CountValuesAt(int attrIndex)
    {
      int count;

      if (_isVector)
        throw new DataAccessException ("rsbHashItem", "Using an index is not applicable for a hashtable based item.");
      // An out-of-range index counts as 0 values rather than failing.
      if ((attrIndex < 0) || (attrIndex >= _hashData.A ().W ()))
      {count = 0;}
      else
      {
        if (_hashData.o (attrIndex) is ValueList)
        {count = ((ValueList) _hashData.o (attrIndex)).W ();}
        else if (_hashData.o (attrIndex) is string)
        {count = 1;}
        else if (_hashData.o (attrIndex) == null)
        {count = 0;}
        else
        {throw new DataAccessException ("rsbgetAttrCount", "Object type returned by getValue is not supported:" + _hashData.o (attrIndex).GetType ().Name);}
      }
      return count;
    }

    // Convenience method.

    /**
    * Returns the values of an attribute.
    *
    * @param attr The requested attribute name.
    * @param resolve If true, the containing items are searched when this item has no value.
    * @return Vector of values of the requested attribute.     
    */
    public virtual ValueList LookupValues(string attr, bool resolve)
    {
      ValueList result = null;
      // While this item is already being walked, for example through a cycle of containing items,
      // the call returns null instead of recursing.
      if (!this._resolving)
      {
        this._resolving = true;
        if (_isVector)
        {
          result = _vectorData.I (attr);
        }
        else
        {
          result = _hashData.v (attr);
        }
        // Containing items are consulted only when this item has no list of its own. The first
        // one, in list order, that returns a non-null list wins, and later ones are not visited.
        if (result == null && resolve && _containedItems != null)
        {
          for (int i = 0; i < _containedItems.W (); i++)
          {
            CacheTable item = (CacheTable) _containedItems.T (i);
            result = item.LookupValues(attr, resolve);
            if (result != null)
              break;
          }
        }
        this._resolving = false;
      }
      return result;
    }

    /**
    * Returns the first value of the specified attribute.
    * 
    * @param attr The attribute name.
    * @param resolve If true, the containing items are searched as well.
    * @return The first value of the attribute, or null if there is none.
    */
    public virtual string GetFirstValue(string attr, bool resolve)
    {
      ValueList values = LookupValues (attr, resolve);
      string result;
      if (values == null || values.W () < 1)
      {
        result = null;
      }
      else
      {
        result = ((string) values.T (0));
      }
      return result;
    }

    /**
     * Gets the items containing this item.
     * 
     * @return Vector of the containing items. If it does not exist,
     * creates a new one.
     */
    public virtual ValueList GetChildrenList ()
    {
      ValueList items;
      if (_containedItems == null)
      {
        _containedItems = new ValueList ();
      }
      items = _containedItems;
      return items;
    }

    /**
    * Returns a list of matching attributes.
    * 
    * @param pattern Pattern of the attributes.
    * @return A vector of matching attributes.
    */
    public ValueList FindAttributes(string pattern)
    {
      ValueList matches = this.MatchAttributes (pattern, true);
      return matches;
    }

    /**
    * Returns a list of matching attributes.
    * 
    * @param pattern Pattern of the attributes. A null pattern matches all attributes.
    * @return A vector of matching attributes.
    */
    public virtual ValueList MatchAttributes (string pattern, bool resolve)
    {
      // A null pattern is treated as "*:*".
      if (pattern == null)
        pattern = "*:*";
      ColumnConverter match_idexes = new ColumnConverter ();
      ValueList rslt;
      bool flag = (this.IsVectorBased()) ? _vectorData.Y () : _hashData.D ();
      ParsedName pattern_info = AttributeNameParser.H (pattern, flag);

      // A name the parser cannot handle gives an empty list, not an error.
      if (pattern_info == null)
        rslt = new ValueList ();
      else
      {
        CollectMatches (pattern_info, match_idexes, resolve);
        rslt = new ValueList ();
        ItemEnumerator attrIter = AttributeNameParser.by (match_idexes);
        while (attrIter.PR ())
        {
          rslt.Add (attrIter.Pa ());
        }
      }
      return rslt;
    }
    
    /**
    * Compares the value of the given attribute with another value.
    * 
    * @param attr The name of the attribute.
    * @param value The other value required as comparison to the value of the attribute.
    * @return True if the values are equal, false otherwise.
    */
    public virtual bool TryAddValue(string attr, string value)
    {
      bool result;
      try
      {
        // Only DataAccessException is turned into false; other exceptions still propagate. A
        // valIndex of -1 means no value index.
        result = ApplyValue (attr, value, -1, true);
      }
      catch (DataAccessException)
      {
        result = false;
      }
      return result;
    }    

    /**
    * Changes the attribute value.
    * The previous value is removed and replaced by the new one.
    * 
    * @param attr The name of the attribute.
    * @param value The new value.
    */
    public virtual void SetValue(string attr, string value)
    {
      ApplyValue (attr, value, -1, false);
    }

    /**
    * Sets the value of attribute with index.
    *
    * @param attr The name of the attribute.
    * @param value The value of the attribute.
    * @param valIndex index of the attribute value to construct.
    */
    public virtual void ReplaceValueAt(string attr, string value, int valIndex)
    {
      ApplyValue (attr, value, valIndex, false);
    }

    /**
    * Sets the values of an attribute.
    *
    * @param attr The name of the attribute.
    * @param values The new values.
    */
    public void SetAttributeValues(string attr, ValueList values)
    {
      ParsedName attr_info;
      if (_isVector)
      {
        attr_info = AttributeNameParser.H(attr, _vectorData.Y());
        // Names for which the parser sets C or P cannot receive a whole value list.
        if ((attr_info == null) || attr_info.C || attr_info.P)
        {throw new DataAccessException ("rsb:item", "Invalid attribute name: '" + attr + "'.");}
        // The vector path stores under the parser's Q form of the name, while the hash path below
        // uses the raw name.
        AddAttributeValues(attr_info.Q, values);
      }
      else
      {
        AddAttributeValues(attr, values);
      }
    }

    /**
    * @param valIndex index of the attribute valiue to construct.  Default value is -1.
    */
    private bool ApplyValue(string attr, string value, int valIndex, bool compare)
    {
      bool result;
      if (_isVector)
      {
        // The vector structure takes no value index, so valIndex only reaches the hash structure.
        result = _vectorData.B (attr, value, compare);
      }
      else
      {
        result = _hashData.A (attr, value, valIndex, compare);
      }
      return result;
    }

    /**
    * Modifies the value of the attribute of the given index.
    *
    * @param attrIndex The attribute's index.     
    * @param value The new value.     
    */
    public virtual void SetValueByIndex(int attrIndex, string value)
    {
      if (_isVector)
        throw new DataAccessException ("rsbHashItem", "Using an index is not applicable for a hashtable based item.");
      // A multi-valued entry cannot be overwritten with a single value. ReplaceValueAtIndex
      // addresses one value instead.
      if (_hashData.o (attrIndex) is ValueList)
        throw new DataAccessException ("rsb:item", "More than one value is available for the attribute at index '" + attrIndex + "'. Please be explicit by using the getAttr(index, arrayIndex, aval) method.");
      else
        _hashData.j (value, attrIndex);
    }
    
    /**
    * Modifies the value of an attribute use index of attribute's value instance.
    *
    * @param attrIndex The attribute's index.     
    * @param value The new value.
    * @param valIndex index of attribute value instance.     
    */
    public virtual void ReplaceValueAtIndex(int attrIndex, string value, int valIndex)
    {
      if (_isVector)
        throw new DataAccessException ("rsbHashItem", "Using an index is not applicable for a hashtable based item.");
      _hashData.X (value, attrIndex, valIndex);
    }

    /**
    * Replaces the items containing this item.     
    * 
    * @param items The new containing items.
    */
    public virtual void ReplaceChildren(ValueList items)
    {
      _containedItems = items;
    }

    /**
    * Sets a new value to an atrribute. The value is placed within a value
    * list if one is specified.
    *
    * @param attr The name of the attribute.
    * @param value The value.
    */
    public virtual void AddAttribute(string attr, string value)
    {
      if (_isVector)
      {
        _vectorData.ai (attr, value);
      }
      else
      {
        _hashData.B (attr, value, -1);
      }
    }

    /**
    * Adds a value to an attribute of a vector based item.
    * Hash based items are left unchanged.
    * 
    * @param attr The name of the attribute.
    * @param value The value to be placed.
    */
    public virtual void AppendVectorAttribute(string attr, string value)
    {
      // Hash-based items are left unchanged and no error is raised.
      if (_isVector)
      {
        _vectorData.ai (attr, value);
      }
    }

    /**
    * Sets a new value for an attribute.
    * 
    * @param attr The name of the attribute.
    * @param values The value of the attribute.
    */
    public virtual void AddAttributeValues(string attr, ValueList values)
    {
      if (_isVector)
      {
        _vectorData.ai (attr, values);
      }
      else
      {
        _hashData.E (attr, values);
      }
    }

    /**
    * Sets the attribute hash of a vector based item.     
    * 
    * @param data The attribute hash.
    */
    public void SetVectorItems(ColumnConverter data)
    {
      if (_isVector)
      {
        _vectorData.v (data);
      }
      else
      {
        throw new DataAccessException ("rsbVectorItem", "Hashes are not supported in vector based items.");
      }
    }
    
    public override string ToString()
    {
      string result;
      if (_isVector)
      {
        result = _vectorData.ToString();
      }
      else
      {
        result = _hashData.ToString();
      }
      return result;
    }

    /**
    * Swtiches the mode of the item from vector to hash and the reverse. This method
    * does not provide conversions between the data structures.
    *
    * Warning: This method will destroy the old structures and constract new one.     
    * 
    * @param hashBased If true, the container would be hash based.
    */
    public void SetHashBased(bool hashBased)
    {
      // Nothing happens when the mode already matches. Otherwise the old structure is dropped
      // together with all its attributes and values, and a new one is built with flag false.
      if (_isVector == hashBased) // equal flags mean the requested mode differs.
      {
        _isVector = !hashBased;
        if (_isVector)
        {
          _vectorData = new VectorItem (false);
          _hashData = null;
        }
        else
        {
          _vectorData = null;
          _hashData = new HashItem (false);
        }
      }
    }

    ////////////////////////////////////
    // Hash table structure restricted
    // methods.
    ////////////////////////////////////

    /**
    * Returns the key indexes of a specific item.
    * This method is mainly used for hashtable structures.
    *
    * It retrieves the key index of the current hash item.
    * Throws an exception if the item is not a hashtable based item.     
    * 
    * @return Hashtable containing the item's key indexes.
    */
    public ColumnConverter GetKeyIndex()
    {
      ColumnConverter result;
      if (_isVector)
      {
        throw new DataAccessException ("rsbHashItem", "Getting key index is not applicable for a hashtable based item.");
      }
      result = _hashData.q ();
      return result;
    }

    /**
    * Sets the key indexes of a specific item.
    * This method is mainly used for hashtable structures.
    *
    * @param ht Hashtable containing the item's key indexes.
    */
    public void SetKeyIndex(ColumnConverter ht)
    {
      if (_isVector)
      {
        throw new DataAccessException ("rsbHashItem", "Setting key index is not applicable for a hashtable based item.");
      }
      _hashData.u (ht);
    }

    /**
    * Check if the type of this structure is hashtable or vector.     
    * 
    * @return true with a hashtable and false with a vector structure.
    */
    public bool IsHashBased()
    {
      bool result = !_isVector;
      return result;
    }

    /**
    * Gets the values of the items.
    * This method is mainly used for hashtable structures.
    *
    * Throws an exception if the item is not a hashtable based item.     
    * 
    * @return The values of this item.
    */
    public ValueList GetHashValues()
    {
      ValueList result;
      if (_isVector)
      {
        throw new DataAccessException ("rsbHashItem", "Getting values is not applicable for a hashtable based item.");
      }
      result = _hashData.A ();
      return result;
    }

    /**
    * Sets the values of the items.
    * This method is mainly used for hashtable structures.
    *
    * Throws an exception if the item is not a hashtable based item.     
    * 
    * @param values The values of this item.
    */
    public void SetHashValues(ValueList values)
    {
      if (_isVector)
      {
        throw new DataAccessException ("rsbHashItem", "Setting values is not applicable for a hashtable based item.");
      }
      _hashData.W (values);
    }

    /**
    * Returns the type of the structure.
    *
    * @return True if the item is vector based.
    */
    public bool IsVectorBased()
    {
      bool result = _isVector;
      return result;
    }

//--------------------------------------------------------------------------
//  STATED ITEMS RELATED METHODS

    /**
     * Gets the value of a named state.
     * 
     * @param stateName name of the state 
     * @return The state value, or null if it is not available.
     */
    public virtual string GetMetadata (string stateName)
    {
      string key = null;
      string value;
      // The name is normalised through UH, the same way SetMetadata stores it, so lookups and
      // stores agree on the key.
      if ((key = AttributeNameParser.UH(stateName)) == null)
      {
        value = null;
      }
      else
      {
        if (_states == null)
        {
          value = null;
        }
        else
        {
          value = (string) _states.C(key);
        }
      }
      return value;
    }

    /**
     * Gets a hashtable with all the named states attached to this item, or instantiate a new one if it doesn't exist.
     * 
     * @return Hashtable containing named states 
     */
    public virtual ColumnConverter GetMetadataTable ()
    {
      ColumnConverter states;
      if (_states == null)
      {
        _states = new ColumnConverter ();
      }
      states = _states;
      return states;
    }

    /**
     * Sets the value of a named state.
     * Both the name and the value need to be non-empty.
     * 
     * @param stateName name of the state
     * @param value string state value
     */
    public virtual void SetMetadata(string stateName, string value)
    {
      // Short-circuit order matters here. stateName is replaced by the UH result only when both M
      // checks are false. Nothing is stored when M is true for either argument or UH returns null.
      if (!(AttributeNameParser.M(stateName) || AttributeNameParser.M(value) || (stateName = AttributeNameParser.UH(stateName)) == null))
      {
        if (_states == null)
        {
          _states = new ColumnConverter ();
        }
        _states.f (stateName, value);
      }
    }

    /**
     * Removes a named state if it currently holds the given value.
     * Both the name and the value need to be non-empty.
     * 
     * @param stateName name of the state
     * @param value string state value
     */
    public virtual void RemoveMetadata(string stateName, string value)
    {
      string current;
      if (!(_states == null || AttributeNameParser.M(stateName) || AttributeNameParser.M(value) || (stateName = AttributeNameParser.UH(stateName)) == null))
      {
        current = (string) _states.C (stateName);
        // Removal needs an exact, case-sensitive match with the stored value; otherwise the entry
        // stays.
        if (current != null && current.Equals (value))
        {
          _states.v (stateName);
        }
      }
    }
  }
}
