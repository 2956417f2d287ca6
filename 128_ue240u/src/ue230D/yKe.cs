/*
 * GW sets F to a new ybs from input, calls D(input), then passes the url and urltype values and
 * input.NN(k5[2]) to F.b; io returns an empty string.
 */
using System;

namespace ue230D {
using ue230D;
using ue230D.yNl;
using WW = ue230D.yNl.WWW;
using y = ue230D.pd;


    internal class yKe : ydz, xb {



        public void GW( rvI input) {
    		this.F = new ybs(input);
            D(input);
            this.F.b(input.NN("url"), input.NN("urltype"), input.NN(k5[2]));
       }



        public String io() {

              String returnString = "";


              return returnString;
        }



    }
}
