// Stand-in for the FastReport library used by the warehouse dispatch program: the designer is a plain
// text editor for the layout (format described in Report.cs).
using System.Drawing;
using System.Windows.Forms;

namespace FastReport.Design
{
    public class Designer
    {
        /// <summary>Kept for the caller; this designer never asks to save.</summary>
        public bool AskSave { get; set; } = true;
        public Report Report { get; set; }
    }
}

namespace FastReport.Design.StandardDesigner
{
    /// <summary>Shows Designer.Report's layout in a multi-line text box and, on closing, puts the edited
    /// text back into that Report.</summary>
    public class DesignerForm : Form
    {
        readonly TextBox box = new TextBox
        {
            Multiline = true, AcceptsReturn = true, AcceptsTab = true, WordWrap = false,
            ScrollBars = ScrollBars.Both, Dock = DockStyle.Fill, Font = new Font(FontFamily.GenericMonospace, 10f)
        };

        public Designer Designer { get; } = new Designer();

        public DesignerForm()
        {
            Text = "Rapor Tasarımı";
            Size = new Size(900, 600);
            Controls.Add(box);
        }

        protected override void OnLoad(System.EventArgs e)
        {
            base.OnLoad(e);
            string layout = Designer.Report != null ? Designer.Report.Layout : "";
            box.Text = layout.Replace("\r\n", "\n").Replace("\n", "\r\n");
            box.Select(0, 0);
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            base.OnFormClosing(e);
            if (!e.Cancel && Designer.Report != null)
                Designer.Report.Layout = box.Text;
        }
    }
}
