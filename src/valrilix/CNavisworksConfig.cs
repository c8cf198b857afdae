////////////////////////////////////////////////////////////////////////////////////////////////////
// file:	CNavisworksConfig.cs
//
// summary:	Implements the navisworks configuration class
////////////////////////////////////////////////////////////////////////////////////////////////////

namespace valrilix
{
    /// <summary>
    /// Static settings facade: each property reads or writes one named value through
    /// CSyn3DImporterInterface. Each accessor calls init first, so the settings group is registered
    /// before the first get or set, whichever property is touched first.
    /// </summary>
    class CNavisworksConfig
    {
        /// <summary>
        /// Set only after InitConfig returns, so if that call throws, the flag stays false and the
        /// next property access tries again.
        /// </summary>
        private static bool s_initialized;
        
        /// <summary> Gets or sets a filter for the property. </summary>
        ///
        /// <returns> A filter for the property. </returns>
        public static CNavisworksPropertyFilter PropertyFilter {get; set;}

        /// <summary>
        /// Registers the settings group with the importer once; later calls return at the guard, so
        /// calling it from every accessor costs one flag check.
        /// </summary>
        private static void init()
        {
            if (s_initialized == true)
            {
                return;
            }

            CSynString settingGroup = new CSynString("SOFTWARE\\Synchro\\Navisworks");
            CSyn3DImporterInterface.InitConfig(settingGroup);
            // Placed after InitConfig so that a throwing InitConfig leaves the class uninitialized
            // rather than marked as ready.
            s_initialized = true;
        }



        #region General settings


        /// <summary>
        /// Getter and setter share one key string; the second argument of GetBoolConfig, false
        /// here, is the value passed as the default.
        /// </summary>
        public static bool ExportHidden3DObjects
        {
            get
            {
                init();
                CSynString name = new CSynString("NavisworksExportHidden3DObjects");
                return CSyn3DImporterInterface.GetBoolConfig(name, false);
            }
            set
            {
                init();
                CSynString name = new CSynString("NavisworksExportHidden3DObjects");
                CSyn3DImporterInterface.SetBoolConfig(name, value);
            }
        }

        public static bool ExportWireframeObjects
        {
            get
            {
                init();
                // The key says Wireframe3DObjects while the property says WireframeObjects; the
                // setting is identified by this string, so renaming the property leaves it
                // untouched, but editing the string points getter and setter at a different
                // setting.
                CSynString name = new CSynString("NavisworksExportWireframe3DObjects");
                return CSyn3DImporterInterface.GetBoolConfig(name, false);
            }
            set
            {
                init();
                CSynString name = new CSynString("NavisworksExportWireframe3DObjects");
                CSyn3DImporterInterface.SetBoolConfig(name, value);
            }
        }

        public static bool ExportProperties
        {
            get
            {
                init();
                CSynString name = new CSynString("NavisworksExportProperties");
                // Passes true as the default, one of two switches here that do so; the other is
                // BreakLastGroup3DObject.
                return CSyn3DImporterInterface.GetBoolConfig(name, true);
            }
            set
            {
                init();
                CSynString name = new CSynString("NavisworksExportProperties");
                CSyn3DImporterInterface.SetBoolConfig(name, value);
            }
        }

        public static bool Export3DSets
        {
            get
            {
                init();
                // The key repeats Export; keep it exactly as written in both accessors, since
                // getter and setter must use the same string.
                CSynString name = new CSynString("NavisworksExportExport3DSets");
                return CSyn3DImporterInterface.GetBoolConfig(name, false);
            }
            set
            {
                init();
                CSynString name = new CSynString("NavisworksExportExport3DSets");
                CSyn3DImporterInterface.SetBoolConfig(name, value);
            }
        }

        public static bool ExportTasks
        {
            get
            {
                init();
                CSynString name = new CSynString("NavisworksExportTasks");
                return CSyn3DImporterInterface.GetBoolConfig(name, false);
            }
            set
            {
                init();
                CSynString name = new CSynString("NavisworksExportTasks");
                CSyn3DImporterInterface.SetBoolConfig(name, value);
            }
        }

        public static bool BuildResources
        {
            get
            {
                init();
                CSynString name = new CSynString("NavisworksBuildResources");
                return CSyn3DImporterInterface.GetBoolConfig(name, false);
            }
            set
            {
                init();
                CSynString name = new CSynString("NavisworksBuildResources");
                CSyn3DImporterInterface.SetBoolConfig(name, value);
            }
        }

        public static bool BreakLastGroup3DObject
        {
            get
            {
                init();
                CSynString name = new CSynString("NavisworksBreakLastGroup3DObject");
                return CSyn3DImporterInterface.GetBoolConfig(name, true);
            }
            set
            {
                init();
                CSynString name = new CSynString("NavisworksBreakLastGroup3DObject");
                CSyn3DImporterInterface.SetBoolConfig(name, value);
            }
        }

        public static bool OptimizeForSynchronization
        {
            get
            {
                init();
                CSynString name = new CSynString("NavisworksOptimizeForSynchronization");
                return CSyn3DImporterInterface.GetBoolConfig(name, false);
            }
            set
            {
                init();
                CSynString name = new CSynString("NavisworksOptimizeForSynchronization");
                CSyn3DImporterInterface.SetBoolConfig(name, value);
            }
        }

        /// <summary>
        /// The only integer setting: reads pass 0 as the default, and writes clamp negatives to 0.
        /// </summary>
        public static int Limit3DObjectTreeValue
        {
            get
            {
                init();
                CSynString name = new CSynString("NavisworksLimit3DObjectTreeValue");
                return CSyn3DImporterInterface.GetIntegerConfig(name, 0);
            }
            set
            {
                init();
                CSynString name = new CSynString("NavisworksLimit3DObjectTreeValue");
                // For example, setting -5 stores 0, while 12 is stored as 12, so this setter never
                // writes a negative value.
                CSyn3DImporterInterface.SetIntegerConfig(name, value < 0 ? 0 : value);
            }
        }

        public static bool GenerateUIDs
        {
            get
            {
                init();
                CSynString name = new CSynString("NavisworksGenerateUIDs");
                return CSyn3DImporterInterface.GetBoolConfig(name, false);
            }
            set
            {
                init();
                CSynString name = new CSynString("NavisworksGenerateUIDs");
                CSyn3DImporterInterface.SetBoolConfig(name, value);
            }
        }

        #endregion
    }
}
