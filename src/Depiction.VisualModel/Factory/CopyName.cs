using System.Collections.Generic;
using System.Linq;

namespace Depiction.VisualModel.Factory
{
    public static class CopyName
    {
        /// <summary>
        /// "name (2)", "name (3)", ... : the first that none of the names holds, or null when the
        /// first maxTries are all taken.
        /// </summary>
        public static string CopyToNewUniqueName(string name, IEnumerable<string> existingNames, int maxTries)
        {
            var names = new HashSet<string>(existingNames);
            for (int i = 2; i < maxTries + 2; i++)
            {
                var trialName = string.Format("{0} ({1})", name, i);
                if (!names.Contains(trialName)) return trialName;
            }
            return null;
        }
    }
}
