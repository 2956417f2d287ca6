/*
 * EdiReader2 variant whose constructor switches the parse mode from 0 to 1.
 */
using System;

namespace Archiving
{
 sealed class StrictEdiReader : EdiReader2
	{
				public StrictEdiReader(Object owner, Object context) : base(owner, context) {
			SetParseMode(1);
		}		
	}
}
