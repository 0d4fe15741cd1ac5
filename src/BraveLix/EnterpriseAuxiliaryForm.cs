/*
 * Code-behind for the empty auxiliary form that EnterpriseMethodCaller shows modally to supply a
 * window handle and a running message loop during a service call.
 */
using System;
using System.Windows.Forms;


using Autodesk.AutoCAD.ApplicationServices;

using Autodesk.AutoCAD.EditorInput;

using Autodesk.AutoCAD.DatabaseServices;


using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.Interop;
namespace BraveLix
{
    public partial class EnterpriseAuxiliaryForm : Form
    {
        public EnterpriseAuxiliaryForm()
        {
            InitializeComponent();
        }

        private void EnterpriseAuxiliaryForm_Load(object sender, EventArgs e)
        {

        }
    }
}
