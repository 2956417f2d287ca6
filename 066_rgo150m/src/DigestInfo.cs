/*
 * A SEQUENCE (tag 48) of a digest algorithm identifier followed by the digest bytes in a Digest.
 * Both directions handle the two fields in this fixed order.
 */
namespace rgo150m
{
	internal sealed class DigestInfo : DuI
	{

		internal DigestAlgorithmIdentifier DigestAlgorithm = new DigestAlgorithmIdentifier();

		internal Digest Digest = new Digest();

		public DigestInfo()
		{
			this.P = 48;
		}

		public override void ih(Duz output)
		{
			Duz content = new Duz();
			this.DigestAlgorithm.ih(content);
			this.Digest.ih(content);
			content.j(this.P);
			output.a(content.ui(), content.uo(), content.uy(), content.ux());
		}

		public override void iA(Duz input)
		{
			Duz content = input.x();
			this.o(content);
			this.DigestAlgorithm.iA(content);
			this.Digest.iA(content);
			content.m();
		}
	}
}
