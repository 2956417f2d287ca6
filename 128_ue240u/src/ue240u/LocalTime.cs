/*
 * Produces its text by passing itself and Style to a new lN and returning that lN's string.
 */
namespace ue240u 
{
	internal class LocalTime : lo
	{
		/// <summary>
		/// Read on every ToString call, so changing it affects later output.
		/// </summary>
		internal int Style = 1;
		internal LocalTime() : base() {}
		public override string ToString()
		{
			lN formatter = new lN(((lo)this), Style) ;
			string text = formatter.ToString() ;
			return text;
		}
	}
}
