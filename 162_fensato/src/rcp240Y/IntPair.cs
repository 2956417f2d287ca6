/*
 * Groups two public mutable integers; being a class, copies of a reference share one instance.
 */
namespace rcp240Y
{	
	internal sealed class IntPair
	{	public int First;
		public int Second;
	}
	
}
