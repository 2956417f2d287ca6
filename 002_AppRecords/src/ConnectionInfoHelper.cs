/*
 * Copies connection settings from the language service's "_connection" bag into a target bag; url
 * is stored under "uri", and loginid and transactionkey feed the authentication block that
 * AuthorizeDotNetOperation builds.
 */
namespace App.Records
{
    internal class ConnectionInfoHelper
    {
        public static void CopyConnectionInfo(IOperationContext context, IParameterBag target)
        {
            ILanguageService languageService = (ILanguageService)context.PO("language.service");
            IParameterBag connection = languageService.Pc("_connection");
            target.cg("connectionobject", connection.jL("connectionobject"));
            ValueConverter.dW(target, connection);
            target.cg("uri", connection.jL("url"));
            target.cg("loginid", connection.jL("loginid"));
            target.cg("transactionkey", connection.jL("transactionkey"));
        }
    }
}
