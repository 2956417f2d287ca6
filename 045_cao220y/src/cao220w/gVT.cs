/*
 * gVT copies itself through NR, reports true from SH, and in JS passes input.kY one list built
 * from its own No() item.
 */
namespace cao220w
{
	class gVT : gRP  , gRK, gTZ, gTQ, gTC, gTn
	{
		public gVT(PVP column, gTQ owner, PAx table) : base(column, owner, table) { }
		protected gVT(gVT other) : base((gRK)other) { }
		protected override gRY NR()
        {
            gRY copy = new gVT(this);
            return copy;
        }
		public override gZZ JS(gZZ input)
        {
            PWQ factory = PWQ.O();
            Peg<Pei> items = new Peg<Pei>();
            // The list holds exactly this one item, so po receives a single-element Peg.
            items.Add(No());
            gZZ result = input.kY(factory.po(items));
            return result;
        }
		public override bool SH()
        {
            bool supported = true;
            return supported;
        }
	}
}
