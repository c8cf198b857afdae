// Stand-in for the Navisworks host program: models, their item trees and the items' geometry.
using System;
using System.Collections.Generic;

namespace Autodesk.Navisworks.Api
{
    /// <summary>
    /// One loaded file: its units and the root of its item tree.
    /// </summary>
    public class Model
    {
        public Units Units { get; set; } = Units.Meters;

        public ModelItem RootItem { get; set; }
    }

    /// <summary>
    /// A list of model items.
    /// </summary>
    public class ModelItemCollection : List<ModelItem>
    {
    }

    /// <summary>
    /// A node of a model's item tree. Equality is by reference, so items can key sets and maps.
    /// </summary>
    public class ModelItem
    {
        public string DisplayName { get; set; } = "";

        public string ClassDisplayName { get; set; } = "";

        public bool IsHidden { get; set; }

        public ModelItem Parent { get; private set; }

        public ModelItemCollection Children { get; } = new ModelItemCollection();

        public PropertyCategoryCollection PropertyCategories { get; } = new PropertyCategoryCollection();

        /// <summary>
        /// The item's own geometry, or null.
        /// </summary>
        public ModelGeometry Geometry { get; set; }

        public bool HasGeometry { get { return Geometry != null; } }

        /// <summary>
        /// Appends a child and makes this item its parent.
        /// </summary>
        public void AddChild(ModelItem child)
        {
            child.Parent = this;
            Children.Add(child);
        }

        public override string ToString()
        {
            return DisplayName.Length > 0 ? DisplayName : ClassDisplayName;
        }
    }

    /// <summary>
    /// The kinds of primitives that a geometry holds, as bits.
    /// </summary>
    [Flags]
    public enum PrimitiveTypes
    {
        None = 0,
        Triangles = 1,
        Lines = 2,
        Points = 16,
    }

    /// <summary>
    /// A colour with red, green and blue from 0 to 1.
    /// </summary>
    public class Color
    {
        public Color(double r, double g, double b)
        {
            R = r;
            G = g;
            B = b;
        }

        public double R { get; private set; }

        public double G { get; private set; }

        public double B { get; private set; }
    }

    /// <summary>
    /// A vertex of a primitive in the geometry's local coordinates: a position and, when the
    /// geometry has them, a normal and a colour (three values each, else null).
    /// </summary>
    public class Vertex
    {
        public float[] Coord { get; set; }

        public float[] Normal { get; set; }

        public float[] Color { get; set; }
    }

    /// <summary>
    /// An item's geometry: appearance, local-to-world matrix and primitives (the COM part hands
    /// these out as fragments).
    /// </summary>
    public class ModelGeometry
    {
        public Color ActiveColor { get; set; }

        /// <summary>
        /// From 0 (opaque) to 1.
        /// </summary>
        public double ActiveTransparency { get; set; }

        /// <summary>
        /// True when the triangles' vertices have normals.
        /// </summary>
        public bool HasNormals { get; set; }

        /// <summary>
        /// True when the triangles' vertices have colours.
        /// </summary>
        public bool HasColors { get; set; }

        /// <summary>
        /// True when the vertices have texture coordinates (which the add-in never reads).
        /// </summary>
        public bool HasTextureCoordinates { get; set; }

        /// <summary>
        /// Sixteen values, row by row, for row vectors: the translation is in elements 12, 13, 14.
        /// </summary>
        public double[] LocalToWorld { get; set; } = { 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1 };

        /// <summary>
        /// Three vertices each.
        /// </summary>
        public List<Vertex[]> Triangles { get; } = new List<Vertex[]>();

        /// <summary>
        /// Two vertices each.
        /// </summary>
        public List<Vertex[]> Lines { get; } = new List<Vertex[]>();

        public List<Vertex> Points { get; } = new List<Vertex>();

        /// <summary>
        /// The kinds of primitives present.
        /// </summary>
        public PrimitiveTypes PrimitiveTypes
        {
            get
            {
                PrimitiveTypes types = PrimitiveTypes.None;
                if (Triangles.Count > 0) types |= PrimitiveTypes.Triangles;
                if (Lines.Count > 0) types |= PrimitiveTypes.Lines;
                if (Points.Count > 0) types |= PrimitiveTypes.Points;
                return types;
            }
        }
    }
}
