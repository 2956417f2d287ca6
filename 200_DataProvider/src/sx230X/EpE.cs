// set the catalog/database/space right
using sx1653;
using sx3082;
using EvdeFen.ODBCm.amazonS3;

namespace sx230X
{
	//USE SPACENAME...
	public class EpE : EII
	{
		private string spaceName;

		public EpE(ERs scanner, IU schema) : base(schema)
		{
			scanner.a("USE");
			EmB.v(this, scanner);
			// The text of the token that d() returns becomes the space name.
			spaceName = scanner.d().A;
			// The statement is accepted only if scanner.u() is true after the name is read and the
			// name is non-null. Otherwise the error carries scanner.o().
			bool e = scanner.u() && spaceName != null;
			if (!e)
			{
				ERs lexer = scanner;
				string message = "Syntax error near [{0}]";
				object[] arguments = new object[1];
				arguments[0] = scanner.o();
				throw lexer.o(EKU.L(message, arguments));
			}
		}

		private EpE(IU schema) : base(schema)
		{
		}

		/// <summary>
		/// This is empty, so visitors get no callback for this statement, unlike ERZ, which reports
		/// itself first.
		/// </summary>
		public override void BZ(EIx visitor)
		{
		}

		public string m()
		{
			string b = spaceName;
			return b;
		}

		public override object lG()
		{
			EpE b = new EpE((IU)null);
			b.Sy(this);
			object c = b;
			return c;
		}

		protected override void Sy(EII source)
		{
			base.Sy(source);
			EpE other = (EpE)source;
			spaceName = other.spaceName;
		}
	}
}
