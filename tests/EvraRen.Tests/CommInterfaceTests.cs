/*
 * Drives CommInterface against a NetpromaxDvr process that each test starts on a free loopback
 * port, reading the site through ConfigParser as the program does. The test thread owns the forms
 * and pumps their messages in PumpUntil, so frames that the background thread passes with Invoke
 * arrive here. Dispose disconnects before it disposes the view and kills the process.
 */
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
	CommInterface ni=new CommInterface();
	ViewForm view;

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
		// Binding port 0 makes the system pick a free port, which is released at once so the DVR
		// process can bind it.
		TcpListener free=new TcpListener(IPAddress.Loopback, 0);
		free.Start();
		int port=((IPEndPoint) free.LocalEndpoint).Port;
		free.Stop();
		ProcessStartInfo start=new ProcessStartInfo("mono", "NetpromaxDvr.exe "+port+" admin admin SITE1 4");
		start.WorkingDirectory=Globals.ApplicationPath;
		start.UseShellExecute=false;
		start.RedirectStandardOutput=true;
		dvr=Process.Start(start);
		// Output lines arrive on another thread, hence the lock shared with Printed; Data is null
		// at the end of the stream.
		dvr.OutputDataReceived+=delegate(object sender, DataReceivedEventArgs e) { lock (printed) printed.Add(e.Data); };
		dvr.BeginOutputReadLine();
		// Waits for the DVR's startup line so that Connect does not run before the DVR listens.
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
		// Polls every 20 ms. DoEvents runs the Invoke calls queued by CommInterface's frame
		// thread, since this thread owns the forms. Returns false once the given seconds pass.
		for (DateTime end=DateTime.Now.AddSeconds(seconds); !done(); Thread.Sleep(20))
		{
			if (DateTime.Now>end) return false;
			Application.DoEvents();
		}
		return true;
	}

	/// <summary>
	/// Connects to the stand-in on this camera and shows the view as ConnectForm does, and gives
	/// its first frame.
	/// </summary>
	Bitmap ConnectAndView(int camera)
	{
		Bitmap frame=null;
		ni.Site=StartDvr("admin");
		ni.CameraNumber=camera;
		Assert.True(ni.Connect());
		view=new ViewForm(ni);
		// Set after Connect: until then OnDisplayThread finds no form, drops each frame and keeps
		// the loop running.
		ni.displayForm=view;
		ni.FrameReady+=delegate(Bitmap curFrame) { frame=curFrame; };
		// Show creates the handle that OnDisplayThread needs before it invokes.
		view.Show();
		Assert.True(PumpUntil(() => frame!=null));
		return frame;
	}

	public void Dispose()
	{
		ni.Disconnect();
		if (view!=null) view.Dispose();
		if (dvr!=null && !dvr.HasExited) dvr.Kill();
	}

	[Fact]
	public void ShowsTheChosenCameraUntilDisconnected()
	{
		Bitmap frame=ConnectAndView(3);
		Assert.Equal(new Size(320, 240), frame.Size);
		// Matches the DVR's log line, which gives the path and then the status.
		Assert.True(Printed("/SITE1/3.jpg 200"));

		ni.Disconnect();
		bool raised=false;
		ni.FrameReady+=delegate { raised=true; };
		// Two seconds span about four 500 ms frame intervals, and the new handler must not run in
		// any of them after Disconnect.
		Assert.False(PumpUntil(() => raised, 2));
	}

	[Fact]
	public void ConnectRefusesAWrongPasswordAndThrowsWhenNoDvrAnswers()
	{
		ni.Site=StartDvr("wrong");
		Assert.False(ni.Connect());
		dvr.Kill();
		dvr.WaitForExit();
		// The killed DVR gives no response, so Connect rethrows instead of returning false.
		Assert.Throws<WebException>(() => ni.Connect());
	}

	[Fact]
	public void ACameraPastTheDvrsCountGetsTheErrorImage()
	{
		ni.ErrorImage=new Bitmap(1, 1);
		// Camera 5 is past the DVR's 4 cameras, so it answers 404 and the same ErrorImage instance
		// is passed on.
		Assert.Same(ni.ErrorImage, ConnectAndView(5));
	}

	[Fact]
	public void StoppingTheDvrClosesTheView()
	{
		ConnectAndView(1);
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
		ni.CameraNumber=2;
		ViewWithButtons buttons=new ViewWithButtons(ni);
		view=buttons;
		Assert.Equal("1", buttons.Up());
		Assert.Equal("1", buttons.Up());
		ni.CameraNumber=15;
		Assert.Equal("16", buttons.Down());
		Assert.Equal("16", buttons.Down());
		Assert.Equal(16, ni.CameraNumber);
	}
}
