using System;
using System.Runtime.Serialization;

namespace Rallerio.DiskImageCreator
{
    /// <summary>
    /// Class representing an exception while writing the Rallerio disk image
    /// </summary>
    [Serializable()]
    public class ImageWritingException : Exception
    {
        public ImageWritingException() : base() { }
        public ImageWritingException(string message) : base(message) { }
        public ImageWritingException(string message, Exception innerException) : base(message, innerException) { }

        /// <summary>
        /// The serialization runtime calls this to rebuild the exception; without it, deserializing
        /// across application boundaries fails.
        /// </summary>
        protected ImageWritingException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
