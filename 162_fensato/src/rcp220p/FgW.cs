/*
 * Writes a query request: a header with opcode 7 and the query string, then a body whose layout
 * depends on B. For B 1 it sends only positional values and q. For B 2 it adds a flags byte and
 * optional parts. Any other B also allows named values and a timestamp. GetFlags derives each bit
 * from the optional fields that are set, and the writers emit parts in bit order, so flags and
 * body must agree.
 */
namespace rcp220p 
{
	internal class FgW : Fhm
	{
		private string query;
		private int pageSize;
		private bool skipMetadata;
		private string[] names;
		private object[] values;
		private int[] types;
		private byte[] pagingState;
		private long timestamp;
		private short serialConsistency;

		public FgW(byte version, short stream, short consistency, string statement, int size, byte[] state) : base(version, stream, consistency)
		{
			query    = statement;
			pageSize = size;

			skipMetadata = false;
			names        = null;
			values       = null;

			pagingState       = state;
			timestamp         = 0;
			serialConsistency = 0;
		}

		/// <summary>
		/// Call before hY; names, values and types are matched by position.
		/// </summary>
		public void e(string[] parameterNames, object[] parameterValues, int[] parameterTypes)
		{
			names  = parameterNames;
			values = parameterValues;
			types  = parameterTypes;
		}

		public override void hY(FhW writer)
		{
			Fjy.R(writer, B, 0, a, 7);
			Fjy.gR(writer, query);

			if (B == 1)
			{
				WriteVersion1(writer);
			}
			else if (B == 2)
			{
				WriteVersion2(writer);
			}
			else
			{
				WriteVersion3(writer);
			}
		}

		/// <summary>
		/// This layout writes values before q with no flags byte, and omits values entirely when
		/// there are none.
		/// </summary>
		private void WriteVersion1(FhW writer)
		{
			if (values != null && values.Length > 0)
			{
				WriteValues(writer, null, values, types);
			}

			writer.Ba(q);
		}

		private void WriteVersion2(FhW writer)
		{
			// Bit 64 is cleared so names are never written here; for example flags 0x45 (1, 4 and
			// 64) become 0x05.
			byte flags = (byte)(GetFlags() & ~64);

			writer.Ba(q);
			writer.BI(flags);

			if ((flags & 1) > 0)
			{
				WriteValues(writer, null, values, types);
			}

			if ((flags & 4) > 0)
			{
				writer.BC(this.pageSize);
			}

			if ((flags & 8) > 0)
			{
				Fjy.gC(writer, pagingState);
			}

			if ((flags & 16) > 0)
			{
				writer.Ba(serialConsistency);
			}
		}

		private void WriteVersion3(FhW writer)
		{
			byte flags = GetFlags();

			writer.Ba(q);
			writer.BI(flags);

			if ((flags & 1) > 0 || (flags & 64) > 0)
			{
				// Names go out only when bit 64 is set; otherwise values are positional.
				WriteValues(writer, (flags & 64) > 0 ? names : null, values, types);
			}

			if ((flags & 4) > 0)
			{
				writer.BC(this.pageSize);
			}

			if ((flags & 8) > 0)
			{
				Fjy.gC(writer, pagingState);
			}

			if ((flags & 16) > 0)
			{
				writer.Ba(serialConsistency);
			}

			if ((flags & 32) > 0)
			{
				writer.BF(timestamp);
			}
		}

		private static void WriteValues(FhW writer, string[] valueNames, object[] valueList, int[] valueTypes)
		{
			// A null list writes nothing, not even a count.
			if (valueList != null)
			{
				writer.Ba(valueList.Length);

				for (int index = 0; index < valueList.Length; index++)
				{
					/* Write the name of the column. */
					if (valueNames != null && valueNames[index] != null)
					{
						Fjy.ga(writer, valueNames[index]);
					}

					/* Write the value using the specified number of bytes. */
					Fjy.v(writer, valueTypes[index], valueList[index]);
				}
			}
		}

		private byte GetFlags()
		{
			byte flags = 0;

			if (this.pageSize > 0)
			{
				flags |= 4;
			}

			if (names != null && names.Length > 0)
			{
				// Bit 64 is set only when every name is non-null; a single null name makes all
				// values positional.
				bool allNamed = true;
    			
				foreach(string name in names) {
					if (name == null) 
					{
						allNamed = false;
						break;
					}
				}

				if (allNamed)
				{
					flags |= 64;
				}
			}

			if (values != null && values.Length > 0)
			{
				flags |= 1;
			}

			if (skipMetadata)
			{
				flags |= 2;
			}

			if (pagingState != null)
			{
				flags |= 8;
			}

			if (serialConsistency != 0)
			{
				flags |= 16;
			}

			if (timestamp > 0)
			{
				flags |= 32;
			}

			byte result = flags;
			return result;
		}
	}
}
