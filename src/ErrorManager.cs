/// <summary>
/// Notices by their string-table id.
/// </summary>
public class ErrorManager
{
	/// <summary>The music and sound switches' notices, as the settings panel shows them.</summary>
	public static class getErrorNotice
	{
		public const int ERROR_23 = 23; // music on
		public const int ERROR_24 = 24; // music off
		public const int ERROR_25 = 25; // sound on
		public const int ERROR_26 = 26; // sound off
	}
}
