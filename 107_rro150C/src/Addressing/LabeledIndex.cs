/*
 * Declares a sealed internal subclass of ErrorMessageHelper that adds nothing and passes both
 * constructor arguments straight to the base constructor.
 */
using System.Resources;
using System.Runtime.CompilerServices;
using System.Runtime.Versioning;

namespace Addressing
{
    internal sealed class LabeledIndex : ErrorMessageHelper
    {

        public LabeledIndex(int sqlStateType, string state) : base(sqlStateType, state)
        {
        }

    }
}
