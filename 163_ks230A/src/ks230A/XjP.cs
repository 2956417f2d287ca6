/*
 * Unordered, nameless XjF whose MM is plain rO, whose Ah returns 0 so rO always compares columns,
 * and whose AQ keeps a nested XjP as one item instead of flattening it.
 */
namespace ks230A {
    internal class XjP : XjF {
        public XjP()
            : base(true, "", (XMi)null, (int[])null, (int[])null) {
        }
        public override int MM(XMd other, Xoe context) {
            int result = rO(other, context);
            return result;
        }
        protected override int Ah(XMP other) {
            int result = 0;
            return result;
        }
        public override void AQ(XMP item) {
            if (item is XjP) {
                this.Add(item);
            }
            else {
                base.AQ(item);
            }
        }
    }
}
