using System;
using QueryEngine;

namespace QueryEngine
{
	/// <summary>
	/// Implementation of the SQL HASHBYTES function.
	/// Uses a string algorithm and base input/binary and returns binary
	///
	/// algos:
	/// - MD5
	/// - SHA1
	/// - SHA2_256
	/// - SHA2_512
	/// - SHA3_224
	/// - SHA3_256
	/// - SHA3_384
	/// - SHA3_512
	/// </summary>
	internal class HashBytesFunction: FunctionBase {
		/// <summary>
		/// Exactly two arguments: the algorithm name, then the input.
		/// </summary>
		public HashBytesFunction() : base("HASHBYTES", 1, 2, 2) {
		}

		/// <summary>
		/// Two parameters are required.
		/// </summary>
		public override object Go(EvaluationContextBase context, object[] args)
		{
			ValidateArguments(args);

			// A null in either argument gives a null result, without validating the algorithm.
			if (IsNull(args[0]) || IsNull(args[1])) {
				return null;
			}

			// The name is lower-cased, so "SHA2_256" and "sha2_256" match alike.
			string algo = args[0].ToString().ToLower();

			if (args[1] is string || args[1] is byte[]) {
				byte[] input = null;

				if (args[1] is string) {
					// String input is converted to bytes by StringUtil.GetBytes before hashing.
					input = StringUtil.GetBytes((string)args[1]);
				} else if (args[1] is byte[]) {
					input = (byte[])args[1];
				}

				// supported algorithms: MD5, SHA1, SHA-256, SHA-512, SHA3-224, SHA3-256, SHA3-384, SHA3-512

				if (algo.Equals("md5")) {
					return ColumnBinder.ComputeHash("MD5", input);
				} else if (algo.Equals("sha1")) {
					return ColumnBinder.ComputeHash("SHA-1", input);
				} else if (algo.Equals("sha2_256")) {
					return ColumnBinder.ComputeHash("SHA-256", input);
				} else if (algo.Equals("sha2_512")) {
					return ColumnBinder.ComputeHash("SHA-512", input);
				} else if (algo.Equals("sha3_224")) {
					return ColumnBinder.ComputeHash("SHA3-224", input);
				} else if (algo.Equals("sha3_256")) {
					return ColumnBinder.ComputeHash("SHA3-256", input);
				} else if (algo.Equals("sha3_384")) {
					return ColumnBinder.ComputeHash("SHA3-384", input);
				} else if (algo.Equals("sha3_512")) {
					return ColumnBinder.ComputeHash("SHA3-512", input);
				}
			}
			else
			{
				// This message key has no entry in ResourceMessages2, so it is shown in English in
				// every language.
				throw ResourceMessages2.CreateException("Function", ResourceMessages2.FormatMessage("The parameter is not valid for function HASHBYTES. Only string or binary inputs are accepted."));
			}
			// An unrecognized algorithm name returns null, not an error.
			return null;
		}
	}
}
