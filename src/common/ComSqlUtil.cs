/*
 * Attaches generated insert, update and delete commands to an adapter within a transaction, and
 * detaches them again.
 */
using Npgsql;

namespace ra.ce.common
{
	public class ComSqlUtil
	{
		/// <summary>Gives the adapter the insert, update and delete commands that the flags name, in that transaction.</summary>
		public static void SetTrans(ref NpgsqlDataAdapter adapter, NpgsqlTransaction trans, bool insert, bool update, bool delete)
		{
			// NpgsqlCommandBuilder derives the commands from the adapter's SelectCommand. The
			// adapter must therefore have run a select first, and update and delete also need key
			// column information in that select.
			NpgsqlCommandBuilder builder = new NpgsqlCommandBuilder(adapter);
			if (insert)
			{
				adapter.InsertCommand = builder.GetInsertCommand();
				adapter.InsertCommand.Transaction = trans;
			}
			if (update)
			{
				adapter.UpdateCommand = builder.GetUpdateCommand();
				adapter.UpdateCommand.Transaction = trans;
			}
			if (delete)
			{
				adapter.DeleteCommand = builder.GetDeleteCommand();
				adapter.DeleteCommand.Transaction = trans;
			}
		}

		public static void FreeTrans(ref NpgsqlDataAdapter adapter)
		{
			// The SelectCommand is left in place, so the adapter can still refill its table.
			adapter.InsertCommand = null;
			adapter.UpdateCommand = null;
			adapter.DeleteCommand = null;
		}
	}
}
