/*
 * Named definition that holds a column list, a PcH query and a bool exposed through q(). Visitors
 * receive it through TH(PTs).
 */
using dgq230Bj;
using dp8B;
using dwk6j;

namespace dgp230B
{
	public class PTs : PHv, PHj
	{
		private readonly string name;
		private readonly Psk<string> columns;
		private readonly PcH query;
		private readonly bool flag;

		public PTs(string name, Psk<string> columns, PcH query, bool flag)
		{
			this.name = name;
			this.columns = columns;
			this.query = query;
			this.flag = flag;
		}

		/// <summary>
		/// Unlike the public constructor, this one stores a Clone of the column list and an Ag copy
		/// of the query, not the source's references. A null list or query throws
		/// NullReferenceException.
		/// </summary>
		private PTs(PTs source)
		{
			this.name = source.h();
			this.flag = source.q();
			this.columns = (Psk<string>)source.G().Clone();
			this.query = (PcH)source.L().Ag();
		}

		public PcH L()
		{
			PcH result = this.query;
			return result;
		}

		public string h()
		{
			string result = this.name;
			return result;
		}

		public Psk<string> G()
		{
			Psk<string> result = this.columns;
			return result;
		}

		public void TN(PHI visitor)
		{
			visitor.TH(this);
		}

		public object Ag()
		{
			object result = new PTs(this);
			return result;
		}

		public bool q()
		{
			bool result = this.flag;
			return result;
		}
	}
}
