/*
 * Plain holder: a string-to-yHR map d that starts empty, and eight arrays of BMG, string, int and
 * yHR entries that start null.
 */
using System.Security;
using gcl;
using System.Data.CData.ODBCm;

namespace dno220A {
    internal sealed class BMv {
        public UEM<string, yHR> d = new UEM<string, yHR>();
        public BMG[] I = null;
        public string[] h = null;
        public int[] D = null;
        public yHR[] E = null;
        public yHR[] o = null;
        public string[] M = null;
        public int[] S = null;
        public yHR[] J = null;
    }
}
