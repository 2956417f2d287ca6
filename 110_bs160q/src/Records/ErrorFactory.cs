/*
 * Builds OperationException values by passing one shared instance, with code, message and
 * arguments, to ErrorHelper.W. It can also swap a message for text registered against it when the
 * category equals ErrorHelper.M.
 */
using System;

namespace Records
{
  internal class ErrorFactory : ErrorBase
  {
    public static ErrorFactory Instance = new ErrorFactory();

    private KeyValueMap<System.String, System.String> messages = null;

    protected internal ErrorFactory()
    {
      messages = new KeyValueMap<System.String, System.String>();
      messages.Q("Column {0} is required", "");
      messages.Q("Operator {0} not supported", "");
    }

    /// <summary>
    /// The message comes back unchanged unless the category equals ErrorHelper.M and the messages
    /// map yields a non-null entry for it.
    /// </summary>
    public string ResolveMessage(string category, string message)
    {
      string resolved = message;
      if (category.Equals(ErrorHelper.M))
      {
        string mapped = messages.v(message);
        if (mapped != null)
        {
          resolved = mapped;
        }
      }

      string result = resolved;
      return result;
    }

    public static OperationException CreateError(string code, string message, params object[] args)
    {
      OperationException error = ErrorHelper.W(Instance, code, message, args);
      return error;
    }
  }
}
