/* Stands in for rtscaledrv.dll (Library\RLS\rtscaledrv.dll), the RLS label scale's network library.
   The scale's PLU memory is $DEVSTUB_DIR/rls.plu, one PLU a line, keyed by PLU number:
   "LFCode,Code,Name,BarCode,UnitPrice,WeightUnit,Deptment,Tare,ShlefTime". A connection is needed for
   clearing and transfers (else -1); a cluster carries 4 PLU slots, and a slot without a name is empty. */
#include "devstub.h"

#pragma pack(push, 1)
typedef struct {
    const char *Name;
    int LFCode;
    const char *Code;
    int BarCode, UnitPrice, WeightUnit, Deptment;
    double Tare;
    int ShlefTime, PackageType;
    double PackageWeight;
    int Tolerance, Message1;
    unsigned char Reserved;
    short Reserved1;
    unsigned char Message2, Reserved2, MultiLabel, Rebate;
    int Account;
} PLU;
#pragma pack(pop)

static char connected[64];

int rtscaleConnectEx(const char *lfzk, const char *cfg, const char *ip)
{
    if (!ip || !*ip)
        return -1;
    snprintf(connected, sizeof connected, "%s", ip);
    return 0;
}

int rtscaleDisConnectEx(const char *ip)
{
    connected[0] = 0;
    return 0;
}

int rtscaleClearPLUData(void)
{
    if (!connected[0])
        return -1;
    store_clear("rls.plu");
    return 0;
}

int rtscaleTransferPLUCluster(const PLU *plu)
{
    char line[512];
    if (!connected[0])
        return -1;
    for (int i = 0; i < 4; i++) {
        if (!plu[i].Name)
            continue;
        snprintf(line, sizeof line, "%d,%s,%s,%d,%d,%d,%d,%g,%d", plu[i].LFCode, plu[i].Code ? plu[i].Code : "",
                 plu[i].Name, plu[i].BarCode, plu[i].UnitPrice, plu[i].WeightUnit, plu[i].Deptment, plu[i].Tare,
                 plu[i].ShlefTime);
        store_put("rls.plu", line);
    }
    return 0;
}
