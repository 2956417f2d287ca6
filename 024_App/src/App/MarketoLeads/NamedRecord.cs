/*
 * Sealed subclass whose only constructor passes its integer and name unchanged to the base
 * constructor.
 */
using System.Windows.Forms;

namespace App.MarketoLeads
{
    internal sealed class NamedRecord : Wf
    {
        // Methods
        public NamedRecord(int value, string name) : base(value, name)
        {
        }

    }
}
