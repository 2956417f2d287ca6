/*
 * Turns an element into text by handing itself and its Level field, initially 1, to
 * ElementRenderer.
 */
#pragma warning disable 1591

namespace SapHanaConnector {
	internal class ElementView : Element {
		internal int Level = 1;
		internal ElementView() {
		}
		public override string ToString() {
			ElementRenderer renderer = new ElementRenderer(this, Level);
			string text = renderer.ToString();
			return text;
		}
	}
}
