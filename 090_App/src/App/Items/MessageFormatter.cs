namespace App.Items
{
	internal static class MessageFormatter
	{
		/// <summary>
		/// Fills the {0}, {1}, ... places of a message.
		/// </summary>
		public static string n(string format, params object[] args)
		{
			return string.Format(format, args);
		}
	}
}
