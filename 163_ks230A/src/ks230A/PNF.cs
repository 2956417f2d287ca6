/*
 * Pot node that only stores an upsert flag, a target Pot and two PNP field groups, which U, C, W
 * and b return as they are; AB always reports false and AZ returns Pdz.n().
 */
namespace ks230A {
using System.Data.Common;

    internal sealed class PNF : Pot
    {
        private readonly bool isUpsert;
        private readonly PNP fields;
        private readonly PNP secondaryFields;
        private readonly Pot target;

        public PNF(bool upsert, Pot targetObject, PNP fields,
                   PNP tableDoesntMatter)
        {
            this.isUpsert = upsert;
            this.target = targetObject;
            this.fields = fields;
            this.secondaryFields = tableDoesntMatter;
        }

        public override bool AB()
        {
            return false;
        }

        public override Pdz AZ()
        {
          return Pdz.n();
        }

        public override object AD()
        {
            // Target and fields are copied through their AD without a null check, so both must be
            // set; the secondary group may be null and then stays null in the copy.
            PNF b = new PNF(this.isUpsert, (Pot) this.target.AD(), (PNP) this.fields.AD(),
                this.secondaryFields != null ? (PNP) this.secondaryFields.AD() : null);
            object a = b;

            return a;
        }

        /// <summary>
        /// IM is empty, so AD gets the whole copy from the constructor call.
        /// </summary>
        protected override void IM(Pot orig)
        {
        }

        public bool U()
        {
            bool a = this.isUpsert;

            return a;
        }

        public PNP b()
        {
            PNP a = this.secondaryFields;

            return a;
        }

        public PNP W()
        {
            PNP a = this.fields;

            return a;
        }

        public Pot C()
        {
            Pot a = this.target;

            return a;
        }
    }

}
