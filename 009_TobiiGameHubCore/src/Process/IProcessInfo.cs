/*
 * Describes one process by id, name, full path and bitness. Unknown is 0, so a default
 * ProcessBitness reads as Unknown.
 */
namespace Tobii.GameHub.Core.Process
{
    public enum ProcessBitness
    {
        Unknown = 0,
        X86 = 1,
        X64 = 2,
    }

    public interface IProcessInfo
    {
        int Id { get; }

        string Name { get; }

        string FullPath { get; }

        ProcessBitness Bitness { get; }

        void Refresh();
    }
}
