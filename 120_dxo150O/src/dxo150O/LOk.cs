/*
 * Creates and prepares engines. The constructor builds the container, handler and context that
 * every engine made by M gets, and M builds a LOW, applies settings read from the map directory
 * and wraps the engine in an LVk. V and b then fill that engine's _input, from form data or from
 * another source, run li, and set I.B and the rss:link meta entry. P releases the container.
 * Static members keep index-based tables of module types and identifiers.
 */
using cs;
using csexceptions;
using System;
using System.Collections;
using System.Collections.Generic;

namespace dxo150O {
internal sealed class LOk {
  private static LGY moduleTypes = new LGY();
  public static bool y = false;
  private static LGY identLists = new LGY();
  private static LGY idents = new LGY();
  public static string bkj = ".NET";

 
  
  private static void PrepareEngine(LOW eng) {
    LVs variable = eng.g();
    string s = LDC.s(variable);
    LVs meta = eng.J("_meta");
    meta.vT("rss:link", LDC.V() + "?@html");
    eng.I.B = s;    
  }




  private string mapDirectory = null;
  private string category = null;
  private LOT handler = null;
  private LGD container = null;
  private string serialNumber = "INVALID_UNDEFINED_SNO";
  private int counter = 0;
  private LCr context = null;
  private sx logger = null;
  
  public LOk(string mapdir, string cat) {
  
    // A null map directory is stored as an empty string, so w and LBG never receive null.
    if(mapdir==null) {
      mapDirectory = "";
    }
    else {
      mapDirectory = mapdir;
    }
    
    category=cat;    
    container = new LGD(this);
    handler = new LOT(container);
    context = new LBD(category, handler);
  }
  
  public LCr N() {
    LCr returnItem = context;
    return returnItem;
  }
  
  public string w() {
    string returnItem = mapDirectory;
    return returnItem;
  }
  
  public LOT g() {
    LOT returnItem = handler;
    return returnItem;
  }
  
  public LGD Y() {
    LGD returnItem = container;
    return returnItem;
  }
  
  /// <summary>
  /// Clears all of _input, then copies each form entry. A string value is set once, an
  /// IEnumerable&lt;string&gt; value adds every element under the name with # appended, and values
  /// of other types are skipped. A name for which LDC.Fc returns null is first converted by LmJ.jE.
  /// </summary>
  public void V(LVW e, Hashtable form) {
    LOW eng = ((LVk) e).A();
    LVs inputVec = eng.J("_input");
    inputVec.nu("*");
    if(form!=null) {

      for(IEnumerator mapkeys = form.Keys.GetEnumerator();mapkeys.MoveNext();) {
        string cd = (string) mapkeys.Current;
        string rsbprop = cd;
        if(LDC.Fc(cd) == null)
        {
          rsbprop = LmJ.jE(cd);
        }
        object @object = form[cd];
        if(@object is string) {
          inputVec.vS(rsbprop, (string) @object);
        }
        else {
          if(@object is IEnumerable<string>) {
            for(IEnumerator<string> values = ((IEnumerable<string>) @object).GetEnumerator();values.MoveNext();) {
              string Value = values.Current;
              inputVec.vS(rsbprop + "#", Value);
            }
          }
        }
      }
    }
    eng.li();
    PrepareEngine(eng);
  }
  
  public void b(LVW e, LOJ r) {
    LOW eng = ((LVk) e).A();
    LVs inputVec = eng.J("_input");
    inputVec.nu("*");    
    LVs src = ((LOE) r).E();
    inputVec.vq(src, false);
    eng.li();
    PrepareEngine(eng);
  }
  
  public LVW M(LCY conn, LxZ @in, LxZ @out) {
    LOW eng = null;
    eng = new LOW(this, conn, @in, @out);
    
    LfA licence = LBO.N();
    if(licence != null) licence.f();
    bool stomap = true;
    eng.I.V=category;

    if(stomap) {
      LBG st = new LBG(mapDirectory);      
      string prop = st.O("proxy_server");
      if( prop !=null) eng.I.D = prop;
      prop = st.O("proxy_port");
      if( prop !=null) eng.I.H = prop;
      prop = st.O("proxy_user");
      if( prop !=null) eng.I.a = prop;
      prop = st.O("proxy_password");
      if( prop !=null) eng.I.g = prop;
      prop = st.O("proxy_ssl");
      if( prop !=null) eng.I.U = prop;
      prop = st.O("");
      if(prop != null) eng.I.J = prop;
      prop = st.O("proxy_auto");
      if( prop !=null) eng.I.K = prop;
      prop = st.O("logoperation");
      if(prop!=null) eng.I.S = prop;      
    }
    
    eng.I.R = mapDirectory;
    eng.I.w = serialNumber;
    LVW returnValue = new LVk(eng);
    return returnValue;
  }
  
  /// <summary>
  /// After this call the container and handler are null, so g and Y return null. The finalizer also
  /// calls it and ignores any exception.
  /// </summary>
  public void P() {
    if(container!=null) container.x();
    container = null;
    handler = null;
  }
  ~LOk() { 
    try {
      this.P();
    }catch(Exception e) {}
  }
  

  public sx E() {
    sx returnItem = logger;
    return returnItem;
  }


  public void L(sx log) {
    logger = log;
  }

  /// <summary>
  /// Returns the index of the last registered module type whose runtime type equals obj's, or -1 if
  /// there is none. P maps -1 to null and an empty slot to an empty array.
  /// </summary>
  public static int x(UZ obj) {
    int i = -1;
  
    for(int num=0;num<moduleTypes.R();num++) {
      UZ t = (UZ) moduleTypes.i(num);
      if(obj.GetType()== t.GetType()) {
        i = num;
      }
    }
  
    int returnValue = i;
    return returnValue;
  }
  
  public static LOJ[] P(int pos) {
  
    LOJ[] returnValue = null;
    
    if(pos != -1) {
      returnValue = (LOJ[]) identLists.i(pos);
      if(returnValue == null) {
        returnValue = new LOJ[0];
      }
    }
    
    LOJ[] returnValue_2 = returnValue;
    return returnValue_2;
  }
  
  public static void c(LOJ ident, int pos) {    
    idents.L(pos,ident);
  }
}
}
