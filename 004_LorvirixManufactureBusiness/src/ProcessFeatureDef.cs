/*
 * Links a process to a feature definition and stores a flag set describing how the feature behaves
 * there. Assigning a feature definition adds a Labor, Process or Routing flag based on the
 * definition's object type, and Required toggles one more bit. Every lookup matches by flag mask,
 * so a row qualifies when it carries every requested flag, possibly among others.
 */
using System.Linq.Expressions;
using Worm;
using Worm.Features;

namespace Lorvirix.Manufacture.Business
{
    [DbTable]
    public class ProcessFeatureDef : DbObject<ProcessFeatureDef>
    {
        private Process _process;
        private FeatureDef _featureDef;

        public ProcessFeatureDef()
        {
        }

        private ProcessFeatureDef(FeatureBehaviore behaviore, Process process, FeatureDef def)
        {
            // Type must be set before FeatureDef: the FeatureDef setter ORs its flag into Type,
            // and assigning Type afterwards would wipe that flag out.
            Type = behaviore;
            Process = process;
            FeatureDef = def;
        }

        #region Properties

        [DbField(FieldFlags.Immutable)]
        public int ProcessId { get; set; }

        [DbField(FieldFlags.Immutable)]
        public int FeatureDefId { get; set; }

        [DbField(FieldFlags.Immutable)]
        public FeatureBehaviore Type { get; set; }

        #endregion Properties

        #region Objects

        public Process Process
        {
            get { return _process ?? (_process = DbObject<Process>.Get(ProcessId)); }
            set
            {
                _process = value;
                ProcessId = _process?.Id ?? ZeroId;
            }
        }

        public FeatureDef FeatureDef
        {
            get { return _featureDef ?? (_featureDef = DbObject<FeatureDef>.Get(FeatureDefId)); }
            set
            {
                _featureDef = value;
                FeatureDefId = _featureDef?.Id ?? ZeroId;

                if (_featureDef == null)
                    return;

                // Flags are only ever added here, never removed, so assigning a different
                // definition keeps the flag the earlier one added. Example: a WorkOrderLabor
                // definition adds Labor, while any type other than WorkOrderLabor or TimeSheet
                // adds Routing.
                if (_featureDef.ObjectType == typeof (WorkOrderLabor))
                    Type |= FeatureBehaviore.Labor;
                else if (_featureDef.ObjectType == typeof (TimeSheet))
                    Type |= FeatureBehaviore.Process;
                else
                    Type |= FeatureBehaviore.Routing;
            }
        }

        #endregion Objects

        #region Members

        public bool Required
        {
            get { return (Type & FeatureBehaviore.Required) == FeatureBehaviore.Required; }

            set { Type = value ? (Type | FeatureBehaviore.Required) : (Type & ~FeatureBehaviore.Required); }
        }

        public DbSet<ProcessFeatureDef> Load(FeatureBehaviore behaviore, Process process)
        {
            // Example: with behaviore set to Labor and Required, a row typed Labor alone is
            // skipped, while one carrying Labor, Required and Routing matches.
            return Where(pfd => ((pfd.Type & behaviore) == behaviore) && pfd.ProcessId == process.Id)
                .Load();
        }

        public static DbSet<FeatureDef> LoadFeatures(FeatureBehaviore behaviore, Process process)
        {
            var ids = Where(pfd => ((pfd.Type & behaviore) == behaviore) && pfd.ProcessId == process.Id)
                .GetVector<int>(nameof(FeatureDefId));

            return DbObject<FeatureDef>.WhereIn(fd => fd.Id, ids)
                .Load();
        }

        public static ProcessFeatureDef Get(FeatureBehaviore behaviore, Process process, FeatureDef def)
        {
            return Get(pfd => ((pfd.Type & behaviore) == behaviore) && pfd.ProcessId == process.Id && pfd.FeatureDefId == def.Id);
        }

        /// <summary>
        /// When no row matches, the result is a new unsaved instance, and the caller must save it.
        /// </summary>
        internal static ProcessFeatureDef GetOrCreate(FeatureBehaviore behaviore, Process process, FeatureDef def)
        {
            return Get(behaviore, process, def) ?? new ProcessFeatureDef(behaviore, process, def);
        }

        #endregion Members
    }
}
