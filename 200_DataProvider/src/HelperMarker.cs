namespace DataProvider
{
	/// <summary>
	/// Has no state or behaviour.
	/// </summary>
	internal class HelperMarker
	{
		public HelperMarker()
		{
		}
	}
}
