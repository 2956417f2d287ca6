/*
 * Builds the Bing provider's exceptions and the text inside them. GetDefaultMessage turns a
 * numeric error code into a fixed English message. CreateDbException joins that message with
 * caller detail, and BingException then prefixes the code. Wrap re-raises another exception's
 * message under code 500. One static instance holds a lookup table keyed by English message text.
 * Format passes that instance to Translator.Translate, and Localize consults the table only for
 * Translator.JapaneseLanguage.
 */
using System;
using System.Data.Common;
using System.Data.CData.Bing;

namespace QueryEngine {
  internal class BingErrorMessages : IPathResolver {
    /// <summary>
    /// Keyed by the exact English text, so a lookup succeeds only when the text matches a key
    /// character for character.
    /// </summary>
    private TypedHashtable<string, string> translations = null;

    public BingErrorMessages() {
      translations = new TypedHashtable<string, string>();
      // Keys containing {0} are stored unformatted, so only the raw format string matches them; a
      // message with its argument already filled in finds no entry.
      translations.Set("More restrictions were provided than the requested schema ('{0}') supports.", "TBD");
      translations.Set("The command could not be executed within the specified timeout.", "TBD");
      translations.Set("The connection is already open.", "TBD");
      translations.Set("Cannot execute a command on a closed connection.", "TBD");
      translations.Set("You must specify a connection object before executing the command.", "TBD");
      translations.Set("Cannot read a closed data reader.", "TBD");
      translations.Set("Cannot access values on result set without calling Read() at least once.", "TBD");
      translations.Set("Cannot read past the last record in the result set.", "TBD");
      translations.Set("This method or property cannot be called on Null values.", "TBD");
      translations.Set("The specified command cannot be executed when offline.", "TBD");
      translations.Set(string.Empty, "TBD");
      translations.Set("A connection must be opened before it can be tested.", "TBD");
      translations.Set("Invalid attempt to call NextResult when reader is closed.", "TBD");
      translations.Set("The requested collection ({0}) is not defined.", "TBD");
      translations.Set("The provider does not support bytes type now.", "TBD");
      translations.Set("Invalid parameters.", "TBD");
    }

    /// <summary>
    /// Codes 101, 200, 201, 240, 300, 301, 302, 401 and 450 have fixed texts. Code 500 and any
    /// unlisted code give an empty string, so a message built from them begins directly with "--".
    /// </summary>
    private static string GetDefaultMessage(int code) {
      string message;
      switch (code) {
        case 101:
          {
            message = "The command could not be executed within the specified timeout.";
            break;
          }

        case 200:
          {
            message = "The connection is already open.";
            break;
          }

        case 201:
          {
            message = "Cannot execute a command on a closed connection.";
            break;
          }

        case 240:
          {
            message = "You must specify a connection object before executing the command.";
            break;
          }

        case 300:
          {
            message = "Cannot read a closed data reader.";
            break;
          }

        case 301:
          {
            message = "Cannot access values on result set without calling Read() at least once.";
            break;
          }

        case 302:
          {
            message = "Cannot read past the last record in the result set.";
            break;
          }

        case 401:
          {
            message = "This method or property cannot be called on Null values.";
            break;
          }

        case 450:
          {
            message = "The specified command cannot be executed when offline.";
            break;
          }

        case 500:
          {
            message = string.Empty;
            break;
          }

        default:
          {
            message = string.Empty;
            break;
          }
      }
      string result = message;
      return result;
    }

    public static Exception Wrap(Exception inner) {
      // Always uses code 500 and copies the inner exception's message, so inner must not be null.
      Exception wrapped = new BingException(500, inner.Message, inner);
      Exception result = wrapped;
      return result;
    }

    /// <summary>
    /// Returns text unchanged for every other language, and also when the table yields null. A null
    /// language throws on Equals.
    /// </summary>
    public string Localize(string language, string text) {
      string localized = text;
      string translation, result;
      if (language.Equals(Translator.JapaneseLanguage)) {
        translation = translations.Get(text);
        if (translation != null) {
          localized = translation;
        }
        result = localized;
      } else {
        result = localized;
      }
      return result;
    }

    public static string Format(string format, params object[] args) {
      // Hands the shared instance to Translator as its IPathResolver.
      string result = Translator.Translate(instance, format, args);
      return result;
    }

    public static DbException CreateDbException(int code, string message, params object[] args) {
      // For example, code 201 with message "x" gives "Cannot execute a command on a closed
      // connection.--x", which BingException turns into "[201] Cannot execute a command on a
      // closed connection.--x". Only args[0] is read, and only as the inner exception; a
      // non-Exception first argument becomes null through the as cast.
      DbException exception = CreateBingException(code, GetDefaultMessage(code) + "--" + message, (args != null && args.Length > 0) ? args[0] as Exception : null);
      return exception;
    }

    public static BingException CreateBingException(int code, string message, Exception inner) {
      BingException exception = new BingException(code, message, inner);
      return exception;
    }

    /// <summary>
    /// Created when the type initializes, so the table exists before Format first passes it on.
    /// </summary>
    private static BingErrorMessages instance = new BingErrorMessages();
  }
}
