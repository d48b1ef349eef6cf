using System;
using System.Collections.Generic;
using Microsoft.Win32;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Diagnostics;
using branolix.m.Common;

namespace branolix.m.Gui
{
    public class WallpaperWindow : Form
    {
        /// <summary>
        /// Any style not listed here leaves the picture centred, the mode set when the box is
        /// created.
        /// </summary>
        public const Int32 FILLED = 10;
        public const Int32 STRETCHED = 2;
        public const Int32 ALIGNED = 6;
        public const Int32 DEFAULT = 0;

        PictureBox _wallpaperImage;
        /// <summary>
        /// This is overwritten from the registry only when a non-empty value is present. Otherwise
        /// the previous or caller-set value stays.
        /// </summary>
        public Int32 WallpaperStyle;
        /// <summary>
        /// Only 1 selects tiling, and only together with DEFAULT. A missing registry value keeps
        /// the previous setting.
        /// </summary>
        Int32 _isTiled = 0;
        bool _imageLoadPending = false;
        String _wallpaperImageFile;
        bool _useSystemWallpaper = true;
        Int32 _windowPosChanging = 70;


        /**
         * Class constructor. Sets up the wallpaper window as a borderless,
         * maximized tool window that does not show in the taskbar.
         */
        public WallpaperWindow(bool UseSystemWallpaper = true)
        {
            // This must be set before UpdateWallpaper runs below, because that method reads it.
            _useSystemWallpaper = UseSystemWallpaper;

            //Set borderless mode and maximize window.
            this.FormBorderStyle = FormBorderStyle.None;
            this.WindowState = FormWindowState.Maximized;
            this.ShowInTaskbar = false;

            //Set background color to deafult system desktop background color
            this.BackColor = Utilities.SystemBackColor;
            // The handler is attached after the window state is set, so the explicit call below
            // performs the first load.
            this.Resize += new EventHandler(OnResize);

            UpdateWallpaper();

            // Reading Handle creates the window handle, which must exist before its extended style
            // can be changed.
            Int32 dWindowStyle = Native.Interop.GetWindowLong(this.Handle,Native.Interop.GWLIndex.GWL_EXSTYLE);
            dWindowStyle |= (Int32)Utilities.ExWindowStyles.WS_EX_TOOLWINDOW; //128 = Tool window - removes strange border on window...

            Int32 prevStyle = Native.Interop.SetWindowLong(this.Handle, Native.Interop.GWLIndex.GWL_EXSTYLE, dWindowStyle);
            Native.Interop.UpdateWindow(this.Handle);
        }

        /**
         * Set the wallpaper image file. It stores the pathname for future use.
         */
        public String WallpaperFile
        {
            set { this._wallpaperImageFile = value; }
            get { return this._wallpaperImageFile; }
        }

        /**
         * Reload the wallpaper when the window is resized.
         */
        private void OnResize(Object o, EventArgs e)
        {
            UpdateWallpaper();
        }

        /**
         * If the image file wasn't found, force it to system theme wallpaper. This code just finished loading the background image.
         * The resizeImage() and tileImage() functions return quit a memory footprint for large images (e.g.
         * 1600x800) and may break easily if we don't catch instances where it's out of memory!
         */
        void FinishedLoading( Object sender, AsyncCompletedEventArgs arg )
        {
            // This is cleared even for a cancelled load, so a later update does not cancel a load
            // that has already finished.
            _imageLoadPending = false;

            if( !arg.Cancelled )
            {
                if( _wallpaperImage.Image != null ) //Prevent NullReferenceException for cases of 0 image size!
                {
                    if( this.WallpaperStyle == DEFAULT )
                    {
                        // A tiled DEFAULT picture falls through the later style checks without
                        // matching any of them. It keeps CenterImage, and since it is already
                        // box-sized nothing is cropped.
                        if( _isTiled == 1 )
                        {
                            try
                            {
                                _wallpaperImage.Image = tileImage( _wallpaperImage.Image, _wallpaperImage.Size);
                            }
                            catch( Exception ex )
                            {
                                Debug.WriteLine( "WALLPAPER_tile(): " + ex.Message );
                            }
                        }
                        else
                        {
                            _wallpaperImage.SizeMode = PictureBoxSizeMode.CenterImage;
                            return;
                        }
                    }

                    if( this.WallpaperStyle == STRETCHED )
                    {
                        _wallpaperImage.SizeMode = PictureBoxSizeMode.StretchImage;
                        return;
                    }

                    if( this.WallpaperStyle == ALIGNED )
                    {
                        _wallpaperImage.SizeMode = PictureBoxSizeMode.Zoom;
                        return;
                    }

                    // A zero-sized box makes resizeImage return null, which clears the picture.
                    if( this.WallpaperStyle == FILLED )
                    {
                        _wallpaperImage.SizeMode = PictureBoxSizeMode.CenterImage;

                        try
                        {
                            _wallpaperImage.Image = resizeImage( _wallpaperImage.Image, _wallpaperImage.Size );
                        }
                        catch( Exception ex )
                        {
                            Debug.WriteLine( "WALLPAPER_resizeImage(): " + ex.Message);
                        }
                    }
                }
            }
        }
        

        /**
         * Update Wallpaper. Recreates the picture box and starts loading the wallpaper image.
         */
        public void UpdateWallpaper()
        {
            // The old box is torn down in order: its load is cancelled, its image released, then
            // the box is removed and disposed. After that a fresh box replaces it.
            if( _wallpaperImage != null )
            {
                if( _imageLoadPending )
                {
                    _wallpaperImage.CancelAsync(); //Cancel any previous image load
                }
                if( _wallpaperImage.Image != null )
                {
                    _wallpaperImage.Image.Dispose(); //Release previous resource
                    _wallpaperImage.Image = null; //Prevent memory leaks!
                }
                this.Controls.Remove( _wallpaperImage );
                _wallpaperImage.Dispose();
                _wallpaperImage = null;
            }
            _wallpaperImage = new PictureBox();

            //Show as background window - maximized and stretched; Internal image will take care of "aligned" look.
            _wallpaperImage.Dock = DockStyle.Fill;
            _wallpaperImage.Parent = null;
            _wallpaperImage.Region = null;
            _wallpaperImage.SizeMode = PictureBoxSizeMode.CenterImage;
            // The handler is attached before LoadAsync so that the completion event is not missed.
            _wallpaperImage.LoadCompleted += new AsyncCompletedEventHandler( FinishedLoading );
            Controls.Add( _wallpaperImage );

            RegistryKey currentUser = null;
            RegistryKey wallpaperKeys = null;
            RegistryKey wallpaperColor = null;
            try
            {
                string Path = String.Empty;

                if( _useSystemWallpaper )
                {
                    currentUser = Registry.CurrentUser;
                    wallpaperKeys = currentUser.OpenSubKey( "Control Panel\\Desktop" ); //Desktop keys
                    Path = wallpaperKeys.GetValue( "Wallpaper" ) as String;

                    string Style = wallpaperKeys.GetValue( "WallpaperStyle" ) as String;
                    if( !String.IsNullOrEmpty( Style ) )
                    {
                        // A non-numeric value throws and is caught below, so no image is loaded on
                        // this call.
                        WallpaperStyle = Int32.Parse( Style );
                    }

                    string Tiled = wallpaperKeys.GetValue( "TileWallpaper" ) as String;
                    if( !String.IsNullOrEmpty( Tiled ) )
                    {
                        _isTiled = Int32.Parse( Tiled );
                    }

                    wallpaperColor = currentUser.OpenSubKey( "Control Panel\\Colors" ); //Deafult system colors (including desktop!)
                    Object backgroundColor = wallpaperColor.GetValue( "Background" );
                    if( backgroundColor is string )
                    {
                        // Splitting on an empty separator array splits on whitespace, so a value
                        // such as "58 110 165" becomes Color 58,110,165. Only a value with exactly
                        // three parts is used. A non-numeric part, or one outside 0–255, throws
                        // and is caught below.
                        string[] rgb = ( backgroundColor as string ).Split( ( string.Empty ).ToCharArray() );
                        if( rgb.Length == 3 )
                        {
                            //We get system background color
                            this.BackColor = Color.FromArgb( Int32.Parse( rgb[0] ), Int32.Parse( rgb[1] ), Int32.Parse( rgb[2] ) );
                        }
                    }
                }
                else
                {
                    Path = _wallpaperImageFile;
                }

                // With no path the picture stays empty and BackColor shows through.
                if( String.IsNullOrEmpty( Path ) )
                {
                    if( _wallpaperImage != null )
                    {
                        if( _imageLoadPending )
                        {
                            _wallpaperImage.CancelAsync(); //Cancel any previous image load
                        }
                        _wallpaperImage.Image = null;
                    }
                }
                else
                {
                    if( _wallpaperImage != null )
                    {
                        if( _imageLoadPending )
                        {
                            _wallpaperImage.CancelAsync(); //Cancel any previous image load
                        }
                        // This is set before the load starts, so a new update can cancel a load
                        // that is still pending.
                        _imageLoadPending = true;
                        _wallpaperImage.LoadAsync( Path ); //Start loading image
                    }
                }
            }
            catch( Exception ex )
            {
                Debug.WriteLine( "WALLPAPER_updateWallpaper(): " + ex.Message );
            }
            finally
            {
                if( wallpaperKeys != null )
                {
                    wallpaperKeys.Close();
                }
                if( wallpaperColor != null )
                {
                    wallpaperColor.Close();
                }
                if( currentUser != null )
                {
                    currentUser.Close();
                }
            }
        }


        /**
         * This is an override of the Windows Message method. It updates the window on
         * position and activation changes, and reloads the wallpaper on wallpaper,
         * system color and display changes.
         */ 
        protected override void WndProc( ref Message m )
        {
            // These messages only repaint the window and still fall through to the reload checks
            // below.
            if (m.Msg == _windowPosChanging || m.Msg == 6 || m.Msg == 28 || m.Msg == 7)
            {
                Native.Interop.UpdateWindow(this.Handle);
            }

            if (m.Msg == 26)
            {
                IntPtr wParam = m.WParam;
                // The wallpaper is reloaded only for this wParam value, and only when following
                // the system settings.
                if ((Int32)(wParam) == 20 && _useSystemWallpaper)
                {
                    UpdateWallpaper();
                }
            }
            else if (m.Msg == 21)
            {
                if (_useSystemWallpaper)
                {
                    UpdateWallpaper();
                }
            }
            else if (m.Msg == 126)
            {
                //Refresh background window - toggle window state, and refresh final window!
                WindowState = FormWindowState.Normal;
                WindowState = FormWindowState.Maximized;
                UpdateWallpaper(); //Update our background window...
            }

            // Every message, including those handled above, still reaches the base form.
            base.WndProc( ref m );
        }

        /**
         * This method takes an original image, and resizes it based on a maximum window size.
         * If the dimensions are invalid, null is returned.
         */
        Image resizeImage( Image sourceImage, Size maxSize )
        {
            if( maxSize.Width <= 0 || maxSize.Height <= 0 )
            {
                return null; // We try to take care of possible Out of memory situations...
            }

            int width = maxSize.Width;
            int height = maxSize.Height;

            Single scaleFactor = (Single)( sourceImage.Width ) / (Single)( sourceImage.Height );

            width = maxSize.Width;
            // This scales the image to cover the box. For a 1600x900 box and an 800x600 image, the
            // ratio is 1.333, so the height is 1200 and the image becomes 1600x1200. For a
            // 1000x400 image the ratio is 2.5 and the height would be 640, which is under 900, so
            // the image becomes 2250x900. The picture box centres the result and crops the
            // overflow.
            height = (Int32)Math.Round( width / scaleFactor );
            if( height < maxSize.Height ) //Width exceeded before height did...
            {
                height = maxSize.Height;
                width = (Int32)Math.Round( height * scaleFactor );
            }

            Bitmap targetImage = new Bitmap( width, height );
            Graphics graphic = Graphics.FromImage( targetImage );

            graphic.InterpolationMode = InterpolationMode.HighQualityBicubic;
            graphic.DrawImage( sourceImage, 0, 0, width, height );
            graphic.Dispose();

            return targetImage;
        }

        /**
         * This method takes an original image, and tiles it based on a maximum window size.
         */
        Image tileImage( Image sourceImage, Size maxSize )
        {
            TextureBrush texture = new TextureBrush( sourceImage );
            Pen border = new Pen( BackColor );

            Bitmap targetImage = new Bitmap( maxSize.Width, maxSize.Height );
            Graphics graphic = Graphics.FromImage( targetImage );

            graphic.FillRectangle( texture, new Rectangle( 0, 0, maxSize.Width, maxSize.Height ) );
            graphic.DrawRectangle( border, new Rectangle( 0, 0, maxSize.Width, maxSize.Height ) );
            graphic.Dispose();

            return targetImage;
        }
    }
}
