/*
 * Entry point: with no arguments it runs the window; with arguments it works as a console tool. It
 * reads switches into ImageWritingParameters, requires -o and -i, and calls
 * ImageWritingService.WriteImage. It returns 0 on success, -1 for bad arguments or a wrapped
 * image-writing failure, and -2 for any other exception.
 */
using System;
using System.Globalization;
using System.Windows.Forms;

namespace Rallerio.DiskImageCreator
{
    static class Program
    {
        [STAThread]
        static int Main(string[] args)
        {
            if (args.Length == 0)
            {
                Application.EnableVisualStyles();
                Application.SetCompatibleTextRenderingDefault(false);
                Application.Run(new MainForm());
                return 0;
            }
            else
            {
                ImageWritingParameters parameters = new ImageWritingParameters();
                // Console defaults: empty volume label, original file times and no path shortening
                // unless a switch changes them.
                parameters.VolumeIdentifier = string.Empty;
                parameters.UseOriginalDateTime = true;
                parameters.ShortenLongPaths = false;
                // Value switches consume the next argument with i++. A value switch given last
                // fails its bounds check and falls through to "Invalid parameter". Matching is
                // exact and case-sensitive, and a repeated switch overrides the earlier one.
                for (int i = 0; i < args.Length; i++)
                {
                    if (args[i].Equals("-o") && i + 1 < args.Length)
                    {
                        parameters.Path = args[i + 1];
                        i++;
                    }
                    else if (args[i].Equals("-i") && i + 1 < args.Length)
                    {
                        parameters.RootPath = args[i + 1];
                        i++;
                    }
                    else if (args[i].Equals("-v") && i + 1 < args.Length)
                    {
                        parameters.VolumeIdentifier = args[i + 1];
                        i++;
                    }
                    else if (args[i].Equals("-s"))
                    {
                        parameters.ShortenLongPaths = true;
                    }
                    else if (args[i].Equals("-d") && i + 1 < args.Length)
                    {
                        DateTime dateTime;
                        // Same culture and styles as the window's date box, so a date accepted
                        // there is accepted here.
                        if (DateTime.TryParse(args[i + 1], CultureInfo.CurrentCulture.DateTimeFormat,
                            DateTimeStyles.AllowInnerWhite | DateTimeStyles.AllowLeadingWhite | DateTimeStyles.AllowTrailingWhite
                            | DateTimeStyles.AssumeLocal, out dateTime))
                        {
                            parameters.UseOriginalDateTime = false;
                            parameters.DateTime = dateTime;
                            i++;
                        }
                        else
                        {
                            Console.WriteLine("Invalid date/time specified.");
                            return -1;
                        }
                    }
                    else
                    {
                        Console.WriteLine("Invalid parameter: " + args[i]);
                        return -1;
                    }
                }

                // -v, -s and -d are optional; only the output file and source folder are required.
                if (parameters.Path == null || parameters.RootPath == null)
                {
                    Console.WriteLine("Image file name and source directory path must be specified.");
                    return -1;
                }

                try
                {
                    ImageWritingService.WriteImage(parameters);
                    Console.WriteLine("Disk image created successfully.");
                    return 0;
                }
                catch (ImageWritingException e)
                {
                    Console.WriteLine("Disk image creation failed.");
                    Console.WriteLine(e.Message);
                    return -1;
                }
                catch (Exception e)
                {
                    Console.WriteLine("Internal error:");
                    Console.WriteLine(e.Message);
                    return -2;
                }
            }
        }
    }
}
