using System;

namespace DataProvider
{
	
	/// <summary>
	/// Exception that carries details about where and why parsing failed.
	/// </summary>
	internal class ParseErrorDetails:DetailedException
	{
		/// <summary>
		/// The source token of the error
		/// </summary>
		private System.String source = "";
		
		/// <summary>
		/// A detail value of the error
		/// </summary>
		private System.String detail = "";
		
		/// <summary>
		/// The operation of the error
		/// </summary>
		private System.String operation = "EQUALS";
		
		/// <summary>
		/// A hint value of the error
		/// </summary>
		private System.String hint = "";
		
		/// <summary>
		/// The position of the error
		/// </summary>
		private int position = -1;
		
		/// <summary>
		/// The length of the error
		/// </summary>
		private int length = - 1;
		
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="message">Exception message string.
		/// </param>
		public ParseErrorDetails(System.String message):this("", message)
		{
		}
		
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="code">The code of the exception. 
		/// </param>
		/// <param name="message">Exception message string.
		/// </param>
		public ParseErrorDetails(System.String code, System.String message):base(code, message)
		{
		}
		/// <summary>
		/// The code is empty, the message is taken from the inner exception, and that exception is
		/// kept as the cause.
		/// </summary>
		public ParseErrorDetails(System.Exception ex):base("", ex.Message, ex)
		{
		}
		
		/// <summary>
		/// Set the position of the error.
		/// </summary>
		public void  SetPosition(int a)
		{
			position = a;
		}
		
		/// <summary>
		/// Get the position of the error.
		/// </summary>
		public int GetPosition()
		{
			return position;
		}
		
		/// <summary>
		/// Set the length of the error.
		/// </summary>
		public void  SetLength(int a)
		{
			length = a;
		}
		
		/// <summary>
		/// Get the length of the error.
		/// </summary>
		public int GetLength()
		{
			return length;
		}
		
		/// <summary>
		/// Set the source token of the error.
		/// </summary>
		public void  SetSource(System.String a)
		{
			source = a;
		}
		
		/// <summary>
		/// Return the source token of the error.
		/// </summary>
		public System.String GetSource()
		{
			return source;
		}
		
		/// <summary>
		/// Set the detail value of the error.
		/// </summary>
		public void  SetDetail(System.String a)
		{
			this.detail = a;
		}
		
		/// <summary>
		/// Return the detail value of the error.
		/// </summary>
		public System.String GetCode()
		{
			return this.detail;
		}
		
		/// <summary>
		/// Set the operation of the error.
		/// </summary>
		public void  SetDetails(System.String a)
		{
			operation = a;
		}
		
		/// <summary>
		/// Return the operation of the error.
		/// </summary>
		public System.String GetOperation()
		{
			return operation;
		}
		
		/// <summary>
		/// Return the hint value of the error.
		/// </summary>
		public System.String GetHint()
		{
			return this.hint;
		}
		
		/// <summary>
		/// Copies the values of another instance into this object.
		/// </summary>
		public void  CopyFrom(ParseErrorDetails jsx)
		{
			// The hint is copied here but has no setter, so it is still the empty string unless
			// set elsewhere.
			this.position = jsx.GetPosition();
			this.length = jsx.GetLength();
			this.source = jsx.GetSource();
			this.detail = jsx.GetCode();
			this.operation = jsx.GetOperation();
			this.hint = jsx.GetHint();
		}
	}
}
