/*
 * An empty class; ERR holds one in its state field and shares it with its clones.
 */
namespace sx230X
{
	internal class ERp
	{
		public ERp()
		{
		}
	}
}
