namespace dvo160b {
	using System;
	using System.Text;

	/// <summary>
	/// Prints the daemon's usage: one line per option with its names, argument and description.
	/// </summary>
	internal sealed class HelpPrinter
	{
		internal void PrintHelp(string serverName, OptionSet options)
		{
			Console.WriteLine("usage: " + serverName + " [options]");
			foreach (CommandOption option in options.GetOptions())
			{
				StringBuilder line = new StringBuilder(" ");
				if (!KlH.IsNullOrEmpty(option.GetShortName()))
				{
					line.Append("-").Append(option.GetShortName());
					if (option.HasLongName())
					{
						line.Append(", ");
					}
				}
				if (option.HasLongName())
				{
					line.Append("--").Append(option.GetLongName());
				}
				if (option.HasArg())
				{
					string argName = option.HasArgName() ? option.GetArgName() : "arg";
					line.Append(option.HasOptionalArg() ? " [<" + argName + ">]" : " <" + argName + ">");
				}
				Console.WriteLine(line.ToString());
				Console.WriteLine("     " + option.GetDescription());
			}
		}
	}

}
