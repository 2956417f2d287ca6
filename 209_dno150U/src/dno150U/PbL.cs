/*
 * Compiles an rsb:include element. The named file is parsed into a node list, which runs in the
 * caller's context each time the action executes. Parsed results are cached per file key in a Pej
 * map, so repeated runs reuse a single parse. With resolvelocal set, the file is loaded once in
 * the constructor and attached to the element's f().bwm. With language set, Ga does nothing, and
 * o() instead returns the file's raw text, which is also cached.
 */
using System;
namespace dno150U {
/*******************************************************************
 * An action used to include a given file.
 * The file contents are parsed at compile time and executed everywhere
 * an include is specified.
 *******************************************************************/
using Microsoft.VisualBasic;
using dno150U;

internal sealed class PbL : POZ {
    private PLs element;		 // PLs of this include
    
    private PIw fileExpr; // the file/document attribute of the include
    private Pej cache=new Pej();
    private bool resolveLocal = false;
    private string language = null;
    /*=================================*/
    /* Constructors */
    /*=================================*/
    public PbL(PLs source) {
        this.element=source;
        for(Per iter = this.element.x.j(); iter.Gl(); ) {
            PLU attr=(PLU)(iter.GF());
            string name=attr.n();
            string value=attr.M();
            if(name.ToLower().StartsWith("file") || name.ToLower().StartsWith("document")) {
                this.fileExpr = new PIw(value,this.element);
            }
            else if(name.StartsWith("resolvelocal")) {
                if(value.ToLower().Equals("true")) {
                    this.resolveLocal=true;
                }
            }
            else if(name.StartsWith("language")) {
                this.language=value;
            }
            else {
                throw new Png("rsb:include","Unknown attribute "+ name +".",this.element);
            }
        }
        if(this.language != null && (this.fileExpr == null || fileExpr.ToString().Equals(""))) {
            throw new Png("rsb:include","The file to be included must be specified when language is set.",this.element);
        }
        if(this.resolveLocal == true && language == null && fileExpr != null) {
            // No run context exists yet, so this eager load passes a null context and the
            // expression's string form rather than an evaluated value.
            Pnc nodeList = Load(null,""+ this.fileExpr);
            this.element.f().bwm=nodeList;
        }
    }
    
    public void Ga(PbY context) {
        if(this.language != null) return;
        
        context.A();
        context.NM(this.element.s);
        if(this.fileExpr == null) {
            throw new Png("rsb:include","The file to be included must be specified.",this.element);
        }
        Pnc nodeList=Load(context,""+ this.fileExpr.M(context));
        
        if(nodeList != null) {
            // If the include stack already reports more than 200 entries, the include is treated
            // as a circular reference and refused before anything is pushed.
            if(context.bgq.j.d() > 200) {
                throw new Png("rsb:include","Unable to include file because scripts circular references.",this.element);
            }
            
            context.bgq.j.n(nodeList);
            try {
                nodeList.Ga(context);
            }
            finally {
                // The entry is popped in finally, so an exception from the included script does
                // not leave it on the stack for later includes.
                context.bgq.j.U();
            }
        }
    }
    
    public string B() {
        return language;
    }
    
    /// <summary>
    /// Serves the raw text for language mode. Strings are cached here under the resolved path,
    /// while Load caches PIv objects under the unresolved key, and both share one map.
    /// </summary>
    public string o() {
        string path= PPc.H((PbY)null,this.element.u.bxn,""+ fileExpr);
        if(this.cache.ContainsKey(path)) {
            string contents=(string)(cache.H(path));
            return contents;
        }
        else {
            string contents=null;
            try {
                contents=PPc.X((PbY)null,path);
            }
            catch(PnT e) {
                throw new Png("rsb:include","Unable to read the file specified in include."+ PLF.I(e),this.element);
            }
            cache.v(path,contents);
            return contents;
        }
    }
    
    
    private Pnc Load(PbY context, string file) {
        try {
            string key=file;
            // The key is the file as passed in, before '~' or resource-path resolution. A repeated
            // name therefore returns the first parse.
            if(this.cache.ContainsKey(key)) {
                return ((PIv)(this.cache.H(key))).P;
            }
            
            if(file != null && !file.Equals("")) {
                string resPath = this.element.u.bxn;
                PIv ril = null;
                if(file.IndexOf('~') != -1) file=PPc.nO(context,file);
                else if(resPath != null) file=PPc.H(context,resPath,file);
                string content = file;
                string resolvePath = PPc.U(file);
                // With resolvelocal, paths inside the included file resolve against the including
                // element's resource path instead of PPc.U of the included file.
                if(this.resolveLocal) {
                    resolvePath = resPath;
                }
                ril=new PIv(content,resolvePath);
                ril.j();
                // The parsed tree's J is attached under this element and linked back to it before
                // the result is cached.
                this.element.lx(ril.J);
                ril.J.S(this.element);
                
                if(ril != null) {
                    this.cache.v(key,ril);
                    return ril.P;
                }
            }
            
        }
        catch(System.Exception e) {
            throw new Png("rsb:include","Could not include file "+ file+ ". "+ PLF.I(e),this.element);
        }
        return null;
    }
}
}
