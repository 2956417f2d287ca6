using System;
using System.Security.Cryptography.X509Certificates;
using System.Net.Security;
using System.Net.Sockets;

namespace ck150y {
  class LDL : LDY { public LDL(Int32 a, String b) : base(a, b) {}}
  class LDs : LDY {
    
    
    /// <summary>
    /// One array shared by every LDs instance rather than held per object; it stays null until
    /// something assigns it.
    /// </summary>
    internal static Byte[] bn;
    
    public LDs() : base(0) {}
    public LDs(Int32 a, String b) : base(a, b) {}
    public LDs(String a) : base(a) {}
  }
}
