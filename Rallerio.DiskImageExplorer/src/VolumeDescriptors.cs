/*
 * Reads the volume descriptor sectors from a disk image reader and turns each into a titled entry,
 * keyed by its type byte and a running sector number. Primary and Joliet descriptors are parsed
 * through the image library and their fields stored as strings in a details dictionary; other
 * types keep only a title with empty details. Load replaces the whole list and then raises
 * Changed, after which a view can read Names and ask GetDetails for any of those names. Numbers
 * and dates are formatted with the invariant culture, so the text does not depend on the machine's
 * locale.
 */
namespace Rallerio.DiskImageExplorer
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;

    using Rallerio.DiskImageLibrary;

    public class VolumeDescriptors
    {
        public VolumeDescriptors()
        {
        }

        /// <summary>
        /// Builds a new list on each read, in the order Load found the descriptors; changing it
        /// does not touch the stored entries.
        /// </summary>
        public IList<string> Names
        {
            get
            {
                List<string> names = new List<string>();
                foreach (DescriptorInfo descriptor in descriptors)
                {
                    names.Add(descriptor.Name);
                }
                return names;
            }
        }

        /// <summary>
        /// Raised once at the end of each Load that completes.
        /// </summary>
        public event EventHandler Changed;

        /// <summary>
        /// The list is replaced before any sector is read, so if the reader or a parser throws, the
        /// entries added so far stay and Changed is not raised.
        /// </summary>
        public void Load(DiskImageReader reader)
        {
            descriptors = new List<DescriptorInfo>();

            // The counter rises by one per sector and appears in brackets in each title, so the
            // first three read [16], [17], [18]; ISO 9660 places its first volume descriptor at
            // sector 16. Because it is part of every title, the names stay distinct, which
            // GetDetails relies on.
            int i = 16;
            foreach (byte[] sector in reader.VolumeDescriptors)
            {
                // The first byte of each sector is its descriptor type code.
                switch (sector[0])
                {
                    case (byte) DescriptorType.BootRecord:
                        string bootTitle = string.Format(
                            CultureInfo.InvariantCulture,
                            "Boot record [{0}]",
                            i);
                        descriptors.Add(new DescriptorInfo(bootTitle));
                        break;

                    case (byte) DescriptorType.PrimaryVolumeDescriptor:
                        string primaryTitle = string.Format(
                            CultureInfo.InvariantCulture,
                            "Primary [{0}]",
                            i);
                        descriptors.Add(PrimaryDescriptorInfo(primaryTitle, sector));
                        break;

                    case (byte) DescriptorType.SupplementaryVolumeDescriptor:
                        // Supplementary descriptors split in two: those the library's Joliet test
                        // accepts are parsed in full, and the rest get a title only.
                        if (JolietVolumeDescriptor.StartingAt(sector, 0))
                        {
                            string jolietTitle = string.Format(
                                CultureInfo.InvariantCulture,
                                "Joliet [{0}]",
                                i);
                            descriptors.Add(JolietDescriptorInfo(jolietTitle, sector));
                        }
                        else
                        {
                            string supplementaryTitle = string.Format(
                                CultureInfo.InvariantCulture,
                                "Supplementary [{0}]",
                                i);
                            descriptors.Add(new DescriptorInfo(supplementaryTitle));
                        }
                        break;

                    case (byte) DescriptorType.PartitionDescriptor:
                        string partitionTitle = string.Format(
                            CultureInfo.InvariantCulture,
                            "Partition [{0}]",
                            i);
                        descriptors.Add(new DescriptorInfo(partitionTitle));
                        break;

                    case (byte) DescriptorType.VolumeDescriptorSetTerminator:
                        string terminatorTitle = string.Format(
                            CultureInfo.InvariantCulture,
                            "Terminator [{0}]",
                            i);
                        descriptors.Add(new DescriptorInfo(terminatorTitle));
                        break;

                    // Any type code not listed above is kept with its raw value in the title, e.g.
                    // type 7 in the fifth sector gives "Unknown (type 7) [20]".
                    default:
                        string unknownTitle = string.Format(
                            CultureInfo.InvariantCulture,
                            "Unknown (type {0}) [{1}]",
                            sector[0],
                            i);
                        descriptors.Add(new DescriptorInfo(unknownTitle));
                        break;
                }
                i++;
            }

            // Listeners are told only after the whole set has been read, so they always see a
            // finished list.
            OnChanged();
        }

        /// <summary>
        /// Names are matched with case-sensitive ordinal comparison and the first match wins. The
        /// dictionary returned is the stored one, not a copy, so a caller's edits show in later
        /// calls until the next Load. Entries without parsed fields return an empty dictionary.
        /// </summary>
        public IDictionary<string, string> GetDetails(string descriptorName)
        {
            foreach (DescriptorInfo descriptor in descriptors)
            {
                if (descriptor.Name.Equals(descriptorName))
                {
                    return descriptor.Details;
                }
            }
            // A name from before the latest Load, or any text not in Names, ends here.
            throw new ArgumentException("Descriptor not found", "descriptorName");
        }

        /// <summary>
        /// Raises Changed only when at least one handler is attached; the sender is this object and
        /// the arguments are empty.
        /// </summary>
        private void OnChanged()
        {
            if (Changed != null)
            {
                Changed(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Parses the sector from offset 0 and copies every field into the details under a fixed
        /// key. Text fields go in as they are, numbers via invariant ToString, and nested root
        /// directory fields take a "RootDirectoryRecord." prefix. Each key is added once, so Add
        /// never meets a duplicate.
        /// </summary>
        private static DescriptorInfo PrimaryDescriptorInfo(string name, byte[] sector)
        {
            Iso9660PrimaryVolumeDescriptor descriptor =
                Iso9660PrimaryVolumeDescriptor.ReadFromBuffer(sector, 0);
            DescriptorInfo info = new DescriptorInfo(name);
            info.Details.Add("SystemIdentifier", descriptor.SystemIdentifier);
            info.Details.Add("VolumeIdentifier", descriptor.VolumeIdentifier);
            // Invariant formatting keeps digits free of locale group separators, so the same image
            // gives the same text on any machine.
            info.Details.Add("VolumeSpaceSize", descriptor.VolumeSpaceSize.ToString(CultureInfo.InvariantCulture));
            info.Details.Add("VolumeSetSize", descriptor.VolumeSetSize.ToString(CultureInfo.InvariantCulture));
            info.Details.Add("VolumeSequenceNumber", descriptor.VolumeSequenceNumber.ToString(CultureInfo.InvariantCulture));
            info.Details.Add("LogicalBlockSize", descriptor.LogicalBlockSize.ToString(CultureInfo.InvariantCulture));
            info.Details.Add("PathTableSize", descriptor.PathTableSize.ToString(CultureInfo.InvariantCulture));
            info.Details.Add("TypeLPathTableLocation", descriptor.TypeLPathTableLocation.ToString(CultureInfo.InvariantCulture));
            info.Details.Add("OptionalTypeLPathTableLocation", descriptor.OptionalTypeLPathTableLocation.ToString(CultureInfo.InvariantCulture));
            info.Details.Add("TypeMPathTableLocation", descriptor.TypeMPathTableLocation.ToString(CultureInfo.InvariantCulture));
            info.Details.Add("OptionalTypeMPathTableLocation", descriptor.OptionalTypeMPathTableLocation.ToString(CultureInfo.InvariantCulture));
            info.Details.Add("RootDirectoryRecord.RecordLength", descriptor.RootDirectoryRecord.RecordLength.ToString(CultureInfo.InvariantCulture));
            info.Details.Add("RootDirectoryRecord.ExtendedAttributeRecordLength", descriptor.RootDirectoryRecord.ExtendedAttributeRecordLength.ToString(CultureInfo.InvariantCulture));
            info.Details.Add("RootDirectoryRecord.ExtentLocation", descriptor.RootDirectoryRecord.ExtentLocation.ToString(CultureInfo.InvariantCulture));
            info.Details.Add("RootDirectoryRecord.DataLength", descriptor.RootDirectoryRecord.DataLength.ToString(CultureInfo.InvariantCulture));
            // The "r" format writes the RFC 1123 pattern with fixed English day and month names,
            // whatever the current culture.
            info.Details.Add("RootDirectoryRecord.RecordingDateTime", string.Format(CultureInfo.InvariantCulture, "{0:r}", descriptor.RootDirectoryRecord.RecordingDateTime));
            info.Details.Add("RootDirectoryRecord.Flags", descriptor.RootDirectoryRecord.Flags.ToString(CultureInfo.InvariantCulture));
            info.Details.Add("RootDirectoryRecord.VolumeSequenceNumber", descriptor.RootDirectoryRecord.VolumeSequenceNumber.ToString(CultureInfo.InvariantCulture));
            info.Details.Add("RootDirectoryRecord.Identifier", descriptor.RootDirectoryRecord.Identifier);
            info.Details.Add("VolumeSetIdentifier", descriptor.VolumeSetIdentifier);
            info.Details.Add("PublisherIdentifier", descriptor.PublisherIdentifier);
            info.Details.Add("DataPreparerIdentifier", descriptor.DataPreparerIdentifier);
            info.Details.Add("ApplicationIdentifier", descriptor.ApplicationIdentifier);
            info.Details.Add("CopyrightFileIdentifier", descriptor.CopyrightFileIdentifier);
            info.Details.Add("AbstractFileIdentifier", descriptor.AbstractFileIdentifier);
            info.Details.Add("BibliographicFileIdentifier", descriptor.BibliographicFileIdentifier);
            info.Details.Add("VolumeCreationDateTime", string.Format(CultureInfo.InvariantCulture, "{0:r}", descriptor.VolumeCreationDateTime));
            info.Details.Add("VolumeModificationDateTime", string.Format(CultureInfo.InvariantCulture, "{0:r}", descriptor.VolumeModificationDateTime));
            info.Details.Add("VolumeExpirationDateTime", string.Format(CultureInfo.InvariantCulture, "{0:r}", descriptor.VolumeExpirationDateTime));
            info.Details.Add("VolumeEffectiveDateTime", string.Format(CultureInfo.InvariantCulture, "{0:r}", descriptor.VolumeEffectiveDateTime));
            return info;
        }

        /// <summary>
        /// Fills the same keys as PrimaryDescriptorInfo, read through the Joliet descriptor type,
        /// and adds one more key, EscapeSequences, so the two views can be compared entry by entry.
        /// </summary>
        private static DescriptorInfo JolietDescriptorInfo(string name, byte[] sector)
        {
            JolietVolumeDescriptor descriptor =
                JolietVolumeDescriptor.ReadFromBuffer(sector, 0);
            DescriptorInfo info = new DescriptorInfo(name);
            info.Details.Add("SystemIdentifier", descriptor.SystemIdentifier);
            info.Details.Add("VolumeIdentifier", descriptor.VolumeIdentifier);
            info.Details.Add("VolumeSpaceSize", descriptor.VolumeSpaceSize.ToString(CultureInfo.InvariantCulture));
            info.Details.Add("VolumeSetSize", descriptor.VolumeSetSize.ToString(CultureInfo.InvariantCulture));
            info.Details.Add("VolumeSequenceNumber", descriptor.VolumeSequenceNumber.ToString(CultureInfo.InvariantCulture));
            info.Details.Add("LogicalBlockSize", descriptor.LogicalBlockSize.ToString(CultureInfo.InvariantCulture));
            info.Details.Add("PathTableSize", descriptor.PathTableSize.ToString(CultureInfo.InvariantCulture));
            info.Details.Add("TypeLPathTableLocation", descriptor.TypeLPathTableLocation.ToString(CultureInfo.InvariantCulture));
            info.Details.Add("OptionalTypeLPathTableLocation", descriptor.OptionalTypeLPathTableLocation.ToString(CultureInfo.InvariantCulture));
            info.Details.Add("TypeMPathTableLocation", descriptor.TypeMPathTableLocation.ToString(CultureInfo.InvariantCulture));
            info.Details.Add("OptionalTypeMPathTableLocation", descriptor.OptionalTypeMPathTableLocation.ToString(CultureInfo.InvariantCulture));
            info.Details.Add("RootDirectoryRecord.RecordLength", descriptor.RootDirectoryRecord.RecordLength.ToString(CultureInfo.InvariantCulture));
            info.Details.Add("RootDirectoryRecord.ExtendedAttributeRecordLength", descriptor.RootDirectoryRecord.ExtendedAttributeRecordLength.ToString(CultureInfo.InvariantCulture));
            info.Details.Add("RootDirectoryRecord.ExtentLocation", descriptor.RootDirectoryRecord.ExtentLocation.ToString(CultureInfo.InvariantCulture));
            info.Details.Add("RootDirectoryRecord.DataLength", descriptor.RootDirectoryRecord.DataLength.ToString(CultureInfo.InvariantCulture));
            info.Details.Add("RootDirectoryRecord.RecordingDateTime", string.Format(CultureInfo.InvariantCulture, "{0:r}", descriptor.RootDirectoryRecord.RecordingDateTime));
            info.Details.Add("RootDirectoryRecord.Flags", descriptor.RootDirectoryRecord.Flags.ToString(CultureInfo.InvariantCulture));
            info.Details.Add("RootDirectoryRecord.VolumeSequenceNumber", descriptor.RootDirectoryRecord.VolumeSequenceNumber.ToString(CultureInfo.InvariantCulture));
            info.Details.Add("RootDirectoryRecord.Identifier", descriptor.RootDirectoryRecord.Identifier);
            info.Details.Add("VolumeSetIdentifier", descriptor.VolumeSetIdentifier);
            info.Details.Add("PublisherIdentifier", descriptor.PublisherIdentifier);
            info.Details.Add("DataPreparerIdentifier", descriptor.DataPreparerIdentifier);
            info.Details.Add("ApplicationIdentifier", descriptor.ApplicationIdentifier);
            info.Details.Add("CopyrightFileIdentifier", descriptor.CopyrightFileIdentifier);
            info.Details.Add("AbstractFileIdentifier", descriptor.AbstractFileIdentifier);
            info.Details.Add("BibliographicFileIdentifier", descriptor.BibliographicFileIdentifier);
            info.Details.Add("VolumeCreationDateTime", string.Format(CultureInfo.InvariantCulture, "{0:r}", descriptor.VolumeCreationDateTime));
            info.Details.Add("VolumeModificationDateTime", string.Format(CultureInfo.InvariantCulture, "{0:r}", descriptor.VolumeModificationDateTime));
            info.Details.Add("VolumeExpirationDateTime", string.Format(CultureInfo.InvariantCulture, "{0:r}", descriptor.VolumeExpirationDateTime));
            info.Details.Add("VolumeEffectiveDateTime", string.Format(CultureInfo.InvariantCulture, "{0:r}", descriptor.VolumeEffectiveDateTime));
            // The escape sequence bytes are shown as hex text rather than decoded.
            info.Details.Add("EscapeSequences", HexArrayString(descriptor.EscapeSequences));
            return info;
        }

        /// <summary>
        /// Joins the bytes as lowercase hex without padding, separated by single spaces: {0x0A,
        /// 0xFF} gives "a ff". An empty array gives an empty string.
        /// </summary>
        private static string HexArrayString(byte[] bytes)
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            for (int j = 0; j < bytes.Length; j++)
            {
                // The separator goes before every value except the first, so there is no leading
                // or trailing space.
                if (sb.Length > 0)
                {
                    sb.Append(' ');
                }
                // The "x" format gives no leading zero, so one-digit values stay one character
                // wide.
                sb.Append(string.Format(CultureInfo.InvariantCulture, "{0:x}", bytes[j]));
            }
            return sb.ToString();
        }

        /// <summary>
        /// Starts empty so Names and GetDetails work before any Load; Load swaps in a new list
        /// rather than clearing this one.
        /// </summary>
        private List<DescriptorInfo> descriptors = new List<DescriptorInfo>();

        /// <summary>
        /// Pairs a title with its field dictionary; the name is fixed at construction, while the
        /// dictionary is filled by the builder methods after it is created.
        /// </summary>
        private class DescriptorInfo
        {
            private string name;
            private Dictionary<string, string> details;

            public DescriptorInfo(string name)
            {
                this.name = name;
                // Every entry gets its own empty dictionary, so types with no parsed fields still
                // return a usable, empty set of details.
                this.details = new Dictionary<string, string>();
            }

            public string Name
            {
                get
                {
                    return name;
                }
            }

            public IDictionary<string, string> Details
            {
                get
                {
                    return details;
                }
            }
        }
    }
}
