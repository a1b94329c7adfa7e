/*
 * Runs the start-up settings read a second time against the shared "Sunucu" server fixture, using
 * its Sayi and Sorgu query helpers. The first test checks that this second run falls back to a
 * valid location and creates no extra procedures. It also checks that the run reads the template
 * rows inserted just before it into Basic.Sablonlar, grouped by template name. The second test
 * checks that a unit flagged KT_SEVKIYATTA_GELMESIN drops out of the alternate-stock transfer
 * procedure's output.
 */
using System.Linq;
using Xunit;
using static DepoSevk.Tests.SunucuFixture;

namespace DepoSevk.Tests
{
    [Collection("Sunucu")]
    public class BaslangicTests
    {
        [Fact]
        public void Ikinci_baslangic_semayi_yeniden_kurmaz_ve_sablonlari_okur()
        {
            Assert.Equal("Ahmet Yılmaz", Basic.ErpSetting["AD"]);
            // Procedure count before the second settings read; it must be unchanged afterwards, so
            // the read creates nothing new.
            long prosedurler = Sayi("SELECT COUNT(*) FROM sys.procedures");
            // Template rows are inserted before ErpSettingRead so the read is what loads them into
            // Basic.Sablonlar.
            Assert.True(Program.DL.ExeCute("INSERT INTO DEPO_SEVK_SABLON (SABLON,STOK,BARKOD) VALUES ('Sabah',1,'8690000000017'),('Sabah',2,'8690000000031'),('Akşam',3,'8690000000048')", Program.DBI));

            // A location that matches no LOKASYON row falls back to the user's personnel location.
            Basic.LokasyonId = 99;
            Basic.ErpSettingRead();

            Assert.Equal(1, Basic.LokasyonId);
            Assert.Equal(2, Sayi("SELECT COUNT(*) FROM sys.procedures WHERE name IN ('LOKASYON_SEVK_ONAYLA','POS_ALTERNATIF_STOK_VIRMAN')"));
            Assert.Equal(prosedurler, Sayi("SELECT COUNT(*) FROM sys.procedures"));
            Assert.Equal(1, Sayi("SELECT COUNT(*) FROM sys.all_columns WHERE object_id=OBJECT_ID('STOK_STOK_BIRIM') AND name='KT_SEVKIYATTA_GELMESIN'"));
            StokSablon sabah = Basic.Sablonlar.Single(s => s.SablonAd == "Sabah");
            // "Sabah" holds stocks 1 and 2 in insertion order, and "Akşam" holds only stock 3.
            Assert.Equal(new long[] { 1, 2 }, sabah.Stoklar.Select(s => s.Stok));
            Assert.Equal("8690000000048", Basic.Sablonlar.Single(s => s.SablonAd == "Akşam").Stoklar.Single().Barkod);
        }

        [Fact]
        public void Sevkiyatta_gelmesin_birimi_virman_listesine_girmez()
        {
            // Kola (stock 2) is a main stock with Gazoz (stock 4) as its alternate.
            Assert.True(Program.DL.ExeCute("UPDATE STOK_STOK_BIRIM SET KT_SEVKIYATTA_GELMESIN=1 WHERE ID=3", Program.DBI));
            try
            {
                // Select() with no filter returns every row, so all barcodes in the procedure
                // output are collected.
                string[] barkodlar = Sorgu("EXEC POS_ALTERNATIF_STOK_VIRMAN @LOKASYON=1").Select().Select(r => r["BARKOD"].ToString()).ToArray();
                Assert.Contains("8690000000055", barkodlar);
                Assert.DoesNotContain("8690000000031", barkodlar);
            }
            finally
            {
                // Resetting the flag in finally keeps it from leaking into other tests sharing the
                // server, even when an assertion fails.
                Program.DL.ExeCute("UPDATE STOK_STOK_BIRIM SET KT_SEVKIYATTA_GELMESIN=NULL WHERE ID=3", Program.DBI);
            }
        }
    }
}
