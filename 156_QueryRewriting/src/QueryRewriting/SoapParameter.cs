/*
 * Holds one SOAP parameter: a name, a value kept in a ByteBuffer2 set up with "UTF-8", and raw
 * attribute text. SoapClient writes these as one child element of the method element, and
 * ParseResponseParameters creates one per reply child.
 */
using System;


namespace QueryRewriting{
internal sealed class SoapParameter : Asn1Base{
		public SoapParameter() : this("", "", "") { }
		public SoapParameter(String name, String value) : this(name, value, "") { }

		private String name;
		private ByteBuffer2 value = new ByteBuffer2();
		private String attributes;

		/// <summary>
		/// The buffer is set up with UTF-8 before the value is stored into it. A null name or null
		/// attributes is tolerated by BuildRequestXml, which writes "".
		/// </summary>
		public SoapParameter(String name, String value, String attributes) {
			this.name = name;
			this.value.W("UTF-8");
			this.value.c(value);
			this.attributes = attributes;
		}

		public String GetName() {
			return name;
		} // GetName

		public String GetValue() {
			String sToReturn = value.X();
			return sToReturn;
		} // GetValue

		/// <summary>
		/// Passes begin and begin + len as the bounds, so the second argument is a length, not an
		/// end index.
		/// </summary>
		public byte[] GetValueChunk(int begin, int len) {
			return value.R(begin, begin + len);
		} // GetValueChunk

		public int GetValueLength() {
			return value.O();
		} // GetValueLength

		/// <summary>
		/// Returns the attribute text, which BuildRequestXml places after the element name.
		/// </summary>
		public String GetElementType() {
			return attributes;
		} // GetElementType

		public void SetName(String name) {
			this.name = name;
		} // SetName

		/// <summary>
		/// Adds to the existing value in the same buffer; it does not replace it.
		/// </summary>
		public void AppendValue(String v) {
			value.c(v);
		} // AppendValue

		public void SetElementType(String attributes) {
			this.attributes = attributes;
		} // SetElementType

		/// <summary>
		/// MemberwiseClone is shallow, so the clone and the original share one value buffer, and
		/// AppendValue on either changes both.
		/// </summary>
		public override Object Clone() {
			Object oToReturn = MemberwiseClone();

			return oToReturn;
		} // Clone
	}
}
