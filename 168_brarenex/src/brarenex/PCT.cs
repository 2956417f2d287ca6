/*
 * Creates one directory. The method reads the "path" input and builds a flag string from "force".
 * It passes both to the file service's bR call, then publishes the path and a "cdate" value as
 * output. JP returns the rsb:info text that describes these inputs and outputs.
 */
using System;

using MelmeTro;

using MelmeTro.Resources;

namespace brarenex {
  internal class PCT : Ob {
    public void oP(PVI context) {
      PPw fileService = (PPC)context.vX("file.service");
      string paths;
      try {
        // Any exception from resolving or converting the path is rethrown as a PVQ tagged
        // "file:MakeDir", so bad input surfaces as one error type.
        paths = PCX.N(context.vS(context.vt("path")), "utf-8");
      }
      catch(Exception ex) {
        throw new PVQ("file:MakeDir", PCX.K(ex));
      }
      string arg = "";
      // The flag string stays empty unless force is true, in which case it is "f". PCz passes that
      // same "f" to bR when it creates missing directories.
      bool force = PsM.V(context.vt("force"));
      if(force)
        arg+="f";
      if(paths == null || paths.Equals(""))
        PCX.N("Directory could not be created because invalid path was specified.");
      try {
        fileService.bR(paths, arg);
      }
      catch(System.IO.IOException ioe) {
        string err = PCX.K(ioe);
        PCX.N("Unable to create directory to \"" + paths + "\". " +
              "Error: " + err + ".");
      }
      // Outputs are set only after bR returns. The path echoed back is the converted value, not
      // the raw input.
      context.JJ("path", paths);
      context.JJ("cdate", PCX.K());
      context.Jo("Directory creation.", "Directory \"" + paths + "\" was created on " + PCX.K() + ".");
    }
    public string JP() {
      string schema = "<rsb:info desc='Creates the directory specified by the path.'>" +
      "<ns prefix='file' name='http://www.melmetro.com/ns?FileOps/2.0'/>" +
      "<input name=force desc='If force is set to true, the operation will create missing directories.' values='true,false' def='true'/>" +
      "<input name=path desc='The path of the directory to be created.' required=true/>" +
      "<output name=path desc='The directory created.'/>" +
      "<output name=cdate desc='The create date of the directory.'/>" +
      "</rsb:info>";
      return schema;
    }
  }
}
