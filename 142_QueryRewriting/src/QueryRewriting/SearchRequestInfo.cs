/*
 * Carries nine values for a search request: eight strings and a long count. They are set once by
 * the constructor, or default to empty strings and zero. Clone returns a memberwise copy.
 */
namespace QueryRewriting
{
	internal sealed class SearchRequestInfo : KeyBase
	{
		/// <summary>
		/// Arguments are stored under fields of the same name. Their order is version, count,
		/// algorithm, cipherAlgorithm, optionalParams, salt, paramValue, sessionAlgorithm,
		/// sessionKeyLength. SearchResultItem takes salt before count instead.
		/// </summary>
		public SearchRequestInfo(string _version, long _count, string _algorithm, string _cipherAlgorithm, string _optionalParams, string _salt, string _paramValue, string _sessionAlgorithm, string _sessionKeyLength)
		{
			this.optionalParams = _optionalParams;
			this.algorithm = _algorithm;
			this.cipherAlgorithm = _cipherAlgorithm;
			this.version = _version;
			this.salt = _salt;
			this.paramValue = _paramValue;
			this.count = _count;
			this.sessionAlgorithm = _sessionAlgorithm;
			this.sessionKeyLength = _sessionKeyLength;
		}

		public SearchRequestInfo()
		{
			this.optionalParams = "";
			this.algorithm = "";
			this.cipherAlgorithm = "";
			this.version = "";
			this.salt = "";
			this.paramValue = "";
			this.count = 0L;
			this.sessionAlgorithm = "";
			this.sessionKeyLength = "";
		}

		public override object Clone()
		{
			object result = base.MemberwiseClone();
			return result;
		}

		private string salt;

		private long count;

		private string paramValue;

		private string cipherAlgorithm;

		private string optionalParams;

		private string algorithm;

		private string sessionKeyLength;

		private string sessionAlgorithm;

		private string version;
	}
}
