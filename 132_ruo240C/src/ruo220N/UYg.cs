/*
 * Builds two byte arrays through one Xib instance shared across calls. Each method makes the same
 * fixed call order on it, differing only in the first number passed (2 or 13) and in which
 * arguments it hands over.
 */
namespace ruo220N {
using System.Data.SqlClient;

using System.Security.Cryptography;

internal sealed class UYg {
    Xib Message;

    public UYg() {
        Message = new Xib();
    }

    public byte[] Y(byte[] publicKey) {
        Message.m(2);
        Message.j(false);
        Message.R(publicKey);
        Message.w();

        byte[] rv = Message.v();
        return rv;
    }

    public byte[] G(byte[] digest, byte[] cipherParam) {
        Message.m(13);
        Message.j(false);
        Message.w(digest);
        Message.R(cipherParam);
        Message.w();

        byte[] rv = Message.v();
        return rv;
    }
}
}
