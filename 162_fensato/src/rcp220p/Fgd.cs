/*
 * Writes a request with opcode 11 that carries a list of three event names: status, topology and
 * schema changes.
 */
namespace rcp220p 
{
	internal class Fgd : Fhm
	{
		private Wjh<string> eventTypes;
		public Fgd(byte version, short stream) : base(version, stream, 1)
		{
			eventTypes = new Wjh<string>();

			eventTypes.Add("STATUS_CHANGE");
			eventTypes.Add("TOPOLOGY_CHANGE");
			eventTypes.Add("SCHEMA_CHANGE");
		}

		public override void hY(FhW writer)
		{
			Fjy.R(writer, B, 0, a, 11);
			Fjy.gO(writer, eventTypes);
		}
	}
}
