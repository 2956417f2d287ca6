/*
 * Base for a block that stands alone: it returns no block text, reports int.MaxValue as both
 * lengths, allocates to an array holding only itself, and stays non-composite because SetComposite
 * ignores its argument.
 */
using System;

namespace SelneVio.Twitter {

internal abstract class SingleBlock : BlockBase, IBlockSource, Blocklist, IBlockSizing, IBlockContainer {

    protected SingleBlock (
        String sName,
        Blocklist NestForm
        ) : base(sName, NestForm) {
    }

    public override
    String GetBlock() {
        return null;
    }

    public override
    int Length() {
        return int.MaxValue;
    }


    public override
    int GetLength() {
        return int.MaxValue;
    }


    public override
    Blocklist[] Allocate() {
        // The one-element array holds this same instance.
        return new Blocklist[] { this };
    }

    public virtual
    bool IsComposite() {
        return false;
    }

    /// <summary>
    /// The empty body leaves IsComposite false unless a subclass overrides both.
    /// </summary>
    public virtual
    void SetComposite(
        bool composite) {
    }
}

}
