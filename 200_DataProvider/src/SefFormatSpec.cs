/*
 * Holds format limits fixed by the constructor: delimiter and quote characters, minimum and
 * maximum length, and minimum and maximum count.
 */
namespace DataProvider
{
	internal sealed class SefFormatSpec : BaseComponent
	{

		/// <summary>
		/// The parameterless form leaves both characters as '\0' and all four limits at 0.
		/// </summary>
		public SefFormatSpec()
		{
			this.delimiter = '\0';
			this.quote = '\0';
			this.minLength = 0;
			this.maxLength = 0;
			this.minCount = 0;
			this.maxCount = 0;
		}

		public SefFormatSpec(char delimiter, char quote, int minLength, int maxLength, int minCount, int maxCount)
		{
			this.delimiter = delimiter;
			this.quote = quote;
			this.minLength = minLength;
			this.maxLength = maxLength;
			this.minCount = minCount;
			this.maxCount = maxCount;
		}

		public char GetDelimiter()
		{
			char value = this.delimiter;
			return value;
		}

		public char GetQuote()
		{
			char value = this.quote;
			return value;
		}

		public int GetMinLength()
		{
			int value = this.minLength;
			return value;
		}

		/// <summary>
		/// Returns the maximum length passed to the constructor.
		/// </summary>
		public int GetPath()
		{
			int value = this.maxLength;
			return value;
		}

		public int GetMinCount()
		{
			int value = this.minCount;
			return value;
		}

		public int GetMaxCount()
		{
			int value = this.maxCount;
			return value;
		}

		private char delimiter;

		private char quote;

		private int minLength;

		private int maxLength;

		private int minCount;

		private int maxCount;
	}
}
