/*
 * Rewrites password-masking attributes by one switch. With ShowPassword false, any
 * PasswordPropertyTextAttribute becomes Yes, and with true it becomes No. Every other attribute is
 * returned unchanged.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
namespace QueryEngine
{
	internal sealed class PasswordAttributeReplacer : AttributeTransformer
	{
		public bool ShowPassword;

		public PasswordAttributeReplacer() : base()
		{
			this.ShowPassword = false;
		}

		public Attribute Replace(Attribute attribute)
		{
			Attribute result;
			if (!(attribute is PasswordPropertyTextAttribute))
			{
				result = attribute;
			}
			else if (!this.ShowPassword)
			{
				result = PasswordPropertyTextAttribute.Yes;
			}
			else
			{
				result = PasswordPropertyTextAttribute.No;
			}
			return result;
		}
	}
}
