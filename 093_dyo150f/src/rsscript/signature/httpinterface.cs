using System;
using System.Reflection;
using rsscript;
using rsscript.comm;      
using rsscript.protocol;
namespace rsscript.signature {
//
// Resolves a method from the script classes first and then
// from the core library.
//
internal sealed class HTTPLibLoader : SHF {
  private SHu mscoreLibrary;
  private vc mscoreLoader;

  public HTTPLibLoader(SHu cLibrary, vc cScriptResolver) {
    mscoreLibrary = cLibrary;
    mscoreLoader = cScriptResolver;
  }

  public void pW(string location, string lib, string prefix) {
  }

  public SHX hO(string mthd, int args) {
    System.Type scriptCls;
    if (mscoreLoader != null) {
      scriptCls = mscoreLoader.ad(mthd.ToUpper());
      if (scriptCls != null) {
        SHX impl = new SHX();
        impl.l = scriptCls;
        return impl;
      }
    }
    return mscoreLibrary.hL(mthd, args);
  }
}

//
// A Class Able to resolve other (classs) libraries loaded via RSB
//
internal sealed class SHD : SHF {
  private SbO libraries = new SbO();
  private SbO libraryNames = new SbO();
  private SHu mscoreLibrary;
  private SHF mshttpLib;

  public SHD(SHF mshttp, SHu nsLib) {
    libraryNames = new SbO();
    mshttpLib = mshttp;
    mscoreLibrary = nsLib;
  }

  public void pW(string location, string lib, string prefix) {
    //
    // Only libraries known to the library manager can be loaded by location.
    SHu ksp = mscoreLibrary.NV(location);
    if (ksp == null) {
      throw new Srj("rsb:import", "Could not find the library '" + location + "'.");
    }
    libraries.Add(ksp);
    if (prefix == null) {
      prefix = "";
    }
    if (!Stg.l(lib)) {
      libraryNames.Add(new SHD.EI(prefix, lib, ksp));
    }
  }

  //
  // Search the loaded libraries in the order they were imported.
  private SHX findMethod(string mthds, int args) {
    for (int n = 0 ; n < libraries.w() ; n++) {
      SHu md = (SHu)libraries.n(n);
      SHX mtd = md.hL(mthds, args);
      if (mtd != null) {
        return mtd;
      }
    }
    return null;
  }

  //
  // Retrive a method by name and args.
  public SHX hO(string name, int args) {
    SHX m = null;
    String library = "";
    String method = name;
    int dot = name.IndexOf('.');
    if (dot > 0) {
      library = Sun.n(name, 0, dot);
      method = Sun.E(name, dot + 1);
    }
    if (library != null) {
      m = getLibraryMethod(library, method, args);
    }
    if (m == null) {
      m = findMethod(name, args);
    }
    if (m == null) {
      m = mshttpLib.hO(name, args);
    }
    return m;
  }

  //
  // Internal class used to store the qualified name with the actual library
  internal sealed class EI {
    public SHu libraryDelegator;
    public string prefix;
    public string name;

    public EI(String cPrefix, String cName,
                         SHu cLibraryDelegator) {
      this.name = cName;
      this.prefix = cPrefix;
      this.libraryDelegator = cLibraryDelegator;
    }
  }

  private SHX getLibraryMethod(string library, string method, int nArgs) {
    for (int n = libraryNames.w() - 1 ; n >= 0 ; n--) {
      SHD.EI mtdLib = (SHD.EI)libraryNames.n(n);
      bool matched = mtdLib.prefix.Equals(library);
      if (matched) {
        string mthd = mtdLib.name + "." + method;
        SHX mtd = mtdLib.libraryDelegator.hL(mthd, nArgs);
        if (mtd != null) {
          return mtd;
        }
      }
    }
    return null;
  }
}

//
// A resolved method implementation. Looks up and caches the
// methods of the implementing class by name and argument count.
//
internal sealed class SHX {
  public System.Type l;
  public string E;
  public string P;
  private SuK methodCache = null;

  public SHX() {
  }

  public MethodInfo o(string name, string[] args) {
    if (methodCache == null) {
      methodCache = new SuK();
    }
    if (l == null) {
      return null;
    }
    string key = name + ":" + args.Length;
    if (methodCache.ContainsKey(key)) {
      return (MethodInfo)methodCache.o(key);
    }
    MethodInfo[] methods = l.GetMethods();
    for (int n = 0 ; n < methods.Length ; n++) {
      MethodInfo mtd = methods[n];
      if (mtd.Name.Equals(name)) {
        ParameterInfo[] pars = mtd.GetParameters();
        if (pars.Length == args.Length ||
            (pars.Length == args.Length + 1 && pars[0].ParameterType == typeof(SrM))) {
          methodCache.u(key, mtd);
          return mtd;
        }
      }
    }
    return null;
  }
}

}
