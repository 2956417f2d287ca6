/*
 * Writes JSON text into a reusable buffer for THu: H resets it, o/o() and w/T open and close
 * arrays and objects, a writes one value, and b returns the text. isFirst decides where commas go.
 */
namespace dbo200c
{
	internal sealed class THv
	{
		private fJk buffer;

		private bool isFirst;

		private bool justOpenedObject;

		private fwc<bool> openedObjects;

		public THv()
		{
			buffer = new fJk();
			isFirst = true;
			justOpenedObject = false;
			openedObjects = new fwc<bool>();
		}

		public string b()
		{
			string json = buffer.ToString();
            return json;
		}

		public void H()
		{
			isFirst = true;
			buffer.J(0);
			justOpenedObject = false;
			openedObjects.T();
		}

		public void o(string fieldName)
		{
			if (!isFirst)
			{
				buffer.ii(",");
			}
			if (fieldName != null)
			{
				buffer.ii("\"").ii(fieldName).ii("\":");
			}
			buffer.ii("[");
			isFirst = true;
			justOpenedObject = false;
		}

		public void o()
		{
			buffer.ii("]");
			isFirst = false;
			justOpenedObject = false;
		}

		/// <summary>
		/// An object named with "__" directly after a freshly opened object is not written; false
		/// is pushed so that the matching T writes no closing brace.
		/// </summary>
		public void w(string fieldName)
		{
			bool flag = fieldName != null && THu.r(fieldName);
			if (justOpenedObject && flag)
			{
				openedObjects.k(false);
				justOpenedObject = false;
				return;
			}
			openedObjects.k(true);
			justOpenedObject = true;
			if (!isFirst)
			{
				buffer.ii(",");
			}
			if (fieldName != null && !THu.r(fieldName))
			{
				buffer.ii("\"").ii(fieldName).ii("\":");
			}
			buffer.ii("{");
			isFirst = true;
		}

		public void T()
		{
			if (openedObjects.q())
			{
				buffer.ii("}");
				isFirst = false;
				justOpenedObject = false;
			}
		}

		public void a(string fieldName, ToJ tokenType, object value)
		{
			if (!isFirst)
			{
				buffer.ii(",");
			}
			isFirst = false;
			justOpenedObject = false;
			if (fieldName != null)
			{
				buffer.ii("\"").ii(fieldName).ii("\":");
			}
			// Token type 0 or a null value writes null, types 6 and 7 go through DZ.iq, and
			// anything else is written unquoted through ToString.
			if (tokenType == (ToJ)0 || value == null)
			{
				buffer.ii("null");
				return;
			}
			if (tokenType == (ToJ)7 || tokenType == (ToJ)6)
			{
				DZ.iq(value.ToString(), true, buffer);
				return;
			}
			buffer.ii(value.ToString());
		}
	}
}
