/*
 * GW sets F to a new ybs from input, calls D(input), then passes input.NN(k5[2]) to F.K; io
 * returns an empty string.
 */
using System;

namespace ue230D {
using ue230D;
using ue230D.yNl;
using WW = ue230D.yNl.WWW;
using y = ue230D.pd;


    internal class yKO : ydz, xb {



        public void GW( rvI input) {
    		this.F = new ybs(input);
            D(input);
            this.F.K(input.NN(k5[2]));
       }



        public String io() {

              String returnString = "";


              return returnString;
        }



    }
}
