/*
 * Runs an insert request. dC loads request state through k, validates that an access token and any
 * required target exist, and tags X with the target. For report schedules the target comes from
 * accountid instead. It then sends X through J with a qNE and this object, and calls M afterwards.
 * Rows handed to dR are queued on C. A failure mentioning an invalid access token first clears the
 * cached token through qHH.fz, then is rethrown.
 */
using System;
using System.Web;

namespace obrelio{
  internal class InsertOperation : qHN, oH, HL
  {

    public string RV(){
      
      qcA sb = new qcA();
      sb.fl("<rsb:info                     desc='Performas a FacebookOps operation.'>") ;
      sb.fl("<input name='*'               desc='There may be many inputs specified for many different column names.' />");
      sb.fl("<output name='id'             desc='Id of the returned entity.' />");
      sb.fl("<output name='*'              desc='Entities may be returned with many values.' />");
      sb.fl("</rsb:info>");

      String info = sb.ToString();

      return info;
    }


    public void dC(qWW creq){
      
      k(creq);
      y();
      // Validation runs before X is tagged, so a missing token or target stops the insert before
      // anything is sent.
      ValidateInputs(f, cfh);
      X.SetAttr("Target", this.N);
      // The same relationtype test appears in ValidateInputs, which has already rejected an empty
      // accountid here.
      bool yH = "adreportschedules".Equals(creq.jg("relationtype"));
    	if (yH)
    	{
      	X.SetAttr("target", creq.jg("accountid"));
      }
      s();

      // qHH.J only runs when qHH.YC accepts cfh.
      yH = qHH.YC(cfh);
      if (yH)
      {
      	qHH.J(f, cfh, X);
      }
      try{
        J(new qNE(), X, this);        
    	} catch(qrW e) {
      	// An expired or invalid access token drops the cached token so a retry fetches a new one.
      	yH = e.Message.Contains("Error validating access token");
        if (yH)
				{
          qHH.fz(cfh);
				}
				throw new qrW((Exception)e);
			}
      M();
    }

    
    private void ValidateInputs(qWW creq, qAM user){
		
      bool target_required = false;

      // targetrequired is parsed only when non-empty; otherwise a target stays optional.
      bool yH = !qrM.lx(creq.jg("targetrequired"));
      if (yH)
      {
        target_required = qrM.J(creq.jg("targetrequired"), false);
      }

      string target = qHH.D(creq, user);

      // An empty resolved target falls back to defaulttarget. For example, with qHH.D giving
      // nothing and defaulttarget set, target takes that value and the required-target check below
      // passes.
      yH = qrM.lx(target) && !qrM.lx(creq.jg("defaulttarget"));
      if (yH)
		  {
        target = creq.jg("defaulttarget");
      }

      // The token check comes first, so a request lacking both token and target reports the token.
      yH = qrM.lx(qHH.fb(user));
      if (yH)
      {
        throw qNs.k("InsertOperationException", "The OAuth Access Token must be specified to perform this operation.");
      }

      yH = target_required && qrM.lx(target);
      if (yH)
      {
        throw qNs.k("InsertOperationException", "A target must be specified to perform this operation.");
      }
      
      yH = "adreportschedules".Equals(creq.jg("relationtype"));
    	if (yH)
    	{
    	  yH = qrM.lx(creq.jg("accountid"));
    	  if (yH)
    	  {
    	  	throw qNs.k("InsertOperationException", "You must specify an AdAccountId to schedule a report.");
    	  }
    	}
    }

    /// <summary>
    /// Converts the incoming row to a qWj and appends it to C for later handling.
    /// </summary>
    public void dR(qAM rs){
      qWj sr = ((qAc)(object)rs).k();
      C.Add(sr);
    }
  }
}
