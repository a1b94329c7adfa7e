/*
 * A new record's ID and table, registered in SEQUNCES once its document is saved.
 */
namespace DepoSevk
{
    public class seqRec
    {
        public long Id { get; set; }
        public string table { get; set; }

        /// <summary>
        /// The caller runs this text as it is, so the ID, table and Basic.PcId stand in it.
        /// </summary>
        public string GetInsert()
        {
            return "INSERT INTO SEQUNCES (ID,TABLO,KOD_PC) VALUES (" + Id.ToString() + ",'" + table.Replace("'", "''") + "'," + Basic.PcId.ToString() + ")";
        }
    }
}
