/*
 * Keeps a set of settings: flags, two integers, and texts held in SuY objects that are read with q
 * and written with h. Getters return stored values unchanged, and setters store a value and mark
 * the object as modified. Clone gives each settable text its own holder, so a copy can be edited
 * without affecting the original.
 */
using System;
using System.Transactions;
using System.Windows.Forms;
using Microsoft.Win32;
namespace rxo220u {
    internal class ConnectionOptions  : ICloneable  {
        private bool modified;
        private bool locked;
        private bool firstFlag;
        private bool secondFlag;
        private bool thirdFlag;
        private bool fourthFlag;
        /// <summary>
        /// Becomes true only through SetFourthFlagExplicit, and no member of this class sets it
        /// back to false.
        /// </summary>
        private bool fourthFlagExplicit;
        private int number;
        private int level;
        private SuY spareValue1 = new SuY();
        private SuY nameValue = new SuY();
        private SuY descriptionValue = new SuY();
        private SuY pathValue = new SuY();
        private SuY spareValue2 = new SuY();
        /// <summary>
        /// Has a getter but no setter, and Clone leaves this holder shared between the original and
        /// the copy.
        /// </summary>
        private SuY keyValue = new SuY();
        private SuY spareValue3 = new SuY();
        private SuY extraValue = new SuY();
        private SuY spareValue4 = new SuY();
        public ConnectionOptions() {
            // A new object reports IsModified as true before any setter has run, and the third
            // flag is the only flag that starts on.
            this.modified = true;
            this.locked = false;
            this.number = 0;
            this.firstFlag = false;
            this.secondFlag = false;
            this.thirdFlag = true;
            this.fourthFlag = false;
            this.level = 0;
            this.fourthFlagExplicit = false;
        }
        public bool IsModified() {
            var result = this.modified;
            return result;
        }
        public String GetName() {
            // The text holders are created with the fields and are only ever replaced in Clone, so
            // they are not null when a getter calls q.
            var result = this.nameValue.q();
            return result;
        }
        public String GetDescription() {
            var result = this.descriptionValue.q();
            return result;
        }
        public bool IsLocked() {
            var result = this.locked;
            return result;
        }
        public String GetPath() {
            var result = this.pathValue.q();
            return result;
        }
        public bool GetFirstFlag() {
            var result = this.firstFlag;
            return result;
        }
        public String GetKey() {
            var result = this.keyValue.q();
            return result;
        }
        public bool GetSecondFlag() {
            var result = this.secondFlag;
            return result;
        }
        public bool GetFourthFlag() {
            var result = this.fourthFlag;
            return result;
        }
        public int GetLevel() {
            var result = this.level;
            return result;
        }
        public bool IsFourthFlagExplicit() {
            var result = this.fourthFlagExplicit;
            return result;
        }
        public void SetName(String value) {
            this.modified = true;
            this.nameValue.h(value);
        }
        public void SetDescription(String value) {
            this.modified = true;
            this.descriptionValue.h(value);
        }
        public void SetNumber(int value) {
            this.modified = true;
            this.number = value;
        }
        public void SetPath(String value) {
            this.modified = true;
            this.pathValue.h(value);
        }
        public void SetFirstFlag(bool value) {
            this.modified = true;
            this.firstFlag = value;
        }
        public void SetSecondFlag(bool value) {
            this.modified = true;
            this.secondFlag = value;
        }
        public void SetFourthFlag(bool value) {
            this.modified = true;
            this.fourthFlag = value;
        }
        public void SetFourthFlagExplicit(bool value) {
            // This is set to true whatever value is passed, so SetFourthFlagExplicit(false) leaves
            // IsFourthFlagExplicit true while the flag itself becomes false. The call below also
            // marks the object modified.
            this.fourthFlagExplicit = true;
            this.SetFourthFlag(value);
        }
        public void SetThirdFlag(bool value) {
            this.modified = true;
            this.thirdFlag = value;
        }
        public void SetLevel(int value) {
            this.modified = true;
            this.level = value;
        }
        public void SetExtra(String value) {
            this.modified = true;
            this.extraValue.h(value);
        }
        /// <summary>
        /// MemberwiseClone copies the SuY fields as references; the texts that have setters are
        /// then given their own SuY objects, so a text set on the copy is not seen by the original.
        /// </summary>
        public Object Clone() {
            var copy = (ConnectionOptions)this.MemberwiseClone();
            copy.nameValue = CopyText(this.nameValue);
            copy.descriptionValue = CopyText(this.descriptionValue);
            copy.pathValue = CopyText(this.pathValue);
            copy.extraValue = CopyText(this.extraValue);
            return copy;
        }
        private static SuY CopyText(SuY source) {
            // Makes a fresh holder and copies the text into it through q and h, so later h calls
            // on either holder leave the other holder unchanged.
            var result = new SuY();
            result.h(source.q());
            return result;
        }
    }
}
