/*
 * Holds one string, passed to the base RYM constructor as both arguments. Se builds a fresh UYi
 * from it and passes the original to nA.
 */
namespace ruo220N {
using System;

using System.Data.Common;


using System.Net.Security;


internal class UYi :  RYM ,RFX { 
    readonly string O;

    public UYi(string value) : base(value, value) {
        O = value;
    }

    public override Object Se() {
        UYi rv = new UYi(O);
        rv.nA(this);
        return rv;
    }

    public override bool Equals(string str) {
        bool rv;
        // Whenever Sc.Cu(str) holds, the result is false and nVb.G is never called.
        if (!Sc.Cu(str) ) {
            rv = nVb.G(str, G());
        } else{
            rv = false;
        }
		return rv;
    }

    public override bool bp() {
        bool rv = false;
        return rv;
    }

    public override RkH bJ() {
        RkH rv = null;
        return rv;
    }
}
}
