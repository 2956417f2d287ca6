/*
 * Runs a stored procedure call as a POST request. When C.o() holds, the call's parameters are
 * read. Each value other than the partitionkey parameter becomes a quoted item of the JSON array
 * sent as post data. The partitionkey value is required: it is stored as a one-element JSON array
 * and its parameter also supplies the procedure id, its collection and a fallback schema. The
 * request settings, including a token and the procedure URL, are written to S and passed with a
 * new Sla to g.PQ.
 */
using System ;
using System.Windows.Forms ;


namespace ehp200V
{
  // executes stored procedures through a POST request
  internal class Sde:Sda, Bx
  {
    public void rn(gMn stmt)
      {

      B(stmt);

      if (C.o())
        {
        nBr[] qc;

        try
            {
            // Statement type 18 reads its parameters from C.bl().a(). Other types use the first
            // element dZ.PP gives for C.t() and a space, and any failure here is rethrown wrapped
            // in dQ.
            if (C.q() == (nMv)18)
            {
                qc = s.fj("", "", C.bl().a());
            }
            else
            {
            string idurl = C.t();
            if (dZ.rK(idurl) == false)
                {
                      idurl = dZ.PP(idurl, " ")[0];
                  }

                qc = s.fj("", "", idurl);
            }
        }
        catch (System.Exception e)
            {
            throw new dQ(e);
        }

        string schema = s.dd("schema");
        string sp_url = "";
        string sp_orig_url = "";

        gBS postxpath = new gBS();
                
        foreach (nBr param in qc)
            {
            string paramValue = S.HX(param.c());

            // Values a and b"c of two plain parameters give "a","b\"c", which becomes the post
            // data ["a","b\"c"].
            if (!dZ.Ik(param.c(), "partitionkey"))
                {
                if (postxpath.B() != 0)
                    {
                    postxpath.Md(",");
                }
                postxpath.Md("\"");
                postxpath.Md(EscapeJsonString(paramValue));
                postxpath.Md("\"");
            }                    
            else
                {
                if (dZ.rK(paramValue) == false)
                    {
                    sp_url = param.VA("OTHER:SPRID");
                    sp_orig_url = param.VA("OTHER:SPCOL");

                    S.yT("partitionkey", "[\"" + EscapeJsonString(paramValue) + "\"]");

                    if (dZ.rK(schema) == true)
                        {
                        schema = param.R();
                    }
                }
                else
                {
                    throw SlI.U("500", "Partition key value parameter is required in order to execute the operation.");
                }
            }
        }

        base.Oj(stmt);

        string coll = N(schema);

        Oj(stmt);

        S.yT("issp", "true");
        S.yT("token", this.U("POST", sp_url.ToLower(), "sprocs"));
        S.yT("postdata", "[" + postxpath.ToString() + "]");
        S.yT("repeatelementxpath", "/");
            S.yT("x-ms-date", csn);
        S.yT("requesttype", "POST");

        // With coll "db1", SPCOL "c1" and SPRID "sp1" this gives cso +
        // "/dbs/db1/colls/c1/sprocs/sp1".
        S.yT("url", cso + "/dbs/" + coll + "/colls/" + sp_orig_url + "/sprocs/" + sp_url);
        g.PQ((Bx)new Sla(), S);
      }
    else
      {
        throw SlI.U("500", "Currently only stored procedures are supported.");
      }
  }

    public string rl()
      {
      return null;
    }

    // Escapes backslashes and double quotes for use inside a JSON string literal.
    private static string EscapeJsonString(string value)
      {
      if (value == null)
        {
        return value;
      }
      // Backslashes are doubled before quotes are escaped, so a"b\ becomes a\"b\\. The other order
      // would also double the backslash just added in front of the quote.
      return value.Replace("\\", "\\\\").Replace("\"", "\\\"");
    }

    protected internal override void Oj(gMn stmt)
      {
      csf = new SKx(stmt);
      csf.D((SKU)11);
      g.yS("opSettings", csf);
    }
  }
}
