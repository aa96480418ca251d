/*
 * Native stand-in for the Windows joystick API (winmm's joyGetPosEx), for machines without it.
 * The pad's state is read on every call from the file that JOYSTICK_STATE_FILE names: three whole
 * numbers, the pressed-button mask, the count of pressed buttons and the POV angle in hundredths of
 * a degree (65535 when centred). Without that file there is no pad, and the call answers
 * MMSYSERR_NODRIVER. Build: gcc -shared -fPIC -o libWinmm.so winmm.c
 */
#include <stdio.h>
#include <stdlib.h>

#define MMSYSERR_NOERROR 0
#define MMSYSERR_NODRIVER 6

typedef struct {
    unsigned int dwSize, dwFlags;
    unsigned int dwXpos, dwYpos, dwZpos, dwRpos, dwUpos, dwVpos;
    unsigned int dwButtons, dwButtonNumber, dwPOV;
    unsigned int dwReserved1, dwReserved2;
} JOYINFOEX;

unsigned int joyGetPosEx(unsigned int joyId, JOYINFOEX *info)
{
    const char *path = getenv("JOYSTICK_STATE_FILE");
    FILE *file = path ? fopen(path, "r") : NULL;
    unsigned int buttons = 0, count = 0, pov = 0xFFFF;
    int read;

    if (file == NULL)
        return MMSYSERR_NODRIVER;
    read = fscanf(file, "%u %u %u", &buttons, &count, &pov);
    fclose(file);
    if (read != 3)
        return MMSYSERR_NODRIVER;
    info->dwButtons = buttons;
    info->dwButtonNumber = count;
    info->dwPOV = pov;
    return MMSYSERR_NOERROR;
}
