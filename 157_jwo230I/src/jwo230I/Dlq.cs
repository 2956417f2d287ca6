using aF=System.Data.Common;
using System;
using System.Data.Common;
using System.Security.Cryptography.X509Certificates;

namespace jwo230I
{
	/// This class decides which statements can be sent to the REST interface.
	internal
	class Dlq : DNY
	{
		/// Calls its superclass constructor with the type of service to target.
		public
		Dlq
		(
		) : base
		(
			"REST"
		)
		{
		}

		/// Determines whether the generated statement can be performed on the
		/// target service, and reports the outcome.
		protected internal
		override
		EDj
		Nu()
		{
			if (! (N != null && N.AC() && N.R() == null))
			{
				return J(fIE.ADAPTER);
			}

			Dlf query;
			try
			{
				query = new Dlf("", "", dwb, S(), C());
				query.Q(true);
				query.t(g);
				((Dgx)query).H();
			}
			catch (Exception)
			{
				return J(fIE.NONE);
			}

			fIE result = fIE.NONE;
			Dfl<DxD> items = query.p().I();
			try
			{
				while (items.MoveNext())
				{
					DxD item = items.get_Current();
					result = fIE.FEATURE;
					if (item.N is EcD)
					{
						item.N = ((EcD)item.N).V();
					}

					X(item.N, item.K);
				}
			}
			finally
			{
				if (items != null)
				{
					((IDisposable)items).Dispose();
				}
			}

			J(result);
			return null;
		}

		/// Indicates whether the join can be handled by this API.
		protected internal
		override
		bool
		FL
		(
			ERN statement
		)
		{
			return statement is EcU;
		}

		/// Indicates whether the current service supports LIKE filters.
		protected internal
		override
		bool
		Fc
		(
			ERU statement
		)
		{
			return true;
		}

		/// Indicates whether the current service supports OR filters.
		protected internal
		override
		bool
		FB
		(
			ERU statement
		)
		{
			return true;
		}

		/// Indicates whether the current service supports AND filters.
		protected internal
		override
		bool
		Fd
		(
			ERU statement
		)
		{
			return true;
		}

		/// Indicates whether the current service supports NOT filters.
		protected internal
		override
		bool
		Fo
		(
			ERU statement
		)
		{
			return false;
		}

		/// Indicates whether the current service supports sub-SELECT statements.
		protected internal
		override
		bool
		Fs
		(
			ERz statement
		)
		{
			return false;
		}

		/// Indicates whether the current service supports set operations.
		protected internal
		override
		bool
		FE
		(
			EUU statement
		)
		{
			return false;
		}

		/// Rates a column for probing: 1 for the table's own columns, 100 for
		/// filterable columns that support IN, 1 for other filterable columns when
		/// subresource URLs are used, and -1 otherwise.
		protected internal
		override
		int
		TK
		(
			Ezf column
		)
		{
			if (DNN.U(S(), column))
			{
				return 1;
			}

			if (! Hw.Hs(column.Lr("other:filterable"), false))
			{
				return -1;
			}

			if (column.Lr("other:supportedoperators").Contains("IN"))
			{
				return 100;
			}

			if (g)
			{
				return 1;
			}

			return -1;
		}

		/// Indicates whether the column should be visited first; never.
		protected internal
		override
		bool
		Tj
		(
			Ezf column
		)
		{
			return false;
		}
	}
}
