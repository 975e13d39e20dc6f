/* Stand-in for the native calibration library SysCalibration.dll. One instance with eight sensors:
   what is set comes back, ZA data is converted to XZ and XYZ, lines and planes are fitted by least
   squares, and the measures and maps are computed from the stored data by simple rules. It is no
   real calibration. */
#include <math.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

#define SENSORS 8
#define MAX_POINTS 4096
#define HOLES 16

typedef struct { float XMinFOV, xMaxFOV, minMRange, maxMRange, stdDistance, stdFOV, xStart, zStart; } SENSOR_INFO;
typedef struct { float xOrigin, yOrigin, xOffset, xFOV, xStart; } ACTIVE_AREA_INFO;
typedef struct { float x, y, z, xAngle, yAngle, zAngle; } TRANS_INFO;
typedef TRANS_INFO OFFSET_INFO;
typedef struct { int32_t IsReverse, IsOpposite; float fStdDistance, fXCenter, x, y, z, xAngle, yAngle, zAngle; } SENSOR_POSITION;
typedef struct { float Height, Width, HoleDiameter, HoleDistance, LocationHoleX1, LocationHoleY1, LocationHoleX2, LocationHoleY2; } PARAM_BOARD;
typedef struct { float fWidth, fHeight, fDepth, fMarginX, fMarginRangeX, fMarginY, fMarginRangeY; int32_t nPartitionX, nPartitionY; } TARGET_INFO;
typedef struct { float Height, Width; int32_t HoleCount; float HoleDiameter, HoleDistance; int32_t DOF; } PARAM_BAR;
typedef struct { float x, z; } PARAM_CORNER;
typedef struct { int32_t nCorners; PARAM_CORNER *pCornerInfo; } PARAM_POLYGON;
typedef struct { float left, top, right, bottom; } LB_ROI;
typedef struct __attribute__((packed)) { float x, z; } LBPointXZ;
typedef struct __attribute__((packed)) { float x, y, z; } LBPointXYZ;
typedef struct __attribute__((packed)) { float z; uint8_t r1, r2, r3, alpha; } LBPointZA;
typedef struct __attribute__((packed)) { uint8_t b, g, r, alpha; } LBPointBGRA;
typedef struct __attribute__((packed)) {
    uint32_t nLineIndex, nCoderValue, nPointCount, nDataSize;
    float fPitchX, fUnitX, fPitchY, fUnitY;
} LBLineHeadInfo;
typedef struct __attribute__((packed)) { uint32_t nDataSize, nLineCount, bUseCoder, nReserve; } LB3dFileHeadInfo;
typedef struct { uint32_t nPointCount; LBPointXZ data[MAX_POINTS]; } LBLineDataXZ;
typedef struct { uint32_t nPointCount; LBPointXYZ data[MAX_POINTS]; } LBLineDataXYZ;
typedef struct { int nCount; LBLineDataXYZ LineData; } LBCalibrationData;
typedef struct { int32_t nPointCount; LBPointXYZ *points; } LBPointCloudDataXYZ;
typedef struct { int32_t nHeight, nWidth; LBPointBGRA *pMap; } LBColorMap;

typedef struct { LBPointCloudDataXYZ head; int cap; } Cloud;

typedef struct {
    SENSOR_INFO info; ACTIVE_AREA_INFO area; TRANS_INFO trans; SENSOR_POSITION pos; OFFSET_INFO offset;
    float xRate, yRate, ratio;
    LB_ROI hole[HOLES], flatRoi, lineRoi, testRoi;
    LBLineDataXZ line;
    uint8_t *cloud; /* scan block: LB3dFileHeadInfo, then ZA line blocks */
    int useEncoder, countingMode, calibrated;
    Cloud xyz, flat;
    double a, b, c; /* plane z = a x + b y + c */
    double circles[HOLES][3]; int nCircles;
    LBColorMap maps[3];
} Sensor;

static struct {
    int nSensors, cur;
    PARAM_BOARD board; TARGET_INFO target;
    Sensor s[SENSORS];
    LBLineDataXZ inlierXZ;
    LBPointCloudDataXYZ *inlierXYZ, *source;
} inst;

/* The sensor that a call names; it stays the current one for the calls that name none. */
#define SENSOR(i, fail) Sensor *s = sensor(i); if (!s) return fail
static Sensor *sensor(int i)
{
    if (i < 0 || i >= SENSORS) return NULL;
    inst.cur = i;
    return &inst.s[i];
}

void *CreateSysCalibrationEntry(void) { return &inst; }

void DestroySysCalibrationEntry(void)
{
    for (int i = 0; i < SENSORS; i++) {
        free(inst.s[i].cloud); free(inst.s[i].xyz.head.points); free(inst.s[i].flat.head.points);
        for (int m = 0; m < 3; m++) free(inst.s[i].maps[m].pMap);
    }
    memset(&inst, 0, sizeof inst);
}

void SetSensorInfo(void *h, int i, SENSOR_INFO v) { SENSOR(i, ); s->info = v; }
void GetSensorInfo(void *h, int i, SENSOR_INFO *v) { SENSOR(i, ); *v = s->info; }
void SetActiveAreaInfo(void *h, int i, ACTIVE_AREA_INFO v) { SENSOR(i, ); s->area = v; }
void GetActiveAreaInfo(void *h, int i, ACTIVE_AREA_INFO *v) { SENSOR(i, ); *v = s->area; }
void SetTransInfo(void *h, int i, TRANS_INFO v) { SENSOR(i, ); s->trans = v; }
void GetTransInfo(void *h, int i, TRANS_INFO *v) { SENSOR(i, ); *v = s->trans; }
void GetTransInfoPtr(void *h, int i, TRANS_INFO *v) { GetTransInfo(h, i, v); }
void SetSensorPosition(void *h, int i, SENSOR_POSITION v) { SENSOR(i, ); s->pos = v; }
void GetSensorPosition(void *h, int i, SENSOR_POSITION *v) { SENSOR(i, ); *v = s->pos; }
int SetOffsetInfo(void *h, int i, OFFSET_INFO v) { SENSOR(i, -1); s->offset = v; return 0; }
void SetRate(void *h, int i, float xRate, float yRate) { SENSOR(i, ); s->xRate = xRate; s->yRate = yRate; }
void SetHoleROI(void *h, int i, int n, LB_ROI r, int isFloat) { SENSOR(i, ); if (n >= 0 && n < HOLES) s->hole[n] = r; }
void SetFlatROI(void *h, int i, LB_ROI r, int isFloat) { SENSOR(i, ); s->flatRoi = r; }
void SetLineROI(void *h, int i, LB_ROI r, int isFloat) { SENSOR(i, ); s->lineRoi = r; }
void SetTestROI(void *h, int i, LB_ROI r, int isFloat) { SENSOR(i, ); s->testRoi = r; }
void RemovePointsRatio(void *h, int i, float fRatio) { SENSOR(i, ); s->ratio = fRatio; }
void SetSysSensors(void *h, int nCount) { inst.nSensors = nCount; }
void SetBoardParameter(void *h, PARAM_BOARD v) { inst.board = v; }
void SetTargetParameter(void *h, TARGET_INFO v) { inst.target = v; }
void CalibratePointCloud(void *h, int i) { SENSOR(i, ); s->calibrated = 1; }
void SystemCalibration(void *h) { }
void EdgeDetection(void *h, int i) { }

void CalcTransInfo(void *h, int nTotal)
{
    for (int i = 0; i < nTotal && i < SENSORS; i++) {
        SENSOR_POSITION *p = &inst.s[i].pos;
        inst.s[i].trans = (TRANS_INFO){ p->x, p->y, p->z, p->xAngle, p->yAngle, p->zAngle };
    }
}

/* ---- data ---- */

static const LBPointZA *zaPoints(const LBLineHeadInfo *l) { return (const LBPointZA *)(l + 1); }
static size_t zaSize(const LBLineHeadInfo *l) { return sizeof *l + l->nPointCount * sizeof(LBPointZA); }

void AddLineData(void *h, int i, const LBLineHeadInfo *l)
{
    SENSOR(i, );
    int n = l->nPointCount, keep = s->ratio > 1 ? (int)(n / s->ratio) : n;
    for (int j = (n - keep) / 2; j < (n - keep) / 2 + keep && s->line.nPointCount < MAX_POINTS; j++)
        s->line.data[s->line.nPointCount++] = (LBPointXZ){ j * l->fPitchX, zaPoints(l)[j].z };
}

void SetLineDataArray(void *h, int i, const LB3dFileHeadInfo *block)
{
    const uint8_t *p = (const uint8_t *)(block + 1);
    SENSOR(i, );
    s->line.nPointCount = 0;
    for (uint32_t k = 0; k < block->nLineCount; k++, p += zaSize((const LBLineHeadInfo *)p))
        AddLineData(h, i, (const LBLineHeadInfo *)p);
}

void AddLineDataArray(void *h, int i, const LB3dFileHeadInfo *block, int bUseEncoder, int nCountingMode)
{
    SENSOR(i, );
    LB3dFileHeadInfo *head;
    size_t had = s->cloud ? ((LB3dFileHeadInfo *)s->cloud)->nDataSize : 0;
    s->cloud = realloc(s->cloud, sizeof *head + had + block->nDataSize);
    head = (LB3dFileHeadInfo *)s->cloud;
    if (!had) *head = (LB3dFileHeadInfo){ 0, 0, (uint32_t)bUseEncoder, 0 };
    memcpy(s->cloud + sizeof *head + had, block + 1, block->nDataSize);
    head->nDataSize += block->nDataSize;
    head->nLineCount += block->nLineCount;
    s->useEncoder = bUseEncoder; s->countingMode = nCountingMode;
}

void ClearData(void *h, int i)
{
    SENSOR(i, );
    free(s->cloud);
    s->cloud = NULL;
    s->line.nPointCount = 0;
    s->xyz.head.nPointCount = s->flat.head.nPointCount = 0;
    s->nCircles = 0;
}

LBLineDataXZ *GetLineData(void *h, int i) { SENSOR(i, NULL); return &s->line; }
uint8_t *GetCloudData(void *h, int i) { SENSOR(i, NULL); return s->cloud; }

/* x = index × fPitchX; y = encoder × yRate (negated for counting mode 1) or line index × fPitchY. */
static int toXYZ(const Sensor *s, const LBLineHeadInfo *l, int useEncoder, int mode, int down, LBPointXYZ *out)
{
    int n = 0;
    float y = useEncoder ? (mode == 1 ? -1.f : 1.f) * l->nCoderValue * s->yRate : l->nLineIndex * l->fPitchY;
    for (uint32_t j = 0; j < l->nPointCount; j++)
        if (down <= 1 || j % down == 0)
            out[n++] = (LBPointXYZ){ j * l->fPitchX, y, zaPoints(l)[j].z };
    return n;
}

void ConvertZA2XYZ(void *h, const LBLineHeadInfo *in, LBLineDataXYZ *out, int bUseEncoder, int nCountingMode, int nDownSample)
{
    LBPointXYZ *p = malloc(sizeof *p * (in->nPointCount + 1));
    int n = toXYZ(&inst.s[inst.cur], in, bUseEncoder, nCountingMode, nDownSample, p);
    out->nPointCount = n < MAX_POINTS ? n : MAX_POINTS;
    memcpy(out->data, p, sizeof *p * out->nPointCount);
    free(p);
}

int CvtZA2XYZ(void *h, const LBLineHeadInfo *in, float *x, float *y, float *z, int bUseEncoder, int nCountingMode, int nDownSample)
{
    LBPointXYZ *p = malloc(sizeof *p * (in->nPointCount + 1));
    int n = toXYZ(&inst.s[inst.cur], in, bUseEncoder, nCountingMode, nDownSample, p);
    for (int j = 0; j < n; j++) { x[j] = p[j].x; y[j] = p[j].y; z[j] = p[j].z; }
    free(p);
    return n;
}

static void put(Cloud *c, LBPointXYZ p)
{
    if (c->head.nPointCount == c->cap) {
        c->cap = c->cap ? 2 * c->cap : 4096;
        c->head.points = realloc(c->head.points, sizeof p * c->cap);
    }
    c->head.points[c->head.nPointCount++] = p;
}

/* The sensor's cloud as XYZ, moved by TransInfo and OffsetInfo once CalibratePointCloud was called. */
static Cloud *cloudXYZ(Sensor *s, int down)
{
    LB3dFileHeadInfo *head = (LB3dFileHeadInfo *)s->cloud;
    const uint8_t *p = s->cloud + sizeof *head;
    LBPointXYZ *line = malloc(sizeof *line * (MAX_POINTS + 1));
    s->xyz.head.nPointCount = 0;
    for (uint32_t k = 0; head && k < head->nLineCount; k++, p += zaSize((const LBLineHeadInfo *)p)) {
        const LBLineHeadInfo *l = (const LBLineHeadInfo *)p;
        int n = l->nPointCount <= MAX_POINTS ? toXYZ(s, l, s->useEncoder, s->countingMode, down, line) : 0;
        for (int j = 0; j < n; j++) {
            if (s->calibrated) {
                line[j].x += s->trans.x + s->offset.x;
                line[j].y += s->trans.y + s->offset.y;
                line[j].z += s->trans.z + s->offset.z;
            }
            put(&s->xyz, line[j]);
        }
    }
    free(line);
    inst.source = &s->xyz.head;
    return &s->xyz;
}

LBPointCloudDataXYZ *GetCloudDataXYZ(void *h, int i, int nDownsample)
{
    SENSOR(i, NULL);
    return &cloudXYZ(s, nDownsample)->head;
}

static int inX(const LB_ROI *r, float x) { return r->left >= r->right || (x >= r->left && x <= r->right); }

LBPointCloudDataXYZ *GetFlatDataXYZ(void *h, int i, int nDownsample, float fThreshold)
{
    SENSOR(i, NULL);
    Cloud *c = cloudXYZ(s, nDownsample);
    s->flat.head.nPointCount = 0;
    for (int j = 0; j < c->head.nPointCount; j++)
        if (inX(&s->testRoi, c->head.points[j].x) && c->head.points[j].z <= fThreshold)
            put(&s->flat, c->head.points[j]);
    return &s->flat.head;
}

LBPointCloudDataXYZ *GetSourceDataXYZ(void *h) { return inst.source; }
LBPointCloudDataXYZ *GetInlierDataXYZ(void *h) { return inst.inlierXYZ; }
LBLineDataXZ *GetInlierDataXZ(void *h) { return &inst.inlierXZ; }

/* ---- fits ---- */

static int inRoi(const LB_ROI *r, LBPointXZ p)
{
    return r->left >= r->right || (p.x >= r->left && p.x <= r->right &&
        p.z >= fminf(r->top, r->bottom) && p.z <= fmaxf(r->top, r->bottom));
}

/* Least squares z = k·x + b over the sensor's line points inside its line ROI; NaN with fewer than
   two distinct x. The points used become the inlier XZ data. */
static void fitLine(Sensor *s, double *k, double *b)
{
    double n = 0, sx = 0, sz = 0, sxx = 0, sxz = 0, d;
    inst.inlierXZ.nPointCount = 0;
    for (uint32_t j = 0; j < s->line.nPointCount; j++) {
        LBPointXZ p = s->line.data[j];
        if (isnan(p.z) || !inRoi(&s->lineRoi, p)) continue;
        inst.inlierXZ.data[inst.inlierXZ.nPointCount++] = p;
        n++; sx += p.x; sz += p.z; sxx += (double)p.x * p.x; sxz += (double)p.x * p.z;
    }
    d = n * sxx - sx * sx;
    *k = n >= 2 && d != 0 ? (n * sxz - sx * sz) / d : NAN;
    *b = n >= 2 && d != 0 ? (sz - *k * sx) / n : NAN;
}

void GetLineParameter(void *h, double *k, double *b) { fitLine(&inst.s[inst.cur], k, b); }
void GetLineParam(void *h, double *k, double *b) { fitLine(&inst.s[inst.cur], k, b); }

/* The fitted line as x·cos θ + z·sin θ = ρ, with ρ ≥ 0. */
void GetLineModel(void *h, double *cos_theta, double *sin_theta, double *rho)
{
    double k, b, n;
    fitLine(&inst.s[inst.cur], &k, &b);
    n = sqrt(k * k + 1) * (b < 0 ? -1 : 1);
    *cos_theta = -k / n; *sin_theta = 1 / n; *rho = b / n;
}

float CalcIntercept(void *h, int i, float *theta)
{
    double k, b;
    SENSOR(i, NAN);
    fitLine(s, &k, &b);
    *theta = (float)(atan(k) * 180 / M_PI);
    return (float)b;
}

/* The lowest and highest z of an XZ line (infinite bounds when it is empty). */
static void zSpan(const LBLineDataXZ *l, double *mn, double *mx)
{
    *mn = INFINITY; *mx = -INFINITY;
    for (uint32_t j = 0; j < l->nPointCount; j++) {
        *mn = fmin(*mn, l->data[j].z);
        *mx = fmax(*mx, l->data[j].z);
    }
}

float MeasureDistance(void *h)
{
    Sensor *s = &inst.s[inst.cur];
    double mn, mx;
    zSpan(&s->line, &mn, &mx);
    return s->line.nPointCount ? (float)(mx - mn) : 0;
}

float MeasureMaxDistance(void *h)
{
    Sensor *s = &inst.s[inst.cur];
    double k, b, mx = 0;
    fitLine(s, &k, &b);
    for (uint32_t j = 0; j < s->line.nPointCount; j++) {
        double d = fabs(k * s->line.data[j].x - s->line.data[j].z + b) / sqrt(k * k + 1);
        if (d > mx) mx = d;
    }
    return (float)mx;
}

void GetLineParamInfo(void *h, char *szParamInfo)
{
    Sensor *s = &inst.s[inst.cur];
    double k, b, mn, mx, dmn, dmx;
    fitLine(s, &k, &b);
    zSpan(&inst.inlierXZ, &mn, &mx);
    zSpan(&s->line, &dmn, &dmx);
    /* minZ maxZ region(4) dataMinZ dataMaxZ modelCoig maxModelAngle minModelAngle centerAngle
       maxCenterAngle minCenterAngle maxAngle minAngle distance maxDistance angle1 angle2 surface */
    sprintf(szParamInfo, "%g\t%g\t%g\t%g\t%g\t%g\t%g\t%g\t0\t0\t0\t%g\t0\t0\t0\t0\t%g\t%g\t0\t0\t0",
            mn, mx, s->lineRoi.left, s->lineRoi.top, s->lineRoi.right, s->lineRoi.bottom, dmn, dmx,
            atan(k) * 180 / M_PI, MeasureDistance(h), MeasureMaxDistance(h));
}

void GetLineROI(void *h, int i, LB_ROI *r)
{
    SENSOR(i, );
    for (uint32_t j = 0; j < s->line.nPointCount; j++) {
        LBPointXZ p = s->line.data[j];
        if (!j || p.x < r->left) r->left = p.x;
        if (!j || p.x > r->right) r->right = p.x;
        if (!j || p.z > r->top) r->top = p.z;
        if (!j || p.z < r->bottom) r->bottom = p.z;
    }
}

/* Least squares z = a·x + b·y + c over the flat data; 0 with fewer than three points. */
static int fitPlane(Sensor *s)
{
    double m[3][4] = { { 0 } }, det;
    LBPointCloudDataXYZ *f = &s->flat.head;
    for (int j = 0; j < f->nPointCount; j++) {
        double v[4] = { f->points[j].x, f->points[j].y, 1, f->points[j].z };
        for (int r = 0; r < 3; r++)
            for (int c = 0; c < 4; c++) m[r][c] += v[r] * v[c];
    }
#define DET(c0, c1, c2) (m[0][c0] * (m[1][c1] * m[2][c2] - m[1][c2] * m[2][c1]) - m[0][c1] * (m[1][c0] * m[2][c2] - m[1][c2] * m[2][c0]) + m[0][c2] * (m[1][c0] * m[2][c1] - m[1][c1] * m[2][c0]))
    det = DET(0, 1, 2);
    if (f->nPointCount < 3 || fabs(det) < 1e-12) return 0;
    s->a = DET(3, 1, 2) / det; s->b = DET(0, 3, 2) / det; s->c = DET(0, 1, 3) / det;
    inst.inlierXYZ = f;
    return 1;
}

int AlignmentMovingFlat(void *h, int i) { SENSOR(i, 0); return fitPlane(s); }
int AlignmentFlatSurface(void *h, int i, int nType) { SENSOR(i, 0); return fitPlane(s); }

void GetFlatParameter(void *h, int i, double *A, double *B, double *C, double *D)
{
    SENSOR(i, );
    *A = s->a; *B = s->b; *C = -1; *D = -s->c;
}

float ComputeConcavity(void *h, int i)
{
    SENSOR(i, NAN);
    double deepest = 0;
    if (!fitPlane(s)) return 0;
    for (int j = 0; j < s->flat.head.nPointCount; j++) {
        LBPointXYZ p = s->flat.head.points[j];
        deepest = fmax(deepest, s->a * p.x + s->b * p.y + s->c - p.z);
    }
    return (float)deepest;
}

/* Mean z of the sensor's cloud points inside the ROI's x range. */
static float meanHigh(Sensor *s, const LB_ROI *r)
{
    Cloud *c = cloudXYZ(s, 0);
    double sum = 0; int n = 0;
    for (int j = 0; j < c->head.nPointCount; j++)
        if (inX(r, c->head.points[j].x) && !isnan(c->head.points[j].z)) { sum += c->head.points[j].z; n++; }
    return n ? (float)(sum / n) : NAN;
}

float MeasureFlatHigh(void *h, int i, LB_ROI r) { SENSOR(i, NAN); return meanHigh(s, &r); }
float MeasureTargetHigh(void *h, int i) { SENSOR(i, NAN); return meanHigh(s, &s->testRoi); }
float MeasureRoiHigh(void *h, int i, int n) { SENSOR(i, NAN); return n >= 0 && n < HOLES ? meanHigh(s, &s->hole[n]) : NAN; }

float MeasureLineHigh(void *h, int i)
{
    SENSOR(i, NAN);
    double sum = 0; int n = 0;
    for (uint32_t j = 0; j < s->line.nPointCount; j++)
        if (inX(&s->lineRoi, s->line.data[j].x)) { sum += s->line.data[j].z; n++; }
    return n ? (float)(sum / n) : NAN;
}

static void centre(Sensor *s, double *x, double *y)
{
    *x = *y = 0;
    for (int j = 0; j < s->flat.head.nPointCount; j++) {
        *x += s->flat.head.points[j].x / s->flat.head.nPointCount;
        *y += s->flat.head.points[j].y / s->flat.head.nPointCount;
    }
}

int AlignmentBar(void *h, int i, int nType, PARAM_BAR bar)
{
    SENSOR(i, 0);
    double cx, cy;
    if (!s->flat.head.nPointCount || bar.HoleCount < 1) return 0;
    centre(s, &cx, &cy);
    s->nCircles = bar.HoleCount < HOLES ? bar.HoleCount : HOLES;
    for (int k = 0; k < s->nCircles; k++) {
        s->circles[k][0] = cx + (k - (s->nCircles - 1) / 2.0) * bar.HoleDistance;
        s->circles[k][1] = cy;
        s->circles[k][2] = bar.HoleDiameter / 2;
    }
    return 1;
}

int AlignmentPolygon(void *h, int i, int nType, PARAM_POLYGON poly)
{
    SENSOR(i, 0);
    double x = 0, z = 0, r = 0;
    if (poly.nCorners < 3) return 0;
    for (int k = 0; k < poly.nCorners; k++) { x += poly.pCornerInfo[k].x / poly.nCorners; z += poly.pCornerInfo[k].z / poly.nCorners; }
    for (int k = 0; k < poly.nCorners; k++) r += hypot(poly.pCornerInfo[k].x - x, poly.pCornerInfo[k].z - z) / poly.nCorners;
    s->nCircles = 1;
    s->circles[0][0] = x; s->circles[0][1] = z; s->circles[0][2] = r;
    return 1;
}

void GetCircleParameter(void *h, int i, int n, double *x, double *y, double *r)
{
    SENSOR(i, );
    if (n < 0 || n >= s->nCircles) return;
    *x = s->circles[n][0]; *y = s->circles[n][1]; *r = s->circles[n][2];
}

/* ---- 2D transforms ---- */

/* Rotates n points by deg degrees about (cx, cz), then moves them by dx, dz; drops NaN points when
   removeNan. Returns the count written. */
static int rotateMove(const LBPointXZ *in, LBPointXZ *out, int n, double deg, double cx, double cz, double dx, double dz, int removeNan)
{
    double c = cos(deg * M_PI / 180), s = sin(deg * M_PI / 180);
    int m = 0;
    for (int j = 0; j < n; j++) {
        double x = in[j].x - cx, z = in[j].z - cz;
        if (removeNan && (isnan(x) || isnan(z))) continue;
        out[m++] = (LBPointXZ){ (float)(x * c - z * s + cx + dx), (float)(x * s + z * c + cz + dz) };
    }
    return m;
}

int PointsRotateAndMove2D(void *h, int i, const LBPointXZ *in, LBPointXZ *out, int n, int RemoveNAN)
{
    SENSOR(i, -1);
    return rotateMove(in, out, n, s->trans.yAngle, 0, 0, s->trans.x, s->trans.z, RemoveNAN);
}

int PointsRotateAndTrans2D(void *h, int i, const LBLineDataXZ *in, LBLineDataXZ *out, int RemoveNAN)
{
    int n = PointsRotateAndMove2D(h, i, in->data, out->data, in->nPointCount, RemoveNAN);
    if (n >= 0) out->nPointCount = n;
    return n;
}

int PointsRotationAndTranslation2D(void *h, int i, const LBLineDataXZ *in, LBLineDataXZ *out)
{
    return PointsRotateAndTrans2D(h, i, in, out, 0) >= 0;
}

int PointsTranslationAndRotation2D(void *h, int i, const LBLineDataXZ *in, LBLineDataXZ *out)
{
    SENSOR(i, 0);
    LBPointXZ *moved = malloc(sizeof(LBPointXZ) * (in->nPointCount + 1));
    rotateMove(in->data, moved, in->nPointCount, 0, 0, 0, -s->trans.x, -s->trans.z, 0);
    out->nPointCount = rotateMove(moved, out->data, in->nPointCount, -s->trans.yAngle, 0, 0, 0, 0, 0);
    free(moved);
    return 1;
}

int PointsRotateAroundPt2D(void *h, const LBLineDataXZ *in, LBLineDataXZ *out, LBPointXZ pt, float theta, int IsOpposite)
{
    return out->nPointCount = rotateMove(in->data, out->data, in->nPointCount, IsOpposite ? -theta : theta, pt.x, pt.z, 0, 0, 0);
}

int PointsMove2D(void *h, const LBLineDataXZ *in, LBLineDataXZ *out, float fDeltaX, float fDeltaZ)
{
    return out->nPointCount = rotateMove(in->data, out->data, in->nPointCount, 0, 0, 0, fDeltaX, fDeltaZ, 0);
}

int PointsMerge(void *h, const LBPointXZ *in1, int n1, const LBPointXZ *in2, int n2, LBPointXZ *out, int nSize)
{
    if (n1 < 0 || n2 < 0 || n1 + n2 > nSize) return -1;
    memmove(out, in1, sizeof *out * n1);
    memmove(out + n1, in2, sizeof *out * n2);
    return n1 + n2;
}

/* XYZ points: x, z as PointsRotationAndTranslation2D moves them, y by TransInfo.y. */
int PointsRotationAndTranslation(void *h, int i, LBLineDataXYZ in, LBLineDataXYZ *out)
{
    LBPointXZ xz[MAX_POINTS] = { { 0 } };
    for (uint32_t j = 0; j < in.nPointCount; j++) xz[j] = (LBPointXZ){ in.data[j].x, in.data[j].z };
    if (PointsRotateAndMove2D(h, i, xz, xz, in.nPointCount, 0) < 0) return 0;
    for (uint32_t j = 0; j < in.nPointCount; j++)
        out->data[j] = (LBPointXYZ){ xz[j].x, in.data[j].y + inst.s[i].trans.y, xz[j].z };
    out->nPointCount = in.nPointCount;
    return 1;
}

/* The step of width xRate that point j's x falls in; each point its own step when xRate is 0. */
static double step(const LBPointXYZ *p, uint32_t j, float xRate) { return xRate ? floor(p[j].x / xRate) : j; }

/* One point, the mean, for each run of consecutive points in one step of the current sensor's xRate. */
int PointsResampling(void *h, LBCalibrationData in, LBCalibrationData *out)
{
    const LBPointXYZ *p = in.LineData.data;
    float rate = inst.s[inst.cur].xRate;
    uint32_t n = 0, k;
    for (uint32_t j = 0; j < in.LineData.nPointCount; j = k) {
        double x = 0, y = 0, z = 0;
        for (k = j; k < in.LineData.nPointCount && step(p, k, rate) == step(p, j, rate); k++) {
            x += p[k].x; y += p[k].y; z += p[k].z;
        }
        out->LineData.data[n++] = (LBPointXYZ){ (float)(x / (k - j)), (float)(y / (k - j)), (float)(z / (k - j)) };
    }
    out->nCount = out->LineData.nPointCount = n;
    return 1;
}

/* ---- maps: the cloud's points by lines ---- */

static LBColorMap *map(int i, int kind)
{
    SENSOR(i, NULL);
    LB3dFileHeadInfo *head = (LB3dFileHeadInfo *)s->cloud;
    LBColorMap *m = &s->maps[kind];
    const uint8_t *p;
    float mn = INFINITY, mx = -INFINITY;
    int w = 0;
    if (!head) return NULL;
    p = s->cloud + sizeof *head;
    for (uint32_t k = 0; k < head->nLineCount; k++, p += zaSize((const LBLineHeadInfo *)p)) {
        const LBLineHeadInfo *l = (const LBLineHeadInfo *)p;
        if ((int)l->nPointCount > w) w = l->nPointCount;
        for (uint32_t j = 0; j < l->nPointCount; j++) { mn = fminf(mn, zaPoints(l)[j].z); mx = fmaxf(mx, zaPoints(l)[j].z); }
    }
    free(m->pMap);
    m->nWidth = w; m->nHeight = head->nLineCount;
    m->pMap = calloc((size_t)w * m->nHeight + 1, sizeof(LBPointBGRA));
    p = s->cloud + sizeof *head;
    for (int k = 0; k < m->nHeight; k++, p += zaSize((const LBLineHeadInfo *)p)) {
        const LBLineHeadInfo *l = (const LBLineHeadInfo *)p;
        for (uint32_t j = 0; j < l->nPointCount; j++) {
            float z = zaPoints(l)[j].z;
            uint8_t t = isnan(z) ? 0 : mx > mn ? (uint8_t)lroundf((z - mn) * 255 / (mx - mn)) : 0;
            LBPointBGRA *o = &m->pMap[k * w + j];
            if (kind == 1) t = !isnan(z) && z > (mn + mx) / 2 ? 255 : 0;
            *o = kind == 2 ? (LBPointBGRA){ (uint8_t)(255 - t), 0, t, 255 } : (LBPointBGRA){ t, t, t, 255 };
        }
    }
    return m;
}

LBColorMap *GetDepthMap(void *h, int i, int nOption) { return map(i, 0); }
LBColorMap *GetBinaryMap(void *h, int i, int nOption) { return map(i, 1); }
LBColorMap *GetResultMap(void *h, int i, int nOption) { return map(i, 2); }
