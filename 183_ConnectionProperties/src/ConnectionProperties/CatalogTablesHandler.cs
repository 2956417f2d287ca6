/*
 * Runs a catalog request and writes one output row for each gathered table descriptor. Execute
 * stops early if TypeMapper.RF rejects the context. Otherwise it calls Initialize, SendRequest and
 * WriteTables in that order. SendRequest applies the operation with this object as the handler,
 * and WriteTables then reads the shared tables list.
 */
namespace ConnectionProperties
{
  internal abstract class CatalogTablesHandler : CoreQueryOperation, CallDefinition, ILinkVisitor
  {
    protected internal ItemList2<TableDescriptorItem> tables = new ItemList2<TableDescriptorItem>();

    public abstract void PrepareCatalog();
    public abstract void ProcessRow(IItem item);

    public virtual void Execute(ContextHandle a)
    {
      bool c = TypeMapper.RF(a);
      if (!c)
      {
        return;
      }
      Initialize(a);
      SendRequest();
      WriteTables();
    }

    public virtual void Initialize(ContextHandle a)
    {
      base.InitializeOperation(a);
      this.HttpMethod = "get";
      RequestPath = "/";
    }

    public virtual void SendRequest()
    {
      // The subclass hook runs before the sink is given Identifier, RequestPath and HttpMethod, so
      // it can still change them.
      PrepareCatalog();
      ResultSink.il(Identifier);
      ResultSink.AddRepeatElement(RequestPath);
      ResultSink.SetRequestType(this.HttpMethod);
      this.ApplyOperation(this.ResultMapper, Properties, this, ResultSink);
    }

    public virtual void WriteTables()
    {
      IItem a = base.OperationContext.on();
      if (tables.Ap() > 0 && a.ou())
      {
        a.Sp(new PropertyMap());
      }
    
    using (ColumnEnumerator<TableDescriptorItem> s = tables.v())
    {
    while (s.MoveNext())
    {
      TableDescriptorItem c = s.Current;
   
      // When the aE check holds for the schema, the connection's schema is stored in its place,
      // and the catalog falls back the same way.
      if (PropertyNameValidator.aE(c.y()))
      {
        c.g(ConnectionHandle.lm());
      }
      if (PropertyNameValidator.aE(c.K()))
      {
        c.M(ConnectionHandle.Wz());
      }
      base.OperationContext.Im("BaseCatalogName", c.K());
      base.OperationContext.Im("BaseSchemaName", c.y());
      base.OperationContext.Im("TableName", c.w());
      base.OperationContext.Im("Description", c.O());
      // TableType is always TABLE here. Each extra property in c.g() is then written under its own
      // name, and op() is called once per table after all of its fields.
      base.OperationContext.Im("TableType", "TABLE");
      ChildIterator p = c.g().U();
      while (p.Xm())
      {
        string r = (string)p.oz();
        base.OperationContext.Im(r, (string)c.g().a(r));
      }
      base.OperationContext.op();
      }
    }
    }

    public string GetNextLink()
    {
      string a = null;
      return a;
    }
  }
}
