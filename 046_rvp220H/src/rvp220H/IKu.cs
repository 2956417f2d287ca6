using System;

namespace rvp220H
{
	
	/// <summary> Provides error handling. </summary>
	internal class IKu :SXo
	{
	public static IKu r;
	static IKu()
	{
		r = new IKu();
	}
	/// <summary> Customizable error string dictionary. </summary>
	private Cdl<string, string> messages = null;
	/// <summary> Protected constructor of Singleton class. </summary>
	protected internal IKu()
	{
		messages = new Cdl<string, string>();
	}

	/// <summary> Creates an error with the given code and message. </summary>
	public static SFC q(string code, string message)
	{
		SFC error = e(code, message, new object[0]);
		return error;
	}

	public static SFC e(string code, string message, object[] args)
	{
		SFC error = SnF.x(r, code, message, args);
		return error;
	}

	/// <summary> Creates an error with code "500" and the given message. </summary>
	public static SFC g(string message, params object[] args)
	{
		SFC error = SnF.x(r, "500", message, args);
		return error;
	}

	public string UY(string ec, string message)
	{
		string msg = message;
		if (ec.Equals(SnF.t))
		{
			string custom = messages.P(message);
			if (!ShP.wL(custom))
			{
				msg = custom;
			}
		}
		return msg;
	 }
	}
}
