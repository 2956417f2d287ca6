/*
 * Returns the modification time of the file whose path is the single argument. It opens the path
 * as a LogFile and passes the long from ca() through DateTimeParameterValue.k(..., false).E().
 */
using System;

namespace QueryRewriting
{
  class FileModifiedTimeFunction:ScalarFunctionBase
  {
    //==========================================================================
    public FileModifiedTimeFunction() : base("FILEMODIFIEDTIME", 6, 1, 1) {}

    //==========================================================================
    public override object Invoke(EvaluationContext a,object[] b)
    {
      ValidateArgumentCount(b);

      string path = ValueConverter.pn(b[0],null);
      long modified ;
      LogFile file;
      object result;

      // Every failure in this method throws the same invalid-URI message: an empty path, a
      // constructor exception, or a failed null, StringUtil.x or XK check. The constructor's own
      // exception is discarded.
      if(StringUtil.uu(path))
        throw FunctionErrors.CreateException("Function","Function '{0}': The URI is invalid '{1}'.",GetName(),"");

      path = StringUtil.h(path);
      try
      {
        file = new LogFile(path);
      }
      catch(System.Exception )
      {
        throw FunctionErrors.CreateException("Function","Function '{0}': The URI is invalid '{1}'.",GetName(),path);
      }

      if (file == null || !StringUtil.x(file) || !file.XK())
        throw FunctionErrors.CreateException("Function",
          "Function '{0}': The URI is invalid '{1}'.",
          GetName(),
          path);

      modified = file.ca();
      result = DateTimeParameterValue.k(modified, false).E();
      return result;
    }
  }
}
