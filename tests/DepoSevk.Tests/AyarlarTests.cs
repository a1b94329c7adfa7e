/*
 * Saves depot ID lists through Ayarlar.Save and reads them back with GetAyarlar, expecting an
 * unset list to come back empty, then checks that a malformed Ayarlar.json yields empty lists
 * rather than throwing.
 */
using System.IO;
using Xunit;

namespace DepoSevk.Tests
{
    public class AyarlarTests
    {
        [Fact]
        public void Ayarlar_kaydedilip_geri_okunur_bozuk_dosya_bos_liste_verir()
        {
            Ayarlar ayarlar = new Ayarlar();
            ayarlar.DepolarSevkFisi.Add(2);
            ayarlar.DepolarFireFisi.AddRange(new long[] { 3, 4 });
            ayarlar.Save();

            Ayarlar okunan = Ayarlar.GetAyarlar();
            Assert.Equal(new long[] { 2 }, okunan.DepolarSevkFisi);
            Assert.Equal(new long[] { 3, 4 }, okunan.DepolarFireFisi);
            Assert.Empty(okunan.DepolarTalepFisi);

            File.WriteAllText("Ayarlar.json", "{bozuk");
            Assert.Empty(Ayarlar.GetAyarlar().DepolarSevkFisi);
            // Removing the file keeps the broken settings from reaching later runs.
            File.Delete("Ayarlar.json");
        }
    }
}
