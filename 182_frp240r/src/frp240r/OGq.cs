/*
 * Runs COPY commands through a loader that is created from the settings on the first O call. OGF
 * commands send a list of files in batches, and OGS commands hand a path pattern to the loader. R
 * forwards to the loader's DF only once a loader exists.
 */
using System;
using System.IO;
using frp240r.YuM;

#nullable disable
namespace frp240r
{
  internal sealed class OGq
  {
    private OGY loader;

    public El O(OGb command, qY settings)
    {
      if (this.loader == null)
        this.loader = (OGY) new ObT(settings);
      if (command is OGF copyCommand)
        this.CopyFiles(copyCommand);
      else if (command is OGS patternCommand)
        this.CopyPattern(patternCommand, command.j());
      return TPN.a();
    }

    public void R(OGb command)
    {
      if (this.loader == null)
        return;
      this.loader.DF(command);
    }

    private void CopyFiles(OGF command)
    {
      string[] files = cJ.B(cJ.Ds(command.j()), cJ.s(command.j()));
      int num = command.u();
      foreach (string file in files)
      {
        if (num == 0)
        {
          this.loader.DJ(command);
          num = command.u();
        }
        string name = cJ.s(file);
        OTV dataStream = this.OpenFile(file, command.O(), command.d());
        this.loader.Gv(command, name, dataStream, true);
        --num;
      }
      this.loader.DJ(command);
    }

    private void CopyPattern(OGS command, string path)
    {
      bool flag = false;
      // A trailing * is removed from the path, and flag tells the loader the path was a prefix
      // pattern.
      if (path.EndsWith("*"))
      {
        path = OKV.Y(path, 0, path.Length - 1);
        flag = true;
      }
      this.loader.FU(command, path, flag);
      this.loader.DJ(command);
    }

    private bool CanSendUnchanged(string filePath, string compression)
    {
      // With any compression other than OGF.q, the file is sent unchanged unless the compression
      // is OGF.x. With OGF.q, only files ending in GZ, BR, BZ2, ZST or ZZ are sent unchanged.
      if (!cJ.DE(compression, OGF.q))
        return !cJ.DE(compression, OGF.x);
      string extension = cJ.I(filePath);
      return cJ.Ht(extension, "GZ", true) || cJ.Ht(extension, "BR", true) || cJ.Ht(extension, "BZ2", true) || cJ.Ht(extension, "ZST", true) || cJ.Ht(extension, "ZZ", true);
    }

    private OTV OpenFile(string filePath, bool compress, string compression)
    {
      OTV dataStream = (OTV) JdT.g(JdJ.t, filePath, 2);
      if (!compress || this.CanSendUnchanged(filePath, compression))
        return dataStream;
      // The whole file is compressed into memory with VPO, and the bytes are returned wrapped in
      // OKE.
      VPO compressor = new VPO();
      OKr output = new OKr();
      compressor.t(4);
      compressor.V(0);
      compressor.L((Stream) output);
      compressor.s((Stream) dataStream);
      compressor.W();
      return (OTV) new OKE(output.DT());
    }
  }
}
