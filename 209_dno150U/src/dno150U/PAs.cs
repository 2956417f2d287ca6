/*
 * Routes an operation's result items either to a TX target or to a feed formatter chosen from the
 * request's format name. The formatter is created lazily on the first item, close or error.
 * started ensures formatter.Gp runs once before any Dy, Gi or DJ call. After e(true), each item is
 * also recorded in a list that Gh returns. B finishes the output, first reporting any error left
 * by an unknown format name.
 */
using System;
using dno150U.RtC;

namespace dno150U{
    internal sealed class PAs:POw{
        private TX target=null;
        private bool started=false;
        /// <summary>
        /// Set when a format name matches no formatter; B then reports it through X using the rss
        /// fallback formatter.
        /// </summary>
        private PnT pendingError=null;
        private POY formatter=null;
        private Pes items=null;
        private Pbc operation=null;
        public PAs(TX target){
            this.target=target;
        }
        /// <summary>
        /// e(true) starts a fresh list; e(false) keeps the current one. Gh returns null until
        /// e(true) is called.
        /// </summary>
        public void e(bool record){
            if(record){
                items=new Pes();
            }
        }
        public Pes Gh(){
            return items;
        }
        public void Dy(PbY request,PnZ item){
            if(!started){
                // With a target, no formatter is created, so started stays false and these steps
                // repeat on every item.
                if(target==null){
                    CreateFormatter(request);
                }
                PnZ input=request.v();
                // An _opname in the request input selects the operation, which then receives that
                // input through Q.
                string opName=input.iF("_opname",false);
                if(opName!=null){
                    operation=(Pbc)request.bgq.I.H(opName);
                }
                if(operation!=null){
                    operation.Q(input);
                }
                if(formatter!=null){
                    started=true;
                    formatter.Gp(request);
                }
            }
            PnZ copy=null;
            // When request.bgq.R is true, a copy is taken before item.Gy("*") runs on the
            // original. The copy is what gets recorded and sent to the target, while the formatter
            // receives the original item.
            if(request.bgq.R){
                copy=PnZ.C(item,false);
                item.Gy("*");
            }
            if(items!=null){
                if(copy==null){
                    // Without a copy, a fresh PnZ filled through iK is what gets recorded, so
                    // later changes to the item are not reflected in the list.
                    PnZ clone=new PnZ();
                    if(item.r()){
                        clone.S(true);
                    }
                    clone.iK(item,false);
                    items.Add(new Pbg(clone));
                }else{
                    items.Add(copy);
                }
            }
            if(target!=null){
                Pbg entry;
                if(copy==null){
                    entry=new Pbg(item);
                }else{
                    entry=new Pbg(copy);
                }
                target.pz(entry);
            }else if(formatter!=null){
                formatter.Dy(request,item);
            }
        }
        public void B(PbY request){
            if(!started){
                if(target==null){
                    CreateFormatter(request);
                }
                if(formatter!=null){
                    started=true;
                    formatter.Gp(request);
                }
            }
            if(pendingError!=null&&formatter!=null){
                this.X(request,pendingError);
            }
            if(formatter!=null){
                formatter.Gi(request);
            }
        }
        private void CreateFormatter(PbY request){
            // Without request.bgv no formatter is made, even the rss fallback; X then rethrows
            // errors and items reach nobody.
            if(formatter!=null||request.bgv==null){
                return;
            }
            string format=request.bgq.S;
            // Several names share a formatter class: PbX serves many of them, and csv and tsv both
            // use Pnj.
            if(format!=null&&!format.Equals("")){
                if(format.Equals("html")){
                    formatter=new PIq();
                }else if(format.Equals("json")){
                    formatter=new Pbv();
                }else if(format.Equals("jsonp")){
                    formatter=new Pbr();
                }else if(format.Equals("atom")){
                    formatter=new POj();
                }else if(format.Equals("rss")){
                    formatter=new PAg();
                }else if(format.Equals("iqy")){
                    formatter=new PbX();
                }else if(format.Equals("infoxml")){
                    formatter=new PbX();
                }else if(format.Equals("raw_response_bytes")){
                    formatter=new PbX();
                }else if(format.Equals("console")){
                    formatter=new Pnw();
                }else if(format.Equals("dsmetadata")){
                    formatter=new POq();
                }else if(format.Equals("wsdl")){
                    formatter=new PbX();
                }else if(format.Equals("googlegadgetinfo")){
                    formatter=new PbX();
                }else if(format.Equals("csv")||format.Equals("tsv")){
                    formatter=new Pnj();
                }else if(format.Equals("soap")){
                    formatter=new Pec();
                }else if(format.Equals("odata")){
                    formatter=new POs();
                }else if(format.Equals("odata_json")){
                    formatter=new POT();
                }else if(format.Equals("dsdefault")){
                    formatter=new POg();
                }else if(format.Equals("dsdefault_json")){
                    formatter=new POv();
                }else if(format.Equals("odata_action")){
                    formatter=new POK();
                }else if(format.Equals("odata_action_json")){
                    formatter=new POU();
                }else if(format.Equals("phone")){
                    formatter=new PAL();
                }else if(format.Equals("phoneinfo")||format.Equals("null")){
                    formatter=new PbX();
                }else if(format.Equals("sharepoint")){
                    formatter=new POr();
                }else{
                    POn custom=null;
                    try{
                        // Any other name is resolved through request.W, and exceptions from that
                        // lookup are ignored. When nothing is found, the error is kept for B and
                        // the rss fallback is used.
                        custom=request.W(format);
                    }catch(Exception){
                    }
                    if(custom!=null){
                        formatter=new PAY(custom);
                    }else{
                        pendingError=new PnT("format","Feed formatter "+format+" could not be found. Using rss to report error.");
                    }
                }
            }
            // An empty format, or a name that could not be resolved, ends up with PAg, and the
            // request's format is changed to "rss" to match.
            if(formatter==null){
                formatter=new PAg();
                request.bgq.S="rss";
            }
            PPc.GI(request);
        }
        public void X(PbY request,PnT error){
            if(!started){
                if(target==null){
                    CreateFormatter(request);
                }
                if(formatter!=null){
                    started=true;
                    formatter.Gp(request);
                }
            }
            // Without a formatter the error is rethrown to the caller.
            if(formatter==null){
                throw error;
            }
            formatter.DJ(request,error);
        }
    }
}
