using System;

namespace branolix.m.Gui.Controls
{
    /// <summary>
    /// The buttons a ChildWindow shows. None shows the default pair, Ok and Cancel.
    /// </summary>
    [Flags]
    public enum DialogButtons
    {
        None = 0,
        Ok = 1,
        Cancel = 2,
        OkCancel = Ok | Cancel,
        Add = 4,
        OpenWidgetStore = 8
    }

    /// <summary>
    /// The button that closed a ChildWindow. Ok is the primary button; closing the window
    /// otherwise gives Cancel.
    /// </summary>
    public enum DialogResult
    {
        None,
        Ok,
        OK = Ok,
        PrimaryButton = Ok,
        Cancel,
        Add,
        OpenWidgetStore,
        Custom
    }
}
