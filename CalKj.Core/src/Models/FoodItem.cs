/*
 * A bindable food model with a name, description, calorie range, access type and image, all stored
 * as XML attributes. Every setter returns early on an unchanged value and otherwise raises a
 * change notification. Only Name also notifies LocalisedDescription, because that text is found
 * from Name alone. LocalisedDescription is read-only and carries the SQLite Ignore attribute.
 */
using System;
using System.Xml.Serialization;
using CalKj.Core.Resources;
using SQLite;

namespace CalKj.Core.Models
{
    [XmlRoot("FoodItem")]
    public class FoodItem : BaseDataObject
    {
        private string _name;

        [XmlAttribute("Name")]
        public string Name
        {
            get { return _name; }
            set
            {
                // Ordinal comparison, so a change only in letter case is still a change.
                if (string.Equals(_name, value, StringComparison.Ordinal)) return;
                _name = value;
                OnPropertyChanged("LocalisedDescription");
                OnPropertyChanged();
            }
        }

        private string _description;

        [XmlAttribute("Description")]
        public string Description
        {
            get { return _description; }
            set
            {
                // No LocalisedDescription notification here, since that text never reads
                // Description.
                if (string.Equals(_description, value, StringComparison.Ordinal)) return;
                _description = value;
                OnPropertyChanged();
            }
        }

        private int _minCalories;

        [XmlAttribute("MinCalories")]
        public int MinCalories
        {
            get { return _minCalories; }
            set
            {
                // Both calorie bounds are set independently; no setter compares MinCalories with
                // MaxCalories.
                if (_minCalories == value) return;
                _minCalories = value;
                OnPropertyChanged();
            }
        }

        private int _maxCalories;

        [XmlAttribute("MaxCalories")]
        public int MaxCalories
        {
            get { return _maxCalories; }
            set
            {
                if (_maxCalories == value) return;
                _maxCalories = value;
                OnPropertyChanged();
            }
        }

        private AccessType _access;

        [XmlAttribute("Access")]
        public AccessType Access
        {
            get { return _access; }
            set
            {
                if (_access == value) return;
                _access = value;
                OnPropertyChanged();
            }
        }

        private string _image;

        [XmlAttribute("Image")]
        public string Image
        {
            get { return _image; }
            set
            {
                if (string.Equals(_image, value, StringComparison.Ordinal)) return;
                _image = value;
                OnPropertyChanged();
            }
        }

        [Ignore]
        public string LocalisedDescription
        {
            get
            {
                try
                {
                    // The resource value is returned as found, so a Name with no entry yields null
                    // rather than a fallback; unlike ExerciseItem there is no Description
                    // fallback.
                    return AppText.ResourceManager.GetString(Name);
                }
                catch (Exception ex)
                {
                    // Only an exception, such as ResourceManager.GetString receiving a null Name,
                    // leads to "?".
                    Logging.Log(ex, LogLevel.Debug);
                    return "?";
                }
            }
        }
    }
}
