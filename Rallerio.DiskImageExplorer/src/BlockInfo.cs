/*
 * Plain data describing one block of a disk image: its role, whether it starts a run of blocks,
 * and display text.
 */
namespace Rallerio.DiskImageExplorer
{
    public struct BlockInfo
    {
        public BlockType Type;
        public bool FirstBlockInSequence;
        public string Description;
    }

    public enum BlockType
    {
        Unknown = 0x0,
        SystemArea,
        VolumeDescriptor,
        DirectoryExtent,
        FileExtent,
        PathTable
    }
}
