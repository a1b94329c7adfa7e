/*
 * The main window. The first tab builds one Sevk's list from scanned barcodes, templates, a POS slip
 * or the last unsaved list, and saves it as a dispatch, request, consumption or waste slip after
 * asking the date through NTarih and the counterpart. The second tab fills the SEVK_PIVOT grid and
 * saves it through Basic.SevkiyatKaydet, one dispatch slip per location. The menu prints, previews,
 * designs and exports the slip layouts through ReportDesign, edits Ayarlar and makes the desktop
 * shortcut.
 */
namespace DepoSevk
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Drawing;
    using System.Windows.Forms;

    public class NMain : Form
    {
        /// <summary>
        /// These five names are the design names passed to ReportDesign, the captions of the Dizayn
        /// and export submenu items, and dialog titles. mnDizayn_Click and mnDisaAktar_Click read
        /// them back from an item's Text, so the caption and the stored design name must stay
        /// identical.
        /// </summary>
        private const string TasarimSevk = "Sevk Fişi";
        private const string TasarimTalep = "Talep Fişi";
        private const string TasarimSarf = "Sarf Fişi";
        private const string TasarimFire = "Fire Fişi";
        private const string TasarimToplu = "Toplu Sevk";

        /// <summary>
        /// Created in NMain_Load; every handler that uses it relies on Load having run first.
        /// </summary>
        private Sevk sevk;
        /// <summary>
        /// Filled by SevkDurumYukle and handed to sevk as its request table; it is passed by ref to
        /// TableFill and to Basic.SevkiyatKaydet.
        /// </summary>
        private DataTable tbSevkDurum = new DataTable("SEVK_DURUM_LISTE");
        /// <summary>
        /// The bulk grid's table, refilled in place by btListele_Click and copied for the bulk
        /// report.
        /// </summary>
        private DataTable tbToplu = new DataTable("TOPLU_SEVK");
        /// <summary>
        /// The design and document ID of the last successful save. sonFisId stays 0 until then, so
        /// a preview before any save asks for document 0 of the Sevk Fişi design.
        /// </summary>
        private string sonTasarim = TasarimSevk;
        private long sonFisId;

        private System.ComponentModel.IContainer components;
        private MenuStrip menuAna;
        private ToolStripMenuItem mnYazdir;
        private ToolStripMenuItem mnOnizle;
        private ToolStripMenuItem mnDizayn;
        private ToolStripMenuItem mnDisaAktar;
        private ToolStripMenuItem mnAyarlar;
        private ToolStripMenuItem mnKisayol;
        private TabControl tabAna;
        private TabPage tpSevk;
        private TabPage tpToplu;
        private Panel pnUst;
        private Label lbBarkod;
        private TextBox txtBarkod;
        private ComboBox cmbSablon;
        private CheckBox chkVarsayilan;
        private Button btSablonEkle;
        private DataGridView grdSevk;
        private TableLayoutPanel tlpButonlar;
        private Button btSevkFisi;
        private Button btTalepFisi;
        private Button btSarfFisi;
        private Button btFireFisi;
        private Button btSatirSil;
        private Panel pnToplu;
        private ComboBox cmbLokasyonTuru;
        private ComboBox cmbOzelKod;
        private CheckBox chkTopluVarsayilan;
        private Button btListele;
        private Button btTopluKaydet;
        private Button btTopluYazdir;
        private Button btTopluDizayn;
        private DataGridView grdToplu;

        public NMain()
        {
            InitializeComponent();
            // Each design gets one item under Dizayn and one under export, both captioned with the
            // design name, which the click handlers read back.
            foreach (string tasarim in new string[] { TasarimSevk, TasarimTalep, TasarimSarf, TasarimFire, TasarimToplu })
            {
                mnDizayn.DropDownItems.Add(tasarim, null, mnDizayn_Click);
                mnDisaAktar.DropDownItems.Add(tasarim, null, mnDisaAktar_Click);
            }
        }

        private void NMain_Load(object sender, EventArgs e)
        {
            // Settings are loaded first because the slip buttons read their location lists from
            // Program.AppAyarlar.
            Program.AppAyarlar = Ayarlar.GetAyarlar();
            DataRow[] lokasyon = Basic.tbLokasyon.Select("ID=" + Basic.LokasyonId.ToString());
            // The title falls back to the raw location ID when tbLokasyon has no row for it.
            Text = "Depo Sevk - " + Basic.ErpSetting["AD"] + " - " + (lokasyon.Length > 0 ? lokasyon[0]["AD"] : Basic.LokasyonId);

            sevk = new Sevk();
            // The last saved working list is restored first. Then, when a POS temporary slip ID
            // above 0 was given, that slip is loaded into the same Sevk.
            sevk.LoadLastFile();
            if (Basic.PosGeciciId > 0)
                sevk.PosFisYukle(Basic.PosGeciciId);
            // Must run after sevk exists, since it assigns sevk.tbSevkTalep.
            SevkDurumYukle();
            grdSevk.DataSource = sevk.tbSevk;
            foreach (DataGridViewColumn col in grdSevk.Columns)
                col.ReadOnly = col.Name != "MIKTAR";

            List<StokSablon> ozelKodlar = Basic.OzelStokOzelKodSablon(1);
            // Basic.Sablonlar is copied, so appending the special-code templates leaves the shared
            // list unchanged. Because cmbSablon and cmbOzelKod are bound to two separate list
            // objects, they keep separate selections.
            List<StokSablon> sablonlar = new List<StokSablon>(Basic.Sablonlar);
            sablonlar.AddRange(ozelKodlar);
            cmbSablon.DataSource = sablonlar;

            DataTable turler = new DataTable();
            turler.Columns.Add("ID", typeof(long));
            turler.Columns.Add("AD", typeof(string));
            // A row Tümü with ID 0 is put ahead of the real types; choosing it sends 0 as
            // @LOKASYON_TURU.
            turler.Rows.Add(0L, "Tümü");
            foreach (DataRow row in Basic.tbLokasyonTuru.Rows)
                turler.Rows.Add(Convert.ToInt64(row["ID"]), row["AD"].ToString());
            cmbLokasyonTuru.DataSource = turler;
            cmbOzelKod.DataSource = ozelKodlar;
            // Focus starts in the barcode box so a scanner can type right away.
            txtBarkod.Select();
        }

        /// <summary>
        /// The open requests this location must supply, so that a dispatch is linked to them.
        /// </summary>
        private void SevkDurumYukle()
        {
            // The stored procedure is checked before EXEC. The same DataTable object is refilled
            // and handed to sevk again on each call.
            Basic.SevkDurumListe_ProcedureKontrolEt();
            Program.DL.TableFill(ref tbSevkDurum, "EXEC SEVK_DURUM_LISTE @LOKASYON=@LOKASYON",
                new List<DataBaseParametre>() { new DataBaseParametre("@LOKASYON", "bigint", Basic.LokasyonId.ToString()) }, Program.DBI);
            sevk.tbSevkTalep = tbSevkDurum;
        }

        private void txtBarkod_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode != Keys.Enter)
                return;
            // Stops the handled Enter key from going on to the text box.
            e.SuppressKeyPress = true;
            // The trimmed text is searched, while the warning shows the text as typed. The box is
            // cleared either way, ready for the next scan.
            if (!sevk.BarkodBul(txtBarkod.Text.Trim()))
                MessageBox.Show("Barkod bulunamadı: " + txtBarkod.Text, "UYARI");
            txtBarkod.Clear();
            txtBarkod.Select();
        }

        private void btSablonEkle_Click(object sender, EventArgs e)
        {
            StokSablon sablon = cmbSablon.SelectedItem as StokSablon;
            if (sablon == null)
                return;
            // A special-code template adds its stocks through StokBul with the default-unit flag.
            // A plain template feeds each stored barcode through BarkodBul, and a barcode that is
            // not found is passed over with no warning.
            if (sablon.OzelKodSablon)
                sevk.StokBul(1, sablon.Id, chkVarsayilan.Checked);
            else
                foreach (SablonItem item in sablon.Stoklar)
                    sevk.BarkodBul(item.Barkod);
            txtBarkod.Select();
        }

        private void grdSevk_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            // RowIndex below 0 is the header row, and changes to other columns are ignored.
            if (e.RowIndex < 0 || grdSevk.Columns[e.ColumnIndex].Name != "MIKTAR")
                return;
            DataGridViewRow row = grdSevk.Rows[e.RowIndex];
            decimal miktar;
            // Text that is not a decimal leaves sevk unchanged. The row is matched to sevk by its
            // ID cell, not by its position.
            if (decimal.TryParse(Convert.ToString(row.Cells["MIKTAR"].Value), out miktar))
                sevk.MiktarDegis(Convert.ToInt64(row.Cells["ID"].Value), miktar);
        }

        private void grdSevk_KeyDown(object sender, KeyEventArgs e)
        {
            // Delete acts like the Satır Sil button, since AllowUserToDeleteRows is off.
            if (e.KeyCode == Keys.Delete)
                btSatirSil_Click(sender, e);
        }

        private void btSatirSil_Click(object sender, EventArgs e)
        {
            // Nothing happens when there is no current row or the row has no ID.
            if (grdSevk.CurrentRow != null && grdSevk.CurrentRow.Cells["ID"].Value != null)
                sevk.SatirSil(Convert.ToInt64(grdSevk.CurrentRow.Cells["ID"].Value));
        }

        private void btSevkFisi_Click(object sender, EventArgs e)
        {
            DateTime tarih;
            long lokasyon;
            string plaka;
            // The date dialog comes first; cancelling it short-circuits the && so the counterpart
            // is never asked. The extra text box takes the plate.
            if (TarihSec(out tarih) && KarsiSec(TasarimSevk, Lokasyonlar(Program.AppAyarlar.DepolarSevkFisi), "Plaka", false, out lokasyon, out plaka, out _))
            {
                KayitSonuc(sevk.SevkKaydet(tarih, lokasyon, plaka), TasarimSevk);
                // Runs after the save attempt whether or not it succeeded, refreshing the open
                // requests that sevk links dispatches to.
                SevkDurumYukle();
            }
        }

        private void btTalepFisi_Click(object sender, EventArgs e)
        {
            DateTime tarih;
            long lokasyon;
            bool gunluk;
            // Here the extra field is a check box, returned as gunluk, and the text output is
            // discarded.
            if (TarihSec(out tarih) && KarsiSec(TasarimTalep, Lokasyonlar(Program.AppAyarlar.DepolarTalepFisi), "Bugünkü talebe ekle", true, out lokasyon, out _, out gunluk))
                KayitSonuc(sevk.TalepKaydet(tarih, lokasyon, gunluk), TasarimTalep);
        }

        private void btSarfFisi_Click(object sender, EventArgs e)
        {
            DateTime tarih;
            long personel;
            // Consumption and waste slips pick a person instead of a location and have no extra
            // field.
            if (TarihSec(out tarih) && KarsiSec(TasarimSarf, Personeller(Program.AppAyarlar.DepolarSarfFisi), null, false, out personel, out _, out _))
                KayitSonuc(sevk.SarfKaydet(tarih, personel), TasarimSarf);
        }

        private void btFireFisi_Click(object sender, EventArgs e)
        {
            DateTime tarih;
            long personel;
            if (TarihSec(out tarih) && KarsiSec(TasarimFire, Personeller(Program.AppAyarlar.DepolarFireFisi), null, false, out personel, out _, out _))
                KayitSonuc(sevk.FireKaydet(tarih, personel), TasarimFire);
        }

        private bool TarihSec(out DateTime tarih)
        {
            using (NTarih frm = new NTarih())
            {
                frm.ShowDialog(this);
                // Sectarih is read even on cancel, so tarih is always assigned; only the return
                // value tells the caller whether to go on.
                tarih = frm.Sectarih;
                return !frm.Cancel;
            }
        }

        /// <summary>
        /// The chosen locations, or every location but this one when the list is empty.
        /// </summary>
        private DataView Lokasyonlar(List<long> liste)
        {
            DataView dv = new DataView(Basic.tbLokasyon);
            // For example, with LokasyonId 7 an empty list gives ID<>7, and the list 3, 5 gives ID
            // IN (3,5).
            dv.RowFilter = liste.Count == 0 ? "ID<>" + Basic.LokasyonId.ToString() : "ID IN (" + string.Join(",", liste) + ")";
            return dv;
        }

        /// <summary>
        /// The personnel of the chosen locations, or all personnel when the list is empty.
        /// </summary>
        private DataView Personeller(List<long> liste)
        {
            DataView dv = new DataView(Basic.tbPersonel);
            // With no locations configured, the view is left unfiltered.
            if (liste.Count > 0)
                dv.RowFilter = "LOKASYON IN (" + string.Join(",", liste) + ")";
            return dv;
        }

        /// <summary>
        /// Asks the counterpart of a slip out of kaynak, with a text box (ekKutu false) or a check
        /// box (ekKutu true) captioned ek when ek is given.
        /// </summary>
        private bool KarsiSec(string baslik, DataView kaynak, string ek, bool ekKutu, out long secilen, out string ekMetin, out bool ekSecili)
        {
            using (Form frm = new Form())
            {
                // The combo shows AD and returns ID, so kaynak must have both columns.
                ComboBox cmb = new ComboBox() { DropDownStyle = ComboBoxStyle.DropDownList, Location = new Point(10, 10), Width = 460, DisplayMember = "AD", ValueMember = "ID" };
                // With ek null, neither the text pair nor the check box is shown; otherwise ekKutu
                // picks which one appears.
                Label lbl = new Label() { Text = ek, Location = new Point(10, 60), AutoSize = true, Visible = ek != null && !ekKutu };
                TextBox txt = new TextBox() { Location = new Point(150, 57), Width = 320, Visible = lbl.Visible };
                CheckBox chk = new CheckBox() { Text = ek, Location = new Point(10, 57), AutoSize = true, Visible = ek != null && ekKutu };
                Button btTamam = new Button() { Text = "Tamam", DialogResult = DialogResult.OK, Location = new Point(10, 110), Size = new Size(225, 60), BackColor = Color.RoyalBlue, ForeColor = Color.White };
                Button btKapat = new Button() { Text = "Kapat", DialogResult = DialogResult.Cancel, Location = new Point(245, 110), Size = new Size(225, 60), BackColor = Color.OrangeRed, ForeColor = Color.White };
                frm.Controls.AddRange(new Control[] { cmb, lbl, txt, chk, btTamam, btKapat });
                frm.Text = baslik;
                frm.Font = new Font("Tahoma", 14.25F, FontStyle.Regular, GraphicsUnit.Point, (byte)162);
                frm.ClientSize = new Size(480, 180);
                frm.FormBorderStyle = FormBorderStyle.FixedDialog;
                frm.StartPosition = FormStartPosition.CenterParent;
                frm.AcceptButton = btTamam;
                frm.CancelButton = btKapat;
                // The view is bound in the dialog's Load, after ShowDialog has begun showing it.
                frm.Load += (s, e) => cmb.DataSource = kaynak;
                // OK counts only when a row is selected, so an empty view can never confirm. Enter
                // and Escape press the two buttons through AcceptButton and CancelButton.
                bool tamam = frm.ShowDialog(this) == DialogResult.OK && cmb.SelectedValue != null;
                secilen = tamam ? Convert.ToInt64(cmb.SelectedValue) : 0;
                // The extra outputs are set even on cancel; every caller uses them only when true
                // is returned.
                ekMetin = txt.Text;
                ekSecili = chk.Checked;
                return tamam;
            }
        }

        private void KayitSonuc(bool kaydedildi, string tasarim)
        {
            // A failed save keeps the previous sonTasarim and sonFisId, so a preview still shows
            // the last saved slip.
            if (!kaydedildi)
            {
                MessageBox.Show("Kayıt yapılamadı.", "UYARI", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            sonTasarim = tasarim;
            // The new document ID is read from sevk after the save and used for the message, for
            // printing and for a later preview.
            sonFisId = sevk.lastRecId;
            if (MessageBox.Show("Kaydedildi. Belge No: " + sonFisId.ToString() + "\r\nYazdırılsın mı?", tasarim, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                new ReportDesign().ReportShow(tasarim, sonFisId, Action.Yazdir);
        }

        private void mnOnizle_Click(object sender, EventArgs e)
        {
            new ReportDesign().ReportShow(sonTasarim, sonFisId, Action.Onizleme);
        }

        private void mnDizayn_Click(object sender, EventArgs e)
        {
            // The clicked item's caption names the design. The bulk design goes to TopluRapor with
            // the grid data; each other design gets the last document ID only when that document
            // was saved with the same design, and 0 otherwise.
            string tasarim = ((ToolStripItem)sender).Text;
            if (tasarim == TasarimToplu)
                btTopluDizayn_Click(sender, e);
            else
                new ReportDesign().ReportShow(tasarim, tasarim == sonTasarim ? sonFisId : 0, Action.Dizayn);
        }

        private void mnDisaAktar_Click(object sender, EventArgs e)
        {
            DataTable tb = new DataTable();
            // Takes the lowest ID among RAPOR_BELGE rows with RAPOR_ID 0 and this design name,
            // which is sent as a parameter.
            Program.DL.TableFill(ref tb, "SELECT TOP 1 ID FROM RAPOR_BELGE WHERE RAPOR_ID=0 AND DIZAYN_AD=@DIZAYN_AD ORDER BY ID",
                new List<DataBaseParametre>() { new DataBaseParametre("@DIZAYN_AD", "nvarchar", ((ToolStripItem)sender).Text, 100) }, Program.DBI);
            if (tb.Rows.Count > 0)
                new ReportDesign().ReportExport(Convert.ToInt64(tb.Rows[0]["ID"]));
            else
                MessageBox.Show("Bu dizayn kayıtlı değil.", "UYARI");
        }

        private void mnAyarlar_Click(object sender, EventArgs e)
        {
            using (Form frm = new Form())
            {
                // The grid edits Program.AppAyarlar in place.
                PropertyGrid grid = new PropertyGrid() { Dock = DockStyle.Fill, SelectedObject = Program.AppAyarlar };
                Button btTamam = new Button() { Text = "Kaydet", DialogResult = DialogResult.OK, Dock = DockStyle.Bottom, Height = 50, BackColor = Color.RoyalBlue, ForeColor = Color.White };
                frm.Controls.AddRange(new Control[] { grid, btTamam });
                frm.Text = "Ayarlar";
                frm.ClientSize = new Size(520, 420);
                frm.StartPosition = FormStartPosition.CenterParent;
                // Anything but Kaydet, including closing the window, reloads the settings, so
                // unsaved edits made through the grid are dropped.
                if (frm.ShowDialog(this) == DialogResult.OK)
                    Program.AppAyarlar.Save();
                else
                    Program.AppAyarlar = Ayarlar.GetAyarlar();
            }
        }

        private void mnKisayol_Click(object sender, EventArgs e)
        {
            try
            {
                // A failure shows only its message.
                Basic.CreateDesktopShortcut();
                MessageBox.Show("Masaüstü kısayolu oluşturuldu.");
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        private void btListele_Click(object sender, EventArgs e)
        {
            StokSablon ozelKod = cmbOzelKod.SelectedItem as StokSablon;
            // Both a special code and a location type must be chosen.
            if (ozelKod == null || cmbLokasyonTuru.SelectedValue == null)
                return;
            Basic.SevkPivot_ProcedureKontrolEt();
            // The grid is detached before the refill so that, when bound again, it rebuilds its
            // columns from the refilled table.
            grdToplu.DataSource = null;
            Program.DL.TableFill(ref tbToplu, "EXEC SEVK_PIVOT @LOKASYON=@LOKASYON,@LOKASYON_TURU=@LOKASYON_TURU,@STOK_SECIM=@STOK_SECIM,@STOK_SECIM_ID=@STOK_SECIM_ID,@VARSAYILAN_BIRIM=@VARSAYILAN_BIRIM",
                new List<DataBaseParametre>()
                {
                    new DataBaseParametre("@LOKASYON", "bigint", Basic.LokasyonId.ToString()),
                    new DataBaseParametre("@LOKASYON_TURU", "bigint", cmbLokasyonTuru.SelectedValue.ToString()),
                    new DataBaseParametre("@STOK_SECIM", "int", "1"),
                    new DataBaseParametre("@STOK_SECIM_ID", "bigint", ozelKod.Id.ToString()),
                    new DataBaseParametre("@VARSAYILAN_BIRIM", "bit", chkTopluVarsayilan.Checked.ToString())
                }, Program.DBI);
            grdToplu.DataSource = tbToplu;
            foreach (DataGridViewColumn col in grdToplu.Columns)
            {
                // A column whose name parses as a number is looked up in tbLokasyon by that ID;
                // any other name is looked up as ID -1.
                DataRow[] lokasyon = Basic.tbLokasyon.Select("ID=" + (long.TryParse(col.Name, out long lokasyonId) ? lokasyonId : -1).ToString());
                // Columns with no matching location are frozen and read-only, so only per-location
                // cells can be edited. For example, a column named 12 takes location 12's AD as
                // its caption and stays editable.
                col.Frozen = lokasyon.Length == 0;
                col.ReadOnly = lokasyon.Length == 0;
                if (lokasyon.Length > 0)
                    col.HeaderText = lokasyon[0]["AD"].ToString();
            }
        }

        private void btTopluKaydet_Click(object sender, EventArgs e)
        {
            // Commits the cell being edited, so its value reaches the bound table before saving.
            grdToplu.EndEdit();
            string fisIds = string.Empty;
            // grdToplu and tbSevkDurum are passed by ref; fisIds comes back holding the IDs of the
            // slips written, and stays empty when none were written.
            Basic.SevkiyatKaydet(ref grdToplu, ref tbSevkDurum, ref fisIds);
            // The bulk slips write and delete the same lastDocument.Json; it gets this list back.
            sevk.TableSave();
            // An empty fisIds is treated as nothing saved, and the request list is refreshed only
            // after a save.
            if (fisIds.Length > 0)
            {
                MessageBox.Show("Kaydedilen belgeler: " + fisIds, TasarimToplu);
                SevkDurumYukle();
            }
            else
                MessageBox.Show("Kaydedilecek miktar yok ya da kayıt yapılamadı.", "UYARI");
        }

        private void btTopluYazdir_Click(object sender, EventArgs e)
        {
            TopluRapor(Action.Yazdir);
        }

        private void btTopluDizayn_Click(object sender, EventArgs e)
        {
            TopluRapor(Action.Dizayn);
        }

        private void TopluRapor(Action action)
        {
            // Commits a pending edit. The copy placed in the DataSet gives the report a snapshot
            // separate from the grid-bound table.
            grdToplu.EndEdit();
            DataSet ds = new DataSet();
            ds.Tables.Add(tbToplu.Copy());
            new ReportDesign().ReportShow(TasarimToplu, ds, action);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// mnDizayn and mnDisaAktar get no Click handler here; their sub-items come from the
        /// constructor. Layout is suspended while the controls are set up and resumed at the end.
        /// </summary>
        private void InitializeComponent()
        {
            menuAna = new MenuStrip();
            mnYazdir = new ToolStripMenuItem();
            mnOnizle = new ToolStripMenuItem();
            mnDizayn = new ToolStripMenuItem();
            mnDisaAktar = new ToolStripMenuItem();
            mnAyarlar = new ToolStripMenuItem();
            mnKisayol = new ToolStripMenuItem();
            tabAna = new TabControl();
            tpSevk = new TabPage();
            tpToplu = new TabPage();
            pnUst = new Panel();
            lbBarkod = new Label();
            txtBarkod = new TextBox();
            cmbSablon = new ComboBox();
            chkVarsayilan = new CheckBox();
            btSablonEkle = new Button();
            grdSevk = new DataGridView();
            tlpButonlar = new TableLayoutPanel();
            btSevkFisi = new Button();
            btTalepFisi = new Button();
            btSarfFisi = new Button();
            btFireFisi = new Button();
            btSatirSil = new Button();
            pnToplu = new Panel();
            cmbLokasyonTuru = new ComboBox();
            cmbOzelKod = new ComboBox();
            chkTopluVarsayilan = new CheckBox();
            btListele = new Button();
            btTopluKaydet = new Button();
            btTopluYazdir = new Button();
            btTopluDizayn = new Button();
            grdToplu = new DataGridView();
            menuAna.SuspendLayout();
            tabAna.SuspendLayout();
            tpSevk.SuspendLayout();
            tpToplu.SuspendLayout();
            pnUst.SuspendLayout();
            tlpButonlar.SuspendLayout();
            pnToplu.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)grdSevk).BeginInit();
            ((System.ComponentModel.ISupportInitialize)grdToplu).BeginInit();
            SuspendLayout();
            menuAna.Font = new Font("Tahoma", 12F, FontStyle.Regular, GraphicsUnit.Point, ( byte ) 162);
            menuAna.Items.AddRange(new ToolStripItem[] { mnYazdir, mnAyarlar, mnKisayol });
            menuAna.Name = "menuAna";
            mnYazdir.DropDownItems.AddRange(new ToolStripItem[] { mnOnizle, mnDizayn, mnDisaAktar });
            mnYazdir.Name = "mnYazdir";
            mnYazdir.Text = "Yazdır";
            mnOnizle.Name = "mnOnizle";
            mnOnizle.Text = "Son Fişi Önizle";
            mnOnizle.Click += new EventHandler(mnOnizle_Click);
            mnDizayn.Name = "mnDizayn";
            mnDizayn.Text = "Dizayn";
            mnDisaAktar.Name = "mnDisaAktar";
            mnDisaAktar.Text = "Dizaynı Dışa Aktar";
            mnAyarlar.Name = "mnAyarlar";
            mnAyarlar.Text = "Ayarlar";
            mnAyarlar.Click += new EventHandler(mnAyarlar_Click);
            mnKisayol.Name = "mnKisayol";
            mnKisayol.Text = "Masaüstü Kısayolu";
            mnKisayol.Click += new EventHandler(mnKisayol_Click);
            tabAna.Controls.Add(tpSevk);
            tabAna.Controls.Add(tpToplu);
            tabAna.Dock = DockStyle.Fill;
            tabAna.Name = "tabAna";
            tabAna.SelectedIndex = 0;
            tabAna.TabIndex = 0;
            tpSevk.Controls.Add(grdSevk);
            tpSevk.Controls.Add(tlpButonlar);
            tpSevk.Controls.Add(pnUst);
            tpSevk.Name = "tpSevk";
            tpSevk.Text = "Sevk Listesi";
            pnUst.Controls.Add(lbBarkod);
            pnUst.Controls.Add(txtBarkod);
            pnUst.Controls.Add(cmbSablon);
            pnUst.Controls.Add(chkVarsayilan);
            pnUst.Controls.Add(btSablonEkle);
            pnUst.BackColor = Color.WhiteSmoke;
            pnUst.Dock = DockStyle.Top;
            pnUst.Name = "pnUst";
            pnUst.Size = new Size(1000, 70);
            lbBarkod.AutoSize = true;
            lbBarkod.Location = new Point(8, 20);
            lbBarkod.Name = "lbBarkod";
            lbBarkod.Text = "Barkod";
            txtBarkod.Location = new Point(110, 14);
            txtBarkod.Name = "txtBarkod";
            txtBarkod.Size = new Size(300, 40);
            txtBarkod.TabIndex = 0;
            txtBarkod.KeyDown += new KeyEventHandler(txtBarkod_KeyDown);
            cmbSablon.DisplayMember = "SablonAd";
            cmbSablon.DropDownStyle = ComboBoxStyle.DropDownList;
            cmbSablon.Location = new Point(425, 14);
            cmbSablon.Name = "cmbSablon";
            cmbSablon.Size = new Size(250, 40);
            cmbSablon.TabIndex = 1;
            chkVarsayilan.AutoSize = true;
            chkVarsayilan.Location = new Point(685, 18);
            chkVarsayilan.Name = "chkVarsayilan";
            chkVarsayilan.TabIndex = 2;
            chkVarsayilan.Text = "Varsayılan Birim";
            btSablonEkle.BackColor = Color.CadetBlue;
            btSablonEkle.ForeColor = Color.White;
            btSablonEkle.Location = new Point(860, 8);
            btSablonEkle.Name = "btSablonEkle";
            btSablonEkle.Size = new Size(130, 54);
            btSablonEkle.TabIndex = 3;
            btSablonEkle.Text = "Şablon Ekle";
            btSablonEkle.UseVisualStyleBackColor = false;
            btSablonEkle.Click += new EventHandler(btSablonEkle_Click);
            grdSevk.AllowUserToAddRows = false;
            grdSevk.AllowUserToDeleteRows = false;
            grdSevk.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            grdSevk.Dock = DockStyle.Fill;
            grdSevk.Name = "grdSevk";
            grdSevk.RowTemplate.Height = 36;
            grdSevk.TabIndex = 4;
            grdSevk.CellValueChanged += new DataGridViewCellEventHandler(grdSevk_CellValueChanged);
            grdSevk.KeyDown += new KeyEventHandler(grdSevk_KeyDown);
            tlpButonlar.ColumnCount = 5;
            for (int i = 0; i < 5; i++)
                tlpButonlar.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 20F));
            tlpButonlar.Controls.Add(btSevkFisi, 0, 0);
            tlpButonlar.Controls.Add(btTalepFisi, 1, 0);
            tlpButonlar.Controls.Add(btSarfFisi, 2, 0);
            tlpButonlar.Controls.Add(btFireFisi, 3, 0);
            tlpButonlar.Controls.Add(btSatirSil, 4, 0);
            tlpButonlar.Dock = DockStyle.Bottom;
            tlpButonlar.Name = "tlpButonlar";
            tlpButonlar.RowCount = 1;
            tlpButonlar.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            tlpButonlar.Size = new Size(1000, 90);
            btSevkFisi.BackColor = Color.RoyalBlue;
            btSevkFisi.Dock = DockStyle.Fill;
            btSevkFisi.ForeColor = Color.White;
            btSevkFisi.Name = "btSevkFisi";
            btSevkFisi.Text = "Sevk Fişi";
            btSevkFisi.UseVisualStyleBackColor = false;
            btSevkFisi.Click += new EventHandler(btSevkFisi_Click);
            btTalepFisi.BackColor = Color.DodgerBlue;
            btTalepFisi.Dock = DockStyle.Fill;
            btTalepFisi.ForeColor = Color.White;
            btTalepFisi.Name = "btTalepFisi";
            btTalepFisi.Text = "Talep Fişi";
            btTalepFisi.UseVisualStyleBackColor = false;
            btTalepFisi.Click += new EventHandler(btTalepFisi_Click);
            btSarfFisi.BackColor = Color.CadetBlue;
            btSarfFisi.Dock = DockStyle.Fill;
            btSarfFisi.ForeColor = Color.White;
            btSarfFisi.Name = "btSarfFisi";
            btSarfFisi.Text = "Sarf Fişi";
            btSarfFisi.UseVisualStyleBackColor = false;
            btSarfFisi.Click += new EventHandler(btSarfFisi_Click);
            btFireFisi.BackColor = Color.DarkOrange;
            btFireFisi.Dock = DockStyle.Fill;
            btFireFisi.ForeColor = Color.White;
            btFireFisi.Name = "btFireFisi";
            btFireFisi.Text = "Fire Fişi";
            btFireFisi.UseVisualStyleBackColor = false;
            btFireFisi.Click += new EventHandler(btFireFisi_Click);
            btSatirSil.BackColor = Color.OrangeRed;
            btSatirSil.Dock = DockStyle.Fill;
            btSatirSil.ForeColor = Color.White;
            btSatirSil.Name = "btSatirSil";
            btSatirSil.Text = "Satır Sil";
            btSatirSil.UseVisualStyleBackColor = false;
            btSatirSil.Click += new EventHandler(btSatirSil_Click);
            tpToplu.Controls.Add(grdToplu);
            tpToplu.Controls.Add(pnToplu);
            tpToplu.Name = "tpToplu";
            tpToplu.Text = "Toplu Sevk";
            pnToplu.Controls.Add(cmbLokasyonTuru);
            pnToplu.Controls.Add(cmbOzelKod);
            pnToplu.Controls.Add(chkTopluVarsayilan);
            pnToplu.Controls.Add(btListele);
            pnToplu.Controls.Add(btTopluKaydet);
            pnToplu.Controls.Add(btTopluYazdir);
            pnToplu.Controls.Add(btTopluDizayn);
            pnToplu.BackColor = Color.WhiteSmoke;
            pnToplu.Dock = DockStyle.Top;
            pnToplu.Name = "pnToplu";
            pnToplu.Size = new Size(1000, 70);
            cmbLokasyonTuru.DisplayMember = "AD";
            cmbLokasyonTuru.DropDownStyle = ComboBoxStyle.DropDownList;
            cmbLokasyonTuru.Location = new Point(8, 14);
            cmbLokasyonTuru.Name = "cmbLokasyonTuru";
            cmbLokasyonTuru.Size = new Size(170, 40);
            cmbLokasyonTuru.ValueMember = "ID";
            cmbOzelKod.DisplayMember = "SablonAd";
            cmbOzelKod.DropDownStyle = ComboBoxStyle.DropDownList;
            cmbOzelKod.Location = new Point(185, 14);
            cmbOzelKod.Name = "cmbOzelKod";
            cmbOzelKod.Size = new Size(170, 40);
            chkTopluVarsayilan.AutoSize = true;
            chkTopluVarsayilan.Location = new Point(362, 18);
            chkTopluVarsayilan.Name = "chkTopluVarsayilan";
            chkTopluVarsayilan.Text = "Varsayılan Birim";
            btListele.BackColor = Color.RoyalBlue;
            btListele.ForeColor = Color.White;
            btListele.Location = new Point(540, 8);
            btListele.Name = "btListele";
            btListele.Size = new Size(110, 54);
            btListele.Text = "Listele";
            btListele.UseVisualStyleBackColor = false;
            btListele.Click += new EventHandler(btListele_Click);
            btTopluKaydet.BackColor = Color.SeaGreen;
            btTopluKaydet.ForeColor = Color.White;
            btTopluKaydet.Location = new Point(655, 8);
            btTopluKaydet.Name = "btTopluKaydet";
            btTopluKaydet.Size = new Size(110, 54);
            btTopluKaydet.Text = "Kaydet";
            btTopluKaydet.UseVisualStyleBackColor = false;
            btTopluKaydet.Click += new EventHandler(btTopluKaydet_Click);
            btTopluYazdir.BackColor = Color.CadetBlue;
            btTopluYazdir.ForeColor = Color.White;
            btTopluYazdir.Location = new Point(770, 8);
            btTopluYazdir.Name = "btTopluYazdir";
            btTopluYazdir.Size = new Size(110, 54);
            btTopluYazdir.Text = "Yazdır";
            btTopluYazdir.UseVisualStyleBackColor = false;
            btTopluYazdir.Click += new EventHandler(btTopluYazdir_Click);
            btTopluDizayn.BackColor = Color.DimGray;
            btTopluDizayn.ForeColor = Color.White;
            btTopluDizayn.Location = new Point(885, 8);
            btTopluDizayn.Name = "btTopluDizayn";
            btTopluDizayn.Size = new Size(110, 54);
            btTopluDizayn.Text = "Dizayn";
            btTopluDizayn.UseVisualStyleBackColor = false;
            btTopluDizayn.Click += new EventHandler(btTopluDizayn_Click);
            grdToplu.AllowUserToAddRows = false;
            grdToplu.AllowUserToDeleteRows = false;
            grdToplu.Dock = DockStyle.Fill;
            grdToplu.Name = "grdToplu";
            grdToplu.RowTemplate.Height = 32;
            AutoScaleDimensions = new SizeF(9F, 19F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(1010, 640);
            Controls.Add(tabAna);
            Controls.Add(menuAna);
            Font = new Font("Tahoma", 12F, FontStyle.Regular, GraphicsUnit.Point, ( byte ) 162);
            MainMenuStrip = menuAna;
            Name = "NMain";
            StartPosition = FormStartPosition.CenterScreen;
            Text = "Depo Sevk";
            Load += new EventHandler(NMain_Load);
            menuAna.ResumeLayout(false);
            menuAna.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)grdSevk).EndInit();
            ((System.ComponentModel.ISupportInitialize)grdToplu).EndInit();
            pnUst.ResumeLayout(false);
            pnUst.PerformLayout();
            pnToplu.ResumeLayout(false);
            pnToplu.PerformLayout();
            tlpButonlar.ResumeLayout(false);
            tpSevk.ResumeLayout(false);
            tpToplu.ResumeLayout(false);
            tabAna.ResumeLayout(false);
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
