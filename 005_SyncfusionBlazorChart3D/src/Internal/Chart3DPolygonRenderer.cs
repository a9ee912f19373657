/*
 * Turns chart geometry into flat 3D faces and then into SVG output. CreateBox, CreateCylinder,
 * CreateLine and CreateTextElement build point lists and pass them through Polygon3D, which fills
 * in each face's normal and plane offset through CalculateNormal; box and cylinder faces are also
 * handed to the chart's graphics renderer with AddVisual. Transform later rewrites a face's points
 * with a matrix and recomputes its plane. Draw, DrawLine, DrawText and DrawTemplate project stored
 * points to the screen with the Transform held in chart3DRender, so that transform must be set
 * before any drawing call. The normal, constant and vectorPoints fields hold the most recent
 * calculation and are copied into faces built afterwards, so these calls share state and their
 * order matters.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Syncfusion.Blazor.DataVizCommon;
using System.Text;
using System.Linq;

namespace Syncfusion.Blazor.Chart3D.Internal
{
    /// <summary>
    /// Represents a polygon calculation to get polygon points.
    /// </summary>
    public class Chart3DPolygonRenderer
    {
        /// <summary>
        /// Represents the basic renderer, which holds the current transform.
        /// </summary>
        internal Chart3DBasicRenderer chart3DRender = new Chart3DBasicRenderer();

        /// <summary>
        /// Plane offset D of the latest face. It is set together with the normal so that
        /// dot(normal, p) + D is zero for the face's first point; for normal (0,0,1) and first
        /// point (3,4,5) it is -5.
        /// </summary>
        private double constant;
        /// <summary>
        /// Lower bound on the product length in CalculateNormal. A shorter product, as from
        /// repeated or collinear points, is divided by 1 instead of by its length, which avoids
        /// dividing by zero.
        /// </summary>
        private readonly double epsilon = 0.00001;
        /// <summary>
        /// Latest normal. CalculateNormal replaces it with a new vector each time rather than
        /// changing it in place, so faces that already took a reference keep their own value.
        /// </summary>
        private Chart3DVector normal = new Chart3DVector { X = 0, Y = 0, Z = 0 };
        /// <summary>
        /// Helper used only to build and combine vectors; its own coordinates are not read in this
        /// class.
        /// </summary>
        private Chart3DVectorRenderer vector = new Chart3DVectorRenderer(0, 0, 0);
        /// <summary>
        /// The invariant culture makes numbers written into SVG attributes and ids use a dot as the
        /// decimal separator whatever the user's locale.
        /// </summary>
        private CultureInfo culture = CultureInfo.InvariantCulture;
        /// <summary>
        /// Last point list handed to Polygon3D. The null-element branches of CreateLine and
        /// CreateTextElement copy it into the faces they return.
        /// </summary>
        List<Chart3DVector>? vectorPoints = new List<Chart3DVector>();

        /// <summary>
        /// Calculates a polygon with the given points.
        /// </summary>
        /// <param name="points">Collection of points.</param>
        /// <param name="tag">The unique ID representing the shape for styling.</param>
        /// <param name="index">Indicates the rotation points .</param>
        /// <param name="stroke">Fill apply to stroke points.</param>
        /// <param name="strokeThickness">Indicates the shape stroke thickness while rendering.</param>
        /// <param name="opacity">Indicates the opacity.</param>
        /// <param name="fill">Fill apply to polygon points.</param>
        /// <param name="name">The unique name representing the shape for styling.</param>
        /// <param name="text">Indicates the text.</param>
        /// <param name="parent">The unique parent representing the shape for styling.</param>
        /// <returns>Returns a polygon calculation object.</returns>
        public Chart3DPolygon? Polygon3D(List<Chart3DVector>? points = null, object? tag = null, string? index = null, string? stroke = null, double strokeThickness = double.NaN, double opacity = double.NaN, string? fill = null, string? name = null, ElementReference parent = default, string? text = null)
        {
            // Packs the optional arguments so the number actually supplied can be counted. That
            // count, not which arguments they are, picks the branch below.
            object?[] args = new object?[]
            {
                points,
                tag,
                index,
                stroke,
                strokeThickness,
                opacity,
                fill,
                name,
                parent,
                text
            };

            // An argument counts when it is non-null, not a NaN double and not a default
            // ElementReference, which matches the parameter defaults. A call with only points
            // counts 1, as from Line3D and Text3D. CreateBox and CreateCylinder pass many values
            // and take the last branch.
            var nonNullCount = args.Count(param => param is not null && !(param is double d && double.IsNaN(d)) && !Equals(param, default(ElementReference)));
            if (nonNullCount == 3)
            {
                // Three supplied values go straight to the three-point form of CalculateNormal,
                // and nothing is built or returned.
                this.CalculateNormal(args[0], args[1], args[2]);
                return null;
            }

            // Two supplied values reuse an existing face passed in the tag position. Its points
            // are replaced, its normal and offset are refreshed, and it is marked as split.
            if (nonNullCount == 2)
            {
                points = (List<Chart3DVector>?)args[0];
                this.CalculateNormal(points![0], points[1], points[2]);
                vectorPoints = points;
                // The list form repeats the first triple and may recompute from later points, so
                // normal and constant reflect the whole list before they are copied onto the face.
                this.CalculateNormal(vectorPoints);
                Chart3DPolygon polygon = (Chart3DPolygon)args[1]!;
                polygon.Normal = this.normal;
                polygon.Points = points;
                polygon.VectorPoints = vectorPoints;
                polygon.IsSplit = true;
                polygon.D = this.constant;
                return polygon;
            }
            else
            {
                // Otherwise a new face is built. Without points no normal is computed, and the
                // face inherits the normal and offset left by the previous call on this instance.
                if (points is not null)
                {
                    this.CalculateNormal(points[0], points[1], points[2]);
                }

                // When points is given, vectorPoints is the same list object. Points and
                // VectorPoints of the new face then share one list, and a change through either is
                // seen by both.
                vectorPoints = points ?? new List<Chart3DVector>();
                this.CalculateNormal(vectorPoints);

                // Every face built here gets a path element whose Parent is the given reference.
                PolygonElement t = new PolygonElement { Tag = "path", Parent = parent };
                // Index parses the string with the invariant culture. A null index, as from Line3D
                // and Text3D, gives 0 because Convert.ToInt32 maps a null string to zero.
                Chart3DPolygon polygons = new Chart3DPolygon
                {
                    Normal = this.normal,
                    Points = points ?? new List<Chart3DVector>(),
                    VectorPoints = vectorPoints,
                    Index = Convert.ToInt32(index, this.culture),
                    Tag = tag,
                    Name = name,
                    StrokeThickness = strokeThickness,
                    Opacity = opacity,
                    Fill = fill,
                    D = this.constant,
                    Text = text ?? "",
                    PolygonElement = t
                };
            
                if (nonNullCount != 1)
                {
                    polygons.PolygonElement = t;
                }
                return polygons;
            }
        }

        /// <summary>
        /// Creates a line representation based on the provided line parameters such as coordinates and depth.
        /// </summary>
        /// <param name="line">The chart tick element representing the line to be created.</param>
        /// <param name="x1">The x-coordinate of the first point on the X-axis.</param>
        /// <param name="y1">The y-coordinate of the first point on the Y-axis.</param>
        /// <param name="x2">The x-coordinate of the second point on the Y-axis.</param>
        /// <param name="y2">The y-coordinate of the second point on the Y-axis.</param>
        /// <param name="depth">The depth at which the line is positioned.</param>
        /// <returns>returns chart polygon.</returns>
        public Chart3DPolygon? CreateLine(Chart3DTickElement line, double x1, double y1, double x2, double y2, double depth)
        {
            // A missing tick element is treated as width 0. The middle point is offset by the
            // width: width 1 from (0,0) to (10,0) at depth 5 gives (0,0,5), (1,1,5) and (10,0,5),
            // which are not collinear, so a plane can be derived from them. DrawLine later uses
            // only the first and third points as the line's ends. With width 0 and y1 equal to y2,
            // the three points lie on one line and the normal falls back to the unnormalized
            // product.
            var width = line?.Width ?? 0;
            var points = new List<Chart3DVector>
            {
                vector.Vector(x1, y1, depth),
                vector.Vector(x1 + width, y2 + width, depth),
                vector.Vector(x2, y2, depth)
            };

            // Without an element the points are wrapped directly. The face takes the normal,
            // offset and vectorPoints left by earlier calls rather than values computed from these
            // points.
            if (line == null)
            {
                return new Chart3DPolygon
                {
                    Normal = this.normal,
                    Points = points,
                    VectorPoints = vectorPoints ?? new List<Chart3DVector>(),
                    D = this.constant,
                    Text = string.Empty
                };
            }
            else
            {
                // With an element, Line3D builds the face through Polygon3D, so the face gets its
                // own plane.
                return this.Line3D(line, points);
            }
        }

        /// <summary>
        /// Calculates the normal vector of the polygon.
        /// </summary>
        /// <param name="args">Array of polygon points.</param>
        public void CalculateNormal(params object?[]? args)
        {
            // count is the argument position where an optional polygon may follow the three
            // points.
            int count = 3;
            // In the three-or-more form, each of the first three arguments must be a
            // Chart3DVector, or the casts throw.
            if (args != null && args.Length >= 3)
            {
                Chart3DVector p1 = (Chart3DVector)args[0]!;
                Chart3DVector p2 = (Chart3DVector)args[1]!;
                Chart3DVector p3 = (Chart3DVector)args[2]!;
                // Edge vectors are taken from p2 toward p1 and from p2 toward p3, and their
                // product from Vector3DMultiply gives the face direction. The result therefore
                // depends on the order of the points.
                Chart3DVector v = vector.Vector3DMinus(p1, p2);
                Chart3DVector w = vector.Vector3DMinus(p3, p2);
                Chart3DVector a1 = vector.Vector3DMultiply(v, w);
                double len = Chart3DVectorRenderer.GetLength(a1);
                if (len < this.epsilon)
                {
                    len = 1;
                }

                normal = vector.Vector(a1.X / len, a1.Y / len, a1.Z / len);
                this.constant = -((this.normal.X * p1.X) + (this.normal.Y * p1.Y) + (this.normal.Z * p1.Z));
                // A fourth argument whose type is exactly Chart3DPolygon receives the new normal
                // and offset. Because GetType is compared, a derived type does not match, and any
                // other value is ignored.
                if (count < args.Length && args[count] != null && args[count]!.GetType() == typeof(Chart3DPolygon))
                {
                    Chart3DPolygon? polygon = (Chart3DPolygon?)args[count];
                    polygon!.Normal = this.normal;
                    polygon.D = this.constant;
                }
            }
            else if (args != null)
            {
                // In the list form, args[0] is the point list and an optional args[1] is the face
                // to update. Without args[1], the list itself is passed as the fourth argument; it
                // fails the type check, so only the fields change.
                List<Chart3DVector> points = (List<Chart3DVector>)args[0]!;
                object arg = args.Length > 1 ? args[1]! : args[0]!;
                this.CalculateNormal(points[0], points[1], points[2], arg);
                // Later points are tried as triples (points[i], points[0], points[i/2]); for five
                // points these are (3,0,1) and then (4,0,2). The loop stops as soon as Test
                // reports the current normal invalid. These inner calls pass three arguments, so
                // they never update a polygon.
                for (int iterator = 3; iterator < points.Count && this.Test(); ++iterator)
                {
                    this.CalculateNormal(points[iterator], points[0], points[iterator / 2]);
                }
            }
        }

        /// <summary>
        /// Determines whether the current normal vector object is valid.
        /// </summary>
        /// <returns>Returns a Boolean value indicating whether the normal vector object is valid.</returns>
        public bool Test()
        {
            // Reflects only the most recent normal computed by this instance.
            return Chart3DVectorRenderer.IsValid(this.normal);
        }

        /// <summary>
        /// Transforms the points of a Chart3D polygon using a given transformation matrix.
        /// </summary>
        /// <param name="matrix">The transformation matrix to apply.</param>
        /// <param name="polygon">The polygon to be transformed.</param>
        public void Transform(double[][] matrix, Chart3DPolygon? polygon)
        {
            // Nothing is changed when the polygon or either of its lists is missing, when the
            // matrix is null, or when VectorPoints is shorter than Points.
            if (polygon == null || polygon.Points == null || polygon.VectorPoints == null)
            {
                return;
            }

            if (matrix == null)
            {
                return;
            }

            int count = polygon.Points.Count;
            if (polygon.VectorPoints.Count < count)
            {
                return;
            }

            // Each non-null point is replaced by its transformed copy in both lists. When the two
            // lists are the same object, as for faces from Polygon3D, the same slot is written
            // twice. Null points are skipped and stay as they are.
            for (int i = 0; i < count; i++)
            {
                var point = polygon.Points[i];
                if (point != null)
                {
                    Chart3DVector? vectorPoints = Chart3DMatrixRenderer.GetMatrixVectorMultiple(matrix, point);
                    // A null product stops the method. Earlier points stay transformed, and the
                    // plane is not recalculated.
                    if (vectorPoints == null)
                    {
                        return;
                    }

                    polygon.Points[i] = vectorPoints;
                    polygon.VectorPoints[i] = vectorPoints;
                }
            }
            
            // Recomputes the plane from the new points. The list form receives the polygon as the
            // face to update, so the normal and offset are written back onto it.
            this.CalculateNormal(polygon.VectorPoints, polygon);
        }

        /// <summary>
        /// Returns a vector normal between two points.
        /// </summary>
        /// <param name="transform">The transformation matrix to apply.</param>
        /// <param name="vectorPoints">The Vector normal between two points.</param>
        /// <returns>Returns a vector normal between two points.</returns>
        public Chart3DVector GetNormal(double[][] transform, List<Chart3DVector>? vectorPoints = null)
        {
            Chart3DVector resVector;
            // Works on transformed copies and leaves the input list unchanged. The first three
            // points are tried first. While the result is not valid, triples (i, 0, i/2) from
            // later points are tried, stopping at a null middle point. A point whose
            // multiplication returns null is replaced by a default vector.
            if (vectorPoints != null && vectorPoints.Count >= 3)
            {
                resVector = vector.GetNormal(Chart3DMatrixRenderer.GetMatrixVectorMultiple(transform, vectorPoints[0]) ?? new Chart3DVector(), Chart3DMatrixRenderer.GetMatrixVectorMultiple(transform, vectorPoints[1]) ?? new Chart3DVector(), Chart3DMatrixRenderer.GetMatrixVectorMultiple(transform, vectorPoints[2]) ?? new Chart3DVector());
                for (int iterator = 3; iterator < vectorPoints.Count && !Chart3DVectorRenderer.IsValid(resVector) && vectorPoints[iterator / 2] != null; ++iterator)
                {
                    Chart3DVector p1 = Chart3DMatrixRenderer.GetMatrixVectorMultiple(transform, vectorPoints[iterator]) ?? new Chart3DVector();
                    Chart3DVector p2 = Chart3DMatrixRenderer.GetMatrixVectorMultiple(transform, vectorPoints[0]) ?? new Chart3DVector();
                    Chart3DVector p3 = Chart3DMatrixRenderer.GetMatrixVectorMultiple(transform, vectorPoints[iterator / 2]) ?? new Chart3DVector();
                    resVector = vector.GetNormal(p1, p2, p3);
                }
            }
            else
            {
                // With fewer than three points, the result comes from the transform alone.
                resVector = Chart3DMatrixRenderer.GetMatrixVectorAnd(transform, null);
                vector.Normalize();
            }

            return resVector;
        }

        /// <summary>
        /// Creates a text element based on the provided position, element, and lengths.
        /// </summary>
        /// <param name="position">The position of the text element.</param>
        /// <param name="element">The label element representing the text.</param>
        /// <param name="xLength">The length of the x-axis.</param>
        /// <param name="yLength">The length of the y-axis.</param>
        /// <returns>Returns a Chart3D polygon object representing the text element.</returns>
        public Chart3DPolygon? CreateTextElement(Chart3DVector position, Chart3DLabelElement element, double xLength, double yLength)
        {
            // A missing position or element counts as zeros. The points are the anchor, then the
            // anchor plus label size plus yLength, then that point plus xLength in x, all at one
            // depth. For example, position (10,20,0), a 30 by 12 label, xLength 5 and yLength 2
            // give (10,20,0), (40,34,0) and (45,34,0). DrawText and DrawTemplate read only the
            // first point, as the screen anchor.
            var x = position?.X ?? 0;
            var y = position?.Y ?? 0;
            var bWidth = element?.Width ?? 0;
            var bHeight = element?.Height ?? 0;

            var points = new List<Chart3DVector>
            {
                vector.Vector(x, y, position?.Z ?? 0),
                vector.Vector(x + bWidth, y + bHeight + yLength, position?.Z ?? 0),
                vector.Vector(x + bWidth + xLength, y + bHeight + yLength, position?.Z ?? 0)
            };

            // Without an element, this returns a face with the state left by earlier calls, as
            // CreateLine does.
            if (element == null)
            {
                return new Chart3DPolygon
                {
                    Normal = this.normal,
                    Points = points,
                    VectorPoints = vectorPoints ?? new List<Chart3DVector>(),
                    D = this.constant,
                    Text = string.Empty,
                    PolygonElement = null
                };
            }
            else
            {
                return this.Text3D(element, points);
            }
        }

        /// <summary>
        /// Creates a new instance of the Chart3DPolygon class representing a line.
        /// </summary>
        /// <param name="element">The tick element representing the line.</param>
        /// <param name="points">The collection of Chart3D vectors representing the points of the line.</param>
        /// <returns>returns chart polygon.</returns>
        public Chart3DPolygon? Line3D(Chart3DTickElement element, List<Chart3DVector> points)
        {
            // A points-only call to Polygon3D builds a fresh face and computes its plane. The tick
            // element is attached afterwards so that DrawLine can find it.
            Chart3DPolygon polygon = this.Polygon3D(points)!;
            polygon.Element = element;
            return polygon;
        }

        /// <summary>
        /// Creates a new Chart3DPolygon object representing a 3D text element.
        /// </summary>
        /// <param name="element">The Chart3DLabelElement representing the text element.</param>
        /// <param name="points">The list of Chart3DVector representing the points of the text element.</param>
        /// <returns>The created Chart3DPolygon object.</returns>
        public Chart3DPolygon? Text3D(Chart3DLabelElement element, List<Chart3DVector> points)
        {
            // Built the same way as Line3D. The label element is what DrawText and DrawTemplate
            // later read.
            Chart3DPolygon polygon = this.Polygon3D(points)!;
            polygon.LabelElement = element;
            return polygon;
        }

        /// <summary>
        /// Draws a line on the specified chart element.
        /// </summary>
        /// <param name="builder">The RenderTreeBuilder instance used for rendering.</param>
        /// <param name="panel">The Chart3DPolygon panel to draw the line on.</param>
        /// <param name="chart">The SfChart3D instance containing the chart.</param>
        public void DrawLine(RenderTreeBuilder builder, Chart3DPolygon panel, SfChart3D chart)
        {
            // Each guard returns without drawing. The transform, the chart's transform renderer,
            // the face, its element and at least three vector points are all required.
            if (this.chart3DRender.Transform == null)
            {
                return;
            }

            if (chart == null)
            {
                return;
            }

            Chart3DTransformRenderer? transformRenderer = chart.Chart3DTransformRenderer;
            if (transformRenderer == null)
            {
                return;
            }

            if (panel == null)
            {
                return;
            }

            Chart3DTickElement? element = panel.Element;
            if (element == null)
            {
                return;
            }

            List<Chart3DVector>? vectorPoints = panel.VectorPoints;
            if (vectorPoints == null || vectorPoints.Count <= 2)
            {
                return;
            }

            // Only points 0 and 2 are the visible ends; the middle point exists only to define the
            // plane.
            Chart3DVector point1 = vectorPoints[0];
            Chart3DVector point2 = vectorPoints[2];
            var loc1 = transformRenderer.ToScreen(point1, this.chart3DRender.Transform);
            var loc2 = transformRenderer.ToScreen(point2, this.chart3DRender.Transform);

            // The deconstruction keeps the id, the projected coordinates, the width and the
            // stroke. The empty string and the opacity are discarded, so opacity is not passed to
            // RenderLine.
            var (id, x1, y1, x2, y2, _, strokeWidth, stroke, _) = (
                    element.Id,
                    loc1.X,
                    loc1.Y,
                    loc2.X,
                    loc2.Y,
                    string.Empty,
                    panel.Element!.Width,
                    panel.Element.Stroke,
                    panel.Element.Opacity
            );

            chart.SvgRenderer?.RenderLine(builder, id, x1, y1, x2, y2, stroke, strokeWidth);
        }

        /// <summary>
        /// Draws a data label symbol (usually a shape with a border) for a chart data point.
        /// </summary>
        /// <param name="builder">The RenderTreeBuilder instance used for rendering.</param>
        /// <param name="seriesIndex">The index of the series to which the data label belongs.</param>
        /// <param name="series">The Chart3DSeries object representing the series.</param>
        /// <param name="pointIndex">The index of the data point within the series.</param>
        /// <param name="x">The X-coordinate where the symbol should be drawn.</param>
        /// <param name="y">The Y-coordinate where the symbol should be drawn.</param>
        /// <param name="width">The width of the data label symbol.</param>
        /// <param name="height">The height of the data label symbol.</param>
        /// <param name="chart3D">The SfChart3D instance containing the chart.</param>
        public static void DataLabelSymbol(RenderTreeBuilder builder, int seriesIndex, Chart3DSeries? series, int pointIndex, double x, double y, double width, double height, SfChart3D? chart3D)
        {
            // Rectangle path centred on (x, y) and closed with Z. For x 50, y 20, width 10 and
            // height 6 it is M 45 17 L 55 17 L 55 23 L 45 23 L 45 17 Z. It is built before the
            // guard below, so it is computed even when nothing is drawn.
            string direction = "M " + (x + -(width / 2)).ToString(CultureInfo.InvariantCulture) + " " + (y + -(height / 2)).ToString(CultureInfo.InvariantCulture) + " L " + (x + (width / 2)).ToString(CultureInfo.InvariantCulture) + " " + (y + -(height / 2)).ToString(CultureInfo.InvariantCulture) + " L " + (x + (width / 2)).ToString(CultureInfo.InvariantCulture) + " " + (y + (height / 2)).ToString(CultureInfo.InvariantCulture) + " L " + (x + -(width / 2)).ToString(CultureInfo.InvariantCulture) + " " + (y + (height / 2)).ToString(CultureInfo.InvariantCulture) + " L " + (x + -(width / 2)).ToString(CultureInfo.InvariantCulture) + " " + (y + -(height / 2)).ToString(CultureInfo.InvariantCulture) + " Z";
            // Nothing is drawn without a series, its data label, its border or its renderer.
            if (series == null || series.DataLabel == null || series.DataLabel.Border == null || series.Renderer == null)
            {
                return;
            }

            // The id combines the chart ID with the series and point indexes, so each label shape
            // gets a distinct id. The clip path refers to the series' clip region.
            PathOptions option = new PathOptions
            {
                Id = chart3D?.ID + "-svg-data-label-series-" + seriesIndex + "-point-" + pointIndex,
                Fill = series.DataLabel.Fill,
                StrokeWidth = series.DataLabel.Border.Width,
                Stroke = series.DataLabel.Border.Color,
                Opacity = series.DataLabel.Opacity,
                Visibility = string.Empty,
                Direction = direction,
                ClipPath = "url(#" + series.Renderer.ClipPathId() + ")"
            };

            chart3D?.SvgRenderer?.RenderPath(builder, option);
        }

        /// <summary>
        /// Draws text on the specified chart element.
        /// </summary>
        /// <param name="builder">The RenderTreeBuilder instance used for rendering.</param>
        /// <param name="panel">The Chart3DPolygon panel to draw the text on.</param>
        /// <param name="chart3D">The SfChart3D instance containing the chart.</param>
        public void DrawText(RenderTreeBuilder builder, Chart3DPolygon panel, SfChart3D? chart3D)
        {
            if (panel == null || panel.LabelElement == null)
            {
                return;
            }

            Chart3DLabelElement element = panel.LabelElement;

            if (this.chart3DRender.Transform == null)
            {
                return;
            }

            if (chart3D == null || chart3D.Chart3DTransformRenderer == null || panel.VectorPoints == null || panel.VectorPoints.Count == 0)
            {
                return;
            }

            // Only the first stored point is projected. It anchors both the text and the label
            // shape.
            Chart3DInternalLocation position = chart3D.Chart3DTransformRenderer.ToScreen(panel.VectorPoints[0], this.chart3DRender.Transform);
            double x = position.X;
            double y = position.Y;

            // Elements tagged "text" become SVG text. Any other tag draws the data label's
            // background shape for the element's point.
            if (element.Tag == "text")
            {
                // The font colour is used over the element fill when it is set. The text comes
                // from Label, else from Element, else is empty. A rotation about the anchor is
                // added only for a non-zero Angle; angle 90 at (100,50) gives rotate(90,100,50).
                TextOptions textOptions = new TextOptions()
                {
                    Id = element.Id,
                    X = x.ToString(this.culture),
                    Y = y.ToString(this.culture),
                    Fill = element.Font.Color ?? element!.Fill,
                    Font = element.Font,
                    FontSize = element.Font.Size,
                    FontFamily = element.Font.FontFamily,
                    FontStyle = element.Font.FontStyle,
                    FontWeight = element.Font.FontWeight,
                    TextAnchor = element.TextAnchor,
                    Text = element.Label != null ? element.Label.Text : element.Element != null ? element.Element.Text : "",
                    Transform = element.Angle != 0 ? "rotate(" + Convert.ToString(element.Angle, this.culture) + "," + (x.ToString(this.culture)) + "," + (y.ToString(this.culture)) + ")" : "",
                    TextCollection = element.Label != null ? element.Label.TextArray.ToList() : new List<string>()
                };

                string sSideAxis = string.Empty;
                string ariaRoleDescription = string.Empty;

                // Ids containing "-axis-title" set sSideAxis to "true". Ids containing
                // "data-label" put the series clip path url into ariaRoleDescription. Both values
                // are passed to Text3DElement as they are.
                if (textOptions.Id.Contains("-axis-title", StringComparison.OrdinalIgnoreCase))
                {
                    sSideAxis = "true";
                }

                if (textOptions.Id.Contains("data-label", StringComparison.OrdinalIgnoreCase))
                {
                    ariaRoleDescription = "url(#" + element.Series?.Renderer?.ClipPathId() + ")";
                }

                Chart3DHelper.Text3DElement(builder, chart3D.SvgRenderer, textOptions, sSideAxis, ariaRoleDescription);
            }
            else
            {
                var series = element.Series;
                // The Y axis LabelFormat is used only to supply the suffix added after the value.
                var yFormat = series.Renderer.YAxisRenderer != null && !string.IsNullOrEmpty(series.Renderer.YAxisRenderer.Axis?.LabelFormat)
                    ? series.Renderer.YAxisRenderer.Axis.LabelFormat!
                    : "";

                string format = yFormat;

                // The point's own text is used when present. Otherwise the result is Y followed by
                // everything after the first '}' of the format: "{value}%" with Y 42 gives "42%".
                // An empty format gives IndexOf -1, so Substring(0) adds nothing.
                string resText = !string.IsNullOrEmpty(element.Point.Text) ? element.Point.Text!
                    : element.Point.Y + format.Substring(format.IndexOf('}', StringComparison.OrdinalIgnoreCase) + 1);

                // The text is measured with the data label font and the chart theme, and the
                // margins are added on each side. A 30 by 12 text with margins of 5 gives a 40 by
                // 22 shape.
                var textSize = Chart3DHelper.MeasureText(resText, series.DataLabel.Font.GetFontOptions(chart3D.Chart3DThemeStyle!));
                var labelGroupRect = series.DataLabel.Margin;
                var symbolWidth = textSize.Width + labelGroupRect.Left + labelGroupRect.Right;
                var symbolHeight = textSize.Height + labelGroupRect.Top + labelGroupRect.Bottom;
                var pos = new Chart3DInternalLocation { X = position.X, Y = position.Y };
                // xPos moves by half the difference between the right and left margins. yPos also
                // rises by symbolHeight divided by the top margin. With margins of 5 and height
                // 22, xPos equals X and yPos is Y - 4.4.
                var xPos = pos.X - (labelGroupRect.Left / 2) + (labelGroupRect.Right / 2);
                var yPos = pos.Y - (labelGroupRect.Top / 2) - symbolHeight / labelGroupRect.Top + (labelGroupRect.Bottom / 2);
                var seriesIndex = series.Renderer.Index;

                // DataLabelSymbol centres the rectangle on xPos and yPos.
                DataLabelSymbol(builder, seriesIndex, series, element.PointIndex, xPos, yPos, symbolWidth, symbolHeight, chart3D);
            }
        }

        /// <summary>
        /// Creates a 3D box with the specified vertices and properties.
        /// </summary>
        /// <param name="v1">The first vertex of the box.</param>
        /// <param name="v2">The second vertex of the box.</param>
        /// <param name="chart">The SfChart3D chart object.</param>
        /// <param name="index">The index of the box.</param>
        /// <param name="stroke">The stroke color of the box edges.</param>
        /// <param name="fill">The fill color of the box faces.</param>
        /// <param name="strokeThickness">The thickness of the box edges.</param>
        /// <param name="opacity">The opacity of the box faces.</param>
        /// <param name="inverse">Specifies whether to invert the rendering order of the box sides.</param>
        /// <param name="name">The name of the box.</param>
        /// <param name="parent">The parent element reference.</param>
        /// <param name="text">The text to display on the box.</param>
        /// <param name="clipPath">The clip path for the box.</param>
        /// <returns>The created 3D box polygons.</returns>
        public List<Chart3DPolygon>? CreateBox(Chart3DVector v1, Chart3DVector v2, SfChart3D? chart, int index, string stroke, string fill, double strokeThickness, double opacity, bool inverse, string? name, ElementReference parent, string text = "", string clipPath = "")
        {
            // If either corner is null, no face is created and nothing is registered.
            if (v1 == null || v2 == null)
            {
                return null;
            }

            List<Chart3DPolygon> polygons = new List<Chart3DPolygon>();
            // Six faces of the box spanned by v1 and v2. box1 and box2 lie at v1.Z and v2.Z, box3
            // and box4 at v1.Y and v2.Y, box5 and box6 at v1.X and v2.X. Corners run around each
            // face, so consecutive points share an edge. If the box has zero extent in one
            // direction, the faces across that direction collapse and their normals fall back to
            // the epsilon rule.
            List<Chart3DVector> box1 = new List<Chart3DVector> { vector.Vector(v1.X, v1.Y, v1.Z), vector.Vector(v2.X, v1.Y, v1.Z), vector.Vector(v2.X, v2.Y, v1.Z), vector.Vector(v1.X, v2.Y, v1.Z) };
            List<Chart3DVector> box2 = new List<Chart3DVector> { vector.Vector(v1.X, v1.Y, v2.Z), vector.Vector(v2.X, v1.Y, v2.Z), vector.Vector(v2.X, v2.Y, v2.Z), vector.Vector(v1.X, v2.Y, v2.Z) };
            List<Chart3DVector> box3 = new List<Chart3DVector> { vector.Vector(v1.X, v1.Y, v2.Z), vector.Vector(v2.X, v1.Y, v2.Z), vector.Vector(v2.X, v1.Y, v1.Z), vector.Vector(v1.X, v1.Y, v1.Z) };
            List<Chart3DVector> box4 = new List<Chart3DVector> { vector.Vector(v1.X, v2.Y, v2.Z), vector.Vector(v2.X, v2.Y, v2.Z), vector.Vector(v2.X, v2.Y, v1.Z), vector.Vector(v1.X, v2.Y, v1.Z) };
            List<Chart3DVector> box5 = new List<Chart3DVector> { vector.Vector(v1.X, v1.Y, v1.Z), vector.Vector(v1.X, v1.Y, v2.Z), vector.Vector(v1.X, v2.Y, v2.Z), vector.Vector(v1.X, v2.Y, v1.Z) };
            List<Chart3DVector> box6 = new List<Chart3DVector> { vector.Vector(v2.X, v1.Y, v1.Z), vector.Vector(v2.X, v1.Y, v2.Z), vector.Vector(v2.X, v2.Y, v2.Z), vector.Vector(v2.X, v2.Y, v1.Z) };
            // Face names are "-k-" followed by the given name, or by the index when there is no
            // name, where k is the face number 0 to 5. Draw appends the name to the chart ID and
            // "-svg" to form the path id. Each call supplies enough values to build a new face,
            // with the chart as its tag.
            if (!string.IsNullOrEmpty(name))
            {
                polygons = new List<Chart3DPolygon>
                {
                    this.Polygon3D(box1, chart, index.ToString(this.culture), stroke, strokeThickness, opacity, fill, "-0-" + name, parent, text)!,
                    this.Polygon3D(box2, chart, index.ToString(this.culture), stroke, strokeThickness, opacity, fill, "-1-" + name, parent, text)!,
                    this.Polygon3D(box3, chart, index.ToString(this.culture), stroke, strokeThickness, opacity, fill, "-2-" + name, parent, text)!,
                    this.Polygon3D(box4, chart, index.ToString(this.culture), stroke, strokeThickness, opacity, fill, "-3-" + name, parent, text)!,
                    this.Polygon3D(box5, chart, index.ToString(this.culture), stroke, strokeThickness, opacity, fill, "-4-" + name, parent, text)!,
                    this.Polygon3D(box6, chart, index.ToString(this.culture), stroke, strokeThickness, opacity, fill, "-5-" + name, parent, text)!
                };
            }
            else
            {
                polygons = new List<Chart3DPolygon>
                {
                    this.Polygon3D(box1, chart, index.ToString(this.culture), stroke, strokeThickness, opacity, fill, "-0-" + index, parent, text)!,
                    this.Polygon3D(box2, chart, index.ToString(this.culture), stroke, strokeThickness, opacity, fill, "-1-" + index, parent, text)!,
                    this.Polygon3D(box3, chart, index.ToString(this.culture), stroke, strokeThickness, opacity, fill, "-2-" + index, parent, text)!,
                    this.Polygon3D(box4, chart, index.ToString(this.culture), stroke, strokeThickness, opacity, fill, "-3-" + index, parent, text)!,
                    this.Polygon3D(box5, chart, index.ToString(this.culture), stroke, strokeThickness, opacity, fill, "-4-" + index, parent, text)!,
                    this.Polygon3D(box6, chart, index.ToString(this.culture), stroke, strokeThickness, opacity, fill, "-5-" + index, parent, text)!
                };
            }

            // A clip path is assigned only when it is non-empty.
            if (!string.IsNullOrEmpty(clipPath))
            {
                foreach (var pg in polygons)
                {
                    pg.ClipPathId = clipPath;
                }
            }

            // The order in which faces reach AddVisual depends on inverse. With inverse it is 0 to
            // 5. Without it, the x faces (5, 4) come first, then the z faces (0, 1), then the y
            // faces (2, 3). The returned list is always in 0 to 5 order.
            if (inverse)
            {
                chart?.Chart3DGraphicsRenderer?.AddVisual(polygons[0], chart);
                chart?.Chart3DGraphicsRenderer?.AddVisual(polygons[1], chart);
                chart?.Chart3DGraphicsRenderer?.AddVisual(polygons[2], chart);
                chart?.Chart3DGraphicsRenderer?.AddVisual(polygons[3], chart);
                chart?.Chart3DGraphicsRenderer?.AddVisual(polygons[4], chart);
                chart?.Chart3DGraphicsRenderer?.AddVisual(polygons[5], chart);
            }
            else
            {
                chart?.Chart3DGraphicsRenderer?.AddVisual(polygons[5], chart);
                chart?.Chart3DGraphicsRenderer?.AddVisual(polygons[4], chart);
                chart?.Chart3DGraphicsRenderer?.AddVisual(polygons[0], chart);
                chart?.Chart3DGraphicsRenderer?.AddVisual(polygons[1], chart);
                chart?.Chart3DGraphicsRenderer?.AddVisual(polygons[2], chart);
                chart?.Chart3DGraphicsRenderer?.AddVisual(polygons[3], chart);
            }

            return polygons;
        }

        /// <summary>
        /// Draws a 3D polygon on the chart.
        /// </summary>
        /// <param name="builder">The RenderTreeBuilder instance used for rendering.</param>
        /// <param name="panel">The Chart3DPolygon object representing the polygon.</param>
        /// <param name="chart">The SfChart3D chart object.</param>
        internal void Draw(RenderTreeBuilder builder, Chart3DPolygon panel, SfChart3D chart)
        {
            // Requires a face with at least one vector point and a chart.
            if (panel == null || panel.VectorPoints == null || panel.VectorPoints.Count <= 0 || chart == null)
            {
                return;
            }

            // Without a transform no path commands are written, but a path with an empty direction
            // is still rendered.
            var basicTransform = this.chart3DRender.Transform;

            StringBuilder direction = new StringBuilder();
            string? fill = panel.Fill;
            // A fill that is not in a recognised colour format is converted by name through
            // ColorNameToHex, using the chart's colours.
            if (!Chart3DHelper.CheckColorFormat(fill))
            {
                fill = Chart3DHelper.ColorNameToHex(fill!, chart.Colors);
            }

            Chart3DInternalLocation location = new Chart3DInternalLocation();
            if (basicTransform != null)
            {
                location = chart.Chart3DTransformRenderer.ToScreen(panel.VectorPoints[0], basicTransform);
                // The path starts with a move to the first point, then adds an L for every point,
                // including the first again, so the first segment has zero length. No Z is
                // appended here.
                direction.Append("M " + location.X.ToString(this.culture) + " " + location.Y.ToString(this.culture) + " ");

                for (int i = 0; i < panel.VectorPoints.Count; i++)
                {
                    Chart3DInternalLocation location1 = chart.Chart3DTransformRenderer.ToScreen(panel.VectorPoints[i], basicTransform);
                    direction.Append("L " + location1.X.ToString(this.culture) + " " + location1.Y.ToString(this.culture) + " ");
                }
            }
            
            string dire = direction.ToString();
            var sSideAxis = "Light";
            // Each of x, y and z is 2 * (|Vector3DAdd(normal, axis)| - 1), using the z, y and x
            // unit vectors in that order. The three values are compared below to pick the shading.
            var x = 2 * (Math.Abs(Chart3DVectorRenderer.Vector3DAdd(panel.Normal!, this.vector.Vector(0, 0, 1))) - 1);
            var y = 2 * (Math.Abs(Chart3DVectorRenderer.Vector3DAdd(panel.Normal!, this.vector.Vector(0, 1, 0))) - 1);
            var z = 2 * (Math.Abs(Chart3DVectorRenderer.Vector3DAdd(panel.Normal!, this.vector.Vector(1, 0, 0))) - 1);
            // Faces with no name, or whose name contains "-wall-brush", keep "Light" and their
            // original fill. For other faces: x equal to z gives ZLight; otherwise y equal to x,
            // or a non-zero x with y below x, gives XLight; otherwise a negative x gives ZLight;
            // anything else stays Light. The chosen value becomes the path's Name.
            if (!string.IsNullOrEmpty(panel.Name) && !panel.Name.Contains("-wall-brush", StringComparison.OrdinalIgnoreCase))
            {
                if (x == z)
                {
                    sSideAxis = "ZLight";
                    fill = Chart3DHelper.ApplyZLight(fill);
                }
                else if ((y == x) || (x != 0 && y < x))
                {
                    sSideAxis = "XLight";
                    fill = Chart3DHelper.ApplyXLight(fill);
                }
                else if (x < 0)
                {
                    sSideAxis = "ZLight";
                    fill = Chart3DHelper.ApplyZLight(fill);
                }
                else
                {
                    sSideAxis = "Light";
                }
            }

            string ariaLabel = string.Empty;
            string role = string.Empty;
            string className = string.Empty;
            string id = string.Empty;
            string clipPath = string.Empty;
            // The path id is the chart ID, then "-svg", then the face name, such as the "-0-"
            // names set by CreateBox.
            string pathId = chart.ID + "-svg" + panel.Name;

            // A face carrying text gets that text as its aria label and the role img. Other faces
            // get neither.
            if (!string.IsNullOrEmpty(panel.Text))
            {
                ariaLabel = panel.Text;
                role = "img";
            }

            // Wall-brush faces get className "true".
            if (!string.IsNullOrEmpty(panel.Name) && panel.Name.Contains("-wall-brush", StringComparison.OrdinalIgnoreCase))
            {
                className = "true";
            }

            if (!string.IsNullOrEmpty(panel.ClipPathId))
            {
                clipPath = panel.ClipPathId;
            }

            // id is "0" only for a path id containing that series-0, point-0 region fragment;
            // otherwise it stays empty.
            if (pathId.Contains("0-region-series-0-point-0", StringComparison.InvariantCulture))
            {
                id = "0";
            }
            
            // The stroke is always empty here, whatever the face's stroke. The stroke width and
            // opacity come from the face.
            Chart3DPathOptions option = new Chart3DPathOptions()
            {
                Id = pathId,
                Name = sSideAxis,
                Fill = fill,
                Stroke = string.Empty,
                StrokeWidth = panel.StrokeThickness,
                Opacity = panel.Opacity,
                Direction = dire
            };

            chart.SvgRenderer?.Render3DPath(builder, option, ariaLabel, role, className, id, clipPath);
        }

        /// <summary>
        /// Creates a 3D cylinder based on the given points and properties.
        /// </summary>
        /// <param name="v1">The first point of the cylinder.</param>
        /// <param name="v2">The second point of the cylinder.</param>
        /// <param name="chart3D">The chart object.</param>
        /// <param name="index">The index of the cylinder.</param>
        /// <param name="type">The type of the cylinder.</param>
        /// <param name="stroke">The stroke color of the cylinder.</param>
        /// <param name="fill">The fill color of the cylinder.</param>
        /// <param name="strokeThickness">The thickness of the cylinder's stroke.</param>
        /// <param name="opacity">The opacity of the cylinder.</param>
        /// <param name="name">The name of the cylinder.</param>
        /// <param name="parent">The parent element reference.</param>
        /// <param name="clipPath">The clip path of the cylinder.</param>
        /// <returns>The list of created 3D cylinder polygons.</returns>
        internal List<Chart3DPolygon> CreateCylinder(Chart3DVector v1, Chart3DVector v2, SfChart3D chart3D, int index, string type, string stroke, string fill, double strokeThickness, double opacity, string? name, ElementReference parent, string clipPath = "")
        {
            // Approximates a cylinder inside the v1 to v2 box with 24 side faces. position is the
            // integer division 360/24, giving 15 degrees per step.
            int item = 0;
            double x;
            double y;
            List<Chart3DVector> points = new List<Chart3DVector>();
            int slices = 24;
            double position = 360 / slices;
            double toRadian = Math.PI / 180.0;
            double zPos = (v1.Z + v2.Z) / 2;
            // resPolygons starts with an empty placeholder, so the side face created at step item
            // lands at index item, which resPolygons[item] then refers to. The placeholder stays
            // at index 0 of the returned list.
            List<Chart3DPolygon> resPolygons = new List<Chart3DPolygon>
            {
                new Chart3DPolygon()
            };

            List<KeyValuePair<double, double>> sidePoints = new List<KeyValuePair<double, double>>();
            List<Chart3DVector> topPoints = new List<Chart3DVector>();
            List<Chart3DVector> bottomPoints = new List<Chart3DVector>();
            // The radius is half the smaller of the two cross-section extents: the Y and Z spans
            // for Bar types, the X and Z spans for Column types. For v1 (0,0,0) and v2 (10,40,6),
            // a Column gets radius 3, centred at x 5 and z 3.
            double yRadius = (v2.Y - v1.Y) < (v2.Z - v1.Z) ? ((v2.Y - v1.Y) / 2) : ((v2.Z - v1.Z) / 2);
            double xRadius = (v2.X - v1.X) < (v2.Z - v1.Z) ? ((v2.X - v1.X) / 2) : ((v2.Z - v1.Z) / 2);
            double xPos = (v1.X + v2.X) / 2;
            double yPos = (v1.Y + v2.Y) / 2;

            // Bar types run the axis along X with the circle in the Y-Z plane. Column types run it
            // along Y with the circle in the X-Z plane. Any other type value adds no side faces.
            switch (type)
            {
                case "Bar":
                case "StackingBar":
                case "StackingBar100":
                    // slices + 1 gives 25 iterations, item 0 to 24, covering angles 0 to 360. The
                    // last ring point therefore repeats the first and closes the side. From item 1
                    // on, each step adds a quad between the previous and current ring points,
                    // spanning from one end to the other.
                    slices += 1;
                    while (slices-- > 0)
                    {
                        y = yPos + (yRadius * Math.Cos(item * position * toRadian));
                        double z = zPos + (yRadius * Math.Sin(item * position * toRadian));
                        sidePoints.Add(new KeyValuePair<double, double>(y, z));
                        // The ring points are also collected for the two end faces: topPoints at
                        // v1.X and bottomPoints at v2.X.
                        topPoints.Add(this.vector.Vector(v1.X, sidePoints[item].Key, sidePoints[item].Value));
                        bottomPoints.Add(this.vector.Vector(v2.X, sidePoints[item].Key, sidePoints[item].Value));
                        if (item > 0)
                        {
                            points = new List<Chart3DVector>
                            {
                                this.vector.Vector(v1.X, sidePoints[item - 1].Key, sidePoints[item - 1].Value),
                                this.vector.Vector(v2.X, sidePoints[item - 1].Key, sidePoints[item - 1].Value),
                                this.vector.Vector(v2.X, sidePoints[item].Key, sidePoints[item].Value),
                                this.vector.Vector(v1.X, sidePoints[item].Key, sidePoints[item].Value)
                            };

                            // Side faces use the fill as their stroke, with thickness 0, and are
                            // named "-2-" to "-25-" followed by the name. Each one is clipped and
                            // registered as soon as it is built.
                            resPolygons.Add(this.Polygon3D(points, chart3D, index.ToString(this.culture), fill, 0, opacity, fill, "-" + (item + 1).ToString(this.culture) + "-" + name, parent)!);
                            resPolygons[item].ClipPathId = clipPath;
                            chart3D.Chart3DGraphicsRenderer?.AddVisual(resPolygons[item], chart3D);
                        }

                        item++;
                    }

                    break;
                case "Column":
                case "StackingColumn":
                case "StackingColumn100":
                    slices += 1;
                    while (slices-- > 0)
                    {
                        x = xPos + (xRadius * Math.Cos(item * position * toRadian));
                        double z = zPos + (xRadius * Math.Sin(item * position * toRadian));
                        sidePoints.Add(new KeyValuePair<double, double>(x, z));
                        // In the Column example with radius 3 and centre (5, 3), item 0 gives x 8
                        // and z 3, and item 6 (90 degrees) gives x close to 5 and z 6.
                        topPoints.Add(this.vector.Vector(sidePoints[item].Key, v1.Y, sidePoints[item].Value));
                        bottomPoints.Add(this.vector.Vector(sidePoints[item].Key, v2.Y, sidePoints[item].Value));
                        if (item > 0)
                        {
                            points = new List<Chart3DVector>
                            {
                                this.vector.Vector(sidePoints[item - 1].Key, v1.Y, sidePoints[item - 1].Value),
                                this.vector.Vector(sidePoints[item - 1].Key, v2.Y, sidePoints[item - 1].Value),
                                this.vector.Vector(sidePoints[item].Key, v2.Y, sidePoints[item].Value),
                                this.vector.Vector(sidePoints[item].Key, v1.Y, sidePoints[item].Value)
                            };

                            resPolygons.Add(this.Polygon3D(points, chart3D, index.ToString(this.culture), fill, 0, opacity, fill, "-" + (item + 1).ToString(this.culture) + "-" + name, parent)!);
                            resPolygons[item].ClipPathId = clipPath;
                            chart3D.Chart3DGraphicsRenderer?.AddVisual(resPolygons[item], chart3D);
                        }

                        item++;
                    }

                    break;
            }

            // The end faces are appended after the sides. The bottomPoints face is named "-0-" and
            // has thickness 0; the topPoints face is named "-1-" and uses the given thickness.
            // Both are clipped and registered last, so a Bar or Column result holds 27 faces,
            // including the placeholder.
            resPolygons.Add(this.Polygon3D(bottomPoints, chart3D, index.ToString(this.culture), stroke, 0, opacity, fill, "-0-" + name, parent)!);
            resPolygons.Add(this.Polygon3D(topPoints, chart3D, index.ToString(this.culture), stroke, strokeThickness, opacity, fill, "-1-" + name, parent)!);

            resPolygons[resPolygons.Count - 2].ClipPathId = clipPath;
            resPolygons[resPolygons.Count - 1].ClipPathId = clipPath;

            chart3D.Chart3DGraphicsRenderer?.AddVisual(resPolygons[resPolygons.Count - 2], chart3D);
            chart3D.Chart3DGraphicsRenderer?.AddVisual(resPolygons[resPolygons.Count - 1], chart3D);

            return resPolygons;
        }

        /// <summary>
        /// Draws a template for the specified panel on the Chart3D.
        /// </summary>
        /// <param name="panel">The panel to draw the template on.</param>
        /// <param name="chart3D">The SfChart3D instance.</param>
        public void DrawTemplate(Chart3DPolygon panel, SfChart3D chart3D)
        {
            // Projects the face's first point and hands that screen location to the data label
            // renderer, which builds the label template.
            if (panel == null)
            {
                return;
            }

            var label = panel.LabelElement;
            var basicTransform = this.chart3DRender.Transform;
            if (basicTransform == null)
            {
                return;
            }

            var element = label.Element;
            if (chart3D == null || chart3D.Chart3DTransformRenderer == null)
            {
                return;
            }

            Chart3DInternalLocation point = chart3D.Chart3DTransformRenderer.ToScreen(panel.VectorPoints![0], basicTransform);
            var series = element!.Series;
            if (series == null)
            {
                return;
            }

            var dataLabel = series.DataLabel;
            if (dataLabel == null)
            {
                return;
            }

            var renderer = dataLabel.Renderer;
            if (renderer == null)
            {
                return;
            }

            // VisiblePoints is indexed by the element's PointIndex, so the index must fall within
            // the visible points. The point and the same index are both passed to
            // CreateDataLabelTemplate.
            var point1 = series.Renderer.VisiblePoints?[element.PointIndex];
            renderer.CreateDataLabelTemplate(series, dataLabel, point1!, label.ArgsData!, element.PointIndex, false, point);
        }
    }
}
