/*
 * Renders spreadsheet drawing shapes, meaning straight lines with optional arrowheads and a fixed
 * set of filled and outlined figures, through the drawing primitives of a parent Draw object. Draw
 * is the entry point: it skips degenerate shapes whose line colours are fully transparent, then
 * routes to the XLS path when the parent's file type is XLS and to the XLSX path otherwise. Each
 * path turns the two-corner rectangle into a position and size and adjusts them for rotation and
 * flips. It then installs the caller's ViewGraphics on the parent, dispatches on shapeType to one
 * builder, and restores the previous ViewGraphics. Builders lay out points in shape-local
 * coordinates, scaling adjust values against 21600, and hand each list to SegmentDraw, which
 * places and rotates it before filling and stroking. Lines take their own route, sizing heads with
 * GetArrowPos and drawing them with ArrowHead before the shortened shaft.
 */
namespace JalvoRia.ExcelCreator.Xls
{
    using System;
    using System.Drawing;

    /// <summary>
    /// Keeps no per-shape state between calls: every builder allocates its own point arrays. The
    /// only shared object is the parent Draw, whose ViewGraphics each entry path swaps for the
    /// duration of one shape.
    /// </summary>
    public class DrawShape
    {
        /// <summary>
        /// Parent that supplies the arc, polygon and polyline helpers, unit conversion, the file
        /// type and the ViewGraphics that output goes to; set once by the constructor.
        /// </summary>
        private Draw draw;
        /// <summary>
        /// Pi to nine decimals, used for every degree-to-radian conversion in this class in the
        /// form degrees * 2 * dblPai / 360 instead of Math.PI.
        /// </summary>
        private readonly double dblPai = 3.141592654;
        private static int[] lineNormal = new int[] { 0, 152400, 635000, 254000, 0 };

        /// <summary>
        /// Draw reads the parent's file type at once, so a null parent fails on the first call.
        /// </summary>
        public DrawShape(Draw parent)
        {
            this.draw = parent;
        }

        /// <summary>
        /// rc carries two corners, not a size: X and Y are one corner and Width and Height the
        /// opposite one, as both paths show by taking Math.Abs(rc.Width - rc.X) as the width. flg
        /// is passed unchanged to the chosen path, where setting it skips the angle-dependent
        /// adjustments of the box.
        /// </summary>
        internal void Draw(ViewGraphics g, Rectangle rc, ShapeInfo shapeInfo, bool flg)
        {
            // The early return needs both conditions. A zero-width or zero-height box, such as a
            // horizontal line, is still drawn if either line colour has a non-zero alpha, and a
            // non-degenerate box always reaches a shape path whatever its colours.
            if ((rc.X == rc.Width) || (rc.Y == rc.Height))
            {
                if ((shapeInfo.shapeLine.backColor.A == 0) && (shapeInfo.shapeLine.foreColor.A == 0))
                {
                    return;
                }
            }
            // Any file type other than XLS takes the XLSX path, whose shape codes, angle
            // normalisation and flip handling differ.
            if (this.draw.ExcelFileType == ExcelFileType.XLS)
            {
                this.XlsShapeDraw(g, rc, shapeInfo, flg);
            }
            else
            {
                this.XlsxShapeDraw(g, rc, shapeInfo, flg);
            }
        }

        /// <summary>
        /// Draws one arrowhead whose kind comes from the low four bits of the end style (flg true)
        /// or the start style (flg false). pt[0] is the base point on the shaft and pt[1] the tip
        /// at the line end; pos1 is the head length and pos2 its width, both already converted.
        /// Kinds 1 to 5 have a case, and any other value draws nothing.
        /// </summary>
        private void ArrowHead(ShapeInfo shapeInfo, Point[] pt, int pos1, int pos2, double angle, bool flg)
        {
            // Evaluates to pi/2, the quarter turn used to step sideways from the shaft to the two
            // barbs.
            double rightAngle = (180.0 * this.dblPai) / 360.0;
            if (!flg)
            {
                // The caller passes the direction from the line start to its end. The start head
                // must point the other way, so half a turn is added; after this, angle points from
                // the base pt[0] toward the tip pt[1] for both ends.
                angle += rightAngle * 2.0;
            }
            // Five slots cover the largest case, a four-corner outline with its first point
            // repeated; shorter kinds use a prefix.
            Point[] headPoint = new Point[5];
            // The 0xf mask keeps only the head kind; the upper bits of the style byte do not
            // affect the shape here.
            switch ((0xf & (flg ? shapeInfo.shapeLine.arrowStyleE : shapeInfo.shapeLine.arrowStyleS)))
            {
                // Filled triangle: the two barbs sit half the width either side of the base,
                // perpendicular to the shaft, and the polygon runs barb, tip, barb, base. Example:
                // base (100,0), angle 0 and pos2 20 give barbs at about (100,-10) and (100,10),
                // subject to the int truncation of the cosine and sine terms.
                case 1:
                    headPoint[0] = new Point(((int) (Math.Cos(angle - rightAngle) * (pos2 / 2.0))) + pt[0].X, ((int) (Math.Sin(angle - rightAngle) * (pos2 / 2.0))) + pt[0].Y);
                    headPoint[2] = new Point(((int) (Math.Cos(angle + rightAngle) * (pos2 / 2.0))) + pt[0].X, ((int) (Math.Sin(angle + rightAngle) * (pos2 / 2.0))) + pt[0].Y);
                    headPoint[1] = pt[1];
                    headPoint[3] = pt[0];
                    // Only the line-style bits selected by 0x7ff00 reach the polygon, and the
                    // line's fore and back colours become the head's colours.
                    this.draw.PolygonEx(headPoint, 4, shapeInfo.shapeLine.style & 0x7ff00, shapeInfo.shapeLine.foreColor, shapeInfo.shapeLine.backColor);
                    break;

                // Open arrow: the same barbs and tip as the filled triangle, but only three points
                // are stroked, barb, tip, barb, so no base edge is drawn.
                case 5:
                    headPoint[0] = new Point(((int) (Math.Cos(angle - rightAngle) * (pos2 / 2.0))) + pt[0].X, ((int) (Math.Sin(angle - rightAngle) * (pos2 / 2.0))) + pt[0].Y);
                    headPoint[2] = new Point(((int) (Math.Cos(angle + rightAngle) * (pos2 / 2.0))) + pt[0].X, ((int) (Math.Sin(angle + rightAngle) * (pos2 / 2.0))) + pt[0].Y);
                    headPoint[1] = pt[1];
                    headPoint[3] = pt[0];
                    // Strokes with the line's own width; the style keeps the bits in 0x3f00 and
                    // its low bits are forced to 9 whatever the shaft's own low bits are.
                    this.draw.PolylineEx(headPoint, 3, shapeInfo.shapeLine.width, (shapeInfo.shapeLine.style & 0x3f00) | 9, shapeInfo.shapeLine.foreColor, shapeInfo.shapeLine.backColor, null);
                    break;

                // Notched head: a fourth point one third of the head length from the base toward
                // the tip makes the back edge dent inward, and the first barb is repeated to close
                // the five points. Example: base (100,0), angle 0 and pos1 30 put the notch at
                // (110,0).
                case 2:
                    headPoint[0] = new Point(((int) (Math.Cos(angle - rightAngle) * (pos2 / 2.0))) + pt[0].X, ((int) (Math.Sin(angle - rightAngle) * (pos2 / 2.0))) + pt[0].Y);
                    headPoint[2] = new Point(((int) (Math.Cos(angle + rightAngle) * (pos2 / 2.0))) + pt[0].X, ((int) (Math.Sin(angle + rightAngle) * (pos2 / 2.0))) + pt[0].Y);
                    headPoint[3] = new Point(((int) (Math.Cos(angle) * (pos1 / 3.0))) + pt[0].X, ((int) (Math.Sin(angle) * (pos1 / 3.0))) + pt[0].Y);
                    headPoint[1] = pt[1];
                    headPoint[4] = headPoint[0];
                    this.draw.PolygonEx(headPoint, 5, shapeInfo.shapeLine.style & 0x7ff00, shapeInfo.shapeLine.foreColor, shapeInfo.shapeLine.backColor);
                    break;

                // Diamond centred on the tip rather than the base: two side points at half the
                // width, front and back points at half the length along the shaft, and the first
                // point repeated to close it.
                case 3:
                    headPoint[0] = new Point(((int) (Math.Cos(angle - rightAngle) * (pos2 / 2.0))) + pt[1].X, ((int) (Math.Sin(angle - rightAngle) * (pos2 / 2.0))) + pt[1].Y);
                    headPoint[1] = new Point(((int) (Math.Cos(angle) * (pos1 / 2.0))) + pt[1].X, ((int) (Math.Sin(angle) * (pos1 / 2.0))) + pt[1].Y);
                    headPoint[2] = new Point(((int) (Math.Cos(angle + rightAngle) * (pos2 / 2.0))) + pt[1].X, ((int) (Math.Sin(angle + rightAngle) * (pos2 / 2.0))) + pt[1].Y);
                    headPoint[3] = new Point(pt[1].X - ((int) (Math.Cos(angle) * (pos1 / 2.0))), pt[1].Y - ((int) (Math.Sin(angle) * (pos1 / 2.0))));
                    headPoint[4] = headPoint[0];
                    this.draw.PolygonEx(headPoint, 5, shapeInfo.shapeLine.style & 0x7ff00, shapeInfo.shapeLine.foreColor, shapeInfo.shapeLine.backColor);
                    break;

                // Oval centred on the tip, pos1 across and pos2 high. It is built axis-aligned, so
                // the shaft angle does not turn it.
                case 4:
                {
                    int count = 0;
                    Point[] points = new Point[80];
                    // The rectangle passes right and bottom coordinates in the width and height
                    // slots, the same two-corner form that Draw receives in rc.
                    this.draw.MakeCircleArc(points, new Rectangle(pt[1].X - (pos1 / 2), pt[1].Y - (pos2 / 2), pt[1].X + (pos1 / 2), pt[1].Y + (pos2 / 2)), ref count, 0, 360);
                    // Drops consecutive duplicate points from the arc before the polygon is
                    // filled.
                    this.PointCheck(points, ref count);
                    this.draw.PolygonEx(points, count, shapeInfo.shapeLine.style & 0x7ff00, shapeInfo.shapeLine.foreColor, shapeInfo.shapeLine.backColor);
                    break;
                }
            }
        }

        /// <summary>
        /// Builds a double bracket: a box whose four corners are quarter arcs of radius min(width,
        /// height) * yellowPoint1 / 21600. fillPoint gets all four arcs and is only filled.
        /// leftPoint gets the two left arcs and rightPoint the two right arcs, and those are only
        /// stroked, so the straight top and bottom runs between the brackets are filled but never
        /// outlined.
        /// </summary>
        private void Brackets(Point pos, Size siz, ShapeInfo shapeInfo)
        {
            int count = 0;
            int nFill = 0;
            int nLeft = 0;
            int nRight = 0;
            // Multiplies before dividing to keep integer precision, so the product must fit in an
            // int. Example: a 200 by 100 box with yellowPoint1 3600 gives 100 * 3600 = 360000,
            // then / 21600 = 16.
            int radius = ((siz.Width < siz.Height) ? siz.Width : siz.Height) * shapeInfo.yellowPoint1;
            // 0x5460 is 21600, the divisor applied to every yellowPoint value in this class except
            // where a half side is scaled by 0x2a30 (10800).
            radius /= 0x5460;
            // One circle box at the origin serves every corner; each loop shifts the arc it gets
            // into place.
            Rectangle rcPie = new Rectangle(0, 0, radius * 2, radius * 2);
            // Each array holds 80 points, so the arcs written into one array must together stay
            // within that.
            Point[] fillPoint = new Point[80];
            Point[] leftPoint = new Point[80];
            Point[] rightPoint = new Point[80];
            Point[] arcPoint = new Point[80];
            // This arc is moved down by height - 2 * radius and not across, so it lands in the
            // lower left corner. The order of the four arcs is lower left, upper left, upper
            // right, lower right.
            this.draw.MakeCircleArc(arcPoint, rcPie, ref count, 90, 180);
            for (int i = 0; i < count; i++)
            {
                fillPoint[nFill].X = leftPoint[nLeft].X = arcPoint[i].X;
                fillPoint[nFill].Y = leftPoint[nLeft].Y = arcPoint[i].Y + (siz.Height - (radius * 2));
                nFill++;
                nLeft++;
            }
            this.draw.MakeCircleArc(arcPoint, rcPie, ref count, 180, 270);
            for (int i = 0; i < count; i++)
            {
                fillPoint[nFill].X = leftPoint[nLeft].X = arcPoint[i].X;
                fillPoint[nFill].Y = leftPoint[nLeft].Y = arcPoint[i].Y;
                nFill++;
                nLeft++;
            }
            this.draw.MakeCircleArc(arcPoint, rcPie, ref count, 270, 360);
            for (int i = 0; i < count; i++)
            {
                fillPoint[nFill].X = rightPoint[nRight].X = arcPoint[i].X + (siz.Width - (radius * 2));
                fillPoint[nFill].Y = rightPoint[nRight].Y = arcPoint[i].Y;
                nFill++;
                nRight++;
            }
            this.draw.MakeCircleArc(arcPoint, rcPie, ref count, 0, 90);
            for (int i = 0; i < count; i++)
            {
                fillPoint[nFill].X = rightPoint[nRight].X = arcPoint[i].X + (siz.Width - (radius * 2));
                fillPoint[nFill].Y = rightPoint[nRight].Y = arcPoint[i].Y + (siz.Height - (radius * 2));
                nFill++;
                nRight++;
            }
            // Each list is cleaned of repeated points separately. The fill is drawn first so the
            // later outlines lie on top of it.
            this.PointCheck(fillPoint, ref nFill);
            this.SegmentDraw(pos, siz, fillPoint, nFill, shapeInfo, 1, 100);
            this.PointCheck(leftPoint, ref nLeft);
            this.SegmentDraw(pos, siz, leftPoint, nLeft, shapeInfo, 2, 100);
            this.PointCheck(rightPoint, ref nRight);
            this.SegmentDraw(pos, siz, rightPoint, nRight, shapeInfo, 2, 100);
        }

        /// <summary>
        /// Builds a rectangle with scooped corners: each corner gets a quarter arc of a circle
        /// centred on that corner, with radius min(width, height) * yellowPoint1 / 21600.
        /// Subtracting radius from the arc points re-centres the circle from the middle of rcPie to
        /// the origin, and the added width or height moves it to the other corners.
        /// </summary>
        private void Broach(Point pos, Size siz, ShapeInfo shapeInfo)
        {
            int nCount = 0;
            int count = 0;
            int radius = ((siz.Width < siz.Height) ? siz.Width : siz.Height) * shapeInfo.yellowPoint1;
            radius /= 0x5460;
            Rectangle rcPie = new Rectangle(0, 0, radius * 2, radius * 2);
            Point[] currentPoint = new Point[80];
            Point[] arcPoint = new Point[80];
            this.draw.MakeCircleArc(arcPoint, rcPie, ref count, 0, 90);
            for (int i = 0; i < count; i++)
            {
                currentPoint[nCount].X = arcPoint[i].X - radius;
                currentPoint[nCount].Y = arcPoint[i].Y - radius;
                nCount++;
            }
            this.draw.MakeCircleArc(arcPoint, rcPie, ref count, 270, 360);
            for (int i = 0; i < count; i++)
            {
                currentPoint[nCount].X = arcPoint[i].X - radius;
                currentPoint[nCount].Y = (arcPoint[i].Y + siz.Height) - radius;
                nCount++;
            }
            this.draw.MakeCircleArc(arcPoint, rcPie, ref count, 180, 270);
            for (int i = 0; i < count; i++)
            {
                currentPoint[nCount].X = (arcPoint[i].X + siz.Width) - radius;
                currentPoint[nCount].Y = (arcPoint[i].Y + siz.Height) - radius;
                nCount++;
            }
            this.draw.MakeCircleArc(arcPoint, rcPie, ref count, 90, 180);
            for (int i = 0; i < count; i++)
            {
                currentPoint[nCount].X = (arcPoint[i].X + siz.Width) - radius;
                currentPoint[nCount].Y = arcPoint[i].Y - radius;
                nCount++;
            }
            // Repeats the first point so the outline closes.
            currentPoint[nCount] = currentPoint[0];
            nCount++;
            this.PointCheck(currentPoint, ref nCount);
            // The closed loop is drawn in the reverse of the order it was built, and both the fill
            // and the stroke use the reversed list.
            Point[] reversePoint = new Point[80];
            for (int i = 0; i < nCount; i++)
            {
                reversePoint[i] = currentPoint[(nCount - i) - 1];
            }
            this.SegmentDraw(pos, siz, reversePoint, nCount, shapeInfo, 0xff, 100);
        }

        /// <summary>
        /// Rounded rectangle whose corner radius is half the shorter side times yellowPoint1 /
        /// 10800 (0x2a30). Example: 200 by 100 with yellowPoint1 3600 gives 50 * 3600 / 10800 = 16.
        /// MakeRoundRect returns the outline and reports its point count through count.
        /// </summary>
        private void CornerQuadrangle(Point pos, Size siz, ShapeInfo shapeInfo)
        {
            int count = 0;
            Rectangle rect = new Rectangle(0, 0, siz.Width, siz.Height);
            int halfSide = ((rect.Width < rect.Height) ? rect.Width : rect.Height) / 2;
            Point[] currentPoint = this.draw.MakeRoundRect(rect, (halfSide * shapeInfo.yellowPoint1) / 0x2a30, ref count);
            this.SegmentDraw(pos, siz, currentPoint, count, shapeInfo, 0xff, 100);
        }

        /// <summary>
        /// Plus-shaped outline: a square notch of side inset is cut from each corner. The 13 points
        /// walk the twelve corners clockwise on screen from the upper left notch, with the first
        /// point repeated at the end.
        /// </summary>
        private void CrissCross(Point pos, Size siz, ShapeInfo shapeInfo)
        {
            int nCount = 13;
            int inset = ((siz.Width < siz.Height) ? siz.Width : siz.Height) / 2;
            inset *= shapeInfo.yellowPoint1;
            // Example: 120 by 80 with yellowPoint1 5400 gives 40 * 5400 / 10800 = 20, so each arm
            // is 20 in from the box edge.
            inset /= 0x2a30;
            Point[] currentPoint = new Point[nCount];
            currentPoint[0].X = 0;
            currentPoint[0].Y = inset;
            currentPoint[1].X = inset;
            currentPoint[1].Y = inset;
            currentPoint[2].X = inset;
            currentPoint[2].Y = 0;
            currentPoint[3].X = siz.Width - inset;
            currentPoint[3].Y = 0;
            currentPoint[4].X = siz.Width - inset;
            currentPoint[4].Y = inset;
            currentPoint[5].X = siz.Width;
            currentPoint[5].Y = inset;
            currentPoint[6].X = siz.Width;
            currentPoint[6].Y = siz.Height - inset;
            currentPoint[7].X = siz.Width - inset;
            currentPoint[7].Y = siz.Height - inset;
            currentPoint[8].X = siz.Width - inset;
            currentPoint[8].Y = siz.Height;
            currentPoint[9].X = inset;
            currentPoint[9].Y = siz.Height;
            currentPoint[10].X = inset;
            currentPoint[10].Y = siz.Height - inset;
            currentPoint[11].X = 0;
            currentPoint[11].Y = siz.Height - inset;
            currentPoint[12].X = 0;
            currentPoint[12].Y = inset;
            this.PointCheck(currentPoint, ref nCount);
            this.SegmentDraw(pos, siz, currentPoint, nCount, shapeInfo, 0xff, 100);
        }

        /// <summary>
        /// Builds a pair of braces from quarter arcs of radius min(width, height) * yellowPoint1 /
        /// 21600. The left brace is traced bottom to top and the right one top to bottom. fillPoint
        /// collects all eight arcs, is closed and only filled, while leftPoint and rightPoint each
        /// hold one brace and are only stroked.
        /// </summary>
        private void CurlyBrace(Point pos, Size siz, ShapeInfo shapeInfo)
        {
            int count = 0;
            int nFill = 0;
            int nLeft = 0;
            int nRight = 0;
            int radius = ((siz.Width < siz.Height) ? siz.Width : siz.Height) * shapeInfo.yellowPoint1;
            radius /= 0x5460;
            Rectangle rcPie = new Rectangle(0, 0, radius * 2, radius * 2);
            // fillPoint takes all eight arcs plus the closing point, hence 400 slots against 200
            // for each brace.
            Point[] fillPoint = new Point[400];
            Point[] leftPoint = new Point[200];
            Point[] rightPoint = new Point[200];
            Point[] arcPoint = new Point[80];
            this.draw.MakeCircleArc(arcPoint, rcPie, ref count, 90, 180);
            for (int i = 0; i < count; i++)
            {
                fillPoint[nFill].X = leftPoint[nLeft].X = arcPoint[i].X + (radius * 2);
                fillPoint[nFill].Y = leftPoint[nLeft].Y = (arcPoint[i].Y + siz.Height) - (radius * 2);
                nFill++;
                nLeft++;
            }
            this.draw.MakeCircleArc(arcPoint, rcPie, ref count, 270, 360);
            // Counting down traces this arc in the opposite direction to the order MakeCircleArc
            // returns it, so it carries on from the end of the previous arc.
            for (int i = count - 1; i >= 0; i--)
            {
                fillPoint[nFill].X = leftPoint[nLeft].X = arcPoint[i].X;
                // siz.Height / 2 anchors the brace's middle: this arc is placed from mid-height
                // down, and the next one is raised by 2 * radius.
                fillPoint[nFill].Y = leftPoint[nLeft].Y = arcPoint[i].Y + (siz.Height / 2);
                nFill++;
                nLeft++;
            }
            this.draw.MakeCircleArc(arcPoint, rcPie, ref count, 0, 90);
            for (int i = count - 1; i >= 0; i--)
            {
                fillPoint[nFill].X = leftPoint[nLeft].X = arcPoint[i].X;
                fillPoint[nFill].Y = leftPoint[nLeft].Y = (arcPoint[i].Y + (siz.Height / 2)) - (radius * 2);
                nFill++;
                nLeft++;
            }
            this.draw.MakeCircleArc(arcPoint, rcPie, ref count, 180, 270);
            for (int i = 0; i < count; i++)
            {
                fillPoint[nFill].X = leftPoint[nLeft].X = arcPoint[i].X + (radius * 2);
                fillPoint[nFill].Y = leftPoint[nLeft].Y = arcPoint[i].Y;
                nFill++;
                nLeft++;
            }
            this.draw.MakeCircleArc(arcPoint, rcPie, ref count, 270, 360);
            for (int i = 0; i < count; i++)
            {
                fillPoint[nFill].X = rightPoint[nRight].X = (arcPoint[i].X + siz.Width) - (radius * 2);
                fillPoint[nFill].Y = rightPoint[nRight].Y = arcPoint[i].Y;
                nFill++;
                nRight++;
            }
            this.draw.MakeCircleArc(arcPoint, rcPie, ref count, 90, 180);
            for (int i = count - 1; i >= 0; i--)
            {
                fillPoint[nFill].X = rightPoint[nRight].X = arcPoint[i].X + siz.Width;
                fillPoint[nFill].Y = rightPoint[nRight].Y = (arcPoint[i].Y + (siz.Height / 2)) - (radius * 2);
                nFill++;
                nRight++;
            }
            this.draw.MakeCircleArc(arcPoint, rcPie, ref count, 180, 270);
            for (int i = count - 1; i >= 0; i--)
            {
                fillPoint[nFill].X = rightPoint[nRight].X = arcPoint[i].X + siz.Width;
                fillPoint[nFill].Y = rightPoint[nRight].Y = arcPoint[i].Y + (siz.Height / 2);
                nFill++;
                nRight++;
            }
            this.draw.MakeCircleArc(arcPoint, rcPie, ref count, 0, 90);
            for (int i = 0; i < count; i++)
            {
                fillPoint[nFill].X = rightPoint[nRight].X = (arcPoint[i].X + siz.Width) - (radius * 2);
                fillPoint[nFill].Y = rightPoint[nRight].Y = (arcPoint[i].Y + siz.Height) - (radius * 2);
                nFill++;
                nRight++;
            }
            // Only the fill loop is closed; the two brace lists stay open paths.
            fillPoint[nFill] = fillPoint[0];
            nFill++;
            this.PointCheck(fillPoint, ref nFill);
            this.SegmentDraw(pos, siz, fillPoint, nFill, shapeInfo, 1, 100);
            this.PointCheck(leftPoint, ref nLeft);
            this.SegmentDraw(pos, siz, leftPoint, nLeft, shapeInfo, 2, 100);
            this.PointCheck(rightPoint, ref nRight);
            this.SegmentDraw(pos, siz, rightPoint, nRight, shapeInfo, 2, 100);
        }

        /// <summary>
        /// Cylinder whose cap is an ellipse the full width wide and height * yellowPoint1 / 21600
        /// high. The body runs from the right end of the top cap's centre line, down and around the
        /// lower half of the bottom ellipse, and up to the left end. Both fills (body, then top
        /// cap) come before both outlines, so no fill covers an outline.
        /// </summary>
        private void Cylinder(Point pos, Size siz, ShapeInfo shapeInfo)
        {
            int count = 0;
            // Example: height 200 with yellowPoint1 5400 gives a cap 50 high, so the bottom arc is
            // shifted down by 150.
            Rectangle rcPie = new Rectangle(0, 0, siz.Width, (siz.Height * shapeInfo.yellowPoint1) / 0x5460);
            int nCount = 0;
            Point[] currentPoint = new Point[80];
            currentPoint[nCount].X = siz.Width;
            currentPoint[nCount].Y = rcPie.Height / 2;
            nCount++;
            Point[] arcPoint = new Point[80];
            this.draw.MakeCircleArc(arcPoint, rcPie, ref count, 0, 180);
            for (int i = 0; i < count; i++)
            {
                currentPoint[nCount].X = arcPoint[i].X;
                // Moves the 0 to 180 half of the cap ellipse down to the bottom of the box.
                currentPoint[nCount].Y = arcPoint[i].Y + (siz.Height - rcPie.Height);
                nCount++;
            }
            currentPoint[nCount].X = 0;
            currentPoint[nCount].Y = rcPie.Height / 2;
            nCount++;
            this.PointCheck(currentPoint, ref nCount);
            this.SegmentDraw(pos, siz, currentPoint, nCount, shapeInfo, 1, 100);
            // Reuses arcPoint for the full top ellipse, while currentPoint still holds the body
            // for the outline pass below.
            this.draw.MakeCircleArc(arcPoint, rcPie, ref count, 0, 360);
            this.PointCheck(arcPoint, ref count);
            this.SegmentDraw(pos, siz, arcPoint, count, shapeInfo, 1, 120);
            // The body list does not return to its first point. The top ellipse outline drawn next
            // passes through both of its ends and supplies that edge.
            this.SegmentDraw(pos, siz, currentPoint, nCount, shapeInfo, 2, 100);
            this.SegmentDraw(pos, siz, arcPoint, count, shapeInfo, 2, 100);
        }

        /// <summary>
        /// Ellipse filling the box: one 0 to 360 arc, filled and stroked in a single call without
        /// duplicate removal.
        /// </summary>
        private void Ellipse(Point pos, Size siz, ShapeInfo shapeInfo)
        {
            int count = 0;
            Rectangle rcPie = new Rectangle(0, 0, siz.Width, siz.Height);
            Point[] currentPoint = new Point[80];
            this.draw.MakeCircleArc(currentPoint, rcPie, ref count, 0, 360);
            this.SegmentDraw(pos, siz, currentPoint, count, shapeInfo, 0xff, 100);
        }

        /// <summary>
        /// Returns the origin that PolyOffset is given: with a non-zero angle, the box's top-left
        /// corner turned about the box centre by shapeInfo.angle degrees, in page coordinates. With
        /// angle 0 it returns pos unchanged.
        /// </summary>
        private System.Drawing.Point GetAnglePoint(System.Drawing.Point pos, Size siz, ShapeInfo shapeInfo)
        {
            System.Drawing.Point pointAngle = pos;
            if (shapeInfo.angle != 0)
            {
                System.Drawing.Point[] currentPoint = new System.Drawing.Point[2];
                currentPoint[0].X = siz.Width / 2;
                currentPoint[0].Y = siz.Height / 2;
                currentPoint[1].X = 0;
                currentPoint[1].Y = 0;
                // Starts from the direction GetRadian reports for the pair centre, top-left corner
                // and adds the angle converted to radians.
                double radian = this.draw.GetRadian(currentPoint, 0) + (((shapeInfo.angle * 2) * this.dblPai) / 360.0);
                // Distance from centre to corner, rounded by adding 0.5 before truncation.
                // Example: a 200 by 100 box gives sqrt(100 * 100 + 50 * 50) = 111.8, stored as
                // 112.
                int radius = (int) (Math.Sqrt(Math.Abs(currentPoint[0].X * currentPoint[0].X) + Math.Abs(currentPoint[0].Y * currentPoint[0].Y)) + 0.5);
                // Adds the rotated corner offset to the centre and then to pos to get page
                // coordinates.
                pointAngle.X = (((int) (Math.Cos(radian) * radius)) + currentPoint[0].X) + pos.X;
                pointAngle.Y = (((int) (Math.Sin(radian) * radius)) + currentPoint[0].Y) + pos.Y;
            }
            return pointAngle;
        }

        /// <summary>
        /// Maps one size code to a head dimension that grows with the line width and has a floor
        /// for each size. nWidth is divided by 12700.0, the number of EMU in a point. Codes 0x10
        /// and 0x40 use the middle formula, 0x20 and 0x80 the large one, and every other code,
        /// including 0, 0x30 and 0xc0, the small one.
        /// </summary>
        private void GetArrowPos(byte ArrowSize, int nWidth, ref double pos)
        {
            switch (ArrowSize)
            {
                case 0x10:
                case 0x40:
                    // Example: a 1 point line (12700) gives 23.88 + 10.41 = 34.29; a zero-width
                    // line gives 23.88, which is raised to the 31.0 floor.
                    pos = 23.88 + ((10.41 * nWidth) / 12700.0);
                    if (pos < 31.0)
                    {
                        pos = 31.0;
                    }
                    break;

                case 0x20:
                case 0x80:
                    // Example: at 1 point, 32.55 + 18.74 = 51.29; any line thin enough to give
                    // less than 46.0 gets 46.0.
                    pos = 32.55 + ((18.74 * nWidth) / 12700.0);
                    if (pos < 46.0)
                    {
                        pos = 46.0;
                    }
                    break;

                default:
                    // Example: at 1 point, 15.6 + 6.24 = 21.84; at half a point (6350), 15.6 +
                    // 3.12 = 18.72 is raised to 19.0.
                    pos = 15.6 + ((6.24 * nWidth) / 12700.0);
                    if (pos < 19.0)
                    {
                        pos = 19.0;
                    }
                    break;
            }
        }

        /// <summary>
        /// Hexagon with points at the left and right mid-heights; the top and bottom edges are
        /// inset from each side by width * yellowPoint1 / 21600. Example: width 216 with
        /// yellowPoint1 5400 gives an inset of 54.
        /// </summary>
        private void Hexagon(Point pos, Size siz, ShapeInfo shapeInfo)
        {
            int nCount = 7;
            int inset = (siz.Width * shapeInfo.yellowPoint1) / 0x5460;
            Point[] currentPoint = new Point[nCount];
            currentPoint[0].X = 0;
            currentPoint[0].Y = siz.Height / 2;
            currentPoint[1].X = inset;
            currentPoint[1].Y = 0;
            currentPoint[2].X = siz.Width - inset;
            currentPoint[2].Y = 0;
            currentPoint[3].X = siz.Width;
            currentPoint[3].Y = siz.Height / 2;
            currentPoint[4].X = siz.Width - inset;
            currentPoint[4].Y = siz.Height;
            currentPoint[5].X = inset;
            currentPoint[5].Y = siz.Height;
            currentPoint[6].X = 0;
            currentPoint[6].Y = siz.Height / 2;
            this.PointCheck(currentPoint, ref nCount);
            this.SegmentDraw(pos, siz, currentPoint, nCount, shapeInfo, 0xff, 100);
        }

        /// <summary>
        /// Triangle with its base along the bottom and its apex on the top edge at x = width *
        /// yellowPoint1 / 21600, so 10800 centres the apex and 0 puts the right angle at the upper
        /// left. Closed by repeating the first point, with no duplicate removal.
        /// </summary>
        private void IsoscelesTriangle(Point pos, Size siz, ShapeInfo shapeInfo)
        {
            int nCount = 4;
            Point[] currentPoint = new Point[nCount];
            currentPoint[0].X = 0;
            currentPoint[0].Y = siz.Height;
            currentPoint[1].X = (siz.Width * shapeInfo.yellowPoint1) / 0x5460;
            currentPoint[1].Y = 0;
            currentPoint[2].X = siz.Width;
            currentPoint[2].Y = siz.Height;
            currentPoint[3].X = 0;
            currentPoint[3].Y = siz.Height;
            this.SegmentDraw(pos, siz, currentPoint, nCount, shapeInfo, 0xff, 100);
        }

        /// <summary>
        /// Single left bracket made of the lower and upper left quarters of an ellipse that is
        /// twice the box width wide and 2 * radiusY high, where radiusY is height * yellowPoint1 /
        /// 21600. Because the ellipse is twice as wide as the box, each quarter spans the whole
        /// width.
        /// </summary>
        private void LeftBrackets(Point pos, Size siz, ShapeInfo shapeInfo)
        {
            int count = 0;
            int nCount = 0;
            int radiusY = siz.Height * shapeInfo.yellowPoint1;
            radiusY /= 0x5460;
            Rectangle rcPie = new Rectangle(0, 0, siz.Width * 2, radiusY * 2);
            Point[] currentPoint = new Point[80];
            Point[] arcPoint = new Point[80];
            this.draw.MakeCircleArc(arcPoint, rcPie, ref count, 90, 180);
            for (int i = 0; i < count; i++)
            {
                currentPoint[nCount].X = arcPoint[i].X;
                // Shifts the 90 to 180 arc down to the bottom of the box; the 180 to 270 arc stays
                // at the top.
                currentPoint[nCount].Y = arcPoint[i].Y + (siz.Height - (radiusY * 2));
                nCount++;
            }
            this.draw.MakeCircleArc(arcPoint, rcPie, ref count, 180, 270);
            for (int i = 0; i < count; i++)
            {
                currentPoint[nCount].X = arcPoint[i].X;
                currentPoint[nCount].Y = arcPoint[i].Y;
                nCount++;
            }
            this.PointCheck(currentPoint, ref nCount);
            this.SegmentDraw(pos, siz, currentPoint, nCount, shapeInfo, 0xff, 100);
        }

        /// <summary>
        /// Single left brace made of four quarter arcs of an ellipse the box width wide and 2 *
        /// radiusY high, ordered bottom end, lower middle, upper middle, top end. radiusY is height
        /// * yellowPoint1 / 21600, and tipY = height * yellowPoint2 / 21600 sets how far down the
        /// middle point sits. Example: height 200 with yellowPoint2 10800 gives tipY 100, the
        /// vertical centre.
        /// </summary>
        private void LeftCurlyBrace(Point pos, Size siz, ShapeInfo shapeInfo)
        {
            int nCount = 0;
            int count = 0;
            int radiusY = (siz.Height * shapeInfo.yellowPoint1) / 0x5460;
            Rectangle rcPie = new Rectangle(0, 0, siz.Width, radiusY * 2);
            Point[] currentPoint = new Point[80];
            Point[] arcPoint = new Point[80];
            int tipY = (siz.Height * shapeInfo.yellowPoint2) / 0x5460;
            this.draw.MakeCircleArc(arcPoint, rcPie, ref count, 90, 180);
            for (int i = 0; i < count; i++)
            {
                // The end arcs move right by half the width and the middle arcs move left by half,
                // so the ends and the point sit on opposite sides of the brace.
                currentPoint[nCount].X = arcPoint[i].X + (siz.Width / 2);
                currentPoint[nCount].Y = (arcPoint[i].Y + siz.Height) - (radiusY * 2);
                nCount++;
            }
            this.draw.MakeCircleArc(arcPoint, rcPie, ref count, 270, 360);
            // Counting down reverses this middle arc so it continues from the end of the previous
            // one.
            for (int i = count - 1; i >= 0; i--)
            {
                currentPoint[nCount].X = arcPoint[i].X - (siz.Width / 2);
                currentPoint[nCount].Y = arcPoint[i].Y + tipY;
                nCount++;
            }
            this.draw.MakeCircleArc(arcPoint, rcPie, ref count, 0, 90);
            for (int i = count - 1; i >= 0; i--)
            {
                currentPoint[nCount].X = arcPoint[i].X - (siz.Width / 2);
                currentPoint[nCount].Y = (arcPoint[i].Y + tipY) - (radiusY * 2);
                nCount++;
            }
            this.draw.MakeCircleArc(arcPoint, rcPie, ref count, 180, 270);
            for (int i = 0; i < count; i++)
            {
                currentPoint[nCount].X = arcPoint[i].X + (siz.Width / 2);
                currentPoint[nCount].Y = arcPoint[i].Y;
                nCount++;
            }
            this.PointCheck(currentPoint, ref nCount);
            this.SegmentDraw(pos, siz, currentPoint, nCount, shapeInfo, 0xff, 100);
        }

        /// <summary>
        /// Page with a folded lower right corner, drawn in three passes. First the body is filled
        /// with its corner cut diagonally from (width, foldY) to (foldX, height). Next the curled
        /// flap over that cut is filled and stroked, and last the body outline is stroked. foldX
        /// and foldY are width and height times yellowPoint1 / 21600, the points where the cut
        /// meets the bottom and right edges.
        /// </summary>
        private void Memo(Point pos, Size siz, ShapeInfo shapeInfo)
        {
            int nCount = 6;
            int foldX = (siz.Width * shapeInfo.yellowPoint1) / 0x5460;
            int foldY = (siz.Height * shapeInfo.yellowPoint1) / 0x5460;
            Point[] currentPoint = new Point[80];
            currentPoint[0] = new Point(0, 0);
            currentPoint[1] = new Point(siz.Width, 0);
            currentPoint[2] = new Point(siz.Width, foldY);
            currentPoint[3] = new Point(foldX, siz.Height);
            currentPoint[4] = new Point(0, siz.Height);
            currentPoint[5] = new Point(0, 0);
            this.PointCheck(currentPoint, ref nCount);
            this.SegmentDraw(pos, siz, currentPoint, nCount, shapeInfo, 1, 100);
            nCount = 0;
            // From here foldX and foldY are reused as the flap's width and height, and foldLeft
            // and foldTop as its upper left corner, which equal the earlier cut positions.
            // Example: 200 by 100 with yellowPoint1 16200 gives cut points 150 and 75, then a flap
            // 50 by 25 whose corner is at (150, 75).
            foldX = siz.Width - foldX;
            foldY = siz.Height - foldY;
            int foldLeft = siz.Width - foldX;
            int foldTop = siz.Height - foldY;
            // The flap starts where the cut meets the right edge. The following points place its
            // curled edge at fixed fractions, out of 756, of the flap size, and it ends where the
            // cut meets the bottom edge before returning to the start.
            currentPoint[nCount] = new Point(siz.Width, foldTop);
            nCount++;
            currentPoint[nCount] = new Point(foldLeft + ((foldX * 704) / 756), foldTop + ((foldY * 26) / 756));
            nCount++;
            currentPoint[nCount] = new Point(foldLeft + ((foldX * 646) / 756), foldTop + ((foldY * 51) / 756));
            nCount++;
            currentPoint[nCount] = new Point(foldLeft + ((foldX * 599) / 756), foldTop + ((foldY * 68) / 756));
            nCount++;
            currentPoint[nCount] = new Point(foldLeft + ((foldX * 565) / 756), foldTop + ((foldY * 79) / 756));
            nCount++;
            currentPoint[nCount] = new Point(foldLeft + ((foldX * 544) / 756), foldTop + ((foldY * 85) / 756));
            nCount++;
            currentPoint[nCount] = new Point(foldLeft + ((foldX * 518) / 756), foldTop + ((foldY * 92) / 756));
            nCount++;
            currentPoint[nCount] = new Point(foldLeft + ((foldX * 491) / 756), foldTop + ((foldY * 98) / 756));
            nCount++;
            currentPoint[nCount] = new Point(foldLeft + ((foldX * 482) / 756), foldTop + ((foldY * 100) / 756));
            nCount++;
            currentPoint[nCount] = new Point(foldLeft + ((foldX * 453) / 756), foldTop + ((foldY * 105) / 756));
            nCount++;
            currentPoint[nCount] = new Point(foldLeft + ((foldX * 440) / 756), foldTop + ((foldY * 107) / 756));
            nCount++;
            currentPoint[nCount] = new Point(foldLeft + ((foldX * 418) / 756), foldTop + ((foldY * 109) / 756));
            nCount++;
            currentPoint[nCount] = new Point(foldLeft + ((foldX * 405) / 756), foldTop + ((foldY * 111) / 756));
            nCount++;
            currentPoint[nCount] = new Point(foldLeft + ((foldX * 359) / 756), foldTop + ((foldY * 110) / 756));
            nCount++;
            currentPoint[nCount] = new Point(foldLeft + ((foldX * 338) / 756), foldTop + ((foldY * 108) / 756));
            nCount++;
            currentPoint[nCount] = new Point(foldLeft + ((foldX * 320) / 756), foldTop + ((foldY * 105) / 756));
            nCount++;
            currentPoint[nCount] = new Point(foldLeft + ((foldX * 302) / 756), foldTop + ((foldY * 101) / 756));
            nCount++;
            currentPoint[nCount] = new Point(foldLeft + ((foldX * 284) / 756), foldTop + ((foldY * 95) / 756));
            nCount++;
            currentPoint[nCount] = new Point(foldLeft + ((foldX * 266) / 756), foldTop + ((foldY * 87) / 756));
            nCount++;
            currentPoint[nCount] = new Point(foldLeft + ((foldX * 235) / 756), foldTop + ((foldY * 68) / 756));
            nCount++;
            currentPoint[nCount] = new Point(foldLeft + ((foldX * 211) / 756), foldTop + ((foldY * 45) / 756));
            nCount++;
            currentPoint[nCount] = new Point(foldLeft + ((foldX * 197) / 756), foldTop + ((foldY * 27) / 756));
            nCount++;
            currentPoint[nCount] = new Point(foldLeft, siz.Height);
            nCount++;
            currentPoint[nCount] = new Point(siz.Width, foldTop);
            nCount++;
            this.PointCheck(currentPoint, ref nCount);
            // Fills the whole flap, including its straight diagonal edge.
            this.SegmentDraw(pos, siz, currentPoint, nCount, shapeInfo, 1, 80);
            // Dropping the closing point leaves the diagonal unstroked in this call; the body
            // outline drawn last strokes that edge.
            nCount--;
            this.SegmentDraw(pos, siz, currentPoint, nCount, shapeInfo, 2, 100);
            // Rebuilds the body outline from the original cut positions, because foldX and foldY
            // were overwritten above.
            nCount = 6;
            foldX = (siz.Width * shapeInfo.yellowPoint1) / 0x5460;
            foldY = (siz.Height * shapeInfo.yellowPoint1) / 0x5460;
            currentPoint[0] = new Point(0, 0);
            currentPoint[1] = new Point(siz.Width, 0);
            currentPoint[2] = new Point(siz.Width, foldY);
            currentPoint[3] = new Point(foldX, siz.Height);
            currentPoint[4] = new Point(0, siz.Height);
            currentPoint[5] = new Point(0, 0);
            this.PointCheck(currentPoint, ref nCount);
            this.SegmentDraw(pos, siz, currentPoint, nCount, shapeInfo, 2, 100);
        }

        /// <summary>
        /// Octagon whose corners are cut by inset, half the shorter side times yellowPoint1 /
        /// 10800. The same inset is used on both axes, so the cuts stay at 45 degrees even on a
        /// non-square box. Example: 100 by 60 with yellowPoint1 6480 gives 30 * 6480 / 10800 = 18.
        /// </summary>
        private void Octagon(Point pos, Size siz, ShapeInfo shapeInfo)
        {
            int nCount = 9;
            int inset = ((siz.Width < siz.Height) ? siz.Width : siz.Height) / 2;
            inset *= shapeInfo.yellowPoint1;
            inset /= 0x2a30;
            Point[] currentPoint = new Point[nCount];
            currentPoint[0].X = 0;
            currentPoint[0].Y = inset;
            currentPoint[1].X = inset;
            currentPoint[1].Y = 0;
            currentPoint[2].X = siz.Width - inset;
            currentPoint[2].Y = 0;
            currentPoint[3].X = siz.Width;
            currentPoint[3].Y = inset;
            currentPoint[4].X = siz.Width;
            currentPoint[4].Y = siz.Height - inset;
            currentPoint[5].X = siz.Width - inset;
            currentPoint[5].Y = siz.Height;
            currentPoint[6].X = inset;
            currentPoint[6].Y = siz.Height;
            currentPoint[7].X = 0;
            currentPoint[7].Y = siz.Height - inset;
            currentPoint[8].X = 0;
            currentPoint[8].Y = inset;
            this.PointCheck(currentPoint, ref nCount);
            this.SegmentDraw(pos, siz, currentPoint, nCount, shapeInfo, 0xff, 100);
        }

        /// <summary>
        /// The top edge is shifted right and the bottom edge left by width * yellowPoint1 / 21600.
        /// Example: width 216 with yellowPoint1 5400 gives 54, so the top runs from 54 to 216 and
        /// the bottom from 0 to 162.
        /// </summary>
        private void Parallelogram(Point pos, Size siz, ShapeInfo shapeInfo)
        {
            int nCount = 5;
            int inset = (siz.Width * shapeInfo.yellowPoint1) / 0x5460;
            Point[] currentPoint = new Point[nCount];
            currentPoint[0].X = 0;
            currentPoint[0].Y = siz.Height;
            currentPoint[1].X = inset;
            currentPoint[1].Y = 0;
            currentPoint[2].X = siz.Width;
            currentPoint[2].Y = 0;
            currentPoint[3].X = siz.Width - inset;
            currentPoint[3].Y = siz.Height;
            currentPoint[4].X = 0;
            currentPoint[4].Y = siz.Height;
            this.PointCheck(currentPoint, ref nCount);
            this.SegmentDraw(pos, siz, currentPoint, nCount, shapeInfo, 0xff, 100);
        }

        /// <summary>
        /// Pentagon with fixed proportions that no adjust value changes: apex at the top centre,
        /// side points at height * 69 / 182 and bottom corners inset by width * 9 / 46 from each
        /// side. Example: 460 by 182 gives side points at y 69 and bottom corners at x 90 and 370.
        /// </summary>
        private void Pentagonal(Point pos, Size siz, ShapeInfo shapeInfo)
        {
            int nCount = 6;
            Point[] currentPoint = new Point[nCount];
            currentPoint[0].X = siz.Width / 2;
            currentPoint[0].Y = 0;
            currentPoint[1].X = siz.Width;
            currentPoint[1].Y = (siz.Height * 0x45) / 0xb6;
            currentPoint[2].X = siz.Width - ((siz.Width * 9) / 0x2e);
            currentPoint[2].Y = siz.Height;
            currentPoint[3].X = (siz.Width * 9) / 0x2e;
            currentPoint[3].Y = siz.Height;
            currentPoint[4].X = 0;
            currentPoint[4].Y = (siz.Height * 0x45) / 0xb6;
            currentPoint[5].X = siz.Width / 2;
            currentPoint[5].Y = 0;
            this.SegmentDraw(pos, siz, currentPoint, nCount, shapeInfo, 0xff, 100);
        }

        /// <summary>
        /// Bevelled frame: a border of min(width, height) * yellowPoint1 / 21600 splits the box
        /// into an inner face and four trapezoids. The five regions are filled one at a time, inner
        /// face first. Outlines follow: the outer rectangle, the inner rectangle, and four
        /// diagonals that join their corners.
        /// </summary>
        private void PictureFrame(Point pos, Size siz, ShapeInfo shapeInfo)
        {
            int nCount = 5;
            int border = ((siz.Width < siz.Height) ? siz.Width : siz.Height) * shapeInfo.yellowPoint1;
            border /= 0x5460;
            Point[] currentPoint = new Point[5];
            currentPoint[0] = new Point(border, border);
            currentPoint[1] = new Point(siz.Width - border, border);
            currentPoint[2] = new Point(siz.Width - border, siz.Height - border);
            currentPoint[3] = new Point(border, siz.Height - border);
            currentPoint[4] = new Point(border, border);
            this.PointCheck(currentPoint, ref nCount);
            this.SegmentDraw(pos, siz, currentPoint, nCount, shapeInfo, 1, 100);
            nCount = 5;
            currentPoint[0] = new Point(border, border);
            currentPoint[1] = new Point(0, 0);
            currentPoint[2] = new Point(siz.Width, 0);
            currentPoint[3] = new Point(siz.Width - border, border);
            currentPoint[4] = new Point(border, border);
            this.PointCheck(currentPoint, ref nCount);
            this.SegmentDraw(pos, siz, currentPoint, nCount, shapeInfo, 1, 120);
            nCount = 5;
            currentPoint[0] = new Point(0, 0);
            currentPoint[1] = new Point(border, border);
            currentPoint[2] = new Point(border, siz.Height - border);
            currentPoint[3] = new Point(0, siz.Height);
            currentPoint[4] = new Point(0, 0);
            this.PointCheck(currentPoint, ref nCount);
            this.SegmentDraw(pos, siz, currentPoint, nCount, shapeInfo, 1, 140);
            nCount = 5;
            currentPoint[0] = new Point(0, siz.Height);
            currentPoint[1] = new Point(border, siz.Height - border);
            currentPoint[2] = new Point(siz.Width - border, siz.Height - border);
            currentPoint[3] = new Point(siz.Width, siz.Height);
            currentPoint[4] = new Point(0, siz.Height);
            this.PointCheck(currentPoint, ref nCount);
            this.SegmentDraw(pos, siz, currentPoint, nCount, shapeInfo, 1, 80);
            nCount = 5;
            currentPoint[0] = new Point(siz.Width, 0);
            currentPoint[1] = new Point(siz.Width, siz.Height);
            currentPoint[2] = new Point(siz.Width - border, siz.Height - border);
            currentPoint[3] = new Point(siz.Width - border, border);
            currentPoint[4] = new Point(siz.Width, 0);
            this.PointCheck(currentPoint, ref nCount);
            this.SegmentDraw(pos, siz, currentPoint, nCount, shapeInfo, 1, 60);
            nCount = 5;
            currentPoint[0] = new Point(0, 0);
            currentPoint[1] = new Point(siz.Width, 0);
            currentPoint[2] = new Point(siz.Width, siz.Height);
            currentPoint[3] = new Point(0, siz.Height);
            currentPoint[4] = new Point(0, 0);
            this.PointCheck(currentPoint, ref nCount);
            this.SegmentDraw(pos, siz, currentPoint, nCount, shapeInfo, 2, 100);
            nCount = 5;
            currentPoint[0] = new Point(border, border);
            currentPoint[1] = new Point(siz.Width - border, border);
            currentPoint[2] = new Point(siz.Width - border, siz.Height - border);
            currentPoint[3] = new Point(border, siz.Height - border);
            currentPoint[4] = new Point(border, border);
            this.PointCheck(currentPoint, ref nCount);
            this.SegmentDraw(pos, siz, currentPoint, nCount, shapeInfo, 2, 100);
            // Each two-point segment runs from an outer corner to the matching inner corner and
            // skips duplicate removal.
            currentPoint[0] = new Point(0, 0);
            currentPoint[1] = new Point(border, border);
            this.SegmentDraw(pos, siz, currentPoint, 2, shapeInfo, 2, 100);
            currentPoint[0] = new Point(0, siz.Height);
            currentPoint[1] = new Point(border, siz.Height - border);
            this.SegmentDraw(pos, siz, currentPoint, 2, shapeInfo, 2, 100);
            currentPoint[0] = new Point(siz.Width, siz.Height);
            currentPoint[1] = new Point(siz.Width - border, siz.Height - border);
            this.SegmentDraw(pos, siz, currentPoint, 2, shapeInfo, 2, 100);
            currentPoint[0] = new Point(siz.Width, 0);
            currentPoint[1] = new Point(siz.Width - border, border);
            this.SegmentDraw(pos, siz, currentPoint, 2, shapeInfo, 2, 100);
        }

        /// <summary>
        /// Removes, in place, each point equal to the one before it, shifting the rest down and
        /// reducing count. Only pairs starting before index count - 2 are tested, so the last
        /// point's value always survives and lists of fewer than three points are left alone.
        /// Example: A, A, B, C (count 4) becomes A, B, C with count 3, and the slot past count
        /// keeps a stale C.
        /// </summary>
        private void PointCheck(Point[] pt, ref int count)
        {
            for (int i = 0; i < (count - 2); i++)
            {
                if ((pt[i].X == pt[i + 1].X) && (pt[i].Y == pt[i + 1].Y))
                {
                    for (int j = i; j < (count - 1); j++)
                    {
                        pt[j] = pt[j + 1];
                    }
                    count -= 1;
                    // Steps back so the same index is tested again against the point that just
                    // moved into it, which catches runs of three or more equal points.
                    i--;
                }
            }
        }

        /// <summary>
        /// Plain rectangle filling the box, closed by repeating the first corner.
        /// </summary>
        private void QuadrangleDraw(Point pos, Size siz, ShapeInfo shapeInfo)
        {
            int nCount = 5;
            Point[] currentPoint = new Point[nCount];
            currentPoint[0].X = 0;
            currentPoint[0].Y = 0;
            currentPoint[1].X = siz.Width;
            currentPoint[1].Y = 0;
            currentPoint[2].X = siz.Width;
            currentPoint[2].Y = siz.Height;
            currentPoint[3].X = 0;
            currentPoint[3].Y = siz.Height;
            currentPoint[4].X = 0;
            currentPoint[4].Y = 0;
            this.SegmentDraw(pos, siz, currentPoint, nCount, shapeInfo, 0xff, 100);
        }

        /// <summary>
        /// Box drawn with a receding top and right face of depth min(width, height) * yellowPoint1
        /// / 21600. The front, top and right faces are filled in that order. The three outline
        /// calls then stroke the front rectangle, the top face's three outer edges and the right
        /// face's two outer edges, so each edge is stroked once.
        /// </summary>
        private void Rectangular(Point pos, Size siz, ShapeInfo shapeInfo)
        {
            int nCount = 5;
            int depth = ((siz.Width < siz.Height) ? siz.Width : siz.Height) * shapeInfo.yellowPoint1;
            depth /= 0x5460;
            Point[] currentPoint = new Point[5];
            currentPoint[0] = new Point(0, depth);
            currentPoint[1] = new Point(siz.Width - depth, depth);
            currentPoint[2] = new Point(siz.Width - depth, siz.Height);
            currentPoint[3] = new Point(0, siz.Height);
            currentPoint[4] = new Point(0, depth);
            this.PointCheck(currentPoint, ref nCount);
            this.SegmentDraw(pos, siz, currentPoint, nCount, shapeInfo, 1, 100);
            nCount = 5;
            currentPoint[0] = new Point(depth, 0);
            currentPoint[1] = new Point(siz.Width, 0);
            currentPoint[2] = new Point(siz.Width - depth, depth);
            currentPoint[3] = new Point(0, depth);
            currentPoint[4] = new Point(depth, 0);
            this.PointCheck(currentPoint, ref nCount);
            this.SegmentDraw(pos, siz, currentPoint, nCount, shapeInfo, 1, 120);
            nCount = 5;
            currentPoint[0] = new Point(siz.Width, 0);
            currentPoint[1] = new Point(siz.Width - depth, depth);
            currentPoint[2] = new Point(siz.Width - depth, siz.Height);
            currentPoint[3] = new Point(siz.Width, siz.Height - depth);
            currentPoint[4] = new Point(siz.Width, 0);
            this.PointCheck(currentPoint, ref nCount);
            this.SegmentDraw(pos, siz, currentPoint, nCount, shapeInfo, 1, 80);
            // The outline passes reuse the array without duplicate removal and give explicit
            // counts of 5, 4 and 3.
            currentPoint[0] = new Point(0, depth);
            currentPoint[1] = new Point(siz.Width - depth, depth);
            currentPoint[2] = new Point(siz.Width - depth, siz.Height);
            currentPoint[3] = new Point(0, siz.Height);
            currentPoint[4] = new Point(0, depth);
            this.SegmentDraw(pos, siz, currentPoint, 5, shapeInfo, 2, 100);
            currentPoint[0] = new Point(0, depth);
            currentPoint[1] = new Point(depth, 0);
            currentPoint[2] = new Point(siz.Width, 0);
            currentPoint[3] = new Point(siz.Width - depth, depth);
            this.SegmentDraw(pos, siz, currentPoint, 4, shapeInfo, 2, 100);
            currentPoint[0] = new Point(siz.Width, 0);
            currentPoint[1] = new Point(siz.Width, siz.Height - depth);
            currentPoint[2] = new Point(siz.Width - depth, siz.Height);
            this.SegmentDraw(pos, siz, currentPoint, 3, shapeInfo, 2, 100);
        }

        /// <summary>
        /// Mirror of LeftBrackets: the upper and lower right quarters of an ellipse twice the box
        /// width wide are shifted left by the width and traced top to bottom.
        /// </summary>
        private void RightBrackets(Point pos, Size siz, ShapeInfo shapeInfo)
        {
            int count = 0;
            int nCount = 0;
            int height = siz.Height;
            height *= shapeInfo.yellowPoint1;
            height /= 0x5460;
            Rectangle rcPie = new Rectangle(0, 0, siz.Width * 2, height * 2);
            Point[] currentPoint = new Point[80];
            Point[] arcPoint = new Point[80];
            this.draw.MakeCircleArc(arcPoint, rcPie, ref count, 270, 360);
            for (int i = 0; i < count; i++)
            {
                currentPoint[nCount].X = arcPoint[i].X - siz.Width;
                currentPoint[nCount].Y = arcPoint[i].Y;
                nCount++;
            }
            this.draw.MakeCircleArc(arcPoint, rcPie, ref count, 0, 90);
            for (int i = 0; i < count; i++)
            {
                currentPoint[nCount].X = arcPoint[i].X - siz.Width;
                currentPoint[nCount].Y = (arcPoint[i].Y + siz.Height) - (height * 2);
                nCount++;
            }
            this.PointCheck(currentPoint, ref nCount);
            this.SegmentDraw(pos, siz, currentPoint, nCount, shapeInfo, 0xff, 100);
        }

        /// <summary>
        /// Mirror of LeftCurlyBrace: the ends shift left by half the width and the middle arcs
        /// right by half. The path runs top end, upper middle, lower middle, bottom end, and tipY =
        /// height * yellowPoint2 / 21600 places the point.
        /// </summary>
        private void RightCurlyBrace(Point pos, Size siz, ShapeInfo shapeInfo)
        {
            int nCount = 0;
            int count = 0;
            int radiusY = (siz.Height * shapeInfo.yellowPoint1) / 0x5460;
            Rectangle rcPie = new Rectangle(0, 0, siz.Width, radiusY * 2);
            Point[] currentPoint = new Point[80];
            Point[] arcPoint = new Point[80];
            int tipY = (siz.Height * shapeInfo.yellowPoint2) / 0x5460;
            this.draw.MakeCircleArc(arcPoint, rcPie, ref count, 270, 360);
            for (int i = 0; i < count; i++)
            {
                currentPoint[nCount].X = arcPoint[i].X - (siz.Width / 2);
                currentPoint[nCount].Y = arcPoint[i].Y;
                nCount++;
            }
            this.draw.MakeCircleArc(arcPoint, rcPie, ref count, 90, 180);
            for (int i = count - 1; i >= 0; i--)
            {
                currentPoint[nCount].X = arcPoint[i].X + (siz.Width / 2);
                currentPoint[nCount].Y = (arcPoint[i].Y + tipY) - (radiusY * 2);
                nCount++;
            }
            this.draw.MakeCircleArc(arcPoint, rcPie, ref count, 180, 270);
            for (int i = count - 1; i >= 0; i--)
            {
                currentPoint[nCount].X = arcPoint[i].X + (siz.Width / 2);
                currentPoint[nCount].Y = arcPoint[i].Y + tipY;
                nCount++;
            }
            this.draw.MakeCircleArc(arcPoint, rcPie, ref count, 0, 90);
            for (int i = 0; i < count; i++)
            {
                currentPoint[nCount].X = arcPoint[i].X - (siz.Width / 2);
                currentPoint[nCount].Y = (arcPoint[i].Y + siz.Height) - (radiusY * 2);
                nCount++;
            }
            this.PointCheck(currentPoint, ref nCount);
            this.SegmentDraw(pos, siz, currentPoint, nCount, shapeInfo, 0xff, 100);
        }

        /// <summary>
        /// Right angle at the lower left: top-left, bottom-right, bottom-left, then back to
        /// top-left.
        /// </summary>
        private void RightTriangle(Point pos, Size siz, ShapeInfo shapeInfo)
        {
            int nCount = 4;
            Point[] currentPoint = new Point[nCount];
            currentPoint[0].X = 0;
            currentPoint[0].Y = 0;
            currentPoint[1].X = siz.Width;
            currentPoint[1].Y = siz.Height;
            currentPoint[2].X = 0;
            currentPoint[2].Y = siz.Height;
            currentPoint[3].X = 0;
            currentPoint[3].Y = 0;
            this.SegmentDraw(pos, siz, currentPoint, nCount, shapeInfo, 0xff, 100);
        }

        /// <summary>
        /// Diamond through the midpoints of the four sides, starting and ending at the top centre.
        /// </summary>
        private void Rhombic(Point pos, Size siz, ShapeInfo shapeInfo)
        {
            int nCount = 5;
            Point[] currentPoint = new Point[nCount];
            currentPoint[0].X = siz.Width / 2;
            currentPoint[0].Y = 0;
            currentPoint[1].X = siz.Width;
            currentPoint[1].Y = siz.Height / 2;
            currentPoint[2].X = siz.Width / 2;
            currentPoint[2].Y = siz.Height;
            currentPoint[3].X = 0;
            currentPoint[3].Y = siz.Height / 2;
            currentPoint[4].X = siz.Width / 2;
            currentPoint[4].Y = 0;
            this.SegmentDraw(pos, siz, currentPoint, nCount, shapeInfo, 0xff, 100);
        }

        /// <summary>
        /// Places a shape-local point list on the page and draws it. mode selects the passes: bit 1
        /// fills and bit 2 strokes, so 1 is fill only, 2 outline only and 0xff both; within one
        /// call the fill always comes before the outline. Each pass also needs a non-negative
        /// style, so a negative fill or line style suppresses that pass whatever the mode.
        /// </summary>
        private void SegmentDraw(Point pos, Size siz, Point[] pto, int cnt, ShapeInfo shapeInfo, byte mode, int per)
        {
            // Copies the first cnt points so each call starts from unplaced coordinates. Callers
            // such as Cylinder and Memo pass the same array to a fill call and then to an outline
            // call.
            Point[] pt = new Point[cnt];
            for (int i = 0; i < cnt; i++)
            {
                pt[i] = pto[i];
            }
            Point anglePoint = this.GetAnglePoint(pos, siz, shapeInfo);
            // Moves the copied points to the rotated origin and passes the angle to the parent's
            // PolyOffset, which performs the actual transform.
            this.draw.PolyOffset(anglePoint.X, anglePoint.Y, shapeInfo.angle, pt, cnt);
            if ((shapeInfo.shapeFill.style >= 0) && ((mode & 1) != 0))
            {
                Color foreColor = shapeInfo.shapeFill.foreColor;
                int nLineWide = 0;
                int nCount = cnt;
                // When the line style's 0xf0 bits equal 0x10, the fill gets no line allowance.
                // Otherwise half the raw line width, converted by ConvertValue, is passed to
                // MakePolyPoint.
                if ((shapeInfo.shapeLine.style & 0xf0) != 0x10)
                {
                    nLineWide = this.draw.ConvertValue((uint) shapeInfo.shapeLine.width / 2u);
                }
                // nCount is passed by reference, and the polygon is drawn with whatever length
                // MakePolyPoint leaves in it rather than cnt.
                Point[] fillPoint = this.draw.MakePolyPoint(pt, ref nCount, false, nLineWide, false);
                this.draw.PolygonEx(fillPoint, nCount, shapeInfo.shapeFill.style, foreColor, shapeInfo.shapeFill.backColor);
            }
            if ((shapeInfo.shapeLine.style >= 0) && ((mode & 2) != 0))
            {
                // The outline uses the placed points directly, not the MakePolyPoint result.
                this.draw.PolylineEx(pt, cnt, shapeInfo.shapeLine.width, shapeInfo.shapeLine.style, shapeInfo.shapeLine.foreColor, shapeInfo.shapeLine.backColor, null);
            }
        }

        /// <summary>
        /// Trapezoid inset by width * yellowPoint1 / 21600 on one edge. With rotation true (XLSX
        /// path) the top edge is the short one; with false (XLS path) the bottom edge is.
        /// </summary>
        private void Trapezoid(Point pos, Size siz, ShapeInfo shapeInfo, bool rotation)
        {
            int nCount = 5;
            int inset = (siz.Width * shapeInfo.yellowPoint1) / 0x5460;
            Point[] currentPoint = new Point[nCount];
            if (rotation)
            {
                currentPoint[0].X = inset;
                currentPoint[0].Y = 0;
                currentPoint[1].X = siz.Width - inset;
                currentPoint[1].Y = 0;
                currentPoint[2].X = siz.Width;
                currentPoint[2].Y = siz.Height;
                currentPoint[3].X = 0;
                currentPoint[3].Y = siz.Height;
                currentPoint[4].X = inset;
                currentPoint[4].Y = 0;
            }
            else
            {
                currentPoint[0].X = 0;
                currentPoint[0].Y = 0;
                currentPoint[1].X = siz.Width;
                currentPoint[1].Y = 0;
                currentPoint[2].X = siz.Width - inset;
                currentPoint[2].Y = siz.Height;
                currentPoint[3].X = inset;
                currentPoint[3].Y = siz.Height;
                currentPoint[4].X = 0;
                currentPoint[4].Y = 0;
            }
            this.PointCheck(currentPoint, ref nCount);
            this.SegmentDraw(pos, siz, currentPoint, nCount, shapeInfo, 0xff, 100);
        }

        /// <summary>
        /// Draws a straight line from pos to pos + siz; siz may be negative, so the end can lie
        /// above or left of the start. A positive angle rotates the line about its midpoint, and
        /// optional start and end arrowheads are added. Both heads are drawn before the shaft,
        /// whose ends are pulled back inside filled and open heads.
        /// </summary>
        private void XlsLineDraw(Point pos, Size siz, ShapeInfo shapeInfo)
        {
            Point[] currentPoint = new Point[2];
            Point[] point = new Point[2];
            Point[] linePoint = new Point[2];
            currentPoint[0].X = pos.X;
            currentPoint[0].Y = pos.Y;
            currentPoint[1].X = pos.X + siz.Width;
            currentPoint[1].Y = pos.Y + siz.Height;
            double radian = this.draw.GetRadian(currentPoint, 0);
            int dx = Math.Abs(currentPoint[0].X - currentPoint[1].X);
            int dy = Math.Abs(currentPoint[0].Y - currentPoint[1].Y);
            // Length truncated to an integer. Example: a 300 by 400 box gives 500.
            int length = (int) Math.Sqrt((dx * dx) + (dy * dy));
            int angle = shapeInfo.angle;
            // Negative angles above -360 are made positive, so -90 rotates the same way as 90;
            // -360 or less stays negative and skips the rotation below.
            if ((angle < 0) && (angle > -360))
            {
                angle = -angle;
            }
            if (angle > 0)
            {
                // Midpoint of the unrotated line, around which the rotated endpoints are placed.
                System.Drawing.Point center = new System.Drawing.Point((currentPoint[0].X + currentPoint[1].X) / 2, (currentPoint[0].Y + currentPoint[1].Y) / 2);
                // (angle * 2 + 360) * pi / 360 is the angle in radians plus pi: the start goes
                // half a length back from the midpoint and the end half a length forward, both
                // turned by angle. length / 2 is integer division, so an odd length such as 501
                // ends up 500 long.
                currentPoint[0].X = (int) ((Math.Cos(radian + (((angle * 2) + 360) * (this.dblPai / 360.0))) * (length / 2)) + center.X);
                currentPoint[0].Y = (int) ((Math.Sin(radian + (((angle * 2) + 360) * (this.dblPai / 360.0))) * (length / 2)) + center.Y);
                currentPoint[1].X = (int) ((Math.Cos(radian + ((angle * 2) * (this.dblPai / 360.0))) * (length / 2)) + center.X);
                currentPoint[1].Y = (int) ((Math.Sin(radian + ((angle * 2) * (this.dblPai / 360.0))) * (length / 2)) + center.Y);
            }
            if (shapeInfo.shapeLine.arrowStyleS != 0)
            {
                double arrowLengthS = 0.0;
                double arrowWidthS = 0.0;
                // Bits 0xc0 of the size byte pick the head length and bits 0x30 pick its width,
                // and both grow with the line width.
                this.GetArrowPos((byte) (shapeInfo.shapeLine.arrowSizeS & 0xc0), shapeInfo.shapeLine.width, ref arrowLengthS);
                this.GetArrowPos((byte) (shapeInfo.shapeLine.arrowSizeS & 0x30), shapeInfo.shapeLine.width, ref arrowWidthS);
                // Multiplying by 12700 / 300 * 72, which is 3048, scales the GetArrowPos figure
                // before ConvertValue; example: 19.0 becomes 57912. The uint cast truncates any
                // fraction.
                arrowLengthS = this.draw.ConvertValue((uint) (((arrowLengthS * 12700.0) / 300.0) * 72.0));
                arrowWidthS = this.draw.ConvertValue((uint) (((arrowWidthS * 12700.0) / 300.0) * 72.0));
                if (angle > 0)
                {
                    // The base lies arrowLengthS along the rotated direction from the rotated
                    // start, and the tip is the start itself. ArrowHead receives false, so it
                    // turns the direction round to point back at the start.
                    point[0] = new Point(((int) (Math.Cos(radian + ((angle * 2) * (this.dblPai / 360.0))) * arrowLengthS)) + currentPoint[0].X, ((int) (Math.Sin(radian + ((angle * 2) * (this.dblPai / 360.0))) * arrowLengthS)) + currentPoint[0].Y);
                    point[1] = currentPoint[0];
                    this.ArrowHead(shapeInfo, point, (int) arrowLengthS, (int) arrowWidthS, radian + ((angle * 2) * (this.dblPai / 360.0)), false);
                }
                else
                {
                    // Unrotated, currentPoint[0] still equals pos, so measuring from pos gives the
                    // same base.
                    point[0] = new Point(((int) (Math.Cos(radian) * arrowLengthS)) + pos.X, ((int) (Math.Sin(radian) * arrowLengthS)) + pos.Y);
                    point[1] = currentPoint[0];
                    this.ArrowHead(shapeInfo, point, (int) arrowLengthS, (int) arrowWidthS, radian, false);
                }
                // A filled head (1) starts the shaft 3 units short of its base, inside the head,
                // and an open head (5) starts it two thirds of the head length in; other kinds
                // leave it at the tip. Example: arrowLengthS 30 starts a kind 1 shaft 27 from the
                // start and a kind 5 shaft 20 from it.
                switch ((shapeInfo.shapeLine.arrowStyleS & 0xf))
                {
                    case 1:
                        if (angle <= 0)
                        {
                            linePoint[0] = new Point((int) (Math.Cos(radian) * (arrowLengthS - 3.0)) + pos.X, (int) (Math.Sin(radian) * (arrowLengthS - 3.0)) + pos.Y);
                        }
                        else
                        {
                            linePoint[0] = new Point(((int) (Math.Cos(radian + ((angle * 2) * (this.dblPai / 360.0))) * (arrowLengthS - 3.0))) + currentPoint[0].X, ((int) (Math.Sin(radian + ((angle * 2) * (this.dblPai / 360.0))) * (arrowLengthS - 3.0))) + currentPoint[0].Y);
                        }
                        break;

                    case 5:
                        if (angle <= 0)
                        {
                            linePoint[0] = new Point((int) (Math.Cos(radian) * ((arrowLengthS * 2.0) / 3.0)) + pos.X, (int) (Math.Sin(radian) * ((arrowLengthS * 2.0) / 3.0)) + pos.Y);
                        }
                        else
                        {
                            linePoint[0] = new Point(((int) (Math.Cos(radian + ((angle * 2) * (this.dblPai / 360.0))) * ((arrowLengthS * 2.0) / 3.0))) + currentPoint[0].X, ((int) (Math.Sin(radian + ((angle * 2) * (this.dblPai / 360.0))) * ((arrowLengthS * 2.0) / 3.0))) + currentPoint[0].Y);
                        }
                        break;

                    default:
                        linePoint[0] = currentPoint[0];
                        break;
                }
            }
            else
            {
                linePoint[0] = currentPoint[0];
            }
            if (shapeInfo.shapeLine.arrowStyleE != 0)
            {
                double arrowLengthE = 0.0;
                double arrowWidthE = 0.0;
                this.GetArrowPos((byte) (shapeInfo.shapeLine.arrowSizeE & 0xc0), shapeInfo.shapeLine.width, ref arrowLengthE);
                this.GetArrowPos((byte) (shapeInfo.shapeLine.arrowSizeE & 0x30), shapeInfo.shapeLine.width, ref arrowWidthE);
                arrowLengthE = this.draw.ConvertValue((uint) (((arrowLengthE * 12700.0) / 300.0) * 72.0));
                // The end head gets the same size lookup and scaling as the start head, from its
                // own size byte.
                arrowWidthE = this.draw.ConvertValue((uint) (((arrowWidthE * 12700.0) / 300.0) * 72.0));
                if (angle > 0)
                {
                    // The end head's base lies length - arrowLengthE from the rotated start along
                    // the rotated direction, and its tip is the end point.
                    point[0] = new Point(((int) (Math.Cos(radian + ((angle * 2) * (this.dblPai / 360.0))) * (length - arrowLengthE))) + currentPoint[0].X, ((int) (Math.Sin(radian + ((angle * 2) * (this.dblPai / 360.0))) * (length - arrowLengthE))) + currentPoint[0].Y);
                    point[1] = currentPoint[1];
                    this.ArrowHead(shapeInfo, point, (int) arrowLengthE, (int) arrowWidthE, radian + ((angle * 2) * (this.dblPai / 360.0)), true);
                }
                else
                {
                    point[0] = new Point(((int) (Math.Cos(radian) * (length - arrowLengthE))) + pos.X, ((int) (Math.Sin(radian) * (length - arrowLengthE))) + pos.Y);
                    point[1] = currentPoint[1];
                    this.ArrowHead(shapeInfo, point, (int) arrowLengthE, (int) arrowWidthE, radian, true);
                }
                // Mirrors the start case: kind 1 ends the shaft 3 units past the head's base, and
                // kind 5 ends it two thirds of the head length back from the tip.
                switch ((shapeInfo.shapeLine.arrowStyleE & 0xf))
                {
                    case 1:
                        if (angle <= 0)
                        {
                            linePoint[1] = new Point((int) (Math.Cos(radian) * ((length - arrowLengthE) + 3.0)) + pos.X, (int) (Math.Sin(radian) * ((length - arrowLengthE) + 3.0)) + pos.Y);
                        }
                        else
                        {
                            linePoint[1] = new Point(((int) (Math.Cos(radian + ((angle * 2) * (this.dblPai / 360.0))) * ((length - arrowLengthE) + 3.0))) + currentPoint[0].X, ((int) (Math.Sin(radian + ((angle * 2) * (this.dblPai / 360.0))) * ((length - arrowLengthE) + 3.0))) + currentPoint[0].Y);
                        }
                        break;

                    case 5:
                        if (angle <= 0)
                        {
                            linePoint[1] = new Point((int) (Math.Cos(radian) * (length - ((arrowLengthE * 2.0) / 3.0))) + pos.X, (int) (Math.Sin(radian) * (length - ((arrowLengthE * 2.0) / 3.0))) + pos.Y);
                        }
                        else
                        {
                            linePoint[1] = new Point(((int) (Math.Cos(radian + ((angle * 2) * (this.dblPai / 360.0))) * (length - ((arrowLengthE * 2.0) / 3.0)))) + currentPoint[0].X, ((int) (Math.Sin(radian + ((angle * 2) * (this.dblPai / 360.0))) * (length - ((arrowLengthE * 2.0) / 3.0)))) + currentPoint[0].Y);
                        }
                        break;

                    default:
                        linePoint[1] = currentPoint[1];
                        break;
                }
            }
            else
            {
                linePoint[1] = currentPoint[1];
            }
            // The shaft is skipped when the low four bits of the line style are zero, even though
            // any arrowheads above have already been drawn.
            if ((shapeInfo.shapeLine.style & 15) != 0)
            {
                this.draw.PolylineEx(linePoint, 2, shapeInfo.shapeLine.width, shapeInfo.shapeLine.style, shapeInfo.shapeLine.foreColor, shapeInfo.shapeLine.backColor, null);
            }
        }

        /// <summary>
        /// XLS path: normalises rc into a position and size, adjusts a line's arrowheads from its
        /// stored angle, swaps width and height for shapes turned by roughly a quarter turn, and
        /// dispatches on the XLS shape code. Unlisted codes draw nothing, but the ViewGraphics swap
        /// and restore still happen.
        /// </summary>
        private void XlsShapeDraw(ViewGraphics g, Rectangle rc, ShapeInfo shapeInfo, bool flg)
        {
            // Size is the absolute corner difference and pos the smaller coordinate on each axis.
            // Example: rc (300, 50, 100, 150) gives pos (100, 50) and size 200 by 100.
            Size size = new Size(Math.Abs(rc.Width - rc.X), Math.Abs(rc.Height - rc.Y));
            Point pos = new Point(Math.Min(rc.X, rc.Width), Math.Min(rc.Y, rc.Height));
            // Saves the parent's ViewGraphics and points it at g, because every helper draws
            // through the parent.
            ViewGraphics viewGraphics = this.draw.ViewGraphics;
            this.draw.ViewGraphics = g;
            // Line shapes keep the signed corner difference, so the line runs from (rc.X, rc.Y) to
            // (rc.Width, rc.Height) as stored, in either direction.
            if (shapeInfo.shapeType == 0x142)
            {
                pos.X = rc.X;
                pos.Y = rc.Y;
                size.Width = rc.Width - rc.X;
                size.Height = rc.Height - rc.Y;
                // An angle from 0xfe99 to 0xffff is a negative value held as an unsigned 16-bit
                // number, and casting to short recovers it. Example: 0xffa6 (65446) becomes -90
                // and 0xfe99 becomes -359.
                if ((shapeInfo.angle >= 0xfe99) && (shapeInfo.angle <= 0xffff))
                {
                    shapeInfo.angle = (short) (shapeInfo.angle & 65535);
                    // Near -90 and -270 the start and end arrow settings trade places. Example:
                    // -90 lies in -135..-46, so the settings stored for the start are applied at
                    // the end point and the reverse.
                    if ((((shapeInfo.angle <= -46) && (shapeInfo.angle >= -135)) || ((shapeInfo.angle <= -226) && (shapeInfo.angle >= -315))))
                    {
                        byte arrowSizeS = shapeInfo.shapeLine.arrowSizeS;
                        byte arrowStyleS = shapeInfo.shapeLine.arrowStyleS;
                        shapeInfo.shapeLine.arrowSizeS = shapeInfo.shapeLine.arrowSizeE;
                        shapeInfo.shapeLine.arrowStyleS = shapeInfo.shapeLine.arrowStyleE;
                        shapeInfo.shapeLine.arrowSizeE = arrowSizeS;
                        shapeInfo.shapeLine.arrowStyleE = arrowStyleS;
                    }
                }
            }
            // Unless flg is set, an angle in 45..134 or 225..314, or in the negative ranges
            // -135..-46 and -315..-226, swaps width and height about the box centre. Turning the
            // result by the angle in SegmentDraw then brings it back over the stored box. Example:
            // pos (0,0) with 200 by 100 becomes pos (50,-50) with 100 by 200, keeping the centre
            // at (100,50).
            if (!flg && ((((shapeInfo.angle >= 45) && (shapeInfo.angle <= 0x86)) || ((shapeInfo.angle >= 0xe1) && (shapeInfo.angle <= 0x13a))) || ((shapeInfo.angle <= -46) && (shapeInfo.angle >= -135)) || ((shapeInfo.angle <= -226) && (shapeInfo.angle >= -315))))
            {
                pos.X += (size.Width / 2) - (size.Height / 2);
                pos.Y += (size.Height / 2) - (size.Width / 2);
                int width = size.Width;
                size.Width = size.Height;
                size.Height = width;
            }
            switch (shapeInfo.shapeType)
            {
                // Code 0x142 is the line case and the only code for which the signed size was kept
                // above.
                case 0x142:
                    this.XlsLineDraw(pos, size, shapeInfo);
                    break;

                case 0x4b2:
                    // This code forces fill style 0xff before drawing a rectangle; being
                    // non-negative, it makes SegmentDraw fill the shape.
                    shapeInfo.shapeFill.style = 0xff;
                    this.QuadrangleDraw(pos, size, shapeInfo);
                    break;

                // Two codes share the plain rectangle.
                case 0x12:
                case 0xca2:
                    this.QuadrangleDraw(pos, size, shapeInfo);
                    break;

                case 0x22:
                    this.CornerQuadrangle(pos, size, shapeInfo);
                    break;

                case 0x72:
                    this.Parallelogram(pos, size, shapeInfo);
                    break;

                // The XLS trapezoid passes false, so its bottom edge is the short one.
                case 130:
                    this.Trapezoid(pos, size, shapeInfo, false);
                    break;

                case 0x42:
                    this.Rhombic(pos, size, shapeInfo);
                    break;

                case 0xa2:
                    this.Octagon(pos, size, shapeInfo);
                    break;

                case 0x52:
                    this.IsoscelesTriangle(pos, size, shapeInfo);
                    break;

                case 0x62:
                    this.RightTriangle(pos, size, shapeInfo);
                    break;

                case 0x32:
                    this.Ellipse(pos, size, shapeInfo);
                    break;

                case 0x92:
                    this.Hexagon(pos, size, shapeInfo);
                    break;

                case 0xb2:
                    this.CrissCross(pos, size, shapeInfo);
                    break;

                case 0x382:
                    this.Pentagonal(pos, size, shapeInfo);
                    break;

                case 0x162:
                    this.Cylinder(pos, size, shapeInfo);
                    break;

                case 0x102:
                    this.Rectangular(pos, size, shapeInfo);
                    break;

                case 0x542:
                    this.PictureFrame(pos, size, shapeInfo);
                    break;

                case 0x412:
                    this.Memo(pos, size, shapeInfo);
                    break;

                case 0xb92:
                    this.Brackets(pos, size, shapeInfo);
                    break;

                case 0xba2:
                    this.CurlyBrace(pos, size, shapeInfo);
                    break;

                case 0x152:
                    this.Broach(pos, size, shapeInfo);
                    break;

                case 0x552:
                    this.LeftBrackets(pos, size, shapeInfo);
                    break;

                case 0x562:
                    this.RightBrackets(pos, size, shapeInfo);
                    break;
            }
            // Restores the ViewGraphics saved before the switch.
            this.draw.ViewGraphics = viewGraphics;
        }

        /// <summary>
        /// XLSX line: the same geometry and arrowhead handling as XlsLineDraw, but the angle is
        /// first brought into 0..359 and, for drawType 3, cut down to its remainder within a
        /// quarter turn. Any non-zero result, negative ones included, rotates the line about its
        /// midpoint.
        /// </summary>
        private void XlsxLineDraw(Point pos, Size siz, ShapeInfo shapeInfo)
        {
            System.Drawing.Point[] currentPoint = new System.Drawing.Point[2];
            System.Drawing.Point[] point = new System.Drawing.Point[2];
            System.Drawing.Point[] linePoint = new System.Drawing.Point[2];
            currentPoint[0].X = pos.X;
            currentPoint[0].Y = pos.Y;
            currentPoint[1].X = pos.X + siz.Width;
            currentPoint[1].Y = pos.Y + siz.Height;
            double radian = this.draw.GetRadian(currentPoint, 0);
            int dx = Math.Abs(currentPoint[0].X - currentPoint[1].X);
            int dy = Math.Abs(currentPoint[0].Y - currentPoint[1].Y);
            int length = (int) Math.Sqrt((dx * dx) + (dy * dy));
            int angle = shapeInfo.angle;
            // Example: -90 gives -90 here and becomes 270 after the correction below.
            angle %= 360;
            if (angle < 0)
            {
                angle += 360;
            }
            if (shapeInfo.drawType == 3)
            {
                // XlsxShapeDraw handles drawType 3 lines by choosing corners per quarter-turn
                // range when flg is clear, so only the remainder is kept here, folded into
                // -45..44. Example: 100 becomes 10, 80 becomes -10, and 90 becomes 0.
                angle %= 90;
                if (angle >= 45)
                {
                    angle -= 90;
                }
            }
            if (angle != 0)
            {
                System.Drawing.Point center = new System.Drawing.Point((currentPoint[0].X + currentPoint[1].X) / 2, (currentPoint[0].Y + currentPoint[1].Y) / 2);
                currentPoint[0].X = (int) ((Math.Cos(radian + (((angle * 2) + 360) * (this.dblPai / 360.0))) * (length / 2)) + center.X);
                currentPoint[0].Y = (int) ((Math.Sin(radian + (((angle * 2) + 360) * (this.dblPai / 360.0))) * (length / 2)) + center.Y);
                currentPoint[1].X = (int) ((Math.Cos(radian + ((angle * 2) * (this.dblPai / 360.0))) * (length / 2)) + center.X);
                currentPoint[1].Y = (int) ((Math.Sin(radian + ((angle * 2) * (this.dblPai / 360.0))) * (length / 2)) + center.Y);
            }
            if (shapeInfo.shapeLine.arrowStyleS != 0)
            {
                double arrowLengthS = 0.0;
                double arrowWidthS = 0.0;
                this.GetArrowPos((byte) (shapeInfo.shapeLine.arrowSizeS & 0xc0), shapeInfo.shapeLine.width, ref arrowLengthS);
                this.GetArrowPos((byte) (shapeInfo.shapeLine.arrowSizeS & 0x30), shapeInfo.shapeLine.width, ref arrowWidthS);
                arrowLengthS = this.draw.ConvertValue((uint) (((arrowLengthS * 12700.0) / 300.0) * 72.0));
                arrowWidthS = this.draw.ConvertValue((uint) (((arrowWidthS * 12700.0) / 300.0) * 72.0));
                // Any non-zero angle, including a negative one from the fold above, measures the
                // head from the rotated endpoints.
                if (angle != 0)
                {
                    point[0] = new System.Drawing.Point(((int) (Math.Cos(radian + ((angle * 2) * (this.dblPai / 360.0))) * arrowLengthS)) + currentPoint[0].X, ((int) (Math.Sin(radian + ((angle * 2) * (this.dblPai / 360.0))) * arrowLengthS)) + currentPoint[0].Y);
                    point[1] = currentPoint[0];
                    this.ArrowHead(shapeInfo, point, (int) arrowLengthS, (int) arrowWidthS, radian + ((angle * 2) * (this.dblPai / 360.0)), false);
                }
                else
                {
                    point[0] = new System.Drawing.Point(((int) (Math.Cos(radian) * arrowLengthS)) + pos.X, ((int) (Math.Sin(radian) * arrowLengthS)) + pos.Y);
                    point[1] = currentPoint[0];
                    this.ArrowHead(shapeInfo, point, (int) arrowLengthS, (int) arrowWidthS, radian, false);
                }
                // Same shortening rule as the XLS path: a filled head pulls the shaft start to 3
                // units short of its base, and an open head pulls it two thirds of the head length
                // in.
                switch ((shapeInfo.shapeLine.arrowStyleS & 0xf))
                {
                    case 1:
                        if (angle != 0)
                        {
                            linePoint[0] = new System.Drawing.Point(((int) (Math.Cos(radian + ((angle * 2) * (this.dblPai / 360.0))) * (arrowLengthS - 3.0))) + currentPoint[0].X, ((int) (Math.Sin(radian + ((angle * 2) * (this.dblPai / 360.0))) * (arrowLengthS - 3.0))) + currentPoint[0].Y);
                            break;
                        }
                        linePoint[0] = new System.Drawing.Point((int) (Math.Cos(radian) * (arrowLengthS - 3.0)) + pos.X, (int) (Math.Sin(radian) * (arrowLengthS - 3.0)) + pos.Y);
                        break;

                    case 5:
                        if (angle != 0)
                        {
                            linePoint[0] = new System.Drawing.Point(((int) (Math.Cos(radian + ((angle * 2) * (this.dblPai / 360.0))) * ((arrowLengthS * 2.0) / 3.0))) + currentPoint[0].X, ((int) (Math.Sin(radian + ((angle * 2) * (this.dblPai / 360.0))) * ((arrowLengthS * 2.0) / 3.0))) + currentPoint[0].Y);
                            break;
                        }
                        linePoint[0] = new System.Drawing.Point((int) (Math.Cos(radian) * ((arrowLengthS * 2.0) / 3.0)) + pos.X, (int) (Math.Sin(radian) * ((arrowLengthS * 2.0) / 3.0)) + pos.Y);
                        break;

                    default:
                        linePoint[0] = currentPoint[0];
                        break;
                }
            }
            else
            {
                linePoint[0] = currentPoint[0];
            }
            if (shapeInfo.shapeLine.arrowStyleE != 0)
            {
                double arrowLengthE = 0.0;
                double arrowWidthE = 0.0;
                this.GetArrowPos((byte) (shapeInfo.shapeLine.arrowSizeE & 0xc0), shapeInfo.shapeLine.width, ref arrowLengthE);
                this.GetArrowPos((byte) (shapeInfo.shapeLine.arrowSizeE & 0x30), shapeInfo.shapeLine.width, ref arrowWidthE);
                arrowLengthE = this.draw.ConvertValue((uint) (((arrowLengthE * 12700.0) / 300.0) * 72.0));
                arrowWidthE = this.draw.ConvertValue((uint) (((arrowWidthE * 12700.0) / 300.0) * 72.0));
                if (angle != 0)
                {
                    point[0] = new System.Drawing.Point(((int) (Math.Cos(radian + ((angle * 2) * (this.dblPai / 360.0))) * (length - arrowLengthE))) + currentPoint[0].X, ((int) (Math.Sin(radian + ((angle * 2) * (this.dblPai / 360.0))) * (length - arrowLengthE))) + currentPoint[0].Y);
                    point[1] = currentPoint[1];
                    this.ArrowHead(shapeInfo, point, (int) arrowLengthE, (int) arrowWidthE, radian + ((angle * 2) * (this.dblPai / 360.0)), true);
                }
                else
                {
                    point[0] = new System.Drawing.Point(((int) (Math.Cos(radian) * (length - arrowLengthE))) + pos.X, ((int) (Math.Sin(radian) * (length - arrowLengthE))) + pos.Y);
                    point[1] = currentPoint[1];
                    this.ArrowHead(shapeInfo, point, (int) arrowLengthE, (int) arrowWidthE, radian, true);
                }
                // The end of the shaft follows the mirrored rule, measured from the rotated start
                // when the angle is non-zero.
                switch ((shapeInfo.shapeLine.arrowStyleE & 15))
                {
                    case 1:
                        if (angle != 0)
                        {
                            linePoint[1] = new System.Drawing.Point(((int) (Math.Cos(radian + ((angle * 2) * (this.dblPai / 360.0))) * ((length - arrowLengthE) + 3.0))) + currentPoint[0].X, ((int) (Math.Sin(radian + ((angle * 2) * (this.dblPai / 360.0))) * ((length - arrowLengthE) + 3.0))) + currentPoint[0].Y);
                            break;
                        }
                        linePoint[1] = new System.Drawing.Point((int) (Math.Cos(radian) * ((length - arrowLengthE) + 3.0)) + pos.X, (int) (Math.Sin(radian) * ((length - arrowLengthE) + 3.0)) + pos.Y);
                        break;

                    case 5:
                        if (angle != 0)
                        {
                            linePoint[1] = new System.Drawing.Point(((int) (Math.Cos(radian + ((angle * 2) * (this.dblPai / 360.0))) * (length - ((arrowLengthE * 2.0) / 3.0)))) + currentPoint[0].X, ((int) (Math.Sin(radian + ((angle * 2) * (this.dblPai / 360.0))) * (length - ((arrowLengthE * 2.0) / 3.0)))) + currentPoint[0].Y);
                            break;
                        }
                        linePoint[1] = new System.Drawing.Point((int) (Math.Cos(radian) * (length - ((arrowLengthE * 2.0) / 3.0))) + pos.X, (int) (Math.Sin(radian) * (length - ((arrowLengthE * 2.0) / 3.0))) + pos.Y);
                        break;

                    default:
                        linePoint[1] = currentPoint[1];
                        break;
                }
            }
            else
            {
                linePoint[1] = currentPoint[1];
            }
            // As on the XLS path, low style bits of zero skip only the shaft, not the heads
            // already drawn.
            if ((shapeInfo.shapeLine.style & 15) != 0)
            {
                this.draw.PolylineEx(linePoint, 2, shapeInfo.shapeLine.width, shapeInfo.shapeLine.style, shapeInfo.shapeLine.foreColor, shapeInfo.shapeLine.backColor, null);
            }
        }

        /// <summary>
        /// XLSX path: like XlsShapeDraw, but with XLSX shape codes, the flip flags and a separate
        /// treatment of drawType 3 lines. Setting flg skips every angle and flip adjustment of the
        /// box, and g replaces the parent's ViewGraphics until the end of the call.
        /// </summary>
        private void XlsxShapeDraw(ViewGraphics g, Rectangle rc, ShapeInfo shapeInfo, bool flg)
        {
            Point pos = new Point(Math.Min(rc.X, rc.Width), Math.Min(rc.Y, rc.Height));
            Size size = new Size(Math.Abs(rc.Width - rc.X), Math.Abs(rc.Height - rc.Y));
            ViewGraphics viewGraphics = this.draw.ViewGraphics;
            this.draw.ViewGraphics = g;
            // Lines of other draw types keep the signed corner difference, so they run from the
            // first stored corner to the second.
            if ((shapeInfo.shapeType == 1) && (shapeInfo.drawType != 3))
            {
                pos.X = rc.X;
                pos.Y = rc.Y;
                size.Width = rc.Width - rc.X;
                size.Height = rc.Height - rc.Y;
                // Any angle up to 0xffff, negatives included, is cut to its low 16 bits read as
                // signed, then reduced modulo 360. Example: 65446 becomes -90, which lies in
                // -135..-46 and swaps the arrow settings when flg is clear; a positive 270 stays
                // 270 and swaps nothing.
                if (shapeInfo.angle <= 0xffff)
                {
                    int angle = (short) (shapeInfo.angle & 65535);
                    angle %= 360;
                    if (!flg && ((((angle <= -46) && (angle >= -135)) || ((angle <= -226) && (angle >= -315)))))
                    {
                        byte arrowSizeS = shapeInfo.shapeLine.arrowSizeS;
                        byte arrowStyleS = shapeInfo.shapeLine.arrowStyleS;
                        shapeInfo.shapeLine.arrowSizeS = shapeInfo.shapeLine.arrowSizeE;
                        shapeInfo.shapeLine.arrowStyleS = shapeInfo.shapeLine.arrowStyleE;
                        shapeInfo.shapeLine.arrowSizeE = arrowSizeS;
                        shapeInfo.shapeLine.arrowStyleE = arrowStyleS;
                    }
                }
            }
            if (!flg)
            {
                // Normalised into 0..359; example: -90 becomes 270.
                int angle = shapeInfo.angle;
                angle %= 360;
                if (angle < 0)
                {
                    angle += 360;
                }
                // drawType 3 lines do not swap the box. The start corner and the sign of each size
                // are chosen from the angle's range and the flip flags instead, and XlsxLineDraw
                // then rotates only by the leftover angle.
                if ((shapeInfo.shapeType == 1) && (shapeInfo.drawType == 3))
                {
                    // 45..134 with matching flips: the line starts at the right edge and runs
                    // leftward.
                    if (((angle >= 45) && (angle <= 0x86)) && (shapeInfo.flipH == shapeInfo.flipV))
                    {
                        pos.X = rc.Width;
                        size.Width *= -1;
                    }
                    else if ((angle >= 0x87) && (angle <= 0xe0))
                    {
                        pos.X = rc.Width;
                        pos.Y = rc.Height;
                        size.Width *= -1;
                        size.Height *= -1;
                    }
                    else if ((angle >= 0xe1) && (angle <= 0x13a))
                    {
                        if (shapeInfo.flipH == shapeInfo.flipV)
                        {
                            pos.Y = rc.Height;
                            size.Height *= -1;
                        }
                        else
                        {
                            pos.X = rc.Width;
                            pos.Y = rc.Height;
                            size.Width *= -1;
                            size.Height *= -1;
                        }
                    }
                    // In the ranges 0..44, 135..224 and 315..359 each flip reverses its own axis.
                    // In the remaining ranges only the two flips together reverse the line.
                    if (((angle >= 0x87) && (angle <= 0xe0)) || ((angle >= 0x13b) || (angle <= 0x2c)))
                    {
                        if (shapeInfo.flipH)
                        {
                            pos.X += size.Width;
                            size.Width *= -1;
                        }
                        if (shapeInfo.flipV)
                        {
                            pos.Y += size.Height;
                            size.Height *= -1;
                        }
                    }
                    else if (shapeInfo.flipH && shapeInfo.flipV)
                    {
                        pos.X += size.Width;
                        size.Width *= -1;
                        pos.Y += size.Height;
                        size.Height *= -1;
                    }
                }
                else
                {
                    // Other shapes, and lines of other draw types, swap width and height about the
                    // centre for angles near a quarter turn, as on the XLS path.
                    if (((angle >= 45) && (angle <= 0x86)) || ((angle >= 0xe1) && (angle <= 0x13a)))
                    {
                        pos.X += (size.Width / 2) - (size.Height / 2);
                        pos.Y += (size.Height / 2) - (size.Width / 2);
                        int width = size.Width;
                        size.Width = size.Height;
                        size.Height = width;
                    }
                    // A flip moves the start to the opposite edge and negates that size. For codes
                    // other than 1 the size came from Math.Abs and the swap keeps it non-negative,
                    // so these branches only act on code 1 shapes.
                    if (shapeInfo.flipH && ((size.Width < 0) || (shapeInfo.shapeType == 1)))
                    {
                        pos.X += size.Width;
                        size.Width *= -1;
                    }
                    if (shapeInfo.flipV && ((size.Height < 0) || (shapeInfo.shapeType == 1)))
                    {
                        pos.Y += size.Height;
                        size.Height *= -1;
                    }
                }
            }
            switch (shapeInfo.shapeType)
            {
                // Code 1 is the line case: drawType 3 lines arrive with their corners chosen
                // above, and other lines with the signed size.
                case 1:
                    this.XlsxLineDraw(pos, size, shapeInfo);
                    break;

                // As on the XLS path, this code forces a non-negative fill style before drawing a
                // rectangle.
                case 0x4b2:
                    shapeInfo.shapeFill.style = 0xff;
                    this.QuadrangleDraw(pos, size, shapeInfo);
                    break;

                case 5:
                    this.QuadrangleDraw(pos, size, shapeInfo);
                    break;

                case 0x1a:
                    this.CornerQuadrangle(pos, size, shapeInfo);
                    break;

                case 7:
                    this.Parallelogram(pos, size, shapeInfo);
                    break;

                // The XLSX trapezoid passes true, so its top edge is the short one.
                case 8:
                    this.Trapezoid(pos, size, shapeInfo, true);
                    break;

                case 6:
                    this.Rhombic(pos, size, shapeInfo);
                    break;

                case 13:
                    this.Octagon(pos, size, shapeInfo);
                    break;

                case 3:
                    this.IsoscelesTriangle(pos, size, shapeInfo);
                    break;

                case 4:
                    this.RightTriangle(pos, size, shapeInfo);
                    break;

                case 0x23:
                    this.Ellipse(pos, size, shapeInfo);
                    break;

                case 11:
                    this.Hexagon(pos, size, shapeInfo);
                    break;

                case 0x83:
                    this.CrissCross(pos, size, shapeInfo);
                    break;

                case 10:
                    this.Pentagonal(pos, size, shapeInfo);
                    break;

                case 0x4a:
                    this.Cylinder(pos, size, shapeInfo);
                    break;

                case 0x49:
                    this.Rectangular(pos, size, shapeInfo);
                    break;

                case 0x53:
                    this.PictureFrame(pos, size, shapeInfo);
                    break;

                case 0x52:
                    this.Memo(pos, size, shapeInfo);
                    break;

                case 0x5e:
                    this.Brackets(pos, size, shapeInfo);
                    break;

                case 0x5f:
                    this.CurlyBrace(pos, size, shapeInfo);
                    break;

                case 0x22:
                    this.Broach(pos, size, shapeInfo);
                    break;

                case 90:
                    this.LeftBrackets(pos, size, shapeInfo);
                    break;

                case 0x5b:
                    this.RightBrackets(pos, size, shapeInfo);
                    break;
            }
            // Restores the parent's previous ViewGraphics.
            this.draw.ViewGraphics = viewGraphics;
        }
    }
}
