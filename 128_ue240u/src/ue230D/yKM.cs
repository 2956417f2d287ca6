/*
 * GW sets F to a new ybs from input, calls D(input), then passes the sourceid, destinationid and
 * destinationentityset values from input.NN to F.l; io returns an empty string.
 */
using System;

namespace ue230D {
using ue230D;
using ue230D.yNl;
using WW = ue230D.yNl.WWW;
using y = ue230D.pd;


    internal class yKM : ydz, xb {



        public void GW( rvI input) {
    		this.F = new ybs(input);
            D(input);
            this.F.l(input.NN("sourceid"), input.NN("destinationid"), input.NN("destinationentityset"));
       }



        public String io() {

              String returnString = "";


              return returnString;
        }



    }
}
