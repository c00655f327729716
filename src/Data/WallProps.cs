/*
 * Supplies the wall contextual tab with counts taken from the selected walls.
 * WallTab_ActivatedEvent attaches one DropDownOpened handler to each split button it finds on the
 * activated tab. Each handler calls UpdateWallCount with its own button ids, resource id and a
 * selector that reads one count from a Wall. UpdateWallCount walks the pick-first selection,
 * opening each object in its own open-close transaction, reduces the counts to one value or -1,
 * and hands that value to CommonProperties.UpdateCount to write the button text. Counts are
 * therefore read when a drop-down opens, not when the tab is shown.
 */
using System;

using Autodesk.AutoCAD.Ribbon;
using Autodesk.Windows;

using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.ApplicationServices;

using Autodesk.Aec.Arch.DatabaseServices;

namespace Autodesk.Aec.UI.Ribbon.Data
{
    /// <summary>
    /// Data source for the wall contextual tab: the counts shown in its split buttons.
    /// </summary>
    public class WallProps
    {
        /// <summary>
        /// Each group pairs a split button on the tab with the count button inside its drop-down
        /// and, where present, the resource name of the count text; the body modifier and
        /// interference handlers take their resource ids from CommonProperties instead.
        /// </summary>
        public const string WallSweepSplitBtnId = "AECID_AecWallSweepSplitButton";
        public const string WallSweepCountBtnId = "AECID_AecWallSweep";
        public const string WallSweepCountStrResId = "WallSweepCountString";
        public const string WallPlanModifierSplitBtnId = "AECID_AecWallPlanModifierSplitButton";
        public const string WallPlanModifierCountBtnId = "AECID_AecWallPlanModifier";
        public const string WallPlanModifierCountStrResId = "WallPlanModifierCountString";
        public const string WallBodyModifierSplitBtnId = "AECID_AecWallBodyModifierSplitButton";
        public const string WallBodyModifierCountBtnId = "AECID_AecWallBodyModifier";
        public const string WallInterferenceConditionSplitBtnId = "AECID_AecWallInterferenceConditionSplitButton";
        public const string WallInterferenceCountBtnId = "AECID_AecWallInterferenceCondition";
        public const string WallCleanUpEIPSplitBtnId = "AECID_AecRibbonCleanUpEIPSplitButton";
        public const string WallCleanUpEIPCountBtnId = "AECID_AecRibbonCleanUpEIP";
        public const string WallCleanUpCountStrResId = "WallCleanUpCountString";

        /// <summary>
        /// Hooks the count handlers onto the split buttons, so the counts are read when a drop-down
        /// opens. They are unhooked when the wall tab hides.
        /// </summary>
        public void WallTab_ActivatedEvent(object sender, EventArgs e)
        {
            // The tab arrives as the sender; any other sender is ignored and nothing is hooked.
            RibbonTab tab = sender as RibbonTab;
            if (tab == null)
                return;

            // A split button missing from the tab is skipped, so a tab that carries only some of
            // the five buttons gets handlers for just those.
            HookDropDownOpened(tab, WallSweepSplitBtnId, WallSweepSplitBtn_DropDownOpened);
            HookDropDownOpened(tab, WallPlanModifierSplitBtnId, WallPlanModifierSplitBtn_DropDownOpened);
            HookDropDownOpened(tab, WallBodyModifierSplitBtnId, WallBodyModifierSplitBtn_DropDownOpened);
            HookDropDownOpened(tab, WallInterferenceConditionSplitBtnId, WallInterferenceConditionSplitBtn_DropDownOpened);
            HookDropDownOpened(tab, WallCleanUpEIPSplitBtnId, WallCleanUpEIPSplitBtn_DropDownOpened);
        }

        public void WallSweepSplitBtn_DropDownOpened(object sender, EventArgs e)
        {
            // The lambda picks which Wall count is compared; the other four handlers differ only
            // in their ids and selector.
            UpdateWallCount(WallSweepSplitBtnId, WallSweepCountBtnId, WallSweepCountStrResId, wall => wall.SweepCount);
        }

        public void WallPlanModifierSplitBtn_DropDownOpened(object sender, EventArgs e)
        {
            UpdateWallCount(WallPlanModifierSplitBtnId, WallPlanModifierCountBtnId, WallPlanModifierCountStrResId, wall => wall.PlanModifierCount);
        }

        public void WallBodyModifierSplitBtn_DropDownOpened(object sender, EventArgs e)
        {
            UpdateWallCount(WallBodyModifierSplitBtnId, WallBodyModifierCountBtnId, CommonProperties.BodyModifierCountStrResId, wall => wall.BodyModifierCount);
        }

        public void WallInterferenceConditionSplitBtn_DropDownOpened(object sender, EventArgs e)
        {
            UpdateWallCount(WallInterferenceConditionSplitBtnId, WallInterferenceCountBtnId, CommonProperties.InterferenceCountStrResId, wall => wall.InterferencesCount);
        }

        public void WallCleanUpEIPSplitBtn_DropDownOpened(object sender, EventArgs e)
        {
            UpdateWallCount(WallCleanUpEIPSplitBtnId, WallCleanUpEIPCountBtnId, WallCleanUpCountStrResId, wall => wall.CleanupOverrideCount);
        }

        private static void HookDropDownOpened(RibbonTab tab, string splitBtnId, EventHandler<EventArgs> handler)
        {
            RibbonSplitButton splitBtn = tab.FindItem(splitBtnId) as RibbonSplitButton;
            if (splitBtn != null)
            {
                // Removing before adding keeps exactly one subscription per button however often
                // the tab is activated; removing a handler that was never added does nothing.
                splitBtn.DropDownOpened -= handler;
                splitBtn.DropDownOpened += handler;
            }
        }

        /// <summary>
        /// Shows the count shared by all selected walls, with the rule of the structural member
        /// counts: the first wall sets the count, and a wall with another count or an object that
        /// is not a wall gives -1, shown as "*". An empty selection leaves the text as it was.
        /// </summary>
        private static void UpdateWallCount(string splitBtnId, string countBtnId, string resourceId, Func<Wall, int> count)
        {
            ObjectIdCollection selectedIds = AecRibbonUtils.getCurrentSelectionSet();
            if (selectedIds == null || selectedIds.Count < 1)
                return;

            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            if (doc == null)
                return;

            // -1 stands both for "no count taken yet" and for the mixed result, so the first wall
            // is always accepted: the inequality test only bites once wallCount holds a real
            // count.
            int wallCount = -1;

            TransactionManager tm = doc.Database.TransactionManager;
            foreach (ObjectId id in selectedIds)
            {
                // Each object gets its own open-close transaction, so a break on a mismatch leaves
                // through the using block and disposes the current transaction without reaching
                // Commit.
                using (Transaction ts = tm.StartOpenCloseTransaction())
                {
                    try
                    {
                        // The as cast turns any object that is not a wall into null, which the
                        // next test treats as a mismatch.
                        using (Wall wall = ts.GetObject(id, OpenMode.ForRead, false, false) as Wall)
                        {
                            // Example: walls with sweep counts 3, 3, 5: the first sets 3, the
                            // second matches, the third differs, so wallCount becomes -1 and the
                            // loop stops. Two walls with body modifier count 2 each give 2.
                            if (wall == null || (wallCount != -1 && wallCount != count(wall)))
                            {
                                wallCount = -1;
                                break;
                            }
                            else
                                wallCount = count(wall);
                        }
                        ts.Commit();
                    }
                    catch
                    {
                        // An exception while opening or reading one object aborts only that
                        // object's transaction; the loop goes on with the next id and wallCount
                        // keeps its last value, so the failed object is left out of the
                        // comparison.
                        if (ts != null)
                            ts.Abort();
                    }
                }
            }

            // Reached when the loop ends or breaks, with -1 for a mixed or non-wall selection and
            // the shared count otherwise.
            CommonProperties.UpdateCount(splitBtnId, countBtnId, resourceId, wallCount);
        }
    }
}
