/*
 * Keeps the mass element tab's join faces button enabled only for a selection made up of free-form
 * mass elements. Contain tells which tab the handler belongs to, and JoinFacesCmdBtn_HostEvent,
 * called with that tab as sender, reads the pick-first selection inside one open-close transaction
 * and sets IsEnabled from it.
 */
using System;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Ribbon;
using Autodesk.Windows;
using Autodesk.Aec.DatabaseServices;
using Autodesk.Aec.UI.Ribbon.Data;

using ObjectId = Autodesk.AutoCAD.DatabaseServices.ObjectId;
using ObjectIdCollection = Autodesk.AutoCAD.DatabaseServices.ObjectIdCollection;

namespace Autodesk.Aec.UI.Ribbon
{
    /// <summary>
    /// The join faces command button of the mass element contextual tab.
    /// </summary>
    public static class JoinFacesProps
    {
        public const string JoinFacesCmdBtnId = "AECID_MassElementJoinFaces";

        /// <summary>
        /// True for the tab that carries the join faces button.
        /// </summary>
        public static bool Contain(string tabId)
        {
            return tabId == CommonProperties.MassElementId;
        }

        /// <summary>
        /// The button is enabled only when every selected object is a free-form mass element.
        /// </summary>
        public static void JoinFacesCmdBtn_HostEvent(object sender, EventArgs e)
        {
            RibbonTab tab = sender as RibbonTab;
            if (tab == null)
                return;

            // A tab without the button, or no active document, returns before the selection is
            // read, leaving the button untouched.
            RibbonCommandButton joinFacesBtn = tab.FindItem(JoinFacesCmdBtnId) as RibbonCommandButton;
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            if (joinFacesBtn == null || doc == null)
                return;

            ObjectIdCollection ids = AecRibbonUtils.getCurrentSelectionSet();
            using (Transaction ts = doc.Database.TransactionManager.StartOpenCloseTransaction())
            {
                try
                {
                    // Starting from the count makes an empty selection disable the button;
                    // otherwise the flag stays true until one object fails the test.
                    bool bEnabled = ids.Count > 0;
                    foreach (ObjectId id in ids)
                    {
                        using (MassElement massEle = ts.GetObject(id, OpenMode.ForRead, false) as MassElement)
                        {
                            // An object that is not a mass element, or a mass element of another
                            // shape (box, extrusion, mass family), disables the button and ends
                            // the scan.
                            if (massEle == null || massEle.ShapeType != ShapeType.FreeForm)
                            {
                                bEnabled = false;
                                break;
                            }
                        }
                    }
                    joinFacesBtn.IsEnabled = bEnabled;

                    ts.Commit();
                }
                catch
                {
                    // If opening any object throws, the assignment to IsEnabled is never reached,
                    // so the button keeps whatever state it had before.
                    if (ts != null)
                        ts.Abort();
                }
            }
        }
    }
}
