/*
 * Mutable attribute holder for one detail element that SefReader builds from a TEXT section; it is
 * filled through setters only.
 */
namespace DataProvider
{
	internal sealed class SefElement : BaseComponent
	{

		/// <summary>
		/// Level starts at 0, while min, max, length, offset, repeat and precision start at -1.
		/// Every string field starts empty rather than null, so any setter left uncalled keeps
		/// these values.
		/// </summary>
		public SefElement()
		{
			this.level = 0;
			this.minValue = -1;
			this.maxValue = -1;
			this.length = -1;
			this.offset = -1;
			this.repeat = -1;
			this.precision = -1;
		}

		public void SetLevel(int value)
		{
			this.level = value;
		}

		public void SetKeyword(string value)
		{
			this.keyword = value;
		}

		public void SetMinValue(int value)
		{
			this.minValue = value;
		}

		public void SetMaxValue(int value)
		{
			this.maxValue = value;
		}

		public void SetLength(int value)
		{
			this.length = value;
		}

		public void SetAlias(string value)
		{
			this.alias = value;
		}

		public void SetOffset(int value)
		{
			this.offset = value;
		}

		public void SetRepeat(int value)
		{
			this.repeat = value;
		}

		public void SetPattern(string value)
		{
			this.pattern = value;
		}

		public void SetFormat(string value)
		{
			this.format = value;
		}

		public void SetUnit(string value)
		{
			this.unit = value;
		}

		public void SetPrecision(int value)
		{
			this.precision = value;
		}

		public void SetCaption(string value)
		{
			this.caption = value;
		}

		private int level;

		private string keyword = "";

		private int minValue;

		private int maxValue;

		private int length;

		private string alias = "";

		private int offset;

		private int repeat;

		private string pattern = "";

		private string format = "";

		private string unit = "";

		private int precision;

		private string caption = "";
	}
}
