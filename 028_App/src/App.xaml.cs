using System;
using System.Windows;

namespace App {
	public class BrowserApplication : Application {
		[System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
		[System.Diagnostics.DebuggerNonUserCodeAttribute()]
		public void InitializeComponent() {
			StartupUri = new System.Uri(StringResources.GetString(554), System.UriKind.Relative);
		}

		[System.STAThreadAttribute()]
		[System.Diagnostics.DebuggerNonUserCodeAttribute()]
		[System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
		public static void Main() {
			BrowserApplication application;
			application = new BrowserApplication();
			application.InitializeComponent();

			application.Run();
		}
	}
}
