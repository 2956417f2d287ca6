/*
 * Declares two entry types whose constructors do nothing but pass a code and text to
 * CodedEntryBase.
 */
using System.Windows.Forms;

namespace App.Lookups
{
    internal class CodedEntry : CodedEntryBase
    {
        public CodedEntry(int code, string text) : base(code, text)
        {
        }
    }
    internal class DefaultCodedEntry : CodedEntryBase
    {
        /// <summary>
        /// Passes code 0 to the one-argument base constructor.
        /// </summary>
        public DefaultCodedEntry() : base(0)
        {
        }
        public DefaultCodedEntry(int code, string text) : base(code, text)
        {
        }
        public DefaultCodedEntry(string text) : base(text)
        {
        }
    }
}
