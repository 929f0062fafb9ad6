/*
 * Tests CALLAZA_EasyPos, whose calls differ in shape from CALLAZA_EasyPos2010. Registers use
 * numeric keys such as "30" and "40", line codes come as an ArrayList instead of a kodfm column,
 * and several _TS calls take fewer arguments. Besides receipts, storno, closings, deposits, copies
 * and register writes, it covers the helpers for text conversion, VAT mode lookup, number
 * rounding, port and flag decoding, and parsing a settings file. A new instance is created for
 * each fact, and its constructor reads registers 10 to 13 and installs them as SadzbyDPH before
 * the test body runs.
 */
using System;
using System.Collections;
using System.Data;
using System.IO;
using System.Text;
using CALLAZA.FiskalnyModul;
using CALLAZA.FiskalnyModul.Easypos;
using Xunit;

namespace CALLAZA.FiskalnyModul.Tests
{
    public class EasyPosTests
    {
        private readonly CALLAZA_EasyPos fm = new CALLAZA_EasyPos();
        private readonly string zaloha = Pokladna.Nastav();

        public EasyPosTests()
        {
            Hashtable sadzby = Pokladna.Kluce("10", "11", "12", "13");
            fm.NacitajHodnotyZapisaneNaFM(ref sadzby);
            CALLAZA_Mng_FM.SadzbyDPH = sadzby;
        }

        /// <summary>
        /// There is no kodfm column. Each row's line code comes from the ArrayList passed to the
        /// print call, matched in row order.
        /// </summary>
        private static DataTable Paragon(params object[][] riadky)
        {
            return Pokladna.Paragon(new[] { "jc", "ln", "pk", "text", "sdph", "ft" }, riadky);
        }

        private decimal Register(string kluc)
        {
            return Pokladna.Register(fm.NacitajHodnotyZapisaneNaFM, kluc);
        }

        [Fact]
        public void StartNacitaSadzbyDPHZTlaciarne()
        {
            // Without EPOS_START set, the start returns 0. Register 19, read afterwards, starts
            // with today's date in dd.MM.yyyy.
            Assert.Equal(0, fm.StartLibProcedure());
            Hashtable sadzby = Pokladna.Kluce("10", "11", "19");
            fm.NacitajHodnotyZapisaneNaFM(ref sadzby);
            Assert.Equal("20", sadzby["10"]);
            Assert.Equal("10", sadzby["11"]);
            Assert.StartsWith(DateTime.Now.ToString("dd.MM.yyyy"), (string)sadzby["19"]);
            fm.ExitLibProcedure();
            try
            {
                // With EPOS_START set to 7 the start returns 7, and with 3 it returns 300. The
                // finally block clears the variable so later facts start with it unset.
                Environment.SetEnvironmentVariable("EPOS_START", "7");
                Assert.Equal(7, fm.StartLibProcedure());
                Environment.SetEnvironmentVariable("EPOS_START", "3");
                Assert.Equal(300, fm.StartLibProcedure());
            }
            finally
            {
                Environment.SetEnvironmentVariable("EPOS_START", null);
            }
        }

        [Fact]
        public void SadzbyDPHCezSluzbu()
        {
            using (Sluzba sluzba = new Sluzba())
            {
                Hashtable sadzby = Pokladna.Kluce("10", "11");
                // This _TS read takes only the folder, the command name and one number.
                fm.NacitajHodnotyZapisaneNaFM_TS(ref sadzby, sluzba.Priecinok, "IV", 200);
                Assert.Equal("20", sadzby["10"]);
                Assert.Equal("10", sadzby["11"]);
            }
        }

        [Fact]
        public void SurovyPrikazACitanieAChybaTlaciarne()
        {
            // EasyPosWrites returns 0 for an accepted command. Each of the three rejected commands
            // below throws an Exception carrying a different printer message.
            Assert.Equal(0, fm.EasyPosWrites("\x1b;IV;40\r"));
            Assert.Matches("^[0-9]+$", fm.EasyPosReads());
            Exception e = Assert.Throws<Exception>(() => fm.EasyPosWrites("\x1b;K;0;0;0;0\r"));
            Assert.Equal("Vyskytla sa chyba - Nespravna postupnost prikazov", e.Message);
            e = Assert.Throws<Exception>(() => fm.EasyPosWrites("\x1b;NEZNAMY\r"));
            Assert.Equal("Vyskytla sa chyba - Nespravny tvar funkcie,syntakticka chyba", e.Message);
            e = Assert.Throws<Exception>(() => fm.EasyPosWrites("\x1b;STDATETIME;ZLE;12;0;0;1;1;2025\r"));
            Assert.Equal("Vyskytla sa chyba - Tlaciaren je neprepokryta", e.Message);
        }

        [Fact]
        public void ParagonSaVytlaciAZvysiDennySucet()
        {
            // The chained assignment switches all three print flags on. Nothing in this file
            // switches them off again.
            CALLAZA_Mng_FM.TlacFreeText = CALLAZA_Mng_FM.TlacSercis = CALLAZA_Mng_FM.TlacSarze = true;
            CALLAZA_Mng_FM.KodovanieBlocku = CALLAZA_Mng_FM.enc_852;
            decimal pred = Register("30");
            int paska = Pokladna.Paska().Length;
            // Line totals are 1.50 × 2 = 3.00 and 2.00 × 1 = 2.00, for 5.00 in all. The
            // zero-priced second row is printed only as the text |Poznámka.
            DataTable dt = Paragon(
                new object[] { "1.50", "1", "2", "Rozok", "20", "" },
                new object[] { "0", "2", "3", "Poznámka", "0", "" },
                new object[] { "2.00", "3R1", "1", "Vrecko", "0", "horká 70 % kakaa" });
            // The key "3" matches the leading part of the third row's ln "3R1". Its two entries
            // appear on the tape as SC:12345 and |Šarža 12.
            Hashtable sarze = new Hashtable { { "3", "SN|12345|1\r\nSA|Šarža 12|3\r\n" } };
            // This overload has no ref register table, so the increase is checked by reading
            // register 30 again. The empty middle code belongs to the comment row.
            fm.TlacParagonFM(dt, "A", "TB", new ArrayList { "L", "", "L" }, new[] { "5.00", "0", "" }, "", sarze, false);

            string tlac = Pokladna.Paska().Substring(paska);
            Assert.Contains("L 1.50 2 Rozok B = 3.00", tlac);
            Assert.Contains("|Poznámka", tlac);
            Assert.Contains("|horká 70 % kakaa", tlac);
            Assert.Contains("SC:12345", tlac);
            Assert.Contains("|Šarža 12 ", tlac);
            Assert.Contains("SPOLU 5.00 HOTOVOST 5.00", tlac);
            Assert.Equal(pred + 5.00m, Register("30"));
            // The backup is read with code page 852, the same as KodovanieBlocku, so the check for
            // Poznámka works.
            Assert.Contains("Poznámka", File.ReadAllText(Assert.Single(Directory.GetFiles(zaloha, "NTS-TB_*.zal")), Encoding.GetEncoding(852)));
        }

        [Fact]
        public void ParagonCezSluzbuVratiRegistre()
        {
            using (Sluzba sluzba = new Sluzba())
            {
                CALLAZA_Mng_FM.KodovanieBlocku = CALLAZA_Mng_FM.enc_852;
                CALLAZA_Mng_FM.TlacFreeText = CALLAZA_Mng_FM.TlacSarze = true;
                Hashtable hodnoty = Pokladna.Kluce("30", "40");
                DataTable dt = Paragon(new object[] { "2.50", "1R1", "2", "Čokoláda", "10", "horká 70 % kakaa" }, new object[] { "0", "2", "0", "Poznámka", "0", "" });
                Hashtable sarze = new Hashtable { { "1", "SA|Šarža 12|2\r\n" } };
                // The key "1" matches ln "1R1". The line is 2.50 × 2 = 5.00 with rate 10, printed
                // with mode C, and the new service reports 5.00 and one document.
                fm.TlacParagonFM_TS(dt, "B", sluzba.Priecinok, "TB", 200, 20, new ArrayList { "L" }, new[] { "5.00", "0", "" }, "", ref hodnoty, sarze, false);

                Assert.Equal("5.00", hodnoty["30"]);
                Assert.Equal("1", hodnoty["40"]);
                Assert.Contains("L 2.50 2 Čokoláda C = 5.00", sluzba.Paska());
                Assert.Contains("|horká 70 % kakaa", sluzba.Paska());
                Assert.Contains("|Šarža 12 ", sluzba.Paska());
                Assert.Contains("|Poznámka", sluzba.Paska());
            }
        }

        [Fact]
        public void OdpovedSluzbyPoCastiach()
        {
            using (Sluzba sluzba = new Sluzba(500))
            {
                // In this class the message is exactly E1 : 2, and the folder comes before the
                // command name.
                Assert.Equal("E1 : 2", Assert.Throws<Exception>(() => fm.TlacPoslednyParagonFM_TS(sluzba.Priecinok, "PB", 200)).Message);
                Hashtable sadzby = Pokladna.Kluce("10", "11");
                fm.NacitajHodnotyZapisaneNaFM_TS(ref sadzby, sluzba.Priecinok, "IV", 200);
                Assert.Equal("10", sadzby["11"]);
                Hashtable hodnoty = Pokladna.Kluce("30", "40");
                fm.TlacParagonFM_TS(Paragon(new object[] { "3.00", "1", "1", "Maslo", "20", "" }), "A", sluzba.Priecinok, "TB", 200, 20,
                    new ArrayList { "L" }, new[] { "3.00", "0", "" }, "", ref hodnoty, new Hashtable(), false);
                Assert.Equal("3.00", hodnoty["30"]);
                Hashtable pred = Pokladna.Kluce("30", "40"), po = Pokladna.Kluce("30", "40");
                // This TlacUzavierkaFM_TS takes one type string instead of two. pred shows the one
                // receipt, and po shows register 30 back at 0.00.
                fm.TlacUzavierkaFM_TS("DZ", ref pred, ref po, "", sluzba.Priecinok, 200, 20);
                Assert.Equal("1", pred["40"]);
                Assert.Equal("0.00", po["30"]);
            }
        }

        [Fact]
        public void StornoParagonuNaObochCestach()
        {
            decimal pred = Register("30");
            DataTable dt = Paragon(new object[] { "2.00", "1", "-1", "Chlieb", "20", "" });
            // This overload takes the line codes and no ref table. The lower register and the
            // single NTS-SB backup show that it ran.
            fm.StornoParagonuFM(dt, "A", new ArrayList { "LL" }, new[] { "-2.00", "0", "" }, "", new Hashtable(), true);
            Assert.Equal(pred - 2.00m, Register("30"));
            Assert.Single(Directory.GetFiles(zaloha, "NTS-SB_*.zal"));

            using (Sluzba sluzba = new Sluzba())
            {
                Hashtable hodnoty = Pokladna.Kluce("30");
                fm.StornoParagonuFM_TS(dt, "A", sluzba.Priecinok, "SB", 200, 20, new ArrayList { "LL" }, new[] { "-2.00", "0", "" }, "", ref hodnoty, new Hashtable(), true);
                Assert.Equal("-2.00", hodnoty["30"]);
                Assert.Contains("L 2.00 -1 Chlieb D = -2.00", sluzba.Paska());
            }
        }

        [Fact]
        public void UzavierkaVratiRegistrePredAPo()
        {
            Hashtable pred = Pokladna.Kluce("30"), po = Pokladna.Kluce("30", "40");
            // After the closing, register 30 is 0.00 and register 40 is 0.
            fm.TlacUzavierkaFM("DZ", ref pred, ref po, "\x1b;U1\r");
            Assert.Equal("0.00", po["30"]);
            Assert.Equal("0", po["40"]);
            Assert.Contains("UZAVIERKA DZ", Pokladna.Paska());

            using (Sluzba sluzba = new Sluzba())
            {
                Hashtable hodnoty = Pokladna.Kluce("30");
                fm.TlacParagonFM_TS(Paragon(new object[] { "4.00", "1", "1", "Mlieko", "20", "" }), "A", sluzba.Priecinok, "TB", 200, 20,
                    new ArrayList { "L" }, new[] { "4.00", "0", "" }, "", ref hodnoty, new Hashtable(), false);
                pred = Pokladna.Kluce("30");
                po = Pokladna.Kluce("30", "40");
                fm.TlacUzavierkaFM_TS("DZ", ref pred, ref po, "", sluzba.Priecinok, 200, 20);
                // The 4.00 receipt printed through this service appears in pred, and po shows both
                // registers reset.
                Assert.Equal("4.00", pred["30"]);
                Assert.Equal("0.00", po["30"]);
                Assert.Equal("0", po["40"]);
            }
        }

        [Fact]
        public void VkladAVyberPohnuHotovostouVSupliku()
        {
            // A deposit of 100 raises register 29 by 100. The following -100 prints as VYBER
            // 100.00.
            Hashtable pred = Pokladna.Kluce("29"), po = Pokladna.Kluce("29");
            fm.VkladVyber("VV", ref pred, 100m, ref po, "");
            Assert.Equal(decimal.Parse((string)pred["29"]) + 100m, decimal.Parse((string)po["29"]));
            fm.VkladVyber("VV", ref pred, -100m, ref po, "");
            Assert.Contains("VYBER 100.00", Pokladna.Paska());

            using (Sluzba sluzba = new Sluzba())
            {
                pred = Pokladna.Kluce("41");
                po = Pokladna.Kluce("29");
                // pred and po are read with different keys here: 41 is 0.00 before, and 29 is
                // 50.00 after.
                fm.VkladVyber_TS("VV", ref pred, 50m, ref po, "\x1b;U2\r", sluzba.Priecinok, 200, 20);
                Assert.Equal("0.00", pred["41"]);
                Assert.Equal("50.00", po["29"]);
            }
        }

        [Fact]
        public void PoslednyParagonZnova()
        {
            fm.TlacParagonFM(Paragon(new object[] { "1.00", "1", "1", "Cukor", "20", "" }), "A", "TB", new ArrayList { "L" }, new[] { "1.00", "0", "" }, "", new Hashtable(), false);
            int paska = Pokladna.Paska().Length;
            fm.TlacPoslednyParagonFM();
            Assert.Contains("=== KOPIA DOKLADU ===", Pokladna.Paska().Substring(paska));
            Assert.Contains("Cukor", Pokladna.Paska().Substring(paska));

            using (Sluzba sluzba = new Sluzba())
            {
                // Asking for a reprint before any receipt has gone through this service fails.
                // After one receipt, the same call prints a copy banner.
                Exception e = Assert.Throws<Exception>(() => fm.TlacPoslednyParagonFM_TS(sluzba.Priecinok, "PB", 200));
                Assert.Equal("E1 : 2", e.Message);
                Hashtable hodnoty = new Hashtable();
                fm.TlacParagonFM_TS(Paragon(new object[] { "1.00", "1", "1", "Cukor", "20", "" }), "A", sluzba.Priecinok, "TB", 200, 20,
                    new ArrayList { "L" }, new[] { "1.00", "0", "" }, "", ref hodnoty, new Hashtable(), false);
                fm.TlacPoslednyParagonFM_TS(sluzba.Priecinok, "PB", 200);
                Assert.Contains("=== KOPIA DOKLADU ===", sluzba.Paska());
            }
        }

        [Fact]
        public void KopiaCinnostiZaDenZoSuboru()
        {
            // Each line from the reader is printed with a | prefix, and one NTS-KP backup is
            // written.
            fm.TlacKopieCinnostiVoFMZaDen(new StreamReader(new MemoryStream(Encoding.ASCII.GetBytes("prvy riadok\r\ndruhy riadok\r\n"))));
            Assert.Contains("|druhy riadok", Pokladna.Paska());
            Assert.Single(Directory.GetFiles(zaloha, "NTS-KP_*.zal"));

            using (Sluzba sluzba = new Sluzba())
            {
                fm.TlacKopieCinnostiVoFMZaDen_TS(new StreamReader(new MemoryStream(Encoding.ASCII.GetBytes("treti riadok\r\n"))), sluzba.Priecinok, 200);
                Assert.Contains("|treti riadok", sluzba.Paska());
            }
        }

        [Fact]
        public void KurzAMenaSaZapisuDoRegistrov()
        {
            // The rate and currency are read back from registers 180 and 181. 25.125 keeps all
            // three decimals, and 1.1 comes back as 1.1.
            fm.ZapisMenaKurz("CZK", 25.125m);
            Hashtable ht = Pokladna.Kluce("180", "181");
            fm.NacitajHodnotyZapisaneNaFM(ref ht);
            Assert.Equal("25.125", ht["180"]);
            Assert.Equal("CZK", ht["181"]);

            using (Sluzba sluzba = new Sluzba())
            {
                fm.ZapisMenaKurz_TS("USD", 1.1m, "EU", sluzba.Priecinok, 200);
                ht = Pokladna.Kluce("180", "181");
                fm.NacitajHodnotyZapisaneNaFM_TS(ref ht, sluzba.Priecinok, "IV", 200);
                Assert.Equal("1.1", ht["180"]);
                Assert.Equal("USD", ht["181"]);
            }
        }

        [Fact]
        public void ModPodlaSadzbyDPHZTlaciarne()
        {
            // With the rates read in the constructor, 0, 20 and 10 map to A, B and C. A rate of 7
            // throws.
            Assert.Equal("A", fm.VratModZDPH("0"));
            Assert.Equal("B", fm.VratModZDPH("20"));
            Assert.Equal("C", fm.VratModZDPH("10"));
            Assert.Equal("Danej sadzbe nezodpoveda ziadny mod", Assert.Throws<Exception>(() => fm.VratModZDPH("7")).Message);
        }

        [Fact]
        public void SuboryPrikazovAOdpovedi()
        {
            // For an existing folder the call returns true and writes the exact text into an
            // NTS-MO backup. For a missing folder it returns false.
            Assert.True(fm.ExportujEscSekvenciuDoSuboru("BO\r\n", zaloha, "852", "MO"));
            Assert.Equal("BO\r\n", File.ReadAllText(Directory.GetFiles(zaloha, "NTS-MO_*.zal")[0]));
            Assert.False(fm.ExportujEscSekvenciuDoSuboru("BO\r\n", Path.Combine(zaloha, "nie"), "", "MO"));

            using (Sluzba sluzba = new Sluzba())
            {
                // The _TS export returns the path of a .out reply file, which the next call checks
                // for errors. It also leaves one TS-SU backup.
                string odpoved = fm.ExportujEscSekvenciuDoSuboru_TS("BO\r\nBOX", sluzba.Priecinok, "SU");
                fm.VyhodnotenieChybVOUTSubore_TS(odpoved, 200);
                Assert.EndsWith(".out", odpoved);
                Assert.Single(Directory.GetFiles(zaloha, "TS-SU_*.zal"));

                odpoved = fm.ExportujEscSekvenciuDoSuboruGroup_TS("NEZNAMY\r\n", sluzba.Priecinok, "ZZ");
                // The group export of an unknown command produces a reply file whose check throws
                // E1 : 1.
                Assert.Equal("E1 : 1", Assert.Throws<Exception>(() => fm.VyhodnotenieChybVOUTSubore_TS(odpoved, 200)).Message);

                fm.CALLAZA_m_VymazOutSubory(sluzba.Priecinok, 200);
                // Deleting the reply files leaves no .out files in the service folder.
                Assert.Empty(Directory.GetFiles(sluzba.Priecinok, "*.out"));
            }
        }

        [Fact]
        public void TextovePomocky()
        {
            Assert.Equal("\u00ACaj", fm.PrekodujRetazec("Čaj", "852", false));
            Assert.Equal("Čaj", fm.PrekodujRetazec("Čaj", "852", true));
            Assert.Equal("Caj zlty", fm.PrekodujRetazec("Čaj žltý", "", false));
            // Only the quoted text of T lines is kept, joined with CRLF. The X line is dropped,
            // which gives abc, de, posledny.
            Assert.Equal("abc\r\nde\r\nposledny", CALLAZA_EasyPos.OdstranNavestiaZTextu("T,'abc'\r\nX\r\nT,'de'\r\nT,'posledny'"));
            // "b" gives S;1, and "b12" gives SC;112.
            Assert.Equal("S;1", fm.VratEscSeqPreMod("b"));
            Assert.Equal("SC;112", fm.VratEscSeqPreMod("b12"));
            // Both 2.345 and -2.345 round away from zero to 2.35 and -2.35. An empty string gives
            // 0.00, and under sk-SK "2,5" is read as 2.50.
            Assert.Equal("2.35", fm.CALLAZA_m_AdjustNumericString("2.345", 2));
            Assert.Equal("-2.35", fm.CALLAZA_m_AdjustNumericString("-2.345", 2));
            Assert.Equal("0.00", fm.CALLAZA_m_AdjustNumericString("", 2));
            Pokladna.VKulture("sk-SK", () => Assert.Equal("2.50", fm.CALLAZA_m_AdjustNumericString("2,5", 2)));
        }

        [Fact]
        public void DekodovaniePortuAPriznakov()
        {
            // One set of port flags gives COM1 and another gives easyport.
            Assert.Equal("COM1", fm.VratPortTlaciarne(true, false, false));
            Assert.Equal("easyport", fm.VratPortTlaciarne(false, true, true));
            // The same numeric string as in EasyPos2010Tests yields differently named flags here.
            Hashtable priznaky = CALLAZA_EasyPos.VratHodnotyZRegFM("131077");
            Assert.True((bool)priznaky["G"] && (bool)priznaky["P1"] && (bool)priznaky["P3"]);
            Assert.False((bool)priznaky["P2"] || (bool)priznaky["K"]);
            Assert.Null(CALLAZA_EasyPos.VratHodnotyZRegFM("x"));
        }

        [Fact]
        public void NastaveniaTlaciarneZoSuboru()
        {
            string subor = Path.Combine(zaloha, "easy.txt");
            // Sections start at -NAME- lines, and the text before the first marker belongs to no
            // section.
            File.WriteAllText(subor, "uvod\r\n-PORT-\r\nCOM1\r\n-HLAVICKA-\r\nObchod\r\nUlica 1\r\n-PATICKA-\r\nDakujeme\r\n");
            Hashtable info = fm.CALLAZA_m_GetFMInfo(subor);
            // Each value keeps its lines up to the next marker, with CRLF kept.
            Assert.Equal("COM1\r\n", info["PORT"]);
            Assert.Equal("Obchod\r\nUlica 1\r\n", info["HLAVICKA"]);
            Assert.Equal("Dakujeme\r\n", info["PATICKA"]);
            // For a missing file, PORT is still present but empty.
            Assert.Equal("", fm.CALLAZA_m_GetFMInfo(Path.Combine(zaloha, "nie.txt"))["PORT"]);
        }
    }
}
