/*
 * Single parameterless Reset.
 */
namespace QueryRewriting {
	internal interface IResettable
	{
		void Reset();
	}
}
