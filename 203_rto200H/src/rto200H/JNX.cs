using System;
using rtm032f;
namespace rto200H
{
/// <summary>
/// Posts a status update. UpdateStatus builds parameters from the text, reply id, coordinates,
/// place and flags. It then gathers media ids one of two ways: MediaFilePath#n inputs are uploaded
/// through JKE and the ids it returns are used, or MediaId#n inputs are taken as given. The ids are
/// joined with commas into media_ids, and p parses the POST reply.
/// </summary>
internal class JNX : JJi, TK
{
		public virtual string PG()
		{
			string result = "";
			return result;
		}

		public virtual void PY(drp context)
		{
			this.C = context;

			try
			{
				this.UpdateStatus(this.C.dB());
			}
			catch(Exception ex)
			{
				throw new oS(oA.ah(ex));
			}
		}

		private void UpdateStatus(dYB results)
		{
			base.c();

			bool displayCoordinates;
			bool trimUser;
			this.w("text");
			trimUser = oA.PP(this.C.Ak("trim_user"), false);
			displayCoordinates = oA.PP(this.x("display_coordinates"), false);
			string url = "https://api.twitter.com/1.1/statuses/update.json";
			dBA parameters = new dBA();
			parameters.x("status", this.x("text"));
			string replyToId = this.x("in_reply_to_status_id");

			if(false == oA.GK(replyToId))
			{
				parameters.x("in_reply_to_status_id", replyToId);
			}

			// lat and long come from C.Ak, not from x like the other inputs.
			string latitude = this.C.Ak("lat");

			if(false == oA.GK(latitude))
			{
				parameters.x("lat", latitude);
			}

			string longitude = this.C.Ak("long");

			if(false == oA.GK(longitude))
			{
				parameters.x("long", longitude);
			}

			string placeId = this.x("place_id");

			if(false == oA.GK(placeId))
			{
				parameters.x("place_id", placeId);
			}

			if(true == displayCoordinates)
			{
				// Convert.ToString on a true bool gives "True", so that capitalized text is sent.
				parameters.x("display_coordinates", Convert.ToString(displayCoordinates));
			}

			if(true == trimUser)
			{
				parameters.x("trim_user", Convert.ToString(trimUser));
			}

			string mediaIds = "";

			int index;

			// File paths take precedence. The MediaId inputs are looked at only when oA.GK returns
			// true for MediaFilePath#1.
			if(false == oA.GK(this.x("MediaFilePath#1")))
			{
				this.CollectIndexed("MediaFilePath");
				oA.Cu(this.C.dB(), this.C.dY(), false);
				// Only the first returned row is read. Its MediaId column gives the count, and
				// MediaId#1, MediaId#2 and so on give the ids.
				dYB[] uploads = this.C.Bd((TK) new JKE(), this.C.dY(), null);

				for(index = 1; index <= (uploads[0].IY("MediaId")); index++)
				{
					if(false == oA.GK(mediaIds))
					{
						mediaIds = mediaIds + ",";
					}

					mediaIds = mediaIds + uploads[0].IB("MediaId#" + Convert.ToString(index));
				}
			}
			else
			{
				if(false == oA.GK(this.x("MediaId#1")))
				{
					// A MediaId#5 value for which oA.GK is false raises the limit error, so at
					// most four numbered ids get through.
					if(true == oA.GK(this.x("MediaId#5")))
					{
						this.CollectIndexed("MediaId");
						int position;

						for(position = 0; position < (this.C.Ad("MediaId")); position++)
						{
							string mediaId = this.C.TH("MediaId", position);

							if(false == oA.GK(mediaIds))
							{
								mediaIds = mediaIds + ",";
							}

							// Example: MediaId#1 = 11 and MediaId#2 = 22 give media_ids "11,22".
							mediaIds = mediaIds + mediaId;
						}
					}
					else
					{
						throw JNA.s("500", "You may include up to 4 photos or 1 animated GIF or 1 video in a Tweet!");
					}
				}
			}

			if((mediaIds != null) && (false == mediaIds.Equals("")))
			{
				parameters.x("media_ids", mediaIds);
			}

			JW writer = new JW(results);
			dh response = new dh(writer);
			string body = this.W(response, writer, results, "POST", url, parameters, null);
			this.p(body, "/json", response.K());
		}

		/// <summary>
		/// Walks name#1, name#2 and onward, storing each value under name at index minus one. It
		/// stops at the first key that oA.GK returns true for, so with #2 in that state, #3 is
		/// never read.
		/// </summary>
		private void CollectIndexed(string name)
		{
			int index = 1;

			for(; (true); index++)
			{
				string key = name + ("#" + Convert.ToString(index));
				string value = this.x(key);

				if(false == oA.GK(value))
				{
					this.C.BM(name, value, (index - 1));
				}
				else
				{
					break;
				}
			}
		}
}


}
