/*
 * Writes a prepare request: a header with opcode 9, followed by the query string.
 */
namespace rcp220p 
{
	internal class FgO : Fhm
	{
		// The query to prepare.
		private readonly string query;

		public FgO(byte version, short stream, short consistency, string statement) : base(version, stream, consistency)
		{
			query = statement;
		}

		public override void hY(FhW writer)
		{
			Fjy.R(writer, B, 0, a, 9);
			Fjy.gR(writer, query);
		}
	}
}
