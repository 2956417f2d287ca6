/*
 * Fills a qFi client, created without a callback, slot by slot from the name, description,
 * ownerlogin, defaultlogin and ownertype lists. G is called once per name entry, S then sends the
 * slots, and slot 0's values are reported.
 */
using System;
using System.Security.Cryptography.X509Certificates;

namespace rso200w {
	internal class tyX : vq {
		private qFi client;
		private ipA context;
		public void qn(ipA input) {
			context = input;
			client = new qFi();
			tst.U(input, client);

			if (BW.U()) {
				BW.KF(input, null);
				client.bf("UsePlatformHTTPClient=true");
			}
			tst.AG("name", input);
			try {
				int index;
				for (index = 0; index < input.hM("name"); index++) {
					client.G();
					if (input.hM("name") > index) {
						client.w(index, input.Ay("name", index));
					}
					if (input.hM("description") > index) {
						client.O(index, input.Ay("description", index));
					}
					if (input.hM("ownerlogin") > index) {
						client.r(index, input.Ay("ownerlogin", index));
					}
					if (input.hM("defaultlogin") > index) {
						client.J(index, input.Ay("defaultlogin", index));
					}
					if (input.hM("ownertype") > index) {
						// The ownertype test lowercases first, so "User" or "USER" gives 0, and
						// any other text, such as "Group", gives 1.
						if (input.Ay("ownertype", index).ToLower().Equals("user")) {
							client.i(index, 0);
						} else {
							client.i(index, 1);
						}
					}
				}
				client.S();
			} catch (qFA ex) {
				tst.U(input, client, ex);
				tst.AQ(input, ex);
			}
            // These outputs follow the try, so they also run after a caught qFA unless tst.AQ
            // throws.
            input.AF("defaultlogin", client.Y(0));
			input.AF("description", client.i(0));
			input.AF("name", client.p(0) ?? "");
			input.AF("ownerlogin", client.Q(0));
			// Slot 0's type maps back the same way: 0 is reported as User, and any other value as
			// Group.
			if (client.m(0) == 0) {
				input.AF("ownertype", "User");
			} else {
				input.AF("ownertype", "Group");
			}
			input.Wz();
			tst.H(input, client);
		}
		public string IE() {
			string result = "";
			return result;
		}
	}
}
