/*
 * Holds fourteen text values and six flags. Every string is empty by default, IsEnabled and
 * IsVisible start true and the other flags start false, and CopyTo moves all of them onto another
 * instance.
 */
namespace NetSuiteConnector {
	internal sealed class TableOptions {
		public string Title = "";
		public string Subtitle = "";
		public string Status = "";
		public string Code = "";
		public string Owner = "";
		public string Note = "";
		public string Tag = "";
		public string Category = "";
		public string ExtraData = "";
		public string Header = "";
		public string Footer = "";
		public string Body = "";
		public string Kind = "";
		public string Comment = "";
		public bool IsEnabled = true;
		public bool IsLocked = false;
		public bool IsHidden = false;
		public bool IsDirty = false;
		public bool IsReadOnly = false;
		public bool IsVisible = true;

		/// <summary>
		/// Overwrites all twenty fields of target with this instance's values, in an order that
		/// differs from the declarations; a null target throws NullReferenceException. Strings are
		/// shared by reference, which is harmless because strings are immutable.
		/// </summary>
		public void CopyTo(TableOptions target) {
			target.Title = Title;
			target.Code = Code;
			target.Status = Status;
			target.Kind = Kind;
			target.Subtitle = Subtitle;
			target.Owner = Owner;
			target.Note = Note;
			target.Tag = Tag;
			target.Category = Category;
			target.ExtraData = ExtraData;
			target.Header = Header;
			target.Footer = Footer;
			target.Body = Body;
			target.Comment = Comment;
			target.IsEnabled = IsEnabled;
			target.IsLocked = IsLocked;
			target.IsHidden = IsHidden;
			target.IsDirty = IsDirty;
			target.IsReadOnly = IsReadOnly;
			target.IsVisible = IsVisible;
		}
	}
}
