/*
 * Runs the eKasa driver end to end against a simulated printer tape and a simulated file-exchange
 * service. Most tests call a CALLAZA_EasyPoseKasa method directly and check the new part of the
 * tape (Pokladna.Paska) or a register read through Register. They then repeat the same call in its
 * _TS form against a Sluzba folder and check the returned hashtables and Sluzba.Paska. The
 * constructor sets the eKasa model and loads the VAT rate keys into CALLAZA_Mng_FM.SadzbyDPH
 * before any test body runs, and Dispose clears the model variable. Tape checks take a substring
 * from a length saved before the call, so they rely on the tape only being appended to.
 */
using System;
using System.Collections;
using System.Data;
using System.IO;
using CALLAZA.FiskalnyModul;
using CALLAZA.FiskalnyModul.Easypos;
using Xunit;
using GetValue = CALLAZA.FiskalnyModul.Easypos.CALLAZA_EasyPoseKasa.GetValue;

namespace CALLAZA.FiskalnyModul.Tests
{
    public class EasyPoseKasaTests : IDisposable
    {
        /// <summary>
        /// xUnit creates this class afresh for every test, so each test gets its own driver
        /// instance and a fresh constructor run.
        /// </summary>
        private readonly CALLAZA_EasyPoseKasa fm = new CALLAZA_EasyPoseKasa();
        /// <summary>
        /// Folder returned by Pokladna.Nastav. ParagonSLogomARegistrami writes its receipt log here
        /// and expects exactly one TB_*.zal file to appear in it.
        /// </summary>
        private readonly string zaloha = Pokladna.Nastav();
        /// <summary>
        /// Payments passed to every receipt call: 5.00 in the first slot, the rest zero or empty.
        /// This matches the dvePolozky total, 1.50 × 2 + 2.00 × 1 = 5.00, which the tape prints as
        /// SPOLU 5.00.
        /// </summary>
        private static readonly string[] platby = { "5.00", "0", "", "", "", "" };

        public EasyPoseKasaTests()
        {
            // Set before the first driver call so the whole test runs in the eKasa model. Dispose
            // resets it to null so it does not leak into other test classes.
            Environment.SetEnvironmentVariable("EPOS_MODEL", "eKasa");
            // Keys 10 to 14 are filled from the device and then published as the shared VAT rates.
            // StartACitanieRegistrov shows that key 10 reads back as 20.
            Hashtable sadzby = Pokladna.Kluce("10", "11", "12", "13", "14");
            fm.NacitajHodnotyZapisaneNaFM(ref sadzby);
            CALLAZA_Mng_FM.SadzbyDPH = sadzby;
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("EPOS_MODEL", null);
        }

        /// <summary>
        /// Builds a receipt table with the twelve columns the driver reads. Each object[] row must
        /// give its values in exactly this order.
        /// </summary>
        private static DataTable Paragon(params object[][] riadky)
        {
            return Pokladna.Paragon(new[] { "kodfm", "jc", "text", "ft", "ln", "pk", "sdph", "REFID", "SPECREG", "VOUCHER", "BeforeLineText", "LineText" }, riadky);
        }

        /// <summary>
        /// Shared two-line receipt. The first line carries REFID and VOUCHER and prints as 1.50 × 2
        /// = 3.00. The second has free text in ft plus raw escape text before and after the line,
        /// and totals 2.00. Tests that add rows work on a Copy so this static table stays
        /// unchanged.
        /// </summary>
        private static readonly DataTable dvePolozky = Paragon(
            new object[] { "L", "1.50", "Rozok", "", "1", "2", "20", "R-1", "", "V9", "", "" },
            new object[] { "L", "2.00", "Vrecko", "volny text", "2R1", "1", "0", "", "", "", "\x1b;T;pred riadkom\r", "\x1b;T;za riadkom\r" });

        /// <summary>
        /// Reads one register through the driver's NacitajHodnotyZapisaneNaFM, passed as a
        /// delegate, and returns it as a decimal so tests can compare amounts before and after a
        /// call.
        /// </summary>
        private decimal Register(string kluc)
        {
            return Pokladna.Register(fm.NacitajHodnotyZapisaneNaFM, kluc);
        }

        [Fact]
        public void StartACitanieRegistrov()
        {
            // StartLibProcedure returns 0 on success, and register reads are done between it and
            // ExitLibProcedure.
            Assert.Equal(0, fm.StartLibProcedure());
            Assert.Equal(20m, Register("10"));
            fm.ExitLibProcedure();

            using (Sluzba sluzba = new Sluzba())
            {
                // IsInOutDat is switched on before the _TS read; the test then expects the
                // exchange to leave OUT.DAT in the service folder.
                CALLAZA_Mng_FM.IsInOutDat = true;
                Hashtable ht = Pokladna.Kluce("10", "14");
                fm.NacitajHodnotyZapisaneNaFM_TS(ref ht, sluzba.Priecinok, "IV", 100, 20);
                Assert.Equal("20", ht["10"]);
                Assert.Equal("0", ht["14"]);
                Assert.True(File.Exists(Path.Combine(sluzba.Priecinok, "OUT.DAT")));
            }
            // With no Sluzba running, an OUT.DAT already in the folder must not be taken as the
            // answer. The call must throw rather than return the 2000 written into the old file.
            string bezSluzby = Pokladna.NovyPriecinok();
            File.WriteAllText(Path.Combine(bezSluzby, "OUT.DAT"), "IV;10=2000\r\nOK\r\n");
            Hashtable stare = Pokladna.Kluce("10");
            Assert.Throws<Exception>(() => fm.NacitajHodnotyZapisaneNaFM_TS(ref stare, bezSluzby, "IV", 100, 3));
        }

        [Fact]
        public void SurovyPrikazAChybaTlaciarne()
        {
            // Raw command path: EasyPosWrites sends the string, and EasyPosReads returns the reply
            // payload, here 2000.
            fm.EasyPosWrites("\x1b;IV;10\r");
            Assert.Equal("2000", fm.EasyPosReads());
            // A command sent out of order surfaces as a plain Exception carrying the device's
            // error text.
            Exception e = Assert.Throws<Exception>(() => fm.EasyPosWrites("\x1b;KF;1;0;0;0;0;0\r"));
            Assert.Equal("Vyskytla sa chyba - Nespravna postupnost prikazov", e.Message);
        }

        [Fact]
        public void KodovanieAkoUOstatnychOvladacov()
        {
            // Prints the same diacritic text through the older EasyPos2010 driver and through
            // eKasa, and both must encode it the same way. With enc_852 the text is kept as is;
            // with enc_NO it is reduced to plain letters.
            CALLAZA_EasyPos2010 ep2010 = new CALLAZA_EasyPos2010();
            foreach (string kodovanie in new[] { CALLAZA_Mng_FM.enc_852, CALLAZA_Mng_FM.enc_NO })
            {
                CALLAZA_Mng_FM.KodovanieBlocku = kodovanie;
                int paska = Pokladna.Paska().Length;
                ep2010.TlacText("TX", new ArrayList { "Čaj žltý" });
                int polovica = Pokladna.Paska().Length;
                fm.TlacText("TX", new ArrayList { "Čaj žltý" });
                // Splits the new tape into the older driver's output (from paska up to polovica)
                // and the eKasa output (from polovica to the end).
                string ine = Pokladna.Paska().Substring(paska, polovica - paska), ekasa = Pokladna.Paska().Substring(polovica);
                string ocakavane = kodovanie == CALLAZA_Mng_FM.enc_852 ? "|Čaj žltý\n" : "|Caj zlty\n";
                Assert.Contains(ocakavane, ine);
                Assert.Contains(ocakavane, ekasa);
            }
        }

        [Fact]
        public void ParagonSLogomARegistrami()
        {
            // Both flags stay set for the rest of the test, so the later _TS receipt must also
            // print [LOGO].
            CALLAZA_Mng_FM.TlacFreeText = CALLAZA_Mng_FM.TlacLogo = true;
            string log = Path.Combine(zaloha, "paragon.log");
            // Day sum before the receipt. Afterwards the returned hashtable must hold pred + 5.00.
            decimal pred = Register(GetValue.Sden_sum);
            int paska = Pokladna.Paska().Length;
            Hashtable hodnoty = Pokladna.Kluce(GetValue.Sden_sum, GetValue.Sden_docs);
            fm.TlacParagonFM(dvePolozky, "A", "TB", new ArrayList(), platby, "", ref hodnoty, new Hashtable(), false, false, "\x1b;T;Dakujeme\r", log);

            string tlac = Pokladna.Paska().Substring(paska);
            // Header line followed by a numbered logo line. The cashier digit may be anything from
            // 1 to 9.
            Assert.Matches("=== DOKLAD 0 POKLADNIK [1-9] ===\n[0-9]+\\|\\[LOGO\\]\n", tlac);
            Assert.Contains("L 1.50 Rozok 2 B REFID=R-1 VOUCHER=V9 = 3.00", tlac);
            Assert.Contains("|pred riadkom", tlac);
            Assert.Contains("|volny text", tlac);
            Assert.Contains("|za riadkom", tlac);
            // The footer text passed to TlacParagonFM must come after the total on the tape.
            Assert.True(tlac.IndexOf("SPOLU 5.00") < tlac.IndexOf("|Dakujeme"));
            Assert.Equal(pred + 5.00m, decimal.Parse((string)hodnoty[GetValue.Sden_sum]));
            // The log file named by the last argument gets each line as a semicolon-separated
            // record.
            Assert.Contains("L;2.00;Vrecko;1;A", File.ReadAllText(log));
            Assert.Single(Directory.GetFiles(zaloha, "TB_*.zal"));
            // Printing with no cut and opening the drawer first must still leave the document
            // count matching the device register.
            CALLAZA_Mng_FM.BezRezaca = CALLAZA_Mng_FM.SuplikPredDokladom = true;
            DataTable sTextom = dvePolozky.Copy();
            // The added line has price 0 and a quantity written with a decimal comma, "2,5". It is
            // printed under sk-SK culture, and the tape shows it with three decimals as 2.500.
            sTextom.Rows.Add("", "0", "Zaloha", "", "3", "2,5", "0", "", "", "", "", "");
            Pokladna.VKulture("sk-SK", () => fm.TlacParagonFM(sTextom, "A", "TB", new ArrayList(), platby, "", ref hodnoty, new Hashtable(), false, false, "", ""));
            Assert.Equal(decimal.Parse((string)hodnoty[GetValue.Sden_docs]), Register(GetValue.Sden_docs));
            Assert.Contains("|       2.500", Pokladna.Paska().Substring(paska));

            using (Sluzba sluzba = new Sluzba())
            {
                // A single UF line of 12.00, sent with the flag set to true. A fresh service then
                // reports a day sum of exactly 12.00.
                DataTable skratka = Paragon(new object[] { "UF", "12.00", "Faktura 7", "", "1", "1", "0", "", "", "", "", "" });
                fm.TlacParagonFM_TS(skratka, "A", sluzba.Priecinok, "TB", 100, 20, new ArrayList(), platby, "", ref hodnoty, new Hashtable(), false, true, "", "");
                Assert.Equal("12.00", hodnoty[GetValue.Sden_sum]);
                // Adding dvePolozky (5.00) brings the day sum to 12.00 + 5.00 = 17.00 over two
                // documents. The ";ND=TRUE" suffix is accepted after A.
                fm.TlacParagonFM_TS(dvePolozky, "A;ND=TRUE", sluzba.Priecinok, "TB", 100, 20, new ArrayList(), platby, "", ref hodnoty, new Hashtable(), false, false, "\x1b;T;Dakujeme\r", log);
                Assert.Equal("17.00", hodnoty[GetValue.Sden_sum]);
                Assert.Equal("2", hodnoty[GetValue.Sden_docs]);
                Assert.Contains("|[LOGO]", sluzba.Paska());
            }
        }

        [Fact]
        public void OdpovedSluzbyPoCastiach()
        {
            // Sluzba is built with 1500 here; every _TS call below must still return complete
            // values.
            using (Sluzba sluzba = new Sluzba(1500))
            {
                // Reprinting the last receipt before any receipt exists fails with a message
                // ending in (E1 : 2).
                Assert.EndsWith("(E1 : 2)", Assert.Throws<Exception>(() => fm.TlacPoslednyParagonFM_TS("PB", sluzba.Priecinok, 100, 20)).Message);
                Hashtable hodnoty = Pokladna.Kluce("10", "11");
                fm.NacitajHodnotyZapisaneNaFM_TS(ref hodnoty, sluzba.Priecinok, "IV", 100, 20);
                Assert.Equal("10", hodnoty["11"]);
                hodnoty = Pokladna.Kluce(GetValue.Sden_sum, GetValue.Sden_docs);
                fm.TlacParagonFM_TS(dvePolozky, "A", sluzba.Priecinok, "TB", 100, 20, new ArrayList(), platby, "", ref hodnoty, new Hashtable(), false, false, "", "");
                Assert.Equal("5.00", hodnoty[GetValue.Sden_sum]);
                // After one 5.00 receipt, the closure reports one document in pred and a zero day
                // sum in po.
                Hashtable pred = Pokladna.Kluce(GetValue.Sden_sum, GetValue.Sden_docs), po = Pokladna.Kluce(GetValue.Sden_sum, GetValue.Sden_docs);
                fm.TlacUzavierkaFM_TS("DZ", "DZ", ref pred, ref po, "", sluzba.Priecinok, 100, 20);
                Assert.Equal("1", pred[GetValue.Sden_docs]);
                Assert.Equal("0.00", po[GetValue.Sden_sum]);
            }
        }

        [Fact]
        public void StornoParagonuNaObochCestach()
        {
            // A quantity of -1 at 2.00 gives -2.00, so the payments are -2.00 to match.
            DataTable storno = Paragon(new object[] { "LL", "2.00", "Chlieb", "", "1", "-1", "20", "R-7", "", "", "", "" });
            decimal pred = Register(GetValue.Sden_sum);
            Hashtable hodnoty = Pokladna.Kluce(GetValue.Sden_sum, GetValue.Sden_docs);
            CALLAZA_Mng_FM.BezRezaca = CALLAZA_Mng_FM.SuplikPredDokladom = true;
            fm.StornoParagonuFM(storno, "A", "SB", new ArrayList(), new[] { "-2.00", "0", "", "", "", "" }, "", ref hodnoty, new Hashtable(), true, false, "");
            Assert.Equal(decimal.Parse((string)hodnoty[GetValue.Sden_docs]), Register(GetValue.Sden_docs));
            Assert.Equal(pred - 2.00m, Register(GetValue.Sden_sum));
            // Storno lines print D after the quantity, where sale lines print B.
            Assert.Contains("L 2.00 Chlieb -1 D REFID=R-7 = -2.00", Pokladna.Paska());

            using (Sluzba sluzba = new Sluzba())
            {
                fm.StornoParagonuFM_TS(storno, "A", sluzba.Priecinok, "SB", 100, 20, new ArrayList(), new[] { "-2.00", "0", "", "", "", "" }, "", ref hodnoty, new Hashtable(), true, false, "");
                Assert.Equal("-2.00", hodnoty[GetValue.Sden_sum]);
            }
        }

        [Fact]
        public void UzavierkaAKopiaUzavierky()
        {
            Hashtable pred = Pokladna.Kluce(GetValue.Sden_sum), po = Pokladna.Kluce(GetValue.Sden_sum);
            // The closure zeroes the day sum, so po holds 0.00 whatever pred held.
            fm.TlacUzavierkaFM("DZ", "DZ", ref pred, ref po, "");
            Assert.Equal("0.00", po[GetValue.Sden_sum]);
            fm.KopiaDU("DU", "1");
            Assert.Contains("=== KOPIA UZAVIERKY 1 ===", Pokladna.Paska());

            using (Sluzba sluzba = new Sluzba())
            {
                pred = Pokladna.Kluce(GetValue.Sden_docs);
                po = Pokladna.Kluce(GetValue.Sden_sum);
                // Extra escape text passed to the closure leaves a fresh service's counts at zero.
                fm.TlacUzavierkaFM_TS("DZ", "DZ", ref pred, ref po, "\x1b;U2\r", sluzba.Priecinok, 100, 20);
                Assert.Equal("0", pred[GetValue.Sden_docs]);
                Assert.Equal("0.00", po[GetValue.Sden_sum]);
                fm.KopiaDU_TS("DU", "1", sluzba.Priecinok, 100, 20);
                Assert.Contains("=== KOPIA UZAVIERKY 1 ===", sluzba.Paska());
            }
        }

        [Fact]
        public void VkladVyberAKorekciaPlatidiel()
        {
            Hashtable pred = Pokladna.Kluce(GetValue.Skasa, GetValue.Sden_plat1, GetValue.Vklad), po = Pokladna.Kluce(GetValue.Skasa, GetValue.Sden_plat1, GetValue.Vklad);
            // A deposit of 20 raises both cash (Skasa) and the deposit register (Vklad) by exactly
            // 20 between pred and po.
            fm.VkladVyber("VV", ref pred, 20m, "", ref po, "", true, "\x1b;T;Vklad\r");
            Assert.Equal(decimal.Parse((string)pred[GetValue.Skasa]) + 20m, decimal.Parse((string)po[GetValue.Skasa]));
            Assert.Equal(decimal.Parse((string)pred[GetValue.Vklad]) + 20m, decimal.Parse((string)po[GetValue.Vklad]));
            // The correction moves 3.00 from the second payment slot to the first, so Sden_plat1
            // in po grows by 3.
            fm.KorekciaPlatidiel("KP", ref pred, new ArrayList { "3.00", "-3.00", "0", "0", "0", "0" }, ref po, "", false);
            Assert.Equal(decimal.Parse((string)pred[GetValue.Sden_plat1]) + 3m, decimal.Parse((string)po[GetValue.Sden_plat1]));

            using (Sluzba sluzba = new Sluzba())
            {
                pred = Pokladna.Kluce(GetValue.Skasa);
                po = Pokladna.Kluce(GetValue.Skasa);
                // A withdrawal of -5 on a fresh service takes cash from 0.00 to -5.00.
                fm.VkladVyber_TS("VV", ref pred, -5m, "", ref po, "", true, "", sluzba.Priecinok, 100, 20);
                Assert.Equal("0.00", pred[GetValue.Skasa]);
                Assert.Equal("-5.00", po[GetValue.Skasa]);
                pred = Pokladna.Kluce(GetValue.Skasa);
                po = Pokladna.Kluce(GetValue.Sden_plat2);
                // po may ask for a key that pred does not. Here only Sden_plat2 is requested, and
                // it returns the 4.00 given in the second slot.
                fm.KorekciaPlatidiel_TS("KP", ref pred, new ArrayList { "0", "4.00", "0", "0", "0", "0" }, ref po, "", true, sluzba.Priecinok, 100, 20);
                Assert.Equal("4.00", po[GetValue.Sden_plat2]);
            }
        }

        [Fact]
        public void SuplikDisplejATextNaObochCestach()
        {
            int paska = Pokladna.Paska().Length;
            fm.OtvorSuplik("MO");
            // The first display line shows the text with its diacritics removed (Čaj becomes Caj);
            // the second line shows the amount.
            fm.Display("DI", "Čaj", "1.20");
            fm.TlacText("TX", new ArrayList { "Riadok textu", "%%%BO" });
            string tlac = Pokladna.Paska().Substring(paska);
            Assert.Contains("[SUPLIK]", tlac);
            Assert.Contains("DISPLAY 1: Caj", tlac);
            Assert.Contains("=== NEFISKALNY DOKLAD ===\n", tlac);

            using (Sluzba sluzba = new Sluzba())
            {
                fm.OtvorSuplik_TS("MO", sluzba.Priecinok, 100, 20);
                fm.Display_TS("DI", "Spolu", "3.50", sluzba.Priecinok, 100, 20);
                fm.TlacText_TS("TX", new ArrayList { "Riadok textu" }, sluzba.Priecinok, 100, 20);
                Assert.Contains("[SUPLIK]", sluzba.Paska());
                Assert.Contains("DISPLAY 2: 3.50", sluzba.Paska());
                Assert.Contains("|Riadok textu", sluzba.Paska());
            }
        }

        [Fact]
        public void TestovaciRezimACas()
        {
            Hashtable po = Pokladna.Kluce(GetValue.Sden_docs);
            // Switching test mode on and then off must leave the off message on the tape.
            fm.NastavTestRezim(true, "TM", ref po);
            fm.NastavTestRezim(false, "TM", ref po);
            Assert.Contains("TESTOVACI REZIM VYP", Pokladna.Paska());
            // Sets the device clock through a raw command that includes Pokladna.Heslo. NastavCas
            // then returns false for a wrong password and true for Pokladna.Heslo.
            fm.EasyPosWrites("\x1b;STDATETIME;" + Pokladna.Heslo + ";00;00;00;01;01;2020\r");
            Assert.False(fm.NastavCas("zle", "CS"));
            Assert.True(fm.NastavCas(Pokladna.Heslo, "CS"));

            using (Sluzba sluzba = new Sluzba())
            {
                fm.NastavTestRezim_TS(true, "TM", ref po, sluzba.Priecinok, 100, 20);
                Assert.Contains("TESTOVACI REZIM ZAP", sluzba.Paska());
                Assert.False(fm.NastavCas_TS("zle", "CS", sluzba.Priecinok, 100, 20));
                Assert.True(fm.NastavCas_TS(Pokladna.Heslo, "CS", sluzba.Priecinok, 100, 20));
            }
        }

        [Fact]
        public void OdoslanieNeodoslanych()
        {
            int paska = Pokladna.Paska().Length;
            Hashtable pred = Pokladna.Kluce(GetValue.Sden_docs), po = Pokladna.Kluce(GetValue.Sden_plat1);
            fm.SendUnsent("SU", ref pred, ref po);
            string tlac = Pokladna.Paska().Substring(paska);
            // IndexOf equal to LastIndexOf means the marker was printed at most once.
            Assert.Equal(tlac.IndexOf("[NEODOSLANE ODOSLANE]"), tlac.LastIndexOf("[NEODOSLANE ODOSLANE]"));
            Assert.Equal(20m, Register("10"));

            using (Sluzba sluzba = new Sluzba())
            {
                fm.SendUnsent_TS("SU", ref pred, ref po, sluzba.Priecinok, 100, 20);
                Assert.Equal("0", pred[GetValue.Sden_docs]);
                Assert.Equal("0.00", po[GetValue.Sden_plat1]);
                Assert.Contains("[NEODOSLANE ODOSLANE]", sluzba.Paska());
            }
        }

        [Fact]
        public void KopieParagonuAKopiaDna()
        {
            Hashtable hodnoty = Pokladna.Kluce(GetValue.Sden_sum);
            fm.TlacParagonFM(dvePolozky, "A", "TB", new ArrayList(), platby, "", ref hodnoty, new Hashtable(), false, false, "", "");
            int paska = Pokladna.Paska().Length;
            // Both the last-receipt reprint and the explicit copy print the copy header, so
            // splitting the new tape on it yields three parts.
            fm.TlacPoslednyParagonFM("PB");
            fm.KopiaParagonFM("PB", "C");
            Assert.Equal(2, Pokladna.Paska().Substring(paska).Split(new[] { "=== KOPIA DOKLADU ===" }, StringSplitOptions.None).Length - 1);
            // The day copy is written as yyyyMMddSD.TX: in the working directory on the direct
            // path, and in the service folder on the _TS path.
            string den = DateTime.Now.ToString("yyyyMMdd");
            fm.VytvorKopiuKP("KP", den);
            Assert.Contains("Rozok", File.ReadAllText(den + "SD.TX"));

            using (Sluzba sluzba = new Sluzba())
            {
                // A fresh service has no last receipt, so the reprint fails until a receipt has
                // been printed.
                Exception e = Assert.Throws<Exception>(() => fm.TlacPoslednyParagonFM_TS("PB", sluzba.Priecinok, 100, 20));
                Assert.EndsWith("(E1 : 2)", e.Message);
                fm.TlacParagonFM_TS(dvePolozky, "A", sluzba.Priecinok, "TB", 100, 20, new ArrayList(), platby, "", ref hodnoty, new Hashtable(), false, false, "", "");
                fm.TlacPoslednyParagonFM_TS("PB", sluzba.Priecinok, 100, 20);
                hodnoty = Pokladna.Kluce(GetValue.Sden_docs);
                fm.KopiaParagonFM_TS("PB", "C", sluzba.Priecinok, 100, 20, ref hodnoty);
                Assert.Equal("1", hodnoty[GetValue.Sden_docs]);
                Assert.Contains("=== KOPIA DOKLADU ===", sluzba.Paska());
                fm.VytvorKopiuKP_TS("KP", den, sluzba.Priecinok, 100, 20);
                Assert.Contains("Vrecko", File.ReadAllText(Path.Combine(sluzba.Priecinok, den + "SD.TX")));
            }
        }

        [Fact]
        public void TextyChybAPriznaky()
        {
            // Known codes map to fixed texts. Unknown codes return a generic text with the code
            // appended.
            Assert.Equal("Nesprávne DIČ, obsahuje nepovolené znaky", fm.GetError("3"));
            Assert.Equal("Neznáma chyba: 999", fm.GetError("999"));
            // VratHodnotyZRegFM turns a numeric status into named boolean flags. 64 leaves every
            // returned flag false, 131076 sets UD, and a non-numeric string returns null.
            Hashtable priznaky = CALLAZA_EasyPoseKasa.VratHodnotyZRegFM("64");
            foreach (DictionaryEntry p in priznaky) Assert.False((bool)p.Value, (string)p.Key);
            Assert.True((bool)CALLAZA_EasyPoseKasa.VratHodnotyZRegFM("131076")["UD"]);
            Assert.Null(CALLAZA_EasyPoseKasa.VratHodnotyZRegFM("x"));
        }
    }
}
