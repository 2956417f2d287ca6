/*
 * Holds one key and one signature, checks the signature against a signer key and keeps the outcome
 * in state. T loads both and resets state to 1, v(KFV) verifies, and the accessors expose parts of
 * the signature. Clone copies through T and then restores state with n.
 */
namespace fi240Q
{
    internal sealed class KOs : Cje, System.ICloneable
    {
        private int state;
        private KFV key = new KFV();
        private KFQ signature = new KFQ();
        private IGF encodedBuffer = new IGF();
        private IGF keyIdBuffer = new IGF();
        public KOs()
        {
            state = 1;
            signature.T();
            ((KOV) key).T();
            return;
        }

        internal void T(KFV sourceKey, KFQ sourceSignature)
        {
            // A null sourceKey leaves the previous key in place, but the signature is always
            // replaced and state always returns to 1, which discards an earlier result.
            if (sourceKey != null)
            {
                ((KOV) key).u(((KOV) sourceKey).C(), sourceKey.L());
            }
            signature.u(((KOV) sourceSignature).C(), ((KOV) sourceSignature).L());
            state = 1;
            return;
        }

        public bool k()
        {
            bool result = signature.r() == 32;
            return result;
        }

        public KFQ j()
        {
            KFQ result = signature;
            return result;
        }

        public string o()
        {
            encodedBuffer.v();
            IGF buffer = new IGF();
            buffer.e(signature.IK());
            KhA.L(buffer.p(), buffer.y(), encodedBuffer);
            string result = encodedBuffer.r();
            return result;
        }

        public void n(int value)
        {
            state = value;
            return;
        }

        public void B(IGF target)
        {
            target.s(signature.IP(), 8);
            return;
        }

        public string L()
        {
            keyIdBuffer.v();
            KhA.L(signature.IP(), 8, keyIdBuffer);
            string result = keyIdBuffer.r();
            return result;
        }

        public int m()
        {
            int result = signature.Iy();
            return result;
        }

        public void T(IGF target)
        {
            target.B(signature.IV());
            return;
        }

        public void y(string name, IGF buffer)
        {
            key.T(name, buffer);
            return;
        }

        public bool x(long time)
        {
            // Strictly later only: an II() equal to time gives false.
            bool result = signature.II() > time;
            return result;
        }

        public void v(KFV signerKey)
        {
            if (state == 2 || state == 4)
            {
                return;
            }
            // When KFd.F flags the signature, state becomes 4 with no key check.
            if (KFd.F((KOV) signature))
            {
                state = 4;
            }
            else
            {
                IGF keyId = new IGF();
                signerKey.j(keyId);
                // A signer whose ID does not match the 8 issuer bytes gives state 0, not an error;
                // 0 is not among the early-return values, so v can be called again with another
                // key.
                if (keyId.p(signature.IP(), 8))
                {
                    if (!signature.g(signerKey, (KOV) key))
                    {
                        throw new IUF(119, "Revocation signature is not valid.");
                    }
                    state = 2;
                }
                else
                {
                    state = 0;
                }
            }
            return;
        }

        public override object Clone()
        {
            KOs copy = new KOs();
            copy.T(key, signature);
            // Must follow T, which resets state to 1; the reverse order would lose the copied
            // state.
            copy.n(state);
            object result = copy;
            return result;
        }
    }
}
