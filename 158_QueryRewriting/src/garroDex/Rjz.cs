/*
 * Passes each call on unchanged to c, except tA, which runs the base version first, and WsE, which
 * first hands any nonzero N on and then clears it.
 */
namespace garroDex { 
internal sealed class Rjz : RjO, Rju {
	public void Wsl(bool value) {
		c.Wsl(value);
	}
	
	public void Wss(bool value) {
		c.Wss(value);
	}

	public override void tA() {
		base.tA();
		c.tA();
	}


	public void WsE(RjS target) {
		bool noHandle = N == 0L;
		if (noHandle) {
		}
		else {
			// A nonzero N goes to kax.I, I.B and c.Wsi, then c.r runs and N is set to zero, so a
			// repeated WsE call skips this block; c.WsE still runs either way.
			kax.I(N);I.B(N);
			c.Wsi(N);
			c.r();
			N = 0L;
		}
		
		c.WsE(target);
	}
	
	public void lR(byte[] buffer, int offset, int count) {
		c.lR(buffer, offset, count);
	}

	public void HP(int value) {
		c.HP(value);
	}
	
	public void WsP(int value) {
		c.WsP(value);
	}
	
	public void WEm() {
		c.WEm();
	}
	
	public void WEt() {
		c.WEt();
	}
	
	public void WsD(string value) {
		c.WsD(value);
	}
	
	public void Wsi(long value) {
		c.Wsi(value);
	}
}
} // End of namespace
