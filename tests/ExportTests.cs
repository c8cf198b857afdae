using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Autodesk.Navisworks.Api;
using valrilix;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace valrilix.Tests
{
    public class ExportTests
    {
        /// <summary>
        /// Stores every export option, as the settings dialog would.
        /// </summary>
        internal static void SetOptions(bool hidden = false, bool wireframe = false, bool properties = true, bool sets = false, bool tasks = false,
            bool explode = true, bool optimize = false, bool uids = false, bool resources = false, int limit = 0)
        {
            CNavisworksConfig.ExportHidden3DObjects = hidden;
            CNavisworksConfig.ExportWireframeObjects = wireframe;
            CNavisworksConfig.ExportProperties = properties;
            CNavisworksConfig.Export3DSets = sets;
            CNavisworksConfig.ExportTasks = tasks;
            CNavisworksConfig.BreakLastGroup3DObject = explode;
            CNavisworksConfig.OptimizeForSynchronization = optimize;
            CNavisworksConfig.GenerateUIDs = uids;
            CNavisworksConfig.BuildResources = resources;
            CNavisworksConfig.Limit3DObjectTreeValue = limit;
        }

        /// <summary>
        /// Opens a document given as XML (units and axes on the root), as the host does.
        /// </summary>
        internal static void Open(string body, string root = "<document title=\"T\">")
        {
            string file = Path.GetTempFileName();
            File.WriteAllText(file, root + body + "</document>");
            Application.ActiveDocument = Document.Open(file);
            File.Delete(file);
        }

        /// <summary>
        /// Runs the export plug-in on the active document; the written project, or null when none.
        /// </summary>
        internal static XElement Export()
        {
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".sp");
            int result = new CGarsatoPluginExport().Execute(file);
            Assert.Equal(result == 0, File.Exists(file));
            if (result != 0) return null;
            XElement project = XElement.Load(file);
            File.Delete(file);
            return project;
        }

        internal static XElement Entity(XElement project, string name)
        {
            return project.Descendants("entity").SingleOrDefault(e => (string)e.Attribute("name") == name);
        }

        [Fact]
        public void SampleDocumentExportsInMetresWithItsAxesAndMaterials()
        {
            SetOptions();
            Application.ActiveDocument = Document.Open(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "site.xml"));
            XElement project = Export();

            XElement site = project.Element("entity");
            Assert.Equal("Site", (string)site.Attribute("name"));
            // Feet with Y up become metres with Z up; the wall's matrix moves it 20 ft back.
            XElement wall = Entity(project, "Wall");
            Assert.Equal("6.096 6.096 3.048", (string)wall.Descendants("triangle").First().Attribute("p3"));
            Assert.Equal("0.7 0.3 0.2", (string)wall.Element("soup").Attribute("diffuse"));
            Assert.Equal("0.4 0.4 0.4", (string)wall.Element("soup").Attribute("transmission"));
            Assert.Equal("slab-0001", (string)Entity(project, "Slab").Attribute("uid"));
            // An item with no name takes its class name; hidden items and lines are left out by default.
            Assert.NotNull(Entity(project, "Door"));
            Assert.Null(Entity(project, "Temporary Fence"));
            Assert.Empty(project.Descendants("polyline"));
            Assert.Empty(project.Descendants("filter"));
            Assert.Empty(project.Descendants("task"));

            // An importer made without a progress object reports none and still writes the file.
            string file = Path.GetTempFileName();
            Assert.True(new CNavisworksImport().SaveSPFile(file));
            File.Delete(file);
        }

        const string Tri = "<geometry><tri v=\"0 0 0 1 0 0 1 1 0\"/></geometry>";

        [Fact]
        public void WireframeHiddenItemsAndResourcesOnlyWhenAsked()
        {
            Open("<model name=\"M\"><item name=\"Shown\">" + Tri + "</item><item name=\"Hidden\" hidden=\"true\">" + Tri + "</item>" +
                "<item name=\"Lines\"><geometry><line v=\"0 0 0 0 0 2\"/></geometry></item></model>");
            SetOptions();
            XElement project = Export();
            Assert.NotNull(Entity(project, "Shown"));
            Assert.Null(Entity(project, "Hidden"));
            Assert.Empty(project.Descendants("line"));
            Assert.Empty(project.Elements("resource"));

            SetOptions(hidden: true, wireframe: true, resources: true);
            project = Export();
            Assert.Equal(new[] { "Shown", "Hidden", "Lines" }, project.Elements("resource").Select(r => (string)r.Attribute("name")));
            Assert.NotNull(Entity(project, "Hidden").Element("soup"));
            Assert.Equal("0 0 2", (string)Entity(project, "Lines").Descendants("line").Single().Attribute("b"));
        }

        [Fact]
        public void TrianglesKeepTheNormalsAndColoursTheyHave()
        {
            Open("<model name=\"M\">" +
                "<item name=\"Normals\"><geometry texcoords=\"true\"><tri v=\"0 0 0 1 0 0 1 1 0\" n=\"0 0 1 0 0 1 0 0 1\"/></geometry></item>" +
                "<item name=\"Colour\"><geometry texcoords=\"true\"><tri v=\"0 0 0 1 0 0 1 1 0\" c=\"1 0 0 1 0 0 1 0 0\"/></geometry></item>" +
                "<item name=\"Both\"><geometry><tri v=\"0 0 0 1 0 0 1 1 0\" n=\"0 0 1 0 0 1 0 0 1\" c=\"0 0 1 0 0 1 0 0 1\"/></geometry></item>" +
                "<item name=\"Plain\">" + Tri + "</item></model>");
            SetOptions();
            XElement project = Export();
            Func<string, XElement> triangle = name => Entity(project, name).Descendants("triangle").Single();
            Assert.Equal("0 0 1", (string)triangle("Normals").Attribute("n1"));
            Assert.Null(triangle("Normals").Attribute("color"));
            Assert.Equal("1 0 0", (string)triangle("Colour").Attribute("color"));
            Assert.Equal("0 0 1", (string)triangle("Both").Attribute("color"));
            Assert.NotNull(triangle("Both").Attribute("n3"));
            Assert.Null(triangle("Plain").Attribute("n1"));
            Assert.Null(triangle("Plain").Attribute("color"));

            // A fragment of an item at another depth is not this item's geometry. The COM types are
            // the add-in's own, hidden from other assemblies, so they are reached by reflection.
            ModelItem model = Application.ActiveDocument.Models.First().RootItem;
            Func<ModelItem, object> path = item => typeof(CNavisworksImport).Assembly.GetType("Autodesk.Navisworks.Api.ComApi.ComApiBridge")
                .GetMethod("ToInwOaPath").Invoke(null, new object[] { item });
            object child = path(model.Children.First());
            object fragment = ((IEnumerable)child.GetType().GetMethod("Fragments").Invoke(child, null)).Cast<object>().Single();
            CNavisworksImport import = new CNavisworksImport();
            import.OpenEntity(new CSynString("M"), new CSynString(""));
            Assert.False((bool)typeof(CNavisworksImport).GetMethod("processFragment").Invoke(import, new[] { path(model), fragment }));
        }

        [Fact]
        public void ExplodeOptimizeAndTheTreeLimitDecideTheEntities()
        {
            Open("<model name=\"M\"><item name=\"Group\"><category name=\"LcOaNode\" display=\"Item\"><p name=\"LcOaNodeGuid\" display=\"GUID\" value=\"g\"/></category>" +
                "<item name=\"A\">" + Tri + "</item><item name=\"B\">" + Tri + "</item></item></model>");
            SetOptions();
            XElement project = Export();
            Assert.NotNull(Entity(project, "A"));
            Assert.NotNull(Entity(project, "B"));
            Assert.Null(Entity(project, "Group").Element("soup"));

            // Not exploded, a group of geometry leaves becomes one entity holding their geometry.
            SetOptions(explode: false);
            project = Export();
            Assert.Null(Entity(project, "A"));
            Assert.Equal(2, Entity(project, "Group").Descendants("triangle").Count());

            // Optimized, the deepest node with a node GUID holds its subtree.
            SetOptions(optimize: true);
            project = Export();
            Assert.Null(Entity(project, "B"));
            Assert.Equal(2, Entity(project, "Group").Descendants("triangle").Count());

            // Limited to two levels (model, group), the leaves fold into the group.
            SetOptions(limit: 2);
            project = Export();
            Assert.Null(Entity(project, "A"));
            Assert.Equal(2, Entity(project, "Group").Descendants("triangle").Count());
        }

        [Fact]
        public void FileIsWrittenOnlyWhenGeometryOrTasksWereMade()
        {
            const string model = "<model name=\"M\"><item name=\"Empty\"/></model>";
            Open(model);
            SetOptions(tasks: true);
            Assert.Null(Export());

            Open(model + "<timeliner><task name=\"Survey\" planned-start=\"2024-01-01\" planned-end=\"2024-01-02\"/></timeliner>");
            XElement project = Export();
            Assert.Equal("Survey", (string)project.Element("task").Attribute("name"));
        }

        [Fact]
        public void PropertiesBecomeUserFieldsInMetres()
        {
            Open("<model name=\"M\" units=\"Millimeters\"><item name=\"I\">" + Tri +
                "<category display=\"Dims\"><p display=\"Length\" type=\"length\" value=\"2500\"/><p display=\"Area\" type=\"area\" value=\"4000000\"/>" +
                "<p display=\"Volume\" type=\"volume\" value=\"8000000000\"/><p display=\"Count\" type=\"int\" value=\"3\"/><p display=\"Done\" type=\"bool\" value=\"true\"/>" +
                "<p display=\"\" value=\"unnamed\"/><p display=\"At\" type=\"point3\" value=\"1 2 3\"/><p display=\"Kind\" type=\"constant\" value=\"2:Steel\"/></category>" +
                "<category display=\"DWF Data\"><p display=\"GUID\" type=\"id\" value=\"d-1\"/></category>" +
                "<category name=\"LcOaExMaterial\" display=\"Material\"><p display=\"Name\" value=\"Steel\"/></category></item></model>");
            SetOptions();
            XElement entity = Entity(Export(), "I");
            Func<string, string> field = name => (string)entity.Elements("field").Single(f => (string)f.Attribute("name") == name).Attribute("value");
            Assert.Equal(2.5, double.Parse(field("Dims.Length")), 6);
            Assert.Equal(4.0, double.Parse(field("Dims.Area")), 6);
            Assert.Equal(8.0, double.Parse(field("Dims.Volume")), 5);
            Assert.Equal("3", field("Dims.Count"));
            Assert.Equal("true", field("Dims.Done"));
            Assert.Equal("(1, 2, 3)", field("Dims.At"));
            Assert.Equal("Steel", field("Dims.Kind"));
            Assert.Equal("d-1", field("GUID"));
            Assert.Equal(8, entity.Elements("field").Count());

            SetOptions(properties: false);
            Assert.Empty(Entity(Export(), "I").Elements("field"));
        }

        [Fact]
        public void SelectionSetsBecomeFiltersWithDottedNames()
        {
            Open("<model name=\"M\"><item name=\"A\">" + Tri + "<category display=\"E\"><p display=\"Mat\" value=\"Steel\"/></category></item>" +
                "<item name=\"B\">" + Tri + "</item></model>" +
                "<sets><group name=\"Floors\"><group name=\"L1\"><set name=\"Both\"><ref path=\"M/A\"/><ref path=\"M/B\"/></set></group>" +
                "<set name=\"Steel\"><ref path=\"M/B\"/><search category=\"E\" property=\"Mat\" value=\"steel\"/></set></group></sets>");
            SetOptions(sets: true);
            XElement project = Export();
            string a = (string)Entity(project, "A").Attribute("id"), b = (string)Entity(project, "B").Attribute("id");
            Func<string, string[]> members = name => project.Elements("filter").Single(f => (string)f.Attribute("name") == name)
                .Elements("member").Select(m => (string)m.Attribute("entity")).ToArray();
            Assert.Equal(new[] { a, b }, members("Floors.L1.Both"));
            // The search replaces the explicit items.
            Assert.Equal(new[] { a }, members("Floors.Steel"));
        }

        const string Types = "<appearance name=\"Red\" color=\"1 0 0\" transparency=\"0.3\"/>" +
            "<type name=\"Build\" simulation-start=\"Hide\" start=\"Override:Red\" end=\"Original\"/>" +
            "<type name=\"Temp\" simulation-start=\"Original\" start=\"Original\" end=\"Original\"/>" +
            "<type name=\"Remove\" simulation-start=\"Original\" end=\"Hide\"/>";

        [Fact]
        public void TasksCarryDatesHoldPointsProgressAndCosts()
        {
            Open("<model name=\"M\"><item name=\"A\">" + Tri + "</item></model><timeliner>" + Types +
                "<task name=\"Phase\" labor-cost=\"9\" planned-start=\"2024-01-01\" planned-end=\"2024-01-31\">" +
                "<task name=\"Late\" planned-start=\"2024-01-01\" planned-end=\"2024-01-11\" actual-start=\"2024-01-03\" actual-end=\"2024-01-15\" progress=\"150\" equipment-cost=\"5\" labor-cost=\"0\"/>" +
                "<task name=\"Check\" planned-start=\"2024-01-11\" planned-end=\"2024-01-11\" actual-start=\"2024-01-11\" actual-end=\"2024-01-12\" progress=\"50\"/>" +
                "<task name=\"Unplanned\" actual-start=\"2024-01-20\" actual-end=\"2024-01-22\" progress=\"-5\"/></task></timeliner>");
            SetOptions(tasks: true);
            XElement project = Export();
            Func<string, XElement> task = name => project.Descendants("task").Single(t => (string)t.Attribute("name") == name);

            XElement late = task("Late");
            Assert.Equal("2024-01-01T00:00:00Z", (string)late.Attribute("plannedStart"));
            Assert.Equal("2024-01-03T00:00:00Z", (string)late.Attribute("actualStart"));
            Assert.Equal("2024-01-15T00:00:00Z", (string)late.Attribute("actualFinish"));
            Assert.Equal("100", (string)late.Attribute("percentComplete"));
            Assert.Equal(new[] { "equipment" }, late.Elements("cost").Select(c => (string)c.Attribute("description")));

            Assert.Equal("TASK_TYPE_HOLD_POINT", (string)task("Check").Attribute("type"));
            Assert.Null(task("Check").Attribute("actualStart"));
            // Actual dates alone stand for the planned ones.
            Assert.Equal("2024-01-20T00:00:00Z", (string)task("Unplanned").Attribute("plannedStart"));
            Assert.Equal("172800", (string)task("Unplanned").Attribute("duration"));
            Assert.Equal("0", (string)task("Unplanned").Attribute("percentComplete"));
            // A group task has no costs of its own.
            Assert.Empty(task("Phase").Elements("cost"));
        }

        [Fact]
        public void AssignedItemsBecomeResourcesWithUseProfilesFromTheTaskTypes()
        {
            Open("<model name=\"M\"><item name=\"G\"><item name=\"A\">" + Tri + "</item><item name=\"B\">" + Tri + "</item></item>" +
                "<item name=\"C\">" + Tri + "</item></model><timeliner default=\"Hide\">" + Types +
                "<task name=\"T1\" type=\"Build\" planned-start=\"2024-01-01\" planned-end=\"2024-01-02\"><ref path=\"M/G/A\"/></task>" +
                "<task name=\"T2\" type=\"Temp\" planned-start=\"2024-01-01\" planned-end=\"2024-01-02\"><ref path=\"M/G/A\"/></task>" +
                "<task name=\"T3\" type=\"Remove\" planned-start=\"2024-01-01\" planned-end=\"2024-01-02\"><ref path=\"M/G/B\"/></task>" +
                "<task name=\"T4\" type=\"Unknown\" planned-start=\"2024-01-01\" planned-end=\"2024-01-02\"><ref path=\"M/G/B\"/></task></timeliner>");
            SetOptions(tasks: true);
            XElement project = Export();
            Func<string, XElement> named = name => project.Descendants().Single(e => e.Name != "entity" && (string)e.Attribute("name") == name);

            // Resources cover the assigned items, their ancestors and the ancestors' other children.
            Assert.Equal(new[] { "M", "G", "A", "B" }, project.Descendants("resource").Select(r => (string)r.Attribute("name")));
            Assert.Equal((string)Entity(project, "A").Attribute("id"), (string)named("A").Attribute("representation"));
            Assert.Null(named("G").Attribute("representation"));

            Assert.Equal("RESOURCE_PROFILE_TYPE_CONSTRUCT", (string)named("Build").Attribute("type"));
            Assert.Equal("30", (string)named("Build").Element("active").Attribute("transparency"));
            Assert.Equal("RESOURCE_PROFILE_TYPE_CONSTRUCT_AND_RESTORE", (string)named("Temp").Attribute("type"));
            Assert.Equal("RESOURCE_PROFILE_TYPE_RESTORE", (string)named("Remove").Attribute("type"));

            XElement assigned = named("T1").Element("assigned");
            Assert.Equal((string)named("A").Attribute("id"), (string)assigned.Attribute("resource"));
            Assert.Equal((string)named("Build").Attribute("id"), (string)assigned.Attribute("useprofile"));
            Assert.Empty(named("T4").Elements("assigned"));
            // The default status hides what no task holds.
            Assert.Equal("false", (string)named("Assigned to tasks").Attribute("unfilteredVisible"));
        }

        [Fact]
        public void GeneratedUIDsAreWrittenIntoTheDocumentAndReadBack()
        {
            Open("<model name=\"M\"><item name=\"A\">" + Tri + "</item></model>");
            SetOptions();
            Assert.Equal("", (string)Entity(Export(), "A").Attribute("uid"));

            // The outcome, written to the console on a command-line run, tells when new UIDs must be saved.
            TextWriter console = Console.Out;
            StringWriter first = new StringWriter(), second = new StringWriter();
            string uid;
            XElement again;
            try
            {
                Console.SetOut(first);
                SetOptions(uids: true);
                uid = (string)Entity(Export(), "A").Attribute("uid");
                Console.SetOut(second);
                SetOptions();
                again = Entity(Export(), "A");
            }
            finally
            {
                Console.SetOut(console);
            }
            Assert.True(Guid.TryParse(uid, out Guid parsed));
            Assert.Contains("save the document to keep them", first.ToString());
            Assert.DoesNotContain("save the document", second.ToString());
            Assert.Equal(uid, (string)again.Attribute("uid"));
            Assert.Contains(again.Elements("field"), f => (string)f.Attribute("name") == "Garsato.GarsatoID" && (string)f.Attribute("value") == uid);
        }
    }
}
