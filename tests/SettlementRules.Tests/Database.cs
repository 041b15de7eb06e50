using Npgsql;

namespace SettlementRules.Tests
{
    /// <summary>
    /// Reads the tests' database directly, to check what the program stored.
    /// </summary>
    public static class Database
    {
        public static long Count(string table)
        {
            using var connection = new NpgsqlConnection("Host=127.0.0.1;Port=5432;Database=settlementrules_test;Username=settlement;Password=settlement");
            connection.Open();
            return (long)new NpgsqlCommand($"SELECT count(*) FROM {table}", connection).ExecuteScalar();
        }
    }
}
