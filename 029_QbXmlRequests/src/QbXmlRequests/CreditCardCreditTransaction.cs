/*
 * Defines the credit-card credit request as a concrete CreditCardTransaction that reuses all of
 * its base's fields and only supplies the type name "CreditCardCredit". Its constructor passes
 * just the context down, and the base constructor builds the field table.
 */
namespace QbXmlRequests
{
    //////////////////////////////////////////////////////////////////////////////
    internal sealed class CreditCardCreditTransaction : CreditCardTransaction
    {

            //---------------------------------------------------
            // Constructor.
            //--------------------------------------------------- 
            public CreditCardCreditTransaction(object owner, object context) :
                base(context)
            {
            }


            //---------------------------------------------------
            // Virtual method overrides.
            //---------------------------------------------------
            //---------------------------------------------------
            internal override string GetTypeName()
            {
                string result = "CreditCardCredit";
                return result;
            }

    }   // End of Subclass 
}
