/*
 * Holds a named attribute item backed by one of two stores, a VectorItem or a HashItem, and routes
 * reads and writes to whichever store isVector selects. Items can hold child items. The lookups
 * (FindValues, CollectMatches and the getters built on them) search this item's own store first
 * and then descend through the children. The searching flag stops a lookup from re-entering an
 * item that is already being searched, so a cycle in the child graph ends. Most getters first
 * parse the name with AttributeHelper.b, and the parsed parts choose between a count, a single
 * value or a positional value. Clone, Copy and FilterCopy build new items that share children and
 * metadata in different ways.
 */
using System;

namespace Ldap.Scripts {
  internal class AttributeItem {
    /// <summary>
    /// Selects the active store: true means vectorItem is used, false means hashItem is used.
    /// Methods that only make sense for one kind throw RsbException for the other.
    /// </summary>
    private bool    isVector     = true;
    /// <summary>
    /// Only the store matching isVector is set; SetStorageType and the store-taking constructors
    /// keep the other one null.
    /// </summary>
    private VectorItem vectorItem = null;
    private HashItem hashItem = null;
    /// <summary>
    /// Child items, created lazily, so it may be null until AddChild, GetChildren or GetChildList
    /// runs; the setters may also store null here.
    /// </summary>
    private ValueList children = null;
    /// <summary>
    /// Set while this item's store and children are being searched. A nested call that reaches this
    /// item again returns nothing instead of recursing.
    /// </summary>
    private bool    searching = false;
    public String   Name      = null;
    /// <summary>
    /// Created lazily on the first accepted SetMetadata or GetMetadataMap call; keys are stored in
    /// the form AttributeHelper.MW returns.
    /// </summary>
    private NameValueMap metadata = null;

    public AttributeItem() : this("anonymous" , false) {
    }

    public AttributeItem(String name) : this(name , false) {
    }

    public AttributeItem(String name , bool flag) {
      this.Name = name;
      // isVector still holds its field initializer (true) at this point, so this test picks the
      // vector branch.
      if (this.isVector == true)  {
        this.vectorItem = new VectorItem(flag);
      } else {
        this.hashItem = new HashItem(flag);
      }
    }

    public AttributeItem(String name , VectorItem item) {
      this.Name = name;
      this.isVector = true;
      this.vectorItem = item;
    }

    public AttributeItem(String name , HashItem item) {
      this.Name = name;
      this.isVector = false;
      this.hashItem = item;
    }

    public static AttributeItem Clone(AttributeItem source , bool withChildren) {
      AttributeItem result = null;
      if (source.IsVectorBased() == true)  {
        // The new item gets the store produced from the source's store by VectorItem.O or
        // HashItem.d; the source's storage kind is kept.
        result = new AttributeItem(source.Name , VectorItem.O(source.vectorItem));
      } else {
        result = new AttributeItem(source.Name , HashItem.d(source.hashItem));
      }
      // A new list is built, but it holds the same child objects as the source, so changes made
      // inside a child show through both items.
      if (withChildren == true && source.children != null)  {
        result.children = new ValueList();
        for (int i = 0 ; i < source.children.f() ; ++i)  {
          AttributeItem child = (AttributeItem)source.children.O(i);
          result.children.Add(child);
        }
      }
      // Each key is passed through SetMetadata again, so the clone's keys go through the same
      // normalization and empty checks as any other call.
      if (source.metadata != null)  {
        for (ValueEnumerator keys = AttributeHelper.Mh(source.metadata) ; keys.QB() ; ) {
          String key = (String)keys.Qh();
          result.SetMetadata(key , (String)source.metadata.g(key));
        }
      }
      result.SetValues(source.GetValues());
      return result;
    }

    public static AttributeItem Copy(AttributeItem source , bool withChildren) {
      AttributeItem result = null;
      if (source.IsVectorBased() == true)  {
        VectorItem vector = new VectorItem(source.HasItems());
        try {
          // Any RsbException from reading or applying the source's vector index is swallowed, so
          // the copy continues without that index.
          vector.a(source.GetVectorIndex());
        } catch (RsbException) {
        }
        result = new AttributeItem(source.Name , vector);
      } else {
        HashItem hash = new HashItem(source.HasItems());
        // Reuses the source hash store's key index and value list (the same calls GetKeyIndex and
        // GetHashValues make) instead of building new ones.
        hash.m(source.hashItem.U());
        hash.w(source.hashItem.a());
        result = new AttributeItem(source.Name , hash);
      }
      // Unlike Clone, the new item receives the source's own children list object, so adding or
      // clearing children on either item affects both. Metadata is not carried over.
      if (withChildren == true)  {
        result.children = source.children;
      }
      result.SetValues(source.GetValues());
      return result;
    }

    public virtual AttributeItem FilterCopy(String pattern , bool recursive) {
      bool flag = false;
      if (this.isVector == true)  {
        flag = this.vectorItem.f();
      } else {
        flag = this.hashItem.H();
      }
      AttributeItem result = new AttributeItem(this.Name , flag);
      // QueryValues gathers the matching attribute names, and each name is then looked up again
      // and written into the new item.
      ValueList names = this.QueryValues(pattern , recursive);
      for (int i = 0 ; i < names.f() ; ++i)  {
        String attrName = (String)names.O(i);
        if (this.isVector == true)  {
          result.StoreAttributeValues(attrName , new ValueList(this.FindValues(attrName , recursive)));
        } else {
          result.WriteAttribute(attrName , this.GetAttribute(attrName , recursive));
        }
      }
      return result;
    }

    public bool HasItems() {
      bool result;
      if (this.isVector == true)  {
        result = this.vectorItem.f();
      } else {
        result = this.hashItem.H();
      }
      return result;
    }

    public void SetFlag(bool value) {
      if (this.isVector == true)  {
        this.vectorItem.q(value);
      } else {
        this.hashItem.E(value);
      }
    }

    public virtual void AddChild(AttributeItem item) {
      if (this.children == null)  {
        this.children = new ValueList();
      }
      // Duplicates are detected by reference, so the same child object is added only once. A
      // different item with equal content is still added.
      for (int i = 0 ; i < this.children.f() ; ++i)  {
        AttributeItem child = (AttributeItem)this.children.K(i);
        if (child == item)  {
          return;
        }
      }
      this.children.Add(item);
    }

    public virtual ValueList GetChildren() {
      if (this.children == null)  {
        this.children = new ValueList();
      }
      return this.children;
    }

    public virtual void SetChildItems(ValueList items) {
      // Stores the given list itself, which may be null. Later lookups then skip children until a
      // list is created again.
      this.children = items;
    }

    public virtual void ClearChildren() {
      if (this.children != null)  {
        this.children.Clear();
      }
    }

    public virtual void SetAttribute(String name , String value) {
      if (this.isVector == true)  {
        this.vectorItem.K(name , value);
      } else {
        this.hashItem.U(name , value);
      }
    }

    public virtual void RemoveAttributes(String pattern) {
      ValueList names = null;
      // Null, "*" and "*:*" skip the name query and hand null to the store. Any other pattern is
      // resolved to the matching names on this item only, without children.
      if (pattern != null && !pattern.Equals("*") && !pattern.Equals("*:*"))  {
        names = this.QueryValues(pattern , false);
      }
      if (this.isVector == true)  {
        this.vectorItem.s(names);
      } else {
        this.hashItem.Z(names);
      }
    }

    public NameValueMap GetVectorIndex() {
      if (this.isVector == true)  {
        return this.vectorItem.y();
      }
      throw new RsbException("rsbVectorItem" , "The attribute hash is not available for the Vector items.");
    }

    public ValueList GetValues() {
      if (this.isVector == true)  {
        return this.vectorItem.v();
      }
      // Returns whatever list the active store provides; AddValue relies on this by appending to
      // it.
      return this.hashItem.E();
    }

    public void AddValue(String value) {
      ValueList values = this.GetValues();
      // Appends to the list returned by GetValues; no copy is made here.
      values.Add(value);
    }

    public void SetValues(ValueList values) {
      if (this.isVector == true)  {
        this.vectorItem.P(values);
      } else {
        this.hashItem.j(values);
      }
    }

    public virtual void CopyFrom(AttributeItem source , bool withChildren) {
      if (this.isVector == true)  {
        // Reads source's store field of the same kind as this item's. When source uses the other
        // storage kind, that field is null.
        this.vectorItem.y(source.vectorItem);
      } else {
        this.hashItem.b(source.hashItem);
      }
      // Children are appended without the reference check that AddChild does, so calling this
      // twice duplicates them.
      if (withChildren == true && source.children != null)  {
        if (this.children == null)  {
          this.children = new ValueList();
        }
        for (int i = 0 ; i < source.children.f() ; ++i)  {
          AttributeItem child = (AttributeItem)source.children.O(i);
          this.children.Add(child);
        }
      }
    }

    public int IndexOfKey(String key) {
      if (this.isVector == true)  {
        throw new RsbException("rsbHashItem" , "Using a key index is not applicable for a hashtable based item.");
      }
      return this.hashItem.O(key);
    }

    public String GetValue(String name) {
      return this.GetAttribute(name , true);
    }

    public virtual String GetAttribute(String name , bool recursive) {
      ParsedName parsed = null;
      if (this.isVector == true)  {
        // Vector names go through AttributeHelper.b, which can reject the name. A hash item wraps
        // the raw name with only F set.
        parsed = AttributeHelper.b(name , this.vectorItem.f());
      } else {
        parsed = new ParsedName();
        parsed.F = name;
      }
      if (parsed == null)  {
        return null;
      }
      return this.GetParsedAttribute(parsed , recursive);
    }

    public virtual String GetParsedAttribute(ParsedName parsed , bool recursive) {
      String result = null;
      ValueList values = null;
      // When parsed.Y is set, the result comes from collecting matches across this item (and
      // children if recursive), and values stays null, so the block below is skipped.
      if (parsed.Y == true)  {
        NameValueMap matches = new NameValueMap();
        this.CollectMatches(parsed , matches , recursive);
        result = matches.d() + "";
      } else if (parsed.i == null)  {
        // The lookup key is F alone, or "i:F" when parsed.i is present. For example, i = "a" and F
        // = "b" give the key "a:b".
        values = this.FindValues(parsed.F , recursive);
      } else {
        values = this.FindValues(parsed.i + ":" + parsed.F , recursive);
      }
      if (values != null)  {
        if (parsed.N == true)  {
          // With parsed.N set, an X of -1 returns the value count as text. Any other X is a
          // 1-based position: X = 2 with three values returns the second value (list index 1), and
          // X = 4 returns null.
          if (parsed.X == -1)  {
            result = values.f() + "";
          } else if (values.f() >= parsed.X)  {
            result = (string)values.O(parsed.X - 1);
          }
        } else {
          // Without N, a multi-valued attribute cannot be read as one value. One value is returned
          // as is, and zero values give null.
          if (values.f() > 1)  {
            throw new RsbException("rsb:item" , "More than one value is available for the attribute '" + parsed.F + "'. Please be explicit by using a name of the form attrname#1.");
          }
          if (values.f() == 1)  {
            result = (string)values.O(0);
          }
        }
      }
      return result;
    }

    public String GetAttributeAt(String name , int position) {
      return this.GetAttributeValueAt(name , true , position);
    }

    public virtual String GetAttributeValueAt(String name , bool recursive , int position) {
      String result;
      // Positions count from 1. Position 3 against two values falls through to null, while 0 is
      // rejected outright.
      if (position == 0)  {
        throw new RsbException("rsb:item" , "Attribute value index cannot be 0. Attribute value index start from 1.");
      }
      result = null;
      ValueList values = null;
      bool flag = (this.isVector == true) ? this.vectorItem.f() : this.hashItem.H();
      ParsedName parsed = AttributeHelper.b(name , flag);
      if (this.isVector == true)  {
        // Names carrying N or Y parts are rejected here, because the position comes from the
        // argument instead of the name.
        if (parsed == null || parsed.N == true || parsed.Y == true)  {
          throw new RsbException("rsb:item" , "Invalid attribute name: '" + name + "'.");
        }
        if (parsed.i == null)  {
          values = this.FindValues(parsed.F , recursive);
        } else {
          values = this.FindValues(parsed.i + ":" + parsed.F , recursive);
        }
      } else {
        // Hash items look up by parsed.E rather than the F/i combination used for vector items.
        values = this.FindValues(parsed.E , recursive);
      }
      if (values != null && values.f() >= position)  {
        result = (string)values.O(position - 1);
      }
      return result;
    }

    public virtual String GetValueByIndex(int index) {
      if (this.isVector == true)  {
        throw new RsbException("rsbHashItem" , "Using an index is not applicable for a hashtable based item.");
      }
      // The index is 0-based over the hash store's value list; anything outside 0..count-1 gives
      // null instead of throwing.
      if (index < 0 || index >= this.hashItem.a().f())  {
        return null;
      }
      // Entries in the hash value list may be a ValueList, a String or null. A list must be read
      // with GetValueByIndexAndPosition, and any other type throws.
      if (this.hashItem.K(index) is ValueList)  {
        throw new RsbException("rsb:item" , "More than one value is available for the attribute at index '" + index + "'. Please be explicit by using the getAttr(index, arrayIndex) method.");
      }
      if (this.hashItem.K(index) is String)  {
        return (string)this.hashItem.K(index);
      }
      if (this.hashItem.K(index) == null)  {
        return null;
      }
      throw new RsbException("rsbgetAttrCount" , "Object type returned by getValue is not supported:" + this.hashItem.K(index).GetType()
                                                                                                       .Name);
    }

    public virtual String GetValueByIndexAndPosition(int index , int position) {
      if (this.isVector == true)  {
        throw new RsbException("rsbHashItem" , "Using an index is not applicable for a hashtable based item.");
      }
      return this.hashItem.T(index , position);
    }

    public int GetAttributeCount(String name) {
      return this.CountAttributeValues(name , true);
    }

    public virtual int CountAttributeValues(String name , bool recursive) {
      int count = 0;
      ValueList values = null;
      bool flag = (this.isVector == true) ? this.vectorItem.f() : this.hashItem.H();
      ParsedName parsed = AttributeHelper.b(name , flag);
      if (parsed == null || parsed.Y == true)  {
        throw new RsbException("rsb:item" , "Invalid attribute name: '" + name + "'.");
      }
      if (parsed.i == null)  {
        values = this.FindValues(parsed.F , recursive);
      } else {
        values = this.FindValues(parsed.i + ":" + parsed.F , recursive);
      }
      if (values != null)  {
        // When parsed.N is set and the attribute has at least X values, the count is 1. Otherwise
        // it is the full count: X = 2 against three values gives 1, and X = 5 against three values
        // gives 3.
        if (parsed.N == true && values.f() >= parsed.X)  {
          count = 1;
        } else {
          count = values.f();
        }
      }
      return count;
    }

    public virtual int GetCountByIndex(int index) {
      if (this.isVector == true)  {
        throw new RsbException("rsbHashItem" , "Using an index is not applicable for a hashtable based item.");
      }
      // Out-of-range indexes count as zero values rather than throwing; a list entry counts its
      // elements, and a string counts as one.
      if (index < 0 || index >= this.hashItem.a().f())  {
        return 0;
      }
      if (this.hashItem.K(index) is ValueList)  {
        return ((ValueList)this.hashItem.K(index)).f();
      }
      if (this.hashItem.K(index) is String)  {
        return 1;
      }
      if (this.hashItem.K(index) == null)  {
        return 0;
      }
      throw new RsbException("rsbgetAttrCount" , "Object type returned by getValue is not supported:" + this.hashItem.K(index).GetType()
                                                                                                       .Name);
    }

    public virtual ValueList FindValues(String name , bool recursive) {
      ValueList result = null;
      if (this.searching == false)  {
        this.searching = true;
        if (this.isVector == true)  {
          // The item's own store is searched first. Children are visited only when it finds
          // nothing, in list order and depth-first, and the first child with a non-null result
          // ends the search.
          result = this.vectorItem.l(name);
        } else {
          result = this.hashItem.v(name);
        }
        if (result == null && recursive == true && this.children != null)  {
          for (int i = 0 ; i < this.children.f() ; ++i)  {
            AttributeItem child = (AttributeItem)this.children.O(i);
            result = child.FindValues(name , recursive);
            if (result != null)  {
              break;
            }
          }
        }
        // Cleared after the search so that later, unrelated lookups can enter this item again.
        this.searching = false;
      }
      return result;
    }

    public virtual String FindFirstValue(String name , bool recursive) {
      ValueList values = this.FindValues(name , recursive);
      // A missing attribute and an empty value list both give null.
      if (values == null || values.f() < 1)  {
        return null;
      }
      return (string)values.O(0);
    }

    public virtual ValueList GetChildList() {
      if (this.children == null)  {
        this.children = new ValueList();
      }
      return this.children;
    }

    public ValueList GetMatchingValues(String pattern) {
      return this.QueryValues(pattern , true);
    }

    /// <summary>
    /// Unlike FindValues, this does not stop at the first hit. This item's store and every child
    /// add their matches to the same map, and the store call also receives the recursive flag.
    /// </summary>
    private void CollectMatches(ParsedName parsed , NameValueMap matches , bool recursive) {
      if (this.searching == false)  {
        this.searching = true;
        if (this.isVector == true)  {
          this.vectorItem.C(parsed , matches , recursive);
        } else {
          this.hashItem.O(parsed , matches , recursive);
        }
        if (recursive == true && this.children != null)  {
          for (int i = 0 ; i < this.children.f() ; ++i)  {
            AttributeItem child = (AttributeItem)this.children.O(i);
            child.CollectMatches(parsed , matches , recursive);
          }
        }
        this.searching = false;
      }
    }

    public virtual ValueList QueryValues(String pattern , bool recursive) {
      if (pattern == null)  {
        // A null pattern falls back to "*:*". A pattern that AttributeHelper.b cannot parse yields
        // an empty list rather than null.
        pattern = "*:*";
      }
      NameValueMap matches = new NameValueMap();
      bool flag = (this.isVector == true) ? this.vectorItem.f() : this.hashItem.H();
      ParsedName parsed = AttributeHelper.b(pattern , flag);
      if (parsed == null)  {
        return new ValueList();
      }
      this.CollectMatches(parsed , matches , recursive);
      ValueList result = new ValueList();
      // The result holds the keys of the collected map, in the order its enumerator yields them.
      for (ValueEnumerator keys = AttributeHelper.Mh(matches) ; keys.QB() ; ) {
        result.Add(keys.Qh());
      }
      return result;
    }

    public virtual bool TryWriteAttribute(String name , String value) {
      try {
        // Passes tryOnly = true to the store and also turns any RsbException into false, so this
        // call does not throw RsbException.
        return this.WriteAttributeCore(name , value , true);
      } catch (RsbException) {
        return false;
      }
    }

    public virtual void WriteAttribute(String name , String value) {
      this.WriteAttributeCore(name , value , false);
    }

    public void SetAttributeValues(String name , ValueList values) {
      if (this.isVector == true)  {
        ParsedName parsed = AttributeHelper.b(name , this.vectorItem.f());
        // Vector items store under parsed.E and refuse names with N or Y parts. Hash items store
        // under the raw name.
        if (parsed == null || parsed.N == true || parsed.Y == true)  {
          throw new RsbException("rsb:item" , "Invalid attribute name: '" + name + "'.");
        }
        this.StoreAttributeValues(parsed.E , values);
      } else {
        this.StoreAttributeValues(name , values);
      }
    }

    private bool WriteAttributeCore(String name , String value , bool tryOnly) {
      if (this.isVector == true)  {
        return this.vectorItem.f(name , value , tryOnly);
      }
      return this.hashItem.s(name , value , tryOnly);
    }

    public virtual void ReplaceChildItems(ValueList items) {
      this.children = items;
    }

    public virtual void StoreAttribute(String name , String value) {
      if (this.isVector == true)  {
        this.vectorItem.Wp(name , value);
      } else {
        this.hashItem.R(name , value);
      }
    }

    public virtual void SetVectorAttribute(String name , String value) {
      // Does nothing on hash-based items, whereas StoreAttribute writes to either store.
      if (this.isVector == true)  {
        this.vectorItem.Wp(name , value);
      }
    }

    public virtual void StoreAttributeValues(String name , ValueList values) {
      if (this.isVector == true)  {
        this.vectorItem.Wp(name , values);
      } else {
        this.hashItem.a(name , values);
      }
    }

    public void SetVectorIndex(NameValueMap index) {
      if (this.isVector == true)  {
        this.vectorItem.a(index);
      } else {
        throw new RsbException("rsbVectorItem" , "Hashes are not supported in vector based items.");
      }
    }

    public override String ToString() {
      if (this.isVector == true)  {
        return this.vectorItem.ToString();
      }
      return this.hashItem.ToString();
    }

    public void SetStorageType(bool hashBased) {
      // Switching kinds discards the current store and all values in it and creates an empty store
      // with the flag false. Children and metadata are kept, and asking for the current kind
      // changes nothing.
      if (this.isVector != !hashBased)  {
        this.isVector = !hashBased;
        if (this.isVector == true)  {
          this.vectorItem = new VectorItem(false);
          this.hashItem = null;
        } else {
          this.vectorItem = null;
          this.hashItem = new HashItem(false);
        }
      }
    }

    public NameValueMap GetKeyIndex() {
      if (this.isVector == true)  {
        throw new RsbException("rsbHashItem" , "Getting key index is not applicable for a hashtable based item.");
      }
      return this.hashItem.U();
    }

    public void SetKeyIndex(NameValueMap index) {
      if (this.isVector == true)  {
        throw new RsbException("rsbHashItem" , "Setting key index is not applicable for a hashtable based item.");
      }
      this.hashItem.m(index);
    }

    public bool IsHashBased() {
      return !this.isVector;
    }

    public ValueList GetHashValues() {
      if (this.isVector == true)  {
        throw new RsbException("rsbHashItem" , "Getting values is not applicable for a hashtable based item.");
      }
      return this.hashItem.a();
    }

    public void SetHashValues(ValueList values) {
      if (this.isVector == true)  {
        throw new RsbException("rsbHashItem" , "Setting values is not applicable for a hashtable based item.");
      }
      this.hashItem.w(values);
    }

    public bool IsVectorBased() {
      return this.isVector;
    }

    public virtual String GetMetadata(String key) {
      String normalized = null;
      // Keys are normalized the same way SetMetadata stores them, so a key that MW rejects never
      // matches. A missing map gives null without creating one.
      if ((normalized = AttributeHelper.MW(key)) == null)  {
        return null;
      }
      if (this.metadata == null)  {
        return null;
      }
      return (string)this.metadata.g(normalized);
    }

    public virtual NameValueMap GetMetadataMap() {
      if (this.metadata == null)  {
        this.metadata = new NameValueMap();
      }
      return this.metadata;
    }

    public virtual void SetMetadata(String key , String value) {
      // The call is silently ignored when AttributeHelper.P reports true for the key or the value,
      // or when MW yields null. Only after these checks does key hold its normalized form.
      if (AttributeHelper.P(key) || AttributeHelper.P(value) || (key = AttributeHelper.MW(key)) == null)  {
        return ;
      }
      if (this.metadata == null)  {
        this.metadata = new NameValueMap();
      }
      this.metadata.g(key , value);
    }

    public virtual void RemoveMetadata(String key , String value) {
      // The entry is removed only when its stored value equals the given value (ordinal
      // String.Equals); a different value leaves it in place.
      if (this.metadata == null || AttributeHelper.P(key) || AttributeHelper.P(value) || (key = AttributeHelper.MW(key)) == null)  {
        return ;
      }
      String current = (string)this.metadata.g(key);
      if (current != null && current.Equals(value))  {
        this.metadata.f(key);
      }
    }
  }
}
