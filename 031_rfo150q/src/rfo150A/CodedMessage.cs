/*
 * Declares a class whose three constructors only forward their arguments to its base class.
 */
using rfo150A;

namespace rfo150A
{
    internal class CodedMessage : aka
    {
        /// <summary>
        /// The parameterless form passes zero to the base constructor.
        /// </summary>
        public CodedMessage()
            : base(0)
        {
        }

        public CodedMessage(int b, string c)
            : base(b, c)
        {
        }

        public CodedMessage(string b)
            : base(b)
        {
        }
    }
}
