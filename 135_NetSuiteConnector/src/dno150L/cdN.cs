/*
 * After W, passes input and g to cdL.cjo.o; tO returns null.
 */
using System;

namespace dno150L
{
	class cdN:cdL, Lc
	{
		public cdN()
		{
		}
		
		public void LO(cQc input){
			W(input);
			cdL.cjo.o(input, g);
		}
		
		public String tO(){
			string info=null;
			return info;
		}
	}
}
