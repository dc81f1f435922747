using System;
using System.Windows.Forms;
using MichyPrima.ManilaDotNetSDK;
using Microsoft.WindowsMobile.PocketOutlook;
using ManilaBirthday.Properties;

namespace ManilaBirthday
{
	static class Program
	{
		/// <summary>
		/// The main entry point for the application.
		/// </summary>
		[MTAThread]
		static void Main()
		{
			// Runs the message loop until the main form closes; the form loads its contacts
			// itself.
			System.Windows.Forms.Application.Run(new frmManilaBirthday());
		}
	}
}
