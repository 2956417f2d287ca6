using System;
using System.Globalization;

namespace QueryEngine
{
  internal sealed partial class ErrorFactory
  {
    /// <summary>
    /// Builds, without throwing it, the error of the given code with its message filled from args.
    /// </summary>
    public static Exception q(string code, string message, object[] args)
    {
      return new ServiceException(code, string.Format(CultureInfo.InvariantCulture, message, args));
    }
  }
}
