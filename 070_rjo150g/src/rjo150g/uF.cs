/*
 * Declares a sealed subclass whose constructor hands its integer code and message unchanged to the
 * base constructor.
 */
using System.Management;


namespace rjo150g
{
    internal sealed class uF : DZ
    {
        public uF(int code, string message) : base(code, message)
        {

        }
    }
}
