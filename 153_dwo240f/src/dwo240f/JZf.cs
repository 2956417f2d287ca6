/*
 * Runs JZI through JZC.U, which rewrites the certificate store inputs first.
 */
using System;
using MelmeTro;

namespace dwo240f
{
    internal class JZf : RSBOperation {
		
		public System.String Info()
		{
			System.String info = null;
			
			return info;
		}
		
		public void Exec(RSBContext context) {
			JZC.U(context, new JZI());
		}
	}
}
