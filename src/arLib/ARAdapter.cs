using Npgsql;

namespace ra.ce.fin.arLib
{
	/// <summary>The adapter that saves AR documents.</summary>
	public class ARAdapter
	{
		public static NpgsqlDataAdapter adInvArBoth;

		public static void SetInvArBothAdapter() { adInvArBoth = new NpgsqlDataAdapter(); }
	}
}
