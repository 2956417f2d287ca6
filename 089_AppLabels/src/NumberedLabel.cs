/*
 * A sealed label type that hands its number and text straight to LabelBase.
 */
namespace App.Labels {

	internal sealed class NumberedLabel : LabelBase {

		public NumberedLabel(int number, string text) :
			base(number, text) {
		}

	}

}
