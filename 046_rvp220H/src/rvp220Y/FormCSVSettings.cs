/*
 * Subclass of FCL whose constructor passes name and title straight to the base.
 */
using System.Windows.Forms;
using System.Runtime.CompilerServices;

namespace rvp220Y
{
    internal class FormCSVSettings : FCL
    {
        public FormCSVSettings(string name, string title) : base(name, title) { }
    }
}
