using System;

namespace mivavik170B {
	/// <summary>
	/// Class that parses shell commands to be used in shell command queries.
	///
	/// The following mongodb shell commands are supported:
	///
	///		db.collection.find(filter[, projection])
	///
	///		db.getCollection('collection').find(filter[, projection])
	///
	/// This parser only extracts the needed field values and places them in an
	/// object representation of the shell command.
	/// </summary>
	internal sealed class gDP {
		private readonly string command;
		private readonly wTz tokenizer;
		/// <summary>
		/// Object representation of the shell command. Its contents are extracted by this parser object.
		/// </summary>
		private gDM parsed;

		public gDP(string command){
			this.command = command;
			// Splitting on every dot also splits dots inside the filter JSON; A() joins the find
			// argument's tokens back.
			tokenizer = new wTz(this.command, ".");
		}
		/// <summary>
		/// Returns true if more tokens are available for parsing.
		/// </summary>
		private bool HasMoreTokens(){
			bool result = tokenizer.rH();
			return result;
		}
		/// <summary>
		/// Extracts the field values from the shell command. Tokenization is done using
		/// dots, raising an exception if the mongodb shell command is not valid.
		/// </summary>
		public void A(){
			// The first dot-separated token must be "db".
			bool flag = HasMoreTokens() && VD.vG("db", tokenizer.n());
			if (!flag){
				throw new HY("ShellCmdParser", "The command must start with the 'db' keyword.");
			}

			wgD<string> collectionParts = new wgD<string>();

			while (HasMoreTokens()){
				// Will read "collection", "getCollection('collection')", etc.
				string token = tokenizer.n();

				flag = token == null;
				if (!flag){
					// Every token before find becomes part of the collection name, for example
					// "getCollection('c')".
					flag = !token.StartsWith("find(");
					if (!flag){
						while (!token.EndsWith(")") && HasMoreTokens()){
							token = token + "." + tokenizer.n();
						}
						flag = !token.EndsWith(")");
						if (!flag){
							string arguments = wuo.F(token, token.IndexOf("(") + 1, token.Length - 1);
							parsed = new gDI(collectionParts, arguments);
						} else{
							string source = "ShellCmdParser";
							string format = "The command '{0}' is missing closing symbol ')'.";
							string[] args = new string[1];
							args[0] = token;
							throw new HY(source, VD.vT(format, args));
						}
					} else{
						// A token after find is rejected, so the command must end with find.
						flag = parsed == null;
						if (!flag){
							throw new HY("ShellCmdParser", "Only the find command is currently supported.");
						}

						collectionParts.Add(token);
					}
				}
			}

			flag = !(parsed == null);
			if (!flag){
				throw new HY("ShellCmdParser", "Only the find command is currently supported.");
			}
		}
		/// <summary>
		/// Return the parsed contents.
		/// </summary>
		public gDM i(){
			gDM result = parsed;
			return result;
		}
		/// <summary>
		/// Splits a string at the commas that are outside of braces.
		/// </summary>
		public static string[] h(string text){
			int depth = 0;
			wgD<string> parts = new wgD<string>();
			wuq current = new wuq();
			for (int index = 0; text != null && index < text.Length; index++){
				char character = text[index];

				bool flag = !(character == '{');
				if (!flag){
					depth++;
				}

				flag = !(character == '}');
				if (!flag){
					depth--;
				}

				// Commas are split on only at brace depth 0; commas inside brackets or strings at
				// that depth still split.
				flag = ',' != character || !(0 == depth);
				if (!flag){
					parts.Add(current.ToString());
					// The buffer is cleared, so a trailing empty part is not added at the end.
					current.i(0);
				} else{
					current.rp(character);
				}
			}

			// Add the last part.
			bool isEmpty = current.C() <= 0;
			if (!isEmpty){
				parts.Add(current.ToString());
			}

			string[] result = parts.J(typeof (string));
			return result;
		}
	}
}
