// Stand-in for AutoCAD's ribbon API (Autodesk.AutoCAD.Ribbon and Autodesk.Windows) as the plug-in calls it.
using System;
using System.Collections.ObjectModel;
using System.Windows;
using Autodesk.Windows;

namespace Autodesk.AutoCAD.Ribbon
{
    public static class RibbonServices
    {
        public static RibbonPaletteSet RibbonPaletteSet { get; private set; }

        public static event EventHandler RibbonPaletteSetCreated;

        /// <summary>Creates the palette set with its ribbon control and raises RibbonPaletteSetCreated.</summary>
        internal static void CreateRibbonPaletteSet()
        {
            RibbonPaletteSet = new RibbonPaletteSet();
            if (RibbonPaletteSetCreated != null) RibbonPaletteSetCreated(null, EventArgs.Empty);
        }

        internal static void Reset()
        {
            RibbonPaletteSet = null;
        }
    }

    public class RibbonPaletteSet
    {
        public RibbonPaletteSet()
        {
            RibbonControl = new RibbonControl();
        }

        public RibbonControl RibbonControl { get; private set; }
    }

    /// <summary>A button that runs a command macro.</summary>
    public class RibbonCommandButton : RibbonItem
    {
        public string Macro { get; set; }

        public bool IsChecked { get; set; }
    }
}

namespace Autodesk.Windows
{
    public class RibbonControl
    {
        public RibbonControl()
        {
            Tabs = new Collection<RibbonTab>();
        }

        public Collection<RibbonTab> Tabs { get; private set; }

        /// <summary>
        /// Loaded is declared but never raised here, unlike the WPF ribbon control, which raises it
        /// once the control is loaded into the visual tree.
        /// </summary>
        public event RoutedEventHandler Loaded;

        public event EventHandler BackgroundRenderFinished;

        internal void RaiseBackgroundRenderFinished()
        {
            if (BackgroundRenderFinished != null) BackgroundRenderFinished(this, EventArgs.Empty);
        }
    }

    public class RibbonTab
    {
        public RibbonTab()
        {
            Panels = new Collection<RibbonPanel>();
        }

        public string Id { get; set; }

        public Collection<RibbonPanel> Panels { get; private set; }
    }

    public class RibbonPanel
    {
        public RibbonPanel()
        {
            Source = new RibbonPanelSource();
        }

        public RibbonPanelSource Source { get; private set; }
    }

    public class RibbonPanelSource
    {
        public RibbonPanelSource()
        {
            Items = new RibbonItemCollection();
        }

        public string Title { get; set; }

        public RibbonItemCollection Items { get; private set; }
    }

    public class RibbonItem
    {
        public RibbonItem()
        {
            IsEnabled = true;
        }

        public bool IsEnabled { get; set; }
    }

    public class RibbonItemCollection : Collection<RibbonItem>
    {
    }

    public class RibbonSplitButton : RibbonItem
    {
        public RibbonSplitButton()
        {
            Items = new RibbonItemCollection();
        }

        public RibbonItemCollection Items { get; private set; }
    }
}
