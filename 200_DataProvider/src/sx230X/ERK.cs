/*
 * Pairs an integer code, read by L(), with an EvW parameter list read by i(). The one-argument
 * constructor supplies an empty list, and k and r are the code values 1 and 2.
 */
using sx1653;
using EvdeFen.ODBCm.amazonS3;

namespace sx230X
{
	public class ERK
	{
		public static readonly int k = 1;

		public static readonly int r = 2;

		private readonly int code;

		private readonly EIZ<EvW> parameters;

		public ERK(int extensionCode)
			: this(extensionCode, new EIZ<EvW>())
		{
		}

		public ERK(int extensionCode, EIZ<EvW> extensionParameters)
		{
			code = extensionCode;
			parameters = extensionParameters;
		}

		public int L()
		{
			int b = code;
			return b;
		}

		public EIZ<EvW> i()
		{
			EIZ<EvW> b = parameters;
			return b;
		}
	}
}
