/*
 * Handles SELECT for buckets, objects and per-object tables. ywN prepares gou by storing the table
 * name, region, optional custom URL, and the bucket and object parameters from Euh. It then lists
 * buckets, lists objects, or calls base.ywN once per object. BridgeRequest fills in a missing
 * bucket and, unless ServiceProvider is 255, replaces the URL with the one EuJ builds from the
 * bucket's region. ywX and hX then supply the verb, path, and bucket and object values.
 */
using System;
using System.Data.SqlTypes;
using System.Xml.XPath;
using System.Data.Common;

using amazons3ADOOpsApi;

namespace sx220t {
  internal class EuP: uBr {
    
    private string bucketName = "";
    private string objectname = "";
    private string customURL;
    private int serviceprovider;

    public override void ywN() {
      gox.A();

      #region override config for usage of raw calls
      customURL = gou.CZ("CustomURL");
      serviceprovider = tQr.EW(gou.CZ("ServiceProvider"), 0);
      gou.VP("transform:tableName", u);
      #endregion

      #region request parameters
      string regionname = gou.CZ("Region");
      if (tQr.ai(uZr.W(regionname)))
      {
          regionname = uZr.n(regionname);
      }
      gou.VP("Region", regionname);
      if (!tQr.ai(customURL) && serviceprovider == 255)
      {
          gou.VP("url", customURL);
      }
      bucketName = ((Euh)gox).n();
      objectname = ((Euh)gox).W();
      gou.VP("bucket", bucketName);
      this.Q.JN().JX(true);
      #endregion

      if (tQr.EG(u, "buckets"))
      {
        umw.o(this.Q, gou, new EEK(), new EuL());
      }
      else if (tQr.EG(u, "objects"))
      {
        // A leading % means no prefix filter. Otherwise every % is removed, so "logs/%" becomes
        // the prefix "logs/".
        if (!tQr.ai(objectname) && !objectname.StartsWith("%"))
        {
          gou.VP("objectprefix", objectname.Replace("%", ""));
        }
        BridgeRequest();
        umw.o(this.Q, gou, new EEw(), new EuL());
      }
      else
      {
        BridgeRequest();
        // When no object is named for an object table, each object from the EEw listing is
        // selected in turn. The object entry in gou is set before each base.ywN call.
        if (tQr.Ec(u, "object", true) && tQr.ai(objectname))
        {
          utQ[] objects = Q.Ur(new EEw(), gou);
          foreach (utQ item in objects)
          {
            objectname = item.CZ("object");
            gou.VP("object", objectname);

            base.ywN();

          }
        }
        else
        {
          base.ywN();
        }
      }
    }
    
    public override void ywX() {
      #region get parameters
      a = "get";
      gow = gou.CZ("relativexPath");
      #endregion

      EuJ.S(I, gou, u);

      gov = gou.CZ("url");
      return;
    }
    
    public override void hX(utQ i) {
      if (!tQr.ai(bucketName))
      {
        this.Q.Ug("bucket", bucketName);
      }
      if (!tQr.ai(objectname))
      {
        this.Q.Ug("object", objectname);
      }

      base.hX(i);
    }

    private void BridgeRequest()
    {
      // Without a bucket name, the first bucket from the EEK listing is used. An account with no
      // buckets throws Eur.W with code 500.
      if (tQr.ai(bucketName))
      {
        utQ[] buckets = this.Q.Ur(new EEK(), gou);
        if (buckets.Length > 0)
        {
            bucketName = buckets[0].CZ("bucket");
        }
        else
        {
          throw Eur.W("500", "No bucket found in your account.");
        }
      }
      gou.VP("bucket", bucketName);
      gou.VP("FollowRedirects", "1");

      if (serviceprovider != 255)
      {
        String region = EuJ.R(this.Q, gou);
        String newUrl = "https://" + EuJ.n(region, customURL, serviceprovider);
        gou.VP("url", newUrl);
      }
    }
  }
}
