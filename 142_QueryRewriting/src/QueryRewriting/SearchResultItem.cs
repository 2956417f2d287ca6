/*
 * Holds eight strings and a long count for one result, defaulting to empty strings and zero. Only
 * owner, group and hash can be read back. Clone gives a memberwise copy.
 */
namespace QueryRewriting
{
	internal sealed class SearchResultItem : KeyBase
	{
		/// <summary>
		/// Parameters are stored by position, not by name: the seventh goes to owner, the eighth to
		/// group and the ninth to hash.
		/// </summary>
		public SearchResultItem(string _version, string _algorithm, string _cipherAlgorithm, string _optionalParams, string _salt, long _count, string _paramValue, string _sessionAlgorithm, string _sessionKeyLength)
		{
			this.version = _version;
			this.algorithm = _algorithm;
			this.cipherAlgorithm = _cipherAlgorithm;
			this.optionalParams = _optionalParams;
			this.salt = _salt;
			this.count = _count;
			this.owner = _paramValue;
			this.group = _sessionAlgorithm;
			this.hash = _sessionKeyLength;
		}

		public SearchResultItem()
		{
			this.version = "";
			this.algorithm = "";
			this.cipherAlgorithm = "";
			this.optionalParams = "";
			this.salt = "";
			this.count = 0L;
			this.owner = "";
			this.group = "";
			this.hash = "";
		}

		public string GetOwner()
		{
			string result = this.owner;
			return result;
		}

		public string GetGroup()
		{
			string result = this.group;
			return result;
		}

		public string GetHash()
		{
			string result = this.hash;
			return result;
		}

		public override object Clone()
		{
			object result = base.MemberwiseClone();
			return result;
		}

		private string salt;

		private long count;

		private string optionalParams;

		private string cipherAlgorithm;

		private string algorithm;

		private string version;

		private string hash;

		private string group;

		private string owner;
	}
}
