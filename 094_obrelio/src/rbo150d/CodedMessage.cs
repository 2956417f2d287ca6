/*
 * Pairs an integer code with a message text by passing both unchanged to the mWb base constructor.
 */
using System.Runtime.CompilerServices;
using rbo150d;

namespace rbo150d
{
    internal class CodedMessage : mWb
    {
        public CodedMessage(int code, string message) : base(code, message) { }
    }
}
