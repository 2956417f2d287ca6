/*
 * Defines a sealed subtype that only forwards a code and text to its base constructor.
 */
namespace rgo150m
{

	internal sealed class qM : YM
	{

		#region " Constructors "

		public qM(int code, string text) : base(code, text)
		{
		}

		#endregion

	}

}
