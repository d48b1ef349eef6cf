/*
 * Keeps a form's position, size, window state and a set of extra named values in the current
 * user's registry, under a subkey named after the form name given to the constructor. The
 * constructor reads any stored values into fields and then closes the registry keys. Callers read
 * or set the properties and then call Save, which reopens the keys and writes every field back.
 * Each stored value name is compared against fixed encoded names, and any value that matches none
 * of them is kept as an extra.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Microsoft.Win32;

namespace Singletons
{
	internal class WindowStateStore
	{
		private int left;

		private int previousLeft;

		private int top;

		private int previousTop;

		private int width;

		private int previousWidth;

		private int height;

		private int previousHeight;

		private FormWindowState windowState;

		private string formName;

		private bool hasSavedState;

		private string subKeyPath;

		private RegistryKey rootKey;

		private SortedList<string, object> extras;

		public WindowStateStore(string formName)
		{
			this.OpenRootKey();
			this.formName = formName;
			// The per-form subkey lies below the root key opened just before, so the root key must
			// be open at this point.
			this.subKeyPath = EncodedStrings.Get(639) + formName;
			RegistryKey formKey = this.rootKey.OpenSubKey(this.subKeyPath);
			// If the subkey is missing, the positions and sizes stay at zero, the window state
			// stays Normal and extras stays null.
			if (formKey == null)
			{
				this.hasSavedState = false;
			}
			else
			{
				// The state counts as saved as soon as the subkey exists, even if it holds no
				// values.
				this.hasSavedState = true;
				string[] valueNames = formKey.GetValueNames();
				foreach (string valueName in valueNames)
				{
					object value = formKey.GetValue(valueName);
					if (valueName == EncodedStrings.Get(569))
					{
						this.left = Convert.ToInt32(value);
						this.previousLeft = this.left;
					}
					else if (valueName == EncodedStrings.Get(576))
					{
						this.top = Convert.ToInt32(value);
						this.previousTop = this.top;
					}
					else if (valueName == EncodedStrings.Get(585))
					{
						this.width = Convert.ToInt32(value);
						this.previousWidth = this.width;
					}
					else if (valueName == EncodedStrings.Get(596))
					{
						this.height = Convert.ToInt32(value);
						this.previousHeight = this.height;
					}
					else if (valueName == EncodedStrings.Get(609))
					{
						this.windowState = (FormWindowState)Convert.ToInt32(value);
					}
					else
					{
						if (this.extras == null)
						{
							this.extras = new SortedList<string, object>();
						}
						// Save adds a prefix to each extra's name, and this line drops the first
						// three characters of the stored name. A name shorter than three
						// characters throws, and two names that are equal after trimming make Add
						// throw on the duplicate key.
						this.extras.Add(valueName.Substring(3), value);
					}
				}
				formKey.Close();
			}
			// The root key is closed after loading, so Save has to reopen it through OpenRootKey.
			this.rootKey.Close();
		}

		private void OpenRootKey()
		{
			string rootPath = EncodedStrings.Get(550) + Application.CompanyName + EncodedStrings.Get(136) + Application.ProductName;
			// The key is opened writable so Save can create or update the per-form subkey; if the
			// path does not exist, it is created.
			this.rootKey = Registry.CurrentUser.OpenSubKey(rootPath, true);
			if (this.rootKey == null)
			{
				this.rootKey = Registry.CurrentUser.CreateSubKey(rootPath);
			}
		}

		public int Left
		{
			get
			{
				return this.left;
			}
			set
			{
				this.previousLeft = this.left;
				this.left = value;
			}
		}

		public int Top
		{
			get
			{
				return this.top;
			}
			set
			{
				this.previousTop = this.top;
				this.top = value;
			}
		}

		public int Width
		{
			get
			{
				return this.width;
			}
			set
			{
				this.previousWidth = this.width;
				this.width = value;
			}
		}

		public int Height
		{
			get
			{
				return this.height;
			}
			set
			{
				this.previousHeight = this.height;
				this.height = value;
			}
		}

		public FormWindowState WindowState
		{
			get
			{
				return this.windowState;
			}
			set
			{
				this.windowState = value;
			}
		}

		public bool HasSavedState
		{
			get
			{
				return this.hasSavedState;
			}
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

		public void Save()
		{
			this.OpenRootKey();
			RegistryKey formKey = this.rootKey.OpenSubKey(this.subKeyPath, true);
			// The subkey is created on the first save for a form that has no stored state.
			if (formKey == null)
			{
				formKey = this.rootKey.CreateSubKey(this.subKeyPath);
			}
			formKey.SetValue(EncodedStrings.Get(569), this.left);
			formKey.SetValue(EncodedStrings.Get(576), this.top);
			formKey.SetValue(EncodedStrings.Get(585), this.width);
			formKey.SetValue(EncodedStrings.Get(596), this.height);
			formKey.SetValue(EncodedStrings.Get(609), (int)this.windowState);
			if (this.extras != null)
			{
				foreach (string key in this.extras.Keys)
				{
					// Only the extras now in the list are written, and registry values for extras
					// that were removed from the list stay in place.
					formKey.SetValue(EncodedStrings.Get(632) + key, this.extras[key]);
				}
			}
			formKey.Close();
			this.rootKey.Close();
		}
	}
}
