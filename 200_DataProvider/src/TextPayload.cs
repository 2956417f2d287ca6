/*
 * Holds a string, a byte array and a boolean, which default to empty, empty and false, with
 * getters, setters and a copy method.
 */
using DataProvider;

namespace DataProvider {
	/// <summary>
	/// Holds a text, a data block and an encoded flag.
	/// </summary>
  internal sealed class TextPayload : BaseComponent {
    private string text="";
		private byte[] data=new byte[0];
		private bool encoded=false;
		
		public TextPayload(){}
		
		public TextPayload(string s, byte[] o, bool b) {text=s;data=o;encoded=b;}

    public string GetText2() {
      return text;
    }

    public byte[] GetData() {
      return data;
    }

    public bool IsEncoded() {
      return encoded;
    }

    public void SetData(byte[] value) {
      // Incoming data goes through StringHelper.q before it is stored.
      data=StringHelper.q(value);
    }

    public void SetEncoded(bool bB) {
      encoded=bB;
    }

    public void SetText(string s) {
      text=s;
    }


    public override object Clone() {
      // MemberwiseClone is shallow, so the clone shares the same data array with the original.
      object s=MemberwiseClone();
      return s;
    }


	}
}
