/*
 * Returns the value of LogFile.cm() for the file whose path is the single argument. Before that,
 * the path is run through StringUtil.h, opened as a LogFile, and required to pass StringUtil.x and
 * XK.
 */
using System;

namespace QueryRewriting
{
  class FileSizeFunction : ScalarFunctionBase
  {
    //==========================================================================
    public FileSizeFunction():base("FILESIZE", 12, 1, 1)
    {
    }

    //==========================================================================
    public override object Invoke(EvaluationContext a, object[] b)
    {
      ValidateArgumentCount(b);

      string path = ValueConverter.pn(b[0],null);
      LogFile file;
      object size;

      // The error for an empty path carries an empty string as {1}. The later errors carry the
      // path after StringUtil.h has been applied.
      if (StringUtil.uu(path))
        throw FunctionErrors.CreateException("Function","Function '{0}': The URI is invalid '{1}'.",GetName(),"");

      path = StringUtil.h(path);

      try
      {
        file = new LogFile(path);
      }
      catch(Exception )
      {
        throw FunctionErrors.CreateException("Function","Function '{0}': The URI is invalid '{1}'.",GetName(),path);
      }

      if (!StringUtil.x(file) || !file.XK())
        throw FunctionErrors.CreateException("Function",
          "Function '{0}': The URI is invalid '{1}'.",
          GetName(),
          path);

      size = file.cm();
      return size;
    }
  }
}
