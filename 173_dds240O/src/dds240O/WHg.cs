/*
 * A name/value pair derived from dOt; v returns the name and d the value, and both are empty after
 * the default constructor.
 */
namespace dds240O
{
	internal sealed class WHg : dOt
	{
		private string name = "";
		private string value = "";
		public WHg() : base()
		{
		}
		public WHg(string name, string value) : base()
		{			
			this.name = name;
			this.value = value;
		}
		public string v()
		{
			string retVal = name;
			return retVal;
		}
		public string d()
		{
			string retVal = this.value;
			return retVal;
		}
	}
}
