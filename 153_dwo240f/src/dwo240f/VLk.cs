/*
 * Callback with an empty FireItem, so any item fired to it is dropped.
 */
using System.Data.Common;
using System.Xml.XPath;

using dwo240f;

namespace dwo240f
{
    internal sealed class VLk : MelmeTro.RSBCallback
    {
        public void FireItem(MelmeTro.RSBItem Item)
        {
        }
    }
}
