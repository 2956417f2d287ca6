/*
 * Every instance shares one static JWO engine, built on first construction, and keeps its own
 * settings and level for making contexts from it. y holds the context made at construction, x
 * returns it, and c builds a fresh context on each call.
 */
using System;
using System.Collections;
using System.Reflection.Emit;
using MelmeTro;

namespace dwo240f {
  internal abstract class JPD : IDisposable {
    private static String name = null;
    internal RSBContext y = null;

    static JWO engine = null;
    static Hashtable table = new Hashtable();
    public static readonly Object A = new String(new char[1]);
    gJf settings = null;
    int level = 8;

    JAL helper = null;
    bool flag = false;

    public JPD() {
      String root = ".";
      String config = null;
      
      EnsureEngine(root, config);

      // settings is still null here, so this context gets null settings and the default level 8.
      y = engine.R(new JOu(null), (JDW)null, (JDW)null, settings, level);
    }
    
    public JPD(String root, String config, gJf settings, int level) {
      this.level = level;
      
      EnsureEngine(root, config);
      
      this.settings = settings;
      
      y = engine.R(new JOu(null), (JDW)null, (JDW)null, settings, this.level);
    }
    
    public RSBContext c(){
      RSBContext ctx = engine.R(new JOu(null), (JDW)null, (JDW)null, settings, level);
      return ctx;
    }    
    
    public RSBContext x() {
      RSBContext r = y;
      return r;
    }
    
    public static String w(){
      String r = engine == null ? "" : engine.S();
      return r;
    }
    
    public static bool X = false;
    public static bool T = false;
    public void Dispose(){
    }

    private void EnsureEngine(String root, String config) {
      // The outer null test skips locking once the engine exists. The inner test stops two threads
      // that both saw null from building two engines. Only the first caller's root and config are
      // used.
      if (engine == null) {
        bool lockTaken = false;
        String _lockObj = "v2";
        try {
          System.Threading.Monitor.Enter((Object)_lockObj, ref lockTaken);

          if (engine == null) {
            engine = new JWO(root, config);
          }
        } finally {
          if (lockTaken) {
            System.Threading.Monitor.Exit((Object)_lockObj);
          }
        }
      }
    }

    /// <summary>
    /// Loads extensions from an assembly into the context.
    /// </summary>
    /// <param name="p1"></param>
    /// <param name="classes"></param>
    internal static void n(JWW p1, fZ[] classes) {
      // The key from OZ() goes into p1.cxz.cpp and also keys a new JVq wrapping the class in
      // p1.cya.
      foreach (fZ fz in classes) {
        p1.cxz.cpp.Add(fz.OZ());
        p1.cya[fz.OZ()] = new JVq(fz);
      }
    }
  }
}
