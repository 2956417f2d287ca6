/*
 * Converts strings to and from a scheme{text} wrapper, where the scheme picks how the text is
 * changed. EncodedScheme runs bw.LF and bw.Lt, EncryptedScheme runs bl.h and bl.m with a key, and
 * any other scheme leaves the text as is. The h overloads encode and wrap, Q and the two-argument
 * G unwrap and decode, and the one-argument G only tests for a wrapper. Failures in the helpers
 * become a false return with an empty result instead of an exception.
 */
namespace renreVex {
	using System;

	internal sealed class AVV {
		private static System.String DefaultKey = "ENCRYPTION_KEY_PLACEHOLDER";
		private static System.String EncryptedScheme = "encrypted-dp";
		private static System.String EncodedScheme = "encoded-b64";

		public static bool h( System.String value, System.String scheme, out System.String result ) {
			return AVV.h( value, DefaultKey, scheme, out result );
		}

		public static bool h( System.String value, System.String key, System.String scheme, out System.String result ) {
			result = System.String.Empty;
			// A null or empty scheme falls back to EncodedScheme, and scheme names match without
			// regard to case.
			if ( System.String.IsNullOrEmpty( scheme ) ) {
				scheme = EncodedScheme;
			}
			try {
				System.String encoded;
				if ( System.String.Equals( EncodedScheme, scheme, System.StringComparison.InvariantCultureIgnoreCase ) ) {
					encoded = bw.LF( value );
				} else {
					if ( System.String.Equals( EncryptedScheme, scheme, System.StringComparison.InvariantCultureIgnoreCase ) ) {
						encoded = bl.h( value, key, true );
					} else {
						encoded = value;
					}
				}
				// Wrap strips any wrapper already present, so encoded text shaped like x{y} ends
				// up as scheme{y}.
				result = AVV.Wrap( encoded, scheme );
				return true;
			} catch {
				return false;
			}
		}

		public static bool G( System.String value, out System.String result ) {
			return AVV.Q( value, DefaultKey, out result );
		}

		public static bool Q( System.String value, System.String key, out System.String result ) {
			result = System.String.Empty;
			System.String scheme;
			System.String inner = AVV.Unwrap( value, out scheme );
			if ( System.String.IsNullOrEmpty( scheme ) ) {
				scheme = null;
			}
			try {
				System.String decoded;
				if ( System.String.Equals( EncodedScheme, scheme, System.StringComparison.InvariantCultureIgnoreCase ) ) {
					decoded = bw.Lt( inner );
				} else {
					if ( System.String.Equals( EncryptedScheme, scheme, System.StringComparison.InvariantCultureIgnoreCase ) ) {
						decoded = bl.m( inner, key, true );
					} else {
						// An unknown or absent scheme returns the original value with its wrapper
						// included, so other{abc} comes back whole.
						decoded = value;
					}
				}
				result = decoded;
				return true;
			} catch {
				return false;
			}
		}

		public static bool G( System.String value ) {
			System.String scheme;
			AVV.Unwrap( value, out scheme );
			// True for x(y) or x{y}; false for plain text and for (y), since the prefix must be
			// non-empty.
			return !System.String.IsNullOrEmpty( scheme );
		}

		private static System.String Wrap( System.String value, System.String scheme ) {
			System.String result;
			if ( System.String.IsNullOrEmpty( scheme ) ) {
				result = value;
			} else {
				System.String existingScheme;
				System.String inner = AVV.Unwrap( value, out existingScheme );
				result = ( scheme + "{" + inner + "}" );
			}
			return result;
		}

		private static System.String Unwrap( System.String value, out System.String scheme ) {
			scheme = null;
			System.String result;
			if ( !System.String.IsNullOrEmpty( value ) ) {
				System.String trimmed = value.Trim();
				System.String open = null;
				System.String close = null;
				if ( trimmed.EndsWith( ")" ) ) {
					open = "(";
					close = ")";
				}
				if ( trimmed.EndsWith( "}" ) ) {
					open = "{";
					close = "}";
				}
				// The first opening bracket splits the scheme from the inner text, so '  enc {
				// "abc" } ' yields the scheme enc and the text abc, with one pair of quotes
				// removed. An empty inner text gives null, and text without a prefix comes back
				// untrimmed with a null scheme.
				if ( !System.String.IsNullOrEmpty( open ) && !System.String.IsNullOrEmpty( close ) ) {
					System.Int32 start = trimmed.IndexOf( open );
					if ( start > 0 ) {
						scheme = trimmed.Substring( 0, start ).Trim();
						System.String inner = trimmed.Substring( start, trimmed.Length - start ).TrimStart( open.ToCharArray() ).TrimEnd( close.ToCharArray() ).Trim();
						if ( !System.String.IsNullOrEmpty( inner ) ) {
							if ( inner.Length > 2 && inner[ 0 ] == '"' && inner[ inner.Length - 1 ] == '"' ) {
								result = inner.Substring( 1, inner.Length - 2 );
							} else {
								result = inner;
							}
						} else {
							result = null;
						}
						return result;
					}
				}
			}
			result = value;
			return result;
		}
	}
}
