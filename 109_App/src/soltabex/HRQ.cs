/*
 * Subclass of HRL that adds no members; its constructor passes an int and a string straight to
 * HRL.
 */
namespace soltabex
{
    class HRQ : HRL
    {
        public HRQ(int c, string d) : base(c, d) { }
    }
}
