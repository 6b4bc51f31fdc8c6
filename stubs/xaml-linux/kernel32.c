/* Build stand-in (Linux only): libkernel32.so, the few kernel32.dll calls that the WinUI XAML
 * compiler (XamlCompiler.exe, run by Mono) makes. It is not part of the app.
 * - Its metadata reader maps .winmd and .dll files: CreateFile, GetFileType, GetFileSize,
 *   CreateFileMapping, MapViewOfFile, UnmapViewOfFile and CloseHandle, done with open and mmap.
 * - GetRuntimeInterfaceImpl hands out the unmanaged metadata dispenser, which Mono lacks, taken
 *   from the .NET runtime's libcoreclr.so (folder in XC_CORECLR) once that runtime is started. */
#include <dlfcn.h>
#include <fcntl.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <sys/mman.h>
#include <sys/stat.h>
#include <unistd.h>

/* Handles are file descriptors moved past Mono's own, so releasing a SafeFileHandle does nothing. */
#define BASE_HANDLE 0x100000
static int descritor(void *h) { return (int)((intptr_t)h - BASE_HANDLE); }

void *CreateFile(const char *caminho, int acesso, int partilha, void *seguranca, int modo, int flags, void *modelo)
{
    int fd = open(caminho, O_RDONLY);
    return (void *)(intptr_t)(fd < 0 ? -1 : fd + BASE_HANDLE);
}

int GetFileType(void *h) { return 1; /* FILE_TYPE_DISK */ }

int GetFileSize(void *h, int *alto)
{
    struct stat st;
    if (fstat(descritor(h), &st))
        return -1;
    *alto = (int)(st.st_size >> 32);
    return (int)st.st_size;
}

/* The mapping itself stands for the mapping handle; the file is closed once it is mapped. */
void *CreateFileMapping(void *h, void *seguranca, int protecao, unsigned alto, unsigned baixo, const char *nome)
{
    struct stat st;
    int fd = descritor(h);
    void *mapa;
    if (fstat(fd, &st) || st.st_size == 0)
        return 0;
    mapa = mmap(0, st.st_size, PROT_READ, MAP_PRIVATE, fd, 0);
    close(fd);
    return mapa == MAP_FAILED ? 0 : mapa;
}

void *MapViewOfFile(void *mapa, unsigned acesso, unsigned alto, unsigned baixo, intptr_t tamanho) { return mapa; }

/* The compiler is a short-lived process: its mappings stay until it exits. */
int UnmapViewOfFile(void *p) { return 1; }

int CloseHandle(void *h) { return 1; }

typedef struct { unsigned a; unsigned short b, c; unsigned char d[8]; } GUID;

void *GetRuntimeInterfaceImpl(GUID clsid, GUID riid)
{
    static int (*obter)(const GUID *, const GUID *, void **);
    void *resultado = 0;
    if (!obter) {
        const char *pasta = getenv("XC_CORECLR");
        char biblioteca[4096], corelib[4096];
        void *modulo, *host;
        unsigned dominio;
        int (*iniciar)(const char *, const char *, int, const char **, const char **, void **, unsigned *);
        if (!pasta)
            return 0;
        snprintf(biblioteca, sizeof biblioteca, "%s/libcoreclr.so", pasta);
        snprintf(corelib, sizeof corelib, "%s/System.Private.CoreLib.dll", pasta);
        const char *chaves[] = { "TRUSTED_PLATFORM_ASSEMBLIES" }, *valores[] = { corelib };
        if (!(modulo = dlopen(biblioteca, RTLD_NOW | RTLD_LOCAL)))
            return 0;
        /* The runtime must be started before its metadata code runs. */
        iniciar = (void *)dlsym(modulo, "coreclr_initialize");
        if (iniciar(biblioteca, "xamlc", 1, chaves, valores, &host, &dominio))
            return 0;
        obter = (void *)dlsym(modulo, "MetaDataGetDispenser");
    }
    obter(&clsid, &riid, &resultado);
    return resultado;
}
