/*
 * Encodes an algorithm identifier and the raw SubjectPublicKey bits. Decoding also parses those
 * bits into PublicKey, which Mg never writes back.
 */
namespace rno150J {
    internal sealed class SubjectPublicKeyInfo : peJ {
    internal AlgorithmIdentifier Algorithm = new AlgorithmIdentifier();
    internal pel SubjectPublicKey = new pel();
    internal peJ PublicKey = null;

    public SubjectPublicKeyInfo() {
        ctx = 48;
    }

    public override void Mg(peN output) {
        peN inner = new peN();
        Algorithm.Mg(inner);
        SubjectPublicKey.Mg(inner);
        inner.w(ctx);
        output.S(inner.Jf(), inner.Jp(), inner.JL(), inner.JD());
    }

    public override void MP(peN input) {
        peN inner = input.N();
        y(inner);
        Algorithm.MP(inner);
        SubjectPublicKey.MP(inner);
        byte[] keyBits = SubjectPublicKey.e;
        if (keyBits[0] != 0) {
            throw new XTv(225, "Unrecognized public key format.");
        }

        // Decoding requires a leading 0 byte, else XTv 225 is thrown. It then sizes keyBytes one
        // below keyBits and passes XAY.T the indexes 1 and 0; for 5 bytes in keyBits, keyBytes has
        // 4.
        byte[] keyBytes = new byte[keyBits.Length - 1];
        XAY.T(keyBits, 1, keyBytes, 0, keyBytes.Length);
        peN keyInput = new peN(keyBytes);
        // The identifier string chooses RsaPublicKey or a bare peO, and any other value throws XTv
        // 225 before inner.K().
        if (Algorithm.AlgorithmId.e.Equals("1.2.840.113549.1.1.1")) {
            PublicKey = new RsaPublicKey();
            PublicKey.MP(keyInput);
        }
        else if (Algorithm.AlgorithmId.e.Equals("1.2.840.10040.4.1")) {
            PublicKey = new peO();
            PublicKey.MP(keyInput);
        }
        else {
            throw new XTv(225, "Unrecognized public key format.");
        }
        inner.K();
    }
    }
}
