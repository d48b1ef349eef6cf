#region Using directives

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Windows.Forms;
using Singletons;

#endregion

namespace branolix.Common.Gui
{
	[ToolboxBitmap(typeof(ucPrintBar), "PrintBar.ucFormManagement.bmp")]
	[Designer("System.Windows.Forms.Design.ParentControlDesigner, System.Design", typeof(IDesigner))]
	public class ucFormManagement : UserControl
	{
		public ucFormManagement()
		{
			this.InitializeComponent();
		}

		public string NamePrepend
		{
			get
			{
				return this.namePrepend;
			}
			set
			{
				this.namePrepend = value;
			}
		}

		private void ucFormManagement_Load(object sender, EventArgs e)
		{
			if (this.ParentForm.Owner == null || this.ParentForm.Owner.Name != EncodedStrings.Get(652))
			{
				this.RestoreWindowState();
				this.ParentForm.Closing += new CancelEventHandler(this.ParentForm_Closing);
			}
			else if (this.ParentForm.Owner != null)
			{
				this.ParentForm.StartPosition = FormStartPosition.Manual;
			}
		}

		public void addExtra(string propertyName, object property)
		{
			if (this.extras == null)
			{
				this.extras = new SortedList<string, object>();
			}
			if (this.extras.ContainsKey(propertyName))
			{
				this.extras[propertyName] = property;
				return;
			}
			this.extras.Add(propertyName, property);
		}

		public SortedList<string, object> Extras
		{
			get
			{
				return this.extras;
			}
			set
			{
				this.extras = value;
			}
		}

		private void RestoreWindowState()
		{
			WindowStateStore windowStateStore = new WindowStateStore(
				this.namePrepend + this.ParentForm.Name);
			if (windowStateStore.HasSavedState)
			{
				this.ParentForm.Left = windowStateStore.Left;
				this.ParentForm.Top = windowStateStore.Top;
				this.ParentForm.Width = windowStateStore.Width;
				this.ParentForm.Height = windowStateStore.Height;
				this.ParentForm.WindowState = windowStateStore.WindowState;
				this.extras = windowStateStore.Extras;
			}
		}

		private void SaveWindowState()
		{
			WindowStateStore windowStateStore = new WindowStateStore(
				this.namePrepend + this.ParentForm.Name);
			Rectangle bounds = this.ParentForm.WindowState == FormWindowState.Normal
				? this.ParentForm.Bounds : this.ParentForm.RestoreBounds;
			windowStateStore.Left = bounds.Left;
			windowStateStore.Top = bounds.Top;
			windowStateStore.Width = bounds.Width;
			windowStateStore.Height = bounds.Height;
			windowStateStore.WindowState = this.ParentForm.WindowState;
			windowStateStore.Extras = this.extras;
			windowStateStore.Save();
		}

		private void ParentForm_Closing(object sender, CancelEventArgs e)
		{
			this.SaveWindowState();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (this.components != null)
				{
					this.components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.SuspendLayout();
			this.AutoScaleDimensions = new SizeF(6f, 13f);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.MaximumSize = new Size(1, 1);
			this.MinimumSize = new Size(1, 1);
			this.Name = "ucFormManagement";
			this.Size = new Size(1, 1);
			this.Load += new EventHandler(this.ucFormManagement_Load);
			this.ResumeLayout(false);
		}

		private SortedList<string, object> extras;

		private IContainer components;

		private string namePrepend = "";
	}
}
