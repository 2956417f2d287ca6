/*
 * Runs the rsb:default branch. The constructor accepts it only under an rsb:select parent, and Ga
 * runs each child's script in document order, skipping children without one.
 */
using System;
using dno150U.RtC;

namespace dno150U{
    internal sealed class PAr:POZ{
        private PLs node;
        public PAr(PLs node){
            this.node=node;
            Pbm.P(this.node.f());
            if(!this.node.f().Y().Equals("rsb:select")){
                throw new Png("rsb:default","rsb:default cannot be a child of "+this.node.f().Y()+".",this.node);
            }
        }
        public void Ga(PbY request){
            request.A();
            request.NM(this.node.s);
            Per children=this.node.r().j();
            while(children.Gl()){
                PLs child=(PLs)children.GF();
                POZ script=(POZ)child.bwm;
                if(script!=null){
                    script.Ga(request);
                }
            }
        }
    }
}
