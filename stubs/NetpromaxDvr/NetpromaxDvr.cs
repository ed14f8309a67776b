// A stand-in for a Netpromax DVR, the device that isn't here. It answers on 127.0.0.1 only, over
// the HTTP protocol that CommInterface speaks, and draws each camera's frame when asked.
//   mono NetpromaxDvr.exe PORT USERNAME PASSWORD SITECODE [CAMERAS]   (16 cameras by default)
// GET /SITECODE/ answers 200 for the right user and password, 401 for wrong ones, 404 for another
// site code; GET /SITECODE/N.jpg answers a JPEG of camera N, or 404 when there is no camera N.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Net;

namespace NetpromaxDvr
{
	class Program
	{
		static void Main(string[] args)
		{
			string username=args[1], password=args[2], sitecode=args[3];
			int cameras=args.Length>4 ? Convert.ToInt32(args[4]) : 16;
			HttpListener listener=new HttpListener();
			listener.Prefixes.Add("http://127.0.0.1:"+args[0]+"/");
			listener.AuthenticationSchemes=AuthenticationSchemes.Basic;
			listener.Start();
			Console.WriteLine("Stand-in for a Netpromax DVR, not the device itself.");
			Console.WriteLine("Site "+sitecode+", "+cameras+" cameras, listening on 127.0.0.1:"+args[0]);
			while (true)
			{
				HttpListenerContext context=listener.GetContext();
				HttpListenerBasicIdentity user=(HttpListenerBasicIdentity) context.User.Identity;
				string[] path=context.Request.Url.AbsolutePath.Split('/');
				int camera=0;
				if (user.Name!=username || user.Password!=password)
					context.Response.StatusCode=401;
				else if (path.Length!=3 || path[1]!=sitecode)
					context.Response.StatusCode=404;
				else if (path[2]!="" && !(path[2].EndsWith(".jpg")
					&& int.TryParse(path[2].Substring(0, path[2].Length-4), out camera)
					&& camera>=1 && camera<=cameras))
					context.Response.StatusCode=404;
				else if (camera>0)
					Draw(context.Response, sitecode, camera);
				Console.WriteLine(DateTime.Now.ToString("HH:mm:ss")+" "+context.Request.HttpMethod+" "
					+context.Request.Url.AbsolutePath+" "+context.Response.StatusCode);
				context.Response.Close();
			}
		}

		/// <summary>
		/// A 320x240 frame in a colour of its own for each camera, with the site code, the camera
		/// number and the time on it.
		/// </summary>
		static void Draw(HttpListenerResponse response, string sitecode, int camera)
		{
			MemoryStream jpeg=new MemoryStream();
			using (Bitmap frame=new Bitmap(320, 240))
			using (Graphics g=Graphics.FromImage(frame))
			using (Font font=new Font(FontFamily.GenericSansSerif, 20f))
			{
				g.Clear(Color.FromArgb(camera*53%200, camera*97%200, camera*29%200+40));
				g.DrawString(sitecode+"\nCamera "+camera+"\n"+DateTime.Now.ToString("HH:mm:ss"),
					font, Brushes.White, 16, 16);
				frame.Save(jpeg, ImageFormat.Jpeg);
			}
			response.ContentType="image/jpeg";
			response.ContentLength64=jpeg.Length;
			jpeg.WriteTo(response.OutputStream);
		}
	}
}
