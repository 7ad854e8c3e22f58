/* Stand-in for Windows' wininet.dll: InternetGetConnectedState, TRUE when a network interface
 * other than loopback is up. Built as libwininet.so beside the program, where Mono's
 * DllImport("wininet.dll") finds it. */
#include <ifaddrs.h>
#include <net/if.h>

#define INTERNET_CONNECTION_LAN 0x02

int InternetGetConnectedState(unsigned int *lpdwFlags, unsigned int dwReserved)
{
    struct ifaddrs *list, *i;
    int up = 0;
    (void)dwReserved;
    if (getifaddrs(&list) != 0)
        return 0;
    for (i = list; i; i = i->ifa_next)
        if ((i->ifa_flags & IFF_UP) && !(i->ifa_flags & IFF_LOOPBACK))
            up = 1;
    freeifaddrs(list);
    if (lpdwFlags)
        *lpdwFlags = up ? INTERNET_CONNECTION_LAN : 0;
    return up;
}
