using System;
namespace reo200d {
	internal class gdB : gdd, Jd {
		/// <summary>
		/// Returns a the metadata for the Validate method.
		/// </summary>
		/// <returns>An XML string.</returns>
		public String nM() {
			String metadata = 
				"";
			return metadata;
		} // End of gdB.nM()

		/// <summary>
		/// Executes the Validate stored procedure.
		/// </summary>
		/// <param name="p_input">The set of input parameters passed into the stored procedure (name-value pairs).</param>
		public void nc(POk p_input) {
			if (kf.Pf(p_input.gZ("sslmode")) || kf.RK(p_input.gZ("sslmode"), "NONE")
				|| kf.RK(p_input.gZ("sslmode"), "IMPLICIT") || kf.RK(p_input.gZ("sslmode"), "EXPLICIT")
				|| kf.RK(p_input.gZ("sslmode"), "AUTO")) {
			}
			else {
				throw new Bx("sslmode should be set to one of these values: NONE,IMPLICIT,EXPLICIT,AUTO");
			}

			if (kf.Pf(p_input.gZ("firewall_type")) || kf.RK(p_input.gZ("firewall_type"), "NONE")
				|| kf.RK(p_input.gZ("firewall_type"), "TUNNEL") || kf.RK(p_input.gZ("firewall_type"), "SOCKS4")
				|| kf.RK(p_input.gZ("firewall_type"), "SOCKS5")) {
			}
			else {
				throw new Bx("firewall_type should be set to one of these values: NONE,TUNNEL,SOCKS4,SOCKS5");
			}

			if (kf.Pf(p_input.gZ("showlog")) || kf.RK(p_input.gZ("showlog"), "TRUE")
				|| kf.RK(p_input.gZ("showlog"), "FALSE")) {
			}
			else {
				throw new Bx("showlog should be set to one of these values: TRUE,FALSE");
			}

			if (kf.Pf(p_input.gZ("showsslstatus")) || kf.RK(p_input.gZ("showsslstatus"), "TRUE")
				|| kf.RK(p_input.gZ("showsslstatus"), "FALSE")) {
			}
			else {
				throw new Bx("showsslstatus should be set to one of these values: FALSE,TRUE");
			}
			
			if (kf.Pf(p_input.gZ("id")) == true) {
				throw new Bx("id is required.");
			}
				
			gdO jH = new gdO(p_input);
			jH.a();
			
			p_input.lU("success", "true");
			p_input.Rl();
		} // End of gdB.nc()

	} // End of class gdB
} // End of namespace reo200d
