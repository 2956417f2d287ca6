/*
 * Runs the rsb:select element. Its value comes from the value attribute, or from a field of a
 * request item named by the attr attribute. Every PAv case child whose test accepts that value
 * runs. The PAr default child, registered through GF, runs only when no case matched.
 */
using System;
using dno150U.RtC;

namespace dno150U{
    internal sealed class PAm:POZ,PnH{
        private PAr defaultNode;
        private PLs node;
        private PIw valueAttr;
        private PIw attrName;
        public PAm(PLs node){
            this.node=node;
            Per attributes=this.node.x.j();
            while(attributes.Gl()){
                PLU attribute=(PLU)attributes.GF();
                string name=attribute.n();
                string value=attribute.M();
                if(PHX.d(name,"value")){
                    this.valueAttr=new PIw(value,this.node);
                }else if(PHX.d(name,"attr")){
                    this.attrName=new PIw(value,this.node);
                }else{
                    throw new Png("rsb:select","Unknown attribute "+name+".",this.node);
                }
            }
            // Exactly one of value and attr is required; having neither or both rejects the node.
            if(this.valueAttr==null&&this.attrName==null){
                throw new Png("rsb:select","The parameter value OR attr must be specified for rsb:select.",this.node);
            }
            if(this.valueAttr!=null&&this.attrName!=null){
                throw new Png("rsb:select","Both value OR attr cannot be specified for rsb:select.",this.node);
            }
        }
        public void Ga(PbY request){
            bool matched=false;
            request.A();
            request.NM(this.node.s);
            string value=null;
            if(this.valueAttr!=null){
                value=this.valueAttr.M(request);
            }else{
                string attr=this.attrName.M(request);
                // "name.field" reads field from the item named before the dot; without a dot, the
                // request's default item d() is used.
                int dot=attr.IndexOf('.');
                if(dot!=-1){
                    PnZ item=request.d(PHX.e(attr,0,dot));
                    value=item.f(PHX.W(attr,dot+1));
                }else{
                    PnZ item=request.d();
                    value=item.f(PHX.W(attr,dot+1));
                }
            }
            try{
                // A null value skips every case, so only the default can run.
                if(value!=null){
                    Per children=this.node.r().j();
                    // The loop does not stop at the first match; every matching case runs.
                    while(children.Gl()){
                        PLs child=(PLs)children.GF();
                        if(child.bwm is PAv){
                            PAv caseNode=(PAv)child.bwm;
                            if(caseNode.I(value,request)){
                                // A Pnr thrown by a case is swallowed, and the finally still
                                // counts that case as matched, so the default is skipped.
                                try{
                                    try{
                                        caseNode.Ga(request);
                                    }catch(Pnr){
                                    }
                                }finally{
                                    matched=true;
                                }
                            }
                        }
                    }
                }
                if(!matched&&this.defaultNode!=null){
                    this.defaultNode.Ga(request);
                }
            }catch(Pnv){
            }
        }
        public void GF(PLs child){
            // Only a PAr child becomes the default, and a later one replaces an earlier one.
            if(child.bwm is PAr){
                this.node.lJ(child);
                this.defaultNode=(PAr)child.bwm;
            }
        }
    }
}
