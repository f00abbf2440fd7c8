/*
 * Holds one named function input as a data-contract record of name, text value, comment and
 * ParamTypes kind, and raises a change notice on request.
 */
using System;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace MelviRix.Math
{
    [DataContract]
    public class Parameter : INotifyPropertyChanged
    {
        [DataMember]
        public string Name { get; set; }
        [DataMember]
        public string Value { get; set; }
        [DataMember]
        public string Comment { get; set; }
        [DataMember]
        public ParamTypes Type { get; set; }
        public Parameter(string name, string value = "", string comment = "", ParamTypes type = ParamTypes.Value)
        {
            Name = name;
            Value = value;
            Comment = comment;
            Type = type;
        }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Setters never call this, so listeners hear of a change only when a caller passes the
        /// property name here.
        /// </summary>
        public void Changed(string PropertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(PropertyName));
            }
        }
    }

}
