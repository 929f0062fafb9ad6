/*
 * EposSluzba.c - STAND-IN for the printer's service that answers the exchange folder.
 *
 * The _TS methods of the drivers write a command file into an exchange folder and wait for the
 * printer's service to answer beside it. That service can't be had here; this small program
 * stands in for it, built with gcc together with the device stand-in (Eposw32.c), whose code
 * runs every command: one printer, one state.
 *
 *   EposSluzba <exchange folder>      runs until it is stopped
 *
 * It picks up each *.IN and IN.DAT, skips a UTF-8 BOM, and runs each line as one command. The
 * answer is written at once (a temporary name, then a rename) as the same name with .out, or
 * OUT.DAT, and the command file is removed. The answer holds one "IV;<key>=<value>" line for
 * each IV line, in order, then "OK"; on the first command that fails, only "E1 : <code>".
 * With the environment variable EPOS_ODPOVED_PO_CASTIACH set to N, it writes the answer as a
 * printer's service may: the first line alone (an empty file for a one-line answer), and the
 * whole answer N milliseconds later.
 */
#include <dirent.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/stat.h>
#include <unistd.h>

short EasyposWrite(unsigned char bajt);
unsigned char EasyposRead(void);

static int posliRiadok(const char *riadok)
{
    EasyposWrite(27);
    EasyposWrite(';');
    for (; *riadok; riadok++) EasyposWrite((unsigned char)*riadok);
    return EasyposWrite(13);
}

static void odpovedz(const char *priecinok, const char *meno)
{
    char cesta[4096], vystup[4096], docasny[4096];
    static char obsah[1 << 20], odpoved[1 << 16];
    struct stat st1, st2;
    FILE *f;
    size_t dlzka;
    int chyba = 0;

    snprintf(cesta, sizeof(cesta), "%s/%s", priecinok, meno);
    if (stat(cesta, &st1)) return;
    usleep(20000);
    if (stat(cesta, &st2) || st1.st_size != st2.st_size) return;
    if (!(f = fopen(cesta, "rb"))) return;
    dlzka = fread(obsah, 1, sizeof(obsah) - 1, f);
    fclose(f);
    obsah[dlzka] = '\0';

    odpoved[0] = '\0';
    char *riadok = obsah;
    if (!strncmp(riadok, "\xEF\xBB\xBF", 3)) riadok += 3;
    while (riadok && *riadok && !chyba)
    {
        char *koniec = strchr(riadok, '\n');
        if (koniec) *koniec = '\0';
        size_t n = strlen(riadok);
        if (n && riadok[n - 1] == '\r') riadok[n - 1] = '\0';
        if (*riadok && !(chyba = posliRiadok(riadok)) && !strncmp(riadok, "IV;", 3))
        {
            size_t k = strlen(odpoved);
            snprintf(odpoved + k, sizeof(odpoved) - k - 64, "%s=", riadok);
            k = strlen(odpoved);
            for (unsigned char b = EasyposRead(); b != 13 && k < sizeof(odpoved) - 64; b = EasyposRead()) odpoved[k++] = (char)b;
            strcpy(odpoved + k, "\r\n");
        }
        riadok = koniec ? koniec + 1 : NULL;
    }
    if (chyba) snprintf(odpoved, sizeof(odpoved), "E1 : %d\r\n", chyba);
    else strcat(odpoved, "OK\r\n");

    if (!strcmp(meno, "IN.DAT")) snprintf(vystup, sizeof(vystup), "%s/OUT.DAT", priecinok);
    else snprintf(vystup, sizeof(vystup), "%s/%.*s.out", priecinok, (int)(strlen(meno) - 3), meno);
    const char *poCastiach = getenv("EPOS_ODPOVED_PO_CASTIACH");
    if (poCastiach && (f = fopen(vystup, "wb")))
    {
        char *prvy = strchr(odpoved, '\n');
        fwrite(odpoved, 1, prvy && prvy[1] ? (size_t)(prvy + 1 - odpoved) : 0, f);
        fclose(f);
        usleep(atoi(poCastiach) * 1000);
    }
    snprintf(docasny, sizeof(docasny), "%s.tmp", vystup);
    if (!(f = fopen(docasny, "wb"))) return;
    fputs(odpoved, f);
    fclose(f);
    rename(docasny, vystup);
    remove(cesta);
}

int main(int argc, char **argv)
{
    if (argc < 2)
    {
        fprintf(stderr, "pouzitie: %s <priecinok>\n", argv[0]);
        return 1;
    }
    for (;;)
    {
        DIR *d = opendir(argv[1]);
        struct dirent *e;
        while (d && (e = readdir(d)))
        {
            size_t n = strlen(e->d_name);
            if (!strcmp(e->d_name, "IN.DAT") || (n > 3 && !strcmp(e->d_name + n - 3, ".IN")))
                odpovedz(argv[1], e->d_name);
        }
        if (d) closedir(d);
        usleep(20000);
    }
}
