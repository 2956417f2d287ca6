/*
 * Base record that holds an index, a label that starts empty, and a reset value.
 */
namespace DataProvider
{
	internal class SefRecordBase : BaseComponent
	{

		public SefRecordBase()
		{
			this.index = 0;
			this.resetValue = 0;
		}

		/// <summary>
		/// Sets the index back to 0 and stores value as the reset value.
		/// </summary>
		public void Reset(int value)
		{
			this.index = 0;
			this.resetValue = value;
		}

		public string GetLabel()
		{
			string obj = this.label;
			return obj;
		}

		public void SetLabel(string value)
		{
			this.label = value;
		}

		public int GetIndex()
		{
			int value = this.index;
			return value;
		}

		public void SetIndex(int value)
		{
			this.index = value;
		}

		private int index;

		private string label = "";

		private int resetValue;
	}
}
