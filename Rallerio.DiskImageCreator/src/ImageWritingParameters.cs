/*
 * Builds a disk image from a real folder tree and writes it to a file, using settings held in a
 * plain parameter object. WriteImage creates a DiskImageWriter and loads the folder at RootPath as
 * the image root. It then either stamps one fixed DateTime on the volume and on every entry, or
 * gives the volume the current time and leaves each entry's time as loaded. Finally it applies the
 * volume identifier and the path-shortening flag and writes to Path. Failures of the listed I/O,
 * security and state kinds reach the caller wrapped in ImageWritingException; any other exception
 * passes through unchanged.
 */
using System;
using Rallerio.DiskImageLibrary;
using System.IO;
using System.Security;

namespace Rallerio.DiskImageCreator
{
    static class ImageWritingService
    {
        public static void WriteImage(ImageWritingParameters parameters)
        {
            try
            {
                // The using block disposes the writer even when building or writing throws, before
                // the catch below runs.
                using (DiskImageWriter writer = new DiskImageWriter())
                {
                    // The whole tree is loaded before any date override, so the recursive stamping
                    // below reaches every entry.
                    writer.DiskImage.Root = DiskImageDirectoryFactory.CreateFromRealDirectoryHierarchy(parameters.RootPath);
                    if (!parameters.UseOriginalDateTime)
                    {
                        // Override date and time of all files and directories.
                        writer.DiskImage.VolumeCreationDateTime = parameters.DateTime;
                        // Volume and entry times get the same value, so the whole image carries a
                        // single timestamp.
                        SetDateTimeRecursive(writer.DiskImage.Root, parameters.DateTime);
                    }
                    else
                    {
                        writer.DiskImage.VolumeCreationDateTime = DateTime.Now;
                    }
                    writer.DiskImage.VolumeIdentifier = parameters.VolumeIdentifier;
                    writer.ShortenLongPaths = parameters.ShortenLongPaths;
                    writer.WriteImage(parameters.Path, true);
                }
            }
            catch (Exception e)
            {
                // For a listed exception type this call throws the wrapper itself, so the rethrow
                // on the next line runs only for other types and keeps their original stack trace.
                HandleKnownExceptions(e);
                throw;
            }
        }

        private static void HandleKnownExceptions(Exception e)
        {
            // The checks use "is", so subclasses are wrapped too; for example,
            // PathTooLongException derives from IOException and ObjectDisposedException from
            // InvalidOperationException.
            if (e is SecurityException ||
                e is FileNotFoundException ||
                e is DirectoryNotFoundException ||
                e is IOException ||
                e is NotSupportedException ||
                e is UnauthorizedAccessException ||
                e is InvalidOperationException)
            {
                throw new ImageWritingException(e.Message, e);
            }
        }

        /// <summary>
        /// Depth-first walk that treats any child that is not a DiskImageFile as a directory. For
        /// example, a root holding one file and one subfolder with two files gets five assignments:
        /// the root, its file, the subfolder and the two files inside it.
        /// </summary>
        private static void SetDateTimeRecursive(DiskImageDirectory directory, DateTime dateTime)
        {
            directory.ModifiedDateTime = dateTime;
            for (int i = 0; i < directory.ChildCount; i++)
            {
                if (directory[i] is DiskImageFile)
                {
                    directory[i].ModifiedDateTime = dateTime;
                }
                else
                {
                    SetDateTimeRecursive((DiskImageDirectory)directory[i], dateTime);
                }
            }
        }
    }

    /// <summary>
    /// Settings with no validation of their own: Path and RootPath stay null until set, and
    /// DateTime is read only when UseOriginalDateTime is false.
    /// </summary>
    class ImageWritingParameters
    {
        private string path;
        private string rootPath;
        private string volumeIdentifier;
        private bool useOriginalDateTime;
        private DateTime dateTime;
        private bool shortenLongPaths;

        public ImageWritingParameters()
        {
        }

        public string Path
        {
            get
            {
                return path;
            }
            set
            {
                path = value;
            }
        }

        public string RootPath
        {
            get
            {
                return rootPath;
            }
            set
            {
                rootPath = value;
            }
        }

        public string VolumeIdentifier
        {
            get
            {
                return volumeIdentifier;
            }
            set
            {
                volumeIdentifier = value;
            }
        }

        public bool UseOriginalDateTime
        {
            get
            {
                return useOriginalDateTime;
            }
            set
            {
                useOriginalDateTime = value;
            }
        }

        public DateTime DateTime
        {
            get
            {
                return dateTime;
            }
            set
            {
                dateTime = value;
            }
        }

        public bool ShortenLongPaths
        {
            get
            {
                return shortenLongPaths;
            }
            set
            {
                shortenLongPaths = value;
            }
        }
    }
}
