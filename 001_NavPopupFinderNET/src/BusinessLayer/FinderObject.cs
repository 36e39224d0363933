/*
 * Holds one entry parsed from a split line of the object file: a type code, an object number and a
 * name.
 */
using System;

namespace NavPopupFinderNET.BusinessLayer
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public class FinderObject
    {
        private int type;
        private int number;
        private string name;

        public int Type { 
            set { this.type = value; }
            get { return this.type; }
        }

        public int Number
        {
            set { this.number = value; }
            get { return this.number; }
        }

        public string Name
        {
            set { this.name = value; }
            get { return this.name; }
        }

        /// <summary>
        /// Expects at least three fields in the order type, number, name. A short array or a
        /// non-numeric type or number throws, and LoadObjects catches that.
        /// </summary>
        public FinderObject(String[] data)
        {
            this.Type = Convert.ToInt32(data[0]);
            this.Number = Convert.ToInt32(data[1]);
            this.Name = data[2];
        }

    }
}
