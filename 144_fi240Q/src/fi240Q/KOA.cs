namespace fi240Q
{
    internal sealed class KOA : Cje, System.ICloneable
    {
        /// <summary>
        /// Null after construction until I, p or v assigns it; y(), j(), p() and Q() dereference
        /// it, so one of those calls must come first.
        /// </summary>
        private KFV key;
        /// <summary>
        /// 1 after construction; y(KFV) sets 4 when KFd.F flags the binding signature and 2 after
        /// verification passes.
        /// </summary>
        private int state;
        private KFQ bindingSignature = new KFQ();
        private CLQ subkeySignatures = new CLQ();
        private IGF primaryEncodedBuffer = new IGF();
        private IGF secondaryEncodedBuffer = new IGF();
        public KOA()
        {
            state = 1;
            bindingSignature.T();
            key = null;
            return;
        }

        /// <summary>
        /// Type code 7 selects KFU and any other code selects KFP; the new object is filled from
        /// source through Mcd, so the caller's instance is never stored.
        /// </summary>
        public void I(KFV source)
        {
            if (((KOV) source).Q() == 7)
            {
                key = new KFU();
            }
            else
            {
                key = new KFP();
            }
            key.Mcd(source);
            return;
        }

        public KFV v()
        {
            KFV result = key;
            return result;
        }

        public void r(KFQ signature)
        {
            // The argument is not kept: its C() and L() values go through u into the field's own
            // instance, whereas j(KFQ) stores the reference itself.
            bindingSignature.u(((KOV) signature).C(), ((KOV) signature).L());
            return;
        }

        public bool o()
        {
            bool result = bindingSignature.Ij();
            return result;
        }

        public int m()
        {
            int result = bindingSignature.IC();
            return result;
        }

        public void j(KFQ signature)
        {
            subkeySignatures.Add((object) signature);
            return;
        }

        public void C(CLQ target)
        {
            // Only the binding signature is filtered by KFd.F; the other signatures are all
            // appended in stored order, and target is not emptied first.
            if (!KFd.F((KOV) bindingSignature))
            {
                target.Add((object) bindingSignature);
            }

            int i = 0;

            for (; i < subkeySignatures.Count; ++i)
            {
                KOV signature = (KOV) subkeySignatures[i];
                target.Add((object) signature);
            }

            return;
        }

        public string y()
        {
            primaryEncodedBuffer.v();
            IGF buffer = new IGF();
            // key.j receives a fresh buffer whose p() and y() go to KhA.L together with the reused
            // field buffer, and the returned string is then read back from that field.
            key.j(buffer);
            KhA.L(buffer.p(), buffer.y(), primaryEncodedBuffer);
            string result = primaryEncodedBuffer.r();
            return result;
        }

        public void r(string name, IGF buffer)
        {
            key.T(name, buffer);
            return;
        }

        public string j()
        {
            secondaryEncodedBuffer.v();
            IGF buffer = new IGF();
            key.A(buffer);
            KhA.L(buffer.p(), buffer.y(), secondaryEncodedBuffer);
            string result = secondaryEncodedBuffer.r();
            return result;
        }

        public int p()
        {
            int result = key.D();
            return result;
        }

        public long Q()
        {
            long result = key.j();
            return result;
        }

        public uint x()
        {
            uint result = bindingSignature.Ir();
            return result;
        }

        public void y(KFV primaryKey)
        {
            if (state == 2 || state == 4)
            {
                return;
            }
            if (KFd.F((KOV) bindingSignature))
            {
                state = 4;
            }
            else
            {
                IGF keyId = new IGF();
                primaryKey.j(keyId);
                bool anyVerified = false;
                // A signature is checked only when its 8 bytes at IP() equal the primary key's ID
                // written by j; any match that fails g throws.
                if (keyId.p(bindingSignature.IP(), 8))
                {
                    if (!bindingSignature.g(primaryKey, (KOV) key))
                    {
                        throw new IUF(119, "Subkey signature is not valid.");
                    }
                    anyVerified = true;
                }
                int i = 0;
                for (; i < subkeySignatures.Count; ++i)
                {
                    KFQ signature = (KFQ) subkeySignatures[i];
                    if (keyId.p(signature.IP(), 8))
                    {
                        if (!signature.g(primaryKey, (KOV) key))
                        {
                            throw new IUF(119, "Subkey signature is not valid.");
                        }
                        anyVerified = true;
                    }
                }
                // With no matching issuer ID the binding signature itself must verify with this key.
                if (!anyVerified && !bindingSignature.g(primaryKey, (KOV) key))
                {
                    throw new IUF(119, "Subkey signature is not valid.");
                }

                // State 2 is set only after some signature verified and no matching one failed; any
                // failure throws first and leaves state unchanged, so the check can be retried.
                state = 2;
            }

            return;
        }

        public bool C()
        {
            int i = 0;
            for (; i < subkeySignatures.Count; ++i)
            {
                KFQ signature = (KFQ) subkeySignatures[i];
                // Stops at the first signature whose r() is 40; an empty list gives false.
                if (signature.r() == 40)
                {
                    return true;
                }
            }

            return false;
        }

        public bool n()
        {
            long created = this.Q();
            long lifetime = this.x();
            // A lifetime of 0 means never expired. With created 1,000,000 and lifetime 60 the
            // bound is 1,060,000, and the result turns true only once KhA.C() exceeds it.
            bool result = lifetime > 0 && KhA.C() > created + lifetime * 1000;
            return result;
        }

        public void p(KOA other, string name)
        {
            state = other.state;
            // Unlike v, the key is always rebuilt as KFU and named through D regardless of its
            // type code; a null source key leaves this key unchanged.
            if (other.key != null)
            {
                key = new KFU();
                KFU copy = (KFU) key;
                copy.s(other.key);
                copy.D(name);
            }
            r(other.bindingSignature);
            int i = 0;
            // Copies go into new KFQ objects and are appended after any signatures already held
            // here.
            for (; i < other.subkeySignatures.Count; ++i)
            {
                KFQ copy = new KFQ();
                KFQ signature = (KFQ) other.subkeySignatures[i];
                copy.u(((KOV) signature).C(), ((KOV) signature).L());
                subkeySignatures.Add((object) copy);
            }

            return;
        }

        public override object Clone()
        {
            KOA copy = new KOA();
            v(copy, false);
            object result = copy;
            return result;
        }

        public void v(KOA target, bool asPublic)
        {
            target.state = state;
            if (key != null)
            {
                // A type-7 key becomes a KFP filled through s when asPublic is true, otherwise a
                // KFU copy made via Mcd; other codes always become KFP. Clone passes false.
                if (((KOV) key).Q() == 7)
                {
                    if (asPublic)
                    {
                        target.key = new KFP();
                        target.key.s(key);
                    }
                    else
                    {
                        target.key = new KFU();
                        target.key.Mcd((KFU) key);
                    }
                }
                else
                {
                    target.key = new KFP();
                    target.key.Mcd(key);
                }
            }
            target.r(bindingSignature);
            int i = 0;
            for (; i < subkeySignatures.Count; ++i)
            {
                KFQ copy = new KFQ();
                KFQ signature = (KFQ) subkeySignatures[i];
                copy.u(((KOV) signature).C(), ((KOV) signature).L());
                target.subkeySignatures.Add((object) copy);
            }

            return;
        }
    }
}
