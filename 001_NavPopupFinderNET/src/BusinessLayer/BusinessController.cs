using NavPopupFinderNET.BusinessLayer;
using NavPopupFinderNET.ResourceLayer;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace NavPopupFinderNET.BusinessLayer
{
    [System.Runtime.InteropServices.ComVisible(false)]
    class BusinessController
    {
        /// <summary>
        /// Keeps list order, and a name listed twice for a type appears twice.
        /// </summary>
        public static IList<string> GetNames(IList<FinderObject> finderObjects, int type) {
            return finderObjects.Where( f => f.Type == type).Select(f => f.Name).ToList<string>();            
        }

        public static string GetLink(IList<FinderObject> finderObjects, int type, string name) {

            // In Extended mode no link is built for types 4 and 5, so dataport and codeunit names
            // always give null.
            if (ResourceController.Extended && type > 3)
                return null;

            // Only types 2 and 3 get a target prefix; any other type leaves it empty.
            string t = String.Empty;
            if (type == 2)
                t = "Form";
            else if (type == 3)
                t = "Report";

            int n = GetNumber(finderObjects, type, name);

            string url = String.Empty;

            // Without a server name the servername parameter is left out. Reports also get
            // requestform set to LanguageYes: type 3 with number 101 gives
            // target=Report101&requestform=Yes.
            if(String.IsNullOrEmpty(ResourceController.ServerName))
                url = String.Format("navision://client/run?database={0}&company={1}&target={2}{4}&servertype={3}", GetValidUrl(ResourceController.Database), GetValidUrl(ResourceController.Company), t + n, GetValidUrl(ResourceController.ServerType), type == 3 ? "&requestform=" + GetValidUrl(ResourceController.LanguageYes) : String.Empty);
            else
                url = String.Format("navision://client/run?servername={4}&database={0}&company={1}&target={2}{5}&servertype={3}", GetValidUrl(ResourceController.Database), GetValidUrl(ResourceController.Company), t + n, GetValidUrl(ResourceController.ServerType), GetValidUrl(ResourceController.ServerName), type == 3 ? "&requestform=" + GetValidUrl(ResourceController.LanguageYes) : String.Empty);

            // GetNumber gives 0 when no object matches, and that becomes null rather than a link
            // to object 0.
            return n!=0 ? url : null;
        }

        /// <summary>
        /// Escapes only backslash, space and ampersand, so "My Company" becomes "My%20Company";
        /// every other character passes through unchanged.
        /// </summary>
        public static String GetValidUrl(string value) {
            return value.Replace("\\", "%5C").Replace(" ", "%20").Replace("&", "%26");
        }

        public static int GetNumber(IList<FinderObject> objects, int type, string name) {
            // Names are compared case-insensitively through ToLower on both sides, and the type
            // must match too. The first match wins, and FirstOrDefault gives 0 when nothing
            // matches.
            return objects.Where(o => o.Name.ToLower().Equals(name.ToLower()) && o.Type.Equals(type)).Select(o => o.Number).FirstOrDefault<int>();
        }

        /// <summary>
        /// Counts come from the shared Finder.finderObjects list at the time of the call. Types
        /// outside 2–5 give an empty string.
        /// </summary>
        internal static string GetTooltip(int type) {
            string output = String.Empty;
            switch (type) { 
                case 2:
                    output += String.Format("Forms ({0})\n\nAlt+F", Finder.finderObjects.Where(f => f.Type.Equals(type)).Count());
                    break;
                case 3:
                    output += String.Format("Reports ({0})\n\nAlt+R", Finder.finderObjects.Where(f => f.Type.Equals(type)).Count());
                    break;
                case 4:
                    output += String.Format("Dataports ({0})\n\nAlt+D", Finder.finderObjects.Where(f => f.Type.Equals(type)).Count());
                    break;
                case 5:
                    output += String.Format("Codeunits ({0})\n\nAlt+C", Finder.finderObjects.Where(f => f.Type.Equals(type)).Count());
                    break;
                default:
                    break;
            }
            return output;
        }
    }
}
