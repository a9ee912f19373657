/*
 * The 3-D engine of the chart. Vectors and 4x4 matrices (rows are multiplied by the matrix),
 * the view transform (rotation about the plot's centre, then a perspective projection), the polygon,
 * label and tick elements, a BSP tree that orders polygons back to front for the viewer, the
 * graphics renderer that collects the scene, prepares the view and draws it, and the walls.
 * Model space: x to the right, y down (screen pixels), z into the screen from 0 (front) to the
 * chart depth (back wall).
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Syncfusion.Blazor.Chart3D.Internal
{
    /// <summary>
    /// A point or direction in model space. Split pieces of polygons hold references to the same
    /// instances, so changing one vector moves every polygon that shares it.
    /// </summary>
    public class Chart3DVector
    {
        public double X { get; set; }
        public double Y { get; set; }
        public double Z { get; set; }
    }

    /// <summary>
    /// A projected location: X and Y are screen pixels after perspective scaling, and Z is the
    /// unscaled view-space depth.
    /// </summary>
    public class Chart3DInternalLocation
    {
        public double X { get; set; }
        public double Y { get; set; }
        public double Z { get; set; }
    }

    /// <summary>
    /// Vector helpers. The instance's own X, Y and Z are touched only by the constructor and
    /// Normalize; the other methods work on their arguments.
    /// </summary>
    public class Chart3DVectorRenderer
    {
        public Chart3DVectorRenderer(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public double X { get; set; }
        public double Y { get; set; }
        public double Z { get; set; }

        public Chart3DVector Vector(double x, double y, double z) => new Chart3DVector { X = x, Y = y, Z = z };

        public Chart3DVector Vector3DMinus(Chart3DVector a, Chart3DVector b) => Vector(a.X - b.X, a.Y - b.Y, a.Z - b.Z);

        /// <summary>The cross product a × b.</summary>
        public Chart3DVector Vector3DMultiply(Chart3DVector a, Chart3DVector b) => Vector((a.Y * b.Z) - (a.Z * b.Y), (a.Z * b.X) - (a.X * b.Z), (a.X * b.Y) - (a.Y * b.X));

        /// <summary>The dot product a · b.</summary>
        public static double Vector3DAdd(Chart3DVector a, Chart3DVector b) => (a.X * b.X) + (a.Y * b.Y) + (a.Z * b.Z);

        public static double GetLength(Chart3DVector v) => Math.Sqrt((v.X * v.X) + (v.Y * v.Y) + (v.Z * v.Z));

        /// <summary>
        /// The BSP builder uses this to decide whether a polygon has a usable plane. A null, NaN or
        /// zero-length normal disqualifies it.
        /// </summary>
        public static bool IsValid(Chart3DVector v) => v != null && !double.IsNaN(v.X) && !double.IsNaN(v.Y) && !double.IsNaN(v.Z) && GetLength(v) > 0;

        /// <summary>The unit normal of the plane through three points.</summary>
        public Chart3DVector GetNormal(Chart3DVector p1, Chart3DVector p2, Chart3DVector p3)
        {
            // The normal is (p1 - p2) × (p3 - p2), so its sign follows the point order. With p1 =
            // (1,0,0), p2 = origin and p3 = (0,1,0), the result is (0,0,1).
            Chart3DVector n = Vector3DMultiply(Vector3DMinus(p1, p2), Vector3DMinus(p3, p2));
            double length = GetLength(n);
            // Collinear or repeated points give an almost zero cross product. It is returned
            // undivided instead of being scaled by a near-zero length.
            return length < 1e-12 ? n : Vector(n.X / length, n.Y / length, n.Z / length);
        }

        public void Normalize()
        {
            double length = Math.Sqrt((X * X) + (Y * Y) + (Z * Z));
            // A zero vector is left unchanged instead of being divided by zero.
            if (length > 0)
            {
                X /= length;
                Y /= length;
                Z /= length;
            }
        }
    }

    /// <summary>
    /// 4x4 matrices stored as jagged arrays. Points are row vectors multiplied on the left, so
    /// translation lives in the fourth row.
    /// </summary>
    public class Chart3DMatrixRenderer
    {
        public static double[][] GetIdentityMatrix()
        {
            return new[] { new double[] { 1, 0, 0, 0 }, new double[] { 0, 1, 0, 0 }, new double[] { 0, 0, 1, 0 }, new double[] { 0, 0, 0, 1 } };
        }

        /// <summary>
        /// With row vectors, v·(a·b) applies a first and then b. Argument order therefore fixes the
        /// order of the transforms.
        /// </summary>
        public static double[][] GetMatrixMultiplication(double[][] a, double[][] b)
        {
            var result = new double[4][];
            for (int i = 0; i < 4; i++)
            {
                result[i] = new double[4];
                for (int j = 0; j < 4; j++)
                {
                    for (int k = 0; k < 4; k++)
                    {
                        result[i][j] += a[i][k] * b[k][j];
                    }
                }
            }
            return result;
        }

        public static double[][] Translate(double x, double y, double z)
        {
            double[][] m = GetIdentityMatrix();
            m[3][0] = x;
            m[3][1] = y;
            m[3][2] = z;
            return m;
        }

        /// <summary>Rotation about the x axis: y' = y cos a + z sin a, z' = z cos a − y sin a.</summary>
        public double[][] Tilt(double angle)
        {
            double[][] m = GetIdentityMatrix();
            m[1][1] = Math.Cos(angle);
            m[1][2] = -Math.Sin(angle);
            m[2][1] = Math.Sin(angle);
            m[2][2] = Math.Cos(angle);
            return m;
        }

        /// <summary>Rotation about the y axis: x' = x cos a − z sin a, z' = x sin a + z cos a.</summary>
        public double[][] Turn(double angle)
        {
            double[][] m = GetIdentityMatrix();
            m[0][0] = Math.Cos(angle);
            m[0][2] = Math.Sin(angle);
            m[2][0] = -Math.Sin(angle);
            m[2][2] = Math.Cos(angle);
            return m;
        }

        /// <summary>The point <paramref name="v"/> times the matrix (homogeneous, divided by w).</summary>
        public static Chart3DVector GetMatrixVectorMultiple(double[][] m, Chart3DVector v)
        {
            if (m == null || v == null)
            {
                return null;
            }
            double x = (v.X * m[0][0]) + (v.Y * m[1][0]) + (v.Z * m[2][0]) + m[3][0];
            double y = (v.X * m[0][1]) + (v.Y * m[1][1]) + (v.Z * m[2][1]) + m[3][1];
            double z = (v.X * m[0][2]) + (v.Y * m[1][2]) + (v.Z * m[2][2]) + m[3][2];
            double w = (v.X * m[0][3]) + (v.Y * m[1][3]) + (v.Z * m[2][3]) + m[3][3];
            // A w of zero is treated as 1 to avoid an infinite result. For the affine matrices
            // built here, w is always 1.
            w = w == 0 ? 1 : w;
            return new Chart3DVector { X = x / w, Y = y / w, Z = z / w };
        }

        /// <summary>The direction <paramref name="v"/> (the z axis when null) times the rotation part of the matrix.</summary>
        public static Chart3DVector GetMatrixVectorAnd(double[][] m, Chart3DVector v)
        {
            // Only the 3x3 part is used, so directions are rotated but never translated.
            v ??= new Chart3DVector { X = 0, Y = 0, Z = 1 };
            return new Chart3DVector
            {
                X = (v.X * m[0][0]) + (v.Y * m[1][0]) + (v.Z * m[2][0]),
                Y = (v.X * m[0][1]) + (v.Y * m[1][1]) + (v.Z * m[2][1]),
                Z = (v.X * m[0][2]) + (v.Y * m[1][2]) + (v.Z * m[2][2]),
            };
        }

        /// <summary>
        /// For a pure rotation the transpose is also the inverse. Eye relies on this to map view
        /// directions back into model space.
        /// </summary>
        public static double[][] Transpose(double[][] m)
        {
            var result = new double[4][];
            for (int i = 0; i < 4; i++)
            {
                result[i] = new double[4];
                for (int j = 0; j < 4; j++)
                {
                    result[i][j] = m[j][i];
                }
            }
            return result;
        }
    }

    /// <summary>A view: the viewing area, rotation and tilt (degrees), depth and perspective angle, and the matrices computed from them.</summary>
    public class Chart3DBasicTransform
    {
        public Size ViewingArea { get; set; }
        public double Rotation { get; set; }
        public double Tilt { get; set; }
        public double Depth { get; set; }
        public double PerspectiveAngle { get; set; }
        public Chart3DVector Center { get; set; } = new Chart3DVector();
        public double[][] RotationMatrix { get; set; } = Chart3DMatrixRenderer.GetIdentityMatrix();
        public double[][] ResultMatrix { get; set; } = Chart3DMatrixRenderer.GetIdentityMatrix();
        /// <summary>
        /// Infinity means no perspective: ToScreen then leaves points unscaled, and Eye returns a
        /// direction instead of a point.
        /// </summary>
        public double ViewDistance { get; set; } = double.PositiveInfinity;
    }

    public class Chart3DBasicRenderer
    {
        /// <summary>
        /// Holds the transform that the polygon renderer and the chart share.
        /// </summary>
        public Chart3DBasicTransform Transform { get; set; }
    }

    public class Chart3DTransformRenderer
    {
        private readonly Chart3DMatrixRenderer matrix = new Chart3DMatrixRenderer();

        public Chart3DBasicTransform Transform3D(Size size)
        {
            // A null size gives a 0x0 viewing area, which puts the centre at the origin.
            return new Chart3DBasicTransform { ViewingArea = size ?? new Size(0, 0) };
        }

        /// <summary>Computes the rotation about the view's centre and the perspective distance (none at a zero angle).</summary>
        public void Transform(Chart3DBasicTransform transform)
        {
            if (transform == null)
            {
                return;
            }
            double width = transform.ViewingArea?.Width ?? 0;
            double height = transform.ViewingArea?.Height ?? 0;
            // The view pivots about the middle of the viewing area, halfway into the chart depth.
            transform.Center = new Chart3DVector { X = width / 2, Y = height / 2, Z = transform.Depth / 2 };
            // Turn is applied before Tilt, because row vectors take the left matrix first.
            double[][] rotation = Chart3DMatrixRenderer.GetMatrixMultiplication(matrix.Turn(Rad(transform.Rotation)), matrix.Tilt(Rad(transform.Tilt)));
            transform.RotationMatrix = rotation;
            // Move the centre to the origin, rotate, then move it back, so the rotation happens
            // about the centre. The centre itself maps to itself.
            transform.ResultMatrix = Chart3DMatrixRenderer.GetMatrixMultiplication(
                Chart3DMatrixRenderer.GetMatrixMultiplication(Chart3DMatrixRenderer.Translate(-transform.Center.X, -transform.Center.Y, -transform.Center.Z), rotation),
                Chart3DMatrixRenderer.Translate(transform.Center.X, transform.Center.Y, transform.Center.Z));
            double angle = transform.PerspectiveAngle;
            // Example: an 800x600 area with a 90° angle gives 400 / tan(45°) = 400. An angle that
            // is NaN, at or below 0, or at or above 180 switches perspective off.
            transform.ViewDistance = double.IsNaN(angle) || angle <= 0 || angle >= 180 ? double.PositiveInfinity : Math.Max(width, height) / 2 / Math.Tan(Rad(angle) / 2);
        }

        /// <summary>
        /// A NaN angle counts as 0°.
        /// </summary>
        private static double Rad(double degree) => double.IsNaN(degree) ? 0 : degree * Math.PI / 180;

        /// <summary>The point rotated into view space.</summary>
        public static Chart3DVector ToView(Chart3DVector vector, Chart3DBasicTransform transform)
        {
            return Chart3DMatrixRenderer.GetMatrixVectorMultiple(transform.ResultMatrix, vector);
        }

        /// <summary>The screen location of a model point.</summary>
        public Chart3DInternalLocation ToScreen(Chart3DVector vector, Chart3DBasicTransform transform)
        {
            if (vector == null || transform == null)
            {
                return new Chart3DInternalLocation();
            }
            Chart3DVector p = ToView(vector, transform);
            double factor = 1;
            if (!double.IsInfinity(transform.ViewDistance))
            {
                // Only depth beyond the z = 0 plane shrinks points, by D / (D + z). With D = 400
                // and z = 100, the factor is 0.8.
                double distance = transform.ViewDistance + Math.Max(p.Z, 0);
                factor = distance > 1e-6 ? transform.ViewDistance / distance : 1;
            }
            return new Chart3DInternalLocation
            {
                X = transform.Center.X + ((p.X - transform.Center.X) * factor),
                Y = transform.Center.Y + ((p.Y - transform.Center.Y) * factor),
                Z = p.Z,
            };
        }

        /// <summary>The viewer in model space: a point for a perspective view, else the direction toward the viewer (W = 0).</summary>
        public static (Chart3DVector Point, bool IsDirection) Eye(Chart3DBasicTransform transform)
        {
            // Transposing the rotation inverts it and maps view-space directions back into model
            // space.
            double[][] inverse = Chart3DMatrixRenderer.Transpose(transform.RotationMatrix);
            if (double.IsInfinity(transform.ViewDistance))
            {
                // Orthographic view: the viewer lies along the view's -z axis at infinity, so only
                // that direction, rotated back, is returned.
                return (Chart3DMatrixRenderer.GetMatrixVectorAnd(inverse, new Chart3DVector { X = 0, Y = 0, Z = -1 }), true);
            }
            // The viewer sits ViewDistance in front of the z = 0 plane, on the axis through the
            // centre, matching the D + z used in ToScreen. Its offset from the centre is rotated
            // back before the centre is added.
            var eye = new Chart3DVector { X = 0, Y = 0, Z = -transform.ViewDistance - transform.Center.Z };
            Chart3DVector rotated = Chart3DMatrixRenderer.GetMatrixVectorAnd(inverse, eye);
            return (new Chart3DVector { X = rotated.X + transform.Center.X, Y = rotated.Y + transform.Center.Y, Z = rotated.Z + transform.Center.Z }, false);
        }
    }

    public class PolygonElement
    {
        public string Tag { get; set; }
        public ElementReference Parent { get; set; }
    }

    /// <summary>
    /// A polygon carrying this element is drawn as a line, and the BSP tree places it without using
    /// it as a plane.
    /// </summary>
    public class Chart3DTickElement
    {
        public string Id { get; set; } = string.Empty;
        public double Width { get; set; }
        public double Opacity { get; set; } = 1;
        public string Stroke { get; set; } = string.Empty;
        public string Tag { get; set; } = "line";
        public string AxisName { get; set; } = string.Empty;
        public ElementReference Child { get; set; }
    }

    public class Chart3DTickPosition
    {
        public double X1 { get; set; }
        public double Y1 { get; set; }
        public double X2 { get; set; }
        public double Y2 { get; set; }
    }

    /// <summary>
    /// A polygon carrying this element is drawn as text or as a data label template, and the BSP
    /// tree places it by its first point.
    /// </summary>
    public class Chart3DLabelElement
    {
        public string Id { get; set; } = string.Empty;
        public double Width { get; set; }
        public double Height { get; set; }
        public double? Angle { get; set; }
        public string Tag { get; set; } = "text";
        public string TextAnchor { get; set; } = "middle";
        public string Fill { get; set; } = string.Empty;
        public ChartFontOptions Font { get; set; } = new ChartFontOptions();
        public Chart3DVisibleLabels Label { get; set; }
        public Chart3DDataElement Element { get; set; }
        public Chart3DSeries Series { get; set; }
        public Chart3DPoint Point { get; set; }
        public int PointIndex { get; set; }
        public Chart3DTextRenderEventArgs ArgsData { get; set; }
        public ElementReference Child { get; set; }
    }

    public class Chart3DPathOptions
    {
        public string Id { get; set; } = string.Empty;
        public string Name { get; set; } = string.Empty;
        public string Fill { get; set; } = string.Empty;
        public string Stroke { get; set; } = string.Empty;
        public double StrokeWidth { get; set; }
        public double Opacity { get; set; } = 1;
        public string Direction { get; set; } = string.Empty;
    }

    /// <summary>A planar polygon of the scene (a box face, a wall, or the carrier of a line or text) with its plane (Normal, D).</summary>
    public class Chart3DPolygon
    {
        /// <summary>
        /// VectorPoints drive the BSP plane tests, and Points holds a separate list copy. The plane
        /// is Normal·p + D, whose positive side counts as front.
        /// </summary>
        public List<Chart3DVector> VectorPoints { get; set; } = new List<Chart3DVector>();
        public List<Chart3DVector> Points { get; set; } = new List<Chart3DVector>();
        public Chart3DVector Normal { get; set; } = new Chart3DVector();
        public double D { get; set; }
        public string Name { get; set; } = string.Empty;
        public object Tag { get; set; }
        public string Fill { get; set; } = string.Empty;
        public double Opacity { get; set; } = 1;
        public double StrokeThickness { get; set; }
        public string ClipPathId { get; set; } = string.Empty;
        public Chart3DTickElement Element { get; set; }
        public Chart3DLabelElement LabelElement { get; set; }
        public PolygonElement PolygonElement { get; set; }
        public string Text { get; set; } = string.Empty;
        public bool IsSplit { get; set; }
        public int Index { get; set; }

        /// <summary>
        /// A piece of a split polygon lies in the original plane, so Normal and D are reused. Every
        /// other reference is shared, not copied, and IsSplit marks the result as a piece.
        /// </summary>
        internal Chart3DPolygon CopyWith(List<Chart3DVector> points)
        {
            return new Chart3DPolygon
            {
                VectorPoints = points,
                Points = points.ToList(),
                Normal = Normal,
                D = D,
                Name = Name,
                Tag = Tag,
                Fill = Fill,
                Opacity = Opacity,
                StrokeThickness = StrokeThickness,
                ClipPathId = ClipPathId,
                Element = Element,
                LabelElement = LabelElement,
                PolygonElement = PolygonElement,
                Text = Text,
                IsSplit = true,
                Index = Index,
            };
        }
    }

    /// <summary>A node of the BSP tree: the polygons in one plane and the subtrees in front of and behind it.</summary>
    public class Chart3DBspNode
    {
        /// <summary>
        /// The first entry is the node's divider. Later entries are polygons coplanar with it,
        /// stored without being split.
        /// </summary>
        public List<Chart3DPolygon> Plane { get; set; } = new List<Chart3DPolygon>();
        public Chart3DBspNode Front { get; set; }
        public Chart3DBspNode Back { get; set; }
    }

    /// <summary>Builds a BSP tree of the scene's polygons and lists them from the farthest to the nearest for a viewer.</summary>
    public class Chart3DBinaryTreeBuilder
    {
        /// <summary>
        /// Points within 0.0005 of a plane count as lying on it. This keeps polygons that only
        /// touch, such as box faces sharing an edge, from being split by rounding noise.
        /// </summary>
        private const double Epsilon = 0.0005;

        /// <summary>
        /// A polygon is flat only when it carries no line or text element, has at least three
        /// points and has a usable normal. Only flat polygons can divide space.
        /// </summary>
        private static bool IsFlat(Chart3DPolygon polygon) => polygon.Element == null && polygon.LabelElement == null && polygon.VectorPoints.Count >= 3 && Chart3DVectorRenderer.IsValid(polygon.Normal);

        /// <summary>
        /// Signed distance n·p + D. It is positive in front of the plane and measured in pixels
        /// when the normal has unit length.
        /// </summary>
        private static double Distance(Chart3DPolygon plane, Chart3DVector point) => Chart3DVectorRenderer.Vector3DAdd(plane.Normal, point) + plane.D;

        public Chart3DBspNode Build(List<Chart3DPolygon> polygons)
        {
            // Flat polygons build the tree first. Lines and texts are inserted afterwards, so they
            // become leaves instead of cutting other polygons, and null entries are dropped.
            var planes = polygons.Where(p => p != null && IsFlat(p)).ToList();
            var rest = polygons.Where(p => p != null && !IsFlat(p)).ToList();
            Chart3DBspNode root = BuildNode(planes);
            foreach (Chart3DPolygon item in rest)
            {
                root = Insert(root, item);
            }
            return root;
        }

        private Chart3DBspNode BuildNode(List<Chart3DPolygon> polygons)
        {
            if (polygons.Count == 0)
            {
                return null;
            }
            // The first polygon always divides, with no balancing, so the input order shapes the
            // tree.
            Chart3DPolygon divider = polygons[0];
            var node = new Chart3DBspNode();
            node.Plane.Add(divider);
            var front = new List<Chart3DPolygon>();
            var back = new List<Chart3DPolygon>();
            for (int i = 1; i < polygons.Count; i++)
            {
                Split(divider, polygons[i], node.Plane, front, back);
            }
            node.Front = BuildNode(front);
            node.Back = BuildNode(back);
            return node;
        }

        /// <summary>Lines and texts are placed by their first point and never split.</summary>
        private Chart3DBspNode Insert(Chart3DBspNode node, Chart3DPolygon item)
        {
            // Reaching an empty subtree makes a new leaf whose only entry is the item.
            if (node == null)
            {
                var leaf = new Chart3DBspNode();
                leaf.Plane.Add(item);
                return leaf;
            }
            Chart3DPolygon divider = node.Plane[0];
            // A leaf whose divider is a line or text has no plane. Later items are chained into
            // its Front, which is drawn after it. Items without points also go there.
            if (!IsFlat(divider) || item.VectorPoints.Count == 0)
            {
                node.Front = Insert(node.Front, item);
                return node;
            }
            // A line is read from points 0 and 2. The pieces built below keep that three-point
            // layout by repeating their first point.
            if (item.Element != null && item.VectorPoints.Count >= 3)
            {
                Chart3DVector start = item.VectorPoints[0];
                Chart3DVector end = item.VectorPoints[2];
                double d0 = Distance(divider, start);
                double d2 = Distance(divider, end);
                if ((d0 > Epsilon && d2 < -Epsilon) || (d0 < -Epsilon && d2 > Epsilon))
                {
                    // Example: d0 = 3 and d2 = -1 give t = 0.75, so the cut lies three quarters of
                    // the way from start to end, exactly on the plane.
                    double t = d0 / (d0 - d2);
                    var cut = new Chart3DVector { X = start.X + ((end.X - start.X) * t), Y = start.Y + ((end.Y - start.Y) * t), Z = start.Z + ((end.Z - start.Z) * t) };
                    Chart3DPolygon first = item.CopyWith(new List<Chart3DVector> { start, start, cut });
                    Chart3DPolygon second = item.CopyWith(new List<Chart3DVector> { cut, cut, end });
                    // The piece that holds the start goes to the start's side, and the other piece
                    // goes to the opposite side.
                    if (d0 > 0)
                    {
                        node.Front = Insert(node.Front, first);
                        node.Back = Insert(node.Back, second);
                    }
                    else
                    {
                        node.Back = Insert(node.Back, first);
                        node.Front = Insert(node.Front, second);
                    }
                    return node;
                }
                // When the line does not cross, the endpoint farther from the plane decides the
                // side. With d0 = 0.0002 and d2 = -4 the line goes behind, even though its start
                // touches the plane.
                double side = Math.Abs(d0) > Math.Abs(d2) ? d0 : d2;
                if (side >= 0)
                {
                    node.Front = Insert(node.Front, item);
                }
                else
                {
                    node.Back = Insert(node.Back, item);
                }
                return node;
            }
            // Text goes by its anchor point. Any other non-flat polygon goes by the average
            // distance of its vertices, and points lying on the plane count as front.
            double distance = item.LabelElement != null ? Distance(divider, item.VectorPoints[0]) : item.VectorPoints.Average(p => Distance(divider, p));
            if (distance >= 0)
            {
                node.Front = Insert(node.Front, item);
            }
            else
            {
                node.Back = Insert(node.Back, item);
            }
            return node;
        }

        /// <summary>Puts <paramref name="polygon"/> in front of, behind or on the divider's plane, splitting it when it crosses.</summary>
        internal static void Split(Chart3DPolygon divider, Chart3DPolygon polygon, List<Chart3DPolygon> coplanar, List<Chart3DPolygon> front, List<Chart3DPolygon> back)
        {
            List<Chart3DVector> points = polygon.VectorPoints;
            var distances = points.Select(p => Distance(divider, p)).ToArray();
            bool anyFront = distances.Any(d => d > Epsilon);
            bool anyBack = distances.Any(d => d < -Epsilon);
            // Every vertex lies within Epsilon of the plane, so the polygon joins the divider's
            // node unsplit.
            if (!anyFront && !anyBack)
            {
                coplanar.Add(polygon);
                return;
            }
            if (!anyBack)
            {
                front.Add(polygon);
                return;
            }
            if (!anyFront)
            {
                back.Add(polygon);
                return;
            }
            var frontPoints = new List<Chart3DVector>();
            var backPoints = new List<Chart3DVector>();
            // Each edge (i, i+1), wrapping round to the first vertex, is visited in turn. A vertex
            // on the plane goes to both halves, and an edge that strictly crosses adds its
            // intersection to both. A square with two vertices at +2 and two at -2 splits into two
            // four-point halves.
            for (int i = 0; i < points.Count; i++)
            {
                int j = (i + 1) % points.Count;
                Chart3DVector a = points[i];
                Chart3DVector b = points[j];
                double da = distances[i];
                double db = distances[j];
                if (da >= -Epsilon)
                {
                    frontPoints.Add(a);
                }
                if (da <= Epsilon)
                {
                    backPoints.Add(a);
                }
                if ((da > Epsilon && db < -Epsilon) || (da < -Epsilon && db > Epsilon))
                {
                    double t = da / (da - db);
                    var cut = new Chart3DVector { X = a.X + ((b.X - a.X) * t), Y = a.Y + ((b.Y - a.Y) * t), Z = a.Z + ((b.Z - a.Z) * t) };
                    frontPoints.Add(cut);
                    backPoints.Add(cut);
                }
            }
            // A half with fewer than three points has no area and is dropped.
            if (frontPoints.Count >= 3)
            {
                front.Add(polygon.CopyWith(frontPoints));
            }
            if (backPoints.Count >= 3)
            {
                back.Add(polygon.CopyWith(backPoints));
            }
        }

        /// <summary>The polygons of the tree from the farthest to the nearest for the viewer at <paramref name="eye"/> (a direction toward the viewer when <paramref name="isDirection"/>).</summary>
        public List<Chart3DPolygon> GetDrawOrder(Chart3DBspNode node, Chart3DVector eye, bool isDirection)
        {
            var result = new List<Chart3DPolygon>();
            Traverse(node, eye, isDirection, result);
            return result;
        }

        private static void Traverse(Chart3DBspNode node, Chart3DVector eye, bool isDirection, List<Chart3DPolygon> result)
        {
            if (node == null)
            {
                return;
            }
            Chart3DPolygon divider = node.Plane[0];
            // For an orthographic view, the sign of the normal's dot product with the direction
            // toward the viewer decides which side is near; for a perspective view, the eye's
            // signed distance does. A plane-less divider counts as 1, so Front is drawn after it.
            double side = !IsFlat(divider) ? 1 : isDirection ? Chart3DVectorRenderer.Vector3DAdd(divider.Normal, eye) : Distance(divider, eye);
            Chart3DBspNode near = side >= 0 ? node.Front : node.Back;
            Chart3DBspNode far = side >= 0 ? node.Back : node.Front;
            // Painter's order: the far subtree first, then this node's polygons, then the near
            // subtree. Nearer surfaces therefore paint over farther ones.
            Traverse(far, eye, isDirection, result);
            result.AddRange(node.Plane);
            Traverse(near, eye, isDirection, result);
        }
    }

    /// <summary>Collects the scene's polygons, keeps the view transform, and draws the scene ordered back to front.</summary>
    public class Chart3DGraphicsRenderer
    {
        /// <summary>
        /// PrepareView replaces this with the chart's own polygon renderer.
        /// </summary>
        internal Chart3DPolygonRenderer polygonObj { get; set; } = new Chart3DPolygonRenderer();

        public void AddVisual(Chart3DPolygon polygon, SfChart3D chart)
        {
            if (polygon == null || chart == null)
            {
                return;
            }
            // Polygons build up on the chart; this method only appends to the list.
            chart.Chart3DPolygons ??= new List<Chart3DPolygon>();
            chart.Chart3DPolygons.Add(polygon);
        }

        /// <summary>
        /// Each call builds a new transform from the arguments, computes its matrices, and stores
        /// it on the chart's polygon renderer. Chart3DBasicRenderer then points at the same object,
        /// so sorting and drawing both see this view.
        /// </summary>
        public void PrepareView(double perspectiveAngle, double depth, double rotation, double tilt, Size size, SfChart3D chart)
        {
            if (chart == null)
            {
                return;
            }
            chart.Chart3DTransformRenderer ??= new Chart3DTransformRenderer();
            Chart3DBasicTransform transform = chart.Chart3DTransformRenderer.Transform3D(size);
            transform.PerspectiveAngle = perspectiveAngle;
            transform.Depth = depth;
            transform.Rotation = rotation;
            transform.Tilt = tilt;
            chart.Chart3DTransformRenderer.Transform(transform);
            chart.Chart3DPolygonRenderer ??= new Chart3DPolygonRenderer();
            chart.Chart3DPolygonRenderer.chart3DRender.Transform = transform;
            chart.Chart3DBasicRenderer = chart.Chart3DPolygonRenderer.chart3DRender;
            polygonObj = chart.Chart3DPolygonRenderer;
        }

        /// <summary>The scene's polygons ordered for drawing with the current view.</summary>
        internal List<Chart3DPolygon> GetSortedPolygons(SfChart3D chart)
        {
            // No view has been prepared yet, or no polygons have been added, so there is nothing
            // to order.
            Chart3DBasicTransform transform = chart.Chart3DPolygonRenderer?.chart3DRender.Transform;
            if (transform == null || chart.Chart3DPolygons == null)
            {
                return new List<Chart3DPolygon>();
            }
            chart.Chart3DBinaryTreeBuilder ??= new Chart3DBinaryTreeBuilder();
            // The tree is rebuilt from every polygon on each call. Splits therefore never pile up
            // across redraws, and the order always follows the current eye.
            Chart3DBspNode tree = chart.Chart3DBinaryTreeBuilder.Build(chart.Chart3DPolygons);
            (Chart3DVector eye, bool isDirection) = Chart3DTransformRenderer.Eye(transform);
            return chart.Chart3DBinaryTreeBuilder.GetDrawOrder(tree, eye, isDirection);
        }

        /// <summary>Draws the scene; a rotation from the browser (not NaN) changes the view first.</summary>
        public void View(RenderTreeBuilder builder, SfChart3D chart, double rotation, double tilt, Size size, double perspectiveAngle, double depth)
        {
            if (chart == null || builder == null)
            {
                return;
            }
            // The view is rebuilt when a rotation is passed in, or when none exists yet. Each NaN
            // argument falls back to the chart's own setting, and a null size falls back to
            // AvailableSize.
            if (!double.IsNaN(rotation) || chart.Chart3DPolygonRenderer?.chart3DRender.Transform == null)
            {
                PrepareView(double.IsNaN(perspectiveAngle) ? chart.PerspectiveAngle : perspectiveAngle, double.IsNaN(depth) ? chart.Depth : depth, double.IsNaN(rotation) ? chart.RotationAngle : rotation, double.IsNaN(tilt) ? chart.TiltAngle : tilt, size ?? chart.AvailableSize, chart);
            }
            Chart3DPolygonRenderer renderer = chart.Chart3DPolygonRenderer;
            // Each polygon is drawn according to what it carries: a label as a template or as
            // text, a tick element as a line, and anything else as a filled polygon.
            foreach (Chart3DPolygon polygon in GetSortedPolygons(chart))
            {
                if (polygon.LabelElement != null)
                {
                    if (polygon.LabelElement.Series?.DataLabel?.Chart3DDataLabelTemplate != null)
                    {
                        renderer.DrawTemplate(polygon, chart);
                    }
                    else
                    {
                        renderer.DrawText(builder, polygon, chart);
                    }
                }
                else if (polygon.Element != null)
                {
                    renderer.DrawLine(builder, polygon, chart);
                }
                else
                {
                    renderer.Draw(builder, polygon, chart);
                }
            }
        }
    }

    /// <summary>Adds the back, side and bottom walls of the plot area to the scene.</summary>
    public class Chart3DWallRenderer
    {
        public void Update3DWall(SfChart3D chart)
        {
            // Walls need the series clip rectangle and both the polygon and vector renderers. If
            // any of them is missing, no wall is added.
            Rect rect = chart?.Chart3DAxisRendererContainer?.AxisLayout?.SeriesClipRect;
            if (rect == null || chart.Chart3DPolygonRenderer == null || chart.Chart3DVectorRenderer == null)
            {
                return;
            }
            Chart3DVectorRenderer v = chart.Chart3DVectorRenderer;
            Chart3DPolygonRenderer polygons = chart.Chart3DPolygonRenderer;
            double wall = chart.WallSize;
            double depth = chart.Depth;
            // WallColor overrides both wall colors. Otherwise each wall takes its theme color, or
            // a fixed default when no theme style is set.
            string color = !string.IsNullOrEmpty(chart.WallColor) ? chart.WallColor : chart.Chart3DThemeStyle?.BackWall ?? "#d3d3d3";
            string sideColor = !string.IsNullOrEmpty(chart.WallColor) ? chart.WallColor : chart.Chart3DThemeStyle?.LeftWall ?? "#d3d3d3";
            double left = rect.X;
            double right = rect.X + rect.Width;
            double top = rect.Y;
            double bottom = rect.Y + rect.Height;
            // When any vertical axis sits on the opposed side, the side wall moves from the left
            // to the right of the plot area.
            bool opposed = chart.Chart3DAxisRendererContainer.Renderers.Any(r => r.Orientation == Orientation.Vertical && r.Axis != null && r.Axis.IsAxisOpposedPosition);
            // The back wall is a box over the plot rectangle, running from the chart depth to one
            // wall thickness behind it, so it lies behind every series.
            polygons.CreateBox(v.Vector(left, top, depth), v.Vector(right, bottom, depth + wall), chart, 0, color, color, 0.1, 1, false, "-back-wall-brush", chart.Element);
            if (opposed)
            {
                polygons.CreateBox(v.Vector(right, top, -0.1), v.Vector(right + wall, bottom, depth + wall), chart, 0, sideColor, sideColor, 0.1, 1, false, "-right-wall-brush", chart.Element);
            }
            else
            {
                // Side walls run from just in front of z = 0 to the back of the back wall, so the
                // corners meet.
                polygons.CreateBox(v.Vector(left - wall, top, -0.1), v.Vector(left, bottom, depth + wall), chart, 0, sideColor, sideColor, 0.1, 1, false, "-left-wall-brush", chart.Element);
            }
            // The bottom wall reaches one wall thickness past both sides, so it meets the side
            // wall whichever side that wall is on.
            polygons.CreateBox(v.Vector(left - wall, bottom, -0.1), v.Vector(right + wall, bottom + wall, depth + wall), chart, 0, sideColor, sideColor, 0.1, 1, false, "-bottom-wall-brush", chart.Element);
        }
    }
}
