/*
 * Specializes UwJ to use a new UpA codec from eg, optionally loading bytes through the inherited
 * L.
 */
namespace dto200R
{
	internal sealed class Uwn : UwJ
	{
		internal Uwn() : base()
		{
		}

		internal Uwn(byte[] data, int offset, int length) : this()
		{
			L(data, offset, length);
		}

		/// <summary>
		/// Covers the whole array; a null array throws NullReferenceException before L runs.
		/// </summary>
		internal Uwn(byte[] data) : this(data, 0, data.Length)
		{
		}

		protected internal override Uwz eg()
		{
			Uwz order = new UpA();
			return order;
		}
	}
}
