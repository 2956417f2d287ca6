/*
 * Orders column descriptors by ascending position: comparing 2 with 5 yields -3, so position 2
 * sorts first.
 */
using System.Collections.Generic;
using SalesforceConnector;
namespace SalesforceConnector
{
	internal sealed class PositionComparer : IComparer<ColumnDescriptor>
	{
		public int Compare(ColumnDescriptor left, ColumnDescriptor right)
		{
			int result = left.GetPosition() - right.GetPosition();
			return result;
		}
	}
}
