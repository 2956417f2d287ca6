using System;

namespace rno150J {
	/// <summary>
	/// Command-Line parser to parser arguments using the given options list
	/// </summary>
	internal sealed class CommandLineParser {
		private CommandLine op;
		private CommandLineOptions c;
		/// <summary>
		/// Parses the arguments according to the specified options.
		/// </summary>
		/// <param name="_c">the options</param>
		/// <param name="args">the arguments</param>
		public CommandLine Parse(CommandLineOptions _c, string[] args) {
			XFW<CommandLineOption> options=_c.GetOptions();
			foreach(CommandLineOption option in options) {
				// Values are cleared first because option objects hold values between Parse calls
				// on the same options list.
				option.ClearValues();
			}
			c=_c;
			op=new CommandLine();

			if(args==null) {
				args=new string[0];
			}

			for(int f=0;f<args.Length;f++) {
				String arg=args[f];
				// Tokens not starting with "-" that are not consumed as a value are ignored
				// without error.
				if((arg.StartsWith("--")||arg.StartsWith("-"))) {
					String optname=arg;
					if(!_c.HasOption(optname)) {
						throw new XeW("CommandLineParser", XUG.CL(pUC.R, new string[] { optname }));
					}
					CommandLineOption o=c.GetOption(optname);
					if(o.HasArg()) {
						String value=(f<args.Length-1)?args[f+1]:null;
						// The next token becomes the value unless it starts with "-" and also
						// names a known option. "-5" as the value for -P is therefore accepted.
						Boolean aValue=(value!=null&&(!value.StartsWith("--")&&!value.StartsWith("-")||!_c.HasOption(value)));
						if(aValue) {
							o.AddValue(pUJ.b(value));
							f++;
						} else {
							if(!o.HasOptionalArg()) {
								// An option whose argument is required, followed by nothing or by
								// another known option, is an error. An optional-argument option
								// is recorded with no value.
								throw new XeW("CommandLineParser", XUG.CL(pUC.J, new string[] { optname }));
							}
						}
					}
					// A repeated option is added again. Its values pile up, and GetOptionValue
					// returns the first.
					op.AddOption(o);
				}
			}
			return op;
		}
	}
}
