/*
 * Splits a byte array into consecutive segments, each ending just after a byte of value 62. Each
 * i() call advances to the next segment, and b and A then return the current segment from start up
 * to position.
 */
using System;

namespace rxo220u {
internal sealed class WSn {
  private byte[] data;
  private int position = 0;
  private int start = 0;

  public WSn(byte[] bytes) {
	this.data = bytes;
  }

  /// <summary>
  /// For data [1,62,2], the first call gives start 0, position 2 and true. The second gives start
  /// 2, position 3 and false. Later calls return false without moving start.
  /// </summary>
  public bool i() {
	int length = this.data.Length;
	byte current;
	{
	  bool result;

	  if (!(position < length)) {
		result = false;
	  } else {
		start = position;
		current = 0;
		{
		  while (position < length) {
			current = this.data[position];
			position++;
			if ((current == 62)) {
			  break;
			}
		  }
		}

		if ((current == 62)) {
		  result = true;
		} else {
		  result = false;
		}
	  }


	  return result;
	}
  }

  public string b() {
	String segment = pO.fo(this.data, start, (position - start));
	return segment;
  }

  /// <summary>
  /// The test is on the last byte of the whole array, not of the segment. For [1,62,2], the segment
  /// [1,62] after the first i() is still copied, while any array ending in 62 always yields null.
  /// </summary>
  public byte[] A() {
	byte[] segment, result;

	if (!(data.Length <= 0 || data[data.Length - 1] == 62)) {
	  segment = new byte[position - start];
	  cuW.n(this.data, start, segment, 0, (position - start));
	  result = segment;
	} else {
	  result = null;
	}

	return result;
  }
}
}
