/*
 * Adds no tag of its own and passes both directions straight to its RdnSequence.
 */
namespace rgo150m
{
	internal sealed class Name : DuI
	{

		internal RdnSequence Sequence = new RdnSequence();

		public Name()
		{
		}

		public override void ih(Duz output)
		{
			this.Sequence.ih(output);
		}

		public override void iA(Duz input)
		{
			this.Sequence.iA(input);
		}
	}
}
