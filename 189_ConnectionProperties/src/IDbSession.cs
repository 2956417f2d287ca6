using System.Data.Common;

namespace ConnectionProperties
{
	/// <summary>
	/// Every session is also an ITokenReader.
	/// </summary>
	interface IDbSession : ITokenReader
	{
		ParameterSet GetRequest();

		ConnectionOptions2 GetSession();

		string GetUser();

		string GetHost();

		IDbWriter Execute(CacheOptions options);

		void Bind(object value);

		void SetTimeout(int timeout);

		DbTransaction GetTransaction();
    }
}
