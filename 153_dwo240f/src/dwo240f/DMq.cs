/*
 * Base class for the SQL function formatters. Format concatenates two argument arrays and passes
 * the result to the subclass's Mr, which validates and computes the function.
 */
using MelmeTro;
using dwo240f;
using dwo244b;

namespace dwo240f {
	internal abstract class DMq {
        public string Format(string[] a, string[] b) {
            gEA<string> list = new gEA<string>();
            // a may be null or empty, in which case it adds nothing.
            if (a != null && a.Length > 0) {
                string[] items = a;
                int count = a.Length;
				
                int index;
                for (index = 0; index < count; ++index) {
                    string s = items[index];
                    list.Add(s);
                }
            }

            // b is dereferenced without a null check, so callers must pass a non-null array, even
            // if it is empty.
            if (b.Length > 0) {
                string[] items2 = b;
                int count2 = b.Length;

                int index2;
                for (index2 = 0; index2 < count2; ++index2) {
                    string s = items2[index2];
                    list.Add(s);
                }
            }

            string[] transformParams = new string[0];
            transformParams = list.t(typeof(string));
            // Items of a come before items of b. For example, a = {"x"} and b = {"y", "z"} call Mr
            // with {"x", "y", "z"}.
            string ret = this.Mr(transformParams);
            return ret;
        }

        public abstract string Mr(string[] cnt);
	}

}
