/*
 * A date picker with large buttons. Today and Tomorrow take the current moment or the same moment
 * one day later, and the drop-down offers midnight of today and each of the next six days. Every
 * button closes the form, and the caller reads Sectarih, with Cancel set only by the close button.
 */
namespace DepoSevk
{
    using System;
    using System.Drawing;
    using System.Windows.Forms;

    public class NTarih : Form
    {
        public DateTime Sectarih;
        public bool Cancel;
        private System.ComponentModel.IContainer components;
        private TableLayoutPanel tableLayoutPanel1;
        private Button btYarin;
        private Button btBugun;
        private Button btKapat;
        private Button btTarihSec;
        private ComboBox cmbTarih;
        private Panel panel1;

        public NTarih()
        {
            InitializeComponent();
            // The captions use the date at construction, and the click handlers read the clock
            // again when clicked.
            btBugun.Text = "Bugün\r\n" + DateTime.Now.ToString("dd MMMM yyyy");
            btYarin.Text = "Yarın\r\n" + DateTime.Now.AddDays(1).ToString("dd MMMM yyyy");
            // Clear removes the designer's sample item so the list holds only DateTime values,
            // which the cast in btSecTarih_Click needs.
            cmbTarih.Items.Clear();
            for (int i = 0; i < 7; i++)
            {
                cmbTarih.Items.Add(DateTime.Now.AddDays(i).Date);
            }
            if (cmbTarih.Items.Count > 0)
            {
                cmbTarih.SelectedIndex = 0;
            }
        }

        private void btBugun_Click(object sender, EventArgs e)
        {
            // This keeps the time of day, unlike the drop-down entries, which are at midnight.
            Sectarih = DateTime.Now;
            Close();
        }

        private void btYarin_Click(object sender, EventArgs e)
        {
            Sectarih = DateTime.Now.AddDays(1);
            Close();
        }

        private void btSecTarih_Click(object sender, EventArgs e)
        {
            Sectarih = (DateTime)cmbTarih.SelectedItem;
            Close();
        }

        private void btKapat_Click(object sender, EventArgs e)
        {
            Cancel = true;
            Close();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            tableLayoutPanel1 = new TableLayoutPanel();
            btTarihSec = new Button();
            btYarin = new Button();
            btBugun = new Button();
            panel1 = new Panel();
            cmbTarih = new ComboBox();
            btKapat = new Button();
            tableLayoutPanel1.SuspendLayout();
            panel1.SuspendLayout();
            SuspendLayout();
            tableLayoutPanel1.ColumnCount = 2;
            tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
            tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
            tableLayoutPanel1.Controls.Add(btTarihSec, 1, 1);
            tableLayoutPanel1.Controls.Add(btYarin, 1, 0);
            tableLayoutPanel1.Controls.Add(btBugun, 0, 0);
            tableLayoutPanel1.Controls.Add(panel1, 0, 1);
            tableLayoutPanel1.Dock = DockStyle.Top;
            tableLayoutPanel1.Location = new Point(0, 0);
            tableLayoutPanel1.Margin = new Padding(9);
            tableLayoutPanel1.Name = "tableLayoutPanel1";
            tableLayoutPanel1.RowCount = 2;
            tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Percent, 75F));
            tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Percent, 25F));
            tableLayoutPanel1.Size = new Size(501, 341);
            tableLayoutPanel1.TabIndex = 0;
            btTarihSec.BackColor = Color.CadetBlue;
            btTarihSec.Dock = DockStyle.Fill;
            btTarihSec.Font = new Font("Tahoma", 20.25F, FontStyle.Regular, GraphicsUnit.Point, ( byte ) 162);
            btTarihSec.ForeColor = Color.White;
            btTarihSec.Location = new Point(252, 257);
            btTarihSec.Margin = new Padding(2);
            btTarihSec.Name = "btTarihSec";
            btTarihSec.Size = new Size(247, 82);
            btTarihSec.TabIndex = 3;
            btTarihSec.Text = "Tarih Seç";
            btTarihSec.UseVisualStyleBackColor = false;
            btTarihSec.Click += new EventHandler(btSecTarih_Click);
            btYarin.BackColor = Color.DodgerBlue;
            btYarin.Dock = DockStyle.Fill;
            btYarin.Font = new Font("Tahoma", 20.25F, FontStyle.Regular, GraphicsUnit.Point, ( byte ) 162);
            btYarin.ForeColor = Color.White;
            btYarin.Location = new Point(252, 2);
            btYarin.Margin = new Padding(2);
            btYarin.Name = "btYarin";
            btYarin.Size = new Size(247, 251);
            btYarin.TabIndex = 1;
            btYarin.Text = "Yarın";
            btYarin.UseVisualStyleBackColor = false;
            btYarin.Click += new EventHandler(btYarin_Click);
            btBugun.BackColor = Color.RoyalBlue;
            btBugun.Dock = DockStyle.Fill;
            btBugun.Font = new Font("Tahoma", 20.25F, FontStyle.Regular, GraphicsUnit.Point, ( byte ) 162);
            btBugun.ForeColor = Color.White;
            btBugun.Location = new Point(2, 2);
            btBugun.Margin = new Padding(2);
            btBugun.Name = "btBugun";
            btBugun.Size = new Size(246, 251);
            btBugun.TabIndex = 0;
            btBugun.Text = "Bugün";
            btBugun.UseVisualStyleBackColor = false;
            btBugun.Click += new EventHandler(btBugun_Click);
            panel1.BackColor = Color.WhiteSmoke;
            panel1.Controls.Add(cmbTarih);
            panel1.Dock = DockStyle.Fill;
            panel1.Location = new Point(3, 258);
            panel1.Name = "panel1";
            panel1.Size = new Size(244, 80);
            panel1.TabIndex = 4;
            cmbTarih.DropDownStyle = ComboBoxStyle.DropDownList;
            cmbTarih.Font = new Font("Tahoma", 26.25F, FontStyle.Regular, GraphicsUnit.Point, ( byte ) 162);
            cmbTarih.FormattingEnabled = true;
            cmbTarih.Items.AddRange(new object[] { "16.05.2021" });
            cmbTarih.Location = new Point(4, 16);
            cmbTarih.Margin = new Padding(0);
            cmbTarih.Name = "cmbTarih";
            cmbTarih.Size = new Size(240, 50);
            cmbTarih.TabIndex = 2;
            btKapat.BackColor = Color.OrangeRed;
            btKapat.DialogResult = DialogResult.Cancel;
            btKapat.Dock = DockStyle.Bottom;
            btKapat.Font = new Font("Tahoma", 20.25F, FontStyle.Regular, GraphicsUnit.Point, ( byte ) 162);
            btKapat.ForeColor = Color.White;
            btKapat.Location = new Point(0, 340);
            btKapat.Margin = new Padding(2);
            btKapat.Name = "btKapat";
            btKapat.Size = new Size(501, 76);
            btKapat.TabIndex = 3;
            btKapat.Text = "Kapat";
            btKapat.UseVisualStyleBackColor = false;
            btKapat.Click += new EventHandler(btKapat_Click);
            AutoScaleDimensions = new SizeF(18F, 39F);
            AutoScaleMode = AutoScaleMode.Font;
            BackColor = Color.FromArgb(64, 64, 64);
            ClientSize = new Size(501, 416);
            Controls.Add(tableLayoutPanel1);
            Controls.Add(btKapat);
            Font = new Font("Tahoma", 24F, FontStyle.Regular, GraphicsUnit.Point, ( byte ) 162);
            FormBorderStyle = FormBorderStyle.None;
            Margin = new Padding(9);
            Name = "NTarih";
            StartPosition = FormStartPosition.CenterParent;
            Text = "Tarih Seçim";
            tableLayoutPanel1.ResumeLayout(false);
            panel1.ResumeLayout(false);
            ResumeLayout(false);
        }
    }
}
