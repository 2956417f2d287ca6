/*
 * Issues SimpleDB domain and attribute actions. Each action calls d, adds an Action and its other
 * parameters through W.G, calls q, reads the reply through E, and then reports request id and box
 * usage. Results are kept in domainNames, attributes and items. Each parsed domain, item,
 * attribute and metadata pair is also pushed to the owner when the owner implements
 * DomainListener. ListDomains and SelectItems page through nextToken: a non-empty token is sent as
 * NextToken, and then any NextToken in the reply replaces it.
 */
using System;

namespace AmazonSimpleDbProvider
{

internal sealed class SimpleDbDomainClient : SimpleDbClientBase
{
  /// <summary>
  /// Sent as MaxNumberOfDomains by ListDomains. ResetDomainClient sets it to 100, and the
  /// MaxNumberOfDomains property can change it.
  /// </summary>
  private int maxNumberOfDomains = 0;
  private bool secure = false;
  private bool modified = false;
  /// <summary>
  /// Holds the items from the last SelectItems call and serves as the input to BatchPutAttributes.
  /// </summary>
  private ObjectList items = new ObjectList();
  /// <summary>
  /// Filled by GetAttributes and read as input by PutAttributes and DeleteAttributes.
  /// </summary>
  private ObjectList attributes = new ObjectList();
  /// <summary>
  /// Holds the domain names from the last ListDomains call. The attribute-named helpers below index
  /// this array, not the attributes list.
  /// </summary>
  private string[] domainNames = new string[0];
  private StringBuffer region = new StringBuffer();
  private StringBuffer reserved1 = new StringBuffer();
  private StringBuffer reserved2 = new StringBuffer();
  private StringBuffer domainName = new StringBuffer();
  private StringBuffer nextToken = new StringBuffer();
  private DomainListener listener = null;

  public SimpleDbDomainClient(object owner, object context) : base(owner, context)
  {
    if (owner is DomainListener)
      listener = (DomainListener) owner;
    acs = true;
    modified = false;
    try
    {
      ResetDomainClient();
    }
    catch (SdbException ex)
    {
    }
  }

  public int GetDomainIndex(string value)
  {
    int name = nextToken.h(value);
    return name;
  }

  public int GetDomainNameIndex(string value)
  {
    int name = this.domainName.h(value);
    return name;
  }

  /// <summary>
  /// Rebuilds the endpoint at once, so the scheme change applies to the next request.
  /// </summary>
  public int SetSecure(bool value)
  {
    this.secure = value;
    this.UpdateUrl();
    int name = 0;
    return name;
  }

  public string GetNextToken()
  {
    string token = this.nextToken.P();
    return token;
  }

  public ObjectList GetAttributeList()
  {
    ObjectList list = this.attributes;
    return list;
  }

  internal int AttributeCount()
  {
    int count = this.domainNames.Length;
    return count;
  }

  /// <summary>
  /// Returns 0 for an index in range and -1 otherwise. With three names, index 3 gives -1.
  /// </summary>
  internal int IsValidAttributeIndex(int index)
  {
    int result = index < 0 || index >= this.AttributeCount() ? -1 : 0;
    return result;
  }

  /// <summary>
  /// Replaces the array and drops the earlier names. A count of 0 gives an empty array.
  /// </summary>
  internal int AllocateAttributeNames(int count)
  {
    this.domainNames = new string[count];
    int result = 0;
    return result;
  }

  /// <summary>
  /// An out-of-range write returns -1 instead of throwing.
  /// </summary>
  internal int SetAttributeName(int index, string value)
  {
    int result;
    if (this.IsValidAttributeIndex(index) == 0)
    {
      this.domainNames[index] = value;
      result = 0;
    }
    else
      result = -1;
    return result;
  }

  public void SetRegion(string value)
  {
    this.region.h(value);
    this.UpdateUrl();
  }

  /// <summary>
  /// Calls O on the region buffer, then SetSecure(true), which rebuilds the URL from that region.
  /// It passes the error code and message paths to q and x and empties every result collection.
  /// </summary>
  public int ResetDomainClient()
  {
    this.region.O();
    this.SetSecure(true);
    this.V("2009-04-15");
    q("/Response/Errors/Error/Code");
    x("/Response/Errors/Error/Message");
    this.f();
    this.d();
    this.attributes.Clear();
    this.AllocateAttributeNames(0);
    this.items.Clear();
    modified = false;
    maxNumberOfDomains = 100;
    int result = 0;
    return result;
  }

  public int ListDomains()
  {
    int result = 0;
    this.d();
    this.W.G("Action", "ListDomains");
    if (this.nextToken.L() > 0)
    {
      this.W.G("NextToken", this.nextToken.P());
    }
    StringBuffer maxDomains = new StringBuffer();
    maxDomains.E(maxNumberOfDomains);
    this.W.G("MaxNumberOfDomains", maxDomains.P());
    this.q();
    this.nextToken.O();
    this.E.ee("/ListDomainsResponse/ListDomainsResult");
    StringBuffer path = new StringBuffer();
    AllocateAttributeNames(0);
    int  count = this.E.pm();
    // Reply children are visited by 1-based position. A NextToken child replaces the token, and a
    // DomainName child is appended to domainNames and reported to the listener.
    int  index = 1;
    while (index <= count)
    {
      path.h("[");
      path.E(index);
      path.b("]");
      this.E.ee(path.P());
      if (this.V("NextToken", this.E.pQ()) == 0)
      {
        this.nextToken.h(this.E.ps());
      }
      else if (this.V("DomainName", this.E.pQ()) == 0)
      {
        // Grows the array by one. With 2 names, a new array of 3 is allocated, the 2 old names are
        // copied into it, and the new name is written at index 2.
        int  position = this.AttributeCount();
        string[] previous = this.domainNames;
        AllocateAttributeNames(position + 1);
        Array.Copy(previous, this.domainNames, position);
        this.SetAttributeName(position, this.E.ps());
        OnDomain(this.E.ps());
      }
      // Moves back up with "../" before the next position is selected.
      this.E.ee("../");
      index++;
    }
    ReportMetadata("ListDomainsResponse");
    int  returnValue = result;
    return returnValue;
  }

  public int DeleteDomain()
  {
    int result = 0;
    this.d();
    // DomainName must be set first; otherwise SdbException 601 is thrown before anything is sent.
    if (this.domainName.Y(""))
    {
      throw new SdbException(601, "You must set the DomainName property before attempting to delete a Domain.");
    }
    this.W.G("Action", "DeleteDomain");
    this.W.G("DomainName", this.domainName.P());
    this.q();
    ReportMetadata("DeleteDomainResponse");
    int  returnValue = result;
    return returnValue;
  }

  public int CreateDomain()
  {
    int result = 0;
    this.d();
    // Uses the same guard as DeleteDomain, with its own message.
    if (this.domainName.Y(""))
    {
      throw new SdbException(601, "You must set the DomainName property before attempting to create a Domain.");
    }
    this.W.G("Action", "CreateDomain");
    this.W.G("DomainName", this.domainName.P());
    this.q();
    ReportMetadata("CreateDomainResponse");
    int  returnValue = result;
    return returnValue;
  }

  public int PutAttributes(string itemName)
  {
    int result = 0;
    this.d();
    if (this.domainName.Y(""))
    {
      throw new SdbException(601, "You must set the DomainName property before attempting to put attributes.");
    }
    this.W.G("Action", "PutAttributes");
    this.W.G("ItemName", itemName);
    this.W.G("DomainName", this.domainName.P());
    // Each attribute's keys are built from "Attribute.", its 0-based index passed to E, and a
    // .Name or .Value suffix. A .Replace key with "true" is added only when IsReplace is true, and
    // the key buffer is restarted with h before each key.
    int  index = 0;
    while (index < this.attributes.C())
    {
      StringBuffer key = new StringBuffer();
      key.h("Attribute.");
      key.E(index);
      key.b(".Name");
      ReplaceableAttribute attribute = (ReplaceableAttribute) this.attributes.b(index);
      this.W.G(key.P(), attribute.GetName());
      key.h("Attribute.");
      key.E(index);
      key.b(".Value");
      this.W.G(key.P(), attribute.GetValue());
      if (attribute.IsReplace())
      {
        key.h("Attribute.");
        key.E(index);
        key.b(".Replace");
        this.W.G(key.P(), "true");
      }
      index++;
    }
    this.q();
    ReportMetadata("PutAttributesResponse");
    int  returnValue = result;
    return returnValue;
  }

  public int BatchPutAttributes()
  {
    int result = 0;
    this.d();
    if (this.domainName.Y(""))
    {
      throw new SdbException(601, "You must set the DomainName property before attempting to put attributes.");
    }
    this.W.G("Action", "BatchPutAttributes");
    this.W.G("DomainName", this.domainName.P());
    int  itemIndex = 0;
    while (itemIndex < this.items.C())
    {
      ReplaceableItem item = (ReplaceableItem) this.items.b(itemIndex);
      StringBuffer itemKey = new StringBuffer();
      itemKey.h("Item.");
      itemKey.E(itemIndex);
      itemKey.b(".ItemName");
      this.W.G(itemKey.P(), item.GetItemName());
      // Keys nest the 0-based item index and attribute index under an "Item." prefix.
      // SetCurrentIndex must run before the item's getters so that they read the attribute being
      // encoded.
      int  attributeIndex = 0;
      while (attributeIndex < item.GetAttributeCount())
      {
        StringBuffer  prefix = new StringBuffer();
        StringBuffer  nameKey = new StringBuffer();
        StringBuffer  valueKey = new StringBuffer();
        item.SetCurrentIndex(attributeIndex);
        prefix.h("Item.");
        prefix.E(itemIndex);
        prefix.b(".Attribute.");
        prefix.E(attributeIndex);
        nameKey.h(prefix.P());
        nameKey.b(".Name");
        this.W.G(nameKey.P(), item.GetAttributeName());
        valueKey.h(prefix.P());
        valueKey.b(".Value");
        this.W.G(valueKey.P(), item.GetAttributeValue());
        if (item.IsReplaceAttribute())
        {
          // Appending to prefix here is harmless because nameKey and valueKey were already built
          // from it.
          prefix.b(".Replace");
          this.W.G(prefix.P(), "true");
        }
        attributeIndex++;
      }
      itemIndex++;
    }
    this.q();
    ReportMetadata("BatchPutAttributesResponse");
    int  returnValue = result;
    return returnValue;
  }

  public int GetAttributes(string itemName)
  {
    int result = 0;
    this.d();
    // Checks the domain name through L and throws 601 when the result is 0 or less.
    if (this.domainName.L() <= 0)
    {
      throw new SdbException(601, "You must set the DomainName property before attempting to get attributes.");
    }
    this.W.G("Action", "GetAttributes");
    this.W.G("DomainName", this.domainName.P());
    this.W.G("ItemName", itemName);
    this.q();
    this.E.ee("/GetAttributesResponse/GetAttributesResult");
    int  count = this.E.pm();
    StringBuffer path = new StringBuffer();
    StringBuffer name = new StringBuffer();
    StringBuffer value = new StringBuffer();
    // Earlier attributes are dropped, so after the call the list holds only this item's
    // attributes, in reply order, none of them marked replace.
    this.attributes.Clear();
    int  index = 1;
    while (index <= count)
    {
      // Full paths are rebuilt for each Name and Value, so no upward move is needed between
      // entries.
      path.h("/GetAttributesResponse/GetAttributesResult/[");
      path.E(index);
      path.b("]/Name");
      this.E.ee(path.P());
      name.h(this.E.ps());
      path.h("/GetAttributesResponse/GetAttributesResult/[");
      path.E(index);
      path.b("]/Value");
      this.E.ee(path.P());
      value.h(this.E.ps());
      ReplaceableAttribute attribute = new ReplaceableAttribute();
      attribute.SetName(name.P());
      attribute.SetValue(value.P());
      this.attributes.Add((object) attribute);
      OnAttribute(itemName, name.P(), value.P());
      index++;
    }
    ReportMetadata("GetAttributesResponse");
    int  returnValue = result;
    return returnValue;
  }

  public int DeleteAttributes(string itemName)
  {
    int result = 0;
    this.d();
    if (this.domainName.Y(""))
    {
      throw new SdbException(601, "You must set the DomainName property before attempting to delete attributes.");
    }
    this.W.G("Action", "DeleteAttributes");
    this.W.G("DomainName", this.domainName.P());
    this.W.G("ItemName", itemName);
    int  index = 0;
    while (index < this.attributes.C())
    {
      StringBuffer key = new StringBuffer();
      ReplaceableAttribute  attribute = (ReplaceableAttribute) this.attributes.b(index);
      // A name or value is sent only when x on it returns more than 0, but its key still uses the
      // attribute's list position. For example, an attribute at index 2 that has only a name adds
      // just the Attribute.2 Name key.
      if (((QueryComponent)this).x(attribute.GetName()) > 0)
      {
        key.h("Attribute.");
        key.E(index);
        key.b(".Name");
        this.W.G(key.P(), attribute.GetName());
      }
      if (((QueryComponent)this).x(attribute.GetValue()) > 0)
      {
        key.h("Attribute.");
        key.E(index);
        key.b(".Value");
        this.W.G(key.P(), attribute.GetValue());
      }
      index++;
    }
    this.q();
    ReportMetadata("DeleteAttributesResponse");
    int  returnValue = result;
    return returnValue;
  }

  public int SelectItems(string selectExpression)
  {
    int result = 0;
    this.d();
    this.W.G("Action", "Select");
    this.W.G("SelectExpression", selectExpression);
    // Items are cleared on each call, so with paging only the current page's items remain in the
    // list.
    this.items.Clear();
    if (this.nextToken.L() > 0)
    {
      this.W.G("NextToken", this.nextToken.P());
    }
    this.q();
    this.nextToken.O();
    StringBuffer path = new StringBuffer();
    this.E.ee("/SelectResponse/SelectResult");
    int  count = this.E.pm();
    int  index = 1;
    while (index <= count)
    {
      path.h("[");
      path.E(index);
      path.b("]");
      this.E.ee(path.P());
      if (this.V("NextToken", this.E.pQ()) == 0)
      {
        this.nextToken.h(this.E.ps());
      }
      else if (this.V("Item", this.E.pQ()) == 0)
      {
        StringBuffer  itemName = new StringBuffer();
        this.E.ee("Name");
        itemName.h(this.E.ps());
        ReplaceableItem  item = new ReplaceableItem();
        item.SetItemName(itemName.P());
        this.items.Add((object) item);
        OnItem(itemName.P());
        // Attribute positions start at 1. The loop stops at the first position for which m returns
        // false, so an item with no attributes adds none.
        int  attributeIndex = 1;
        while (true)
        {
          path.h("../Attribute[");
          path.E(attributeIndex++);
          path.b("]");
          if (!this.E.m(path.P()))
          {
            break;
          }
          StringBuffer  name = new StringBuffer();
          StringBuffer  value = new StringBuffer();
          path.b("/Name");
          this.E.ee(path.P());
          name.h(this.E.ps());
          this.E.ee("../Value");
          value.h(this.E.ps());
          OnAttribute(itemName.P(), name.P(), value.P());
          this.E.ee("..");
          // The item taken through L on items gets a new slot from AddAttribute and then its name
          // and value; its replace flag stays false.
          ReplaceableItem  lastItem = (ReplaceableItem) this.items.L();
          lastItem.AddAttribute();
          lastItem.SetAttributeName(name.P());
          lastItem.SetAttributeValue(value.P());
        }
      }
      this.E.ee("..");
      this.E.ee("..");
      index++;
    }
    ReportMetadata("SelectResponse");
    int  returnValue = result;
    return returnValue;
  }

  /// <summary>
  /// BoxUsage is looked up only when a RequestId exists under the path built from responseName.
  /// OnMetadata runs only when Y("") is false for both buffers, and the method always returns 0.
  /// </summary>
  private int ReportMetadata(string responseName)
  {
    int result = 0;
    StringBuffer requestId = new StringBuffer();
    StringBuffer boxUsage = new StringBuffer();
    StringBuffer  path = new StringBuffer();
    path.h("/");
    path.b(responseName);
    path.b("/ResponseMetadata/RequestId");
    if (this.E.m(path.P()))
    {
      this.E.ee(path.P());
      requestId.h(this.E.ps());
      path.h("/");
      path.b(responseName);
      path.b("/ResponseMetadata/BoxUsage");
      if (this.E.m(path.P()))
      {
        this.E.ee(path.P());
        boxUsage.h(this.E.ps());
      }
      if (!requestId.Y("") && !boxUsage.Y(""))
      {
        this.OnMetadata(requestId.P(), boxUsage.P());
      }
    }
    int returnValue = result;
    return returnValue;
  }

  /// <summary>
  /// With an empty region, the fixed secure or plain endpoint is used. Otherwise the region is
  /// placed between a fixed host prefix and suffix whose scheme follows secure, and the result is
  /// passed to d.
  /// </summary>
  private void UpdateUrl()
  {
    StringBuffer url = new StringBuffer();
    if (this.region.L() == 0)
    {
      this.d(this.secure ? "https://sdb.amazonaws.com/" : "http://sdb.amazonaws.com/");
    }
    else
    {
      url.h(this.secure ? "https://sdb." : "http://sdb.");
      url.b(this.region.P());
      url.b(".amazonaws.com/");
      this.d(url.P());
    }
  }

  protected internal override string ReadDomainProperty(PropertyAccessor property)
  {
    string result;
    if (property.q("MaxNumberOfDomains"))
    {
      if (property.x())
        result = string.Concat(new object[]
        {
          maxNumberOfDomains
        });
      else
      {
        maxNumberOfDomains = property.L();
        result = "";
      }
    }
    else if (property.q("Url"))
    {
      // Reading Url here always gives an empty string; writing passes the value to d.
      if (property.x())
        result = "";
      else
      {
        d(property.f());
        result = "";
      }
    }
    else if (property.q("Region"))
    {
      if (property.x())
        result = region.P();
      else
      {
        SetRegion(property.f());
        result = "";
      }
    }
    else if (property.q("BatchPutAttributes"))
    {
      // BatchPutAttributes runs only on the branch where x is true, and both branches yield an
      // empty string.
      if (property.x())
      {
        BatchPutAttributes();
      }
      result = "";
    }
    else if (property.q("Items.AttrReplace"))
    {
      // The item is chosen by the property's index and acts on its current attribute cursor, so
      // SetCurrentIndex on that item decides which attribute's replace flag is read or set.
      ReplaceableItem item = (ReplaceableItem) this.items.b(property.b());
      if (property.x())
        result = string.Concat(new object[]
        {
          item.IsReplaceAttribute()
        });
      else
      {
        item.SetAttributeReplace(property.a());
        result = "";
      }
    }
    else
      result = base.ReadDomainProperty(property);

    return result;
  }

  /// <summary>
  /// These On helpers do nothing when the owner is not a DomainListener.
  /// </summary>
  private void OnDomain(string name)
  {
    if (this.listener != null)
    {
      this.listener.BF(name);
    }
  }

  private void OnAttribute(string itemName, string name, string value)
  {
    if (this.listener != null)
    {
      this.listener.k(itemName, name, value);
    }
  }

  private void OnItem(string itemName)
  {
    if (this.listener != null)
    {
      this.listener.BZ(itemName);
    }
  }

  private void OnMetadata(string requestId, string boxUsage)
  {
    if (this.listener != null)
    {
      this.listener.e(requestId, boxUsage);
    }
  }

  public override void NotifyDomainStatus(int code, string text)
  {
    // Base handling comes first, then the listener is told.
    base.NotifyDomainStatus(code, text);
    if (this.listener != null)
    {
      this.listener.t(code, text);
    }
  }
}

}
