/*
 * Talks to a device module in two ways. In direct mode it pushes command text byte by byte through
 * native calls and reads reply lines back. In file mode it writes each command batch to a
 * timestamped .IN file and polls the matching .out file for value lines and an OK or error line.
 * Public operations build ESC;-prefixed, CR-ended commands, and many place register queries before
 * and after them so the caller's hashtables come back refilled. Settings read from CALLAZA_Mng_FM
 * choose the text encoding, whether anything is really sent, a .zal export copy and the IsEP2016
 * layout.
 */
using System;
using System.Collections;
using System.IO;
using System.Text;
using System.Runtime.InteropServices;
using System.Data;
using System.Globalization;
using System.Threading;
using Microsoft.VisualBasic.FileIO;

namespace CALLAZA.FiskalnyModul.Easypos
{
    /// <summary>
    /// Implements IFiskalnyModul2010. The only instance state is the export filter set in the
    /// constructor. Each operation reads CALLAZA_Mng_FM members such as ZapisFM, ExportujEsc,
    /// IsEP2016 and BezRezaca at the moment it runs. Direct-mode methods rely on whatever session
    /// the native library keeps between StartLibProcedure and ExitLibProcedure. Most operations
    /// come in pairs: the _TS twin takes an exchange directory, a time slice in milliseconds and an
    /// attempt count instead of calling the library.
    /// </summary>
    public class CALLAZA_EasyPos2010 : IFiskalnyModul2010
    {
        /// <summary>
        /// Native entry point bound by P/Invoke with default marshalling and calling convention. It
        /// returns a 16-bit status, which StartLibProcedure hands back widened to Int32 without
        /// inspecting it.
        /// </summary>
        [DllImport("Eposw32.dll")]
        private static extern Int16 StartLibProc();

        /// <summary>
        /// Native counterpart of StartLibProc, called only through ExitLibProcedure. This class
        /// keeps no flag recording whether the library was started, so pairing the two calls is up
        /// to the caller.
        /// </summary>
        [DllImport("Eposw32.dll")]
        private static extern void ExitLibProc();

        /// <summary>
        /// Sends a single byte and returns its status. EasyPosWrites makes one call per byte of the
        /// encoded command text, treats 0 as success and decodes 1 to 511 as error bits.
        /// </summary>
        [DllImport("Eposw32.dll")]
        private static extern Int16 EasyposWrite(byte byInput);

        /// <summary>
        /// Returns one reply byte per call. EasyPosReads calls it in a loop until it gets 13, which
        /// ends one reply line.
        /// </summary>
        [DllImport("Eposw32.dll")]
        private static extern Byte EasyposRead();

        /// <summary>
        /// Semicolon-separated list of two-letter codes that gates the .zal export copy. A copy is
        /// written only when the first two characters of the operation parameter occur somewhere in
        /// this string. It is assigned once in the constructor and only read afterwards.
        /// </summary>
        private string callaza_i_sParamZAL;



        /// <summary>
        /// Sets only the export filter. The native library is not started here; in this class that
        /// happens solely through StartLibProcedure.
        /// </summary>
        public CALLAZA_EasyPos2010()
        {
            callaza_i_sParamZAL = "TB;SB;FM;VV;KP;MO;MP;T+;T-;DX;DZ;MI;MD";
        }



        /// <summary>
        /// Spustenie Easypos procedury.
        /// </summary>
        /// <returns>Int16</returns>
        public Int32 StartLibProcedure() {
            Int16 callaza_loc_iRes = 0;
          
            // The native status is returned as received. Nothing here checks it or records that
            // the library is running, so the caller must handle a nonzero start result.
            callaza_loc_iRes = StartLibProc();

            return callaza_loc_iRes;
        }

        /// <summary>
        /// Ukončenie Easypos procedury.
        /// </summary>
        public void ExitLibProcedure()
        {
            // Plain pass-through to the native exit call. No state in this class changes, so
            // direct-mode methods called afterwards still go to the library exactly as before.
            ExitLibProc();
        }

        /// <summary>
        /// Funkcia na zapisovanie na FM.
        /// <param name="sInputString">retazec ktory sa ma zapisat na FM</param>
        /// </summary>
        /// <returns>Int16</returns>
        public Int32 EasyPosWrites(string sInputString) {
            // Holds the status of the most recently written byte and becomes the return value.
            // With an empty input the byte loop does not run, and 0 comes back without any native
            // call.
            Int32 callaza_loc_iRes = 0;
            string callaza_loc_sErrStr = "";
            // Singular and plural message headers. The plural one takes over as soon as a second
            // error bit adds its message, so the header matches the number of problems reported.
            string callaza_loc_sErrorHlaska = "Vyskytla sa chyba";
            string callaza_loc_sErrorHlaskaMn = "Vyskytli sa chyby";
            // Encoding chosen for this call. It is kept only long enough to turn the text into the
            // bytes that are pushed one at a time below.
            Encoding callaza_i_encAscii = null;
            Byte[] callaza_loc_aInput;

            // KodovanieBlocku decides how text becomes bytes. The value "852" encodes directly
            // with code page 852 and keeps the diacritics that page can hold. Any other value
            // strips diacritics with the tables below, then encodes with the process default
            // encoding.
            switch (CALLAZA_Mng_FM.KodovanieBlocku)
            {
                case "852":
                    // Characters that code page 852 cannot represent are replaced by the encoder's
                    // fallback character instead of raising an error. The write therefore goes
                    // ahead with substitutes.
                    callaza_i_encAscii = System.Text.Encoding.GetEncoding(852);
                    callaza_loc_aInput = callaza_i_encAscii.GetBytes(sInputString);
                    break;
                default:
                    // Parallel lookup tables: the character at index i of the first string is
                    // replaced by the plain letter at index i of the second. Both hold 66
                    // characters in matching order and must stay aligned when extended. Example:
                    // "Žltý" becomes "Zlty".
                    string callaza_a_sDia = "ľščťžýáíéňäôúďĽŠČŤŽÝÁÍÉŇÄÔÚĎüÜâÂůŮćĆëËőŐîÎźŹĺĹśŚöÖóÓěĚăĂżŻńŃŕŔűŰřŘ";
                    string callaza_a_sNoDia = "lsctzyaienaoudLSCTZYAIENAOUDuUaAuUcCeEoOiIzZlLsSoOoOeEaAzZnNrRuUrR";
                    string callaza_a_sRetBezDia = "";
                    int callaza_a_iCharPos = -1;
                    // Characters missing from the table pass through unchanged, including ESC, ';'
                    // and CR. The command framing is kept, and only letters with diacritics are
                    // flattened.
                    for (int callaza_loc_iI = 0; callaza_loc_iI < sInputString.Length; callaza_loc_iI++)
                    {
                        if ((callaza_a_iCharPos = callaza_a_sDia.IndexOf(sInputString[callaza_loc_iI])) > -1)
                        {
                            callaza_a_sRetBezDia += callaza_a_sNoDia[callaza_a_iCharPos];
                        }
                        else
                        {
                            callaza_a_sRetBezDia += sInputString[callaza_loc_iI];
                        }
                    }
                    // On .NET Framework, Encoding.Default is the system ANSI code page. Characters
                    // still outside ASCII after stripping therefore depend on the machine's
                    // regional settings.
                    callaza_i_encAscii = System.Text.Encoding.Default;
                    callaza_loc_aInput = callaza_i_encAscii.GetBytes(callaza_a_sRetBezDia);
                    break;
            }
            Int16 callaza_loc_iRes16 = 0;
            // Bytes go out strictly in order. The first byte that reports a status from 1 to 511
            // ends the loop with an exception, and the bytes after it are not sent at all.
            foreach (Byte callaza_loc_bInput in callaza_loc_aInput) {
                callaza_loc_iRes16 = EasyposWrite(callaza_loc_bInput);
            
                // A status above 511 is stored but not decoded and does not stop the loop. The
                // next byte's status overwrites it.
                callaza_loc_iRes = callaza_loc_iRes16;
                // Negative statuses also enter this branch. None of the bit tests below match
                // them, so the exception carries only the singular header with no detail text.
                if (callaza_loc_iRes != 0 && callaza_loc_iRes <= 511) {
                    int callaza_loc_iBase;
                    string callaza_loc_sErrorHlaskaTemp;
                    callaza_loc_iBase = callaza_loc_iRes;
                    callaza_loc_sErrorHlaskaTemp = callaza_loc_sErrorHlaska;
                    callaza_loc_sErrStr = "";

                    // Error bits are peeled off by subtraction from 256 down to 1, and each set
                    // bit appends its own message. Example: status 3 skips to bit 2 and adds its
                    // message under the singular header. Bit 1 then finds a message already
                    // present, switches to the plural header and adds its own. The result is the
                    // plural header followed by both messages.
                    if (callaza_loc_iBase - 256 >= 0)
                    {
                        callaza_loc_iBase -= 256;
                        callaza_loc_sErrStr = " - Tlaciaren je dlhodobo OFF LINE alebo BUSY";
                    }
                    if (callaza_loc_iBase - 128 >= 0)
                    {
                        callaza_loc_iBase -= 128;
                        if (callaza_loc_sErrStr != "") callaza_loc_sErrorHlaskaTemp = callaza_loc_sErrorHlaskaMn;
                        callaza_loc_sErrStr += " - Chyba zapisu na tlaciaren";
                    }
                    if (callaza_loc_iBase - 64 >= 0)
                    {
                        callaza_loc_iBase -= 64;
                        if (callaza_loc_sErrStr != "") callaza_loc_sErrorHlaskaTemp = callaza_loc_sErrorHlaskaMn;
                        callaza_loc_sErrStr += " - Nie je papier";
                    }
                    if (callaza_loc_iBase - 32 >= 0)
                    {
                        callaza_loc_iBase -= 32;
                        if (callaza_loc_sErrStr != "") callaza_loc_sErrorHlaskaTemp = callaza_loc_sErrorHlaskaMn;
                        callaza_loc_sErrStr += " - Tlaciaren nie je ON LINE";
                    }
                    if (callaza_loc_iBase - 16 >= 0)
                    {
                        callaza_loc_iBase -= 16;
                        if (callaza_loc_sErrStr != "") callaza_loc_sErrorHlaskaTemp = callaza_loc_sErrorHlaskaMn;
                        callaza_loc_sErrStr += " - Modul neinicializovany;chyba komunikacie s modulom - ";
                    }
                    if (callaza_loc_iBase - 8 >= 0)
                    {
                        callaza_loc_iBase -= 8;
                        if (callaza_loc_sErrStr != "") callaza_loc_sErrorHlaskaTemp = callaza_loc_sErrorHlaskaMn;
                        callaza_loc_sErrStr += " - Chyba pri citani z disku,nedostatok pristupovych prav";
                    }
                    if (callaza_loc_iBase - 4 >= 0)
                    {
                        callaza_loc_iBase -= 4;
                        if (callaza_loc_sErrStr != "") callaza_loc_sErrorHlaskaTemp = callaza_loc_sErrorHlaskaMn;
                        callaza_loc_sErrStr += " - Neda sa zapisovat do kopie pasky";
                    }
                    if (callaza_loc_iBase - 2 >= 0)
                    {
                        callaza_loc_iBase -= 2;
                        if (callaza_loc_sErrStr != "") callaza_loc_sErrorHlaskaTemp = callaza_loc_sErrorHlaskaMn;
                        callaza_loc_sErrStr += " - Nespravna postupnost prikazov";
                    }
                    if (callaza_loc_iBase - 1 >= 0)
                    {
                        callaza_loc_iBase--;
                        if (callaza_loc_sErrStr != "") callaza_loc_sErrorHlaskaTemp = callaza_loc_sErrorHlaskaMn;
                        callaza_loc_sErrStr += " - Nespravny tvar funkcie,syntakticka chyba";
                    }
                    // The final text is the header, then the messages in bit order from high to
                    // low, each starting with " - ".
                    callaza_loc_sErrStr = callaza_loc_sErrorHlaskaTemp + callaza_loc_sErrStr;

                    // A plain Exception carrying only the text is thrown. The numeric status is
                    // not kept, so callers can tell errors apart only by message.
                    throw new Exception(callaza_loc_sErrStr);
                }
            }
            // Reached only when no byte reported a status from 1 to 511. The value is the last
            // byte's status, 0 in the normal case.
            return callaza_loc_iRes;
        }



        /// <summary>
        /// Proc citania z pokladnicneho modulu
        /// </summary>
        /// <returns></returns>
        public string EasyPosReads() {
            // Holds one reply line from the native library, built up character by character.
            string callaza_loc_sRes = "";
            Byte chIN;
            byte[] inBuf = new byte[1];
            // The first byte is read before the loop, so an immediate 13 yields an empty string.
            chIN = EasyposRead();
           
            // Reading stops at a carriage return (13), which is dropped from the result. This
            // method sets no count or time limit, so it returns only when the library yields a 13.
            while (chIN != 13)
            {
                inBuf[0] = chIN;
                // Casting a byte to char maps values 0–255 onto U+0000–U+00FF with no code page
                // applied. Reply bytes above 127 therefore come back as Latin-1 characters, not as
                // code page 852 or ANSI text.
                callaza_loc_sRes += (char)inBuf[0];
                chIN = EasyposRead();
            }
             
            return callaza_loc_sRes; 
        }

        /// <summary>
        /// Vyvolava metody na zapis/citanie vkladu alebo vyberu.
        /// </summary>
        /// <param name="callaza_a_htHodnotyPred">Hash table s konkretnimi hodnotami po registroch z FM. Musia byt napocitane pred zapisom!</param>
        /// <param name="callaza_a_dSuma">Suma</param>
        /// <param name="callaza_a_htHodnotyPo">Hash table s konkretnimi hodnotami po registroch z FM. Obsahuje iba kluce - treba je napocitat!</param>
        /// <param name="callaza_a_sRetU1U9">Retazec obsahujuci U1 a/alebo U9</param>
        /// <param name="callaza_a_bCut">Treba drezat papier</param>
        public void VkladVyber(string callaza_a_sParameter, ref Hashtable callaza_a_htHodnotyPred, decimal callaza_a_dSuma, ref Hashtable callaza_a_htHodnotyPo, string callaza_a_sRetU1U9, bool callaza_a_bCut, string callaza_a_sAfterCommand) {
            try {
                // The amount is formatted by decimal.ToString() under the current culture. A
                // comma-decimal culture therefore sends, for example, ESC;V;12,50 followed by CR.
                string callaza_loc_sVklVyb = "\x1b;V;" + callaza_a_dSuma.ToString() + "\r";
                // With IsEP2016 the work is split into two parts so the after-values can be read
                // between two writes. The left part holds the callaza_a_sRetU1U9 text, the V
                // command, and, when no after-command is given, the cut and drawer codes. The
                // right part holds the after-command with its cut and drawer codes.
                if (CALLAZA_Mng_FM.IsEP2016)
                {
                    string callaza_loc_sLvloj = "";
                    callaza_loc_sLvloj += callaza_a_sRetU1U9;
                    callaza_loc_sLvloj += callaza_loc_sVklVyb;
                    // Cut and drawer codes are added only when callaza_a_bCut is set, and only to
                    // one of the two parts. They go in the left part when there is no
                    // after-command and in the right part when there is one.
                    if (callaza_a_sAfterCommand == "")
                    {
                        if (callaza_a_bCut)
                        {
                            // BezRezaca drops only the CUT code. BO and BOX are still appended
                            // whenever cutting is asked for.
                            if (!CALLAZA_Mng_FM.BezRezaca) callaza_loc_sLvloj += "\x1b;CUT\r";
                            callaza_loc_sLvloj += "\x1b;BO\r";
                            callaza_loc_sLvloj += "\x1b;BOX\r";
                        }
                    }
                    string callaza_loc_sRvloj = "";
                    if (callaza_a_sAfterCommand != "")
                    {
                        callaza_loc_sRvloj += callaza_a_sAfterCommand;
                        if (callaza_a_bCut)
                        {
                            if (!CALLAZA_Mng_FM.BezRezaca) callaza_loc_sRvloj += "\x1b;CUT\r";
                            callaza_loc_sRvloj += "\x1b;BO\r";
                            callaza_loc_sRvloj += "\x1b;BOX\r";
                        }
                    }
                    // The combined text puts IV queries for the before-keys first and IV queries
                    // for the after-keys between the two parts. It is used only for the export
                    // file; the device receives the parts separately below.
                    string callaza_loc_sRet = "";
                    callaza_loc_sRet += CALLAZA_m_NaplnKlucePreCitanieFM(callaza_a_htHodnotyPred);
                    callaza_loc_sRet += callaza_loc_sLvloj;
                    callaza_loc_sRet += CALLAZA_m_NaplnKlucePreCitanieFM(callaza_a_htHodnotyPo);
                    callaza_loc_sRet += callaza_loc_sRvloj;
                    // In the exported copy every ESC; is removed and each CR becomes CR LF. The
                    // file is written only if the parameter passes the callaza_i_sParamZAL filter.
                    if (CALLAZA_Mng_FM.ExportujEsc)
                    {
                        string callaza_loc_sTemp;
                        callaza_loc_sTemp = CALLAZA_m_OdstranESCPridajLF(callaza_loc_sRet); 
                        ExportujEscSekvenciuDoSuboru(callaza_loc_sTemp, CALLAZA_Mng_FM.CestaKSuboru, callaza_a_sParameter);
                    }
                    // Order matters: before-values are read over the library, then the left part
                    // is written, then after-values are read, then the right part is written. The
                    // reads happen even with ZapisFM off, so registers are queried although
                    // nothing was sent.
                    NacitajHodnotyZapisaneNaFM(ref callaza_a_htHodnotyPred);
                    // A write error throws from EasyPosWrites and skips the later steps. At that
                    // point htHodnotyPred has already been replaced with fresh values, while
                    // htHodnotyPo still holds the caller's original table.
                    if (CALLAZA_Mng_FM.ZapisFM) EasyPosWrites(callaza_loc_sLvloj);
                    NacitajHodnotyZapisaneNaFM(ref callaza_a_htHodnotyPo);
                    // The right part is sent only when it is non-empty, which happens only when an
                    // after-command was given.
                    if (CALLAZA_Mng_FM.ZapisFM && callaza_loc_sRvloj != "") EasyPosWrites(callaza_loc_sRvloj);
                }
                else
                {
                    // Other models get a single string: the after-command directly after V, then
                    // the cut and drawer codes. It is written in one call between the two reads.
                    callaza_loc_sVklVyb += callaza_a_sAfterCommand;
                    if (callaza_a_bCut)
                    {
                        if (!CALLAZA_Mng_FM.BezRezaca) callaza_loc_sVklVyb += "\x1b;CUT\r";
                        callaza_loc_sVklVyb += "\x1b;BO\r";
                        callaza_loc_sVklVyb += "\x1b;BOX\r";
                    }
                    string callaza_loc_sRet = "";
                    callaza_loc_sRet += callaza_a_sRetU1U9;
                    callaza_loc_sRet += callaza_loc_sVklVyb;
                    // The export file wraps the command in IV query lines for both tables,
                    // matching the order of the reads done below. The device itself gets no IV
                    // lines from this string.
                    if (CALLAZA_Mng_FM.ExportujEsc)
                    {
                        string callaza_loc_sTemp1;
                        string callaza_loc_sTemp2;
                        callaza_loc_sTemp1 = "";
                        callaza_loc_sTemp1 += CALLAZA_m_NaplnKlucePreCitanieFM(callaza_a_htHodnotyPred);
                        callaza_loc_sTemp1 += callaza_loc_sRet;
                        callaza_loc_sTemp1 += CALLAZA_m_NaplnKlucePreCitanieFM(callaza_a_htHodnotyPo);
                        callaza_loc_sTemp2 = CALLAZA_m_OdstranESCPridajLF(callaza_loc_sTemp1); 
                        ExportujEscSekvenciuDoSuboru(callaza_loc_sTemp2, CALLAZA_Mng_FM.CestaKSuboru, callaza_a_sParameter);
                    }
                    // The sequence is read before, write, read after. With ZapisFM off, both reads
                    // still run over the library.
                    NacitajHodnotyZapisaneNaFM(ref callaza_a_htHodnotyPred);
                    if (CALLAZA_Mng_FM.ZapisFM) EasyPosWrites(callaza_loc_sRet);
                    NacitajHodnotyZapisaneNaFM(ref callaza_a_htHodnotyPo);
                }
            }
            catch (Exception callaza_loc_ex) {
                throw callaza_loc_ex;
            }
        }

        /// <summary>
        /// Nastavi sumy platidel od uzavierky XY.
        /// </summary>
        /// <param name="callaza_a_htHodnotyPred">Hash table s konkretnimi hodnotami po registroch z FM. Musia byt napocitane pred zapisom!</param>
        /// <param name="callaza_a_alHodnoty">Arrays list s hodnotami</param>
        /// <param name="callaza_a_htHodnotyPo">Hash table s konkretnimi hodnotami po registroch z FM. Obsahuje iba kluce - treba je napocitat!</param>
        /// <param name="callaza_a_sRetU1U9">Retazec obsahujuci U1 a/alebo U9</param>
        /// <param name="callaza_a_bCut">Treba drezat papier</param>
        public void KorekciaPlatidiel(string callaza_a_sParameter, ref Hashtable callaza_a_htHodnotyPred, ArrayList callaza_a_alHodnoty, ref Hashtable callaza_a_htHodnotyPo, string callaza_a_sRetU1U9, bool callaza_a_bCut) {

            try {
                // Builds ESC;KP followed by exactly six values in list order. A list with fewer
                // than six items throws ArgumentOutOfRangeException before anything is exported or
                // sent, and items after the sixth are ignored.
                string callaza_loc_sKPlatidiel = "\x1b;KP";

                // Each value is turned to text with ToString(), so numeric items use the current
                // culture's decimal separator.
                callaza_loc_sKPlatidiel += ";" + callaza_a_alHodnoty[0].ToString();
                callaza_loc_sKPlatidiel += ";" + callaza_a_alHodnoty[1].ToString();
                callaza_loc_sKPlatidiel += ";" + callaza_a_alHodnoty[2].ToString();
                callaza_loc_sKPlatidiel += ";" + callaza_a_alHodnoty[3].ToString();
                callaza_loc_sKPlatidiel += ";" + callaza_a_alHodnoty[4].ToString();
                callaza_loc_sKPlatidiel += ";" + callaza_a_alHodnoty[5].ToString();
                callaza_loc_sKPlatidiel += "\r";
                // When callaza_a_bCut is set, a cut unless BezRezaca is added, then BO and BOX.
                if (callaza_a_bCut)
                {
                    if (!CALLAZA_Mng_FM.BezRezaca) callaza_loc_sKPlatidiel += "\x1b;CUT\r";
                    callaza_loc_sKPlatidiel += "\x1b;BO\r";
                    callaza_loc_sKPlatidiel += "\x1b;BOX\r";
                }
                string callaza_loc_sRet = "";
                // The callaza_a_sRetU1U9 text precedes the KP command in the single string sent to
                // the device. This method has no IsEP2016 split.
                callaza_loc_sRet += callaza_a_sRetU1U9;
                callaza_loc_sRet += callaza_loc_sKPlatidiel;
                if (CALLAZA_Mng_FM.ExportujEsc)
                {
                    string callaza_loc_sTemp1;
                    string callaza_loc_sTemp2;
                    callaza_loc_sTemp1 = "";
                    // The export file also carries IV query lines before and after the command,
                    // mirroring the reads done below.
                    callaza_loc_sTemp1 += CALLAZA_m_NaplnKlucePreCitanieFM(callaza_a_htHodnotyPred);
                    callaza_loc_sTemp1 += callaza_loc_sRet;
                    callaza_loc_sTemp1 += CALLAZA_m_NaplnKlucePreCitanieFM(callaza_a_htHodnotyPo);
                    callaza_loc_sTemp2 = CALLAZA_m_OdstranESCPridajLF(callaza_loc_sTemp1);
                    ExportujEscSekvenciuDoSuboru(callaza_loc_sTemp2, CALLAZA_Mng_FM.CestaKSuboru, callaza_a_sParameter);
                }
                // Before-read, one write, after-read. Both reads run even when ZapisFM is off.
                NacitajHodnotyZapisaneNaFM(ref callaza_a_htHodnotyPred);
                if (CALLAZA_Mng_FM.ZapisFM) {
                    EasyPosWrites(callaza_loc_sRet);
                }
                NacitajHodnotyZapisaneNaFM(ref callaza_a_htHodnotyPo);
            }
            catch (Exception callaza_loc_ex) {
                throw callaza_loc_ex;
            }
        }

        /// <summary>
        /// Otvorenie suplikem.
        /// </summary>
        public void OtvorSuplik(string callaza_a_sParameter) {

            try {
                // Only the BO and BOX codes are sent, with no cut and no register reads. No
                // BezRezaca setting or cut flag affects them here.
                string callaza_loc_sOpen = "\x1b;BO\r";
                callaza_loc_sOpen += "\x1b;BOX\r";
                string callaza_loc_sRet = "";
                callaza_loc_sRet += callaza_loc_sOpen;
                // Export copy of the same two codes in file form, written when ExportujEsc is set
                // and the parameter passes the filter.
                if (CALLAZA_Mng_FM.ExportujEsc)
                {
                    string callaza_loc_sTemp1;
                    string callaza_loc_sTemp2;
                    callaza_loc_sTemp1 = "";
                    callaza_loc_sTemp1 += callaza_loc_sRet;
                    callaza_loc_sTemp2 = CALLAZA_m_OdstranESCPridajLF(callaza_loc_sTemp1);
                    ExportujEscSekvenciuDoSuboru(callaza_loc_sTemp2, CALLAZA_Mng_FM.CestaKSuboru, callaza_a_sParameter);
                }
                // With ZapisFM off nothing reaches the device, although the export above may still
                // have been written.
                if (CALLAZA_Mng_FM.ZapisFM)
                {
                    EasyPosWrites(callaza_loc_sRet);
                }
            }
            catch (Exception callaza_loc_ex) {
                throw callaza_loc_ex;
            }
        }

        /// <summary>
        /// Vypise text na display.
        /// </summary>
        /// <param name="callaza_a_sText1">text riadku 1</param>
        /// <param name="callaza_a_sText2">text riadku 2</param>
        public void Display(string callaza_a_sParameter, string callaza_a_sText1, string callaza_a_sText2) {

            try {
                // The placeholders are replaced after the command is built. Display text
                // containing "callaza_parameter2" would be substituted on the second pass.
                string callaza_loc_sDisplay = "\x1b;DISPLAY;1;callaza_parameter1\r";
                callaza_loc_sDisplay += "\x1b;DISPLAY;2;callaza_parameter2\r";
                callaza_loc_sDisplay = callaza_loc_sDisplay.Replace("callaza_parameter1", callaza_a_sText1);
                callaza_loc_sDisplay = callaza_loc_sDisplay.Replace("callaza_parameter2", callaza_a_sText2);
                string callaza_loc_sRet = "";
                // This overload strips diacritics regardless of KodovanieBlocku. EasyPosWrites
                // then encodes the plain result, so even with "852" the display receives
                // unaccented letters.
                callaza_loc_sRet += CALLAZA_m_ConvertString(callaza_loc_sDisplay);
                // Export copy of both DISPLAY lines in file form, subject to ExportujEsc and the
                // parameter filter.
                if (CALLAZA_Mng_FM.ExportujEsc)
                {
                    string callaza_loc_sTemp1;
                    string callaza_loc_sTemp2;
                    callaza_loc_sTemp1 = "";
                    callaza_loc_sTemp1 += callaza_loc_sRet;
                    callaza_loc_sTemp2 = CALLAZA_m_OdstranESCPridajLF(callaza_loc_sTemp1);
                    ExportujEscSekvenciuDoSuboru(callaza_loc_sTemp2, CALLAZA_Mng_FM.CestaKSuboru, callaza_a_sParameter);
                }
                if (CALLAZA_Mng_FM.ZapisFM)
                {
                    EasyPosWrites(callaza_loc_sRet);
                }
            }
            catch (Exception callaza_loc_ex) {
                throw callaza_loc_ex;
            }
        }

        /// <summary>
        /// Vytlaci vsetky hodnoty v ArrayList-e na FM.
        /// </summary>
        public void TlacText(string callaza_a_sParameter, ArrayList callaza_a_alHodnoty) {

            try {
                // Template for one print line; the placeholder is replaced by the text of each
                // plain item.
                string callaza_loc_sText = "\x1b;T;callaza_parameter\r";
                string callaza_loc_sRet = "";

                // With an empty list nothing is built, exported or sent. The export and send steps
                // below repeat the Count test, so they are skipped as well.
                if (callaza_a_alHodnoty.Count > 0)
                {
                    string callaza_loc_sNaso;
                    for (int callaza_loc_iI = 0; callaza_loc_iI < callaza_a_alHodnoty.Count; callaza_loc_iI++)
                    {
                        callaza_loc_sNaso = callaza_a_alHodnoty[callaza_loc_iI].ToString();
                        // Items starting with %%% are raw commands: every %%% in the item becomes
                        // ESC; and a CR is appended, so "%%%BO" becomes ESC;BO CR. Other items
                        // become ESC;T;item CR, in list order.
                        if (callaza_loc_sNaso.StartsWith("%%%"))
                        {
                            callaza_loc_sNaso = callaza_loc_sNaso.Replace("%%%", "\x1b;");
                            callaza_loc_sNaso += "\r";
                            callaza_loc_sRet += callaza_loc_sNaso;
                        }
                        else
                        {
                            callaza_loc_sRet += callaza_loc_sText.Replace("callaza_parameter", callaza_loc_sNaso);
                        }
                    }

                    // For IsEP2016, every ESC;T; in the block becomes ESC;TN;, including T
                    // commands that came from %%% items. The whole block is then wrapped in ESC;SN
                    // and ESC;KN.
                    if (CALLAZA_Mng_FM.IsEP2016)
                    {
                        callaza_loc_sRet = callaza_loc_sRet.Replace("\x1b;T;", "\x1b;TN;");
                        callaza_loc_sRet = "\x1b;SN\r" + callaza_loc_sRet + "\x1b;KN\r";
                    }

                    // A cut unless BezRezaca, then BO and BOX, close every non-empty text block.
                    // This method takes no cut flag parameter.
                    if (!CALLAZA_Mng_FM.BezRezaca) callaza_loc_sRet += "\x1b;CUT\r";
                    callaza_loc_sRet += "\x1b;BO\r";
                    callaza_loc_sRet += "\x1b;BOX\r";
                }

                // Export copy in file form, produced only for a non-empty list.
                if (callaza_a_alHodnoty.Count > 0)
                    if (CALLAZA_Mng_FM.ExportujEsc)
                    {
                        string callaza_loc_sTemp1;
                        string callaza_loc_sTemp2;
                        callaza_loc_sTemp1 = "";
                        callaza_loc_sTemp1 += callaza_loc_sRet;
                        callaza_loc_sTemp2 = CALLAZA_m_OdstranESCPridajLF(callaza_loc_sTemp1);
                        ExportujEscSekvenciuDoSuboru(callaza_loc_sTemp2, CALLAZA_Mng_FM.CestaKSuboru, callaza_a_sParameter);
                    }
                // One write sends the whole block; no register reads follow.
                if (callaza_a_alHodnoty.Count > 0)
                    if (CALLAZA_Mng_FM.ZapisFM)
                    {
                        EasyPosWrites(callaza_loc_sRet);
                    }
            }
            catch (Exception callaza_loc_ex) {
                throw callaza_loc_ex;
            }
        }

        /// <summary>
        /// Nastavi TestMode na true/false
        /// </summary>
        /// <param name="callaza_a_bTest">hodnota testmodu</param>
        /// <param name="callaza_a_htHodnotyPo">Hash table s konkretnimi hodnotami po registroch z FM. Obsahuje iba kluce - treba je napocitat!</param>
        public void NastavTestRezim(bool callaza_a_bTest, string callaza_a_sParameter, ref Hashtable callaza_a_htHodnotyPo) {

            try {
                // STTEST;1 when callaza_a_bTest is true, STTEST;0 otherwise.
                string callaza_loc_sTestMode = "\x1b;STTEST;" + (callaza_a_bTest ? "1" : "0") + "\r";
                string callaza_loc_sRet = "";
                callaza_loc_sRet += callaza_loc_sTestMode;
                if (CALLAZA_Mng_FM.ExportujEsc)
                {
                    string callaza_loc_sTemp1;
                    string callaza_loc_sTemp2;
                    callaza_loc_sTemp1 = "";
                    callaza_loc_sTemp1 += callaza_loc_sRet;
                    // Only the export copy carries IV queries for the after-keys; the device
                    // receives just the STTEST command.
                    callaza_loc_sTemp1 += CALLAZA_m_NaplnKlucePreCitanieFM(callaza_a_htHodnotyPo);
                    callaza_loc_sTemp2 = CALLAZA_m_OdstranESCPridajLF(callaza_loc_sTemp1);
                    ExportujEscSekvenciuDoSuboru(callaza_loc_sTemp2, CALLAZA_Mng_FM.CestaKSuboru, callaza_a_sParameter);
                }
                if (CALLAZA_Mng_FM.ZapisFM)
                {
                    EasyPosWrites(callaza_loc_sRet);
                }
                // After-values are read over the library after the write, and also when ZapisFM is
                // off. No before-read is done.
                NacitajHodnotyZapisaneNaFM(ref callaza_a_htHodnotyPo);
            }
            catch (Exception callaza_loc_ex) {
                throw callaza_loc_ex;
            }
        }

        /// <summary>
        /// Nastavi datum a cas.
        /// </summary>
        /// <param name="callaza_a_sHeslo">heslo pre servis</param>
        public bool NastavCas(string callaza_a_sHeslo, string callaza_a_sParameter) {
            // Stays false on any failure. The catch-all below swallows every exception, so a
            // failed write, a failed read or a short reply all return false with no error raised.
            bool callaza_loc_bRet = false;

            try {
                // Local time, formatted with the invariant culture as
                // hours;minutes;seconds;day;month;four-digit year, for example a time part of
                // 09;05;07. It is sent after the password in the STDATETIME command.
                string callaza_loc_sDatum = System.DateTime.Now.ToString("HH;mm;ss;dd;MM;yyyy", DateTimeFormatInfo.InvariantInfo);
                string callaza_loc_sSettime = "\x1b;STDATETIME;" + callaza_a_sHeslo + ";" + callaza_loc_sDatum + "\r";
                string callaza_loc_sRet;
                Hashtable callaza_loc_htHodnoty;
                int callaza_loc_iRegHodnot;
                callaza_loc_htHodnoty = new Hashtable();
                // A one-key table asking for the module clock register GetValue.CasModulu. Its
                // reply is compared with the time just sent.
                callaza_loc_htHodnoty.Add(GetValue.CasModulu, "");
                // The key count is remembered before the read, so a completed read shows up as an
                // unchanged count.
                callaza_loc_iRegHodnot = callaza_loc_htHodnoty.Count;
                callaza_loc_sRet = "";
                callaza_loc_sRet += callaza_loc_sSettime;
                if (CALLAZA_Mng_FM.ExportujEsc)
                {
                    string callaza_loc_sTemp1;
                    string callaza_loc_sTemp2;
                    callaza_loc_sTemp1 = "";
                    callaza_loc_sTemp1 += callaza_loc_sRet;
                    callaza_loc_sTemp1 += CALLAZA_m_NaplnKlucePreCitanieFM(callaza_loc_htHodnoty);
                    callaza_loc_sTemp2 = CALLAZA_m_OdstranESCPridajLF(callaza_loc_sTemp1);
                    ExportujEscSekvenciuDoSuboru(callaza_loc_sTemp2, CALLAZA_Mng_FM.CestaKSuboru, callaza_a_sParameter);
                }
                if (CALLAZA_Mng_FM.ZapisFM)
                {
                    EasyPosWrites(callaza_loc_sRet);
                }

                // Reads over the library after the write, also when ZapisFM is off. The table
                // variable is replaced by a new table holding the reply text.
                NacitajHodnotyZapisaneNaFM(ref callaza_loc_htHodnoty);

                if (callaza_loc_htHodnoty.Count == callaza_loc_iRegHodnot) {
                    string callaza_loc_sCasModul = callaza_loc_htHodnoty[GetValue.CasModulu].ToString();
                    string[] callaza_loc_aDatum = callaza_loc_sDatum.Split(new char[]{';'});
                    // Rebuilds the sent time as dd.MM.yyyy HH:mm:ss so it can be compared, text to
                    // text, with the module's reply.
                    string callaza_loc_sPort = callaza_loc_aDatum[3] + "." + callaza_loc_aDatum[4] + "." + callaza_loc_aDatum[5] + " " + callaza_loc_aDatum[0] + ":" + callaza_loc_aDatum[1] + ":" + callaza_loc_aDatum[2];

                    // Only the first 16 characters, dd.MM.yyyy HH:mm, are compared, so a
                    // difference in seconds still counts as a match. A reply shorter than 16
                    // characters makes Substring throw, which ends as false.
                    callaza_loc_bRet = (callaza_loc_sCasModul.Substring(0, 16) == callaza_loc_sPort.Substring(0, 16));
                }
            }
            catch { }

            return callaza_loc_bRet;
        }

        /// <summary>
        /// Vytlaci kopiu posledneho paragonu.
        /// </summary>
        /// <param name="callaza_a_sParameter">parameter</param>
        public void TlacPoslednyParagonFM(string callaza_a_sParameter) {

            try {
                // A single ESC;C command, with no cut, drawer codes or register reads.
                string callaza_loc_sTlacParagon = "\x1b;C\r";
                string callaza_loc_sRet = "";
                callaza_loc_sRet += callaza_loc_sTlacParagon;
                if (CALLAZA_Mng_FM.ExportujEsc)
                {
                    string callaza_loc_sTemp1;
                    string callaza_loc_sTemp2;
                    callaza_loc_sTemp1 = "";
                    callaza_loc_sTemp1 += callaza_loc_sRet;
                    callaza_loc_sTemp2 = CALLAZA_m_OdstranESCPridajLF(callaza_loc_sTemp1);
                    ExportujEscSekvenciuDoSuboru(callaza_loc_sTemp2, CALLAZA_Mng_FM.CestaKSuboru, callaza_a_sParameter);
                }
                if (CALLAZA_Mng_FM.ZapisFM)
                {
                    EasyPosWrites(callaza_loc_sRet);
                }
            }
            catch (Exception callaza_loc_ex) {
                throw callaza_loc_ex;
            }
        }

        /// <summary>
        /// Vytlaci kopiu denneho uctu za konkretny den.
        /// </summary>
        /// <param name="callaza_a_sParameter">parameter</param>
        /// <param name="callaza_a_sYYYYMMDD">YYYYMMDD</param>
        public void VytvorKopiuKP(string callaza_a_sParameter, string callaza_a_sYYYYMMDD) {
            try {
                string callaza_loc_sCestaKKPVK = "";
                // If the folder C:\EasyPos exists, the READSD target file name gets it as a
                // prefix; otherwise only the bare name is sent. The name is the given date text
                // followed by SD.TX. With the folder present, an input X yields
                // ESC;READSD;X;C:\EasyPos\XSD.TX.
                if (Directory.Exists("C:\\EasyPos")) callaza_loc_sCestaKKPVK = "C:\\EasyPos\\";
                string callaza_loc_sTlacUkCX = "\x1b;READSD;" + callaza_a_sYYYYMMDD + ";" + callaza_loc_sCestaKKPVK + callaza_a_sYYYYMMDD + "SD.TX\r";
                string callaza_loc_sRet = "";
                callaza_loc_sRet += callaza_loc_sTlacUkCX;
                // Export copy in file form, written when ExportujEsc is set and the parameter
                // passes the filter.
                if (CALLAZA_Mng_FM.ExportujEsc)
                {
                    string callaza_loc_sTemp1;
                    string callaza_loc_sTemp2;
                    callaza_loc_sTemp1 = "";
                    callaza_loc_sTemp1 += callaza_loc_sRet;
                    callaza_loc_sTemp2 = CALLAZA_m_OdstranESCPridajLF(callaza_loc_sTemp1);
                    ExportujEscSekvenciuDoSuboru(callaza_loc_sTemp2, CALLAZA_Mng_FM.CestaKSuboru, callaza_a_sParameter);
                }
                if (CALLAZA_Mng_FM.ZapisFM)
                {
                    EasyPosWrites(callaza_loc_sRet);
                }
            }
            catch (Exception callaza_loc_ex) {
                throw callaza_loc_ex;
            }
        }

        /// <summary>
        /// Dotlacenie kopie denneho uctu
        /// </summary>
        /// <param name="callaza_a_sParameter">parameter</param>
        /// <param name="callaza_a_sValue">datum</param>
        public void KopiaDU(string callaza_a_sParameter, string callaza_a_sValue) {

            try {
                // ESC;CDI with the given value, then a CUT unless BezRezaca. No drawer codes and
                // no register reads follow.
                string callaza_loc_sKopiaDU = "\x1b;CDI;" + callaza_a_sValue + "\r";
                string callaza_loc_sRet = "";
                callaza_loc_sRet += callaza_loc_sKopiaDU;
                if (!CALLAZA_Mng_FM.BezRezaca) callaza_loc_sRet += "\x1b;CUT\r";
                if (CALLAZA_Mng_FM.ExportujEsc)
                {
                    string callaza_loc_sTemp1;
                    string callaza_loc_sTemp2;
                    callaza_loc_sTemp1 = "";
                    callaza_loc_sTemp1 += callaza_loc_sRet;
                    callaza_loc_sTemp2 = CALLAZA_m_OdstranESCPridajLF(callaza_loc_sTemp1);
                    ExportujEscSekvenciuDoSuboru(callaza_loc_sTemp2, CALLAZA_Mng_FM.CestaKSuboru, callaza_a_sParameter);
                }
                if (CALLAZA_Mng_FM.ZapisFM)
                {
                    EasyPosWrites(callaza_loc_sRet);
                }
            }
            catch (Exception callaza_loc_ex) {
                throw callaza_loc_ex;
            }
        }

        /// <summary>
        /// Tlač paragónu.
        /// </summary>
        /// <param name="HodnotyPreTlac">hodnoty na tlac na FM
        /// kodfm
        /// jc
        /// pk
        /// text
        /// sdph
        /// </param>
        /// <param name="mod">mod paragonu T = test, I = cislo uctu, O = obsah kosika</param>
        /// <param name="callaza_a_sParameter">parameter</param>
        /// <param name="callaza_a_sKodFiskalu">ArrayList s hodnotami kod fiskalu pre hlavicku(N1), pre papiersku FP(N2), Datum a cas OKP(N3), cislo faktury(N12)</param>
        /// <param name="callaza_a_sCashCard">Doplnujuce info na tlac v pate dokladu [zadane c. karty/tržba/EET SelfBill = string.Empty/info o povinnosti vystavit FP/cislo overovacieho okna/datum OKP] </param>
        /// <param name="callaza_a_sHeaderFooter">Text na tlač v hlavičke / pätе paragónu</param>
        /// <param name="callaza_ref_htHodnotyFM">Hash table s konkretnimi hodnotami z registrov z FM. Kluce su uz napocitane a nie je ich potrebne vyplnat!</param>
        /// <param name="callaza_a_htSercisSarze">Hash table cisla sarze/cisla servisneho dokladu. Klucom je ID_TEMP.</param>
        /// <param name="callaza_a_bJCD">Ide o storno</param>
        /// <param name="callaza_a_bSKRE">Ide o skrateny doklad</param>
        public void TlacParagonFM(DataTable HodnotyPreTlac, string mod, string callaza_a_sParameter, ArrayList callaza_a_sKodFiskalu, string[] callaza_a_sCashCard, string callaza_a_sHeaderFooter, ref Hashtable callaza_a_htHodnotyFM, Hashtable callaza_a_htSercisSarze, 
                               bool callaza_a_bJCD, bool callaza_a_bSKRE, string callaza_a_sAfterCommand, string a_sLogFile) {
            // Accumulates the whole document. With IsEP2016 it is later split into the part
            // written before the register read and the part written after it.
            string callaza_loc_ret = "";
            string callaza_loc_sReto = "";
            string callaza_loc_sDiar = "";
            // The mode command is computed before the try block, so an empty mode string throws
            // from VratEscSeqPreMod before any output is built.
            string callaza_a_sMOD = VratEscSeqPreMod(mod);
            // Counts item lines as they are added; CALLAZA_m_VratTextRiadokPreFM increments it
            // through its ref parameter.
            int callaza_loc_iRiadok = 0;

            try {
                string callaza_ref_sTemp;
                 
                // Drawer codes BO and BOX, appended after the document unless SuplikPredDokladom
                // is set.
                string callaza_loc_sSupl = "\x1b;BO\r"
                                     + "\x1b;BOX\r";

                // The header/footer text comes first, before any command, and is passed on exactly
                // as given, with no framing added.
                callaza_loc_ret += callaza_a_sHeaderFooter;
                // Shortened document: only the first table row is used, written as
                // ESC;kodfm;jc;text CR followed by its raw ft text. The document ends with KF
                // rather than K, and no mode command or column header is written. An empty table
                // throws IndexOutOfRangeException here.
                if (callaza_a_bSKRE){
                    DataRow callaza_loc_drTemp =  HodnotyPreTlac.Rows[0];
                    callaza_loc_sDiar = callaza_loc_drTemp["kodfm"].ToString();
                    callaza_loc_sDiar = "\x1b;" + callaza_loc_sDiar;
                    callaza_loc_sDiar += ";" + callaza_loc_drTemp["jc"].ToString() ;
                    callaza_loc_sDiar +=  ";" + callaza_loc_drTemp["text"].ToString() ;
                    callaza_loc_sDiar += "\r";
                    callaza_loc_sDiar += callaza_loc_drTemp["ft"].ToString() ;
                    // Only the item command is logged; an empty a_sLogFile turns logging off.
                    m_Log(a_sLogFile, callaza_loc_sDiar);
                    callaza_loc_ret += callaza_loc_sDiar;
                    callaza_loc_iRiadok++;
                    callaza_ref_sTemp = callaza_loc_ret;
                    // KF takes exactly six cash-card fields separated by ';'. A shorter array
                    // throws IndexOutOfRangeException, and extra elements are ignored.
                    callaza_loc_ret = callaza_ref_sTemp + "\x1b;KF;" + callaza_a_sCashCard[0] + ";" + callaza_a_sCashCard[1] + ";" + callaza_a_sCashCard[2]+ ";" + callaza_a_sCashCard[3] + ";" + callaza_a_sCashCard[4]+ ";" + callaza_a_sCashCard[5] + "\r";
                }
                else
                {
                    // Normal document: the mode command opens it, followed for IsEP2016 by the
                    // column header lines.
                    callaza_loc_ret += "\x1b;" + callaza_a_sMOD + "\r";
                    if (CALLAZA_Mng_FM.IsEP2016)
                        callaza_loc_ret += m_SetDocLineHeader(callaza_a_bSKRE);
                    // Rows are written in table order. For a row whose ln contains R1, an optional
                    // BeforeLineText precedes the item, and free text, batch or service data and
                    // LineText follow it. The optional columns are looked up first, so tables
                    // without them still work.
                    foreach (DataRow callaza_loc_drTemp in HodnotyPreTlac.Rows) {
                        if (callaza_loc_drTemp["ln"].ToString().IndexOf("R1") > -1)
                            if(HodnotyPreTlac.Columns.Contains("BeforeLineText")) 
                                if(callaza_loc_drTemp["BeforeLineText"].ToString() != "")
                                    callaza_loc_ret += callaza_loc_drTemp["BeforeLineText"].ToString();
                        string callaza_loc_ServSarze;
                        // A jc equal to the text "0" marks a row printed as two T lines, text then
                        // quantity, instead of an item command. The test is textual, so a value
                        // such as "0.00" is written as an item.
                        if (callaza_loc_drTemp["jc"].ToString() == "0")
                            callaza_loc_ret += CALLAZA_m_VratTextRiadokPreFM(callaza_loc_drTemp, ref callaza_loc_iRiadok);
                        else
                        {
                            callaza_loc_sDiar = callaza_loc_drTemp["kodfm"].ToString();
                            // Code LL is sent as L; other codes go through unchanged after ESC;.
                            callaza_loc_sDiar = callaza_loc_sDiar == "LL" ? "L" : callaza_loc_sDiar;
                            callaza_loc_sDiar = "\x1b;" + callaza_loc_sDiar;
                            // The fields after the code follow the table's column order for sdph,
                            // pk, jc and text. sdph is turned into a VAT letter using the rates in
                            // CALLAZA_Mng_FM.SadzbyDPH. An unmatched rate throws and aborts the
                            // document before anything is sent.
                            callaza_loc_sDiar += CALLAZA_m_VratRiadokPreFM(CALLAZA_Mng_FM.SadzbyDPH, callaza_loc_drTemp, false, callaza_a_bJCD);
                            callaza_loc_sDiar += "\r";
                            m_Log(a_sLogFile, callaza_loc_sDiar);
                            callaza_loc_ret += callaza_loc_sDiar;
                            callaza_loc_iRiadok++;
                        }

                        if (callaza_loc_drTemp["ln"].ToString().IndexOf("R1") > - 1)
                        {
                            // Free text is printed only when TlacFreeText is set and the ft value
                            // is non-empty, split into T lines of 38 characters.
                            callaza_loc_ret += CALLAZA_m_VratFreeTextPreFM(callaza_loc_drTemp["ft"].ToString());
                            // The batch/service key is ln with every R1 removed, so "R1123" gives
                            // "123". Only keys present in htSercisSarze add lines.
                            callaza_loc_ServSarze = callaza_loc_drTemp["ln"].ToString().Replace("R1", "");
                            if (callaza_a_htSercisSarze.ContainsKey(callaza_loc_ServSarze))
                                callaza_loc_ret += CALLAZA_m_VratSercisSarzePreFM(callaza_a_htSercisSarze[callaza_loc_ServSarze].ToString());
                            if (HodnotyPreTlac.Columns.Contains("LineText"))
                                if(callaza_loc_drTemp["LineText"].ToString() != "")
                                    callaza_loc_ret += callaza_loc_drTemp["LineText"].ToString();
                        }
                    }
                    callaza_ref_sTemp = callaza_loc_ret;
                    // K closes a normal document with the six cash-card fields; a shorter array
                    // throws here as it does for KF.
                    callaza_loc_ret = callaza_ref_sTemp + "\x1b;K;" + callaza_a_sCashCard[0] + ";" + callaza_a_sCashCard[1] + ";" + callaza_a_sCashCard[2] + ";" + callaza_a_sCashCard[3] + ";" + callaza_a_sCashCard[4] + ";" + callaza_a_sCashCard[5] + "\r";
                }

                // IsEP2016: IV queries for htHodnotyFM are appended after K and form part of the
                // left part that is written to the device. NacitajHodnotyZapisaneNaFM then sends
                // its own IV query per key and reads each reply before the right part is written.
                if (CALLAZA_Mng_FM.IsEP2016)
                {
                    string callaza_loc_sLvladacPart;
                    string callaza_loc_sRvladacPart;
                    callaza_loc_ret += CALLAZA_m_NaplnKlucePreCitanieFM(callaza_a_htHodnotyFM);
                    callaza_loc_sLvladacPart = callaza_loc_ret;
                    callaza_loc_sRvladacPart = "";
                    // Without an after-command, the cut and drawer codes follow the IV queries in
                    // the left part. With one, they move into the right part after the
                    // after-command.
                    if (callaza_a_sAfterCommand == "")
                    {
                        if (!CALLAZA_Mng_FM.BezRezaca) callaza_loc_ret += "\x1b;CUT\r";
                        if (!CALLAZA_Mng_FM.SuplikPredDokladom) callaza_loc_ret += callaza_loc_sSupl;
                    }
                    callaza_loc_sLvladacPart = callaza_loc_ret;
                    if (callaza_a_sAfterCommand != "")
                    {
                        callaza_loc_sRvladacPart = callaza_a_sAfterCommand;
                        if (!CALLAZA_Mng_FM.BezRezaca) callaza_loc_sRvladacPart += "\x1b;CUT\r";
                        if (!CALLAZA_Mng_FM.SuplikPredDokladom) callaza_loc_sRvladacPart += callaza_loc_sSupl;
                        // The right part is added to the combined text only so the export file
                        // shows the whole document. The device receives it in a separate write.
                        callaza_loc_ret += callaza_loc_sRvladacPart;
                    }
                    // The export copy holds the full combined text in file form, IV queries
                    // included.
                    if (CALLAZA_Mng_FM.ExportujEsc)
                    {
                        callaza_loc_sReto = CALLAZA_m_OdstranESCPridajLF(callaza_loc_ret); 
                        ExportujEscSekvenciuDoSuboru(callaza_loc_sReto, CALLAZA_Mng_FM.CestaKSuboru, callaza_a_sParameter);
                    }
                    // The sequence is left part, register read, right part. With ZapisFM off
                    // nothing is sent and htHodnotyFM stays as the caller passed it. VkladVyber,
                    // by contrast, reads in either case.
                    if (CALLAZA_Mng_FM.ZapisFM)
                    {
                        EasyPosWrites(callaza_loc_sLvladacPart);
                        NacitajHodnotyZapisaneNaFM(ref callaza_a_htHodnotyFM);
                        if (callaza_loc_sRvladacPart != "") EasyPosWrites(callaza_loc_sRvladacPart);
                    }
                }
                else
                {
                    // Other models: the after-command, then a cut unless BezRezaca, then drawer
                    // codes unless SuplikPredDokladom. The document contains no IV queries.
                    callaza_loc_ret += callaza_a_sAfterCommand;
                    if (!CALLAZA_Mng_FM.BezRezaca) callaza_loc_ret += "\x1b;CUT\r";
                    if (!CALLAZA_Mng_FM.SuplikPredDokladom) callaza_loc_ret += callaza_loc_sSupl;
                    if (CALLAZA_Mng_FM.ExportujEsc)
                    {
                        callaza_loc_sReto = CALLAZA_m_OdstranESCPridajLF(callaza_loc_ret); 
                        ExportujEscSekvenciuDoSuboru(callaza_loc_sReto, CALLAZA_Mng_FM.CestaKSuboru, callaza_a_sParameter);
                    }
                    // On other models the registers are read last, as TlacParagonFM_TS does.
                    if (CALLAZA_Mng_FM.ZapisFM)
                    {
                        // One write sends the whole document, then the register read follows; both
                        // depend on ZapisFM.
                        EasyPosWrites(callaza_loc_ret);
                        NacitajHodnotyZapisaneNaFM(ref callaza_a_htHodnotyFM);
                    }

                }
            }
            catch (Exception callaza_loc_ex) {
                throw callaza_loc_ex;
            }
        }

        /// <summary>
        /// Tlač storna paragónu.
        /// </summary>
        /// <param name="HodnotyPreTlac">hodnoty na tlac na FM
        /// kodfm
        /// jc
        /// pk
        /// text
        /// sdph
        /// </param>
        /// <param name="mod">mod paragonu T = test, I = cislo uctu, O = obsah kosika</param>
        /// <param name="callaza_a_sParameter">parameter</param>
        /// <param name="callaza_a_sKodFiskalu">ArrayList s hodnotami kod fiskalu pre hlavicku(N1), pre papiersku FP(N2), Datum a cas OKP(N3), cislo faktury(N12)</param>
        /// <param name="callaza_a_sCashCard">Doplnujuce info na tlac v pate dokladu [zadane c. karty/tržba/EET SelfBill = string.Empty/info o povinnosti vystavit FP/cislo overovacieho okna/datum OKP] </param>
        /// <param name="callaza_a_sHeaderFooter">Text na tlač v hlavičke / pätе paragónu</param>
        /// <param name="callaza_ref_htHodnotyFM">Hash table s konkretnimi hodnotami z registrov z FM. Kluce su uz napocitane a nie je ich potrebne vyplnat!</param>
        /// <param name="callaza_a_htSercisSarze">Hash table cisla sarze/cisla servisneho dokladu. Klucom je ID_TEMP.</param>
        /// <param name="callaza_a_bJCD">Ide o storno</param>
        /// <param name="callaza_a_bSKRE">Ide o skrateny doklad</param>
        public void StornoParagonuFM(DataTable HodnotyPreTlac, string mod, string callaza_a_sParameter, ArrayList callaza_a_sKodFiskalu, string[] callaza_a_sCashCard, string callaza_a_sHeaderFooter, ref Hashtable callaza_a_htHodnotyFM, Hashtable callaza_a_htSercisSarze, 
                                     bool callaza_a_bJCD, bool callaza_a_bSKRE, string callaza_a_sAfterCommand) {
            // Built the same way as TlacParagonFM but without the try block, logging or log file
            // parameter. The shortened and normal layouts, the IsEP2016 split and the register
            // read are identical, and exceptions propagate directly.
            string callaza_loc_sRet = "";
            string callaza_loc_sReturn = "";
            string callaza_loc_sDiar = "";
            string callaza_a_sMOD = VratEscSeqPreMod(mod);
            string callaza_loc_sSupl = "\x1b;BO\r"
                                 + "\x1b;BOX\r";
            callaza_loc_sRet += callaza_a_sHeaderFooter;
            int callaza_loc_iRiadok = 0;
            // Shortened document: first row only, ending with KF. An empty table throws
            // IndexOutOfRangeException.
            if (callaza_a_bSKRE){
                DataRow callaza_loc_drTemp =  HodnotyPreTlac.Rows[0];
                callaza_loc_sDiar = callaza_loc_drTemp["kodfm"].ToString();
                callaza_loc_sDiar = "\x1b;" + callaza_loc_sDiar;
                callaza_loc_sDiar += ";" + callaza_loc_drTemp["jc"].ToString() ;
                callaza_loc_sDiar +=  ";" + callaza_loc_drTemp["text"].ToString() ;
                callaza_loc_sDiar += "\r";
                callaza_loc_sDiar += callaza_loc_drTemp["ft"].ToString() ;
                callaza_loc_sRet += callaza_loc_sDiar;
                callaza_loc_iRiadok++;
                string callaza_ref_sTemp;
                callaza_ref_sTemp = callaza_loc_sRet;
                callaza_loc_sRet = callaza_ref_sTemp + "\x1b;KF;" + callaza_a_sCashCard[0] + ";" + callaza_a_sCashCard[1] + ";" + callaza_a_sCashCard[2]+ ";" + callaza_a_sCashCard[3] + ";" + callaza_a_sCashCard[4]+ ";" + callaza_a_sCashCard[5] + "\r";
            }
            else
            {
                // Mode command, then the column header for IsEP2016, then the rows in table order.
                callaza_loc_sRet += "\x1b;" + callaza_a_sMOD + "\r";
                if (CALLAZA_Mng_FM.IsEP2016)
                    callaza_loc_sRet += m_SetDocLineHeader(callaza_a_bSKRE);
                foreach (DataRow callaza_loc_drTemp in HodnotyPreTlac.Rows) {
                    if (callaza_loc_drTemp["ln"].ToString().IndexOf("R1") > -1)
                        if(HodnotyPreTlac.Columns.Contains("BeforeLineText")) 
                            if(callaza_loc_drTemp["BeforeLineText"].ToString() != "")
                                callaza_loc_sRet += callaza_loc_drTemp["BeforeLineText"].ToString();
                    string callaza_loc_ServSarze;
                    if (callaza_loc_drTemp["jc"].ToString() == "0")
                        callaza_loc_sRet += CALLAZA_m_VratTextRiadokPreFM(callaza_loc_drTemp, ref callaza_loc_iRiadok);
                    else
                    {
                        callaza_loc_sDiar = callaza_loc_drTemp["kodfm"].ToString();
                        callaza_loc_sDiar = callaza_loc_sDiar == "LL" ? "L" : callaza_loc_sDiar;
                        callaza_loc_sDiar = "\x1b;" + callaza_loc_sDiar;
                        // callaza_a_bJCD only changes which VAT letters are chosen: D/E/H/I
                        // instead of B/C/F/G. The row fields come from the same columns as for a
                        // normal document.
                        callaza_loc_sDiar += CALLAZA_m_VratRiadokPreFM(CALLAZA_Mng_FM.SadzbyDPH, callaza_loc_drTemp, false, callaza_a_bJCD);
                        callaza_loc_sDiar += "\r";
                        callaza_loc_sRet += callaza_loc_sDiar;
                        callaza_loc_iRiadok++;
                    }
                    if (callaza_loc_drTemp["ln"].ToString().IndexOf("R1") > - 1)
                    {
                        callaza_loc_sRet += CALLAZA_m_VratFreeTextPreFM(callaza_loc_drTemp["ft"].ToString());
                        callaza_loc_ServSarze = callaza_loc_drTemp["ln"].ToString().Replace("R1", "");
                        if (callaza_a_htSercisSarze.ContainsKey(callaza_loc_ServSarze))
                            callaza_loc_sRet += CALLAZA_m_VratSercisSarzePreFM(callaza_a_htSercisSarze[callaza_loc_ServSarze].ToString());
                        if (HodnotyPreTlac.Columns.Contains("LineText"))
                            if(callaza_loc_drTemp["LineText"].ToString() != "")
                                callaza_loc_sRet += callaza_loc_drTemp["LineText"].ToString();
                    }
                }
                // K with the six cash-card fields closes the normal layout.
                callaza_loc_sRet += "\x1b;K;" + callaza_a_sCashCard[0] + ";" + callaza_a_sCashCard[1] + ";" + callaza_a_sCashCard[2] + ";" + callaza_a_sCashCard[3] + ";" + callaza_a_sCashCard[4] + ";" + callaza_a_sCashCard[5] + "\r";
            }

            if (CALLAZA_Mng_FM.IsEP2016)
            {
                string callaza_loc_sLvladacPart;
                string callaza_loc_sRvladacPart;
                // IsEP2016: the IV queries follow K inside the left part written to the device.
                callaza_loc_sRet += CALLAZA_m_NaplnKlucePreCitanieFM(callaza_a_htHodnotyFM);

                callaza_loc_sLvladacPart = callaza_loc_sRet;
                callaza_loc_sRvladacPart = "";
                // Cut and drawer codes go into the left part when there is no after-command;
                // otherwise they follow the after-command in the right part.
                if (callaza_a_sAfterCommand == "")
                {
                    if (!CALLAZA_Mng_FM.BezRezaca) callaza_loc_sRet += "\x1b;CUT\r";
                    if (!CALLAZA_Mng_FM.SuplikPredDokladom) callaza_loc_sRet += callaza_loc_sSupl;
                }
                callaza_loc_sLvladacPart = callaza_loc_sRet;
                if (callaza_a_sAfterCommand != "")
                {
                    callaza_loc_sRvladacPart = callaza_a_sAfterCommand;
                    if (!CALLAZA_Mng_FM.BezRezaca) callaza_loc_sRvladacPart += "\x1b;CUT\r";
                    if (!CALLAZA_Mng_FM.SuplikPredDokladom) callaza_loc_sRvladacPart += callaza_loc_sSupl;
                    callaza_loc_sRet += callaza_loc_sRvladacPart;
                }
                if (CALLAZA_Mng_FM.ExportujEsc)
                {
                    callaza_loc_sReturn = CALLAZA_m_OdstranESCPridajLF(callaza_loc_sRet); 
                    ExportujEscSekvenciuDoSuboru(callaza_loc_sReturn, CALLAZA_Mng_FM.CestaKSuboru, callaza_a_sParameter);
                }
                // Left part, register read, then the right part if there is one. With ZapisFM off
                // nothing is sent or read.
                if (CALLAZA_Mng_FM.ZapisFM)
                {
                    EasyPosWrites(callaza_loc_sLvladacPart);
                    NacitajHodnotyZapisaneNaFM(ref callaza_a_htHodnotyFM);
                    if (callaza_loc_sRvladacPart != "") EasyPosWrites(callaza_loc_sRvladacPart);
                }
            }
            else
            {
                // Other models: one string with the after-command, cut and drawer codes, written
                // once before the register read.
                callaza_loc_sRet += callaza_a_sAfterCommand;
                if (!CALLAZA_Mng_FM.BezRezaca) callaza_loc_sRet += "\x1b;CUT\r";
                if (!CALLAZA_Mng_FM.SuplikPredDokladom) callaza_loc_sRet += callaza_loc_sSupl; 
                if (CALLAZA_Mng_FM.ExportujEsc)
                {
                    callaza_loc_sReturn = CALLAZA_m_OdstranESCPridajLF(callaza_loc_sRet); 
                    ExportujEscSekvenciuDoSuboru(callaza_loc_sReturn, CALLAZA_Mng_FM.CestaKSuboru, callaza_a_sParameter);
                }
                if (CALLAZA_Mng_FM.ZapisFM)
                {
                    EasyPosWrites(callaza_loc_sRet);
                    NacitajHodnotyZapisaneNaFM(ref callaza_a_htHodnotyFM);
                }
            }
        }

        /// <summary>
        /// Kopia paragonu podla discol cisla.
        /// </summary>
        /// <param name="callaza_a_sParameter">parameter</param>
        /// <param name="callaza_a_sCommand">prikaz</param>
        public void KopiaParagonFM(string callaza_a_sParameter, string callaza_a_sCommand) {

            string callaza_loc_sRet = "";
            string callaza_loc_returned = "";

            // The command text comes whole from the caller and is only framed with ESC; and CR. No
            // cut, drawer codes or register reads follow.
            callaza_loc_sRet += "\x1b;" + callaza_a_sCommand + "\r";
            if (CALLAZA_Mng_FM.ExportujEsc)
            {
                callaza_loc_returned = CALLAZA_m_OdstranESCPridajLF(callaza_loc_sRet); 
                ExportujEscSekvenciuDoSuboru(callaza_loc_returned, CALLAZA_Mng_FM.CestaKSuboru, callaza_a_sParameter);
            }
            // With ZapisFM off, only the export copy (if any) is produced.
            if (CALLAZA_Mng_FM.ZapisFM) EasyPosWrites(callaza_loc_sRet);
        }

        /// <summary>
        /// Tlač uzávierky/ denného účtu.
        /// </summary>
        /// <param name="callaza_a_sParameter">parameter</param>
        /// <param name="callaza_a_sCommand">command</param>
        /// <param name="callaza_a_htHodnotyPred">hash table s konkretnimi hodnotami po registroch z FM. Musia byt napocitane pred zapisom!</param>
        /// <param name="callaza_a_htHodnotyPo">hash table s konkretnimi hodnotami po registroch z FM. Obsahuje iba kluce a nie je ich potrebne vyplnat!</param>
        /// <param name="callaza_a_sRetU1U9">retazec obsahujuci U1 a/alebo U9</param>
        public void TlacUzavierkaFM(string callaza_a_sParameter, string callaza_a_sCommand, ref Hashtable callaza_a_htHodnotyPred, ref Hashtable callaza_a_htHodnotyPo, string callaza_a_sRetU1U9) { 
            
            // The caller's command, then a CUT unless BezRezaca, then BO and BOX unconditionally.
            string callaza_loc_sUdenUc = "\x1b;" + callaza_a_sCommand + "\r";
            if (!CALLAZA_Mng_FM.BezRezaca) callaza_loc_sUdenUc += "\x1b;CUT\r";
            callaza_loc_sUdenUc += "\x1b;BO\r";
            callaza_loc_sUdenUc += "\x1b;BOX\r";
            string callaza_loc_sTemp1;
            string callaza_loc_sTemp2;
            try {
                // The export copy lists IV queries for the before-keys, the callaza_a_sRetU1U9
                // text, the command and IV queries for the after-keys, in the order the steps
                // below run.
                if (CALLAZA_Mng_FM.ExportujEsc)
                {
                    callaza_loc_sTemp1 = "";
                    callaza_loc_sTemp1 += CALLAZA_m_NaplnKlucePreCitanieFM(callaza_a_htHodnotyPred);
                    callaza_loc_sTemp1 += callaza_a_sRetU1U9;
                    callaza_loc_sTemp1 += callaza_loc_sUdenUc;
                    callaza_loc_sTemp1 += CALLAZA_m_NaplnKlucePreCitanieFM(callaza_a_htHodnotyPo);
                    callaza_loc_sTemp2 = CALLAZA_m_OdstranESCPridajLF(callaza_loc_sTemp1); 
                    ExportujEscSekvenciuDoSuboru(callaza_loc_sTemp2, CALLAZA_Mng_FM.CestaKSuboru, callaza_a_sParameter);
                }
                // Read before, then the callaza_a_sRetU1U9 text and the command in one write, an
                // optional pause, then read after. Both reads run even with ZapisFM off.
                NacitajHodnotyZapisaneNaFM(ref callaza_a_htHodnotyPred);
                if (CALLAZA_Mng_FM.ZapisFM) EasyPosWrites(callaza_a_sRetU1U9 + callaza_loc_sUdenUc);
                // For IsEP2016 the thread blocks 5000 ms between the write and the after-read,
                // even when nothing was sent.
                if (CALLAZA_Mng_FM.IsEP2016) Thread.Sleep(5000);
                NacitajHodnotyZapisaneNaFM(ref callaza_a_htHodnotyPo);
            }
            catch (Exception callaza_loc_ex) {
                throw callaza_loc_ex;
            }
        }

        /// <summary>
        /// Tlaci posledny paragon FM. Kontrola chyb presunuta do suboru.
        /// </summary>
        /// <param name="callaza_a_sParameter">parameter</param>
        /// <param name="callaza_a_sCesta">cesta k OUT suboru</param>
        public void TlacPoslednyParagonFM_TS(string callaza_a_sParameter, string callaza_a_sCesta, int callaza_a_iCasovaSlucka, int callaza_a_iPocetPokusov) {

            try {
                // Old .out answers are deleted first, so the wait below can only pick up a reply
                // written after this call.
                CALLAZA_m_VymazOutSubory(callaza_a_sCesta, callaza_a_iCasovaSlucka);
                // The command is the bare text C, with no ESC; prefix and no line end. It goes
                // into the .IN file as is.
                string callaza_loc_sRet = "C";
                // Returns the expected .out path, which may not exist yet. A .zal copy is also
                // written when ExportujEsc is set and the parameter passes the filter.
                string callaza_loc_sFileOutput = ExportujEscSekvenciuDoSuboru_TS(callaza_loc_sRet, callaza_a_sCesta, callaza_a_sParameter);
                // Waits for OK in the answer; an error line is thrown with that line as the
                // message.
                VyhodnotenieChybVOUTSubore_TS(callaza_loc_sFileOutput, callaza_a_iCasovaSlucka, callaza_a_iPocetPokusov);
            }
            catch (Exception callaza_loc_ex) {
                // A message shaped like E, a digit, " : " and a code is rewritten by
                // CALLAZA_m_DecodeError into the readable text for that code, with the original in
                // brackets. For example, "E5 : 16" gets the text listed for 16. Other failures are
                // rethrown.
                if(callaza_loc_ex.Message.StartsWith("E") && Char.IsDigit(callaza_loc_ex.Message, 1) && callaza_loc_ex.Message.IndexOf(" : ") > 1)
                    throw new Exception(CALLAZA_m_DecodeError(callaza_loc_ex.Message));
                throw callaza_loc_ex;
            }
        }

        /// <summary>
        /// Vytvori kopiu KPVK. Kontrola chyb presunuta do suboru.
        /// </summary>
        /// <param name="callaza_a_sParameter">parameter</param>
        /// <param name="callaza_a_sYYYYMMDD">YYYYMMDD</param>
        /// <param name="callaza_a_sCesta">cesta k OUT suboru</param>
        /// <param name="callaza_a_iCasovaSlucka"></param>
        /// <param name="callaza_a_iPocetPokusov"></param>
        public void VytvorKopiuKP_TS(string callaza_a_sParameter, string callaza_a_sYYYYMMDD, string callaza_a_sCesta, int callaza_a_iCasovaSlucka, int callaza_a_iPocetPokusov) {
            try {
                CALLAZA_m_VymazOutSubory(callaza_a_sCesta, callaza_a_iCasovaSlucka);
                // Unlike VytvorKopiuKP, no C:\EasyPos prefix is added; the target is the date text
                // followed by SD.TX.
                string callaza_loc_sTlacUkCX = "\x1b;READSD;" + callaza_a_sYYYYMMDD + ";" + callaza_a_sYYYYMMDD + "SD.TX\r";
                string callaza_loc_sRet = "";
                callaza_loc_sRet += callaza_loc_sTlacUkCX;
                string callaza_loc_sTemp1;
                string callaza_loc_sTemp2;
                callaza_loc_sTemp1 = "";
                callaza_loc_sTemp1 += callaza_loc_sRet;
                // File form: ESC; removed and each CR turned into CR LF.
                callaza_loc_sTemp2 = CALLAZA_m_OdstranESCPridajLF(callaza_loc_sTemp1);
                // The .IN file is written with the encoding chosen by KodovanieBlocku, then the
                // .out path is returned for the wait.
                string callaza_loc_sFileOutput = ExportujEscSekvenciuDoSuboru_TS(callaza_loc_sTemp2, callaza_a_sCesta, callaza_a_sParameter);
                VyhodnotenieChybVOUTSubore_TS(callaza_loc_sFileOutput, callaza_a_iCasovaSlucka, callaza_a_iPocetPokusov);
            }
            catch (Exception callaza_loc_ex) {
                if(callaza_loc_ex.Message.StartsWith("E") && Char.IsDigit(callaza_loc_ex.Message, 1) && callaza_loc_ex.Message.IndexOf(" : ") > 1)
                    throw new Exception(CALLAZA_m_DecodeError(callaza_loc_ex.Message));
                throw callaza_loc_ex;
            }
        }

        /// <summary>
        /// Vyvolava metody na zapis/citanie vkladu alebo vyberu. Kontrola chyb presunuta do suboru.
        /// </summary>
        /// <param name="callaza_a_htHodnotyPred">Hash table s konkretnimi hodnotami po registroch z FM. Musia byt napocitane pred zapisom!</param>
        /// <param name="callaza_a_dSuma">Suma</param>
        /// <param name="callaza_a_htHodnotyPo">Hash table s konkretnimi hodnotami po registroch z FM. Obsahuje iba kluce - treba je napocitat!</param>
        /// <param name="callaza_a_sRetU1U9">Retazec obsahujuci U1 a/alebo U9</param>
        /// <param name="callaza_a_bCut">Treba drezat papier</param>
        public void VkladVyber_TS(string callaza_a_sParameter, ref Hashtable callaza_a_htHodnotyPred, decimal callaza_a_dSuma, ref Hashtable callaza_a_htHodnotyPo, string callaza_a_sRetU1U9, bool callaza_a_bCut, string callaza_a_sAfterCommand, string callaza_a_sCesta, int callaza_a_iCasovaSlucka, int callaza_a_iPocetPokusov) {
            try {
                // The amount is formatted under the current culture, as in VkladVyber.
                string callaza_loc_sVklVyb = "\x1b;V;" + callaza_a_dSuma.ToString() + "\r";
                if (CALLAZA_Mng_FM.IsEP2016)
                {
                    // IsEP2016: one file holds the before-queries, the callaza_a_sRetU1U9 text, V,
                    // optional cut and drawer codes, the after-queries, and then the after-command
                    // part. CALLAZA_m_SpracujPrikazFM2_TS splits the reply into before- and
                    // after-tables.
                    string callaza_loc_sLvloj = "";
                    callaza_loc_sLvloj += CALLAZA_m_NaplnKlucePreCitanieFM(callaza_a_htHodnotyPred);
                    callaza_loc_sLvloj += callaza_a_sRetU1U9;
                    callaza_loc_sLvloj += callaza_loc_sVklVyb;
                    if (callaza_a_sAfterCommand == "")
                    {
                        if (callaza_a_bCut)
                        {
                            if (!CALLAZA_Mng_FM.BezRezaca) callaza_loc_sLvloj += "\x1b;CUT\r";
                            callaza_loc_sLvloj += "\x1b;BO\r";
                            callaza_loc_sLvloj += "\x1b;BOX\r";
                        }
                    }
                    // The after-queries sit after V but before the after-command part, so their
                    // values are taken before the after-command runs.
                    callaza_loc_sLvloj += CALLAZA_m_NaplnKlucePreCitanieFM(callaza_a_htHodnotyPo);
                    string callaza_loc_sRvloj = "";
                    // Cut and drawer codes join the after-command part when there is one, and only
                    // if callaza_a_bCut is set.
                    if (callaza_a_sAfterCommand != "")
                    {
                        callaza_loc_sRvloj += callaza_a_sAfterCommand;
                        if (callaza_a_bCut)
                        {
                            if (!CALLAZA_Mng_FM.BezRezaca) callaza_loc_sRvloj += "\x1b;CUT\r";
                            callaza_loc_sRvloj += "\x1b;BO\r";
                            callaza_loc_sRvloj += "\x1b;BOX\r";
                        }
                    }
                    // Left and right parts are joined into a single file, in that order.
                    string callaza_loc_sRet = callaza_loc_sLvloj + callaza_loc_sRvloj;
                    string callaza_loc_sTemp2 = CALLAZA_m_OdstranESCPridajLF(callaza_loc_sRet);
                    CALLAZA_m_SpracujPrikazFM2_TS(ref callaza_a_htHodnotyPred, ref callaza_a_htHodnotyPo, callaza_loc_sTemp2, callaza_a_sParameter, callaza_a_sCesta, callaza_a_iCasovaSlucka, callaza_a_iPocetPokusov);
                }
                else
                {
                    // Other models: the after-command directly after V, then optional cut and
                    // drawer codes. The before- and after-queries wrap the whole command.
                    callaza_loc_sVklVyb += callaza_a_sAfterCommand;
                    if (callaza_a_bCut)
                    {
                        if (!CALLAZA_Mng_FM.BezRezaca) callaza_loc_sVklVyb += "\x1b;CUT\r";
                        callaza_loc_sVklVyb += "\x1b;BO\r";
                        callaza_loc_sVklVyb += "\x1b;BOX\r";
                    }
                    string callaza_loc_sRet = "";
                    callaza_loc_sRet += CALLAZA_m_NaplnKlucePreCitanieFM(callaza_a_htHodnotyPred);
                    callaza_loc_sRet += callaza_a_sRetU1U9;
                    callaza_loc_sRet += callaza_loc_sVklVyb;
                    callaza_loc_sRet += CALLAZA_m_NaplnKlucePreCitanieFM(callaza_a_htHodnotyPo);
                    string callaza_loc_sTemp2 = CALLAZA_m_OdstranESCPridajLF(callaza_loc_sRet);
                    // On success both tables are filled from the reply. On a count mismatch or an
                    // error line, the caller's tables stay untouched and an exception follows.
                    CALLAZA_m_SpracujPrikazFM2_TS(ref callaza_a_htHodnotyPred, ref callaza_a_htHodnotyPo, callaza_loc_sTemp2, callaza_a_sParameter, callaza_a_sCesta, callaza_a_iCasovaSlucka, callaza_a_iPocetPokusov);
                }
            }
            catch (Exception callaza_loc_ex) {
                if(callaza_loc_ex.Message.StartsWith("E") && Char.IsDigit(callaza_loc_ex.Message, 1) && callaza_loc_ex.Message.IndexOf(" : ") > 1)
                    throw new Exception(CALLAZA_m_DecodeError(callaza_loc_ex.Message));
                throw callaza_loc_ex;
            }
        }

        /// <summary>
        /// Nastavi sumy platidel od uzavierky XY. Kontrola chyb presunuta do suboru.
        /// </summary>
        /// <param name="callaza_a_htHodnotyPred">Hash table s konkretnimi hodnotami po registroch z FM. Musia byt napocitane pred zapisom!</param>
        /// <param name="callaza_a_alHodnoty">Arrays list s hodnotami</param>
        /// <param name="callaza_a_htHodnotyPo">Hash table s konkretnimi hodnotami po registroch z FM. Obsahuje iba kluce - treba je napocitat!</param>
        /// <param name="callaza_a_sRetU1U9">Retazec obsahujuci U1 a/alebo U9</param>
        /// <param name="callaza_a_bCut">Treba drezat papier</param>
        public void KorekciaPlatidiel_TS(string callaza_a_sParameter, ref Hashtable callaza_a_htHodnotyPred, ArrayList callaza_a_alHodnoty, ref Hashtable callaza_a_htHodnotyPo, string callaza_a_sRetU1U9, bool callaza_a_bCut, string callaza_a_sCesta, int callaza_a_iCasovaSlucka, int callaza_a_iPocetPokusov) {

            try {
                string callaza_loc_sKPlatidiel = "\x1b;KP";

                // Exactly six list items are used, in order; fewer throws
                // ArgumentOutOfRangeException before any file is written.
                callaza_loc_sKPlatidiel += ";" + callaza_a_alHodnoty[0].ToString();
                callaza_loc_sKPlatidiel += ";" + callaza_a_alHodnoty[1].ToString();
                callaza_loc_sKPlatidiel += ";" + callaza_a_alHodnoty[2].ToString();
                callaza_loc_sKPlatidiel += ";" + callaza_a_alHodnoty[3].ToString();
                callaza_loc_sKPlatidiel += ";" + callaza_a_alHodnoty[4].ToString();
                callaza_loc_sKPlatidiel += ";" + callaza_a_alHodnoty[5].ToString();
                callaza_loc_sKPlatidiel += "\r";
                if (callaza_a_bCut)
                {
                    if (!CALLAZA_Mng_FM.BezRezaca) callaza_loc_sKPlatidiel += "\x1b;CUT\r";
                    callaza_loc_sKPlatidiel += "\x1b;BO\r";
                    callaza_loc_sKPlatidiel += "\x1b;BOX\r";
                }
                string callaza_loc_sRet = "";
                // The before-queries, the callaza_a_sRetU1U9 text, the KP command and the
                // after-queries form one file. The reply fills both tables through
                // CALLAZA_m_SpracujPrikazFM2_TS.
                callaza_loc_sRet += CALLAZA_m_NaplnKlucePreCitanieFM(callaza_a_htHodnotyPred);
                callaza_loc_sRet += callaza_a_sRetU1U9;
                callaza_loc_sRet += callaza_loc_sKPlatidiel;
                callaza_loc_sRet += CALLAZA_m_NaplnKlucePreCitanieFM(callaza_a_htHodnotyPo);
                string callaza_loc_sTemp2 = CALLAZA_m_OdstranESCPridajLF(callaza_loc_sRet);
                CALLAZA_m_SpracujPrikazFM2_TS(ref callaza_a_htHodnotyPred, ref callaza_a_htHodnotyPo, callaza_loc_sTemp2, callaza_a_sParameter, callaza_a_sCesta, callaza_a_iCasovaSlucka, callaza_a_iPocetPokusov);
            }
            catch (Exception callaza_loc_ex) {
                if(callaza_loc_ex.Message.StartsWith("E") && Char.IsDigit(callaza_loc_ex.Message, 1) && callaza_loc_ex.Message.IndexOf(" : ") > 1)
                    throw new Exception(CALLAZA_m_DecodeError(callaza_loc_ex.Message));
                throw callaza_loc_ex;
            }
        }

        /// <summary>
        /// Otvorenie suplikem. Kontrola chyb presunuta do suboru.
        /// </summary>
        /// <param name="callaza_a_sParameter"></param>
        /// <param name="callaza_a_sCesta"></param>
        /// <param name="callaza_a_iCasovaSlucka"></param>
        /// <param name="callaza_a_iPocetPokusov"></param>
        public void OtvorSuplik_TS(string callaza_a_sParameter, string callaza_a_sCesta, int callaza_a_iCasovaSlucka, int callaza_a_iPocetPokusov) {

            try {
                string callaza_loc_sOpen = "\x1b;BO\r";
                callaza_loc_sOpen += "\x1b;BOX\r";
                // Empty tables mean the reply must carry OK and no value lines; any value line
                // breaks the zero-count check in CALLAZA_m_SpracujPrikazFM2_TS.
                Hashtable callaza_loc_htHodnotyPred = new Hashtable();
                Hashtable callaza_loc_htHodnotyPo = new Hashtable();
                string callaza_loc_sRet = "";
                callaza_loc_sRet += callaza_loc_sOpen;
                // File form of the two drawer codes; no cut is added.
                string callaza_loc_sTemp2 = CALLAZA_m_OdstranESCPridajLF(callaza_loc_sRet);
                CALLAZA_m_SpracujPrikazFM2_TS(ref callaza_loc_htHodnotyPred, ref callaza_loc_htHodnotyPo, callaza_loc_sTemp2, callaza_a_sParameter, callaza_a_sCesta, callaza_a_iCasovaSlucka, callaza_a_iPocetPokusov);
            }
            catch (Exception callaza_loc_ex) {
                if(callaza_loc_ex.Message.StartsWith("E") && Char.IsDigit(callaza_loc_ex.Message, 1) && callaza_loc_ex.Message.IndexOf(" : ") > 1)
                    throw new Exception(CALLAZA_m_DecodeError(callaza_loc_ex.Message));
                throw callaza_loc_ex;
            }
        }

        /// <summary>
        /// Vypise text na display. Kontrola chyb presunuta do suboru.
        /// </summary>
        /// <param name="callaza_a_sText1">text riadku 1</param>
        /// <param name="callaza_a_sText2">text riadku 2</param>
        public void Display_TS(string callaza_a_sParameter, string callaza_a_sText1, string callaza_a_sText2, string callaza_a_sCesta, int callaza_a_iCasovaSlucka, int callaza_a_iPocetPokusov) {

            try {
                string callaza_loc_sDisplay = "\x1b;DISPLAY;1;callaza_parameter1\r";
                callaza_loc_sDisplay += "\x1b;DISPLAY;2;callaza_parameter2\r";
                // Placeholder substitution as in Display, with no length limit on either text.
                callaza_loc_sDisplay = callaza_loc_sDisplay.Replace("callaza_parameter1", callaza_a_sText1);
                callaza_loc_sDisplay = callaza_loc_sDisplay.Replace("callaza_parameter2", callaza_a_sText2);
                // Empty tables, so the reply is accepted only when it has OK and no value lines.
                Hashtable callaza_loc_htHodnotyPred = new Hashtable();
                Hashtable callaza_loc_htHodnotyPo = new Hashtable();
                string callaza_loc_sRet = "";
                // Diacritics are stripped here, and CALLAZA_m_SpracujPrikazFM2_TS then converts
                // the text again according to KodovanieBlocku.
                callaza_loc_sRet += CALLAZA_m_ConvertString(callaza_loc_sDisplay);
                string callaza_loc_sTemp2 = CALLAZA_m_OdstranESCPridajLF(callaza_loc_sRet);
                CALLAZA_m_SpracujPrikazFM2_TS(ref callaza_loc_htHodnotyPred, ref callaza_loc_htHodnotyPo, callaza_loc_sTemp2, callaza_a_sParameter, callaza_a_sCesta, callaza_a_iCasovaSlucka, callaza_a_iPocetPokusov);
            }
            catch (Exception callaza_loc_ex) {
                if(callaza_loc_ex.Message.StartsWith("E") && Char.IsDigit(callaza_loc_ex.Message, 1) && callaza_loc_ex.Message.IndexOf(" : ") > 1)
                    throw new Exception(CALLAZA_m_DecodeError(callaza_loc_ex.Message));
                throw callaza_loc_ex;
            }
        }

        /// <summary>
        /// Vytlaci vsetky hodnoty v ArrayList-e na FM. Kontrola chyb presunuta do suboru.
        /// </summary>
        public void TlacText_TS(string callaza_a_sParameter, ArrayList callaza_a_alHodnoty, string callaza_a_sCesta, int callaza_a_iCasovaSlucka, int callaza_a_iPocetPokusov) {

            try {
                string callaza_loc_sText = "\x1b;T;callaza_parameter\r";
                Hashtable callaza_loc_htHodnotyPred = new Hashtable();
                Hashtable callaza_loc_htHodnotyPo = new Hashtable();
                string callaza_loc_sRet = "";
                // With an empty list no file is written, and the method returns without error or
                // exchange.
                if (callaza_a_alHodnoty.Count > 0)
                {
                    string callaza_loc_sNaso;
                    for (int callaza_loc_iI = 0; callaza_loc_iI < callaza_a_alHodnoty.Count; callaza_loc_iI++)
                    {
                        callaza_loc_sNaso = callaza_a_alHodnoty[callaza_loc_iI].ToString();
                        // %%% items become raw commands and other items become T lines, as in
                        // TlacText.
                        if (callaza_loc_sNaso.StartsWith("%%%"))
                        {
                            callaza_loc_sNaso = callaza_loc_sNaso.Replace("%%%", "\x1b;");
                            callaza_loc_sNaso += "\r";
                            callaza_loc_sRet += callaza_loc_sNaso;
                        }
                        else
                        {
                            callaza_loc_sRet += callaza_loc_sText.Replace("callaza_parameter", callaza_loc_sNaso);
                        }
                    }

                    // IsEP2016 turns T into TN and wraps the block in SN and KN, as in TlacText.
                    if (CALLAZA_Mng_FM.IsEP2016)
                    {
                        callaza_loc_sRet = callaza_loc_sRet.Replace("\x1b;T;", "\x1b;TN;");
                        callaza_loc_sRet = "\x1b;SN\r" + callaza_loc_sRet + "\x1b;KN\r";
                    }

                    if (!CALLAZA_Mng_FM.BezRezaca) callaza_loc_sRet += "\x1b;CUT\r";
                    callaza_loc_sRet += "\x1b;BO\r";
                    callaza_loc_sRet += "\x1b;BOX\r";
                    // File form of the block. The exchange uses empty tables, so only OK with no
                    // value lines is accepted.
                    string callaza_loc_sTemp2 = CALLAZA_m_OdstranESCPridajLF(callaza_loc_sRet);
                    CALLAZA_m_SpracujPrikazFM2_TS(ref callaza_loc_htHodnotyPred, ref callaza_loc_htHodnotyPo, callaza_loc_sTemp2, callaza_a_sParameter, callaza_a_sCesta, callaza_a_iCasovaSlucka, callaza_a_iPocetPokusov);
                }
            }
            catch (Exception callaza_loc_ex) {
                if(callaza_loc_ex.Message.StartsWith("E") && Char.IsDigit(callaza_loc_ex.Message, 1) && callaza_loc_ex.Message.IndexOf(" : ") > 1)
                    throw new Exception(CALLAZA_m_DecodeError(callaza_loc_ex.Message));
                throw callaza_loc_ex;
            }
        }

        /// <summary>
        /// Nastavi TestMode na true/false. Kontrola chyb presunuta do suboru.
        /// </summary>
        /// <param name="callaza_a_bTest">hodnota testmodu</param>
        /// <param name="callaza_a_htHodnotyPo">Hash table s konkretnimi hodnotami po registroch z FM. Obsahuje iba kluce - treba je napocitat!</param>
        public void NastavTestRezim_TS(bool callaza_a_bTest, string callaza_a_sParameter, ref Hashtable callaza_a_htHodnotyPo, string callaza_a_sCesta, int callaza_a_iCasovaSlucka, int callaza_a_iPocetPokusov) {

            try {
                string callaza_loc_sTestMode = "\x1b;STTEST;" + (callaza_a_bTest ? "1" : "0") + "\r";
                // No before-keys, so the number of value lines in the reply must equal the number
                // of after-keys.
                Hashtable callaza_loc_htHodnotyPred = new Hashtable();
                string callaza_loc_sRet = "";
                callaza_loc_sRet += callaza_loc_sTestMode;
                // IV queries for the after-keys follow STTEST in the same file.
                callaza_loc_sRet += CALLAZA_m_NaplnKlucePreCitanieFM(callaza_a_htHodnotyPo);
                string callaza_loc_sTemp2 = CALLAZA_m_OdstranESCPridajLF(callaza_loc_sRet);
                // On success htHodnotyPo is refilled with the reply's values; otherwise it keeps
                // the caller's table.
                CALLAZA_m_SpracujPrikazFM2_TS(ref callaza_loc_htHodnotyPred, ref callaza_a_htHodnotyPo, callaza_loc_sTemp2, callaza_a_sParameter, callaza_a_sCesta, callaza_a_iCasovaSlucka, callaza_a_iPocetPokusov);
            }
            catch (Exception callaza_loc_ex) {
                if(callaza_loc_ex.Message.StartsWith("E") && Char.IsDigit(callaza_loc_ex.Message, 1) && callaza_loc_ex.Message.IndexOf(" : ") > 1)
                    throw new Exception(CALLAZA_m_DecodeError(callaza_loc_ex.Message));
                throw callaza_loc_ex;
            }
        }

        /// <summary>
        /// Nastavi datum a cas. Kontrola chyb presunuta do suboru.
        /// </summary>
        /// <param name="callaza_a_sHeslo">heslo pre servis</param>
        public bool NastavCas_TS(string callaza_a_sHeslo, string callaza_a_sParameter, string callaza_a_sCesta, int callaza_a_iCasovaSlucka, int callaza_a_iPocetPokusov) {
            bool callaza_loc_bRet = false;

            try {
                // Same time format as NastavCas: hours;minutes;seconds;day;month;four-digit year,
                // invariant culture.
                string callaza_loc_sDatum = System.DateTime.Now.ToString("HH;mm;ss;dd;MM;yyyy", DateTimeFormatInfo.InvariantInfo);
                string callaza_loc_sSettime = "\x1b;STDATETIME;" + callaza_a_sHeslo + ";" + callaza_loc_sDatum + "\r";
                Hashtable callaza_loc_htHodnotyOld;
                Hashtable callaza_loc_htHodnoty;
                int callaza_loc_iRegHodnot;
                // An empty before-table and a one-key after-table for GetValue.CasModulu.
                callaza_loc_htHodnotyOld = new Hashtable();
                callaza_loc_htHodnoty = new Hashtable();
                callaza_loc_htHodnoty.Add(GetValue.CasModulu, "");
                callaza_loc_iRegHodnot = callaza_loc_htHodnoty.Count;
                string callaza_loc_sRet = "";
                callaza_loc_sRet += callaza_loc_sSettime;
                // The clock query follows STDATETIME in the same file, so the reply carries the
                // module time after it was set.
                callaza_loc_sRet += CALLAZA_m_NaplnKlucePreCitanieFM(callaza_loc_htHodnoty);
                string callaza_loc_sTemp2 = CALLAZA_m_OdstranESCPridajLF(callaza_loc_sRet);
                // Success refills htHodnoty with the reply value. Any exception, including a
                // communication failure, is swallowed by the catch-all and gives false.
                CALLAZA_m_SpracujPrikazFM2_TS(ref callaza_loc_htHodnotyOld, ref callaza_loc_htHodnoty, callaza_loc_sTemp2, callaza_a_sParameter, callaza_a_sCesta, callaza_a_iCasovaSlucka, callaza_a_iPocetPokusov);

                if (callaza_loc_htHodnoty.Count == callaza_loc_iRegHodnot) {
                    string callaza_loc_sCasModul = callaza_loc_htHodnoty[GetValue.CasModulu].ToString();
                    string[] callaza_loc_aDatum = callaza_loc_sDatum.Split(new char[]{';'});
                    string callaza_loc_sPort = callaza_loc_aDatum[3] + "." + callaza_loc_aDatum[4] + "." + callaza_loc_aDatum[5] + " " + callaza_loc_aDatum[0] + ":" + callaza_loc_aDatum[1] + ":" + callaza_loc_aDatum[2];

                    // Compared down to minutes, as in NastavCas; a reply shorter than 16
                    // characters throws and ends as false.
                    callaza_loc_bRet = (callaza_loc_sCasModul.Substring(0, 16) == callaza_loc_sPort.Substring(0, 16));
                }
            }
            catch { }

            return callaza_loc_bRet;
        }

        /// <summary>
        /// Dotlacenie kopie denneho uctu. Kontrola chyb presunuta do suboru.
        /// </summary>
        /// <param name="callaza_a_sParameter">parameter</param>
        /// <param name="callaza_a_sValue">datum</param>
        /// <param name="callaza_a_sCesta">cesta k OUT suboru</param>
        public void KopiaDU_TS(string callaza_a_sParameter, string callaza_a_sValue, string callaza_a_sCesta, int callaza_a_iCasovaSlucka, int callaza_a_iPocetPokusov) {

            try {
                // ESC;CDI with the given value, then a CUT unless BezRezaca, in one file with no
                // register queries.
                string callaza_loc_sKopiaDU = "\x1b;CDI;" + callaza_a_sValue + "\r";
                Hashtable callaza_loc_htHodnotyPred = new Hashtable();
                Hashtable callaza_loc_htHodnotyPo = new Hashtable();
                string callaza_loc_sRet = "";
                callaza_loc_sRet += callaza_loc_sKopiaDU;
                if (!CALLAZA_Mng_FM.BezRezaca) callaza_loc_sRet += "\x1b;CUT\r";
                string callaza_loc_sTemp2 = CALLAZA_m_OdstranESCPridajLF(callaza_loc_sRet);
                // Empty tables, so only OK with no value lines passes.
                CALLAZA_m_SpracujPrikazFM2_TS(ref callaza_loc_htHodnotyPred, ref callaza_loc_htHodnotyPo, callaza_loc_sTemp2, callaza_a_sParameter, callaza_a_sCesta, callaza_a_iCasovaSlucka, callaza_a_iPocetPokusov);
            }
            catch (Exception callaza_loc_ex) {
                if(callaza_loc_ex.Message.StartsWith("E") && Char.IsDigit(callaza_loc_ex.Message, 1) && callaza_loc_ex.Message.IndexOf(" : ") > 1)
                    throw new Exception(CALLAZA_m_DecodeError(callaza_loc_ex.Message));
                throw callaza_loc_ex;
            }
        }

        /// <summary>
        /// Tlač paragónu. Kontrola chyb presunuta do suboru.
        /// </summary>
        /// <param name="HodnotyPreTlac">hodnoty na tlac na FM
        /// kodfm
        /// jc
        /// pk
        /// text
        /// sdph
        /// </param>
        /// <param name="mod">mod paragonu T = test, I = cislo uctu, O = obsah kosika</param>
        /// <param name="callaza_a_sParameter">parameter</param>
        /// <param name="callaza_a_iCasovaSlucka"></param>
        /// <param name="callaza_a_iPocetPokusov"></param>
        /// <param name="callaza_a_sKodFiskalu">ArrayList s hodnotami kod fiskalu pre hlavicku(N1), pre papiersku FP(N2), Datum a cas OKP(N3), cislo faktury(N12)</param>
        /// <param name="callaza_a_sCashCard">Doplnujuce info na tlac v pate dokladu [zadane c. karty/tržba/EET SelfBill = string.Empty/info o povinnosti vystavit FP/cislo overovacieho okna/datum OKP] </param>
        /// <param name="callaza_a_sHeaderFooter">Text na tlač v hlavičke / pätе paragónu</param>
        /// <param name="callaza_ref_htHodnotyFM">Hash table s konkretnimi hodnotami z registrov z FM. Kluce su uz napocitane a nie je ich potrebne vyplnat!</param>
        /// <param name="callaza_a_htSercisSarze">Hash table cisla sarze/cisla servisneho dokladu. Klucom je ID_TEMP.</param>
        /// <param name="callaza_a_bJCD">Ide o storno</param>
        /// <param name="callaza_a_bSKRE">Ide o skrateny doklad</param>
        public void TlacParagonFM_TS(DataTable HodnotyPreTlac, string mod, string callaza_a_sCesta, string callaza_a_sParameter, 
                                     int callaza_a_iCasovaSlucka, int callaza_a_iPocetPokusov, ArrayList callaza_a_sKodFiskalu, string[] callaza_a_sCashCard, string callaza_a_sHeaderFooter, ref Hashtable callaza_a_htHodnotyFM, Hashtable callaza_a_htSercisSarze, 
                                     bool callaza_a_bJCD, bool callaza_a_bSKRE, string callaza_a_sAfterCommand, string a_sLogFile) {
            // Builds the same document text as TlacParagonFM, then sends it as one file and reads
            // the registers from the same reply instead of calling the library.
            string callaza_loc_ret = "";
            string callaza_loc_sReto = "";
            string callaza_loc_sDiar = "";
            string callaza_a_sMOD = VratEscSeqPreMod(mod);
            int callaza_loc_iRiadok = 0;

            try {
                string callaza_ref_sTemp;
                 
                string callaza_loc_sSupl = "\x1b;BO\r"
                                     + "\x1b;BOX\r";

                callaza_loc_ret += callaza_a_sHeaderFooter;
                // Shortened layout: first row only, ending with KF; an empty table throws
                // IndexOutOfRangeException before any file is written.
                if (callaza_a_bSKRE){
                    DataRow callaza_loc_drTemp =  HodnotyPreTlac.Rows[0];
                    callaza_loc_sDiar = callaza_loc_drTemp["kodfm"].ToString();
                    callaza_loc_sDiar = "\x1b;" + callaza_loc_sDiar;
                    callaza_loc_sDiar += ";" + callaza_loc_drTemp["jc"].ToString() ;
                    callaza_loc_sDiar +=  ";" + callaza_loc_drTemp["text"].ToString() ;
                    callaza_loc_sDiar += "\r";
                    callaza_loc_sDiar += callaza_loc_drTemp["ft"].ToString() ;
                    // Logged to a_sLogFile when one is given.
                    m_Log(a_sLogFile, callaza_loc_sDiar);
                    callaza_loc_ret += callaza_loc_sDiar;
                    callaza_loc_iRiadok++;
                    callaza_ref_sTemp = callaza_loc_ret;
                    callaza_loc_ret = callaza_ref_sTemp + "\x1b;KF;" + callaza_a_sCashCard[0] + ";" + callaza_a_sCashCard[1] + ";" + callaza_a_sCashCard[2]+ ";" + callaza_a_sCashCard[3] + ";" + callaza_a_sCashCard[4]+ ";" + callaza_a_sCashCard[5] + "\r";
                }
                else
                {
                    // Mode command, then the column header for IsEP2016.
                    callaza_loc_ret += "\x1b;" + callaza_a_sMOD + "\r";
                    if (CALLAZA_Mng_FM.IsEP2016)
                        callaza_loc_ret += m_SetDocLineHeader(callaza_a_bSKRE);
                    foreach (DataRow callaza_loc_drTemp in HodnotyPreTlac.Rows) {
                        if (callaza_loc_drTemp["ln"].ToString().IndexOf("R1") > -1)
                            if(HodnotyPreTlac.Columns.Contains("BeforeLineText")) 
                                if(callaza_loc_drTemp["BeforeLineText"].ToString() != "")
                                    callaza_loc_ret += callaza_loc_drTemp["BeforeLineText"].ToString();
                        string callaza_loc_ServSarze;
                        // Text-only rows for jc "0", item commands otherwise, with LL sent as L.
                        if (callaza_loc_drTemp["jc"].ToString() == "0")
                            callaza_loc_ret += CALLAZA_m_VratTextRiadokPreFM(callaza_loc_drTemp, ref callaza_loc_iRiadok);
                        else
                        {
                            callaza_loc_sDiar = callaza_loc_drTemp["kodfm"].ToString();
                            callaza_loc_sDiar = callaza_loc_sDiar == "LL" ? "L" : callaza_loc_sDiar;
                            callaza_loc_sDiar = "\x1b;" + callaza_loc_sDiar;
                            callaza_loc_sDiar += CALLAZA_m_VratRiadokPreFM(CALLAZA_Mng_FM.SadzbyDPH, callaza_loc_drTemp, false, callaza_a_bJCD);
                            callaza_loc_sDiar += "\r";
                            m_Log(a_sLogFile, callaza_loc_sDiar);
                            callaza_loc_ret += callaza_loc_sDiar;
                            callaza_loc_iRiadok++;
                        }

                        // Free text, batch/service data and LineText follow rows whose ln contains
                        // R1.
                        if (callaza_loc_drTemp["ln"].ToString().IndexOf("R1") > - 1)
                        {
                            callaza_loc_ret += CALLAZA_m_VratFreeTextPreFM(callaza_loc_drTemp["ft"].ToString());
                            callaza_loc_ServSarze = callaza_loc_drTemp["ln"].ToString().Replace("R1", "");
                            if (callaza_a_htSercisSarze.ContainsKey(callaza_loc_ServSarze))
                                callaza_loc_ret += CALLAZA_m_VratSercisSarzePreFM(callaza_a_htSercisSarze[callaza_loc_ServSarze].ToString());
                            if (HodnotyPreTlac.Columns.Contains("LineText"))
                                if(callaza_loc_drTemp["LineText"].ToString() != "")
                                    callaza_loc_ret += callaza_loc_drTemp["LineText"].ToString();
                        }
                    }
                    callaza_ref_sTemp = callaza_loc_ret;
                    callaza_loc_ret = callaza_ref_sTemp + "\x1b;K;" + callaza_a_sCashCard[0] + ";" + callaza_a_sCashCard[1] + ";" + callaza_a_sCashCard[2] + ";" + callaza_a_sCashCard[3] + ";" + callaza_a_sCashCard[4] + ";" + callaza_a_sCashCard[5] + "\r";
                }

                // IsEP2016: the IV queries come right after K, before the after-command, cut and
                // drawer codes, so the register values are captured before those run.
                if (CALLAZA_Mng_FM.IsEP2016)
                {
                    callaza_loc_ret += CALLAZA_m_NaplnKlucePreCitanieFM(callaza_a_htHodnotyFM);
                    callaza_loc_ret += callaza_a_sAfterCommand;
                    if (!CALLAZA_Mng_FM.BezRezaca) callaza_loc_ret += "\x1b;CUT\r";
                    if (!CALLAZA_Mng_FM.SuplikPredDokladom) callaza_loc_ret += callaza_loc_sSupl;
                }
                else
                {
                    // Other models: after-command, cut and drawer codes first, IV queries last.
                    callaza_loc_ret += callaza_a_sAfterCommand;
                    if (!CALLAZA_Mng_FM.BezRezaca) callaza_loc_ret += "\x1b;CUT\r";
                    if (!CALLAZA_Mng_FM.SuplikPredDokladom) callaza_loc_ret += callaza_loc_sSupl;
                    callaza_loc_ret += CALLAZA_m_NaplnKlucePreCitanieFM(callaza_a_htHodnotyFM);
                }
                // File form of the whole document.
                callaza_loc_sReto = CALLAZA_m_OdstranESCPridajLF(callaza_loc_ret); 
                // One exchange: the file is written, and the reply must hold OK and exactly one
                // value line per key of htHodnotyFM. On success the caller's table is replaced;
                // otherwise an exception is thrown.
                CALLAZA_m_SpracujPrikazFM_TS(ref callaza_a_htHodnotyFM, callaza_loc_sReto, callaza_a_sParameter, callaza_a_sCesta, callaza_a_iCasovaSlucka, callaza_a_iPocetPokusov, a_sLogFile);
            }
            catch (Exception callaza_loc_ex) {
                if(callaza_loc_ex.Message.StartsWith("E") && Char.IsDigit(callaza_loc_ex.Message, 1) && callaza_loc_ex.Message.IndexOf(" : ") > 1)
                    throw new Exception(CALLAZA_m_DecodeError(callaza_loc_ex.Message));
                throw callaza_loc_ex;
            }
        }

        /// <summary>
        /// Tlač storna paragónu. Kontrola chyb presunuta do suboru.
        /// </summary>
        /// <param name="HodnotyPreTlac">hodnoty na tlac na FM
        /// kodfm
        /// jc
        /// pk
        /// text
        /// sdph
        /// </param>
        /// <param name="mod">mod paragonu T = test, I = cislo uctu, O = obsah kosika</param>
        /// <param name="callaza_a_sParameter"></param>
        /// <param name="callaza_a_iCasovaSlucka"></param>
        /// <param name="callaza_a_iPocetPokusov"></param>
        /// <param name="callaza_a_sKodFiskalu">ArrayList s hodnotami kod fiskalu pre hlavicku(N1), pre papiersku FP(N2), Datum a cas OKP(N3), cislo faktury(N12)</param>
        /// <param name="callaza_a_sCashCard">Doplnujuce info na tlac v pate dokladu [zadane c. karty/tržba/EET SelfBill = string.Empty/info o povinnosti vystavit FP/cislo overovacieho okna/datum OKP] </param>
        /// <param name="callaza_a_sHeaderFooter">Text na tlač v hlavičke / pätе paragónu</param>
        /// <param name="callaza_ref_htHodnotyFM">Hash table s konkretnimi hodnotami z registrov z FM. Kluce su uz napocitane a nie je ich potrebne vyplnat!</param>
        /// <param name="callaza_a_htSercisSarze">Hash table cisla sarze/cisla servisneho dokladu. Klucom je ID_TEMP.</param>
        /// <param name="callaza_a_bJCD">Ide o storno</param>
        /// <param name="callaza_a_bSKRE">Ide o skrateny doklad</param>
        public void StornoParagonuFM_TS(DataTable HodnotyPreTlac, string mod, string callaza_a_sCesta, string callaza_a_sParameter, 
                                        int callaza_a_iCasovaSlucka, int callaza_a_iPocetPokusov, ArrayList callaza_a_sKodFiskalu, string[] callaza_a_sCashCard, string callaza_a_sHeaderFooter, ref Hashtable callaza_a_htHodnotyFM, Hashtable callaza_a_htSercisSarze, 
                                        bool callaza_a_bJCD, bool callaza_a_bSKRE, string callaza_a_sAfterCommand) {
            // Same layout as TlacParagonFM_TS without logging; callaza_a_bJCD switches the VAT
            // letters to D/E/H/I.
            string callaza_loc_ret = "";
            string callaza_loc_sReto = "";
            string callaza_loc_sDiar = "";
            string callaza_a_sMOD = VratEscSeqPreMod(mod);
            string callaza_loc_sSupl = "\x1b;BO\r"
                                 + "\x1b;BOX\r";
            callaza_loc_ret += callaza_a_sHeaderFooter;
            int callaza_loc_iRiadok = 0;
            try {
                // Shortened layout with KF, first row only.
                if (callaza_a_bSKRE){
                    DataRow callaza_loc_drTemp =  HodnotyPreTlac.Rows[0];
                    callaza_loc_sDiar = callaza_loc_drTemp["kodfm"].ToString();
                    callaza_loc_sDiar = "\x1b;" + callaza_loc_sDiar;
                    callaza_loc_sDiar += ";" + callaza_loc_drTemp["jc"].ToString() ;
                    callaza_loc_sDiar +=  ";" + callaza_loc_drTemp["text"].ToString() ;
                    callaza_loc_sDiar += "\r";
                    callaza_loc_sDiar += callaza_loc_drTemp["ft"].ToString() ;
                    callaza_loc_ret += callaza_loc_sDiar;
                    callaza_loc_iRiadok++;
                    string callaza_ref_sTemp;
                    callaza_ref_sTemp = callaza_loc_ret;
                    callaza_loc_ret = callaza_ref_sTemp + "\x1b;KF;" + callaza_a_sCashCard[0] + ";" + callaza_a_sCashCard[1] + ";" + callaza_a_sCashCard[2]+ ";" + callaza_a_sCashCard[3] + ";" + callaza_a_sCashCard[4]+ ";" + callaza_a_sCashCard[5] + "\r";
                }
                else
                {
                    callaza_loc_ret += "\x1b;" + callaza_a_sMOD + "\r";
                    if (CALLAZA_Mng_FM.IsEP2016)
                        callaza_loc_ret += m_SetDocLineHeader(callaza_a_bSKRE);
                    // Rows in table order, text-only for jc "0".
                    foreach (DataRow callaza_loc_drTemp in HodnotyPreTlac.Rows) {
                        if (callaza_loc_drTemp["ln"].ToString().IndexOf("R1") > -1)
                            if(HodnotyPreTlac.Columns.Contains("BeforeLineText")) 
                                if(callaza_loc_drTemp["BeforeLineText"].ToString() != "")
                                    callaza_loc_ret += callaza_loc_drTemp["BeforeLineText"].ToString();
                        string callaza_loc_ServSarze;
                        if (callaza_loc_drTemp["jc"].ToString() == "0")
                            callaza_loc_ret += CALLAZA_m_VratTextRiadokPreFM(callaza_loc_drTemp, ref callaza_loc_iRiadok);
                        else
                        {
                            callaza_loc_sDiar = callaza_loc_drTemp["kodfm"].ToString();
                            callaza_loc_sDiar = callaza_loc_sDiar == "LL" ? "L" : callaza_loc_sDiar;
                            callaza_loc_sDiar = "\x1b;" + callaza_loc_sDiar;
                            callaza_loc_sDiar += CALLAZA_m_VratRiadokPreFM(CALLAZA_Mng_FM.SadzbyDPH, callaza_loc_drTemp, false, callaza_a_bJCD);
                            callaza_loc_sDiar += "\r";
                            callaza_loc_ret += callaza_loc_sDiar;
                            callaza_loc_iRiadok++;
                        }
                        if (callaza_loc_drTemp["ln"].ToString().IndexOf("R1") > - 1)
                        {
                            callaza_loc_ret += CALLAZA_m_VratFreeTextPreFM(callaza_loc_drTemp["ft"].ToString());
                            callaza_loc_ServSarze = callaza_loc_drTemp["ln"].ToString().Replace("R1", "");
                            if (callaza_a_htSercisSarze.ContainsKey(callaza_loc_ServSarze))
                                callaza_loc_ret += CALLAZA_m_VratSercisSarzePreFM(callaza_a_htSercisSarze[callaza_loc_ServSarze].ToString());
                            if (HodnotyPreTlac.Columns.Contains("LineText"))
                                if(callaza_loc_drTemp["LineText"].ToString() != "")
                                    callaza_loc_ret += callaza_loc_drTemp["LineText"].ToString();
                        }
                    }
                    callaza_loc_ret += "\x1b;K;" + callaza_a_sCashCard[0] + ";" + callaza_a_sCashCard[1] + ";" + callaza_a_sCashCard[2] + ";" + callaza_a_sCashCard[3] + ";" + callaza_a_sCashCard[4] + ";" + callaza_a_sCashCard[5] + "\r";
                }

                // IsEP2016 places the IV queries before the after-command; other models place them
                // last.
                if (CALLAZA_Mng_FM.IsEP2016)
                {
                    callaza_loc_ret += CALLAZA_m_NaplnKlucePreCitanieFM(callaza_a_htHodnotyFM);
                    callaza_loc_ret += callaza_a_sAfterCommand;
                    if (!CALLAZA_Mng_FM.BezRezaca) callaza_loc_ret += "\x1b;CUT\r";
                    if (!CALLAZA_Mng_FM.SuplikPredDokladom) callaza_loc_ret += callaza_loc_sSupl;
                }
                else
                {
                    callaza_loc_ret += callaza_a_sAfterCommand;
                    if (!CALLAZA_Mng_FM.BezRezaca) callaza_loc_ret += "\x1b;CUT\r";
                    if (!CALLAZA_Mng_FM.SuplikPredDokladom) callaza_loc_ret += callaza_loc_sSupl; 
                    callaza_loc_ret += CALLAZA_m_NaplnKlucePreCitanieFM(callaza_a_htHodnotyFM);
                }
                callaza_loc_sReto = CALLAZA_m_OdstranESCPridajLF(callaza_loc_ret); 
                // An empty log path turns off the logging inside CALLAZA_m_SpracujPrikazFM_TS.
                CALLAZA_m_SpracujPrikazFM_TS(ref callaza_a_htHodnotyFM, callaza_loc_sReto, callaza_a_sParameter, callaza_a_sCesta, callaza_a_iCasovaSlucka, callaza_a_iPocetPokusov, "");
            }
            catch (Exception callaza_loc_ex) {
                if(callaza_loc_ex.Message.StartsWith("E") && Char.IsDigit(callaza_loc_ex.Message, 1) && callaza_loc_ex.Message.IndexOf(" : ") > 1)
                    throw new Exception(CALLAZA_m_DecodeError(callaza_loc_ex.Message));
                throw callaza_loc_ex;
            }
        }

        /// <summary>
        /// Kopia paragonu podla discol cisla. Kontrola chyb presunuta do suboru.
        /// </summary>
        /// <param name="callaza_a_sParameter">parameter</param>
        /// <param name="callaza_a_sCommand">prikaz</param>
        public void KopiaParagonFM_TS(string callaza_a_sParameter, string callaza_a_sCommand, string callaza_a_sCesta, int callaza_a_iCasovaSlucka, int callaza_a_iPocetPokusov, ref Hashtable callaza_a_htHodnotyFM) {

            string callaza_loc_sRet = "";
            string callaza_loc_returned = "";

            try {
                // The caller's command, framed with ESC; and CR, followed by IV queries for
                // htHodnotyFM.
                callaza_loc_sRet += "\x1b;" + callaza_a_sCommand + "\r";
                callaza_loc_sRet += CALLAZA_m_NaplnKlucePreCitanieFM(callaza_a_htHodnotyFM);
                callaza_loc_returned = CALLAZA_m_OdstranESCPridajLF(callaza_loc_sRet);
                // The table is refilled from the reply only if its value count matches the key
                // count; otherwise an exception is thrown.
                CALLAZA_m_SpracujPrikazFM_TS(ref callaza_a_htHodnotyFM, callaza_loc_returned, callaza_a_sParameter, callaza_a_sCesta, callaza_a_iCasovaSlucka, callaza_a_iPocetPokusov, "");
            }
            catch (Exception callaza_loc_ex) {
                if(callaza_loc_ex.Message.StartsWith("E") && Char.IsDigit(callaza_loc_ex.Message, 1) && callaza_loc_ex.Message.IndexOf(" : ") > 1)
                    throw new Exception(CALLAZA_m_DecodeError(callaza_loc_ex.Message));
                throw callaza_loc_ex;
            }
        }

        /// <summary>
        /// Tlač uzávierky/ denného účtu. Kontrola chyb presunuta do suboru.
        /// </summary>
        /// <param name="callaza_a_sParameter">parameter</param>
        /// <param name="callaza_a_sCommand">command</param>
        /// <param name="callaza_a_htHodnotyPred">hash table s konkretnimi hodnotami po registroch z FM. Musia byt napocitane pred zapisom!</param>
        /// <param name="callaza_a_htHodnotyPo">hash table s konkretnimi hodnotami po registroch z FM. Obsahuje iba kluce a nie je ich potrebne vyplnat!</param>
        /// <param name="callaza_a_sRetU1U9">retazec obsahujuci U1 a/alebo U9</param>
        /// <param name="callaza_a_sCesta">cesta k OUT suboru</param>
        public void TlacUzavierkaFM_TS(string callaza_a_sParameter, string callaza_a_sCommand, ref Hashtable callaza_a_htHodnotyPred, ref Hashtable callaza_a_htHodnotyPo, string callaza_a_sRetU1U9, string callaza_a_sCesta, int callaza_a_iCasovaSlucka, int callaza_a_iPocetPokusov) { 
            
            // The caller's command, a CUT unless BezRezaca, then BO and BOX.
            string callaza_loc_sUdenUc = "\x1b;" + callaza_a_sCommand + "\r";
            if (!CALLAZA_Mng_FM.BezRezaca) callaza_loc_sUdenUc += "\x1b;CUT\r";
            callaza_loc_sUdenUc += "\x1b;BO\r";
            callaza_loc_sUdenUc += "\x1b;BOX\r";
            string callaza_loc_sRet = "";
            string callaza_loc_sTemp2;
            try {
                // Before-queries, the callaza_a_sRetU1U9 text, the command and after-queries: one
                // file and one reply, split into two tables.
                callaza_loc_sRet += CALLAZA_m_NaplnKlucePreCitanieFM(callaza_a_htHodnotyPred);
                callaza_loc_sRet += callaza_a_sRetU1U9;
                callaza_loc_sRet += callaza_loc_sUdenUc;
                callaza_loc_sRet += CALLAZA_m_NaplnKlucePreCitanieFM(callaza_a_htHodnotyPo);
                callaza_loc_sTemp2 = CALLAZA_m_OdstranESCPridajLF(callaza_loc_sRet);
                CALLAZA_m_SpracujPrikazFM2_TS(ref callaza_a_htHodnotyPred, ref callaza_a_htHodnotyPo, callaza_loc_sTemp2, callaza_a_sParameter, callaza_a_sCesta, callaza_a_iCasovaSlucka, callaza_a_iPocetPokusov);
                // For IsEP2016, a 2000 ms pause follows the accepted reply before returning. On
                // failure the exception skips it.
                if (CALLAZA_Mng_FM.IsEP2016) Thread.Sleep(2000);
            }
            catch (Exception callaza_loc_ex) {
                if(callaza_loc_ex.Message.StartsWith("E") && Char.IsDigit(callaza_loc_ex.Message, 1) && callaza_loc_ex.Message.IndexOf(" : ") > 1)
                    throw new Exception(CALLAZA_m_DecodeError(callaza_loc_ex.Message));
                throw callaza_loc_ex;
            }
        }

        #region Metody napojene na FM

        /// <summary>
        /// Nacitava hodnoty zapisane na FM.
        /// </summary>
        /// <param name="Hodnoty">hash table s konkretnimi hodnotami z registrov na FM - potrebuje iba kluce v hash table, hodnoty budu doplnene!</param>
        public void NacitajHodnotyZapisaneNaFM(ref Hashtable Hodnoty) {
            // The result table is built from scratch. The caller's variable is replaced only after
            // every key was read, so a failure midway leaves the caller's table as it was.
            Hashtable callaza_loc_htRet = new Hashtable();
            // The foreach casts each key to string, so a non-string key throws
            // InvalidCastException. The passed values are ignored; only the keys matter.
            foreach (string callaza_loc_sKey in Hodnoty.Keys) {
                // One IV query per key, each written and answered before the next, so replies pair
                // with keys by order. Keys are visited in Hashtable enumeration order, not
                // insertion order.
                string callaza_loc_sQuerry = "\x1b;IV;" + callaza_loc_sKey + "\r";
                EasyPosWrites(callaza_loc_sQuerry);
                string callaza_loc_sRet = EasyPosReads();
                // The VAT rate registers come back as whole hundredths and are divided by 100. For
                // example, "2000" becomes 20, so the rates compare with the percentages used in
                // CALLAZA_m_VratKodDPHzFM.
                if(GetValue.kDPH1 == callaza_loc_sKey || GetValue.kDPH2 == callaza_loc_sKey || GetValue.kDPH3 == callaza_loc_sKey || GetValue.kDPH4 == callaza_loc_sKey) {
                    // decimal.Parse uses the current culture; a non-numeric reply throws and
                    // aborts the whole read.
                    decimal callaza_loc_d = decimal.Parse(callaza_loc_sRet);
                    callaza_loc_d /= 100;
                    callaza_loc_sRet = callaza_loc_d.ToString();
                }
                callaza_loc_htRet.Add(callaza_loc_sKey, callaza_loc_sRet);
            }
            // The ref parameter now points to a new table; the caller's old table object is not
            // modified.
            Hodnoty = callaza_loc_htRet;
        }

        /// <summary>
        /// Nacitava hodnoty zapisane na FM. Kontrola chyb presunuta do suboru.
        /// </summary>
        /// <param name="callaza_ref_htHodnoty">hash table s konkretnimi hodnotami z registrov na FM - potrebuje iba kluce v hash table, hodnoty budu doplnene!</param>
        /// <param name="callaza_a_sCesta">cesta k OUT suboru</param>
        public void NacitajHodnotyZapisaneNaFM_TS(ref Hashtable Hodnoty, string callaza_a_sCesta, string callaza_a_sParameter, int callaza_a_iCasovaSlucka, int callaza_a_iPocetPokusov) {
            string callaza_loc_ret = "";
            try {
                Hashtable callaza_loc_htRet = new Hashtable();
                foreach (string callaza_loc_sKey in Hodnoty.Keys) {
                    // Plain IV;key lines ending in CR LF, already in file form, so no ESC
                    // stripping is needed. With no keys the .IN file is empty.
                    callaza_loc_ret += "IV;" + callaza_loc_sKey + "\r\n";
                }
                // This variant neither clears old .out files nor writes a .zal copy.
                string callaza_loc_sFileOutput = ExportujEscSekvenciuDoSuboruGroup_TS(callaza_loc_ret, callaza_a_sCesta, callaza_a_sParameter);
                // The caller's table is replaced by every value line of the answer once the answer
                // contains OK. The key count is not checked here, unlike in
                // CALLAZA_m_SpracujPrikazFM_TS.
                Hodnoty = EasyPosReads_TS(callaza_loc_sFileOutput, callaza_a_iCasovaSlucka, callaza_a_iPocetPokusov);
            }
            catch (Exception callaza_loc_ex) {
                if(callaza_loc_ex.Message.StartsWith("E") && Char.IsDigit(callaza_loc_ex.Message, 1) && callaza_loc_ex.Message.IndexOf(" : ") > 1)
                    throw new Exception(CALLAZA_m_DecodeError(callaza_loc_ex.Message));
                throw callaza_loc_ex;
            }
        }

        #endregion // Metody napojene na FM

        #region Lokálne metody

        /// <summary>
        /// Exportuje Escape sekvenciu do suboru pre ucely cash flow EET-u.
        /// </summary>
        /// <param name="callaza_a_sString">Escape sekvenca, ktora ide do suboru</param>
        /// <param name="callaza_loc_sDir">Adresar, do ktoreho sa subor zapise.</param>
        /// <returns>Vrati true, ak sa moze nacitat vystup zo suboru</returns>
        private bool ExportujEscSekvenciuDoSuboru(string callaza_a_sString, string callaza_loc_sDir, string callaza_a_sParameter) {

            try {
                // Only parameters whose first two characters appear in callaza_i_sParamZAL are
                // exported. A parameter shorter than two characters throws, and the method returns
                // false.
                if (callaza_i_sParamZAL.IndexOf(callaza_a_sParameter.Substring(0, 2)) > -1) 
                {
                    try 
                    {
                        Encoding callaza_loc_vystupnaKodova;
                        // Conversion follows KodovanieBlocku and also yields the encoding for the
                        // writer, so the file bytes match the converted text.
                        string callaza_loc_sConvertedString = CALLAZA_m_ConvertString(callaza_a_sString, out callaza_loc_vystupnaKodova);
                        // The file name is the directory, a backslash, the parameter, an
                        // underscore, a date with a two-digit year, the HHMMSS time, then .zal. A
                        // time of 09:05:07, for example, ends the name with 090507.zal. Two
                        // exports with the same parameter in the same second share a name.
                        string callaza_loc_sFile = callaza_loc_sDir + "\\" + callaza_a_sParameter + "_" + CALLAZA_m_GetCurrentYYYYMMDD(false) + CALLAZA_m_GetCurrentHHMMSS() + ".zal";
                        // append is false, so an existing file with the same name is replaced.
                        StreamWriter callaza_loc_swFile = new StreamWriter(callaza_loc_sFile, false, callaza_loc_vystupnaKodova);
                        callaza_loc_swFile.Write(callaza_loc_sConvertedString);
                        callaza_loc_swFile.Flush();
                        callaza_loc_swFile.Close();
                    } 
                    catch
                    { }
                }
            }
            catch (Exception)
            {
                // Only the filter test can reach this false; a failure to write the file is
                // swallowed above and still returns true. Callers in this class ignore the result.
                return false;
            }

            return true;
        }

        /// <summary>
        /// Exportuje Escape sekvenciu do suboru pre ucely EasyPOS-u. Kontrola chyb presunuta do suboru.
        /// </summary>
        /// <param name="callaza_a_sString">Escape sekvenca, ktora ide do suboru</param>
        /// <param name="callaza_loc_sDir">Adresar, do ktoreho sa zapise vstupny subor. </param>
        /// <returns>Cesta k out suboru</returns>
        private string ExportujEscSekvenciuDoSuboru_TS(string callaza_a_sString, string callaza_loc_sDir, string callaza_a_sParameter) {
            string callaza_loc_sFileInput = ""; 
            string callaza_loc_sFileOutput = "";
            try {
                Encoding callaza_loc_vystupnaKodova;
                // Conversion per KodovanieBlocku; the returned encoding is used for both the .IN
                // and the .zal files.
                string callaza_loc_sConvertedString = CALLAZA_m_ConvertString(callaza_a_sString, out callaza_loc_vystupnaKodova);
                // Two calls with the same parameter in the same second produce the same name, and
                // the later write replaces the earlier file.
                callaza_loc_sFileInput = callaza_loc_sDir + "\\" + callaza_a_sParameter + "_" + CALLAZA_m_GetCurrentYYYYMMDD(false) + CALLAZA_m_GetCurrentHHMMSS() + ".IN";
                StreamWriter callaza_loc_swFile = new StreamWriter(callaza_loc_sFileInput, false, callaza_loc_vystupnaKodova);
                callaza_loc_swFile.Write(callaza_loc_sConvertedString);
                callaza_loc_swFile.Flush();
                // Errors while writing the .IN file are not caught here and propagate to the
                // caller.
                callaza_loc_swFile.Close();
                if (CALLAZA_Mng_FM.ExportujEsc) 
                {
                    // The .zal copy goes to CestaKSuboru. Its path is the .IN path with .IN
                    // replaced by .zal and the exchange directory text replaced by CestaKSuboru.
                    // Failures are swallowed.
                    if (callaza_i_sParamZAL.IndexOf(callaza_a_sParameter.Substring(0, 2)) > -1) 
                    {
                        try 
                        {
                            string callaza_loc_sFile = callaza_loc_sFileInput.Replace(".IN", ".zal");
                            callaza_loc_sFile = callaza_loc_sFile.Replace(callaza_loc_sDir, CALLAZA_Mng_FM.CestaKSuboru);
                            callaza_loc_swFile = new StreamWriter(callaza_loc_sFile, false, callaza_loc_vystupnaKodova);
                            callaza_loc_swFile.Write(callaza_loc_sConvertedString);
                            callaza_loc_swFile.Flush();
                            callaza_loc_swFile.Close();
                        }
                        catch 
                        { }
                    }
                }

                // Checks for the answer file eleven times in a row without pausing. It then
                // returns the .out path whether the file exists or not; the actual wait happens in
                // the reading method.
                callaza_loc_sFileOutput = callaza_loc_sFileInput.Replace(".IN", ".out");
                int poc = 0;
                while (true) {
                    if (poc > 10) break;
                    try {
                        if (System.IO.File.Exists(callaza_loc_sFileOutput)) {
                            return callaza_loc_sFileOutput;
                        } 
                    }
                    catch 
                    {}
                    poc++;
                }
                
            }
            catch (Exception callaza_loc_ex) {
                throw callaza_loc_ex;
            }
            return callaza_loc_sFileOutput;
        }

        /// <summary>
        /// Same as ExportujEscSekvenciuDoSuboru_TS but without the .zal copy, used for the IV batch
        /// of NacitajHodnotyZapisaneNaFM_TS. The text is converted per KodovanieBlocku but has no
        /// ESC; to strip.
        /// </summary>
        private string ExportujEscSekvenciuDoSuboruGroup_TS(string callaza_a_sString, string callaza_loc_sDir, string callaza_a_sParameter) {
            string callaza_loc_sFileInput = ""; 
            string callaza_loc_sFileOutput = "";
            try {
                Encoding callaza_loc_vystupnaKodova;
                string callaza_loc_sConvertedString = CALLAZA_m_ConvertString(callaza_a_sString, out callaza_loc_vystupnaKodova);
                callaza_loc_sFileInput = callaza_loc_sDir + "\\" + callaza_a_sParameter + "_" + CALLAZA_m_GetCurrentYYYYMMDD(false) + CALLAZA_m_GetCurrentHHMMSS() + ".IN";
                StreamWriter callaza_loc_swFile = new StreamWriter(callaza_loc_sFileInput, false, callaza_loc_vystupnaKodova);
                callaza_loc_swFile.Write(callaza_loc_sConvertedString);
                callaza_loc_swFile.Flush();
                callaza_loc_swFile.Close();
 
                // Returns the .out path after eleven quick existence checks, whether or not the
                // file has appeared.
                callaza_loc_sFileOutput = callaza_loc_sFileInput.Replace(".IN", ".out");
                int poc = 0;
                while (true) {
                    if (poc > 10) break;
                    try {
                        if (System.IO.File.Exists(callaza_loc_sFileOutput)) {
                            return callaza_loc_sFileOutput;
                        } 
                    }
                    catch 
                    {}
                    poc++;
                }
                
            }
            catch (Exception callaza_loc_ex) {
                throw callaza_loc_ex;
            }

            return callaza_loc_sFileOutput;
        }

        /// <summary>
        /// Vyhodnoti nahravane subory.
        /// </summary>
        /// <param name="callaza_a_sFileOutput">File output</param>
        /// <param name="callaza_a_iCasovaSlucka"></param>
        /// <param name="callaza_a_iPocetPokusov"></param>
        private void VyhodnotenieChybVOUTSubore_TS(string callaza_a_sFileOutput, int callaza_a_iCasovaSlucka, int callaza_a_iPocetPokusov)
        {
            // Reader shared by the nested handlers, so whichever runs last can close it.
            StreamReader callaza_loc_sr = null;
            
            try
            {
                // Holds OK or the first error line. The handlers below rethrow only when it
                // contains an E.
                string valueToReturn = "";
                string line;
                int poc = 0;
                // Each attempt either reads the existing out file or sleeps one time slice. An
                // answer without OK after all attempts is an error.
                while (poc < callaza_a_iPocetPokusov)
                {
                    try
                    {
                        if (File.Exists(callaza_a_sFileOutput))
                        {
                            // An empty answer file gets one extra time slice before it is read.
                            CALLAZA_m_Delay(callaza_a_sFileOutput, callaza_a_iCasovaSlucka);
                            try
                            {
                                callaza_loc_sr = new StreamReader(callaza_a_sFileOutput);
                                while ((line = callaza_loc_sr.ReadLine()) != null)
                                {
                                    // A line containing OK anywhere marks success, but reading
                                    // continues, so a later line containing E still turns the
                                    // result into an error.
                                    if (line.IndexOf("OK") > -1) valueToReturn = "OK";
                                    else if (line.IndexOf("E") > -1)
                                    {
                                        // A line with an E and no OK aborts with that line as the
                                        // message; the catch handlers below pass it on.
                                        valueToReturn = line;
                                        throw new Exception(valueToReturn);
                                    }
                                }
                                // Leaving on OK skips the sleep. Without OK, the reader is closed
                                // by the finally block before the next attempt.
                                if (valueToReturn == "OK") break;
                                Thread.Sleep(callaza_a_iCasovaSlucka);
                            }
                            catch
                            {
                                // Read failures are sorted here. A stored error line is rethrown.
                                // Anything else, such as a file still locked by its writer, closes
                                // the reader, and the next attempt retries without an extra pause.
                                if (valueToReturn.IndexOf("E") > -1)
                                {
                                    throw new Exception(valueToReturn);
                                }
                                if (callaza_loc_sr != null) callaza_loc_sr.Close();
                                callaza_loc_sr = null;
                            }
                        }
                        else Thread.Sleep(callaza_a_iCasovaSlucka);
                    }
                    catch
                    {
                        // Failures in File.Exists or CALLAZA_m_Delay, for example the file
                        // vanishing between the check and the size read, are swallowed unless an
                        // error line is stored.
                        if (valueToReturn.IndexOf("E") > -1)
                        {
                            throw new Exception(valueToReturn);
                        }
                    }
                    finally
                    {
                        if (callaza_loc_sr != null) callaza_loc_sr.Close();
                        callaza_loc_sr = null;
                    }
                    poc++;
                }
                // With zero attempts, or with no OK in any of them, the generic communication
                // message is thrown.
                if (valueToReturn != "OK") throw new Exception("Komunikácia s FM - skúste zvýšiť Počet pokusov opakovania alebo Povolený čas odozvy v Nastaveniach pokladne");
            }
            catch (Exception callaza_loc_e)
            {
                if (callaza_loc_sr != null) callaza_loc_sr.Close();
                callaza_loc_sr = null;
                throw callaza_loc_e;
            }
        }

        /// <summary>
        /// Procedura, ktora je v cykle a pokusa sa aktivne citat z out suboru.
        /// </summary>
        /// <param name="callaza_a_sCesta">Cesta k out suboru</param>
        /// <param name="callaza_a_iCasovaSlucka"></param>
        /// <param name="callaza_a_iPocetPokusov"></param>
        /// <returns>Hashtable s hodnotami z FM</returns>
        private Hashtable EasyPosReads_TS(string callaza_a_sCesta, int callaza_a_iCasovaSlucka, int callaza_a_iPocetPokusov)
        {
            // Value table returned on success and reused across attempts.
            Hashtable callaza_loc_htRet = new Hashtable();
            StreamReader callaza_loc_sr = null;
            
            try
            {
                string valueToReturn = "";
                string line;
                int poc = 0;
                while (poc < callaza_a_iPocetPokusov)
                {
                    try
                    {
                        if (File.Exists(callaza_a_sCesta))
                        {
                            // An empty file gets one extra time slice before it is read.
                            CALLAZA_m_Delay(callaza_a_sCesta, callaza_a_iCasovaSlucka);
                            try
                            {
                                callaza_loc_sr = new StreamReader(callaza_a_sCesta);
                                // Each attempt reads the answer afresh.
                                callaza_loc_htRet.Clear();
                                while ((line = callaza_loc_sr.ReadLine()) != null)
                                {
                                    // Lines with '=' are taken as values before OK or E are
                                    // considered, so a value containing those letters stays a
                                    // value.
                                    if (line.IndexOf("=") > -1) {
                                        string[] data = line.Split(new char[]{';'});
                                        string[] temp;
                                        string callaza_loc_sKey, callaza_loc_sValue;
                                        // With four ';' fields, the key joins field 1, field 2 and
                                        // the part of field 3 before '=' with ';'. Otherwise the
                                        // key is the part of field 1 before '='. Example:
                                        // "IV;10=2000" gives key "10" and value "2000", which
                                        // becomes "20" after the VAT scaling below.
                                        if (data.Length == 4) {
                                            temp = data[3].Split(new char[]{'='});
                                            callaza_loc_sKey = data[1].Trim() + ";" + data[2].Trim() + ";" + temp[0].Trim();
                                        }
                                        else {
                                            temp = data[1].Split(new char[]{'='});
                                            callaza_loc_sKey = temp[0].Trim();
                                        }
                                        // The value is the text after the first '=', up to any
                                        // second '='. A line with no ';' fails on data[1] and is
                                        // handled as a read error.
                                        callaza_loc_sValue = temp[1].Trim();
                                        if (GetValue.kDPH1 == callaza_loc_sKey || GetValue.kDPH2 == callaza_loc_sKey || GetValue.kDPH3 == callaza_loc_sKey || GetValue.kDPH4 == callaza_loc_sKey) {
                                            decimal callaza_loc_d = decimal.Parse(callaza_loc_sValue);
                                            callaza_loc_d /= 100;
                                            callaza_loc_sValue = callaza_loc_d.ToString();
                                        }
                                       
                                        // Add throws on a duplicate key. The catch treats this as
                                        // a read failure, and the next attempt starts over with a
                                        // cleared table.
                                        callaza_loc_htRet.Add(callaza_loc_sKey, callaza_loc_sValue);
                                        
                                    }
                                    else if (line.IndexOf("OK") > -1) valueToReturn = "OK";
                                    else if (line.IndexOf("E") > -1) {
                                        // A line with an E and neither '=' nor OK aborts with that
                                        // line as the message.
                                        valueToReturn = line;
                                        throw new Exception(valueToReturn);
                                    }
                                }
                                // The first pass up to the answer's OK returns the values, even
                                // if fewer keys came back than were requested.
                                if (valueToReturn == "OK") return callaza_loc_htRet;
                                // No OK yet: wait one time slice before rereading the file.
                                Thread.Sleep(callaza_a_iCasovaSlucka);
                            }
                            catch(Exception)
                            {
                                // Error lines are rethrown; other read failures close the reader
                                // and let the next attempt retry.
                                if (valueToReturn.IndexOf("E") > -1)
                                {
                                    throw new Exception(valueToReturn);
                                }
                                if (callaza_loc_sr != null) callaza_loc_sr.Close();
                                callaza_loc_sr = null;
                            }
                            finally
                            {
                                if (callaza_loc_sr != null) callaza_loc_sr.Close();
                                callaza_loc_sr = null;
                            }
                        }
                        else Thread.Sleep(callaza_a_iCasovaSlucka);
                    }
                    catch
                    {
                        if (valueToReturn.IndexOf("E") > -1)
                        {
                            throw new Exception(valueToReturn);
                        }
                    }
                    poc++;
                }
                // No answer read up to its OK after all attempts is an error.
                throw new Exception("Komunikácia s FM - skúste zvýšiť Počet pokusov opakovania alebo Povolený čas odozvy v Nastaveniach pokladne");
            }
            catch (Exception callaza_loc_e)
            {
                throw callaza_loc_e;
            }
            finally
            {
                if (callaza_loc_sr != null) callaza_loc_sr.Close();
                callaza_loc_sr = null;
            }
        }

        /// <summary>
        /// Zmaze out subory v danej ceste.
        /// </summary>
        /// <param name="callaza_a_sPathToDirectory">cesta k suboru</param>
        /// <param name="callaza_a_iCasovaSlucka">cas v ms</param>
        private void CALLAZA_m_VymazOutSubory(string callaza_a_sPathToDirectory, int callaza_a_iCasovaSlucka) {
            try {
                // Only *.out files directly in the directory are deleted. A file that cannot be
                // deleted is skipped, and a missing or unreadable directory is ignored, so this
                // step never fails the operation.
                string[] callaza_loc_aFiles = System.IO.Directory.GetFiles(callaza_a_sPathToDirectory, "*.out");
                foreach (string callaza_loc_sFile in callaza_loc_aFiles) {
                    try {
                        System.IO.File.Delete(callaza_loc_sFile);
                    }
                    catch {}
                }
            }
            catch {}
        }

        /// <summary>
        /// Ak je aktualna velkost suboru == 0, urobi pauzu o zadany cas.
        /// </summary>
        /// <param name="callaza_a_sPathFile"></param>
        /// <param name="callaza_a_iTimeDelay"></param>
        private void CALLAZA_m_Delay(string callaza_a_sPathFile, int callaza_a_iTimeDelay) {
            // FileSystem.GetFileInfo comes from Microsoft.VisualBasic.FileIO. Reading Length
            // throws FileNotFoundException if the file has vanished, and the callers' catch blocks
            // absorb it.
            FileInfo callaza_loc_AktvaltVelkost = FileSystem.GetFileInfo(callaza_a_sPathFile);
            long x = callaza_loc_AktvaltVelkost.Length;

            // Only an empty file causes a pause, and only one. A partly written file is read at
            // once, and the caller's loop rereads it if no OK or error line is present yet.
            if (x == 0)
                Thread.Sleep(callaza_a_iTimeDelay); 
        }

        /// <summary>
        /// hodnoty v callaza_ref_htHodnotyFM po vykonani sa citaju z registrov - chce to samozrejme vyplnene hodnoty po registroch predpripravene
        /// </summary>
        /// <param name="callaza_ref_htHodnotyFM"></param>
        /// <param name="callaza_a_sRetdoSub"></param>
        /// <param name="callaza_a_sParam"></param>
        /// <param name="callaza_a_sCesta"></param>
        /// <param name="callaza_a_iCasovaSlucka"></param>
        /// <param name="callaza_a_iPocetPokusov"></param>
        private void CALLAZA_m_SpracujPrikazFM_TS(ref Hashtable callaza_a_htHodnotyFM, string callaza_a_sRetdoSub, string callaza_a_sParam, string callaza_a_sCesta, int callaza_a_iCasovaSlucka, int callaza_a_iPocetPokusov, string a_sLogFile) {
            // Holds OK or an error line; it stays empty if no complete answer was read.
            string callaza_loc_resultFM = "";
            // Reply values are gathered here and handed to the caller only when the whole reply
            // checks out.
            Hashtable callaza_loc_htHodnotyFM = new Hashtable();
            string callaza_loc_sFileInput = "";
            string callaza_loc_sFileOutput = "";
            string line = String.Empty;
            // Key count taken before the exchange; the reply must have exactly this many value
            // lines.
            int iRegHodnot = callaza_a_htHodnotyFM.Count;

            try
            {
                // Old .out files are removed so that only a fresh answer is read.
                CALLAZA_m_VymazOutSubory(callaza_a_sCesta, callaza_a_iCasovaSlucka);

                int poc;
                
                Encoding callaza_loc_vystupnaKodova = null;
                // Conversion per KodovanieBlocku; the returned encoding is used for the .IN and
                // .zal files.
                string callaza_loc_sConvertedString = CALLAZA_m_ConvertString(callaza_a_sRetdoSub, out callaza_loc_vystupnaKodova);
                
                // Same naming as the export files, with .IN; the answer is expected under the same
                // name with .out.
                callaza_loc_sFileInput = callaza_a_sCesta + "\\" + callaza_a_sParam + "_" + CALLAZA_m_GetCurrentYYYYMMDD(false) + CALLAZA_m_GetCurrentHHMMSS() + ".IN";
                StreamWriter callaza_loc_swFile = new StreamWriter(callaza_loc_sFileInput, false, callaza_loc_vystupnaKodova);
                callaza_loc_swFile.Write(callaza_loc_sConvertedString);
                callaza_loc_swFile.Flush();
                callaza_loc_swFile.Close();
                // The .IN path is logged when a_sLogFile is non-empty.
                m_Log(a_sLogFile, callaza_loc_sFileInput);

                if (CALLAZA_Mng_FM.ExportujEsc) 
                {
                    // A .zal copy goes to CestaKSuboru when ExportujEsc is set and the parameter
                    // passes the filter. Its path is logged too, and write failures are swallowed.
                    if (callaza_i_sParamZAL.IndexOf(callaza_a_sParam.Substring(0, 2)) > -1) 
                    {
                        try 
                        {
                            string callaza_loc_sFile = callaza_loc_sFileInput.Replace(".IN", ".zal");
                            callaza_loc_sFile = callaza_loc_sFile.Replace(callaza_a_sCesta, CALLAZA_Mng_FM.CestaKSuboru);
                            callaza_loc_swFile = new StreamWriter(callaza_loc_sFile, false, callaza_loc_vystupnaKodova);
                            callaza_loc_swFile.Write(callaza_loc_sConvertedString);
                            callaza_loc_swFile.Flush();
                            callaza_loc_swFile.Close();
                            m_Log(a_sLogFile, callaza_loc_sFile);
                        } 
                        catch
                        { }
                    }
                }

                callaza_loc_sFileOutput = callaza_loc_sFileInput.Replace(".IN", ".out");
                StreamReader callaza_loc_sr = null;
                bool bContinue = true;

                // Up to PocetPokusov passes. With zero attempts nothing is read, and the generic
                // communication message is thrown below.
                for (poc = 1; poc <= callaza_a_iPocetPokusov; poc++)
                {
                    if (bContinue)
                    {
                        try
                        {
                            if (File.Exists(callaza_loc_sFileOutput))
                            {
                                // Values from an earlier incomplete pass are dropped before
                                // rereading.
                                callaza_loc_htHodnotyFM.Clear();
                                
                                CALLAZA_m_Delay(callaza_loc_sFileOutput, callaza_a_iCasovaSlucka);
                                
                                try
                                {
                                    callaza_loc_sr = new StreamReader(callaza_loc_sFileOutput);
                                    while ((line = callaza_loc_sr.ReadLine()) != null)
                                    {
                                        // OK is tested before '=', so the first line containing OK
                                        // ends the read, and value lines after it are not taken.
                                        if (line.IndexOf("OK") > -1)
                                        {
                                            bContinue = false;
                                            callaza_loc_resultFM = "OK";
                                            break;
                                        }
                                        else if (line.IndexOf("=") > -1) 
                                        {
                                            // The key is the part of field 1 before '=' and the
                                            // value is the part after. For example, "IV;10=2000"
                                            // gives key "10" and, after VAT scaling, value "20".
                                            string[] data = line.Split(new char[] { ';' });
                                            string[] valueKey = data[1].Split(new char[] { '=' });
                                            string key = valueKey[0].Trim();
                                            string value = valueKey[1].Trim();
                                            if (GetValue.kDPH1 == key || GetValue.kDPH2 == key || GetValue.kDPH3 == key || GetValue.kDPH4 == key)
                                            {
                                                decimal callaza_loc_d = decimal.Parse(value);
                                                callaza_loc_d /= 100;
                                                value = callaza_loc_d.ToString();
                                            }
                                            // A duplicate key makes Add throw. The inner catch
                                            // closes the reader and sleeps one slice, and the next
                                            // pass rereads the file.
                                            callaza_loc_htHodnotyFM.Add(key, value);
                                        }
                                        else if (line.IndexOf("E") > -1)
                                        {
                                            // An E line without OK or '=' ends the read as an
                                            // error and stops further attempts.
                                            bContinue = false;
                                            callaza_loc_resultFM = line;
                                            break;
                                        }
                                    }
                                    // An answer not yet written up to its OK or error line is
                                    // read again after one time slice.
                                    if (bContinue) Thread.Sleep(callaza_a_iCasovaSlucka);
                                }
                                catch (Exception)
                                {
                                    // Read failures, such as the writer still holding the file,
                                    // close the reader and wait one slice before the next pass.
                                    if (callaza_loc_sr != null) callaza_loc_sr.Close();
                                    callaza_loc_sr = null;
                                    Thread.Sleep(callaza_a_iCasovaSlucka);
                                }
                            }
                            else
                            {
                                Thread.Sleep(callaza_a_iCasovaSlucka);
                            }
                        }
                        catch
                        {
                            // A failure outside the read, for example in File.Exists or
                            // CALLAZA_m_Delay, ends the attempts, and the result check below
                            // reports it.
                            break;
                        }
                        finally
                        {
                            if (callaza_loc_sr != null) callaza_loc_sr.Close();
                            callaza_loc_sr = null;
                        }
                    }
                    else
                    {
                        break;
                    }
                }
                
            }
            catch (Exception callaza_loc_ex) {
                throw callaza_loc_ex;
            }

            // Success needs OK and exactly the requested number of values; the caller's table is
            // then replaced by the new one. Example: two keys are asked for and two value lines
            // plus OK come back, so the table is replaced. With only one value line, the method
            // throws instead.
            if (callaza_loc_resultFM == "OK" && callaza_loc_htHodnotyFM.Count == iRegHodnot) {
                callaza_a_htHodnotyFM = callaza_loc_htHodnotyFM;
            }
            else
            {
                // With no OK or error line after all attempts, the generic communication message
                // is thrown.
                if(callaza_loc_resultFM == "")
                    callaza_loc_resultFM = "Komunikácia s FM - skúste zvýšiť Počet pokusov opakovania alebo Povolený čas odozvy v Nastaveniach pokladne";
                throw new Exception(callaza_loc_resultFM);
            }
        }

        /// <summary>
        /// callaza_ref_htHodnotyPred a callaza_ref_htHodnotyPo musia byt vyplnene vstupnymi hodnotami a v zobrazenom formate
        /// </summary>
        /// <param name="callaza_ref_htHodnotyPred"></param>
        /// <param name="callaza_ref_htHodnotyPo"></param>
        /// <param name="callaza_a_sRetdoSub"></param>
        /// <param name="callaza_a_sParam"></param>
        /// <param name="callaza_a_sCesta"></param>
        /// <param name="callaza_a_iCasovaSlucka"></param>
        /// <param name="callaza_a_iPocetPokusov"></param>
        private void CALLAZA_m_SpracujPrikazFM2_TS(ref Hashtable callaza_a_htHodnotyPred, ref Hashtable callaza_a_htHodnotyPo, string callaza_a_sRetdoSub, string callaza_a_sParam, string callaza_a_sCesta, int callaza_a_iCasovaSlucka, int callaza_a_iPocetPokusov) {
            // Holds OK or the first error line; it stays empty when no complete answer was read.
            string callaza_loc_resultFM = "";
            
            string callaza_loc_sFileInput = "";
            string callaza_loc_sFileOutput = "";
            string line;
            // Counts of both tables before the exchange; the reply must carry exactly their sum in
            // value lines.
            int iRegHodnotyPred = callaza_a_htHodnotyPred.Count;
            int iRegHodnotyPo = callaza_a_htHodnotyPo.Count;

            // Values for repeated keys are kept apart from first occurrences until the reply is
            // accepted.
            Hashtable callaza_loc_htHodnotyFM = new Hashtable();
            Hashtable callaza_loc_htHodnotyFMPo = new Hashtable();

            try
            {
                // Old .out files are removed so that only a fresh answer is read.
                CALLAZA_m_VymazOutSubory(callaza_a_sCesta, callaza_a_iCasovaSlucka);

                Encoding callaza_loc_vystupnaKodova = null;
                // Conversion per KodovanieBlocku, giving the encoding for the .IN and .zal files.
                string callaza_loc_sConvertedString = CALLAZA_m_ConvertString(callaza_a_sRetdoSub, out callaza_loc_vystupnaKodova);

                // The .IN name comes from the directory, parameter, date and time; the answer is
                // awaited under the same name with .out.
                callaza_loc_sFileInput = callaza_a_sCesta + "\\" + callaza_a_sParam + "_" + CALLAZA_m_GetCurrentYYYYMMDD(false) + CALLAZA_m_GetCurrentHHMMSS() + ".IN";
                StreamWriter callaza_loc_swFile = new StreamWriter(callaza_loc_sFileInput, false, callaza_loc_vystupnaKodova);
                callaza_loc_swFile.Write(callaza_loc_sConvertedString);
                callaza_loc_swFile.Flush();
                callaza_loc_swFile.Close();

                if (CALLAZA_Mng_FM.ExportujEsc) 
                {
                    // A .zal copy goes to CestaKSuboru when ExportujEsc is set and the parameter
                    // passes the filter; write failures are swallowed.
                    if (callaza_i_sParamZAL.IndexOf(callaza_a_sParam.Substring(0, 2)) > -1) 
                    {
                        try 
                        {
                            string callaza_loc_sFile = callaza_loc_sFileInput.Replace(".IN", ".zal");
                            callaza_loc_sFile = callaza_loc_sFile.Replace(callaza_a_sCesta, CALLAZA_Mng_FM.CestaKSuboru);
                            callaza_loc_swFile = new StreamWriter(callaza_loc_sFile, false, callaza_loc_vystupnaKodova);
                            callaza_loc_swFile.Write(callaza_loc_sConvertedString);
                            callaza_loc_swFile.Flush();
                            callaza_loc_swFile.Close();
                        } 
                        catch
                        { }
                    }
                }

                callaza_loc_sFileOutput = callaza_loc_sFileInput.Replace(".IN", ".out");
                StreamReader callaza_loc_sr = null;
                bool bContinue = true;

                // Up to PocetPokusov passes, each reading the answer if it exists or sleeping one
                // slice. With zero attempts, the generic message is thrown below.
                for (int poc = 1; poc <= callaza_a_iPocetPokusov; poc++)
                {
                    if (bContinue)
                    {
                        try
                        {
                            if (File.Exists(callaza_loc_sFileOutput))
                            {
                                // Both temp tables are cleared before each reread, so a partial
                                // earlier pass leaves nothing behind.
                                callaza_loc_htHodnotyFM.Clear();
                                callaza_loc_htHodnotyFMPo.Clear();

                                CALLAZA_m_Delay(callaza_loc_sFileOutput, callaza_a_iCasovaSlucka);

                                try
                                {
                                    callaza_loc_sr = new StreamReader(callaza_loc_sFileOutput);
                                    while ((line = callaza_loc_sr.ReadLine()) != null)
                                    {
                                        // OK is tested first, so the first line containing OK ends
                                        // the read.
                                        if (line.IndexOf("OK") > -1)
                                        {
                                            bContinue = false;
                                            callaza_loc_resultFM = "OK";
                                            break;
                                        }
                                        else if (line.IndexOf("=") > -1) 
                                        {
                                            // The key is the part of field 1 before '=' and the
                                            // value is the part after. VAT rate keys are divided
                                            // by 100, so 2000 becomes 20.
                                            string[] data = line.Split(new char[] { ';' });
                                            string[] valueKey = data[1].Split(new char[] { '=' });
                                            string key = valueKey[0].Trim();
                                            string value = valueKey[1].Trim();
                                            if (GetValue.kDPH1 == key || GetValue.kDPH2 == key || GetValue.kDPH3 == key || GetValue.kDPH4 == key)
                                            {
                                                decimal callaza_loc_d = decimal.Parse(value);
                                                callaza_loc_d /= 100;
                                                value = callaza_loc_d.ToString();
                                            }
                                            // A key asked for both before and after the command
                                            // comes twice, the before-value first; the second
                                            // value belongs to the after-table.
                                            if (callaza_loc_htHodnotyFM.ContainsKey(key)) callaza_loc_htHodnotyFMPo[key] = value;
                                            else callaza_loc_htHodnotyFM.Add(key, value);
                                        }
                                        else if (line.IndexOf("E") > -1)
                                        {
                                            // An E line without OK or '=' ends reading as an
                                            // error.
                                            bContinue = false;
                                            callaza_loc_resultFM = line;
                                            break;
                                        }
                                    }
                                    // An answer not yet written up to its OK or error line is
                                    // read again after one time slice.
                                    if (bContinue) Thread.Sleep(callaza_a_iCasovaSlucka);
                                }
                                catch (Exception)
                                {
                                    // A failed read, such as a locked file, closes the reader and
                                    // waits one slice before the next pass.
                                    if (callaza_loc_sr != null) callaza_loc_sr.Close();
                                    callaza_loc_sr = null;
                                    Thread.Sleep(callaza_a_iCasovaSlucka);
                                }
                            }
                            else
                            {
                                Thread.Sleep(callaza_a_iCasovaSlucka);
                            }
                        }
                        catch
                        {
                            // Failures outside the read end the attempts, and the result check
                            // below reports them.
                            break;
                        }
                        finally
                        {
                            if (callaza_loc_sr != null) callaza_loc_sr.Close();
                            callaza_loc_sr = null;
                        }
                    }
                    else
                    {
                        break;
                    }
                }
                
            }
            catch (Exception callaza_loc_ex) {
                throw callaza_loc_ex;
            }
            // A successful reply must be "OK" and must carry exactly one value per key of each
            // table, before plus after. Each value is then routed to the table that owns its key,
            // checking the before-table first; the second value of a key present in both goes to
            // the after-table. On any mismatch the caller's tables are left untouched and an
            // exception is thrown.
            if (callaza_loc_resultFM == "OK" && callaza_loc_htHodnotyFM.Count + callaza_loc_htHodnotyFMPo.Count == iRegHodnotyPred + iRegHodnotyPo) {
                foreach (DictionaryEntry callaza_loc_deTemp in callaza_loc_htHodnotyFM)
                {
                    object callaza_loc_oKey = callaza_loc_deTemp.Key;
                    if (callaza_a_htHodnotyPred.ContainsKey(callaza_loc_oKey)) callaza_a_htHodnotyPred[callaza_loc_oKey] = callaza_loc_deTemp.Value;
                    else if (callaza_a_htHodnotyPo.ContainsKey(callaza_loc_oKey)) callaza_a_htHodnotyPo[callaza_loc_oKey] = callaza_loc_deTemp.Value;
                }
                foreach (DictionaryEntry callaza_loc_deTemp in callaza_loc_htHodnotyFMPo) callaza_a_htHodnotyPo[callaza_loc_deTemp.Key] = callaza_loc_deTemp.Value;
            }
            else
            {
                // No OK or error line after all attempts gives the generic communication message.
                if (callaza_loc_resultFM == "")
                    callaza_loc_resultFM = "Komunikácia s FM - skúste zvýšiť Počet pokusov opakovania alebo Povolený čas odozvy v Nastaveniach pokladne";
                throw new Exception(callaza_loc_resultFM);
            }
        }

        #endregion // Lokalne metody



        /// <summary>
        /// Vrati hash table s prepisanymi hodnotami znaku z registra FM.
        /// </summary>
        /// <param name="hodnotaregistra">Hodnota registra</param>
        /// <returns>Vrati hash table s prepisanymi hodnotami.</returns>
        public static Hashtable VratHodnotyZRegFM(string hodnotaregistra) {
            // Seventeen named flags, all false by default, so a register value of zero or below
            // returns the table with every flag false.
            Hashtable callaza_loc_htRet = new Hashtable();
            
            callaza_loc_htRet.Add("UD", false);
            callaza_loc_htRet.Add("TS", false);
            callaza_loc_htRet.Add("I", false);
            callaza_loc_htRet.Add("DU", false);
            callaza_loc_htRet.Add("AD", false);
            callaza_loc_htRet.Add("DP", false);
            callaza_loc_htRet.Add("F", false);
            callaza_loc_htRet.Add("P", false);
            callaza_loc_htRet.Add("D", false);
            callaza_loc_htRet.Add("S", false);
            callaza_loc_htRet.Add("DL", false);
            callaza_loc_htRet.Add("HV", false);
            callaza_loc_htRet.Add("AT", false);
            callaza_loc_htRet.Add("TM", false);
            callaza_loc_htRet.Add("T1", false);
            callaza_loc_htRet.Add("T2", false);
            callaza_loc_htRet.Add("T3", false);
            
            try
            {
                // int.Parse runs under the current culture. Non-numeric or overflowing text
                // returns null instead of a table, so callers have to check for null.
                int callaza_loc_iReg = int.Parse(hodnotaregistra);
                if (callaza_loc_iReg > 0)
                {
                    // The flags are peeled off from the highest bit down. Bit 64 has no flag and
                    // is taken off without one. For example, 131077 gives UD, T1 and T3.
                    if (callaza_loc_iReg - 131072 >= 0)
                    {
                        callaza_loc_htRet["UD"] = true;
                        callaza_loc_iReg -= 131072;
                    }
                    if (callaza_loc_iReg - 65536 >= 0)
                    {
                        callaza_loc_htRet["TS"] = true;
                        callaza_loc_iReg -= 65536;
                    }
                    if (callaza_loc_iReg - 32768 >= 0)
                    {
                        callaza_loc_htRet["I"] = true;
                        callaza_loc_iReg -= 32768;
                    }
                    if (callaza_loc_iReg - 16384 >= 0)
                    {
                        callaza_loc_htRet["DU"] = true;
                        callaza_loc_iReg -= 16384;
                    }
                    if (callaza_loc_iReg - 8192 >= 0)
                    {
                        callaza_loc_htRet["AD"] = true;
                        callaza_loc_iReg -= 8192;
                    }
                    if (callaza_loc_iReg - 4096 >= 0)
                    {
                        callaza_loc_htRet["DP"] = true;
                        callaza_loc_iReg -= 4096;
                    }
                    if (callaza_loc_iReg - 2048 >= 0)
                    {
                        callaza_loc_htRet["F"] = true;
                        callaza_loc_iReg -= 2048;
                    }
                    if (callaza_loc_iReg - 1024 >= 0)
                    {
                        callaza_loc_htRet["P"] = true;
                        callaza_loc_iReg -= 1024;
                    }
                    if (callaza_loc_iReg - 512 >= 0)
                    {
                        callaza_loc_htRet["D"] = true;
                        callaza_loc_iReg -= 512;
                    }
                    if (callaza_loc_iReg - 256 >= 0)
                    {
                        callaza_loc_htRet["S"] = true;
                        callaza_loc_iReg -= 256;
                    }
                    if (callaza_loc_iReg - 128 >= 0)
                    {
                        callaza_loc_htRet["DL"] = true;
                        callaza_loc_iReg -= 128;
                    }
                    if (callaza_loc_iReg - 64 >= 0) callaza_loc_iReg -= 64;
                    if (callaza_loc_iReg - 32 >= 0)
                    {
                        callaza_loc_htRet["HV"] = true;
                        callaza_loc_iReg -= 32;
                    }
                    if (callaza_loc_iReg - 16 >= 0)
                    {
                        callaza_loc_htRet["AT"] = true;
                        callaza_loc_iReg -= 16;
                    }
                    if (callaza_loc_iReg - 8 >= 0)
                    {
                        callaza_loc_htRet["TM"] = true;
                        callaza_loc_iReg -= 8;
                    }
                    if (callaza_loc_iReg - 4 >= 0)
                    {
                        callaza_loc_htRet["T1"] = true;
                        callaza_loc_iReg -= 4;
                    }
                    if (callaza_loc_iReg - 2 >= 0)
                    {
                        callaza_loc_htRet["T2"] = true;
                        callaza_loc_iReg -= 2;
                    }
                    if (callaza_loc_iReg - 1 >= 0)
                    {
                        callaza_loc_htRet["T3"] = true;
                        callaza_loc_iReg--;
                    }
                }
            }
            catch (Exception)
            {
                return null;
            }
            return callaza_loc_htRet;
        }

        /// <summary>
        /// Builds the field part of an item command by walking the row's columns in table order.
        /// For sdph, pk, jc and text it appends ';' plus the value, so reordering the DataTable
        /// columns reorders the fields sent. Example: columns kodfm, jc, pk, text, sdph give
        /// ;jc;pk;text;letter. Other columns are skipped.
        /// </summary>
        private string CALLAZA_m_VratRiadokPreFM(System.Collections.Hashtable callaza_a_htKodyDPHzFM, System.Data.DataRow callaza_a_drRiadok, bool callaza_a_bVystupDoSuboru, bool callaza_a_bJCD) {
            string callaza_loc_sRet = "";
            
            foreach (System.Data.DataColumn callaza_loc_dcTemp in callaza_a_drRiadok.Table.Columns) {
                switch (callaza_loc_dcTemp.ColumnName) {
                    case "sdph": {
                        // The rate text becomes a letter through CALLAZA_m_VratKodDPHzFM, which
                        // throws if no stored rate matches.
                        callaza_loc_sRet += ";" + CALLAZA_m_VratKodDPHzFM(callaza_a_htKodyDPHzFM, callaza_a_drRiadok[callaza_loc_dcTemp].ToString(), callaza_a_bJCD);
                        break;
                    }
                    case "pk": {
                        callaza_loc_sRet += ";" + callaza_a_drRiadok[callaza_loc_dcTemp].ToString();
                        break;
                    }
                    case "jc": {
                        callaza_loc_sRet += ";" + callaza_a_drRiadok[callaza_loc_dcTemp].ToString();
                        break;
                    }
                    case "text": {
                        callaza_loc_sRet += ";" + callaza_a_drRiadok[callaza_loc_dcTemp].ToString();
                        break;
                    }
                }
            }
            return callaza_loc_sRet;
        }

        /// <summary>
        /// Writes a text-only row as two T lines and counts one row. The first line is the text.
        /// The second is the pk quantity rounded to three decimals and right-aligned in 12
        /// characters, so pk "2" becomes "2.000" with seven leading spaces.
        /// </summary>
        private string CALLAZA_m_VratTextRiadokPreFM(System.Data.DataRow callaza_a_drTemp, ref int callaza_a_iRiadok) {
            string callaza_loc_sReturn = "";
            int callaza_loc_iDesMiestPriblizny = 3;
            int callaza_loc_iDlzkaJednehoRiadkuPriblizny = 12;
            callaza_loc_sReturn += "\x1b;T;";
            callaza_loc_sReturn += callaza_a_drTemp["text"].ToString();
            callaza_loc_sReturn += "\r";
            callaza_loc_sReturn += "\x1b;T;";
            callaza_loc_sReturn += CALLAZA_m_AdjustNumericString(callaza_a_drTemp["pk"].ToString(), callaza_loc_iDesMiestPriblizny).PadLeft(callaza_loc_iDlzkaJednehoRiadkuPriblizny);
            callaza_loc_sReturn += "\r";
            callaza_a_iRiadok++;
            return callaza_loc_sReturn;
        }

        /// <summary>
        /// Turns batch/service text into T lines. The input is split at CR LF, and each line must
        /// hold three fields separated by '|'. A first field of SN gives a service line with the
        /// second field, when TlacSercis is set. Other first fields give a batch line, when
        /// TlacSarze is set: the second field padded to 32, then the third rounded to one decimal
        /// in five characters.
        /// </summary>
        private string CALLAZA_m_VratSercisSarzePreFM(string callaza_a_sText) {
            string callaza_loc_sSepar = "\r\n";
            string callaza_loc_sText = callaza_a_sText;
            int callaza_loc_iPos;
            string callaza_loc_sLine = "";
            int callaza_loc_iKola;
            System.Collections.ArrayList callaza_loc_alUdaje = new System.Collections.ArrayList();
            string callaza_loc_sReturn = "";
            int callaza_loc_iDesMiestPriblizny = 1;
            int callaza_loc_iDlzkaJednehoRiadkuPriblizny = 5;


            try
            {
                // A last segment without a trailing CR LF is dropped, because the loop ends when
                // no separator is found.
                while (callaza_loc_sText != "") {
                    callaza_loc_iPos = callaza_loc_sText.IndexOf(callaza_loc_sSepar);
                    if (callaza_loc_iPos > -1) {
                        callaza_loc_alUdaje.Clear();
                        callaza_loc_sLine = callaza_loc_sText.Substring(0, callaza_loc_iPos);
                        // A line with fewer than two '|' makes Substring throw, and the catch
                        // below discards the whole result, not just that line.
                        callaza_loc_iKola = callaza_loc_sLine.IndexOf("|");
                        callaza_loc_alUdaje.Add(callaza_loc_sLine.Substring(0, callaza_loc_iKola));
                        callaza_loc_sLine = callaza_loc_sLine.Substring(callaza_loc_iKola + 1);
                        callaza_loc_iKola = callaza_loc_sLine.IndexOf("|");
                        callaza_loc_alUdaje.Add(callaza_loc_sLine.Substring(0, callaza_loc_iKola));
                        callaza_loc_sLine = callaza_loc_sLine.Substring(callaza_loc_iKola + 1);
                        callaza_loc_alUdaje.Add(callaza_loc_sLine);
                        // Example: "SN|123|0" followed by CR LF gives ESC;T; SC:123 CR.
                        if(callaza_loc_alUdaje[0].ToString() == "SN" ) {
                            if (CALLAZA_Mng_FM.TlacSercis) {
                                callaza_loc_sReturn += "\x1b;T;";
                                callaza_loc_sReturn += " SC:" + callaza_loc_alUdaje[1].ToString();
                                callaza_loc_sReturn += "\r";
                            }
                        }
                        else {
                            if (CALLAZA_Mng_FM.TlacSarze) {
                                callaza_loc_sReturn += "\x1b;T;";
                                // Example: "X|A1|2" followed by CR LF gives ESC;T; Š:A1 padded to
                                // 32 characters, then "  2.0".
                                callaza_loc_sReturn += " Š:" + callaza_loc_alUdaje[1].ToString().PadRight(32);
                                callaza_loc_sReturn += CALLAZA_m_AdjustNumericString(callaza_loc_alUdaje[2].ToString(), callaza_loc_iDesMiestPriblizny).PadLeft(callaza_loc_iDlzkaJednehoRiadkuPriblizny);
                                callaza_loc_sReturn += "\r";
                            }
                        }
                        // Advance past the separator; the text becomes empty when nothing follows
                        // it.
                        if (callaza_loc_sText.Length > callaza_loc_iPos + callaza_loc_sSepar.Length)
                            callaza_loc_sText = callaza_loc_sText.Substring(callaza_loc_iPos + callaza_loc_sSepar.Length);
                        else
                            callaza_loc_sText = "";
                    }
                    else callaza_loc_sText = "";
                }
            }
            catch
            {
                // Any parsing error yields an empty string, so no batch or service lines are
                // printed for that row.
                callaza_loc_sReturn = ""; 
            }
            return callaza_loc_sReturn;
        }

        /// <summary>
        /// Splits free text into ESC;T; lines of 38 characters, padding the last one with spaces to
        /// 38. Nothing is produced when TlacFreeText is off or the text is empty. Example: 80
        /// characters give lines of 38, 38, and 4 plus 34 spaces.
        /// </summary>
        private string CALLAZA_m_VratFreeTextPreFM(string callaza_a_sFreeText) {
            string callaza_loc_sReturn = "";
            int callaza_loc_iARIADOK = 38;
            
            if (CALLAZA_Mng_FM.TlacFreeText && callaza_a_sFreeText != "") {
                string callaza_loc_sTemp = callaza_a_sFreeText;
                string callaza_loc_sText;
                while(callaza_loc_sTemp.Length > 0) {
                    if(callaza_loc_sTemp.Length > callaza_loc_iARIADOK) {
                        callaza_loc_sText = callaza_loc_sTemp.Substring(0, callaza_loc_iARIADOK);
                        callaza_loc_sTemp = callaza_loc_sTemp.Substring(callaza_loc_iARIADOK);
                    }
                    else {
                        callaza_loc_sText = callaza_loc_sTemp.PadRight(callaza_loc_iARIADOK, ' ');
                        callaza_loc_sTemp = "";
                    }
                    callaza_loc_sReturn += "\x1b;T;" + callaza_loc_sText + "\r";
                }
            }

            return callaza_loc_sReturn;
        }

        /// <summary>
        /// After upper-casing and trimming, maps a first letter A to E onto S;0 through S;4; any
        /// other first letter gives an empty code. A one-character mode returns that code. A longer
        /// mode turns it into SC;n and appends the rest, so "a;5" becomes "SC;0;5" and "X;5"
        /// becomes just ";5". An empty or blank mode throws on Substring.
        /// </summary>
        private string VratEscSeqPreMod(string mod) {
            string callaza_loc_sMODT = "";
            mod = mod.ToUpper().Trim();
            switch (mod.Substring(0, 1)) {
                case "A": {
                    callaza_loc_sMODT = "S;0";
                    break;
                }
                case "B": {
                    callaza_loc_sMODT = "S;1";
                    break;
                }
                case "C": {
                    callaza_loc_sMODT = "S;2";
                    break;
                }
                case "D": {
                    callaza_loc_sMODT = "S;3";
                    break;
                }
                case "E": {
                    callaza_loc_sMODT = "S;4";
                    break;
                }
            }
            if (mod.Length == 1) return callaza_loc_sMODT;
            callaza_loc_sMODT = callaza_loc_sMODT.Replace(";", "C;");
            callaza_loc_sMODT += mod.Substring(1);
            return callaza_loc_sMODT;
        }

        /// <summary>
        /// Vrati KodDPHzFM pre konkretnu sadzbu DPH. Nepoda sa najst tak hodi Exception
        /// </summary>
        /// <param name="callaza_a_htKodyDPHzFM">Hashtable s kodmi DPH</param>
        /// <param name="callaza_a_sSadzbaDPH">sadzba DPH</param>
        /// <returns>Vrati kod DPH z FM pre akt. sadzbu DPH</returns>
        private string CALLAZA_m_VratKodDPHzFM(Hashtable callaza_a_htKodyDPHzFM, string callaza_a_sSadzbaDPH, bool callaza_a_bJCD) {
            try {
                // The rate text is parsed under the current culture; a non-numeric rate throws.
                decimal callaza_loc_dSadzbaDPH = decimal.Parse(callaza_a_sSadzbaDPH);
                // Rate 0 gives A whether callaza_a_bJCD is set or not.
                if (callaza_loc_dSadzbaDPH == 0) return "A";
                // Stored rates are compared in order from kDPH1 to kDPH4, skipping empty ones, and
                // the first equal rate decides. Stored values were already divided by 100 when
                // read, so a stored "20" matches a rate "20" and gives B, or D with
                // callaza_a_bJCD. A missing key makes ToString() on null throw.
                if(callaza_a_htKodyDPHzFM[GetValue.kDPH1].ToString() != "" && decimal.Parse(callaza_a_htKodyDPHzFM[GetValue.kDPH1].ToString()) == callaza_loc_dSadzbaDPH) return callaza_a_bJCD ? "D" : "B";
                if(callaza_a_htKodyDPHzFM[GetValue.kDPH2].ToString() != "" && decimal.Parse(callaza_a_htKodyDPHzFM[GetValue.kDPH2].ToString()) == callaza_loc_dSadzbaDPH) return callaza_a_bJCD ? "E" : "C";
                if(callaza_a_htKodyDPHzFM[GetValue.kDPH3].ToString() != "" && decimal.Parse(callaza_a_htKodyDPHzFM[GetValue.kDPH3].ToString()) == callaza_loc_dSadzbaDPH) return callaza_a_bJCD ? "H" : "F";
                // If no stored rate matches, an exception naming the rate is thrown and the
                // document is aborted.
                if(callaza_a_htKodyDPHzFM[GetValue.kDPH4].ToString() != "" && decimal.Parse(callaza_a_htKodyDPHzFM[GetValue.kDPH4].ToString()) == callaza_loc_dSadzbaDPH) return callaza_a_bJCD ? "I" : "G";
                else throw new Exception("Sadzbe DPH" + callaza_a_sSadzbaDPH + "% nezodpovedá žiadny kód vo FM!");
            }
            catch (Exception callaza_loc_ex) {
                throw callaza_loc_ex;
            }
        }

        /// <summary>
        /// Napocita find string pre citanie hodnot.
        /// </summary>
        /// <param name="callaza_a_htHodnotyFM">ref Hashtable s hodnotami z FM</param>
        /// <returns>Vrati string - escape sekvenciu</returns>
        private string CALLAZA_m_NaplnKlucePreCitanieFM(Hashtable callaza_a_htHodnotyFM) {
            string callaza_loc_sRet = "";
            // One ESC;IV;key CR per key, in Hashtable enumeration order, which is not insertion
            // order; an empty table gives an empty string. The file-mode readers pair values with
            // keys by name, so the order does not matter there.
            foreach (string callaza_loc_sKey in callaza_a_htHodnotyFM.Keys) callaza_loc_sRet += "\x1b;IV;" + callaza_loc_sKey + "\r";
            return callaza_loc_sRet;
        }

        /// <summary>
        /// Vrati zarovnany string pre FM.
        /// </summary>
        /// <param name="callaza_a_sValue">Suma</param>
        /// <param name="callaza_a_iLevel">pocet desatinnych miest</param>
        /// <returns>Vrati retazec zaokruhleny na iLevel desatinnych miest. neda vsak pady(00)!</returns>
        private string CALLAZA_m_AdjustNumericString(string callaza_a_sValue, int callaza_a_iLevel) {
            string callaza_loc_sRet = "";
            decimal callaza_loc_dValue = 0.00M;
            decimal callaza_loc_dDivider = 0.00M;
            decimal callaza_loc_dVysledok = 0.00M;
            try
            {
                // An empty string counts as 0. Other text is parsed under the current culture,
                // while the result below uses '.' regardless of culture.
                callaza_loc_dValue = decimal.Parse(callaza_a_sValue == "" ? "0" : callaza_a_sValue);
                // Scale factor 10 to the power of the level, for example 1000 for three decimals.
                callaza_loc_dDivider = (decimal)Math.Pow(10.00, callaza_a_iLevel);
                // Math.Round on a decimal rounds halves to even, so the magnitude is rounded here
                // and the exact-half case is corrected below.
                callaza_loc_dVysledok = Math.Round(Math.Abs(callaza_loc_dValue * callaza_loc_dDivider));
                if (callaza_loc_dValue < 0) callaza_loc_dVysledok = -callaza_loc_dVysledok;
                // Exact halves are pushed away from zero. Example: 2.0005 at three decimals scales
                // to 2000.5 and rounds to even 2000. Being exactly 0.5 away, it becomes 2001,
                // giving 2.001; likewise -2.0005 gives -2.001.
                if (Math.Abs(callaza_loc_dVysledok - callaza_loc_dValue * callaza_loc_dDivider) == 0.5M)
                {
                    if (callaza_loc_dValue > 0) callaza_loc_dVysledok = Math.Round(callaza_loc_dValue * callaza_loc_dDivider + 0.5M);
                    else callaza_loc_dVysledok = Math.Round(callaza_loc_dValue * callaza_loc_dDivider - 0.5M);
                }
                // Scaled back and printed with the invariant culture.
                callaza_loc_sRet = (callaza_loc_dVysledok / callaza_loc_dDivider).ToString(CultureInfo.InvariantCulture);
                // Level 0 skips padding, so whole numbers come back without a decimal point.
                if (callaza_a_iLevel != 0)
                {
                    // Pads with zeros up to the requested decimals, for example 2.5 at 3 becomes
                    // "2.500", with '.' in any culture.
                    if (callaza_loc_sRet.IndexOf(".") == -1) callaza_loc_sRet += ".";
                    int callaza_loc_iLength = callaza_loc_sRet.Length;
                    int callaza_loc_iPos = callaza_loc_sRet.IndexOf(".") + 1;
                    if (callaza_loc_iLength - callaza_loc_iPos < callaza_a_iLevel) callaza_loc_sRet = callaza_loc_sRet.PadRight(callaza_a_iLevel + callaza_loc_iPos, '0');
                }
            }
            catch (Exception callaza_loc_ex) {
                throw callaza_loc_ex;
            }
            return callaza_loc_sRet;
        }

        /// <summary>
        /// Current local time as six digits with leading zeros, so 9:05:07 gives "090507". It is
        /// used in the .IN, .out and .zal file names.
        /// </summary>
        private string CALLAZA_m_GetCurrentHHMMSS() {
            string callaza_loc_sRet = "";
            try {
                System.DateTime callaza_loc_datetime = System.DateTime.Now;
                int callaza_loc_iHour = callaza_loc_datetime.Hour;
                int callaza_loc_iMin = callaza_loc_datetime.Minute;
                int callaza_loc_iSec = callaza_loc_datetime.Second;
                string callaza_a_sHH = callaza_loc_iHour < 10 ? "0" + callaza_loc_iHour.ToString() : callaza_loc_iHour.ToString();
                string callaza_a_sMM = callaza_loc_iMin < 10 ? "0" + callaza_loc_iMin.ToString() : callaza_loc_iMin.ToString();
                string callaza_a_sSS = callaza_loc_iSec < 10 ? "0" + callaza_loc_iSec.ToString() : callaza_loc_iSec.ToString();
                callaza_loc_sRet = callaza_a_sHH + callaza_a_sMM + callaza_a_sSS;
            }
            catch (Exception callaza_loc_ex) {
                throw callaza_loc_ex;
            }
            return callaza_loc_sRet;
        }

        /// <summary>
        /// Current local date as year, month and day with leading zeros; false keeps only the last
        /// two year digits. Callers here pass false, so file names carry a six-digit date.
        /// </summary>
        private string CALLAZA_m_GetCurrentYYYYMMDD(bool callaza_a_bYear4) {
            string callaza_loc_sRet = "";
            try {
                System.DateTime callaza_loc_datetime = System.DateTime.Now;
                int callaza_loc_iYear = callaza_loc_datetime.Year;
                int callaza_loc_iMonth = callaza_loc_datetime.Month;
                int callaza_loc_iDay = callaza_loc_datetime.Day;
                string callaza_a_sYY = callaza_loc_iYear.ToString();
                string callaza_a_sMM = callaza_loc_iMonth < 10 ? "0" + callaza_loc_iMonth.ToString() : callaza_loc_iMonth.ToString();
                string callaza_a_sDD = callaza_loc_iDay < 10 ? "0" + callaza_loc_iDay.ToString() : callaza_loc_iDay.ToString();
                if (!callaza_a_bYear4) callaza_a_sYY = callaza_a_sYY.Substring(2, 2);
                callaza_loc_sRet = callaza_a_sYY + callaza_a_sMM + callaza_a_sDD;
            }
            catch (Exception callaza_loc_ex) {
                throw callaza_loc_ex;
            }
            return callaza_loc_sRet;
        }

        /// <summary>
        /// Turns device text into file form: every ESC; is removed and every CR becomes CR LF.
        /// ESC;BO CR ESC;BOX CR, for example, becomes BO CR LF BOX CR LF. A CR LF already present
        /// becomes CR CR LF.
        /// </summary>
        private string CALLAZA_m_OdstranESCPridajLF(string callaza_a_sRetIn) {
            string callaza_loc_sRetOut = callaza_a_sRetIn;
            callaza_loc_sRetOut = callaza_loc_sRetOut.Replace("\x1b;", "");
            callaza_loc_sRetOut = callaza_loc_sRetOut.Replace("\r", "\r\n");
            return callaza_loc_sRetOut;
        }

        /// <summary>
        /// Vystupna kodova (ANSI 1250 default) stranka v EASYPOS-e je 852 a nezobrazia sa diakriticke znaky, treba nahradit Encoding.Normal.
        /// </summary>
        /// <param name="callaza_a_sString">Vystupny string</param>
        /// <param name="callaza_a_encOutputEncoding">Vystupne kódovanie</param>
        /// <returns>Vstupny string skonvertovany</returns>
        private string CALLAZA_m_ConvertString(string callaza_a_sString, out Encoding callaza_a_encOutputEncoding) {
            string callaza_loc_sRet = "";
            callaza_a_encOutputEncoding = null;
            try {
                // Chooses both the text transformation and the file encoding from KodovanieBlocku.
                switch (CALLAZA_Mng_FM.KodovanieBlocku)
                {
                    case "852": 
                        Encoding callaza_loc_ascii;
                        // Code page 852 branch: the text is encoded with the default page,
                        // converted byte-wise to 852, and decoded again with 852. Characters
                        // missing from either page come back as fallback characters, and the
                        // writer then encodes the result with 852.
                        callaza_a_encOutputEncoding = System.Text.Encoding.GetEncoding(852);
                        callaza_loc_ascii = System.Text.Encoding.Default;
                        byte[] callaza_loc_asciiBytes = callaza_loc_ascii.GetBytes(callaza_a_sString);
                        byte[] callaza_loc_852Bytes = Encoding.Convert(callaza_loc_ascii, callaza_a_encOutputEncoding, callaza_loc_asciiBytes);
                        char[] chars = new char[callaza_a_encOutputEncoding.GetCharCount(callaza_loc_852Bytes, 0, callaza_loc_852Bytes.Length)];
                        callaza_a_encOutputEncoding.GetChars(callaza_loc_852Bytes, 0, callaza_loc_852Bytes.Length, chars, 0);
                        callaza_loc_sRet = new string(chars);
                        break;
                    default:
                        // Other values: diacritics are stripped with the same 66-character tables
                        // as in EasyPosWrites, and the file is written in Encoding.Default.
                        callaza_a_encOutputEncoding = Encoding.Default;
                        string callaza_a_sDia = "ľščťžýáíéňäôúďĽŠČŤŽÝÁÍÉŇÄÔÚĎüÜâÂůŮćĆëËőŐîÎźŹĺĹśŚöÖóÓěĚăĂżŻńŃŕŔűŰřŘ";
                        string callaza_a_sNoDia = "lsctzyaienaoudLSCTZYAIENAOUDuUaAuUcCeEoOiIzZlLsSoOoOeEaAzZnNrRuUrR";
                        char[] callaza_loc_cRetHodnoty = callaza_a_sString.ToCharArray();
                        int callaza_loc_iCharPos = -1;
                        for (int callaza_loc_iI = 0; callaza_loc_iI < callaza_loc_cRetHodnoty.Length; callaza_loc_iI++)
                        {
                            if ((callaza_loc_iCharPos = callaza_a_sDia.IndexOf(callaza_loc_cRetHodnoty[callaza_loc_iI])) > -1)
                                callaza_loc_cRetHodnoty[callaza_loc_iI] = callaza_a_sNoDia.ToCharArray()[callaza_loc_iCharPos];
                            callaza_loc_sRet += callaza_loc_cRetHodnoty[callaza_loc_iI];
                        }
                        break;
                }
            } 
            catch
            {
                // Any failure returns the input unchanged; the out encoding then holds whatever
                // was assigned before the failure.
                callaza_loc_sRet = callaza_a_sString;
            }
            return callaza_loc_sRet;
        }

        /// <summary>
        /// Vystupna kodova (ANSI 1250 default) stranka v EASYPOS-e je 852 a nezobrazia sa diakriticke znaky, treba nahradit Encoding.Normal.
        /// </summary>
        /// <param name="callaza_a_sString">Vystupny string</param>
        /// <returns>Vstupny string skonvertovany</returns>
        private string CALLAZA_m_ConvertString(string callaza_a_sString) {
            // Strips diacritics only, ignoring KodovanieBlocku; it is used for display text before
            // sending. Characters outside the table, including ESC and CR, stay as they are. On
            // failure the input is returned unchanged.
            string callaza_loc_sRet = "";
            try {
                string callaza_a_sDia = "ľščťžýáíéňäôúďĽŠČŤŽÝÁÍÉŇÄÔÚĎüÜâÂůŮćĆëËőŐîÎźŹĺĹśŚöÖóÓěĚăĂżŻńŃŕŔűŰřŘ";
                string callaza_a_sNoDia = "lsctzyaienaoudLSCTZYAIENAOUDuUaAuUcCeEoOiIzZlLsSoOoOeEaAzZnNrRuUrR";
                char[] callaza_loc_cRetHodnoty = callaza_a_sString.ToCharArray();
                int callaza_loc_iCharPos = -1;
                for (int callaza_loc_iI = 0; callaza_loc_iI < callaza_loc_cRetHodnoty.Length; callaza_loc_iI++)
                {
                    if ((callaza_loc_iCharPos = callaza_a_sDia.IndexOf(callaza_loc_cRetHodnoty[callaza_loc_iI])) > -1)
                        callaza_loc_cRetHodnoty[callaza_loc_iI] = callaza_a_sNoDia.ToCharArray()[callaza_loc_iCharPos];
                    callaza_loc_sRet += callaza_loc_cRetHodnoty[callaza_loc_iI];
                }
            }
            catch
            {
                callaza_loc_sRet = callaza_a_sString;
            }
            return callaza_loc_sRet;
        }

        private string CALLAZA_m_DecodeError(string callaza_a_sInput) {
            string callaza_loc_sRet = callaza_a_sInput;
            try
            {
                // Callers pass only messages containing " : ", so the code is the text after it.
                // If nothing follows, the input comes back unchanged.
                int callaza_loc_iPos = callaza_a_sInput.IndexOf(" : ");
                if (callaza_a_sInput.Length > callaza_loc_iPos + 3)
                {
                    string callaza_loc_sNumVarCHyb = callaza_a_sInput.Substring(callaza_loc_iPos + 3);
                    string callaza_loc_sErrorMsg = "";
                    // Exact match on single error values from 1 to 1024. A combined or padded code
                    // such as "3" or "16 " gets the unknown-error text.
                    switch (callaza_loc_sNumVarCHyb)
                    {
                        case "1":
                            callaza_loc_sErrorMsg = "Nesprávny tvar funkcie, syntaktická chyba"; break;
                        case "2":
                            callaza_loc_sErrorMsg = "Nesprávna postupnosť príkazov (napr. najprv musí byť urobená uzávierka)"; break;
                        case "4":
                            callaza_loc_sErrorMsg = "Nedá sa zapisovať do kópie pásky"; break;
                        case "8":
                            callaza_loc_sErrorMsg = "Chyba pri čítaní z disku, nedostatok prístupových práv"; break;
                        case "16":
                            callaza_loc_sErrorMsg = "Modul neinicializovaný: chyba komunikácie s modulom,neodpovedajúci formát štruktúry údajov, CRC chyba údajov"; break;
                        case "32":
                            callaza_loc_sErrorMsg = "Displej odpojený"; break;
                        case "64":
                            callaza_loc_sErrorMsg = "Fiškálna pamäť odpojená"; break;
                        case "128":
                            callaza_loc_sErrorMsg = "Tlačiareň odpojená"; break;
                        case "256":
                            callaza_loc_sErrorMsg = "Tlačiareň je dlhodobo OFF LINE alebo BUSY"; break;
                        case "512":
                            callaza_loc_sErrorMsg = "Nesprávne zadané heslo"; break;
                        case "1024":
                            callaza_loc_sErrorMsg = "Chyba pri nahrávaní HTX, MF"; break;
                        default:
                            callaza_loc_sErrorMsg = "Neznáma chyba"; break;
                    }
                    // Readable text first, then the original message in brackets; "E5 : 512", for
                    // example, becomes the text listed for 512 followed by "(E5 : 512)".
                    callaza_loc_sRet = callaza_loc_sErrorMsg + " (" + callaza_a_sInput + ")";
                }
            }
            catch 
            {
            }
            return callaza_loc_sRet;
        }

        /// <summary>
        /// Column header for the item list: the CZ wording when Stat is "CZ" and the SK wording
        /// otherwise, followed by a dashed rule, all as T lines. a_bEvid true gives a two-column
        /// header. The callers here reach it only in their non-shortened branch, with
        /// callaza_a_bSKRE false, so they get the four-column one.
        /// </summary>
        private string m_SetDocLineHeader(bool a_bEvid)
        {
            string retVal = "";
            if (CALLAZA_Mng_FM.Stat == "CZ")
            {
                if (a_bEvid)
                    retVal += "\x1b;T;Zboží/Služba                       Spolu\r";
                else
                    retVal += "\x1b;T;Zboží/Služba   Množstvo     Cena\u00A0  Spolu\r";
            }
            else // SK
            {
                if (a_bEvid)
                    retVal += "\x1b;T;Tovar/Služba                       Spolu\r";
                else
                    retVal += "\x1b;T;Tovar/Služba   Množstvo     Cena\u00A0  Spolu\r";
            }
            retVal += "\x1b;T;----------------------------------------\r";
            return retVal;
        }

        /// <summary>
        /// Appends one line per call to a_sLogFile: the time as HH:mm:ss, blank padding columns,
        /// then "m_Log:" and the message. An empty path disables logging. Any write error, such as
        /// a locked file, is swallowed after a 100 ms pause, so logging never fails the operation.
        /// </summary>
        private void m_Log(string a_sLogFile, string a_sMsg)
        {
            if (a_sLogFile != "")
            {
                try
                {
                    // StreamWriter in append mode with its default UTF-8 encoding. The message is
                    // written raw, so ESC and CR from commands appear in the log as they are.
                    using (StreamWriter sw = new StreamWriter(a_sLogFile, true))
                    {
                        string sMsg = string.Format("{0} {1} {2} {3} {4} {5}:{6}",
                                                    DateTime.Now.ToString("HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
                                                    "" /*riadok*/,
                                                    "".PadRight(8),
                                                    "".PadRight(20),
                                                    "   ",
                                                    "m_Log",
                                                    a_sMsg);
                        sw.WriteLine(sMsg);
                    }
                }
                catch (IOException)
                {
                    Thread.Sleep(100);
                }
                catch (Exception)
                {
                    Thread.Sleep(100);
                }
            }
        }



        /// <summary>
        /// Struktura EASYPOS registrov
        /// </summary>
        public struct GetValue
        {
            /// <summary>
            /// Kod chyby / upozornenia ERR
            /// </summary>
            public const string ERR = "0";
            /// <summary>
            /// Logicky register
            /// </summary>
            public const string REGISTER = "1";
            /// <summary>
            /// Presne číslo pokladne DKP
            /// </summary>
            public const string DKP = "2";
            /// <summary>
            /// Daňové identifikačné číslo DIC
            /// </summary>
            public const string DIC = "3";
            /// <summary>
            /// IČ DPH
            /// </summary>
            public const string IC_DPH = "4";
            /// <summary>
            /// Verzia verzia
            /// </summary>
            public const string verzia = "5";
            /// <summary>
            /// Identifikačný reťazec copyright
            /// </summary>
            public const string copyright = "6";
            /// <summary>
            /// Výrobné číslo modulu (detegovane priamo)
            /// </summary>
            public const string SN = "7";
            /// <summary>
            /// Počet zápisov do EEPROM weeprom
            /// </summary>
            public const string weeprom = "8";
            /// <summary>
            /// IČO ICO
            /// </summary>
            public const string ICO = "9";
            /// <summary>
            /// Prvá sadzba DPH kDPH1
            /// </summary>
            public const string kDPH1 = "10";
            /// <summary>
            /// Druhá sadzba DPH kDPH2
            /// </summary>
            public const string kDPH2 = "11";
            /// <summary>
            /// Tretia sadzba DPH kDPH3
            /// </summary>
            public const string kDPH3 = "12";
            /// <summary>
            /// Štvrtá sadzba DPH kDPH4
            /// </summary>
            public const string kDPH4 = "13";
            /// <summary>
            /// SN fiskálnej pamäte SNFP
            /// </summary>
            public const string SNFP = "14";
            /// <summary>
            /// Či posledný doklad bol zaúčtovaný DokladZauctovany
            /// </summary>
            public const string DokladZauctovany = "15";
            /// <summary>
            /// Dátum uvedenia do prevádzky DatumUvedDoPrevadzky
            /// </summary>
            public const string DatumUvedDoPrevadzky = "16";
            /// <summary>
            /// Dátum poslednej údržby DatumUdrzby
            /// </summary>
            public const string DatumUdrzby = "17";
            /// <summary>
            /// Počet znakov vo výstupnom buffri PocetZnakovVystBuf
            /// </summary>
            public const string PocZnakovVystBuf = "18";
            /// <summary>
            /// Čas modulu CasModulu
            /// </summary>
            public const string CasModulu = "19";
            /// <summary>
            /// Suma hotovostí grandtotal GT2
            /// </summary>
            public const string GT2 = "20";
            /// <summary>
            /// Suma iných platidiel grandtotal GT3
            /// </summary>
            public const string GT3 = "21";
            /// <summary>
            /// Suma mincovníc grandtotal GT3mi
            /// </summary>
            public const string GT3mi = "22";
            /// <summary>
            /// Počet mincovníc grandtotal GT3miCnt
            /// </summary>
            public const string GT3miCnt = "23";
            /// <summary>
            /// Stravné lístky grandtotal GT3st
            /// </summary>
            public const string GT3st = "24";
            /// <summary>
            /// Počet stravných lístkov grandtotal GT3stCnt
            /// </summary>
            public const string GT3stCnt = "25";
            /// <summary>
            /// Poukážky grandtotal GT3zl
            /// </summary>
            public const string GT3zl = "26";
            /// <summary>
            /// Počet poukážok grandtotal GT3zlCnt
            /// </summary>
            public const string GT3zlCnt = "27";
            /// <summary>
            /// Platobná karta grandtotal GT1pr
            /// </summary>
            public const string GT1pr = "28";
            /// <summary>
            /// Počet platobných kariet grandtotal GT1prCnt
            /// </summary>
            public const string GT1prCnt = "29";
            /// <summary>
            /// Platiace šeky grandtotal GT1pl
            /// </summary>
            public const string GT1pl = "30";
            /// <summary>
            /// Počet platiacich šekov grandtotal GT1plCnt
            /// </summary>
            public const string GT1plCnt = "31";
            /// <summary>
            /// Ceniny grandtotal GT3vr
            /// </summary>
            public const string GT3vr = "32";
            /// <summary>
            /// Počet cenín grandtotal GT3vrCnt
            /// </summary>
            public const string GT3vrCnt = "33";
            /// <summary>
            /// Dokumenty-účtovné poznámky grandtotal GTnd
            /// </summary>
            public const string GTnd = "34";
            /// <summary>
            /// Počet dokumentov-účtovných poznámok grandtotal GTndCnt
            /// </summary>
            public const string GTndCnt = "35";
            /// <summary>
            /// Vklad grandtotal Vklad
            /// </summary>
            public const string Vklad = "36";
            /// <summary>
            /// Počet vkladov grandtotal VkladCnt
            /// </summary>
            public const string VkladCnt = "37";
            /// <summary>
            /// Výber grandtotal Vyber
            /// </summary>
            public const string Vyber = "38";
            /// <summary>
            /// Počet výberov grandtotal VyberCnt
            /// </summary>
            public const string VyberCnt = "39";
            /// <summary>
            /// Všetky položky denného účtu bez faktúr Sden_z0
            /// </summary>
            public const string Sden_z0 = "40";
            /// <summary>
            /// Všetky položky denného účtu Sden_z1
            /// </summary>
            public const string Sden_z1 = "41";
            /// <summary>
            /// Počet položiek denného účtu Sden_d1
            /// </summary>
            public const string Sden_d1 = "42";
            /// <summary>
            /// Storno položky denného účtu Sden_z2
            /// </summary>
            public const string Sden_z2 = "43";
            /// <summary>
            /// Počet storno položiek denného účtu Sden_d2
            /// </summary>
            public const string Sden_d2 = "44";
            /// <summary>
            /// Všetky zaokrúhlenia denného účtu Sden_z3
            /// </summary>
            public const string Sden_z3 = "45";
            /// <summary>
            /// Počet zaokrúhlení denného účtu Sden_d3
            /// </summary>
            public const string Sden_d3 = "46";
            /// <summary>
            /// Všetky nefiskálne doklady denného účtu Sden_z4
            /// </summary>
            public const string Sden_z4 = "47";
            /// <summary>
            /// Počet nefiskálnych dokladov denného účtu Sden_d4
            /// </summary>
            public const string Sden_d4 = "48";
            /// <summary>
            /// Hodnota zaokrúhlenia denného účtu Sden_zaokr
            /// </summary>
            public const string Sden_zaokr = "49";
            /// <summary>
            /// Počet dokladov denného účtu Sden_docs
            /// </summary>
            public const string Sden_docs = "50";
            /// <summary>
            /// Počet dokladov v hlavičke Sden_docs2
            /// </summary>
            public const string Sden_docs2 = "51";
            /// <summary>
            /// Hodnota v hotovosti Sden_plat1
            /// </summary>
            public const string Sden_plat1 = "52";
            /// <summary>
            /// Hodnota iných platidiel Sden_plat2
            /// </summary>
            public const string Sden_plat2 = "53";
            /// <summary>
            /// Hodnota stravných lístkov Sden_plat3
            /// </summary>
            public const string Sden_plat3 = "54";
            /// <summary>
            /// Hodnota mincovníc Sden_plat4
            /// </summary>
            public const string Sden_plat4 = "55";
            /// <summary>
            /// Hodnota poukážok Sden_plat5
            /// </summary>
            public const string Sden_plat5 = "56";
            /// <summary>
            /// Hodnota cenín Sden_plat6
            /// </summary>
            public const string Sden_plat6 = "57";
            /// <summary>
            /// Hodnota v pokladni Skasa
            /// </summary>
            public const string Skasa = "58";
            /// <summary>
            /// Hodnota v pokladni mínus hodnota vkladov plus hodnota výberov Skasa2
            /// </summary>
            public const string Skasa2 = "59";
            /// <summary>
            /// Celková suma plusových položiek denného účtu Sden_plus
            /// </summary>
            public const string Sden_plus = "60";
            /// <summary>
            /// Dátum poslednej uzávierky DU a dennej uzávierky DUdate
            /// </summary>
            public const string DUdate = "61";
            /// <summary>
            /// Dátum posledného paragónu Ddate
            /// </summary>
            public const string Ddate = "62";
            /// <summary>
            /// Počet paragónov od poslednej uzávierky DUdocs
            /// </summary>
            public const string DUdocs = "63";
            /// <summary>
            /// CRC text paska LOG_TXT
            /// </summary>
            public const string CRCtx = "64";
            /// <summary>
            /// CRC binárna paska LOG_BIN
            /// </summary>
            public const string CRCbin = "65";
            /// <summary>
            /// Číslo dokladu (paragónu)
            /// </summary>
            public const string Doklad = "66";
            /// <summary>
            /// Číslo dokladu (nefiskálny tlač)
            /// </summary>
            public const string Sden_prn = "67";
            /// <summary>
            /// Číslo dokladu (výpis stavov)
            /// </summary>
            public const string Sden_disp = "68";
            /// <summary>
            /// Číslo dokladu (výpis fiškálnej pamäti)
            /// </summary>
            public const string Sden_fp = "69";
            /// <summary>
            /// Číslo dokladu (servisné výpisy)
            /// </summary>
            public const string Sden_serv = "70";
            /// <summary>
            /// Číslo dokladu (správa DPH)
            /// </summary>
            public const string Sden_dph = "71";
            /// <summary>
            /// Kurz meny 1
            /// </summary>
            public const string MenaKurz1 = "72";
            /// <summary>
            /// Kurz meny 2
            /// </summary>
            public const string MenaKurz2 = "73";
            /// <summary>
            /// Kurz meny 3
            /// </summary>
            public const string MenaKurz3 = "74";
            /// <summary>
            /// Kurz meny 4
            /// </summary>
            public const string MenaKurz4 = "75";
            /// <summary>
            /// Počet storien v aktuálnom dni del
            /// </summary>
            public const string del = "76";
            /// <summary>
            /// Počet storien v aktuálnom dni prn
            /// </summary>
            public const string prn = "77";
            /// <summary>
            /// Počet storien v aktuálnom dni disp
            /// </summary>
            public const string disp = "78";
            /// <summary>
            /// Počet storien v aktuálnom dni fp
            /// </summary>
            public const string fp = "79";
            /// <summary>
            /// Počet storien v aktuálnom dni serv
            /// </summary>
            public const string serv = "80";
            /// <summary>
            /// Počet storien v aktuálnom dni dph
            /// </summary>
            public const string dph = "81";
            /// <summary>
            /// Ostatný čas stien del
            /// </summary>
            public const string Datum_del = "82";
            /// <summary>
            /// Ostatný čas stien prn
            /// </summary>
            public const string Datum_prn = "83";
            /// <summary>
            /// Ostatný čas stien disp
            /// </summary>
            public const string Datum_disp = "84";
            /// <summary>
            /// Ostatný čas stien fp
            /// </summary>
            public const string Datum_fp = "85";
            /// <summary>
            /// Ostatný čas stien serv
            /// </summary>
            public const string Datum_serv = "86";
            /// <summary>
            /// Ostatný čas stien dph
            /// </summary>
            public const string Datum_dph = "87";
            /// <summary>
            /// Posledný riadok pásky vo formáte &lt;poradieR&gt;&lt;poradieS&gt; U6 riadok_sum
            /// </summary>
            public const string riadok_sum = "89";
            /// <summary>
            /// Posledný riadok pásky vo formáte &lt;poradieR&gt;&lt;poradieS&gt; U6 riadok_z0
            /// </summary>
            public const string riadok_z0 = "90";
            /// <summary>
            /// Posledný riadok pásky vo formáte &lt;poradieR&gt;&lt;poradieS&gt; U6 riadok_z_kDPH1
            /// </summary>
            public const string riadok_z_kDPH1 = "91";
            /// <summary>
            /// Posledný riadok pásky vo formáte &lt;poradieR&gt;&lt;poradieS&gt; U6 riadok_d_kDPH1
            /// </summary>
            public const string riadok_d_kDPH1 = "92";
            /// <summary>
            /// Posledný riadok pásky vo formáte &lt;poradieR&gt;&lt;poradieS&gt; U6 riadok_z_kDPH2
            /// </summary>
            public const string riadok_z_kDPH2 = "93";
            /// <summary>
            /// Posledný riadok pásky vo formáte &lt;poradieR&gt;&lt;poradieS&gt; U6 riadok_d_kDPH2
            /// </summary>
            public const string riadok_d_kDPH2 = "94";
            /// <summary>
            /// Posledný riadok pásky vo formáte &lt;poradieR&gt;&lt;poradieS&gt; U6 riadok_z_kDPH3
            /// </summary>
            public const string riadok_z_kDPH3 = "95";
            /// <summary>
            /// Posledný riadok pásky vo formáte &lt;poradieR&gt;&lt;poradieS&gt; U6 riadok_d_kDPH3
            /// </summary>
            public const string riadok_d_kDPH3 = "96";
            /// <summary>
            /// Posledný riadok pásky vo formáte &lt;poradieR&gt;&lt;poradieS&gt; U6 riadok_z_kDPH4
            /// </summary>
            public const string riadok_z_kDPH4 = "97";
            /// <summary>
            /// Posledný riadok pásky vo formáte &lt;poradieR&gt;&lt;poradieS&gt; U6 riadok_d_kDPH4
            /// </summary>
            public const string riadok_d_kDPH4 = "98";
            /// <summary>
            /// Posledný riadok pásky vo formáte &lt;poradieR&gt;&lt;poradieS&gt; U6 riadok_zaokr
            /// </summary>
            public const string riadok_zaokr = "99";
            /// <summary>
            /// suma výplát vydavok
            /// </summary>
            public const string vydavok = "115";
            /// <summary>
            /// suma v hotovosti hotovost
            /// </summary>
            public const string hotovost = "119";
            /// <summary>
            /// Posledný riadok pásky vo formáte &lt;poradieR&gt;&lt;poradieS&gt; U6 riadok_hlavicky1
            /// </summary>
            public const string riadok_hlavicky1 = "120";
            /// <summary>
            /// Posledný riadok pásky vo formáte &lt;poradieR&gt;&lt;poradieS&gt; U6 riadok_hlavicky2
            /// </summary>
            public const string riadok_hlavicky2 = "121";
            /// <summary>
            /// Posledný riadok pásky vo formáte &lt;poradieR&gt;&lt;poradieS&gt; U6 riadok_hlavicky3
            /// </summary>
            public const string riadok_hlavicky3 = "122";
            /// <summary>
            /// Posledný riadok pásky vo formáte &lt;poradieR&gt;&lt;poradieS&gt; U6 riadok_hlavicky4
            /// </summary>
            public const string riadok_hlavicky4 = "123";
            /// <summary>
            /// Posledný riadok pásky vo formáte &lt;poradieR&gt;&lt;poradieS&gt; U6 riadok_hlavicky5
            /// </summary>
            public const string riadok_hlavicky5 = "124";
            /// <summary>
            /// Posledný riadok pásky vo formáte &lt;poradieR&gt;&lt;poradieS&gt; U6 riadok_hlavicky6
            /// </summary>
            public const string riadok_hlavicky6 = "125";
            /// <summary>
            /// Posledný riadok pásky vo formáte &lt;poradieR&gt;&lt;poradieS&gt; U6 riadok_hlavicky7
            /// </summary>
            public const string riadok_hlavicky7 = "126";
            /// <summary>
            /// Posledný riadok pásky vo formáte &lt;poradieR&gt;&lt;poradieS&gt; U6 riadok_hlavicky8
            /// </summary>
            public const string riadok_hlavicky8 = "127";
            /// <summary>
            /// Posledný riadok pásky vo formáte &lt;poradieR&gt;&lt;poradieS&gt; U6 riadok_hlavicky9
            /// </summary>
            public const string riadok_hlavicky9 = "128";
            /// <summary>
            /// Posledný riadok pásky vo formáte &lt;poradieR&gt;&lt;poradieS&gt; U6 riadok_hlavicky10
            /// </summary>
            public const string riadok_hlavicky10 = "129";
            /// <summary>
            /// Posledný riadok pásky vo formáte &lt;poradieR&gt;&lt;poradieS&gt; U6 pata_dokladu1
            /// </summary>
            public const string pata_dokladu1 = "130";
            /// <summary>
            /// Posledný riadok pásky vo formáte &lt;poradieR&gt;&lt;poradieS&gt; U6 pata_dokladu2
            /// </summary>
            public const string pata_dokladu2 = "131";
            /// <summary>
            /// Posledný riadok pásky vo formáte &lt;poradieR&gt;&lt;poradieS&gt; U6 pata_dokladu3
            /// </summary>
            public const string pata_dokladu3 = "132";
            /// <summary>
            /// Posledný riadok pásky vo formáte &lt;poradieR&gt;&lt;poradieS&gt; U6 pata_dokladu4
            /// </summary>
            public const string pata_dokladu4 = "133";
            /// <summary>
            /// Posledný riadok pásky vo formáte &lt;poradieR&gt;&lt;poradieS&gt; U6 pata_dokladu5
            /// </summary>
            public const string pata_dokladu5 = "134";
            /// <summary>
            /// Posledný riadok pásky vo formáte &lt;poradieR&gt;&lt;poradieS&gt; U6 pata_dokladu6
            /// </summary>
            public const string pata_dokladu6 = "135";
            /// <summary>
            /// Posledný riadok pásky vo formáte &lt;poradieR&gt;&lt;poradieS&gt; U6 pata_dokladu7
            /// </summary>
            public const string pata_dokladu7 = "136";
            /// <summary>
            /// Posledný riadok pásky vo formáte &lt;poradieR&gt;&lt;poradieS&gt; U6 pata_dokladu8
            /// </summary>
            public const string pata_dokladu8 = "137";
            /// <summary>
            /// Posledný riadok pásky vo formáte &lt;poradieR&gt;&lt;poradieS&gt; U6 pata_dokladu9
            /// </summary>
            public const string pata_dokladu9 = "138";
            /// <summary>
            /// Posledný riadok pásky vo formáte &lt;poradieR&gt;&lt;poradieS&gt; U6 pata_dokladu10
            /// </summary>
            public const string pata_dokladu10 = "139";
            /// <summary>
            /// value of the last row typ / z kajsetu charakter RTE EKL RKL R &lt;GITE Getrank &lt;GESR Gesetztes Schnitzel &lt;SPEI Speise
            /// </summary>
            public const string lk_typ = "140";
            /// <summary>
            /// hodnota posledného riadku sdph / z kajsetu steuern
            /// </summary>
            public const string lk_sdph = "141";
            /// <summary>
            /// hodnota posledného riadku kdph / z kajsetu code_mwst
            /// </summary>
            public const string lk_kdph = "142";
            /// <summary>
            /// value of the last row pk / z kajsetu menge
            /// </summary>
            public const string lk_pk = "143";
            /// <summary>
            /// value of the last row jcd / z kajsetu einhpreis_abs
            /// </summary>
            public const string lk_jcd = "144";
            /// <summary>
            /// value of the last row jc / z kajsetu einheitspreis
            /// </summary>
            public const string lk_jc = "145";
            /// <summary>
            /// value of the last row zaklad / z kajsetu summe_netto
            /// </summary>
            public const string lk_zaklad = "146";
            /// <summary>
            /// value of the last row dph / z kajsetu mwst
            /// </summary>
            public const string lk_dph = "147";
            /// <summary>
            /// value of the last row spolu / z kajsetu summe_brutto
            /// </summary>
            public const string lk_spolu = "148";
            /// <summary>
            /// value of the last row text /name / z kajsetu artikel
            /// </summary>
            public const string lk_nazov = "149";
            /// <summary>
            /// koeficient zaokrúhlenia koef_zaokr
            /// </summary>
            public const string koef_zaokr = "150";
            /// <summary>
            /// celková suma faktúr FAKTURY
            /// </summary>
            public const string Faktura = "151";
            /// <summary>
            /// Celková suma faktúr v sID_DU
            /// </summary>
            public const string Sden_Faktura = "152";
            /// <summary>
            /// Počet faktúr v sID_DU
            /// </summary>
            public const string Sden_Faktura_cnt = "153";
            /// <summary>
            /// vklad - výber
            /// </summary>
            public const string Vklad_Výber = "154";
            /// <summary>
            /// celková obsadenost KP v % - 5 miest max (999,99) k_celkDokl * 100 / k_kap = % - zaokruhluje sa  k_celkDokl podiel  k_kap
            /// </summary>
            public const string celk_obsad = "155";
            /// <summary>
            /// zostávajúci počet dokladov k_celkDokl-k_pocDokl
            /// </summary>
            public const string zost_pocetDU = "156";
            /// <summary>
            /// počet dní do servisu
            /// </summary>
            public const string pocet_dni_servis = "157";
            /// <summary>
            /// (str(sprava_cislo)+';'+str(sprava_poradie)+';'+riad_str_info+';'+node.tag +';'+ basename(st_paska)+';'+str(ln)+';'+str(start))
            /// </summary>
            public const string int_text_STT = "159";
            /// <summary>
            /// pri stornoch vracia dodatocný info
            /// </summary>
            public const string uniID = "160";
            /// <summary>
            /// value of the last row mj / z kajsetu
            /// </summary>
            public const string lk_mj = "161";
            /// <summary>
            /// Suma v 1. mene
            /// </summary>
            public const string SumaMena1 = "162";
            /// <summary>
            /// Suma v 2. mene
            /// </summary>
            public const string SumaMena2 = "163";
            /// <summary>
            /// Suma v 3. mene
            /// </summary>
            public const string SumaMena3 = "164";
            /// <summary>
            /// Suma v 4. mene
            /// </summary>
            public const string SumaMena4 = "165";
            /// <summary>
            /// Suma v 1. mene v EUR
            /// </summary>
            public const string SumaMena1Eur = "166";
            /// <summary>
            /// Suma v 2. mene v EUR
            /// </summary>
            public const string SumaMena2Eur = "167";
            /// <summary>
            /// Suma v 3. mene v EUR
            /// </summary>
            public const string SumaMena3Eur = "168";
            /// <summary>
            /// Suma v 4. mene v EUR
            /// </summary>
            public const string SumaMena4Eur = "169";
            /// <summary>
            /// Verzia verzia
            /// </summary>
            public const string verziaHtx = "172";
            /// <summary>
            /// Kurz aktualneho dokladu v EUR
            /// </summary>
            public const string kurzAktDokl = "175";
            /// <summary>
            /// Suma aktualneho dokladu v mene platobneho prostriedku
            /// </summary>
            public const string sumaMenaAktDokl = "176";
            /// <summary>
            /// Suma aktualneho dokladu v EUR
            /// </summary>
            public const string sumaEurAktDokl = "177";
            /// <summary>
            /// Symbol platobnej meny aktualneho dokladu
            /// </summary>
            public const string symbolMenyAktDokl = "178";
            /// <summary>
            /// celková suma hotovostných platieb - storno
            /// </summary>
            public const string GT2_DI = "180";
            /// <summary>
            /// celková suma ostatných platobných prostriedkov - storno
            /// </summary>
            public const string GT3_DI = "181";
            /// <summary>
            /// celková suma mincoviek - storno
            /// </summary>
            public const string GT3mi_DI = "182";
            /// <summary>
            /// celková suma stravných lístkov - storno
            /// </summary>
            public const string GT3st_DI = "183";
            /// <summary>
            /// celková suma poukážok - storno
            /// </summary>
            public const string GT3zl_DI = "184";
            /// <summary>
            /// celková suma platobných kariet - storno
            /// </summary>
            public const string GT1pr_DI = "185";
            /// <summary>
            /// celková suma platiacich šekov - storno
            /// </summary>
            public const string GT1pl_DI = "186";
            /// <summary>
            /// celková suma cenín - storno
            /// </summary>
            public const string GT3vr_DI = "187";
            /// <summary>
            /// celková suma nefiskálnych dokladov - storno
            /// </summary>
            public const string GTnd_DI = "188";
            /// <summary>
            /// celková suma faktúr - storno
            /// </summary>
            public const string GTfa_DI = "189";
            /// <summary>
            /// Vklad - storno
            /// </summary>
            public const string Vklad_DI = "190";
            /// <summary>
            /// Výber - storno
            /// </summary>
            public const string Výber_DI = "191";
            /// <summary>
            /// Položky aktuálneho DU - storno
            /// </summary>
            public const string Sden_z0_DI = "192";
            /// <summary>
            /// Položky aktuálneho DU - storno
            /// </summary>
            public const string Sden_z1_DI = "193";
            /// <summary>
            /// Počet položiek aktuálneho DU - storno
            /// </summary>
            public const string Sden_d1_DI = "194";
            /// <summary>
            /// Suma storien v aktuálnom dni denného účtu - storno
            /// </summary>
            public const string Sden_z2_DI = "195";
            /// <summary>
            /// Suma storien v aktuálnom dni denného účtu - storno
            /// </summary>
            public const string Sden_d2_DI = "196";
            /// <summary>
            /// Suma zaokrúhlení v aktuálnom dni denného účtu - storno
            /// </summary>
            public const string Sden_z3_DI = "197";
            /// <summary>
            /// Počet zaokrúhlení v aktuálnom dni denného účtu - storno
            /// </summary>
            public const string Sden_d3_DI = "198";
            /// <summary>
            /// Suma nefiskálnych dokladov v aktuálnom dni denného účtu - storno
            /// </summary>
            public const string Sden_z4_DI = "199";
            /// <summary>
            /// Počet nefiskálnych dokladov v aktuálnom dni denného účtu - storno
            /// </summary>
            public const string Sden_d4_DI = "200";
            /// <summary>
            /// Zaokrúhlenie aktuálneho DU - storno
            /// </summary>
            public const string Sden_zaokr_DI = "201";
            /// <summary>
            /// Suma hotovostí v aktuálnom dni denného účtu - storno
            /// </summary>
            public const string Sden_plat1_DI = "202";
            /// <summary>
            /// Suma ostatných platobných prostriedkov v aktuálnom dni denného účtu - storno
            /// </summary>
            public const string Sden_plat2_DI = "203";
            /// <summary>
            /// Suma stravných zložiel v aktuálnom dni denného účtu - storno
            /// </summary>
            public const string Sden_plat3_DI = "204";
            /// <summary>
            /// Suma mincoviek v aktuálnom dni denného účtu - storno
            /// </summary>
            public const string Sden_plat4_DI = "205";
            /// <summary>
            /// Suma poukážok v aktuálnom dni denného účtu - storno
            /// </summary>
            public const string Sden_plat5_DI = "206";
            /// <summary>
            /// Suma cenín v aktuálnom dni denného účtu - storno
            /// </summary>
            public const string Sden_plat6_DI = "207";
            /// <summary>
            /// Dátum poslednej uzávierky DU a dennej uzávierky DUdate - storno
            /// </summary>
            public const string datumPoslUzav_DI = "208";
            /// <summary>
            /// Posledné číslo uzávierky DU - storno
            /// </summary>
            public const string cisloPoslUzav_DI = "209";
            /// <summary>
            /// In /
            /// </summary>
            public const string infoUzav = "210";
            /// <summary>
            /// Suma v 1. mene - storno
            /// </summary>
            public const string SumaMena1_DI = "220";
            /// <summary>
            /// Suma v 2. mene - storno
            /// </summary>
            public const string SumaMena2_DI = "221";
            /// <summary>
            /// Suma v 3. mene - storno
            /// </summary>
            public const string SumaMena3_DI = "222";
            /// <summary>
            /// Suma v 4. mene - storno
            /// </summary>
            public const string SumaMena4_DI = "223";
            /// <summary>
            /// Suma v 1. mene v EUR - storno
            /// </summary>
            public const string SumaMena1Eur_DI = "224";
            /// <summary>
            /// Suma v 2. mene v EUR - storno
            /// </summary>
            public const string SumaMena2Eur_DI = "225";
            /// <summary>
            /// Suma v 3. mene v EUR - storno
            /// </summary>
            public const string SumaMena3Eur_DI = "226";
            /// <summary>
            /// Suma v 4. mene v EUR - storno
            /// </summary>
            public const string SumaMena4Eur_DI = "227";
            /// <summary>
            /// Stav autovkladu
            /// </summary>
            public const string autVklad = "231";
            /// <summary>
            /// Volný register 1
            /// </summary>
            public const string U1 = "251";
            /// <summary>
            /// Volný register 2
            /// </summary>
            public const string U2 = "252";
            /// <summary>
            /// Volný register 3
            /// </summary>
            public const string U3 = "253";
            /// <summary>
            /// Volný register 4
            /// </summary>
            public const string U4 = "254";
            /// <summary>
            /// Volný register 5
            /// </summary>
            public const string U5 = "255";
            /// <summary>
            /// záznam o uzávierke Uzav
            /// </summary>
            public const string Uzav = "500";
            /// <summary>
            /// verzia globalID verziaID
            /// </summary>
            public const string verziaID = "1000";
        }
    }
}
