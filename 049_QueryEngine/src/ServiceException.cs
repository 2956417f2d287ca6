/*
 * Exception that carries a code alongside the message, plus a combined text of code, " -- " and
 * message, with a null code treated as empty. For example, ("Cluster", "No more channels.") gives
 * "Cluster -- No more channels.".
 */
namespace QueryEngine
{
    internal class ServiceException : System.Exception
    {
        public ServiceException(string paramString1, string paramString2)
            : base(paramString2)
        {
            code = paramString1;
            fullMessage = (paramString1 == null ? "" : paramString1) + " -- " + paramString2;
        }

        public ServiceException(string paramString1, string paramString2, System.Exception paramException)
            : base(paramString2, paramException)
        {
            code = paramString1;
            fullMessage = (paramString1 == null ? "" : paramString1) + " -- " + paramString2;
        }

        private string code;

        private string fullMessage;
    }
}
