/*
 * Declares one method that implementers use to load project data.
 */
namespace WeldaRex.anc_tuning_2020.anc_prj
{
    public interface IAncProject
    {
        void loadProjectData();
    }
}
