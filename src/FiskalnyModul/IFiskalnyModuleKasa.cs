/*
 * Declares the contract that every implementation for the fiscal device must provide, and it
 * contains no logic of its own. Most operations come in pairs: a plain method, and a _TS twin that
 * adds a path, an int loop value and an int attempt count. Results return to the caller through
 * ref Hashtable parameters, while a few members return int, bool or string directly. Several
 * members take Pred and Po tables as a pair, together with a callaza_a_sRetU1U9 string.
 */
using System.Collections;
using System.Data;

namespace CALLAZA.FiskalnyModul
{
    public interface IFiskalnyModuleKasa
    {
        /// <summary>
        /// Returns an int whose meaning the interface does not define. StartLibProcedure and
        /// EasyPosWrites are the only members that return int, so callers have to learn from each
        /// implementation what the values mean.
        /// </summary>
        int StartLibProcedure();

        /// <summary>
        /// Takes nothing and returns nothing, so an implementation can report a failure here only
        /// by throwing.
        /// </summary>
        void ExitLibProcedure();

        /// <summary>
        /// Takes a single raw string and has no _TS twin, unlike most operations in this interface.
        /// </summary>
        int EasyPosWrites(string Vstup);
        
        /// <summary>
        /// callaza_a_htHodnotyFM is passed by ref, so an implementation may replace the whole table
        /// rather than only filling it. Callers must read the returned reference, not a copy they
        /// kept before the call.
        /// </summary>
        void TlacParagonFM(
            System.Data.DataTable HodnotyPreTlac, 
            string mod, 
            string callaza_a_sParameter,
            ArrayList callaza_a_sKodFiskalu,
            string[] callaza_a_sCashCard,
            string callaza_a_sHeaderFooter, 
            ref Hashtable callaza_a_htHodnotyFM,
            Hashtable callaza_a_htSercisSarze, 
            bool callaza_a_bJCD,
            bool callaza_a_bSKRE, 
            string callaza_a_sAfterCommand,
            string sLogFile);

        /// <summary>
        /// Every _TS method mirrors the method of the same name without the suffix and adds
        /// callaza_a_sCesta, callaza_a_iCasovaSlucka and callaza_a_iPocetPokusov for the file
        /// exchange with retries. A change to one signature of a pair should be matched in the
        /// other so callers can switch between them freely.
        /// </summary>
        void TlacParagonFM_TS(
            System.Data.DataTable HodnotyPreTlac, 
            string mod, 
            string callaza_a_sCesta,
            string callaza_a_sParameter,
            int callaza_a_iCasovaSlucka,
            int callaza_a_iPocetPokusov,
            ArrayList callaza_a_sKodFiskalu,
            string[] callaza_a_sCashCard,
            string callaza_a_sHeaderFooter, 
            ref Hashtable callaza_a_htHodnotyFM, 
            Hashtable callaza_a_htSercisSarze, 
            bool callaza_a_bJCD,
            bool callaza_a_bSKRE,             
            string callaza_a_sAfterCommand, 
            string sLogFile);
                
        /// <summary>
        /// Has the same parameters as TlacParagonFM except sLogFile, which is absent here and in
        /// the _TS twin. Code that switches between the two operations must drop that argument.
        /// </summary>
        void StornoParagonuFM(
            System.Data.DataTable HodnotyPreTlac, 
            string mod, 
            string callaza_a_sParameter,
            ArrayList callaza_a_sKodFiskalu,
            string[] callaza_a_sCashCard,
            string callaza_a_sHeaderFooter,
            ref Hashtable callaza_a_htHodnotyFM,
            Hashtable callaza_a_htSercisSarze, 
            bool callaza_a_bJCD,
            bool callaza_a_bSKRE,
            string callaza_a_sAfterCommand);

        /// <summary>
        /// The extra parameters are placed between the existing ones, not appended:
        /// callaza_a_sCesta comes right after mod, and the two ints come after
        /// callaza_a_sParameter. Positional calls therefore cannot simply add three arguments at
        /// the end.
        /// </summary>
        void StornoParagonuFM_TS(
            System.Data.DataTable HodnotyPreTlac, 
            string mod, 
            string callaza_a_sCesta,
            string callaza_a_sParameter,
            int callaza_a_iCasovaSlucka,
            int callaza_a_iPocetPokusov,
            ArrayList callaza_a_sKodFiskalu,
            string[] callaza_a_sCashCard,
            string callaza_a_sHeaderFooter,
            ref Hashtable callaza_a_htHodnotyFM,
            Hashtable callaza_a_htSercisSarze, 
            bool callaza_a_bJCD,
            bool callaza_a_bSKRE,
            string callaza_a_sAfterCommand);

        /// <summary>
        /// Takes only two strings and has no ref table, so this variant gives the caller no values
        /// back.
        /// </summary>
        void KopiaParagonFM(
            string callaza_a_sParameter, 
            string callaza_a_sCommand);

        /// <summary>
        /// Unlike its plain twin, this variant also takes ref callaza_a_htHodnotyFM. Only the _TS
        /// path can return values to the caller.
        /// </summary>
        void KopiaParagonFM_TS(
            string callaza_a_sParameter, 
            string callaza_a_sCommand, 
            string callaza_a_sCesta,
            int callaza_a_iCasovaSlucka,
            int callaza_a_iPocetPokusov,
            ref Hashtable callaza_a_htHodnotyFM);
                
        /// <summary>
        /// The Pred and Po ref tables, followed by callaza_a_sRetU1U9, form a group that VkladVyber
        /// and KorekciaPlatidiel repeat in the same order.
        /// </summary>
        void TlacUzavierkaFM(
            string callaza_a_sParameter, 
            string callaza_a_sCommand,
            ref Hashtable callaza_a_htHodnotyPred,
            ref Hashtable callaza_a_htHodnotyPo,
            string callaza_a_sRetU1U9);

        /// <summary>
        /// Here the three extra parameters are appended after callaza_a_sRetU1U9, which differs
        /// from the interleaved order in the receipt _TS methods.
        /// </summary>
        void TlacUzavierkaFM_TS(
            string callaza_a_sParameter, 
            string callaza_a_sCommand,
            ref Hashtable callaza_a_htHodnotyPred,
            ref Hashtable callaza_a_htHodnotyPo,
            string callaza_a_sRetU1U9,
            string callaza_a_sCesta,
            int callaza_a_iCasovaSlucka,
            int callaza_a_iPocetPokusov);

        /// <summary>
        /// Both parameters are strings, so swapping them in a call compiles without any error.
        /// </summary>
        void KopiaDU(string callaza_a_sParameter, string callaza_a_sValue);

        /// <summary>
        /// The extra parameters follow callaza_a_sValue. Three consecutive strings make a
        /// positional mix-up easy and invisible to the compiler.
        /// </summary>
        void KopiaDU_TS(string callaza_a_sParameter, string callaza_a_sValue, string callaza_a_sCesta,
            int callaza_a_iCasovaSlucka,
            int callaza_a_iPocetPokusov);
        
        /// <summary>
        /// Takes only callaza_a_sParameter and returns nothing.
        /// </summary>
        void TlacPoslednyParagonFM(string callaza_a_sParameter);
                
        /// <summary>
        /// Appends the standard three parameters after callaza_a_sParameter.
        /// </summary>
        void TlacPoslednyParagonFM_TS(string callaza_a_sParameter, string callaza_a_sCesta,
            int callaza_a_iCasovaSlucka,
            int callaza_a_iPocetPokusov);
        
        /// <summary>
        /// callaza_a_sYYYYMMDD is a plain string, so the type does not enforce the date layout its
        /// name gives. Implementations must validate it.
        /// </summary>
        void VytvorKopiuKP(string callaza_a_sParameter, string callaza_a_sYYYYMMDD);
        
        /// <summary>
        /// The date string sits second and the path third. Both are strings, so passing them in the
        /// wrong order still compiles.
        /// </summary>
        void VytvorKopiuKP_TS(string callaza_a_sParameter, string callaza_a_sYYYYMMDD, 
            string callaza_a_sCesta,
            int callaza_a_iCasovaSlucka,
            int callaza_a_iPocetPokusov);
        
        /// <summary>
        /// callaza_a_dSuma is the only decimal in the interface. a_sSparams uses the a_ prefix,
        /// while its neighbours use callaza_a_, so named arguments must follow each spelling
        /// exactly.
        /// </summary>
        void VkladVyber(
            string callaza_a_sParameter, 
            ref Hashtable callaza_a_htHodnotyPred,    
            decimal callaza_a_dSuma, 
            string a_sSparams,
            ref Hashtable callaza_a_htHodnotyPo,
            string callaza_a_sRetU1U9,
            bool callaza_a_bCut,
            string callaza_a_sAfterCommand);

        /// <summary>
        /// Extras come after callaza_a_sAfterCommand. The decimal and the ref tables stay in the
        /// same positions as in VkladVyber.
        /// </summary>
        void VkladVyber_TS(
            string callaza_a_sParameter, 
            ref Hashtable callaza_a_htHodnotyPred,    
            decimal callaza_a_dSuma, 
            string a_sSparams,
            ref Hashtable callaza_a_htHodnotyPo,
            string callaza_a_sRetU1U9,
            bool callaza_a_bCut,
            string callaza_a_sAfterCommand,
            string callaza_a_sCesta,
            int callaza_a_iCasovaSlucka,
            int callaza_a_iPocetPokusov);

        /// <summary>
        /// callaza_a_alHodnoty is an untyped ArrayList, so the element types are checked only at
        /// run time by the implementation.
        /// </summary>
        void KorekciaPlatidiel(
            string callaza_a_sParameter,
            ref Hashtable callaza_a_htHodnotyPred,    
            ArrayList callaza_a_alHodnoty, 
            ref Hashtable callaza_a_htHodnotyPo,
            string callaza_a_sRetU1U9,
            bool callaza_a_bCut);

        /// <summary>
        /// Keeps the parameter order of KorekciaPlatidiel and appends the three extra parameters at
        /// the end.
        /// </summary>
        void KorekciaPlatidiel_TS(
            string callaza_a_sParameter,
            ref Hashtable callaza_a_htHodnotyPred,    
            ArrayList callaza_a_alHodnoty, 
            ref Hashtable callaza_a_htHodnotyPo,
            string callaza_a_sRetU1U9,
            bool callaza_a_bCut,
            string callaza_a_sCesta,
            int callaza_a_iCasovaSlucka,
            int callaza_a_iPocetPokusov);

        /// <summary>
        /// Has a single string parameter and no way to report a result except by throwing.
        /// </summary>
        void OtvorSuplik(string callaza_a_sParameter);

        /// <summary>
        /// Appends the standard three parameters after callaza_a_sParameter.
        /// </summary>
        void OtvorSuplik_TS(string callaza_a_sParameter, string callaza_a_sCesta,
            int callaza_a_iCasovaSlucka,
            int callaza_a_iPocetPokusov);

        /// <summary>
        /// The two text strings are passed as they are. The interface sets no length limit, so any
        /// limit has to come from the implementation.
        /// </summary>
        void Display(
            string callaza_a_sParameter,
            string callaza_a_sText1,
            string callaza_a_sText2);

        /// <summary>
        /// Appends the standard three parameters after callaza_a_sText2.
        /// </summary>
        void Display_TS(
            string callaza_a_sParameter,
            string callaza_a_sText1,
            string callaza_a_sText2,
            string callaza_a_sCesta,
            int callaza_a_iCasovaSlucka,
            int callaza_a_iPocetPokusov);

        /// <summary>
        /// Like KorekciaPlatidiel, it takes an untyped ArrayList, so what each element may hold is
        /// decided only by the implementation.
        /// </summary>
        void TlacText(string callaza_a_sParameter, ArrayList callaza_a_alHodnoty);

        void TlacText_TS(string callaza_a_sParameter, ArrayList callaza_a_alHodnoty, string callaza_a_sCesta,
            int callaza_a_iCasovaSlucka,
            int callaza_a_iPocetPokusov);

        /// <summary>
        /// Takes only a Po table and has no Pred table, unlike the other members that return values
        /// in before-and-after form.
        /// </summary>
        void NastavTestRezim(
            bool callaza_a_bTest,
            string callaza_a_sParameter,
            ref Hashtable callaza_a_htHodnotyPo); 

        void NastavTestRezim_TS(
            bool callaza_a_bTest,
            string callaza_a_sParameter,
            ref Hashtable callaza_a_htHodnotyPo,
            string callaza_a_sCesta,
            int callaza_a_iCasovaSlucka,
            int callaza_a_iPocetPokusov);
        
        /// <summary>
        /// NastavCas and its twin are the only members that return bool. callaza_a_sHeslo comes
        /// before callaza_a_sParameter, while most members take callaza_a_sParameter first.
        /// </summary>
        bool NastavCas(string callaza_a_sHeslo, string callaza_a_sParameter);

        bool NastavCas_TS(string callaza_a_sHeslo, string callaza_a_sParameter, string callaza_a_sCesta,
            int callaza_a_iCasovaSlucka,
            int callaza_a_iPocetPokusov);

        /// <summary>
        /// Hodnoty is ref, so an implementation may assign a new table to it. Unlike the other _TS
        /// pairs, the _TS variant also takes callaza_a_sParameter, which this method lacks.
        /// </summary>
        void NacitajHodnotyZapisaneNaFM(ref Hashtable Hodnoty);

        /// <summary>
        /// The order here is Hodnoty, callaza_a_sCesta, then callaza_a_sParameter, with the path
        /// before the parameter. Both are strings, so swapping them compiles.
        /// </summary>
        void NacitajHodnotyZapisaneNaFM_TS(ref Hashtable Hodnoty, string callaza_a_sCesta, string callaza_a_sParameter,
            int callaza_a_iCasovaSlucka,
            int callaza_a_iPocetPokusov);
        
        /// <summary>
        /// This uses a_ parameter names instead of callaza_a_. Named-argument callers must use
        /// these exact names.
        /// </summary>
        void SendUnsent(string a_sParameter, ref Hashtable a_htHodnotyPred, ref Hashtable a_htHodnotyPo);

        /// <summary>
        /// The extra parameters also use the a_ prefix (a_sCesta, a_iCasovaSlucka,
        /// a_iPocetPokusov), not callaza_a_.
        /// </summary>
        void SendUnsent_TS(string a_sParameter, ref Hashtable a_htHodnotyPred, ref Hashtable a_htHodnotyPo
            , string a_sCesta, int a_iCasovaSlucka, int a_iPocetPokusov);

        /// <summary>
        /// The only member that returns a string. It maps one string to another, and the interface
        /// does not say what an unknown input yields.
        /// </summary>
        string GetError(string a_sErr);
    }
}
