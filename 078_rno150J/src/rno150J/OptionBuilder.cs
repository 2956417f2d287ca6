using System;

namespace rno150J {
	/// <summary>
	/// Builder class for creating Option objects. 
	/// </summary>
	internal sealed class OptionBuilder {
		/// <summary>
		/// Every field is restored to its default so one builder's settings never leak into the
		/// next option.
		/// </summary>
		private void Reset() {
			desc=null;
			arg="arg";
			l=null;
			required=false;
			argCount=-1;
			optionalArg=false;
		}

		private String l;
		private String desc;
		private String arg="arg";
		private Boolean required;
		private Boolean optionalArg;
		private int argCount=-1;
		
		/// <summary>
		/// Adds the long-name to the Builder.
		/// </summary>
		/// <returns>This Builder</returns>
		public OptionBuilder WithLongName(String name) {
			l=name;
			return this;
		}
		/// <summary>
		/// Exactly the same as calling argCount(1);
		/// </summary>
		/// <returns>this Builder</returns>
		public OptionBuilder HasArg() {
			argCount=1;
			return this;
		}
		/// <summary>
		/// Sets the display argument name in the description to the specified <code>name</code> and returns itself.
		/// </summary>
		/// <param name="name">the display argument name</param>
		/// <returns>This Builder</returns>
		public OptionBuilder WithArgName(String name) {
			arg=name;
			return this;
		}

		/// <summary>
		/// Takes one argument and marks it as optional.
		/// </summary>
		/// <returns>This Builder</returns>
		public OptionBuilder HasOptionalArg() {
			argCount=1;
			optionalArg=true;
			return this;
		}

		/// <summary>
		/// Adds the description to the Builder
		/// </summary>
		/// <param name="name">description</param>
		/// <returns>This Builder</returns>
		public OptionBuilder WithDescription(String name) {
			desc=name;
			return this;
		}
		
		/// <summary>
		/// Returns a <code>CommandLineOption</code> with the long name and description but no short name.
		/// </summary>
		/// <returns>This Option</returns>
		public CommandLineOption Create() {
			// An option without a short name must have a long name, or it could never be matched
			// on the command line.
			if(l==null){
				throw new XeW("OptionBuilder", pUC.x);
			}
			return Create(null);
		}
		
		/// <summary>
		/// Returns a <code>CommandLineOption</code> with the specified short name and the long name, description
		/// and argument settings of the Builder.
		/// </summary>
		/// <param name="name">the short name of the Option</param>
		/// <returns>the resulting Option instance</returns>
		public CommandLineOption Create(String name) {
			CommandLineOption option=null;
			if(XUG.DB(name) && XUG.DB(l)) {
				throw new XeW("OptionBuilder", pUC.P);
			}
			try {
				option=new CommandLineOption(name, desc);
				option.SetLongName(l);
				option.SetRequired(required);
				option.SetOptionalArg(optionalArg);
				option.SetArgCount(argCount);
				option.SetArgName(arg);
			} finally {
				Reset();
			}
			return option;
		}
	}
}
