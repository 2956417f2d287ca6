/*
 * Collects the whole response text in u, ignoring the content-type, setup, listener and column
 * hooks. On cg it writes the text as one attribute of a single output row, Base64-encoded with
 * pO.FW if the encoding option asks for it.
 */
namespace rxo220u
{
	internal partial class SVe : SVJ
	{
		private readonly SVe.Po encodingOption;
		private readonly string responseAttribute;
		protected internal Bk u = new Bk();
		private bool emitRow = true;
		public SVe(cef context) : base(context)
		{
			encodingOption = this.ParseEncoding(context.kc("RawResponseDialect_Encoding_Option"));
			// With the attribute option empty, the attribute name falls back to the static default
			// f, "response".
			responseAttribute = pO.YF(context.kc("RawResponseDialect_Response_Attr_Option")) ? f : context.kc("RawResponseDialect_Response_Attr_Option");
		}
		/// <summary>
		/// Passing false stops cg from emitting the row.
		/// </summary>
		public void d(bool value)
		{
			emitRow = value;
		}
		public override void JQ(string a)
		{
		}
		public override void Jg(cef a)
		{
		}
		public override void JX(object a)
		{
		}
		public override void cQ()
		{
		}
		public override void Iu(char[] chars, int offset, int count)
		{
			this.u.l(new string(chars, offset, count));
		}
		public override void cg()
		{
			if (emitRow)
			{
				O.Jg().Mo(true);
				O.aa(responseAttribute, this.GetResponseText());
				O.FL();
			}
		}
		private string GetResponseText()
		{
			return encodingOption == SVe.Po.Base64 ? pO.FW(this.u.E()) : this.u.E();
		}
		/// <summary>
		/// Only a value that pO.QN matches with "Base64" selects Base64, and anything else,
		/// including an empty value, selects Plain.
		/// </summary>
		private SVe.Po ParseEncoding(string option)
		{
			if (pO.QN(option, "Base64"))
			{
				return SVe.Po.Base64;
			}
			return SVe.Po.Plain;
		}
		public static string f = "response";
	}
}
