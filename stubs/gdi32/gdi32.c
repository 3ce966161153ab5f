/*
 * Replacement of the Windows gdi32 text-measuring entry points for running
 * JalvoRia.ExcelCreator under Mono (Linux), where gdi32.dll is mapped to
 * libgdiplus, which lacks them. JalvoRia.ExcelCreator.dll.config maps this
 * assembly's gdi32.dll imports here.
 *
 * Under Mono, Graphics.GetHdc() returns the native GpGraphics handle and
 * Font.ToHfont() returns the Font's own native GpFont handle (not a copy), so:
 *   SelectObject          remembers the "font" selected into an "hdc";
 *   GetTextExtentPoint32  measures with GdipMeasureString on those handles;
 *   DeleteObject          frees nothing (the GpFont still belongs to its Font).
 * Only what the library calls on its paths is provided (View.MeasureText).
 *
 * Build: gcc -shared -fPIC -O2 -o libjalvoria_gdi32.so gdi32.c -l:libgdiplus.so.0
 */
#include <stdint.h>
#include <pthread.h>

#define EXPORT __attribute__((visibility("default")))

/* The few libgdiplus prototypes used (its headers are not installed). */
typedef struct { float X, Y, Width, Height; } GpRectF;
extern int GdipMeasureString(void *graphics, const uint16_t *text, int length,
                             const void *font, const GpRectF *layout,
                             const void *format, GpRectF *bounds,
                             int *codepointsFitted, int *linesFilled);
extern int GdipCreateStringFormat(int flags, int language, void **format);
extern int GdipGetFontHeight(const void *font, const void *graphics, float *height);
extern int GdipGetFontStyle(void *font, int *style);
extern int GdipGetFamily(void *font, void **family);          /* returns a copy */
extern int GdipDeleteFontFamily(void *family);
extern int GdipGetCellAscent(const void *family, int style, uint16_t *ascent);
extern int GdipGetCellDescent(const void *family, int style, uint16_t *descent);
extern int GdipGetLineSpacing(const void *family, int style, uint16_t *spacing);

typedef struct { int32_t cx, cy; } SIZE;   /* Win32 SIZE (two LONGs) */

/* StringFormatFlags: Win32 text extents include trailing blanks and never wrap. */
#define SFF_NOWRAP                0x1000
#define SFF_NOCLIP                0x4000
#define SFF_MEASURETRAILINGSPACES 0x0800

/* Font currently selected into each hdc; a small fixed table. */
#define SLOTS 64
static struct { void *hdc, *obj; } sel[SLOTS];
static int next_victim;
static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;
static void *format;   /* created once, never freed */

static void *selected_font(void *hdc)
{
    void *obj = NULL;
    pthread_mutex_lock(&lock);
    for (int i = 0; i < SLOTS; i++)
        if (sel[i].hdc == hdc) { obj = sel[i].obj; break; }
    pthread_mutex_unlock(&lock);
    return obj;
}

/* Selects obj (a font) into hdc; returns the previously selected object, 0 at first.
 * Selecting 0 (restoring "nothing") frees the hdc's slot. */
EXPORT void *SelectObject(void *hdc, void *obj)
{
    void *prev = NULL;
    int i, freeslot = -1;
    if (hdc == NULL)
        return NULL;
    pthread_mutex_lock(&lock);
    for (i = 0; i < SLOTS; i++) {
        if (sel[i].hdc == hdc)
            break;
        if (sel[i].hdc == NULL && freeslot < 0)
            freeslot = i;
    }
    if (i < SLOTS)
        prev = sel[i].obj;
    else if ((i = freeslot) < 0) {          /* full: reuse slots in turn */
        i = next_victim;
        next_victim = (next_victim + 1) % SLOTS;
    }
    if (obj != NULL) {
        sel[i].hdc = hdc;
        sel[i].obj = obj;
    } else if (sel[i].hdc == hdc) {
        sel[i].hdc = NULL;
        sel[i].obj = NULL;
    }
    pthread_mutex_unlock(&lock);
    return prev;
}

/* Win32 cy is the font's cell height (tmHeight = ascent + descent, no external
 * leading), whatever the text; 0 if libgdiplus cannot tell. */
static int32_t cell_height(void *graphics, void *font)
{
    void *family = NULL;
    int style = 0;
    uint16_t ascent = 0, descent = 0, spacing = 0;
    float line = 0;      /* line spacing of the font in graphics units */
    int32_t cy = 0;

    if (GdipGetFamily(font, &family) != 0)
        return 0;
    if (GdipGetFontStyle(font, &style) == 0 && GdipGetFontHeight(font, graphics, &line) == 0 &&
        GdipGetCellAscent(family, style, &ascent) == 0 && GdipGetCellDescent(family, style, &descent) == 0 &&
        GdipGetLineSpacing(family, style, &spacing) == 0 && spacing > 0)
        cy = (int32_t)(ascent * line / spacing + 0.5f) + (int32_t)(descent * line / spacing + 0.5f);
    GdipDeleteFontFamily(family);
    return cy;
}

/* Fonts from Font.ToHfont() are owned by their Font under Mono: nothing to free. */
EXPORT intptr_t DeleteObject(void *obj)   /* BOOL; declared IntPtr on the C# side */
{
    (void)obj;
    return 1;
}

/* Width and height of text (UTF-16, count code units) in the font selected into hdc,
 * in the graphics' units (pixels). Returns 1 on success, 0 on failure. */
EXPORT int GetTextExtentPoint32(void *hdc, const uint16_t *text, int count, SIZE *size)
{
    GpRectF layout = { 0, 0, 0, 0 }, box = { 0, 0, 0, 0 };
    int fitted = 0, lines = 0;
    void *font, *fmt;

    if (size == NULL)
        return 0;
    size->cx = size->cy = 0;
    if (hdc == NULL || count < 0 || (text == NULL && count > 0) || (font = selected_font(hdc)) == NULL)
        return 0;

    pthread_mutex_lock(&lock);
    if (format == NULL &&
        GdipCreateStringFormat(SFF_NOWRAP | SFF_NOCLIP | SFF_MEASURETRAILINGSPACES, 0, &format) != 0)
        format = NULL;
    fmt = format;
    pthread_mutex_unlock(&lock);

    if (count > 0) {
        if (fmt == NULL || GdipMeasureString(hdc, text, count, font, &layout, fmt, &box, &fitted, &lines) != 0)
            return 0;
        size->cx = (int32_t)(box.Width + 0.5f);   /* Win32 sums integer advances: about round */
    }
    size->cy = cell_height(hdc, font);
    if (size->cy <= 0) {                           /* fall back on the measured height */
        size->cy = (int32_t)box.Height;
        if ((float)size->cy < box.Height)
            size->cy++;
    }
    return 1;
}
