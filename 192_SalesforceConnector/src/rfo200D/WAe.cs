/*
 * Downloads the attachments of the record named by ObjectId into local files. HM fills a request
 * item from its inputs and WAS.n. In lightning mode it hands the work to WAN. Otherwise it loops
 * over result pages: each qy call sends records to MN, and HM writes each body to a file, emits
 * filename and fullpath, and follows rows@next to the next page.
 */
using System;


namespace rfo200D {
  class WAe : jM, Nt {
    private fLN records = new fLN();
    
    public void HM(fRY context) {
      string nextPage = "";

      fYC item = context.dV();
      Dz.gE(context.dH(), item, false);
      WAS.n(context, item);
      
      // ObjectId is required even for an Id lookup, because the Name and list queries filter
      // ParentId by it.
      if(Dz.CT(context.eq("ObjectId"))) throw new DS("The ObjectId field must be specified to retrieve attachments.");

  	  string localPath = "";
	    if(Dz.CT(context.eq("localpath"))) {
		    localPath = new fLC(".").U();
			} else {
	  	  localPath = context.eq("localpath");
		  }
	
      Boolean lightningMode = Dz.lh(context.eq("lightningmode"), false);
      // In lightning mode WAN gets localPath in the item, and none of the query loop below runs.
      if(lightningMode) {
	      item.bu("localPath", localPath);
	      context.MG((jM)new WAN(), item);
      }
      else {

	        do {
	          if(!Dz.CT(context.eq("Id"))) { // we have the body id, so just one record
              item.bu("query", "SELECT Name,Body FROM Attachment WHERE Id = '" +
                Dz.Cu(context.eq("Id")) +"'"); 
              ((fRv)context).qy((jM)new WSU(), item, (Nt)this);
	          } 
            else if(!Dz.CT(context.eq("Name"))) {
              // A Name lookup is limited to attachments of ObjectId, while an Id lookup is not.
              item.bu("query", "SELECT Name,Body FROM Attachment WHERE Name = '" +
                Dz.Cu(context.eq("Name")) + "' And ParentId='" +
                Dz.Cu(context.eq("ObjectId")) + "'");
              ((fRv)context).qy((jM)new WSU(), item, (Nt)this);
            }
	          else if(Dz.CT(nextPage)) {
              // The first page lists every attachment of ObjectId. Once nextPage is set, later
              // passes take the querylocator branch through WSY.
              item.bu("query", "SELECT Name,Body FROM Attachment WHERE ParentId = '" +
                Dz.Cu(context.eq("ObjectId")) + "'"); 
              ((fRv)context).qy((jM)new WSU(), item, (Nt)this);
	          } 
            else {
              item.bu("querylocator", nextPage);
              ((fRv)context).qy((jM)new WSY(), item, (Nt)this);
	          }

		      for(int index = 0; index < this.records.L(); index++) {
		        fRi record = (fRi) this.records.T(index);
			      // Rows without a name or a body write nothing and do not update nextPage.
			      if(Dz.CT(record.D("body")) || Dz.CT(record.D("name")))
				      continue;
			      string fileName = Dz.E(record.D("name"));
			  
			      string fullPath = localPath + "\\" + fileName;
			      string body = record.D("body");
			  
			      // The body goes through Dz.Xu and is written to localPath, a backslash, and the
			      // Dz.E form of the name.
			      Dz.g(context, Dz.Xu(body), fullPath);
			      context.Mr("filename", fileName);
			      context.Mr("fullpath", fullPath);
			  
				    nextPage = record.D("rows@next");
				    context.dk();
	          }
		      this.records.Clear();
	      }
	        while(!Dz.CT(nextPage));
	  }
    }

    public void MN(fYC item) {
      fRi record = ((fYN)(object)item).X();
      this.records.Add(record);
    }

    public string HP() {
      string result = null;
      return result;
    }
  }
}
