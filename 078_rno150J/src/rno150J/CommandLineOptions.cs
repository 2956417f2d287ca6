using System;

namespace rno150J {
	/// <summary>
	/// Represents a collection of options, which describe the possible options
	/// for a command-line.
	/// </summary>
	internal sealed class CommandLineOptions {
		private XFW<CommandLineOption> c=new XFW<CommandLineOption>();

		/// <summary>
		/// Add an option to the command-line
		/// </summary>
		/// <param name="opt">the option</param>
		/// <returns>the resulting Options list</returns>
		public CommandLineOptions AddOption(CommandLineOption opt) {
			c.Add(opt);
			return this;
		}

		/// <summary>
		/// Returns the options.
		/// </summary>
		/// <returns>the list of options</returns>
		public XFW<CommandLineOption> GetOptions() {
			return c;
		}
		
		/// <summary>
		/// Returns whether the specified long or short option name exists in the current options.
		/// </summary>
		/// <param name="key">The long or short name of the Option</param>
		/// <returns>True if the current option list contains a long or short name equal to key</returns>
		public bool HasOption(String key) {
			// Keys are normalized by pUJ.H before comparison, so raw tokens from the parser such
			// as "--port" match stored names.
			key=pUJ.H(key);
			foreach(object _c in c) {
				CommandLineOption pc=(CommandLineOption)_c;
				if(key.Equals(pc.GetShortName())||key.Equals(pc.GetLongName())) {
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Returns the option with the given name
		/// </summary>
		/// <param name="key">The short or long name of the Option</param>
		public CommandLineOption GetOption(String key) {
			// Returns the first match in insertion order. If two options share a name, later ones
			// are never found.
			key=pUJ.H(key);
			foreach(object _c in c) {
				CommandLineOption pc=(CommandLineOption)_c;
				if(key.Equals(pc.GetShortName())||key.Equals(pc.GetLongName())) {
					return pc;
				}
			}
			return null;
		}
	}
}
