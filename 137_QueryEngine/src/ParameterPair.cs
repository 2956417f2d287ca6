/*
 * Splits name=value text on a separator into a list of ParameterPair objects, then rewrites
 * extended parameters in place. A name ending in '*' marks a value that may carry a
 * charset'language' prefix and percent-escapes. A name containing "*0" opens a run, and later
 * pieces sharing its name prefix are appended into it and removed. Decoding runs last, over the
 * joined values.
 */
using System;
namespace QueryEngine
{
		internal sealed class ParameterPair
		{
				/// <summary>
				/// Set only when an encoded value has two quote marks with a non-empty charset
				/// before the first; otherwise left null and passed to the decoder as is.
				/// </summary>
				private string charset;
				private string language;
				/// <summary>
				/// Trimming moves inward from both ends, then unquoting drops at most one leading
				/// and one trailing double quote, so ' "abc" ' gives abc; meeting bounds give an
				/// empty string.
				/// </summary>
				private static string Extract ( char[] chars , int  start , int  end , bool trim , bool unquote )
				{
						string result;
						if ( trim )
						{
								while ( start < chars.Length && char.IsWhiteSpace( chars[ start ] ) )
								{
										start++;
								}
								while ( end > start && char.IsWhiteSpace( chars[ end - 1 ] ) )
								{
										end--;
								}
						}
						if ( unquote )
						{
								if ( start < end && chars[ start ] == '"' )
								{
										start++;
								}
								if ( start < end && chars[ end - 1 ] == '"' )
								{
										end--;
								}
						}
						result = new string( chars , start , end - start );
						return result;
				}
				public static ExtensionList ParseCookies ( string text )
				{
						ExtensionList pairs = ParameterPair.ParsePairs( text , ';' );
						return pairs;
				}
				/// <summary>
				/// Percent-decodes into bytes and then reads them with the given charset; "%C3%A9"
				/// becomes two bytes before decoding. A '%' takes the next two bytes as hex when
				/// both exist, and is otherwise kept as a literal byte.
				/// </summary>
				private static string DecodeValue ( string text , string  charsetName , string  languageName )
				{
						byte[] bytes = ByteStringHelper.Ae( text );
						ByteBuffer buffer = new ByteBuffer();
						buffer.SetEncoding( charsetName );
						int index = 0;
						while ( index < bytes.Length )
						{
								byte current = bytes[ index++ ];
								if ( current == 37 && index + 1 < bytes.Length )
								{
										current = HttpRequestSender.n( bytes , index );
										index += 2;
								}
								buffer.AppendInt( ( int )current );
						}
						string decoded = buffer.GetEncodedString();
						return decoded;
				}
				public static ExtensionList ParsePairs ( string text , char separator )
				{
						ExtensionList pairs = new ExtensionList();
						// State 0 scans for '=' to close a name; state 1 scans for an unquoted
						// separator to close the value.
						int state = 0;
						int start = 0;
						int index = 0;
						string name = "";
						string value = "";
						bool inQuotes = false;
						char[] chars = new char[ 0 ];
						if ( text != null && text.Length > 0 )
						{
								chars = text.ToCharArray();
						}
						start = ( index = 0 );
						while ( index < chars.Length )
						{
								char current = chars[ index ];
								int currentState = state;
								switch ( currentState )
								{
								case 0:
										// A ';' before any '=' drops the token read so far, so
										// "secure; a=1" yields only the pair a=1.
										if ( current == ';' )
										{
												start = index + 1;
										}
										else
										{
												if ( current == '=' )
												{
														name = ParameterPair.Extract( chars , start , index , true , false );
														start = index + 1;
														state = 1;
												}
										}
										break;
								case 1:
										if ( current == '"' )
										{
												// Toggling on quotes keeps a separator inside a
												// quoted value, e.g. a="x;y";b=2 gives a the value
												// x;y once Extract strips the outer quotes.
												inQuotes = ! inQuotes;
										}
										else
										{
												if ( current == separator && ! inQuotes )
												{
														value = ParameterPair.Extract( chars , start , index , true , true );
														pairs.Add( new ParameterPair( name , value ) );
														start = index + 1;
														state = 0;
												}
										}
										break;
								}
								index++;
						}
						// Text ending inside a value still yields a final pair, while a trailing
						// name with no '=' is discarded.
						if ( state == 1 )
						{
								value = ParameterPair.Extract( chars , start , index , true , true );
								pairs.Add( new ParameterPair( name , value ) );
						}
						string prefix = "";
						string charsetName = "";
						string languageName = "";
						ParameterPair first = null;
						int position = 0;
						while ( position < pairs.Count )
						{
								ParameterPair pair = ( ParameterPair )pairs[ position ];
								name = pair.GetName();
								value = pair.GetValue();
								int marker = name.IndexOf( "*0" , StringComparison.Ordinal );
								// The marker must be positive, so a name that begins with "*0"
								// does not open a run.
								if ( marker > 0 )
								{
										prefix = ByteStringHelper.k( name , 0 , marker + 1 );
										first = pair;
										pair.SetName( ByteStringHelper.k( name , 0 , marker ) );
								}
								// This tests the name as read before the rename above, so a first
								// piece such as title*0* is still treated as encoded; only without
								// "*0" is the trailing '*' removed here.
								if ( name.EndsWith( "*" , StringComparison.Ordinal ) )
								{
										if ( marker < 0 )
										{
												pair.SetName( ByteStringHelper.k( name , 0 , name.Length - 1 ) );
										}
										int firstQuote = value.IndexOf( '\'' , 0 );
										int secondQuote = value.IndexOf( '\'' , firstQuote + 1 );
										// Both quotes must exist and the charset must be
										// non-empty: "utf-8'en'%C3%A9" has quotes at 5 and 8, so
										// charset and language are split off; otherwise the whole
										// value is kept and only marked encoded.
										if ( firstQuote > 0 && secondQuote > firstQuote )
										{
												charsetName = ByteStringHelper.k( value , 0 , firstQuote );
												languageName = ByteStringHelper.k( value , firstQuote + 1 , secondQuote );
												value = ByteStringHelper.CU( value , secondQuote + 1 );
												pair.charset = charsetName;
												pair.language = languageName;
										}
										pair.encoded = true;
										pair.SetValue( value );
								}
								// A later piece whose name starts with the run's prefix has its
								// already stripped value appended to the first piece and is
								// removed. The decrement cancels the increment so the element that
								// slid into this slot is examined next. A non-matching name ends
								// the run, and that pair is examined again with no run open.
								if ( first != null && marker < 0 )
								{
										if ( name.StartsWith( prefix , StringComparison.Ordinal ) )
										{
												first.SetValue( first.GetValue() + value );
												pairs.RemoveAt( position );
										}
										else
										{
												first = null;
												prefix = "";
										}
										position--;
								}
								position++;
						}
						// Decoding after joining lets an escape sequence split across pieces
						// decode as one; the joined value is decoded only when the first piece's
						// own name ended in '*'.
						position = 0;
						while ( position < pairs.Count )
						{
								ParameterPair pair = ( ParameterPair )pairs[ position ];
								if ( pair.encoded )
								{
										pair.Decode();
								}
								position++;
						}
						ExtensionList result = pairs;
						return result;
				}
				public static bool HasName ( ExtensionList pairs , string name )
				{
						for ( int index = 0; index < pairs.Count; index++ )
						{
								ParameterPair pair = ( ParameterPair )pairs[ index ];
								if ( pair.MatchesName( name ) )
								{
										bool found = true;
										return found;
								}
						}
						bool missing = false;
						return missing;
				}
				/// <summary>
				/// A missing name and an empty value both return an empty string; HasName tells
				/// them apart.
				/// </summary>
				public static string GetValueByName ( ExtensionList pairs , string name )
				{
						for ( int index = 0; index < pairs.Count; index++ )
						{
								ParameterPair pair = ( ParameterPair )pairs[ index ];
								if ( pair.MatchesName( name ) )
								{
										string value = pair.GetValue();
										return value;
								}
						}
						string empty = "";
						return empty;
				}
				private string pairName = "";
				private string pairValue = "";
				private bool encoded = false;
				public ParameterPair ( string name , string  value )
				{
						this.pairName = name;
						this.pairValue = value;
				}
				public void SetName ( string name )
				{
						this.pairName = name;
				}
				public string GetName ()
				{
						string name = this.pairName;
						return name;
				}
				public void SetValue ( string value )
				{
						this.pairValue = value;
				}
				public string GetValue ()
				{
						string value = this.pairValue;
						return value;
				}
				public bool MatchesName ( string name )
				{
						bool matches = ByteStringHelper.CD( name , this.pairName );
						return matches;
				}
				public override string ToString ()
				{
						// The value is always wrapped in double quotes, so name a with value 1
						// prints a="1".
						string text = this.pairName + "=\"" + this.pairValue + "\"";
						return text;
				}
				private void Decode ()
				{
						if ( ! this.encoded )
						{
								return;
						}
						this.pairValue = ParameterPair.DecodeValue( this.pairValue , this.charset , this.language );
				}
		}
}
