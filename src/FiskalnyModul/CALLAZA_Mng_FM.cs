/*
 * Holds the fiscal module's receipt and printing settings in static fields, so every caller in the
 * process shares one set of values. Each setting is read and written through a static property.
 * Only the encoding and currency setters do more than store the value: they raise PropertyChanged
 * with both current values. Debug appends a snapshot of most settings to a log file.
 */
using System.IO;
using System.Collections;
using CALLAZA.FiskalnyModul;

namespace CALLAZA.FiskalnyModul
{
	public class CALLAZA_Mng_FM
	{
		public const string enc_NO = "";
		public const string enc_852 = "852";
		public const bool Val_Exportuj = true;
		public const bool Val_Neexportuj = false;
		public const bool Val_ZapisNaFM = true;
		public const bool Val_NeZapisNaFM = false;

		/// <summary>
		/// Starts with no encoding; enc_852 is the other named choice.
		/// </summary>
		private static string kodovanieBlocku = CALLAZA_Mng_FM.enc_NO;
		private static string menaBlocku = "EUR";
		private static bool exportujDoSuboru = Val_Exportuj;
		private static string cesta = "C:";
		private static bool zapisNaFM = Val_ZapisNaFM;
		/// <summary>
		/// The getter hands out the same table instance, so callers that add or remove rates change
		/// the shared settings directly. The setter swaps in a whole new table.
		/// </summary>
		private static Hashtable sadzby = new Hashtable();
		private static bool tlacSercis = false;
		private static bool tlacSarze = false;
		private static bool tlacFreeText = false;
		private static bool suplikPredDokladom = false;
		private static bool bezRezaca = false;
		private static bool tlacLogo = false;
		private static bool isInOutDat = false;
		private static int iZhv = 2;
		private static string sDatUvedDoPrev = "";
		private static bool isEP2016 = false; // na SK nepouzivame EET ale to default na EP 2016 / 2015
		private static string stat = "SK"; // urobime kod zeme nevyhnutnym

		/// <summary>
		/// Backing delegate for the PropertyChanged event; the explicit add and remove accessors
		/// combine handlers into it.
		/// </summary>
		private static DelegatKodovanieAMenuBlocku Priv_Ev_PropChange;
 
		public static event DelegatKodovanieAMenuBlocku PropertyChanged
			{add {Priv_Ev_PropChange += value;} remove {Priv_Ev_PropChange -= value;}}
		public static string KodovanieBlocku
		{
			get { return kodovanieBlocku; }
			set 
			{
				kodovanieBlocku = value;
				// Handlers always get both values: the new encoding and the current currency. The
				// null check skips the call when no handler is subscribed. The event fires even if
				// the new value equals the old one.
				if(Priv_Ev_PropChange != null) Priv_Ev_PropChange(kodovanieBlocku, MenaBlocku);
			}
		}

		public static string MenaBlocku
		{
			get {return menaBlocku; }
			set 
			{
				menaBlocku = value;	
				// Mirrors the encoding setter, passing the current encoding together with the new
				// currency, so one handler type covers both changes.
				if(Priv_Ev_PropChange != null) Priv_Ev_PropChange(KodovanieBlocku, menaBlocku);
			}
		}

		public static bool ExportujEsc
		{
			get { return exportujDoSuboru; }
			set { exportujDoSuboru = value; }
		}

		public static string CestaKSuboru
		{
			get { return cesta; }
			set { cesta = value; }
		}

		public static bool ZapisFM
		{
			get { return zapisNaFM; }
			set { zapisNaFM = value; }
		}

		public static Hashtable SadzbyDPH
		{
			get { return sadzby; }
			set { sadzby = value; }
		}

		public static bool TlacSercis
		{  get { return  tlacSercis; } set { tlacSercis = value; } }
		
		public static bool TlacSarze
		{ get { return  tlacSarze; } set { tlacSarze = value; } }

		public static bool TlacFreeText
		{ get { return  tlacFreeText; } set { tlacFreeText = value; } }

		public static bool SuplikPredDokladom
		{ get { return  suplikPredDokladom; } set { suplikPredDokladom = value; } }

		public static bool BezRezaca
		{ get { return  bezRezaca; } set { bezRezaca = value; } }

		public static bool TlacLogo
		{ get { return  tlacLogo; } set { tlacLogo = value; } }

		public static bool IsInOutDat
		{ get { return  isInOutDat; } set { isInOutDat = value; } }

		public static int Zhv
		{			
			get{ return iZhv; }
			set
			{
				iZhv = value;
			}						
		}							
				
				
		public static string DatUvedDoPrev
		{			
			get{ return sDatUvedDoPrev; }
			set{ sDatUvedDoPrev = value; }						
		}					
							
		public static bool IsEP2016
		{			
			get{ return isEP2016; }
			set{ isEP2016 = value; }						
		}				
				
		public static string Stat
		{			
			get{ return stat; }
			set{ stat = value; }						
		}
				
		/// <summary>
		/// Writes a line holding the caller's label, then one name='value' line for each logged
		/// setting.
		/// </summary>
		public static void Debug(string callaza_a_sSrc)
		{
			string sDEBUGFilename = "EasyPos.LOG";

			// The relative file name resolves against the process's current directory. The true
			// argument appends rather than overwrites, and the using block closes the file after
			// each call.
			using ( StreamWriter sw = new StreamWriter(sDEBUGFilename, true) )
			{
				sw.WriteLine("*** "+callaza_a_sSrc+" ***");
				sw.WriteLine("KodovanieBlocku='"+KodovanieBlocku+"'");
				sw.WriteLine("MenaBlocku='"+MenaBlocku+"'");
				sw.WriteLine("ExportujEsc='"+ExportujEsc+"'");
				sw.WriteLine("CestaKSuboru='"+CestaKSuboru+"'");
				sw.WriteLine("TlacSercis='"+TlacSercis+"'");
				sw.WriteLine("TlacSarze='"+TlacSarze+"'");
				sw.WriteLine("TlacFreeText='"+TlacFreeText+"'");
				sw.WriteLine("SuplikPredDokladom='"+SuplikPredDokladom+"'");
				sw.WriteLine("BezRezaca='"+BezRezaca+"'");
				sw.WriteLine("ZapisFM='"+ZapisFM+"'");				
				sw.WriteLine("Zhv='"+Zhv+"'");
				sw.WriteLine("DatUvedDoPrev='"+DatUvedDoPrev+"'");
			}
		}
	}

}
