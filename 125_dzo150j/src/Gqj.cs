/*
 * Passes schema list and parameter info requests to one Gqf instance it keeps for its lifetime.
 */
using System.Text; //StringBuilder


using MelmeTro;

namespace dzo150j
{
	class Gqj : qq
	{
		private Gqf form = new Gqf();

		public override GjW<string> qw()
		{
			GjW<string> mySchema = this.form.qw();
			return mySchema;
		}

		public override string CK(string procName, ED esl)
		{
			string info = this.form.CK(procName, esl);
			return info;
		}
	}
}
