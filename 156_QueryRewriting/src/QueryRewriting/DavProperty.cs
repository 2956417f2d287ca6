namespace QueryRewriting
{


	internal sealed class DavProperty : Asn1Base
	{
		private string mColumnName = "";
		private int mColumnID = 0;
		private string msValueType = "";
		private string mConstData = "";
		private string mNameSpace = "DAV:";
		private string msProperty="";

		public DavProperty() : this("DAV:", "", 0, "", "", "")
		{
		}
		public DavProperty(string nameSpace, string columnName, int columnID, string valueType, string constData, string property)
		{
			mNameSpace = nameSpace;
			mColumnName = columnName;
			mColumnID = columnID;
			msValueType = valueType;
			mConstData = constData;
			msProperty = property;
		}
		/// <summary>
		/// getter
		/// </summary>
		/// <returns></returns>
		public string GetValue()
		{
			return this.msProperty;
		}
		/// <summary>
		/// getter
		/// </summary>
		/// <returns></returns>
		public string GetLocalName()
		{
			return this.mColumnName;
		}
		/// <summary>
		/// getter
		/// </summary>
		/// <returns></returns>
		public string GetNamespace()
		{
			return this.mNameSpace;
		}
		/// <summary>
		/// getter
		/// </summary>
		/// <returns></returns>
		public int GetDepth()
		{
			return this.mColumnID;
		}
		/// <summary>
		/// getter
		/// </summary>
		/// <returns></returns>
		public string GetPrefix()
		{
			return this.msValueType;
		}
		/// <summary>
		/// getter
		/// </summary>
		/// <returns></returns>
		public string GetData()
		{
			return this.mConstData;
		}
		/// <summary>
		/// setter
		/// </summary>
		/// <param name="property"></param>
		public void SetValue(string property)
		{
			this.msProperty = property;
		}
		/// <summary>
		/// setter
		/// </summary>
		/// <param name="columnName"></param>
		public void SetLocalName(string columnName)
		{
			this.mColumnName = columnName;
		}
		/// <summary>
		/// setter
		/// </summary>
		/// <param name="nameSpace"></param>
		public void SetNamespace(string nameSpace)
		{
			this.mNameSpace = nameSpace;
		}
		/// <summary>
		/// setter
		/// </summary>
		/// <param name="columnID"></param>
		public void SetDepth(int columnID)
		{
			this.mColumnID = columnID;
		}
		/// <summary>
		/// setter
		/// </summary>
		/// <param name="valueType"></param>
		public void SetPrefix(string valueType)
		{
			this.msValueType = valueType;
		}
		/// <summary>
		/// setter
		/// </summary>
		/// <param name="constData"></param>
		public void SetData(string constData)
		{
			this.mConstData = constData;
		}

		public override object Clone()
		{
			return MemberwiseClone();
		}
	}

}
