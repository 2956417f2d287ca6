/*
 * Collects records that a feed source (LxT) pushes through Kz, with a site record at index 0. It
 * can also merge them with a cached copy on file and write the cache back. Mode B picks the path.
 * W and J run the source, Q only loads the cache, and W also compares new items against the cache.
 * The static R writes a record list to the file through LCE.
 */
namespace dxo150O {
 using System;
 using SoftwareCarpentry.MIME;
 using dxo183O;
 using dxo184O;

 internal sealed class LfJ : LxN
 {
  /// <summary>
  /// A null or empty list returns without touching the file. A missing file name is an error only
  /// when there are records to write.
  /// </summary>
  public static void R(LOW context, LGY recs, String file)
  {
   if (recs == null || recs.R() == 0) return;

   if (file == null)
    throw new CodedException("rsb:cache", "A file name should be specified to use feed caching.");

   LVs last_rec = (LVs) recs.c(0);
   String nowstr = System.DateTime.Now.ToString("r");

   LDA fsp = (LDA) context.E("file.service");
   LxZ f = null;
   LCE feed = null;
   try
   {
    // The first record is stamped with the current time in RFC1123 ("r") form before it becomes
    // the feed-level record.
    last_rec.vS("rsb:cached_date", nowstr == null ? "" : nowstr);

    f = (LxZ) fsp.pH(file, "wf", true);
    feed = new LCE();
    feed.A = last_rec;
    feed.t = f;
    // Starts at 1 because record 0 was already given to the feed as feed.A.
    for (int rci=1; rci<recs.R(); rci++)
    {
     feed.Kz(null, (LVs) recs.c(rci));
    }
   }
   catch (System.IO.IOException e)
   {
    throw new CodedException("rsb:cache", "Failed to cache the feed due to the following error. " + LkV.U(e));
   }
   catch (CodedException e)
   {
    // An error while writing is recorded into the feed instead of being thrown, and the finally
    // block still calls Ha and closes the file.
    if (feed != null) feed.vu(null, e);
   }
   finally
   {
    if (feed != null)
    {
     feed.Ha(null);
    }
    if (f != null)
    {
     try
     {
      f.Hp();
     }
     catch (System.Exception)
     {
     }
    }
   }
  }

  public string o = null;
  public string bit = null;
  /// <summary>
  /// Defaults to bis (0). LoadCache only reads the file when this equals F (1).
  /// </summary>
  public int c = bis;
  public bool biu = false;

  private LGY records = new LGY();
  public int B = J;
  public LVs biw = null;
  private LGY oldRecords = new LGY();
  private LxT source = null;

  public int K = 0;
  private String mimeType = "";
  public bool biy = false;

  public LfJ(String file, String mime)
  {
   mimeType = mime;
   source = LDC.c(file, mime);
  }

  public LfJ(LOW context, String file, String mime)
  {
   mimeType = mime;
   source = LDC.A(context, file, mime);
  }

  /// <summary>
  /// urlStr is ignored and mimeType stays "".
  /// </summary>
  public LfJ(LOW context, String urlStr, UZ stream)
  {
   source = new LOA(stream);
  }

  /// <summary>
  /// Guids win whenever both records have one, even if their links differ. Links are compared only
  /// when same_link is true and neither record has a guid pair. In every other case the answer is
  /// false.
  /// </summary>
  private bool IsSameItem(LVs rec, LVs irec, bool same_link)
  {
   String guid = rec.vX("rss:guid", false);
   String iguid = irec.vX("rss:guid", false);
   String link = rec.vX("rss:link", false);
   String ilink = irec.vX("rss:link", false);
   if (guid != null && iguid != null)
   {
    return guid.Equals(iguid);
   }
   else
   if (link != null && ilink != null && same_link)
   {
    return link.Equals(ilink);
   }
   return false;
  }

  public void Kz(LOW context, LVs record)
  {
   // Each record is copied with LVs.A before it is stored.
   LVs newRec = LVs.A(record, false);
   records.N(newRec);
  }

  public LGY E()
  {
   LGY results = records;
   return results;
  }

  public void R(LOW context)
  {
   this.U(context, new LVs());
  }

  public void U(LOW context, LVs siteRec)
  {
   if (B == W || B == J)
   {
    LVs oldRootPos = new LVs();

    context.Vl(oldRootPos);
    context.Vc(siteRec);

    try
    {
     if (!biy) context.VO(new LVs());

     context.Z(this);
     source.vm(context, false);

     // siteRec is placed at index 0, ahead of the records the source pushed during vm.
     records.M(siteRec, 0);
    }
    finally
    {
     context.lj();
     context.lE();
     context.lM();
     if (!biy) context.ll();
    }
   }
   else
   if (B == Q)
   {
    LoadCache(context);
   }

   LGY newRecs = null;
   // In mode W, the fresh records move to oldRecords and the cache fills newRecs. The output keeps
   // the fresh site record plus fresh items not found in the cache. newRecs becomes the next
   // cache: a rss:treatas meta record, the cached items, and guid/link stubs of the new items.
   if (B == W)
   {
    oldRecords = records;
    records = new LGY();

    LoadCache(context);

    /* Merge records to list to produce feed*/
    newRecs = records;

    records = new LGY();
    records.M(oldRecords.c(0), 0);

    LVs treatAsMeta = new LVs();
    treatAsMeta.vS("rss:treatas", "");
    if (newRecs.R() > 0) newRecs.Remove(0);
    newRecs.M(treatAsMeta, 0);
    for (int i=1; i<this.oldRecords.R(); i++)
    {
     LVs irec = (LVs) this.oldRecords.c(i);

     /* If already in list, then break out of this processing */
     bool found = false;
     // The search first scans forward from the same index, then backward from i-1 down to 1, which
     // skips the meta record. Example: fresh [site,A,B] and cache [site,B] give newRecs [meta,B].
     // A is not found, so A is output and its stub appended. B is found at index 1 on the backward
     // scan.
     for (int j=i; j<newRecs.R(); j++)
     {
      if (IsSameItem(irec, (LVs) newRecs.c(j), biu))
      {
       found = true;
       break;
      }
     }
     for (int j=System.Math.Min(i-1, newRecs.R()-1); !found && j >= 1; j--)
     {
      if (IsSameItem(irec, (LVs) newRecs.c(j), biu))
      {
       found = true;
       break;
      }
     }

     if (!found)
     {
      records.Add(irec);
      LVs guidLink = new LVs();
      bool added = false;
      if (irec.g("rss:guid") != null)
      {
       guidLink.vT("rss:guid", irec.g("rss:guid"));
       added = true;
      }
      if (irec.g("rss:link") != null && biu)
      {
       guidLink.vT("rss:link", irec.g("rss:link"));
       added = true;
      }
      // Items with neither a guid nor (when biu is set) a link get no stub. Such items never
      // match, so they are output on every run.
      if (added)
      {
       newRecs.Add(guidLink);
      }
     }
    }
   }


   /* Now, save the records to file(s)*/
   if (bit != null)
   {
    // J saves all records, W saves only the merged cache list, and Q saves nothing.
    if (B == J)
    {
     R(context, records, bit);
    }
    else
    if (B == W)
    {
     R(context, newRecs, bit);
    }
   }
  }

  private String WithQuery(String file, LVs args)
  {
   String fn = file;
   String reqString = LDC.s(args);
   if (!reqString.Equals("")) fn = fn + "?" + reqString;
   return fn;
  }

  /// <summary>
  /// Any failure, such as an out-of-range index, gives null instead of an exception.
  /// </summary>
  public LVs N(int index)
  {
   try
   {
    return (LVs) records.c(index);
   }
   catch (System.Exception)
   {
    return null;
   }
  }

  public int b()
  {
   int size = records.R();
   return size;
  }

  private void LoadCache(LOW context)
  {
   if (biy)
   {
    LDC.FW(WithQuery(mimeType, context.g()));
   }
   else
   {
    LDC.FW(mimeType);
   }

   if (c == F)
   {
    if (bit == null)
    {
     throw new CodedException("rsb:cache", "A file name should be specified to use feed caching.");
    }

    LGm filety = new LGm(bit);
    if (filety.h())
    {
     // new DateTime(long) reads x() as ticks. The result is kept in o in RFC1123 form.
     o = new System.DateTime(filety.x()).ToString("r");

     try
     {
      LVs oldRootPos = context.M();
      LVs newRootPos = new LVs();

      context.Vc(newRootPos);
      context.Vl(oldRootPos);

      context.Z(this);

      String furl = bit;
      if (furl.IndexOf("://") == -1) furl = "file://" + furl;
      LfE feedFile = new LfE(furl, true);
      feedFile.vm(context, false);
      records.A(0, newRootPos);
     }
     finally
     {
      context.lM();
      context.lE();
      context.lj();
     }
    }
   }
  }

  /// <summary>
  /// F and J share the value 1, and W shares 0 with bis. c is compared only with F, and B only with
  /// J, Q and W.
  /// </summary>
  public static int F = 1;
  public static int J = 1;
  public static int Q = 2;
  public static int W = 0;

  public static int bis = 0;
 }
}
