/*
 * Reads a whole file into memory, decodes it with the requested encoding and sets it as the single
 * data output. The file is read in chunks through the handle from fops.X. Each chunk is appended
 * with Join, and the buffer is decoded with TWq.J before NL is called.
 */
using System;
using System.IO;

namespace calneRen
{
  internal class TBd : UF
  {
    public string FL()
    {
      return "<rsb:info desc='Reads a text file and pushes the data out.'>"
        //Namespaces
        +"<ns prefix='file' name='http://www.melmetro.com/ns?FileOps/2.0'/>"

        //input declarations
        +"<input name=file desc='The name of the file to read.' required=true/>"
        +"<input name=encoding desc='The encoding of the file. Default is UTF-8' default='UTF-8' />"
        
        //output declarations
        +"<output name=data desc='The file data.'/>"
        
        +"</rsb:info>";
    }
    
    public void kY(TdN appinst)
    { 
      TXW fops = (TXr)appinst.CH("file.service");
      
      string filename;
      try
      {
        filename = TWq.S(appinst.CC((string)appinst.Ck("file")), "utf-8");
      }
      catch(Exception e)
      {
        throw new TdG("file:read", TWq.Le(e));
      }

      string contents;
      string encoding = "";
      string abspath = null;
      try
      {
        abspath = fops.NM(filename);
        encoding = (appinst.Ck("encoding") ?? "UTF-8").ToUpper();
        TJq inst = (TJq)fops.X(filename, "r", false);
        int read;
        byte[] buffer = new byte[0];
        byte[] temp = new byte[2046];
        // The loop runs while CG returns more than -1. Each pass copies everything read so far
        // into a new array.
        while((read = inst.CG(temp)) > -1)
        {
          buffer = Join(buffer, temp, read);
        }
        contents = TWq.J(buffer, encoding);
        inst.NL();
      }
      catch(System.IO.IOException e)
      {
        throw new TdG("file:read", TWq.Le(e));
      }

      appinst.wd("data", contents);
      appinst.wM("File read.", "File data for " + abspath);
    }

    
    private byte[] Join(byte[] cont, byte[] newCont, int numRead)
    {
      // Only the first numRead bytes of newCont are taken, because the 2046-byte chunk is reused
      // and a short last read leaves old bytes after them. For example, a 3-byte cont with numRead
      // 2 gives a 5-byte result with the new bytes at 3 and 4.
      byte[] tot = new byte[cont.Length + numRead];
      for(int i = 0; i<cont.Length; i++)
      {
        tot[i] = cont[i];
      }
      int k = cont.Length;
      for(int i = 0; i<numRead; i++)
      {
        tot[k++] = newCont[i];
      }
      return tot;
    }
    
  }
}
