/*
 * The rules a new story starts with: the permanent ones shipped with the program (embedded as
 * Depiction.Resources.PermanentInteractions.xml, beside the element definitions) and the user's
 * own, kept in UserInteractions.xml in the user's interaction rules folder.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Depiction.API;
using Depiction.Core.Interface;

namespace Depiction.DomainModel.Interaction
{
    public class InteractionsLibrary
    {
        private const string PermanentInteractionsResource = "Depiction.Resources.PermanentInteractions.xml";

        public InteractionsLibrary()
        {
            using (var stream = typeof(InteractionsLibrary).Assembly.GetManifestResourceStream(PermanentInteractionsResource))
                PermanentInteractions = InteractionRule.ReadRules(XDocument.Load(stream).Root).ToList().AsReadOnly();
            UserInteractions = File.Exists(UserInteractionsFile)
                                   ? InteractionRule.LoadRulesFromXmlFile(UserInteractionsFile).ToList()
                                   : new List<IInteractionRule>();
        }

        private static string UserInteractionsFile
        {
            get
            {
                var paths = DepictionAccess.ApplicationPathService;
                return Path.Combine(paths.UserInteractionRulesDirectoryPath, paths.UserInteractionRulesFileName);
            }
        }

        public IList<IInteractionRule> PermanentInteractions { get; private set; }

        public List<IInteractionRule> UserInteractions { get; private set; }

        /// <summary>
        /// The permanent rules, then the user's rules that are not one of them by name and author.
        /// </summary>
        public IEnumerable<IInteractionRule> MergedInteractions
        {
            get { return PermanentInteractions.Concat(UserInteractions.Where(u => !PermanentInteractions.Any(p => p.KeyEquals(u)))).ToList(); }
        }

        public void SaveUserInteractions()
        {
            InteractionRule.SaveRulesToXmlFile(UserInteractions, UserInteractionsFile);
        }
    }
}
