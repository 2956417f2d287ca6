/*
 * Settings and AmR states shared by reference down from a ProxySession to its sources, catalogs
 * and objects; ResetStates returns all four state fields to Unfilled.
 */
namespace QueryRewriting
{
	internal sealed class ProxyOptions
	{
		public string[] TableNames = null;
		public bool IsEnabled = false;
		public bool IsReadOnly = false;
		public AmR TableState = AmR.Unfilled;
		public AmR ViewState = AmR.Unfilled;
		public AmR ColumnState = AmR.Unfilled;
		public AmR ObjectState = AmR.Unfilled;
		public AgZ Provider;

		public void ResetStates()
		{
			this.TableState = AmR.Unfilled;
			this.ViewState = AmR.Unfilled;
			this.ColumnState = AmR.Unfilled;
			this.ObjectState = AmR.Unfilled;
		}
	}
}
