/*
 * Abstract base for visitable condition expressions. Its copy hook Sx copies nothing.
 */
namespace sx230X
{
    public abstract class Eva : EvT , EJK
	{
		public abstract bool TO();
		public abstract void TB();
		public abstract void BZ(EIx visitor);
		protected override void Sx(EvT source)
		{
		}
	}
}
