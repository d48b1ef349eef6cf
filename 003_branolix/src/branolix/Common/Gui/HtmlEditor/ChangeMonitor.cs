/*
 * COM change sink that forwards each Notify callback to its editor's DoAutoCheck.
 */
namespace branolix.Common.Gui.HtmlEditor {
	[System.Runtime.InteropServices.ComVisible(true)]
	public class ChangeMonitor : IHTMLChangeSink {
		HtmlEditor hed;

		public ChangeMonitor(HtmlEditor he) {
			hed=he;
		}
		
		public void Notify() {
			hed.DoAutoCheck();
		}
	}
}
