/*
 * Stand-in for the OCR engine module FREngine.dll that OcrService loads (InitializeEngine,
 * DeinitializeEngine, DllCanUnloadNow) and drives through COM interfaces. Its objects carry the
 * IUnknown + IDispatch tables followed by the members declared in
 * 003_OcrService/src/FREngine/OnlineDocumentImageRecognition.cs, in declaration order.
 * It does no recognition: Export writes the document's input file to the output path.
 * Built with gcc into an ELF shared object named FREngine.dll.
 */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <unistd.h>

typedef int32_t HRESULT;
typedef uint16_t *BSTR; /* UTF-16, byte length in the 4 bytes before it */
typedef struct { uint32_t d1; uint16_t d2, d3; uint8_t d4[8]; } GUID;

#define S_OK 0
#define S_FALSE 1
#define E_NOTIMPL ((HRESULT)0x80004001)
#define E_NOINTERFACE ((HRESULT)0x80004002)
#define E_POINTER ((HRESULT)0x80004003)
#define E_FAIL ((HRESULT)0x80004005)
#define E_INVALIDARG ((HRESULT)0x80070057)
#define E_FILENOTFOUND ((HRESULT)0x80070002)
#define E_WRITEFAULT ((HRESULT)0x8007001D)

#define IID_ENGINE(n) { n, 0x0000, 0x1056, { 0x97, 0x6E, 0x00, 0x80, 0x48, 0xD5, 0x3A, 0xE3 } }
static const GUID IID_IUnknown = { 0, 0, 0, { 0xC0, 0, 0, 0, 0, 0, 0, 0x46 } };
static const GUID IID_IDispatch = { 0x00020400, 0, 0, { 0xC0, 0, 0, 0, 0, 0, 0, 0x46 } };
static const GUID IID_IEngine = IID_ENGINE(0x12001031);
static const GUID IID_FRDocument = IID_ENGINE(0x12001101);
static const GUID IID_DocumentProcessingParams = IID_ENGINE(0x12001102);
static const GUID IID_PageProcessingParams = IID_ENGINE(0x12001103);
static const GUID IID_RecognizerParams = IID_ENGINE(0x12001104);
static const GUID IID_PDFExportParams = IID_ENGINE(0x12001105);
static const GUID IID_PDFFeatures = IID_ENGINE(0x12001106);

enum { FEF_PDF = 4, TSPV_Auto = 2, MRC_Auto = 0, PVN_Auto = 1 };

/* Every object starts with its table, its interface, its count and what frees its members. */
typedef struct Object {
    const void *const *vtbl;
    const GUID *iid;
    int refs;
    void (*destroy)(struct Object *);
} Object;

static int live;            /* objects not yet freed: DllCanUnloadNow answers S_FALSE while any live */
static Object *engine;      /* the initialized engine, NULL before InitializeEngine and after DeinitializeEngine */

static void *create(size_t size, const void *const *vtbl, const GUID *iid, void (*destroy)(Object *))
{
    Object *o = calloc(1, size);
    if (!o) return NULL;
    o->vtbl = vtbl;
    o->iid = iid;
    o->refs = 1;
    o->destroy = destroy;
    __sync_fetch_and_add(&live, 1);
    return o;
}

static HRESULT QueryInterface(Object *self, const GUID *iid, void **out)
{
    if (!out) return E_POINTER;
    if (memcmp(iid, &IID_IUnknown, sizeof(GUID)) && memcmp(iid, &IID_IDispatch, sizeof(GUID)) && memcmp(iid, self->iid, sizeof(GUID))) {
        *out = NULL;
        return E_NOINTERFACE;
    }
    __sync_fetch_and_add(&self->refs, 1);
    *out = self;
    return S_OK;
}

static uint32_t AddRef(Object *self)
{
    return __sync_add_and_fetch(&self->refs, 1);
}

static uint32_t Release(Object *self)
{
    int refs = __sync_sub_and_fetch(&self->refs, 1);
    if (refs == 0) {
        if (self->destroy) self->destroy(self);
        free(self);
        __sync_fetch_and_sub(&live, 1);
    }
    return refs;
}

static void release(void *o)
{
    if (o) Release(o);
}

/* IDispatch: the declared interfaces are dual and called through their tables, not by name. */
static HRESULT GetTypeInfoCount(Object *self, uint32_t *count) { *count = 0; return S_OK; }
static HRESULT GetTypeInfo(Object *self, uint32_t i, uint32_t lcid, void **info) { return E_NOTIMPL; }
static HRESULT GetIDsOfNames(Object *self, const GUID *iid, void *names, uint32_t n, uint32_t lcid, int32_t *ids) { return E_NOTIMPL; }
static HRESULT Invoke(Object *self, int32_t id, const GUID *iid, uint32_t lcid, uint16_t flags, void *params, void *result, void *exc, uint32_t *arg) { return E_NOTIMPL; }

#define IDISPATCH (void *)QueryInterface, (void *)AddRef, (void *)Release, (void *)GetTypeInfoCount, (void *)GetTypeInfo, (void *)GetIDsOfNames, (void *)Invoke

/* Returns a malloc'ed UTF-8 copy of a BSTR (NULL for a NULL or empty one). */
static char *utf8(const BSTR s)
{
    uint32_t n, i, j = 0;
    char *out;
    if (!s) return NULL;
    n = ((const uint32_t *)s)[-1] / 2;
    if (n == 0 || !(out = malloc(n * 3 + 1))) return NULL;
    for (i = 0; i < n; i++) {
        uint32_t c = s[i];
        if (c >= 0xD800 && c < 0xDC00 && i + 1 < n && s[i + 1] >= 0xDC00 && s[i + 1] < 0xE000)
            c = 0x10000 + ((c - 0xD800) << 10) + (s[++i] - 0xDC00);
        if (c < 0x80) out[j++] = c;
        else if (c < 0x800) { out[j++] = 0xC0 | c >> 6; out[j++] = 0x80 | (c & 0x3F); }
        else if (c < 0x10000) { out[j++] = 0xE0 | c >> 12; out[j++] = 0x80 | (c >> 6 & 0x3F); out[j++] = 0x80 | (c & 0x3F); }
        else { out[j++] = 0xF0 | c >> 18; out[j++] = 0x80 | (c >> 12 & 0x3F); out[j++] = 0x80 | (c >> 6 & 0x3F); out[j++] = 0x80 | (c & 0x3F); }
    }
    out[j] = '\0';
    return out;
}

/* ---- PDFFeatures ---- */

typedef struct { Object base; int32_t version; } PDFFeatures;

static HRESULT PDFFeatures_get_PDFVersion(PDFFeatures *self, int32_t *v) { *v = self->version; return S_OK; }
static HRESULT PDFFeatures_put_PDFVersion(PDFFeatures *self, int32_t v) { self->version = v; return S_OK; }
static const void *const PDFFeatures_vtbl[] = { IDISPATCH, (void *)PDFFeatures_get_PDFVersion, (void *)PDFFeatures_put_PDFVersion };

/* ---- PDFExportParams ---- */

typedef struct { Object base; PDFFeatures *features; int32_t mrc; } PDFExportParams;

static HRESULT PDFExportParams_get_PDFFeatures(PDFExportParams *self, void **out)
{
    AddRef(&self->features->base);
    *out = self->features;
    return S_OK;
}
static HRESULT PDFExportParams_get_MRCMode(PDFExportParams *self, int32_t *v) { *v = self->mrc; return S_OK; }
static HRESULT PDFExportParams_put_MRCMode(PDFExportParams *self, int32_t v) { self->mrc = v; return S_OK; }
static void PDFExportParams_destroy(Object *o) { release(((PDFExportParams *)o)->features); }
static const void *const PDFExportParams_vtbl[] = { IDISPATCH, (void *)PDFExportParams_get_PDFFeatures, (void *)PDFExportParams_get_MRCMode, (void *)PDFExportParams_put_MRCMode };

/* ---- RecognizerParams ---- */

typedef struct { Object base; char *languages; int32_t detection; } RecognizerParams;

static HRESULT RecognizerParams_SetPredefinedTextLanguage(RecognizerParams *self, BSTR name)
{
    char *languages = utf8(name);
    if (!languages) return E_INVALIDARG;
    free(self->languages);
    self->languages = languages;
    return S_OK;
}
static HRESULT RecognizerParams_get_LanguageDetectionMode(RecognizerParams *self, int32_t *v) { *v = self->detection; return S_OK; }
static HRESULT RecognizerParams_put_LanguageDetectionMode(RecognizerParams *self, int32_t v) { self->detection = v; return S_OK; }
static void RecognizerParams_destroy(Object *o) { free(((RecognizerParams *)o)->languages); }
static const void *const RecognizerParams_vtbl[] = { IDISPATCH, (void *)RecognizerParams_SetPredefinedTextLanguage, (void *)RecognizerParams_get_LanguageDetectionMode, (void *)RecognizerParams_put_LanguageDetectionMode };

/* ---- PageProcessingParams ---- */

typedef struct { Object base; RecognizerParams *recognizer; } PageProcessingParams;

static HRESULT PageProcessingParams_get_RecognizerParams(PageProcessingParams *self, void **out)
{
    AddRef(&self->recognizer->base);
    *out = self->recognizer;
    return S_OK;
}
static void PageProcessingParams_destroy(Object *o) { release(((PageProcessingParams *)o)->recognizer); }
static const void *const PageProcessingParams_vtbl[] = { IDISPATCH, (void *)PageProcessingParams_get_RecognizerParams };

/* ---- DocumentProcessingParams ---- */

typedef struct { Object base; PageProcessingParams *page; } DocumentProcessingParams;

static HRESULT DocumentProcessingParams_get_PageProcessingParams(DocumentProcessingParams *self, void **out)
{
    AddRef(&self->page->base);
    *out = self->page;
    return S_OK;
}
static void DocumentProcessingParams_destroy(Object *o) { release(((DocumentProcessingParams *)o)->page); }
static const void *const DocumentProcessingParams_vtbl[] = { IDISPATCH, (void *)DocumentProcessingParams_get_PageProcessingParams };

/* ---- FRDocument ---- */

typedef struct { Object base; char *image; int processed; } FRDocument;

/* The document holds one image file; the prepare mode and page indices may be NULL (defaults). */
static HRESULT FRDocument_AddImageFile(FRDocument *self, BSTR file, void *prepareMode, void *pageIndices)
{
    char *image = utf8(file);
    if (!image) return E_INVALIDARG;
    if (access(image, R_OK) != 0) {
        free(image);
        return E_FILENOTFOUND;
    }
    if (self->image) {
        free(image);
        return E_NOTIMPL;
    }
    self->image = image;
    return S_OK;
}

static HRESULT FRDocument_Process(FRDocument *self, void *params)
{
    if (!self->image) return E_FAIL;
    self->processed = 1;
    return S_OK;
}

/* Writes the document's image file, unchanged, to the output path. */
static HRESULT FRDocument_Export(FRDocument *self, BSTR file, int32_t format, void *params)
{
    char buf[65536], *path = utf8(file);
    size_t n;
    FILE *in, *out;
    HRESULT hr = S_OK;
    if (!path || format != FEF_PDF) {
        free(path);
        return E_INVALIDARG;
    }
    if (!self->image || !self->processed) {
        free(path);
        return E_FAIL;
    }
    if (!(in = fopen(self->image, "rb"))) {
        free(path);
        return E_FILENOTFOUND;
    }
    if (!(out = fopen(path, "wb"))) hr = E_WRITEFAULT;
    while (hr == S_OK && (n = fread(buf, 1, sizeof buf, in)) > 0)
        if (fwrite(buf, 1, n, out) != n) hr = E_WRITEFAULT;
    if (out && fclose(out) != 0) hr = E_WRITEFAULT;
    fclose(in);
    if (hr != S_OK) remove(path);
    free(path);
    return hr;
}

static HRESULT FRDocument_Close(FRDocument *self)
{
    free(self->image);
    self->image = NULL;
    self->processed = 0;
    return S_OK;
}
static void FRDocument_destroy(Object *o) { free(((FRDocument *)o)->image); }
static const void *const FRDocument_vtbl[] = { IDISPATCH, (void *)FRDocument_AddImageFile, (void *)FRDocument_Process, (void *)FRDocument_Export, (void *)FRDocument_Close };

/* ---- Engine ---- */

typedef struct { Object base; char *profile; } Engine;

static HRESULT Engine_CreateDocumentProcessingParams(Engine *self, void **out)
{
    DocumentProcessingParams *p = create(sizeof *p, DocumentProcessingParams_vtbl, &IID_DocumentProcessingParams, DocumentProcessingParams_destroy);
    if (!p) return E_FAIL;
    p->page = create(sizeof *p->page, PageProcessingParams_vtbl, &IID_PageProcessingParams, PageProcessingParams_destroy);
    if (p->page) p->page->recognizer = create(sizeof *p->page->recognizer, RecognizerParams_vtbl, &IID_RecognizerParams, RecognizerParams_destroy);
    if (!p->page || !p->page->recognizer) {
        Release(&p->base);
        return E_FAIL;
    }
    p->page->recognizer->detection = TSPV_Auto;
    *out = p;
    return S_OK;
}

static HRESULT Engine_CreatePDFExportParams(Engine *self, void **out)
{
    PDFExportParams *p = create(sizeof *p, PDFExportParams_vtbl, &IID_PDFExportParams, PDFExportParams_destroy);
    if (!p) return E_FAIL;
    if (!(p->features = create(sizeof *p->features, PDFFeatures_vtbl, &IID_PDFFeatures, NULL))) {
        Release(&p->base);
        return E_FAIL;
    }
    p->mrc = MRC_Auto;
    p->features->version = PVN_Auto;
    *out = p;
    return S_OK;
}

static HRESULT Engine_CreateFRDocument(Engine *self, void **out)
{
    FRDocument *d = create(sizeof *d, FRDocument_vtbl, &IID_FRDocument, FRDocument_destroy);
    if (!d) return E_FAIL;
    *out = d;
    return S_OK;
}

static HRESULT Engine_LoadPredefinedProfile(Engine *self, BSTR name)
{
    char *profile = utf8(name);
    if (!profile) return E_INVALIDARG;
    free(self->profile);
    self->profile = profile;
    return S_OK;
}
static void Engine_destroy(Object *o) { free(((Engine *)o)->profile); }
static const void *const Engine_vtbl[] = { IDISPATCH, (void *)Engine_CreateDocumentProcessingParams, (void *)Engine_CreatePDFExportParams, (void *)Engine_CreateFRDocument, (void *)Engine_LoadPredefinedProfile };

/* ---- exports ---- */

/* One engine per process: hands out a counted reference to it through *out. */
HRESULT InitializeEngine(const uint16_t *customerProjectId, const uint16_t *licensePath, const uint16_t *licensePassword,
                         const uint16_t *dataFolder, const uint16_t *tempFolder, int32_t sharedCpuCores, void **out)
{
    if (!out) return E_POINTER;
    *out = NULL;
    if (!customerProjectId || !customerProjectId[0]) return E_INVALIDARG;
    if (engine) return E_FAIL;
    if (!(engine = create(sizeof(Engine), Engine_vtbl, &IID_IEngine, Engine_destroy))) return E_FAIL;
    AddRef(engine);
    *out = engine;
    return S_OK;
}

HRESULT DeinitializeEngine(void)
{
    if (!engine) return E_FAIL;
    Release(engine);
    engine = NULL;
    return S_OK;
}

HRESULT DllCanUnloadNow(void)
{
    return __sync_fetch_and_add(&live, 0) ? S_FALSE : S_OK;
}
