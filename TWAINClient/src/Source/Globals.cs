namespace TWAINClient.Source
{
    public static class Globals
    {
        // The one main window, created by ShowMainForm and reused afterwards.
        public static MainForm mainForm;
    }
}
