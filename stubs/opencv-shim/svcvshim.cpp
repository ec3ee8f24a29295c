// Stand-in for the native OpenCV 2.x DLLs and the statically linked cvBlob library that the
// 32-bit C++/CLI glue of 048 (Module1.cs) called. A flat extern "C" shim over Debian's OpenCV
// (libopencv-imgproc-dev); SvCv.cs in 048 calls it by P/Invoke. Every entry point returns 0 or
// the OpenCV error code, svcv_last_error() gives the message (COCVException on the C# side), so
// an OpenCV error never aborts the process. svcv_label* replaces cvBlob's labelling.
#include <opencv2/core.hpp>
#include <opencv2/imgproc.hpp>
#include <algorithm>
#include <cmath>
#include <string>
#include <vector>

extern "C" {
typedef struct { void* data; int width, height, step, bits, channels; } svcv_img;
typedef struct {
    int label; int area; int minx, maxx, miny, maxy;
    double cx, cy, m10, m01, m11, m20, m02, u11, u20, u02, n11, n20, n02, p1, p2, perimeter;
    int npoly; int pad;
} svcv_blob;
}

namespace {
thread_local std::string g_err;

struct Labels {
    cv::Mat lab;                                 // CV_32S label image
    std::vector<svcv_blob> blobs;
    std::vector<std::vector<cv::Point>> polys;
};

cv::Mat M(const svcv_img* i)
{
    if (!i || !i->data) CV_Error(cv::Error::StsNullPtr, "Image has no data");
    int depth = i->bits == 8 ? CV_8U : i->bits == 16 ? CV_16U : i->bits == 32 ? CV_32F : -1;
    if (depth < 0 || i->channels < 1 || i->channels > 4)
        CV_Error(cv::Error::StsUnsupportedFormat, "Image format is not supported");
    return cv::Mat(i->height, i->width, CV_MAKETYPE(depth, i->channels), i->data, (size_t)i->step);
}

// Writes r into the caller's buffer d (OpenCV would reallocate on a size or type mismatch).
void Put(const cv::Mat& r, const svcv_img* d)
{
    cv::Mat D = M(d);
    if (r.size() != D.size() || r.type() != D.type())
        CV_Error(cv::Error::StsUnmatchedSizes, "Destination image does not match the result");
    if (r.data != D.data) r.copyTo(D);
}

template <class F> int Guard(F f)
{
    try { f(); return 0; }
    catch (const cv::Exception& e) { g_err = e.err.empty() ? e.what() : e.err; return e.code ? e.code : -1; }
    catch (const std::exception& e) { g_err = e.what(); return -1; }
    catch (...) { g_err = "unknown error"; return -1; }
}
}

extern "C" {

const char* svcv_last_error(void) { return g_err.c_str(); }

int svcv_threshold(const svcv_img* s, const svcv_img* d, double thr, double maxv, int type)
{
    return Guard([&] { cv::Mat r = M(d); cv::threshold(M(s), r, thr, maxv, type); Put(r, d); });
}

// cvSmooth's parameters: type 0 blur no scale, 1 blur, 2 gaussian, 3 median, 4 bilateral.
int svcv_smooth(const svcv_img* s, const svcv_img* d, int type, int p1, int p2, double p3, double p4)
{
    return Guard([&] {
        cv::Mat S = M(s), r = M(d);
        if (p2 <= 0) p2 = p1;
        switch (type) {
        case 0: cv::boxFilter(S, r, r.depth(), cv::Size(p1, p2), cv::Point(-1, -1), false, cv::BORDER_REPLICATE); break;
        case 1: cv::blur(S, r, cv::Size(p1, p2), cv::Point(-1, -1), cv::BORDER_REPLICATE); break;
        case 2: {
            double sx = p3, sy = p4 > 0 ? p4 : p3;
            cv::GaussianBlur(S, r, cv::Size(p1, p2), sx, sy, cv::BORDER_REPLICATE);
            break; }
        case 3: cv::medianBlur(S, r, p1); break;
        case 4: cv::bilateralFilter(S.clone(), r, p1, p3, p4, cv::BORDER_REPLICATE); break;
        default: CV_Error(cv::Error::StsBadFlag, "Unknown smoothing type");
        }
        Put(r, d);
    });
}

int svcv_sobel(const svcv_img* s, const svcv_img* d, int xo, int yo, int aperture)
{
    return Guard([&] { cv::Mat r = M(d); cv::Sobel(M(s), r, r.depth(), xo, yo, aperture); Put(r, d); });
}

int svcv_resize(const svcv_img* s, const svcv_img* d, int interp)
{
    return Guard([&] { cv::Mat r = M(d); cv::resize(M(s), r, r.size(), 0, 0, interp); Put(r, d); });
}

// cv2DRotationMatrix(center, angle, scale) moved by (offx, offy), then cvWarpAffine with
// CV_WARP_FILL_OUTLIERS (fill 0).
int svcv_warp_affine(const svcv_img* s, const svcv_img* d, float cx, float cy, double angle, double scale,
                     double offx, double offy, int interp)
{
    return Guard([&] {
        cv::Mat r = M(d), S = M(s);
        cv::Mat A = cv::getRotationMatrix2D(cv::Point2f(cx, cy), angle, scale);
        A.at<double>(0, 2) += offx;
        A.at<double>(1, 2) += offy;
        if (S.data == r.data) S = S.clone();
        cv::warpAffine(S, r, A, r.size(), interp, cv::BORDER_CONSTANT, cv::Scalar::all(0));
        Put(r, d);
    });
}

int svcv_flip(const svcv_img* s, const svcv_img* d, int code)
{
    return Guard([&] { cv::Mat r = M(d); cv::flip(M(s), r, code); Put(r, d); });
}

int svcv_remap(const svcv_img* s, const svcv_img* d, const svcv_img* mx, const svcv_img* my, int interp, double fill)
{
    return Guard([&] {
        cv::Mat r = M(d);
        cv::remap(M(s), r, M(mx), M(my), interp, cv::BORDER_CONSTANT, cv::Scalar::all(fill));
        Put(r, d);
    });
}

// shape: 0 rect, 1 cross, 2 ellipse (CV_SHAPE_*); anchor in the middle as cvCreateStructuringElementEx(w, h, w/2, h/2).
int svcv_morph(const svcv_img* s, const svcv_img* d, int w, int h, int shape, int dilate)
{
    return Guard([&] {
        cv::Mat r = M(d);
        cv::Mat k = cv::getStructuringElement(shape, cv::Size(w, h), cv::Point(w / 2, h / 2));
        if (dilate) cv::dilate(M(s), r, k); else cv::erode(M(s), r, k);
        Put(r, d);
    });
}

int svcv_match_template(const svcv_img* s, const svcv_img* t, const svcv_img* res32f, int method)
{
    return Guard([&] { cv::Mat r = M(res32f); cv::matchTemplate(M(s), M(t), r, method); Put(r, res32f); });
}

int svcv_minmaxloc(const svcv_img* s, double* mn, double* mx, int* minXY, int* maxXY)
{
    return Guard([&] {
        cv::Point a, b;
        cv::minMaxLoc(M(s), mn, mx, &a, &b);
        minXY[0] = a.x; minXY[1] = a.y; maxXY[0] = b.x; maxXY[1] = b.y;
    });
}

int svcv_count_nonzero(const svcv_img* s, int* n)
{
    return Guard([&] { *n = cv::countNonZero(M(s)); });
}

int svcv_avg_sdv(const svcv_img* s, double* mean4, double* sdv4)
{
    return Guard([&] {
        cv::Scalar m, sd;
        cv::meanStdDev(M(s), m, sd);
        for (int i = 0; i < 4; i++) { mean4[i] = m[i]; if (sdv4) sdv4[i] = sd[i]; }
    });
}

// op: 0 add, 1 sub, 2 and, 3 mul (saturating, as cvAdd/cvSub/cvAnd/cvMul).
int svcv_arith(int op, const svcv_img* a, const svcv_img* b, const svcv_img* d, double scale)
{
    return Guard([&] {
        cv::Mat r = M(d);
        switch (op) {
        case 0: cv::add(M(a), M(b), r, cv::noArray(), r.depth()); break;
        case 1: cv::subtract(M(a), M(b), r, cv::noArray(), r.depth()); break;
        case 2: cv::bitwise_and(M(a), M(b), r); break;
        case 3: cv::multiply(M(a), M(b), r, scale, r.depth()); break;
        default: CV_Error(cv::Error::StsBadFlag, "Unknown arithmetic operation");
        }
        Put(r, d);
    });
}

int svcv_adds(const svcv_img* s, const svcv_img* d, double v)
{
    return Guard([&] { cv::Mat r = M(d); cv::add(M(s), cv::Scalar::all(v), r, cv::noArray(), r.depth()); Put(r, d); });
}

int svcv_add_weighted(const svcv_img* a, double alpha, const svcv_img* b, double beta, double gamma, const svcv_img* d)
{
    return Guard([&] { cv::Mat r = M(d); cv::addWeighted(M(a), alpha, M(b), beta, gamma, r, r.depth()); Put(r, d); });
}

int svcv_convert_scale(const svcv_img* s, const svcv_img* d, double scale, double shift)
{
    return Guard([&] {
        cv::Mat r = M(d), S = M(s);
        if (S.channels() != r.channels()) CV_Error(cv::Error::StsUnmatchedFormats, "Channel counts differ");
        S.convertTo(r, r.depth(), scale, shift);
        Put(r, d);
    });
}

int svcv_lut(const svcv_img* s, const svcv_img* d, const unsigned char* lut256)
{
    return Guard([&] {
        cv::Mat r = M(d), L(1, 256, CV_8U, (void*)lut256);
        cv::LUT(M(s), L, r);
        Put(r, d);
    });
}

int svcv_canny(const svcv_img* s, const svcv_img* d, double t1, double t2, int aperture)
{
    return Guard([&] { cv::Mat r = M(d); cv::Canny(M(s), r, t1, t2, aperture); Put(r, d); });
}

// Circles as x, y, r triples; *n is the number found (at most cap are written).
int svcv_hough_circles(const svcv_img* s, double dp, double minDist, double canny, double accum,
                       int minR, int maxR, float* xyr, int cap, int* n)
{
    return Guard([&] {
        std::vector<cv::Vec3f> c;
        cv::HoughCircles(M(s), c, cv::HOUGH_GRADIENT, dp, minDist, canny, accum, minR, maxR);
        *n = (int)c.size();
        for (int i = 0; i < (int)c.size() && i < cap; i++)
            for (int k = 0; k < 3; k++) xyr[i * 3 + k] = c[i][k];
    });
}

int svcv_draw_circle(const svcv_img* d, int x, int y, int r, double v, int thickness)
{
    return Guard([&] { cv::Mat D = M(d); cv::circle(D, cv::Point(x, y), r, cv::Scalar::all(v), thickness); });
}

// cvLabel + cvFilterByArea: 8-connected blobs of the non-zero pixels, numbered by their first
// pixel in raster order, with their moments and the perimeter of the outer contour polygon
// (through the pixel centres, as cvContourPolygonPerimeter).
int svcv_label(const svcv_img* bin8, unsigned minArea, unsigned maxArea, void** handle, int* count)
{
    *handle = nullptr;
    *count = 0;
    return Guard([&] {
        cv::Mat B = M(bin8);
        if (B.type() != CV_8UC1) CV_Error(cv::Error::StsUnsupportedFormat, "Labelling needs a single-channel 8-bit image");
        Labels* L = new Labels();
        try {
            cv::Mat stats, cents;
            int n = cv::connectedComponentsWithStats(B != 0, L->lab, stats, cents, 8, CV_32S);
            std::vector<svcv_blob> all(n);
            std::vector<long> first(n, -1);
            for (int y = 0; y < L->lab.rows; y++) {
                const int* p = L->lab.ptr<int>(y);
                for (int x = 0; x < L->lab.cols; x++) {
                    int l = p[x];
                    if (!l) continue;
                    svcv_blob& b = all[l];
                    if (first[l] < 0) { first[l] = (long)y * L->lab.cols + x; b.minx = b.maxx = x; b.miny = b.maxy = y; }
                    b.area++;
                    b.minx = std::min(b.minx, x); b.maxx = std::max(b.maxx, x); b.maxy = y;
                    b.m10 += x; b.m01 += y; b.m11 += (double)x * y; b.m20 += (double)x * x; b.m02 += (double)y * y;
                }
            }
            std::vector<int> order;
            for (int l = 1; l < n; l++)
                if ((unsigned)all[l].area >= minArea && (unsigned)all[l].area <= maxArea) order.push_back(l);
            std::sort(order.begin(), order.end(), [&](int a, int b) { return first[a] < first[b]; });
            for (int l : order) {
                svcv_blob b = all[l];
                double a = b.area;
                b.label = l;
                b.cx = b.m10 / a; b.cy = b.m01 / a;
                b.u11 = b.m11 - b.m10 * b.m01 / a;
                b.u20 = b.m20 - b.m10 * b.m10 / a;
                b.u02 = b.m02 - b.m01 * b.m01 / a;
                b.n11 = b.u11 / (a * a); b.n20 = b.u20 / (a * a); b.n02 = b.u02 / (a * a);
                b.p1 = b.n20 + b.n02;
                b.p2 = (b.n20 - b.n02) * (b.n20 - b.n02) + 4 * b.n11 * b.n11;
                cv::Rect box(b.minx, b.miny, b.maxx - b.minx + 1, b.maxy - b.miny + 1);
                cv::Mat mask = (L->lab(box) == l);
                std::vector<std::vector<cv::Point>> cs;
                cv::findContours(mask, cs, cv::RETR_EXTERNAL, cv::CHAIN_APPROX_SIMPLE, box.tl());
                std::vector<cv::Point> poly;
                for (auto& c : cs) if (c.size() > poly.size()) poly = c;
                double per = 0;
                for (size_t i = 0; i < poly.size(); i++) {
                    cv::Point dlt = poly[(i + 1) % poly.size()] - poly[i];
                    per += std::sqrt((double)dlt.x * dlt.x + (double)dlt.y * dlt.y);
                }
                b.perimeter = per;
                b.npoly = (int)poly.size();
                L->blobs.push_back(b);
                L->polys.push_back(poly);
            }
        } catch (...) { delete L; throw; }
        *handle = L;
        *count = (int)L->blobs.size();
    });
}

int svcv_label_get(void* h, int i, svcv_blob* out)
{
    return Guard([&] {
        Labels* L = (Labels*)h;
        if (!L || i < 0 || i >= (int)L->blobs.size()) CV_Error(cv::Error::StsOutOfRange, "Blob index out of range");
        *out = L->blobs[i];
    });
}

// Copies at most cap points (x, y pairs); returns the polygon's point count.
int svcv_label_polygon(void* h, int i, int* xy, int cap)
{
    Labels* L = (Labels*)h;
    if (!L || i < 0 || i >= (int)L->polys.size()) return 0;
    const std::vector<cv::Point>& p = L->polys[i];
    for (int k = 0; k < (int)p.size() && k < cap; k++) { xy[2 * k] = p[k].x; xy[2 * k + 1] = p[k].y; }
    return (int)p.size();
}

// Writes 255 where blob i lies inside its bounding box and 0 elsewhere; dst is 8-bit, box sized.
int svcv_label_mask(void* h, int i, const svcv_img* d)
{
    return Guard([&] {
        Labels* L = (Labels*)h;
        if (!L || i < 0 || i >= (int)L->blobs.size()) CV_Error(cv::Error::StsOutOfRange, "Blob index out of range");
        const svcv_blob& b = L->blobs[i];
        cv::Mat r = (L->lab(cv::Rect(b.minx, b.miny, b.maxx - b.minx + 1, b.maxy - b.miny + 1)) == b.label);
        Put(r, d);
    });
}

void svcv_label_release(void* h) { delete (Labels*)h; }

}
