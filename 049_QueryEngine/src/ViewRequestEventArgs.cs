/*
 * Carries the name and SQL text of one view request. The accepted flag starts false, and
 * ErrorMessage returns an empty string in place of null.
 */
using System;
namespace QueryEngine;
internal class ViewRequestEventArgs : EventArgs
{
	private string name;

	private string sql;

	private bool accepted;

	private string errorMessage;

	internal ViewRequestEventArgs(string name, string sql)
	{
		this.name = name;
		this.sql = sql;
		accepted = false;
		errorMessage = "";
	}

	public bool Accepted()
	{
		return accepted;
	}

	public string ErrorMessage()
	{
		return ((errorMessage == null) ? "" : errorMessage);
	}
}
