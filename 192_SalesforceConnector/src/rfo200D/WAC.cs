/*
 * Downloads Document records into local files page by page. HM fills a request item from its
 * inputs and from WAS.n, picks a query from the Id, Name and Folderid inputs, and runs it through
 * qy with this object as the callback, so MN buffers the returned records. HM then writes each
 * record's body to a file and emits filename and fullpath for it. It repeats with the rows@next
 * locator until Dz.CT(nextPage) is true.
 */
namespace rfo200D {
  class WAC : jM, Nt {
    private fLN records = new fLN();
    
    public void HM(fRY context) {
      string nextPage = "";
      string localPath;
      fYC item = context.dV();
      Dz.gE(context.dH(), item, false);
      WAS.n(context, item);
      item.bu("timeout", "0");
	  if(Dz.CT(context.eq("localpath"))) {
		  localPath = new fLC(".").U();
	  } else {
	  	  localPath = context.eq("localpath");
	  }
	
      // Branches are tried in the order Id, Name, Folderid. nextPage is consulted only when Dz.CT
      // is true for all three.
      do {
        if(!Dz.CT(context.eq("Id"))) { // we have the body id, so just one record
          item.bu("query", "SELECT Name,Body FROM Document WHERE Id = '" +
                Dz.Cu(context.eq("Id")) +"'"); 
          ((fRv)context).qy((jM)new WSU(), item, (Nt)this);
        } 
        else if(!Dz.CT(context.eq("Name"))) {
          string folderFilter = "";
          if(!Dz.CT(context.eq("Folderid"))) {
            folderFilter = " AND Folderid = '" + 
                Dz.Cu(context.eq("Folderid")) + "'";
          }
          // folderFilter stays empty unless Folderid passed the check, so a Name lookup can match
          // documents in any folder.
          item.bu("query", "SELECT Name,Body FROM Document WHERE Name = '" +
                Dz.Cu(context.eq("Name")) + "' " + folderFilter);
          ((fRv)context).qy((jM)new WSU(), item, (Nt)this);
        }
        else if(!Dz.CT(context.eq("Folderid"))) {
          item.bu("query", "SELECT Name,Body FROM Document WHERE Folderid = '" + Dz.Cu(context.eq("Folderid")) +
                  "'"); 
          ((fRv)context).qy((jM)new WSU(), item, (Nt)this);
        } 
        else if(Dz.CT(nextPage)) {
          item.bu("query", "SELECT Name,Body FROM Document"); 
          ((fRv)context).qy((jM)new WSU(), item, (Nt)this);
        } 
        else {
          // Later pages reuse the rows@next locator and go through WSY instead of WSU.
          item.bu("querylocator", nextPage);
          ((fRv)context).qy((jM)new WSY(), item, (Nt)this);
        }

	      for(int index = 0; index < this.records.L(); index++) {
		      fRi record = (fRi) this.records.T(index);
		      // A record lacking a name or a body writes no file and leaves nextPage unchanged.
		      if(Dz.CT(record.D("body")) || Dz.CT(record.D("name")))
			      continue;
		      string fileName = Dz.E(record.D("name"));
		  
		      string fullPath = localPath + "\\" + fileName;
		      string body = record.D("body");
		  
		      Dz.g(context, Dz.Xu(body), fullPath);
		      context.Mr("filename", fileName);
		      context.Mr("fullpath", fullPath);
		  
			// nextPage ends up holding the rows@next of the last record written on this page.
			nextPage = record.D("rows@next");
			context.dk();
	    }
        this.records.Clear();
      }
	  while(!Dz.CT(nextPage));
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
