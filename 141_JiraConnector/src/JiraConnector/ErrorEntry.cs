/*
 * Describes one diagnostic: its severity, numeric code, message, a text location of the creating
 * caller and a map of extra details. Entries come either from the constructors, which capture the
 * location automatically, or from ErrorEntryBuilder. The builder fills a blank entry step by step,
 * and Build supplies a missing code and derives a missing severity. WriteTo renders the entry as
 * text lines, adding the details only in verbose mode.
 */
using System;
using System.Collections.Generic;

namespace JiraConnector
{
	class ErrorEntry
	{
		//' Fields ' 
		private ErrorSeverity severity;
		private int code;
		private string message;
		private string location;
		private ErrorPathMap<string, string> details = new ErrorPathMap<string, string>();
		
		//' Constructors ' 
		public ErrorEntry( ErrorSeverity severity,  int code,  string message,  string location)
		{
			// This form stores the location exactly as given; when it is null, WriteTo omits the
			// location line.
			this.severity = severity; this.code = code; this.message = message; this.location = location;
		}
		public ErrorEntry( ErrorSeverity severity,  int code,  string message)
			: this(severity, code, message, ErrorEntry.CaptureLocation( 1))
		{
		}
		public ErrorEntry( ErrorSeverity severity,  string message)
			: this(severity, 0, message, ErrorEntry.CaptureLocation( 1))
		{
		}
		public ErrorEntry( string message)
			: this(ErrorSeverity.GENERAL_MESSAGE, 0, message, ErrorEntry.CaptureLocation( 1))
		{
		}
		
		//' Public Methods ' 
		/// <summary>
		/// Derives the severity from the high word of an error code.
		/// </summary>
		public static ErrorSeverity SeverityFromCode( int code)
		{
			// High words 1, 2, 3, 4 and 6 map to specific severities; 0, 5 and any other value
			// fall through to LOCAL_ERROR.
			switch (ErrorCodeHelper.ExtractSeverity(code))
			{
			case 1:
				return ErrorSeverity.DESCRIPTOR_ERROR;
			case 2:
				return ErrorSeverity.SOCKET_ERROR;
			case 3:
				return ErrorSeverity.HEADER_ERROR;
			case 4:
				return ErrorSeverity.DATABASE_ERROR;
			case 6:
				return ErrorSeverity.SERVER_MESSAGE;
			}
			return ErrorSeverity.LOCAL_ERROR;
		}
		/// <summary>
		/// Describes the calling frame, or returns null if the stack is too short.
		/// </summary>
		public static string CaptureLocation( int depth)
		{
			// Frame 0 is this method, so depth 1 reads frame 2. For a constructor that calls this
			// with 1, that frame is the code that ran new ErrorEntry.
			int stIndex = depth + 1;
			System.Diagnostics.StackTrace st = new System.Diagnostics.StackTrace(true);
			return (st.FrameCount > stIndex ? StringHelpers.Uz("  at {0}.{1} ({2}:{3})", false, st.GetFrame(stIndex).GetMethod().DeclaringType.FullName, st.GetFrame(stIndex).GetMethod().Name, st.GetFrame(stIndex).GetFileName(), st.GetFrame(stIndex).GetFileLineNumber())
				 : null );
		}
		
		//' Non-public Methods ' 
		protected ErrorEntry()
		{
		}
		
		//' Accessors ' 
		public ErrorSeverity GetSeverity()
		{
			return this.severity;
		}
		public int GetCode()
		{
			return this.code;
		}
		public string GetMessage()
		{
			return this.message;
		}
		public string GetLocation()
		{
			return this.location;
		}
		public string GetDetail( string key)
		{
			return (this.details.ContainsKey(key) ? this.details.R(key) : null);
		}

		public System.Collections.Generic.ICollection<string> GetDetailKeys()
		{
			return this.details.D();
		}

		public void WriteTo( TextBuffer buffer,  bool p_verbose)
		{
			buffer.gh(this.GetSeverity() + "");
			if (this.code != 0)
			{
				// A zero code prints no bracket, so code 0 with message Failed renders as the
				// severity name, a space, then Failed.
				buffer.gh(" [").gh(this.GetCode()).gh("]");
			}
			buffer.gh(" ").gh(this.GetMessage());
			if (this.location != null)
			{
				buffer.gh("\r\n").gh(this.GetLocation());
			}
			if (p_verbose)
			{
				foreach (string key in this.GetDetailKeys())
				{
					string value = this.details.R(key);
					// A detail value containing a line break is replaced by a prefixed
					// StringHelpers.CW result. If CW throws ConfigurationException, the raw value
					// is written instead.
					if (value.Contains("\r") || value.Contains("\n"))
					{
						try
						{
							value = "(encoded) " + StringHelpers.CW(value);
						}
						catch (ConfigurationException)
						{
							//' if we can't encode the user values then just leave it alone. ' 
						}
					}
					buffer.gh("\r\n").gh("  ");
					buffer.gh(key + "");
					buffer.gh(": ").gh(value);
				}
			}
		}
		
		/// <summary>
		/// Builds an ErrorEntry.
		/// </summary>
		public sealed class ErrorEntryBuilder
		{
			//' Constructors ' 
			public ErrorEntryBuilder()
			{
				this.entry = new ErrorEntry();
				// The location is captured when the builder is created, so it names the code that
				// created the builder, not the code calling Build.
				this.entry.location = ErrorEntry.CaptureLocation( 1);
			}
			
			//' Public Methods ' 
			public ErrorEntry.ErrorEntryBuilder WithSeverity( ErrorSeverity p_source)
			{
				this.severitySet = true;
				this.entry.severity = p_source; return this;
			}
			public ErrorEntry.ErrorEntryBuilder WithCode( int p_code)
			{
				this.codeSet = true;
				this.entry.code = p_code; return this;
			}
			/// <summary>
			/// Use a pre-formatted message.
			/// </summary>
			public ErrorEntry.ErrorEntryBuilder WithMessage( string p_message)
			{
				this.entry.message = p_message; return this;
			}
			public ErrorEntry.ErrorEntryBuilder WithMessageFormat( string p_format, params object[] p)
			{
				this.entry.message = StringHelpers.Uz(p_format, true, p); return this;
			}
			public ErrorEntry.ErrorEntryBuilder WithResource( ResourceKey p_resources,  string p_key)
			{
				this.entry.message = (ConfigKeys.p(p_resources, p_key, ErrorEntry.ErrorEntryBuilder.NoArguments)); return this;
			}
			public ErrorEntry.ErrorEntryBuilder WithResourceFormat( ResourceKey p_resources,  string p_key,  params object[] p)
			{
				this.entry.message = (ConfigKeys.p(p_resources, p_key, p)); return this;
			}
			/// <summary>
			/// Adds a detail unless the value is null.
			/// </summary>
			public ErrorEntry.ErrorEntryBuilder WithDetail( string p_key,  string p_value)
			{
				if (p_value != null)
				{
					this.entry.details.R(p_key, p_value);
				}
				return this;
			}
			/// <summary>
			/// Unlike WithDetail, this also skips values for which StringHelpers.Kp returns true.
			/// </summary>
			public ErrorEntry.ErrorEntryBuilder WithDetailIfNotBlank( string p_key,  string p_value)
			{
				if (!StringHelpers.Kp(p_value))
				{
					this.entry.details.R(p_key, p_value);
				}
				return this;
			}
			/// <summary>
			/// Clears an unset code and derives an unset severity from the code.
			/// </summary>
			public ErrorEntry Build()
			{
				// The flags record whether a setter ran, because a code of 0 or the default
				// severity could also have been set on purpose.
				if (!this.codeSet)
				{
					this.entry.code = 0;
				}
				if (!this.severitySet)
				{
					if ((this.entry.code == 0))
					{
						this.entry.severity = (ErrorSeverity.GENERAL_MESSAGE);
					}
					else
					{
						// For example, WithCode(0x20001) without WithSeverity gives high word 2
						// and SOCKET_ERROR.
						this.entry.severity = ErrorEntry.SeverityFromCode( this.entry.code);
					}
				}
				// Returns the same instance the builder keeps editing, so setters called after
				// Build still change the returned entry.
				return this.entry;
			}
			public ErrorEntry GetEntry()
			{
				return this.entry;
			}

			//' Fields ' 
			private ErrorEntry entry;
			private bool codeSet, severitySet;

			/// <summary>
			/// A shared empty argument array for WithResource, which takes no format arguments.
			/// </summary>
			private static object[] NoArguments = new object[0];
		}
	}
}
