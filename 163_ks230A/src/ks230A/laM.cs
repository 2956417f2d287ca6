using System.Runtime.CompilerServices;


namespace ks230A {
    /// <summary>
    /// Summary description for RecordLogic.
    /// </summary>
    internal class laM : lak {}
}
