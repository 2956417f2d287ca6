/*
 * Passes log messages and their arguments on to a static listener when one is set, and turns an
 * argument array into a bracketed, comma-separated string.
 */
namespace DataProviders {
    internal class Logger {
        private static cY listener;

        public static void Log(string message, object[] args) {
            if (listener != null) {listener.e(message, args);}
        }

        public static string FormatArguments(object[] args) {
            string result;
            if (args == null) {
                result = "null";
            } else {
                int last = args.Length - 1;
                if (last == -1) {
                    result = "[]";
                } else {
                    SqlStringBuilder builder = new SqlStringBuilder(); builder.SL('[');
                    // The loop has no exit condition and ends only through the break once i
                    // reaches last, so the ", " call runs between elements and never after the
                    // final one.
                    for (int i = 0; ; i++) {
                        builder.SL(args[i]);
                        if (i == last) {result = builder.SL(']').ToString(); break;}
                        builder.SL(", ");
                    }
                }
            }
            return result;
        }
    }
}
