/*
 * Writes RSS 2.0 XML into a buffer and flushes that buffer to a stream after each item, at close
 * and after an error. The first of Dy, Gi or DJ writes the header once, guarded by headerWritten.
 * The header holds the rss start tag with its namespaces, the channel start, list info, operation
 * text and channel content taken from V. Gp prepares V and the operation before items arrive. Each
 * Dy call appends one entry, and Gi closes the channel. The namespaces table is shared by the
 * header and every entry, so prefixes declared on V are usable in entries.
 */
using System;
using dno150U.RtC;

namespace dno150U{
    internal sealed class PAg:POY,POw{
        /// <summary>
        /// For each name in the item that has a prefix resolvable through item.Gs, writes an
        /// ls:sort element labelled with the local part; for example "dc:title" gives label
        /// "title". Names with no prefix, or with a prefix that does not resolve, are skipped.
        /// </summary>
        private void WriteListInfo(PnZ item){
            if(item==null){
                return;
            }
            output.ac("<ls:treatAs>list</ls:treatAs>\n");
            output.ac("<ls:listinfo>\n");
            Pes names=item.Y("*");
            for(int i=0;i<names.e();i++){
                string name=(string)names.W(i);
                int colon=name.IndexOf(':');
                if(colon!=-1){
                    string ns=item.Gs(PHX.e(name,0,colon));
                    if(ns!=null){
                        name=PHX.W(name,colon+1);
                        output.ac("<ls:sort ns=\""+ns+"\" label=\""+name+"\" CXMLElement=\""+name+"\"/>\n");
                    }
                }
            }
            output.ac("</ls:listinfo>\n");
        }
        private void WriteHeader(PbY request,PnZ item){
            headerWritten=true;
            output.ac("<?xml version=\"1.0\" encoding=\"UTF-8\"?>");
            output.ac("<rss version=\"2.0\" ");
            output.ac("");
            output.ac("xmlns:ls=\"http://www.microsoft.com/schemas/rss/core/2005\" ");
            output.ac("xmlns:dc=\"http://purl.org/dc/elements/1.1/\" ");
            // The rsb, x, ls and dc entries are registered before V's prefixes are read, so the
            // loop below does not write those prefixes again. Of these, only rsb is registered
            // without also being written on the rss tag.
            this.namespaces.v("rsb","xmlns:rsb=\"http://www.melmetro.com/ns?RsbOps/v2/\"");
            output.ac("xmlns:x=\"http://www.melmetro.com/ns?RsbOps/v2/anonymous/\" ");
            this.namespaces.v("x","xmlns:x=\"http://www.melmetro.com/ns?RsbOps/v2/anonymous/\"");
            this.namespaces.v("ls","xmlns:ls=\"http://www.microsoft.com/schemas/rss/core/2005");
            this.namespaces.v("dc","xmlns:dc=\"http://purl.org/dc/elements/1.1/\"");
            // When Gp has not run, V falls back to the request's item.
            if(request!=null&&V==null){
                V=request.T();
            }
            if(V!=null){
                V.iE("rss:generator",PPc.v("MelmeTro - http://www.melmetro.com"));
                Pej declared=V.GG();
                Per prefixes=PPc.GU(declared);
                // Each prefix declared on V that is not yet in namespaces is added to the table
                // and written as an attribute of the rss tag.
                while(prefixes.Gl()){
                    string prefix=(string)prefixes.GF();
                    string uri=(string)declared.H(prefix);
                    this.namespaceHelper.W(prefix,uri);
                    if(this.namespaces.H(prefix)==null){
                        this.namespaces.v(prefix,this.namespaceHelper.d);
                        output.ac(" "+this.namespaceHelper.d);
                    }
                }
                output.ac(PPc.C(V,this.namespaces,false));
            }
            if(item!=null){
                output.ac(PPc.C(item,this.namespaces,false));
            }
            output.ac(">");
            output.ac("<channel>\n");
            // With rss:treatas present, list info is written only for the value "list", and the
            // attribute is then cleared before the channel content is built. Without rss:treatas,
            // WriteListInfo still runs and returns at once for a null item.
            if(V!=null&&V.ih("rss:treatas",false)!=null){
                if(V.iF("rss:treatas",false).Equals("list")){
                    this.WriteListInfo(item);
                }
                V.im("rss:treatas",(string)null);
            }else{
                this.WriteListInfo(item);
            }
            if(this.operation!=null){
                output.ac(this.operation.C());
            }
            if(V!=null){
                Pee channel=new Pee(this.namespaces,true,V);
                channel.i=false;
                output.ac(channel.C());
            }else{
                // Without V, the channel gets only a generator element.
                output.ac("<generator>"+PPc.v("MelmeTro - http://www.melmetro.com")+"</generator>");
            }
        }
        public void Dy(PbY request,PnZ item){
            if(!headerWritten){
                WriteHeader(request,item);
                headerWritten=true;
            }
            Pee entry=new Pee(this.namespaces,false,item);
            // Entries keep their default i flag only when request.bgq.D is true.
            if(request!=null&&!request.bgq.D){
                entry.i=false;
            }
            output.ac(entry.C());
            this.Flush(request);
        }
        public void Gi(PbY request){
            if(!headerWritten){
                WriteHeader(request,null);
                headerWritten=true;
            }
            output.ac("</channel>\n");
            output.ac("");
            this.Flush(request);
        }
        private void Flush(PbY request){
            try{
                Pnn stream=this.I;
                byte[] data=PLe.n(output.ToString());
                if(stream==null&&request!=null&&request.bgv!=null){
                    stream=request.bgv;
                }
                if(stream!=null){
                    stream.Gh(data);
                    stream.tN();
                }
                output=new PHU();
            }catch(Exception ex){
                throw new PnT("rsb:rss_repsonse","Unable to write RSS to the response.The write failed because of the following error."+PLF.I(ex));
            }
        }
        public void DJ(PbY request,PnT error){
            string message="";
            message+=error.e();
            // Before the header exists, the error is written into V's title and description so the
            // channel itself reports it. The rsb error elements are appended in both cases.
            if(!headerWritten){
                if(request!=null&&V==null){
                    V=request.T();
                }
                V.iR("rss:title","Error: "+message);
                V.iR("rss:description","Error Code: "+error.M()+" -- Error Description: "+message);
                this.WriteHeader(request,null);
                headerWritten=true;
            }
            output.ac("<rsb:ecode>"+PPc.v(error.M())+"</rsb:ecode>");
            output.ac("<rsb:emessage>"+PPc.v(message)+"</rsb:emessage>");
            Flush(request);
        }
        public void Gp(PbY request){
            if(V==null){
                V=request.T();
            }
            // The operation comes from the first script in request.bgq.j when that list is
            // non-empty; otherwise it is looked up by V's _opname in request.bgq.I.
            if(request.bgq.j.d()>0){
                Pnc script=(Pnc)request.bgq.j.Y();
                if(script!=null){
                    this.operation=script.H();
                }
            }else{
                string opName=V.iF("_opname",false);
                if(opName!=null){
                    this.operation=(Pbc)request.bgq.I.H(opName);
                }
            }
        }
        private bool headerWritten=false;
        public PnZ V=null;
        public Pnn I=null;
        private PHU output=new PHU();
        private Pbc operation=null;
        private PPX namespaceHelper=new PPX();
        private Pej namespaces=new Pej();
    }
}
