namespace EvraRen
{
	class Globals
	{
		/// <summary>
		/// Always ends with a directory separator. Main sets it before any form is built.
		/// </summary>
		public static string ApplicationPath;
	}
}
