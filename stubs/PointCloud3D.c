/* Stand-in for the native 3D point cloud viewer library PointCloud3D. It draws nothing: each window
   keeps its points, rows, bounds and colouring name, and widgets report through the
   ShowParameter callback. */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

typedef struct { float x, y, z; } P3;
typedef struct __attribute__((packed)) { float z; unsigned char r1, r2, r3, alpha; } PointZA;
typedef struct __attribute__((packed)) { float x, y, z; unsigned char b, g, r, a; } PointXYZBGRA;
typedef void (*ShowParameterCallback)(const void *pData, int nSize);

typedef struct {
    P3 *p;
    int n, cap, rows, hasBound;
    double bmin[3], bmax[3];
    char coloring[64];
    ShowParameterCallback cb;
} Pcl;

static void add(Pcl *w, float x, float y, float z)
{
    if (w->n == w->cap) {
        w->cap = w->cap ? 2 * w->cap : 1024;
        w->p = realloc(w->p, w->cap * sizeof(P3));
    }
    w->p[w->n++] = (P3){ x, y, z };
    w->hasBound = 0;
}

void *CreatePCLWindow(void *hWnd) { (void)hWnd; return calloc(1, sizeof(Pcl)); }
void DestroyPCLWindow(Pcl *w) { if (w) { free(w->p); free(w); } }
void ShowPCLWindow(Pcl *w) { (void)w; }
void HidePCLWindow(Pcl *w) { (void)w; }

int ClearPCLPoints(Pcl *w)
{
    w->n = w->rows = w->hasBound = 0;
    return 0;
}

int LoadPointsFromFile(Pcl *w, const char *szFilename)
{
    FILE *f = fopen(szFilename, "r");
    float x, y, z;
    if (!f)
        return -1;
    ClearPCLPoints(w);
    while (fscanf(f, "%f %f %f", &x, &y, &z) == 3)
        add(w, x, y, z);
    fclose(f);
    return 0;
}

int SavePointsToFile(Pcl *w, const char *szFilename)
{
    FILE *f = fopen(szFilename, "w");
    if (!f)
        return -1;
    for (int i = 0; i < w->n; i++)
        fprintf(f, "%.9g %.9g %.9g\n", w->p[i].x, w->p[i].y, w->p[i].z);
    fclose(f);
    return 0;
}

int AddZPoints(Pcl *w, const float *points, int nCount)
{
    for (int i = 0; i < nCount; i++)
        add(w, i, w->rows, points[i]);
    w->rows++;
    return 0;
}

int AddXZPoints(Pcl *w, const float *points, int nCount)
{
    for (int i = 0; i < nCount; i++)
        add(w, points[2 * i], w->rows, points[2 * i + 1]);
    w->rows++;
    return 0;
}

int AddZAPoints(Pcl *w, const PointZA *points, int nCount, float fStepX, float fStepY, int nDownSample)
{
    for (int i = 0; i < nCount; i++)
        if (nDownSample <= 1 || i % nDownSample == 0)
            add(w, i * fStepX, w->rows * fStepY, points[i].z);
    w->rows++;
    return 0;
}

int AddXYZPoints(Pcl *w, const P3 *points, int nCount)
{
    for (int i = 0; i < nCount; i++)
        add(w, points[i].x, points[i].y, points[i].z);
    return 0;
}

int AddXYZBGRAPoints(Pcl *w, const PointXYZBGRA *points, int nCount)
{
    for (int i = 0; i < nCount; i++)
        add(w, points[i].x, points[i].y, points[i].z);
    return 0;
}

int UpdatePCLPointColors(Pcl *w, const char *szColoring)
{
    snprintf(w->coloring, sizeof w->coloring, "%s", szColoring ? szColoring : "z");
    return 0;
}

int GetPointCloudBound(Pcl *w, double *pMin, double *pMax)
{
    if (!w->hasBound) {
        if (!w->n)
            return -1;
        for (int i = 0; i < w->n; i++) {
            float *v = &w->p[i].x;
            for (int k = 0; k < 3; k++) {
                if (!i || v[k] < w->bmin[k]) w->bmin[k] = v[k];
                if (!i || v[k] > w->bmax[k]) w->bmax[k] = v[k];
            }
        }
    }
    memcpy(pMin, w->bmin, sizeof w->bmin);
    memcpy(pMax, w->bmax, sizeof w->bmax);
    return 0;
}

int SetPointCloudBound(Pcl *w, const double *pMin, const double *pMax)
{
    memcpy(w->bmin, pMin, sizeof w->bmin);
    memcpy(w->bmax, pMax, sizeof w->bmax);
    w->hasBound = 1;
    return 0;
}

int ResizePCLWindow(Pcl *w, int nWidth, int nHeight) { (void)w; (void)nWidth; (void)nHeight; return 0; }
void RenderPCLWindow(Pcl *w, int nWidth, int nHeight) { (void)w; (void)nWidth; (void)nHeight; }
void ShowCubeAxes(Pcl *w, int bInit) { (void)w; (void)bInit; }
void HideCubeAxes(Pcl *w) { (void)w; }
void ShowAxes(Pcl *w) { (void)w; }
void HideAxes(Pcl *w) { (void)w; }
void ShowLookUpTable(Pcl *w, double x, double y, double xWide, double yWide) { (void)w; (void)x; (void)y; (void)xWide; (void)yWide; }
void HideLookUpTable(Pcl *w) { (void)w; }
void SetLookUpTableRange(Pcl *w, double fMin, double fMax) { (void)w; (void)fMin; (void)fMax; }
void DeleteWidget(Pcl *w) { (void)w; }
void RegisterShowParameter(Pcl *w, ShowParameterCallback callback) { w->cb = callback; }

void InsertText(Pcl *w, const char *szText)
{
    if (w->cb)
        w->cb(szText, (int)strlen(szText));
}

void InsertBox(Pcl *w) { InsertText(w, "Box"); }
void InsertSphere(Pcl *w) { InsertText(w, "Sphere"); }
void InsertRule(Pcl *w) { InsertText(w, "Rule"); }
void InsertPlane(Pcl *w) { InsertText(w, "Plane"); }
