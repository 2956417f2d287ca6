/*
 * Receives an upload into a file. It opens the target with the file service's P call using "w". It
 * then fills the file either from the HTTP request body or from the "data" input, which is passed
 * through PPV.Dx when the encoding is base64. The finally block closes the output stream whether
 * or not writing succeeded, then outputs the file name as one item.
 */
using System.IO;
using System.Text;

using MelmeTro;

using System.Data;
using MelmeTro.Resources;

namespace brarenex {
  internal class PjL : Ob {
    public void oP(PVI context) {
      PPO fileService = (PPC)context.vX("file.service");      
      string fileName = context.vS(context.vt("File"));
      PLs output = null;
      try {
        // The output is opened before the data input is checked, so a missing data input raises
        // PVQ after the open. The finally block still closes the stream in that case.
        output = (PLs)fileService.P(fileName, "w", true);

        PfO httpContext = PCI.K();
        Pfw request = httpContext.vy();
        string readFromRequest = context.vt("ReadFromRequest");
        // When ReadFromRequest matches "true" under PHI.j, the body is copied in 65536-byte chunks
        // until fJ returns 0 or less. Only the first c bytes of each read are written.
        if(readFromRequest!=null && PHI.j(readFromRequest, "true")) {
          PLs inStream = request.If();
          byte[] buffer = new byte[65536];
          int c = 0;
          while((c = inStream.fJ(buffer, 0, buffer.Length)) > 0)
            output.fo(buffer, 0, c);
        }
        else {
          string text = context.vt("data");
          if(text==null||text.Length==0)
            throw new PVQ("file:Receive", "File contents must be specified.");
          // The text is always turned into UTF-8 bytes first. For base64, those bytes are what
          // PPV.Dx receives.
          byte[] data = System.Text.Encoding.UTF8.GetBytes(text);
          string encoding = context.vt("encoding");
          if(encoding!=null && PHI.j(encoding, "base64"))
            data = PPV.Dx(data);          
          output.fo(data, 0, data.Length);
        }
        context.JJ("file", fileName);
        context.Jo("Receive file.", "File \"" + fileName + "\" was uploaded.");
      }
      catch(System.IO.IOException e) {
        throw new PVQ("file:Receive", 
                      "Unable to write data to \"" + fileName
                        + "\". Error: " + e.Message + ".");
      }
      finally {
        if(output!=null) {
          try {
            // An IOException on close is swallowed, so it cannot replace an earlier error or fail
            // a write that has already completed.
            output.kP();
          }
          catch(System.IO.IOException) {
          }
        }
      }
    }
    public string JP() {
      string schema = "<rsb:info desc='Receives a file from the request.'>" +
      "<ns prefix='file' name='http://www.melmetro.com/ns?FileOps/2.0'/>" +
      "<input name='File' desc='The name of the file being received.' required='true' />" +
      "<input name='Data' desc='The file contents.  This input must be the last field in the form.' />" + 
      "<input name='Encoding' desc='The transfer encoding of the data.' values='None,Base64' />" +
      "<input name='ReadFromRequest' desc='When set to true, the file contents will be read directly from the body contents of the HTTP Post.' values='true,false' def='false'/>" +
      "<output name='File' desc='The full path of the file written.'/>" +
      "</rsb:info>";
      return schema;
    }
  }
}
