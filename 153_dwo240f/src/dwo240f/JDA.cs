/*
 * Sends every write to two streams: the main output and a JDO cache buffer. Both are optional, and
 * a null target is skipped. F decides what happens when a cache write fails. When F is true the
 * error is logged through sw.cyg.m and swallowed, so the main output keeps going. When F is false
 * the error propagates. Ts closes and drops both targets, while w closes only the cache and leaves
 * the output open.
 */
using System;
using MelmeTro;

namespace dwo240f {
  internal sealed class JDA : JDW {

    private JWW sw = null;
    /// <summary>
    /// True by default; when false, a failing cache write is thrown to the caller instead of being
    /// logged.
    /// </summary>
    public Boolean F = true;
    private JDW output = null;
    private JDO cacheOutput = null;

    public JDA(JDW os,  JDO fs, JWW sw){

      output = os;
      cacheOutput = fs;
      this.sw=sw;
    }

    public override void Ts(){ // throws IOException

      //close the output stream.
      if (output!=null){
        output.Ts();
        output = null;
      }

      //Close the file stream.
      if(cacheOutput!=null){
        cacheOutput.Ts();
        cacheOutput = null;
      }
    }

    public void w(){

      // Closing the cache here makes JDO.Ts run once. Setting the field to null stops later writes
      // and a later Ts from touching it again.
      if(cacheOutput!=null){
        cacheOutput.Ts();
        cacheOutput = null;
      }

    }

    public JDO j() {
      return cacheOutput;
    }

    public override void Tg(){ // throws IOException
      if(output!=null)output.Tg();

      if(cacheOutput!=null)cacheOutput.Tg();
    }

    public override void kZ(byte[] bf){ // throws IOException

      // The output is written before the cache, so a cache failure never stops bytes already sent
      // to the output.
      if(output!=null)output.kZ(bf);

      if(cacheOutput!=null){
        if(!F){
          cacheOutput.kZ(bf);
        }else{
          try{
            cacheOutput.kZ(bf);
          }catch(Exception st){
            sw.cyg.m("Could not write to cache stream.",st);
          }
        }
      }
    }

    public override void kZ(int b){ // throws IOException

      if(output!=null)output.kZ(b);

      if(cacheOutput!=null){
        if(!F){
          cacheOutput.kZ(b);
        }else{
          try{
            cacheOutput.kZ(b);
          }catch(Exception st){
            sw.cyg.m("Could not write to cache stream.",st);
          }
        }
      }
      return;
    }
  }
}
