/*
 * Maps English error templates to translations. Localize returns a translation only when the
 * language equals Translator.JapaneseLanguage and the message has an entry; otherwise it returns
 * the message unchanged.
 */
using System;

namespace QueryEngine {
internal class ErrorMessageCatalog :  IPathResolver {
private TypedHashtable<string,  string> messages = null;

protected internal ErrorMessageCatalog() {
  messages = new TypedHashtable<string, string>();
  messages.Set("Column {0} is required", "");
  messages.Set("Operator {0} not supported", "");
  messages.Set("The query field is not specified. When selecting files/folders without an ID, a query or a name to search by is required.", "");
}

/// <summary>
/// language must not be null, since Equals is called on it. Matching uses the exact text, so a
/// message already formatted with its arguments misses a key that still holds {0}.
/// </summary>
public string Localize(string language, string message) {
  string localized = message;
  bool isJapanese = false;
  isJapanese = language.Equals(Translator.JapaneseLanguage);
  if (isJapanese) {
  string translation = null;
  translation = messages.Get(message);
  isJapanese = translation != null;
  if (isJapanese) {
  localized = translation;
  }
  }

  return  localized;
}

/// <summary>
/// A single shared catalog, built when the type initializes.
/// </summary>
public static ErrorMessageCatalog Instance = new ErrorMessageCatalog();
}
}
