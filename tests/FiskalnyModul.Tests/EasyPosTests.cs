using System;
using System.Collections;
using System.Data;
using System.IO;
using CALLAZA.FiskalnyModul;
using CALLAZA.FiskalnyModul.Easypos;
using Xunit;

namespace CALLAZA.FiskalnyModul.Tests
{
    public class EasyPosTests
    {
        private readonly CALLAZA_EasyPos fm = new CALLAZA_EasyPos();
        private readonly string zaloha = Pokladna.Nastav();

        [Fact]
        public void StartNacitaSadzbyDPHZTlaciarne()
        {
            Assert.Equal(0, fm.StartLibProcedure());
            Hashtable sadzby = Pokladna.Kluce("10", "11", "19");
            fm.NacitajHodnotyZapisaneNaFM(ref sadzby);
            Assert.Equal("20", sadzby["10"]);
            Assert.Equal("10", sadzby["11"]);
            Assert.StartsWith(DateTime.Now.ToString("dd.MM.yyyy"), (string)sadzby["19"]);
            fm.ExitLibProcedure();
        }

        [Fact]
        public void SadzbyDPHCezSluzbu()
        {
            using (Sluzba sluzba = new Sluzba())
            {
                Hashtable sadzby = Pokladna.Kluce("10", "11");
                fm.NacitajHodnotyZapisaneNaFM_TS(ref sadzby, sluzba.Priecinok, "IV", 200);
                Assert.Equal("20", sadzby["10"]);
                Assert.Equal("10", sadzby["11"]);
            }
        }
    }
}
