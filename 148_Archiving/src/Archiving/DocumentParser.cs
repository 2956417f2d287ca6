/*
 * Wraps one NativeParser and exposes its settings as get/set pairs and its operations (Load,
 * ParseStream, Validate, Reset and others) as plain methods. It also forwards each Notify call to
 * an optional IParserListener. Setters and operations turn any EdiException into a
 * ClientException, while the plain getters call straight through. Settings with a fixed set of
 * values have both an int overload and a string overload, and the string side is translated
 * through a code table. The constructor binds the native parser and applies starting values, and
 * Dispose releases it.
 */
namespace Archiving{
	internal class DocumentParser : IParserSettings, IOutputSettings, System.IDisposable {

		/// <summary>
		/// Chains with a null listener, so Notify calls are dropped and the native parser is bound
		/// to this instance.
		/// </summary>
		public DocumentParser() 
			:this(null){}

		public DocumentParser(IParserListener listener) 
			:this(listener, null){}

		/// <summary>
		/// Every member delegates to this object. It is null after Dispose, or if the NativeParser
		/// constructor threw an EdiException.
		/// </summary>
		private NativeParser m_connection = null;
		/// <summary>
		/// May be null. Every Notify method checks it before forwarding.
		/// </summary>
		private IParserListener m_listener = null;

		/// <summary>
		/// Creates a new parser.
		/// </summary>
		/// <param name="listener">The listener that receives the notifications.</param>
		/// <param name="javaConnection">The object the native parser is bound to; this instance when null.</param>
		public DocumentParser(IParserListener listener, object javaConnection)
		{
			m_listener = listener;
			// An EdiException from any step is caught so that construction still completes. Steps
			// after the failing one are skipped, and m_connection stays null if the NativeParser
			// constructor itself threw.
			try{
				// When javaConnection is null, this instance is passed for both arguments.
				m_connection = new NativeParser(this, (javaConnection == null ? this : javaConnection));
				// The three starting calls are the same calls that SetValidating(false),
				// SetEncoding(0) and SetStrictMode(false) make. The middle one goes through the
				// EdiEngineBase cast, as SetEncoding does, not through the P call that SetFormat
				// uses.
				m_connection.iV(false);
				((EdiEngineBase)m_connection).P(0);
				m_connection.iU(false);
			}catch(EdiException){}
		}

		/// <summary>
		/// Releases the native parser. Must be called when the parser is no longer needed.
		/// </summary>
		public void Dispose()
		{
			// The null check plus the reset below make a repeated Dispose do nothing.
			if (m_connection != null){
				m_connection.Dispose();
				m_connection = null;
			}
		}

		public virtual string GetTitle()
		{
			// Getters do not wrap exceptions the way setters do, so anything the native call
			// throws reaches the caller unchanged.
			string ds = m_connection.c();
			return ds;
		}

		public virtual void SetTitle(string value)
		{
			try{
				// Setters wrap an EdiException in a ClientException that is built from the
				// original exception.
				m_connection.V(value);
			}catch(EdiException e){throw new ClientException(e);}
		}

		public virtual string GetAuthor()
		{
			string ds = m_connection.b();
			return ds;
		}

		public virtual void SetAuthor(string value)
		{
			try{
				m_connection.U(value);
			}catch(EdiException e){throw new ClientException(e);}
		}

		/// <summary>
		/// Gets the format as an Integer.
		/// </summary>
		public virtual int GetFormat()
		{
			int ds = m_connection.A();
			return ds;
		}

		/// <summary>
		/// Gets the format as a String.
		/// </summary>
		public virtual string GetFormatName()
		{
			int format;
			string name;
			try{
				format = GetFormat();
				// Code table: 0 is XML, 1 is JSON and 4 is TRADACOMS. For example, a stored 2
				// reaches default, throws "The Enum value '2' is invalid." and is rethrown below
				// as a ClientException.
				switch (format)
				{
					case 0:
						name = "XML";
						break;
					case 1:
						name = "JSON";
						break;
					case 4:
						name = "TRADACOMS";
						break;
					default:
						throw new EdiException("The Enum value '" + format + "' is invalid.");
				}
			}catch(EdiException e){throw new ClientException(e);}
			return name;
		}

		/// <summary>
		/// Sets the format as an Integer.
		/// </summary>
		public virtual void SetFormat(int value)
		{
			try{
				m_connection.P(value);
			}catch(EdiException e){throw new ClientException(e);}
		}

		/// <summary>
		/// Sets the format as a String.
		/// </summary>
		public virtual void SetFormat(string value)
		{
			try{
				// Null is rejected before ToUpper is called, and the EdiException thrown here also
				// leaves as a ClientException.
				if (value == null)
				{
					throw new EdiException("The Enum string value can't be null.");
				}
				// Matching ignores case because of ToUpper. For example, "Tradacoms" becomes
				// "TRADACOMS" and calls SetFormat(4), while "CSV" reaches default and throws.
				switch (value.ToUpper())
				{
					case "XML":
						SetFormat(0);
						break;
					case "JSON":
						SetFormat(1);
						break;
					case "TRADACOMS":
						SetFormat(4);
						break;
					default:
						throw new EdiException("The Enum string value '" + value + "' is invalid.");
				}
			} catch(EdiException e){throw new ClientException(e);}
		}

		public virtual string GetDescription()
		{
			string ds = m_connection.s();
			return ds;
		}

		public virtual void SetDescription(string value)
		{
			try{
				m_connection.r(value);
			}catch(EdiException e){throw new ClientException(e);}
		}

		public virtual string GetSubject()
		{
			string ds = m_connection.L();
			return ds;
		}

		public virtual void SetSubject(string value)
		{
			try{
				m_connection.G(value);
			}catch(EdiException e){throw new ClientException(e);}
		}

		/// <summary>
		/// Gets the mode as an Integer.
		/// </summary>
		public virtual int GetMode()
		{
			int ds = m_connection.t();
			return ds;
		}

		/// <summary>
		/// Gets the mode as a String.
		/// </summary>
		public virtual string GetModeName()
		{
			int mode;
			string name;
			try{
				mode = GetMode();
				// Uses the same code table as GetFormatName, but reads the value through the mode
				// getter.
				switch (mode)
				{
					case 0:
						name = "XML";
						break;
					case 1:
						name = "JSON";
						break;
					case 4:
						name = "TRADACOMS";
						break;
					default:
						throw new EdiException("The Enum value '" + mode + "' is invalid.");
				}
			}catch(EdiException e){throw new ClientException(e);}
			return name;
		}

		/// <summary>
		/// Sets the mode as an Integer.
		/// </summary>
		public virtual void SetMode(int value)
		{
			try{
				m_connection.M(value);
			}catch(EdiException e){throw new ClientException(e);}
		}

		/// <summary>
		/// Sets the mode as a String.
		/// </summary>
		public virtual void SetMode(string value)
		{
			try{
				if (value == null)
				{
					throw new EdiException("The Enum string value can't be null.");
				}
				// Same name-to-code table as SetFormat(string), written through SetMode(int).
				switch (value.ToUpper())
				{
					case "XML":
						SetMode(0);
						break;
					case "JSON":
						SetMode(1);
						break;
					case "TRADACOMS":
						SetMode(4);
						break;
					default:
						throw new EdiException("The Enum string value '" + value + "' is invalid.");
				}
			} catch(EdiException e){throw new ClientException(e);}
		}

		public virtual bool IsValidating()
		{
			bool ds = m_connection.G();
			return ds;
		}

		public virtual void SetValidating(bool value)
		{
			try{
				// This is the call the constructor makes with false.
				m_connection.iV(value);
			}catch(EdiException e){throw new ClientException(e);}
		}

		public virtual string GetSchemaPath()
		{
			string ds = m_connection.M();
			return ds;
		}

		public virtual void SetSchemaPath(string value)
		{
			try{
				m_connection.q(value);
			}catch(EdiException e){throw new ClientException(e);}
		}

		/// <summary>
		/// No setter for this value exists in this class.
		/// </summary>
		public virtual int GetIndentSize()
		{
			int ds = m_connection.U();
			return ds;
		}

		public virtual int GetBufferSize()
		{
			int ds = m_connection.D();
			return ds;
		}

		public virtual void SetBufferSize(int value)
		{
			try{
				m_connection.s(value);
			}catch(EdiException e){throw new ClientException(e);}
		}

		/// <summary>
		/// Gets the encoding as an Integer.
		/// </summary>
		public virtual int GetEncodingCode()
		{
			// The cast makes the call resolve to the EdiEngineBase member, the same one
			// SetEncoding writes through.
			int ds = ((EdiEngineBase)m_connection).G();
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
				// Codes 0 to 6 are named. For example, 3 gives "SEF", while 7 or a negative value
				// throws and is wrapped.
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
				((EdiEngineBase)m_connection).P(value);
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
				// The underscore is required: "biz_talk" gives 2, but "BIZTALK" reaches default
				// and throws.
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
			int ds = m_connection.Yc();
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
				// Codes 0 to 3 map to NONE, CR, LF and CRLF. For example, 2 gives "LF", and 4
				// throws.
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
				m_connection.ir(value);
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

		public virtual bool IsStrictMode()
		{
			bool ds = m_connection.Yn();
			return ds;
		}

		public virtual void SetStrictMode(bool value)
		{
			try{
				// The constructor makes this call with false.
				m_connection.iU(value);
			}catch(EdiException e){throw new ClientException(e);}
		}

		public virtual void SetTargetNamespace(string value)
		{
			try{
				m_connection.iy(value);
			}catch(EdiException e){throw new ClientException(e);}
		}

		public virtual string Evaluate(string value)
		{
			try{
				// The native result is returned as is, and only an EdiException is converted.
				return m_connection.ddB(value);
			}catch(EdiException e){throw new ClientException(e);}
		}

		public virtual string GetOutput()
		{
			try{
				return m_connection.Mj();
			} catch(EdiException e){throw new ClientException(e);}

		}

		public virtual void Load(string value)
		{
			try{
				m_connection.ib(value);
			}catch(EdiException e){throw new ClientException(e);}
		}

		public virtual string GetResult()
		{
			try{
				return m_connection.YL();
			} catch(EdiException e){throw new ClientException(e);}

		}

		public virtual void SetBaseUri(string value)
		{
			try{
				m_connection.iO(value);
			}catch(EdiException e){throw new ClientException(e);}
		}

		public virtual void SetCharset(string value)
		{
			try{
				m_connection.dSB(value);
			}catch(EdiException e){throw new ClientException(e);}
		}

		public virtual void LoadStream(System.IO.Stream value)
		{
			try{
				// The argument must really be a NativeStream. Any other Stream fails the cast with
				// an InvalidCastException, which the EdiException handler does not catch, so it
				// reaches the caller unwrapped. SaveToStream and ParseStream follow the same rule.
				m_connection.dSN((NativeStream)value);
			}catch(EdiException e){throw new ClientException(e);}
		}

		public virtual void Reset()
		{
			try{
				m_connection.dhx();
			} catch(EdiException e){throw new ClientException(e);}

		}

		public virtual void SetCatalog(string value)
		{
			try{
				m_connection.iP(value);
			}catch(EdiException e){throw new ClientException(e);}
		}

		public virtual void SaveToStream(System.IO.Stream value)
		{
			try{
				m_connection.iM((NativeStream)value);
			}catch(EdiException e){throw new ClientException(e);}
		}

		public virtual void ParseStream(System.IO.Stream value)
		{
			try{
				m_connection.@is((NativeStream)value);
			}catch(EdiException e){throw new ClientException(e);}
		}

		public virtual void Validate()
		{
			try{
				m_connection.Ys();
			} catch(EdiException e){throw new ClientException(e);}

		}

		public virtual void NotifyEntry(string first, string second, int number, string third)
		{
			// With no listener, each Notify method does nothing. Otherwise the arguments are
			// passed on in the same order, without checks.
			if (m_listener != null){
				m_listener.e(first, second, number, third);
			}
		}

		public virtual void NotifyValue(string connectionString, string databaseName, string userName)
		{
			if (m_listener != null){
				// The three strings are forwarded unchanged, whatever their parameter names
				// suggest.
				m_listener.C(connectionString, databaseName, userName);
			}
		}

		public virtual void NotifyEnd()
		{
			if (m_listener != null){
				m_listener.f();
			}
		}

		public virtual void NotifyBegin(string first, string second, int number, string third)
		{
			if (m_listener != null){
				m_listener.a(first, second, number, third);
			}
		}

		public virtual void NotifyCount(int count, string text)
		{
			if (m_listener != null){
				m_listener.A(count, text);
			}
		}

		public virtual void NotifyAttribute(string name, string value)
		{
			if (m_listener != null){
				m_listener.T(name, value);
			}
		}

		public virtual void NotifyField(string first, string second, string third, string fourth)
		{
			if (m_listener != null){
				m_listener.p(first, second, third, fourth);
			}
		}

		public virtual void NotifyNode(string first, string second, string third)
		{
			if (m_listener != null){
				m_listener.e(first, second, third);
			}
		}

		public virtual void NotifyGroup(string sql, string sqlText, string tableName)
		{
			if (m_listener != null){
				m_listener.b(sql, sqlText, tableName);
			}
		}

		public virtual void NotifyMessage(string queryText)
		{
			if (m_listener != null){
				m_listener.k(queryText);
			}
		}

		public virtual void NotifyStatus(string first, string second, string third, string fourth)
		{
			if (m_listener != null){
				m_listener.n(first, second, third, fourth);
			}
		}

		/// <summary>
		/// All eight arguments are forwarded in their declared order.
		/// </summary>
		public virtual void NotifyTransaction(int first, string second, int third, string fourth, string fifth, string sixth, string seventh, int eighth)
		{
			if (m_listener != null){
				m_listener.A(first, second, third, fourth, fifth, sixth, seventh, eighth);
			}
		}
	}
}
