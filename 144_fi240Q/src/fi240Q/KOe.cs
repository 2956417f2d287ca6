/*
 * Pairs one identity record with a list of signatures. C sets the identity, L adds signatures by
 * reference, and A appends them all to a caller's list in stored order. Clone makes a copy whose
 * signatures are new KFQ objects.
 */
namespace fi240Q
{
    internal sealed class KOe : Cje, System.ICloneable
    {
        private KFK identity = new KFK();
        private CLQ signatures = new CLQ();
        public KOe()
        {
            identity.T();
            return;
        }

        internal void C(KFK source)
        {
            // The source is not kept; its C() and L() values are handed to u on the field's own
            // instance.
            identity.u(source.C(), source.L());
            return;
        }

        public KFK D()
        {
            KFK result = identity;
            return result;
        }

        public void L(KFQ signature)
        {
            signatures.Add((object) signature);
            return;
        }

        public void A(CLQ target)
        {
            int i = 0;

            for (; i < signatures.Count; ++i)
            {
                KOV signature = (KOV) signatures[i];
                target.Add((object) signature);
            }

            return;
        }

        public override object Clone()
        {
            KOe copy = new KOe();
            copy.C(identity);
            int i = 0;
            for (; i < signatures.Count; ++i)
            {
                KFQ signatureCopy = new KFQ();
                KFQ signature = (KFQ) signatures[i];
                signatureCopy.u(((KOV) signature).C(), ((KOV) signature).L());
                copy.signatures.Add((object) signatureCopy);
            }

            object result = copy;
            return result;
        }
    }
}
