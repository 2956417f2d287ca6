/*
 * Abstract condition node adding PA, PW and a visitor entry; vJ copies nothing.
 */
namespace eg220n
{
	internal abstract class EIq : EID, EnX
	{

		public abstract bool PA();

		public abstract void PW();

		public abstract void vn(Enw visitor);

		protected override void vJ(EID source)
		{
		}

		protected EIq() : base()
		{
		}
	}
}
