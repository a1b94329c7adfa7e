/*
 * Reads the point-of-sale connection strings and location from a local XML config file. It loads
 * location, personnel and company data, makes sure the dispatch table, column and stored
 * procedures exist, and turns a grid of per-store quantities into saved transfer documents. All
 * state lives in static fields of Basic. ReadPCPosConfigFile fills the connection strings and
 * LokasyonId first. ErpSettingRead, which needs KullaniciId set beforehand, then loads reference
 * tables, may replace LokasyonId, and runs the schema checks before reading templates.
 * SevkiyatKaydet reads grid columns named by location ID, the naming SEVK_PIVOT produces, and
 * hands each column to a Sevk object for saving.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Data;
using System.Windows.Forms;
using System.Xml;
using System.Runtime.InteropServices;
using System.IO.Ports;

namespace DepoSevk
{
    /// <summary>
    /// Holds every shared value as a static field, so all callers read and change one common copy;
    /// nothing here keeps per-instance state.
    /// </summary>
    public static class Basic
    {
        #region Değişkenler

        /// <summary>
        /// Set to true only when the config file existed and both XML sections were read without an
        /// exception.
        /// </summary>
        public static bool IsReadConfig = false;

        /// <summary>
        /// Taken from the connectionStrings entry whose name is "local", compared
        /// case-insensitively; it stays empty when there is no such entry.
        /// </summary>
        public static string PcPosLocalConnectionString = string.Empty;

        public static string PcPosServerConnectionString = string.Empty;

        /// <summary>
        /// True only when the appSettings value for ESZAMANLAMA is "EVET" in any letter case.
        /// </summary>
        public static bool EsZamanlama = false;

        /// <summary>
        /// Starts from the LOKASYON app setting; ErpSettingRead may replace it with the user's
        /// personnel location.
        /// </summary>
        public static long LokasyonId = 0;

        /// <summary>
        /// Used in the personnel query of ErpSettingRead and passed as the shortcut argument, so it
        /// must be assigned before either is called.
        /// </summary>
        public static long KullaniciId = 0;

        public static long PosGeciciId = 0;

        /// <summary>
        /// One row of personnel data for KullaniciId, joined with its CARI name; its LOKASYON entry
        /// is the location fallback.
        /// </summary>
        public static Dictionary<string, object> ErpSetting;

        public static Dictionary<string, object> ErpFirmaSabitleri;

        public static DataTable tbLokasyon;

        public static DataTable tbPersonel;

        public static DataTable tbLokasyonTuru;

        /// <summary>
        /// ID of the newest PC_AD row whose name matches this machine's name, or 0 when no row
        /// matches.
        /// </summary>
        public static long PcId = 0;

        public static Exception exception;

        /// <summary>
        /// Filled by ReadStokSablonlar; templates are matched by SablonAd, so each name appears at
        /// most once.
        /// </summary>
        public static List<StokSablon> Sablonlar = new List<StokSablon>();

        /// <summary>
        /// Both file paths are built once from Program.appPath when the class is first used.
        /// </summary>
        public static string settingFileName = Program.appPath + "\\SevkiyatSet.Json";

        public static string sevkiyatBelge = Program.appPath + "\\lastDocument.Json";

        #endregion
        #region Çalıstıgı PC'ye Göre Config Ayarları Okuma

        /// <summary>
        /// Programın Çalıştığı Pc'ye göre config ayarlarını okuyoruz.
        /// </summary>
        public static void ReadPCPosConfigFile()
        {



            // Copies the config from the first of drives C, D and E that has it, in that order,
            // and only while no local copy exists; later drives are skipped once a copy is made.
            if (!File.Exists(Program.appPath + "\\P_POS.exe.config") && File.Exists("C:\\RALVANOR\\P_POS.exe.config"))
                File.Copy("C:\\RALVANOR\\P_POS.exe.config", Program.appPath + "\\P_POS.exe.config");

            if (!File.Exists(Program.appPath + "\\P_POS.exe.config") && File.Exists("D:\\RALVANOR\\P_POS.exe.config"))
                File.Copy("D:\\RALVANOR\\P_POS.exe.config", Program.appPath + "\\P_POS.exe.config");

            if (!File.Exists(Program.appPath + "\\P_POS.exe.config") && File.Exists("E:\\RALVANOR\\P_POS.exe.config"))
                File.Copy("E:\\RALVANOR\\P_POS.exe.config", Program.appPath + "\\P_POS.exe.config");

            if (File.Exists(Program.appPath + "\\P_POS.exe.config"))
            {
                try
                {
                    XmlDocument doc = new XmlDocument();

                    doc.LoadXml(File.ReadAllText(Program.appPath + "\\P_POS.exe.config"));

                    // Both section lookups throw if the section is missing, and the catch below
                    // then reports the error and leaves IsReadConfig false.
                    foreach (XmlNode node in doc["configuration"]["connectionStrings"].ChildNodes)
                    {
                        // A child without attributes, such as a comment node, is skipped; an
                        // element without a name attribute throws.
                        if (node.Attributes != null)
                            if (node.Attributes["name"].Value != null && node.Attributes["name"].Value.ToLower() == "local")
                                PcPosLocalConnectionString = node.Attributes["connectionString"].Value;
                        if (node.Attributes != null)
                            if (node.Attributes["name"].Value != null && node.Attributes["name"].Value.ToLower() == "server")
                                PcPosServerConnectionString = node.Attributes["connectionString"].Value;
                    }
                    foreach (XmlNode node in doc["configuration"]["appSettings"].ChildNodes)
                    {
                        if (node != null && node.Attributes != null && node.Attributes.Count > 0)
                        {
                            if (node.Attributes["key"].Value.ToUpper() == "ESZAMANLAMA")
                                EsZamanlama = node.Attributes["value"].Value.ToUpper().Equals("EVET");
                            if (node.Attributes["key"].Value.ToUpper() == "LOKASYON")
                            {
                                // long.TryParse writes 0 into LokasyonId when the text is not a
                                // number, so the -1 set here only remains if the value is
                                // literally -1.
                                LokasyonId = -1;
                                long.TryParse(node.Attributes["value"].Value, out LokasyonId);
                            }
                        }

                    }
                    // Reached only after both loops finish, so a partly read file never counts as
                    // read.
                    IsReadConfig = true;
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);
                    IsReadConfig = false;

                }
            }
            else
                IsReadConfig = false;


        }
        #endregion
        #region SetingFileRead

        #region ErpSettingRead 
        /// <summary>
        /// Loads locations and personnel before the location check below, because that check
        /// filters tbLokasyon. It ends by reading templates, which needs the DEPO_SEVK_SABLON table
        /// check to run first.
        /// </summary>
        public static void ErpSettingRead()
        {

            LoadLokasyon();
            LoadPersonel();

            ErpSetting = Program.DL.GetStringReader(
                @"SELECT P.*,C.AD FROM CARI_PERSONEL P INNER JOIN CARI C ON C.ID=P.CARI WHERE P.CARI=" + KullaniciId.ToString()
                , Program.DBI);

            // Falls back to the user's personnel location when the configured ID is -1 or matches
            // no LOKASYON row. An unparsed value arrives as 0 and takes the second test unless a
            // location with ID 0 exists.
            if (LokasyonId == -1 || tbLokasyon.Select("ID=" + LokasyonId.ToString()).Length == 0)
                LokasyonId = Convert.ToInt64(ErpSetting["LOKASYON"]);


            ErpFirmaSabitleri = Program.DL.GetStringReader("SELECT ID,AD,VARSAYILANCARI FROM FIRMASABITLERI", Program.DBI);

            // Single quotes in the machine name are doubled so the name stays inside the SQL
            // string literal.
            PcId = Program.DL.GetInt64("SELECT TOP 1 ID FROM PC_AD WHERE AD='" + Environment.MachineName.Replace("'", "''") + "' ORDER BY ID DESC", 0, Program.DBI);

            // Adds the KT_SEVKIYATTA_GELMESIN column when it is missing. The procedures created
            // below filter units on this column.
            DBAlanKontrol();
			
			LokasyonSevkOnayla_ProcedureKontrolEt();
			PosAlternatifStokVirman_ProcedureKontrolEt();
            PosDepoSevkSablon_TabloKontrolEt();
            ReadStokSablonlar();
        }
        #endregion

        /// <summary>
        /// Checks sys.all_columns first, so running this on every start adds the column only once.
        /// </summary>
        static void DBAlanKontrol()
        {
            Program.DL.ExeCute("IF NOT EXISTS(SELECT * FROM sys.all_columns where object_id=OBJECT_ID('STOK_STOK_BIRIM') AND name='KT_SEVKIYATTA_GELMESIN')\tALTER TABLE STOK_STOK_BIRIM ADD KT_SEVKIYATTA_GELMESIN BIT", Program.DBI);
        }
        /// <summary>
        /// Groups DEPO_SEVK_SABLON rows by SABLON into StokSablon objects. Rows (A,1), (A,2), (B,3)
        /// give template A with two items and template B with one. An existing template of the same
        /// name gets the rows appended to its Stoklar.
        /// </summary>
        static void ReadStokSablonlar()
        {

            if (Sablonlar == null) Sablonlar = new List<StokSablon>();

            DataTable tb = new DataTable("DEPO_SEVK_SABLON");
            Program.DL.TableFill(ref tb, "SELECT * FROM DEPO_SEVK_SABLON", Program.DBI);
            if (tb != null && tb.Rows.Count>0)
            {
                // ToTable with true returns the distinct SABLON values, one row per template name.
                DataTable tbSablon = tb.DefaultView.ToTable(true, new string[] { "SABLON" });

                if (tbSablon.Rows.Count > 0)
                {
                     StokSablon s;
                    foreach (DataRow sablon in tbSablon.Rows)
                    {
                        if (Sablonlar.Count(c=>c.SablonAd.Equals( sablon["SABLON"].ToString())) == 0)
                        {
                             s = new StokSablon();
                            s.Stoklar = new List<SablonItem>();
                            s.SablonAd = sablon["SABLON"].ToString();
                            Sablonlar.Add(s);
                        }
                        else
                            s = Sablonlar.First(f => f.SablonAd.Equals(sablon["SABLON"].ToString()));


                        // Quotes in the template name are doubled so the DataTable filter string
                        // stays valid.
                        foreach (DataRow _row in tb.Select("SABLON='" + s.SablonAd.Replace("'", "''") + "'"))
                        {
                            // The direct casts to long need ID and STOK to arrive as bigint
                            // values, which is how the table check below creates them.
                            s.Stoklar.Add(new SablonItem()
                            {
                                id = (long)_row["ID"],
                                Barkod = _row["BARKOD"].ToString(),
                                Stok = (long)_row["STOK"]
                            });
                        }
                    }
                }

            }

            tb.Dispose();
        }

        /// <summary>
        /// Builds one template per row of the special-code table whose number is given. For
        /// example, 3 reads STOK_OZEL_KOD_3. These templates carry Id and OzelKodSablon, but
        /// Stoklar is left unset. The list is empty when the table has no rows.
        /// </summary>
        public static List<StokSablon> OzelStokOzelKodSablon(long ozelKodSira)
        {
            List<StokSablon> list = new List<StokSablon>();

            DataTable tb = new DataTable();
            Program.DL.TableFill(ref tb, "SELECT ID,AD FROM STOK_OZEL_KOD_" + ozelKodSira.ToString(), Program.DBI);
            if (tb != null && tb.Rows.Count>0)
            {
                foreach (DataRow _row in tb.Rows)
                {
                    StokSablon s = new StokSablon();
                    s.OzelKodSablon = true;
                    s.SablonAd = _row["AD"].ToString();

                    s.Id = Convert.ToInt64(_row["ID"]);
                    list.Add(s);
                }

            }

            return list;
        }


        #region PosDepoSevkSablon_TabloKontrolEt
        /// <summary>
        /// Creates DEPO_SEVK_SABLON with an identity key when the lookup gives 0, the same value
        /// passed as the call's default.
        /// </summary>
        static void PosDepoSevkSablon_TabloKontrolEt()
        {
            if (Program.DL.GetInt64("SELECT object_id FROM sys.tables where name='DEPO_SEVK_SABLON'", 0, Program.DBI) == 0)
            {
                
   string sqlQueri=	@"CREATE TABLE [dbo].[DEPO_SEVK_SABLON](
	[ID] [bigint] IDENTITY(1,1) NOT NULL,
	[SABLON] [nvarchar](100) NULL,
	[STOK] [bigint] NULL,
	[BARKOD] [nvarchar](50) NULL,
 CONSTRAINT [PK_DEPO_SEVK_SABLON] PRIMARY KEY CLUSTERED 
(
	[ID] ASC
)WITH (PAD_INDEX = OFF, STATISTICS_NORECOMPUTE = OFF, IGNORE_DUP_KEY = OFF, ALLOW_ROW_LOCKS = ON, ALLOW_PAGE_LOCKS = ON) ON [PRIMARY]
) ON [PRIMARY]";
                Program.DL.ExeCute(sqlQueri,Program.DBI);

            }
        }
        #endregion
        #region LoadLokasyon
        /// <summary>
        /// Reuses the existing DataTable objects once created, so references held elsewhere point
        /// to the refreshed data.
        /// </summary>
        static void LoadLokasyon()
        {
            if (tbLokasyon == null)
                tbLokasyon = new DataTable();

            Program.DL.TableFill(ref tbLokasyon, "SELECT * FROM LOKASYON", Program.DBI);

            if (tbLokasyonTuru == null)
                tbLokasyonTuru = new DataTable();

            Program.DL.TableFill(ref tbLokasyonTuru, "SELECT * FROM LOKASYON_TURU", Program.DBI);
        }
        #endregion
        #region LoadPersonel
        static void LoadPersonel()
        {
            if (tbPersonel == null) tbPersonel = new DataTable();
            Program.DL.TableFill(ref tbPersonel, @"SELECT C.ID,C.AD,P.LOKASYON FROM CARI_PERSONEL P INNER JOIN CARI C ON C.ID=P.CARI", Program.DBI);
        }
        #endregion
        #region PosAlternatifStokVirman_ProcedureKontrolEt
        /// <summary>
        /// Creates POS_ALTERNATIF_STOK_VIRMAN only when no procedure of that name exists; it
        /// returns true on both paths.
        /// </summary>
        public static bool PosAlternatifStokVirman_ProcedureKontrolEt()
        {
            if (Program.DL.GetInt64("SELECT TOP 1 1 FROM sys.procedures where name='POS_ALTERNATIF_STOK_VIRMAN'", 0, Program.DBI) == 0)
            {
                // The procedure stacks main stocks (STOK equals PSTOK, SAYIM forced to 0) and
                // their alternates (SAYIM equals the location stock KALAN). It sorts each group
                // main row first. With @VARSAYILAN_BIRIM=1, only default units are kept.
                string sqlQueri = @"CREATE PROCEDURE POS_ALTERNATIF_STOK_VIRMAN (@LOKASYON BIGINT,@VARSAYILAN_BIRIM BIT=0) 
AS
BEGIN
SELECT L.* 
	,@LOKASYON AS LOKASYON
	,V.OPTIMUM
		,CASE WHEN L.STOK=L.PSTOK THEN CAST(0 AS DECIMAL(18,8)) ELSE L.KALAN END SAYIM
		,CAST(0 AS DECIMAL(18,8)) SATILAN
		,CAST(0 AS DECIMAL(18,8)) FIRE
		,CAST(0 AS DECIMAL(18,8)) TALEP		
FROM 
(
	SELECT STOK.ID AS STOK,STOK.ID AS PSTOK,STOK.KOD,STOK.AD,B.BARKOD,DBO.LOKASYON_STOK(@LOKASYON,STOK.ID) KALAN
        ,SSB.CARPAN
	FROM STOK 
	INNER JOIN STOK_STOK_BIRIM SSB ON SSB.STOK=STOK.ID
	INNER JOIN STOK_BARKOD B ON B.STOK_STOK_BIRIM=SSB.ID
	WHERE STOK.ID IN (SELECT STOK FROM STOK_ALTERNATIF_STOK) 
			AND (@VARSAYILAN_BIRIM=0 OR SSB.VARSAYILAN=@VARSAYILAN_BIRIM)
			AND ISNULL(SSB.KT_SEVKIYATTA_GELMESIN,0)=0

	UNION ALL

	SELECT A.FK_STOK,A.STOK,STOK.KOD,STOK.AD,B.BARKOD,DBO.LOKASYON_STOK(@LOKASYON,A.FK_STOK) KALAN
         ,SSB.CARPAN
	FROM STOK_ALTERNATIF_STOK A
	INNER JOIN STOK ON STOK.ID=A.FK_STOK
	INNER JOIN STOK_STOK_BIRIM SSB ON SSB.STOK=STOK.ID
	INNER JOIN STOK_BARKOD B ON B.STOK_STOK_BIRIM=SSB.ID
	WHERE (@VARSAYILAN_BIRIM=0 OR SSB.VARSAYILAN=@VARSAYILAN_BIRIM)
			AND ISNULL(SSB.KT_SEVKIYATTA_GELMESIN,0)=0
) AS L
LEFT JOIN STOK_SEVIYE V ON V.STOK=L.STOK AND V.LOKASYON=@LOKASYON
ORDER BY L.PSTOK,CASE WHEN L.PSTOK=L.STOK THEN 0 ELSE 1 END
END
";
                Program.DL.ExeCute(sqlQueri, Program.DBI);
                return true;
            }
			else
				return true;
        }
        #endregion


        #region LokasyonSevkOnayla_ProcedureKontrolEt
		/// <summary>
		/// Creates LOKASYON_SEVK_ONAYLA when it is missing; an existing definition is never
		/// replaced.
		/// </summary>
		public static bool LokasyonSevkOnayla_ProcedureKontrolEt()
        {
            if (Program.DL.GetInt64("SELECT TOP 1 1 FROM sys.procedures where name='LOKASYON_SEVK_ONAYLA'", 0, Program.DBI) == 0)
            {
                // The procedure copies outgoing document @ID into a new type 14 document with a
                // number from SEQUENS_VER. It swaps MIKTAR_CIKIS and MIKTAR_GIRIS on the lines and
                // sets line locations to the header's KARSI_LOKASYON. The pair is stored in
                // ONAYLANAN_LOKASYON_FISLERI, so a repeat call returns the existing incoming ID.
                // On error it rolls back and returns 0.
                string sqlQueri = @"CREATE PROCEDURE [dbo].[LOKASYON_SEVK_ONAYLA](@ID BIGINT,@PERSONEL BIGINT) AS
BEGIN
	Declare @IDTab Table(ID Bigint)
	Declare @FIS Bigint
	IF NOT EXISTS(SELECT TOP 1 ID FROM ONAYLANAN_LOKASYON_FISLERI WHERE FIS_CIKIS=@ID)
	BEGIN
		BEGIN TRAN
		BEGIN TRY
			DELETE FROM @IDTab
			Insert Into @IDTab(ID) EXEC SEQUENS_VER @TABLO = N'SIPARIS',	@KOD_PC = 1000000
			SELECT @FIS=ID FROM @IDTab

			INSERT INTO FIS (ID,FIS_TURU,LOKASYON,KARSI_LOKASYON,CARI,CARI_ADRES,PROJE,BELGENO,FIS_TARIHI,ISLEM_TARIHI,DOVIZ_AD,DOVIZ_KUR,CARI_PERSONEL,SATIR_TOPLAM,SATIR_ISKONTO_TOPLAM,FIS_ISKONTO_ORAN,FIS_ISKONTO_TOPLAM,YUVARLAMA,KDV_TOPLAM,OTV_TOPLAM,TEFKIFAT_TOPLAM,GENELTOPLAM,DURUM,VADE,VADE_SECENEKLERI,ACIKLAMA,YAZAR_KASA_NO,FIS_CARIYI_ETKILERMI,CARI_TAKIP_SEKLI,AKTIF,E_FATURA_GIDIS_KODU,SEVKIYAT_YAPILSIN,MOBIL_MI,ONAY_BEKLIYOR,MARKET_KASA_TERAZI_MARKALARI,FIS_OZEL_KOD_1,FIS_OZEL_KOD_2,FIS_OZEL_KOD_3,FIS_OZEL_KOD_4,FIS_OZEL_KOD_5,YAZILDI,EMAIL_GONDERILDI,E_FATURA_KABUL_DURUMU) 
			SELECT  @FIS,14,LOKASYON,KARSI_LOKASYON,CARI,CARI_ADRES,PROJE,BELGENO,FIS.FIS_TARIHI,ISLEM_TARIHI,DOVIZ_AD,DOVIZ_KUR,@PERSONEL,SATIR_TOPLAM,SATIR_ISKONTO_TOPLAM,FIS_ISKONTO_ORAN,FIS_ISKONTO_TOPLAM,YUVARLAMA,KDV_TOPLAM,OTV_TOPLAM,TEFKIFAT_TOPLAM,GENELTOPLAM,DURUM,VADE,VADE_SECENEKLERI,ACIKLAMA,YAZAR_KASA_NO,FIS_CARIYI_ETKILERMI,CARI_TAKIP_SEKLI,AKTIF,E_FATURA_GIDIS_KODU,SEVKIYAT_YAPILSIN,MOBIL_MI,ONAY_BEKLIYOR,MARKET_KASA_TERAZI_MARKALARI,FIS_OZEL_KOD_1,FIS_OZEL_KOD_2,FIS_OZEL_KOD_3,FIS_OZEL_KOD_4,FIS_OZEL_KOD_5,YAZILDI,EMAIL_GONDERILDI,E_FATURA_KABUL_DURUMU FROM FIS WHERE ID=@ID

			INSERT INTO FIS_DETAY (ID,FIS,LOKASYON,STOK,STOK_CINSI,STOK_BIRIM,BARKOD,KOLI_BARKODU,DOVIZ_AD,CARPAN,KAB,MIKTAR_FIS,MIKTAR_BEDELSIZ,MIKTAR_GIRIS,MIKTAR_CIKIS,ANLASMA_FIYAT,FIYAT,DAHIL_FIYAT,TUTAR,DAHIL_TUTAR,ISKONTO,ISKONTO_HESAP,OTV_ORAN,OTV_TUTAR,KDV_TOPTAN,TEVKIF,KUR,PUAN,FIYAT_FARKI,SERINO_ZORUNLU,FK_PERSONEL,SATIR,YEREL_KARSI_FIYAT,BELGE_TARIHINDEKI_SON_ALIS_FIYATI,HK_MIKTAR_FIS,FATRALANDIRILMIS_IRSALIYEMI,URETILENMI,FK_VERGI_MUAFIYET_KODU,TOPLAM_SATIR_ISKONTOSU,TOPLAM_FIS_ISKONTOSU,TOPLAM_OTV,TOPLAM_KDV_MATRAHI,TOPLAM_KDV,TOPLAM_TEVKIF,HESAPLANAN_FIYAT,PRIM,FIS_DETAY_SATIR_TURU,LISTE_FIYATI,RECETE_MALIYET_ORANI,JOKER,RECETE,PARTINO,PARTINO_ZORUNLU,YEREL_FIYAT,FIS_TARIHI,ISLENDI,ACIKLAMA,KOD,BAGLI_SATIR,FIS_TURU,MASA,AMBALAJ_BIRIM,AMBALAJ_MIKTAR,AMBALAJ_CARPAN,GTIPNO,POS_PROMASYON,POS_PROMASYON_TOPLAM,FK_STOK_TEVKIF_LESTE)
			SELECT NEXT VALUE FOR ID ,@FIS,F.KARSI_LOKASYON,D.STOK,D.STOK_CINSI,D.STOK_BIRIM,D.BARKOD,D.KOLI_BARKODU,D.DOVIZ_AD,D.CARPAN,D.KAB,D.MIKTAR_FIS,D.MIKTAR_BEDELSIZ,D.MIKTAR_CIKIS,D.MIKTAR_GIRIS,D.ANLASMA_FIYAT,D.FIYAT,D.DAHIL_FIYAT,D.TUTAR,D.DAHIL_TUTAR,D.ISKONTO,D.ISKONTO_HESAP,D.OTV_ORAN,D.OTV_TUTAR,D.KDV_TOPTAN,D.TEVKIF,D.KUR,D.PUAN,D.FIYAT_FARKI,D.SERINO_ZORUNLU,@PERSONEL,D.SATIR,D.YEREL_KARSI_FIYAT,D.BELGE_TARIHINDEKI_SON_ALIS_FIYATI,D.HK_MIKTAR_FIS,D.FATRALANDIRILMIS_IRSALIYEMI,D.URETILENMI,D.FK_VERGI_MUAFIYET_KODU,D.TOPLAM_SATIR_ISKONTOSU,D.TOPLAM_FIS_ISKONTOSU,D.TOPLAM_OTV,D.TOPLAM_KDV_MATRAHI,D.TOPLAM_KDV,D.TOPLAM_TEVKIF,D.HESAPLANAN_FIYAT,D.PRIM,D.FIS_DETAY_SATIR_TURU,D.LISTE_FIYATI,D.RECETE_MALIYET_ORANI,D.JOKER,D.RECETE,D.PARTINO,D.PARTINO_ZORUNLU,D.YEREL_FIYAT,F.FIS_TARIHI,D.ISLENDI,D.ACIKLAMA,D.KOD,D.BAGLI_SATIR,14 AS FIS_TURU,D.MASA,D.AMBALAJ_BIRIM,D.AMBALAJ_MIKTAR,D.AMBALAJ_CARPAN,D.GTIPNO,D.POS_PROMASYON,D.POS_PROMASYON_TOPLAM,D.FK_STOK_TEVKIF_LESTE 
			FROM FIS_DETAY D LEFT JOIN FIS F ON F.ID=D.FIS WHERE D.FIS=@ID

			INSERT INTO ONAYLANAN_LOKASYON_FISLERI (FIS_CIKIS,FIS_GIRIS) VALUES (@ID,@FIS)

			INSERT INTO SEQUNCES (ID,TABLO,KOD_PC) SELECT ID,'FIS_DETAY',1000000 FROM FIS_DETAY WHERE FIS=@FIS
			INSERT INTO SEQUNCES_DEGISIKLIK (KOD_PC,SEQUNCES,KULLANICI,ISLEM,TARIH,TABLO) SELECT 1000000,D.ID,@PERSONEL,1,GETDATE(),'FIS_DETAY' FROM FIS_DETAY D INNER JOIN FIS F ON F.ID=D.FIS WHERE D.FIS=@FIS

		COMMIT TRAN
		SELECT @FIS GIRIS_ID
		END TRY
		BEGIN CATCH
			ROLLBACK TRAN
			SELECT 0 GIRIS_ID;
		END CATCH
	END
	ELSE 
	SELECT TOP 1 FIS_GIRIS FROM ONAYLANAN_LOKASYON_FISLERI WHERE FIS_CIKIS=@ID

END";
                Program.DL.ExeCute(sqlQueri, Program.DBI);
                return true;

            }
			else
				return true;
        }

        #endregion
        #region SevkPivot_ProcedureKontrolEt
        /// <summary>
        /// Creates SEVK_PIVOT if it is missing; the method always returns true.
        /// </summary>
        public static bool SevkPivot_ProcedureKontrolEt()
        {
            if (Program.DL.GetInt64("SELECT TOP 1 object_id FROM SYS.procedures WHERE name='SEVK_PIVOT'", 0, Program.DBI) == 0)
            {
                // The pivot columns are all locations except @LOKASYON, named by ID. They follow
                // their position in @LOKASYONORDER, then ID. With own location 1, others 3, 5 and
                // 7, and order '7,3', the columns are [7],[3],[5]. MIKTAR is always null, so the
                // cells start empty. @STOK_SECIM 0 filters on STOK_GRUP; otherwise it filters on
                // STOK_OZEL_KOD_n.
                string sqlQueri = @"CREATE PROCEDURE SEVK_PIVOT (
@LOKASYON BIGINT,
@LOKASYON_TURU BIGINT=0,
@STOK_SECIM INT,
@STOK_SECIM_ID BIGINT,
@VARSAYILAN_BIRIM BIT=0,
@LOKASYONORDER NVARCHAR(MAX)=''
)
AS
BEGIN
	DECLARE @LOKASYONAD NVARCHAR(MAX)=((SELECT QUOTENAME(L.ID)+',' FROM LOKASYON L LEFT JOIN dbo.fn_Split_bigint(@LOKASYONORDER,',') S ON S.deger=L.ID WHERE L.ID<>@LOKASYON AND (@LOKASYON_TURU=0 OR LOKASYON_TURU=@LOKASYON_TURU) ORDER BY ISNULL(S.position,9999),L.ID FOR XML PATH('')))
	IF RIGHT(RTRIM(@LOKASYONAD),1)=',' SET @LOKASYONAD=LEFT(RTRIM(@LOKASYONAD),LEN(RTRIM(@LOKASYONAD))-1)

	DECLARE @SECIM_GRUP NVARCHAR(MAX)=CASE @STOK_SECIM 
												WHEN 0 THEN 'STOK_GRUP'
												ELSE 'STOK_OZEL_KOD_'+CAST(@STOK_SECIM AS nvarchar(MAX)) END

	DECLARE @PIVOT NVARCHAR(MAX)='
SELECT P.* FROM (
SELECT 
    S.ID AS STOK
    ,S.KOD
    ,S.AD
    ,L.AD AS LOKASYON
    ,CAST(null AS DECIMAL(18,8)) MIKTAR
    ,DBO.BOL(DBO.LOKASYON_STOK('+CAST(@LOKASYON AS nvarchar(MAX))+',S.ID),SSB.CARPAN) MEVCUT
    ,SSB.STOK_BIRIM
    ,SSB.CARPAN
    ,BAR.BARKOD
    ,BR.AD AS BIRIM
FROM LOKASYON L,STOK S 
INNER JOIN STOK_STOK_BIRIM SSB ON SSB.STOK=S.ID
INNER JOIN STOK_BARKOD BAR ON BAR.STOK_STOK_BIRIM=SSB.ID
INNER JOIN STOK_BIRIM BR ON BR.ID=SSB.STOK_BIRIM
WHERE L.ID<>'+CAST(@LOKASYON AS nvarchar(MAX))+'
AND ISNULL(SSB.KT_SEVKIYATTA_GELMESIN,0)=0
AND S.'+@SECIM_GRUP+'='+CAST(@STOK_SECIM_ID AS nvarchar(MAX))+'
'+ IIF(@VARSAYILAN_BIRIM=1,' AND SSB.VARSAYILAN=1 ',' ') +'
) AS L PIVOT (SUM(MIKTAR) FOR LOKASYON IN ('+@LOKASYONAD+')) AS P'

EXEC (@PIVOT)

END
";
                Program.DL.ExeCute(sqlQueri, Program.DBI);
            }
            return true;
        }        
        #endregion
        #region SevkDurumListe_ProcedureKontrolEt
        /// <summary>
        /// Creates SEVK_DURUM_LISTE if it is missing; the method always returns true.
        /// </summary>
        public static bool SevkDurumListe_ProcedureKontrolEt()
        {
            if (Program.DL.GetInt64("SELECT TOP 1 object_id FROM SYS.procedures WHERE name='SEVK_DURUM_LISTE'", 0, Program.DBI) == 0)
            {
                // Lists request lines of active requests that @LOKASYON must supply, with
                // delivered and remaining amounts. A line of 10 with 4 delivered shows KALAN 6;
                // one with 10 delivered is dropped by HAVING.
                string sqlQueri = @"CREATE PROCEDURE SEVK_DURUM_LISTE (@LOKASYON BIGINT)
AS
BEGIN

SELECT
D.ID,D.LOKASYONTALEP
,B.LOKASYON,B.HANGI_LOKASYONDAN
,D.STOK,D.MIKTAR,D.STOK_BIRIM
,COALESCE(SUM(L.MIKTAR_FIS),0) TESLIM
,D.MIKTAR-COALESCE(SUM(L.MIKTAR_FIS),0) KALAN
FROM LOKASYONTALEP_DETAY D
INNER JOIN LOKASYONTALEP B ON B.ID=D.LOKASYONTALEP
LEFT JOIN FIS_DETAY_BELGE_DETAY L ON L.BELGE_DETAY=D.ID
WHERE B.AKTIF=1
AND B.HANGI_LOKASYONDAN=@LOKASYON
GROUP BY D.ID,D.LOKASYONTALEP,B.LOKASYON,B.HANGI_LOKASYONDAN,D.STOK,D.MIKTAR,D.STOK_BIRIM
HAVING D.MIKTAR>COALESCE(SUM(L.MIKTAR_FIS),0)

END
";
                Program.DL.ExeCute(sqlQueri, Program.DBI);

            }
            return true;
        }

        #endregion


        #region SevkiyatKaydet
        /// <summary>
        /// Saves one document per destination column of the grid. The caller's rFisIds keeps its
        /// prior text and gets the new IDs appended, comma-separated. Saves for columns 12 and 15
        /// that return 501 and 502 give "501,502".
        /// </summary>
        public static void SevkiyatKaydet(ref DataGridView GRDSevkiyat, ref DataTable tbSevkListe, ref string rFisIds)
        {
            DataTable tb = (DataTable)GRDSevkiyat.DataSource;
            if (tb != null)
            {
                // Counts successful saves. Each new Sevk receives the current count, so later
                // documents of the same run get a higher number.
                int belgenoInt = 0;
                if (rFisIds.Length > 0 && !rFisIds.EndsWith(","))
                    rFisIds += ",";

                foreach (DataGridViewColumn col in GRDSevkiyat.Columns)
                {
                    long sLokasyon;
                    // Frozen columns hold item data; only unfrozen columns whose name parses as a
                    // number are taken as destination location IDs.
                    if (col.Frozen == false)
                        if (long.TryParse(col.Name, out sLokasyon))
                        {
                            Sevk newSevk = new Sevk();
                            newSevk.tbSevkTalep = tbSevkListe;
                            newSevk.belgenoInt = belgenoInt;


                            foreach (DataRow rowDetay in tb.Rows)
                            {
                                decimal val;
                                val = decimal.Zero;
                                // Empty cells are skipped, while a cell holding 0 parses and is
                                // added as a zero-quantity line.
                                if (rowDetay[col.Name] != null
                                   && rowDetay[col.Name] != DBNull.Value
                                   && decimal.TryParse(rowDetay[col.Name].ToString(), out val))

                                {
                                    DataRow addItem = newSevk.tbSevk.NewRow();
                                    addItem["BARKOD"] = rowDetay["BARKOD"].ToString();
                                    addItem["MIKTAR"] = val;
                                    addItem["BIRIM"] = rowDetay["BIRIM"];
                                    addItem["AD"] = rowDetay["AD"];
                                    addItem["STOK"] = rowDetay["STOK"];
                                    addItem["STOK_BIRIM"] = rowDetay["STOK_BIRIM"];
                                    addItem["CARPAN"] = rowDetay["CARPAN"];
                                    newSevk.tbSevk.Rows.Add(addItem);
                                }
                            }

                            if (newSevk.tbSevk != null && newSevk.tbSevk.Rows.Count > 0)
                            {
                                // The column Tag, or an empty string when Tag is null, goes to the
                                // save together with the current time and the destination ID.
                                if (newSevk.SevkKaydetToplu(DateTime.Now, sLokasyon, col.Tag == null ? "" : col.Tag.ToString()))
                                {
                                    rFisIds += newSevk.lastRecId.ToString() + ",";
                                    belgenoInt++;
                                }
                            }
                        }
                }

                // The grid rows are cleared once at least one column saved, even if another
                // column's save returned false.
                if (belgenoInt > 0)
                    tb.Rows.Clear();

                // Trimming strips the trailing comma left by the last append, and any leading one
                // from the caller's text.
                if (rFisIds.Length > 0)
                    rFisIds = rFisIds.Trim(',');

            }
        }
        #endregion

        #region CreateDesktopShortcut
        /// <summary>
        /// Places DepoSevk.lnk on the desktop, pointing at DepoSevk.Exe in the startup folder with
        /// KullaniciId as its argument.
        /// </summary>
        public static void CreateDesktopShortcut()
        {
            // The COM object is created from a class ID and used late-bound through dynamic, so
            // member names such as SpecialFolders and CreateShortcut are resolved only at run
            // time.
            dynamic Shell = Activator.CreateInstance(Marshal.GetTypeFromCLSID(new Guid("72C24DD5-D70A-438B-8A42-98424B88AFB8")));


            // Held as dynamic because Item takes its argument by reference.
            dynamic Folder = "Desktop";
            string SpecialPath = Shell.SpecialFolders.Item(ref Folder);
            string ShortcutPath = SpecialPath + @"\DepoSevk.lnk";

            dynamic Shortcut = Shell.CreateShortcut(ShortcutPath);

            Shortcut.Description = "Ralvanor Yazılım DepoSevk";
            Shortcut.TargetPath = Application.StartupPath + "\\DepoSevk.Exe";
            Shortcut.Arguments = KullaniciId.ToString();
            Shortcut.IconLocation = Application.StartupPath + "\\DepoSevk.Exe";
            Shortcut.WorkingDirectory = Application.StartupPath;

            // Nothing is written to disk until Save is called; the properties above only set up
            // the shortcut object.
            Shortcut.Save();


        }
        #endregion



        #endregion


    }


}
