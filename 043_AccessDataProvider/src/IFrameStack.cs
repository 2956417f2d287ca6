/*
 * Stacks frame lines by id, tracks a current frame set, and looks up, removes or clears frames.
 */
namespace AccessDataProvider {
    internal interface IFrameStack {
        void Push(int id, string[] lines);
        IStackFrames GetCurrent();
        void SetCurrent(IStackFrames frames);
        IStackTrace GetFrame(int index);
        void Remove(IStackFrames frames);
        void Clear();
    }
}
