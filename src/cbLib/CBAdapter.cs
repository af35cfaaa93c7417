/*
 * Holds one shared static adapter for each cash book table. Each Set method replaces its field
 * with a new adapter that has no commands, and a reference taken earlier keeps the old adapter.
 */
using Npgsql;

namespace ra.ce.fin.cbLib
{
	/// <summary>The adapters that save cash book documents.</summary>
	public class CBAdapter
	{
		public static NpgsqlDataAdapter adCBBoth;
		public static NpgsqlDataAdapter adCBHdr;
		public static NpgsqlDataAdapter adCBItm;
		public static NpgsqlDataAdapter adCBItmGL;
		public static NpgsqlDataAdapter adCBJob;

		public static void SetCBBothAdapter() { adCBBoth = new NpgsqlDataAdapter(); }
		public static void SetCBHdrAdapter() { adCBHdr = new NpgsqlDataAdapter(); }
		public static void SetCBItmAdapter() { adCBItm = new NpgsqlDataAdapter(); }
		public static void SetCBItmGLAdapter() { adCBItmGL = new NpgsqlDataAdapter(); }
		public static void SetCBJobAdapter() { adCBJob = new NpgsqlDataAdapter(); }
	}
}
