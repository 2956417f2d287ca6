/*
 * Passes ICommand's GetValues and TranslateText to a ProviderCore created in the constructor and
 * returns its results unchanged.
 */
using System.Windows.Forms;

namespace App.Errors
{
	class ProviderAdapter : ICommand
	{
		private ProviderCore core = null;

		public ProviderAdapter()
		{
			core = new ProviderCore();
		}

		public override ResultBox<string> GetValues()
		{
			ResultBox<string> i = this.core.dN();
			return i;
		}

		public override string TranslateText(string id, ConnectionInfo dbs)
		{
			string text = this.core.Ti(id, dbs);
			return text;
		}
	}
}
