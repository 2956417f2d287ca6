/*
 * Models a bar code element with one string value and two boolean flags. The constructor builds
 * the three field objects and registers them in apb in a fixed order, and the Set and Get methods
 * forward to those field objects.
 */
namespace QuickBooksAdapter
{
	internal sealed class BarCode : LineItemBase
	{
		public BarCode(object owner, string name, string returnName, int addMode, int modifyMode, int queryMode) : base(owner, name, returnName, addMode, modifyMode, queryMode)
		{
			this.BarCodeValue = new StringField(this, "", "BarCodeValue", "BarCodeValue", 1, 1, 2);
			this.AssignEvenIfUsed = new BoolField(this, false, "AssignEvenIfUsed", "AssignEvenIfUsed", 1, 1, 2);
			this.AllowOverride = new BoolField(this, false, "AllowOverride", "AllowOverride", 1, 1, 2);
			// The array length must equal the number of apc++ stores below, so adding a field
			// means enlarging it first or the extra store runs past the array.
			this.apb = new FieldDescriptor[3];
			this.apb[this.apc++] = this.BarCodeValue;
			this.apb[this.apc++] = this.AssignEvenIfUsed;
			this.apb[this.apc++] = this.AllowOverride;
			base.W("12.0");
			this.c();
		}

		/// <summary>
		/// Both tag pairs return the same text, so plain and XML output open and close the element
		/// identically.
		/// </summary>
		public override string GetOpenTag()
		{
			return "<BarCode>";
		}

		public override string GetCloseTag()
		{
			return "</BarCode>";
		}

		public override string GetXmlOpenTag()
		{
			return "<BarCode>";
		}

		public override string GetXmlCloseTag()
		{
			return "</BarCode>";
		}

		public void SetBarCodeValue(string value)
		{
			this.BarCodeValue.Assign(value);
		}

		public void SetAssignEvenIfUsed(bool value)
		{
			this.AssignEvenIfUsed.AssignWithFlag(value);
		}

		public void SetAllowOverride(bool value)
		{
			this.AllowOverride.AssignWithFlag(value);
		}

		public string GetBarCodeValue()
		{
			return this.BarCodeValue.GetValue();
		}

		public bool GetAssignEvenIfUsed()
		{
			return this.AssignEvenIfUsed.GetValue();
		}

		public bool GetAllowOverride()
		{
			return this.AllowOverride.GetValue();
		}

		internal StringField BarCodeValue;

		internal BoolField AssignEvenIfUsed;

		internal BoolField AllowOverride;
	}
}
