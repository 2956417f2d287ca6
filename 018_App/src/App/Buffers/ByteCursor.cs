/*
 * Pairs a byte array with a mutable integer position that starts at zero.
 */
using System.Windows.Forms;

namespace App.Buffers
{
    internal sealed class ByteCursor
    {
        internal byte[] Data;
        internal int Position = 0;
    }
}
