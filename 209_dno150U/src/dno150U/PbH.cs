/*
 * Compiles an rsb:import element into an action that, when run, asks the context's function table
 * to load a library, optionally under a namespace prefix. The constructor accepts only lib, prefix
 * and ns. It requires lib and rejects prefix without ns. All three are kept as expressions and
 * evaluated against the context only in Ga.
 */
using System;
namespace dno150U {
/*******************************************************************
 * An action used to import a library of functions - rsb:import.
 * An optional prefix may be bound to a namespace with 'prefix' and 'ns'.
 *******************************************************************/

using Microsoft.VisualBasic;

internal sealed class PbH : POZ {
    private PIw libExpr;
    protected internal PLs u;
    private PIw nsExpr;
    private PIw prefixExpr;
    /*============================================*/
    /* Constructors */
    /*============================================*/
    public PbH(PLs element) {
        u = element;
        Pbm.P(element.f());
        for(Per iter = u.x.j(); iter.Gl(); ) {
            PLU attr=(PLU)(iter.GF());
            string name=attr.n();
            string value=attr.M();
            if(PHX.d(name,"lib")) {
                libExpr = new PIw(value,u);
            }
            else if(PHX.d(name,"prefix")) {
                prefixExpr = new PIw(value,u);
            }
            else if(PHX.d(name,"ns")) {
                nsExpr = new PIw(value,u);
            }
            else {
                throw new Png("rsb:import","Unknown attribute "+ name +".",u);
            }
        }
        if(libExpr == null) {
            throw new Png("rsb:import","Attribute 'lib' must be specified for rsb:import.",u);
        }
        // ns without prefix is allowed; only the reverse is rejected.
        if(prefixExpr != null && nsExpr == null) {
            throw new Png("rsb:import","Attribute 'ns' must be specified with the 'prefix' attribute in rsb:import.",u);
        }
    }
    public void Ga(PbY context) {
        PAA functions = context.k();
        // An absent ns or prefix is passed to bc as null, not as an empty string.
        functions.bc(this.libExpr.M(context), nsExpr != null ? nsExpr.M(context): null, prefixExpr != null ? prefixExpr.M(context): null);
    }
}
}
