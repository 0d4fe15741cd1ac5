/*
 * XML-serializable shape of the enterprise RPC config file: a "root" element holding MESDK and
 * SiteLINK elements, each with a RootURL string.
 */
using System;
using System.Xml.Serialization;
using System.Windows.Forms;

namespace BraveLix
{
    [Serializable]
    public class _MESDK
    {
        public string RootURL { get; set; }
    }

    [Serializable]
    public class _SiteLINK
    {
        public string RootURL { get; set; }
    }

    [Serializable]
    [XmlRoot("root")]
    public class _ConfigFile
    {
        public _MESDK MESDK { get; set; }

        public _SiteLINK SiteLINK { get; set; }
    }
}
