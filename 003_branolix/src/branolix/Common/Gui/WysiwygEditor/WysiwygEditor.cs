/*
 * A WinForms user control that puts a toolbar over an HTML editing surface and turns toolbar
 * clicks into document commands on that surface. Content moves in through SetHTMLCode and out
 * through GetHTMLCode, which can pack the body markup before returning it. Links and images go
 * through the InsertHyperlink and InsertImage events: a subscriber fills in the event arguments,
 * and the control writes the matching markup into the current selection. With no subscriber, the
 * editor's own dialog command runs instead. The UpdateUI handler keeps the toggle buttons in step
 * with the caret, and every navigation inside the surface is cancelled.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using DevComponents.DotNetBar;
using System.Windows.Forms;
using branolix.Common.Gui.HtmlEditor;
using Singletons;

namespace branolix.Common.Gui.WysiwygEditor
{
	/// <summary>
	/// Owns one HtmlEditor instance and one toolbar, and never exposes the toolbar buttons
	/// directly.
	/// </summary>
	public class WysiwygEditor : System.Windows.Forms.UserControl
	{
		#region Private Variable

		/// <summary>
		/// These backing fields only record the last value set; each property setter also pushes
		/// that value onto the toolbar items at once.
		/// </summary>
		private bool _showToolbar;
		private bool _readonly;
		private bool _showToolbarClipboard;
		private bool _showToolbarTextFormat;
		private bool _showToolbarLink;
		private bool _showToolbarImage;

		#endregion

		private IContainer components;
		private ImageList imageList;
		private Bar browserToolBar;
		private ButtonItem btnBold;
		private ButtonItem btnJustifyCenter;
		private ButtonItem btnJustifyRight;
		private ButtonItem btnJustifyLeft;
		private ButtonItem btnUnderLine;
		private ButtonItem btnItalic;
		private ButtonItem btnJustifyFull;
		private ButtonItem btnLink;
		private ButtonItem btnImage;
		private ButtonItem btnIndent;
		private ButtonItem btnOutdent;
		private ButtonItem btnRemoveLink;
		private ButtonItem btnRemoveFormat;
		private ButtonItem btnBulletList;
		private ButtonItem btnNumberedList;
		private ButtonItem btnHorizontalRule;
		private ColorPickerDropDown ForeColorBtn;
		private ButtonItem btnCut;
		private ButtonItem btnCopy;
		private ButtonItem btnPaste;
		private ButtonItem btnUndo;
		private ButtonItem btnRedo;
		/// <summary>
		/// The editing surface, reached through its Document for commands, selections and queries.
		/// </summary>
		private HtmlEditor.HtmlEditor oHtmlEditor;

		#region Implementation Public Method

		/// <summary>
		/// InitializeComponent must run before the property setters below, because each setter
		/// touches toolbar items that it creates.
		/// </summary>
		public WysiwygEditor()
		{
			InitializeComponent();

			this.ShowToolbar = true;
			this.ReadOnly = false;
			// The clipboard and undo buttons start hidden, while the other groups start visible.
			this.ShowToolbarClipboard = false;
			this.ShowToolbarTextFormat = true;
			this.ShowToolbarLink = true;
			this.ShowToolbarImage = true;

			// Forwards the inner editor's text changes through this control's own TextChanged
			// event.
			this.oHtmlEditor.TextChanged += new EventHandler(this.oHtmlEditor_TextChanged);
		}

		/// <summary>
		/// Returns packed markup in non-XHTML form.
		/// </summary>
		public string GetHTMLCode()
		{
			return this.GetHTMLCode(true, false);
		}

		/// <summary>
		/// Reads the body's innerHTML and passes it through HTMLCode.Pack only when clean is true.
		/// Any exception gives an empty string, so a caller cannot tell a failure from an empty
		/// body.
		/// </summary>
		public string GetHTMLCode(bool clean, bool xhtml)
		{
			IHTMLDocument2 pDoc;
			IHTMLElement pControl;

			try
			{
				pDoc = this.oHtmlEditor.Document;
				pControl = pDoc.body;
				if (clean)
					return HTMLCode.Pack(pControl.innerHTML, xhtml);

				return pControl.innerHTML;
			}
			catch
			{
				return string.Empty;
			}
		}

		/// <summary>
		/// Hands the markup straight to the inner editor.
		/// </summary>
		public void SetHTMLCode(string HTMLCode)
		{
			this.oHtmlEditor.SetCode(HTMLCode);
		}

		#endregion

		#region Implementation Public Property

		/// <summary>
		/// Exposes the inner editor so callers can reach features that this wrapper does not
		/// forward.
		/// </summary>
		public HtmlEditor.HtmlEditor HtmlEditor
		{
			get { return this.oHtmlEditor; }
		}

		public bool ShowToolbar
		{
			get { return _showToolbar; }
			set
			{
				_showToolbar = value;
				browserToolBar.Visible = _showToolbar;
			}
		}

		/// <summary>
		/// Read-only mode turns off editing and disables the whole toolbar, but leaves the toolbar
		/// visible.
		/// </summary>
		public bool ReadOnly
		{
			get { return _readonly; }
			set
			{
				_readonly = value;
				oHtmlEditor.EditMode = !_readonly;
				browserToolBar.Enabled = !_readonly;
			}
		}

		public bool ShowToolbarClipboard
		{
			get { return _showToolbarClipboard; }
			set
			{
				_showToolbarClipboard = value;
				// The chained assignment gives all five clipboard and undo items the same
				// visibility.
				btnCopy.Visible = btnCut.Visible = btnPaste.Visible = btnUndo.Visible = btnRedo.Visible = _showToolbarClipboard;
			}
		}

		public bool ShowToolbarTextFormat
		{
			get { return _showToolbarTextFormat; }
			set
			{
				_showToolbarTextFormat = value;
				// This group covers 14 items: remove-format, the colour picker, bold, italic,
				// underline, indent, outdent, both list types, all four alignments and the
				// horizontal rule.
				btnRemoveFormat.Visible = ForeColorBtn.Visible = btnBold.Visible = btnItalic.Visible = btnUnderLine.Visible = btnIndent.Visible = btnOutdent.Visible = btnNumberedList.Visible = btnBulletList.Visible = btnJustifyCenter.Visible = btnJustifyFull.Visible = btnJustifyLeft.Visible = btnJustifyRight.Visible = btnHorizontalRule.Visible = _showToolbarTextFormat;
			}
		}

		public bool ShowToolbarLink
		{
			get { return _showToolbarLink; }
			set
			{
				_showToolbarLink = value;
				btnLink.Visible = _showToolbarLink;
				btnRemoveLink.Visible = _showToolbarLink;
			}
		}

		public bool ShowToolbarImage
		{
			get { return _showToolbarImage; }
			set
			{
				_showToolbarImage = value;
				btnImage.Visible = _showToolbarImage;
			}
		}

		#endregion

		#region Event

		public event InsertImageEventHandler InsertImage;

		public event InsertHyperlinkEventHandler InsertHyperlink;

		/// <summary>
		/// Declared with new, so it hides the base TextChanged; it is raised only from the inner
		/// editor's change, with this control as the sender.
		/// </summary>
		[Browsable(true)]
		public new event TextChangedEventHandler TextChanged;

		private void oHtmlEditor_TextChanged(object sender, EventArgs e)
		{
			this.RaiseTextChanged(e);
		}

		private void RaiseTextChanged(System.EventArgs ev)
		{
			if (TextChanged != null)
				TextChanged(this, ev);
		}

		#endregion

		#region Implementation Private Method

		/// <summary>
		/// When a handler is attached, it gets the chance to fill in link details and the control
		/// then writes the anchor markup itself. Without a handler, the document command runs with
		/// its own dialog shown, because the second argument is true.
		/// </summary>
		private void InsertHyperlinkEventRaise(InsertHyperlinkEventArgs ev)
		{
			// Raise the event
			if (InsertHyperlink != null)
			{
				IHTMLSelectionObject pSelection = this.oHtmlEditor.Document.selection;
				IHTMLTxtRange oRange = (IHTMLTxtRange)pSelection.createRange();
				bool bExisting = false;

				// An empty selection inside an existing link takes over the whole link.
				if (oRange.text == null || oRange.text == string.Empty)
				{
					// getAttribute yields DBNull when the attribute is absent, so a non-DBNull
					// value means the caret sits inside an element that carries it.
					IHTMLElement pControl = oRange.parentElement();
					if (pControl.getAttribute(EncodedStrings.Get(4293), 0) != System.DBNull.Value)
					{
						HRESULT ret = oRange.collapse(true);
						// Widens the range to the element's whole text and selects it, so the
						// rewrite below replaces the existing link rather than nesting a new one
						// inside it.
						oRange.moveToElementText(pControl);
						oRange.select();
						ev.Hyperlink = pControl.getAttribute(EncodedStrings.Get(4293), 0) as string;
						bExisting = true;
					}
				}

				// If the range is still empty at this point, nothing is inserted and the handler
				// is never called.
				if (oRange.text != null)
				{
					if (oRange.text != string.Empty)
					{
						// The handler may set Hyperlink, Target and Title, or set Cancel to stop
						// the insert.
						InsertHyperlink(this, ev);

						if (!ev.Cancel)
						{
							// The selection is read again after the handler returns, so the branch
							// below follows the selection as it stands then.
							IHTMLSelectionObject pNewSelection = this.oHtmlEditor.Document.selection;

							if (pNewSelection.type.ToLower() == EncodedStrings.Get(4302))
							{
								IHTMLTxtRange pRange = (IHTMLTxtRange)pNewSelection.createRange();
								string sTemp = String.Empty;

								// Extra attributes are built only from non-empty values. A null
								// Target or Title passes this check and is joined as an empty
								// string.
								if (ev.Target != string.Empty)
								{
									sTemp = sTemp + EncodedStrings.Get(4311) + ev.Target + EncodedStrings.Get(4330);
								}
								if (ev.Title != string.Empty)
								{
									sTemp = sTemp + EncodedStrings.Get(3693) + ev.Title;
								}

								// A new link wraps the plain text, which drops any markup inside
								// the selection. An existing link reuses htmlText, which keeps its
								// inner markup.
								if (!bExisting)
								{
									pRange.pasteHTML(EncodedStrings.Get(4333) + ev.Hyperlink + EncodedStrings.Get(4330) + sTemp + EncodedStrings.Get(4352) + pRange.text + EncodedStrings.Get(4355));
								}
								else
								{
									pRange.pasteHTML(EncodedStrings.Get(4333) + ev.Hyperlink + EncodedStrings.Get(4330) + sTemp + EncodedStrings.Get(4352) + pRange.htmlText + EncodedStrings.Get(4355));
								}
							}
							else if (pNewSelection.type.ToLower() == EncodedStrings.Get(4364))
							{
								// For a control selection, only a selection of exactly one element
								// is wrapped. A selection of two or more elements is left as it
								// is.
								IHTMLControlRange pCtrlRange = (IHTMLControlRange)pNewSelection.createRange();

								if (pCtrlRange.length == 1)
								{
									string sTemp = String.Empty;

									if (ev.Target != string.Empty)
									{
										sTemp = sTemp + EncodedStrings.Get(4311) + ev.Target + EncodedStrings.Get(4330);
									}
									if (ev.Title != string.Empty)
									{
										sTemp = sTemp + EncodedStrings.Get(3693) + ev.Title;
									}

									// A new link wraps the element's whole outerHTML. An existing
									// link replaces the element with a new anchor around its
									// innerHTML.
									if (!bExisting)
									{
										IHTMLElement pElement = pCtrlRange.item(0);
										pElement.outerHTML = EncodedStrings.Get(4333) + ev.Hyperlink + EncodedStrings.Get(4330) + sTemp + EncodedStrings.Get(4352) + pCtrlRange.item(0).outerHTML + EncodedStrings.Get(4355);
									}
									else
									{
										IHTMLElement pElement = pCtrlRange.item(0);
										pElement.outerHTML = EncodedStrings.Get(4333) + ev.Hyperlink + EncodedStrings.Get(4330) + sTemp + EncodedStrings.Get(4352) + pCtrlRange.item(0).innerHTML + EncodedStrings.Get(4355);
									}
								}
							}
						}
					}
				}
			}
			else
			{
				bool ignore = this.oHtmlEditor.Document.execCommand(EncodedStrings.Get(4379), true, null);
			}
		}

		/// <summary>
		/// Unlike the link path, the handler runs before the selection is read, and the image
		/// markup is pasted over the current text range. It is built from Url, plus AlterText and
		/// BorderNumber when they are non-empty.
		/// </summary>
		private void InsertImageEventRaise(InsertImageEventArgs ev)
		{
			// Raise the event
			if (InsertImage != null)
			{
				InsertImage(this, ev);

				if (!ev.Cancel)
				{
					IHTMLSelectionObject pSelection = this.oHtmlEditor.Document.selection;
					IHTMLTxtRange oRange = (IHTMLTxtRange)pSelection.createRange();
					string sTemp = String.Empty;

					if (ev.AlterText != string.Empty)
					{
						sTemp = sTemp + EncodedStrings.Get(4400) + ev.AlterText + EncodedStrings.Get(4330);
					}
					if (ev.BorderNumber != string.Empty)
					{
						sTemp = sTemp + EncodedStrings.Get(3693) + ev.BorderNumber;
					}
					oRange.pasteHTML(EncodedStrings.Get(4413) + ev.Url + EncodedStrings.Get(4330) + sTemp + EncodedStrings.Get(4434));
				}
			}
			else
			{
				// With no InsertImage subscriber, the editor's own command runs with its dialog
				// shown.
				bool ignore = this.oHtmlEditor.Document.execCommand(EncodedStrings.Get(4441), true, null);
			}
		}

		#endregion

		#region Event Fired and Control

		#region Internal browser control events

		/// <summary>
		/// Cancels every navigation, so clicking a link or dropping content never moves the surface
		/// away from the document being edited.
		/// </summary>
		private void oHtmlEditor_BeforeNavigate(object s, BeforeNavigateEventArgs e)
		{
			e.Cancel = true;
		}

		/// <summary>
		/// Sets each toggle button's Checked state from queryCommandState. The four alignment
		/// buttons query the same command keys that their click handlers execute.
		/// </summary>
		private void oHtmlEditor_UpdateUI(object sender, HtmlUpdateUIEventArgs e)
		{
			#region Toggle selection of font style construct

			this.btnBold.Checked = this.oHtmlEditor.Document.queryCommandState(EncodedStrings.Get(4229));
			this.btnItalic.Checked = this.oHtmlEditor.Document.queryCommandState(EncodedStrings.Get(4238));
			this.btnUnderLine.Checked = this.oHtmlEditor.Document.queryCommandState(EncodedStrings.Get(4251));
			this.btnJustifyLeft.Checked = this.oHtmlEditor.Document.queryCommandState(EncodedStrings.Get(3175));
			this.btnJustifyRight.Checked = this.oHtmlEditor.Document.queryCommandState(EncodedStrings.Get(3123));
			this.btnJustifyFull.Checked = this.oHtmlEditor.Document.queryCommandState(EncodedStrings.Get(4270));
			this.btnJustifyCenter.Checked = this.oHtmlEditor.Document.queryCommandState(EncodedStrings.Get(3148));

			#endregion
		}

		#endregion

		#region Event of Control on Toolbar

		/// <summary>
		/// The toolbar commands pass false for showUI and a null value. Their boolean results are
		/// ignored, so a command that does not apply does nothing.
		/// </summary>
		private void btnBold_Click(object sender, EventArgs e)
		{
			bool ret = this.oHtmlEditor.Document.execCommand(EncodedStrings.Get(3048), false, null);
		}

		private void btnItalic_Click(object sender, EventArgs e)
		{
			bool ret = this.oHtmlEditor.Document.execCommand(EncodedStrings.Get(3057), false, null);
		}

		private void btnUnderLine_Click(object sender, EventArgs e)
		{
			bool ret = this.oHtmlEditor.Document.execCommand(EncodedStrings.Get(3070), false, null);
		}

		private void btnJustifyLeft_Click(object sender, EventArgs e)
		{
			bool ret = this.oHtmlEditor.Document.execCommand(EncodedStrings.Get(3175), false, null);
		}

		private void btnJustifyRight_Click(object sender, EventArgs e)
		{
			bool ret = this.oHtmlEditor.Document.execCommand(EncodedStrings.Get(3123), false, null);
		}

		private void btnJustifyCenter_Click(object sender, EventArgs e)
		{
			bool ret = this.oHtmlEditor.Document.execCommand(EncodedStrings.Get(3148), false, null);
		}

		private void btnJustifyFull_Click(object sender, EventArgs e)
		{
			bool ret = this.oHtmlEditor.Document.execCommand(EncodedStrings.Get(4270), false, null);
		}

		private void btnImage_Click(object sender, EventArgs e)
		{
			// The event arguments start from an empty string, which a handler is expected to
			// replace.
			InsertImageEventArgs ev = new InsertImageEventArgs("");
			InsertImageEventRaise(ev);
		}

		private void btnLink_Click(object sender, EventArgs e)
		{
			InsertHyperlinkEventArgs ev = new InsertHyperlinkEventArgs("");
			InsertHyperlinkEventRaise(ev);
		}

		private void btnRemoveFormat_Click(object sender, EventArgs e)
		{
			bool ret = this.oHtmlEditor.Document.execCommand(EncodedStrings.Get(4464), false, null);
		}

		private void ForeColorBtn_SelectedColorChanged(object sender, EventArgs e)
		{
			// ColorTranslator.ToHtml gives a name for known colours and hex for others. For
			// example, Color.Red gives "Red" and Color.FromArgb(18, 52, 86) gives "#123456".
			bool ret = this.oHtmlEditor.Document.execCommand(EncodedStrings.Get(3029), false, ColorTranslator.ToHtml(this.ForeColorBtn.SelectedColor));
		}

		private void btnIndent_Click(object sender, EventArgs e)
		{
			bool ret = this.oHtmlEditor.Document.execCommand(EncodedStrings.Get(4489), false, null);
		}

		private void btnOutdent_Click(object sender, EventArgs e)
		{
			bool ret = this.oHtmlEditor.Document.execCommand(EncodedStrings.Get(4502), false, null);
		}

		private void btnBulletList_Click(object sender, EventArgs e)
		{
			bool ret = this.oHtmlEditor.Document.execCommand(EncodedStrings.Get(3233), false, null);
		}

		private void btnNumberedList_Click(object sender, EventArgs e)
		{
			bool ret = this.oHtmlEditor.Document.execCommand(EncodedStrings.Get(3198), false, null);
		}

		private void btnRemoveLink_Click(object sender, EventArgs e)
		{
			bool ret = this.oHtmlEditor.Document.execCommand(EncodedStrings.Get(4517), false, null);
		}

		private void btnHorizontalRule_Click(object sender, EventArgs e)
		{
			bool ret = this.oHtmlEditor.Document.execCommand(EncodedStrings.Get(4530), false, null);
		}

		/// <summary>
		/// The clipboard and undo buttons call the inner editor's own methods instead of
		/// execCommand.
		/// </summary>
		private void btnCut_Click(object sender, EventArgs e)
		{
			bool ret = this.oHtmlEditor.Cut();
		}

		private void btnCopy_Click(object sender, EventArgs e)
		{
			bool ret = this.oHtmlEditor.Copy();
		}

		private void btnPaste_Click(object sender, EventArgs e)
		{
			bool ret = this.oHtmlEditor.Paste();
		}

		private void btnUndo_Click(object sender, EventArgs e)
		{
			bool ret = this.oHtmlEditor.Undo();
		}

		private void btnRedo_Click(object sender, EventArgs e)
		{
			bool ret = this.oHtmlEditor.Redo();
		}

		#endregion

		#endregion

		#region Component Designer generated code

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// The components container holds the image list. Child controls are disposed by
			// base.Dispose.
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(WysiwygEditor));
			this.imageList = new System.Windows.Forms.ImageList(this.components);
			this.browserToolBar = new DevComponents.DotNetBar.Bar();
			this.btnCut = new DevComponents.DotNetBar.ButtonItem();
			this.btnCopy = new DevComponents.DotNetBar.ButtonItem();
			this.btnPaste = new DevComponents.DotNetBar.ButtonItem();
			this.btnUndo = new DevComponents.DotNetBar.ButtonItem();
			this.btnRedo = new DevComponents.DotNetBar.ButtonItem();
			this.btnRemoveFormat = new DevComponents.DotNetBar.ButtonItem();
			this.ForeColorBtn = new DevComponents.DotNetBar.ColorPickerDropDown();
			this.btnBold = new DevComponents.DotNetBar.ButtonItem();
			this.btnItalic = new DevComponents.DotNetBar.ButtonItem();
			this.btnUnderLine = new DevComponents.DotNetBar.ButtonItem();
			this.btnJustifyLeft = new DevComponents.DotNetBar.ButtonItem();
			this.btnJustifyCenter = new DevComponents.DotNetBar.ButtonItem();
			this.btnJustifyRight = new DevComponents.DotNetBar.ButtonItem();
			this.btnJustifyFull = new DevComponents.DotNetBar.ButtonItem();
			this.btnIndent = new DevComponents.DotNetBar.ButtonItem();
			this.btnOutdent = new DevComponents.DotNetBar.ButtonItem();
			this.btnBulletList = new DevComponents.DotNetBar.ButtonItem();
			this.btnNumberedList = new DevComponents.DotNetBar.ButtonItem();
			this.btnHorizontalRule = new DevComponents.DotNetBar.ButtonItem();
			this.btnLink = new DevComponents.DotNetBar.ButtonItem();
			this.btnRemoveLink = new DevComponents.DotNetBar.ButtonItem();
			this.btnImage = new DevComponents.DotNetBar.ButtonItem();
			this.oHtmlEditor = new HtmlEditor.HtmlEditor();
			((System.ComponentModel.ISupportInitialize)(this.browserToolBar)).BeginInit();
			this.SuspendLayout();
			// 
			// imageList
			// 
			this.imageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject(EncodedStrings.Get(4571))));
			this.imageList.TransparentColor = System.Drawing.Color.Transparent;
			this.imageList.Images.SetKeyName(0, EncodedStrings.Get(4614));
			this.imageList.Images.SetKeyName(1, EncodedStrings.Get(4641));
			this.imageList.Images.SetKeyName(2, EncodedStrings.Get(4674));
			this.imageList.Images.SetKeyName(3, EncodedStrings.Get(4713));
			this.imageList.Images.SetKeyName(4, EncodedStrings.Get(4752));
			this.imageList.Images.SetKeyName(5, EncodedStrings.Get(4795));
			this.imageList.Images.SetKeyName(6, EncodedStrings.Get(4836));
			this.imageList.Images.SetKeyName(7, EncodedStrings.Get(4885));
			this.imageList.Images.SetKeyName(8, EncodedStrings.Get(4902));
			this.imageList.Images.SetKeyName(9, EncodedStrings.Get(4937));
			this.imageList.Images.SetKeyName(10, EncodedStrings.Get(4982));
			this.imageList.Images.SetKeyName(11, EncodedStrings.Get(5019));
			this.imageList.Images.SetKeyName(12, EncodedStrings.Get(5060));
			this.imageList.Images.SetKeyName(13, EncodedStrings.Get(5091));
			this.imageList.Images.SetKeyName(14, EncodedStrings.Get(5120));
			this.imageList.Images.SetKeyName(15, EncodedStrings.Get(5139));
			this.imageList.Images.SetKeyName(16, EncodedStrings.Get(5170));
			this.imageList.Images.SetKeyName(17, EncodedStrings.Get(5193));
			this.imageList.Images.SetKeyName(18, EncodedStrings.Get(5226));
			this.imageList.Images.SetKeyName(19, EncodedStrings.Get(5257));
			this.imageList.Images.SetKeyName(20, EncodedStrings.Get(5280));
			this.imageList.Images.SetKeyName(21, EncodedStrings.Get(5297));
			this.imageList.Images.SetKeyName(22, EncodedStrings.Get(5312));
			this.imageList.Images.SetKeyName(23, EncodedStrings.Get(5331));
			this.imageList.Images.SetKeyName(24, EncodedStrings.Get(5348));
			// 
			// browserToolBar
			// 
			resources.ApplyResources(this.browserToolBar, EncodedStrings.Get(5365));
			this.browserToolBar.ImageList = this.imageList;
			this.browserToolBar.Items.AddRange(new DevComponents.DotNetBar.BaseItem[] {
            this.btnCut,
            this.btnCopy,
            this.btnPaste,
            this.btnUndo,
            this.btnRedo,
            this.btnRemoveFormat,
            this.ForeColorBtn,
            this.btnBold,
            this.btnItalic,
            this.btnUnderLine,
            this.btnJustifyLeft,
            this.btnJustifyCenter,
            this.btnJustifyRight,
            this.btnJustifyFull,
            this.btnIndent,
            this.btnOutdent,
            this.btnBulletList,
            this.btnNumberedList,
            this.btnHorizontalRule,
            this.btnLink,
            this.btnRemoveLink,
            this.btnImage});
			this.browserToolBar.Name = EncodedStrings.Get(5365);
			this.browserToolBar.RoundCorners = false;
			this.browserToolBar.Stretch = true;
			this.browserToolBar.Style = DevComponents.DotNetBar.eDotNetBarStyle.StyleManagerControlled;
			this.browserToolBar.TabStop = false;
			// 
			// btnCut
			// 
			this.btnCut.ImageIndex = 21;
			this.btnCut.Name = EncodedStrings.Get(5380);
			resources.ApplyResources(this.btnCut, EncodedStrings.Get(5380));
			this.btnCut.Click += new System.EventHandler(this.btnCut_Click);
			// 
			// btnCopy
			// 
			this.btnCopy.ImageIndex = 20;
			this.btnCopy.Name = EncodedStrings.Get(5393);
			resources.ApplyResources(this.btnCopy, EncodedStrings.Get(5393));
			this.btnCopy.Click += new System.EventHandler(this.btnCopy_Click);
			// 
			// btnPaste
			// 
			this.btnPaste.ImageIndex = 22;
			this.btnPaste.Name = EncodedStrings.Get(5408);
			resources.ApplyResources(this.btnPaste, EncodedStrings.Get(5408));
			this.btnPaste.Click += new System.EventHandler(this.btnPaste_Click);
			// 
			// btnUndo
			// 
			this.btnUndo.BeginGroup = true;
			this.btnUndo.ImageIndex = 24;
			this.btnUndo.Name = EncodedStrings.Get(5425);
			resources.ApplyResources(this.btnUndo, EncodedStrings.Get(5425));
			this.btnUndo.Click += new System.EventHandler(this.btnUndo_Click);
			// 
			// btnRedo
			// 
			this.btnRedo.ImageIndex = 23;
			this.btnRedo.Name = EncodedStrings.Get(5440);
			resources.ApplyResources(this.btnRedo, EncodedStrings.Get(5440));
			this.btnRedo.Click += new System.EventHandler(this.btnRedo_Click);
			// 
			// btnRemoveFormat
			// 
			this.btnRemoveFormat.BeginGroup = true;
			this.btnRemoveFormat.ImageIndex = 9;
			this.btnRemoveFormat.Name = EncodedStrings.Get(5455);
			resources.ApplyResources(this.btnRemoveFormat, EncodedStrings.Get(5455));
			this.btnRemoveFormat.Click += new System.EventHandler(this.btnRemoveFormat_Click);
			// 
			// ForeColorBtn
			// 
			this.ForeColorBtn.BeginGroup = true;
			this.ForeColorBtn.ImageIndex = 13;
			this.ForeColorBtn.Name = EncodedStrings.Get(5486);
			resources.ApplyResources(this.ForeColorBtn, EncodedStrings.Get(5486));
			this.ForeColorBtn.SelectedColorChanged += new System.EventHandler(this.ForeColorBtn_SelectedColorChanged);
			// 
			// btnBold
			// 
			this.btnBold.BeginGroup = true;
			this.btnBold.ImageIndex = 0;
			this.btnBold.Name = EncodedStrings.Get(5511);
			resources.ApplyResources(this.btnBold, EncodedStrings.Get(5511));
			this.btnBold.Click += new System.EventHandler(this.btnBold_Click);
			// 
			// btnItalic
			// 
			this.btnItalic.ImageIndex = 1;
			this.btnItalic.Name = EncodedStrings.Get(5526);
			resources.ApplyResources(this.btnItalic, EncodedStrings.Get(5526));
			this.btnItalic.Click += new System.EventHandler(this.btnItalic_Click);
			// 
			// btnUnderLine
			// 
			this.btnUnderLine.ImageIndex = 2;
			this.btnUnderLine.Name = EncodedStrings.Get(5545);
			resources.ApplyResources(this.btnUnderLine, EncodedStrings.Get(5545));
			this.btnUnderLine.Click += new System.EventHandler(this.btnUnderLine_Click);
			// 
			// btnJustifyLeft
			// 
			this.btnJustifyLeft.BeginGroup = true;
			this.btnJustifyLeft.ImageIndex = 3;
			this.btnJustifyLeft.Name = EncodedStrings.Get(5570);
			resources.ApplyResources(this.btnJustifyLeft, EncodedStrings.Get(5570));
			this.btnJustifyLeft.Click += new System.EventHandler(this.btnJustifyLeft_Click);
			// 
			// btnJustifyCenter
			// 
			this.btnJustifyCenter.ImageIndex = 4;
			this.btnJustifyCenter.Name = EncodedStrings.Get(5599);
			resources.ApplyResources(this.btnJustifyCenter, EncodedStrings.Get(5599));
			this.btnJustifyCenter.Click += new System.EventHandler(this.btnJustifyCenter_Click);
			// 
			// btnJustifyRight
			// 
			this.btnJustifyRight.ImageIndex = 5;
			this.btnJustifyRight.Name = EncodedStrings.Get(5632);
			resources.ApplyResources(this.btnJustifyRight, EncodedStrings.Get(5632));
			this.btnJustifyRight.Click += new System.EventHandler(this.btnJustifyRight_Click);
			// 
			// btnJustifyFull
			// 
			this.btnJustifyFull.ImageIndex = 6;
			this.btnJustifyFull.Name = EncodedStrings.Get(5663);
			resources.ApplyResources(this.btnJustifyFull, EncodedStrings.Get(5663));
			this.btnJustifyFull.Click += new System.EventHandler(this.btnJustifyFull_Click);
			// 
			// btnIndent
			// 
			this.btnIndent.BeginGroup = true;
			this.btnIndent.ImageIndex = 15;
			this.btnIndent.Name = EncodedStrings.Get(5692);
			resources.ApplyResources(this.btnIndent, EncodedStrings.Get(5692));
			this.btnIndent.Click += new System.EventHandler(this.btnIndent_Click);
			// 
			// btnOutdent
			// 
			this.btnOutdent.ImageIndex = 17;
			this.btnOutdent.Name = EncodedStrings.Get(5711);
			resources.ApplyResources(this.btnOutdent, EncodedStrings.Get(5711));
			this.btnOutdent.Click += new System.EventHandler(this.btnOutdent_Click);
			// 
			// btnBulletList
			// 
			this.btnBulletList.BeginGroup = true;
			this.btnBulletList.ImageIndex = 19;
			this.btnBulletList.Name = EncodedStrings.Get(5732);
			resources.ApplyResources(this.btnBulletList, EncodedStrings.Get(5732));
			this.btnBulletList.Click += new System.EventHandler(this.btnBulletList_Click);
			// 
			// btnNumberedList
			// 
			this.btnNumberedList.ImageIndex = 16;
			this.btnNumberedList.Name = EncodedStrings.Get(5765);
			resources.ApplyResources(this.btnNumberedList, EncodedStrings.Get(5765));
			this.btnNumberedList.Click += new System.EventHandler(this.btnNumberedList_Click);
			// 
			// btnHorizontalRule
			// 
			this.btnHorizontalRule.ImageIndex = 14;
			this.btnHorizontalRule.Name = EncodedStrings.Get(5792);
			resources.ApplyResources(this.btnHorizontalRule, EncodedStrings.Get(5792));
			this.btnHorizontalRule.Click += new System.EventHandler(this.btnHorizontalRule_Click);
			// 
			// btnLink
			// 
			this.btnLink.BeginGroup = true;
			this.btnLink.ImageIndex = 7;
			this.btnLink.Name = EncodedStrings.Get(5809);
			resources.ApplyResources(this.btnLink, EncodedStrings.Get(5809));
			this.btnLink.Click += new System.EventHandler(this.btnLink_Click);
			// 
			// btnRemoveLink
			// 
			this.btnRemoveLink.ImageIndex = 12;
			this.btnRemoveLink.Name = EncodedStrings.Get(5834);
			resources.ApplyResources(this.btnRemoveLink, EncodedStrings.Get(5834));
			this.btnRemoveLink.Click += new System.EventHandler(this.btnRemoveLink_Click);
			// 
			// btnImage
			// 
			this.btnImage.BeginGroup = true;
			this.btnImage.ImageIndex = 8;
			this.btnImage.Name = EncodedStrings.Get(5853);
			resources.ApplyResources(this.btnImage, EncodedStrings.Get(5853));
			this.btnImage.Click += new System.EventHandler(this.btnImage_Click);
			// 
			// oHtmlEditor
			// 
			this.oHtmlEditor.BodyStyle.BackColor = System.Drawing.Color.White;
			this.oHtmlEditor.BodyStyle.Font = new System.Drawing.Font(EncodedStrings.Get(2704), 10F);
			this.oHtmlEditor.BodyStyle.FontFromParent = false;
			this.oHtmlEditor.BodyStyle.ForeColor = System.Drawing.Color.Black;
			this.oHtmlEditor.DefaultEncoding = EncodingType.UTF8;
			resources.ApplyResources(this.oHtmlEditor, EncodedStrings.Get(5870));
			this.oHtmlEditor.DocumentEncoding = EncodingType.Auto;
			this.oHtmlEditor.EnableContextMenu = false;
			this.oHtmlEditor.FlatScrollBars = false;
			this.oHtmlEditor.Name = EncodedStrings.Get(5870);
			this.oHtmlEditor.ParagraphAlignment = System.Windows.Forms.HorizontalAlignment.Left;
			this.oHtmlEditor.SelectionBackColor = System.Drawing.Color.Empty;
			this.oHtmlEditor.ShowBorder = false;
			this.oHtmlEditor.StyleSheet = null;
			this.oHtmlEditor.TextColor = System.Drawing.Color.Empty;
			this.oHtmlEditor.WordWrap = false;
			this.oHtmlEditor.UpdateUI += new UpdateUIHandler(this.oHtmlEditor_UpdateUI);
			this.oHtmlEditor.BeforeNavigate += new BeforeNavigateEventHandler(this.oHtmlEditor_BeforeNavigate);
			// 
			// WysiwygEditor
			// 
			resources.ApplyResources(this, EncodedStrings.Get(498));
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.oHtmlEditor);
			this.Controls.Add(this.browserToolBar);
			this.DoubleBuffered = true;
			this.Name = EncodedStrings.Get(5891);
			((System.ComponentModel.ISupportInitialize)(this.browserToolBar)).EndInit();
			this.ResumeLayout(false);
		}

		#endregion
	}
}
