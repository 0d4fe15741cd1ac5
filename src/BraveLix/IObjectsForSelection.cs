/*
 * An enumerable collection of selectable objects that also carries an identifier, a display name
 * and an icon.
 */
using System;
using System.Drawing;
using System.Collections;
using System.Runtime.InteropServices;


namespace BraveLix
{
    public interface IObjectsForSelection : IEnumerable
    {
        Guid ID { get; set; }
        string Name { get; set; }
        Image Icon { get; set; }
    }
}
