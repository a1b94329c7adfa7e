/*
 * Loads the point-of-sale configuration, tests the chosen database connection, then checks the
 * command-line arguments before running the main form. Main creates DL first because DataLoad uses
 * it for the connection test. Any failure shows a message and returns, so the process ends without
 * opening a window. Shared state sits in static fields of Program and Basic, and the main form
 * runs on it.
 */
namespace DepoSevk
{
    using System;
    using System.IO;
    using System.Windows.Forms;

    internal static class Program
    {
        public static string AppConnectionString = string.Empty;

        public static string AppConnectionStringLocal = string.Empty;

        public static string appPath = Application.StartupPath;

        public static DataBaseInfo DBI;
        public static DataLayer DL;
        public static Ayarlar AppAyarlar;

        [STAThread]
        private static void Main()
        {
            DL = new DataLayer();
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            if (!DataLoad())
            {
                return;
            }
            ParamsControl();
        }

        private static bool DataLoad()
        {
            Basic.ReadPCPosConfigFile();
            if (Basic.IsReadConfig)
            {
                AppConnectionString = Basic.PcPosLocalConnectionString;
                // When EsZamanlama is set, the server connection string replaces the local one;
                // otherwise the local one stays.
                if (Basic.EsZamanlama)
                {
                    AppConnectionString = Basic.PcPosServerConnectionString;
                }
                if (DL.ConnectionTest(new DataBaseInfo("SERVER", AppConnectionString)))
                {
                    DBI = new DataBaseInfo("SERVER", AppConnectionString);
                    return true;
                }
                MessageBox.Show("PC Pos Connection String Hatalı");
                return false;
            }
            MessageBox.Show("Program ERP12 kurulu olduğu klasörde çalışmalı.\r\n" + appPath + "\\P_POS.exe.config");
            return false;
        }

        private static void ParamsControl()
        {
            // Element 0 is the program path, so a length of 1 means no user id was passed.
            if (Environment.GetCommandLineArgs().Length == 1)
            {
                MessageBox.Show("Kullanıcı Bilgisi Yok");
                return;
            }
            if (Environment.GetCommandLineArgs().Length > 1)
            {
                // A missing or non-numeric id, e.g. the argument "abc", leaves KullaniciId at 0,
                // and the check below refuses it.
                long.TryParse(Environment.GetCommandLineArgs()[1], out Basic.KullaniciId);
                if (Basic.KullaniciId == 0)
                {
                    MessageBox.Show("Kullanıcı Bilgisi Yok");
                    return;
                }
            }
            if (Environment.GetCommandLineArgs().Length > 2)
            {
                long.TryParse(Environment.GetCommandLineArgs()[2], out Basic.PosGeciciId);
            }
            // The relative path resolves against the working directory, not appPath.
            File.WriteAllText("lastParam.txt", string.Join("|", Environment.GetCommandLineArgs()));
            Basic.ErpSettingRead();
            Application.Run(new NMain());
        }
    }
}
