/*
 * Checks the data layer in Program.DL against the shared server fixture. The checks cover
 * transactional command lists, default values returned on empty results or SQL errors, and a
 * failing connection test. They also check that a failed query's SQL text reaches the NLog files,
 * and that TableFill refills the DataTable passed by ref in place.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using Xunit;
using static DepoSevk.Tests.SunucuFixture;

namespace DepoSevk.Tests
{
    [Collection("Sunucu")]
    public class DataLayerTests
    {
        [Fact]
        public void Komut_listesi_hepsi_ya_da_hicbiri_yazilir()
        {
            string ekle = "INSERT INTO STOK_BIRIM (ID,AD) VALUES (9001,'DENEME')";
            // The first insert is valid, but the second statement fails, so the call returns false
            // and the first row must not be committed either.
            Assert.False(Program.DL.ExeCute(new List<string>() { ekle, "INSERT INTO OLMAYAN_TABLO (ID) VALUES (1)" }, Program.DBI));
            Assert.Equal(0, Sayi("SELECT COUNT(*) FROM STOK_BIRIM WHERE ID=9001"));
            Assert.True(Program.DL.ExeCute(new List<string>() { ekle }, Program.DBI));
            Assert.Equal(1, Sayi("SELECT COUNT(*) FROM STOK_BIRIM WHERE ID=9001"));
        }

        [Fact]
        public void Satir_yoksa_ya_da_sorgu_hataliysa_varsayilan_doner()
        {
            // GetInt64 returns the given default both when no row matches and when the query
            // itself errors.
            Assert.Equal(-7, Program.DL.GetInt64("SELECT ID FROM LOKASYON WHERE ID=-99", -7, Program.DBI));
            Assert.Equal(-7, Program.DL.GetInt64("SELECT ID FROM OLMAYAN_TABLO", -7, Program.DBI));
            Assert.Equal("yok", Program.DL.GetString("SELECT AD FROM LOKASYON WHERE ID=-99", "yok", Program.DBI));
            // A DataBaseInfo with a null second argument makes ConnectionTest return false instead
            // of throwing.
            Assert.False(Program.DL.ConnectionTest(new DataBaseInfo("SERVER", null)));
        }

        [Fact]
        public void Veri_hatasi_komutuyla_birlikte_loglanir()
        {
            // A fresh GUID makes the SQL unique, so the log check can only match the entry from
            // this run.
            string sql = "SELECT ID FROM OLMAYAN_TABLO WHERE KOD='" + Guid.NewGuid().ToString("N") + "'";
            Program.DL.GetInt64(sql, 0, Program.DBI);
            // Flushing first makes sure buffered log entries are on disk before the files are
            // read.
            NLog.LogManager.Flush();
            string log = string.Empty;
            // FileShare.ReadWrite lets the test open log files that the logger may still hold open
            // for writing.
            foreach (string dosya in Directory.GetFiles(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "logs")))
                using (StreamReader okuyucu = new StreamReader(new FileStream(dosya, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
                    log += okuyucu.ReadToEnd();
            Assert.Contains(sql, log);
        }

        [Fact]
        public void TableFill_ayni_nesneyi_yeniden_doldurur()
        {
            DataTable tb = Basic.tbLokasyon;
            int satir = tb.Rows.Count;
            // Because tb is passed by ref, Assert.Same shows TableFill kept the same object, which
            // is still Basic.tbLokasyon, rather than assigning a new table.
            Program.DL.TableFill(ref tb, "SELECT * FROM LOKASYON", Program.DBI);
            Assert.Same(Basic.tbLokasyon, tb);
            Assert.Equal(satir, tb.Rows.Count);
        }
    }
}
