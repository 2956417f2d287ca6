/*
 * Implements FILEMODIFIEDTIME. The text argument is passed through StringUtil2.antiSlash and
 * wrapped in a FilePath, which must be absolute and must exist. Its last-modified value is
 * converted with DateValue.fromMillis and returned as a date string, not a DateValue. Blank input
 * and every failed check throw the same invalid-URI error.
 */
using System;

namespace DataProvider {
  class FileModifiedTimeFunction : ScalarFunction {
    public FileModifiedTimeFunction()
      : base("FILEMODIFIEDTIME", 6, 1, 1) {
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

        if (parsedURI == null || !parsedURI.isAbsolute() || !parsedURI.exists()) {
          throw ErrorMessages2.CreateException("Function", "The URI is invalid '{0}'.", new object[] { uri });
        }

        long val = parsedURI.getLastModified();

        return DateValue.fromMillis(val, false).getDateString();
      }
      else {
        throw ErrorMessages2.CreateException("Function", "The URI is invalid '{0}'.", new object[] { "" });
      }
    }
  }
}
