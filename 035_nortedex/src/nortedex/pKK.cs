/*
 * Presents several pKT readers as one. Row, column, value and error calls go to the reader at
 * currentIndex, and sp moves on to the next reader once the caller has finished the current one. v
 * builds the list lazily and skips null readers, while sU and sY act on the list rather than on
 * the current reader.
 */
using MelmeTro;
namespace nortedex {
	internal sealed class pKK : pKT {
		/// <summary>
		/// Stays true only until the first call to v, even a call with a null reader, because v
		/// creates the list before it checks the argument.
		/// </summary>
		public bool y() {
			bool isEmpty = readerArray == null;
			return isEmpty;
		}
		public void v(pKT reader) {
			if (readerArray == null) {
				readerArray = new prr();
			}
			if (reader != null) {
				readerArray.Add(reader);
			}
		}
		public override bool ss() {
			bool value;
			pKT reader = getCurrentReader();
			if (reader != null && reader.ss()) {
				value = true;
			} else {
				value = false;
			}
			return value;
		}
		public override int sV() {
			pKT reader = getCurrentReader();
			// An index past the end, for example on an empty list, gives 0 columns instead of an
			// exception.
			int value = reader == null ? 0 : reader.sV();
			return value;
		}
		public override string VG(int columnIndex) {
			pKT reader = getCurrentReader();
			string value = reader == null ? null : reader.VG(columnIndex);
			return value;
		}
		public override object VA(int columnIndex) {
			pKT reader = getCurrentReader();
			object value = reader == null ? null : reader.VA(columnIndex);
			return value;
		}
		public override string VI(int columnIndex) {
			pKT reader = getCurrentReader();
			string value = reader == null ? null : reader.VI(columnIndex);
			return value;
		}
		public override string VH(int columnIndex) {
			pKT reader = getCurrentReader();
			string value = reader == null ? null : reader.VH(columnIndex);
			return value;
		}
		public override string sT() {
			pKT reader = getCurrentReader();
			string value = reader == null ? null : reader.sT();
			return value;
		}
		/// <summary>
		/// Reports the state of the first non-null reader, not the current one; with no readers at
		/// all it reports true.
		/// </summary>
		public override bool sU() {
			bool value;
			if (readerArray != null) {
				for (int i = 0; i < readerArray.b(); i++) {
					pKT reader = (pKT)readerArray.h(i);
					if (reader != null) {
						return reader.sU();
					}
				}
				value = true;
			} else {
				value = true;
			}
			return value;
		}
		public override void sY() {
			if (readerArray != null) {
				for (int i = 0; i < readerArray.b(); i++) {
					pKT reader = (pKT)readerArray.h(i);
					if (reader != null) {
						reader.sY();
					}
				}
			}
		}
		/// <summary>
		/// With 3 readers and currentIndex 0, the first two calls move to 1 and 2 and the third
		/// returns false; the list must already exist, so v has to be called first.
		/// </summary>
		public override bool sp() {
			bool value;
			if ((currentIndex + 1) < readerArray.b()) {
				currentIndex++;
				value = true;
			} else {
				value = false;
			}
			return value;
		}
		private pKT getCurrentReader() {
			pKT value;
			if (currentIndex > -1 && currentIndex < readerArray.b()) {
				value = (pKT)readerArray.h(currentIndex);
			} else {
				value = null;
			}
			return value;
		}
		private prr readerArray = null;
		/// <summary>
		/// Starting at 0 makes the first added reader current without a call to sp.
		/// </summary>
		private int currentIndex = 0;
	}
}
