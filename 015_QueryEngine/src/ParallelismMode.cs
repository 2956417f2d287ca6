/*
 * Decides whether a query may run in parallel. Only Enabled mode consults settings, and it falls
 * back to Disabled when MaxThreads reads as 1 or less, when StringHelper.Ev is false for either
 * HTTP test file setting, or when the statement kind is neither Select nor Union.
 */
using System;

namespace QueryEngine {
    internal sealed class ParallelismMode {
        public static int Disabled = 0;
        public static int Enabled = 1;
        public static ParallelismMode EnabledInstance = new ParallelismMode(Enabled);
        public static ParallelismMode DisabledInstance = new ParallelismMode(Disabled);
        private int mode;

        public ParallelismMode(int a) {
            this.mode = a;
        }

        protected internal ParallelismMode() : this(Disabled) {
        }

        public int ResolveThreadCount(IConnectionContext a, DbCommandRequest c) {
            if (this.mode == Enabled) {
                var m = a.ResolveConnection("MaxThreads");

                if (ReadIntSetting(m, 5) <= 1 || !StringHelper.Ev(a.ResolveConnection("HTTPTestFile")) || !StringHelper.Ev(a.ResolveConnection("GenerateHTTPTestFile")))
                    return Disabled;

                var g = c.M().F();

                if (g != ColumnKind.Select && g != ColumnKind.Union)
                    return Disabled;
            }

            return this.mode;
        }

        /// <summary>
        /// Any exception from StringHelper.S yields the fallback c, so a MaxThreads value that
        /// makes it throw is read as 5.
        /// </summary>
        protected internal static int ReadIntSetting(string a, int c) {
            try {
                return StringHelper.S(a, c);
            } catch (System.Exception) {
                return c;
            }
        }
    }
}
