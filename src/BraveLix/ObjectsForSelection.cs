/*
 * Builds the export groups shown in the objects selection dialog. Each group derived from
 * ObjectsForSelection fills itself in its constructor. It walks one collection of the active
 * drawing through the AECC interop, adds an ObjectForSelection per item, sorts by name and loads
 * its icon from the embedded resources. Every object carries its group's Guid rather than its own,
 * which lets the dialog write "groupGuid;handle" lines. Failures are swallowed, so a group can end
 * up partial, unsorted or without an icon.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Reflection;
using System.Runtime.CompilerServices;

using Autodesk.AECC.Interop.Land;
using Autodesk.AECC.Interop.UiLand;

using Autodesk.AECC.Interop.Roadway;
using Autodesk.AECC.Interop.UiRoadway;

using Application = Autodesk.AutoCAD.ApplicationServices.Application;


namespace BraveLix
{
    /// <summary>
    /// Class represents object which displayed in objects selection dialog
    /// </summary>
    public class ObjectForSelection
    {
        public long Handle { get; private set; }
        /// <summary>
        /// Guid of the owning group, not of the object.
        /// </summary>
        public Guid ID { get; private set; }
        public string Name { get; private set; }

        public ObjectForSelection(long handle, Guid id, string name)
        {
            Handle = handle;
            ID     = id;
            Name   = name;
        }
    }

    /// <summary>
    /// Class represents some group of objects which can be selected for export
    /// </summary>
    public class ObjectsForSelection : IObjectsForSelection, System.Collections.IEnumerable
    {
        Guid                                m_id;
        string                              m_name;
        /// <summary>
        /// Filled only by subclass constructors through AddObject.
        /// </summary>
        List<ObjectForSelection>            m_objects;
        System.Drawing.Image                m_icon;

        public Guid ID
        {
            get { return m_id; }
            set { m_id = value; }
        }

        public string Name
        {
            get { return m_name; }
            set { m_name = value; }
        }

        public System.Drawing.Image Icon
        {
            get { return m_icon; }
            set { m_icon = value; }
        }

        /// <summary>
        /// Enumerates the items in their current order, which is sorted once the constructor
        /// succeeds.
        /// </summary>
        public System.Collections.IEnumerator GetEnumerator()
        {
            return m_objects.GetEnumerator();
        }

        /// <summary>
        /// Name and ID become the group node's text and key in the dialog.
        /// </summary>
        public ObjectsForSelection(string name, Guid id)
        {
            m_objects = new List<ObjectForSelection>();
            Name = name;
            ID = id;
        }

        protected void AddObject(ObjectForSelection obj)
        {
            m_objects.Add(obj);
        }

        /// <summary>
        /// In-place sort by Name using StrCmpLogicalW; subclasses call it once after adding all
        /// items.
        /// </summary>
        protected void Sort()
        {
            m_objects.Sort( delegate (ObjectForSelection o1, ObjectForSelection o2) {return SafeNativeMethods.StrCmpLogicalW(o1.Name, o2.Name); }) ;
        }
    }

    /// <summary>
    /// Aecc points
    /// </summary>
    public class AeccPointsSelection : ObjectsForSelection
    {
        public AeccPointsSelection() : base("Aecc Points", new Guid("{9EC0F2A1-5F25-4662-9851-F5624F153DAF}"))
        {
            try
            {
                // Any failure getting the application, document or points lands in the empty
                // catch, which leaves the group empty with no icon.
                AeccApplication aeccApp = ApplicationUtils.GetAeccApplication();
                AeccDocument docAecc    = (AeccDocument)aeccApp.ActiveDocument;
                AeccPoints aeccPoints = docAecc.Points;

                if (aeccPoints != null)
                {
                    foreach (Autodesk.AECC.Interop.Land.AeccPoint p in aeccPoints)
                    {
                        // An unnamed point is listed by its number instead; for example, point 12
                        // with an empty Name shows as "12".
                        AddObject(new ObjectForSelection(p.ObjectID, ID, p.Name == string.Empty ? p.Number.ToString() : p.Name));
                    }
                }

                // Reached only if enumeration succeeded; an earlier exception skips both the sort
                // and the icon.
                Sort();
                
                {
                    System.Resources.ResourceManager resources = new System.Resources.ResourceManager("CADOnPlugin2011.resources.Resources", Assembly.GetExecutingAssembly());
                    // The resource is cast to Bitmap. If Icon stays null, the dialog reuses the
                    // previous image for this group.
                    Icon = (System.Drawing.Bitmap)resources.GetObject("AeccPoint");
                }
            }
            catch
            {
            }
        }

    }

    /// <summary>
    /// Corridors
    /// </summary>
    public class CorridorsSelection : ObjectsForSelection
    {
        /// <summary>
        /// Same pattern for corridors, read through the roadway interop application; corridor names
        /// are used as they are.
        /// </summary>
        public CorridorsSelection() : base("Corridors", new Guid("{6C553708-DB64-4679-A6B2-CB0D1183926B}"))
        {
            try
            {
                AeccRoadwayApplication aeccApp = ApplicationUtils.GetRoadApplication();
                AeccRoadwayDocument docAecc = (AeccRoadwayDocument)aeccApp.ActiveDocument;
                AeccCorridors corridors = docAecc.Corridors;

                if (corridors != null)
                {
                    foreach (Autodesk.AECC.Interop.Roadway.AeccCorridor p in corridors)
                    {
                        AddObject(new ObjectForSelection(p.ObjectID, ID, p.Name));
                    }
                }

                Sort();
                {
                    System.Resources.ResourceManager resources = new System.Resources.ResourceManager("CADOnPlugin2011.resources.Resources", Assembly.GetExecutingAssembly());
                    Icon = (System.Drawing.Bitmap)resources.GetObject("AeccCorridor");
                }
            }
            catch
            {
            }
        }

    }

    /// <summary>
    /// Surfaces
    /// </summary>
    public class SurfacesSelection : ObjectsForSelection
    {
        /// <summary>
        /// Same pattern for surfaces from the land interop document.
        /// </summary>
        public SurfacesSelection()
            : base("Surfaces", new Guid("{637B07A5-BEFB-4279-A866-C1898D8DBB06}"))
        {
            try
            {
                AeccApplication aeccApp = ApplicationUtils.GetAeccApplication();
                AeccDocument docAecc = (AeccDocument)aeccApp.ActiveDocument;
                AeccSurfaces surfaces = docAecc.Surfaces;

                if (surfaces != null)
                {
                    foreach (Autodesk.AECC.Interop.Land.AeccSurface p in surfaces)
                    {
                        AddObject(new ObjectForSelection(p.ObjectID, ID, p.Name));
                    }
                }
                Sort();
                {
                    System.Resources.ResourceManager resources = new System.Resources.ResourceManager("CADOnPlugin2011.resources.Resources", Assembly.GetExecutingAssembly());
                    Icon = (System.Drawing.Bitmap)resources.GetObject("AeccSurface");
                }
            }
            catch
            {
            }
        }

    }
}
