using System.Text; //StringBuilder
using MelmeTro;

namespace dzo150j
{
	sealed class Gqu : CS
	{
		//Factory method that returns the client's IRSSPImplementation.
		public override qq qe()
		{
			qq schemaImplementation = new Gqj();
			return schemaImplementation;
		}
	}
}
