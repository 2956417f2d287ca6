namespace ConnectionProperties
{
	/// <summary>
	/// This is not System.IDisposable, so instances cannot be used in a using statement through
	/// this interface.
	/// </summary>
	interface IDisposer
	{
		void Dispose();

    }
}
