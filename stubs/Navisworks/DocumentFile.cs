// Stand-in for the Navisworks host program: reads a document from the stand-in's XML format
// (documented in README.md; host/site.xml is an example).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Autodesk.Navisworks.Api.Timeliner;

namespace Autodesk.Navisworks.Api
{
    /// <summary>
    /// Reads a document file: models with their item trees, selection sets and the Timeliner.
    /// Items are referred to by paths of names from the model root, e.g. "Model A/Level 1/Wall".
    /// </summary>
    internal static class DocumentFile
    {
        /// <summary>
        /// Loads an XML document file with LINQ to XML and builds a Document from it. Attributes on
        /// the root element give the title, the units (Meters when left out) and the up, right and
        /// front axes (Z, X and Y when left out). Each model element becomes a Model, and its item
        /// tree is read recursively, with property categories and geometry. Selection sets and the
        /// Timeliner are read only after every model is added, because their ref elements name
        /// items by slash-separated paths that are looked up in the models already read. A path
        /// that matches no item, the wrong count of numbers, an unknown enum name or an unknown
        /// property type throws InvalidDataException.
        /// </summary>
        public static Document Read(string fileName)
        {
            XElement root = XDocument.Load(fileName).Root;
            Document document = new Document
            {
                Title = Text(root, "title"),
                Units = ReadUnits(root),
                UpVector = ReadVector(root, "up") ?? new Vector3D(0, 0, 1),
                RightVector = ReadVector(root, "right") ?? new Vector3D(1, 0, 0),
                FrontVector = ReadVector(root, "front") ?? new Vector3D(0, 1, 0),
            };
            foreach (XElement element in root.Elements("model"))
            {
                document.Models.Add(ReadModel(element));
            }
            XElement sets = root.Element("sets");
            if (sets != null)
            {
                ReadGroup(document, sets, document.SelectionSets.RootItem);
            }
            XElement timeliner = root.Element("timeliner");
            if (timeliner != null)
            {
                ReadTimeliner(document, timeliner);
            }
            return document;
        }

        private static Model ReadModel(XElement element)
        {
            Model model = new Model
            {
                Units = ReadUnits(element),
                RootItem = ReadItem(element),
            };
            return model;
        }

        private static ModelItem ReadItem(XElement element)
        {
            ModelItem item = new ModelItem
            {
                DisplayName = Text(element, "name"),
                ClassDisplayName = Text(element, "class"),
                IsHidden = Text(element, "hidden") == "true",
            };
            foreach (XElement category in element.Elements("category"))
            {
                item.PropertyCategories.Add(ReadCategory(category));
            }
            XElement geometry = element.Element("geometry");
            if (geometry != null)
            {
                item.Geometry = ReadGeometry(geometry);
            }
            foreach (XElement child in element.Elements("item"))
            {
                item.AddChild(ReadItem(child));
            }
            return item;
        }

        private static PropertyCategory ReadCategory(XElement element)
        {
            PropertyCategory category = new PropertyCategory { DisplayName = Text(element, "display") };
            category.Name = Text(element, "name", category.DisplayName);
            foreach (XElement p in element.Elements("p"))
            {
                DataProperty property = new DataProperty { DisplayName = Text(p, "display") };
                property.Name = Text(p, "name", property.DisplayName);
                property.Value = ReadValue(Text(p, "type", "string"), Text(p, "value"));
                category.Properties.Add(property);
            }
            return category;
        }

        private static VariantData ReadValue(string type, string text)
        {
            switch (type)
            {
                case "string": return new VariantData(VariantDataType.DisplayString, text);
                case "id": return new VariantData(VariantDataType.IdentifierString, text);
                case "bool": return new VariantData(VariantDataType.Boolean, text == "true");
                case "int": return new VariantData(VariantDataType.Int32, int.Parse(text, CultureInfo.InvariantCulture));
                case "double": return new VariantData(VariantDataType.Double, Number(text));
                case "length": return new VariantData(VariantDataType.DoubleLength, Number(text));
                case "area": return new VariantData(VariantDataType.DoubleArea, Number(text));
                case "volume": return new VariantData(VariantDataType.DoubleVolume, Number(text));
                case "angle": return new VariantData(VariantDataType.DoubleAngle, Number(text));
                case "date": return new VariantData(VariantDataType.DateTime, ReadDate(text));
                case "point2": return new VariantData(VariantDataType.Point2D, Numbers(text, 2));
                case "point3": return new VariantData(VariantDataType.Point3D, Numbers(text, 3));
                case "constant":
                    int colon = text.IndexOf(':');
                    int value;
                    if (colon > 0 && int.TryParse(text.Substring(0, colon), out value))
                    {
                        return new VariantData(VariantDataType.NamedConstant, new NamedConstant(value, text.Substring(colon + 1)));
                    }
                    return new VariantData(VariantDataType.NamedConstant, new NamedConstant(0, text));
            }
            throw new InvalidDataException("unknown property type '" + type + "'");
        }

        private static ModelGeometry ReadGeometry(XElement element)
        {
            ModelGeometry geometry = new ModelGeometry
            {
                ActiveColor = ReadColor(element, "color"),
                ActiveTransparency = Number(Text(element, "transparency", "0")),
            };
            if (element.Attribute("matrix") != null)
            {
                geometry.LocalToWorld = Numbers(Text(element, "matrix"), 16);
            }
            List<XElement> triangles = element.Elements("tri").ToList();
            foreach (XElement triangle in triangles)
            {
                geometry.Triangles.Add(ReadVertices(triangle, 3));
            }
            foreach (XElement line in element.Elements("line"))
            {
                geometry.Lines.Add(ReadVertices(line, 2));
            }
            foreach (XElement point in element.Elements("point"))
            {
                geometry.Points.Add(ReadVertices(point, 1)[0]);
            }
            geometry.HasNormals = triangles.Count > 0 && triangles.All(t => t.Attribute("n") != null);
            geometry.HasColors = triangles.Count > 0 && triangles.All(t => t.Attribute("c") != null);
            geometry.HasTextureCoordinates = (bool?)element.Attribute("texcoords") ?? false;
            return geometry;
        }

        /// <summary>
        /// Reads count vertices: positions from "v", normals from "n" and colours from "c"
        /// (three numbers a vertex each; "n" and "c" may be left out).
        /// </summary>
        private static Vertex[] ReadVertices(XElement element, int count)
        {
            float[][] coords = ReadTriples(element, "v", count);
            float[][] normals = ReadTriples(element, "n", count);
            float[][] colors = ReadTriples(element, "c", count);
            if (coords == null) throw new InvalidDataException("<" + element.Name + "> has no v");
            Vertex[] vertices = new Vertex[count];
            for (int i = 0; i < count; ++i)
            {
                vertices[i] = new Vertex { Coord = coords[i], Normal = normals?[i], Color = colors?[i] };
            }
            return vertices;
        }

        private static float[][] ReadTriples(XElement element, string name, int count)
        {
            if (element.Attribute(name) == null) return null;
            double[] numbers = Numbers(Text(element, name), 3 * count);
            float[][] triples = new float[count][];
            for (int i = 0; i < count; ++i)
            {
                triples[i] = new[] { (float)numbers[3 * i], (float)numbers[3 * i + 1], (float)numbers[3 * i + 2] };
            }
            return triples;
        }

        private static void ReadGroup(Document document, XElement element, GroupItem group)
        {
            foreach (XElement child in element.Elements())
            {
                if (child.Name == "group")
                {
                    GroupItem subgroup = new GroupItem { DisplayName = Text(child, "name") };
                    ReadGroup(document, child, subgroup);
                    group.Children.Add(subgroup);
                }
                else if (child.Name == "set")
                {
                    SelectionSet set = new SelectionSet { DisplayName = Text(child, "name"), Search = ReadSearch(child) };
                    set.ExplicitModelItems.AddRange(ReadRefs(document, child));
                    group.Children.Add(set);
                }
            }
        }

        private static Search ReadSearch(XElement parent)
        {
            XElement element = parent.Element("search");
            if (element == null) return null;
            return new Search
            {
                CategoryDisplayName = Text(element, "category"),
                PropertyDisplayName = Text(element, "property"),
                Value = Text(element, "value"),
            };
        }

        private static IEnumerable<ModelItem> ReadRefs(Document document, XElement parent)
        {
            return parent.Elements("ref").Select(r => FindItem(document, Text(r, "path"))).ToList();
        }

        /// <summary>
        /// Finds an item by the names on its path from its model's root item; an item without a
        /// name is named by its class name.
        /// </summary>
        private static ModelItem FindItem(Document document, string path)
        {
            string[] names = path.Split('/');
            IEnumerable<ModelItem> candidates = document.Models.Select(m => m.RootItem);
            ModelItem item = null;
            foreach (string name in names)
            {
                item = candidates.FirstOrDefault(i => i.ToString() == name);
                if (item == null) throw new InvalidDataException("no item '" + path + "'");
                candidates = item.Children;
            }
            return item;
        }

        private static void ReadTimeliner(Document document, XElement element)
        {
            DocumentTimeliner timeliner = document.Timeliner;
            timeliner.Settings.DefaultSimulationStatus = ReadStatus(element, "default");
            foreach (XElement appearance in element.Elements("appearance"))
            {
                timeliner.SimulationAppearances.Add(new SimulationAppearance
                {
                    DisplayName = Text(appearance, "name"),
                    Color = ReadColor(appearance, "color") ?? new Color(0.5, 0.5, 0.5),
                    Transparency = Number(Text(appearance, "transparency", "0")),
                });
            }
            foreach (XElement type in element.Elements("type"))
            {
                timeliner.SimulationTaskTypes.Add(new SimulationTaskType
                {
                    DisplayName = Text(type, "name"),
                    SimulationStartStatus = ReadStatus(type, "simulation-start"),
                    StartStatus = ReadStatus(type, "start"),
                    EndStatus = ReadStatus(type, "end"),
                });
            }
            foreach (XElement task in element.Elements("task"))
            {
                timeliner.Tasks.Add(ReadTask(document, task));
            }
        }

        private static TimelinerTask ReadTask(Document document, XElement element)
        {
            TimelinerTask task = new TimelinerTask
            {
                DisplayName = Text(element, "name"),
                GarsatonizationId = Text(element, "uid"),
                SimulationTaskTypeName = Text(element, "type"),
                PlannedStartDate = ReadOptionalDate(element, "planned-start"),
                PlannedEndDate = ReadOptionalDate(element, "planned-end"),
                ActualStartDate = ReadOptionalDate(element, "actual-start"),
                ActualEndDate = ReadOptionalDate(element, "actual-end"),
                ProgressPercent = ReadOptionalNumber(element, "progress"),
                EquipmentCost = ReadOptionalNumber(element, "equipment-cost"),
                LaborCost = ReadOptionalNumber(element, "labor-cost"),
                MaterialCost = ReadOptionalNumber(element, "material-cost"),
                SubcontractorCost = ReadOptionalNumber(element, "subcontractor-cost"),
            };
            task.Selection.ExplicitSelection.AddRange(ReadRefs(document, element));
            task.Selection.Search = ReadSearch(element);
            foreach (XElement source in element.Elements("source"))
            {
                task.Selection.SelectionSources.Add(new SelectionSource(Text(source, "set")));
            }
            foreach (XElement child in element.Elements("task"))
            {
                task.Children.Add(ReadTask(document, child));
            }
            return task;
        }

        /// <summary>
        /// A status is written as its mode, with the appearance after a colon for Override, e.g.
        /// "Hide" or "Override:Green"; left out, it is NotSet.
        /// </summary>
        private static SimulationStatus ReadStatus(XElement element, string name)
        {
            string[] parts = Text(element, name, "NotSet").Split(new[] { ':' }, 2);
            return new SimulationStatus
            {
                AppearanceMode = ParseEnum<SimulationAppearanceMode>(parts[0]),
                SimulationAppearanceName = parts.Length > 1 ? parts[1] : "",
            };
        }

        private static string Text(XElement element, string name, string fallback = "")
        {
            XAttribute attribute = element.Attribute(name);
            return attribute == null ? fallback : attribute.Value;
        }

        private static T ParseEnum<T>(string text) where T : struct
        {
            T value;
            if (!Enum.TryParse(text, out value)) throw new InvalidDataException("unknown " + typeof(T).Name + " '" + text + "'");
            return value;
        }

        private static Units ReadUnits(XElement element)
        {
            return ParseEnum<Units>(Text(element, "units", "Meters"));
        }

        private static double Number(string text)
        {
            return double.Parse(text, CultureInfo.InvariantCulture);
        }

        private static double? ReadOptionalNumber(XElement element, string name)
        {
            return element.Attribute(name) == null ? (double?)null : Number(Text(element, name));
        }

        /// <summary>
        /// Reads whitespace-separated numbers, exactly count of them.
        /// </summary>
        private static double[] Numbers(string text, int count)
        {
            double[] numbers = text.Split(new[] { ' ', '\t', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries).Select(Number).ToArray();
            if (numbers.Length != count) throw new InvalidDataException("expected " + count + " numbers in '" + text + "'");
            return numbers;
        }

        private static DateTime ReadDate(string text)
        {
            return DateTime.Parse(text, CultureInfo.InvariantCulture);
        }

        private static DateTime? ReadOptionalDate(XElement element, string name)
        {
            return element.Attribute(name) == null ? (DateTime?)null : ReadDate(Text(element, name));
        }

        private static Vector3D ReadVector(XElement element, string name)
        {
            if (element.Attribute(name) == null) return null;
            double[] v = Numbers(Text(element, name), 3);
            return new Vector3D(v[0], v[1], v[2]);
        }

        private static Color ReadColor(XElement element, string name)
        {
            if (element.Attribute(name) == null) return null;
            double[] c = Numbers(Text(element, name), 3);
            return new Color(c[0], c[1], c[2]);
        }
    }
}
