/*
 * Declares contracts only, with no behavior: a delegate for callbacks that take two strings, and
 * two interfaces, IFiskalnyModul and the larger IFiskalnyModul2010, in the CALLAZA.FiskalnyModul
 * namespace. Most operations come in pairs: a plain method and a _TS overload that adds a string
 * path and one or more int parameters. Most methods return void. Results reach the caller through
 * ref Hashtable parameters, through changes made to reference-type arguments such as DataTable,
 * ArrayList and Hashtable, or through the return value of the few methods that have one.
 */
using System.Collections;
using System.Data;
using System.IO; 

namespace CALLAZA
{
    namespace FiskalnyModul
    {
        /// <summary>
        /// Any method with two string parameters and a void return can be bound to this delegate.
        /// Both parameters are strings, so swapping kodovanie and mena at a call site still
        /// compiles.
        /// </summary>
        public delegate void DelegatKodovanieAMenuBlocku(string kodovanie, string mena);

        /// <summary>
        /// The _TS overloads here do not add parameters in one uniform way. Some add
        /// callaza_a_sCesta with callaza_a_iCasovaSlucka and callaza_a_iPocetPokusov, while others
        /// add a path and a single timer int, so each pair has to be matched against its own
        /// signature.
        /// </summary>
        public interface IFiskalnyModul
        {

            /// <summary>
            /// StartLibProcedure and EasyPosWrites are the only members of this interface that
            /// return int. The interface gives the value no fixed meaning, so callers must take it
            /// from the implementation.
            /// </summary>
            int StartLibProcedure();
            void ExitLibProcedure();
            int EasyPosWrites(string Vstup);
            /// <summary>
            /// callaza_a_htSercisSarze is passed by value. The callee can change its entries but
            /// cannot replace the caller's table, unlike the ref tables.
            /// </summary>
            void TlacParagonFM(DataTable HodnotyPreTlac, string mod, string callaza_a_sParameter, ArrayList callaza_a_sKodFiskalu, string[] callaza_a_sCashCard, string callaza_a_sHeaderFooter, Hashtable callaza_a_htSercisSarze, bool callaza_a_bJCD);
            /// <summary>
            /// Unlike TlacParagonFM above, this overload also takes ref callaza_a_htHodnotyFM, so
            /// only the _TS form can hand a replaced table back. As with every ref argument, the
            /// caller's variable must be definitely assigned before the call.
            /// </summary>
            void TlacParagonFM_TS(DataTable HodnotyPreTlac, string mod,string callaza_a_sCesta, string callaza_a_sParameter , int callaza_a_iCasovaSlucka, int callaza_a_iPocetPokusov, ArrayList callaza_a_sKodFiskalu, string[] callaza_a_sCashCard, string callaza_a_sHeaderFooter, ref Hashtable callaza_a_htHodnotyFM, Hashtable callaza_a_htSercisSarze, bool callaza_a_bJCD);
            /// <summary>
            /// StornoParagonuFM, like TlacParagonFM, has neither callaza_a_sParameter nor a ref
            /// table. Its _TS overload below adds both.
            /// </summary>
            void StornoParagonuFM(DataTable HodnotyPreTlac, string mod, ArrayList callaza_a_sKodFiskalu, string[] callaza_a_sCashCard, string callaza_a_sHeaderFooter, Hashtable callaza_a_htSercisSarze, bool callaza_a_bJCD);
            void StornoParagonuFM_TS(DataTable HodnotyPreTlac, string mod, string callaza_a_sCesta, string callaza_a_sParameter, int callaza_a_iCasovaSlucka, int callaza_a_iPocetPokusov, ArrayList callaza_a_sKodFiskalu, string[] callaza_a_sCashCard, string callaza_a_sHeaderFooter, ref Hashtable callaza_a_htHodnotyFM, Hashtable callaza_a_htSercisSarze, bool callaza_a_bJCD);
            /// <summary>
            /// Takes two separate ref tables, and the implementer may replace either one or both.
            /// Another variable still holding the old table will not see a replacement.
            /// </summary>
            void TlacUzavierkaFM(string callaza_a_sParameter, ref Hashtable callaza_a_htHodnotyPred, ref Hashtable callaza_a_htHodnotyPo, string callaza_a_sRetU1U9);
            void TlacUzavierkaFM_TS(string callaza_a_sParameter, ref Hashtable callaza_a_htHodnotyPred, ref Hashtable callaza_a_htHodnotyPo, string callaza_a_sRetU1U9, string callaza_a_sCesta, int callaza_a_iCasovaSlucka, int callaza_a_iPocetPokusov );
            void TlacPoslednyParagonFM();
            /// <summary>
            /// This overload adds callaza_a_sParameter as well as the path, and takes a single int
            /// callaza_a_iTimerLoop with no attempt count.
            /// </summary>
            void TlacPoslednyParagonFM_TS(string callaza_a_sCesta, string callaza_a_sParameter, int callaza_a_iTimerLoop);
            void TlacKopieCinnostiVoFMZaDen(StreamReader VstupnySubor);
            void TlacKopieCinnostiVoFMZaDen_TS(StreamReader VstupnySubor, string callaza_a_sCesta, int callaza_a_iCasovaSlucka);
            void ZapisMenaKurz(string callaza_a_sMena, decimal callaza_a_dKurz);
            /// <summary>
            /// Here the path is named callaza_a_sPathTS and comes after callaza_a_sParameter.
            /// NacitajHodnotyZapisaneNaFM_TS puts its path first, so positional arguments must
            /// follow each signature.
            /// </summary>
            void ZapisMenaKurz_TS(string callaza_a_sMena, decimal callaza_a_dKurz, string callaza_a_sParameter, string callaza_a_sPathTS, int callaza_a_iTimerLoop);
            void VkladVyber(string callaza_a_sParameter, ref Hashtable callaza_a_htHodnotyPred, decimal callaza_a_dSuma, ref Hashtable callaza_a_htHodnotyPo, string callaza_a_sRetU1U9);
            void VkladVyber_TS(string callaza_a_sParameter, ref Hashtable callaza_a_htHodnotyPred, decimal callaza_a_dSuma, ref Hashtable callaza_a_htHodnotyPo, string callaza_a_sRetU1U9, string callaza_a_sCesta, int callaza_a_iCasovaSlucka, int callaza_a_iPocetPokusov);
            /// <summary>
            /// The ref table is the only parameter, so anything this method produces reaches the
            /// caller through it.
            /// </summary>
            void NacitajHodnotyZapisaneNaFM(ref Hashtable Hodnoty);
            void NacitajHodnotyZapisaneNaFM_TS(ref Hashtable Hodnoty, string callaza_a_sCesta, string callaza_a_sParameter, int callaza_a_iCasovaSlucka);
            string VratPortTlaciarne(bool P1, bool P2, bool P3);
            void CALLAZA_m_VymazOutSubory(string callaza_a_sPathToDirectory, int callaza_a_iCasovaSlucka);
            string PrekodujRetazec(string originString, string kodovanie, bool EscSeqDoSuboru);
            /// <summary>
            /// ExportujEscSekvenciuDoSuboru_TS and the Group variant below have identical
            /// signatures. A call that swaps one for the other still compiles, and only the name
            /// selects which one runs.
            /// </summary>
            string ExportujEscSekvenciuDoSuboru_TS(string Sekvencia, string AdresarPreUlozenie, string callaza_a_sParameter);
            string ExportujEscSekvenciuDoSuboruGroup_TS(string Sekvencia, string AdresarPreUlozenie, string callaza_a_sParameter);
            void VyhodnotenieChybVOUTSubore_TS(string callaza_a_sFileOutput, int callaza_a_iTimerLoop);
            /// <summary>
            /// The only method in either interface that returns a Hashtable instead of filling a
            /// ref one.
            /// </summary>
            Hashtable CALLAZA_m_GetFMInfo(string callaza_a_sPathToEasyTXT);
        }
        
        /// <summary>
        /// IFiskalnyModul2010 does not extend IFiskalnyModul, so an object implementing one
        /// interface cannot be used as the other. Apart from the first three members, every method
        /// has a _TS overload that takes callaza_a_sCesta, callaza_a_iCasovaSlucka and
        /// callaza_a_iPocetPokusov.
        /// </summary>
        public interface IFiskalnyModul2010
        {
           
            int StartLibProcedure();
            void ExitLibProcedure();
            int EasyPosWrites(string Vstup);
            /// <summary>
            /// Here the non-_TS form also takes ref callaza_a_htHodnotyFM. Both print forms add
            /// sLogFile, which the StornoParagonuFM pair does not take.
            /// </summary>
            void TlacParagonFM(DataTable HodnotyPreTlac, string mod, string callaza_a_sParameter, ArrayList callaza_a_sKodFiskalu, string[] callaza_a_sCashCard, string callaza_a_sHeaderFooter, ref  Hashtable callaza_a_htHodnotyFM, Hashtable callaza_a_htSercisSarze, bool callaza_a_bJCD,bool callaza_a_bSKRE,string callaza_a_sAfterCommand, string sLogFile);
            void TlacParagonFM_TS(DataTable HodnotyPreTlac, string mod, string callaza_a_sCesta, string callaza_a_sParameter, int callaza_a_iCasovaSlucka, int callaza_a_iPocetPokusov, ArrayList callaza_a_sKodFiskalu, string[] callaza_a_sCashCard, string callaza_a_sHeaderFooter, ref  Hashtable callaza_a_htHodnotyFM, Hashtable callaza_a_htSercisSarze, bool callaza_a_bJCD,bool callaza_a_bSKRE,string callaza_a_sAfterCommand, string sLogFile);
            void StornoParagonuFM(DataTable HodnotyPreTlac, string mod, string callaza_a_sParameter, ArrayList callaza_a_sKodFiskalu, string[] callaza_a_sCashCard, string callaza_a_sHeaderFooter, ref Hashtable callaza_a_htHodnotyFM, Hashtable callaza_a_htSercisSarze, bool callaza_a_bJCD,bool callaza_a_bSKRE, string callaza_a_sAfterCommand);
            void StornoParagonuFM_TS(DataTable HodnotyPreTlac, string mod, string callaza_a_sCesta, string callaza_a_sParameter, int callaza_a_iCasovaSlucka, int callaza_a_iPocetPokusov, ArrayList callaza_a_sKodFiskalu, string[] callaza_a_sCashCard, string callaza_a_sHeaderFooter, ref Hashtable callaza_a_htHodnotyFM, Hashtable callaza_a_htSercisSarze, bool callaza_a_bJCD, bool callaza_a_bSKRE, string callaza_a_sAfterCommand);
            /// <summary>
            /// KopiaParagonFM takes no table, but its _TS overload adds ref callaza_a_htHodnotyFM,
            /// so only that form can pass a replaced table back.
            /// </summary>
            void KopiaParagonFM(string callaza_a_sParameter, string callaza_a_sCommand);
            void KopiaParagonFM_TS(string callaza_a_sParameter, string callaza_a_sCommand, string callaza_a_sCesta, int callaza_a_iCasovaSlucka, int callaza_a_iPocetPokusov, ref Hashtable callaza_a_htHodnotyFM);
            void TlacUzavierkaFM(string callaza_a_sParameter, string callaza_a_sCommand, ref Hashtable callaza_a_htHodnotyPred, ref Hashtable callaza_a_htHodnotyPo, string callaza_a_sRetU1U9);
            void TlacUzavierkaFM_TS(string callaza_a_sParameter, string callaza_a_sCommand, ref Hashtable callaza_a_htHodnotyPred, ref Hashtable callaza_a_htHodnotyPo, string callaza_a_sRetU1U9, string callaza_a_sCesta, int callaza_a_iCasovaSlucka, int callaza_a_iPocetPokusov);
            void KopiaDU(string callaza_a_sParameter, string callaza_a_sValue);
            void KopiaDU_TS(string callaza_a_sParameter, string callaza_a_sValue, string callaza_a_sCesta, int callaza_a_iCasovaSlucka, int callaza_a_iPocetPokusov);
            void TlacPoslednyParagonFM(string callaza_a_sParameter);
            void TlacPoslednyParagonFM_TS(string callaza_a_sParameter, string callaza_a_sCesta, int callaza_a_iCasovaSlucka, int callaza_a_iPocetPokusov);
            /// <summary>
            /// callaza_a_sYYYYMMDD is a plain string, and the interface enforces no format on it,
            /// so any check is left to the implementer.
            /// </summary>
            void VytvorKopiuKP(string callaza_a_sParameter, string callaza_a_sYYYYMMDD);
            void VytvorKopiuKP_TS(string callaza_a_sParameter, string callaza_a_sYYYYMMDD, string callaza_a_sCesta, int callaza_a_iCasovaSlucka, int callaza_a_iPocetPokusov);
            /// <summary>
            /// Compared with the IFiskalnyModul version, this adds callaza_a_bCut and
            /// callaza_a_sAfterCommand after the RetU1U9 string.
            /// </summary>
            void VkladVyber(string callaza_a_sParameter, ref Hashtable callaza_a_htHodnotyPred, decimal callaza_a_dSuma, ref  Hashtable callaza_a_htHodnotyPo, string callaza_a_sRetU1U9, bool callaza_a_bCut, string callaza_a_sAfterCommand);
            void VkladVyber_TS(string callaza_a_sParameter, ref Hashtable callaza_a_htHodnotyPred, decimal callaza_a_dSuma, ref  Hashtable callaza_a_htHodnotyPo, string callaza_a_sRetU1U9, bool callaza_a_bCut, string callaza_a_sAfterCommand, string callaza_a_sCesta, int callaza_a_iCasovaSlucka, int callaza_a_iPocetPokusov);
            /// <summary>
            /// callaza_a_alHodnoty is an untyped ArrayList, so the types of its elements are not
            /// checked when the call is compiled.
            /// </summary>
            void KorekciaPlatidiel(string callaza_a_sParameter, ref Hashtable callaza_a_htHodnotyPred, ArrayList callaza_a_alHodnoty, ref  Hashtable callaza_a_htHodnotyPo, string callaza_a_sRetU1U9, bool callaza_a_bCut);
            void KorekciaPlatidiel_TS(string callaza_a_sParameter, ref Hashtable callaza_a_htHodnotyPred, ArrayList callaza_a_alHodnoty, ref  Hashtable callaza_a_htHodnotyPo, string callaza_a_sRetU1U9, bool callaza_a_bCut, string callaza_a_sCesta, int callaza_a_iCasovaSlucka, int callaza_a_iPocetPokusov);
            void OtvorSuplik(string callaza_a_sParameter);
            void OtvorSuplik_TS(string callaza_a_sParameter, string callaza_a_sCesta, int callaza_a_iCasovaSlucka, int callaza_a_iPocetPokusov);
            void Display(string callaza_a_sParameter, string callaza_a_sText1, string callaza_a_sText2);
            void Display_TS(string callaza_a_sParameter, string callaza_a_sText1, string callaza_a_sText2, string callaza_a_sCesta, int callaza_a_iCasovaSlucka, int callaza_a_iPocetPokusov);
            void TlacText(string callaza_a_sParameter, ArrayList callaza_a_alHodnoty);
            void TlacText_TS(string callaza_a_sParameter, ArrayList callaza_a_alHodnoty, string callaza_a_sCesta, int callaza_a_iCasovaSlucka, int callaza_a_iPocetPokusov);
            /// <summary>
            /// callaza_a_htHodnotyPo is the only table here; this pair has no Pred table.
            /// </summary>
            void NastavTestRezim(bool callaza_a_bTest, string callaza_a_sParameter, ref Hashtable callaza_a_htHodnotyPo);
            void NastavTestRezim_TS(bool callaza_a_bTest, string callaza_a_sParameter, ref Hashtable callaza_a_htHodnotyPo, string callaza_a_sCesta, int callaza_a_iCasovaSlucka, int callaza_a_iPocetPokusov);
            /// <summary>
            /// NastavCas and NastavCas_TS are the only methods in either interface that return
            /// bool.
            /// </summary>
            bool NastavCas(string callaza_a_sHeslo, string callaza_a_sParameter);
            bool NastavCas_TS(string callaza_a_sHeslo, string callaza_a_sParameter, string callaza_a_sCesta, int callaza_a_iCasovaSlucka, int callaza_a_iPocetPokusov);
            /// <summary>
            /// The signature matches the one in IFiskalnyModul, but the _TS overload here also
            /// takes callaza_a_iPocetPokusov.
            /// </summary>
            void NacitajHodnotyZapisaneNaFM(ref Hashtable Hodnoty);
            void NacitajHodnotyZapisaneNaFM_TS(ref Hashtable Hodnoty, string callaza_a_sCesta, string callaza_a_sParameter, int callaza_a_iCasovaSlucka, int callaza_a_iPocetPokusov);
        }

}
}
