/*
 * Writes the "data" input to a file through the file service. kD turns the path into a name for
 * validation. The method builds a mode flag string, encodes the data with the named encoding,
 * opens the file with P, writes it with vM and closes it with kP. It then outputs the path and a
 * "cdate" value.
 */
using System;

using MelmeTro;

using System.Data;
using MelmeTro.Resources;

namespace brarenex {
  internal class PjV : Ob {
    public void oP(PVI context) {
      PPO fileService = (PPC)context.vX("file.service");
      string paths;
      try {
        paths = PCX.N(context.vS(context.vt("file")), "utf-8");
      }
      catch(Exception ex) {
        throw new PVQ("file:write", PCX.K(ex));
      }
      string fileName;
      try {
        fileName = fileService.kD(paths);
      }
      catch(System.IO.IOException ioe) {
        throw new PVQ("file:write", PCX.K(ioe));
      }
      string mode = context.vt("mode");
      if(mode==null)
        mode = "truncate";      
      // A null mode becomes "truncate", which sets the truncate argument passed to P. "append"
      // adds "+" to the flag instead. Any other mode sets neither, leaving arg "w" with truncate
      // false. Example: append with force gives "w+f".
      bool truncate=false;
      if(mode.Equals("truncate")) {
        truncate = true;
      }      
      bool append = mode.Equals("append");
      bool force = PsM.V(context.vt("force"));
      string data = context.vt("data");      
      string encoding = (context.vt("encoding") ?? "UTF-8").ToUpper();
      string arg = "w";
      if(append)
        arg+="+";
      if(force)
        arg+="f";
      // A name that is null, empty or "." goes to PCX.N before anything is written.
      if(fileName==null || fileName.Equals("") || fileName.Equals("."))
        PCX.N("The file name specified \"" + fileName + "\" is not a valid " +
              "file name.");
      try {
        // Encoding.GetEncoding resolves the upper-cased name; an unknown name throws
        // ArgumentException, which the IOException handler does not catch. Encoding happens before
        // P is called.
        byte[] bytes = System.Text.Encoding.GetEncoding(encoding).GetBytes(data);
        PLs output = (PLs)fileService.P(paths, arg, truncate);
        output.vM(bytes);
        output.kP();
      }
      catch(System.IO.IOException ioe) {
        // IOExceptions from opening or writing go to PCX.A with the path and the text from PCX.K.
        PCX.A(ioe, "Unable to write data to \"" + paths + "\". " +
                    "Error: " + PCX.K(ioe) + ".");
      }
      context.JJ("file", paths);
      context.JJ("cdate", PCX.K());
      context.Jo("File write.", "File \"" + paths + "\" was created on " + PCX.K() + ".");
    }
    public string JP() {
      string schema = "<rsb:info desc='Write encoded data to a file.'>" +
      "<ns prefix='file' name='http://www.melmetro.com/ns?FileOps/2.0'/>" +
      "<input name=force desc='If force is set to true, the operation will create missing directories.' values='true,false' def='true'/>" +
      "<input name=file desc='The name of the file.' required=true/>" +
      "<input name=data desc='The data to be written to the file.' required=true/>" +
      "<input name=mode desc='The mode of writing.' values='truncate,append' default='truncate'/>" +
      "<input name=encoding desc='The encoding of the file. If none is specified the default encoding of the platform is used.' def='UTF-8'/>" +
      "<output name=file desc='The full path of the file written to.'/>" +
      "<output name=cdate desc='The modified date of the file.'/>" +
      "</rsb:info>";
      return schema;
    }
    internal static byte[] buffer;
  }
}
