/*
 * Shows live camera frames in a form and lets the user change which camera is viewed. The
 * constructor takes a connection object and shows its current camera number. OnLoad then routes
 * its frame events into the picture box and its connection-lost event into closing the form. The
 * arrow buttons change CameraNumber on the connection and rewrite the label each time.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using Netpromax;
using Oblelix;

namespace EvraRen
{
	public class ViewForm : System.Windows.Forms.Form
	{
		private PictureButton btnDisconnect;
		CommInterface ni=null;
		Bitmap bgBmp=null;
		private PictureBox pb;
		private Label lblCameraNumber;
		private PictureButton btnUp;
		private PictureButton btnDown;
		
		public ViewForm(CommInterface netpromaxinterface)
		{
			InitializeComponent();
			ni=netpromaxinterface;
			lblCameraNumber.Text=Convert.ToString(ni.CameraNumber);
			// The Bitmap constructor throws if the image file is missing, so the form fails to
			// build.
			bgBmp=new Bitmap(Globals.ApplicationPath+"background_viewform.jpg");
		}
		/// <summary>
		/// Steps to a lower camera number, stopping at 1.
		/// </summary>
		protected void btnUpClick(object sender, System.EventArgs e)
		{
			if (ni.CameraNumber==1) return;
			ni.CameraNumber--;
			lblCameraNumber.Text=Convert.ToString(ni.CameraNumber);

		}
		/// <summary>
		/// Steps to a higher camera number, stopping at 16.
		/// </summary>
		protected void btnDownClick(object sender, System.EventArgs e)
		{
			// Using >= means a value already above 16 also stays unchanged, so 17 remains 17.
			if (ni.CameraNumber>=16) return;
			ni.CameraNumber++;
			lblCameraNumber.Text=Convert.ToString(ni.CameraNumber);
		}
		protected override void OnPaint(PaintEventArgs e)
		{
			// The whole bitmap is scaled onto the client area, 240 by 292, whatever its own size.
			e.Graphics.DrawImage(
				bgBmp, this.ClientRectangle,
				new Rectangle(0, 0, bgBmp.Width, bgBmp.Height),
				GraphicsUnit.Pixel);
		}
		/// <summary>
		/// Subscribes once the form's controls exist, so frames always have a PictureBox to land
		/// in.
		/// </summary>
		protected override void OnLoad(EventArgs e)
		{
			ni.FrameReady+=new CommInterface.UpdateImageEventHandler(UpdateImage);
			ni.ConnectionLost+=new CommInterface.ConnectionLostEventHandler(ConnectionLost);
		}
		public void UpdateImage(Bitmap curFrame)
		{
			// Each frame replaces the previous one and is stretched to the 224 by 153 box.
			pb.Image=curFrame;
		}
		private void ConnectionLost()
		{
			CloseForm();
		}
		/// <summary>
		/// Disconnect runs before CloseForm clears ni, which it needs.
		/// </summary>
		private void btnDisconnectClick(object sender, System.EventArgs e)
		{
			ni.Disconnect();
			CloseForm();
		}
		/// <summary>
		/// Clears the connection reference and disposes the form. Disconnecting is left to the
		/// caller.
		/// </summary>
		private void CloseForm()
		{
			try
			{
				if (this.ni!=null)
				{
					this.ni=null;
				}
				this.Dispose();
			}
			catch(Exception ex)
			{
				MessageBox.Show("Error on Closing" + ex.Message);
			}
		}
		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.pb=new PictureBox();
			this.pb.Bounds=new Rectangle(8,8,224,153);
			this.pb.SizeMode=PictureBoxSizeMode.StretchImage;
			this.pb.Parent=this;

			this.lblCameraNumber=new Label();
			this.lblCameraNumber.Bounds = new Rectangle(76, 180, 90, 70);
			this.lblCameraNumber.Font=new Font(FontFamily.GenericSansSerif,44f,FontStyle.Regular);
			this.lblCameraNumber.BackColor=Color.FromArgb(208,208,208);
			this.lblCameraNumber.Parent=this;

			this.btnUp=new PictureButton(
				Globals.ApplicationPath+"up_up.jpg",
				Globals.ApplicationPath+"up_down.jpg");
			this.btnUp.Bounds=new System.Drawing.Rectangle(12, 168, 36, 36);
			this.btnUp.Click+=new System.EventHandler(this.btnUpClick);
			this.btnUp.Parent=this;
			
			this.btnDown=new PictureButton(
				Globals.ApplicationPath+"down_up.jpg",
				Globals.ApplicationPath+"down_down.jpg");
			this.btnDown.Bounds=new System.Drawing.Rectangle(12, 216, 36, 36);
			this.btnDown.Click+=new System.EventHandler(this.btnDownClick);
			this.btnDown.Parent=this;
			
			this.btnDisconnect=new PictureButton(
				Globals.ApplicationPath+"logout_up.jpg",
				Globals.ApplicationPath+"logout_down.jpg");
			this.btnDisconnect.Bounds=new System.Drawing.Rectangle(172, 184, 48, 48);
			this.btnDisconnect.Click+=new System.EventHandler(this.btnDisconnectClick);
			this.btnDisconnect.Parent=this;
			
			this.ClientSize = new System.Drawing.Size(240, 292);
			this.Text="Camera View";
			this.MinimizeBox=false;
		}
		#endregion
	}
}
