/*
 * Holds protected and private state for subclasses, plus two virtual hooks that forward to the
 * object in L: A calls L.ge() and s passes a name and value to L.xU. L starts as null, so it must
 * be assigned before either hook runs, or the call throws.
 */
using System;
using dyo150R;

namespace dyo150R
{
    internal class yBd
    {
        protected yfU v = new yfU();
        protected yfU K = new yfU();
        protected string g = "*";
        protected string m = null;
        protected string S = null;
        protected yLx L = null;
        protected byte[] O = null;
        private Exception lastError = null;
        private yfU options = new yfU();
        private string pageMarker = "";
        private string countMarker = "";
        private bool isClientType = true;
        private bool isStandalone = true;
        protected bool cjw = false;
        protected int E = 0;
        private ywc primaryWorker = null;
        private ywx secondaryWorker = null;
        private System.Text.ASCIIEncoding asciiEncoding = new System.Text.ASCIIEncoding();

        protected virtual void A()
        {
            L.ge();
        }

        protected virtual void s(string name, string value)
        {
            L.xU(name, value);
        }
    }
}
