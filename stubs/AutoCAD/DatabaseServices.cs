// Stand-in for AutoCAD's drawing database API (Autodesk.AutoCAD.DatabaseServices) as the plug-in calls it.
using System;
using System.IO;

namespace Autodesk.AutoCAD.DatabaseServices
{
    /// <summary>Drawing units, numbered as the system variable INSUNITS numbers them.</summary>
    public enum UnitsValue
    {
        Undefined = 0,
        Inches = 1,
        Feet = 2,
        Miles = 3,
        Millimeters = 4,
        Centimeters = 5,
        Meters = 6,
        Kilometers = 7,
        MicroInches = 8,
        Mils = 9,
        Yards = 10,
        Angstroms = 11,
        Nanometers = 12,
        Microns = 13,
        Decimeters = 14,
        Dekameters = 15,
        Hectometers = 16,
        Gigameters = 17,
        Astronomical = 18,
        LightYears = 19,
        Parsecs = 20
    }

    public enum DwgVersion
    {
        AC1024 = 29
    }

    public class DatabaseIOEventArgs : EventArgs
    {
        public DatabaseIOEventArgs(string fileName)
        {
            FileName = fileName;
        }

        public string FileName { get; private set; }
    }

    public delegate void DatabaseIOEventHandler(object sender, DatabaseIOEventArgs e);

    public class Database
    {
        public event DatabaseIOEventHandler BeginSave;
        public event DatabaseIOEventHandler SaveComplete;

        public UnitsValue Insunits { get; set; }

        /// <summary>Writes the drawing, raising BeginSave and SaveComplete with the name as given.</summary>
        public void SaveAs(string fileName, DwgVersion version)
        {
            if (BeginSave != null) BeginSave(this, new DatabaseIOEventArgs(fileName));
            // Only a one-line text file with the version and the INSUNITS number is written, where
            // AutoCAD's SaveAs writes a DWG drawing file.
            File.WriteAllText(fileName, version + " INSUNITS " + (int)Insunits + Environment.NewLine);
            if (SaveComplete != null) SaveComplete(this, new DatabaseIOEventArgs(fileName));
        }
    }

    public static class HostApplicationServices
    {
        public static Database WorkingDatabase
        {
            get
            {
                var document = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
                return document == null ? null : document.Database;
            }
        }
    }
}

namespace Autodesk.AutoCAD.EditorInput
{
    /// <summary>The command line: messages go to standard output.</summary>
    public class Editor
    {
        public void WriteMessage(string message)
        {
            Console.Write(message);
        }
    }
}
