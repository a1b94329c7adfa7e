/*
 * Builds slips through a fresh Sevk from the fixture: barcodes are entered with BarkodBul, and one
 * of the save methods writes the lines to the server. The tests then read the FIS, FIS_DETAY,
 * LOKASYONTALEP and SEQUNCES rows back to check headers, quantities and sequence entries. They
 * also check what is cleared afterwards. The bulk test fills a SEVK_PIVOT result, edits its
 * per-location quantity columns, and passes it through a DataGridView to Basic.SevkiyatKaydet.
 * That call is expected to write one shipment slip per location with a quantity.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;
using static DepoSevk.Tests.SunucuFixture;

namespace DepoSevk.Tests
{
    [Collection("Sunucu")]
    public class KayitTests
    {
        [Fact]
        public void Sevk_fisi_satirlari_talep_baglantisi_ve_sira_kayitlari_ile_yazilir()
        {
            Sevk sevk = YeniSevk();
            // The "4*" prefix enters the barcode with quantity 4.
            sevk.BarkodBul("4*8690000000017");
            sevk.BarkodBul("---S003");
            // Location 2 becomes KARSI_LOKASYON and the text is stored as ACIKLAMA, as the header
            // checks below confirm.
            Assert.True(sevk.SevkKaydet(new DateTime(2026, 12, 16, 10, 30, 0), 2, "34 ABC 12"));

            long fis = sevk.lastRecId;
            DataRow baslik = Sorgu("SELECT FIS_TURU,LOKASYON,KARSI_LOKASYON,ACIKLAMA,FIS_TARIHI FROM FIS WHERE ID=" + fis).Rows[0];
            Assert.Equal(13, Convert.ToInt32(baslik["FIS_TURU"]));
            Assert.Equal(2L, baslik["KARSI_LOKASYON"]);
            Assert.Equal("34 ABC 12", baslik["ACIKLAMA"]);
            Assert.Equal(new DateTime(2026, 12, 16, 10, 30, 0), baslik["FIS_TARIHI"]);
            // The 0 line of ---S003 is skipped.
            DataRow satir = Sorgu("SELECT ID,MIKTAR_FIS,FIYAT,DAHIL_FIYAT FROM FIS_DETAY WHERE FIS=" + fis).Rows.Cast<DataRow>().Single();
            Assert.Equal(4m, satir["MIKTAR_FIS"]);
            // DAHIL_FIYAT must equal FIYAT times 1.18, both rounded to four places.
            Assert.Equal(Math.Round((decimal)satir["FIYAT"] * 1.18m, 4), Math.Round((decimal)satir["DAHIL_FIYAT"], 4));
            // The document-link rows for the slip must carry the full quantity of 4.
            Assert.Equal(4, Sayi("SELECT SUM(MIKTAR_FIS) FROM FIS_DETAY_BELGE_DETAY WHERE FIS=" + fis));
            // Each written header and detail row gets exactly one SEQUNCES entry.
            Assert.Equal(1, Sayi("SELECT COUNT(*) FROM SEQUNCES WHERE TABLO='FIS' AND ID=" + fis));
            Assert.Equal(1, Sayi("SELECT COUNT(*) FROM SEQUNCES WHERE TABLO='FIS_DETAY' AND ID=" + satir["ID"]));
            // A successful save empties the entry table and deletes the sevkiyatBelge file.
            Assert.Empty(sevk.tbSevk.Rows);
            Assert.False(File.Exists(Basic.sevkiyatBelge));
        }

        [Fact]
        public void Talep_fisi_gunluk_secilince_bugunku_talebe_eklenir()
        {
            Sevk sevk = YeniSevk();
            DateTime bugun = DateTime.Now;
            sevk.BarkodBul("2*8690000000017");
            // With false a new request is opened; with true the next lines join today's existing
            // request, so lastRecId stays the same.
            Assert.True(sevk.TalepKaydet(bugun, 3, false));
            long talep = sevk.lastRecId;
            sevk.BarkodBul("3*8690000000017");
            Assert.True(sevk.TalepKaydet(bugun, 3, true));
            Assert.Equal(talep, sevk.lastRecId);
            sevk.BarkodBul("1*8690000000017");
            Assert.True(sevk.TalepKaydet(bugun, 3, false));
            // A later false call opens a separate request again, even on the same day.
            Assert.NotEqual(talep, sevk.lastRecId);

            DataRow baslik = Sorgu("SELECT LOKASYON,HANGI_LOKASYONDAN,AKTIF FROM LOKASYONTALEP WHERE ID=" + talep).Rows[0];
            Assert.Equal(1L, baslik["LOKASYON"]);
            Assert.Equal(3L, baslik["HANGI_LOKASYONDAN"]);
            // The first request holds 2 + 3 = 5, so the third entry's quantity of 1 went only to
            // the new request.
            Assert.Equal(5, Sayi("SELECT SUM(MIKTAR) FROM LOKASYONTALEP_DETAY WHERE LOKASYONTALEP=" + talep));
            Assert.Equal(1, Sayi("SELECT COUNT(*) FROM SEQUNCES WHERE TABLO='LOKASYONTALEP' AND ID=" + talep));
        }

        [Fact]
        public void Sarf_fisi_personel_icin_yazilir()
        {
            Sevk sevk = YeniSevk();
            sevk.BarkodBul("2*8690000000017");
            Assert.True(sevk.SarfKaydet(DateTime.Now, 101));
            DataRow baslik = Sorgu("SELECT FIS_TURU,CARI_PERSONEL FROM FIS WHERE ID=" + sevk.lastRecId).Rows[0];
            // Consumption slips are stored with FIS_TURU 15, with the personnel ID in
            // CARI_PERSONEL and the quantity in MIKTAR_CIKIS.
            Assert.Equal(15, Convert.ToInt32(baslik["FIS_TURU"]));
            Assert.Equal(101L, baslik["CARI_PERSONEL"]);
            Assert.Equal(2, Sayi("SELECT SUM(MIKTAR_CIKIS) FROM FIS_DETAY WHERE FIS_TURU=15 AND FIS=" + sevk.lastRecId));
        }

        [Fact]
        public void Fire_fisi_personel_icin_yazilir()
        {
            Sevk sevk = YeniSevk();
            sevk.BarkodBul("3*8690000000017");
            Assert.True(sevk.FireKaydet(DateTime.Now, 100));
            DataRow baslik = Sorgu("SELECT FIS_TURU,CARI_PERSONEL FROM FIS WHERE ID=" + sevk.lastRecId).Rows[0];
            // Waste slips use FIS_TURU 16 and otherwise follow the same layout as consumption
            // slips.
            Assert.Equal(16, Convert.ToInt32(baslik["FIS_TURU"]));
            Assert.Equal(100L, baslik["CARI_PERSONEL"]);
            Assert.Equal(3, Sayi("SELECT SUM(MIKTAR_CIKIS) FROM FIS_DETAY WHERE FIS_TURU=16 AND FIS=" + sevk.lastRecId));
        }

        [Fact]
        public void Toplu_sevk_her_lokasyona_bir_fis_yazar()
        {
            // Looks up the ID of the "İçecek" template for location 1 so the pivot lists only its
            // stocks.
            long icecek = Basic.OzelStokOzelKodSablon(1).Single(s => s.SablonAd == "İçecek").Id;
            // Ensures the SEVK_PIVOT procedure exists before it is executed.
            Basic.SevkPivot_ProcedureKontrolEt();
            DataTable tb = new DataTable();
            Program.DL.TableFill(ref tb, "EXEC SEVK_PIVOT @LOKASYON=@LOKASYON,@LOKASYON_TURU=@LOKASYON_TURU,@STOK_SECIM=@STOK_SECIM,@STOK_SECIM_ID=@STOK_SECIM_ID,@VARSAYILAN_BIRIM=@VARSAYILAN_BIRIM",
                new List<DataBaseParametre>()
                {
                    new DataBaseParametre("@LOKASYON", "bigint", "1"),
                    new DataBaseParametre("@LOKASYON_TURU", "bigint", "1"),
                    new DataBaseParametre("@STOK_SECIM", "int", "1"),
                    new DataBaseParametre("@STOK_SECIM_ID", "bigint", icecek.ToString()),
                    new DataBaseParametre("@VARSAYILAN_BIRIM", "bit", "False")
                }, Program.DBI);
            // After the first eight columns, the pivot adds one quantity column per target
            // location, named by its ID: here 2 and 3.
            Assert.Equal(new[] { "2", "3" }, tb.Columns.Cast<DataColumn>().Skip(8).Select(c => c.ColumnName));

            // A BindingContext is needed for the grid to generate its columns from DataSource
            // without being placed on a form.
            DataGridView grd = new DataGridView() { BindingContext = new BindingContext(), DataSource = tb };
            foreach (DataGridViewColumn col in grd.Columns)
                col.Frozen = !long.TryParse(col.Name, out long _);
            DataRow su = tb.Select("BARKOD='8690000000017'")[0];
            // Location 2 gets one line (3 of this barcode); location 3 gets two lines (2 of it and
            // 1 of stock 2), giving the 1 and 2 detail counts checked below.
            su["2"] = 3m;
            su["3"] = 2m;
            tb.Select("STOK=2")[0]["3"] = 1m;
            // A line with no barcode is left out of its slip.
            DataRow barkodsuz = tb.Rows.Add(tb.Select("STOK=2")[0].ItemArray);
            barkodsuz["BARKOD"] = DBNull.Value;
            DataTable talep = YeniSevk().tbSevkTalep;
            // The caller's earlier IDs stay, comma-separated from the new ones.
            string fisIds = "500";
            Basic.SevkiyatKaydet(ref grd, ref talep, ref fisIds);

            // "500" plus the two new IDs gives three entries; the first is dropped before checking
            // the new slips.
            long[] fisler = fisIds.Split(',').Select(long.Parse).ToArray();
            Assert.Equal(3, fisler.Length);
            fisler = fisler.Skip(1).ToArray();
            // The new slips come back ordered by location: first 2, then 3.
            Assert.Equal(new long[] { 2, 3 }, fisler.Select(f => Sayi("SELECT KARSI_LOKASYON FROM FIS WHERE FIS_TURU=13 AND ID=" + f)));
            Assert.Equal(new long[] { 1, 2 }, fisler.Select(f => Sayi("SELECT COUNT(*) FROM FIS_DETAY WHERE FIS=" + f)));
            Assert.All(fisler, f => Assert.Equal(1, Sayi("SELECT COUNT(*) FROM SEQUNCES WHERE TABLO='FIS' AND ID=" + f)));
            // Every detail line of each slip must have its own SEQUNCES row.
            Assert.All(fisler, f => Assert.Equal(Sayi("SELECT COUNT(*) FROM FIS_DETAY WHERE FIS=" + f), Sayi("SELECT COUNT(*) FROM SEQUNCES S INNER JOIN FIS_DETAY D ON D.ID=S.ID WHERE S.TABLO='FIS_DETAY' AND D.FIS=" + f)));
            // The water sent to location 2 is linked to its open request; the saved lines are not
            // left in lastDocument.Json to come back into the main list.
            Assert.False(File.Exists(Basic.sevkiyatBelge));
            // The pivot table is emptied after a successful save.
            Assert.Empty(tb.Rows);
        }
    }
}
