/*
 * Single-member contract that exposes an integer position.
 */
namespace QueryRewriting {
	internal interface ICounter
	{
		int GetPosition();
	}
}
