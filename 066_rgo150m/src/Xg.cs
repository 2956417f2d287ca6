/*
 * Xg is a client for Drive v2 REST resources. It keeps five XH objects: ahm for files, ahn for
 * permissions, aho for changes, ahp for parents, and X. Public methods write metadata fields onto
 * ahm or ahn, build the target URL from the current file id, send the request, and then reload
 * entry 0 so the getters read the reply. base.agi selects which XH object Kl returns and how KM
 * turns each listed entry into a listener event. Uploads open a resumable session whose Location
 * reply is kept in uploadLocation, then send the content whole or in fragments that resume from
 * transferOffset. When a key, IV or password is set, uploads are encrypted into a temp file first
 * and downloads are decrypted through a stream wrapper or a temp file.
 */
using System;
using System.IO;
using System.Security.Cryptography;

namespace rgo150m
{
	internal sealed class Xg : Xw, XN, XJ
	{
		/// <summary>
		/// Holds file resources; Reset points it at the files collection URL, and every file call
		/// reads from and writes to it.
		/// </summary>
		protected internal XH ahm;

		/// <summary>
		/// Holds permission resources; SetPermissionsUrl points it at the current file's
		/// permissions path before each permission call.
		/// </summary>
		protected internal XH ahn;

		/// <summary>
		/// Reset points this object at the changes collection URL; KM reads id, fileId and deleted
		/// from it when agi is 2.
		/// </summary>
		protected internal XH aho;

		/// <summary>
		/// Holds parent references; SetParentsUrl points it at the current file's parents path, and
		/// OP inserts through it.
		/// </summary>
		protected internal XH ahp;

		/// <summary>
		/// KM reads id and selfLink from this object when agi is 4 and records them in linkedItems.
		/// </summary>
		protected internal XH X;

		private bool convert;

		private bool overwrite;

		private bool includeFiles;

		private bool includeFolders;

		private bool listOnlyRootItems;

		/// <summary>
		/// Passed to ahm.eM by SetContentRangeHeaders on every content send; the constructor sets
		/// it to true and Reset leaves it unchanged.
		/// </summary>
		private bool transferFlag;

		private bool includeFolderProperties;

		private bool fragmentedUpload;

		/// <summary>
		/// Byte position that the next transfer starts from: a nonzero value makes Os send a Range
		/// header and makes UploadInFragments skip opening a new session.
		/// </summary>
		private long transferOffset;

		/// <summary>
		/// Bytes per fragment; Reset sets 10485760 (10 × 1024 × 1024), and the FragmentSize
		/// property in P can change it.
		/// </summary>
		private int fragmentSize;

		private int fragmentIndex;

		private int fragmentCount;

		/// <summary>
		/// Index from 0 to 9 that GetKeyAndIV uses to size the key and IV and CreateDecryptor uses
		/// to pick a cipher class.
		/// </summary>
		private int encryptionAlgorithm;

		/// <summary>
		/// Filled by KM when agi is 2; in this class only Reset clears it.
		/// </summary>
		private JM changes = new JM();

		/// <summary>
		/// Parent references of the current file: LoadParents rebuilds this list after each p call,
		/// and WriteParents serialises it into the outgoing parents field.
		/// </summary>
		private JM parents = new JM();

		/// <summary>
		/// Filled by KM when agi is 4 with the id and selfLink of each entry; in this class only
		/// Reset clears it.
		/// </summary>
		private JM linkedItems = new JM();

		/// <summary>
		/// In-memory content buffer. It is an upload source when no local file is set, and a
		/// download without a file or stream target lands here.
		/// </summary>
		private FS resourceData = new FS();

		private Fu additionalRoles = new Fu();

		private Fu exportLinks = new Fu();

		private Fu ownerNames = new Fu();

		private FI localFile = new FI();

		private Fu rawRequest = new Fu();

		private Fu rawResponse = new Fu();

		private Fu uploadLocation = new Fu();

		/// <summary>
		/// Event sink; the constructor sets it only when the owner implements XN, and every
		/// forwarding override checks it for null first.
		/// </summary>
		private XN listener = null;

		/// <summary>
		/// Upload source that takes priority in GetUploadSize; Oi sets it and clears the local file
		/// path.
		/// </summary>
		private JS uploadStream = null;

		/// <summary>
		/// Download target. Os writes into it directly or through a decrypting wrapper, and
		/// detaches it from ahm after the request.
		/// </summary>
		private JS downloadStream = null;

		private Fu encryptionKey = new Fu();

		private Fu encryptionIV = new Fu();

		private Fu encryptionPassword = new Fu();

		private Fu tempPath = new Fu();

		/// <summary>
		/// Intermediate encrypted file for downloads: Os fills it with ciphertext, decrypts it into
		/// the local file or resourceData, then deletes it and clears the name.
		/// </summary>
		private Fu downloadTempFile = new Fu();

		/// <summary>
		/// The owner doubles as the listener when it implements XN, so callbacks from the XH
		/// objects reach it through the overrides below.
		/// </summary>
		public Xg(object owner, object context) : base(owner, context)
		{
			bool flag = !(owner is XN);
			if (!flag)
			{
				this.listener = (XN)owner;
			}
			try
			{
				this.transferFlag = true;
				this.includeFiles = true;
				this.includeFolders = true;
				this.includeFolderProperties = false;
				this.listOnlyRootItems = false;
				// Each XH object receives this instance as well as the owner and context, and is
				// added to base.agk before Reset configures the URLs.
				this.ahm = new XH(owner, context, this);
				this.ahn = new XH(owner, context, this);
				this.aho = new XH(owner, context, this);
				this.ahp = new XH(owner, context, this);
				this.X = new XH(owner, context, this);
				base.agk.Add(this.ahm);
				base.agk.Add(this.ahn);
				base.agk.Add(this.aho);
				base.agk.Add(this.ahp);
				base.agk.Add(this.X);
				this.Reset();
			}
			catch (YM)
			{
			}
		}
		/// <summary>
		/// Runs from the constructor and from KE. It returns agi to 0, empties all per-resource
		/// lists and buffers, drops both streams, and re-targets ahm and aho at their collection
		/// URLs. The include flags, transferFlag and downloadTempFile keep their values.
		/// </summary>
		private void Reset()
		{
			base.agi = 0;
			this.convert = false;
			this.overwrite = false;
			this.fragmentedUpload = false;
			this.encryptionAlgorithm = 0;
			this.fragmentSize = 10485760;
			this.fragmentCount = 0;
			this.fragmentIndex = 0;
			this.transferOffset = 0L;
			this.changes.Clear();
			this.parents.Clear();
			this.linkedItems.Clear();
			this.resourceData.L();
			this.localFile.c();
			this.uploadLocation.I();
			this.additionalRoles.I();
			this.exportLinks.I();
			this.ownerNames.I();
			this.ahm.m("https://www.googleapis.com/drive/v2/files");
			this.aho.m("https://www.googleapis.com/drive/v2/changes");
			this.encryptionKey.I();
			this.encryptionIV.I();
			this.encryptionPassword.I();
			this.tempPath.I();
			this.uploadStream = null;
			this.downloadStream = null;
		}
		/// <summary>
		/// IncludeFiles flag. tv reads it when building the listing query, and P exposes it as a
		/// "True"/"False" string.
		/// </summary>
		public bool e()
		{
			bool result = this.includeFiles;
			return result;
		}
		public void e(bool value)
		{
			this.includeFiles = value;
		}
		public bool G()
		{
			bool result = this.includeFolders;
			return result;
		}
		public void F(bool value)
		{
			this.includeFolders = value;
		}
		/// <summary>
		/// When true, tv restricts listings with "'root' in parents", even when both include flags
		/// are set.
		/// </summary>
		public bool y()
		{
			bool result = this.listOnlyRootItems;
			return result;
		}
		public void Q(bool value)
		{
			this.listOnlyRootItems = value;
		}
		/// <summary>
		/// Convert flag: th and OM append "&amp;convert=true" or "&amp;convert=false" to the upload
		/// URL depending on it.
		/// </summary>
		public bool R()
		{
			bool result = this.convert;
			return result;
		}
		public void R(bool value)
		{
			this.convert = value;
		}
		public int v()
		{
			int result = this.encryptionAlgorithm;
			return result;
		}
		public string a()
		{
			string result = this.encryptionKey.W();
			return result;
		}
		public void H(string value)
		{
			this.encryptionKey.y(value);
		}
		public string L()
		{
			string result = this.encryptionIV.W();
			return result;
		}
		public void j(string value)
		{
			this.encryptionIV.y(value);
		}
		public string s()
		{
			string result = this.encryptionPassword.W();
			return result;
		}
		public string u()
		{
			string result = this.tempPath.W();
			return result;
		}
		public void v(string value)
		{
			this.tempPath.y(value);
		}
		/// <summary>
		/// Returns ahm.b(). LoadParents uses the same call on ahp as the loop count over its
		/// entries.
		/// </summary>
		public int W()
		{
			int result = this.ahm.b();
			return result;
		}
		public string c()
		{
			string result = this.ahm.H("createdDate");
			return result;
		}
		public string p()
		{
			string result = this.ahm.m();
			return result;
		}
		public void s(string value)
		{
			this.ahm.v(value);
		}
		public string kq()
		{
			string result = this.ahn.m();
			return result;
		}
		public void T(string value)
		{
			this.ahn.v(value);
		}
		public byte[] kk()
		{
			byte[] result = this.resourceData.W();
			return result;
		}
		public void x(byte[] value)
		{
			this.resourceData.a(value);
		}
		public JM kt()
		{
			JM result = this.parents;
			return result;
		}
		public string kf()
		{
			string result = this.ahm.H("description");
			return result;
		}
		public void b(string value)
		{
			this.ahm.b("description", value, true);
		}
		public string ke()
		{
			string result = this.ahm.W();
			return result;
		}
		public string kG()
		{
			string result = this.ahm.H("fileExtension");
			return result;
		}
		public string kd()
		{
			string result = this.ahm.H("id");
			return result;
		}
		public void Od(string value)
		{
			this.ahm.b("id", value, true);
		}
		/// <summary>
		/// Shortcut for p with force false.
		/// </summary>
		public void OO(int index)
		{
			this.p(index, false);
		}
		/// <summary>
		/// Selects entry index of ahm and then rebuilds parents from that entry's parents field, so
		/// kt always describes the file that was last selected.
		/// </summary>
		public void p(int index, bool force)
		{
			this.ahm.g(index, force);
			this.LoadParents(false);
		}
		/// <summary>
		/// Returns 1 when n gives 0 comparing the mimeType with the folder MIME type, and 0
		/// otherwise. Os refuses to download when the result is 1.
		/// </summary>
		public int ky()
		{
			int result;
			bool flag = this.n(this.kM(), "application/vnd.google-apps.folder") == 0;
			if (flag)
			{
				result = 1;
			}
			else
			{
				result = 0;
			}
			return result;
		}
		/// <summary>
		/// Builds a comma-separated list of the names under exportLinks, with no comma after the
		/// last one; an absent node yields an empty string. Os only accepts these names as its
		/// format argument, through GetDownloadUrl.
		/// </summary>
		public string kR()
		{
			this.exportLinks.I();
			XO links = this.ahm.s("exportLinks");
			bool flag = links != null;
			if (flag)
			{
				int count = links.o();
				for (int i = 0; i < count; i++)
				{
					XO link = links.u(i);
					this.exportLinks.F(link.H());
					flag = (i != count - 1);
					if (flag)
					{
						this.exportLinks.F(",");
					}
				}
			}
			string result = this.exportLinks.W();
			return result;
		}
		/// <summary>
		/// Label getters read the boolean under labels via ahm.j; the setters below write under the
		/// same node with the force flag true.
		/// </summary>
		public bool kv()
		{
			bool result = this.ahm.j("labels", "hidden");
			return result;
		}
		public bool ka()
		{
			bool result = this.ahm.j("labels", "restricted");
			return result;
		}
		public bool kL()
		{
			bool result = this.ahm.j("labels", "starred");
			return result;
		}
		public bool kX()
		{
			bool result = this.ahm.j("labels", "trashed");
			return result;
		}
		public bool kh()
		{
			bool result = this.ahm.j("labels", "viewed");
			return result;
		}
		public void OY(bool value)
		{
			this.ahm.g("labels", "hidden", value, true);
		}
		public void OA(bool value)
		{
			this.ahm.g("labels", "restricted", value, true);
		}
		public void OU(bool value)
		{
			this.ahm.g("labels", "starred", value, true);
		}
		public void Ow(bool value)
		{
			this.ahm.g("labels", "viewed", value, true);
		}
		public string kM()
		{
			string result = this.ahm.H("mimeType");
			return result;
		}
		public void Oe(string value)
		{
			this.ahm.b("mimeType", value, true);
		}
		public string kO()
		{
			string result = this.ahm.H("modifiedDate");
			return result;
		}
		/// <summary>
		/// Joins the values of the ownerNames node with commas in the same way kR joins link names,
		/// but it reads values through F rather than names through H.
		/// </summary>
		public string ks()
		{
			this.ownerNames.I();
			XO names = this.ahm.s("ownerNames");
			bool flag = names != null;
			if (flag)
			{
				int count = names.o();
				for (int i = 0; i < count; i++)
				{
					XO name = names.u(i);
					this.ownerNames.F(name.F());
					flag = (i != count - 1);
					if (flag)
					{
						this.ownerNames.F(",");
					}
				}
			}
			string result = this.ownerNames.W();
			return result;
		}
		/// <summary>
		/// fileSize is read as text and parsed with Fu.mW, so a missing field gives whatever mW
		/// returns for empty text.
		/// </summary>
		public long kJ()
		{
			Fu fileSize = new Fu();
			fileSize.F(this.ahm.H("fileSize"));
			long result = fileSize.mW();
			return result;
		}
		public string kn()
		{
			string result = this.ahm.H("title");
			return result;
		}
		public void OC(string value)
		{
			this.ahm.b("title", value, true);
		}
		/// <summary>
		/// Reads from ahn, not ahm, so it describes the permission entry that was last selected
		/// with n or OQ.
		/// </summary>
		public string ki()
		{
			this.additionalRoles.I();
			XO roles = this.ahn.s("additionalRoles");
			bool flag = roles != null;
			if (flag)
			{
				int count = roles.o();
				for (int i = 0; i < count; i++)
				{
					XO role = roles.u(i);
					this.additionalRoles.F(role.F());
					flag = (i != count - 1);
					if (flag)
					{
						this.additionalRoles.F(",");
					}
				}
			}
			string result = this.additionalRoles.W();
			return result;
		}
		/// <summary>
		/// Splits value on commas into roleList, then empties the additionalRoles node and adds one
		/// child per part. With "commenter,reader" the node ends up with two children in that
		/// order.
		/// </summary>
		public void On(string value)
		{
			Fw roleList = new Fw();
			string[] parts = Yp.z(value, ",");
			int index = 0;
			while (index < parts.Length)
			{
				roleList.x(parts[index]);
				index++;
			}
			XO rolesNode = this.ahn.u("additionalRoles", true);
			rolesNode.L();
			index = 0;
			while (index < roleList.j())
			{
				XO roleNode = new XO();
				roleNode.H(roleList.m(index));
				rolesNode.W(roleNode);
				index++;
			}
		}
		public string ku()
		{
			string result = this.ahn.H("authKey");
			return result;
		}
		public int kW()
		{
			int result = this.ahn.b();
			return result;
		}
		public string kc()
		{
			string result = this.ahn.W();
			return result;
		}
		public string kB()
		{
			string result = this.ahn.H("id");
			return result;
		}
		public void OF(string value)
		{
			this.ahn.b("id", value, true);
		}
		public void OQ(int index)
		{
			this.n(index, false);
		}
		public void n(int index, bool force)
		{
			this.ahn.g(index, force);
		}
		public string kp()
		{
			string result = this.ahn.H("name");
			return result;
		}
		/// <summary>
		/// The role text maps to 2 for owner and 1 for writer; any other text, including reader or
		/// an empty string, maps to 0.
		/// </summary>
		public int kZ()
		{
			int result = this.ParseRole(this.ahn.H("role"));
			return result;
		}
		/// <summary>
		/// Only 0 to 2 are accepted; any other value throws YM 623 before the permission is
		/// touched.
		/// </summary>
		public void OR(int value)
		{
			bool flag = value >= 0 && value <= 2;
			if (!flag)
			{
				throw new YM(623, "Invalid permission role value.");
			}
			Fu role = new Fu();
			this.FormatRole(value, role);
			this.ahn.b("role", role.W(), true);
		}
		/// <summary>
		/// anyone maps to 3, domain to 2, group to 1, and anything else to 0, which
		/// FormatPermissionType writes back as user.
		/// </summary>
		public int tq()
		{
			int result = this.ParsePermissionType(this.ahn.H("type"));
			return result;
		}
		/// <summary>
		/// Only 0 to 3 are accepted; any other value throws YM 624.
		/// </summary>
		public void OH(int value)
		{
			bool flag = value >= 0 && value <= 3;
			if (!flag)
			{
				throw new YM(624, "Invalid permission type value.");
			}
			Fu type = new Fu();
			this.FormatPermissionType(value, type);
			this.ahn.b("type", type.W(), true);
		}
		public string tk()
		{
			string result = this.ahn.H("value");
			return result;
		}
		public void Oj(string value)
		{
			this.ahn.b("value", value, true);
		}
		public string tt()
		{
			string result = this.localFile.v();
			return result;
		}
		public int tf()
		{
			int result = this.localFile.k();
			return result;
		}
		public FI te()
		{
			FI result = this.localFile;
			return result;
		}
		/// <summary>
		/// Setting a path also re-derives fileExtension and mimeType from it. A non-empty result
		/// drops both streams, so a local file and a stream are never both active after this call.
		/// </summary>
		public void Ov(string value)
		{
			this.localFile.T(value);
			this.UpdateFileTypeFromLocalFile();
			bool flag = this.localFile.k() != 0;
			if (flag)
			{
				this.Ox(null);
				this.Oi(null);
			}
		}
		public void Ol(bool value)
		{
			this.overwrite = value;
		}
		public bool tG()
		{
			bool result = this.overwrite;
			return result;
		}
		/// <summary>
		/// The overloads from here down forward each event to listener when there is one and
		/// otherwise do nothing.
		/// </summary>
		public void U(string id, string etag, string title, string description, int resourceType, string fileExtension)
		{
			bool flag = this.listener != null;
			if (flag)
			{
				this.listener.U(id, etag, title, description, resourceType, fileExtension);
			}
		}
		public void f(string id, bool isRoot)
		{
			bool flag = this.listener != null;
			if (flag)
			{
				this.listener.f(id, isRoot);
			}
		}
		public void h(string id, string selfLink)
		{
			bool flag = this.listener != null;
			if (flag)
			{
				this.listener.h(id, selfLink);
			}
		}
		public void V(string id, string fileId, bool deleted)
		{
			bool flag = this.listener != null;
			if (flag)
			{
				this.listener.V(id, fileId, deleted);
			}
		}
		public void Y(string id, string etag, int role, int type, string value)
		{
			bool flag = this.listener != null;
			if (flag)
			{
				this.listener.Y(id, etag, role, type, value);
			}
		}
		/// <summary>
		/// Receives fragment progress from UploadInFragments; the loop there aborts with YM 640
		/// only if cancel[0] comes back true and the source is a local file.
		/// </summary>
		public void F(int fragmentNumber, int fragmentTotal, bool[] cancel)
		{
		}
		public override void B(int code, string message)
		{
			bool flag = this.listener != null;
			if (flag)
			{
				this.listener.B(code, message);
			}
		}
		public override void d(int code, string message)
		{
			bool flag = this.listener != null;
			if (flag)
			{
				this.listener.d(code, message);
			}
		}
		public override void KE(int code)
		{
			bool flag = this.listener != null;
			if (flag)
			{
				this.listener.KE(code);
			}
		}
		public override void U(int code, string message)
		{
			bool flag = this.listener != null;
			if (flag)
			{
				this.listener.U(code, message);
			}
		}
		public override void C(string name, string value)
		{
			bool flag = this.listener != null;
			if (flag)
			{
				this.listener.C(name, value);
			}
		}
		public override void w(string name, string value, string domain, string path, string expires, bool secure)
		{
			bool flag = this.listener != null;
			if (flag)
			{
				this.listener.w(name, value, domain, path, expires, secure);
			}
		}
		public override void Kl(int code)
		{
			bool flag = this.listener != null;
			if (flag)
			{
				this.listener.Kl(code);
			}
		}
		public override void t(string url, int code, string message)
		{
			bool flag = this.listener != null;
			if (flag)
			{
				this.listener.t(url, code, message);
			}
		}
		public override void J(int direction, long bytesTransferred, int percentDone, byte[] text)
		{
			bool flag = this.listener != null;
			if (flag)
			{
				this.listener.J(direction, bytesTransferred, percentDone, text);
			}
		}
		public override void Kq(string message)
		{
			bool flag = this.listener != null;
			if (flag)
			{
				this.listener.Kq(message);
			}
		}
		public override void q(byte[] certificate, string subject, string issuer, string status, bool[] accept)
		{
			bool flag = this.listener != null;
			if (flag)
			{
				this.listener.q(certificate, subject, issuer, status, accept);
			}
		}
		/// <summary>
		/// Runs the base KE first and then Reset, so the base state and this class's state are both
		/// back at their defaults.
		/// </summary>
		public override void KE()
		{
			base.KE();
			this.Reset();
		}
		/// <summary>
		/// Adds parentId as a parent of the current file id: the URL comes from SetParentsUrl, agi
		/// becomes 3 so the reply is read through ahp, and the new parent's id is returned from
		/// entry 0.
		/// </summary>
		public string OP(string parentId)
		{
			this.SetParentsUrl();
			base.agi = 3;
			this.ahp.g(-1, true);
			this.ahp.b("kind", "drive#parentReference", true);
			this.ahp.b("id", parentId, true);
			this.ahp.s(base.N, base.agj);
			this.ahp.g(0, true);
			string result = this.ahp.H("id");
			return result;
		}
		/// <summary>
		/// Inserts the fields already set on ahn as a permission of the current file, then reloads
		/// entry 0 and returns its id.
		/// </summary>
		public string td()
		{
			this.SetPermissionsUrl();
			base.agi = 1;
			this.ahn.b("kind", "drive#permission", true);
			this.ahn.s(base.N, base.agj);
			this.n(0, true);
			string result = this.kB();
			return result;
		}
		/// <summary>
		/// Creates a folder named title. Unless includeFolderProperties is true, ahm.G(-1) runs
		/// before the fields are set and the parents list is not written. The id of the created
		/// folder is returned.
		/// </summary>
		public string Og(string title)
		{
			base.agi = 0;
			bool flag = this.includeFolderProperties;
			if (!flag)
			{
				this.ahm.G(-1);
			}
			this.ahm.b("kind", "drive#file", true);
			this.ahm.b("title", title, true);
			this.ahm.b("mimeType", "application/vnd.google-apps.folder", true);
			flag = this.includeFolderProperties;
			if (flag)
			{
				this.WriteParents();
			}
			this.ahm.s(base.N, base.agj);
			this.p(0, true);
			string result = this.kd();
			return result;
		}
		/// <summary>
		/// Requires a current file id, otherwise YM 626; agi 0 makes the request act on ahm.
		/// </summary>
		public void ty()
		{
			bool flag = this.o(this.kd()) != 0;
			if (!flag)
			{
				throw new YM(626, "Resource id not specified.");
			}
			base.agi = 0;
			this.ahm.KM();
		}
		/// <summary>
		/// SetPermissionsUrl throws YM 626 when there is no current file id.
		/// </summary>
		public void tR()
		{
			this.SetPermissionsUrl();
			base.agi = 1;
			this.ahn.KM();
		}
		/// <summary>
		/// Downloads the current file into downloadStream, the local file or resourceData. format
		/// is empty for the raw downloadUrl, or one of the export names from kR.
		/// </summary>
		public void Os(string format)
		{
			bool flag = this.ky() == 1;
			if (flag)
			{
				throw new YM(636, "The specified resource is a folder and cannot be downloaded.");
			}
			// A fresh download refuses to overwrite an existing local file unless the overwrite
			// flag is on (YM 610).
			flag = (this.transferOffset != 0L);
			if (!flag)
			{
				flag = (this.overwrite || !new Np(this.tt()).b());
				if (!flag)
				{
					throw new YM(610, "LocalFile exists and Overwrite is set to False.");
				}
			}
			else
			{
				// When resuming without encryption, ahm.I(true) applies only if a local file is
				// set. With encryption, a stream target is rejected (YM 642) and ahm.I(true)
				// applies when a temp file name is already present.
				flag = (this.encryptionPassword.o() != 0 || this.encryptionKey.o() != 0 || this.encryptionIV.o() != 0);
				if (!flag)
				{
					flag = (this.tf() > 0);
					if (flag)
					{
						this.ahm.I(true);
					}
				}
				else
				{
					flag = (this.downloadStream != null);
					if (flag)
					{
						throw new YM(642, "Resuming a download of an encrypted file to a stream is not supported.");
					}
					flag = (this.downloadTempFile.o() > 0);
					if (flag)
					{
						this.ahm.I(true);
					}
				}
			}
			Fu downloadUrl = new Fu();
			this.GetDownloadUrl(format, downloadUrl);
			flag = (downloadUrl.o() == 0);
			if (flag)
			{
				throw new YM(628, "The download URL could not be generated because a file format is required.");
			}
			Fu headers = new Fu();
			Fu savedHeaders = new Fu();
			// For a resume, the current headers are saved and a Range header is appended after a
			// CRLF separator; transferOffset 1000 gives "Range: bytes=1000-". The saved copy is
			// put back after the request.
			flag = (this.transferOffset > 0L);
			if (flag)
			{
				headers.y(this.ahm.G());
				savedHeaders.y(this.ahm.G());
				flag = (headers.o() > 0 && !headers.e("\r\n"));
				if (flag)
				{
					headers.F("\r\n");
				}
				headers.F("Range: bytes=");
				headers.j(this.transferOffset);
				headers.F("-\r\n");
				this.ahm.D(headers.W());
			}
			// With any key material set, the bytes are decrypted on the fly through Ya when
			// writing to a stream; otherwise they go to downloadTempFile and are decrypted after
			// the transfer.
			flag = (this.encryptionPassword.o() > 0 || this.encryptionIV.o() > 0 || this.encryptionKey.o() > 0);
			if (flag)
			{
				flag = (this.downloadStream != null);
				if (flag)
				{
					ah decryptor = this.CreateDecryptor();
					JS outputStream = this.downloadStream;
					Ya input = new Ya(outputStream, decryptor);
					this.ahm.s(input);
				}
				else
				{
					// A temp name is only generated for a fresh download; a resume needs the
					// earlier temp file, so an empty name there throws YM 643.
					flag = (this.downloadTempFile.o() == 0);
					if (flag)
					{
						flag = (this.transferOffset > 0L);
						if (flag)
						{
							throw new YM(643, "DownloadTempFile must be specified when resuming download of an encrypted file.");
						}
						this.OK(this.downloadTempFile);
					}
					this.ahm.b(this.downloadTempFile.W());
				}
			}
			else
			{
				flag = (this.downloadStream != null);
				if (flag)
				{
					this.ahm.s(this.downloadStream);
				}
				else
				{
					flag = (this.tf() > 0);
					if (flag)
					{
						this.ahm.e(this.te());
					}
				}
			}
			this.ahm.D(2);
			this.ahm.h(downloadUrl.W(), 1, 1, "");
			// Without a temp file, a local file or a stream, the response body is copied into
			// resourceData.
			flag = (this.downloadTempFile.o() != 0 || this.tf() != 0 || this.downloadStream != null);
			if (!flag)
			{
				byte[] data = this.ahm.kZ();
				this.resourceData.a(data);
			}
			flag = (this.downloadStream != null);
			if (flag)
			{
				this.ahm.s((JS)null);
			}
			flag = (this.tf() > 0 || this.downloadTempFile.o() > 0);
			if (flag)
			{
				this.ahm.b("");
			}
			flag = (this.transferOffset > 0L);
			if (flag)
			{
				this.ahm.D(savedHeaders.W());
			}
			// TranscodeFile decrypts the temp file into the local file, or into resourceData when
			// no local path is set; the temp file is then deleted and its name cleared so the next
			// download starts a new one.
			flag = (this.downloadTempFile.o() > 0);
			if (flag)
			{
				this.TranscodeFile(this.downloadTempFile.W(), false, null, 0, null);
				this.Ob(this.downloadTempFile.W());
				this.downloadTempFile.I();
			}
		}
		/// <summary>
		/// Loads the file with the given id into ahm and selects entry 0; an empty id throws YM
		/// 627.
		/// </summary>
		public void OT(string id)
		{
			base.agi = 0;
			bool flag = this.o(id) != 0;
			if (!flag)
			{
				throw new YM(627, "Resource id not specified.");
			}
			this.ahm.o(id);
			this.p(0, true);
		}
		/// <summary>
		/// Lists files. When both include flags are on and root-only is off, the caller's
		/// parameters from base.N pass through unchanged. Otherwise the parameters are copied and
		/// the q filter is extended or created.
		/// </summary>
		public void tv()
		{
			base.agi = 0;
			bool flag = !this.e() && !this.G();
			if (flag)
			{
				throw new YM(605, "The IncludeFiles and IncludeFolders configuration settings should not both be set to false.");
			}
			flag = (!this.e() || !this.G() || this.y());
			if (!flag)
			{
				this.ahm.T(base.N, base.R());
			}
			else
			{
				JM parameters = new JM();
				bool queryFound = false;
				// Each existing q parameter gets the mime and root clauses appended with " and ".
				// For example, q "title contains 'a'" with IncludeFolders off becomes "title
				// contains 'a' and mimeType != 'application/vnd.google-apps.folder'".
				for (int i = 0; i < base.N.N(); i++)
				{
					LX parameter = (LX)base.N.s(i);
					flag = (this.n(parameter.k(), "q") == 0);
					if (!flag)
					{
						parameters.Add(parameter);
					}
					else
					{
						LX query = new LX();
						Fu queryText = new Fu();
						query.e("q");
						queryText.y(parameter.T());
						flag = this.e();
						if (!flag)
						{
							flag = (queryText.o() > 0);
							if (flag)
							{
								queryText.F(" and mimeType = 'application/vnd.google-apps.folder'");
							}
							else
							{
								queryText.F("mimeType = 'application/vnd.google-apps.folder'");
							}
						}
						else
						{
							flag = this.G();
							if (!flag)
							{
								flag = (queryText.o() > 0);
								if (flag)
								{
									queryText.F(" and mimeType != 'application/vnd.google-apps.folder'");
								}
								else
								{
									queryText.F("mimeType != 'application/vnd.google-apps.folder'");
								}
							}
						}
						flag = this.y();
						if (flag)
						{
							flag = (queryText.o() > 0);
							if (flag)
							{
								queryText.F(" and 'root' in parents");
							}
							else
							{
								queryText.F("'root' in parents");
							}
						}
						query.s(queryText.W());
						parameters.Add(query);
						queryFound = true;
					}
				}
				// When no q was supplied, one is built from scratch. With only ListOnlyRootItems
				// on, it is just "'root' in parents".
				flag = !queryFound;
				if (flag)
				{
					LX query = new LX();
					Fu queryText = new Fu();
					query.e("q");
					flag = this.e();
					if (!flag)
					{
						queryText.y("mimeType = 'application/vnd.google-apps.folder'");
					}
					else
					{
						flag = this.G();
						if (!flag)
						{
							queryText.y("mimeType != 'application/vnd.google-apps.folder'");
						}
					}
					flag = this.y();
					if (flag)
					{
						flag = (queryText.o() > 0);
						if (flag)
						{
							queryText.F(" and 'root' in parents");
						}
						else
						{
							queryText.F("'root' in parents");
						}
					}
					query.s(queryText.W());
					parameters.Add(query);
				}
				this.ahm.T(parameters, base.R());
			}
			this.p(0, true);
		}
		/// <summary>
		/// Lists the permissions of the current file through ahn and selects the first entry.
		/// </summary>
		public void ta()
		{
			this.SetPermissionsUrl();
			base.agi = 1;
			this.ahn.c();
			this.n(0, true);
		}
		/// <summary>
		/// Sends the current file id with the "/trash" suffix; tX below does the same with
		/// "/untrash". Both need a current id or throw YM 626.
		/// </summary>
		public void tL()
		{
			bool flag = this.o(this.kd()) != 0;
			if (!flag)
			{
				throw new YM(626, "Resource id not specified.");
			}
			base.agi = 0;
			Fu urlPath = new Fu();
			this.ahm.n(this.kd(), urlPath);
			urlPath.F("/trash");
			this.ahm.D(2);
			this.ahm.h(urlPath.W(), 8, 2, "");
		}
		public void tX()
		{
			bool flag = this.o(this.kd()) != 0;
			if (!flag)
			{
				throw new YM(626, "Resource id not specified.");
			}
			base.agi = 0;
			Fu urlPath = new Fu();
			this.ahm.n(this.kd(), urlPath);
			urlPath.F("/untrash");
			this.ahm.D(2);
			this.ahm.h(urlPath.W(), 9, 2, "");
		}
		/// <summary>
		/// Updates the current file. Metadata always goes in the first request. When a content
		/// source has a nonzero size, that request opens a resumable session and UploadContent
		/// sends the bytes to the returned Location.
		/// </summary>
		public void th()
		{
			base.agi = 0;
			this.CheckLocalFile();
			this.ClearRawData();
			this.ahm.b("kind", "drive#file", true);
			long size = 0L;
			bool useTempFile = false;
			Fu tempFile = new Fu();
			bool flag = this.tf() != 0 || this.resourceData.R() != 0 || this.uploadStream != null;
			if (flag)
			{
				size = this.GetUploadSize();
				flag = (size != 0L);
				if (flag)
				{
					// Encrypted uploads are first written to a temp file, and the size sent in the
					// headers is the encrypted file's size, not the plaintext size.
					flag = (this.encryptionPassword.o() > 0 || this.encryptionKey.o() > 0 || this.encryptionIV.o() > 0);
					if (flag)
					{
						useTempFile = true;
						this.OK(tempFile);
						this.TranscodeFile(tempFile.W(), true, this.resourceData.W(), this.resourceData.R(), this.uploadStream);
						size = this.GetFileSize(tempFile.W());
					}
					this.SetUploadHeaders(size);
				}
			}
			Fu url = new Fu();
			// A non-empty ahm.F(), or a size of 0, keeps the plain metadata URL for the id;
			// otherwise the upload endpoint plus "/" plus the id is used.
			flag = (this.o(this.ahm.F()) != 0);
			if (flag)
			{
				this.ahm.n(this.kd(), url);
			}
			else
			{
				flag = (size > 0L);
				if (flag)
				{
					url.y("https://www.googleapis.com/upload/drive/v2/files");
					url.F("/");
					url.F(this.kd());
				}
				else
				{
					this.ahm.n(this.kd(), url);
				}
			}
			flag = (size > 0L);
			if (flag)
			{
				url.F("?uploadType=resumable");
				flag = this.R();
				if (flag)
				{
					url.F("&convert=true");
				}
				else
				{
					url.F("&convert=false");
				}
			}
			this.WriteParents();
			// The Location header of this reply becomes uploadLocation, which UploadContent needs
			// before it can send any bytes.
			this.ahm.E(url.W(), false, base.N, base.agj);
			this.AppendRawData();
			this.ExtractLocation(this.uploadLocation);
			this.UploadContent(size, tempFile.W());
			this.p(0, true);
			flag = useTempFile;
			if (flag)
			{
				this.Ob(tempFile.W());
			}
		}
		/// <summary>
		/// Sends the fields set on ahn as an update of the current permission and then reloads
		/// entry 0.
		/// </summary>
		public void tM()
		{
			this.SetPermissionsUrl();
			base.agi = 1;
			this.ahn.b("kind", "drive#permission", true);
			this.ahn.l(base.N, base.agj);
			this.n(0, true);
		}
		/// <summary>
		/// Inserts a new file titled title and returns its id. Fragmented mode refuses an
		/// unencrypted stream source (YM 637). Encrypted content is staged in a temp file, which
		/// the finally block deletes whether the upload succeeds or fails.
		/// </summary>
		public string OM(string title)
		{
			base.agi = 0;
			bool flag = this.fragmentedUpload;
			if (flag)
			{
				flag = (this.encryptionPassword.o() != 0 || this.encryptionKey.o() != 0 || this.encryptionIV.o() != 0 || this.uploadStream == null);
				if (!flag)
				{
					throw new YM(637, "Resumable uploads are not support with streams.");
				}
			}
			Fu savedHeaders = new Fu();
			Fu savedContentType = new Fu();
			this.CheckLocalFile();
			// The content type and extra headers are saved here because the upload steps overwrite
			// them; they are restored at the end.
			savedContentType.y(this.ahm.kO());
			savedHeaders.y(this.ahm.G());
			this.ClearRawData();
			this.ahm.b("kind", "drive#file", true);
			this.OC(title);
			bool useTempFile = false;
			Fu tempFile = new Fu();
			Fu uploadUrl = new Fu();
			flag = (this.GetUploadSize() > 0L && (this.encryptionPassword.o() > 0 || this.encryptionKey.o() > 0 || this.encryptionIV.o() > 0));
			if (flag)
			{
				useTempFile = true;
				this.OK(tempFile);
				this.TranscodeFile(tempFile.W(), true, this.resourceData.W(), this.resourceData.R(), this.uploadStream);
			}
			long size = useTempFile ? this.GetFileSize(tempFile.W()) : this.GetUploadSize();
			this.WriteParents();
			uploadUrl.y("https://www.googleapis.com/upload/drive/v2/files");
			uploadUrl.F("?uploadType=resumable");
			flag = this.R();
			if (flag)
			{
				uploadUrl.F("&convert=true");
			}
			else
			{
				uploadUrl.F("&convert=false");
			}
			try
			{
				bool fragmented = this.fragmentedUpload;
				if (fragmented)
				{
					// The ahm.kU value is saved and ahm.PQ is set to 0 for the fragment loop, then
					// the saved value is put back once the loop returns.
					int timeout = this.ahm.kU();
					this.ahm.PQ(0);
					this.UploadInFragments(tempFile.W(), uploadUrl.W(), size);
					this.ahm.PQ(timeout);
				}
				else
				{
					this.UploadWhole(tempFile.W(), uploadUrl.W(), size);
				}
			}
			catch (YM error)
			{
				throw error;
			}
			finally
			{
				flag = useTempFile;
				if (flag)
				{
					this.Ob(tempFile.W());
				}
			}
			this.p(0, true);
			this.ahm.eM(false);
			this.ahm.F(null);
			this.ahm.W("");
			this.ahm.ea(savedContentType.W());
			this.k(savedHeaders.W());
			string result = this.kd();
			return result;
		}
		/// <summary>
		/// A non-null stream replaces the local file path, because Ov("") empties it. Ov clears the
		/// streams again only when localFile.k() is nonzero afterwards.
		/// </summary>
		public void Oi(JS stream)
		{
			this.uploadStream = stream;
			bool flag = stream != null;
			if (flag)
			{
				this.Ov("");
			}
		}
		public void Ox(JS stream)
		{
			this.downloadStream = stream;
			bool flag = stream != null;
			if (flag)
			{
				this.Ov("");
			}
		}
		/// <summary>
		/// Called for each listed entry: agi picks which XH object to read entry index from and
		/// which listener event to raise. agi 2 and 4 also append the entry to changes or
		/// linkedItems.
		/// </summary>
		public override void KM(int index)
		{
			bool flag = base.agi == 0;
			if (flag)
			{
				this.OO(index);
				this.U(this.kd(), this.ke(), this.kn(), this.kf(), this.ky(), this.kG());
			}
			else
			{
				flag = (base.agi == 3);
				if (flag)
				{
					this.ahp.G(index);
					this.f(this.ahp.H("id"), this.ahp.L("isRoot"));
				}
				else
				{
					flag = (base.agi == 2);
					if (flag)
					{
						Xq change = new Xq();
						this.aho.G(index);
						change.H(this.aho.H("id"));
						change.e(this.aho.H("fileId"));
						change.j(this.aho.L("deleted"));
						this.changes.Add(change);
						this.V(change.k(), change.D(), change.W());
					}
					else
					{
						flag = (base.agi == 1);
						if (flag)
						{
							this.OQ(index);
							this.Y(this.kB(), this.kc(), this.kZ(), this.tq(), this.tk());
						}
						else
						{
							flag = (base.agi == 4);
							if (flag)
							{
								XF item = new XF();
								this.X.G(index);
								item.H(this.X.H("id"));
								item.p(this.X.H("selfLink"));
								this.linkedItems.Add(item);
								this.h(item.T(), item.D());
							}
						}
					}
				}
			}
		}
		/// <summary>
		/// Deletes the file at path; null or empty paths are skipped and any exception is ignored.
		/// </summary>
		public void Ob(string path)
		{
			bool flag = path != null && path.Length != 0;
			if (flag)
			{
				try
				{
					new Np(path).a();
				}
				catch (Exception)
				{
				}
			}
		}
		/// <summary>
		/// Encrypts into path or decrypts from path through NR. The source and destination are set
		/// first, then the algorithm and the password or decoded IV and key, and only then does H()
		/// or b() run.
		/// </summary>
		private void TranscodeFile(string path, bool encrypt, byte[] data, int dataLength, JS stream)
		{
			NR transcoder = new NR(null, base.aam);
			bool flag = encrypt;
			if (flag)
			{
				flag = (stream != null);
				if (flag)
				{
					transcoder.Kx(stream);
					transcoder.a(path);
				}
				else
				{
					flag = (dataLength > 0);
					if (flag)
					{
						transcoder.u(data);
						transcoder.a(path);
					}
					else
					{
						transcoder.N(this.tt());
						transcoder.a(path);
					}
				}
			}
			else
			{
				// When decrypting, the output goes to the local file, honouring the overwrite
				// flag; with no local path, the plaintext from transcoder.o() is stored in
				// resourceData.
				transcoder.N(path);
				flag = (this.o(this.tt()) > 0);
				if (flag)
				{
					transcoder.D(this.tG());
					transcoder.a(this.tt());
				}
			}
			transcoder.H(this.v());
			flag = (this.encryptionPassword.o() > 0);
			if (flag)
			{
				transcoder.G(this.s());
			}
			else
			{
				Fu iv = new Fu();
				Fu key = new Fu();
				this.DecodeKeyMaterial(this.encryptionIV.m(), iv);
				this.DecodeKeyMaterial(this.encryptionKey.m(), key);
				transcoder.j(iv.m());
				transcoder.x(key.m());
			}
			flag = encrypt;
			if (flag)
			{
				transcoder.H();
			}
			else
			{
				transcoder.b();
				flag = (this.o(this.tt()) == 0);
				if (flag)
				{
					this.resourceData.a(transcoder.o());
				}
			}
			transcoder.D(false);
		}
		/// <summary>
		/// Feeds encoded through Yc with s(false) and v(8). If decoder.F() throws YM, XL.aaf is
		/// written to output before decoder.L(). The return value is always 0.
		/// </summary>
		private int DecodeKeyMaterial(byte[] encoded, Fu output)
		{
			int result = 0;
			Yc decoder = new Yc(null, new object());
			decoder.s(false);
			decoder.Q(encoded);
			decoder.v(8);
			try
			{
				decoder.F();
			}
			catch (YM)
			{
				output.W(XL.aaf);
			}
			output.W(decoder.L());
			return result;
		}
		/// <summary>
		/// Decoded key material is used only when both key and IV are non-empty; otherwise the
		/// password branch runs, even if one of the two is set.
		/// </summary>
		private void GetKeyAndIV(Fu key, Fu iv)
		{
			Dg deriver = new Dg();
			byte[] keyBytes = null;
			byte[] ivBytes = null;
			bool flag = this.encryptionKey.o() > 0 && this.encryptionIV.o() > 0;
			if (flag)
			{
				this.DecodeKeyMaterial(this.encryptionKey.m(), key);
				this.DecodeKeyMaterial(this.encryptionIV.m(), iv);
			}
			else
			{
				deriver.L(this.encryptionPassword.W());
				// The buffer sizes are in bytes per algorithm: 0 and 9 give 32/16; 1 gives 56/8;
				// 2, 4, 5 and 7 give 16/8; 3 gives 8/8; 6 gives 128/0; 8 gives 24/8. Other values
				// leave both arrays null.
				flag = (this.encryptionAlgorithm == 0);
				if (flag)
				{
					keyBytes = new byte[32];
					ivBytes = new byte[16];
				}
				else
				{
					flag = (this.encryptionAlgorithm == 1);
					if (flag)
					{
						keyBytes = new byte[56];
						ivBytes = new byte[8];
					}
					else
					{
						flag = (this.encryptionAlgorithm == 2);
						if (flag)
						{
							keyBytes = new byte[16];
							ivBytes = new byte[8];
						}
						else
						{
							flag = (this.encryptionAlgorithm == 3);
							if (flag)
							{
								keyBytes = new byte[8];
								ivBytes = new byte[8];
							}
							else
							{
								flag = (this.encryptionAlgorithm == 4);
								if (flag)
								{
									keyBytes = new byte[16];
									ivBytes = new byte[8];
								}
								else
								{
									flag = (this.encryptionAlgorithm == 5);
									if (flag)
									{
										keyBytes = new byte[16];
										ivBytes = new byte[8];
									}
									else
									{
										flag = (this.encryptionAlgorithm == 6);
										if (flag)
										{
											keyBytes = new byte[128];
											ivBytes = new byte[0];
										}
										else
										{
											flag = (this.encryptionAlgorithm == 7);
											if (flag)
											{
												keyBytes = new byte[16];
												ivBytes = new byte[8];
											}
											else
											{
												flag = (this.encryptionAlgorithm == 8);
												if (flag)
												{
													keyBytes = new byte[24];
													ivBytes = new byte[8];
												}
												else
												{
													flag = (this.encryptionAlgorithm == 9);
													if (flag)
													{
														keyBytes = new byte[32];
														ivBytes = new byte[16];
													}
												}
											}
										}
									}
								}
							}
						}
					}
				}
				// Any exception from the derivation or the copies is rethrown as YM 2801.
				try
				{
					deriver.W(10, keyBytes, ivBytes, false);
					key.W(keyBytes);
					iv.W(ivBytes);
				}
				catch (Exception)
				{
					throw new YM(2801, "Error when get key and iv.");
				}
			}
		}
		/// <summary>
		/// Builds the decryptor Os uses for streamed downloads: algorithms 0 to 9 map one to one
		/// onto cipher classes in CBC mode with PKCS7 padding, and 7 also passes 64. Any other
		/// value throws YM 2801.
		/// </summary>
		private ah CreateDecryptor()
		{
			Fu key = new Fu();
			Fu iv = new Fu();
			this.GetKeyAndIV(key, iv);
			ah result;
			bool flag = this.encryptionAlgorithm == 0;
			if (flag)
			{
				result = new M(key.m(), iv.m(), CipherMode.CBC, PaddingMode.PKCS7);
			}
			else
			{
				flag = (this.encryptionAlgorithm == 1);
				if (flag)
				{
					result = new Tc(key.m(), iv.m(), CipherMode.CBC, PaddingMode.PKCS7);
				}
				else
				{
					flag = (this.encryptionAlgorithm == 2);
					if (flag)
					{
						result = new TK(key.m(), iv.m(), CipherMode.CBC, PaddingMode.PKCS7);
					}
					else
					{
						flag = (this.encryptionAlgorithm == 3);
						if (flag)
						{
							result = new Tu(key.m(), iv.m(), CipherMode.CBC, PaddingMode.PKCS7);
						}
						else
						{
							flag = (this.encryptionAlgorithm == 4);
							if (flag)
							{
								result = new Dp(key.m(), iv.m(), CipherMode.CBC, PaddingMode.PKCS7);
							}
							else
							{
								flag = (this.encryptionAlgorithm == 5);
								if (flag)
								{
									result = new Da(key.m(), iv.m(), CipherMode.CBC, PaddingMode.PKCS7);
								}
								else
								{
									flag = (this.encryptionAlgorithm == 6);
									if (flag)
									{
										result = new Dz(key.m(), iv.m(), CipherMode.CBC, PaddingMode.PKCS7);
									}
									else
									{
										flag = (this.encryptionAlgorithm == 7);
										if (flag)
										{
											result = new Bw(key.m(), iv.m(), CipherMode.CBC, PaddingMode.PKCS7, 64);
										}
										else
										{
											flag = (this.encryptionAlgorithm == 8);
											if (flag)
											{
												result = new Bq(key.m(), iv.m(), CipherMode.CBC, PaddingMode.PKCS7);
											}
											else
											{
												flag = (this.encryptionAlgorithm == 9);
												if (flag)
												{
													result = new BH(key.m(), iv.m(), CipherMode.CBC, PaddingMode.PKCS7);
												}
												else
												{
													throw new YM(2801, "Error when get decryptor.");
												}
											}
										}
									}
								}
							}
						}
					}
				}
			}
			return result;
		}
		/// <summary>
		/// Gets a file name from Np.F on tempPath, calls a() on it, and stores the name in path.
		/// OM, th and Os then use that name as their staging file.
		/// </summary>
		public void OK(Fu path)
		{
			Np tempFile = Np.F(this.tempPath.W());
			string fileName = tempFile.R();
			tempFile.a();
			path.y(fileName);
		}
		/// <summary>
		/// Each recognised property name returns its value when property.j() is true and otherwise
		/// stores the new value; names not listed here go to base.P. Setter paths end with an empty
		/// string.
		/// </summary>
		protected internal override string P(Ye property)
		{
			bool flag = property.W("PermissionAuthKey");
			string result;
			if (flag)
			{
				flag = property.j();
				if (flag)
				{
					result = this.ku();
					return result;
				}
			}
			else
			{
				flag = property.W("PermissionName");
				if (flag)
				{
					flag = property.j();
					if (flag)
					{
						result = this.kp();
						return result;
					}
				}
				else
				{
					flag = property.W("IncludeFiles");
					if (flag)
					{
						flag = property.j();
						if (flag)
						{
							result = (this.e() ? "True" : "False");
							return result;
						}
						this.e(property.u());
					}
					else
					{
						flag = property.W("IncludeFolders");
						if (flag)
						{
							flag = property.j();
							if (flag)
							{
								result = (this.G() ? "True" : "False");
								return result;
							}
							this.F(property.u());
						}
						else
						{
							flag = property.W("ListOnlyRootItems");
							if (flag)
							{
								flag = property.j();
								if (flag)
								{
									result = (this.y() ? "True" : "False");
									return result;
								}
								this.Q(property.u());
							}
							else
							{
								flag = property.W("IncludeFolderProperties");
								if (flag)
								{
									flag = property.j();
									if (flag)
									{
										result = (this.includeFolderProperties ? "True" : "False");
										return result;
									}
									this.includeFolderProperties = property.u();
								}
								else
								{
									// RawRequest and RawResponse throw YM 631 for both reads and
									// writes unless ahm.kg() is on, because the text is only
									// collected in that mode.
									flag = property.W("RawRequest");
									if (flag)
									{
										flag = !this.ahm.kg();
										if (flag)
										{
											throw new YM(631, "You must set TransferredRequest to On first.");
										}
										flag = property.j();
										if (flag)
										{
											result = this.rawRequest.W();
											return result;
										}
									}
									else
									{
										flag = property.W("RawResponse");
										if (flag)
										{
											flag = !this.ahm.kg();
											if (flag)
											{
												throw new YM(631, "You must set TransferredRequest to On first.");
											}
											flag = property.j();
											if (flag)
											{
												result = this.rawResponse.W();
												return result;
											}
										}
										else
										{
											flag = property.W("EncryptionKey");
											if (flag)
											{
												flag = property.j();
												if (flag)
												{
													result = this.a();
													return result;
												}
												this.H(property.H());
											}
											else
											{
												flag = property.W("EncryptionIV");
												if (flag)
												{
													flag = property.j();
													if (flag)
													{
														result = this.L();
														return result;
													}
													this.j(property.H());
												}
												else
												{
													flag = property.W("TempPath");
													if (flag)
													{
														flag = property.j();
														if (flag)
														{
															result = this.u();
															return result;
														}
														this.v(property.H());
													}
													else
													{
														flag = property.W("FragmentSize");
														if (flag)
														{
															flag = property.j();
															if (flag)
															{
																result = this.fragmentSize.ToString();
																return result;
															}
															this.fragmentSize = property.k();
														}
														else
														{
															flag = property.W("DownloadTempFile");
															if (flag)
															{
																flag = property.j();
																if (flag)
																{
																	result = this.downloadTempFile.W();
																	return result;
																}
																this.downloadTempFile.y(property.H());
															}
															else
															{
																// Reading Interrupt calls F() and returns an empty
																// string; writing it does nothing.
																flag = property.W("Interrupt");
																if (flag)
																{
																	flag = property.j();
																	if (flag)
																	{
																		this.F();
																		result = "";
																		return result;
																	}
																}
																else
																{
																	result = base.P(property);
																	return result;
																}
															}
														}
													}
												}
											}
										}
									}
								}
							}
						}
					}
				}
			}
			result = "";
			return result;
		}
		/// <summary>
		/// agi maps 0 to ahm, 1 to ahn, 2 to aho, 3 to ahp and 4 to X; any other value falls back
		/// to ahm.
		/// </summary>
		protected internal override XH Kl()
		{
			bool flag = base.agi == 0;
			XH result;
			if (flag)
			{
				result = this.ahm;
			}
			else
			{
				flag = (base.agi == 1);
				if (flag)
				{
					result = this.ahn;
				}
				else
				{
					flag = (base.agi == 2);
					if (flag)
					{
						result = this.aho;
					}
					else
					{
						flag = (base.agi == 4);
						if (flag)
						{
							result = this.X;
						}
						else
						{
							flag = (base.agi == 3);
							if (flag)
							{
								result = this.ahp;
							}
							else
							{
								result = this.ahm;
							}
						}
					}
				}
			}
			return result;
		}
		/// <summary>
		/// Both raw logs are cleared only at the start of th and OM, so all requests of one upload,
		/// including every fragment, are collected together.
		/// </summary>
		private void ClearRawData()
		{
			bool flag = this.ahm.kg();
			if (flag)
			{
				this.rawRequest.I();
				this.rawResponse.I();
			}
		}
		/// <summary>
		/// Each call appends one request and one response, each wrapped in BEGIN/END marker lines,
		/// to the running raw logs.
		/// </summary>
		private void AppendRawData()
		{
			bool flag = this.ahm.kg();
			if (flag)
			{
				this.rawRequest.F("*********BEGIN REQUEST*********\r\n");
				this.ahm.N(this.rawRequest);
				this.rawRequest.F("\r\n*********END REQUEST*********\r\n");
				this.rawResponse.F("*********BEGIN RESPONSE*********\r\n");
				this.ahm.L(this.rawResponse);
				this.rawResponse.F("\r\n*********END RESPONSE*********\r\n");
			}
		}
		private int ParseRole(string role)
		{
			int result;
			bool flag = this.n(role, "owner") == 0;
			if (flag)
			{
				result = 2;
			}
			else
			{
				flag = (this.n(role, "writer") == 0);
				if (flag)
				{
					result = 1;
				}
				else
				{
					result = 0;
				}
			}
			return result;
		}
		/// <summary>
		/// Inverse of ParseRole: 2 gives owner, 1 gives writer, and every other value gives reader.
		/// </summary>
		private void FormatRole(int role, Fu output)
		{
			bool flag = role == 2;
			if (flag)
			{
				output.y("owner");
			}
			else
			{
				flag = (role == 1);
				if (flag)
				{
					output.y("writer");
				}
				else
				{
					output.y("reader");
				}
			}
		}
		private int ParsePermissionType(string type)
		{
			int result;
			bool flag = this.n(type, "anyone") == 0;
			if (flag)
			{
				result = 3;
			}
			else
			{
				flag = (this.n(type, "domain") == 0);
				if (flag)
				{
					result = 2;
				}
				else
				{
					flag = (this.n(type, "group") == 0);
					if (flag)
					{
						result = 1;
					}
					else
					{
						result = 0;
					}
				}
			}
			return result;
		}
		private void FormatPermissionType(int type, Fu output)
		{
			bool flag = type == 3;
			if (flag)
			{
				output.y("anyone");
			}
			else
			{
				flag = (type == 2);
				if (flag)
				{
					output.y("domain");
				}
				else
				{
					flag = (type == 1);
					if (flag)
					{
						output.y("group");
					}
					else
					{
						output.y("user");
					}
				}
			}
		}
		/// <summary>
		/// The parents URL is the current file's URL from ahm.n plus "/parents"; there is no file
		/// to address without an id, so it throws YM 626.
		/// </summary>
		private void SetParentsUrl()
		{
			bool flag = this.o(this.kd()) != 0;
			if (!flag)
			{
				throw new YM(626, "Resource id not specified.");
			}
			Fu urlPath = new Fu();
			this.ahm.n(this.kd(), urlPath);
			urlPath.F("/parents");
			this.ahp.m(urlPath.W());
		}
		private void SetPermissionsUrl()
		{
			bool flag = this.o(this.kd()) != 0;
			if (!flag)
			{
				throw new YM(626, "Resource id not specified.");
			}
			Fu urlPath = new Fu();
			this.ahm.n(this.kd(), urlPath);
			urlPath.F("/permissions");
			this.ahn.m(urlPath.W());
		}
		/// <summary>
		/// Rebuilds parents either from the listed ahp entries or from the parents array inside the
		/// current ahm entry. In the second case, only the id and isRoot fields of each element are
		/// read and the rest are ignored.
		/// </summary>
		private void LoadParents(bool fromParentList)
		{
			this.parents.Clear();
			bool flag = fromParentList;
			if (flag)
			{
				int count = this.ahp.b();
				for (int i = 0; i < count; i++)
				{
					Xa parent = new Xa();
					this.ahp.G(i);
					parent.H(this.ahp.H("id"));
					parent.R(this.ahp.L("isRoot"));
					this.parents.Add(parent);
				}
			}
			else
			{
				XO parentsNode = this.ahm.s("parents");
				flag = (parentsNode == null);
				if (!flag)
				{
					int count = parentsNode.o();
					for (int i = 0; i < count; i++)
					{
						Xa parent = new Xa();
						XO parentNode = parentsNode.u(i);
						int fieldCount = parentNode.o();
						for (int j = 0; j < fieldCount; j++)
						{
							XO field = parentNode.u(j);
							flag = (this.n(field.H(), "id") == 0);
							if (flag)
							{
								parent.H(field.F());
							}
							else
							{
								flag = (this.n(field.H(), "isRoot") == 0);
								if (flag)
								{
									parent.R(field.Q());
								}
							}
						}
						this.parents.Add(parent);
					}
				}
			}
		}
		/// <summary>
		/// Replaces the parents field of ahm with one child per entry in parents, each carrying
		/// kind, id and the root flag. An empty list leaves an empty parents node.
		/// </summary>
		private void WriteParents()
		{
			XO parentsNode = this.ahm.u("parents", true);
			parentsNode.k(1);
			parentsNode.L();
			int count = this.parents.N();
			for (int i = 0; i < count; i++)
			{
				Xa parent = (Xa)this.parents.s(i);
				XO parentNode = new XO();
				parentNode.k(2);
				parentNode.H("kind", "drive#parentReference");
				parentNode.H("id", parent.c());
				parentNode.c("isiRoot", parent.j());
				parentsNode.W(parentNode);
			}
		}
		/// <summary>
		/// An empty format takes downloadUrl; otherwise the exportLinks entry whose name matches
		/// format supplies the URL. A non-empty format with no match throws YM 628.
		/// </summary>
		private void GetDownloadUrl(string format, Fu output)
		{
			bool flag = this.o(format) == 0;
			if (flag)
			{
				output.y(this.ahm.H("downloadUrl"));
			}
			else
			{
				XO links = this.ahm.s("exportLinks");
				flag = (links != null);
				if (flag)
				{
					int count = links.o();
					for (int j = 0; j < count; j++)
					{
						XO link = links.u(j);
						flag = (this.n(link.H(), format) == 0);
						if (flag)
						{
							output.y(link.F());
							return;
						}
					}
				}
				throw new YM(628, "Invalid file format.");
			}
		}
		/// <summary>
		/// Source priority is the stream, then resourceData when no local file is set, then the
		/// local file. A stream size IOException or a missing local file gives 0, which makes the
		/// upload methods skip sending content.
		/// </summary>
		private long GetUploadSize()
		{
			long result;
			bool flag = this.uploadStream != null;
			if (flag)
			{
				try
				{
					result = this.uploadStream.ww();
					return result;
				}
				catch (IOException)
				{
					result = 0L;
					return result;
				}
			}
			flag = (this.resourceData.R() != 0 && this.tf() == 0);
			if (flag)
			{
				result = this.resourceData.R();
			}
			else
			{
				flag = (this.tf() != 0);
				if (flag)
				{
					Np file = new Np(this.tt());
					flag = !file.b();
					if (flag)
					{
						result = 0L;
					}
					else
					{
						result = file.x();
					}
				}
				else
				{
					result = 0L;
				}
			}
			return result;
		}
		/// <summary>
		/// Throws YM 638 when a local path is set but the file cannot be found; an empty path
		/// passes.
		/// </summary>
		private void CheckLocalFile()
		{
			string path = this.tt();
			bool flag = this.o(path) > 0;
			if (flag)
			{
				Np file = new Np(path);
				flag = !file.b();
				if (flag)
				{
					throw new YM(638, "Cannot open file \"" + path + "\" for reading.");
				}
			}
		}
		private long GetFileSize(string path)
		{
			bool flag = this.o(path) > 0;
			long result;
			if (flag)
			{
				Np file = new Np(path);
				flag = !file.b();
				if (flag)
				{
					result = 0L;
				}
				else
				{
					result = file.x();
				}
			}
			else
			{
				result = 0L;
			}
			return result;
		}
		/// <summary>
		/// Keeps only the Location header value. For a line "Location: /u?id=1", the text from 9
		/// characters past the match up to the next carriage return is kept and then k() is
		/// applied. With no Location header the result is empty.
		/// </summary>
		private void ExtractLocation(Fu location)
		{
			location.y(this.ahm.nB());
			int index = location.kF("Location:");
			bool flag = index == -1;
			if (flag)
			{
				location.I();
			}
			else
			{
				location.c(index + 9, location.o());
				location.c(0, location.kk('\r'));
				location.k();
			}
		}
		/// <summary>
		/// The fragmented mode also announces the total length. The type header always gets a
		/// value, because an empty mimeType is first set to application/octet-stream, and that also
		/// changes the file's metadata.
		/// </summary>
		private void SetUploadHeaders(long size)
		{
			Fu headers = new Fu();
			headers.y(this.ahm.G());
			bool flag = this.fragmentedUpload;
			if (flag)
			{
				headers.F("X-Upload-Content-Length");
				headers.F(": ");
				headers.j(size);
				headers.F("\r\n");
			}
			headers.F("X-Upload-Content-Type");
			headers.F(": ");
			flag = (this.o(this.kM()) == 0);
			if (flag)
			{
				this.Oe("application/octet-stream");
			}
			headers.F(this.kM());
			headers.F("\r\n");
			this.k(headers.W());
		}
		/// <summary>
		/// Sends all size bytes to uploadLocation in one request. A 500-byte body gets
		/// "Content-Range: bytes 0-499/500". The source is the staging path, then the local file,
		/// then resourceData, then the stream.
		/// </summary>
		private void UploadContent(long size, string path)
		{
			bool flag = size == 0L;
			if (!flag)
			{
				Fu savedHeaders = new Fu();
				Fu savedContentType = new Fu();
				savedContentType.y(this.ahm.kO());
				savedHeaders.y(this.ahm.G());
				this.SetContentRangeHeaders(size, size, 0L, size - 1L);
				flag = (this.o(path) > 0);
				if (flag)
				{
					this.ahm.W(path);
					this.ahm.h(this.uploadLocation.W(), 4, 5, "");
				}
				else if (this.tf() > 0)
				{
					this.ahm.W(this.tt());
					this.ahm.h(this.uploadLocation.W(), 4, 5, "");
				}
				else
				{
					flag = (this.resourceData.R() > 0);
					if (flag)
					{
						this.ahm.G(this.uploadLocation.W(), 4, 5, this.resourceData.W());
					}
					else
					{
						flag = (this.uploadStream != null);
						if (flag)
						{
							this.ahm.F(this.uploadStream);
							this.ahm.h(this.uploadLocation.W(), 4, 5, "");
						}
					}
				}
				// After the send, the streaming mode, the upload source and the content type are
				// reset and the saved headers are restored, so later metadata calls do not carry
				// upload headers.
				this.AppendRawData();
				this.ahm.eM(false);
				this.ahm.F(null);
				this.ahm.W("");
				this.ahm.ea(savedContentType.W());
				this.k(savedHeaders.W());
			}
		}
		/// <summary>
		/// Replaces the extra headers with Content-Length and a Content-Range of first-last/total,
		/// sets the content type from mimeType, and applies transferFlag through ahm.eM.
		/// </summary>
		private void SetContentRangeHeaders(long total, long length, long first, long last)
		{
			Fu headers = new Fu();
			headers.F("Content-Length: ");
			headers.j(length);
			headers.F("\r\n");
			headers.F("Content-Range: bytes ");
			headers.j(first);
			headers.o('-');
			headers.j(last);
			headers.o('/');
			headers.j(total);
			headers.F("\r\n");
			this.ahm.D(headers.W());
			this.ahm.ea(this.kM());
			this.ahm.eM(this.transferFlag);
		}
		/// <summary>
		/// Sends size bytes in fragmentSize pieces. A new session is opened only when
		/// transferOffset is 0 or less, so a positive offset continues on the stored uploadLocation
		/// from that byte.
		/// </summary>
		private void UploadInFragments(string path, string url, long size)
		{
			bool flag = size == 0L;
			if (!flag)
			{
				flag = (this.transferOffset <= 0L);
				if (flag)
				{
					this.StartUploadSession(url, size);
				}
				Na file = null;
				flag = (this.tf() <= 0 && this.o(path) <= 0);
				if (!flag)
				{
					string filePath = this.o(path) > 0 ? path : this.tt();
					Np fileInfo = new Np(filePath);
					flag = !fileInfo.b();
					if (flag)
					{
						throw new YM(638, "Cannot open file \"" + filePath + "\" for reading.");
					}
					try
					{
						file = new Na(filePath);
						flag = (this.transferOffset > 0L);
						if (flag)
						{
							file.wY(this.transferOffset);
						}
					}
					catch (Exception)
					{
						throw new YM(638, "Cannot open file \"" + filePath + "\" for reading.");
					}
				}
				// This is the ceiling of size over fragmentSize. With 26214400 bytes and 10485760
				// per fragment, that is 2 whole fragments plus 1 partial, so 3; an offset of
				// 10485760 starts fragmentIndex at 1.
				this.fragmentCount = (int)(size / (long)this.fragmentSize) + ((size % (long)this.fragmentSize != 0L) ? 1 : 0);
				this.fragmentIndex = (int)(this.transferOffset / (long)this.fragmentSize);
				while (this.transferOffset < size)
				{
					try
					{
						this.UploadFragment(file, size, path);
					}
					catch (YM ex)
					{
						// The file is closed before a failed fragment's YM propagates; close
						// errors are ignored so the original error reaches the caller.
						flag = (file != null);
						if (flag)
						{
							try
							{
								file.wJ();
							}
							catch (IOException)
							{
							}
						}
						throw ex;
					}
					this.fragmentIndex++;
					bool[] cancel = new bool[2];
					this.F(this.fragmentIndex, this.fragmentCount, cancel);
					flag = cancel[0];
					if (flag)
					{
						flag = (this.tf() > 0);
						if (flag)
						{
							try
							{
								file.wJ();
							}
							catch (IOException)
							{
							}
							throw new YM(640, "Upload was aborted by user.");
						}
					}
				}
				// A completed upload resets the offset and counters, so the next upload starts a
				// fresh session.
				this.transferOffset = 0L;
				this.fragmentIndex = 0;
				this.fragmentCount = 0;
				flag = (file != null);
				if (flag)
				{
					try
					{
						file.wJ();
					}
					catch (IOException e)
					{
						throw new YM(638, "Error when closing file: " + YM.m(e));
					}
				}
			}
		}
		private void UploadWhole(string path, string url, long size)
		{
			this.StartUploadSession(url, size);
			this.UploadContent(size, path);
		}
		private void StartUploadSession(string url, long size)
		{
			this.SetUploadHeaders(size);
			this.ahm.H(url, base.N, base.agj);
			this.AppendRawData();
			this.ExtractLocation(this.uploadLocation);
		}
		/// <summary>
		/// Sends one fragment of at most fragmentSize bytes from transferOffset. With size 26214400
		/// and offset 20971520, length is 5242880 and the range sent is 20971520-26214399/26214400.
		/// </summary>
		private void UploadFragment(Na file, long size, string path)
		{
			int length = (int)((size - this.transferOffset > (long)this.fragmentSize) ? ((long)this.fragmentSize) : (size - this.transferOffset));
			FS fragment = new FS();
			int remaining = length;
			bool flag = this.tf() <= 0 && this.o(path) <= 0;
			if (!flag)
			{
				while (remaining > 0)
				{
					byte[] buffer = new byte[length];
					int read = 0;
					try
					{
						read = file.i(buffer, 0, buffer.Length);
					}
					catch (IOException ex)
					{
						throw new YM(639, "Error when reading file: " + YM.m(ex));
					}
					fragment.e(buffer, read);
					remaining -= read;
				}
			}
			else
			{
				// With no file source, the bytes come from resourceData starting at
				// transferOffset, cast to int, so this path relies on in-memory data staying
				// within int range.
				fragment.T(this.resourceData.W((int)this.transferOffset), length);
			}
			this.SetContentRangeHeaders(size, (long)length, this.transferOffset, this.transferOffset + (long)fragment.R() - 1L);
			try
			{
				// A call that returns normally moves transferOffset to size. When it throws YM,
				// ReadUploadedRange tries to recover the acknowledged position, and the error is
				// rethrown only if that fails.
				this.ahm.c(this.uploadLocation.W(), 4, 5, fragment.W(), (long)fragment.R());
				this.transferOffset = size;
			}
			catch (YM error)
			{
				flag = (this.ReadUploadedRange() > 0);
				if (flag)
				{
					throw error;
				}
			}
			this.AppendRawData();
		}
		/// <summary>
		/// Returns 0 after moving transferOffset just past the server's acknowledged range, or 605
		/// when the status does not contain 308 or no Range value can be found. For "Range:
		/// bytes=0-10485759", transferOffset becomes 10485760.
		/// </summary>
		private int ReadUploadedRange()
		{
			int result = 0;
			Fu headers = new Fu();
			Fu status = new Fu();
			status.y(this.ahm.ky());
			bool flag = status.kF("308") > 0;
			if (flag)
			{
				headers.y(this.ahm.nB());
				int index = headers.kF("Range:");
				flag = (index > 0);
				if (flag)
				{
					headers.c(index + 6, headers.o());
					index = headers.kF("-");
					flag = (index > 0);
					if (flag)
					{
						headers.c(index + 1, headers.kk('\r'));
						this.transferOffset = headers.mW() + 1L;
						result = 0;
						return result;
					}
				}
			}
			result = 605;
			return result;
		}
		/// <summary>
		/// Without a local path, fileExtension and mimeType are both removed. A name with no dot
		/// loses only fileExtension and keeps the existing mimeType.
		/// </summary>
		private void UpdateFileTypeFromLocalFile()
		{
			bool flag = this.localFile.k() != 0;
			if (!flag)
			{
				this.ahm.N("fileExtension");
				this.ahm.N("mimeType");
			}
			else
			{
				Fu fileName = new Fu();
				fileName.y(this.localFile.H());
				int index = fileName.kM('.');
				flag = (index != -1);
				if (flag)
				{
					fileName.c(0, index);
					fileName.y(this.localFile.H());
					fileName.D(index + 1);
					this.ahm.b("fileExtension", fileName.W(), true);
					// The whole name is compared after x() against upper-case suffixes, and
					// unmatched names get application/octet-stream. .XLS is tested before .XLSX,
					// but the ".XLS" suffix does not match "REPORT.XLSX", so the longer type still
					// wins.
					fileName.y(this.localFile.H());
					fileName.x();
					flag = fileName.e(".CSV");
					if (flag)
					{
						this.Oe("text/csv");
					}
					else
					{
						flag = fileName.e(".TSV");
						if (flag)
						{
							this.Oe("text/tab-separated-values");
						}
						else
						{
							flag = fileName.e(".TAB");
							if (flag)
							{
								this.Oe("text/tab-separated-values");
							}
							else
							{
								flag = fileName.e(".HTML");
								if (flag)
								{
									this.Oe("text/html");
								}
								else
								{
									flag = fileName.e(".HTM");
									if (flag)
									{
										this.Oe("text/html");
									}
									else
									{
										flag = fileName.e(".DOC");
										if (flag)
										{
											this.Oe("application/msword");
										}
										else
										{
											flag = fileName.e(".DOCX");
											if (flag)
											{
												this.Oe("application/vnd.openxmlformats-officedocument.wordprocessingml.document");
											}
											else
											{
												flag = fileName.e(".ODS");
												if (flag)
												{
													this.Oe("application/x-vnd.oasis.opendocument.spreadsheet");
												}
												else
												{
													flag = fileName.e(".ODT");
													if (flag)
													{
														this.Oe("application/vnd.oasis.opendocument.text");
													}
													else
													{
														flag = fileName.e(".RTF");
														if (flag)
														{
															this.Oe("application/rtf");
														}
														else
														{
															flag = fileName.e(".SXW");
															if (flag)
															{
																this.Oe("application/vnd.sun.xml.writer");
															}
															else
															{
																flag = fileName.e(".TXT");
																if (flag)
																{
																	this.Oe("text/plain");
																}
																else
																{
																	flag = fileName.e(".XLS");
																	if (flag)
																	{
																		this.Oe("application/vnd.ms-excel");
																	}
																	else
																	{
																		flag = fileName.e(".XLSX");
																		if (flag)
																		{
																			this.Oe("application/vnd.openxmlformats-officedocument.spreadsheetml.sheet");
																		}
																		else
																		{
																			flag = fileName.e(".PDF");
																			if (flag)
																			{
																				this.Oe("application/pdf");
																			}
																			else
																			{
																				flag = fileName.e(".PPT");
																				if (flag)
																				{
																					this.Oe("application/vnd.ms-powerpoint");
																				}
																				else
																				{
																					flag = fileName.e(".PPS");
																					if (flag)
																					{
																						this.Oe("application/vnd.ms-powerpoint");
																					}
																					else
																					{
																						flag = fileName.e(".PPTX");
																						if (flag)
																						{
																							this.Oe("application/vnd.openxmlformats-officedocument.presentationml.presentation");
																						}
																						else
																						{
																							flag = fileName.e(".WMF");
																							if (flag)
																							{
																								this.Oe("image/x-wmf");
																							}
																							else
																							{
																								flag = fileName.e(".PNG");
																								if (flag)
																								{
																									this.Oe("image/png");
																								}
																								else
																								{
																									flag = fileName.e(".GIF");
																									if (flag)
																									{
																										this.Oe("image/gif");
																									}
																									else
																									{
																										flag = fileName.e(".JPG");
																										if (flag)
																										{
																											this.Oe("image/jpeg");
																										}
																										else
																										{
																											flag = fileName.e(".JPEG");
																											if (flag)
																											{
																												this.Oe("image/jpeg");
																											}
																											else
																											{
																												flag = fileName.e(".BMP");
																												if (flag)
																												{
																													this.Oe("image/bmp");
																												}
																												else
																												{
																													this.Oe("application/octet-stream");
																												}
																											}
																										}
																									}
																								}
																							}
																						}
																					}
																				}
																			}
																		}
																	}
																}
															}
														}
													}
												}
											}
										}
									}
								}
							}
						}
					}
				}
				else
				{
					this.ahm.N("fileExtension");
				}
			}
		}
	}
}
