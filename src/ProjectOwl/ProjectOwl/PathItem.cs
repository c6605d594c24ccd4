/*
 * One stop in a parcel's route, holding a terminal name, a status and an arrival time. Each setter
 * raises PropertyChanged, and FromJsonEntry and ToJsonEntry convert the item to and from a
 * JsonEntry under the keys named in the JsonItemble attributes.
 */
using System;
using JsonLite;
using System.ComponentModel;

namespace ProjectOwl
{
    public class PathItem : INotifyPropertyChanged, IJsonEntry
    {
        string terminal;
        CourierState state;
        DateTime arrivalTime;

        [JsonItemble("terminal")]
        public string Terminal
        {
            get { return terminal; }
            // Raises the notification on every assignment, even when the value is unchanged.
            set
            {
                terminal = value;
                PropChanged("Terminal");
            }
        }

        [JsonItemble("state")]
        public CourierState State
        {
            get { return state; }
            set
            {
                state = value;
                PropChanged("State");
            }
        }

        [JsonItemble("arrivaltime")]
        public DateTime ArrivalTime
        {
            get { return arrivalTime; }
            set
            {
                arrivalTime = value;
                PropChanged("ArrivalTime");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void PropChanged(string propName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this,
                    new PropertyChangedEventArgs(propName));
            }
        }

        #region IJsonEntry implement
        /// <summary>
        /// The keys must match the attribute names. The state cast needs Data to hold a boxed
        /// CourierState or its underlying integer type, otherwise it throws InvalidCastException.
        /// The arrival time is read back from a string with DateTime.Parse, and the filled instance
        /// is returned.
        /// </summary>
        public object FromJsonEntry(JsonEntry entry)
        {
            this.Terminal = entry["terminal"].Data as string;
            this.State = (CourierState)entry["state"].Data;
            this.ArrivalTime = DateTime.Parse(entry["arrivaltime"].Data as string);

            return this;
        }

        public JsonEntry ToJsonEntry()
        {
            return JsonProvider.GetJsonEntry(this, typeof(PathItem));
        }
        #endregion
    }
}
