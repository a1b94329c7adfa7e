/*
 * Checks three uses of ReportShow: printing a saved shipment by record ID, printing a supplied
 * DataSet through a layout stored in RAPOR_BELGE, and opening the designer for a name that has no
 * layout yet. Printed output is read back from the files that printing leaves in the Yazdirilan
 * folder.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Xunit;
using static DepoSevk.Tests.SunucuFixture;

namespace DepoSevk.Tests
{
    [Collection("Sunucu")]
    public class RaporTests
    {
        /// <summary>
        /// Returns the text of the one file the action adds to Yazdirilan. Single throws if the
        /// action adds no file or several.
        /// </summary>
        static string YeniBaski(System.Action yazdir)
        {
            string klasor = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Yazdirilan");
            Directory.CreateDirectory(klasor);
            string[] once = Directory.GetFiles(klasor);
            yazdir();
            return File.ReadAllText(Directory.GetFiles(klasor).Except(once).Single());
        }

        [Fact]
        public void Kayitli_sevk_fisi_satirlariyla_yazdirilir()
        {
            Sevk sevk = YeniSevk();
            sevk.BarkodBul("7*8690000000017");
            // The record ID passed to the report is read from lastRecId after this save.
            Assert.True(sevk.SevkKaydet(DateTime.Now, 3));
            string baski = YeniBaski(() => new ReportDesign().ReportShow("Sevk Fişi", sevk.lastRecId, Action.Yazdir));
            Assert.Contains("8690000000017", baski);
            Assert.Contains("Beşiktaş", baski);
        }

        [Fact]
        public void Verilen_tablo_yazdirilir()
        {
            // The layout is stored as Base64 of UTF-8 text. Its [TOPLU.AD] and [TOPLU.MIKTAR]
            // fields name the table and columns built below.
            string duzen = Convert.ToBase64String(Encoding.UTF8.GetBytes("[TOPLU.AD]:[TOPLU.MIKTAR]"));
            Assert.True(Program.DL.ExeCute("INSERT INTO RAPOR_BELGE (ID,RAPOR_ID,FORM,RAPOR,VARSAYILANMI,LOKASYON,DIZAYN_AD,DOSYA) VALUES (9101,0,'DepoSevkToplu',0,0,0,'Test Toplu','" + duzen + "')", Program.DBI));
            DataSet ds = new DataSet();
            DataTable tb = ds.Tables.Add("TOPLU");
            tb.Columns.Add("AD");
            tb.Columns.Add("MIKTAR");
            tb.Rows.Add("Su", "3");
            tb.Rows.Add("Kola", "4");
            string baski = YeniBaski(() => new ReportDesign().ReportShow("Test Toplu", ds, Action.Yazdir));
            // The layout is printed once per row, with rows joined by a line break and none after
            // the last.
            Assert.Equal("Su:3" + Environment.NewLine + "Kola:4", baski);
        }

        [Fact]
        public void Duzeni_olmayan_dizayn_adi_kaydini_acar()
        {
            // The designer opens for a new design name; the timer closes it unchanged, so no
            // question about saving follows.
            Timer kapat = new Timer() { Interval = 500 };
            // The open-form list is copied first because closing a form changes that collection
            // during the loop.
            kapat.Tick += (s, e) => { foreach (Form f in Application.OpenForms.Cast<Form>().ToList()) f.Close(); };
            kapat.Start();
            new ReportDesign().ReportShow("Yeni Dizayn", 0, Action.Dizayn);
            kapat.Stop();
            Assert.Equal(1, Sayi("SELECT COUNT(*) FROM RAPOR_BELGE WHERE RAPOR_ID=0 AND DIZAYN_AD='Yeni Dizayn'"));
        }
    }
}
