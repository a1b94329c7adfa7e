// Stand-in for the FastReport library used by the warehouse dispatch program: data dictionary and connection.
using System.Collections.Generic;

namespace FastReport.Data
{
    /// <summary>A SQL Server connection; #SQL sources run on the first one in Dictionary.Connections.</summary>
    public class MsSqlDataConnection
    {
        public string Name { get; set; }
        public bool LoginPrompt { get; set; }
        /// <summary>Seconds, passed to each query's SqlCommand.</summary>
        public int CommandTimeout { get; set; } = 30;
        public string ConnectionString { get; set; }
    }

    public class Dictionary
    {
        public List<MsSqlDataConnection> Connections { get; } = new List<MsSqlDataConnection>();
    }
}
