/*
 * Looks up a string for a TextBuilder's contents without calling ToString when the cache already
 * holds a key with the same characters. Lookup rebinds one reusable probe key to the builder. On a
 * miss it stores a new key bound to the built string, never the probe.
 */
namespace QueryRewriting {
	internal sealed class TextCache {
		private readonly LookupTable<TextCache.TextKey, string> cache = (new LookupTable<TextCache.TextKey, string>());
		
		private readonly TextCache.TextKey probe = (new TextCache.TextKey());

		public string Lookup(TextBuilder a)
		{
			this.probe.BindSource(a);
			string cached = this.cache.t(this.probe);
			if ((cached != null)) {
				return cached;
			}
			string text = a.ToString();
			this.cache.j(new TextKey(text), text);
			return text;
		}

		private sealed class TextKey {
			private TextBuilder source;
			
			private string text;
			
			private int length;
			
			private int hash = 0;
			
			private bool hashComputed = false;

			internal void BindSource(TextBuilder a)
			{
				this.source = a;
				this.length = a.Y();
				this.text = null;
				this.hash = 0;
				this.hashComputed = false;
			}

			internal void BindText(string a)
			{
				this.text = a;
				this.length = a.Length;
				this.source = null;
				this.hash = 0;
				this.hashComputed = false;
			}

			internal TextKey() {}

			internal TextKey(string a)
			{
				this.BindText(a);
			}

			/// <summary>
			/// The hash is computed once per binding as hash = 31 * hash + c over the characters.
			/// For "ab" that gives 31 * 97 + 98 = 3105. BindSource and BindText clear the cached
			/// value.
			/// </summary>
			public override int GetHashCode()
			{
				if ((this.hashComputed == false)) {
					this.hash = 0;
					for (int index = 0; (index < this.length); index = (index + 1)) {
						this.hash = ((31 * this.hash) 
									+ this.CharAt(index));
					}
					this.hashComputed = true;
				}
				return this.hash;
			}

			/// <summary>
			/// Keys with different lengths are unequal. Otherwise characters are compared one by
			/// one through CharAt, so a builder-bound probe can equal a string-bound stored key.
			/// </summary>
			public override bool Equals(object a)
			{
				if ((a is TextCache.TextKey) 
							== false) {
					return false;
				}
				TextCache.TextKey other = ((TextCache.TextKey)(a));
				if ((this.length != other.length)) {
					return false;
				}
				for (int index = 0; (index < this.length); index = (index + 1)) {
					if ((this.CharAt(index) != other.CharAt(index))) {
						return false;
					}
				}
				return true;
			}

			/// <summary>
			/// Reads from the bound string when one is set, otherwise from the builder through
			/// source.A.
			/// </summary>
			private char CharAt(int a)
			{
				if ((this.text != null)) {
					return this.text[a];
				}
				return this.source.A(a);
			}
		}
	}
}
