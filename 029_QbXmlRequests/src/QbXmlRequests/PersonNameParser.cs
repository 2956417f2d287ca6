/*
 * Ties five StringFields of a person's name together. ParseName splits one name string into full,
 * first, middle, last and suffix parts, and GetDisplayName joins them back. After parsing, the
 * requirement of the four part fields is adjusted depending on whether a full name was found.
 * SetName marks all five fields as default set before parsing.
 */
using System;

namespace QbXmlRequests
{
    internal sealed class PersonNameParser : FieldKind
    {
        internal PersonNameParser(StringField fullNameField, StringField firstNameField, StringField middleNameField, StringField lastNameField, StringField suffixField)
        {
            this.fullName = fullNameField;
            this.middleName = middleNameField;
            this.lastName = lastNameField;
            this.suffix = suffixField;
            this.firstName = firstNameField;
        }
        /// <summary>
        /// A non-empty full name wins. Otherwise each non-empty first, middle and last part is
        /// followed by a space and the suffix is appended. First "Ann", last "Lee" and no suffix
        /// give "Ann Lee " with a trailing space.
        /// </summary>
        internal string GetDisplayName()
        {
            string result;
            if (!this.fullName.t().Equals(""))
            {
                result = this.fullName.t();
            }
            else
            {
                string text = "";
                if (!this.firstName.t().Equals(""))
                {
                    text = text + this.firstName.t() + " ";
                }
                if (!this.middleName.t().Equals(""))
                {
                    text = text + this.middleName.t() + " ";
                }
                if (!this.lastName.t().Equals(""))
                {
                    text = text + this.lastName.t() + " ";
                }
                text += this.suffix.t();
                result = text;
            }
            return result;
        }
        internal void ParseName(string name)
        {
            NameSplitter splitter = new NameSplitter();
            // Null or empty input clears all five fields without calling the splitter.
            if (name == null || name.Length == 0)
            {
                this.fullName.IK("");
                this.firstName.IK("");
                this.middleName.IK("");
                this.lastName.IK("");
                this.suffix.IK("");
            }
            else
            {
                bool flag = splitter.f(name);
                this.fullName.IK(splitter.y());
                this.firstName.IK(splitter.D());
                this.middleName.IK(splitter.U());
                this.lastName.IK(splitter.N());
                this.suffix.IK(splitter.b());
            }
            // If a full name exists and the middle-name requirement is not 0, the four part fields
            // get requirement 2. If there is no full name, they get 1. A full name with middle
            // requirement 0 leaves them unchanged.
            if (this.fullName.HasAnyValue() && this.middleName.GetRequirement() != 0)
            {
                this.SetCaseMode(2);
                return;
            }
            if (!this.fullName.HasAnyValue())
            {
                this.SetCaseMode(1);
            }
        }
        internal void SetName(string name)
        {
            this.fullName.SetDefaultSet(true);
            this.middleName.SetDefaultSet(true);
            this.lastName.SetDefaultSet(true);
            this.suffix.SetDefaultSet(true);
            this.firstName.SetDefaultSet(true);
            this.ParseName(name);
        }
        /// <summary>
        /// Sets first, middle, last and suffix but not the full name; SetAllCaseModes adds the full
        /// name.
        /// </summary>
        public void SetCaseMode(int mode)
        {
            this.middleName.SetRequirement(mode);
            this.lastName.SetRequirement(mode);
            this.suffix.SetRequirement(mode);
            this.firstName.SetRequirement(mode);
        }
        public void SetAllCaseModes(int mode)
        {
            this.SetCaseMode(mode);
            this.fullName.SetRequirement(mode);
        }
        internal StringField fullName;
        internal StringField middleName;
        internal StringField lastName;
        internal StringField suffix;
        internal StringField firstName;
    }
}
