/*
 * Holds one database's connection settings both as separate fields and as a connection string. The
 * first constructor builds the string from the fields with SqlConnectionStringBuilder. The second
 * takes a string, appends an application name when needed, and splits it back into fields.
 * ConnectionStringChange and ConfigParamSet replace the string and re-parse it, while direct edits
 * to the public fields are not written back to connectionString.
 */
using System.Data.SqlClient;
using System.Globalization;

namespace DepoSevk
{
    public class DataBaseInfo
    {
        public DataBaseInfo() { }

        private string name { get; set; }

        public string hostName;
        public string userId;
        public string password;
        public string catalogName;
        public string connectionString;
        /// <summary>
        /// Parsing only ever sets this to true, so a true value survives a later parse of a string
        /// that lacks the key.
        /// </summary>
        public bool IntegratedSecurity;

        /// <summary>
        /// Upper-casing uses this fixed culture, so 'i' becomes 'I' on any machine culture and keys
        /// such as Initial Catalog still match.
        /// </summary>
        private CultureInfo cultureInfo = new CultureInfo("EN");

        public DataBaseInfo(string name, string hostName, string userId, string password, string catalogName)
        {
            this.name = name;
            this.hostName = hostName;
            this.userId = userId;
            this.password = password;
            this.catalogName = catalogName;
            // IntegratedSecurity is still at its default false when this runs, so the built
            // string uses the given user ID and password.
            this.connectionString = this.ConnectionStringBuild();
        }

        public DataBaseInfo(string name, string connectionString)
        {
            this.name = name;
            if (connectionString != null)
            {
                // Each ';' segment's key, the text before '=', is tested: one that starts with
                // Application and ends with Name stops the search and leaves the string as given;
                // otherwise ';Application Name=Erp12 Depo Sevk' is appended.
                string[] connectionList = connectionString.Split(';');
                bool editConnectionString = true;
                foreach (string connect in connectionList)
                {
                    string anahtar = connect.Split('=')[0].Trim();
                    if (anahtar.StartsWith("Application") && anahtar.EndsWith("Name"))
                    {
                        editConnectionString = false;
                        break;
                    }
                }
                if (editConnectionString)
                {
                    connectionString = connectionString + ";Application Name=Erp12 Depo Sevk";
                }
            }
            this.connectionString = connectionString;
            this.ConnectionStringParse();
        }



        public string ConnectionStringBuild()
        {
            // MultipleActiveResultSets is forced off and the application name is fixed, whatever
            // the fields hold.
            SqlConnectionStringBuilder b = new SqlConnectionStringBuilder()
            {
                DataSource = this.hostName,
                UserID = this.userId,
                Password = this.password,
                InitialCatalog = this.catalogName,
                IntegratedSecurity = this.IntegratedSecurity,
                MultipleActiveResultSets =false,
                ApplicationName = "Erp12 Depo Sevk",

            };
            return b.ConnectionString;
        }

        public void ConnectionStringChange(string connectionString)
        {
            this.connectionString = connectionString;
            // Unlike the string constructor, this does not append an application name;
            // ConfigParamSet behaves the same way.
            this.ConnectionStringParse();
        }

        public void ConnectionStringParse()
        {
            if (connectionString == null || connectionString.Trim().Equals(string.Empty))
            {
                this.hostName = "";
                this.userId = "";
                this.password = "";
                this.catalogName = "";
                if (this.name == null) this.name = "";
            }
            else
            {
                // Both branches clear the four text fields first, so keys missing from the new
                // string come out empty instead of keeping old values; name is filled in only when
                // null.
                this.hostName = "";
                this.userId = "";
                this.password = "";
                this.catalogName = "";
                if (this.name == null) this.name = "";
                var parse = connectionString.Split(';');
                if (parse.Length != 0)
                {
                    foreach (var item in parse)
                    {
                        // Keys match by substring on the upper-cased segment, and the value is the
                        // text after the first '=': 'Data Source=srv01' gives hostName 'srv01' and
                        // 'Initial Catalog=Depo' gives catalogName 'Depo'. Spaces around '=' stay
                        // in the value.
                        if (item.ToUpper(cultureInfo).Contains("DATA SOURCE"))
                        {
                            var parseConfig = item.Split('=');
                            if (parseConfig.Length != 0)
                            {
                                this.hostName = parseConfig[1];
                            }
                        }
                        if (item.ToUpper(cultureInfo).Contains("INITIAL CATALOG"))
                        {
                            var parseConfig = item.Split('=');
                            if (parseConfig.Length != 0)
                            {
                                this.catalogName = parseConfig[1];
                            }
                        }
                        if (item.ToUpper(cultureInfo).Contains("INTEGRATED SECURITY"))
                        {
                            var parseConfig = item.Split('=');
                            if (parseConfig.Length > 1 && parseConfig[1].Trim().ToUpper(cultureInfo).Equals("TRUE"))
                            {
                                this.IntegratedSecurity = true;
                            }
                        }
                        if (item.ToUpper(cultureInfo).Contains("USER ID"))
                        {
                            var parseConfig = item.Split('=');
                            if (parseConfig.Length != 0)
                            {
                                this.userId = parseConfig[1];
                            }
                        }

                        if (item.ToUpper(cultureInfo).Contains("PASSWORD"))
                        {
                            var parseConfig = item.Split('=');
                            if (parseConfig.Length != 0)
                            {
                                this.password = parseConfig[1];
                            }
                        }

                    }
                }
            }
        }

        public void ConfigParamSet(string name, string connectionString)
        {
            this.name = name;
            this.connectionString = connectionString;
            this.ConnectionStringParse();
        }

        /// <summary>
        /// These return the fields as they currently stand, which after a direct field assignment
        /// may no longer match ConnectionString().
        /// </summary>
        public string HostName()
        {
            return this.hostName;
        }

        public string UserId()
        {
            return this.userId;
        }

        public string Password()
        {
            return this.password;
        }

        public string DatabaseCatalog()
        {
            return this.catalogName;
        }

        public string ConnectionString()
        {
            return this.connectionString;
        }

        public string Name()
        {
            return this.name;
        }

        /// <summary>
        /// Renames without touching the connection string or the other fields.
        /// </summary>
        public void SetName(string newName)
        {
            this.name = newName;
        }
    }
}
