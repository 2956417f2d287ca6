/*
 * Builds a jO request from the input item, sets application/json on it and hands it to the client.
 */
using System.Runtime.CompilerServices;
using MelmeTro;

namespace dwo230R
{
	internal class jWN : jeF
	{
		public override void iw(RSBContext context, jcd client)
		{
			jO b = new jO(context.GetInputItem(), Wa.Qb(context));
			b.L("application/json");
			client.Ut(b);
		}
	}
}
