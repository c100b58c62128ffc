/*
 * Stand-in for the Windows CE shell function (aygshell.dll) that the PDA program's main form (028) calls when it
 * lays itself out: SHFullScreen, which hides parts of the device's shell (here the soft input panel's button)
 * around a full screen window. This desktop has no Windows CE shell and no input panel button, so there is
 * nothing to hide and the call succeeds. Built by TorteMex.SUS's project as libaygshell.so beside the program,
 * where Mono finds it by the DLL's name, without a <dllmap>.
 */
#include <stdint.h>

int SHFullScreen(void *window, uint32_t state)
{
    return 1;
}
