/*
 * GW sets F to a new ybs from input, calls D(input), then calls F.E(true); E returns F.ki(), or
 * null when F is null; io returns an empty string.
 */
using System;

namespace ue230D {
using ue230D;
using ue230D.yNl;
using WW = ue230D.yNl.WWW;
using y = ue230D.pd;


    internal class yKy : ydz, xb {



        public void GW( rvI input) {
    		this.F = new ybs(input);
            D(input);
            this.F.E(true);
       }



        public ybW E() {
        
          ybW returnObject = null;

            if (this.F != null) {
             returnObject = this.F.ki();
          }

          return returnObject;
       }



        public String io() {

              String returnString = "";


              return returnString;
        }



    }
}
