/*
 * Builds the rsb:notequals validation action from an element's attributes. It stores attr, value,
 * item and action in fields inherited from PbO and sets the check kind to "notequals". The class
 * adds only a constructor. Any other attribute name makes it throw, and attr and value are both
 * required.
 */
using System;
namespace dno150U {
/*******************************************************************
 * A custom action used for some data validation - rsb:notequals.
 *******************************************************************/
using Microsoft.VisualBasic;

internal sealed class PbA : PbO {
    /*============================================*/
    /* Constructors */
    /*============================================*/
    public PbA(PLs filepbE) {
        bfx=filepbE;
        this.v=null;
        
        
        for(Per xattributeM = bfx.x.j(); xattributeM.Gl(); ) {
            PLU attrbO=(PLU)(xattributeM.GF());
            string varName=attrbO.n();
            string varValue=attrbO.M();
            if(PHX.d(varName,"attr")) {
                r = new PIw(varValue,bfx);
            }
            else if(PHX.d(varName,"value")) {
                e= new PIw(varValue,bfx);
            }
            else if(PHX.d(varName,"item")) {
                y = new PIw(varValue,bfx);
            }
            else if(PHX.d(varName,"action")) {
                J = varValue;
            }
            else {
                throw new Png("rsb:notequals","Unknown attribute "+ varName +".",bfx);
            }
        }
        V = "notequals";
        // This check runs after the loop, so attribute order does not matter. Item and action
        // remain optional.
        if(r == null || e == null) {
            throw new Png("rsb:notequals","Attribute 'attr' and 'value' must be specified for rsb:notequal.",bfx);
        }
    }
}
}
