/*
 * Eposw32.c - STAND-IN for the fiscal printer and its native library Eposw32.dll.
 *
 * There is no EasyPos printer here. This file is a plain stand-in for the device: built with gcc
 * into libEposw32.so, it is what the drivers' [DllImport("Eposw32.dll")] load under Mono, and
 * the service stand-in (EposSluzba.c) runs the exchange-folder commands through the same code.
 * Every answer is computed from the commands received; nothing is canned.
 *
 * Settings of the stand-in:
 *   SERVISNE_HESLO  the printer's service password, the only one STDATETIME accepts
 *   SADZBY_DPH      the printer's VAT rates in hundredths, registers 10..14
 *   EPOS_START      environment variable: the code StartLibProc returns (default 0, ready),
 *                   for a printer that does not come up
 *   EPOS_MODEL      environment variable, read at each register read: the printer model whose
 *                   register numbers IV answers under (REGISTRE): unset or anything else as
 *                   CALLAZA_EasyPos.GetValue, "2010" as CALLAZA_EasyPos2010.GetValue, "eKasa" as
 *                   CALLAZA_EasyPoseKasa.GetValue
 *   EPOS_PASKA      environment variable naming the tape file (default: paska.txt in the
 *                   current folder); all that is printed or shown is appended there, one line
 *                   each, as "yyyymmdd|text" (the date by the printer's clock)
 *
 * Protocol: bytes collect into a command from ESC ';' up to CR, and the command runs on its CR.
 * EasyposWrite returns 0, or on the CR of a failing command its error bits: 1 unknown command
 * or wrong fields, 2 wrong sequence, 8 file error, 512 wrong password. IV;key queues the
 * register's value and a CR for EasyposRead (13 when nothing is queued); any other command
 * drops the answers not yet read. An item line is any other command with a number among its
 * fields: it adds the product of its first two numbers (price, quantity) to the open receipt.
 * L, LV, D, SS, MI and ZL need an open receipt; another code with no receipt open starts a
 * shortened document, which KF closes.
 */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <time.h>

#define SERVISNE_HESLO "SERVIS"
static const int SADZBY_DPH[5] = { 2000, 1000, 0, 0, 0 };

/* Register numbers per model: last VAT rate (from 10), cash in the drawer, day's total, day's
   documents, day's cash, day's card, deposits, withdrawals, exchange rate, currency; -1 none. */
static const int REGISTRE[3][10] = {
    { 14, 29, 30, 40, 41, 42, -1, -1, 180, 181 },
    { 13, 58, 40, 50, 52, 53, 36, 38, -1, -1 },
    { 14, 59, 62, 51, 53, 54, 38, 40, -1, -1 },
};

#define MAX_PRIKAZ 8192
#define MAX_POLI 32

static char prikaz[MAX_PRIKAZ];
static int dlzkaPrikazu = -1;          /* -1: no command started, waits for ESC ';' */
static int predoslyEsc = 0;
static char odpovede[4096];
static int odpovedeZac = 0, odpovedeKon = 0;

static long posunCasu = 0;             /* printer clock minus system clock, seconds */
static double gt = 0, suplik = 0, denSpolu = 0, denHotovost = 0, denKarta = 0, vklady = 0, vybery = 0;
static int denDoklady = 0, dokladOtvoreny = 0, testRezim = 0, pokladnik = 1;
static double dokladSuma = 0;
static char kurz[64] = "0", mena[64] = "";
static char poslednyDoklad[65536];
static char poslednaUzavierka[512];

static void datum(char *buf, const char *format)
{
    time_t t = time(NULL) + posunCasu;
    strftime(buf, 32, format, localtime(&t));
}

static const char *cestaPasky(void)
{
    const char *cesta = getenv("EPOS_PASKA");
    return cesta && *cesta ? cesta : "paska.txt";
}

static void otvorDoklad(void)
{
    dokladOtvoreny = 1, dokladSuma = 0, poslednyDoklad[0] = '\0';
}

static void tlac(const char *text)
{
    char den[32];
    FILE *f = fopen(cestaPasky(), "ab");
    if (!f) return;
    datum(den, "%Y%m%d");
    fprintf(f, "%s|%s\n", den, text);
    fclose(f);
    if (dokladOtvoreny && strlen(poslednyDoklad) + strlen(text) + 2 < sizeof(poslednyDoklad))
    {
        strcat(poslednyDoklad, text);
        strcat(poslednyDoklad, "\n");
    }
}

static int cislo(const char *pole, double *hodnota)
{
    char tmp[64], *koniec;
    double d;
    if (!*pole || strlen(pole) >= sizeof(tmp)) return 0;
    strcpy(tmp, pole);
    for (char *c = tmp; *c; c++) if (*c == ',') *c = '.';
    d = strtod(tmp, &koniec);
    if (*koniec) return 0;
    *hodnota = d;
    return 1;
}

static double cisloPola(char **pole, int pocet, int i)
{
    double d = 0;
    return (i < pocet && cislo(pole[i], &d)) ? d : 0;
}

static void zarad(const char *text)
{
    for (; *text; text++) if (odpovedeKon < (int)sizeof(odpovede)) odpovede[odpovedeKon++] = *text;
    if (odpovedeKon < (int)sizeof(odpovede)) odpovede[odpovedeKon++] = 13;
}

static void hodnotaRegistra(const char *kluc, char *buf)
{
    const char *model = getenv("EPOS_MODEL");
    const int *r = REGISTRE[!model ? 0 : !strcmp(model, "2010") ? 1 : !strcmp(model, "eKasa") ? 2 : 0];
    int k = atoi(kluc);
    if (k >= 10 && k <= r[0]) sprintf(buf, "%d", SADZBY_DPH[k - 10]);
    else if (k == 19) datum(buf, "%d.%m.%Y %H:%M:%S");
    else if (k == 20) sprintf(buf, "%.2f", gt);
    else if (k == r[1]) sprintf(buf, "%.2f", suplik);
    else if (k == r[2]) sprintf(buf, "%.2f", denSpolu);
    else if (k == r[3]) sprintf(buf, "%d", denDoklady);
    else if (k == r[4]) sprintf(buf, "%.2f", denHotovost);
    else if (k == r[5]) sprintf(buf, "%.2f", denKarta);
    else if (k == r[6]) sprintf(buf, "%.2f", vklady);
    else if (k == r[7]) sprintf(buf, "%.2f", vybery);
    else if (k == r[8]) strcpy(buf, kurz);
    else if (k == r[9]) strcpy(buf, mena);
    else strcpy(buf, "0");
}

static void tlacUzavierky(const char *druh, int nulovanie)
{
    char riadok[256];
    snprintf(riadok, sizeof(riadok), "UZAVIERKA %s: SPOLU %.2f DOKLADY %d HOTOVOST %.2f KARTA %.2f SUPLIK %.2f",
             druh, denSpolu, denDoklady, denHotovost, denKarta, suplik);
    tlac(riadok);
    if (!nulovanie) return;
    strcpy(poslednaUzavierka, riadok);
    if (druh[0] == 'D') denSpolu = denHotovost = denKarta = 0, denDoklady = 0;
}

static int polozka(const char *kod, char **pole, int pocet)
{
    double cisla[2] = { 0, 1 };
    int n = 0;
    char riadok[1024];
    for (int i = 1; i < pocet && n < 2; i++) if (cislo(pole[i], &cisla[n])) n++;
    if (n == 0) return 1;
    if (!dokladOtvoreny)
    {
        const char *polozky[] = { "L", "LV", "D", "SS", "MI", "ZL" };
        for (int i = 0; i < 6; i++) if (!strcmp(kod, polozky[i])) return 2;
        otvorDoklad();
    }
    dokladSuma += cisla[0] * cisla[1];
    riadok[0] = '\0';
    for (int i = 0; i < pocet; i++)
    {
        strncat(riadok, pole[i], sizeof(riadok) - strlen(riadok) - 40);
        strcat(riadok, " ");
    }
    sprintf(riadok + strlen(riadok), "= %.2f", cisla[0] * cisla[1]);
    tlac(riadok);
    return 0;
}

static int nastavCas(char **pole, int pocet)
{
    struct tm t;
    if (pocet < 8) return 1;
    if (strcmp(pole[1], SERVISNE_HESLO)) return 512;
    memset(&t, 0, sizeof(t));
    t.tm_hour = atoi(pole[2]), t.tm_min = atoi(pole[3]), t.tm_sec = atoi(pole[4]);
    t.tm_mday = atoi(pole[5]), t.tm_mon = atoi(pole[6]) - 1, t.tm_year = atoi(pole[7]) - 1900;
    t.tm_isdst = -1;
    posunCasu = (long)(mktime(&t) - time(NULL));
    return 0;
}

static int kopiaDna(char **pole, int pocet)
{
    char riadok[4096], subor[1024];
    FILE *vstup, *vystup;
    if (pocet < 3 || strlen(pole[1]) != 8 || strspn(pole[1], "0123456789") != 8) return 1;
    strncpy(subor, pole[2], sizeof(subor) - 1);
    subor[sizeof(subor) - 1] = '\0';
    for (char *c = subor; *c; c++) if (*c == '\\') *c = '/';
    if (!(vystup = fopen(subor, "wb"))) return 8;
    if ((vstup = fopen(cestaPasky(), "rb")))
    {
        while (fgets(riadok, sizeof(riadok), vstup))
            if (!strncmp(riadok, pole[1], 8) && riadok[8] == '|') fputs(riadok + 9, vystup);
        fclose(vstup);
    }
    fclose(vystup);
    return 0;
}

/* Runs one command (without ESC ';' and CR); returns the error bits. */
static int vykonaj(char *text)
{
    char *pole[MAX_POLI], riadok[1024], povodny[MAX_PRIKAZ];
    int pocet = 0;
    char *c = text;
    strcpy(povodny, text);
    pole[pocet++] = c;
    for (; *c; c++) if (*c == ';' && pocet < MAX_POLI) *c = '\0', pole[pocet++] = c + 1;
    const char *kod = pole[0];

    if (!strcmp(kod, "IV"))
    {
        if (pocet < 2) return 1;
        hodnotaRegistra(pole[1], riadok);
        zarad(riadok);
        return 0;
    }
    odpovedeZac = odpovedeKon = 0;

    if (!strcmp(kod, "S") || !strcmp(kod, "SC"))
    {
        if (dokladOtvoreny) return 2;
        otvorDoklad();
        snprintf(riadok, sizeof(riadok), "=== DOKLAD %s POKLADNIK %d%s ===", pocet > 1 ? pole[1] : "", pokladnik, testRezim ? " TEST" : "");
        tlac(riadok);
    }
    else if (!strcmp(kod, "K") || !strcmp(kod, "KF"))
    {
        double hotovost = cisloPola(pole, pocet, 1), karta = cisloPola(pole, pocet, 2);
        if (!dokladOtvoreny) return 2;
        snprintf(riadok, sizeof(riadok), "SPOLU %.2f HOTOVOST %.2f KARTA %.2f", dokladSuma, hotovost, karta);
        tlac(riadok);
        dokladOtvoreny = 0;
        denSpolu += dokladSuma, gt += dokladSuma, denDoklady++;
        denHotovost += hotovost, denKarta += karta;
    }
    else if (!strcmp(kod, "T") || !strcmp(kod, "TN")) tlac(pocet > 1 ? povodny + strlen(kod) + 1 : "");
    else if (!strcmp(kod, "V"))
    {
        double suma;
        if (pocet < 2 || !cislo(pole[1], &suma)) return 1;
        suplik += suma;
        if (suma < 0) vybery -= suma;
        else vklady += suma;
        snprintf(riadok, sizeof(riadok), "%s %.2f", suma < 0 ? "VYBER" : "VKLAD", suma < 0 ? -suma : suma);
        tlac(riadok);
    }
    else if (!strcmp(kod, "KP"))
    {
        double hotovost = cisloPola(pole, pocet, 1), karta = cisloPola(pole, pocet, 2);
        denHotovost += hotovost, denKarta += karta;
        snprintf(riadok, sizeof(riadok), "KOREKCIA PLATIDIEL HOTOVOST %.2f KARTA %.2f", hotovost, karta);
        tlac(riadok);
    }
    else if (!strcmp(kod, "SN")) tlac("=== NEFISKALNY DOKLAD ===");
    else if (!strcmp(kod, "KN")) tlac("=== KONIEC NEFISKALNEHO DOKLADU ===");
    else if (!strcmp(kod, "C"))
    {
        char *zaciatok, *koniec;
        if (!poslednyDoklad[0]) return 2;
        tlac("=== KOPIA DOKLADU ===");
        for (zaciatok = poslednyDoklad; (koniec = strchr(zaciatok, '\n')); zaciatok = koniec + 1)
        {
            *koniec = '\0';
            tlac(zaciatok);
            *koniec = '\n';
        }
    }
    else if (!strcmp(kod, "CDI"))
    {
        if (!poslednaUzavierka[0]) return 2;
        snprintf(riadok, sizeof(riadok), "=== KOPIA UZAVIERKY %s ===", pocet > 1 ? pole[1] : "");
        tlac(riadok);
        tlac(poslednaUzavierka);
    }
    else if (!strcmp(kod, "DX") || !strcmp(kod, "MX") || !strcmp(kod, "DZ") || !strcmp(kod, "MZ"))
    {
        if (dokladOtvoreny) return 2;
        tlacUzavierky(kod, kod[1] == 'Z');
    }
    else if (kod[0] == 'U' && kod[1] >= '1' && kod[1] <= '9' && !kod[2]) pokladnik = kod[1] - '0';
    else if (!strcmp(kod, "STKZ"))
    {
        if (pocet < 3) return 1;
        snprintf(kurz, sizeof(kurz), "%s", pole[1]);
        snprintf(mena, sizeof(mena), "%s", pole[2]);
    }
    else if (!strcmp(kod, "STTEST"))
    {
        if (pocet < 2 || (strcmp(pole[1], "0") && strcmp(pole[1], "1"))) return 1;
        testRezim = pole[1][0] == '1';
        tlac(testRezim ? "TESTOVACI REZIM ZAP" : "TESTOVACI REZIM VYP");
    }
    else if (!strcmp(kod, "STDATETIME")) return nastavCas(pole, pocet);
    else if (!strcmp(kod, "READSD")) return kopiaDna(pole, pocet);
    else if (!strcmp(kod, "DISPLAY"))
    {
        if (pocet < 3) return 1;
        snprintf(riadok, sizeof(riadok), "DISPLAY %s: %s", pole[1], pole[2]);
        tlac(riadok);
    }
    else if (!strcmp(kod, "BO") || !strcmp(kod, "BOX")) tlac("[SUPLIK]");
    else if (!strcmp(kod, "CUT")) tlac("---------------- REZ ----------------");
    else if (!strcmp(kod, "LOGO")) tlac("[LOGO]");
    else if (!strcmp(kod, "SENDUNSEND")) tlac("[NEODOSLANE ODOSLANE]");
    else return polozka(kod, pole, pocet);
    return 0;
}

void ExitLibProc(void)
{
    dlzkaPrikazu = -1, predoslyEsc = 0, odpovedeZac = odpovedeKon = 0;
}

short StartLibProc(void)
{
    const char *kod = getenv("EPOS_START");
    ExitLibProc();
    return (short)(kod ? atoi(kod) : 0);
}

short EasyposWrite(unsigned char bajt)
{
    if (predoslyEsc && bajt == ';')
    {
        predoslyEsc = 0, dlzkaPrikazu = 0;
        return 0;
    }
    predoslyEsc = bajt == 27;
    if (dlzkaPrikazu < 0 || predoslyEsc) return 0;
    if (bajt == 13)
    {
        prikaz[dlzkaPrikazu] = '\0';
        dlzkaPrikazu = -1;
        return (short)vykonaj(prikaz);
    }
    if (dlzkaPrikazu < MAX_PRIKAZ - 1) prikaz[dlzkaPrikazu++] = (char)bajt;
    return 0;
}

unsigned char EasyposRead(void)
{
    if (odpovedeZac >= odpovedeKon) return 13;
    return (unsigned char)odpovede[odpovedeZac++];
}
