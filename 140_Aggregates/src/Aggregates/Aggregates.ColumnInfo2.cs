/*
 * Holds the description of one output column as public fields that ListColumnsCommand fills in and
 * reads when it emits column rows. The seven-argument constructor sets every field except
 * InternalXmlPath, which stays null. The parameterless constructor leaves every field at its
 * default.
 */
#pragma warning disable
using System.Net.Sockets;
using System.Security.Cryptography;
using dpp2478p5f5;
using dpp23Q8Y;
using dppu23W;
using dppf24dF;
using dppg24Ug;
using dppk24kV;
using dppx24F9;
using pfv096W;
using pfvr96e;
using pfvw96f;
using pfvy958;
using pq11Kbw;
using pq11Kbv;
using pq11KZ4;
using pq11K1J;
using pq11K1P;
using pq11K03;
using pq11KyN;
using pq11KxQ;
using pq11Kti;
using pq11Ktj;
using pq11Kul;
using pq11KM3;
using pq11KPT;
using pq11KNW;
using pq11Kmo;
using pq11Kno;
using pq11Kjk;
using pq11Fqw;
using pq11KnK;
using pq11Kn4;
using pq11KnL;
using pq11KkD;
using pq11Kl6;
using pq11KlG;
using pq11KKD;
using pq11KLW;
using pq11Kw7;
using pq11Kwg;
using pq10KFV;
using pq10KE3;
using pq10KKz;
using pq10KGD;
using pq10KH4;
using pq10Kx6;
using pq10Kxq;
using pq10Kyf;
using pq10Kyl;
using pq10Kzd;
using pq10Kzo;
using pq10Kuv;
using pq10Jzg;
using pq10Jzu;
namespace Aggregates {
	internal sealed class ColumnInfo2 {

		public string ColumnName; // ColumnName
        public string DataTypeName; // DataTypeName
		/// <summary>
		/// Kept as text rather than bool. AddColumn stores "True" or "False" from concatenating a
		/// bool, while the Policy extra column passes "false".
		/// </summary>
		public string IsAggregate; // Aggregate
		public bool IsKey; // Key

		public string InternalPath; // Internal representation of navigation to value
		public string CriteriaName; // Alias
		public string InternalXmlPath; // Non-Unique XPosition for XML parsing

		/// <summary>
		/// Only a true value adds an OTHER:MIRRORTOOUTPUT entry to the emitted row.
		/// </summary>
		public bool MirrorToOutput = false; // Mirror (to output)

		public ColumnInfo2() {
		}

		public ColumnInfo2(string columnName, string dataTypeName, string isAggregate, bool isKey, string internalPath, string criteriaName, bool mirrorToOutput) {
			ColumnName = columnName;
			DataTypeName = dataTypeName;
			IsAggregate = isAggregate;
			IsKey = isKey;
			InternalPath = internalPath;
			CriteriaName = criteriaName;
			MirrorToOutput = mirrorToOutput;
		}
	}
}
