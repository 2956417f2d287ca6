namespace dvo160b {

	/// <summary>
	/// Represents the list of parsed application argument values.
	/// <p>
	/// It allows querying whether an option is present and
	/// retrieving the string value given for an option.
	/// </p>
	/// 
	/// </summary>
	internal class CommandLine
	{
		/** the processed options */
		private TypedList<CommandOption> options = new TypedList<CommandOption>();

		/// <summary>
		/// Query to see if an option has been set.
		/// 
		/// </summary>
		/// <param name="name">
		///            Short or long name of the option </param>
		/// <returns> true if set, false if not </returns>
		public bool HasOption(string name)
		{
			// If no option matches, FindOption returns null, and the result is true only if a null
			// entry was added.
			return options.Contains(FindOption(name));
		}

		/// <summary>
		/// Returns the values given for the option. Returns null if the option
		/// doesn't exist or has no values.
		/// 
		/// </summary>
		/// <param name="name">
		///            the option name
		/// </param>
		/// <returns> Values of the argument of the option </returns>
		private string[] GetOptionValues(string name)
		{
			// Values from every matching entry are gathered. An option seen twice is added twice,
			// so its values appear twice.
			TypedList<string> values = new TypedList<string>();
			foreach (CommandOption option in options)
			{
				if (name.Equals(option.GetShortName()) || name.Equals(option.GetLongName()))
				{
					values.AddAll(option.GetValues());
				}
			}
			return values.IsEmpty() ? null : (string[])values.ToArray(typeof(string));
		}

		/// <summary>
		/// Retrieve the first value of an option.
		/// <p>
		/// Returns null if the option is not in this command line.
		/// </p>
		/// </summary>
		/// <param name="name">
		///            short or long name of the option </param>
		/// <returns> the first value for this option </returns>
		public string GetOptionValue(string name)
		{
			string[] values = this.GetOptionValues(name);
			// Only the first value is returned, so a repeated option keeps its earliest value.
			return values == null ? null : values[0];
		}

		private CommandOption FindOption(string name)
		{
			// The name is normalized before matching, presumably to accept input with a leading
			// dash as well as a bare name.
			name = OptionUtil.StripLeadingHyphens(name);
			foreach (CommandOption option in options)
			{
				if (name.Equals(option.GetShortName()) || name.Equals(option.GetLongName()))
				{
					return option;
				}
			}
			return null;
		}

		/// <summary>
		/// Add a processed option.
		/// 
		/// </summary>
		/// <param name="option">
		///            the processed option </param>
		internal void AddOption(CommandOption option)
		{
			options.Add(option);
		}
	}

}
