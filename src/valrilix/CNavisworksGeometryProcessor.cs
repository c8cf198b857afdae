////////////////////////////////////////////////////////////////////////////////////////////////////
// file:	CNavisworksGeometryProcessor.cs
//
// summary:	Implements the navisworks geometry processor class
////////////////////////////////////////////////////////////////////////////////////////////////////

using System;
using Autodesk.Navisworks.Api;



namespace valrilix
{
    /// <summary>
    /// Receives primitive callbacks from the Navisworks COM API through the InwSimplePrimitivesCB
    /// interface. Line segments go into the polyline set and triangles into the polygon soup given
    /// to the constructor; points and snap points are ignored. Triangle adds normals and a colour
    /// depending on VertexPropertiesToProcess. Exceptions inside each callback are caught, so a
    /// primitive that cannot be read is skipped and the callback returns normally.
    /// </summary>
    class CNavisworksGeometryProcessor : Autodesk.Navisworks.Api.Interop.ComApi.InwSimplePrimitivesCB
    {

        /// <summary>
        /// Gets or sets a value indicating whether the process wireframe geometry.
        /// </summary>
        ///
        /// <returns>
        /// True if it succeeds, false if it fails.
        /// </returns>
        public bool ProcessWireframeGeometry { get; set; }

        /// <summary>
        /// Gets or sets the vertex properties to process.
        /// </summary>
        ///
        /// <returns>
        /// The vertex properties to process.
        /// </returns>
        public Autodesk.Navisworks.Api.Interop.ComApi.nwEVertexProperty VertexPropertiesToProcess { get; set; }

        /// <summary>
        /// Constructor.
        /// </summary>
        public CNavisworksGeometryProcessor(
            CSynPolygonSoup faceSet,
            CSynPolyPolyline lineSet)
        {
            // Defaults: lines are kept and no vertex properties are read, so triangles are stored
            // as positions only until the caller sets VertexPropertiesToProcess.
            ProcessWireframeGeometry = true;
            VertexPropertiesToProcess = Autodesk.Navisworks.Api.Interop.ComApi.nwEVertexProperty.eNONE;
            // Either target may be null; the matching callback then returns at once, so a null
            // lineSet, for example, discards every Line call.
            m_faceSet = faceSet;
            m_lineSet = lineSet;
        }

        /// <summary>
        /// Lines.
        /// </summary>
        public void Line(Autodesk.Navisworks.Api.Interop.ComApi.InwSimpleVertex v1, Autodesk.Navisworks.Api.Interop.ComApi.InwSimpleVertex v2 )
        {
            if (ProcessWireframeGeometry == false ||
                m_lineSet == null)
                return;

            // A null array from a failed as-cast, or a failed cast, throws inside this block, and
            // the empty catch discards the segment without any report.
            try
            {
                // coord is a COM array read through System.Array, and the code takes the
                // components at indices 1, 2 and 3, so it is read as a 1-based array; each element
                // is unboxed to float, and one that is not a boxed float throws
                // InvalidCastException, which the catch absorbs.
                System.Array p1 = v1.coord as System.Array;
                System.Array p2 = v2.coord as System.Array;
                m_lineSet.AddLine((float)p1.GetValue(1), (float)p1.GetValue(2), (float)p1.GetValue(3), (float)p2.GetValue(1), (float)p2.GetValue(2), (float)p2.GetValue(3) );
            }

            catch (System.Exception)
            {

            }
            return;
        }


        /// <summary>
        /// Points.
        /// </summary>
        public void Point(Autodesk.Navisworks.Api.Interop.ComApi.InwSimpleVertex v1)
        { 
        
        } 

        /// <summary>
        /// Snap points.
        /// </summary>
        public void SnapPoint(Autodesk.Navisworks.Api.Interop.ComApi.InwSimpleVertex v1) 
        { 
        
        }

        /// <summary>
        /// Triangles.
        /// </summary>
        public void Triangle(Autodesk.Navisworks.Api.Interop.ComApi.InwSimpleVertex v1,Autodesk.Navisworks.Api.Interop.ComApi.InwSimpleVertex v2,Autodesk.Navisworks.Api.Interop.ComApi.InwSimpleVertex v3)
        {
            if (m_faceSet == null)
                return;

            try
            {
                // Positions use the same 1-based layout as in Line; if coord is not an array, the
                // as-cast gives null, GetValue throws, and the triangle lands in the catch.
                System.Array p1 = v1.coord as System.Array;
                System.Array p2 = v2.coord as System.Array;
                System.Array p3 = v3.coord as System.Array;
                // These two flags pick which of the four AddTriangle branches below runs.
                bool vertex_normal = false;
                bool vertex_color = false;

                // Only these exact flag combinations enable normals or colour; texture coordinates
                // are never exported, and any other combination falls to default and yields plain
                // triangles.
                switch (VertexPropertiesToProcess)
                {
                    case Autodesk.Navisworks.Api.Interop.ComApi.nwEVertexProperty.eNORMAL:
                        {
                            vertex_normal = true; 
                        }
                        break;
                    case Autodesk.Navisworks.Api.Interop.ComApi.nwEVertexProperty.eCOLOR:
                        {
                            vertex_color = true;
                        }
                        break;
                    // Texture coordinates are dropped, so this behaves like colour only.
                    case Autodesk.Navisworks.Api.Interop.ComApi.nwEVertexProperty.eCOLOR | Autodesk.Navisworks.Api.Interop.ComApi.nwEVertexProperty.eTEX_COORD:
                        {
                            vertex_color = true;
                        }
                        break;
                    case Autodesk.Navisworks.Api.Interop.ComApi.nwEVertexProperty.eNORMAL | Autodesk.Navisworks.Api.Interop.ComApi.nwEVertexProperty.eCOLOR:
                        {
                            vertex_normal = true;
                            vertex_color = true;
                        }
                        break;
                    // Normals with texture coordinates: the texture data is dropped, so this acts
                    // like eNORMAL alone.
                    case Autodesk.Navisworks.Api.Interop.ComApi.nwEVertexProperty.eNORMAL | Autodesk.Navisworks.Api.Interop.ComApi.nwEVertexProperty.eTEX_COORD:
                        {
                            vertex_normal = true;
                        }
                        break;
                    // All three flags: normals and colour are both used, and texture coordinates
                    // are again ignored.
                    case Autodesk.Navisworks.Api.Interop.ComApi.nwEVertexProperty.eNORMAL | Autodesk.Navisworks.Api.Interop.ComApi.nwEVertexProperty.eCOLOR | Autodesk.Navisworks.Api.Interop.ComApi.nwEVertexProperty.eTEX_COORD:
                        {
                            vertex_normal = true;
                            vertex_color = true;
                        }
                        break;
                    default:
                        break;
                }

                // No extra data: only the three corner positions go to AddTriangle.
                if (vertex_normal == false &&
                    vertex_color == false)
                {
                    m_faceSet.AddTriangle(new CSynPoint3D((float)p1.GetValue(1), (float)p1.GetValue(2), (float)p1.GetValue(3)),
                        new CSynPoint3D((float)p2.GetValue(1), (float)p2.GetValue(2), (float)p2.GetValue(3)),
                        new CSynPoint3D((float)p3.GetValue(1), (float)p3.GetValue(2), (float)p3.GetValue(3)));

                    return;
                }

                if (vertex_normal == true && vertex_color == false)
                {
                    // One normal per vertex, read from indices 1 to 3 like the positions; if
                    // normal is not an array, the as-cast yields null, GetValue throws, and the
                    // whole triangle is skipped.
                    System.Array v1_normal = v1.normal as System.Array;
                    System.Array v2_normal = v2.normal as System.Array;
                    System.Array v3_normal = v3.normal as System.Array;
                    m_faceSet.AddTriangle(new CSynPoint3D((float)p1.GetValue(1), (float)p1.GetValue(2), (float)p1.GetValue(3)),
                        new CSynPoint3D((float)p2.GetValue(1), (float)p2.GetValue(2), (float)p2.GetValue(3)),
                        new CSynPoint3D((float)p3.GetValue(1), (float)p3.GetValue(2), (float)p3.GetValue(3)),
                        new CSynPoint3D((float)v1_normal.GetValue(1), (float)v1_normal.GetValue(2), (float)v1_normal.GetValue(3)),
                        new CSynPoint3D((float)v2_normal.GetValue(1), (float)v2_normal.GetValue(2), (float)v2_normal.GetValue(3)),
                        new CSynPoint3D((float)v3_normal.GetValue(1), (float)v3_normal.GetValue(2), (float)v3_normal.GetValue(3)) );
                    return;
                }

                if (vertex_normal == false && vertex_color == true)
                {
                    System.Array v1_color = v1.color as System.Array;
                    System.Array v2_color = v2.color as System.Array;
                    System.Array v3_color = v3.color as System.Array;
                    // One colour for the whole triangle, built from components 1 to 3 of the first
                    // vertex's colour array; any further component is not read.
                    CSynColorRGB color = new CSynColorRGB((float)v1_color.GetValue(1), (float)v1_color.GetValue(2), (float)v1_color.GetValue(3));
                    m_faceSet.AddTriangle(new CSynPoint3D((float)p1.GetValue(1), (float)p1.GetValue(2), (float)p1.GetValue(3)),
                        new CSynPoint3D((float)p2.GetValue(1), (float)p2.GetValue(2), (float)p2.GetValue(3)),
                        new CSynPoint3D((float)p3.GetValue(1), (float)p3.GetValue(2), (float)p3.GetValue(3)),
                        color);
                    return;
                }

                if (vertex_normal == true && vertex_color == true)
                {
                    // Both normals and colour: the per-vertex normals of the second branch
                    // combined with the single first-vertex colour of the third.
                    System.Array v1_normal = v1.normal as System.Array;
                    System.Array v2_normal = v2.normal as System.Array;
                    System.Array v3_normal = v3.normal as System.Array;
                    System.Array v1_color = v1.color as System.Array;
                    System.Array v2_color = v2.color as System.Array;
                    System.Array v3_color = v3.color as System.Array;


                    CSynColorRGB color = new CSynColorRGB((float)v1_color.GetValue(1), (float)v1_color.GetValue(2), (float)v1_color.GetValue(3));
                    m_faceSet.AddTriangle(new CSynPoint3D((float)p1.GetValue(1), (float)p1.GetValue(2), (float)p1.GetValue(3)),
                        new CSynPoint3D((float)p2.GetValue(1), (float)p2.GetValue(2), (float)p2.GetValue(3)),
                        new CSynPoint3D((float)p3.GetValue(1), (float)p3.GetValue(2), (float)p3.GetValue(3)),
                        new CSynPoint3D((float)v1_normal.GetValue(1), (float)v1_normal.GetValue(2), (float)v1_normal.GetValue(3)),
                        new CSynPoint3D((float)v2_normal.GetValue(1), (float)v2_normal.GetValue(2), (float)v2_normal.GetValue(3)),
                        new CSynPoint3D((float)v3_normal.GetValue(1), (float)v3_normal.GetValue(2), (float)v3_normal.GetValue(3)),
                        color);
                    return;
                }
            }
            catch (System.Exception)
            {

            }
            // Reached after a swallowed exception or when no branch above matched; each flag pair
            // with a branch returns from it.
            return;
        }

        /// <summary>
        /// Target for triangles; may be null, in which case Triangle returns at once.
        /// </summary>
        private CSynPolygonSoup m_faceSet;
        /// <summary>
        /// Target for line segments; when it is null or ProcessWireframeGeometry is false, Line
        /// does nothing.
        /// </summary>
        private CSynPolyPolyline m_lineSet;
    }
}
