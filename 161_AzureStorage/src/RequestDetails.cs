/*
 * Holds five text values (key, type, value, name and description), each in its own TextBuffer with
 * a Get and Set method. Clone makes a shallow copy.
 */
using System;

namespace Azure.Storage
{
	internal sealed class RequestDetails : ICloneable
	{
		private TextBuffer key = new TextBuffer();

		private TextBuffer type = new TextBuffer();

		private TextBuffer value = new TextBuffer();

		private TextBuffer name = new TextBuffer();

		private TextBuffer description = new TextBuffer();

		public RequestDetails()
		{
		}

		public string GetName()
		{
			string result = this.name.d();
			return result;
		}

		public string GetValue()
		{
			string result = this.value.d();
			return result;
		}

		/// <summary>
		/// The new modifier hides object.GetType only when the call is made through a
		/// RequestDetails reference. Through an object-typed reference, the runtime-type method
		/// still runs.
		/// </summary>
		public new string GetType()
		{
			string result = this.type.d();
			return result;
		}

		public string GetKey()
		{
			string result = this.key.d();
			return result;
		}

		public string GetDescription()
		{
			string result = this.description.d();
			return result;
		}

		public void SetName(string a)
		{
			this.name.J(a);
		}

		public void SetValue(string a)
		{
			this.value.J(a);
		}

		public void SetType(string a)
		{
			this.type.J(a);
		}

		public void SetKey(string a)
		{
			this.key.J(a);
		}

		public void SetDescription(string a)
		{
			this.description.J(a);
		}

		/// <summary>
		/// The shallow copy shares all five TextBuffer objects with the original, so the clone's
		/// buffers are the same objects.
		/// </summary>
		public object Clone()
		{
			object result = this.MemberwiseClone();
			return result;
		}
	}
}
