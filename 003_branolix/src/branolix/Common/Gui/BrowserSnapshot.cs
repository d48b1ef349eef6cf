/*
 * Renders a web page into a thumbnail bitmap. GetSnapshot builds a BrowserSnapshot whose browser
 * is 1024 pixels wide with a height that keeps the requested aspect ratio, navigates, pumps
 * messages until loading completes or about five seconds pass, draws the browser into a bitmap,
 * scales it to the requested size and disposes the form.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Threading;

namespace branolix.Common.Gui
{
	public class BrowserSnapshot : System.Windows.Forms.Form
	{
	    private WebBrowser webbrowser1;
		private int retryCount;

		private Bitmap _bitmap;
		private int _w;
		private int _h;
	    private System.ComponentModel.IContainer components;

		public BrowserSnapshot()
		{
			InitializeComponent();
		}

		public static Bitmap GetSnapshot(string url, int width, int height)
		{
			Cursor.Current = Cursors.WaitCursor;
			BrowserSnapshot form = new BrowserSnapshot();
			form._w = width;
			form._h = height;

			form.webbrowser1.Width = 1024;
			// Keeps the requested aspect ratio: for 200 by 150, 150 / 200 * 1024 gives a browser
			// height of 768.
			int browserHeight=(int)((float)height / (float)width * (float)form.webbrowser1.Width);
			form.webbrowser1.Height=browserHeight;
			
		    form.retryCount = 0;
			// go to page
			form.webbrowser1.Navigate(url);
			// wait until load is completed
            while(form.webbrowser1.ReadyState != System.Windows.Forms.WebBrowserReadyState.Complete)
			{
				// The browser advances its ReadyState only while messages are processed on this
				// thread, so the loop would otherwise never see Complete.
				Application.DoEvents();
				Thread.Sleep(100);
				form.retryCount++;
				// Caps the wait at 50 polls of 100 ms; after that, a partly loaded page is
				// captured.
				if (form.retryCount >= 50)
				{
					break;
				}
			}
			if (form.webbrowser1.Document == null)
			{
				form._bitmap = null;
			}
			else
			{
				form._bitmap = new Bitmap(form.webbrowser1.Width, form.webbrowser1.Height);

			    form.webbrowser1.DrawToBitmap(form._bitmap, new Rectangle(form.webbrowser1.Location.X, form.webbrowser1.Location.Y, form.webbrowser1.Width, form.webbrowser1.Height));
			}

			Cursor.Current = Cursors.Default;

			// Null when no document loaded.
			Bitmap result = form._bitmap!=null?form._bitmap.GetThumbnailImage(width,height,null,IntPtr.Zero) as Bitmap:null;
			form.Dispose();
			return result;
		}
		
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

        /// <summary>
        /// Erforderliche Methode für die Designerunterstützung. 
        /// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
        /// </summary>
		private void InitializeComponent()
		{
            this.webbrowser1 = new System.Windows.Forms.WebBrowser();
            this.SuspendLayout();
            // 
            // webbrowser1
            // 
            this.webbrowser1.AllowNavigation = false;
            this.webbrowser1.AllowWebBrowserDrop = false;
            this.webbrowser1.IsWebBrowserContextMenuEnabled = false;
            this.webbrowser1.Location = new System.Drawing.Point(0, 0);
            this.webbrowser1.MinimumSize = new System.Drawing.Size(20, 20);
            this.webbrowser1.Name = "webbrowser1";
            this.webbrowser1.ScriptErrorsSuppressed = true;
            this.webbrowser1.ScrollBarsEnabled = false;
            this.webbrowser1.Size = new System.Drawing.Size(312, 317);
            this.webbrowser1.TabIndex = 0;
            this.webbrowser1.WebBrowserShortcutsEnabled = false;
            // 
            // BrowserSnapshot
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.ClientSize = new System.Drawing.Size(348, 357);
            this.Controls.Add(this.webbrowser1);
            this.Name = "BrowserSnapshot";
            this.ShowInTaskbar = false;
            this.Text = "BrowserSnapshot";
            this.ResumeLayout(false);
		}
	}
}
