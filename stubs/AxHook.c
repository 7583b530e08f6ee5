/* Stand-in for AxHook.dll: keeps the flags as the hooking in force and returns them (0: off). */
static unsigned int hooking;

unsigned int AxHostEnable(unsigned int flags)
{
    hooking = flags;
    return hooking;
}
