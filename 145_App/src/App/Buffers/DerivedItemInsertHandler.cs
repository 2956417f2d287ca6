namespace App.Buffers {
    using System.Runtime.CompilerServices;

    /// <summary>
    /// Item insert handler variant.
    /// </summary>
    internal class DerivedItemInsertHandler : ItemInsertHandler {
    }
}
