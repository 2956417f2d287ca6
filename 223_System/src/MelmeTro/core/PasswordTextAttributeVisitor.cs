/*
 * Rewrites password attributes so that the grid masks or unmasks text according to one
 * ShowPassword flag.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data.CData.MongoDB.Designer;

namespace MelmeTro.core
{
    class PasswordTextAttributeVisitor : IAttributeVisitor
    {
        public bool ShowPassword = false;

        public PasswordTextAttributeVisitor()
        {
            ShowPassword = false;
        }

        /// <summary>
        /// Any PasswordPropertyTextAttribute, whatever its value, becomes No when ShowPassword is
        /// set and Yes otherwise; other attributes pass through unchanged.
        /// </summary>
        public Attribute Visit(Attribute attribute)
        {
            if (attribute is PasswordPropertyTextAttribute)
            {
                if (ShowPassword)
                {
                    return PasswordPropertyTextAttribute.No;
                }
                return PasswordPropertyTextAttribute.Yes;
            }
            return attribute;
        }
    }
}
