/*
 * Wraps one SeO instance and exposes reading, adding and writing of its entries. Options are sent
 * to SeO as "Key=value" strings through zip.R, and the same call with the bare key reads a setting
 * back. The WYc callback methods at the end do nothing.
 */
using System;
using System.IO;

namespace rxo220u {
internal class WSX : WYc {
  private SeO zip = null;
  private cIZ inputStream = null;

  public WSX() {
	zip = new SeO(this, new object());
	zip.w(true);
  }

  /// <summary>
  /// The stream is kept so that h can close it later.
  /// </summary>
  public void O(cIZ stream) {
	zip.E(stream);
	inputStream = stream;
  }

  /// <summary>
  /// inputStream is set to null after Jt, so a second call does nothing. An IOException from Jt is
  /// rethrown as WWf with code 501.
  /// </summary>
  public void h() {
	if (!(inputStream == null)) {
	  try {
		inputStream.Jt();
		inputStream = null;
	  } catch (IOException e) {
		throw (new WWf(501, ("Close input stream error:" + e)));
	  }
	}
  }

  public void V(bool close) {
	if (!(!close)) {
	  zip.R("CloseStreamAfterCompress=true");
	} else {
	  zip.R("CloseStreamAfterCompress=false");
	}
  }

  public string R() {
	string setting = zip.R("CloseStreamAfterCompress");

	return setting;
  }

  public void d() {
	zip.C();
  }

  public void j(string fileName) {
	zip.cQ(fileName);
	zip.BP();
  }

  public void x(string fileName) {
	zip.R("WriteToFile=true");
	zip.cQ(fileName);
  }

  /// <summary>
  /// Sets WriteToProgressEvent to true before the reader is built; i() later sets it back to false.
  /// </summary>
  public WSe K(string entryName) {
	zip.R("WriteToProgressEvent=true");
	WWn reader = new WWn(zip);
	reader.tF(entryName);

	WSe entry = reader;

	return entry;
  }

  /// <summary>
  /// E treats BQ() as the bound of entry indices, so the name and data are written at the highest
  /// index, read after zip.l() runs.
  /// </summary>
  public void i(string entryName, byte[] data) {
	zip.l();

	int index = (zip.BQ() - 1);
	zip.q(index, entryName);
	zip.Y(index, data);
  }

  public void i() {
	zip.R("WriteToProgressEvent=false");
	zip.q();
  }

  public void d(string fileName) {
	zip.d(fileName);
  }

  /// <summary>
  /// Writes one named entry at index 0 with WriteToFile enabled, calling d(fileName), d() and l()
  /// before the entry is written and T() after it.
  /// </summary>
  public void b(string fileName, byte[] data) {
	zip.R("WriteToFile=true");
	zip.d(fileName);
	zip.d();
	zip.l();

	int index = 0;
	zip.q(index, fileName);
	zip.Y(index, data);

	zip.T();
  }

  /// <summary>
  /// Matching is exact and case-sensitive through string.Equals over the names from zip.O(index).
  /// </summary>
  public bool E(string entryName) {
	int count = zip.BQ();

	for (int index = 0; index < count; index++) {
	  if (zip.O(index).Equals(entryName)) {
		return true;
	  }
	}

	return false;
  }

  public void oW(int a, bool[] c) {
  }

  public void tL(int a) {
  }

  public void sy(string a, int c, int e, string k, bool[] m) {
  }

  public void oD(string[] a, bool[] c) {
  }

  public void oI(int a, string[] c) {
  }

  public void WM(byte[] a, string c, long e, int k) {
  }
}
}
