/*
 * Stores a code with its label, order and length, fixed at construction; SefDocument.AddCode keys
 * it by that code.
 */
namespace DataProvider
{
	internal sealed class SefDefinition : BaseComponent
	{

		/// <summary>
		/// The parameterless form gives code "0", order and length 0, and an empty label.
		/// </summary>
		public SefDefinition()
		{
			this.code = "0";
			this.order = 0;
			this.length = 0;
		}

		public SefDefinition(string code, string label, int order, int length)
		{
			this.code = code;
			this.label = label;
			this.order = order;
			this.length = length;
		}

		public string GetCode()
		{
			string obj = this.code;
			return obj;
		}

		public string GetLabel()
		{
			string obj = this.label;
			return obj;
		}

		public int GetOrder()
		{
			int value = this.order;
			return value;
		}

		public int GetLength()
		{
			int value = this.length;
			return value;
		}

		private string code = "0";

		private string label = "";

		private int order;

		private int length;
	}
}
