/*
 * Builds the rsb:null check from the attr, action and item attributes. It fills PbO's fields and
 * sets the kind to "null".
 */
using System;
namespace dno150U {
/*******************************************************************
 * A custom action for data checking - rsb:null.
 *******************************************************************/
using Microsoft.VisualBasic;

internal sealed class Pbe : PbO {
    /*============================================*/
    /* Constructors */
    /*============================================*/
    public Pbe(PLs filepbe) {
        bfx=filepbe;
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
                // Any attribute other than attr, action or item, such as value, is rejected here.
                throw new Png("rsb:notexist","Unknown attribute "+ varName +".",bfx);
            }
        }
        V = "null";
        // An item alone satisfies this test, because it fails only when attr and item are both
        // missing.
        if(r == null && y == null) {
            throw new Png("rsb:null","Attribute 'attr' must be specified for rsb:null.",bfx);
        }
    }
}
}
