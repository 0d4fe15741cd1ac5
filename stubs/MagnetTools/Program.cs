// Stand-in for the MAGNET Tools program: a plain window titled "MAGNET Tools" that stays until it is closed.
using System.Windows.Forms;

namespace TToolsCOMLib
{
    static class Program
    {
        [System.STAThread]
        static void Main()
        {
            Form form = new Form();
            form.Text = "MAGNET Tools";
            Application.Run(form);
        }
    }
}
