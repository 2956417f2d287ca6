/*
 * Implements StreamBase by delegating each call to a Connection.
 */
namespace App.Records
{
	internal class StreamAdapter : StreamBase
	{


		private Connection connection;

		public override void Flush()
		{
			connection.Flush ();
		}

		public override void Reset()
		{
			connection.Reset ();
		}

		public override void SetPosition(int position)
		{
			connection.SetPosition (position);
		}

		public override int Available()
		{
			int count = connection.Available ();
			return count;
		}

		public override bool HasData()
		{
			// True whenever Available reports at least one byte.
			bool hasData = System.Convert.ToBoolean (connection.Available () > 0);
			return hasData;
		}

		public override void Skip(int count)
		{
			// Skips by reading count bytes into a scratch buffer that is then discarded, so count
			// must not be negative.
			byte[] buffer = new byte[ count];
			connection.ReadFully (buffer, count);
		}

		public override int Read(byte[] buffer, int offset, int count)
		{
			int read = connection.Read (buffer, offset, count);
			return read;
		}
	}
}
