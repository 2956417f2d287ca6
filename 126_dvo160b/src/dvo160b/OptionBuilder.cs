namespace dvo160b {

	/// <summary>
	/// Class for creating Option objects using the builder pattern.
	/// 
	/// 
	/// </summary>
	internal sealed class OptionBuilder
	{
		/// <summary>
		/// Resets the member variables to their default values. </summary>
		private void Reset()
		{
			description = null;
			argName = "arg";
			longName = null;
			required = false;
			this.argCount = -1;
			optionalArg = false;
		}

		/// <summary>
		/// Sets the long name for the Option that will be created. </summary>
		/// <param name="name"> The long name to set. </param>
		/// <returns> this builder instance </returns>
		public OptionBuilder WithLongName(string name)
		{
			longName = name;
			return this;
		}

		/// <summary>
		/// Indicate this option has a single value.
		/// </summary>
		public OptionBuilder HasArg()
		{
			this.argCount = 1;
			return this;
		}

		/// <summary>
		/// Sets the display name for the argument value.
		/// </summary>
		/// <param name="name"> the display name for the argument value.
		/// </param>
		public OptionBuilder WithArgName(string name)
		{
			argName = name;
			return this;
		}

		/// <summary>
		/// Indicates that this option can have a single optional value.
		/// 
		/// </summary>
		/// <returns> this builder instance </returns>
		public OptionBuilder HasOptionalArg()
		{
			this.argCount = 1;
			optionalArg = true;
			return this;
		}

		/// <summary>
		/// Sets the description for this option.
		/// 
		/// </summary>
		/// <param name="text"> The description of the option. </param>
		/// <returns> this builder instance </returns>
		public OptionBuilder WithDescription(string text)
		{
			description = text;
			return this;
		}

		/// <returns> an Option instance without a short name. 
		/// </returns>
		public CommandOption Create()
		{
			CommandOption option;
			bool hasLongName = !(this.longName == null);
			if (!hasLongName)
			{
				throw new CommandLineException("OptionBuilder", rno150J.ErrorMessages.LongOptionMissing);
			}
			option = this.Create(null);
			return option;
		}

		/// <summary>
		/// Create an Option using the current settings and with the specified short name.
		/// </summary>
		/// <param name="shortName"> the short representation of the Option </param>
		/// <returns> the Option instance </returns>
		public CommandOption Create(string shortName)
		{
			CommandOption option = null;
			// At least one non-empty name is needed. Passing an empty short name still stores ""
			// rather than null.
			bool hasName = !KlH.IsNullOrEmpty(shortName) || !KlH.IsNullOrEmpty(this.longName);
			if (!hasName)
			{
				throw new CommandLineException("OptionBuilder", rno150J.ErrorMessages.OptionMissing);
			}
			// The reset happens even if building fails, so a half-configured builder is never
			// reused.
			try
			{
				option = new CommandOption(shortName, description);
				option.SetLongName(this.longName);
				option.SetRequired(this.required);
				option.SetOptionalArg(this.optionalArg);
				option.SetArgCount(this.argCount);
				option.SetArgName(this.argName);
			} finally
			{
				this.Reset();
			}
			return option;
		}

		/// <summary>
		/// the name to display for arguments of this option </summary>
		private string argName;

		/// <summary>
		/// the number of argument values this option can have. </summary>
		private int argCount = -1;

		/// <summary>
		/// whether this option can have an optional argument </summary>
		private bool optionalArg;

		/// <summary>
		/// the option description </summary>
		private string description;

		/// <summary>
		/// the long represention of the option </summary>
		private string longName;

		/// <summary>
		/// this options specified is required </summary>
		private bool required;
	}

}
