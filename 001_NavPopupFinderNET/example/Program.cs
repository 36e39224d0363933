// Stand-in for the NAV client: it creates the Finder as the client's automation variable would,
// with sample session values, and shows the box once.
using NavPopupFinderNET;

namespace Example
{
    class Program
    {
        static void Main(string[] args)
        {
            Finder finder = new Finder();
            finder.Database = "Sample Database";
            finder.Company = "Sample Company";
            finder.ServerType = "NAVISION";
            finder.Extended = args.Length > 1 && args[1] == "extended";
            finder.Load(args[0]);
            finder.Show();
        }
    }
}
