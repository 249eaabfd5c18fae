namespace Rallerio.DiskImageLibrary
{
	/// <summary>
	/// The type byte that starts each volume descriptor.
	/// </summary>
	public enum DescriptorType : byte
	{
		BootRecord = 0,
		PrimaryVolumeDescriptor = 1,
		SupplementaryVolumeDescriptor = 2,
		PartitionDescriptor = 3,
		VolumeDescriptorSetTerminator = 255
	}
}
