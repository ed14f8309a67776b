namespace EvraRen
{
	class Globals
	{
		/// <summary>
		/// Always ends with a backslash. Main sets it before any form is built.
		/// </summary>
		public static string ApplicationPath;
	}
}
