/*
 * Deletes rows of a table through the bulk path, the batch path, or one plain delete request. HM
 * tries the bulk path g when usebulkapi is on and the batch path F otherwise. If neither reports
 * the statement handled, HM gathers the ids from the statement and sends them in one WRg request.
 * MN collects the result records into crf, and the output is written by B or WriteResult.
 */
using System;


namespace rfo200D {
  class WAj : WAg, jM, Nt {
    
    public void HM(fRY context) {
      L(context); 

	    Boolean bulkHandled = false;
	    Boolean batchHandled = false;
	    string operationName = "salesforceDeleteRow";

	    crh.bu("objectname", WAg.h(crk, base.e, u.X().I()));
	    Boolean useBulkApi = Dz.lh(base.e.qH("usebulkapi"), false);
	    if(useBulkApi)
	    {
		    bulkHandled = this.g((Nt)this);
	    }
	    else
	    {
		    batchHandled = F(operationName, (Nt)this);
	    }

	    if((!bulkHandled) && (!batchHandled)) {
		    // The id entry is cleared first. Then every id found by p is added under id# in the
		    // same item.
		    crh.er("id");
	      Xki<String> ids = new Xki<String>();
        this.p(ids, u.X().I(), (XAq)u.m().kP());
        // gS is thrown before any request when ids.kd() is zero or below.
        if(ids.kd() <= 0) 
          throw new gS("delete", "The ID of the record must be specified to delete it.");

        fjW<String> enumerator = ids.Y();
        try {
          while(enumerator.MoveNext()) {
            string id = enumerator.get_Current();
		        crh.bu("id#",id);
          }
        } finally {
          if(enumerator!=null)
            ((IDisposable)enumerator).Dispose();
        }
		    crh.bu("connectionobject", base.y);
		    // crf is emptied so WriteResult sees only the records MN adds during this call.
		    crf.Clear();
        ((fRv)context).qy((jM)new WRg(), crh, (Nt)this);
	    }

	    if(batchHandled)
	    {
		    this.B(crf, operationName);
	    }
	    else
	    {
		    this.WriteResult(crf);
	    }
    }

    public string HP() {
      string result = null;
      return result;
    }
    
    public void MN(fYC item) {
      fRi record = ((fYN)(object)item).X();
      crf.Add(record);
	}
    
    private void WriteResult(fLN records) {
      // Only the first record counts. Success gives @affectedrows 1 followed by its id, anything
      // else gives 0, and an empty list writes nothing.
      if(records.L() > 0) {
        fRi record = (fRi)records.F(0);
        if(Dz.lh(record.D("success"), false)) {
          crg.Mr("@affectedrows", "1");
          crg.dk();
          crg.Mr("id", record.D("id"));
          crg.dk();
        } else {
          crg.Mr("@affectedrows", "0");
          crg.dk();
        }
      }
    }
  }
}
