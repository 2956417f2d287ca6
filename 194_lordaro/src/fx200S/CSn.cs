/*
 * Holds the provider's error message table and builds its errors. The instance constructor fills
 * messages with entries whose key and text are identical. A looks a message up for the language
 * ll.O and otherwise returns it unchanged, and the static q builds a wG through ll.S with the
 * shared instance T. A finds a message only by its exact text, so a new message must be added here
 * word for word.
 */
using System;


namespace fx200S {
    internal class CSn: d {
        /// <summary>
        /// Keys are the English templates with {0} and {1} left unfilled, and each maps to itself.
        /// </summary>
        private dXE<String, String> messages = null;

        protected internal CSn() {
            messages = new dXE <String, String> ();
            messages.a("Column {0} is required", "Column {0} is required");
            messages.a("[{0}] statement with range is not supported", "[{0}] statement with range is not supported");
            messages.a("[{0}] column is required in the WHERE clause in order to perform this operation", "[{0}] column is required in the WHERE clause in order to perform this operation");
            messages.a("Operator {0} not supported", "Operator {0} not supported");
            messages.a("The range format was invalid. Use the format A1:C4 to specify a range.", "The range format was invalid. Use the format A1:C4 to specify a range.");
            messages.a("Range is not supported for defined tables with range. To use this range you should add another define table with proper range or add a new define table without range", "Range is not supported for defined tables with range. To use this range you should add another define table with proper range or add a new define table without range");
            messages.a("A worksheet could not be found that matches the definition of the define table [{0}]", "A worksheet could not be found that matches the definition of the define table [{0}]");
            messages.a("No columns exist on this worksheet.", "No columns exist on this worksheet.");
            messages.a("[{0}] parameter must be an integer greater than 0", "[{0}] parameter must be an integer greater than 0");
            messages.a("[{0}] statement supports only equal(=) operator.", "[{0}] statement supports only equal(=) operator.");
            messages.a("Invalid [{0}] property value", "Invalid [{0}] property value");
            messages.a("'{0}' statement is not supported.", "'{0}' statement is not supported.");
            messages.a("ID out of range. ID must be an integer equal or greater than {0} and equal or lower than {1}", "ID out of range. ID must be an integer equal or greater than {0} and equal or lower than {1}");
            messages.a("ID out of range. ID must be an integer greater than {0}", "ID out of range. ID must be an integer greater than {0}");
            messages.a("[{0}] parameter is required to perform this operation.", "[{0}] parameter is required to perform this operation.");
            messages.a("[Id] column must be an integer value greater than [{0}] when header connection property is set to true.", "[Id] column must be an integer value greater than [{0}] when header connection property is set to true.");
            messages.a("[Id] column must be an integer value greater than [{0}] when header connection property is set to false.", "[Id] column must be an integer value greater than [{0}] when header connection property is set to false.");
            messages.a("If you are using OAuth, you must provide the authtoken. If you are using client login, you must provide the email and password.", "If you are using OAuth, you must provide the authtoken. If you are using client login, you must provide the email and password.");
        }

        /// <summary>
        /// Passes T, the source, the message and its arguments to ll.S, then returns the wG without
        /// throwing it; callers such as CGC write throw CSn.q(...).
        /// </summary>
        public static wG q(String source, String message, params Object[] args) {
            wG error = ll.S(T, source, message, args);
            return error;
        }

        /// <summary>
        /// For ll.O, the message Column {0} is required finds its entry and comes back as the same
        /// text, with {0} still unfilled.
        /// </summary>
        public String A(String language, String message) {
            String result = message;
            // Calling Equals on a null language throws NullReferenceException, and any language
            // other than ll.O returns the message as given.
            bool isDefault = language.Equals(ll.O);
            if (isDefault) {
                String translated = messages.j(message);
                // If lQ.my flags the looked-up entry, the original message is kept.
                bool isEmpty = lQ.my(translated);
                if (!isEmpty) {
                    result = translated;
                }
            }
            return result;
        }

        /// <summary>
        /// T is created when the class is first used and is the instance q passes to ll.S.
        /// </summary>
        public static CSn T = new CSn();
    }
}
