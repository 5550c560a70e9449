/*
 * Tooltips of buttons that may be disabled: the plain text, or why the button can't be used now.
 */
using System.Collections.Generic;
using System.Linq;

namespace Depiction.UIElements.CustomControls
{
    public static class ToolTipHelper
    {
        public const string NotInTrialMode = "Not available in the trial version.";

        public static string ToolTipDependentOnTrialMode(string toolTip, bool isNotTrialMode)
        {
            return isNotTrialMode ? toolTip : toolTip + "\n" + NotInTrialMode;
        }

        /// <summary>
        /// The trial note first, else the message of the first reason that holds, else the text.
        /// </summary>
        public static string ToolTipDependentOnWhatever(string toolTip, bool isNotTrialMode, IEnumerable<KeyValuePair<bool, string>> reasons)
        {
            if (!isNotTrialMode) return ToolTipDependentOnTrialMode(toolTip, false);
            var reason = reasons.FirstOrDefault(r => r.Key);
            return reason.Key ? toolTip + "\n" + reason.Value : toolTip;
        }
    }
}
