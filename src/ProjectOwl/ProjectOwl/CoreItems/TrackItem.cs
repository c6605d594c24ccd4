/*
 * Holds one tracked parcel: its name, carrier, tracking number, date added and last tracked count.
 * Each setter stores the value and then raises PropertyChanged, so bound views refresh.
 * ToJsonEntry serializes through JsonProvider using the JsonItemble key on each property.
 * FromJsonEntry reads the same keys back through the setters, so loading also raises a
 * notification for every property.
 */
using System.ComponentModel;
using JsonLite;

namespace ProjectOwl
{
    public class TrackItem : INotifyPropertyChanged, IJsonEntry
    {
        string itemName;
        CourierCorporation courierCorp;
        string trackItemNumber;
        System.DateTime itemAddedDate;
        int lastTrackedCount;

        /// <summary>
        /// This key must match the string read in FromJsonEntry; renaming only one side breaks
        /// reloading.
        /// </summary>
        [JsonItemble("name")]
        public string Name
        {
            get
            {
                return itemName;
            }
            set
            {
                itemName = value;
                PropChanged("Name");
            }
        }

        [JsonItemble("corpindex")]
        public CourierCorporation CourierCorporation
        {
            get
            {
                return courierCorp;
            }
            set
            {
                courierCorp = value;
                PropChanged("CourierCorporation");
            }
        }
        [JsonItemble("itemnum")]
        public string TrackItemNumber
        {
            get
            {
                return trackItemNumber;
            }
            set
            {
                trackItemNumber = value;
                PropChanged("TrackItemNumber");
            }
        }

        [JsonItemble("adddate")]
        public System.DateTime ItemAddedDate
        {
            get
            {
                return itemAddedDate;
            }
            set
            {
                itemAddedDate = value;
                PropChanged("ItemAddedDate");
            }
        }

        [JsonItemble("lasttrackedcount")]
        public int LastTrackedCount
        {
            get
            {
                return lastTrackedCount;
            }
            set
            {
                lastTrackedCount = value;
                PropChanged("LastTrackedCount");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;   // for INotifyPropertyChanged interface

        /// <summary>
        /// Does nothing when no handler is attached; the name passed must match the property name
        /// exactly for bindings to refresh.
        /// </summary>
        void PropChanged(string propName)
        {
            // notify property changed
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new
                    PropertyChangedEventArgs(propName));
            }
        }

        public JsonEntry ToJsonEntry()
        {
            // Which properties are written, and under which keys, comes from the JsonItemble
            // attributes.
            return JsonProvider.GetJsonEntry(this, typeof(TrackItem));
        }

        public object FromJsonEntry(JsonEntry entry)
        {
            Name = entry["name"].Data as string;
            // Direct casts here and on lasttrackedcount throw InvalidCastException unless Data
            // holds a value that unboxes to int.
            CourierCorporation = (CourierCorporation)entry["corpindex"].Data;
            TrackItemNumber = entry["itemnum"].Data as string;
            // The date is read back as a string and parsed with the current culture; a null string
            // makes Parse throw.
            ItemAddedDate = System.DateTime.Parse(entry["adddate"].Data as string);
            LastTrackedCount = (int)entry["lasttrackedcount"].Data;

            // Returns this same instance, now filled, rather than a new object.
            return this;
        }
    }

    /// <summary>
    /// FromJsonEntry casts corpindex straight to this enum, so values count from zero in
    /// declaration order; inserting a member shifts every later value.
    /// </summary>
    public enum CourierCorporation : int
    {
        HanjinExpress = 0, KGBYellowCapExpress, E_Post, Innogis, CJKoreaExpress, KGBExpress, DongbuExpress, CJGLS, EMS, TNTExpress, HyundaeExpress, KyoungdongExpress, LogenExpress, DHL, FedEx, UPS
    }
}
