/*
 * Starts the SQL Server stand-in (stubs/SqlServer, built with the solution) on a free port with a
 * fresh data folder, points the program's static state at it as Program and ReadPCPosConfigFile
 * would (user 100, location 1 of the demo data), runs start-up's ErpSettingRead, and stops the
 * stand-in after the tests. Every test class shares it and runs one at a time.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Xunit;

namespace DepoSevk.Tests
{
    public class SunucuFixture : IDisposable
    {
        readonly Process sunucu;
        readonly string veriKlasoru = Path.Combine(Path.GetTempPath(), "depo-sevk-test-" + Guid.NewGuid().ToString("N"));

        public SunucuFixture()
        {
            string kok = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(kok, "DepoSevk.sln")))
                kok = Path.GetDirectoryName(kok.TrimEnd(Path.DirectorySeparatorChar));
            TcpListener dinleyici = new TcpListener(IPAddress.Loopback, 0);
            dinleyici.Start();
            int port = ((IPEndPoint)dinleyici.LocalEndpoint).Port;
            dinleyici.Stop();
            Directory.CreateDirectory(veriKlasoru);
            string dll = Path.Combine(kok, "stubs", "SqlServer", "bin", "Debug", "net10.0", "SqlServer.dll");
            sunucu = Process.Start(new ProcessStartInfo("dotnet", $"\"{dll}\" --port {port} --data \"{veriKlasoru}\"") { UseShellExecute = false });
            for (int i = 0; ; i++)
            {
                try { using (new TcpClient("127.0.0.1", port)) break; }
                catch (SocketException) when (i < 300 && !sunucu.HasExited) { Thread.Sleep(200); }
            }
            string cs = $"Data Source=127.0.0.1,{port};Initial Catalog=DEPO_ERP;User ID=sa;Password=test";
            Basic.PcPosLocalConnectionString = cs.Replace("DEPO_ERP", "POS_LOCAL");
            Program.DL = new DataLayer();
            Program.DBI = new DataBaseInfo("SERVER", cs);
            Basic.KullaniciId = 100;
            Basic.LokasyonId = 1;
            Basic.ErpSettingRead();
        }

        public static DataTable Sorgu(string sql)
        {
            DataTable tb = new DataTable();
            Program.DL.TableFill(ref tb, sql, Program.DBI);
            return tb;
        }

        public static long Sayi(string sql)
        {
            return Program.DL.GetInt64(sql, -1, Program.DBI);
        }

        /// <summary>
        /// A new Sevk with no list left from another test, linked to the open requests as the main
        /// window links it.
        /// </summary>
        public static Sevk YeniSevk()
        {
            if (File.Exists(Basic.sevkiyatBelge))
                File.Delete(Basic.sevkiyatBelge);
            Basic.SevkDurumListe_ProcedureKontrolEt();
            DataTable talep = new DataTable();
            Program.DL.TableFill(ref talep, "EXEC SEVK_DURUM_LISTE @LOKASYON=@LOKASYON",
                new List<DataBaseParametre>() { new DataBaseParametre("@LOKASYON", "bigint", Basic.LokasyonId.ToString()) }, Program.DBI);
            return new Sevk() { tbSevkTalep = talep };
        }

        public void Dispose()
        {
            try { sunucu.Kill(); sunucu.WaitForExit(5000); } catch (InvalidOperationException) { }
            try { Directory.Delete(veriKlasoru, true); } catch (IOException) { }
        }
    }

    [CollectionDefinition("Sunucu")]
    public class SunucuKoleksiyonu : ICollectionFixture<SunucuFixture>
    {
    }
}
