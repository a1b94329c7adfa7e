/*
 * Checks how a Sevk list gains, changes and loses rows. Barcode forms, stock templates and POS
 * receipts add rows to tbSevk, and quantity changes and deletions must reach the document that a
 * fresh Sevk loads. YeniSevk gives each test an empty list.
 */
using System.Data;
using System.Linq;
using Xunit;
using static DepoSevk.Tests.SunucuFixture;

namespace DepoSevk.Tests
{
    [Collection("Sunucu")]
    public class ListeTests
    {
        [Fact]
        public void Barkod_bicimleri_satir_ekler()
        {
            Sevk sevk = YeniSevk();
            // Each accepted form adds one row, while rejected text returns false and adds nothing.
            Assert.True(sevk.BarkodBul("8690000000017"));
            Assert.True(sevk.BarkodBul("5*8690000000017"));
            Assert.True(sevk.BarkodBul("---S002"));
            Assert.True(sevk.BarkodBul("##3"));
            Assert.False(sevk.BarkodBul("0000000000000"));
            Assert.False(sevk.BarkodBul(""));

            DataRow[] satirlar = sevk.tbSevk.Select();
            // Rows follow call order: the plain and the 5* barcodes both give stock 1, at
            // quantities 1 and 5, and the other two forms give stocks 2 and 3 at quantity 0.
            Assert.Equal(new long[] { 1, 1, 2, 3 }, satirlar.Select(r => (long)r["STOK"]));
            Assert.Equal(new decimal[] { 1, 5, 0, 0 }, satirlar.Select(r => (decimal)r["MIKTAR"]));
            Assert.Equal("ADET", satirlar[0]["BIRIM"]);
        }

        [Fact]
        public void Ozel_kod_sablonu_aktif_stoklari_bir_kez_ekler()
        {
            StokSablon icecek = Basic.OzelStokOzelKodSablon(1).Single(s => s.SablonAd == "İçecek");
            Assert.True(icecek.OzelKodSablon);

            Sevk sevk = YeniSevk();
            Assert.True(sevk.StokBul(1, icecek.Id, false));
            int satir = sevk.tbSevk.Rows.Count;
            // A second call with the same template must add no rows, so stocks already in the list
            // are skipped.
            Assert.True(sevk.StokBul(1, icecek.Id, false));
            Assert.Equal(satir, sevk.tbSevk.Rows.Count);
            Assert.Equal(new long[] { 1, 2 }, sevk.tbSevk.Select().Select(r => (long)r["STOK"]).Distinct().OrderBy(s => s));

            Sevk varsayilan = YeniSevk();
            // With the last argument true, the same template yields fewer rows than with false.
            Assert.True(varsayilan.StokBul(1, icecek.Id, true));
            Assert.True(varsayilan.tbSevk.Rows.Count < satir);
        }

        [Fact]
        public void Pos_fisi_satirlari_eklenir()
        {
            Sevk sevk = YeniSevk();
            Basic.PosGeciciId = 7;
            sevk.PosFisYukle(Basic.PosGeciciId);
            Assert.Equal(2, sevk.tbSevk.Rows.Count);
            Assert.All(sevk.tbSevk.Select(), r => Assert.True((decimal)r["MIKTAR"] > 0));
        }

        [Fact]
        public void Miktar_ve_silme_son_belgede_kalir()
        {
            Sevk sevk = YeniSevk();
            sevk.BarkodBul("8690000000017");
            sevk.BarkodBul("---S002");
            long ilk = (int)sevk.tbSevk.Rows[0]["ID"];
            long ikinci = (int)sevk.tbSevk.Rows[1]["ID"];
            Assert.True(sevk.MiktarDegis(ikinci, 4.5m));
            Assert.False(sevk.MiktarDegis(999, 1));
            sevk.SatirSil(ilk);

            // A new Sevk sees only what was written to the document, so the quantity edit and the
            // deletion must already be stored there.
            Sevk yeniden = new Sevk();
            yeniden.LoadLastFile();
            DataRow satir = yeniden.tbSevk.Rows.Cast<DataRow>().Single();
            Assert.Equal(4.5m, satir["MIKTAR"]);
            Assert.Equal(2L, satir["STOK"]);
        }
    }
}
