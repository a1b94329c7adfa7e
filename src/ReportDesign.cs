/*
 * Loads, edits and outputs dispatch layouts kept in RAPOR_BELGE, one row per design name, with the
 * layout text in DOSYA. Both ReportShow overloads first find or create that row, then register the
 * data the layout can use. From there they either open the designer and optionally save the result
 * back to the same row, or load, prepare and then preview or print. The DataSet overload registers
 * the supplied tables, while the fisid overload gives the layout a SQL connection and a FISID
 * parameter. ReportExport writes a stored layout out to an .frx file.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing.Printing;
using System.Windows.Forms;
using FastReport;
using FastReport.Data;

namespace DepoSevk
{
    public class ReportDesign
    {
        private PrinterSettings printerSetting = new PrinterSettings();

        /// <summary>
        /// Becomes true once a print has been sent and is never reset in this class, so after a
        /// Yazdir call that printed it stays true for the rest of the object's life.
        /// </summary>
        public bool Printed = false;

        public string ActivePrinterName { get; set; }


        bool IsAPrinter(string name)
        {
            if (PrinterSettings.InstalledPrinters.Count > 0)
            {
                foreach (string printer in PrinterSettings.InstalledPrinters)
                {
                    if (printer.ToUpper() == name.ToUpper())
                        return true;
                }

                return false;
            }
            else
            {
                return false;
            }

        }

        public void ReportShow(string designName, DataSet dset, Action action)
        {
            string report = string.Empty;
            Report rpt = new Report();

            // Looks up the lowest ID for this design name among rows with RAPOR_ID 0, with single
            // quotes in the name doubled. Any result of zero or less is treated as no existing
            // row.
            long id = Program.DL.GetInt64("SELECT TOP 1 ID FROM RAPOR_BELGE WHERE RAPOR_ID=0 AND DIZAYN_AD='" + designName.Replace("'", "''") + "' ORDER BY ID", -1, Program.DBI);
            if (id > 0)
                report = Program.DL.GetStringReader("SELECT * FROM RAPOR_BELGE WHERE ID=" + id.ToString(), Program.DBI)["DOSYA"].ToString();
            else
            {
                // With no row yet, one is inserted with a null DOSYA, so report stays empty and
                // the designer path below is taken; id keeps the new key so a later save updates
                // this same row.
                id = Program.DL.GetSequences("RAPOR_BELGE", Program.DBI);
                string insert_query = "INSERT INTO RAPOR_BELGE (ID,RAPOR_ID,FORM,RAPOR,VARSAYILANMI,LOKASYON,DIZAYN_AD,DOSYA) VALUES ";
                insert_query += "(" + id.ToString() + ",0,'DepoSevkToplu',0,0,0,'" + designName.Replace("'", "''") + "',null)";
                Program.DL.ExeCute(insert_query, Program.DBI);
            }
            if (dset.Tables.Count > 0)
            {
                int tablenumber = 0;
                // tablenumber counts every table, named or not, so an unnamed third table is
                // registered as Veri3 even when the first two have names.
                foreach (DataTable dTable in dset.Tables)
                {
                    tablenumber++;
                    string tableName = dTable.TableName;
                    if (tableName == "")
                    {
                        tableName = "Veri" + tablenumber.ToString();
                    }
                    rpt.RegisterData(dTable, tableName);
                }
            }
            // Company constants are registered under FirmaSabitleri on every call, alongside any
            // supplied tables.
            DataTable dt = new DataTable("FIRMASABITLERI");
            Program.DL.TableFill(ref dt, "SELECT * FROM FIRMASABITLERI", Program.DBI);
            rpt.RegisterData(dt, "FirmaSabitleri");


            // The designer opens for Dizayn and also whenever no layout is stored, whatever action
            // was asked, so a preview or print of a new design name shows the designer instead.
            if (report == string.Empty | action == Action.Dizayn)
            {
                if (report != string.Empty)
                {
                    try
                    {
                        // A layout that fails to load is ignored, and the designer opens on the
                        // empty report with the data already registered.
                        rpt.LoadFromString(report);
                    }
                    catch (Exception)
                    {
                    }
                }
                FastReport.Design.StandardDesigner.DesignerForm designerForm = new FastReport.Design.StandardDesigner.DesignerForm();
                // AskSave is off so closing the designer raises no save prompt of its own; the
                // Yes/No box below, with No as the default button, decides whether the layout is
                // stored.
                designerForm.Designer.AskSave = false;
                designerForm.Designer.Report = rpt;
                designerForm.ShowDialog();
                designerForm.Dispose();
                // The layout is read from rpt after the dialog closes, so edits made in the
                // designer are captured even though the form has already been disposed.
                string reportDesign = rpt.SaveToStringBase64();
                if (reportDesign != "")
                    if (MessageBox.Show("Yapılan değişiklik kaydedilsin mi?", "UYARI", MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button2) == System.Windows.Forms.DialogResult.Yes)
                    {
                        List<DataBaseParametre> DataBaseParameters = new List<DataBaseParametre>(); 
                        DataBaseParameters.Add(new DataBaseParametre("@DOSYA", "ntext", reportDesign));
                        // The layout text goes in through the @DOSYA parameter typed ntext, while
                        // the numeric id is concatenated into the statement.
                        Program.DL.ExeCute("UPDATE RAPOR_BELGE SET DOSYA=@DOSYA WHERE ID=" + id.ToString(), DataBaseParameters, Program.DBI);
                    }
            }
            else
            {
                try
                {
                    // Loading, preparing and output share one try, so any failure leaves nothing
                    // shown but its message, and Printed stays false.
                    rpt.LoadFromString(report);
                    rpt.Prepare();
                    if (action == Action.Onizleme) rpt.Show();
                    if (action == Action.Yazdir)
                    {
                        rpt.Print();
                        Printed = true;
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);
                }
            }
        }

        public void ReportShow(string designName, long fisid, Action action)
        {
            string report = string.Empty;
            Report rpt = new Report();

            long id = Program.DL.GetInt64("SELECT TOP 1 ID FROM RAPOR_BELGE WHERE RAPOR_ID=0 AND DIZAYN_AD='" + designName.Replace("'", "''") + "' ORDER BY ID", -1, Program.DBI);
            if (id > 0)
                report = Program.DL.GetStringReader("SELECT * FROM RAPOR_BELGE WHERE ID=" + id.ToString(), Program.DBI)["DOSYA"].ToString();
            else
            {
                id = Program.DL.GetSequences("RAPOR_BELGE", Program.DBI);
                string insert_query = "INSERT INTO RAPOR_BELGE (ID,RAPOR_ID,FORM,RAPOR,VARSAYILANMI,LOKASYON,DIZAYN_AD,DOSYA) VALUES ";
                insert_query += "(" + id.ToString() + ",0,'DepoSevkToplu',0,0,0,'" + designName.Replace("'", "''") + "',null)";
                Program.DL.ExeCute(insert_query, Program.DBI);
            }

            /// Veri Bağlantısı tanımlanıyor
            MsSqlDataConnection con = new MsSqlDataConnection();
            // The connection is added now and checked again after loading, because the layout read
            // later may bring its own connections.
            con.Name = "ERP12ConStr";
            con.LoginPrompt = false;
            con.CommandTimeout = 30;
            con.ConnectionString = Program.DBI.ConnectionString();
            rpt.Dictionary.Connections.Add(con);

            DataTable dt = new DataTable("FIRMASABITLERI");
            Program.DL.TableFill(ref dt, "SELECT * FROM FIRMASABITLERI", Program.DBI);
            rpt.RegisterData(dt, "FirmaSabitleri");

            if (report == string.Empty | action == Action.Dizayn)
            {
                if (report != string.Empty)
                {
                    try
                    {
                        rpt.LoadFromString(report);
                    }
                    catch (Exception)
                    {
                    }
                }

                // FISID is set after any load so that it applies to the layout now held in rpt.
                rpt.SetParameterValue("FISID", fisid);

                // A loaded layout's first connection is repointed to the current database, and a
                // layout with none gets the ERP12ConStr connection; any further connections keep
                // their stored strings.
                if (rpt.Dictionary.Connections.Count > 0)
                    rpt.Dictionary.Connections[0].ConnectionString = con.ConnectionString;
                else
                    rpt.Dictionary.Connections.Add(con);

                FastReport.Design.StandardDesigner.DesignerForm designerForm = new FastReport.Design.StandardDesigner.DesignerForm();
                designerForm.Designer.AskSave = false;
                designerForm.Designer.Report = rpt;
                designerForm.ShowDialog();
                designerForm.Dispose();
                string reportDesign = rpt.SaveToStringBase64();
                if (reportDesign != "")
                    if (MessageBox.Show("Yapılan değişiklik kaydedilsin mi?", "UYARI", MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button2) == System.Windows.Forms.DialogResult.Yes)
                    {
                        List<DataBaseParametre> DataBaseParameters = new List<DataBaseParametre>();
                        DataBaseParameters.Add(new DataBaseParametre("@DOSYA", "ntext", reportDesign));
                        Program.DL.ExeCute("UPDATE RAPOR_BELGE SET DOSYA=@DOSYA WHERE ID=" + id.ToString(), DataBaseParameters, Program.DBI);
                    }
            }
            else
            {
                try
                {
                    rpt.LoadFromString(report);
                    // Same order as the designer path: load, then parameter, then connection, and
                    // only then Prepare, which builds the report with those values.
                    rpt.SetParameterValue("FISID", fisid);
                    if (rpt.Dictionary.Connections.Count > 0)
                        rpt.Dictionary.Connections[0].ConnectionString = con.ConnectionString;
                    else
                        rpt.Dictionary.Connections.Add(con);

                    rpt.Prepare();
                    if (action == Action.Onizleme) rpt.Show();
                    if (action == Action.Yazdir)
                    {
                        rpt.Print();
                        Printed = true;
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);
                }
            }
        }

        /// <summary>
        /// Reads the DOSYA text of the row with this ID and saves it as a FastReport file, so
        /// raporId 42 gives D:\fastExport42.frx; load or save errors are shown in a message box
        /// instead of being thrown.
        /// </summary>
        public void ReportExport(long raporId)
        {
            string report = string.Empty;
            Report rpt = new Report();
            // Only loading and saving sit inside the try below; an error in this lookup is not
            // caught here.
            report = Program.DL.GetStringReader("SELECT * FROM RAPOR_BELGE WHERE ID=" + raporId.ToString(), Program.DBI)["DOSYA"].ToString();

            try
            {
                rpt.LoadFromString(report);
                rpt.Save("D:\\fastExport" + raporId.ToString() + ".frx");
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }
    }
}
