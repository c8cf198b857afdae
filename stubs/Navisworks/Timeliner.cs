// Stand-in for the Navisworks host program: the Timeliner schedule of a document.
using System;
using System.Collections.Generic;

namespace Autodesk.Navisworks.Api.Timeliner
{
    /// <summary>
    /// Gives a document's Timeliner.
    /// </summary>
    public static class DocumentExtensions
    {
        public static DocumentTimeliner GetTimeliner(this Document document)
        {
            return document.Timeliner;
        }
    }

    /// <summary>
    /// How a status shows the items of a task.
    /// </summary>
    public enum SimulationAppearanceMode
    {
        NotSet,
        Hide,
        Original,
        Override,
    }

    /// <summary>
    /// A named colour and transparency (0 to 1) for items in the simulation.
    /// </summary>
    public class SimulationAppearance
    {
        public string DisplayName { get; set; } = "";

        public Color Color { get; set; } = new Color(0.5, 0.5, 0.5);

        public double Transparency { get; set; }
    }

    /// <summary>
    /// How items look in one state: hidden, as they are, or with a named appearance.
    /// </summary>
    public class SimulationStatus
    {
        public SimulationAppearanceMode AppearanceMode { get; set; }

        public string SimulationAppearanceName { get; set; } = "";
    }

    /// <summary>
    /// A task type (e.g. Construct) with a status for each phase of its tasks.
    /// </summary>
    public class SimulationTaskType
    {
        public string DisplayName { get; set; } = "";

        public SimulationStatus SimulationStartStatus { get; set; } = new SimulationStatus();

        public SimulationStatus StartStatus { get; set; } = new SimulationStatus();

        public SimulationStatus EndStatus { get; set; } = new SimulationStatus();
    }

    /// <summary>
    /// Settings of the schedule.
    /// </summary>
    public class TimelinerSettings
    {
        /// <summary>
        /// How items that no task names are shown.
        /// </summary>
        public SimulationStatus DefaultSimulationStatus { get; set; } = new SimulationStatus();
    }

    /// <summary>
    /// The items a task is attached to: explicit items, a search, and named selection sets.
    /// </summary>
    public class TimelinerSelection
    {
        public ModelItemCollection ExplicitSelection { get; } = new ModelItemCollection();

        public bool HasExplicitSelection { get { return ExplicitSelection.Count > 0; } }

        public Search Search { get; set; }

        public bool HasSearch { get { return Search != null; } }

        public SelectionSourceCollection SelectionSources { get; } = new SelectionSourceCollection();

        public bool HasSelectionSources { get { return SelectionSources.Count > 0; } }
    }

    /// <summary>
    /// A task of the schedule; its children are its sub-tasks.
    /// </summary>
    public class TimelinerTask : GroupItem
    {
        public string GarsatonizationId { get; set; } = "";

        public string SimulationTaskTypeName { get; set; } = "";

        public DateTime? PlannedStartDate { get; set; }

        public DateTime? PlannedEndDate { get; set; }

        public DateTime? ActualStartDate { get; set; }

        public DateTime? ActualEndDate { get; set; }

        public double? ProgressPercent { get; set; }

        public double? EquipmentCost { get; set; }

        public double? LaborCost { get; set; }

        public double? MaterialCost { get; set; }

        public double? SubcontractorCost { get; set; }

        public TimelinerSelection Selection { get; set; } = new TimelinerSelection();
    }

    /// <summary>
    /// A document's schedule: task types, appearances, default status and the task tree.
    /// </summary>
    public class DocumentTimeliner
    {
        public List<TimelinerTask> Tasks { get; } = new List<TimelinerTask>();

        public TimelinerSettings Settings { get; } = new TimelinerSettings();

        public List<SimulationAppearance> SimulationAppearances { get; } = new List<SimulationAppearance>();

        public List<SimulationTaskType> SimulationTaskTypes { get; } = new List<SimulationTaskType>();

        public SimulationAppearance SimulationAppearanceFindByDisplayName(string displayName)
        {
            return SimulationAppearances.Find(a => a.DisplayName == displayName);
        }

        public SimulationTaskType SimulationTaskTypeFindByDisplayName(string displayName)
        {
            return SimulationTaskTypes.Find(t => t.DisplayName == displayName);
        }
    }
}
