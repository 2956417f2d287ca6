/*
 * Holds one session's state: nine scalar fields (flags, counters, an index, a tick and a deadline)
 * and seventeen TextBuffer fields, each reached through a get and set method pair. No method reads
 * one field to decide another: every setter stores its value without checks, and the class never
 * changes a field on its own. Text setters hand their string to dRo on the matching buffer, and
 * text getters return that buffer's y result. Reset returns the scalars and most buffers to their
 * starting point, and CreateSnapshot makes a shallow copy.
 */
namespace Archiving
{
    internal sealed class SessionState
    {
        private bool isReady;
        /// <summary>
        /// Reset puts this back to 0, and SetLastTick replaces it with any long, including a
        /// smaller one than before.
        /// </summary>
        private long lastTick;
        private bool isLocked;
        private bool isHidden;
        private int retryCount;
        /// <summary>
        /// selectedIndex and deadline are the two numbers that Reset sets to -1 instead of 0. A
        /// reader right after a reset or construction gets -1 from their getters.
        /// </summary>
        private int selectedIndex;
        private long deadline;
        private bool isEnabled;
        private int level;
        /// <summary>
        /// These initializers run before the constructor body, so every buffer object exists by the
        /// time Reset calls D on it.
        /// </summary>
        private TextBuffer primaryText = new TextBuffer();
        private TextBuffer secondaryText = new TextBuffer();
        private TextBuffer footerText = new TextBuffer();
        private TextBuffer headerText = new TextBuffer();
        private TextBuffer summaryText = new TextBuffer();
        private TextBuffer notesText = new TextBuffer();
        private TextBuffer urlText = new TextBuffer();
        private TextBuffer pathText = new TextBuffer();
        private TextBuffer tagText = new TextBuffer();
        private TextBuffer keyText = new TextBuffer();
        private TextBuffer valueText = new TextBuffer();
        private TextBuffer nameText = new TextBuffer();
        private TextBuffer codeText = new TextBuffer();
        private TextBuffer typeText = new TextBuffer();
        private TextBuffer labelText = new TextBuffer();
        private TextBuffer commentText = new TextBuffer();
        private TextBuffer extraText = new TextBuffer();
        /// <summary>
        /// Construction runs Reset, so a fresh instance and a reset one hold the same scalar
        /// values.
        /// </summary>
        public SessionState()
        {
            this.Reset();
        }
        /// <summary>
        /// Sets all nine scalars: the four flags to false, lastTick, retryCount and level to 0, and
        /// selectedIndex and deadline to -1. It then calls D on the buffers from primaryText
        /// through commentText, in the order they are declared. The buffer objects stay the same
        /// instances, so any reference to them taken earlier still points at these buffers.
        /// </summary>
        public void Reset()
        {
            this.isReady = false;
            lastTick = 0L;
            this.isLocked = false;
            isHidden = false;
            retryCount = 0;
            // Unlike retryCount and level, this starts at -1. For example, GetSelectedIndex
            // returns -1 after Reset until SetSelectedIndex(0) or another value is called.
            selectedIndex = -1;
            deadline = -1L;
            this.isEnabled = false;
            level = 0;
            this.primaryText.D();
            secondaryText.D();
            footerText.D();
            this.headerText.D();
            summaryText.D();
            notesText.D();
            urlText.D();
            pathText.D();
            tagText.D();
            keyText.D();
            valueText.D();
            nameText.D();
            codeText.D();
            typeText.D();
            labelText.D();
            this.commentText.D();
        }
        /// <summary>
        /// Every text getter in the class follows this shape: it returns the y result of its own
        /// buffer, and the matching setter passes its argument to dRo on that same buffer.
        /// </summary>
        public string GetPrimaryText()
        {
            string result = this.primaryText.y();
            return result;
        }
        public void SetPrimaryText(string value)
        {
            this.primaryText.dRo(value);
        }
        public string GetSecondaryText()
        {
            string result = secondaryText.y();
            return result;
        }
        public void SetSecondaryText(string value)
        {
            secondaryText.dRo(value);
        }
        public bool GetIsReady()
        {
            bool result = this.isReady;
            return result;
        }
        public void SetIsReady(bool value)
        {
            this.isReady = value;
        }
        public string GetFooterText()
        {
            string result = footerText.y();
            return result;
        }
        public void SetFooterText(string value)
        {
            footerText.dRo(value);
        }
        public string GetHeaderText()
        {
            string result = this.headerText.y();
            return result;
        }
        public void SetHeaderText(string value)
        {
            this.headerText.dRo(value);
        }
        public string GetSummaryText()
        {
            string result = summaryText.y();
            return result;
        }
        public void SetSummaryText(string value)
        {
            summaryText.dRo(value);
        }
        public string GetNotesText()
        {
            string result = notesText.y();
            return result;
        }
        public void SetNotesText(string value)
        {
            notesText.dRo(value);
        }
        public string GetUrlText()
        {
            string result = urlText.y();
            return result;
        }
        public void SetUrlText(string value)
        {
            urlText.dRo(value);
        }
        public string GetPathText()
        {
            string result = pathText.y();
            return result;
        }
        public void SetPathText(string value)
        {
            pathText.dRo(value);
        }
        public long GetLastTick()
        {
            long result = lastTick;
            return result;
        }
        /// <summary>
        /// There is no ordering check, so the stored tick can move backwards if a caller passes a
        /// smaller value.
        /// </summary>
        public void SetLastTick(long value)
        {
            lastTick = value;
        }
        public string GetTagText()
        {
            string result = tagText.y();
            return result;
        }
        public void SetTagText(string value)
        {
            tagText.dRo(value);
        }
        public string GetKeyText()
        {
            string result = keyText.y();
            return result;
        }
        public void SetKeyText(string value)
        {
            keyText.dRo(value);
        }
        public string GetValueText()
        {
            string result = valueText.y();
            return result;
        }
        public void SetValueText(string value)
        {
            valueText.dRo(value);
        }
        public string GetNameText()
        {
            string result = nameText.y();
            return result;
        }
        public void SetNameText(string value)
        {
            nameText.dRo(value);
        }
        public bool GetIsLocked()
        {
            bool result = this.isLocked;
            return result;
        }
        public void SetIsLocked(bool value)
        {
            this.isLocked = value;
        }
        public bool GetIsHidden()
        {
            bool result = isHidden;
            return result;
        }
        public void SetIsHidden(bool value)
        {
            isHidden = value;
        }
        public int GetRetryCount()
        {
            int result = retryCount;
            return result;
        }
        /// <summary>
        /// The class never increments this itself. Callers that count retries must read it, add to
        /// it and set it back, and a negative value is stored as given.
        /// </summary>
        public void SetRetryCount(int value)
        {
            retryCount = value;
        }
        public int GetSelectedIndex()
        {
            int result = selectedIndex;
            return result;
        }
        /// <summary>
        /// Not checked against any list length, so -1 or any other int can be stored again after a
        /// reset.
        /// </summary>
        public void SetSelectedIndex(int value)
        {
            selectedIndex = value;
        }
        public string GetCodeText()
        {
            string result = codeText.y();
            return result;
        }
        public void SetCodeText(string value)
        {
            codeText.dRo(value);
        }
        public string GetTypeText()
        {
            string result = typeText.y();
            return result;
        }
        public void SetTypeText(string value)
        {
            typeText.dRo(value);
        }
        public long GetDeadline()
        {
            long result = deadline;
            return result;
        }
        /// <summary>
        /// Stored as given. Nothing in the class compares it with lastTick, so any timing decision
        /// is made by callers.
        /// </summary>
        public void SetDeadline(long value)
        {
            deadline = value;
        }
        public string GetLabelText()
        {
            string result = labelText.y();
            return result;
        }
        public void SetLabelText(string value)
        {
            labelText.dRo(value);
        }
        public bool GetIsEnabled()
        {
            bool result = this.isEnabled;
            return result;
        }
        public void SetIsEnabled(bool value)
        {
            this.isEnabled = value;
        }
        public string GetCommentText()
        {
            string result = this.commentText.y();
            return result;
        }
        public void SetCommentText(string value)
        {
            this.commentText.dRo(value);
        }
        public int GetLevel()
        {
            int result = level;
            return result;
        }
        /// <summary>
        /// Any int is accepted, and Reset returns it to 0.
        /// </summary>
        public void SetLevel(int value)
        {
            level = value;
        }
        public string GetExtraText()
        {
            string result = extraText.y();
            return result;
        }
        /// <summary>
        /// extraText is the last declared buffer and is written through dRo like the rest.
        /// </summary>
        public void SetExtraText(string value)
        {
            extraText.dRo(value);
        }
        /// <summary>
        /// MemberwiseClone copies the nine scalars by value but shares all seventeen TextBuffer
        /// objects with the original. Anything done to a buffer through either instance is
        /// therefore seen by both. The caller must cast the object result back to SessionState.
        /// </summary>
        public object CreateSnapshot()
        {
            object result = MemberwiseClone();
            return result;
        }
    }
}
