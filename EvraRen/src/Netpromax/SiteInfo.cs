namespace Netpromax
{
	/// <summary>
	/// One site of config.ini: where its DVR answers and how to log in to it.
	/// </summary>
	public class SiteInfo
	{
		public string ip;
		public ushort port;
		public string username;
		public string password;
		public string sitecode;
	}
}
