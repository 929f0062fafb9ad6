/*
 * Checks that CALLAZA_Mng_FM raises PropertyChanged with both the current encoding and the
 * currency whenever either one changes. It also checks that Debug writes a marked entry followed
 * by the current settings to EasyPos.LOG in the working directory.
 */
using System.IO;
using CALLAZA.FiskalnyModul;
using Xunit;

namespace CALLAZA.FiskalnyModul.Tests
{
    public class NastaveniaTests
    {
        [Fact]
        public void ZmenaKodovaniaAMenyOznamiObeHodnotyADebugZapiseNastavenia()
        {
            string kodovanie = null, mena = null;
            DelegatKodovanieAMenuBlocku handler = (k, m) => { kodovanie = k; mena = m; };
            CALLAZA_Mng_FM.PropertyChanged += handler;
            try
            {
                CALLAZA_Mng_FM.KodovanieBlocku = CALLAZA_Mng_FM.enc_852;
                // Changing only the encoding still reports the unchanged currency, EUR.
                Assert.Equal(("852", "EUR"), (kodovanie, mena));
                CALLAZA_Mng_FM.MenaBlocku = "CZK";
                Assert.Equal(("852", "CZK"), (kodovanie, mena));
            }
            finally
            {
                // Restoring the defaults in finally keeps this shared static state out of other
                // tests, even when an assertion fails.
                CALLAZA_Mng_FM.PropertyChanged -= handler;
                CALLAZA_Mng_FM.MenaBlocku = "EUR";
                CALLAZA_Mng_FM.KodovanieBlocku = CALLAZA_Mng_FM.enc_NO;
            }

            // Deleting the log first means it holds only this Debug call's output.
            File.Delete("EasyPos.LOG");
            CALLAZA_Mng_FM.Debug("test");
            string log = File.ReadAllText("EasyPos.LOG");
            Assert.StartsWith("*** test ***", log);
            Assert.Contains("MenaBlocku='EUR'", log);
            Assert.Contains("DatUvedDoPrev=''", log);
        }
    }
}
