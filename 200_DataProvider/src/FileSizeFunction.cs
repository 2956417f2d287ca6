/*
 * Implements FILESIZE with the same path rules as FILEMODIFIEDTIME. The text is passed through
 * StringUtil2.antiSlash and must build a FilePath that is absolute and exists; otherwise the
 * invalid-URI error is raised, naming an empty string for blank input. The value from getSize is
 * returned as an object.
 */
using System;

namespace DataProvider {
  class FileSizeFunction : ScalarFunction {
    public FileSizeFunction()
      : base("FILESIZE", 12, 1, 1) {
    }

    override public object Evaluate(FormulaContext evaluator, object[] parms) {
      this.ValidateArguments(parms);

      string uri = Functions.makeString(parms[0], null);

      if (!StringUtil2.isNullOrWhiteSpace(uri)) {
        uri = StringUtil2.antiSlash(uri);
        FilePath parsedURI;

        try {
          parsedURI = new FilePath(uri);
        }
        catch (Exception) {
          throw ErrorMessages2.CreateException("Function", "The URI is invalid '{0}'.", new object[] { uri });
        }

        if (!parsedURI.isAbsolute() || !parsedURI.exists()) {
          throw ErrorMessages2.CreateException("Function", "The URI is invalid '{0}'.", new object[] { uri });
        }

        object sizeVal = parsedURI.getSize();

        return sizeVal;
      }
      else {
        throw ErrorMessages2.CreateException("Function", "The URI is invalid '{0}'.", new object[] { "" });
      }
    }
  }
}
