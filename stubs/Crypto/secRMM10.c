/* Stand-in for the endpoint agent's native library secRMM10.dll: its three cdecl exports for the SCCM password.
   The cipher is this stand-in's own, plain and reversible (not the agent's): each UTF-16 unit is XORed with a
   key that changes with its position and written as 4 hex digits. Encrypt takes UTF-16 and returns that ANSI text,
   Decrypt takes the text as UTF-16 and returns UTF-16; both buffers are freed by CryptographyDllReleaseUnManagedMemory. */
#include <stdio.h>
#include <stdlib.h>
#include <stdint.h>

static uint16_t Key(int i)
{
	return (uint16_t)(0x5A3C + 31 * i);
}

char *CryptographyDllEncrypt(const uint16_t *pData, int intLen)
{
	char *pszResult = malloc(4 * intLen + 1);
	int i;
	for (i = 0; i < intLen; i++) {
		sprintf(pszResult + 4 * i, "%04X", (unsigned)(pData[i] ^ Key(i)));
	}
	pszResult[4 * intLen] = 0;
	return pszResult;
}

uint16_t *CryptographyDllDecrypt(const uint16_t *pData, int intLen)
{
	uint16_t *pResult = malloc(2 * (intLen / 4 + 1));
	char szHex[5] = { 0 };
	int i, j;
	for (i = 0; i < intLen / 4; i++) {
		for (j = 0; j < 4; j++) {
			szHex[j] = (char)pData[4 * i + j];
		}
		pResult[i] = (uint16_t)(strtoul(szHex, NULL, 16) ^ Key(i));
	}
	pResult[intLen / 4] = 0;
	return pResult;
}

void *CryptographyDllReleaseUnManagedMemory(void *pMemory)
{
	free(pMemory);
	return NULL;
}
