/*
 * Static helpers the operations use to turn failures into Ein errors with a readable message, to
 * stamp the current time, and to pass text through an encoding.
 */
using System;
using System.Text;

namespace dzo150g {

// Contains methods used by all the Extensions.
internal sealed class Eav {

  /*\ 
   *
   * Returns an error message (if any) for an exception.
   *
  \*/
  public static string s (System.Exception ex) {
    // Only Message is kept; the exception type and any inner exception are dropped.
    string message = ex.Message;
    string result = message;
    return (result);
  }

  /*\ 
   *
   * Returns the current datetime in yyyy-MM-dd'T'HH:mm:ss format (ISO 8601).
   *
  \*/
  public static string o () {
    string result = Eca.p ().Y ("s");
    return (result);
  }

  /*\ 
   *
   * Throws melmetro error with the provided message.
   *
  \*/
  public static void W (string message) {
    // Always throws, so callers use it as a terminating check even though it returns void; the Ein
    // carries a null tag.
    throw new Ein(null, message);
  }

  /*\ 
   *
   * Rethrows an melmetro error, or throws one with the provided message.
   *
  \*/
  public static void h (System.Exception ex, string message) {
    // An Ein keeps its own tag and message; any other exception is replaced, so its details
    // survive only if the caller put them into message.
    if (ex is Ein)
      throw (Ein)ex;
    else
      throw new Ein(null, message);
  }

  /*\ 
   *
   * Re-encodes a string through the provided encoding.
   *
  \*/
  public static string t (string text, string encodingName) {
    // Encodes and decodes with the same encoding; characters the encoding can represent come back
    // unchanged, others come back as that encoding's replacement output.
    Encoding encoding = Encoding.GetEncoding (encodingName);
    byte[] bytes = encoding.GetBytes (text);
    string result = B(bytes, encodingName);
    return (result);
  }

  /*\ 
   *
   * Returns a character encoded string represented by the provided byte array
   * and encoding.
   *
  \*/
  public static string B (byte[] bytes, string encodingName) {
    Encoding encoding = Encoding.GetEncoding (encodingName);
    string result = encoding.GetString (bytes);
    return (result);
  }

}

}
