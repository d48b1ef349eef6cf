/*
 * Declares two event-handler delegate signatures, each taking a sender and event arguments.
 */
using System;

namespace branolix.Common.Gui.WysiwygEditor
{

  public delegate void InsertImageEventHandler(object sender, InsertImageEventArgs e);
  /// <summary>
  /// Passes plain EventArgs, so handlers receive no extra data.
  /// </summary>
  public delegate void TextChangedEventHandler(object sender, EventArgs e);
  
}
