/*
 * Single Release method; the contract does not derive from System.IDisposable.
 */
namespace QueryRewriting {
	internal interface IDisposable2
	{
		void Release();
	}
}
