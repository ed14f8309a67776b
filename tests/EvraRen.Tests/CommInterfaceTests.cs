using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;
using EvraRen;
using Netpromax;
using Xunit;

// The forms of one test must not meet those of another.
[assembly: CollectionBehavior(DisableTestParallelization=true)]

public class CommInterfaceTests : IDisposable
{
	Process dvr;
	List<string> printed=new List<string>();

	static CommInterfaceTests()
	{
		// The build copies the program's files beside the tests.
		Globals.ApplicationPath=AppDomain.CurrentDomain.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar)
			+Path.DirectorySeparatorChar;
	}

	/// <summary>
	/// Starts the stand-in DVR of site SITE1 with 4 cameras and user admin:admin on a free port,
	/// and gives the site that ConfigParser reads from a config line with this password.
	/// </summary>
	SiteInfo StartDvr(string password)
	{
		TcpListener free=new TcpListener(IPAddress.Loopback, 0);
		free.Start();
		int port=((IPEndPoint) free.LocalEndpoint).Port;
		free.Stop();
		ProcessStartInfo start=new ProcessStartInfo("mono", "NetpromaxDvr.exe "+port+" admin admin SITE1 4");
		start.WorkingDirectory=Globals.ApplicationPath;
		start.UseShellExecute=false;
		start.RedirectStandardOutput=true;
		dvr=Process.Start(start);
		dvr.OutputDataReceived+=delegate(object sender, DataReceivedEventArgs e) { lock (printed) printed.Add(e.Data); };
		dvr.BeginOutputReadLine();
		Assert.True(PumpUntil(() => Printed("listening")));
		string config=Path.GetTempFileName();
		File.WriteAllText(config, "1,127.0.0.1,"+port+",admin,"+password+",SITE1\n");
		return (SiteInfo) new ConfigParser(config).sites[0];
	}

	bool Printed(string text)
	{
		lock (printed) return printed.Any(line => line!=null && line.Contains(text));
	}

	static bool PumpUntil(Func<bool> done, int seconds=10)
	{
		for (DateTime end=DateTime.Now.AddSeconds(seconds); !done(); Thread.Sleep(20))
		{
			if (DateTime.Now>end) return false;
			Application.DoEvents();
		}
		return true;
	}

	/// <summary>
	/// Connects and shows the view as ConnectForm does, and gives its first frame.
	/// </summary>
	static Bitmap ConnectAndView(CommInterface ni, out ViewForm view)
	{
		Bitmap frame=null;
		Assert.True(ni.Connect());
		view=new ViewForm(ni);
		ni.displayForm=view;
		ni.FrameReady+=delegate(Bitmap curFrame) { frame=curFrame; };
		view.Show();
		Assert.True(PumpUntil(() => frame!=null));
		return frame;
	}

	public void Dispose()
	{
		if (dvr!=null && !dvr.HasExited) dvr.Kill();
	}

	[Fact]
	public void ShowsTheChosenCameraUntilDisconnected()
	{
		CommInterface ni=new CommInterface();
		ni.Site=StartDvr("admin");
		ni.CameraNumber=3;
		ViewForm view;
		Bitmap frame=ConnectAndView(ni, out view);
		Assert.Equal(new Size(320, 240), frame.Size);
		Assert.True(Printed("/SITE1/3.jpg 200"));

		ni.Disconnect();
		bool raised=false;
		ni.FrameReady+=delegate { raised=true; };
		Assert.False(PumpUntil(() => raised, 2));
		view.Dispose();
	}

	[Fact]
	public void ConnectRefusesAWrongPasswordAndThrowsWhenNoDvrAnswers()
	{
		CommInterface ni=new CommInterface();
		ni.Site=StartDvr("wrong");
		Assert.False(ni.Connect());
		dvr.Kill();
		dvr.WaitForExit();
		Assert.Throws<WebException>(() => ni.Connect());
	}

	[Fact]
	public void ACameraPastTheDvrsCountGetsTheErrorImage()
	{
		CommInterface ni=new CommInterface();
		ni.Site=StartDvr("admin");
		ni.CameraNumber=5;
		ni.ErrorImage=new Bitmap(1, 1);
		ViewForm view;
		Assert.Same(ni.ErrorImage, ConnectAndView(ni, out view));
		ni.Disconnect();
		view.Dispose();
	}

	[Fact]
	public void StoppingTheDvrClosesTheView()
	{
		CommInterface ni=new CommInterface();
		ni.Site=StartDvr("admin");
		ni.CameraNumber=1;
		ViewForm view;
		ConnectAndView(ni, out view);
		dvr.Kill();
		Assert.True(PumpUntil(() => view.IsDisposed));
	}

	class ViewWithButtons : ViewForm
	{
		public ViewWithButtons(CommInterface ni) : base(ni) { }
		public string Up() { btnUpClick(this, EventArgs.Empty); return Controls.OfType<Label>().Single().Text; }
		public string Down() { btnDownClick(this, EventArgs.Empty); return Controls.OfType<Label>().Single().Text; }
	}

	[Fact]
	public void UpAndDownStepTheCameraWithin1To16()
	{
		CommInterface ni=new CommInterface();
		ni.CameraNumber=2;
		ViewWithButtons view=new ViewWithButtons(ni);
		Assert.Equal("1", view.Up());
		Assert.Equal("1", view.Up());
		ni.CameraNumber=15;
		Assert.Equal("16", view.Down());
		Assert.Equal("16", view.Down());
		Assert.Equal(16, ni.CameraNumber);
		view.Dispose();
	}
}
