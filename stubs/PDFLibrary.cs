// Stand-in for the licensed PDF renderer DebenuPDFLibraryDLL1014. The renderer is not rebuilt and
// its licence check stays in force: no key unlocks it, so every report stops at its licence check.
// The drawing members only exist so that the callers compile; no report ever reaches them.

namespace DebenuPDFLibraryDLL1014
{
    public class PDFLibrary
    {
        private readonly string dllPath;

        public PDFLibrary(string dllPath)
        {
            this.dllPath = dllPath;
        }

        public bool LibraryLoaded()
        {
            return true;
        }

        public void UnlockKey(string licenseKey)
        {
        }

        public int Unlocked()
        {
            return 0;
        }

        public void SetPageSize(string paperName) { }
        public void SetOrigin(int origin) { }
        public double PageWidth() { return 0; }
        public double PageHeight() { return 0; }
        public void DrawText(double x, double y, string text) { }
        public double GetTextWidth(string text) { return 0; }
        public void SetTextSize(double size) { }
        public void DrawBox(double left, double top, double width, double height, int drawOptions) { }
        public void DrawLine(double startX, double startY, double endX, double endY) { }
        public int PageCount() { return 0; }
        public int NewPage() { return 0; }
        public void SelectPage(int pageNumber) { }
        public void SaveToFile(string fileName) { }
    }
}
