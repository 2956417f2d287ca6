/*
 * Writes one node into an XML object found through the handle input. The type name is turned into
 * a numeric code, the repeated name, value and namespace inputs are gathered into lists, and all
 * of it is passed to Qds.D.
 */
using System;
using MelmeTro;

namespace dwo230R
{
	internal class QdF : RSBOperation
	{
		public string Info()
		{
			string info = "";
			return info;
		}
		
		public void Exec(RSBContext context)
		{
			QdO xml = Qds.A(context, context.GetInput("handle"));
			try 
			{
				// The type is upper-cased before it is compared, so the match ignores case. Any
				// name outside the seven below throws ye before any list is built.
				string type = KK.Rx(context.GetInput("type"), "ELEMENT").ToUpper();
				int xType = -1;
				if (type.Equals("ELEMENT"))
				{
					xType = 1;
				}                                  
				else if (type.Equals("ENDELEMENT"))
				{
					xType = 2;
				}
				else if (type.Equals("ATTRIBUTE"))
				{
					xType = 3;
				}
				else if (type.Equals("STRING"))
				{
					xType = 4;
				}
				else if (type.Equals("EVDEFEN"))
				{
					xType = 5;
				}
				else if (type.Equals("COMMENT"))
				{
					xType = 6;
				}
				else if (type.Equals("RAW"))
				{
					xType = 7;
				}
				else
				{
					throw new ye("Unknown input type.");
				}
				
				jNB<string> names = new jNB<string>();
				int count = context.GetInputCount("name");
				for(int i = 0; i < count; i++) 
				{
					names.Add(context.GetInput("name", i));
				}
				
				jNB<string> values = new jNB<string>();
				count = context.GetInputCount("value");
				for(int i = 0; i < count; i++) 
				{
					values.Add(context.GetInput("value", i));
				}
				
				jNB<string> namespaces = new jNB<string>();
				count = context.GetInputCount("namespace");
				for(int i = 0; i < count; i++) 
				{
					namespaces.Add(context.GetInput("namespace", i));
				}
				
				Qds.D(xml, xType, names, values, namespaces);
			} 
			finally
			{
				// xml.J() runs only when KK.aG holds for the handle input, which is the test other
				// operations use to reject a missing value. Because it sits in finally, it runs
				// even when Qds.D throws.
				if (xml != null && KK.aG(context.GetInput("handle")))
				{
					xml.J();
				}
			}		
		}
	}
}
