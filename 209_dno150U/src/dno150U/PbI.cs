/*
 * Builds the rsb:equals validation action from an element's attributes. It fills PbO's attr,
 * value, item and action fields and picks the comparison kind. It also reads a case attribute,
 * which only affects the kind name. Attr and value must both be present.
 */
using System;
namespace dno150U {
/*******************************************************************
 * An action used for some validation purposes - rsb:equals.
 *******************************************************************/
using Microsoft.VisualBasic;

internal sealed class PbI : PbO {
    private string caseMode=null;
    /*============================================*/
    /* Constructors */
    /*============================================*/
    public PbI(PLs filepbE) {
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
            else if(PHX.d(varName,"value")) {
                e= new PIw(varValue,bfx);
            }
            else if(PHX.d(varName,"case")) {
                caseMode = varValue;
            }
            else {
                throw new Png("rsb:equals","Unknown attribute "+ varName +".",bfx);
            }
        }
        V = "equals";
        // Only "ignore" or "insensitive", in any letter case, select equalsignorecase. Any other
        // case value, for example "sensitive", leaves plain equals.
        if(caseMode != null && (caseMode.ToLower().Equals("ignore") || caseMode.ToLower().Equals("insensitive"))) {
            V = "equalsignorecase";
        }
        if(r == null || e == null) {
            throw new Png("rsb:equals","Attribute 'attr' and 'value' must be specified for rsb:equal.",bfx);
        }
    }
}
}
