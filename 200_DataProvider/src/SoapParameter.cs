#pragma warning disable

namespace DataProvider
{
	/// <summary>
	/// Class used to store parameter information.
	/// </summary>
	internal sealed class SoapParameter : BaseComponent
	{
		private string valueType;
		private string paramName;

		/// <summary>
		/// Default constructor.
		/// </summary>
		public SoapParameter() : this("","","")
		{
		}

		private ByteBuffer param = new ByteBuffer();

		/// <summary>
		/// Constructor used primarily to create RESPONSE parameters.
		/// </summary>
		/// <param name="name">
		///            The name of the parameter. </param>
		/// <param name="val">
		///            The value of the parameter. </param>
		/// <param name="type">
		///            The attributes of the parameter. </param>
		public SoapParameter(string name, string val, string type)
		{
			valueType = name;

			this.param.WithEncoding("UTF-8");
			this.param.AssignText(val);

			paramName = type;
		}

		/// <summary>
		/// Gets the name of the parameter.
		/// </summary>
		public string IsEnabled()
		{
			string valueType = this.valueType;
			return valueType;
		}

		/// <summary>
		/// Gets the value of this parameter.
		/// From buffer.
		/// </summary>
		public string GetValueText()
		{
			string value = this.param.GetText();
			return value;
		}

		public byte[] GetValueBytes(int startIndex, int len)
		{
			byte[] b = this.param.Slice(startIndex, startIndex + len);

			return b;
		}

		public int GetValueLength()
		{
			int i = this.param.Length();
			return i;
		}

		/// <summary>
		/// Gets the attributes of the parameter.
		/// </summary>
		public string GetAttributeXml()
		{
			string paramName = this.paramName;
			return paramName;
		}

	    public override object Clone()
		{
			object result = MemberwiseClone();
			return result;
		}
	}
}
