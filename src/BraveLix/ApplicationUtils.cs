/*
 * Finds the running AutoCAD instance through COM and, from it, gets the land and roadway
 * application objects; it also picks a configuration name from the drawing units.
 * GetAeccApplication and GetRoadApplication each call GetAcadInstance first, then ask it for an
 * interface object by the ProgID that the matching string helper returns. Failures are logged
 * through Trace and produce a null return instead of an exception.
 */
using System;
using System.Diagnostics;
using System.Windows.Forms;
using System.Runtime.InteropServices;

using Autodesk.AutoCAD.Interop;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AECC.Interop.UiLand;
using Autodesk.AECC.Interop.UiRoadway;
using Autodesk.AECC.Interop.Land;

namespace BraveLix
{
    class ApplicationUtils
    {

        public static AcadApplication GetAcadInstance()
        {
            AcadApplication app = null;

            try
            {
                string appstring = GetAcadApplicationString();
                // GetActiveObject looks up the object registered in the running object table under
                // this ProgID. It throws when no such instance is running, and app then stays
                // null.
                app = (AcadApplication)Marshal.GetActiveObject(appstring);
            }
            catch (Exception e)
            {
                Trace.Message(e);
            }

            return app;
        }

        public static AeccApplication GetAeccApplication()
        {
            AcadApplication appacad = ApplicationUtils.GetAcadInstance();

            AeccApplication appaecc = null;

            // If GetAcadInstance returned null, this call throws inside the try, so the method
            // logs that and returns null as well.
            try { appaecc = (AeccApplication)appacad.GetInterfaceObject(GetAeccApplicationString()); }
            catch (Exception e)
            {
                Trace.Message(e);
            }

            return appaecc;
        }

        public static AeccRoadwayApplication GetRoadApplication()
        {
            AcadApplication appacad = ApplicationUtils.GetAcadInstance();

            AeccRoadwayApplication approad = null;

            // The same null handling as GetAeccApplication applies here, using the roadway ProgID.
            try { approad = (AeccRoadwayApplication)appacad.GetInterfaceObject(GetRoadApplicationString()); }
            catch (Exception e)
            {
                Trace.Message(e);
            }

            return approad;
        }

        //---
        //---helper functions for applications

        public static string GetAeccApplicationString()
        {
            // The full versioned ProgID has to be registered on the machine, or GetAeccApplication
            // logs the failure and returns null.
            return "AeccXUiLand.AeccApplication.9.0";
        }

        public static string GetRoadApplicationString()
        {
            return "AeccXUiRoadway.AeccRoadwayApplication.9.0";
        }

        public static string GetAcadApplicationString()
        {
            // GetAcadInstance looks this ProgID up among running objects, so a running AutoCAD
            // registered under a different ProgID is not found.
            return "AutoCAD.Application.18.2";
        }

        public static string GetConfigurationName()
        {
            try
            {
                Database db = Autodesk.AutoCAD.DatabaseServices.HostApplicationServices.WorkingDatabase;
                // Maps INSUNITS to one of two names. Inches, Feet, Miles and MicroInches give
                // "AcadUSFeet", and every other listed unit, including Undefined and Yards, gives
                // "AcadMeters". For example, Feet gives "AcadUSFeet" and Yards gives "AcadMeters".
                switch (db.Insunits)
                {
                    case UnitsValue.Undefined:
                        return "AcadMeters";

                    case UnitsValue.Inches:
                    case UnitsValue.Feet:
                    case UnitsValue.Miles:
                        return "AcadUSFeet";

                    case UnitsValue.Millimeters:
                    case UnitsValue.Centimeters:
                    case UnitsValue.Meters:
                    case UnitsValue.Kilometers:
                        return "AcadMeters";

                    case UnitsValue.MicroInches:
                        return "AcadUSFeet";

                    case UnitsValue.Mils:
                    case UnitsValue.Yards:
                    case UnitsValue.Angstroms:
                    case UnitsValue.Nanometers:
                    case UnitsValue.Microns:
                    case UnitsValue.Decimeters:
                    case UnitsValue.Dekameters:
                    case UnitsValue.Hectometers:
                    case UnitsValue.Gigameters:
                    case UnitsValue.Astronomical:
                    case UnitsValue.LightYears:
                    case UnitsValue.Parsecs:
                        return "AcadMeters";
                }
            }
            catch(Exception) {}
            // Reached for a unit not named in the switch, or when reading the working database
            // throws, so metric is the fallback.
            return "AcadMeters";
        }

    }
}
