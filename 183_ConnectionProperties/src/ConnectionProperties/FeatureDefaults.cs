namespace ConnectionProperties
{
	internal static class FeatureDefaults
	{
		/// <summary>
		/// This always returns false, so any path guarded by this check stays disabled.
		/// </summary>
		public static bool IsFeatureEnabled()
		{
			return false;
		}
	}
}
