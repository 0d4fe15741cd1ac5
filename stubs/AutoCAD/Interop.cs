// Stand-in for the AutoCAD and Civil 3D COM type libraries: declarations of the members the plug-in calls,
// and the COM document that the host hands out for each drawing.
using System;
using System.Collections;

namespace Autodesk.AutoCAD.Interop
{
    public delegate void _DAcadDocumentEvents_EndSaveEventHandler(string FileName);

    public interface AcadDocument
    {
        event _DAcadDocumentEvents_EndSaveEventHandler EndSave;
    }

    public interface AcadApplication
    {
        object GetInterfaceObject(string progId);
    }

    internal class AcadDocumentClass : AcadDocument
    {
        public event _DAcadDocumentEvents_EndSaveEventHandler EndSave;

        /// <summary>
        /// Only the host's SAVEAS command raises EndSave here, while AutoCAD raises it after each
        /// save of the drawing, whatever started it.
        /// </summary>
        internal void RaiseEndSave(string fileName)
        {
            if (EndSave != null) EndSave(fileName);
        }
    }
}

namespace Autodesk.AECC.Interop.Land
{
    public interface AeccPoint
    {
        long ObjectID { get; }
        string Name { get; }
        int Number { get; }
    }

    public interface AeccPoints : IEnumerable
    {
    }

    public interface AeccSurface
    {
        long ObjectID { get; }
        string Name { get; }
    }

    public interface AeccSurfaces : IEnumerable
    {
    }
}

namespace Autodesk.AECC.Interop.UiLand
{
    public interface AeccApplication
    {
        object ActiveDocument { get; }
    }

    public interface AeccDocument
    {
        Autodesk.AECC.Interop.Land.AeccPoints Points { get; }
        Autodesk.AECC.Interop.Land.AeccSurfaces Surfaces { get; }
    }
}

namespace Autodesk.AECC.Interop.Roadway
{
    public interface AeccCorridor
    {
        long ObjectID { get; }
        string Name { get; }
    }

    public interface AeccCorridors : IEnumerable
    {
    }
}

namespace Autodesk.AECC.Interop.UiRoadway
{
    public interface AeccRoadwayApplication
    {
        object ActiveDocument { get; }
    }

    public interface AeccRoadwayDocument
    {
        Autodesk.AECC.Interop.Roadway.AeccCorridors Corridors { get; }
    }
}
