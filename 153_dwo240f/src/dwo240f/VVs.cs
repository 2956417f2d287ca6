/*
 * A remote-document core built on VJZ and driven through named properties read with ji.
 * SplitFolder divides the folder set by fs into a top folder, which is passed to BR, and a
 * remainder used as a subfolder or path prefix. IA lists a folder, and the results are then read
 * through indexed Document properties. IW, IO and U resolve a path under the top folder. fs must
 * be called first, because a null folder makes SplitFolder throw.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using MelmeTro;

namespace dwo240f
{
  /// <summary>
  ///   A core that lists, reads and writes documents in remote storage.
  /// </summary>
  internal sealed class VVs : VJZ, VgO.qP, VgO.qE, VgO.qd, VgO.qb, VgO.qJ
  {
    private readonly string sslServerCert;
    private readonly Ak             logger;
    private readonly VVO settings;         // connection settings
    private readonly gEA<string>     headerFilter;
    private string                 folder;            // Folder to retrieve
    private string                 file;            // File to retrieve
    private VDZ                     message;
    private string                 topFolder;            // Top folder to retrieve

    public VVs(VVO connectionSettings)
      : base(null)
    {
      Ej(connectionSettings.Qg());
      EK(G());
      settings      = connectionSettings;
      headerFilter      = VgO.K(settings);
      // Uses SSLServerCert, falling back to SSLCert when SSLServerCert is not set.
      sslServerCert = LA.LU(connectionSettings.d("SSLServerCert"), connectionSettings.d("SSLCert"));
      logger            = connectionSettings.QV();
    }

    /// <summary>
    ///   Sets a <see cref="VDZ"/> message.
    /// </summary>
    public void TI(object data)
    {
      // Data of any other type is ignored.
      if (data is VDZ)
      {
        message = (VDZ) data;
        base.U(message);
      }
    }

    public void IA()
    {
      // Without stripping, the folder keeps its top segment. For example, "/A/B" gives top "A" and
      // Subfolder "A/B".
      SplitFolder(this, false);

      if ((folder.Length > 1) && folder.Contains("/"))
      {
        ji("Subfolder=" + folder);
      }
      BR(topFolder);

      y();

      // Subfolder is cleared after listing so that later calls do not inherit it.
      ji("Subfolder=");
    }

    public int Iq()
    {
      // int.Parse throws if the property is not a number.
      int ret = int.Parse(ji("DocumentCount"));
      return ret;
    }

    public bool TY(int i)
    {
      bool ret = bool.Parse(ji("DocumentIsFolder[" + i + "]"));
      return ret;
    }

    public string TX(int i)
    {
      string ret = ji("DocumentFileName[" + i + "]");
      return ret;
    }

    public string Th(int i)
    {
      // " GMT" is appended so the value reads as a GMT timestamp.
      string ret = ji("DocumentModified[" + i + "]") + " GMT";
      return ret;
    }

    public string TZ(int i)
    {
      string ret = ji("DocumentCreated[" + i + "]") + " GMT";
      return ret;
    }

    public void fs(string folderName)
    {
      folder = folderName;
    }

    public void fg(string fileName)
    {
      file = fileName;
    }

    public void IW()
    {
      SplitFolder(this, true);
      BR(topFolder);
      // For example, folder "/A/B" with file "x.txt" gives top "A" and path "B/x.txt", while
      // folder "/A" gives path "x.txt".
      Be((LA.Gh(folder)) ? file : folder + "/" + file);
    }

    public void IO()
    {
      SplitFolder(this, true);
      BR(topFolder);
      this.z((LA.Gh(folder)) ? file : folder + "/" + file);
    }

    public void U(string name)
    {
      SplitFolder(this, true);
      BR(topFolder);
      BS((LA.Gh(folder)) ? name : folder + "/" + name);
    }

    public void TT(JDW item)
    {
      Et(item);
    }

    public void Tf(JDW item)
    {
      ES(item);
    }

    private static void SplitFolder(VVs core, bool stripTop)
    {
      // Both fields are rewritten, so each stripping call drops one more leading segment. Calling
      // twice on "/A/B/C" ends with top "B" and folder "C".
      string paramPath        = core.folder;
      string topPath = core.topFolder;

      if (paramPath.StartsWith("/"))
      {
        paramPath = JqD.H(paramPath, 1);
      }
      topPath = paramPath;

      if (paramPath.Contains("/"))
      {
        int ind = paramPath.IndexOf("/");

        // Always true here, because the branch is entered only when the path contains "/".
        if (ind != -1)
        {
          topPath = JqD.Q(paramPath, 0, ind);
        }

        if (stripTop)
        {
          paramPath = JqD.H(paramPath, ind + 1);
        }
      }
      else if (stripTop)
      {
        // With a single segment, that segment becomes the top folder and nothing remains.
        paramPath = string.Empty;
      }

      core.folder = paramPath;
      core.topFolder = topPath;
    }

    public void fV()
    {
    }

    public void CE(string value)
    {
      dlh.Wk(value);
    }

    public void CM(int value)
    {
      dlh.Wt(value);
    }

    public void Cu(string value)
    {
      dlh.WP(value);
    }

    public void CL(string value)
    {
      dlh.WN(value);
    }

    public void Cq(int value)
    {
           // Proxy type codes 0 to 3 map to names; any other value falls back to "none".
           if (0 == value) {dlh.WG("none");}
      else if (1 == value) {dlh.WG("tunnel");}
      else if (2 == value) {dlh.WG("socks4");}
      else if (3 == value) {dlh.WG("socks5");}
      else {dlh.WG("none");}
    }

    public void DP(int port, string host, string user, string password)
    {
      dlh.jk(port);
      dlh.jB(host);
      dlh.jC(user);
      dlh.jN(password);
    }

    public void CC(string value)
    {
      dlh.jH(value);
    }

    public void EP(string host, int port)
    {
      dlh.jR(host);
      dlh.jx(port);
    }

    public void CB(string value)
    {
      dlh.jW(value);
    }

    public void CP(string value)
    {
      dlh.jA(value);
    }

    public void Cr(string value)
    {
      dlh.jj(value);
    }

    public void Ck(int value)
    {
           // Codes outside 0 to 3 leave the setting unchanged.
           if (0 == value) {dlh.jm("auto");}
      else if (1 == value) {dlh.jm("always");}
      else if (2 == value) {dlh.jm("never");}
      else if (3 == value) {dlh.jm("tunnel");}
    }

    public void CN(bool value)
    {
      dlh.jO((value) ? "true" : "false");
    }

    public string Cf(string name)
    {
      try
      {
        return ji(name);
      }
      catch (RSBException rse)
      {
        // An RSBException becomes an OhT with the same message, keeping the original as its inner
        // exception.
        throw new OhT(rse.GetMessage(), rse);
      }
    }
  }
}
