/*
 * Adds nothing to SoapClientCore; the constructor passes owner and settings straight through.
 */
using System;

namespace SapConnector
{
	
	
	internal class SoapClientWrapper:SoapClientCore
	{
		public SoapClientWrapper(System.Object owner, System.Object settings) : base(owner, settings)
		{
		}
	}
}
