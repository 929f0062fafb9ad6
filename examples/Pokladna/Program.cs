/*
 * Sets the shared static settings on CALLAZA_Mng_FM, then runs one CALLAZA_EasyPoseKasa through
 * start, a register read, a receipt print and exit. A command-line folder, if given, makes every
 * printer call use its _TS variant with that folder; without it, every call goes direct. Both
 * paths fill the same hashtables through ref. The values read first are stored as SadzbyDPH before
 * the receipt is printed, so the print call sees them.
 */
using System;
using System.Collections;
using System.Data;
using System.IO;
using CALLAZA.FiskalnyModul;
using CALLAZA.FiskalnyModul.Easypos;

namespace CALLAZA.FiskalnyModul.Priklad
{
    /// <summary>
    /// Priklad pokladne: nastavi CALLAZA_Mng_FM, nacita sadzby DPH z tlaciarne, vytlaci paragon
    /// o dvoch polozkach cez CALLAZA_EasyPoseKasa a vypise dnesny obrat a pocet dokladov.
    /// S priecinkom vymeny ako argumentom ide cez _TS metody a sluzbu tlaciarne.
    /// </summary>
    class Program
    {
        /// <summary>
        /// Builds a hashtable whose keys are the requested names and whose values are all empty
        /// strings, for the read and print calls to fill through ref. A repeated name makes
        /// Hashtable.Add throw.
        /// </summary>
        static Hashtable Kluce(params string[] kluce)
        {
            Hashtable ht = new Hashtable();
            foreach (string k in kluce) ht.Add(k, "");
            return ht;
        }

        static void Main(string[] args)
        {
            // The path is made absolute so the _TS calls get a full folder path whatever the
            // current directory is. Null selects the direct path for every call below.
            string vymena = args.Length > 0 ? Path.GetFullPath(args[0]) : null;
            string zaloha = Path.Combine(Directory.GetCurrentDirectory(), "zaloha");
            Directory.CreateDirectory(zaloha);
            CALLAZA_Mng_FM.KodovanieBlocku = CALLAZA_Mng_FM.enc_852;
            CALLAZA_Mng_FM.MenaBlocku = "EUR";
            CALLAZA_Mng_FM.CestaKSuboru = zaloha;

            IFiskalnyModuleKasa fm = new CALLAZA_EasyPoseKasa();
            fm.StartLibProcedure();
            Hashtable sadzby = Kluce("10", "11", "12", "13", "14");
            if (vymena == null) fm.NacitajHodnotyZapisaneNaFM(ref sadzby);
            else fm.NacitajHodnotyZapisaneNaFM_TS(ref sadzby, vymena, "IV", 100, 20);
            // Assigned only after the read, so the receipt below uses the values the printer
            // returned.
            CALLAZA_Mng_FM.SadzbyDPH = sadzby;

            DataTable paragon = new DataTable();
            foreach (string stlpec in new[] { "kodfm", "jc", "text", "ft", "ln", "pk", "sdph" }) paragon.Columns.Add(stlpec);
            // Line totals are jc times pk: 1.20 × 5 = 6.00 and 2.50 × 2 = 5.00. That sum is why
            // the first payment entry below is 11.00.
            paragon.Rows.Add("L", "1.20", "Rožok", "", "1", "5", "10");
            paragon.Rows.Add("L", "2.50", "Mlieko", "", "2", "2", "20");
            string[] platby = { "11.00", "0", "", "", "", "" };
            Hashtable sucty = Kluce(CALLAZA_EasyPoseKasa.GetValue.Sden_sum, CALLAZA_EasyPoseKasa.GetValue.Sden_docs);
            if (vymena == null) fm.TlacParagonFM(paragon, "A", "TB", new ArrayList(), platby, "", ref sucty, new Hashtable(), false, false, "", "");
            else fm.TlacParagonFM_TS(paragon, "A", vymena, "TB", 100, 20, new ArrayList(), platby, "", ref sucty, new Hashtable(), false, false, "", "");

            // Both values were filled in by the print call, because both keys were put into sucty
            // before it ran.
            Console.WriteLine("Dnesny obrat: " + sucty[CALLAZA_EasyPoseKasa.GetValue.Sden_sum]);
            Console.WriteLine("Pocet dokladov: " + sucty[CALLAZA_EasyPoseKasa.GetValue.Sden_docs]);
            fm.ExitLibProcedure();
        }
    }
}
