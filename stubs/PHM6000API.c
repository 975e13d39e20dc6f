/* Stand-in for the profiler device's native API PHM6000API. No device, thread or network: one
   simulated camera on loopback that scans a fixed bar across its ROI, synchronously, and drives the
   viewers through the function tables that the caller hands in. */
#include <math.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

#define CAMERA_ADDRESS "127.0.0.1"
#define CAMERA_PORT 5020
#define POINTS 64
#define RAW_ROWS 256
#define MAX_GROUPS 16

typedef struct { char szModuleType[260], szSerialNumber[260], szIpAddress[16]; int32_t nPort; } LBCameraInfo;
typedef struct __attribute__((packed)) { float z; uint8_t r1, r2, r3, alpha; } LBPointZA;
typedef struct __attribute__((packed)) {
    uint32_t nLineIndex, nCoderValue, nPointCount, nDataSize;
    float fPitchX, fUnitX, fPitchY, fUnitY;
} LBLineHeadInfo;
typedef struct __attribute__((packed)) { uint32_t nDataSize, nLineCount, bUseCoder, nReserve; } LB3dFileHeadInfo;

typedef struct {
    int (*ClearPCLPoints)(void *);
    int (*AddZAPoints)(void *, const LBPointZA *, int, float, float, int);
    void (*RenderPCLWindow)(void *, int, int);
    int (*UpdatePCLPointColors)(void *, const char *);
    void (*ShowCubeAxes)(void *, int);
    void (*ShowLookUpTable)(void *, double, double, double, double);
    int (*GetPointCloudBound)(void *, double *, double *);
    void (*SetLookUpTableRange)(void *, double, double);
} VTK3D_FUNC;

typedef struct {
    void (*SetImageSize)(void *, int32_t, int32_t);
    void (*ClearAllPoints)(void *);
    void (*RefreshPilot2D)(void *);
    int (*AddIntensityData)(void *, const LBPointZA *, int32_t);
    int (*AddDepthData)(void *, const LBPointZA *, int32_t, int16_t, int16_t);
    int (*AddBarycentreDataZA)(void *, const LBPointZA *, int32_t, float, float, float);
} PILOT2D_FUNC;

typedef void (*AcquisitionCallbackZA)(void *pInstance, const LBPointZA *buffer, int32_t points);
typedef void (*AcquisitionCompletedCallback)(void *pInstance, int32_t nOption);
typedef void (*StartMotorCallback)(int direction, int move_steps, double move_speed);
typedef void (*StopMotorCallback)(void);
typedef void (*ShowDebugInfoCallback)(const char *szMessage, int nLength);

/* Parameter table: type codes as in the binding's ValueType (0 int, 1 float, 3 enum). */
enum { P_INT = 0, P_FLOAT = 1, P_ENUM = 3 };
static const struct { const char *name; int type; double def; } params[] = {
    { "ExposureTime", P_INT, 100 },
    { "TriggerMode", P_ENUM, 0 },
    { "xAxisCenter", P_FLOAT, 0 },
    { "width", P_FLOAT, 20 },
    { "height", P_FLOAT, 10 },
};
#define NPARAMS (int)(sizeof params / sizeof params[0])
enum { I_CENTER = 2, I_WIDTH = 3, I_HEIGHT = 4 };

typedef struct { char name[64]; double v[NPARAMS]; } Group;

typedef struct {
    int connected, scanMode, continuedMode, nGroups, current;
    Group groups[MAX_GROUPS];
    AcquisitionCallbackZA za; void *zaInstance;
    AcquisitionCompletedCallback completed; void *completedInstance;
    StartMotorCallback startMotor; StopMotorCallback stopMotor;
    ShowDebugInfoCallback debug;
    void *hIntensity, *hDepth, *hRaw, *h3d, *hChart;
    VTK3D_FUNC vtk; int hasVtk;
    PILOT2D_FUNC pilot; int hasPilot;
    float angle; int xOffset, yOffset, hMirror, vMirror, keep;
    /* the current scan: a scan block, its lines, and all its points in a row */
    uint8_t *scan; LBLineHeadInfo **lines; LBPointZA *points;
    int nLines, width, nPoints;
    uint8_t *intensity, *raw; float *depth, *region;
} Camera;

static void debug(Camera *c, const char *msg)
{
    if (c->debug) c->debug(msg, (int)strlen(msg));
}

static double *values(Camera *c) { return c->groups[c->current].v; }

void *CreateCameraEntry(void)
{
    Camera *c = calloc(1, sizeof(Camera));
    c->nGroups = 1;
    strcpy(c->groups[0].name, "Default");
    for (int i = 0; i < NPARAMS; i++) c->groups[0].v[i] = params[i].def;
    return c;
}

static void freeScan(Camera *c)
{
    free(c->scan); free(c->lines); free(c->points); free(c->intensity); free(c->raw); free(c->depth);
    c->scan = NULL; c->lines = NULL; c->points = NULL; c->intensity = c->raw = NULL; c->depth = NULL;
    c->nLines = c->width = c->nPoints = 0;
}

void DestroyCameraEntry(Camera *c) { freeScan(c); free(c->region); free(c); }

int DiscoverCameras(Camera *c) { (void)c; return 1; }

int GetCameraInfo(Camera *c, int nIndex, LBCameraInfo *info)
{
    (void)c;
    if (nIndex != 0) return -1;
    memset(info, 0, sizeof *info);
    strcpy(info->szModuleType, "SIMULATED");
    strcpy(info->szSerialNumber, "SN0000001");
    strcpy(info->szIpAddress, CAMERA_ADDRESS);
    info->nPort = CAMERA_PORT;
    return 0;
}

int GetCameraInformation(Camera *c, int nIndex, char *szModuleType, char *szSerialNumber)
{
    LBCameraInfo info;
    if (GetCameraInfo(c, nIndex, &info)) return -1;
    strcpy(szModuleType, info.szModuleType);
    strcpy(szSerialNumber, info.szSerialNumber);
    return 0;
}

int GetCameraAddress(Camera *c, int nIndex, char *szAddress, int *nPort)
{
    LBCameraInfo info;
    if (GetCameraInfo(c, nIndex, &info)) return -1;
    strcpy(szAddress, info.szIpAddress);
    *nPort = info.nPort;
    return 0;
}

int ConnectToCamera(Camera *c, const char *szAddress, int nPort)
{
    if (!szAddress || strcmp(szAddress, CAMERA_ADDRESS) || nPort != CAMERA_PORT) return -1;
    c->connected = 1;
    debug(c, "connected to " CAMERA_ADDRESS);
    return 0;
}

int DisconnectFromCamera(Camera *c, const char *szIpAddress)
{
    if (!c->connected || !szIpAddress || strcmp(szIpAddress, CAMERA_ADDRESS)) return -1;
    c->connected = 0;
    debug(c, "disconnected from " CAMERA_ADDRESS);
    return 0;
}

int SetAcquisitionCallbackZA(Camera *c, AcquisitionCallbackZA cb, void *pInstance) { c->za = cb; c->zaInstance = pInstance; return 0; }
int RegisterAcquisitionCompletedCallback(Camera *c, AcquisitionCompletedCallback cb, void *pInstance) { c->completed = cb; c->completedInstance = pInstance; return 0; }
int SetMotorCallbackFunction(Camera *c, StartMotorCallback start, StopMotorCallback stop) { c->startMotor = start; c->stopMotor = stop; return 0; }
int RegisterShowDebugInfoCallback(Camera *c, ShowDebugInfoCallback cb) { c->debug = cb; return 0; }
int SetAcquisitionMode(Camera *c, int bScanMode, int bContinuedMode) { c->scanMode = bScanMode; c->continuedMode = bContinuedMode; return 0; }

void SetShowHandles(Camera *c, void *pIntensity, void *pDepth, void *pRaw, void *pVTK3d, void *pChart)
{
    c->hIntensity = pIntensity; c->hDepth = pDepth; c->hRaw = pRaw; c->h3d = pVTK3d; c->hChart = pChart;
}

void SetVTK3dFunc(Camera *c, VTK3D_FUNC func) { c->vtk = func; c->hasVtk = 1; }
void SetPilot2dFunc(Camera *c, PILOT2D_FUNC func) { c->pilot = func; c->hasPilot = 1; }

void SetTransformParameter(Camera *c, float fAngle, int xOffset, int yOffset, int hMirror, int vMirror, int KeepImageSize)
{
    c->angle = fAngle; c->xOffset = xOffset; c->yOffset = yOffset;
    c->hMirror = hMirror; c->vMirror = vMirror; c->keep = KeepImageSize;
    debug(c, "transform parameters set");
}

/* Calls a table entry that was filled, for a viewer handle that is not zero. */
#define CALL(f, h, ...) do { if (f && h) f(h, ##__VA_ARGS__); } while (0)

static void zRange(Camera *c, float *mn, float *mx)
{
    *mn = INFINITY; *mx = -INFINITY;
    for (int i = 0; i < c->nPoints; i++) {
        float z = c->points[i].z;
        if (z < *mn) *mn = z;
        if (z > *mx) *mx = z;
    }
}

/* Indexes the current scan block, gathers its points, and hands it to the viewers. */
static int takeScan(Camera *c, uint8_t *block)
{
    LB3dFileHeadInfo *head = (LB3dFileHeadInfo *)block;
    size_t off = sizeof *head, end = sizeof *head + head->nDataSize;
    freeScan(c);
    c->scan = block;
    c->lines = malloc(sizeof(LBLineHeadInfo *) * (head->nLineCount + 1));
    for (uint32_t i = 0; i < head->nLineCount; i++) {
        LBLineHeadInfo *l = (LBLineHeadInfo *)(block + off);
        if (off + sizeof *l > end || off + sizeof *l + l->nPointCount * sizeof(LBPointZA) > end) { freeScan(c); return -1; }
        c->lines[c->nLines++] = l;
        off += sizeof *l + l->nPointCount * sizeof(LBPointZA);
        c->nPoints += l->nPointCount;
        if ((int)l->nPointCount > c->width) c->width = l->nPointCount;
    }
    c->points = calloc(c->nPoints + 1, sizeof(LBPointZA));
    c->intensity = calloc((size_t)c->width * c->nLines + 1, 1);
    c->depth = calloc((size_t)c->width * c->nLines + 1, sizeof(float));
    for (int i = 0, k = 0; i < c->nLines; i++)
        for (uint32_t j = 0; j < c->lines[i]->nPointCount; j++, k++) {
            LBPointZA p = ((LBPointZA *)(c->lines[i] + 1))[j];
            c->points[k] = p;
            c->intensity[i * c->width + j] = p.alpha;
            c->depth[i * c->width + j] = p.z;
        }

    if (c->hasVtk && c->nLines) {
        double mn[3], mx[3];
        VTK3D_FUNC *f = &c->vtk;
        CALL(f->ClearPCLPoints, c->h3d);
        for (int i = 0; i < c->nLines; i++)
            CALL(f->AddZAPoints, c->h3d, (LBPointZA *)(c->lines[i] + 1), c->lines[i]->nPointCount, c->lines[i]->fPitchX, c->lines[i]->fPitchY, 1);
        if (c->h3d && f->GetPointCloudBound && f->GetPointCloudBound(c->h3d, mn, mx) == 0)
            CALL(f->SetLookUpTableRange, c->h3d, mn[2], mx[2]);
        CALL(f->UpdatePCLPointColors, c->h3d, "z");
        CALL(f->ShowLookUpTable, c->h3d, 0.9, 0, 0.08, 0.35);
        CALL(f->ShowCubeAxes, c->h3d, 1);
        CALL(f->RenderPCLWindow, c->h3d, 0, 0);
    }
    if (c->hasPilot && c->nLines) {
        PILOT2D_FUNC *f = &c->pilot;
        LBLineHeadInfo *last = c->lines[c->nLines - 1];
        float mn, mx, h = values(c)[I_HEIGHT];
        zRange(c, &mn, &mx);
        CALL(f->SetImageSize, c->hIntensity, c->width, c->nLines);
        CALL(f->ClearAllPoints, c->hIntensity);
        CALL(f->AddIntensityData, c->hIntensity, c->points, c->nPoints);
        CALL(f->RefreshPilot2D, c->hIntensity);
        CALL(f->SetImageSize, c->hDepth, c->width, c->nLines);
        CALL(f->ClearAllPoints, c->hDepth);
        CALL(f->AddDepthData, c->hDepth, c->points, c->nPoints, (int16_t)floorf(mn), (int16_t)ceilf(mx));
        CALL(f->RefreshPilot2D, c->hDepth);
        CALL(f->AddBarycentreDataZA, c->hRaw, (LBPointZA *)(last + 1), last->nPointCount, 0, h, h / 2);
    }
    return 0;
}

int StartAcquisition(Camera *c, int motor_direction, int move_steps, double move_speed)
{
    double *v = values(c);
    size_t lineSize = sizeof(LBLineHeadInfo) + POINTS * sizeof(LBPointZA);
    uint8_t *block;
    if (!c->connected || move_steps < 0) return -1;
    debug(c, "acquisition started");
    if (c->startMotor) c->startMotor(motor_direction, move_steps, move_speed);
    block = calloc(1, sizeof(LB3dFileHeadInfo) + lineSize * move_steps);
    *(LB3dFileHeadInfo *)block = (LB3dFileHeadInfo){ (uint32_t)(lineSize * move_steps), (uint32_t)move_steps, 1, 0 };
    for (int i = 0; i < move_steps; i++) {
        LBLineHeadInfo *l = (LBLineHeadInfo *)(block + sizeof(LB3dFileHeadInfo) + lineSize * i);
        LBPointZA *p = (LBPointZA *)(l + 1);
        float pitchX = (float)(v[I_WIDTH] / (POINTS - 1));
        *l = (LBLineHeadInfo){ i, motor_direction == 1 ? move_steps - 1 - i : i, POINTS, POINTS * sizeof(LBPointZA),
                               pitchX, pitchX, (float)move_speed, (float)move_speed };
        for (int j = 0; j < POINTS; j++) {
            int bar = j >= POINTS / 3 && j < 2 * POINTS / 3;
            p[j] = (LBPointZA){ bar ? (float)(v[I_HEIGHT] / 2) : 0, 0, 0, 0, bar ? 200 : 100 };
        }
    }
    if (c->stopMotor) c->stopMotor();
    takeScan(c, block);
    if (c->za) c->za(c->zaInstance, c->points, c->nPoints);
    if (c->completed) c->completed(c->completedInstance, 1);
    return 0;
}

int StopAcquisition(Camera *c)
{
    if (!c->connected) return -1;
    debug(c, "acquisition stopped");
    return 0;
}

uint8_t *GetIntensityData(Camera *c, int *nWidth, int *nHeight)
{
    *nWidth = c->width; *nHeight = c->nLines;
    return c->intensity;
}

float *GetDepthData(Camera *c, int *nWidth, int *nHeight, float *fMinValue, float *fMaxValue)
{
    float mn, mx;
    zRange(c, &mn, &mx);
    if (fMinValue) *fMinValue = mn;
    if (fMaxValue) *fMaxValue = mx;
    *nWidth = c->width; *nHeight = c->nLines;
    return c->depth;
}

/* A circle or annulus (x, y, r, inner radius) or a polygon (pts, n) that a depth region is cut to. */
typedef struct { int x, y, r; float inner; const int *pts; int n; } Shape;

/* Copies the depth data inside [left, right) x [top, bottom), clipped to the data, with NaN where
   inside() says no. */
static float *region(Camera *c, int left, int top, int right, int bottom, int *nWidth, int *nHeight,
                     int (*inside)(const Shape *s, int x, int y), const Shape *shape)
{
    if (left < 0) left = 0;
    if (top < 0) top = 0;
    if (right > c->width) right = c->width;
    if (bottom > c->nLines) bottom = c->nLines;
    *nWidth = right > left ? right - left : 0;
    *nHeight = bottom > top ? bottom - top : 0;
    if (!*nWidth || !*nHeight) return NULL;
    free(c->region);
    c->region = malloc(sizeof(float) * *nWidth * *nHeight);
    for (int y = 0; y < *nHeight; y++)
        for (int x = 0; x < *nWidth; x++)
            c->region[y * *nWidth + x] = !inside || inside(shape, left + x, top + y) ? c->depth[(top + y) * c->width + left + x] : NAN;
    return c->region;
}

float *GetDepthDataInRectangle(Camera *c, int nLeft, int nTop, int *nWidth, int *nHeight)
{
    return region(c, nLeft, nTop, nLeft + *nWidth, nTop + *nHeight, nWidth, nHeight, NULL, NULL);
}

static int inRing(const Shape *s, int x, int y)
{
    double d2 = (double)(x - s->x) * (x - s->x) + (double)(y - s->y) * (y - s->y);
    return d2 <= (double)s->r * s->r && d2 >= (double)s->inner * s->inner;
}

float *GetDepthDataInAnnulus(Camera *c, int *nWidth, int *nHeight, int nXPos, int nYPos, int nRadius, float fRadiusRatio)
{
    Shape s = { nXPos, nYPos, nRadius, nRadius * fRadiusRatio, NULL, 0 };
    return region(c, nXPos - nRadius, nYPos - nRadius, nXPos + nRadius + 1, nYPos + nRadius + 1, nWidth, nHeight, inRing, &s);
}

float *GetDepthDataInCircle(Camera *c, int *nWidth, int *nHeight, int nXPos, int nYPos, int nRadius)
{
    return GetDepthDataInAnnulus(c, nWidth, nHeight, nXPos, nYPos, nRadius, 0);
}

static int inPolygon(const Shape *s, int x, int y)
{
    const int *p = s->pts;
    int in = 0;
    for (int i = 0, j = s->n - 1; i < s->n; j = i++)
        if ((p[2 * i + 1] > y) != (p[2 * j + 1] > y) &&
            x < (double)(p[2 * j] - p[2 * i]) * (y - p[2 * i + 1]) / (p[2 * j + 1] - p[2 * i + 1]) + p[2 * i])
            in = !in;
    return in;
}

float *GetDepthDataInPolygon(Camera *c, int *nWidth, int *nHeight, const int *points, int nCount)
{
    Shape s = { 0, 0, 0, 0, points, nCount };
    int l = 0, t = 0, r = -1, b = -1;
    for (int i = 0; i < nCount; i++) {
        int x = points[2 * i], y = points[2 * i + 1];
        if (!i || x < l) l = x;
        if (!i || y < t) t = y;
        if (!i || x > r) r = x;
        if (!i || y > b) b = y;
    }
    return region(c, l, t, r + 1, b + 1, nWidth, nHeight, inPolygon, &s);
}

static int ascending(const void *a, const void *b)
{
    float x = *(const float *)a, y = *(const float *)b;
    return (x > y) - (x < y);
}

int InsertionSort(Camera *c, float *pData, int nWidth, int nHeight)
{
    (void)c;
    qsort(pData, (size_t)nWidth * nHeight, sizeof(float), ascending);
    return 0;
}

int GetEncoderValueRange(Camera *c, int nBeginLine, int nEndLine, uint32_t *nBeginValue, uint32_t *nEndValue)
{
    if (nBeginLine < 0 || nEndLine < 0 || nBeginLine >= c->nLines || nEndLine >= c->nLines) return -1;
    *nBeginValue = c->lines[nBeginLine]->nCoderValue;
    *nEndValue = c->lines[nEndLine]->nCoderValue;
    return 0;
}

LBLineHeadInfo *GetLineDataByIndex(Camera *c, uint32_t nIndex)
{
    return nIndex < (uint32_t)c->nLines ? c->lines[nIndex] : NULL;
}

LBLineHeadInfo *GetLineDataByEncoder(Camera *c, uint32_t nEncoderValue)
{
    for (int i = 0; i < c->nLines; i++)
        if (c->lines[i]->nCoderValue == nEncoderValue) return c->lines[i];
    return NULL;
}

/* The last line's sensor image: one lit pixel a column, at the row of its z within the ROI height. */
int GetRawImage(Camera *c, uint8_t **image, int *w, int *h)
{
    LBLineHeadInfo *last;
    double height = values(c)[I_HEIGHT];
    if (!c->nLines) return -1;
    last = c->lines[c->nLines - 1];
    free(c->raw);
    c->raw = calloc(POINTS * RAW_ROWS, 1);
    for (uint32_t j = 0; j < last->nPointCount && j < POINTS; j++) {
        double z = ((LBPointZA *)(last + 1))[j].z;
        long row = lround(z / height * (RAW_ROWS - 1));
        if (row >= 0 && row < RAW_ROWS) c->raw[row * POINTS + j] = 255;
    }
    *image = c->raw; *w = POINTS; *h = RAW_ROWS;
    return 0;
}

int SaveDataToFile(Camera *c, const char *szFileName)
{
    FILE *f;
    if (!c->scan || !(f = fopen(szFileName, "wb"))) return -1;
    fwrite(c->scan, 1, sizeof(LB3dFileHeadInfo) + ((LB3dFileHeadInfo *)c->scan)->nDataSize, f);
    fclose(f);
    return 0;
}

int LoadDataFromFile(Camera *c, const char *szFileName)
{
    FILE *f = fopen(szFileName, "rb");
    LB3dFileHeadInfo head;
    uint8_t *block;
    int ok;
    if (!f) return -1;
    ok = fread(&head, sizeof head, 1, f) == 1;
    block = malloc(sizeof head + (ok ? head.nDataSize : 0));
    ok = ok && fread(block + sizeof head, 1, head.nDataSize, f) == head.nDataSize;
    fclose(f);
    if (!ok) { free(block); return -1; }
    memcpy(block, &head, sizeof head);
    return takeScan(c, block);
}

/* Parameters, kept per group. */
int GetParameterNameCount(Camera *c) { (void)c; return NPARAMS; }

int GetParameterName(Camera *c, int param_index, char *paramName)
{
    (void)c;
    if (param_index < 0 || param_index >= NPARAMS) return -1;
    strcpy(paramName, params[param_index].name);
    return 0;
}

int GetProfilerParameter(Camera *c, int nNameId, int *intValue, double *floatValue, int *enumValue)
{
    if (nNameId < 0 || nNameId >= NPARAMS) return -1;
    double v = values(c)[nNameId];
    if (params[nNameId].type == P_INT) *intValue = (int)v;
    else if (params[nNameId].type == P_ENUM) *enumValue = (int)v;
    else if (floatValue) *floatValue = v;
    return 0;
}

int SetProfilerParameter(Camera *c, int nNameId, int intValue, double floatValue, int enumValue)
{
    if (nNameId < 0 || nNameId >= NPARAMS) return -1;
    values(c)[nNameId] = params[nNameId].type == P_INT ? intValue : params[nNameId].type == P_ENUM ? enumValue : floatValue;
    return 0;
}

int ResetAllParametersToDefault(Camera *c)
{
    for (int i = 0; i < NPARAMS; i++) values(c)[i] = params[i].def;
    return 0;
}

int SaveAllParametersToDevice(Camera *c)
{
    if (!c->connected) return -1;
    debug(c, "parameters saved to device");
    return 0;
}

int SaveParameters(Camera *c, const char *szJSONFileName)
{
    FILE *f = fopen(szJSONFileName, "w");
    if (!f) return -1;
    for (int i = 0; i < NPARAMS; i++)
        fprintf(f, "%s\"%s\": %.17g", i ? ",\n  " : "{\n  ", params[i].name, values(c)[i]);
    fprintf(f, "\n}\n");
    fclose(f);
    return 0;
}

int LoadParameters(Camera *c, const char *szJSONFileName)
{
    FILE *f = fopen(szJSONFileName, "r");
    char text[4096], key[80];
    size_t n;
    if (!f) return -1;
    n = fread(text, 1, sizeof text - 1, f);
    fclose(f);
    text[n] = 0;
    for (int i = 0; i < NPARAMS; i++) {
        char *at;
        snprintf(key, sizeof key, "\"%s\"", params[i].name);
        if ((at = strstr(text, key)) && (at = strchr(at + strlen(key), ':')))
            values(c)[i] = strtod(at + 1, NULL);
    }
    return 0;
}

static int findGroup(Camera *c, const char *name)
{
    for (int i = 0; i < c->nGroups; i++)
        if (!strcmp(c->groups[i].name, name)) return i;
    return -1;
}

int GetParameterGroupCount(Camera *c) { return c->nGroups; }

int GetParameterGroupName(Camera *c, int group_index, char *groupName)
{
    if (group_index < 0 || group_index >= c->nGroups) return -1;
    strcpy(groupName, c->groups[group_index].name);
    return 0;
}

int GetCurrentParameterGroup(Camera *c, char *groupName) { return GetParameterGroupName(c, c->current, groupName); }

int SelectParameterGroup(Camera *c, const char *groupName)
{
    int i = findGroup(c, groupName);
    if (i < 0) return -1;
    c->current = i;
    return 0;
}

int AddParameterGroup(Camera *c, const char *groupName)
{
    Group *g;
    if (findGroup(c, groupName) >= 0 || c->nGroups == MAX_GROUPS) return -1;
    g = &c->groups[c->nGroups++];
    snprintf(g->name, sizeof g->name, "%s", groupName);
    memcpy(g->v, values(c), sizeof g->v);
    return 0;
}

int DeleteParameterGroup(Camera *c, const char *groupName)
{
    int i = findGroup(c, groupName);
    if (i < 0 || c->nGroups == 1) return -1;
    memmove(&c->groups[i], &c->groups[i + 1], sizeof(Group) * (c->nGroups - i - 1));
    c->nGroups--;
    if (c->current > i || c->current == c->nGroups) c->current--;
    return 0;
}

int RenameParameterGroup(Camera *c, const char *newName)
{
    snprintf(c->groups[c->current].name, sizeof c->groups[0].name, "%s", newName);
    return 0;
}

int SetOutputGPIO(Camera *c, int LineIndex, int Level)
{
    char msg[64];
    if (!c->connected || LineIndex < 0 || LineIndex > 7) return -1;
    snprintf(msg, sizeof msg, "GPIO line %d set to %d", LineIndex, Level);
    debug(c, msg);
    return 0;
}
