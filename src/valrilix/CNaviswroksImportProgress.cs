////////////////////////////////////////////////////////////////////////////////////////////////////
// file:	CNaviswroksImportProgress.cs
//
// summary:	Implements the import progress class
////////////////////////////////////////////////////////////////////////////////////////////////////

namespace valrilix
{
    /// <summary>
    /// Shows the export's progress through the host's progress display, one step per operation.
    /// </summary>
    public class CNaviswroksImportProgress
    {
        /// <summary>
        /// The export's operations, in the order CNavisworksImport runs them.
        /// </summary>
        public enum CNavisWorksImportOperation
        {
            IMPORT_OPERATION_PROCESS_SELECTION_SETS,
            IMPORT_OPERATION_PREPROCESS_RESOURCE_ASSIGNEDMENTS,
            IMPORT_OPERATION_PREPROCESS_GEOMETRY,
            IMPORT_OPERATION_CONVERT_GEOMETRY,
            IMPORT_OPERATION_PROCESS_RESOURCES,
            IMPORT_OPERATION_PROCESS_TASKS,
            IMPORT_OPERATION_WRITE_SP
        }

        private static readonly string[] s_operationNames =
        {
            "Converting selection sets",
            "Collecting task assignments",
            "Counting items",
            "Converting geometry",
            "Converting resources",
            "Converting tasks",
            "Writing project file"
        };

        private Autodesk.Navisworks.Api.Progress m_progress;

        /// <summary>
        /// Starts the host's progress display for the operation.
        /// </summary>
        public void BeginOperation(CNavisWorksImportOperation operation)
        {
            m_progress = Autodesk.Navisworks.Api.Application.BeginProgress(s_operationNames[(int)operation]);
        }

        /// <summary>
        /// Ends the host's progress display of the current operation.
        /// </summary>
        public void EndOperation()
        {
            if (m_progress == null) return;
            Autodesk.Navisworks.Api.Application.EndProgress();
            m_progress = null;
        }

        /// <summary>
        /// Shows the fraction (0 to 1) of the current operation that is done.
        /// </summary>
        public void SetProgressValue(double value)
        {
            if (m_progress != null)
            {
                m_progress.Update(value);
            }
        }
    }
}
