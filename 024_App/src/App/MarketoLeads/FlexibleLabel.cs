/*
 * Builds a LabelBase from a number and text, from text alone, or with no arguments, where the base
 * receives number 0.
 */
namespace App.MarketoLeads
{
    internal class FlexibleLabel : LabelBase
    {
        public FlexibleLabel() : base(0)
        {
        }

        public FlexibleLabel(int number, string text) : base(number, text)
        {
        }

        public FlexibleLabel(string text) : base(text)
        {
        }
    }
}
