/*
 * Looks messages up in a fixed table of Japanese translations that holds one entry. It also builds
 * ServiceException objects through ErrorFactory.T, with the shared Instance as message source.
 */
namespace CalendarEvents
{
  internal class MessageLocalizer : MessageSourceBase
  {
    private StringMap<string, string> translations = null;
    protected internal MessageLocalizer ()
    {
      translations = new StringMap<string, string> ();
      translations.O ("The url must begin with http:// or https://", "URLは http:// または https:// から始まる必要があります。");
    }
    public string Translate (string language, string message)
    {
      string result = message;
      // language must not be null, because Equals is called on it. For any other language, or when
      // the table lookup gives null, the message comes back unchanged.
      if (language.Equals (ErrorFactory.X))
      {
        string translated = translations.A (message);
        if (translated != null)
        {
          result = translated;
        }
      }
      return result;
    }
    public static ServiceException CreateException (string category, string message, params object[] args)
    {
      ServiceException exception = ErrorFactory.T (Instance, category, message, args);
      return exception;
    }
    public static MessageLocalizer Instance = new MessageLocalizer ();
  }
}
