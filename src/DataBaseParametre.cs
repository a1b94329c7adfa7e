/*
 * Carries one SQL parameter's name, type name and value as strings, plus a size, as ReportDesign
 * builds @DOSYA with type ntext for its update.
 */
namespace DepoSevk
{
    public class DataBaseParametre
    {
        public string ParametreName { get; set; }
        public string ParametreType { get; set; }
        public string ParametreValue { get; set; }
        public int TypeSize { get; set; }

        public DataBaseParametre() { }

        /// <summary>
        /// TypeSize is left at 0 here, the same as the four-argument form given 0.
        /// </summary>
        public DataBaseParametre(string name, string Type, string Value)
        {
            this.ParametreName = name;
            this.ParametreType = Type;
            this.ParametreValue = Value;
            this.TypeSize = 0;
        }
        public DataBaseParametre(string name, string Type, string Value, int typeSize)
        {
            this.ParametreName = name;
            this.ParametreType = Type;
            this.ParametreValue = Value;
            this.TypeSize = typeSize;
        }
    }
}
