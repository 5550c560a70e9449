using System.Collections.Generic;

namespace Cyrono.ImportFilters
{
    public class CyronoImportFilter
    {
        private readonly int fromVersion;
        private readonly int toVersion;
        public List<IImportAction> actions = new List<IImportAction>();
        
        public CyronoImportFilter(int fromVersion, int toVersion, List<IImportAction> actions)
        {
            this.fromVersion = fromVersion;
            this.toVersion = toVersion;

            this.actions = actions;
        } //CyronoImportFilter

        public int ToVersion { get { return toVersion; } }

        public int FromVersion { get { return fromVersion; } }

        public void DoImport(string fromDirectory, string toDirectory)
        {
            foreach (IImportAction action in actions)
            {
                action.DoImportAction(fromDirectory, toDirectory);
                // the actions read fromDirectory and write toDirectory: the next action reads what this one wrote
                new ReverseCopyEntireDpnTreeImportAction().DoImportAction(fromDirectory, toDirectory);
            }
        } //DoImport

        //this is a list of actions that are preformed for any version of pn3 (or more recent
        //that is opened by a version of pn3 less recent than that file version.  the first value
        //in each filter is the cyrono version number the action is taken FROM
        //the second value in each filter is the depiciton version number the action is taken TO
        
        //if we need to go from version 3 to version 6 then we would take actions in each 
        //of the versions needed to go from version 3 to version 6.  you may also specify that
        //there are no filters to take you from one version to another.  for example in the 
        //implementation below i show how version 5 to version 6 is not further modified 
        //during the import.
        
        //imports need to be written that reflect all of the possible version transitions
        //and need to be included in the version of cyrono after the version that
        //the import filter works with.
        private static readonly List<CyronoImportFilter> stepWiseImportFilters = new List<CyronoImportFilter>
            {
                new CyronoImportFilter(1, 2, new List<IImportAction> 
                    {
                        new PopulatePrototypesWithAllAvailableDmlFiles()
                    }),
                new CyronoImportFilter(2, 3, new List<IImportAction>
                    {
                        new AddShowDeleteInContextMenuToRouteEndpointsImportAction()
                    }),
                new CyronoImportFilter(3, 4,  new List<IImportAction>
                    {
                        new AddShowDeleteInContextMenuToRouteEndpointsImportAction()
                    }),
                new CyronoImportFilter(4, 5,  new List<IImportAction>
                    {
                        new AddLOSInteractionRuleImportAction(),
                        new UpgradeTowerToAntennaImportAction(),
                        new ReverseCopyEntireDpnTreeImportAction(),
                        new UpgradeIconPathsImportAction()
                    }),
                new CyronoImportFilter(5, 6, new List<IImportAction>
                    {
                    
                    }),
                new CyronoImportFilter(6, 7, new List<IImportAction>
                    {
                    
                    })
            };

        protected static CyronoImportFilter FindImportFilterByVersion(List<CyronoImportFilter> filterList, int fromVersion, int toVersion)
        {
            foreach (CyronoImportFilter filter in filterList)
            {
                if((filter.toVersion == toVersion) && (filter.FromVersion == fromVersion))
                {
                    return filter;
                }
            }
            return null;
        } //FindImportFilterByVersion

        /// <summary>
        /// This function will get you from any version of pn3 to the current version
        /// </summary>
        public static CyronoImportFilter CreateImportFilterFromVersionXToCurrentVersion(int fromVersion 
                                                                             , int currentVersion)
        {
            var newActionList = new List<IImportAction>(); //holds the actions we compile
            int fromCounter = fromVersion;
            int filtersAdded = 0;

            for (; fromCounter < currentVersion; fromCounter++)
            {
                foreach (var importFilter in stepWiseImportFilters)
                {
                    if (importFilter.FromVersion == fromCounter)
                    {
                        foreach (var action in importFilter.actions)
                        {
                            newActionList.Add(action);
                        } //let's move past each item in the list
                        filtersAdded++; //just a sanity test
                    }
                } //let's look through all import filters
            } //let's iterate through all the filters

            if (filtersAdded != (currentVersion - fromVersion))
            {
                return null;
            } //sanity check... we didn't cover all transitions


            return new CyronoImportFilter(fromVersion, currentVersion, newActionList);
        } //CreateImportFilterFromVersionXToCurrentVersion
    } // class CyronoImportFilter
} // namespace Cyrono.ImportFilters
