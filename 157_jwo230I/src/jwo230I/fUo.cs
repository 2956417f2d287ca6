/*
 * Four sealed fUT subclasses that only pass the fUY context to the base constructor.
 */
namespace jwo230I {
	internal sealed class fUo : fUT {
		public fUo(fUY context) : base(context) {
		}
	}

	internal sealed class fUR : fUT {
		public fUR(fUY context) : base(context) {
		}
	}

	internal sealed class fUc : fUT {
		public fUc(fUY context) : base(context) {
		}
	}

	internal sealed class fUU : fUT {
		public fUU(fUY context) : base(context) {
		}
	}
}
