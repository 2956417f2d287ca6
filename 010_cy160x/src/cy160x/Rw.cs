/*
 * Declares a sealed subclass whose constructor passes its code and description unchanged to the
 * base constructor.
 */
namespace cy160x
{
    internal sealed class Rw : Ne
    {
        public Rw(int code, string description) : base(code, description)
        {
        }
    }
}
