/*
 * Lists entities. ListEntities calls qrr.Kf with a handler chosen by m, with h, and with this
 * instance, whose ld appends each received QLj to w. It then walks w, and for each item whose kind
 * is EntitySet or Singleton it writes name, href and kind through Q.bt and then calls Q.od. The
 * flag m also decides which keys are read and whether href is built from url.
 */
using System;
using System.Runtime.CompilerServices;
using cx160C;

namespace cx160C
{
  internal class QKv : QKb, PW, iE
  {
    /// <summary>
    /// False by default, which selects QgH and the name, href and kind keys. True selects QgT and
    /// the entityset and entitykind keys.
    /// </summary>
    protected internal Boolean m = false;
    protected internal Qjo w = new Qjo();

    public void lo(Qrr qrr)
    {
      this.r(qrr);
      this.ListEntities(qrr);
    }

    public void ListEntities(Qrr qrr)
    {
      PW pw = new QgH();
      if (this.m)
      {
        pw = new QgT();
      }
      qrr.Kf(pw, this.h, this);

      String url = this.h.md("url");
      //Make sure the last character is a / to ensure well-formed links
      if (!(url.EndsWith("/")))
      {
        // For a url ending in "svc" with m true and entityset "Orders", the href becomes
        // "svc/Orders" rather than "svcOrders".
        url = url + "/";
      }

      //Loop through each table and output it
      int i = 0;
      while (i < this.w.u())
      {
        QLj qJ = (QLj) this.w.W(i);
        String kind = this.m ? qJ.md("entitykind") : qJ.md("kind");
        // Equals is case-sensitive, so a kind such as "entityset" is skipped, and so is any other
        // kind such as "FunctionImport".
        if (!(Qbb.Pt(kind)) && (kind.Equals("EntitySet") || kind.Equals("Singleton")))
        {
          if (this.m)
          {
            this.AddEntity(qJ.md("entityset"), url + qJ.md("entityset"), kind);
          }
          else
          {
            this.AddEntity(qJ.md("name"), qJ.md("href"), kind);
          }
        }
        i++;
      }
    }

    public string AC()
    {
      Qud qud = new Qud();
      qud.mE("<rsb:info                     desc='Lists the entities in OData.'>");
      qud.mE("<input name='*'               desc='There may be several inputs.' />");
      qud.mE("<output name='name'     desc='The name of the item.' />");
      qud.mE("<output name='href'     desc='The URL to the item.' />");
      qud.mE("<output name='kind'     desc='The kind of item.' />");
      qud.mE("</rsb:info>");

      String str = qud.ToString();
      return str;
    }

    private void AddEntity(String name, String href, String kind)
    {
      this.Q.bt("name", name);
      this.Q.bt("href", href);
      this.Q.bt("kind", kind);
      this.Q.od();
    }

    /// <summary>
    /// Every item is kept here; filtering by kind happens later in ListEntities.
    /// </summary>
    public void ld(QLj qLj)
    {
      this.w.Add(qLj);
    }

  }
}
