/*
 * Allows a label to be built only from both a number and text, passing both unchanged to
 * LabelBase.
 */
namespace App.MarketoLeads
{
    internal class NumberedLabel : LabelBase
    {
        public NumberedLabel(int number, string text) : base(number, text)
        {
        }
    }
}
