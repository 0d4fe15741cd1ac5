// Stand-in for the host program's own part: it opens the drawings, loads the plug-in, creates the
// ribbon and runs typed commands. Program.cs drives it from standard input.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Ribbon;
using Autodesk.AutoCAD.Runtime;
using Autodesk.Windows;

namespace AcadHost
{
    public static class Host
    {
        private static Assembly s_plugin;
        private static IExtensionApplication s_extension;
        private static Dictionary<Document, Dictionary<Type, object>> s_instances;

        /// <summary>
        /// Opens each drawing (else one new drawing), the first one active; loads the plug-in and
        /// calls Initialize; then creates the ribbon palette set and reports its rendering done.
        /// </summary>
        public static void Start(string pluginPath, params string[] drawings)
        {
            Application.Reset();
            RibbonServices.Reset();
            s_instances = new Dictionary<Document, Dictionary<Type, object>>();
            if (drawings.Length == 0)
                Application.DocumentManager.Open(null);
            foreach (string drawing in drawings)
                Application.DocumentManager.Open(drawing);

            s_plugin = Assembly.LoadFrom(pluginPath);
            AppDomain.CurrentDomain.AssemblyResolve -= ResolveFromPluginFolder;
            AppDomain.CurrentDomain.AssemblyResolve += ResolveFromPluginFolder;
            // First throws when no class implements IExtensionApplication, while AutoCAD loads a
            // plug-in without such a class and simply calls nothing on load.
            Type extensionType = s_plugin.GetTypes().First(t => typeof(IExtensionApplication).IsAssignableFrom(t) && !t.IsAbstract);
            s_extension = (IExtensionApplication)Activator.CreateInstance(extensionType);
            s_extension.Initialize();

            RibbonServices.CreateRibbonPaletteSet();
            RibbonServices.RibbonPaletteSet.RibbonControl.RaiseBackgroundRenderFinished();
        }

        /// <summary>The plug-in's own libraries are found in its folder, whatever version is asked for.</summary>
        private static Assembly ResolveFromPluginFolder(object sender, ResolveEventArgs args)
        {
            string path = Path.Combine(Path.GetDirectoryName(s_plugin.Location), new AssemblyName(args.Name).Name + ".dll");
            return File.Exists(path) ? Assembly.LoadFrom(path) : null;
        }

        public static void Stop()
        {
            s_extension.Terminate();
            s_extension = null;
        }

        /// <summary>Runs one typed command line: a host command, or a plug-in command by its global name.</summary>
        public static void Execute(string line)
        {
            string[] words = line.Trim().Split(new[] { ' ' }, 2);
            string name = words[0].ToUpperInvariant();
            string argument = words.Length > 1 ? words[1].Trim() : string.Empty;
            Document document = Application.DocumentManager.MdiActiveDocument;
            try
            {
                switch (name)
                {
                    case "INSUNITS":
                        Application.SetSystemVariable("INSUNITS", int.Parse(argument));
                        return;
                    case "SAVEAS":
                        document.Database.SaveAs(argument, DwgVersion.AC1024);
                        document.Name = Path.GetFullPath(argument);
                        ((Autodesk.AutoCAD.Interop.AcadDocumentClass)document.AcadDocument).RaiseEndSave(document.Name);
                        return;
                    case "OPEN":
                        Application.DocumentManager.Activate(Application.DocumentManager.Open(argument));
                        return;
                    case "CUILOAD":
                        LoadRibbonTabs(argument);
                        RibbonServices.RibbonPaletteSet.RibbonControl.RaiseBackgroundRenderFinished();
                        return;
                    case "RIBBON":
                        PrintRibbon();
                        return;
                }

                MethodInfo method = FindCommand(name);
                if (method == null)
                {
                    Console.WriteLine("Unknown command");
                    return;
                }
                method.Invoke(method.IsStatic ? null : GetInstance(document, method.DeclaringType), null);
            }
            catch (System.Exception exception)
            {
                // A failing command only prints its message to standard output here, while AutoCAD
                // reports an unhandled exception from a .NET command in an error dialog.
                System.Exception error = exception is TargetInvocationException ? exception.InnerException : exception;
                Console.WriteLine("Error in " + name + ": " + error.Message);
            }
        }

        private static MethodInfo FindCommand(string name)
        {
            foreach (Type type in s_plugin.GetTypes())
            {
                foreach (MethodInfo method in type.GetMethods(BindingFlags.Public | BindingFlags.Static | BindingFlags.Instance | BindingFlags.DeclaredOnly))
                {
                    foreach (CommandMethodAttribute attribute in method.GetCustomAttributes(typeof(CommandMethodAttribute), false))
                    {
                        if (string.Equals(attribute.GlobalName, name, StringComparison.OrdinalIgnoreCase))
                            return method;
                    }
                }
            }
            return null;
        }

        /// <summary>Instance commands run on one instance of their class per drawing.</summary>
        private static object GetInstance(Document document, Type type)
        {
            Dictionary<Type, object> instances;
            if (!s_instances.TryGetValue(document, out instances))
                s_instances[document] = instances = new Dictionary<Type, object>();
            object instance;
            if (!instances.TryGetValue(type, out instance))
                instances[type] = instance = Activator.CreateInstance(type);
            return instance;
        }

        /// <summary>
        /// Adds the ribbon tabs of a plain text file, one item a line: "tab ID", "panel TITLE",
        /// "button MACRO", and "split" ... "end" around the buttons of a split button.
        /// </summary>
        private static void LoadRibbonTabs(string file)
        {
            // Reads the plain text list described above, not the CUIx customization file that
            // AutoCAD's CUILOAD loads.
            RibbonControl control = RibbonServices.RibbonPaletteSet.RibbonControl;
            RibbonTab tab = null;
            RibbonPanel panel = null;
            RibbonSplitButton split = null;
            foreach (string text in File.ReadAllLines(file))
            {
                string[] words = text.Trim().Split(new[] { ' ' }, 2);
                string value = words.Length > 1 ? words[1].Trim() : string.Empty;
                switch (words[0])
                {
                    case "tab":
                        tab = new RibbonTab { Id = value };
                        control.Tabs.Add(tab);
                        break;
                    case "panel":
                        panel = new RibbonPanel();
                        panel.Source.Title = value;
                        tab.Panels.Add(panel);
                        break;
                    case "split":
                        split = new RibbonSplitButton();
                        panel.Source.Items.Add(split);
                        break;
                    case "end":
                        split = null;
                        break;
                    case "button":
                        RibbonCommandButton button = new RibbonCommandButton { Macro = value };
                        (split != null ? split.Items : panel.Source.Items).Add(button);
                        break;
                }
            }
        }

        private static void PrintRibbon()
        {
            foreach (RibbonTab tab in RibbonServices.RibbonPaletteSet.RibbonControl.Tabs)
            {
                Console.WriteLine("tab " + tab.Id);
                foreach (RibbonPanel panel in tab.Panels)
                {
                    Console.WriteLine("  panel " + panel.Source.Title);
                    PrintItems(panel.Source.Items, "    ");
                }
            }
        }

        private static void PrintItems(RibbonItemCollection items, string indent)
        {
            foreach (RibbonItem item in items)
            {
                RibbonCommandButton button = item as RibbonCommandButton;
                RibbonSplitButton split = item as RibbonSplitButton;
                if (button != null)
                    Console.WriteLine(indent + "button " + button.Macro + " enabled=" + button.IsEnabled + " checked=" + button.IsChecked);
                else if (split != null)
                {
                    Console.WriteLine(indent + "split enabled=" + split.IsEnabled);
                    PrintItems(split.Items, indent + "  ");
                }
            }
        }
    }
}
