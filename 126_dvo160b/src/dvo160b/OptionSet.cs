namespace dvo160b {

	/// <summary>
	/// A collection of <see cref="CommandOption"/> objects, which
	/// describe the possible options for a command-line.
	/// </summary>
	internal sealed class OptionSet
	{
		/// <summary>
		/// Adds an option to this set.
		/// 
		/// </summary>
		/// <param name="option"> the option to add </param>
		/// <returns> the resulting Options instance </returns>
		public OptionSet AddOption(CommandOption option)
		{
			options.Add(option);
			return this;
		}

		/// <summary>
		/// Returns the Options for this instance.
		/// 
		/// </summary>
		/// <returns> the options </returns>
		public TypedList<CommandOption> GetOptions()
		{
			return options;
		}

		/// <summary>
		/// Returns whether an option with the specified name is known. </summary>
		/// <param name="name"> short or long name of the option </param>
		/// <returns> Whether this option is known </returns>
		public bool HasOption(string name)
		{
			// Lookup checks short names and long names together, so a short name that equals
			// another option's long name would be ambiguous, and the first option added wins.
			name = OptionUtil.StripLeadingHyphens(name);
			foreach (CommandOption option in options)
			{
				if (name.Equals(option.GetShortName()) || name.Equals(option.GetLongName()))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Retrieves the option object given the long or short option as a string
		/// </summary>
		/// <param name="name"> short or long name of the option </param>
		/// <returns> Corresponding option object </returns>
		public CommandOption GetOption(string name)
		{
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
		/// The list of known options </summary>
		private TypedList<CommandOption> options = new TypedList<CommandOption>();
	}

}
