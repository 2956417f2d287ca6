/*
 * Builds column metadata rows for one table. Initialize reads the IncludeCustomFields setting.
 * SendRequest calls the subclass's PrepareRequest, then LoadColumns, and sends a request only when
 * that flag is true; WriteColumns runs either way. Columns come from cached metadata items that
 * LoadColumnMetadata converts to ColumnDescriptor objects, and any rows the subclass adds, all
 * collected in the shared Columns list. WriteColumnAttributes emits one row per descriptor,
 * filling in table, schema and catalog when they are missing.
 */
using System;

namespace ConnectionProperties
{
  internal abstract class ColumnMetadataHandler : CoreQueryOperation, CallDefinition, ILinkVisitor, IResultHandler
  {
    protected internal ItemList2<ColumnDescriptor> Columns = new ItemList2<ColumnDescriptor>();
    /// <summary>
    /// Set in Initialize from the connection setting of the same name, with true as the fallback
    /// argument.
    /// </summary>
    protected internal bool IncludeCustomFields;

    public abstract void PrepareRequest();
    public abstract void ProcessRow(IItem item);

    public string GetNextLink()
    {
      string a = null;
      return a;
    }

    public virtual void Execute(ContextHandle a)
    {
      Initialize(a);
      SendRequest();
    }

    public virtual void Initialize(ContextHandle a)
    {
      base.InitializeOperation(a);
      IncludeCustomFields = PropertyNameValidator.Kp(ConnectionHandle.ll("IncludeCustomFields"), true);
      this.HttpMethod = "get";
      RequestPath = "/";
    }

    public virtual void SendRequest()
    {
      PrepareRequest();
      this.LoadColumns();
      // With the flag false no request is sent, so only the columns found by LoadColumns are
      // written.
      if (IncludeCustomFields)
      {
        ResultSink.il(Identifier);
        ResultSink.AddRepeatElement(RequestPath);
        ResultSink.SetRequestType(this.HttpMethod);
        this.ApplyOperation(this.ResultMapper, Properties, this, ResultSink);
      }
   WriteColumns();
    }
    /// <summary>Retrieves Custom fields</summary>
    public virtual void LoadColumns()
    {
      // The base CreateBuffer adds nothing to the map it returns. The lookup key is the
      // lower-cased table name, for example Orders looks up orders.
      PropertyMap a = CreateBuffer();
      string c = (string)a.a(TableName.ToLower());
      if (!PropertyNameValidator.aE(c))
      {
        // Any exception while loading is swallowed, which leaves whatever columns were added
        // before the failure.
        try
        {
          MetadataCache o = new MetadataCache(ConnectionHandle, null);
          ItemList2<IItem> p = o.y(o.g(c));
          using (ColumnEnumerator<IItem> ah = p.v())
          {
            while (ah.MoveNext())
            {
              IItem r = ah.Current;

              string u = r.Sm("info:type");
              // Only items whose info:type matches data or input through StringHelper.L become
              // columns; items with no info:type are skipped.
              if (u != null && (StringHelper.L(u, "data") || StringHelper.L(u, "input")))
              {
                ColumnDescriptor x = new ColumnDescriptor(r.Sm("info:name"), TableName, ConnectionHandle.lm(), ConnectionHandle.Wz());
                this.LoadColumnMetadata(r, x);
                Columns.Add(x);
              }
            }
          }
        }
        catch (Exception)
        {

        }
      }
    }
    /// <summary>Converts Extendsible field into a column</summary>
    public virtual ColumnDescriptor LoadColumnMetadata(IItem a, ColumnDescriptor c)
    {
      // Each attribute has its own fallback, for example datatype string and columnsize -1;
      // WriteColumnAttributes uses the -1 to leave out ColumnSize.
      c.e = PropertyNameValidator.Kp(a.Sm("info:iskey"), false);
      c.eet = PropertyNameValidator.KM(a.Sm("info:datatype"), "string");
      c.eew = PropertyNameValidator.KM(a.Sm("info:description"), "");
      c.Q = PropertyNameValidator.Kp(a.Sm("info:filterable"), false);
      c.R = PropertyNameValidator.KM(a.Sm("other:internalname"), "");
      c.eeu = PropertyNameValidator.KM(a.Sm("other:filtername"), "");
      c.eev = PropertyNameValidator.KM(a.Sm("other:aggregate"), "");
      c.eey = PropertyNameValidator.KQ(a.Sm("info:columnsize"), -1);
      c.eeq = PropertyNameValidator.Kp(a.Sm("info:isreadonly"), false);
      c.h = PropertyNameValidator.Kp(a.Sm("info:required"), false);
      c.i = PropertyNameValidator.KM(a.Sm("info:references"), "");
      SqlTextBuilder o = new SqlTextBuilder();
      int p = 0;
      // All info:value entries are joined with commas, so values a, b and c give "a,b,c". The
      // result is stored only when at least one character was written.
      while (p < a.SY("info:value"))
      {
        if (p > 0)
        {
          o.SS(",");
        }
        o.SS(a.IJ("info:value", p));
        p++;
      }
      if (o.H() > 0)
      {
        c.g(o.ToString());
      }
      c.eer = PropertyNameValidator.KR(a.Sm("info:type"), "input");
      c.l = PropertyNameValidator.KM(a.Sm("info:precision"), "");
      c.k = PropertyNameValidator.KM(a.Sm("info:scale"), "");
      // Every other:* attribute is copied onto the descriptor under its own name, and the same
      // descriptor instance is returned.
      string[] y = a.Sf("other:*");
      int z = 0;
      while (z < y.Length)
      {
        string r = y[z];
        c.P(r, a.Sm(r));
        z++;
      }
      return c;
    }

    public virtual PropertyMap CreateBuffer()
    {
      PropertyMap a = new PropertyMap();
      return a;
    }

    public virtual void WriteColumns()
    {
      IItem a = OperationContext.on();
      if (Columns.Ap() > 0 && a.ou())
      {
        a.Sp(new PropertyMap());
      }
      using (ColumnEnumerator<ColumnDescriptor> p = Columns.v())
      {
    while (p.MoveNext())
    {
      ColumnDescriptor c = p.Current;
      this.WriteColumnAttributes(c);
    }
      }
    }
    /// <summary>Outputs data apart of the result set</summary>
    public virtual void WriteColumnAttributes(ColumnDescriptor a)
    {
      // Missing table, schema and catalog are filled from TableName and the connection before
      // writing.
      if (PropertyNameValidator.aE(a.T()))
      {
        a.E(TableName);
      }
      if (PropertyNameValidator.aE(a.x()))
      {
        a.O(ConnectionHandle.lm());
      }
      if (PropertyNameValidator.aE(a.a()))
      {
        a.y(ConnectionHandle.Wz());
      }
      OperationContext.Im("TableName", a.T());
      OperationContext.Im("BaseSchemaName", a.x());
      OperationContext.Im("BaseCatalogName", a.a());
      // Booleans are turned into text through string.Concat, which gives True or False.
      OperationContext.Im("IsKey", string.Concat((object)a.D()));
      OperationContext.Im("IsReadOnly", string.Concat((object)a.K()));
      OperationContext.Im("IsRequired", string.Concat((object)a.U()));
      OperationContext.Im("IsHidden", string.Concat((object)a.YL()));
      OperationContext.Im("ColumnName", a.L());
      OperationContext.Im("DataTypeName", a.N());
      OperationContext.Im("IsPseudoColumn", string.Concat((object)a.j()));
      OperationContext.Im("other:internalname", a.Yb());
      OperationContext.Im("other:filterable", string.Concat((object)a.YD()));
      OperationContext.Im("other:filtername", a.YK());
      OperationContext.Im("other:aggregate", a.YU());
      OperationContext.Im("Description", a.YF());
      OperationContext.Im("Values", a.b());
      OperationContext.Im("References", a.F());
      OperationContext.Im("NumericPrecision", a.Yx());
      OperationContext.Im("NumericScale", a.Ya());
      // ColumnSize is written only when a size was found; -1 means none.
      if (a.Yj() > -1)
      {
        OperationContext.Im("ColumnSize", string.Concat((object)a.Yj()));
      }
      ChildIterator c = a.YT().U();
      while (c.Xm())
      {
        string o = (string)c.oz();
        OperationContext.Im(o, (string)a.YT().a(o));
      }
      OperationContext.op();
    }
  }
}
