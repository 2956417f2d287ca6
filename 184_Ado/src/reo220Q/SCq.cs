using System;
using System.IO;

namespace reo220Q
{
	/// <summary>
	/// Internal class implementation of writer.
	/// </summary>
	internal sealed class SCq : TfA
	{
		/// <summary>
		/// Logger for internal and very specific debug messages.
		/// </summary>
		private SCA          logger                        = null;

		private string         pendingText                    = "";
		/// <summary>
		/// Field separator.
		/// </summary>
		private string         delimiter                        = "\t";
		/// <summary>
		/// End of line separator.
		/// </summary>
		private string         endOfLine                           = "\r\n";

		/// <summary>
		/// Stream this instance will write to.
		/// We keep this reference only for cleaning it up.
		/// </summary>
		private TWm         baseStream                       = null;
		/// <summary>
		/// Stream this instance will write to.
		/// </summary>
		private TWm         outputStream                           = null;

		/// <summary>
		/// Value of the CloseStream attribute.
		/// </summary>
		private bool         closeStream              = true;
		/// <summary>
		/// Whether the output stream is closed when cleaning up.
		/// </summary>
		private bool         ownsStream             = true;
		
		/// <summary>
		/// Both buffers are emptied by v() when the writer is closed.
		/// </summary>
		private SOI      fieldBuffer = new SOI();
		private TzR       recordBuffer = new TzR();

		private int          recordCount          = 0;
		private int          fieldCount          = 0;
		/// <summary>
		/// Quote character.
		/// </summary>
		private char         quoteChar            = '"';
		private bool         hasOutput            = false;
	
		/// <summary>
		/// Constructor.
		/// </summary>
		public SCq(object logSource, object parent) :	base(parent)
		{
			// Any other log source leaves the logger null, and rG then drops every message.
			if (logSource is SCA)
			{
				this.logger = (SCA) logSource;
			}
			L("utf-8");
		}


		/// <summary>
		/// Gets the field separator.
		/// </summary>
		public string P()
		{
			return delimiter;
		}

		/// <summary>
		/// Sets the field separator.
		/// </summary>
		public void g(string value)
		{
			// A null separator is stored as "", so P() never returns null.
			delimiter = value != null ? value : "";
		}

		/// <summary>
		/// Gets the End of Line separator.
		/// </summary>
		public string j()
		{
			return endOfLine;
		}

		/// <summary>
		/// Sets the End of Line separator. Typically "\r\n" on Windows, "\n" on Unixes and "\r" on Macs
		/// </summary>
		/// <param name="value">EOL separator string.</param>
		public void D(string value)
		{
			// A null line ending is stored as "", so j() never returns null.
			this.endOfLine = value != null ? value : "";
		}
	
		/// <summary>
		/// Gets the value of the CloseStream attribute.
		/// </summary>
		public bool A()
		{
			return closeStream;
		}

		/// <summary>
		/// Sets the value of the CloseStream attribute.
		/// </summary>
		/// <param name="value">New value</param>
		public void n(bool value)
		{
			closeStream = value;
		}

		/// <summary>
		/// Gets the quote character.
		/// </summary>
		public char R()
		{
			return quoteChar;
		}

		/// <summary>
		/// Sets the quote character.
		/// </summary>
		public void f(char value)
		{
			quoteChar = value;
		}

		/// <summary>
		/// Gets or sets the value of an attribute.
		/// </summary>
		/// <param name="attribute">Attribute to get or set</param>
		/// <returns>Current value of the attribute when read; otherwise an empty string</returns>
		protected internal override string iq(SOA attribute)
		{
			if (attribute.n("CloseStream"))
			{
				// When the attribute is read, the value comes back as text, for example "True" or
				// "False". When it is written, the value is stored and "" is returned.
				if (attribute.T()) 
				{
					return this.A() + "";
				}
				this.n(attribute.P());
			}
			else if (attribute.n("QuoteChar"))
			{
				if (attribute.T()) 
				{
					return this.R() + "";
				}
				// Only the first character of the given value is kept.
				string quoteText = attribute.c();
				if (quoteText.Length > 0)
				{
					this.f(quoteText[0]);
				}
			}
			else
			{
				// Attributes not handled here go to the base class.
				return base.iq(attribute);
			}
			return "";
		}
		
		/// <summary>
		/// Closes this writer and resets its state.
		/// </summary>
		public void v()
		{
			try 
			{
				// An SbU from releasing the streams is swallowed so that the buffers and counters
				// below are still reset. Other exceptions propagate and skip the reset.
				this.ReleaseStreams();
			}
			catch (SbU) 
			{
			}
			// Reset some flags
			fieldBuffer.j();
			recordBuffer.L();
			recordCount = 0;
			fieldCount = 0;
			hasOutput = false;
		}

		/// <summary>
		/// Closes the output stream when owned and drops the stream references.
		/// </summary>
		private void ReleaseStreams() 
		{
			// Only an owned stream is closed. An IOException on close is ignored so that the
			// references are still cleared.
			if (ownsStream && this.outputStream != null) 
			{
				try 
				{
					this.outputStream.WY();
				}
				catch (System.IO.IOException) 
				{
				}
			}
			// Both references are dropped even when the stream was not closed here.
			baseStream = this.outputStream = null;
			hasOutput = false;
		}


		/// <summary>
		/// Logs the debug messages
		/// </summary>
		public override void rG(int level, string message) 
		{
			if (logger != null)
			{
				logger.rG(level, message);
			}
		}
	
	}
}
