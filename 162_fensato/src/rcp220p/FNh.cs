/*
 * Writes a request that executes a prepared statement. It writes a header with opcode 10, the
 * statement id after its length, then q, a flags byte of 1, the parameter count and each value
 * encoded with its parameter's type.
 */
namespace rcp220p 
{
	internal sealed class FNh : Fhm
	{
		// The prepared statement and its parameters.
		private readonly FNR statement;

		// The parameter values.
		private readonly WbK values;

		public FNh(byte version, short stream, short consistency, FNR prepared, WbK parameterValues) : base(version, stream, consistency)
		{
			statement = prepared;
			values    = parameterValues;
		}

		public override void hY(FhW writer)
		{
			Fjy.R(writer, B, 0, a, 10);
			writer.Ba(statement.cth.Length);
			writer.Bd(statement.cth);

			writer.Ba(q);
			writer.BI(1);
			writer.Ba(statement.w.Length);
			for (int index = 0; index < statement.w.Length; index++)
			{
				FRb parameter = statement.w[index];
				// Values are read by position, so values must hold at least as many entries as the
				// statement has parameters.
				Wbe value = values.W(index);
				object data = value.k();
				Fjy.v(writer, parameter.P(), data);
			}
		}
	}
}
