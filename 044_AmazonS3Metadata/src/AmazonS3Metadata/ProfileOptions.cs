/*
 * Stores a set of text options in TextBuffer fields and flag and number options in plain fields,
 * with a getter and setter for most of them. Every setter raises the dirty flag before it stores
 * its value, and the constructor also starts the flag raised. SetBound is the one setter that
 * touches two fields: it records bound and then goes through SetLocked. Clone gives a shallow copy
 * for callers that want a second instance with the same values.
 */
using System;
namespace AmazonS3Metadata
{
	using System;

	/// <summary>
	///  Holds a set of option values and flags.
	/// </summary>
	internal class ProfileOptions : System.ICloneable
	{
		/// <summary>
		///  Constructor.
		/// </summary>
		public ProfileOptions()
		{
			// Defaults: dirty and visible are true, every other flag is false, and mode and count
			// are 0. The text buffers come from their field initialisers.
			this.dirty = true;
			this.marked = false;
			this.mode = 0;
			this.flagged = false;
			this.enabled = false;
			this.visible = true;
			this.locked = false;
			this.count = 0;
			this.bound = false;
		}

		/// <summary>
		///  Return true if any option has been set.
		/// </summary>
		/// <returns>Boolean value.</returns>
		public bool IsDirty()
		{
			// dirty is set true in the constructor and by every setter, and nothing in this class
			// sets it back to false.
			bool result = this.dirty;
			return result;
		}

		/// <summary>
		///  Return the label.
		/// </summary>
		/// <returns>Property value.</returns>
		public string GetLabel()
		{
			string result = this.labelText.x();
			return result;
		}

		/// <summary>
		///  Return the value.
		/// </summary>
		/// <returns>Property value.</returns>
		public string GetValue()
		{
			string result = this.valueText.x();
			return result;
		}

		/// <summary>
		///  Return the marked flag.
		/// </summary>
		/// <returns>Boolean value.</returns>
		public bool IsMarked()
		{
			bool result = this.marked;
			return result;
		}

		/// <summary>
		///  Return the caption.
		/// </summary>
		/// <returns>String object.</returns>
		public string GetCaption()
		{
			string result = this.captionText.x();
			return result;
		}

		/// <summary>
		///  Return the flagged state.
		/// </summary>
		/// <returns>Boolean object.</returns>
		public bool IsFlagged()
		{
			bool result = this.flagged;
			return result;
		}

		/// <summary>
		///  Return the tag.
		/// </summary>
		/// <returns>Property value.</returns>
		public string GetTag()
		{
			string result = this.tagText.x();
			return result;
		}

		/// <summary>
		///  Return the enabled state.
		/// </summary>
		/// <returns>Property value.</returns>
		public bool IsEnabled()
		{
			bool result = this.enabled;
			return result;
		}

		/// <summary>
		///  Return the locked state.
		/// </summary>
		/// <returns>Property value.</returns>
		public bool IsLocked()
		{
			bool result = this.locked;
			return result;
        }

        /// <summary>
        ///  Return the count.
        /// </summary>
        /// <returns>Count value.</returns>
        public int GetCount()
        {
            int result = this.count;
            return result;
        }

		/// <summary>
		///  Return true if the locked state was set through SetBound.
		/// </summary>
		/// <returns>Property value.</returns>
		public bool IsBound()
		{
			bool result = this.bound;
			return result;
		}

		/// <summary>
		///  Set the label.
		/// </summary>
		/// <param name="value">Property value</param>
		public void SetLabel(string value)
		{
			// Each setter raises dirty before storing, so a setter that throws while storing still
			// leaves dirty set.
			this.dirty = true;
			this.labelText.f(value);
		}

		/// <summary>
		///  Set the value.
		/// </summary>
		/// <param name="value">Property value</param>
		public void SetValue(string value)
		{
			this.dirty = true;
			this.valueText.f(value);
		}

		/// <summary>
		///  Set the mode.
		/// </summary>
		/// <param name="value">Property value</param>
		public void SetMode(int value)
		{
			this.dirty = true;
			this.mode = value;
		}

		/// <summary>
		///  Set the caption.
		/// </summary>
		/// <param name="value">Property value</param>
		public void SetCaption(string value)
		{
			this.dirty = true;
			this.captionText.f(value);
		}

		/// <summary>
		///  Set the flagged state.
		/// </summary>
		/// <param name="value">Property value</param>
		public void SetFlagged(bool value)
		{
			this.dirty = true;
			this.flagged = value;
		}

		/// <summary>
		///  Set the enabled state.
		/// </summary>
		/// <param name="value">Property value</param>
		public void SetEnabled(bool value)
		{
			this.dirty = true;
			this.enabled = value;
		}

		/// <summary>
		///  Set the locked state.
		/// </summary>
		/// <param name="value">Property value</param>
		public void SetLocked(bool value)
		{
			this.dirty = true;
			this.locked = value;
		}

		/// <summary>
		///  Set the locked state and mark it as bound.
		/// </summary>
		/// <param name="value">Property value</param>
		public void SetBound(bool value)
		{
			// bound is set before SetLocked runs and is never cleared, so after one SetBound call
			// IsBound stays true even if SetLocked later changes locked. SetLocked on its own
			// never sets bound.
			this.bound = true;
			this.SetLocked(value);
		}

		/// <summary>
		///  Set the visible state.
		/// </summary>
		/// <param name="value">Property value</param>
		public void SetVisible(bool value)
		{
			this.dirty = true;
			this.visible = value;
		}

		/// <summary>
		///  Set the count.
		/// </summary>
		/// <param name="value">Count value.</param>
		public void SetCount(int value)
		{
			this.dirty = true;
			this.count = value;
		}

		/// <summary>
		///  Set the prefix.
		/// </summary>
		/// <param name="value">Property value</param>
		public void SetPrefix(string value)
		{
			this.dirty = true;
			this.prefixText.f(value);
		}

		/// <summary>
		///  Return a shallow copy of this object.
		/// </summary>
		/// <returns>Cloned object</returns>
		public object Clone()
		{
			// MemberwiseClone copies the bool and int fields, but the clone shares the same five
			// TextBuffer objects with the original.
			object result = this.MemberwiseClone();
			return result;
		}

		/// <summary>
		/// Raised by the constructor and by every setter.
		/// </summary>
		private bool dirty;

		private bool marked;

		private bool flagged;

		private bool enabled;

		private bool visible;

		private bool locked;

		/// <summary>
		/// True once SetBound has been called.
		/// </summary>
		private bool bound;

		private int mode;

		private int count;

		/// <summary>
		/// Each text option has its own buffer, which is read back through x() by its getter.
		/// </summary>
		private TextBuffer labelText = new TextBuffer();

		private TextBuffer valueText = new TextBuffer();

		private TextBuffer captionText = new TextBuffer();

		private TextBuffer tagText = new TextBuffer();

		private TextBuffer prefixText = new TextBuffer();
	}
}
