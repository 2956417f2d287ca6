/*
 * Writes one XML node through a handle. Exec gets the writer with VuE.K, turns the type input into
 * a code from 1 to 7, and collects the name, value and namespace inputs into lists in their given
 * order. It then passes all of this to VuE.b. The handle is closed in finally only when no handle
 * input was given.
 */
using System;
using MelmeTro;
namespace dwo240f
{
	internal class VuA : MelmeTro.RSBOperation
	{
		public string Info()
		{
			string x = "";
			return x;
		}

		public void Exec(MelmeTro.RSBContext r)
		{
			Vuu handle = VuE.K(r, r.GetInput("handle"));
			try
			{
				int i;

				// Type defaults to ELEMENT and is matched after upper-casing; an unknown type
				// throws EM.
				string typeName = LA.LU(r.GetInput("type"), "ELEMENT").ToUpper();
				if (typeName.Equals("ELEMENT"))
					i = 1;
				else if (typeName.Equals("ENDELEMENT"))
					i = 2;
				else if ( typeName.Equals("ATTRIBUTE") )
					i = 3;
				else if (typeName.Equals("STRING"))
					i = 4;
				else if ( typeName.Equals("EVDEFEN") )
					i = 5;
				else if (typeName.Equals("COMMENT"))
					i = 6;
				else if (typeName.Equals("RAW"))
					i = 7;
				else
					throw new EM("Unknown input type.");

				JAM<string> names = new JAM<string>();
				int len = r.GetInputCount("name");	
			
				for (int j = 0; j < len; j++)
					names.Add(r.GetInput("name", j));

				JAM<string> values = new JAM<string>();
				len = r.GetInputCount("value");		
				for (int j = 0; j < len; j++)
					values.Add(r.GetInput("value", j));

				JAM<string> namespaces = new JAM<string>();
				len = r.GetInputCount("namespace");		
				for (int j = 0; j < len; j++)
					namespaces.Add(r.GetInput("namespace", j));

				VuE.b(handle, i, names, values, namespaces);
			}
			finally
			{
				// p() runs only when the handle input is empty, that is, when the handle exists
				// just for this call.
				if (handle != null && LA.Gh(r.GetInput("handle")))
					handle.p();
			}
		}
	}
}
