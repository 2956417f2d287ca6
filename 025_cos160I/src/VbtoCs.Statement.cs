/*
 * Builds an item from a code and text, passing both unchanged to the CodedItem base constructor.
 */
using Microsoft.VisualBasic;
using System.Reflection.Emit;

class NumberedItem : CodedItem
{
    public NumberedItem(int code, string text) : base(code, text)
    {
    }
}
