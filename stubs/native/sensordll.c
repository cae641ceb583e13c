/* Stands in for SensorDll.dll (Library\Quanotra\SensorDll.dll), the library of the OS2/IS1 weighing
   sensor. __Open opens the named serial port (it fails for a name that is not there) and, once the
   "IS1INFO" callback is set, reports a reading through it every 100 ms from its own thread:
   (status letter as the sensor sends it, sign "" or "-", weight in kg as "0.000", "kg", 0), from what
   lies on the pan (devstub.h). __Tare, __Zero and __ReadTare act on the sensor's tare and zero.
   __Close stops the readings and closes the port. */
#include "devstub.h"
#include <fcntl.h>
#include <pthread.h>
#include <unistd.h>

typedef void (*is1info)(const char *status, const char *sign, const char *weight, const char *unit, int flag);

static is1info callback;
static int port_fd = -1;
static volatile int running;
static pthread_t reader;

static void *report(void *arg)
{
    while (running) {
        struct scale s;
        if (scale_read(&s) && callback) {
            char weight[32];
            long net = scale_net(&s);
            snprintf(weight, sizeof weight, "%.3f", labs(net) / 1000.0);
            callback(s.status, net < 0 ? "-" : "", weight, "kg", 0);
        }
        usleep(100000);
    }
    return NULL;
}

int __Close(void)
{
    if (running) {
        running = 0;
        pthread_join(reader, NULL);
    }
    if (port_fd >= 0)
        close(port_fd);
    port_fd = -1;
    return 1;
}

int __Open(const char *name, int baud)
{
    __Close();
    if (!name || !*name || (port_fd = open(name, O_RDWR | O_NOCTTY | O_NONBLOCK)) < 0)
        return 0;
    running = 1;
    if (pthread_create(&reader, NULL, report, NULL) != 0)
        running = 0;
    return 1;
}

void __SetCallBackFunc(const char *id, void *fn)
{
    if (strcmp(id, "IS1INFO") == 0)
        callback = (is1info)fn;
}

int __ReadTare(const char *id, char *tare)
{
    struct scale s;
    if (!scale_read(&s))
        return 0;
    sprintf(tare, "%.3f", s.tare / 1000.0);
    return 1;
}

int __Tare(const char *id) { return port_fd >= 0 && scale_tare(NULL); }
int __Zero(const char *id) { return port_fd >= 0 && scale_zero(); }
