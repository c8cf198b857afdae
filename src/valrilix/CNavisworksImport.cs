/*
 * Converts the active Navisworks document into a Garsato project file through the
 * CSyn3DImporterInterface base. Model items become nested 3D entities with geometry, materials and
 * user fields; selection sets can become 3D filters; TimeLiner tasks can become tasks with
 * resources and use profiles. ImportInternal runs a fixed sequence of phases that pass data to
 * each other only through the item-keyed maps and sets it creates at the start and nulls at the
 * end. Model items, resources and tasks are mirrored by recursive walks that open an element in
 * the base, process its children, then close it, so open and close calls must stay paired. A
 * failure inside one node is logged and the walk goes on with the next node.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using Autodesk.Navisworks.Api.Timeliner;

namespace valrilix
{
    /// <summary>
    /// Reads the document through both the managed Navisworks API and the COM bridge. An instance
    /// can run more than one import, since ImportInternal recreates its per-run state on each call.
    /// </summary>
    public class CNavisworksImport : CSyn3DImporterInterface
    {
        /// <summary>
        /// Category and property names under which an item's persistent Garsato UID is looked up,
        /// and under which it is written back into the document when generation is on.
        /// </summary>
        const String m_garsatoUIDCategoryName       = "Garsato";
        const String m_garsatoUIDPropertyName       = "GarsatoID";

        bool m_optProcessTasks;                             // if true, processes the Tasks tree and creates a GarsatoProject from it
        bool m_optOptimizeForGarsatonization;               // if true, creates less 3D entities, but mappings with only 1 entity inside
        bool m_optGenerateUIDs;                             // R3.1: if true, generates UIDs for entities which haven't them

        /// <summary>
        /// Set by getItemUID whenever a GUID is written into the document as a user-defined
        /// property, so after the import a caller can tell that the Navisworks document was
        /// modified. It is reset at the start of each ImportInternal.
        /// </summary>
        public bool UIDPropertiesGenerated { get; private set; }    // This flag tells whether any Garsato UID property has been generated or not
        private CNaviswroksImportProgress           m_progress; // used to report import progress
        /// <summary>
        /// Number of visible items with geometry counted by enumerateItems; it is the denominator
        /// used by UpdateProgress.
        /// </summary>
        private int                                 m_num_items_to_process;
        /// <summary>
        /// Incremented by processGeometryItem for each item that passes its geometry checks; it is
        /// the numerator used by UpdateProgress.
        /// </summary>
        private int                                 m_num_items_processed;
        /// <summary>
        /// Optional sink for log and error messages; while it is null, messages are dropped.
        /// </summary>
        private List<string>                        m_log;

        /// <summary>
        /// Filled by enumerateItems only in optimizing mode, with the deepest qualifying nodes.
        /// processItem stops creating exposed child entities at these nodes.
        /// </summary>
        private HashSet<Autodesk.Navisworks.Api.ModelItem>                                  m_garsatonizableNodes;              // used to collect model items which can be mapped as only 1 entity with all associated geometries
        /// <summary>
        /// Filled by processSelectionSetItem before geometry is converted, and read by
        /// addItemToFilters once an item has become a valid exposed entity.
        /// </summary>
        private Dictionary<Autodesk.Navisworks.Api.ModelItem, List<CSynID>>                 m_itemToGarsatoFilterMap;           // used to collect all "compatible" filters for mapped entities
        /// <summary>
        /// Starts as every task-assigned item plus its ancestors and the siblings added by
        /// processIndirectAssignments. processItem then removes items that gave no valid exposed
        /// entity, and the items left are the ones processResources turns into resources.
        /// </summary>
        private HashSet<Autodesk.Navisworks.Api.ModelItem>                                  m_assignedItems;                    // used to collect successfully mapped assigned entities
        /// <summary>
        /// Holds only the items named directly by task selections; processAssignments uses them as
        /// the starting points for processIndirectAssignments.
        /// </summary>
        private HashSet<Autodesk.Navisworks.Api.ModelItem>                                  m_itemsDirectlyAssignedToTasks;     // used to collect items directly assigned to Tasks
        /// <summary>
        /// Filled by processItem only when tasks are processed, and read by processResources to
        /// attach a resource's 3D representation.
        /// </summary>
        private Dictionary<Autodesk.Navisworks.Api.ModelItem, CSynID>                       m_itemToGarsatoEntityMap;           // used to map model items to garsato entities
        /// <summary>
        /// Filled by processResources for resources that have no child resource, and read by
        /// collectGarsatoResources while tasks are built.
        /// </summary>
        private Dictionary<Autodesk.Navisworks.Api.ModelItem, CSynID>                       m_itemToGarsatoResourceMap;         // used to map model items to garsato resources
        /// <summary>
        /// Keyed by display name, so every simulation type with the same display name reuses the
        /// first profile added for it.
        /// </summary>
        private Dictionary<string, CSynID>                                                  m_simulationTypeToUseProfileMap;    // used to map simulation types to use profiles
        /// <summary>
        /// Created lazily when the first resource is opened. An invalid ID means the filter does
        /// not exist yet, so creation is tried again on each resource for as long as the ID stays
        /// invalid.
        /// </summary>
        private CSynID                                                                      m_assignedResourcesFilterID;     // ID of 3D filter for assigned resources

        /// <summary>
        /// Both progress and log are optional, and every use of them checks for null first.
        /// </summary>
        public CNavisworksImport(CNaviswroksImportProgress progress = null, List<string> log = null) : base(false, true)
        {
            m_progress  = progress;
            m_num_items_to_process = 0;
            m_num_items_processed = 0;
            m_log       = log;

            UIDPropertiesGenerated = false;
        }

        /// <summary>
        /// Selection-set conversion is on by default. Task processing, optimization and UID
        /// generation start as false because their fields are left uninitialised.
        /// </summary>
        private bool m_optProcess3DSets      = true;
        public void SetProcess3DSets(bool value) { m_optProcess3DSets = value; }
        public bool GetProcess3DSets() { return m_optProcess3DSets; }

        public void SetProcessTasks(bool value) { m_optProcessTasks = value; }
        public bool GetProcessTasks() { return m_optProcessTasks; }

        /// <summary>
        /// When this is false, stop3DElaborationOnThisNode also stops at any node whose children
        /// are all leaf geometry nodes, so those children are not exposed as separate entities.
        /// </summary>
        private bool m_optBreakLastGroup3DObject = true;
        public void SetBreakLastGroup3DObject(bool value) { m_optBreakLastGroup3DObject = value; }
        public bool GetBreakLastGroup3DObject() { return m_optBreakLastGroup3DObject; }

        public void SetOptimizeForGarsatonization(bool value) { m_optOptimizeForGarsatonization = value; }
        public bool GetOptimizeForGarsatonization() { return m_optOptimizeForGarsatonization; }

        public void SetGenerateUIDs(bool value) { m_optGenerateUIDs = value; }
        public bool GetGenerateUIDs() { return m_optGenerateUIDs; }

        /// <summary>
        /// Reports processed over to-process as a fraction: 25 of 100 items gives 0.25. With
        /// nothing to process it reports 0 instead of dividing by zero.
        /// </summary>
        public void UpdateProgress()
        {
            if (m_progress == null) return;
            float progress = 0.0f;
            if (m_num_items_to_process > 0) progress = (float)m_num_items_processed / (float)m_num_items_to_process;
            m_progress.SetProgressValue(progress);
        }

        public void AddLogMessage(string message)
        {
            if (m_log != null)
            {
                m_log.Add(message);
            }
        }

        /// <summary>
        /// The "[ERROR]: " prefix lets errors be told apart from plain messages in the shared log.
        /// </summary>
        public void AddExceptionMessageToLog(string message)
        {
            AddLogMessage("[ERROR]: " + message);
        }

        /// <summary>
        /// m_fileName is a base-class field that WriteSPFile reads at the end of ImportInternal, so
        /// it must be set before the import runs.
        /// </summary>
        public bool SaveSPFile(string fileName)
        {
            m_fileName = fileName;
            return ImportInternal();
        }

        /// <summary>
        /// Returns false without writing anything when there is no active document. The import
        /// counts as successful when at least one piece of geometry was added or at least one
        /// top-level task was created. Only then is the SP file written, and the write's result
        /// becomes the return value.
        /// </summary>
        public override bool ImportInternal()
        {
            Autodesk.Navisworks.Api.Document doc = Autodesk.Navisworks.Api.Application.ActiveDocument;
            if (doc == null) return false;

            bool importSuccessful = false;

            // Navisworks supports mm, cm, m, km, inch, ft, yard and mile
            SetUnits(CSynExternalDistanceUnitType.EXTERNAL_DISTANCE_UNIT_TYPE_METER);   // Sync supports m only

            // init structures
            m_garsatonizableNodes       = new HashSet<Autodesk.Navisworks.Api.ModelItem>();
            m_itemToGarsatoFilterMap    = new Dictionary<Autodesk.Navisworks.Api.ModelItem, List<CSynID>>();
            m_assignedItems             = new HashSet<Autodesk.Navisworks.Api.ModelItem>();
            m_itemsDirectlyAssignedToTasks = new HashSet<Autodesk.Navisworks.Api.ModelItem>();
            m_itemToGarsatoEntityMap    = new Dictionary<Autodesk.Navisworks.Api.ModelItem, CSynID>();
            m_itemToGarsatoResourceMap  = new Dictionary<Autodesk.Navisworks.Api.ModelItem, CSynID>();
            m_simulationTypeToUseProfileMap = new Dictionary<string, CSynID>();
            m_assignedResourcesFilterID  = new CSynID();

            // init flags
            UIDPropertiesGenerated = false;

            // Selection sets must be converted before geometry. processItem calls
            // addItemToFilters, which reads m_itemToGarsatoFilterMap filled here.
            if (GetProcess3DSets())
            {
                // converting Selection Sets into 3D Filters
                m_progress?.BeginOperation(CNaviswroksImportProgress.CNavisWorksImportOperation.IMPORT_OPERATION_PROCESS_SELECTION_SETS);

                processSelectionSets(doc);

                m_progress?.EndOperation();
            }

            // Assignments are collected before geometry, because processItem prunes
            // m_assignedItems while it builds m_itemToGarsatoEntityMap.
            if (GetProcessTasks())
            {
                // getting assignees for tasks
                m_progress?.BeginOperation(CNaviswroksImportProgress.CNavisWorksImportOperation.IMPORT_OPERATION_PREPROCESS_RESOURCE_ASSIGNEDMENTS);

                processAssignments(doc);

                m_progress?.EndOperation();
            }

            // calculate size of document
            m_progress?.BeginOperation(CNaviswroksImportProgress.CNavisWorksImportOperation.IMPORT_OPERATION_PREPROCESS_GEOMETRY);

            // enumerateItems both counts geometry items for progress and fills
            // m_garsatonizableNodes. Both are needed by processDocument, so it must run first.
            enumerateItems(doc);

            m_progress?.EndOperation();

            m_progress?.BeginOperation(CNaviswroksImportProgress.CNavisWorksImportOperation.IMPORT_OPERATION_CONVERT_GEOMETRY);

            // The geometry result is OR-ed in, so a document without geometry can still succeed
            // later through processTasks.
            importSuccessful |= processDocument(doc);

            m_progress?.EndOperation();

            // Resources need the entity map from processDocument, and tasks (below) need
            // m_itemToGarsatoResourceMap from here, so this order must be kept.
            if (importSuccessful && GetProcessTasks() && m_assignedItems.Count > 0)
            {
                // converting Resources from collected assignments
                m_progress?.BeginOperation(CNaviswroksImportProgress.CNavisWorksImportOperation.IMPORT_OPERATION_PROCESS_RESOURCES);

                // Resources are skipped when no geometry was added or when every assigned item was
                // pruned by processItem. In that case m_itemToGarsatoResourceMap stays empty and
                // tasks get no assigned resources.
                processResources(doc);

                m_progress?.EndOperation();
            }

            // Tasks are converted even when no geometry was added; their assigned resources then
            // come out empty.
            if (GetProcessTasks())
            {
                // converting Timeliner Tasks
                m_progress?.BeginOperation(CNaviswroksImportProgress.CNavisWorksImportOperation.IMPORT_OPERATION_PROCESS_TASKS);

                importSuccessful |= processTasks(doc);

                m_progress?.EndOperation();
            }

            // clean up auxiliary structures
            m_garsatonizableNodes               = null;
            // Nulling the per-run structures drops the references to model items before the file
            // is written. Anything called after this point must not use them.
            m_itemToGarsatoFilterMap            = null;
            m_assignedItems                     = null;
            m_itemsDirectlyAssignedToTasks      = null;
            m_itemToGarsatoEntityMap            = null;
            m_itemToGarsatoResourceMap          = null;
            m_simulationTypeToUseProfileMap     = null;
            m_assignedResourcesFilterID      = null;

            if (importSuccessful)
            {
                m_progress?.BeginOperation(CNaviswroksImportProgress.CNavisWorksImportOperation.IMPORT_OPERATION_WRITE_SP);

                // The write result replaces the import flag instead of combining with it, so a
                // failed write makes the whole call return false.
                importSuccessful = WriteSPFile(new CSynString(m_fileName));

                m_progress?.EndOperation();
            }

            return importSuccessful;
        }

        //----------------------------- Selection Sets and 3D Filters -----------------------------

        public void processSelectionSets(Autodesk.Navisworks.Api.Document document)
        {
            if (document == null) return;

            try
            {
                Autodesk.Navisworks.Api.DocumentParts.DocumentSelectionSets selectionSets = document.SelectionSets;
                if (selectionSets != null)
                {
                    // Walks the saved selection tree from its root with an empty path, so
                    // top-level names get no prefix. An exception here ends the whole walk.
                    processSelectionSetItem(document, selectionSets.RootItem, "");
                }
            }
            catch (Exception e)
            {
                AddExceptionMessageToLog(e.ToString());
                return;
            }
        }

        /// <summary>
        /// Recursive worker. Groups pass their dotted name down to their children. Each selection
        /// set becomes one positive 3D filter whose ID is recorded against every item the set
        /// resolves to. Errors are caught per call, so a failing set is logged and the parent loop
        /// still processes its siblings.
        /// </summary>
        public void processSelectionSetItem(Autodesk.Navisworks.Api.Document document, Autodesk.Navisworks.Api.SavedItem item, string path)
        {
            if (item == null) return;

            try
            {
                string name = item.DisplayName;
                // Builds the dotted path: a group "Level 1" holding a set "Walls" yields "Level
                // 1.Walls". An empty display name stays empty instead of taking the parent path,
                // so the children of an unnamed group start a new path.
                if (name.Length > 0)
                {
                    name = path.Length > 0 ? path + "." + name : name;
                }

                if (item.IsGroup)
                {
                    Autodesk.Navisworks.Api.GroupItem group_item = item as Autodesk.Navisworks.Api.GroupItem;
                    if (group_item != null)
                    {
                        foreach (Autodesk.Navisworks.Api.SavedItem child_item in group_item.Children)
                        {
                            processSelectionSetItem(document, child_item, name);
                        }
                    }
                }
                else if (item is Autodesk.Navisworks.Api.SelectionSet)
                {
                    Autodesk.Navisworks.Api.SelectionSet selection_set = item as Autodesk.Navisworks.Api.SelectionSet;

                    // The filter and its single 3D sub-filter are both positive and in use.
                    // Entities are attached to the filter later, through addItemToFilters, not
                    // here.
                    CSyn3DFilter filter = new CSyn3DFilter();
                    filter.setName(new CSynString(name));
                    filter.setPolarity(CSynFilterPolarity.FILTER_POLARITY_POSITIVE);

                    CSyn3DSubFilter sub_filter = new CSyn3DSubFilter();
                    sub_filter.setInUse(true);
                    sub_filter.setPolarity(CSynFilterPolarity.FILTER_POLARITY_POSITIVE);
                    filter.set3DFilter(sub_filter);

                    CSynID filterID = Add3DFilter(filter, new CSynString(""));

                    // If the base rejects the filter, the set is dropped without recording any
                    // items, so no entity can later be attached to an invalid ID.
                    bool valid_filter = filterID.isValid() && !filterID.isNULL();
                    if (!valid_filter) return;

                    // collecting entities
                    Autodesk.Navisworks.Api.ModelItemCollection item_collection = null;
                    // When a set has both explicit items and a search, the search result is
                    // assigned last and is the one used.
                    if (selection_set.HasExplicitModelItems)
                    {
                        item_collection = selection_set.ExplicitModelItems;
                    }
                    if (selection_set.HasSearch)
                    {
                        Autodesk.Navisworks.Api.Search search = selection_set.Search;
                        if (search != null)
                        {
                            item_collection = search.FindAll(document, false);
                        }
                    }

                    if (item_collection != null)
                    {
                        foreach (Autodesk.Navisworks.Api.ModelItem model_item in item_collection)
                        {
                            // The new list only fills the out argument; TryGetValue overwrites it
                            // in both cases.
                            List<CSynID> filter_list = new List<CSynID>();
                            if (m_itemToGarsatoFilterMap.TryGetValue(model_item, out filter_list))
                            {
                                // no need to check wether this filter was already added to the map; just join it
                                filter_list.Add(filterID);
                            }
                            else
                            {
                                filter_list = new List<CSynID>();
                                filter_list.Add(filterID);
                                m_itemToGarsatoFilterMap.Add(model_item, filter_list);
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                AddExceptionMessageToLog(e.ToString());
                return;
            }
        }

        //----------------------------- Resources -----------------------------

        public void processAssignments(Autodesk.Navisworks.Api.Document document)
        {
            // Runs in two passes. First every task tree adds its items and their ancestors; then
            // each directly assigned item is expanded downwards. The second pass needs the
            // complete first-pass set to see assigned descendants.
            try
            {
                Autodesk.Navisworks.Api.Timeliner.DocumentTimeliner timeliner = document.GetTimeliner();
                if (timeliner == null) return;

                // first collect all directly assigned items
                foreach (Autodesk.Navisworks.Api.Timeliner.TimelinerTask task in timeliner.Tasks)
                {
                    processAssignments(document, task);
                }

                // then get all parent items recursively
                foreach (Autodesk.Navisworks.Api.ModelItem item in m_itemsDirectlyAssignedToTasks)
                {
                    processIndirectAssignments(item);
                }
            }
            catch (Exception e)
            {
                AddExceptionMessageToLog(e.ToString());
                return;
            }
        }

        /// <summary>
        /// Gathering items and recursing into children sit in separate try blocks, so a task whose
        /// selection cannot be read still has its subtasks processed.
        /// </summary>
        public void processAssignments(Autodesk.Navisworks.Api.Document document, Autodesk.Navisworks.Api.Timeliner.TimelinerTask task)
        {
            if (task == null) return;

            // first collect all direct assignees
            try
            {
                HashSet<Autodesk.Navisworks.Api.ModelItem> task_items = new HashSet<Autodesk.Navisworks.Api.ModelItem>();

                getAllTaskItems(document, task, ref task_items);

                // collect task-assigned items and their parents
                foreach (Autodesk.Navisworks.Api.ModelItem item in task_items)
                {
                    m_itemsDirectlyAssignedToTasks.Add(item);

                    // Climbing to the root marks every ancestor as assigned. processResources
                    // walks down from each model root, so it reaches the item through this chain
                    // of assigned parents.
                    Autodesk.Navisworks.Api.ModelItem current_item = item;
                    while (current_item != null)
                    {
                        m_assignedItems.Add(current_item);
                        current_item = current_item.Parent;
                    }
                }
            }
            catch (Exception e)
            {
                AddExceptionMessageToLog(e.ToString());
            }


            // now process all subtasks
            try
            {
                if (task.IsGroup)
                {
                    foreach (Autodesk.Navisworks.Api.SavedItem child_task in task.Children)
                    {
                        if (child_task is Autodesk.Navisworks.Api.Timeliner.TimelinerTask)
                        {
                            processAssignments(document, child_task as Autodesk.Navisworks.Api.Timeliner.TimelinerTask);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                AddExceptionMessageToLog(e.ToString());
            }
        }

        /// <summary>
        /// Where an assigned item has assigned descendants, adds the siblings along the way.
        /// Example: A is assigned and has children B and C, and D under B is also assigned. B is
        /// already in the set from D's ancestor walk, so the call recurses into B and adds C, and
        /// inside B it adds B's other children. An item with no assigned children is left
        /// unchanged.
        /// </summary>
        public void processIndirectAssignments(Autodesk.Navisworks.Api.ModelItem item)
        {
            // The loop stops at the first assigned child, because only whether one exists matters
            // here.
            bool found_assigned_children = false;
            foreach (Autodesk.Navisworks.Api.ModelItem child in item.Children)
            {
                found_assigned_children = m_assignedItems.Contains(child);
                if (found_assigned_children) break;
            }
            if (found_assigned_children)
            {
                // make a recursive call for every child of this node
                foreach (Autodesk.Navisworks.Api.ModelItem child in item.Children)
                {
                    bool has_assigned = m_assignedItems.Contains(child);
                    if (has_assigned)
                    {
                        processIndirectAssignments(child);
                    }
                    else
                    {
                        m_assignedItems.Add(child);
                    }
                }
            }
        }

        /// <summary>
        /// Unions the three ways a TimeLiner task can name items: the explicit selection, a saved
        /// search and the selection sources. The HashSet drops items found by more than one route.
        /// The caller owns the set and may pass one that already holds items. On failure the error
        /// is logged and whatever was added so far is kept.
        /// </summary>
        public void getAllTaskItems(Autodesk.Navisworks.Api.Document document, Autodesk.Navisworks.Api.Timeliner.TimelinerTask task, ref HashSet<Autodesk.Navisworks.Api.ModelItem> allTaskItems)
        {
            if (task == null) return;

            try
            {
                Autodesk.Navisworks.Api.Timeliner.TimelinerSelection task_selection = task.Selection;
                if (task_selection == null) return;

                if (task_selection.HasExplicitSelection)
                {
                    Autodesk.Navisworks.Api.ModelItemCollection item_collection = task_selection.ExplicitSelection;
                    foreach (Autodesk.Navisworks.Api.ModelItem item in item_collection)
                    {
                        allTaskItems.Add(item);
                    }
                }

                if (task_selection.HasSearch && task_selection.Search != null)
                {
                    Autodesk.Navisworks.Api.Search search = task_selection.Search;
                    Autodesk.Navisworks.Api.ModelItemCollection item_collection = search.FindAll(document, false);
                    foreach (Autodesk.Navisworks.Api.ModelItem item in item_collection)
                    {
                        allTaskItems.Add(item);
                    }
                }

                if (task_selection.HasSelectionSources)
                {
                    Autodesk.Navisworks.Api.SelectionSourceCollection sel_source_collection = task_selection.SelectionSources;
                    foreach (Autodesk.Navisworks.Api.SelectionSource selection_source in sel_source_collection)
                    {
                        // Each selection source is resolved against the document at call time, so
                        // the result follows the current content of the referenced set.
                        Autodesk.Navisworks.Api.ModelItemCollection selected_items = selection_source.TryGetSelectedItems(document);
                        foreach (Autodesk.Navisworks.Api.ModelItem item in selected_items)
                        {
                            allTaskItems.Add(item);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                AddExceptionMessageToLog(e.ToString());
            }
        }

        /// <summary>
        /// Returns the cached or newly added use profile for a simulation type. The result is false
        /// only when the type is null or an exception occurs, and callers use useProfileID in
        /// assigned resources only when it is true.
        /// </summary>
        public bool processSimulationType(Autodesk.Navisworks.Api.Timeliner.DocumentTimeliner timeliner, Autodesk.Navisworks.Api.Timeliner.SimulationTaskType simulationType, out CSynID useProfileID)
        {
            // Gives the out parameter a value on the null-type path; the lookup below overwrites
            // it.
            useProfileID = new CSynID();

            if (simulationType == null) return false;

            try
            {
                if (!m_simulationTypeToUseProfileMap.TryGetValue(simulationType.DisplayName, out useProfileID))
                {
                    Autodesk.Navisworks.Api.Timeliner.SimulationStatus endStatus = simulationType.EndStatus;
                    Autodesk.Navisworks.Api.Timeliner.SimulationStatus startStatus = simulationType.StartStatus;
                    Autodesk.Navisworks.Api.Timeliner.SimulationStatus simStartStatus = simulationType.SimulationStartStatus;

                    CSynUseProfile useProfile = new CSynUseProfile();
                    useProfile.setName(new CSynString(simulationType.DisplayName));

                    // 1. determining profile type
                    CSynResourceProfileType profileType = CSynResourceProfileType.RESOURCE_PROFILE_TYPE_CONSTRUCT_AND_RESTORE;
                    // A status counts as shown when its appearance mode is neither NotSet nor
                    // Hide.
                    bool hasSimStart    = simStartStatus.AppearanceMode != Autodesk.Navisworks.Api.Timeliner.SimulationAppearanceMode.NotSet && simStartStatus.AppearanceMode != Autodesk.Navisworks.Api.Timeliner.SimulationAppearanceMode.Hide;
                    bool hasStartMode   = startStatus.AppearanceMode    != Autodesk.Navisworks.Api.Timeliner.SimulationAppearanceMode.NotSet && startStatus.AppearanceMode    != Autodesk.Navisworks.Api.Timeliner.SimulationAppearanceMode.Hide;
                    bool hasEndMode     = endStatus.AppearanceMode      != Autodesk.Navisworks.Api.Timeliner.SimulationAppearanceMode.NotSet && endStatus.AppearanceMode      != Autodesk.Navisworks.Api.Timeliner.SimulationAppearanceMode.Hide;
                    // The table works out to three cases. The profile is CONSTRUCT_AND_RESTORE
                    // when both the simulation-start and end statuses are shown, and CONSTRUCT
                    // when the end status is shown but the simulation-start status is not. Every
                    // other case gives RESTORE. For example, simulation start hidden, start shown
                    // and end shown gives CONSTRUCT.
                    if (hasSimStart)
                    {
                        if (hasStartMode)
                        {
                            if (hasEndMode)
                            {
                                profileType = CSynResourceProfileType.RESOURCE_PROFILE_TYPE_CONSTRUCT_AND_RESTORE;
                            }
                            else
                            {
                                profileType = CSynResourceProfileType.RESOURCE_PROFILE_TYPE_RESTORE;
                            }
                        }
                        else
                        {
                            if (hasEndMode)
                            {
                                profileType = CSynResourceProfileType.RESOURCE_PROFILE_TYPE_CONSTRUCT_AND_RESTORE;
                            }
                            else
                            {
                                profileType = CSynResourceProfileType.RESOURCE_PROFILE_TYPE_RESTORE;
                            }
                        }
                    }
                    else
                    {
                        if (hasStartMode)
                        {
                            if (hasEndMode)
                            {
                                profileType = CSynResourceProfileType.RESOURCE_PROFILE_TYPE_CONSTRUCT;
                            }
                            else
                            {
                                profileType = CSynResourceProfileType.RESOURCE_PROFILE_TYPE_RESTORE;
                            }
                        }
                        else
                        {
                            if (hasEndMode)
                            {
                                profileType = CSynResourceProfileType.RESOURCE_PROFILE_TYPE_CONSTRUCT;
                            }
                            else
                            {
                                profileType = CSynResourceProfileType.RESOURCE_PROFILE_TYPE_RESTORE;
                            }
                        }
                    }
                    useProfile.setType(profileType);

                    // 2. filling profile
                    if (profileType == CSynResourceProfileType.RESOURCE_PROFILE_TYPE_CONSTRUCT_AND_RESTORE ||
                        profileType == CSynResourceProfileType.RESOURCE_PROFILE_TYPE_RESTORE)
                    {
                        // The start appearance is set only for profile types that include
                        // restoring, and the end appearance only for types that include
                        // constructing. The active appearance, taken from the start status, is set
                        // for every type.
                        CSynEntityAppearance startAppearance = createEntityAppearance(timeliner, simStartStatus);
                        useProfile.setStartAppearance(startAppearance);
                    }

                    CSynEntityAppearance activeAppearance = createEntityAppearance(timeliner, startStatus);
                    useProfile.setActiveAppearance(activeAppearance);

                    if (profileType == CSynResourceProfileType.RESOURCE_PROFILE_TYPE_CONSTRUCT_AND_RESTORE ||
                        profileType == CSynResourceProfileType.RESOURCE_PROFILE_TYPE_CONSTRUCT)
                    {
                        CSynEntityAppearance endAppearance = createEntityAppearance(timeliner, endStatus);
                        useProfile.setEndAppearance(endAppearance);
                    }

                    // 3. converting profile
                    useProfileID = AddUseProfile(useProfile, new CSynString(""));
                    // The profile is cached only after a successful add, so a type whose
                    // conversion throws is tried again by the next task that uses it.
                    m_simulationTypeToUseProfileMap[simulationType.DisplayName] = useProfileID;
                }
            }
            catch (Exception e)
            {
                AddExceptionMessageToLog(e.ToString());
                return false;
            }

            return true;
        }

        /// <summary>
        /// Maps one TimeLiner status to an entity appearance. Original keeps both the original
        /// color and transparency. Override uses the named simulation appearance's color and, when
        /// non-zero, its transparency. Hide and NotSet keep the original color with a transparency
        /// of 100. Any other mode leaves the appearance's defaults.
        /// </summary>
        public CSynEntityAppearance createEntityAppearance(Autodesk.Navisworks.Api.Timeliner.DocumentTimeliner timeliner, Autodesk.Navisworks.Api.Timeliner.SimulationStatus simulationStatus)
        {
            CSynEntityAppearance appearance = new CSynEntityAppearance();
            switch (simulationStatus.AppearanceMode)
            {
                case Autodesk.Navisworks.Api.Timeliner.SimulationAppearanceMode.Original:
                    appearance.setUseOriginalColor(true);
                    appearance.setUseOriginalTransparency(true);
                    break;
                case Autodesk.Navisworks.Api.Timeliner.SimulationAppearanceMode.Override:
                    {
                        appearance.setUseOriginalColor(false);
                        appearance.setUseOriginalTransparency(true);
                        // Green is kept only when no simulation appearance matches the status's
                        // appearance name.
                        appearance.setColor(new CSynColorRGB(0.0f, 1.0f, 0.0f));

                        Autodesk.Navisworks.Api.Timeliner.SimulationAppearance simulation_appearance = timeliner.SimulationAppearanceFindByDisplayName(simulationStatus.SimulationAppearanceName);
                        if (simulation_appearance != null)
                        {
                            Autodesk.Navisworks.Api.Color appearanceColor = simulation_appearance.Color;
                            // The fraction is scaled to 0..100 and truncated, so 0.355 becomes 35.
                            // A result of 0 keeps the original transparency.
                            int colorTransparency = (int)(simulation_appearance.Transparency * 100.0);
                            appearance.setColor(new CSynColorRGB((float)appearanceColor.R, (float)appearanceColor.G, (float)appearanceColor.B));
                            if (colorTransparency > 0)
                            {
                                appearance.setUseOriginalTransparency(false);
                                appearance.setTransparency(colorTransparency);
                            }
                        }
                    }
                    break;
                case Autodesk.Navisworks.Api.Timeliner.SimulationAppearanceMode.Hide:
                case Autodesk.Navisworks.Api.Timeliner.SimulationAppearanceMode.NotSet:
                    appearance.setUseOriginalColor(true);
                    appearance.setUseOriginalTransparency(false);
                    appearance.setTransparency(100);
                    break;
            }
            return appearance;
        }

        //----------------------------- Processing Models -----------------------------

        public void enumerateItems(Autodesk.Navisworks.Api.Document document)
        {
            // The counters are reset first, so a repeated import starts counting from zero even
            // when the document is null.
            m_num_items_to_process = 0;
            m_num_items_processed = 0;

            if (document == null) return;

            try
            {
                // During this phase progress is reported per model: after 2 of 4 models the bar
                // shows 0.5.
                int models_to_process = document.Models.Count;
                int models_processed = 0;
                foreach (Autodesk.Navisworks.Api.Model model in document.Models)
                {
                    bool garsatonizable = false;
                    enumerateItems(model.RootItem, out garsatonizable);

                    if (m_progress != null)
                    {
                        m_progress.SetProgressValue((double)(++models_processed) / (double)models_to_process);
                    }
                }
            }
            catch (Exception e)
            {
                AddExceptionMessageToLog(e.ToString());
            }
        }

        /// <summary>
        /// The out value is true if this item or any descendant is garsatonizable. A node goes into
        /// m_garsatonizableNodes only when it qualifies and none of its descendants do, so the
        /// deepest qualifying node wins.
        /// </summary>
        public void enumerateItems(Autodesk.Navisworks.Api.ModelItem item, out bool garsatonizable)
        {
            // The out value must be set before any return; false covers null items and hidden
            // items.
            garsatonizable = false;

            if (item == null) return;

            try
            {
                // When hidden entities are excluded, a hidden item's whole subtree is skipped,
                // matching processItem, which also skips hidden subtrees.
                if (!GetProcessHiddenEntities())
                {
                    if (item.IsHidden) return;
                }

                // test if it has a geometry
                if (item.HasGeometry) 
                    ++m_num_items_to_process;

                // test Garsatonizable
                if (GetOptimizeForGarsatonization())
                {
                    try
                    {
                        // An item qualifies when it has an "LcOaNode" category with an
                        // "LcOaNodeGuid" property and is not a model root. If the lookup throws,
                        // the item does not qualify.
                        Autodesk.Navisworks.Api.PropertyCategory category = item.PropertyCategories.FindCategoryByName("LcOaNode");
                        if (category != null)
                        {
                            Autodesk.Navisworks.Api.DataProperty property = category.Properties.FindPropertyByName("LcOaNodeGuid");
                            garsatonizable = property != null;
                            Autodesk.Navisworks.Api.ModelItem parent = item.Parent;
                            garsatonizable = garsatonizable && parent != null;
                        }
                    }
                    catch (Exception)
                    {
                    }
                }

                // test children
                bool has_garsatonizable_child = false;
                foreach (Autodesk.Navisworks.Api.ModelItem child in item.Children)
                {
                    bool child_garsatonizable = false;
                    enumerateItems(child, out child_garsatonizable);
                    has_garsatonizable_child |= child_garsatonizable;
                }
                // Example: root R holds P, and P holds Q, with both P and Q qualifying. Q is added
                // and P is not; both return true, so R is not added either.
                if(garsatonizable && !has_garsatonizable_child)
                {
                    m_garsatonizableNodes.Add(item);
                }
                garsatonizable = garsatonizable | has_garsatonizable_child;
            }
            catch (Exception e)
            {
                AddExceptionMessageToLog(e.ToString());
            }
        }

        /// <summary>
        /// Places all models under one root entity named after the active document's title, with
        /// UID "0", and sets on it the transform to meters and to the document's axes. Returns true
        /// when any model added geometry.
        /// </summary>
        public bool processDocument(Autodesk.Navisworks.Api.Document document)
        {
            if (document == null) return false;

            bool geometryAdded = false;

            try
            {
                string title = Autodesk.Navisworks.Api.Application.ActiveDocument.Title;
                if (title.Length <= 0) title = "Untitled";

                // creating default document entity
                OpenEntity(new CSynString(title), new CSynString("0"));

                // setting Tranform matrix
                Autodesk.Navisworks.Api.UnitVector3D upVector       = new Autodesk.Navisworks.Api.UnitVector3D(document.UpVector);
                Autodesk.Navisworks.Api.UnitVector3D rightVector    = new Autodesk.Navisworks.Api.UnitVector3D(document.RightVector);
                Autodesk.Navisworks.Api.UnitVector3D frontVector    = new Autodesk.Navisworks.Api.UnitVector3D(document.FrontVector);
                // All three axis flags are passed as true, so GetBasis takes its first branch,
                // which builds the basis from the right and front vectors.
                SetTransform(document.Units, upVector, rightVector, frontVector, true, true, true);
                // adding 3D entities
                foreach (Autodesk.Navisworks.Api.Model model in document.Models)
                {
                    geometryAdded |= processModel(document, model);
                }

                // closing entity
                CloseEntity();            
            }
            catch (Exception e)
            {
                AddExceptionMessageToLog(e.ToString());
            }

            return geometryAdded;
        }

        /// <summary>
        /// Each model gets an unnamed entity between the document root and its item tree.
        /// </summary>
        public bool processModel(Autodesk.Navisworks.Api.Document document, Autodesk.Navisworks.Api.Model model)
        {
            if (model == null) return false;

            bool geometryAdded = false;

            try
            {
                OpenEntity();

                // processing the rest
                geometryAdded = processItem(model, model.RootItem);

                // closing entity representing model
                CloseEntity();            
            }
            catch (Exception e)
            {
                AddExceptionMessageToLog(e.ToString());
            }
            return geometryAdded;
        }
        
        /// <summary>
        /// Builds the root transform as scale multiplied by the inverse of the basis matrix. With
        /// Feet, the scale is 0.3048 on every axis. Without a usable basis, the basis stays a
        /// default-constructed transform before it is inverted. Errors are logged with their
        /// message only.
        /// </summary>
        public void SetTransform(Autodesk.Navisworks.Api.Units units, Autodesk.Navisworks.Api.UnitVector3D upVector, Autodesk.Navisworks.Api.UnitVector3D rightVector, Autodesk.Navisworks.Api.UnitVector3D frontVector, bool hasFrontVector, bool hasRightVector, bool hasUpVector)
        {
            try
            {
                // scaling to meters
                double scale_to_meters = 1.0;
                bool has_axes = false;
                scale_to_meters = toMeters(units);
                CSynPoint3D x_axis, y_axis, z_axis;
                has_axes = GetBasis(upVector, rightVector, frontVector, hasFrontVector, hasRightVector, hasUpVector, out x_axis, out y_axis, out z_axis);   // check if has a valid basis

                // composing matrix
                CSynTransform scale = new CSynTransform();
                CSynTransform basis = new CSynTransform();
                scale.setAsScale(new CSynPoint3D((float)scale_to_meters, (float)scale_to_meters, (float)scale_to_meters));
                if (has_axes)
                {
                    // The x, y and z axes fill elements 0–2, 4–6 and 8–10. The fourth element of
                    // each group and the translation stay zero, and element 15 stays 1.
                    float[] matrixArray = { 1.0f, 0.0f, 0.0f, 0.0f, 
                                            0.0f, 1.0f, 0.0f, 0.0f, 
                                            0.0f, 0.0f, 1.0f, 0.0f, 
                                            0.0f, 0.0f, 0.0f, 1.0f };

                    matrixArray[0]   = (float)x_axis.getX();
                    matrixArray[1]   = (float)x_axis.getY();
                    matrixArray[2]   = (float)x_axis.getZ();
                    matrixArray[3]   = 0.0f;
    
                    matrixArray[4]   = (float)y_axis.getX();
                    matrixArray[5]   = (float)y_axis.getY();
                    matrixArray[6]   = (float)y_axis.getZ();
                    matrixArray[7]   = 0.0f;

                    matrixArray[8]   = (float)z_axis.getX();
                    matrixArray[9]   = (float)z_axis.getY();
                    matrixArray[10]  = (float)z_axis.getZ();
                    matrixArray[11]  = 0.0f;

                    matrixArray[12]  = 0.0f;
                    matrixArray[13]  = 0.0f;
                    matrixArray[14]  = 0.0f;
                    matrixArray[15]  = 1.0f;

                    basis.setMatrix(matrixArray[0], matrixArray[1], matrixArray[2], matrixArray[3], matrixArray[4], matrixArray[5], matrixArray[6], matrixArray[7],
                                    matrixArray[8], matrixArray[9], matrixArray[10], matrixArray[11], matrixArray[12], matrixArray[13], matrixArray[14], matrixArray[15]);
                }
                
                SetTransform(CSynTransform.mult(scale, basis.getInverse()));
            }
            catch (Exception e)
            {
                AddExceptionMessageToLog(e.Message);
            }
        }

        /// <summary>
        /// Derives three axes from whichever pair of document vectors is flagged present. The third
        /// axis is computed from the two given ones with mult, then one of the given axes is
        /// recomputed from the others, and all three are normalized. Returns false, with default
        /// axes, when fewer than two vectors are flagged.
        /// </summary>
        public bool GetBasis(
            Autodesk.Navisworks.Api.UnitVector3D upVector, 
            Autodesk.Navisworks.Api.UnitVector3D rightVector, 
            Autodesk.Navisworks.Api.UnitVector3D frontVector, 
            bool hasFrontVector, 
            bool hasRightVector, 
            bool hasUpVector,
            out CSynPoint3D x_axis,
            out CSynPoint3D y_axis,
            out CSynPoint3D z_axis)
        {
            bool result_ok = false; // result of whole operation

            // setting default axes
            x_axis = new CSynPoint3D();
            y_axis = new CSynPoint3D();
            z_axis = new CSynPoint3D();

            try
            {
                bool has_axes = false;

                // have all three coord axes
                if (hasUpVector && hasFrontVector && hasRightVector)
                {
                    x_axis.set((float)rightVector.X, (float)rightVector.Y, (float)rightVector.Z);
                    y_axis.set((float)frontVector.X, (float)frontVector.Y, (float)frontVector.Z);
                    z_axis = x_axis.mult(y_axis);
                    y_axis = z_axis.mult(x_axis);
                    has_axes = true;
                }
                else
                // no right axis, but have Up and Front
                if (hasUpVector && hasFrontVector && !hasRightVector)
                {
                    y_axis.set((float)frontVector.X, (float)frontVector.Y, (float)frontVector.Z);
                    z_axis.set((float)upVector.X, (float)upVector.Y, (float)upVector.Z);
                    x_axis = y_axis.mult(z_axis);
                    z_axis = x_axis.mult(y_axis);
                    has_axes = true;
                }
                else
                // no front axis, but have Up and Right
                if (hasUpVector && !hasFrontVector && hasRightVector)
                {
                    x_axis.set((float)rightVector.X, (float)rightVector.Y, (float)rightVector.Z);
                    z_axis.set((float)upVector.X, (float)upVector.Y, (float)upVector.Z);
                    y_axis = z_axis.mult(x_axis);
                    z_axis = x_axis.mult(y_axis);
                    has_axes = true;
                }
                else
                // no up axis, but have front and right
                if (!hasUpVector)
                {
                    if (hasFrontVector)
                    {
                        if (hasRightVector)
                        {
                            x_axis.set((float)rightVector.X, (float)rightVector.Y, (float)rightVector.Z);
                            y_axis.set((float)frontVector.X, (float)frontVector.Y, (float)frontVector.Z);
                            z_axis = x_axis.mult(y_axis);
                            y_axis = z_axis.mult(x_axis);
                            has_axes = true;
                        }
                    }
                }
                // not enough info

                //Lastly, normalise all three vectors
                if(has_axes)
                {
                    // Normalizing happens only when a branch succeeded; otherwise the axes stay as
                    // constructed and the result is false.
                    x_axis.normalize();
                    y_axis.normalize();
                    z_axis.normalize();
                    result_ok = true;
                }
            }
            catch (Exception e)
            {
                AddExceptionMessageToLog(e.Message);
            }

            return result_ok;
        }

        //----------------------------- Processing Entities -----------------------------

        public bool processItem(Autodesk.Navisworks.Api.Model model, Autodesk.Navisworks.Api.ModelItem item)
        {
            // Converts one model item and its subtree into nested entities, and returns true if
            // any geometry was added in the subtree. When tasks are processed, it also records the
            // item's entity ID or drops the item from m_assignedItems, which later decides which
            // items become resources.
            if (item == null) return false;

            bool geometryAdded = false;

            try
            {
                bool validExposedEntity = false;
                CSynID entityID = new CSynID();
                // When hidden entities are excluded, a hidden item creates no entity and skips its
                // subtree. Its entity ID stays a fresh CSynID, so the check below removes it from
                // the assigned set.
                if (GetProcessHiddenEntities() || !item.IsHidden)
                {
                    // check if we should stop elaboration on this node:
                    // either if we have found an exposable Garsatonizable node in optimizing mode,
                    // or if we have found a node without children in non-breaking mode
                    bool stopElaboration = stop3DElaborationOnThisNode(item);

                    // opening entity
                    string name     = getItemName(item);
                    // The name and UID are read before the stop takes effect. The node where
                    // elaboration stops therefore keeps its own name and UID, while entities under
                    // it get empty ones from getItemName and getItemUID.
                    string uid      = getItemUID(item);
                    entityID        = OpenEntity(new CSynString(name), new CSynString(uid));

                    // processing 3D entities
                    bool generate_exposed_entities = GenerateExposedEntities();
                    // The previous state is saved, so generation resumes only if it was on when
                    // this node was entered. A nested stop inside an already stopped subtree
                    // therefore leaves it off.
                    if (stopElaboration) StopGenerateExposedEntities();
                    try
                    {
                        // The item's own geometry goes in before its children, inside the entity
                        // opened above.
                        geometryAdded |= processGeometryItem(item);

                        foreach (Autodesk.Navisworks.Api.ModelItem child in item.Children)
                        {
                            geometryAdded |= processItem(model, child);
                        }

                        // Evaluated after the children have been processed and before properties
                        // are added, while this entity is still the current one.
                        validExposedEntity = CurrentEntityIsExposed() && CurrentEntityHasEffectiveGeometries(true);

                        // processing properties
                        processProperties(model, item);

                        // adding this entity to filter list if valid
                        if (validExposedEntity)
                            addItemToFilters(item);
                    }
                    catch (Exception e)
                    {
                        AddExceptionMessageToLog(e.ToString());
                    }
                    if (generate_exposed_entities) StartGenerateExposedEntities();

                    // closing entity
                    CloseEntity();
                }

                // A failed or NULL entity ID makes the item invalid even if the base reported it
                // as exposed.
                validExposedEntity &= entityID.isValid() && !entityID.isNULL();
                if (GetProcessTasks())
                {
                    if (validExposedEntity)
                    {
                        // Assigned through the indexer, so an item reached twice keeps the last
                        // entity ID.
                        m_itemToGarsatoEntityMap[item] = entityID;
                    }
                    else
                    {
                        m_assignedItems.Remove(item);
                    }
                }
            }
            catch (Exception e)
            {
                AddExceptionMessageToLog(e.ToString());
            }

            return geometryAdded;
        }

        /// <summary>
        /// Returns true where processItem should stop exposing child entities. In optimizing mode
        /// that is at nodes collected by enumerateItems; when BreakLastGroup3DObject is off, it is
        /// also at nodes whose children are all leaf geometry nodes. A node with no children passes
        /// the second test, because the loop never clears the flag. Lookup errors give false.
        /// </summary>
        public bool stop3DElaborationOnThisNode(Autodesk.Navisworks.Api.ModelItem item)
        {
            try
            {
                // when in "optimizing" we must break search at Garsatonizable nodes collected in structure
                if (GetOptimizeForGarsatonization() && m_garsatonizableNodes.Contains(item))
                {
                    return true;
                }
                // otherwise (no optimization) we must break search at each node with geometry and no children
                if (!GetBreakLastGroup3DObject())
                {
                    bool parent_node_is_garsatonizable = true;

                    foreach (Autodesk.Navisworks.Api.ModelItem child in item.Children)
                    {
                        parent_node_is_garsatonizable &= isGeometryNode(child);
                        if (!parent_node_is_garsatonizable)
                            break;
                    }
                    if (parent_node_is_garsatonizable)
                    {
                        return true;
                    }
                }
            }
            catch (Exception)
            {
            }
            return false;
        }

        /// <summary>
        /// A leaf geometry node has geometry and no children; null counts as not a geometry node.
        /// </summary>
        public bool isGeometryNode(Autodesk.Navisworks.Api.ModelItem item)
        {
            return item != null && item.HasGeometry && item.Children.Count() == 0;
        }

        /// <summary>
        /// Returns "" while exposed-entity generation is stopped. Otherwise it returns the display
        /// name, or the class name when the display name is empty.
        /// </summary>
        public string getItemName(Autodesk.Navisworks.Api.ModelItem item)
        {
            // deleted entities are not requested to provide their names
            if(!GenerateExposedEntities())
            {
                return "";
            }

            string displayName = item.DisplayName;
            string className = item.ClassDisplayName;

            if (displayName.Length > 0) return displayName;
            return className;
        }

        /// <summary>
        /// The lookup order is: the existing "Garsato"."GarsatoID" string property first, then,
        /// only when both the argument and the option allow it, a new GUID written into the
        /// document as a user-defined property through the COM API. Failing both, the result is an
        /// empty string.
        /// </summary>
        public string getItemUID(Autodesk.Navisworks.Api.ModelItem item, bool generateUIDIfNeccessary = true)
        {
            // deleted entities are not requested to provide their guids
            if (item == null || !GenerateExposedEntities())
            {
                return "";
            }

            // searching property by name "Garsato"."GarsatoID"
            try
            {
                // The category is matched by display name, while the property is matched by its
                // internal name.
                Autodesk.Navisworks.Api.PropertyCategory category = item.PropertyCategories.FindCategoryByDisplayName(m_garsatoUIDCategoryName);
                if (category != null)
                {
                    Autodesk.Navisworks.Api.DataProperty property = category.Properties.FindPropertyByName(m_garsatoUIDPropertyName);
                    if (property != null)
                    {
                        // Only string values count; an empty or non-string value falls through to
                        // generation.
                        Autodesk.Navisworks.Api.VariantData val = property.Value;
                        if (val.IsDisplayString)
                        {
                            string uid_str = val.ToDisplayString();
                            if (uid_str.Length > 0)
                            {
                                return uid_str;
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
            }

            // otherwise untill asked by external parameter
            // generate universal guid and set it only in this import session
            try
            {
                // getResourceUID passes false, so resources never cause a property to be written.
                if (generateUIDIfNeccessary && GetGenerateUIDs())
                {
                    Autodesk.Navisworks.Api.Interop.ComApi.InwOpState3 state = Autodesk.Navisworks.Api.ComApi.ComApiBridge.State;

                    // important! this is now performant on big models; consider using this only in final versions
                    Autodesk.Navisworks.Api.Interop.ComApi.InwOaPath path = Autodesk.Navisworks.Api.ComApi.ComApiBridge.ToInwOaPath(item);
                    // The COM path and GUI property node give write access to the item's
                    // user-defined property tabs, which the managed API used above only reads.
                    Autodesk.Navisworks.Api.Interop.ComApi.InwGUIPropertyNode2 propNode = (Autodesk.Navisworks.Api.Interop.ComApi.InwGUIPropertyNode2)state.GetGUIPropertyNode(path, true);

                    Autodesk.Navisworks.Api.Interop.ComApi.InwOaPropertyVec propVec = (Autodesk.Navisworks.Api.Interop.ComApi.InwOaPropertyVec)state.ObjectFactory(Autodesk.Navisworks.Api.Interop.ComApi.nwEObjectType.eObjectType_nwOaPropertyVec, null, null);
                    Autodesk.Navisworks.Api.Interop.ComApi.InwOaProperty prop = (Autodesk.Navisworks.Api.Interop.ComApi.InwOaProperty)state.ObjectFactory(Autodesk.Navisworks.Api.Interop.ComApi.nwEObjectType.eObjectType_nwOaProperty, null, null);

                    string uid = Guid.NewGuid().ToString();

                    prop.name = m_garsatoUIDPropertyName;
                    prop.UserName = m_garsatoUIDPropertyName;
                    prop.value = uid;

                    propVec.Properties().Add(prop);
                    // The written category and property get the same constants that the lookup at
                    // the top of this method searches for.
                    propNode.SetUserDefined(0, m_garsatoUIDCategoryName, m_garsatoUIDCategoryName, propVec);

                    UIDPropertiesGenerated = true;
                    return uid;
                }
            }
            catch (Exception e)
            {
                AddExceptionMessageToLog(e.ToString());
            }

            return "";
        }

        /// <summary>
        /// Attaches the current entity to every 3D filter recorded for this item; items that are in
        /// no selection set are ignored. processItem calls this only for valid exposed entities, so
        /// each filter receives the entity that represents the item.
        /// </summary>
        public void addItemToFilters(Autodesk.Navisworks.Api.ModelItem item)
        {
            if (item == null) return;

            try
            {
                List<CSynID> filterList;
                if (m_itemToGarsatoFilterMap.TryGetValue(item, out filterList))
                {
                    foreach (CSynID filterID in filterList)
                    {
                        AddEntityTo3DFilter(filterID, true);
                    }
                }
            }
            catch (Exception e)
            {
                AddExceptionMessageToLog(e.ToString());
            }
        }

        //----------------------- GEOMETRY -----------------------

        public bool processGeometryItem(Autodesk.Navisworks.Api.ModelItem item)
        {
            // Opens one child entity that holds the item's material and fragments, and counts the
            // item for progress. Items without geometry, with none of the handled primitive kinds,
            // or with only lines and points while wireframe is off return false before opening
            // anything and are not counted.
            if (item == null) return false;

            bool geometryAdded = false;

            try
            {
                if (!item.HasGeometry) return false;    // don't create entity if no 3d entity is attached

                // The bits are read as the names given here: 1 for meshes, 2 for line strips, 16
                // for points. Other bits are ignored.
                uint primitivesType = (uint)item.Geometry.PrimitiveTypes;
                bool hasMeshes      = (primitivesType & 1u) != 0;
                bool hasLineStrips  = (primitivesType & 2u) != 0;
                bool hasPoints      = (primitivesType & 16u) != 0;
                if (!(hasMeshes | hasLineStrips | hasPoints)) return false;    // don't create entity if no 3d entity is attached
                if (!GetProcessWireframe() && !hasMeshes) return false;

                OpenEntity();

                CSynMaterial material = processMaterial(item);
                if(material != null)
                {
                    SetMaterial(material);
                }

                geometryAdded = processGeometry(item);

                // closing this entity
                CloseEntity();
            }
            catch (Exception e)
            {
                AddExceptionMessageToLog(e.ToString());
            }

            // Counted after the try, so an item whose conversion threw still moves the progress
            // bar.
            ++m_num_items_processed;
            UpdateProgress();

            return geometryAdded;
        }

        /// <summary>
        /// Returns null when the geometry has neither an active color nor transparency, and
        /// SetMaterial is then not called. The color is used for both diffuse and line color. A
        /// transparency t becomes a grey transmission (t, t, t): 0.4 gives (0.4, 0.4, 0.4).
        /// </summary>
        public CSynMaterial processMaterial(Autodesk.Navisworks.Api.ModelItem item)
        {
            if (item == null) return null;

            CSynMaterial material = null;
            try
            {
                Autodesk.Navisworks.Api.ModelGeometry geom = item.Geometry;
                if (geom == null) return null;

                // temporary structures
                Autodesk.Navisworks.Api.Color clr = geom.ActiveColor;
                if (clr != null)
                {
                    double r = clr.R;
                    double g = clr.G;
                    double b = clr.B;
                    if (material == null) material = new CSynMaterial();
                    material.setDiffuse(new CSynColorRGB((float)r, (float)g, (float)b));
                    material.setLineColor(new CSynColorRGB((float)r, (float)g, (float)b));
                }
                double transparency = geom.ActiveTransparency;
                if (transparency > 0.0)
                {
                    if (material == null) material = new CSynMaterial();
                    material.setTransmission(new CSynColorRGB((float)transparency, (float)transparency, (float)transparency));
                }
            }
            catch (Exception e)
            {
                AddExceptionMessageToLog(e.ToString());
            }
            return material;
        }

        /// <summary>
        /// Reads geometry through the COM API. The item is converted to a COM path, and every
        /// fragment reachable from it is offered to processFragment, which keeps only those whose
        /// own path equals the item's.
        /// </summary>
        public bool processGeometry(Autodesk.Navisworks.Api.ModelItem item)
        {
            if (item == null) return false;

            bool geometryAdded = false;

            try
            {
                Autodesk.Navisworks.Api.Interop.ComApi.InwOaPath pathItem = Autodesk.Navisworks.Api.ComApi.ComApiBridge.ToInwOaPath(item);
                if (pathItem != null)
                {
                    foreach (Autodesk.Navisworks.Api.Interop.ComApi.InwOaFragment3 fragment in pathItem.Fragments())
                    {
                        geometryAdded |= processFragment(pathItem, fragment);
                    }
                }
            }
            catch (Exception e)
            {
                AddExceptionMessageToLog(e.ToString());
            }
            return geometryAdded;
        }

        /// <summary>
        /// Formats a COM path array as backslash-separated indices. For an array with lower bound 1
        /// holding 3, 0, 7, the loop runs i = 1..3 and returns "\3\0\7".
        /// </summary>
        public string comItemPathString(object arrayData)
        {
            System.Array arr = (System.Array)arrayData;
            string str = "";
            int lowerBound = arr.GetLowerBound(0);
            int upperBound = arr.GetLength(0);
            for (int i = lowerBound; i <= upperBound; ++i)
            {
                str += "\\" + Convert.ToString((int)arr.GetValue(i));
            }
            return str;
        }
        
        /// <summary>
        /// Converts one fragment into its own entity, using the fragment's local-to-world matrix
        /// and its primitives. Returns false without opening an entity when the fragment's path
        /// differs from the item's.
        /// </summary>
        public bool processFragment(Autodesk.Navisworks.Api.Interop.ComApi.InwOaPath item, Autodesk.Navisworks.Api.Interop.ComApi.InwOaFragment3 fragment)
        {
            if (item == null || fragment == null) return false;
            bool geometryAdded = false;

            // Ensure the passed fragment is from the item
            // NB: this compare method worked above in Navisworks 2010, 
            // from Navisworks 2011 need to iterate through the paths and compare values
            bool isMatchingFragment = true;            
            // An exception while comparing leaves isMatchingFragment true, so the fragment is
            // still converted.
            try
            {
                System.Array fragment_path = (System.Array)fragment.path.ArrayData;   
                System.Array item_path = (System.Array)item.ArrayData;

                // Paths match only when their length and bounds agree and every index then agrees
                // element by element.
                if (fragment_path.GetLength(0) == item_path.GetLength(0) &&
                    fragment_path.GetLowerBound(0) == item_path.GetLowerBound(0) &&
                    fragment_path.GetUpperBound(0) == item_path.GetUpperBound(0))
                {
                    for (int i = fragment_path.GetLowerBound(0); i <= fragment_path.GetLength(0); ++i)
                    {
                        int fragment_index = (int)fragment_path.GetValue(i);
                        int item_index = (int)item_path.GetValue(i);
                        if (fragment_index != item_index)
                        {
                            isMatchingFragment = false;
                            break;
                        }
                    }
                }
                else
                {
                    isMatchingFragment = false;
                }
            }
            catch (Exception e)
            {
                AddExceptionMessageToLog(e.ToString());
            }

            if (!isMatchingFragment) return false;

            OpenEntity();

            try
            {
                // temporary structures
                CSynPolygonSoup compactSoup = new CSynPolygonSoup();
                CSynPolyPolyline polyPolyline = new CSynPolyPolyline();
                // The processor receives primitives from GenerateSimplePrimitives below and
                // collects them into the soup and the polyline set, which are inserted after
                // generation finishes.
                CNavisworksGeometryProcessor geomProcessor = new CNavisworksGeometryProcessor(compactSoup, polyPolyline);

                // transformation
                double[] matrixArray = { 1.0, 0.0, 0.0, 0.0, 
                                            0.0, 1.0, 0.0, 0.0, 
                                            0.0, 0.0, 1.0, 0.0, 
                                            0.0, 0.0, 0.0, 1.0 };
                // If the matrix cannot be read, the identity above is used and the error is
                // logged.
                try
                {
                    Autodesk.Navisworks.Api.Interop.ComApi.InwLTransform3f3 xform = (Autodesk.Navisworks.Api.Interop.ComApi.InwLTransform3f3)fragment.GetLocalToWorldMatrix();
                    System.Array matrix = (System.Array)xform.Matrix;
                    System.Array.Copy(matrix, matrixArray, 16);
                }
                catch (Exception e)
                {
                    AddExceptionMessageToLog(e.ToString());
                }

                // The 16 values are passed in the order the COM matrix array gives them.
                SetTransform(new CSynTransform((float)matrixArray[0], (float)matrixArray[1], (float)matrixArray[2], (float)matrixArray[3],
                                                (float)matrixArray[4], (float)matrixArray[5], (float)matrixArray[6], (float)matrixArray[7],
                                                (float)matrixArray[8], (float)matrixArray[9], (float)matrixArray[10], (float)matrixArray[11],
                                                (float)matrixArray[12], (float)matrixArray[13], (float)matrixArray[14], (float)matrixArray[15]));

                Autodesk.Navisworks.Api.Interop.ComApi.nwEVertexProperty vertexProps = fragment.VertexProps;
                geomProcessor.ProcessWireframeGeometry = GetProcessWireframe();
                geomProcessor.VertexPropertiesToProcess = vertexProps;
                // Only the vertex properties the fragment reports are requested, and the processor
                // is told the same set so it reads matching data.
                fragment.GenerateSimplePrimitives(vertexProps, geomProcessor);

                // inserting geometry into entity
                geometryAdded = InsertPolygonSoup(compactSoup);
                // Either insertion counts as added geometry, so an entity with only lines still
                // reports success.
                geometryAdded |= InsertPolyPolyline(polyPolyline);
            }
            catch (Exception e)
            {
                AddExceptionMessageToLog(e.ToString());
            }

            // Closed outside the try, so the entity opened above is closed even when conversion
            // throws.
            CloseEntity();

            return geometryAdded;
        }

        //----------------------- METADATA -----------------------

        public void processProperties(Autodesk.Navisworks.Api.Model model, Autodesk.Navisworks.Api.ModelItem item)
        {
            // When metadata processing is enabled, adds every property of the item as a user field
            // on the current entity. processItem calls this before CloseEntity, so that entity is
            // the item's own. Field names take the form "category display name.property display
            // name".
            if (item == null) return;

            // no need to process if the user hasn't asked for it
            if (!GetProcessMetaData()) return;

            try
            {
                Autodesk.Navisworks.Api.PropertyCategoryCollection categoryCollection = item.PropertyCategories;
                foreach (Autodesk.Navisworks.Api.PropertyCategory category in categoryCollection)
                {
                    string categoryName = category.Name;
                    string categoryDisplayName = category.DisplayName;

                    // creating subgroups in property browser for elevator and materials (get cleaner data in the end)
                    if (categoryName == "LcOaExMaterial" || categoryName == "LcOaProteinMaterialAttribute")
                        continue;

                    // Lengths, areas and volumes are converted using the owning model's units, not
                    // the document's.
                    foreach (Autodesk.Navisworks.Api.DataProperty property in category.Properties)
                    {
                        processProperty(property, categoryDisplayName, model.Units);
                    }
                }
            }
            catch (Exception e)
            {
                AddExceptionMessageToLog(e.ToString());
            }
        }

        /// <summary>
        /// Adds one property as a typed user field. Properties with an empty display name are
        /// skipped, and a value type that matches no branch adds nothing.
        /// </summary>
        public void processProperty(Autodesk.Navisworks.Api.DataProperty property, string categoryName, Autodesk.Navisworks.Api.Units units)
        {
            string propertyDisplayName = property.DisplayName;
            Autodesk.Navisworks.Api.VariantData propertyValue = property.Value;

            if (propertyDisplayName.Length <= 0) return;

            // generating full prop name
            string fullPropertyName = propertyDisplayName;
            if (categoryName.Length > 0)
            {
                bool skipCategoryName = false;
                // GUID and ID properties from a category whose name contains "dwf", in any case,
                // keep the bare name. For example, "Id" in "DWF Data" stays "Id", while "GUID" in
                // "Item" becomes "Item.GUID".
                if (string.Equals(propertyDisplayName, "guid", StringComparison.OrdinalIgnoreCase) ||
                    string.Equals(propertyDisplayName, "id", StringComparison.OrdinalIgnoreCase))
                {
                    skipCategoryName = categoryName.ToLower().Contains("dwf");
                }

                if (!skipCategoryName)
                {
                    fullPropertyName = categoryName + "." + propertyDisplayName;
                }
                else
                {
                    fullPropertyName = propertyDisplayName;
                }
            }

            // The order of the checks decides the field type; for example, a value that is a
            // display string is stored as text before the numeric branches are reached.
            if (propertyValue.IsBoolean)
            {
                bool val = propertyValue.ToBoolean();
                CSynID userFieldId = AddEntityUserField(CSynUserFieldType.USER_FIELD_TYPE_BOOL, new CSynString(fullPropertyName), new CSynString(""));
                AddEntityUserFieldBoolValue(userFieldId, val);
            }
            else if (propertyValue.IsDateTime)
            {
                // Dates are stored as text, using DateTime.ToString with the current culture.
                DateTime val = propertyValue.ToDateTime();
                CSynID userFieldId = AddEntityUserField(CSynUserFieldType.USER_FIELD_TYPE_STRING, new CSynString(fullPropertyName), new CSynString(""));
                AddEntityUserFieldStringValue(userFieldId, new CSynString(val.ToString()));
            }
            else if (propertyValue.IsDisplayString)
            {
                string val = propertyValue.ToDisplayString();
                CSynID userFieldId = AddEntityUserField(CSynUserFieldType.USER_FIELD_TYPE_STRING, new CSynString(fullPropertyName), new CSynString(""));
                AddEntityUserFieldStringValue(userFieldId, new CSynString(val));
            }
            else if (propertyValue.IsAnyDouble)
            {
                // Every double kind becomes a numeric field stored as float. Angles are stored
                // unconverted, while lengths, areas and volumes are scaled to meters: a 12 ft
                // length in a model in feet becomes 3.6576.
                double val = 0.0;
                if (propertyValue.IsDouble)
                {
                    val = propertyValue.ToDouble();
                }
                else if (propertyValue.IsDoubleAngle)
                {
                    val = propertyValue.ToDoubleAngle();
                }
                else if (propertyValue.IsDoubleArea)
                {
                    val = areaToMeters(propertyValue.ToDoubleArea(), units);
                }
                else if (propertyValue.IsDoubleLength)
                {
                    val = lengthToMeters(propertyValue.ToDoubleLength(), units);
                }
                else if (propertyValue.IsDoubleVolume)
                {
                    val = volumeToMeters(propertyValue.ToDoubleVolume(), units);
                }
                else
                {
                    val = propertyValue.ToAnyDouble();
                }
                CSynID userFieldId = AddEntityUserField(CSynUserFieldType.USER_FIELD_TYPE_NUMERIC, new CSynString(fullPropertyName), new CSynString(""));
                AddEntityUserFieldFloatValue(userFieldId, (float)val);
            }
            else if (propertyValue.IsIdentifierString)
            {
                string val = propertyValue.ToIdentifierString();
                CSynID userFieldId = AddEntityUserField(CSynUserFieldType.USER_FIELD_TYPE_STRING, new CSynString(fullPropertyName), new CSynString(""));
                AddEntityUserFieldStringValue(userFieldId, new CSynString(val));
            }
            else if (propertyValue.IsInt32)
            {
                int val = propertyValue.ToInt32();
                CSynID userFieldId = AddEntityUserField(CSynUserFieldType.USER_FIELD_TYPE_INTEGER, new CSynString(fullPropertyName), new CSynString(""));
                AddEntityUserFieldIntegerValue(userFieldId, val);
            }
            else if (propertyValue.IsNamedConstant)
            {
                Autodesk.Navisworks.Api.NamedConstant val = propertyValue.ToNamedConstant();
                CSynID userFieldId = AddEntityUserField(CSynUserFieldType.USER_FIELD_TYPE_STRING, new CSynString(fullPropertyName), new CSynString(""));
                AddEntityUserFieldStringValue(userFieldId, new CSynString(val.ToString()));
            }
            else if (propertyValue.IsPoint2D)
            {
                // Points are stored as the text of their VariantData.ToString.
                string val = propertyValue.ToString();
                CSynID userFieldId = AddEntityUserField(CSynUserFieldType.USER_FIELD_TYPE_STRING, new CSynString(fullPropertyName), new CSynString(""));
                AddEntityUserFieldStringValue(userFieldId, new CSynString(val));
            }
            else if (propertyValue.IsPoint3D)
            {
                string val = propertyValue.ToString();
                CSynID userFieldId = AddEntityUserField(CSynUserFieldType.USER_FIELD_TYPE_STRING, new CSynString(fullPropertyName), new CSynString(""));
                AddEntityUserFieldStringValue(userFieldId, new CSynString(val));
            }
        }
        
        //----------------------- UNITS -----------------------

        public double toMeters(Autodesk.Navisworks.Api.Units units)
        {
            // Returns the length of one unit in meters; a unit not listed keeps the factor 1. The
            // factor is computed as a float and then widened, so it carries float precision, as
            // with 0.3048f.
            float scale_to_meters = 1.0f;
            switch (units)
            {
                case Autodesk.Navisworks.Api.Units.Meters:
                    scale_to_meters = 1;
                    break;
                case Autodesk.Navisworks.Api.Units.Centimeters:
                    scale_to_meters = 0.01f;
                    break;
                case Autodesk.Navisworks.Api.Units.Millimeters:
                    scale_to_meters = 0.001f;
                    break;
                case Autodesk.Navisworks.Api.Units.Feet:
                    scale_to_meters = 0.3048f;
                    break;
                case Autodesk.Navisworks.Api.Units.Inches:
                    scale_to_meters = 0.0254f;
                    break;
                case Autodesk.Navisworks.Api.Units.Yards:
                    scale_to_meters = 0.9144f;
                    break;
                case Autodesk.Navisworks.Api.Units.Kilometers:
                    scale_to_meters = 1000.0f;
                    break;
                case Autodesk.Navisworks.Api.Units.Miles:
                    scale_to_meters = 1609.344f;
                    break;
                case Autodesk.Navisworks.Api.Units.Micrometers:
                    scale_to_meters = 1e-6f;
                    break;
                case Autodesk.Navisworks.Api.Units.Mils:
                    scale_to_meters = 25.4e-6f;
                    break;
                case Autodesk.Navisworks.Api.Units.Microinches:
                    scale_to_meters = 2.54e-8f;
                    break;
            }
            return scale_to_meters;
        }
        
        /// <summary>
        /// A uniform scale matrix with the toMeters factor on the diagonal and no translation.
        /// </summary>
        public CSynTransform buildTransformToMeters(Autodesk.Navisworks.Api.Units units)
        {
            float scale_to_meters = (float)toMeters(units);
            return new CSynTransform(scale_to_meters, 0.0f, 0.0f, 0.0f, 
                                        0.0f, scale_to_meters, 0.0f, 0.0f, 
                                        0.0f, 0.0f, scale_to_meters, 0.0f, 
                                        0.0f, 0.0f, 0.0f, 1.0f);
        }

        public double lengthToMeters(double value, Autodesk.Navisworks.Api.Units units)
        {
            double scale_to_meters = toMeters(units);
            return value * scale_to_meters;
        }

        /// <summary>
        /// Equals the scale squared times the magnitude of the value: 10 square feet becomes
        /// (0.3048 × sqrt(10)) squared, about 0.929 m².
        /// </summary>
        public double areaToMeters(double value, Autodesk.Navisworks.Api.Units units)
        {
            double scale_to_meters = toMeters(units);
            value = scale_to_meters * Math.Sqrt(Math.Abs(value));
            return value * value;
        }

        /// <summary>
        /// Equals the scale cubed times the value: 1 cubic foot becomes about 0.0283 m³.
        /// </summary>
        public double volumeToMeters(double value, Autodesk.Navisworks.Api.Units units)
        {
            double scale_to_meters = toMeters(units);
            value = scale_to_meters * Math.Pow(value, 1.0/3.0);
            return value * value * value;
        }

        /// <summary>
        /// Converts to whole seconds since the reference DateTime built below. Fractions of a
        /// second are truncated by the cast, and earlier times become negative. One day after the
        /// reference gives 86400.
        /// </summary>
        public CSynProjectTime getSynTime(DateTime dateTime)
        {
            long seconds = (long)dateTime.Subtract(new DateTime(1970,1,1)).TotalSeconds;
            return new CSynProjectTime(seconds);
        }

        #region Processing resources

        /// <summary>
        /// Walks every model from its root item; only items still in m_assignedItems after geometry
        /// processing become resources. Returns true when any root produced a resource.
        /// </summary>
        public bool processResources(Autodesk.Navisworks.Api.Document document)
        {
            if (document == null) return false;

            bool geometryAdded = false;

            try
            {
                foreach (Autodesk.Navisworks.Api.Model model in document.Models)
                {
                    geometryAdded |= processResources(document, model.RootItem);
                }
            }
            catch (Exception e)
            {
                AddExceptionMessageToLog(e.ToString());
            }

            return geometryAdded;
        }
        
        /// <summary>
        /// Returns true when a resource was opened for this item. An item not in m_assignedItems
        /// stops the walk, so only chains of assigned items leading down from the root are
        /// followed. Because processAssignments also marked the ancestors, assigned items are
        /// reached through their parents unless processItem removed one of those parents. Each
        /// resource is opened before its children and closed after them.
        /// </summary>
        public bool processResources(Autodesk.Navisworks.Api.Document document, Autodesk.Navisworks.Api.ModelItem item)
        {
            try
            {
                if (!needToCreateResourceForThisItem(item))
                {
                    return false;
                }

                CSynResource syn_resource = new CSynResource();
                syn_resource.setType(CSynResourceType.RESOURCE_TYPE_VIRTUAL_RESOURCE);
                syn_resource.setName(new CSynString(getResourceName(item)));

                OpenResource(syn_resource, new CSynString(getResourceUID(item)));
                bool geometryAdded = false;
                try
                {
                    // The filter is created once per run, on the first resource. If creation
                    // returns an invalid ID, this resource is added to no filter and creation is
                    // tried again for the next resource.
                    if(!m_assignedResourcesFilterID.isValid())
                    {
                        m_assignedResourcesFilterID = create3DFilterForUnassignedResource(document);
                    }
                    if (m_assignedResourcesFilterID.isValid())
                    {
                        AddResourceTo3DFilter(m_assignedResourcesFilterID, false);
                    }

                    geometryAdded = false;
                    // A child that creates a resource makes the flag true, so here the flag means
                    // "has a child resource", not geometry.
                    foreach (Autodesk.Navisworks.Api.ModelItem child in item.Children)
                    {
                        geometryAdded |= processResources(document, child);
                    }

                    // Only resources with no child resource are mapped to model items and linked
                    // to 3D entities. Parent resources stay as grouping only, and
                    // collectGarsatoResources stops at the first mapped level.
                    if (!geometryAdded)
                    {
                        // CurrentResource must be read before CloseResource below.
                        m_itemToGarsatoResourceMap[item] = CurrentResource();

                        CSynID entityID;
                        // Links the resource to the entity that processItem recorded for the same
                        // item, if there is one.
                        if (m_itemToGarsatoEntityMap.TryGetValue(item, out entityID))
                        {
                            AddResource3DRepresentation(entityID);
                        }
                    }
                }
                catch (Exception e)
                {
                    AddExceptionMessageToLog(e.ToString());
                }
                // Closed after the inner try, so every OpenResource above is paired even when
                // processing the children fails.
                CloseResource();

            }
            catch (Exception e)
            {
                AddExceptionMessageToLog(e.ToString());
                return false;
            }
            return true;
        }

        /// <summary>
        /// Any exception gives false, so the item and its subtree get no resource.
        /// </summary>
        public bool needToCreateResourceForThisItem(Autodesk.Navisworks.Api.ModelItem item)
        {
            try
            {
                if (m_assignedItems.Contains(item))
                {
                    return true;
                }
            }
            catch (Exception)
            {
            }
            return false;
        }

        /// <summary>
        /// Falls back to "New Resource" when getItemName yields an empty string, which includes the
        /// time while exposed-entity generation is stopped.
        /// </summary>
        public string getResourceName(Autodesk.Navisworks.Api.ModelItem item)
        {
            string name = getItemName(item);
            if (name.Length > 0)
                return name;
            return "New Resource";
        }

        /// <summary>
        /// The item's stored Garsato UID plus "_resource" keeps the resource UID different from the
        /// entity UID while staying the same across imports. Without a stored UID a new random GUID
        /// is used, so such a resource gets a different UID on each import.
        /// </summary>
        public string getResourceUID(Autodesk.Navisworks.Api.ModelItem item)
        {
            string uid = getItemUID(item, false);
            if (uid.Length > 0)
            {
                return (uid + "_resource");
            }
            else
            {
                return Guid.NewGuid().ToString();
            }
        }

        /// <summary>
        /// Builds the positive "Assigned to tasks" 3D filter over resources and styles its filtered
        /// and unfiltered entities after the TimeLiner default simulation status. Returns an
        /// invalid CSynID for an unhandled appearance mode or on error. When the document has no
        /// TimeLiner, the filter is still added, with no style settings.
        /// </summary>
        public CSynID create3DFilterForUnassignedResource(Autodesk.Navisworks.Api.Document document)
        {
            try
            {
                // we need mark all resources except the ones filtered out as used on this filter
                CSynResourcesSubFilter resourceFilter = new CSynResourcesSubFilter();
                resourceFilter.setInUse(true);
                resourceFilter.setPolarity(CSynFilterPolarity.FILTER_POLARITY_POSITIVE);

                CSyn3DFilter filter = new CSyn3DFilter();
                filter.setName(new CSynString("Assigned to tasks"));
                filter.setPolarity(CSynFilterPolarity.FILTER_POLARITY_POSITIVE);
                filter.setResourcesFilter(resourceFilter);

                Autodesk.Navisworks.Api.Timeliner.DocumentTimeliner timeliner = document.GetTimeliner();
                if (timeliner != null)
                {
                    Autodesk.Navisworks.Api.Timeliner.SimulationStatus defaultSimulationStatus = timeliner.Settings.DefaultSimulationStatus;
                    switch (defaultSimulationStatus.AppearanceMode)
                    {
                        // Filtered entities keep their original look and unfiltered ones are
                        // hidden.
                        case Autodesk.Navisworks.Api.Timeliner.SimulationAppearanceMode.NotSet:
                        case Autodesk.Navisworks.Api.Timeliner.SimulationAppearanceMode.Hide:
                            filter.setFilteredVisible(true);                // garsato don't support "hide as unfiltered style"
                            filter.setFilteredUseOriginalColor(true);
                            filter.setFilteredUseOriginalTransparency(true);
                            filter.setUnFilteredVisible(false);
                            break;
                        case Autodesk.Navisworks.Api.Timeliner.SimulationAppearanceMode.Original:
                            filter.setFilteredVisible(true);
                            filter.setFilteredUseOriginalColor(true);
                            filter.setFilteredUseOriginalTransparency(true);
                            filter.setUnFilteredVisible(true);
                            filter.setUnFilteredUseOriginalColor(true);
                            filter.setUnFilteredUseOriginalTransparency(true);
                            break;
                        case Autodesk.Navisworks.Api.Timeliner.SimulationAppearanceMode.Override:
                            { 
                                filter.setFilteredVisible(true);
                                filter.setFilteredUseOriginalColor(true);
                                filter.setFilteredUseOriginalTransparency(true);
                                // Unfiltered entities stay visible with their original color
                                // unless a simulation appearance with the status's name is found.
                                // They then take its color and, when the scaled transparency is
                                // above 0, its transparency, so 0.5 becomes 50.
                                filter.setUnFilteredVisible(true);

                                Autodesk.Navisworks.Api.Timeliner.SimulationAppearance simulation_appearance = timeliner.SimulationAppearanceFindByDisplayName(defaultSimulationStatus.SimulationAppearanceName);
                                if (simulation_appearance != null)
                                {
                                    Autodesk.Navisworks.Api.Color appearanceColor = simulation_appearance.Color;
                                    int colorTransparency = (int)(simulation_appearance.Transparency * 100.0);
                                    filter.setUnFilteredUseOriginalColor(false);
                                    filter.setUnFilteredColor(new CSynColorRGB((float)appearanceColor.R, (float)appearanceColor.G, (float)appearanceColor.B));
                                    if (colorTransparency > 0)
                                    {
                                        filter.setUnFilteredUseOriginalTransparency(false);
                                        filter.setUnFilteredTransparency(colorTransparency);
                                    }
                                }
                                break;
                            }
                        default:
                            return new CSynID();
                    }
                }

                // The filter is added only after styling, so the base receives the finished
                // filter.
                CSynID filterID = Add3DFilter(filter, new CSynString(""));

                return filterID;
            }
            catch (Exception e)
            {
                AddExceptionMessageToLog(e.ToString());
                return (new CSynID());
            }
        }

        #endregion

        #region Processing Tasks

        /// <summary>
        /// Converts each top-level TimeLiner task tree; returns true when at least one top-level
        /// task was opened.
        /// </summary>
        public bool processTasks(Autodesk.Navisworks.Api.Document document)
        {
            if (document == null) return false;

            bool createdTasks = false;

            try
            {
                Autodesk.Navisworks.Api.Timeliner.DocumentTimeliner timeliner = document.GetTimeliner();
                if (timeliner == null) return false;

                foreach (Autodesk.Navisworks.Api.Timeliner.TimelinerTask taskItem in timeliner.Tasks)
                {
                    createdTasks |= processTask(document, timeliner, taskItem);
                }
            }
            catch (Exception e)
            {
                AddExceptionMessageToLog(e.ToString());
            }

            return createdTasks;
        }

        /// <summary>
        /// Opens the task, recurses into its TimelinerTask children so they nest under it, then
        /// closes it. Child results are not combined; the return value only says whether this task
        /// itself was created. If createTask fails, the method returns false and the whole subtree
        /// is skipped.
        /// </summary>
        public bool processTask(Autodesk.Navisworks.Api.Document document, Autodesk.Navisworks.Api.Timeliner.DocumentTimeliner timeliner, Autodesk.Navisworks.Api.Timeliner.TimelinerTask task)
        {
            if (task == null) return false;

            bool tasksCreated = false;

            try
            {
                CSynTask created_task = createTask(document, timeliner, task);
                if (created_task == null) return false;

                OpenTask(created_task, new CSynString(getTaskUID(task)));
                tasksCreated = true;

                try
                {
                    if (task.IsGroup)
                    {
                        foreach (Autodesk.Navisworks.Api.SavedItem child_task in task.Children)
                        {
                            if (child_task is Autodesk.Navisworks.Api.Timeliner.TimelinerTask)
                            {
                                processTask(document, timeliner, child_task as Autodesk.Navisworks.Api.Timeliner.TimelinerTask);
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    AddExceptionMessageToLog(e.ToString());
                }

                // Closed outside the child try, so open and close stay paired when a child fails.
                CloseTask();
            }
            catch (Exception e)
            {
                AddExceptionMessageToLog(e.ToString());
            }


            return tasksCreated;
        }

        /// <summary>
        /// Reuses the task's GarsatonizationId when it is set; otherwise it returns a random GUID,
        /// which differs on every import.
        /// </summary>
        public string getTaskUID(Autodesk.Navisworks.Api.Timeliner.TimelinerTask task)
        {
            if (task.GarsatonizationId.Length > 0)
            {
                return task.GarsatonizationId;
            }
            return Guid.NewGuid().ToString();
        }

        /// <summary>
        /// Builds one CSynTask from a TimeLiner task: name, schedule, type, progress, costs and
        /// assigned resources. Returns null only when the task is null or something throws, and a
        /// partly built task is then discarded.
        /// </summary>
        public CSynTask createTask(Autodesk.Navisworks.Api.Document document, Autodesk.Navisworks.Api.Timeliner.DocumentTimeliner timeliner, Autodesk.Navisworks.Api.Timeliner.TimelinerTask task)
        {
            if (task == null) return null;
            
            try
            {
                // The use profile is resolved before anything else. If that fails, the task is
                // still built but gets no assigned resources.
                Autodesk.Navisworks.Api.Timeliner.SimulationTaskType simulationType = timeliner.SimulationTaskTypeFindByDisplayName(task.SimulationTaskTypeName);
                CSynID useProfileID;
                bool useProfileSuccess      = processSimulationType(timeliner, simulationType, out useProfileID);
                string name                 = task.DisplayName;
                DateTime? plannedStartDate  = task.PlannedStartDate;
                DateTime? plannedEndDate    = task.PlannedEndDate;
                DateTime? actualStartDate   = task.ActualStartDate;
                DateTime? actualEndDate     = task.ActualEndDate;
                double? progressPercent     = task.ProgressPercent;
                double? equipmentCost       = task.EquipmentCost;
                double? laborCost           = task.LaborCost;
                double? materialCost        = task.MaterialCost;
                double? subcontractorCost   = task.SubcontractorCost;
                // Here a task counts as a group when it has children.
                bool isGroupTask            = task.Children.Count > 0;

                // creating task
                CSynTask garsato_task = new CSynTask();
                // These defaults apply when the TimeLiner task lacks data: a construct task named
                // "New Task", starting now, with the duration built here.
                garsato_task.setType(CSynTaskType.TASK_TYPE_CONSTRUCT);
                garsato_task.setName(new CSynString("New Task"));
                DateTime now = DateTime.Now;
                garsato_task.setPlannedStartTime(getSynTime(now));
                garsato_task.setDuration(new CSynProjectDuration(0, 1));

                if (name.Length > 0)
                {
                    garsato_task.setName(new CSynString(name));
                }

                // processing times
                bool hasPlannedTime = plannedStartDate != null && plannedEndDate != null;
                bool hasActualTime = actualStartDate != null && actualEndDate != null;
                CSynProjectTime synPlannedStart = null;
                CSynProjectDuration synPlannedDuration = null;
                CSynProjectTime synActualStart = null;
                CSynProjectTime synActualEnd = null;
                // Planned times are used only when both start and end are set; the duration is end
                // minus start, taken as project times.
                if (hasPlannedTime)
                {
                    DateTime plannedStart   = plannedStartDate.Value;
                    DateTime plannedEnd     = plannedEndDate.Value;
                    synPlannedStart = getSynTime(plannedStart);
                    CSynProjectTime synPlannedEnd = getSynTime(plannedEnd);
                    synPlannedDuration = synPlannedEnd.sub(synPlannedStart);
                }
                if (hasActualTime)
                {
                    DateTime actualStart    = actualStartDate.Value;
                    DateTime actualEnd      = actualEndDate.Value;
                    synActualStart = getSynTime(actualStart);
                    synActualEnd = getSynTime(actualEnd);
                    // Without a planned pair, the actual start and end also stand in for the
                    // planned schedule.
                    if (!hasPlannedTime)
                    {
                        synPlannedStart = getSynTime(actualStart);
                        synPlannedDuration = synActualEnd.sub(synPlannedStart);
                    }
                }
                bool haveSynPlannedTimePair = synPlannedStart != null && synPlannedDuration != null;
                bool haveSynActualTimePair = synActualStart != null && synActualEnd != null;

                // open tasks can have only planned time
                if (haveSynPlannedTimePair)
                {
                    garsato_task.setPlannedStartTime(synPlannedStart);
                    garsato_task.setDuration(synPlannedDuration);
                }

                // distinguishing task types (no ID needed)
                if (haveSynPlannedTimePair && !isGroupTask)
                {
                    // A leaf task whose planned duration equals zero becomes a hold point and gets
                    // no actual times. Otherwise, when both actual dates are set, it gets an
                    // actual start and finish and a manual progress override.
                    CSynProjectDuration zero_duration = new CSynProjectDuration(0, 0);
                    
                    if (synPlannedDuration.eq(zero_duration))
                    {
                        garsato_task.setType(CSynTaskType.TASK_TYPE_HOLD_POINT);
                    }
                    else if (haveSynActualTimePair)
                    {
                        garsato_task.setActualStartTime(synActualStart);
                        garsato_task.setActualFinishTime(synActualEnd);
                        garsato_task.setProgressType(CSynProgressType.PROGRESS_OVERRIDE);
                        if (progressPercent != null)
                        {
                            double val = progressPercent.Value;
                            // Clamped to 0..100, so 120 becomes 100 and -5 becomes 0. If no
                            // percent is set, progress is overridden with no manual value.
                            if (val < 0.0) val = 0.0;
                            if (val > 100.0) val = 100.0;
                            garsato_task.setManualPercentComplete(val);
                        }
                    }
                }

                // setting costs (currency is unknown)
                if (!isGroupTask)
                {
                    // Each cost kind becomes a separate amount entry only when it is set and above
                    // zero, and only on leaf tasks.
                    if (equipmentCost != null && equipmentCost > 0)
                    {
                        CSynCost cost = new CSynCost();
                        cost.setDescription(new CSynString("equipment"));
                        cost.setType(CSynCostType.COST_AMOUNT);
                        cost.setAmount(equipmentCost.Value);
                        garsato_task.addCost(cost);
                    }
                    if (laborCost != null && laborCost > 0)
                    {
                        CSynCost cost = new CSynCost();
                        cost.setDescription(new CSynString("labor"));
                        cost.setType(CSynCostType.COST_AMOUNT);
                        cost.setAmount(laborCost.Value);
                        garsato_task.addCost(cost);
                    }
                    if (materialCost != null && materialCost > 0)
                    {
                        CSynCost cost = new CSynCost();
                        cost.setDescription(new CSynString("material"));
                        cost.setType(CSynCostType.COST_AMOUNT);
                        cost.setAmount(materialCost.Value);
                        garsato_task.addCost(cost);
                    }
                    if (subcontractorCost != null && subcontractorCost > 0)
                    {
                        CSynCost cost = new CSynCost();
                        cost.setDescription(new CSynString("subcontractor"));
                        cost.setType(CSynCostType.COST_AMOUNT);
                        cost.setAmount(subcontractorCost.Value);
                        garsato_task.addCost(cost);
                    }
                }

                // assigned resources
                HashSet<Autodesk.Navisworks.Api.ModelItem> task_items = new HashSet<Autodesk.Navisworks.Api.ModelItem>();
                // Resources are found from the task's own selection, read again here from the same
                // three sources, not from the items gathered during processAssignments.
                getAllTaskItems(document, task, ref task_items);
                if (task_items.Count > 0)
                {
                    if (useProfileSuccess)
                    {
                        // sorting by module IDs to avoid unnecessary conflicts
                        SortedSet<CSynID> resourceIDArray = new SortedSet<CSynID>(Comparer<CSynID>.Create((a, b) => { return a.compare(b); }));
                        // Each selected item contributes its nearest mapped resources: itself if
                        // mapped, otherwise the first mapped items down each branch below it. The
                        // SortedSet orders IDs by compare and drops entries that compare equal, so
                        // two items that resolve to one resource assign it only once.
                        foreach (Autodesk.Navisworks.Api.ModelItem item in task_items)
                        {
                            collectGarsatoResources(item, resourceIDArray);
                        }
                    
                        foreach (CSynID resourceID in resourceIDArray)
                        {
                            CSynAssignedResource assignedResource = new CSynAssignedResource();
                            assignedResource.setResourceID(resourceID);
                            // All resources of a task share the use profile of the task's
                            // simulation type.
                            assignedResource.setUseProfileID(useProfileID);
                            garsato_task.addAssignedResource(assignedResource);
                        }
                    }
                }

                return garsato_task;
            }
            catch (Exception e)
            {
                AddExceptionMessageToLog(e.ToString());
            }

            return null;
        }

        /// <summary>
        /// Stops at the first mapped item on each path, so a mapped parent hides any mapped
        /// children. Items with nothing mapped beneath them contribute nothing.
        /// </summary>
        private void collectGarsatoResources(Autodesk.Navisworks.Api.ModelItem item, SortedSet<CSynID> resourceIDArray)
        {
            CSynID resourceID;
            if (m_itemToGarsatoResourceMap.TryGetValue(item, out resourceID))
            {
                resourceIDArray.Add(resourceID);
                return;
            }
            foreach (Autodesk.Navisworks.Api.ModelItem child in item.Children)
            {
                collectGarsatoResources(child, resourceIDArray);
            }
        }

        #endregion
    }
}
