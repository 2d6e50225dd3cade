using System;
using System.Windows;

namespace MitaLor.ZenroTo
{
	/// <summary>
	/// The program's start: the WPF application, then the bootstrapper, which builds and shows the
	/// shell and loads the modules, then the application's message loop.
	/// </summary>
	public static class Program
	{
		[STAThread]
		public static void Main()
		{
			var application = new Application();
			new ZenroToBootstrapper().Run();
			application.Run();
		}
	}
}
