/*
 * Adapts one RemotingPage, created with the provider, to QPC by forwarding save, control, host and
 * disabled-message calls. SS returns "Remoting" and SX an empty string.
 */
using System.Windows.Forms;

namespace djo160V
{
	internal class RemotingPageProvider : QPC
	{
		private RemotingPage page = new RemotingPage();

		public string SX()
		{
			string a = "";
			return a;
		}

		public bool SY(QPg a)
		{
			bool b = page.Save(a);
			return b;
		}

		public Control SL()
		{
			Control a = page;
			return a;
		}

		public string SS()
		{
			string a = "Remoting";
			return a;
		}

		public void ST(QPE a)
		{
			page.SetHost(a);
		}

		public void Sf(string a)
		{
			page.SetDisabledMessage(a);
		}
	}
}
