/*
 * Three constructors forward a code, a text, or both to CodedValueBase, adding no state of their
 * own.
 */
using System.Windows.Forms;

using System.Security.Principal;
namespace App.Drivers;
internal class CodedLabel : CodedValueBase
{

    /// <summary>
    /// Passes the literal 0 to a single-argument base constructor.
    /// </summary>
    public CodedLabel() : base(0)
        {
        }


    public CodedLabel(int code, string text) : base(code, text)
        {
        }


    public CodedLabel(string text) : base(text)
        {
        }
}
