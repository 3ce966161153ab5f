/*
 * Holds one image's bytes, sheet number, position, offset and size; PdfCreator passes a list of
 * these to its View before saving.
 */
using System;

namespace JalvoRia.ExcelCreator.Xls
{
    public class CanvasImage {
        public Type imageType;
        public byte[] imageBinary;
        public int x;
        public int y;
        public int sheetNo;
        public int offsetX;
        public int offsetY;
        public int width;
        public int height;
    }
}
