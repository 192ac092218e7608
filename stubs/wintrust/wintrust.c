/*
 * Stand-in for Windows' wintrust.dll, built as libwintrust.so so that Mono loads it for
 * DllImport("wintrust.dll"). It is not the real library: WinVerifyTrust only checks that the
 * file is a PE image whose certificate table (its Authenticode signature) is present. It does
 * not check the signature itself; the library's own signer checks do the certificate work.
 */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

#define TRUST_E_NOSIGNATURE 0x800B0100u
#define CERTIFICATE_TABLE 4

typedef struct {
    uint32_t cbStruct;
    const char *pcwszFilePath; /* Mono marshals this path as UTF-8 */
    void *hFile;
    void *pgKnownSubject;
} WINTRUST_FILE_INFO;

typedef struct {
    uint32_t cbStruct;
    void *pPolicyCallbackData;
    void *pSIPClientData;
    uint32_t dwUIChoice;
    uint32_t fdwRevocationChecks;
    uint32_t dwUnionChoice;
    WINTRUST_FILE_INFO *pFile;
    uint32_t dwStateAction;
    void *hWVTStateData;
    void *pwszURLReference;
    uint32_t dwProvFlags;
    uint32_t dwUIContext;
} WINTRUST_DATA;

static uint32_t read_u32(const unsigned char *p) { return p[0] | p[1] << 8 | p[2] << 16 | (uint32_t)p[3] << 24; }
static uint32_t read_u16(const unsigned char *p) { return p[0] | p[1] << 8; }

/* 1 when the image's certificate table entry points inside the file, else 0. */
static int has_certificate_table(FILE *f)
{
    unsigned char dos[64], nt[24 + 240];
    long size;
    uint32_t pe, count, offset, length;
    size_t got, directories;

    if (fread(dos, 1, sizeof dos, f) != sizeof dos || dos[0] != 'M' || dos[1] != 'Z')
        return 0;
    pe = read_u32(dos + 0x3C);
    if (fseek(f, pe, SEEK_SET) != 0 || (got = fread(nt, 1, sizeof nt, f)) < 26 || memcmp(nt, "PE\0\0", 4) != 0)
        return 0;
    /* Optional header after the 4-byte signature and 20-byte file header: PE32 or PE32+. */
    switch (read_u16(nt + 24)) {
    case 0x10b: count = read_u32(nt + 24 + 92); directories = 24 + 96; break;
    case 0x20b: count = read_u32(nt + 24 + 108); directories = 24 + 112; break;
    default: return 0;
    }
    if (count <= CERTIFICATE_TABLE || got < directories + (CERTIFICATE_TABLE + 1) * 8)
        return 0;
    /* Here the directory's address is a file offset, not a virtual address. */
    offset = read_u32(nt + directories + CERTIFICATE_TABLE * 8);
    length = read_u32(nt + directories + CERTIFICATE_TABLE * 8 + 4);
    if (fseek(f, 0, SEEK_END) != 0 || (size = ftell(f)) < 0)
        return 0;
    return offset != 0 && length != 0 && (uint64_t)offset + length <= (uint64_t)size;
}

uint32_t WinVerifyTrust(void *hwnd, const void *action, WINTRUST_DATA *data)
{
    char *path, *c;
    FILE *f;
    int signed_image = 0;

    (void)hwnd;
    (void)action;
    if (data == NULL || data->pFile == NULL || data->pFile->pcwszFilePath == NULL)
        return TRUST_E_NOSIGNATURE;
    /* The library builds Windows paths. */
    path = strdup(data->pFile->pcwszFilePath);
    if (path == NULL)
        return TRUST_E_NOSIGNATURE;
    for (c = path; *c; c++)
        if (*c == '\\')
            *c = '/';
    f = fopen(path, "rb");
    if (f != NULL) {
        signed_image = has_certificate_table(f);
        fclose(f);
    }
    free(path);
    return signed_image ? 0 : TRUST_E_NOSIGNATURE;
}
