/*
 * Holds one courier's tracking entry: an address template with a {0} slot for the item number, a
 * display name, the parser type that reads its page, and the matching enum value.
 */
using System;
using ProjectOwl.CourierCorp;

namespace ProjectOwl
{
    /// <summary>
    /// Being a struct, each read from a list yields a copy, so changed fields must be stored back
    /// into the list to take effect.
    /// </summary>
    public struct CorporationInformation
    {
        private string url;
        private Type parserType;
        private CourierCorporation courierCorp;
        private string corpName;

        public string URL
        {
            get { return url; }
            set { url = value; }
        }

        public Type ParserType
        {
            get { return parserType; }
            set { parserType = value; }
        }

        public CourierCorporation Corporation
        {
            get { return courierCorp; }
            set { courierCorp = value; }
        }

        public string Name
        {
            get { return corpName; }
            set { corpName = value; }
        }
    }
}
