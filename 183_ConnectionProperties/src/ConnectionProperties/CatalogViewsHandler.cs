/*
 * Mirrors the table catalog handler for views. Execute is gated on TypeMapper.RI, then runs
 * Initialize, SendRequest and WriteViews in that order. Each descriptor in the shared views list
 * becomes one output row whose TableType is VIEW.
 */
namespace ConnectionProperties
{
  internal abstract class CatalogViewsHandler : CoreQueryOperation, CallDefinition, ILinkVisitor, IResultHandler
  {

    protected internal ItemList2<TableDescriptorItem> views = new ItemList2<TableDescriptorItem>();

    public abstract void PrepareRequest();
    public abstract void ProcessRow(IItem item);

    public virtual void Execute(ContextHandle c)
    {
      bool o = TypeMapper.RI(c);
      if (!o)
      {
        return;
      }
      Initialize(c);
      SendRequest();
      WriteViews();
    }

    public virtual void Initialize(ContextHandle c)
    {
      base.InitializeOperation(c);
      this.HttpMethod = "get";
      RequestPath = "/";
    }

    public virtual void SendRequest()
    {
      // PrepareRequest runs before the sink receives Identifier, RequestPath and HttpMethod, so
      // the subclass can still set them.
      PrepareRequest();
      ResultSink.il(Identifier);
      ResultSink.AddRepeatElement(RequestPath);
      ResultSink.SetRequestType(this.HttpMethod);
      this.ApplyOperation(this.ResultMapper, Properties, this, ResultSink);
    }

    /// <summary>
    /// Always returns null.
    /// </summary>
    public string GetNextLink()
    {
      string c = null;
      return c;
    }

    public virtual void WriteViews()
    {
      IItem c = OperationContext.on();
   
      if (this.views.Ap() > 0 && c.ou())
      {
        c.Sp(new PropertyMap());
      }
      using (ColumnEnumerator<TableDescriptorItem> u = this.views.v())
      {
   while (u.MoveNext())
   {
     TableDescriptorItem o = u.Current;

     // When the aE check holds for schema or catalog, the connection's value replaces it, so every
     // written row carries both fields.
     if (PropertyNameValidator.aE(o.y()))
     {
       o.g(ConnectionHandle.lm());
     }
     if (PropertyNameValidator.aE(o.K()))
     {
       o.M(ConnectionHandle.Wz());
     }
     OperationContext.Im("BaseCatalogName", o.K());
     OperationContext.Im("BaseSchemaName", o.y());
     OperationContext.Im("TableName", o.w());
     OperationContext.Im("Description", o.O());
     OperationContext.Im("TableType", "VIEW");
     // The extra properties in o.g() follow the fixed fields, and op() is called once per view.
     ChildIterator p = o.g().U();
     while (p.Xm())
     {
       string r = (string)p.oz();
       OperationContext.Im(r, (string)o.g().a(r));
     }
     OperationContext.op();
   }
      }
    }
  }
}
