/*
 * Builds the rsb:check action, which works in one of two modes. Without a value attribute, it
 * defers to PbO's check of attr or item. With one, Ga evaluates that expression itself and, if the
 * result counts as true, runs every compiled child element in order. Otherwise it runs v if v is
 * set.
 */
using System;
namespace dno150U {
/*******************************************************************
 * A custom action that checks whether an attribute or a value is set - rsb:check.
 *******************************************************************/
using Microsoft.VisualBasic;

internal sealed class Pbn : PbO {
    private PIw valueExpr;
    /*============================================*/
    /* Constructors */
    /*============================================*/
    public Pbn(PLs filepbE) {
        bfx=filepbE;
        this.v=null;
        
        for(Per xattributeM = bfx.x.j(); xattributeM.Gl(); ) {
            PLU attrbO=(PLU)(xattributeM.GF());
            string varName=attrbO.n();
            string varValue=attrbO.M();
            if(PHX.d(varName,"attr")) {
                r = new PIw(varValue,bfx);
            }
            else if(PHX.d(varName,"item")) {
                y = new PIw(varValue,bfx);
            }
            else if(PHX.d(varName,"action")) {
                J = varValue;
            }
            else if(PHX.d(varName,"value")) {
                valueExpr = new PIw(varValue,bfx);
            }
            else {
                throw new Png("rsb:check","Unknown attribute "+ varName +".",bfx);
            }
        }
        V = "hasvalue";
        // Attr and value are mutually exclusive, and an item alone does not satisfy this
        // requirement.
        if(r == null && valueExpr == null) {
            throw new Png("rsb:check","Attribute 'attr' or 'value' must be specified for rsb:check.",bfx);
        }
        if(valueExpr != null && (r != null || h != null)) {
            throw new Png("rsb:check","If 'value' is specified 'attr' may not be specfied in rsb:check.",bfx);
        }
    }
    /*============================================*/
    /* Method Overrides */
    /*============================================*/
    public override void Ga(PbY filepbe) {
        if (valueExpr == null) 
            base.Ga(filepbe);
        else 
        {
            string att1=this.valueExpr.M(filepbe);
            // Only an empty result, or one that PHX.d matches to "false", takes the else branch. A
            // result such as "0" still runs the children.
            if (!att1.Equals("") && !PHX.d(att1,"false"))
            {
                for (Per theElements = this.bfx.r().j(); theElements.Gl(); )
                {
                    PLs it = (PLs)theElements.GF();
                    // A child whose bwm is null has no compiled action and is skipped.
                    POZ thechild= (POZ)it.bwm;
                    if (thechild != null) 
                        thechild.Ga(filepbe);
                }
                // End For
            }
            else
            {
                // The constructor clears v. If nothing else sets it, a failed value check produces
                // no output.
                if (this.v!=null) this.v.Ga(filepbe);
            }
        }
    }
}
}
