/*
 * A tree-and-grid control that browses folders and files below a root path, or every drive.
 * Setting RootPath, a filter or Enabled clears and rebuilds the tree through eUpdateFolderTree and
 * eBuildTree. A folder's children are loaded only when BeforeExpand fires, which calls
 * eExpandFolder to reread the disk. Each node's Tag holds its full path: SelectedPath returns it,
 * and eSelectPath builds path prefixes and expands the matching nodes one level at a time. Icons
 * come from an IconListManager that writes into the control's own ImageList.
 */
namespace branolix.Common.Gui
{
    #region Using directives.
    // ----------------------------------------------------------

    using System;
    using System.IO;
    using System.ComponentModel;
    using System.Drawing;
    using System.Drawing.Imaging;
    using System.Drawing.Drawing2D;
    using System.Windows.Forms;

    using DevComponents.AdvTree;

    using branolix.Common.Gui.IconHelper;

    using WinFormsApplication = System.Windows.Forms.Application;
    using ColumnHeader = DevComponents.AdvTree.ColumnHeader;

    // ----------------------------------------------------------
    #endregion

	// ----------------------------------------------------------
	public class FileBrowser : AdvTree
	{
		// --------------------------------------------------------
		private IconListManager manager;

        /// <summary>
        /// Shared 16x16, 32-bit image list. The manager adds icons to it, so file and drive nodes
        /// can refer to them by ImageIndex.
        /// </summary>
        private ImageList img = new ImageList();

        /// <summary>
        /// A folder or file is skipped when its attributes share any bit with this mask. For
        /// example, Hidden|System &amp; (Directory|Hidden) = Hidden, which is nonzero, so that
        /// folder is dropped. The default of zero filters nothing.
        /// </summary>
        private FileAttributes attributeFilter;

        /// <summary>
        /// Search pattern passed to GetFiles. "*" lists every file, and the same pattern decides
        /// whether a folder gets an expander.
        /// </summary>
        private string pathFilterExtension = "*";

        /// <summary>
        /// Null leaves the tree empty, "::Desktop" lists every drive, and any other value is
        /// treated as a drive root or a folder path.
        /// </summary>
        private string pathRoot;

        private bool showDetails = true;

        private bool showExtensions = true;

        /// <summary>
        /// When set, every new file node shows this image instead of its own shell icon.
        /// </summary>
        private Image defaultFileIcon = null;

        private System.ComponentModel.IContainer components;

		// --------------------------------------------------------
		public FileBrowser ()
		{
			// -----------------------------------------------------
			// Setup the treeview's image list.
			this.img.ColorDepth = ColorDepth.Depth32Bit;
			this.img.ImageSize = new Size(16, 16);
			// The manager fills img, so ImageIndex values it returns index into this.ImageList.
			this.manager = new IconListManager(this.img, IconReader.IconSize.Small);
			this.ImageList = this.img;

			// -----------------------------------------------------
			this.BeforeExpand += new AdvTreeNodeCancelEventHandler( this.eBeforeExpand );

			// -----------------------------------------------------
			Graphics g = this.CreateGraphics();
			ColumnHeader column;
			SizeF size;

			// Columns 1 to 3 line up with the three cells each node adds after its Text. Each
			// MinimumWidth is the measured width of the header caption, so an auto-sized column
			// never shrinks below its title.
			column = new ColumnHeader( "Name" );
			column.Width.AutoSize = true;
			size = g.MeasureString( column.Text, this.Font );
			column.MinimumWidth = (int)size.Width;
			this.Columns.Add( column );

			column = new ColumnHeader( "Size" );
			column.Width.AutoSize = true;
			size = g.MeasureString( column.Text, this.Font );
			column.MinimumWidth = (int)size.Width;
			// Size, Type and Date Modified start hidden. ShowDetails turns them on and off
			// together with the header row.
			column.Visible = false;
			this.Columns.Add( column );

			column = new ColumnHeader( "Type" );
			column.Width.AutoSize = true;
			size = g.MeasureString( column.Text, this.Font );
			column.MinimumWidth = (int)size.Width;
			column.Visible = false;
			this.Columns.Add( column );

			column = new ColumnHeader( "Date Modified" );
			column.Width.AutoSize = true;
			size = g.MeasureString( column.Text, this.Font );
			column.MinimumWidth = (int)size.Width;
			column.Visible = false;
			this.Columns.Add( column );

			g.Dispose();

			this.ColumnsVisible = false;

			// -----------------------------------------------------
			this.SelectedPath = String.Empty;
		}

		// --------------------------------------------------------
		public FileBrowser ( System.ComponentModel.IContainer container )
			: this ()
		{
			///
			/// Required for Windows.Forms Class Composition Designer support
			///
			container.Add(this);
		}

		// --------------------------------------------------------
		private void eBeforeExpand ( object sender, AdvTreeNodeCancelEventArgs e )
		{
			// -----------------------------------------------------
			this.eExpandFolder( e.Node.Nodes, e.Node.Tag as string );
		}

		// --------------------------------------------------------
		public bool Enabled
		{
			get
			{
				return base.Enabled;
			}
			set
			{
				base.Enabled = value;
				// Rebuilding discards every expanded branch and reloads from the root.
				this.eUpdateFolderTree();
			}
		}

		// --------------------------------------------------------
		public bool ShowFileExtensions
		{
			get
			{
				return this.showExtensions;
			}
			set
			{
				// No rebuild happens here, so the change only affects nodes created afterwards,
				// for example after Update or the next expansion.
				this.showExtensions = value;
			}
		}

		// --------------------------------------------------------
		public string FileExtensionFilter
		{
			get
			{
				return this.pathFilterExtension;
			}
			set
			{
				// Any filter change rebuilds the whole tree, so expanded branches collapse.
				this.pathFilterExtension = value;
				this.eUpdateFolderTree();
			}
		}

		// --------------------------------------------------------
		public FileAttributes AttributeFilter
		{
			get
			{
				return this.attributeFilter;
			}
			set
			{
				this.attributeFilter = value;
				this.eUpdateFolderTree();
			}
		}

		// --------------------------------------------------------
		public string RootPath
		{
			get
			{
				return this.pathRoot;
			}
			set
			{
				this.pathRoot = value;
				this.eUpdateFolderTree();
			}
		}

		// --------------------------------------------------------
		public string SelectedPath
		{
			get
			{
				// The result is the selected node's Tag. Folder paths end in a backslash, file
				// paths do not, and drive paths are the drive name. With nothing selected the
				// result is empty.
				return this.eGetActualPath();
			}
			set
			{
				this.eSelectPath( value );
			}
		}

		// --------------------------------------------------------
		public bool ShowDetails
		{
			get
			{
				return this.showDetails;
			}
			set
			{
				this.showDetails = value;
				// The chained assignment gives the header row, the three detail columns and the
				// grid lines the same value.
				this.ColumnsVisible = this.Columns[1].Visible = this.Columns[2].Visible = this.Columns[3].Visible =
					this.GridColumnLines = this.showDetails;
			}
		}

		// --------------------------------------------------------
		public Image DefaultFileIcon
		{
			get
			{
				return this.defaultFileIcon;
			}
			set
			{
				// Existing nodes keep their images until the tree is rebuilt.
				this.defaultFileIcon = value;
			}
		}

		// --------------------------------------------------------
		public void Update ()
		{
			// Refreshes the images first, then rebuilds every node from disk.
			this.RefreshNodeImages();
			this.eUpdateFolderTree();
		}

		// --------------------------------------------------------
		private void eUpdateFolderTree()
		{
            // Without a window handle nothing is built, so properties set before then need a later
            // rebuild, such as Update, before the tree shows anything.
            if (!this.IsHandleCreated) return;
            // -----------------------------------------------------
            this.Nodes.Clear();
			// Without a root path there is nothing to list, so the tree stays empty.
			if ( this.pathRoot != null )
				this.eBuildTree();
		}

		// --------------------------------------------------------
		private int eAddFolderNode ( NodeCollection nodeList, string folder )
		{
			// -----------------------------------------------------
			if ( nodeList == null )
				return -1;

			// -----------------------------------------------------
			if ( folder == string.Empty )
				return -1;

			// -----------------------------------------------------
			DirectoryInfo di = new DirectoryInfo( folder );

			// -----------------------------------------------------
			if ( ( this.attributeFilter & di.Attributes ) != 0 )
				return -1;

			// -----------------------------------------------------
            Node node = new Node();
			// Node text is the last path segment. The full path is kept in Tag.
			node.Text = di.Name;
			node.Image = IconReader.GetFolderIcon( folder,
				branolix.Common.Gui.IconHelper.IconReader.IconSize.Small,
				branolix.Common.Gui.IconHelper.IconReader.FolderType.Closed ).ToBitmap();
			node.ImageExpanded = IconReader.GetFolderIcon( folder,
				branolix.Common.Gui.IconHelper.IconReader.IconSize.Small,
				branolix.Common.Gui.IconHelper.IconReader.FolderType.Open ).ToBitmap();

			// Probing an unreadable folder throws. The exception is swallowed, and the node simply
			// gets no expander.
			try
			{
				// Uses the file pattern, so a folder with no subfolders and only non-matching
				// files shows no expander.
				if ( di.GetDirectories().Length > 0 || di.GetFiles( this.pathFilterExtension ).Length > 0 )
				{
					node.ExpandVisibility = eNodeExpandVisibility.Visible;
				}
			}
			catch {}

			// The trailing backslash makes folder Tags match the prefixes eSelectPath builds, such
			// as "C:\Users\".
			node.Tag = folder + @"\";

            Cell cell;

			// Folders leave Size and Type blank and fill only Date Modified.
			cell = new Cell();
			cell.StringValue = string.Empty;
			node.Cells.Add( cell );
			node.Cells.Add( new Cell( string.Empty ) );
            node.Cells.Add(new Cell(di.LastWriteTime.ToString()));

			return nodeList.Add( node );
		}

		// --------------------------------------------------------
		private void eExpandFolder ( NodeCollection nodeList, string folder )
		{
			if ( nodeList == null )
				return;

			// Clearing first means every expansion reloads the folder from disk instead of adding
			// duplicate nodes.
			nodeList.Clear();

			this.Cursor = Cursors.WaitCursor;

			// An error listing subfolders abandons only that loop. Files are still attempted in
			// their own try block.
			try
			{
				foreach ( string dir in Directory.GetDirectories( folder ) )
				{
					int res = this.eAddFolderNode( nodeList, dir );
				}
			}
			catch
			{}

			try
			{
				foreach ( string file in Directory.GetFiles( folder, pathFilterExtension ) )
				{
					int res = this.eAddFileNode( nodeList, file );
				}
			}
			catch
			{}

			// All exceptions in this method are swallowed, so the wait cursor is always reset
			// here.
			this.Cursor = Cursors.Default;
		}

		// --------------------------------------------------------
		private int eAddFileNode ( NodeCollection nodeList, string file )
		{
			// -----------------------------------------------------
			FileInfo fi = new FileInfo( file );

			// -----------------------------------------------------
			if ( ( this.attributeFilter & fi.Attributes ) != 0 )
				return -1;

			// -----------------------------------------------------
			Node node = new Node();

			if ( this.showExtensions )
			{
				node.Text = fi.Name;
			}
			else
			{
				// For example, "report.txt" is shown as "report". Tag still holds the full file
				// name.
				node.Text = Path.GetFileNameWithoutExtension( fi.Name );
			}

            // Without a default icon, each file gets its own shell icon through the manager.
            if (this.defaultFileIcon == null)
            {
                node.ImageIndex = manager.GetFileIcon(file);
            }
            else
            {
                node.Image = defaultFileIcon;
            }
            // File Tags carry no trailing backslash, unlike folder Tags.
            node.Tag = file;

            // --------------------------------------------------
            Cell cell;

			// For example, 5000 bytes becomes 5000/1024 = 4, giving "4 KB". Files under 1024 bytes
			// show "0 KB".
			string fileSize = eFormatBytes( fi.Length );
			node.Cells.Add( new Cell( fileSize ) );

            cell = new Cell();
			cell.StringValue = Path.GetExtension(file);
			node.Cells.Add( cell );

			node.Cells.Add( new Cell( fi.LastWriteTime.ToString() ) );

			return nodeList.Add(node);
		}

		// --------------------------------------------------------
		private int eAddDriveNode ( DriveInfo updriveInfo, NodeCollection nodeList )
		{
		    // Any exception, for example while reading a drive's label, leaves the drive out and
		    // returns -1.
		    try
		    {
		        // -----------------------------------------------------
		        Node node = new Node();

		        // -----------------------------------------------------
		        if ( updriveInfo.IsReady == true )
		        {
		            // For example, Name "C:\" loses its last character, so label "System" gives
		            // "System [C:]".
		            node.Text = string.Format( "{0} [{1}]", updriveInfo.VolumeLabel,
		                updriveInfo.Name.Substring( 0, updriveInfo.Name.Length - 1 ) );
		            node.ExpandVisibility = eNodeExpandVisibility.Visible;
		        }
		        else
		        {
		            // A drive that is not ready shows its raw name and gets no expander, so it
		            // cannot be opened.
		            node.Text = updriveInfo.Name;
		        }

		        node.ImageIndex = manager.GetFileIcon(updriveInfo.Name);
		        node.Tag = updriveInfo.Name;

		        // -----------------------------------------------------
		        Cell cell;
		        // Drive nodes have a blank Size cell, their DriveType as Type, and no date cell.
		        node.Cells.Add( new Cell( "" ) );

		        cell = new Cell();
		        cell.StringValue = updriveInfo.DriveType.ToString();
		        node.Cells.Add( cell );

		        return nodeList.Add(node);
			}
			catch {}

            return -1;
		}

		// --------------------------------------------------------
		private void eBuildTree()
		{
			// Every drive is added at the top level, and none is pre-filled.
			if ( this.pathRoot == @"::Desktop" )
			{
				foreach ( DriveInfo di in DriveInfo.GetDrives() )
				{
					int res = this.eAddDriveNode( di, this.Nodes );
				}
			}
			else
			{
				char[] inputSep;

				Node findNode = null;
				bool driveFound = false;

				// -----------------------------------------------------
				foreach ( DriveInfo di in DriveInfo.GetDrives() )
				{
					inputSep = new char[] { '\\' };
					// Comparison ignores case and trailing backslashes, so "c:" matches the root
					// "C:\".
					if ( di.RootDirectory.FullName.TrimEnd( inputSep ).ToLower() == this.pathRoot.TrimEnd( inputSep ).ToLower() )
					{
						driveFound = true;
						int bufferIndex = this.eAddDriveNode( di, this.Nodes );
						// If the drive node fails, driveFound is still true, so the folder
						// fallback is skipped and the tree stays empty.
						if ( bufferIndex < 0 )
							break;
						findNode = this.Nodes[bufferIndex];
						break;
					}
				}

				// -----------------------------------------------------
				if ( !driveFound )
				{
					// A root that is not a drive becomes a single top-level folder node.
					int resIndex = this.eAddFolderNode( this.Nodes, this.pathRoot );

					if ( resIndex >= 0 )
						findNode = this.Nodes[resIndex];
				}

				// Pre-fills the root's children. Expanding it later reloads them through
				// BeforeExpand.
				if ( findNode != null )
					this.eExpandFolder( findNode.Nodes, this.pathRoot );
			}
		}

		// --------------------------------------------------------
		private string eGetActualPath()
		{
			// -----------------------------------------------------
			if ( this.SelectedNode != null )
				return this.SelectedNode.Tag as string;

			return string.Empty;
		}

		// --------------------------------------------------------
		private void eSelectPath ( string path )
		{
			// -----------------------------------------------------
			string pathFixed = path;
			// For example, "C:\Users\a.txt" splits into "C:", "Users" and "a.txt", and the loop
			// tries the prefixes "C:\", "C:\Users\" and "C:\Users\a.txt\".
			string[] pathArray = pathFixed.Split( new string[]{@"\"}, StringSplitOptions.RemoveEmptyEntries );
			string pathBuffer = string.Empty;

			foreach ( string folder in pathArray )
			{
				pathBuffer += folder + @"\";
				Node buffer = this.FindNodeByPath( pathBuffer );
				if ( buffer != null )
				{
					this.SelectedNode = buffer;
					// Expanding raises BeforeExpand, which loads the children so the next, longer
					// prefix can be found.
					buffer.Expand();
				}
			}

			// The final lookup uses the path exactly as given, without the trailing backslash each
			// prefix receives.
			Node nodeFinal = this.FindNodeByPath( path );
			if ( nodeFinal != null )
			{
				this.SelectedNode = nodeFinal;
			}
		}

		// --------------------------------------------------------
		// Converts Bytes to KBs, MBs and the like
		private static string eFormatBytes ( long bytes )
		{
			// Integer division truncates. For example, 1,572,864 bytes is 1,572,864/1,048,576 = 1,
			// giving "1 MB". Sizes of 1 TiB or more return an empty string.
			if ( bytes < 1048576 )
			{
				bytes /= 1024;
				return String.Format ("{0} KB", bytes);
			}
			else if ( bytes < 1073741824 )
			{
				bytes /= 1048576;
				return String.Format ("{0} MB", bytes);
			}
			else if ( bytes < 1099511627776 )
			{
				bytes /= 1073741824;
				return String.Format ("{0} GB", bytes);
			}
			else
			{
				return string.Empty;
			}
		}

		// --------------------------------------------------------
		protected override void Dispose ( bool disposing )
		{
			// Only the components container is released here. The base control handles the rest.
			if ( disposing )
			{
				if (components != null)
				{
					components.Dispose();
				}
			}

			base.Dispose( disposing );
		}

		// --------------------------------------------------------
		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void eInitialize()
		{
			// Creates the container that Dispose releases.
			this.components = new System.ComponentModel.Container();
		}
		#endregion
	}
	// ----------------------------------------------------------
}
