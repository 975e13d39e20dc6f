/* Stand-in for the native 2D image viewer library Pilot2D.dll. It draws nothing: each viewer keeps
   an 8-bit grey image with a write position, barycentre points, the last transform and the
   callbacks, and computes what the calls read back. */
#include <math.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

typedef struct __attribute__((packed)) { float z; unsigned char r1, r2, r3, alpha; } PointZA;
typedef void (*ShowRectInfo)(int left, int top, int right, int bottom);
typedef void (*ShowObjectInfo)(int nType, const float *pObjectInfo, int nCount);
typedef void (*ShowInfo)(const float *pData, int nSize);

typedef struct {
    unsigned int biSize; int biWidth, biHeight; unsigned short biPlanes, biBitCount;
    unsigned int biCompression, biSizeImage; int biXPelsPerMeter, biYPelsPerMeter;
    unsigned int biClrUsed, biClrImportant;
    unsigned char bmiColors[4];
} BITMAPINFO;

typedef struct {
    int w, h, pos;
    unsigned char *img;
    float *bary; /* x, y pairs */
    int nBary;
    unsigned char baryGrey;
    ShowRectInfo rectCb;
    ShowObjectInfo objectCb;
    ShowInfo infoCb;
    float angle;
    int xOffset, yOffset, hMirror, vMirror, keep;
    unsigned char *out[3]; /* rotate, transform, mirror */
} View;

void *CreatePilot2DEntry(void *hWnd) { View *v = calloc(1, sizeof(View)); (void)hWnd; v->baryGrey = 255; return v; }

void DestroyPilot2DEntry(View *v)
{
    free(v->img); free(v->bary);
    for (int i = 0; i < 3; i++) free(v->out[i]);
    free(v);
}

void SetImageSize(View *v, int nWidth, int nHeight)
{
    free(v->img);
    v->w = nWidth; v->h = nHeight; v->pos = 0;
    v->img = calloc((size_t)nWidth * nHeight + 1, 1);
}

void GetImageSize(View *v, int *nWidth, int *nHeight) { *nWidth = v->w; *nHeight = v->h; }
void SetImageRotated(View *v, int nIsRotated) { (void)v; (void)nIsRotated; }
void ResizePilot2D(View *v, int nWidth, int nHeight) { (void)v; (void)nWidth; (void)nHeight; }
void RefreshPilot2D(View *v) { (void)v; }

static void put(View *v, double value)
{
    if (v->pos < v->w * v->h)
        v->img[v->pos++] = value != value ? 0 : value < 0 ? 0 : value > 255 ? 255 : (unsigned char)lround(value);
}

static double scaled(float z, short nMin, short nMax)
{
    return nMax > nMin ? (z - nMin) * 255.0 / (nMax - nMin) : 0;
}

int AddIntensityData(View *v, const PointZA *points, int nCount)
{
    for (int i = 0; i < nCount; i++) put(v, points[i].alpha);
    return 0;
}

int AddDepthData(View *v, const PointZA *points, int nCount, short nMinDepth, short nMaxDepth)
{
    for (int i = 0; i < nCount; i++) put(v, scaled(points[i].z, nMinDepth, nMaxDepth));
    return 0;
}

int AddIntensityArray(View *v, const unsigned char *points, int nCount)
{
    for (int i = 0; i < nCount; i++) put(v, points[i]);
    return 0;
}

int AddDepthArray(View *v, const float *points, int nCount, short nMinDepth, short nMaxDepth)
{
    for (int i = 0; i < nCount; i++) put(v, scaled(points[i], nMinDepth, nMaxDepth));
    return 0;
}

int AddRawImagePoints(View *v, const unsigned char *points, int nCount, short nMinDepth, short nMaxDepth)
{
    (void)nMinDepth; (void)nMaxDepth;
    return AddIntensityArray(v, points, nCount);
}

void SetImageData(View *v, const unsigned char *points, int nWidth, int nHeight)
{
    SetImageSize(v, nWidth, nHeight);
    memcpy(v->img, points, (size_t)nWidth * nHeight);
}

void GetImageData(View *v, unsigned char *points, int nWidth, int nHeight)
{
    int n = nWidth * nHeight < v->w * v->h ? nWidth * nHeight : v->w * v->h;
    memcpy(points, v->img, n);
    for (int i = 0; i < v->nBary; i++) {
        int x = (int)lroundf(v->bary[2 * i]), y = (int)lroundf(v->bary[2 * i + 1]);
        if (x >= 0 && x < v->w && y >= 0 && y < v->h && y * v->w + x < n)
            points[y * v->w + x] = v->baryGrey;
    }
}

int AddBarycentreArray(View *v, const float *points, int nCount)
{
    v->bary = realloc(v->bary, sizeof(float) * 2 * (v->nBary + nCount));
    memcpy(v->bary + 2 * v->nBary, points, sizeof(float) * 2 * nCount);
    v->nBary += nCount;
    return 0;
}

int AddBarycentreDataZA(View *v, const PointZA *points, int nCount, float fMinDistance, float fMaxDistance, float fStdDistance)
{
    (void)fStdDistance;
    for (int i = 0; i < nCount && fMaxDistance > fMinDistance; i++) {
        float xy[2] = { i, (points[i].z - fMinDistance) / (fMaxDistance - fMinDistance) * (v->h - 1) };
        if (xy[1] == xy[1])
            AddBarycentreArray(v, xy, 1);
    }
    return 0;
}

void ClearBarycentreArray(View *v) { v->nBary = 0; }
void SetBarycentreColor(View *v, int r, int g, int b) { v->baryGrey = (unsigned char)((r * 299 + g * 587 + b * 114) / 1000); }

void ClearAllPoints(View *v)
{
    memset(v->img, 0, (size_t)v->w * v->h);
    v->pos = 0;
}

int SavePicture(View *v, const char *szFileName)
{
    FILE *f = fopen(szFileName, "wb");
    if (!f)
        return -1;
    fprintf(f, "P5\n%d %d\n255\n", v->w, v->h);
    fwrite(v->img, 1, (size_t)v->w * v->h, f);
    fclose(f);
    return 0;
}

int LoadPicture(View *v, const char *szFileName)
{
    FILE *f = fopen(szFileName, "rb");
    int w, h, max, ok;
    if (!f)
        return -1;
    ok = fscanf(f, "P5 %d %d %d", &w, &h, &max) == 3 && fgetc(f) != EOF && w > 0 && h > 0;
    if (ok) {
        SetImageSize(v, w, h);
        ok = fread(v->img, 1, (size_t)w * h, f) == (size_t)w * h;
    }
    fclose(f);
    return ok ? 0 : -1;
}

void BeginDrawTool(View *v) { (void)v; }
void EndDrawTool(View *v) { (void)v; }
void SetDrawRect(View *v) { (void)v; }
void SetDrawPolygon(View *v) { (void)v; }
void SetDrawCircle(View *v) { (void)v; }
void SetDrawAnnulus(View *v) { (void)v; }
void SetDrawSelection(View *v) { (void)v; }
void SetRectColor(View *v, int r, int g, int b) { (void)v; (void)r; (void)g; (void)b; }
void DeleteRect(View *v) { (void)v; }
void DeleteROI(View *v) { (void)v; }
void RegisterShowRectInfoCallback(View *v, ShowRectInfo callback) { v->rectCb = callback; }
void RegisterShowInfoCallback(View *v, ShowInfo callback) { v->infoCb = callback; }
void RegisterShowObjectInfoCallback(View *v, ShowObjectInfo callback) { v->objectCb = callback; }

void AddRect(View *v, int left, int top, int right, int bottom)
{
    if (v->rectCb) v->rectCb(left, top, right, bottom);
}

void AddCircle(View *v, int x, int y, int radius)
{
    float info[3] = { x, y, radius };
    if (v->objectCb) v->objectCb(1, info, 3);
}

void AddAnnulus(View *v, int x, int y, int radius, float fRadiusRatio)
{
    float info[4] = { x, y, radius, fRadiusRatio };
    if (v->objectCb) v->objectCb(2, info, 4);
}

void AddPolygon(View *v, const int *points, int nCount)
{
    float *info = malloc(sizeof(float) * 2 * nCount + 1);
    for (int i = 0; i < 2 * nCount; i++) info[i] = points[i];
    if (v->objectCb) v->objectCb(3, info, 2 * nCount);
    free(info);
}

void ShowRoiHeight(View *v, const float *fRoiHeight, int nRow, int nCol)
{
    if (v->infoCb) v->infoCb(fRoiHeight, nRow * nCol);
}

BITMAPINFO GetImageBITMAPINFO(View *v)
{
    BITMAPINFO b = { 40, v->w, v->h, 1, 8, 0, (unsigned int)(v->w * v->h), 0, 0, 0, 0, { 0 } };
    return b;
}

unsigned char *GetImageBufferPtr(View *v) { return v->img; }

/* Rotates the image by angle degrees about its centre (nearest pixel), then shifts it by dx, dy;
   the result has the rotated bounding size unless keep is set. */
static unsigned char *transform(View *v, int slot, int *destWidth, int *destHeight, int dx, int dy, double angle, int keep)
{
    double c = cos(angle * M_PI / 180), s = sin(angle * M_PI / 180);
    int w = keep ? v->w : (int)lround(fabs(v->w * c) + fabs(v->h * s));
    int h = keep ? v->h : (int)lround(fabs(v->w * s) + fabs(v->h * c));
    unsigned char *o = calloc((size_t)w * h + 1, 1);
    for (int y = 0; y < h; y++)
        for (int x = 0; x < w; x++) {
            double rx = x - dx - (w - 1) / 2.0, ry = y - dy - (h - 1) / 2.0;
            long sx = lround(rx * c + ry * s + (v->w - 1) / 2.0), sy = lround(-rx * s + ry * c + (v->h - 1) / 2.0);
            if (sx >= 0 && sx < v->w && sy >= 0 && sy < v->h)
                o[y * w + x] = v->img[sy * v->w + sx];
        }
    free(v->out[slot]);
    v->out[slot] = o;
    *destWidth = w; *destHeight = h;
    v->angle = (float)angle; v->xOffset = dx; v->yOffset = dy; v->hMirror = v->vMirror = 0; v->keep = keep;
    return o;
}

unsigned char *RotateImage(View *v, int *destWidth, int *destHeight, double angle, int keepImageSize)
{
    return transform(v, 0, destWidth, destHeight, 0, 0, angle, keepImageSize);
}

unsigned char *TransformImage(View *v, int *destWidth, int *destHeight, int dx, int dy, double angle, int keepImageSize)
{
    return transform(v, 1, destWidth, destHeight, dx, dy, angle, keepImageSize);
}

unsigned char *MirrorImage(View *v, int *destWidth, int *destHeight, int hMirror, int vMirror)
{
    unsigned char *o = transform(v, 2, destWidth, destHeight, 0, 0, 0, 1);
    for (int y = 0; y < v->h; y++)
        for (int x = 0; x < v->w; x++)
            o[y * v->w + x] = v->img[(vMirror ? v->h - 1 - y : y) * v->w + (hMirror ? v->w - 1 - x : x)];
    v->hMirror = hMirror; v->vMirror = vMirror; v->keep = 0;
    return o;
}

void GetTransformParameter(View *v, float *fAngle, int *xOffset, int *yOffset, int *hMirror, int *vMirror, int *KeepImageSize)
{
    *fAngle = v->angle; *xOffset = v->xOffset; *yOffset = v->yOffset;
    *hMirror = v->hMirror; *vMirror = v->vMirror; *KeepImageSize = v->keep;
}
