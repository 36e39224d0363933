/*
 * Session values set on the object are passed straight to ResourceController, then Load reads the
 * objects from the given file and builds the search box over the names of type 2. Show opens that
 * box as a modal dialog, and the box reports its events back to searchForm_OnEvent, where a chosen
 * name is turned into a link and run. The object list and the box are static, so Load must run
 * before Show or UpdateValues.
 */
using NavPopupFinderNET.BusinessLayer;
using NavPopupFinderNET.ResourceLayer;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace NavPopupFinderNET
{
    /// <summary>
    /// The automation object the NAV client creates: it sets the session values, loads the .dat
    /// file once and then shows the search box whenever it is called.
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    public class Finder
    {
        internal static string productName = "NavPopupFinderNET";

        /// <summary>
        /// Shared by every instance and replaced on each Load call.
        /// </summary>
        internal static IList<FinderObject> finderObjects;

        internal static SearchForm searchForm;

        public string Database
        {
            set { ResourceController.Database = value; }
        }

        public string Company
        {
            set { ResourceController.Company = value; }
        }

        public string ServerType
        {
            set { ResourceController.ServerType = value; }
        }

        public string ServerName
        {
            set { ResourceController.ServerName = value; }
        }

        public string LanguageYes
        {
            set { ResourceController.LanguageYes = value; }
        }

        public bool Extended
        {
            set { ResourceController.Extended = value; }
        }

        /// <summary>
        /// Refills the search box with the names of the given type from the loaded list.
        /// </summary>
        internal static void UpdateValues(int type)
        {
            searchForm.SetSource(BusinessController.GetNames(finderObjects, type).ToArray());
        }

        public void Load(string filename)
        {
            finderObjects = ResourceController.LoadObjects(filename, this);
            searchForm = new SearchForm(BusinessController.GetNames(finderObjects, 2).ToArray());
            searchForm.OnEvent += new SearchForm.SearchEventHandler(searchForm_OnEvent);
        }

        public void Show()
        {
            searchForm.ShowDialog();
        }

        private void searchForm_OnEvent(int eventId, int type, string name)
        {
            // Event 0 only hides the box, while the loaded list and box stay in place, so Show can
            // open it again.
            if (eventId == 0)
                searchForm.Hide();

            if (eventId == 1)
            {
                // No link for an unknown name, or for a dataport or codeunit: the box stays open.
                string link = BusinessController.GetLink(finderObjects, type, name);
                if (link != null)
                {
                    ResourceController.RunLink(link);
                    searchForm.Hide();
                }
            }
        }
    }
}
