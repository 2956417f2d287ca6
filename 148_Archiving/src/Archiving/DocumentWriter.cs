/*
 * Wraps one NativeWriter in the same way the parser wrapper does. It exposes open mode, content,
 * encoding and line ending as settings, plus a set of write and control operations, and relays
 * Notify calls to an optional IWriterListener. Setters and operations convert an EdiException into
 * a ClientException, and the getters call through directly. Enumerated settings take either an int
 * code or a name, and names are checked against fixed tables. The constructor applies starting
 * values, and Dispose releases the native writer.
 */
namespace Archiving{
	internal class DocumentWriter : IWriterSettings, IWriterOptions, System.IDisposable {

		public DocumentWriter() 
			:this(null){}

		public DocumentWriter(IWriterListener listener) 
			:this(listener, null){}

		/// <summary>
		/// Null after Dispose, or if the NativeWriter constructor threw.
		/// </summary>
		private NativeWriter m_connection = null;
		/// <summary>
		/// Optional. A null listener makes every Notify method a no-op.
		/// </summary>
		private IWriterListener m_listener = null;

		/// <summary>
		/// Creates a new writer.
		/// </summary>
		/// <param name="listener">The listener that receives the notifications.</param>
		/// <param name="javaConnection">The object the native writer is bound to; this instance when null.</param>
		public DocumentWriter(IWriterListener listener, object javaConnection)
		{
			m_listener = listener;
			// An EdiException in any starting step is caught, and the remaining steps are skipped.
			try{
				// A null javaConnection binds the native writer to this instance.
				m_connection = new NativeWriter(this, (javaConnection == null ? this : javaConnection));
				// The starting calls match SetOpenMode(0), which is CREATE in the table below,
				// SetContent("") and SetEncoding(0), which is AUTOMATIC.
				m_connection.b(0);
				m_connection.D("");
				m_connection.P(0);
			}catch(EdiException){}
		}

		/// <summary>
		/// Releases the native writer. Must be called when the writer is no longer needed.
		/// </summary>
		public void Dispose()
		{
			// Repeated calls do nothing once the field is null.
			if (m_connection != null){
				m_connection.Dispose();
				m_connection = null;
			}
		}

		/// <summary>
		/// Gets the open mode as an Integer.
		/// </summary>
		public virtual int GetOpenMode()
		{
			// Unwrapped getter: native exceptions pass through unchanged.
			int ds = m_connection.j();
			return ds;
		}

		/// <summary>
		/// Gets the open mode as a String.
		/// </summary>
		public virtual string GetOpenModeName()
		{
			int mode;
			string name;
			try{
				mode = GetOpenMode();
				// 0 is CREATE, 1 is OVERWRITE and 2 is APPEND. For example, 3 reaches default and
				// becomes a ClientException.
				switch (mode)
				{
					case 0:
						name = "CREATE";
						break;
					case 1:
						name = "OVERWRITE";
						break;
					case 2:
						name = "APPEND";
						break;
					default:
						throw new EdiException("The Enum value '" + mode + "' is invalid.");
				}
			}catch(EdiException e){throw new ClientException(e);}
			return name;
		}

		/// <summary>
		/// Sets the open mode as an Integer.
		/// </summary>
		public virtual void SetOpenMode(int value)
		{
			try{
				m_connection.b(value);
			}catch(EdiException e){throw new ClientException(e);}
		}

		/// <summary>
		/// Sets the open mode as a String.
		/// </summary>
		public virtual void SetOpenMode(string value)
		{
			try{
				if (value == null)
				{
					throw new EdiException("The Enum string value can't be null.");
				}
				// Matching ignores case: "append" becomes "APPEND" and calls SetOpenMode(2). Null
				// is rejected before ToUpper is called.
				switch (value.ToUpper())
				{
					case "CREATE":
						SetOpenMode(0);
						break;
					case "OVERWRITE":
						SetOpenMode(1);
						break;
					case "APPEND":
						SetOpenMode(2);
						break;
					default:
						throw new EdiException("The Enum string value '" + value + "' is invalid.");
				}
			} catch(EdiException e){throw new ClientException(e);}
		}

		/// <summary>
		/// Gets the content as an array of bytes.
		/// </summary>
		public virtual byte[] GetContentBytes()
		{
			// Returns the array the native writer gives back, without copying it here.
			byte[] ds = m_connection.U();
			return ds;
		}

		public virtual string GetContent()
		{
			string ds = m_connection.b();
			return ds;
		}

		public virtual void SetContent(string value)
		{
			try{
				// The constructor calls this same native member with an empty string.
				m_connection.D(value);
			}catch(EdiException e){throw new ClientException(e);}
		}

		/// <summary>
		/// Gets the encoding as an Integer.
		/// </summary>
		public virtual int GetEncodingCode()
		{
			// Unlike the parser wrapper, encoding is read and written on NativeWriter directly,
			// with no base-class cast.
			int ds = m_connection.G();
			return ds;
		}

		/// <summary>
		/// Gets the encoding as a String.
		/// </summary>
		public virtual string GetEncodingName()
		{
			int encoding;
			string name;
			try{
				encoding = GetEncodingCode();
				// Same 0 to 6 table as the parser wrapper. For example, 6 gives "JSON".
				switch (encoding)
				{
					case 0:
						name = "AUTOMATIC";
						break;
					case 1:
						name = "BINARY";
						break;
					case 2:
						name = "BIZ_TALK";
						break;
					case 3:
						name = "SEF";
						break;
					case 4:
						name = "BOTS";
						break;
					case 5:
						name = "ALTOVA";
						break;
					case 6:
						name = "JSON";
						break;
					default:
						throw new EdiException("The Enum value '" + encoding + "' is invalid.");
				}
			}catch(EdiException e){throw new ClientException(e);}
			return name;
		}

		/// <summary>
		/// Sets the encoding as an Integer.
		/// </summary>
		public virtual void SetEncoding(int value)
		{
			try{
				m_connection.P(value);
			}catch(EdiException e){throw new ClientException(e);}
		}

		/// <summary>
		/// Sets the encoding as a String.
		/// </summary>
		public virtual void SetEncoding(string value)
		{
			try{
				if (value == null)
				{
					throw new EdiException("The Enum string value can't be null.");
				}
				// For example, "sef" gives 3. An unlisted name such as "UTF8" throws and is
				// wrapped.
				switch (value.ToUpper())
				{
					case "AUTOMATIC":
						SetEncoding(0);
						break;
					case "BINARY":
						SetEncoding(1);
						break;
					case "BIZ_TALK":
						SetEncoding(2);
						break;
					case "SEF":
						SetEncoding(3);
						break;
					case "BOTS":
						SetEncoding(4);
						break;
					case "ALTOVA":
						SetEncoding(5);
						break;
					case "JSON":
						SetEncoding(6);
						break;
					default:
						throw new EdiException("The Enum string value '" + value + "' is invalid.");
				}
			} catch(EdiException e){throw new ClientException(e);}
		}

		/// <summary>
		/// Gets the format of line endings as an Integer.
		/// </summary>
		public virtual int GetLineEndingCode()
		{
			// The native member names are reused across settings, so pair getters and setters by
			// this class's methods.
			int ds = m_connection.L();
			return ds;
		}

		/// <summary>
		/// Gets the format of line endings as a String.
		/// </summary>
		public virtual string GetLineEnding()
		{
			int lineEnding;
			string name;
			try{
				lineEnding = GetLineEndingCode();
				// For example, code 3 gives "CRLF", and code 5 throws.
				switch (lineEnding)
				{
					case 0:
						name = "NONE";
						break;
					case 1:
						name = "CR";
						break;
					case 2:
						name = "LF";
						break;
					case 3:
						name = "CRLF";
						break;
					default:
						throw new EdiException("The Enum value '" + lineEnding + "' is invalid.");
				}
			}catch(EdiException e){throw new ClientException(e);}
			return name;
		}

		/// <summary>
		/// Sets the format of line endings as an Integer.
		/// </summary>
		public virtual void SetLineEnding(int value)
		{
			try{
				// j() reads the open mode, but j(int) sets the line ending. Likewise b(int) sets
				// the open mode, but b() returns the content.
				m_connection.j(value);
			}catch(EdiException e){throw new ClientException(e);}
		}

		/// <summary>
		/// Sets the format of line endings as a String.
		/// </summary>
		public virtual void SetLineEnding(string value)
		{
			try{
				if (value == null)
				{
					throw new EdiException("The Enum string value can't be null.");
				}
				// "crlf" becomes "CRLF" and calls SetLineEnding(3).
				switch (value.ToUpper())
				{
					case "NONE":
						SetLineEnding(0);
						break;
					case "CR":
						SetLineEnding(1);
						break;
					case "LF":
						SetLineEnding(2);
						break;
					case "CRLF":
						SetLineEnding(3);
						break;
					default:
						throw new EdiException("The Enum string value '" + value + "' is invalid.");
				}
			} catch(EdiException e){throw new ClientException(e);}
		}

		public virtual void AddAttribute(string FilePath, string data)
		{
			try{
				// Both strings are forwarded in order, and only an EdiException is converted.
				m_connection.ui(FilePath, data);
			} catch(EdiException e){throw new ClientException(e);}

		}

		public virtual string Evaluate(string value)
		{
			try{
				return m_connection.ddB(value);
			}catch(EdiException e){throw new ClientException(e);}
		}

		public virtual void Flush()
		{
			try{
				m_connection.wj();
			} catch(EdiException e){throw new ClientException(e);}

		}

		public virtual void Finish()
		{
			try{
				m_connection.wE();
			} catch(EdiException e){throw new ClientException(e);}

		}

		public virtual void Begin()
		{
			try{
				m_connection.ww();
			} catch(EdiException e){throw new ClientException(e);}

		}

		public virtual string GetOutputText()
		{
			try{
				return m_connection.Mj();
			} catch(EdiException e){throw new ClientException(e);}

		}

		public virtual void EndDocument()
		{
			try{
				m_connection.wt();
			} catch(EdiException e){throw new ClientException(e);}

		}

		public virtual void StartDocument()
		{
			try{
				m_connection.wq();
			} catch(EdiException e){throw new ClientException(e);}

		}

		public virtual void Commit()
		{
			try{
				m_connection.P();
			}catch(EdiException e){throw new ClientException(e);}
		}

		public virtual void SetCharset(string value)
		{
			try{
				m_connection.dSB(value);
			}catch(EdiException e){throw new ClientException(e);}
		}

		public virtual void WriteStream(System.IO.Stream value)
		{
			try{
				// The argument must be a NativeStream. Any other Stream fails the cast with an
				// InvalidCastException, which is not wrapped.
				m_connection.dSN((NativeStream)value);
			}catch(EdiException e){throw new ClientException(e);}
		}

		public virtual void WriteHeader()
		{
			try{
				m_connection.wd();
			} catch(EdiException e){throw new ClientException(e);}

		}

		public virtual void CloseWriter()
		{
			try{
				m_connection.I();
			} catch(EdiException e){throw new ClientException(e);}

		}

		public virtual void WriteToStream(System.IO.Stream value)
		{
			try{
				// Same cast rule as WriteStream.
				m_connection.gf((NativeStream)value);
			}catch(EdiException e){throw new ClientException(e);}
		}

		public virtual void WriteFooter()
		{
			try{
				m_connection.wK();
			} catch(EdiException e){throw new ClientException(e);}

		}

		public virtual void EndElement()
		{
			try{
				m_connection.wx();
			} catch(EdiException e){throw new ClientException(e);}

		}

		public virtual void BeginElement()
		{
			try{
				m_connection.wV();
			} catch(EdiException e){throw new ClientException(e);}

		}

		public virtual void ResetWriter()
		{
			try{
				m_connection.H();
			} catch(EdiException e){throw new ClientException(e);}

		}

		public virtual void WriteText(string value)
		{
			try{
				m_connection.gb(value);
			}catch(EdiException e){throw new ClientException(e);}
		}

		public virtual void WriteAttribute(string value)
		{
			try{
				m_connection.gs(value);
			}catch(EdiException e){throw new ClientException(e);}
		}

		public virtual void WriteComment(string value)
		{
			try{
				m_connection.gL(value);
			}catch(EdiException e){throw new ClientException(e);}
		}

		public virtual void WriteEvdeFen(string value)
		{
			try{
				m_connection.gP(value);
			}catch(EdiException e){throw new ClientException(e);}
		}

		public virtual void WriteProcessingInstruction(string value)
		{
			try{
				m_connection.gM(value);
			}catch(EdiException e){throw new ClientException(e);}
		}

		public virtual void WriteName(string value)
		{
			try{
				m_connection.gj(value);
			}catch(EdiException e){throw new ClientException(e);}
		}

		public virtual void NotifyStatus(int writable, string tableName)
		{
			// Both values pass to the listener unchanged when one is set.
			if (m_listener != null){
				m_listener.C(writable, tableName);
			}
		}

		public virtual void NotifyContent(byte[] buffer)
		{
			if (m_listener != null){
				// Passes the same array reference. No copy is made in this method.
				m_listener.x(buffer);
			}
		}

		public virtual void NotifyRecord(int first, string second, int third, string fourth, string fifth, string sixth, int seventh)
		{
			if (m_listener != null){
				// All seven arguments are forwarded in their declared order.
				m_listener.C(first, second, third, fourth, fifth, sixth, seventh);
			}
		}

	}
}
