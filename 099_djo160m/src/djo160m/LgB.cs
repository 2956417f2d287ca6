/*
 * Turns rsb: markup elements into runtime handlers: five condition tags that extend LgD, an import
 * tag, a raw file include and a script include. Each constructor walks the element's attribute
 * list once. It stores each recognised attribute as an Lge expression or a plain string, and
 * throws LaU naming the tag for any unknown attribute. It then checks which attribute combinations
 * are required. The condition tags record a comparison name in the inherited field g for the base
 * class to act on. At run time EV receives the context LHM and evaluates the stored expressions
 * against it; the include handlers also resolve paths against the element's base before reading.
 */
using System;
   using EvdeFen.ODBCm.ODBCmR;
   using EvdeFen.ODBCm.Templating;
   using djo160m;
   
namespace djo160m{
   /// <summary>
   /// Handler for rsb:check. With 'value' it decides by itself whether to run its children;
   /// otherwise it defers to the base LgD logic under the comparison name "hasvalue".
   /// </summary>
   internal sealed class LgB:LgD{
   
   /// <summary>
   /// Expression from the 'value' attribute; when null, EV falls back to the base class.
   /// </summary>
   private Lge valueExpression= null;
   public LgB(LOC  b)
   {
      this.bma=b;
      this.a=null;
      LUC attributes=this.bma.w.B();
      // Duplicate attributes are not rejected; a later one simply overwrites the field set by an
      // earlier one.
      while(attributes.Ew())
      {
         LON attribute=(LON)attributes.EJ();
         System.String attributeName=attribute.M(); System.String attributeValue=attribute.B();
         // The while(true) acts as a switch: each matching branch breaks out after storing its
         // value, and falling through every branch reaches the throw for an unknown name.
         while(true)
         {
            {
               if(LNw.G(attributeName,"attr"))
               {
                  {
                     this.h=new Lge(attributeValue,this.bma);
                  }
                  break;
               }
   
            }
            {
               if(LNw.G(attributeName,"item"))
               {
                  {
                     this.K=new Lge(attributeValue,this.bma);
                  }
                  break;
               }
   
            }
            {
               if(LNw.G(attributeName,"action"))
               {
                  {
                     this.w=attributeValue;
                  }
                  break;
               }
   
            }
            {
               if(LNw.G(attributeName,"value"))
               {
                  {
                     this.valueExpression=new Lge(attributeValue,this.bma);
                  }
                  break;
               }
   
            }
            {
               throw new LaU("rsb:check","Unknown attribute " + attributeName + ".",this.bma);
            }
         }
   
      }
   
      this.g="hasvalue";
      // Uses non-short-circuit | on two null tests, so either attr or value is enough. For
      // example, value="x" alone is accepted, while an element with only item or action is
      // rejected.
      if(!(this.h!=null | this.valueExpression!=null))
      {
         {
            throw new LaU("rsb:check","Attribute 'attr' or 'value' must be specified for rsb:check.",this.bma);
         }
      }
   
      // Passes when value is absent, or when both h and the inherited E are null; value together
      // with attr therefore fails here.
      if(!(this.valueExpression==null | (this.h==null & this.E==null)))
      {
         {
            throw new LaU("rsb:check","If 'value' is specified 'attr' may not be specfied in rsb:check.",this.bma);
         }
      }
   
   }
   public override void EV(LHM  b)
   {
      // Without a value expression, the attr/item comparison is done by LgD using the "hasvalue"
      // name set in the constructor.
      if(this.valueExpression==null)
      {
         base.EV(b);
         return ;
      }
   
   
      System.String value=valueExpression.X(b);
      // Only the empty string, and whatever LNw.G matches against "false", count as false; for
      // example "0" or "no" still run the children.
      if(!(value.Equals("") | LNw.G(value,"false")))
      {
         {
            // Children run in document order; a child whose cfj is null has no handler and is
            // skipped rather than failing.
            LUH children=this.bma.X();
            LUC childIterator=children.B();
            while(childIterator.Ew())
            {
               {
                  LOC child=(LOC)childIterator.EJ();
                  LMi  handler=(LMi)child.cfj;
                  if(!(handler==null)){
                     handler.EV(b);
                  }
   
               }
            }
   
         }
      }
      else
      {
         {
            // The false branch runs the handler held in a. The constructor sets a to null, so this
            // does nothing while a is still null.
            if(!(this.a==null))
            {
               this.a.EV(b);
            }
   
         }
      }
   
   }
   }
   }
   
   
namespace djo160m{
   /// <summary>
   /// Handler for rsb:equals. It only parses and validates attributes, storing attr in h, value in
   /// bmb, item in K and action in w, and leaves the comparison to LgD through the name in g.
   /// </summary>
   internal sealed class Lgr:LgD{
   
   /// <summary>
   /// Raw text of the 'case' attribute, read only in the constructor.
   /// </summary>
   private string caseMode= null;
   public Lgr(LOC  b)
   {
      this.bma=b;
      this.a=null;
      LUC attributes=this.bma.w.B();
      while(attributes.Ew())
      {
         LON attribute=(LON)attributes.EJ();
         System.String attributeName=attribute.M(); System.String attributeValue=attribute.B();
         while(true)
         {
            {
               if(LNw.G(attributeName,"attr"))
               {
                  {
                     this.h=new Lge(attributeValue,this.bma);
                  }
                  break;
               }
   
            }
            {
               if(LNw.G(attributeName,"action"))
               {
                  {
                     this.w=attributeValue;
                  }
                  break;
               }
   
            }
            {
               if(LNw.G(attributeName,"item"))
               {
                  {
                     this.K=new Lge(attributeValue,this.bma);
                  }
                  break;
               }
   
            }
            {
               if(LNw.G(attributeName,"value"))
               {
                  {
                     this.bmb=new Lge(attributeValue,this.bma);
                  }
                  break;
               }
   
            }
            {
               if(LNw.G(attributeName,"case"))
               {
                  {
                     this.caseMode=attributeValue;
                  }
                  break;
               }
   
            }
            {
               throw new LaU("rsb:equals","Unknown attribute " + attributeName + ".",this.bma);
            }
         }
   
      }
   
      this.g="equals";
      // Lowercases before comparing, so case="Ignore" or "INSENSITIVE" selects "equalsignorecase";
      // any other value, e.g. "sensitive", keeps the default "equals".
      if(this.caseMode!=null && (this.caseMode.ToLower().Equals("ignore") | this.caseMode.ToLower().Equals("insensitive")))
      {
         {
            this.g="equalsignorecase";
         }
      }
   
      // Uses &, so both attr and value are required; supplying only one of them throws.
      if(!(this.h!=null & this.bmb!=null))
      {
         {
            throw new LaU("rsb:equals","Attribute 'attr' and 'value' must be specified for rsb:equal.",this.bma);
         }
      }
   
   }
   }
   }
   
namespace djo160m{
   /// <summary>
   /// Handler for rsb:notnull, configured like the other condition tags, with comparison name
   /// "notnull".
   /// </summary>
   internal sealed class Lgq:LgD{
   
   public Lgq(LOC  b)
   {
      this.bma=b;
      this.a=null;
      LUC attributes=this.bma.w.B();
      while(attributes.Ew())
      {
         LON attribute=(LON)attributes.EJ();
         System.String attributeName=attribute.M(); System.String attributeValue=attribute.B();
         while(true)
         {
            {
               if(LNw.G(attributeName,"attr"))
               {
                  {
                     this.h=new Lge(attributeValue,this.bma);
                  }
                  break;
               }
   
            }
            {
               if(LNw.G(attributeName,"action"))
               {
                  {
                     this.w=attributeValue;
                  }
                  break;
               }
   
            }
            {
               if(LNw.G(attributeName,"item"))
               {
                  {
                     this.K=new Lge(attributeValue,this.bma);
                  }
                  break;
               }
   
            }
            {
               throw new LaU("rsb:notnull","Unknown attribute " + attributeName + ".",this.bma);
            }
         }
   
      }
   
      this.g="notnull";
      // Either attr or item satisfies this check; only an element with neither, e.g. action alone,
      // throws.
      if(!(this.h!=null | this.K!=null))
      {
         {
            throw new LaU("rsb:notnull","Attribute 'attr' must be specified for rsb:notnull.",this.bma);
         }
      }
   
   }
   }
   }
   
namespace djo160m{
   /// <summary>
   /// Handler for rsb:notequals; attr and value both become expressions, and the comparison name is
   /// "notequals".
   /// </summary>
   internal sealed class Lgj:LgD{
   
   public Lgj(LOC  b)
   {
      this.bma=b;
      this.a=null;
      LUC attributes=this.bma.w.B();
      while(attributes.Ew())
      {
         LON attribute=(LON)attributes.EJ();
         System.String attributeName=attribute.M(); System.String attributeValue=attribute.B();
         while(true)
         {
            {
               if(LNw.G(attributeName,"attr"))
               {
                  {
                     this.h=new Lge(attributeValue,this.bma);
                  }
                  break;
               }
   
            }
            {
               if(LNw.G(attributeName,"value"))
               {
                  {
                     this.bmb=new Lge(attributeValue,this.bma);
                  }
                  break;
               }
   
            }
            {
               if(LNw.G(attributeName,"item"))
               {
                  {
                     this.K=new Lge(attributeValue,this.bma);
                  }
                  break;
               }
   
            }
            {
               if(LNw.G(attributeName,"action"))
               {
                  {
                     this.w=attributeValue;
                  }
                  break;
               }
   
            }
            {
               throw new LaU("rsb:notequals","Unknown attribute " + attributeName + ".",this.bma);
            }
         }
   
      }
   
      this.g="notequals";
      // Both operands must be non-null; & evaluates both null tests, which have no side effects.
      if(!(this.h!=null & this.bmb!=null))
      {
         {
            throw new LaU("rsb:notequals","Attribute 'attr' and 'value' must be specified for rsb:notequal.",this.bma);
         }
      }
   
   }
   }
   }
   
namespace djo160m{
   /// <summary>
   /// Handler whose comparison name is "null"; its attribute handling matches the notnull handler.
   /// </summary>
   internal sealed class LgY:LgD{
   
   public LgY(LOC  b)
   {
      this.bma=b;
      this.a=null;
      LUC attributes=this.bma.w.B();
      while(attributes.Ew())
      {
         LON attribute=(LON)attributes.EJ();
         System.String attributeName=attribute.M(); System.String attributeValue=attribute.B();
         while(true)
         {
            {
               if(LNw.G(attributeName,"attr"))
               {
                  {
                     this.h=new Lge(attributeValue,this.bma);
                  }
                  break;
               }
   
            }
            {
               if(LNw.G(attributeName,"action"))
               {
                  {
                     this.w=attributeValue;
                  }
                  break;
               }
   
            }
            {
               if(LNw.G(attributeName,"item"))
               {
                  {
                     this.K=new Lge(attributeValue,this.bma);
                  }
                  break;
               }
   
            }
            {
               throw new LaU("rsb:notexist","Unknown attribute " + attributeName + ".",this.bma);
            }
         }
   
      }
   
      this.g="null";
      // As in Lgq, attr or item alone is enough to pass.
      if(!(this.h!=null | this.K!=null))
      {
         {
            throw new LaU("rsb:null","Attribute 'attr' must be specified for rsb:null.",this.bma);
         }
      }
   
   }
   }
   }
   
namespace djo160m{
   /// <summary>
   /// Handler for rsb:import that hands a library, with an optional namespace and prefix, to the
   /// importer obtained from the context.
   /// </summary>
   internal sealed class LgP:LMi{
   
   private Lge library;
   /// <summary>
   /// The element this handler was built from, used as the source location in every LaU it throws.
   /// </summary>
   protected internal LOC E;
   private Lge nameSpace;
   private Lge prefix;
   public LgP(LOC  b)
   {
      this.E=b;
      // Called with b.O() before any attribute is read, so it runs even when the attributes later
      // prove invalid.
      LHO.G(b.O());
      LUC attributes=this.E.w.B();
      while(attributes.Ew())
      {
         LON attribute=(LON)attributes.EJ();
         System.String attributeName=attribute.M(); System.String attributeValue=attribute.B();
         while(true)
         {
            {
               if(LNw.G(attributeName,"lib"))
               {
                  {
                     this.library=new Lge(attributeValue,this.E);
                  }
                  break;
               }
   
            }
            {
               if(LNw.G(attributeName,"prefix"))
               {
                  {
                     this.prefix=new Lge(attributeValue,this.E);
                  }
                  break;
               }
   
            }
            {
               if(LNw.G(attributeName,"ns"))
               {
                  {
                     this.nameSpace=new Lge(attributeValue,this.E);
                  }
                  break;
               }
   
            }
            {
               throw new LaU("rsb:import","Unknown attribute " + attributeName + ".",this.E);
            }
         }
   
      }
   
      if(this.library==null)
      {
         {
            throw new LaU("rsb:import","Attribute 'lib' must be specified for rsb:import.",this.E);
         }
      }
   
   
      // A prefix requires ns, but ns alone is allowed: prefix without ns throws, while ns without
      // prefix, or neither, passes.
      if(!(this.prefix==null|(this.nameSpace!=null)))
      {
         {
            throw new LaU("rsb:import","Attribute 'ns' must be specified with the 'prefix' attribute in rsb:import.",this.E);
         }
      }
   
   }
   public void EV(LHM  b)
   {
      // All three expressions are evaluated against the current context on every call, so their
      // values may differ between runs; an absent ns or prefix is passed as null.
      LHj importer=b.s();
      importer.bk(this.library.X(b),(this.nameSpace!=null ? this.nameSpace.X(b) : null),(this.prefix!=null ? this.prefix.X(b) : null));
   
   }
   }
   }
   
namespace djo160m{
   /// <summary>
   /// Handler for rsb:includec, which copies the bytes of a file straight into the context's output
   /// stream without parsing them as a script.
   /// </summary>
   internal sealed class Lgx:LMi{
   
   private Lge fileExpression;
   public Lgx(LOC  b)
   {
      this.element=b;
      LUC attributes=this.element.w.B();
      while(attributes.Ew())
      {
         LON attribute=(LON)attributes.EJ();
         System.String attributeName=attribute.M(); System.String attributeValue=attribute.B();
         // Matching is a case-insensitive test on the name prefix, so "file", "FileName" and
         // "document" all set the same expression, the last one winning.
         if(attributeName.ToLower().StartsWith("file")|attributeName.ToLower().StartsWith("document"))
         {
            {
               this.fileExpression=new Lge(attributeValue,this.element);
            }
         }
         else
         {
            {
               throw new LaU("rsb:includec","Unknown attribute " + attributeName + ".",this.element);
            }
         }
   
      }
   
   }
   /// <summary>
   /// Element this handler was built from; it supplies the base path cfk.I and the location for
   /// errors.
   /// </summary>
   private LOC element= null;
   public void EV(LHM  b)
   {
      // These two calls run first, before the output and file checks, so they take effect even
      // when nothing is copied.
      b.K();
      b.In(this.element.x);
      LMB output=b.P();
      // With no output stream the include is silently skipped, and the missing-file check below is
      // never reached.
      if(output==null)
      {
         return ;
      }
   
   
      if(fileExpression==null)
      {
         throw new LaU("rsb:includec","Missing file attribute.",this.element);
      }
      System.String fileName=fileExpression.X(b);
      try
      {
         {
            // A null or empty file name copies nothing and raises no error.
            if(!(fileName==null || fileName.Equals("")))
            {
               {
                  System.String basePath=this.element.cfk.I;
                  // A name containing '~' is resolved by Lev.M regardless of the base path.
                  // Otherwise it is made relative to the element's base when one is known, and
                  // used as given when the base is null.
                  if(fileName.IndexOf('~')!=-1)
                  {
                     {
                        fileName=Lev.M(b,fileName);
                     }
                  }
                  else
                  {
                     {
                        if(basePath!=null)
                        {
                           {
                              fileName=Lev.s(b,basePath,fileName);
                           }
                        }
   
                     }
                  }
   
                  LMB input=null;
                  try
                  {
                     {
                        LeS fileSystem=new Lek(b);
                        input=(LMB)fileSystem.bT(fileName,"r",false);
                        // Reads in blocks of 10 * 1024 = 10240 bytes, and only the first read
                        // bytes of each block are converted by LOv.c and written. A final short
                        // block of, say, 300 bytes therefore writes exactly 300.
                        byte[] buffer=new byte[10 * 1024];
                        int read=0;
                        while((read=input.bV(buffer,0,10 * 1024))>0)
                        {
                           {
                              output.EJ(LOv.c(buffer,0,read));
                           }
                        }
   
                     }
                  }
                  finally
                  {
                     {
                        // Errors while closing the input are swallowed, so they cannot replace an
                        // exception from the copy loop or turn a finished copy into a failure.
                        try
                        {
                           {
                              if(input!=null)
                              {
                                 {
                                    input.Eb();
                                 }
                              }
   
                           }
                        }
                        catch(System.Exception )
                        {
                           {
                           }
                        }
                     }
                  }
   
               }
            }
   
         }
      }
      catch(System.Exception ex)
      {
         {
            // Every failure inside the try, including path resolution and opening, is rethrown as
            // LaU. fileName here may already be the resolved path rather than the text the
            // expression produced.
            throw new LaU("rsb:includec","Could not include file " + fileName + ". " + LOe.f(ex),this.element);
         }
      }
   
   }
   }
   }
   
namespace djo160m{
   /// <summary>
   /// Handler for rsb:include. It loads another file as a parsed template, caches it and runs its
   /// script inside the current context, guarding the nesting depth.
   /// </summary>
   internal sealed class Lgz:LMi{
   
   private LOC element= null;
   private Lge fileExpression=null;
   /// <summary>
   /// Shared by LoadScript and U with different value types: LoadScript stores LgN objects under
   /// the unresolved file text, while U stores file contents under the resolved path.
   /// </summary>
   private LUS cache=new LUS();
   /// <summary>
   /// Set only when the attribute value is "true" in any letter case; it makes included scripts use
   /// the including element's base path.
   /// </summary>
   private bool resolveLocal=false;
   /// <summary>
   /// When set, EV returns immediately; v returns this value and U reads the file's text.
   /// </summary>
   private string language=null;
   public Lgz(LOC  b)
   {
      this.element=b;
      LUC attributes=element.w.B();
      while(attributes.Ew())
      {
         LON attribute=(LON)attributes.EJ();
         System.String attributeName=attribute.M(); System.String attributeValue=attribute.B();
         if(attributeName.ToLower().StartsWith("file")|attributeName.ToLower().StartsWith("document"))
         {
            {
               this.fileExpression=new Lge(attributeValue,this.element);
            }
         }
         else
         {
            {
               // Unlike the file check, these name tests are case-sensitive and not lowercased, so
               // "ResolveLocal" is rejected as unknown.
               if(attributeName.StartsWith("resolvelocal"))
               {
                  {
                     if(attributeValue.ToLower().Equals("true"))
                     {
                        {
                           this.resolveLocal=true;
                        }
                     }
   
                  }
               }
               else
               {
                  {
                     if(attributeName.StartsWith("language"))
                     {
                        {
                           this.language=attributeValue;
                        }
                     }
                     else
                     {
                        {
                           throw new LaU("rsb:include","Unknown attribute " + attributeName + ".",this.element);
                        }
                     }
   
                  }
               }
   
            }
         }
   
      }
   
      // ToString is used because the expression is not evaluated here; a language without a file,
      // or with an empty file text, is rejected.
      if(this.language!=null&&((this.fileExpression==null||(this.fileExpression.ToString().Equals("")))))
      {
         {
            throw new LaU("rsb:include","The file to be included must be specified when language is set.",this.element);
         }
      }
      // With resolvelocal="true", no language and a file, the script is loaded once at
      // construction. It uses the unevaluated expression text and a null context, and is attached
      // as cfj of element.O().
      if(this.resolveLocal&((this.language==null&(this.fileExpression!=null))))
      {
         {
            Lav script=this.LoadScript(null,this.fileExpression.ToString());
            this.element.O().cfj=script;
         }
      }
   
   }
   public void EV(LHM  b)
   {
      if(this.language!=null)
      {
         return ;
      }
   
      b.K();
      b.In(this.element.x);
      if(this.fileExpression==null)
      {
         throw new LaU("rsb:include","The file to be included must be specified.",this.element);
      }
      // The file expression is evaluated on each call. LoadScript may return a cached script, or
      // null for an empty name, in which case nothing runs.
      Lav script=this.LoadScript(b,this.fileExpression.X(b));
      if(!(script==null))
      {
         {
            // Depth guard on the stack b.bmq.r: when s() returns 200 the push proceeds, and at 201
            // it throws, which stops unbounded mutual includes.
            if(b.bmq.r.s()>200)
            {
               {
                  throw new LaU("rsb:include","Unable to include file because scripts circular references.",this.element);
               }
            }
   
            b.bmq.r.X(script);
            try
            {
               {
                  script.EV(b);
               }
            }
            finally
            {
               {
                  // The pop is in finally, so the stack stays balanced when the included script
                  // throws; the exception itself still propagates.
                  b.bmq.r.i();
               }
            }
         }
      }
   
   }
   /// <summary>
   /// Returns the 'language' attribute as given, or null when it was absent.
   /// </summary>
   public System.String v()
   {
      System.String result=this.language;
      return result;
   }
   public System.String U()
   {
      // Resolves the unevaluated file text against the element's base with a null context.
      // fileExpression must be non-null here, which the constructor ensures only when language is
      // set.
      System.String path=Lev.s(null,this.element.cfk.I,this.fileExpression.ToString());
      if(this.cache.ContainsKey(path))
      {
         {
            return (System.String)this.cache.a(path);
         }
      }
   
      System.String content=null;
      try
      {
         {
            // Only Law is converted to LaU; other exceptions from Lev.a propagate unchanged. A
            // failed read is not cached, so the next call retries.
            content=Lev.a(null,path);
         }
      }
      catch(Law ex)
      {
         {
            throw new LaU("rsb:include","Unable to read the file specified in include." + LOe.f(ex),this.element);
         }
      }
   
      // The first successful read is kept for the handler's lifetime; later changes to the file
      // are not seen by U.
      this.cache.j(path,content);
      return content;
   }
   private Lav LoadScript(LHM  b,System.String c)
   {
      try
      {
         {
            // The key is the file text before any '~' or base-path resolution. Two calls with the
            // same text therefore share one template, even if they would resolve differently.
            System.String cacheKey=c;
            if(this.cache.ContainsKey(cacheKey))
            {
               return ((LgN)this.cache.a(cacheKey)).blw;
            }
   
            if(!(c==null||c.Equals("")))
            {
               {
                  System.String  basePath=this.element.cfk.I;
                  LgN template=null;
                  if(c.IndexOf('~')!=-1)
                  {
                     {
                        c=Lev.M(b,c);
                     }
                  }
                  else
                  {
                     {
                        if(basePath!=null)
                        {
                           {
                              c=Lev.s(b,basePath,c);
                           }
                        }
   
                     }
                  }
   
                  System.String fullPath=c;
                  // The template's base is taken from the resolved path via Lev.c, unless
                  // resolvelocal asks for the including element's base, which may be null.
                  System.String  scriptBase=Lev.c(c);
                  if(this.resolveLocal)
                  {
                     {
                        scriptBase=basePath;
                     }
                  }
   
                  template=new LgN(fullPath,scriptBase);
                  // B is called before linking; then the element and the template's L are
                  // connected in both directions with M and B.
                  template.B();
                  this.element.M(template.L);
                  template.L.B(this.element);
                  if(!(template==null))
                  {
                     {
                        // Only successfully built templates are cached, and the script handed back
                        // is the template's blw.
                        this.cache.j(cacheKey,template);
                        return template.blw;
                     }
                  }
   
               }
            }
   
         }
      }
      catch(System.Exception ex)
      {
         {
            // Any exception here, including an LaU from parsing, is wrapped again with the file
            // text c, which may already be resolved.
            throw new LaU("rsb:include","Could not include file " + c + ". " + LOe.f(ex),this.element);
         }
      }
   
      // Reached only for a null or empty name, which EV treats as nothing to run.
      return null;
   }
   }
   }
