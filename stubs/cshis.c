/* Stand-in for the NHI card-reader control library (cshis.dll / CsHis.dll), a device library that
 * can't be had here. It exports every entry point HealthCard and HealthSignaTure import.
 * The card in the reader is the folder named by the CSHIS_CARD environment variable:
 *   <entry point>      (HCA_GNFuncCall: <function id>) the bytes a read copies into the caller's
 *                      buffer, at most the buffer size; the length passed back is what was copied;
 *   <entry point>.rc   the result code the call returns (0 when there is no such file);
 *   <entry point>.in   where a write appends what it was given, one line a call.
 * With no such folder no card is inserted and calls return the library's "no card" code.
 * Build: gcc -shared -fPIC -o libcshis.so cshis.c */
#include <stdarg.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/stat.h>

#if defined(__i386__)
#define API __attribute__((visibility("default"), stdcall)) int
#else
#define API __attribute__((visibility("default"))) int
#endif
typedef const char *S;
typedef unsigned char *B;

/* Puts <card folder>/<f><ext> in p; 0 when no card is inserted. */
static int at(char *p, S f, S ext)
{
    S d = getenv("CSHIS_CARD");
    struct stat st;
    if (!d || stat(d, &st) || !S_ISDIR(st.st_mode)) return 0;
    snprintf(p, 4096, "%s/%s%s", d, f, ext);
    return 1;
}

/* The code f returns: with no card "no card" (the reader itself still answers), else <f>.rc or 0. */
static int result(S f)
{
    char p[4096];
    int rc = 0;
    FILE *in;
    if (!at(p, f, ".rc"))
        return strstr("csOpenCom csCloseCom hisGetCardStatus", f) ? 0
            : !strncmp(f, "hpc", 3) ? 4014 /* 未置入医事人员卡 */
            : *f <= '9' ? 30037 /* HCA: 检查卡片是否插入 */ : 4013 /* 未置入健保IC卡 */;
    if ((in = fopen(p, "r"))) {
        if (fscanf(in, "%d", &rc) != 1) rc = 0;
        fclose(in);
    }
    return rc;
}

/* Copies the bytes of <f> from offset off into b, at most *n of them; *n becomes the count copied. */
static int serve(S f, B b, int *n, long off)
{
    char p[4096];
    FILE *in;
    int rc = result(f);
    if (*n > 0 && at(p, f, "") && (in = fopen(p, "rb"))) {
        fseek(in, off, SEEK_SET);
        *n = (int)fread(b, 1, *n, in);
        fclose(in);
    } else
        *n = 0;
    return rc;
}

/* Appends what a write was given to <f>.in; fmt NULL means raw bytes (pointer, count) and a newline. */
static int keep(S f, S fmt, ...)
{
    char p[4096];
    FILE *out;
    va_list a;
    if (at(p, f, ".in") && (out = fopen(p, "ab"))) {
        va_start(a, fmt);
        if (fmt)
            vfprintf(out, fmt, a);
        else {
            B b = va_arg(a, B);
            fwrite(b, 1, va_arg(a, int), out);
            fputc('\n', out);
        }
        va_end(a);
        fclose(out);
    }
    return result(f);
}

#define READ(f) API f(B b, int *n) { return serve(#f, b, n, 0); }
READ(hisGetBasicData) READ(hisGetRegisterBasic) READ(hisGetRegisterPrevent) READ(hisGetRegisterPregnant)
READ(hisGetTreatmentNoNeedHPC) READ(hisGetCumulativeData) READ(hisGetCumulativeFee) READ(hisGetTreatmentNeedHPC)
READ(hisGetInoculateData) READ(hisGetOrganDonate) READ(hisGetEmergentTel) READ(hisGetLastSeqNum)
READ(hisGetCriticalIllness) READ(csGetDateTime) READ(hisGetRegisterBasic2)
READ(hpcSN) READ(hpcGetHPCSSN) READ(hpcCNAME) READ(hpcENAME)

#define CALL(f) API f(void) { return result(#f); }
CALL(csVerifyHCPIN) CALL(csInputHCPIN) CALL(csDisableHCPIN) CALL(csUpdateHCContents) CALL(csCloseCom)
CALL(csISSetPIN) CALL(csUpdateHCNoReset) CALL(csVerifySAMDC)
CALL(hpcVerifyHPCPIN) CALL(hpcInputHPCPIN) CALL(hpcUnlockHPC)

API csOpenCom(int port) { return result(__func__); }
API hisGetCardStatus(int type) { return result(__func__); }
API hpcGetHPCStatus(int req, int *status) { return result(__func__); }
API csGetCardNo(int type, B b, int *n) { return serve(__func__, b, n, 0); }

/* Taking a sequence number writes the visit on the card: it records the request, then serves it. */
API hisGetSeqNumber(S item, S baby, B b, int *n)
{
    keep(__func__, "%s|%s\n", item, baby);
    return serve(__func__, b, n, 0);
}
API hisGetSeqNumber256(S item, S baby, S after, B b, int *n)
{
    keep(__func__, "%s|%s|%s\n", item, baby, after);
    return serve(__func__, b, n, 0);
}

/* One call reads the four prescription areas the range readers below read one at a time. */
API hisReadPrescription(B b1, int *n1, B b2, int *n2, B b3, int *n3, B b4, int *n4)
{
    serve("hisReadPrescriptLongTerm", b2, n2, 0);
    serve("hisReadPrescriptHVE", b3, n3, 0);
    serve("hisReadPrescriptAllergic", b4, n4, 0);
    return serve("hisReadPrescriptMain", b1, n1, 0);
}

/* Records s..e (from 1) of the area, the record size being the buffer size over the count asked. */
static int range(S f, B b, int *n, int s, int *c)
{
    int r = *c > 0 ? *n / *c : 0, rc = serve(f, b, n, (long)(s > 1 ? s - 1 : 0) * r);
    if (r) *c = *n / r;
    return rc;
}
#define RANGE(f) API f(B b, int *n, int s, int e, int *c) { return range(#f, b, n, s, c); }
RANGE(hisReadPrescriptMain) RANGE(hisReadPrescriptLongTerm) RANGE(hisReadPrescriptHVE) RANGE(hisReadPrescriptAllergic)

API hisWriteTreatmentCode(S t, S id, S birth, S data, B doc) { return keep(__func__, "%s|%s|%s|%s\n", t, id, birth, data); }
API hisWriteTreatmentFee(S t, S id, S birth, B data) { return keep(__func__, "%s|%s|%s|%.58s\n", t, id, birth, data); }
API hisWritePrescription(S t, S id, S birth, S data) { return keep(__func__, "%s|%s|%s|%s\n", t, id, birth, data); }
API hisWriteNewBorn(S id, S birth, S date, S no) { return keep(__func__, "%s|%s|%s|%s\n", id, birth, date, no); }
API hisWriteAllergicMedicines(S id, S birth, S data, B doc) { return keep(__func__, "%s|%s|%s\n", id, birth, data); }
API hisWriteOrganDonate(S id, S birth, S flag) { return keep(__func__, "%s|%s|%s\n", id, birth, flag); }
API hisWriteHealthInsurance(S id, S birth, S item, S code) { return keep(__func__, "%s|%s|%s|%s\n", id, birth, item, code); }
API hisWriteEmergentTel(S id, S birth, S tel) { return keep(__func__, "%s|%s|%s\n", id, birth, tel); }
API hisWritePredeliveryCheckup(S id, S birth, S code) { return keep(__func__, "%s|%s|%s\n", id, birth, code); }
API hisDeletePredeliveryData(S id, S birth) { return keep(__func__, "%s|%s\n", id, birth); }
API hisWriteInoculateData(S id, S birth, S item, S lot) { return keep(__func__, "%s|%s|%s|%s\n", id, birth, item, lot); }
API csUnGetSeqNumber(S date) { return keep(__func__, "%s\n", date); }
API hisWriteMultiPrescript(S t, S id, S birth, S data, int *count)
{
    return keep(__func__, "%s|%s|%s|%s|%d\n", t, id, birth, data, *count);
}
API hisWriteAllergicNum(S id, S birth, B data, S doc, int num) { return keep(__func__, "%s|%s|%s|%d\n", id, birth, doc, num); }
API hisWritePrescriptionSign(S t, S id, S birth, S data, B b, int *n)
{
    keep(__func__, "%s|%s|%s|%s\n", t, id, birth, data);
    return serve(__func__, b, n, 0);
}
API hisWriteMultiPrescriptSign(S t, S id, S birth, S data, int *count, B b, int *n)
{
    keep(__func__, "%s|%s|%s|%s|%d\n", t, id, birth, data, *count);
    return serve(__func__, b, n, 0);
}
API csUploadData(S file, S size, S no, B b, int *n)
{
    keep(__func__, "%s|%s|%s\n", file, size, no);
    return serve(__func__, b, n, 0);
}

/* HCA card: InBuf (P1 bytes) is recorded, OutBuf (P2 bytes) is served; the result code may carry
 * the answer itself (card version 1/2, card type 0/1), so it comes from <id>.rc as for every call.
 * SetPIN (10106) and VerifySignMessage (10203) hand the PUK / the signature in OutBuf: recorded too. */
API HCA_GNFuncCall(int id, B in, B out, int p1, int p2, int p3, int p4, int p5)
{
    char f[16];
    snprintf(f, sizeof f, "%d", id);
    if (in)
        keep(f, NULL, in, p1);
    if (id == 10106 || id == 10203)
        keep(f, NULL, out, p2);
    return serve(f, out, &p2, 0);
}
