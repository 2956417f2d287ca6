/*
 * Decides whether a block of script children may run for a request. The constructor reads the
 * user, role, authtoken and visibility attributes and records whether the node has children. Ga
 * runs those children when d(request) allows access, and otherwise runs the fallback child that GF
 * registered. d first checks the current user, roles and a token against comma-separated lists. If
 * those fail, it raises "authorize" events, then an "authenticate" event, then a second
 * "authorize" event. The last event result's text and detail stay readable through T and v. A
 * denied request that has a context is answered with 401.
 */
using System;
using dno150U.RtC;

namespace dno150U{
    internal sealed class PAT:POZ,PnH{
        /// <summary>
        /// The script node; its attributes configure the checks and its children are what Ga runs.
        /// </summary>
        private PLs node;
        /// <summary>
        /// Set by GF when a child's bwm is a PIc. Ga runs it only when access is denied; while it
        /// is null, a denied request runs nothing.
        /// </summary>
        private POZ fallback;
        /// <summary>
        /// False only when visibility is "local"; any other value, or no visibility attribute,
        /// leaves it true.
        /// </summary>
        public bool K=true;
        /// <summary>
        /// 1 when the node has at least one child, otherwise 0. With 0, Ga does nothing and the
        /// constructor demands a Pnc parent.
        /// </summary>
        public int J=0;
        private PIw roleAttr=null;
        private PIw userAttr=null;
        private PIw tokenAttr=null;
        /// <summary>
        /// These lists start empty and are replaced on each d call, only when the matching
        /// attribute exists. Without that attribute a list stays empty, so its check never grants
        /// access.
        /// </summary>
        private Pes users=new Pes();
        private Pes roles=new Pes();
        private Pes tokens=new Pes();
        /// <summary>
        /// Text and detail of the most recent event result read in d, returned by T and v. They
        /// keep earlier values when a later call raises no event or gets no result.
        /// </summary>
        private string resultText="";
        private string resultDetail="";
        public PAT(PLs node){
            this.node=node;
            fallback=null;
            Pes children=this.node.r();
            if(children!=null&&children.e()>0){
                J=1;
            }
            if(J==0){
                Pbm.P(node.f());
                // A node with no children is accepted only when its parent node's bwm is a Pnc;
                // otherwise parsing fails here.
                if(!(node.f().bwm is Pnc)){
                    throw new Png("rsb:restrict","rsb:restrict can only appear at the top of the script.",node);
                }
            }
            Per attributes=node.x.j();
            while(attributes.Gl()){
                PLU attribute=(PLU)attributes.GF();
                string name=attribute.n();
                string value=attribute.M();
                // The user test is StartsWith on the lower-cased name, so names such as "users"
                // also fill userAttr; the other names go through PHX.d.
                if(name.ToLower().StartsWith("user")){
                    userAttr=new PIw(value,this.node);
                }else if(PHX.d(name,"role")){
                    roleAttr=new PIw(value,this.node);
                }else if(PHX.d(name,"authtoken")){
                    tokenAttr=new PIw(value,this.node);
                }else if(PHX.d(name,"visibility")){
                    this.K=!PHX.d(value,"local");
                }else{
                    // Any attribute name not handled above rejects the whole node.
                    throw new Png("rsb:restrict","Unknown attribute "+name+".",node);
                }
            }
        }
        public void Ga(PbY request){
            if(J==1){
                // Children run in document order through their own bwm; a child without one is
                // skipped.
                if(d(request)){
                    Per children=this.node.r().j();
                    while(children.Gl()){
                        PLs child=(PLs)children.GF();
                        POZ script=(POZ)child.bwm;
                        if(script!=null){
                            script.Ga(request);
                        }
                    }
                }else if(fallback!=null){
                    fallback.Ga(request);
                }
            }
        }
        public bool d(PbY request){
            // allowed turns true at the first passing check, and every later stage runs only while
            // it is still false.
            bool allowed=false;
            if(userAttr!=null){
                // The attribute value is evaluated for this request and split on commas, so
                // "alice,bob" gives two entries.
                users=PPc.ny(userAttr.M(request),",");
            }
            if(roleAttr!=null){
                roles=PPc.ny(roleAttr.M(request),",");
            }
            if(tokenAttr!=null){
                tokens=PPc.ny(tokenAttr.M(request),",");
            }
            PIj context=PTc.L();
            string user=null;
            string token=null;
            if(context!=null){
                user=context.c();
                // Token sources are tried in order: the context URL's PPL.I value, its "@"+PPL.B
                // entry, an "@" segment of the path, and finally request.bgq.f.
                token=context.K().V(PPL.I);
                if(token==null){
                    token=context.K().e("@"+PPL.B);
                }
                if(token==null){
                    token=GetTokenFromPath(context.K());
                }
            }
            if(token==null){
                token=request.bgq.f;
            }
            // user is only ever set from the context, so without a context both the user and the
            // role checks are skipped.
            if(users!=null&&user!=null){
                for(int i=0;i<users.e();i++){
                    string allowedUser=(string)users.W(i);
                    if(PHX.d(user,allowedUser)){
                        allowed=true;
                        break;
                    }
                }
            }
            if(roles!=null&&!allowed&&user!=null){
                for(int i=0;i<roles.e();i++){
                    string role=(string)roles.W(i);
                    // The user!=null guard above means context is non-null here.
                    if(context.r(role)){
                        allowed=true;
                        break;
                    }
                }
            }
            if(tokens!=null&&!allowed&&token!=null){
                for(int i=0;i<tokens.e();i++){
                    string allowedToken=(string)tokens.W(i);
                    // Token comparison uses String.Equals, so it is exact and case-sensitive.
                    if(token.Equals(allowedToken)){
                        allowed=true;
                        break;
                    }
                }
            }
            if(!allowed){
                string path=PPc.Gw(this.node.u.bxm);
                string root=PPc.Gw(request.bgq.bcb);
                // The root is cut by its length only when it occurs somewhere in the path and is
                // shorter than the path.
                if(path.IndexOf(root)!=-1&&root.Length<path.Length){
                    path=PHX.W(path,root.Length);
                }
                // The first authorize event carries the user, an empty PPL.d, the URL text, the
                // path and the token. Only the first result is read, and its PPL.C value decides
                // success.
                PnZ item=new PnZ("AUTHORIZE_EVENT_ITEM");
                item.im(PPL.v,user);
                item.im(PPL.d,"");
                if(context!=null){
                    item.im(PPL.x,context.K().f());
                }else{
                    item.im(PPL.x,request.T().f(""));
                }
                item.im(PPL.O,path);
                item.im(PPL.B,token);
                Pes results=request.D.v("authorize",item);
                PbT result;
                string success;
                if(results!=null&&results.e()>0){
                    result=(PbT)results.v(0);
                    success=result.Gz(PPL.C);
                    resultText=result.Gz(PPL.t);
                    resultDetail=result.Gz(PPL.h);
                    if(success!=null&&PHX.d(success,"true")){
                        allowed=true;
                    }
                }
                if(!allowed){
                    // Without an Authorization header, login stays the context user and the
                    // password stays empty.
                    string password="";
                    string login=user;
                    string scheme="";
                    if(context!=null){
                        PnZ headers=request.v("");
                        string authorization=headers.f("Authorization");
                        if(authorization!=null&&authorization.Length>0){
                            // The header is split on a space. Only a scheme equal to "basic" in
                            // any case has its second part passed through PPc.GS and split on ":"
                            // into login and password.
                            string[] parts=PHX.U(authorization," ");
                            if(parts.Length>1){
                                scheme=parts[0];
                                string credentials=parts[1];
                                if(scheme.ToLower().Equals("basic")){
                                    credentials=PPc.GS(credentials);
                                    login=PHX.U(credentials,":")[0];
                                    password=PHX.U(credentials,":")[1];
                                }
                            }
                        }
                    }
                    // Authentication is attempted only when either the login or the token is
                    // non-empty.
                    if(!((login==null||login.Length<=0)&&(token==null||token.Length<=0))){
                        PnZ credentialsItem=new PnZ("AUTHENTICATE_EVENT_ITEM");
                        credentialsItem.im(PPL.v,login);
                        credentialsItem.im(PPL.J,password);
                        credentialsItem.im(PPL.P,scheme);
                        credentialsItem.im(PPL.B,token);
                        results=request.D.v("authenticate",credentialsItem);
                        if(results!=null&&results.e()>0){
                            result=(PbT)results.v(0);
                            success=result.Gz(PPL.C);
                            resultText=result.Gz(PPL.t);
                            resultDetail=result.Gz(PPL.h);
                            if(success!=null&&PHX.d(success,"true")){
                                // After a successful authenticate, user is re-read from the
                                // context, and taken from the result's PPL.v when it is still
                                // empty.
                                if(context!=null){
                                    user=context.c();
                                }
                                if(user==null||user.Length==0){
                                    user=result.Gz(PPL.v);
                                }
                            }
                        }
                    }
                    // The second authorize event carries no PPL.B token value. It is raised only
                    // if the user or the token is non-empty.
                    if(!((user==null||user.Length<=0)&&(token==null||token.Length<=0))){
                        item=new PnZ("AUTHORIZE_EVENT_ITEM");
                        item.im(PPL.v,user);
                        item.im(PPL.d,"");
                        if(context!=null){
                            item.im(PPL.x,context.K().f());
                        }else{
                            item.im(PPL.x,request.T().f(""));
                        }
                        item.im(PPL.O,path);
                        results=request.D.v("authorize",item);
                        if(results!=null&&results.e()>0){
                            result=(PbT)results.v(0);
                            success=result.Gz(PPL.C);
                            resultText=result.Gz(PPL.t);
                            resultDetail=result.Gz(PPL.h);
                            if(success!=null&&PHX.d(success,"true")){
                                allowed=true;
                            }
                        }
                    }
                }
            }
            // The 401 status and Basic challenge are set only when a context exists; otherwise the
            // caller just gets false.
            if(!allowed&&context!=null){
                PnZ headers=request.v("");
                headers.iR("WWW-Authenticate","Basic realm=\"MelmeTro AppServer\"");
                PnZ response=request.v("_response");
                response.iR("statuscode","401");
                response.iR("statusdescription","Unauthorized.");
            }
            return allowed;
        }
        public string T(){
            return resultText;
        }
        public string v(){
            return resultDetail;
        }
        public void GF(PLs child){
            // Only a PIc child becomes the fallback, and a later PIc child replaces an earlier
            // one; other children are ignored here.
            if(child.bwm is PIc){
                this.node.lJ(child);
                fallback=(PIc)child.bwm;
            }
        }
        /// <summary>
        /// Takes the URL's full path minus the length of its base path and splits the remainder on
        /// "/". The first segment that starts with "@" and is longer than one character gives the
        /// token, read from its second character on. A remainder of one character or less yields
        /// null.
        /// </summary>
        private string GetTokenFromPath(PIZ url){
            string token=null;
            string fullPath=url.U();
            string basePath=url.e();
            string rest=PHX.W(fullPath,basePath.Length);
            if(rest.Length>1){
                string[] segments=PHX.U(rest,"/");
                foreach(string segment in segments){
                    if(segment.StartsWith("@")&&segment.Length>1){
                        token=PHX.W(segment,1);
                        break;
                    }
                }
            }
            return token;
        }
    }
}
