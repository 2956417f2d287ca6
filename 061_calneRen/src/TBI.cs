/*
 * Writes the data input to a file. The file input is passed through CC and TWq.S, the mode, force
 * and encoding inputs are folded into an option string for the file service, and the encoded bytes
 * go to the handle from fops.o through Ce before NL is called. The file name and a TWq.P()
 * timestamp are then set as outputs. The converted filename is needed first because both the
 * abspath check and the open use it.
 */
using System;
using System.IO;

namespace calneRen
{
  internal class TBI : UF
  {
  
    public string FL()
    {
      
      return "<rsb:info desc='Write encoded data to a file.'>"
        //Namespaces
        + "<ns prefix='file' name='http://www.melmetro.com/ns?FileOps/2.0'/>"

        //input declarations
        + "<input name=force desc='If force is set to true, the operation will create missing directories.' values='true,false' def='true'/>"
        + "<input name=file desc='The name of the file.' required=true/>"
        + "<input name=data desc='The data to be written to the file.' required=true/>"
        + "<input name=mode desc='The mode of writing.' values='truncate,append' default='truncate'/>"
        + "<input name=encoding desc='The encoding of the file. If none is specified the default encoding of the platform is used.' def='UTF-8'/>"
        
        //output declarations
        + "<output name=file desc='The full path of the file written to.'/>"
        + "<output name=cdate desc='The modified date of the file.'/>"
        + "</rsb:info>";
    }

    public void kY(TdN appinst)
    {
      TXW fops = (TXr)appinst.CH("file.service");

      string filename;
      try
      {
        filename = TWq.S(appinst.CC((string)appinst.Ck("file")), "utf-8");
      }
      catch (Exception e)
      {
        throw new TdG("file:write", TWq.Le(e));
      }

      string abspath;
      try
      {
        abspath = fops.NM(filename);
      } 
      catch( System.IO.IOException ioe )
      {
        throw new TdG("file:write", TWq.Le(ioe));
      }      

      // A missing mode counts as truncate. Any value other than truncate or append leaves both
      // flags false, which gives plain "w" with usetruncate false.
      string modestr = appinst.Ck("mode");
      if (modestr == null) modestr = "truncate";

      bool usetruncate = false;
      if (modestr.Equals("truncate"))
      {
      	usetruncate = true;
      }

      bool useappend = modestr.Equals("append") ? true : false;
      bool useCreateFolder = TLO.I((string)appinst.Ck("force"));

      string data = appinst.Ck("data");
      string encoding = (appinst.Ck("encoding") ?? "UTF-8").ToUpper();

      // Options are added in a fixed order. Append with force gives "w+f", truncate with force
      // gives "wf", and without force the result is "w" or "w+".
      string opts = "w";

      if (useappend)
      {
        opts += "+";
      }

      if (useCreateFolder)
      {
        opts += "f";
      }

      if (abspath == null || abspath.Equals("") || abspath.Equals("."))
      {
        TWq.Lw("The file name specified \"" + abspath + "\" is not a valid file name.");
      }

      try
        {
        // The bytes come from the .NET Encoding named by the upper-cased encoding input, or UTF-8
        // when that input is absent.
        byte[] fdata = System.Text.Encoding.GetEncoding(encoding).GetBytes(data);
        TJq inst = (TJq)fops.o( filename  , opts, usetruncate);
        inst.Ce(fdata);
        inst.NL();
      }
      catch (System.IO.IOException e)
      {
        TWq.t(e, "Unable to write data to \"" + filename + "\". Error: " + TWq.Le(e) + ".");
      }
      appinst.wd("file", filename);
      appinst.wd("cdate", TWq.P());
      appinst.wM("File write.", "File \"" + filename + "\" was created on " + TWq.P() + ".");
    }
  }
}
