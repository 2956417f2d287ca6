/*
 * Decodes content that arrives as a 0xA0 wrapper, as a tag whose low bits are 0x04, or as one
 * primitive 0x80 element. Each chunk goes to Output, or to j when no sink is set. Decode is
 * resumable: the parser and state survive between calls, and SetInput points the same parser at
 * new data. Encode writes an empty constructed element when K is empty and otherwise defers to the
 * base class.
 */
namespace QueryRewriting
{
	/// <summary>
	/// A class representing an ASN.1 OCTET STRING that may be primitive,
	/// constructed or wrapped in a context tag, passing its data to a sink.
	/// </summary>
	internal sealed class ConstructedOctetString : Asn1StreamParser
	{
		#region Protected Fields

		internal IByteSink Output = null;
		/// <summary>
		/// State 0 inspects the first tag and state 1 opens the 0xA0 wrapper. State 2 walks the
		/// wrapper's children, state 3 walks the chunks inside one constructed child, and state 4
		/// handles a directly tagged octet string.
		/// </summary>
		private int state = 0;
		/// <summary>
		/// This is set when the first tag matches low bits 0x04. Closing the constructed element in
		/// state 3 then ends the decode instead of returning to state 2.
		/// </summary>
		private bool directOctetString = false;
		private AsnParser parser = null;

		#endregion

		#region Constructors

		public ConstructedOctetString()
		{
			fqj = 0x04;
		}

		public ConstructedOctetString(IByteSink sink)
		{
			fqj = 0x04;
			Output = sink;
		}

		#endregion

		public override void Encode(ExtensionBuilder writer)
		{
			// An empty K is written as the VUO(false) output under the tag fqj | 0x20, not through
			// base.Encode.
			if(K.Length == 0)
			{
				ExtensionBuilder builder = new ExtensionBuilder();
				builder.VUO(false);
				builder.VOS(fqj | 0x20);
				writer.VOm(builder.VdK());
			}
			else
			{
				base.Encode(writer);
			}
		}

		public override int Decode(byte[] data, int offset)
		{
			if(O)
			{
				return offset;
			}

			if(parser == null)
			{
				parser = new AsnParser(data, offset);
			}
			else
				parser.SetInput(data, offset);

			// When IsWellFormed fails, the position reached is returned, and state keeps the step
			// that the next call resumes from.
			while(parser.IsWellFormed())
			{
				switch(state)
				{
					case 0:
						{
							int tag = parser.PeekTag();
							// Example: 0xA0 goes to state 1. Both 0x04 and 0x24 give 0x04 under
							// the mask and go to state 4. A tag of 0x80 is read at once as one
							// chunk, and any other tag throws.
							if(tag == 0xA0)
							{
								state = 1;
							}
							else
							{
								if((tag & 0x0F) == 0x04)
								{
									state = 4;
									directOctetString = true;
								}
								else
								{
									if(tag == 0x80)
									{
											byte[] chunk = parser.ReadContent();
											// A null chunk returns the position without setting O,
											// so Decode can be called again from state 0.
											if(chunk == null)
											{
												return parser.GetPosition();
											}

											if(Output != null)
											{
												Output.nV(chunk, 0, chunk.Length);
											}
											else
												j(chunk, 0, chunk.Length);

											O = true;

											return parser.GetPosition();
									}

									throw new As4Exception(446, "invalid Data");
								}
							}
							break;
						}
					case 1:
						{
							int tag = parser.PeekTag();
							parser.BeginElement(tag);
							state = 2;
							break;
						}
					case 2:
						{
							if(parser.HasMoreChildren())
							{
								int tag = parser.PeekTag();
								// Bit 0x20 marks a constructed child, whose chunks are read in
								// state 3. A primitive child is passed on directly.
								if((tag & 0x20) == 0x20)
								{
									parser.BeginElement(tag);
									state = 3;
								}
								else
								{
									byte[] chunk = parser.ReadContent();
									if(chunk == null)
									{
										return parser.GetPosition();
									}

									if(Output != null)
									{
										Output.nV(chunk, 0, chunk.Length);
									}
									else
										j(chunk, 0, chunk.Length);
								}
							}
							else
							{
								parser.EndElement();
								O = true;
								return parser.GetPosition();
							}
							break;
						}
					case 3:
						{
							if(parser.HasMoreChildren())
							{
								int tag = parser.PeekTag();
								if((tag & 0x20) == 0x20)
								{
									// Only one level of nesting is accepted inside a constructed
									// child; a further constructed element throws.
									throw new As4Exception(446,
										"Failed to ASN.1 decode Data");
								}

								byte[] chunk = parser.ReadContent();
								if(chunk == null)
								{
									return parser.GetPosition();
								}

								if(Output != null)
								{
									Output.nV(chunk, 0, chunk.Length);
								}
								else
									j(chunk, 0, chunk.Length);
							}
							else
							{
								parser.EndElement();

								if(directOctetString)
								{
									O = true;
									return parser.GetPosition();
								}

								// The next child of the 0xA0 wrapper is read from state 2.
								state = 2;
							}
							break;
						}
					case 4:
						{
							int tag = parser.PeekTag();
							if((tag & 0x20) == 0x20)
							{
								parser.BeginElement(tag);
								state = 3;
							}
							else
							{
								byte[] chunk = parser.ReadContent();
								if(chunk == null)
								{
									return parser.GetPosition();
								}

								if(Output != null)
								{
									Output.nV(chunk, 0, chunk.Length);
								}
								else
									j(chunk, 0, chunk.Length);

								O = true;
								return parser.GetPosition();
							}
							break;
						}
				}
			}

			return parser.GetPosition();
		}
	}
}
