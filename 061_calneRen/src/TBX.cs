/*
 * Creates the directory named by the path input through the file service's ea, passing "f" only
 * when force is true, and then sets the path and a TWq.P() creation time as outputs.
 */
using System;
using System.IO;
using System.Windows.Forms;

namespace calneRen
{
  internal class TBX : UF
  {
    public string FL()
    {
      return "<rsb:info desc='Creates the directory specified by the path.'>"
        //Namespaces
        + "<ns prefix='file' name='http://www.melmetro.com/ns?FileOps/2.0'/>"

        //input declarations
        + "<input name=force desc='If force is set to true, the operation will create missing directories.' values='true,false' def='true'/>"
        + "<input name=path desc='The path of the directory to be created.' required=true/>"

        //output declarations
        + "<output name=path desc='The directory created.'/>"
        + "<output name=cdate desc='The create date of the directory.'/>"
        + "</rsb:info>";
    }

    public void kY(TdN appinst)
    {
      TXB fops = (TXr)appinst.CH("file.service");

      string dir;
      try
      {
        dir = TWq.S(appinst.CC((string)appinst.Ck("path")), "utf-8");
      }
      catch (Exception e)
      {
        throw new TdG("file:MakeDir", TWq.Le(e));
      }

      // Without force, opts stays empty and ea receives "".
      string opts = "";



      bool useCreateFolder = TLO.I((string)appinst.Ck("force"));


      if (useCreateFolder)
      {
        opts += "f";
      }

      // This check tests the value after CC and TWq.S conversion, not the raw input.
      if (dir == null || dir.Equals(""))
      {
        TWq.Lw("Directory could not be created because invalid path was specified.");
      }

        try
        {
        fops.ea(dir, opts);
      }
      catch (System.IO.IOException e)
      {
        // An IOException from ea is turned into text by TWq.Le and passed to TWq.Lw together with
        // the directory path.
        string message = TWq.Le(e);
        TWq.Lw("Unable to create directory to \"" + dir + "\". Error: " + message + ".");
      }
      appinst.wd("path", dir);
      appinst.wd("cdate", TWq.P());
      appinst.wM("Directory creation.", "Directory \"" + dir + "\" was created on " + TWq.P() + ".");
    }
  }
}
