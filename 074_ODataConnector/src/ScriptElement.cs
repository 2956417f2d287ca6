/*
 * Handles one rsb:script block. The constructor reads its attributes, and AddChild sorts children
 * into error handlers, an info source, nested scripts, a cache, access parameters, a finally
 * element and per-language text sections. Execute first delegates to a lone nested script when it
 * has no info of its own. Otherwise it registers its ScriptInfo, enforces the parameter
 * restrictions and skips itself when the method or operation filter does not match. Then it either
 * writes info output or runs the body, either child elements in turn or assembled text for a
 * language handler, with cache and finally around it. ConnectorElement is the root variant that
 * stores metadata and never runs itself.
 */
using System;
namespace ODataConnector {
  internal class ScriptElement : IExecutable,IScriptBlock {
    private ScriptNode node;
    private CacheElement cache=null;
    private ObjectList errorHandlers=new ObjectList();
    private NameList sections=new NameList();
    private bool useInfo=true;
    public string OperationFilter="*";
    private string inlineScript=null;
    public ObjectList SubScripts=new ObjectList();
    public string Language=null;
    private ObjectList parameters=new ObjectList();
    private string method=null;
    private ScriptInfo info=null;
    private FinallyElement finallyElement=null;
    public ScriptElement() {
    }
    /// <summary>
    /// When node.N() is non-null, its cgt must be a ScriptElement. Attribute checks run in order:
    /// any name starting with "lang" sets Language, "js" sets the inline text and Language "js",
    /// and a name starting with "python" sets the inline text with that whole name as Language. The
    /// method value is stored lower-cased.
    /// </summary>
    public ScriptElement(ScriptNode element) {
      this.node=element;
      if (this.node.N()!=null) {
        PnS.w(this.node.N());
        if (!(this.node.N().cgt is ScriptElement)) {
          throw new LocatedScriptException("rsb:script","rsb:script can not be used here.",this.node);
        }
      }
      KeyEnumerator attributes=this.node.f.q();
      while (attributes.WJ()) {
        XmlAttribute attribute=(XmlAttribute)attributes.Wy();
        string name=attribute.r();
        string value=attribute.E();
        if (StringUtil.F(name,"method")) {
          this.method=value.ToLower();
        }
        else if (name.StartsWith("lang")) {
          Language=value;
        }
        else if (name.Equals("js")) {
          inlineScript=value;
          Language="js";
        }
        else if (name.StartsWith("python")) {
          inlineScript=value;
          Language=name;
        }
        else if (StringUtil.F(name,"operation")) {
          OperationFilter=value;
        }
        else {
          throw new LocatedScriptException("rsb:set","Unknown attribute \""+name+"\".",this.node);
        }
      }
      if (cache!=null) {
        int index;
        for (index=0; index<SubScripts.m(); ++index) {
          ScriptElement child=(ScriptElement)SubScripts.o(index);
          if (child.cache==null) {
            child.cache=this.cache;
          }
        }
        if (index>0)
        this.cache=null;
      }
    }
    /// <summary>
    /// Only parameters whose brk is 0 take part in the access checks; the others are dropped here,
    /// although AddChild still passes them to node.C.
    /// </summary>
    public void AddParameter(ParamElement parameter) {
      if (parameter.brk==0) {
        this.parameters.F(parameter);
      }
    }
    public virtual void Execute(ExecutionContext context) {
      ObjectList children=this.node.a();
      // A block with no info whose only child is another script passes straight through:
      // everything, the access checks included, comes from the inner script.
      if (this.info==null && children.m()==1 && ((ScriptNode)children.o(0)).cgt is ScriptElement)
      {
        ScriptElement inner=(ScriptElement)((ScriptNode)children.o(0)).cgt;
        inner.Execute(context);
        return;}
      // Without an rsb:info child, a default ScriptInfo named after the source path is used, and
      // useInfo is cleared so input and output are not filled from it later.
      if (this.info == null) {
        this.info=new ScriptInfo(TextHelper.E(this.node.cgu.R));
        this.info.g = true;
        this.useInfo=false;
      }
      if (this.info.p == null || this.info.p.Equals("")) {
        this.info.p=TextHelper.E(this.node.cgu.R);
      }
      // Only the first ScriptInfo registered for a source path is kept in bqh.X.
      if (context.bqh.X.r(TextHelper.E(this.node.cgu.R))==null) {
        context.bqh.X.Y(TextHelper.E(this.node.cgu.R),this.info);
      }
      context.i();
      context.Il(this.node.c);
      bool allowed=true;
      bool unrestricted=true;
      // With any parameters, access starts denied and is granted by the first one whose m(context)
      // is true. The message comes from the last non-empty E seen before that one. With no
      // parameters, access stays allowed.
      if (parameters.m()>0) {
        allowed=false;
      }
      string restrictMessage="";
      string restrictDetail="";
      KeyEnumerator parameterEntries=parameters.q();
      while (parameterEntries.WJ()) {
        ParamElement parameter=(ParamElement)parameterEntries.Wy();
        if (parameter.m(context)) {
          allowed=true;
          break;
        }
        if (!TextHelper.m(parameter.E())) {
          restrictMessage=parameter.E();
        }
        if (!TextHelper.m(parameter.P())) {
          restrictDetail=parameter.P();
        }
      }
      parameterEntries=parameters.q();
      while (parameterEntries.WJ()) {
        ParamElement parameter=(ParamElement)parameterEntries.Wy();
        // Any parameter with q false marks the block as restricted. This loop checks every
        // parameter, separately from the access result.
        if (!parameter.q) {
          unrestricted=false;
          break;
        }
      }
      UserSession session=RequestContext2.F();
      // When there is a session and Te() is non-null, a missing Tf or a false Tv leads to Te().kM
      // with 418, completing the HTTP request and a thrown RethrownScriptException, which keeps
      // the code, message and detail but not the source fields. Otherwise the error names the
      // user.
      if (!allowed) {
        if (session!=null && session.Te()!=null) {
          if (session.Tf()==null || !session.Tv()) {
            session.Te().kM(418,"Access denied. "+restrictMessage);
            System.Web.HttpContext.Current.ApplicationInstance.CompleteRequest();
            throw new RethrownScriptException(new LocatedScriptException("rsb:restrict","Authentication is required for access to this resource. "+restrictMessage,this.node));
          }
          else {
            throw new LocatedScriptException("rsb:restrict","User ["+(session==null?"No User":session.Tf())+"] is not allowed to access to this resource. "+restrictMessage,this.node);
          }
        }
        else {
          throw new LocatedScriptException("rsb:restrict","This user is not allowed access to the requested resource."+restrictMessage,this.node);
        }
      }
      // When the session's Ts path equals this script's path after both are lowered, Te().kM gets
      // 401 and WO is called. The method itself does not return here.
      if (!unrestricted) {
        string userPath="";
        if (session!=null && session.Ts()!=null) {
          userPath=TextHelper.E(session.Ts().TZ()).ToLower();
          if (TextHelper.E(this.node.cgu.R.ToLower()).Equals(userPath)){
            session.Te().kM(401,"Access denied");
            session.Te().WO();
          }
        }
      }
      string requestMethod;
      requestMethod=context.S().P("");
      // A method mismatch ends Execute silently. The stored method was lowered, so an attribute
      // "POST" matches only a request value "post". A null request method, or no method attribute,
      // always passes.
      if (this.method!=null && !(requestMethod==null) && !this.method.Equals(requestMethod))
        return;
      {
        // Collects the methods of nested scripts as a comma list, e.g. "get, post", for info.S;
        // GetScriptInfo does the same.
        string methods="";
        for (int index=0; index<SubScripts.m(); ++index) {
          ScriptElement subScript=(ScriptElement)SubScripts.o(index);
          if (!(subScript.method==null) && !subScript.method.Equals("")) {
            if (!methods.Equals(""))
              methods+=", ";
            methods+=subScript.method;
          }
        }
        info.S(methods);
      }
      // The operation filter applies only to scripts nested under something other than
      // rsb:connector. It then skips the block when the source path is not exactly the filter
      // value.
      if (this.node.N()!=null && !this.node.N().m().Equals("rsb:connector") && !this.OperationFilter.Equals("*") && !this.node.cgu.R.Equals(this.OperationFilter))
        return;
      // An "info" request writes the ScriptInfo instead of running the body, then clears bqh.P so
      // later checks on this context see no info request.
      if (context.bqh.P!=null && context.bqh.P.Equals("info")) {
        if (this.info!=null) {
          this.info.H(context);
        }
        else  {
          string format=context.bqh.O;
          if (format!=null && (format.Equals("iqy") || format.Equals("wsdl"))) {
            ScriptInfo defaultInfo=new ScriptInfo("rsbscript");
            defaultInfo.H(context);
          }
          else  {
            throw new LocatedScriptException("rsb:script","Info is not available for the called operation.",this.node);
          }
        }
        context.bqh.P=null;
      }
      else  {
        try {
          // When cache.l() is true after the cache runs, the body is skipped, but the finally
          // element below still runs.
          if (this.cache!=null) {
            this.cache.Execute(context);
            if (this.cache.l()) {
              return ;
            }
          }
          // This runs only for a real rsb:info. Sources ending in .rsd or .rsc take values through
          // info.m, others through info.i, both from context.Y(). The info's B and U lists go to
          // output.MZ as name and value pairs, from last to first. infoValues is then passed to
          // _input's WM, after Wk(null) and Th() when ww().bly is set.
          if (useInfo) {
            DataRecord infoValues=null;
            if (this.node.cgu.R!=null && (this.node.cgu.R.EndsWith(".rsd") || this.node.cgu.R.EndsWith(".rsc"))) {
              infoValues=this.info.m(context.Y(),context);
            }
            else  {
              infoValues=this.info.i(context.Y(),context);
            }
            DataRecord input=context.m("_input");
            DataRecord output;
            output=context.S();
            for (int index=info.B.m()-1; index>=0 && index<info.B.m(); --index) {
              string name=(string)info.B.o(index);
              string value=(string)info.U.o(index);
              output.MZ(name,value);
            }
            if (context.ww().bly) {
              input.Wk(null);
              input.Th();
            }
            input.WM(infoValues);
          }
          // Without a language, each child's element runs in order. A BreakOutsideLoopException
          // quietly ends the block. Other ScriptExceptions, BreakSignalException among them, go to
          // HandleError, and non-script exceptions are first wrapped with the code "system".
          if (this.Language==null) {
            try {
              children=this.node.a();
              KeyEnumerator childEntries=children.q();
              while (childEntries.WJ()) {
                ScriptNode child=(ScriptNode)childEntries.Wy();
                IExecutable executable=(IExecutable)child.cgt;
                if (executable!=null) {
                  executable.Execute(context);
                }
              }
            }
            catch (BreakOutsideLoopException) {
            }
            catch (ScriptException error) {
              HandleError(error,context);
            }
            catch (Exception error) {
              ScriptException wrapped=new ScriptException("system",ExceptionFormatter.V(error));
              HandleError(wrapped,context);
            }
          }
          else {
            // The handler operation is the language plus "Execute", so "js" gives "jsExecute"; a
            // name that contains a dot is used as it is.
            string handler=this.Language;
            if (this.Language.IndexOf('.') == -1) {
              handler=this.Language+"Execute";
            }
            DescriptionBuilder script=new DescriptionBuilder();
            // The script text starts with the sections for this language, from the outermost
            // script inward. Then comes the inline attribute text or, when that is empty, the text
            // of each ExpressionElement child.
            AppendSections(script,this.Language);
            children=this.node.a();
            if (this.inlineScript == null || this.inlineScript.Equals("")) {
              KeyEnumerator childEntries=children.q();
              while (childEntries.WJ()) {
                ScriptNode child=(ScriptNode)childEntries.Wy();
                if (child.cgt is ExpressionElement){
                  ExpressionElement expression=(ExpressionElement)child.cgt;
                  expression.c = true;
                  string text=expression.q(null);
                  script.gL(text);
                }
              }
            }
            else {
              script.gL(this.inlineScript);
            }
            // The handler gets one record, passed as the last argument of context.m, holding the
            // text as rsb:script, the file as _rsbfile and the info's prefix, with the output
            // record given to its WM.
            DataRecord scriptInput=new DataRecord();
            scriptInput.MJ("rsb:script",script.ToString());
            scriptInput.MJ("_rsbfile",context.bqh.G);
            if (this.info!=null) {
              scriptInput.MJ("rsb:defaultprefix",this.info.H());
            }
            DataRecord output=context.S();
            scriptInput.WM(output);
            context.m(handler,(DataRecord)null,(IResponseWriter)null,(DataRecord)null,scriptInput);
          }
          // cache.X gets a null error after success, or the caught error before it is rethrown.
          if (this.cache!=null) {
            this.cache.X(context,null);
          }
        }
        catch (Exception error){
          if (this.cache!=null) {
            this.cache.X(context,error);
          }
          throw error;
        }
        finally {
          if (this.finallyElement!=null) {
            this.finallyElement.Execute(context);
          }
        }
      }
      return ;
    }
    /// <summary>
    /// Recurses into parent scripts first, so ancestor sections come before this block's own.
    /// </summary>
    private void AppendSections(DescriptionBuilder builder,string language) {
      if (this.node.N() != null) {
        ScriptNode parent=this.node.N();
        if (parent.cgt!=null && parent.cgt is ScriptElement) {
          ScriptElement parentScript=(ScriptElement)parent.cgt;
          parentScript.AppendSections(builder, language);
        }
      }
      if (this.sections.r(language) != null) {
        builder.gL((string)this.sections.r(language));
      }
    }
    public virtual CacheElement GetCache() {
      ObjectList children=this.node.a();
      if (cache==null && children.m()==1) {
        if (((ScriptNode)children.o(0)).cgt is ScriptElement) {
          ScriptElement inner=(ScriptElement)(((ScriptNode)children.o(0)).cgt);
          return inner.GetCache();
        }
      }
      return cache;
    }
    public virtual ScriptInfo GetScriptInfo() {
      ObjectList children=this.node.a();
      if (this.info==null && children.m()==1) {
        if (((ScriptNode)children.o(0)).cgt is ScriptElement) {
          ScriptElement inner=(ScriptElement)(((ScriptNode)children.o(0)).cgt);
          return inner.GetScriptInfo();
        }
      }
      string methods="";
      for (int index=0; index<SubScripts.m(); ++index) {
        ScriptElement subScript=(ScriptElement)(SubScripts.o(index));
        if (!(subScript.method==null) && !subScript.method.Equals("")) {
          if (!methods.Equals(""))
            methods+=", ";
          methods+=subScript.method;
        }
      }
      if (info!=null) {
        info.S(methods);
      }
      return info;
    }
    public virtual string GetSourcePath() {
      string path=this.node.cgu.R;
      return path;
    }
    /// <summary>
    /// Each handler gets the error and runs in turn until one reports B() true. With no handlers,
    /// or none reporting true, the original error is rethrown.
    /// </summary>
    private void HandleError(ScriptException error,ExecutionContext context) {
      bool handled=false;
      for (int index=0; index<errorHandlers.m(); ++index) {
        ErrorHandler handler=(ErrorHandler)(errorHandlers.o(index));
        handler.V(error);
        handler.Execute(context);
        if (handled=handler.B()) {
          break;
        }
      }
      if (!handled) {
        throw error;
      }
    }
    /// <summary>
    /// Info, cache and finally children may each appear only once. Nested scripts are kept in
    /// SubScripts. A SetElement appends its value to the section of its name, so two sets named
    /// "js" holding "a" then "b" give "ab". A null name or value, and any other child type, is
    /// ignored.
    /// </summary>
    public virtual void AddChild(ScriptNode child) {
      if (child.cgt is ErrorHandler) {
        this.node.C(child);
        errorHandlers.F(child.cgt);
        return ;
      }
      else if (child.cgt is InfoSource) {
        if (this.info==null) {
          this.info=((InfoSource)(child.cgt)).m();
        }
        else  {
          throw new LocatedScriptException("rsb:script","rsb:info can not be repeated within a rsb:script section.",this.node);
        }
        this.node.C(child);
        return ;
      }
      else if (child.cgt is ScriptElement) {
        ScriptElement subScript=(ScriptElement)child.cgt;
        SubScripts.F(subScript);
        return ;
      }
      else  if (child.cgt is CacheElement) {
        if (cache==null) {
          cache=(CacheElement)child.cgt;
        }
        else  {
          throw new LocatedScriptException("rsb:script","rsb:cache can not be repeated within a rsb:script section.",this.node);
        }
        this.node.C(child);
        return ;
      }
      else if (child.cgt is ParamElement) {
        AddParameter((ParamElement)child.cgt);
        this.node.C(child);
        return ;
      }
      else  if (child.cgt is FinallyElement) {
        if (this.finallyElement==null) {
          this.finallyElement=((FinallyElement)(child.cgt));
        }
        else  {
          throw new LocatedScriptException("rsb:script","rsb:finally can not be repeated within a rsb:script section.",this.node);
        }
        this.node.C(child);
        return ;
      }
      else  if (child.cgt is SetElement) {
        SetElement set=((SetElement)(child.cgt));
        string name=set.N();
        if (!(name==null)) {
          string value=set.i();
          if (!(value==null)) {
            if (sections.ContainsKey(name)) {
              sections.Y(name,(string)sections.r(name)+value);
            }
            else  {
              sections.Y(name,value);
            }
          }
        }
        return ;
      }
    }
  }
  /// <summary>
  /// Root-only variant: it must have no parent, and it runs the parameterless base constructor, so
  /// it only gathers metadata and nested scripts.
  /// </summary>
  internal sealed class ConnectorElement : ScriptElement,IExecutable,IScriptBlock {
    private ScriptNode connectorNode;
    public NameList Metadata=new NameList();
    public ConnectorElement(ScriptNode element) {
      this.connectorNode=element;
      if (this.connectorNode.N()!=null) {
        throw new LocatedScriptException("rsb:connector","rsb:connector should be the root CXMLElement.",this.connectorNode);
      }
      KeyEnumerator attributes=this.connectorNode.f.q();
      while (attributes.WJ()) {
        XmlAttribute attribute=(XmlAttribute)attributes.Wy();
        string name=attribute.r();
        string value=attribute.E();
        if (StringUtil.F(name,"version")) {
          this.Metadata.Y("version",value);
        }
        else if (name.StartsWith("lang")) {
          Language=value;
        }
        else if (name.Equals("company")) {
          this.Metadata.Y("company",value);
        }
        else if (name.StartsWith("copy")) {
          this.Metadata.Y("copyright",value);
        }
        else if (name.StartsWith("trade")) {
          this.Metadata.Y("trademark",value);
        }
        else if (name.Equals("title")) {
          this.Metadata.Y("title",value);
        }
        else if (name.StartsWith("key")) {
          this.Metadata.Y("keywords",value);
        }
        else if (name.StartsWith("desc")) {
          this.Metadata.Y("description",value);
        }
        else if (name.Equals("url")) {
          this.Metadata.Y("url",value);
        }
        else {
          throw new LocatedScriptException("rsb:connector","Unknown attribute \""+name+"\".",this.connectorNode);
        }
      }
    }
    /// <summary>
    /// Always throws; a connector runs only through the scripts inside it.
    /// </summary>
    public override void Execute(ExecutionContext context) {
      throw new ScriptException("rsb:script_connector","MelmeTro connectors cannot be executed by themselves, execute the operation inside.");
    }
    /// <summary>
    /// Nested scripts take the connector's Language when it has one, replacing their own. Any other
    /// child is ignored.
    /// </summary>
    public override void AddChild(ScriptNode child) {
      if (child.cgt is ScriptElement) {
        ScriptElement subScript=(ScriptElement)child.cgt;
        SubScripts.F(subScript);
        if (!(this.Language==null)) {
          subScript.Language=this.Language;
        }
      }
    }
  }
}
