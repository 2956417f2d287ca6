/*
 * Writes an uploaded file to the path from the File input. The contents come either straight from
 * the request body or from the data input. The output file is opened with fops.o before either
 * source is read, written through Gk, and closed with NL in the finally block.
 */
using System;
using System.IO;
using System.Text;

namespace calneRen
{
  internal class TBy : UF
  {
    public string FL()
    {
      return "<rsb:info desc='Receives a file from the request.'>"
        //Namespaces
        +"<ns prefix='file' name='http://www.melmetro.com/ns?FileOps/2.0'/>"
        //input declarations
        +"<input name='File' desc='The name of the file being received.' required='true' />"
        +"<input name='Data' desc='The file contents.  This input must be the last field in the form.' />"
        +"<input name='Encoding' desc='The transfer encoding of the data.' values='None,Base64' />"
        +"<input name='ReadFromRequest' desc='When set to true, the file contents will be read directly from the body contents of the HTTP Post.' values='true,false' def='false'/>"
        //output declarations
        +"<output name='File' desc='The full path of the file written.'/>"
        +"</rsb:info>";
    }
    
    public void kY(TdN appinst)
    {
      TXW fops = (TXr)appinst.CH("file.service");
      
      string file = appinst.CC((string)appinst.Ck("File"));
      
      TJq fp = null;
        
      try
      {
        fp = (TJq)fops.o(file, "w", true);
        
        TvW init = TWO.y();
        TvB initw = init.Nr();
           
        string readfromrequest = appinst.Ck("ReadFromRequest");
        // With ReadFromRequest, the stream from initw.CY() is copied in 64 KiB chunks until GF
        // returns zero or less. Only numRead bytes are written each time.
        if (readfromrequest != null && TNN.B(readfromrequest, "true"))
        {
          TvV input = initw.CY();
          byte[] dat = new byte[65536];
          int numRead;
          while ((numRead = input.GF(dat, 0, dat.Length)) > 0)
          {
            fp.Gk(dat, 0, numRead);
          }
        }
        else
        {
          String FileData = appinst.Ck("data");
          // Empty data is rejected after the file has already been opened, so the finally block
          // still closes it.
          if (FileData == null || FileData.Length == 0)
            throw new TdG("file:Receive", "File contents must be specified.");
      
          // The data text becomes UTF-8 bytes first. Only when TNN.B matches the encoding input
          // against base64 are those bytes passed through TXy.gC before writing.
          byte[] contents = System.Text.Encoding.UTF8.GetBytes(FileData);
             
          string encoding = appinst.Ck("encoding");
          if (encoding != null && TNN.B(encoding, "base64"))
            contents = TXy.gC(contents);
              
          fp.Gk(contents, 0, contents.Length);
        }

        appinst.wd("file", file);
        appinst.wM("Receive file.", "File \""+file+"\" was uploaded.");
      }
      catch(System.IO.IOException e)
      {
        // Only IOException gets the file-specific message. Other exceptions leave unchanged after
        // the finally block runs.
        throw new TdG("file:Receive", "Unable to write data to \"" + file + "\". Error: " + e.Message + ".");
      }
      finally
      {
        if (fp != null)
        {// clean up
          // A failure while closing is swallowed. This keeps it from replacing an exception
          // already leaving the try block, or from turning a finished upload into an error.
          try
            {
            fp.NL();
          }
          catch (IOException)
          {
          }
        }
      }
    }
    
  }
}
