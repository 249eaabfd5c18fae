using System;
using System.Security;
using System.IO;

using NAnt.Core;

using Rallerio.DiskImageLibrary;

namespace Rallerio.NAntTasks
{
    /// <summary>
    /// Contains useful methods for dealing with exceptions.
    /// </summary>
    internal static class ExceptionUtil
    {
        /// <summary>
        /// Given an exception that was caused by known issues, raise a BuildException that will
        /// safely halt execution of Nant. Sometimes, when an unknown expection is thrown
        /// Nant cannot finish execution because it tries to further extrapolate the exception
        /// and throws an exception on that exception.
        /// </summary>
        /// <param name="e">Exception type.</param>
        public static void HandleKnownExceptions(Exception e) {
            // IOException already covers FileNotFoundException and DirectoryNotFoundException, and
            // InvalidOperationException covers more than image errors. Any type not listed returns
            // normally so the caller can rethrow it.
            if (e is SecurityException || e is FileNotFoundException || e is DirectoryNotFoundException ||
                e is IOException || e is NotSupportedException || e is UnauthorizedAccessException ||
                e is InvalidOperationException || e is InvalidDiskImageException)
            {
                // Dump this NAnt error, replacing it with the message
                // and stacktrace.
                throw new BuildException(e.Message, e);
            }
        }
    }
}
