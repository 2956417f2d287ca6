/*
 * Holds one parsed single response: Status 0 good, 1 revoked, 2 unknown, plus its times and
 * extensions.
 */
namespace QueryEngine
{
	internal sealed class CertStatusInfo
	{
		internal CertId CertificateId;
		internal int Status;
		internal string RevocationTime;
		internal int RevocationReason;
		internal string ThisUpdate;
		internal string NextUpdate;
		internal CertificateSet Extensions;
	}
}
