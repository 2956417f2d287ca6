/*
 * Declares four delegate signatures nested in the partial class, plus a mutable value struct
 * grouping three public fields with no behaviour.
 */
namespace rto200H
{
	internal partial class NqB
	{
		public delegate byte[] jr(NqB.RL context, byte[] data, uint flags, int length);

		public delegate int mx(object sender, NqB.pL state);

		public delegate int my(NqB.pd source, ref string text, NqB.hd handle);

		public delegate void ni(NqB.gF value);

		public struct ts
		{
			public NqB.tr e;

			public int P;

			public string fkj;
		}
	}
}
