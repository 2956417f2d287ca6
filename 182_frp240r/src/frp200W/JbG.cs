/*
 * Decodes a server error packet into a list of code/value fields, then builds a one-line summary
 * for the connection and a full field dump that is passed to Jcd.a. A routine field equal to
 * "ProcessInterrupts" marks the error as an interruption; the summary is still stored but is not
 * passed to connection.Q. Callers read the summary with b and the flag with Q after Oy has run.
 */
using System;

namespace frp200W
{
	internal sealed class JbG : JbI
	{
		private string message;

		private bool wasInterrupted;

		public override JbP UX()
		{
			JbP result = Jbx.Y;
			return result;
		}

		protected internal override byte[] Oy(byte[] packet, Jcx connection)
		{
			Uxx<string[]> fields = new Uxx<string[]>();
			int position = 0;
			// Each field is a one-byte code followed by text that ends at a zero byte, and the
			// packet's last byte is left unread. Example: bytes M,h,i,0,0 give code "M"; n returns
			// 4; the value length is 4-1-1=2, giving "hi"; and the loop stops because 4 is not
			// below 4.
			while (position < packet.Length - 1)
			{
				string code = this.b(packet, position, 1);
				position++;
				int end = this.n(packet, position);
				string value = this.b(packet, position, end - position - 1);
				position = end;
				fields.Add(new string[]
				{
					code,
					value
				});
			}
			bool interrupted = false;
			PHR summary = new PHR("Server error");
			PHR details = new PHR("Wire error message:\n");
			PHT<string[]> enumerator = fields.n();
			try
			{
				while (enumerator.MoveNext())
				{
					string[] field = enumerator.Current;
					string code = field[0];
					// Fields go into the summary in arrival order. Codes not listed here still
					// appear in the details text.
					if (PHE.c(code, "C"))
					{
						summary.vR(" [SQL state: ").vR(field[1]).vR("]");
					}
					else if (PHE.c(code, "M"))
					{
						summary.vR(": ").vR(field[1]);
					}
					else if (PHE.c(code, "P"))
					{
						summary.vR(" (Character ").vR(field[1]).vR(")");
					}
					else if (PHE.c(code, "D"))
					{
						summary.vR(" Details: ").vR(field[1]);
					}
					else if (PHE.c(code, "H"))
					{
						summary.vR(". Server's hint: ").vR(field[1]);
					}
					else if (PHE.c(code, "W"))
					{
						summary.vR("\n\n").vR(field[1]);
					}
					else if (PHE.c(code, "R"))
					{
						string routine = field[1];
						interrupted = PHE.c(routine, "ProcessInterrupts");
						this.wasInterrupted = interrupted;
					}
					details.vR(code).vR(" : ").vR(field[1]).vR("\n");
				}
			}
			finally
			{
				if (enumerator != null)
				{
					((IDisposable)enumerator).Dispose();
				}
			}
			this.message = summary.ToString();
			Jcd.a(4, connection.b(), details.ToString());
			if (!interrupted)
			{
				connection.Q(this.message);
			}
			return packet;
		}

		public string b()
		{
			string result = this.message;
			return result;
		}

		public bool Q()
		{
			bool result = this.wasInterrupted;
			return result;
		}
	}
}
