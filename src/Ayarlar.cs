/*
 * Keeps four lists of warehouse ids, one per slip kind, and round-trips them through Ayarlar.json
 * in the working directory. Save overwrites that file with the serialized object, and GetAyarlar
 * reads it back, giving empty lists when the file is absent or reading or parsing throws.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Windows.Forms;
using Newtonsoft.Json;

namespace DepoSevk
{
    public class Ayarlar
    {
        [Description("Sevk Fişi Depoları")]
        public List<long> DepolarSevkFisi { get; set; }

        [Description("Talep Fişi Depoları")]
        public List<long> DepolarTalepFisi { get; set; }

        [Description ("Sarf Fişi Depoları")]
        public List<long> DepolarSarfFisi {  get; set; }

        [Description("Fire Fişi Depoları")]
        public List<long> DepolarFireFisi { get; set; }

        /// <summary>
        /// Starting with empty lists means a new instance never holds null lists; Json.NET also
        /// runs this constructor before filling properties, so a key absent from the file leaves
        /// its list empty.
        /// </summary>
        public Ayarlar()
        {
            DepolarFireFisi = new List<long>();
            DepolarSarfFisi = new List<long>();
            DepolarSevkFisi = new List<long>();
            DepolarTalepFisi = new List<long>();
        }

        public void Save()
        {
            var jsonStr = JsonConvert.SerializeObject(this);
            File.WriteAllText("Ayarlar.json", jsonStr);
        }

        public static Ayarlar GetAyarlar()
        {
            Ayarlar result;
            if (File.Exists("Ayarlar.json"))
            {
                try
                {
                    var txt = File.ReadAllText("Ayarlar.json");
                    result = JsonConvert.DeserializeObject<Ayarlar>(txt);
                }
                catch (Exception)
                {
                    result = new Ayarlar();
                }
            }
            else
            {
                return new Ayarlar();
            }
            return result;
        }

    }
}
