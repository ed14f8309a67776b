/*
 * Writes config text to a temp file and checks the sites that ConfigParser lists from it.
 */
using System.Collections;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using EvraRen;
using Netpromax;
using Xunit;

public class ConfigParserTests
{
	static ConfigParser Parse(string text)
	{
		string path=Path.GetTempFileName();
		File.WriteAllText(path, text);
		return new ConfigParser(path);
	}

	[Fact]
	public void ReadsEverySiteInOrderWithAHighPort()
	{
		ConfigParser cp=Parse("1,127.0.0.1,8081,admin,secret,SITE1\n2,localhost,37777,guest,word,SITE2\n");
		Assert.Equal(new string[] { "SITE1", "SITE2" }, cp.sites.Cast<SiteInfo>().Select(site => site.sitecode));
		SiteInfo high=(SiteInfo) cp.sites[1];
		// 37777 is above a short's range, and the boxed port equals (ushort) 37777 only if it is
		// read as a ushort.
		Assert.Equal(new object[] { "localhost", (ushort) 37777, "guest", "word" },
			new object[] { high.ip, high.port, high.username, high.password });
	}

	[Fact]
	public void ALineThatFailsEndsTheList()
	{
		ConfigParser cp=Parse("1,127.0.0.1,8081,a,b,SITE1\n2,127.0.0.1,70000,a,b,SITE2\n3,127.0.0.1,8083,a,b,SITE3\n");
		Assert.Single(cp.sites);
	}

	[Fact]
	public void AMissingFileLeavesTheListEmpty()
	{
		// ConfigParser tells of the missing file in a MessageBox: close it as soon as it shows.
		Timer timer=new Timer();
		timer.Interval=100;
		// The copy lets Close remove forms from OpenForms during the loop; this Forms timer ticks
		// only while the message box pumps messages.
		timer.Tick+=delegate { foreach (Form form in new ArrayList(Application.OpenForms)) form.Close(); };
		timer.Start();
		ConfigParser cp=new ConfigParser(Path.Combine(Path.GetTempPath(), "no such config.ini"));
		timer.Dispose();
		Assert.Empty(cp.sites);
	}
}
