using System;

namespace ConnectionProperties
{
	/// <summary>
	/// Type parameter TResult is what Convert builds from a connection.
	/// </summary>
	interface IConverter<TResult>
	{
		TResult Convert(BaseConnection connection);
    }
}
