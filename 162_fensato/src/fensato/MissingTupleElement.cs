/*
 * Singleton marker returned by e, printing as "None", which DecodeValue stores in tuple positions
 * left without bytes.
 */
using System.Runtime.CompilerServices;


namespace fensato
{
	sealed internal class MissingTupleElement : DecodedValue
	{
		private MissingTupleElement ()
		{
		}


		private static readonly MissingTupleElement instance = new MissingTupleElement();



		public override string ToString()

		{
			
			return "None";

		}



		public static DecodedValue e()
		{

			DecodedValue result = instance;

			return result;

		}
	}
}
