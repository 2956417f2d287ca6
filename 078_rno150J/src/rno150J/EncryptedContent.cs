/*
 * A peU whose Mg calls output.m(false) instead of encoding when r is null or empty, and whose MP
 * reads only when input.E() is false.
 */
namespace rno150J {
    internal sealed class EncryptedContent : peU {
    public override void Mg(peN output) {
        if (r == null || r.Length == 0) {
            output.m(false);
        }
        else {
            base.Mg(output);
        }
    }

    public override void MP(peN input) {
        if (!input.E()) {
            base.MP(input);
        }
    }
    public EncryptedContent() {
    }
    }
}
