namespace DataProvider {
	using System;

	/// <summary>
	/// Adapter around the JwtSettings engine. It seeds claims, keys and modes with empty or zero
	/// values, passes configuration reads through, and relays events to the optional handler.
	/// </summary>
	internal class TokenForwarder : LogSink2, IDisposable {
		/**
		 * Initialises a new instance of TokenForwarder
		 */
		public TokenForwarder():this((TokenHandler)null) {
		}
		/**
		 * Initialises a new instance of TokenForwarder
		 */
		public TokenForwarder(TokenHandler handler):this(handler, null) {
		}
		/// <summary>
		/// If the engine cannot be built, the constructor throws AbortException instead of leaving
		/// this null.
		/// </summary>
		private JwtSettings component = null;
		private TokenHandler handler = null;
		/**
		 * Initialises a new instance of TokenForwarder
		 */
		public TokenForwarder(TokenHandler handler, object owner) {
			this.handler = handler;
			try {
				// With no owner given, this instance serves as the owner.
				component = new JwtSettings(this, owner == null ? this : owner);
				// Each Add call appends an empty entry rather than leaving the list untouched. A
				// throwing call skips the remaining defaults.
				component.AddClaimName("");
				component.AddHeaderValue("");
				component.AddSigningKey("");
				component.AddPendingClaim("");
				component.AddExcludedClaim("");
				component.AddIncludedClaim("");
				component.AddRequiredClaim("");
				component.SetKeyLength(0);
				component.AddAudience("");
				component.SetEncryptionMode(0);
				// The payload is set to an empty array rather than null.
				component.SetPayload(new byte[0]);
				component.SetHeaderValue("");
				component.SetInputMessage("");
				component.SetSigningMode(0);
			} catch(ArchiveException ex) {
				if(component == null) {
					throw new AbortException(ex);
				}
			}
		}

		/**
		 * Releases all resources
		 */
		public void Dispose() {
			// Clearing the field makes a second Dispose call do nothing.
			bool noComponent = component == null;
			if(!noComponent)	{
				component.Dispose();
				component = null;
			}
		}
		public string Read(string setting) {
			try {
				return component.Config(setting);
			} catch(ArchiveException ex) {
				throw new AbortException(ex);
			}
		}
		/// <summary>
		/// A null handler causes the event to be discarded.
		/// </summary>
		public virtual void Insert(string first, string second, int code) {
			bool noHandler = handler == null;
			if(!noHandler)	{
				handler.OnInsert(first, second, code);
			}
		}
		public virtual void Update(int code, string text) {
			bool noHandler = handler == null;
			if(!noHandler)	{
				handler.OnUpdate(code, text);
			}
		}
		public virtual void Replace(string first, string second, int code) {
			bool noHandler = handler == null;
			if(!noHandler)	{
				handler.OnReplace(first, second, code);
			}
		}
		public virtual void Remove(string first, string second) {
			bool noHandler = handler == null;
			if(!noHandler)	{
				handler.OnRemove(first, second);
			}
		}
		public virtual void Rename(string first, string second) {
			bool noHandler = handler == null;
			if(!noHandler)	{
				handler.OnRename(first, second);
			}
		}
	}
}
