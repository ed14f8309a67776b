using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;

using System.Windows.Forms;

namespace Oblelix
{
    /// <summary>
    /// The pressed look lasts only between MouseDown and MouseUp on this control.
    /// </summary>
    public class PictureButton: UserControl
    {
        private Bitmap upImage;
        private Bitmap downImage;

        public Bitmap ImageUp
        {
            get 
            {
                return upImage;
            }
            set
            {
                upImage = value;
            }
        }

        public Bitmap ImageDown 
        {
            get
            {
                return downImage;
            }
            set
            {
                downImage = value;
            }
        }

        //is picture button pressed
        private bool isPressed = false;
        
        //Default "empty" button. 
        private PictureButton() {
            InitializeComponent();
        }
//added different constructors
        //one argument - if down image isnt set added only upImage
        public PictureButton( string upImageStr ) : this()
        {
            // The file is opened when the control is built; a bad path fails here, not at paint
            // time.
            ImageUp = new 
               Bitmap(upImageStr);
        }
        //two argumens, upImage, downImage
        public PictureButton( string upImageStr , string downImageStr ) : this()
        {
            ImageUp = new 
               Bitmap(upImageStr);
            ImageDown = new
               Bitmap( downImageStr);
        }
        /// <summary>
        /// Sets the flag and forces a repaint so OnPaint picks the pressed image; without
        /// Invalidate the look would not change until some other repaint.
        /// </summary>
        private void PB_MouseDown(Object Sender, MouseEventArgs e) 
        {
            isPressed = true;
            
            this.Invalidate(); //request repaint
        }
        private void PB_MouseUp(Object sender, MouseEventArgs e) 
        {
            isPressed = false;
            this.Invalidate();
        }

        //does our paint :)
        protected override void OnPaint (PaintEventArgs e)
        {
            // A pressed state with no down image falls back to the up image, so the up image must
            // be set before the first paint.
            Bitmap tmpImage;

            //if button is pressed and down image is set use downImage
            //otherwise we use upImage
            if ( isPressed && (ImageDown != null) )
                tmpImage = ImageDown;
            else tmpImage = ImageUp;
            
            ImageAttributes imageAttributes = new ImageAttributes();

        //draw bitmap from file
            e.Graphics.DrawImage(
                tmpImage,
                new Rectangle(0,0,
                 tmpImage.Width, tmpImage.Height),
                0 , 0 , tmpImage.Width , tmpImage.Height,   //source bitmap
                GraphicsUnit.Pixel,
                imageAttributes);  //no custom sturff
            imageAttributes.Dispose();

            // Called after drawing, so base painting runs once the image is already on the
            // surface.
            base.OnPaint(e);
        }

        private void InitializeComponent()
        {
            this.MouseDown += new MouseEventHandler( PB_MouseDown );
            this.MouseUp += new MouseEventHandler( PB_MouseUp );
        }
    }
}
