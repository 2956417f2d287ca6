namespace CertificateSelector
{
    internal sealed class ErrorFactory
    {
        public static ntR CreateErrorForCode(int code)
        {
            ntR error = ErrorFactory.CreateError(code, "");
            return error;
        }
        public static ntR CreateError(int code, string message)
        {
            ntR error = null;
            int value = code;
            switch (value)
            {
                case 501:
                    error = new ntR("The operation timed out.");
                    break;
                case 502:
                    error = new ntR("Connection already open.");
                    break;
                case 503:
                    error = new ntR("Executing the PowerShell command failed: " + message);
                    break;
                case 504:
                case 505:
                case 506:
                case 507:
                case 508:
                case 509:
                case 510:
                case 511:
                    error = new ntR(message);
                    break;
            }
            ntR result = error;
            return result;
        }
    }
}
