/*
 * Exception that carries an integer code set at construction next to the base message, with
 * GetCode and GetMessage to read the two back.
 */
using System;
using System.Data.Common;
using System.Xml.Serialization;
using System.Security.Cryptography;



namespace rxo220u
{
	internal class CodedException : Exception
	{
	    private int			code;

		public CodedException(int code, string message) : base(message)
		{ 
		    this.code		= code;
		}

		public string GetMessage()
		{
		    string result	= base.Message;
			return result;
		}
		
		public int GetCode()
		{
			int result = code;
			return result;
		}
	}
}
