/*
 * Holds event data for one run: a name and a parameter map going in, and a success flag that
 * starts false and a message that starts empty coming out. Message turns null into an empty
 * string.
 */
using System;
using System.Collections.Generic;
namespace QueryEngine;
internal class ExecutionEventArgs : EventArgs
{
	private string name;
	private Dictionary<string, string> parameters;
	private bool succeeded;
	private string message;

	internal ExecutionEventArgs(string name, Dictionary<string, string> parameters)
	{
		this.name = name;
		this.parameters = parameters;
		succeeded = false;
		message = "";
	}

	public bool Succeeded()
	{
		return succeeded;
	}

	public string Message()
	{
		return ((message == null) ? "" : message);
	}
}
