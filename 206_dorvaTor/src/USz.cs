namespace dorvaTor 
{
/// <summary>
/// Prefixes each lone toescape character with escapewith.
/// </summary>
internal class USz : Unr, Al {
	public string YB() {
		string instruction = "<rsb:info title='[rss:attr | escapecharacter(toescape, escapewith)]' desc='Escapes toescape with escapewith.'><ns prefix=HTML             name=http://www.melmetro.com/formatters/html /><input name='toescape' desc='The character to escape.' required='true' /><input name='escapewith' desc='The character to escape the character.' required='true' /><output desc='The escaped string.'/></rsb:info>";
		return instruction;
	}
	
	public override string Ge(string value, string[] args) {
		
		if (args.Length < 2) {
			throw new UgQ(Uni.fM(this), "You passed an incorrect number of arguments to " + Uni.fM(this));
		}

		if (!(args[0].Length > 0 && args[1].Length > 0)) {
			throw new UgQ(Uni.fM(this), "You passed incorrect arguments to " + Uni.fM(this));
		}

		string retvalue = "";

		char toescape  = args[0][0];
		char escapewith   = args[1][0];

		// A doubled toescape is treated as already escaped and the pair is skipped. One copy is
		// written, or both when escapewith is toescape, so "a''b" with ' and ' stays "a''b".
		for (int i = 0; i < value.Length; i++) {
			//our char?
			if (value[i] == toescape) {
				//is there another one?
				if (i+1 < value.Length) {
					//is the next one ours?
					if (value[i+1] != toescape) {
						retvalue += escapewith;
						retvalue += value[i];
					} else {
						retvalue += value[i];
						if (escapewith == toescape) {
							retvalue += value[i+1];
						}
						i++;
					}
				} else {
					retvalue += escapewith;
					retvalue += value[i];
				}
			} else {
				retvalue += value[i];
			}
		}


		
		return retvalue;
	}
}
}
