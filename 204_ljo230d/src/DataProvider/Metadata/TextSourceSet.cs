/*
 * Groups nine TextSource fields with an integer position, and exposes each text through a read
 * method that returns its K() result. ResetAll calls E on every text and sets the position back to
 * zero, and Clone gives a shallow copy.
 */
using System;

namespace DataProvider.Metadata {
	internal sealed class TextSourceSet : ICloneable {
		private TextSource primaryText = new TextSource();

		private TextSource secondaryText = new TextSource();

		private TextSource thirdText = new TextSource();

		private TextSource fourthText = new TextSource();

		/// <summary>
		/// Starts at zero, and within this class only ResetAll assigns it again, setting it back to
		/// zero.
		/// </summary>
		private int position = 0;
		private TextSource fifthText = new TextSource();
		private TextSource sixthText = new TextSource();
		private TextSource seventhText = new TextSource();
		private TextSource eighthText = new TextSource();
		private TextSource ninthText = new TextSource();

		public void ResetAll() {
			this.primaryText.E();
			this.secondaryText.E();
			this.thirdText.E();
			this.fourthText.E();
			this.position = 0;
			this.fifthText.E();
			this.sixthText.E();
			this.seventhText.E();
			this.eighthText.E();
			this.ninthText.E();
		}

		public string ReadPrimaryText() {
			string text = primaryText.K();
			return text;
		}

		public string ReadSecondaryText() {
			string text = secondaryText.K();
			return text;
		}

		public string ReadThirdText() {
			string text = thirdText.K();
			return text;
		}

		public string ReadFourthText() {
			string text = fourthText.K();
			return text;
		}

		public int GetPosition() {
			int value = position;
			return value;
		}

		public string ReadFifthText() {
			string text = this.fifthText.K();
			return text;
		}

		public string ReadSixthText() {
			string text = this.sixthText.K();
			return text;
		}

		public string ReadSeventhText() {
			string text = this.seventhText.K();
			return text;
		}

		public string ReadEighthText() {
			string text = this.eighthText.K();
			return text;
		}

		public string ReadNinthText() {
			string text = this.ninthText.K();
			return text;
		}

		public object Clone() {
			// MemberwiseClone copies references, so the copy shares the same nine TextSource
			// objects: ResetAll on either one calls E on the shared texts, while position is
			// copied by value and stays separate.
			object copy = MemberwiseClone();
			return copy;
		}
	}
}
