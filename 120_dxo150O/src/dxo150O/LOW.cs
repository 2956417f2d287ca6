/*
 * Holds the state of one engine run: a named item table (b), stacks of input, output, meta and
 * controller vectors, the output target I, and the streams bkg and bki. The constructor registers
 * the built-in items and pushes the starting vectors. After that, modules are run through V or d.
 * Both go through Execute, which pushes any supplied vectors before the module runs and takes them
 * off again afterwards. li reads "@" options from _input to choose the output format, and F builds
 * a child engine that receives this engine's v table.
 */
using cs;
using csemailer;
using System;

namespace dxo150O {
internal sealed class LOW {
  /// <summary>
  /// Set once by the constructor. It supplies bkh, u and X, and InitContext also reads its logger
  /// through E().
  /// </summary>
  private LOk manager = null;
  internal LGA r = new LGA();
  internal LDW bjz = null;
  /// <summary>
  /// Stacks filled by Z, VO, Vc and Vl and read through Q, g, V and Z(). Execute depends on every
  /// push being matched by the removal calls lj, ll, lM and lE.
  /// </summary>
  private LNx controllers;
  private LNx inputs;
  /// <summary>
  /// Item table keyed by item name. J, M, F, s and P all reach it through b().
  /// </summary>
  internal LGA bkb;
  internal string L = "\n";
  public LDm I = new LDm();
  internal LCr u;
  private LNx metas;
  /// <summary>
  /// Attribute table filled by O and emptied by V(LDP), keyed by LDC.h of the attribute's s. F
  /// hands it to child engines.
  /// </summary>
  internal LGA v = new LGA();
  internal int T = 0;
  internal bool bkd = false;
  private LNx outputs;
  internal LBY q;
  /// <summary>
  /// Starts with one null entry, added in the constructor. V(string, ...) passes K.c() to LDC.A
  /// when it resolves a resource type.
  /// </summary>
  internal LNx K;
  internal bool bkf = false;
  /// <summary>
  /// Taken from the constructor's third argument. LOG writes response bytes and error text to it.
  /// </summary>
  public LxZ bkg = null;
  public LOT bkh = null;
  internal string p = "";
  /// <summary>
  /// Taken from the constructor's fourth argument through VN, and returned by U and lW.
  /// </summary>
  internal LxZ bki = null;
  internal LGD X = null;
  internal LGA C = new LGA();
  
  
  public LOW(LOk mgr, LxN mapc, LxZ insrc, LxZ osrc) {
    manager = mgr;
    bkh = mgr.g();
    u = mgr.N();
    X = mgr.Y();
    q = new LBY();
    VN(osrc);
    bkg = insrc;
    
    bkb = new LGA();
    
    inputs = new LNx();
    outputs = new LNx();
    metas = new LNx();
    controllers = new LNx();
    K = new LNx();
    K.R(null);
    
    //input vector
    LVs inputVec = J("_input");
    b().g("_input", inputVec);
    
    LVs metaVec = J("_meta");
    
    LVs outputVec = J("_output");
    // _output is filled from _input through Hz and then placed on both the input and the output
    // stack. So the input stack starts with _output, not _input, while _meta goes onto the meta
    // stack.
    outputVec.Hz(inputVec);
    b().g("_output", outputVec);
    this.VO(outputVec);
    Vl(outputVec);
    Vc(metaVec);
    
    // mapc becomes the first controller, the one that Y and VP read from position 0.
    controllers.R(mapc);
    
    LVs var;
    // These built-in items have names starting with '_'. M refuses to create such names and P
    // refuses to remove them, so neither method can replace or delete these items.
    var = new LCG(this);
    b().g("_",var);
    
    LfA lfa = LBO.N();
    
    LfV lev;
    lev = new LfV(this);
    b().g(LfV.K, lev);
    LVP lvp;
    lvp = new LVP(this);
    b().g("_about", lvp);
    Lff lct;
    lct = new Lff(this);
    b().g("_context", lct);
    Lfx lr;
    lr = new Lfx(this);
    b().g(Lfx.p, lr);
    LfO lr_2;
    lr_2 = new LfO(this);
    b().g("_rsb", lr_2);
    if(true) {
      // Runs last because it needs both u and the manager, which are set at the top of the
      // constructor.
      InitContext();
    }
  }

 
  /// <summary>
  /// Stores the attribute under LDC.h of attr.s. V(LDP) removes it under the same key, so both
  /// methods must compute the key the same way.
  /// </summary>
  public void O(LDP attr) {
    v.g(LDC.h(attr.s), attr);
  }


  public void V(LDP attr) {
    if (v.x(LDC.h(attr.s)) != null)
      v.c(LDC.h(attr.s));
  }
  
 
  /// <summary>
  /// Resolves the module for resourceType through LDC.A, using the current entry of K, and runs it
  /// through Execute.
  /// </summary>
  public void V(string resourceType, LVs inputVec, LxN nat, LVs outVec, LVs metaVec) {
    LxT uz;
    uz = LDC.A(this, (string) K.c(),resourceType);
    Execute(uz, inputVec, nat, outVec, metaVec, resourceType);
  }
  
  /// <summary>
  /// Runs an already loaded module by wrapping it in LOA. The resource type passed on is derived
  /// from the module by LDC.x.
  /// </summary>
  public void d(UZ tmod, LVs inputVec, LxN nat, LVs outVec, LVs metaVec) {
    LxT uz = new LOA(tmod);
    Execute(uz, inputVec, nat, outVec, metaVec, LDC.x(tmod));
  }
  
  /// <summary>
  /// A null vector is neither pushed nor removed, so a caller can replace only some of the input,
  /// output, meta and controller entries and keep the others. The finally block removes exactly
  /// what was pushed, even when vm throws, so the caller sees its stacks as they were.
  /// </summary>
  private void Execute(LxT uz, LVs inputVec, LxN nat, LVs outVec, LVs metaVec, string resourceType) {
    try {
      if (inputVec != null) {
        VO(inputVec);
      }
      if (outVec != null) {
        Vl(outVec);
      }
      if (metaVec != null) {
        Vc(metaVec);
      }
      if (nat != null) {
        Z(nat);
      }
      // Only the first resource type run on this engine is recorded in I.L. Later and nested runs
      // leave it unchanged.
      if (! (I.L != null)) {
        I.L = resourceType;
      }
      uz.vm(this, true);
    }
    finally {
      if(inputVec!=null) ll();
      if(outVec!=null) lE();
      if(metaVec!=null) lM();
      if(nat!=null) lj();
    }
  }

  /// <summary>
  /// Returns a new vector that is not registered in the item table. Use M(string) to get a named
  /// item.
  /// </summary>
  public LVs M() {
    LVs variable = new LVs();
    return variable;
  }



  /// <summary>
  /// Builds the context that is stored in I.bew and returned by O(): an LCx over u and the
  /// manager's logger, wrapped by an LCV that also gets u.
  /// </summary>
  private void InitContext() {
    LCD ex = new LCx(u, manager.E());
    LCD eti = new LCV(ex, u);
    
    I.bew = eti;
    
      
  }
  
  /// <summary>
  /// Removes a user item by its LDC.Fx-normalized name and clears the item's bik. Reserved names
  /// starting with '_' are skipped, an absent item is a no-op, and a CodedException thrown while
  /// normalizing is ignored.
  /// </summary>
  public void P(string itemName) {
    try {
      string name = LDC.Fx(itemName);
      if (name[0] == '_') {
        return;
      }
      LVs item = (LVs) b().x(name);
      if (item != null) {
        b().c(name);
        item.bik="";
      }
    }
    catch (CodedException e) {}
  }

  public void i() {
    // Delegates to bjz.K only when bjz has been set. LON.Hl calls this before setting T.
    if(bjz!=null) bjz.K(this);
  }


  /// <summary>
  /// Reads the controller at position 0, which was set by the constructor or Vw. Q() instead reads
  /// controllers.c(), so the two can differ once Execute or Z has added controllers.
  /// </summary>
  public LxN Y() {
    LxN nat = (LxN) controllers.L(0);
    return nat;
  }


  public LVs R() {
    LVs x = (LVs)metas.L(0);
    return x;
  }


  public LGA b() {
    LGA returnItem = bkb;
    return returnItem;
  }


  /// <summary>
  /// c, w, g and Y(string) all hand the identifier and this engine to q, the LBY created in the
  /// constructor.
  /// </summary>
  public LDZ c(string identifier) {
    LDZ returnItem = q.t(identifier, this);
    return returnItem;
  }


  public PU w(string identifier) {
    PU returnItem = q.c(identifier, this);
    return returnItem;
  }


  /// <summary>
  /// Calls a static method found by q.N through reflection, passing string arguments. If the method
  /// has exactly one more parameter than there are arguments, an LVk wrapping this engine goes
  /// first. For example, two strings and a three-parameter method give the call [LVk, p0, p1]. Any
  /// other parameter count leaves the result null. Every exception, including one thrown inside the
  /// invoked method, is reported as rsb:invoke_function.
  /// </summary>
  public object b( string className, string functionName, string[] paramList) {
    
    object retValue = null;
    try {
    
      System.Reflection.MethodInfo  method = q.N(className, functionName, paramList, this);
      System.Reflection.ParameterInfo[]  parmList = method.GetParameters();
      
      if( parmList.Length == paramList.Length)
      {
        retValue = method.Invoke(null, paramList);
      }
      else if( parmList.Length == paramList.Length + 1 )
      {
        object[] parmObjList = new object[parmList.Length];
        parmObjList[0]=new LVk(this);

        // Copies the strings into positions 1 onward, leaving position 0 for the engine wrapper.
        LGW.j(paramList,0,parmObjList,1,paramList.Length);
        
        retValue = method.Invoke(null, parmObjList);
      }
    
    }catch(Exception e) { 
      throw new CodedException("rsb:invoke_function", "The function '" + className + "." + functionName + "' could not be found. The error was: " + LkV.U(e));
    }
    
    return retValue;
  }
  
  public LVs N(string itemName) {
    LVs returnItem = F(itemName);
    return returnItem;
  }
  
  /// <summary>
  /// Gets or creates a named item. The name is normalized by LDC.Fx, and an existing item is
  /// returned even if its name is reserved. Only creating a new name that starts with '_' is
  /// rejected. A created item is registered and its bik is set to the normalized name.
  /// </summary>
  public LVs M(string itemName) {
    string iName = LDC.Fx(itemName);
   
    LVs r = (LVs) b().x(iName);
    if(r==null) {
      if(iName[0]=='_') {
        throw new CodedException("rsb:create_item", "Item names starting with the character '_' are reserved for internal items." +
                      "Such items cannot be created.");
      }
      r = new LVs();
      b().g(iName, r);
      r.bik=iName;
    }
    return r;
  }
  
  /// <summary>
  /// Works like M(string) but uses the name exactly as given, with no normalization and no
  /// reserved-name check. The engine uses it for its own underscore items such as _input and _meta.
  /// </summary>
  public LVs J(string itemName) {
    LVs r = (LVs) b().x(itemName);
    if (r == null) {
      r = new LVs();
      b().g(itemName, r);
      r.bik=itemName;
        
    }
    return r;
  }


  public LxD g(string identifier) {
    LxD returnItem = q.w(identifier, this);
    return returnItem;
  }
  
  /// <summary>
  /// Looks up the normalized name. It returns null both for an unknown item and when LDC.Fx throws
  /// a CodedException. s, below, looks up the raw name without normalizing it.
  /// </summary>
  public LVs F(string itemName) {
    try {
      string name = LDC.Fx(itemName);
      return (LVs)  b().x(name);
      
    }catch (CodedException e) {return null;}
  }


  public LVs s(string itemName) {
    LVs i = (LVs) b().x(itemName);
    return i;
  }


  public LCD O() {
    LCD contextShell = I.bew;
    return contextShell;
  }


  public UZ Y(string identifier) {
    UZ returnItem = q.x(identifier, this);
    return returnItem;
  }


  public LxZ U() {
    LxZ returnItem = lW();
    return returnItem;
  }
  
  /// <summary>
  /// Finds an unused item name by appending 1, 2, 3 and so on to prefix, while holding a lock on
  /// this engine. A null or empty prefix becomes _default. Example: if _default1 exists and
  /// _default2 does not, Q("") returns _default2. The name is only checked with s, the raw lookup,
  /// and is not created.
  /// </summary>
  public string Q(string prefix) {
    if(prefix == null || prefix.Equals(""))
      prefix = "_default";
    bool lockTaken = false;
    LOW eng = null;
    try
    {
      System.Threading.Monitor.Enter(eng=this, ref lockTaken);
      int count = 1;
      string name;
      do {
        name = prefix + (count++);
      }
      while( s(name) != null );

      string returnValue = name;
      return returnValue;
    
    }
    finally
    {
      if (lockTaken)
      {
        System.Threading.Monitor.Exit(eng);
      }
    }    
  }

  /// <summary>
  /// Creates a child engine with its own item table, stacks and target I, built from the same
  /// manager. It is then given this engine's v attribute table.
  /// </summary>
  public LOW F(LxN nat, LxZ input, LxZ output) {
    LOW sec = new LOW(manager, nat, input, output);
    //set the parent variables
    sec.v = this.v;
    
    LOW returnValue = sec;
    return returnValue;
  }


  /// <summary>
  /// Returns a new service object on each call for the four known names. Any other name, and null,
  /// gives null.
  /// </summary>
  public object E(string serviceName) {
    object returnItem;
    if(serviceName==null) {
      returnItem=null;
    }
    else {
      if( serviceName.Equals("file.service")) {
        returnItem = new LDh(this);
      }
      else {
        if( serviceName.Equals("language.service")) {
          returnItem = new Lxf(this);
        }
        else {
          if( serviceName.Equals("log.service")) {
            returnItem = new LxC(this);
          }
          else {
            if( serviceName.Equals("event.service")) {
              returnItem = new LDE(this);
            }
            else {
              returnItem=null;
            }
          }
        }
      }
    }
    return returnItem;
  }


  public LxN Q() {
    LxN nat = (LxN) controllers.c();
    return nat;
  }


  public LVs g() {
    LVs inputVec = (LVs) inputs.c();
    return inputVec;
  }


  public LVs V() {
    LVs metaVec = (LVs) metas.c();
    return metaVec;
  }


  public LVs Z() {
    LVs x = (LVs) outputs.c();
    return x;
  }


  /// <summary>
  /// lj, ll, lM and lE return the result of V() on their stack and turn any exception into null.
  /// Execute calls them in its finally block to undo its pushes.
  /// </summary>
  public LxN lj() {
    LxN returnItem;
    try {
    returnItem = (LxN) controllers.V();
    }catch(Exception e) {returnItem=null;}
    return returnItem;
  }


  public LVs ll() {
    LVs returnItem;
    try {
    returnItem = (LVs) inputs.V();
    }catch(Exception e) {returnItem=null;}
    return returnItem;
  }


  public LVs lM() {
    
    LVs returnItem;
    try {
    returnItem = (LVs) metas.V();
    }catch(Exception e) {returnItem=null;}
    return returnItem;
  }


  public LVs lE() {
    LVs returnItem;
    try {
      returnItem = (LVs) outputs.V();
    }catch(Exception e) {returnItem=null;}
    return returnItem;
  }


  /// <summary>
  /// Turns "@" properties of _input into output settings on I: mostly the format I.Q, the mode I.i,
  /// and extra format options applied through LDC.Q. Each property's first value is read into val.
  /// Properties that do not start with "@" are left untouched.
  /// </summary>
  public void li() {
    
    LVs inputVec = J("_input");
    // The current meta vector. Only the @x-http-method branch uses it.
    LVs metaVec = this.V();
    LGY inputProps = inputVec.A("*");
    bool formatFound = false;
    
    for(int i=0;i<inputProps.R();i++) {
      string inputProp = (string) inputProps.c(i);
      string val = (string) inputVec.vy( inputProp, true).c(0);
      
      //swallow target intent protocol @attributes
      if(inputProp.StartsWith("@")) {        
        // @format is rewritten to "@" plus its value, so @format=json is handled exactly like
        // @json. formatFound lets an unknown format value reach the fallback that copies val into
        // I.Q.
        if(inputProp.Equals("@format")) {
          formatFound=true;
          inputProp = "@" + val;
        }
        
        if(inputProp.Equals("@html")) {
          I.Q = "html";        
        }
        else {
          // The -x variants choose the same format as their plain forms and also apply the
          // ex_non_rss option through LDC.Q.
          if(inputProp.Equals("@html-x")) {
            I.Q = "html";
            LDC.Q("ex_non_rss", I);
          }
          else {
            if(inputProp.Equals("@info")) {
              I.i = "info";
            }
            else {
              if(inputProp.Equals("@x-http-method")) {
                // The method override applies only when the value read by vX is null or matches
                // post or get according to LNG.b. The new method is stored lower-cased under
                // data:httpmethod.
                string resHttpMethodDatum = metaVec.vX("",false);
                if( resHttpMethodDatum ==null || LNG.b(resHttpMethodDatum,"post") || LNG.b(resHttpMethodDatum,"get"))
                  metaVec.vT("data:httpmethod",val.ToLower());
              }
              else {
                if(inputProp.Equals("@odata")) {
                  I.Q = "odata";            
                }
                else {
                  if(inputProp.Equals("@odataj")) {
                    I.Q="odata_json";
                  }
                  else {
                    if(inputProp.Equals("@infoxml")) {
                      I.Q= "infoxml";
                      I.i="info";
                    }
                    else {
                      if(inputProp.Equals("@json")) {
                        I.Q = "json";
                      }
                      else {
                        if(inputProp.Equals("@json-x")) {
                          I.Q = "json";
                          LDC.Q("ex_non_rss", I);
                        }
                        else {
                          // The callback name is val if LDC.P accepts it, otherwise the first
                          // value of the callback input, otherwise the first value of the jsonp
                          // input. If LDC.P accepts none of these, the name is jsonpResponse.
                          if(inputProp.Equals("@jsonp") || inputProp.Equals("@callback")) {
                            I.Q = "jsonp";

                            {
                              if(LDC.P(val)==false) {
                                LGY opInputVec = inputVec.vy("callback", true);
                                if(opInputVec!=null) {
                                  val = (string) opInputVec.c(0); 
                                }
                              }
                            }
                            
                            {
                              if(LDC.P(val)==false) {
                                LGY opInputVec = inputVec.vy("jsonp", true);
                                if(opInputVec!=null) {
                                  val = (string) opInputVec.c(0);
                                }
                              }
                            }    
                              
                            if(LDC.P(val)==false) {
                              val="jsonpResponse";
                            }
                            
                            I.X = val;
                          }
                          else {
                            if(inputProp.Equals("@rss")) {
                              I.Q = "rss";
                            }
                            else {
                              if(inputProp.Equals("@csv")) {
                                I.Q = "csv";              
                              }
                              else {
                                if(inputProp.Equals("@console")) {
                                  I.Q = "console";
                                }
                                else {
                                  if(inputProp.Equals("@csv-x")) {
                                    I.Q = "csv";
                                    LDC.Q("ex_non_rss", I);
                                  }
                                  else {
                                    if(inputProp.Equals("@tsv")) {
                                      I.Q = "tsv";              
                                    }
                                    else {
                                      if(inputProp.Equals("@tsv-x")) {
                                        I.Q = "tsv";
                                        LDC.Q("ex_non_rss", I);
                                      }
                                      else {
                                        if(inputProp.Equals("@ctable")) {
                                          I.E = true;
                                        }
                                        else {
                                          if(inputProp.Equals("@infocon")) {
                                            I.i="info";
                                            I.Q="infocon";
                                          }
                                          else {
                                            // @igoogle=info produces gadget info output. Any other
                                            // value only sets I.bez.
                                            if(inputProp.Equals("@igoogle")) {
                                              if(val.Equals("info")) {
                                                I.i = "info";
                                                I.Q="googlegadgetinfo";
                                              }
                                              else {
                                                I.bez = true;
                                              }                              
                                            }
                                            else {
                                              if(inputProp.Equals("@xls")) {
                                                I.Q = "iqy";
                                                I.i = "info";
                                              }
                                              else {
                                                if(inputProp.Equals("@xls-x")) {
                                                  I.Q = "iqy";
                                                  I.i = "info";
                                                  LDC.Q("ex_non_rss", I);
                                                }
                                                else {
                                                  if(inputProp.Equals("@atom")) {
                                                    I.Q="atom";
                                                  }
                                                  else {
                                                    if(inputProp.Equals("@csize")) {
                                                      I.F=val;
                                                    }
                                                    else {
                                                      if(inputProp.Equals("@soap")) {
                                                        I.Q = "soap";
                                                      }
                                                      else {
                                                        if(inputProp.Equals("@fmtoptions")) {
                                                          LDC.Q(val, I);
                                                        }
                                                        else {
                                                          if(inputProp.Equals("@wsdl")) {
                                                            I.i = "info";
                                                            I.Q = "wsdl";
                                                          }
                                                          else {
                                                            // These prefix tests come after the exact @odata and
                                                            // @odataj matches, so only other names such as
                                                            // @odatax reach them, and all of those mean odata.
                                                            if(inputProp.StartsWith("@odata")) {
                                                              I.Q = "odata";
                                                            }
                                                            else {
                                                              if(inputProp.StartsWith("@dsdefault")) {
                                                                I.Q = "dsdefault";
                                                              }
                                                              else {
                                                                if(inputProp.Equals("@phone")) {
                                                                  I.Q="phone";
                                                                }
                                                                else {
                                                                  if(inputProp.Equals("@phoneinfo")) {
                                                                    I.Q = "phoneinfo";
                                                                    I.i="info";
                                                                  }
                                                                  else {
                                                                    if(inputProp.Equals("@" + LDO.B)) {
                                                                      I.bfc = val;
                                                                    }
                                                                    else {
                                                                      // Reached only by a name that matched nothing above.
                                                                      // Once any @format has been seen in this loop, such
                                                                      // a name sets I.Q to its own value.
                                                                      if(formatFound) {
                                                                        I.Q = val;
                                                                      }
                                                                      else {
                                                                        // Both @ns: and @xmlns: names go through
                                                                        // LNG.F(inputProp, 1) and are joined to val with '='
                                                                        // before LDG.F parses them; the @ns: form has "xml"
                                                                        // prepended. When parsing yields r, the pair r and U
                                                                        // is added to the input through vB.
                                                                        if(inputProp.StartsWith("@ns:")) {
                                                                          LDG prefixer = new LDG();
                                                                          prefixer.F("xml"+LNG.F(inputProp,1) + "=" + val);
                                                                          if(prefixer.r!=null) {
                                                                            inputVec.vB(prefixer.r, prefixer.U);
                                                                          }
                                                                        }
                                                                        else {
                                                                          if(inputProp.StartsWith("@xmlns:")) {
                                                                            LDG prefixer = new LDG();
                                                                            prefixer.F(LNG.F(inputProp,1) + "=" + val);
                                                                          if(prefixer.r!=null) {
                                                                            inputVec.vB(prefixer.r, prefixer.U);
                                                                          }
                                                                          }
                                                                          else {
                                                                            // Any other unrecognized @ property is set to a null
                                                                            // value list on the input vector.
                                                                            inputVec.vT(inputProp, (LGY) null);
                                                                          }
                                                                        }                
                                                                      }
                                                                    }
                                                                  }
                                                                }
                                                              }
                                                            }
                                                          }
                                                        }
                                                      }
                                                    }
                                                  }
                                                }
                                              }
                                            }
                                          }
                                        }
                                      }
                                    }
                                  }
                                }
                              }
                            }
                          }
                        }
                      }
                    }
                  }
                }
              }
            }
          }
        }
      }        
    }
  }


  /// <summary>
  /// Z, VO, Vc and Vl add to the controller, input, meta and output stacks. Each add made for one
  /// call should be matched by lj, ll, lM or lE, as Execute does.
  /// </summary>
  public void Z(LxN mapc) {
    controllers.R(mapc);
  }


  public void VO(LVs variable) {
    inputs.R(variable);
  }


  /// <summary>
  /// Reports errors to the current controller from Q. VP reports to the controller at position 0
  /// instead.
  /// </summary>
  public void VV(LVs errors) {

    LxN nat = this.Q();
    nat.Kz(this,errors);
  }


  public void VP(LVs errors) {
    LxN nat = (LxN) controllers.L(0);
    nat.Kz(this, errors);
  }


  public void Vc(LVs meta) {
    metas.R(meta);
  }


  public void Vl(LVs variable) {
    outputs.R(variable);
  }


  /// <summary>
  /// Inserts nat at position 0, the slot that Y and VP read.
  /// </summary>
  public void Vw(LxN nat) {
    controllers.J(nat, 0);
  }


  public void Va(int d) {
    this.T = d;
  }
  
  /// <summary>
  /// Sets the stream that U and lW return. The constructor passes its fourth argument here.
  /// </summary>
  public void VN(LxZ src) {
    bki = src;
  }
  
  public LxZ lW() {
    LxZ returnItem = bki;
    return returnItem;
  }

  public LDm lX() {
    LDm target = I;
    return target;
  }
}
}
