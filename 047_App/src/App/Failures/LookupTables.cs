/*
 * Sixteen static string-to-int dictionaries, TableA through TableP, shared process-wide and
 * assignable by any code in the assembly.
 */
namespace App.Failures {
  using System.Collections.Generic;
  using System.Windows.Forms;
  using System.Collections.Generic;

  /// <summary>
  /// The fields have no initializers, so each is null until some code assigns it, and a lookup
  /// before then throws NullReferenceException. The sealed class declares no instance members.
  /// </summary>
  internal sealed class LookupTables {
    internal static Dictionary<string,int> TableA;
    internal static Dictionary<string,int> TableB;
    internal static Dictionary<string,int> TableC;
    internal static Dictionary<string,int> TableD;
    internal static Dictionary<string,int> TableE;
    internal static Dictionary<string,int> TableF;
    internal static Dictionary<string,int> TableG;
    internal static Dictionary<string,int> TableH;
    internal static Dictionary<string,int> TableI;
    internal static Dictionary<string,int> TableJ;
    internal static Dictionary<string,int> TableK;
    internal static Dictionary<string,int> TableL;
    internal static Dictionary<string,int> TableM;
    internal static Dictionary<string,int> TableN;
    internal static Dictionary<string,int> TableO;
    internal static Dictionary<string,int> TableP;
  }
}
