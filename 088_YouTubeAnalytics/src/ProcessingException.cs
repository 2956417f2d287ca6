/*
 * Reports processing failures as provider exceptions built from either a plain message or another
 * exception.
 */
namespace YouTubeAnalytics {
   internal class ProcessingException : ProviderException {
      public ProcessingException(string message) : base("", message)  {}
      public ProcessingException(System.Exception exception) : base("", exception.Message, exception)  {}
   }
}
