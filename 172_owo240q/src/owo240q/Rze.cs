using System;
using EvdeFen.Core;

namespace owo240q {
  /// <summary>
  /// Internal class for handling result data returned from the snowflake REST
  /// API.
  /// </summary>
  internal class Rze : Ge {
    private RLz resultSet;
    private RzB responseParser;

    public void v(string str) {
      ((GX)responseParser).b(str);
    }
    
    public void q(char[] cArray,int num,int num2) {
      responseParser.a(cArray, num, num2);
    }
    
    /// <summary>
    /// Called when a taginfo block ends.
    /// </summary>
    /// <param name="taginfo">
    /// the taginfo block returned from the remote server. </param>
    public void Qe(RRk taginfo) {
      RGc tabProps = taginfo.er();
  
      string repeatPath = null;
      if (tabProps.xQ("_repeatpath") != null) {
        repeatPath = tabProps.xQ("_repeatpath");
      } else if (tabProps.xQ("rowset._repeatpath") != null) {
        repeatPath = tabProps.xQ("rowset._repeatpath");
      } else if (tabProps.xQ("chunks._repeatpath") != null) {
        repeatPath = tabProps.xQ("chunks._repeatpath");
      } else if (tabProps.xQ("chunkheaders._repeatpath") != null) {
        repeatPath = tabProps.xQ("chunkheaders._repeatpath");
      }
    
      if (JQ.IM(repeatPath, "/json/data/rowtype")) {  // Simple Directive
        this.AddColumn(tabProps);
      } else if (JQ.IM(repeatPath, "/json/data/rowset")) { // Simple Directive
        this.AddRow(tabProps);
      } 
    } // End of Qe(RRk taginfo)
    
    private void AddColumn(RGc ttab) {
      ((RGY)ttab).R(false);
      this.resultSet.M(RLh.u(ttab));
    }

    private void AddRow(RGc ttab) {
      int x = ttab.xA("rowset");
      Rfz oc = new Rfz();
      oc.P(x);
      for (int i = 0; i < x; i = i + 1) {
        oc.L(i, ttab.tU("rowset", i));
      } // End of for loop

      bool isGood = false;
      string[] props = ttab.eB();
      for (int i = 0; i < props.Length; i++) {
        if (props[i].Equals("rowset")) {
          isGood = true;
          break;
        } // End of if
      } // End of for
    
      if (isGood) {
        this.resultSet.k(oc);   
      }
    } // End of AddRow()
    
  } // End of class Rze
}
