using System;
using System.Windows.Forms;

namespace Rallerio.DiskImageExplorer
{
	static class Program
	{
		/// <summary>
		/// An image path given as the one argument is opened once the window shows.
		/// </summary>
		[STAThread]
		static void Main(string[] args)
		{
			Application.EnableVisualStyles();
			Application.SetCompatibleTextRenderingDefault(false);
			MainForm form = new MainForm();
			if (args.Length == 1)
			{
				form.Shown += delegate { form.OpenImage(args[0]); };
			}
			Application.Run(form);
		}
	}
}
