/*
 * Counts attributes whose name is "id" (matched through Ghs.MH) or ends in ":id", and whose value
 * matches the value set by i. The scan runs after each base NK call, and a() reports whether more
 * than one match was seen.
 */
namespace fendavel {
    
    internal sealed class MpM : Mkn {
        private string idValue = "";
        /// <summary>
        /// Accumulates across every NK call; setting a new value through i does not reset it.
        /// </summary>
        private int matchCount = 0;
        public MpM(object owner, object parent) : base(owner, parent) {
            
        }
        public void i(string value) {
            this.idValue = value;
            return ;
        }
        public bool a() {
            bool duplicate = (this.matchCount > 1);
            return duplicate;
        }
        public override void NK(string first, string second, string third, bool flag) {
            base.NK(first, second, third, flag);
            for (int index = 0; index < this.z().Count; index++) {
                MRM attribute = (MRM) (this.z()[index]);
                string name = attribute.q();
                bool isId = (Ghs.MH("id", name) || name.EndsWith(":id", System.StringComparison.Ordinal));
                if (isId) {
                    if (Ghs.MH(this.idValue, attribute.i())) {
                        (this.matchCount)++;
                    }
                }
            }
        }
    }
}
