using System;
using System.Drawing;
using System.Net;
using System.Text;
using System.Threading;
using System.Windows.Forms;

namespace Netpromax
{
	/// <summary>
	/// The link to the DVR of one site, over HTTP with Basic authentication: Connect logs in, then a
	/// background thread fetches a frame of CameraNumber about twice a second and hands it to
	/// displayForm's thread.
	/// </summary>
	public class CommInterface
	{
		public delegate void UpdateImageEventHandler(Bitmap curFrame);
		public delegate void ConnectionLostEventHandler();

		public event UpdateImageEventHandler FrameReady;
		public event ConnectionLostEventHandler ConnectionLost;

		public SiteInfo Site;
		public int CameraNumber;
		public Bitmap ErrorImage;
		public Form displayForm;

		private volatile bool running=false;

		/// <summary>
		/// False when the DVR answers with an error (wrong user, password or site code); a DVR
		/// that gives no answer throws.
		/// </summary>
		public bool Connect()
		{
			try
			{
				Request("").Close();
			}
			catch (WebException e)
			{
				if (e.Response==null) throw;
				e.Response.Close();
				return false;
			}
			running=true;
			Thread frameThread=new Thread(new ThreadStart(FrameLoop));
			// A background thread, so the program still ends when ConnectForm closes.
			frameThread.IsBackground=true;
			frameThread.Start();
			return true;
		}

		/// <summary>
		/// Events are raised under the same lock, so none is raised after this returns.
		/// </summary>
		public void Disconnect()
		{
			lock (this)
			{
				running=false;
			}
		}

		private WebResponse Request(string name)
		{
			WebRequest request=WebRequest.Create("http://"+Site.ip+":"+Site.port+"/"+Site.sitecode+"/"+name);
			request.Headers["Authorization"]="Basic "+Convert.ToBase64String(
				Encoding.UTF8.GetBytes(Site.username+":"+Site.password));
			request.Timeout=5000;
			return request.GetResponse();
		}

		private void FrameLoop()
		{
			while (running)
			{
				Bitmap frame;
				try
				{
					using (WebResponse response=Request(CameraNumber+".jpg"))
					{
						frame=new Bitmap(response.GetResponseStream());
					}
				}
				catch (WebException e)
				{
					if (e.Response==null)
					{
						// The DVR stopped answering: tell the form, and end the thread.
						OnDisplayThread(delegate { if (ConnectionLost!=null) ConnectionLost(); });
						return;
					}
					// No picture for this camera.
					e.Response.Close();
					frame=ErrorImage;
				}
				if (!OnDisplayThread(delegate { if (FrameReady!=null) FrameReady(frame); }))
					return;
				Thread.Sleep(500);
			}
		}

		/// <summary>
		/// Runs raise on displayForm's thread while connected. False once the form is disposed,
		/// which ends the thread quietly.
		/// </summary>
		private bool OnDisplayThread(MethodInvoker raise)
		{
			Form form=displayForm;
			try
			{
				if (form!=null && form.IsHandleCreated)
					form.Invoke(new MethodInvoker(delegate
					{
						lock (this)
						{
							if (running) raise();
						}
					}));
			}
			catch (Exception)
			{
			}
			return form==null || !form.IsDisposed;
		}
	}
}
