/*
 * Groups an item name with a growable list of SimpleDbAttribute entries and a cursor,
 * currentIndex, that every GetCurrent and SetCurrent method reads through. Callers either move the
 * cursor with SetCurrentIndex before reading, as BatchPutAttributes does, or call Advance to add a
 * fresh attribute and point the cursor at it before setting its name and value, as Select does.
 * The cursor is not checked against the list, so it must point at an existing entry before any
 * current-attribute call.
 */
using System;
using System.Runtime.Versioning;

namespace Records
{
    // Member class
    //
    internal sealed class SimpleDbItem: ICloneable
    {
        //Objects
        private int currentIndex;
        private ObjectList attributes = new ObjectList();
        private TextBuffer itemName = new TextBuffer();

        public SimpleDbItem()
        {
            this.currentIndex = 0;
        }

        public string GetItemName()
        {
            string result = this.itemName.L();
            return result;
        }

        public void SetItemName(string name)
        {
            this.itemName.k(name);
        }

        public int GetAttributeCount()
        {
            int result = this.attributes.J();
            return result;
        }

        public string GetCurrentName()
        {
            // The cast holds because every entry here is a SimpleDbAttribute, whether added by
            // EnsureCapacity or by Advance.
            SimpleDbAttribute attribute = (SimpleDbAttribute) this.attributes.I(this.currentIndex);
            string result = attribute.GetName();
            return result;
        }

        public string GetCurrentValue()
        {
            SimpleDbAttribute attribute = (SimpleDbAttribute) this.attributes.I(this.currentIndex);
            string result = attribute.GetValue();
            return result;
        }

        public bool IsCurrentReplace()
        {
            SimpleDbAttribute attribute = (SimpleDbAttribute) this.attributes.I(this.currentIndex);
            bool result = attribute.IsReplace();
            return result;
        }

        public void SetCurrentIndex(int index)
        {
            this.currentIndex = index;
        }

        public void SetCurrentName(string name)
        {
            SimpleDbAttribute attribute = (SimpleDbAttribute) this.attributes.I(this.currentIndex);
            attribute.SetName(name);
        }

        public void SetCurrentValue(string value)
        {
            SimpleDbAttribute attribute = (SimpleDbAttribute) this.attributes.I(this.currentIndex);
            attribute.SetValue(value);
        }

        public void SetCurrentReplace(bool replace)
        {
            SimpleDbAttribute attribute = (SimpleDbAttribute) this.attributes.I(this.currentIndex);
            attribute.SetReplace(replace);
        }

        public void EnsureCapacity(int count)
        {
            for (;;)
            {
                // Each pass adds one attribute from the parameterless constructor, so its replace
                // flag is false; for example, with J() at 2 and count 4, two entries are added
                // before the loop stops.
                bool tooSmall = this.attributes.J() < count;
                if (!tooSmall)
                {
                    break;
                }
                this.attributes.Add(new SimpleDbAttribute());
            }
            this.attributes.J(count);
        }

        public void Advance()
        {
            this.EnsureCapacity(this.attributes.J() + 1);
            // EnsureCapacity is asked for one more than J() reports, and the cursor is then set to
            // J() - 1, so the SetCurrentName and SetCurrentValue calls that follow in Select act
            // on that position.
            this.currentIndex = this.attributes.J() - 1;
        }

        public object Clone()
        {
            // MemberwiseClone copies fields shallowly: the clone shares the same attribute list
            // and item-name buffer with the original, and only currentIndex is its own, so
            // attribute edits made through either object show in both.
            object result = this.MemberwiseClone();
            return result;
        }
    }
}
