/*
 * Defines a subclass whose only code passes both constructor strings, unchanged and in order, to
 * its base.
 */
namespace dvo220Y
{
    internal class Jsi : Jsn
    {
        public Jsi(string tpl, string sqlRead) : base(tpl, sqlRead)
        {
        }
    }
}
