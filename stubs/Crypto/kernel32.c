/* Stand-in for Windows' library loader in kernel32.dll (LoadLibrary, GetProcAddress, FreeLibrary) over dlopen,
   dlsym and dlclose. Mono finds it for DllImport("kernel32.dll") as libkernel32.so beside the calling assembly.
   As on Windows, a path may use backslashes. */
#include <dlfcn.h>
#include <stdlib.h>
#include <string.h>

void *LoadLibraryA(const char *pszFileName)
{
	char *pszPath = strdup(pszFileName);
	char *p;
	void *hModule;
	for (p = pszPath; *p; p++) {
		if (*p == '\\') *p = '/';
	}
	hModule = dlopen(pszPath, RTLD_NOW);
	free(pszPath);
	return hModule;
}

void *GetProcAddress(void *hModule, const char *pszProcName)
{
	return dlsym(hModule, pszProcName);
}

int FreeLibrary(void *hModule)
{
	return dlclose(hModule) == 0;
}
