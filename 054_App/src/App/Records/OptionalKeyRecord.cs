/*
 * Record buildable from an id and name, a name only, or nothing.
 */
using System.Web;
using System.Windows.Forms;

namespace App.Records
{
    internal class OptionalKeyRecord : RecordBase
    {
        /// <summary>
        /// Passes 0 as the base constructor's only argument.
        /// </summary>
        public OptionalKeyRecord() : base(0)
        {
        }

        public OptionalKeyRecord(int id, string name) : base(id, name)
        {
        }

        public OptionalKeyRecord(string name) : base(name)
        {
        }
    }
}
