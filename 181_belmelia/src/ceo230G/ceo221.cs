/*
 * Declares callback signatures and two small value-pair structs inside a partial class, plus a
 * static method that returns a constant. The delegates only fix parameter and return shapes, and
 * no code here creates or invokes them, so there is no shared state or required call order.
 */
using System.Runtime.CompilerServices;

using System.Data.SqlTypes;



using System.Transactions;
using Microsoft.Win32;
using System.Management;
using System.Runtime;
using Microsoft.Win32.SafeHandles;
using System.Runtime.ConstrainedExecution;
using System.Data.Sql;

namespace ceo230G {
  internal partial class PmP {
    public delegate void yay( PmP.yyE Peps, PmP.yyq Peri, uint Pear, uint Pen);
    /// <summary>
    /// Being a struct, yaz is copied on assignment, so changing mpi on a copy leaves the original
    /// unchanged.
    /// </summary>
    public struct yaz {
      public PmP.yba k;
      public bool mpi;
    }
    public struct yya {
      public int r;
      public PmP.ybv s;
    }
    public delegate int zC( PmP.yyE Peps);
    public delegate int zE( int Pcp);
    public delegate PmP.yul zF( PmP.yul Prt);
    public delegate void zH( PmP.yag Pepv);
    public delegate void zK( object Pev);
    public delegate int zN();
    public delegate int zO( byte[] Pcp);
    public delegate int zP();
    public delegate int zR( PmP.yag Pepv);
    public delegate byte[] zS( byte[] Pcp, int Pati);
    public delegate byte[] za( int Pol);
    /// <summary>
    /// The array is passed by ref, so a target may replace the caller's array reference itself, not
    /// only edit its elements.
    /// </summary>
    public delegate void zb( ref byte[] Pcp);
    public delegate PmP.yyE zd( int Ppz, bool Pes);
    public delegate int zg( PmP.yuP Pekh, PmP.ybd Peho);
    public delegate int zi( object Pev);
    public delegate int zj( PmP.yuP Pekh, ref PmP.ybS Peks);
    public delegate void zl( PmP.yag Pepv);
    public delegate bool zm( PmP.yag Pepv);
    public delegate void zq( PmP.yag Pepv);
    /// <summary>
    /// Passing by ref lets the target overwrite the caller's yul value in place.
    /// </summary>
    public delegate void zt( ref PmP.yul Prt);
    public delegate void zu( ref int[] Pes);
    public delegate PmP.yag zv( int Pad);
    public delegate void zw( PmP.yyE Peps, int Pyd);
    public delegate bool zx( PmP.yag Pepv);
    public delegate int[] zy( int Psc);
    public delegate PmP.yyq zz( PmP.yyE Peps, uint Pez, int Pad);
  }
  internal static class Pma {
    /// <summary>
    /// The flag is fixed at false, so B always returns false.
    /// </summary>
    static public bool B() {
      bool pD2 = false;
      return pD2;
    }
  }
}
