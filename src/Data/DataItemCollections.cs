/*
 * Empty type whose internal constructor limits creation to this assembly.
 */
using Autodesk.AutoCAD.Windows;

namespace Autodesk.Aec.UI.Ribbon.Data
{
    public class DataItemCollections
    {
        internal DataItemCollections() { }
    }
}
