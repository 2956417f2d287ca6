/*
 * Pairs one service's descriptive attributes with the collection of its operations.
 */
namespace rjo150g
{
	internal sealed class Xei
	{
		public XHs attributes = new XHs();
		public Xms operations = new Xms();
	}
}
