/*
 * Holds a label with an arbitrary payload and a type name that defaults to String; two empty
 * classes sit alongside it.
 */
using System;
using System.Data.Common;
using System.Runtime.CompilerServices;


namespace Compression.Tables
{
	class NamedValue
	{
		public String Label;
		public Object Payload;
		public int Counter;
		public String TypeName;
		public NamedValue(String label, Object payload)
		{
			Label = label;
			Payload = payload;
			// This is set whatever the payload's actual type is.
			TypeName = "String";
		}
	}
	class DefaultOptions
	{
	}
	class DefaultContext
	{
	}
}
