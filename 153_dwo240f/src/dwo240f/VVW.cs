/*
 * Builds the storage object for a connection. w returns one shared VVW, created lazily under a
 * lock. U picks a core class from the storage type in the settings, wraps it in a chain of
 * decorators for that type, and then adds common layers: VDq over VVC, then VJL passed through
 * VJA.S, and VVE when VVO.D is set. The result is registered with the response handler so that
 * cancellation can reach it. n is a shortcut that supplies a fresh VVV handler.
 */
using MelmeTro;

namespace dwo240f
{
  /// <summary>
  ///   A Protocol singleton.
  /// </summary>
  internal class VVW
  {
    private VVW()
    {
    }

    public static VVW w()
    {
      // Double-checked locking: the outer check skips the lock once the instance exists. The inner
      // check stops two threads from both constructing it, and the volatile field makes the write
      // visible.
      if (instance == null)
      {
        lock (instanceLock)
        {
          if (instance == null)
          {
            instance = new VVW();
          }
        }
      }

      return instance;
    }

    public VgD n(VVO settings)
    {
      VgD o = U(settings, new VVV(settings));
      return o;
    }

    public VgD U(VVO settings, VVV handler)
    {
      VVg storageType = settings.H();
      // Subdirectories are enabled only when IncludeSubdirectories is true and
      // DirectoryRetrievalDepth is not 0; the default of -1 counts as enabled. For example, flag
      // true with depth unset gives true, and depth 0 gives false.
      bool includeSubdirectories = settings.Q("IncludeSubdirectories", false) && (settings.y("DirectoryRetrievalDepth", -1) != 0);
      VgD ret = null;
      VgD core = null;

      // A type must be in supportedTypes and also in a core class's own list. The first matching
      // branch wins, so branch order matters if those lists overlap.
      if (Contains(supportedTypes, storageType))
      {
             // Each branch stores the bare core in core for VVE below, while ret holds the wrapped
             // chain. VDE is added always for VDk, and only when includeSubdirectories is true for
             // VJr and VDI.
             if (Contains(Vgh.a(), storageType)) {core = new Vgh(settings, handler); ret = new VDg(new VDY(core, settings), settings);}
        else if (Contains(Vgu.R(), storageType)) {core = new Vgu(settings, handler); ret = new VJW(new VgM(new VDg(new VDY(core, settings), settings), settings));}
        else if (Contains(VDO.U(), storageType)) {core = new VDO(settings, handler); ret = new VDL(core, settings);}
        else if (Contains(VDN.b(), storageType)) {core = new VDN(settings, handler); ret = new VJW(new VDs(new VDY(core, settings), handler, settings));}
        else if (Contains(VJf.F(), storageType)) {core = new VJf(settings, handler); ret = new VJW(new VDs(new VDY(core, settings), handler, settings));}
        else if (Contains(VDf.c(), storageType)) {core = new VDf(settings, handler); ret = core;}
        else if (Contains(VJV.i(), storageType)) {core = new VJV(settings, handler); ret = new VJW(new VDY(core, settings));}
        else if (Contains(VgP.Q(), storageType)) {core = new VgP(settings, handler); ret = new VDL(core, settings);}
        else if (Contains(VJY.o(), storageType)) {core = new VJY(settings, handler); ret = new VDY(core, settings);}
        else if (Contains(VJI.c(), storageType)) {core = new VJI(settings, handler); ret = new VDY(core, settings);}
        else if (Contains(VDC.y(), storageType)) {core = new VDC(settings, handler); ret = core;}
        else if (Contains(VJO.c(), storageType)) {core = new VJO(settings, handler); ret = new VDY(core, settings);}
        else if (Contains(VDk.c(), storageType)) {core = new VDk(settings, handler); VDL vdL = new VDL(new VDE(core), settings); ret = new VJW(new VDg(vdL, settings, false));}
        else if (Contains(VJr.n(), storageType)) {core = new VJr(settings, handler); VgD inner = (includeSubdirectories) ? new VDE(core) : core; ret = new VDg(new VDL(inner, settings), settings);}
        else if (Contains(Vgf.Q(), storageType)) {core = new Vgf(settings, handler); ret = new VDY(core, settings);}
        else if (Contains(VDI.Q(), storageType)) {core = new VDI(settings, handler); VgD inner = (includeSubdirectories) ? new VDE(core) : core; ret = new VDL(inner, settings);}
        else if (Contains(VgJ.a(), storageType)) {core = new VgJ(settings, handler); ret = new VDY(core, settings);}
      }

      // Unsupported types, and supported types that match no branch, end here with code 500.
      if (ret == null)
      {
        throw new RSBException("500", "The selected storage source is not supported!");
      }

      // These layers are added for every type, and each new layer wraps the previous result.
      ret = new VDq(new VVC(ret, settings, handler), settings, handler);
      ret = VJA.S(new VJL(ret, settings, handler));

      if (VVO.D)
      {
        ret = new VVE(ret, core);
      }

      // The handler receives the outermost object; VVV.l calls its IV when cancellation is
      // flagged.
      handler.fB(ret);

      return ret;
    }

    public bool i(string name, kE kind)
    {
      // VVq.K resolves the name and kind into a VVg, which is then checked against supportedTypes.
      var b = Contains(supportedTypes, VVq.K(name, kind));
      return b;
    }

    private bool Contains(VVg[] types, VVg type)
    {
      foreach (var c in types)
      {
        if (type == c)
        {
          return true;
        }
      }

      return false;
    }

    /// <summary>
    /// A type missing from this list is rejected by U even if a core class lists it. PRIVAGIC is
    /// also the type for which VVD takes its URL path from JAE.Q.
    /// </summary>
    private static readonly VVg[] supportedTypes =
    {
      VVg.SALESFORCE,
      VVg.QUICKBOOKS,
      VVg.OUTSETMEDIA,

      VVg.AMAZONMWS,
      
      VVg.AMAZONADV,
      VVg.AMAZONSP,
      VVg.AMAZONS3,

      VVg.SALESFORCEMC,

      VVg.GOOGLESTORAGE,
      VVg.AZUREFILE,
      VVg.ORACLEOBJECTSTORAGE,

      VVg.ONEDRIVE,
      VVg.ONEDRIVEBUSINESS,

      VVg.BOX,
      VVg.DROPBOX,
      VVg.FTP,
      VVg.GOOGLEDRIVE,
      VVg.GOOGLESHEETS,
      VVg.GOOGLECLOUDSTORAGE,
      VVg.SFTP,
      VVg.PUBLICURL,
      VVg.AZUREBLOB,
      VVg.SHAREPOINT,
      VVg.HDFS,
      VVg.IBMCLOUDSTORAGE,

      VVg.PRIVAGIC
    };

    private static volatile VVW instance = null;
    private static object instanceLock = new object();
  }
}
