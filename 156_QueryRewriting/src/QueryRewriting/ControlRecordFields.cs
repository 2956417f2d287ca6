/*
 * Holds the values of an IDoc control record, one Segment slot per field, each with a Set method
 * and a read method. The constructor builds every slot and then calls Reset, so a new instance and
 * a reset one go through the same W call on every slot. Set methods hand the string to the slot's
 * J and return its integer result unchanged. Read methods return the slot's R, and this class
 * keeps no copy of its own. IdocSender reads these values into the control-record columns in
 * FillControlRecord, copies Mandt and DocNum into every data row, and overwrites DocNum after a
 * single synchronous send.
 */
namespace QueryRewriting
{
	class ControlRecordFields
	{
		/// <summary>
		/// There are thirty-six slots, each its own Segment object created in the constructor, so
		/// writing one field never touches another. The field order here matches the order in the
		/// constructor and in Reset.
		/// </summary>
		private Segment arcKey;
		private Segment cimType;
		private Segment creDat;
		private Segment creTim;
		private Segment direct;
		private Segment docNum;
		private Segment docRel;
		private Segment reserved1;
		private Segment idocType;
		private Segment mandt;
		private Segment mesCod;
		private Segment mesFct;
		private Segment mesTyp;
		private Segment outMod;
		private Segment rcvLad;
		private Segment reserved2;
		private Segment rcvPor;
		private Segment reserved3;
		private Segment reserved4;
		private Segment rcvSad;
		private Segment refGrp;
		private Segment refInt;
		private Segment refMes;
		private Segment serial;
		private Segment sndLad;
		private Segment reserved5;
		private Segment sndPor;
		private Segment reserved6;
		private Segment reserved7;
		private Segment sndSad;
		private Segment status;
		private Segment std;
		private Segment stdMes;
		private Segment reserved8;
		private Segment tabNam;
		private Segment test;
		/// <summary>
		/// Allocates every slot before Reset runs. Reset calls W on each field, so calling it
		/// before these assignments would throw a NullReferenceException.
		/// </summary>
		public ControlRecordFields()
		{
			this.arcKey = new Segment();
			this.cimType = new Segment();
			this.creDat = new Segment();
			this.creTim = new Segment();
			this.direct = new Segment();
			this.docNum = new Segment();
			this.docRel = new Segment();
			this.reserved1 = new Segment();
			this.idocType = new Segment();
			this.mandt = new Segment();
			this.mesCod = new Segment();
			this.mesFct = new Segment();
			this.mesTyp = new Segment();
			this.outMod = new Segment();
			this.rcvLad = new Segment();
			this.reserved2 = new Segment();
			this.rcvPor = new Segment();
			this.reserved3 = new Segment();
			this.reserved4 = new Segment();
			this.rcvSad = new Segment();
			this.refGrp = new Segment();
			this.refInt = new Segment();
			this.refMes = new Segment();
			this.serial = new Segment();
			this.sndLad = new Segment();
			this.reserved5 = new Segment();
			this.sndPor = new Segment();
			this.reserved6 = new Segment();
			this.reserved7 = new Segment();
			this.sndSad = new Segment();
			this.status = new Segment();
			this.std = new Segment();
			this.stdMes = new Segment();
			this.reserved8 = new Segment();
			this.tabNam = new Segment();
			this.test = new Segment();
			this.Reset();
		}
		/// <summary>
		/// Calls W on every slot, reserved ones included, in declaration order.
		/// IdocSender.ResetState calls this, so every reset of the sender also passes each control
		/// field through W. A field added to the class needs a line here as well as in the
		/// constructor, or a reset would skip it.
		/// </summary>
		public void Reset()
		{
			this.arcKey.W();
			this.cimType.W();
			this.creDat.W();
			this.creTim.W();
			this.direct.W();
			this.docNum.W();
			this.docRel.W();
			this.reserved1.W();
			this.idocType.W();
			this.mandt.W();
			this.mesCod.W();
			this.mesFct.W();
			this.mesTyp.W();
			this.outMod.W();
			this.rcvLad.W();
			this.reserved2.W();
			this.rcvPor.W();
			this.reserved3.W();
			this.reserved4.W();
			this.rcvSad.W();
			this.refGrp.W();
			this.refInt.W();
			this.refMes.W();
			this.serial.W();
			this.sndLad.W();
			this.reserved5.W();
			this.sndPor.W();
			this.reserved6.W();
			this.reserved7.W();
			this.sndSad.W();
			this.status.W();
			this.std.W();
			this.stdMes.W();
			this.reserved8.W();
			this.tabNam.W();
			this.test.W();
		}
		/// <summary>
		/// Every Set method has this shape: the value goes straight to the slot's J, and J's
		/// integer result is returned as is. How null, empty or over-long input is treated is
		/// therefore decided by Segment, not here.
		/// </summary>
		public int SetArcKey(string value)
		{
			int result = this.arcKey.J(value);
			return result;
		}
		/// <summary>
		/// Every read method returns the slot's R directly. With no cached copy in this class, it
		/// reflects the most recent Set or Reset.
		/// </summary>
		public string ArcKey()
		{
			string result = this.arcKey.R();
			return result;
		}
		/// <summary>
		/// The cimType argument of IdocSender.SetIdocType is not written here, so the CIMTYP
		/// control column gets only what this setter stored.
		/// </summary>
		public int SetCimType(string value)
		{
			int result = this.cimType.J(value);
			return result;
		}
		public string CimType()
		{
			string result = this.cimType.R();
			return result;
		}
		public int SetCreDat(string value)
		{
			int result = this.creDat.J(value);
			return result;
		}
		public string CreDat()
		{
			string result = this.creDat.R();
			return result;
		}
		public int SetCreTim(string value)
		{
			int result = this.creTim.J(value);
			return result;
		}
		public string CreTim()
		{
			string result = this.creTim.R();
			return result;
		}
		public int SetDirect(string value)
		{
			int result = this.direct.J(value);
			return result;
		}
		public string Direct()
		{
			string result = this.direct.R();
			return result;
		}
		/// <summary>
		/// SendSingle calls this with the text of the PE_IDOC_NUMBER export parameter after the
		/// call, which replaces any number set before the send.
		/// </summary>
		public int SetDocNum(string value)
		{
			int result = this.docNum.J(value);
			return result;
		}
		/// <summary>
		/// Read by FillControlRecord for the DOCNUM control column and again by AddDataRecord for
		/// the DOCNUM column of every data row, so all rows of one send carry the same value.
		/// </summary>
		public string DocNum()
		{
			string result = this.docNum.R();
			return result;
		}
		public int SetDocRel(string value)
		{
			int result = this.docRel.J(value);
			return result;
		}
		public string DocRel()
		{
			string result = this.docRel.R();
			return result;
		}
		public int SetReserved1(string value)
		{
			int result = this.reserved1.J(value);
			return result;
		}
		public string Reserved1()
		{
			string result = this.reserved1.R();
			return result;
		}
		/// <summary>
		/// IdocSender.SetIdocType does not call this. The IDOCTYP control column is filled only
		/// from what is stored through this setter.
		/// </summary>
		public int SetIdocType(string value)
		{
			int result = this.idocType.J(value);
			return result;
		}
		public string IdocType()
		{
			string result = this.idocType.R();
			return result;
		}
		public int SetMandt(string value)
		{
			int result = this.mandt.J(value);
			return result;
		}
		/// <summary>
		/// Like DocNum, read once for the control record and once for each data row's MANDT column.
		/// </summary>
		public string Mandt()
		{
			string result = this.mandt.R();
			return result;
		}
		public int SetMesCod(string value)
		{
			int result = this.mesCod.J(value);
			return result;
		}
		public string MesCod()
		{
			string result = this.mesCod.R();
			return result;
		}
		public int SetMesFct(string value)
		{
			int result = this.mesFct.J(value);
			return result;
		}
		public string MesFct()
		{
			string result = this.mesFct.R();
			return result;
		}
		public int SetMesTyp(string value)
		{
			int result = this.mesTyp.J(value);
			return result;
		}
		public string MesTyp()
		{
			string result = this.mesTyp.R();
			return result;
		}
		public int SetOutMod(string value)
		{
			int result = this.outMod.J(value);
			return result;
		}
		public string OutMod()
		{
			string result = this.outMod.R();
			return result;
		}
		public int SetRcvLad(string value)
		{
			int result = this.rcvLad.J(value);
			return result;
		}
		public string RcvLad()
		{
			string result = this.rcvLad.R();
			return result;
		}
		public int SetReserved2(string value)
		{
			int result = this.reserved2.J(value);
			return result;
		}
		public string Reserved2()
		{
			string result = this.reserved2.R();
			return result;
		}
		public int SetRcvPor(string value)
		{
			int result = this.rcvPor.J(value);
			return result;
		}
		public string RcvPor()
		{
			string result = this.rcvPor.R();
			return result;
		}
		public int SetReserved3(string value)
		{
			int result = this.reserved3.J(value);
			return result;
		}
		public string Reserved3()
		{
			string result = this.reserved3.R();
			return result;
		}
		public int SetReserved4(string value)
		{
			int result = this.reserved4.J(value);
			return result;
		}
		public string Reserved4()
		{
			string result = this.reserved4.R();
			return result;
		}
		public int SetRcvSad(string value)
		{
			int result = this.rcvSad.J(value);
			return result;
		}
		public string RcvSad()
		{
			string result = this.rcvSad.R();
			return result;
		}
		public int SetRefGrp(string value)
		{
			int result = this.refGrp.J(value);
			return result;
		}
		public string RefGrp()
		{
			string result = this.refGrp.R();
			return result;
		}
		public int SetRefInt(string value)
		{
			int result = this.refInt.J(value);
			return result;
		}
		public string RefInt()
		{
			string result = this.refInt.R();
			return result;
		}
		public int SetRefMes(string value)
		{
			int result = this.refMes.J(value);
			return result;
		}
		public string RefMes()
		{
			string result = this.refMes.R();
			return result;
		}
		public int SetSerial(string value)
		{
			int result = this.serial.J(value);
			return result;
		}
		/// <summary>
		/// SERIAL is the last column name FillControlRecord checks. A column whose name matches
		/// none of its checks keeps whatever value it already had.
		/// </summary>
		public string Serial()
		{
			string result = this.serial.R();
			return result;
		}
		public int SetSndLad(string value)
		{
			int result = this.sndLad.J(value);
			return result;
		}
		public string SndLad()
		{
			string result = this.sndLad.R();
			return result;
		}
		public int SetReserved5(string value)
		{
			int result = this.reserved5.J(value);
			return result;
		}
		public string Reserved5()
		{
			string result = this.reserved5.R();
			return result;
		}
		public int SetSndPor(string value)
		{
			int result = this.sndPor.J(value);
			return result;
		}
		public string SndPor()
		{
			string result = this.sndPor.R();
			return result;
		}
		public int SetReserved6(string value)
		{
			int result = this.reserved6.J(value);
			return result;
		}
		public string Reserved6()
		{
			string result = this.reserved6.R();
			return result;
		}
		public int SetReserved7(string value)
		{
			int result = this.reserved7.J(value);
			return result;
		}
		public string Reserved7()
		{
			string result = this.reserved7.R();
			return result;
		}
		public int SetSndSad(string value)
		{
			int result = this.sndSad.J(value);
			return result;
		}
		public string SndSad()
		{
			string result = this.sndSad.R();
			return result;
		}
		/// <summary>
		/// Of all these setters, IdocSender itself calls only SetDocNum. STATUS and the other
		/// columns carry what callers stored.
		/// </summary>
		public int SetStatus(string value)
		{
			int result = this.status.J(value);
			return result;
		}
		public string Status()
		{
			string result = this.status.R();
			return result;
		}
		public int SetStd(string value)
		{
			int result = this.std.J(value);
			return result;
		}
		public string Std()
		{
			string result = this.std.R();
			return result;
		}
		public int SetStdMes(string value)
		{
			int result = this.stdMes.J(value);
			return result;
		}
		public string StdMes()
		{
			string result = this.stdMes.R();
			return result;
		}
		public int SetReserved8(string value)
		{
			int result = this.reserved8.J(value);
			return result;
		}
		public string Reserved8()
		{
			string result = this.reserved8.R();
			return result;
		}
		public int SetTabNam(string value)
		{
			int result = this.tabNam.J(value);
			return result;
		}
		/// <summary>
		/// Read only by FillControlRecord for the TABNAM column. AddDataRecord never copies it into
		/// data rows.
		/// </summary>
		public string TabNam()
		{
			string result = this.tabNam.R();
			return result;
		}
		public int SetTest(string value)
		{
			int result = this.test.J(value);
			return result;
		}
		/// <summary>
		/// Like every field except Mandt and DocNum, this is read only for the single control row
		/// and never for data rows.
		/// </summary>
		public string Test()
		{
			string result = this.test.R();
			return result;
		}
	}
}
