using System;
using System.Data.Common;
using System.IO.Compression;
using cTm = EvdeFen.Raldebex.GoogleCalendar.cbX;
using EBv = eb102w.EBv;
using Acm = MelmeTro.Acm;
using Acy = MelmeTro.Acy;
using BmN = MelmeTro.BmN;
using BtO = MelmeTro.BtO;
using EvdeFen.Raldebex.GoogleCalendar;

namespace eg220n {
	// Used to keep track of the definition of a logical table
	// description for table per service operation.
	
	internal class aSL {
		private String fct = null;
		private bZR W_0s = null;
		private bZR e = null;
  }
}
