// Stand-in for the Windows shell's COM library SHDocVw (Microsoft Internet Controls), which lists
// the open Explorer windows. Compiled into Webapp_F.exe. There is no Windows shell on this host,
// so the list of open windows is empty.
using System.Collections;
using System.Collections.Generic;

namespace SHDocVw
{
    public class ShellWindows : IEnumerable
    {
        private readonly List<InternetExplorer> windows = new List<InternetExplorer>();

        public IEnumerator GetEnumerator()
        {
            return windows.GetEnumerator();
        }
    }

    public class InternetExplorer
    {
        public string FullName { get; private set; }

        public string LocationName { get; private set; }

        public void Quit()
        {
        }
    }
}
