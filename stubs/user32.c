/*
 * Stand-in for Windows' User32 on Linux: RegisterWindowMessageA, which Ets3Helper's static constructor
 * calls. It gives the same id (from 0xC000 up) for the same name, ignoring case, and the next id for a
 * new name; 0 once all ids up to 0xFFFF are taken. Built by the plug-in's build to libUser32.dll.so.
 */
#include <stdlib.h>
#include <string.h>
#include <strings.h>

#define FIRST_ID	0xC000u
#define ID_COUNT	0x4000u

static char *s_names[ID_COUNT];
static unsigned int s_count;

unsigned int RegisterWindowMessageA(const char *name)
{
	unsigned int i;

	if (name == NULL)
		return 0;
	for (i = 0; i < s_count; i++)
	{
		if (strcasecmp(s_names[i], name) == 0)
			return FIRST_ID + i;
	}
	if (s_count == ID_COUNT)
		return 0;
	s_names[s_count] = strdup(name);
	return FIRST_ID + s_count++;
}
