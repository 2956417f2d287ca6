/*
 * Carries a code and message through the base SOAP fault constructor.
 */
namespace SalesforceConnector {
   internal class OperationFailedException
   : SoapFaultException
   {

      public OperationFailedException(string code, string message) : base(code, message)
      {
      }
   }
}
