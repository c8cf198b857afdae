// Stand-in for the Garsato importer SDK: 3D filters, use profiles, resources and tasks.
// Each object keeps what its setters are given as the attributes and child elements of an XML
// element, which the importer copies into the project file when the object is added.

using System.Xml.Linq;

/// <summary>Stand-in helper: copies one data object's element into another as a named child.</summary>
internal static class CSynXml
{
    internal static void setChild(XElement parent, string name, XElement source)
    {
        parent.Element(name)?.Remove();
        parent.Add(new XElement(name, source.Attributes(), source.Elements()));
    }
}

/// <summary>Stand-in: the entity part of a 3D filter.</summary>
public class CSyn3DSubFilter
{
    internal readonly XElement m_xml = new XElement("entitySubFilter");

    public void setInUse(bool inUse) { m_xml.SetAttributeValue("inUse", inUse); }

    public void setPolarity(CSynFilterPolarity polarity) { m_xml.SetAttributeValue("polarity", polarity); }
}

/// <summary>Stand-in: the resource part of a 3D filter.</summary>
public class CSynResourcesSubFilter
{
    internal readonly XElement m_xml = new XElement("resourceSubFilter");

    public void setInUse(bool inUse) { m_xml.SetAttributeValue("inUse", inUse); }

    public void setPolarity(CSynFilterPolarity polarity) { m_xml.SetAttributeValue("polarity", polarity); }
}

/// <summary>Stand-in: a 3D filter (a named set of entities and resources) with its display style.</summary>
public class CSyn3DFilter
{
    internal readonly XElement m_xml = new XElement("filter");

    public void setName(CSynString name) { m_xml.SetAttributeValue("name", name); }

    public void setPolarity(CSynFilterPolarity polarity) { m_xml.SetAttributeValue("polarity", polarity); }

    public void set3DFilter(CSyn3DSubFilter filter) { CSynXml.setChild(m_xml, "entitySubFilter", filter.m_xml); }

    public void setResourcesFilter(CSynResourcesSubFilter filter) { CSynXml.setChild(m_xml, "resourceSubFilter", filter.m_xml); }

    public void setFilteredVisible(bool value) { m_xml.SetAttributeValue("filteredVisible", value); }

    public void setFilteredUseOriginalColor(bool value) { m_xml.SetAttributeValue("filteredUseOriginalColor", value); }

    public void setFilteredUseOriginalTransparency(bool value) { m_xml.SetAttributeValue("filteredUseOriginalTransparency", value); }

    public void setUnFilteredVisible(bool value) { m_xml.SetAttributeValue("unfilteredVisible", value); }

    public void setUnFilteredUseOriginalColor(bool value) { m_xml.SetAttributeValue("unfilteredUseOriginalColor", value); }

    public void setUnFilteredUseOriginalTransparency(bool value) { m_xml.SetAttributeValue("unfilteredUseOriginalTransparency", value); }

    public void setUnFilteredColor(CSynColorRGB color) { m_xml.SetAttributeValue("unfilteredColor", color); }

    public void setUnFilteredTransparency(int percent) { m_xml.SetAttributeValue("unfilteredTransparency", percent); }
}

/// <summary>Stand-in: how an entity looks at one stage of a use profile.</summary>
public class CSynEntityAppearance
{
    internal readonly XElement m_xml = new XElement("appearance");

    public void setUseOriginalColor(bool value) { m_xml.SetAttributeValue("useOriginalColor", value); }

    public void setUseOriginalTransparency(bool value) { m_xml.SetAttributeValue("useOriginalTransparency", value); }

    public void setColor(CSynColorRGB color) { m_xml.SetAttributeValue("color", color); }

    public void setTransparency(int percent) { m_xml.SetAttributeValue("transparency", percent); }
}

/// <summary>Stand-in: a use profile, the appearances of a resource before, during and after its task.</summary>
public class CSynUseProfile
{
    internal readonly XElement m_xml = new XElement("useprofile");

    public void setName(CSynString name) { m_xml.SetAttributeValue("name", name); }

    public void setType(CSynResourceProfileType type) { m_xml.SetAttributeValue("type", type); }

    public void setStartAppearance(CSynEntityAppearance appearance) { CSynXml.setChild(m_xml, "start", appearance.m_xml); }

    public void setActiveAppearance(CSynEntityAppearance appearance) { CSynXml.setChild(m_xml, "active", appearance.m_xml); }

    public void setEndAppearance(CSynEntityAppearance appearance) { CSynXml.setChild(m_xml, "end", appearance.m_xml); }
}

/// <summary>Stand-in: a resource.</summary>
public class CSynResource
{
    internal readonly XElement m_xml = new XElement("resource");

    public void setType(CSynResourceType type) { m_xml.SetAttributeValue("type", type); }

    public void setName(CSynString name) { m_xml.SetAttributeValue("name", name); }
}

/// <summary>Stand-in: a cost of a task.</summary>
public class CSynCost
{
    internal readonly XElement m_xml = new XElement("cost");

    public void setDescription(CSynString description) { m_xml.SetAttributeValue("description", description); }

    public void setType(CSynCostType type) { m_xml.SetAttributeValue("type", type); }

    public void setAmount(double amount) { m_xml.SetAttributeValue("amount", amount); }
}

/// <summary>Stand-in: a resource assigned to a task with a use profile.</summary>
public class CSynAssignedResource
{
    internal readonly XElement m_xml = new XElement("assigned");

    public void setResourceID(CSynID id) { m_xml.SetAttributeValue("resource", id); }

    public void setUseProfileID(CSynID id) { m_xml.SetAttributeValue("useprofile", id); }
}

/// <summary>Stand-in: a task, with its dates, progress, costs and assigned resources.</summary>
public class CSynTask
{
    internal readonly XElement m_xml = new XElement("task");

    public void setType(CSynTaskType type) { m_xml.SetAttributeValue("type", type); }

    public void setName(CSynString name) { m_xml.SetAttributeValue("name", name); }

    public void setPlannedStartTime(CSynProjectTime time) { m_xml.SetAttributeValue("plannedStart", time); }

    public void setDuration(CSynProjectDuration duration) { m_xml.SetAttributeValue("duration", duration); }

    public void setActualStartTime(CSynProjectTime time) { m_xml.SetAttributeValue("actualStart", time); }

    public void setActualFinishTime(CSynProjectTime time) { m_xml.SetAttributeValue("actualFinish", time); }

    public void setProgressType(CSynProgressType type) { m_xml.SetAttributeValue("progress", type); }

    public void setManualPercentComplete(double percent) { m_xml.SetAttributeValue("percentComplete", percent); }

    public void addCost(CSynCost cost) { m_xml.Add(new XElement(cost.m_xml)); }

    public void addAssignedResource(CSynAssignedResource resource) { m_xml.Add(new XElement(resource.m_xml)); }
}
