/*
 * Declares JPJ, which only passes both constructors through to JPD and adds a few static fields of
 * its own.
 */
using System;
using System.Reflection.Emit;

using MelmeTro;

namespace dwo240f {
  internal class JPJ : dwo240f.JPD {
    public JPJ() : base() {}
    public JPJ(String root, String config, gJf settings, Int32 level) : base(root, config, settings, level) {}
    /// <summary>
    /// Ignores value and always returns null.
    /// </summary>
    static public String y(String value) {
      String R = null;
      return R;
    }

    static public String dev = "EvdeFen Provider";
    static public bool s = false;
    static public bool g = false;
    static public String I = "net";
  }
}
