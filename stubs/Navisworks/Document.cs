// Stand-in for the Navisworks host program: the document, its units and axes.
using System;
using System.Collections.Generic;
using Autodesk.Navisworks.Api.DocumentParts;
using Autodesk.Navisworks.Api.Timeliner;

namespace Autodesk.Navisworks.Api
{
    /// <summary>
    /// Length units of a document or model.
    /// </summary>
    public enum Units
    {
        Meters,
        Centimeters,
        Millimeters,
        Feet,
        Inches,
        Yards,
        Kilometers,
        Miles,
        Micrometers,
        Mils,
        Microinches,
    }

    /// <summary>
    /// A direction or offset in space.
    /// </summary>
    public class Vector3D
    {
        public Vector3D(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public double X { get; private set; }

        public double Y { get; private set; }

        public double Z { get; private set; }
    }

    /// <summary>
    /// A direction of length one; the constructors normalise.
    /// </summary>
    public class UnitVector3D : Vector3D
    {
        public UnitVector3D(double x, double y, double z)
            : base(x / Length(x, y, z), y / Length(x, y, z), z / Length(x, y, z))
        {
        }

        public UnitVector3D(Vector3D vector)
            : this(vector.X, vector.Y, vector.Z)
        {
        }

        private static double Length(double x, double y, double z)
        {
            double length = Math.Sqrt(x * x + y * y + z * z);
            return length > 0.0 ? length : 1.0;
        }
    }

    /// <summary>
    /// An open document: its models, saved selection sets and Timeliner schedule.
    /// </summary>
    public class Document
    {
        public string Title { get; set; } = "";

        public Units Units { get; set; } = Units.Meters;

        public Vector3D UpVector { get; set; } = new Vector3D(0, 0, 1);

        public Vector3D RightVector { get; set; } = new Vector3D(1, 0, 0);

        public Vector3D FrontVector { get; set; } = new Vector3D(0, 1, 0);

        public List<Model> Models { get; } = new List<Model>();

        public DocumentSelectionSets SelectionSets { get; } = new DocumentSelectionSets();

        /// <summary>
        /// The schedule that GetTimeliner() returns.
        /// </summary>
        public DocumentTimeliner Timeliner { get; set; } = new DocumentTimeliner();

        /// <summary>
        /// Reads a document file (the stand-in's XML format, see DocumentFile).
        /// </summary>
        public static Document Open(string fileName)
        {
            return DocumentFile.Read(fileName);
        }
    }
}

namespace Autodesk.Navisworks.Api.DocumentParts
{
    /// <summary>
    /// The document's saved selection sets, in a tree of groups.
    /// </summary>
    public class DocumentSelectionSets
    {
        public GroupItem RootItem { get; set; } = new GroupItem();
    }
}
