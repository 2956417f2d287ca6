/*
 * Adds no container of its own: Mg and MP pass straight through to the RdnSequence.
 */
namespace rno150J {
    internal sealed class DistinguishedName : peJ {
    internal RdnSequence Sequence = new RdnSequence();

    public DistinguishedName() {
    }

    public override void Mg(peN output) {
        Sequence.Mg(output);
    }

    public override void MP(peN input) {
        Sequence.MP(input);
    }

    }
}
