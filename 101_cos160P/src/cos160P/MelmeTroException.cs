using System;

namespace cos160P {
internal class MelmeTroException : System.Exception
{
	/// <summary>
	/// Error type
	/// </summary>
	private String code;
	/// <summary>
	/// Error description
	/// </summary>
	private String details;

	public MelmeTroException( String code,  String message)
		 : base (message)
	{
		this.code = code;
		this.details = (code == null ? "" : code) + " -- " + message;
	}

	public MelmeTroException( String code,  String message,  System.Exception inner)
		 : base (message, inner)
	{
		this.code = code;
		this.details = (code == null ? "" : code) + " -- " + message;
	}

	public MelmeTroException( String code,  String message,  String details)
		 : base (message)
	{
		this.code = code;
		this.details = details;
	}

	/// <summary>
	/// Returns the exception message
	/// </summary>
	public String GetMessage()
	{
		return this.Message;
	}

	/// <summary>
	/// Returns the detailed message
	/// </summary>
	public String GetDetails()
	{ 
		return this.details;
	} 

	/// <summary>
	/// Sets the detailed message
	/// </summary>
	public void SetDetails( String details )
	{
		this.details = details;
	}

	/// <summary>
	/// Returns the error type
	/// </summary>
	public String GetCode()
	{
		return this.code;
	}
}
}
