/*
 * Finds matches at the current window position while keeping the hash heads and tree in step as
 * the window advances. vc sizes the buffer, links and hash heads from the layout C chose, so C
 * belongs before vc; iL then attaches the stream and Xs fills the window and clears state. Each
 * position is consumed by ij, which reports matches, or by ie, which only inserts. Both end in m,
 * which moves the cyclic slot and window and calls Rebase when T reaches int.MaxValue.
 */
using System;
using System.IO;

namespace eo230H
{
	 /// <summary>
	 /// Binary-tree match finder over the LzInWindow buffer. Hash heads hold the latest position per hash,
	 /// and links hold left and right children per cyclic slot, ordered by the bytes that follow.
	 /// </summary>
	 internal sealed class Msy : LzInWindow, MsW, MsM
	{
		private uint cyclicIndex = 0;
		private uint cyclicSize = 0;
		private uint maxMatchLength = 0;
		private uint[] links = null;
		private uint searchDepth = 255;
		private uint hashHeadsSize = 0;
		private uint[] hashHeads = null;
		private bool multiHash = true;
		private uint directBytes = 0;
		private uint minMatchCheck = 4;
		private uint hashOffset = 0 + (1u << 16) + (1u << 10);
		private uint hashMask = 0;

		/// <summary>
		/// More than two hash bytes puts 2- and 3-byte hash heads in the first 1024 and 65536
		/// slots, ahead of the main hash. Otherwise an exact two-byte main hash at offset 0 is
		/// used, and directBytes lets ij report length-2 matches.
		/// </summary>
		public void C(int hashBytes) {
			multiHash = (hashBytes > 2);
			if (multiHash) {
				directBytes = 0;
				minMatchCheck = 4;
				hashOffset = (1 << 10) + (1 << 16);
			}
			else {
				directBytes = 2;
				minMatchCheck = 3;
				hashOffset = 0;
			}
		}
		public void iL(System.IO.Stream input) {
			V(input);
		}
		public void Xh() {
			u();
		}

		/// <summary>
		/// b(-1) makes T start at 1, so a stored position of 0 can mark an empty slot that the
		/// lowestMatch checks reject.
		/// </summary>
		public void Xs() {
			l();
			for (uint index = 0; index < hashHeadsSize; index++) {
				hashHeads[index] = 0;
			}
			cyclicIndex = 0;
			b(-1);
		}
		public void m() {
			if (++cyclicIndex >= cyclicSize) {
				cyclicIndex = 0;
			}
			Q();
			if (T == 2147483647u) {
				Rebase();
			}
		}
		public byte ia(int offset) {
			byte value = J(offset);
			return value;
		}
		public uint OO(int offset, uint distance, uint limit) {
			uint length = H(offset, distance, limit);
			return length;
		}
		public uint Xr() {
			uint available = H();
			return available;
		}
		public void vc(uint windowSize, uint extraBefore, uint maxLength, uint extraAfter) {
			if (windowSize > 2147483391) {
				throw new System.Exception();
			}
			// Example: maxLength 273 gives a depth of 16 + 136 = 152 nodes.
			searchDepth = (16 + (maxLength >> 1));
			uint reserve = (((windowSize + extraBefore) + maxLength) + extraAfter) / 2 + 256;
			f(windowSize + extraBefore, maxLength + extraAfter, reserve);
			maxMatchLength = maxLength;
			uint newCyclicSize = windowSize + 1;
			if (cyclicSize != newCyclicSize) {
				links = new uint[(cyclicSize = newCyclicSize) * 2];
			}
			uint size = (1u << 16);
			// Example, windowSize 1048576: 1048575 is unchanged by smearing, halves to 524287, and
			// OR 65535 leaves it. So hashMask is 524287 and hashHeads holds 524288 + 66560 =
			// 590848 slots.
			if (multiHash) {
				size = windowSize - 1;
				size |= (size >> 1);
				size |= (size >> 2);
				size |= (size >> 4);
				size |= (size >> 8);
				size >>= 1;
				size |= 65535;
				if (size > (1 << 24)) {
					size >>= 1;
				}
				hashMask = size;
				size++;
				size += hashOffset;
			}
			if (size != hashHeadsSize) {
				hashHeads = new uint[hashHeadsSize = size];
			}
		}
		/// <summary>
		/// Writes pairs of length and distance minus one into distances and returns the number of
		/// entries, which is twice the match count.
		/// </summary>
		public uint ij(uint[] distances) {
			uint lengthLimit;
			// With fewer than minMatchCheck bytes left, the position is only advanced and 0 is
			// returned.
			if (T + maxMatchLength > E) {
				lengthLimit = E - T;
				if (lengthLimit < minMatchCheck) {
					m();
					return 0;
				}
			}
			else {
				lengthLimit = maxMatchLength;
			}
			uint count = 0;
			uint lowestMatch = T > cyclicSize ? T - cyclicSize : 0;
			uint current = O + T;
			uint bestLength = 1;
			uint hash2 = 0;
			uint hash3 = 0;
			uint mainHash;
			if (multiHash) {
				uint temp = Crc32Calculator.p[this.y[current]] ^ this.y[current + 1];
				hash2 = temp & 1023;
				temp ^= (uint)this.y[current + 2] << 8;
				hash3 = temp & 65535;
				mainHash = ((temp) ^ (Crc32Calculator.p[this.y[current + 3]] << 5)) & hashMask;
			}
			else {
				mainHash = (uint)(this.y[current] ^ (this.y[current + 1] << 8));
			}
			uint match = hashHeads[hashOffset + mainHash];
			if (multiHash) {
				uint match2 = hashHeads[hash2];
				uint match3 = hashHeads[1024 + hash3];
				hashHeads[hash2] = T;
				hashHeads[1024 + hash3] = T;
				// A short candidate is checked on its first byte only and counts as length 2 or 3.
				if (match2 > lowestMatch) {
					if (this.y[O + match2] == this.y[current]) {
						distances[count++] = bestLength = 2;
						distances[count++] = T - match2 - 1;
					}
				}
				if (match3 > lowestMatch) {
					if (this.y[O + match3] == this.y[current]) {
						if (match3 == match2) {
							count -= 2;
						}
						distances[count++] = bestLength = 3;
						distances[count++] = T - match3 - 1;
						match2 = match3;
					}
				}
				// When the main-hash candidate is the last short hit, that pair is dropped so the
				// tree walk reports it at full length.
				if ((count != 0 && match2 == match)) {
					count -= 2;
					bestLength = 1;
				}
			}
			hashHeads[hashOffset + mainHash] = T;
			uint rightPtr = (cyclicIndex << 1) + 1;
			uint leftPtr = cyclicIndex << 1;
			uint rightLength = directBytes;
			uint leftLength = directBytes;
			if (directBytes != 0) {
				// The two hashed bytes are equal and the tree walk starts at length 2, so a match
				// ending at the third byte is only recorded here.
				if (match > lowestMatch) {
					if (this.y[O + match + directBytes] != this.y[current + directBytes]) {
						distances[count++] = bestLength = directBytes;
						distances[count++] = T - match - 1;
					}
				}
			}
			uint depth = searchDepth;
			while (true) {
				// The walk stops at an empty or out-of-window candidate, or after searchDepth
				// steps, and closes both open child pointers.
				if (match <= lowestMatch || depth-- == 0) {
					links[rightPtr] = links[leftPtr] = 0;
					break;
				}
				uint delta = T - match;
				// The candidate's node sits delta slots back from cyclicIndex, wrapping. Example:
				// cyclicIndex 3, delta 5 and cyclicSize 10 give slot 8, which is links 16 and 17.
				uint pair = ((delta <= cyclicIndex ? cyclicIndex - delta : cyclicIndex - delta + cyclicSize)) << 1;
				uint start = O + match;
				// Every candidate here shares at least the shorter bounding prefix with the
				// current bytes, so comparison starts there.
				uint length = System.Math.Min(rightLength, leftLength);
				if (this.y[start + length] == this.y[current + length]) {
					do {
						if (this.y[start + length] != this.y[current + length]) {
							break;
						}
					} while (++length != lengthLimit);

					if (bestLength < length) {
						distances[count++] = bestLength = length;
						distances[count++] = delta - 1;
						// A full-length match replaces that node: its children move to the current
						// node.
						if (length == lengthLimit) {
							links[leftPtr] = links[pair];
							links[rightPtr] = links[pair + 1];
							break;
						}
					}
				}
				// A candidate with a smaller next byte hangs on the current node's left side, and
				// the walk continues into its right child; larger ones mirror this.
				if (this.y[start + length] < this.y[current + length]) {
					links[leftPtr] = match;
					leftPtr = pair + 1;
					match = links[leftPtr];
					leftLength = length;
				}
				else {
					links[rightPtr] = match;
					rightPtr = pair;
					match = links[rightPtr];
					rightLength = length;
				}
			}
			m();

			return count;
		}
		/// <summary>
		/// Inserts positions as ij does but records nothing. The body runs before count is tested,
		/// so at least one position is consumed.
		/// </summary>
		public void ie(uint count) {
			do {
				uint lengthLimit;
				if (T + maxMatchLength > E) {
					lengthLimit = E - T;
					if (lengthLimit < minMatchCheck) {
						m();
						continue;
					}
				}
				else {
					lengthLimit = maxMatchLength;
				}
				uint lowestMatch = T > cyclicSize ? T - cyclicSize : 0;
				uint current = O + T;
				uint mainHash;
				if (multiHash) {
					uint temp = Crc32Calculator.p[this.y[current]] ^ this.y[current + 1];
					uint hash2 = temp & 1023;
					hashHeads[hash2] = T;
					temp ^= (uint)this.y[current + 2] << 8;
					uint hash3 = temp & 65535;
					hashHeads[1024 + hash3] = T;
					mainHash = (temp ^ (Crc32Calculator.p[this.y[current + 3]] << 5)) & hashMask;
				}
				else {
					mainHash = (uint)(this.y[current] ^ (this.y[current + 1] << 8));
				}
				uint match = hashHeads[hashOffset + mainHash];
				hashHeads[hashOffset + mainHash] = T;
				uint rightPtr = (cyclicIndex << 1) + 1;
				uint leftPtr = cyclicIndex << 1;
				uint rightLength = directBytes;
				uint leftLength = directBytes;
				uint depth = searchDepth;
				while (true) {
					if (match <= lowestMatch || depth-- == 0) {
						links[rightPtr] = links[leftPtr] = 0;
						break;
					}
					uint delta = T - match;
					uint pair = ((delta <= cyclicIndex ? cyclicIndex - delta : cyclicIndex - delta + cyclicSize)) << 1;
					uint start = O + match;
					uint length = System.Math.Min(rightLength, leftLength);
					if (this.y[start + length] == this.y[current + length]) {
						do {
							if (this.y[start + length] != this.y[current + length]) {
								break;
							}
						} while (++length != lengthLimit);

						if (length == lengthLimit) {
							links[leftPtr] = links[pair];
							links[rightPtr] = links[pair + 1];
							break;
						}
					}
					if (this.y[start + length] < this.y[current + length]) {
						links[leftPtr] = match;
						leftPtr = pair + 1;
						match = links[leftPtr];
						leftLength = length;
					}
					else {
						links[rightPtr] = match;
						rightPtr = pair;
						match = links[rightPtr];
						rightLength = length;
					}
				}
				m();
			}
			while (--count != 0);
		}
		private void SubtractOffset(uint[] items, uint itemCount, uint offset) {
			for (uint index = 0; index < itemCount; ++index) {
				uint value = items[index];
				if (value > offset) {
					value -= offset;
				}
				else {
					value = 0;
				}
				items[index] = value;
			}
		}
		/// <summary>
		/// Lowers every stored position by T - cyclicSize and zeroes those that fall outside the
		/// window; b raises O so buffer indexes stay the same.
		/// </summary>
		private void Rebase() {
			uint offset = T - cyclicSize;
			SubtractOffset(links, cyclicSize * 2, offset);
			SubtractOffset(hashHeads, hashHeadsSize, offset);
			b((int)offset);
		}





	}
}
