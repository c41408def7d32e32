/*
 * Stand-in for winmm.dll's PlaySound (the Windows sound device), which does not exist under Mono.
 * It plays nothing: it answers that the sound was played, so that the caller goes on.
 * Built as libwinmm.so next to DateLens.exe, where Mono's DllImport("winmm") finds it.
 */
int PlaySound(const char *sound, void *module, int flags)
{
	return 1;
}
