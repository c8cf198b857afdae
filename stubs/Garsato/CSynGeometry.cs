// Stand-in for the Garsato importer SDK: materials, polygon soups and poly-polylines.

using System.Collections.Generic;
using System.Xml.Linq;

/// <summary>Stand-in: a material; its setters become attributes of the soups and polylines it applies to.</summary>
public class CSynMaterial
{
    internal readonly XElement m_xml = new XElement("material");

    public void setDiffuse(CSynColorRGB color) { m_xml.SetAttributeValue("diffuse", color); }

    public void setLineColor(CSynColorRGB color) { m_xml.SetAttributeValue("lineColor", color); }

    public void setTransmission(CSynColorRGB color) { m_xml.SetAttributeValue("transmission", color); }
}

/// <summary>Stand-in: a set of triangles, each with optional vertex normals and an optional colour.</summary>
public class CSynPolygonSoup
{
    /// <summary>One triangle: three points, three normals or null, a colour or null.</summary>
    internal class Triangle
    {
        internal CSynPoint3D[] m_points;
        internal CSynPoint3D[] m_normals;
        internal CSynColorRGB m_color;
    }

    internal readonly List<Triangle> m_triangles = new List<Triangle>();

    public void AddTriangle(CSynPoint3D p1, CSynPoint3D p2, CSynPoint3D p3)
    {
        AddTriangle(p1, p2, p3, null);
    }

    public void AddTriangle(CSynPoint3D p1, CSynPoint3D p2, CSynPoint3D p3, CSynColorRGB color)
    {
        m_triangles.Add(new Triangle { m_points = new[] { p1, p2, p3 }, m_color = color });
    }

    public void AddTriangle(CSynPoint3D p1, CSynPoint3D p2, CSynPoint3D p3, CSynPoint3D n1, CSynPoint3D n2, CSynPoint3D n3)
    {
        AddTriangle(p1, p2, p3, n1, n2, n3, null);
    }

    public void AddTriangle(CSynPoint3D p1, CSynPoint3D p2, CSynPoint3D p3, CSynPoint3D n1, CSynPoint3D n2, CSynPoint3D n3, CSynColorRGB color)
    {
        m_triangles.Add(new Triangle { m_points = new[] { p1, p2, p3 }, m_normals = new[] { n1, n2, n3 }, m_color = color });
    }
}

/// <summary>Stand-in: a set of line segments.</summary>
public class CSynPolyPolyline
{
    /// <summary>The segments' end points, two per segment.</summary>
    internal readonly List<CSynPoint3D> m_ends = new List<CSynPoint3D>();

    public void AddLine(float x1, float y1, float z1, float x2, float y2, float z2)
    {
        m_ends.Add(new CSynPoint3D(x1, y1, z1));
        m_ends.Add(new CSynPoint3D(x2, y2, z2));
    }
}
