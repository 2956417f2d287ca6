/*
 * Collects the whole response as text and, in nc, pushes it as a single attribute of one output
 * item. The attribute is named by 'RawResponseDialect_Response_Attr_Option', or 'response' by
 * default. The text is passed through KK.Ch when the encoding option is Base64.
 */
using MelmeTro;
using cwh230R;
namespace dwo230R
{
	internal partial class jeU : jFp
	{
		private readonly jeU.nW encodingOption;
		private readonly string responseAttr;
		protected internal yI u = new yI();
		private bool pushOutput = true;
		public static string C = "response";

		/// <summary>
		/// The base constructor runs first and calls the empty sj and nn, so these options are read
		/// only after it returns.
		/// </summary>
		public jeU(MelmeTro.RSBContext context) : base(context)
		{
			encodingOption = ParseEncoding(context.GetInput("RawResponseDialect_Encoding_Option"));
			responseAttr = KK.aG(context.GetInput("RawResponseDialect_Response_Attr_Option")) ? C : context.GetInput("RawResponseDialect_Response_Attr_Option");
		}

		/// <summary>
		/// Passing false makes nc push nothing, leaving the collected text only in u.
		/// </summary>
		public void D(bool push)
		{
			pushOutput = push;
		}

		public override void sl(string text)
		{
		}

		public override void sj(MelmeTro.RSBContext context)
		{
		}

		public override void sy(object target)
		{
		}

		public override void nn()
		{
		}

		public override void Of(char[] buffer, int offset, int count)
		{
			u.R(new string(buffer, offset, count));
		}

		public override void nc()
		{
			bool skip = !pushOutput;
			if (!skip)
			{
				// Switches the output item to vector mode before setting the response attribute.
				V.GetOutputItem().UseVectorItem(true);
				V.SetOutput(responseAttr, this.GetResponseText());
				V.PushItem();
			}
		}

		private string GetResponseText()
		{
			string text = (this.encodingOption == jeU.nW.Base64) ? KK.Ch(u.T()) : u.T();
			return text;
		}

		/// <summary>
		/// Only an option that KK.Rd matches to 'Base64' selects Base64; an empty or any other
		/// value means Plain.
		/// </summary>
		private jeU.nW ParseEncoding(string option)
		{
			jeU.nW encoding;
			bool skip = !KK.Rd(option, "Base64");
			if (!skip)
			{
				encoding = jeU.nW.Base64;
			}
			else
			{
				encoding = jeU.nW.Plain;
			}

			return encoding;
		}
	}
}
