// Stand-in for the Garsato importer SDK: the importer base class, which collects the project and
// writes it as one XML file (standing in for the real project file format).

using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Microsoft.Win32;

/// <summary>
/// Stand-in: the base of an importer. It keeps the per-user options, builds the entity tree with its
/// geometry, user fields, 3D filters, use profiles, resources and tasks, and writes them all in
/// WriteSPFile.
/// </summary>
public abstract class CSyn3DImporterInterface
{
    /// <summary>An entity; only an exposed one has an ID and an element.</summary>
    private class Entity
    {
        internal Entity m_parent;
        internal Entity m_owner;        // nearest exposed entity: itself when exposed, null when none
        internal CSynID m_id = new CSynID();
        internal XElement m_xml;
        internal int m_level;           // exposed levels below the first entity
        internal CSynTransform m_world;
        internal XElement m_material;
        internal bool m_ownGeometry;
        internal bool m_anyGeometry;    // it or an entity inside it has geometry
    }

    private static string s_configGroup;

    protected string m_fileName;

    private bool m_processHiddenEntities;
    private bool m_processWireframe;
    private bool m_processMetaData;
    private bool m_buildResources;
    private int m_limit3DObjectTree;

    private readonly XElement m_project = new XElement("project");
    private readonly Dictionary<long, XElement> m_elements = new Dictionary<long, XElement>();
    private readonly Stack<CSynID> m_openResources = new Stack<CSynID>();
    private readonly Stack<CSynID> m_openTasks = new Stack<CSynID>();
    private long m_lastID;
    private Entity m_current;
    private bool m_generateExposedEntities = true;

    protected CSyn3DImporterInterface(bool processHiddenEntities, bool processMetaData)
    {
        m_processHiddenEntities = processHiddenEntities;
        m_processMetaData = processMetaData;
    }

    public abstract bool ImportInternal();

    #region Options

    public void SetProcessHiddenEntities(bool value) { m_processHiddenEntities = value; }
    public bool GetProcessHiddenEntities() { return m_processHiddenEntities; }

    public void SetProcessWireframe(bool value) { m_processWireframe = value; }
    public bool GetProcessWireframe() { return m_processWireframe; }

    public void SetProcessMetaData(bool value) { m_processMetaData = value; }
    public bool GetProcessMetaData() { return m_processMetaData; }

    public void SetBuildResources(bool value) { m_buildResources = value; }

    /// <summary>N > 0: entities more than N exposed levels below the first one are not exposed; 0: no limit.</summary>
    public void SetLimit3DObjectTreeValue(int value) { m_limit3DObjectTree = value; }

    /// <summary>The option store's group, a key under HKEY_CURRENT_USER; until it is set, options live at the top of HKEY_CURRENT_USER.</summary>
    public static void InitConfig(CSynString group) { s_configGroup = group.ToString(); }

    public static bool GetBoolConfig(CSynString name, bool defaultValue) { return GetIntegerConfig(name, defaultValue ? 1 : 0) != 0; }

    public static void SetBoolConfig(CSynString name, bool value) { SetIntegerConfig(name, value ? 1 : 0); }

    public static int GetIntegerConfig(CSynString name, int defaultValue)
    {
        RegistryKey key = s_configGroup == null ? Registry.CurrentUser : Registry.CurrentUser.OpenSubKey(s_configGroup);
        object value = key?.GetValue(name.ToString());
        if (key != Registry.CurrentUser) key?.Close();
        return value == null ? defaultValue : Convert.ToInt32(value);
    }

    public static void SetIntegerConfig(CSynString name, int value)
    {
        RegistryKey key = s_configGroup == null ? Registry.CurrentUser : Registry.CurrentUser.CreateSubKey(s_configGroup);
        key.SetValue(name.ToString(), value, RegistryValueKind.DWord);
        key.Flush();
        if (key != Registry.CurrentUser) key.Close();
    }

    #endregion

    #region Entities and geometry

    public void SetUnits(CSynExternalDistanceUnitType units)
    {
        m_project.SetAttributeValue("units", units == CSynExternalDistanceUnitType.EXTERNAL_DISTANCE_UNIT_TYPE_METER ? "m" : units.ToString());
    }

    public bool GenerateExposedEntities() { return m_generateExposedEntities; }

    public void StartGenerateExposedEntities() { m_generateExposedEntities = true; }

    public void StopGenerateExposedEntities() { m_generateExposedEntities = false; }

    public CSynID OpenEntity() { return OpenEntity(new CSynString(""), new CSynString("")); }

    /// <summary>
    /// Opens an entity inside the open one. It is exposed, with a new ID, when it has a name, generation
    /// is on and the tree-level limit allows it; otherwise it is part of its nearest exposed ancestor.
    /// </summary>
    public CSynID OpenEntity(CSynString name, CSynString uid)
    {
        Entity entity = new Entity { m_parent = m_current, m_owner = m_current?.m_owner, m_world = m_current?.m_world ?? new CSynTransform() };
        int level = entity.m_owner == null ? 0 : entity.m_owner.m_level + 1;
        if (m_generateExposedEntities && name.ToString().Length > 0 && (m_limit3DObjectTree <= 0 || level <= m_limit3DObjectTree))
        {
            entity.m_id = add(entity.m_owner?.m_xml, new XElement("entity", new XAttribute("name", name)), uid);
            entity.m_xml = m_elements[entity.m_id.m_value];
            entity.m_owner = entity;
            entity.m_level = level;
        }
        m_current = entity;
        return entity.m_id;
    }

    public void CloseEntity() { m_current = m_current.m_parent; }

    public bool CurrentEntityIsExposed() { return m_current != null && m_current.m_owner == m_current; }

    /// <summary>With includeSubEntities, geometry of any entity opened inside this one counts too.</summary>
    public bool CurrentEntityHasEffectiveGeometries(bool includeSubEntities)
    {
        return m_current != null && (includeSubEntities ? m_current.m_anyGeometry : m_current.m_ownGeometry);
    }

    /// <summary>Sets the open entity's transform, relative to its parent's.</summary>
    public void SetTransform(CSynTransform transform)
    {
        m_current.m_world = CSynTransform.mult(transform, m_current.m_parent?.m_world ?? new CSynTransform());
    }

    public void SetMaterial(CSynMaterial material) { m_current.m_material = new XElement(material.m_xml); }

    /// <summary>Adds the soup's triangles, in world coordinates, to the open entity's nearest exposed one; true if any was added.</summary>
    public bool InsertPolygonSoup(CSynPolygonSoup soup)
    {
        XElement xml = new XElement("soup");
        foreach (CSynPolygonSoup.Triangle triangle in soup.m_triangles)
        {
            XElement element = new XElement("triangle");
            for (int i = 0; i < 3; ++i)
            {
                element.SetAttributeValue("p" + (i + 1), m_current.m_world.apply(triangle.m_points[i], false));
            }
            for (int i = 0; triangle.m_normals != null && i < 3; ++i)
            {
                element.SetAttributeValue("n" + (i + 1), m_current.m_world.apply(triangle.m_normals[i], true));
            }
            element.SetAttributeValue("color", triangle.m_color);
            xml.Add(element);
        }
        return insertGeometry(xml);
    }

    /// <summary>Adds the lines, in world coordinates, to the open entity's nearest exposed one; true if any was added.</summary>
    public bool InsertPolyPolyline(CSynPolyPolyline polyline)
    {
        XElement xml = new XElement("polyline");
        for (int i = 0; i + 1 < polyline.m_ends.Count; i += 2)
        {
            xml.Add(new XElement("line", new XAttribute("a", m_current.m_world.apply(polyline.m_ends[i], false)),
                                         new XAttribute("b", m_current.m_world.apply(polyline.m_ends[i + 1], false))));
        }
        return insertGeometry(xml);
    }

    private bool insertGeometry(XElement xml)
    {
        if (m_current?.m_owner == null || !xml.HasElements) return false;
        for (Entity entity = m_current; entity != null; entity = entity.m_parent)
        {
            if (entity.m_material == null) continue;
            xml.Add(entity.m_material.Attributes());
            break;
        }
        m_current.m_owner.m_xml.Add(xml);
        m_current.m_ownGeometry = true;
        for (Entity entity = m_current; entity != null; entity = entity.m_parent)
        {
            entity.m_anyGeometry = true;
        }
        return true;
    }

    /// <summary>Adds a user field to the open entity's nearest exposed one.</summary>
    public CSynID AddEntityUserField(CSynUserFieldType type, CSynString name, CSynString uid)
    {
        if (m_current?.m_owner == null) return new CSynID();
        return add(m_current.m_owner.m_xml, new XElement("field", new XAttribute("name", name), new XAttribute("type", type)), uid);
    }

    public void AddEntityUserFieldBoolValue(CSynID field, bool value) { element(field)?.SetAttributeValue("value", value); }

    public void AddEntityUserFieldStringValue(CSynID field, CSynString value) { element(field)?.SetAttributeValue("value", value); }

    public void AddEntityUserFieldIntegerValue(CSynID field, int value) { element(field)?.SetAttributeValue("value", value); }

    public void AddEntityUserFieldFloatValue(CSynID field, float value) { element(field)?.SetAttributeValue("value", value); }

    #endregion

    #region Filters, use profiles, resources and tasks

    public CSynID Add3DFilter(CSyn3DFilter filter, CSynString uid) { return add(null, filter.m_xml, uid); }

    /// <summary>Adds the open entity's nearest exposed one to the filter; the flag is recorded as "recursive".</summary>
    public void AddEntityTo3DFilter(CSynID filter, bool recursive)
    {
        if (m_current?.m_owner == null) return;
        element(filter)?.Add(new XElement("member", new XAttribute("entity", m_current.m_owner.m_id), new XAttribute("recursive", recursive)));
    }

    /// <summary>Adds the open resource to the filter; the flag is recorded as "recursive".</summary>
    public void AddResourceTo3DFilter(CSynID filter, bool recursive)
    {
        if (m_openResources.Count == 0) return;
        element(filter)?.Add(new XElement("member", new XAttribute("resource", m_openResources.Peek()), new XAttribute("recursive", recursive)));
    }

    public CSynID AddUseProfile(CSynUseProfile profile, CSynString uid) { return add(null, profile.m_xml, uid); }

    /// <summary>Opens a resource inside the open one.</summary>
    public CSynID OpenResource(CSynResource resource, CSynString uid)
    {
        CSynID id = add(element(CurrentResource()), resource.m_xml, uid);
        m_openResources.Push(id);
        return id;
    }

    public void CloseResource() { m_openResources.Pop(); }

    public CSynID CurrentResource() { return m_openResources.Count > 0 ? m_openResources.Peek() : new CSynID(); }

    public void AddResource3DRepresentation(CSynID entity) { element(CurrentResource())?.SetAttributeValue("representation", entity); }

    /// <summary>Opens a task inside the open one.</summary>
    public CSynID OpenTask(CSynTask task, CSynString uid)
    {
        CSynID id = add(m_openTasks.Count > 0 ? element(m_openTasks.Peek()) : null, task.m_xml, uid);
        m_openTasks.Push(id);
        return id;
    }

    public void CloseTask() { m_openTasks.Pop(); }

    #endregion

    /// <summary>
    /// Writes the project as one XML file. With build resources on, each exposed entity with geometry
    /// is also written as a resource with that entity as its 3D representation. False if it cannot be written.
    /// </summary>
    public bool WriteSPFile(CSynString file)
    {
        try
        {
            XElement project = new XElement(m_project);
            if (m_buildResources)
            {
                foreach (XElement entity in project.Descendants("entity").Where(e => e.Element("soup") != null || e.Element("polyline") != null).ToList())
                {
                    project.Add(new XElement("resource", new XAttribute("id", ++m_lastID), entity.Attribute("uid"), entity.Attribute("name"),
                                             new XAttribute("representation", entity.Attribute("id").Value)));
                }
            }
            project.Save(file.ToString());
            return true;
        }
        catch (Exception)
        {
            return false;
        }
    }

    /// <summary>Adds a copy of an object's element with a new ID and the UID, under the parent or at the top.</summary>
    private CSynID add(XElement parent, XElement source, CSynString uid)
    {
        CSynID id = new CSynID(++m_lastID);
        XElement xml = new XElement(source.Name, new XAttribute("id", id), new XAttribute("uid", uid), source.Attributes(), source.Elements());
        (parent ?? m_project).Add(xml);
        m_elements[id.m_value] = xml;
        return id;
    }

    private XElement element(CSynID id)
    {
        XElement xml;
        m_elements.TryGetValue(id.m_value, out xml);
        return xml;
    }
}
