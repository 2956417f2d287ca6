/*
 * Static helpers used by the request classes. CombinePath joins a base path and a name into a path
 * without a leading slash, and CopyHeaders copies each entry of a RetryPolicy onto a request.
 */
namespace DataProviders {
    internal abstract class RequestHelper {

        public static string CombinePath(string a, string b) {
            SqlStringBuilder c = new SqlStringBuilder();
            if (KeywordValidator.uh(a)) {
                a = "/";
            }
            // A leading '/' is dropped, and a '/' is added between the parts unless the base
            // already ends in one, so "/dir" and "dir/" with "f" both give "dir/f". When uh holds
            // for a, the base becomes "/" and the result is just b.
            if ((a[0] == '/')) {
                c.SL(a.Substring(1));
            } else {
                c.SL(a);
            }
            if (((c.O() > 0) 
                        && ('/' != c.j((c.O() - 1))))) {
                c.SL("/");
            }
            c.SL(b);
            string e = c.ToString();
            return e;
        }

        public static void CopyHeaders(HttpRequestWrapper a, RetryPolicy b) {
            // A null policy adds no headers.
            if ((b != null)) {
                KeyEnumerator c = b.Y();
                for (
                ; c.fd(); 
                ) {
                    string e = ((string)(c.fL()));
                    string f = ((string)(b.B(e)));
                    a.e(e, f);
                }
            }
        }
    }
}
