/*
 * Builds the rsb:notnull check from the attr, action and item attributes. It fills PbO's fields
 * and sets the kind to "notnull".
 */
using System;
namespace dno150U {
/*******************************************************************
 * A custom action that is used for some checking (notnull).
 *******************************************************************/
using Microsoft.VisualBasic;

internal sealed class Pbb : PbO {
    /*============================================*/
    /* Constructors */
    /*============================================*/
    public Pbb(PLs filepbE) {
        bfx=filepbE;
        this.v=null;
        
        
        for(Per xattributeM = bfx.x.j(); xattributeM.Gl(); ) {
            PLU attrbO=(PLU)(xattributeM.GF());
            string varName=attrbO.n();
            string varValue=attrbO.M();
            if(PHX.d(varName,"attr")) {
                r = new PIw(varValue,bfx);
            }
            else if(PHX.d(varName,"action")) {
                J = varValue;
            }
            else if(PHX.d(varName,"item")) {
                y = new PIw(varValue,bfx);
            }
            else {
                // Value is not accepted here, so it ends up in this error.
                throw new Png("rsb:notnull","Unknown attribute "+ varName +".",bfx);
            }
        }
        V = "notnull";
        // Either attr or item is enough, because only the case where both are missing is rejected,
        // even though the message names only attr.
        if(r == null && y == null) {
            throw new Png("rsb:notnull","Attribute 'attr' must be specified for rsb:notnull.",bfx);
        }
    }
}
}
