/*
 * Implements the storage operations against the Dropbox HTTP API. Every request starts from StI.G.
 * The most recent connection is kept in connector, so Bk can call l on it and yI can call j on it,
 * alongside the cancel tracker. Paths go through NormalizePath before they are placed in the JSON
 * arguments.
 */
using System;

namespace rxo220u
{
	internal sealed class Stt : SMQ, IX
	{
		private readonly Seh connection;
		private readonly SeV tracker;
		private ct connector;

		internal Stt(Seh conn, SeV cancelTracker)
		{
			connection = conn;
			tracker = cancelTracker;
		}

		public void Fr(SeS file)
		{
			SB req = StI.G(connection, true);
			req.q("Dropbox-API-Arg", "{\"path\": \"" + Sht.K(NormalizePath(file.S())) + "\"}");
			connector = new ct(req);
			// The download connector is kept in the field rather than closed here, so Bk and yI
			// act on it afterwards.
			connector.d((cl)tracker);
			connector.q();
		}

		public SIl Fv(SeS file)
		{
			SIl files = new StM().K(connection, file.S());
			return files;
		}

		public void Bk()
		{
			if (tracker != null)
				tracker.w();

			if (connector != null)
				connector.l();
		}

		public bool Fu(SeS file)
		{
			try
			{
				SB req = StI.G(connection, false);
				req.lx("https://api.dropboxapi.com/2/files/delete_v2");
				connector = new ct(req);
				connector.f("{\"path\": \"" + NormalizePath(file.S()) + "\"}");

				string response = new Sc().X(connector);
				if (!pO.YF(response))
				{
					cB parser = new cB();
					parser.b(true);
					parser.A(response);
					parser.V();
					
					// Deletion counts only when Sen.j accepts connector.C() and the response
					// contains a metadata id; any exception is logged and reported as false.
					return Sen.j(connector.C()) && parser.v("/json/metadata/id");
				}
			}
			catch (Exception e)
			{
				Sen.E(connection.R(), e);
			}

			return false;
		}

		public void NP(SeS fromFile, SeS toFile)
		{
			SB req = StI.G(connection, false);
			req.lx("https://api.dropboxapi.com/2/files/copy_v2");

			connector = new ct(req);
			// The target joins toFile's path and fromFile.G() with "/", so toFile acts as a
			// folder; NQ builds its target the same way.
			connector.f("{\"from_path\": \"" + NormalizePath(fromFile.S()) + "\",\"to_path\": \"" + NormalizePath(toFile.S() + "/" + fromFile.G()) + "\"}");
			connector.f();
		}

		public void NQ(SeS fromFile, SeS toFile)
		{
			SB req = StI.G(connection, false);
			req.lx("https://api.dropboxapi.com/2/files/move_v2");

			connector = new ct(req);
			connector.f("{\"from_path\": \"" + NormalizePath(fromFile.S()) + "\",\"to_path\": \"" + NormalizePath(toFile.S() + "/" + fromFile.G()) + "\"}");
			connector.f();
		}

		public void Ng(SeS file, cIZ reader)
		{
			int chunkSizeMB = pO.Qw(connection.K("ChunkSize"), pO.Qw(connection.U("ChunkSize"), 5));
			// Any ChunkSize other than -1 (5 by default) sends the upload through StX. -1 sends
			// the whole stream in one overwrite request.
			if (chunkSizeMB != -1)
			{
				new StX(connection).d(NormalizePath(file.S()), reader);
				return;
			}

			SB req = StI.G(connection, false);
			req.lx("https://content.dropboxapi.com/2/files/upload");
			req.dW("application/octet-stream");

			Wd args = new Wd();
			args.n(false);
			args.f("/json/path", NormalizePath(file.S()), Sk<WY>.B);
			args.f("/json/mode", "overwrite", Sk<WY>.B);

			req.q("Dropbox-API-Arg", args.ToString());

			connector = new ct(req);
			connector.w(pO.q(reader));
			connector.f();
		}
		
		public void yI()
		{
			if (tracker != null)
				tracker.O();

			if (connector != null)
				connector.j();
		}

		public static UA.Sec[] d()
		{
			UA.Sec[] types = new UA.Sec[1];
			types[0] = UA.Sec.Dropbox;
			return types;
		}
		
		private string NormalizePath(string path)
		{
			string local;

			// Null or empty paths are returned unchanged. Otherwise, matches of \/+ are replaced
			// with "/", a leading slash is added, and one trailing slash is dropped, so "docs/x/"
			// becomes "/docs/x".
			if (!pO.YF(path))
			{
				path = pO.fw(path, "\\/+", "/");
				if (!path.StartsWith("/"))
					path="/" + path;

				if (path.EndsWith("/"))
					path=cuZ.m(path, 0, path.Length - 1);
			}

			return local = path;
		}

	}
}
