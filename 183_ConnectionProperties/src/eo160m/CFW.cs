/*
 * Wraps a single CXE item so callers can read its values by path or by level and, when allowed,
 * change them. Reads pass lookupFlag through to the item. Every write method first checks
 * writable, which is set through N, and throws CSS when it is false. Write methods that take a
 * name add the prefix set through R when the name has no colon. MJ copies the contents of another
 * wrapper into this one, and ToString renders all names and values as an HTML table.
 */
using System;
using System.Collections;
using System.Text;


namespace eo160m
{
/**
 *
 * <summary>
 *
 * The Item object represents a single RSS Item.
 *
 * </summary>
 *
 */
class CFW : CFH
{
   CXE item;

   /// <summary>
   /// Set only by R, and only to a non-null value. For example, with prefix rss the name title is
   /// stored as rss:title, while dc:title is left unchanged.
   /// </summary>
   string prefix = null;
   bool writable = false;
   /// <summary>
   /// Passed to the item on path and name lookups; it starts as true and is changed through c.
   /// </summary>
   bool lookupFlag = true;


   public CFW(CXE item) 
   {
      this.item = item;
   }

   public void c(bool b) 
   {
      lookupFlag = b;
   }

   public void kd(string s, string v) 
   {
      if (writable) 
      {

          if (s.IndexOf(':') == -1 && prefix != null)
         {
            s = prefix + ":" + s;
         }

          this.item.QV(s, v);

      }
       else 
      {
         throw new CSS();
      }
   }

   public void v(string s, EyW v) 
   {
      if (writable) 
      {

          if (s.IndexOf(":") == -1 && prefix != null)
         {
            s = prefix + ":" + s;
         }

          this.item.kM(s, v);

      }
       else 
      {
         throw new CSS();
      }
   }

   /// <summary>
   /// A null list is ignored. An EyW is passed on as it is, and any other list is wrapped in a new
   /// EyW, then sent through v so the writable check and the prefix rule still apply.
   /// </summary>
   public void kG(string s, System.Collections.ArrayList v) 
   {
      if (v == null) return;

       EyW vv = null;
      if (v is EyW)
      {
       vv = (EyW)v;
      }
      else
      {
       vv = new EyW(v);
      }

      this.v(s, vv);
   }




   public void MV(string s) 
   {
      if (writable) 
      {
          this.item.Ms(s);
      }
       else 
      {
         throw new CSS();
      }
   }

   public void MJ(CFH item) 
   {
       CFW fitem = null;

      if (writable) 
      {
       // Only another CFW can be copied from, because its underlying CXE is read through A.
       if (item is CFW)
       {
          fitem = (CFW)item;
       }
       else
       {
         throw new HK("rsb:item", "The item specified to copy the values from is not an MelmeTro item.");
       }

       CXE ri = fitem.A();
       if (ri.b()) 
       {
          this.item.t(ri.I());
          this.item.A(ri.S());
          EyW rlist = this.item.dE();
          EyW rrlist = ri.dE();
          if (rlist != rrlist) 
          {
             for (int i=0; i < rrlist.m(); i++) 
             {
               CXE ritem = (CXE)rrlist.l(i);
               rlist.Add(ritem);
             }
          }
         
       }
       else 
       {
          this.item.H(ri.W());
          EyW rlist = this.item.dE();
          EyW rrlist = ri.dE();
          if (rlist != rrlist) 
          {
             for (int i=0; i < rrlist.m(); i++) 
             {
               CXE ritem = (CXE)rrlist.l(i);
               rlist.Add(ritem);
             }
          }
       }
      }
       else 
      {
         throw new CSS();
      }
   }

   public int dC(string path) 
   {
      return this.item.j(path);
   }

   public string Mu(string path) 
   {
      return this.item.Qz(path, lookupFlag);
   }

   /// <summary>
   /// The index is zero-based here and passed to the item plus one, so index 0 reads the first
   /// value.
   /// </summary>
   public string ka(string path, int index) 
   {
      return this.item.LX(path, lookupFlag, (index + 1));
   }

   public string Mu(int level) 
   {
      return this.item.N(level);
   }

   public string ka(int level, int index) 
   {
      return this.item.Qz(level, index);
   }

   public int Mr(string path) 
   {
      return this.item.kn(path, lookupFlag);
   }

   public int Mr(int level) 
   {
      return this.item.U(level);
   }

   public CXE A() 
   {
      return this.item;
   }

   public string My(string path) 
   {
      return this.item.MX(path);
   }

   public bool q() 
   {
      return writable;
   }

   public string[] dM() 
   {
      return MB(null);
   }

   public string[] MB(string ns) 
   {
      EyW rlist = this.item.kT(ns, lookupFlag);
      string[] list = new string[rlist.m()];
      for(int i = 0; i < rlist.m(); i++) 
      {
         list[i] = (string)rlist.l(i);
      }
      return list;
   }




   public void kM(string s, string v) 
   {
      if (writable) 
      {

          if (s.IndexOf(':') == -1 && prefix != null)
         {
            s = prefix + ":" + s;
         }

          this.item.kk(s, v);

      }
      else 
      {
         throw new CSS();
      }
   }

   public void Lw(string s, string v, int index) 
   {
      if (writable) 
      {

         if (s.IndexOf(':') == -1 && prefix != null)
         {
            s = prefix + ":" + s;
         }
         // When the item's b() is true, the index is ignored and the value is set through QV.
         // Otherwise the name gets a one-based suffix, so title with index 0 is written as
         // title#1.
         if (this.item.b())
         {
             this.item.QV(s, v);
         }
         else
         {
             this.item.kk(s + "#" + (index+1), v);
         }
      }
      else 
      {
         throw new CSS();
      }
   }

   public void R(string pfx) 
   {
      if (pfx != null) 
      {
         prefix = pfx;
      }
   }

   public void kh(string s, string v) 
   {
      if (writable) 
      {
          this.item.ko(s, v);
      }
      else 
      {
         throw new CSS();
      }
   }

   public void N(bool b) 
   {
      writable = b;
   }

   public override string ToString() 
   {

      StringBuilder sb = new StringBuilder();
      sb.Append("<table>");
      // Each name gets one row per value, and names with more than one value get a one-based
      // suffix such as title#2. A name whose lookup throws is skipped without ending the table.
      string[] vals = dM();
      for(int i = 0; i < vals.Length; i++) 
      {
         try 
         {
             int count = Mr(vals[i]);
             for(int c = 0; c < count; c++) 
             {
                string title = vals[i];
                if(count > 1) 
                {
                   title += "#" + (c + 1);
                }
                String val = ka(vals[i], c);
                sb.Append("<tr>");
                sb.Append("<td>" + title + "</td>");
                sb.Append("<td>" + val + "</td>");
                sb.Append("</tr>");
             }
         }
         catch (System.Exception /* ignore */)
         {
         }
      }
      sb.Append("</table>");

      return sb.ToString();
   }

   public void Mz(bool b) 
   {
      this.item.c(b);
   }

   public bool dd() 
   {
      return this.item.b();
   }

   public Hashtable dG() 
   {
      return this.item.I();
   }

   /// <summary>
   /// A Hashtable that is already an ECU is passed on directly; any other is first wrapped in a new
   /// ECU.
   /// </summary>
   public void dn(Hashtable v) 
   {
       ECU vv = null;
      if (v is ECU)
      {
       vv = (ECU)v;
      }
      else
      {
       vv = new ECU(v);
      }
      this.item.t(vv);
   }

   public System.Collections.ArrayList ds() 
   {
      return this.item.S();
   }

   public void dL(System.Collections.ArrayList v) 
   {
      EyW vv = null;
      if (v is EyW)
      {
       vv = (EyW)v;
      }
      else
      {
       vv = new EyW(v);
      }
      this.item.A(vv);
   }

}
}
