using System.Text;

namespace fi240Q
{
	// Parses EDI messages incrementally, one character at a time.
	internal class Ist : Cje
	{
		/// <summary>
		/// Character-driven state machine: state 0 reads the segment tag, state 1 reads simple
		/// elements, state 2 reads composite elements and state 3 reads components.
		/// </summary>
		public Ist()
		{
			u();
			state = 0;
			released = false;
			current = null;
			parsed = null;
			summary = null;
			schema = null;
		}

		// Set a schema which will be used to parse the EDI message.
		public void D(IMO newSchema)
		{
			u();
			schema = newSchema;
			current = null;
			parsed = null;
			summary = null;
		}

		// Set a new format provider.
		public void I(IeL newFormat)
		{
			format.Mcd(newFormat);
		}

		// Specify summary information to attach to new segments.
		public virtual void MPY(ILF info)
		{
			summary = info;
		}

		// Get the last parsed message.
		public IMs e()
		{
			return parsed;
		}

		// Perform initialization of internal variables before parsing a new message part.
		public void j()
		{
			SetState(0);
			current = null;
			summary = null;
		}

		// Prepare this implementation to parse a new message.
		public void u()
		{
			j();
		}

		// Sets the status to end of data have been reached.
		public virtual void MPU()
		{
			if (current != null)
			{
				o(current);
				j();
			}
		}

		public void I(IsC source, string text)
		{
			for (int i = 0; i < text.Length; i++)
				r(source, text[i]);
		}

		public void r(IsC source, char ch)
		{
			int previousState = state;

			// An escaped character is appended even in state 0, which would otherwise skip white
			// space.
			if (released)
			{
				// Previous letter was a release character.
				// Append the character without regarding its type.
				buffer.Append(ch);
				released = false;
				return;
			}

			// The release character is consumed here and is never written to the buffer.
			if (ch == format.n())
			{
				// Current character is a release character.
				released = true;
				return;
			}

			switch (state)
			{
			case 0:
				Vi(source, ch);
				break;
			case 1:
				MPR(ch);
				break;
			case 2:
				BuildElement(ch);
				break;
			case 3:
				BuildComponent(ch);
				break;
			}

			// Record the position of a new element.
			if (current != null)
			{
				// A new element position is recorded when the tag ends or when a separator is
				// seen; the position is the source location after this character.
				if (((previousState == 0) && (state == 1)) || (ch == format.A()) || (ch == format.I()))
				{
					current.Oh(new IMB(source.B, source.O));
				}
				else if (ch == format.B())
				{
					current.x();
				}
			}

			if (MPV(ch))
			{
				if (current != null)
				{
					// A simple element still pending in the buffer is flushed before the segment
					// is completed.
					if ((state == 1) && (buffer.Length > 0))
					{
						j(ch);
					}
					o(current);
				}
				j();
			}
		}

		/// <summary>
		/// Collects characters until '&gt;' and then lets the parser build a message from the
		/// collected text; the buffer is cleared whether or not that succeeds.
		/// </summary>
		public void n(IsC source, char ch, IsI parser)
		{
			buffer.Append(ch);
			if (ch == '>')
			{
				string[] error = new string[1];
				IMs message = parser.x(buffer.ToString(), error);
				IsK.Wy(buffer, 0);
				if (message != null)
				{
					current = message;
					o(current);
					j();
				}
				else if ((error[0] != null) && (error[0].Length > 0))
				{
					// A null message with an empty error means the text is not complete yet, and
					// collection simply continues.
					throw new IUF(1099, error[0]);
				}
			}
		}

		public void B(IsC source, char ch, IsO parser)
		{
			buffer.Append(ch);
			if (ch == '}')
			{
				string[] error = new string[1];
				IMs message = parser.B(buffer.ToString(), error);
				IsK.Wy(buffer, 0);
				if (message != null)
				{
					current = message;
					o(current);
					j();
				}
				else if ((error[0] != null) && (error[0].Length > 0))
				{
					throw new IUF(1099, error[0]);
				}
			}
		}

		protected internal virtual bool MPV(char ch)
		{
			return format.y(ch);
		}

		// Determines if the specified character is allowed to separate segments between messages.
		protected internal virtual bool MPS(char ch)
		{
			return format.e(ch);
		}

		// Find the segment id of a new segment. Only white space characters can be found in front of the type code.
		protected internal virtual void Vi(IsC source, char ch)
		{
			// White space is skipped unless it is the format's separator character.
			if (IsK.n(ch) && (ch != format.I()))
			{
				return;
			}
			if (MPS(ch))
			{
				VN(source, true);
				return;
			}
			// Line breaks before the tag are ignored so that line-wrapped input parses.
			if ((buffer.Length == 0) && ((ch == '\r') || (ch == '\n')))
			{
				return;
			}
			buffer.Append(ch);
		}

		// Set a new message.
		protected internal virtual void VN(IsC source, bool separated)
		{
			// The start points back over the buffered tag plus the separator character; without a
			// separator, the separator is not counted.
			int start = source.O - buffer.Length - 1;
			if (!separated)
			{
				start++;
			}
			current = new IMs(source.B, start);
			current.C(buffer.ToString());
			v(current.I());
			if (summary != null)
			{
				current.h(summary);
			}
			SetState(1);
		}

		protected internal virtual void MPR(char ch)
		{
			if (format.z(ch) || format.e(ch))
			{
				j(ch);
				return;
			}
			buffer.Append(ch);
		}

		// Initialize to parsing a component.
		protected internal void j(char ch)
		{
			bool composite = false;
			// A null element descriptor means the schema has no entry at this position, and the
			// composite flag then depends only on the separator.
			IRj last = current.OF(current.e() - 1);
			if (format.z(ch))
			{
				composite = true;
			}
			else if (last != null)
			{
				composite = last.g();
			}
			IMB element = current.L();
			element.j(last);
			if (composite)
			{
				// The state is set directly and not through SetState, so the buffered text is kept
				// for BuildElement to store.
				state = 2;
				BuildElement(ch);
			}
			else
			{
				element.C(buffer.ToString());
				SetState(1);
			}
		}

		protected internal int D()
		{
			return buffer.Length;
		}

		protected internal string s()
		{
			return buffer.ToString();
		}

		protected internal int x()
		{
			return state;
		}

		protected internal ILF n()
		{
			return summary;
		}

		// Store an interchange envelope.
		protected internal void F(Iex envelope)
		{
			if (schema != null)
			{
				schema.VO(envelope, current.I());
				if (summary != null)
					current.h(summary);
			}
		}

		// Build datum into an element or component.

		private void BuildElement(char ch)
		{
			// On a delimiter the buffered text becomes a value; the type of delimiter decides
			// whether parsing goes on into components, ends the element, or stays on the element.
			if (format.r(ch))
			{
				IRL value = new IRL();
				value.h(buffer.ToString());
				current.h(value, format.e(ch));
				if (format.dn(ch))
				{
					// The shared value is blanked before BuildComponent runs, which then stores
					// the buffer as the first component.
					value.h("");
					BuildComponent(ch);
				}
				else if (format.e(ch))
				{
					current.OI(format);
					SetState(1);
				}
				else
				{
					SetState(2);
				}
			}
			else
			{
				buffer.Append(ch);
			}
		}

		// Build datum into a component.
		private void BuildComponent(char ch)
		{
			if (format.r(ch))
			{
				IRL value = new IRL();
				value.h(buffer.ToString());
				current.OC(value);
				if (format.o(ch))
				{
					if (format.e(ch))
					{
						current.OI(format);
						SetState(1);
					}
					else
					{
						current.Oj(format);
						SetState(2);
					}
				}
				else
				{
					SetState(3);
				}
			}
			else
			{
				buffer.Append(ch);
			}
		}

		/// <summary>
		/// Every state change also clears the escape flag and the buffer, so no partial text
		/// carries over into the next part.
		/// </summary>
		private void SetState(int newState)
		{
			state = newState;
			released = false;
			IsK.Wy(buffer, 0);
		}


		protected internal void o(IMs message)
		{
			parsed = message;
			if (schema != null)
			{
				schema.MlH(message);
				schema.MlO(message);
			}
		}

		protected internal void v(string tag)
		{
			if (schema != null)
				schema.MlG(tag);
		}

		private int state;
		private StringBuilder buffer = new StringBuilder();
		private IeL format = new IeL();
		private IMs current;
		private IMs parsed;
		private bool released;
		private ILF summary;
		private IMO schema;
	}
}
