/*
 * Reads a whole file as one string. It opens the file with D using "r" and reads 2046-byte chunks,
 * appending only the bytes returned by each read. The result goes to PCX.h with the requested
 * encoding, default "UTF-8" and upper-cased. The method emits a single "data" item.
 */
using System;

using MelmeTro;

using MelmeTro.Resources;

namespace brarenex {
  internal class Pjr : Ob {
    public void oP(PVI context) {
      PPO fileService = (PPC)context.vX("file.service");
      string paths;
      try {
        paths = PCX.N(context.vS(context.vt("file")), "utf-8");
      }
      catch(Exception ex) {
        throw new PVQ("file:read", PCX.K(ex));
      }
      string fileName;
      string data = "";
      string encoding = null;
      try {
        fileName = fileService.kD(paths);
        encoding = (context.vt("encoding") ?? "UTF-8").ToUpper();
        PLs s = (PLs)fileService.D(paths, "r", false);
        int c = 0;
        byte[] bytes = new byte[0];
        byte[] buffer = new byte[2046]; // buffer size
        // Each chunk is appended with its count c, so a short final read adds only c bytes. The
        // loop runs while vc returns a value above -1.
        while((c = s.vc(buffer)) > -1) {
          bytes = Combine(bytes, buffer, c);
        }
        data = PCX.h(bytes, encoding);
        s.kP();
      }
      catch(System.IO.IOException ioe) {
        throw new PVQ("file:read", PCX.K(ioe));
      }
      context.JJ("data", data);
      context.Jo("File read.", "File data for " + fileName);
    }
    /// <summary>
    /// Copies all of a1 followed by the first length bytes of a2. Unlike PjP's Combine, it does not
    /// take the whole second array.
    /// </summary>
    private byte[] Combine(byte[] a1, byte[] a2, int length) {
      byte[] b = new byte[a1.Length + length];
      for(int i = 0; i < a1.Length; i++)
        b[i] = a1[i];
      for(int i = 0; i < length; i++)
        b[i+a1.Length] = a2[i];
      return b;
    }
    public string JP() {
      string schema = "<rsb:info desc='Reads a text file and pushes the data out.'>" +
      "<ns prefix='file' name='http://www.melmetro.com/ns?FileOps/2.0'/>" +
      "<input name=file desc='The name of the file to read.' required=true/>" +
      "<input name=encoding desc='The encoding of the file. Default is UTF-8' default='UTF-8' />" +
      "<output name=data desc='The file data.'/>" +
      "</rsb:info>";
      return schema;
    }
  }
}
