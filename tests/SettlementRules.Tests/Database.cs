using Npgsql;

namespace SettlementRules.Tests
{
    /// <summary>
    /// Reads the tests' database directly, to check what the program stored.
    /// </summary>
    public static class Database
    {
        public const string ConnectionString = "Host=127.0.0.1;Port=5432;Database=settlementrules_test;Username=settlement;Password=settlement";

        public static long Count(string table) => (long)Scalar($"SELECT count(*) FROM {table}");

        /// <summary>
        /// The first column of the first row; the values are the parameters @p0, @p1, ...
        /// </summary>
        public static object Scalar(string sql, params object[] values)
        {
            using var connection = new NpgsqlConnection(ConnectionString);
            connection.Open();
            using var command = new NpgsqlCommand(sql, connection);
            for (var i = 0; i < values.Length; i++)
            {
                command.Parameters.AddWithValue($"p{i}", values[i]);
            }
            return command.ExecuteScalar();
        }
    }
}
