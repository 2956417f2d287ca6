using System;
using dno150U.RtC;
using System.Text.RegularExpressions;

namespace dno150U{
    internal sealed class PAv:POZ{
        private const int MatchExact=0;
        private const int MatchGlob=1;
        private const int MatchRegex=2;
        private Regex pattern;
        private PIw valueAttr;
        private int matchMode;
        private PLs node;
        public PAv(PLs node){
            this.node=node;
            matchMode=MatchExact;
            Pbm.P(this.node.f());
            if(!this.node.f().Y().Equals("rsb:select")){
                throw new Png("rsb:case","rsb:case cannot be within "+this.node.f().Y()+".",this.node);
            }
            Per attributes=this.node.x.j();
            while(attributes.Gl()){
                PLU attribute=(PLU)attributes.GF();
                string name=attribute.n();
                string value=attribute.M();
                // Attribute names and match values are compared with String.Equals, so their case
                // must match exactly.
                if(name.Equals("value")){
                    this.valueAttr=new PIw(value,this.node);
                }else if(name.Equals("match")){
                    if(value.Equals("exact")){
                        this.matchMode=MatchExact;
                    }else if(value.Equals("glob")){
                        this.matchMode=MatchGlob;
                    }else if(value.Equals("regex")){
                        this.matchMode=MatchRegex;
                    }else{
                        throw new Png("rsb:case","The attribute match can only take the values exact, glob and regex.",this.node);
                    }
                }else{
                    throw new Png("rsb:case","Unknown attribute "+name+".",this.node);
                }
            }
            if(this.valueAttr==null){
                throw new Png("rsb:case","Attribute value must be specified.",this.node);
            }
            // The pattern is built once at parse time from M(null) only when valueAttr.B() is
            // false. A PnT thrown while building it becomes a parse error on this node.
            if(this.matchMode==MatchRegex&&!this.valueAttr.B()){
                try{
                    this.pattern=new Regex(this.valueAttr.M(null));
                }catch(PnT ex){
                    throw new Png("rsb:case",ex.e(),this.node);
                }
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
        public bool I(string value,PbY request){
            bool matched;
            switch(matchMode){
                case MatchExact:
                    // Exact mode uses String.Equals on value, so value must be non-null; PAm calls
                    // this only with a non-null value.
                    matched=value.Equals(this.valueAttr.M(request));
                    break;
                case MatchGlob:
                    matched=Pcs.H(value,this.valueAttr.M(request));
                    break;
                case MatchRegex:
                    // When valueAttr.B() is true, the regex is rebuilt from this request's value
                    // on every call.
                    if(this.valueAttr.B()||this.pattern==null){
                        this.pattern=new Regex(this.valueAttr.M(request));
                    }
                    // Match succeeds anywhere in the value, so pattern "ab" accepts "xaby"; a
                    // whole-value match needs anchors in the pattern.
                    matched=this.pattern.Match(value).Success;
                    break;
                default:
                    matched=false;
                    break;
            }
            return matched;
        }
    }
}
