/* Stands in for HCNetSDK.dll, the Hikvision network SDK that HikvisionService calls for the vehicle
   identification camera and its barrier gate. The gate at an address is the file $DEVSTUB_DIR/gate-<ip>:
   its first line "<port> <user> <password>" is what the device accepts; with no such file nothing answers
   at that address. Each gate order carried out is appended to it as a line "gate <order>" (0 close, 1 open,
   3 lock), each arming as "alarm on"/"alarm off". Error codes as the SDK's: 1 wrong password, 7 cannot
   connect, 17 bad parameter, 3 not initialised. */
#include "devstub.h"

#define MAX_USERS 64

static int initialised;
static unsigned int last_error;
static char users[MAX_USERS][64];      /* the address each login handle stands for */
static int alarms[MAX_USERS];          /* arming handle -> login handle + 1 */

typedef struct {
    unsigned int dwSize, dwChannel;
    unsigned char byLaneNo, byBarrierGateCtrl, byEntranceNo, byUnlock, byRes[12];
} NET_DVR_BARRIERGATE_CFG;

static int gate_append(const char *ip, const char *line)
{
    char name[128], p[1024];
    snprintf(name, sizeof name, "gate-%s", ip);
    dev_path(p, sizeof p, name);
    FILE *f = fopen(p, "a");
    if (!f)
        return 0;
    fprintf(f, "%s\n", line);
    fclose(f);
    return 1;
}

int NET_DVR_Init(void) { initialised = 1; return 1; }
unsigned int NET_DVR_GetLastError(void) { return last_error; }

int NET_DVR_Login_V30(const char *ip, unsigned short port, const char *user, const char *password, unsigned char *info)
{
    char name[128], p[1024], u[64], pw[64];
    unsigned int want;
    (void)info;
    if (!initialised) { last_error = 3; return -1; }
    snprintf(name, sizeof name, "gate-%s", ip);
    dev_path(p, sizeof p, name);
    FILE *f = fopen(p, "r");
    int ok = f && fscanf(f, "%u %63s %63s", &want, u, pw) == 3 && want == port;
    if (f)
        fclose(f);
    if (!ok) { last_error = 7; return -1; }
    if (strcmp(u, user ? user : "") || strcmp(pw, password ? password : "")) { last_error = 1; return -1; }
    for (int i = 0; i < MAX_USERS; i++)
        if (!users[i][0]) {
            snprintf(users[i], sizeof users[i], "%s", ip);
            return i;
        }
    last_error = 17;
    return -1;
}

int NET_DVR_SetupAlarmChan_V30(int user)
{
    if (user < 0 || user >= MAX_USERS || !users[user][0]) { last_error = 17; return -1; }
    for (int i = 0; i < MAX_USERS; i++)
        if (!alarms[i]) {
            alarms[i] = user + 1;
            gate_append(users[user], "alarm on");
            return i;
        }
    last_error = 17;
    return -1;
}

int NET_DVR_CloseAlarmChan_V30(int handle)
{
    if (handle < 0 || handle >= MAX_USERS || !alarms[handle]) { last_error = 17; return 0; }
    gate_append(users[alarms[handle] - 1], "alarm off");
    alarms[handle] = 0;
    return 1;
}

#define NET_DVR_BARRIERGATE_CTRL 3128

int NET_DVR_RemoteControl(int user, unsigned int command, NET_DVR_BARRIERGATE_CFG *cfg, unsigned int size)
{
    char line[32];
    if (user < 0 || user >= MAX_USERS || !users[user][0] || command != NET_DVR_BARRIERGATE_CTRL
        || size != sizeof *cfg || cfg->dwSize != sizeof *cfg || cfg->byBarrierGateCtrl > 3) {
        last_error = 17;
        return 0;
    }
    snprintf(line, sizeof line, "gate %d", cfg->byBarrierGateCtrl);
    if (!gate_append(users[user], line)) { last_error = 7; return 0; }
    return 1;
}
