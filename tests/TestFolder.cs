using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using Rallerio.DiskImageLibrary;
using Xunit;

namespace Rallerio.Tests
{
    /// <summary>
    /// A temporary folder for a test's source files and images, deleted afterwards.
    /// </summary>
    public sealed class TestFolder : IDisposable
    {
        public TestFolder()
        {
            Path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "rallerio-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path);
        }

        public string Path { get; private set; }

        /// <summary>
        /// Writes a file of the given length under the folder, creating its folders.
        /// </summary>
        public string AddFile(string relativePath, int length)
        {
            string fullPath = System.IO.Path.Combine(Path, relativePath);
            Directory.CreateDirectory(System.IO.Path.GetDirectoryName(fullPath));
            byte[] data = new byte[length];
            new Random(length).NextBytes(data);
            File.WriteAllBytes(fullPath, data);
            return fullPath;
        }

        /// <summary>
        /// The bytes of a file record's extent in an image.
        /// </summary>
        public static byte[] ReadExtent(string imagePath, Iso9660DirectoryRecord record)
        {
            using (FileStream stream = File.OpenRead(imagePath))
            {
                byte[] data = new byte[record.DataLength];
                stream.Position = (long)record.ExtentLocation * 2048;
                stream.Read(data, 0, data.Length);
                return data;
            }
        }

        /// <summary>
        /// Runs a program's Main as a user runs it, giving back what it printed.
        /// </summary>
        public static int RunProgram(Assembly program, out string output, params string[] args)
        {
            TextWriter console = Console.Out;
            StringWriter writer = new StringWriter();
            Console.SetOut(writer);
            try
            {
                return (int)program.EntryPoint.Invoke(null, new object[] { args });
            }
            finally
            {
                Console.SetOut(console);
                output = writer.ToString();
            }
        }

        /// <summary>
        /// Writes an image of the folder's "source" with Debian's genisoimage.
        /// </summary>
        public void RunGenisoimage(string options, string imagePath)
        {
            ProcessStartInfo start = new ProcessStartInfo("genisoimage",
                "-quiet " + options + " -o \"" + imagePath + "\" \"" + System.IO.Path.Combine(Path, "source") + "\"");
            start.UseShellExecute = false;
            using (Process genisoimage = Process.Start(start))
            {
                genisoimage.WaitForExit();
                Assert.Equal(0, genisoimage.ExitCode);
            }
        }

        public void Dispose()
        {
            Directory.Delete(Path, true);
        }
    }
}
