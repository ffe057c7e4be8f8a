/* Stand-in for the joystick of winmm.dll, which these machines lack. joyGetPosEx reads the stick
   afresh at every call from the text file JOY<uJoyID> (JOY0) in the working directory: four
   numbers X Y Z BUTTONS, the axes 0..65535 and the button bits. */
#include <stdio.h>

#define JOYERR_PARMS 165
#define JOYERR_UNPLUGGED 167

typedef struct {
	unsigned int dwSize, dwFlags, dwXpos, dwYpos, dwZpos, dwRpos, dwUpos, dwVpos;
	unsigned int dwButtons, dwButtonNumber, dwPOV, dwReserved1, dwReserved2;
} JOYINFOEX;

unsigned int joyGetPosEx(unsigned int uJoyID, JOYINFOEX *ji)
{
	char name[16];
	FILE *f;

	if (ji->dwSize != sizeof(JOYINFOEX))
		return JOYERR_PARMS;
	snprintf(name, sizeof name, "JOY%u", uJoyID);
	f = fopen(name, "r");
	if (f == NULL)
		return JOYERR_UNPLUGGED;
	fscanf(f, "%u %u %u %u", &ji->dwXpos, &ji->dwYpos, &ji->dwZpos, &ji->dwButtons);
	fclose(f);
	return 0;
}
