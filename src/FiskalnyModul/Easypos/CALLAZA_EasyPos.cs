/*
 * Drives a fiscal module along two paths. Direct methods frame each command as ESC ';' command CR
 * and push it byte by byte through the imported Eposw32.dll calls. The _TS methods write the same
 * commands without ESC into a code page 852 .IN file and poll for the .out file of the same name.
 * Module values are asked for by key with IV queries and come back as Hashtables, with the four
 * rate keys scaled down by 100. Most commands read their switches and rate table from
 * CALLAZA_Mng_FM. Starting and stopping the DLL is left to callers of StartLibProcedure and
 * ExitLibProcedure, which this class never calls itself.
 */
using System;
using System.Collections;
using System.Text;
using System.Data;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using System.Timers;

namespace CALLAZA.FiskalnyModul.Easypos
{
    /// <summary>
    /// Driver for one fiscal module. The methods without a suffix talk to the module through
    /// Eposw32.dll, byte by byte. The _TS methods instead write .IN command files to a shared
    /// folder and poll the matching .out answer file. Flags in CALLAZA_Mng_FM decide whether to
    /// send to the module, keep a .zal backup, and print the optional extra lines.
    /// </summary>
    public class CALLAZA_EasyPos : IFiskalnyModul
    {
        #region DLL import
        //********************************************************************************************************
        //    DLL  kniznice  Eposw32.dll   !!!
        //********************************************************************************************************

        [DllImport("Eposw32.dll")]
        private static extern Int16 StartLibProc();

        /// <summary>
        /// Reached only through ExitLibProcedure. StartLibProc is likewise reached only through
        /// StartLibProcedure, so no method here opens or closes the library on its own.
        /// </summary>
        [DllImport("Eposw32.dll")]
        private static extern void ExitLibProc();

        /// <summary>
        /// Takes one byte per call. EasyPosWrites calls it once per character and decodes its Int16
        /// result as a bit-coded status, where 0 means the byte was accepted.
        /// </summary>
        [DllImport("Eposw32.dll")]
        private static extern Int16 EasyposWrite(Byte byInput);

        /// <summary>
        /// Returns one byte per call. EasyPosReads keeps calling it until it returns 13.
        /// </summary>
        [DllImport("Eposw32.dll")]
        private static extern Byte EasyposRead();

        //********************************************************************************************************
        //********************************************************************************************************
        #endregion

        #region public struct GetValue
        public struct GetValue
        {
            /// <summary>
            /// Each constant is a query key. It is sent as text after ESC ';IV;' and becomes the
            /// key of the returned Hashtable. The numbering has gaps, for example no 4, 14, 16 or
            /// 17. In this class only the four kDPH keys are treated specially, because their
            /// answers are divided by 100.
            /// </summary>
            public const string Error = "0";
            public const string DKP = "1";
            public const string DIC = "2";
            public const string Register = "3";
            public const string Verzia = "5";
            public const string Copyright = "6";
            public const string StandardText = "7";
            public const string SerNo = "8";
            public const string WEEPROM = "9";
            /// <summary>
            /// These four keys also index the rate tables that VratModZDPH and
            /// CALLAZA_m_VratKodDPHzFM search. They are tried in ascending order, 10 to 13.
            /// </summary>
            public const string kDPH1 = "10";
            public const string kDPH2 = "11";
            public const string kDPH3 = "12";
            public const string kDPH4 = "13";
            public const string DokladZauctovany = "15";
            public const string PocZnakVoVystPam = "18";
            public const string ModulRTC = "19";

            public const string GT1 = "20";
            public const string GT2 = "21";
            public const string GT3 = "22";
            public const string GT3mi = "23";
            public const string GT3st = "24";
            public const string GT3zl = "25";
            public const string GT1pr = "26";
            public const string GT1pl = "27";
            public const string Skasa2 = "28";

            public const string SumPokl = "29";

            public const string SumDen_z = "30";
            public const string SumDen_z_DPH1 = "31";
            public const string SumDen_z_DPH2 = "32";
            public const string SumDen_z_DPH3 = "33";
            public const string SumDen_z_DPH4 = "34";

            public const string SumDen_d_DPH1 = "35";
            public const string SumDen_d_DPH2 = "36";
            public const string SumDen_d_DPH3 = "37";
            public const string SumDen_d_DPH4 = "38";

            public const string SumDen_hv = "39";
            public const string SumDen_docs = "40";
            public const string SumDen_hotovost = "41";
            public const string SumDen_karta = "42";
            public const string SumDen_kredit = "43";

            public const string SumMes_z = "50";
            public const string SumMes_z_DPH1 = "51";
            public const string SumMes_z_DPH2 = "52";
            public const string SumMes_z_DPH3 = "53";
            public const string SumMes_z_DPH4 = "54";

            public const string SumMes_d_DPH1 = "55";
            public const string SumMes_d_DPH2 = "56";
            public const string SumMes_d_DPH3 = "57";
            public const string SumMes_d_DPH4 = "58";

            public const string SumMes_hv = "59";
            public const string SumMes_docs = "60";
            public const string SumMes_hotovost = "61";
            public const string SumMes_karta = "62";
            public const string SumMes_kredit = "63";

            public const string SumRok_z = "70";
            public const string SumRok_z_DPH1 = "71";
            public const string SumRok_z_DPH2 = "72";
            public const string SumRok_z_DPH3 = "73";
            public const string SumRok_z_DPH4 = "74";

            public const string SumRok_d_DPH1 = "75";
            public const string SumRok_d_DPH2 = "76";
            public const string SumRok_d_DPH3 = "77";
            public const string SumRok_d_DPH4 = "78";

            public const string SumRok_hv = "79";
            public const string SumRok_docs = "80";
            public const string SumRok_hotovost = "81";
            public const string SumRok_karta = "82";
            public const string SumRok_kredit = "83";

            public const string L_z = "90";
            public const string L_z_DPH1 = "91";
            public const string L_z_DPH2 = "92";
            public const string L_z_DPH3 = "93";
            public const string L_z_DPH4 = "94";
            public const string L_d_DPH1 = "95";
            public const string L_d_DPH2 = "96";
            public const string L_d_DPH3 = "97";
            public const string L_d_DPH4 = "98";
            public const string L_docs = "99";
            public const string LP_z = "100";
            public const string LP_z_DPH1 = "101";
            public const string LP_z_DPH2 = "102";
            public const string LP_z_DPH3 = "103";
            public const string LP_z_DPH4 = "104";
            public const string LP_d_DPH1 = "105";
            public const string LP_d_DPH2 = "106";
            public const string LP_d_DPH3 = "107";
            public const string LP_d_DPH4 = "108";
            public const string LP_docs = "109";
            public const string LM_z = "110";
            public const string LM_z_DPH1 = "111";
            public const string LM_z_DPH2 = "112";
            public const string LM_z_DPH3 = "113";
            public const string LM_z_DPH4 = "114";
            public const string LM_d_DPH1 = "115";
            public const string LM_d_DPH2 = "116";
            public const string LM_d_DPH3 = "117";
            public const string LM_d_DPH4 = "118";
            public const string LM_docs = "119";
            public const string LS_z = "120";
            public const string LS_z_DPH1 = "121";
            public const string LS_z_DPH2 = "122";
            public const string LS_z_DPH3 = "123";
            public const string LS_z_DPH4 = "124";
            public const string LS_d_DPH1 = "125";
            public const string LS_d_DPH2 = "126";
            public const string LS_d_DPH3 = "127";
            public const string LS_d_DPH4 = "128";
            public const string LS_docs = "129";
            public const string LV_z = "130";
            public const string LV_z_DPH1 = "131";
            public const string LV_z_DPH2 = "132";
            public const string LV_z_DPH3 = "133";
            public const string LV_z_DPH4 = "134";
            public const string LV_d_DPH1 = "135";
            public const string LV_d_DPH2 = "136";
            public const string LV_d_DPH3 = "137";
            public const string LV_d_DPH4 = "138";
            public const string LV_docs = "139";
            public const string Sum_z = "140";
            public const string Sum_z_DPH1 = "141";
            public const string Sum_z_DPH2 = "142";
            public const string Sum_z_DPH3 = "143";
            public const string Sum_z_DPH4 = "144";
            public const string Sum_d_DPH1 = "145";
            public const string Sum_d_DPH2 = "146";
            public const string Sum_d_DPH3 = "147";
            public const string Sum_d_DPH4 = "148";
            public const string Sum_docs = "149";
            public const string Sum_kUhrade = "150";
            public const string Sum_hv = "151";

            public const string DenDalsejDZ = "160";
            public const string DenDalsejMZ = "161";
            public const string MesPrevNaLetCas = "170";
            public const string MesPrevNaZimCas = "171";
            public const string HodPrevCasu = "172";
            public const string PosunHodLetZimCas = "173";
            public const string Cash = "175";
            public const string Card = "176";
            public const string Credit = "177";
            public const string DualSumaSKK_EUR = "179";
            public const string KurzSKK_EUR = "180";
            public const string MenaSKK_EUR = "181";
        }

        #endregion

        #region Zakladne nastavenia , konstruktor

        /// <summary>
        /// The class has no fields. All settings are read from CALLAZA_Mng_FM on each call, so
        /// every instance behaves the same.
        /// </summary>
        public CALLAZA_EasyPos()
        {
        }

        #endregion

        #region public int StartLibProcedure()

        /// <summary>
        /// Passes the DLL's start code through unchanged when it is 0, 5, 6, 7, 8, 11, 100 or -1,
        /// and turns any other code into 300. For example, a DLL result of 3 comes back as 300, and
        /// 11 comes back as 11.
        /// </summary>
        public int StartLibProcedure()
        {
            int iRetVal = 0;
            iRetVal = StartLibProc();
            switch (iRetVal)
            {
                case 0:
                case 5:
                case 6:
                case 7:
                case 8:
                case 11:
                case 100:
                case -1:
                    break;

                default:
                    iRetVal = 300;
                    break;
            }
            return iRetVal;
        }

        #endregion

        #region public void ExitLibProcedure()

        public void ExitLibProcedure()
        {
            ExitLibProc();
            return;
        }

        #endregion

        #region public int EasyPosWrites(string sInputString)

        /// <summary>
        /// Sends the string one byte at a time and stops at the first byte the DLL refuses. The
        /// bytes before it have already reached the module when the exception is thrown. Because
        /// any non-zero code throws, a normal return is always 0. An empty string sends nothing and
        /// returns 0.
        /// </summary>
        public int EasyPosWrites(string sInputString)
        {
            // NAVRATOVE HODNOTY
            // -------------------
            // - 0 bez chyby
            // - 1 - Tvar funkcie nespravny, syntakticka chyba
            // - 2 - Chybna postupnost prikazov
            // - 4 - Neda sa zapisovat do kopie pasky
            // - 8 - Chyba pri citani z disku, nedostatok pristupovych prav
            // - 16 - Modul nie je inicializovany, chyba komunikacie s modulom
            // - 32 - Tlaciaren nie je ON LINE
            // - 64 - Nie je papier v tlaciarni
            // - 128 - Chyba zapisu na tlaciaren
            // - 256 - Tlaciaren je dlhodobo OFF LINE alebo BUSY
            // - 512 - Tlaciaren je neprepokryta

            int rVal = 0;
            Int16 iRetVal = 0;
            string sChyba = "";
            string sTemp = "Vyskytla sa chyba";
            string sTemp2 = "Vyskytli sa chyby";

            // Casting a char to Byte keeps only its low 8 bits. Text that must reach the module in
            // code page 852 is therefore first turned by PrekodujRetazec into chars 0–255 equal to
            // the 852 bytes. ESC (27) and CR (13) pass through unchanged.
            char[] zEntities = sInputString.ToCharArray();
            Byte[] buff = new Byte[zEntities.Length];
            for (int i = 0; i < buff.Length; ++i)
                buff[i] = (Byte)(zEntities[i]);

            foreach (Byte b in buff)
            {
                iRetVal = EasyposWrite(b);

                rVal = iRetVal;

                // Any return code other than 0 raises an error and stops the rest of the bytes.
                if (rVal != 0)
                {
                    // The code is read as a sum of the listed powers of two, tested from 512 down.
                    // Each matched part is subtracted and its message appended. Example: 96 first
                    // matches 64, which adds ' - Nie je papier' and leaves 32; 32 then adds ' -
                    // Tlaciaren nie je ON LINE'. The result is 'Vyskytli sa chyby - Nie je papier
                    // - Tlaciaren nie je ON LINE'.
                    int Value = rVal;
                    sTemp = "Vyskytla sa chyba";
                    sChyba = "";

                    if (Value - 512 >= 0)
                    {
                        Value = Value - 512;
                        sChyba = " - Tlaciaren je neprepokryta";
                    }

                    if (Value - 256 >= 0)
                    {
                        Value = Value - 256;
                        // The plural prefix sTemp2 replaces the singular one as soon as a second
                        // part is found. A code with a single part keeps 'Vyskytla sa chyba'.
                        if (sChyba != "") sTemp = sTemp2;
                        sChyba = sChyba + " - Tlaciaren je dlhodobo OFF LINE alebo BUSY";
                    }

                    if (Value - 128 >= 0)
                    {
                        Value = Value - 128;
                        if (sChyba != "") sTemp = sTemp2;
                        sChyba = sChyba + " - Chyba zapisu na tlaciaren";
                    }

                    if (Value - 64 >= 0)
                    {
                        Value = Value - 64;
                        if (sChyba != "") sTemp = sTemp2;
                        sChyba = sChyba + " - Nie je papier";
                    }

                    if (Value - 32 >= 0)
                    {
                        Value = Value - 32;
                        if (sChyba != "") sTemp = sTemp2;
                        sChyba = sChyba + " - Tlaciaren nie je ON LINE";
                    }

                    if (Value - 16 >= 0)
                    {
                        Value = Value - 16;
                        if (sChyba != "") sTemp = sTemp2;
                        sChyba = sChyba + " - Modul neinicializovany;chyba komunikacie s modulom - ";
                    }

                    if (Value - 8 >= 0)
                    {
                        Value = Value - 8;
                        if (sChyba != "") sTemp = sTemp2;
                        sChyba = sChyba + " - Chyba pri citani z disku,nedostatok pristupovych prav";
                    }

                    if (Value - 4 >= 0)
                    {
                        Value = Value - 4;
                        if (sChyba != "") sTemp = sTemp2;
                        sChyba = sChyba + " - Neda sa zapisovat do kopie pasky";
                    }

                    if (Value - 2 >= 0)
                    {
                        Value = Value - 2;
                        if (sChyba != "") sTemp = sTemp2;
                        sChyba = sChyba + " - Nespravna postupnost prikazov";
                    }

                    if (Value - 1 >= 0)
                    {
                        Value = Value - 1;
                        if (sChyba != "") sTemp = sTemp2;
                        sChyba = sChyba + " - Nespravny tvar funkcie,syntakticka chyba";
                    }

                    // A negative code matches none of the tests above, so its message is the bare
                    // singular prefix.
                    sTemp = sTemp + sChyba;
                    throw new Exception(sTemp);
                }
            }
            // Reached only when every byte returned 0, so the value here is always 0.
            return rVal;
        }

        #endregion

        #region public string EasyPosReads()

        /// <summary>
        /// Collects bytes until the module sends CR (13); the CR is not included in the result.
        /// Each byte becomes the char with the same code, with no code-page conversion. There is no
        /// limit on attempts: the loop ends only when a 13 arrives.
        /// </summary>
        public string EasyPosReads()
        {
            String rVal = "";
            Byte byIn = EasyposRead();
            Byte[] buff = new Byte[1];

            while (byIn != 13)
            {
                buff[0] = byIn;
                rVal += (char)(buff[0]);
                byIn = EasyposRead();
            }
            return rVal;
        }

        #endregion

        #region public void ZapisMenaKurz(string callaza_a_sMena, decimal callaza_a_dKurz) - zaznamenanie kurzu

        /// <summary>
        /// The rate is written with decimal.ToString() in the current culture, so one and a half
        /// may go out as '1,5' or '1.5' depending on machine settings. ZapisFM and ExportujEsc are
        /// checked independently, so the module write, the .zal copy, both or neither can happen.
        /// 'EU' is the tag placed in the backup file name.
        /// </summary>
        public void ZapisMenaKurz(string callaza_a_sMena, decimal callaza_a_dKurz)
        {
            string retval = "STKZ;" + callaza_a_dKurz.ToString() + ";" + callaza_a_sMena;
            // Direct commands are framed as ESC ";" command CR. The backup copy leaves out ESC and
            // ends in CRLF, matching what CALLAZA_m_OdstranESCPridajLF produces for the other
            // commands.
            string callaza_a_sRetdoFM = ((char)27) + ";" + retval + '\r';
            // The module write comes before the backup. If EasyPosWrites throws, no .zal file is
            // made.
            if (CALLAZA_Mng_FM.ZapisFM) this.EasyPosWrites(callaza_a_sRetdoFM);
            if (CALLAZA_Mng_FM.ExportujEsc) this.ExportujEscSekvenciuDoSuboru(retval + "\r\n", CALLAZA_Mng_FM.CestaKSuboru, CALLAZA_Mng_FM.KodovanieBlocku, "EU");
        }
        #endregion

        #region public void ZapisMenaKurz_TS(string callaza_a_sMena, decimal callaza_a_dKurz, ...
        /// <summary>
        /// The file path sends the bare STKZ command: no ESC, and no CR or CRLF at the end. The
        /// answer is judged by VyhodnotenieChybVOUTSubore_TS, which looks only for OK or an error
        /// line and reads no values. callaza_a_sParameter becomes part of the .IN file name.
        /// </summary>
        public void ZapisMenaKurz_TS(string callaza_a_sMena, decimal callaza_a_dKurz, string callaza_a_sParameter, string callaza_a_sPathTS, int callaza_a_iTimerLoop)
        {
            try
            {
                string retval = "STKZ;" + callaza_a_dKurz.ToString() + ";" + callaza_a_sMena;
                // Clears earlier answer files before the new command file is written. The answer
                // is then looked for under a name derived from this command's file name.
                this.CALLAZA_m_VymazOutSubory(callaza_a_sPathTS, callaza_a_iTimerLoop);
                string outputKomunikacie = this.ExportujEscSekvenciuDoSuboru_TS(retval, callaza_a_sPathTS, callaza_a_sParameter);
                this.VyhodnotenieChybVOUTSubore_TS(outputKomunikacie, callaza_a_iTimerLoop);
            }
            catch (Exception exc)
            {
                throw exc;
            }
        }
        #endregion

        #region public void VkladVyber(string callaza_a_sParameter, ref Hashtable callaza_a_htHodnotyPred, decimal callaza_a_dSuma, ref Hashtable callaza_a_htHodnotyPo, string callaza_a_sRetU1U9)
        /// <summary>
        /// Brackets the V command with value queries. The htHodnotyPred keys are read, then
        /// callaza_a_sRetU1U9 and the command are sent, then the htHodnotyPo keys are read. The
        /// caller thus gets the values from just before and just after the command. Both tables are
        /// replaced by new tables that hold the answers. The amount is formatted with the current
        /// culture's decimal.ToString().
        /// </summary>
        public void VkladVyber(string callaza_a_sParameter, ref Hashtable callaza_a_htHodnotyPred, decimal callaza_a_dSuma, ref Hashtable callaza_a_htHodnotyPo, string callaza_a_sRetU1U9)
        {
            string retval = ((char)27) + ";V;" + callaza_a_dSuma.ToString() + '\r';
            string tmpEscToVyhr = "";
            string tmpEscToSubor = "";
            try
            {
                // The backup is written before anything is sent. It holds the whole bracketed
                // sequence, IV queries included, in file form, and it exists even if the module
                // later refuses the command.
                if (CALLAZA_Mng_FM.ExportujEsc)
                {
                    tmpEscToVyhr += CALLAZA_m_NaplnKlucePreCitanieFM(callaza_a_htHodnotyPred);
                    tmpEscToVyhr += callaza_a_sRetU1U9;
                    tmpEscToVyhr += retval;
                    tmpEscToVyhr += this.CALLAZA_m_NaplnKlucePreCitanieFM(callaza_a_htHodnotyPo);
                    tmpEscToSubor = CALLAZA_m_OdstranESCPridajLF(tmpEscToVyhr);
                    this.ExportujEscSekvenciuDoSuboru(tmpEscToSubor, CALLAZA_Mng_FM.CestaKSuboru, CALLAZA_Mng_FM.KodovanieBlocku, callaza_a_sParameter);
                }
                // These reads go to the module through EasyPosWrites and EasyPosReads whatever
                // ZapisFM says. Only the sending of the prefix and command depends on the flag.
                this.NacitajHodnotyZapisaneNaFM(ref callaza_a_htHodnotyPred);
                // The prefix and the command travel in one EasyPosWrites call, so a refused byte
                // in the prefix stops the command from being sent.
                if (CALLAZA_Mng_FM.ZapisFM) this.EasyPosWrites(callaza_a_sRetU1U9 + retval);
                this.NacitajHodnotyZapisaneNaFM(ref callaza_a_htHodnotyPo);
            }
            catch (Exception exc)
            {
                throw exc;
            }
        }
        #endregion

        #region public void VkladVyber_TS
        /// <summary>
        /// Sends the same bracketed sequence as VkladVyber, but as one file.
        /// CALLAZA_m_SpracujPrikazFM2_TS then splits the single answer back into the before and
        /// after tables. callaza_a_iCasovaSlucka is the wait per attempt in milliseconds, and
        /// callaza_a_iPocetPokusov is the number of attempts.
        /// </summary>
        public void VkladVyber_TS(string callaza_a_sParameter, ref Hashtable callaza_a_htHodnotyPred, decimal callaza_a_dSuma, ref Hashtable callaza_a_htHodnotyPo, string callaza_a_sRetU1U9, string callaza_a_sCesta, int callaza_a_iCasovaSlucka, int callaza_a_iPocetPokusov)
        {
            string retval = ((char)27) + ";V;" + callaza_a_dSuma.ToString() + '\r';
            string tmpEscToVyhr = "";
            string tmpEscToSubor = "";

            try
            {
                this.CALLAZA_m_VymazOutSubory(callaza_a_sCesta, callaza_a_iCasovaSlucka);
                // The queries are placed in the file around the command, so one answer carries
                // both sets of values in the order they were asked.
                tmpEscToVyhr += CALLAZA_m_NaplnKlucePreCitanieFM(callaza_a_htHodnotyPred);
                tmpEscToVyhr += callaza_a_sRetU1U9;
                tmpEscToVyhr += retval;
                tmpEscToVyhr += CALLAZA_m_NaplnKlucePreCitanieFM(callaza_a_htHodnotyPo);
                tmpEscToSubor = this.CALLAZA_m_OdstranESCPridajLF(tmpEscToVyhr);
                this.CALLAZA_m_SpracujPrikazFM2_TS(ref callaza_a_htHodnotyPred, ref callaza_a_htHodnotyPo, tmpEscToSubor, callaza_a_sParameter, callaza_a_sCesta, callaza_a_iCasovaSlucka, callaza_a_iPocetPokusov);
            }
            catch (Exception exc)
            {
                throw exc;
            }
        }
        #endregion

        #region public void TlacPoslednyParagonFM()
        /// <summary>
        /// Sends the C command with no arguments. As in ZapisMenaKurz, the module write comes first
        /// and the backup line 'C' second, tagged 'PB'.
        /// </summary>
        public void TlacPoslednyParagonFM()
        {
            string retval = ((char)27) + ";C" + '\r';
            if (CALLAZA_Mng_FM.ZapisFM) this.EasyPosWrites(retval);
            if (CALLAZA_Mng_FM.ExportujEsc) this.ExportujEscSekvenciuDoSuboru("C\r\n", CALLAZA_Mng_FM.CestaKSuboru, CALLAZA_Mng_FM.KodovanieBlocku, "PB");
        }
        #endregion

        #region public void TlacUzavierkaFM(string callaza_a_sParameter, ref Hashtable callaza_a_htHodnotyPred, ref Hashtable callaza_a_htHodnotyPo, string callaza_a_sRetU1U9)
        /// <summary>
        /// callaza_a_sParameter is both the command sent after ESC ';' and the tag in the backup
        /// file name. Otherwise the sequence follows VkladVyber: backup first, then the
        /// before-reads, the prefix and command in one write, and the after-reads.
        /// </summary>
        public void TlacUzavierkaFM(string callaza_a_sParameter, ref Hashtable callaza_a_htHodnotyPred, ref Hashtable callaza_a_htHodnotyPo, string callaza_a_sRetU1U9)
        {
            string retval = ((char)27) + ";" + callaza_a_sParameter + '\r';
            string tmpEscToVyhr = "";
            string tmpEscToSubor = "";

            try
            {
                if (CALLAZA_Mng_FM.ExportujEsc)
                {
                    tmpEscToVyhr += CALLAZA_m_NaplnKlucePreCitanieFM(callaza_a_htHodnotyPred);
                    tmpEscToVyhr += callaza_a_sRetU1U9;
                    tmpEscToVyhr += retval;
                    tmpEscToVyhr += CALLAZA_m_NaplnKlucePreCitanieFM(callaza_a_htHodnotyPo);
                    tmpEscToSubor = CALLAZA_m_OdstranESCPridajLF(tmpEscToVyhr);
                    this.ExportujEscSekvenciuDoSuboru(tmpEscToSubor, CALLAZA_Mng_FM.CestaKSuboru, CALLAZA_Mng_FM.KodovanieBlocku, callaza_a_sParameter);
                }
                this.NacitajHodnotyZapisaneNaFM(ref callaza_a_htHodnotyPred);
                if (CALLAZA_Mng_FM.ZapisFM) this.EasyPosWrites(callaza_a_sRetU1U9 + retval);
                this.NacitajHodnotyZapisaneNaFM(ref callaza_a_htHodnotyPo);
            }
            catch (Exception exc)
            {
                throw exc;
            }
        }
        #endregion

        #region public void NacitajHodnotyZapisaneNaFM(ref Hashtable Hodnoty)
        /// <summary>
        /// Queries each key in turn: one ESC ';IV;key' CR is written and one CR-terminated answer
        /// is read. The module must therefore answer every query with exactly one line. An empty
        /// table gives an empty table without any module traffic.
        /// </summary>
        public void NacitajHodnotyZapisaneNaFM(ref Hashtable Hodnoty)
        {
            Hashtable newHodnoty = new Hashtable();
            string callaza_a_sRetdoFM = "";
            string callaza_a_sRetzFM = "";
            decimal d;

            foreach (string key in Hodnoty.Keys)
            {
                callaza_a_sRetdoFM = ((char)27) + ";IV;" + key + '\r';
                // This query does not depend on ZapisFM. A refused byte throws here and leaves the
                // caller's table as it was.
                this.EasyPosWrites(callaza_a_sRetdoFM);
                callaza_a_sRetzFM = this.EasyPosReads();
                // Keys 10 to 13 are the VAT rates (GetValue.kDPH1..kDPH4). The module reports them
                // in hundredths, so "2000" becomes 20. The parse and the ToString use the current
                // culture, and the comparisons in VratModZDPH and CALLAZA_m_VratKodDPHzFM assume
                // this same form.
                if (GetValue.kDPH1 == key || GetValue.kDPH2 == key || GetValue.kDPH3 == key || GetValue.kDPH4 == key)
                {
                    // For example, an answer of '2050' becomes 20.5. A non-numeric answer makes
                    // decimal.Parse throw, and Hodnoty stays unchanged.
                    d = decimal.Parse(callaza_a_sRetzFM);
                    d = d / 100;
                    callaza_a_sRetzFM = d.ToString();
                }
                newHodnoty.Add(key, callaza_a_sRetzFM);
            }
            // Building a separate table avoids changing Hodnoty while its keys are being
            // enumerated; a Hashtable enumerator throws after any change. The caller's reference
            // is swapped only once every key has been answered.
            Hodnoty = newHodnoty;
        }
        #endregion

        #region public void TlacKopieCinnostiVoFMZaDen(System.IO.StreamReader callaza_a_srVstupnySubor)
        /// <summary>
        /// Each input line is sent at once as its own T command, with no recoding and whatever
        /// ZapisFM says. The backup tagged 'KP' is written only after the last line, so a failure
        /// partway leaves earlier lines printed and no backup.
        /// </summary>
        public void TlacKopieCinnostiVoFMZaDen(System.IO.StreamReader callaza_a_srVstupnySubor)
        {
            string tmpAll = "";
            string tmpFinDoSuboru = "";
            string callaza_a_sRetdoFM = "";

            while (callaza_a_srVstupnySubor.Peek() != -1)
            {
                //vytvorenie z textu z suboru EcJ0201.txt escape sekvenciu pre fiskalny modul
                callaza_a_sRetdoFM = ((char)27) + ";T;" + callaza_a_srVstupnySubor.ReadLine() + '\r';
                // The line text goes out as read from the StreamReader. Only the low byte of each
                // char survives the cast in EasyPosWrites.
                this.EasyPosWrites(callaza_a_sRetdoFM);
                tmpAll += callaza_a_sRetdoFM;
            }

            if (CALLAZA_Mng_FM.ExportujEsc)
            {
                tmpFinDoSuboru = CALLAZA_m_OdstranESCPridajLF(tmpAll);
                this.ExportujEscSekvenciuDoSuboru(tmpFinDoSuboru, CALLAZA_Mng_FM.CestaKSuboru, CALLAZA_Mng_FM.KodovanieBlocku, "KP");
            }
        }
        #endregion

        #region public void TlacKopieCinnostiVoFMZaDen_TS(System.IO.StreamReader callaza_a_srVstupnySubor) - pre Terminal Server
        /// <summary>
        /// Collects every input line first and sends them as one file, so nothing reaches the
        /// module until the whole input has been read. There is no attempt count here:
        /// VyhodnotenieChybVOUTSubore_TS waits at most 11 rounds of callaza_a_iTimerLoop
        /// milliseconds.
        /// </summary>
        public void TlacKopieCinnostiVoFMZaDen_TS(System.IO.StreamReader callaza_a_srVstupnySubor, string callaza_a_sCesta, int callaza_a_iTimerLoop)
        {
            string tmpAll = "";
            string tmpFinDoSuboru = "";
            string callaza_a_sRetdoFM = "";

            try
            {
                CALLAZA_m_VymazOutSubory(callaza_a_sCesta, callaza_a_iTimerLoop);
                while (callaza_a_srVstupnySubor.Peek() != -1)
                {
                    //vytvorenie z textu z suboru EcJ0201.txt escape sekvenciu pre fiskalny modul
                    callaza_a_sRetdoFM = ((char)27) + ";T;" + callaza_a_srVstupnySubor.ReadLine() + '\r';
                    tmpAll += callaza_a_sRetdoFM;
                }
                // Each ESC ';' is removed and each CR gets an LF, so every input line becomes one
                // 'T;text' CRLF line of the file.
                tmpFinDoSuboru = CALLAZA_m_OdstranESCPridajLF(tmpAll);
                string outputKomunikacie = ExportujEscSekvenciuDoSuboru_TS(tmpFinDoSuboru, callaza_a_sCesta, "KP");
                this.VyhodnotenieChybVOUTSubore_TS(outputKomunikacie, callaza_a_iTimerLoop);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        #endregion

        #region public bool ExportujEscSekvenciuDoSuboru(string Sekvencia, string AdresarPreUlozenie, string UlozVKodovani, string callaza_a_sParameter)
        /// <summary>
        /// Writes Sekvencia to a new file named NTS-, the tag, '_', a six-digit date with a
        /// two-digit year, a six-digit time and .zal. '852' selects code page 852; any other value,
        /// '' included, uses Encoding.Default. Every exception, such as a missing folder, becomes a
        /// false result, and the callers in this class do not check it.
        /// </summary>
        public bool ExportujEscSekvenciuDoSuboru(string Sekvencia, string AdresarPreUlozenie, string UlozVKodovani, string callaza_a_sParameter)
        {
            try
            {
                System.Text.Encoding callaza_se_EncodingToUse = null;
                switch (UlozVKodovani)
                {
                    case "852":
                        callaza_se_EncodingToUse = System.Text.Encoding.GetEncoding(852); //cp852
                        break;
                    default:
                        callaza_se_EncodingToUse = System.Text.Encoding.Default; //ANSI
                        break;
                }
                // uloz do suboru na ceste Parameter._P_FiskalSekv
                string cestaKSubZal = AdresarPreUlozenie + "\\NTS-" + callaza_a_sParameter + "_" + CALLAZA_m_GetCurrentYYYYMMDD(false) + CALLAZA_m_GetCurrentHHMMSS() + ".zal";
                // The writer overwrites rather than appends. Two calls with the same tag in the
                // same second share a name, so the later file replaces the earlier one.
                StreamWriter sw = new StreamWriter(cestaKSubZal, false, callaza_se_EncodingToUse);
                try
                {
                    sw.Write(Sekvencia);
                    sw.Flush();
                    sw.Close();
                }
                finally
                {
                    if (sw != null) sw.Dispose();
                }
            }
            catch (Exception)
            { 
                return false;
            }
            return true;
        }
        #endregion
        
        #region public string VratEscSeqPreMod(string mod)
        /// <summary>
        /// The first letter A–E picks 'S;0' to 'S;4'. A single letter returns that form. A longer
        /// mode turns ';' into 'C;' and appends the rest unchanged: 'b12' becomes 'B12', then
        /// 'S;1', then 'SC;1', then 'SC;112'. A first letter outside A–E gives '' plus the rest, so
        /// 'X5' gives '5'. An empty or all-blank mod makes Substring throw.
        /// </summary>
        public string VratEscSeqPreMod(string mod)
        {
            string retval = "";

            mod = mod.ToUpper().Trim();
            switch (mod.Substring(0, 1))
            {
                case "A":
                    retval = "S;0";
                    break;

                case "B":
                    retval = "S;1";
                    break;

                case "C":
                    retval = "S;2";
                    break;

                case "D":
                    retval = "S;3";
                    break;

                case "E":
                    retval = "S;4";
                    break;
            }
            // Only here is a one-character mode returned without the C form.
            if (mod.Length == 1) return retval;

            retval = retval.Replace(";", "C;");
            retval = retval + mod.Substring(1);

            return retval;
        }
        #endregion

        #region public string VratModZDPH(string dph)
        /// <summary>
        /// A rate of 0 returns 'A' at once, without querying the module. Any other rate reads the
        /// four rate slots through the direct path (EasyPosWrites and EasyPosReads), even when the
        /// caller otherwise uses files. Rates are compared as decimals parsed in the current
        /// culture, so '20.0' matches a slot read back as '20'.
        /// </summary>
        public string VratModZDPH(string dph)
        {
            try
            {
                decimal dDph = decimal.Parse(dph);
                if (dDph == 0) return "A";

                Hashtable newHodnoty = new Hashtable();
                newHodnoty.Add(GetValue.kDPH1, "");
                newHodnoty.Add(GetValue.kDPH2, "");
                newHodnoty.Add(GetValue.kDPH3, "");
                newHodnoty.Add(GetValue.kDPH4, "");

                // The four empty placeholders only supply the keys. Their answers replace the
                // table, already divided by 100.
                NacitajHodnotyZapisaneNaFM(ref newHodnoty);

                // The rates are checked in key order 10, 11, 12, 13 and the first match wins. If
                // two slots hold the same rate, the lower key decides. The letters B, C, F, G must
                // match those used by CALLAZA_m_VratKodDPHzFM when JCD is off.
                if (newHodnoty[GetValue.kDPH1].ToString() != "" && decimal.Parse(newHodnoty[GetValue.kDPH1].ToString()) == dDph) return "B";
                if (newHodnoty[GetValue.kDPH2].ToString() != "" && decimal.Parse(newHodnoty[GetValue.kDPH2].ToString()) == dDph) return "C";
                if (newHodnoty[GetValue.kDPH3].ToString() != "" && decimal.Parse(newHodnoty[GetValue.kDPH3].ToString()) == dDph) return "F";
                if (newHodnoty[GetValue.kDPH4].ToString() != "" && decimal.Parse(newHodnoty[GetValue.kDPH4].ToString()) == dDph) return "G";

                throw new Exception("Danej sadzbe nezodpoveda ziadny mod");
            }
            catch (Exception exc)
            {
                throw exc;
            }
        }
        #endregion

        #region public string PrekodujRetazec(string originString, string kodovanie)
        /// <summary>
        /// With EscSeqDoSuboru set and a non-empty code, the text comes back unchanged because the
        /// file writers apply the encoding themselves. '852' turns the text into one char per cp852
        /// byte, so EasyPosWrites, which keeps each char's low byte, sends exactly those bytes. ''
        /// replaces the listed accented letters with plain ones, even for file output. Any other
        /// code with EscSeqDoSuboru false falls through the switch and returns ''.
        /// </summary>
        public string PrekodujRetazec(string originString, string kodovanie, bool EscSeqDoSuboru)
        {
            string sRetVal = "";

            // Empty input is returned as is whatever the code, so the checks below never see it.
            if (originString == "") return originString;
            if (EscSeqDoSuboru == true && kodovanie != "") return originString;

            switch (kodovanie)
            {
                case "852":
                    System.Text.Encoding callaza_se_EncodingSource = System.Text.Encoding.GetEncoding(852);
                    Byte[] callaza_b_PreRet = callaza_se_EncodingSource.GetBytes(originString);
                    char[] callaza_c_PreRet = new char[callaza_b_PreRet.Length];
                    for (int i = 0; i < callaza_b_PreRet.Length; ++i)
                    {
                        // On a fresh char array, += acts as plain assignment because each element
                        // starts as '\0'. The result holds as many chars as the encoder produced
                        // bytes.
                        callaza_c_PreRet[i] += (char)callaza_b_PreRet[i];
                        sRetVal = sRetVal + callaza_c_PreRet[i];
                    }
                    break;

                case "":
                    // The two strings are parallel: a char found at some index of the first is
                    // replaced by the char at the same index of the second, so both must stay the
                    // same length. For example, 'Čaj ľadový' becomes 'Caj ladovy'. Chars not in
                    // the first string, including all ASCII, are kept.
                    string callaza_a_sDiakritikaWin = "ľščťžýáíéňäôúďĽŠČŤŽÝÁÍÉŇÄÔÚĎüÜâÂůŮćĆëËőŐîÎźŹĺĹśŚöÖóÓěĚăĂżŻńŃŕŔűŰřŘ";
                    string callaza_a_sDiakritikaAsci = "lsctzyaienaoudLSCTZYAIENAOUDuUaAuUcCeEoOiIzZlLsSoOoOeEaAzZnNrRuUrR";
                    char[] callaza_a_cDiakritikaWin = originString.ToCharArray();
                    Int32 callaza_a_iAsci;

                    for (int i = 0; i < callaza_a_cDiakritikaWin.Length; ++i)
                    {
                        callaza_a_iAsci = -1;
                        if ((callaza_a_iAsci = callaza_a_sDiakritikaWin.IndexOf(callaza_a_cDiakritikaWin[i])) > -1)
                            callaza_a_cDiakritikaWin[i] = callaza_a_sDiakritikaAsci.ToCharArray()[callaza_a_iAsci];
                        sRetVal = sRetVal + callaza_a_cDiakritikaWin[i];
                    }
                    break;
            }
            return sRetVal;
        }
        #endregion

        #region public static Hashtable VratHodnotyZRegFM(string hodnotaregistra)
        /// <summary>
        /// Reads the number as 18 bit flags, from 131072 (G) down to 1 (P3), subtracting each flag
        /// it finds. Example: '4101' is 4096 + 4 + 1, which sets D, P1 and P3 and leaves all others
        /// false. Zero or a negative number leaves every flag false. Text that int.Parse rejects
        /// returns null instead of a table, so callers must check for null. A table, when returned,
        /// always has all 18 keys.
        /// </summary>
        public static Hashtable VratHodnotyZRegFM(string hodnotaregistra)
        {
            Hashtable tmpCenaRegistra = new Hashtable();
            tmpCenaRegistra.Add("G", false);
            tmpCenaRegistra.Add("K", false);
            tmpCenaRegistra.Add("I", false);
            tmpCenaRegistra.Add("DU", false);
            tmpCenaRegistra.Add("MU", false);
            tmpCenaRegistra.Add("D", false);
            tmpCenaRegistra.Add("N", false);
            tmpCenaRegistra.Add("S", false);
            tmpCenaRegistra.Add("A", false);
            tmpCenaRegistra.Add("E", false);
            tmpCenaRegistra.Add("L", false);
            tmpCenaRegistra.Add("F", false);
            tmpCenaRegistra.Add("T1", false);
            tmpCenaRegistra.Add("T2", false);
            tmpCenaRegistra.Add("T3", false);
            tmpCenaRegistra.Add("P1", false);
            tmpCenaRegistra.Add("P2", false);
            tmpCenaRegistra.Add("P3", false);

            try
            {
                // Parsed in the current culture. Leading or trailing blanks are accepted, but a
                // decimal point is not.
                int iVal = int.Parse(hodnotaregistra);
                if (iVal > 0)
                {
                    if (iVal - 131072 >= 0)
                    {
                        tmpCenaRegistra["G"] = true;
                        iVal = iVal - 131072;
                    }
                    if (iVal - 65536 >= 0)
                    {
                        tmpCenaRegistra["K"] = true;
                        iVal = iVal - 65536;
                    }
                    if (iVal - 32768 >= 0)
                    {
                        tmpCenaRegistra["I"] = true;
                        iVal = iVal - 32768;
                    }
                    if (iVal - 16384 >= 0)
                    {
                        tmpCenaRegistra["DU"] = true;
                        iVal = iVal - 16384;
                    }
                    if (iVal - 8192 >= 0)
                    {
                        tmpCenaRegistra["MU"] = true;
                        iVal = iVal - 8192;
                    }
                    if (iVal - 4096 >= 0)
                    {
                        tmpCenaRegistra["D"] = true;
                        iVal = iVal - 4096;
                    }
                    if (iVal - 2048 >= 0)
                    {
                        tmpCenaRegistra["N"] = true;
                        iVal = iVal - 2048;
                    }
                    if (iVal - 1024 >= 0)
                    {
                        tmpCenaRegistra["S"] = true;
                        iVal = iVal - 1024;
                    }
                    if (iVal - 512 >= 0)
                    {
                        tmpCenaRegistra["A"] = true;
                        iVal = iVal - 512;
                    }
                    if (iVal - 256 >= 0)
                    {
                        tmpCenaRegistra["E"] = true;
                        iVal = iVal - 256;
                    }
                    if (iVal - 128 >= 0)
                    {
                        tmpCenaRegistra["L"] = true;
                        iVal = iVal - 128;
                    }
                    if (iVal - 64 >= 0)
                    {
                        tmpCenaRegistra["F"] = true;
                        iVal = iVal - 64;
                    }
                    if (iVal - 32 >= 0)
                    {
                        tmpCenaRegistra["T1"] = true;
                        iVal = iVal - 32;
                    }
                    if (iVal - 16 >= 0)
                    {
                        tmpCenaRegistra["T2"] = true;
                        iVal = iVal - 16;
                    }
                    if (iVal - 8 >= 0)
                    {
                        tmpCenaRegistra["T3"] = true;
                        iVal = iVal - 8;
                    }
                    if (iVal - 4 >= 0)
                    {
                        tmpCenaRegistra["P1"] = true;
                        iVal = iVal - 4;
                    }
                    if (iVal - 2 >= 0)
                    {
                        tmpCenaRegistra["P2"] = true;
                        iVal = iVal - 2;
                    }
                    if (iVal - 1 >= 0)
                    {
                        tmpCenaRegistra["P3"] = true;
                        iVal = iVal - 1;
                    }
                }
            }
            catch (Exception)
            {
                return null;
            }

            return tmpCenaRegistra;
        }
        #endregion

        #region public string VratPortTlaciarne(bool P1, bool P2, bool P3)
        /// <summary>
        /// Reads the flags as a three-bit number with P1 as the high bit: 000 → LPT1, 001 → LPT2,
        /// 010 → LPT3, 011 → easyport, 100 → COM1, 101 → COM2, 110 → COM3, 111 → COM4. Example: P1
        /// true, P2 false, P3 true gives 101, so the result is COM2.
        /// </summary>
        public string VratPortTlaciarne(bool P1, bool P2, bool P3)
        {
            if (P1 == false && P2 == false && P3 == false) return "LPT1";
            if (P1 == false && P2 == false && P3 == true) return "LPT2";
            if (P1 == false && P2 == true && P3 == false) return "LPT3";
            if (P1 == false && P2 == true && P3 == true) return "easyport";
            if (P1 == true && P2 == false && P3 == false) return "COM1";
            if (P1 == true && P2 == false && P3 == true) return "COM2";
            if (P1 == true && P2 == true && P3 == false) return "COM3";
            if (P1 == true && P2 == true && P3 == true) return "COM4";

            return "";
        }
        #endregion

        #region public string OdstranNavestiaZTextu(string input)
        /// <summary>
        /// Keeps the text between the third character and the last one of each 'T,' line and joins
        /// the results with CRLF. Example: 'T,"ABC"' has length 7 and gives Substring(3, 3), which
        /// is 'ABC'. A 'T,' line needs at least 4 characters: 'T,ab' yields '', while a shorter
        /// line makes Substring throw.
        /// </summary>
        public static string OdstranNavestiaZTextu(string input)
        {
            // odstranenie prefixu a sufixu navestia
            System.IO.StringReader str = new System.IO.StringReader(input);
            string tmpLine;
            string retText = "";

            // Every line read is handled, the last one too.
            while ((tmpLine = str.ReadLine()) != null)
            {
                // The prefix must stand at the very start of the line and is case-sensitive. All
                // other lines, blank ones included, are dropped.
                if (tmpLine.IndexOf("T,") == 0)
                    if (retText.Length == 0)
                    {
                        retText += tmpLine.Substring(3, tmpLine.Length - 4);
                    }
                    else
                    {
                        retText = retText + "\r\n" + tmpLine.Substring(3, tmpLine.Length - 4);
                    }
            }
            return retText;
        }
        #endregion

        #region public void TlacParagonFM(System.Data.DataTable HodnotyPreTlac, string mod, string callaza_a_sParameter, ArrayList callaza_a_sKodFiskalu, string[] callaza_a_sCashCard, string callaza_a_sHeaderFooter, Hashtable callaza_a_htSercisSarze, bool callaza_a_bJCD)
        /// <summary>
        /// Builds the whole receipt as one string and sends it in a single EasyPosWrites call at
        /// the end. The string holds the header text as given, the mode line, one or more lines per
        /// row and the closing K line. callaza_a_sParameter serves only as the backup file tag, and
        /// callaza_a_bJCD picks the second letter of each rate pair.
        /// </summary>
        public void TlacParagonFM(System.Data.DataTable HodnotyPreTlac, string mod, string callaza_a_sParameter, ArrayList callaza_a_sKodFiskalu, string[] callaza_a_sCashCard, string callaza_a_sHeaderFooter, Hashtable callaza_a_htSercisSarze, bool callaza_a_bJCD)
        {
            string sRetVrtlCas = "";
            string tmpCast = "";
            string tmpFinishToFile = "";
            // transfromuj parameter mod na escape Sekvenciu
            string escModSeq = VratEscSeqPreMod(mod);
            //Header
            sRetVrtlCas += callaza_a_sHeaderFooter;
        //escape sekvencia
            sRetVrtlCas += ((char)27) + ";" + escModSeq + '\r';
            //tlac
            int nell = 0;

            // nell counts every row, because CALLAZA_m_VratTextRiadokPreFM also raises it, through
            // ref, for text rows. callaza_a_sKodFiskalu is therefore indexed by row position and
            // needs an entry at each item row's index. Example: rows text, item, item use entries
            // 1 and 2, and entry 0 is never read.
            foreach (System.Data.DataRow dr in HodnotyPreTlac.Rows)
            {
                // jc is compared as text, so only the exact string '0' makes a text row; '0.00' is
                // treated as an item.
                if (dr["jc"].ToString() == "0")
                    sRetVrtlCas += this.CALLAZA_m_VratTextRiadokPreFM(dr, ref nell, false);
                else
                {
                    //v datatable ww_t_Paragon1 urcuje tento stlpec ktory znak kodovania fiskalu sa ma pouzit
                    //tu su znaky - L,D,SS,MI,ZL
                    string callaza_a_sDanoveHnutie = callaza_a_sKodFiskalu[nell].ToString();
                    //ci sa jedna o stornovanu znaku "-" pozriet cit. ze like vrati true
                    if (callaza_a_sDanoveHnutie == "LL") callaza_a_sDanoveHnutie = "L";
                    // A '-' anywhere in pk, as in '-2', turns L into LV. This runs after the LL
                    // step, so an LL row with a negative pk also ends as LV. Other codes keep
                    // their letter whatever the sign.
                    if (dr["pk"].ToString().IndexOf("-") != -1)
                        if (callaza_a_sDanoveHnutie == "L") callaza_a_sDanoveHnutie = "LV";

                    escModSeq = ((char)27) + ";" + callaza_a_sDanoveHnutie;

                    // SadzbyDPH must hold the four rate keys 10 to 13, because
                    // CALLAZA_m_VratKodDPHzFM calls ToString on each. A rate found in no slot
                    // throws, and nothing is sent or saved.
                    tmpCast = this.CALLAZA_m_VratRiadokPreFM(CALLAZA_Mng_FM.SadzbyDPH, dr, false, callaza_a_bJCD);
                    // Example: code L with the fields ';X;2;1.20;B' gives the line ESC
                    // ';L;X;2;1.20;B' CR.
                    escModSeq += tmpCast + '\r';
                    sRetVrtlCas += escModSeq;
                    nell += 1;
                }
                // The free text and serial/batch lines follow the item they belong to. The key
                // into callaza_a_htSercisSarze is the "ln" value with "R1" removed, so "R1" must
                // appear in ln for any row that has this extra text.
                if (dr["ln"].ToString().IndexOf("R1") > -1)
                {
                    sRetVrtlCas += this.CALLAZA_m_VratFreeTextPreFM(dr["ft"].ToString(), false);
                    tmpCast = dr["ln"].ToString().Replace("R1", "");
                    if (callaza_a_htSercisSarze.ContainsKey(tmpCast)) sRetVrtlCas += this.CALLAZA_m_VratSercisSarzePreFM(callaza_a_htSercisSarze[tmpCast].ToString(), false);
                }
            }
            // The receipt is closed with a single K command built from three payment fields, with
            // a fixed 0 in the third position. callaza_a_sCashCard must have at least three
            // elements.
            sRetVrtlCas += "\x001B;K;" + callaza_a_sCashCard[0] + ";" + callaza_a_sCashCard[1] + ";0;" + callaza_a_sCashCard[2] + '\r';

            // The backup is made before the receipt is sent, so it exists even when the module
            // then refuses a byte.
            if (CALLAZA_Mng_FM.ExportujEsc)
            {
                tmpFinishToFile = this.CALLAZA_m_OdstranESCPridajLF(sRetVrtlCas);
                // The lines were encoded for direct sending; the file writer encodes them itself.
                if (CALLAZA_Mng_FM.KodovanieBlocku == "852") tmpFinishToFile = System.Text.Encoding.GetEncoding(852).GetString(System.Text.Encoding.GetEncoding(28591).GetBytes(tmpFinishToFile));
                this.ExportujEscSekvenciuDoSuboru(tmpFinishToFile, CALLAZA_Mng_FM.CestaKSuboru, CALLAZA_Mng_FM.KodovanieBlocku, callaza_a_sParameter);
            }
                
            // Only this send depends on ZapisFM. With it off, the method just builds the receipt
            // and, if ExportujEsc is set, saves the backup.
            if (CALLAZA_Mng_FM.ZapisFM) this.EasyPosWrites(sRetVrtlCas);
        }
        #endregion

        #region public void StornoParagonuFM(System.Data.DataTable HodnotyPreTlac, string mod, ArrayList callaza_a_sKodFiskalu, string[] callaza_a_sCashCard, string callaza_a_sHeaderFooter, Hashtable callaza_a_htSercisSarze, bool callaza_a_bJCD)
        /// <summary>
        /// Built and sent in the same order as TlacParagonFM: header, mode line, rows, K line,
        /// backup before sending. The backup tag is always 'SB' here, and there is no parameter for
        /// it.
        /// </summary>
        public void StornoParagonuFM(System.Data.DataTable HodnotyPreTlac, string mod, ArrayList callaza_a_sKodFiskalu, string[] callaza_a_sCashCard, string callaza_a_sHeaderFooter, Hashtable callaza_a_htSercisSarze, bool callaza_a_bJCD)
        {
            string sRetVrtlCas = "";
            string tmpCast = "";
            string tmpFinishToFile = "";
            string escModSeq = VratEscSeqPreMod(mod);
            //Header
            sRetVrtlCas += callaza_a_sHeaderFooter;
            //escape sekvencia
            sRetVrtlCas += ((char)27) + ";" + escModSeq + '\r';
            //tlac
            int nell = 0;
            
            foreach (System.Data.DataRow dr in HodnotyPreTlac.Rows)
            {
                if (dr["jc"].ToString() == "0")
                    sRetVrtlCas += this.CALLAZA_m_VratTextRiadokPreFM(dr, ref nell, false);
                else
                {
                    //v datatable ww_t_Paragon1 urcuje tento stlpec ktory znak kodovania fiskalu sa ma pouzit
                    //tu su znaky - L,D,SS,MI,ZL
                    string callaza_a_sDanoveHnutie = callaza_a_sKodFiskalu[nell].ToString();
                    // Unlike TlacParagonFM, there is no turning of negative items into "LV" here.
                    // Every item keeps the code from callaza_a_sKodFiskalu, apart from "LL" → "L".
                    if (callaza_a_sDanoveHnutie == "LL") callaza_a_sDanoveHnutie = "L";
                    //Storno vklad nema priradeny kod fiskalizacie tj. doplnil som kod krokodil tj. retazec LL!  
                    escModSeq = ((char)27) + ";" + callaza_a_sDanoveHnutie;

                    tmpCast = CALLAZA_m_VratRiadokPreFM(CALLAZA_Mng_FM.SadzbyDPH, dr, false, callaza_a_bJCD);
                    escModSeq += tmpCast + '\r';
                    sRetVrtlCas += escModSeq;
                    nell += 1;
                }
                if (dr["ln"].ToString().IndexOf("R1") > -1)
                {
                    sRetVrtlCas += this.CALLAZA_m_VratFreeTextPreFM(dr["ft"].ToString(), false);
                    tmpCast = dr["ln"].ToString().Replace("R1", "");
                    if (callaza_a_htSercisSarze.ContainsKey(tmpCast)) sRetVrtlCas += this.CALLAZA_m_VratSercisSarzePreFM(callaza_a_htSercisSarze[tmpCast].ToString(), false);
                }
            }
            // The three callaza_a_sCashCard values go into the line as text, with no formatting or
            // rounding. A null element becomes an empty field, since string concatenation treats
            // null as empty.
            sRetVrtlCas += "\x001B;K;" + callaza_a_sCashCard[0] + ";" + callaza_a_sCashCard[1] + ";0;" + callaza_a_sCashCard[2] + '\r';

            if (CALLAZA_Mng_FM.ExportujEsc)
            {
                tmpFinishToFile = this.CALLAZA_m_OdstranESCPridajLF(sRetVrtlCas);
                // The lines were encoded for direct sending; the file writer encodes them itself.
                if (CALLAZA_Mng_FM.KodovanieBlocku == "852") tmpFinishToFile = System.Text.Encoding.GetEncoding(852).GetString(System.Text.Encoding.GetEncoding(28591).GetBytes(tmpFinishToFile));
                // The 852 round trip just above matters here as well: without it, text recoded for
                // direct sending would be encoded a second time by the writer.
                this.ExportujEscSekvenciuDoSuboru(tmpFinishToFile, CALLAZA_Mng_FM.CestaKSuboru, CALLAZA_Mng_FM.KodovanieBlocku, "SB");
            }
            if (CALLAZA_Mng_FM.ZapisFM) this.EasyPosWrites(sRetVrtlCas);
            
        }
        #endregion

        //tlac paragonu terminalSever verzia
        #region public void TlacParagonFM_TS(
        public void TlacParagonFM_TS(System.Data.DataTable HodnotyPreTlac, string mod, string callaza_a_sCesta, string callaza_a_sParameter, int callaza_a_iCasovaSlucka, int callaza_a_iPocetPokusov, ArrayList callaza_a_sKodFiskalu, string[] callaza_a_sCashCard, string callaza_a_sHeaderFooter, ref Hashtable callaza_a_htHodnotyFM, Hashtable callaza_a_htSercisSarze, bool callaza_a_bJCD)
        {
            // Builds the same receipt text as TlacParagonFM and sends it as one command file
            // through CALLAZA_m_SpracujPrikazFM_TS instead of the DLL. ZapisFM plays no part here.
            // The backup copy, if ExportujEsc is set, is made inside CALLAZA_m_SpracujPrikazFM_TS
            // under the TS- name.
            string sRetVrtlCas = "";
            string tmpCast = "";
            string tmpFinishToFile = "";
            // transfromuj parameter mod na escape Sekvenciu
            string escModSeq = VratEscSeqPreMod(mod);
            int nell = 0;
            try
            {
                // Old answers are cleared first. If building the text then throws, for example on
                // an unknown VAT rate, no command file is written.
                CALLAZA_m_VymazOutSubory(callaza_a_sCesta, callaza_a_iCasovaSlucka);
                //Header
                sRetVrtlCas += callaza_a_sHeaderFooter;
            //escape sekvencia
            sRetVrtlCas += ((char)27) + ";" + escModSeq + '\r';
                //tlac
                foreach (System.Data.DataRow dr in HodnotyPreTlac.Rows)
                {
                    if (dr["jc"].ToString() == "0")
                        sRetVrtlCas += this.CALLAZA_m_VratTextRiadokPreFM(dr, ref nell, true);
                    else
                    {
                        //v datatable ww_t_Paragon1 urcuje tento stlpec ktory znak kodovania fiskalu sa ma pouzit
                        //tu su znaky - L,D,SS,MI,ZL
                        string callaza_a_sDanoveHnutie = callaza_a_sKodFiskalu[nell].ToString();
                        //ci sa jedna o stornovanu znaku "-" pozriet cit. ze like vrati true
                        if (callaza_a_sDanoveHnutie == "LL") callaza_a_sDanoveHnutie = "L";
                        if (dr["pk"].ToString().IndexOf("-") != -1)
                            if (callaza_a_sDanoveHnutie == "L") callaza_a_sDanoveHnutie = "LV";

                        escModSeq = ((char)27) + ";" + callaza_a_sDanoveHnutie;

                        // With true, rows are not recoded unless KodovanieBlocku is ''. The file
                        // writer encodes the text in code page 852.
                        tmpCast = CALLAZA_m_VratRiadokPreFM(CALLAZA_Mng_FM.SadzbyDPH, dr, true, callaza_a_bJCD);
                        escModSeq += tmpCast + '\r';
                        sRetVrtlCas += escModSeq;
                        nell += 1;
                    }
                    if (dr["ln"].ToString().IndexOf("R1") > -1)
                    {
                        sRetVrtlCas += CALLAZA_m_VratFreeTextPreFM(dr["ft"].ToString(), true);
                        tmpCast = dr["ln"].ToString().Replace("R1", "");
                        if (callaza_a_htSercisSarze.ContainsKey(tmpCast)) sRetVrtlCas += CALLAZA_m_VratSercisSarzePreFM(callaza_a_htSercisSarze[tmpCast].ToString(), true);
                    }
                }
                sRetVrtlCas += "\x001B;K;" + callaza_a_sCashCard[0] + ";" + callaza_a_sCashCard[1] + ";0;" + callaza_a_sCashCard[2] + '\r';

                // The IV queries follow the K line in the file, so they are answered after the
                // receipt is closed. The same keys come back in callaza_a_htHodnotyFM.
                sRetVrtlCas += CALLAZA_m_NaplnKlucePreCitanieFM(callaza_a_htHodnotyFM);

                tmpFinishToFile = this.CALLAZA_m_OdstranESCPridajLF(sRetVrtlCas);
                // Throws unless the answer holds OK and exactly as many values as keys were
                // requested. On success, callaza_a_htHodnotyFM is replaced by the values read
                // back.
                this.CALLAZA_m_SpracujPrikazFM_TS(ref callaza_a_htHodnotyFM, tmpFinishToFile, callaza_a_sParameter, callaza_a_sCesta, callaza_a_iCasovaSlucka, callaza_a_iPocetPokusov);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        #endregion

        #region public void StornoParagonuFM_TS(..
        /// <summary>
        /// The file counterpart of StornoParagonuFM, sent and checked as in TlacParagonFM_TS. Here
        /// callaza_a_sParameter names the command file, where the direct variant uses the fixed
        /// 'SB' tag.
        /// </summary>
        public void StornoParagonuFM_TS(System.Data.DataTable HodnotyPreTlac, string mod, string callaza_a_sCesta, string callaza_a_sParameter, int callaza_a_iCasovaSlucka, int callaza_a_iPocetPokusov, ArrayList callaza_a_sKodFiskalu, string[] callaza_a_sCashCard, string callaza_a_sHeaderFooter, ref Hashtable callaza_a_htHodnotyFM, Hashtable callaza_a_htSercisSarze, bool callaza_a_bJCD)
        {
            string sRetVrtlCas = "";
            string tmpCast = "";
            string tmpFinishToFile = "";
            // transfromuj parameter mod na escape Sekvenciu
            string escModSeq = VratEscSeqPreMod(mod);
            int nell = 0;

            try
            {
                CALLAZA_m_VymazOutSubory(callaza_a_sCesta, callaza_a_iCasovaSlucka);
                //Header
                sRetVrtlCas += callaza_a_sHeaderFooter;
            //escape sekvencia
            sRetVrtlCas += ((char)27) + ";" + escModSeq + '\r';
                //tlac
                foreach (System.Data.DataRow dr in HodnotyPreTlac.Rows)
                {
                    if (dr["jc"].ToString() == "0")
                        sRetVrtlCas += CALLAZA_m_VratTextRiadokPreFM(dr, ref nell, true);
                    else
                    {
                        //v datatable ww_t_Paragon1 urcuje tento stlpec ktory znak kodovania fiskalu sa ma pouzit
                        //tu su znaky - L,D,SS,MI,ZL
                        string callaza_a_sDanoveHnutie = callaza_a_sKodFiskalu[nell].ToString();
                        if (callaza_a_sDanoveHnutie == "LL") callaza_a_sDanoveHnutie = "L";
                        //Storno vklad nema priradeny kod fiskalizacie tj. doplnil som kod krokodil tj. retazec LL!
                        escModSeq = ((char)27) + ";" + callaza_a_sDanoveHnutie;

                        tmpCast = CALLAZA_m_VratRiadokPreFM(CALLAZA_Mng_FM.SadzbyDPH, dr, true, callaza_a_bJCD);
                        escModSeq += tmpCast + '\r';
                        sRetVrtlCas += escModSeq;
                        nell += 1;
                    }
                    if (dr["ln"].ToString().IndexOf("R1") > -1)
                    {
                        sRetVrtlCas += CALLAZA_m_VratFreeTextPreFM(dr["ft"].ToString(), true);
                        tmpCast = dr["ln"].ToString().Replace("R1", "");
                        if (callaza_a_htSercisSarze.ContainsKey(tmpCast)) sRetVrtlCas += CALLAZA_m_VratSercisSarzePreFM(callaza_a_htSercisSarze[tmpCast].ToString(), true);
                    }
                }
                sRetVrtlCas += "\x001B;K;" + callaza_a_sCashCard[0] + ";" + callaza_a_sCashCard[1] + ";0;" + callaza_a_sCashCard[2] + '\r';
                sRetVrtlCas += CALLAZA_m_NaplnKlucePreCitanieFM(callaza_a_htHodnotyFM);
                tmpFinishToFile = this.CALLAZA_m_OdstranESCPridajLF(sRetVrtlCas);
                this.CALLAZA_m_SpracujPrikazFM_TS(ref callaza_a_htHodnotyFM, tmpFinishToFile, callaza_a_sParameter, callaza_a_sCesta, callaza_a_iCasovaSlucka, callaza_a_iPocetPokusov);
            }
            catch (Exception ex)
            {
                throw ex;
            }
                
        }
        #endregion

        #region public void TlacPoslednyParagonFM_TS(string callaza_a_sCesta, string callaza_a_sParameter, int callaza_a_iTimerLoop)
        /// <summary>
        /// Writes a file holding just 'C', with no line end, and waits for OK or an error line in
        /// the answer. callaza_a_iTimerLoop is the sleep per round in milliseconds.
        /// </summary>
        public void TlacPoslednyParagonFM_TS(string callaza_a_sCesta, string callaza_a_sParameter, int callaza_a_iTimerLoop)
        {
            try
            {
                CALLAZA_m_VymazOutSubory(callaza_a_sCesta, callaza_a_iTimerLoop);
                string outputKomunikacie = ExportujEscSekvenciuDoSuboru_TS("C", callaza_a_sCesta, callaza_a_sParameter);
                this.VyhodnotenieChybVOUTSubore_TS(outputKomunikacie, callaza_a_iTimerLoop);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        #endregion

        #region public void TlacUzavierkaFM_TS(string callaza_a_sParameter, ref Hashtable callaza_a_htHodnotyPred, ref Hashtable callaza_a_htHodnotyPo, string callaza_a_sRetU1U9, string callaza_a_sCesta, int callaza_a_iCasovaSlucka, int callaza_a_iPocetPokusov)
        /// <summary>
        /// callaza_a_sParameter is both the command and part of the .IN file name, as in
        /// TlacUzavierkaFM.
        /// </summary>
        public void TlacUzavierkaFM_TS(string callaza_a_sParameter, ref Hashtable callaza_a_htHodnotyPred, ref Hashtable callaza_a_htHodnotyPo, string callaza_a_sRetU1U9, string callaza_a_sCesta, int callaza_a_iCasovaSlucka, int callaza_a_iPocetPokusov)
        {
            string retval = ((char)27) + ";" + callaza_a_sParameter + '\r';
            string tmpEscToVyhr = "";
            string tmpEscToSubor = "";

            try
            {
                // The file carries the "before" queries, the prefix, the command itself and the
                // "after" queries, in that order. This order lets CALLAZA_m_SpracujPrikazFM2_TS
                // fill both tables from one answer.
                CALLAZA_m_VymazOutSubory(callaza_a_sCesta, callaza_a_iCasovaSlucka);
                tmpEscToVyhr += CALLAZA_m_NaplnKlucePreCitanieFM(callaza_a_htHodnotyPred);
                tmpEscToVyhr += callaza_a_sRetU1U9;
                tmpEscToVyhr += retval;
                tmpEscToVyhr += CALLAZA_m_NaplnKlucePreCitanieFM(callaza_a_htHodnotyPo);
                tmpEscToSubor = CALLAZA_m_OdstranESCPridajLF(tmpEscToVyhr);
                this.CALLAZA_m_SpracujPrikazFM2_TS(ref callaza_a_htHodnotyPred, ref callaza_a_htHodnotyPo, tmpEscToSubor, callaza_a_sParameter, callaza_a_sCesta, callaza_a_iCasovaSlucka, callaza_a_iPocetPokusov);
            }
            catch (Exception exc)
            {
                throw exc;
            }
        }
        #endregion

        #region public void NacitajHodnotyZapisaneNaFM_TS(ref Hashtable Hodnoty, string callaza_a_sCesta, string callaza_a_sParameter, int callaza_a_iCasovaSlucka)
        /// <summary>
        /// Unlike most other _TS methods, this one does not clear old .out files first, and it
        /// writes no .zal copy, because the Group writer has none. callaza_a_iCasovaSlucka is the
        /// wait between the polls of EasyPosReads_TS.
        /// </summary>
        public void NacitajHodnotyZapisaneNaFM_TS(ref Hashtable Hodnoty, string callaza_a_sCesta, string callaza_a_sParameter, int callaza_a_iCasovaSlucka)
        {
            string tmpEscToSubor = "";
            try
            {
            Hashtable newHodnoty = new Hashtable();
                
            foreach (string key in Hodnoty.Keys)
            {
                // Written directly in file form, so there is no ESC to strip and no lone CR to
                // widen. Each key gives one 'IV;key' CRLF line.
                tmpEscToSubor = tmpEscToSubor + "IV;" + key + "\r\n";
            }
                // The Group name has no '_' after the tag: it is TS-, the tag, then the date and
                // time digits, then .IN.
                string output = this.ExportujEscSekvenciuDoSuboruGroup_TS(tmpEscToSubor, callaza_a_sCesta, callaza_a_sParameter);
                // The caller's table is replaced by the values of the answer's first complete
                // read.
                Hodnoty = this.EasyPosReads_TS(output, callaza_a_iCasovaSlucka);
            }
            catch (Exception exc)
            {
                throw exc;
            }
        }
        #endregion

        #region public string ExportujEscSekvenciuDoSuboru_TS(string Sekvencia, string AdresarPreUlozenie, string PrefixNazvuOutSuboru)
        /// <summary>
        /// Writes the command as TS-, the tag, '_', a six-digit date with a two-digit year, a
        /// six-digit time and .IN. The code page is always 852, since kodovanie is fixed. When
        /// ExportujEsc is set, the command is also copied to a .zal file. The method returns the
        /// path of the expected answer, the same name with .out; callers poll it with
        /// VyhodnotenieChybVOUTSubore_TS.
        /// </summary>
        public string ExportujEscSekvenciuDoSuboru_TS(string Sekvencia, string AdresarPreUlozenie, string callaza_a_sParameter)
        {
            string output = "";
            string kodovanie = "852";
            try
            {
                System.Text.Encoding callaza_se_EncodingToUse = null;
                switch (kodovanie)
                {
                    case "852":
                        callaza_se_EncodingToUse = System.Text.Encoding.GetEncoding(852); //cp852
                        break;
                    default:
                        callaza_se_EncodingToUse = System.Text.Encoding.Default; //ANSI
                        break;
                }
                // uloz do suboru na ceste Parameter._P_FiskalSekv
                output = AdresarPreUlozenie + "\\TS-" + callaza_a_sParameter + "_" + CALLAZA_m_GetCurrentYYYYMMDD(false) + CALLAZA_m_GetCurrentHHMMSS() + ".IN";
                // Overwrites any file of the same name. A failure here propagates to the caller,
                // so no answer path is returned.
                System.IO.StreamWriter sw = new System.IO.StreamWriter(output, false, callaza_se_EncodingToUse);
                try
                {
                    sw.Write(Sekvencia);
                    sw.Flush();
                    sw.Close();
                }
                finally
                {
                    if (sw != null) sw.Dispose();
                }
                // The copy keeps the TS- name, which tells it apart from the NTS- copies of the
                // direct path. Any failure in this block is swallowed and does not stop the
                // command.
                if (CALLAZA_Mng_FM.ExportujEsc)
                {
                    try
                    {
                        // zaznam-y kazdej akcie uloz do adresara zad. pri exporte  zaznamov pasky
                        string cestaKSubZal = output.Replace(".IN", ".zal");
                        // Replace changes every occurrence of the folder text in the path, so the
                        // copy lands in CestaKSuboru under the same file name.
                        cestaKSubZal = cestaKSubZal.Replace(AdresarPreUlozenie, CALLAZA_Mng_FM.CestaKSuboru);
                        sw = new System.IO.StreamWriter(cestaKSubZal, false, callaza_se_EncodingToUse);
                        try
                        {
                            sw.Write(Sekvencia);
                            sw.Flush();
                            sw.Close();
                        }
                        finally
                        {
                            if (sw != null) sw.Dispose();
                        }
                    }
                    catch {/*ignored*/}
                }

                //teraz zisti ci bol spravne vytvoreny output;
                output = output.Replace(".IN", ".out");
                // The eleven checks follow each other with no pause. The .out path is returned
                // whether or not the file was found, so the result never says whether an answer
                // exists.
                for (int i = 0; i <= 10; ++i)
                {
                    try
                    {
                        if (System.IO.File.Exists(output))
                        {
                            return output;
                        }
                    }
                    catch {/*finally*/}
                }
            }
            catch (Exception exc)
            {
                throw exc;
            }
            return output;
        }
        #endregion

        #region public string ExportujEscSekvenciuDoSuboruGroup_TS(string Sekvencia, string AdresarPreUlozenie, string PrefixNazvuOutSuboru)
        /// <summary>
        /// Works like ExportujEscSekvenciuDoSuboru_TS, except that it writes no .zal copy and puts
        /// no '_' between the tag and the timestamp.
        /// </summary>
        public string ExportujEscSekvenciuDoSuboruGroup_TS(string Sekvencia, string AdresarPreUlozenie, string callaza_a_sParameter)
        {
            string output = "";
            string kodovanie = "852";
            try
            {
                System.Text.Encoding callaza_se_EncodingToUse = null;
                switch (kodovanie)
                {
                    case "852":
                        callaza_se_EncodingToUse = System.Text.Encoding.GetEncoding(852); //cp852
                        break;
                    default:
                        callaza_se_EncodingToUse = System.Text.Encoding.Default; //ANSI
                        break;
                }
                // uloz do suboru na ceste Parameter._P_FiskalSekv
                output = AdresarPreUlozenie + "\\TS-" + callaza_a_sParameter + CALLAZA_m_GetCurrentYYYYMMDD(false) + CALLAZA_m_GetCurrentHHMMSS() + ".IN";
                // Code page 852 is always used, so keys outside ASCII would be stored as their
                // cp852 bytes.
                System.IO.StreamWriter sw = new System.IO.StreamWriter(output, false, callaza_se_EncodingToUse);
                try
                {
                    sw.Write(Sekvencia);
                    sw.Flush();
                    sw.Close();
                }
                finally
                {
                    if (sw != null) sw.Dispose();
                }

                //teraz zisti ci bol spravne vytvoreny output;
                output = output.Replace(".IN", ".out");
                // As in ExportujEscSekvenciuDoSuboru_TS, this loop does not wait; the returned
                // path is the same either way.
                for (int i = 0; i <= 10; ++i)
                {
                    try
                    {
                        if (System.IO.File.Exists(output))
                        {
                            return output;
                        }
                    }
                    catch {/*finally*/}
                }
            }
            catch (Exception exc)
            {
                throw exc;
            }
            return output;
        }
        #endregion

        #region public void VyhodnotenieChybVOUTSubore_TS(string callaza_a_sFileOutput, int callaza_a_iTimerLoop)
        /// <summary>
        /// Reads the answer file line by line. A line containing 'OK' marks success; otherwise a
        /// line containing a capital 'E' is taken as an error, and its text becomes the exception
        /// message. A line holding both counts as OK, and an error line after an OK line still
        /// throws. Values in the answer are not read.
        /// </summary>
        public void VyhodnotenieChybVOUTSubore_TS(string callaza_a_sFileOutput, int callaza_a_iTimerLoop)
        {
            StreamReader sr = null;
            try
            {
                string value = "";
                // The method waits up to 11 rounds. A round sleeps callaza_a_iTimerLoop
                // milliseconds when the file is missing or has no OK yet. An answer without OK
                // after the last round is an error.
                for (int i = 0; i <= 10; ++i)
                {
                    try
                    {
                        if (System.IO.File.Exists(callaza_a_sFileOutput))
                        {
                            try
                            {
                                sr = new System.IO.StreamReader(callaza_a_sFileOutput);
                                string line;
                                while ((line = sr.ReadLine()) != null)
                                {
                                    // 'E' means any capital E in the line, not a particular code,
                                    // so the test for OK must come first.
                                    if (line.IndexOf("OK") > -1) value = "OK";
                                    else if (line.IndexOf("E") > -1)
                                    {
                                        value = line;
                                        throw new System.Exception(value);
                                    }
                                }
                                // Once OK has been read, no further polling is needed.
                                if (value == "OK") break;
                                System.Threading.Thread.Sleep(callaza_a_iTimerLoop);
                            }
                            catch
                            {
                                // The error thrown above is caught here and thrown again with the
                                // same text, and the outer catch does the same, so the line
                                // reaches the caller as the message. A read failure, such as a
                                // file still locked, leaves value empty. It is then swallowed, and
                                // the next round starts without a sleep.
                                if (value.IndexOf("E") > -1)
                                {
                                    throw new System.Exception(value);
                                }
                                sr = null;
                            }
                            finally
                            {
                                if (sr != null) sr.Close();
                                sr = null;
                            }
                        }
                        else
                            System.Threading.Thread.Sleep(callaza_a_iTimerLoop);
                    }
                    catch
                    {
                        if (value.IndexOf("E") > -1)
                        {
                            throw new System.Exception(value);
                        }
                    }
                }
                // Also reached after 11 rounds when the file never appeared, or when the file
                // holds neither OK nor an error line.
                if (value != "OK") throw new System.Exception("Komunikácia s FM - skúste zvýšiť Počet pokusov opakovania alebo Povolený čas odozvy v nastaveniach pokladne");
            }
            catch (Exception exc)
            {
                if (sr != null) sr.Close();
                sr = null;
                throw exc;
            }
        }
        #endregion

        #region public Hashtable EasyPosReads_TS(string callaza_a_sCesta, int callaza_a_iCasovaSlucka)
        /// <summary>
        /// Parses each line containing '=' as key=value, taking the part after the first ';'. For
        /// example, 'IV;10=2000' gives key '10' and value '20'. The '=' test comes first, so such a
        /// line counts as a value even if it also contains OK or E. Reading goes on past the OK
        /// line, so a later error line still throws.
        /// </summary>
        public Hashtable EasyPosReads_TS(string callaza_a_sCesta, int callaza_a_iCasovaSlucka)
        {
            Hashtable hashRetHodnoty = new Hashtable();
            StreamReader sr = null;
            try
            {
                string value = "";
                // Polls up to 21 times. On a read error it goes straight to the next attempt. When
                // the file is missing or has no OK yet it sleeps callaza_a_iCasovaSlucka
                // milliseconds first.
                for (int i = 0; i <= 20; i++)
                {
                    try
                    {
                        if (System.IO.File.Exists(callaza_a_sCesta))
                        {
                            try
                            {
                                sr = new System.IO.StreamReader(callaza_a_sCesta);
                                // Each attempt reads the answer afresh.
                                hashRetHodnoty.Clear();
                                string line;
                                while ((line = sr.ReadLine()) != null)
                                {
                                    if (line.IndexOf("=") > -1)
                                    {
                                        string[] arr = line.Split(';');
                                        // A line with '=' but no ';' has no arr[1]. The resulting
                                        // exception is caught below, and the next attempt follows
                                        // at once. Text after a second '=' is dropped, so
                                        // 'IV;a=b=c' gives 'b'.
                                        string[] arrTmp = arr[1].Split('=');
                                        string key = arrTmp[0].Trim();
                                        string tmpValue = arrTmp[1].Trim();

                                        // Pri vypocte DPH daj pozor na cislo
                                        if (GetValue.kDPH1 == key || GetValue.kDPH2 == key || GetValue.kDPH3 == key || GetValue.kDPH4 == key)
                                        {
                                            // A rate that does not parse throws. The catch below
                                            // starts the next attempt without waiting, so a
                                            // lasting bad value uses up the polls and ends in the
                                            // timeout message.
                                            decimal d = decimal.Parse(tmpValue);
                                            d = d / 100;
                                            tmpValue = d.ToString();
                                        }
                                        // If a key repeats in the answer, Add throws and the
                                        // attempt is retried.
                                        hashRetHodnoty.Add(key, tmpValue);
                                    }
                                    else if (line.IndexOf("OK") > -1) value = "OK";
                                    else if (line.IndexOf("E") > -1)
                                    {
                                        value = line;
                                        throw new System.Exception(value);
                                    }
                                } 
                                // The first read up to the answer's OK ends the call. No check is
                                // made against the number of keys requested.
                                if (value == "OK") return hashRetHodnoty;
                                System.Threading.Thread.Sleep(callaza_a_iCasovaSlucka);
                            }
                            catch (Exception)
                            {
                                // Rethrows only when value already holds an error line. Other
                                // failures, such as a locked file or a repeated key, lead to the
                                // next attempt.
                                if (value.IndexOf("E") > -1)
                                {
                                    throw new System.Exception(value);
                                }
                                sr = null;
                            }
                            finally
                            {
                                if (sr != null) sr.Close();
                                sr = null;
                            }
                        }
                        else
                            System.Threading.Thread.Sleep(callaza_a_iCasovaSlucka);
                    }
                    catch
                    {
                        if (value.IndexOf("E") > -1)
                        {
                            throw new System.Exception(value);
                        }
                    }
                }
                // Reached only if the file was never read up to its OK.
                throw new System.Exception("Komunikácia s FM - skúste zvýšiť Počet pokusov opakovania alebo Povolený čas odozvy v nastaveniach pokladne");
            }
            catch (Exception exc)
            {
                throw exc;
            }
            finally
            {
                if (sr != null) sr.Close();
                sr = null;
            }
        }
        #endregion

        #region public Hashtable CALLAZA_m_GetFMInfo(string callaza_a_sPathToEasyTXT)
        /// <summary>
        /// Splits a text file into three sections by marker lines containing -PORT-, -HLAVICKA- or
        /// -PATICKA- anywhere in the line. The lines after a marker, up to the next marker, are
        /// added to that section with CRLF appended; the marker line itself is not kept. Lines
        /// before the first marker are dropped, and a repeated marker adds to the section it names.
        /// </summary>
        public Hashtable CALLAZA_m_GetFMInfo(string callaza_a_sPathToEasyTXT)
        {
            try
            {
                StreamReader srApiset;
                Hashtable callaza_ht_parsedInfo = new Hashtable();
                StringReader readEasyInfo = new StringReader(callaza_a_sPathToEasyTXT);
                string tmpPomLine;
                string tmpPomText = "";

                string Port = "";
                string Hlavicka = "";
                string Patnicka = "";
                // A missing file is not an error: the three keys are still added, each with an
                // empty string.
                if (System.IO.File.Exists(callaza_a_sPathToEasyTXT))
                {
                    srApiset = new StreamReader(callaza_a_sPathToEasyTXT);
                    while ((tmpPomLine = srApiset.ReadLine()) != null)
                    {
                        if (tmpPomLine.IndexOf("-PORT-") != -1)
                        {
                            tmpPomText = "PORT";
                        }
                        else if (tmpPomLine.IndexOf("-HLAVICKA-") != -1)
                        {
                            tmpPomText = "HLAVICKA";
                        }
                        else if (tmpPomLine.IndexOf("-PATICKA-") != -1)
                        {
                            tmpPomText = "PATICKA";
                        }
                        else
                        {
                            // tmpPomText keeps the last marker seen, so sections may appear in any
                            // order in the file.
                            if (tmpPomText == "PORT") Port = Port + tmpPomLine + "\r\n";
                            else if (tmpPomText == "HLAVICKA") Hlavicka = Hlavicka + tmpPomLine + "\r\n";
                            else if (tmpPomText == "PATICKA") Patnicka = Patnicka + tmpPomLine + "\r\n";
                        }
                    }
                    srApiset.Close();
                }
                // Add is always called with the same three keys on a new table, so it cannot meet
                // a duplicate.
                callaza_ht_parsedInfo.Add("PORT", Port);
                callaza_ht_parsedInfo.Add("HLAVICKA", Hlavicka);
                callaza_ht_parsedInfo.Add("PATICKA", Patnicka);
                return callaza_ht_parsedInfo;
            }
            catch (Exception exc)
            {
                throw exc;
            }
        }
        #endregion

        #region public void CALLAZA_m_VymazOutSubory(string callaza_a_sPathToDirectory, int callaza_a_iCasovaSlucka)
        /// <summary>
        /// Deletes the .out files in the folder itself; GetFiles without a search option does not
        /// enter subfolders. Every error, from a missing folder to a locked file, is ignored. A
        /// file that could not be deleted stays, and the call still returns normally.
        /// </summary>
        public void CALLAZA_m_VymazOutSubory(string callaza_a_sPathToDirectory, int callaza_a_iCasovaSlucka)
        {
            try
            {
                // Only the .out answers are removed. .IN and .zal files in the folder are left
                // alone.
                string[] tmpList = System.IO.Directory.GetFiles(callaza_a_sPathToDirectory, "*.out");
                foreach (string tmpFile in tmpList)
                {
                    try
                    {
                        System.IO.File.Delete(tmpFile);
                    }
                    catch {/*ignored*/}
                }
            }
            catch {/*ignored*/}
        }
        #endregion

        #region private string CALLAZA_m_GetCurrentHHMMSS()
        /// <summary>
        /// Uses the 24-hour clock with each part padded to two digits, so 9:05:07 gives '090507'.
        /// Together with the date part it makes file names unique to the second.
        /// </summary>
        private string CALLAZA_m_GetCurrentHHMMSS()
        {
            string ret = "";
            try
            {
                DateTime dt = DateTime.Now;

                int h = dt.Hour;
                int m = dt.Minute;
                int s = dt.Second;

                string HH = (h < 10) ? "0" + h.ToString() : h.ToString();
                string MM = (m < 10) ? "0" + m.ToString() : m.ToString();
                string SS = (s < 10) ? "0" + s.ToString() : s.ToString();

                ret = HH + MM + SS;
            }
            catch (Exception exc)
            {
                throw exc;
            }
            return ret;
        }
        #endregion

        #region private string CALLAZA_m_GetCurrentYYYYMMDD(bool callaza_a_bYear4)
        /// <summary>
        /// Month and day are padded to two digits, so the third month gives '03'.
        /// </summary>
        private string CALLAZA_m_GetCurrentYYYYMMDD(bool callaza_a_bYear4)
        {
            string ret = "";
            try
            {
                DateTime dt = DateTime.Now;

                int y = dt.Year;
                int m = dt.Month;
                int d = dt.Day;

                string yyyy = y.ToString();
                string MM = (m < 10) ? "0" + m.ToString() : m.ToString();
                string dd = (d < 10) ? "0" + d.ToString() : d.ToString();

                // With false, the year keeps only its last two digits, giving a six-character
                // string. Every caller in this class passes false.
                if (!callaza_a_bYear4) yyyy = yyyy.Substring(2, 2);

                ret = yyyy + MM + dd;
            }
            catch (Exception exc)
            {
                throw exc;
            }
            return ret;
        }
        #endregion

        #region private string CALLAZA_m_OdstranESCPridajLF(string callaza_a_sRetIn)
        /// <summary>
        /// Example: ESC ';IV;10' CR becomes 'IV;10' CRLF. Every ESC ';' pair is removed wherever it
        /// stands; an ESC not followed by ';' stays.
        /// </summary>
        private string CALLAZA_m_OdstranESCPridajLF(string callaza_a_sRetIn)
        {
            string callaza_a_sRetIn1 = callaza_a_sRetIn;
            //pri zapise do suboru potrebujem odstranit ESC ";" sekvenciu , a kedze  ENTER je \r tak 
            // v subore to bude na samostatnom riadku a nie ako v pripade ulozenia do povodneho Eposu- tam sa ulozi ESC sekvencia do
            // jedneho zaznamu, preto je potrebne pridat LF
            callaza_a_sRetIn1 = callaza_a_sRetIn1.Replace("\x001B;", "");
        // Every CR gains an LF, so text that already held CRLF, such as a header, ends up with CR
        // CR LF.
        callaza_a_sRetIn1 = callaza_a_sRetIn1.Replace("\r", "\r\n");
        return callaza_a_sRetIn1;
        }
            #endregion

        #region private string CALLAZA_m_VratKodDPHzFM(Hashtable callaza_a_htKodyDPHzFM, string callaza_a_sSadzbaDPH, bool callaza_a_bJCD)
        /// <summary>
        /// Slots are tried in key order 10 to 13, and the first equal rate wins; rates are compared
        /// as decimals parsed in the current culture. A missing slot key makes ToString fail on
        /// null, so the table must contain all four keys, while an empty slot is skipped. Example:
        /// rate '20' with slot 10 = '10' and slot 11 = '20' gives 'C', or 'E' with JCD.
        /// </summary>
        private string CALLAZA_m_VratKodDPHzFM(Hashtable callaza_a_htKodyDPHzFM, string callaza_a_sSadzbaDPH, bool callaza_a_bJCD)
        {
            try
            {
                decimal dDph = decimal.Parse(callaza_a_sSadzbaDPH);
                // '0' and '0.00' both give 'A' before any slot is read, so a zero rate needs no
                // slot in the table.
                if (dDph == 0) return "A";
                // The rate slots map to letter pairs: 10 → B/D, 11 → C/E, 12 → F/H, 13 → G/I. The
                // second letter of each pair is used when callaza_a_bJCD is set. Zero is always A,
                // and a rate that matches no slot throws with the rate in the message.
                if (callaza_a_htKodyDPHzFM[GetValue.kDPH1].ToString() != "" && decimal.Parse(callaza_a_htKodyDPHzFM[GetValue.kDPH1].ToString()) == dDph) return (callaza_a_bJCD)?"D":"B";
                if (callaza_a_htKodyDPHzFM[GetValue.kDPH2].ToString() != "" && decimal.Parse(callaza_a_htKodyDPHzFM[GetValue.kDPH2].ToString()) == dDph) return (callaza_a_bJCD)?"E":"C";
                if (callaza_a_htKodyDPHzFM[GetValue.kDPH3].ToString() != "" && decimal.Parse(callaza_a_htKodyDPHzFM[GetValue.kDPH3].ToString()) == dDph) return (callaza_a_bJCD)?"H":"F";
                if (callaza_a_htKodyDPHzFM[GetValue.kDPH4].ToString() != "" && decimal.Parse(callaza_a_htKodyDPHzFM[GetValue.kDPH4].ToString()) == dDph) return (callaza_a_bJCD)?"I":"G";
                throw new Exception("Sadzbe DPH" + callaza_a_sSadzbaDPH + "% nezodpovedá žiadny kód vo FM!");
            }
            catch (Exception exc)
            {
                throw exc;
            }
        }
        #endregion

        #region private string CALLAZA_m_VratRiadokPreFM(Hashtable callaza_a_htKodyDPHzFM, System.Data.DataRow callaza_a_drRiadok, bool callaza_a_bVystupDoSuboru, bool callaza_a_bJCD)
        /// <summary>
        /// Fields follow the column order of the table, not a fixed order. Each of sdph, pk, jc and
        /// text adds ';' and its value, with sdph replaced by its rate letter; other columns are
        /// ignored. Example: columns text, pk, jc, sdph holding 'X', '2', '1.20', '20' give
        /// ';X;2;1.20;B' when 20 sits in slot 10.
        /// </summary>
        private string CALLAZA_m_VratRiadokPreFM(Hashtable callaza_a_htKodyDPHzFM, System.Data.DataRow callaza_a_drRiadok, bool callaza_a_bVystupDoSuboru, bool callaza_a_bJCD)
        {
            string tmpCast = "";
            // A table missing sdph gives a line with no rate letter. Nothing here checks that all
            // four columns exist.
            foreach (System.Data.DataColumn dc in callaza_a_drRiadok.Table.Columns)
            {
                switch (dc.ColumnName)
                {
                    case "sdph":
                        tmpCast = tmpCast + ";" + CALLAZA_m_VratKodDPHzFM(callaza_a_htKodyDPHzFM, callaza_a_drRiadok[dc].ToString(), callaza_a_bJCD);
                        break;
                    case "pk":
                    case "jc":
                    case "text":
                        tmpCast = tmpCast + ";" + callaza_a_drRiadok[dc].ToString();
                        break;
                }
            }
        // With callaza_a_bVystupDoSuboru false (the direct callers) the line is encoded for
        // direct sending; the _TS callers pass true and leave the encoding to the file writer.
        tmpCast = this.PrekodujRetazec(tmpCast, CALLAZA_Mng_FM.KodovanieBlocku, callaza_a_bVystupDoSuboru);
        return tmpCast;
        }
            #endregion

        #region private string CALLAZA_m_VratTextRiadokPreFM(System.Data.DataRow callaza_a_drTemp, ref int callaza_a_iRiadok, bool callaza_a_bVystupDoSuboru)
        /// <summary>
        /// Produces two T lines: the text column, then pk rounded to two decimals and right-aligned
        /// in 9 characters. So '3' becomes '3.00' and then '     3.00', and '-12.345' becomes
        /// '-12.35' and then '   -12.35'. The increment keeps the caller's row counter in step with
        /// row positions.
        /// </summary>
        private string CALLAZA_m_VratTextRiadokPreFM(System.Data.DataRow callaza_a_drTemp, ref int callaza_a_iRiadok, bool callaza_a_bVystupDoSuboru)
        {
            string tmpCast = "";
            int callaza_a_iRound = 2;
            int callaza_a_iLenFormat = 9;

            tmpCast += ((char)27) + ";T;";
            tmpCast += callaza_a_drTemp["text"].ToString();
            tmpCast += '\r';
            tmpCast += ((char)27) + ";T;";
            // An empty pk counts as 0 and prints as '     0.00'. A non-numeric pk throws out of
            // the receipt method.
            tmpCast += this.CALLAZA_m_AdjustNumericString(callaza_a_drTemp["pk"].ToString(), callaza_a_iRound).PadLeft(callaza_a_iLenFormat);
            tmpCast += '\r';
            callaza_a_iRiadok = callaza_a_iRiadok + 1;

            // Encoded as the item lines are (CALLAZA_m_VratRiadokPreFM).
            return this.PrekodujRetazec(tmpCast, CALLAZA_Mng_FM.KodovanieBlocku, callaza_a_bVystupDoSuboru);
        }
        #endregion

        #region private string CALLAZA_m_VratSercisSarzePreFM(string callaza_a_sText, bool callaza_a_bVystupDoSuboru)
        /// <summary>
        /// Each entry is one CRLF-terminated line in the form 'type|second|third'; a final piece
        /// without CRLF is dropped. Example: 'SN|123|' CRLF gives the T line 'SC:123', and
        /// 'X|B7|1.5' CRLF gives 'B7' with 30 spaces followed by '  1.50'. A line with fewer than
        /// two '|' throws, and the catch then drops every line, leaving ''.
        /// </summary>
        private string CALLAZA_m_VratSercisSarzePreFM(string callaza_a_sText, bool callaza_a_bVystupDoSuboru)
        {
            string callaza_a_sSplitChar = "\r\n";
            string callaza_a_opText = callaza_a_sText;

            string tmpStr = "";
            int pos;
            int tmpIndex;
            System.Collections.ArrayList arrTemp = new ArrayList();
            
            string ret = "";
            int callaza_a_iRound = 2;
            int callaza_a_iLenFormat = 6;

            try
            {
                while (callaza_a_opText != "")
                {
                    // Cuts at the first CRLF. A lone CR or LF does not split entries.
                    pos = callaza_a_opText.IndexOf(callaza_a_sSplitChar);
                    if (pos > -1)
                    {
                        arrTemp.Clear();
                        tmpStr = callaza_a_opText.Substring(0, pos);
                        tmpIndex = tmpStr.IndexOf("|");
                        arrTemp.Add(tmpStr.Substring(0, tmpIndex));
                        tmpStr = tmpStr.Substring(tmpIndex + 1);
                        tmpIndex = tmpStr.IndexOf("|");
                        arrTemp.Add(tmpStr.Substring(0, tmpIndex));
                        tmpStr = tmpStr.Substring(tmpIndex + 1);
                        arrTemp.Add(tmpStr);
                        // Only the exact, case-sensitive type 'SN' takes this branch. The third
                        // field is ignored here but must still follow a second '|'.
                        if (arrTemp[0].ToString() == "SN")
                        {
                            if (CALLAZA_Mng_FM.TlacSercis)
                            {
                                ret += "\x001B;T;";
                                ret = ret + "SC:" + arrTemp[1].ToString();
                                ret += '\r';
                            }
                        }
                        else
                        {
                            // Every other type is a batch line. Its third field is parsed only
                            // when TlacSarze is on, so a non-numeric third field empties the whole
                            // result only in that case.
                            if (CALLAZA_Mng_FM.TlacSarze)
                            {
                                ret += "\x001B;T;";
                                ret += (arrTemp[1].ToString()).PadRight(32);
                                ret += this.CALLAZA_m_AdjustNumericString(arrTemp[2].ToString(), callaza_a_iRound).PadLeft(callaza_a_iLenFormat);
                                ret += '\r';
                            }
                        }
                    
                        // Moves past the CRLF. When the split point is at the very end of the
                        // text, the loop ends.
                        if (callaza_a_opText.Length > pos + callaza_a_sSplitChar.Length) callaza_a_opText = callaza_a_opText.Substring(pos + callaza_a_sSplitChar.Length);
                        else callaza_a_opText = "";
                    }
                    else
                        callaza_a_opText = "";
                }
            }
            catch
            {
                // Any failure discards the lines already built, so either all entries print or
                // none do.
                ret = "";
            }
            return this.PrekodujRetazec(ret, CALLAZA_Mng_FM.KodovanieBlocku, callaza_a_bVystupDoSuboru);
        }
        #endregion

        #region private string CALLAZA_m_VratFreeTextPreFM(string callaza_a_sFreeText, bool callaza_a_bVystupDoSuboru)
        /// <summary>
        /// Cuts the text into 38-character pieces, each sent as its own T line, and pads the last
        /// piece with spaces to 38. Example: 80 characters give 38 + 38 + 4, the last padded to 38,
        /// so three lines. The cuts fall at fixed positions, mid-word if need be. Returns '' when
        /// TlacFreeText is off or the text is empty.
        /// </summary>
        private string CALLAZA_m_VratFreeTextPreFM(string callaza_a_sFreeText, bool callaza_a_bVystupDoSuboru)
        {
            string ret = "";
            int len = 38;
            if (CALLAZA_Mng_FM.TlacFreeText && callaza_a_sFreeText != "")
            {
                string tmpText = callaza_a_sFreeText;
                while (tmpText.Length > 0)
                {
                    string tmpArr;
                    // A piece of exactly 38 characters takes the else branch and needs no padding.
                    if (tmpText.Length > len)
                    {
                        tmpArr = tmpText.Substring(0, len);
                        tmpText = tmpText.Substring(len);
                    }
                    else
                    {
                        tmpArr = tmpText.PadRight(len, ' ');
                        tmpText = "";
                    }

                    ret = ret + ((char)27) + ";T;" + tmpArr + '\r';
                }
            // Encoded as the item lines are (CALLAZA_m_VratRiadokPreFM).
            ret = this.PrekodujRetazec(ret, CALLAZA_Mng_FM.KodovanieBlocku, callaza_a_bVystupDoSuboru);
            }
            return ret;
        }
        #endregion

        #region private string CALLAZA_m_NaplnKlucePreCitanieFM(Hashtable callaza_a_htHodnotyFM)
        /// <summary>
        /// Makes one IV query per key, in the Hashtable's enumeration order, which need not match
        /// the order the keys were added. The answer readers in this class file values by key, so
        /// the order does not affect them. An empty table gives ''.
        /// </summary>
        private string CALLAZA_m_NaplnKlucePreCitanieFM(Hashtable callaza_a_htHodnotyFM)
        {
            string retStr = "";
            foreach (string key in callaza_a_htHodnotyFM.Keys)
                retStr = retStr + ((char)27) + ";IV;" + key + '\r';
            return retStr;
        }
        #endregion

        #region private void CALLAZA_m_SpracujPrikazFM_TS(ref Hashtable callaza_a_htHodnotyFM, string callaza_a_sRetdoSub, string callaza_a_sParam, string callaza_a_sCesta, int callaza_a_iCasovaSlucka, int callaza_a_iPocetPokusov)
        /// <summary>
        /// Writes the command file, always in code page 852, and copies it to a .zal file when
        /// ExportujEsc is set; then it polls the matching .out file. Lines holding '=' fill a fresh
        /// table, reading stops at the first line with OK, and a line with 'E' but no '=' ends the
        /// wait as an error. The caller's table is replaced only on OK with as many values as keys
        /// were asked.
        /// </summary>
        private void CALLAZA_m_SpracujPrikazFM_TS(ref Hashtable callaza_a_htHodnotyFM, string callaza_a_sRetdoSub, string callaza_a_sParam, string callaza_a_sCesta, int callaza_a_iCasovaSlucka, int callaza_a_iPocetPokusov)
        {
            string outputKomunikacie = "";
            string kodovanie = "852";
            Hashtable newHodnoty = new Hashtable();
            string outputFile = "";

            string sFileOutput = "";
            // Counted before anything is sent, so the check at the end compares against the number
            // of keys the caller asked for.
            int pocetElementovHashu = callaza_a_htHodnotyFM.Count;
            try
            {
                System.Text.Encoding callaza_se_EncodingToUse = null;
                switch (kodovanie)
                {
                    case "852":
                        callaza_se_EncodingToUse = System.Text.Encoding.GetEncoding(852); //cp852
                        break;
                    default:
                        callaza_se_EncodingToUse = System.Text.Encoding.Default; //ANSI
                        break;
                }
                // uloz do suboru na ceste Parameter._P_FiskalSekv
                outputFile = callaza_a_sCesta + "\\TS-" + callaza_a_sParam + "_" + CALLAZA_m_GetCurrentYYYYMMDD(false) + CALLAZA_m_GetCurrentHHMMSS() + ".IN";
                // Overwrites any file of the same name. The .out name below is derived from this
                // exact path.
                System.IO.StreamWriter sw = new System.IO.StreamWriter(outputFile, false, callaza_se_EncodingToUse);
                try
                {
                    sw.Write(callaza_a_sRetdoSub);
                    sw.Flush();
                    sw.Close();
                }
                finally
                {
                    if (sw != null) sw.Dispose();
                }
                // A failure while copying is swallowed, so the command still goes out without its
                // backup.
                if (CALLAZA_Mng_FM.ExportujEsc)
                {
                    try
                    {
                        // zaznam-y kazdej akcie uloz do adresara zad. pri exporte  zaznamov pasky
                        string cestaKSubZal = outputFile.Replace(".IN", ".zal");
                        cestaKSubZal = cestaKSubZal.Replace(callaza_a_sCesta, CALLAZA_Mng_FM.CestaKSuboru);
                        sw = new System.IO.StreamWriter(cestaKSubZal, false, callaza_se_EncodingToUse);
                        try
                        {
                            sw.Write(callaza_a_sRetdoSub);
                            sw.Flush();
                            sw.Close();
                        }
                        finally
                        {
                            if (sw != null) sw.Dispose();
                        }
                    }
                    catch {/*ignored*/}
                }
                // The answer must have the command file's name with .IN replaced by .out; this is
                // the only link between the two files.
                sFileOutput = outputFile.Replace(".IN", ".out");
                StreamReader sr = null;
                Boolean stojskalowhile = true;
                // Makes callaza_a_iPocetPokusov attempts at most. The wait per attempt is
                // callaza_a_iCasovaSlucka milliseconds when the file is missing or cannot be read
                // yet. Zero attempts means no wait, and the method then throws the timeout message
                // below.
                for (int i = 1; i <= callaza_a_iPocetPokusov; ++i)
                {
                    if (stojskalowhile == true)
                    {
                        try
                        {
                            if (System.IO.File.Exists(sFileOutput))
                            {
                                try
                                {
                                    sr = new System.IO.StreamReader(sFileOutput);
                                    // Each attempt reads the answer afresh.
                                    newHodnoty.Clear();
                                    string line;
                                    while ((line = sr.ReadLine()) != null)
                                    {
                                        // OK is tested before '=', so a line holding both ends the
                                        // reading and gives no value.
                                        if (line.IndexOf("OK") > -1)
                                        {
                                            stojskalowhile = false;
                                            outputKomunikacie = "OK";
                                            break;
                                        }
                                        if (line.IndexOf("=") > -1)
                                        {
                                            string[] arr = line.Split(';');
                                            string[] arrTmp = arr[1].Split('=');
                                            string key = arrTmp[0].Trim();
                                            string tmpValue = arrTmp[1].Trim();

                                            // Pri vypocte DPH daj pozor na cislo
                                            if (GetValue.kDPH1 == key || GetValue.kDPH2 == key || GetValue.kDPH3 == key || GetValue.kDPH4 == key)
                                            {
                                                decimal d = decimal.Parse(tmpValue);
                                                d = d / 100;
                                                tmpValue = d.ToString();
                                            }
                                            // A key listed twice in the answer makes Add throw,
                                            // and the attempt is retried. A repeated key therefore
                                            // uses up every attempt and ends in the timeout
                                            // message.
                                            newHodnoty.Add(key, tmpValue);
                                        }
                                        else if (line.IndexOf("E") > -1)
                                        {
                                            stojskalowhile = false;
                                            outputKomunikacie = line;
                                            break;
                                        }
                                    }
                                    // An answer not yet written up to its OK or error line is
                                    // read again after one interval.
                                    if (stojskalowhile) System.Threading.Thread.Sleep(callaza_a_iCasovaSlucka);
                                }
                                catch (Exception) // kazdu chybu podchytit 
                                {
                                    // Any read or parse problem waits one interval and starts the
                                    // next attempt.
                                    sr = null;
                                    // Unlike EasyPosReads_TS, a failed read waits one interval
                                    // before the next attempt.
                                    System.Threading.Thread.Sleep(callaza_a_iCasovaSlucka);
                                }
                                finally
                                {
                                    if (sr != null) sr.Close();
                                    sr = null;
                                }
                            }
                            else
                                System.Threading.Thread.Sleep(callaza_a_iCasovaSlucka);
                        }
                        catch
                        {
                            // Any exception that escapes the inner handler ends polling at once.
                            // For example, a negative callaza_a_iCasovaSlucka other than -1 makes
                            // Thread.Sleep throw. The outcome is then judged below from whatever
                            // was read.
                            break;
                        }
                    }
                    else
                    {
                        break;
                    }
                }
            }
            catch (Exception exc)
            {
                throw exc;
            }
            // Example: keys 10 and 11 are requested, and the answer 'IV;10=2000', 'IV;11=1000',
            // 'OK' gives 10 → '20' and 11 → '10'. That is two values for two keys, so the caller's
            // table is replaced.
            if (outputKomunikacie =="OK" && newHodnoty.Count == pocetElementovHashu)
            {
                callaza_a_htHodnotyFM = newHodnoty;
            }
            else
            {
                // The timeout text is used only when neither OK nor an error line was read.
                // Otherwise the text read from the answer becomes the message.
                if (outputKomunikacie == "") outputKomunikacie = "Komunikácia s FM - skúste zvýšiť Počet pokusov opakovania alebo Povolený čas odozvy v nastaveniach pokladne";
                throw new System.Exception(outputKomunikacie);
            }
        }
        #endregion

        #region private void CALLAZA_m_SpracujPrikazFM2_TS(ref Hashtable callaza_a_htHodnotyPred, ref Hashtable callaza_a_htHodnotyPo, string callaza_a_sRetdoSub, string callaza_a_sParam, string callaza_a_sCesta, int callaza_a_iCasovaSlucka, int callaza_a_iPocetPokusov)
        /// <summary>
        /// Like CALLAZA_m_SpracujPrikazFM_TS, but one answer fills two tables, the values before
        /// and after the command.
        /// </summary>
        private void CALLAZA_m_SpracujPrikazFM2_TS(ref Hashtable callaza_a_htHodnotyPred, ref Hashtable callaza_a_htHodnotyPo, string callaza_a_sRetdoSub, string callaza_a_sParam, string callaza_a_sCesta, int callaza_a_iCasovaSlucka, int callaza_a_iPocetPokusov)
        {
            // Writes the file, makes the .zal copy and polls in the same way as
            // CALLAZA_m_SpracujPrikazFM_TS; only the sorting of values into two tables differs.
            string outputKomunikacie = "";
            string kodovanie = "852";

            string outputFile = "";

            string sFileOutput = "";
            // Both counts are taken before sending. The final check compares the total values read
            // with their sum.
            int pocetElementovHashuPred = callaza_a_htHodnotyPred.Count;
            int pocetElementovHashuPo = callaza_a_htHodnotyPo.Count;
            Hashtable newHodnoty = new Hashtable();
            Hashtable newHodnotyPo = new Hashtable();
            try
            {
                System.Text.Encoding callaza_se_EncodingToUse = null;
                switch (kodovanie)
                {
                    case "852":
                        callaza_se_EncodingToUse = System.Text.Encoding.GetEncoding(852); //cp852
                        break;
                    default:
                        callaza_se_EncodingToUse = System.Text.Encoding.Default; //ANSI
                        break;
                }
                // uloz do suboru na ceste Parameter._P_FiskalSekv
                outputFile = callaza_a_sCesta + "\\TS-" + callaza_a_sParam + "_" + CALLAZA_m_GetCurrentYYYYMMDD(false) + CALLAZA_m_GetCurrentHHMMSS() + ".IN";
                System.IO.StreamWriter sw = new System.IO.StreamWriter(outputFile, false, callaza_se_EncodingToUse);
                try
                {
                    sw.Write(callaza_a_sRetdoSub);
                    sw.Flush();
                    sw.Close();
                }
                finally
                {
                    if (sw != null) sw.Dispose();
                }
                // export sekvencie do suboru v pripade parana, vladzkove vybery a vyplaty !
                if (CALLAZA_Mng_FM.ExportujEsc)
                {
                    try
                    {
                        // uloz do suboru na ceste Parameter._P_FiskalSekv
                        string cestaKSubZal = outputFile.Replace(".IN", ".zal");
                        cestaKSubZal = cestaKSubZal.Replace(callaza_a_sCesta, CALLAZA_Mng_FM.CestaKSuboru);
                        sw = new System.IO.StreamWriter(cestaKSubZal, false, callaza_se_EncodingToUse);
                        try
                        {
                            sw.Write(callaza_a_sRetdoSub);
                            sw.Flush();
                            sw.Close();
                        }
                        finally
                        {
                            if (sw != null) sw.Dispose();
                        }
                    }
                    catch {/*ignored*/}
                }

                // Same naming rule as in CALLAZA_m_SpracujPrikazFM_TS: the answer shares the
                // command file's name, with .IN replaced by .out.
                sFileOutput = outputFile.Replace(".IN", ".out");
                StreamReader sr = null;
                Boolean stojskalowhile = true;
                // Same attempt and wait rules as in CALLAZA_m_SpracujPrikazFM_TS.
                for (int i = 1; i <= callaza_a_iPocetPokusov; ++i)
                {
                    if (stojskalowhile == true)
                    {
                        try
                        {
                            if (System.IO.File.Exists(sFileOutput))
                            {
                                try
                                {
                                    // Both tables are cleared on each attempt, so a partly written
                                    // answer read earlier leaves no values behind.
                                    sr = new System.IO.StreamReader(sFileOutput);
                                    newHodnoty.Clear();
                                    newHodnotyPo.Clear();
                                    string line;
                                    while ((line = sr.ReadLine()) != null)
                                    {
                                        if (line.IndexOf("OK") > -1)
                                        {
                                            stojskalowhile = false;
                                            outputKomunikacie = "OK";
                                            break;
                                        }
                                        if (line.IndexOf("=") > -1)
                                        {
                                            string[] arr = line.Split(';');
                                            string[] arrTmp = arr[1].Split('=');
                                            string key = arrTmp[0].Trim();
                                            string tmpValue = arrTmp[1].Trim();

                                            // Pri vypocte DPH daj pozor na cislo
                                            if (GetValue.kDPH1 == key || GetValue.kDPH2 == key || GetValue.kDPH3 == key || GetValue.kDPH4 == key)
                                            {
                                                decimal d = decimal.Parse(tmpValue);
                                                d = d / 100;
                                                tmpValue = d.ToString();
                                            }
                                            // A key requested both before and after the command
                                            // appears twice in the answer, the before-value first;
                                            // its second value belongs to the "after" table.
                                            if (newHodnoty.ContainsKey(key)) newHodnotyPo[key] = tmpValue;
                                            else newHodnoty.Add(key, tmpValue);
                                        }
                                        else if (line.IndexOf("E") > -1)
                                        {
                                            stojskalowhile = false;
                                            outputKomunikacie = line;
                                            break;
                                        }
                                    }
                                    if (stojskalowhile) System.Threading.Thread.Sleep(callaza_a_iCasovaSlucka);
                                }
                                catch (Exception) // kazdu chybu podchytit 
                                {
                                    sr = null;
                                    System.Threading.Thread.Sleep(callaza_a_iCasovaSlucka);
                                }
                                finally
                                {
                                    if (sr != null) sr.Close();
                                    sr = null;
                                }
                            }
                            else
                                System.Threading.Thread.Sleep(callaza_a_iCasovaSlucka);
                        }
                        catch
                        {
                            break;
                        }
                    }
                    else
                    {
                        break;
                    }
                }
            }
            catch (Exception exc)
            {
                throw exc;
            }

            // Each value goes back to whichever table asked for its key, checking the "before"
            // table first; a key's second value goes to the "after" table. The counts are checked
            // first, so a short answer changes neither table.
            if (outputKomunikacie == "OK" && newHodnoty.Count + newHodnotyPo.Count == pocetElementovHashuPred + pocetElementovHashuPo)
            {
                // Example: with key 30 in both the before and the after table, answer lines
                // '30=100', '30=150' and 'OK' give newHodnoty {30: 100} and newHodnotyPo {30:
                // 150}. The count 2 equals 1 + 1. The first loop sets the before value to 100, and
                // the second sets the after value to 150.
                foreach (System.Collections.DictionaryEntry myItem in newHodnoty)
                {
                    Object tmpObject = myItem.Key;
                    if (callaza_a_htHodnotyPred.ContainsKey(tmpObject))
                        callaza_a_htHodnotyPred[tmpObject] = myItem.Value;
                    else if (callaza_a_htHodnotyPo.ContainsKey(tmpObject))
                        callaza_a_htHodnotyPo[tmpObject] = myItem.Value;
                }
                // Values kept as second occurrences always go to the after table, whether or not
                // that table asked for the key.
                foreach (System.Collections.DictionaryEntry myItem in newHodnotyPo)
                    callaza_a_htHodnotyPo[myItem.Key] = myItem.Value;
            }
            else
            {
                if (outputKomunikacie == "") outputKomunikacie = "Komunikácia s FM - skúste zvýšiť Počet pokusov opakovania alebo Povolený čas odozvy v nastaveniach pokladne";
                throw new System.Exception(outputKomunikacie);
            }
        }
        #endregion

        #region public string CALLAZA_m_AdjustNumericString(string callaza_a_sValue, int callaza_a_iLevel)
        /// <summary>
        /// Rounds to callaza_a_iLevel decimals, with ties going away from zero, and pads with zeros
        /// to exactly that many decimals. An empty string counts as 0.
        /// </summary>
        public string CALLAZA_m_AdjustNumericString(string callaza_a_sValue, int callaza_a_iLevel)
        {
            string vystup = "";
            decimal value = 0;
            decimal zaRound1 = 0;
            decimal zaRound5 = 0;
            try
            {
                // Parsed in the current culture, so '2,5' means two and a half only where the
                // comma is the decimal separator. The output below always uses '.'.
                value = decimal.Parse(callaza_a_sValue == "" ? "0" : callaza_a_sValue);

                // Math.Pow returns a double that is cast to decimal; for small levels such as 2,
                // the result is exactly 100.
                zaRound1 = (decimal)Math.Pow(10, callaza_a_iLevel);
                // Example at level 2: 2.345 × 100 = 234.5, which decimal Math.Round takes to the
                // even 234. The difference is exactly 0.5, so 234.5 + 0.5 is rounded to 235,
                // giving 2.35. For -2.345, the rounded magnitude 234 is negated to -234, then
                // -234.5 - 0.5 gives -235, which is -2.35.
                zaRound5 = Math.Round(Math.Abs(value * zaRound1));
                if (value < 0) zaRound5 = -zaRound5;
                if (Math.Abs(zaRound5 - (value * zaRound1)) == 0.5M)
                {
                    if (value > 0) zaRound5 = Math.Round(value * zaRound1 + 0.5M);
                    else zaRound5 = Math.Round(value * zaRound1 - 0.5M);
                }
                // At level 0 the multiplier is 1, so 2.5 ties up to 3 and prints as '3', with no
                // point added.
                vystup = (zaRound5 / zaRound1).ToString(System.Globalization.CultureInfo.InvariantCulture);

                if (callaza_a_iLevel != 0)
                {
                    // The result is written with "." as the decimal point, whatever the culture,
                    // and padded with zeros. For example, "2" → "2." → "2.00".
                    if (vystup.IndexOf(".") == -1) vystup = vystup + ".";
                    // Padding only lengthens the string. A result with more decimals than
                    // callaza_a_iLevel cannot occur, because it was rounded above.
                    int len = vystup.Length;
                    int pos = vystup.IndexOf(".") + 1;
                    if (len - pos < callaza_a_iLevel) vystup = vystup.PadRight(callaza_a_iLevel + pos, '0');
                }
            }
            catch (Exception exc)
            {
                throw exc;
            }

            return vystup;
        }
        #endregion
    }
}
