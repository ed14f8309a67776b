/*
 * Login window for choosing a site and connecting to it. Main resolves the program directory into
 * Globals.ApplicationPath, then shows this form. The constructor uses that path to load
 * config.ini, the background image and the error image. A selected site is handed to a new
 * CommInterface, and a ViewForm opens on a successful Connect.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using System.Reflection;
using Oblelix;

using Netpromax;

namespace EvraRen
{
	public class ConnectForm : System.Windows.Forms.Form
	{
		private const int VERSION=3;

		private PictureButton btnConnect;
		private PictureButton btnExit;

		private System.Windows.Forms.Label lblVersion;
		private System.Windows.Forms.ListBox lstSites;
		
		private CommInterface ni=null;

		ConfigParser cp=null;

		Bitmap bgBmp=null;
		Bitmap errImg=null;

		public static void Main()
		{
			// CodeBase is a URI. After GetDirectoryName it begins with "file:\" on Windows and
			// "file:" under Mono, which is stripped off to leave a plain path.
			string path=Assembly.GetExecutingAssembly().GetName().CodeBase;
			path=Path.GetDirectoryName(path);
			if (path.StartsWith("file:\\")) 
				path=path.Substring(6);
			else if (path.StartsWith("file:"))
				path=path.Substring(5);
			Globals.ApplicationPath=path+Path.DirectorySeparatorChar;

			new ConnectForm().ShowDialog();
		}

		public ConnectForm()
		{
			InitializeComponent();
			cp=new ConfigParser(Globals.ApplicationPath+"config.ini");
			try
			{
				// Adding the sites in list order keeps each list box index equal to its SiteInfo's
				// index in cp.sites, which btnConnectClick relies on.
				foreach (SiteInfo site in cp.sites)
				{
					lstSites.Items.Add(site.sitecode);
				}
			}
			catch (Exception e)
			{
				MessageBox.Show("Error Displaying Sites: "+e.Message);
			}
			try
			{
				bgBmp=new Bitmap(Globals.ApplicationPath+"background.jpg");
				// If background.jpg loads but this fails, bgBmp is kept and errImg stays null.
				errImg=new Bitmap(new FileStream(Globals.ApplicationPath+"no_image.jpg",FileMode.Open));
			}
			catch(Exception e)
			{
				MessageBox.Show("Error Loading Images: "+e.Message);
			}
		}
		protected override void OnPaint(PaintEventArgs e)
		{
			// Draws nothing when the background failed to load; otherwise the whole image is
			// stretched to fill the client area.
			if (bgBmp==null) return;
			e.Graphics.DrawImage(
				bgBmp, this.ClientRectangle,
				new Rectangle(0, 0, bgBmp.Width, bgBmp.Height),
				GraphicsUnit.Pixel);
		}
		private void btnConnectClick(object sender, System.EventArgs e)
		{
			int sn=lstSites.SelectedIndex;
			if (sn==-1)
			{
				MessageBox.Show("Select Site");
			}
			else
			{
				try
				{
					// A new interface is created on each click, replacing any earlier one held in
					// ni.
					this.ni=new CommInterface();
					if (this.ni!=null)
					{
						this.ni.Site=(SiteInfo) cp.sites[sn];
						this.ni.CameraNumber=1;
						this.ni.ErrorImage=this.errImg;
						try
						{
							if (this.ni.Connect())
							{
								ViewForm newViewForm=new ViewForm(this.ni);
								// The ViewForm receives the interface through its constructor, and
								// the interface is pointed back at the form.
								this.ni.displayForm=newViewForm;
								newViewForm.Show();
							}
							else
							{
								MessageBox.Show("Error Connecting");
							}
						}
						catch (Exception ee)
						{
							MessageBox.Show("Exception While Connecting:"+ee.Message);
						}
					}
				}
				catch (Exception ee)
				{
					MessageBox.Show("Error Creating Netpromax Interface:"+ee.Message);
				}
			}
		}
		private void btnExitClick(object sender, System.EventArgs e)
		{
			try
			{
				if (this.ni!=null)
				{
					this.ni=null;
				}
				// Closing this form returns from ShowDialog in Main, which has no further work
				// after that.
				this.Close();
			}
			catch(Exception)
			{
			}
		}
		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.lstSites=new ListBox();
			this.lstSites.Bounds=new Rectangle(16,16,208,160);
			this.lstSites.Parent=this;
			this.lstSites.Font=new Font(FontFamily.GenericSansSerif,18f,FontStyle.Regular);

			this.btnConnect=new PictureButton(
				Globals.ApplicationPath+"login_up.jpg",
				Globals.ApplicationPath+"login_down.jpg");
			this.btnConnect.Bounds=new System.Drawing.Rectangle(16, 184, 48, 48);
			this.btnConnect.Click+=new System.EventHandler(this.btnConnectClick);
			this.btnConnect.Parent=this;
			
			this.btnExit=new PictureButton(
				Globals.ApplicationPath+"logout_up.jpg",
				Globals.ApplicationPath+"logout_down.jpg");
			this.btnExit.Bounds=new System.Drawing.Rectangle(172, 184, 48, 48);
			this.btnExit.Click+=new System.EventHandler(this.btnExitClick);
			this.btnExit.Parent=this;
			
			this.lblVersion=new Label();
			this.lblVersion.Bounds=new System.Drawing.Rectangle(190,260,32,16);
			this.lblVersion.Text=Convert.ToString(VERSION);
			this.lblVersion.BackColor=Color.FromArgb(208,208,208);
			this.lblVersion.TextAlign=ContentAlignment.TopRight;
			this.lblVersion.Parent=this;

			this.ClientSize = new System.Drawing.Size(240, 292);
			this.Text = "ConnectForm";
		}
		#endregion

	}
}
