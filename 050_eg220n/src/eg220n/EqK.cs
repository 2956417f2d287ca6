/*
 * An empty type with no state; ERZ only carries an instance across clones.
 */
namespace eg220n
{
	internal class EqK
	{
		public EqK()
		{
		}
	}
}
