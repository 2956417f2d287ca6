/*
 * Gathers the raw character data it receives into an EO buffer and, at fB, emits it as one output
 * attribute, ignoring every other JYA callback. The attribute name and an encoding choice come
 * from context inputs read once in the constructor.
 */
using MelmeTro;

namespace dwo240f
{
    internal partial class JYh : JYA
    {
        private readonly dwo240f.JYh.qH encoding;
        private readonly string responseAttr;
        protected internal dwo240f.EO X = new dwo240f.EO();
        private bool vectoring = true;

        public JYh(MelmeTro.RSBContext bm) : base(bm)
        {
            encoding = this.ParseEncoding(bm.GetInput("RawResponseDialect_Encoding_Option"));
            // When LA.Gh is true for the attribute-name input, the name falls back to E, which
            // starts as "response".
            responseAttr = dwo240f.LA.Gh(bm.GetInput("RawResponseDialect_Response_Attr_Option")) ? E : bm.GetInput("RawResponseDialect_Response_Attr_Option");
        }

        public void U(bool isVectoring)
        {
            this.vectoring = isVectoring;
        }

        public override void Ts(string er)
        {
        }

        public override void Tg(MelmeTro.RSBContext bm)
        {
        }

        public override void TD(object temp)
        {
        }

        public override void fu()
        {
        }

        public override void WV(char[] chars, int offset, int length)
        {
            X.S(new string(chars, offset, length));
        }

        public override void fB()
        {
            // After U(false) turns vectoring off, nothing is pushed at all.
            if (vectoring)
            {
                this.j.GetOutputItem().UseVectorItem(true);
                j.SetOutput(responseAttr, this.BuildValue());
                j.PushItem();
            }
        }

        private string BuildValue()
        {
            string eVal = (encoding == dwo240f.JYh.qH.nB) ? dwo240f.LA.sW(X.c()) : X.c();
            return eVal;
        }

        private dwo240f.JYh.qH ParseEncoding(string eOpt)
        {
            dwo240f.JYh.qH result;
            // Only an input matching "Base64" through LA.NL selects nB, which makes BuildValue
            // pass the text through LA.sW; any other value, empty included, keeps the text as it
            // is.
            if (dwo240f.LA.NL(eOpt, "Base64"))
            {
                result = dwo240f.JYh.qH.nB;
            }
            else
            {
                result = dwo240f.JYh.qH.dDK;
            }
            return result;
        }
        public static string E = "response";
    }
}
