/*
 * Declares adding a Windows Forms form to a tab under a given title.
 */
using System.Windows.Forms;

namespace WeldaRex.mmi_db
{
    public interface IMainTabForm
    {
        void addForm2Tab(Form f, string title);

    }
}
