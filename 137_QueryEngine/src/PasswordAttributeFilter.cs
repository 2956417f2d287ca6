/*
 * Maps a property's PasswordPropertyTextAttribute to Yes or No depending on ShowPassword and
 * leaves every other attribute unchanged; PasswordEntryUpdater applies it to grid entries.
 */
using System;

namespace QueryEngine
{
    sealed class PasswordAttributeFilter : AttributeFilterBase
    {
        public Boolean ShowPassword = false;

        public PasswordAttributeFilter()
        {
            this.ShowPassword = false;
        }

        /// <summary>
        /// Password setting
        /// </summary>
        public Attribute ReplacePasswordAttribute(Attribute attribute)
        {
            // When ShowPassword is true the attribute becomes No, so the grid shows the text
            // plainly; otherwise Yes keeps it masked.
            if (attribute is System.ComponentModel.PasswordPropertyTextAttribute)
            {
                if (this.ShowPassword)
                {
                    return System.ComponentModel.PasswordPropertyTextAttribute.No;
                }
                return System.ComponentModel.PasswordPropertyTextAttribute.Yes;
            }
            else
            {
                return attribute;
            }
        }
    }
}
