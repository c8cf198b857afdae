// Stand-in for the Navisworks host program: an item's property categories and typed values.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Autodesk.Navisworks.Api
{
    /// <summary>
    /// An item's property categories.
    /// </summary>
    public class PropertyCategoryCollection : List<PropertyCategory>
    {
        public PropertyCategory FindCategoryByName(string name)
        {
            return Find(c => c.Name == name);
        }

        public PropertyCategory FindCategoryByDisplayName(string displayName)
        {
            return Find(c => c.DisplayName == displayName);
        }
    }

    /// <summary>
    /// A named group of properties (a tab of the host's property window).
    /// </summary>
    public class PropertyCategory
    {
        public string Name { get; set; } = "";

        public string DisplayName { get; set; } = "";

        public DataPropertyCollection Properties { get; } = new DataPropertyCollection();
    }

    /// <summary>
    /// A category's properties.
    /// </summary>
    public class DataPropertyCollection : List<DataProperty>
    {
        public DataProperty FindPropertyByName(string name)
        {
            return Find(p => p.Name == name);
        }
    }

    /// <summary>
    /// One property: an internal name, a display name and a value.
    /// </summary>
    public class DataProperty
    {
        public string Name { get; set; } = "";

        public string DisplayName { get; set; } = "";

        public VariantData Value { get; set; } = new VariantData(VariantDataType.None, null);
    }

    /// <summary>
    /// The kind of value a VariantData holds.
    /// </summary>
    public enum VariantDataType
    {
        None,
        Boolean,
        DateTime,
        DisplayString,
        Double,
        DoubleAngle,
        DoubleArea,
        DoubleLength,
        DoubleVolume,
        IdentifierString,
        Int32,
        NamedConstant,
        Point2D,
        Point3D,
    }

    /// <summary>
    /// A value from a fixed set, shown by its display name.
    /// </summary>
    public class NamedConstant
    {
        public NamedConstant(int value, string displayName)
        {
            Value = value;
            DisplayName = displayName;
        }

        public int Value { get; private set; }

        public string DisplayName { get; private set; }

        public override string ToString()
        {
            return DisplayName;
        }
    }

    /// <summary>
    /// A typed property value. Value holds a bool, DateTime, string, double, int, NamedConstant,
    /// or for a point a double[] of two or three coordinates; lengths, areas and volumes are in
    /// the model's units, angles in radians.
    /// </summary>
    public class VariantData
    {
        public VariantData(VariantDataType dataType, object value)
        {
            DataType = dataType;
            Value = value;
        }

        public VariantDataType DataType { get; private set; }

        public object Value { get; private set; }

        public bool IsBoolean { get { return DataType == VariantDataType.Boolean; } }

        public bool IsDateTime { get { return DataType == VariantDataType.DateTime; } }

        public bool IsDisplayString { get { return DataType == VariantDataType.DisplayString; } }

        public bool IsDouble { get { return DataType == VariantDataType.Double; } }

        public bool IsDoubleAngle { get { return DataType == VariantDataType.DoubleAngle; } }

        public bool IsDoubleArea { get { return DataType == VariantDataType.DoubleArea; } }

        public bool IsDoubleLength { get { return DataType == VariantDataType.DoubleLength; } }

        public bool IsDoubleVolume { get { return DataType == VariantDataType.DoubleVolume; } }

        public bool IsAnyDouble
        {
            get { return IsDouble || IsDoubleAngle || IsDoubleArea || IsDoubleLength || IsDoubleVolume; }
        }

        public bool IsIdentifierString { get { return DataType == VariantDataType.IdentifierString; } }

        public bool IsInt32 { get { return DataType == VariantDataType.Int32; } }

        public bool IsNamedConstant { get { return DataType == VariantDataType.NamedConstant; } }

        public bool IsPoint2D { get { return DataType == VariantDataType.Point2D; } }

        public bool IsPoint3D { get { return DataType == VariantDataType.Point3D; } }

        public bool ToBoolean() { return (bool)Value; }

        public DateTime ToDateTime() { return (DateTime)Value; }

        public string ToDisplayString() { return (string)Value; }

        public double ToDouble() { return (double)Value; }

        public double ToDoubleAngle() { return (double)Value; }

        public double ToDoubleArea() { return (double)Value; }

        public double ToDoubleLength() { return (double)Value; }

        public double ToDoubleVolume() { return (double)Value; }

        public double ToAnyDouble() { return (double)Value; }

        public string ToIdentifierString() { return (string)Value; }

        public int ToInt32() { return (int)Value; }

        public NamedConstant ToNamedConstant() { return (NamedConstant)Value; }

        /// <summary>
        /// The value as text, e.g. "(1, 2, 3)" for a point; dates as ISO 8601, numbers with a dot.
        /// </summary>
        public override string ToString()
        {
            if (Value is double[] point)
            {
                return "(" + string.Join(", ", Array.ConvertAll(point, d => d.ToString(CultureInfo.InvariantCulture))) + ")";
            }
            if (Value is DateTime date)
            {
                return date.ToString("s", CultureInfo.InvariantCulture);
            }
            return Convert.ToString(Value, CultureInfo.InvariantCulture) ?? "";
        }
    }
}
