/*
 * Collects every byte written to it in a JJf buffer instead of writing straight to a stream. On Ts
 * it takes the buffer from data.TD(). It writes that buffer to filePath through the "file.service"
 * only when writeToFile is set and a path is known. The constructor leaves writeToFile false. The
 * path can be replaced with t and read with c; the key string is held by l and x.
 */
using System;
using MelmeTro;
using System.IO;

namespace dwo240f {
  internal sealed class JDO : JDW {

      private JJf data = null;
      private int cacheSize = 0;
      private String fileName = "";
      private String cacheFolder = null;
      private Boolean errorOccurred = false;

      private String key=null;
      private Boolean writeToFile=true;
      private JWW sw = null;
      private String filePath=null;

      public JDO(String filePath, JWW sw){
        writeToFile=false;
        data = new JJf();
        this.sw = sw;
        this.filePath = filePath;
      }

      public String c(){
        return filePath;
      }

      public String x() {
        return key;
      }

      public void t(String p){
        filePath = p;
      }

      public void l(String p) {
        key = p;
      }

      public override void Ts(){ // Throws IOException

        // The buffer is taken before the writeToFile check, so data.TD() runs on every close.
        byte[] buffer = (byte[])data.TD();

        if (writeToFile){//Writing to file

          if(filePath!=null){

            RSBFileService fileService = (RSBFileService)sw.Mi("file.service");

            try{
              // The file is opened with mode "wf" and the whole buffer is written in one call,
              // then the stream is closed.
              JDW streamout = (JDW)(Stream)fileService.OpenWrite(filePath, "wf", true);
              streamout.U(buffer, 0, buffer.Length);
              streamout.Ts();
            }catch(RSBException e){
              // A file service failure is rethrown as an IOException carrying the same message, so
              // callers only handle IOException.
              throw new IOException(e.GetMessage());
            }
          }
        }
      }

      public override void kZ(byte[] bf){ //throws IOException

        data.PV(bf);

      }

      public override void kZ(int b){ // throws IOException

        data.PW(b);

      }
    }
}
