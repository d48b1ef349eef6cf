/*
 * Interface that lets callers show or hide a window without knowing its concrete type.
 */
namespace branolix.m.UI {
	using System.Windows.Controls;

	public interface IContentWindow {
		void ShowWindow();
		void HideWindow();
	}
}
