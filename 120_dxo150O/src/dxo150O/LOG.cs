/*
 * Sends an engine's result to its bkg stream: Ha writes the bytes held in I.bey, and vu writes
 * "ERROR:" followed by the error's text, each followed by a call to HK. A call is skipped when bkg
 * or its input is null, and an IOException is rethrown as CodedException "rsb:write_response". Kz
 * and HG do nothing.
 */
using cs;
using System.IO;

namespace dxo150O {
internal sealed class LOG : LxW, LxN {
  public void Kz(LOW engine, LVs vector) {
  }


  public void Ha(LOW engine) {
    
    byte[] data = engine.I.bey;
    try {
      if(engine.bkg!=null  &&  data!=null )
      {
        engine.bkg.HX(data);
        engine.bkg.HK();
      }
    }
    catch(IOException e)
    {
      throw new CodedException("rsb:write_response", "The MelmeTro Engine failed to write to the response because of the following error. "+LkV.U(e));
    }
    
  }


  public void vu(LOW engine, CodedException error) {
    
    try {
      if(engine.bkg!= null && error!=null)
      {
        engine.bkg.HX(LkD.t("ERROR:"+LkV.U(error)));
        engine.bkg.HK();
      }
      
    }
    catch(IOException e)
    {
      throw new CodedException("rsb:write_response", "The MelmeTro Engine failed to write to the response because of the following error. "+LkV.U(e));
    }
    
  }


  public void HG(LOW engine) 
  {
  }
}
}
