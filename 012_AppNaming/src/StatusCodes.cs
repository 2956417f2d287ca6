namespace App.Naming
{
	/// <summary>
	///Lists the possible status codes.
	/// </summary>

	internal sealed class StatusCodes : CC
	{
		/// <summary>
		/// The static constructor runs before any member of StatusCodes is first used, so these
		/// three codes are set by then.
		/// </summary>
		static StatusCodes()
		{
			Ok = 0;
			Started = 1;
			Error = 2;
		}
	}
}
