using System.Windows.Forms;


namespace WeldaRex.Candidates
{
    /// <summary>
    /// Construction only triggers ReaderProduct.FlushInitializer; the instance holds no state.
    /// </summary>
    public class WorkerWrapperCandidate
    {
        public WorkerWrapperCandidate()
        {
            WeldaRex.Common.ReaderProduct.FlushInitializer();
        }
    }
}
