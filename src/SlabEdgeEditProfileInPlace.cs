using System;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Ribbon;
using Autodesk.Windows;
using Autodesk.Aec.Arch.DatabaseServices;
using Autodesk.Aec.UI.Ribbon.Data;

namespace Autodesk.Aec.UI.Ribbon
{
    /// <summary>
    /// The slab edge edit-profile-in-place button of the slab and roof slab contextual tabs.
    /// </summary>
    public static class SlabEdgeEditProfileInPlace
    {
        public const string SlabEdgeEditProfileInPlaceCmdBtnId = "AECID_SlabEdgeEditProfileInPlace";

        /// <summary>
        /// True for the slab and roof slab tabs.
        /// </summary>
        public static bool Contain(string tabId)
        {
            return tabId == CommonProperties.SlabTabId || tabId == CommonProperties.RoofSlabTabId;
        }

        /// <summary>
        /// The button is enabled only when exactly one object is selected and it is a slab or a
        /// roof slab.
        /// </summary>
        public static void SlabBaseEditProfileInPlaceCmdBtn_HostEvent(object sender, EventArgs e)
        {
            RibbonTab tab = sender as RibbonTab;
            if (tab == null)
                return;

            RibbonCommandButton editProfileBtn = tab.FindItem(SlabEdgeEditProfileInPlaceCmdBtnId) as RibbonCommandButton;
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            if (editProfileBtn == null || doc == null)
                return;

            ObjectIdCollection ids = AecRibbonUtils.getCurrentSelectionSet();
            if (ids.Count != 1)
            {
                editProfileBtn.IsEnabled = false;
                return;
            }

            using (Transaction ts = doc.Database.TransactionManager.StartOpenCloseTransaction())
            {
                try
                {
                    editProfileBtn.IsEnabled = ts.GetObject(ids[0], OpenMode.ForRead, false) is SlabBase;

                    ts.Commit();
                }
                catch
                {
                    if (ts != null)
                        ts.Abort();
                }
            }
        }
    }
}
