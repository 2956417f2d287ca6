/*
 * GW sets F to a new ybs from input, calls D(input), then passes supportsPaging, which starts
 * true, and forceClientPaging, which starts false, to F.g; io returns an empty string.
 */
using System;

namespace ue230D {
using ue230D;
using ue230D.yNl;
using WW = ue230D.yNl.WWW;
using y = ue230D.pd;


    internal class yKW : ydz, xb {



        public void GW( rvI input) {
    		this.F = new ybs(input);
            D(input);
            this.F.g(supportsPaging, this.forceClientPaging);
   }



        public String io() {

              String returnString = "";


              return returnString;
        }



        protected internal bool supportsPaging = true;

        protected internal bool forceClientPaging = false;

    }
}
