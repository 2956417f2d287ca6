/*
 * A sealed StoreBase subtype that passes its number and name to the base and holds one static byte
 * array.
 */
using System.Diagnostics.CodeAnalysis;
using System.Runtime;
using System.Windows.Forms;
namespace AttributeFormatters
{
    internal sealed class BufferStore : StoreBase
    {
        /// <summary>
        /// All instances share this one array, which stays null until assigned.
        /// </summary>
        internal static byte[] SharedBuffer;
        public BufferStore(int number, string name) : base(number, name)
        {
        }
    }
}
