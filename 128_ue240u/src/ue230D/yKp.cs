/*
 * GW sets F to a new ybs from input, calls D(input), then passes the sourceid and destinationid
 * values to F.P; io returns an empty string.
 */
using System;

namespace ue230D {
using ue230D;
using ue230D.yNl;
using WW = ue230D.yNl.WWW;
using y = ue230D.pd;


    internal class yKp : ydz, xb {



        public void GW( rvI input) {
    		this.F = new ybs(input);
            D(input);
            this.F.P(input.NN("sourceid"), input.NN("destinationid"));
       }



        public String io() {

              String returnString = "";


              return returnString;
        }



    }
}
