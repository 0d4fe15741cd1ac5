/*
 * Logging helpers. Trace.Message writes each message to the active document's command line and
 * then through the TraceWriter singleton, which sends it to System.Diagnostics trace output and
 * appends it to BraveLixLog.txt in the temp folder. Errors in either path are swallowed, so
 * logging never throws to the caller.
 */
using System;
using System.IO;
using System.Diagnostics;

using Autodesk.AutoCAD.ApplicationServices;

namespace BraveLix
{
    sealed class TraceWriter
    {
        private static readonly TraceWriter _Instance = new TraceWriter();
        private string FilePath
        {
            get
            {
                return Path.Combine(Path.GetTempPath(), "BraveLixLog.txt");
            }
        }

        /// <summary>
        /// The empty static constructor keeps the type from being marked beforefieldinit, so
        /// _Instance is created on the first access to the class rather than at a time the runtime
        /// chooses.
        /// </summary>
        static TraceWriter()
        {
        }

        private TraceWriter()
        {
            try
            {
                // The old log is deleted when the singleton is first created, so each load starts
                // a fresh file.
                if (File.Exists(FilePath))
                {
                    File.Delete(FilePath);
                }
            }
            catch (Exception) { }
        }

        public static TraceWriter Instance
        {
            get
            {
                return _Instance;
            }
        }

        public void Message(string msg)
        {
            try
            {
                System.Diagnostics.Trace.Write(msg + "\n");

                // The file is opened in append mode and closed for each message, so no handle
                // stays open between calls.
                using (StreamWriter sw = new StreamWriter(FilePath, true))
                {
                    sw.WriteLine(msg);
                }
            }
            catch (Exception) { }
        }
    }

    class Trace
    {
        public static void Message(string msg)
        {
            string messageString = msg + "\n";
            try
            {
                // Wrapped in a try because there may be no active document; the file log below is
                // written either way.
                Application.DocumentManager.MdiActiveDocument.Editor.WriteMessage(messageString);
            }
            catch { }

            TraceWriter.Instance.Message(messageString);
        }

        public static void Message(Exception e)
        {
            // Puts the stack trace before the message and sends both as a single entry.
            string messString = ">Exception thrown, \nStack trace : " + e.StackTrace + "\nMessage : " + e.Message + "\n";

            Message(messString);
        }
    }
}
