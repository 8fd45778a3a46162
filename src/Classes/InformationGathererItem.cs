/*
 * Holds a single process id behind a plain get/set property with no checks.
 */
using System.Windows.Forms;
using System.Management;
namespace Free_Youtube_Downloader.Classes
{
    public class InformationGathererItem{
        private int processID;
        public int ProcessID
        {
            get { return processID; }
            set { processID = value; }
        }
    
    }
}
