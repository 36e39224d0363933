/*
 * Holds the static connection settings and the mode flag shared across the program, reads the
 * object file into FinderObject entries, and opens generated links. Extended is read while
 * loading, so it decides which types are kept only if it is set before LoadObjects runs.
 */
using NavPopupFinderNET.BusinessLayer;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Diagnostics;
using System.IO;

namespace NavPopupFinderNET.ResourceLayer
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public class ResourceController
    {
        /// <summary>
        /// GetLink escapes each value with GetValidUrl before inserting it into the link.
        /// </summary>
        public static string Database = String.Empty;
        public static string Company = String.Empty;
        public static string ServerType = String.Empty;
        /// <summary>
        /// An empty ServerName makes GetLink leave out the servername parameter.
        /// </summary>
        public static string ServerName = String.Empty;

        /// <summary>
        /// Sent as the requestform value on report links.
        /// </summary>
        public static string LanguageYes = "Yes";

        /// <summary>
        /// Turns on dataports and codeunits (types 4 and 5) in loading, in the buttons and in the
        /// keyboard shortcuts.
        /// </summary>
        public static Boolean Extended = false;

        internal static IList<FinderObject> LoadObjects(String filename, Finder finder)
        {
            IList<FinderObject> finderObjects = new List<FinderObject>();
            try
            {
                using (StreamReader sr = new StreamReader(filename))
                {
                    String line;
                    while ((line = sr.ReadLine()) != null)
                    {
                        // Only the first field is tested here; FinderObject parses the type,
                        // number and name.
                        string[] dataRow = line.Split(';');
                        if (Extended)
                        {
                            // Lines with any other type code are skipped without a message.
                            if (dataRow[0].Equals("2") || dataRow[0].Equals("3") || dataRow[0].Equals("4") || dataRow[0].Equals("5"))
                                finderObjects.Add(new FinderObject(dataRow));
                        }
                        else
                        {
                            if(dataRow[0].Equals("2") || dataRow[0].Equals("3"))
                                finderObjects.Add(new FinderObject(dataRow));
                        }
                    }
                }
            }
            catch (FileNotFoundException)
            {
                MessageBox.Show(null, String.Format("The file: '{0}' was not found.", filename), Finder.productName, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            catch (Exception)
            {
                MessageBox.Show(null, String.Format("An error occured when loading file: '{0}'.", filename), Finder.productName, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            // After an error the list still holds every entry read before the failing line. A
            // missing file therefore gives an empty list, and a bad line gives a partial one.
            return finderObjects;
        }

        internal static void RunLink(String link)
        {
            Process.Start(link);
        }
    }
}
