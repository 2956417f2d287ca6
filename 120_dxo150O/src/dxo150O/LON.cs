/*
 * Builds an rsb:info XML element from an Info keyword's attributes and child keywords at
 * construction, and keeps the resulting LOC for b to return. Hl calls the engine's i, then passes
 * the keyword's cbd to Va, which stores it in the engine's T.
 */
using cs;
using System;

namespace dxo150O {
internal sealed class LON : Lxs {
  private string description = "";
  private LOC infoResult = null;
  private Lkm keyword;
  private string keywords = "";
  private string title = "";
  private string treatAs = "list";
  private string url = "";
  private string properties = "";
  
  public LON(Lkm m) {
    
    keyword = m;
    int count = 0 ;
    
    LOq.R(keyword.w());
    for(LGU iter_0 = keyword.cbb.b();iter_0.He();count++) {
      Lkk p = (Lkk) (iter_0.HX());
      
      string attrName = p.O();
      string attrValue = p.g();

      // Names are tested in this order: "desc", "title" and "url" as case-sensitive prefixes,
      // "treatas" and "keywords" as whole names in any case, and "prop" as a case-insensitive
      // prefix. So "description" lands here, while "Title" fails every test and throws.
      if (attrName.StartsWith("desc")) {
        this.description = attrValue;       
      }
      else {
        if (attrName.StartsWith("title")) {
          this.title = attrValue;
        }
        else {
          if (attrName.StartsWith("url")) {
            url = attrValue;
          }
          else {
            if(attrName.ToLower().Equals("treatas")) {
              this.treatAs = attrValue;
            }
            else {
              if(attrName.ToLower().Equals("keywords")) {
                keywords = attrValue;
              }
              else {
                if (attrName.ToLower().StartsWith("prop")) {              
                  properties = attrValue;
                }
                else {
                  throw new LVE("rsb:info", "Attribute " + attrName + " is not recognized by Info keyword.", keyword);
                }
              }
            }
          }
        }       
      }
    }

    try {
      string infoXml = "<rsb:info description=\"" + this.description + "\" keywords=\"" + keywords + "\" title=\"" + this.title + "\" treatas=\"" + this.treatAs + "\" url=\"" + url + "\" properties=\"" + properties + "\">";
      for(LGU iter_1 = keyword.Y().b();iter_1.He();) {
        Lkm det = (Lkm)(iter_1.HX());
        
        // Only child keywords whose u is an LCN contribute. Each one gets O set to true before the
        // text of its R(null) is appended inside the element.
        if( det.u is LCN) {
          LCN lcs = (LCN) det.u;
          lcs.O=true;
          infoXml+= lcs.R(null);
        }
      }
      infoXml += "</rsb:info>";
      infoResult = new LOC(LDC.M(keyword.m.ccg));
      infoResult.t(infoXml);
      
    }
    catch(CodedException e) {
      throw new LVE("rsb:info", e.N(), keyword);
    }
    
  }


  public void Hl(LOW engine) {
    engine.i();
    engine.Va(keyword.cbd);
  }


  public LOC b() {
    LOC returnItem = infoResult;
    
    return returnItem;
  }
}
}
