namespace dvo160b {

	/// <summary>
	/// Parser implementation. Parses the command-line.
	/// </summary>
	internal sealed class CommandLineParser
	{
		/// <summary>
		/// The parsed command line </summary>
		private CommandLine commandLine;

		/// <summary>
		/// The  Options </summary>
		private OptionSet options;

		/// <summary>
		/// Parses the specified command-line arguments </summary>
		///  <param name="definitions"> The known options
		///  </param>
		///  <param name="args"> The command-line arguments
		///  </param>
		///  <returns> The parsed command line
		///  </returns>
		/// <exception cref="CommandLineException"> thrown for an unknown option or a missing argument </exception>
		public CommandLine Parse(OptionSet definitions, string[] args)
		{
			// Option definitions are shared objects, so values from an earlier parse are cleared
			// first to stop them piling up.
			TypedList<CommandOption> all = definitions.GetOptions();
			foreach (CommandOption definition in all)
			{
				definition.ClearValues();
			}
			options = definitions;
			commandLine = new CommandLine();
			if (null == args)
			{
				args = new string[0];
			}
			int index;
			for (index = 0; index < args.Length; index++)
			{
				string arg = args[index];
				// Arguments that do not start with "-" and are not consumed as values are ignored.
				if (arg.StartsWith("--") || arg.StartsWith("-"))
				{
					string name = arg;
					if (!definitions.HasOption(name))
					{
						throw new CommandLineException("CommandLineParser", KlH.Format(rno150J.ErrorMessages.UnrecognizedOption, new string[] { name }));
					}
					CommandOption option = options.GetOption(name);
					if (option.HasArg())
					{
						string next = index < args.Length - 1 ? args[index + 1] : null;
						// The next argument counts as a value unless it looks like an option and
						// is also a known option name. This way a negative number or a
						// dash-prefixed password can still be taken as a value.
						bool isValue = next != null && (!next.StartsWith("--") && !next.StartsWith("-") || !definitions.HasOption(next));
						if (isValue)
						{
							option.AddValue(OptionUtil.StripLeadingAndTrailingQuotes(next));
							index++;
						} else if (!option.HasOptionalArg())
						{
							// A required argument that is missing throws, but an optional one
							// leaves the option present with no values.
							throw new CommandLineException("CommandLineParser", KlH.Format(rno150J.ErrorMessages.MissingArgument, new string[] { name }));
						}
					}
					commandLine.AddOption(option);
				}
			}
			return commandLine;
		}
       
	}

}
