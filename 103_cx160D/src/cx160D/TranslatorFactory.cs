/*
 * Factory that OperationRegistry registers with Ny.d; each iX call returns a new
 * FunctionTranslatorProxy.
 */
using evdefen.tds;
using evdefen.util;

namespace cx160D
{
    internal sealed class TranslatorFactory : NP
    {
        public override mE iX() 
        {
            mE r = new FunctionTranslatorProxy ();
            return r;
        }
    }
}
