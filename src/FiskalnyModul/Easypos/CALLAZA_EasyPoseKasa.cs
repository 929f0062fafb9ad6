/*
 * Drives a fiscal module over two transports. The direct methods hand bytes to a native library
 * and read answers back one byte at a time. The _TS methods write a command file into a directory
 * and poll for the answer file that appears next to it. Each public operation builds a string of
 * records of the form ESC ';' command CR, and can save a copy as a .zal file with ESC removed and
 * CRLF line ends. Register reads are ';IV;key' records whose answers replace or fill the caller's
 * Hashtables. Flags on CALLAZA_Mng_FM decide what is written, exported, cut, opened and how text
 * is encoded.
 */
using System;
using System.IO;
using System.Text;
using System.Threading;
using System.Data;
using System.Collections;
using System.Runtime.InteropServices;
using System.Globalization;

namespace CALLAZA.FiskalnyModul.Easypos
{
    /// <summary>
    /// Driver for the module, with two transports: direct DLL byte writes (the methods without a
    /// suffix) and IN/OUT file exchange (_TS). Behaviour follows the static settings on
    /// CALLAZA_Mng_FM.
    /// </summary>
    public class CALLAZA_EasyPoseKasa : IFiskalnyModuleKasa
    {
        #region API volania
        /// <summary>
        /// Returns a status code that StartLibProcedure passes back to its caller unchanged.
        /// </summary>
        [DllImport("Eposw32.dll")]
        static extern Int16 StartLibProc();

        /// <summary>
        /// Called only through ExitLibProcedure; nothing else in the class calls it.
        /// </summary>
        [DllImport("Eposw32.dll")]
        static extern void ExitLibProc();

        /// <summary>
        /// Takes exactly one byte per call. EasyPosWrites treats any non-zero result as a bit mask
        /// of error flags and decodes values up to 511.
        /// </summary>
        [DllImport("Eposw32.dll")]
        static extern Int16 EasyposWrite(Byte byInput);

        /// <summary>
        /// Returns one byte per call. EasyPosReads keeps calling it until the byte 13 (carriage
        /// return) arrives, which ends one answer.
        /// </summary>
        [DllImport("Eposw32.dll")]
        static extern Byte EasyposRead();
        #endregion

        /// <summary>
        /// Register numbers, held as strings, that go after ';IV;' to ask the module for a value;
        /// the same strings are the Hashtable keys under which answers are stored. The const
        /// members can be case labels, and EasyPosReads_TS switches on kDPH1 to kDPH5. The static
        /// properties can be reassigned at run time, so every later read uses whatever number was
        /// last set.
        /// </summary>
        public class GetValue
        {
            public const string ERR = "0"; 
            public const string REGISTER = "1";
            public const string KPEKK = "2";
            public const string DIC = "3";
            public const string IC_DPH = "4";
            public const string verzia = "5";
            public const string copyright = "6";
            public const string SN = "7";
            public const string PocNeodosl = "8";
            public const string ICO = "9";
            /// <summary>
            /// Answers under kDPH1 and kDPH2 are divided by 100 on every read path. kDPH3 to kDPH5
            /// are scaled only in EasyPosReads_TS, and there only when the parsed value is 100 or
            /// more.
            /// </summary>
            public const string kDPH1 = "10";
            public const string kDPH2 = "11";
            public const string kDPH3 = "12";
            public const string kDPH4 = "13";
            public const string kDPH5 = "14";
            public const string DokladZauctovany = "15";
            public const string PlatnyCertOd = "16";
            public const string PlatnyCertDo = "17";
            /// <summary>
            /// NastavCas and NastavCas_TS read this register after setting the clock, and compare
            /// its first 16 characters with the time they sent.
            /// </summary>
            public const string CasModulu = "19";
            public const string GT2 = "20";
            public const string GT3 = "21";
            public const string GTpl = "22";
            public const string GTplCnt = "23";
            public const string GTv = "24";
            public const string GTvCnt = "25";
            public const string GTm = "26";
            public const string GTmCnt = "27";
            public const string GTo = "28";
            public const string GToCnt = "29";
            public const string GTz = "30";
            public const string GTzCnt = "31";
            public const string GToz = "32";
            public const string GTozCnt = "33";
            public const string GTvp = "34";
            public const string GTvpCnt = "35";
            public const string GTfa = "36";
            public const string GTfaCnt = "37";
            public const string Vklad = "38";
            public const string VkladCnt = "39";
            public const string Vyber = "40";
            public const string VyberCnt = "41";

            /// <summary>
            /// These numbers are settable properties rather than constants, so they cannot serve as
            /// switch labels; a caller may remap them before building its key tables.
            /// </summary>
            public static string Sden_z0 { get; set; } = "43";
            public static string Sden_z1 { get; set; } = "46";
            public static string Sden_d1 { get; set; } = "47";
            public static string Sden_z2 { get; set; } = "49";
            public static string Sden_d2 { get; set; } = "50";
            public static string Sden_docs { get; set; } = "51";
            public static string Sden_docs2 { get; set; } = "52";
            public static string Sden_plat1 { get; set; } = "53";
            public static string Sden_plat2 { get; set; } = "54";
            public static string Sden_plat3 { get; set; } = "55";
            public static string Sden_plat4 { get; set; } = "56";
            public static string Sden_plat5 { get; set; } = "57";
            public static string Sden_plat6 { get; set; } = "58";
            public static string Skasa { get; set; } = "59";
            public static string Skasa2 { get; set; } = "60";
            public static string Sden_date { get; set; } = "61";
            public static string Sden_sum { get; set; } = "62";
            public static string Sden_hv { get; set; } = "63";
            public static string Doklad { get; set; } = "64";
            public static string Sden_paragon_docs { get; set; } = "65";
            public static string DUdocs { get; set; } = "66";
            public const string Sden_z3 = "71";
            public const string Sden_d3 = "72";
            public const string Sden_z4 = "74";
            public const string Sden_d4 = "75";
            public const string Sden_z5 = "77";
            public const string Sden_d5 = "78";

            public static string B_z0 { get; set; } = "91";
            public static string B_z1 { get; set; } = "94";
            public static string B_d1 { get; set; } = "95";
            public static string B_z2 { get; set; } = "97";
            public static string B_d2 { get; set; } = "98";
            public static string B_hv { get; set; } = "117";
            public static string B_sum { get; set; } = "118";
            public static string vydavok { get; set; } = "119";
            public static string hotovost { get; set; } = "120";
            public const string B_z3 = "100";
            public const string B_d3 = "101";
            public const string B_z4 = "103";
            public const string B_d4 = "104";
            public const string B_z5 = "106";
            public const string B_d5 = "107";
            public const string koef_zaokr = "150";
            public const string Faktura = "151";
            public static string riadok_hlavicky1 { get; set; } = "125";
            public static string riadok_hlavicky2 { get; set; } = "126";
            public static string riadok_hlavicky3 { get; set; } = "127";
            public static string riadok_hlavicky4 { get; set; } = "128";
            public static string riadok_hlavicky5 { get; set; } = "129";
            public static string riadok_hlavicky6 { get; set; } = "130";
            public static string riadok_hlavicky7 { get; set; } = "131";
            public static string riadok_hlavicky8 { get; set; } = "132";
            public static string riadok_hlavicky9 { get; set; } = "133";
            public static string riadok_hlavicky10 { get; set; } = "134";
            public static string riadok_hlavicky11 { get; set; } = "135";
            public static string riadok_hlavicky12 { get; set; } = "136";
            public static string riadok_hlavicky13 { get; set; } = "137";
            public static string riadok_hlavicky14 { get; set; } = "138";
            public const string celk_obsad = "155";
            public const string uniID = "160";
            public const string okp = "161";
            public const string GT2_U = "180";
            public const string GT3_U = "181";
            public const string GTpl_U = "182";
            public const string GTplCnt_U = "183";
            public const string GTv_U = "184";
            public const string GTvCnt_U = "185";
            public const string GTm_U = "186";
            public const string GTmCnt_U = "187";
            public const string GTo_U = "188";
            public const string GToCnt_U = "189";
            public const string GTz_U = "190";
            public const string GTzCnt_U = "191";
            public const string GToz_U = "192";
            public const string GTozCnt_U = "193";
            public const string GTvp_U = "194";
            public const string GTvpCnt_U = "195";
            public const string GTfa_U = "196";
            public const string GTfaCnt_U = "197";
            public const string Vklad_U = "198";
            public const string VkladCnt_U = "199";
            public const string Vyber_U = "200";
            public const string VyberCnt_U = "201";

            public static string Sden_plat1_U { get; set; } = "202";
            public static string Sden_plat2_U { get; set; } = "203";
            public static string Sden_plat3_U { get; set; } = "204";
            public static string Sden_plat4_U { get; set; } = "205";
            public static string Sden_plat5_U { get; set; } = "206";
            public static string Sden_plat6_U { get; set; } = "207";

            public const string Sden_z3_U = "218";
            public const string Sden_d3_U = "219";
            public const string Sden_z4_U = "221";
            public const string Sden_d4_U = "222";
            public const string Sden_z5_U = "224";
            public const string Sden_d5_U = "225";

            public static string Sden_z0_U { get; set; } = "209";
            public static string Sden_z1_U { get; set; } = "212";
            public static string Sden_d1_U { get; set; } = "213";
            public static string Sden_z2_U { get; set; } = "215";
            public static string Sden_d2_U { get; set; } = "216";

            public const string Sden_za_U = "235";
            public const string Sden_sum_U = "236";

            /// <summary>
            /// The 1000-range keys are ordinary strings like the others; nothing in this class
            /// treats them differently when reading.
            /// </summary>
            public const string verziaID = "1000";
            public const string revizia = "1001";
            public const string verziaDLL = "1002";
            public const string modelCHDU = "1003";
        };

        /// <summary>
        /// Two-character prefixes of the operation parameter for which a .zal copy is saved. The
        /// check is a substring search over this whole string, so any two characters found anywhere
        /// in it match, including pairs that span a ';'.
        /// </summary>
        private string callaza_i_sParamZAL = "TB;SB;FM;VV;KP;MO;MP;T+;T-;DX;DZ;MI;MD";

        /// <summary>
        /// Milliseconds to wait after writing the command file in IN.DAT mode. The Read delay is
        /// used by the two ExportujEscSekvenciuDoSuboru*_TS helpers; the Write delay is used by the
        /// two CALLAZA_m_SpracujPrikazFM*_TS methods, before they start polling.
        /// </summary>
        int _iDelayInOutDatRead = 1000;
        int _iDelayInOutDatWrite = 6000;

        /// <summary>
        /// Same waits for the timestamped .IN/.out file mode. Here both the read and the write
        /// delay are one second.
        /// </summary>
        int _iDelayDatRead = 1000;
        int _iDelayDatWrite = 1000;
        /// <summary>
        /// Maps module result codes, as strings, to Slovak messages. It is filled once per instance
        /// in the constructor and read only by GetError.
        /// </summary>
        Hashtable _htErrors = new Hashtable();
        #region ctor
        /// <summary>
        /// Fills the error text table. Nothing else is set up here: the native library is started
        /// separately through StartLibProcedure.
        /// </summary>
        public CALLAZA_EasyPoseKasa()
        {
            // Each instance starts with an empty table, so this block runs once for every new
            // object.
            if (_htErrors.Count == 0)
            {
                _htErrors.Add("0", "Všetko v poriadku");
                _htErrors.Add("1", "Nie je čo spracovať");
                _htErrors.Add("2", "Modul nie je inicializovaný");
                _htErrors.Add("3", "Nesprávne DIČ, obsahuje nepovolené znaky");
                _htErrors.Add("4", "Neplatný certifikát");
                _htErrors.Add("5", "Certifikát exspiruje do 30 dní");
                _htErrors.Add("6", "Certifikát exspiroval");
                _htErrors.Add("7", "Chyba vo vstupných údajoch");
                _htErrors.Add("8", "Nie sú nahraté identifikačné údaje");
                _htErrors.Add("9", "Opravte dátovú správu");
                _htErrors.Add("10", "Chybné IČO, obsahuje nepovolené znaky");
                _htErrors.Add("11", "Chybné IČ DPH,obsahuje nepovolené znaky");
                _htErrors.Add("12", "Chybné KPEKK,obsahuje nepovolené znaky");
                _htErrors.Add("13", "Zlý dátum v počítači, musí byť po 1.4.2019");
                _htErrors.Add("14", "Chyba pri posielaní neodoslaných správ");
                _htErrors.Add("15", "Zlé customer ID, obsahuje nepovolené znaky");
                _htErrors.Add("16", "Zlé customer IDtype, obsahuje nepovolené znaky");
                _htErrors.Add("17", "Zlé IssueDate, obsahuje nepovolené znaky");
                _htErrors.Add("18", "Zlá email adresa, obsahuje nepovolené znaky");
                _htErrors.Add("19", "Zlé číslo faktúry, obsahuje nepovolené znaky");
                _htErrors.Add("20", "Zlá suma na faktúre, obsahuje nepovolené znaky");
                _htErrors.Add("21", "Nula riadkov dokladu, musí byť aspoň jeden");
                _htErrors.Add("22", "Zlý typ riadku dokladu");
                _htErrors.Add("23", "Zlý názov tovaru, obsahuje nepovolené znaky");
                _htErrors.Add("24", "Zlá cena tovaru, obsahuje nepovolené znaky");
                _htErrors.Add("25", "Zlé množstvo, obsahuje nepovolené znaky");
                _htErrors.Add("26", "Zlá DPH hladina");
                _htErrors.Add("27", "Zlé referenčné číslo dokladu, obsahuje nepovolené znaky");
                _htErrors.Add("28", "Zlé seller ID, obsahuje nepovolené znaky");
                _htErrors.Add("29", "Zlé seller IDtype, obsahuje nepovolené znaky");
                _htErrors.Add("30", "Zlé special regulation, obsahuje nepovolené znaky");
                _htErrors.Add("31", "Zlé voucherNum, obsahuje nepovolené znaky");
                _htErrors.Add("32", "Zlá suma vkladu");
                _htErrors.Add("33", "Zlá suma výberu");
                _htErrors.Add("34", "Zlé číslo dokladu");
                _htErrors.Add("35", "Zlá celková suma na doklade");
                _htErrors.Add("36", "Zlá suma DPH");
                _htErrors.Add("37", "Neznáma chyba");
                _htErrors.Add("38", "err CTS (RTS), tlačiareň nie je ready");
                _htErrors.Add("39", "Zlý com port");
                _htErrors.Add("40", "Chyba pri odosielaní na FS");
                _htErrors.Add("41", "Chyba zápisu do modulu");
                _htErrors.Add("42", "Zľava je vyššia ako celková suma dokladu");
                _htErrors.Add("43", "Chyba pri výmennom poukaze, nie je číslo VP, prípadne viac položiek na doklade, pri VP musí byť len jedna");
                _htErrors.Add("44", "Nesprávne identifikačné údaje, zlý tvar xml");
                _htErrors.Add("45", "Nesprávne autentifikačné údaje, zlý tvar xml");
                _htErrors.Add("46", "Zlé číslo faktúry");
                _htErrors.Add("47", "Zlé parametre polohy");
                _htErrors.Add("48", "Zlý xml súbor");
                _htErrors.Add("49", "Zlá cena pri VO");
                _htErrors.Add("50", "Zlá cena pri V");
                _htErrors.Add("51", "Zlá cena pri Z");
                _htErrors.Add("52", "Zlá cena pri OZ");
                _htErrors.Add("53", "Zlá cena pri VP");
                _htErrors.Add("54", "chyba oz, musí existovať položka v danej dph");
                _htErrors.Add("55", "nepodarilo sa znovuodoslať správy");
                _htErrors.Add("99", "nie je platná licencia");
                _htErrors.Add("100", "Chyba integrity dll, poškodená dll");
                
            }
        }
        #endregion

        #region interne metody
        /// <summary>
        /// Calls the library start routine and returns its code as an int. The switch only names
        /// the codes and runs no action for any of them, so the caller must treat any value other
        /// than 0 as failure.
        /// </summary>
        public int StartLibProcedure()
        {
            short retc = 0;
            retc = StartLibProc();
            // return code
            switch (retc) // 
            {
                case 0:
                    // OK
                    break;
                case 1:
                    // Can't execute
                    break;
                case 2:
                    // ini file error
                    break;
                case 3:
                    // rem1 file error
                    break;
                case 4:
                    // rem2 file error
                    break;
                case 5:
                    // bus_read open error
                    break;
                case 6:
                    // bus_read close error
                    break;
                case 7:
                    // bus_write open error
                    break;
                case 8:
                    // bus_write close error
                    break;
                case 9:
                    // Thread error
                    break;
                case 10:
                    // Creating semaphore error
                    break;
                case 11:
                    // Mutex error
                    break;
                default:
                    break;
            }
            // The short code from the library widens to int without change, so callers can compare
            // the result with the numbers named above.
            return retc;
        }

        /// <summary>
        /// Ends the library session. It is not called automatically anywhere in this class, so the
        /// caller has to call it.
        /// </summary>
        public void ExitLibProcedure()
        {
            ExitLibProc();
        }

        /// <summary>
        /// Encodes the command according to CALLAZA_Mng_FM.KodovanieBlocku and writes it one byte
        /// at a time. The first byte that returns a non-zero value of 511 or less stops the write
        /// with an exception listing the flags set in that value; the bytes before it have already
        /// been sent. A larger non-zero value is not decoded, and the loop keeps writing. The
        /// return value is the result of the last byte written, so it is 0 for an empty string.
        /// </summary>
        public int EasyPosWrites(string sInputString)
        {
            int iRetVal;
            iRetVal = 0;

            string sErrDesc;
            sErrDesc = "";
            string sLocMsg1;
            string sLocMsg2;
            // The singular wording is used when one flag is set, the plural when a second flag is
            // found.
            sLocMsg1 = "Vyskytla sa chyba";
            sLocMsg2 = "Vyskytli sa chyby";

            Byte[] b;

            string param_KodovaniBlocku;
            // The same setting also controls CALLAZA_m_ConvertString, so the bytes sent here and
            // the text in exported files are encoded the same way.
            param_KodovaniBlocku = CALLAZA_Mng_FM.KodovanieBlocku;

            // The byte encoding follows KodovanieBlocku. enc_852 encodes directly, enc_NO first
            // replaces the listed accented characters with plain ones, and anything else uses the
            // system ANSI code page.
            switch (param_KodovaniBlocku)
            {
                case CALLAZA_Mng_FM.enc_852:
                    b = System.Text.Encoding.GetEncoding(852).GetBytes(sInputString);
                    break;
                case CALLAZA_Mng_FM.enc_NO:
                    string diakritika;
                    string bezdiakritiky;
                    diakritika = "ľščťžýáíéňäôúďĽŠČŤŽÝÁÍÉŇÄÔÚĎüÜâÂůŮćĆëËőŐîÎźŹĺĹśŚöÖóÓěĚăĂżŻńŃŕŔűŰřŘ";
                    bezdiakritiky = "lsctzyaienaoudLSCTZYAIENAOUDuUaAuUcCeEoOiIzZlLsSoOoOeEaAzZnNrRuUrR";

                    string cisty_string;
                    cisty_string = "";

                    int idx;
                    idx = -1;

                    // Each character is looked up in diakritika, and its index picks the plain
                    // letter at the same position in bezdiakritiky. For example 'č' is at index 2
                    // and becomes 'c'. Characters not in the list pass through unchanged.
                    for (int j = 0; j <= sInputString.Length - 1; j++)
                    {
                        if ((idx = diakritika.IndexOf(sInputString[j])) > -1)
                            cisty_string += bezdiakritiky[idx].ToString();
                        else
                            cisty_string += sInputString[j].ToString();
                    }
                    // The text is encoded only after diacritics are stripped, so the listed
                    // accented letters never reach the encoder.
                    b = System.Text.Encoding.Default.GetBytes(cisty_string);
                    break;
                default:
                    b = System.Text.Encoding.Default.GetBytes(sInputString);
                    break;

            }


            // Each byte gets its own library call, so a failure part way through leaves a partial
            // command already sent to the device.
            foreach (Byte byParam in b)
            {
                iRetVal = EasyposWrite(byParam);
                if (iRetVal != 0)
                {
                    // The flags are read from the highest value down by subtraction. For example,
                    // 96 is 64 + 32 and gives "Vyskytli sa chyby - Nie je papier - Tlaciaren nie
                    // je ON LINE".
                    if (iRetVal <= 511)
                    {
                        int iBitValue;
                        iBitValue = iRetVal;
                        string sLocMsg;
                        sLocMsg = sLocMsg1;

                        sErrDesc = "";
                        // Subtracting each flag once it is matched leaves only the lower bits for
                        // the following checks. That is why the order from 256 down to 1 matters.
                        if (iBitValue - 256 >= 0)
                        {
                            iBitValue = iBitValue - 256;
                            sErrDesc = " - Tlaciaren je dlhodobo OFF LINE alebo BUSY";
                        }
                        if (iBitValue - 128 >= 0)
                        {
                            iBitValue = iBitValue - 128;
                            // Switching to the plural prefix at the second matched flag makes the
                            // prefix agree with the number of descriptions that follow.
                            if (sErrDesc != "") sLocMsg = sLocMsg2;
                            sErrDesc += " - Chyba zapisu na tlaciaren";
                        }
                        if (iBitValue - 64 >= 0)
                        {
                            iBitValue = iBitValue - 64;
                            if (sErrDesc != "") sLocMsg = sLocMsg2;
                            sErrDesc += " - Nie je papier";
                        }
                        if (iBitValue - 32 >= 0)
                        {
                            iBitValue = iBitValue - 32;
                            if (sErrDesc != "") sLocMsg = sLocMsg2;
                            sErrDesc += " - Tlaciaren nie je ON LINE";
                        }
                        if (iBitValue - 16 >= 0)
                        {
                            iBitValue = iBitValue - 16;
                            if (sErrDesc != "") sLocMsg = sLocMsg2;
                            sErrDesc += " - Modul neinicializovany;chyba komunikacie s modulom - ";
                        }
                        if (iBitValue - 8 >= 0)
                        {
                            iBitValue = iBitValue - 8;
                            if (sErrDesc != "") sLocMsg = sLocMsg2;
                            sErrDesc += " - Chyba pri citani z disku,nedostatok pristupovych prav";
                        }
                        if (iBitValue - 4 >= 0)
                        {
                            iBitValue = iBitValue - 4;
                            if (sErrDesc != "") sLocMsg = sLocMsg2;
                            sErrDesc += " - Neda sa zapisovat do kopie pasky";
                        }
                        if (iBitValue - 2 >= 0)
                        {
                            iBitValue = iBitValue - 2;
                            if (sErrDesc != "") sLocMsg = sLocMsg2;
                            sErrDesc += " - Nespravna postupnost prikazov";
                        }
                        if (iBitValue - 1 >= 0)
                        {
                            iBitValue = iBitValue - 1;
                            if (sErrDesc != "") sLocMsg = sLocMsg2;
                            sErrDesc += " - Nespravny tvar funkcie,syntakticka chyba";
                        }
                        // The prefix goes in front only after all flags are collected, because
                        // only then is it known whether one or several flags were set.
                        sErrDesc = sLocMsg + sErrDesc;

                        // The message carries only text; the numeric code is not kept in the
                        // exception.
                        throw new Exception(sErrDesc);
                    }
                }
            }

            // When every write returns 0 this is 0. When a value above 511 was returned, it is the
            // result of the final byte and not of the byte that failed.
            return iRetVal;
        }

        /// <summary>
        /// Collects one answer from the library. The terminating 13 is not included, and there is
        /// no timeout: the loop waits for as long as the library keeps returning other bytes.
        /// </summary>
        public string EasyPosReads()
        {
            string sRet;
            sRet = "";
            byte[] sChar = new byte[1];

            // The array expression is just the value 13, carriage return, which marks the end of
            // an answer.
            for (byte i = EasyposRead(); i != (new byte[] { 13 })[0]; i = EasyposRead())
            {
                sChar[0] = i;
                // Casting a byte to char gives the character with the same code (0 to 255). Bytes
                // above 127 are therefore not decoded with the code page used for writing.
                sRet += ((Char)sChar[0]).ToString();
            }
            return sRet;
        }

        #endregion

        #region externe metody

        /// <summary>
        /// Sends a V record carrying the amount and the caller's extra parameter text, with
        /// register reads before and after. The device command is split in two parts. The first
        /// holds the optional U1U9 prefix, the V record and, when there is no after-command, the
        /// cut and drawer records. The second holds the after-command followed by the cut and
        /// drawer records. Registers in htHodnotyPo are read between the two parts.
        /// </summary>
        public void VkladVyber(string callaza_a_sParameter, ref Hashtable callaza_a_htHodnotyPred, decimal callaza_a_dSuma, string a_sSparams, ref Hashtable callaza_a_htHodnotyPo, string callaza_a_sRetU1U9, bool callaza_a_bCut, string callaza_a_sAfterCommand)
        {
            string callaza_loc_sRetdoSub;
            string callaza_loc_sRetPost;
            string callaza_loc_sRetBefore;

            try
            {
                // decimal.ToString() uses the current culture, so the separator follows the
                // machine's settings; 12.5 can be written as "12,5". a_sSparams is appended as it
                // is and must carry its own leading ';'.
                callaza_loc_sRetdoSub = "\u001b" + ";V;" + callaza_a_dSuma.ToString() + a_sSparams + "\r";

                callaza_loc_sRetBefore = "";
                if (callaza_a_sRetU1U9 != "")
                {
                    callaza_loc_sRetBefore += callaza_a_sRetU1U9;
                }
                callaza_loc_sRetBefore += callaza_loc_sRetdoSub;

                // With no after-command, cutting and opening the drawer happen right after the V
                // record. With an after-command, they move behind it so the paper is cut only at
                // the very end.
                if (callaza_a_sAfterCommand == "")
                {
                    if (callaza_a_bCut)
                    {
                        if (CALLAZA_Mng_FM.BezRezaca == false)
                        {
                            callaza_loc_sRetBefore += "\u001b" + ";" + "CUT" + "\r";
                        }
                        callaza_loc_sRetBefore += "\u001b" + ";" + "BO" + "\r";
                        callaza_loc_sRetBefore += "\u001b" + ";" + "BOX" + "\r";
                    }
                }

                // Starts empty. It is sent only when an after-command exists, which is the
                // condition checked again before the second write.
                callaza_loc_sRetPost = "";
                if (callaza_a_sAfterCommand != "")
                {
                    callaza_loc_sRetPost += callaza_a_sAfterCommand;
                    if (callaza_a_bCut)
                    {
                        if (CALLAZA_Mng_FM.BezRezaca == false)
                        {
                            callaza_loc_sRetPost += "\u001b" + ";" + "CUT" + "\r";
                        }
                        callaza_loc_sRetPost += "\u001b" + ";" + "BO" + "\r";
                        callaza_loc_sRetPost += "\u001b" + ";" + "BOX" + "\r";
                    }
                }

                // This combined string goes only to the exported copy, where the IV reads appear
                // in the order they run against the device.
                string sAllCommands;
                sAllCommands = "";
                sAllCommands += CALLAZA_m_NaplnKlucePreCitanieFM(callaza_a_htHodnotyPred);
                sAllCommands += callaza_loc_sRetBefore;
                sAllCommands += CALLAZA_m_NaplnKlucePreCitanieFM(callaza_a_htHodnotyPo);
                sAllCommands += callaza_loc_sRetPost;

                if (CALLAZA_Mng_FM.ExportujEsc)
                {
                    string sTmp;
                    sTmp = CALLAZA_m_OdstranESCPridajLF(sAllCommands);
                    ExportujEscSekvenciuDoSuboru(sTmp, CALLAZA_Mng_FM.CestaKSuboru, callaza_a_sParameter);
                }

                // The register reads go through EasyPosWrites and EasyPosReads even when ZapisFM
                // is off, so they always talk to the device. Only the command itself depends on
                // ZapisFM.
                NacitajHodnotyZapisaneNaFM(ref callaza_a_htHodnotyPred);
                if (CALLAZA_Mng_FM.ZapisFM)
                {
                    EasyPosWrites(callaza_loc_sRetBefore);
                }

                // Reading the "after" registers before the after-command means the values reflect
                // the V record and not whatever the after-command changes.
                NacitajHodnotyZapisaneNaFM(ref callaza_a_htHodnotyPo);
                if (CALLAZA_Mng_FM.ZapisFM && callaza_loc_sRetPost != "")
                {
                    EasyPosWrites(callaza_loc_sRetPost);
                }
            }
            catch (Exception e)
            {
                throw e;
            }
        }


        /// <summary>
        /// Sends a KP record built from the first six items of alHodnoty. Fewer than six items
        /// throws an out-of-range exception, which is rethrown. Registers are read before and
        /// after, through separate IV round trips.
        /// </summary>
        public void KorekciaPlatidiel(string callaza_a_sParameter, ref Hashtable callaza_a_htHodnotyPred, ArrayList callaza_a_alHodnoty, ref Hashtable callaza_a_htHodnotyPo, string callaza_a_sRetU1U9, bool callaza_a_bCut)
        {
            string callaza_loc_sRetdoSub;

            try
            {

                // Each item becomes one ';'-separated field through ToString(), so decimals follow
                // the current culture's separator.
                callaza_loc_sRetdoSub = "\u001b" + ";" + "KP";
                callaza_loc_sRetdoSub += ";" + callaza_a_alHodnoty[0].ToString();
                callaza_loc_sRetdoSub += ";" + callaza_a_alHodnoty[1].ToString();
                callaza_loc_sRetdoSub += ";" + callaza_a_alHodnoty[2].ToString();
                callaza_loc_sRetdoSub += ";" + callaza_a_alHodnoty[3].ToString();
                callaza_loc_sRetdoSub += ";" + callaza_a_alHodnoty[4].ToString();
                callaza_loc_sRetdoSub += ";" + callaza_a_alHodnoty[5].ToString();
                callaza_loc_sRetdoSub += "\r";

                // Cut (only when a cutter is present) and the two drawer records follow the KP
                // record in the same write, so they run before the "after" registers are read.
                if (callaza_a_bCut)
                {
                    if (CALLAZA_Mng_FM.BezRezaca == false)
                    {
                        callaza_loc_sRetdoSub += "\u001b" + ";" + "CUT" + "\r";
                    }
                    callaza_loc_sRetdoSub += "\u001b" + ";" + "BO" + "\r";
                    callaza_loc_sRetdoSub += "\u001b" + ";" + "BOX" + "\r";
                }

                string sAllCommands;
                sAllCommands = "";
                // The U1U9 text, if any, is sent in the same write just before the KP record.
                if (callaza_a_sRetU1U9 != "")
                {
                    sAllCommands += callaza_a_sRetU1U9;
                }
                sAllCommands += callaza_loc_sRetdoSub;

                // Only the exported copy shows the IV reads around the command. On the device they
                // are separate writes and reads.
                if (CALLAZA_Mng_FM.ExportujEsc)
                {
                    string sCommands;
                    sCommands = "";
                    sCommands += CALLAZA_m_NaplnKlucePreCitanieFM(callaza_a_htHodnotyPred);
                    sCommands += sAllCommands;
                    sCommands += CALLAZA_m_NaplnKlucePreCitanieFM(callaza_a_htHodnotyPo);

                    string sTmp;
                    sTmp = CALLAZA_m_OdstranESCPridajLF(sCommands);
                    ExportujEscSekvenciuDoSuboru(sTmp, CALLAZA_Mng_FM.CestaKSuboru, callaza_a_sParameter);
                }

                // Reads the "before" registers even when ZapisFM is off, because the reads do not
                // depend on that flag.
                NacitajHodnotyZapisaneNaFM(ref callaza_a_htHodnotyPred);
                if (CALLAZA_Mng_FM.ZapisFM)
                {
                    EasyPosWrites(sAllCommands);
                }

                // Replaces the caller's "after" table with a new one holding the values read back.
                NacitajHodnotyZapisaneNaFM(ref callaza_a_htHodnotyPo);
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Sends only the two drawer records, BO and then BOX, with no register reads.
        /// </summary>
        public void OtvorSuplik(string callaza_a_sParameter)
        {
            string callaza_loc_sRetdoSub;
            try
            {
                callaza_loc_sRetdoSub = "";

                // Both records are always sent together; the cutter setting plays no part here.
                callaza_loc_sRetdoSub += "\u001b" + ";" + "BO" + "\r";
                callaza_loc_sRetdoSub += "\u001b" + ";" + "BOX" + "\r";

                string sAllCommands;
                sAllCommands = "";
                sAllCommands += callaza_loc_sRetdoSub;

                if (CALLAZA_Mng_FM.ExportujEsc)
                {
                    string sCommands;
                    sCommands = "";
                    sCommands += sAllCommands;

                    string sTmp;
                    sTmp = CALLAZA_m_OdstranESCPridajLF(sCommands);
                    ExportujEscSekvenciuDoSuboru(sTmp, CALLAZA_Mng_FM.CestaKSuboru, callaza_a_sParameter);
                }

                // With ZapisFM off, the method only exports, or does nothing when export is off
                // too.
                if (CALLAZA_Mng_FM.ZapisFM)
                {
                    EasyPosWrites(sAllCommands);
                }
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Shows two customer display lines. The texts are put in by placeholder replacement, so a
        /// text that itself contains "callaza_parameter2" would also be replaced.
        /// </summary>
        public void Display(string callaza_a_sParameter, string callaza_a_sText1, string callaza_a_sText2)
        {
            // Builds two DISPLAY records, one per display line, from a template with placeholders.
            string callaza_loc_sRetdoSub;
            try
            {

                // Placeholder names stand in for the texts until the Replace calls below.
                callaza_loc_sRetdoSub = "\u001b" + ";DISPLAY;1;callaza_parameter1" + "\r";
                callaza_loc_sRetdoSub += "\u001b" + ";DISPLAY;2;callaza_parameter2" + "\r";
                callaza_loc_sRetdoSub = callaza_loc_sRetdoSub.Replace("callaza_parameter1", callaza_a_sText1);
                callaza_loc_sRetdoSub = callaza_loc_sRetdoSub.Replace("callaza_parameter2", callaza_a_sText2);

                string sAllCommands;
                sAllCommands = "";
                // The one-argument CALLAZA_m_ConvertString strips diacritics whatever the encoding
                // setting, and EasyPosWrites then encodes the result again by KodovanieBlocku.
                sAllCommands += CALLAZA_m_ConvertString(callaza_loc_sRetdoSub);

                if (CALLAZA_Mng_FM.ExportujEsc)
                {
                    string sCommands;
                    sCommands = "";
                    sCommands += sAllCommands;

                    string sTmp;
                    sTmp = CALLAZA_m_OdstranESCPridajLF(sCommands);
                    ExportujEscSekvenciuDoSuboru(sTmp, CALLAZA_Mng_FM.CestaKSuboru, callaza_a_sParameter);
                }

                // The display text is written to the device only when ZapisFM is set; export works
                // independently of it.
                if (CALLAZA_Mng_FM.ZapisFM)
                {
                    EasyPosWrites(sAllCommands);
                }
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Prints caller text as a non-fiscal block. SN opens it, each item becomes a TN line, KN
        /// closes it, and then come CUT (only with a cutter), BO and BOX. An empty list sends and
        /// exports nothing.
        /// </summary>
        public void TlacText(string callaza_a_sParameter, ArrayList callaza_a_alHodnoty)
        {
            string callaza_loc_sRetdoSub;
            try
            {
                // Template for one text line; the placeholder is replaced by each item in turn.
                callaza_loc_sRetdoSub = "\u001b" + ";T;callaza_parameter" + "\r";

                string callaza_loc_sRet;
                callaza_loc_sRet = "";

                int i;
                string sLocString;
                // With zero items the method returns without writing or exporting anything.
                if (callaza_a_alHodnoty.Count > 0)
                {
                    for (i = 0; i < callaza_a_alHodnoty.Count; i++)
                    {
                        sLocString = callaza_a_alHodnoty[i].ToString();
                        // An item starting with "%%%" is a raw command rather than text to print.
                        if (sLocString.StartsWith("%%%"))
                        {
                            // Replace changes every "%%%" in the item, not only the leading one.
                            // For example "%%%LOGO;1" becomes ESC ";LOGO;1" plus CR.
                            sLocString = sLocString.Replace("%%%", "\u001b" + ";");
                            sLocString += "\r";
                            callaza_loc_sRet += sLocString;
                        }
                        else
                        {
                            // Item text is inserted as it is; a ';' or CR inside it becomes part
                            // of the command.
                            callaza_loc_sRet += callaza_loc_sRetdoSub.Replace("callaza_parameter", sLocString);
                        }
                    }

                    // All T records, including raw "%%%T;" items, become TN. For example
                    // "%%%T;abc" is finally sent as ESC ";TN;abc".
                    callaza_loc_sRet = callaza_loc_sRet.Replace("\u001b" + ";T;", "\u001b" + ";TN;");

                    // SN and KN wrap the lines after the T-to-TN replacement, so they are not
                    // affected by it.
                    callaza_loc_sRet = "\u001b" + ";SN" + "\r" + callaza_loc_sRet + "\u001b" + ";" + "KN" + "\r";
                    if (CALLAZA_Mng_FM.BezRezaca == false)
                    {
                        callaza_loc_sRet += "\u001b" + ";" + "CUT" + "\r";
                    }
                    callaza_loc_sRet += "\u001b" + ";" + "BO" + "\r";
                    callaza_loc_sRet += "\u001b" + ";" + "BOX" + "\r";

                    if (CALLAZA_Mng_FM.ExportujEsc)
                    {
                        string sCommands;
                        sCommands = "";
                        sCommands += callaza_loc_sRet;

                        string sTmp;
                        sTmp = CALLAZA_m_OdstranESCPridajLF(sCommands);
                        ExportujEscSekvenciuDoSuboru(sTmp, CALLAZA_Mng_FM.CestaKSuboru, callaza_a_sParameter);
                    }

                    if (CALLAZA_Mng_FM.ZapisFM)
                    {
                        EasyPosWrites(callaza_loc_sRet);
                    }
                }
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Sends STTEST with 1 or 0, then reads the "after" registers through separate IV round
        /// trips. Those reads run even when ZapisFM is off.
        /// </summary>
        public void NastavTestRezim(bool callaza_a_bTest, string callaza_a_sParameter, ref Hashtable callaza_a_htHodnotyPo)
        {
            string callaza_loc_sRetdoSub;
            try
            {
                // The flag goes out as a single digit, 1 for true and 0 for false.
                callaza_loc_sRetdoSub = "\u001b" + ";STTEST;" + (callaza_a_bTest ? "1" : "0") + "\r";

                string sAllCommands;
                sAllCommands = "";
                sAllCommands += callaza_loc_sRetdoSub;

                //Export ESC sekvencii do suboru 
                if (CALLAZA_Mng_FM.ExportujEsc == true)
                {
                    string sCommands;
                    sCommands = "";
                    sCommands += sAllCommands;
                    // The IV lines are in the exported copy only; on the device the reads follow
                    // as their own writes.
                    sCommands += CALLAZA_m_NaplnKlucePreCitanieFM(callaza_a_htHodnotyPo);

                    string sTmp;
                    sTmp = CALLAZA_m_OdstranESCPridajLF(sCommands);
                    ExportujEscSekvenciuDoSuboru(sTmp, CALLAZA_Mng_FM.CestaKSuboru, callaza_a_sParameter);
                }

                //Posielanie ESC sekvencii do FM modulu
                if (CALLAZA_Mng_FM.ZapisFM == true)
                {
                    EasyPosWrites(sAllCommands);
                }

                // Replaces the caller's table with the values just read, in a new Hashtable.
                NacitajHodnotyZapisaneNaFM(ref callaza_a_htHodnotyPo);
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Sets the module clock to the local time and returns true only when the time read back
        /// matches the sent one to the minute. Any exception gives false, including a failed write,
        /// a failed read, or an answer shorter than 16 characters.
        /// </summary>
        public bool NastavCas(string callaza_a_sHeslo, string callaza_a_sParameter)
        {
            bool blnRetVal;
            blnRetVal = false;

            try
            {

                string callaza_loc_sCAS;
                // The invariant format gives hours, minutes and seconds, then day, month and a
                // four-digit year, all zero-padded and separated by ';'. For example 9:05:07
                // starts the string as "09;05;07".
                callaza_loc_sCAS = System.DateTime.Now.ToString("HH;mm;ss;dd;MM;yyyy", DateTimeFormatInfo.InvariantInfo);

                string callaza_loc_sRetdoSub;
                // The password is placed in the record without any change, between the command
                // name and the time fields.
                callaza_loc_sRetdoSub = "\u001b" + ";STDATETIME;" + callaza_a_sHeslo + ";" + callaza_loc_sCAS + "\r";

                //hashtable pre cas modulu
                Hashtable clsPlatidla = new Hashtable();
                // A private table with the single clock key, so the read-back does not touch the
                // caller's data.
                clsPlatidla.Add(GetValue.CasModulu, "");
                int iCount = clsPlatidla.Count;

                string sAllCommands;
                sAllCommands = "";
                sAllCommands += callaza_loc_sRetdoSub;

                //Export ESC sekvencii do suboru 
                if (CALLAZA_Mng_FM.ExportujEsc == true)
                {
                    string sCommands;
                    sCommands = "";
                    sCommands += sAllCommands;
                    sCommands += CALLAZA_m_NaplnKlucePreCitanieFM(clsPlatidla);

                    string sTmp;
                    sTmp = CALLAZA_m_OdstranESCPridajLF(sCommands);
                    ExportujEscSekvenciuDoSuboru(sTmp, CALLAZA_Mng_FM.CestaKSuboru, callaza_a_sParameter);
                }

                //Posielanie ESC sekvencii do FM modulu
                if (CALLAZA_Mng_FM.ZapisFM == true)
                {
                    EasyPosWrites(sAllCommands);
                }

                // Reads the clock register after the set command, so the value reflects the new
                // time.
                NacitajHodnotyZapisaneNaFM(ref clsPlatidla);

                // The read rebuilds the table with one entry per key asked for, so this check
                // passes whenever the read did not throw.
                if (clsPlatidla.Count == iCount)
                {
                    string sHodnota;
                    sHodnota = clsPlatidla[GetValue.CasModulu].ToString();
                    string[] arrCas;
                    arrCas = callaza_loc_sCAS.Split(';');
                    string sCas;
                    // Rebuilds the sent time as "dd.MM.yyyy HH:mm:ss". Comparing the first 16
                    // characters, "dd.MM.yyyy HH:mm", ignores seconds, so a minute boundary
                    // crossed between setting and reading gives false.
                    sCas = arrCas[3] + "." + arrCas[4] + "." + arrCas[5] + " " + arrCas[0] + ":" + arrCas[1] + ":" + arrCas[2];
                    blnRetVal = (sHodnota.Substring(0, 16) == sCas.Substring(0, 16));
                }
            }
            catch
            {
                //Pri pokuse o neuspech chytame Exception a funkcia vrati false;
            }
            return blnRetVal;
        }

        /// <summary>
        /// Asks the module to resend unsent messages. Registers are read before and after, and the
        /// command is written to the device once, between the two reads.
        /// </summary>
        public void SendUnsent(string a_sParameter, ref Hashtable a_htHodnotyPred, ref Hashtable a_htHodnotyPo)
        {
            try
            {
                string callaza_loc_sRetdoSub;
                // A single record with no parameters.
                callaza_loc_sRetdoSub = "\u001b" + ";SENDUNSEND" + "\r";

                string sAllCommands;
                sAllCommands = "";
                // The exported copy lists the "before" reads, the command and the "after" reads in
                // the order they run on the device.
                sAllCommands += CALLAZA_m_NaplnKlucePreCitanieFM(a_htHodnotyPred);
                sAllCommands += callaza_loc_sRetdoSub;
                sAllCommands += CALLAZA_m_NaplnKlucePreCitanieFM(a_htHodnotyPo);

                if (CALLAZA_Mng_FM.ExportujEsc)
                {
                    string sTmp;
                    sTmp = CALLAZA_m_OdstranESCPridajLF(sAllCommands);
                    ExportujEscSekvenciuDoSuboru(sTmp, CALLAZA_Mng_FM.CestaKSuboru, a_sParameter);
                }

                NacitajHodnotyZapisaneNaFM(ref a_htHodnotyPred);
                if (CALLAZA_Mng_FM.ZapisFM)
                {
                    // Only the command is written here; the IV reads on either side are separate
                    // round trips.
                    EasyPosWrites(callaza_loc_sRetdoSub);
                }

                NacitajHodnotyZapisaneNaFM(ref a_htHodnotyPo);
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Sends the single C record with no register reads.
        /// </summary>
        public void TlacPoslednyParagonFM(string callaza_a_sParameter)
        {
            string callaza_loc_sRetdoSub;
            try
            {
                // The record has no parameters; the whole request is this one line.
                callaza_loc_sRetdoSub = "\u001b" + ";C" + "\r";

                string sAllCommands;
                sAllCommands = "";
                sAllCommands += callaza_loc_sRetdoSub;

                if (CALLAZA_Mng_FM.ExportujEsc)
                {
                    string sCommands;
                    sCommands = "";
                    sCommands += sAllCommands;

                    string sTmp;
                    sTmp = CALLAZA_m_OdstranESCPridajLF(sCommands);
                    ExportujEscSekvenciuDoSuboru(sTmp, CALLAZA_Mng_FM.CestaKSuboru, callaza_a_sParameter);
                }

                if (CALLAZA_Mng_FM.ZapisFM)
                {
                    EasyPosWrites(sAllCommands);
                }
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Sends READSD with a date string and the name of the file to create, and reads nothing
        /// back.
        /// </summary>
        public void VytvorKopiuKP(string callaza_a_sParameter, string callaza_a_sYYYYMMDD)
        {
            string callaza_loc_sRetdoSub;

            try
            {
                string cestaLog;
                cestaLog = "";
                // When the fixed directory on drive C exists, its path goes in front of the file
                // name. Otherwise the bare name is sent and the module resolves it.
                if (System.IO.Directory.Exists("C:\\EasyPos"))
                {
                    cestaLog = "C:\\EasyPos\\";
                }
                // The file name is the given YYYYMMDD string followed by "SD.TX", so each date
                // gets its own file.
                callaza_loc_sRetdoSub = "\u001b" + ";" + "READSD" + ";" + callaza_a_sYYYYMMDD + ";" + cestaLog + callaza_a_sYYYYMMDD + "SD.TX" + "\r";

                string sAllCommands;
                sAllCommands = "";
                sAllCommands += callaza_loc_sRetdoSub;

                if (CALLAZA_Mng_FM.ExportujEsc)
                {
                    string sCommands;
                    sCommands = "";
                    sCommands += sAllCommands;

                    string sTmp;
                    sTmp = CALLAZA_m_OdstranESCPridajLF(sCommands);
                    ExportujEscSekvenciuDoSuboru(sTmp, CALLAZA_Mng_FM.CestaKSuboru, callaza_a_sParameter);
                }

                if (CALLAZA_Mng_FM.ZapisFM)
                {
                    EasyPosWrites(sAllCommands);
                }
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Sends CDI with the caller's value, followed by CUT when a cutter is present. Unlike most
        /// other print commands, no drawer records are added.
        /// </summary>
        public void KopiaDU(string callaza_a_sParameter, string callaza_a_sValue)
        {
            string callaza_loc_sRetdoSub;

            try
            {
                // The value is inserted unchanged as the only field of the record.
                callaza_loc_sRetdoSub = "\u001b" + ";" + "CDI" + ";" + callaza_a_sValue + "\r";

                string callaza_loc_sRet;
                callaza_loc_sRet = "";

                callaza_loc_sRet += callaza_loc_sRetdoSub;
                // Only the cut depends on the settings here; there is no BO/BOX pair.
                if (CALLAZA_Mng_FM.BezRezaca == false)
                {
                    callaza_loc_sRet += "\u001b" + ";" + "CUT" + "\r";
                }

                string sAllCommands;
                sAllCommands = "";
                sAllCommands += callaza_loc_sRet;

                if (CALLAZA_Mng_FM.ExportujEsc)
                {
                    string sCommands;
                    sCommands = "";
                    sCommands += sAllCommands;

                    string sTmp;
                    sTmp = CALLAZA_m_OdstranESCPridajLF(sCommands);
                    ExportujEscSekvenciuDoSuboru(sTmp, CALLAZA_Mng_FM.CestaKSuboru, callaza_a_sParameter);
                }

                if (CALLAZA_Mng_FM.ZapisFM)
                {
                    EasyPosWrites(sAllCommands);
                }
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Builds one receipt from the DataTable and sends it. SKRE sends a single record from the
        /// first row closed with KF. Otherwise an S-mode opening, optional logo, column header,
        /// item and text lines and a K close are built. Registers in htHodnotyFM are read after the
        /// document. Cut and drawer records end the document, or follow the after-command when one
        /// is given. Each item record is also appended to a_sLogFile when that path is not empty.
        /// </summary>
        public void TlacParagonFM(DataTable HodnotyPreTlac, string mod, string callaza_a_sParameter, ArrayList callaza_a_sKodFiskalu, string[] callaza_a_sCashCard, string callaza_a_sHeaderFooter, ref Hashtable callaza_a_htHodnotyFM, Hashtable callaza_a_htSercisSarze, bool callaza_a_bJCD, bool callaza_a_bSKRE, string callaza_a_sAfterCommand, string a_sLogFile)
        {
            string callaza_loc_sRetdoSub;
            string callaza_loc_sRetAll;
            string callaza_loc_sRetDoc;
            string callaza_loc_sRetIn;
            string callaza_loc_sMod;
            string callaza_loc_sKodFM;
            int iRiadok = 0;


            // Sits outside the try, so an empty mod, which makes Substring throw, escapes
            // directly.
            callaza_loc_sMod = VratEscSeqPreMod(mod);

            try
            {
                string callaza_loc_sRetAfter;
                // Drawer records, appended at the end only when SuplikPredDokladom is false.
                callaza_loc_sRetAfter = "\u001b" + ";BO" + "\r" + "\u001b" + ";BOX" + "\r";

                callaza_loc_sRetAll = "";
                callaza_loc_sRetDoc = "";
                // The caller's header/footer text comes first, before the opening record, and is
                // sent as it is.
                callaza_loc_sRetAll += callaza_a_sHeaderFooter;

                //Prvy riadok nie je popis sluzby
                if (callaza_a_bSKRE)
                {
                    // Only row 0 is used in this branch, so the table must have at least one row,
                    // or Rows[0] throws.
                    DataRow drTemp = null;
                    drTemp = HodnotyPreTlac.Rows[0];
                    // The first row must have the columns kodfm, jc, text and ft; a missing column
                    // throws.
                    callaza_loc_sKodFM = drTemp["kodfm"].ToString();

                    callaza_loc_sRetdoSub = "\u001b" + ";" + callaza_loc_sKodFM;
                    callaza_loc_sRetdoSub += ";" + drTemp["jc"].ToString();
                    callaza_loc_sRetdoSub += ";" + drTemp["text"].ToString();
                    callaza_loc_sRetdoSub += "\r";
                    // ft is appended raw after the CR, so it must already consist of complete ESC
                    // records if it is not empty.
                    callaza_loc_sRetdoSub += drTemp["ft"].ToString();
                    // m_Log returns at once when the path is empty, so logging is optional.
                    m_Log(a_sLogFile, callaza_loc_sRetdoSub);

                    callaza_loc_sRetAll += callaza_loc_sRetdoSub;
                    iRiadok += 1;

                    // The logo record follows the first record in this branch and precedes KF.
                    if (CALLAZA_Mng_FM.TlacLogo == true)
                    {
                        callaza_loc_sRetAll += "\u001b" + ";LOGO;1" + "\r";
                    }

                    // KF takes six fields from callaza_a_sCashCard, so the array needs at least
                    // six elements.
                    callaza_loc_sRetAll = callaza_loc_sRetAll + "\u001b" + ";KF;" + callaza_a_sCashCard[0] + ";" + callaza_a_sCashCard[1] + ";" + callaza_a_sCashCard[2] + ";" + callaza_a_sCashCard[3] + ";" + callaza_a_sCashCard[4] + ";" + callaza_a_sCashCard[5] + "\r";
                }
                else
                {
                    // Example: mod "B;ND=TRUE" becomes the record "S;1;ND=TRUE".
                    callaza_loc_sRetAll = callaza_loc_sRetAll + "\u001b" + ";" + callaza_loc_sMod + "\r";

                    if (CALLAZA_Mng_FM.TlacLogo == true)
                    {
                        callaza_loc_sRetAll += "\u001b" + ";LOGO;1" + "\r";
                    }

                    // SKRE is false in this branch, so the header always uses the quantity and
                    // price layout. ND=TRUE is searched in the original mod, case-sensitive, so
                    // "nd=true" still prints the header.
                    callaza_loc_sRetAll += m_SetDocLineHeader(callaza_a_bSKRE, mod.IndexOf(";ND=TRUE") > 0);
                    //Vystavba tela dokladu
                    foreach (DataRow drTemp in HodnotyPreTlac.Rows)
                    {
                        //Vypisovanie povinnych - vlastnych textov,
                        if (drTemp["ln"].ToString().IndexOf("R1") > -1 && HodnotyPreTlac.Columns.Contains("BeforeLineText") && drTemp["BeforeLineText"].ToString() != "")
                        {
                            // Text placed before a line is emitted only for rows whose ln contains
                            // "R1". The column is optional and checked before it is read.
                            callaza_loc_sRetAll += drTemp["BeforeLineText"].ToString();
                        }

                        // A row whose jc is the string "0" is printed as two plain T lines and not
                        // as an item record.
                        if (drTemp["jc"].ToString() == "0")   //Text
                        {
                            callaza_loc_sRetAll += CALLAZA_m_VratTextRiadokPreFM(drTemp, ref iRiadok);
                        }
                        else       //predavany riadok
                        {
                            // kodfm names the record that is sent for this row.
                            callaza_loc_sKodFM = drTemp["kodfm"].ToString();
                            // Len pri tlaci lubonstkeho dokladu vas vynechat LL
                            callaza_loc_sKodFM = (callaza_loc_sKodFM == "LL" ? "L" : callaza_loc_sKodFM);
                            // The record code comes from the row; the fields are appended after
                            // it.
                            callaza_loc_sRetdoSub = "\u001b" + ";" + callaza_loc_sKodFM;
                            // Fields come in the table's column order, so reordering DataTable
                            // columns changes the record that is sent.
                            callaza_loc_sRetdoSub += CALLAZA_m_VratRiadokPreFM(CALLAZA_Mng_FM.SadzbyDPH, drTemp, false, callaza_a_bJCD);
                            callaza_loc_sRetdoSub += "\r";
                            m_Log(a_sLogFile, callaza_loc_sRetdoSub);

                            callaza_loc_sRetAll += callaza_loc_sRetdoSub;
                            iRiadok += 1;
                        }

                        //Vypisovanie povinnych - vlastnych textov, len pre polozky 
                        if (drTemp["ln"].ToString().IndexOf("R1") > -1)
                        {
                            // Free text is added only when TlacFreeText is on and ft is not empty,
                            // in 38-character T lines.
                            callaza_loc_sRetAll += CALLAZA_m_VratFreeTextPreFM(drTemp["ft"].ToString());
                            string sLine;
                            // Removing "R1" gives the line key for the serial/batch lookup; for
                            // example "12R1" becomes "12".
                            sLine = drTemp["ln"].ToString().Replace("R1", "");

                            // Serial and batch lines are printed only for rows whose key is
                            // present in the table.
                            if (callaza_a_htSercisSarze.ContainsKey(sLine))
                            {
                                callaza_loc_sRetAll += CALLAZA_m_VratSercisSarzePreFM(callaza_a_htSercisSarze[sLine].ToString());
                            }

                            //Vypisovanie povinnych - vlastnych textov 
                            if (HodnotyPreTlac.Columns.Contains("LineText") && drTemp["LineText"].ToString() != "")
                            {
                                // Per-line custom text is appended raw after the free-text and
                                // serial lines.
                                callaza_loc_sRetAll += drTemp["LineText"].ToString();
                            }
                        }
                    }

                    // K closes the receipt with the same six fields as KF.
                    callaza_loc_sRetAll = callaza_loc_sRetAll + "\u001b" + ";K;" + callaza_a_sCashCard[0] + ";" + callaza_a_sCashCard[1] + ";" + callaza_a_sCashCard[2] + ";" + callaza_a_sCashCard[3] + ";" + callaza_a_sCashCard[4] + ";" + callaza_a_sCashCard[5] + "\r";
                }

                // This assignment marks where the IV reads begin; the device part is fixed only
                // after the end-of-receipt commands.
                callaza_loc_sRetDoc = callaza_loc_sRetAll;
                // The IV reads follow K in the exported copy only; on the device the registers
                // are read by separate round trips below.
                string callaza_loc_sCitanie = CALLAZA_m_NaplnKlucePreCitanieFM(callaza_a_htHodnotyFM);
                // Appending the IV block here marks its exact span, which the Remove below takes
                // out again for the device copy.
                callaza_loc_sRetAll += callaza_loc_sCitanie;

                // With no after-command, cutting and the drawer end the document itself.
                if (callaza_a_sAfterCommand == "")
                {
                    if (CALLAZA_Mng_FM.BezRezaca == false)
                    {
                        callaza_loc_sRetAll += "\u001b" + ";CUT" + "\r";
                    }
                    if (CALLAZA_Mng_FM.SuplikPredDokladom == false)
                    {
                        callaza_loc_sRetAll += callaza_loc_sRetAfter;
                    }
                }
                // Cuts the IV block back out: it starts where the document ended and is as long as
                // sCitanie. For example, with a 200-character document and a 30-character block,
                // characters 200 to 229 go and the cut and drawer tail stays.
                callaza_loc_sRetDoc = callaza_loc_sRetAll.Remove(callaza_loc_sRetDoc.Length, callaza_loc_sCitanie.Length);

                string callaza_loc_sRetPost;
                callaza_loc_sRetPost = "";

                // With an after-command, cutting and the drawer move behind it, so they happen
                // after the registers are read.
                if (callaza_a_sAfterCommand != "")
                {
                    callaza_loc_sRetPost = callaza_a_sAfterCommand;
                    if (CALLAZA_Mng_FM.BezRezaca == false)
                    {
                        callaza_loc_sRetPost += "\u001b" + ";CUT" + "\r";
                    }
                    if (CALLAZA_Mng_FM.SuplikPredDokladom == false)
                    {
                        callaza_loc_sRetPost += callaza_loc_sRetAfter;
                    }
                    // Added to the combined string only for the exported copy; on the device it is
                    // sent as a separate write.
                    callaza_loc_sRetAll += callaza_loc_sRetPost;
                }

                if (CALLAZA_Mng_FM.ExportujEsc)
                {
                    callaza_loc_sRetIn = CALLAZA_m_OdstranESCPridajLF(callaza_loc_sRetAll);
                    ExportujEscSekvenciuDoSuboru(callaza_loc_sRetIn, CALLAZA_Mng_FM.CestaKSuboru, callaza_a_sParameter);
                }

                if (CALLAZA_Mng_FM.ZapisFM)
                {
                    // The document is written before the registers are read, and the
                    // after-command only once they have been read.
                    EasyPosWrites(callaza_loc_sRetDoc);
                    // Replaces the caller's table only when every read succeeds. If a read throws,
                    // the table keeps its input and the after-command is not sent.
                    NacitajHodnotyZapisaneNaFM(ref callaza_a_htHodnotyFM);

                    if (callaza_loc_sRetPost != "")
                    {
                        EasyPosWrites(callaza_loc_sRetPost);
                    }
                }
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Builds and sends the document exactly as TlacParagonFM does, with two differences: it
        /// writes no log lines, and there is no try block, so exceptions reach the caller directly.
        /// </summary>
        public void StornoParagonuFM(DataTable HodnotyPreTlac, string mod, string callaza_a_sParameter, ArrayList callaza_a_sKodFiskalu, string[] callaza_a_sCashCard, string callaza_a_sHeaderFooter, ref Hashtable callaza_a_htHodnotyFM, Hashtable callaza_a_htSercisSarze, bool callaza_a_bJCD, bool callaza_a_bSKRE, string callaza_a_sAfterCommand)
        {
            string callaza_loc_sRetdoSub;
            string callaza_loc_sRetAll;
            string callaza_loc_sRetDoc;
            string callaza_loc_sRetIn;
            string callaza_loc_sMod;
            string callaza_loc_sKodFM;
            // An empty mod throws here, before any output is built.
            callaza_loc_sMod = VratEscSeqPreMod(mod);
            int iRiadok = 0;

            string callaza_loc_sRetAfter;
            callaza_loc_sRetAfter = "\u001b" + ";BO" + "\r" + "\u001b" + ";BOX" + "\r";

            callaza_loc_sRetAll = "";
            callaza_loc_sRetDoc = "";
            callaza_loc_sRetAll += callaza_a_sHeaderFooter;

            //Prvy riadok nie je popis sluzby
            if (callaza_a_bSKRE)
            {
                // Row 0 supplies the only record in this branch, so the table must not be empty.
                DataRow drTemp = null;
                drTemp = HodnotyPreTlac.Rows[0];
                callaza_loc_sKodFM = drTemp["kodfm"].ToString();


                callaza_loc_sRetdoSub = "\u001b" + ";" + callaza_loc_sKodFM;
                callaza_loc_sRetdoSub += ";" + drTemp["jc"].ToString();
                callaza_loc_sRetdoSub += ";" + drTemp["text"].ToString();
                callaza_loc_sRetdoSub += "\r";
                callaza_loc_sRetdoSub += drTemp["ft"].ToString();
                callaza_loc_sRetAll += callaza_loc_sRetdoSub;
                iRiadok += 1;

                if (CALLAZA_Mng_FM.TlacLogo == true)
                {
                    callaza_loc_sRetAll += "\u001b" + ";LOGO;1" + "\r";
                }

                callaza_loc_sRetAll = callaza_loc_sRetAll + "\u001b" + ";KF;" + callaza_a_sCashCard[0] + ";" + callaza_a_sCashCard[1] + ";" + callaza_a_sCashCard[2] + ";" + callaza_a_sCashCard[3] + ";" + callaza_a_sCashCard[4] + ";" + callaza_a_sCashCard[5] + "\r";
            }
            else
            {
                callaza_loc_sRetAll = callaza_loc_sRetAll + "\u001b" + ";" + callaza_loc_sMod + "\r";

                if (CALLAZA_Mng_FM.TlacLogo == true)
                {
                    callaza_loc_sRetAll += "\u001b" + ";LOGO;1" + "\r";
                }



                callaza_loc_sRetAll += m_SetDocLineHeader(callaza_a_bSKRE, mod.IndexOf(";ND=TRUE") > 0);

                //Vystavba tela dokladu
                foreach (DataRow drTemp in HodnotyPreTlac.Rows)
                {
                    //Vypisovanie povinnych - vlastnych textov,
                    if (drTemp["ln"].ToString().IndexOf("R1") > -1 && HodnotyPreTlac.Columns.Contains("BeforeLineText") && drTemp["BeforeLineText"].ToString() != "")
                    {
                        callaza_loc_sRetAll += drTemp["BeforeLineText"].ToString();
                    }

                    if (drTemp["jc"].ToString() == "0")   //Text
                    {
                        callaza_loc_sRetAll += CALLAZA_m_VratTextRiadokPreFM(drTemp, ref iRiadok);
                    }
                    else  //predavany riadok
                    {
                        callaza_loc_sKodFM = drTemp["kodfm"].ToString();
                        // Len pri tlaci lubonstkeho dokladu vas vynechat LL
                        callaza_loc_sKodFM = (callaza_loc_sKodFM == "LL" ? "L" : callaza_loc_sKodFM);
                        callaza_loc_sRetdoSub = "\u001b" + ";" + callaza_loc_sKodFM;
                        callaza_loc_sRetdoSub += CALLAZA_m_VratRiadokPreFM(CALLAZA_Mng_FM.SadzbyDPH, drTemp, false, callaza_a_bJCD);
                        callaza_loc_sRetdoSub += "\r";

                        callaza_loc_sRetAll += callaza_loc_sRetdoSub;
                        iRiadok += 1;
                    }

                    //Vypisovanie povinnych - vlastnych textov, len pre polozky 
                    if (drTemp["ln"].ToString().IndexOf("R1") > -1)
                    {
                        callaza_loc_sRetAll += CALLAZA_m_VratFreeTextPreFM(drTemp["ft"].ToString());
                        string sLine;
                        sLine = drTemp["ln"].ToString().Replace("R1", "");

                        if (callaza_a_htSercisSarze.ContainsKey(sLine))
                        {
                            callaza_loc_sRetAll += CALLAZA_m_VratSercisSarzePreFM(callaza_a_htSercisSarze[sLine].ToString());
                        }

                        //Vypisovanie povinnych - vlastnych textov 
                        if (HodnotyPreTlac.Columns.Contains("LineText") && drTemp["LineText"].ToString() != "")
                        {
                            callaza_loc_sRetAll += drTemp["LineText"].ToString();
                        }
                    }
                }

                callaza_loc_sRetAll = callaza_loc_sRetAll + "\u001b" + ";K;" + callaza_a_sCashCard[0] + ";" + callaza_a_sCashCard[1] + ";" + callaza_a_sCashCard[2] + ";" + callaza_a_sCashCard[3] + ";" + callaza_a_sCashCard[4] + ";" + callaza_a_sCashCard[5] + "\r";
            }

            // Marks the end of the document before the IV block is appended for export.
            callaza_loc_sRetDoc = callaza_loc_sRetAll;
            string callaza_loc_sCitanie = CALLAZA_m_NaplnKlucePreCitanieFM(callaza_a_htHodnotyFM);
            callaza_loc_sRetAll += callaza_loc_sCitanie;

            if (callaza_a_sAfterCommand == "")
            {
                if (CALLAZA_Mng_FM.BezRezaca == false)
                {
                    callaza_loc_sRetAll += "\u001b" + ";CUT" + "\r";
                }
                if (CALLAZA_Mng_FM.SuplikPredDokladom == false)
                {
                    callaza_loc_sRetAll += callaza_loc_sRetAfter;
                }
            }
            // Same span arithmetic as in TlacParagonFM: the device copy is the document plus the
            // cut and drawer tail, without the IV lines.
            callaza_loc_sRetDoc = callaza_loc_sRetAll.Remove(callaza_loc_sRetDoc.Length, callaza_loc_sCitanie.Length);

            string callaza_loc_sRetPost;
            callaza_loc_sRetPost = "";

            if (callaza_a_sAfterCommand != "")
            {
                callaza_loc_sRetPost = callaza_a_sAfterCommand;
                if (CALLAZA_Mng_FM.BezRezaca == false)
                {
                    callaza_loc_sRetPost += "\u001b" + ";CUT" + "\r";
                }
                if (CALLAZA_Mng_FM.SuplikPredDokladom == false)
                {
                    callaza_loc_sRetPost += callaza_loc_sRetAfter;
                }
                callaza_loc_sRetAll += callaza_loc_sRetPost;
            }

            if (CALLAZA_Mng_FM.ExportujEsc)
            {
                callaza_loc_sRetIn = CALLAZA_m_OdstranESCPridajLF(callaza_loc_sRetAll);
                ExportujEscSekvenciuDoSuboru(callaza_loc_sRetIn, CALLAZA_Mng_FM.CestaKSuboru, callaza_a_sParameter);
            }

            // The order is the document, then the register reads, then the after-command, so the
            // reads see the state right after the document.
            if (CALLAZA_Mng_FM.ZapisFM)
            {
                EasyPosWrites(callaza_loc_sRetDoc);
                NacitajHodnotyZapisaneNaFM(ref callaza_a_htHodnotyFM);

                if (callaza_loc_sRetPost != "")
                {
                    EasyPosWrites(callaza_loc_sRetPost);
                }
            }

        }

        /// <summary>
        /// Wraps the caller's command in one ESC record and sends it as it is. Nothing is read
        /// back.
        /// </summary>
        public void KopiaParagonFM(string callaza_a_sParameter, string callaza_a_sCommand)
        {
            string callaza_loc_sRetAll;
            string callaza_loc_sRetIn;
            callaza_loc_sRetAll = "";
            callaza_loc_sRetIn = "";

            // The command text must be complete, fields included; only the ESC prefix and CR are
            // added.
            callaza_loc_sRetAll = callaza_loc_sRetAll + "\u001b" + ";" + callaza_a_sCommand + "\r";

            if (CALLAZA_Mng_FM.ExportujEsc)
            {
                callaza_loc_sRetIn = CALLAZA_m_OdstranESCPridajLF(callaza_loc_sRetAll);
                ExportujEscSekvenciuDoSuboru(callaza_loc_sRetIn, CALLAZA_Mng_FM.CestaKSuboru, callaza_a_sParameter);
            }

            if (CALLAZA_Mng_FM.ZapisFM)
            {
                EasyPosWrites(callaza_loc_sRetAll);
            }
        }

        /// <summary>
        /// Sends a closing-report command followed by CUT (with a cutter), BO and BOX. On the
        /// device, registers are read before, then the U1U9 text and command are written, then
        /// there is a five-second pause, then registers are read after.
        /// </summary>
        public void TlacUzavierkaFM(string callaza_a_sParameter, string callaza_a_sCommand, ref Hashtable callaza_a_htHodnotyPred, ref Hashtable callaza_a_htHodnotyPo, string callaza_a_sRetU1U9)
        {
            string callaza_loc_sRetdoSub;
            // The caller's command is placed in the record as it is.
            callaza_loc_sRetdoSub = "\u001b" + ";" + callaza_a_sCommand + "\r";

            if (CALLAZA_Mng_FM.BezRezaca == false)
            {
                callaza_loc_sRetdoSub += "\u001b" + ";CUT" + "\r";
            }
            callaza_loc_sRetdoSub += "\u001b" + ";BO" + "\r";
            callaza_loc_sRetdoSub += "\u001b" + ";BOX" + "\r";

            string callaza_loc_sRetAll;
            callaza_loc_sRetAll = "";

            string callaza_loc_sRetIn;
            callaza_loc_sRetIn = "";

            try
            {

                // The export order matches the device order: "before" reads, U1U9 text, the
                // command, "after" reads.
                if (CALLAZA_Mng_FM.ExportujEsc)
                {
                    callaza_loc_sRetAll += CALLAZA_m_NaplnKlucePreCitanieFM(callaza_a_htHodnotyPred);
                    callaza_loc_sRetAll += callaza_a_sRetU1U9;
                    callaza_loc_sRetAll += callaza_loc_sRetdoSub;
                    callaza_loc_sRetAll += CALLAZA_m_NaplnKlucePreCitanieFM(callaza_a_htHodnotyPo);

                    callaza_loc_sRetIn = CALLAZA_m_OdstranESCPridajLF(callaza_loc_sRetAll);
                    ExportujEscSekvenciuDoSuboru(callaza_loc_sRetIn, CALLAZA_Mng_FM.CestaKSuboru, callaza_a_sParameter);
                }

                // The "before" reads run whether or not ZapisFM is set.
                NacitajHodnotyZapisaneNaFM(ref callaza_a_htHodnotyPred);

                if (CALLAZA_Mng_FM.ZapisFM)
                {
                    // The U1U9 text and the command go out in a single write; an empty U1U9 simply
                    // adds nothing.
                    EasyPosWrites(callaza_a_sRetU1U9 + callaza_loc_sRetdoSub);
                }
                // Waits 5000 ms before the "after" reads, so the module has time to finish the
                // report.
                System.Threading.Thread.Sleep(5000);

                NacitajHodnotyZapisaneNaFM(ref callaza_a_htHodnotyPo);
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Requests a reprint of the last receipt through the file transport and waits for an OK
        /// line in the answer file.
        /// </summary>
        public void TlacPoslednyParagonFM_TS(string callaza_a_sParameter, string callaza_a_sCesta, int callaza_a_iCasovaSlucka, int callaza_a_iPocetPokusov)
        {
            string callaza_loc_sRetIn;

            try
            {
                // Old .out files are deleted first, so the poll cannot pick up an answer left from
                // an earlier command.
                CALLAZA_m_VymazOutSubory(callaza_a_sCesta, callaza_a_iCasovaSlucka);

                // "C" is passed without ESC or a line end, which matches the file format once
                // CALLAZA_m_OdstranESCPridajLF has run elsewhere.
                callaza_loc_sRetIn = ExportujEscSekvenciuDoSuboru_TS("C", callaza_a_sCesta, callaza_a_sParameter);

                // Throws when an error line appears or when no OK arrives within the allowed
                // attempts.
                VyhodnotenieChybVOUTSubore_TS(callaza_loc_sRetIn, callaza_a_iCasovaSlucka, callaza_a_iPocetPokusov);
            }
            catch (Exception e)
            {
                // A message shaped like "E2 : 512" is translated: it starts with "E", has a digit
                // second and " : " after index 1. DecodeError then returns "Nesprávne zadané heslo
                // (E2 : 512)".
                if (e.Message.StartsWith("E") && char.IsDigit(e.Message,1) && e.Message.IndexOf(" : ") > 1)
                {
                    throw new Exception(CALLAZA_m_DecodeError(e.Message));
                }
                else
                {
                    throw e;
                }
            }
        }

        /// <summary>
        /// File-transport form of VytvorKopiuKP, using the same READSD record but without a
        /// directory prefix on the file name.
        /// </summary>
        public void VytvorKopiuKP_TS(string callaza_a_sParameter, string callaza_a_sYYYYMMDD, string callaza_a_sCesta, int callaza_a_iCasovaSlucka, int callaza_a_iPocetPokusov)
        {
            string callaza_loc_sRetdoSub;
            string callaza_loc_sRetAll;
            string callaza_loc_sRetIn;

            try
            {
                CALLAZA_m_VymazOutSubory(callaza_a_sCesta, callaza_a_iCasovaSlucka);
                // Only the bare file name is sent, so the module decides where the file is
                // created.
                callaza_loc_sRetdoSub = "\u001b" + ";" + "READSD" + ";" + callaza_a_sYYYYMMDD + ";" + callaza_a_sYYYYMMDD + "SD.TX" + "\r";
                callaza_loc_sRetAll = "";
                callaza_loc_sRetAll += callaza_loc_sRetdoSub;
                callaza_loc_sRetIn = CALLAZA_m_OdstranESCPridajLF(callaza_loc_sRetAll);
                string sData;
                sData = ExportujEscSekvenciuDoSuboru_TS(callaza_loc_sRetIn, callaza_a_sCesta, callaza_a_sParameter);

                VyhodnotenieChybVOUTSubore_TS(sData, callaza_a_iCasovaSlucka, callaza_a_iPocetPokusov);
            }
            catch (Exception e)
            {
                if (e.Message.StartsWith("E") && char.IsDigit(e.Message, 1) && e.Message.IndexOf(" : ") > 1)
                {
                    throw new Exception(CALLAZA_m_DecodeError(e.Message));
                }
                else
                {
                    throw e;
                }
            }
        }

        /// <summary>
        /// File-transport form of VkladVyber. Everything goes in one file: "before" IV lines, U1U9,
        /// the V record, the cut and drawer records when there is no after-command, the "after" IV
        /// lines, and then the after-command with its cut and drawer records.
        /// </summary>
        public void VkladVyber_TS(string callaza_a_sParameter, ref Hashtable callaza_a_htHodnotyPred, decimal callaza_a_dSuma, string a_sSparams, ref Hashtable callaza_a_htHodnotyPo, string callaza_a_sRetU1U9, bool callaza_a_bCut, string callaza_a_sAfterCommand, string callaza_a_sCesta, int callaza_a_iCasovaSlucka, int callaza_a_iPocetPokusov)
        {
            string callaza_loc_sRetdoSub;
            string callaza_loc_sRetAll;
            string callaza_loc_sRetIn;

            try
            {
                // The amount uses the current culture's decimal separator, as in VkladVyber.
                callaza_loc_sRetdoSub = "\u001b" + ";V;" + callaza_a_dSuma.ToString() + a_sSparams + "\r";

                callaza_loc_sRetAll = "";
                // The IV lines go straight into the command file; CALLAZA_m_SpracujPrikazFM2_TS
                // later sorts the answers into the two tables.
                callaza_loc_sRetAll += CALLAZA_m_NaplnKlucePreCitanieFM(callaza_a_htHodnotyPred);
                if (callaza_a_sRetU1U9 != "")
                {
                    callaza_loc_sRetAll += callaza_a_sRetU1U9;
                }
                callaza_loc_sRetAll += callaza_loc_sRetdoSub;

                if (callaza_a_sAfterCommand == "")
                {
                    if (callaza_a_bCut)
                    {
                        if (CALLAZA_Mng_FM.BezRezaca == false)
                        {
                            callaza_loc_sRetAll += "\u001b" + ";" + "CUT" + "\r";
                        }
                        callaza_loc_sRetAll += "\u001b" + ";" + "BO" + "\r";
                        callaza_loc_sRetAll += "\u001b" + ";" + "BOX" + "\r";
                    }
                }
                // The "after" reads precede the after-command in the file, so they reflect the V
                // record alone.
                callaza_loc_sRetAll += CALLAZA_m_NaplnKlucePreCitanieFM(callaza_a_htHodnotyPo);

                string callaza_loc_sRetPost;
                callaza_loc_sRetPost = "";

                if (callaza_a_sAfterCommand != "")
                {
                    callaza_loc_sRetPost += callaza_a_sAfterCommand;
                    if (callaza_a_bCut)
                    {
                        if (CALLAZA_Mng_FM.BezRezaca == false)
                        {
                            callaza_loc_sRetPost += "\u001b" + ";" + "CUT" + "\r";
                        }
                        callaza_loc_sRetPost += "\u001b" + ";" + "BO" + "\r";
                        callaza_loc_sRetPost += "\u001b" + ";" + "BOX" + "\r";
                    }
                }

                // An empty string when there is no after-command, so appending it always works.
                callaza_loc_sRetAll += callaza_loc_sRetPost;
                callaza_loc_sRetIn = CALLAZA_m_OdstranESCPridajLF(callaza_loc_sRetAll);

                // Fills both tables only when the module answers OK with exactly as many values as
                // the two tables have keys together.
                this.CALLAZA_m_SpracujPrikazFM2_TS(ref callaza_a_htHodnotyPred, ref callaza_a_htHodnotyPo, callaza_loc_sRetIn, callaza_a_sParameter, callaza_a_sCesta, callaza_a_iCasovaSlucka, callaza_a_iPocetPokusov);
            }
            catch (Exception e)
            {
                if (e.Message.StartsWith("E") && char.IsDigit(e.Message, 1) && e.Message.IndexOf(" : ") > 1)
                {
                    throw new Exception(CALLAZA_m_DecodeError(e.Message));
                }
                else
                {
                    throw e;
                }
            }
        }

        /// <summary>
        /// File-transport form of KorekciaPlatidiel; alHodnoty still needs at least six items.
        /// </summary>
        public void KorekciaPlatidiel_TS(string callaza_a_sParameter, ref Hashtable callaza_a_htHodnotyPred, ArrayList callaza_a_alHodnoty, ref Hashtable callaza_a_htHodnotyPo, string callaza_a_sRetU1U9, bool callaza_a_bCut, string callaza_a_sCesta, int callaza_a_iCasovaSlucka, int callaza_a_iPocetPokusov)
        {
            string callaza_loc_sRetdoSub;
            string callaza_loc_sRetAll;
            string callaza_loc_sRetIn;

            try
            {

                callaza_loc_sRetdoSub = "\u001b" + ";" + "KP";
                callaza_loc_sRetdoSub += ";" + callaza_a_alHodnoty[0].ToString();
                callaza_loc_sRetdoSub += ";" + callaza_a_alHodnoty[1].ToString();
                callaza_loc_sRetdoSub += ";" + callaza_a_alHodnoty[2].ToString();
                callaza_loc_sRetdoSub += ";" + callaza_a_alHodnoty[3].ToString();
                callaza_loc_sRetdoSub += ";" + callaza_a_alHodnoty[4].ToString();
                callaza_loc_sRetdoSub += ";" + callaza_a_alHodnoty[5].ToString();
                callaza_loc_sRetdoSub += "\r";

                if (callaza_a_bCut)
                {
                    if (CALLAZA_Mng_FM.BezRezaca == false)
                    {
                        callaza_loc_sRetdoSub += "\u001b" + ";" + "CUT" + "\r";
                    }
                    callaza_loc_sRetdoSub += "\u001b" + ";" + "BO" + "\r";
                    callaza_loc_sRetdoSub += "\u001b" + ";" + "BOX" + "\r";
                }

                callaza_loc_sRetAll = "";
                // The order in the file decides which answer belongs to which table: the "before"
                // keys are answered first.
                callaza_loc_sRetAll += CALLAZA_m_NaplnKlucePreCitanieFM(callaza_a_htHodnotyPred);
                if (callaza_a_sRetU1U9 != "")
                {
                    callaza_loc_sRetAll += callaza_a_sRetU1U9;
                }
                callaza_loc_sRetAll += callaza_loc_sRetdoSub;
                callaza_loc_sRetAll += CALLAZA_m_NaplnKlucePreCitanieFM(callaza_a_htHodnotyPo);
                callaza_loc_sRetIn = CALLAZA_m_OdstranESCPridajLF(callaza_loc_sRetAll);

                // Any error line or a missing OK throws; an "E" message with a digit is translated
                // below.
                this.CALLAZA_m_SpracujPrikazFM2_TS(ref callaza_a_htHodnotyPred, ref callaza_a_htHodnotyPo, callaza_loc_sRetIn, callaza_a_sParameter, callaza_a_sCesta, callaza_a_iCasovaSlucka, callaza_a_iPocetPokusov);
            }
            catch (Exception e)
            {
                if (e.Message.StartsWith("E") && char.IsDigit(e.Message, 1) && e.Message.IndexOf(" : ") > 1)
                {
                    throw new Exception(CALLAZA_m_DecodeError(e.Message));
                }
                else
                {
                    throw e;
                }
            }
        }

        /// <summary>
        /// Opens the drawer through the file transport. Both tables are empty, so success needs
        /// only an OK line and no values.
        /// </summary>
        public void OtvorSuplik_TS(string callaza_a_sParameter, string callaza_a_sCesta, int callaza_a_iCasovaSlucka, int callaza_a_iPocetPokusov)
        {
            string callaza_loc_sRetdoSub;
            string callaza_loc_sRetAll;
            string callaza_loc_sRetIn;

            try
            {
                callaza_loc_sRetdoSub = "\u001b" + ";" + "BO" + "\r";
                callaza_loc_sRetdoSub += "\u001b" + ";" + "BOX" + "\r";

                // Empty tables make the expected count of values zero.
                Hashtable htHodnotyPred = new Hashtable();
                Hashtable htHodnotyPo = new Hashtable();

                callaza_loc_sRetAll = "";
                callaza_loc_sRetAll += callaza_loc_sRetdoSub;
                callaza_loc_sRetIn = CALLAZA_m_OdstranESCPridajLF(callaza_loc_sRetAll);

                // Throws if the answer has no OK line or contains any value line.
                this.CALLAZA_m_SpracujPrikazFM2_TS(ref htHodnotyPred, ref htHodnotyPo, callaza_loc_sRetIn, callaza_a_sParameter, callaza_a_sCesta, callaza_a_iCasovaSlucka, callaza_a_iPocetPokusov);
            }
            catch (Exception e)
            {
                if (e.Message.StartsWith("E") && char.IsDigit(e.Message, 1) && e.Message.IndexOf(" : ") > 1)
                {
                    throw new Exception(CALLAZA_m_DecodeError(e.Message));
                }
                else
                {
                    throw e;
                }
            }
        }

        /// <summary>
        /// File-transport form of Display, with the same placeholder replacement and diacritic
        /// stripping.
        /// </summary>
        public void Display_TS(string callaza_a_sParameter, string callaza_a_sText1, string callaza_a_sText2, string callaza_a_sCesta, int callaza_a_iCasovaSlucka, int callaza_a_iPocetPokusov)
        {
            string callaza_loc_sRetdoSub;
            string callaza_loc_sRetAll;
            string callaza_loc_sRetIn;

            try
            {
                callaza_loc_sRetdoSub = "\u001b" + ";DISPLAY;1;callaza_parameter1" + "\r";
                callaza_loc_sRetdoSub += "\u001b" + ";DISPLAY;2;callaza_parameter2" + "\r";
                callaza_loc_sRetdoSub = callaza_loc_sRetdoSub.Replace("callaza_parameter1", callaza_a_sText1);
                callaza_loc_sRetdoSub = callaza_loc_sRetdoSub.Replace("callaza_parameter2", callaza_a_sText2);

                Hashtable htHodnotyPred = new Hashtable();
                Hashtable htHodnotyPo = new Hashtable();

                callaza_loc_sRetAll = "";
                // Diacritics are stripped here whatever the encoding setting, before the file is
                // written.
                callaza_loc_sRetAll += CALLAZA_m_ConvertString(callaza_loc_sRetdoSub);
                callaza_loc_sRetIn = CALLAZA_m_OdstranESCPridajLF(callaza_loc_sRetAll);

                this.CALLAZA_m_SpracujPrikazFM2_TS(ref htHodnotyPred, ref htHodnotyPo, callaza_loc_sRetIn, callaza_a_sParameter, callaza_a_sCesta, callaza_a_iCasovaSlucka, callaza_a_iPocetPokusov);
            }
            catch (Exception e)
            {
                if (e.Message.StartsWith("E") && char.IsDigit(e.Message, 1) && e.Message.IndexOf(" : ") > 1)
                {
                    throw new Exception(CALLAZA_m_DecodeError(e.Message));
                }
                else
                {
                    throw e;
                }
            }
        }

        /// <summary>
        /// File-transport form of TlacText. An empty list writes no file and returns without
        /// waiting.
        /// </summary>
        public void TlacText_TS(string callaza_a_sParameter, ArrayList callaza_a_alHodnoty, string callaza_a_sCesta, int callaza_a_iCasovaSlucka, int callaza_a_iPocetPokusov)
        {
            string callaza_loc_sRetdoSub;
            string callaza_loc_sRetAll;
            string callaza_loc_sRetIn;

            try
            {
                callaza_loc_sRetdoSub = "\u001b" + ";T;callaza_parameter" + "\r";
                Hashtable htHodnotyPred = new Hashtable();
                Hashtable htHodnotyPo = new Hashtable();
                callaza_loc_sRetAll = "";

                // All file work happens inside this block, so an empty list never touches the
                // directory.
                if (callaza_a_alHodnoty.Count > 0)
                {
                    for (int i = 0; i < callaza_a_alHodnoty.Count; i++)
                    {
                        string sLocString = callaza_a_alHodnoty[i].ToString();
                        if (sLocString.StartsWith("%%%"))
                        {
                            sLocString = sLocString.Replace("%%%", "\u001b" + ";");
                            sLocString += "\r";
                            callaza_loc_sRetAll += sLocString;
                        }
                        else
                        {
                            callaza_loc_sRetAll += callaza_loc_sRetdoSub.Replace("callaza_parameter", sLocString);
                        }
                    }

                    // As in TlacText, raw "%%%T;" items also become TN.
                    callaza_loc_sRetAll = callaza_loc_sRetAll.Replace("\u001b" + ";T;", "\u001b" + ";TN;");
                    callaza_loc_sRetAll = "\u001b" + ";SN" + "\r" + callaza_loc_sRetAll + "\u001b" + ";" + "KN" + "\r";

                    if (CALLAZA_Mng_FM.BezRezaca == false)
                    {
                        callaza_loc_sRetAll += "\u001b" + ";" + "CUT" + "\r";
                    }
                    callaza_loc_sRetAll += "\u001b" + ";" + "BO" + "\r";
                    callaza_loc_sRetAll += "\u001b" + ";" + "BOX" + "\r";

                    callaza_loc_sRetIn = CALLAZA_m_OdstranESCPridajLF(callaza_loc_sRetAll);

                    this.CALLAZA_m_SpracujPrikazFM2_TS(ref htHodnotyPred, ref htHodnotyPo, callaza_loc_sRetIn, callaza_a_sParameter, callaza_a_sCesta, callaza_a_iCasovaSlucka, callaza_a_iPocetPokusov);
                }
            }
            catch (Exception e)
            {
                if (e.Message.StartsWith("E") && char.IsDigit(e.Message, 1) && e.Message.IndexOf(" : ") > 1)
                {
                    throw new Exception(CALLAZA_m_DecodeError(e.Message));
                }
                else
                {
                    throw e;
                }
            }
        }

        /// <summary>
        /// File-transport form of NastavTestRezim; only the caller's "after" table gets values.
        /// </summary>
        public void NastavTestRezim_TS(bool callaza_a_bTest, string callaza_a_sParameter, ref Hashtable callaza_a_htHodnotyPo, string callaza_a_sCesta, int callaza_a_iCasovaSlucka, int callaza_a_iPocetPokusov)
        {
            string callaza_loc_sRetdoSub;
            string callaza_loc_sRetAll;
            string callaza_loc_sRetIn;

            try
            {
                callaza_loc_sRetdoSub = "\u001b" + ";STTEST;" + (callaza_a_bTest ? "1" : "0") + "\r";
                // An empty "before" table, so every value line in the answer counts toward the
                // "after" table.
                Hashtable htHodnotyPred = new Hashtable();

                callaza_loc_sRetAll = "";
                callaza_loc_sRetAll += callaza_loc_sRetdoSub;
                // The IV lines follow STTEST, so the values read reflect the new mode.
                callaza_loc_sRetAll += CALLAZA_m_NaplnKlucePreCitanieFM(callaza_a_htHodnotyPo);
                callaza_loc_sRetIn = CALLAZA_m_OdstranESCPridajLF(callaza_loc_sRetAll);

                this.CALLAZA_m_SpracujPrikazFM2_TS(ref htHodnotyPred, ref callaza_a_htHodnotyPo, callaza_loc_sRetIn, callaza_a_sParameter, callaza_a_sCesta, callaza_a_iCasovaSlucka, callaza_a_iPocetPokusov);
            }
            catch (Exception e)
            {
                if (e.Message.StartsWith("E") && char.IsDigit(e.Message, 1) && e.Message.IndexOf(" : ") > 1)
                {
                    throw new Exception(CALLAZA_m_DecodeError(e.Message));
                }
                else
                {
                    throw e;
                }
            }
        }

        /// <summary>
        /// File-transport form of NastavCas; the same 16-character comparison decides the result,
        /// and any exception gives false.
        /// </summary>
        public bool NastavCas_TS(string callaza_a_sHeslo, string callaza_a_sParameter, string callaza_a_sCesta, int callaza_a_iCasovaSlucka, int callaza_a_iPocetPokusov)
        {
            bool blnRetVal;
            blnRetVal = false;

            try
            {
                string callaza_loc_sCAS;
                callaza_loc_sCAS = System.DateTime.Now.ToString("HH;mm;ss;dd;MM;yyyy", DateTimeFormatInfo.InvariantInfo);

                string callaza_loc_sRetdoSub;
                callaza_loc_sRetdoSub = "\u001b" + ";STDATETIME;" + callaza_a_sHeslo + ";" + callaza_loc_sCAS + "\r";

                // Empty "before" table; the clock table takes the "after" role.
                Hashtable htHodnotyPred = new Hashtable();

                //hashtable pre cas modulu
                Hashtable clsPlatidla = new Hashtable();
                clsPlatidla.Add(GetValue.CasModulu, "");
                int iCount = clsPlatidla.Count;

                string callaza_loc_sRetAll;
                callaza_loc_sRetAll = "";
                callaza_loc_sRetAll += callaza_loc_sRetdoSub;
                callaza_loc_sRetAll += CALLAZA_m_NaplnKlucePreCitanieFM(clsPlatidla);

                string callaza_loc_sRetIn;
                callaza_loc_sRetIn = CALLAZA_m_OdstranESCPridajLF(callaza_loc_sRetAll);

                // On success the clock key holds the value read back. On failure this throws, and
                // the catch below returns false.
                this.CALLAZA_m_SpracujPrikazFM2_TS(ref htHodnotyPred, ref clsPlatidla, callaza_loc_sRetIn, callaza_a_sParameter, callaza_a_sCesta, callaza_a_iCasovaSlucka, callaza_a_iPocetPokusov);

                // The table keeps exactly its one key on success, so this check guards only the
                // lookup below.
                if (clsPlatidla.Count == iCount)
                {
                    string sHodnota;
                    sHodnota = clsPlatidla[GetValue.CasModulu].ToString();
                    string[] arrCas;
                    arrCas = callaza_loc_sCAS.Split(';');
                    string sCas;
                    sCas = arrCas[3] + "." + arrCas[4] + "." + arrCas[5] + " " + arrCas[0] + ":" + arrCas[1] + ":" + arrCas[2];
                    blnRetVal = (sHodnota.Substring(0, 16) == sCas.Substring(0, 16));
                }
            }
            catch
            {
                //Pri pokuse o neuspech chytame Exception a funkcia vrati false;
            }

            return blnRetVal;
        }

        /// <summary>
        /// Resends unsent messages in two file exchanges. The first reads the "before" registers.
        /// The second sends SENDUNSEND with the "after" IV lines. Errors pass through without the
        /// E-code translation that the other _TS methods apply.
        /// </summary>
        public void SendUnsent_TS(string a_sParameter, ref Hashtable a_htHodnotyPred, ref Hashtable a_htHodnotyPo, string a_sCesta, int a_iCasovaSlucka, int a_iPocetPokusov)
        {
            string callaza_loc_sRetdoSub;
            string callaza_loc_sRetAll;
            string callaza_loc_sRetIn;

            try
            {
                callaza_loc_sRetdoSub = "\u001b" + ";SENDUNSEND" + "\r";

                // Replaces the caller's "before" table with whatever keys the answer file held.
                NacitajHodnotyZapisaneNaFM_TS(ref a_htHodnotyPred, a_sCesta, a_sParameter, a_iCasovaSlucka, a_iPocetPokusov);

                callaza_loc_sRetAll = "";
                callaza_loc_sRetAll += callaza_loc_sRetdoSub;
                callaza_loc_sRetAll += CALLAZA_m_NaplnKlucePreCitanieFM(a_htHodnotyPo);

                // Empty because the "before" values were already read in the first exchange.
                Hashtable htHodnotyPred = new Hashtable();
                callaza_loc_sRetIn = CALLAZA_m_OdstranESCPridajLF(callaza_loc_sRetAll);

                // Its own deletion of old .out files runs first, so the answer from the first
                // exchange is not read twice.
                this.CALLAZA_m_SpracujPrikazFM2_TS(ref htHodnotyPred, ref a_htHodnotyPo, callaza_loc_sRetIn, a_sParameter, a_sCesta, a_iCasovaSlucka, a_iPocetPokusov);
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// File-transport form of KopiaDU: CDI plus CUT with a cutter, with no drawer records.
        /// </summary>
        public void KopiaDU_TS(string callaza_a_sParameter, string callaza_a_sValue, string callaza_a_sCesta, int callaza_a_iCasovaSlucka, int callaza_a_iPocetPokusov)
        {
            string callaza_loc_sRetdoSub;
            string callaza_loc_sRetAll;
            string callaza_loc_sRetIn;

            try
            {
                callaza_loc_sRetdoSub = "\u001b" + ";" + "CDI" + ";" + callaza_a_sValue + "\r";
                Hashtable htHodnotyPred = new Hashtable();
                Hashtable htHodnotyPo = new Hashtable();

                callaza_loc_sRetAll = "";
                callaza_loc_sRetAll += callaza_loc_sRetdoSub;
                // Only the cut depends on the setting; nothing is read back.
                if (CALLAZA_Mng_FM.BezRezaca == false)
                {
                    callaza_loc_sRetAll += "\u001b" + ";" + "CUT" + "\r";
                }

                callaza_loc_sRetIn = CALLAZA_m_OdstranESCPridajLF(callaza_loc_sRetAll);

                this.CALLAZA_m_SpracujPrikazFM2_TS(ref htHodnotyPred, ref htHodnotyPo, callaza_loc_sRetIn, callaza_a_sParameter, callaza_a_sCesta, callaza_a_iCasovaSlucka, callaza_a_iPocetPokusov);
            }
            catch (Exception e)
            {
                if (e.Message.StartsWith("E") && char.IsDigit(e.Message, 1) && e.Message.IndexOf(" : ") > 1)
                {
                    throw new Exception(CALLAZA_m_DecodeError(e.Message));
                }
                else
                {
                    throw e;
                }
            }
        }

        /// <summary>
        /// File-transport form of TlacParagonFM, with the document built the same way. The IV
        /// lines, the after-command, the cut and the drawer all go in one file, in that order.
        /// CALLAZA_m_SpracujPrikazFM_TS requires an OK and exactly as many values as htHodnotyFM
        /// has keys.
        /// </summary>
        public void TlacParagonFM_TS(DataTable HodnotyPreTlac, string mod, string callaza_a_sCesta, string callaza_a_sParameter, int callaza_a_iCasovaSlucka, int callaza_a_iPocetPokusov, ArrayList callaza_a_sKodFiskalu, string[] callaza_a_sCashCard, string callaza_a_sHeaderFooter, ref Hashtable callaza_a_htHodnotyFM, Hashtable callaza_a_htSercisSarze, bool callaza_a_bJCD, bool callaza_a_bSKRE, string callaza_a_sAfterCommand, string a_sLogFile)
        {
            string callaza_loc_sRetdoSub;
            string callaza_loc_sRetAll;
            string callaza_loc_sRetIn;
            string callaza_loc_sMod;
            string callaza_loc_sKodFM;
            int iRiadok = 0;

            callaza_loc_sMod = VratEscSeqPreMod(mod);

            try
            {
                string callaza_loc_sRetAfter;
                callaza_loc_sRetAfter = "\u001b" + ";BO" + "\r" + "\u001b" + ";BOX" + "\r";

                callaza_loc_sRetAll = "";
                // The caller's header/footer text is the first thing in the file.
                callaza_loc_sRetAll += callaza_a_sHeaderFooter;

                //Prvy riadok nie je popis sluzby
                if (callaza_a_bSKRE)
                {
                    DataRow drTemp = null;
                    drTemp = HodnotyPreTlac.Rows[0];
                    callaza_loc_sKodFM = drTemp["kodfm"].ToString();

                    callaza_loc_sRetdoSub = "\u001b" + ";" + callaza_loc_sKodFM;
                    callaza_loc_sRetdoSub += ";" + drTemp["jc"].ToString();
                    callaza_loc_sRetdoSub += ";" + drTemp["text"].ToString();
                    callaza_loc_sRetdoSub += "\r";
                    callaza_loc_sRetdoSub += drTemp["ft"].ToString();
                    m_Log(a_sLogFile, callaza_loc_sRetdoSub);

                    callaza_loc_sRetAll += callaza_loc_sRetdoSub;
                    iRiadok += 1;

                    if (CALLAZA_Mng_FM.TlacLogo == true)
                    {
                        callaza_loc_sRetAll += "\u001b" + ";LOGO;1" + "\r";
                    }

                    callaza_loc_sRetAll = callaza_loc_sRetAll + "\u001b" + ";KF;" + callaza_a_sCashCard[0] + ";" + callaza_a_sCashCard[1] + ";" + callaza_a_sCashCard[2] + ";" + callaza_a_sCashCard[3] + ";" + callaza_a_sCashCard[4] + ";" + callaza_a_sCashCard[5] + "\r";
                }
                else
                {
                    callaza_loc_sRetAll = callaza_loc_sRetAll + "\u001b" + ";" + callaza_loc_sMod + "\r";

                    if (CALLAZA_Mng_FM.TlacLogo == true)
                    {
                        callaza_loc_sRetAll += "\u001b" + ";LOGO;1" + "\r";
                    }

                    callaza_loc_sRetAll += m_SetDocLineHeader(callaza_a_bSKRE, mod.IndexOf(";ND=TRUE") > 0);
                    //Vystavba tela dokladu
                    foreach (DataRow drTemp in HodnotyPreTlac.Rows)
                    {
                        //Vypisovanie povinnych - vlastnych textov,
                        if (drTemp["ln"].ToString().IndexOf("R1") > -1 && HodnotyPreTlac.Columns.Contains("BeforeLineText") && drTemp["BeforeLineText"].ToString() != "")
                        {
                            callaza_loc_sRetAll += drTemp["BeforeLineText"].ToString();
                        }

                        if (drTemp["jc"].ToString() == "0")   //Text
                        {
                            callaza_loc_sRetAll += CALLAZA_m_VratTextRiadokPreFM(drTemp, ref iRiadok);
                        }
                        else       //predavany riadok
                        {
                            callaza_loc_sKodFM = drTemp["kodfm"].ToString();
                            // Len pri tlaci lubonstkeho dokladu vas vynechat LL
                            callaza_loc_sKodFM = (callaza_loc_sKodFM == "LL" ? "L" : callaza_loc_sKodFM);
                            callaza_loc_sRetdoSub = "\u001b" + ";" + callaza_loc_sKodFM;
                            callaza_loc_sRetdoSub += CALLAZA_m_VratRiadokPreFM(CALLAZA_Mng_FM.SadzbyDPH, drTemp, false, callaza_a_bJCD);
                            callaza_loc_sRetdoSub += "\r";
                            m_Log(a_sLogFile, callaza_loc_sRetdoSub);

                            callaza_loc_sRetAll += callaza_loc_sRetdoSub;
                            iRiadok += 1;
                        }

                        //Vypisovanie povinnych - vlastnych textov, len pre polozky 
                        if (drTemp["ln"].ToString().IndexOf("R1") > -1)
                        {
                            callaza_loc_sRetAll += CALLAZA_m_VratFreeTextPreFM(drTemp["ft"].ToString());
                            string sLine;
                            sLine = drTemp["ln"].ToString().Replace("R1", "");

                            if (callaza_a_htSercisSarze.ContainsKey(sLine))
                            {
                                callaza_loc_sRetAll += CALLAZA_m_VratSercisSarzePreFM(callaza_a_htSercisSarze[sLine].ToString());
                            }

                            //Vypisovanie povinnych - vlastnych textov 
                            if (HodnotyPreTlac.Columns.Contains("LineText") && drTemp["LineText"].ToString() != "")
                            {
                                callaza_loc_sRetAll += drTemp["LineText"].ToString();
                            }
                        }
                    }

                    callaza_loc_sRetAll = callaza_loc_sRetAll + "\u001b" + ";K;" + callaza_a_sCashCard[0] + ";" + callaza_a_sCashCard[1] + ";" + callaza_a_sCashCard[2] + ";" + callaza_a_sCashCard[3] + ";" + callaza_a_sCashCard[4] + ";" + callaza_a_sCashCard[5] + "\r";
                }

                // The IV lines follow the K close directly, so the values are those after the
                // receipt.
                callaza_loc_sRetAll += CALLAZA_m_NaplnKlucePreCitanieFM(callaza_a_htHodnotyFM);

                // Unlike the direct form, the after-command always comes before the cut and drawer
                // records. When it is empty it adds nothing.
                callaza_loc_sRetAll += callaza_a_sAfterCommand;

                // The cut and the drawer are appended whether or not an after-command was given.
                if (CALLAZA_Mng_FM.BezRezaca == false)
                {
                    callaza_loc_sRetAll += "\u001b" + ";" + "CUT" + "\r";
                }
                if (CALLAZA_Mng_FM.SuplikPredDokladom == false)
                {
                    callaza_loc_sRetAll += callaza_loc_sRetAfter;
                }

                callaza_loc_sRetIn = CALLAZA_m_OdstranESCPridajLF(callaza_loc_sRetAll);
                // Replaces the caller's table with the parsed values on success; any shortfall
                // throws.
                CALLAZA_m_SpracujPrikazFM_TS(ref callaza_a_htHodnotyFM, callaza_loc_sRetIn, callaza_a_sParameter, callaza_a_sCesta, callaza_a_iCasovaSlucka, callaza_a_iPocetPokusov, a_sLogFile);
            }
            catch (Exception e)
            {
                if (e.Message.StartsWith("E") && char.IsDigit(e.Message, 1) && e.Message.IndexOf(" : ") > 1)
                {
                    throw new Exception(CALLAZA_m_DecodeError(e.Message));
                }
                else
                {
                    throw e;
                }
            }
        }

        /// <summary>
        /// File-transport form of StornoParagonuFM, laid out exactly like TlacParagonFM_TS but
        /// without logging.
        /// </summary>
        public void StornoParagonuFM_TS(DataTable HodnotyPreTlac, string mod, string callaza_a_sCesta, string callaza_a_sParameter, int callaza_a_iCasovaSlucka, int callaza_a_iPocetPokusov, ArrayList callaza_a_sKodFiskalu, string[] callaza_a_sCashCard, string callaza_a_sHeaderFooter, ref Hashtable callaza_a_htHodnotyFM, Hashtable callaza_a_htSercisSarze, bool callaza_a_bJCD, bool callaza_a_bSKRE, string callaza_a_sAfterCommand)
        {
            string callaza_loc_sRetdoSub;
            string callaza_loc_sRetAll;
            string callaza_loc_sRetIn;
            string callaza_loc_sMod;
            string callaza_loc_sKodFM;
            callaza_loc_sMod = VratEscSeqPreMod(mod);
            int iRiadok = 0;

            try
            {
                string callaza_loc_sRetAfter;
                callaza_loc_sRetAfter = "\u001b" + ";BO" + "\r" + "\u001b" + ";BOX" + "\r";

                callaza_loc_sRetAll = "";
                callaza_loc_sRetAll += callaza_a_sHeaderFooter;

                //Prvy riadok nie je popis sluzby
                if (callaza_a_bSKRE)
                {
                    DataRow drTemp = null;
                    drTemp = HodnotyPreTlac.Rows[0];
                    callaza_loc_sKodFM = drTemp["kodfm"].ToString();

                    callaza_loc_sRetdoSub = "\u001b" + ";" + callaza_loc_sKodFM;
                    callaza_loc_sRetdoSub += ";" + drTemp["jc"].ToString();
                    callaza_loc_sRetdoSub += ";" + drTemp["text"].ToString();
                    callaza_loc_sRetdoSub += "\r";
                    callaza_loc_sRetdoSub += drTemp["ft"].ToString();
                    callaza_loc_sRetAll += callaza_loc_sRetdoSub;
                    iRiadok += 1;

                    if (CALLAZA_Mng_FM.TlacLogo == true)
                    {
                        callaza_loc_sRetAll += "\u001b" + ";LOGO;1" + "\r";
                    }

                    callaza_loc_sRetAll = callaza_loc_sRetAll + "\u001b" + ";KF;" + callaza_a_sCashCard[0] + ";" + callaza_a_sCashCard[1] + ";" + callaza_a_sCashCard[2] + ";" + callaza_a_sCashCard[3] + ";" + callaza_a_sCashCard[4] + ";" + callaza_a_sCashCard[5] + "\r";
                }
                else
                {
                    callaza_loc_sRetAll = callaza_loc_sRetAll + "\u001b" + ";" + callaza_loc_sMod + "\r";

                    if (CALLAZA_Mng_FM.TlacLogo == true)
                    {
                        callaza_loc_sRetAll += "\u001b" + ";LOGO;1" + "\r";
                    }

                    callaza_loc_sRetAll += m_SetDocLineHeader(callaza_a_bSKRE, mod.IndexOf(";ND=TRUE") > 0);
                    //Vystavba tela dokladu
                    foreach (DataRow drTemp in HodnotyPreTlac.Rows)
                    {
                        //Vypisovanie povinnych - vlastnych textov,
                        if (drTemp["ln"].ToString().IndexOf("R1") > -1 && HodnotyPreTlac.Columns.Contains("BeforeLineText") && drTemp["BeforeLineText"].ToString() != "")
                        {
                            callaza_loc_sRetAll += drTemp["BeforeLineText"].ToString();
                        }

                        if (drTemp["jc"].ToString() == "0")   //Text
                        {
                            callaza_loc_sRetAll += CALLAZA_m_VratTextRiadokPreFM(drTemp, ref iRiadok);
                        }
                        else         //predavany riadok
                        {
                            callaza_loc_sKodFM = drTemp["kodfm"].ToString();
                            // Len pri tlaci lubonstkeho dokladu vas vynechat LL
                            callaza_loc_sKodFM = (callaza_loc_sKodFM == "LL" ? "L" : callaza_loc_sKodFM);
                            callaza_loc_sRetdoSub = "\u001b" + ";" + callaza_loc_sKodFM;
                            callaza_loc_sRetdoSub += CALLAZA_m_VratRiadokPreFM(CALLAZA_Mng_FM.SadzbyDPH, drTemp, false, callaza_a_bJCD);
                            callaza_loc_sRetdoSub += "\r";

                            callaza_loc_sRetAll += callaza_loc_sRetdoSub;
                            iRiadok += 1;
                        }

                        //Vypisovanie povinnych - vlastnych textov, len pre polozky 
                        if (drTemp["ln"].ToString().IndexOf("R1") > -1)
                        {
                            callaza_loc_sRetAll += CALLAZA_m_VratFreeTextPreFM(drTemp["ft"].ToString());
                            string sLine;
                            sLine = drTemp["ln"].ToString().Replace("R1", "");

                            if (callaza_a_htSercisSarze.ContainsKey(sLine))
                            {
                                callaza_loc_sRetAll += CALLAZA_m_VratSercisSarzePreFM(callaza_a_htSercisSarze[sLine].ToString());
                            }

                            //Vypisovanie povinnych - vlastnych textov 
                            if (HodnotyPreTlac.Columns.Contains("LineText") && drTemp["LineText"].ToString() != "")
                            {
                                callaza_loc_sRetAll += drTemp["LineText"].ToString();
                            }
                        }
                    }

                    callaza_loc_sRetAll = callaza_loc_sRetAll + "\u001b" + ";K;" + callaza_a_sCashCard[0] + ";" + callaza_a_sCashCard[1] + ";" + callaza_a_sCashCard[2] + ";" + callaza_a_sCashCard[3] + ";" + callaza_a_sCashCard[4] + ";" + callaza_a_sCashCard[5] + "\r";
                }

                callaza_loc_sRetAll += CALLAZA_m_NaplnKlucePreCitanieFM(callaza_a_htHodnotyFM);

                callaza_loc_sRetAll += callaza_a_sAfterCommand;

                if (CALLAZA_Mng_FM.BezRezaca == false)
                {
                    callaza_loc_sRetAll += "\u001b" + ";" + "CUT" + "\r";
                }
                if (CALLAZA_Mng_FM.SuplikPredDokladom == false)
                {
                    callaza_loc_sRetAll += callaza_loc_sRetAfter;
                }
                callaza_loc_sRetIn = CALLAZA_m_OdstranESCPridajLF(callaza_loc_sRetAll);

                // An empty log path turns off the m_Log calls inside the exchange.
                CALLAZA_m_SpracujPrikazFM_TS(ref callaza_a_htHodnotyFM, callaza_loc_sRetIn, callaza_a_sParameter, callaza_a_sCesta, callaza_a_iCasovaSlucka, callaza_a_iPocetPokusov, "");
            }
            catch (Exception e)
            {
                if (e.Message.StartsWith("E") && char.IsDigit(e.Message, 1) && e.Message.IndexOf(" : ") > 1)
                {
                    throw new Exception(CALLAZA_m_DecodeError(e.Message));
                }
                else
                {
                    throw e;
                }
            }
        }

        /// <summary>
        /// Sends the caller's command followed by IV lines for htHodnotyFM in one file, and
        /// replaces the table with the answer.
        /// </summary>
        public void KopiaParagonFM_TS(string callaza_a_sParameter, string callaza_a_sCommand, string callaza_a_sCesta, int callaza_a_iCasovaSlucka, int callaza_a_iPocetPokusov, ref Hashtable callaza_a_htHodnotyFM)
        {
            string callaza_loc_sRetdoSub;
            string callaza_loc_sRetAll;

            try
            {
                callaza_loc_sRetdoSub = "";
                callaza_loc_sRetAll = "";
                callaza_loc_sRetdoSub = callaza_loc_sRetdoSub + "\u001b" + ";" + callaza_a_sCommand + "\r";
                callaza_loc_sRetAll += callaza_loc_sRetdoSub;
                // The reads come after the command, so they reflect its effect.
                callaza_loc_sRetAll += CALLAZA_m_NaplnKlucePreCitanieFM(callaza_a_htHodnotyFM);

                string callaza_loc_sRetIn;
                callaza_loc_sRetIn = CALLAZA_m_OdstranESCPridajLF(callaza_loc_sRetAll);
                // Throws unless the answer has OK and exactly one value per key.
                CALLAZA_m_SpracujPrikazFM_TS(ref callaza_a_htHodnotyFM, callaza_loc_sRetIn, callaza_a_sParameter, callaza_a_sCesta, callaza_a_iCasovaSlucka, callaza_a_iPocetPokusov, "");
            }
            catch (Exception e)
            {
                if (e.Message.StartsWith("E") && char.IsDigit(e.Message, 1) && e.Message.IndexOf(" : ") > 1)
                {
                    throw new Exception(CALLAZA_m_DecodeError(e.Message));
                }
                else
                {
                    throw e;
                }
            }
        }

        /// <summary>
        /// File-transport form of TlacUzavierkaFM, with one file holding the "before" reads, U1U9,
        /// the command with cut and drawer, and the "after" reads.
        /// </summary>
        public void TlacUzavierkaFM_TS(string callaza_a_sParameter, string callaza_a_sCommand, ref Hashtable callaza_a_htHodnotyPred, ref Hashtable callaza_a_htHodnotyPo, string callaza_a_sRetU1U9, string callaza_a_sCesta, int callaza_a_iCasovaSlucka, int callaza_a_iPocetPokusov)
        {
            string callaza_loc_sRetdoSub;
            callaza_loc_sRetdoSub = "\u001b" + ";" + callaza_a_sCommand + "\r";

            if (CALLAZA_Mng_FM.BezRezaca == false)
            {
                callaza_loc_sRetdoSub += "\u001b" + ";CUT" + "\r";
            }
            callaza_loc_sRetdoSub += "\u001b" + ";BO" + "\r";
            callaza_loc_sRetdoSub += "\u001b" + ";BOX" + "\r";

            string callaza_loc_sRetAll;
            callaza_loc_sRetAll = "";

            string callaza_loc_sRetIn;
            callaza_loc_sRetIn = "";

            try
            {
                callaza_loc_sRetAll += CALLAZA_m_NaplnKlucePreCitanieFM(callaza_a_htHodnotyPred);
                callaza_loc_sRetAll += callaza_a_sRetU1U9;
                callaza_loc_sRetAll += callaza_loc_sRetdoSub;
                callaza_loc_sRetAll += CALLAZA_m_NaplnKlucePreCitanieFM(callaza_a_htHodnotyPo);

                callaza_loc_sRetIn = CALLAZA_m_OdstranESCPridajLF(callaza_loc_sRetAll);
                // Both tables are filled from the single answer file: the first occurrence of a
                // key goes to "before", a repeat to "after".
                this.CALLAZA_m_SpracujPrikazFM2_TS(ref callaza_a_htHodnotyPred, ref callaza_a_htHodnotyPo, callaza_loc_sRetIn, callaza_a_sParameter, callaza_a_sCesta, callaza_a_iCasovaSlucka, callaza_a_iPocetPokusov);
                // A 2000 ms pause after a successful exchange, before control returns to the
                // caller.
                System.Threading.Thread.Sleep(2000);
            }
            catch (Exception e)
            {
                if (e.Message.StartsWith("E") && char.IsDigit(e.Message, 1) && e.Message.IndexOf(" : ") > 1)
                {
                    throw new Exception(CALLAZA_m_DecodeError(e.Message));
                }
                else
                {
                    throw e;
                }
            }
        }

        /// <summary>
        /// Reads each key of the table by writing ';IV;key' and reading one answer. The results go
        /// into a new table that replaces the caller's reference only after every key has been
        /// read, so a failure leaves the original untouched. Keys are visited in Hashtable order,
        /// not insertion order.
        /// </summary>
        public void NacitajHodnotyZapisaneNaFM(ref Hashtable Hodnoty)
        {
            Hashtable hashRes;
            // A new table is needed because changing the one being enumerated would break the
            // foreach.
            hashRes = new Hashtable();

            foreach (string sZapisovanaHodnota in Hodnoty.Keys)
            {
                string sRetIn;
                // One write and one read per key, so N keys mean N round trips.
                sRetIn = "\u001b" + ";IV;" + sZapisovanaHodnota + "\r";
                EasyPosWrites(sRetIn);
                string sRetVal;
                // Blocks until the library returns a carriage return.
                sRetVal = EasyPosReads();
                // decimal.Parse uses the current culture, and the value is always divided by 100;
                // for example an answer of 2000 becomes 20.
                if ((GetValue.kDPH1 == sZapisovanaHodnota) || (GetValue.kDPH2 == sZapisovanaHodnota))
                {
                    decimal dHodnota;
                    dHodnota = decimal.Parse(sRetVal);
                    dHodnota = dHodnota / 100;
                    sRetVal = dHodnota.ToString();
                }
                hashRes.Add(sZapisovanaHodnota, sRetVal);
            }
            // Only keys from the input table can appear, each exactly once.
            Hodnoty = hashRes;
        }

        /// <summary>
        /// Reads all keys in one file exchange. It writes one "IV;key" line per key, deletes old
        /// .out files, writes the command file and parses the answer. The caller's table is
        /// replaced by whatever keys the answer held, which may differ from the keys asked for.
        /// </summary>
        public void NacitajHodnotyZapisaneNaFM_TS(ref Hashtable Hodnoty, string callaza_a_sCesta, string callaza_a_sParameter, int callaza_a_iCasovaSlucka, int callaza_a_iPocetPokusov)
        {
            string callaza_loc_sRetdoSub;

            callaza_loc_sRetdoSub = "";

            try
            {
                foreach (string sZapisovanaHodnota in Hodnoty.Keys)
                {
                    // No ESC prefix is written because the file format needs none, and each line
                    // ends with CRLF.
                    callaza_loc_sRetdoSub = callaza_loc_sRetdoSub + "IV;" + sZapisovanaHodnota + "\r\n";
                }

                string sFileOutput;
                // Runs before the write, so the poll cannot see a stale answer file.
                CALLAZA_m_VymazOutSubory(callaza_a_sCesta, callaza_a_iCasovaSlucka);
                sFileOutput = ExportujEscSekvenciuDoSuboruGroup_TS(callaza_loc_sRetdoSub, callaza_a_sCesta, callaza_a_sParameter);
                // EasyPosReads_TS throws when no OK arrives in time, so the assignment happens
                // only on success.
                Hodnoty = EasyPosReads_TS(sFileOutput, callaza_a_iCasovaSlucka, callaza_a_iPocetPokusov);
            }
            catch (Exception e)
            {
                if (e.Message.StartsWith("E") && char.IsDigit(e.Message, 1) && e.Message.IndexOf(" : ") > 1)
                {
                    throw new Exception(CALLAZA_m_DecodeError(e.Message));
                }
                else
                {
                    throw e;
                }
            }
        }

        /// <summary>
        /// vypisanie chybneho kodu - string
        /// </summary>
        /// <param name="a_sErr">chybny kod</param>
        /// <returns>popis chyby</returns>
        public string GetError(string a_sErr)
        {
            string sRetVal;
            sRetVal = "";

            try
            {
                // Codes are compared as strings, so "07" is not found and falls through to the
                // unknown-code text.
                if (_htErrors.ContainsKey(a_sErr))
                    sRetVal = _htErrors[a_sErr].ToString();
                else
                    sRetVal = "Neznáma chyba: " + a_sErr;
            }
            catch { }

            return sRetVal;
        }
        #endregion


        #region privatne metody
        /// <summary>
        /// Ulozi string z parametra ako subor .zal do zadaného adresara, ak nazov suboru patri medzi zalohovane parametre.
        /// </summary>
        /// <param name="callaza_a_sString">ESC sekvencia, ktora ma byt zapisana do suboru.</param>
        /// <param name="callaza_loc_sDir">Adresar, v ktorom sa ma subor ulozit.</param>
        /// <param name="callaza_a_sParameter">Nazov suboru.</param>
        /// <returns>Vracia false, ak nastala chyba pri vyhodnoteni parametra, inak vracia true.</returns>
        private bool ExportujEscSekvenciuDoSuboru(string callaza_a_sString, string callaza_loc_sDir, string callaza_a_sParameter)
        {
            try
            {
                // Substring(0, 2) throws for a parameter shorter than two characters. The outer
                // catch turns that into a false result and no file is written.
                if (callaza_i_sParamZAL.IndexOf(callaza_a_sParameter.Substring(0, 2)) > -1)
                {
                    try
                    {
                        Encoding enc = null;

                        string callaza_loc_sRetAll;
                        // The same conversion as the direct write, so the saved text matches what
                        // the module would get.
                        callaza_loc_sRetAll = CALLAZA_m_ConvertString(callaza_a_sString, out enc);

                        // The name is directory\parameter_yyMMddHHmmss.zal, with the year cut to
                        // two digits. A second export of the same parameter within one second
                        // overwrites the first, since append is false.
                        using (StreamWriter SW = new StreamWriter(callaza_loc_sDir + "\\" + callaza_a_sParameter + "_" + CALLAZA_m_GetCurrentYYYYMMDD(false) + CALLAZA_m_GetCurrentHHMMSS() + ".zal", false, enc))
                        {
                            SW.Write(callaza_loc_sRetAll);
                            SW.Flush();
                            SW.Close();
                        }
                    }
                    catch
                    {
                        //ziadna akcia
                    }
                }
            }
            catch (Exception)
            {
                // Returns false only when the prefix check fails. Write errors are swallowed
                // inside and still return true.
                return false;
            }
            return true;
        }

        /// <summary>
        /// Ulozi string z parametra ako vstupny subor modulu do zadaného adresara, pripadne aj zalohu .zal.
        /// </summary>
        /// <param name="callaza_a_sString">ESC sekvencia, ktora ma byt zapisana do suboru.</param>
        /// <param name="callaza_loc_sDir">Adresar, v ktorom sa ma subor ulozit.</param>
        /// <param name="callaza_a_sParameter">Nazov suboru.</param>
        /// <returns>Cesta k vystupnemu suboru modulu.</returns>
        private string ExportujEscSekvenciuDoSuboru_TS(string callaza_a_sString, string callaza_loc_sDir, string callaza_a_sParameter)
        {
            // Writes the command file for the file transport, saves a .zal copy when export is on,
            // and returns the path where the answer is expected. The file content is converted by
            // the encoding setting before writing.
            Encoding enc = null;

            string callaza_loc_sRetAll;
            callaza_loc_sRetAll = CALLAZA_m_ConvertString(callaza_a_sString, out enc);

            string sFileName;
            sFileName = "";
            string sFileNameZal;
            sFileNameZal = "";
            string sClearFilename;
            sClearFilename = callaza_a_sParameter + "_" + CALLAZA_m_GetCurrentYYYYMMDD(false) + CALLAZA_m_GetCurrentHHMMSS();

            // IN.DAT mode always reuses one fixed file name. The other mode makes a new
            // timestamped .IN file per command.
            if (CALLAZA_Mng_FM.IsInOutDat)
            {
                sFileName = callaza_loc_sDir + "\\IN.DAT";
            }
            else
            {
                sFileName = callaza_loc_sDir + "\\" + sClearFilename + ".IN";
            }

            // Overwrites any existing file of the same name.
            using (StreamWriter SW = new StreamWriter(sFileName, false, enc))
            {
                SW.Write(callaza_loc_sRetAll);
                SW.Flush();
                SW.Close();
            }

            // A backup copy is made only when export is on and the parameter prefix is listed in
            // callaza_i_sParamZAL.
            if (CALLAZA_Mng_FM.ExportujEsc == true)
            {
                if (callaza_i_sParamZAL.IndexOf(callaza_a_sParameter.Substring(0, 2)) > -1)
                {
                    try
                    {
                        if (CALLAZA_Mng_FM.IsInOutDat == true)
                        {
                            // In IN.DAT mode the backup takes the timestamped name, since IN.DAT
                            // itself carries none.
                            sFileNameZal = sFileName.Replace("IN.DAT", sClearFilename + ".zal");
                        }
                        else
                        {
                            sFileNameZal = sFileName.Replace(".IN", ".zal");
                        }

                        // Moves the backup into CestaKSuboru by replacing the working directory
                        // wherever it occurs in the path string.
                        sFileNameZal = sFileNameZal.Replace(callaza_loc_sDir, CALLAZA_Mng_FM.CestaKSuboru);
                        using (StreamWriter SW = new StreamWriter(sFileNameZal, false, enc))
                        {
                            SW.Write(callaza_loc_sRetAll);
                            SW.Flush();
                            SW.Close();
                        }
                    }
                    catch
                    {
                        //ziadna akcia
                    }
                }
            }

            // Waits the read delay before deriving the answer name: OUT.DAT in IN.DAT mode, or the
            // same name with ".out" in place of ".IN".
            if (CALLAZA_Mng_FM.IsInOutDat == true)
            {
                Thread.Sleep(_iDelayInOutDatRead);
                // Only the file name changes; the answer file is expected in the same directory as
                // the command file.
                sFileName = sFileName.Replace("IN.DAT", "OUT.DAT");
            }
            else
            {
                Thread.Sleep(_iDelayDatRead);
                sFileName = sFileName.Replace(".IN", ".out");
            }


            // Eleven existence checks run one after another without any pause, so they finish
            // almost at once. The caller does the real waiting.
            for (int i = 0; i <= 10; i++)
            {
                try
                {
                    if (System.IO.File.Exists(sFileName) == true)
                    {
                        return sFileName;
                    }
                }
                catch
                {
                    //ziadna akcia
                }
            }

            // The expected path is returned even when the file has not yet appeared.
            return sFileName;
        }

        /// <summary>
        /// Ulozi string z parametra ako vstupny subor modulu do zadaného adresara.
        /// </summary>
        /// <param name="callaza_a_sString">Prikazy, ktore maju byt zapisane do suboru.</param>
        /// <param name="callaza_loc_sDir">Adresar, v ktorom sa ma subor ulozit.</param>
        /// <param name="callaza_a_sParameter">Nazov suboru.</param>
        /// <returns>Cesta k vystupnemu suboru modulu.</returns>
        private string ExportujEscSekvenciuDoSuboruGroup_TS(string callaza_a_sString, string callaza_loc_sDir, string callaza_a_sParameter)
        {
            // Same as ExportujEscSekvenciuDoSuboru_TS without the .zal backup; used for grouped IV
            // reads.
            Encoding enc = null;

            string callaza_loc_sRetAll;
            callaza_loc_sRetAll = CALLAZA_m_ConvertString(callaza_a_sString, out enc);

            string sFileName;
            sFileName = "";
            string sClearFilename;
            sClearFilename = callaza_a_sParameter + "_" + CALLAZA_m_GetCurrentYYYYMMDD(false) + CALLAZA_m_GetCurrentHHMMSS();
            if (CALLAZA_Mng_FM.IsInOutDat)
            {
                sFileName = callaza_loc_sDir + "\\IN.DAT";
            }
            else
            {
                sFileName = callaza_loc_sDir + "\\" + sClearFilename + ".IN";
            }

            using (StreamWriter SW = new StreamWriter(sFileName, false, enc))
            {
                SW.Write(callaza_loc_sRetAll);
                SW.Flush();
                SW.Close();
            }


            // The same waits and answer-name rules as the single-command helper.
            if (CALLAZA_Mng_FM.IsInOutDat == true)
            {
                Thread.Sleep(_iDelayInOutDatRead);
                sFileName = sFileName.Replace("IN.DAT", "OUT.DAT");
            }
            else
            {
                Thread.Sleep(_iDelayDatRead);
                sFileName = sFileName.Replace(".IN", ".out");
            }


            for (int i = 0; i <= 10; i++)
            {
                try
                {
                    if (System.IO.File.Exists(sFileName) == true)
                    {
                        return sFileName;
                    }
                }
                catch
                {
                    //ziadna akcia
                }
            }

            return sFileName;
        }

        /// <summary>
        /// Metoda sprocesuje vystupny subor modulu v pripade, ze tlaciaren nie je v stave READY (nemá papier, je v stave OFF-LINE a podobne). 
        /// </summary>
        /// <param name="callaza_a_sFileOutput">Subor, v ktorom ocakavame vystup z fiskálneho modulu.</param>
        private void VyhodnotenieChybVOUTSubore_TS(string callaza_a_sFileOutput, int callaza_a_iCasovaSlucka, int callaza_a_iPocetPokusov)
        {
            // Kept outside the loop so that both catch paths and the finally can close it.
            StreamReader oStreamReader = null;

            try
            {
                string callaza_loc_sRetVal;
                callaza_loc_sRetVal = "";

                // Polls up to PocetPokusov times for the OUT file. Only a line containing "OK" or
                // one containing "E" decides the result; other lines are ignored. No OK after the
                // last attempt is an error.
                for (int j = 0; j < callaza_a_iPocetPokusov; j++)
                {
                    try
                    {
                        // A missing file costs one time slice and one attempt.
                        if (System.IO.File.Exists(callaza_a_sFileOutput) == true)
                        {
                            // kontrola len v pripade, ze subor existuje
                            CALLAZA_m_Delay(callaza_a_sFileOutput, callaza_a_iCasovaSlucka);

                            try
                            {
                                // The file is reread from the start on every attempt.
                                oStreamReader = new StreamReader(callaza_a_sFileOutput);
                                string sContent;

                                while ((sContent = oStreamReader.ReadLine()) != null)
                                {
                                    // OK is checked first, so a line containing both "OK" and "E"
                                    // counts as OK.
                                    if (sContent.IndexOf("OK") > -1)
                                    {
                                        callaza_loc_sRetVal = "OK";
                                    }
                                    else if (sContent.IndexOf("E") > -1)
                                    {
                                        // Any line with an uppercase "E" anywhere and no "OK"
                                        // counts as an error, and its text becomes the exception
                                        // message.
                                        callaza_loc_sRetVal = sContent;
                                        throw new Exception(callaza_loc_sRetVal);
                                    }
                                }

                                // A read up to OK ends the polling; a file still without OK is
                                // read again after one time slice.
                                if (callaza_loc_sRetVal == "OK") break;
                                Thread.Sleep(callaza_a_iCasovaSlucka);
                            }
                            catch
                            {
                                //ak vrati pri vyhodnokovani nejaky text obsahujuci E, povazujeme to za chybu
                                if (callaza_loc_sRetVal.IndexOf("E") > -1)
                                {
                                    // The inner catch rethrows only when an error line was stored;
                                    // other read errors, such as a file still locked by the
                                    // module, just end this attempt.
                                    throw new Exception(callaza_loc_sRetVal);
                                }

                                // Closes the reader before the next attempt so the module can
                                // rewrite the file.
                                if (oStreamReader != null) oStreamReader.Close();
                                oStreamReader = null;
                            }
                        }
                        else
                        {
                            // ak subor neexistuje, uspava aplikaciu
                            Thread.Sleep(callaza_a_iCasovaSlucka);
                        }
                    }
                    catch
                    {
                        //ak vrati pri vyhodnokovani nejaky text obsahujuci E, povazujeme to za chybu
                        if (callaza_loc_sRetVal.IndexOf("E") > -1)
                        {
                            throw new Exception(callaza_loc_sRetVal);
                        }
                    }
                    finally
                    {
                        // zatvorenie otvoreného stream readeru
                        if (oStreamReader != null)
                        {
                            oStreamReader.Close();
                        }

                        oStreamReader = null;
                    }
                }
                // Also thrown at once when the attempt count is 0 or less, since the loop never
                // runs.
                if (callaza_loc_sRetVal != "OK") throw new Exception("Komunikácia s FM - skúste zvýšiť Počet pokusov opakovania alebo Povolený čas odozvy v Nastaveniach pokladne");
            }
            catch (Exception e)
            {
                if (oStreamReader != null)
                {
                    oStreamReader.Close();
                }

                oStreamReader = null;

                throw e;
            }
        }

        /// <summary>
        /// V pripade, ze sa podarilo v kasovom systeme nacitat stav dat na modulu, metoda vracia Hastable s hodnotami, inak throws.
        /// </summary>
        /// <param name="callaza_a_sCesta">Subor, v ktorom ocakavame vystup z fiskálneho modulu.</param>
        /// <returns>Hashtable s hodnotami vystupu z fiskalneho modulu.</returns>
        private Hashtable EasyPosReads_TS(string callaza_a_sCesta, int callaza_a_iCasovaSlucka, int callaza_a_iPocetPokusov)
        {
            // Reads the answer to a grouped IV request into a new Hashtable and returns it once an
            // OK line is reached. Error lines throw; running out of attempts throws the
            // communication message.
            Hashtable callaza_loc_htOut;
            callaza_loc_htOut = new Hashtable();
            StreamReader oStreamReader = null;

            try
            {
                string callaza_loc_sRetVal;
                callaza_loc_sRetVal = "";

                string sContent;

                for (int j = 0; j < callaza_a_iPocetPokusov; j++)
                {
                    try
                    {
                        // A missing file costs one time slice and one attempt.
                        if (System.IO.File.Exists(callaza_a_sCesta) == true)
                        {
                            CALLAZA_m_Delay(callaza_a_sCesta, callaza_a_iCasovaSlucka);
                            try
                            {

                                // Each attempt opens the file afresh.
                                oStreamReader = new StreamReader(callaza_a_sCesta);
                                // Each attempt reads the answer afresh.
                                callaza_loc_htOut.Clear();

                                while ((sContent = oStreamReader.ReadLine()) != null)
                                {
                                    // Lines holding '=' are values. They are checked before OK and
                                    // E, so a value line is never read as a status.
                                    if (sContent.IndexOf("=") > -1)
                                    {
                                        // An answer line is split on ';'. "IV;10=2000" gives key
                                        // "10" with value "2000".
                                        string[] arrNew = sContent.Split(';');
                                        string[] arrNewContent;
                                        string callaza_loc_sKeyToAdd;
                                        // A four-field line gets a composite key from fields 1, 2
                                        // and the name; for example "X;a;b;c=5" gives key "a;b;c"
                                        // with value "5".
                                        if (arrNew.Length == 4)
                                        {
                                            arrNewContent = arrNew[3].Split('=');
                                            callaza_loc_sKeyToAdd = arrNew[1].Trim() + ";" + arrNew[2].Trim() + ";" + arrNewContent[0].Trim();
                                        }
                                        else
                                        {
                                            // A line with '=' but no ';' makes arrNew[1] throw,
                                            // which ends this attempt through the catch below.
                                            arrNewContent = arrNew[1].Split('=');
                                            callaza_loc_sKeyToAdd = arrNewContent[0].Trim();
                                        }

                                        // Everything after the first '=' up to the next '=' is the
                                        // value, with spaces trimmed.
                                        string sVal = arrNewContent[1].Trim();

                                        // All five kDPH keys are scaled here, not only the first
                                        // two as on the other read paths.
                                        if ((GetValue.kDPH1 == callaza_loc_sKeyToAdd) ||
                                            (GetValue.kDPH2 == callaza_loc_sKeyToAdd) ||
                                            (GetValue.kDPH3 == callaza_loc_sKeyToAdd) ||
                                            (GetValue.kDPH4 == callaza_loc_sKeyToAdd) ||
                                            (GetValue.kDPH5 == callaza_loc_sKeyToAdd))
                                        {
                                            decimal dHodnota;
                                            dHodnota = decimal.Parse(sVal);
                                            // Only values of 100 or more are divided, so "2000"
                                            // becomes 20 while "20" stays 20.
                                            if (dHodnota >= 100)
                                            {
                                                dHodnota = dHodnota / 100;
                                            }
                                            sVal = dHodnota.ToString();
                                        }

                                        // Add throws on a repeated key. This ends the pass through
                                        // the catch below.
                                        callaza_loc_htOut.Add(callaza_loc_sKeyToAdd, sVal);
                                    }
                                    else if (sContent.IndexOf("OK") > -1) callaza_loc_sRetVal = "OK";
                                    else if (sContent.IndexOf("E") > -1)
                                    {
                                        callaza_loc_sRetVal = sContent;
                                        throw new Exception(callaza_loc_sRetVal);
                                    }
                                }

                                // When every one of keys 10 to 14 reads exactly "0", the code
                                // below overwrites them with fixed numbers. A missing key gives
                                // null, which is not "0", so that alone skips the replacement.
                                bool blnZmenitPlati;
                                // Stays true only if all five keys hold exactly "0".
                                blnZmenitPlati = true;
                                string[] arrPlatdielka;
                                arrPlatdielka = new string[] { GetValue.kDPH1, GetValue.kDPH2, GetValue.kDPH3, GetValue.kDPH4, GetValue.kDPH5 };

                                for (int i = 0; i < arrPlatdielka.Length; i++)
                                {
                                    if (callaza_loc_htOut[arrPlatdielka[i]]?.ToString() != "0")
                                    {
                                        blnZmenitPlati = false;
                                        break;
                                    }
                                }

                                if (blnZmenitPlati)
                                {
                                    for (int i = 0; i < arrPlatdielka.Length; i++)
                                    {
                                        switch (arrPlatdielka[i])
                                        {
                                            case GetValue.kDPH1:
                                                // These replacements are stored as int, not string,
                                                // unlike every other value in the table. Readers
                                                // that call ToString() still get "19" and so on.
                                                callaza_loc_htOut[arrPlatdielka[i]] = 19;
                                                break;
                                            case GetValue.kDPH2:
                                                callaza_loc_htOut[arrPlatdielka[i]] = 23;
                                                break;
                                            case GetValue.kDPH3:
                                                callaza_loc_htOut[arrPlatdielka[i]] = 5;
                                                break;
                                            case GetValue.kDPH4:
                                                callaza_loc_htOut[arrPlatdielka[i]] = 10;
                                                break;
                                            case GetValue.kDPH5:
                                                callaza_loc_htOut[arrPlatdielka[i]] = 19;
                                                break;
                                        }
                                    }
                                }

                                // Returns right after the first file that was read up to its OK; a
                                // file still without OK is read again after one time slice. A read
                                // exception skips the return and goes to the next attempt.
                                if (callaza_loc_sRetVal == "OK") return callaza_loc_htOut;
                                Thread.Sleep(callaza_a_iCasovaSlucka);
                            }
                            catch (Exception)
                            {
                                //ak vrati pri vyhodnokovani nejaky text obsahujuci E, povazujeme to za chybu
                                if (callaza_loc_sRetVal.IndexOf("E") > -1)
                                {
                                    // A stored error line is rethrown; any other read exception
                                    // falls through to the cleanup and the next attempt.
                                    throw new Exception(callaza_loc_sRetVal);
                                }

                                if (oStreamReader != null) oStreamReader.Close();
                                oStreamReader = null;
                            }
                        }
                        else
                        {
                            // ak subor neexistuje, uspava aplikaciu
                            Thread.Sleep(callaza_a_iCasovaSlucka);
                        }
                    }
                    catch
                    {
                        //ak vrati pri vyhodnokovani nejaky text obsahujuci E, povazujeme to za chybu
                        if (callaza_loc_sRetVal.IndexOf("E") > -1)
                        {
                            throw new Exception(callaza_loc_sRetVal);
                        }
                    }
                }

                // No answer read up to its OK within the attempts is an error.
                throw new Exception("Komunikácia s FM - skúste zvýšiť Počet pokusov opakovania alebo Povolený čas odozvy v Nastaveniach pokladne");
            }
            catch (Exception e)
            {
                // Rethrows, and the finally block still closes the reader.
                throw e;
            }
            finally
            {
                // zatvorenie otvoreného stream readeru
                if (oStreamReader != null)
                {
                    oStreamReader.Close();
                }

                oStreamReader = null;
            }
        }

        /// <summary>
        /// Funkcia na začiatku anvýkonu príkazov modulu vymaže Out subory, pre prípad,že modul nezanikol úspešne a DLL sa nepodarilo uzatvoriť
        /// </summary>
        /// <param name="callaza_a_sPathToDirectory">Cesta k adresaru LOG</param>
        private void CALLAZA_m_VymazOutSubory(string callaza_a_sPathToDirectory, int callaza_a_iCasovaSlucka)
        {
            // Deletes every *.out file in the directory, and also OUT.DAT in IN.DAT mode, so a
            // later poll only sees the answer to the new command.
            try
            {
                string[] arrFilesToDelete;
                // A missing directory throws here. The catch below swallows it, and the OUT.DAT
                // deletion is skipped too.
                arrFilesToDelete = Directory.GetFiles(callaza_a_sPathToDirectory, "*.out");

                foreach (string callaza_loc_sPath in arrFilesToDelete)
                {
                    try
                    {
                        // A file that cannot be deleted, for example one still locked, is skipped
                        // and the rest are still tried.
                        File.Delete(callaza_loc_sPath);
                    }
                    catch
                    {
                    }
                }
                // In IN.DAT mode the answer is the shared OUT.DAT.
                if (CALLAZA_Mng_FM.IsInOutDat) File.Delete(callaza_a_sPathToDirectory + "\\OUT.DAT");
            }
            catch
            {
                //ignorovanie prípadného chybného stavu
            }
        }

        /// <summary>
        /// Sleeps one time slice when the answer file exists but is still empty, giving the module
        /// time to write it. The caller has already checked that the file exists.
        /// </summary>
        private void CALLAZA_m_Delay(string callaza_a_sPathFile, int callaza_a_iTimeDelay)
        {
            // Only zero length triggers the wait; a partly written file is read at once and may be
            // reread on a later attempt.
            if (Microsoft.VisualBasic.FileIO.FileSystem.GetFileInfo(callaza_a_sPathFile).Length == 0)
            {
                Thread.Sleep(callaza_a_iTimeDelay);
            }
        }

        /// <summary>
        /// Procedúra na spracovanie jednoduhého prikazu v FM, vrati aj stav z FM
        /// </summary>
        /// <param name="callaza_a_htHodnotyFM">Hodnoty z FM, vstupny parameter, vystupny parameter</param>
        /// <param name="callaza_a_sRetdoSub">príkaz/y na vykonanie voči modulu</param>
        /// <param name="callaza_a_sParam">nazov cmp suboru v pripade potreby exportu</param>
        private void CALLAZA_m_SpracujPrikazFM_TS(ref Hashtable callaza_a_htHodnotyFM, string callaza_a_sRetdoSub, string callaza_a_sParam, string callaza_a_sCesta, int callaza_a_iCasovaSlucka, int callaza_a_iPocetPokusov, string a_sLogFile)
        {
            // Stays empty until an OK or error line is read; an empty value at the end selects the
            // communication message.
            string sRetVal;
            sRetVal = "";

            Hashtable callaza_loc_htOut;
            callaza_loc_htOut = new Hashtable();
            string sPathCommand;
            sPathCommand = "";
            string sOut;
            sOut = "";
            // The number of values expected back, one per key in the caller's table.
            int loc_Count = callaza_a_htHodnotyFM.Count;
            try
            {
                // Clears old answers so the poll below cannot read a stale file.
                CALLAZA_m_VymazOutSubory(callaza_a_sCesta, callaza_a_iCasovaSlucka);
                int callaza_i_cnt;

                Encoding callaza_loc_enc = null;

                string callaza_loc_zal_subor_bz;
                callaza_loc_zal_subor_bz = CALLAZA_m_ConvertString(callaza_a_sRetdoSub, out callaza_loc_enc);


                string sFilenameFirmware;
                // Parameter plus a yyMMddHHmmss stamp, shared by the .IN name and the .zal name.
                sFilenameFirmware = callaza_a_sParam + "_" + CALLAZA_m_GetCurrentYYYYMMDD(false) + CALLAZA_m_GetCurrentHHMMSS();

                // IN.DAT mode writes to a fixed name; otherwise each command gets its own
                // timestamped .IN file.
                if (CALLAZA_Mng_FM.IsInOutDat)
                {
                    sPathCommand = callaza_a_sCesta + "\\IN.DAT";

                }
                else
                {
                    sPathCommand = callaza_a_sCesta + "\\" + sFilenameFirmware + ".IN";
                }

                // The content was converted by the encoding setting, and the same encoding is used
                // to write it.
                using (StreamWriter SW = new StreamWriter(sPathCommand, false, callaza_loc_enc))
                {
                    SW.Write(callaza_loc_zal_subor_bz);
                    SW.Flush();
                    SW.Close();
                    // Logs the command file path; m_Log does nothing when the log path is empty.
                    m_Log(a_sLogFile, sPathCommand);
                }

                // Substring(0, 2) needs a parameter of at least two characters, because this check
                // is outside the inner try.
                if ((CALLAZA_Mng_FM.ExportujEsc == true) && (callaza_i_sParamZAL.IndexOf(callaza_a_sParam.Substring(0, 2)) > -1))
                {
                    try
                    {
                        string sPath;

                        if (CALLAZA_Mng_FM.IsInOutDat)
                        {
                            sPath = sPathCommand.Replace("IN.DAT", sFilenameFirmware + ".zal");
                        }
                        else
                        {
                            sPath = sPathCommand.Replace(".IN", ".zal");
                        }

                        // The backup path swaps the working directory for CestaKSuboru by plain
                        // text replacement.
                        sPath = sPath.Replace(callaza_a_sCesta, CALLAZA_Mng_FM.CestaKSuboru);
                        using (StreamWriter callaza_loc_swFile = new StreamWriter(sPath, false, callaza_loc_enc))
                        {
                            callaza_loc_swFile.Write(callaza_loc_zal_subor_bz);
                            callaza_loc_swFile.Flush();
                            callaza_loc_swFile.Close();
                            m_Log(a_sLogFile, sPath);
                        }
                    }
                    catch
                    {
                        //ziadna akcia
                    }
                }

                // IN.DAT mode waits the longer write delay (6000 ms) before the first look; the
                // timestamped mode waits 1000 ms.
                if (CALLAZA_Mng_FM.IsInOutDat)
                {
                    Thread.Sleep(_iDelayInOutDatWrite);
                    sOut = sPathCommand.Replace("IN.DAT", "OUT.DAT");
                }
                else
                {
                    Thread.Sleep(_iDelayDatWrite);
                    sOut = sPathCommand.Replace(".IN", ".out");
                }
                // Declared outside the loop so that the finally can close it after each attempt.
                StreamReader callaza_loc_sr = null;

                bool cnt = true;
                // cnt turns false once an OK or error line is read, which stops further attempts.
                for (callaza_i_cnt = 1; callaza_i_cnt <= callaza_a_iPocetPokusov; callaza_i_cnt++)
                {
                    if (cnt == false) break;

                    try
                    {

                        // A missing answer file costs one time slice and one attempt.
                        if (System.IO.File.Exists(sOut) == true)
                        {
                            // Each attempt reads the answer afresh.
                            callaza_loc_htOut.Clear();
                            CALLAZA_m_Delay(sOut, callaza_a_iCasovaSlucka);
                            try
                            {
                                
                                callaza_loc_sr = new StreamReader(sOut);


                                string callaza_loc_sLine;
                                while ((callaza_loc_sLine = callaza_loc_sr.ReadLine()) != null)
                                {
                                    // Reading stops at the first OK, so values written after it
                                    // are never read. OK is checked before '=', so a value line
                                    // containing "OK" counts as OK.
                                    if (callaza_loc_sLine.IndexOf("OK") > -1)
                                    {
                                        cnt = false;
                                        sRetVal = "OK";
                                        break;
                                    }
                                    else if (callaza_loc_sLine.IndexOf("=") > -1)
                                    {
                                        // Takes the part after the first ';' and splits it at '='.
                                        // "IV;20=1234" gives key "20" with value "1234"; a line
                                        // without ';' throws and starts a new attempt.
                                        var callaza_loc_arrKey = callaza_loc_sLine.Split(';')[1].Split('=');
                                        string callaza_loc_s_KeyToAdd;
                                        callaza_loc_s_KeyToAdd = callaza_loc_arrKey[0].Trim();

                                        string sVal = callaza_loc_arrKey[1].Trim();

                                        if ((GetValue.kDPH1 == callaza_loc_s_KeyToAdd) ||
                                            (GetValue.kDPH2 == callaza_loc_s_KeyToAdd))
                                        {
                                            decimal dHodnota;
                                            dHodnota = decimal.Parse(sVal);
                                            dHodnota = dHodnota / 100;
                                            sVal = dHodnota.ToString();
                                        }

                                        // A repeated key makes Add throw, which ends this attempt;
                                        // the next attempt clears the table and rereads.
                                        callaza_loc_htOut.Add(callaza_loc_s_KeyToAdd, sVal);
                                    }
                                    else if (callaza_loc_sLine.IndexOf("E") > -1)
                                    {
                                        // An error line ends the polling, and its text becomes the
                                        // exception thrown below.
                                        cnt = false;
                                        sRetVal = callaza_loc_sLine;
                                        break;
                                    }
                                }
                                // An answer not yet written up to its OK or error line is read
                                // again after one time slice.
                                if (cnt) System.Threading.Thread.Sleep(callaza_a_iCasovaSlucka);
                            }
                            catch (Exception)
                            {
                                // A read failure waits one time slice; cnt stays true, so the loop
                                // tries again.
                                if (callaza_loc_sr != null) callaza_loc_sr.Close();
                                callaza_loc_sr = null;
                                System.Threading.Thread.Sleep(callaza_a_iCasovaSlucka);
                            }
                            finally
                            {
                                if (callaza_loc_sr != null)
                                    callaza_loc_sr.Close();

                                callaza_loc_sr = null;
                                
                            }
                        }
                        else
                        {
                            System.Threading.Thread.Sleep(callaza_a_iCasovaSlucka);     // ak subor neexistuje, uspava aplikaciu    
                        }
                    }
                    catch
                    {
                        // Any exception outside the file read stops all further attempts.
                        break;
                    }
                    
                }
            }
            catch (Exception e)
            {
                throw e;
            }

            // Success needs both an OK line and exactly one value per key asked for. An OK with
            // too few values falls to the else branch and throws with the message "OK".
            if ((sRetVal == "OK") && (callaza_loc_htOut.Count == loc_Count))
            {
                callaza_a_htHodnotyFM = callaza_loc_htOut;
            }
            else
            {
                // No OK and no error line within the attempts means a timeout, reported with the
                // communication hint.
                if (sRetVal == "")
                {
                    sRetVal = "Komunikácia s FM - skúste zvýšiť Počet pokusov opakovania alebo Povolený čas odozvy v Nastaveniach pokladne";
                }

                // The caller's table is left as it was whenever this throws.
                throw new Exception(sRetVal);
            }
        }

        /// <summary>
        /// Procedúra na spracovanie jednoduhého prikazu v FM, vrati aj stav z FM
        /// </summary>
        /// <param name="callaza_a_htHodnotyPred">Hodnoty z FM pred uzávierkou, vstupny parameter, vystupny parameter</param>
        /// <param name="callaza_a_htHodnotyPo">Hodnoty z FM po uzávierke, vstupny parameter, vystupny parameter</param>
        /// <param name="callaza_a_sRetdoSub">príkaz/y na vykonanie voči modulu</param>
        /// <param name="callaza_a_sParam">nazov cmp suboru v pripade potreby exportu</param>
        private void CALLAZA_m_SpracujPrikazFM2_TS(ref Hashtable callaza_a_htHodnotyPred, ref Hashtable callaza_a_htHodnotyPo, string callaza_a_sRetdoSub, string callaza_a_sParam, string callaza_a_sCesta, int callaza_a_iCasovaSlucka, int callaza_a_iPocetPokusov)
        {
            string sRetVal;
            sRetVal = "";

            string sPathCommand;
            sPathCommand = "";
            string sOut;
            sOut = "";
            // Expected total of values: the keys of both tables together.
            int iCountPred = callaza_a_htHodnotyPred.Count;
            int iCountPo = callaza_a_htHodnotyPo.Count;

            Hashtable htOut;
            htOut = new Hashtable();
            Hashtable htOutPo = new Hashtable();
            try
            {
                // Clears stale answers first so the poll reads only the reply to this command.
                CALLAZA_m_VymazOutSubory(callaza_a_sCesta, callaza_a_iCasovaSlucka);

                Encoding enc = null;

                string zal_subor_bz;
                // Converted by the encoding setting; the same encoding writes both the command
                // file and the backup.
                zal_subor_bz = CALLAZA_m_ConvertString(callaza_a_sRetdoSub, out enc);


                string sFilenameFirmware;
                sFilenameFirmware = callaza_a_sParam + "_" + CALLAZA_m_GetCurrentYYYYMMDD(false) + CALLAZA_m_GetCurrentHHMMSS();

                if (CALLAZA_Mng_FM.IsInOutDat)
                {
                    sPathCommand = callaza_a_sCesta + "\\IN.DAT";

                }
                else
                {
                    sPathCommand = callaza_a_sCesta + "\\" + sFilenameFirmware + ".IN";
                }

                // Overwrites any earlier file of the same name; in IN.DAT mode that is always the
                // same file.
                using (StreamWriter SW = new StreamWriter(sPathCommand, false, enc))
                {
                    SW.Write(zal_subor_bz);
                    SW.Flush();
                    SW.Close();
                }

                // A .zal copy is written only when export is on and the first two characters of
                // the parameter are in callaza_i_sParamZAL. The parameter must therefore be at
                // least two characters long, or Substring throws.
                if ((CALLAZA_Mng_FM.ExportujEsc == true) && (callaza_i_sParamZAL.IndexOf(callaza_a_sParam.Substring(0, 2)) > -1))
                {
                    try
                    {
                        string sPath;

                        if (CALLAZA_Mng_FM.IsInOutDat)
                        {
                            sPath = sPathCommand.Replace("IN.DAT", sFilenameFirmware + ".zal");
                        }
                        else
                        {
                            sPath = sPathCommand.Replace(".IN", ".zal");
                        }

                        sPath = sPath.Replace(callaza_a_sCesta, CALLAZA_Mng_FM.CestaKSuboru);
                        using (StreamWriter sw = new StreamWriter(sPath, false, enc))
                        {
                            sw.Write(zal_subor_bz);
                            sw.Flush();
                            sw.Close();
                        }
                    }
                    catch
                    {
                        //ziadna akcia
                    }
                }

                // IN.DAT mode waits 6000 ms before the first look; the timestamped mode waits 1000
                // ms.
                if (CALLAZA_Mng_FM.IsInOutDat)
                {
                    Thread.Sleep(_iDelayInOutDatWrite);
                    sOut = sPathCommand.Replace("IN.DAT", "OUT.DAT");
                }
                else
                {
                    Thread.Sleep(_iDelayDatWrite);
                    sOut = sPathCommand.Replace(".IN", ".out");
                }
                StreamReader oStreamReader = null;

                bool cnt = true;
                // Each attempt either reads the file or sleeps one time slice; cnt stops the loop
                // after an OK or error line.
                for (int i = 1; i <= callaza_a_iPocetPokusov; i++)
                {
                    if (cnt == false) break;

                    try
                    {
                        if (System.IO.File.Exists(sOut) == true)
                        {
                            // A retry rereads the whole OUT file, so values collected on an
                            // earlier pass are dropped first; otherwise they would be counted
                            // twice.
                            htOut.Clear();
                            htOutPo.Clear();
                            CALLAZA_m_Delay(sOut, callaza_a_iCasovaSlucka);
                            try
                            {
                                
                                // The answer file is reopened on every attempt.
                                oStreamReader = new StreamReader(sOut);
                                string sContentOut;
                                while ((sContentOut = oStreamReader.ReadLine()) != null)
                                {
                                    // Values after the OK line are not read, so the module must
                                    // list them before it.
                                    if (sContentOut.IndexOf("OK") > -1)
                                    {
                                        cnt = false;
                                        sRetVal = "OK";
                                        break;
                                    }
                                    else if (sContentOut.IndexOf("=") > -1)
                                    {
                                        // The key is the text between the first ';' and the '='; a
                                        // line without ';' throws and starts a new attempt.
                                        var arrKey = sContentOut.Split(';')[1].Split('=');
                                        string callaza_loc_s_KeyToAdd;
                                        callaza_loc_s_KeyToAdd = arrKey[0].Trim();

                                        string sVal = arrKey[1].Trim();

                                        if ((GetValue.kDPH1 == callaza_loc_s_KeyToAdd) ||
                                            (GetValue.kDPH2 == callaza_loc_s_KeyToAdd))
                                        {
                                            decimal dHodnota;
                                            dHodnota = decimal.Parse(sVal);
                                            dHodnota = dHodnota / 100;
                                            sVal = dHodnota.ToString();
                                        }

                                        // A key asked for both before and after the command
                                        // comes twice, the "before" value first; the second
                                        // value belongs to the "after" table.
                                        if (htOut.ContainsKey(callaza_loc_s_KeyToAdd)) htOutPo[callaza_loc_s_KeyToAdd] = sVal;
                                        else htOut.Add(callaza_loc_s_KeyToAdd, sVal);
                                    }
                                    else if (sContentOut.IndexOf("E") > -1)
                                    {
                                        // The error text becomes the exception message thrown
                                        // after the loop.
                                        cnt = false;
                                        sRetVal = sContentOut;
                                        break;
                                    }
                                }
                                if (cnt) System.Threading.Thread.Sleep(callaza_a_iCasovaSlucka);
                            }
                            catch (Exception) 
                            {
                                // Waits one time slice; cnt stays true, so the loop reads the file
                                // again.
                                if (oStreamReader != null) oStreamReader.Close();
                                oStreamReader = null;
                                System.Threading.Thread.Sleep(callaza_a_iCasovaSlucka);
                            }
                            finally
                            {
                                // zatvorenie otvoreného stream readeru
                                if (oStreamReader != null)
                                {
                                    oStreamReader.Close();
                                }

                                oStreamReader = null;
                            }

                            
                        }
                        else
                        {
                            System.Threading.Thread.Sleep(callaza_a_iCasovaSlucka);     // ak subor neexistuje, uspava aplikaciu    
                        }
                    }
                    catch
                    {
                        // Ends polling on any exception that is not caught by the inner read
                        // handler.
                        break;
                    }
                }
            }
            catch (Exception e)
            {
                throw e;
            }

            // Success needs both an "OK" line and exactly as many key=value lines as the two input
            // tables had keys together. A partial answer leaves both tables untouched and ends in
            // an exception.
            if ((sRetVal == "OK") && (htOut.Count + htOutPo.Count == iCountPred + iCountPo))
            {
                // Each value read back goes to the table that asked for it. A key is looked up in
                // the "before" table first; the second value of a key present in both tables goes
                // to the "after" one.
                foreach (DictionaryEntry HodnotaZFM in htOut)
                {
                    // A returned key that is in neither table is dropped without error.
                    var sKeyNew = HodnotaZFM.Key;
                    if (callaza_a_htHodnotyPred.ContainsKey(sKeyNew))
                    {
                        callaza_a_htHodnotyPred[sKeyNew] = HodnotaZFM.Value;
                    }
                    else if (callaza_a_htHodnotyPo.ContainsKey(sKeyNew))
                    {
                        callaza_a_htHodnotyPo[sKeyNew] = HodnotaZFM.Value;
                    }
                }
                // Second occurrences always go to the "after" table, even when that key was only
                // in the "before" table.
                foreach (DictionaryEntry HodnotaZFM in htOutPo)
                {
                    callaza_a_htHodnotyPo[HodnotaZFM.Key] = HodnotaZFM.Value;
                }
            }
            else
            {
                // No OK and no error line within the attempts ends in the communication message.
                if (sRetVal == "")
                {
                    sRetVal = "Komunikácia s FM - skúste zvýšiť Počet pokusov opakovania alebo Povolený čas odozvy v Nastaveniach pokladne";
                }

                throw new Exception(sRetVal);
            }
        }


        /// <summary>
        /// Splits a status register value into named flags from the highest bit down. Bit 64 has no
        /// name and is taken off without one; a value that does not parse gives null, and 0 or less
        /// leaves every flag false.
        /// </summary>
        public static Hashtable VratHodnotyZRegFM(string hodnotaregistra)
        {
            Hashtable vratHT;
            vratHT = new Hashtable();

            // All 17 flags start false, so every key is present even for a value of 0.
            vratHT.Add("UD", false);
            vratHT.Add("TS", false);
            vratHT.Add("I", false);
            vratHT.Add("DU", false);
            vratHT.Add("AD", false);
            vratHT.Add("DP", false);
            vratHT.Add("F", false);
            vratHT.Add("P", false);
            vratHT.Add("D", false);
            vratHT.Add("S", false);
            vratHT.Add("DL", false);
            vratHT.Add("HV", false);
            vratHT.Add("AT", false);
            vratHT.Add("TM", false);
            vratHT.Add("T1", false);
            vratHT.Add("T2", false);
            vratHT.Add("T3", false);

            try
            {
                int iHodnota;
                // A value that is not a number throws here, and the catch returns null instead of
                // the table.
                iHodnota = int.Parse(hodnotaregistra);
                // Zero or a negative value leaves all flags false.
                if (iHodnota > 0)
                {
                    // Values of 262144 or more are not reduced first, so the surplus spills into
                    // lower flags. For example 2064 is 2048 + 16 and sets F and AT only.
                    if ((iHodnota - 131072) >= 0)
                    {
                        vratHT["UD"] = true;
                        iHodnota = iHodnota - 131072;
                    }
                    if ((iHodnota - 65536) >= 0)
                    {
                        vratHT["TS"] = true;
                        iHodnota = iHodnota - 65536;
                    }
                    if ((iHodnota - 32768) >= 0)
                    {
                        vratHT["I"] = true;
                        iHodnota = iHodnota - 32768;
                    }
                    if ((iHodnota - 16384) >= 0)
                    {
                        vratHT["DU"] = true;
                        iHodnota = iHodnota - 16384;
                    }
                    if ((iHodnota - 8192) >= 0)
                    {
                        vratHT["AD"] = true;
                        iHodnota = iHodnota - 8192;
                    }
                    if ((iHodnota - 4096) >= 0)
                    {
                        vratHT["DP"] = true;
                        iHodnota = iHodnota - 4096;
                    }
                    if ((iHodnota - 2048) >= 0)
                    {
                        vratHT["F"] = true;
                        iHodnota = iHodnota - 2048;
                    }
                    if ((iHodnota - 1024) >= 0)
                    {
                        vratHT["P"] = true;
                        iHodnota = iHodnota - 1024;
                    }
                    if ((iHodnota - 512) >= 0)
                    {
                        vratHT["D"] = true;
                        iHodnota = iHodnota - 512;
                    }
                    if ((iHodnota - 256) >= 0)
                    {
                        vratHT["S"] = true;
                        iHodnota = iHodnota - 256;
                    }
                    if ((iHodnota - 128) >= 0)
                    {
                        vratHT["DL"] = true;
                        iHodnota = iHodnota - 128;
                    }
                    if ((iHodnota - 64) >= 0)
                    {
                        iHodnota = iHodnota - 64;
                    }
                    if ((iHodnota - 32) >= 0)
                    {
                        vratHT["HV"] = true;
                        iHodnota = iHodnota - 32;
                    }
                    if ((iHodnota - 16) >= 0)
                    {
                        vratHT["AT"] = true;
                        iHodnota = iHodnota - 16;
                    }
                    if ((iHodnota - 8) >= 0)
                    {
                        vratHT["TM"] = true;
                        iHodnota = iHodnota - 8;
                    }
                    if ((iHodnota - 4) >= 0)
                    {
                        vratHT["T1"] = true;
                        iHodnota = iHodnota - 4;
                    }
                    if ((iHodnota - 2) >= 0)
                    {
                        vratHT["T2"] = true;
                        iHodnota = iHodnota - 2;
                    }
                    if ((iHodnota - 1) >= 0)
                    {
                        vratHT["T3"] = true;
                        iHodnota = iHodnota - 1;
                    }
                }
            }
            catch (Exception)
            {
                // The null return tells the caller the register text could not be parsed.
                return null;
            }

            return vratHT;
        }


        /// <summary>
        /// Builds the field part of an item record by walking the row's columns in table order.
        /// sdph becomes a rate code; pk, jc and text go in as they are; REFID, SPECREG and VOUCHER
        /// are added as NAME=value when not empty. Other columns are ignored. The boolean for file
        /// output plays no part in the result.
        /// </summary>
        private string CALLAZA_m_VratRiadokPreFM(Hashtable callaza_a_htKodyDPHzFM, DataRow callaza_a_drRiadok, bool callaza_a_bVystupDoSuboru, bool callaza_a_bJCD)
        {
            string callaza_loc_sRetVal;
            callaza_loc_sRetVal = "";

            // Column order decides field order. With columns text, jc, pk, sdph holding "Chlieb",
            // 2, 1.5 and a rate matching kDPH1, the result is ";Chlieb;2;1.5;B".
            foreach (DataColumn callaza_loc_Col in callaza_a_drRiadok.Table.Columns)
            {
                string sColumn;
                sColumn = callaza_loc_Col.ColumnName;
                switch (sColumn)
                {
                    // Throws when the rate matches no module code, which ends the whole receipt
                    // build.
                    case "sdph":
                        callaza_loc_sRetVal = callaza_loc_sRetVal + ";" + CALLAZA_m_VratKodDPHzFM(callaza_a_htKodyDPHzFM, callaza_a_drRiadok[callaza_loc_Col].ToString(), callaza_a_bJCD);
                        break;
                    // These three columns share one case, so each gets its own ';' field with the
                    // raw value.
                    case "pk":
                    case "jc":
                    case "text":
                        callaza_loc_sRetVal = callaza_loc_sRetVal + ";" + callaza_a_drRiadok[callaza_loc_Col].ToString();
                        break;
                    // Optional columns are left out entirely when empty, so no empty field is
                    // sent.
                    case "REFID":
                        if (callaza_a_drRiadok[callaza_loc_Col].ToString() != "")
                        {
                            callaza_loc_sRetVal = callaza_loc_sRetVal + ";REFID=" + callaza_a_drRiadok[callaza_loc_Col].ToString();
                        }
                        break;
                    case "SPECREG":
                        if (callaza_a_drRiadok[callaza_loc_Col].ToString() != "")
                        {
                            callaza_loc_sRetVal = callaza_loc_sRetVal + ";SPECREG=" + callaza_a_drRiadok[callaza_loc_Col].ToString();
                        }
                        break;
                    case "VOUCHER":
                        if (callaza_a_drRiadok[callaza_loc_Col].ToString() != "")
                        {
                            callaza_loc_sRetVal = callaza_loc_sRetVal + ";VOUCHER=" + callaza_a_drRiadok[callaza_loc_Col].ToString();
                        }
                        break;
                }

            }

            return callaza_loc_sRetVal;
        }

        /// <summary>
        /// Turns a text row into two T lines: the row's text, and then pk rounded to three decimals
        /// and right-aligned in 12 characters. The line counter rises by one even though two lines
        /// are produced.
        /// </summary>
        private string CALLAZA_m_VratTextRiadokPreFM(DataRow callaza_a_drTemp, ref int callaza_a_iRiadok)
        {
            // Three decimals for the number and a total width of 12 for the padded field.
            int callaza_loc_iCislo_polozka = 3;
            int callaza_loc_iCislo_celkom = 12;
            string callaza_loc_sRetdoSub;
            callaza_loc_sRetdoSub = "";

            // The text goes in as it is; a ';' inside it becomes part of the record.
            callaza_loc_sRetdoSub = callaza_loc_sRetdoSub + "\u001b" + ";T;" + callaza_a_drTemp["text"].ToString() + "\r";
            // For example, a pk of "2" becomes "2.000" and is padded to "       2.000".
            callaza_loc_sRetdoSub = callaza_loc_sRetdoSub + "\u001b" + ";T;" + CALLAZA_m_AdjustNumericString(callaza_a_drTemp["pk"].ToString(), callaza_loc_iCislo_polozka).PadLeft(callaza_loc_iCislo_celkom) + "\r";
            // The counter goes up once per call and is passed by reference, so it belongs to the
            // calling method.
            callaza_a_iRiadok = callaza_a_iRiadok + 1;

            return callaza_loc_sRetdoSub;
        }

        private string CALLAZA_m_VratSercisSarzePreFM(string callaza_a_sText)
        {
            // polozky oddelene "\r\n", kazda v tvare typ|hodnota|mnozstvo; typ "SN" je seriove cislo, inak sarza
            const string callaza_loc_sSepar = "\r\n";
            // The working copy shrinks entry by entry until nothing is left.
            string callaza_loc_sPomText;
            callaza_loc_sPomText = callaza_a_sText;
            int callaza_loc_iZnak;
            string callaza_loc_sPride;
            callaza_loc_sPride = "";
            int callaza_loc_iZnak_2;

            ArrayList alItems;
            alItems = new ArrayList();

            string callaza_loc_sRetVal;
            callaza_loc_sRetVal = "";
            int iLength;
            iLength = 1;

            int iLength_sarze;
            iLength_sarze = 5;

            try
            {
                // The loop ends when the text is used up or no further CRLF is found.
                for (; callaza_loc_sPomText != "";)
                {
                    // Only entries ended by CRLF are handled. In "SN|A1|1\r\nX|B2|3" the second
                    // entry, which has no CRLF, is dropped.
                    callaza_loc_iZnak = callaza_loc_sPomText.IndexOf(callaza_loc_sSepar);
                    if (callaza_loc_iZnak > -1)
                    {
                        alItems.Clear();
                        callaza_loc_sPride = callaza_loc_sPomText.Substring(0, callaza_loc_iZnak);
                        // An entry without two '|' separators makes Substring throw. The catch
                        // then returns an empty string, discarding lines already built.
                        callaza_loc_iZnak_2 = callaza_loc_sPride.IndexOf("|");
                        alItems.Add(callaza_loc_sPride.Substring(0, callaza_loc_iZnak_2));

                        callaza_loc_sPride = callaza_loc_sPride.Substring(callaza_loc_iZnak_2 + 1);
                        callaza_loc_iZnak_2 = callaza_loc_sPride.IndexOf("|");
                        alItems.Add(callaza_loc_sPride.Substring(0, callaza_loc_iZnak_2));
                        callaza_loc_sPride = callaza_loc_sPride.Substring(callaza_loc_iZnak_2 + 1);
                        alItems.Add(callaza_loc_sPride);

                          // The first part decides the line type; anything other than "SN" is
                          // printed as a batch line.
                          if (alItems[0].ToString() == "SN")
                        {
                            if (CALLAZA_Mng_FM.TlacSercis)
                            { // tlac serioveho cisla
                                callaza_loc_sRetVal = callaza_loc_sRetVal + "\u001b" + ";T;";
                                callaza_loc_sRetVal = callaza_loc_sRetVal + " SC:" + alItems[1].ToString();
                                callaza_loc_sRetVal = callaza_loc_sRetVal + "\r";
                            }                                
                        }
                        else
                        {
                            if (CALLAZA_Mng_FM.TlacSarze)
                            { // tlac sarze
                                callaza_loc_sRetVal = callaza_loc_sRetVal + "\u001b" + ";T;";
                                // A batch line is " Š:" plus the value padded to 32, then the
                                // quantity at one decimal right-aligned in 5. For example quantity
                                // "2" ends the line with "  2.0".
                                callaza_loc_sRetVal = callaza_loc_sRetVal + " Š:" + alItems[1].ToString().PadRight(32);
                                callaza_loc_sRetVal = callaza_loc_sRetVal + CALLAZA_m_AdjustNumericString(alItems[2].ToString(), iLength).PadLeft(iLength_sarze);
                                callaza_loc_sRetVal = callaza_loc_sRetVal + "\r";
                            }
                        }

                        // The text is advanced past the CRLF only while more text follows;
                        // otherwise it is emptied and the loop ends.
                        if (callaza_loc_sPomText.Length > callaza_loc_iZnak + callaza_loc_sSepar.Length)
                        {

                            callaza_loc_sPomText = callaza_loc_sPomText.Substring(callaza_loc_iZnak + callaza_loc_sSepar.Length);

                        }
                        else
                        {
                            callaza_loc_sPomText = "";
                        }
                    }
                    else
                    {
                        callaza_loc_sPomText = "";
                    }
                }
            }
            catch
            {
                // Any malformed entry empties the whole result instead of returning part of it.
                callaza_loc_sRetVal = "";
            }

            return callaza_loc_sRetVal;
        }

        /// <summary>
        /// Breaks free text into T lines of 38 characters, padding the last one with spaces.
        /// Nothing is returned when TlacFreeText is off or the text is empty.
        /// </summary>
        private string CALLAZA_m_VratFreeTextPreFM(string callaza_a_sFreeText)
        {
            string callaza_loc_sRetVal;
            callaza_loc_sRetVal = "";     //kodovanie stringu by mala riešiť volacia procedúra

            // The fixed line width; a 50-character text gives one full line of 38 and a second of
            // 12 padded to 38.
            int callaza_loc_iFreeTextLength = 38;

            if (CALLAZA_Mng_FM.TlacFreeText && callaza_a_sFreeText != "")
            {

                // The loop ends once the remaining text is used up.
                for (string callaza_loc_sPomText = callaza_a_sFreeText; callaza_loc_sPomText.Length > 0;)
                {
                    string callaza_loc_sRadokFreeText;
                    if (callaza_loc_sPomText.Length > callaza_loc_iFreeTextLength)
                    {
                        callaza_loc_sRadokFreeText = callaza_loc_sPomText.Substring(0, callaza_loc_iFreeTextLength);
                        callaza_loc_sPomText = callaza_loc_sPomText.Substring(callaza_loc_iFreeTextLength);
                    }
                    else
                    {
                        // Padding makes every free-text line exactly 38 characters wide.
                        callaza_loc_sRadokFreeText = callaza_loc_sPomText.PadRight(callaza_loc_iFreeTextLength, ' ');
                        callaza_loc_sPomText = "";
                    }

                    callaza_loc_sRetVal += "\u001b" + ";T;" + callaza_loc_sRadokFreeText + "\r";

                }
            }

            return callaza_loc_sRetVal;
        }

        /// <summary>
        /// Maps the mode letter A to E to "S;0" to "S;4" and appends the rest of mod. For example
        /// "c;x" becomes "S;2;X". Any other first letter gives no S prefix, but the rest is still
        /// appended, and an empty mod throws.
        /// </summary>
        private string VratEscSeqPreMod(string mod)
        {
            string sVratModRetVal;
            sVratModRetVal = "";
            // Upper-casing also changes the appended rest, so the record always carries upper-case
            // options.
            mod = mod.ToUpper().Trim();
            // Only the first character selects the S variant.
            switch (mod.Substring(0, 1))
            {
                case "A":
                    sVratModRetVal = "S;0";
                    break;
                case "B":
                    sVratModRetVal = "S;1";
                    break;
                case "C":
                    sVratModRetVal = "S;2";
                    break;
                case "D":
                    sVratModRetVal = "S;3";
                    break;
                case "E":
                    sVratModRetVal = "S;4";
                    break;
            }

            // The remainder, including its leading ';', is appended as it is.
            if (mod.Length > 1)
            {
                sVratModRetVal += mod.Substring(1);
            }
            return sVratModRetVal;
        }

        /// <summary>
        /// Returns a one-letter code for a rate. A rate of 0 gives "A". Otherwise the rate is
        /// compared with kDPH1 to kDPH5 in the table in that order, and the first match wins,
        /// giving B, C, F, G, J, or D, E, H, I, L when JCD is set. A missing key makes ToString on
        /// null throw. No match throws with the rate in the message.
        /// </summary>
        private string CALLAZA_m_VratKodDPHzFM(Hashtable callaza_a_htKodyDPHzFM, string callaza_a_sSadzbaDPH, bool callaza_a_bJCD)
        {
            try
            {
                decimal callaza_loc_dSadzbaDPH = System.Decimal.Parse(callaza_a_sSadzbaDPH);
                // The rate is parsed as decimal with the current culture, so "20" and "20.00"
                // compare equal.
                if (callaza_loc_dSadzbaDPH == 0)
                {
                    return "A";
                }
                else if (callaza_a_htKodyDPHzFM[GetValue.kDPH1].ToString() != "" && System.Decimal.Parse(callaza_a_htKodyDPHzFM[GetValue.kDPH1].ToString()) == callaza_loc_dSadzbaDPH)
                {
                    return callaza_a_bJCD == true ? "D" : "B";
                }
                else if (callaza_a_htKodyDPHzFM[GetValue.kDPH2].ToString() != "" && System.Decimal.Parse(callaza_a_htKodyDPHzFM[GetValue.kDPH2].ToString()) == callaza_loc_dSadzbaDPH)
                {
                    return callaza_a_bJCD == true ? "E" : "C";
                }
                else if (callaza_a_htKodyDPHzFM[GetValue.kDPH3].ToString() != "" && System.Decimal.Parse(callaza_a_htKodyDPHzFM[GetValue.kDPH3].ToString()) == callaza_loc_dSadzbaDPH)
                {
                    return callaza_a_bJCD == true ? "H" : "F";
                }
                else if (callaza_a_htKodyDPHzFM[GetValue.kDPH4].ToString() != "" && System.Decimal.Parse(callaza_a_htKodyDPHzFM[GetValue.kDPH4].ToString()) == callaza_loc_dSadzbaDPH)
                {
                    return callaza_a_bJCD == true ? "I" : "G";
                }
                else if (callaza_a_htKodyDPHzFM[GetValue.kDPH5].ToString() != "" && System.Decimal.Parse(callaza_a_htKodyDPHzFM[GetValue.kDPH5].ToString()) == callaza_loc_dSadzbaDPH)
                {
                    return callaza_a_bJCD == true ? "L" : "J";
                }
                // Reached only when no table value equals the rate; the caller's receipt build
                // stops here.
                throw new Exception("Sadzbe DPH" + callaza_a_sSadzbaDPH + "% nezodpovedá žiadny kód vo FM!");
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Produces one ESC ';IV;key' CR record per key, in Hashtable order; an empty table gives
        /// an empty string.
        /// </summary>
        private string CALLAZA_m_NaplnKlucePreCitanieFM(Hashtable callaza_a_htHodnotyFM)
        {
            string callaza_loc_sRetVal;
            callaza_loc_sRetVal = "";
            foreach (string callaza_loc_sKeys in callaza_a_htHodnotyFM.Keys)
            {
                // Keys are inserted as they are, so the order of the returned answers follows this
                // enumeration.
                callaza_loc_sRetVal = callaza_loc_sRetVal + "\u001b" + ";IV;" + callaza_loc_sKeys + "\r";
            }
            return callaza_loc_sRetVal;
        }

        /// <summary>
        /// Rounds to iLevel decimals with halves away from zero and pads zeros to iLevel places;
        /// e.g. 2.345 at 2 gives "2.35", 1 at 3 gives "1.000", with '.' in any culture.
        /// </summary>
        private string CALLAZA_m_AdjustNumericString(string callaza_a_sValue, int callaza_a_iLevel)
        {
            string callaza_loc_sReturnValue = "";
            decimal callaza_loc_dValue = 0, callaza_loc_dDivider, callaza_loc_dTmp;
            try
            {
                // An empty input counts as 0. Parsing uses the current culture, while the output
                // below always uses '.'.
                callaza_loc_dValue = Decimal.Parse(callaza_a_sValue == "" ? "0" : callaza_a_sValue);
                // 10 to the power of the decimal count; for 3 decimals the factor is 1000.
                callaza_loc_dDivider = (decimal)Math.Pow(10, callaza_a_iLevel);
                // Math.Round on decimal rounds halves to even, so 234.5 gives 234. The check below
                // corrects that case.
                callaza_loc_dTmp = Math.Round(Math.Abs(callaza_loc_dValue * callaza_loc_dDivider));

                if (callaza_loc_dValue < 0) callaza_loc_dTmp = -callaza_loc_dTmp;

                // Only an exact half triggers the correction. For example 2.345 at 2 decimals
                // scales to 234.5, rounds to 234, and is then set to Round(235.0) = 235.
                if (Math.Abs(callaza_loc_dTmp - (callaza_loc_dValue * callaza_loc_dDivider)) == 0.5M)
                {
                    if (callaza_loc_dValue > 0) // round up
                        callaza_loc_dTmp = Math.Round(callaza_loc_dValue * callaza_loc_dDivider + 0.5M);
                    else // round down
                        callaza_loc_dTmp = Math.Round(callaza_loc_dValue * callaza_loc_dDivider - 0.5M);
                }

                // Dividing back keeps the decimal scale, and the invariant culture makes the
                // separator '.'.
                callaza_loc_sReturnValue = (callaza_loc_dTmp / callaza_loc_dDivider).ToString(CultureInfo.InvariantCulture);

                // Zero decimals skip the padding, so "3" stays "3".
                if (callaza_a_iLevel != 0)
                {
                    if (callaza_loc_sReturnValue.IndexOf(".") == -1)
                        callaza_loc_sReturnValue += ".";

                    int iIndex;
                    iIndex = callaza_loc_sReturnValue.Length;

                    int iLength;
                    iLength = callaza_loc_sReturnValue.IndexOf(".") + 1;
                    if ((iIndex - iLength) < callaza_a_iLevel)
                    {
                        callaza_loc_sReturnValue = callaza_loc_sReturnValue.PadRight(callaza_a_iLevel + iLength, '0');
                    }
                }

            }
            catch (Exception e)
            {
                throw e;
            }
            return callaza_loc_sReturnValue;
        }

        /// <summary>
        /// Returns the current time as six digits, HHmmss on a 24-hour clock; for example 9:05:07
        /// gives "090507".
        /// </summary>
        private string CALLAZA_m_GetCurrentHHMMSS()
        {
            string callaza_loc_sRetVal;
            callaza_loc_sRetVal = "";

            try
            {
                DateTime callaza_loc_dt_Pom1;
                callaza_loc_dt_Pom1 = DateTime.Now;

                int callaza_loc_int_Pom1;
                callaza_loc_int_Pom1 = callaza_loc_dt_Pom1.Hour;

                int callaza_loc_int_Pom2;
                callaza_loc_int_Pom2 = callaza_loc_dt_Pom1.Minute;

                int callaza_loc_int_Pom3;
                callaza_loc_int_Pom3 = callaza_loc_dt_Pom1.Second;

                string callaza_loc_sHH;
                callaza_loc_sHH = callaza_loc_int_Pom1 < 10 ? "0" + callaza_loc_int_Pom1.ToString() : callaza_loc_int_Pom1.ToString();

                string callaza_loc_sMM;
                callaza_loc_sMM = callaza_loc_int_Pom2 < 10 ? "0" + callaza_loc_int_Pom2.ToString() : callaza_loc_int_Pom2.ToString();

                string callaza_loc_sSS;
                callaza_loc_sSS = callaza_loc_int_Pom3 < 10 ? "0" + callaza_loc_int_Pom3.ToString() : callaza_loc_int_Pom3.ToString();

                // Reads DateTime.Now separately from the date helper, so a stamp taken at midnight
                // can mix two days.
                callaza_loc_sRetVal = callaza_loc_sHH + callaza_loc_sMM + callaza_loc_sSS;
            }
            catch (Exception e)
            {
                throw e;
            }
            return callaza_loc_sRetVal;
        }

        /// <summary>
        /// Returns the current date as yyMMdd, or yyyyMMdd when the flag is set, with month and day
        /// zero-padded.
        /// </summary>
        private string CALLAZA_m_GetCurrentYYYYMMDD(bool callaza_a_bYear4)
        {
            string callaza_loc_sRetVal;
            callaza_loc_sRetVal = "";

            try
            {
                DateTime callaza_loc_dt_Pom1;
                callaza_loc_dt_Pom1 = DateTime.Now;

                int callaza_loc_int_Year;
                callaza_loc_int_Year = callaza_loc_dt_Pom1.Year;

                int callaza_loc_int_Month;
                callaza_loc_int_Month = callaza_loc_dt_Pom1.Month;

                int callaza_loc_int_Day;
                callaza_loc_int_Day = callaza_loc_dt_Pom1.Day;

                string callaza_loc_sYear;
                callaza_loc_sYear = callaza_loc_int_Year.ToString();

                string callaza_loc_sMonth;
                callaza_loc_sMonth = callaza_loc_int_Month < 10 ? "0" + callaza_loc_int_Month.ToString() : callaza_loc_int_Month.ToString();

                string callaza_loc_sDay;
                callaza_loc_sDay = callaza_loc_int_Day < 10 ? "0" + callaza_loc_int_Day.ToString() : callaza_loc_int_Day.ToString();

                // Every caller in this class passes false, so file names use a two-digit year.
                if (callaza_a_bYear4 == false)
                {
                    callaza_loc_sYear = callaza_loc_sYear.Substring(2, 2);
                }

                callaza_loc_sRetVal = callaza_loc_sYear + callaza_loc_sMonth + callaza_loc_sDay;
            }
            catch (Exception e)
            {
                throw e;
            }
            return callaza_loc_sRetVal;
        }

        /// <summary>
        /// Turns device records into file lines: every "ESC;" is removed and every CR becomes CRLF.
        /// For example ESC ";K;1" CR becomes "K;1" CRLF. Input that already has CRLF gains an extra
        /// LF.
        /// </summary>
        private string CALLAZA_m_OdstranESCPridajLF(string callaza_a_sRetIn)
        {
            return callaza_a_sRetIn.Replace("\u001b" + ";", "").Replace("\r", "\r\n");
        }

        /// <summary>
        /// metoda konvertuje string na kodovanu podobu podla nastaveneho kodovania blocku
        /// </summary>
        /// <param name="callaza_a_sString">original string</param>
        /// <param name="callaza_a_encOutputEncoding">vystupne kodovanie</param>
        /// <returns>zakodovany string</returns>
        private string CALLAZA_m_ConvertString(string callaza_a_sString, out Encoding callaza_a_encOutputEncoding)
        {
            // Converts text for writing to a file and reports the encoding to write it with, both
            // chosen by KodovanieBlocku. On any exception the input is returned unchanged.
            string callaza_loc_sRetVal;
            callaza_loc_sRetVal = "";

            callaza_a_encOutputEncoding = null;
            try
            {
                string callaza_loc_KodovaniBlocku;
                callaza_loc_KodovaniBlocku = CALLAZA_Mng_FM.KodovanieBlocku;

                switch (callaza_loc_KodovaniBlocku)
                {
                    // Encodes with the default encoding, converts the bytes to code page 852 and
                    // decodes them back. The result holds only characters 852 can represent, and
                    // the out encoding is 852.
                    case CALLAZA_Mng_FM.enc_852:

                        callaza_a_encOutputEncoding = System.Text.Encoding.GetEncoding(852);
                        System.Text.Encoding callaza_loc_enc;
                        callaza_loc_enc = System.Text.Encoding.Default;
                        Byte[] callaza_loc_bpole;
                        callaza_loc_bpole = callaza_loc_enc.GetBytes(callaza_a_sString);
                        Byte[] callaza_loc_polenove;
                        // Characters the conversion cannot map are replaced by the encodings'
                        // fallback character.
                        callaza_loc_polenove = System.Text.Encoding.Convert(callaza_loc_enc, callaza_a_encOutputEncoding, callaza_loc_bpole);

                        char[] callaza_loc_spole;
                        callaza_loc_spole = new char[callaza_a_encOutputEncoding.GetCharCount(callaza_loc_polenove, 0, callaza_loc_polenove.Length)];
                        callaza_a_encOutputEncoding.GetChars(callaza_loc_polenove, 0, callaza_loc_polenove.Length, callaza_loc_spole, 0);
                        callaza_loc_sRetVal = new string(callaza_loc_spole);
                        break;

                    // Strips the listed diacritics and writes with the default encoding, like the
                    // enc_NO branch of EasyPosWrites.
                    case CALLAZA_Mng_FM.enc_NO:

                        callaza_a_encOutputEncoding = System.Text.Encoding.Default;
                        string callaza_loc_sDiakritika;
                        callaza_loc_sDiakritika = "ľščťžýáíéňäôúďĽŠČŤŽÝÁÍÉŇÄÔÚĎüÜâÂůŮćĆëËőŐîÎźŹĺĹśŚöÖóÓěĚăĂżŻńŃŕŔűŰřŘ";
                        string callaza_loc_sBezdiakritiky;
                        callaza_loc_sBezdiakritiky = "lsctzyaienaoudLSCTZYAIENAOUDuUaAuUcCeEoOiIzZlLsSoOoOeEaAzZnNrRuUrR";

                        char[] callaza_loc_CistyString;
                        callaza_loc_CistyString = callaza_a_sString.ToCharArray();
                        int idx;
                        idx = -1;
                        for (int j = 0; j < callaza_loc_CistyString.Length; j++)
                        {

                            if ((idx = callaza_loc_sDiakritika.IndexOf(callaza_loc_CistyString[j])) > -1)
                            {
                                callaza_loc_CistyString[j] = callaza_loc_sBezdiakritiky.ToCharArray()[idx];
                            }
                            callaza_loc_sRetVal += callaza_loc_CistyString[j];
                        }

                        break;

                    // Any other setting passes the text through unchanged with the default
                    // encoding.
                    default:

                        callaza_a_encOutputEncoding = System.Text.Encoding.Default;
                        callaza_loc_sRetVal = callaza_a_sString;

                        break;
                }
            }
            catch (Exception)
            {
                // The out encoding keeps whatever value it had when the exception occurred.
                callaza_loc_sRetVal = callaza_a_sString;
            }

            return callaza_loc_sRetVal;
        }

        /// <summary>
        /// Strips the listed diacritics whatever KodovanieBlocku says. Display and Display_TS use
        /// it before their own encoding step.
        /// </summary>
        private string CALLAZA_m_ConvertString(string callaza_a_sString)
        {
            string callaza_loc_sRetVal;
            callaza_loc_sRetVal = "";

            try
            {
                string callaza_loc_sDiakritika;
                callaza_loc_sDiakritika = "ľščťžýáíéňäôúďĽŠČŤŽÝÁÍÉŇÄÔÚĎüÜâÂůŮćĆëËőŐîÎźŹĺĹśŚöÖóÓěĚăĂżŻńŃŕŔűŰřŘ";
                string callaza_loc_sBezdiakritiky;
                callaza_loc_sBezdiakritiky = "lsctzyaienaoudLSCTZYAIENAOUDuUaAuUcCeEoOiIzZlLsSoOoOeEaAzZnNrRuUrR";

                char[] callaza_loc_CistyString;
                callaza_loc_CistyString = callaza_a_sString.ToCharArray();
                int idx;
                idx = -1;
                for (int j = 0; j < callaza_loc_CistyString.Length; j++)
                {

                    if ((idx = callaza_loc_sDiakritika.IndexOf(callaza_loc_CistyString[j])) > -1)
                    {
                        callaza_loc_CistyString[j] = callaza_loc_sBezdiakritiky.ToCharArray()[idx];
                    }
                    callaza_loc_sRetVal += callaza_loc_CistyString[j];
                }
            }
            catch (Exception)
            {
                callaza_loc_sRetVal = callaza_a_sString;
            }

            return callaza_loc_sRetVal;
        }

        /// <summary>
        /// Translates a message like "E1 : 256" into Slovak text followed by the original in
        /// parentheses. Only the text after " : " is looked at, and a message with nothing after it
        /// is returned unchanged.
        /// </summary>
        private string CALLAZA_m_DecodeError(string callaza_a_sInput)
        {
            string callaza_loc_sRetVal;
            callaza_loc_sRetVal = callaza_a_sInput;

            try
            {
                int callaza_loc_iPos;

                // Callers pass only messages containing " : ", so the position is at least 2.
                callaza_loc_iPos = callaza_a_sInput.IndexOf(" : ");
                if (callaza_a_sInput.Length > callaza_loc_iPos + 3)
                {
                    string callaza_loc_sChyba;
                    callaza_loc_sChyba = callaza_a_sInput.Substring(callaza_loc_iPos + 3);
                    string callaza_loc_sErrorMsg;
                    callaza_loc_sErrorMsg = "";

                    // Each case is a single power of two from 1 to 1024. A combined value such as
                    // "3" falls to the unknown-error text.
                    switch (callaza_loc_sChyba)
                    {
                        case "1":
                            callaza_loc_sErrorMsg = "Nesprávny tvar funkcie, syntaktická chyba";
                            break;
                        case "2":
                            callaza_loc_sErrorMsg = "Nesprávna postupnosť príkazov (napr. najprv musí byť urobená uzávierka)";
                            break;
                        case "4":
                            callaza_loc_sErrorMsg = "Nedá sa zapisovať do kópie pásky";
                            break;
                        case "8":
                            callaza_loc_sErrorMsg = "Chyba pri čítaní z disku, nedostatok prístupových práv";
                            break;
                        case "16":
                            callaza_loc_sErrorMsg = "Modul neinicializovaný: chyba komunikácie s modulom,neodpovedajúci formát štruktúry údajov, CRC chyba údajov";
                            break;
                        case "32":
                            callaza_loc_sErrorMsg = "Displej odpojený";
                            break;
                        case "64":
                            callaza_loc_sErrorMsg = "Fiškálna pamäť odpojená";
                            break;
                        case "128":
                            callaza_loc_sErrorMsg = "Tlačiareň odpojená";
                            break;
                        case "256":
                            callaza_loc_sErrorMsg = "Tlačiareň je dlhodobo OFF LINE alebo BUSY";
                            break;
                        case "512":
                            callaza_loc_sErrorMsg = "Nesprávne zadané heslo";
                            break;
                        case "1024":
                            callaza_loc_sErrorMsg = "Chyba pri nahrávaní HTX, MF";
                            break;
                        default:
                            callaza_loc_sErrorMsg = "Neznáma chyba";
                            break;
                    }

                    // The original message is kept in parentheses, so the raw code stays visible.
                    callaza_loc_sRetVal = callaza_loc_sErrorMsg + " (" + callaza_a_sInput + ")";

                }

            }
            catch
            { }

            return callaza_loc_sRetVal;
        }

        /// <summary>
        /// Returns the two T lines that head the item list: column titles and a dashed rule. Stat
        /// "CZ" selects Czech titles, anything else Slovak. a_bEvid picks the layout without
        /// quantity and price columns. a_bTest returns an empty string.
        /// </summary>
        private string m_SetDocLineHeader(bool a_bEvid, bool a_bTest)
        {
            string sRetVal;
            sRetVal = "";
            // The comparison is exact and case-sensitive, so "cz" selects the Slovak titles.
            if (CALLAZA_Mng_FM.Stat == "CZ")
            {
                if (a_bEvid)
                {
                    sRetVal += "\u001b" + ";T;" + "Zboží/Služba                       Spolu" + "\r";
                }
                else
                {
                    sRetVal += "\u001b" + ";T;" + "Zboží/Služba   Množství     Cena   Spolu" + "\r";
                }
            }
            else
            {
                if (a_bEvid)
                {
                    sRetVal += "\u001b" + ";T;" + "Tovar/Služba                       Spolu" + "\r";
                }
                else
                {
                    sRetVal += "\u001b" + ";T;" + "Tovar/Služba   Množstvo     Cena   Spolu" + "\r";
                }
            }

            sRetVal += "\u001b" + ";T;" + "----------------------------------------" + "\r";

            // The test flag clears everything built above, so no header is printed.
            if (a_bTest)
            {
                sRetVal = "";
            }
            return sRetVal;
        }

        /// <summary>
        /// Appends one line to the log file, stamped with the time and tagged "m_Log". An empty
        /// path does nothing. Any write error is swallowed after a 100 ms pause, so logging never
        /// stops the caller.
        /// </summary>
        private void m_Log(string a_sLogFile, string a_sMsg)
        {
            if (a_sLogFile != "")
            {
                try
                {
                    using (StreamWriter log = new StreamWriter(a_sLogFile, true))
                    {
                        // The line is the time in HH:mm:ss, blank padding fields, the tag "m_Log",
                        // a colon and the message.
                        string sTxt = string.Format("{0} {1} {2} {3} {4} {5}:{6}", DateTime.Now.ToString("HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
                        "", "".PadRight(8), "".PadRight(20), "   ", "m_Log", a_sMsg);
                        log.WriteLine(sTxt);

                    }
                }
                catch (System.IO.IOException)
                {
                    // Both catch branches only pause; the message is lost and nothing is rethrown.
                    System.Threading.Thread.Sleep(100);
                }
                catch (Exception)
                {
                    System.Threading.Thread.Sleep(100);
                }

            }
        }
        #endregion
    }
}
