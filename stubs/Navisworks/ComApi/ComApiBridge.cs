// Stand-in for the Navisworks host program's COM API: the bridge from the .NET API and the
// objects behind it. Compiled into the add-in's assembly (see src/valrilix.csproj), since Mono has
// no COM type equivalence and the compiler hides [TypeIdentifier] types of other assemblies.
using System;
using System.Collections;
using System.Collections.Generic;
using Autodesk.Navisworks.Api.Interop.ComApi;

namespace Autodesk.Navisworks.Api.ComApi
{
    /// <summary>
    /// Gives the COM API's view of the active document and of its items.
    /// </summary>
    public static class ComApiBridge
    {
        /// <summary>
        /// The state of the active document.
        /// </summary>
        public static InwOpState3 State
        {
            get { return new NwOpState(); }
        }

        /// <summary>
        /// The item's path: its 1-based child indexes below its model root, after a 1 for the root.
        /// </summary>
        public static InwOaPath ToInwOaPath(ModelItem item)
        {
            return new NwOaPath(item);
        }

        /// <summary>
        /// A 1-based array, as COM hands arrays out.
        /// </summary>
        internal static Array OneBased<T>(IList<T> values)
        {
            Array array = Array.CreateInstance(typeof(T), new[] { values.Count }, new[] { 1 });
            for (int i = 0; i < values.Count; ++i)
            {
                array.SetValue(values[i], i + 1);
            }
            return array;
        }
    }

    /// <summary>
    /// The document state: makes property objects and property nodes.
    /// </summary>
    internal class NwOpState : InwOpState3
    {
        public object ObjectFactory(nwEObjectType eType, object ovReserved1, object ovReserved2)
        {
            switch (eType)
            {
                case nwEObjectType.eObjectType_nwOaPropertyVec: return new NwOaPropertyVec();
                case nwEObjectType.eObjectType_nwOaProperty: return new NwOaProperty();
            }
            throw new NotSupportedException("the stand-in makes no " + eType);
        }

        public InwGUIPropertyNode GetGUIPropertyNode(InwOaPath p_path, bool b_show_internal)
        {
            return new NwGUIPropertyNode(((NwOaPath)p_path).Item);
        }
    }

    /// <summary>
    /// An item's node in the property window: writes user-defined categories into the item.
    /// </summary>
    internal class NwGUIPropertyNode : InwGUIPropertyNode2
    {
        private readonly ModelItem m_item;

        public NwGUIPropertyNode(ModelItem item)
        {
            m_item = item;
        }

        /// <summary>
        /// Replaces the item's category named internal_name, or adds it; its values are strings.
        /// </summary>
        public void SetUserDefined(int ndx, string user_name, string internal_name, InwOaPropertyVec props)
        {
            PropertyCategory category = new PropertyCategory { Name = internal_name, DisplayName = user_name };
            foreach (InwOaProperty prop in props.Properties())
            {
                category.Properties.Add(new DataProperty
                {
                    Name = prop.name,
                    DisplayName = prop.UserName,
                    Value = new VariantData(VariantDataType.DisplayString, Convert.ToString(prop.value)),
                });
            }
            m_item.PropertyCategories.RemoveAll(c => c.Name == internal_name);
            m_item.PropertyCategories.Add(category);
        }
    }

    /// <summary>
    /// A property made by ObjectFactory.
    /// </summary>
    internal class NwOaProperty : InwOaProperty
    {
        public object value { get; set; }

        public string name { get; set; }

        public string UserName { get; set; }
    }

    /// <summary>
    /// A list of properties made by ObjectFactory.
    /// </summary>
    internal class NwOaPropertyVec : InwOaPropertyVec
    {
        private readonly NwOaPropertyColl m_properties = new NwOaPropertyColl();

        public InwOaPropertyColl Properties()
        {
            return m_properties;
        }
    }

    /// <summary>
    /// The live list behind a property vector.
    /// </summary>
    internal class NwOaPropertyColl : InwOaPropertyColl
    {
        private readonly List<object> m_items = new List<object>();

        public void Add(object p_newVal)
        {
            m_items.Add(p_newVal);
        }

        public IEnumerator GetEnumerator()
        {
            return m_items.GetEnumerator();
        }
    }

    /// <summary>
    /// The path to an item.
    /// </summary>
    internal class NwOaPath : InwOaPath
    {
        public NwOaPath(ModelItem item)
        {
            Item = item;
            List<int> indexes = new List<int>();
            for (ModelItem current = item; current.Parent != null; current = current.Parent)
            {
                indexes.Insert(0, current.Parent.Children.IndexOf(current) + 1);
            }
            indexes.Insert(0, 1);
            ArrayData = ComApiBridge.OneBased(indexes);
        }

        public ModelItem Item { get; private set; }

        public object ArrayData { get; set; }

        /// <summary>
        /// One fragment when the item has geometry, else none.
        /// </summary>
        public InwNodeFragsColl Fragments()
        {
            List<object> fragments = new List<object>();
            if (Item.HasGeometry)
            {
                fragments.Add(new NwOaFragment(Item));
            }
            return new NwNodeFragsColl(fragments);
        }
    }

    /// <summary>
    /// The fragments of a path.
    /// </summary>
    internal class NwNodeFragsColl : InwNodeFragsColl
    {
        private readonly List<object> m_fragments;

        public NwNodeFragsColl(List<object> fragments)
        {
            m_fragments = fragments;
        }

        public IEnumerator GetEnumerator()
        {
            return m_fragments.GetEnumerator();
        }
    }

    /// <summary>
    /// An item's geometry as one fragment.
    /// </summary>
    internal class NwOaFragment : InwOaFragment3
    {
        private readonly ModelItem m_item;

        public NwOaFragment(ModelItem item)
        {
            m_item = item;
        }

        public InwOaPath path
        {
            get { return new NwOaPath(m_item); }
        }

        public nwEVertexProperty VertexProps
        {
            get
            {
                nwEVertexProperty props = nwEVertexProperty.eNONE;
                if (m_item.Geometry.HasNormals) props |= nwEVertexProperty.eNORMAL;
                if (m_item.Geometry.HasColors) props |= nwEVertexProperty.eCOLOR;
                if (m_item.Geometry.HasTextureCoordinates) props |= nwEVertexProperty.eTEX_COORD;
                return props;
            }
        }

        public InwLTransform3f GetLocalToWorldMatrix()
        {
            return new NwLTransform(m_item.Geometry.LocalToWorld);
        }

        /// <summary>
        /// Calls the callback once per triangle, line and point; normals and colours are given
        /// when bits asks for them and the geometry has them.
        /// </summary>
        public void GenerateSimplePrimitives(nwEVertexProperty bits, InwSimplePrimitivesCB cb)
        {
            bool normals = (bits & nwEVertexProperty.eNORMAL) != 0 && m_item.Geometry.HasNormals;
            bool colors = (bits & nwEVertexProperty.eCOLOR) != 0 && m_item.Geometry.HasColors;
            Func<Vertex, InwSimpleVertex> vertex = v => new NwSimpleVertex(v, normals, colors);
            foreach (Vertex[] t in m_item.Geometry.Triangles)
            {
                cb.Triangle(vertex(t[0]), vertex(t[1]), vertex(t[2]));
            }
            foreach (Vertex[] l in m_item.Geometry.Lines)
            {
                cb.Line(vertex(l[0]), vertex(l[1]));
            }
            foreach (Vertex p in m_item.Geometry.Points)
            {
                cb.Point(vertex(p));
            }
        }
    }

    /// <summary>
    /// A local-to-world transform; Matrix is a 1-based array of 16 doubles.
    /// </summary>
    internal class NwLTransform : InwLTransform3f3
    {
        public NwLTransform(double[] matrix)
        {
            Matrix = ComApiBridge.OneBased(matrix);
        }

        public object Matrix { get; private set; }
    }

    /// <summary>
    /// A vertex handed to the primitives callback: 1-based arrays of 3 floats, normal and colour
    /// null unless given.
    /// </summary>
    internal class NwSimpleVertex : InwSimpleVertex
    {
        public NwSimpleVertex(Vertex vertex, bool normal, bool color)
        {
            coord = ComApiBridge.OneBased(vertex.Coord);
            this.normal = normal && vertex.Normal != null ? ComApiBridge.OneBased(vertex.Normal) : null;
            this.color = color && vertex.Color != null ? ComApiBridge.OneBased(vertex.Color) : null;
        }

        public object coord { get; private set; }

        public object normal { get; private set; }

        public object color { get; private set; }
    }
}
