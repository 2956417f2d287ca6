/*
 * Abstract row source that reads rows from a kt reader, which subclasses open (Tf), describe by
 * columns (Qw) and read one column at a time (MN). AS must run first: it stores the context,
 * closes any open reader, lets the subclass prepare through TD, and builds the column list and a
 * filler row. Each later Ax call opens the reader if needed and returns the next row or the filler
 * row.
 */
using System;
using System.Data.Common;
namespace ks230A
{
  internal abstract class XaP : XMw,XaF,XMy,XMi,XMv,XMP
  {
    private XMt emptyRow;
    private kt reader;
    private Pzi[] columns;
    private Xoe context;
    protected abstract void TD(Xoe context);
    protected abstract kt Tf(XMM query);
    protected abstract Pzi[] Qw();
    protected abstract XMP MN(kt reader,int index);
    protected XaP(string name,XMi parent) : base(name,parent)
    {
    }
    private void Reset(Xoe context)
    {
      g();
      TD(context);
    }
    private void EnsureReader(XMM query)
    {
      if(reader==null)
        reader=Tf(query);
    }
    protected void g()
    {
      if(reader!=null)
        reader.xI();
      reader=null;
    }
    private void EnsureColumns()
    {
      if(columns==null)
        columns=Qw();
      if(emptyRow==null)
      {
        // Built once, with one XMb.q value per column. Ax returns it whenever there is no reader
        // or the reader is exhausted.
        emptyRow=new XMr(wM(),context);
        int index=0;
        for(;index<columns.Length;)
        {
          emptyRow.AQ(XMb.q);
          index++;
        }
      }
    }
    private XMe ReadRow()
    {
      XMe row=new XMe(wM(),null,context);
      int index=0;
      // The row width comes from the reader's xT, not from columns.Length.
      for(;index<reader.xT();)
      {
        XMP value=MN(reader,index);
        row.AQ(value);
        index++;
      }
      return row;
    }
    protected new XMw y(XMM query)
    {
      return(XMw)(base.Ax(query));
    }
    protected new XMi[] R()
    {
      return base.wp();
    }
    protected new Pzi[] l()
    {
      return columns;
    }
    public override void AS(Xoe context)
    {
      this.context=context;
      base.AS(context);
      Reset(context);
      EnsureColumns();
    }
    public override XMP Ax(XMM query)
    {
      EnsureReader(query);
      if(reader==null)
        return emptyRow;
      // An exhausted reader is closed and cleared, so the next Ax call asks Tf for a new one.
      if(!reader.xJ())
      {
        g();
        return emptyRow;
      }
      return ReadRow();
    }
    public override void wB()
    {
      g();
      base.wB();
    }
    public override XMi[] wp()
    {
      // Each column names this source as its origin, so three columns give three references to
      // this.
      int count=columns.Length;
      XMi[] sources=new XMi[count];
      for(;count>0;)
        sources[--count]=this;
      return sources;
    }
    public override Pzi rZ(int ordinal,int index)
    {
      // An out-of-range index gets a generic descriptor named after wY, or with an empty name when
      // wY is null.
      if(!(index>=0&&index<columns.Length))
      {
        String name=wY();
        if(name==null)
          name="";
        return new Pzr(ordinal,"","",name,name,wM(),wN(),13,0,AT(),0,0,false,false,false,true,true,false,false,null,null,null);
      }
      Pzi column=columns[index];
      return Pzr.B(ordinal,column.s(),column.Te(),column.i(),column.TQ(),column);
    }
  }
}
