/*
 * Node for the COMMIT statement. The parsing constructor consumes COMMIT and then requires the
 * next token to satisfy T(), or it throws QueryException. Visitors are never called, and WO copies
 * the node through kl.
 */
namespace ljo230d
{
	public class CQK : CQS
	{
		public CQK(EF b) : base(b)
		{
		}

		public override void kp(CED b)
		{
		}

		public CQK(CoG b, EF f) : base(f)
		{
			b.T("COMMIT");
			CoJ cQ = b.F();
			if (!cQ.T())
			{
				throw CWK.P("QueryException",
					"Unexpected token encountered: [{0}].",
					new object[]
					{
						cQ.m
					});
			}
		}

		public override object WO()
		{
			CQK cQK = new CQK(null);
			cQK.kl(this);
			object result = cQK;
			return result;
		}

		protected override void kl(CQS b)
		{
			base.kl(b);
		}
	}
}
