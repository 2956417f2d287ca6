/*
 * Built only from a code and a text, both passed to CodedValueBase.
 */
using System.Windows.Forms;
namespace App.Drivers;
internal class CodedPair : CodedValueBase
{
    public CodedPair(int code, string text) : base(code, text)
        {
        }
}
