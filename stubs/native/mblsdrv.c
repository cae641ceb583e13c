/* Stands in for MBLSDRV.dll (Library\Weltedor\MBLSDRV.dll), the Weltedor label scale's network library.
   PMbsConnectEx gives a handle for the scale at the 4-byte address; the scale's PLU memory is
   $DEVSTUB_DIR/weltedor.plu, one PLU a line, keyed by PLU number:
   "LFCode,Code,Name,BarCode,UnitPrice,WeightUnit,Deptment,Tare,ShlefTime". A cluster carries 4 slots; a
   slot with an empty name is empty. Transfers return the number of PLUs stored. */
#include "devstub.h"
#include <stdint.h>

#pragma pack(push, 1)
typedef struct {
    char Name[60];
    char Code[10];
    int32_t LFCode, BarCode, UnitPrice, WeightUnit, Deptment, Tare, ShlefTime, PackageType, PackageWeight,
        Overprice, Tolerance;
    unsigned char Message1, Reserved, Reserved1, Message2, Reserved2, MultiLabel;
    int32_t Rebate, Account;
} TPlu;
#pragma pack(pop)

static unsigned char scale_ip[4];
static intptr_t handle;

intptr_t PMbsConnectEx(const unsigned char *ip)
{
    memcpy(scale_ip, ip, 4);
    return ++handle;
}

int PMbsDisConnectEx(intptr_t h) { return h == handle; }

int PMbsClearPLUData(intptr_t h)
{
    if (h != handle)
        return 0;
    store_clear("weltedor.plu");
    return 1;
}

int PMbsTransferPLUCluster(intptr_t h, const TPlu *plu)
{
    char line[512];
    int n = 0;
    if (h != handle)
        return 0;
    for (int i = 0; i < 4; i++) {
        if (!plu[i].Name[0])
            continue;
        snprintf(line, sizeof line, "%d,%.10s,%.60s,%d,%d,%d,%d,%d,%d", plu[i].LFCode, plu[i].Code, plu[i].Name,
                 plu[i].BarCode, plu[i].UnitPrice, plu[i].WeightUnit, plu[i].Deptment, plu[i].Tare,
                 plu[i].ShlefTime);
        store_put("weltedor.plu", line);
        n++;
    }
    return n;
}
