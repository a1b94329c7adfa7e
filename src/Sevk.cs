/*
 * Collects stock lines for a warehouse document in the in-memory table tbSevk and writes them to
 * the database as a location request, a transfer, a consumption or a waste document. Lines are
 * added by scanning a barcode, a stock code or a stock id, by pulling every unit of a special-code
 * group, or by reading lines from the local POS database. Every change rewrites tbSevk as JSON to
 * Basic.sevkiyatBelge, so LoadLastFile can restore an unsaved list after a restart. Each save
 * method builds a header insert, one detail insert per non-zero line and optional links to open
 * request lines from tbSevkTalep, then runs them all in one Program.DL.ExeCute call. Ids drawn
 * from Program.DL.GetSequences are collected in seqList and written back with their seqRec inserts
 * only after that call succeeds.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;

namespace DepoSevk
{
    /// <summary>
    /// Holds the working list and the per-save state. Call a search method, or PosFisYukle, to fill
    /// tbSevk, optionally fill tbSevkTalep, then call one save method, which empties the list when
    /// it succeeds.
    /// </summary>
    public class Sevk    {

        /// <summary>
        /// Working list of lines with the columns made in CreateSevkTable. Its auto-increment ID is
        /// the key used by MiktarDegis and SatirSil.
        /// </summary>
        public DataTable tbSevk { get; set; }
        /// <summary>
        /// Open request lines used by TalepLinkEkle, filled from outside. It must carry KALAN,
        /// LOKASYON, HANGI_LOKASYONDAN, STOK, STOK_BIRIM, LOKASYONTALEP and ID. When it is null or
        /// has no rows, transfers are saved without request links.
        /// </summary>
        public DataTable tbSevkTalep { get; set; }

        /// <summary>
        /// Account id read once in the constructor and written to the CARI column of every FIS
        /// header built here.
        /// </summary>
        public long vCari;
 
        /// <summary>
        /// Header id of the last successful save, read by the caller afterwards. SevkKaydet,
        /// SevkKaydetToplu, SarfKaydet and FireKaydet set it to 0 first, so a failed save from
        /// those methods leaves 0. TalepKaydet does not reset it first.
        /// </summary>
        public long lastRecId;
        /// <summary>
        /// Ids drawn during the current save, each with the table it belongs to. Each save clears
        /// it at the start, the header and detail builders and TalepLinkEkle append to it, and each
        /// entry's GetInsert statement runs after the main statements succeed.
        /// </summary>
        List<seqRec> seqList = new List<seqRec>();

        /// <summary>
        /// Creates the table before reading the default account, so tbSevk exists even if reading
        /// the ERP constant throws.
        /// </summary>
        public Sevk()
        {          
            CreateSevkTable();
            vCari = Convert.ToInt64(Basic.ErpFirmaSabitleri["VARSAYILANCARI"]);
        }

        /// <summary>
        /// Defines the schema that TableSave serializes and LoadLastFile reads back. Only the
        /// special-code StokBul fills SSB. CARPAN is the unit's factor and is copied from
        /// STOK_STOK_BIRIM.
        /// </summary>
        private void CreateSevkTable()
        {
            tbSevk = new DataTable();           
            // Row ids start at 1 and grow by 1 for each added row, giving MiktarDegis and SatirSil
            // a stable handle even when two rows share a barcode.
            tbSevk.Columns.Add(new DataColumn("ID", System.Type.GetType("System.Int32")) { AutoIncrement = true, AutoIncrementSeed = 1, AutoIncrementStep = 1 });
            tbSevk.Columns.Add(new DataColumn("BARKOD", System.Type.GetType("System.String")));
            tbSevk.Columns.Add(new DataColumn("MIKTAR", System.Type.GetType("System.Decimal")));
            tbSevk.Columns.Add(new DataColumn("BIRIM", System.Type.GetType("System.String")));
            tbSevk.Columns.Add(new DataColumn("AD", System.Type.GetType("System.String")));
            tbSevk.Columns.Add(new DataColumn("STOK", System.Type.GetType("System.Int64")));
            tbSevk.Columns.Add(new DataColumn("STOK_BIRIM", System.Type.GetType("System.Int64")));
            tbSevk.Columns.Add(new DataColumn("CARPAN", System.Type.GetType("System.Decimal")));
            tbSevk.Columns.Add(new DataColumn("SSB", System.Type.GetType("System.Int64")));
        }

        /// <summary>
        /// Overwrites the backup file with the whole current table. Each method that changes tbSevk
        /// calls this, so the file mirrors the list until a save succeeds and deletes it.
        /// </summary>
        internal void TableSave()
        {
            string json = JsonConvert.SerializeObject(tbSevk);
            File.WriteAllText(Basic.sevkiyatBelge, json);

        }

        /// <summary>
        /// Turns one scanned string into a line and returns whether a line was added. "---CODE"
        /// looks up by stock code, "##123" by stock id, and "N*BARCODE" adds the barcode with
        /// quantity N. Any other non-empty text is looked up as a barcode with quantity 1. Empty
        /// input returns false at once.
        /// </summary>
        public bool BarkodBul(string barkod)
        {

            // Every "---" is removed, not just the leading one, and the result is passed
            // untrimmed. "---ABC" searches "ABC", and "--- ABC" searches " ABC". A bare "---"
            // fails the length check and continues on as a barcode lookup.
            if (barkod.StartsWith("---") && barkod.Replace("---", "").Trim().Length > 0)
            {
                //Stok Kodu ile Direkt Kayıt
               return StokBul(barkod.Replace("---", ""));                
            }

            else if (barkod.StartsWith("##") && long.TryParse(barkod.Replace("##", "").Trim(), out long stokId))
            {
                // "##42" looks up stock 42. If the text after "##" does not parse as a long,
                // control falls through and the whole string is tried as a barcode.
                return StokBul(stokId);               
            }

            else if (barkod == "")
                return false;



            // The default multiplier becomes MIKTAR, so a plain barcode scan adds a line with
            // quantity 1.
            decimal carpan = 1;
            string barkodStr = barkod;
            // A '*' at index 0 is not treated as a multiplier. For "3*8690001", carpan becomes 3
            // and barkodStr becomes "8690001". If the prefix does not parse under the current
            // culture, TryParse leaves carpan at 0 and the line is added with MIKTAR 0, which the
            // save methods skip. Only the text between the first and second '*' is used as the
            // barcode.
            if (barkod.Contains("*") && barkod.IndexOf('*') > 0)
            {
                decimal.TryParse(barkod.Split('*')[0], out carpan);
                barkodStr = barkod.Split('*')[1];
            }

 



            // Fetches one row for the barcode with its stock, unit and unit factor. AD gets the
            // order factor appended in brackets, formatted with the tr-tr culture with ",000"
            // removed: a factor of 12 formats as "12,000" and shows as " [12]". With no factor, a
            // single space is appended. Single quotes in the barcode are doubled.
            string detayKmt = $@"SELECT TOP 1 STOK_STOK_BIRIM.STOK,STOK.KOD,STOK.AD+CASE WHEN ISNULL(STOK_STOK_BIRIM.SIPARIS_CARPANI,0)=0 THEN ' ' ELSE ' ['+REPLACE(format(STOK_STOK_BIRIM.SIPARIS_CARPANI,'#,#0.000','tr-tr'),',000','')+']' END AS AD,STOK_STOK_BIRIM.STOK_BIRIM,STOK_STOK_BIRIM.CARPAN,STOK_BIRIM.AD BIRIM
FROM STOK_BARKOD 
INNER JOIN STOK_STOK_BIRIM ON STOK_STOK_BIRIM.ID=STOK_BARKOD.STOK_STOK_BIRIM
INNER JOIN STOK_BIRIM ON STOK_BIRIM.ID=STOK_STOK_BIRIM.STOK_BIRIM
INNER JOIN STOK ON STOK.ID=STOK_STOK_BIRIM.STOK
WHERE STOK_BARKOD.BARKOD='{barkodStr.Replace("'", "''")}'";

            DataTable dtBarkod = new DataTable("BARKOD");
            // TableFill replaces dtBarkod through the ref parameter, which is why the null check
            // follows.
            Program.DL.TableFill(ref dtBarkod, detayKmt, Program.DBI);
            if (dtBarkod != null && dtBarkod.Rows.Count > 0)
            {
                // BARKOD stores the barcode without its multiplier prefix. SSB is not set on this
                // path.
                DataRow r = tbSevk.NewRow();
                r["BARKOD"] = barkodStr;
                r["MIKTAR"] = carpan;
                r["BIRIM"] = dtBarkod.Rows[0]["BIRIM"];
                r["AD"] = dtBarkod.Rows[0]["AD"];
                r["STOK"] = dtBarkod.Rows[0]["STOK"];
                r["STOK_BIRIM"] = dtBarkod.Rows[0]["STOK_BIRIM"];
                r["CARPAN"] = dtBarkod.Rows[0]["CARPAN"];
                tbSevk.Rows.Add(r);
                dtBarkod.Dispose();
                // The line is persisted right away, so a crash after the scan keeps it.
                TableSave();
                return true;
            }


            // No matching barcode leaves tbSevk unchanged.
            return false;

        }

        /// <summary>
        /// Adds every unit of the active stocks whose special-code column number ozelKodSira equals
        /// ozelKodId, skipping units flagged KT_SEVKIYATTA_GELMESIN. ozelKodSira 2 reads
        /// STOK_OZEL_KOD_2. Each line is added with MIKTAR 0 so quantities can be filled in later
        /// through MiktarDegis. The method returns true whenever the query finds rows, even if all
        /// of them were already in the list.
        /// </summary>
        public bool StokBul(int ozelKodSira, long ozelKodId, bool varsayilan)
        {

            string detayKmt = $@"SELECT STOK_STOK_BIRIM.STOK,STOK.KOD,STOK.AD+CASE WHEN ISNULL(STOK_STOK_BIRIM.SIPARIS_CARPANI,0)=0 THEN '' ELSE ' ['+REPLACE(format(STOK_STOK_BIRIM.SIPARIS_CARPANI,'#,#0.000','tr-tr'),',000','')+']' END AS AD,STOK_STOK_BIRIM.STOK_BIRIM,STOK_STOK_BIRIM.CARPAN,STOK_BIRIM.AD BIRIM
,STOK_BARKOD.BARKOD,STOK_STOK_BIRIM AS SSB
FROM STOK 
INNER JOIN STOK_STOK_BIRIM ON STOK_STOK_BIRIM.STOK=STOK.ID
INNER JOIN STOK_BIRIM ON STOK_BIRIM.ID=STOK_STOK_BIRIM.STOK_BIRIM
LEFT JOIN STOK_BARKOD ON STOK_BARKOD.STOK_STOK_BIRIM=STOK_STOK_BIRIM.ID
WHERE COALESCE(STOK.AKTIF,1)=1 AND ISNULL(STOK_STOK_BIRIM.KT_SEVKIYATTA_GELMESIN,0)=0 AND STOK.STOK_OZEL_KOD_{ozelKodSira}={ozelKodId}";

            // When varsayilan is true, only each stock's default unit is included.
            if (varsayilan)
                detayKmt += " AND STOK_STOK_BIRIM.VARSAYILAN=1";

            DataTable dtBarkod = new DataTable("BARKOD");
            Program.DL.TableFill(ref dtBarkod, detayKmt, Program.DBI);
            if (dtBarkod != null && dtBarkod.Rows.Count > 0)
            {
                foreach (DataRow item in dtBarkod.Rows)
                {
                    string barkod = item["BARKOD"].ToString();
                    // A barcode already present in tbSevk is not added again. A missing barcode
                    // from the LEFT JOIN comes back as DBNull, and ToString turns it into "" for
                    // this lookup.
                    DataRow[] bk = tbSevk.Select("BARKOD='" + barkod.Replace("'", "''") + "'");
                    if (bk == null || bk.Length == 0)
                    {
                        DataRow r = tbSevk.NewRow();
                        r["BARKOD"] = item["BARKOD"];
                        r["MIKTAR"] = 0;
                        r["BIRIM"] = item["BIRIM"];
                        r["AD"] = item["AD"];
                        r["STOK"] = item["STOK"];
                        r["STOK_BIRIM"] = item["STOK_BIRIM"];
                        r["CARPAN"] = item["CARPAN"];
                        // SSB carries the STOK_STOK_BIRIM id, which only this method fills.
                        r["SSB"] = item["SSB"];
                        tbSevk.Rows.Add(r);
                    }
                }
                dtBarkod.Dispose();
                TableSave();
                return true;
            }

            return false;
        }

        /// <summary>
        /// Adds one line for the stock with the given id, with MIKTAR 0. The LEFT JOIN keeps a
        /// stock that has no barcode, leaving BARKOD null. With TOP 1 and no ORDER BY, the server
        /// picks which unit and barcode row is returned when there are several. Unlike the
        /// special-code search, this query has no AKTIF filter.
        /// </summary>
        public bool StokBul(long stokId)
        {

            string detayKmt = $@"SELECT TOP 1 STOK_STOK_BIRIM.STOK,STOK.KOD,STOK.AD+CASE WHEN ISNULL(STOK_STOK_BIRIM.SIPARIS_CARPANI,0)=0 THEN '' ELSE ' ['+REPLACE(format(STOK_STOK_BIRIM.SIPARIS_CARPANI,'#,#0.000','tr-tr'),',000','')+']' END AS AD,STOK_STOK_BIRIM.STOK_BIRIM,STOK_STOK_BIRIM.CARPAN,STOK_BIRIM.AD BIRIM
,STOK_BARKOD.BARKOD
FROM STOK 
INNER JOIN STOK_STOK_BIRIM ON STOK_STOK_BIRIM.STOK=STOK.ID
INNER JOIN STOK_BIRIM ON STOK_BIRIM.ID=STOK_STOK_BIRIM.STOK_BIRIM
LEFT JOIN STOK_BARKOD ON STOK_BARKOD.STOK_STOK_BIRIM=STOK_STOK_BIRIM.ID
WHERE STOK.ID={stokId}";

            DataTable dtBarkod = new DataTable("BARKOD");
            Program.DL.TableFill(ref dtBarkod, detayKmt, Program.DBI);
            if (dtBarkod != null && dtBarkod.Rows.Count > 0)
            {
                DataRow r = tbSevk.NewRow();
                r["BARKOD"] = dtBarkod.Rows[0]["BARKOD"];
                r["MIKTAR"] = 0;
                r["BIRIM"] = dtBarkod.Rows[0]["BIRIM"];
                r["AD"] = dtBarkod.Rows[0]["AD"];
                r["STOK"] = dtBarkod.Rows[0]["STOK"];
                r["STOK_BIRIM"] = dtBarkod.Rows[0]["STOK_BIRIM"];
                r["CARPAN"] = dtBarkod.Rows[0]["CARPAN"];
                tbSevk.Rows.Add(r);
                dtBarkod.Dispose();
                TableSave();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Same as the stock-id search, but matches STOK.KOD with its single quotes doubled. The
        /// line also starts with MIKTAR 0.
        /// </summary>
        public bool StokBul(string stokKod)
        {

            string detayKmt = $@"SELECT TOP 1 STOK_STOK_BIRIM.STOK,STOK.KOD,STOK.AD+CASE WHEN ISNULL(STOK_STOK_BIRIM.SIPARIS_CARPANI,0)=0 THEN '' ELSE ' ['+REPLACE(format(STOK_STOK_BIRIM.SIPARIS_CARPANI,'#,#0.000','tr-tr'),',000','')+']' END AS AD,STOK_STOK_BIRIM.STOK_BIRIM,STOK_STOK_BIRIM.CARPAN,STOK_BIRIM.AD BIRIM
,STOK_BARKOD.BARKOD
FROM STOK 
INNER JOIN STOK_STOK_BIRIM ON STOK_STOK_BIRIM.STOK=STOK.ID
INNER JOIN STOK_BIRIM ON STOK_BIRIM.ID=STOK_STOK_BIRIM.STOK_BIRIM
LEFT JOIN STOK_BARKOD ON STOK_BARKOD.STOK_STOK_BIRIM=STOK_STOK_BIRIM.ID
WHERE STOK.KOD='{stokKod.Replace("'", "''")}'";

            DataTable dtBarkod = new DataTable("BARKOD");
            Program.DL.TableFill(ref dtBarkod, detayKmt, Program.DBI);
            if (dtBarkod != null && dtBarkod.Rows.Count > 0)
            {
                DataRow r = tbSevk.NewRow();
                r["BARKOD"] = dtBarkod.Rows[0]["BARKOD"];
                r["MIKTAR"] = 0;
                r["BIRIM"] = dtBarkod.Rows[0]["BIRIM"];
                r["AD"] = dtBarkod.Rows[0]["AD"];
                r["STOK"] = dtBarkod.Rows[0]["STOK"];
                r["STOK_BIRIM"] = dtBarkod.Rows[0]["STOK_BIRIM"];
                r["CARPAN"] = dtBarkod.Rows[0]["CARPAN"];
                tbSevk.Rows.Add(r);
                dtBarkod.Dispose();
                TableSave();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Appends lines from the local POS database given by Basic.PcPosLocalConnectionString, not
        /// from Program.DBI. It reads the detail rows whose POS_GECICI_IPTAL header has SATIR_MI=0
        /// and POS_GECICI equal to the given id. Quantities and factors are copied as stored, and
        /// existing lines in tbSevk are kept.
        /// </summary>
        public void PosFisYukle(long posGeciciId)
        {
            string detaySql = @"SELECT D.ID,D.BARKOD,D.MIKTAR,D.STOK_BIRIM,STOK.AD,B.AD AS BIRIM, D.STOK,D.CARPAN FROM POS_GECICI_DETAY_IPTAL AS D INNER JOIN POS_GECICI_IPTAL AS I ON I.ID=D.POS_GECICI_IPTAL INNER JOIN STOK ON STOK.ID=D.STOK INNER JOIN STOK_BIRIM B ON B.ID=D.STOK_BIRIM WHERE I.SATIR_MI=0 AND I.POS_GECICI=" + posGeciciId.ToString();
            DataTable dt = new DataTable("BARKOD");
            DataBaseInfo dbiLocal = new DataBaseInfo("Local", Basic.PcPosLocalConnectionString);
            Program.DL.TableFill(ref dt, detaySql,dbiLocal);
            if (dt != null && dt.Rows.Count > 0)
            {
                foreach (DataRow item in dt.Rows)
                {
                    DataRow r = tbSevk.NewRow();
                    r["BARKOD"] = item["BARKOD"];
                    r["MIKTAR"] = item["MIKTAR"];
                    r["BIRIM"] = item["BIRIM"];
                    r["AD"] = item["AD"];
                    r["STOK"] = item["STOK"];
                    r["STOK_BIRIM"] = item["STOK_BIRIM"];
                    r["CARPAN"] = item["CARPAN"];
                    tbSevk.Rows.Add(r);
                    // The file is rewritten after each appended row, so an interrupted load keeps
                    // the rows added so far.
                    TableSave();
                }
            }
        }

        /// <summary>
        /// Saves the non-zero lines as a location request addressed to karsiLokasyon and returns
        /// whether the statements ran. With gunlukKaydet, the lines are added to the earliest
        /// request already made that day for the same pair of locations instead of creating a new
        /// header. On success the list and backup file are cleared. On failure the list is kept and
        /// saved again for a retry.
        /// </summary>
        public bool TalepKaydet(DateTime tarih, long karsiLokasyon, bool gunlukKaydet)
        {

            List<string> sqlKomutlari = new List<string>();
            long fisId = 0;
            seqList.Clear();

            if (gunlukKaydet)
            {
                //Aynı güne ait bu gün önceden kaydedildi mi diye kontrol edilir. Eğer kaydedilmişse onun içine eklenir edilmemişse yeni kayıt alınır.
                fisId = Program.DL.GetInt64("SELECT TOP 1 ID FROM LOKASYONTALEP WHERE CAST(TARIH AS DATE)='" + tarih.ToString("yyyy-MM-dd") + "' AND LOKASYON=" + Basic.LokasyonId.ToString() + " AND HANGI_LOKASYONDAN=" + karsiLokasyon.ToString() + " ORDER BY ID", 0, Program.DBI);
            
            }
            // A new header is built only when none was found. An existing header's id is not added
            // to seqList, because it was already recorded when that header was created.
            if (fisId == 0)
            {
                TalepFisKaydet(ref sqlKomutlari, ref fisId, karsiLokasyon, tarih);
                seqList.Add(new seqRec() { Id = fisId, table = "LOKASYONTALEP" });
            }



            foreach (DataRow item in tbSevk.Rows)
            {
                long fisDetayId = Program.DL.GetSequences("LOKASYONTALEP_DETAY", Program.DBI);
                string barkod = item["BARKOD"].ToString().Replace("'", "''");
                decimal miktar = Convert.ToDecimal(item["MIKTAR"]);
                // Lines left at quantity 0, such as unfilled placeholders from the stock searches,
                // produce no detail row.
                if (miktar == 0) continue;
                long stok = Convert.ToInt64(item["STOK"]);
                long stokBirim = Convert.ToInt64(item["STOK_BIRIM"]);

                // "#0.#0" always gives two decimals, and the comma is replaced so cultures with a
                // decimal comma still produce a SQL literal: 2.5 becomes "2,50" under tr-TR, then
                // "2.50". More than two decimals are rounded away.
                string miktarTxt = miktar.ToString("#0.#0").Replace(",", ".");
                // The stock code is read with a separate query for each line. A missing stock
                // yields "".
                string kod = Program.DL.GetString("SELECT TOP 1 KOD FROM STOK WHERE ID="+stok.ToString(), "", Program.DBI).Replace("'", "''");
                string talepSatiri = "INSERT INTO LOKASYONTALEP_DETAY (ID,LOKASYONTALEP,STOK,BARKOD,STOK_BIRIM,KAB,HK_MIKTAR_FIS,MIKTAR,ACIKLAMA,KOD) VALUES (";
                // KAB is written as 0 and HK_MIKTAR_FIS as an empty string. KOD gets the code
                // looked up above.
                talepSatiri += $"{fisDetayId},{fisId},{stok},'{barkod}',{stokBirim},0,''," + miktarTxt + ",'','"+kod+"')";
                sqlKomutlari.Add(talepSatiri);
                seqList.Add(new seqRec() { Id = fisDetayId, table = "LOKASYONTALEP_DETAY" });

                
            }


            // The header and all detail inserts go to ExeCute in one list. The seqRec inserts run
            // one by one afterwards, and their results are not checked.
            if (Program.DL.ExeCute(sqlKomutlari, Program.DBI))
            {
                lastRecId = fisId;
                foreach (seqRec rec in seqList)
                {
                    Program.DL.ExeCute(rec.GetInsert(), Program.DBI);
                }

                tbSevk.Rows.Clear();
                // The backup file is deleted only if it exists, because the list may never have
                // been written to disk.
                if (File.Exists(Basic.sevkiyatBelge))
                    File.Delete(Basic.sevkiyatBelge);
                return true;
            }
            else
            {
                // Rewrites the backup so the unsaved lines survive a restart.
                TableSave();
                return false;
            }
           
        }

        /// <summary>
        /// Builds the same transfer document as SevkKaydet, but reads stock, price and tax data for
        /// all barcodes in one query and builds each detail row as a VALUES tuple in C#. All tuples
        /// go into a single FIS_DETAY insert. Request links are added after it so they follow the
        /// detail rows they refer to. Before executing, the full statement list is written to
        /// TCommandText.txt.
        /// </summary>
        public bool SevkKaydetToplu(DateTime tarih, long karsiLokasyon,string plaka="")
        {
            // Price list id used for the FIYAT join. Convert.ToInt64 throws if the ERP setting is
            // not numeric.
            long fiyatAd = Convert.ToInt64(Basic.ErpSetting["STOK_FIYAT_AD"].ToString());

            lastRecId = 0;
            seqList.Clear();
            long fisId = 0;
            List<string> sqlKomutlari = new List<string>();
            SevkFisKaydet(ref sqlKomutlari, ref fisId, karsiLokasyon, tarih, plaka);
            seqList.Add(new seqRec() { Id = fisId, table = "FIS" });



            List<string> barkodlar = new List<string>();
            // ToTable(true, ...) returns the distinct barcodes, so each barcode appears once in
            // the IN list even if it was scanned on several lines.
            foreach (DataRow item in tbSevk.DefaultView.ToTable(true,new string[] { "BARKOD" }).Rows)
            {
                barkodlar.Add(item["BARKOD"].ToString().Replace("'", "''"));
            }

            // When a barcode row has an IC_BARKOD, BARKOD returns that inner barcode and
            // KOLI_BARKODU returns the scanned one. Otherwise BARKOD is the scanned barcode and
            // KOLI_BARKODU is empty. A missing price becomes 0 through ISNULL.
            string toplu = $@"SELECT DISTINCT
 SSB.STOK,STOK.STOK_CINSI,SSB.STOK_BIRIM
,IIF(ISNULL(B.IC_BARKOD,'')='',B.BARKOD,B.IC_BARKOD) AS BARKOD
,IIF(ISNULL(B.IC_BARKOD,'')='','',B.BARKOD) AS KOLI_BARKODU
,1 DOVIZ_AD,SSB.CARPAN
,STOK.SON_ALIS_FIYAT
,STOK_VERGI.KDV_TOPTAN
,STOK.SERINO_ZORUNLU
,ISNULL(F.FIYAT,0) FIYAT
,STOK.PARTINO_ZORUNLU
,STOK.KOD
,SSB.STOK_BIRIM AMBALAJ_BIRIM,SSB.CARPAN AMBALAJ_CARPAN
FROM STOK_BARKOD AS B
INNER JOIN STOK_STOK_BIRIM AS SSB ON SSB.ID=B.STOK_STOK_BIRIM
INNER JOIN STOK ON STOK.ID=SSB.STOK
INNER JOIN STOK_VERGI ON STOK_VERGI.ID=STOK.STOK_VERGI
LEFT JOIN STOK_STOK_BIRIM_FIYAT F ON F.STOK_STOK_BIRIM=SSB.ID AND F.STOK_FIYAT_AD={fiyatAd}
WHERE B.BARKOD IN ('{string.Join("','", barkodlar)}');
";
            DataTable dt = new DataTable("STOKLAR");
            Program.DL.TableFill(ref dt, toplu, Program.DBI);

            List<string> sqlKalemleri = new List<string>();
            List<string> talepKmt = new List<string>();
            foreach (DataRow item in tbSevk.Rows)
            {

                decimal miktar = Convert.ToDecimal(item["MIKTAR"]);
                if (miktar == 0) continue;
                string barkod = item["BARKOD"].ToString();                
                string miktarTxt = miktar.ToString("#0.#0").Replace(",", ".");
                long fisDetayId = Program.DL.GetSequences("FIS_DETAY", Program.DBI);

                // Matches a line against either BARKOD or KOLI_BARKODU, so a scanned outer barcode
                // still finds its row. An empty barcode, or one with no result row, is skipped
                // without a detail row or request link.
                DataRow drr = barkod == "" ? null : dt.Select("BARKOD='" + barkod.Replace("'", "''") + "' OR KOLI_BARKODU='"+ barkod.Replace("'", "''") + "'").FirstOrDefault();
                if (drr == null) continue;
                // The factor is formatted with four decimals, 6 becoming "6.0000". Prices and KDV
                // use two decimals, and commas become dots as above.
                string carpanTxt = Convert.ToDecimal(drr["CARPAN"]).ToString("#0.#000").Replace(",", ".");
                string stokAlisTxt = Convert.ToDecimal(drr["SON_ALIS_FIYAT"]).ToString("#0.#0").Replace(",", ".");
                string stokFiyatTxt = Convert.ToDecimal(drr["FIYAT"]).ToString("#0.#0").Replace(",", ".");
                string kdvTxt = Convert.ToDecimal(drr["KDV_TOPTAN"]).ToString("#0.#0").Replace(",", ".");
                // Boolean columns come back as "True" or "False" and are turned into 1 or 0 for
                // the SQL literal.
                string sNo = drr["SERINO_ZORUNLU"].ToString().ToUpper() == "TRUE" ? "1" : "0"; 
                string kod = drr["KOD"].ToString().Replace("'", "''");
                string pNo = drr["PARTINO_ZORUNLU"].ToString().ToUpper() == "TRUE" ? "1" : "0";

                // Each value must stay in the same position as the column list of the INSERT built
                // after the loop. Totals are left to SQL as expressions over literals. With miktar
                // 2, carpan 6, purchase price 10 and KDV 20: MIKTAR_CIKIS is 12, FIYAT 60,
                // DAHIL_FIYAT 72, TUTAR 120 and DAHIL_TUTAR 144. FIS_TURU is 13, the same as the
                // header from SevkFisKaydet.
                string kalem = $@"({fisDetayId},{fisId},{Basic.LokasyonId},{drr["STOK"]},{drr["STOK_CINSI"]},{drr["STOK_BIRIM"]},'{drr["BARKOD"].ToString().Replace("'", "''")}','{drr["KOLI_BARKODU"].ToString().Replace("'", "''")}',{drr["DOVIZ_AD"]},{carpanTxt},
0, {miktarTxt}, 0, 0, ({miktarTxt}*{carpanTxt}), 0, ({stokAlisTxt}*{carpanTxt}), ({stokAlisTxt}*{carpanTxt})*(({kdvTxt}+100)/100),({stokAlisTxt}*{carpanTxt})*{miktarTxt},{miktarTxt}*({stokAlisTxt}*{carpanTxt})*(({kdvTxt}+100)/100)
,'',0 ,0,0,{kdvTxt},0,1,0,0,{sNo},{Basic.KullaniciId.ToString()},null,{stokFiyatTxt},{stokFiyatTxt},'',0,0,0,0,0,0,{stokAlisTxt}*({carpanTxt}*{miktarTxt}),({stokAlisTxt}*({carpanTxt}*{miktarTxt}))*(({kdvTxt}+100)/100) 
,0,{stokAlisTxt}*{carpanTxt},0,0,{stokFiyatTxt},0,0,'',{pNo},{stokAlisTxt}*{carpanTxt},'{tarih.ToString("yyyy-MM-dd HH:mm:ss")}',0,'','{kod}',0,0,13,0,{drr["STOK_BIRIM"]},{miktarTxt},{carpanTxt},'',0,0
,0,0,0,{miktarTxt})";

                sqlKalemleri.Add(kalem);
                seqList.Add(new seqRec() { Id = fisDetayId, table = "FIS_DETAY" });
                // Link rows are gathered in talepKmt, not in sqlKomutlari, so they can be appended
                // after the single detail insert.
                TalepLinkEkle(fisId, ref talepKmt, item, fisDetayId, miktar, karsiLokasyon);
            }


            // With no usable line, nothing is executed and false is returned. The header statement
            // is discarded, and lastRecId stays 0.
            if (sqlKalemleri.Count == 0) return false;

            string detayKmt = "INSERT INTO FIS_DETAY (ID,FIS,LOKASYON,STOK,STOK_CINSI,STOK_BIRIM,BARKOD,KOLI_BARKODU,DOVIZ_AD,CARPAN,KAB,MIKTAR_FIS,MIKTAR_BEDELSIZ,MIKTAR_GIRIS,MIKTAR_CIKIS,ANLASMA_FIYAT,FIYAT,DAHIL_FIYAT,TUTAR,DAHIL_TUTAR,ISKONTO,ISKONTO_HESAP,OTV_ORAN,OTV_TUTAR,KDV_TOPTAN,TEVKIF,KUR,PUAN,FIYAT_FARKI,SERINO_ZORUNLU,FK_PERSONEL,SATIR,YEREL_KARSI_FIYAT,BELGE_TARIHINDEKI_SON_ALIS_FIYATI,HK_MIKTAR_FIS,FATRALANDIRILMIS_IRSALIYEMI,URETILENMI,FK_VERGI_MUAFIYET_KODU,TOPLAM_SATIR_ISKONTOSU,TOPLAM_FIS_ISKONTOSU,TOPLAM_OTV,TOPLAM_KDV_MATRAHI,TOPLAM_KDV,TOPLAM_TEVKIF,HESAPLANAN_FIYAT,PRIM,FIS_DETAY_SATIR_TURU,LISTE_FIYATI,RECETE_MALIYET_ORANI,RECETE,PARTINO,PARTINO_ZORUNLU,YEREL_FIYAT,FIS_TARIHI,ISLENDI,ACIKLAMA,KOD,JOKER,BAGLI_SATIR,FIS_TURU,MASA,AMBALAJ_BIRIM,AMBALAJ_MIKTAR,AMBALAJ_CARPAN,GTIPNO,POS_PROMASYON,POS_PROMASYON_TOPLAM,FK_STOK_TEVKIF_LESTE,LOKASYON_MALIYETI,MALIYET_ELLE_GIRILDI,ALT_BIRIM_MIKTARI) VALUES ";
            detayKmt += string.Join(", ", sqlKalemleri);
            sqlKomutlari.Add(detayKmt);
            sqlKomutlari.AddRange(talepKmt);

            // The file is overwritten in the working directory on every call, before execution, so
            // it also holds the statements of a save that then fails.
            File.WriteAllText("TCommandText.txt",string.Join("\r\n", sqlKomutlari));

            // On success the seqRec inserts run, the list and backup file are cleared, and
            // lastRecId is set. On failure the list is left as it is.
            if (Program.DL.ExeCute(sqlKomutlari, Program.DBI))
            {
                foreach (seqRec rec in seqList)
                {
                    Program.DL.ExeCute(rec.GetInsert(), Program.DBI);
                }

                tbSevk.Rows.Clear();
                File.Delete(Basic.sevkiyatBelge);
                lastRecId = fisId;
                return true;
            }

            return false;


        }

        /// <summary>
        /// Saves the non-zero lines as a transfer document to karsiLokasyon, with one INSERT ...
        /// SELECT TOP 1 per line. The server takes stock, unit, factor, last purchase price, KDV
        /// and list price from the barcode tables. Request links for each line follow that line's
        /// insert in the same statement list. It returns whether ExeCute succeeded.
        /// </summary>
        public bool SevkKaydet(DateTime tarih, long karsiLokasyon, string plaka = "")
        {
            long fiyatAd = Convert.ToInt64(Basic.ErpSetting["STOK_FIYAT_AD"].ToString());

            lastRecId = 0;
            seqList.Clear();
            long fisId = 0;
            List<string> sqlKomutlari = new List<string>();
            SevkFisKaydet(ref sqlKomutlari, ref fisId, karsiLokasyon, tarih,plaka);
            seqList.Add(new seqRec() { Id = fisId, table = "FIS" });
            foreach (DataRow item in tbSevk.Rows)
            {
                long fisDetayId = Program.DL.GetSequences("FIS_DETAY", Program.DBI);
                // Quotes are doubled because the barcode is embedded in the WHERE clause.
                string barkod = item["BARKOD"].ToString().Replace("'", "''");
                decimal miktar = Convert.ToDecimal(item["MIKTAR"]);
                // A skipped line has already drawn a FIS_DETAY id, but no seqRec is recorded for
                // it.
                if (miktar == 0) continue;
                string miktarTxt = miktar.ToString("#0.#0").Replace(",", ".");
                // The server computes the amounts. With miktar 2, factor 6, last purchase price 10
                // and KDV 20, it writes FIYAT 60, TUTAR 120, DAHIL_TUTAR 144, TOPLAM_KDV_MATRAHI
                // 120 and TOPLAM_KDV 120/100*20 = 24. If no barcode row matches, the statement
                // inserts nothing, while its id, seqRec and request links are still added.
                string detayKmt = $@"INSERT INTO FIS_DETAY (ID,FIS,LOKASYON,STOK,STOK_CINSI,STOK_BIRIM,BARKOD,KOLI_BARKODU,DOVIZ_AD,CARPAN,KAB,MIKTAR_FIS,MIKTAR_BEDELSIZ,MIKTAR_GIRIS,MIKTAR_CIKIS,ANLASMA_FIYAT,FIYAT,DAHIL_FIYAT,TUTAR,DAHIL_TUTAR,ISKONTO,ISKONTO_HESAP,OTV_ORAN,OTV_TUTAR,KDV_TOPTAN,TEVKIF,KUR,PUAN,FIYAT_FARKI,SERINO_ZORUNLU,FK_PERSONEL,SATIR,YEREL_KARSI_FIYAT,BELGE_TARIHINDEKI_SON_ALIS_FIYATI,HK_MIKTAR_FIS,FATRALANDIRILMIS_IRSALIYEMI,URETILENMI,FK_VERGI_MUAFIYET_KODU,TOPLAM_SATIR_ISKONTOSU,TOPLAM_FIS_ISKONTOSU,TOPLAM_OTV,TOPLAM_KDV_MATRAHI,TOPLAM_KDV,TOPLAM_TEVKIF,HESAPLANAN_FIYAT,PRIM,FIS_DETAY_SATIR_TURU,LISTE_FIYATI,RECETE_MALIYET_ORANI,RECETE,PARTINO,PARTINO_ZORUNLU,YEREL_FIYAT,FIS_TARIHI,ISLENDI,ACIKLAMA,KOD,JOKER,BAGLI_SATIR,FIS_TURU,MASA,AMBALAJ_BIRIM,AMBALAJ_MIKTAR,AMBALAJ_CARPAN,GTIPNO,POS_PROMASYON,POS_PROMASYON_TOPLAM,FK_STOK_TEVKIF_LESTE,LOKASYON_MALIYETI,MALIYET_ELLE_GIRILDI,ALT_BIRIM_MIKTARI) 
SELECT TOP 1
 {fisDetayId} AS ID, {fisId}  AS FIS, {Basic.LokasyonId.ToString()} LOKASYON,SSB.STOK,STOK.STOK_CINSI,SSB.STOK_BIRIM
,IIF(ISNULL(B.IC_BARKOD,'')='',B.BARKOD,B.IC_BARKOD) AS BARKOD
,IIF(ISNULL(B.IC_BARKOD,'')='','',B.BARKOD) AS KOLI_BARKODU
,1 DOVIZ_AD,SSB.CARPAN,0 KAB,{miktarTxt} MIKTAR_FIS,0 MIKTAR_BEDELSIZ
,0 MIKTAR_GIRIS,({miktarTxt}*SSB.CARPAN) AS MIKTAR_CIKIS,0 ANLASMA_FIYAT
,(STOK.SON_ALIS_FIYAT*SSB.CARPAN) AS FIYAT
,(STOK.SON_ALIS_FIYAT*SSB.CARPAN)*((STOK_VERGI.KDV_TOPTAN+100)/100) AS DAHIL_FIYAT
,(STOK.SON_ALIS_FIYAT*SSB.CARPAN)*{miktarTxt} TUTAR
,(STOK.SON_ALIS_FIYAT*SSB.CARPAN)*{miktarTxt}*((STOK_VERGI.KDV_TOPTAN+100)/100) DAHIL_TUTAR,'' ISKONTO,0 ISKONTO_HESAP,0 OTV_ORAN,0 OTV_TUTAR,STOK_VERGI.KDV_TOPTAN,0 TEVKIF,1 KUR,0 PUAN,0 FIYAT_FARKI
,STOK.SERINO_ZORUNLU,{Basic.KullaniciId.ToString()} FK_PERSONEL,ISNULL(F.FIYAT,0) SATIR,ISNULL(F.FIYAT,0) YEREL_KARSI_FIYAT,(STOK.SON_ALIS_FIYAT*SSB.CARPAN)  BELGE_TARIHINDEKI_SON_ALIS_FIYATI
,'' HK_MIKTAR_FIS,0 FATRALANDIRILMIS_IRSALIYEMI,0 URETILENMI,0 FK_VERGI_MUAFIYET_KODU
,0 TOPLAM_SATIR_ISKONTOSU,0 TOPLAM_FIS_ISKONTOSU,0 TOPLAM_OTV
,(STOK.SON_ALIS_FIYAT*SSB.CARPAN)*{miktarTxt} TOPLAM_KDV_MATRAHI
,((STOK.SON_ALIS_FIYAT*SSB.CARPAN)*{miktarTxt})/100*STOK_VERGI.KDV_TOPTAN AS TOPLAM_KDV
,0 TOPLAM_TEVKIF
,(STOK.SON_ALIS_FIYAT*SSB.CARPAN) AS HESAPLANAN_FIYAT
,0 PRIM,0 FIS_DETAY_SATIR_TURU,ISNULL(F.FIYAT,0) LISTE_FIYATI
,0 RECETE_MALIYET_ORANI,0 RECETE,'' PARTINO,STOK.PARTINO_ZORUNLU
,(STOK.SON_ALIS_FIYAT*SSB.CARPAN) AS YEREL_FIYAT,'{tarih.ToString("yyyy-MM-dd HH:mm:ss")}' FIS_TARIHI
,0 ISLENDI,'' ACIKLAMA,STOK.KOD,0 JOKER,0 BAGLI_SATIR,13 FIS_TURU,0 MASA
,SSB.STOK_BIRIM AMBALAJ_BIRIM,{miktarTxt} AMBALAJ_MIKTAR,SSB.CARPAN AMBALAJ_CARPAN
,'' GTIPNO,0 POS_PROMASYON,0 POS_PROMASYON_TOPLAM,0 FK_STOK_TEVKIF_LESTE,0 LOKASYON_MALIYETI,0 MALIYET_ELLE_GIRILDI,{miktarTxt} ALT_BIRIM_MIKTARI
FROM STOK_BARKOD AS B
INNER JOIN STOK_STOK_BIRIM AS SSB ON SSB.ID=B.STOK_STOK_BIRIM
INNER JOIN STOK ON STOK.ID=SSB.STOK
INNER JOIN STOK_VERGI ON STOK_VERGI.ID=STOK.STOK_VERGI
LEFT JOIN STOK_STOK_BIRIM_FIYAT F ON F.STOK_STOK_BIRIM=SSB.ID AND F.STOK_FIYAT_AD={fiyatAd.ToString()}
WHERE B.BARKOD='{barkod}'";

              
                sqlKomutlari.Add(detayKmt);
                seqList.Add(new seqRec() { Id = fisDetayId, table = "FIS_DETAY" });


                // Links go into the same list right after this line's insert, so each link follows
                // the detail row it points to.
                TalepLinkEkle(fisId, ref sqlKomutlari, item, fisDetayId, miktar, karsiLokasyon);
            }

            // The success branch matches SevkKaydetToplu's: write back seqList, clear the list,
            // delete the backup and set lastRecId.
            if (Program.DL.ExeCute(sqlKomutlari, Program.DBI))
            {
                foreach (seqRec rec in seqList)
                {
                    Program.DL.ExeCute(rec.GetInsert(), Program.DBI);
                }

                tbSevk.Rows.Clear();
                File.Delete(Basic.sevkiyatBelge);
                lastRecId = fisId;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Saves the non-zero lines as a consumption document for personelId. It uses the same
        /// per-line INSERT ... SELECT as SevkKaydet, with FIS_TURU 15 and no request linking. On
        /// failure the list stays in memory.
        /// </summary>
        public bool SarfKaydet(DateTime tarih, long personelId)
        {
           
            lastRecId = 0;
            seqList.Clear();
            long fisId = 0;
            List<string> sqlKomutlari = new List<string>();
            SarfFisKaydet(ref sqlKomutlari, ref fisId, tarih, personelId);
            seqList.Add(new seqRec() { Id = fisId, table = "FIS" });
            foreach (DataRow item in tbSevk.Rows)
            {
                long fisDetayId = Program.DL.GetSequences("FIS_DETAY", Program.DBI);
                string barkod = item["BARKOD"].ToString().Replace("'", "''");
                decimal miktar = Convert.ToDecimal(item["MIKTAR"]);
                if (miktar == 0) continue;
                string miktarTxt = miktar.ToString("#0.#0").Replace(",", ".");
                // The price list id is read from the ERP setting again for each line.
                long fiyatAd = Convert.ToInt64(Basic.ErpSetting["STOK_FIYAT_AD"].ToString());

                string detayKmt = $@"INSERT INTO FIS_DETAY (ID,FIS,LOKASYON,STOK,STOK_CINSI,STOK_BIRIM,BARKOD,KOLI_BARKODU,DOVIZ_AD,CARPAN,KAB,MIKTAR_FIS,MIKTAR_BEDELSIZ,MIKTAR_GIRIS,MIKTAR_CIKIS,ANLASMA_FIYAT,FIYAT,DAHIL_FIYAT,TUTAR,DAHIL_TUTAR,ISKONTO,ISKONTO_HESAP,OTV_ORAN,OTV_TUTAR,KDV_TOPTAN,TEVKIF,KUR,PUAN,FIYAT_FARKI,SERINO_ZORUNLU,FK_PERSONEL,SATIR,YEREL_KARSI_FIYAT,BELGE_TARIHINDEKI_SON_ALIS_FIYATI,HK_MIKTAR_FIS,FATRALANDIRILMIS_IRSALIYEMI,URETILENMI,FK_VERGI_MUAFIYET_KODU,TOPLAM_SATIR_ISKONTOSU,TOPLAM_FIS_ISKONTOSU,TOPLAM_OTV,TOPLAM_KDV_MATRAHI,TOPLAM_KDV,TOPLAM_TEVKIF,HESAPLANAN_FIYAT,PRIM,FIS_DETAY_SATIR_TURU,LISTE_FIYATI,RECETE_MALIYET_ORANI,RECETE,PARTINO,PARTINO_ZORUNLU,YEREL_FIYAT,FIS_TARIHI,ISLENDI,ACIKLAMA,KOD,JOKER,BAGLI_SATIR,FIS_TURU,MASA,AMBALAJ_BIRIM,AMBALAJ_MIKTAR,AMBALAJ_CARPAN,GTIPNO,POS_PROMASYON,POS_PROMASYON_TOPLAM,FK_STOK_TEVKIF_LESTE,LOKASYON_MALIYETI,MALIYET_ELLE_GIRILDI,ALT_BIRIM_MIKTARI) 
SELECT TOP 1
 {fisDetayId} AS ID, {fisId}  AS FIS, {Basic.LokasyonId.ToString()} LOKASYON,SSB.STOK,STOK.STOK_CINSI,SSB.STOK_BIRIM
,IIF(ISNULL(B.IC_BARKOD,'')='',B.BARKOD,B.IC_BARKOD) AS BARKOD
,IIF(ISNULL(B.IC_BARKOD,'')='','',B.BARKOD) AS KOLI_BARKODU
,1 DOVIZ_AD,SSB.CARPAN,0 KAB,{miktarTxt} MIKTAR_FIS,0 MIKTAR_BEDELSIZ
,0 MIKTAR_GIRIS,({miktarTxt}*SSB.CARPAN) AS MIKTAR_CIKIS,0 ANLASMA_FIYAT
,(STOK.SON_ALIS_FIYAT*SSB.CARPAN) AS FIYAT
,(STOK.SON_ALIS_FIYAT*SSB.CARPAN)*((STOK_VERGI.KDV_TOPTAN+100)/100) AS DAHIL_FIYAT
,(STOK.SON_ALIS_FIYAT*SSB.CARPAN)*{miktarTxt} TUTAR
,(STOK.SON_ALIS_FIYAT*SSB.CARPAN)*{miktarTxt}*((STOK_VERGI.KDV_TOPTAN+100)/100) DAHIL_TUTAR,'' ISKONTO,0 ISKONTO_HESAP,0 OTV_ORAN,0 OTV_TUTAR,STOK_VERGI.KDV_TOPTAN,0 TEVKIF,1 KUR,0 PUAN,0 FIYAT_FARKI
,STOK.SERINO_ZORUNLU,{Basic.KullaniciId.ToString()} FK_PERSONEL,ISNULL(F.FIYAT,0) SATIR,ISNULL(F.FIYAT,0) YEREL_KARSI_FIYAT,(STOK.SON_ALIS_FIYAT*SSB.CARPAN)  BELGE_TARIHINDEKI_SON_ALIS_FIYATI
,'' HK_MIKTAR_FIS,0 FATRALANDIRILMIS_IRSALIYEMI,0 URETILENMI,0 FK_VERGI_MUAFIYET_KODU
,0 TOPLAM_SATIR_ISKONTOSU,0 TOPLAM_FIS_ISKONTOSU,0 TOPLAM_OTV
,(STOK.SON_ALIS_FIYAT*SSB.CARPAN)*{miktarTxt} TOPLAM_KDV_MATRAHI
,((STOK.SON_ALIS_FIYAT*SSB.CARPAN)*{miktarTxt})/100*STOK_VERGI.KDV_TOPTAN AS TOPLAM_KDV
,0 TOPLAM_TEVKIF
,(STOK.SON_ALIS_FIYAT*SSB.CARPAN) AS HESAPLANAN_FIYAT
,0 PRIM,0 FIS_DETAY_SATIR_TURU,ISNULL(F.FIYAT,0) LISTE_FIYATI
,0 RECETE_MALIYET_ORANI,0 RECETE,'' PARTINO,STOK.PARTINO_ZORUNLU
,(STOK.SON_ALIS_FIYAT*SSB.CARPAN) AS YEREL_FIYAT,'{tarih.ToString("yyyy-MM-dd HH:mm:ss")}' FIS_TARIHI
,0 ISLENDI,'' ACIKLAMA,STOK.KOD,0 JOKER,0 BAGLI_SATIR,15 FIS_TURU,0 MASA
,SSB.STOK_BIRIM AMBALAJ_BIRIM,{miktarTxt} AMBALAJ_MIKTAR,SSB.CARPAN AMBALAJ_CARPAN
,'' GTIPNO,0 POS_PROMASYON,0 POS_PROMASYON_TOPLAM,0 FK_STOK_TEVKIF_LESTE,0 LOKASYON_MALIYETI,0 MALIYET_ELLE_GIRILDI,{miktarTxt} ALT_BIRIM_MIKTARI
FROM STOK_BARKOD AS B
INNER JOIN STOK_STOK_BIRIM AS SSB ON SSB.ID=B.STOK_STOK_BIRIM
INNER JOIN STOK ON STOK.ID=SSB.STOK
INNER JOIN STOK_VERGI ON STOK_VERGI.ID=STOK.STOK_VERGI
LEFT JOIN STOK_STOK_BIRIM_FIYAT F ON F.STOK_STOK_BIRIM=SSB.ID AND F.STOK_FIYAT_AD={fiyatAd.ToString()}
WHERE B.BARKOD='{barkod}'";


                // Each line's insert is queued. All of them run together after the loop, together
                // with the header from SarfFisKaydet.
                sqlKomutlari.Add(detayKmt);
                seqList.Add(new seqRec() { Id = fisDetayId, table = "FIS_DETAY" });


               
            }

            if (Program.DL.ExeCute(sqlKomutlari, Program.DBI))
            {
                foreach (seqRec rec in seqList)
                {
                    Program.DL.ExeCute(rec.GetInsert(), Program.DBI);
                }

                tbSevk.Rows.Clear();
                File.Delete(Basic.sevkiyatBelge);
                lastRecId = fisId;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Saves the non-zero lines as a waste document for personelId. It uses the same per-line
        /// INSERT ... SELECT as SarfKaydet, with FIS_TURU 16 and no request linking.
        /// </summary>
        public bool FireKaydet(DateTime tarih, long personelId)
        {

            lastRecId = 0;
            seqList.Clear();
            long fisId = 0;
            List<string> sqlKomutlari = new List<string>();
            FireFisKaydet(ref sqlKomutlari, ref fisId, tarih, personelId);
            seqList.Add(new seqRec() { Id = fisId, table = "FIS" });
            foreach (DataRow item in tbSevk.Rows)
            {
                long fisDetayId = Program.DL.GetSequences("FIS_DETAY", Program.DBI);
                string barkod = item["BARKOD"].ToString().Replace("'", "''");
                decimal miktar = Convert.ToDecimal(item["MIKTAR"]);
                if (miktar == 0) continue;
                string miktarTxt = miktar.ToString("#0.#0").Replace(",", ".");
                // The price list id is read from the ERP setting again for each line.
                long fiyatAd = Convert.ToInt64(Basic.ErpSetting["STOK_FIYAT_AD"].ToString());

                string detayKmt = $@"INSERT INTO FIS_DETAY (ID,FIS,LOKASYON,STOK,STOK_CINSI,STOK_BIRIM,BARKOD,KOLI_BARKODU,DOVIZ_AD,CARPAN,KAB,MIKTAR_FIS,MIKTAR_BEDELSIZ,MIKTAR_GIRIS,MIKTAR_CIKIS,ANLASMA_FIYAT,FIYAT,DAHIL_FIYAT,TUTAR,DAHIL_TUTAR,ISKONTO,ISKONTO_HESAP,OTV_ORAN,OTV_TUTAR,KDV_TOPTAN,TEVKIF,KUR,PUAN,FIYAT_FARKI,SERINO_ZORUNLU,FK_PERSONEL,SATIR,YEREL_KARSI_FIYAT,BELGE_TARIHINDEKI_SON_ALIS_FIYATI,HK_MIKTAR_FIS,FATRALANDIRILMIS_IRSALIYEMI,URETILENMI,FK_VERGI_MUAFIYET_KODU,TOPLAM_SATIR_ISKONTOSU,TOPLAM_FIS_ISKONTOSU,TOPLAM_OTV,TOPLAM_KDV_MATRAHI,TOPLAM_KDV,TOPLAM_TEVKIF,HESAPLANAN_FIYAT,PRIM,FIS_DETAY_SATIR_TURU,LISTE_FIYATI,RECETE_MALIYET_ORANI,RECETE,PARTINO,PARTINO_ZORUNLU,YEREL_FIYAT,FIS_TARIHI,ISLENDI,ACIKLAMA,KOD,JOKER,BAGLI_SATIR,FIS_TURU,MASA,AMBALAJ_BIRIM,AMBALAJ_MIKTAR,AMBALAJ_CARPAN,GTIPNO,POS_PROMASYON,POS_PROMASYON_TOPLAM,FK_STOK_TEVKIF_LESTE,LOKASYON_MALIYETI,MALIYET_ELLE_GIRILDI,ALT_BIRIM_MIKTARI) 
SELECT TOP 1
 {fisDetayId} AS ID, {fisId}  AS FIS, {Basic.LokasyonId.ToString()} LOKASYON,SSB.STOK,STOK.STOK_CINSI,SSB.STOK_BIRIM
,IIF(ISNULL(B.IC_BARKOD,'')='',B.BARKOD,B.IC_BARKOD) AS BARKOD
,IIF(ISNULL(B.IC_BARKOD,'')='','',B.BARKOD) AS KOLI_BARKODU
,1 DOVIZ_AD,SSB.CARPAN,0 KAB,{miktarTxt} MIKTAR_FIS,0 MIKTAR_BEDELSIZ
,0 MIKTAR_GIRIS,({miktarTxt}*SSB.CARPAN) AS MIKTAR_CIKIS,0 ANLASMA_FIYAT
,(STOK.SON_ALIS_FIYAT*SSB.CARPAN) AS FIYAT
,(STOK.SON_ALIS_FIYAT*SSB.CARPAN)*((STOK_VERGI.KDV_TOPTAN+100)/100) AS DAHIL_FIYAT
,(STOK.SON_ALIS_FIYAT*SSB.CARPAN)*{miktarTxt} TUTAR
,(STOK.SON_ALIS_FIYAT*SSB.CARPAN)*{miktarTxt}*((STOK_VERGI.KDV_TOPTAN+100)/100) DAHIL_TUTAR,'' ISKONTO,0 ISKONTO_HESAP,0 OTV_ORAN,0 OTV_TUTAR,STOK_VERGI.KDV_TOPTAN,0 TEVKIF,1 KUR,0 PUAN,0 FIYAT_FARKI
,STOK.SERINO_ZORUNLU,{Basic.KullaniciId.ToString()} FK_PERSONEL,ISNULL(F.FIYAT,0) SATIR,ISNULL(F.FIYAT,0) YEREL_KARSI_FIYAT,(STOK.SON_ALIS_FIYAT*SSB.CARPAN)  BELGE_TARIHINDEKI_SON_ALIS_FIYATI
,'' HK_MIKTAR_FIS,0 FATRALANDIRILMIS_IRSALIYEMI,0 URETILENMI,0 FK_VERGI_MUAFIYET_KODU
,0 TOPLAM_SATIR_ISKONTOSU,0 TOPLAM_FIS_ISKONTOSU,0 TOPLAM_OTV
,(STOK.SON_ALIS_FIYAT*SSB.CARPAN)*{miktarTxt} TOPLAM_KDV_MATRAHI
,((STOK.SON_ALIS_FIYAT*SSB.CARPAN)*{miktarTxt})/100*STOK_VERGI.KDV_TOPTAN AS TOPLAM_KDV
,0 TOPLAM_TEVKIF
,(STOK.SON_ALIS_FIYAT*SSB.CARPAN) AS HESAPLANAN_FIYAT
,0 PRIM,0 FIS_DETAY_SATIR_TURU,ISNULL(F.FIYAT,0) LISTE_FIYATI
,0 RECETE_MALIYET_ORANI,0 RECETE,'' PARTINO,STOK.PARTINO_ZORUNLU
,(STOK.SON_ALIS_FIYAT*SSB.CARPAN) AS YEREL_FIYAT,'{tarih.ToString("yyyy-MM-dd HH:mm:ss")}' FIS_TARIHI
,0 ISLENDI,'' ACIKLAMA,STOK.KOD,0 JOKER,0 BAGLI_SATIR,16 FIS_TURU,0 MASA
,SSB.STOK_BIRIM AMBALAJ_BIRIM,{miktarTxt} AMBALAJ_MIKTAR,SSB.CARPAN AMBALAJ_CARPAN
,'' GTIPNO,0 POS_PROMASYON,0 POS_PROMASYON_TOPLAM,0 FK_STOK_TEVKIF_LESTE,0 LOKASYON_MALIYETI,0 MALIYET_ELLE_GIRILDI,{miktarTxt} ALT_BIRIM_MIKTARI
FROM STOK_BARKOD AS B
INNER JOIN STOK_STOK_BIRIM AS SSB ON SSB.ID=B.STOK_STOK_BIRIM
INNER JOIN STOK ON STOK.ID=SSB.STOK
INNER JOIN STOK_VERGI ON STOK_VERGI.ID=STOK.STOK_VERGI
LEFT JOIN STOK_STOK_BIRIM_FIYAT F ON F.STOK_STOK_BIRIM=SSB.ID AND F.STOK_FIYAT_AD={fiyatAd.ToString()}
WHERE B.BARKOD='{barkod}'";


                // Each line's insert is queued. All of them run together after the loop, together
                // with the header from FireFisKaydet.
                sqlKomutlari.Add(detayKmt);
                seqList.Add(new seqRec() { Id = fisDetayId, table = "FIS_DETAY" });



            }

            // The success path is the same as in the other save methods. If ExeCute fails, false
            // is returned and the lines stay in tbSevk.
            if (Program.DL.ExeCute(sqlKomutlari, Program.DBI))
            {
                foreach (seqRec rec in seqList)
                {
                    Program.DL.ExeCute(rec.GetInsert(), Program.DBI);
                }

                tbSevk.Rows.Clear();
                File.Delete(Basic.sevkiyatBelge);
                lastRecId = fisId;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Restores an unsaved list from the backup file written by TableSave. Rows are loaded into
        /// tbSevk alongside any it already holds, so it is meant for a freshly constructed
        /// instance. A missing, empty or unreadable file leaves tbSevk unchanged, because any
        /// exception is caught and ignored.
        /// </summary>
        public void LoadLastFile()
        {
            if (File.Exists(Basic.sevkiyatBelge))
            {
                try
                {
                    // Json.NET reads the array of row objects written by TableSave back into a
                    // DataTable.
                    DataTable dt = JsonConvert.DeserializeObject<DataTable>(File.ReadAllText(Basic.sevkiyatBelge));
                    if (dt != null && dt.Rows.Count > 0)
                        tbSevk.Load(dt.CreateDataReader());

                }
                catch (Exception)
                {
                   
                }

            }
        }

        private void TalepLinkEkleToplu(long fisId, ref List<string> komutlar, DataRow item, long fisDetayId, decimal miktar, long karsiLokasyon)
        {
                        
            if (tbSevkTalep != null && tbSevkTalep.Rows.Count > 0)
            {
                DataRow[] dr = tbSevkTalep.Select($@"KALAN>0 AND LOKASYON={karsiLokasyon.ToString()} AND HANGI_LOKASYONDAN={Basic.LokasyonId.ToString()} AND STOK={item["STOK"].ToString()} AND STOK_BIRIM={item["STOK_BIRIM"].ToString()}");

                if (dr.Length > 0)
                {                    

                    decimal mkt = miktar;
                    foreach (DataRow t in dr)
                    {
                        if (mkt <= 0) break;
                        long lokTalepId = Convert.ToInt64(t["LOKASYONTALEP"]);
                        long lokTalepDetayId = Convert.ToInt64(t["ID"]);
                        decimal kalan = Convert.ToDecimal(t["KALAN"]);

                        decimal ktMiktar = kalan;
                        if (mkt < kalan)
                            ktMiktar = mkt;

                        mkt -= ktMiktar;

                        long fisDetayBelgeId = Program.DL.GetSequences("FIS_DETAY_BELGE_DETAY", Program.DBI);

                        string kayit = $@"({fisDetayBelgeId},{fisId},{fisDetayId},{lokTalepId},{lokTalepDetayId},{ktMiktar.ToString("#.#000000").Replace(",", ".")},0,0,{kalan.ToString("#.#000000").Replace(",", ".")},0,0)";
                        komutlar.Add(kayit);

                       

                        seqList.Add(new seqRec() { Id = fisDetayBelgeId, table = "FIS_DETAY_BELGE_DETAY" });

                    }

                    TableSave();


                }



            }

        }
        /// <summary>
        /// Links one detail line to open request lines that karsiLokasyon made from this location
        /// for the same stock and unit, and spreads the line's quantity over them. The rows are
        /// appended as one multi-row FIS_DETAY_BELGE_DETAY insert to komutlar, and their ids go to
        /// seqList. KALAN in tbSevkTalep is not reduced here.
        /// </summary>
        private void TalepLinkEkle(long fisId, ref List<string> komutlar, DataRow item, long fisDetayId, decimal miktar, long karsiLokasyon)
        {
            if (tbSevkTalep != null && tbSevkTalep.Rows.Count > 0)
            {
                // The STOK and STOK_BIRIM values are inserted into the filter as text, so both
                // must hold numbers for the expression to parse.
                DataRow[] dr = tbSevkTalep.Select($@"KALAN>0 AND LOKASYON = {karsiLokasyon} AND HANGI_LOKASYONDAN = {Basic.LokasyonId} AND STOK={item["STOK"]} AND STOK_BIRIM={item["STOK_BIRIM"]}");

                if (dr.Length > 0)
                {
                    string tlKayit= "INSERT INTO FIS_DETAY_BELGE_DETAY (ID,FIS,FIS_DETAY,BELGEID,BELGE_DETAY,MIKTAR_FIS,MIKTAR_BEDELSIZ,KAB,MIKTAR_FIS_KONTROL,MIKTAR_BEDELSIZ_KONTROL,KAB_KONTROL) VALUES ";
                    List<string> kayitlar = new List<string>();

                    decimal mkt = miktar;
                    foreach (DataRow t in dr)
                    {
                        // Allocation follows the order Select returns. With miktar 10 and KALAN
                        // values 4 and 8, the first request gets 4 and the second 6, and the loop
                        // stops once nothing is left. Any request lines after that get no link.
                        if (mkt <= 0) break;
                        long lokTalepId = Convert.ToInt64(t["LOKASYONTALEP"]);
                        long lokTalepDetayId = Convert.ToInt64(t["ID"]);
                        decimal kalan = Convert.ToDecimal(t["KALAN"]);

                        decimal ktMiktar = kalan;
                        if (mkt < kalan)
                            ktMiktar = mkt;

                        mkt -= ktMiktar;
                        
                        long fisDetayBelgeId = Program.DL.GetSequences("FIS_DETAY_BELGE_DETAY", Program.DBI);
                        // MIKTAR_FIS gets the allocated amount and MIKTAR_FIS_KONTROL gets the
                        // remaining amount before allocation. "#.#000000" gives seven decimals and
                        // drops a zero integer part, so 0.5 is written as ".5000000", which SQL
                        // still reads as a number.
                        string kayit = $@"({fisDetayBelgeId},{fisId},{fisDetayId},{lokTalepId},{lokTalepDetayId},{ktMiktar.ToString("#.#000000").Replace(",", ".")},0,0,{kalan.ToString("#.#000000").Replace(",", ".")},0,0)";
                        kayitlar.Add(kayit);

                        

                        seqList.Add(new seqRec() { Id = fisDetayBelgeId, table = "FIS_DETAY_BELGE_DETAY" });

                    }

                    // Builds one multi-row insert only when at least one request line received a
                    // quantity.
                    if (kayitlar.Count > 0)
                        komutlar.Add(tlKayit + string.Join(",", kayitlar));
                    TableSave();
                  

                }
                


            }
                
        }

        /// <summary>
        /// Sets the quantity of the line whose auto-increment ID matches and saves the file. It
        /// returns false when no line has that ID. A quantity of 0 keeps the line, but the save
        /// methods then skip it.
        /// </summary>
        public bool MiktarDegis(long Id, decimal miktar)
        {
            DataRow[] dr = tbSevk.Select("ID=" + Id.ToString());
            if(dr.Length > 0)
            {
                dr[0]["MIKTAR"] = miktar;
                TableSave();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Removes the line with the given ID if it exists. The file is rewritten either way.
        /// </summary>
        public void SatirSil(long id)
        {

            DataRow[] dr = tbSevk.Select("ID=" + id.ToString());
            if (dr.Length > 0)
                tbSevk.Rows.Remove(dr[0]);

            TableSave();

        }

        /// <summary>
        /// Draws a new LOKASYONTALEP id into fisId and queues the header insert. Nothing runs until
        /// the caller executes kmt. The header records this location, the requested-from location,
        /// the date, the user and AKTIF 1.
        /// </summary>
        private void TalepFisKaydet(ref List<string> kmt,ref long fisId, long karsiLokasyon, DateTime tarih)
        {
            string belgeno = "TL" + DateTime.Now.ToString("yyMMddHHmmss");
            fisId = Program.DL.GetSequences("LOKASYONTALEP", Program.DBI);
            string fisSatiri = "INSERT INTO LOKASYONTALEP (ID,LOKASYON,HANGI_LOKASYONDAN,TARIH,PERSONEL,ACIKLAMA,AKTIF) VALUES (";
            fisSatiri += $"{fisId},{Basic.LokasyonId},{karsiLokasyon},'{tarih.ToString("yyyy-MM-dd HH:mm:ss")}',{Basic.KullaniciId},NULL,1)";
            kmt.Add(fisSatiri);
        }

        /// <summary>
        /// Counter appended to transfer document numbers. It is incremented before each use and
        /// padded to three digits, so the seventh transfer from this instance gets the suffix
        /// "007". PadLeft does not truncate, so 1000 is written as "1000".
        /// </summary>
        public int belgenoInt { get; set; }
        /// <summary>
        /// Draws a FIS id and queues a transfer header with FIS_TURU 13, this location,
        /// karsiLokasyon, vCari and the PROJE setting. Totals are left at 0, and the detail rows
        /// carry the amounts. FIS_TARIHI is tarih, and ISLEM_TARIHI and VADE come from the server's
        /// GETDATE().
        /// </summary>
        private void SevkFisKaydet(ref List<string> kmt, ref long fisId, long karsiLokasyon, DateTime tarih, string plaka = "")
        {
            // The number combines the minute-level timestamp and the counter, so two transfers
            // made in the same minute by one instance still get different numbers.
            string belgeno = "SV" + DateTime.Now.ToString("yyMMddHHmm") + (++belgenoInt).ToString().PadLeft(3, '0');
            fisId = Program.DL.GetSequences("FIS", Program.DBI);

            string fisSatiri = "INSERT INTO FIS (ID,FIS_TURU,LOKASYON,KARSI_LOKASYON,CARI,CARI_ADRES,PROJE,BELGENO,FIS_TARIHI,ISLEM_TARIHI,DOVIZ_AD,DOVIZ_KUR,CARI_PERSONEL,SATIR_TOPLAM,SATIR_ISKONTO_TOPLAM,FIS_ISKONTO_ORAN,FIS_ISKONTO_TOPLAM,YUVARLAMA,KDV_TOPLAM,OTV_TOPLAM,TEFKIFAT_TOPLAM,GENELTOPLAM,DURUM,VADE,VADE_SECENEKLERI,ACIKLAMA,YAZAR_KASA_NO,FIS_CARIYI_ETKILERMI,CARI_DOVIZ_AD,CARI_DOVIZ_KUR,CARI_TAKIP_SEKLI,AKTIF,E_FATURA_GIDIS_KODU,SEVKIYAT_YAPILSIN,MOBIL_MI,MARKET_KASA_TERAZI_MARKALARI,FIS_OZEL_KOD_1,FIS_OZEL_KOD_2,FIS_OZEL_KOD_3,FIS_OZEL_KOD_4,FIS_OZEL_KOD_5,YAZILDI,EMAIL_GONDERILDI,E_FATURA_KABUL_DURUMU,DOVIZ_KUR_SECIMI,FIS_ODEME_TIPI_ISKONTOLARI,FIS_STOK_HAREKETLERINI_ETKILER,FIS_ALT_TIPI,VADE_FARKI_FATURASI) VALUES (";
            fisSatiri += $"{fisId},13,{Basic.LokasyonId},{karsiLokasyon},{vCari},0,{Basic.ErpSetting["PROJE"].ToString()},'{belgeno}',";
            fisSatiri += "'" + tarih.ToString("yyyy-MM-dd HH:mm:ss") + "'";
            fisSatiri += $",GETDATE(),1,1,{Basic.KullaniciId},0,";

            // The plate text lands in ACIKLAMA with single quotes doubled. A null plate becomes an
            // empty string.
            fisSatiri += "0,'',0,0,0,0,0,0,1,CAST(GETDATE() AS DATE),17,'" + (plaka ?? "").Replace("'", "''") + "',0,1,1,1,1,1,'',0,0,300,0,0,0,0,0,0,0,0,2,1,1,1,NULL)";
            kmt.Add(fisSatiri);

        }

        /// <summary>
        /// Queues a consumption header with FIS_TURU 15, no KARSI_LOKASYON and personelId in
        /// CARI_PERSONEL. The document number is "SRF" plus a timestamp to the second, so two calls
        /// in the same second get the same number.
        /// </summary>
        private void SarfFisKaydet(ref List<string> kmt, ref long fisId,  DateTime tarih, long personelId)
        {
            string belgeno = "SRF" + DateTime.Now.ToString("yyMMddHHmmss");
            fisId = Program.DL.GetSequences("FIS", Program.DBI);

            string fisSatiri = "INSERT INTO FIS (ID,FIS_TURU,LOKASYON,KARSI_LOKASYON,CARI,CARI_ADRES,PROJE,BELGENO,FIS_TARIHI,ISLEM_TARIHI,DOVIZ_AD,DOVIZ_KUR,CARI_PERSONEL,SATIR_TOPLAM,SATIR_ISKONTO_TOPLAM,FIS_ISKONTO_ORAN,FIS_ISKONTO_TOPLAM,YUVARLAMA,KDV_TOPLAM,OTV_TOPLAM,TEFKIFAT_TOPLAM,GENELTOPLAM,DURUM,VADE,VADE_SECENEKLERI,ACIKLAMA,YAZAR_KASA_NO,FIS_CARIYI_ETKILERMI,CARI_DOVIZ_AD,CARI_DOVIZ_KUR,CARI_TAKIP_SEKLI,AKTIF,E_FATURA_GIDIS_KODU,SEVKIYAT_YAPILSIN,MOBIL_MI,MARKET_KASA_TERAZI_MARKALARI,FIS_OZEL_KOD_1,FIS_OZEL_KOD_2,FIS_OZEL_KOD_3,FIS_OZEL_KOD_4,FIS_OZEL_KOD_5,YAZILDI,EMAIL_GONDERILDI,E_FATURA_KABUL_DURUMU,DOVIZ_KUR_SECIMI,FIS_ODEME_TIPI_ISKONTOLARI,FIS_STOK_HAREKETLERINI_ETKILER,FIS_ALT_TIPI,VADE_FARKI_FATURASI) VALUES (";
            fisSatiri += $"{fisId},15,{Basic.LokasyonId},NULL,{vCari},0,{Basic.ErpSetting["PROJE"].ToString()},'{belgeno}',";
            fisSatiri += "'" + tarih.ToString("yyyy-MM-dd HH:mm:ss") + "'";
            fisSatiri += $",GETDATE(),1,1,{personelId.ToString()},0,";

            fisSatiri += "0,'',0,0,0,0,0,0,1,CAST(GETDATE() AS DATE),17,'',0,1,1,1,1,1,'',0,0,300,0,0,0,0,0,0,0,0,2,1,1,1,NULL)";
            kmt.Add(fisSatiri);

        }

        /// <summary>
        /// Queues a waste header with FIS_TURU 16, built the same way as the consumption header.
        /// The document number is "FIRE" plus a timestamp to the second.
        /// </summary>
        private void FireFisKaydet(ref List<string> kmt, ref long fisId, DateTime tarih, long personelId)
        {
            string belgeno = "FIRE" + DateTime.Now.ToString("yyMMddHHmmss");
            fisId = Program.DL.GetSequences("FIS", Program.DBI);

            string fisSatiri = "INSERT INTO FIS (ID,FIS_TURU,LOKASYON,KARSI_LOKASYON,CARI,CARI_ADRES,PROJE,BELGENO,FIS_TARIHI,ISLEM_TARIHI,DOVIZ_AD,DOVIZ_KUR,CARI_PERSONEL,SATIR_TOPLAM,SATIR_ISKONTO_TOPLAM,FIS_ISKONTO_ORAN,FIS_ISKONTO_TOPLAM,YUVARLAMA,KDV_TOPLAM,OTV_TOPLAM,TEFKIFAT_TOPLAM,GENELTOPLAM,DURUM,VADE,VADE_SECENEKLERI,ACIKLAMA,YAZAR_KASA_NO,FIS_CARIYI_ETKILERMI,CARI_DOVIZ_AD,CARI_DOVIZ_KUR,CARI_TAKIP_SEKLI,AKTIF,E_FATURA_GIDIS_KODU,SEVKIYAT_YAPILSIN,MOBIL_MI,MARKET_KASA_TERAZI_MARKALARI,FIS_OZEL_KOD_1,FIS_OZEL_KOD_2,FIS_OZEL_KOD_3,FIS_OZEL_KOD_4,FIS_OZEL_KOD_5,YAZILDI,EMAIL_GONDERILDI,E_FATURA_KABUL_DURUMU,DOVIZ_KUR_SECIMI,FIS_ODEME_TIPI_ISKONTOLARI,FIS_STOK_HAREKETLERINI_ETKILER,FIS_ALT_TIPI,VADE_FARKI_FATURASI) VALUES (";
            fisSatiri += $"{fisId},16,{Basic.LokasyonId},NULL,{vCari},0,{Basic.ErpSetting["PROJE"].ToString()},'{belgeno}',";
            fisSatiri += "'" + tarih.ToString("yyyy-MM-dd HH:mm:ss") + "'";
            fisSatiri += $",GETDATE(),1,1,{personelId.ToString()},0,";

            fisSatiri += "0,'',0,0,0,0,0,0,1,CAST(GETDATE() AS DATE),17,'',0,1,1,1,1,1,'',0,0,300,0,0,0,0,0,0,0,0,2,1,1,1,NULL)";
            kmt.Add(fisSatiri);

        }


    }
    
}
