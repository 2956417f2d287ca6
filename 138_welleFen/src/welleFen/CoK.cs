/*
 * Forwards YA and UJ unchanged to a single Coz instance that is created with the object.
 */
namespace welleFen
{
	internal class CoK : GU
	{
		private Coz handler = new Coz();

		public override Cmy<string> YA()
		{
			return handler.YA();
		}

		public override string UJ(string name, di context)
		{
			return handler.UJ(name, context);
		}
	}
}
