using System;
using System.Collections;
using System.Data;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Text;
using System.Threading;
using CALLAZA.FiskalnyModul;

namespace CALLAZA.FiskalnyModul.Tests
{
    /// <summary>Nastavenia, ako ich pred tlacou robi pokladna, a pasky tlaciarne.</summary>
    public static class Pokladna
    {
        public const string Heslo = "SERVIS";

        /// <summary>Novy priecinok testu pre .zal zalohy a zakladne nastavenia CALLAZA_Mng_FM.</summary>
        public static string Nastav()
        {
            string priecinok = NovyPriecinok();
            CALLAZA_Mng_FM.KodovanieBlocku = CALLAZA_Mng_FM.enc_NO;
            CALLAZA_Mng_FM.MenaBlocku = "EUR";
            CALLAZA_Mng_FM.ExportujEsc = true;
            CALLAZA_Mng_FM.ZapisFM = true;
            CALLAZA_Mng_FM.CestaKSuboru = priecinok;
            CALLAZA_Mng_FM.TlacSercis = CALLAZA_Mng_FM.TlacSarze = CALLAZA_Mng_FM.TlacFreeText = false;
            CALLAZA_Mng_FM.SuplikPredDokladom = CALLAZA_Mng_FM.BezRezaca = false;
            CALLAZA_Mng_FM.IsEP2016 = CALLAZA_Mng_FM.TlacLogo = CALLAZA_Mng_FM.IsInOutDat = false;
            CALLAZA_Mng_FM.Stat = "SK";
            return priecinok;
        }

        public static string NovyPriecinok()
        {
            string priecinok = Path.Combine(Path.GetTempPath(), "fm-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(priecinok);
            return priecinok;
        }

        public static Hashtable Kluce(params string[] kluce)
        {
            Hashtable ht = new Hashtable();
            foreach (string k in kluce) ht.Add(k, "");
            return ht;
        }

        public delegate void Citanie(ref Hashtable hodnoty);

        /// <summary>Jeden register tlaciarne, precitany cez NacitajHodnotyZapisaneNaFM ovladaca.</summary>
        public static decimal Register(Citanie citaj, string kluc)
        {
            Hashtable ht = Kluce(kluc);
            citaj(ref ht);
            return decimal.Parse((string)ht[kluc]);
        }

        /// <summary>Tabulka paragonu so stlpcami v poradi, v akom ich ovladac posiela.</summary>
        public static DataTable Paragon(string[] stlpce, object[][] riadky)
        {
            DataTable dt = new DataTable();
            foreach (string stlpec in stlpce) dt.Columns.Add(stlpec);
            foreach (object[] r in riadky) dt.Rows.Add(r);
            return dt;
        }

        /// <summary>Akcia v inej kulture vlakna, napr. "sk-SK" s desatinnou ciarkou.</summary>
        public static void VKulture(string kultura, Action akcia)
        {
            CultureInfo povodna = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = new CultureInfo(kultura);
            try { akcia(); }
            finally { Thread.CurrentThread.CurrentCulture = povodna; }
        }

        /// <summary>Paska tlaciarne (priamej alebo sluzby v danom priecinku), v kodovani 852.</summary>
        public static string Paska(string priecinok = null)
        {
            string cesta = Path.Combine(priecinok ?? Directory.GetCurrentDirectory(), "paska.txt");
            return File.Exists(cesta) ? Encoding.GetEncoding(852).GetString(File.ReadAllBytes(cesta)) : "";
        }
    }

    /// <summary>Bezi stand-in sluzby tlaciarne nad novym priecinkom vymeny, kym sa nezavrie;
    /// s poCastiach &gt; 0 pise odpovede po castiach (EPOS_ODPOVED_PO_CASTIACH).</summary>
    public sealed class Sluzba : IDisposable
    {
        public readonly string Priecinok = Pokladna.NovyPriecinok();
        private readonly Process proces;

        public Sluzba(int poCastiach = 0)
        {
            ProcessStartInfo info = new ProcessStartInfo(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "EposSluzba"), Priecinok)
            { WorkingDirectory = Priecinok, UseShellExecute = false };
            if (poCastiach > 0) info.EnvironmentVariables["EPOS_ODPOVED_PO_CASTIACH"] = poCastiach.ToString();
            proces = Process.Start(info);
        }

        public string Paska() { return Pokladna.Paska(Priecinok); }

        public void Dispose()
        {
            proces.Kill();
            proces.WaitForExit();
            Directory.Delete(Priecinok, true);
        }
    }
}
